namespace Focus.Common.DataStructs
{
    /// <summary>
    /// MiscOptions: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum MiscOptions
    {
        BindAccMastersforRepair = 0x00000001,
    }
}
