using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Focus.Common.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.CoreMasters.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Company templates (the settings of a company kept as a .ftl file): those in the Templates
    /// folder of the program, those offered on the templates server, and the import of a
    /// template's settings into a new company.
    /// </summary>
    public class CompanyTemplate
    {
        /// <summary>
        /// The .ftl files of the Templates folder: ID the place in the list, Name the file name,
        /// Tag the full path.
        /// </summary>
        public IdNamePair[] GetCompanyTemplates()
        {
            string strFolder = Path.Combine(Environment.CurrentDirectory, "Templates");
            if (!Directory.Exists(strFolder))
                return new IdNamePair[0];
            return Directory.GetFiles(strFolder, "*.ftl").Select((p, i) => new IdNamePair(i, Path.GetFileName(p), p)).ToArray();
        }

        /// <summary>
        /// The templates (files ending in strExtension) in the folder strFolder of the FTP server
        /// strUrl, added to lstTemplates (Name the file name, Tag its address); a template
        /// already listed is not added twice. When the server can't be reached the list stays as
        /// it was.
        /// </summary>
        public List<IdNamePair> GetCompanyTemplatesFromServer(string strUrl, string strUser, string strPassword, string strFolder, string strExtension, List<IdNamePair> lstTemplates)
        {
            List<IdNamePair> lstResult = new List<IdNamePair>(lstTemplates ?? new List<IdNamePair>());
            try
            {
                string strFolderUrl = strUrl.TrimEnd('/') + "/" + strFolder + "/";
                FtpWebRequest objRequest = (FtpWebRequest)WebRequest.Create(strFolderUrl);
                objRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                objRequest.Credentials = new NetworkCredential(strUser, strPassword);
                using (WebResponse objResponse = objRequest.GetResponse())
                using (StreamReader objReader = new StreamReader(objResponse.GetResponseStream()))
                {
                    string strLine;
                    while ((strLine = objReader.ReadLine()) != null)
                    {
                        string strName = Path.GetFileName(strLine.Trim());
                        if (strName.EndsWith(strExtension, StringComparison.OrdinalIgnoreCase) && !lstResult.Any(p => p.Name == strName))
                            lstResult.Add(new IdNamePair(lstResult.Count, strName, strFolderUrl + strName));
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("CompanyTemplate.txt", "GetCompanyTemplatesFromServer: " + ex.Message);
            }
            return lstResult;
        }

        /// <summary>
        /// A template of the company iCompanyId's settings for a duplicate of it: the masters
        /// service exports them (CoreMastersMethods.ExportSettingsInfo, with the POS server and the
        /// description) as an archive, kept as a .ftl file in the Templates folder beside the
        /// program. Returns the file's name; on a failure "" and the message in strErrorMsg.
        /// </summary>
        public string CreateTemplateForDuplicateCompany(string strPOSServer, int iCompanyId, string strDescription, ref string strErrorMsg)
        {
            try
            {
                Output objOutput = Connection.CallServeRequest(ServiceType.Master, CoreMastersMethods.ExportSettingsInfo, iCompanyId, strPOSServer, strDescription);
                byte[] arrTemplate = objOutput.ReturnData as byte[];
                if (!string.IsNullOrEmpty(objOutput.Message) || arrTemplate == null)
                {
                    strErrorMsg = string.IsNullOrEmpty(objOutput.Message) ? GlobalPref.GetResourceValueResx("msgTemplateNotCreated") : objOutput.Message;
                    return "";
                }
                string strFolder = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Templates");
                Directory.CreateDirectory(strFolder);
                string strName = string.Format("Duplicate_{0}_{1:yyyyMMddHHmmss}.ftl", iCompanyId, DateTime.Now);
                File.WriteAllBytes(Path.Combine(strFolder, strName), arrTemplate);
                return strName;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Imports the settings of the template strFileName (a file of the Templates folder, or a
        /// path) into the company: the file goes to the server (FilesUploadDownload) and the
        /// masters service imports it (MastersMethods.ImportSettingsInfo) for the user and
        /// language; a failure comes back in strErrorMsg.
        /// </summary>
        public void ImportSettings(string strFileName, int iCompanyId, int iUserId, int iLanguageId, string strPOSServer, ExportSettingScreens eScreen, ref string strErrorMsg)
        {
            try
            {
                string strPath = File.Exists(strFileName) ? strFileName : Path.Combine(Environment.CurrentDirectory, "Templates", strFileName);
                if (!new FilesUploadDownload().UploadFileToServer(strPath, strPath))
                {
                    strErrorMsg = GlobalPref.GetResourceValueResx("msgTemplateNotUploaded");
                    return;
                }
                Output objOutput = Connection.CallServeRequest(ServiceType.Master, MastersMethods.ImportSettingsInfo, Path.GetFileName(strPath), iCompanyId, iUserId, iLanguageId, strPOSServer, eScreen);
                strErrorMsg = objOutput.Message ?? string.Empty;
            }
            catch (Exception ex)
            {
                strErrorMsg = ex.Message;
            }
        }
    }
}
