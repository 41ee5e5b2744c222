/*
 * Works out reporting date ranges from period labels and loads the GST section-to-voucher mappings
 * used by the 3B return. A label is either a single month name or a two-month span with a dash,
 * and in both forms it ends in a four-digit year. The two date methods parse labels the same way
 * and turn day-month-year strings into integer dates through objBLDt. Exceptions in each method
 * are logged to Focus8GSTBL.log and swallowed, so callers get a default result (0, an empty string
 * or a partial list) instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        /// <summary>
        /// Returns the integer date of the last day of the period's final month and writes the
        /// first day of its first month to iMonthStartDate. For "June 2023" these are 30-6-2023 and
        /// 01-6-2023. On an exception it returns 0, and iMonthStartDate keeps its earlier value
        /// unless it was already set before the failure.
        /// </summary>
        public long GetMonthEndIntDate(string sDate, ref long iMonthStartDate)
        {
            long iMonthDate = 0;

            try
            {

                // The year is taken from the last four characters, so the label must end in a
                // four-digit year, and both start and end dates use this one year.
                int iCurrentYear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));
                int iCurrentMonthNo = 0, iToMonthNo = 0;

                if (sDate.Contains("-"))
                {
                    //Current Month Number
                    string[] sCurrentFrom = sDate.Trim().Split('-');
                    // The part after the dash still carries the year (for example "June 2023"), so
                    // the next statement keeps only its first three characters before the month
                    // lookup. The part before the dash is passed whole.
                    iCurrentMonthNo = Convert.ToInt32(objBLGen.GetMonthNum(sCurrentFrom[0].ToLower()));

                    //End Month Number
                    iToMonthNo = Convert.ToInt32(objBLGen.GetMonthNum(sCurrentFrom[1].Remove(3).ToLower()));
                }
                else
                {
                    // Without a dash, the text before the year must be a full month name in the
                    // current culture; surrounding spaces are trimmed before parsing with
                    // ParseExact.
                    iToMonthNo = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)).Trim(), "MMMM", CultureInfo.CurrentCulture).Month;
                    // A single-month label makes the start and end months the same.
                    iCurrentMonthNo = iToMonthNo;
                }

                //Current Start
                string sCurrentStartDate = "01" + "-" + iCurrentMonthNo.ToString() + "-" + (iCurrentYear).ToString();
                Date objCurrentStartDate = objBLDt.StringToDate(sCurrentStartDate);
                iMonthStartDate = objBLDt.DateToInt(objCurrentStartDate);
                
                // DaysInMonth accounts for leap years, so February 2024 ends on the 29th.
                int iDaysInMonth = DateTime.DaysInMonth(iCurrentYear, iToMonthNo);

                //Current End 
                string sStringDate = iDaysInMonth.ToString() + "-" + iToMonthNo.ToString() + "-" + (iCurrentYear).ToString();
                Date objEndDate = objBLDt.StringToDate(sStringDate);
                iMonthDate = objBLDt.DateToInt(objEndDate);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR1] GetMonthEndIntDate : " + ex.Message);
            }
            return iMonthDate;
        }

        /// <summary>
        /// Builds a SQL condition on tCore_Header_&lt;year id&gt;.iDate covering the financial year
        /// to date. It runs from 1 April of the starting year up to the last day of the period's
        /// final month, and it returns an empty string if anything throws.
        /// </summary>
        public string GetNoPmt180DaysSEDatesLongValueFY(int iCompId, GSTPreferences objPref, string sDate)
        {
            string sSqlCriteria = string.Empty;
            try
            {
                //Selected Month Dates
                int iCurrentYear = Convert.ToInt32(sDate.Substring(Math.Max(0, sDate.Length - 4)));

                int iCurrentMonthNo, iToMonthNo;
                if (sDate.Contains("-"))
                {
                    //Current Month Number
                    string[] sCurrentFrom = sDate.Trim().Split('-');
                    iCurrentMonthNo = Convert.ToInt32(objBLGen.GetMonthNum(sCurrentFrom[0].ToLower()));
                    //End Month Number
                    iToMonthNo = Convert.ToInt32(objBLGen.GetMonthNum(sCurrentFrom[1].Remove(3).ToLower()));
                }
                else
                {
                    iCurrentMonthNo = DateTime.ParseExact(sDate.Remove(Math.Max(0, sDate.Length - 4)).Trim(), "MMMM", CultureInfo.CurrentCulture).Month;
                    iToMonthNo = iCurrentMonthNo;
                }
                
                int iFinyear = 4;    //By Default to Start from Apr
                //Prev Year
                int iStrtIntialYear = iCurrentYear;
                // January to March belong to the financial year that began the previous April. For
                // example, "February 2024" gives a range from 01-4-2023 to 29-2-2024.
                if (iToMonthNo <= 3)
                    iStrtIntialYear = iCurrentYear - 1;
                
                //End date
                int iDaysInMonth = DateTime.DaysInMonth(iCurrentYear, iToMonthNo);
                
                // When preferences are given, the first four characters of sAccountingYear replace
                // the derived start year. A null value, or one shorter than four characters,
                // throws, and the method then returns an empty string.
                if ((object)objPref != null)
                {
                    //Custom selection of Year
                    var sDrAccYear = objPref.sAccountingYear;
                    sDrAccYear = sDrAccYear.Substring(0, 4);
                    if (sDrAccYear != iStrtIntialYear.ToString())   //If year is different from default then update
                        iStrtIntialYear = Convert.ToInt32(sDrAccYear);
                }

                //Current Start 
                string sStartDate = "01" + "-" + iFinyear.ToString() + "-" + (iStrtIntialYear).ToString();
                Date objStartDate = objBLDt.StringToDate(sStartDate);
                int iStartDate = objBLDt.DateToInt(objStartDate);
                                
                //Current End 
                string sStringDate = iDaysInMonth.ToString() + "-" + iToMonthNo.ToString() + "-" + iCurrentYear.ToString();
                Date objEndDate = objBLDt.StringToDate(sStringDate);
                int iEndDate = objBLDt.DateToInt(objEndDate);

                // The header table name carries the company's year id as a suffix, so the
                // condition only fits queries that select from that same table.
                int iYearId = FConvert.GetYearId(iCompId);

                //Sql Criteria
                sSqlCriteria = " tCore_Header_" + iYearId.ToString() + ".iDate between " + iStartDate.ToString() + " and " + iEndDate.ToString();

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] GetNoPmt180DaysSEDatesLongValueFY : " + ex.Message);
            }
            return sSqlCriteria;
        }

        #region Get 3b Respective Sections
        /// <summary>
        /// Voucher Section Data Getting for 3B
        /// </summary>
        public List<VoucherMapping> GetSectionsDatafor3B(int iCompId, ref string strError)
        {
            List<VoucherMapping> lstvoucherData = new List<VoucherMapping>();
            try
            {
                string sErrDescription = string.Empty;
                VoucherMapping objGstSections = new VoucherMapping();

                // The join pairs each section with every voucher of its voucher type, so a section
                // gets one list entry per matching voucher row. Rows whose iNatureOfDocument is 2
                // are left out. The table suffixes come from the iYearId member, not from iCompId.
                string strSQL = "select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bValidateGSTIN " +
                    "from cGST_Sections_" + iYearId.ToString() + " s JOIN cCore_Vouchers_"+iYearId.ToString()+" v ON v.iVoucherType = s.iVoucherType " +
                    "WHERE s.sSectionName IN ('B2B','B2C','EXP','IMP','Reverse Charge (UR Dealer)','Refund Voucher','Advance Tax','CN-Sales','CN-Purchase','DN-Purchase','DN-Sales', 'Advance (Reverse Charge Supplies)') and (iNatureOfDocument <> 2)";

                DataSet ds = objBLReg.GetData(strSQL, ref sErrDescription, iCompId);
                // The method returns null only when the DataSet is null, and then it passes the
                // data layer's error text back in strError. If an exception is thrown instead, it
                // is logged and the list built so far is returned.
                if (ds != null)
                {
                    for (int iRecord = 0; iRecord < ds.Tables[0].Rows.Count; iRecord++)
                    {
                        objGstSections = new VoucherMapping();
                        DataRow drrSections = ds.Tables[0].Rows[iRecord];
                        objGstSections.iSId = Convert.ToInt32(drrSections["iSId"]);
                        objGstSections.sRetrunName = Convert.ToString(drrSections["sRetrunName"]);
                        objGstSections.sSectionName = Convert.ToString(drrSections["sSectionName"]);
                        objGstSections.iVoucherType = Convert.ToInt32(drrSections["iVoucherType"]);
                        // An empty or DBNull nature value becomes 0, because Convert.ToString
                        // turns DBNull into an empty string, so the conversion does not fail.
                        objGstSections.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(drrSections["iNatureOfDocument"])) ? 0 : drrSections["iNatureOfDocument"]);
                        objGstSections.bBTypeselection = Convert.ToBoolean(drrSections["bBTypeselection"]);
                        objGstSections.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(drrSections["bCreateExtrafieldsIndiffTab"]);
                        objGstSections.bValidateGSTIN = Convert.ToBoolean(drrSections["bValidateGSTIN"]);

                        lstvoucherData.Add(objGstSections);
                    }

                }
                else
                {
                    strError = sErrDescription;
                    return null;
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR3B] GetSectionsDatafor3B : " + ex.Message);
            }
            return lstvoucherData;
        }
        #endregion
    }
}
