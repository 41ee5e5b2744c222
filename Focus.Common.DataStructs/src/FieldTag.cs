namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FieldTag: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum FieldTag
    {
        DependantMaster1 = 0x00000001,
        DependantMaster2 = 0x00000002,
        HeaderExtra = 0x00000004,
    }
}
