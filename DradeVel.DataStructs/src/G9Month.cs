namespace DradeVel.DataStructs
{
    /// <summary>
    /// The column groups of the GSTR-9 monthly Excel view, in order: the twelve months of the
    /// financial year from April, then the year's total (the view captions each group with its
    /// name by index).
    /// </summary>
    public enum G9Month
    {
        April = 0,
        May = 1,
        June = 2,
        July = 3,
        August = 4,
        September = 5,
        October = 6,
        November = 7,
        December = 8,
        January = 9,
        February = 10,
        March = 11,
        Total = 12
    }
}
