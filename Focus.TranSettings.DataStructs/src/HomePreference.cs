namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference ids of the HomeLedger category: the day a week starts from (010's budget split
    /// heads its weekly columns by it). No source gives the id: numbered from 1.
    /// </summary>
    public enum HomePreference
    {
        Week_Start_From = 1
    }
}
