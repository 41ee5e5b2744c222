namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher classes as the customer portal reads them from voucher types: Voucher masks a
    /// type's class (its high byte, as VTTYPE.DOC), SalesOrder the sales orders' class;
    /// RecurringInvoice, which no source gives a code, takes the next free class after
    /// TransactionObjects' settlements.
    /// </summary>
    public enum VoucherClasses
    {
        Voucher = VTTYPE.DOC,
        SalesOrder = VTTYPE.SALES_ORDER,
        RecurringInvoice = 0x4E00,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        ClassMask = 19972,
        ProductionOrder = 19973,
        ProductionReceiving = 19974,
        Records = 19975,
    }
}
