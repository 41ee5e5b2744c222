namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FIGenericDependencies: the names 028's voucher entry screen uses; no source gives their numbers: bits in name order.
    /// </summary>
    public enum FIGenericDependencies
    {
        Cascading_Dependency = 0x00000001,
        Dependency = 0x00000002,
    }
}
