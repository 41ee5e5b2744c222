namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Voucher classes (iVoucherType &amp; 0xFF00) as VTTYPE codes them.
    /// </summary>
    public enum EnumTranType
    {
        PURCHASE = VTTYPE.PURCHASE,
        SALES = VTTYPE.SALES
    }
}
