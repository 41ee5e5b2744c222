namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference fields 008's PDC conversion reads: the article set-up's inventory and asset masters,
    /// the company set-up's inventory and FA currencies, the default voucher settings' local and
    /// foreign currency bill references. No source gives the ids: in order.
    /// </summary>
    public enum PreferenceFieldValue
    {
        ArticleMaster,
        AssetMaster,
        InventoryCurrency,
        FAPreferenceCurrency,
        LocalCurrency,
        FCurrency
    }
}
