/*
 * Supplies helpers for a data import/export screen: a text-to-code lookup for enumerated master
 * and tax fields, a mapping check, voucher deletion, save/load of an import settings record, and
 * price book column headers. Except for the lookup, which works in memory, and the voucher
 * deletion, which calls the transactions web API, each method builds a SQL string and runs it
 * through the shared objBLReg for the given company id. The methods share no state beyond these
 * helper objects and need no calling order. Failures come back through ref message strings,
 * StatusDetails errors, or fallback values such as false, -1, null or an empty settings object
 * rather than as thrown exceptions.
 */
using System;
using Common = Focus.Common;
using System.Net;
using System.Data;
using System.Collections.Generic;
using IxlaBex.GST.BL;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Linq;
using Newtonsoft.Json;
using Excel = ClosedXML.Excel;
using ClosedXML.Excel;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.Common.DataStructs;
using TelsaRix.Schema;
using FControls;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        #region Class level variable
        /// <summary>
        /// Gives ConvertToObject, which GetImportSettings uses to map a result DataSet onto an
        /// ImportSettings instance.
        /// </summary>
        BL_General objBLGen = new BL_General();
        /// <summary>
        /// Runs every SQL statement in this part, both GetData for reads and GetExecute for writes,
        /// against the database of the company id passed with each call.
        /// </summary>
        BL_Registry objBLReg = new BL_Registry();
        BL_DateTime objBLDate = new BL_DateTime();
        BLPreferences objBLPref = new BLPreferences();
        string strError = string.Empty;
        #endregion

        #region Master Default field value Method
        /// <summary>
        /// Converts the display text of an enumerated field into its numeric code, or returns -1
        /// and fills AllValuesString with the accepted captions so the caller can report them. Each
        /// branch below fills one list; a field name not listed here leaves the list empty, so
        /// every value fails and AllValuesString becomes an empty string.
        /// </summary>
        public int GetMasterDefaultFieldValue(string sFieldName, string sFieldValue, ref string AllValuesString)
        {
            // Stays -1 unless a caption matches, so -1 means "not found" for every field,
            // including lists whose codes start at 0.
            int iFieldValue = -1;

            List<IdNamePair> lstAccountType = new List<IdNamePair>();
            // Field names are compared case-sensitively, while the values later are compared
            // case-insensitively.
            if (sFieldName == "iAccountType")
            {
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Cash" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Bank" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "Sales" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "Purchases" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "Customer" });
                lstAccountType.Add(new IdNamePair { ID = 6, Name = "Vendor" });
                lstAccountType.Add(new IdNamePair { ID = 7, Name = "Customer/Vendor" });
                lstAccountType.Add(new IdNamePair { ID = 8, Name = "Assets" });
                lstAccountType.Add(new IdNamePair { ID = 9, Name = "Liabilities" });
                lstAccountType.Add(new IdNamePair { ID = 10, Name = "Income" });
                lstAccountType.Add(new IdNamePair { ID = 11, Name = "Expenses" });
                lstAccountType.Add(new IdNamePair { ID = 12, Name = "Petty cash expenses" });
                // The caption holds two spaces before "expenses", and matching is exact apart from
                // case and outer spaces, so input with a single space does not match.
                lstAccountType.Add(new IdNamePair { ID = 13, Name = "Travel & Entertainment  expenses" });
                lstAccountType.Add(new IdNamePair { ID = 14, Name = "Selling expenses" });
                lstAccountType.Add(new IdNamePair { ID = 15, Name = "Manufacturing expenses" });
                lstAccountType.Add(new IdNamePair { ID = 16, Name = "TDS" });
                lstAccountType.Add(new IdNamePair { ID = 17, Name = "Taxes payable" });
                lstAccountType.Add(new IdNamePair { ID = 18, Name = "General & Administration" });
                lstAccountType.Add(new IdNamePair { ID = 19, Name = "Depreciation & Amortization" });
                lstAccountType.Add(new IdNamePair { ID = 20, Name = "Other expenses" });
                lstAccountType.Add(new IdNamePair { ID = 21, Name = "Control" });
                lstAccountType.Add(new IdNamePair { ID = 22, Name = "Cost" });
                lstAccountType.Add(new IdNamePair { ID = 23, Name = "Treasury  stock" });
                lstAccountType.Add(new IdNamePair { ID = 24, Name = "Short term investments" });
                lstAccountType.Add(new IdNamePair { ID = 25, Name = "Revenues not producing working capital" });
                lstAccountType.Add(new IdNamePair { ID = 26, Name = "Sinking fund payable" });
                lstAccountType.Add(new IdNamePair { ID = 27, Name = "Sales returns & discounts" });
                lstAccountType.Add(new IdNamePair { ID = 28, Name = "Property plant & Equipment" });
                lstAccountType.Add(new IdNamePair { ID = 29, Name = "Project operation expense" });
                lstAccountType.Add(new IdNamePair { ID = 30, Name = "Preferred dividends" });
                lstAccountType.Add(new IdNamePair { ID = 31, Name = "Prospect" });
                lstAccountType.Add(new IdNamePair { ID = 32, Name = "Inventory" });
                lstAccountType.Add(new IdNamePair { ID = 33, Name = "Fixed Assets" });
                lstAccountType.Add(new IdNamePair { ID = 34, Name = "Trading Account" });
                lstAccountType.Add(new IdNamePair { ID = 35, Name = "Cash/Petty Cash Account" });
                lstAccountType.Add(new IdNamePair { ID = 36, Name = "Employee" });
                lstAccountType.Add(new IdNamePair { ID = 37, Name = "Assets/Liabilities" });
                lstAccountType.Add(new IdNamePair { ID = 38, Name = "Income / Expense" });
                lstAccountType.Add(new IdNamePair { ID = 39, Name = "Trust Receipt Account" });
            }

            else if (sFieldName == "TypeofTaxpayers")
            {
                // Codes in this list start at 0, so a matched "Normal" returns 0, which differs
                // from the -1 not-found result.
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "Normal" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Compound Trader" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Casual" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "Non-Res" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "ISD" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "ECom Oper" });
                lstAccountType.Add(new IdNamePair { ID = 6, Name = "Aggregator" });
                lstAccountType.Add(new IdNamePair { ID = 7, Name = "Job-Work" });
                lstAccountType.Add(new IdNamePair { ID = 8, Name = "SEZ" });
                lstAccountType.Add(new IdNamePair { ID = 9, Name = "UIN Holder" });
                lstAccountType.Add(new IdNamePair { ID = 10, Name = "Exporter/Importer" });
                lstAccountType.Add(new IdNamePair { ID = 11, Name = "Compound MFG" });
                lstAccountType.Add(new IdNamePair { ID = 12, Name = "Compound Restaurant" });
                lstAccountType.Add(new IdNamePair { ID = 13, Name = "Unregistered" });
            }
            else if (sFieldName == "iProductType")
            {
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Service" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Raw material" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "Intermediate product" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "Finished goods" });
            }
            else if (sFieldName == "iValuationMethod")
            {
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Weighted Avg" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Monthly weighted Avg" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "FIFO" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "LIFO" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "FIFO (Consider Transaction time)" });
                lstAccountType.Add(new IdNamePair { ID = 6, Name = "Standard" });
                lstAccountType.Add(new IdNamePair { ID = 7, Name = "Batch Rate" });
            }
            else if (sFieldName == "ProductCategory")
            {
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "Normal" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Capital Goods" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Exempted" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "Non-GST" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "Reverse Charge" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "Nil" });
            }
            else if (sFieldName == "TypeofPurchase")
            {
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "For Other than Business (T1)" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "For Exempt  Supply (T2)" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "For Credit not available (T3)" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "For Taxable Supply (T4)" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "For Common Credit - Non Business" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "For Common Credit - Exempt Supply" });
                lstAccountType.Add(new IdNamePair { ID = 6, Name = "For Ineligible Credit Section 17(5)" });
            }
            else if (sFieldName == "IsIGST" || sFieldName == "InclusiveTax" || sFieldName == "OtherCharges")
            {
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "No" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Yes" });
            }
            else if (sFieldName == "ClaimRefund")
            {
                // Here "No" is 1 and "Yes" is 2, unlike the No/Yes list above where they are 0 and
                // 1.
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "NA" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "No" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Yes" });
            }
            else if (sFieldName == "ReasonForIssuingNote")
            {
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "Sales Return" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Post sale discount" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "Deficiency in service" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "Correction in invoice" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "Change in POS" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "Finalization of Provisional assessment" });
                lstAccountType.Add(new IdNamePair { ID = 6, Name = "Others" });
            }
            else if (sFieldName == "ex_tp")
            {
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "WPAY" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "WOPAY" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "SEWP" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "SEWOP" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "DE" });
            }
            else if (sFieldName == "SupplyNoteType")
            {
                lstAccountType.Add(new IdNamePair { ID = 0, Name = "" });
                lstAccountType.Add(new IdNamePair { ID = 1, Name = "Regular" });
                lstAccountType.Add(new IdNamePair { ID = 2, Name = "B2CS" });
                lstAccountType.Add(new IdNamePair { ID = 3, Name = "B2CL" });
                lstAccountType.Add(new IdNamePair { ID = 4, Name = "EXPWP" });
                lstAccountType.Add(new IdNamePair { ID = 5, Name = "EXPWOP" });
                lstAccountType.Add(new IdNamePair { ID = 6, Name = "SEWP" });
                lstAccountType.Add(new IdNamePair { ID = 7, Name = "SEWOP" });
                lstAccountType.Add(new IdNamePair { ID = 8, Name = "DE" });
                lstAccountType.Add(new IdNamePair { ID = 9, Name = "IntraState IGST" });
            }

            // Only leading and trailing spaces are trimmed from the input, and both sides are
            // lower-cased. For example, " fifo " for iValuationMethod becomes "fifo", matches
            // "FIFO" and returns 3.
            if (lstAccountType.Where(x => x.Name.ToLower() == sFieldValue.Trim().ToLower()).Count() > 0)
            {
                // SingleOrDefault works here because no list repeats a caption, so at most one
                // entry can match.
                iFieldValue = lstAccountType.Where(x => x.Name.ToLower() == sFieldValue.Trim().ToLower()).SingleOrDefault().ID;
            }
            else
            {
                // Captions are joined in list order with no space after each comma, for example
                // "NA,No,Yes" for ClaimRefund. On a match AllValuesString is left as the caller
                // passed it.
                AllValuesString = string.Join(",", lstAccountType.Select(x => x.Name).ToList());
            }
            return iFieldValue;

        }
        #endregion

        #region Check Master Mapped
        /// <summary>
        /// Reports whether mGST_ImpExpMapping holds any row whose iMasterTransId equals the given
        /// master id. A failed query (null DataSet) or any exception also yields false, so the
        /// caller cannot tell an error apart from "not mapped".
        /// </summary>
        public bool CheckMasterMapped(int iCompanyId, int iMasterId)
        {
            string sError = string.Empty;
            try
            {
                string sSql = "select iMasterTransId from mGST_ImpExpMapping where iMasterTransId = " + System.Convert.ToInt32(iMasterId).ToString() + " ";
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0) return true;
                    else return false;
                }
                else return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Delete Voucsher
        /// <summary>
        /// Deletes an existing voucher through the transactions web API so that a document with the
        /// same number can be written again. When no voucher loads, or the loaded one has a
        /// different document number, nothing is deleted and the method still returns true. The
        /// API's own failure text goes into sLogMsg.
        /// </summary>
        public bool DeleteVoucher(int iCompanyId, string fSessionId, string sVoucherName, int iVoucherType, string sDocNo, ref string sLogMsg)
        {
            try
            {
                Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
                Transaction trans = new Transaction();
                // This load only checks that the document exists; the deletion itself is done over
                // HTTP below, not through objTrans.
                trans = objTrans.LoadVoucher(iVoucherType, sDocNo, iCompanyId, 1, false);
                if (trans != null)
                {
                    if (trans.Header.DocNo == sDocNo)
                    {
                        using (WebClient w = new WebClient())
                        {
                            // The API base address comes from the web config key "Focus8APIURL",
                            // and the caller's session id is sent as the fSessionId header for
                            // authorisation.
                            string APIBaseURL = BLGeneralW.GetWebConfigValue("Focus8APIURL");
                            w.Headers.Add("Content-Type", "application/json");
                            w.Headers.Add("fSessionId", fSessionId);
                            // UploadString with method "DELETE" and an empty body sends DELETE
                            // {base}/Transactions/{voucher name}/{doc no}. Both path parts are
                            // escaped so spaces or slashes in names cannot change the route. An
                            // HTTP error status throws, and the catch below turns it into sLogMsg.
                            string responseString = w.UploadString(APIBaseURL + "/Transactions/" + Uri.EscapeDataString(sVoucherName) + "/" + Uri.EscapeDataString(sDocNo), "DELETE", "");
                            // The response JSON is read into HashData, which this method uses only
                            // for its result code and message.
                            BLPreferences.HashData _VI = JsonConvert.DeserializeObject<BLPreferences.HashData>(responseString);
                            if (_VI != null)
                            {
                                // Only result 1 counts as a successful delete; any other value is
                                // a refusal from the API.
                                if (_VI.result == 1)
                                {
                                    return true;
                                }
                                else
                                {
                                    // Billwise adjustments block the delete, and this case gets a
                                    // fixed readable message instead of the raw API code.
                                    if (_VI.message.Contains("BillwiseCannotChangeAmount"))
                                    {
                                        sLogMsg = "Document No:" + sDocNo + " can not overwrite because of AR/AP adjustments. ";
                                    }
                                    else
                                    {
                                        sLogMsg = "Document No:" + sDocNo + " can not overwrite because of " + _VI.message + ". ";
                                    }
                                    return false;
                                }
                            }
                            else return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sLogMsg = ex.Message;
                return false;
            }
            // Reached only when the voucher was not loaded or its number differed, so "nothing to
            // delete" is reported as success.
            return true;
        }
        #endregion


        #region Save/Get Import Settings
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        /// a'b becomes a''b. A null input stays null, and string concatenation turns it into an
        /// empty string, so the column stores ''.
        /// </summary>
        private static string SqlQuote(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Writes the import/export settings as a single record: it updates the first existing row,
        /// or inserts one if the table is empty. Success sets Status, and failure sets error with
        /// the database message.
        /// </summary>
        public StatusDetails SaveImportSettings(int iCompanyId, ImportSettings _SS)
        {
            string sError = string.Empty;
            StatusDetails stsDetails = new StatusDetails();
            Error objErr = new Error();
            int iRet = 0;
            try
            {
                string sSql = string.Empty;
                int iSId = 0;
                // Only the first row's iSId is read, so the settings are handled as one record
                // even if the table holds more rows.
                sSql = "select * from mGST_ImpExpSettings";
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            iSId = System.Convert.ToInt32(ds.Tables[0].Rows[0]["iSId"]);
                        }
                    }
                }

                // iSId is still 0 when the read failed (null DataSet), when there are no tables or
                // rows, or when the stored id really is 0. In all these cases a new row is
                // inserted instead of updating one.
                if (iSId == 0)
                {
                    // Numeric fields are added unquoted through ToString, and string fields are
                    // quoted and passed through SqlQuote.
                    sSql = "INSERT INTO mGST_ImpExpSettings(iGenerationType,iSchedularType,sSchedularTime,sSchedularMinutes,iImportType,sImportDelimiter,iExportType,sExportDelimiter,sDataSource,sDataBaseName,sUserName,sPassword)";
                    sSql += "VALUES(" + _SS.iGenerationType.ToString() + "," + _SS.iSchedularType.ToString() + ",'" + SqlQuote(_SS.sSchedularTime) + "','" + SqlQuote(_SS.sSchedularMinutes) + "'," + _SS.iImportType.ToString() + ",'" + SqlQuote(_SS.sImportDelimiter) + "'," + _SS.iExportType.ToString() + ",'" + SqlQuote(_SS.sExportDelimiter) + "','" + SqlQuote(_SS.sDataSource) + "','" + SqlQuote(_SS.sDataBaseName) + "','" + SqlQuote(_SS.sUserName) + "','" + SqlQuote(_SS.sPassword) + "')";
                }
                else
                {
                    sSql = "UPDATE mGST_ImpExpSettings SET iGenerationType=" + _SS.iGenerationType.ToString() + ",iSchedularType=" + _SS.iSchedularType.ToString() + ",sSchedularTime='" + SqlQuote(_SS.sSchedularTime) + "',sSchedularMinutes='" + SqlQuote(_SS.sSchedularMinutes) + "',iImportType=" + _SS.iImportType.ToString() + ",sImportDelimiter='" + SqlQuote(_SS.sImportDelimiter) + "' ,iExportType=" + _SS.iExportType.ToString() + ",sExportDelimiter='" + SqlQuote(_SS.sExportDelimiter) + "', sDataSource='" + SqlQuote(_SS.sDataSource) + "', sDataBaseName='" + SqlQuote(_SS.sDataBaseName) + "', sUserName='" + SqlQuote(_SS.sUserName) + "', sPassword='" + SqlQuote(_SS.sPassword) + "' WHERE iSId=" + iSId.ToString();
                }

                iRet = objBLReg.GetExecute(sSql, ref sError, iCompanyId);
                // GetExecute is read as an affected-row count, so a statement that changes no row
                // is reported as a failure.
                if (iRet > 0) { stsDetails.Status = "Saved successfully!!."; }
                else
                {
                    // Only this path sets a Code, "Err10". An exception fills just the
                    // Description.
                    objErr.Code = "Err10";
                    objErr.Description = "Saving failed..(" + sError + ")";
                    stsDetails.error = objErr; return stsDetails;
                }

            }
            catch (Exception ex)
            {
                objErr.Description = ex.Message;
                stsDetails.error = objErr;
                return stsDetails;
            }
            return stsDetails;
        }

        /// <summary>
        /// Loads the first settings row. When the query fails, returns no rows or throws, the
        /// caller gets a newly constructed ImportSettings holding default values instead of null.
        /// </summary>
        public ImportSettings GetImportSettings(int iCompanyId)
        {
            ImportSettings objImpSettings = new ImportSettings();
            string sError = string.Empty;
            DataSet ds = new DataSet();
            Error objErr = new Error();
            string sSql = string.Empty;

            try
            {
                sSql = "select TOP 1 * from mGST_ImpExpSettings";
                ds = objBLReg.GetData(sSql, ref sError, iCompanyId);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // ConvertToObject receives the whole DataSet and maps it onto
                            // ImportSettings. TOP 1 above makes sure there is only one row to map.
                            objImpSettings = objBLGen.ConvertToObject<ImportSettings>(ds);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return objImpSettings;
        }
        #endregion

        #region Price Book
        /// <summary>
        /// Builds the column list for a price book grid: three fixed columns followed by thirteen
        /// rate columns whose captions come from preference texts in category 16. iType 2 selects
        /// the even field ids 8..32; any other value selects the odd ids 7..31. On failure it
        /// returns null and sets the ref strError parameter, not the class field with the same
        /// name.
        /// </summary>
        public List<PriceBookHeader> GetRateMasterFields(int iCompId, int iType, ref string strError)
        {
            try
            {
                string iFieldIds = "7,9,11,13,15,17,19,21,23,25,27,29,31";
                if (iType == 2)
                {
                    iFieldIds = "8,10,12,14,16,18,20,22,24,26,28,30,32";
                }
                // The preference table is split by year, so its name is built from the company's
                // year id, for example cCore_PreferenceText_5 for year id 5.
                int iYearId = IxlaBex.GST.BL.BLGeneralW.GetYearId(iCompId);
                string sError = string.Empty;
                List<PriceBookHeader> _PR = new List<PriceBookHeader>();

                // The fixed rows have sIndex -2, -1 and 0, so after "order by sIndex" Item Name,
                // HSN/SAC Code and Rate come first. ROW_NUMBER numbers the preference rows 1..n in
                // iFieldId order, giving API names Val1..Valn. A blank caption becomes "Val n".
                // For example, if the second odd field (id 9) has an empty sValue, its row shows
                // "Val 2" with sAPIName "Val2". Missing field ids are skipped, so the numbering
                // stays contiguous.
                string sSql = "select  'Item Name' as DisplayColumn, 'ItemName' sAPIName,-2 sIndex\r\n                                Union\r\n                                select  'HSN/SAC Code' as DisplayColumn, 'HSNSACCode' sAPIName,-1 sIndex\r\n                                Union\r\n                                select  'Rate' as DisplayColumn, 'Val0' sAPIName,0 sIndex\r\n                                Union\r\n                                select case when tab1.sValue = '' then  'Val ' + CAST(tab1.sIndex AS VARCHAR) else CAST(tab1.sValue AS VARCHAR) end DisplayColumn , 'Val' + CAST(sIndex AS VARCHAR) sAPIName, sIndex from (\r\n                                SELECT sValue,ROW_NUMBER() OVER(ORDER BY iFieldId ASC) AS sIndex \r\n                                FROM cCore_PreferenceText_" + iYearId.ToString() + " where iCategory=16 and iFieldId in (" + iFieldIds + "))tab1 order by sIndex";

                // Table 0 is read without checking Tables.Count. A non-null DataSet with no tables
                // would throw here and end in the catch below.
                DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        _PR.Add(new PriceBookHeader { DisplayColumn = Convert.ToString(ds.Tables[0].Rows[i]["DisplayColumn"]), sAPIName = Convert.ToString(ds.Tables[0].Rows[i]["sAPIName"]), sIndex = Convert.ToInt32(ds.Tables[0].Rows[i]["sIndex"]), });
                    }
                }
                else
                {
                    strError = sError;
                    return null;
                }
                return _PR;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with a timestamp to Focus8GSTWBL.log under the label
                // GetSellerPriceBookHeaders, and then reported through strError as well.
                Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetSellerPriceBookHeaders : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Data holder with an invoice identifier and two totals, one decimal and one double. It is
        /// nested inside DataImportExportW, and no code in this part uses it.
        /// </summary>
        public class Test
    {
        public string Invoice { get; set; }
        public decimal Total { get; set; }
        public double TotalInvValue { get; set; }
    }
}

/// <summary>
/// Data holder for one field mapping row. It pairs a field's name, caption, id, data type and link
/// master id with an Excel column caption, plus iHBSFM, iDefault and bMandatory as integers.
/// </summary>
public class ImpExpMappingDetails
{
    public int iId { get; set; }
    public string sFFieldName { get; set; }
    public string sFFieldCaption { get; set; }
    public int iFFieldId { get; set; }
    public int iFDatatype { get; set; }
    public int iFLinkMasterId { get; set; }
    public string sExcelFieldCaption { get; set; }
    public int iHBSFM { get; set; }
    public int iDefault { get; set; }
    /// <summary>
    /// Stored as an int rather than a bool, so code that reads it must compare it with a number.
    /// </summary>
    public int bMandatory { get; set; }
}
}
