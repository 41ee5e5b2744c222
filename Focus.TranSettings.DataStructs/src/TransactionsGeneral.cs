namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The general transaction settings 028's bill adjustment reads (PreferenceCategories.Transactions_General): the base currency, as 026's AutoAdjustBills reads it (field 10).
    /// </summary>
    public enum TransactionsGeneral
    {
        Currency = 10,
    }
}
