namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher classes (a type's high byte) as 008's PDC document list selects them: receipts and
    /// debit notes.
    /// </summary>
    public enum VoucherValuesTypeShort
    {
        Receipt = VoucherTypes.Receipt,
        DebitNote = VoucherTypes.DebitNote
    }
}
