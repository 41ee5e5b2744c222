namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VOUCHERFIELDTYPE: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VOUCHERFIELDTYPE
    {
        Account = 1,
    }
}
