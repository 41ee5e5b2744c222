using System.ComponentModel;

namespace FControls
{
    /// <summary>
    /// The days a date-range filter can pick.
    /// </summary>
    public enum CalendarDay
    {
        [Description("Today")]
        Today,
        [Description("Yesterday")]
        Yesterday
    }
}
