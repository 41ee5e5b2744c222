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
    }
}
