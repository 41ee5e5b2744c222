#region Table Info
// Table Name:BOMReportHeader
#endregion
#region Using Directives
using System;
using System.Runtime.Serialization;
using Focus.CoreMasters.DataStructs;
#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents a single row of data for the BOMReportHeader table.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BomDetails
    {
        #region Construction
        #endregion

        #region Fields

        /// <summary>
        /// Groups the BOM header rows, separate input and output grid definitions and the variant
        /// rows for one response. GridDataAndColumnHeaders comes from the namespace imported above,
        /// and every member starts null.
        /// </summary>
        [DataMember]
        public BomHeaders[] BomHeader
        {
            get;
            set;
        }
        [DataMember]
        public GridDataAndColumnHeaders InputGridHeaderDetails
        {
            get;
            set;
        }
        [DataMember]
        public GridDataAndColumnHeaders OutputGridHeaderDetails
        {
            get;
            set;
        }
        [DataMember]
        public VariantDetails[] VariantDetails
        {
            get;
            set;
        }
        #endregion
    }  
}
