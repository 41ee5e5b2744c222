namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the General preference category. No source gives the ids: numbered in
    /// order from 1.
    /// </summary>
    public enum GeneralPreferences
    {
        G_StartOfWeek = 1,
        SalesParty,
        PurchaseParty,
        // the decimals quantities are shown with (010's quantity-wise allocation)
        NoOfDecimals,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        DiscountMasterType1 = 6,
        DiscountMasterType2 = 7,
        // the value of a preference that is switched on (028's voucher print compares with it)
        Enable = 1,
    }
}
