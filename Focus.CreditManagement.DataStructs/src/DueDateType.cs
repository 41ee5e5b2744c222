namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// How far from a bill's due date a reminder level falls (mCore_ReminderTermsDetails.iDueDateType,
    /// a byte): the codes the payment terms store and show (0 days, 1 weeks, 2 months, 3 day of
    /// the week, 4 day of the month, 5 end of the month).
    /// </summary>
    public static class DueDateType
    {
        public const byte Days = 0;
        public const byte Weeks = 1;
        public const byte Months = 2;
        public const byte WeeklyAtDay = 3;
        public const byte MonthlyAtDate = 4;
        public const byte MonthEnd = 5;
    }
}
