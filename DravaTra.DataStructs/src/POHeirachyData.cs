/*
 * Defines a serializable row type and a wrapper that carries a list of those rows together with a
 * flag, a long value and an error string. Both are plain data with no logic.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable, DataContract]
    public class POHeirachyData
    {
        [DataMember]
        public long iProductionOrderId { get; set; }

        [DataMember]
        public string ProductionOrderNo { get; set; }

        [DataMember]
        public int level { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCode { get; set; }
    }

    [Serializable, DataContract]
    public class POHeirachyDataStatus
    {
        [DataMember]
        public bool bStatus { get; set; }

        /// <summary>
        /// Null when absent from the input, which is distinct from an empty list, so check it
        /// before enumerating.
        /// </summary>
        [DataMember]
        public List<POHeirachyData> lstPOHeirachyData { get; set; }

        [DataMember]
        public long iMaxEndDate { get; set; }

        [DataMember]
        public string sError { get; set; }
    }
}
