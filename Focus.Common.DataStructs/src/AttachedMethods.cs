using System.Globalization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Formatting helpers for values shown in grid columns and printed texts.
    /// </summary>
    public static class AttachedMethods
    {
        /// <summary>
        /// The amount with exactly iDecimals decimals, for example 12.5 with 2 gives "12.50".
        /// </summary>
        public static string AddDecimalInColumn(this decimal dValue, int iDecimals)
        {
            return dValue.ToString("F" + iDecimals, CultureInfo.InvariantCulture);
        }
    }
}
