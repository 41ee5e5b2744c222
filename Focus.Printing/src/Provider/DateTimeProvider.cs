using System;
using Focus.Common.DataStructs;
using Focus.Printing.ModelReport;

namespace Focus.Printing.Provider
{
    /// <summary>
    /// Dates as the report scripts read them.
    /// </summary>
    public static class DateTimeProvider
    {
        /// <summary>
        /// The date a stored value stands for: for getSingledate the packed date
        /// (year, month, day in one int, Date.DateToInt).
        /// </summary>
        public static DateTime GetDate(_ScriptPaths ePath, int iDate)
        {
            return (DateTime)(Date)iDate;
        }
    }
}
