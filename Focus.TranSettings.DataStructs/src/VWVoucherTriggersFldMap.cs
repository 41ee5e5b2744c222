/*
 * Pairs a current-document field id with a new-document field id, tagged with a MapType and a
 * string sValue; VWVoucherTriggers.ArrFldMap holds these entries.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherTriggersFldMap
    {
        [DataMember]
        public int iCurrDocFieldId { get; set; }

        [DataMember]
        public int iNewDocFieldId { get; set; }

        [DataMember]
        public MapType MapType { get; set; }

        [DataMember]
        public string sValue { get; set; }
    }
}
