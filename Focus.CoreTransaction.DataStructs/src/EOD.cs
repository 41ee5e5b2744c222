using System;
using System.Collections.Generic;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A counter's day-end (the tCore_EOD row SaveDayOut updates): the cash in the drawer, the takings by kind
    /// (cash, coupon, voucher, credit, card sales and their returns, cash in/out, round-off), the closing and confirmed
    /// balance, the cash counted per currency, the stock and wastage counted, the card-wise differences.
    /// </summary>
    [Serializable]
    public class EOD
    {
        public int EODId { get; set; }
        public long TransactionId { get; set; }
        public long ClosingTransId { get; set; }
        public int LocationId { get; set; }
        public int EndDate { get; set; }
        public int EndTime { get; set; }
        public bool DayOut { get; set; }
        public bool ConfmCashBal { get; set; }
        public decimal CashInDrawer { get; set; }
        public decimal GiftVoucherAmount { get; set; }
        public decimal CardAmount { get; set; }
        public decimal CuponAmount { get; set; }
        public decimal CheqAmount { get; set; }
        public decimal CashSales { get; set; }
        public decimal CuponSales { get; set; }
        public decimal VoucherSales { get; set; }
        public decimal CreditSales { get; set; }
        public decimal CardSales { get; set; }
        public decimal CashSalesReturn { get; set; }
        public decimal CuponSalesReturn { get; set; }
        public decimal CreditSalesReturn { get; set; }
        public decimal CashIn { get; set; }
        public decimal CashOut { get; set; }
        public decimal RoundOfAmount { get; set; }
        public decimal CloseCashBal { get; set; }
        public decimal DiffCashBal { get; set; }
        public decimal CashCollection { get; set; }
        public decimal DiscVoucherBal { get; set; }
        public decimal CreditNoteIssue { get; set; }
        public decimal CreditCardAmt { get; set; }
        public decimal DebitCardAmt { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal TotalQtySold { get; set; }
        public decimal PointsRedemption { get; set; }
        public decimal HomeDelivery { get; set; }
        public decimal TakeAway { get; set; }
        public decimal CompItemVal { get; set; }
        public decimal VoidItemVal { get; set; }
        public int SalesReturnCount { get; set; }
        public int TotalNoOfInvoice { get; set; }
        public DenominationStruct[] CurrencyDetails { get; set; }
        public StockEntryStruct[] StockEntry { get; set; }
        public WastageEntryStruct[] WastageEntry { get; set; }
        public List<Summary> lstSummary { get; set; }
        // the day-in it closes (010's day end copies them from the DayInStruct it read), the
        // day's further takings, the reported discount-voucher amount, the footer fields and the
        // cash changed per currency it prints and saves
        public string VoucherRefNo { get; set; }
        public int StartDate { get; set; }
        public int StartTime { get; set; }
        public string StartBillNo { get; set; }
        public string EndBillNo { get; set; }
        public int LastCashInId { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal DineIn { get; set; }
        public decimal PreOrderCashSales { get; set; }
        public decimal NetSales { get; set; }
        public decimal CashChange { get; set; }
        public decimal CreditNoteRedemption { get; set; }
        public decimal DVReptAmt { get; set; }
        public List<Focus.Common.DataStructs.IdNamePair> lstFooterDetails { get; set; }
        public List<CurrencyWiseStruct> lstCurrencyWiseStruct { get; set; }
    }
}
