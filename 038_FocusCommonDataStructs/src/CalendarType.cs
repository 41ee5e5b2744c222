namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The calendar in which dates are shown and entered.
    /// </summary>
    public enum CalendarType
    {
        Gregorian,
        Default,
        BS,
        Dual,
        GregorianUS
    }
}
