using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A worked-out interest of an account's bill (tCore_PostInterestDetails_{year}): the finance term line, interest and additional charge amounts with their accounts, due date and whether it is posted.
    /// </summary>
    [Serializable, DataContract]
    public class PostInterestStruct
    {
        [DataMember]
        public bool Select { get; set; }

        [DataMember]
        public int PostInterestId { get; set; }

        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public Focus.Common.DataStructs.AccountTypes AccountType { get; set; }

        [DataMember]
        public int FinanceTermDetailsId { get; set; }

        [DataMember]
        public int VoucherTypeId { get; set; }

        [DataMember]
        public int DueDate { get; set; }

        [DataMember]
        public string InterestDesc { get; set; }

        [DataMember]
        public int InterestAccountId { get; set; }

        [DataMember]
        public decimal InterestAmt { get; set; }

        [DataMember]
        public int AdditionalChargeAccId { get; set; }

        [DataMember]
        public decimal AdditionalChargesAmt { get; set; }

        [DataMember]
        public bool PostStatus { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public int YearId { get; set; }
    }
}
