using System.Globalization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Helpers shared by the report definitions and the printed layouts.
    /// </summary>
    public static class RDCommon
    {
        /// <summary>
        /// The amount with iDecimals decimals, with thousands separators when bGroupSeparator is
        /// set: 1234567.5 with 2 gives "1,234,567.50", or "1234567.50" without separators.
        /// </summary>
        public static string InsertComma(double dValue, int iDecimals, bool bGroupSeparator)
        {
            return dValue.ToString((bGroupSeparator ? "N" : "F") + iDecimals, CultureInfo.InvariantCulture);
        }
    }
}
