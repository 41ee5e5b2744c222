using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The document a pending-links row stands for, kept in the row's first cell
    /// (the links window fills it from the row's columns).
    /// </summary>
    [Serializable, DataContract]
    public class LinkLineData
    {
        [DataMember]
        public long TransactionIds { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        /// <summary>
        /// The document's date, packed (Date.Value).
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public decimal PendingValue { get; set; }

        [DataMember]
        public long RefIds { get; set; }

        [DataMember]
        public decimal Tolerance { get; set; }
    }
}
