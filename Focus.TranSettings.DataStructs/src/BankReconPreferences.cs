namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The bank reconciliation preferences (PreferenceCategories.Bank_Reconcilation): the default
    /// currency the settings cache takes as the company's currency. Numbered in order; no source
    /// gives the field id.
    /// </summary>
    public enum BankReconPreferences
    {
        BrsDefaultCurrency
    }
}
