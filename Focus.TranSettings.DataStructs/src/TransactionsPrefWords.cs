namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The transaction preferences (PreferenceCategories.Transactions) 010's stock reconciliation
    /// reads: the decimal places of quantities. No source gives the number: 0.
    /// </summary>
    public enum TransactionsPrefWords
    {
        DecimalPlaces
    }
}
