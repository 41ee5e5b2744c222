/*
 * Defines MRPLogInfo, a serializable log entry. It pairs a message, a 64-bit record id and a
 * screen id with previous and changed values kept as strings. It also records who created it, with
 * the creation date and time as ints.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class MRPLogInfo
    {
        [DataMember]
        public Int64 Id { get; set; }
        [DataMember]
        public string sMessage { get; set; }
        [DataMember]
        public Int64 iRecordId { get; set; }
        [DataMember]
        public int iScreenId { get; set; }
        [DataMember]
        public string sPreviousValue { get; set; }
        [DataMember]
        public string sChangedValue { get; set; }
        [DataMember]
        public string sChangedText { get; set; }
        [DataMember]
        public int iCreatedDate { get; set; }
        [DataMember]
        public int iCreatedTime { get; set; }
        [DataMember]
        public int iCreatedBy { get; set; }

    }
}
