/*
 * Collects footer values for a printed bill and for an end-of-day report into one flat record with
 * no logic of its own; callers set each property and read it back. Most bill-region amounts are
 * double, and most EOD-prefixed amounts are decimal. Moving a value between the two groups
 * therefore needs a double/decimal conversion. No property has an initializer, so numbers start at
 * zero and strings, arrays and the list start at null. Only members marked DataMember are carried
 * by data contract serialization.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// With DataContract set, the data contract serializer writes only DataMember properties.
    /// Serializable lets formatters such as BinaryFormatter take every backing field, including the
    /// unmarked properties further down.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillPrintingFooter
    {
        #region Senario specific footer fields
        /// <summary>
        /// Date and Time are plain strings, so their format is whatever the caller writes; nothing
        /// here parses or checks them. No DataMember sets a Name, so each serialized name is the
        /// property name, and renaming a property changes the wire form.
        /// </summary>
        [DataMember]
        public string Date { get; set; }
        [DataMember]
        public string Time { get; set; }
        [DataMember]
        public double FGrossAmount { get; set; }
        [DataMember]
        public double FNetAmount { get; set; }
        [DataMember]
        public double FTotalNetWithoutVAT { get; set; }
        [DataMember]
        public double FSPLDiscount { get; set; }
        [DataMember]
        public double FSchemeSavingAmount { get; set; }
        [DataMember]
        public double FPointsDiscount { get; set; }
        [DataMember]
        public double RoundOff { get; set; }
        [DataMember]
        public double FBillAmount { get; set; }
        [DataMember]
        public string FDiscountText1 { get; set; }
        [DataMember]
        public string FCustomer { get; set; }
        [DataMember]
        public string FCustomerCode { get; set; }
        [DataMember]
        public string FCustomerAddress { get; set; }
        [DataMember]
        public double FQTY { get; set; }
        [DataMember]
        public double FDiscount { get; set; }
        [DataMember]
        public double FDiscountPercent { get; set; }
        [DataMember]
        public double FTax { get; set; }
        [DataMember]
        public string FCCardNo { get; set; }
        [DataMember]
        public string FCCardName { get; set; }
        [DataMember]
        public string FCCardType { get; set; }
        [DataMember]
        public string FCard { get; set; }
        /// <summary>
        /// Amount and SurChange are double like their F-prefixed neighbours, and no rule in this
        /// class ties them to FCard or the card fields around them.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public double SurChange { get; set; }
        [DataMember]
        public string FCardApprovalNo { get; set; }
        [DataMember]
        public string FAmountInWords { get; set; }
        [DataMember]
        public double FCouponsAmt { get; set; }
        /// <summary>
        /// Only one currency, rate and amount slot exists in this region. The per-currency array
        /// for the end-of-day report further down is a separate member.
        /// </summary>
        [DataMember]
        public string FCurrency1 { get; set; }
        [DataMember]
        public double FExcRate1 { get; set; }
        [DataMember]
        public double FCurrencyAmt { get; set; }
        [DataMember]
        public string FCheque { get; set; }
        [DataMember]
        public double FChange { get; set; }
        [DataMember]
        public double FVat { get; set; }
        [DataMember]
        public double FTotalSaving { get; set; }
        [DataMember]
        public double FCreditSales { get; set; }
        [DataMember]
        public double FDeposit { get; set; }
        [DataMember]
        public double FVoucherPayment { get; set; }
        /// <summary>
        /// No member is derived from another. FBalancePoints is not computed from PreviousPoints
        /// and FRevertedPoints, and FBillAmount is not computed from FNetAmount and RoundOff, so
        /// the caller must keep such figures consistent.
        /// </summary>
        [DataMember]
        public double FBalancePoints { get; set; }
        [DataMember]
        public double FRevertedPoints { get; set; }
        [DataMember]
        public string FPromotionalMessage { get; set; }
        [DataMember]
        public string FIssuedCouponNo { get; set; }
        [DataMember]
        public string FReturnType { get; set; }
        [DataMember]
        public string TransactionNarration { get; set; }
        [DataMember]
        public double PreviousPoints { get; set; }
        #endregion

        #region EOD report specific footer fields
        /// <summary>
        /// End-of-day amounts use decimal, so base-ten values such as 0.1 are held exactly. A cast
        /// from a bill-region double into one of these keeps at most about 15 significant digits.
        /// </summary>
        [DataMember]
        public decimal EODOpeningBalance { get; set; }
        [DataMember]
        public decimal EODCashSales { get; set; }
        [DataMember]
        public decimal EODCouponSales { get; set; }
        [DataMember]
        public decimal EODVoucherSales { get; set; }
        [DataMember]
        public decimal EODCreditSales { get; set; }
        [DataMember]
        public decimal EODCardSales { get; set; }
        [DataMember]
        public decimal EODCashSalesReturn { get; set; }
        [DataMember]
        public decimal EODCouponSalesReturn { get; set; }
        [DataMember]
        public decimal EODCreditSalesReturn { get; set; }
        [DataMember]
        public decimal EODCreditCardSalesReturn { get; set; }
        [DataMember]
        public decimal EODDebitCardSalesReturn { get; set; }
        [DataMember]
        public decimal EODEPaymentSalesReturn { get; set; }
        [DataMember]
        public decimal EODCashIn { get; set; }
        [DataMember]
        public decimal EODCashOut { get; set; }
        [DataMember]
        public decimal EODCashCollection { get; set; }
        [DataMember]
        public decimal EODRoundoffAmount { get; set; }
        /// <summary>
        /// The closing balance, the difference and the cash in drawer are each stored as given;
        /// EODDiffCashBalance is never worked out from the other two here.
        /// </summary>
        [DataMember]
        public decimal EODCloseCashBalance { get; set; }
        [DataMember]
        public decimal EODDiffCashBalance { get; set; }
        [DataMember]
        public decimal EODCashInDrawer { get; set; }
        [DataMember]
        public decimal EODVoidValue { get; set; }
        [DataMember]
        public decimal EODComplimentaryValue { get; set; }
        [DataMember]
        public decimal EODCreditCardSales { get; set; }
        [DataMember]
        public decimal EODDebitCardSales { get; set; }
        [DataMember]
        public decimal EODTotalNet { get; set; }
        [DataMember]
        public decimal EODTotalNetWithoutVAT { get; set; }
        [DataMember]
        public decimal EODTotalPreOrderNet { get; set; }
        [DataMember]
        public decimal EODPreOrderAmount { get; set; }
        [DataMember]
        public string EODPreOrderStartVoucherNumber { get; set; }
        [DataMember]
        public string EODPreOrderEndVoucherNumber { get; set; }
        [DataMember]
        public decimal EODGrossSales { get; set; }
        [DataMember]
        public decimal EODTotalNetWithoutPreOrder { get; set; }
        [DataMember]
        public decimal EODTotalDiscount { get; set; }
        /// <summary>
        /// This count is decimal, while EODSalesReturnProductQuantity further down is int, so the
        /// two return counts do not share a type.
        /// </summary>
        [DataMember]
        public decimal EODTotalSalesReturnCount { get; set; }
        [DataMember]
        public decimal EODCreditNoteSales { get; set; }
        [DataMember]
        public decimal EODEPaymentSales { get; set; }
        [DataMember]
        public decimal EODChequeSales { get; set; }
        [DataMember]
        public decimal EODPointsRedemptionSales { get; set; }
        [DataMember]
        public decimal EODPrePaidWalletSale { get; set; }
        [DataMember]
        public decimal EODPrePaidWalletReportedAmount { get; set; }
        [DataMember]
        public decimal EODTotalDifferenceAmount { get; set; }
        [DataMember]
        public decimal EODDiscountVoucherSales { get; set; }
        /// <summary>
        /// These GST figures switch back to double although they sit among decimal EOD members.
        /// </summary>
        [DataMember]
        public double CGST { get; set; }
        [DataMember]
        public double SGST { get; set; }
        [DataMember]
        public double CGSTInclusive { get; set; }
        [DataMember]
        public double SGSTInclusive { get; set; }
        [DataMember]
        public double CGSTExclusive { get; set; }
        [DataMember]
        public double SGSTExclusive { get; set; }
        [DataMember]
        public int TotalNumberOfInvoice { get; set; }
        [DataMember]
        public decimal TotalQuantitySold { get; set; }
        /// <summary>
        /// Each array stays null until assigned, since nothing here creates an empty one. Code that
        /// loops over them must treat null as having no rows.
        /// </summary>
        [DataMember]
        public WastageEntryStructPos[] EODWastage { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EODCardwisePayment { get; set; }
        /// <summary>
        /// EODEPayment and its PreOrder, SaleInvoice and SaleReturn variants are separate arrays of
        /// the same element type, and no member links their totals.
        /// </summary>
        [DataMember]
        public CardWiseAmountPos[] EODEPayment { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EODEPaymentPreOrder { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EODEPaymentSaleInvoice { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EODEPaymentSaleReturn { get; set; }
        /// <summary>
        /// The property has the same name as its element type, which C# allows. Serialized output
        /// uses the property name.
        /// </summary>
        [DataMember]
        public EODPaymentTypeSummary[] EODPaymentTypeSummary { get; set; }
        [DataMember]
        public CurrencyWiseStructPos[] EODCurrencywisePayment { get; set; }
        [DataMember]
        public OrderTypesInfo[] EODOrderType { get; set; }
        [DataMember]
        public OrderTypesInfo[] EODDynamicOrderType { get; set; }
        [DataMember]
        public decimal RedeemedAmount { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public decimal PointsRedeemed { get; set; }
        [DataMember]
        public decimal PointsAwarded { get; set; }
        [DataMember]
        public decimal MiscCharges { get; set; }
        [DataMember]
        public decimal BalancePending { get; set; }
        [DataMember]
        public string Shift { get; set; }
        /// <summary>
        /// These F-prefixed payment amounts are decimal, unlike the F-prefixed doubles in the bill
        /// region.
        /// </summary>
        [DataMember]
        public decimal FCashAmount { get; set; }
        [DataMember]
        public decimal FCrCardAmount { get; set; }
        [DataMember]
        public decimal FDrCardAmount { get; set; }
        [DataMember]
        public decimal FChequeAmount { get; set; }
        [DataMember]
        public decimal FAmountPaidTill { get; set; }
        [DataMember]
        public decimal FAmountPaidNow { get; set; }
        [DataMember]
        public decimal FAmountPending { get; set; }
        [DataMember]
        public decimal FCreditAmount { get; set; }
        [DataMember]
        public IdNamePair[] PaymentTypesData { get; set; }
        [DataMember]
        public IdNamePair[] FooterFieldsData { get; set; }
        #endregion

        /// <summary>
        /// Without DataMember this array is dropped by data contract serialization, so after such a
        /// round trip it reads null. Only formatters that follow Serializable keep it.
        /// </summary>
        public BillPrintCreditNoteDetails[] CreditNoteDetails { get; set; }       

        #region Exchange and Spoilage amount to show in footer area.
        /// <summary>
        /// This property and TotalSpoilageAmt also lack DataMember, so both read 0 after a data
        /// contract round trip.
        /// </summary>
        public double TotalExchangeAmt { get; set; }
        public double TotalSpoilageAmt { get; set; }
        #endregion

        /// <summary>
        /// These deposit totals, and the members after them, sit outside any region but are still
        /// data members.
        /// </summary>
        [DataMember]
        public decimal EODPreOrderCashDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderCreditCardDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderDebitCardDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderChequeDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderCreditNoteDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderCreditSaleDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderPointsRedemptionDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderGiftVoucherDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderDiscountVoucherDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderEPaymentDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderPrePaidWalletDeposit { get; set; }
        [DataMember]
        public decimal EODPreOrderCollectedVoucherPreviousDeposit { get; set; }

        [DataMember]
        public decimal EODCreditSaleSaleReturn { get; set; }
        [DataMember]
        public decimal EODAverageDineInAmount { get; set; }
        [DataMember]
        public int EODPreOrderVoucherCount { get; set; }
        [DataMember]
        public int EODPreOrderCollectedVoucherCount { get; set; }
        [DataMember]
        public int EODPreOrderCancelledVoucherCount { get; set; }
        [DataMember]
        public string SchemeMessage { get; set; }
        [DataMember]
        public decimal FCustomerCreditLimitBalance { get; set; }
        [DataMember]
        public decimal FCustomerCreditPending { get; set; }

        /// <summary>
        /// This property will be used for getting the total quantity including exchange and spoilage quantities as well.
        /// On sales invoice it should be displayed as NumberOfItems including E/S
        /// </summary>
        [DataMember]
        public int NumberOfItemsInBill { get; set; }

        [DataMember]
        public int EODSalesReturnProductQuantity { get; set; }
        [DataMember]
        public string SalesReturnNarration { get; set; }

        [DataMember]
        public int CreditSaleAccountId { get; set; }

        /// <summary>
        /// To print discount given for that particular bill.
        /// </summary>
        [DataMember]
        public double FVATDiscount { get; set; }
        /// <summary>
        /// Stored as double, while NumberOfItemsInBill is int. The exchange and spoilage share
        /// between the two is not computed here, so the caller sets both.
        /// </summary>
        [DataMember]
        public double TotalQuantityWithoutExchangeSpoilage { get; set; }

        #region To handle the amount for prepaid
        /// <summary>
        /// Opening, recharge, balance and closing values are stored separately. For example, an
        /// opening of 100 and a recharge of 50 leaves PrePaidWalletClosingBalance at whatever the
        /// caller sets, not 150.
        /// </summary>
        [DataMember]
        public string PrePaidWalletCardNumber { get; set; }
        [DataMember]
        public string PrePaidWalletCreditSaleAccount { get; set; }
        [DataMember]
        public string PrePaidWalletRechargedBy { get; set; }
        [DataMember]
        public double PrePaidWalletRechargeAmount { get; set; }
        [DataMember]
        public double PrePaidWalletBalance { get; set; }
        [DataMember]
        public double PrePaidWalletOpeningBalance { get; set; }
        [DataMember]
        public double PrePaidWalletClosingBalance { get; set; }
        #endregion

        #region Voucher count by each payment types
        /// <summary>
        /// Unlike the other collections this is a List rather than an array. It is still null until
        /// assigned, and it shares its name with its element type.
        /// </summary>
        [DataMember]
        public List<PaymentWiseVoucherCount> PaymentWiseVoucherCount { get; set; }
        #endregion

        /// <summary>
        /// Stored, not derived. An EODTotalNet of 1000 over a TotalNumberOfInvoice of 8 gives 125
        /// here only if the caller computes and assigns it.
        /// </summary>
        [DataMember]
        public decimal EODAverageVoucherAmount { get; set; }

    }

    /// <summary>
    /// Marked DataContract, yet none of its three properties has DataMember, so the data contract
    /// serializer writes it with no content. ExpiryDate is a string in whatever format the caller
    /// chooses.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillPrintCreditNoteDetails
    {
        public string Number { get; set; }
        public decimal Value { get; set; }
        public string ExpiryDate { get; set; }
    }
}
