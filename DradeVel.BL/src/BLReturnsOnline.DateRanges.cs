/*
 * Turns a month-and-year label into the April-to-March financial year that contains it. It returns
 * a SQL condition limiting tCore_Header_<year id>.iDate to that year. The year comes from the
 * label's last four characters. The month comes from the text before a hyphen, or else from the
 * month name in front of the year. The two bounds are built as day-month-year strings and turned
 * into integer dates through the date helper before being joined into the clause.
 */
using Focus.GSTN.API;
using DradeVel.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using ClosedXML.Excel;
using Newtonsoft.Json;
using System;
using System.Web.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using DradeVel.BL;
using System.Reflection;

namespace DradeVel.BL
{
    public partial class BLReturnsOnline
    {
        private BL_General _BLGen;
        private BL_DateTime _BLDT;

        public string GetRerutns3BSEDatesFY(int iCompId, string sDate)
        {
            string dtQtr = string.Empty;
            try
            {
                int iYearId = FConvert.GetYearId(iCompId);

                // Math.Max keeps Substring from getting a negative start when the label is shorter
                // than four characters.
                int iYear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));
                int iMonth = 0;
                if (sDate.Contains("-"))
                {
                    string[] sMonthYear = sDate.Trim().Split(new char[] { '-' });
                    iMonth = Convert.ToInt32(_BLGen.GetMonthNum(sMonthYear[0].ToLower()));
                }
                else
                {
                    // Without a hyphen the month name sits right before the year, as in "May2023".
                    // It is parsed as a full month name in the current culture.
                    iMonth = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", CultureInfo.CurrentCulture).Month;
                }
                int iFromStartingMonth = 4, iFromEndingMonth = 3, iFromEndingDate, iFromStartingYear, iFromEndingYear;

                #region Monthly DATE Convertion
                // For "January-2024" the range is 1 April 2023 to 31 March 2024. For "May-2023",
                // iYear is raised to 2024, giving 1 April 2023 to 31 March 2024.
                if (iMonth > 03)
                { iFromStartingYear = iYear; iYear = iYear + 1; }
                else
                    iFromStartingYear = iYear - 1;
                iFromEndingYear = iYear;
                iFromEndingDate = DateTime.DaysInMonth(iYear, iFromEndingMonth);

                string dtFromStartingDate = "01-" + iFromStartingMonth.ToString() + "-" + iFromStartingYear.ToString();

                Date dFromStartinDate = _BLDT.StringToDate(dtFromStartingDate);
                int iFromStartingDate = _BLDT.DateToInt(dFromStartinDate);

                string dtFromEndingDate = iFromEndingDate.ToString() + "-" + iFromEndingMonth.ToString() + "-" + iFromEndingYear.ToString();

                Date dFromEndinDate = _BLDT.StringToDate(dtFromEndingDate);
                int iFromEndingDateInt = _BLDT.DateToInt(dFromEndinDate);
                #endregion

                dtQtr = " tCore_Header_" + iYearId + ".iDate between " + iFromStartingDate + " and " + iFromEndingDateInt;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("JaldeZaeturnsBL.log", DateTime.Now.ToString() + " [" + MethodInfo.GetCurrentMethod().DeclaringType.Name + "] " + MethodInfo.GetCurrentMethod().Name + ": " + Ex.Message);
            }

            // Stays empty if any step threw, since the error is only logged.
            return dtQtr;
        }
    }
}
