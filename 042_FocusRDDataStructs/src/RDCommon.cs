using System;
using System.Collections.Generic;
using System.Globalization;
using Focus.Common.DataStructs;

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

        /// <summary>
        /// The formulas to rewrite after the columns were rearranged: one row per column of
        /// arrColumns that has a formula, with ID the number of places the column moved from its
        /// place in arrActualColumns (matched by name; 0 when it did not move or is new), Name
        /// its formula and Tag its name. The column references of a formula move with it.
        /// </summary>
        public static IdNamePair[] arrangeFormula(_Column[] arrActualColumns, _Column[] arrColumns)
        {
            List<IdNamePair> lstFormulas = new List<IdNamePair>();
            if (arrColumns == null)
                return lstFormulas.ToArray();
            for (int iIndex = 0; iIndex < arrColumns.Length; iIndex++)
            {
                if (string.IsNullOrEmpty(arrColumns[iIndex].Formula))
                    continue;
                int iOldIndex = arrActualColumns == null ? -1 : Array.FindIndex(arrActualColumns, p => p.ColumnName == arrColumns[iIndex].ColumnName);
                lstFormulas.Add(new IdNamePair(iOldIndex < 0 ? 0 : iIndex - iOldIndex, arrColumns[iIndex].Formula, arrColumns[iIndex].ColumnName));
            }
            return lstFormulas.ToArray();
        }
    }
}
