namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The parts of a voucher type id the PDC voucher details read: its class (VoucherType,
    /// the high byte, as VoucherTypes' classes are compared).
    /// </summary>
    public enum VoucherFields
    {
        VoucherType = 0xFF00
    }
}
