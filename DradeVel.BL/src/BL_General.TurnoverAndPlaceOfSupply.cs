/*
 * Answers GST lookups against the company database. It checks whether last year's aggregate
 * turnover is above 50,000,000, reads each entity's GSTIN and turnover, resolves state names and
 * codes for place of supply, and tests which voucher types are mapped to which GST section groups.
 * Nearly every method builds a SQL string, runs it through objBLreg.GetData and reads the first
 * row of the first table. A null DataSet or an exception becomes a neutral result (false, 0, "" or
 * null), and exceptions are logged to Focus8GSTBL.log. Year-scoped tables take the current year id
 * from GetiYearID, except the shipping-details list, which asks FConvert.GetYearId for the
 * company. Pure helpers convert month numbers and names and Excel serial dates, and find forbidden
 * characters in product, account and HSN/SAC text.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;
using System.Xml.XPath;
using DradeVel.DataStructs;
using FControls;

namespace DradeVel.BL
{
    public partial class BL_General{

        /// <summary>
        /// Decides whether last financial year's aggregate turnover is above 50,000,000. With
        /// MultiEntityTag -1 it checks the company-wide preferences for the current year. Otherwise
        /// it starts at master MultiEntityTagvalue in the tag's master table and climbs through
        /// iParentId. Any exception is logged and gives false.
        /// </summary>
        public bool GSTR3BAggregateTurnoverLY(int iCompId, string MultiEntityTag, int MultiEntityTagvalue)
        {
            try
            {
                string strErr = string.Empty;
                int cnt = 0;
                string sATOLastFY = string.Empty;
                // MultiEntityTag arrives as a string, and Convert.ToInt32 throws on non-numeric
                // text, which the catch turns into false.
                if (Convert.ToInt32(MultiEntityTag) != -1)
                {
                    int bGroup = 0;
                    string GSTIN = string.Empty;
                    // Each pass tests the current row and then moves to its parent. The loop ends
                    // after a row whose bGroup is non-zero, so a group row is itself tested but
                    // its parents are not. Example: master 12 has no GSTIN, bGroup 0 and parent 5;
                    // master 5 has a GSTIN and ATOLastFY 60000000, so the second pass returns
                    // true.
                    while (bGroup == 0)
                    {
                        // The table name is fetched again on every pass, with the same tag each
                        // time.
                        string sTable = GetMasterTableName(iCompId, Convert.ToInt32(MultiEntityTag), ref strErr);
                        string Sqlstr = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup, ATOLastFY from " + sTable + " where iMasterId = " + MultiEntityTagvalue.ToString();
                        DataSet dsTurnover = objBLreg.GetData(Sqlstr, ref strErr, iCompId);
                        if (dsTurnover != null)
                        {
                            if (dsTurnover.Tables[0].Rows.Count > 0)
                            {
                                GSTIN = Convert.ToString(dsTurnover.Tables[0].Rows[0]["GSTIN"]);
                                // Only rows that carry a GSTIN have their turnover compared; rows
                                // without one are skipped but still lead on to their parent.
                                if (!string.IsNullOrWhiteSpace(GSTIN))
                                {
                                    sATOLastFY = Convert.ToString(dsTurnover.Tables[0].Rows[0]["ATOLastFY"]);
                                    // A NULL ATOLastFY comes back from Convert.ToString as "". It
                                    // is replaced with 0.00 so that Convert.ToDecimal does not
                                    // throw.
                                    if (sATOLastFY == "")
                                        sATOLastFY = "0.00";
                                    // The comparison is strict, so a turnover of exactly 50000000
                                    // does not qualify.
                                    if (Convert.ToDecimal(sATOLastFY) > 50000000)
                                    {
                                        return true;
                                    }
                                }
                                bGroup = Convert.ToInt32(dsTurnover.Tables[0].Rows[0]["bGroup"]);
                                MultiEntityTagvalue = Convert.ToInt32(dsTurnover.Tables[0].Rows[0]["iParentId"]);
                                // A parent id of 0 or less means the root was reached without a
                                // qualifying row.
                                if (MultiEntityTagvalue <= 0)
                                {
                                    return false;
                                }
                            }
                            else
                                return false;
                        }
                        else
                        {
                            // GetData signals failure with a null DataSet and puts the text in
                            // strErr. The text is logged and the walk stops with false.
                            FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BL_General] AggregateTurnoverLY : GetData - " + strErr);
                            return false;
                        }
                    }
                }
                else
                {
                    // The CASE makes the query return one row holding 1 or 0. A 1 means at least
                    // one current-year preferences row has fAggregateTurnOverLFY above the
                    // threshold.
                    string Sqlstr = "select case When Count(*) > 0 then 1 else 0 end iCount from cGST_Preferences where iYearId=" + GetiYearID.iYearID.ToString() + " and fAggregateTurnOverLFY > 50000000";
                    DataSet dsTurnover = objBLreg.GetData(Sqlstr, ref strErr, iCompId);
                    if (dsTurnover != null)
                    {
                        if (dsTurnover.Tables[0].Rows.Count > 0)
                        {
                            cnt = Convert.ToInt32(dsTurnover.Tables[0].Rows[0]["iCount"]);
                            if (cnt == 1)
                            {
                                return true;
                            }
                        }
                    }
                }
                // Reached when the walk stops at a group row, or when the preferences query fails
                // or finds nothing.
                return false;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GSTR3BAggregateTurnoverLY : GetData - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps a return-period label to a flag: 2 only for "Oct-Dec 2017" or "October 2017" when
        /// bTurnoverLFY is false, and 0 for every other label. Matching is exact and
        /// case-sensitive, so "october 2017" falls to the default 0. sError is never written.
        /// </summary>
        public int GetTurnOverConditionFlag(string sMonth, bool bTurnoverLFY, ref string sError)
        {
            int iTurnoverConditionFlag = -1;
            try
            {
                // These four periods give 0 whatever bTurnoverLFY is, the same result as the final
                // else.
                if (sMonth == "July 2017" || sMonth == "August 2017" || sMonth == "September 2017" || sMonth == "Aug-Sep 2017")
                {
                    iTurnoverConditionFlag = 0;
                }
                else if (sMonth == "Oct-Dec 2017")
                {
                    if (bTurnoverLFY)
                    {
                        iTurnoverConditionFlag = 0;
                    }
                    else
                    {
                        iTurnoverConditionFlag = 2;
                    }
                }
                else if (sMonth == "October 2017")
                {
                    if (bTurnoverLFY)
                    {
                        iTurnoverConditionFlag = 0;
                    }
                    else
                    {
                        iTurnoverConditionFlag = 2;
                    }
                }
                else
                {
                    iTurnoverConditionFlag = 0;
                }

            }
            catch (Exception ex)
            {
                // The starting value of -1 is returned only if an exception occurs before a flag
                // is assigned.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] AggregateTurnoverLY : " + ex.Message);
            }

            return iTurnoverConditionFlag;
        }

        /// <summary>
        /// Turns an Excel serial day number into a DateTime by adding it to 31 Dec 1899. Example: 1
        /// gives 1 Jan 1900; 61 becomes 60 and gives 1 Mar 1900; 59 and 60 both give 28 Feb 1900. A
        /// fractional part carries through AddDays as the time of day.
        /// </summary>
        public static DateTime FromExcelSerialDate(double SerialDate)
        {
            if (SerialDate > 59) SerialDate -= 1; //Excel/Lotus 2/1900 bug workaround
            return new DateTime(1899, 12, 31).AddDays(SerialDate);
        }

        /// <summary>
        /// Builds one AggregateTurnover per comma-separated master id, filled from
        /// GetMultiEnityTagGSTINATOLastFY, with iTurnoverConditionFlag fixed at 0. Convert.ToInt32
        /// accepts spaces around an id. An empty segment, as in "3,,4" or a trailing comma, makes
        /// it throw, and the whole call then logs and returns null rather than a partial list.
        /// </summary>
        public List<AggregateTurnover> GetMultiEntityTurnoverList(int iCompId, int iTag, string sMasterIds, ref string sError)
        {
            try
            {
                List<AggregateTurnover> objlistAggregateTurnover = new List<AggregateTurnover>();
                string[] arrMasterId;

                // A string without a comma is taken as a single id. StringSplitOptions.None keeps
                // empty entries. A null sMasterIds throws here and also yields null.
                if (sMasterIds.Contains(","))
                {
                    arrMasterId = sMasterIds.Split(new string[] { "," }, StringSplitOptions.None);
                }
                else
                {
                    arrMasterId = new string[] { sMasterIds };

                }


                if (arrMasterId.Length > 0)
                {
                    for (int i = 0; i < arrMasterId.Length; i++)
                    {
                        string sGSTIN = string.Empty;
                        decimal dAggregateTurnover;
                        dAggregateTurnover = 0;

                        string sMasterId = arrMasterId[i];

                        // The return code is not checked. When no master row is found, the entry
                        // is still added with an empty GSTIN and a turnover of 0.
                        int iRes = GetMultiEnityTagGSTINATOLastFY(iCompId, iTag, Convert.ToInt32(sMasterId), ref sGSTIN, ref dAggregateTurnover, ref sError);

                        objlistAggregateTurnover.Add(new AggregateTurnover()
                        {
                            MasterId = string.IsNullOrEmpty(sMasterId) ? 0 : Convert.ToInt32(sMasterId),
                            GSTIN = sGSTIN,
                            dAggregateTurnover = dAggregateTurnover,
                            iTurnoverConditionFlag = 0,
                        });
                    }
                }

                return objlistAggregateTurnover;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMultiEntityTurnoverList : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads the GSTIN and last-year turnover of one master in the tag's master table into the
        /// ref arguments. It returns 1 when a row is found and 0 otherwise. ISNULL in the query
        /// turns missing values into '' and 0. When no row comes back, GSTIN and dATOLastFY keep
        /// whatever the caller passed in.
        /// </summary>
        public int GetMultiEnityTagGSTINATOLastFY(int iCompId, int iTag, int iMasterId, ref string GSTIN, ref decimal dATOLastFY, ref string strErr)
        {
            int res = 0;
            try
            {
                // Both this lookup and GetData report through the class-level error field, not
                // through strErr. strErr receives that text only when GetData returns null.
                string sTable = GetMasterTableName(iCompId, iTag, ref error);

                string Sqlstr = "select ISNULL(GSTIN,'') GSTIN,ISNULL(ATOLastFY,0) ATOLastFY from " + sTable + " where iMasterId = " + iMasterId.ToString();

                DataSet GSTINDs = objBLreg.GetData(Sqlstr, ref error, iCompId);
                if (GSTINDs != null)
                {
                    if (GSTINDs.Tables[0].Rows.Count > 0)
                    {
                        GSTIN = Convert.ToString(GSTINDs.Tables[0].Rows[0]["GSTIN"]);
                        dATOLastFY = Convert.ToDecimal(GSTINDs.Tables[0].Rows[0]["ATOLastFY"]);
                        res = 1;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINATOLastFY : GetData - " + error);
                    strErr = error;
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINATOLastFY : " + ex.Message);
                // On an exception, strErr takes the message and the result stays 0.
                strErr = ex.Message;
            }

            return res;
        }
        /// <summary>
        /// Returns the state name for a state master id. It returns "" when the id is unknown, the
        /// row is filtered out by status, or the query fails. Every state lookup here excludes rows
        /// with iStatus 1 or 5. GetData's error text goes into the local sTable and is dropped, so
        /// serr is set only on an exception.
        /// </summary>
        public string GetPlaceOfSupplyCodeName(int iMasterId, ref string serr)
        {
            string sStateName = string.Empty;
            try
            {
                string sTable = string.Empty;
                string Sqlstr = "select sName from vmCore_State where iMasterId=" + iMasterId.ToString() + " and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsStateName = objBLreg.GetData(Sqlstr, ref sTable, 0);
                if (dsStateName != null)
                {
                    if (dsStateName.Tables[0].Rows.Count > 0)
                    {
                        sStateName = Convert.ToString(dsStateName.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return "";
                }
                return sStateName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPlaceOfSupplyCodeName : " + ex.Message);
                serr = ex.Message;
                return "";
            }
        }



        /// <summary>
        /// Looks up a state by exact name and returns a two-digit code, a hyphen and the name, all
        /// passed through dbo.fGST_ProperCase. sStateCode receives TIN as the database returns it,
        /// without the padding. Example: TIN 7 gives RIGHT('0'+'7',2) = "07", so the result is
        /// "07-" plus the name; TIN 27 gives "027", cut to "27". Both outputs stay unchanged when
        /// no row matches.
        /// </summary>
        public string GetPlaceOfSupplyCodefromName(string sStateName, ref string sStateCode, ref string serr)
        {
            string sStateCodeName = string.Empty;
            try
            {
                string sTable = string.Empty;
                // Single quotes in the name are doubled so the name stays one SQL string literal;
                // a null name is searched as ''.
                string Sqlstr = "select dbo.fGST_ProperCase(RIGHT('0' + CONVERT(VARCHAR(2), TIN), 2) + '-' + sName) sState,TIN from vmCore_State where sName='" + (sStateName ?? "").Replace("'", "''") + "' and (iStatus <> 1 and iStatus <> 5)";
                DataSet dsStateName = objBLreg.GetData(Sqlstr, ref sTable, 0);
                if (dsStateName != null)
                {
                    if (dsStateName.Tables[0].Rows.Count > 0)
                    {
                        sStateCodeName = Convert.ToString(dsStateName.Tables[0].Rows[0]["sState"]);
                        sStateCode = Convert.ToString(dsStateName.Tables[0].Rows[0]["TIN"]);
                    }
                }
                else
                {
                    return "";
                }
                return sStateCodeName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPlaceOfSupplyCodeName : " + ex.Message);
                serr = ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Overload keyed by TIN that returns only the plain state name, without the code prefix or
        /// proper-casing.
        /// </summary>
        public string GetPlaceOfSupplyCodefromName(int iTIN, ref string serr)
        {
            string sStateCodeName = string.Empty;
            try
            {
                string sTable = string.Empty;
                string Sqlstr = "select sName as sState from vmCore_State where TIN=" + iTIN.ToString() + " and (iStatus <> 1 and iStatus <> 5)";
                DataSet dsStateName = objBLreg.GetData(Sqlstr, ref sTable, 0);
                if (dsStateName != null)
                {
                    if (dsStateName.Tables[0].Rows.Count > 0)
                    {
                        sStateCodeName = Convert.ToString(dsStateName.Tables[0].Rows[0]["sState"]);
                    }
                }
                else
                {
                    return "";
                }
                return sStateCodeName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPlaceOfSupplyCodefromName : " + ex.Message);
                serr = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Same proper-cased "NN-Name" format as the name-based lookup, but found by TIN. It
        /// returns "" when no row with an allowed status has that TIN.
        /// </summary>
        public string GetPrintPlaceOfSupplyCodeName(int iTIN, ref string serr)
        {
            string sStateCodeName = string.Empty;
            try
            {
                string sTable = string.Empty;
                string Sqlstr = "select dbo.fGST_ProperCase(RIGHT('0' + CONVERT(VARCHAR(2), TIN), 2) + '-' + sName) sState from vmCore_State where TIN=" + iTIN.ToString() + " and (iStatus <> 1 and iStatus <> 5)";
                DataSet dsStateName = objBLreg.GetData(Sqlstr, ref sTable, 0);
                if (dsStateName != null)
                {
                    if (dsStateName.Tables[0].Rows.Count > 0)
                    {
                        sStateCodeName = Convert.ToString(dsStateName.Tables[0].Rows[0]["sState"]);
                    }
                }
                else
                {
                    return "";
                }
                return sStateCodeName;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPrintPlaceOfSupplyCodeName : " + ex.Message);
                serr = ex.Message;
                return "";
            }
        }


        /// <summary>
        /// Returns the TIN of a state master id. Ids of 0 or less skip the query and give 0, as
        /// does a missing row or a failed query. A NULL TIN makes Convert.ToInt32 throw, which is
        /// caught and also gives 0, with serr set.
        /// </summary>
        public int GetPlaceOfSupplyTIN(int iMasterId, ref string serr)
        {
            int sStateTIN = 0;
            try
            {
                if (iMasterId > 0)
                {
                    string sTable = string.Empty;
                    string Sqlstr = "select TIN from vmCore_State where iMasterId=" + iMasterId.ToString() + " and (iStatus <> 1 and iStatus <> 5)";
                    DataSet dsStateName = objBLreg.GetData(Sqlstr, ref sTable, 0);
                    if (dsStateName != null)
                    {
                        if (dsStateName.Tables[0].Rows.Count > 0)
                        {
                            sStateTIN = Convert.ToInt32(dsStateName.Tables[0].Rows[0][0]);
                        }
                    }
                    else
                    {
                        return 0;
                    }

                }
                return sStateTIN;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPlaceOfSupplyTIN : " + ex.Message);
                serr = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Converts "1" to "12" into three-letter lowercase month names, and any other number into
        /// "". Null or blank input gives "" without parsing. Non-numeric text such as "Jan" throws
        /// FormatException, since no try block surrounds the conversion. GetMonthNum reverses this
        /// mapping.
        /// </summary>
        public string GetMonthName(string iMonth)
        {
            string month = string.Empty;
            if (!string.IsNullOrWhiteSpace(iMonth))
            {
                switch (Convert.ToInt32(iMonth))
                {
                    case 1:
                        month = "jan";
                        break;
                    case 2:
                        month = "feb";
                        break;
                    case 3:
                        month = "mar";
                        break;
                    case 4:
                        month = "apr";
                        break;
                    case 5:
                        month = "may";
                        break;
                    case 6:
                        month = "jun";
                        break;
                    case 7:
                        month = "jul";
                        break;
                    case 8:
                        month = "aug";
                        break;
                    case 9:
                        month = "sep";
                        break;
                    case 10:
                        month = "oct";
                        break;
                    case 11:
                        month = "nov";
                        break;
                    case 12:
                        month = "dec";
                        break;
                    default:
                        break;
                }
            }
            return month;
        }
        /// <summary>
        /// Converts "1" to "12" into full English month names. Unparsable text leaves month at 0
        /// and so returns "", as do out-of-range numbers. Null or blank input is returned
        /// unchanged.
        /// </summary>
        public string GetFullMonthName(string sMonth)
        {
            if (!string.IsNullOrWhiteSpace(sMonth))
            {
                int month = 0;
                if (int.TryParse(sMonth, out month))
                {
                }

                switch (month)
                {
                    case 1:
                        sMonth = "January";
                        break;
                    case 2:
                        sMonth = "February";
                        break;
                    case 3:
                        sMonth = "March";
                        break;
                    case 4:
                        sMonth = "April";
                        break;
                    case 5:
                        sMonth = "May";
                        break;
                    case 6:
                        sMonth = "June";
                        break;
                    case 7:
                        sMonth = "July";
                        break;
                    case 8:
                        sMonth = "August";
                        break;
                    case 9:
                        sMonth = "September";
                        break;
                    case 10:
                        sMonth = "October";
                        break;
                    case 11:
                        sMonth = "November";
                        break;
                    case 12:
                        sMonth = "December";
                        break;
                    default:
                        sMonth = "";
                        break;
                }
            }
            return sMonth;
        }
        /// <summary>
        /// Case-insensitive inverse of GetMonthName: "Jan" or "JAN" gives "01". Only three-letter
        /// abbreviations match, so "January" or "1" gives "".
        /// </summary>
        public string GetMonthNum(string sMonth)
        {
            string sMonthNum = string.Empty;
            if (!string.IsNullOrWhiteSpace(sMonth))
            {
                sMonth = sMonth.ToLower();
                switch (sMonth)
                {
                    case "jan":
                        sMonthNum = "01";
                        break;
                    case "feb":
                        sMonthNum = "02";
                        break;
                    case "mar":
                        sMonthNum = "03";
                        break;
                    case "apr":
                        sMonthNum = "04";
                        break;
                    case "may":
                        sMonthNum = "05";
                        break;
                    case "jun":
                        sMonthNum = "06";
                        break;
                    case "jul":
                        sMonthNum = "07";
                        break;
                    case "aug":
                        sMonthNum = "08";
                        break;
                    case "sep":
                        sMonthNum = "09";
                        break;
                    case "oct":
                        sMonthNum = "10";
                        break;
                    case "nov":
                        sMonthNum = "11";
                        break;
                    case "dec":
                        sMonthNum = "12";
                        break;
                    default:
                        break;
                }
            }
            return sMonthNum;
        }
        /// <summary>
        /// Returns the index of the first character found in the product set, or -1 when none is
        /// present or the input is null or empty. Example: "Bolt-10mm" gives -1 because '-' is not
        /// in this set, while "Bolt_10" gives 4.
        /// </summary>
        public int GetSpecialCharIndexforProduct(string sInputString)
        {
            if (string.IsNullOrEmpty(sInputString))
                return -1;
            else
            {
                string sSpecialChar = "%!@#$%^&*()?>.<,:;'\\|}]{[_~`+=\"";
                char[] arrSPchar = sSpecialChar.ToCharArray();
                return sInputString.IndexOfAny(arrSPchar);
            }

        }

        /// <summary>
        /// The account set is narrower. It rejects only ^ &gt; &lt; : \ | } ] " { [ and `, so
        /// "A&amp;B (Traders)." gives -1.
        /// </summary>
        public int GetSpecialCharIndexforAccount(string sInputString)
        {
            if (string.IsNullOrEmpty(sInputString))
                return -1;
            else
            {
                string sSpecialChar = "^><:\\|}]\"{[`";
                char[] arrSPchar = sSpecialChar.ToCharArray();
                return sInputString.IndexOfAny(arrSPchar);
            }

        }

        /// <summary>
        /// The HSN/SAC set is the product set plus '-', '/' and space, so "9983 11" gives 4, the
        /// index of the space.
        /// </summary>
        public int GetSpecialCharIndexforHSNSAC(string sInputString)
        {
            if (string.IsNullOrEmpty(sInputString))
                return -1;
            else
            {
                string sSpecialChar = "-/%!@#$%^&*()?>.<,:;'\\|}]{[_~`+=\" ";
                char[] arrSPchar = sSpecialChar.ToCharArray();
                return sInputString.IndexOfAny(arrSPchar);
            }

        }
        /// <summary>
        /// Checks whether voucher sVouNo of type iVType exists in the current year and its type is
        /// mapped to the "Advance Tax" GST section. On a match it returns 1 and fills iVouType and
        /// sVNO. Otherwise it returns 0 and sets strError to a "not mapped" message, leaving
        /// iVouType and sVNO unchanged.
        /// </summary>
        public int GetAdvReciepts(int iVType, string sVouNo, ref int iVouType, ref string sVNO, ref string strError)
        {
            string strErr = string.Empty;
            string json = string.Empty;
            string sRefNO = string.Empty;
            int iCount = 0;
            int iExempted = 0;

            try
            {
                // Because of the GROUP BY, no row comes back when nothing matches, so iCount stays
                // 0 rather than being read from a 0 row. The type must also give 4608 when masked
                // with 0xff00. Filtering and grouping on one type and one number leaves at most
                // one row.
                string Sqlstr = string.Format("select case when Count(*)>0 then 1 else 0 End Count,h.iVoucherType,h.sVoucherNo from cCore_Vouchers_{0} v " +
              " Inner Join tCore_Header_{0} h on h.iVoucherType = v.iVoucherType" +
              " Inner Join cGST_Sections_{0} s on s.iVoucherType = h.iVoucherType" +
              " where v.iVoucherType&0xff00 in (4608) and v.iVoucherType = {1} and h.sVoucherNo = '{2}'"+
              " and s.sSectionName = 'Advance Tax' group by h.iVoucherType, h.sVoucherNo", GetiYearID.iYearID, iVType, (sVouNo ?? "").Replace("'", "''"));
                // Errors go to the class-level error field. A null DataSet returns 0 without
                // touching strError, and the catch logs that field rather than the exception
                // message.
                DataSet dsGetAdvReciepts = objBLreg.GetData(Sqlstr, ref error, 0);

                if (dsGetAdvReciepts != null)
                {

                    for (int i = 0; i < dsGetAdvReciepts.Tables[0].Rows.Count; i++)
                    {
                        if (Convert.ToString(dsGetAdvReciepts.Tables[0].Rows[i]["Count"]) != "")
                            iCount = Convert.ToInt32(dsGetAdvReciepts.Tables[0].Rows[i]["Count"]);
                        if (Convert.ToString(dsGetAdvReciepts.Tables[0].Rows[i]["iVoucherType"]) != "")
                            iVouType = Convert.ToInt32(dsGetAdvReciepts.Tables[0].Rows[i]["iVoucherType"]);
                        else
                            iVouType = 0;
                        if (Convert.ToString(dsGetAdvReciepts.Tables[0].Rows[i]["sVoucherNo"]) != "")
                            sVNO = Convert.ToString(dsGetAdvReciepts.Tables[0].Rows[i]["sVoucherNo"]);
                        else
                            sVNO = "";
                    }

                    if (iCount == 0)
                    {
                        strError = "Against voucher(i.e." + iVType.ToString() + ") is does not mapped in preferences level";
                        return iCount;
                    }

                }
                else
                    return iCount;
             }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetAdvReciepts : " + error);
                strError = ex.Message.ToString();
                return iCount;
            }

            return iCount;
        }

        /// <summary>
        /// Returns 1 if cGST_Preferences holds any row, with no year filter, and 0 if it is empty
        /// or the query fails. It returns -1 only when an exception is thrown.
        /// </summary>
        public int GetAggregatesIsExistornot(ref string strError)
        {
            int iCount = 0;
            try
            {
                string sTable = string.Empty;
                string Sqlstr = "select case when Count(*)=0 then 0 else 1 end record from cGST_Preferences";
                DataSet dsGetAggregates = objBLreg.GetData(Sqlstr, ref sTable, 0);
                if (dsGetAggregates != null)
                {
                    if (dsGetAggregates.Tables[0].Rows.Count > 0)
                    {
                        iCount = Convert.ToInt32(dsGetAggregates.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return iCount;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetAggregatesIsExistornot : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Maps a numeric state code to an uppercase state name from a fixed table, without
        /// database access. Codes not listed, such as 0, 28 or 98, give "".
        /// </summary>
        public string GetPlaceofsupplyNameById(int iPos)
        {
            string closingBalance = string.Empty;

            switch (iPos)
            {
                case 1: closingBalance = "JAMMU & KASHMIR"; break;
                case 2: closingBalance = "HIMACHAL PRADESH"; break;
                case 3: closingBalance = "PUNJAB"; break;
                case 4: closingBalance = "CHANDIGARH"; break;
                case 5: closingBalance = "UTTARAKHAND"; break;
                case 6: closingBalance = "HARYANA"; break;
                case 7: closingBalance = "DELHI"; break;
                case 8: closingBalance = "RAJASTHAN"; break;
                case 9: closingBalance = "UTTAR PRADESH"; break;
                case 10: closingBalance = "BIHAR"; break;
                case 11: closingBalance = "SIKKIM"; break;
                case 12: closingBalance = "ARUNACHAL PRADESH"; break;
                case 13: closingBalance = "NAGALAND"; break;
                case 14: closingBalance = "MANIPUR"; break;
                case 15: closingBalance = "MIZORAM"; break;
                case 16: closingBalance = "TRIPURA"; break;
                case 17: closingBalance = "MEGHALAYA"; break;
                case 18: closingBalance = "ASSAM"; break;
                case 19: closingBalance = "WEST BENGAL"; break;
                case 20: closingBalance = "JHARKHAND"; break;
                case 21: closingBalance = "ODISHA"; break;
                case 22: closingBalance = "CHHATTISGARH"; break;
                case 23: closingBalance = "MADHYA PRADESH"; break;
                case 24: closingBalance = "GUJARAT"; break;
                case 25: closingBalance = "DAMAN & DIU"; break;
                case 26: closingBalance = "DADRA & NAGAR HAVELI & DAMAN & DIU"; break;
                case 27: closingBalance = "MAHARASHTRA"; break;
                case 29: closingBalance = "KARNATAKA"; break;
                case 30: closingBalance = "GOA"; break;
                case 31: closingBalance = "LAKSHADWEEP"; break;
                case 32: closingBalance = "KERALA"; break;
                case 33: closingBalance = "TAMILNADU"; break;
                case 34: closingBalance = "PUDUCHERRY"; break;
                case 35: closingBalance = "ANDAMAN AND NICOBAR ISLANDS"; break;
                case 36: closingBalance = "TELANGANA"; break;
                case 37: closingBalance = "ANDHRA PRADESH"; break;
                case 38: closingBalance = "LADAKH"; break;
                case 97: closingBalance = "OTHER TERRITORY"; break;
                case 99: closingBalance = "OTHER COUNTRY"; break;

            }
            return closingBalance;
        }

        /// <summary>
        /// Reads the PlaceofSupply header value of voucher sVNO of type iVType in the current year.
        /// Without such a column or a matching voucher it returns 0. A failed voucher query returns
        /// -1 with serr set, and an exception returns 0 with serr set.
        /// </summary>
        public int GetSPIPOS(int iVType, string sVNO, ref string serr)
        {
            string strErr = string.Empty;
            try
            {
                // Checks INFORMATION_SCHEMA first, because the header-data table is per type and
                // per year and may not have the column. Example: type 3330 in year 5 checks table
                // tCore_HeaderData3330_5.
                string Sqlstrq = "SELECT 1 as POS FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%PlaceofSupply%' and " +
                               " TABLE_NAME = 'tCore_HeaderData" + iVType.ToString() + "_" + GetiYearID.iYearID.ToString() + "'";
                DataSet dsPOS = objBLreg.GetData(Sqlstrq, ref strErr, 0);
                string Sqlstr = string.Empty;

                if (dsPOS != null)
                {
                    if (dsPOS.Tables[0].Rows.Count > 0)
                    {
                        // The join with tCore_Data yields one row per data line of the voucher,
                        // and only the first row's PlaceofSupply is read. A NULL there makes
                        // Convert.ToInt32 throw, which returns 0.
                        Sqlstr = string.Format("select" +
                                                " THD.PlaceofSupply from tCore_Header_{2} h" +
                                                " Inner Join tCore_Data_{2} d on h.iHeaderId = d.iHeaderId" +
                                                " Inner Join cCore_Vouchers_{2} v on v.iVoucherType = h.iVoucherType" +
                                                " Inner Join tCore_HeaderData{0}_{2} THD on THD.iHeaderId = h.iHeaderId" +
                                                " where h.iVoucherType & 0xff00 in (3328, 768) and h.sVoucherNo = '{1}' and h.iVoucherType = {0}", iVType, (sVNO ?? "").Replace("'", "''"), GetiYearID.iYearID);
                        DataSet dsSPI = objBLreg.GetData(Sqlstr, ref strErr, 0);

                        if (dsSPI != null)
                        {
                            if (dsSPI.Tables[0].Rows.Count > 0)
                            {
                                return Convert.ToInt32(dsSPI.Tables[0].Rows[0]["PlaceofSupply"]);
                            }
                        }
                        else
                        {
                            serr = strErr;
                            return -1;
                        }
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPlaceOfSupplyTIN : " + ex.Message);
                serr = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// True when the type has a current-year section row and its masked value is in the listed
        /// set, which is IsInwardSupplyVoucher's set without 1792 and 2048. A query failure copies
        /// the error into strError; an exception is only logged.
        /// </summary>
        public bool Is_GSTR2InwardSupplyVoucher(int VoucherType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                string Sqlstr = string.Empty;

                Sqlstr = "select case when count(*) > 0 then 1 else 0 end iCount from cGST_Sections_" + GetiYearID.iYearID.ToString() +
                    " where (iVoucherType & 0xff00) in (2560,1280,768,6400,2304,7936,8192) and iVoucherType=" + VoucherType.ToString();
                DataSet dsInward = objBLreg.GetData(Sqlstr, ref strErr, 0);
                if (dsInward != null)
                {
                    if (dsInward.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(dsInward.Tables[0].Rows[0][0]) > 0 ? true : false;
                }
                else
                {
                    strError = strErr;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " Is_GSTR2InwardSupplyVoucher : " + ex.Message.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// True when the type has a current-year section row with bValidateGSTIN = 1, whatever its
        /// mask.
        /// </summary>
        public bool Is_ValidateGSTINfromvoucher(int VoucherType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                string Sqlstr = string.Empty;

                Sqlstr = "select case when count(*) > 0 then 1 else 0 end iCount from cGST_Sections_" + GetiYearID.iYearID.ToString() +
                    " where bValidateGSTIN=1 and iVoucherType=" + VoucherType.ToString();
                DataSet dsInward = objBLreg.GetData(Sqlstr, ref strErr, 0);
                if (dsInward != null)
                {
                    if (dsInward.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(dsInward.Tables[0].Rows[0][0]) > 0 ? true : false;
                }
                else
                {
                    strError = strErr;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " Is_ValidateGSTINfromvoucher : " + ex.Message.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// Lists the distinct voucher types, with their names, that have section rows and match
        /// IsInwardSupplyVoucher's mask values. The year comes from FConvert.GetYearId for the
        /// given company rather than from GetiYearID. It returns an empty list when nothing
        /// matches, and null on query failure (with strError set) or on an exception.
        /// </summary>
        public List<IdNamePair> GetVouchersforAccountShippingDetails(int iCompId, ref string strError)
        {
            try
            {
                int iYear = FConvert.GetYearId(iCompId);
                string strErr = string.Empty;
                string sTable=string.Empty;

                string Sqlstr = "select DISTINCT s.iVoucherType,v.sName from cGST_Sections_" + iYear.ToString() +
                    " s JOIN cCore_Vouchers_" + iYear.ToString() + " v on v.iVoucherType = s.iVoucherType"+
                    " where (s.iVoucherType&0xff00) in (2560,1280,768,6400,2304,7936,8192,1792,2048)";
                DataSet dsInward = objBLreg.GetData(Sqlstr, ref sTable, iCompId);
                if (dsInward != null)
                {
                    List<IdNamePair> lstVouchers = new List<IdNamePair>();
                    if (dsInward.Tables[0].Rows.Count > 0)
                    {
                        lstVouchers = DsToList(dsInward);
                    }
                    return lstVouchers;
                }
                else
                {
                    strError = sTable;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " GetVouchersforAccountShippingDetails : " + ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// True when the voucher type has any current-year section row, whatever its mask or flags.
        /// </summary>
        public bool IsVoucherMapped(int VoucherType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                string Sqlstr = string.Empty;

                Sqlstr = "select case when count(*) > 0 then 1 else 0 end iCount from cGST_Sections_" + GetiYearID.iYearID.ToString() +
                    " where iVoucherType=" + VoucherType.ToString();

                DataSet dsOutward = objBLreg.GetData(Sqlstr, ref strErr, 0);
                if (dsOutward != null)
                {
                    if (dsOutward.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(dsOutward.Tables[0].Rows[0][0]) > 0 ? true : false;
                }
                else
                {
                    strError = strErr;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " IsVoucherMapped : " + ex.Message.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// Requires both iNatureOfDocument = 1 and a masked value from the outward list. 1792 and
        /// 2048 are also in the inward list, so such a type can pass both this check and
        /// IsInwardSupplyVoucher.
        /// </summary>
        public bool IsOutwardSupplyVoucher(int VoucherType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                string Sqlstr = string.Empty;

                Sqlstr = "select case when count(*) > 0 then 1 else 0 end iCount from cGST_Sections_" + GetiYearID.iYearID.ToString() +
                    " where iNatureOfDocument=1 and (iVoucherType&0xff00) in (3328,6144,6912,5632,1792,7424,2048) and iVoucherType = " + VoucherType.ToString();

                DataSet dsOutward = objBLreg.GetData(Sqlstr, ref strErr, 0);
                if (dsOutward != null)
                {
                    if (dsOutward.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(dsOutward.Tables[0].Rows[0][0]) > 0 ? true : false;
                }
                else
                {
                    strError = strErr;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " IsOutwardSupplyVoucher : " + ex.Message.ToString());
                return false;
            }
            return false;
        }
        /// <summary>
        /// Same count pattern with the inward mask list. A null DataSet sets strError, while an
        /// exception is only logged and gives false.
        /// </summary>
        public bool IsInwardSupplyVoucher(int VoucherType, ref string strError)
        {
            try
            {
                string strErr = string.Empty;
                string Sqlstr = string.Empty;

                Sqlstr = "select case when count(*) > 0 then 1 else 0 end iCount from cGST_Sections_" + GetiYearID.iYearID.ToString() +
                    " where (iVoucherType&0xff00) in (2560,1280,768,6400,2304,7936,8192,1792,2048) and iVoucherType=" + VoucherType.ToString();

                DataSet dsInward = objBLreg.GetData(Sqlstr, ref strErr, 0);
                if (dsInward != null)
                {
                    if (dsInward.Tables[0].Rows.Count > 0)
                        return Convert.ToInt32(dsInward.Tables[0].Rows[0][0]) > 0 ? true : false;
                }
                else
                {
                    strError = strErr;
                    return false;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " IsOutwardSupplyVoucher : " + ex.Message.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns a CDID value as a string. Under ASP.NET with islyte it reads the company's iCdId
        /// through the license link for the session's CompanyId; under ASP.NET without islyte it
        /// returns "0". Outside ASP.NET it reads the CDID object stored in the desktop
        /// Application's Properties and returns "1" when none is stored. Missing rows and failures
        /// give "".
        /// </summary>
        public string GETFocus_CDID(bool islyte = false)
        {
            try
            {
                CDID objcd = new CDID();

                // HttpRuntime.AppDomainId is null when ASP.NET does not host the AppDomain, and
                // that selects the desktop branch.
                if (HttpRuntime.AppDomainId != null)   // Web Application
                {
                    if (islyte)
                    {
                        // A missing CompanyId converts to 0, since Convert.ToInt32 of null is 0.
                        // The query then finds no row and the method returns "".
                        int iCompId = Convert.ToInt32(HttpContext.Current.Session["CompanyId"]);
                        string Sqlstr = "select cl.iCdId from Focus8Erp.dbo.mLMM_CompanyDetails cd join Focus8Erp.dbo.mLMM_CompanyLicenseLink cl"+
                            " on cd.iCompanyKey=cl.iCompanyKey where iCompanyId=" + iCompId.ToString();

                        DataSet dsCDId = objBLreg.GetData(Sqlstr, ref sError, 0);

                        if (dsCDId != null)
                        {
                            if (dsCDId.Tables[0].Rows.Count > 0)
                                return Convert.ToString(dsCDId.Tables[0].Rows[0][0]);
                        }
                        else
                        {
                            return "";
                        }
                    }

                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    // Application.Current is null when no WPF Application exists, and a stored
                    // value of another type fails the cast. Either exception makes the method
                    // return "".
                    objcd = (CDID)Application.Current.Properties["CDID"];
                    if (objcd == null)
                    {
                        return "1";
                    }
                    return objcd.CDIDValue;
                }
                return "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " GETCDID : " + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// Returns the sTelNo of the session's company from the company details table. It returns
        /// "" when there is no row, no web context or the query fails.
        /// </summary>
        public string GETMobileNo()
        {
            try
            {
                int iCompId = Convert.ToInt32(HttpContext.Current.Session["CompanyId"]);
                string Sqlstr = "select sTelNo from Focus8Erp.dbo.mLMM_CompanyDetails where iCompanyId=" + iCompId.ToString();
                DataSet dsMobileNo = objBLreg.GetData(Sqlstr, ref sError, 0);

                if (dsMobileNo != null)
                {
                    if (dsMobileNo.Tables[0].Rows.Count > 0)
                        return Convert.ToString(dsMobileNo.Tables[0].Rows[0][0]);
                }
                else
                {
                    return "";
                }

                return "";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " GETCDID : " + ex.Message.ToString());
                return "";
            }
        }
        /// <summary>
        /// Returns true whenever the CDID rights chain can be read, and uses an empty default CDID
        /// when none is stored. It returns false only when reading throws, for example with no
        /// Application.Current, or with a stored CDID whose ModulesRights or FARights is null.
        /// </summary>
        public bool GST_enable()
        {

            try
            {
                CDID objcd = (CDID)Application.Current.Properties["CDID"];
                if (objcd == null)
                {
                    objcd = new CDID();
                    objcd.ModulesRights = new CDIDRights();
                    objcd.ModulesRights.FARights = new _FARights();
                }

                CDIDRights varModulesRights = objcd.ModulesRights;
                _FARights FARights = varModulesRights.FARights;
                bool breg = FARights.VAT;

                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " GST_enable : " + ex.Message.ToString());
                return false;
            }
        }
    }
}
