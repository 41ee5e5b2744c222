/*
 * Carries one end-of-day summary for a point-of-sale counter as a serializable data contract:
 * money totals, counts, identifiers, flags and date or time values, plus child lists of per-card,
 * per-payment, currency, denomination, stock and wastage records. Every member is a plain
 * auto-property, so the class holds state only and computes, checks or links nothing itself.
 * Callers fill the values and the data contract serializer writes and reads them by property name.
 * No member sets a Name or Order, so renaming a property changes the serialized contract that both
 * sides must share.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Only properties marked with DataMember are serialized, so a new property without that
    /// attribute is silently dropped. The data contract serializer does not run constructors or
    /// property initializers when reading, so any defaults must come from whoever fills the object.
    /// </summary>
    [DataContract]
    public class SyncEODPOS
    {
        /// <summary>
        /// CardAmount, CardSales, mCardActAmt, CreditCardAmt and DebitCardAmt are stored
        /// independently. Nothing here keeps them in agreement, so each one must be set explicitly
        /// by the producer.
        /// </summary>
        [DataMember]
        public decimal CardAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal CardSales
        {
            get;
            set;
        }
        [DataMember]
        public decimal CashActAmt
        {
            get;
            set;
        }
        /// <summary>
        /// If a member is missing from an incoming payload, it keeps the default of its type: 0 for
        /// decimal and int, false for bool, null for string and List.
        /// </summary>
        [DataMember]
        public decimal CashCollection
        {
            get;
            set;
        }
        [DataMember]
        public decimal CashIn
        {
            get;
            set;
        }
        [DataMember]
        public decimal CashInDrawer
        {
            get;
            set;
        }
        [DataMember]
        public decimal CashOut
        {
            get;
            set;
        }
        [DataMember]
        public decimal CashSales
        {
            get;
            set;
        }
        /// <summary>
        /// The blank line between the attribute and the property has no effect, and the attribute
        /// still applies to CashSalesReturn.
        /// </summary>
        [DataMember]

        public decimal CashSalesReturn
        {
            get;
            set;
        }
        [DataMember]
        public decimal CheqAmount
        {
            get;
            set;
        }

        [DataMember]
        public decimal ChequeActAmt
        {
            get;
            set;
        }
        [DataMember]
        public decimal CloseCashBal
        {
            get;
            set;
        }
        /// <summary>
        /// The transaction identifiers are long, while EODId and the cash-in identifiers are int.
        /// Changing either width changes the serialized type.
        /// </summary>
        [DataMember]
        public long ClosingTransactionId
        {
            get;
            set;
        }
        /// <summary>
        /// This bool cannot show "not set": a payload without this member reads as false, just like
        /// an explicit false.
        /// </summary>
        [DataMember]
        public bool ConfmCashBal
        {
            get;
            set;
        }
        [DataMember]
        public int CounterNo
        {
            get;
            set;
        }
        [DataMember]
        public decimal CouponActAmt
        {
            get;
            set;
        }
        /// <summary>
        /// CreatedDate, ModifiedDate and SyncReceivedDate are long, while StartDate, EndDate and
        /// the time fields are int. The class does no conversion, so their encoding is whatever the
        /// code that fills them uses.
        /// </summary>
        [DataMember]
        public long CreatedDate
        {
            get;
            set;
        }
        [DataMember]
        public decimal CreditSales
        {
            get;
            set;
        }
        [DataMember]
        public decimal CreditSalesReturn
        {
            get;
            set;
        }
        [DataMember]
        public decimal CuponAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal CuponSales
        {
            get;
            set;
        }
        [DataMember]
        public decimal CuponSalesReturn
        {
            get;
            set;
        }
        [DataMember]
        public bool DayOut
        {
            get;
            set;
        }
        /// <summary>
        /// This difference value is stored as given, not derived from CloseCashBal, CashInDrawer or
        /// OpeningBalance. If those inputs change, the producer must recompute it.
        /// </summary>
        [DataMember]
        public decimal DiffCashBal
        {
            get;
            set;
        }
        [DataMember]
        public decimal DiscVoucherBal
        {
            get;
            set;
        }
        [DataMember]
        public bool EditedFrom
        {
            get;
            set;
        }
        [DataMember]
        public int EditingLocation
        {
            get;
            set;
        }
        /// <summary>
        /// EndDate and EndTime are kept separately from ActualDayEndDate and ActualDayEndTime
        /// further down. Both pairs are serialized, and the class does not relate them.
        /// </summary>
        [DataMember]
        public int EndDate
        {
            get;
            set;
        }
        [DataMember]
        public int EndTime
        {
            get;
            set;
        }
        /// <summary>
        /// EODId is int and EODTransactionId is long, so the two values are not interchangeable
        /// without a widening or narrowing conversion.
        /// </summary>
        [DataMember]
        public int EODId
        {
            get;
            set;
        }
        [DataMember]
        public long EODTransactionId
        {
            get;
            set;
        }
        [DataMember]
        public int FirstCashInId
        {
            get;
            set;
        }
        [DataMember]
        public decimal GiftVoucherAmount
        {
            get;
            set;
        }
        [DataMember]
        public bool IsPosted
        {
            get;
            set;
        }
        [DataMember]
        public int LastCashInId
        {
            get;
            set;
        }
        [DataMember]
        public int LocationId
        {
            get;
            set;
        }
        /// <summary>
        /// The child lists, from this one through EODWastageEntry, are not initialized here and can
        /// be null after deserialization when absent. Consumers should treat null and empty as
        /// separate cases before iterating.
        /// </summary>
        [DataMember]
        public List<POSEODCardWiseAmountSync> EODCardWiseAmount { get; set; }

        [DataMember]
        public List<POSEODEPaymentWiseAmountSync> EODEPaymentWiseAmount { get; set; }

        [DataMember]
        public List<POSEODCurrencySync> EODCurrency { get; set; }

        [DataMember]
        public List<POSEODDenominationSync> EODDenomination { get; set; }

        [DataMember]
        public List<EODPaymentTypeSummarySync> EODPaymentTypeSummary { get; set; }

        [DataMember]
        public List<POSEODStockEntrySync> EODStockEntry { get; set; }

        [DataMember]
        public List<POSEODWastageEntrySync> EODWastageEntry { get; set; }

        /// <summary>
        /// The serialized member name keeps the lowercase "m" prefix exactly as written, so the
        /// other end must use the same spelling.
        /// </summary>
        [DataMember]
        public decimal mCardActAmt
        {
            get;
            set;

        }
        [DataMember]
        public decimal mGiftVoucherActAmt
        {
            get;
            set;

        }
        [DataMember]
        public long ModifiedDate
        {
            get;
            set;
        }
        [DataMember]
        public decimal OpeningBalance
        {
            get;
            set;
        }
        /// <summary>
        /// Remarks is the only free-text member apart from the pre-order voucher numbers, and it
        /// may be null.
        /// </summary>
        [DataMember]
        public string Remarks
        {
            get;
            set;
        }
        [DataMember]
        public decimal RoundOfAmount
        {
            get;
            set;
        }
        [DataMember]
        public int StartDate
        {
            get;
            set;
        }
        [DataMember]
        public int StartTime
        {
            get;
            set;
        }
        /// <summary>
        /// Status is a byte, so it can hold only 0 to 255. This class does not define the meaning
        /// of any value.
        /// </summary>
        [DataMember]
        public byte Status
        {
            get;
            set;
        }
        [DataMember]
        public long SyncReceivedDate
        {
            get;
            set;
        }
        [DataMember]
        public long OpeningTransactionId
        {
            get;
            set;
        }
        [DataMember]
        public int UserId
        {
            get;
            set;
        }
        [DataMember]
        public int VoucherRefNo
        {
            get;
            set;
        }
        [DataMember]
        public decimal VoucherSales
        {
            get;
            set;
        }
        [DataMember]
        public decimal CreditNoteSales
        {
            get;
            set;
        }
        [DataMember]
        public decimal CreditCardAmt
        {
            get;
            set;
        }
        [DataMember]
        public decimal DebitCardAmt
        {
            get;
            set;
        }
        [DataMember]
        public decimal TotalDiscount
        {
            get;
            set;
        }
        /// <summary>
        /// TotalQtySold is decimal and allows fractional quantities, while
        /// SalesReturnProductQuantity is int and holds whole numbers only.
        /// </summary>
        [DataMember]
        public decimal TotalQtySold
        {
            get;
            set;
        }
        [DataMember]
        public decimal PointsRedemptionSale
        {
            get;
            set;
        }
        [DataMember]
        public decimal TakeAway
        {
            get;
            set;
        }
        [DataMember]
        public decimal HomeDelivery
        {
            get;
            set;
        }
        [DataMember]
        public decimal VoidItemVal
        {
            get;
            set;
        }
        [DataMember]
        public decimal CompItemVal
        {
            get;
            set;
        }
        /// <summary>
        /// SalesReturnCount and TotalNoOfInvoice are counts, not amounts, and are stored as int.
        /// </summary>
        [DataMember]
        public int SalesReturnCount
        {
            get;
            set;
        }
        [DataMember]
        public int TotalNoOfInvoice
        {
            get;
            set;
        }
        [DataMember]
        public decimal EPaymentSales
        {
            get;
            set;
        }
        /// <summary>
        /// The PreOrder deposit members each hold one payment kind separately, and the class keeps
        /// no total of them. A new payment kind needs its own member here.
        /// </summary>
        [DataMember]
        public decimal PreOrderCashDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderCreditCardDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderDebitCardDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderChequeDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderCreditNoteDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderCreditSaleDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderPointsRedemptionDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderGiftVoucherDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderDiscountVoucherDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderEPaymentDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal CreditCardSalesReturn
        {
            get;
            set;
        }
        [DataMember]
        public decimal DebitCardSalesReturn
        {
            get;
            set;
        }
        [DataMember]
        public decimal EPaymentSalesReturn
        {
            get;
            set;
        }
        /// <summary>
        /// The three pre-order voucher counts are independent ints with no check here on how they
        /// relate to each other.
        /// </summary>
        [DataMember]
        public int PreOrderVoucherCount
        {
            get;
            set;
        }
        [DataMember]
        public int PreOrderCollectedVoucherCount
        {
            get;
            set;
        }
        [DataMember]
        public int PreOrderCancelledVoucherCount
        {
            get;
            set;
        }
        /// <summary>
        /// The amounts with and without deposit are both stored as supplied. Neither is computed
        /// here from the other or from the deposit members.
        /// </summary>
        [DataMember]
        public decimal PreOrderCollectedAmountWithDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderCollectedAmountWithoutDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal GrossSales
        {
            get;
            set;
        }
        [DataMember]
        public int SalesReturnProductQuantity
        {
            get;
            set;
        }
        [DataMember]
        public decimal TotalDayEndDifference
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderInvoiceAmount
        {
            get;
            set;
        }
        /// <summary>
        /// The start and end voucher numbers are strings, so the class does no numeric ordering or
        /// range check on them, and either may be null.
        /// </summary>
        [DataMember]
        public string PreOrderStartVoucherNumber
        {
            get;
            set;
        }
        [DataMember]
        public string PreOrderEndVoucherNumber
        {
            get;
            set;
        }
        /// <summary>
        /// ShiftId is a plain int that sits alongside CounterNo, LocationId and UserId with no link
        /// enforced between them.
        /// </summary>
        [DataMember]
        public int ShiftId
        {
            get;
            set;
        }
        /// <summary>
        /// Prepaid wallet values follow the sale, reported and pre-order deposit pattern also used
        /// for Sodexo below. Each value is stored separately.
        /// </summary>
        [DataMember]
        public decimal PrePaidWalletSale
        {
            get;
            set;
        }
        [DataMember]
        public decimal PrePaidWalletReportedAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderPrePaidWalletDeposit
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderCollectedVoucherPreviousAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal SodexoActualAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal SodexoReportedAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal PreOrderSodexoDeposit
        {
            get;
            set;
        }
        /// <summary>
        /// ActualDayEndDate and ActualDayEndTime are int, matching the types of EndDate and
        /// EndTime.
        /// </summary>
        [DataMember]
        public int ActualDayEndDate
        {
            get;
            set;
        }
        [DataMember]
        public int ActualDayEndTime
        {
            get;
            set;
        }
        /// <summary>
        /// CreditSaleReportedAmount and CreditSaleSalesReturn sit apart from CreditSales and
        /// CreditSalesReturn near the top. All four are serialized independently under their own
        /// names.
        /// </summary>
        [DataMember]
        public decimal CreditSaleReportedAmount
        {
            get;
            set;
        }
        [DataMember]
        public decimal CreditSaleSalesReturn
        {
            get;
            set;
        }
        /// <summary>
        /// AverageDineInAmount is stored rather than computed from TotalNoOfInvoice or any sales
        /// total, so a producer that changes those must update it too.
        /// </summary>
        [DataMember]
        public decimal AverageDineInAmount
        {
            get;
            set;
        }     
        /// <summary>
        /// This property has the same name as its element type. Like the other lists, it can be
        /// null when absent from the payload.
        /// </summary>
        [DataMember]
        public List<PaymentWiseVoucherCount> PaymentWiseVoucherCount { get; set; } 
        
    }
}
