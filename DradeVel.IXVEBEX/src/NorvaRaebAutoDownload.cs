/*
 * Checks whether a newer published patch exists, and installs one: it downloads an installer
 * package, extracts an installer program embedded in this assembly to the temp folder, marks it to
 * run elevated and launches it. DownloadDradeVelLyteVersion fetches a version text file into
 * %TEMP% and passes it to IsLatestDradeVelLytePatchVersion, whose true result means the published
 * version is newer. DownloadAndInstallDradeVelLyte then runs the download, ExtractResource and the
 * registry marking in that order before starting the program. The steps share files only through
 * fixed names under the temp folder. A separate private pair rewrites a web application's database
 * config with the first local SQL Server instance name.
 */
using System;
using System.Net;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data;
using Microsoft.Win32;
using System.Reflection;
using DradeVel.BL;
using Focus.Common.DataStructs;
using IxlaBex.GST.BL;
using System.IO.Compression;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.IXVEBEX
{
    public class NorvaRaebAutoDownload
    {
        BL_Registry objblReg = new BL_Registry();
        /// <summary>
        /// Supplies the locally installed patch version string for the comparison.
        /// </summary>
        BLGeneralW objBlWGen = new BLGeneralW();
        private string sError = string.Empty;

        /// <summary>
        /// Returns true only when the version file was downloaded and its version is newer than the
        /// local one. A failed download, a missing file or any parsing error is logged and gives
        /// false. The text file is overwritten on each call.
        /// </summary>
        public bool DownloadDradeVelLyteVersion(int iCompanyId)
        {    
            try
            {
                string sFocusPatchVersion = string.Empty;

                //Get patch version of Focus 
                string xmlPatch = objBlWGen.GetGSTPatchVersion(iCompanyId, ref sFocusPatchVersion);

                //Downloading version latest version file
                WebClient wc = new WebClient();

                // Get the path of the %TEMP% folder.
                string sTempDir = System.IO.Path.GetTempPath();

                // GetTempPath already ends with a separator, so the file name is appended
                // directly.
                string sDownloadPath = sTempDir + "LytePatchVersion.txt";

                wc.DownloadFile("http://updates.example/GST/LytePatchVersion.txt", sDownloadPath);

                //Check the generated file for latest version of NorvaRa
                if (File.Exists(sDownloadPath))
                {
                    //Compare your version and cloud version
                    return this.IsLatestDradeVelLytePatchVersion(sDownloadPath, xmlPatch);                                      
                }               
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [DownloadDradeVelLyteVersion] : " + ex.Message.ToString());
            }

            return false;
        }

        private bool IsLatestDradeVelLytePatchVersion(string sDownloadPath, string sFocusPatchVersion)
        {
            try
            {
                string[] sCloudPatchVersion = null;

                if (File.Exists(sDownloadPath))
                {
                    sCloudPatchVersion = File.ReadAllLines(sDownloadPath);
                }
                else
                {
                    FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [IsLatestDradeVelLytePatchVersion] -  Patch Version file not exists.");
                }

                // Stays null when the file is missing, so the comparison is skipped and false is
                // returned.
                if (sCloudPatchVersion != null)
                {
                    string[] fPatchVersion = sFocusPatchVersion.Split('.');

                    int iFocusPatchVersion = (string.IsNullOrEmpty(fPatchVersion[3]) == true) ? 0 : Convert.ToInt32(fPatchVersion[3]);

                    string CloudPatchVersion = sCloudPatchVersion[0];

                    // Keeps only the text after the last hyphen of the first line; with no hyphen,
                    // LastIndexOf returns -1 and the whole line is kept.
                    CloudPatchVersion = CloudPatchVersion.Substring(CloudPatchVersion.LastIndexOf("-") + 1);

                    FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [IsLatestDradeVelLytePatchVersion] : Focus Version : " + sFocusPatchVersion + " GST cloud Version : " + CloudPatchVersion);
                                                                
                    string[] cPatchVersion = CloudPatchVersion.Split('.');

                    int iCloudPatchVersion = (string.IsNullOrEmpty(cPatchVersion[3]) == true) ? 0 : Convert.ToInt32(cPatchVersion[3]);
                                                                
                    //Compares two version number        
                    if (iFocusPatchVersion < iCloudPatchVersion)
                    {
                       return true; 
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [IsLatestDradeVelLytePatchVersion] - Your system is up to date.");
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [IsLatestDradeVelLytePatchVersion] -" + ex.Message);
            }

            return false;
        }
        
        /// <summary>
        /// Exceptions from deleting, downloading, extracting or starting the process are not caught
        /// here and reach the caller.
        /// </summary>
        public void DownloadAndInstallDradeVelLyte()
        {
            // Get the path of the %TEMP% folder.
            string sTempDir = System.IO.Path.GetTempPath();

            string sDownloadPath = sTempDir + "\\NorvaRa.msi";

            // The old package is removed first so that the existence check after the download
            // reflects this run only.
            if (File.Exists(sDownloadPath))
            {
                File.Delete(sDownloadPath);
            }

            using (WebClient wcFgst = new WebClient())
            {
                if (!File.Exists(sDownloadPath))
                {
                    wcFgst.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wcFgst_DownloadProgressChanged);
                    wcFgst.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wcFgst_DownloadFileCompleted);
                    wcFgst.DownloadFile(new Uri("https://www.updates.example/gst/NorvaRa.msi"), sDownloadPath);
                }

                // The steps run in this order because the registry value is keyed on the extracted
                // program's path and must be in place before the program is started.
                if (File.Exists(sDownloadPath))
                {
                    //Extract installer file
                    ExtractResource();

                    CreateNorvaRaRunAsAdminRegistryValue();

                    string sFilePath = sTempDir + "GSTInstallerApp.exe";

                    string sArguments = "\"" + sFilePath + "\"" + " ";

                    // The path is quoted so that a temp folder containing spaces stays one
                    // argument to cmd.exe. WaitForExit blocks until cmd returns.
                    ProcessStartInfo si = new ProcessStartInfo("cmd.exe", "/c " + sArguments);
                    Process p = new Process();
                    p.StartInfo = si;
                    p.Start();
                    p.WaitForExit();
                }
                else
                {
                    FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [AutoExtractdll] - NorvaRa.msi downloading failed.");
                }
            }
        }

        /// <summary>
        /// Every manifest resource whose name contains GSTInstallerApp.exe is written to the same
        /// fixed file in %TEMP%, so if several match, the last one written remains. Resources that
        /// don't match are left alone.
        /// </summary>
        public static void ExtractResource()
        {            
            //Get the names of the resources in the current dll
            foreach (string strResource in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                //Get the entire file path from the name of the resource
                string str = strResource;

                if (str != "g.resources" && str != "Properties.Resources.resources")
                {                    
                    //To modify the file name here
                    if (str.Contains("GSTInstallerApp.exe"))
                    {                                                                       
                        // Get the path of the %TEMP% folder.
                        string sTempDir = System.IO.Path.GetTempPath();

                        // The old file is deleted before the FileStream is opened, because
                        // FileMode.CreateNew throws if the file already exists.
                        str = sTempDir + "GSTInstallerApp.exe";

                        //Overwrite the file if it already exists
                        if (File.Exists(str)) File.Delete(str);

                        //Get the stream of the resource
                        Stream stmR = Assembly.GetExecutingAssembly().GetManifestResourceStream(strResource);

                        //Construct the FileStream object to be used to output the resource
                        FileStream fstrm = new FileStream(str, FileMode.CreateNew);

                        //Copy the resource stream contents to the file
                        for (int i = 0; i < stmR.Length; i++) fstrm.WriteByte((byte)stmR.ReadByte());

                        fstrm.Close();
                    }
               }
           }
       }
        
        /// <summary>
        /// Adds a value under the current user's AppCompatFlags Layers key. Its name is the full
        /// path of the extracted program and its data is RUNASADMIN, which makes Windows start that
        /// program elevated. Failures are only logged, so the program may then start without
        /// elevation.
        /// </summary>
        private void CreateNorvaRaRunAsAdminRegistryValue()
        {
            try
            {
                // Get the path of the %TEMP% folder.
                string sTempDir = System.IO.Path.GetTempPath();

                RegistryKey rkApp = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers");

                rkApp.SetValue(sTempDir + "GSTInstallerApp.exe", @"~ RUNASADMIN");
                rkApp.Close();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [AutoExtractdll] -" + ex.Message);
            }
        }

        void wcFgst_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only an error is logged; a cancelled download is ignored.
        /// </summary>
        void wcFgst_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
            }
            else if (e.Error != null)
            {
                FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [GetCloudPatchVersionInfo] -  An error ocurred while trying to download file.");
            }
        }        

        /// <summary>
        /// Runs only when the web folder exists and a SQL Server instance name was found. It
        /// replaces the Data_Source value in the config file with that name.
        /// </summary>
        private void UpdateValreNixDBConfigFile()
        {
            try
            {
                string sGSTFolderPath = @"C:\inetpub\wwwroot\NorvaRa";

                if (Directory.Exists(sGSTFolderPath))
                {
                    string sXmlPath = @"C:\inetpub\wwwroot\NorvaRa\bin\XMLFiles\DBConfig.xml";

                    string isSQlDataSource = GetSqlServerName();

                    if (!string.IsNullOrWhiteSpace(isSQlDataSource))
                    {
                        DataSet dsConfig = new DataSet();

                        dsConfig.Clear();
                        // The whole config file is loaded so that WriteXml can write it back with
                        // the one changed value.
                        dsConfig.ReadXml(sXmlPath);

                        // Only the first row of the first table is changed. A file without such a
                        // table or row throws, and the error is logged to both logs.
                        dsConfig.Tables[0].Rows[0]["Data_Source"] = isSQlDataSource;

                        dsConfig.WriteXml(sXmlPath);

                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaebAutoDownload.log", DateTime.Now.ToString() + " [InstallValreNix] -" + ex.Message);
                SetLog.Log("NorvaRaebAutoDownload.log", " UpdateValreNixDBConfigFile : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns "machine\instance" built from the first value name under the local machine's SQL
        /// Server instance key. If the key is missing, has no values or cannot be read, the result
        /// is an empty string, which makes UpdateValreNixDBConfigFile skip the update.
        /// </summary>
        private string GetSqlServerName()
        {
            string instanceNamePath = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

            string sServerName = string.Empty;
            try
            {
                using (RegistryKey rkSQLServer = Registry.LocalMachine.OpenSubKey(instanceNamePath, false))
                {
                    if (rkSQLServer != null)
                    {
                        string[] instanceNames = rkSQLServer.GetValueNames();

                        for (int iInstanceName = 0; iInstanceName < instanceNames.Length; iInstanceName++)
                        {
                            string instanceName = instanceNames[iInstanceName];

                            //Server name with instance name [Ex: MYPC\SQLEXPRESS]
                            sServerName = Environment.MachineName + "\\" + instanceName;

                            // The loop stops after the first value name, so any other instances
                            // are ignored.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("FocusAutoInstaller", " CheckSqlServer : " + ex.Message.ToString());
            }

            return sServerName;
        }
    }
}
