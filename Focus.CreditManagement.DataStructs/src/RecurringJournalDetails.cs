using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// One schedule line of a recurring journal: the period, how often (frequency type and every how many), the template posted and its amount, whether postings wait for confirmation.
    /// </summary>
    [Serializable, DataContract]
    public class RecurringJournalDetails
    {
        [DataMember]
        public int RJDetailsId { get; set; }

        [DataMember]
        public int StartingDate { get; set; }

        [DataMember]
        public int EndingDate { get; set; }

        [DataMember]
        public int PostingValue { get; set; }

        [DataMember]
        public int RecurringFreqTypeId { get; set; }

        [DataMember]
        public int RecurringFreqTypeValue { get; set; }

        [DataMember]
        public int ReverseId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public bool ConfirmBeforePosting { get; set; }
    }
}
