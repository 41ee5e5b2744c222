/*
 * Answers yes/no and lookup questions for the GST screens by building SQL text against
 * year-suffixed tables and running it through BL_Registry.GetData, then reading the first row of
 * the first table. The year suffix comes either from FConvert.GetYearId for a company or from the
 * static GetiYearID.iYearID. Most methods catch exceptions, log them to Focus8GSTBL.log and fall
 * back to a default (false, 0, empty or null), so a missing row and a failed query often look the
 * same to the caller. Several methods pass the instance fields error or sError by ref, so that
 * text is overwritten by later calls on the same object. Beyond the lookups it builds the GSTR-2B
 * month or quarter list, asks the transaction layer for the next voucher number, and grants folder
 * rights through icacls or the .NET ACL API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.BL;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using DradeVel.DataStructs;
using System.Web;
using FControls;
using Focus.Transactions.DataStructs;
using System.IO.Compression;
using System.IO;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Runs the queries of most methods here; BindGSTR2BMonth makes its own BL_Registry
        /// instead.
        /// </summary>
        BL_Registry objBLreg = new BL_Registry();
        /// <summary>
        /// Used by GetNewVoucherNo to turn today's dd/MM/yyyy text back into the voucher date.
        /// </summary>
        BL_DateTime objDateTime = new BL_DateTime();
        BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// Instance-wide error text that the master-table lookups pass by ref to GetMasterTableName
        /// and GetData; it is not cleared between calls, so it can still hold text from an earlier
        /// call.
        /// </summary>
        String error = "";
        /// <summary>
        /// Same role as error for the preference and flag queries; methods that declare a local
        /// sError shadow this field, while GetCountries writes here explicitly through this.sError.
        /// </summary>
        string sError = "";
        public int bISDWeb = 0;
        public bool bISDEnable = false;

        #region Enable flags
        //Enable Flags
        public static Boolean bCrDrbodyFlds = false; //true means fields are in tCore_Data table //false means in tCore_BodyDetails
        /// <summary>
        /// These flags are static: a change is seen by every BL_General in the process, not only by
        /// the instance that made it.
        /// </summary>
        public static Boolean bCrDrNewPopup = true;//true is new version; false means old version;
        public static Boolean bAuthCheck = true;
        public static Boolean bSandBox = false;
        
        #endregion

        
        /// <summary>
        /// True only when the voucher type has a row in the current year's cGST_Sections table with
        /// bEWaybill = 1 and also exists in that year's cCore_Vouchers. The year comes from the
        /// static GetiYearID.iYearID, not from a company id, and the query runs with company 0.
        /// </summary>
        public bool IsEWayBillEnabled(int iVoucherType,ref string strError)
        {
            bool IsEnabled = false;
            try
            {
                // The WHERE clause already keeps only bEWaybill = 1, so any returned row makes the
                // result true and no row leaves it false.
                string sQry = "SELECT s.bEWaybill FROM cGST_Sections_" + GetiYearID.iYearID.ToString() +" s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " vt ON vt.iVoucherType=s.iVoucherType WHERE s.iVoucherType = "+iVoucherType.ToString()+" AND s.bEWaybill = 1";
                // GetData's error text goes straight into the caller's strError; an exception
                // overwrites it with its own message.
                DataSet ds = objBLreg.GetData(sQry, ref strError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        IsEnabled = Convert.ToBoolean(ds.Tables[0].Rows[0]["bEWaybill"]);
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsEWayBillEnabled : " + ex.Message + Environment.NewLine);
                strError = ex.Message;
            }
            return IsEnabled;
        }
        /// <summary>
        /// True when the voucher type has a section row in the year's cGST_EInvoiceSections table
        /// (joined to cCore_Vouchers) and cGST_EInvoice holds at least one row. Example: a section
        /// row exists but cGST_EInvoice is empty, so EInvoiceEnabled is 0 on that row and the
        /// result stays false.
        /// </summary>
        public bool IsEInvoiceEnabled(int iVoucherType, ref string strError)
        {
            bool IsEnabled = false;
            try
            {
                string sQry = "select (select COUNT(iEInvoiceId) from cGST_EInvoice) EInvoiceEnabled,iEInvoiceSId from cGST_EInvoiceSections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " vt ON vt.iVoucherType=s.iVoucherType WHERE s.iVoucherType = " + iVoucherType.ToString();
                // GetData's error goes to the shared sError field, so strError is filled only when
                // an exception is caught.
                DataSet ds = objBLreg.GetData(sQry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["EInvoiceEnabled"]) > 0)
                        {
                            IsEnabled = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsEInvoiceEnabled : " + ex.Message + Environment.NewLine);
                strError = ex.Message;
            }
            return IsEnabled;
        }
        /// <summary>
        /// Reads the EWaybillNo column from one voucher's header-data table, whose name joins the
        /// voucher type and the company's year: type 5 in year 3 gives tCore_HeaderData5_3. The row
        /// is found by iHeaderId; an empty string comes back when the row is missing, when the
        /// query fails (strError set and logged) or after an exception.
        /// </summary>
        public string GetEWaybillNoData(int iCompanyId, int iVType, string sVoucherNo,int iHeaderId, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);
                string sHeaderQry = "select EWaybillNo from tCore_HeaderData"+iVType.ToString()+"_" + iYearId.ToString() + " WHERE iHeaderId="+iHeaderId.ToString();
                DataSet dsHeader = objBLreg.GetData(sHeaderQry, ref sError, 0);
                if (dsHeader != null)
                {
                    if (dsHeader.Tables[0].Rows.Count > 0)
                    {
                        // ToString on a database NULL yields an empty string, so a header without
                        // a number also returns empty.
                        return dsHeader.Tables[0].Rows[0]["EWaybillNo"].ToString();
                    }
                }
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetExtraFieldData : " + sError);
                    strError = sError;
                }
                return "";
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetExtraFieldData : " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads the bItemtypeHSNcode preference for a year: with iCompId 0 (the default) it uses
        /// the static GetiYearID.iYearID, otherwise the year derived from the company. False when
        /// no preference row exists or the query throws.
        /// </summary>
        public Boolean IsItemtypeHSNcodeEnabled(int  iCompId = 0)
        {
            Boolean IsHSNMandatory = false;
            try
            {
                int iYearId = 0;
                if (iCompId > 0)
                {
                    iYearId = FConvert.GetYearId(iCompId);
                }
                else
                    iYearId = GetiYearID.iYearID;
                string sSql = "select bItemtypeHSNcode from cGST_Preferences where iYearId = " + iYearId.ToString();
                DataSet ds = objBLreg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        IsHSNMandatory = Convert.ToBoolean(ds.Tables[0].Rows[0]["bItemtypeHSNcode"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsItemtypeHSNcodeEnabled : " + ex.Message);
            }
            return IsHSNMandatory;
        }
        /// <summary>
        /// This method will return bool based on input sMonth param (MMYYYY). 
        /// if sMonth is later than April, 2021 then returns true else false.
        /// </summary>
        /// <param name="sMonth"></param>
        /// <returns></returns>
        public Boolean IsHSNSummaryJsonPostMarch(string sMonth)
        {
            Boolean IsPostMarch = false;
            try
            {
                // A five-character value such as 42021 is padded to 042021, so the first two
                // characters are always the month.
                if (!string.IsNullOrWhiteSpace(sMonth))
                {
                    if (sMonth.Length < 6)
                    {
                        sMonth = "0" + sMonth;
                    }
                }
                // A null or empty sMonth throws here; the exception is caught and logged, and the
                // result stays false.
                string sMonthPart = sMonth.Substring(0, 2);
                string sYearPart = sMonth.Substring(2);
                int iMonth = 0, iYear = 0;
                // A year that fails to parse stays 0 and gives false; a month that fails to parse
                // stays 0, which changes the result only for 2021.
                if (int.TryParse(sMonthPart, out iMonth))
                {
                }
                if (int.TryParse(sYearPart, out iYear))
                {
                }
                // Worked cases: 012022 is true by the year alone, 052021 is true through month 5
                // of 2021, and 042021 and 122020 are false.
                if (iYear > 2021)
                {
                    IsPostMarch = true;
                }
                else if (iMonth > 4 && iYear >= 2021)
                {
                    IsPostMarch = true;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsHSNSummaryJsonPostMarch : " + ex.Message);
            }
            return IsPostMarch;

        }
        /// <summary>
        /// Builds the GSTR-2B dropdown list, led by a blank entry with ID -1 on every path except
        /// an exception, which returns an empty list. With bmonth true it lists month names with
        /// years; otherwise it lists quarter labels such as Apr-Jun 2023. Every real entry carries
        /// ID 0, so callers must go by Name.
        /// </summary>
        public List<IdNamePair> BindGSTR2BMonth(int iCompId, bool bmonth)
        {
            try
            {
                BLPreferences objBLPref = new BLPreferences();
                string strMsgErr = string.Empty;
                BL_Registry objReg = new BL_Registry();
                List<IdNamePair> listMonth = new List<IdNamePair>();
                listMonth.Add(new IdNamePair { ID = -1, Name = "" });
                string sMonthVal = string.Empty;
                string sYear = string.Empty;
                bool bIs2021 = false;
                bool bIsfin = false;
                int iYearId = FConvert.GetYearId(iCompId);
                int StrtYr = 2021;
                int Monthid = 8;
                GSTPreferences objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref strMsgErr);
                if (objGSTPref != null)
                {
                    // The first four characters of the accounting year set the start: 2021 keeps
                    // the default start of August 2021, and any other year starts at April of that
                    // year.
                    sYear = objGSTPref.sAccountingYear;
                    sYear = sYear.Substring(0, 4);
                    if (sYear != "2021")
                    {
                        StrtYr = Convert.ToInt32(sYear);
                        Monthid = 4;
                    }
                }
                int iNextYearId = iYearId + 1;
                // Returns 1 when the next year has exactly one preference row; otherwise bIs2021
                // becomes true and the month walk has no financial-year stop.
                string sNextYear = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iNextYearId.ToString();
                DataSet dsNextYear = objReg.GetData(sNextYear, ref strMsgErr, iCompId);
                if (dsNextYear != null)
                {
                    if (dsNextYear.Tables[0].Rows.Count > 0)
                        bIs2021 = Convert.ToInt32(dsNextYear.Tables[0].Rows[0][0]) > 0 ? false : true;
                    if (bIs2021 == true)
                    {
                        // With no next year set up and a start year before 2021, the start moves
                        // forward to July 2021.
                        if (StrtYr < 2021)
                        {
                            StrtYr = 2021;
                            Monthid = 7;
                        }
                    }

                }
                if (bmonth == true)
                {
                    // Walks month by month from the start and stops once the current month has
                    // been added. Example: a start of April 2022 with a next year set up lists
                    // April 2022 through March 2023, then breaks on reaching April again after the
                    // year wrap.
                    while (DateTimeFormatInfo.CurrentInfo.GetMonthName(DateTime.Now.Month) + " " + DateTime.Now.Year.ToString() != sMonthVal)
                    {
                        // bIsfin turns true at the first January, so this stop fires at the
                        // following April only when a next year exists, ending the list at March.
                        if (bIs2021 == false && (bIsfin == true && Monthid == 4)) // 3 Finyears
                        {
                            break;
                        }
                        // Month names come from the current culture, the same source the loop
                        // condition uses, so both sides of the comparison share one spelling.
                        sMonthVal = DateTimeFormatInfo.CurrentInfo.GetMonthName(Monthid) + ' ' + StrtYr.ToString();
                        listMonth.Add(new IdNamePair { ID = 0, Name = sMonthVal });
                        // Stops after adding the current month, or any month at or after the
                        // current month in the current or a later year.
                        if (DateTime.Now.Year <= Convert.ToInt32(StrtYr))
                        {
                            if (DateTime.Now.Month <= Monthid) break;
                        }

                        Monthid = Monthid + 1;
                        if (Monthid == 13)
                        {
                            Monthid = 1;
                            StrtYr = StrtYr + 1;
                            // From here on, the walk has passed a December.
                            bIsfin = true;
                        }
                    }
                }
                else
                {

                    int month = DateTime.Now.Month;
                    int year = DateTime.Now.Year; // ex:2023;
                    // sYear is the four-character start year read above; when no preferences were
                    // found it is empty, Convert.ToInt32 throws, and the catch returns an empty
                    // list.
                    int Tyear = Convert.ToInt32(sYear);

                    // Example: start year 2022 and today August 2023: the loop adds Apr-Jun 2022
                    // through Jan-Mar 2023, then the month checks add Apr-Jun 2023 and Jul-Sep
                    // 2023.
                    if (year > Tyear)
                    {
                        while (Tyear < year)
                        {
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Apr-Jun" + ' ' + Tyear.ToString() }); //Q1
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Jul-Sep" + ' ' + Tyear.ToString() });
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Oct-Dec" + ' ' + Tyear.ToString() });
                            // month is always at least 1, so each past year gets its Jan-Mar
                            // quarter, labelled with the following year.
                            if (month >= 1)
                                listMonth.Add(new IdNamePair { ID = 0, Name = "Jan-Mar" + ' ' + (Tyear + 1).ToString() });
                            Tyear = Tyear + 1;
                        }
                        if (month >= 4)
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Apr-Jun" + ' ' + year.ToString() }); //Q1
                        if (month >= 7)
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Jul-Sep" + ' ' + year.ToString() });
                        if (month >= 10)
                        {
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Oct-Dec" + ' ' + year.ToString() });
                        }
                    }
                    else
                    {
                        // Same year as the start: only quarters whose first month has arrived are
                        // added, and Jan-Mar, labelled with Tyear, is reached only inside the
                        // month >= 10 branch.
                        if (month >= 4)
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Apr-Jun" + ' ' + Tyear.ToString() });
                        if (month >= 7)
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Jul-Sep" + ' ' + Tyear.ToString() });
                        if (month >= 10)
                        {
                            listMonth.Add(new IdNamePair { ID = 0, Name = "Oct-Dec" + ' ' + Tyear.ToString() });
                            if (month >= 1)
                                listMonth.Add(new IdNamePair { ID = 0, Name = "Jan-Mar" + ' ' + Tyear.ToString() });
                        }
                    }

                }
                return listMonth;

            }
            catch (Exception ex)
            {

                // Logged to NorvaRaBL.log, unlike the rest of this part; the empty list carries no
                // blank lead entry.
                List<IdNamePair> lstMonths = new List<IdNamePair>();
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : BindGSTR2BMonth: " + ex.Message);
                return lstMonths;
            }
        }
        /// <summary>
        /// Finds a master's iMasterId in the table that GetMasterTableName gives for iTag, first by
        /// sCode and then by sName. Single quotes are doubled, so a value containing an apostrophe
        /// still forms valid SQL. Returns the id as text on a match and string.Empty when neither
        /// matches. Returns null, with strErr set and the error logged, when a query yields no data
        /// set or an exception is thrown.
        /// </summary>
        public string GetMasterIdByTagAndTagFieldName(int iCompId,int iTag,string sTagFieldName,ref string strErr)
        {
            try
            {
                // The error text of both lookups lands in the shared error field before it is
                // copied to strErr.
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                string sMasterIdQry = "select " + sMasterTableName + ".iMasterId from " + sMasterTableName + " where sCode ='" + (sTagFieldName ?? "").Replace("'", "''") + "'";
                DataSet dsMasterId = objBLreg.GetData(sMasterIdQry, ref error, iCompId);
                if (dsMasterId != null)
                {
                    if (dsMasterId.Tables[0].Rows.Count > 0)
                    {
                        return Convert.ToString(dsMasterId.Tables[0].Rows[0]["iMasterId"]);
                    }
                    else
                    {
                        // Second try by sName, run only when the code lookup returned no rows.
                        sMasterIdQry = "select " + sMasterTableName + ".iMasterId from " + sMasterTableName + " where sName ='" + (sTagFieldName ?? "").Replace("'", "''") + "'";
                        dsMasterId = objBLreg.GetData(sMasterIdQry, ref error, iCompId);
                        if (dsMasterId != null)
                        {
                            if (dsMasterId.Tables[0].Rows.Count > 0)
                            {
                                return Convert.ToString(dsMasterId.Tables[0].Rows[0]["iMasterId"]);
                            }
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByTagAndTagFieldName : GetData - " + error);
                            strErr = error;
                            return null;
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByTagAndTagFieldName : GetData - " + error);
                    strErr = error;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByTagAndTagFieldName : " + ex.Message);
                strErr = ex.Message;
                return null;
            }
            // Reached when the name lookup also returned a data set without rows.
            return string.Empty;
        }
        /// <summary>
        /// Lists active masters of the tag's table (iStatus neither 1 nor 5) as ID/Name pairs,
        /// optionally limited to those whose iAccountType is in sAccountType. Returns an empty list
        /// for no rows or no data set, and null after an exception.
        /// </summary>
        public List<IdNamePair> GetMasterIdNameByLinkId(int iCompId,string sAccountType, int iTag)
        {
            List<IdNamePair> list = new List<IdNamePair>();
            try
            {
                string sMasterTableName = GetMasterTableName(iCompId, iTag, ref error);
                string sMasterIdQry = string.Empty;
                if (!string.IsNullOrWhiteSpace(sAccountType))
                {
                    // sAccountType goes into IN (...) unchanged, so it must already be a
                    // comma-separated list of numbers such as 1,2; the aliases ID and Name match
                    // the IdNamePair members.
                    sMasterIdQry = "select " + sMasterTableName + ".iMasterId ID," + sMasterTableName + ".sName Name from " + sMasterTableName + " where (iStatus <> 1 and iStatus <> 5) and iAccountType in (" + sAccountType + ")";
                }
                else
                {
                    sMasterIdQry = "select " + sMasterTableName + ".iMasterId ID," + sMasterTableName + ".sName Name from " + sMasterTableName + " where (iStatus <> 1 and iStatus <> 5)";
                }
                DataSet dsMasterId = objBLreg.GetData(sMasterIdQry, ref error, iCompId);
                if (dsMasterId != null)
                {
                    if (dsMasterId.Tables[0].Rows.Count > 0)
                    {
                        list = this.ConvertToList<IdNamePair>(dsMasterId);                        
                    }                   
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByTagAndTagFieldName : GetData - " + error);
                    return list;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByTagAndTagFieldName : " + ex.Message);
                return null;
            }
            return list;
        }
        /// <summary>
        /// Returns bHidden for a master field and sets bMandatory from the same row. Every failure
        /// path (no row, no data set, exception) returns true, treating the field as hidden, and
        /// only a found row touches bMandatory.
        /// </summary>
        public bool GetMasterFieldHidden(int iFieldId, ref bool bMandatory, ref string strErr)
        {
            try
            {
                string sHiddenQry = "select bHidden,bMandatory from cCore_MasterFields where iFieldId =" + iFieldId.ToString();
                DataSet dsHidden = objBLreg.GetData(sHiddenQry, ref error, 0);
                if (dsHidden != null)
                {
                    if (dsHidden.Tables[0].Rows.Count > 0)
                    {
                        bMandatory = Convert.ToBoolean(dsHidden.Tables[0].Rows[0]["bMandatory"]);
                        return Convert.ToBoolean(dsHidden.Tables[0].Rows[0]["bHidden"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterFieldHidden : GetData - " + error);
                    strErr = error;
                    return true;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterFieldHidden : " + ex.Message);
                strErr = ex.Message;
                return true;
            }
            return true;
        }
        /// <summary>
        /// Asks the transaction layer for the voucher type's next number, dated today; the date
        /// goes through dd/MM/yyyy text and objDateTime.StringToDate. An empty answer becomes "1".
        /// No exception is caught here, so failures reach the caller.
        /// </summary>
        public string GetNewVoucherNo(int iCompId,int m_iVoucherType)
        {
            SeriesValues objSeriesValues = new SeriesValues();
            string sVoucherNo = "";
            Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
            DateTime dtime = DateTime.Now;
            objSeriesValues.VoucherDate = objDateTime.StringToDate(dtime.ToString("dd/MM/yyyy"));
            sVoucherNo = objTrans.GetNewVoucherNo(m_iVoucherType, objSeriesValues, iCompId, 1);
            if (sVoucherNo == "")
                sVoucherNo = "1";
            return sVoucherNo;
        }
        /// <summary>
        /// Master definition name for a master type id, queried with company 0; empty when no row
        /// matches, when the query fails or after an exception.
        /// </summary>
        public string GetMasterNameById(int iMasterTypeId)
        {
            string sMasterName = "";
            try
            {
                string sQry = "select sMasterName from  cCore_MasterDef where iMasterTypeId= " + iMasterTypeId.ToString();
                DataSet ds = objBLreg.GetData(sQry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sMasterName = Convert.ToString(ds.Tables[0].Rows[0]["sMasterName"]);
                    }

                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterNameById : GetData " + sError);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterNameById : " + ex.Message);
            }

            return sMasterName;
        }
        /// <summary>
        /// True when bit 0x80000 of the year's iModulesImplemented is set; for example, 0x80001
        /// yields SubLedgerFlag 1. Query errors stay in a local sError, so strError is set only by
        /// an exception, and every other path returns false.
        /// </summary>
        public bool IsSubLedgerEnabledOnWeb(int iCompanyId,ref string strError)
        {
            try
            {
                string sError = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);
                string sHeaderQry = "SELECT CASE WHEN (iModulesImplemented&0x80000 > 0) THEN 1 ELSE 0 END as SubLedgerFlag FROM tCore_Company_Details WHERE iYearId = " + iYearId.ToString();
                DataSet ds = objBLreg.GetData(sHeaderQry, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["SubLedgerFlag"]) == 1)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsSubLedgerEnabledOnWeb : " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// bSubLedger preference of the company's year; false when there is no row or an exception
        /// occurs.
        /// </summary>
        public bool IsSubLedgerEnabledOnGST(int iCompanyId)
        {
            bool IsSubLedgerEnabled = false;
            try
            {
                int iYearId = FConvert.GetYearId(iCompanyId);
                string sSql = "select bSubLedger from cGST_Preferences where iYearId = " + iYearId.ToString();
                DataSet ds = objBLreg.GetData(sSql, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        IsSubLedgerEnabled = Convert.ToBoolean(ds.Tables[0].Rows[0]["bSubLedger"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsSubLedgerEnabledOnGST : " + ex.Message);
            }
            return IsSubLedgerEnabled;
        }
        /// <summary>
        /// bReportTransCurrency preference of the company's year; false when there is no row or an
        /// exception occurs.
        /// </summary>
        public bool IsReportTransCurrencyEnabled(int iCompanyId)
        {
            bool IsRptTransCurrency = false;
            try
            {
                int iYearId = FConvert.GetYearId(iCompanyId);
                string sSql = "select bReportTransCurrency from cGST_Preferences where iYearId = " + iYearId.ToString();
                DataSet ds = objBLreg.GetData(sSql, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        IsRptTransCurrency = Convert.ToBoolean(ds.Tables[0].Rows[0]["bReportTransCurrency"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsReportTransCurrencyEnabled : " + ex.Message);
            }
            return IsRptTransCurrency;
        }
        /// <summary>
        /// True when the year's cCore_VoucherMasters has a row pairing the voucher type with the
        /// master type; the CASE turns any positive voucher type into 1, so the existence of the
        /// matching row is what decides.
        /// </summary>
        public bool IsMasterEnabledOnVoucher(int iCompanyId,int iVoucherType, int iMasterType)
        {
            bool IsMasterEnabledOnVoucher = false;
            try
            {
                int iYearId = FConvert.GetYearId(iCompanyId);
                string sSql = "select CASE WHEN (iVoucherType > 0) THEN 1 ELSE 0 END as bMaster from cCore_VoucherMasters_" + iYearId.ToString() +" where iVoucherType = " + iVoucherType.ToString()+ " and iMasterType = "+ iMasterType.ToString();
                DataSet ds = objBLreg.GetData(sSql, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        IsMasterEnabledOnVoucher = Convert.ToBoolean(ds.Tables[0].Rows[0]["bMaster"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] IsMasterEnabledOnVoucher : " + ex.Message);
            }
            return IsMasterEnabledOnVoucher;
        }
        /// <summary>
        /// Reads the preference value at category 4, field 10 of the company's year as a currency
        /// id. The query runs with company 0, although the table's year comes from iCompId. Returns
        /// 0 when there is no row, no data set or an exception.
        /// </summary>
        public int GetDefaultCurrency(int iCompId)
        {
            try
            {
                string strErr = string.Empty;
                int iCurrencyId = 0;
                int iYearId = FConvert.GetYearId(iCompId);
                DataSet ds = objBLreg.GetData("select iValue from cCore_PreferenceVal_" + iYearId.ToString() + " where iCategory = 4 and iFieldId = 10", ref strErr, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iCurrencyId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return iCurrencyId;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetDefaultCurrency : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// True only when the voucher type has both a positive iCurrencyPos and a positive
        /// bInputExchangeRate; a missing row, a failed query or an exception gives false.
        /// </summary>
        public bool CheckEnableCurrency(int iCompId, int iVoucherType)
        {
            try
            {
                string strErr = string.Empty;
                int iYearId = FConvert.GetYearId(iCompId);
                string sSql = "select iCurrencyPos,bInputExchangeRate from cCore_Vouchers_" + iYearId.ToString() + " where iVoucherType = " + iVoucherType.ToString();
                DataSet ds = objBLreg.GetData(sSql, ref strErr, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            if (Convert.ToInt32(ds.Tables[0].Rows[0]["iCurrencyPos"]) > 0 && Convert.ToInt32(ds.Tables[0].Rows[0]["bInputExchangeRate"]) > 0)
                            {
                                return true;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] CheckEnableCurrency : " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Currency id of the first tCore_Data row found for the header; 0 when there are none or
        /// the query fails.
        /// </summary>
        public int GetCurrencyId(int iCompId, int iHeaderId)
        {
            try
            {
                string strErr = string.Empty;
                int iCurrencyId = 0;
                int iYearId = FConvert.GetYearId(iCompId);
                string sSql = "select top 1 iCurrencyId from tCore_Data_" + iYearId.ToString()+ " where iHeaderId = " + iHeaderId.ToString();
                DataSet ds = objBLreg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iCurrencyId = Convert.ToInt32(ds.Tables[0].Rows[0]["iCurrencyId"]);
                    }
                }
                else
                {
                    return 0;
                }
                return iCurrencyId;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetCurrencyId : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Counts the body rows (tCore_Data iBodyId) of every header of the voucher type that meets
        /// sSEDate, in the company's year. sSEDate is inserted as the first WHERE predicate, so it
        /// must be a complete SQL condition on these year-suffixed tables.
        /// </summary>
        public int GetDataRecordCount(int iCompId,int iVoucherType, string sSEDate)
        {
            try
            {               
                string strErr = string.Empty;
                int iCount = 0;
                int iYearId = FConvert.GetYearId(iCompId);
                StringBuilder sbuilder = new StringBuilder();
                sbuilder.AppendFormat("select COUNT(tCore_Data_{0}.iBodyId) iCount",iYearId);
                sbuilder.AppendFormat(" FROM tCore_Header_{0}",iYearId);
                sbuilder.AppendFormat(" JOIN tCore_Data_{0} On tCore_Data_{0}.iHeaderId = tCore_Header_{0}.iHeaderId",iYearId);
                // With year 3 and type 5 the query ends as: where <sSEDate> and
                // tCore_Header_3.iVoucherType = 5.
                sbuilder.AppendFormat(" where {0} and tCore_Header_{1}.iVoucherType = {2}",sSEDate, iYearId, iVoucherType);
                string SqlQry = sbuilder.ToString();
                DataSet ds = objBLreg.GetData(SqlQry, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iCount = Convert.ToInt32(ds.Tables[0].Rows[0]["iCount"]);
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
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetDataRecordCount : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Runs icacls on strFolder and waits for it to exit; the path is quoted so spaces survive.
        /// The exit code is not read, and only an exception from starting the process is logged.
        /// </summary>
        public void GrantPermission(string strFolder)
        {
            try
            {
                // The following command is used for granting permission for 
                // IIS_USRS group with the following permissions.
                // (AD) - For creating a folder (the Desktop folder) inside that folder, and nothing more.

                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "icacls.exe";
                p.StartInfo.Arguments = "\"" + strFolder + "\" /grant IIS_IUSRS:(AD)";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.Start();
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GrantPermission : " + strFolder +" - "+ ex.Message);
            }
        }
        /// <summary>
        /// Adds an Allow rule for CreateDirectories on the folder itself (no inheritance) for the
        /// built-in Users group and writes it, then reads the ACL again and adds the same right for
        /// Everyone (WorldSid). Returns true in every case, including after a logged exception.
        /// </summary>
        public Boolean GrantAccess(string fullPath)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.CreateDirectories,
                    InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
                DirectoryInfo dsInfo = new DirectoryInfo(fullPath);
                // Re-read after the first SetAccessControl, so the second write keeps the Users
                // rule.
                DirectorySecurity dsSecurity = dInfo.GetAccessControl();
                dsSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.CreateDirectories,
                    InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow));
                dsInfo.SetAccessControl(dsSecurity);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GrantAccess : " + fullPath +" - "+ ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Reads preference fields 0 and 1 of category 0, each holding a master type id. Returns
        /// one entry per row with that id, the master's caption from cCore_MasterView and the field
        /// id, so callers can tell the two apart. Gives an empty list when the query fails and null
        /// after an exception.
        /// </summary>
        public List<AcctInventoryTags> GetAcctInventoryTags(int iCompId, ref string strError)
        {
            List<AcctInventoryTags> listAcctInventoryTags = new List<AcctInventoryTags>();
            AcctInventoryTags objAcctInventoryTags = new AcctInventoryTags();
            try
            {
                string sError = string.Empty;
                int iYearId = FConvert.GetYearId(iCompId);
                string sHeaderQry = "select Pref.iValue,cCore_MasterView.sCaption sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + iYearId.ToString() +" Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId IN (0,1)";
                DataSet ds = objBLreg.GetData(sHeaderQry, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            DataRow dr = ds.Tables[0].Rows[i];
                            objAcctInventoryTags = new AcctInventoryTags();
                            objAcctInventoryTags.iValue = Convert.ToInt32(dr["iValue"]);
                            objAcctInventoryTags.sMasterName = Convert.ToString(dr["sMasterName"]);
                            objAcctInventoryTags.iFieldId = Convert.ToInt32(dr["iFieldId"]);
                            listAcctInventoryTags.Add(objAcctInventoryTags);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetAcctInventoryTags : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return listAcctInventoryTags;
        }
        /// <summary>
        /// Lists the top-level (iTreeId = 0), active masters of tablename with their GSTIN column.
        /// The result's error carries Err05 when there are no rows and Err04 when GetData gave no
        /// data set or no table. An exception sets only Description, leaving Code as new Error()
        /// made it.
        /// </summary>
        public MultiEntityDataList GetReturnsMultiEntityList(int iCompId, string tablename)
        {
            string sError = string.Empty;
            MultiEntityDataList objMultiEntityDataList = new MultiEntityDataList();
            DataSet ds = new DataSet();
            Error objErr = new Error();
            try
            {
                // tablename is used as given, so it must name a table or view with iMasterId,
                // sName, sCode, GSTIN, iStatus and iTreeId columns.
                string sSqlQry = "select iMasterId,sName,sCode,GSTIN from " + tablename + " where (iStatus <> 1 and iStatus <> 5) and iTreeId = 0";
                ds = objBLreg.GetData(sSqlQry, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            objMultiEntityDataList.MultiEntityData = this.ConvertToList<MultiEntityData>(ds);
                        }
                        else
                        {
                            objErr.Code = "Err05";
                            objErr.Description = "No records found.";
                            objMultiEntityDataList.error = objErr;
                            return objMultiEntityDataList;
                        }
                    }
                    else
                    {
                        objErr.Code = "Err04";
                        objErr.Description = "Database error.";
                        objMultiEntityDataList.error = objErr;
                        return objMultiEntityDataList;
                    }
                }
                else
                {
                    objErr.Code = "Err04";
                    objErr.Description = "Database error.";
                    objMultiEntityDataList.error = objErr;
                    return objMultiEntityDataList;
                }
            }
            catch (Exception ex)
            {
                objErr.Description = ex.Message;
                objMultiEntityDataList.error = objErr;
                return objMultiEntityDataList;
            }
            return objMultiEntityDataList;
        }
        /// <summary>
        /// Active, non-group countries from vmCore_Country as ID/Name pairs. GetData's error goes
        /// to the instance field this.sError, not the local sError. Gives an empty list on failure
        /// or after an exception.
        /// </summary>
        public List<IdNamePair> GetCountries(int iCompId)
        {
            string sError = string.Empty;
            List<IdNamePair> list = new List<IdNamePair>();
            try
            {
                string sSqlQry = "select iMasterId,sName from vmCore_Country where (iStatus <> 1 and iStatus <> 5) and bGroup=0";
                DataSet ds = objBLreg.GetData(sSqlQry, ref this.sError, iCompId);
                if (ds != null && ds.Tables.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        IdNamePair objId = new IdNamePair();
                        objId.ID = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
                        objId.Name = ds.Tables[0].Rows[i]["sName"].ToString();
                        list.Add(objId);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetCountries : " + ex.Message);
            }
            return list;
        }
        /// <summary>
        /// Year id as the remainder of the company id by 36: 40 gives 4 and 0 gives 0. The byte
        /// cast is unchecked in the default context, so a negative id such as -1 gives 255.
        /// </summary>
        public static byte GetYearId(int iCompId)
        {
            return (iCompId != 0) ? (byte)(iCompId % 36) : (byte)0;
        }
    }
}
