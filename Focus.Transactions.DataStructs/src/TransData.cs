using System;
using System.Runtime.Serialization;

namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// The info panel's account details: the account, its balance on the accounting date and its
    /// credit limit and days.
    /// </summary>
    [Serializable, DataContract]
    public class TransData
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public decimal Balance { get; set; }

        [DataMember]
        public decimal CreditLimit { get; set; }

        [DataMember]
        public int CreditDays { get; set; }
    }
}
