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
        /// The transaction's own values a report column's formula may use after the report's
        /// columns (c1, c2, …). No source names any; the list is empty.
        /// </summary>
        public static readonly FormulaVariables[] tranVariables = new FormulaVariables[0];

        /// <summary>
        /// The data types a report column of type eDataType may be shown as: a number as any
        /// number type (Integer, Double, Money), a date as a date or date and time, anything also
        /// as text (Varchar); id the type, name its description.
        /// </summary>
        public static IdNamePair[] SetDataTypeSource(MasterDataType eDataType)
        {
            List<MasterDataType> lstTypes = new List<MasterDataType>();
            if (eDataType == MasterDataType.Integer || eDataType == MasterDataType.Double || eDataType == MasterDataType.Money)
                lstTypes.AddRange(new[] { MasterDataType.Integer, MasterDataType.Double, MasterDataType.Money });
            else if (eDataType == MasterDataType.Date || eDataType == MasterDataType.DateTime)
                lstTypes.AddRange(new[] { MasterDataType.Date, MasterDataType.DateTime });
            else
                lstTypes.Add(eDataType);
            if (!lstTypes.Contains(MasterDataType.Varchar))
                lstTypes.Add(MasterDataType.Varchar);
            return lstTypes.ConvertAll(p => new IdNamePair((int)p, EnumUtils.DescriptionOf(p))).ToArray();
        }

        /// <summary>
        /// The date separator kept in bits 24-31 of a column's miscellaneous flags, "" when none:
        /// (47 &lt;&lt; 24) gives "/".
        /// </summary>
        public static string GetDateSeparator(int iMisc)
        {
            int iSeparator = (iMisc >> 24) & 0xFF;
            return iSeparator == 0 ? string.Empty : ((char)iSeparator).ToString();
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
