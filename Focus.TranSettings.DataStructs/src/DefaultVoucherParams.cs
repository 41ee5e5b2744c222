namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// DefaultVoucherParams: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum DefaultVoucherParams
    {
        AP = 1,
        AR = 2,
    }
}
