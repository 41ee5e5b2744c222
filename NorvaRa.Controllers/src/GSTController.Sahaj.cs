/*
 * Builds the Sahaj return and annexure screens for one company and period. The action reads
 * preferences and turns the chosen year and month or quarter into integer from/to dates. It stores
 * these selections in a StatuatoryReturns object in Session, then resolves the GSTIN and state
 * code from either a multi-entity tag or the company preferences. The screen value picks which
 * business-layer loader fills the dynamic view model, and the annexure loaders also leave detail
 * lists in Session for later requests.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using NorvaRa.Models;
using IxlaBex.GST.BL;
using Newtonsoft.Json;
using PagedList;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region 

        /// <summary>
        /// Loads the Sahaj return or annexure screen for the selected period
        /// </summary>
        /// <param name="iCompanyId">CompanyId</param>
        /// <param name="iTag">Current Tag Id</param>
        /// <param name="sTagName">Current Tag Name list</param>
        /// <param name="sTag">Current Tag name with id</param>
        /// <param name="sYear">Current Year</param>
        /// <param name="iReportRange">Date option</param>
        /// <param name="sReportRange">Date option name</param>
        /// <param name="MonthQuarter">User defined Month/Quarter name</param>
        /// <param name="sTypeofReturns">selected type of Returns (either Normal or Composite)</param>
        /// <param name="iPMTType">Payment selected type (either Cash or ITC or All)</param>
        public ActionResult Sahaj(int iCompanyId, int iTag, string sTagName, string sTag, string sYear, int iReportRange, string sReportRange, string MonthQuarter, string sTypeofReturns, int iPMTType, int? screen, int? type)
        {
            ViewBag.Version = "web";

            //CompanyId value will be passed when user find a link from secondary website
            Session["CompanyId"] = iCompanyId;
            // The company id is written to Session first and read back here, so the year and
            // preferences are loaded for the company passed in this request.
            int iYearId = FConvert.GetYearId(Convert.ToInt32(Session["CompanyId"]));
            objPref = objBLPreferences.GetPreferencesDetails(Convert.ToInt32(Session["CompanyId"]), iYearId, ref strError);

            //To save the seleccted value in session for opening the sub tabs
            StatuatoryReturns objRetSes = new StatuatoryReturns();
            BL_DateTime objDateBL = new BL_DateTime();

            List<Annexure1Summary> lstAnnexure1Summary = new List<Annexure1Summary>();
            List<Annexure1Summary> lstMainSummary = new List<Annexure1Summary>();
            List<ExclusionData> lstExclusionData = new List<ExclusionData>();
            List<Annexure1TableSummary> lstTableSummary = new List<Annexure1TableSummary>();
            List<Annexure1TableSummary> lstSupplierWiseDate = new List<Annexure1TableSummary>();
            List<Annexure1TableSummary> lstDocumentWiseDate = new List<Annexure1TableSummary>();

            int iFromDate = 0;
            int iToDate = 0;
            int iPrefPOSCode = 0;

            string sCompanyName = string.Empty;
            string sGSTIN = string.Empty;

            // For a single month, MonthQuarter is cut to its first three letters, lowercased.
            // Example: "February" becomes "feb"; if GetMonthNum gives "02", 2 is not above 3, so
            // year[1] of sYear is used. The end day is DaysInMonth for that year and month, 28 or
            // 29. Months above 3 use year[0], following an April-to-March financial year.
            if (iReportRange == 1)
            {
                string[] year = sYear.Split('-');
                string sMonthName = objBLGen.GetMonthNum(MonthQuarter.ToLower().Substring(0, 3));

                iFromDate = objDateBL.DateToInt(objDateBL.StringToDate("01" + "-" + sMonthName + "-" + (Convert.ToInt32(sMonthName) > 3 ? year[0] : year[1])));
                iToDate = objDateBL.DateToInt(objDateBL.StringToDate(DateTime.DaysInMonth(Convert.ToInt32((Convert.ToInt32(sMonthName) > 3 ? year[0] : year[1])), Convert.ToInt32(sMonthName)) + "-" + sMonthName + "-" + (Convert.ToInt32(sMonthName) > 3 ? year[0] : year[1])));
            }
            else if (iReportRange == 2)
            {
                string[] year = sYear.Split('-');
                // Quarters follow the same April-to-March year: Quarters 1 to 3 take year[0],
                // Quarter 4 takes year[1] and runs January to March. Any other MonthQuarter text
                // leaves both dates at 0, as does an iReportRange other than 1 or 2.
                switch (MonthQuarter)
                {
                    case "Quarter 1":
                        iFromDate = objDateBL.DateToInt(objDateBL.StringToDate("01-04" + "-" + year[0]));
                        iToDate = objDateBL.DateToInt(objDateBL.StringToDate("30-06" + "-" + year[0]));
                        break;
                    case "Quarter 2":
                        iFromDate = objDateBL.DateToInt(objDateBL.StringToDate("01-07" + "-" + year[0]));
                        iToDate = objDateBL.DateToInt(objDateBL.StringToDate("30-09" + "-" + year[0]));
                        break;
                    case "Quarter 3":
                        iFromDate = objDateBL.DateToInt(objDateBL.StringToDate("01-10" + "-" + year[0]));
                        iToDate = objDateBL.DateToInt(objDateBL.StringToDate("31-12" + "-" + year[0]));
                        break;
                    case "Quarter 4":
                        iFromDate = objDateBL.DateToInt(objDateBL.StringToDate("01-01" + "-" + year[1]));
                        iToDate = objDateBL.DateToInt(objDateBL.StringToDate("31-03" + "-" + year[1]));
                        break;
                }
            }

            objRetSes.Preferences = objPref;

            objRetSes.iTag = iTag;
            objRetSes.sTagName = sTagName;
            objRetSes.sTag = sTag;
            objRetSes.sYear = sYear;
            objRetSes.sDateOption = sReportRange;
            objRetSes.sMonthQuarterFY = MonthQuarter;
            objRetSes.sTypeofReturn = sTypeofReturns;
            objRetSes.iPrefPOSCode = iPrefPOSCode;
            objRetSes.iTypeofPMTReturn = iPMTType;
            objRetSes.iFromDate = iFromDate;
            objRetSes.iToDate = iToDate;

            // The session object is stored before the GSTIN and state code are resolved;
            // iPrefPOSCode on this same object is set again further down.
            Session["StatuatoryReturns"] = objRetSes;

            // For MultiEntity Tag
            if (objPref.iTag > 0)
            {
                // With a multi-entity tag preference, the GSTIN and state code come from the tag
                // chosen in this request (objRetSes.iTag), and objPref.sGSTIN is replaced with
                // that tag's GSTIN.
                bool tagGSTINIsGroup = false;
                decimal dAggregateTurnOverLFY = 0;
                decimal dAggregateTurnOverAprJun = 0;

                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(
                            iCompanyId,
                            objPref.iTag,
                            objRetSes.iTag,
                            ref tagGSTINIsGroup,
                            ref dAggregateTurnOverLFY,
                            ref dAggregateTurnOverAprJun,
                            ref strError);

                objPref.sGSTIN = sGSTIN;

                // tagGSTINIsGroup is passed by ref again, so this call can change the value the
                // GSTIN lookup left in it.
                iPrefPOSCode = objBLGen.GetMultiEnityTagStateIsGroup(
                            iCompanyId,
                            objPref.iTag,
                            objRetSes.iTag,
                            ref tagGSTINIsGroup,
                            ref strError);

                // A tag without a GSTIN cannot be reported on. The problem is logged and the user
                // is sent back to TaxationReturns for the same company before any screen data
                // loads.
                if (string.IsNullOrWhiteSpace(sGSTIN))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : Sahaj : Selected tag (" + objRetSes.sTagName + ") GSTIN can not be empty.");

                    return RedirectToAction("TaxationReturns", "GST", new { iCompanyId = iCompanyId });
                }
            }
            else
            {
                sCompanyName = objPref.sCompanyName;
                sGSTIN = objPref.sGSTIN;
                // A blank state code maps to 0. A non-numeric one throws from Convert.ToInt32, and
                // this action has no catch around it.
                iPrefPOSCode = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
            }
            // This updates the object already placed in Session, so the resolved state code is
            // part of what later requests read.
            objRetSes.iPrefPOSCode = iPrefPOSCode;
            NewGSTReturnsBLW objBLW = new NewGSTReturnsBLW();
            // An ExpandoObject lets each screen branch attach only the properties its view reads.
            // When screen is null or matches no branch, the view gets an empty model.
            dynamic model = new System.Dynamic.ExpandoObject();


            if (screen == (int)GSTMenuData.SahajReturn2)
            {
                ViewBag.Heading = "SAHAJ (Return-2)";
                ViewBag.Screen = Convert.ToString(screen);

                // Return-2 data comes from a single loader call, and strError receives any error
                // text it reports.
                GSTSahajDataList objSahajData = objBLW.LoadSahajData(iCompanyId, objRetSes, ref strError);
                model.NormalRet2 = objSahajData;

            }
            else if (screen == (int)GSTMenuData.SahajAnnexure1)
            {
                ViewBag.Heading = "Sahaj ANX-1";
                ViewBag.Screen = Convert.ToString(screen);
                ViewBag.TableNames = objBlWGen.BindTableName((int)GSTMenuData.SahajAnnexure1);

                // The loader fills the lists passed by ref. Only the exclusion data and annexure
                // summary go into the model; the detail and main summary lists are kept in Session
                // for later requests.
                objBLW.LoadSahajAnnexure1Data(iCompanyId, objRetSes,
                                            ref lstAnnexure1Summary, ref lstExclusionData, ref lstTableSummary,
                                            ref lstSupplierWiseDate, ref lstDocumentWiseDate, ref lstMainSummary, ref strError);

                model.ExclusionData = lstExclusionData;
                model.SahajAnex1 = lstAnnexure1Summary;

                Session["SupplierWiseDate"] = lstSupplierWiseDate;
                Session["DocumentWiseDate"] = lstTableSummary;
                Session["TableSummary"] = lstDocumentWiseDate;
                Session["MainSummary"] = lstMainSummary;
            }
            else if (screen == (int)GSTMenuData.SahajAnnexure2)
            {
                ViewBag.TableNames = objBlWGen.BindTableName((int)GSTMenuData.SahajAnnexure2);
                ViewBag.Screen = Convert.ToString(screen);
                // The literal 5 is passed as given. This loader returns the annexure summary
                // directly and fills the other lists by ref; of those, only the exclusion data
                // goes into the model.
                List<Annexure1Summary> lstAnnexSummary = objBLW.LoadSahajSugamAnnexure2Data(iCompanyId, 5, objRetSes,
                            ref lstAnnexure1Summary, ref lstExclusionData, ref lstTableSummary,
                            ref lstSupplierWiseDate, ref lstDocumentWiseDate, ref strError);

                model.SahajAnex2 = lstAnnexSummary;
                model.ExclusionData = lstExclusionData;

                Session["SupplierWiseDate"] = lstSupplierWiseDate;
                Session["DocumentWiseDate"] = lstTableSummary;
                Session["TableSummary"] = lstDocumentWiseDate;

                ViewBag.Heading = "Sahaj Annexure-2";
            }

            // The tag name is left out of the label when it is blank or the literal "Multientity",
            // giving "sYear / MonthQuarter"; otherwise the tag name is appended as a third part.
            if (string.IsNullOrWhiteSpace(sTagName) || sTagName == "Multientity")
                ViewBag.Lable = sYear + " / " + MonthQuarter;
            else
                ViewBag.Lable = sYear + " / " + MonthQuarter + " / " + sTagName;
            return View(model);
        }
        #endregion
    }
}
