using System;
using Focus.Common.DataStructs;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Turns a report's stored values into the text it shows, in the company's calendar.
    /// </summary>
    public class RDConversion
    {
        private readonly CalendarType m_eCalType;

        public RDConversion(CalendarType eCalType)
        {
            m_eCalType = eCalType;
        }

        /// <summary>
        /// The preferences the conversions follow (digit grouping).
        /// </summary>
        public RDPreferenceData RDPreferenceData { get; set; }

        /// <summary>
        /// A number (as text) as a report cell shows it: rounded to the format's decimals, its
        /// digits grouped with commas when the format inserts commas and the preferences allow
        /// separators (1234567.891 with 2 decimals: "1,234,567.89"). Text that is not a number
        /// comes back as it is.
        /// </summary>
        public string ApplyNumericProperties(StaticTextClass objFormat, Sign eSign, string strValue)
        {
            decimal dValue;
            if (!decimal.TryParse(strValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue))
                return strValue;
            bool bGroup = objFormat.InsertComma && (RDPreferenceData == null || RDPreferenceData.IsNumericSeparator);
            string strFormat = (bGroup ? "#,0" : "0") + (objFormat.DecimalInColumn > 0 ? "." + new string('0', objFormat.DecimalInColumn) : string.Empty);
            return Math.Round(dValue, objFormat.DecimalInColumn, MidpointRounding.AwayFromZero).ToString(strFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A packed date (Date.Value) as text in the given format, its parts joined by
        /// strSeparator ("/" when empty): 1 March 2024 in DDMMYYYY with "-" gives "01-03-2024",
        /// in DDMMMYYYY "01-Mar-2024". 0 gives "". The column settings' preview passes 0 for the
        /// last two values, and no caller gives them a meaning; they are not read.
        /// </summary>
        /// <summary>
        /// A packed date as text in the given format, its parts joined by "/".
        /// </summary>
        public string SetDateFormat(StandardDataFormat eFormat, int iDate)
        {
            return SetDateFormat(eFormat, iDate, string.Empty, 0, 0);
        }
        public string SetDateFormat(StandardDataFormat eFormat, int iDate, string strSeparator, int iValue1, int iValue2)
        {
            if (iDate == 0)
                return string.Empty;
            DateTime dtDate = new Date(iDate, m_eCalType).IntToDate(iDate);
            string strSep = string.IsNullOrEmpty(strSeparator) ? "/" : strSeparator;
            string strYear = eFormat == StandardDataFormat.DDMMYY || eFormat == StandardDataFormat.MMDDYY ? dtDate.ToString("yy") : dtDate.ToString("yyyy");
            string strMonth = eFormat == StandardDataFormat.DDMMMYYYY ? dtDate.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture) : dtDate.ToString("MM");
            string strDay = dtDate.ToString("dd");
            switch (eFormat)
            {
                case StandardDataFormat.MMDDYYYY:
                case StandardDataFormat.MMDDYY:
                    return strMonth + strSep + strDay + strSep + strYear;
                case StandardDataFormat.YYYYMMDD:
                    return strYear + strSep + strMonth + strSep + strDay;
                default:
                    return strDay + strSep + strMonth + strSep + strYear;
            }
        }
    
        /// <summary>
        /// A report cell's value as a layout column shows it. Numbers: divided by 1000 (bit 11 of
        /// the column's Miscelleneous), sign reversed (bit 8), rounded to the column's decimals
        /// (bits 0-2 of its ColumnAlignment) and, with bit 6 (insert commas) and the preferences'
        /// separators, grouped. Date columns: the packed date in the column's date format (bits
        /// 20-23) joined by its separator (bits 24-31). Other values come back as they are.
        /// </summary>
        public object ApplySettingOnData(object objValue, _Column objColumn)
        {
            if (objValue == null || objColumn == null)
                return objValue;
            if (objColumn.DataTypeId == MasterDataType.Date)
            {
                int iDate;
                if (!int.TryParse(Convert.ToString(objValue), out iDate))
                    return objValue;
                return SetDateFormat((StandardDataFormat)((objColumn.Miscelleneous >> 20) & 0xF), iDate, RDCommon.GetDateSeparator(objColumn.Miscelleneous), 0, 0);
            }
            if (!(objValue is decimal || objValue is double || objValue is float || objValue is int || objValue is long || objValue is short || objValue is byte))
                return objValue;
            decimal dValue = Convert.ToDecimal(objValue);
            if ((objColumn.Miscelleneous & (1 << 11)) != 0)
                dValue = dValue / 1000;
            if ((objColumn.Miscelleneous & (1 << 8)) != 0)
                dValue = -dValue;
            StaticTextClass objFormat = new StaticTextClass();
            objFormat.DecimalInColumn = (byte)(objColumn.ColumnAlignment & 0x7);
            objFormat.InsertComma = (objColumn.Miscelleneous & (1 << 6)) != 0;
            return ApplyNumericProperties(objFormat, default(Sign), dValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A report page laid out by the request's saved layout: cell i + 1 of each row (cell 0
        /// holds the row's own data) shown as layout column i sets it (ApplySettingOnData).
        /// Rows keep their order and count.
        /// </summary>
        public ReportMatrix ApplyCustomization(ReportMatrix objMatrix, RepRecord objRecord, RDPreferenceData objPrefData)
        {
            RDPreferenceData = objPrefData;
            if (objMatrix == null || objMatrix.ColumnData == null || objRecord == null || objRecord.ReportCustomize == null
                || objRecord.ReportCustomize.Layout == null || objRecord.ReportCustomize.Layout.Columns == null)
                return objMatrix;
            _Column[] arrColumns = objRecord.ReportCustomize.Layout.Columns;
            foreach (LineData objLine in objMatrix.ColumnData)
            {
                if (objLine == null || objLine.CellData == null)
                    continue;
                for (int iColumn = 0; iColumn < arrColumns.Length && iColumn + 1 < objLine.CellData.Length; iColumn++)
                    objLine.CellData[iColumn + 1] = ApplySettingOnData(objLine.CellData[iColumn + 1], arrColumns[iColumn]);
            }
            return objMatrix;
        }
}
}
