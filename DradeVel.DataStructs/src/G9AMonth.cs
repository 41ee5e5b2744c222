namespace DradeVel.DataStructs
{
    /// <summary>
    /// The column groups of the GSTR-9A monthly Excel view, in order: each quarter's three
    /// months of the financial year from April followed by the quarter, then the year's total
    /// (the view captions each group with its name by index).
    /// </summary>
    public enum G9AMonth
    {
        April = 0,
        May = 1,
        June = 2,
        Quarter1 = 3,
        July = 4,
        August = 5,
        September = 6,
        Quarter2 = 7,
        October = 8,
        November = 9,
        December = 10,
        Quarter3 = 11,
        January = 12,
        February = 13,
        March = 14,
        Quarter4 = 15,
        Total = 16
    }
}
