namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the production transaction defaults (PreferenceCategories.MRP_TransactionDefaults).
    /// </summary>
    public enum MRPPreferences
    {
        PrintBatchMfgExpDateAsMonthYear,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        AlternateStockTagAllocation = 1,
    }
}
