namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How a scheduled task's recurrence ends (TaskSchedule.RecurrenceEndType): 1 at the date
    /// RecurrenceEndValue, 2 never (0, after RecurrenceEndValue runs, nothing names).
    /// </summary>
    public enum RecurrenceEndType
    {
        EndBy = 1,
        NoEndDate = 2
    }
}
