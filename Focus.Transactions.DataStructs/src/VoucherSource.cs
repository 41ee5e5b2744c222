namespace Focus.Transactions.DataStructs
{
    public enum VoucherSource
    {
        // Where a voucher comes from; no source gives the values: numbered in order
        Convert,
        Manual,
        Browse,
        Browse3,
        Copy,
        /// <summary>Posted by the letters of credit (011).</summary>
        LC,
        /// <summary>029's transaction service: vouchers suspended through its API, and the audit
        /// entries of the vouchers it saves; numbered on.</summary>
        API,
        WCFTRANSWEB,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        ChequeReturnExpense = 8,
        Desktop = 9,
        ExportVoucher = 10,
        ImportVoucher = 11,
        LCVoucher = 12,
        MobileVoucher = 13,
        PurchaseFooterVoucher = 14,
        RecurringVoucher = 15,
        ReversalJV = 16,
        ReversingJournal = 17,
        TriggeredVoucher = 18,
        Web = 19,
        // 008's PDC conversion: a voucher converted from a post-dated cheque
        PDC = Web + 1
    }
}
