namespace Focus.Common.DataStructs
{
    /// <summary>
    /// SecurityOptions: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum SecurityOptions
    {
        Approval = 1,
        ModificationOnly = 2,
        Reject = 3,
        StopBill = 4,
        Versioning = 5,
    }
}
