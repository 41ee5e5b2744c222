namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The part of a date that Date.Add moves.
    /// </summary>
    public enum DateAdd
    {
        Day,
        Month,
        Year,
        Days = Day,
        Months = Month,
        Years = Year,
        DAY = Day,
        MONTH = Month,
        YEAR = Year,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        DayOfYear = 9,
        // 010's bank reconciliation: other names
        MonthPart = Month,
        DayPart = Day,
    }
}
