/*
 * Builds the GSTR-3B summary grids for one company and period, and returns them as the
 * _GSTR3BGrids partial view or as a JSON message when a check fails. It first works out which
 * GSTIN and place of supply apply, taken from the selected multi-entity tag or from the company
 * preferences, and stores them in class members (objPref, iMultiTag, sPrefGSTIN,
 * iPrefPlaceofSupply, sMultiCompanyName). It then builds the period's date query and may stop
 * early on the filed-date check. Otherwise it fetches the 3B sections through BLReturnsOnline,
 * regroups the inter-state rows per place of supply and totals the vouchers by business type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Data.SqlClient;

using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using NorvaRa;
using DradeVel.IXVEBEX;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Transactions.DataStructs;
using Focus.Transactions.BL;
using PagedList;
using DradeVel.Help;
using Newtonsoft.Json;
using Microsoft.CSharp;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Focus.GSTN.API;
using static Focus.GSTN.API.GSTNConstants;
using DataTable = System.Data.DataTable;
using JToken = Newtonsoft.Json.Linq.JToken;
using DocumentFormat.OpenXml.VariantTypes;
using System.IO.Compression;
using QRCoder;
using BarcodeLib;
using TelsaRix.Schema.Models.GSTR3B;
using TelsaRix.Schema.Models.GSTR9;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// sDate is the period text. Spaces are removed before it goes to GetDamanDiuFlag and
        /// GetSEDatesQry, but it goes into the filter unchanged and is sent back as data in every
        /// JSON reply. A failed check answers with JSON (result true plus a Message) while success
        /// renders the partial view, so callers must handle both shapes.
        /// </summary>
        public ActionResult ReturnsGSTR3BData(int iCompId, int TagMasterId, string sDate, int Datatoview, string sOutput, bool bFiledDateChecked)
        {
            ViewBag.iCompId = iCompId;
            ViewBag.TagMasterId = TagMasterId;
            bool IsLyte_Version = false;
            string sError = string.Empty;
            // The year id derived from the company is used both for the preferences load and for
            // the filed-date check.
            int iYearId = FConvert.GetYearId(iCompId);
            // Preferences are loaded for the current year here.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, iYearId, ref sError);
            // A missing session flag is handled like false: both paths label the view Focusweb and
            // set isFocusX from preferences. Only a true flag marks the Lyte version, which later
            // goes into the filter as bLyteVersion.
            if (Session["bValreNix_Version"] != null)
            {
                if (Convert.ToBoolean(Session["bValreNix_Version"]) == true)
                {
                    IsLyte_Version = true;
                    ViewBag.Version = "Lyte";
                }
                else
                {
                    ViewBag.Version = "Focusweb";
                    ViewBag.isFocusX = IsFocusX(objPref);
                }
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }

            // The view is told Enable only when the global returns API switch is on and at least
            // one returns credential exists for this company and tag setting.
            string sEnableAPI = "Disable";
            if (!GSTNConstants.GSTReturnsAPIEnable)
                sEnableAPI = "Disable";
            else
            {
                List<ReturnsCredentials> ReturnsCredentials = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref sError);
                if (ReturnsCredentials.Count > 0)
                {
                    sEnableAPI = "Enable";
                }
            }
            ViewBag.EnableAPI = sEnableAPI;

            ViewBag.YearDropDown = sDate;
            try
            {
                string sPreferenceTags = string.Empty;
                // The flag is read from the period text. At 1 the old-GSTIN lookup below is
                // skipped. At 0 the old GSTIN and state may replace the current ones for state id
                // 25.
                int iDatewiseFlag = objBLGen.GetDamanDiuFlag(sDate.Replace(" ", ""));
                // A positive iTag means the company's returns are split by tag. Otherwise GSTIN
                // and state come straight from preferences in the else branch.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> objTagDetails = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref sError);
                    // A null tag list ends the request with result 0 and the error text. An empty
                    // list falls through with no GSTIN resolved and an empty group-tag string.
                    if (objTagDetails != null)
                    {
                        if (objTagDetails.Count() > 0)
                        {
                            string sTagName = objTagDetails[0].MasterName;
                            string sGSTIN = string.Empty;
                            bool IsGrp = false;
                            if (objPref.iTag > 0)
                            {
                                // The tag id from the request becomes the multi-entity master used
                                // by every lookup that follows. This branch is entered whenever the
                                // company uses tags, so a missing or zero id reaches the
                                // mandatory-selection message below.
                                iMultiTag = TagMasterId;
                                if (iMultiTag <= 0)
                                {
                                    return Json(new { result = true, Message = "Selected tag (" + sTagName + ")  selection is mandatory.", data = sDate });
                                }
                                else
                                {
                                    decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                                    // One call returns the tag's GSTIN and also fills the group
                                    // flag and both aggregate turnover figures through ref
                                    // parameters.
                                    sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref IsGrp, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                                    // A zero or negative last-year turnover stops the request
                                    // before any state is resolved, because these figures are
                                    // copied into objPref for the data fetch.
                                    if (dAggregateTurnOverLFY <= 0)
                                    {
                                        return Json(new { result = true, Message = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sTagName + ").", data = sDate });
                                    }
                                    int iStateId = 0;
                                    // With the flag at 1 the old lookup is skipped. iStateId then
                                    // stays 0, and the flag-1 branch below reads the current
                                    // GSTIN.
                                    string sOldGSTIN = iDatewiseFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, iMultiTag, ref iStateId, ref sError);
                                    if (iDatewiseFlag == 0)
                                    {
                                        // The old GSTIN and old state are used only for state id
                                        // 25. For example, flag 0, old state 25 and a non-empty
                                        // old GSTIN give sPrefGSTIN = old GSTIN and
                                        // iPrefPlaceofSupply = 25.
                                        if (iStateId == 25) // Daman and Diu
                                        {
                                            if (string.IsNullOrWhiteSpace(sOldGSTIN))
                                            {
                                                return Json(new { result = true, Message = "Selected tag (" + sTagName + ") OLD GSTIN can not be empty.", data = sDate });
                                            }
                                            else
                                            {
                                                sPrefGSTIN = sOldGSTIN;
                                                iPrefPlaceofSupply = iStateId;
                                                if (iPrefPlaceofSupply <= 0)
                                                {
                                                    return Json(new { result = true, Message = "Selected tag (" + sTagName + ") OLD State can not be empty.", data = sDate });
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (string.IsNullOrWhiteSpace(sGSTIN))
                                            {
                                                return Json(new { result = true, Message = "Selected tag (" + sTagName + ") GSTIN can not be empty.", data = sDate });
                                            }
                                            else
                                            {
                                                sPrefGSTIN = sGSTIN;
                                                // The place of supply comes from a separate
                                                // tag-state lookup. A result of zero or less means
                                                // the tag has no state, and the request stops.
                                                iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref IsGrp, ref sError);
                                                if (iPrefPlaceofSupply <= 0)
                                                {
                                                    return Json(new { result = true, Message = "Selected tag (" + sTagName + ") State Name can not be empty.", data = sDate });
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(sGSTIN))
                                        {
                                            return Json(new { result = true, Message = "Selected tag (" + sTagName + ") GSTIN can not be empty.", data = sDate });
                                        }
                                        else
                                        {
                                            sPrefGSTIN = sGSTIN;
                                            iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref IsGrp, ref sError);
                                            if (iPrefPlaceofSupply <= 0)
                                            {
                                                return Json(new { result = true, Message = "Selected tag (" + sTagName + ") State Name can not be empty.", data = sDate });
                                            }
                                        }
                                    }
                                    // The tag's turnover figures overwrite those in preferences,
                                    // so the fetch below works with the selected tag's turnover
                                    // instead of the company-level values.
                                    objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                                    objPref.fAggregateTurnOverAprJun = dAggregateTurnOverAprJun;
                                }
                            }
                            // These lookups run for any non-empty tag list and use iMultiTag as
                            // set above.
                            sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, iMultiTag, ref sError);
                            sPreferenceTags = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref sError);
                            // When the tag has no group members, the tag itself is the only id in
                            // the filter list. For example, tag 12 with no group gives "12".
                            if (string.IsNullOrWhiteSpace(sPreferenceTags))
                            {
                                sPreferenceTags = Convert.ToString(iMultiTag);
                            }
                        }
                    }
                    else
                    {
                        return Json(new { result = 0, data = sError });
                    }
                }
                else
                {
                    int iOLDStateCode = 0;
                    // TryParse leaves iOLDStateCode at 0 when the old state code is missing or not
                    // numeric. The condition below is then false, and the current GSTIN and state
                    // are used.
                    if (int.TryParse(objPref.sOLDStateCode, out iOLDStateCode))
                    { }
                    if (iDatewiseFlag == 0 && iOLDStateCode > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOLDStateCode;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // An empty state code gives place of supply 0. A non-numeric one makes
                        // Convert.ToInt32 throw, which lands in the catch below.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                int iEnableCrDrBodyFldsQuery = 0;
                int iAggregateTurnover = 0;
                // Besides returning the start/end date query text, this call fills two flags
                // through ref parameters, and both go into the filter unchanged.
                string sStartEndDate = objBLG1.GetSEDatesQry(sDate.Replace(" ", ""), ref iEnableCrDrBodyFldsQuery, ref iAggregateTurnover);

                if (bFiledDateChecked == true)
                {
                    // When the filed-date check returns a message, every grid list is set to an
                    // empty list. The partial view then shows blank grids with that message and no
                    // data is fetched.
                    var objBLpublic = new BLGSTR3B();
                    string sFiledDateMsg = objBLpublic.Get_GSTR3BBasedonFiledDate(iCompId, iYearId, sStartEndDate);
                    if (!string.IsNullOrWhiteSpace(sFiledDateMsg))
                    {
                        ViewBag.Message = sFiledDateMsg;
                        G3BData barGSTR3B = new G3BData();
                        barGSTR3B.lst3BOutwardSuppliesInwardReverseCharge = new List<GST3BOutwardSuppliesInwardReverseCharge>();
                        barGSTR3B.lstEcomSupplies = new List<GST3BOutwardSuppliesInwardReverseCharge>();
                        barGSTR3B.lstGST3BEligibleITC = new List<GST3BEligibleITC>();
                        barGSTR3B.lst3BGST3BPaymentofTax = new List<GST3BPaymentofTax>();
                        barGSTR3B.lstGST3BExemptNilNonGSTInward = new List<GST3BExemptNilNonGSTInward>();
                        barGSTR3B.lst3BInterURCompositionUINSupplies = new List<GST3BInterURCompositionUINSupplies>();
                        barGSTR3B.lstGST3BITConInputsData = new List<GST3BITC>();
                        barGSTR3B.lstGST3BITConCapitalGoodsData = new List<GST3BITC>();
                        barGSTR3B.GSTR3BTotal = new GSTR3B_Total();
                        return PartialView("_GSTR3BGrids", barGSTR3B);
                    }
                }

                // The filter carries the resolved tag ids, period, date query, place of supply and
                // flags. objPref, which may now hold the tag's turnovers, is passed next to it.
                GSTInvoiceReturns Filter = new GSTInvoiceReturns();
                Filter.GSTReturnType = 1; //R1
                Filter.SourceType = 1; // Sales
                Filter.bFocusOnlineReport = true;
                Filter.iMultiEntityMasterId = iMultiTag;
                Filter.sMultiEntityGroupMasterIds = sPreferenceTags;
                Filter.sDateMonth = sDate;
                Filter.sStartEndDate = sStartEndDate;
                Filter.iPrefPlaceofSupply = iPrefPlaceofSupply;
                Filter.Filter = new InvoiceFilter();
                Filter.bReturnsOnline = false;
                Filter.iEnableCrDrBodyFldsQuery = iEnableCrDrBodyFldsQuery;
                Filter.iAggregateTurnover = iAggregateTurnover;
                Filter.bReconciliation = false;
                Filter.bLyteVersion = IsLyte_Version;
                Filter.bFiledDateChecked = bFiledDateChecked;

                var objBLReOnline = new BLReturnsOnline();
                var itab = objBLReOnline.GetDradeVelR3BData(iCompId, objPref, Filter, out sError);
                if (itab != null)
                {
                    // The "No data found." message is shown only when all eight sections are
                    // empty. If any one section has rows, processing goes on to the regrouping
                    // below.
                    if (itab.lst3BGST3BPaymentofTax.Count <= 0 && itab.lst3BInterURCompositionUINSupplies.Count <= 0 && itab.lst3BOutwardSuppliesInwardReverseCharge.Count <= 0 && itab.lstEcomSupplies.Count <= 0 && itab.lstGST3BEligibleITC.Count <= 0 && itab.lstGST3BExemptNilNonGSTInward.Count <= 0 &&
itab.lstGST3BITConCapitalGoodsData.Count <= 0 && itab.lstGST3BITConInputsData.Count <= 0)
                    {
                        ViewBag.Message = "No data found.";
                        return PartialView("_GSTR3BGrids", itab);
                    }
                }
                // sStateCode holds the place of supply of the previous row, so the grouping works
                // only when rows for one place of supply come next to each other.
                string sStateCode = "";
                // Each wide row holds one place of supply, with separate taxable value and IGST
                // columns for unregistered, composition and UIN supplies.
                List<GST3BInterURCompositionUINSuppliesW> barGST3BInterURCompositionUINSuppliesW = new List<GST3BInterURCompositionUINSuppliesW>();
                if (itab.lst3BInterURCompositionUINSupplies != null)
                {
                    foreach (var item in itab.lst3BInterURCompositionUINSupplies)
                    {
                        GST3BInterURCompositionUINSuppliesW InterURComp = new GST3BInterURCompositionUINSuppliesW();
                        InterURComp.NatureofSupplies = item.NatureofSupplies;
                        InterURComp.PlaceofSupply = item.PlaceofSupply;

                        // When a row repeats the previous place of supply, its values fill the
                        // matching columns of the wide row already added. For example, rows
                        // (Unregistered, 27), (Composition, 27), (UIN, 29) give two wide rows: 27
                        // with SMUP and SMCTP filled, and 29 with only UIN filled.
                        if (sStateCode == item.PlaceofSupply)
                        {
                            // The nature of supply is matched by exact text, so a row with any
                            // other wording adds no amounts to its wide row.
                            if (InterURComp.NatureofSupplies == "Supplies made to Unregistered Persons")
                            {
                                var temp = barGST3BInterURCompositionUINSuppliesW.Where(a => a.PlaceofSupply == item.PlaceofSupply).SingleOrDefault();
                                temp.SMUPIGSTAmount = item.IGSTAmount;
                                temp.SMUPTaxableValue = item.TaxableValue;
                            }
                            if (InterURComp.NatureofSupplies == "Supplies made to Composition Taxable Persons")
                            {
                                var temp = barGST3BInterURCompositionUINSuppliesW.Where(a => a.PlaceofSupply == item.PlaceofSupply).SingleOrDefault();

                                temp.SMCTPIGSTAmount = item.IGSTAmount;
                                temp.SMCTPTaxableValue = item.TaxableValue;
                            }
                            if (InterURComp.NatureofSupplies == "Supplies made to UIN holders")
                            {
                                var temp = barGST3BInterURCompositionUINSuppliesW.Where(a => a.PlaceofSupply == item.PlaceofSupply).SingleOrDefault();
                                temp.UINIGSTAmount = item.IGSTAmount;
                                temp.UINTaxableValue = item.TaxableValue;

                            }
                        }
                        else
                        {
                            // A new place of supply starts a fresh wide row and becomes the
                            // current state before its first columns are filled.
                            sStateCode = item.PlaceofSupply;
                            if (InterURComp.NatureofSupplies == "Supplies made to Unregistered Persons")
                            {
                                InterURComp.SMUPTaxableValue = item.TaxableValue;
                                InterURComp.SMUPIGSTAmount = item.IGSTAmount;
                            }
                            if (InterURComp.NatureofSupplies == "Supplies made to Composition Taxable Persons")
                            {
                                InterURComp.SMCTPTaxableValue = item.TaxableValue;
                                InterURComp.SMCTPIGSTAmount = item.IGSTAmount;
                            }
                            if (InterURComp.NatureofSupplies == "Supplies made to UIN holders")
                            {
                                InterURComp.UINTaxableValue = item.TaxableValue;
                                InterURComp.UINIGSTAmount = item.IGSTAmount;
                            }
                            barGST3BInterURCompositionUINSuppliesW.Add(InterURComp);
                        }
                    }
                    // The wide list is stored as lstUIN3b. When the source list is null an empty
                    // list is stored instead, so the view can loop over it either way.
                    itab.lstUIN3b = barGST3BInterURCompositionUINSuppliesW;
                }
                else
                {
                    itab.lstUIN3b = new List<GST3BInterURCompositionUINSuppliesW>();
                }

                // Both ViewBag JSON strings start empty, so the view has a value even when a
                // voucher list has no rows.
                List<GSTR1Report> barGSTR1Report = new List<GSTR1Report>();
                List<GSTR1Report> TotbarGSTR1Report = new List<GSTR1Report>();
                ViewBag.IncludedJsonDetails = "";
                ViewBag.ExcludedJsonDetails = "";
                if (itab.lstVoucherDetails.Count > 0)
                {
                    // Voucher rows are totalled per business type. InvValue is the taxable value
                    // plus all four tax columns, for example 1000 + 90 + 90 + 0 + 0 = 1180.
                    List<GSTR1Report> barBussinessWise = itab.lstVoucherDetails.GroupBy(x => new { x.BusinessType }).Select(y =>
                    {
                        GSTR1Report Business = new GSTR1Report();
                        Business.BusinessType = y.Key.BusinessType;
                        Business.TaxableValue = y.Sum(z => z.TaxableValue);
                        Business.CGST = y.Sum(z => z.CGST);
                        Business.SGST = y.Sum(z => z.SGST);
                        Business.IGST = y.Sum(z => z.IGST);
                        Business.Cess = y.Sum(z => z.Cess);
                        Business.InvValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.IGST) + y.Sum(z => z.Cess);
                        return Business;
                    }).ToList();
                    // Concatenating onto the empty list gives exactly the grouped totals.
                    barGSTR1Report = barGSTR1Report.Concat(barBussinessWise).ToList();
                    itab.lstSummaryVoucherDetails = barGSTR1Report;
                    // The raw voucher rows go to the view as JSON, next to the grouped summary.
                    ViewBag.IncludedJsonDetails = JsonConvert.SerializeObject(itab.lstVoucherDetails);

                }
                else
                {
                    itab.lstSummaryVoucherDetails = new List<GSTR1Report>();
                }
                if (itab.lstExcludedErrorVoucherDetails.Count > 0)
                {
                    // Excluded and error vouchers are totalled by business type in the same way.
                    // These totals are kept in a separate list from the included summary.
                    List<GSTR1Report> barBussinessWiseErr = itab.lstExcludedErrorVoucherDetails.GroupBy(x => new { x.BusinessType }).Select(y =>
                    {
                        GSTR1Report Business = new GSTR1Report();
                        Business.BusinessType = y.Key.BusinessType;
                        Business.TaxableValue = y.Sum(z => z.TaxableValue);
                        Business.CGST = y.Sum(z => z.CGST);
                        Business.SGST = y.Sum(z => z.SGST);
                        Business.IGST = y.Sum(z => z.IGST);
                        Business.Cess = y.Sum(z => z.Cess);
                        Business.InvValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.IGST) + y.Sum(z => z.Cess);
                        return Business;
                    }).ToList();
                    TotbarGSTR1Report = TotbarGSTR1Report.Concat(barBussinessWiseErr).ToList();
                    itab.lstSummaryExcludedErrorVoucherDetails = TotbarGSTR1Report;
                    ViewBag.ExcludedJsonDetails = JsonConvert.SerializeObject(itab.lstExcludedErrorVoucherDetails);
                }
                else
                {
                    itab.lstSummaryExcludedErrorVoucherDetails = new List<GSTR1Report>();
                }
                // The validation log path is passed to the view only when the fetch produced one.
                if (!string.IsNullOrWhiteSpace(itab.sLogFilePath))
                {
                    ViewBag.ValidationLog = itab.sLogFilePath;
                }
                // This marker tells the view that the grids hold fetched data. The filed-date and
                // no-data paths return before it is set.
                ViewBag.Focusdata = "DataPresent";
                return PartialView("_GSTR3BGrids", itab);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the lookups above, comes back as a JSON
                // message with result true and the period sent back as data.
                return Json(new { result = true, Message = "ReturnsGSTR3BData Error: " + ex.Message, data = sDate });
            }
        }

    }
}
