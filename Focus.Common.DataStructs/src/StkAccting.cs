namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How the company accounts its stock (the preference PreferenceTypes.StockAccounting): by
    /// batch or not. No source gives the stored numbers.
    /// </summary>
    public enum StkAccting
    {
        None,
        Batch
    }
}
