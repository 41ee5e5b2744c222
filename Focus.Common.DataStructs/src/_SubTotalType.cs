namespace Focus.Common.DataStructs
{
    /// <summary>
    /// _SubTotalType: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum _SubTotalType
    {
        TotalFA = 1,
    }
}
