using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// One due posting of a recurring journal (a row of the intermediate table): the line, its date, voucher type, template, amount and whether it is posted.
    /// </summary>
    [Serializable, DataContract]
    public class PostRecurringJournal
    {
        [DataMember]
        public int PRJHeaderId { get; set; }

        [DataMember]
        public int RJDetailsId { get; set; }

        [DataMember]
        public string RJCode { get; set; }

        [DataMember]
        public int PostingDate { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public bool ConfirmBeforePosting { get; set; }

        [DataMember]
        public bool Posted { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }
    }
}
