/*
 * Serves two GST controller actions that share controller fields and ViewBag. The export action
 * works out a GSTIN, a company name and last-year aggregate turnover. These come either from a
 * multi-entity tag or straight from the company preferences. It then turns the taxpayer type into
 * a numeric code and hands everything to the GSTR9A monthly Excel export, whose message it returns
 * as JSON. The message action runs only for product version 0. When the business layer reports the
 * company's turnover as exceeded for the current April–March year, it counts down a 30-day window
 * from a stored date. It mails reminders at set points and records each send so that the mail is
 * not repeated.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using DradeVel.Help;


#endregion
namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region Export To Excel GSTR9A Monthly

        /// <summary>
        /// Returns JSON holding the exporter's message. The year id always comes from the company,
        /// while fcboYear is only passed on to the exporter together with the caller's
        /// lstTotalGSTR9A totals and dates.
        /// </summary>
        public ActionResult GSTR9AMonthlyExportToExcel(int iCompanyid, string fcboYear, int foptMultyEntiyTag,
           LstGSTR9A lstTotalGSTR9A, string FromDate, string Todate)
        {
            //Intilization
            DradeVel.BL.BLPreferences objBLPref = new DradeVel.BL.BLPreferences();
            DradeVel.IXVEBEX.GSTR9AW objBLGSTR9A = new DradeVel.IXVEBEX.GSTR9AW();
            var sCompanyName = string.Empty;
            string sError = string.Empty;
            //Preferences start
            int Year = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyid);
            // Writes the shared objPref field. Its iTag decides below whether the GSTIN and name
            // come from a tag lookup or from the preferences themselves.
            objPref = objBLPref.GetPreferencesDetails(iCompanyid, Year, ref sError);
            sPrefGSTIN = string.Empty;
            decimal AggregateTurnoverLFY = 0;
            if (objPref.iTag > 0)
            {
                // When the tag data is null or empty, sPrefGSTIN and sCompanyName stay empty and
                // AggregateTurnoverLFY stays 0, and the export still runs with those values.
                List<TagDetails> lst = objBLPref.GetTagsData(iCompanyid, objPref.iTag, ref sError);
                if (lst != null)
                {
                    if (lst.Count() > 0)
                    {
                        string sPrefGSTIN1 = string.Empty;
                        bool bIsGSTINGroup = false;
                        decimal TurnOverLFY = 0;
                        int MultyEntiyTag = foptMultyEntiyTag;
                        // The tag value comes from the caller's foptMultyEntiyTag.
                        // AggregateTurnoverLFY is filled through ref, while the group flag and
                        // TurnOverLFY are filled but not read again here.
                        sPrefGSTIN1 = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyid, objPref.iTag, MultyEntiyTag, ref bIsGSTINGroup, ref AggregateTurnoverLFY, ref TurnOverLFY, ref sError);
                        sCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyid, objPref.iTag, MultyEntiyTag, ref sError);
                        sPrefGSTIN = sPrefGSTIN1;
                    }
                }
            }
            else
            {
                sPrefGSTIN = objPref.sGSTIN;
                sCompanyName = objPref.sCompanyName;
                AggregateTurnoverLFY = objPref.fAggregateTurnOverLFY;
            }
            // x is always 1 when it reaches the exporter. y stays 0 unless the taxpayer type is
            // one of the three handled below.
            int y = 0;
            int x = 0;
            x = 1;
            Year = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyid);
            y = (int)0;
            // Preferences are read a second time for the same company and year, replacing objPref,
            // and the state code, taxpayer type and accounting year below come from this read.
            // Convert.ToInt32 gives 0 for a null state code and throws for non-numeric text.
            objPref = objBLPref.GetPreferencesDetails(iCompanyid, Year, ref sError);
            int sStateCode = Convert.ToInt32(objPref.sStateCode);
            if ((objPref.iTypeofTaxPayer == (int)DradeVel.Support.SavePreferenceParameters.TypeOfTaxPayer.Regular) || (objPref.iTypeofTaxPayer == (int)DradeVel.Support.SavePreferenceParameters.TypeOfTaxPayer.Composite) || (objPref.iTypeofTaxPayer == (int)DradeVel.Support.SavePreferenceParameters.TypeOfTaxPayer.SEZUnit))
            {
                //Regular
                if (objPref.iTypeofTaxPayer == (int)DradeVel.Support.SavePreferenceParameters.TypeOfTaxPayer.Regular)
                {
                    // Mapping: Regular gives 1, Composite gives 2 and SEZUnit gives 5. Any other
                    // type leaves y at 0.
                    y = (int)1;
                }
                //Composite
                else if (objPref.iTypeofTaxPayer == (int)DradeVel.Support.SavePreferenceParameters.TypeOfTaxPayer.Composite)
                {
                    y = (int)2;
                }
                //SEZUnit
                else
                {
                    y = (int)5;
                }
            }
            //Preferences end
            var ReturnMsg = string.Empty;
            // Everything resolved above goes to the exporter in one call, and its string result is
            // what the client receives.
            ReturnMsg = objBLGSTR9A.ExportToExcelMonthly(iCompanyid, fcboYear, sPrefGSTIN, sCompanyName, AggregateTurnoverLFY, lstTotalGSTR9A, foptMultyEntiyTag, x, y, sStateCode, FromDate, Todate);


            // Refills the year list from the accounting year of the last preferences read, before
            // the JSON goes back.
            BindfcboYear(objPref.sAccountingYear);
            return Json(ReturnMsg);
        }


        #endregion
        /// <summary>
        /// Renders the message view. ViewBag.Turnovercrosseddate and ViewBag.iNoOfRemDays are set
        /// only on the turnover-exceeded path, so the view must cope with them being absent.
        /// </summary>
        public ActionResult GSTMessage()
        {
            // ToString is called on the session value directly, so a missing CompanyId throws
            // here.
            int iCompId = Convert.ToInt32(Session["CompanyId"].ToString());
            IxlaBex.GST.BL.BLGeneralW.UserVesrsionDetails UVD = objBlWGen.GETProductVersion_GSTIN_OnPremises(iCompId);
            if (UVD != null)
            {
                if (UVD.iProductVersion == 0)
                {
                    DradeVel.BL.BL_DateTime objBlDate = new DradeVel.BL.BL_DateTime();
                    int currentYear;
                    DateTime TDate = DateTime.Now;
                    currentYear = TDate.Year;
                    // Chooses the start of the April–March year. In months 1 to 3 the year began
                    // in the previous calendar year, so month 2 of year N gives the range
                    // 01-04-(N-1) to 31-03-N. From month 4 on, the range is 01-04-N to
                    // 31-03-(N+1).
                    if (DateTime.Now.Month < 4)
                    {
                        currentYear = currentYear - 1;

                    }
                    int _currenttodate = objBlDate.DateToInt(DateTime.Now.Date);


                    // The dd-MM-yyyy strings are parsed to Date values and then turned into the
                    // integer form the turnover check takes.
                    var sDate = "01-04-" + currentYear;
                    Focus.Common.DataStructs.Date Sdate = objBlDate.StringToDate(sDate); //--start date
                    int _currentfromdate = objBlDate.DateToInt(Sdate);

                    var eDate = "31-03-" + (currentYear + 1);
                    Focus.Common.DataStructs.Date _endDt = objBlDate.StringToDate(eDate); //--end date
                    int _currentendtodate = objBlDate.DateToInt(_endDt);
                    

                    IxlaBex.GST.BL.BLGeneralW.LyteCompanyDetails CompDetails = objBlWGen.GetLyteCompanyDetails(iCompId);
                    IxlaBex.GST.BL.BLGeneralW.ListBasicCust ListBasicCustomers = objBlWGen.GetCustomersData(iCompId);

                    bool bIsTurnoverExceeds = objBlWGen.IsCompanyTurnoverExceeds(iCompId,_currentfromdate,_currentendtodate);

                    if (bIsTurnoverExceeds)
                    { int Sendmail = 0;
                        // Days starts at 30, the value stored and mailed when the company has no
                        // earlier record.
                        int Days = 30;
                        if (ListBasicCustomers != null && ListBasicCustomers.BasicCustomers!=null && ListBasicCustomers.BasicCustomers.Count > 0)
                        {
                            var BasicComp = ListBasicCustomers.BasicCustomers;
                            // The first stored record's iDate is the day the excess was recorded,
                            // and the countdown runs from it.
                            Focus.Common.DataStructs.Date d30 = objBlDate.IntToDate(BasicComp[0].iDate);
                            // Days left is 30 minus the days elapsed, provided 0 to 30 days have
                            // passed. For example, 27 days elapsed gives 3. A future date or one
                            // more than 30 days back gives 0.
                            if (((DateTime.Now.Date - (DateTime)d30).Days >= 0) && ((DateTime.Now.Date - (DateTime)d30).Days <= 30))
                            {
                                int Days30Month = 30;
                                Days = Days30Month - (DateTime.Now.Date - (DateTime)d30).Days;
                            }
                            else
                            {
                                Days = 0;
                            }
                            
                            // Mail goes out only on day 3 or day 0, and only when no record for
                            // that same iDays already has bEmail 1, so each point is mailed once.
                            if (Days == 3 || Days == 0)
                            {
                                var list1 = BasicComp.Where(x => x.iCompanyId == iCompId).ToList();
                                var bDays3 = list1.Any(x => x.iDays == 3 && x.bEmail == 1);
                                var bDaysZero = list1.Any(x => x.iDays == 0 && x.bEmail == 1);
                              
                                if ((bDays3 == false && Days == 3) || (bDaysZero == false && Days == 0))
                                {
                                    Sendmail = SendingMailsforsalesturnover(Days, CompDetails, d30.ToString());
                                }
                                if (Sendmail > 0)
                                {
                                    // A row is inserted only while no day-0 row exists for the
                                    // company, so once the final point is recorded no further rows
                                    // are added.
                                    var bDaysZeroTrue = BasicComp.Any(x => x.iCompanyId == iCompId && x.iDays == 0);
                                    if (!bDaysZeroTrue)
                                    {
                                        IxlaBex.GST.BL.BLGeneralW.BasicCustomers objsvbas = new IxlaBex.GST.BL.BLGeneralW.BasicCustomers();
                                        objsvbas.iCompanyId = iCompId;
                                        objsvbas.bTurnoverExceed = (int)IxlaBex.GST.BL.BLGeneralW.TurnOverRegistration.Exceeds;
                                        objsvbas.iDate = BasicComp[0].iDate;
                                        objsvbas.iDays = Days; ;
                                        objsvbas.bEmail = Sendmail;
                                        objsvbas.iDate_EmailSent = objBlDate.DateToInt(DateTime.Now.Date);
                                        int r1 = objBlWGen.SaveTurnoverExceededCustData((int)IxlaBex.GST.BL.BLGeneralW.SaveTurnoverCVs.Insert, objsvbas);
                                    }
                                }
                            }


                            // Reads the records again so rows inserted just above are included.
                            var CompCustList=objBlWGen.GetCustomersData(iCompId);
                            
                            // Any record at 30, 3 or 0 days whose bEmail still equals NotExceed
                            // triggers another send. A successful send updates the company's row
                            // with the current Days and today's send date.
                            bool b30Days = CompCustList.BasicCustomers.Any(x => x.iDays == 30 && x.bEmail == (int)IxlaBex.GST.BL.BLGeneralW.TurnOverRegistration.NotExceed);
                            bool b3Days = CompCustList.BasicCustomers.Any(x => x.iDays == 3 && x.bEmail == (int)IxlaBex.GST.BL.BLGeneralW.TurnOverRegistration.NotExceed);
                            bool bZeroDays = CompCustList.BasicCustomers.Any(x => x.iDays == 0 && x.bEmail == (int)IxlaBex.GST.BL.BLGeneralW.TurnOverRegistration.NotExceed);
                           
                            if (b30Days || b3Days || bZeroDays)
                            {
                                Sendmail = SendingMailsforsalesturnover(Days, CompDetails, d30.ToString());
                                if (Sendmail > 0)
                                {
                                    IxlaBex.GST.BL.BLGeneralW.BasicCustomers objsvbas = new IxlaBex.GST.BL.BLGeneralW.BasicCustomers();
                                    objsvbas.bEmail = Sendmail;
                                    objsvbas.iDays = Days;
                                    objsvbas.iCompanyId = iCompId;
                                    objsvbas.iDate_EmailSent = objBlDate.DateToInt(DateTime.Now.Date);
                                    int r1 = objBlWGen.SaveTurnoverExceededCustData((int)IxlaBex.GST.BL.BLGeneralW.SaveTurnoverCVs.Update, objsvbas);
                                }
                                
                            }
                            // The view shows the stored start date as the day turnover was
                            // crossed.
                            ViewBag.Turnovercrosseddate = d30.ToString();
                        } 
                        else
                        {
                            // With no stored record, today becomes the start date. A mail is sent
                            // at once, and a row is inserted with iDate set to today and iDays 30,
                            // whatever the send returned.
                            Sendmail = SendingMailsforsalesturnover(Days, CompDetails, DateTime.Now.Date.ToString("dd/MM/yyyy"));
                            IxlaBex.GST.BL.BLGeneralW.BasicCustomers objsvbas = new IxlaBex.GST.BL.BLGeneralW.BasicCustomers();
                            objsvbas.iCompanyId = iCompId;
                            objsvbas.bTurnoverExceed = (int)IxlaBex.GST.BL.BLGeneralW.TurnOverRegistration.Exceeds;
                            objsvbas.iDate = _currenttodate;
                            objsvbas.iDays = Days; ;
                            objsvbas.bEmail = Sendmail;
                            objsvbas.iDate_EmailSent = objBlDate.DateToInt(DateTime.Now.Date);
                            int r1 = objBlWGen.SaveTurnoverExceededCustData((int)IxlaBex.GST.BL.BLGeneralW.SaveTurnoverCVs.Insert, objsvbas);
                            //check if present
                            IxlaBex.GST.BL.BLGeneralW.ListBasicCust objBl = objBlWGen.GetCustomersData(iCompId);
                            // If the row read back does not show a 30-day send with bEmail 1, a
                            // second send is tried, and on success the row is updated.
                            var b30DaysEmailSent = objBl.BasicCustomers.Any(x => x.iCompanyId == iCompId && x.iDays == 30 && x.bEmail == 1);
                             if (!b30DaysEmailSent)
                            {
                                Sendmail = SendingMailsforsalesturnover(Days, CompDetails, DateTime.Now.Date.ToString());
                                if (Sendmail > 0)
                                {
                                    IxlaBex.GST.BL.BLGeneralW.BasicCustomers objsvbas1 = new IxlaBex.GST.BL.BLGeneralW.BasicCustomers();
                                    objsvbas1.bEmail = Sendmail;
                                    objsvbas1.iDays = Days;
                                    objsvbas1.iCompanyId = iCompId;
                                    objsvbas1.iDate_EmailSent = objBlDate.DateToInt(DateTime.Now.Date);
                                    int r11 = objBlWGen.SaveTurnoverExceededCustData((int)IxlaBex.GST.BL.BLGeneralW.SaveTurnoverCVs.Update, objsvbas1);
                                }
                            }
                            
                            ViewBag.Turnovercrosseddate = DateTime.Now.Date.ToString("dd/MM/yyyy");
                        }



                        // Remaining days reach the view as text. On the first-record path this is
                        // always 30.
                        ViewBag.iNoOfRemDays = Days.ToString();
                    }
                }

            }
            return View();
        }

    }

}
