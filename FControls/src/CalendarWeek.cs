using System.ComponentModel;

namespace FControls
{
    /// <summary>
    /// The weeks a date-range filter can pick.
    /// </summary>
    public enum CalendarWeek
    {
        [Description("Current Week")]
        CurrentWeek,
        [Description("Previous Week")]
        PreviousWeek
    }
}
