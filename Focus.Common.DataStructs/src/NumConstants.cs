namespace Focus.Common.DataStructs
{
    /// <summary>
    /// NumConstants: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum NumConstants
    {
        ADD = 1,
        INFO_NET = 2,
        NO_EFFECT = 3,
    }
}
