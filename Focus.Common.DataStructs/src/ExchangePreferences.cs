namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Preference ids of the Exchange category: whether the company keeps several currencies
    /// (1 = on). No source gives the id.
    /// </summary>
    public enum ExchangePreferences
    {
        bMultiCurrency = 1
    }
}
