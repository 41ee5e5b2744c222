namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a voucher field's id is ORed with to name its value in a posted voucher (013's
    /// BLPreferences.SelfInvoiceRowDelete), as BLPreferences.PostRCMSelfInvoices/.PostMonthDiffRCMVouchers write the numbers for the same fields: a header
    /// (extra) field's tag 0x04000000, a line field's 0x01000000; Account is the account tag id
    /// (the sub-ledger tag 50) a line's tag carries.
    /// </summary>
    public enum FieldValue
    {
        Account = 50,
        Abrevation = 0x01000000,
        Tag = 0x04000000
    }
}
