#region Table Info
// Table Name:BomAuthorization
#endregion
#region Using Directives
using System;
using System.Runtime.Serialization;
#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents a single row of data for the BomAuthorization table.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BomAuthorization
    {
        #region Construction
        #endregion

        #region Fields

        /// <summary>
        /// sequence is an int property with a lower-case name, and it is serialized under that
        /// name.
        /// </summary>
        [DataMember]
        public int sequence
        {
            get;
            set;
        }

        [DataMember]
        public int iBomId
        {
            get;
            set;
        }

        [DataMember]
        public int ivariantId
        {
            get;
            set;
        }

        [DataMember]
        public int iProductId
        {
            get;
            set;
        }

        [DataMember]
        public string sBomName
        {
            get;
            set;
        }

        [DataMember]
        public string sBomCode
        {
            get;
            set;
        }

        [DataMember]
        public string sProductName
        {
            get;
            set;
        }

        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }

        [DataMember]
        public string sType
        {
            get;
            set;
        }

        [DataMember]
        public int iUnit
        {
            get;
            set;
        }

        /// <summary>
        /// iAuthStatus is a plain int, and its values are not defined in this type.
        /// </summary>
        [DataMember]
        public int iAuthStatus
        {
            get;
            set;
        }

        /// <summary>
        /// iTotalRecord sits on every row, so each row of a result can repeat the same total.
        /// </summary>
        [DataMember]
        public int iTotalRecord
        {
            get;
            set;
        }

        /// <summary>
        /// Despite the i prefix, iCreatedDate and iModifiedDate are DateTime; when unset, they hold
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime iCreatedDate
        {
            get;
            set;
        }

        [DataMember]
        public DateTime iModifiedDate
        {
            get;
            set;
        }

        /// <summary>
        /// String is the same type as string.
        /// </summary>
        [DataMember]
        public String CreatedBy
        {
            get;
            set;
        }

        [DataMember]
        public String ModifiedBy
        {
            get;
            set;
        }
        [DataMember]
        public int iVersion
        {
            get;
            set;
        }
        #endregion
    }
}
