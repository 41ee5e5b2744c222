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
        GregorianUS,
        PERSIAN,
        /// <summary>
        /// Not read yet: the company's calendar is looked up before it is used.
        /// </summary>
        UnSpecified,
        GREGORIAN = Gregorian
    }
}
