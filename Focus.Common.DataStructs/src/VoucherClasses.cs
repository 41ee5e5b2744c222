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
        // 006's inter-company posting (DataSyncInboxOutbox) compares a voucher type's class
        // (ClassTypes, the high byte it also masks with 65280) with the credit and debit note and
        // journal classes its own group constants give (0x1700, 0x1C00, 0x0E00); the journal's
        // approval, reversing and auto-reversing classes: no source, free class codes
        ClassTypes = 0xFF00,
        Credit = 0x1700,
        Debit = 0x1C00,
        Journal = 0x0E00,
        JApproval = 0x5900,
        JReversing = 0x5A00,
        JAutoReversing = 0x5B00,
    }
}
