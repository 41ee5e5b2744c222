namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The customer ageing slabs of the report preferences (PreferenceCategories.Reports) a
    /// voucher prints its ageing fields by: the texts of Slab1 to Slab7, read as one run of ids.
    /// No source gives the ids: numbered from 0.
    /// </summary>
    public enum CustomerAgeingPreference
    {
        Slab1,
        Slab2,
        Slab3,
        Slab4,
        Slab5,
        Slab6,
        Slab7
    }
}
