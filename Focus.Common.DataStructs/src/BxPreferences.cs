namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The preference category of the site settings: 0, the category PriceBook's export reads
    /// the vendor and customer tags from.
    /// </summary>
    public enum BxPreferences : byte
    {
        BX_SITE = 0
    }
}
