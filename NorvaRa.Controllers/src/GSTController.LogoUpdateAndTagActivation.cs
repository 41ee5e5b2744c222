/*
 * Applies a company's feature preferences through the Focus8 REST API and then saves them locally.
 * UpdateCompanyLogo resolves a tag master through MasterCreation and posts the Tag preference
 * twice, for subcategory 0 and then 1, to utility/savepreferences. It then walks every voucher
 * type and posts voucher settings whose only master field is either the previous tag
 * (lyte.sTagname) or the requested one (sTagname). It ends by passing the last resolved tag master
 * id to SaveEnableMultientityMenu and storing all flags through SaveLytePreferences. One WebClient
 * carrying the fsessionid header is reused for every request, and each request first resets the
 * process-wide ServicePointManager settings. RemoveLogo clears the stored logo with a direct
 * update statement.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using GST = DradeVel.BL;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Works on no logo: it switches the tag preference on or off, updates each voucher type's
        /// master field, and saves the Lyte flags. It returns a GSTC.Three with a success message
        /// when SaveLytePreferences returns a positive count, with the exception message on
        /// failure, and with an empty string otherwise.
        /// </summary>
        [HttpPost]
        public ActionResult UpdateCompanyLogo(string SessionId, int iTagValue, bool bBillwise = false, bool bBatches = false, bool bSMS = false, bool bEmail = false, bool bTAG = false, string sTagname = "", bool bMultiTagActivate = false, bool bPOSActivate = false, int iEmailSendType = 0, bool bCheckNegitive = false, int iCompanyId = 0)
        {
            // GSTWriteLog must exist and parse as an integer; this read happens before the try
            // block, so a missing key throws to the caller. Only the value 1 turns on the entry
            // log below.
            int logCnt = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GSTWriteLog"].ToString());
            // Stores the company and the API session id in the session before any other call runs.
            Session["CompanyId"] = iCompanyId;
            Session["sSessionId"] = SessionId;
            // The year id feeds both the preference read and the EnableLytepreferences object
            // saved at the end.
            int nyear_id = FConvert.GetYearId(iCompanyId); ;
            if (logCnt == 1)
            {
                FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo : Ajax SessionID");
            }
            // Base address of the Focus8 API; every URL below is built from it.
            string baseUri = BLGeneralW.GetWebConfigValue("Focus8APIURL");
            try
            {
                #region
                using (WebClient client = new WebClient())
                {
                    #region
                    // The API session id travels as the fsessionid header, and because the client
                    // is reused it goes with every request in this method.
                    client.Headers.Add("fsessionid", SessionId);
                    int tCheck = 0;
                    // lyte holds the flags and tag name saved before this call; comparing them
                    // with the incoming values decides which tag each voucher type gets in the
                    // loop below.
                    var lyte = objBLPreferences.GETLytePreferences(iCompanyId, nyear_id, ref tCheck);
                    // One entry per voucher type; an empty list skips the whole voucher loop.
                    var voucherTypeIds = objBlWGen.GetTotalList_Vouchers();
                    int tagMasterId = 0;
                    // Resolves the master id for the requested tag name; the Tag preferences are
                    // set to this id when bTAG is true. It is also the value handed to
                    // SaveEnableMultientityMenu if the loop never replaces it.
                    tagMasterId = objBLPreferences.MasterCreation(iCompanyId, SessionId, baseUri, sTagname, ref strError);

                    #region AccountingTag Activate
                    // The help endpoint returns the current preference payload, which serves as
                    // the template for both save requests below.
                    string tagDocsListUrl1 = baseUri + "/utility/savepreferences/help";
                    // ServicePointManager is static, so these settings apply to every outgoing
                    // connection in the process and not only to this client; TLS 1.0, 1.1 and 1.2
                    // are allowed, and a certificate is accepted only when no policy errors are
                    // reported.
                    ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                           | SecurityProtocolType.Tls11
                           | SecurityProtocolType.Tls12);
                    string prefHelpJSrs = client.DownloadString(tagDocsListUrl1);
                    BLGeneralW.SavePrefRootObject acctprefObjectList = new JavaScriptSerializer().Deserialize<BLGeneralW.SavePrefRootObject>(prefHelpJSrs);
                    // Only a result of 1 edits the template; otherwise the payload is posted back
                    // unchanged. Only the first data entry and its first preference value are
                    // touched, so the response must contain at least one of each.
                    if (acctprefObjectList.result == 1)
                    {
                        acctprefObjectList.data[0].CategoryId = "0";
                        acctprefObjectList.data[0].CategoryName = "Tag";
                        acctprefObjectList.data[0].PreferenceIdValues[0].SubCategoryId = "0";
                        // Value is the tag master id as text when enabling and -1 when disabling;
                        // for example, a tagMasterId of 57 is sent as "57".
                        if (bTAG)
                        {
                            acctprefObjectList.data[0].PreferenceIdValues[0].Value = Convert.ToString(tagMasterId);
                        }
                        else
                        {
                            acctprefObjectList.data[0].PreferenceIdValues[0].Value = "-1";
                        }
                    }

                    JavaScriptSerializer js1 = new JavaScriptSerializer();
                    var acctsavelistDocs = js1.Serialize(acctprefObjectList);
                    // Marks the body as JSON; UploadString sends it as a POST.
                    client.Headers.Add("Content-Type", "application/json");
                    ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                            | SecurityProtocolType.Tls11
                            | SecurityProtocolType.Tls12);
                    string acctSaveResults = client.UploadString(baseUri + "/utility/savepreferences", acctsavelistDocs);
                    // A result of 1 counts as success and anything else is logged with the raw
                    // response; neither outcome stops the method.
                    BLGeneralW.ResultRootObject acctmessageObject = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(acctSaveResults);
                    if (acctmessageObject.result == 1)
                    {
                        #region logging
                        FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Accounting Tag set successfully"));
                        #endregion logging
                    }
                    else
                    {
                        #region logging
                        FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Accounting Tag Failed Responce" + acctSaveResults));
                        #endregion logging
                    }
                    #endregion


                    #region InventoryTag Activate
                    // The same help response is deserialized again to get a separate object, so
                    // the inventory edit (subcategory 1) starts from the untouched template.
                    BLGeneralW.SavePrefRootObject invprefObjectList = new JavaScriptSerializer().Deserialize<BLGeneralW.SavePrefRootObject>(prefHelpJSrs);
                    if (invprefObjectList.result == 1)
                    {
                        invprefObjectList.data[0].CategoryId = "0";
                        invprefObjectList.data[0].CategoryName = "Tag";
                        invprefObjectList.data[0].PreferenceIdValues[0].SubCategoryId = "1";
                        if (bTAG)
                        {
                            invprefObjectList.data[0].PreferenceIdValues[0].Value = Convert.ToString(tagMasterId);
                        }
                        else
                        {
                            invprefObjectList.data[0].PreferenceIdValues[0].Value = "-1";
                        }
                    }

                    JavaScriptSerializer js2 = new JavaScriptSerializer();
                    var invsavelistDocs = js2.Serialize(invprefObjectList);
                    client.Headers.Add("Content-Type", "application/json");
                    ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                            | SecurityProtocolType.Tls11
                            | SecurityProtocolType.Tls12);
                    // Second post to the same endpoint, for the inventory subcategory; it runs
                    // even when the accounting post failed.
                    string invSaveResults = client.UploadString(baseUri + "/utility/savepreferences", invsavelistDocs);
                    BLGeneralW.ResultRootObject invmessageObject = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(invSaveResults);
                    if (invmessageObject.result == 1)
                    {
                        #region logging
                        FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Inventory Tag set successfully"));
                        #endregion logging
                    }
                    else
                    {
                        #region logging
                        FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Inventory Tag Failed Responce" + invSaveResults));
                        #endregion logging
                    }
                    #endregion
                    // Each voucher type gets its own fetch and post, so a failure on one is logged
                    // and the loop moves on, unless an exception ends the method.
                    if (voucherTypeIds.Count > 0)
                    {
                        for (int index = 0; index < voucherTypeIds.Count; index++)
                        {
                            // Taken when the tag is being switched on now or was on before; the
                            // else branch handles the tag being off both before and now.
                            if (bTAG || lyte.bTAG)
                            {
                                // When a previous tag name exists and differs from the new one,
                                // the voucher type is first posted with the previous tag and then
                                // again with the new one below.
                                if (!string.IsNullOrWhiteSpace(lyte.sTagname))
                                {
                                    if (lyte.sTagname != sTagname)
                                    {
                                        // tagMasterId is overwritten here with the previous tag's
                                        // id; a non-positive return skips the request for this
                                        // voucher type.
                                        tagMasterId = objBLPreferences.MasterCreation(iCompanyId, SessionId, baseUri, lyte.sTagname, ref strError);
                                        if (tagMasterId > 0)
                                        {
                                            #region Removing Tag
                                            #region get list overall
                                            // The Documents screen supplies the current voucher
                                            // settings, and the save goes to the vouchersettings
                                            // endpoint for the same voucher type id.
                                            string vchListUrl = baseUri + "/Screen/Transactions/VoucherSettings/" + voucherTypeIds[index] + "/Documents";
                                            string deleteUrl = (baseUri + "/Transactions/vouchersettings/" + voucherTypeIds[index]);

                                            ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                                            ServicePointManager.Expect100Continue = true;
                                            ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                                                   | SecurityProtocolType.Tls11
                                                   | SecurityProtocolType.Tls12);

                                            string vchListJS = client.DownloadString(vchListUrl);
                                            BLGeneralW.VoucherDocRootObject vchObjectList = new JavaScriptSerializer().Deserialize<BLGeneralW.VoucherDocRootObject>(vchListJS);

                                            if (vchObjectList != null)
                                            {
                                                // The whole VoucherMasters list is replaced by this
                                                // one entry, so any other master fields on the first
                                                // document are left out of the posted payload.
                                                List<BLGeneralW.VoucherMaster> VoucherMasters = new List<BLGeneralW.VoucherMaster>();
                                                BLGeneralW.VoucherMaster nwmstr = new BLGeneralW.VoucherMaster();
                                                nwmstr.FieldName = lyte.sTagname;
                                                nwmstr.Group = "";
                                                nwmstr.VoucherType = 0;
                                                nwmstr.MasterType = tagMasterId;
                                                nwmstr.Position = 0;
                                                nwmstr.Sequence = 0;
                                                nwmstr.DependentMaster = 0;
                                                VoucherMasters.Add(nwmstr);
                                                // Requires data to hold at least one element with a
                                                // documents object; otherwise the exception ends the
                                                // method through the catch.
                                                vchObjectList.data[0].documents.VoucherMasters = VoucherMasters;
                                            }

                                            JavaScriptSerializer js = new JavaScriptSerializer();
                                            var savelistDocs = js.Serialize(vchObjectList);
                                            client.Headers.Add("Content-Type", "application/json");
                                            ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                                            ServicePointManager.Expect100Continue = true;
                                            ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                                                    | SecurityProtocolType.Tls11
                                                    | SecurityProtocolType.Tls12);
                                            string DeleteResluts = client.UploadString(deleteUrl, savelistDocs);
                                            BLGeneralW.ResultRootObject messageObject = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(DeleteResluts);
                                            // A null response object is logged with the raw text;
                                            // result 1 is success, and anything else logs the
                                            // server message.
                                            if (messageObject != null)
                                            {
                                                if (messageObject.result == 1)
                                                {
                                                    #region logging
                                                    FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Existing Tag" + lyte.sTagname + " in VoucherType : " + voucherTypeIds[index] + " Deleted Successfully"));
                                                    #endregion logging
                                                }
                                                else
                                                {
                                                    #region logging
                                                    FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Existing Tag" + lyte.sTagname + " in VoucherType : " + voucherTypeIds[index] + " Deletion Failed " + messageObject.message + ""));
                                                    FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Existing Tag" + lyte.sTagname + "in VoucherType : " + voucherTypeIds[index] + "Deletion Failed Array Response" + messageObject) ?? "");
                                                    #endregion logging
                                                }
                                            }
                                            else
                                            {
                                                #region logging
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Activate tag in VoucherType : " + voucherTypeIds[index] + " Failed Array Response" + DeleteResluts) ?? "");
                                                #endregion logging
                                            }
                                            #endregion
                                        }
                                    }
                                    else if (!bTAG)
                                    {
                                        // Same name as before with the tag now being switched off:
                                        // break leaves the loop, so neither this voucher type nor
                                        // any later one is updated.
                                        break;
                                    }
                                }
                                // Runs whenever a new name was given, whether or not the
                                // previous-tag request above ran; with equal names and bTAG true,
                                // this is the only request for each voucher type.
                                if (sTagname != "")
                                {
                                    // Resolved again for each voucher type; the last result is the
                                    // tagMasterId used after the loop.
                                    tagMasterId = objBLPreferences.MasterCreation(iCompanyId, SessionId, baseUri, sTagname, ref strError);
                                    if (tagMasterId > 0)
                                    {
                                        #region CreatingTag/UpdatingTag
                                        // Same fetch, edit and post sequence as above, now with
                                        // the requested tag name.
                                        string vchListUrl = baseUri + "/Screen/Transactions/VoucherSettings/" + voucherTypeIds[index] + "/Documents";
                                        string saveurl = (baseUri + "/Transactions/vouchersettings/" + voucherTypeIds[index]);
                                        ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                                               | SecurityProtocolType.Tls11
                                               | SecurityProtocolType.Tls12);
                                        string vchListJS = client.DownloadString(vchListUrl);
                                        BLGeneralW.VoucherDocRootObject vchObjectList = new JavaScriptSerializer().Deserialize<BLGeneralW.VoucherDocRootObject>(vchListJS);
                                        if (vchObjectList != null)
                                        {
                                            List<BLGeneralW.VoucherMaster> VoucherMasters = new List<BLGeneralW.VoucherMaster>();
                                            BLGeneralW.VoucherMaster nwmstr = new BLGeneralW.VoucherMaster();
                                            nwmstr.FieldName = sTagname;
                                            nwmstr.Group = "";
                                            nwmstr.VoucherType = 0;
                                            nwmstr.MasterType = tagMasterId;
                                            nwmstr.Position = 0;
                                            nwmstr.Sequence = 0;
                                            nwmstr.DependentMaster = 0;
                                            VoucherMasters.Add(nwmstr);
                                            // The requested tag becomes the only master field in
                                            // the first document's settings.
                                            vchObjectList.data[0].documents.VoucherMasters = VoucherMasters;
                                        }

                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                        var savelistDocs = js.Serialize(vchObjectList);
                                        client.Headers.Add("Content-Type", "application/json");
                                        ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                                                | SecurityProtocolType.Tls11
                                                | SecurityProtocolType.Tls12);
                                        string UploadResults = client.UploadString(saveurl, savelistDocs);
                                        BLGeneralW.ResultRootObject messageObject = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(UploadResults);
                                        // Outcome handling mirrors the earlier branch: the raw
                                        // text is logged when the response does not deserialize,
                                        // and the server message is logged when the result is not
                                        // 1.
                                        if (messageObject != null)
                                        {
                                            if (messageObject.result == 1)
                                            {
                                                #region logging
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Creation of Tag: " + sTagname + " in VoucherType : " + voucherTypeIds[index] + " Created Successfully"));
                                                #endregion logging
                                            }
                                            else
                                            {
                                                #region logging
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Creation of Tag: " + sTagname + " in VoucherType : " + voucherTypeIds[index] + " Failed " + messageObject.message + ""));
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Creation of Tag: " + sTagname + " in VoucherType : " + voucherTypeIds[index] + " Failed Array Response" + messageObject) ?? "");
                                                #endregion logging
                                            }
                                        }
                                        else
                                        {
                                            #region logging
                                            FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Creation of Tag: " + sTagname + " in VoucherType : " + voucherTypeIds[index] + " Failed Array Response" + UploadResults) ?? "");
                                            #endregion logging
                                        }
                                        #endregion
                                    }
                                }
                            }
                            else
                            {
                                // Tag off both before and now: for each voucher type, the previous
                                // tag name, if any, is posted as the only master field.
                                if (lyte.sTagname != "")
                                {
                                    // A non-positive id skips this voucher type without any
                                    // request.
                                    tagMasterId = objBLPreferences.MasterCreation(iCompanyId, SessionId, baseUri, lyte.sTagname, ref strError);
                                    if (tagMasterId > 0)
                                    {
                                        #region RemovingTag
                                        string vchListUrl = baseUri + "/Screen/Transactions/VoucherSettings/" + voucherTypeIds[index] + "/Documents";
                                        string deleteUrl = (baseUri + "/Transactions/vouchersettings/" + voucherTypeIds[index]);
                                        ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                                               | SecurityProtocolType.Tls11
                                               | SecurityProtocolType.Tls12);

                                        // Same fetch, edit and post sequence as the other
                                        // branches, using the previous tag name and its master id.
                                        string vchListJS = client.DownloadString(vchListUrl);
                                        BLGeneralW.VoucherDocRootObject vchObjectList = new JavaScriptSerializer().Deserialize<BLGeneralW.VoucherDocRootObject>(vchListJS);

                                        if (vchObjectList != null)
                                        {
                                            List<BLGeneralW.VoucherMaster> VoucherMasters = new List<BLGeneralW.VoucherMaster>();
                                            BLGeneralW.VoucherMaster nwmstr = new BLGeneralW.VoucherMaster();
                                            nwmstr.FieldName = lyte.sTagname;
                                            nwmstr.Group = "";
                                            nwmstr.VoucherType = 0;
                                            nwmstr.MasterType = tagMasterId;
                                            nwmstr.Position = 0;
                                            nwmstr.Sequence = 0;
                                            nwmstr.DependentMaster = 0;
                                            VoucherMasters.Add(nwmstr);
                                            vchObjectList.data[0].documents.VoucherMasters = VoucherMasters;
                                        }

                                        JavaScriptSerializer js = new JavaScriptSerializer();
                                        var savelistDocs = js.Serialize(vchObjectList);
                                        client.Headers.Add("Content-Type", "application/json");
                                        ServicePointManager.ServerCertificateValidationCallback = (a, c, g, i) => { return i == SslPolicyErrors.None; };
                                        ServicePointManager.Expect100Continue = true;
                                        ServicePointManager.SecurityProtocol = (SecurityProtocolType)(SecurityProtocolType.Tls
                                                | SecurityProtocolType.Tls11
                                                | SecurityProtocolType.Tls12);
                                        string DeleteResluts = client.UploadString(deleteUrl, savelistDocs);
                                        BLGeneralW.ResultRootObject messageObject = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(DeleteResluts);
                                        // A null response is logged with the raw text; otherwise
                                        // result 1 is logged as success and anything else with the
                                        // server message.
                                        if (messageObject != null)
                                        {
                                            if (messageObject.result == 1)
                                            {
                                                #region logging
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Tag" + lyte.sTagname + " in VoucherType : " + voucherTypeIds[index] + " Deleted Successfully"));
                                                #endregion logging
                                            }
                                            else
                                            {
                                                #region logging
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Tag" + lyte.sTagname + " in VoucherType : " + voucherTypeIds[index] + " Failed  " + messageObject.message + ""));
                                                FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Tag" + lyte.sTagname + "in VoucherType : " + voucherTypeIds[index] + " Failed Array Response" + messageObject) ?? "");
                                                #endregion logging
                                            }
                                        }
                                        else
                                        {
                                            #region logging
                                            FConvert.LogFile("NorvaRaLytePreference.log", (DateTime.Now.ToString() + " Tag" + lyte.sTagname + "in VoucherType : " + voucherTypeIds[index] + " Failed Array Response" + DeleteResluts) ?? "");
                                            #endregion logging
                                        }
                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Milestone
                    // Receives whichever tag master id the last MasterCreation call produced; with
                    // an empty voucher list, that is the id for sTagname.
                    SaveEnableMultientityMenu(iCompanyId, tagMasterId);
                    #endregion

                    // The local save of all flags happens only after the remote calls; if any
                    // remote call throws, it is skipped and the exception message is returned
                    // instead.
                    var objLytepreferences = new EnableLytepreferences();
                    objLytepreferences.YearId = nyear_id;
                    objLytepreferences.bBillwise = bBillwise;
                    objLytepreferences.bBatch = bBatches;
                    objLytepreferences.bSMS = bSMS;
                    objLytepreferences.bEmail = bEmail;
                    objLytepreferences.bTAG = bTAG;
                    objLytepreferences.sTagname = sTagname;
                    objLytepreferences.bNegativestock = bCheckNegitive;
                    objLytepreferences.bMultiTAG = bMultiTagActivate;
                    objLytepreferences.bEnablePOS = bPOSActivate;
                    objLytepreferences.iEmailSendType = iEmailSendType;
                    int res = objBLPreferences.SaveLytePreferences(iCompanyId, objLytepreferences, nyear_id);
                    #endregion
                    // A non-positive count falls through to the empty-message response after the
                    // using block.
                    if (res > 0)
                    {
                        return Json(new GSTC.Three<string>("Data Saved Successfully."));
                    }

                }
                #endregion
            }
            catch (Exception Ex)
            {
                // Any exception, including a failed HTTP call or a malformed response, ends up
                // here; remote changes already posted stay in place.
                FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " UpdateCompanyLogo : " + Ex.Message);
                return Json(new GSTC.Three<string>(Ex.Message));
            }
            return Json(new GSTC.Three<string>(""));
        }


        #region
        /// <summary>
        /// Clears the stored logo. Success requires GetExecute to report at least one affected row;
        /// otherwise strError, which the call fills, is returned with false.
        /// </summary>
        [HttpPost]
        public ActionResult RemoveLogo(int iCompanyId)
        {
            GST.BL_Registry BlRgistry = new GST.BL_Registry();
            Session["CompanyId"] = iCompanyId;
            // The statement has no WHERE clause, so it sets pLogo to null on every row of
            // mcore_company that GetExecute reaches for iCompanyId.
            string upQryLogo = "update mcore_company set pLogo=null";
            int retLogo = BlRgistry.GetExecute(upQryLogo, ref strError, iCompanyId);
            if (retLogo > 0)
            {
                return Json(new GSTC.Two<bool, string>(true, "Logo Deleted Successfully"));
            }
            else
            {
                return Json(new GSTC.Two<bool, string>(false, strError));
            }
        }
        #endregion
    }
}
