namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The POS documents whose postings the day-end consolidates (ConsolidatedPostingVType.VoucherType): sales,
    /// billing, orders, returns, gift vouchers, cash in/out/collected, kitting, void adjustments, the cash
    /// difference; the day-in/day-out's own entry last, which the consolidation skips. No source gives the
    /// numbers: numbered in order.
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
        DayInDayOut,
        // the voucher types 008's mobile allocation lists (clsAssignedUsers) switch on (a voucher type
        // masked to its class, 0xFF00 as its comment gives; stock receipts and debit notes whole):
        // VTTYPE's classes where it names them (receipt note, purchase, delivery note, debit note,
        // material receipt/issue, QC for the inspection), the stock delivery a free class; All as VTTYPE.ALL
        GoodsReceiptNote = 0x1900,
        PurchaseInvoice = 0x0900,
        DeliveryNote = 0x1D00,
        DebitNote = 0x0500,
        StockReceipt = 0x2000,
        StockIssue = 0x3600,
        Inspection = 0x2C00,
        StockDelivery = 0x5800,
        All = 0xFFFF,
        VoucherTypeMask = 0xFF00
    }
}
