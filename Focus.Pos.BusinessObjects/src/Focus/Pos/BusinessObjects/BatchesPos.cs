/*
 * Carries one batch reference across the data contract: a long id, a string number and two date
 * values stored as plain ints.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class BatchesPos
    {
        [DataMember]
        public long lBatchId { get; set; }
        [DataMember]
        public string sBatchNo { get; set; }
        [DataMember]
        public int iExpDate { get; set; }
        [DataMember]
        public int iMfgDate { get; set; }
    }

}
