namespace Focus.Common.DataStructs
{
    /// <summary>
    /// GetHeaderDefaults: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum GetHeaderDefaults
    {
        Account = 1,
        Book = 2,
        Both = 3,
    }
}
