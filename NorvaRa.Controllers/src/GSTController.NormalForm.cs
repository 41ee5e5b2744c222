/*
 * Loads one GST return screen for a company and period, then either renders it or writes an export
 * file. The action reads the company's preferences and turns the year text and the month or
 * quarter text into integer from/to dates and a return period string. It packs these with the tag
 * filters into a StatuatoryReturns request, which it keeps in Session. The screen number picks
 * which NewGSTReturnsBLW loader fills the dynamic view model and which result lists stay in
 * Session. The type argument then chooses between the view, an Excel export and a JSON export, all
 * built from the same loaded lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Dynamic;
using System.Web;
using System.Web.Mvc;
using System.Runtime;
using System.Web.Script.Serialization;

using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using FControls;
using QRCoder;
using Newtonsoft.Json;
using ClosedXML.Excel;
using PagedList;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        // GET: GST

        /// <summary>
        /// This API gives most of the auto populated data for JSON upload to GSTN. 
        /// </summary>
        public ActionResult NormalForm(int iCompanyId, int iTag, string sTagName, string sTag, string sYear, int iReportRange, string sReportRange, string MonthQuarter, string sTypeofReturns, int iPMTType, int? screen, int? type)
        {
            ViewBag.Version = "web";
            // The company id goes into Session first because the year lookup and the preference
            // load below read it back from there. objPref and strError are fields shared across
            // the partial controller, so this load replaces whatever an earlier action left in
            // objPref.
            Session["CompanyId"] = iCompanyId;
            var iYearId = FConvert.GetYearId(Convert.ToInt32(Session["CompanyId"]));
            objPref = objBLPreferences.GetPreferencesDetails(Convert.ToInt32(Session["CompanyId"]), iYearId, ref strError);
            StatuatoryReturns objGetGSTNdata = new StatuatoryReturns();
            BL_DateTime objBLDateTime = new BL_DateTime();

            List<Annexure1Summary> _lsAnnex1Table1 = new List<Annexure1Summary>();
            List<Annexure1Summary> _lsAnnex1MainSumm = new List<Annexure1Summary>();
            List<ExclusionData> _lsExclusion = new List<ExclusionData>();
            List<Annexure1TableSummary> _lsDocWise = new List<Annexure1TableSummary>();
            List<Annexure1TableSummary> _lsSuppWise = new List<Annexure1TableSummary>();
            List<Annexure1TableSummary> _lsTablSumm = new List<Annexure1TableSummary>();
            List<DGVGSTNormalForm> _lsPMTTbl3 = new List<DGVGSTNormalForm>();
            GSTNormalFormDataList _lsNormalReport = new GSTNormalFormDataList();

            int iFromDate = 0, iToDate = 0, iPrefPOSCode = 0;
            string sCompName = string.Empty, sGSTIN = string.Empty, sRetPrd = string.Empty;

            // Monthly range. The month word is cut to its first three letters and turned into a
            // month number. Months above 3 take the first year of sYear and months 1 to 3 take the
            // second, because the year runs April to March. Example: sYear '2023-2024' with
            // 'January' gives month 1, so the year is '2024'. The range runs from 01-01-2024 to
            // DaysInMonth(2024, 1) = 31, that is 31-01-2024.
            if (iReportRange == 1)
            {
                string[] year = sYear.Split('-');
                string sCurMonth = objBLGen.GetMonthNum(MonthQuarter.ToLower().Substring(0, 3));
                iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-" + sCurMonth + "-" + year[Convert.ToInt32(sCurMonth) > 3 ? 0 : 1]));
                iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate(Convert.ToString(DateTime.DaysInMonth(Convert.ToInt32(year[Convert.ToInt32(sCurMonth) > 3 ? 0 : 1]), Convert.ToInt32(sCurMonth))) + "-" + sCurMonth + "-" + year[Convert.ToInt32(sCurMonth) > 3 ? 0 : 1]));
                // The return period is the month text followed by the same chosen year.
                sRetPrd = sCurMonth + year[Convert.ToInt32(sCurMonth) > 3 ? 0 : 1];
            }
            else if (iReportRange == 2)
            {
                // Quarterly range. Quarters 1 to 3 fall in the first year of sYear and quarter 4
                // (January to March) falls in the second. The period code is the quarter's last
                // month followed by that year, e.g. 'Quarter 4' of '2023-2024' gives 01-01-2024 to
                // 31-03-2024 and '032024'. An unlisted MonthQuarter, or any iReportRange other
                // than 1 or 2, leaves both dates at 0 and sRetPrd empty.
                string[] arYear = sYear.Split('-');
                switch (MonthQuarter)
                {
                    case "Quarter 1":
                        iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-04-" + arYear[0]));
                        iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("30-06-" + arYear[0]));
                        sRetPrd = "06" + arYear[0];
                        break;
                    case "Quarter 2":
                        iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-07-" + arYear[0]));
                        iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("30-09-" + arYear[0]));
                        sRetPrd = "09" + arYear[0];
                        break;
                    case "Quarter 3":
                        iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-10-" + arYear[0]));
                        iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("31-12-" + arYear[0]));
                        sRetPrd = "12" + arYear[0];
                        break;
                    case "Quarter 4":
                        iFromDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("01-01-" + arYear[1]));
                        iToDate = objBLDateTime.DateToInt(objBLDateTime.StringToDate("31-03-" + arYear[1]));
                        sRetPrd = "03" + arYear[1];
                        break;
                }
            }

            // The shipping master id is passed on only when three things hold: shipping details
            // use mode 1, a separate master is chosen, and GSTIN validation is on for that master.
            // In every other case the request carries 0.
            int iShipAddIsASeperateMaster = 0;
            if (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > 0 && objPref.bShipMasterValidateGSTIN)
            {
                iShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;
            }

            objGetGSTNdata.Preferences = objPref;
            objGetGSTNdata.iTag = iTag;
            objGetGSTNdata.sTagName = sTagName;
            objGetGSTNdata.sTag = sTag;
            objGetGSTNdata.sYear = sYear;
            objGetGSTNdata.sDateOption = sReportRange;
            objGetGSTNdata.sMonthQuarterFY = MonthQuarter;
            objGetGSTNdata.sTypeofReturn = sTypeofReturns;
            // iPrefPOSCode is still 0 at this point. The real state code is only known after the
            // tag/company branch below, and it is assigned to this same request object at the end
            // of that branch.
            objGetGSTNdata.iPrefPOSCode = iPrefPOSCode;
            objGetGSTNdata.iTypeofPMTReturn = iPMTType;
            objGetGSTNdata.iFromDate = iFromDate;
            objGetGSTNdata.iToDate = iToDate;
            objGetGSTNdata.sRetPrd = sRetPrd;
            objGetGSTNdata.iShipAddIsASeperateMaster = iShipAddIsASeperateMaster;

            // Other requests of the same user read the period and filters back from this session
            // entry. The state code is set on the same object further down.
            Session["StatuatoryReturns"] = objGetGSTNdata;


            // When the preferences use a multi-entity tag, the GSTIN and state code come from the
            // selected tag master instead of the company. objGetGSTNdata.Preferences holds the
            // same object as objPref, so writing the GSTIN into objPref changes it there too. The
            // company name stays empty on this path.
            if (objPref.iTag > 0)
            {
                bool bIsStateConsolidated = false;
                decimal dTDSRate = 0, dTCSRate = 0;
                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, objGetGSTNdata.iTag, ref bIsStateConsolidated, ref dTDSRate, ref dTCSRate, ref strError);
                objPref.sGSTIN = sGSTIN;
                iPrefPOSCode = objBLGen.GetMultiEnityTagStateIsGroup(iCompanyId, objPref.iTag, objGetGSTNdata.iTag, ref bIsStateConsolidated, ref strError);
                // A tag without a GSTIN stops the action: the case is logged and the user is sent
                // back to TaxationReturns before any data is loaded.
                if (string.IsNullOrWhiteSpace(sGSTIN))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : NormalForm : Selected tag (" + objGetGSTNdata.sTagName + ") GSTIN can not be empty.");
                    return RedirectToAction("TaxationReturns", "GST", new { iCompanyId });
                }
            }
            else
            {
                sCompName = objPref.sCompanyName;
                sGSTIN = objPref.sGSTIN;
                // A blank state code becomes 0. Any other value must be numeric, or
                // Convert.ToInt32 throws.
                iPrefPOSCode = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
            }
            objGetGSTNdata.iPrefPOSCode = iPrefPOSCode;

            NewGSTReturnsBLW objGetGSTNdataBL = new NewGSTReturnsBLW();
            dynamic LoginInfo = new ExpandoObject();

            // Each screen number has its own loader, and its result lists stay in Session for
            // later requests. A screen value outside 1, 2, 3 and 10 loads nothing: the view gets
            // an empty model and the export calls receive empty lists.
            if (screen == 1)
            {
                ViewBag.Heading = "Normal Form";
                ViewBag.Screen = Convert.ToString(screen);
                string sNormalError = string.Empty;
                _lsNormalReport = objGetGSTNdataBL.LoadNormalData(iCompanyId, objGetGSTNdata, out sNormalError);
                LoginInfo.NormalForm = _lsNormalReport;
                Session["TableSummary"] = _lsNormalReport;
            }
            else if (screen == 2)
            {
                ViewBag.Heading = "Normal Annexure-1";
                ViewBag.Screen = Convert.ToString(screen);
                ViewBag.TableNames = objBlWGen.BindTableName(2);
                // LoadNormalAnnexure1Data fills all six lists passed by reference and puts any
                // message into strError. The document-wise, supplier-wise, table and main
                // summaries go to Session under the keys used by the Annexure-2 screen as well.
                bool bAnx = objGetGSTNdataBL.LoadNormalAnnexure1Data(iCompanyId, objGetGSTNdata, ref _lsAnnex1Table1, ref _lsExclusion, ref _lsDocWise, ref _lsSuppWise, ref _lsTablSumm, ref _lsAnnex1MainSumm, ref strError);
                LoginInfo.ExclusionData = _lsExclusion;
                LoginInfo.Anex1 = _lsAnnex1Table1;
                Session["SupplierWiseDate"] = _lsSuppWise;
                Session["DocumentWiseDate"] = _lsDocWise;
                Session["TableSummary"] = _lsTablSumm;
                Session["MainSummary"] = _lsAnnex1MainSumm;
            }
            else if (screen == 3)
            {
                ViewBag.TableNames = objBlWGen.BindTableName(3);
                ViewBag.Screen = Convert.ToString(screen);
                // Annexure-2 returns its main list directly and fills the other lists by
                // reference. This screen builds no main summary, so Session["MainSummary"] keeps
                // whatever an earlier Annexure-1 call stored.
                List<Annexure1Summary> lsAnnex2 = objGetGSTNdataBL.LoadNormalAnnexure2Data(iCompanyId, objGetGSTNdata, ref _lsAnnex1Table1, ref _lsExclusion, ref _lsDocWise, ref _lsSuppWise, ref _lsTablSumm, ref strError);
                LoginInfo.Anex2 = lsAnnex2;
                LoginInfo.ExclusionData = _lsExclusion;
                Session["SupplierWiseDate"] = _lsSuppWise;
                Session["DocumentWiseDate"] = _lsDocWise;
                Session["TableSummary"] = _lsTablSumm;
                ViewBag.Heading = "Normal Annexure-2";
            }
            else if (screen == 10)
            {
                ViewBag.Heading = "PMT-08";
                ViewBag.Screen = Convert.ToString(screen);
                List<DGVGSTNormalForm> lsPMTTbl4 = new List<DGVGSTNormalForm>();
                // PMT-08 comes back as two tables. Only table 3 is kept in Session, and table 3 is
                // the list the JSON export below writes.
                objGetGSTNdataBL.LoadPMTFormData(iCompanyId, objGetGSTNdata, out _lsPMTTbl3, out lsPMTTbl4);
                LoginInfo.PMTtbl3 = _lsPMTTbl3;
                LoginInfo.PMTtbl4 = lsPMTTbl4;
                Session["_lsPMTTbl3"] = _lsPMTTbl3;
            }
            // The label leaves out the tag name when none is given or when the multi-entity
            // placeholder name is passed.
            if (string.IsNullOrWhiteSpace(sTagName) || sTagName == "Multientity")
                ViewBag.Lable = sYear + " / " + MonthQuarter;
            else
                ViewBag.Lable = sYear + " / " + MonthQuarter + " / " + sTagName;

            string filePath = "";
            // Exports run the whole load above again on every call. They answer with status 0, the
            // file path and any error text. An Excel request for screen 1 or 10 returns an empty
            // path.
            if (type == 1)//Excel
            {
                if (screen == 2 || screen == 3)
                {
                    string tbltype = (screen == 2) ? "Anx1" : "Anx2";
                    filePath = objGetGSTNdataBL.ExportExcel(_lsTablSumm, sCompName, iPrefPlaceofSupply, sGSTIN, objGetGSTNdata, tbltype, ref strError);
                }
                return Json(new { status = 0, filepath = filePath, strError });
            }
            else if (type == 2)
            {
                // The JSON export takes the normal report for screen 1, the table summary for the
                // two annexures and table 3 for PMT-08. The annexure exporter is told which layout
                // to write through the Anx1/Anx2 string.
                if (screen == 1)
                {
                    filePath = objGetGSTNdataBL.ExportNormalRET1Json(_lsNormalReport, sGSTIN, objGetGSTNdata, ref strError);
                }
                else if (screen == 2 || screen == 3)
                {
                    string tbltype = (screen == 2) ? "Anx1" : "Anx2";
                    filePath = objGetGSTNdataBL.ExportNormalA1A2Json(_lsTablSumm, sCompName, iPrefPlaceofSupply, sGSTIN, objGetGSTNdata, tbltype, ref strError);
                }
                else if (screen == 10)
                {
                    filePath = objGetGSTNdataBL.ExportNormalPMTJson(_lsPMTTbl3, sGSTIN, objGetGSTNdata, ref strError);
                }
                return Json(new { status = 0, filepath = filePath, strError });
            }
            else
                return View(LoginInfo);
        }

    }
}
