namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How a task's recurrence ends (TaskSchedule.RecurrenceEndType, as the schedule windows store
    /// it): after a number of runs, at a date, or never.
    /// </summary>
    public enum TimeSpanType : byte
    {
        AfterOccurrences = 0,
        EndBy = 1,
        NoEndDate = 2
    }
}
