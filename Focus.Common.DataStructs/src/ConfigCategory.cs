namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The category of cCore_PreferenceText holding the price books' rate column names (field
    /// ids 7 to 30, odd for selling and even for buying); no source gives its number.
    /// </summary>
    public enum ConfigCategory
    {
        PriceRateColumns = 1
    }
}
