/*
 * Exports a GSTR-2 return as a JSON file for one company and period, built from the statuses the
 * user set in eight grids. The action loads company preferences, turns the period text into a
 * month range and fetches online GSTR-2 data. With no data it renders the grid partial view
 * instead. Otherwise it has the JSON generated, records a tracking entry when a CDID is available,
 * and returns the file name. Class fields such as sPrefGSTIN, iMultiTag, sMultiCompanyName,
 * objPref and strError are shared with other parts of GSTController.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        [HttpPost]
        public ActionResult GenerateJsonGstr2(List<GSTRReportDataSaving> lstmatchdataGrid, List<GSTRReportDataSaving> lstMismatchdataGrid, List<GSTRReportDataSaving> lstDNAAGrid, List<GSTRReportDataSaving> lstavilableaccountGrid, List<GSTRReportDataSaving> lstimportGrid, List<GSTRReportDataSaving> lstURDPurchaseGrid, List<GSTRReportDataSaving> lstothersGrid, List<GSTRReportDataSaving> lstadvpaymentGrid, string sDate, GSTR1Filter objfilter, int iCompanyId)
        {
            // Tracking below reads these class fields, so they are reset before each run; -1 means
            // no tag is selected.
            GSTR2AW objgstr2aw = new GSTR2AW();
            List<B2BIMPRCMInvoices> lstforPartA = new List<B2BIMPRCMInvoices>();
            sPrefGSTIN = string.Empty;
            iPrefPlaceofSupply = -1;
            iMultiTag = -1;

            string sJsonData = "";

            // Preferences are read for the company's current year, and objPref feeds both data
            // filling and JSON generation.
            int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref strError);

                string sFilterData1 = string.Empty;
                List<GSTR1Filter> lstcustfilterdinput = GSTRFilterdata(iCompanyId, objfilter);
                int iMonthStart = 0;
                int iMonthEnd = 0;
            // Spaces are removed from the period text before the query is built, and iMonthStart
            // and iMonthEnd are returned by ref for FillGSTR2Data.
            string sSEDatesQry = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iMonthStart, ref iMonthEnd);

            // lstforPartA and sFilterData1 are filled by ref but not read again in this action.
            G2OnlineData lstG2OnlineData = objgstr2aw.FillGSTR2Data(iCompanyId, false, sSEDatesQry, objPref, new List<GSTR2Report>(), new List<GSTR2Report>(), string.Empty, sDate, lstcustfilterdinput, sCustFilterQry, ref lstforPartA, ref sFilterData1, iMonthStart, iMonthEnd, null);


            // JSON is produced only if at least one of these seven fetched lists has rows;
            // otherwise the else branch shows the grid with a message.
            if (lstG2OnlineData.lstDAAData.Count > 0 || lstG2OnlineData.lstFIMPCDData.Count > 0 || lstG2OnlineData.lstRCUR.Count > 0 || lstG2OnlineData.lstG2Nil.Count > 0 || lstG2OnlineData.lstG2AP.Count > 0 || lstG2OnlineData.lstG2APATj.Count > 0 || lstG2OnlineData.lstMetric.Count > 0)
            {
                 // GenerateJson receives only the user's grid selections, not lstG2OnlineData, and
                 // returns a file name without extension or the validation message checked below.
                 sJsonData = objgstr2aw.GenerateJson(Convert.ToBoolean(Session["bValreNix_Version"]), objPref, lstmatchdataGrid, lstMismatchdataGrid, lstDNAAGrid, lstavilableaccountGrid, lstimportGrid, lstURDPurchaseGrid, lstothersGrid, lstadvpaymentGrid, sDate);
                if (!string.IsNullOrWhiteSpace(sJsonData))
                {
                    string str = "Select at least one status action in any of the grid.";
                    if (sJsonData == str || sJsonData=="")
                    {
                        // The validation message goes back with ".log" appended, giving "Select at
                        // least one status action in any of the grid..log", and no tracking entry
                        // is written.
                        return Json(sJsonData + ".log");
                    }
                    // A CDID stored in the session wins; otherwise the business layer supplies one
                    // using the Lyte flag.
                    string sCDID = string.Empty;
                    bool bLytAPI = Convert.ToBoolean(Session["bValreNix_Version"]);
                    if (Session["CDID"] != null)
                    {
                        sCDID = Session["CDID"].ToString();
                    }
                    else
                    {
                        sCDID = objBLGen.GETFocus_CDID(bLytAPI);
                    }

                    if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(sCDID))
                    {

                        // With a tag configured, the GSTIN comes from the tag group chosen in the
                        // filter. Without one, the preference GSTIN is used.
                        if (objPref.iTag > 0)
                        {
                            List<TagDetails> lstgget = objBLPreferences.GetTagsData(iCompanyId, objPref.iTag, ref strError);

                            if (lstgget != null)
                            {
                                if (lstgget.Count() > 0)
                                {
                                    string sTagname = lstgget[0].MasterName;
                                    string sGSTNIs = string.Empty;
                                    string sulGSTNIs = string.Empty;
                                    bool bulflag = false;

                                    // If the filter carries no positive tag value, sGSTNIs stays
                                    // empty and iMultiTag stays -1, so tracking is saved with an
                                    // empty GSTIN.
                                    if (lstcustfilterdinput.Count() > 0 && lstcustfilterdinput[0].TagVal>0)
                                    {
                                        iMultiTag = lstcustfilterdinput[0].TagVal;
                                        if (!(iMultiTag>0))
                                        {
                                            return Json(new { Javascript = true, Response = "Selected tag (" + sTagname + ")  selection is mandatory." });
                                        }
                                        decimal dAggregateTurnOverLFY;
                                        dAggregateTurnOverLFY = 0;
                                        decimal dAggregateTurnOverAprJun;
                                        dAggregateTurnOverAprJun = 0;
                                        // Returns the GSTINs grouped under the chosen tag. The
                                        // turnover values and bulflag it fills by ref are not used
                                        // here.
                                        sGSTNIs = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iMultiTag, ref bulflag, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                                        if (string.IsNullOrWhiteSpace(sGSTNIs))
                                        {
                                            // Stops before tracking and before the ".json" suffix,
                                            // so the client gets a JSON object with Javascript and
                                            // Response instead of a file name.
                                            return Json(new { Javascript = true, Response = "Selected tag (" + sTagname + ") in filter GSTIN can not be empty." });
                                        }
                                    }

                                    sPrefGSTIN = sGSTNIs;
                                    sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyId, objPref.iTag, iMultiTag, ref strError);
                                }
                            }
                        }
                        else
                        {
                            sPrefGSTIN = objPref.sGSTIN;
                            sMultiCompanyName = "";
                        }
                        int iIsLyte = 0;
                        if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        {
                            iIsLyte = 1;
                        }
                        string sJGTiMonth = objBLGen.GetJGTRetPeriod(sDate);
                            // The argument 2 marks GSTR-2, and 0 in the eighth position marks a
                            // generated file. Its result is not checked.
                            int iST = new BL_General().SaveJsonGenerationTracking(sJGTiMonth, iCompanyId, sPrefGSTIN, sMultiCompanyName, 2, iIsLyte, sCDID, 0, 0, iMultiTag, "", "", 0, ref strError);
                    }
                    // The extension is added after tracking, so "abc" becomes "abc.json", which
                    // the client receives as the path.
                    sJsonData = sJsonData + ".json";
                    ViewBag.sJsonPath = sJsonData;
                }
                // Reached only when GenerateJson returned null or whitespace, because a non-blank
                // result ends with ".json" by this point.
                if (string.IsNullOrWhiteSpace(sJsonData))
                {
                    string sCDID = string.Empty;
                    bool bLytAPI = Convert.ToBoolean(Session["bValreNix_Version"]);
                    if (Session["CDID"] != null)
                    {
                        sCDID = Session["CDID"].ToString();
                    }
                    else
                    {
                        sCDID = objBLGen.GETFocus_CDID(bLytAPI);
                    }

                    if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(sCDID))
                    {
                        string sJGTiMonth = objBLGen.GetJGTRetPeriod(sDate);
                        int iIsLyte = 0;
                        if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        {
                            iIsLyte = 1;
                        }
                        // Unlike the success entry, this one passes 1 in the eighth position and
                        // includes the product version text. sPrefGSTIN and sMultiCompanyName keep
                        // whatever values were last assigned to these fields.
                        int iST = new BL_General().SaveJsonGenerationTracking(sJGTiMonth, iCompanyId, sPrefGSTIN, sMultiCompanyName, 2, iIsLyte, sCDID, 1, 0, iMultiTag, "", Convert.ToString(objPref.iProductVersion), 0, ref strError);
                    }
                }
                // The view settings are filled even though a Json result is returned. isFocusX is
                // set only for the non-Lyte build.
                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    ViewBag.Version = "Lyte";
                }
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }
                ViewBag.Data = lstG2OnlineData;
                // The client receives a file name ending in ".json", or a blank string when
                // generation produced nothing.
                return Json(sJsonData);
            }
            else
            {
                // The matched, mismatched and DNA lists are replaced with empty ones so the grid
                // view draws empty tables.
                lstG2OnlineData.lstDNAData = new List<GSTR2Report>();
                lstG2OnlineData.lstMatchedData = new List<GSTR2Report>();
                lstG2OnlineData.lstMismatchedData = new List<GSTR2Report>();
                ViewBag.Data = lstG2OnlineData;
                ViewBag.Message = "No focus data found";

                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    ViewBag.Version = "Lyte";
                }
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }

                ViewBag.iCompId = iCompanyId;
                // _GSTR2Grid receives the fetched data as its model, along with the company id and
                // the "No focus data found" message.
                return PartialView("_GSTR2Grid", lstG2OnlineData);
            }
        }
    }
}
