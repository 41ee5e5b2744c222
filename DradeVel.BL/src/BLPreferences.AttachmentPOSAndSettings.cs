/*
 * Holds preference-screen business logic for the shared BLPreferences class: posting an invoice
 * attachment to a voucher through a REST endpoint, switching POS menus, creating a master through
 * a REST endpoint, and reading and upserting three kinds of settings. Every database call goes
 * through the shared objBLReg helper (objBLGen for id allocation), with SQL built by concatenation
 * and text values passed through EscapeSqlText. Each Save method first calls its matching Get
 * method and uses the returned row count or id to choose between UPDATE and INSERT. Failures are
 * mostly logged and reported through ref error strings or -1/0/false results rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
using System.Net;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using FControls;
using Newtonsoft.Json;
using System.Web;
using System.Web.Script.Serialization;

namespace DradeVel.BL
{
    //Preferences Screen Related Fields
    public partial class BLPreferences
    {
        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal, e.g. it's
        /// becomes it''s; null turns into an empty string, so callers never concatenate null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Looks up the voucher's header id, name and line transaction ids, wraps the file name and
        /// SignedInvoice data as an attachment, and POSTs the payload to the vouchers endpoint.
        /// Returns false only when the lookup dataset is null or an exception escapes to the outer
        /// catch; HTTP errors and a non-1 API result are only logged, and the method still returns
        /// true.
        /// </summary>
        public bool Attachment(int iCompId, int iVoucherType, string sVoucherNo, string SignedInvoice, string filename, string sSessionId, string focusapiurl, ref string strError)
        {
            try
            {
                HashData objHash = new HashData();
                Hashtable Header = new Hashtable();
                Hashtable Attachment = new Hashtable();
                List<Hashtable> Lineitem = new List<Hashtable>();
                Hashtable LineHead = new Hashtable();
                string sError = string.Empty;
                string sVoucherName = string.Empty;
                // The year id is the suffix of all three per-year tables joined below, so they
                // must all come from the same year.
                int iYearId = FConvert.GetYearId(iCompId);
                // One row is returned per matching data row (d.iType=0) of the voucher, and each
                // row supplies one transaction id for the body.
                string sSql = "select v.sName,h.iHeaderId,d.iTransactionId from tCore_Header_" + iYearId.ToString() + " h join tCore_Data_" + iYearId.ToString() + " d on h.iHeaderId=d.iHeaderId join cCore_vouchers_" + iYearId.ToString() + " v on h.iVoucherType=v.iVoucherType where h.iVoucherType=" + iVoucherType.ToString() + " and h.sVoucherNo='" + EscapeSqlText(sVoucherNo) + "' and d.iType=0";
                DataSet dsData = objBLReg.GetData(sSql, ref sError, iCompId);
                if (dsData != null)
                {
                    // Assumes Tables[0] exists. With zero rows, Header stays empty, Body is an
                    // empty list and sVoucherName stays empty, so the URL ends in
                    // "/Transactions/Vouchers/".
                    for (int t = 0; t < dsData.Tables[0].Rows.Count; t++)
                    {
                        DataRow dr = dsData.Tables[0].Rows[t];
                        // A new Hashtable per row keeps each body entry a distinct object; reusing
                        // one would make every list entry the same table.
                        LineHead = new Hashtable();
                        // Header values are taken from the first row only; the t == 0 guard also
                        // stops Hashtable.Add from throwing on the duplicate "HeaderId" and "JSON"
                        // keys on later rows.
                        if (t == 0)
                        {
                            sVoucherName = Convert.ToString(dr["sName"]);
                            long iHeaderId = Convert.ToInt32(dr["iHeaderId"]);
                            Header.Add("HeaderId", iHeaderId);

                            // The attachment is nested inside the header under the key "JSON",
                            // with SignedInvoice passed through unchanged as filedata.
                            Attachment.Add("filename", filename);
                            Attachment.Add("filedata", SignedInvoice);
                            Header.Add("JSON", Attachment);
                        }
                        long iTransactionId = Convert.ToInt64(dr["iTransactionId"]);
                        LineHead.Add("TransactionId", iTransactionId);
                        Lineitem.Add(LineHead);
                    }
                }
                else
                {
                    // A null dataset means GetData failed; its error text is logged and handed
                    // back through strError.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Attachment : GetData - " + sError);
                    strError = sError;
                    return false;
                }

                // The serialized shape is { data: [ { Header: { HeaderId, JSON: { filename,
                // filedata } }, Body: [ { TransactionId }, ... ] } ] }; for a voucher with two
                // matching lines, Body has two entries.
                Hashtable MainHash = new Hashtable();
                MainHash.Add("Header", Header);
                MainHash.Add("Body", Lineitem);
                List<Hashtable> lstDataValues = new List<Hashtable>();
                lstDataValues.Add(MainHash);
                objHash.data = lstDataValues;

                String jobj = JsonConvert.SerializeObject(objHash);
                // The using block disposes the WebClient on every path, including after a caught
                // WebException.
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "application/json");
                    // The caller's session id goes in the fSessionId header so the API call runs
                    // under that session.
                    client.Headers.Add("fSessionId", sSessionId);
                    var res = "";
                    try
                    {
                        // The voucher name from the query is appended as the last path segment
                        // without URL encoding, so a name with spaces is sent as-is.
                        string postdocURL = focusapiurl + "/Transactions/Vouchers/" + sVoucherName;
                        // UploadString with no method argument sends a POST and returns the
                        // response body as text.
                        res = client.UploadString(postdocURL, jobj);
                    }
                    catch (WebException ex)
                    {
                        if (((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Attachment : Focus8API folder is not available in Inetpub as mentioned in NorvaRa web.config.");
                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Attachment : " + ex.Message);
                        }
                    }
                    // A response result of 1 counts as success and needs no action; any other
                    // value only logs the API's message.
                    var newitem = JsonConvert.DeserializeObject<HashData>(res);
                    if (newitem != null)
                    {
                        if (newitem.result == 1)
                        {

                        }
                        else
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Attachment : " + newitem.message);

                        }
                    }
                }
                // Reached whether or not the API accepted the attachment, so true means only that
                // the request was attempted.
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Attachment : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Tests one bit of iModulesImplemented and acts in one of three ways. Bit clear and enable
        /// requested: it saves settings-wizard profile 1 and runs the thin POS procedure. Bit set:
        /// it sets iAccessibility on three menu rows to NULL to enable or 2 to disable. Bit clear
        /// with enable false does nothing. Results come back only through sError.
        /// </summary>
        public void POSEnable(bool POSEnableCheck, int iCompId, int LoginId, ref string sError)
        {
            try
            {
                // Starts at -1 so that a null dataset or an empty result is not mistaken for a
                // clear bit; in that case control falls to the else branch and updates the menu
                // rows.
                int POSModuleEnabled = -1;
                // The bitwise AND yields 0 when the 1024 bit is clear and 1024 when it is set, so
                // only the value 0 takes the first branch.
                string querydata = "SELECT iModulesImplemented & 1024  FROM tCore_Company_Details";
                DataSet dsdata = objBLReg.GetData(querydata, ref sError, iCompId);
                if (dsdata != null)
                {
                    if (dsdata.Tables[0].Rows.Count > 0)
                    {
                        POSModuleEnabled = Convert.ToInt32(dsdata.Tables[0].Rows[0][0]);
                    }
                }

                if (POSModuleEnabled == 0)
                {
                    if (POSEnableCheck == true)
                    {
                        // The settings-wizard save runs before the procedure call, both with
                        // profile 1.
                        Preference obpref = new Preference();
                        obpref.SaveSettingsWizard(1, false, iCompId, LoginId);
                        querydata = "EXEC[pPos_EnableThinPosLiteVersion] @iProfileId = 1";
                        int iUpdate = objBLReg.GetExecute(querydata, ref sError, iCompId);
                    }
                }
                else
                {

                    if (POSEnableCheck == true)
                    {
                        // Setting iAccessibility to NULL on these menu ids is the enable case; the
                        // else branch writes 2 to the same ids.
                        querydata = "UPDATE mCore_Menu SET iAccessibility = NULL WHERE iMenuId IN (8000,8001,8002)";
                        int iUpdate = objBLReg.GetExecute(querydata, ref sError, iCompId);
                    }
                    else
                    {
                        querydata = "UPDATE mCore_Menu SET iAccessibility = 2 WHERE iMenuId IN (8000,8001,8002)";
                        int iUpdate = objBLReg.GetExecute(querydata, ref sError, iCompId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and copied into sError; the caller gets no other signal.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] POSEnable : " + ex.Message);
                sError = ex.Message.ToString();
            }
        }
        /// <summary>
        /// Returns the master type id for sMasterName. If no master has that name, it POSTs a
        /// master definition to /Masters/CreateMaster and re-reads the id. Returns 0 when the
        /// master is still missing afterwards, when the call was skipped, or when an exception
        /// occurs; API failure text goes to strError.
        /// </summary>
        public int MasterCreation(int iCompId, string sSessionId, string sWebServerIP, string sMasterName, ref string strError)
        {
            try
            {
                int iMasterTypeId = 0;
                string sError = string.Empty;
                // An exact name match returns the existing id at once, so creation never runs for
                // a name that already exists.
                DataSet dsmast = objBLReg.GetData("select iMasterTypeId from cCore_MasterDef where sMasterName='" + EscapeSqlText(sMasterName) + "'", ref sError, iCompId);
                if (dsmast != null)
                {
                    if (dsmast.Tables[0].Rows.Count > 0)
                    {
                        iMasterTypeId = Convert.ToInt32(dsmast.Tables[0].Rows[0]["iMasterTypeId"]);
                        return iMasterTypeId;
                    }
                    // Reached only when no row matched, so iMasterTypeId is still 0 here.
                    if (iMasterTypeId <= 0)
                    {
                        // Computes the next menu index, e.g. a maximum of 120 gives 121. An empty
                        // mcore_menu gives NULL, Convert.ToInt32(DBNull.Value) throws, and the
                        // catch returns 0.
                        dsmast = objBLReg.GetData("select max(iMenuIndex) + 1 iMenuIndex from mcore_menu", ref sError, iCompId);
                        if (dsmast != null)
                        {
                            int iMenuIndex = Convert.ToInt32(dsmast.Tables[0].Rows[0]["iMenuIndex"]);
                            List<Fields> lstfields = new List<Fields>();
                            Mastercreation objMas = new Mastercreation();
                            // MasterName is the display name with spaces removed, e.g. "Cost
                            // Centre" becomes "CostCentre", while Caption and Alias keep the
                            // original text; the other settings are fixed strings.
                            lstfields.Add(new Fields() { Caption = sMasterName, MasterName = sMasterName.Replace(" ", ""), Alias = sMasterName, SearchBy = "False", GroupMandatory = "False", iViewId = "1", GroupMenu = "mnuMasters", Module = "Core", AllowRevision = "False" });
                            objMas.data = lstfields;

                            string jobj = JsonConvert.SerializeObject(objMas);
                            string sServerSessionId = string.Empty;
                            string sWebServerUrl = string.Empty;
                            using (WebClient client = new WebClient())
                            {
                                client.Headers.Add("fsessionId", sSessionId);
                                client.Headers.Add("Content-Type", "application/json");
                                // HttpRuntime.AppDomainAppId is non-null only inside an ASP.NET
                                // application domain; outside one, no request or re-query happens
                                // and the method returns 0.
                                if (HttpRuntime.AppDomainAppId != null)
                                {
                                    // With an empty sWebServerIP no URL is built and the POST is
                                    // skipped, but the re-query below still runs.
                                    if (!string.IsNullOrEmpty(sWebServerIP))
                                    {
                                        sWebServerUrl = sWebServerIP + "/Masters/CreateMaster";
                                    }
                                    if (!string.IsNullOrEmpty(sWebServerUrl))
                                    {
                                        if (HttpRuntime.AppDomainAppId != null)
                                        {
                                            FConvert.LogFile("Focus8GSTBLW.log", DateTime.Now.ToString() + " [BLPreferences] MasterCreation : Server Url - " + sWebServerUrl);
                                        }
                                        else
                                        {
                                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] MasterCreation : Server Url - " + sWebServerUrl);
                                        }
                                        var res = client.UploadString(sWebServerUrl, jobj.ToString());
                                        JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                                        // A result of -1 means the API rejected the request; the
                                        // first status message goes to strError unless it is empty
                                        // or a bare CRLF. No exception is raised, so the re-query
                                        // still runs.
                                        ResultRootObject jsonOutput = json_serializer.Deserialize<ResultRootObject>(res);
                                        if (jsonOutput.result == -1)
                                        {
                                            if (jsonOutput.data[0].StatusMessage != "" && jsonOutput.data[0].StatusMessage != "\r\n")
                                            {
                                                strError = jsonOutput.data[0].StatusMessage;
                                            }
                                        }
                                    }

                                    // Re-reading by name picks up the id of a master the API just
                                    // created; if none exists, iMasterTypeId stays 0.
                                    DataSet dsNewMaster = objBLReg.GetData("select iMasterTypeId from cCore_MasterDef where sMasterName='" + EscapeSqlText(sMasterName) + "'", ref sError, iCompId);
                                    if (dsNewMaster != null)
                                    {
                                        if (dsNewMaster.Tables[0].Rows.Count > 0)
                                        {
                                            iMasterTypeId = Convert.ToInt32(dsNewMaster.Tables[0].Rows[0]["iMasterTypeId"]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return iMasterTypeId;
            }
            catch (Exception ex)
            {
                // Any failure, including HTTP errors thrown by UploadString, is logged, copied to
                // strError and reported as id 0.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] MasterCreation : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Upserts the single cGST_Enable_Corepreferences row for a year. It first calls
        /// GETLytePreferences for IyearID, then UPDATEs when rows exist and INSERTs otherwise.
        /// Returns GetExecute's result, 0 when the read returned null, and -1 on exception.
        /// Booleans are written as 1/0, e.g. bBatch true becomes bBatch=1.
        /// </summary>
        public int SaveLytePreferences(int iCompId, EnableLytepreferences objEnblLytePref, int IyearID)
        {
            try
            {
                EnableLytepreferences Enblelyte = new EnableLytepreferences();
                string sError = string.Empty;
                int rslt = 0;
                int icount = 0;
                // GETLytePreferences returns null only after an exception; a null dataset instead
                // leaves icount at 0 and returns a default object, which leads to the INSERT path.
                Enblelyte = GETLytePreferences(iCompId, IyearID, ref icount);
                if (Enblelyte != null)
                {
                    string sSaveQuery = string.Empty;
                    if (icount > 0)
                    {
                        // SET takes iYearId from the incoming object, while WHERE matches the year
                        // read from the stored row, so a differing YearId moves that row to the
                        // new year.
                        sSaveQuery = "Update cGST_Enable_Corepreferences set iYearId=" + objEnblLytePref.YearId.ToString() + ","
                       + "bBillwise=" + (objEnblLytePref.bBillwise == true ? 1 : 0).ToString() + ""
                       + ",bBatch=" + (objEnblLytePref.bBatch == true ? 1 : 0).ToString() + "" +
                       ",bSMS=" + (objEnblLytePref.bSMS == true ? 1 : 0).ToString() + "" + ",bEmail=" + (objEnblLytePref.bEmail == true ? 1 : 0).ToString() +
                       ",bTAG=" + (objEnblLytePref.bTAG == true ? 1 : 0).ToString() +
                       ",bMultiTAG=" + (objEnblLytePref.bMultiTAG == true ? 1 : 0).ToString() +
                        ",bEnablePOS=" + (objEnblLytePref.bEnablePOS == true ? 1 : 0).ToString() +
                        ",sTagname='" + EscapeSqlText(objEnblLytePref.sTagname) + "',bNegativestock=" + (objEnblLytePref.bNegativestock == true ? 1 : 0).ToString() +
                        ",iEmailSendType=" + objEnblLytePref.iEmailSendType.ToString() +
                        " where iYearId=" + Enblelyte.YearId.ToString() + "";
                    }
                    else
                    {
                        // The column list and the VALUES list must stay in the same order;
                        // sTagname is the only quoted text value.
                        sSaveQuery = "INSERT INTO cGST_Enable_Corepreferences(iYearId,bBillwise,bBatch,bSMS,bEmail,bTAG,bMultiTAG,bEnablePOS,sTagname,bNegativestock,iEmailSendType) VALUES(" + objEnblLytePref.YearId.ToString() + "," +
                            " " + (objEnblLytePref.bBillwise == true ? 1 : 0).ToString() + "" +
                            "," + (objEnblLytePref.bBatch == true ? 1 : 0).ToString() + "" +
                            "," + (objEnblLytePref.bSMS == true ? 1 : 0).ToString() + "" +
                            "," + (objEnblLytePref.bEmail == true ? 1 : 0).ToString() + "" +
                            "," + (objEnblLytePref.bTAG == true ? 1 : 0).ToString() + "" +
                            "," + (objEnblLytePref.bMultiTAG == true ? 1 : 0).ToString() + "" +
                            "," + (objEnblLytePref.bEnablePOS == true ? 1 : 0).ToString() + "" +
                            ",'" + EscapeSqlText(objEnblLytePref.sTagname) + "'" +
                            "," + (objEnblLytePref.bNegativestock == true ? 1 : 0).ToString() + "" +
                            "," + objEnblLytePref.iEmailSendType.ToString() + ")";
                    }
                    rslt = objBLReg.GetExecute(sSaveQuery, ref sError, iCompId);
                }
                return rslt;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveLytePreferences : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Upserts one per-year preference value (category 4, field 32) with iEmailSendType, using
        /// the same read-then-update-or-insert pattern as SaveLytePreferences. It returns
        /// GetExecute's result, 0 when the read returned null, and -1 on exception.
        /// </summary>
        public int SaveInvoiceEmailSettings(int iCompId, int iEmailSendType, int IyearID)
        {
            try
            {
                string sSql = string.Empty;
                int iResult = 0;
                int icount = 0;
                InvoiceEmailSettings InvEmail = GETInvoiceEmailSettings(iCompId, IyearID, ref icount);
                if (InvEmail != null)
                {
                    string sSaveQuery = string.Empty;
                    if (icount > 0)
                    {
                        // The table name comes from IyearID, so each accounting year has its own
                        // copy of this setting.
                        sSaveQuery = "update cCore_PreferenceVal_" + IyearID.ToString() + " set iValue=" + iEmailSendType.ToString() + " where iCategory=4 and iFieldId=32";
                    }
                    else
                    {
                        // The INSERT has no column list, so it depends on the table having exactly
                        // three columns in the order category, field, value.
                        sSaveQuery = "INSERT INTO cCore_PreferenceVal_" + IyearID.ToString() + " VALUES (4,32," + iEmailSendType.ToString() + ")";
                    }
                    iResult = objBLReg.GetExecute(sSaveQuery, ref sSql, iCompId);
                }
                return iResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveLytePreferences : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Reads the preference rows for iYearId into one object and sets iCount to the row count.
        /// With several rows, each loop pass overwrites the fields, so the last row wins. A null
        /// dataset leaves iCount unchanged and returns a default object. Any conversion error, such
        /// as DBNull in a bit column, logs and returns null with iCount 0.
        /// </summary>
        public EnableLytepreferences GETLytePreferences(int iCompId, int iYearId, ref int iCount)
        {
            string sSql = string.Empty;
            EnableLytepreferences gLytepref = new EnableLytepreferences();
            try
            {
                string sQuery = "SELECT * from cGST_Enable_Corepreferences where iYearId=" + iYearId.ToString();
                DataSet ds = objBLReg.GetData(sQuery, ref sSql, iCompId);
                if (ds != null)
                {
                    iCount = ds.Tables[0].Rows.Count;
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow oDR = ds.Tables[0].Rows[i];
                        gLytepref.YearId = Convert.ToInt32(oDR["iYearId"]);
                        gLytepref.bBillwise = Convert.ToBoolean(oDR["bBillwise"]);
                        gLytepref.bBatch = Convert.ToBoolean(oDR["bBatch"]);
                        gLytepref.bSMS = Convert.ToBoolean(oDR["bSMS"]);
                        gLytepref.bEmail = Convert.ToBoolean(oDR["bEmail"]);
                        gLytepref.bTAG = Convert.ToBoolean(oDR["bTAG"]);
                        gLytepref.bMultiTAG = Convert.ToBoolean(oDR["bMultiTAG"]);
                        gLytepref.bEnablePOS = Convert.ToBoolean(oDR["bEnablePOS"]);
                        gLytepref.sTagname = Convert.ToString(oDR["sTagname"]);
                        gLytepref.bNegativestock = Convert.ToBoolean(oDR["bNegativestock"]);
                        // Only iEmailSendType tolerates NULL, mapping it to 0; the other columns
                        // are converted directly.
                        gLytepref.iEmailSendType = Convert.ToInt32(oDR["iEmailSendType"]==DBNull.Value?0:oDR["iEmailSendType"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GETLytePreferences : " + ex.Message);
                iCount = 0;
                return null;
            }
            return gLytepref;
        }

        /// <summary>
        /// Reads the category-4, field-32 row of the year's preference table. It follows the same
        /// rules as GETLytePreferences: iCount gets the row count, the last row wins, a null
        /// dataset leaves iCount unchanged, and an exception returns null with iCount 0.
        /// </summary>
        public InvoiceEmailSettings GETInvoiceEmailSettings(int iCompId, int iYearId, ref int iCount)
        {
            string sSql = string.Empty;
            InvoiceEmailSettings gLytepref = new InvoiceEmailSettings();
            try
            {
                string sQuery = "select * from cCore_PreferenceVal_" + iYearId.ToString() + " where iCategory=4 and iFieldId=32";
                DataSet ds = objBLReg.GetData(sQuery, ref sSql, iCompId);
                if (ds != null)
                {
                    iCount = ds.Tables[0].Rows.Count;
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow oDR = ds.Tables[0].Rows[i];
                        gLytepref.iCategory = Convert.ToInt32(oDR["iCategory"]);
                        gLytepref.iFieldId = Convert.ToInt32(oDR["iFieldId"]);
                        gLytepref.iValue = Convert.ToInt32(oDR["iValue"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GETLytePreferences : " + ex.Message);
                iCount = 0;
                return null;
            }
            return gLytepref;
        }
        #region Preferences

        /// <summary>
        /// Saves the GST preferences through pGST_SavePreferences. It chooses update when a stored
        /// iCDId exists and insert otherwise, setting bNew to true. In the lyte version it also
        /// syncs the company name, then runs three Excel import routines. Returns the procedure's
        /// positive result, or -1 with strError set. bNew is only ever set to true here, so the
        /// caller's initial value stands on the update path.
        /// </summary>
        public int SavePreferencesDetails(GSTPreferences objPref, ref bool bNew, ref string strError, ref int iCDID,bool blyteversion=false)
        {
            try
            {
                int rslt = 0;
                string sSql = string.Empty;
                GSTPreferences prefval = GetPreferencesDetails(objPref.iCompanyId, objPref.iYearId, ref sSql);
                if (prefval != null)
                {
                    // get_max_id is called on both paths, but its value becomes iCDId only on the
                    // insert path.
                    int i = objBLGen.get_max_id(objPref.iCompanyId, "iCDId", "cGST_Preferences");
                    if (prefval.iCDId > 0)
                    {
                        objPref.sOperation = "update";
                        objPref.iCDId = prefval.iCDId;
                    }
                    else
                    {
                        objPref.sOperation = "insert";
                        objPref.iCDId = i;
                        bNew = true;
                    }


                    // bSelfInvoicesPosted comes from the stored row, defaulting to 0 when none
                    // exists, so the caller's object cannot change it. The monthly flag, although
                    // selected, is still sent from objPref below.
                    int bSelfInvoicesPosted = 0;
                    string sPostedQuery = "select bSelfInvoicesPosted,bMonthlySelfInvoicesPosted from cGST_Preferences where sCompanyCode='"+EscapeSqlText(objPref.sCompanyCode)+"'";
                    DataSet dsPosted = objBLReg.GetData(sPostedQuery, ref sSql, objPref.iCompanyId);
                    if(dsPosted!=null)
                    {
                        if(dsPosted.Tables[0].Rows.Count>0)
                        {
                            bSelfInvoicesPosted = Convert.ToInt32(dsPosted.Tables[0].Rows[0]["bSelfInvoicesPosted"]);
                        }
                    }
                    // Text values are escaped and quoted and booleans become 1/0. Numeric fields
                    // use their own ToString. @iAccountNo receives the quoted sAccountNo text, and
                    // @sErrorMsg is always passed as an empty string.
                    string sExecSql = "EXEC pGST_SavePreferences @sOperation='" + objPref.sOperation + "',@iCDId=" + objPref.iCDId.ToString() + ",@iCompanyId=" + objPref.iCompanyId.ToString() +
                        ", @sCompanyCode= '" + EscapeSqlText(objPref.sCompanyCode) + "',@sCompanyName = '" + EscapeSqlText(objPref.sCompanyName) + "',@sLegalName = '" + EscapeSqlText(objPref.sLegalName) +
                        "',@sAccountingYear = '" + EscapeSqlText(objPref.sAccountingYear) + "', @iYearId = " + objPref.iYearId.ToString() + " , @iTag=" + objPref.iTag.ToString() +
                        ",  @sGSTIN= '" + EscapeSqlText(objPref.sGSTIN) + "' ,@iGSTRegistrationDate = " + objPref.iGSTRegistrationDate.ToString() +
                        ",@sTIN = '" + EscapeSqlText(objPref.sTIN) + "' ,@iStateName = " + objPref.iStateName.ToString() +
                        " ,@sStateCode = '" + EscapeSqlText(objPref.sStateCode) + "', @fAggregateTurnOverLFY= " + objPref.fAggregateTurnOverLFY.ToString() +
                        ",@fAggregateTurnOverAprJun= " + objPref.fAggregateTurnOverAprJun.ToString() + ",@sCompDtlsPAN= '" + EscapeSqlText(objPref.sCompanyPAN) + "', @iTypeofTaxpayers= " + objPref.iTypeofTaxPayer.ToString() +
                        ", @iShippingDetails = " + objPref.iShippingDetails.ToString() + " , @iShipAddIsASeperateMaster = " + objPref.iShipAddIsASeperateMaster.ToString() +
                        ",  @bTypeofSignature= " + (objPref.bTypeofSignature == true ? 1 : 0).ToString() + " ,@sPAN= '" + EscapeSqlText(objPref.sPAN) + "',@iAadharNo= " + objPref.iAadharNo.ToString() +
                        " , @iProductVersion=" + objPref.iProductVersion.ToString() + ",  @bITConCapitalGoods = " + (objPref.bITConCapitalGoods == true ? 1 : 0).ToString() +
                        ",@bEcom_etin = " + (objPref.bEcom_etin == true ? 1 : 0).ToString() + ",@iEComOperatorAsASeparateMaster = " + objPref.iEComOperatorAsASeparateMaster.ToString() +
                        ",@bB2CData=" + objPref.bB2CData.ToString() + ",  @sEtinAsExtraField = '" + EscapeSqlText(objPref.sEtinAsExtraField) +
                        "',@sNameoftheBank = '" + EscapeSqlText(objPref.sNameoftheBank) + "',@sBranch = '" + EscapeSqlText(objPref.sBranch) + "',@iAccountNo = '" + EscapeSqlText(objPref.sAccountNo) + "'" +
                        ", @bTaxRatesPopup = " + (objPref.bTaxratesPopup == true ? 1 : 0).ToString() + ",  @iCreatedDate =" + objPref.iCreatedDate.ToString() +
                        ",@iModifiedDate=" + objPref.iModifiedDate.ToString() + ", @sPatchVersion = '" + EscapeSqlText(objPref.sPatchVersion) +
                        "',@sAutoUpdateTime = '" + EscapeSqlText(objPref.sAutoupdateTime) + "',@bRCMcalculate = " + objPref.bRCMCalculate.ToString() +
                        ",@bSelfInvoicesPosted=" + bSelfInvoicesPosted.ToString() + ",@bRCMMonthlycalculate = " + objPref.bRCMMonthlycalculate.ToString() +
                        ",@bMonthlySelfInvoicesPosted=" + objPref.bMonthlySelfInvoicesPosted.ToString() +
                        ",@iRCMMonthlyAppDate=" + objPref.iRCMMonthlyAppDate.ToString() + ",@sPIN = '" + EscapeSqlText(objPref.sPIN) + "',@bReportUOM = " +
                        (objPref.bReportUOM == true ? 1 : 0).ToString() + ",@bInvNoValidate = " + (objPref.bInvNoValidate == true ? 1 : 0).ToString() +
                        ",@bValidations = " + (objPref.bValidations == true ? 1 : 0).ToString() + ",@bISD = " + (objPref.bISD == true ? 1 : 0).ToString() +
                        ",@bGSTINValidate = " + (objPref.bGSTINValidate == true ? 1 : 0).ToString() + ",@bShipMasterValidateGSTIN = " + (objPref.bShipMasterValidateGSTIN == true ? 1 : 0).ToString() +
                        ",@sISDNo = '" + EscapeSqlText(objPref.sISDNo) + "',@sOLDGSTIN='" + EscapeSqlText(objPref.sOLDGSTIN) + "',@iOLDStateName=" + objPref.iOLDStateName.ToString() + ",@sOLDStateCode='" +
                        EscapeSqlText(objPref.sOLDStateCode) + "', @iEmailJSON=" + objPref.iEmailJSON.ToString() +
                        ",@iCNDNdelinkdate=" + objPref.iCNDNdelinkdate.ToString() +
                        ",@beInvHSNWise = " + (objPref.beInvHSNWise == true ? 1 : 0).ToString() +
                        ",@bEWBValuesFromEINV = " + (objPref.bEWBValuesFromEINV == true ? 1 : 0).ToString() +
                        ",@bQRCodeforB2C = " + (objPref.bQRCodeforB2C == true ? 1 : 0).ToString() +
                        ",@sBranchIFSC = '" + EscapeSqlText(objPref.sBranchIFSC) +
                        "',@sUPIID = '" + EscapeSqlText(objPref.sUPIID) +
                        "',@bItemtypeHSNcode = " + (objPref.bItemtypeHSNcode == true ? 1 : 0).ToString() +
                        ",@bSubLedger = " + (objPref.bSubLedger == true ? 1 : 0).ToString() +
                        ",@bReportTransCurrency = " + (objPref.bReportTransCurrency == true ? 1 : 0).ToString() +
                        ",@bEnableSectionNineFive=" + (objPref.bEnableSectionNineFive == true ? 1 : 0).ToString() +
                        ",@bEnableBlockedGSTIN=" + (objPref.bEnableBlockedGSTIN == true ? 1 : 0).ToString() +
                        ",@iNotFilingMonths=" + objPref.iNotFilingMonths.ToString() +
                        ",@iBlockedGSTINAction=" + objPref.iBlockedGSTINAction.ToString() +
                        ",@sErrorMsg=''";
                    rslt = objBLReg.GetExecute(sExecSql, ref sSql, objPref.iCompanyId);
                    // A result of zero or less counts as failure, and sSql then holds the error
                    // text from GetExecute.
                    if (rslt <= 0)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SavePreferencesDetails : GetExecute - " + sSql);
                        strError = sSql;
                        return -1;
                    }
                    if (blyteversion)
                    {
                        // Only in the lyte version with a non-positive iTag does the company name
                        // get copied to three company tables: the current database's row matched
                        // by company code, and two tables in another database matched by company
                        // id. Each result overwrites irstl and none affects the return value.
                        if (objPref.iTag<=0)
                        {
                            int irstl = 0;
                            string sdate = "update m set sCompanyName= '"+ EscapeSqlText(objPref.sCompanyName)+ "' from mCore_Company m inner join tCore_Company_Details t on m.iCompanyId=t.iCompanyId where t.sCompanyCode ='"+ EscapeSqlText(objPref.sCompanyCode)+ "'";
                            irstl = objBLReg.GetExecute(sdate, ref sSql, objPref.iCompanyId);
                            sdate = "update m set m.sCompanyName= '" + EscapeSqlText(objPref.sCompanyName) + "' from Focus8Erp.dbo.mCore_Company m inner join Focus8Erp.dbo.mLMM_CompanyDetails m1 on m.iCompanyId=m1.iCompanyId where m1.iCompanyId=" + objPref.iCompanyId.ToString() + "";
                            irstl = objBLReg.GetExecute(sdate, ref sSql, objPref.iCompanyId);
                            sdate = "update m set m.sCompanyName= '" + EscapeSqlText(objPref.sCompanyName) + "' from Focus8Erp.dbo.mLMM_CompanyDetails m inner join Focus8Erp.dbo.mCore_Company m1 on m.iCompanyId=m1.iCompanyId where m1.iCompanyId=" + objPref.iCompanyId.ToString() + "";
                            irstl = objBLReg.GetExecute(sdate, ref sSql, objPref.iCompanyId);
                        }
                    }
                    // iCDID is written back only after a successful save, so callers see the id
                    // that was actually used.
                    iCDID = objPref.iCDId;
                    // The three imports run in this order after the save, and their outcomes do
                    // not change rslt.
                    Savedata_Fromexcel(objPref.iCompanyId);
                    Savedata_FromHSNSACExcel(objPref.iCompanyId);
                    Savedata_FromPortcodeExcel(objPref.iCompanyId);
                }
                else
                {
                    // A null result from GetPreferencesDetails means the read failed, so nothing
                    // is saved and its error text is returned.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SavePreferencesDetails : GetPreferencesDetails - " + sSql);
                    strError = sSql;
                    return -1;
                }
                return rslt;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the imports, is logged and returned as -1 with
                // strError set.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SavePreferencesDetails : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
        }
        #endregion
    }
}
