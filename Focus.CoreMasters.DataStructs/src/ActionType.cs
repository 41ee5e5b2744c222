namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The voucher class whose last rate updates a price book (iVoucherType &amp; 0xff00):
    /// purchases 768 and sales 3328, as VoucherTypes numbers them.
    /// </summary>
    public enum ActionType
    {
        Purchase = 768,
        Sales = 3328
    }
}
