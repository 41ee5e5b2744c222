namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Quantity preference field ids as 028's reservation names them
    /// (PreferenceCategories.PRODUCT_DIMENSIONS, the quantity category): field 0 the quantity's
    /// number of decimals, as 028's barcode print reads it.
    /// </summary>
    public enum ProductPreferences
    {
        NO_OF_DECIMAL_QTY
    }
}
