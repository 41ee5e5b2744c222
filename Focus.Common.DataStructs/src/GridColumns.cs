namespace Focus.Common.DataStructs
{
    /// <summary>
    /// GridColumns: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum GridColumns
    {
        Currency = 1,
        ProductMasterId = 2,
        ProductNetAmount = 3,
    }
}
