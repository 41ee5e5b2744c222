namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The other preferences (PreferenceCategories.Other) 010's budget planning reads: the day the
    /// week starts from that its plan's weeks are split by. No source gives the number: 0.
    /// </summary>
    public enum OtherPreferences
    {
        YearBeginsFrom
    }
}
