using System;
using System.Globalization;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    /// <summary>
    /// Dates and times of the GST module as the program stores them: a date packed as
    /// year * 65536 | month * 256 | day (Date), a time as hour * 65536 | minute * 256 | second.
    /// Texts are read day first ("dd/MM/yyyy", "dd-MM-yyyy") or as "yyyy-MM-dd".
    /// </summary>
    public class BL_DateTime
    {
        private static readonly string[] DATE_FORMATS = { "dd/MM/yyyy", "dd-MM-yyyy", "d/M/yyyy", "d-M-yyyy", "yyyy-MM-dd", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

        public int DateToInt(Date dtDate)
        {
            return (int)dtDate;
        }

        public int DateToInt(DateTime dtDate)
        {
            return Date.DateToInt(dtDate);
        }

        public int DateTimeToInt(DateTime dtDate)
        {
            return Date.DateToInt(dtDate);
        }

        public Date StringToDate(string sDate)
        {
            DateTime dtDate;
            if (!DateTime.TryParseExact(sDate.Trim(), DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate))
            {
                dtDate = DateTime.Parse(sDate);
            }
            return new Date(Date.DateToInt(dtDate), CalendarType.Gregorian);
        }

        public int StringToIntDate(string sDate)
        {
            return (int)StringToDate(sDate);
        }

        public Date IntToDate(int iDate)
        {
            return new Date(iDate, CalendarType.Gregorian);
        }

        public DateTime IntToDateTime(int iDate)
        {
            return new Date().IntToDate(iDate);
        }

        public int GetTodayDate()
        {
            return Date.DateToInt(DateTime.Today);
        }

        /// <summary>
        /// "HH:mm:ss" (or "HH:mm") as the packed int.
        /// </summary>
        public int TimeToInt(string sTime)
        {
            string[] sParts = sTime.Split(':');
            int iHour = Convert.ToInt32(sParts[0]);
            int iMinute = sParts.Length > 1 ? Convert.ToInt32(sParts[1]) : 0;
            int iSecond = sParts.Length > 2 ? Convert.ToInt32(sParts[2]) : 0;
            return (iHour << 16) | (iMinute << 8) | iSecond;
        }
    
        /// <summary>
        /// A stored date-time (seconds since 1 January 1970, as UpdateDatabase.DateTimeToInt
        /// writes it and the e-invoice data carries it) as a DateTime.
        /// </summary>
        public DateTime GetDatetime(long lSeconds)
        {
            return new DateTime(1970, 1, 1).AddSeconds(lSeconds);
        }

        /// <summary>
        /// A date as the number the GST screens compare date ranges by: (year - 1950) * 416 +
        /// 32 * month + day, as their getLongFocusDateQuery numbers a day, month and year (ordered
        /// as the dates are).
        /// </summary>
        public long getLongFocusDate(DateTime dtDate)
        {
            return (dtDate.Year - 1950) * 416L + 32 * dtDate.Month + dtDate.Day;
        }

        /// <summary>
        /// The date with the time of a generation text added. parts is that text split at spaces
        /// ("05/06/2024 11:30:00 PM" gives its date, "11:30:00" and "PM"); an hour before 12 with
        /// PM is taken as afternoon and 12 with AM as midnight. Without a readable time the date
        /// comes back as it is.
        /// </summary>
        public DateTime AddGenTime(DateTime date, string[] parts)
        {
            TimeSpan time;
            if (parts.Length > 1 && TimeSpan.TryParse(parts[1], out time))
            {
                if (parts.Length > 2 && parts[2].Equals("PM", StringComparison.OrdinalIgnoreCase) && time.Hours < 12)
                    time = time.Add(TimeSpan.FromHours(12));
                else if (parts.Length > 2 && parts[2].Equals("AM", StringComparison.OrdinalIgnoreCase) && time.Hours == 12)
                    time = time.Subtract(TimeSpan.FromHours(12));
                return date.Add(time);
            }
            return date;
        }
}
}
