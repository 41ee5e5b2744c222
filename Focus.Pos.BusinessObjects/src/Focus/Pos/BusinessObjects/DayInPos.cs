/*
 * Declares five serializable data records with no behavior. DayInPos gathers one counter session's
 * opening details, cash movements, bill range, order-type and payment breakdowns, while
 * OtherEODDetailsPos, EODFooterDetailsPos, VoucherDetailsPos and SummaryPos hold smaller groups of
 * totals, name-amount lines, voucher amounts and summary rows. DayInPos reaches SummaryPos through
 * CardWiseAmountSummary, and OtherEODDetailsPos nests EODFooterDetailsPos. Nothing is computed or
 * checked here, so agreement between totals and their breakdowns depends on whoever fills these
 * objects.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;


namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Every property carries DataMember with no Name, so DataContractSerializer uses the property
    /// name as the wire name, and renaming any property breaks exchange with peers that still use
    /// the old name.
    /// </summary>
    [DataContract, Serializable]
    public class DayInPos
    {
        [DataMember]
        public string VoucherRefNo { get; set; }
        [DataMember]
        public int StartDate { get; set; }
        [DataMember]
        public int CountNo { get; set; }
        [DataMember]
        public int CounterId { get; set; }
        [DataMember]
        public string CounterName { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public int OutletId { get; set; }
        [DataMember]
        public long TransactionId { get; set; }
        [DataMember]
        public decimal OpeningBalance { get; set; }
        [DataMember]
        public int StartTime { get; set; }
        [DataMember]
        public int FirstCashInId { get; set; }
        [DataMember]
        public int EODId { get; set; }
        [DataMember]
        public long ClosingTransId { get; set; }
        [DataMember]
        public long OpeningTransId { get; set; }
        /// <summary>
        /// DayOut and SingleDayEndDoneToday are plain flags; nothing here stops both being set or
        /// ties them to EODId or ClosingTransId.
        /// </summary>
        [DataMember]
        public bool DayOut { get; set; }
        [DataMember]
        public bool SingleDayEndDoneToday { get; set; }
        [DataMember]
        public decimal ClosingCashBal { get; set; }
        [DataMember]
        public decimal CashIn { get; set; }
        [DataMember]
        public decimal CashOut { get; set; }
        [DataMember]
        public decimal CashCollection { get; set; }
        [DataMember]
        public decimal CashInDrawerReportedAmount { get; set; }
        [DataMember]
        public decimal VoidItemVal { get; set; }
        [DataMember]
        public decimal CompItemVal { get; set; }
        [DataMember]
        public decimal DineIn { get; set; }
        [DataMember]
        public decimal TakeAway { get; set; }
        [DataMember]
        public decimal HomeDelivery { get; set; }
        [DataMember]
        public string StartBillNo { get; set; }
        [DataMember]
        public string EndBillNo { get; set; }
        [DataMember]
        public int TotalNoOfInvoice { get; set; }
        [DataMember]
        public decimal TotalQtySold { get; set; }
        [DataMember]
        public decimal TotalDiscount { get; set; }
        [DataMember]
        public CurrencyWiseStructPos[] CurrencyDetails { get; set; }
        [DataMember]
        public ExchangeRateBody[]   ExchangeRate { get; set; }
        [DataMember]
        public EODPaymentTypeSummary[] EODPaymentTypeSummary { get; set; }
        [DataMember]
        public CashDenomination[] DenominationDetails { get; set; }
        /// <summary>
        /// This is the one List-typed collection on DayInPos; the other breakdowns are arrays, so
        /// adding items works here but the arrays need a new array.
        /// </summary>
        [DataMember]
        public List<CashDenomination> CashCollectionDenominationDetails { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        /// <summary>
        /// Status is a single byte, so it holds only values from 0 to 255.
        /// </summary>
        [DataMember]
        public byte Status { get; set; }
        /// <summary>
        /// FooterDetails and LinewiseDetails use IdNamePair, unlike the EODFooterDetailsPos arrays
        /// in OtherEODDetailsPos, so copying between the two types needs a mapping.
        /// </summary>
        [DataMember]
        public IdNamePair[] FooterDetails { get; set; }
        [DataMember]
        public IdNamePair[] LinewiseDetails { get; set; }
        [DataMember]
        public CardWiseAmountPos[] CardTypePayment { get; set; }
        [DataMember]
        public OrderTypesInfo[] OrderTypeInfo { get; set; }
        [DataMember]
        public OrderTypesInfo[] DynamicOrderTypeInfo{ get; set; }
        [DataMember]
        public CardWiseAmountPos[] CardWiseAmount { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EPaymentWiseAmount { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EPaymentWiseAmountPreOrder { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EPaymentWiseAmountSaleInvoice { get; set; }
        [DataMember]
        public CardWiseAmountPos[] EPaymentWiseAmountSaleReturn { get; set; }

        /// <summary>
        /// CardWiseAmountSummary links DayInPos to SummaryPos rows, whose amounts are kept as text.
        /// </summary>
        [DataMember]
        public List<SummaryPos> CardWiseAmountSummary { get; set; }
        [DataMember]
        public decimal CreditCardAmount { get; set; }
        [DataMember]
        public decimal DebitCardAmount { get; set; }
    }

    /// <summary>
    /// Repeats the bill range and totals of DayInPos, but names the quantity TotalSalesQty rather
    /// than TotalQtySold, so code copying between them must map that field by hand.
    /// </summary>
    [DataContract, Serializable]
    public class OtherEODDetailsPos
    {
        [DataMember]
        public string StartBillNo { get; set; }
        [DataMember]
        public string EndBillNo { get; set; }
        [DataMember]
        public int TotalNoOfInvoice { get; set; }
        [DataMember]
        public decimal TotalSalesQty { get; set; }
        [DataMember]
        public decimal TotalDiscount { get; set; }
        [DataMember]
        public EODFooterDetailsPos[] EODFooterDetails { get; set; }
        /// <summary>
        /// The property name is the serialized member name, so it must be kept as spelled to stay
        /// compatible.
        /// </summary>
        [DataMember]
        public EODFooterDetailsPos[] EODLinwwiseDetails { get; set; }
    }

    [DataContract, Serializable]
    public class EODFooterDetailsPos
    {
        [DataMember]
        public string FooterFieldName { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
    }
    /// <summary>
    /// Groups a voucher type, an account and an amount with a per-currency breakdown and a count;
    /// nothing here keeps Amount equal to the sum of the currency entries.
    /// </summary>
    [DataContract, Serializable]
    public class VoucherDetailsPos
    {
        [DataMember]
        public int VoucherType { get; set; }
        [DataMember]
        public int Account { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public List<CurrencyWiseStructPos> lstCurrencyWiseStruct { get; set; }
        [DataMember]
        public int VoucherCount { get; set; }
    }
    /// <summary>
    /// ActualAmount, ReportedAmount, DiffAmount and CardCharges are strings, so arithmetic on them
    /// needs parsing first, and nothing here checks that DiffAmount matches the other two.
    /// </summary>
    [DataContract, Serializable]
    public class SummaryPos
    {
        [DataMember]
        public int EodDiffAcc { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string ActualAmount { get; set; }
        [DataMember]
        public string ReportedAmount { get; set; }
        [DataMember]
        public string DiffAmount { get; set; }
        [DataMember]
        public int BankAccId { get; set; }
        [DataMember]
        public int MasterId { get; set; }
        [DataMember]
        public string CardCharges { get; set; }
        [DataMember]
        public string CardType { get; set; }
        [DataMember]
        public int VoucherCount { get; set; }
    }
}
