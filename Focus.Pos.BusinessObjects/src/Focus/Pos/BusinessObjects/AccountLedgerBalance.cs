/*
 * Carries one member's account and balance figures as a serializable data contract. It holds the
 * member's identity, member type and card details, the credit sale account, three decimal amounts
 * and a nested AccountLedgerBalanceException object. Every member is a plain auto-property with no
 * checks, so the numbers read zero and the strings null until they are filled.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable, DataContract]
    public class AccountLedgerBalance
    {
        [DataMember]
        public int MemberId
        {
            get;
            set;
        }

        [DataMember]
        public int MemberTypeId
        {
            get;
            set;
        }

        [DataMember]
        public string MemberTypeName
        {
            get;
            set;
        }

        [DataMember]
        public string CardNumber
        {
            get;
            set;
        }

        [DataMember]
        public Boolean IsCardSearch
        {
            get;
            set;
        }
        [DataMember]
        public int CreditSaleAccountId
        {
            get;
            set;
        }

        [DataMember]
        public string CreditSaleAccountName
        {
            get;
            set;
        }

        [DataMember]
        public decimal LedgerBalance
        {
            get;
            set;
        }

        [DataMember]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        public decimal Amount
        {
            get;
            set;
        }

        [DataMember]
        public decimal AvailableBalance
        {
            get;
            set;
        }

        [DataMember]
        public string MemberCode
        {
            get;
            set;
        }

        /// <summary>
        /// This reference-typed member stays null unless it is assigned, so readers need to test it
        /// before they use it.
        /// </summary>
        [DataMember]
        public AccountLedgerBalanceException AccountLedgerBalanceException
        {
            get;
            set;
        }

    }
}
