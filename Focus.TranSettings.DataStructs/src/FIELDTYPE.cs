namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Which voucher-field table a field lives in; numbered in order.
    /// </summary>
    public enum FIELDTYPE
    {
        VOUCHERFIELDS,
        VOUCHERFIELDSHEADER,
        VOUCHERSCREENFIELDS,
        VOUCHERSCREENFIELDSHEADER
    }
}
