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
        public ActionResult CheckBatchEnable(string SessionId, bool bBatch = false, int iCompanyId = 0)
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
                            JsonObj.data = JsonObj.data.Where(x => x.Name == "InventoryBatchNumber").ToList();
                            Id = Convert.ToString(JsonObj.data[0].Id);
                            CategoryName = JsonObj.data[0].Name;
                        }
                    }
                    var url2 = sURLAPI + "/utility/preferences/" + CategoryName;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response2 = client.DownloadString(url2);
                    var JsonObj2 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.RootCategoriesObj>(response2);
                    if (JsonObj2 != null)
                    {
                        if (JsonObj2.data.Count > 0)
                        {
                            JsonObj2.data = JsonObj2.data.Where(x => x.Description == "EnableBatchNumbers").ToList();
                            if (JsonObj2.data.Count > 0)
                            {
                                SubCaegoryId = Convert.ToString(JsonObj2.data[0].Id);
                                SubCategoryName = JsonObj2.data[0].Name;
                            }
                        }
                    }
                    var url3 = sURLAPI + "/utility/savepreferences/help";
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response3 = client.DownloadString(url3);
                    var JsonObj3 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(response3);
                    if (JsonObj3.result == 1)
                    {
                        JsonObj3.data[0].CategoryId = Id;
                        JsonObj3.data[0].CategoryName = CategoryName;
                        JsonObj3.data[0].PreferenceIdValues[0].SubCategoryId = SubCaegoryId;
                        if (bBatch == true)
                        {
                            JsonObj3.data[0].PreferenceIdValues[0].Value = "1";
                        }
                        else
                        {
                            JsonObj3.data[0].PreferenceIdValues[0].Value = "0";
                        }
                    }
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var sJson = serializer.Serialize(JsonObj3);
                    client.Headers.Add("Content-Type", "application/json");
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response4 = client.UploadString(sURLAPI + "/utility/savepreferences", sJson);
                    var JsonObj4 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(response4);
                    if (JsonObj4.result == 1)
                    {
                        List<int> liVouList = objBlWGen.GetTotalList_Vouchers();
                        for(int i = 0; i < liVouList.Count; i++)
                        {
                            var urlView = sURLAPI + "/Screen/transactions/refreshview/" + liVouList[i]+"";
                            ServicePointManager.Expect100Continue = true;
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            var responseView = client.DownloadString(urlView);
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
                        return Json(new { result = 1, message = JsonObj4.data[0].Result });
                    }
                    else
                    {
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
                        return Json(new { result = 0, message = JsonObj4.message });
                    }
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("DradeVelAPIW.log", System.DateTime.Now.ToString() + " CheckBatchEnable : " + ex.Message);
                    return Json(new { result = 0, message = ex.Message });
                }
            }
        }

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
                            JsonObj.data = JsonObj.data.Where(x => x.Name == "Inventory").ToList();
                            Id = Convert.ToString(JsonObj.data[0].Id);
                            CategoryName = JsonObj.data[0].Name;
                        }
                    }
                    var url2 = sURLAPI + "/utility/preferences/" + CategoryName;
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response2 = client.DownloadString(url2);
                    var JsonObj2 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.RootCategoriesObj>(response2);
                    if (JsonObj2 != null)
                    {
                        if (JsonObj2.data.Count > 0)
                        {
                            JsonObj2.data = JsonObj2.data.Where(x => x.Description == "CheckNegativeStock").ToList();
                            if (JsonObj2.data.Count > 0)
                            {
                                SubCaegoryId = Convert.ToString(JsonObj2.data[0].Id);
                                SubCategoryName = JsonObj2.data[0].Name;
                            }
                        }
                    }
                    var url3 = sURLAPI + "/utility/savepreferences/help";
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response3 = client.DownloadString(url3);
                    var JsonObj3 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(response3);
                    if (JsonObj3.result == 1)
                    {
                        JsonObj3.data[0].CategoryId = Id;
                        JsonObj3.data[0].CategoryName = CategoryName;
                        JsonObj3.data[0].PreferenceIdValues[0].SubCategoryId = SubCaegoryId;
                        if(bNegitiveStock == true)
                        {
                            JsonObj3.data[0].PreferenceIdValues[0].Value = "0";
                        }
                        else
                        {
                            JsonObj3.data[0].PreferenceIdValues[0].Value = "1";
                        }
                    }
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var sJson = serializer.Serialize(JsonObj3);
                    client.Headers.Add("Content-Type", "application/json");
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var response4 = client.UploadString(sURLAPI + "/utility/savepreferences", sJson);
                    var JsonObj4 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(response4);
                    if (JsonObj4.result == 1)
                    {
                        return Json(new { result = 1, message = JsonObj4.data[0].Result });
                    }
                    else
                    {
                        return Json(new { result = 0, message = JsonObj4.message });
                    }
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("DradeVelAPIW.log", System.DateTime.Now.ToString() + " CheckBatchEnable : " + ex.Message);
                    return Json(new { result = 0, message = ex.Message });
                }
            }
        }
        [HttpPost]
        public ActionResult ActiveMultientityGST(string SessionId, bool bActiveTag = false, int iCompanyId = 0)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    string sURLAPI = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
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
                        if (JsonObj.result == 1)
                        {
                            JsonObj.data[0].CategoryId = "0";
                            JsonObj.data[0].CategoryName = "Tag";
                            JsonObj.data[0].PreferenceIdValues[0].SubCategoryId = "0";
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
                        var response2 = client.UploadString(sURLAPI + "/utility/savepreferences", sJson);
                         var JsonObj2 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(response2);
                         if (JsonObj2.result == 1)
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Accounting Tag set successfully");
                         }
                         else
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Accounting Tag Failed Responce" + response2);
                         }

                        //Inventory Tag
                        var JsonObj1 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.SavePrefRootObject>(response);
                        if (JsonObj1.result == 1)
                        {
                            JsonObj1.data[0].CategoryId = "0";
                            JsonObj1.data[0].CategoryName = "Tag";
                            JsonObj1.data[0].PreferenceIdValues[0].SubCategoryId = "1";
                            if (bActiveTag == false)
                            {
                                JsonObj1.data[0].PreferenceIdValues[0].Value = "-1";
                            }
                        }
                        var serializer1 = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var Json1 = serializer1.Serialize(JsonObj1);
                        client.Headers.Add("Content-Type", "application/json");
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response3 = client.UploadString(sURLAPI + "/utility/savepreferences", Json1);
                         var JsonObj3 = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IxlaBex.GST.BL.BLGeneralW.ResultRootObject>(response3);
                         if (JsonObj3.result == 1)
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Inventory Tag set successfully");
                         }
                         else
                         {
                             FConvert.LogFile("NorvaRaLytePreference.log", System.DateTime.Now.ToString() + " Inventory Tag Failed Responce" + response3);
                         }
                    }
                    return Json(new { result = 1, message = "" });
                }
                catch (Exception ex)
                {
                    FConvert.LogFile("DradeVelAPIW.log", System.DateTime.Now.ToString() + " ActiveMultientityGST : " + ex.Message);
                    return Json(new { result = 0, message = ex.Message });
                }
            }
        }
    }
}
