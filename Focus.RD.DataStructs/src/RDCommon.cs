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
        /// As above for a decimal amount (028's voucher print passes its amounts as decimals).
        /// </summary>
        public static string InsertComma(decimal decValue, int iDecimals, bool bGroupSeparator)
        {
            return decValue.ToString((bGroupSeparator ? "N" : "F") + iDecimals, CultureInfo.InvariantCulture);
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
        /// Whether the flag's bit is set in a layout column's Miscelleneous value (as 003's column
        /// settings panel packs it).
        /// </summary>
        public static bool GetMiscValue(this int iMisc, MiscFields eField)
        {
            return (iMisc & (1 << (int)eField)) != 0;
        }

        /// <summary>
        /// The alignment index of a layout column's packed ColumnAlignment (bits 3-4: 0 left,
        /// 1 centre, 2 right).
        /// </summary>
        public static int GetAlignment(this int iAlignment)
        {
            return (iAlignment >> 3) & 0x3;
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
    
        /// <summary>
        /// The range of a period around iDate (dates packed as year·65536+month·256+day): Today
        /// and Daily that day; Weekly the seven days from the last iStartOfWeek (0 Sunday … 6
        /// Saturday) on or before it; Fortnight the fourteen days ending on it; Monthly, Quarterly
        /// its calendar month and quarter; HalfYearly and Yearly from the start of its calendar
        /// half or year to iDate. Custom and Null leave the range as given. Dates are Gregorian
        /// for every calendar type (no other calendar has a converter here).
        /// </summary>
        public static void ApplyDateSetting(DateOptions eOption, CalendarType eCalType, int iDate, int iStartOfWeek, ref int iStartDate, ref int iEndDate)
        {
            DateTime dtDate = new DateTime(iDate >> 16, (iDate >> 8) & 0xFF, iDate & 0xFF);
            DateTime dtStart, dtEnd;
            switch (eOption)
            {
                case DateOptions.Today:
                case DateOptions.Daily:
                    dtStart = dtEnd = dtDate;
                    break;
                case DateOptions.Weekly:
                    dtStart = dtDate.AddDays(-(((int)dtDate.DayOfWeek - iStartOfWeek) % 7 + 7) % 7);
                    dtEnd = dtStart.AddDays(6);
                    break;
                case DateOptions.Fortnight:
                    dtStart = dtDate.AddDays(-13);
                    dtEnd = dtDate;
                    break;
                case DateOptions.Monthly:
                    dtStart = new DateTime(dtDate.Year, dtDate.Month, 1);
                    dtEnd = dtStart.AddMonths(1).AddDays(-1);
                    break;
                case DateOptions.Quarterly:
                    dtStart = new DateTime(dtDate.Year, (dtDate.Month - 1) / 3 * 3 + 1, 1);
                    dtEnd = dtStart.AddMonths(3).AddDays(-1);
                    break;
                case DateOptions.HalfYearly:
                    dtStart = new DateTime(dtDate.Year, dtDate.Month <= 6 ? 1 : 7, 1);
                    dtEnd = dtDate;
                    break;
                case DateOptions.Yearly:
                    dtStart = new DateTime(dtDate.Year, 1, 1);
                    dtEnd = dtDate;
                    break;
                default:
                    return;
            }
            iStartDate = (dtStart.Year << 16) | (dtStart.Month << 8) | dtStart.Day;
            iEndDate = (dtEnd.Year << 16) | (dtEnd.Month << 8) | dtEnd.Day;
        }
    
        /// <summary>
        /// Whether a report cell matches a search text under the operator: as numbers when both
        /// read as numbers, else as text ignoring case (blank: null or empty text).
        /// </summary>
        public static bool CompareValues(object objValue, string strSearch, Operator eOperator)
        {
            string strValue = objValue == null ? string.Empty : Convert.ToString(objValue, CultureInfo.InvariantCulture);
            strSearch = strSearch ?? string.Empty;
            switch (eOperator)
            {
                case Operator.IsBlank:
                    return strValue.Trim().Length == 0;
                case Operator.IsNotBlank:
                    return strValue.Trim().Length > 0;
                case Operator.BeginWith:
                    return strValue.StartsWith(strSearch, StringComparison.OrdinalIgnoreCase);
                case Operator.DoesNotBeginWith:
                    return !strValue.StartsWith(strSearch, StringComparison.OrdinalIgnoreCase);
                case Operator.Contains:
                    return strValue.IndexOf(strSearch, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            decimal dValue, dSearch;
            int iCompare;
            if (decimal.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out dValue)
                && decimal.TryParse(strSearch, NumberStyles.Any, CultureInfo.InvariantCulture, out dSearch))
                iCompare = dValue.CompareTo(dSearch);
            else
                iCompare = string.Compare(strValue, strSearch, StringComparison.OrdinalIgnoreCase);
            switch (eOperator)
            {
                case Operator.Equal:
                    return iCompare == 0;
                case Operator.NotEqual:
                    return iCompare != 0;
                case Operator.LessThan:
                    return iCompare < 0;
                case Operator.GreaterThan:
                    return iCompare > 0;
                case Operator.LessThanOrEqual:
                    return iCompare <= 0;
                case Operator.GreaterThanOrEqual:
                    return iCompare >= 0;
                default:
                    return false;
            }
        }
}
}
