namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// BusinessRules: the preference field ids of PreferenceCategories.BusinessRules the voucher
    /// entry screen reads (GRNAutoSelect: a goods receipt row's bins and reservations are picked
    /// on their own). No source gives the number: numbered from 1.
    /// </summary>
    public enum BusinessRules
    {
        GRNAutoSelect = 1,
    }
}
