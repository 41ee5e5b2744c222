namespace Focus.Common.DataStructs
{
    /// <summary>
    /// AllocType: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum AllocType
    {
        AtWHLevel = 1,
    }
}
