namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How often a scheduled task recurs (TaskSchedule.RecurrenceType); numbered in order. The
    /// escalation schedules name the same units Hourly, Daily, ….
    /// </summary>
    public enum RecurrenceType
    {
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Hourly = Hour,
        Daily = Day,
        Weekly = Week,
        Monthly = Month,
        Yearly = Year
    }
}
