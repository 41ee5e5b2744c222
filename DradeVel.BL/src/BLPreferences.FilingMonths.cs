using System;

namespace DradeVel.BL
{
    /// <summary>
    /// The member of BLPreferences that GSTTriggersController.GSTReturnsCheck's vendor returns check calls and no
    /// piece holds.
    /// </summary>
    public partial class BLPreferences
    {
        /// <summary>
        /// The calendar months from the return period dtPeriod (its first day) to dtDate: the check compares
        /// them with the preferences' iNotFilingMonths.
        /// </summary>
        public static int TotalMonths(DateTime dtDate, DateTime dtPeriod)
        {
            return (dtDate.Year - dtPeriod.Year) * 12 + dtDate.Month - dtPeriod.Month;
        }
    }
}
