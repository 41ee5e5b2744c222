namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The POS documents whose postings the day-end consolidates (ConsolidatedPostingVType.VoucherType, and the
    /// position of their entry in the list of consolidation types): sales, billing, orders, returns, gift
    /// vouchers, cash in/out/collected, kitting, void adjustments, the cash difference; the day-in/day-out's
    /// own entry last, where the consolidation ends. No source gives the numbers: numbered in order.
    /// </summary>
    public enum Vouchers
    {
        Sales,
        Billing,
        MultiRefBilling,
        EPOSSales,
        SalesOrder,
        POSSalesOrder,
        POSSalesReturn,
        ROSSalesReturn,
        GiftVoucherSales,
        CashIn,
        CashOut,
        CashCollected,
        Kitting,
        Dekitting,
        VoidAdjustment,
        EODCashDifference,
        DayInDayOut
    }
}
