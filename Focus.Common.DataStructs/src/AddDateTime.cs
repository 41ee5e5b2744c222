namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The part of a date-time that FDateTime.Add moves.
    /// </summary>
    public enum AddDateTime
    {
        Seconds,
        Minutes,
        Hours,
        Days,
        Day = Days
    }
}
