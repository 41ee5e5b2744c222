namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The periods a date-range picker offers (RDCommon.ApplyDateSetting sets the range of each).
    /// No source gives stored numbers: numbered in order, Null (no period chosen) first.
    /// </summary>
    public enum DateOptions
    {
        Null,
        Custom,
        Today,
        Daily,
        Weekly,
        Fortnight,
        Monthly,
        Quarterly,
        HalfYearly,
        Yearly
    }
}
