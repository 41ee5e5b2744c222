#region Table Info
// Table Name:MfgRouting
#endregion



#region Using Directives
using System;
using System.Runtime.Serialization;
#endregion

namespace DravaTra.DataStructs
{
    /// <summary>
    /// Represents a single row of data for the MfgRouting table.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LastProcessDetails
    {
        #region Construction
        #endregion



        #region Fields

        /// <summary>
        /// All four properties are int ids with no logic, and each defaults to 0 when not sent.
        /// Nothing here checks that iProcessId or iProductId refers to an existing process or
        /// product.
        /// </summary>
        [DataMember]
        public int iRoutingId
        {
            get;
            set;
        }

        [DataMember]
        public int iBodyId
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
        public int iProcessId
        {
            get;
            set;
        }

        #endregion
    }
}
