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
        // Other names the MRP code passes for the Gregorian calendar: FDateTime keeps the type
        // and counts every date in the Gregorian calendar.
        GREGORIAN = Gregorian,
        GregorianCalendar = Gregorian,
        Miladi = Gregorian,
        Regular = Gregorian,
        Mixed = Gregorian,
        None = Gregorian,
        Dynamic = Gregorian,
        Date = Gregorian,
        Local = Gregorian,
        EN = Gregorian,
        GregorianWithTime = Gregorian,
        Persian = PERSIAN,
        FarsiCalendar = PERSIAN,
        // The company window's names: the Bikram Sambat (BS) and Persian solar (Shamsi)
        // calendars, and the Hijri calendar.
        Bikrami = BS,
        Shamsi = PERSIAN,
        Hijri = UnSpecified + 1,
        AD = Gregorian,
        CALENDTYPE_GREGORIAN = Gregorian,
        DateTime = Gregorian,
        Application = Default,
        /// <summary>The calendar the authorization escalation's scheduler counts in (Gregorian).</summary>
        MultiFocus = Gregorian,
        // The print object's calendar (008's budget mails): Gregorian.
        English = Gregorian,
        // the voucher entry screen's names; no source gives their numbers: numbered on
        Miti = 29,
        Nepali = 30,
    }
}
