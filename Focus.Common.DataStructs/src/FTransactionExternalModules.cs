namespace Focus.Common.DataStructs
{
    /// <summary>
    /// FTransactionExternalModules: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum FTransactionExternalModules
    {
        EntredAndNotChanged = 1,
        Exited = 2,
    }
}
