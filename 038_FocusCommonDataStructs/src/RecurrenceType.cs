namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How often a scheduled task recurs (TaskSchedule.RecurrenceType); numbered in order.
    /// </summary>
    public enum RecurrenceType
    {
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
