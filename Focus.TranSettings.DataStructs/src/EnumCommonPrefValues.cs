namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The common settings 028's bill adjustment reads (PreferenceCategories.Common): the tag the local currency goes by, as 026's AutoAdjustBills reads it (field 0).
    /// </summary>
    public enum EnumCommonPrefValues
    {
        LocalCurrencyTag = 0,
    }
}
