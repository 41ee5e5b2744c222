namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// IVPref: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum IVPref
    {
        SegmentForPurchase = 1,
        SegmentForSales = 2,
    }
}
