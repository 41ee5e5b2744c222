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
    }
}
