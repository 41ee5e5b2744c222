/*
 * Three actions switch server-side preferences through an HTTP preferences API whose base URL is
 * read from web config, and every call sends the caller's session id in an fsessionid header. Each
 * action uses one WebClient per request. It reads a preference list and narrows it to one category
 * and sub-category, then fetches a save template from savepreferences/help, writes the chosen
 * value into the template's first entry and posts it back to savepreferences. CheckBatchEnable
 * then asks the API to refresh the transaction views of every voucher type, whatever the save
 * outcome. An exception anywhere is logged and returned as result 0 with its message.
 */
using NorvaRa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using System.Net;
using Focus.Transactions.DataStructs;
using System.Data;
using Focus.Transactions.BL;
using QRCoder;
using PagedList;
using TelsaRix.Schema;
using BarcodeLib;
using Focus.Masters.BL;
using System.IO.Compression;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Turns batch numbering on or off. bBatch true stores "1" and false stores "0", under the
        /// sub-category whose Description is EnableBatchNumbers inside the InventoryBatchNumber
        /// category. A successful save replies with result 1 and the server's Result text;
        /// otherwise it replies with result 0 and the save response's message.
        /// </summary>
        public ActionResult CheckBatchEnable(string SessionId, bool bBatch = false, int iCompanyId = 0)
        {
            // The client and its headers live for the whole method, so the session header set once
            // below goes out with every request; the using block disposes the client on every
            // return path, including the catch.
            using (WebClient client = new WebClient())
            {
                try
                {
                    string sURLAPI = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
                    client.Headers.Add("fsessionid", SessionId);
                    string url = sURLAPI + "/utility/preferences";
                    // ServicePointManager is static, so these settings apply to the whole process.
                    // They are reassigned before each request, so every call runs with TLS 1.0,
                    // 1.1 and 1.2 enabled and Expect: 100-continue on.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response = client.DownloadString(url);
                    // These strings stay empty when a lookup finds nothing, and the empty values
                    // are what get written into the template.
                    string Id = string.Empty;
                    string CategoryName = string.Empty;
                    string SubCaegoryId = string.Empty;
                    string SubCategoryName = string.Empty;

                    // A result of 1 is the only case in which the category list is searched; any
                    // other result leaves Id and CategoryName empty.
                    var JsonObj = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.RootCategoriesObj>(response);
                    if (JsonObj.result == 1)
                    {
                        if (JsonObj.data.Count > 0)
                        {
                            // Narrows the list to the category named exactly InventoryBatchNumber.
                            // If none matches, data[0] throws and the catch returns result 0.
                            JsonObj.data = JsonObj.data.Where(x => x.Name == "InventoryBatchNumber").ToList();
                            Id = Convert.ToString(JsonObj.data[0].Id);
                            CategoryName = JsonObj.data[0].Name;
                        }
                    }
                    // Fetches the sub-preferences of the chosen category by its name; with an
                    // empty CategoryName the path simply ends in a slash.
                    var urlCategoryPrefs = sURLAPI + "/utility/preferences/" + CategoryName;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var responseCategoryPrefs = client.DownloadString(urlCategoryPrefs);
                    var JsonObjCategoryPrefs = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.RootCategoriesObj>(responseCategoryPrefs);
                    if (JsonObjCategoryPrefs != null)
                    {
                        if (JsonObjCategoryPrefs.data.Count > 0)
                        {
                            // The sub-category is picked by Description, not by Name; when nothing
                            // matches, SubCaegoryId stays empty.
                            JsonObjCategoryPrefs.data = JsonObjCategoryPrefs.data.Where(x => x.Description == "EnableBatchNumbers").ToList();
                            if (JsonObjCategoryPrefs.data.Count > 0)
                            {
                                SubCaegoryId = Convert.ToString(JsonObjCategoryPrefs.data[0].Id);
                                SubCategoryName = JsonObjCategoryPrefs.data[0].Name;
                            }
                        }
                    }
                    // The help endpoint returns a ready-made save payload. Only its first data
                    // entry and that entry's first PreferenceIdValues item are filled, so each
                    // post sets exactly one value.
                    var urlSaveHelp = sURLAPI + "/utility/savepreferences/help";
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var responseSaveHelp = client.DownloadString(urlSaveHelp);
                    var JsonObjSavePrefs = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(responseSaveHelp);
                    // When the template call does not report result 1, nothing is filled in, and
                    // the template is still serialized and posted as received.
                    if (JsonObjSavePrefs.result == 1)
                    {
                        JsonObjSavePrefs.data[0].CategoryId = Id;
                        JsonObjSavePrefs.data[0].CategoryName = CategoryName;
                        JsonObjSavePrefs.data[0].PreferenceIdValues[0].SubCategoryId = SubCaegoryId;
                        // Example: bBatch true writes Value "1", and false writes "0".
                        if (bBatch == true)
                        {
                            JsonObjSavePrefs.data[0].PreferenceIdValues[0].Value = "1";
                        }
                        else
                        {
                            JsonObjSavePrefs.data[0].PreferenceIdValues[0].Value = "0";
                        }
                    }
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var sJson = serializer.Serialize(JsonObjSavePrefs);
                    // Content-Type is added only now, after the three GET requests, so that the
                    // JSON body of the upload is labelled.
                    client.Headers.Add("Content-Type", "application/json");
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    // UploadString with no method argument sends a POST, carrying the filled
                    // template as its body.
                    var responseSave = client.UploadString(sURLAPI + "/utility/savepreferences", sJson);
                    var JsonObjSaveResult = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(responseSave);
                    // Both branches run the same refresh pass over all voucher types; only the
                    // result and message they return differ.
                    if (JsonObjSaveResult.result == 1)
                    {
                        // Each voucher type id from GetTotalList_Vouchers gets one GET, for
                        // example id 42 calls /Screen/transactions/refreshview/42. A refresh reply
                        // other than result 1 is only logged and the loop goes on, but an
                        // exception from a request ends the loop in the catch.
                        List<int> liVouList = objBlWGen.GetTotalList_Vouchers();
                        for(int i = 0; i < liVouList.Count; i++)
                        {
                            var urlView = sURLAPI + "/Screen/transactions/refreshview/" + liVouList[i]+"";
                            ServicePointManager.Expect100Continue = true;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            var responseView = client.DownloadString(urlView);
                            // A null reply and a result other than 1 are both logged as failures
                            // in the preference log; success is logged too.
                            var dataView = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(responseView);
                            if (dataView != null)
                            {
                                if(dataView.result == 1)
                                    FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " Successfully");
                                else
                                {
                                    FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " failed");
                                    FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " Failed Array Response" + dataView + "");
                                }
                            }
                            else
                                FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " Failed Array Response" + dataView + "");
                        }
                        // The success message is the first Result entry of the save response.
                        return Json(new { result = 1, message = JsonObjSaveResult.data[0].Result });
                    }
                    else
                    {
                        // The views are refreshed even though the preference save did not report
                        // result 1.
                        List<int> liVouList = objBlWGen.GetTotalList_Vouchers();
                        for (int i = 0; i < liVouList.Count; i++)
                        {
                            var urlView = sURLAPI + "/Screen/transactions/refreshview/" + liVouList[i] + "";
                            ServicePointManager.Expect100Continue = true;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            var responseView = client.DownloadString(urlView);
                            var dataView = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(responseView);
                            if (dataView != null)
                            {
                                if (dataView.result == 1)
                                    FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " Successfully");
                                else
                                {
                                    FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " failed");
                                    FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " Failed Array Response" + dataView + "");
                                }
                            }
                            else
                                FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Views Refresh  in VoucherType : " + liVouList[i] + " Failed Array Response" + dataView + "");
                        }
                        // Returns result 0 with the save response's own message, only after the
                        // refresh pass has run.
                        return Json(new { result = 0, message = JsonObjSaveResult.message });
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, with a timestamp, to the API log.
                    FConvert.LogFile("DradeVelAPIW.log", System.DateTime.Now.ToString() + " CheckBatchEnable : " + ex.Message);
                    return Json(new { result = 0, message = ex.Message });
                }
            }
        }

        /// <summary>
        /// Stores the negative stock check through the same lookup, template and save steps as the
        /// batch switch. It uses the Inventory category and the sub-category described as
        /// CheckNegativeStock, and refreshes no views afterwards. The flag maps inversely:
        /// bNegitiveStock true writes Value "0", and false writes "1".
        /// </summary>
        [HttpPost]
        public ActionResult CheckNegitivestock(string SessionId, bool bNegitiveStock=false, int iCompanyId = 0)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    string sURLAPI = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
                    client.Headers.Add("fsessionid", SessionId);
                    string url = sURLAPI + "/utility/preferences";
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response = client.DownloadString(url);
                    string Id = string.Empty;
                    string CategoryName = string.Empty;
                    string SubCaegoryId = string.Empty;
                    string SubCategoryName = string.Empty;

                    var JsonObj = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.RootCategoriesObj>(response);
                    if (JsonObj.result == 1)
                    {
                        if (JsonObj.data.Count > 0)
                        {
                            // Matches the category name Inventory exactly; an empty match throws
                            // at data[0] and is reported through the catch.
                            JsonObj.data = JsonObj.data.Where(x => x.Name == "Inventory").ToList();
                            Id = Convert.ToString(JsonObj.data[0].Id);
                            CategoryName = JsonObj.data[0].Name;
                        }
                    }
                    var urlCategoryPrefs = sURLAPI + "/utility/preferences/" + CategoryName;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var responseCategoryPrefs = client.DownloadString(urlCategoryPrefs);
                    var JsonObjCategoryPrefs = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.RootCategoriesObj>(responseCategoryPrefs);
                    if (JsonObjCategoryPrefs != null)
                    {
                        if (JsonObjCategoryPrefs.data.Count > 0)
                        {
                            // The sub-category is chosen by its Description CheckNegativeStock;
                            // with no match, SubCaegoryId stays empty and is posted that way.
                            JsonObjCategoryPrefs.data = JsonObjCategoryPrefs.data.Where(x => x.Description == "CheckNegativeStock").ToList();
                            if (JsonObjCategoryPrefs.data.Count > 0)
                            {
                                SubCaegoryId = Convert.ToString(JsonObjCategoryPrefs.data[0].Id);
                                SubCategoryName = JsonObjCategoryPrefs.data[0].Name;
                            }
                        }
                    }
                    var urlSaveHelp = sURLAPI + "/utility/savepreferences/help";
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var responseSaveHelp = client.DownloadString(urlSaveHelp);
                    var JsonObjSavePrefs = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(responseSaveHelp);
                    if (JsonObjSavePrefs.result == 1)
                    {
                        // As in the batch switch, the category id and name come from the first
                        // lookup and the sub-category id from the second.
                        JsonObjSavePrefs.data[0].CategoryId = Id;
                        JsonObjSavePrefs.data[0].CategoryName = CategoryName;
                        JsonObjSavePrefs.data[0].PreferenceIdValues[0].SubCategoryId = SubCaegoryId;
                        // Example: a request with bNegitiveStock true stores "0", and the default
                        // false stores "1".
                        if(bNegitiveStock == true)
                        {
                            JsonObjSavePrefs.data[0].PreferenceIdValues[0].Value = "0";
                        }
                        else
                        {
                            JsonObjSavePrefs.data[0].PreferenceIdValues[0].Value = "1";
                        }
                    }
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var sJson = serializer.Serialize(JsonObjSavePrefs);
                    client.Headers.Add("Content-Type", "application/json");
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var responseSave = client.UploadString(sURLAPI + "/utility/savepreferences", sJson);
                    var JsonObjSaveResult = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(responseSave);
                    // The save result is returned directly, with no view refresh in this action.
                    if (JsonObjSaveResult.result == 1)
                    {
                        return Json(new { result = 1, message = JsonObjSaveResult.data[0].Result });
                    }
                    else
                    {
                        return Json(new { result = 0, message = JsonObjSaveResult.message });
                    }
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("DradeVelAPIW.log", System.DateTime.Now.ToString() + " CheckBatchEnable : " + ex.Message);
                    return Json(new { result = 0, message = ex.Message });
                }
            }
        }
        /// <summary>
        /// When bActiveTag is false, clears both Tag preferences. The savepreferences/help template
        /// is posted twice, first with SubCategoryId "0" for the accounting tag and then with "1"
        /// for the inventory tag, each with Value "-1". When bActiveTag is true, no API request is
        /// sent.
        /// </summary>
        [HttpPost]
        public ActionResult ActiveMultientityGST(string SessionId, bool bActiveTag = false, int iCompanyId = 0)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    string sURLAPI = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
                    // Company id and session id are stored in the ASP.NET session before any API
                    // call, so they persist even when the calls fail.
                    Session["CompanyId"] = iCompanyId;
                    Session["sSessionId"] = SessionId;
                    client.Headers.Add("fsessionid", SessionId);
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    if (bActiveTag == false)
                    {
                        //Accounting Tag
                        var url = sURLAPI + "/utility/savepreferences/help";
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = client.DownloadString(url);

                        var JsonObj = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(response);
                        // The category is fixed as id "0" and name Tag, with no lookup, and only
                        // the template's first entry is changed.
                        if (JsonObj.result == 1)
                        {
                            JsonObj.data[0].CategoryId = "0";
                            JsonObj.data[0].CategoryName = "Tag";
                            JsonObj.data[0].PreferenceIdValues[0].SubCategoryId = "0";
                            // This repeats the outer condition, so inside this block the value
                            // written is always "-1".
                            if (bActiveTag == false)
                            {
                                JsonObj.data[0].PreferenceIdValues[0].Value = "-1";
                            }
                        }
                        var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var sJson = serializer.Serialize(JsonObj);
                        client.Headers.Add("Content-Type", "application/json");
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var responseAccountingTag = client.UploadString(sURLAPI + "/utility/savepreferences", sJson);
                         var JsonObjAccountingTagResult = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(responseAccountingTag);
                         // A failed accounting-tag save is logged with the raw response text, and
                         // the inventory-tag save still runs.
                         if (JsonObjAccountingTagResult.result == 1)
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Accounting Tag set successfully");
                         }
                         else
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Accounting Tag Failed Responce" + responseAccountingTag);
                         }

                        //Inventory Tag
                        var JsonObjInventoryTag = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(response);
                        if (JsonObjInventoryTag.result == 1)
                        {
                            JsonObjInventoryTag.data[0].CategoryId = "0";
                            JsonObjInventoryTag.data[0].CategoryName = "Tag";
                            // SubCategoryId "1" selects the inventory tag, where the first post
                            // used "0" for the accounting tag.
                            JsonObjInventoryTag.data[0].PreferenceIdValues[0].SubCategoryId = "1";
                            if (bActiveTag == false)
                            {
                                JsonObjInventoryTag.data[0].PreferenceIdValues[0].Value = "-1";
                            }
                        }
                        var serializerInventoryTag = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var sJsonInventoryTag = serializerInventoryTag.Serialize(JsonObjInventoryTag);
                        client.Headers.Add("Content-Type", "application/json");
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var responseInventoryTag = client.UploadString(sURLAPI + "/utility/savepreferences", sJsonInventoryTag);
                         var JsonObjInventoryTagResult = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(responseInventoryTag);
                         if (JsonObjInventoryTagResult.result == 1)
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Inventory Tag set successfully");
                         }
                         else
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Inventory Tag Failed Responce" + responseInventoryTag);
                         }
                    }
                    // Result 1 is returned for both flag values and whatever the two saves
                    // reported, because save failures are only logged.
                    return Json(new { result = 1, message = "" });
                }
                catch (Exception ex)
                {
                    // An exception from either post or from the year lookup ends here with result
                    // 0 and the exception text.
                    FConvert.LogFile("DradeVelAPIW.log", System.DateTime.Now.ToString() + " ActiveMultientityGST : " + ex.Message);
                    return Json(new { result = 0, message = ex.Message });
                }
            }
        }
    }
}
