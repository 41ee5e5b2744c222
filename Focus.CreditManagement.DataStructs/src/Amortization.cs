using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// An amortisation: an amount spread from FromDate to ToDate over an account against a reversal account, how often it is posted, the voucher type and its split by tag.
    /// </summary>
    [Serializable, DataContract]
    public class Amortization
    {
        [DataMember]
        public int FromDate { get; set; }

        [DataMember]
        public int ToDate { get; set; }

        [DataMember]
        public int Account { get; set; }

        [DataMember]
        public int ReversalAccount { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public byte RecurringFreqTypeId { get; set; }

        [DataMember]
        public int RecurringFreqTypeValue { get; set; }

        [DataMember]
        public int ReverseId { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public AmortizationDetails[] lstdetails { get; set; }
    }
}
