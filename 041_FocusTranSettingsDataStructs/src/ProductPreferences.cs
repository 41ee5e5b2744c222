namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Product dimension preference field ids (PreferenceCategories.PRODUCT_DIMENSIONS): the
    /// quantity's number of decimals 028's reservation reads; no source gives the number.
    /// </summary>
    public enum ProductPreferences
    {
        NO_OF_DECIMAL_QTY
    }
}
