/*
 * Builds and serves the GST preference page for one company, and on the way brings that company's
 * stored module and menu URLs into line with the current host. The Preference action first records
 * version, session and company values in Session. When a trigger is passed it rewrites
 * external-module and menu rows. It then creates tags and master defaults and loads the preference
 * record, credentials and month lists into ViewBag. It checks that the configured API responds,
 * and stamps trigger script paths with a fresh version query so clients reload them. A login
 * trigger for a company that already has preferences returns a redirect instead of the page.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using DradeVel.UI;

using ClosedXML.Excel;
using System.IO;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.GSTN.API;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web.Configuration;
using DocumentFormat.OpenXml.Presentation;
using System.Net;
using Path = System.IO.Path;
using DocumentFormat.OpenXml.InkML;
using System.Runtime.Remoting.Messaging;
using System.IO.Compression;
using QRCoder;
using BarcodeLib;
using System.Drawing.Imaging;
using TelsaRix.Schema;
using PagedList;

#endregion

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Renders one page of provisional records, five per page, ordered by iPAId. Before that it
        /// fills ViewBag with the flags, lists and messages the view reads. Several database writes
        /// happen on every call, including the script-version rewrite near the end, so even a plain
        /// page load updates stored module rows. The only early exit is the redirect for a "LogIn"
        /// trigger when a cGST_Preferences row already exists.
        /// </summary>
        public ActionResult Preference(int? page, int? sParams, string Trigger, bool LiteVersion, string ServerIP = "",
            string SessionId = "", int iCompId = 0, int iSettingPref = 0, int LoginId = 0)
        {
           

                // Stores the flag in a field and in Session; later checks read
                // Session["bValreNix_Version"] back rather than the parameter, so the two must
                // stay in step.
                bValreNix_Version = LiteVersion;
            if (LiteVersion)
            {
                // The session id is kept in Session only for the Lite flow; the full flow uses the
                // SessionId parameter directly further down.
                Session["sSessionId"] = SessionId;
            }
            Session["bValreNix_Version"] = bValreNix_Version;
            ViewBag.iCompId = iCompId;
            string strLogo = string.Empty;
            string strSub = string.Empty;
            BL_Registry objRegistry = new BL_Registry();
            ClsDradeVel ObjBLWUI = new ClsDradeVel();
            List<IDNameTag> lEwbT = new List<IDNameTag>();
            string strMultiCompId = string.Empty;
            int PageLength = 5;
            // A missing page number means the first page; pageNo is computed again the same way
            // before paging.
            int pageNo = (page.HasValue) ? Convert.ToInt32(page) : 1;
            Session["CompanyId"] = iCompId;
            // The year id is resolved from the company and only used to make sure the Lyte
            // preferences table exists for that year.
            int iYearId = FConvert.GetYearId(iCompId);
            string strLocalPath = Request.Url.LocalPath; ;
            bool _ExistRecord = false;
            objBlWGen.CreateTbl_cGST_Enable_Lytepreferences(iYearId);
            if (LiteVersion)
            {
                #region
                // In the Lite flow the company database is reindexed twice, through two different
                // helpers, before any URLs are rewritten.
                UpdateDatabase ObjUpdate = new UpdateDatabase();
                ObjUpdate.ReindexDataBase(iCompId);
                ObjBLWUI.ReIndexDataBase8(iCompId);
                string strHostName = GetValueofGSTHostName();
                string strEwbURL = "update mCore_Menu set  sURL='"+ (strHostName ?? "").Replace("'", "''") + "/' +  SUBSTRING([sURL], CHARINDEX('NorvaRa', [sURL]),LEN([sURL])) where sMenuName='mnuPreferenceSettings'";
                var iCount = objRegistry.GetExecute(strEwbURL, ref strError, iCompId);
                #endregion
            }
            // Any non-empty Trigger re-points stored module and menu URLs. The page also gets a
            // flag to show the login popup.
            if (!string.IsNullOrWhiteSpace(Trigger))
            {
                #region Create Module and Menus
                ViewBag.PrefLoginPopup = "True";
                string strWebUrl = GetValueofGSTHostName();
                // The URL rewrites need a host name; without one both loops are skipped, but
                // missing triggers are still inserted below.
                if(!string.IsNullOrWhiteSpace(strWebUrl))
                {
                    lEwbT = objBlWGen.GetExternalmoduleList();
                    for (int i = 0; i < lEwbT.Count; i++)
                    {
                        string strModulename = lEwbT[i].Name;
                        if (strModulename.Contains("/valrenixpartner"))
                        {
                            string strPath = strModulename.Substring(strModulename.IndexOf("/valrenixpartner"));
                            if (!string.IsNullOrWhiteSpace(strPath))
                            {
                                strModulename = strWebUrl + strPath;
                                string strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename.Replace("'", "''") + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                objRegistry.GetExecute(strEwbURL, ref strError, iCompId);
                            }
                        }
                        else if (strModulename.Contains("NorvaRa"))
                        {
                            string strPath = strModulename.Substring(strModulename.IndexOf("NorvaRa"));
                            if (!string.IsNullOrWhiteSpace(strPath))
                            {
                                strModulename = strPath;
                                string strEwbURL = string.Empty;
                                // Server-side trigger endpoints are replaced by client script
                                // files, and the entry function name is set with them. Each branch
                                // writes a fixed literal, so no quote escaping is applied there.
                                if (strModulename.Contains("NorvaRa/GSTTriggers/CheckEWayBillEntry"))
                                {
                                    strModulename = "NorvaRa/Scripts/Triggers/EWayBill.js";
                                    strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'EWBValidate' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                }
                                else if (strModulename.Contains("NorvaRa/GSTTriggers/PostNotesTax"))
                                {
                                    strModulename = "NorvaRa/Scripts/Triggers/CNDNTax.js";
                                    strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'PostCNDNTax' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                }
                                else if (strModulename.Contains("NorvaRa/GSTTriggers/PostAdvanceTax"))
                                {
                                    strModulename = "NorvaRa/Scripts/Triggers/RctTax.js";
                                    strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'AdvanceRctTax' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                }
                                else if (strModulename.Contains("NorvaRa/GSTTriggers/PostPaymentsTax"))
                                {
                                    strModulename = "NorvaRa/Scripts/Triggers/PmtTax.js";
                                    strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'AdvancePmtTax' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                }
                                else if (strModulename.Contains("NorvaRa/GSTTriggers/ReverseChargeExceed"))
                                {
                                    strModulename = "NorvaRa/Scripts/Triggers/RCMExceed.js";
                                    strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'RCMExceedPost' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                }
                                else
                                {
                                    // Any other NorvaRa path is stored as the relative path alone,
                                    // leaving its function name unchanged.
                                    strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename.Replace("'", "''") + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                                }
                                objRegistry.GetExecute(strEwbURL, ref strError, iCompId);
                            }
                        }
                    }
                    // Menu URLs get the same two rules as modules, "/valrenixpartner" rebased onto
                    // the host and "NorvaRa" made relative, with no script remapping.
                    lEwbT = objBlWGen.GetExternalmodule_MenusList();
                    for (int i = 0; i < lEwbT.Count; i++)
                    {
                        string strModulename = lEwbT[i].Name;
                        if (strModulename.Contains("/valrenixpartner"))
                        {
                            string strPath = strModulename.Substring(strModulename.IndexOf("/valrenixpartner"));
                            if (!string.IsNullOrWhiteSpace(strPath))
                            {
                                strModulename = strWebUrl + strPath;
                                string strEwbURL = "update mCore_Menu set sURL = '" + strModulename.Replace("'", "''") + "' where iMenuId =" + lEwbT[i].Id + "" ?? "";
                                objRegistry.GetExecute(strEwbURL, ref strError, iCompId);
                            }
                        }
                        else if (strModulename.Contains("NorvaRa"))
                        {
                            string strPath = strModulename.Substring(strModulename.IndexOf("NorvaRa"));
                            if (!string.IsNullOrWhiteSpace(strPath))
                            {
                                strModulename = strPath;
                                string strEwbURL = "update mCore_Menu set sURL = '" + strModulename.Replace("'", "''") + "' where iMenuId =" + lEwbT[i].Id + "" ?? "";
                                objRegistry.GetExecute(strEwbURL, ref strError, iCompId);
                            }
                        }
                    }
                }
                string strActErr = string.Empty;
                // Runs for every non-empty Trigger, whether or not a host name was found, and
                // passes the host name on as it stands.
                ObjBLWUI.InsertTriggerIfAnyMissed(iCompId, ref strActErr,strWebUrl);
                #endregion
            }
            else
            {
                ViewBag.PrefLoginPopup = "False";
            }

            // Only the value 1 is passed through; every other value, including negatives, becomes
            // 0.
            if (iSettingPref == 1)
            {
                ViewBag.PrefOpenFromSetting = iSettingPref;
            }
            else
            {
                ViewBag.PrefOpenFromSetting = 0;
            }
            ViewBag.SubLedger = "False";
            if (objBLGen.IsSubLedgerEnabledOnWeb(iCompId, ref strSub))
            {
                ViewBag.SubLedger = "True";
            }
            // strError is a shared field passed by reference. After each step that may fill it, it
            // is logged and cleared, so a later check does not report an earlier error again.
            objBLPreferences.StateTagCreation(iCompId, LoginId, ref strError);
            if (!string.IsNullOrWhiteSpace(strError))
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] StateTagCreation :" + strError);
                strError = string.Empty;
            }
            // Country masters are created or updated only when a session id was supplied.
            if (!string.IsNullOrWhiteSpace(SessionId))
            {
                objBLPreferences.CreateUpdateCountryMasters(iCompId, LoginId, SessionId);
            }
            string strFocus8API = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
            // Export/import point tags are created only outside the Lite flow, and only when both
            // a session id and the API URL setting are present.
            if (bValreNix_Version == false)
            {
                if (SessionId != "" && !string.IsNullOrWhiteSpace(strFocus8API))
                {
                    objBLPreferences.ExpImpPointTagCreation(iCompId, SessionId, strFocus8API, ref strError);
                }
            }
            if(!string.IsNullOrWhiteSpace(strError))
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] ExpImpPointTagCreation :" + strError);
                strError = string.Empty;
            }
            // A row in cGST_Preferences for this company means preferences were saved before. That
            // decides the login redirect and, in the Lite flow, whether fields are enabled.
            string strQry = string.Format("select iCDId from cGST_Preferences  where iCompanyId={0}", iCompId);
            DataSet objDB = objRegistry.GetData(strQry, ref strError, iCompId);
            // A null DataSet means the query failed; its error is logged and the record is treated
            // as absent.
            if (objDB != null)
            {
                if (objDB.Tables[0].Rows.Count > 0)
                {
                    _ExistRecord = true;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] GetData :" + strError);
                    strError = string.Empty;
                }
            }
            // Reached only after all the rewrites, tag creation and country-master updates above,
            // so a redirected login has still made those changes.
            if (Trigger == "LogIn" && _ExistRecord )
            {
                return RedirectToAction("GSTMessage", "GST");
            }
            if (Trigger == "LogIn")
            {
                ViewBag.CloseBtnEnable = "true";
            }
            else
            {
                ViewBag.CloseBtnEnable = "false";
            }
            pageNo = (page.HasValue) ? Convert.ToInt32(page) : 1;
            GetIndexData(iCompId);
            // ToPagedList takes a one-based page number. With page 2 and a page length of 5, it
            // returns the sixth to tenth records in iPAId order.
            var iBlock2 = GetProvisionalAST(iCompId)
                .OrderBy(m => m.iPAId).ToPagedList(pageNo, PageLength);
            
            List<ClsMasterFields> objMasters = null;
            int iresult;
            // The default strings alternate an index and a label. Because this is an if/else-if,
            // ProductCategory is checked only when BusinessTypes already passes its check, so at
            // most one master field is updated per request.
            if (!objBLGen.IsMasterFldDefaultValueUpdate("BusinessTypes", "0,B2B,1,B2C,2,EXP,3,IMP", "Account", ref strError))
            {
                objMasters = new List<ClsMasterFields>();
                objMasters.Add(new ClsMasterFields
                {
                    sMasterName = "Account",
                    sDefaultValue = "0,B2B,1,B2C,2,EXP,3,IMP",
                    sFieldName = "BusinessTypes"
                });
                if(!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] IsMasterFldDefaultValueUpdate :"+strError);
                    strError = string.Empty;
                }
                // A positive result counts as success; otherwise the error is logged only when one
                // was reported.
                iresult = objBLGen.UpdateMasterDefaultValue(iCompId, objMasters, ref strError);
                if (iresult > 0)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] BindPreference : UpdateMasterDefaultValue - Success ");
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(strError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + "[Controller] BindPreference : UpdateMasterDefaultValue - " + strError);
                    }
                }
            }
            else if (!objBLGen.IsMasterFldDefaultValueUpdate("ProductCategory", "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil", "Product", ref strError))
            {
                objMasters = new List<ClsMasterFields>();
                objMasters.Add(new ClsMasterFields
                {
                    sMasterName = "Product",
                    sDefaultValue = "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil",
                    sFieldName = "ProductCategory"
                });
                iresult = objBLGen.UpdateMasterDefaultValue(iCompId, objMasters, ref strError);
                if (iresult > 0)
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] BindPreference : UpdateMasterDefaultValue ProductCategory - Success ");
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(strError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] BindPreference : UpdateMasterDefaultValue ProductCategory - "+strError);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] BindPreference: IsMasterFldDefaultValueUpdate - "+strError);
                }
            }

            // Master data is bound before the version branch, and both branches read the Session
            // flag set at the start of the request.
            BindF8Masters(iCompId);
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
                strLogo = GetCompanyLogo(iCompId);
                // In the Lite flow, fields are enabled only for a company that already has a
                // preferences row.
                if (_ExistRecord)
                {
                    ViewBag.EnableFields = "True";
                }
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            // The multi-entity control is hidden outright when the Lite flag is on and ViewBag
            // already holds CheckBasicVersion as "True". In that case strMultiCompId stays empty,
            // so the next check hides it as well.
            if (Convert.ToBoolean(Session["bValreNix_Version"]) && ViewBag.CheckBasicVersion == "True")
            {
                ViewBag.Multienity = "Hide";
            }
            else
            {
                strMultiCompId = objBLGen.GETFocus_CDID(false);
            }
            if (strMultiCompId == "")
            {
                ViewBag.Multienity = "Hide";
            }
            // The logo is only fetched in the Lite flow and is sent as a base64 PNG data URI. An
            // empty result is passed through empty rather than as a bare prefix.
            if (strLogo != "")
            {
                ViewBag.LogoData = "data:image/png;base64," + strLogo;
            }
            else
            {
                ViewBag.LogoData = strLogo;
            }
            List<IDName> lstMonths = BindRCMMonths(iCompId);
            ViewBag.RCMMonth = lstMonths;
            List<IDName> lstCNDNMonths = BindCNDNMonths(iCompId);
            ViewBag.CNDNMonth = lstCNDNMonths;
            List<GSTEWayBill> lstEwbMasters = objBLPreferences.GetMETagEWBMastersData(iCompId, ref strError);
            // The e-way bill and e-invoice credential grids are built from the master rows read
            // for this company.
            ViewBag.lstOnlineEwaybillCredentials = GetMultiEWBGrid(iCompId, lstEwbMasters);
            List<GSTEInvoice> lstEInvMasters = objBLPreferences.GetMETagEInvMastersData(iCompId, ref strError);
            ViewBag.lstOnlineEINVCredentials = GetMultiEINVGrid(iCompId, lstEInvMasters);
            
            ViewBag.RETEnableAPI = false;
            #region RETUrnsAPI
            // The returns section appears only when the static GSTReturnsAPIEnable switch is on.
            // With credentials present, an iTag above 1 shows a grid of all rows; otherwise only
            // the first row's user name is shown.
            if (GSTNConstants.GSTReturnsAPIEnable == true)
            {
                ViewBag.RETEnableAPI = true;
                List<ReturnsCredentials> lstOnlineRETCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                ViewBag.ReturnsEnable = false;
                ViewBag.RetUserName = "";
                if (lstOnlineRETCredentials != null && lstOnlineRETCredentials.Count() > 0)
                {
                    ViewBag.ReturnsEnable = true;
                    if (objPref.iTag > 1)
                    {
                        ViewBag.lstOnlineRETCredentials = GetMultiReturnsGrid(iCompId, lstOnlineRETCredentials);
                    }
                    else
                    {
                        ViewBag.RetUserName = lstOnlineRETCredentials[0].sGSTUserName;
                    }
                }
            }
            #endregion
            ViewBag.Einvoice = objBLPreferences.GetEInvoiceDetails(iCompId, ref strError);
            ViewBag.shippingDetDisabled = objBLPreferences.GetShipDetailsEnable(iCompId, ref strError);

            #region Check whether 8API service is on or not
            try
            {
                string focus8APIURL = string.Empty;
                // The API probe runs only outside the Lite flow, and Valid8API is cleared before
                // each attempt so an empty value means no problem was found.
                if (!LiteVersion)
                {
                    using (WebClient client = new WebClient())
                    {
                        try
                        {
                            ViewBag.Valid8API = "";
                            string result = string.Empty;
                            // A missing app setting makes ToString throw. That
                            // NullReferenceException is not a WebException, so the outer catch
                            // logs it and leaves Valid8API empty.
                            string _Focus8APIURL = WebConfigurationManager.AppSettings["Focus8APIURL"].ToString();
                            focus8APIURL = _Focus8APIURL + "/List/Company";
                            // These ServicePointManager settings are process-wide, so every later
                            // outgoing request in the application also uses TLS 1.2 and Expect:
                            // 100-continue.
                            System.Net.ServicePointManager.Expect100Continue = true;
                            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                            result = client.DownloadString(focus8APIURL);

                            // A reply that deserializes but carries a result other than 1 means
                            // the API was reached but could not use its database. A null
                            // deserialization leaves the message empty.
                            DradeVel.BL.BLPreferences.HashData Test = JsonConvert.DeserializeObject<DradeVel.BL.BLPreferences.HashData>(result);

                            if (Test != null)
                            {
                                if (Test.result != 1)
                                {
                                    ViewBag.Valid8API = "Check DBConfig file of Focus8API as it is not connecting.";
                                }
                            }
                        }
                        catch (WebException wex)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] 8API WebException :" + wex.Message + "   " + wex.InnerException);
                            // The HTTP status decides the message: 404 points at a missing API
                            // folder, 500 at a failed connection with the tried URL, and anything
                            // else, including no response at all, quotes the exception text.
                            var s = (HttpWebResponse)wex.Response;
                            if (s != null && s.StatusCode == HttpStatusCode.NotFound)
                            {
                                ViewBag.Valid8API = "Focus8API folder is not available in inetpub as mentioned in NorvaRa web.config.";
                            }
                            else if (s != null && s.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                ViewBag.Valid8API = "Unable to Connect to the Focus8API,please check this URL " + focus8APIURL;
                            }
                            else
                            {
                                ViewBag.Valid8API = "Focus8API Connection issue - " + wex.Message.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [Controller] 8API List-Company :" + ex.Message.ToString());
                ViewBag.Valid8API = "";
            }
            #endregion

            // Next(0, 999999) returns 0 to 999998, and "D6" pads it to six digits, so 42 becomes
            // "000042".
            Random generator = new Random();
            int randomValue = generator.Next(0, 999999);
            string strRandomValue = randomValue.ToString("D6");

            // This pass runs on every request, not just with a trigger. It re-stamps script paths
            // with a new ?v= value, and since the whole path is rebuilt from a literal,
            // "EWayBill.js?v=000001.js" becomes "EWayBill.js?v=<new>.js" with no older query kept.
            lEwbT = objBlWGen.GetExternalmoduleList();
            for (int i = 0; i < lEwbT.Count; i++)
            {
                string strModulename = lEwbT[i].Name;
                if(strModulename.Contains("NorvaRa"))
                {
                    string strPath = strModulename.Substring(strModulename.IndexOf("NorvaRa"));
                    if (!string.IsNullOrWhiteSpace(strPath))
                    {
                        string strEwbURL = string.Empty;
                        strModulename = strPath;
                        if (strPath.Contains("NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js"))
                        {
                            strPath = "NorvaRa/Scripts/Triggers/GenerateEInvoiceW.js?v=" + strRandomValue + ".js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strPath + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strPath.Contains("NorvaRa/Scripts/Triggers/VoucherValidation.js"))
                        {
                            strPath = "NorvaRa/Scripts/Triggers/VoucherValidation.js?v=" + strRandomValue + ".js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strPath + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strModulename.Contains("NorvaRa/GSTTriggers/CheckEWayBillEntry"))
                        {
                            strModulename = "NorvaRa/Scripts/Triggers/EWayBill.js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'EWBValidate' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strPath.Contains("NorvaRa/Scripts/Triggers/EWayBill.js"))
                        {
                            strPath = "NorvaRa/Scripts/Triggers/EWayBill.js?v=" + strRandomValue + ".js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strPath + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strPath.Contains("NorvaRa/Scripts/Triggers/ResetV.js"))
                        {
                            strPath = "NorvaRa/Scripts/Triggers/ResetV.js?v=" + strRandomValue + ".js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strPath + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strModulename.Contains("NorvaRa/GSTTriggers/PostNotesTax"))
                        {
                            strModulename = "NorvaRa/Scripts/Triggers/CNDNTax.js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'PostCNDNTax' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strModulename.Contains("NorvaRa/GSTTriggers/PostAdvanceTax"))
                        {
                            strModulename = "NorvaRa/Scripts/Triggers/RctTax.js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'AdvanceRctTax' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strModulename.Contains("NorvaRa/GSTTriggers/PostPaymentsTax"))
                        {
                            strModulename = "NorvaRa/Scripts/Triggers/PmtTax.js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'AdvancePmtTax' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strModulename.Contains("NorvaRa/GSTTriggers/ReverseChargeExceed"))
                        {
                            strModulename = "NorvaRa/Scripts/Triggers/RCMExceed.js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strModulename + "',sFunctionName = 'RCMExceedPost' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        else if (strPath.Contains("NorvaRa/Scripts/Triggers/EWBTransactionType.js"))
                        {
                            strPath = "NorvaRa/Scripts/Triggers/EWBTransactionType.js?v=" + strRandomValue + ".js";
                            strEwbURL = "update cCore_ExternalModule set sModuleName = '" + strPath + "' where iModuleId =" + lEwbT[i].Id + "" ?? "";
                        }
                        // Rows matching none of the branches leave strEwbURL empty and are not
                        // written.
                        if(!string.IsNullOrWhiteSpace(strEwbURL))
                        {
                            objRegistry.GetExecute(strEwbURL, ref strError, iCompId);
                        }
                    }
                }

            }
            ViewBag.BGMonths = objBLPreferences.ReturnMonths();
            List<ReturnsVoucherTypes> objRetVoucher = objBLPreferences.GetReturnsVoucherTypes(iCompId);
            ViewBag.ReturnsVouchers = objRetVoucher;
            ViewBag.ReportTransCurrency = false;
            int Currency = objBLGen.GetDefaultCurrency(iCompId);
            // A flag for reporting in transaction currency is set for any default currency id
            // other than 47.
            if (Currency != 47)
            {
                ViewBag.ReportTransCurrency = true;
            }

            // A theme value of 0 selects "themefocus9"; any other value selects "themefocusx".
            if (objPref.iTheme == 0)
            {
                ViewBag.iTheme = "themefocus9";
            }
            else{
                ViewBag.iTheme = "themefocusx";
            }
            // isFocusX is set here for both versions, including the Lite flow, where the branch
            // above did not set it.
            ViewBag.isFocusX = IsFocusX(objPref);
            return View(iBlock2);
        }
    }
}
