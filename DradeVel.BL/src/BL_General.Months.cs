using System.Globalization;

namespace DradeVel.BL
{
    /// <summary>
    /// The annual returns' month keys and Excel column letters (016's GSTR-9/GSTR-9A Excel and
    /// JSON pieces and 015's GSTR-9 screen read them; no piece holds them).
    /// </summary>
    public partial class BL_General
    {
        /// <summary>
        /// The month key of a month counted from April: 4 to 12 are April to December, 13 to 15
        /// (and 1 to 3) January to March, as the annual returns walk the financial year ("April",
        /// …, "March"; the month rows of the annual returns are keyed by it).
        /// </summary>
        public string GetMonthFromApr(int iMonth)
        {
            int iCalendarMonth = ((iMonth - 1) % 12) + 1;
            return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(iCalendarMonth);
        }

        /// <summary>
        /// The letters of an Excel column from its number (from 1): 1 "A", 26 "Z", 27 "AA", 69
        /// "BQ".
        /// </summary>
        public static string GetExcelColumnName(int iColumnNumber)
        {
            string sColumnName = string.Empty;
            while (iColumnNumber > 0)
            {
                int iModulo = (iColumnNumber - 1) % 26;
                sColumnName = (char)('A' + iModulo) + sColumnName;
                iColumnNumber = (iColumnNumber - iModulo) / 26;
            }
            return sColumnName;
        }
    }
}
