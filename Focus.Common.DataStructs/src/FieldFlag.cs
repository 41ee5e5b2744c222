namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FieldFlag: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum FieldFlag
    {
        DefaultTag = 0x00000001,
        NonValidating = 0x00000002,
    }
}
