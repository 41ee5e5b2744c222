/*
 * Looks up how GST return sections are mapped to voucher types for the current year, and validates
 * invoice numbers quoted on credit and debit notes. Most methods build a SQL string against
 * year-suffixed tables named with GetiYearID.iYearID or FConvert.GetYearId, run it through
 * objBLreg.GetData for the given company, and map the rows into lists or flags. A null DataSet
 * from GetData is treated as a failed query. VoucherInvoiceNoExistorNot is the main flow: it
 * parses the invoice text, finds the voucher type, searches the current year and then the previous
 * year, and calls GetSectionDetailsColumns before GetBillwiseAdjVoucherData. Failures are mostly
 * logged and turned into null, zero or an error string rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {
        /// <summary>
        /// Doubles each single quote so that text can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. Null passes through as null, and C# concatenates a null string
        /// into the query as an empty string.
        /// </summary>
        private static string EscapeSqlText(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns 1 or 2 when the voucher type belongs to a credit-note or debit-note section and
        /// its masked type group is one of two values; otherwise it returns 0. An exception is
        /// logged and also gives 0, so the caller cannot tell a failure from a voucher that is not
        /// a return.
        /// </summary>
        public int IsSalesorPurRtns(int iCompId, int iVoucherType)
        {
            string strErrorMsg = string.Empty;
            int iSPReturnsType = 0;
            try
            {
                // Masking with 0xff00 keeps only bits 8 to 15. A voucher type whose masked value
                // is 1792 maps to 1, and one at 6400 maps to 2. The where clause already limits
                // rows to those two groups, so the CASE gives a value for every returned row.
                string strJson = "select case When  v.iVoucherType&0xff00 =1792 then 1 when v.iVoucherType&0xff00 =6400 then 2 END as SPReturnsType " +
                    " from cGST_Sections_" + GetiYearID.iYearID + " s  join cCore_Vouchers_" + GetiYearID.iYearID + " v on s.iVoucherType = v.iVoucherType " +
                    "where (sSectionName = 'CN-Sales' or sSectionName = 'CN-Purchase' or sSectionName = 'DN-Purchase' or sSectionName = 'DN-Sales') and v.iVoucherType&0xff00 in (1792,6400) and s.iVoucherType = " + iVoucherType.ToString() + "";
                DataSet ds = objBLreg.GetData(strJson, ref strErrorMsg, iCompId);
                if (ds != null)
                {
                    // Only the first row is read. The CASE depends on the voucher type alone, so a
                    // type mapped to several note sections gives the same value on every row.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iSPReturnsType = Convert.ToInt32(ds.Tables[0].Rows[0]["SPReturnsType"]);
                    }
                }
                return iSPReturnsType;

            }
            catch (Exception ex)
            {
                // This method writes to a different log file from the other methods in this class.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [ClsTriggers] IsSalesorPurRtns : " + ex.Message);
                return iSPReturnsType;
            }
        }

        /// <summary>
        /// Loads the B2B, B2C, EXP and IMP section rows mapped to one voucher type, leaving out
        /// nature-of-document 2. It returns an empty list when nothing matches. It returns null
        /// with strError set when the query fails, and null without touching strError on an
        /// exception.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforPostReturnValues(int iCompId, int iVoucherType, ref string strError)
        {
            string strJson = "";
            string strMsg = "";
            List<VoucherMapping> lstVSections = new List<VoucherMapping>();
            try
            {
                VoucherMapping objVM = new VoucherMapping();
                strJson = "select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab " +
                    " from cGST_Sections_" + GetiYearID.iYearID + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID + " v ON v.iVoucherType= s.iVoucherType " +
                    "where s.sSectionName IN ('B2B', 'B2C', 'EXP', 'IMP') and(iNatureOfDocument <> 2) and s.iVoucherType =" + iVoucherType + " ";
                // strMsg receives the query error text, which is copied to strError only in the
                // null-DataSet branch.
                DataSet ds = objBLreg.GetData(strJson, ref strMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objVM = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objVM.iSId = Convert.ToInt32(dr["iSId"]);
                        objVM.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objVM.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objVM.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // A DBNull or empty nature value is read as 0, so Convert.ToInt32 does not
                        // throw.
                        objVM.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        // The two flags have no DBNull guard. A NULL in either column throws, and
                        // the catch returns null for the whole list.
                        objVM.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objVM.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        lstVSections.Add(objVM);
                    }
                }
                else
                {
                    strError = strMsg;
                    return null;
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetSectionsDataforPostReturnValues : " + ex.Message);
                return null;
            }
            return lstVSections;
        }

        /// <summary>
        /// Returns every section-detail row for one voucher type and one business type name such as
        /// 'B2B', joined to its section header. Sections with nature-of-document 2 are left out.
        /// </summary>
        public List<GSTFieldsMapping> GetVoucherMappingDatabyRnVtBt(int iCompId, int iVType, string sBType, ref string strError) //to fetch sections from db
        {
            string sJson = string.Empty;
            string sMsg = string.Empty;
            List<GSTFieldsMapping> lstGFM = new List<GSTFieldsMapping>();
            GSTFieldsMapping objGFM = new GSTFieldsMapping();
            int yearid = GetiYearID.iYearID;
            try
            {
                // SELECT * returns the columns of both tables. The join makes the two iSId columns
                // equal, so reading iSId below gives the section id either way.
                sJson = "SELECT * FROM cGST_Sections_" + yearid + " s join  cGST_Sectiondetails_" + yearid + " sd on s.iSId=sd.iSId WHERE s.iVoucherType=" + iVType + " and s.sSectionName='" + EscapeSqlText(sBType) + "' and (s.iNatureOfDocument <> 2) ";
                DataSet ds = objBLreg.GetData(sJson, ref sMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objGFM = new GSTFieldsMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objGFM.iSDId = Convert.ToInt32(dr["iSDId"]);
                        objGFM.iSId = Convert.ToInt32(dr["iSId"]);
                        objGFM.sParameterName = Convert.ToString(dr["sParameterName"]);
                        objGFM.sFocusFieldName = Convert.ToString(dr["sFocusFieldName"]);
                        objGFM.sColumn = Convert.ToString(dr["sColumn"]);
                        objGFM.sTableName = Convert.ToString(dr["sTableName"]);
                        objGFM.sTablePkey = Convert.ToString(dr["sTablePkey"]);
                        objGFM.sJoinTableName = Convert.ToString(dr["sJoinTableName"]);
                        objGFM.sJoinPKey = Convert.ToString(dr["sJoinPKey"]);
                        // Convert.ToString of DBNull is an empty string. iHBSFM therefore falls
                        // back to 0 and bCustField to false when the column is NULL, while the
                        // other integer columns have no such fallback.
                        objGFM.iHBSFM = Convert.ToString(dr["iHBSFM"]) == "" ? 0 : Convert.ToInt32(dr["iHBSFM"]);
                        objGFM.bCustField = Convert.ToString(dr["bCustField"]) == "" ? false : Convert.ToBoolean(dr["bCustField"]);

                        lstGFM.Add(objGFM);
                    }

                }
                else
                {
                    // A failed query returns null with the GetData message. An exception below
                    // also returns null, but with ex.Message in strError.
                    strError = sMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetVoucherMappingDatabyRnVtBt : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return lstGFM;
        }

        /// <summary>
        /// Tells whether the voucher type is mapped to the named section by returning the matching
        /// iVoucherType values. An empty list means there is no mapping, and every entry equals
        /// iVType.
        /// </summary>
        public List<int> GetVoucherMapping(int iCompId, int iVType, string sBType, ref string strError) // to fetch voucher type values
        {
            string sJSON = string.Empty;
            int iVoucherType = 0;
            string strmessage = string.Empty;
            List<int> iResult = new List<int>();
            try
            {

                // sBType goes through EscapeSqlText because it is text; iVType is an int and is
                // concatenated directly.
                sJSON = "select iVoucherType from cGST_Sections_" + GetiYearID.iYearID + " where sSectionName='" + EscapeSqlText(sBType) + "' and iVoucherType=" + iVType + " ";

                DataSet ds = objBLreg.GetData(sJSON, ref strmessage, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        iResult.Add(iVoucherType);
                    }

                }
                else
                {
                    // On a failed query the GetData message goes only to the log.
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetVoucherMapping : GetData - " + strmessage + "");

                    // strError is cleared rather than filled, so callers must test the result for
                    // null instead of reading a message.
                    strError = string.Empty;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetVoucherMapping : " + ex.Message);
                strError = ex.Message;
                iResult = null;
                return null;
            }
            return iResult;
        }

        /// <summary>
        /// Returns 1 when the account with master id iCode has iAccountType 5, 6 or 7, and 0
        /// otherwise. Query failures and exceptions are logged and also give 0, so callers cannot
        /// tell them from a non-matching account.
        /// </summary>
        public int IsCustomerVendor(int iCompId, int iCode)
        {
            int iFlag = 0;
            string strerrormsg = "";
            try
            {
                string strSql = "select iAccountType from vmCore_Account where iMasterId=" + iCode + " and iAccountType in(5,6,7)";
                DataSet ds = objBLreg.GetData(strSql, ref strerrormsg, iCompId);
                if (ds != null)
                {
                    // Any matching row is enough; the account type value itself is not read.
                    if (ds.Tables[0].Rows.Count > 0)
                        return iFlag = 1;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneral] IsCustomerVendor : " + strerrormsg + "");
                    return 0;
                }
                return iFlag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneral] IsCustomerVendor : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Ignores the list passed in and returns a new list of four entries. Ids 0 to 3 are paired
        /// with B2B, B2C, EXP and IMP, the same names the section queries in this class filter on.
        /// </summary>
        public List<IdNamePair> BusinessType(List<IdNamePair> lstBtypes)
        {
            try
            {
                lstBtypes = new List<IdNamePair>();
                lstBtypes.Add(new IdNamePair() { ID = 0, Name = "B2B" });
                lstBtypes.Add(new IdNamePair() { ID = 1, Name = "B2C" });
                lstBtypes.Add(new IdNamePair() { ID = 2, Name = "EXP" });
                lstBtypes.Add(new IdNamePair() { ID = 3, Name = "IMP" });
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8controllerModel.log", DateTime.Now.ToString()
                    + " GeneralClass BindBusinessTypes: " + ex.Message);
            }
            return lstBtypes;
        }

        /// <summary>
        /// Validates the invoice number quoted on a credit or debit note and returns its tax-rate
        /// details. sInvoiceNo is expected as 'Abbr:VoucherNo'. When the invoice-number validation
        /// preference is on, a bare number is also accepted and iVouType is used as the voucher
        /// type. Messages for the UI go out through sReturnErrMsg. The returned list is empty on a
        /// rejection, and null only when an exception occurs.
        /// </summary>
        public List<ClsNotesTaxRates> VoucherInvoiceNoExistorNot(string sInvoiceNo, int iCompId, int iVouType, ref string sReturnErrMsg)
        { //Send Error Msg to the UI level
            List<ClsNotesTaxRates> lstVoucherDetails = new List<ClsNotesTaxRates>();
            string strJson = string.Empty;
            int iYearID = GetiYearID.iYearID;
            string sReturnErrMsg1 = string.Empty;
            string strmessage = "";
            string sAbbr = string.Empty;
            string sInvNo = "";
            int iVType = 0;
            // The preferences decide the accepted input format, and bReportTransCurrency is passed
            // on to the bill-wise data fetch further down.
            GSTPreferences dtGSTPreferences = objBLPreferences.GetPreferencesDetails(iCompId, iYearID, ref strmessage);
            try
            {
                List<CLsCreditNotesBT> lstVouchersB = new List<CLsCreditNotesBT>();
                lstVouchersB = GetVouchersmappingCNDNNotes(iCompId, iVouType, ref strmessage);
                /* Add Base Year Invoices also For Credit,Debit In Post returns */
                if (sInvoiceNo.Contains(":") || dtGSTPreferences.bInvNoValidate)
                {
                    // Validation on: any abbreviation before the colon is dropped and the caller's
                    // voucher type is used. sReturnErrMsg is set to the literal 'Empty' here, and
                    // later paths overwrite it only when they fail.
                    if (dtGSTPreferences.bInvNoValidate)
                    {
                        if (sInvoiceNo.Contains(":"))
                        {
                            sInvNo = sInvoiceNo.Substring(sInvoiceNo.IndexOf(":") + 1);
                            iVType = iVouType;
                            sReturnErrMsg = "Empty";
                        }
                        else
                        {
                            sInvNo = sInvoiceNo;
                            iVType = iVouType;
                        }
                    }
                    else
                    {
                        // Validation off: the prefix names the voucher. For example, 'SI:0042'
                        // gives sAbbr 'SI' and sInvNo '0042', and GetVoucherTypebyAbbr turns 'SI'
                        // into its iVoucherType, or 0 if the abbreviation is unknown.
                        sAbbr = sInvoiceNo.Substring(0, sInvoiceNo.IndexOf(":"));
                        sInvNo = sInvoiceNo.Substring(sInvoiceNo.IndexOf(":") + 1);
                        iVType = GetVoucherTypebyAbbr(sAbbr, iCompId);
                    }
                    // Looks for an authorised (iAuthStatus 1), unsuspended invoice in the current
                    // year. Its voucher type must be in one of the listed masked type groups and
                    // be mapped with nature-of-document 1 to one of the listed sections.
                    strJson = "select h.sVoucherNo from cGST_Sections_" + iYearID +
                                   " s join tCore_Header_" + iYearID +
                                   " h on s.iVoucherType=h.iVoucherType Inner Join tCore_Data_" +
                                   iYearID + " d on h.iHeaderId = d.iHeaderId where h.iVoucherType&0xff00 in" +
                                   " (2560,1280,768,2304,8192,7936,3328,5632,7424,6144,6912) and s.iNatureOfDocument=1" +
                                   " and s.sSectionName in ('B2B','B2C','IMP','EXP','Reverse Charge (UR Dealer)') " +
                                   " and h.sVoucherNo='" + EscapeSqlText(sInvNo) + "' and h.iVoucherType=" + iVType +
                                   " and h.bSuspended = 0 and d.iAuthStatus = 1 ";
                    DataSet ds = objBLreg.GetData(strJson, ref strmessage, iCompId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            string strSQL = string.Empty;
                            string dsInvNo = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                            // The tax-rate column list must be built before the bill-wise data is
                            // fetched. A voucher type with no mapped sections stops here with the
                            // message from GetSectionDetailsColumns.
                            int iHasSections = GetSectionDetailsColumns(iCompId, iVType, ref strSQL, ref strmessage);
                            if (iHasSections == 0)
                            {
                                sReturnErrMsg = strmessage;
                                return lstVoucherDetails;
                            }
                            lstVoucherDetails = GetBillwiseAdjVoucherData(iYearID, iCompId, iVType, dsInvNo, strSQL, dtGSTPreferences.bReportTransCurrency, ref strmessage); // if inv number exist in table 
                            // strmessage is shared by every call in this method, so any text it
                            // holds at this point is passed up. The list is returned either way.
                            if (strmessage != "")
                            {
                                sReturnErrMsg = strmessage;
                                return lstVoucherDetails;
                            }
                            return lstVoucherDetails;
                        }
                        // The check on iYearID keeps the table suffix from becoming -1. For year
                        // 5, the same lookup runs against the _4 tables, and 4 is also the year
                        // passed to GetBillwiseAdjVoucherData.
                        if (iYearID > 0)
                        {
                            strJson = "select h.sVoucherNo from cGST_Sections_" + (iYearID - 1) +
                            " s join tCore_Header_" + (iYearID - 1) +
                            " h on s.iVoucherType=h.iVoucherType Inner Join tCore_Data_" +
                            (iYearID - 1) + " d on h.iHeaderId = d.iHeaderId where h.iVoucherType&0xff00 in" +
                            " (2560,1280,768,2304,8192,7936,3328,5632,7424,6144,6912) and s.iNatureOfDocument=1" +
                            " and s.sSectionName in ('B2B','B2C','IMP','EXP','Reverse Charge (UR Dealer)') " +
                            " and h.sVoucherNo='" + EscapeSqlText(sInvNo) + "' and h.iVoucherType=" + iVType +
                            " and h.bSuspended = 0 and d.iAuthStatus = 1 ";
                            ds = objBLreg.GetData(strJson, ref strmessage, iCompId);
                            if (ds != null)
                            {
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    string strSQL = string.Empty;
                                    string dsInvNo = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                                    int iHasSections = GetSectionDetailsColumns(iCompId, iVType, ref strSQL, ref strmessage);
                                    if (iHasSections == 0)
                                    {
                                        sReturnErrMsg = strmessage;
                                        return lstVoucherDetails;
                                    }
                                    lstVoucherDetails = GetBillwiseAdjVoucherData((iYearID - 1), iCompId, iVType, dsInvNo, strSQL, dtGSTPreferences.bReportTransCurrency, ref strmessage); // if inv number exist in table 
                                    if (strmessage != "")
                                    {
                                        sReturnErrMsg = strmessage;
                                        return lstVoucherDetails;
                                    }
                                    return lstVoucherDetails;
                                }
                            }
                        }

                        // Reached when no mapped invoice is found in either year. The number is
                        // looked up again by abbreviation without the section filter, so that
                        // invoices dated before a fixed cut-off can still be accepted.
                        List<ClsNotesTaxRates> localList = new List<ClsNotesTaxRates>();
                        ClsNotesTaxRates objMyNotes = new ClsNotesTaxRates();
                        int iInvDate = 0;
                        // iDefaultDate is the cut-off in the integer date form produced by
                        // objBLDate.DateToInt, so it compares directly with h.iDate.
                        int iDefaultDate = objBLDate.DateToInt(new DateTime(2017, 7, 1));
                        // sAbbr is set only in the validation-off branch above. With validation
                        // on, the query therefore matches on an empty abbreviation.
                        strJson = "select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue from cCore_Vouchers_" + iYearID +
                        " c  join tCore_Header_" + iYearID + " h on h.iVoucherType = c.iVoucherType join tCore_Data_" + iYearID +
                        " d on d.iHeaderId = h.iHeaderId where c.sAbbr = '" + EscapeSqlText(sAbbr) + "' and h.sVoucherNo = '" + EscapeSqlText(sInvNo) +
                        "' and h.bSuspended=0 and d.iAuthStatus=1";
                        ds = objBLreg.GetData(strJson, ref strmessage, iCompId);
                        // With validation on, the result of this lookup is not examined. The
                        // method falls through and returns the still-empty list, with
                        // sReturnErrMsg left as it was.
                        if (dtGSTPreferences.bInvNoValidate)
                        {
                        }
                        else
                        {
                            if (ds != null)
                            {
                                // If nothing is found in the current year, the same query is
                                // retried in the previous year. If that retry fails outright, the
                                // invoice is reported as not existing.
                                if (!(ds.Tables[0].Rows.Count > 0)) // if inv number is not exists then base year also camae 
                                {
                                    if (iYearID > 0)
                                    {
                                        strJson = "select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue from cCore_Vouchers_" + (iYearID - 1) +
                                         " c  join tCore_Header_" + (iYearID - 1) + " h on h.iVoucherType = c.iVoucherType join tCore_Data_" + (iYearID - 1) +
                                         " d on d.iHeaderId = h.iHeaderId where c.sAbbr = '" + EscapeSqlText(sAbbr) + "' and h.sVoucherNo = '" + EscapeSqlText(sInvNo) +
                                         "' and h.bSuspended=0 and d.iAuthStatus=1";
                                        ds = objBLreg.GetData(strJson, ref strmessage, iCompId);
                                        if (ds == null)
                                        {
                                            sReturnErrMsg = "Invoice No ' " + sInvNo + " ' is not exist."; return lstVoucherDetails;
                                        }
                                    }
                                }
                                // ds now holds whichever year's result was fetched last, and its
                                // first row decides the outcome.
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    iInvDate = Convert.ToInt32(ds.Tables[0].Rows[0]["iDate"]);
                                    // On this path only invoices dated before the cut-off are
                                    // accepted. They come back as a single entry with the voucher
                                    // number, date, absolute amount, state code 0 and book number.
                                    // A later-dated invoice not found through the mapped-section
                                    // queries above is refused as not allowed.
                                    if (iInvDate < iDefaultDate)
                                    {
                                        objMyNotes = new ClsNotesTaxRates();
                                        objMyNotes.sInvioceNo = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                                        objMyNotes.iInvDate = iInvDate;
                                        objMyNotes.dInvoiceValue = Convert.ToDecimal(ds.Tables[0].Rows[0]["InvoiceValue"]);
                                        objMyNotes.iStateCode = 0;
                                        objMyNotes.iBook = Convert.ToInt32(ds.Tables[0].Rows[0]["iBookNo"]);
                                        localList.Add(objMyNotes);
                                        lstVoucherDetails = localList;
                                    }
                                    else
                                    {
                                        sReturnErrMsg = "Invoice No ' " + sInvNo + " ' is not allowed."; return lstVoucherDetails;
                                    }
                                }
                                else
                                {
                                    sReturnErrMsg = "Invoice No ' " + sInvNo + " ' is not exist."; return lstVoucherDetails;
                                }
                            }
                            else
                            {
                                sReturnErrMsg = "Invoice No ' " + sInvNo + " ' is not exist."; return lstVoucherDetails;
                            }
                        }
                    }
                }
                else
                {
                    // A number without a colon is rejected when the validation preference is off,
                    // because the abbreviation is needed to find the voucher type.
                    sReturnErrMsg = "Invoice Number you have to enter is not correct format. Please enter like 'Abbrevation:VoucherNo'."; return lstVoucherDetails;
                }
            }
            catch (Exception)
            {
                // Any exception gives null, with no message and no log entry.
                return null;
            }
            return lstVoucherDetails;
        }

        /// <summary>
        /// Lists the credit-note and debit-note section names mapped to one voucher type. It
        /// returns an empty list when the type is not mapped to a note section, and null on a query
        /// failure or exception.
        /// </summary>
        public List<CLsCreditNotesBT> GetVouchersmappingCNDNNotes(int iCompId, int iVType, ref string strError)
        {
            int iyearID = GetiYearID.iYearID;
            string strJson = string.Empty;
            List<CLsCreditNotesBT> lstBusinessTypes = new List<CLsCreditNotesBT>();
            CLsCreditNotesBT objBusinessTypes = new CLsCreditNotesBT();
            try
            {
                string strmessage = string.Empty;
                // iVType is an int and is concatenated without quoting. The join to cCore_Vouchers
                // keeps only voucher types that exist in that year's voucher table.
                string sSection = "select s.iVoucherType,s.sSectionName from cGST_Sections_" + iyearID + " s " +
                    " inner join cCore_Vouchers_" + iyearID + " v  on v.iVoucherType = s.iVoucherType where (sSectionName='CN-Purchase' or" +
                    " sSectionName='CN-Sales' or sSectionName='DN-Purchase' or sSectionName='DN-Sales') and v.iVoucherType=" + iVType + " ";
                DataSet ds = objBLreg.GetData(sSection, ref strmessage, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objBusinessTypes = new CLsCreditNotesBT();
                        objBusinessTypes.iVoucherType = Convert.ToInt32((ds.Tables[0].Rows[i])["iVoucherType"]);
                        objBusinessTypes.sSectionName = Convert.ToString(ds.Tables[0].Rows[i]["sSectionName"]);
                        lstBusinessTypes.Add(objBusinessTypes);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetVouchersmappingNotes : GetData - " + strmessage + "");

                    strError = strJson;
                    return null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [ClsTriggersW] GetVouchersmappingNotes : " + ex.Message);
                strError = ex.Message;
                lstBusinessTypes = null;
                return null;
            }
            return lstBusinessTypes;
        }

        /// <summary>
        /// Resolves an abbreviation to its voucher type, taking the year from FConvert.GetYearId
        /// rather than GetiYearID.iYearID.
        /// </summary>
        public int GetVoucherTypebyAbbr(string sAbbr, int iCompId)
        {
            string Err = "";
            int iVoucherType = 0;
            try
            {
                int iYearId = FConvert.GetYearId(iCompId);
                string strSQL = "select iVoucherType from cCore_Vouchers_" + iYearId + " where sAbbr='" + EscapeSqlText(sAbbr) + "'";
                DataSet ds = new DataSet();
                ds = objBLreg.GetData(strSQL, ref Err, iCompId);

                // The loop reads row 0 on every pass, so the result is the first match's type. No
                // match gives 0. A failed query leaves ds null, so the loop throws, and the catch
                // also gives 0.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[0][0].ToString());
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVoucherTypebyAbbr : " + ex.Message);
            }
            return iVoucherType;
        }

        /// <summary>
        /// Builds sColumnQry from the focus field and column names of the tax-rate parameters for a
        /// voucher type. Each pair is written as 'field,column', and pairs are separated by '^'.
        /// Returns 1 when the type has any section mapping; otherwise returns 0 with strError set.
        /// </summary>
        public int GetSectionDetailsColumns(int iCompId, int iVoucherType, ref string sColumnQry, ref string strError)
        {
            int iHasSections = 0;
            try
            {
                string errmsg = string.Empty;
                string strSection = string.Empty;
                int iyearid = FConvert.GetYearId(iCompId);
                // COUNT always returns one row, so this query yields exactly one value, 1 or 0.
                strSection = "select  CASE WHEN COUNT(1) > 0 THEN 1 ELSE 0 END AS  Vouchers from cGST_Sections_" + iyearid + " where iVoucherType=" + iVoucherType;
                DataSet dssecs = objBLreg.GetData(strSection, ref errmsg, iCompId);
                if (dssecs != null)
                {
                    if (dssecs.Tables[0].Rows.Count > 0)
                    {
                        iHasSections = Convert.ToInt32(dssecs.Tables[0].Rows[0][0]);
                    }
                }
                if (iHasSections == 1)
                {
                    // Detail rows for all sections of the voucher type come back together, and
                    // each row is tested by its own section name.
                    strSection = "select sSectionName,sd.* from cGST_Sections_" + iyearid + " s Join cGST_Sectiondetails_" + iyearid + " sd on s.iSId=sd.iSId where s.iVoucherType=" + iVoucherType;
                    DataSet ds = objBLreg.GetData(strSection, ref errmsg, iCompId);
                    if (ds != null)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // For an IMP section only irt and csrt are collected. For example, an
                            // irt row (F1, c1) followed by a csrt row (F2, c2) gives
                            // 'F1,c1^F2,c2', and the loop stops at the csrt row.
                            if (Convert.ToString(ds.Tables[0].Rows[i]["sSectionName"]) == "IMP") // If IMPGs then need to get another one irt,csrt
                            {
                                if (Convert.ToString(ds.Tables[0].Rows[i]["sParameterName"]) == "irt")
                                {
                                    sColumnQry = Convert.ToString(ds.Tables[0].Rows[i]["sFocusFieldName"]) ?? "";
                                    sColumnQry += "," + Convert.ToString(ds.Tables[0].Rows[i]["sColumn"]);
                                }
                                if (Convert.ToString(ds.Tables[0].Rows[i]["sParameterName"]) == "csrt")
                                {
                                    sColumnQry += "^" + Convert.ToString(ds.Tables[0].Rows[i]["sFocusFieldName"]);
                                    sColumnQry += "," + Convert.ToString(ds.Tables[0].Rows[i]["sColumn"]);
                                    break;
                                }
                            }
                            else
                            {
                                // For other sections, crt starts the string and srt, irt and csrt
                                // are appended in row order, up to and including the first csrt
                                // row. crt assigns rather than appends, so anything collected
                                // before a crt row is discarded.
                                if (Convert.ToString(ds.Tables[0].Rows[i]["sParameterName"]) == "crt")
                                {
                                    sColumnQry = Convert.ToString(ds.Tables[0].Rows[i]["sFocusFieldName"]) ?? "";
                                    sColumnQry += "," + Convert.ToString(ds.Tables[0].Rows[i]["sColumn"]);
                                }
                                if (Convert.ToString(ds.Tables[0].Rows[i]["sParameterName"]) == "srt")
                                {
                                    sColumnQry += "^" + Convert.ToString(ds.Tables[0].Rows[i]["sFocusFieldName"]);
                                    sColumnQry += "," + Convert.ToString(ds.Tables[0].Rows[i]["sColumn"]);
                                }
                                if (Convert.ToString(ds.Tables[0].Rows[i]["sParameterName"]) == "irt")
                                {
                                    sColumnQry += "^" + Convert.ToString(ds.Tables[0].Rows[i]["sFocusFieldName"]);
                                    sColumnQry += "," + Convert.ToString(ds.Tables[0].Rows[i]["sColumn"]);
                                }
                                if (Convert.ToString(ds.Tables[0].Rows[i]["sParameterName"]) == "csrt")
                                {
                                    sColumnQry += "^" + Convert.ToString(ds.Tables[0].Rows[i]["sFocusFieldName"]);
                                    sColumnQry += "," + Convert.ToString(ds.Tables[0].Rows[i]["sColumn"]);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The detail query failed, so its message is returned with 0, as for an
                        // unmapped voucher.
                        strError = errmsg; return 0;
                    }
                }
                else
                {
                    // No section is mapped to this voucher type. The message names the numeric
                    // type so that it can be traced.
                    strError = "Against voucher ( i.e. " + iVoucherType + ") is does not mapped in preferences level"; return 0;
                }
                // If no matching parameter rows were found, 1 is still returned and sColumnQry
                // keeps whatever the caller passed in.
                return iHasSections;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported through strError, and they return 0 just as
                // an unmapped voucher does.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [BLGeneral] GetSectionDetailsColumns : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }
    }
}
