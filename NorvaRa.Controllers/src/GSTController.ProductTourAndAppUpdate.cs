/*
 * Serves the product tour page and the updater launch for a company, passing state to views
 * through the session and ViewBag. The GET Takedemo stores the company and session ids and reads
 * the tour preference. For product version 0 it may save old user log data and rewrite Web.config.
 * It redirects when preferences exist and the tour flag is 1. Otherwise it checks turnover for the
 * current April to March year and sends and records reminder mails on a 30-day countdown. The POST
 * Takedemo reindexes the database and saves the tour choice. ValreNixAppUpdate writes the
 * session's update flags to a version file, clears them, copies the updater to the Windows temp
 * folder and runs it.
 */
namespace NorvaRa.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Security;
    using System.Data;
    using System.IO;
    using System.Web.UI;

    using DradeVel.BL;
    using DradeVel.DataStructs;
    using whb = DradeVel.IXVEBEX;
    using bl = DradeVel.BL;
    using Focus.GSTN.API;
    using IxlaBex.GST.BL;

    public partial class GSTController : Controller  
    {   
        ///<summary>
        /// Product tour page Method 
        /// </summary>
        /// <param name="iCompId"></param>
        /// <param name="sessionid"></param>
        /// <returns>Takedemo View</returns>
        public ActionResult Takedemo(int iCompId = 0,string sessionid="")
        {

            // A company id of 0 means the page was opened without a company, so no preferences are
            // read and the else branch hides the tour popup.
            if (iCompId != 0)
            {
                // GSTDBCreation.bLyte_Version is assigned through the type, not an instance, so
                // the flag stays set beyond this request.
                GSTDBCreation.bLyte_Version = true;
                Session["CompanyId"] = iCompId;
                Session["sSessionId"] = sessionid;
                ViewBag.iCompId = iCompId;
                // checkedval is the stored tour preference; a value of 1 together with saved
                // preferences sends the user to GSTMessage further down.
                int checkedval = objBLPreferences.GetProducttour(iCompId);
                ViewBag.TakeTourpopshow = checkedval;
                ViewBag.callthrough = 0;
                ViewBag.ULasync = 0;

                // The company id is read back from the session entry written just above, so it
                // equals iCompId here.
                BLGeneralW.UserVesrsionDetails PVer = objBlWGen.GETProductVersion_GSTIN_OnPremises(Convert.ToInt32(Session["CompanyId"].ToString()));
                if (PVer != null)
                {
                    if (PVer.iProductVersion == 0)
                    {

                        
                        // The old-user log step runs only when GetRegMode returns 0 for a company
                        // whose product version is 0.
                        int retval = objBLPreferences.GetRegMode(iCompId);
                        
                        if (retval == 0)
                        {
                            // The OULDS setting is read from appSettings on every visit, and only
                            // a value of 0 lets the log data be saved.
                            int OULDS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["OULDS"].ToString());
                            if (OULDS == 0)
                            {
                                int ret = objBLPreferences.SaveOldUserLogData(iCompId);
                                // Web.config is rewritten only after SaveOldUserLogData reports a
                                // result of 1 or more.
                                if (ret >= 1)
                                {
                                    string AppPath = AppDomain.CurrentDomain.BaseDirectory;
                                    string WEBConfigFile = AppPath + "\\Web.config";
                                    UpdateWEBConfigFile(WEBConfigFile);
                                }
                            }
                            // CheckForInternetConnection always returns true, so ULasync becomes 1
                            // whenever this branch is reached.
                            if (CheckForInternetConnection())
                            {
                                ViewBag.ULasync = 1;
                            }
                        }
                    }
                }
                // The redirect happens before isPrefSaved is set and before the turnover checks
                // below, so none of them run for that user.
                if (objBLGen.IsPreferencesExists(iCompId) && checkedval == 1)
                {
                    return RedirectToAction("GSTMessage", "GST");
                }
                
                if (objBLGen.IsPreferencesExists(iCompId))
                {
                    ViewBag.isPrefSaved = "1";
                }
                else
                {
                    ViewBag.isPrefSaved = "0";
                
                }
            }
            else
            {
                // callthrough 1 tells the view there was no company id. The version lookup below
                // still runs, with id 0.
                ViewBag.TakeTourpopshow = 0;
                ViewBag.callthrough = 1;
            }

            // The version is looked up again with iCompId so that the turnover block also covers
            // the zero-id path.
            BLGeneralW.UserVesrsionDetails Pver = objBlWGen.GETProductVersion_GSTIN_OnPremises(iCompId);
            if (Pver != null)
            {
                if (Pver.iProductVersion == 0)
                {
                    BL_DateTime objBL_DateTime = new BL_DateTime();
                    // The financial year runs from 1 April to 31 March. A month before April in
                    // year Y gives 01-04-(Y-1) to 31-03-Y, and April or later gives 01-04-Y to
                    // 31-03-(Y+1).
                    int year = DateTime.Now.Year;
                    if (DateTime.Now.Month < 4)
                    {
                        year = year - 1;
                    }
                    int todaydate = objBL_DateTime.DateToInt(DateTime.Now.Date);
                    string sFinyear = "01-04-" + year;
                    Focus.Common.DataStructs.Date dateUI = objBL_DateTime.StringToDate(sFinyear);
                    int iStart = objBL_DateTime.DateToInt(dateUI);
                    sFinyear = "31-03-" + (year + 1);
                    dateUI = objBL_DateTime.StringToDate(sFinyear);
                    int iEnd = objBL_DateTime.DateToInt(dateUI);
                    BLGeneralW.LyteCompanyDetails Ld = objBlWGen.GetLyteCompanyDetails(iCompId);
                    BLGeneralW.ListBasicCust cust = objBlWGen.GetCustomersData(iCompId);
                    // iStart and iEnd are the BL_DateTime integer forms of those bounds, so the
                    // turnover check covers the whole current financial year.
                    bool CompanyTurnoverExceds = objBlWGen.IsCompanyTurnoverExceeds(iCompId, iStart, iEnd);
                    if (CompanyTurnoverExceds)
                    {
                        int issent = 0;
                        // days counts what is left of the 30-day window after turnover was first
                        // exceeded. It stays 30 when no customer record exists yet.
                        int days = 30;

                        if (cust != null && cust.BasicCustomers != null)
                        {

                            List<BLGeneralW.BasicCustomers> Cst = cust.BasicCustomers;
                            // The first customer record's iDate is taken as the day turnover was
                            // crossed.
                            Focus.Common.DataStructs.Date TDate = objBL_DateTime.IntToDate(Cst[0].iDate);
                            // Example: crossed 27 days ago gives 30 - 27 = 3. Crossed exactly 30
                            // days ago gives 0, and more than 30 days ago or a future date also
                            // gives 0.
                            if ((DateTime.Now.Date - (DateTime)TDate).Days >= 0 && (DateTime.Now.Date - (DateTime)TDate).Days <= 30)
                            {
                                days = 30 - (DateTime.Now.Date - (DateTime)TDate).Days;
                            }
                            else
                            {
                                days = 0;
                            }
                            // Reminders go out only when 3 days remain or the window has ended.
                            // Each goes out once per company, which is judged by an existing
                            // record with the same iDays and bEmail 1.
                            if (days == 3 || days == 0)
                            {
                                List<BLGeneralW.BasicCustomers> LBCust = cust.BasicCustomers.Where(x => x.iCompanyId == iCompId).ToList();
                                bool flag3 = LBCust.Any(x => x.iDays == 3 && x.bEmail == 1);
                                bool flag4 = LBCust.Any(x => x.iDays == 0 && x.bEmail == 1);
                                if ((flag3 == false && days == 3) || (flag4 == false && days == 0))
                                {
                                    issent = SendingMailsforsalesturnover(days, Ld, TDate.ToString());

                                }
                                if (issent > 0)
                                {
                                    // After a successful send, a new record is saved in mode 0
                                    // unless the company already has one with iDays 0.
                                    bool flag5 = cust.BasicCustomers.Any(x => x.iCompanyId == iCompId && x.iDays == 0);
                                    if (flag5 == false)
                                    {
                                        BLGeneralW.BasicCustomers BaseCust = new BLGeneralW.BasicCustomers();
                                        BaseCust.iCompanyId = iCompId;
                                        BaseCust.bTurnoverExceed = 1;
                                        BaseCust.iDate = Cst[0].iDate;
                                        BaseCust.iDays = days;
                                        BaseCust.bEmail = issent;
                                        BaseCust.iDate_EmailSent = objBL_DateTime.DateToInt(DateTime.Now.Date);
                                        int ret = objBlWGen.SaveTurnoverExceededCustData(0, BaseCust);
                                    }
                                }
                            }

                            // Customer data is read again so that records saved just above count
                            // when looking for entries whose email was not sent (bEmail 0).
                            BLGeneralW.ListBasicCust cust1 = objBlWGen.GetCustomersData(iCompId);
                            bool flag1 = cust1.BasicCustomers.Any(x => x.iDays == 30 && x.bEmail == 0);
                            bool flag2 = cust1.BasicCustomers.Any(x => x.iDays == 3 && x.bEmail == 0);
                            bool flag6 = cust1.BasicCustomers.Any(x => x.iDays == 0 && x.bEmail == 0);
                            // Any unsent record at 30, 3 or 0 days triggers another send with the
                            // current days value, and a successful send is saved in mode 1.
                            if (flag1 || flag2 || flag6)
                            {
                                issent = SendingMailsforsalesturnover(days, Ld, TDate.ToString());
                                if (issent > 0)
                                {
                                    BLGeneralW.BasicCustomers BaseCust = new BLGeneralW.BasicCustomers();
                                    BaseCust.bEmail = issent;
                                    BaseCust.iDays = days;
                                    BaseCust.iCompanyId = iCompId;
                                    BaseCust.iDate_EmailSent = objBL_DateTime.DateToInt(DateTime.Now.Date);
                                    int ret = objBlWGen.SaveTurnoverExceededCustData(1, BaseCust);
                                }
                            }
                            ViewBag.Turnovercrosseddate = TDate.ToString();
                        }
                        else
                        {
                            // With no customer record, turnover is treated as crossed today. The
                            // mail goes out with days still 30, and a record dated today is saved
                            // in mode 0 whatever the send result.
                            int sdays = days;
                            BLGeneralW.LyteCompanyDetails sldetails = Ld;
                            issent = SendingMailsforsalesturnover(sdays, sldetails, DateTime.Now.Date.ToString("dd/MM/yyyy"));
                            BLGeneralW.BasicCustomers BaseCust = new BLGeneralW.BasicCustomers();
                            BaseCust.iCompanyId = iCompId;
                            BaseCust.bTurnoverExceed = 1;
                            BaseCust.iDate = todaydate;
                            BaseCust.iDays = days;
                            BaseCust.bEmail = issent;
                            BaseCust.iDate_EmailSent = objBL_DateTime.DateToInt(DateTime.Now.Date);
                            int ret = objBlWGen.SaveTurnoverExceededCustData(0, BaseCust);                            
                            // If the first send returned 0, one more attempt is made, and only a
                            // successful retry is recorded, in mode 1.
                            if (issent == 0)
                            {
                                int ssdays = days;
                                BLGeneralW.LyteCompanyDetails ssldetails = Ld;
                                issent = SendingMailsforsalesturnover(ssdays, ssldetails, DateTime.Now.Date.ToString());
                                if (issent > 0)
                                {
                                    BLGeneralW.BasicCustomers BaseCust1 = new BLGeneralW.BasicCustomers();
                                    BaseCust1.bEmail = issent;
                                    BaseCust1.iDays = days;
                                    BaseCust1.iCompanyId = iCompId;
                                    BaseCust1.iDate_EmailSent = objBL_DateTime.DateToInt(DateTime.Now.Date);
                                    int ret1 = objBlWGen.SaveTurnoverExceededCustData(1, BaseCust1);
                                }
                            }
                            ViewBag.Turnovercrosseddate = DateTime.Now.Date.ToString("dd/MM/yyyy");
                        } 
                        // iNoOfRemDays reaches the view only when turnover was exceeded; otherwise
                        // the view gets no value for it.
                        ViewBag.iNoOfRemDays = days.ToString();
                    }
                }
            }
            return View();
        }
        /// <summary>
        /// A checkedval of 0 changes nothing. Any other value reindexes the company database before
        /// saving the tour choice. The JSON reply reports success in both cases.
        /// </summary>
        [HttpPost]
        public ActionResult Takedemo(int iCompId,int checkedval)
        {
            if (checkedval != 0)
            {
                UpdateDatabase objUpdateDatabase = new UpdateDatabase();
                objUpdateDatabase.ReindexDataBase(iCompId, false);
                int ret = objBLPreferences.SaveProducttour(iCompId, checkedval);
            }

            return Json(new { result = true, msg = "" });
        }

        //
        // GET: /GST/GSTEntryPreferences
        ///<summary>
        /// GSTEntryPreferences page Method 
        /// </summary>
        /// <param name="iCompId"></param>
        /// <param name="sessionid"></param>
        /// <returns>GSTEntryPreferences View</returns>
        public ActionResult GSTEntryPreferences(int iCompId = 0, int sessionid = 0)
        {
            try
            {
                // The GSTN API mode in the session is reset to Disable every time this page opens.
                String strGSTN_API_MODE = "Disable";

                Session["GSTAPI"] = strGSTN_API_MODE; 
                Session["CompanyId"] = iCompId;

                //EntryValidationTab
                String g = string.Empty;

                GSTPreferences objGSTPreferences = objBLPreferences.GetPreferencesDetails(iCompId, DradeVel.BL.GetiYearID.iYearID, ref strError);

                List<IDName> lstIDNames;

                // Voucher types for entry validation reach the view as IDName items, and any error
                // text lands in strError.
                lstIDNames = objBLPreferences.GetVTypesforEntryValidation(iCompId, ref strError);

                ViewBag.Vouchers = lstIDNames;

                return View();
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller]: GSTEntryPreferences" + ex.Message);
                // On any exception the message is appended to Focus8GSTWUI.log and null is
                // returned, which MVC turns into an empty response.
                return null;
            }

        }

        public ActionResult ValreNixAppUpdate()
        {
            bool result = false;
            string strError = "";
            try
            {
                int iUL = 0;
                int iUL1 = 0;
                // The presence of GSTUpdateAvl decides whether the session is still alive, and
                // LyteUpdateAvl is then read the same way.
                if (Session["GSTUpdateAvl"] != null)
                {
                    iUL = Convert.ToInt32(Session["GSTUpdateAvl"].ToString());
                    iUL1 = Convert.ToInt32(Session["LyteUpdateAvl"].ToString());
                }
                else
                {
                    return Content("Your session was expired..");
                }
                // The JSON text is built by hand. Flags 1 and 0 give
                // {"NorvaRa":"1","ValreNixSetup":"0"}, which VersionFile receives.
                string VerSionnum = "{\"NorvaRa\":\"" + iUL + "\",\"ValreNixSetup\":\"" + iUL1 + "\"}";
                VersionFile(VerSionnum);
                // The update flags are cleared before the updater starts, so they stay at 0 even
                // if the copy or launch below fails.
                Session["CriticalUpdate"] = 0;
                Session["GSTUpdateAvl"] = 0;
                Session["LyteUpdateAvl"] = 0;
                string MappingPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string UpdaterPath = MappingPath + @"Content\ValreNixUpdater.exe";
                string folderPath = MappingPath;
                string temppath = @"C:\Windows\Temp";
                string sourceFile = System.IO.Path.Combine(folderPath + @"Content", "ValreNixUpdater.exe");
                string destFile = System.IO.Path.Combine(temppath, "ValreNixUpdater.exe");
                // The updater is copied from the site's Content folder into C:\Windows\Temp,
                // overwriting any earlier copy, and is started from there through cmd.exe /c.
                System.IO.File.Copy(sourceFile, destFile, true);
                string cmd_path = destFile;
                ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", "/c " + cmd_path);
                Process process = new Process();
                process.StartInfo = psi;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                process.Start();

                result = true;
                // The request is held until the updater exits. An exception anywhere up to this
                // point, including from the copy or the start, makes the reply false.
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] ValreNixAppUpdate : " + ex.Message.ToString());
                result = false;
            }
            return Json(new { resultval = result, result1 = strError });
        }
        /// <summary>
        /// Returns true without making any network call.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            return true;
        }
    }
}
