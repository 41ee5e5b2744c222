namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the Print category (named by the preference field captions); the source names none.
    /// </summary>
    public enum Print
    {
        // 008's budget mails: how zero values and booleans print; numbered in order.
        Print_PrintZeroValueAsNumeric,
        Print_PrintBooleanAs,
        // 018's customer portal's names of the same two
        Zeroqty_print = Print_PrintZeroValueAsNumeric,
        Print_Type = Print_PrintBooleanAs
    }
}
