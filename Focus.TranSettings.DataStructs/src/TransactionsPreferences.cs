namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// TransactionsPreferences: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum TransactionsPreferences
    {
        ProdTolerancePer = 1,
    }
}
