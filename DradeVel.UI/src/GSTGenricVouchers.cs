namespace DradeVel.UI
{
    /// <summary>
    /// An e-invoice voucher mapping's note types (VoucherMapping.iVType): the credit and debit notes 5 and 6, which 013 reads as item views; no source gives the sales-return notes: numbered before them.
    /// </summary>
    public enum GSTGenricVouchers
    {
        SRCreditNote = 3,
        SRDebitNote = 4,
        CreditNote = 5,
        DebitNote = 6
    }
}
