namespace Focus.Common.DataStructs
{
    /// <summary>
    /// MasterAttributeDependancy: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum MasterAttributeDependancy
    {
        MasterId = 1,
    }
}
