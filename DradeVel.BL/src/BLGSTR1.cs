/*
 * Stores and reads GST report layouts, builds SQL WHERE fragments for date and tag filters, and
 * maps and validates GSTR1 report rows. Queries are built as text, with SqlText doubling single
 * quotes and SqlIdList reducing id lists to numbers. They are sent through objBLReg.GetData or
 * GetExecute, where a null DataSet or a row count of zero or less means failure and the error text
 * arrives in a ref string. The date helpers turn a period text or date into integer bounds on the
 * year-suffixed tCore_Header table, and GetSEDatesFY calls GetSEDatesQry to exclude the chosen
 * period from its financial year. GetGSTR1ReportData turns a DataTable into MainGSTR1Report
 * objects, and ValidateGSTR1Data then sets each one's Status using the private checks in the
 * validation region. Most methods catch exceptions, log them to Focus8GSTBL.log and return null,
 * -1 or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {

        /// <summary>
        /// Reads the body columns of one stored layout, chosen by layout name, report name and
        /// layout type, by joining cGST_ReportLayout to cGST_ReportBody on iReportId. Returns them
        /// as GSTRReportBody objects in iRBId order. An empty list means nothing matched, and null
        /// with strError set means the query failed or a row could not be converted.
        /// </summary>
        public List<GSTRReportBody> GetReportBodyData(int iCompId, string sReportName, string sLayoutName, int iLayoutType, ref string strError)
        {
            try
            {                
                string strTemp= string.Empty;
                List<GSTRReportBody> objreportbodylist = new List<GSTRReportBody>();
                // The names go through SqlText so a quote in them stays inside its literal. The
                // select * row carries the columns of both tables, and the fields read below are
                // taken from it by name.
                string sQry = @"select * from cGST_ReportLayout RL join cGST_ReportBody RB on Rl.iReportId=RB.iReportId where 
                                RL.sLayoutName = '" + SqlText(sLayoutName) + "' and RL.sReportName='" + SqlText(sReportName) + "' and RL.iLayoutType='" + iLayoutType + "' order by iRBId";
                DataSet ds = objBLReg.GetData(sQry, ref strTemp, iCompId);
                // A null DataSet is how GetData reports failure, and its message comes back
                // through strTemp.
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = ds.Tables[0].Rows[i];
                        // Convert.ToBoolean and Convert.ToInt32 throw on a DBNull value, so a body
                        // row with a null bCustField or iHBSFM sends the whole call to the catch
                        // and returns null rather than a partial list.
                        objreportbodylist.Add(new GSTRReportBody
                        {
                            bCustField = Convert.ToBoolean(dr["bCustField"]),
                            sCaption = Convert.ToString(dr["sCaption"]),
                            sColumn = Convert.ToString(dr["sColumn"]),
                            sTableName = Convert.ToString(dr["sTableName"]),
                            sTablePkey = Convert.ToString(dr["sTablePkey"]),
                            sJoinTableName = Convert.ToString(dr["sJoinTableName"]),
                            sJoinPKey = Convert.ToString(dr["sJoinPKey"]),
                            iHBSFM = Convert.ToInt32(dr["iHBSFM"])
                        }); 
                    }
                }
                else
                {
                    strError = strTemp;
                    return null;
                }
                return objreportbodylist;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] SaveGSTR1 : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Saves one layout. It first finds or creates the cGST_ReportLayout header row for the
        /// layout name, report name and type, then updates the matching cGST_ReportBody row for
        /// each GSTRReportBody or inserts a new one under that header's iReportId. A failed query
        /// or a statement that affects no rows stops the save with -1 and strError set, and
        /// statements already run are not undone here. Stored body rows that are not in lstGRB are
        /// left as they are.
        /// </summary>
        public int SaveReportLayout(int iCompanyId, string sReportName, string sLayoutName, int iLayoutType, List<GSTRReportBody> lstGRB, ref string strError)
        {
            int iRowsEffected = 0; int iReportId = 0;
            string sRQry = string.Empty; string sRBQry = string.Empty;

            try
            {
                string strTemp = string.Empty;
                // The header is keyed by the same three values that GetReportBodyData filters on,
                // so a saved layout is read back with the same name, report name and type.
                sRQry = "SELECT * FROM cGST_ReportLayout WHERE sLayoutName = '" + SqlText(sLayoutName) + "' and sReportName='" + SqlText(sReportName) + "' and iLayoutType =" + iLayoutType;
                DataSet ds = objBLReg.GetData(sRQry, ref strTemp, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iReportId = Convert.ToInt32(ds.Tables[0].Rows[0]["iReportId"]);
                        // The update writes back the values the row was found by, so the row's
                        // data stays the same, but it still reports one affected row and passes
                        // the count check below.
                        sRQry = "UPDATE cGST_ReportLayout SET  sLayoutName = '" + SqlText(sLayoutName) + "', sReportName='" + SqlText(sReportName) + "',iLayoutType=" + iLayoutType + " WHERE iReportId=" + iReportId;
                    }
                    else
                    {
                        // For a new header, the id from get_max_id feeds both the header insert
                        // and every body row saved below.
                        iReportId = objBLGen.get_max_id(iCompanyId, "iReportId", "cGST_ReportLayout", ref strTemp);
                        // get_max_id returning zero or less is treated as a failure, and its error
                        // text is passed back.
                        if (iReportId > 0)
                            sRQry = "INSERT INTO cGST_ReportLayout(iReportId,sLayoutName,sReportName,iLayoutType) VALUES (" + iReportId + ",'" + SqlText(sLayoutName) + "','" + SqlText(sReportName) + "', " + iLayoutType + ")";
                        else
                        {
                            strError = strTemp;
                            return -1;
                        }
                    }
                    // GetExecute returns the affected row count. Zero or less, including an update
                    // that matched nothing, is treated as failure.
                    iRowsEffected = objBLReg.GetExecute(sRQry, ref strTemp, iCompanyId);
                    if (iRowsEffected <= 0)
                    {
                        strError = strTemp;
                        return -1;
                    }
                    iRowsEffected = objBLReg.GetExecute(sRBQry, ref strTemp, iCompanyId);

                    foreach (GSTRReportBody g in lstGRB)
                    {
                        int iRBId = 0;
                        // A body row is matched on iReportId plus caption, column and table name.
                        // Changing any of those three on an item makes it a new row rather than an
                        // update of the old one.
                        sRBQry = "SELECT * FROM cGST_ReportBody WHERE iReportId=" + iReportId + " and sCaption='" + SqlText(g.sCaption) + "' and sColumn= '" + SqlText(g.sColumn) + "' and sTableName= '" + SqlText(g.sTableName) + "'";
                        ds = objBLReg.GetData(sRBQry, ref strTemp, iCompanyId);
                        if (ds != null)
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {                            
                                // Only the first match is used, and its iRBId pins the UPDATE to
                                // that single row.
                                iRBId = Convert.ToInt32(ds.Tables[0].Rows[0]["iRBId"]); 
                                // A bool concatenated into SQL becomes 'True' or 'False', which
                                // SQL Server converts to a bit.
                                sRBQry = "UPDATE cGST_ReportBody SET bCustField = '" + g.bCustField + "', sCaption= '" + SqlText(g.sCaption) + "',sColumn = '" + SqlText(g.sColumn) + "',sTableName = '" + SqlText(g.sTableName) + "',sTablePkey = '" + SqlText(g.sTablePkey) + "',sJoinTableName = '" + SqlText(g.sJoinTableName) + "',sJoinPKey = '" + SqlText(g.sJoinPKey) + "',iHBSFM = " + g.iHBSFM + " WHERE iReportId = " + iReportId + " and iRBId = " + iRBId;
                            }
                            else
                            {
                                // A new body id is fetched again for each new item, after the
                                // previous item's statement has run.
                                iRBId = objBLGen.get_max_id(iCompanyId, "iRBId", "cGST_ReportBody", ref strTemp);                                
                                sRBQry = @"INSERT INTO cGST_ReportBody(iRBId,iReportId,bCustField,sCaption,sColumn,sTableName,sTablePkey,sJoinTableName,sJoinPKey,iHBSFM) VALUES 
                                            (" + iRBId + ", " + iReportId + ", '" + g.bCustField + "','" + SqlText(g.sCaption) + "', '" + SqlText(g.sColumn) + "', '" + SqlText(g.sTableName) + "','" + SqlText(g.sTablePkey) + "', '" + SqlText(g.sJoinTableName) + "', '" + SqlText(g.sJoinPKey) + "'," + g.iHBSFM + ")";
                            }
                        }
                        // Runs the update or insert for this item. A count of zero or less ends
                        // the save with -1, and earlier items stay written.
                        iRowsEffected = objBLReg.GetExecute(sRBQry, ref strTemp, iCompanyId);
                        if (iRowsEffected <= 0)
                        {
                            strError = strTemp;
                            return -1;
                        }
                    }
                }
                else
                {
                    strError = strTemp;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] SaveGSTR1 : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return iRowsEffected;
        }

        /// <summary>
        /// Builds a WHERE fragment that limits tCore_Header_&lt;year id&gt;.iDate to one return
        /// period given as text. A range such as "Jul-Sep 2022" reads the three-letter month names
        /// on each side of the dash through GetMonthNum. Text without a dash must be a full month
        /// name in the current culture, followed by a four-digit year. Both bounds go through
        /// objBLDt.StringToDate and DateToInt, so the fragment compares integer dates, and any
        /// failure returns an empty string.
        /// </summary>
        public string GetSEDatesQry(string sDate, ref int iEnableCrDrBodyFldsQuery, ref int iAggregateTurnover)
        {
            string sDates = string.Empty;
            // Both ref outputs are reset first, so they stay 0 unless set below, including when
            // parsing throws.
            iEnableCrDrBodyFldsQuery = 0; iAggregateTurnover = 0;
            try
            {
                // In both forms the year is the last four characters. Math.Max keeps Substring
                // from throwing on shorter text, which is then taken whole.
                int ufyear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));
                int FrMonth = 0; int ToMonth = 0;
                if (sDate.Contains("-"))
                {
                    // For a range, the first part holds the from-month, and the second part holds
                    // the to-month with the year after it.
                    string[] arySt = sDate.Trim().Split('-');
                    FrMonth = Convert.ToInt32(objBLGen.GetMonthNum(arySt[0].ToLower()));
                    // Only the first three characters of the second part are kept, dropping the
                    // trailing " yyyy" (e.g. "Sep 2022" gives "Sep").
                    ToMonth = Convert.ToInt32(objBLGen.GetMonthNum(arySt[1].Remove(3).ToLower()));
                    // A period starting in July 2022 or later sets iAggregateTurnover to 6. A
                    // single-month period uses August or later instead.
                    if ((FrMonth >= 7 && ufyear == 2022) || ufyear > 2022)
                    {
                        iAggregateTurnover = 6;
                    }
                }
                else
                {
                    ToMonth = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                    FrMonth = ToMonth;
                    if ((FrMonth >= 8 && ufyear == 2022) || ufyear > 2022)
                    {
                        iAggregateTurnover = 6;
                    }
                }
                // The from-date is day 1 of FrMonth, with the month not zero-padded: "Jul-Sep
                // 2022" gives "01-7-2022".
                string Fromdate = "01-" + FrMonth + "-" + ufyear;
                Date FDate = objBLDt.StringToDate(Fromdate);
                int iFromDate = objBLDt.DateToInt(FDate);

                // DaysInMonth gives the true last day, including leap years, e.g. February 2024
                // gives 29.
                int daysinmonth = DateTime.DaysInMonth(ufyear, ToMonth);
                // The to-date is the last day of ToMonth in the same year: "Jul-Sep 2022" gives
                // "30-9-2022".
                string ToDate = daysinmonth + "-" + ToMonth + "-" + ufyear;
                Date TDate = objBLDt.StringToDate(ToDate);
                int iToDate = objBLDt.DateToInt(TDate);

                // The fragment starts with a space and has no leading AND, so the caller must
                // supply the joining keyword.
                sDates = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iFromDate + " and " + iToDate + "";
            }
            catch (Exception ex)
            {
                // The exception is only logged. sDates is still empty, so callers that append the
                // result must handle an empty string.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetSEDatesQry : " + ex.Message);
            }
            return sDates;
        }

        /// <summary>
        /// Builds a fragment for the April-to-March financial year that contains the period text,
        /// minus the period itself. Only the period's from-month and year decide which year is
        /// used. Example: "Jul-Sep 2022" gives 1 April 2022 to 31 March 2023 with July to September
        /// 2022 excluded, leaving the rest of that year.
        /// </summary>
        public string GetSEDatesFY(string sDate)
        {
            string sDates = string.Empty;
            try
            {
                int ufyear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));

                int FrMonth = 0; int ToMonth = 0;
                if (sDate.Contains("-"))
                {
                    string[] arySt = sDate.Trim().Split('-');
                    FrMonth = Convert.ToInt32(objBLGen.GetMonthNum(arySt[0].ToLower()));
                    ToMonth = Convert.ToInt32(objBLGen.GetMonthNum(arySt[1].Remove(3).ToLower()));
                }
                else
                {
                    ToMonth = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                    FrMonth = ToMonth;
                }

                // FromMonth is fixed at 4 because every financial year here starts on 1 April.
                int FromMonth = 4; int fyear = ufyear;
                // January to March belong to the year that began the previous April. Any other
                // month starts the year now, so it ends in March of the next year.
                if (FrMonth <= 3)
                {
                    // Example: "Jan-Mar 2023" has FrMonth 1, so the year runs from 1 April 2022 to
                    // 31 March 2023.
                    fyear = ufyear - 1;
                }
                else
                { ufyear = ufyear + 1; }
                // The end is always in March, so DaysInMonth below always gives 31.
                ToMonth = 3;
                int daysinmonth = DateTime.DaysInMonth(ufyear, ToMonth);

                string Fromdate = "01-" + FromMonth + "-" + fyear;
                Date FDate = objBLDt.StringToDate(Fromdate);
                int iFromDate = objBLDt.DateToInt(FDate);

                string ToDate = daysinmonth + "-" + ToMonth + "-" + ufyear;
                Date TDate = objBLDt.StringToDate(ToDate);
                int iToDate = objBLDt.DateToInt(TDate);

                sDates = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iFromDate + " and " + iToDate + "";
                var iEnableCrDrLine = 0; var iAggregateTurnover = 0;

                // GetSEDatesQry parses sDate again to get the period's own range. Its two ref
                // outputs are discarded here.
                var strDateRng = GetSEDatesQry(sDate, ref iEnableCrDrLine, ref iAggregateTurnover);
                if (!string.IsNullOrWhiteSpace(strDateRng))
                {
                    // Turns the period range into an exclusion. If the period filter comes back
                    // empty, the full-year range is used alone.
                    strDateRng = strDateRng.Replace("between", "not between");
                    // The result reads "... between A and B and ( ... not between C and D)", which
                    // SQL takes as both conditions together.
                    sDates = sDates + " and (" + strDateRng + ")";
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetSEDatesFY : " + ex.Message);
            }
            return sDates;
        }

        /// <summary>
        /// Wraps two dates that are already integers in the same inclusive iDate BETWEEN fragment,
        /// with no conversion.
        /// </summary>
        public string GetSEDatesUnReconcile(int iVSDate, int iVEDate)
        {
            string sDates = string.Empty;
            try
            {
                sDates = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iVSDate + " and " + iVEDate + "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetSEDatesUnReconcile : " + ex.Message);
            }
            return sDates;
        }

        /// <summary>
        /// Builds the same financial-year fragment as GetSEDatesFY, but from a DateTime's month and
        /// year, and excludes no period. Example: any day in February of year Y gives 1 April of
        /// Y-1 to 31 March of Y. Any day in May of Y gives 1 April of Y to 31 March of Y+1.
        /// </summary>
        public string GetSEDatesFYPeriod(DateTime dtFromPeriod)
        {
            string sDates = string.Empty;
            try
            {
                int ufyear = dtFromPeriod.Year;

                int FrMonth = 0; int ToMonth = 0;

                FrMonth = dtFromPeriod.Month;
                ToMonth = dtFromPeriod.Month;

                int FromMonth = 4; int fyear = ufyear;
                if (FrMonth <= 3)
                {
                    fyear = ufyear - 1;
                }
                else
                { ufyear = ufyear + 1; }
                ToMonth = 3;
                int daysinmonth = DateTime.DaysInMonth(ufyear, ToMonth);

                string Fromdate = "01-" + FromMonth + "-" + fyear;
                Date FDate = objBLDt.StringToDate(Fromdate);
                int iFromDate = objBLDt.DateToInt(FDate);

                string ToDate = daysinmonth + "-" + ToMonth + "-" + ufyear;
                Date TDate = objBLDt.StringToDate(ToDate);
                int iToDate = objBLDt.DateToInt(TDate);

                sDates = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iFromDate + " and " + iToDate + "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetSEDatesFYPeriod : " + ex.Message);
            }
            return sDates;
        }

        /// <summary>
        /// Works like GetSEDatesFY but parses only the from-month and returns the whole financial
        /// year without excluding the period. The second month of a range is not read.
        /// </summary>
        public string GetSEDatesFY3B(string sDate)
        {
            string sDates = string.Empty;
            try
            {
                int ufyear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));

                int FrMonth = 0;
                if (sDate.Contains("-"))
                {
                    string[] arySt = sDate.Trim().Split('-');
                    FrMonth = Convert.ToInt32(objBLGen.GetMonthNum(arySt[0].ToLower()));                    
                }
                else
                {
                    FrMonth = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;                    
                }

                int FromMonth = 4; int fyear = ufyear;
                if (FrMonth <= 3)
                {
                    fyear = ufyear - 1;
                }
                else
                { ufyear = ufyear + 1; }
                int ToMonth = 3;
                int daysinmonth = DateTime.DaysInMonth(ufyear, ToMonth);

                string Fromdate = "01-" + FromMonth + "-" + fyear;
                Date FDate = objBLDt.StringToDate(Fromdate);
                int iFromDate = objBLDt.DateToInt(FDate);

                string ToDate = daysinmonth + "-" + ToMonth + "-" + ufyear;
                Date TDate = objBLDt.StringToDate(ToDate);
                int iToDate = objBLDt.DateToInt(TDate);

                sDates = " tCore_Header_" + GetiYearID.iYearID + ".iDate between " + iFromDate + " and " + iToDate + "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetSEDatesFY3B : " + ex.Message);
            }
            return sDates;
        }

        /// <summary>
        /// Builds an AND filter on tCore_Data_&lt;year id&gt;.iFaTag. When GetMultiEnityTagIsGroup
        /// returns blank text, the single iTagValue is matched with =. Otherwise that text is read
        /// as a comma-separated id list through SqlIdList and matched with IN. With iTag zero or
        /// less the fragment is just a space, so no tag filter applies.
        /// </summary>
        public string GetTagQry(int iCompid, int iTag, int iTagValue)
        {
            string sTagQry = string.Empty; string sErrorInfo = string.Empty;
            try
            {
                string strhIsGrp = objBLGen.GetMultiEnityTagIsGroup(iCompid, iTag, iTagValue, ref sErrorInfo);
                if (string.IsNullOrWhiteSpace(strhIsGrp))
                {
                    sTagQry = " " + (iTag > 0 ? " AND tCore_Data_" + GetiYearID.iYearID + ".iFaTag  = " + iTagValue + " " : "");
                }
                else
                {
                    // This catch leaves sTagQry empty, so a list that SqlIdList rejects drops the
                    // tag filter altogether. GetTagQryIsGroup instead matches nothing.
                    sTagQry = " " + (iTag > 0 ? " AND tCore_Data_" + GetiYearID.iYearID + ".iFaTag  in (" + SqlIdList(strhIsGrp) + ") " : "");
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetTagQry : " + ex.Message);
            }
            return sTagQry;
        }

        /// <summary>
        /// Builds the IN filter directly from a comma-separated id list given by the caller. With
        /// iTag zero or less it returns a single space.
        /// </summary>
        public string GetTagQryIsGroup(int iTag, string sTagValue)
        {
            string sTagQry = string.Empty;
            try
            {
                sTagQry = " " + (iTag > 0 ? " AND tCore_Data_" + GetiYearID.iYearID + ".iFaTag  in (" + SqlIdList(sTagValue) + ") " : "");
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetTagQryIsGroup : " + ex.Message);
                // On a bad or null list, the filter becomes AND 1 = 0 when a tag is selected, so
                // the query returns no rows instead of running unfiltered.
                sTagQry = iTag > 0 ? " AND 1 = 0 " : "";
            }
            return sTagQry;
        }

        /// <summary>
        /// Lists every mCore_Priceindex entry with a non-zero iMasterId as an unchecked
        /// ClsMappingDetails, taking ID from the first column and Name from the second. A failed
        /// query logs, sets sErr and returns the empty collection. An exception returns null and
        /// leaves sErr unchanged.
        /// </summary>
        public ObservableCollection<ClsMappingDetails> GetCustomizeRptData(int iCompId, ref string sErr)
        {
            ObservableCollection<ClsMappingDetails> objtempmap = new ObservableCollection<ClsMappingDetails>();
            try
            {
                string strTemp = string.Empty;
                ClsMappingDetails objmap = new ClsMappingDetails();

                string strQryPI = "select iMasterId,sName from mCore_Priceindex where imasterId<>0";
                DataSet dsPI = objBLReg.GetData(strQryPI, ref strTemp, iCompId);
                if (dsPI != null)
                {
                    if (dsPI.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsPI.Tables[0].Rows.Count; i++)
                        {
                            objmap = new ClsMappingDetails();
                            objmap.IsChecked = false;
                            objmap.ID = Convert.ToInt32(dsPI.Tables[0].Rows[i][0]);
                            objmap.Name = Convert.ToString(dsPI.Tables[0].Rows[i][1]);
                            objtempmap.Add(objmap);
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetCustomizeRptData : " + strTemp);
                    sErr = strTemp;
                    return objtempmap;
                }
                return objtempmap;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetCustomizeRptData : " + ex.Message);
                objtempmap = null;
                return null;
            }
        }

        /// <summary>
        /// Sets bCustField on GSTR1 section details, one UPDATE per item, matched by
        /// sFocusFieldName through a join from cGST_Sectiondetails_&lt;year id&gt; to
        /// cGST_Sections_&lt;year id&gt; on iSId. The first item whose update affects no rows ends
        /// the loop with -1 and strError set, and updates for earlier items have already been sent.
        /// Returns the row count of the last update, or 0 for an empty list.
        /// </summary>
        public int SaveCustomization(int iCompId, List<GSTFieldsMapping> lstGRB, ref string strError)
        {
            int iRowsEffected = 0;
            try
            {
                string strTemp = string.Empty;
                // The year id is read once before the loop, so every item targets the same year's
                // tables.
                int iGSTYearId = GetiYearID.iYearID;
                for (int i = 0; i < lstGRB.Count; i++)
                {
                    string sQuery = "update cGST_Sectiondetails_" + iGSTYearId + " set bCustField = '" + lstGRB[i].bCustField + "' ";
                    // UPDATE ... FROM is SQL Server syntax. One item can update several detail
                    // rows if several GSTR1 sections share that field name.
                    sQuery = sQuery + "from cGST_Sections_"+ iGSTYearId + " where cGST_Sections_" + iGSTYearId + ".iSId=cGST_Sectiondetails_" + iGSTYearId + ".iSId and cGST_Sections_" + iGSTYearId + ".sRetrunName='GSTR1' and sFocusFieldName='" + SqlText(lstGRB[i].sFocusFieldName) + "'";
                    iRowsEffected = objBLReg.GetExecute(sQuery, ref strTemp, iCompId);

                    if (iRowsEffected <= 0)
                    {
                        strError = strTemp;
                        return -1;
                    }
                }
            }

            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveCustomization : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return iRowsEffected;

        }

        /// <summary>
        /// Looks up the status letter stored for one voucher in a return's GST data. It filters by
        /// the return form, type, month, tab ids and user in objGH, plus the voucher type and
        /// number. Returns the letter from the first matching row, an empty string when none
        /// matches, and null with strError set on failure.
        /// </summary>
        public string GetGSTFlag(int iCompId, GST_Header objGH, int iVType, string sVNo, ref string strError)
        {
            string sFlag = string.Empty;
            try
            {
                string strTemp = string.Empty;
                // The CASE maps iFlag 0 to F, 1 to A, 2 to D, 3 to M, 4 to P and 5 to R. A value
                // with no matching WHEN gives NULL, which Convert.ToString turns into an empty
                // string.
                string sQuery = "select case D.iFlag when 0 then 'F' when 1 then 'A' when 2 then 'D' when 3 then 'M' when 4 then 'P' when 5 then 'R' when 1 then 'D' End as Flag" +
               " from tGST_Header H join tGST_Data D on H.iGSTRId=D.iGSTRId where sReturnForm = '" + SqlText(objGH.sReturnForm) + "' and iReturnType =" + objGH.iReturnType +
               " and iMonth = " + objGH.iMonth + " and sMain_Tabid = '" + SqlText(objGH.sMain_Tabid) + "' and sSub_Tabid = '" + SqlText(objGH.sSub_Tabid) + "' and iUserId = " + objGH.iUserId +
               " and D.iVoucherType = " + iVType + " and D.sVoucherNo = '" + SqlText(sVNo) + "'";
                DataSet ds = objBLReg.GetData(sQuery, ref strTemp, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        sFlag = Convert.ToString(ds.Tables[0].Rows[0]["Flag"]);
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTFlag : " + strTemp);
                    strError = strTemp;
                    return null;
                }


            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetGSTFlag : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return sFlag;
        }

        /// <summary>
        /// Copies each row of dtReport into a MainGSTR1Report by column name, leaving Status for
        /// ValidateGSTR1Data to set. An empty table gives an empty list. A missing column, or a
        /// null in a decimal or integer column, throws, and the whole call returns null with
        /// sErrMsg set.
        /// </summary>
        public List<MainGSTR1Report> GetGSTR1ReportData(DataTable dtReport, ref string sErrMsg)
        {
            try
            {
                List<MainGSTR1Report> lstTemp = new List<MainGSTR1Report>();
                if (dtReport.Rows.Count > 0)
                {
                    for (int i = 0; i < dtReport.Rows.Count; i++)
                    {
                        MainGSTR1Report objReport = new MainGSTR1Report();
                        DataRow dr = dtReport.Rows[i];
                        objReport.VType = Convert.ToString(dr["VType"]);
                        objReport.VNo = Convert.ToString(dr["VNo"]);
                        objReport.VDate = Convert.ToString(dr["VDate"]);
                        objReport.GSTIN = Convert.ToString(dr["GSTIN"]);
                        objReport.CustomerVendor = Convert.ToString(dr["CustomerVendor"]);
                        objReport.SalesAccountPurAccount = Convert.ToString(dr["SalesAccountPurAccount"]);
                        // BusinessType is read from the column named BusinessTypes.
                        // ValidateGSTR1Data compares it against exact texts such as "B2B" and
                        // "EXP".
                        objReport.BusinessType = Convert.ToString(dr["BusinessTypes"]);
                        objReport.InvValue= Convert.ToDecimal(dr["InvValue"]);
                        objReport.TaxableValue = Convert.ToDecimal(dr["TaxableValue"]);
                        objReport.CGST = Convert.ToDecimal(dr["CGST"]);
                        objReport.SGST = Convert.ToDecimal(dr["SGST"]);
                        objReport.IGST = Convert.ToDecimal(dr["IGST"]);
                        objReport.Cess = Convert.ToDecimal(dr["Cess"]);
                        objReport.PlaceofSupply = Convert.ToString(dr["PlaceofSupply"]);
                        objReport.ReverseCharge = Convert.ToString(dr["ReverseCharge"]);
                        objReport.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objReport.iHeaderId = Convert.ToInt32(dr["iHeaderId"]);
                        lstTemp.Add(objReport);
                    }
                }
                return lstTemp;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + "[BLGSTR1] GetGSTR1ReportData : " + ex.Message);
                sErrMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Checks each row and writes Status "1" (passed) or "0" (failed) into the caller's own
        /// objects, since lstTemp is the list passed in and not a copy. Every check runs even after
        /// one fails, and each failure writes a line to the day's GSTR1Validation log, so one row
        /// can log several reasons. Returns the list, or null with sErrMsg set if any row throws,
        /// and statuses already set on earlier rows are kept.
        /// </summary>
        public List<MainGSTR1Report> ValidateGSTR1Data(int iCompId, List<MainGSTR1Report> lstReport, ref string sErrMsg)
        {
            try
            {
                string strTemp = string.Empty;
                List<MainGSTR1Report> lstTemp = lstReport;
                // The log name carries today's date in dd-MM-yyyy form, so all runs on one day use
                // the same file name.
                string sPath = "GSTR1Validation" + DateTime.Now.ToString("dd-MM-yyyy") + ".log";
                for (int i = 0; i < lstTemp.Count; i++)
                {
                    // iRowStatus starts at 1 and only ever goes to 0, since no later check sets it
                    // back.
                    int iRowStatus = 1;
                    int iRes = -1;
                    if (lstTemp[i].BusinessType == "B2B")
                    {
                        // With bMandatory true, 0 means an empty GSTIN, 1 means objBE.IsValidGSTIN
                        // rejected it and 2 means it passed. Only 0 and 1 change iRowStatus.
                        iRes = ValidateGSTIN(lstTemp[i].GSTIN, true);
                        if (iRes == 0)
                        {
                            bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] GSTIN can not be empty.");
                            iRowStatus = 0;
                        }
                        else if (iRes == 1)
                        {
                            bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] Invalid GSTIN.");
                            iRowStatus = 0;
                        }
                        // For B2B this value is set again after the later checks, so the final
                        // Status also reflects the date and note checks.
                        lstTemp[i].Status = iRowStatus.ToString();
                    }
                    else
                    {
                        // Outside B2B a GSTIN is optional, so only a 1 (bad format) marks the row
                        // as failed.
                        iRes = ValidateGSTIN(lstTemp[i].GSTIN, false);
                        if (iRes == 1)
                        {
                            bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] Invalid GSTIN.");
                            iRowStatus = 0;
                        }
                    }
                    // Only B2B and export invoices get the return-period and age check on the
                    // invoice date.
                    if (lstTemp[i].BusinessType == "B2B" || lstTemp[i].BusinessType == "EXP")
                    {
                        iRes = -1;
                        // ValidateInvoiceDate returns 0 for a date in the current month or later,
                        // 1 for a date more than 18 months old, and 2 otherwise.
                        iRes = ValidateInvoiceDate(lstTemp[i].VDate);
                        if (iRes == 0)
                        {
                            bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] Invoice Date should not greater than return period.");
                            iRowStatus = 0;
                        }
                        else if (iRes == 1)
                        {
                            bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] Invoice Date should not be 18 months older.");
                            iRowStatus = 0;
                        }
                    }

                    // Tax Paid rows need only a linked invoice. Credit and debit notes also need
                    // their own date to be on or after that invoice's date.
                    if (lstTemp[i].BusinessType == "Tax Paid" || lstTemp[i].BusinessType == "CN-Sales" || lstTemp[i].BusinessType == "DN-Sales")
                    {
                        // A null result (query failure) and an empty one (no linked invoice) both
                        // count as "invoice does not exist" through IsNullOrEmpty.
                        string sInvDateFrCrDrNt = ValidateAdjInvoiceExistsorNot(iCompId, lstTemp[i].iVoucherType, lstTemp[i].VNo, ref strTemp);
                        if (lstTemp[i].BusinessType == "Tax Paid")
                        {
                            if (string.IsNullOrEmpty(sInvDateFrCrDrNt))
                            {
                                bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] invoice does not exists.");
                                iRowStatus = 0;
                            }
                        }
                        else
                        {
                            // A VDate that Convert.ToDateTime cannot read throws in the comparison
                            // below and ends the whole validation through the outer catch.
                            if (string.IsNullOrEmpty(sInvDateFrCrDrNt))
                            {
                                bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")] invoice does not exists.");
                                iRowStatus = 0;
                            }
                            else
                            {
                                // The note date is parsed with the current culture, and the linked
                                // date comes back as "dd-mm-yyyy" and is parsed in that format. A note dated the same day as
                                // its invoice passes; only an earlier date fails.
                                if (Convert.ToDateTime(lstTemp[i].VDate) < DateTime.ParseExact(sInvDateFrCrDrNt, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    bool bLogFile = FConvert.LogFile(sPath, DateTime.Now.ToString("hh:mm:ss") + " [" + lstTemp[i].VType + " : " + lstTemp[i].VNo + " (" + lstTemp[i].BusinessType + ")]  Credit/Debit note date should be after the invoice date.");
                                    iRowStatus = 0;
                                }
                            }
                        }
                    }
                    // Sets the final status for every row, overwriting the B2B value set earlier.
                    lstTemp[i].Status = iRowStatus.ToString();
                }
                return lstTemp;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] ValidateGSTR1Data : " + ex.Message);
                return null;
            }
        }

        #region Code for GSTR1 Validation
        /// <summary>
        /// Returns 0 when the GSTIN is empty and required, 1 when objBE.IsValidGSTIN rejects it, 2
        /// when it is valid or empty and optional, and -1 if the check throws. Null and "" count as
        /// empty, but a string of spaces goes on to IsValidGSTIN.
        /// </summary>
        private int ValidateGSTIN(string sGSTIN, bool bMandatory)
        {
            try
            {
                int ret = 2;
                if (string.IsNullOrEmpty(sGSTIN))
                {
                    return bMandatory ? 0 : ret;
                }
                else if (!objBE.IsValidGSTIN(sGSTIN))
                {
                    return 1;
                }
                return ret;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] ValidateGSTIN : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Always returns 2, the pass code, whatever list it is given.
        /// </summary>
        private int ValidateInvoiceNo(List<MainGSTR1Report> lstTemp)
        {
            try
            {
                return 2;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] ValidateInvoiceNo : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Checks a voucher date against the system clock. Returns 0 when it falls on or after the
        /// first day of the current month, 1 when its date part is before the day 18 months back, 2
        /// otherwise, and -1 when the text cannot be read as a date in the current culture.
        /// Example: if today is 10 March, a voucher on 5 March gives 0, one on 1 February gives 2,
        /// and one dated 9 September two years earlier gives 1.
        /// </summary>
        private int ValidateInvoiceDate(string sVDate)
        {
            try
            {
                int ret = 2;
                DateTime dtVoucher = Convert.ToDateTime(sVDate);
                DateTime dtSYS = DateTime.Now;
                int iMonth = dtSYS.Month;
                int iYear = dtSYS.Year;
                // AddMonths keeps the day and clamps it to the month's length, so 31 August minus
                // 18 months gives 28 or 29 February.
                DateTime dt18Mns = dtSYS.AddMonths(-18);
                // This check compares the full DateTime, so any time on or after midnight of the
                // 1st counts. The 18-month check compares dates only.
                if (dtVoucher >= new DateTime(iYear, iMonth, 1))
                {
                    return ret = 0;
                }
                else if (dtVoucher.Date < dt18Mns.Date)
                {
                    return ret = 1;
                }
                return ret;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] ValidateInvoiceNo : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Finds the date of the document linked to a voucher through tCore_Refrn_&lt;year id&gt;.
        /// The inner query collects the iRef values with iRefType 2 on the voucher's body rows. The
        /// outer query finds rows with any of those iRef values and iRefType 0 and returns their
        /// header date. Returns the first row's date as dd-mm-yyyy text, an empty string when
        /// nothing links, and null when the query fails (with strError set) or the method throws.
        /// </summary>
        private string ValidateAdjInvoiceExistsorNot(int iCompId, int iVoucherType, string sVNo, ref string strError)
        {
            try
            {
                string strTemp = string.Empty;
                string sDate = string.Empty;
                // iDate goes through dbo.fGST_IntToDate, and CONVERT style 105 is SQL Server's
                // dd-mm-yyyy format, which matches the dd-MM-yyyy pattern ValidateGSTR1Data
                // parses.
                string qry = @"select CONVERT(VARCHAR(10), dbo.fGST_IntToDate(tCore_Header_" + GetiYearID.iYearID + ".iDate),105) as InvDate " +
                    " from tCore_Header_" + GetiYearID.iYearID + " JOIN tCore_Data_" + GetiYearID.iYearID + " ON tCore_Data_" + GetiYearID.iYearID + ".iHeaderId = tCore_Header_" + GetiYearID.iYearID + ".iHeaderId JOIN tCore_Refrn_" + GetiYearID.iYearID + "  ON tCore_Data_" + GetiYearID.iYearID + ".iBodyId = tCore_Refrn_" + GetiYearID.iYearID + ".iBodyId " +
                    " where iRef IN( select r.iRef from tCore_Header_" + GetiYearID.iYearID + " h JOIN tCore_Data_" + GetiYearID.iYearID + " d ON d.iHeaderId = h.iHeaderId JOIN tCore_Refrn_" + GetiYearID.iYearID + " r ON d.iBodyId = r.iBodyId WHERE h.iVoucherType = "+ iVoucherType + " and h.sVoucherNo = '" + SqlText(sVNo) + "' and r.iRefType = 2 )" +
                    " and tCore_Refrn_" + GetiYearID.iYearID + ".iRefType = 0";
                
                DataSet ds = objBLReg.GetData(qry, ref strTemp, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read. The query has no ORDER BY, so if several
                        // documents share the reference, which one is returned depends on row
                        // order.
                        if (!string.IsNullOrEmpty(ds.Tables[0].Rows[0]["InvDate"].ToString()))
                        {
                            sDate = ds.Tables[0].Rows[0]["InvDate"].ToString();
                        }
                    }
                }
                else
                {
                    strError = strTemp;
                    return null;
                }
                return sDate;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] ValidateAdjInvoiceExistsorNot : " + ex.Message);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so a value stays inside the quoted literal it is placed in, so
        /// it's becomes it''s. A null is returned as null, which string concatenation writes as
        /// nothing, giving ''.
        /// </summary>
        private static string SqlText(string sValue)
        {
            return sValue == null ? sValue : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated id list into a clean numeric list for an IN clause, e.g. " 5,
        /// 12,,7" becomes "5,12,7". Blank entries are dropped. Any entry that is not a whole number
        /// throws FormatException, so the callers' catch returns an empty fragment.
        /// </summary>
        private static string SqlIdList(string sValues)
        {
            // long.Parse with InvariantCulture and default styles accepts only an optional sign
            // and digits around whitespace, so entries like "1.5" or "a1" throw. A null sValues
            // throws at Split.
            return string.Join(",", sValues.Split(',')
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => long.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
