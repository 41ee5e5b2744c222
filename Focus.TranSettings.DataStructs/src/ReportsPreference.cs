namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The report preferences (PreferenceCategories.Reports) a voucher print reads: whether an
    /// outstanding of zero is printed. No source gives the id: numbered after the ageing slabs.
    /// </summary>
    public enum ReportsPreference
    {
        OutstandingWithZero = 7
    }
}
