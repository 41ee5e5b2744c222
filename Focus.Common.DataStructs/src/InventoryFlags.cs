namespace Focus.Common.DataStructs
{
    /// <summary>
    /// InventoryFlags: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum InventoryFlags
    {
        AllowShortFall = 0x00000001,
        DonotAllowDuplicateItems = 0x00000002,
        SubjectToInspection = 0x00000004,
        // 028's reservation (as InventoryTaggingFlags): expired batches may be used with a warning;
        // the next bit
        WarnOnUsingExpiredBatch = 0x00000008,
    }
}
