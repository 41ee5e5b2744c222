namespace Focus.Transactions.UI
{
    /// <summary>
    /// Column: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum Column
    {
        DontMaintainBin = 1,
    }
}
