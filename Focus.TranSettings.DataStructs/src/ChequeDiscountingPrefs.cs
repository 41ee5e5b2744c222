namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the ChequeDiscounting category (010's cheque discounting): the accounts the
    /// discounting and its margin post to, and which financial year's accounts the discounting
    /// account is picked from. No source gives the ids: numbered from 1.
    /// </summary>
    public enum ChequeDiscountingPrefs
    {
        PDCDiscAccountingCode = 1,
        MarginAccountingCode,
        PDCDiscAccFinYearTypePref
    }
}
