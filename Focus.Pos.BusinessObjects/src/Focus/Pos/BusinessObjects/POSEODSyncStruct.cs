/*
 * Declares flat data contracts that carry day-end detail rows for syncing: card-wise and
 * e-payment-wise amounts, currency totals with their denominations, denomination details, stock
 * and wastage entries and payment type summaries. Most rows carry an EODId so each can be matched
 * to its day-end when sent apart from it. These types are marked only [DataContract], not
 * [Serializable] as the day-end types are.
 */
using Focus.Common.DataStructs;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [DataContract]
    public class POSEODCardWiseAmountSync
    {
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public int BankCardMasterId { get; set; }
        [DataMember]
        public decimal DifferenceAmount { get; set; }
        [DataMember]
        public decimal ReportedAmount { get; set; }
        [DataMember]
        public decimal CardCharges { get; set; }
        [DataMember]
        public int VoucherCount { get; set; }
    }

    [DataContract]
    public class POSEODEPaymentWiseAmountSync
    {
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public int EPaymentId { get; set; }
        [DataMember]
        public decimal DifferenceAmount { get; set; }
        [DataMember]
        public decimal ReportedAmount { get; set; }
        [DataMember]
        public decimal CardCharges { get; set; }
        [DataMember]
        public EPaymentType VoucherType { get; set; }
    }

    [DataContract]
    public class POSEODCurrencySync
    {
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public decimal AmountInBaseCurrency { get; set; }
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public bool DayIn { get; set; }
        [DataMember]
        public string Remarks { get; set; }
        [DataMember]
        public decimal DifferenceAmount { get; set; }
        /// <summary>
        /// Each currency row nests its denomination rows, and each of those repeats EODId, so the
        /// id appears at both levels.
        /// </summary>
        [DataMember]
        public List<POSEODDenominationSync> EODDenomination { get; set; }
    }

    [DataContract]
    public class POSEODDenominationSync
    {
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public int DenominationId { get; set; }
    }

    /// <summary>
    /// Unlike the other rows here it has no EODId, but it repeats the CurrencyId, DayIn and Remarks
    /// fields found on POSEODCurrencySync.
    /// </summary>
    [DataContract]
    public class POSEODDenominationDetailSync
    {
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public int CurrencyId { get; set; }
        [DataMember]
        public bool DayIn { get; set; }
        [DataMember]
        public int DenominationId { get; set; }
        [DataMember]
        public string Remarks { get; set; }
    }

    [DataContract]
    public class POSEODStockEntrySync
    {
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public int RowId { get; set; }
        [DataMember]
        public int UnitId { get; set; }
    }

    /// <summary>
    /// Inherits every member of the stock entry row; since the base is also a data contract, those
    /// members are serialized along with WastageQuantity.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class POSEODWastageEntrySync : POSEODStockEntrySync
    {
        /// <summary>
        /// WastageQuantity is an int while the inherited Quantity is decimal, so fractional wastage
        /// cannot be held here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int WastageQuantity { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class EODPaymentTypeSummarySync : EODPaymentTypeSummary
    {
        /// <summary>
        /// Adds the EODId that ties a payment type summary row to its day-end when synced.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int EODId { get; set; }
    }
}
