namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// How a reminder level repeats (mCore_ReminderTermsDetails.iRepeatType): every n days, weeks
    /// or months, on a day of the week, on a date of the month, or yearly; in the order the due
    /// date types are stored (0 days … 4 date of the month).
    /// </summary>
    public enum FrequencyType
    {
        Days,
        Weeks,
        Months,
        WeekDay,
        MonthDate,
        Yearly
    }
}
