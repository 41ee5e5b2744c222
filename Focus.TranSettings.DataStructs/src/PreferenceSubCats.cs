namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// PreferenceSubCats: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum PreferenceSubCats
    {
        QuickCreateMastersAtVouchers = 1,
        ReferenceTag = 2,
    }
}
