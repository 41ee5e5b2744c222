/*
 * Lists the twelve months, each with a Description attribute holding its English display name. The
 * members have no explicit values, so they run 0 to 11 in order: January is 0 and December is 11.
 */
using System.ComponentModel;

namespace FControls
{
    /// <summary>
    /// The calendar months a date-range filter can pick.
    /// </summary>
    public enum CalendarMonth
    {
        [Description("January")]
        January,
        [Description("February")]
        February,
        [Description("March")]
        March,
        [Description("April")]
        April,
        [Description("May")]
        May,
        [Description("June")]
        June,
        [Description("July")]
        July,
        [Description("August")]
        August,
        [Description("September")]
        September,
        [Description("October")]
        October,
        [Description("November")]
        November,
        [Description("December")]
        December
    }
}
