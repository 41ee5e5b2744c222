namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The global transaction settings 028's bill adjustment reads (PreferenceCategories.TransGlobal): the discount on a partial payment as 026's AutoAdjustBills reads it (25); the narration on punching a bill reference numbered from 1 (no source gives it).
    /// </summary>
    public enum TranGlobalPref
    {
        EnterNarrationInPunchingBillReference = 1,
        ApplyDiscountForPartialPayment = 25,
    }
}
