/*
 * One row to post in a cheque-discounting posting request: the account, transaction, amount,
 * margin amount and margin account, the posting date and a discounted-account id.
 */
using System;
using System.Runtime.Serialization;


namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class PostingData
    {
        /// <summary>
        /// CustAccId is int here, while ChequeDiscounting.iCustAccId is long.
        /// </summary>
        [DataMember]
        public int CustAccId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public decimal MarginAmount { get; set; }

        [DataMember]
        public int MarginAccId { get; set; }

        [DataMember]
        public int PostOnDate { get; set; }

        [DataMember]
        public int iPDCDiscountedAC { get; set; }

    }
}
