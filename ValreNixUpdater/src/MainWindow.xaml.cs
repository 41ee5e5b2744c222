/*
 * Runs as a WPF window that, on creation, unpacks its embedded resources, reads two update flags
 * from a file at C:\Version.txt holding one JSON object per line, and then downloads and installs
 * the flagged packages into IIS under "Default Web Site". Each package moves through a download
 * method, an async completion handler raised on the UI thread, and an install method. The install
 * method runs msiexec administrative installs, re-registers IIS applications, and copies or edits
 * configuration files. The static HavingGSTUpdate and HavingLyteUpdate flags are the shared state:
 * each install clears its own flag, starts the other package if that flag is still 1, and shuts
 * the application down once both are 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Web.Script.Serialization;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Ionic.Zip;

namespace ValreNixUpdater
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shape of one JSON line in C:\Version.txt as read by JavaScriptSerializer; the two string
        /// fields are later parsed with Convert.ToInt32, where "1" marks a package to install.
        /// </summary>
        public class ServerResponse
        {
            /// <summary>
            /// Kept as a string because the value passes through Convert.ToInt32: a missing field
            /// (null) becomes 0, and a non-numeric one throws FormatException out of the
            /// constructor.
            /// </summary>
            public string NorvaRa;
            public string ValreNixSetup;
            public int CriticalUpdate;
        }
        /// <summary>
        /// Set to 1 from the NorvaRa field when NorvaRa.msi must be installed; InstallDradeVel
        /// resets it to 0, and the chaining checks in both install methods read it to decide what
        /// runs next.
        /// </summary>
        public static int HavingGSTUpdate = 0;
        /// <summary>
        /// Same role for the ValreNixSetup.zip package, set from the ValreNixSetup field;
        /// InstallValreNixSetup_ValreNixSetup resets it to 0.
        /// </summary>
        public static int HavingLyteUpdate = 0;
        /// <summary>
        /// Name of the database config file copied between the bin\XMLFiles folders of the
        /// installed sites.
        /// </summary>
        string fileName = "DBConfig.xml";
        /// <summary>
        /// Folder for downloads and for the MSIs that msiexec installs from; the constructor sets
        /// it to C:\Windows\Temp, the same folder the ValreNix archive is unzipped into, which is
        /// how the install methods find the extracted MSIs.
        /// </summary>
        public static string DownloadPath = "";
        /// <summary>
        /// Physical IIS folders checked as sources of DBConfig.xml; the /ValreNix IIS application
        /// is mapped to the Focus8W folder, not to ValreNixpath.
        /// </summary>
        string DradeVelpath = @"C:\inetpub\wwwroot\NorvaRa";
        string Focus8webpath = @"C:\inetpub\wwwroot\Focus8W";
        string ValreNixpath = @"C:\inetpub\wwwroot\ValreNix";
        public MainWindow()
        {
            // Unpacks embedded files before the window is built, so they are on disk before any
            // download starts; failures are only logged.
            ExtractResource();
            InitializeComponent();
            btnRetry.Visibility = Visibility.Hidden;
            // Must be set before the download methods below run, since they build their target
            // paths from it.
            DownloadPath = @"C:\Windows\Temp";
            String sPath = "C:\\";

            // Without C:\Version.txt both flags stay 0, so nothing is downloaded and the window
            // simply stays open.
            if (File.Exists(sPath + "\\Version.txt"))
            {
                using (StreamReader sr3 = File.OpenText(sPath + "\\Version.txt"))
                {
                    string s = "";
                    // Each line is deserialized in turn, and every non-null result overwrites both
                    // flags, so the last parsable line wins; e.g. a line with NorvaRa "1" followed
                    // by one with NorvaRa "0" leaves HavingGSTUpdate at 0.
                    while ((s = sr3.ReadLine()) != null)
                    {
                        var jsonSerialiser = new JavaScriptSerializer();
                        var objResponse = jsonSerialiser.Deserialize<ServerResponse>(s);
                        if (objResponse != null)
                        {
                            HavingGSTUpdate = Convert.ToInt32(objResponse.NorvaRa);
                            HavingLyteUpdate = Convert.ToInt32(objResponse.ValreNixSetup);
                        }
                    }
                }
            }
            // When offline, the Retry button is shown instead of starting any download.
            if (!CheckForInternetConnection())
            {
                lbldownloadstatus.Content = "Please check your internet connection";
                btnRetry.Visibility = Visibility.Visible;
            }
            else
            {
                // DradeVel goes first when both flags are set; its install step then starts the
                // ValreNix download, so the two run one after the other.
                if (HavingGSTUpdate == 1)
                {
                    downloadDradeVel();
                }
                else if (HavingLyteUpdate == 1)
                {
                    downloadValreNix();
                }
            }
        }
        /// <summary>
        /// Reports connectivity by whether a GET to a fixed HTTP endpoint opens without an
        /// exception; any failure, such as DNS or a timeout, yields false. Opening the response is
        /// enough, and nothing is read from it.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://clients3.google.com/generate_204"))
                    return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Writes each manifest resource to disk after cutting the first 16 characters from its
        /// name, e.g. "ValreNixUpdater.STARTUPAPP.exe" becomes "STARTUPAPP.exe"; the WPF and
        /// Properties resource blobs are skipped.
        /// </summary>
        public static void ExtractResource()
        {
            try
            {
                string[] allfFilesNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                foreach (string fileName in allfFilesNames)
                {
                    // A resource name shorter than 16 characters throws here, and because the
                    // catch sits outside the loop, extraction of all remaining resources stops.
                    string sFileName = fileName.Substring(16);
                    if (sFileName != "g.resources" && sFileName != "Properties.Resources.resources")
                    {
                        string temp = "";
                        // STARTUPAPP.exe and the icon go to the user temp folder; every other
                        // resource goes next to the running executable.
                        if (sFileName == "STARTUPAPP.exe" || sFileName == "valrenixLogo.ico")
                        {
                            temp = Path.GetTempPath();
                        }
                        else
                        {
                            temp = AppDomain.CurrentDomain.BaseDirectory.ToString();
                        }
                        sFileName = temp + sFileName;
                        // The existing file is deleted first because FileMode.CreateNew below
                        // throws IOException when the file already exists.
                        if (File.Exists(sFileName)) File.Delete(sFileName);
                        Stream inputStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);
                        FileStream outPut = new FileStream(sFileName, FileMode.CreateNew);

                        // Copies one byte per iteration, up to the resource stream's Length.
                        for (int i = 0; i < inputStream.Length; i++)
                            outPut.WriteByte((byte)inputStream.ReadByte());

                        outPut.Close();

                        // Every extracted file is hidden except STARTUPAPP.exe and
                        // valrenixLogo.ico.
                        if (!sFileName.Contains("STARTUPAPP"))
                        {
                            if (!sFileName.Contains("valrenixLogo"))
                            {
                                File.SetAttributes(sFileName, FileAttributes.Hidden);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " ExtractResource : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Starts an async download of NorvaRa.msi into DownloadPath and returns at once; progress
        /// and completion come back through the wcFgst handlers on the UI thread.
        /// </summary>
        private void downloadDradeVel()
        {
            string sPath = DownloadPath;
            sPath = sPath + "\\NorvaRa.msi";
            SetLog.Log("LyteUpdater.log", "Install Process: DradeVel Download Started");
            
            // A leftover MSI from an earlier run is removed first, so the existence check below
            // then passes.
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }
            using (WebClient wc = new WebClient())
            {
                if (!File.Exists(sPath))
                {
                    wc.DownloadProgressChanged += wcFgst_DownloadProgressChanged;
                    wc.DownloadFileCompleted += wcFgst_DownloadFileCompleted;
                    wc.DownloadFileAsync(new Uri("https://download.example/pc/NorvaRa.msi"), sPath);
                }
            }
        }
        /// <summary>
        /// The bar follows download progress only up to 90; above that only the label changes,
        /// leaving 95 and 100 for the completion and install steps.
        /// </summary>
        private void wcFgst_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage <= 90)
            {
                pbInstallStatus.Value = e.ProgressPercentage;
                lbldownloadstatus.Content = "DradeVel Downloading...";
            }
            else {
                lbldownloadstatus.Content = "DradeVel Installing...";
            }
        }
        /// <summary>
        /// Handles the end of the NorvaRa.msi download. A cancelled download only logs and the
        /// window stays open; an error resets the bar and closes the window; success runs
        /// InstallDradeVel synchronously on the UI thread.
        /// </summary>
        private void wcFgst_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled == true)
                {
                    SetLog.Log("LyteUpdater.log", "The download has been cancelled");
                }
                else if (e.Error != null)
                {
                    SetLog.Log("LyteUpdater.log", "Failed, Please check your internet connection");
                    pbInstallStatus.Value = 0;
                    lbldownloadstatus.Content = "Failed, Please check your internet connection";
                    Close();
                }
                else
                {
                    pbInstallStatus.Value = 95;
                    lbldownloadstatus.Content = "DradeVel Installing...";
                    SetLog.Log("LyteUpdater.log", "Install Process: DradeVel Download Completed.");
                    // InstallDradeVel may itself start the ValreNix download or shut the
                    // application down.
                    bool sResFgs = InstallDradeVel();
                } 
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " wcFgst_DownloadFileCompleted : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Removes the existing /NorvaRa IIS application and deletes its folder before
        /// reinstalling; does nothing when the folder is absent.
        /// </summary>
        private void removeDradeVel()
        {
            SetLog.Log("LyteUpdater.log", "Install Process: DradeVel remove Started.");
            string tempPath = @"C:\inetpub\wwwroot\NorvaRa";
            if (Directory.Exists(tempPath))
            {
                try
                {
                    // Any failure to unregister the application is swallowed, so folder deletion
                    // still happens.
                    using (ServerManager manager = new ServerManager())
                    {
                        Site site = manager.Sites["Default Web Site"];
                        Microsoft.Web.Administration.Application foselink = site.Applications["/NorvaRa"];
                        site.Applications.Remove(foselink);
                        manager.CommitChanges();
                    }
                }
                catch (Exception ee) { }

                try
                {
                    // Only IOException is caught here; other exceptions, such as access denied,
                    // reach InstallDradeVel's catch, which logs and closes the window.
                    Directory.Delete(tempPath, true);
                }
                catch (IOException ee) { }
            }
            SetLog.Log("LyteUpdater.log", "Install Process: DradeVel remove Completed.");
        }
        /// <summary>
        /// Installs the downloaded NorvaRa.msi: removes the old site, runs msiexec, copies
        /// DBConfig.xml in from an existing site, registers /NorvaRa in IIS, deletes the MSI, then
        /// chains to ValreNix or shuts down. Returns false and closes the window on any uncaught
        /// exception.
        /// </summary>
        private bool InstallDradeVel()
        {
            try
            {
                SetLog.Log("LyteUpdater.log", "Install Process: DradeVel Install Started.");
                removeDradeVel();
                string fullPath = DownloadPath + @"\NorvaRa.msi";
                // Quotes the MSI path so spaces in DownloadPath survive; the command becomes
                // msiexec.exe /a "C:\Windows\Temp\NorvaRa.msi" /quiet, an administrative install
                // with no UI.
                string quiet = '\u0022' + fullPath + '\u0022' + " /quiet";
                string myQuery = "msiexec.exe /a " + quiet ?? "";

                // Runs through cmd.exe /c with a hidden window; WaitForExit blocks the UI thread
                // until msiexec finishes, and success is judged only by whether the target folder
                // exists afterwards.
                ProcessStartInfo startinfo = new ProcessStartInfo("cmd.exe", "/c " + myQuery);
                Process process = new Process();
                process.StartInfo = startinfo;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
                SetLog.Log("LyteUpdater.log", "Install Process: DradeVel Installed");

                String infs1webpath = @"C:\inetpub\wwwroot\NorvaRa";
                // Without this folder after msiexec, no config is copied and no IIS application is
                // added, but the method still goes on to clean up and chain.
                if (Directory.Exists(infs1webpath))
                {
                    try
                    {
                        // Focus8W is preferred as the DBConfig.xml source, and the ValreNix folder
                        // is used only when Focus8W is absent; a failed copy is ignored.
                        if (Directory.Exists(Focus8webpath))
                        {
                            string srcPath1 = Focus8webpath + @"\bin\XMLFiles";
                            string desPath1 = infs1webpath + @"\bin\XMLFiles";
                            string sourcePath1 = System.IO.Path.Combine(srcPath1, fileName);
                            string destinationPath1 = System.IO.Path.Combine(desPath1, fileName);
                            File.Copy(sourcePath1, destinationPath1, true);
                        }
                        else if (Directory.Exists(ValreNixpath))
                        {
                            string srcPath1 = ValreNixpath + @"\bin\XMLFiles";
                            string desPath1 = infs1webpath + @"\bin\XMLFiles";
                            string sourcePath1 = System.IO.Path.Combine(srcPath1, fileName);
                            string destinationPath1 = System.IO.Path.Combine(desPath1, fileName);
                            File.Copy(sourcePath1, destinationPath1, true);
                        }
                    }
                    catch (Exception exx) { }
                    // Registers /NorvaRa under Default Web Site, pointing at the installed folder;
                    // failures are logged and the install still counts as done.
                    try
                    {
                        ServerManager serverManager = new ServerManager();
                        Site site = serverManager.Sites["Default Web Site"];
                        site.Applications.Add("/NorvaRa", @"C:\inetpub\wwwroot\NorvaRa");
                        serverManager.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                        SetLog.Log("LyteUpdater.log", " InstallDradeVel : ConmvertToApplications(NorvaRa)" + ex.Message.ToString());
                    }

                }
                pbInstallStatus.Value = 100;
                
                string fullMsiPath = DownloadPath + @"\NorvaRa.msi";
                // Both deletes target the same file while DownloadPath is C:\Windows\Temp; the
                // second one matters only if DownloadPath differs.
                if (File.Exists(fullMsiPath))
                {
                    File.Delete(fullMsiPath);
                }
                if (File.Exists(@"C:\Windows\Temp\NorvaRa.msi"))
                {
                    File.Delete(@"C:\Windows\Temp\NorvaRa.msi");
                }
                // Clearing this flag before the checks stops the ValreNix install from starting
                // DradeVel again. With HavingLyteUpdate still 1 the chain continues; otherwise
                // both flags are 0 and the application exits.
                HavingGSTUpdate = 0;
                if (HavingLyteUpdate == 1)
                {
                    downloadValreNix();
                }
                if (HavingGSTUpdate == 0 && HavingLyteUpdate == 0)
                {
                    this.Close();
                    Application.Current.Shutdown();
                }
                return true;
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " InstallDradeVel : " + ex.Message.ToString());
                Close();
                return false;
            }
        }
        /// <summary>
        /// Same pattern as downloadDradeVel, but for ValreNixSetup.zip, with completion handled by
        /// wcFLS_DownloadFileCompleted.
        /// </summary>
        private void downloadValreNix()
        {
            SetLog.Log("LyteUpdater.log", "Install Process: ValreNix Download Started.");
            
            string sPath = DownloadPath;
            sPath = sPath + "\\ValreNixSetup.zip";
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }
            using (WebClient wc = new WebClient())
            {
                if (!File.Exists(sPath))
                {
                    wc.DownloadProgressChanged += wcFLS_DownloadProgressChanged;
                    wc.DownloadFileCompleted += wcFLS_DownloadFileCompleted;
                    wc.DownloadFileAsync(new Uri("https://download.example/pc/ValreNixSetup.zip"), sPath);
                }
            }
        }
        /// <summary>
        /// Extracts every archive entry under destination with DotNetZip, keeping the entry paths;
        /// errors are logged here and not rethrown, so callers see no exception.
        /// </summary>
        private static void Unzip(string sourceFile, string destination)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(sourceFile))
                {
                    foreach (ZipEntry zipEntry in zip)
                    {
                        zipEntry.Extract(destination);
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", "Error extracting archive.\n" + ex.Message);
            }
        }
        /// <summary>
        /// Uses the same 90 percent cap as the DradeVel progress handler.
        /// </summary>
        private void wcFLS_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage <= 90)
            {
                pbInstallStatus.Value = e.ProgressPercentage;
                lbldownloadstatus.Content = "ValreNix Downloading...";
            }
            else
            {
                lbldownloadstatus.Content = "ValreNix Installing...";
            }
        }
        /// <summary>
        /// On success, unzips the archive into C:\Windows\Temp and runs three installs in a fixed
        /// order: the ValreNix site, the licence-management site, then Focus8API. Each one logs and
        /// returns false on its own failure, and the next one still runs. Cancelled and failed
        /// downloads both close the window.
        /// </summary>
        private void wcFLS_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                SetLog.Log("LyteUpdater.log", "The download has been cancelled");
                Close();
            }
            else if (e.Error != null)
            {
                SetLog.Log("LyteUpdater.log", "Failed, Please check your internet connection");
                pbInstallStatus.Value = 0;
                lbldownloadstatus.Content = "Failed, Please check your internet connection";
                Close();
            }
            else
            {
                SetLog.Log("LyteUpdater.log", "Install Process: ValreNix Download Completed.");
                pbInstallStatus.Value = 95;
                lbldownloadstatus.Content = "ValreNix Installing...";
                try
                {
                    // The MSIs read by the three install methods come from this archive; they are
                    // found only because DownloadPath is this same folder and the MSIs sit at the
                    // archive root.
                    Unzip(DownloadPath + @"\ValreNixSetup.zip", @"C:\Windows\Temp");
                }
                catch (Exception ex)
                {
                    SetLog.Log("LyteUpdater.log", " Unzip : " + ex.Message.ToString());
                }
                // This call clears HavingLyteUpdate and, depending on HavingGSTUpdate, may start
                // the DradeVel download or request application shutdown before the next two
                // installs run.
                bool sResFls = InstallValreNixSetup_ValreNixSetup();
                bool sResOnp = InstallValreNixSetup_OnPremises();
                bool sRes8API = InstallValreNixSetup_Focus8API();
                
                // Cleanup removes every MSI and archive either package may have left, both in
                // DownloadPath and in the fixed temp folder.
                string fullMsiPath = DownloadPath + @"\NorvaRa.msi";
                if (File.Exists(fullMsiPath))
                {
                    File.Delete(fullMsiPath);
                }
                if (File.Exists(@"C:\Windows\Temp\NorvaRa.msi"))
                {
                    File.Delete(@"C:\Windows\Temp\NorvaRa.msi");
                }
                string fullPath = DownloadPath + @"\ValreNixSetup.zip";
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                if (File.Exists(@"C:\Windows\Temp\ValreNixSetup.zip"))
                {
                    File.Delete(@"C:\Windows\Temp\ValreNixSetup.zip");
                }
                string fullMsiPathOP = DownloadPath + @"\LicenseManagementServicesOnPremise.msi";
                if (File.Exists(fullMsiPathOP))
                {
                    File.Delete(fullMsiPathOP);
                }
                if (File.Exists(@"C:\Windows\Temp\LicenseManagementServicesOnPremise.msi"))
                {
                    File.Delete(@"C:\Windows\Temp\LicenseManagementServicesOnPremise.msi");
                }
                string fullMsiPathF8API = DownloadPath + @"\Focus8API.msi";
                if (File.Exists(fullMsiPathF8API))
                {
                    File.Delete(fullMsiPathF8API);
                }
                if (File.Exists(@"C:\Windows\Temp\Focus8API.msi"))
                {
                    File.Delete(@"C:\Windows\Temp\Focus8API.msi");
                }
            }
        }
        /// <summary>
        /// Loads the XML into a DataSet, sets iLMM and iOnCloud to "1" in the first row of the
        /// first inferred table, and writes the whole DataSet back over the file. An empty table or
        /// a missing column throws before the write, so the file stays unchanged and the error is
        /// only logged.
        /// </summary>
        private void UpdateEnableLLM(String filePath)
        {            
            try
            {
                if (File.Exists(filePath))
                {
                    DataSet DS = new DataSet();
                    DS.Clear();
                    DS.ReadXml(filePath);
                    DS.Tables[0].Rows[0]["iLMM"] = "1";
                    DS.Tables[0].Rows[0]["iOnCloud"] = "1";
                    DS.WriteXml(filePath);
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " UpdateEnableLLM : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Edits the site's Web.config through a DataSet. In the second inferred table, any row
        /// with a cell equal to SMSUrl gets an empty value, and rows with LicenseManagementServerIP
        /// or LicenseManagementServicesIP get the fixed licence address.
        /// </summary>
        private void UpdateFocus8wConfigFile(string sXMLfilePath)
        {
            try
            {
                if (File.Exists(sXMLfilePath))
                {
                    DataSet DS = new DataSet();
                    DS.Clear();
                    DS.ReadXml(sXMLfilePath);
                    // Every cell of each row is compared, so a row is matched whichever column
                    // holds the key name. Table index 1 depends on the layout DataSet infers from
                    // this file; a different layout edits another table or throws, which is
                    // logged.
                    for (int i = 0; i < DS.Tables[1].Rows.Count; i++)
                    {
                        foreach (var item in DS.Tables[1].Rows[i].ItemArray)
                        {
                            if (item.ToString() == "SMSUrl")
                            {
                                DS.Tables[1].Rows[i]["value"] = "";
                            }
                            if (item.ToString() == "LicenseManagementServerIP")
                            {
                                DS.Tables[1].Rows[i]["value"] = "https://licence.example";
                            }
                            if (item.ToString() == "LicenseManagementServicesIP")
                            {
                                DS.Tables[1].Rows[i]["value"] = "https://licence.example";
                            }
                        }
                    }
                    DS.WriteXml(sXMLfilePath);
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " UpdateFocus8wConfigFile : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Clears the previous ValreNix deployment; the IIS application /ValreNix maps to the
        /// Focus8W folder, so both are removed when that folder exists.
        /// </summary>
        private void removeFocus8w()
        {
            string tempPath = @"C:\inetpub\wwwroot\Focus8W";
            if (Directory.Exists(tempPath))
            {
                try
                {
                    using (ServerManager manager = new ServerManager())
                    {
                        Site site = manager.Sites["Default Web Site"];
                        Microsoft.Web.Administration.Application foselink = site.Applications["/ValreNix"];
                        site.Applications.Remove(foselink);
                        manager.CommitChanges();
                    }
                }
                catch (Exception ex) { }

                try
                {
                    Directory.Delete(tempPath, true);
                }
                catch (Exception ex) { }
            }
            else
            {
                // Without the folder, a stale /ValreNix application may still be registered; a
                // match in any site triggers removal from Default Web Site.
                try
                {
                    var iisManager = new ServerManager();
                    foreach (var site in iisManager.Sites)
                    {
                        foreach (var app in site.Applications)
                        {
                            if (app.Path == "/ValreNix")
                            {
                                // Removal goes through a second ServerManager, so the Applications
                                // collection being enumerated is not modified inside the loop.
                                using (ServerManager manager = new ServerManager())
                                {
                                    Site site1 = manager.Sites["Default Web Site"];
                                    Microsoft.Web.Administration.Application foselink = site1.Applications["/ValreNix"];
                                    site1.Applications.Remove(foselink);
                                    manager.CommitChanges();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { }
                
            }
        }
        /// <summary>
        /// Installs ValreNixSetup.msi from the extracted archive: clears the old deployment, runs
        /// msiexec, and brings DBConfig.xml over from the NorvaRa site. It then enables the LMM
        /// flags, registers /ValreNix, and rewrites Web.config settings before chaining to DradeVel
        /// or shutting down.
        /// </summary>
        private bool InstallValreNixSetup_ValreNixSetup()
        {
            try
            {
                removeFocus8w();
                
                SetLog.Log("LyteUpdater.log", "Install Process: ValreNix install Started.");
                string fullPath = DownloadPath + @"\ValreNixSetup.msi";
                string quiet = '\u0022' + fullPath + '\u0022' + " /quiet";

                string myQuery = "msiexec.exe /a " + quiet ?? "";

                ProcessStartInfo startinfo = new ProcessStartInfo("cmd.exe", "/c " + myQuery);
                Process process = new Process();
                process.StartInfo = startinfo;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
                SetLog.Log("LyteUpdater.log", "Install Process: ValreNix Installed");


                String infs8wwebpath = @"C:\inetpub\wwwroot\Focus8W";
                try
                {
                    // DBConfig.xml comes from the NorvaRa site only; with no NorvaRa folder, the
                    // freshly installed copy is kept, and copy errors are ignored.
                    if (Directory.Exists(DradeVelpath))
                    {
                        string srcPath = DradeVelpath + @"\bin\XMLFiles";
                        string desPath = infs8wwebpath + @"\bin\XMLFiles";
                        string sourcePath = System.IO.Path.Combine(srcPath, fileName);
                        string destinationPath = System.IO.Path.Combine(desPath, fileName);
                        File.Copy(sourcePath, destinationPath, true);
                    }
                }
                catch (Exception ex) { }

                if (Directory.Exists(infs8wwebpath))
                {
                    try
                    {
                        // The flag update runs before registration; UpdateEnableLLM logs its own
                        // errors, so a failure there does not skip the IIS step.
                        UpdateEnableLLM(@"C:\inetpub\wwwroot\Focus8W\bin\XMLFiles\EnableLMM.xml");

                        ServerManager serverManager = new ServerManager();
                        Site site = serverManager.Sites["Default Web Site"];
                        site.Applications.Add("/ValreNix", @"C:\inetpub\wwwroot\Focus8W");
                        serverManager.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                        SetLog.Log("LyteUpdater.log", " InstallValreNix : ConmvertToApplications(ValreNix)" + ex.Message.ToString());
                    }
                    // Runs even when IIS registration failed, since it sits outside that try.
                    UpdateFocus8wConfigFile(@"C:\inetpub\wwwroot\Focus8W\Web.config");
                }
                pbInstallStatus.Value = 100;
                
                string fullMsiPath = DownloadPath + @"\ValreNixSetup.msi";
                if (File.Exists(fullMsiPath))
                {
                    File.Delete(fullMsiPath);
                }
                // Clears this package's flag so a later DradeVel install will not start ValreNix
                // again. If HavingGSTUpdate is still 1, for example after Retry started ValreNix
                // first, DradeVel is downloaded next.
                HavingLyteUpdate = 0;
                if (HavingGSTUpdate == 1)
                {
                    downloadDradeVel();
                }
                if (HavingGSTUpdate == 0 && HavingLyteUpdate == 0)
                {
                    this.Close();
                    Application.Current.Shutdown();
                }
                return true;
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " InstallValreNix : " + ex.Message.ToString());
                Close();
                return false;
            }
        }
        /// <summary>
        /// Removes the /8API application and the Focus8API folder before reinstalling; IIS errors
        /// are swallowed, and only IOException is caught on delete.
        /// </summary>
        private void removeFocus8API()
        {
            string tempPath = @"C:\inetpub\wwwroot\Focus8API";
            if (Directory.Exists(tempPath))
            {
                try
                {
                    using (ServerManager manager = new ServerManager())
                    {
                        Site site = manager.Sites["Default Web Site"];
                        Microsoft.Web.Administration.Application foselink = site.Applications["/8API"];
                        site.Applications.Remove(foselink);
                        manager.CommitChanges();
                    }
                }
                catch (Exception ex) { }

                try
                {
                    Directory.Delete(tempPath, true);
                }
                catch (IOException ex) { }
            }
        }
        /// <summary>
        /// Installs Focus8API.msi in the same way, registers it as /8API, and copies DBConfig.xml
        /// from the NorvaRa site. It neither touches the update flags nor closes the window;
        /// failures are logged and return false.
        /// </summary>
        private bool InstallValreNixSetup_Focus8API()
        {
            try
            {
                removeFocus8API();
                string fullMsiPath = DownloadPath + @"\Focus8API.msi";
                string quiet = '\u0022' + fullMsiPath + '\u0022' + " /quiet";
                string myQuery = "msiexec.exe /a " + quiet ?? "";

                ProcessStartInfo startinfo = new ProcessStartInfo("cmd.exe", "/c " + myQuery);
                Process process = new Process();
                process.StartInfo = startinfo;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
                SetLog.Log("LyteUpdater.log", "Install Process: Focus8API Installed");

                String infsiisfile = @"C:\inetpub\wwwroot\Focus8API";
                if (Directory.Exists(infsiisfile))
                {
                    try
                    {
                        ServerManager serverManager = new ServerManager();
                        Site site = serverManager.Sites["Default Web Site"];
                        site.Applications.Add("/8API", @"C:\inetpub\wwwroot\Focus8API");
                        serverManager.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // The copy runs even if the Focus8API folder is missing; File.Copy then fails and
                // the error is ignored.
                try
                {
                    if (Directory.Exists(DradeVelpath))
                    {
                        string srcPath = DradeVelpath + @"\bin\XMLFiles";
                        string desPath = infsiisfile + @"\bin\XMLFiles";
                        string sourcePath = System.IO.Path.Combine(srcPath, fileName);
                        string destinationPath = System.IO.Path.Combine(desPath, fileName);
                        File.Copy(sourcePath, destinationPath, true);
                    }
                }
                catch (Exception ex) { }

                string fullPath = DownloadPath + @"\Focus8API.msi";
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                return true;
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " InstallValreNixSetup_Focus8API : " + ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Same removal steps for the licence-management on-premise site and its IIS application of
        /// the same name.
        /// </summary>
        private void removeLicenceManagementOP()
        {
            string tempPath = @"C:\inetpub\wwwroot\LicenseManagementServicesOnPremise";
            if (Directory.Exists(tempPath))
            {
                try
                {
                    using (ServerManager manager = new ServerManager())
                    {
                        Site site = manager.Sites["Default Web Site"];
                        Microsoft.Web.Administration.Application foselink = site.Applications["/LicenseManagementServicesOnPremise"];
                        site.Applications.Remove(foselink);
                        manager.CommitChanges();
                    }
                }
                catch (Exception ex) { }

                try
                {
                    Directory.Delete(tempPath, true);
                }
                catch (IOException ex) { }
            }
        }
        /// <summary>
        /// Installs LicenseManagementServicesOnPremise.msi, registers it under the same name in
        /// IIS, points its Web.config at the licence address, and copies DBConfig.xml from the
        /// NorvaRa site.
        /// </summary>
        private bool InstallValreNixSetup_OnPremises()
        {
            try
            {
                removeLicenceManagementOP();
                string fullMsiPath = DownloadPath + @"\LicenseManagementServicesOnPremise.msi";
                string quiet = '\u0022' + fullMsiPath + '\u0022' + " /quiet";
                string myQuery = "msiexec.exe /a " + quiet ?? "";

                ProcessStartInfo startinfo = new ProcessStartInfo("cmd.exe", "/c " + myQuery);
                Process process = new Process();
                process.StartInfo = startinfo;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
                SetLog.Log("LyteUpdater.log", "Install Process: Focus Licence Management On Primises Installed");

                String infsOPfile = @"C:\inetpub\wwwroot\LicenseManagementServicesOnPremise";
                if (Directory.Exists(infsOPfile))
                {
                    try
                    {
                        ServerManager serverManager = new ServerManager();
                        Site site = serverManager.Sites["Default Web Site"];
                        site.Applications.Add("/LicenseManagementServicesOnPremise", @"C:\inetpub\wwwroot\LicenseManagementServicesOnPremise");
                        serverManager.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // Called whether or not the folder exists; UpdateLMOPConfigFile does nothing when
                // the file is absent.
                UpdateLMOPConfigFile(@"C:\inetpub\wwwroot\LicenseManagementServicesOnPremise\Web.config");
                try
                {
                    if (Directory.Exists(DradeVelpath))
                    {
                        string srcPath = DradeVelpath + @"\bin\XMLFiles";
                        string desPath = infsOPfile + @"\bin\XMLFiles";
                        string sourcePath = System.IO.Path.Combine(srcPath, fileName);
                        string destinationPath = System.IO.Path.Combine(desPath, fileName);
                        File.Copy(sourcePath, destinationPath, true);
                    }
                }
                catch (Exception ex) { }

                string fullPath = DownloadPath + @"\LicenseManagementServicesOnPremise.msi";
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                return true;
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " InstallValreNixSetup_OnPremises : " + ex.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Same cell-matching edit as UpdateFocus8wConfigFile, but on the fourth inferred table and
        /// only for LicenseManagementServicesIP.
        /// </summary>
        private void UpdateLMOPConfigFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    DataSet DS = new DataSet();
                    DS.Clear();
                    DS.ReadXml(filePath);
                    for (int i = 0; i < DS.Tables[3].Rows.Count; i++)
                    {
                        foreach (var item in DS.Tables[3].Rows[i].ItemArray)
                        {
                            if (item.ToString() == "LicenseManagementServicesIP")
                            {
                                DS.Tables[3].Rows[i]["value"] = "https://licence.example";
                            }
                        }
                    }
                    DS.WriteXml(filePath);
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("LyteUpdater.log", " UpdateLMOPConfigFile : " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Appends timestamped lines to a per-day text file in a LyteUpdater folder under the user
        /// temp path, creating the folder on first use.
        /// </summary>
        public static class SetLog
        {
            public static void Log(string LogName, string content)
            {
                string sPath = System.IO.Path.GetTempPath();
                // The short date's slashes become dashes so the date can form part of a file name;
                // the culture's date format decides the exact name, and each new date starts a new
                // file.
                string sLogName = LogName + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt";

                if (!Directory.Exists(sPath + "LyteUpdater"))
                {
                    Directory.CreateDirectory(sPath + "LyteUpdater");
                }
                // OpenOrCreate plus the seek to the end makes each call append instead of
                // overwrite. There is no try/catch, so an I/O failure here reaches the caller,
                // including callers already inside a catch block.
                FileStream LogFile = new FileStream(sPath + "LyteUpdater" + @"\" + sLogName, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter SWLogFile = new StreamWriter(LogFile);

                SWLogFile.BaseStream.Seek(0, SeekOrigin.End);
                SWLogFile.WriteLine(DateTime.Now.ToString() + " - " + content);
                SWLogFile.Flush();
                SWLogFile.Close();

            }
        }

        /// <summary>
        /// Retries only the ValreNix download, without checking HavingGSTUpdate or
        /// HavingLyteUpdate; when still offline, it keeps the button visible.
        /// </summary>
        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            if (CheckForInternetConnection())
            {
                downloadValreNix();
            }
            else{
                lbldownloadstatus.Content = "Please check your internet connection";
                btnRetry.Visibility = Visibility.Visible;
            }
        }
    }
}
