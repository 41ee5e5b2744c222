namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Body voucher fields or screen fields; numbered in order.
    /// </summary>
    public enum VCFIELDTYPE
    {
        SCREENFIELDS,
        VOUCHERFIELDS
    }
}
