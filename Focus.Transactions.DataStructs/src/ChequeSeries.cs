/*
 * These data contracts describe cheque number series and cheque cancellation. A
 * ChequeSeriesDefinition ties an account, a tag, an integer entry date and remarks to an array of
 * ChequeSeries ranges, each with string From and To bounds and an active flag. CancelChequeInfo
 * pairs a cancel flag with UsedChequeNumber records that list where cheque numbers were already
 * used.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Transactions.DataStructs
{
    [Serializable]
    [DataContract]
    public class ChequeSeriesDefinition
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int FaTag { get; set; }

        [DataMember]
        public int EntryDate { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        /// <summary>
        /// DataContractSerializer leaves this array null when the incoming data omits it, so
        /// callers must allow for null as well as empty.
        /// </summary>
        [DataMember]
        public ChequeSeries[] ChequeSeries { get; set; }
}

    [Serializable]
    [DataContract]
    public class ChequeSeries
    {
        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string To { get; set; }

        [DataMember]
        public bool Active { get; set; }
}

    [Serializable]
    [DataContract]
    public class CancelChequeInfo
    {
        [DataMember]
        public bool CancelCheque { get; set; }

        [DataMember]
        public UsedChequeNumber[] UsedChequeNumber { get; set; }
}

    [Serializable]
    [DataContract]
    public class UsedChequeNumber
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string Voucher { get; set; }

        [DataMember]
        public string Account { get; set; }

        /// <summary>
        /// Unlike EntryDate above, this date is a string and is not parsed here.
        /// </summary>
        [DataMember]
        public string Date { get; set; }

        [DataMember]
        public string Customer { get; set; }
}
}
