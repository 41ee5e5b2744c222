using System.ComponentModel;

namespace FControls
{
    /// <summary>
    /// The quarters of the fiscal year a date-range filter can pick.
    /// </summary>
    public enum FiscalQuarter
    {
        [Description("Quarter 1")]
        Quarter1,
        [Description("Quarter 2")]
        Quarter2,
        [Description("Quarter 3")]
        Quarter3,
        [Description("Quarter 4")]
        Quarter4
    }
}
