using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// One line of a recurring journal template: the account, its tag, the value (amount, or percentage with ValueId 1), debit/credit posting type and the credit amount.
    /// </summary>
    [Serializable, DataContract]
    public class CreateTemplateDetails
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public int AccountTagId { get; set; }

        [DataMember]
        public decimal Value { get; set; }

        [DataMember]
        public int PostingType { get; set; }

        [DataMember]
        public decimal Credit { get; set; }
    }
}
