namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The voucher objects 011's credit approval posts: the voucher type it hands the load of an
    /// approved voucher (a load by transaction id reads the type from the voucher itself: 0), and
    /// the cash and cheque settlement vouchers that are posted as loaded. No source gives the
    /// settlements' codes: they take free voucher classes after VTTYPE's.
    /// </summary>
    public enum TransactionObjects
    {
        CreditApprovalAccount = 0,
        CashSettlement = 0x4C00,
        ChequeSettlement = 0x4D00
    }
}
