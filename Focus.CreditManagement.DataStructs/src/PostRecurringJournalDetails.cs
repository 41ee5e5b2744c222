using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// One line of a due recurring journal posting: the account, the contra account, the tag and the amount.
    /// </summary>
    [Serializable, DataContract]
    public class PostRecurringJournalDetails
    {
        [DataMember]
        public int PRJHeaderId { get; set; }

        [DataMember]
        public int RJDetailsId { get; set; }

        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int ContraAccountId { get; set; }

        [DataMember]
        public int AccountTagId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int PostingDate { get; set; }
    }
}
