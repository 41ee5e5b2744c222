using System;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A counter's day-in (tCore_EOD row): the voucher, date and time it opened, the cashier, the
    /// opening cash and its currencies; as read back, the cash moved since and whether the last
    /// day was closed (DayOut).
    /// </summary>
    [Serializable]
    public class DayInStruct
    {
        public string VoucherRefNo { get; set; }
        public int StartDate { get; set; }
        public int StartTime { get; set; }
        public int CountNo { get; set; }
        public string CounterName { get; set; }
        public int UserId { get; set; }
        public int LocationId { get; set; }
        public long TransactionId { get; set; }
        public int FirstCashInId { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal CashIn { get; set; }
        public decimal CashOut { get; set; }
        public decimal CashInDrawer { get; set; }
        public decimal CashCollection { get; set; }
        public decimal ClosingCashBal { get; set; }
        public short DayOut { get; set; }
        public DenominationStruct[] CurrencyDetails { get; set; }

        // As the day-out reads it back (008's DayInDayOut): the day-end's id and closing voucher, the
        // day's bill range, invoices, quantity, discount, order types, void and complimentary values, and
        // the footer fields' totals (Name the field, Tag a one-element double[] with the amount).
        public int EODId { get; set; }
        public long ClosingTransId { get; set; }
        public string StartBillNo { get; set; }
        public string EndBillNo { get; set; }
        public int TotalNoOfInvoice { get; set; }
        public decimal TotalQtySold { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal DineIn { get; set; }
        public decimal TakeAway { get; set; }
        public decimal HomeDelivery { get; set; }
        public decimal VoidItemVal { get; set; }
        public decimal CompItemVal { get; set; }
        public System.Collections.Generic.List<Focus.Common.DataStructs.IdNamePair> lstFooterDetails { get; set; }
    }
}
