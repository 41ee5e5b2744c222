namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// _PrefTags: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum _PrefTags
    {
        AllocationTAG = 1,
    }
}
