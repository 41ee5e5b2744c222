namespace Focus.Common.DataStructs
{
    /// <summary>
    /// InvTagInVoucher: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum InvTagInVoucher
    {
        NO = 1,
        YES = 2,
        YES_BODY = 3,
    }
}
