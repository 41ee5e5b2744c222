namespace Focus.Common.DataStructs
{
    /// <summary>
    /// SpecialMasterTypes: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum SpecialMasterTypes
    {
        BranchTransfer = 0x00000001,
    }
}
