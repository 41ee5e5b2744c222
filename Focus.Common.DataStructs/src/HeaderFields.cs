namespace Focus.Common.DataStructs
{
    /// <summary>
    /// HeaderFields: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum HeaderFields
    {
        Account = 0x00000001,
        BodyLocationBatch = 0x00000002,
        Godowns = 0x00000004,
        HasReference = 0x00000008,
        ProductGroup = 0x00000010,
        ToTag = 0x00000020,
    }
}
