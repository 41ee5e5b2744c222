using System.ComponentModel;

namespace FControls
{
    /// <summary>
    /// The fiscal years a date-range filter can pick (the "Fiscal Year" branch of FilterCommon.GetDateRangeDetails).
    /// </summary>
    public enum FiscalYear
    {
        [Description("Current Year")]
        CurrentYear,
        [Description("Previous Year")]
        PreviousYear
    }
}
