namespace Focus.Common.DataStructs
{
    /// <summary>
    /// eTransaction: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum eTransaction
    {
        Authorize = 1,
        Reject = 2,
        SaveVersion = 3,
        Stop = 4,
    }
}
