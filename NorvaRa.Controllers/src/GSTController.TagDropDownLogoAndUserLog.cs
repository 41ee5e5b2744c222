/*
 * Holds helper actions of the GST controller. ActivateTagDropDownChange creates the tag master
 * when tagging is switched on. It then fetches the preference template from the configured API and
 * sets the tag value for two subcategories, 0 and 1, which are logged as the accounting and
 * inventory tags. Each edited template is posted back separately. GetCompanyLogo returns the
 * company logo bytes as a base64 string. AutoInstallerDownload replaces the updater executable in
 * the Content folder. PostPremiseUserLog hands a usage log to the preferences layer.
 * UpdateWEBConfigFile sets the value of every add element with key OULDS in an XML file to 1. All
 * of them log failures to files instead of throwing.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Masters.BL;
using IxlaBex.GST.BL;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {

        #region Activate Tag DropDown Change
        /// <summary>
        /// Replies Status 1 when the flow finishes and Status 0 with a message when master creation
        /// fails or an exception occurs. Failed preference saves are only logged and still end in
        /// Status 1.
        /// </summary>
        [HttpPost]
        public ActionResult ActivateTagDropDownChange(string SessionId, int iTagValue, bool bActiveTag = false, string sTagname = "", int iCompanyId = 0)
        {
            using (var client = new WebClient())
            {
                try
                {
                    // Every API address below is built from the Focus8APIURL setting in
                    // web.config.
                    var strURL = BLGeneralW.GetWebConfigValue("Focus8APIURL");
                    Session["CompanyId"] = iCompanyId;
                    Session["sSessionId"] = SessionId;
                    // The fsessionid header identifies the caller's API session on every request
                    // made through this WebClient.
                    client.Headers.Add("fsessionid", SessionId);
                    int iYearId = 0;
                    int YearID = FConvert.GetYearId(iCompanyId);
                    // The current preferences give the tag state already saved, bTAG and sTagname,
                    // which the branches below compare against.
                    EnableLytepreferences lytepreferences = objBLPreferences.GETLytePreferences(iCompanyId, YearID, ref iYearId);
                    if (bActiveTag)
                    {
                        // Whether the tag is already on or the name has changed, MasterCreation is
                        // called with sTagname and its result replaces iTagValue. A non-empty
                        // strError stops the whole action.
                        if (lytepreferences.bTAG) // Already Enabled
                        {
                            if (lytepreferences.sTagname != sTagname)// Tag Name has Changed
                            {
                                iTagValue = objBLPreferences.MasterCreation(iCompanyId, SessionId, strURL, sTagname, ref strError);
                                if (!string.IsNullOrWhiteSpace(strError))
                                {
                                    return Json(new { Status = 0, Value = strError }); //Failed
                                }
                            }
                            else // If it is only Enabling the Tag Preference option
                            {
                                iTagValue = objBLPreferences.MasterCreation(iCompanyId, SessionId, strURL, sTagname, ref strError);
                                if (!string.IsNullOrWhiteSpace(strError))
                                {
                                    return Json(new { Status = 0, Value = strError }); //Failed
                                }
                            }
                        }
                        else // Newly Assigning the Tag Preference
                        {
                            // When tagging is newly switched on with a blank name, no master is
                            // created and the iTagValue passed in by the caller is used as it
                            // stands.
                            if (!string.IsNullOrWhiteSpace(sTagname))
                            {
                                iTagValue = objBLPreferences.MasterCreation(iCompanyId, SessionId, strURL, sTagname, ref strError);
                                if (!string.IsNullOrWhiteSpace(strError))
                                {
                                    return Json(new { Status = 0, Value = strError }); //Failed
                                }
                            }
                        }
                    }
                    // A GET on the help endpoint returns the preference template, which is edited
                    // and posted back.
                    var URLString = strURL + "/utility/savepreferences/help"; ;
                    // ServicePointManager settings are process-wide, so they apply to every
                    // outgoing request in the application, not only this client.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    var PrefCategoryRespone = client.DownloadString(URLString);
                    var SavePref = new JavaScriptSerializer().Deserialize<BLGeneralW.SavePrefRootObject>(PrefCategoryRespone);
                    // The template is edited only when the API reports result 1; otherwise it is
                    // serialized and posted unchanged. Deactivating writes "-1" instead of a tag
                    // id.
                    if (SavePref.result == 1)
                    {
                        SavePref.data[0].CategoryId = "0";
                        SavePref.data[0].CategoryName = "Tag";
                        SavePref.data[0].PreferenceIdValues[0].SubCategoryId = "0";
                        if (!bActiveTag)
                        {
                            SavePref.data[0].PreferenceIdValues[0].Value = "-1";
                        }
                        else
                        {
                            SavePref.data[0].PreferenceIdValues[0].Value = Convert.ToString(iTagValue);
                        }
                    }
                    JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                    var SavePrefOutput = json_serializer.Serialize(SavePref);
                    client.Headers.Add("Content-Type", "application/json");
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    // Posts the first edit, subcategory 0, which is logged as the accounting tag.
                    var ResultResponse = client.UploadString(strURL + "/utility/savepreferences", SavePrefOutput); ;
                    var getResultResponse = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(ResultResponse);
                    if (getResultResponse.result == 1)
                    {
                        FConvert.LogFile("NorvaRaLytePreference.log", DateTime.Now.ToString() + " Accounting Tag set successfully");
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaLytePreference.log", DateTime.Now.ToString() + " Accounting Tag Failed Responce" + ResultResponse);
                    }

                    // The original response is deserialized again, so the second edit starts from
                    // a fresh template rather than the one already changed for subcategory 0.
                    SavePref = new JavaScriptSerializer().Deserialize<BLGeneralW.SavePrefRootObject>(PrefCategoryRespone);
                    if (SavePref.result == 1)
                    {
                        SavePref.data[0].CategoryId = "0";
                        SavePref.data[0].CategoryName = "Tag";
                        // Subcategory 1 is logged as the inventory tag and gets the same value as
                        // subcategory 0.
                        SavePref.data[0].PreferenceIdValues[0].SubCategoryId = "1";
                        if (!bActiveTag)
                        {
                            SavePref.data[0].PreferenceIdValues[0].Value = "-1";
                        }
                        else
                        {
                            SavePref.data[0].PreferenceIdValues[0].Value =Convert.ToString( iTagValue);
                        }
                    }
                    json_serializer = new JavaScriptSerializer();
                    SavePrefOutput = json_serializer.Serialize(SavePref);
                    client.Headers.Add("Content-Type", "application/json");
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    ResultResponse = client.UploadString(strURL + "/utility/savepreferences", SavePrefOutput); ;
                    getResultResponse = new JavaScriptSerializer().Deserialize<BLGeneralW.ResultRootObject>(ResultResponse);
                    if (getResultResponse.result == 1)
                    {
                        FConvert.LogFile("NorvaRaLytePreference.log", DateTime.Now.ToString() + " Inventory Tag set successfully");
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaLytePreference.log", DateTime.Now.ToString() + " Inventory Tag Failed Responce" + ResultResponse);
                    }
                }
                catch (Exception ez)
                {
                    // Any exception from the preference calls or the HTTP calls is logged and
                    // returned as Status 0.
                    FConvert.LogFile("DradeVelAPIW.log", DateTime.Now.ToString() + " ActivateTagDropDownChange : " + ez.Message);
                    return Json(new { Status = 0, Value = ez.Message });  //Error
                }
            }
            return Json(new { Status = 1, Value = "" }); //Success
        }
        #endregion
        #region Get Company Logo
        /// <summary>
        /// Returns the base64 text of the logo bytes, or an empty string on any failure.
        /// </summary>
        public string GetCompanyLogo(int iCompanyID)
        {
            string stringLogoPath = string.Empty;
            BL_Registry objBL_Logo = new BL_Registry();
            string strError = string.Empty;
            try
            {
                byte[] byteLogoData = null;
                // The query has no filter; the company is chosen by the iCompanyID passed to
                // GetData.
                string strQuery = "select pLogo from mcore_company";
                DataSet dsCompanyLogo = objBL_Logo.GetData(strQuery, ref strError, iCompanyID);
                if (dsCompanyLogo != null)
                {
                    // If several rows come back, only the last row's logo is kept.
                    for (int i = 0; i < dsCompanyLogo.Tables[0].Rows.Count; i++)
                    { 
                        var dr = dsCompanyLogo.Tables[0].Rows[i];
                        byteLogoData = (byte[])dr["pLogo"];
                    }
                    // With no rows the bytes stay null and Convert.ToBase64String throws. A DBNull
                    // logo fails the byte[] cast. In both cases the catch returns the empty
                    // string.
                    stringLogoPath = Convert.ToBase64String(byteLogoData);
                }
                return stringLogoPath; 
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaUI.log", DateTime.Now.ToString() + " GetCompanyLogo: " + ex.Message);
                return stringLogoPath;
            }
        }
        #endregion
        
        #region AutoInstaller Download
        /// <summary>
        /// Returns true once the file is saved and false after logging any failure.
        /// </summary>
        public bool AutoInstallerDownload()
        {
            try
            {
                WebClient client = new WebClient();
                string contentpath = AppDomain.CurrentDomain.BaseDirectory + "Content";
                DirectoryInfo Contentpath = new DirectoryInfo(contentpath);
                // The Content folder under the application base directory is created if it does
                // not exist.
                if (!Contentpath.Exists)
                {
                    System.IO.Directory.CreateDirectory(contentpath);
                }
                var updaterpath = contentpath + "\\" + "ValreNixUpdater.exe";
                if (System.IO.File.Exists(updaterpath))
                {
                    // An existing updater is deleted first so that the download replaces it.
                    System.IO.File.Delete(updaterpath);
                }
                client.DownloadFile("https://download.vendor.example/pc/ValreNixUpdater.exe", updaterpath);
                return true;
            }
            catch (Exception ez)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] AutoInstallerDownload : " + ez.Message.ToString());
                return false;
            }
        }
        #endregion
        #region PostPremiseUserLog
        //Post Log
        public async Task PostPremiseUserLog(int iCompId, string url)
        {
            // Hands the company id and URL to SaveOnPremiseUserLog in the preferences layer.
            var Outoput = objBLPreferences.SaveOnPremiseUserLog(iCompId, url);
        }
        public void PostPremiseUserLogAsync(int iCompId)
        {
            // The URL is a constant, so the blank check below always passes.
            string url = "https://www.vendor.example";
            if (!string.IsNullOrWhiteSpace(url))
            {
                PostPremiseUserLog(iCompId, url);
            }
        }
        #endregion
        #region UpdateWEBConfigFile
        /// <summary>
        /// A missing file is ignored. PreserveWhitespace keeps the file's existing layout when it
        /// is saved again.
        /// </summary>
        private void UpdateWEBConfigFile(string filePath)
        {
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.PreserveWhitespace = true;
                    doc.Load(filePath);

                    // The XPath matches add elements with key OULDS at any depth, and every match
                    // gets value "1".
                    foreach (System.Xml.XmlElement node in doc.SelectNodes("//add[@key='OULDS']"))
                    {
                        node.SetAttribute("value", "1");
                    }
                    doc.Save(filePath);
                }
            }
            catch (Exception ez)
            {
                // Load, XPath and save errors are only logged; the caller is not told about them.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] UpdateWEBConfigFile : " + ez.Message.ToString());
            }
        }
        #endregion
    }
}
