/*
 * Builds the Sugam return screen. It turns the chosen year and month or quarter into an integer
 * date range and packs the request into a StatuatoryReturns object kept in session. It then
 * resolves the GSTIN and place-of-supply state code, either from a multi-entity tag or from the
 * company preferences. Finally it loads the data for the requested screen through NewGSTReturnsBLW
 * into a dynamic model for the view. Screens 5 and 6 also leave supplier-wise, document-wise and
 * table summaries in session for later requests to read. A selected tag with no GSTIN sends the
 * user back to TaxationReturns instead.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region ******** Sugam ********

        /// <summary>
        /// iReportRange 1 means a single month and 2 means a quarter; any other value leaves both
        /// dates at 0. screen picks the dataset (4, 5 or 6). Any other value, including null,
        /// renders the view with an empty model.
        /// </summary>
        public ActionResult Sugam(int iCompanyId, int iTag, string sTagName, string sTag, string sYear, int iReportRange, string sReportRange, string MonthQuarter, string sTypeofReturns, int iPMTType, int? screen, int? type)
        {
            ViewBag.Version = "web";
            // CompanyId goes into session first because the next lines read it back from there.
            Session["CompanyId"] = iCompanyId;

            int yearid = FConvert.GetYearId(Convert.ToInt32(Session["CompanyId"]));

            // objPref and strError are controller fields; objPref is changed further down (sGSTIN)
            // and handed to the loaders through objSta.Preferences.
            objPref = objBLPreferences.GetPreferencesDetails(Convert.ToInt32(Session["CompanyId"]), yearid, ref strError);

            StatuatoryReturns objSta = new StatuatoryReturns();
            BL_DateTime objbl = new BL_DateTime();
            List<Annexure1Summary> lstSugamAnnexure1 = new List<Annexure1Summary>();
            List<Annexure1Summary> lstNormalReturn = new List<Annexure1Summary>();
            List<ExclusionData> lstExclData = new List<ExclusionData>();
            List<Annexure1TableSummary> ltsDocWise = new List<Annexure1TableSummary>();
            List<Annexure1TableSummary> lstDateWis = new List<Annexure1TableSummary>();
            List<Annexure1TableSummary> lstTableSummary = new List<Annexure1TableSummary>();
            long iStartDate = 0;
            long iEndDate = 0;
            int iPrefPOSCode = 0;
            string sGSTIN = string.Empty;

            if (iReportRange == 1)
            {
                // sYear holds two years joined by a hyphen, start year first. Months 4 to 12 take
                // the first year and months 1 to 3 take the second. So with sYear "A-B", month 2
                // uses B and month 5 uses A.
                string[] sYearSeries = sYear.Split('-');
                // Only the first three letters of MonthQuarter are used, lower-cased, so a full or
                // abbreviated month name both work.
                var monSearch = objBLGen.GetMonthNum(MonthQuarter.ToLower().Substring(0, 3));
                iStartDate = objbl.DateToInt(objbl.StringToDate("01-" + monSearch + "-" + sYearSeries[Convert.ToInt32(monSearch) > 3 ? 0 : 1]));
                // DaysInMonth gives the real last day, so February ends on 28 or 29 depending on
                // the resolved year.
                iEndDate = objbl.DateToInt(objbl.StringToDate(DateTime.DaysInMonth(Convert.ToInt32(sYearSeries[Convert.ToInt32(monSearch) > 3 ? 0 : 1]), Convert.ToInt32(monSearch)) + "-" + monSearch + "-" + sYearSeries[Convert.ToInt32(monSearch) > 3 ? 0 : 1]));
            }
            else if (iReportRange == 2)
            {
                string[] sQuartersYears = sYear.Split('-');
                // The quarter names must match exactly, including case and spacing; an unmatched
                // name leaves both dates at 0. Quarters 1 to 3 use the first year and Quarter 4
                // uses the second.
                switch (MonthQuarter)
                {
                    case "Quarter 1":
                        iStartDate = objbl.DateToInt(objbl.StringToDate("01-04-" + sQuartersYears[0]));
                        iEndDate = objbl.DateToInt(objbl.StringToDate("30-06-" + sQuartersYears[0]));
                        break;

                    case "Quarter 2":
                        iStartDate = objbl.DateToInt(objbl.StringToDate("01-07-" + sQuartersYears[0]));
                        iEndDate = objbl.DateToInt(objbl.StringToDate("30-09-" + sQuartersYears[0]));
                        break;

                    case "Quarter 3":
                        iStartDate = objbl.DateToInt(objbl.StringToDate("01-10-" + sQuartersYears[0]));
                        iEndDate = objbl.DateToInt(objbl.StringToDate("31-12-" + sQuartersYears[0]));
                        break;

                    case "Quarter 4":
                        iStartDate = objbl.DateToInt(objbl.StringToDate("01-01-" + sQuartersYears[1]));
                        iEndDate = objbl.DateToInt(objbl.StringToDate("31-03-" + sQuartersYears[1]));
                        break;
                }
            }

            // iPrefPOSCode is still 0 at this point; the real state code is only known after the
            // preference branch below and is written back into objSta later.
            objSta.Preferences = objPref;
            objSta.iTag = iTag;
            objSta.sTagName = sTagName;
            objSta.sTag = sTag;
            objSta.sYear = sYear;
            objSta.sDateOption = sReportRange;
            objSta.sMonthQuarterFY = MonthQuarter;
            objSta.sTypeofReturn = sTypeofReturns;
            objSta.iPrefPOSCode = iPrefPOSCode;
            objSta.iTypeofPMTReturn = iPMTType;
            objSta.iFromDate = iStartDate;
            objSta.iToDate = iEndDate;

            Session["StatuatoryReturns"] = objSta;

            // A positive preference tag means multi-entity mode. In that mode the GSTIN and state
            // code come from the tag the user picked (objSta.iTag), not from the company record.
            if (objPref.iTag > 0)
            {
                // Multi Entity Preferences
                bool bIsGroup = false;
                decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;

                sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, objSta.iTag, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                // The tag's GSTIN overwrites the preference value so that everything reading
                // objPref afterwards sees the entity's GSTIN.
                objPref.sGSTIN = sGSTIN;
                iPrefPOSCode = objBLGen.GetMultiEnityTagStateIsGroup(iCompanyId, objPref.iTag, objSta.iTag, ref bIsGroup, ref strError);

                // Without a GSTIN the return can't be built, so the request is logged and
                // redirected instead of loading data.
                if (string.IsNullOrWhiteSpace(sGSTIN))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTController] : Sugam : Selected tag (" + objSta.sTagName + ") GSTIN can not be empty.");
                    return RedirectToAction("TaxationReturns", "GST", new { iCompanyId });
                }
            }
            else
            {
                // Default Company Preferences
                sGSTIN = objPref.sGSTIN;
                // A blank state code becomes 0; a non-numeric code makes Convert.ToInt32 throw.
                iPrefPOSCode = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
            }

            // This must run before the loaders below, which read the state code from objSta.
            objSta.iPrefPOSCode = iPrefPOSCode;

            NewGSTReturnsBLW newGstBlw = new NewGSTReturnsBLW();
            dynamic objTableList = new System.Dynamic.ExpandoObject();

            if (screen==4)
            {
                ViewBag.Heading = "Sugam (Return-3)";
                ViewBag.Screen =Convert.ToString( screen);
                // Any loader error lands in the strError field; it is not checked before the view
                // is shown.
                GSTSugamDataList lstSugamData = newGstBlw.LoadSugamData(iCompanyId, objSta, out strError);
                objTableList.NormalRet3 =lstSugamData;
            }else if(screen==5)
            {
                ViewBag.Heading = "Sugam ANX-1";
                ViewBag.Screen = Convert.ToString(screen);
                ViewBag.TableNames = objBlWGen.BindTableName(5);
                // The loader fills all the lists through ref. Only the exclusion and annexure
                // lists go to the view; the rest are parked in session.
                newGstBlw.LoadSugamAnnexure1Data(iCompanyId, objSta, ref lstSugamAnnexure1, ref lstExclData, ref ltsDocWise, ref lstDateWis, ref lstTableSummary,ref lstNormalReturn, ref strError);
                objTableList.ExclusionData = lstExclData;
                objTableList.SugamAnex1 = lstSugamAnnexure1;
                Session["SupplierWiseDate"] = lstDateWis;
                Session["DocumentWiseDate"] = ltsDocWise;
                Session["TableSummary"] = lstTableSummary;
                Session["MainSummary"] = lstNormalReturn;
            }else if(screen==6)
            {
                ViewBag.TableNames = objBlWGen.BindTableName(6);
                ViewBag.Screen = Convert.ToString(screen);
                // The constant 8 is passed as given. The annexure result comes back as the return
                // value, while the summaries arrive through the ref lists.
                var oSugamAnnexure2 = newGstBlw.LoadSahajSugamAnnexure2Data(iCompanyId, 8, objSta, ref lstSugamAnnexure1, ref lstExclData, ref ltsDocWise, ref lstDateWis, ref lstTableSummary, ref strError);
                objTableList.SugamAnex2 = oSugamAnnexure2;
                objTableList.ExclusionData = lstExclData;
                Session["SupplierWiseDate"] = lstDateWis;
                Session["DocumentWiseDate"] = ltsDocWise;
                Session["TableSummary"] = lstTableSummary;
                ViewBag.Heading = "Sugam Annexure-2";
            }

            // "Multientity" and an empty tag name both leave the tag out of the heading label.
            if (string.IsNullOrWhiteSpace(sTagName) || sTagName == "Multientity")
            {
                ViewBag.Lable = sYear + " / " + MonthQuarter;
            }
            else
            {
                ViewBag.Lable = sYear + " / " + MonthQuarter + " / " + sTagName;
            }

            return View(objTableList);
        }

        #endregion
    }
}
