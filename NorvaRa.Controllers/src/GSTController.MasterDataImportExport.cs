/*
 * Backs the data import/export screen: it chooses the view variant from session, exports company
 * data as a zip download, and imports product, account or rate masters from an uploaded JSON file.
 * Export turns Mast_TransType into five flags, asks DataImportExportW for a list of files, and
 * packs each one into an in-memory zip. Import saves the upload to the temp Uploads folder, reads
 * it as text, deserializes it into a list that depends on Mast_TransType, and passes the list to
 * objBLPreferences. The rate-master result is then posted to the SellerPriceBook endpoint under
 * Focus8APIURL. Row errors go into a log file through ShowErrorLog, and its name is returned as
 * LogFound.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Focus.Common.DataStructs;
using TelsaRix.Schema;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using System.Data.OleDb;
using System.IO.Compression;
using IxlaBex.GST.BL;
using Newtonsoft.Json.Linq;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Renders the import/export page and sets ViewBag.Version from the session flag, so the
        /// view can show one of two variants.
        /// </summary>
        public ActionResult DataImportExport()
        {
            // Convert.ToBoolean on a missing session entry (null) gives false, so a session
            // without the key gets the "Rentaza" variant.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Rentaza";
                // isDorleVo is set only in this branch, so in the "Lyte" variant it is absent from
                // ViewBag.
                ViewBag.isDorleVo = "false";
            }
            return View();
        }

        /// <summary>
        /// Builds a zip of exported data and returns it as a download named DataImportExport.zip,
        /// or returns the page with "No Data Found" when there is nothing to export.
        /// </summary>
        public ActionResult DataExportToJson_Excel(int Mast_TransType, string Imp_ExpType, int iCompanyId)
        {
            DataImportExportW objDataImportExportw = new DataImportExportW();
            // The company id is kept in session as well as passed on, so later requests in the
            // same session see the company that was exported.
            Session["CompanyId"] = iCompanyId;
            string ValidateMsg = string.Empty;
            string MsgType = string.Empty;
            MemoryStream stream = new MemoryStream();
            try
            {
                bool IsMaster = false;
                bool IsGroup = false;
                bool IsAccount = false;
                bool ISProductRate = false;
                bool IsPIDocument = false;
                // Mast_TransType selects one data set: 2 accounts, 3 masters, 4 groups, 5 product
                // rates, 6 PI documents. Any other value, for example 0, sets all five flags and
                // exports everything.
                if (Mast_TransType == 2)
                {
                    IsAccount = true;
                }
                else if (Mast_TransType == 3)
                {
                    IsMaster = true;
                }
                else if (Mast_TransType == 4)
                {
                    IsGroup = true;
                }
                else if (Mast_TransType == 5)
                {
                    ISProductRate = true;
                }
                else if (Mast_TransType == 6)
                {
                    IsPIDocument = true;
                }
                else
                {
                    IsMaster = true;
                    IsGroup = true;
                    IsAccount = true;
                    ISProductRate = true;
                    IsPIDocument = true;
                }
                // The comparison is exact and case-sensitive: "json" or any other value matches
                // neither branch and ends at the plain page view below.
                if (Imp_ExpType == "JSON")
                    {
                    List<IDNameTag> ListofFiles = new List<IDNameTag>();
                    // Each IDNameTag is read as Name = path of a file already on disk and Tag =
                    // name of the entry inside the zip.
                    ListofFiles = objDataImportExportw.GenerateExportJSON(iCompanyId, IsMaster, IsGroup, IsAccount, ISProductRate, IsPIDocument, ref MsgType, ref ValidateMsg);
                    if(ListofFiles.Count > 0)
                    {
                        using (var zipToOpen = new MemoryStream())
                        {
                            // leaveOpen is true so zipToOpen stays readable after the archive is
                            // disposed. Disposing the archive writes the zip's central directory,
                            // which is why ToArray is called only after this using block closes.
                            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create, true))
                            {
                                for (int i = 0; i < ListofFiles.Count; i++)
                                {                                   
                                    // CreateEntryFromFile copies the file at the Name path into an
                                    // entry called Tag, so two items with the same Tag give two
                                    // entries with the same name.
                                    archive.CreateEntryFromFile(ListofFiles[i].Name, ListofFiles[i].Tag);
                                }
                            }
                            return File(zipToOpen.ToArray(), "application/zip", "DataImportExport.zip");                              
                        }                        
                    }
                    else
                    {
                        ViewBag.Message = "No Data Found";
                        return View("DataImportExport");
                    }
                   
                }
                else if (Imp_ExpType == "Excel")
                {
                    List<IDNameTag> ListofFiles = new List<IDNameTag>();
                    // Same zip packing as the JSON branch. Only the source of the file list
                    // differs, since GetFileList supplies the Excel files.
                    ListofFiles = objDataImportExportw.GetFileList(iCompanyId, IsMaster, IsGroup, IsAccount, ISProductRate, IsPIDocument, ref MsgType, ref ValidateMsg);
                    if (ListofFiles.Count > 0)
                    {
                        using (var zipToOpen = new MemoryStream())
                        {
                            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create, true))
                            {
                                for (int i = 0; i < ListofFiles.Count; i++)
                                {
                                    archive.CreateEntryFromFile(ListofFiles[i].Name, ListofFiles[i].Tag);
                                }
                            }
                            return File(zipToOpen.ToArray(), "application/zip", "DataImportExport.zip");
                        }
                    }
                    else
                    {
                        ViewBag.Message = "No Data Found";
                        return View("DataImportExport");
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with a timestamp and then rethrown, so the caller still
                // gets the exception rather than a page.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] ExportImport - " + ex.Message);
                throw;
            }
            return View("DataImportExport");
        }
        
        /// <summary>
        /// Imports masters from an uploaded JSON file. Mast_TransType 3 means products, 2 accounts
        /// and 4 rate masters. The result is JSON carrying Success, LogFound or Error.
        /// </summary>
        [HttpPost]
        public ActionResult ImportMaster_fromJSON(HttpPostedFileBase JsonFile, int Mast_TransType, string PrdCode, string hsnCode, string PrdName, string Type, string Address, string StrtDate, string headerselection, int iCompId, string SessionId = "", int LoginId = 1)
        {
            string readAllText = string.Empty;
            ItemMaster itemMaster = new ItemMaster();
            BL_General business_Layer_General = new BL_General();
            DataImportExportW dataImportExport = new DataImportExportW();
            List<string> erromsg = new List<string>();

            try
            {
                // With no file, or an empty one, readAllText stays empty and the type-specific
                // branches below get nothing to work on.
                if (JsonFile != null && JsonFile.ContentLength != 0)
                {
                    // Path.GetTempPath ends with a directory separator, so this is the Uploads
                    // folder inside the temp directory.
                    var uploadPath = Path.GetTempPath() + "Uploads";
                    var uploadFileName = Path.GetFileName(JsonFile.FileName);
                    // The upload is written to disk only when CreateFolderIfNeeded returns true.
                    // Otherwise the existence checks below decide whether anything is read.
                    if (CreateFolderIfNeeded(uploadPath))
                    {
                        JsonFile.SaveAs(Path.Combine(uploadPath, uploadFileName));
                    }
                    var savedFileName = Path.GetTempPath() + "Uploads\\" + uploadFileName ?? "";

                    if (Directory.Exists(uploadPath))
                    {
                        DirectoryInfo d = new DirectoryInfo(uploadPath);
                        FileInfo[] Files = d.GetFiles("*.json");
                        // The folder must hold at least one .json file and the saved file itself
                        // must exist. When either test fails the action returns null, which MVC
                        // sends as an empty response.
                        if (Files != null && Files.Count() > 0)
                        {
                            if (!System.IO.File.Exists(savedFileName))
                            {
                                return null;
                            }
                            readAllText = System.IO.File.ReadAllText(savedFileName);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                    if (string.IsNullOrWhiteSpace(readAllText))
                    {
                        return null;
                    }
                }


                if (Mast_TransType == 3)
                {
                    List<ItemMaster> itemMaster1 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ItemMaster>>(readAllText);
                    if (itemMaster1 != null && itemMaster1.Count > 0)
                    {
                        // The business layer fills erromsg with per-record problems. Any entry
                        // there takes priority over the returned id.
                        int id = objBLPreferences.GenearateItemMsterFields(iCompId, LoginId, itemMaster1, PrdCode, hsnCode, PrdName, ref erromsg); //   Genarate Product Master JSON
                        if (erromsg.Count > 0)
                        {
                            string allexception = string.Empty;
                            string fileshow = string.Empty;
                            // Messages are joined with no separator and written to a log named by
                            // the current time (HHmmss). That log's name is sent back as LogFound.
                            for (int i = 0; i < erromsg.Count; i++)
                            {
                                allexception = allexception + erromsg[i];
                            }

                            if (!string.IsNullOrWhiteSpace(allexception))
                            {
                                string Filename = "DataImportExport_" + System.DateTime.Now.ToString("HHmmss") + ".log";
                                fileshow = dataImportExport.ShowErrorLog(Filename, allexception);
                            }
                            return Json(new { LogFound = fileshow });
                        }
                        else if (id == -1)
                        {

                        }
                        else
                        {
                            return Json(new { Success = " Product master data imported successfully." });
                        }
                    }
                }

                // Accounts follow the same pattern as products and also pass the Type and Address
                // column names through.
                if (Mast_TransType == 2)
                {
                    List<SupplierOrPurchaseMaster> itemMaster2 = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SupplierOrPurchaseMaster>>(readAllText);
                    if (itemMaster2 != null && itemMaster2.Count > 0)
                    {
                        int id = objBLPreferences.GenearateAccountMsterFields(iCompId, LoginId, itemMaster2, PrdCode, hsnCode, PrdName, Type, Address, ref erromsg);      //  Genarate Account Master JSON
                        if (erromsg.Count > 0)
                        {
                            string allexception = string.Empty;
                            string fileshow = string.Empty;
                            for (int i = 0; i < erromsg.Count; i++)
                            {
                                allexception = allexception + erromsg[i];
                            }

                            if (!string.IsNullOrWhiteSpace(allexception))
                            {
                                string Filename = "DataImportExport_" + System.DateTime.Now.ToString("HHmmss") + ".log";
                                fileshow = dataImportExport.ShowErrorLog(Filename, allexception);
                            }
                            return Json(new { LogFound = fileshow });
                        }
                        else if (id == -1)
                        {
                        }
                        else
                        {
                            return Json(new { Success = " Account master data imported successfully." });
                        }
                    }

                }

                // In this action code 4 means rate masters. The business layer returns the request
                // body to post as a string.
                if (Mast_TransType == 4)
                {
                    string id = string.Empty;
                    List<RateMaster> rateMasters = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RateMaster>>(readAllText);
                    if (rateMasters != null && rateMasters.Count > 0)
                    {
                        // An empty return value means nothing is posted, and the action ends with
                        // the generic error response.
                        id = objBLPreferences.GenearateRateMsterFields(iCompId, LoginId, rateMasters, PrdCode, hsnCode, PrdName, Type, Address, ref erromsg, StrtDate); //Genarate Rate Master JSON
                        using (System.Net.WebClient client = new System.Net.WebClient())
                        {
                            string baseurl = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");
                            if (!string.IsNullOrWhiteSpace(id))
                            {
                                client.Headers.Add("Content-Type", "application/json");
                                client.Headers.Add("fsessionid", SessionId);
                                // ServicePointManager settings are process-wide, so these TLS and
                                // Expect100Continue choices also apply to other outgoing requests
                                // in the application.
                                ServicePointManager.Expect100Continue = true;
                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                // UploadString sends a POST carrying the session id in the
                                // fsessionid header. The service's reply is logged, and its
                                // message is handed back to the client as Success.
                                var jsonResult = client.UploadString(baseurl + "/CoreMasters/SellerPriceBook", id);
                                FConvert.LogFile("DataImportRateMaster.log", DateTime.Now.ToString() + "ImportMaster_fromJSON : " + jsonResult);
                                RootObjectData objectrs = new JavaScriptSerializer().Deserialize<RootObjectData>(jsonResult);
                                FConvert.LogFile("DataImportRateMaster.log", DateTime.Now.ToString() + "ImportMaster_fromJSON : " + objectrs.message);
                                return Json(new { Success = objectrs.message });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including bad JSON or a failed HTTP call, is logged and returned
                // as an Error message rather than rethrown.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] ImportMasters :" + ex.Message);
                return Json(new
                {
                    Error = ex.Message
                });
            }
            return Json(new
            {
                Error = "Error Occured while Importing"
            });
        }
    }
}
