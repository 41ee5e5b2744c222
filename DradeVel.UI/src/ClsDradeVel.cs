/*
 * Provides the GST module's start-up checks and maintenance helpers for the company held in
 * Application.Current.Properties["CompId"]. Most methods read or update the cGST_Preferences table
 * for the current year through the shared objBLReg member, and they report failures through the
 * shared sError member, so an error message can carry over from one call to the next. CheckVersion
 * reports whether that table and its sPatchVersion column exist, and AskToTakeBackUp turns that
 * result into a backup prompt. CheckVersionInfoUpdate writes the patch version only when
 * IsitServer decides this machine hosts the server. CreateBatchFile writes and starts a script
 * that ends this process, copies files from the GST8 folder over the running ones and starts the
 * program again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.IO.Compression;
using System.Diagnostics;
using System.Web.Script.Serialization;
using System.Net.Security;
using DradeVel.UI;
using IDName = Focus.Common.DataStructs.IdNamePair;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {

        /// <summary>
        /// Builds the new-returns grid, passing it an empty id array.
        /// </summary>
        public grdNewGSTReturns NewReturns()
        {
            return new grdNewGSTReturns(new int[0]);
        }


        /// <summary>
        /// Returns true when the return type iTypeId can be opened. GSTR1 and GSTR1A need at least
        /// one mapped sales section, GSTR2 needs at least one mapped purchase section, and GSTR4
        /// needs saved GST preferences. Any other type id passes without a check. Every failure,
        /// including an exception thrown by the data calls, shows a message box and returns false.
        /// </summary>
        public bool CheckConditions(int iTypeId)
        {
            try
            {
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                string sError = string.Empty;
                BL_General objGen = new BL_General();
                BLPreferences objBlpref = new BLPreferences();
                // GSTR1 and GSTR1A share the same sales check.
                if (iTypeId == (int)gridType.GSTR1 || iTypeId == (int)gridType.GSTR1A)
                {
                    // The voucher types are looked up from this fixed list of base voucher type
                    // ids. A null result means the lookup failed, and sError then holds the reason
                    // to show.
                    List<IDName> lstSalV = objGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424,1792,3840,4096,4608,4864", ref sError, 0);
                    if (lstSalV == null)
                    {
                        FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    // A section mapping counts only when its voucher type is one of the sales
                    // types found above and its section name is not one of the three excluded
                    // names. If GetSectionsData returns null, the Where call throws, and the catch
                    // below reports the error.
                    var objVmap = objBlpref.GetSectionsData(iCompId, ref sError).Where(p1 => lstSalV.Any(p2 => p2.ID == p1.iVoucherType && p1.sSectionName != "CN-Purchase" && p1.sSectionName != "DN-Sales" && p1.sSectionName != "CDNURPur")).ToList();
                    // Fails when there are no qualifying mappings, even if sales voucher types
                    // exist.
                    if (!(objVmap.Count > 0))
                    {
                        FMessageBox.Show("No Sales vouchers are mapped in Voucher Mapping screen under preferences level.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else if (iTypeId == (int)gridType.GSTR2)
                {
                    // Mappings with an empty section name are dropped before the purchase filter
                    // runs. The sales branch does not do this.
                    var objVmap = objBlpref.GetSectionsData(iCompId, ref sError).Where(x => x.sSectionName != "").ToList();
                    List<IDName> lstPurV = objGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192,3840,4096", ref sError, 0);
                    if (lstPurV == null)
                    {
                        FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    // This works like the sales filter, but uses a different set of base types and
                    // a different set of excluded section names.
                    var strPur = objVmap.Where(p1 => lstPurV.Any(p2 => p2.ID == p1.iVoucherType && p1.sSectionName != "DN-Purchase" && p1.sSectionName != "CN-Sales" && p1.sSectionName != "CDNURSal")).ToList();
                    if (!(strPur.Count > 0))
                    {
                        FMessageBox.Show("No Purchases vouchers are mapped in Voucher Mapping screen under preferences level.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else if (iTypeId == (int)gridType.GSTR4)
                {
                    // This object is replaced right away by the result of GetPreferencesDetails.
                    GSTPreferences objGSTPref = new GSTPreferences();
                    int iYearId = GetiYearID.iYearID;
                    int iCompId1 = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    objGSTPref = objBlpref.GetPreferencesDetails(iCompId1, iYearId, ref sError);
                    // When no preferences are returned (null), the check is skipped and the method
                    // still returns true. Only a record whose iCDId is zero or negative blocks
                    // GSTR4.
                    if (objGSTPref != null)
                    {
                        if (objGSTPref.iCDId <= 0)
                        {
                            FMessageBox.Show("First save GST preferences.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Stamps the current company code and company id onto the cGST_Preferences rows for the
        /// current year. It does this only when such rows exist, so on a company with no
        /// preferences row nothing is written.
        /// </summary>
        public void UpdateComCodeId()
        {
            try
            {
                BL_Registry objBL_Reg = new BL_Registry();
                BL_DateTime objDateTime = new BL_DateTime();
                int iDate = objDateTime.StringToIntDate(System.DateTime.Now.ToString("yyyy-MM-dd"));
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                // The company code is derived from the numeric company id. It is used below inside
                // a quoted SQL literal.
                string sCCode = FConvert.CompanyCodeFromId(iCompId);
                // This resets the shared sError member, so the check after the update sees only
                // errors from this call.
                sError = string.Empty;


                string sqlTable = "select * from cGST_Preferences where iYearId=" + GetiYearID.iYearID.ToString() + "";
                DataSet dtTable = objBL_Reg.GetData(sqlTable,ref sError, iCompId);
                if (dtTable != null)
                {
                    if (dtTable.Tables[0].Rows.Count > 0)
                    {
                        // Single quotes in the code are doubled so the value stays inside its SQL
                        // string literal. A null code is written as an empty string. Every row for
                        // the year is updated, not just the first.
                        int dt = objBL_Reg.GetExecute(" update cGST_Preferences set sCompanyCode='" + (sCCode ?? string.Empty).Replace("'", "''") + "',iCompanyId=" + iCompId.ToString() + " where iYearId=" + GetiYearID.iYearID.ToString() + " ",ref sError, iCompId);
                        // Update failures are logged only. The user is not shown a message for
                        // them.
                        if (!string.IsNullOrEmpty(sError))
                        {
                            FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] UpdateComCodeId : " + sError);
                        }
                    }
                }               
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);               
            }
        }

        /// <summary>
        /// Records sVersion, together with the company id and company code, in cGST_Preferences. It
        /// does this only when the code runs as the server. Client machines, and machines where the
        /// server check fails (iIPId -1), change nothing.
        /// </summary>
        public void CheckVersionInfoUpdate(int iCompId, string sVersion)
        {
            try
            {
                int iIPId = -1; 
                // AppDomainAppId is null outside an ASP.NET host. In that case, the desktop
                // instance asks IsitServer whether this machine is the configured server. A
                // web-hosted instance is always treated as the server.
                if (System.Web.HttpRuntime.AppDomainAppId == null)
                {
                    iIPId = IsitServer();
                }
                else
                {
                    iIPId = 1;
                }

                if (iIPId == 1)
                {
                    int Yearid = FConvert.GetYearId(iCompId);
                    string sCCode = FConvert.CompanyCodeFromId(iCompId);
                    sError = string.Empty;
                    // The existence check uses GetiYearID.iYearID, but the update below filters on
                    // the year id returned by FConvert.GetYearId for iCompId.
                    string strData = "select iCompanyId,sPatchVersion from cGST_Preferences where iYearId=" + GetiYearID.iYearID.ToString() + "";
                    DataSet dtTable = objBLReg.GetData(strData, ref sError, iCompId);
                    if (dtTable != null)
                    {
                        if (dtTable.Tables[0].Rows.Count > 0)
                        {
                            // Single quotes in the version and code are doubled so they stay
                            // inside their SQL literals. A null version or code is stored as an
                            // empty string.
                            strData = "update cGST_Preferences set sPatchVersion='" + (sVersion ?? string.Empty).Replace("'", "''") + "',iCompanyId = " + iCompId.ToString() + ",sCompanyCode = '" + (sCCode ?? string.Empty).Replace("'", "''") + "' where iYearId=" + Yearid.ToString();
                            int i = objBLReg.GetExecute(strData, ref sError, iCompId);
                        }
                    }
                    // This also logs an error left by the select when it returned no DataSet.
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] CheckVersionInfoUpdate : " + sError);
                    }

                }
            }
            catch (Exception e)
            {
                // Under a web host there is no desktop to show a message box, so the exception is
                // only written to the log.
                if (System.Web.HttpRuntime.AppDomainAppId != null)
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] CheckVersionInfoUpdate : " + e.Message);
                }
                else
                {
                    FMessageBox.Show(e.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Returns the stored sPatchVersion for the current company's year. It returns an empty
        /// string when the query returns no DataSet, when there are no rows, or when an exception
        /// occurs. Exceptions are logged, not shown.
        /// </summary>
        public string GSTVersion()
        {
            string sGSTPatchnVersion = string.Empty;
            try
            {
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                int iYearId = FConvert.GetYearId(iCompId);
                
                string strData = "select sPatchVersion from cGST_Preferences where iYearId=" + iYearId.ToString() + "";
                DataSet dtTable = objBLReg.GetData(strData, ref sError, iCompId);
                if (dtTable != null)
                {
                    if (dtTable.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is read. A database NULL becomes an empty string
                        // through Convert.ToString.
                        sGSTPatchnVersion = Convert.ToString(dtTable.Tables[0].Rows[0]["sPatchVersion"]);                        
                    }
                }
                return sGSTPatchnVersion;
            }
            catch (Exception e)
            {
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] GSTPatchVersion : " + e.Message);
                return sGSTPatchnVersion;
            }
        }

        /// <summary>
        /// Returns 1 when this machine is the configured server, 0 when it is a client or the
        /// settings file is missing, and -1 on failure. The settings are read from
        /// ERPXML\ServerSettings.xml under the application's base directory.
        /// </summary>
        public int IsitServer()
        {
            try
            {
                int IP_ID = GetServerIP_ServerSettings(AppDomain.CurrentDomain.BaseDirectory.ToString() + "ERPXML\\ServerSettings.xml");
                return IP_ID;
            }
            catch (Exception e)
            {
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] IsitServer : " + e.Message);
                return -1;
            }
        }
        private int GetServerIP_ServerSettings(string sXMLfilePath)
        {
            try
            {
                if (File.Exists(sXMLfilePath))
                {
                    DataSet ds = new DataSet();
                    ds.Clear();
                    ds.ReadXml(sXMLfilePath);
                    // The server address is taken by position: the third column of the first row
                    // of the first table the XML loads into.
                    string ServerIP = ds.Tables[0].Rows[0].ItemArray[2].ToString();
                    if (ServerIP.Contains(":"))
                    {
                        ServerIP = ServerIP.Substring(0, ServerIP.IndexOf(":"));
                    }
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " Serveripin_ServerSettings.xml : " + ServerIP);

                    string nIP = string.Empty;
                    var host = Dns.GetHostEntry(Dns.GetHostName());
                    // Only IPv4 addresses are considered. The loop stops at the first one whose
                    // text contains "192". If none does, nIP ends as the last IPv4 address in the
                    // list, or stays empty when there is none.
                    foreach (var ip in host.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            nIP = ip.ToString();
                            if (nIP.Contains("192"))
                            {
                                break;
                            }
                        }
                    }
                    if ((ServerIP == nIP) || (ServerIP == "localhost") || (ServerIP == "127.0.0.1"))
                    {
                        return 1;   //Server System 
                    }
                    // These settings change ServicePointManager for the whole process. They remain
                    // in effect after this method returns.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    // Asks a public IP lookup service for this machine's external address. This
                    // catches a server that is configured by its public IP. A network failure here
                    // ends in the catch, which returns -1 instead of 0.
                    string externalIP = (new WebClient().DownloadString("http://ipinfo.io/ip")).Trim();
                    if (ServerIP == externalIP)
                        return 1;
                }
                //client system
                return 0;
            }
            catch (Exception e)
            {
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] IsitServer : " + e.Message);
                return -1;
            }
        }
                
        /// <summary>
        /// Returns false when the GST tables cannot be checked, or when they are missing and the
        /// user does not confirm a backup. Otherwise it returns true. Here, "missing" means
        /// CheckVersion returned 0 because cGST_Preferences or its sPatchVersion column does not
        /// exist yet.
        /// </summary>
        public bool AskToTakeBackUp()
        {
            
            // The shared sError member receives the failure reason that is shown below.
            int result = CheckVersion(ref sError);
            if (result == -1)
            {
                FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            else if (result == 0)
            {
                FDtlsMessgebox _DtlsMesBox = new FDtlsMessgebox();
                _DtlsMesBox.AddOption("Yes", "It will show GST Preferences screen");
                _DtlsMesBox.AddOption("No", "Return to Focus");
                _DtlsMesBox.Show("DradeVel", "Have you taken the Focus backup?", " Else Select No", false, true);
                // Option 0 is the first option added ("Yes"). Choosing "No", or closing the dialog
                // without a selection, counts as not having a backup.
                if (_DtlsMesBox.SelectedOption != 0)
                {
                    FMessageBox.Show("Please take the Focus Backup.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Returns 1 when cGST_Preferences and a column matching "%sPatchVersion%" both exist, 0 as
        /// soon as either is missing, and -1 when a query fails or throws. On -1, strError receives
        /// the reason.
        /// </summary>
        public int CheckVersion(ref string strError)
        {
            int value = -1;
            try
            {
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                // This local sError hides the shared member, so the query errors collected here
                // reach the caller only through strError.
                string sError = string.Empty;
                BL_General objGen = new BL_General();
                //CHECK PREFERENCES TABLE
                string sqlTable = "SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_Preferences'";
                DataSet dtTable = objBLReg.GetData(sqlTable,ref sError, iCompId);
                if (dtTable != null)
                {
                    // A null DataSet means the query itself failed, which is different from the
                    // table being absent (zero rows).
                    if (dtTable.Tables[0].Rows.Count > 0) value = 1; else return 0;
                }
                else { strError = sError; return -1; }

                //CHECK VERSION COLUMN
                sqlTable = "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '%sPatchVersion%' and  TABLE_NAME = 'cGST_Preferences'";
                dtTable = objBLReg.GetData(sqlTable,ref sError, iCompId);
                if (dtTable != null)
                {
                    if (dtTable.Tables[0].Rows.Count > 0) value = 1; else return 0;
                }
                else { strError = sError; return -1; }

            }
            catch (Exception e)
            {
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] CheckVersion : " + e.Message);
                strError = e.Message.ToString();
                return -1;
            }
            return value;
        }

        /// <summary>
        /// Returns true only when the company's master revision number for the current year is 830
        /// or more. It returns false when no row is found or the query fails. Exceptions are shown
        /// to the user and give false.
        /// </summary>
        public bool CheckLatestPatch()
        {
            try
            {

                //check Patch version
                bool bCheckVersion = false;
                int iMasterRev = 0;
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                string qry = "select m.iRevisionNumber from tCore_Company_Details t join mCore_Company m on t.iCompanyId=m.iCompanyId where t.iYearId = " + GetiYearID.iYearID.ToString();
                DataSet dtTable = objBLReg.GetData(qry, ref sError, iCompId);
                if (dtTable != null)
                {
                    if (dtTable.Tables[0].Rows.Count > 0)
                    {
                        // Only the first joined row is read.
                        iMasterRev = Convert.ToInt32(dtTable.Tables[0].Rows[0]["iRevisionNumber"]);
                        if (iMasterRev >= 830)  //patch rev no  
                        {
                            bCheckVersion = true;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [ClsDradeVel] CheckLatestPatch : " + sError);
                }
                return bCheckVersion;
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);               
                return false;
            }
        }

        /// <summary>
        /// Builds the GST preferences grid, passing it a one-element int array (element 0) and an
        /// empty string.
        /// </summary>
        public grdPreferences GSTPreferences()
        {
            return new grdPreferences(new int[1], "");
        }



        /// <summary>
        /// Wraps a path in double quotes only when it contains a space, and returns an empty string
        /// for null or empty input. For example, C:\My Apps\x.exe becomes "C:\My Apps\x.exe", while
        /// C:\Apps\x.exe is returned unchanged.
        /// </summary>
        public string AddQuotesIfRequired(string path)
        {
            return !string.IsNullOrEmpty(path) ? path.Contains(" ") ? "\"" + path + "\"" : path : string.Empty;
        }
        /// <summary>
        /// Writes GSTFiles.bat in the application folder and starts it. The script force-ends this
        /// process, waits 5 seconds, copies each listed file from the GST8 subfolder over its copy
        /// in the application folder, waits 10 seconds and then launches the executable again. The
        /// process has to end first so that DLLs this process has loaded can be overwritten. Errors
        /// are written to the "BeldaVikDownload" log.
        /// </summary>
        public void CreateBatchFile()
        {
            try
            {
                string sError = string.Empty;
                string spath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\GSTFiles.bat";                
                Process p;               

                //create bat file
                if (!File.Exists(spath))
                {                    
                    // If the file is missing, an empty file is created; if it exists, it is
                    // deleted. In both cases the StreamWriter below creates the file afresh and
                    // writes the whole script.
                    using (FileStream fs = File.Create(spath))
                    {
                        fs.Close();
                    }
                }
                else
                {
                    File.Delete(spath);
                }

                //copy files
                using (StreamWriter writer = new StreamWriter(spath))
                {
                    //close the running exe
                    String sExe = Process.GetCurrentProcess().ProcessName;
                    // The image name is the current process name plus ".exe", so the script ends
                    // every running instance with that name, not only this one.
                    writer.WriteLine("taskkill /f /im \"" + sExe + ".exe\"");

                    // This pause gives the ended process time to release its file handles before
                    // the copies start.
                    writer.WriteLine("timeout /t 5 > nul");
                    
                    //copy exe's and dll

                    string source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Focus.Taxpayer.BL.dll";
                    string target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Focus.Taxpayer.BL.dll";
                    // Source and target are quoted so that paths containing spaces, such as
                    // "HSN_SAC List Complete.xlsx" or "Port Codes.xlsx", stay single arguments to
                    // copy.
                    string outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);


                    
                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DradeVel.BL.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVel.BL.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DradeVel.DataStructs.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVel.DataStructs.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DradeVel.Help.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVel.Help.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DradeVel.UI.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVel.UI.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Focus.GSTN.API.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Focus.GSTN.API.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);


                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\TelsaRix.Schema.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\TelsaRix.Schema.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);
                  
                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Focus.JGT.BL.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Focus.JGT.BL.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\GSTR_4_Offline_Utility_v3.0.xls";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\GSTR_4_Offline_Utility_v3.0.xls";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\GSTR1_Excel_Workbook_Template_V2.0.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\GSTR1_Excel_Workbook_Template_V2.0.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DradeVelR2B_Reconciliation_Report.xlsx";
                    // The target name differs from the source name, so this copy also renames the
                    // file.
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Focus_GSTR2B_Reconciliation_Report.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DradeVelR2B_Reconciliation_Quarter_Report.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Focus_GSTR2B_Reconciliation_Quarter_Report.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\GSTR2_Excel_Workbook_TemplateNew_V1.1.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\GSTR2_Excel_Workbook_TemplateNew_V1.1.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\EWB_Preparation_Tool.xlsm";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\EWB_Preparation_Tool.xlsm";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\All_India_pincodes.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\All_India_pincodes.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\HSN_SAC List Complete.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\HSN_SAC List Complete.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Port Codes.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Port Codes.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

              
                    

                    //GSTR9
                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Yearly_Excel_GSTR9.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Yearly_Excel_GSTR9.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Monthly_comparison_GSTR9.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Monthly_comparison_GSTR9.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Yearly_Excel_GSTR9A.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Yearly_Excel_GSTR9A.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);


                    //GSTR9A
                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\GSTR_9a_Offline_Utility.xlsm";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\GSTR_9a_Offline_Utility.xlsm";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Monthly_comparison_GSTR9A.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Monthly_comparison_GSTR9A.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Ret1_ANX1_Excel_Workbook_Template.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Ret1_ANX1_Excel_Workbook_Template.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\Ret1_PurchaseRegister_Template V1.0.xlsx";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Ret1_PurchaseRegister_Template V1.0.xlsx";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    //Client First Time Installation Work
                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\ClosedXML.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\ClosedXML.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\DocumentFormat.OpenXml.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DocumentFormat.OpenXml.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\FastMember.Signed.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\FastMember.Signed.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\QRCoder.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\QRCoder.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\GST8\BarcodeLib.dll";
                    target = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\BarcodeLib.dll";
                    outputFile = "copy" + " \"" + source + "\"" + " " + "\"" + target + "\"";
                    writer.WriteLine(outputFile);

                    writer.WriteLine("timeout /t 10 > nul");

                    //restart the exe
                    source = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + sExe + ".exe";
                    target = "\"" + source + "\"";
                    // The last line starts the executable from the application folder, quoted
                    // because the path may contain spaces.
                    writer.WriteLine(target);
                       

                }

                // The batch runs separately and ends this process through taskkill, so callers
                // should not count on code after this call finishing.
                p = Process.Start(spath);
            }
            catch (Exception e)
            {
                SetLog.Log("BeldaVikDownload", System.DateTime.Now.ToString() + " CreateBatchFile :" + e.Message);               
            }
        }

        /// <summary>
        /// Decides whether the GSTR4 screen may open, returning 1, 2 or 3 to allow it and -1 to
        /// refuse. 1 means iTag is -1 or greater. 2 means the taxpayer type is 1, 11 or 12. 3 means
        /// the user chose Yes at the warning. -1 covers missing preferences, a refusal at the
        /// prompt and an exception, and an exception's message goes to the shared sError member.
        /// </summary>
        public int GetCompoundTaxPayerEnableStatus(ref string strError)
        {
            try
            {
                int enable_status = -1;
                int iYearId = GetiYearID.iYearID;
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                GSTPreferences objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                if (objGSTPref != null)
                {
                    // This check comes before the taxpayer type, so any record with iTag of -1 or
                    // greater opens the screen without a prompt.
                    if (objGSTPref.iTag > -1)
                    {
                        enable_status = 1;
                        return enable_status;
                    }



                    // For example, iTypeofTaxPayer 11 gives 2, while 5 leads to the confirmation
                    // dialog.
                    if (objGSTPref.iTypeofTaxPayer == 1 || objGSTPref.iTypeofTaxPayer == 11 || objGSTPref.iTypeofTaxPayer == 12) // GST CMP-02 for Composite Taxpayers
                    {
                        enable_status = 2;      //enable gst feature
                    }
                    else
                    {
                        FDtlsMessgebox _DtlsMesBox = new FDtlsMessgebox();
                        _DtlsMesBox.AddOption("Yes", "It will show GSTR4 screen");
                        _DtlsMesBox.AddOption("No", "Return to Focus");
                        _DtlsMesBox.Show("DradeVel", "This form is only for Compounding Tax payer. Do you want to proceed?", " Else Select No", false, true);
                        // Option 0 is "Yes". Choosing "No", or closing the dialog, leaves the
                        // status at -1.
                        if (_DtlsMesBox.SelectedOption == 0)
                        {
                            enable_status = 3;
                        }
                    }
                }
                return enable_status;
            }
            catch (Exception e)
            {
                FConvert.LogFile("BeldaVikBL.log", System.DateTime.Now.ToString() + " [ClsDradeVel] IsGSTUnitsExists : " + e.Message);
                sError = e.Message;
                return -1;
            }
        }
    }

}
