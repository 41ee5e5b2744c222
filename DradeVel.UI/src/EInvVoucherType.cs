namespace DradeVel.UI
{
    /// <summary>
    /// An e-invoice voucher mapping's screen type (VoucherMapping.iVType): IRSA the purchase (2), whose mapping 013's BLEInvoice.PrintEWayBill skips in the same check.
    /// </summary>
    public enum EInvVoucherType
    {
        IRSA = 2
    }
}
