/*
 * Builds SQL WHERE-clause fragments that limit rows to one quarter's dates and, optionally, to a
 * tag value or list of tag values. Table names carry the GetiYearID.iYearID suffix. Each public
 * method catches its own exceptions, logs them to Focus8GSTBL.log and returns an empty or fallback
 * fragment instead of throwing.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.DatabaseFactory;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Web.UI;

namespace DradeVel.BL
{
    public partial class BLGSTR4
    {
        public string GetSEQuarterDatesQry(string sYear, string sQuarter, ref int iEnableCrDrBodyFldsQuery, ref int iAggregateTurnover)
        {
            string sQuery = string.Empty;            
            // Both out values are reset before the try, so on any failure the caller gets 0 for
            // both, along with an empty query.
            iEnableCrDrBodyFldsQuery = 0;
            iAggregateTurnover = 0;
            try
            {
                int iFYear = Convert.ToInt32(sYear);               
                string[] sSplitQtr = sQuarter.Split(new string[] { "-" }, StringSplitOptions.None);
                // The quarter must be "MMM-MMM". With no hyphen, sSplitQtr[1] throws, and the
                // catch logs it and returns an empty string.
                string sFO = sSplitQtr[0];
                string sFC = sSplitQtr[1];
                // Month names are parsed with the current culture, so the abbreviations must match
                // that culture's month names.
                int iFM = DateTime.ParseExact(sFO, "MMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                string sFDt = "01-" + iFM.ToString() + "-" + iFYear.ToString();
                Focus.Common.DataStructs.Date FDt = objBLDt.StringToDate(sFDt);
                int iFIDt = objBLDt.DateToInt(FDt);
                
                int iCM = DateTime.ParseExact(sFC, "MMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                // Both months use sYear. For example, "2021" with "Apr-Jun" gives 01-4-2021 to
                // 30-6-2021.
                int iCDaysinM = System.DateTime.DaysInMonth(iFYear, iCM);
                string sTDt = iCDaysinM.ToString() + "-" + iCM.ToString() + "-" + iFYear.ToString();
                Focus.Common.DataStructs.Date TDt = objBLDt.StringToDate(sTDt);
                int iTIDt = objBLDt.DateToInt(TDt);
                
                // The range is built from the integer date form that objBLDt.DateToInt returns,
                // not from date literals.
                sQuery = " tCore_Header_" + GetiYearID.iYearID.ToString() + ".iDate between " + iFIDt.ToString() + " and " + iTIDt.ToString();
                // Aggregate turnover applies from April 2021 onward.
                if (iFYear > 2021 || (iFM >= 4 && iFYear == 2021))
                {
                    iAggregateTurnover = 1;
                }
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR4] GetSEQuarterDatesQry : " + Ex.Message);
            }
            return sQuery;
        }
        public string GetTagQry(int iCompId, int iTag, int iTagValue)
        {
            string sQuery = string.Empty;
            string sQry = string.Empty;
            try
            {
                if (iTag > -1)
                {
                    string sSql = objBLGen.GetMultiEnityTagIsGroup(iCompId, iTag, iTagValue, ref sQuery);
                }
                // When iTag is -1 or lower, only a single space is returned, so no tag filter
                // applies.
                sQry = " " + (iTag > -1 ? " AND tCore_Data_" + GetiYearID.iYearID.ToString() + ".iFaTag  = " + iTagValue.ToString() + " " : "");
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetTagQry : " + Ex.Message);
            }
            return sQry;
        }
        public string GetTagQryIsGroup(int iTag, string sTagValue)
        {            
            string sQry = string.Empty;
            try
            {               
                sQry = " " + (iTag > -1 ? " AND tCore_Data_" + GetiYearID.iYearID.ToString() + ".iFaTag  in (" + ToIntegerList(sTagValue) + ") " : "");
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGSTR1] GetTagQry : " + Ex.Message);
                // A malformed list yields a condition that matches no rows, rather than dropping
                // the tag filter.
                sQry = iTag > -1 ? " AND 1 = 0 " : "";
            }
            return sQry;
        }
        private static string ToIntegerList(string sValues)
        {
            string[] sParts = sValues.Split(',');
            for (int i = 0; i < sParts.Length; i++)
            {
                // Re-parsing each part ensures only integer text reaches the SQL, so " 3, 5"
                // becomes "3,5". Empty or non-numeric parts throw, and the caller handles that.
                sParts[i] = int.Parse(sParts[i].Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Join(",", sParts);
        }
    }
}
