namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the asset purchase category (PreferenceCategories.AssetPurchase): the
    /// master type of the asset register a hire-purchase deal records its asset in (028's
    /// wndHirePurchaseSale). No source gives the id: numbered from 1.
    /// </summary>
    public enum AssetPurchasePref
    {
        dwAssetPurchasedRegisterId = 1
    }
}
