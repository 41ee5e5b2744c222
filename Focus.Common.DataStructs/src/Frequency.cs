namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How often a scheduled task repeats within its recurrence (TaskSchedule.Frequency): at the
    /// one time of each recurrence step, the default.
    /// </summary>
    public enum Frequency
    {
        SPECIFICTIME = 0
    }
}
