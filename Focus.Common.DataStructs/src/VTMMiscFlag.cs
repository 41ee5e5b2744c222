namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VTMMiscFlag: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum VTMMiscFlag
    {
        NoOverwriting = 0x00000001,
        NoOverwritingMasters = 0x00000002,
    }
}
