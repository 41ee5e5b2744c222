namespace Focus.TranSettings.DataStructs
{
    public enum PreferenceCategories
    {
        DisplayDate,
        General_Com_Outlook,
        ReportDesigns_Common,
        MRP_TransactionDefaults,
        MobilePOS,
        General,
        TranVouchers
    }
}
