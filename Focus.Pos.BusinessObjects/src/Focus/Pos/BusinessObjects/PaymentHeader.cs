/*
 * Groups the cash and card payments for one transaction with flags for multi-currency and
 * denominations and the base currency id. Each CashDetails in CashPaidDetails has a
 * PaymentHeaderId of the same type as Id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class PaymentHeader
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public bool AllowMultiCurrency { get; set; }

        [DataMember]
        public bool AllowDenominations { get; set; }

        /// <summary>
        /// Null until assigned, since no initializer creates the list.
        /// </summary>
        [DataMember]
        public List<CashDetails> CashPaidDetails { get; set; }

        [DataMember]
        public List<CardDetails> CardPaidDetails { get; set; }

        /// <summary>
        /// Base Currency Id of the app
        /// </summary>
        [DataMember]
        public int BaseCurrencyId { get; set; }
        [DataMember]
        public string SchemeAppliedMessage { get; set; }
    }
}
