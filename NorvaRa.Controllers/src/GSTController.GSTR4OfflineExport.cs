/*
 * Handles a POST that builds a GSTR-4 offline export for one company, year and quarter. It first
 * settles the GSTIN and place-of-supply state code for the export. When preferences enable a tag,
 * these come from the selected multi-entity tag; otherwise they come from company preferences, and
 * an older GSTIN is chosen in some cases unless the quarter's Daman-Diu flag is set. It also
 * builds the customer filter query and multi-entity parameter, then passes everything to
 * GSTR4OfflineW.UploadExcelDataToOfflineTool. The string that call returns decides the reply: JSON
 * for the offline form, otherwise a redirect to GSTR4Online. Controller fields shared with the
 * rest of the class (objPref, sPrefGSTIN, iPrefPlaceofSupply, sCustFilterQry, sMultiCompanyName,
 * strError) carry values between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Web.UI;
using System.Web.UI.WebControls;
using PagedList;
using System.Web.Caching;
using TelsaRix.Schema;
using ClosedXML.Excel;


namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// sForm chooses the kind of reply on the no-data and template-error paths, and
        /// sMultientityTxt is used only to build the user-facing JSON messages.
        /// </summary>
        [HttpPost]
        public ActionResult GSTR4OfflineExport(int iCompanyId, int iYear, string sQuarter, int iMultiEntity, bool bDoNotExportProduct, int iOutput,  string sForm,string sMultientityTxt = "")
        {
            string sMultiEntityParameter = string.Empty;
            GSTR4OfflineW objGSTR4O = new GSTR4OfflineW();
            List<GSTR1Filter> objFilter = new List<GSTR1Filter>();
            string sDependentParamList = string.Empty;
            int iYearId = FConvert.GetYearId(iCompanyId);
            // objPref is the shared preferences field; it is read for the tag and state codes and
            // changed below before being handed to the export.
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref strError);
            // The quarter and year are joined with one space, and GetDamanDiuFlag turns that
            // string into a flag that the code tests for 0 and 1.
            string sqtrstr = sQuarter + " " + iYear;
            int iDaman = objBLGen.GetDamanDiuFlag(sqtrstr);

            // A positive iTag means the GSTIN, state and filter come from the selected
            // multi-entity tag instead of the company.
            if (objPref.iTag > 0)
            {//Multientity (Tag)
                bool isGroup = false;
                string strGSTIN = string.Empty;
                string sGSTTin = string.Empty;
                decimal dAggregateTurnOverLFY = 0;
                decimal dAggregateTurnOverAprJun = 0;

                // One call returns the tag GSTIN and also fills isGroup and both turnover figures
                // through ref.
                strGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iMultiEntity, ref isGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                // A last-FY turnover of zero or less stops the export with output 0, whatever
                // sForm is.
                if (dAggregateTurnOverLFY <= 0)
                {
                    ViewBag.GSTINMessage = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + iMultiEntity + ").";
                    return Json(new { output = 0, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sMultientityTxt + ")." });
                }
                else
                {
                    int iStateCode = 0;
                    strError = string.Empty;
                    // When iDaman is 1 the old-GSTIN lookup is skipped, so State_None is empty,
                    // iStateCode stays 0 and the else branch below is taken.
                    string State_None = iDaman == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompanyId, objPref.iTag, iMultiEntity, ref iStateCode, ref strError);//set blank in case of daman-diu
                    // State code 25 outside a flagged quarter exports under the tag's old GSTIN,
                    // which must not be blank.
                    if (iDaman == 0 && iStateCode == 25)
                    {
                        if (string.IsNullOrWhiteSpace(State_None))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + iMultiEntity + ") OLD GSTIN can not be empty.";
                            return Json(new { output = 0, Message = "Selected tag (" + sMultientityTxt + ") OLD GSTIN can not be empty." });
                        }

                        sPrefGSTIN = State_None;
                        iPrefPlaceofSupply = iStateCode;
                    }
                    else
                    {
                        // Any other case needs the tag's current GSTIN, and the state code is
                        // fetched separately for it.
                        if (string.IsNullOrWhiteSpace(strGSTIN))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + iMultiEntity + ") GSTIN can not be empty.";
                            return Json(new { output = 0, Message = "Selected tag (" + sMultientityTxt + ") GSTIN can not be empty." });
                        }
                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompanyId, objPref.iTag, iMultiEntity, ref isGroup, ref strError);
                        sPrefGSTIN = strGSTIN;
                    }
                    // Copying the turnovers into objPref is what makes them reach the export call.
                    objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                    objPref.fAggregateTurnOverAprJun = dAggregateTurnOverAprJun;
                    // For a group tag, a blank parameter falls back to the tag id; a null one is
                    // passed unchanged to GetTagQryIsGroup.
                    if (isGroup == true)
                    {
                        sMultiEntityParameter = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, iMultiEntity, ref strError);
                        if (sMultiEntityParameter != null)
                        {
                            if (String.IsNullOrWhiteSpace(sMultiEntityParameter))
                                sMultiEntityParameter = iMultiEntity.ToString();
                        }
                        sCustFilterQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sMultiEntityParameter);
                    }
                    else
                    {
                        sMultiEntityParameter = iMultiEntity.ToString();
                        sCustFilterQry = objBLG1.GetTagQry(iCompanyId, objPref.iTag, iMultiEntity);
                    }
                    sGSTTin = sCustFilterQry;
                    sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyId, objPref.iTag, iMultiEntity, ref strError);
                    // dAggregateTurnOverLFY and dAggregateTurnOverAprJun are passed by ref again
                    // here, after they have already been copied into objPref, so later changes to
                    // them do not reach the export.
                    objPref.iTypeofTaxPayer = objBLGen.GetMETagTypeofTaxpayersGSTIN(iCompanyId, objPref.iTag, iMultiEntity, ref strGSTIN, ref strError, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun);
                }
            }
            else
            {
                int iStateCoed = 0;
                // If sOLDStateCode does not parse, TryParse leaves iStateCoed at 0, which leads to
                // the current-GSTIN branch.
                if (Int32.TryParse(objPref.sOLDStateCode, out iStateCoed)) ;
                // Without the Daman-Diu flag, a positive old state code exports under the old
                // GSTIN and that code.
                if (iDaman == 0)
                {
                    if (iStateCoed > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iStateCoed;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // A blank state code gives 0; a non-numeric one makes Convert.ToInt32
                        // throw a FormatException.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                }
            }

            BLGSTR4 BLGSTR4 = new BLGSTR4();
            int FinancialMonth = 0;
            int FinancialYear = 0;
            // Besides the date string for the quarter, this call sets FinancialMonth and
            // FinancialYear through ref, and both go on to the export.
            string strFinancialDates = BLGSTR4.GetSEQuarterDatesQry(iYear.ToString(), sQuarter, ref FinancialMonth, ref FinancialYear);
            // A missing session value converts to false. sDependentParamList is filled by ref and
            // sent back in each JSON reply from here on.
            string output = objGSTR4O.UploadExcelDataToOfflineTool(Convert.ToBoolean(Session["bValreNix_Version"]), iCompanyId, iYear, sQuarter, strFinancialDates, objPref, objFilter, sCustFilterQry, iMultiEntity, iPrefPlaceofSupply, bDoNotExportProduct, sPrefGSTIN, sMultiCompanyName, sMultiEntityParameter, iOutput, ref sDependentParamList, FinancialMonth, FinancialYear);
            // An empty or whitespace result means no data was found for the period.
            if (string.IsNullOrWhiteSpace(output))
            {
                // The ViewBag is refilled with one blank multi-entity entry, the year and quarter
                // lists and a version label; IsFocusX is checked only for the non-Lyte version.
                ViewBag.MultiEntityData = new MultiEntity { MultiEntityData = new List<MultiEntity> { new MultiEntity { iMasterId = 0, sName = "", } } };
                ViewBag.MultiEntity = "Multi Entity";
                ViewBag.Message = "No focus data found";
                ViewBag.Year = objBlWGen.BindYear("");
                ViewBag.Quarter = objBlWGen.BindQuarter();
                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                    ViewBag.Version = "Lyte";
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }

                // Only an exact, case-sensitive "Offline" gets JSON; any other value redirects to
                // GSTR4Online with the company id.
                if (sForm == "Offline")
                {
                    return Json(new { output = 0, Message = "No focus data found", DependentParamList = sDependentParamList });
                }
                else
                {
                    return RedirectToAction("GSTR4Online", "GST", new { iCompId = iCompanyId });
                }
            }
            else
            {
                // The template errors are recognised by exact text, so if the export returns
                // different wording, the reply falls through to the output 1 branches.
                if (output == "GST Template folder does not exists in focus folder.")
                {
                    ViewBag.MultiEntityData = new MultiEntity { MultiEntityData = new List<MultiEntity> { new MultiEntity { iMasterId = 0, sName = "", } } };
                    ViewBag.MultiEntity = "Multi Entity";
                    ViewBag.Message = output;
                    ViewBag.Year = objBlWGen.BindYear("");
                    ViewBag.Quarter = objBlWGen.BindQuarter();
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }

                    if (sForm == "Offline")
                    {
                        return Json(new { output = 0, Message = output, DependentParamList = sDependentParamList });
                    }
                    else
                    {
                        return RedirectToAction("GSTR4Online", "GST", new { iCompId = iCompanyId });
                    }
                }
                else if (output == "GSTR4 upload template file (GSTR_4_Offline_Utility_v3.0.xls) does not exists in GST Template folder.")
                {
                    ViewBag.MultiEntityData = new MultiEntity { MultiEntityData = new List<MultiEntity> { new MultiEntity { iMasterId = 0, sName = "", } } };
                    ViewBag.MultiEntity = "Multi Entity";
                    ViewBag.Message = output;
                    ViewBag.Year = objBlWGen.BindYear("");
                    ViewBag.Quarter = objBlWGen.BindQuarter();
                    if (Convert.ToBoolean(Session["bValreNix_Version"]))
                        ViewBag.Version = "Lyte";
                    else
                    {
                        ViewBag.Version = "Focusweb";
                        ViewBag.isFocusX = IsFocusX(objPref);
                    }

                    if (sForm == "Offline")
                    {
                        return Json(new { output = 0, Message = output, DependentParamList = sDependentParamList });
                    }
                    else
                    {
                        return RedirectToAction("GSTR4Online", "GST", new { iCompId = iCompanyId });
                    }
                }
                else if (output.Contains(".log") || output.Contains(".json"))
                {
                    return Json(new { output = 1, Message = output, DependentParamList = sDependentParamList});
                }
                else
                    return Json(new { output = 1, Message = output, DependentParamList = sDependentParamList });
            }
        }
    }
}
