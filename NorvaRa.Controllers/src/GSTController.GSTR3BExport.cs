/*
 * Turns one company's figures for one month into either an upload file or a single-sheet
 * spreadsheet for the monthly summary return. The action first settles which GSTIN, place of
 * supply, turnover and filter query apply. These come from the selected tag when the preferences
 * use one, and from the company preferences otherwise, and are stored in controller members such
 * as sPrefGSTIN, iPrefPlaceofSupply, sCustFilterQry and objPref. Those members, a date query and
 * the returns-API switch feed one FillGSTR3BData call, whose lists drive everything after it. The
 * JSON path generates the file, saves a tracking row and updates invoice flags. The spreadsheet
 * path turns five lists into DataTables and writes them as stacked sections, each placed by the
 * running row counter iBase.
 */
using DotNet.Highcharts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PagedList;
using TelsaRix.Schema.Models.GSTR1;
using TelsaRix.Schema.Models.GSTR3B;
using DradeVel.DataStructs;
using System.Security.Cryptography;
using Focus.GSTN.API;
using DradeVel.BL;
using DradeVel.IXVEBEX;
using Focus.Common.DataStructs;
using System.Dynamic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using BarcodeLib;
using System.Drawing;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Office2013.Word;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Builds the monthly summary return for one company and month. With Typefile "TypeJson" it
        /// writes the upload file and records tracking; otherwise it lays the figures out on one
        /// worksheet and saves it to the temp folder. Every outcome is returned as JSON with Status
        /// 1 (success, Msg holds a path) or 0 (failure, Msg holds the reason), including exceptions
        /// caught at the end.
        /// </summary>
        [HttpPost]
        public ActionResult GSTR3BExportExcel(int iCompanyId, string sDateMonth, int iTagValue, string sMultientitytext, string Typefile,List<GST3BEligibleITC> EligibleITC, bool bFileDate, string PrevMonth)
        {
            // Every early exit below returns from inside this try. Only two returns carry Status
            // 1: the one after a non-blank JSON path and the one after the spreadsheet is saved.
            // All others report a reason with Status 0.
            try
            {
                // Only the spreadsheet path fills this. The JSON path returns its own path and
                // never reads it, so it stays empty there.
                string storagefilepath = string.Empty;
                // One instance serves the tag state-code lookup, FillGSTR3BData and GenerateJSON.
                // ToDataTable and lstFlagUpdation3B are reached through the type itself instead of
                // this instance.
                GSTR3BW objBLG3B = new GSTR3BW();
                bool bISGroupGSTIN = false;
                // Filled by reference by both tag name lookups further down. The second call
                // overwrites whatever the first wrote, and the place of supply is never taken from
                // it.
                string strPrefStateCode = string.Empty;
                // Stays empty when the preferences have no tag, so in that path FillGSTR3BData
                // receives an empty string as the tag filter value.
                string sMultiTagValue = string.Empty;
                string strFillError = string.Empty;
                // This initial object is replaced by the FillGSTR3BData result before any of its
                // lists is read.
                G3BData objG3B = new G3BData();
                // The year is derived from the company id and is used only to load the preferences
                // on the next lines.
                int yearId = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                // Printed as the legal name in C5:G5. It comes from the tag lookup in the tag path
                // and from the preferences otherwise.
                string sCompanyName = string.Empty;
                // objPref and strError are class members shared by the calls in this action.
                // objPref is changed further down, when a tag's turnover replaces its two turnover
                // values, and is then passed whole into FillGSTR3BData. A null result here would
                // throw on objPref.iTag and end in the catch.
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, yearId, ref strError);
                // The flag lookup receives the month with its spaces removed. The text of
                // sDateMonth itself is later split on its first space into month and year, so the
                // caller must send "Month Year".
                string sFormmonth = sDateMonth.Replace(" ", "");
                // Only a flag of exactly 0 lets either branch below switch to the old GSTIN. Any
                // other value keeps the current registration, in the tag path and in the
                // preference path alike.
                int iDamanDiu = objBLGen.GetDamanDiuFlag(sFormmonth);
                // A positive iTag means returns are kept per business unit. The GSTIN, place of
                // supply, turnover and filter query then come from the selected tag value instead
                // of the company preferences.
                if (objPref.iTag > 0)
                {
                    // Both turnover figures start at zero and are filled by reference by the GSTIN
                    // lookup on the next line. They are copied into objPref once the GSTIN and
                    // place of supply are settled.
                    decimal ATOLastFinancialYear = 0, ATOAprilJune = 0;
                    // sPrefGSTIN holds the tag's current GSTIN at this point and may still be
                    // replaced by the old GSTIN below. bISGroupGSTIN, both turnovers and strError
                    // are filled by reference by the same call.
                    sPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iTagValue, ref bISGroupGSTIN, ref ATOLastFinancialYear, ref ATOAprilJune, ref strError);
                    // The name lookup also fills strPrefStateCode by reference. The place of
                    // supply for a tag is taken from a separate lookup, not from this value.
                    sCompanyName = objBLGen.GetTagCompanyName(iCompanyId, objPref.iTag, iTagValue, ref strPrefStateCode);
                    // Last-year turnover is mandatory for a tag and must be above zero. The
                    // April–June figure is copied over further down without any check.
                    if (ATOLastFinancialYear <= 0)
                    {
                        // The same text is set on ViewBag, written to the log and sent back as
                        // Msg. sMultientitytext is inserted only to name the tag for the user.
                        ViewBag.GSTINMessage = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sMultientitytext + ").";

                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BExportExcel :Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sMultientitytext + "). ");
                        // Returning here means no data is filled, no file is written and no
                        // tracking row is saved.
                        return Json(new { Status = 0, Msg = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag(" + sMultientitytext + ")." }, JsonRequestBehavior.AllowGet);
                    }

                    // Stays 0 unless the old-GSTIN lookup on the next lines runs and sets it by
                    // reference.
                    int iOldStateCode = 0;
                    // Cleared so that the old-GSTIN lookup starts without any message left over
                    // from the earlier tag lookups.
                    strError = string.Empty;
                    // When the flag is 1 the old-GSTIN lookup is skipped entirely. The old GSTIN
                    // is then empty and iOldStateCode stays 0, so the tag's current GSTIN is used.
                    string strOldGSTIN = iDamanDiu == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompanyId, objPref.iTag, iTagValue, ref iOldStateCode, ref strError);
                    // Only an old state code of exactly 25, with the flag at 0, switches both the
                    // GSTIN and the place of supply to the old registration. An empty old GSTIN in
                    // that case stops the export.
                    if (iDamanDiu == 0 && iOldStateCode == 25)
                    {
                        // IsNullOrWhiteSpace treats a GSTIN made only of spaces as empty, so such
                        // a value also stops the export.
                        if (string.IsNullOrWhiteSpace(strOldGSTIN))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + sMultientitytext + ") OLD GSTIN can not be empty.";
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BExportExcel :Selected tag (" + sMultientitytext + ") OLD GSTIN can not be empty. ");
                            return Json(new { Status = 0, Msg = "Selected tag(" + sMultientitytext + ") OLD GSTIN can not be empty." }, JsonRequestBehavior.AllowGet);
                        }
                        // GSTIN and place of supply are switched together. sPrefGSTIN goes into
                        // the JSON file, the tracking row, the sheet header and the saved file
                        // name, and iPrefPlaceofSupply goes into FillGSTR3BData, so both sides
                        // name the same registration.
                        sPrefGSTIN = strOldGSTIN;
                        iPrefPlaceofSupply = iOldStateCode;
                    }
                    else
                    {
                        // Reached when the old state code is not 25 or the flag blocks the switch.
                        // The tag's current GSTIN must then be non-blank, or the export stops
                        // here.
                        if (string.IsNullOrWhiteSpace(sPrefGSTIN))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + sMultientitytext + ") GSTIN can not be empty.";
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BExportExcel :Selected tag (" + sMultientitytext + ") GSTIN can not be empty. ");
                            return Json(new { Status = 0, Msg = "Selected tag(" + sMultientitytext + ") GSTIN can not be empty." }, JsonRequestBehavior.AllowGet);
                        }

                        // The tag's state code comes back as text and is parsed below. It is read
                        // only in this branch, after the GSTIN check has passed.
                        string strStateCode = objBLG3B.GetStateCodefromMultipleEntity(iCompanyId, objPref.iTag, iTagValue);

                        // An empty state code stops the export. A non-numeric one makes
                        // Convert.ToInt32 throw, and the catch block reports it.
                        if (strStateCode == "")
                        {
                            // An undefined place of supply is logged, put on ViewBag and returned
                            // as Msg, in that order, before any data is filled.
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BExportExcel :Place of supply not defined.");

                            ViewBag.PlaceofSupply = "Place of supply not defined.";

                            return Json(new { Status = 0, Msg = "Place of supply not defined." }, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {

                            // Example: a state code text of "27" gives iPrefPlaceofSupply 27, the
                            // value later handed to FillGSTR3BData.
                            iPrefPlaceofSupply = Convert.ToInt32(strStateCode);
                        }
                    }

                    // sMultiCompanyName is a class member that both tracking saves in the JSON
                    // path read. strPrefStateCode is filled by reference a second time here.
                    sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyId, objPref.iTag, iTagValue, ref strPrefStateCode);

                    // Overwriting these two preference values makes FillGSTR3BData see the tag's
                    // turnover instead of the company's, since objPref is passed to it whole.
                    objPref.fAggregateTurnOverLFY = ATOLastFinancialYear;
                    objPref.fAggregateTurnOverAprJun = ATOAprilJune;

                    // The result is the group value for the tag, an empty or blank string, or null
                    // on failure, with strError filled by reference.
                    sMultiTagValue = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, iTagValue, ref strError);

                    // A null result means the lookup failed, and strError carries the reason back
                    // to the caller. An empty or blank result is not an error: the tag value
                    // itself becomes the filter value.
                    if (sMultiTagValue != null)
                    {
                        // Example: with iTagValue 5 and a blank result, the filter value becomes
                        // "5" and the filter query below covers that tag alone.
                        if (string.IsNullOrWhiteSpace(sMultiTagValue))
                            sMultiTagValue = iTagValue.ToString();
                    }
                    else
                    {
                        // This is the only early exit that returns strError itself to the caller.
                        // It is logged first with the same text.
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BExportExcel : " + strError);
                        return Json(new { Status = 0, Msg = strError }, JsonRequestBehavior.AllowGet);
                    }

                    // The filter query is built from sMultiTagValue, so it covers the group value
                    // when one is returned, else only the selected tag.
                    sCustFilterQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sMultiTagValue);
                }
                else
                {
                    // TryParse sets this to 0 when it fails, so an absent or non-numeric old state
                    // code never selects the old registration.
                    int iStateCode = 0;
                    // A missing or non-numeric old state code leaves iStateCode at 0, which falls
                    // through to the current GSTIN and state code.
                    if (int.TryParse(objPref.sOLDStateCode, out iStateCode))
                    { }
                    // Unlike the tag path, which needs an old state code of exactly 25, any
                    // positive old state code switches to the old registration here when the flag
                    // is 0.
                    if (iDamanDiu == 0 && iStateCode > 0)
                    {
                        // Both old values come from the preferences. The GSTIN is taken as stored,
                        // and the parsed old code becomes the place of supply.
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iStateCode;
                    }
                    else
                    {
                        // Used when the flag is not 0 or no positive old state code was parsed.
                        // The current GSTIN and state code from the preferences then apply.
                        sPrefGSTIN = objPref.sGSTIN;
                        // A blank state code gives place of supply 0 rather than an exception.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                    // In this path the printed legal name always comes from the preferences,
                    // whichever registration was chosen.
                    sCompanyName = objPref.sCompanyName;
                }

                // Both days start at 0. They are set by the date-query call below and then passed
                // unchanged to FillGSTR3BData.
                int iStartDay = 0, iEndDay = 0;
                // iStartDay and iEndDay are filled by reference together with the date query, and
                // both are passed on to the fill call.
                string sDateQry = objBLG1.GetSEDatesQry(sDateMonth.Replace(" ", ""), ref iStartDay, ref iEndDay);
                // Stays false unless the check below finds the returns API switched on and at
                // least one credential present.
                bool bGSTReturnApi = false;
                // Credentials are looked up per company and preference tag, and strError is filled
                // by reference. The list is only counted here, never read item by item.
                List<ReturnsCredentials> lstReturnsCredentials = objBLPreferences.GetReturnsCredentials(iCompanyId, objPref.iTag, ref strError);
                // The returns API is used only when it is switched on and at least one credential
                // exists. A null credential list would throw here and be reported through the
                // catch.
                if (GSTNConstants.GSTReturnsAPIEnable && lstReturnsCredentials.Count > 0)
                {
                    // Only this flag leaves the block. FillGSTR3BData receives it, not the
                    // credential list.
                    bGSTReturnApi = true;
                }
                // Every value settled above meets here: the tag filter value, date query, month
                // text, preferences, place of supply, filter query and day range, plus the API
                // switch and the caller's bFileDate and PrevMonth. strFillError is filled by
                // reference.
                objG3B = objBLG3B.FillGSTR3BData(iCompanyId, sMultiTagValue, sDateQry, sDateMonth, objPref, iTagValue, iPrefPlaceofSupply, sCustFilterQry, ref strFillError, iStartDay, iEndDay, bGSTReturnApi, bFileDate, PrevMonth);

                // All eight lists must be non-null. When every one of them is empty nothing is
                // written in either format.
                if (objG3B.lst3BGST3BPaymentofTax.Count <= 0 && objG3B.lst3BInterURCompositionUINSupplies.Count <= 0 && objG3B.lst3BOutwardSuppliesInwardReverseCharge.Count <= 0 && objG3B.lstEcomSupplies.Count <= 0 && objG3B.lstGST3BEligibleITC.Count <= 0 && objG3B.lstGST3BExemptNilNonGSTInward.Count <= 0 && objG3B.lstGST3BITConCapitalGoodsData.Count <= 0 && objG3B.lstGST3BITConInputsData.Count <= 0)
                {
                    // In this case neither a file nor a tracking row is produced, and no invoice
                    // flag is updated.
                    return Json(new { Status = 0, Msg = "No data found." }, JsonRequestBehavior.AllowGet);
                }

                // The comparison is exact and case-sensitive. Any other value, including null or
                // "typejson", falls through to the spreadsheet path.
                if (Typefile == "TypeJson")
                {
                    // The JSON file is built from this totals object, not from the lists that the
                    // spreadsheet path turns into tables.
                    GSTR3B_Total objTotal = objG3B.GSTR3BTotal;

                    // A null total gives the same failure message as a blank generated path, so
                    // the two cases look alike to the caller.
                    if (objTotal != null)
                    {
                        // Only the first element of EligibleITC is ever read. It overwrites the
                        // IGST, CGST, SGST and Cess amounts of every ineligible-ITC entry typed
                        // "RUL" before the file is generated.
                        if (EligibleITC != null && EligibleITC.Count > 0)
                        {
                            // Both itc_elg and its itc_inelg list must be non-null. Otherwise the
                            // loop throws and the catch replies with the exception message.
                            foreach (var itc_inelg in objTotal.itc_elg.itc_inelg)
                            {
                                // The type code must equal "RUL" exactly. Every other entry keeps
                                // the amounts that the fill produced.
                                if (itc_inelg.ty == "RUL")
                                {
                                    // Each of the four caller amounts goes through
                                    // Convert.ToDecimal. A value that cannot be converted throws,
                                    // and the catch reports it with Status 0.
                                    itc_inelg.iamt = Convert.ToDecimal(EligibleITC[0].IGST);
                                    itc_inelg.camt = Convert.ToDecimal(EligibleITC[0].CGST);
                                    itc_inelg.samt = Convert.ToDecimal(EligibleITC[0].SGST);
                                    itc_inelg.csamt = Convert.ToDecimal(EligibleITC[0].Cess);
                                }
                            }
                        }

                        // Filled by reference by GenerateJSON and read only by the tracking save
                        // for a ".log" result.
                        string sFileName = string.Empty;
                        // The returned path is checked twice below. The tracking save looks for
                        // ".log" and the invoice updates look for ".json", so one result can
                        // trigger at most one of the two special cases.
                        string sJsonFilePath = objBLG3B.GenerateJSON(objTotal, sDateMonth, sPrefGSTIN, ref sFileName);

                        // Stays empty when neither the session nor the fetch yields a value, and
                        // an empty or blank CDID skips tracking altogether.
                        string strCDID = string.Empty;
                        // Convert.ToBoolean on a missing session value gives false, so an absent
                        // key counts as the non-Lyte version.
                        bool IsFLDT = Convert.ToBoolean((Session["bValreNix_Version"]));

                        // A CDID cached in the session is preferred. Otherwise it is fetched, and
                        // without a CDID no tracking row is saved.
                        if (Session["CDID"] != null)
                        {
                            // A CDID cached in the session is used as it is, without fetching it
                            // again.
                            strCDID = Session["CDID"].ToString();
                        }
                        else
                        {
                            // The fetched value is not stored in the session here, so the next
                            // request without a cached CDID fetches it again.
                            strCDID = objBLGen.GETFocus_CDID(IsFLDT);
                        }
                        // Tracking needs both the tracking switch and a non-blank CDID. Without
                        // either, the file is still produced and its path returned as usual.
                        if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(strCDID))
                        {
                            // This nested block runs only when the session flag and bLyte_Version
                            // are both true.
                            if (Convert.ToBoolean((Session["bValreNix_Version"])))
                            {
                                if (GSTDBCreation.bLyte_Version)
                                {
                                    // lstFlagUpdation3B is static on GSTR3BW, so its contents
                                    // belong to the type and are shared across requests rather
                                    // than held per call.
                                    if (GSTR3BW.lstFlagUpdation3B != null && GSTR3BW.lstFlagUpdation3B.Count > 0)
                                    {
                                        List<IDNameTag> lstInvInformation = new List<IDNameTag>();
                                        // Rows are grouped on the VType and InvNo pair, so each
                                        // invoice appears once. Each group becomes an IDNameTag
                                        // with VType as Id, InvNo as Name and the tag "JSON
                                        // Generated".
                                        lstInvInformation = GSTR3BW.lstFlagUpdation3B.Select(x => new { VType = x.VType, InvNo = x.InvNo }).GroupBy(y => new { VType = y.VType, InvNo = y.InvNo }).Select(z => new IDNameTag() { Id = z.Key.VType, Name = z.Key.InvNo, Tag = "JSON Generated" }).ToList();
                                    }
                                }

                            }
                            // Unlike the flag and date lookups, this call receives sDateMonth with
                            // its space still in it.
                            string sReturnPeriod = objBLGen.GetJGTRetPeriod(sDateMonth);
                            // Set to 1 when the session flag is true, else left at 0. The same
                            // session flag also produced IsFLDT above.
                            int iLyteIdent = 0;
                            if (Convert.ToBoolean((Session["bValreNix_Version"])))
                            {
                                iLyteIdent = 1;
                            }
                            // A result path containing ".log" is recorded with flag 1 and the
                            // generated file name, and only when that name is non-blank. Every
                            // other path is recorded with flag 0 and no name.
                            if (sJsonFilePath.Contains(".log"))
                            {
                                if (!string.IsNullOrWhiteSpace(sFileName))
                                {
                                    // Whatever this save does, the reply below depends only on
                                    // sJsonFilePath. A failed tracking row does not change the
                                    // Status.
                                    int iResult = objBLGen.SaveJsonGenerationTracking(sReturnPeriod, iCompanyId, sPrefGSTIN, sMultiCompanyName, 3, iLyteIdent, strCDID, 1, 0, iTagValue, sFileName, "", 0, ref strError);
                                }
                            }
                            else
                            {
                                // Here the file-name argument is empty even when GenerateJSON
                                // filled sFileName, and the flag argument is 0.
                                int iResult = objBLGen.SaveJsonGenerationTracking(sReturnPeriod, iCompanyId, sPrefGSTIN, sMultiCompanyName, 3, iLyteIdent, strCDID, 0, 0, iTagValue, "", "", 0, ref strError);
                            }
                        }

                        // A blank path gives the generic JSON failure message whether or not
                        // tracking ran, so a tracking row may exist for a failed generation.
                        if (!string.IsNullOrWhiteSpace(sJsonFilePath))
                        {
                            // Invoice ITC flags are updated only when the result is a ".json"
                            // path, so a ".log" result leaves invoices untouched.
                            if (sJsonFilePath.Contains(".json"))
                            {
                                //No ITC Payment 180 Days
                                if (objG3B.lstJsonNoPayment180DaysInvoices != null && objG3B.lstJsonNoPayment180DaysInvoices.Count > 0)
                                {
                                    // Each listed invoice is keyed by its VType and InvNo. An
                                    // invoice listed twice is simply updated twice with the same
                                    // value.
                                    foreach (B2BIMPRCMInvoices objInvoicedetails in objG3B.lstJsonNoPayment180DaysInvoices)
                                    {
                                        // strError is cleared before each update, so a message
                                        // from one invoice is not carried into the next call.
                                        strError = string.Empty;
                                        // Sets the extra field ITCEligible to "3". strError is not
                                        // read after the call, so a failed update neither stops
                                        // the loop nor changes the reply.
                                        objBLGen.UpdateExtraFieldData(iCompanyId, objInvoicedetails.VType, objInvoicedetails.InvNo, "ITCEligible", "3", ref strError);
                                    }
                                }
                                //Rule 37 Restricted
                                if (objG3B.lstJsonRule37ReversalToReclaimedInvoices != null && objG3B.lstJsonRule37ReversalToReclaimedInvoices.Count > 0)
                                {
                                    // Only invoices whose purchase balance is zero or below are
                                    // marked "4". Those with an outstanding balance keep their
                                    // current value.
                                    List<B2BIMPRCMInvoices> lstRestrictedBalAmt = objG3B.lstJsonRule37ReversalToReclaimedInvoices.Where(x => x.PurBalanceAmount <= 0).ToList();
                                    // Example: invoices with balances 0, -10 and 250 leave the
                                    // first two in the filtered list, and only those two are
                                    // marked below.
                                    foreach (B2BIMPRCMInvoices objInvoicedetails in lstRestrictedBalAmt)
                                    {
                                        strError = string.Empty;
                                        // Same field, value "4" this time. The "3" updates run
                                        // first, so an invoice in both lists with a balance of
                                        // zero or below ends with "4".
                                        objBLGen.UpdateExtraFieldData(iCompanyId, objInvoicedetails.VType, objInvoicedetails.InvNo, "ITCEligible", "4", ref strError);
                                    }
                                }
                            }

                            // The caller receives the file path, not the file contents.
                            return Json(new { Status = 1, Msg = sJsonFilePath}, JsonRequestBehavior.AllowGet);
                        }
                        else
                            return Json(new { Status = 0, Msg = "Error Occured while exporting to json." }, JsonRequestBehavior.AllowGet);
                    }
                    else
                        return Json(new { Status = 0, Msg = "Error Occured while exporting to json." }, JsonRequestBehavior.AllowGet);
                }

                // The loop visits every row but acts only at index 12, so a list of 13 rows or
                // more has exactly one row replaced.
                if (objG3B.lstGST3BEligibleITC.Count > 0)
                {
                    for (int i = 0; i < objG3B.lstGST3BEligibleITC.Count; i++)
                    {
                        // Row index 12 of the eligible-ITC list is overwritten from
                        // EligibleITC[0], mirroring the "RUL" override in the JSON branch. A list
                        // with 12 rows or fewer is left unchanged.
                        if (i == 12)
                        {
                            if (EligibleITC != null && EligibleITC.Count > 0)
                            {
                                // The caller's values are assigned without conversion here,
                                // whereas the JSON path passes them through Convert.ToDecimal.
                                objG3B.lstGST3BEligibleITC[i].IGST = EligibleITC[0].IGST;
                                objG3B.lstGST3BEligibleITC[i].CGST = EligibleITC[0].CGST;
                                objG3B.lstGST3BEligibleITC[i].SGST = EligibleITC[0].SGST;
                                objG3B.lstGST3BEligibleITC[i].Cess = EligibleITC[0].Cess;
                            }
                        }
                    }
                }

                // Starts as an empty table. Exactly one of the two blocks below replaces it,
                // because their conditions are opposites.
                DataTable dtInterStateSupplies = new DataTable();
                // With no inter-state rows the table is still built, from an empty list, so
                // section 3.2 prints its header with no data.
                if ((objG3B.lst3BInterURCompositionUINSupplies == null) || !(objG3B.lst3BInterURCompositionUINSupplies.Count > 0))
                {
                    List<GST3BInterURCompositionUINSuppliesRevised> lstInterStateSupplies = new List<GST3BInterURCompositionUINSuppliesRevised>();
                    // The column renames further down do not run in this case. The headings are
                    // whatever ToDataTable produces, and the 3.2 header loop still cuts their last
                    // two characters.
                    dtInterStateSupplies = GSTR3BW.ToDataTable(lstInterStateSupplies);
                }
                if (objG3B.lst3BInterURCompositionUINSupplies != null && objG3B.lst3BInterURCompositionUINSupplies.Count > 0)
                {
                    // The list starts with the placeholder row and then gets one summed row per
                    // place of supply, in sorted order.
                    List<GST3BInterURCompositionUINSuppliesRevised> lstInterStateSupplies = new List<GST3BInterURCompositionUINSuppliesRevised>();
                    // The first row of every table is written with header styling in the loops
                    // below. This placeholder therefore shows as a row of column numbers, 1 to 7,
                    // beneath the headings.
                    lstInterStateSupplies.Add(new GST3BInterURCompositionUINSuppliesRevised { PlaceofSupply = "1", TaxableValueUR = 2, IGSTAmountUR = 3, TaxableValueCT = 4, IGSTAmountCT = 5, TaxableValueUN = 6, IGSTAmountUN = 7 });
                    List<string> lstplaceofsupplies = new List<string>();
                    // Places of supply are ordered by PadNumbers of each code and then
                    // de-duplicated. Distinct keeps first-seen order, so the sort survives and
                    // each state gets exactly one row.
                    lstplaceofsupplies = objG3B.lst3BInterURCompositionUINSupplies.OrderBy(x => PadNumbers(x.PlaceofSupply)).Select(x => x.PlaceofSupply).Distinct().ToList();

                    // One pass per distinct place of supply. Each pass filters the full input list
                    // six times, once per sum.
                    for (int iCount = 0; iCount < lstplaceofsupplies.Count; iCount++)
                    {
                        // Places are matched with ==, so codes that differ only in spacing or case
                        // count as different places and get separate rows.
                        string sPOS = lstplaceofsupplies[iCount];
                        // Each pair of sums picks rows by exact NatureofSupplies text. A row whose
                        // text differs, even in case, falls into none of the three groups and is
                        // left out. Example: two unregistered rows for one state with taxable 1000
                        // and 500 give TaxableValueUR 1500.
                        double TaxableValueUR = objG3B.lst3BInterURCompositionUINSupplies.Where(x => x.PlaceofSupply == sPOS && x.NatureofSupplies == "Supplies made to Unregistered Persons").ToList().Sum(x => x.TaxableValue);
                        // IGST is summed over the same rows as the taxable value above it, so the
                        // pair always describes one group for one place.
                        double IGSTAmountUR = objG3B.lst3BInterURCompositionUINSupplies.Where(x => x.PlaceofSupply == sPOS && x.NatureofSupplies == "Supplies made to Unregistered Persons").ToList().Sum(x => x.IGSTAmount);
                        double TaxableValueCT = objG3B.lst3BInterURCompositionUINSupplies.Where(x => x.PlaceofSupply == sPOS && x.NatureofSupplies == "Supplies made to Composition Taxable Persons").ToList().Sum(x => x.TaxableValue);
                        double IGSTAmoountCT = objG3B.lst3BInterURCompositionUINSupplies.Where(x => x.PlaceofSupply == sPOS && x.NatureofSupplies == "Supplies made to Composition Taxable Persons").ToList().Sum(x => x.IGSTAmount);
                        double TaxableValueUN = objG3B.lst3BInterURCompositionUINSupplies.Where(x => x.PlaceofSupply == sPOS && x.NatureofSupplies == "Supplies made to UIN holders").ToList().Sum(x => x.TaxableValue);
                        double IGSTAmountUN = objG3B.lst3BInterURCompositionUINSupplies.Where(x => x.PlaceofSupply == sPOS && x.NatureofSupplies == "Supplies made to UIN holders").ToList().Sum(x => x.IGSTAmount);
                        // IGSTAmoountCT feeds IGSTAmountCT. The seven values are added in the
                        // column order that the renames below rely on.
                        lstInterStateSupplies.Add(new GST3BInterURCompositionUINSuppliesRevised { PlaceofSupply = sPOS, TaxableValueUR = TaxableValueUR, IGSTAmountUR = IGSTAmountUR, TaxableValueCT = TaxableValueCT, IGSTAmountCT = IGSTAmoountCT, TaxableValueUN = TaxableValueUN, IGSTAmountUN = IGSTAmountUN });
                    }
                    // The rows are now the placeholder plus one per place, so the Rows check below
                    // always passes in this block.
                    dtInterStateSupplies = GSTR3BW.ToDataTable(lstInterStateSupplies);
                    if (dtInterStateSupplies.Rows.Count > 0)
                    {
                        // These renames rely on the property order of the revised class: place of
                        // supply first, then UR, CT and UN pairs. The two-letter suffixes are cut
                        // off again when the header is written, so each pair ends in exactly two
                        // characters.
                        dtInterStateSupplies.Columns[0].ColumnName = "Place of Supply (State/UT)";
                        dtInterStateSupplies.Columns[1].ColumnName = "Total Taxable valueUR";
                        dtInterStateSupplies.Columns[2].ColumnName = "Amount of Integrated TaxUR";
                        dtInterStateSupplies.Columns[3].ColumnName = "Total Taxable valueCT";
                        dtInterStateSupplies.Columns[4].ColumnName = "Amount of Integrated TaxCT";
                        dtInterStateSupplies.Columns[5].ColumnName = "Total Taxable valueUN";
                        dtInterStateSupplies.Columns[6].ColumnName = "Amount of Integrated TaxUN";
                    }
                }
                // The original month text, with its space, is kept for splitting into the printed
                // month and year.
                string Sfilldate = sDateMonth;
                // IndexOf(" ") returning -1, when there is no space, makes Substring throw, and
                // the catch reports it. Example: "Month Year" splits into "Month" and "Year".
                string sfmonth = Sfilldate.Substring(0, Sfilldate.IndexOf(" "));
                // Everything after the first space becomes the year, printed in I4, while the part
                // before it is printed in I5 as the month.
                string syear = Sfilldate.Substring(Sfilldate.IndexOf(" ") + 1);
                // Each list becomes a DataTable whose columns head its section and whose rows fill
                // it, so a list type's property order is the sheet's column order.
                DataTable dtOutwardAndReverseCharge = GSTR3BW.ToDataTable(objG3B.lst3BOutwardSuppliesInwardReverseCharge);
                // lstEcomSupplies feeds section 3.1.1, written directly below 3.1.
                DataTable dtEcomSupplies = GSTR3BW.ToDataTable(objG3B.lstEcomSupplies);
                DataTable dtEligibleITC = GSTR3BW.ToDataTable(objG3B.lstGST3BEligibleITC);
                // dtExemptNilNonGSTInward feeds section 5 and, on the next line, dtPaymentOfTax
                // feeds section 6.1.
                DataTable dtExemptNilNonGSTInward = GSTR3BW.ToDataTable(objG3B.lstGST3BExemptNilNonGSTInward);
                DataTable dtPaymentOfTax = GSTR3BW.ToDataTable(objG3B.lst3BGST3BPaymentofTax);

                // The using block disposes the workbook once the save finishes, and also when the
                // save throws.
                using (XLWorkbook wb = new XLWorkbook())
                {
                    // Section 3.1 starts at row 8, and column 2 (B) is the first data column of
                    // every table. iColOffset is reset to 2 after each pass.
                    int iBase = 8;
                    int iColOffset = 2;

                    // All sections go on this one sheet, named Sheet1. No other sheet is added.
                    var worksheet = wb.Worksheets.Add("Sheet1");
                    // dataTable holds section 3.1. Each later section reads from its own variable.
                    DataTable dataTable = dtOutwardAndReverseCharge;

                    // Both title ranges are added to the "Titles" named range, and the olive title
                    // style is applied to that range at the end.
                    worksheet.Range("A1:K1").Merge().AddToNamed("Titles");
                    // The title ranges span A to K, eleven columns, which covers the widest border
                    // used later: the payment table, B to K.
                    worksheet.Range("A1:K1").Value = "Form GSTR-3B";

                    worksheet.Range("A2:K2").Merge().AddToNamed("Titles");
                    worksheet.Range("A2:K2").Value = "[See Rule 61(5)]";

                    // Column B gets a fixed width of 40 because it holds the description column of
                    // every section.
                    worksheet.Columns("B").Width = 40;
                    // Rows 4 and 5 hold the header block: labels in B and H, with the values in
                    // C:G and in I.
                    worksheet.Range("B4").Value = "1 GSTIN";
                    worksheet.Range("B4").Style.Font.Bold = true;
                    worksheet.Range("C4:G4").Merge();
                    // sPrefGSTIN here is whichever registration was chosen above, old or current.
                    worksheet.Range("C4:G4").Value = sPrefGSTIN;
                    worksheet.Range("C4:G4").Style.Font.Bold = true;
                    worksheet.Range("H4").Value = "Year";
                    worksheet.Range("H4").Style.Font.Bold = true;
                    // syear and sfmonth come from splitting sDateMonth on its first space.
                    worksheet.Range("I4").Value = syear;
                    worksheet.Range("I4").Style.Font.Bold = true;
                    worksheet.Range("B5").Value = "2  Legal name of the registered person";
                    worksheet.Range("B5").Style.Font.Bold = true;
                    worksheet.Range("C5:G5").Merge();
                    worksheet.Range("C5:G5").Value = sCompanyName;
                    worksheet.Range("C5:G5").Style.Font.Bold = true;
                    worksheet.Range("H5").Value = "Month";
                    worksheet.Range("H4").Style.Font.Bold = true;
                    worksheet.Range("I5").Value = sfmonth;
                    worksheet.Range("I5").Style.Font.Bold = true;

                    // The 3.1 title is merged over B:H, while the later section titles use B:J.
                    worksheet.Range("B7:H7").Merge();
                    worksheet.Range("B7:H7").Value = "3.1 Details of Outward Supplies and inward supplies liable to reverse charge (Other than those covered in 3.1.1)";
                    worksheet.Range("B7:H7").Style.Font.Bold = true;

                    // B16 is a fixed cell set to wrap whatever lands there. It does not follow
                    // iBase.
                    worksheet.Range("B16").Style.Alignment.WrapText = true;

                    // Each column name of the 3.1 table becomes a header cell, one column to the
                    // right per name, starting at B.
                    for (int dc = 0; dc < dataTable.Columns.Count; dc++)
                    {

                        // Header text is the DataTable column name, so renaming a property in the
                        // list type renames the heading on the sheet.
                        worksheet.Cell(iBase, iColOffset).Value = dataTable.Columns[dc].ColumnName;
                        worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                        worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                        worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                        worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                        worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                        // #666699 is the fill used on every header cell of every section.
                        worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                        worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                        worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        iColOffset++;
                    }
                    // Reset so that the data loop starts again at column B.
                    iColOffset = 2;

                    // Each row's values are written one row below iBase, and iBase then advances.
                    // The last value lands on the final iBase, which is why the border ranges end
                    // at iBase.
                    for (int dr = 0; dr < dataTable.Rows.Count; dr++)
                    {
                        // The first data row goes out as plain text via ToString in bold, without
                        // the two-decimal formatting used for later rows.
                        if (dr == 0)
                        {
                            for (int dc = 0; dc < dataTable.Columns.Count; dc++)
                            {
                                // iBase still points at the header row at this moment, so the
                                // first row lands directly below the headings.
                                worksheet.Cell(iBase + 1, iColOffset).Value = dataTable.Rows[dr][dc].ToString();
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        else
                        {
                            for (int dc = 0; dc < dataTable.Columns.Count; dc++)
                            {
                                // Column 0 holds the row description and is left-aligned. Every
                                // other column is treated as an amount.
                                if (dc == 0)
                                {
                                    // The description is written via ToString, so a DBNull value
                                    // in the table prints as empty text.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = dataTable.Rows[dr][dc].ToString();
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;

                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                else
                                {
                                    // Amounts are written as two-decimal text, e.g. 1234.5 becomes
                                    // "1234.50". The number format is set on the same cell.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = string.Format("{0:0.00}", dataTable.Rows[dr][dc]);
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    // The number format goes on the same cell that received the
                                    // value, one row below iBase.
                                    worksheet.Cell(iBase + 1, iColOffset).Style.NumberFormat.Format = "#,##0.00";
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        // iBase advances once per row, so after the loop it equals the row of the
                        // last value written.
                        iBase++;
                    }

                    // This border covers a fixed block, B8:G14, rather than following iBase. It
                    // assumes 3.1 has a header row and six data rows in columns B to G.
                    worksheet.Range("B8:G14").Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    worksheet.Range("B8:G14").Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Two rows are added between sections. iBase then points at the new title row,
                    // and the header sits one row below it.
                    iBase = iBase + 2;
                    worksheet.Range("B" + iBase + ":J" + iBase).Merge();
                    worksheet.Range("B" + iBase + ":J" + iBase).Value = "3.1.1 Supplies notified under section 9(5) of the CGST Act, 2017";
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Font.Bold = true;
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Alignment.WrapText = true;

                    // The header goes on the row right after the title.
                    iBase = iBase + 1;

                    // LineItemStart1 remembers the header row, so the border can start there after
                    // iBase has moved on.
                    int LineItemStart1 = iBase;
                    DataTable dataTable3_1_1 = dtEcomSupplies;
                    for (int dc = 0; dc < dataTable3_1_1.Columns.Count; dc++)
                    {

                        // The 3.1.1 header cells use the same column-name rule, colours and sizes
                        // as those of 3.1.
                        worksheet.Cell(iBase, iColOffset).Value = dataTable3_1_1.Columns[dc].ColumnName;
                        worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                        worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                        worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;

                        worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                        worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                        worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                        worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                        iColOffset++;
                    }
                    iColOffset = 2;

                    // Rows follow the same first-row and amount rules as section 3.1.
                    for (int dr = 0; dr < dataTable3_1_1.Rows.Count; dr++)
                    {
                        if (dr == 0)
                        {
                            for (int dc = 0; dc < dataTable3_1_1.Columns.Count; dc++)
                            {
                                // A table with a single row writes only this text row, so none of
                                // its values get the two-decimal format.
                                worksheet.Cell(iBase + 1, iColOffset).Value = dataTable3_1_1.Rows[dr][dc].ToString();
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        else
                        {
                            for (int dc = 0; dc < dataTable3_1_1.Columns.Count; dc++)
                            {
                                if (dc == 0)
                                {
                                    worksheet.Cell(iBase + 1, iColOffset).Value = dataTable3_1_1.Rows[dr][dc].ToString();
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                else
                                {
                                    // Example: 0 becomes "0.00" and 1234.567 becomes "1234.57"
                                    // under the {0:0.00} format.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = string.Format("{0:0.00}", dataTable3_1_1.Rows[dr][dc]);
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase + 1, iColOffset).Style.NumberFormat.Format = "#,##0.00";
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        iBase++;
                    }

                    // B20 is another fixed cell set to wrap, independent of iBase.
                    worksheet.Range("B20").Style.Alignment.WrapText = true;

                    // The 3.1.1 border runs from its header row to the last written row, across
                    // columns B to G.
                    worksheet.Range("B" + LineItemStart1 + ":G" + iBase).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    worksheet.Range("B" + LineItemStart1 + ":G" + iBase).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // The 3.2 title sits two rows below the last 3.1.1 row.
                    iBase = iBase + 2;
                    worksheet.Range("B" + iBase + ":J" + iBase).Merge();
                    // Row 23 is set taller by fixed number. It does not follow iBase, so it lines
                    // up with the 3.2 title only when the sections above keep their usual size.
                    worksheet.Row(23).Height = 25;
                    worksheet.Range("B" + iBase + ":J" + iBase).Value = "3.2  Of the supplies shown in 3.1 (a) above, details of inter-State supplies made to unregistered persons, composition taxable persons and UIN holders";
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Font.Bold = true;
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Alignment.WrapText = true;

                    // The two-row header starts right after the title. LineItemStart2 keeps its
                    // first row so the border can start there.
                    iBase = iBase + 1;

                    int LineItemStart2 = iBase;
                    // The 3.2 header spans two rows. The first column is merged down both rows,
                    // each pair of amount columns gets a group title merged across two columns
                    // (C:D, E:F, G:H), and the sub-headings go in the second row.
                    for (int dc = 0; dc < dtInterStateSupplies.Columns.Count; dc++)
                    {
                        // Column 0, the place of supply, is the only column whose heading sits on
                        // the first row and is merged down into the second.
                        if (dc == 0)
                        {
                            worksheet.Cell(iBase, iColOffset).Value = dtInterStateSupplies.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            // Worksheet.ColumnWidth is the sheet's default width, not this
                            // column's. Within this loop it is set to 20 here and to 12 in later
                            // passes, so 12 remains for columns without their own width, while B
                            // keeps its 40.
                            worksheet.Cell(iBase, iColOffset).Worksheet.ColumnWidth = 20;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Merge();
                        }
                        else if (dc == 1 || dc == 2)
                        {
                            // This block runs for dc 1 and dc 2, writing and merging C:D each
                            // time. The group title uses fixed columns 3 and 4, which match
                            // iColOffset only while the offset starts at 2.
                            worksheet.Cell(iBase, 3).Value = "Supplies made to Unregistered Persons";
                            worksheet.Cell(iBase, 3).Style.Font.Bold = true;

                            worksheet.Range(worksheet.Cell(iBase, 3), worksheet.Cell(iBase, 4)).Merge();
                            worksheet.Range(worksheet.Cell(iBase, 3), worksheet.Cell(iBase, 4)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Range(worksheet.Cell(iBase, 3), worksheet.Cell(iBase, 4)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                            // Dropping the last two characters removes the UR/CT/UN suffix.
                            // Example: "Total Taxable valueUR" becomes "Total Taxable value".
                            worksheet.Cell(iBase + 1, iColOffset).Value = dtInterStateSupplies.Columns[dc].ColumnName.Substring(0, dtInterStateSupplies.Columns[dc].ColumnName.Length - 2);
                            // Again the sheet's default width, now 12, which the later passes set
                            // to the same value.
                            worksheet.Cell(iBase, iColOffset).Worksheet.ColumnWidth = 12;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                            // The sub-heading cell on the second row gets the same fill and white
                            // bold font as the group title above it.
                            worksheet.Cell(iBase + 1, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        else if (dc == 3 || dc == 4)
                        {
                            // The CT pair takes E:F, and its two sub-headings are written by dc 3
                            // and dc 4.
                            worksheet.Cell(iBase, 5).Value = "Supplies made to Composition Taxable Persons";
                            worksheet.Cell(iBase, 6).Style.Font.Bold = true;
                            worksheet.Range(worksheet.Cell(iBase, 5), worksheet.Cell(iBase, 6)).Merge();
                            worksheet.Range(worksheet.Cell(iBase, 5), worksheet.Cell(iBase, 6)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Range(worksheet.Cell(iBase, 5), worksheet.Cell(iBase, 6)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            // Alignment is set across both header rows of the current column.
                            worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            // Example: "Amount of Integrated TaxCT" becomes "Amount of Integrated
                            // Tax".
                            worksheet.Cell(iBase + 1, iColOffset).Value = dtInterStateSupplies.Columns[dc].ColumnName.Substring(0, dtInterStateSupplies.Columns[dc].ColumnName.Length - 2);
                            worksheet.Cell(iBase, iColOffset).Worksheet.ColumnWidth = 12;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                            worksheet.Cell(iBase + 1, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        else if (dc == 5 || dc == 6)
                        {
                            // The UN pair takes G:H, the last columns inside the 3.2 border.
                            worksheet.Cell(iBase, 7).Value = "Supplies made to UIN holders";
                            worksheet.Cell(iBase, 8).Style.Font.Bold = true;
                            worksheet.Range(worksheet.Cell(iBase, 7), worksheet.Cell(iBase, 8)).Merge();
                            worksheet.Range(worksheet.Cell(iBase, 7), worksheet.Cell(iBase, 8)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Range(worksheet.Cell(iBase, 7), worksheet.Cell(iBase, 8)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                            worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                            worksheet.Cell(iBase + 1, iColOffset).Value = dtInterStateSupplies.Columns[dc].ColumnName.Substring(0, dtInterStateSupplies.Columns[dc].ColumnName.Length - 2);
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Worksheet.ColumnWidth = 12;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        else
                        {
                            // Only a table wider than seven columns reaches this branch, and such
                            // a column gets a one-row heading.
                            worksheet.Cell(iBase, iColOffset).Value = dtInterStateSupplies.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        // The offset advances once per column in every branch, so iColOffset
                        // always equals dc + 2.
                        iColOffset++;
                    }
                    // The extra increment accounts for the second header row, so rows then start
                    // two rows below the section header.
                    iBase = iBase + 1;
                    // Reset so the data rows start again at column B.
                    iColOffset = 2;

                    // With no inter-state data the table has no rows, and this loop writes nothing
                    // under the headings.
                    for (int dr = 0; dr < dtInterStateSupplies.Rows.Count; dr++)
                    {
                        if (dr == 0)
                        {
                            for (int dc = 0; dc < dtInterStateSupplies.Columns.Count; dc++)
                            {
                                // The placeholder row 1 to 7 is written in header colours and
                                // shows as the numbering line under the headings.
                                worksheet.Cell(iBase + 1, iColOffset).Value = dtInterStateSupplies.Rows[dr][dc].ToString();

                                // Header font and fill go on the same cell as the value, so this
                                // row matches the headings above it.
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 9;
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontColor = XLColor.White;
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(iBase + 1, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");

                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        else
                        {
                            for (int dc = 0; dc < dtInterStateSupplies.Columns.Count; dc++)
                            {
                                if (dc == 0)
                                {
                                    // The place of supply is written as text and left-aligned. The
                                    // amounts that follow are right-aligned with two decimals.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = dtInterStateSupplies.Rows[dr][dc].ToString();
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.WrapText = true;
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                }
                                else
                                {
                                    // Example: a TaxableValueUR of 1500 is written as "1500.00"
                                    // with the #,##0.00 format.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = string.Format("{0:0.00}", dtInterStateSupplies.Rows[dr][dc]);
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 10;

                                    worksheet.Cell(iBase + 1, iColOffset).Style.NumberFormat.Format = "#,##0.00";
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                                    worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        // After the last place, iBase is the row of the final values, where the
                        // border ends.
                        iBase++;
                    }

                    // The 3.2 border covers B to H, which is the place-of-supply column plus three
                    // pairs of amounts.
                    worksheet.Range("B" + LineItemStart2 + ":H" + iBase).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    worksheet.Range("B" + LineItemStart2 + ":H" + iBase).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Section 4's title sits two rows below the 3.2 table.
                    iBase = iBase + 2;
                    worksheet.Range("B" + iBase + ":J" + iBase).Merge();
                    worksheet.Range("B" + iBase + ":J" + iBase).Value = "4  Eligible ITC";
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Font.Bold = true;

                    iBase += 1;
                    // Section 4 uses the eligible-ITC table after the row-12 override above, so
                    // the sheet shows the caller's figures for that row.
                    int LineItemStart4 = iBase;

                    // dataTable4 is the eligible-ITC table, which already carries the row-12
                    // override.
                    DataTable dataTable4 = dtEligibleITC;
                    // Unlike 3.2 and 6.1, nothing is merged down in this loop, so section 4 has a
                    // one-row header.
                    for (int dc = 0; dc < dataTable4.Columns.Count; dc++)
                    {
                        if (dc == 0)
                        {

                            worksheet.Cell(iBase, iColOffset).Value = dataTable4.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");

                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        else
                        {
                            worksheet.Cell(iBase, iColOffset).Value = dataTable4.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                        }
                        iColOffset++;
                    }
                    iColOffset = 2;

                    // Data rows follow that one-row header directly, starting one row below it.
                    for (int dr = 0; dr < dataTable4.Rows.Count; dr++)
                    {
                        if (dr == 0)
                        {
                            for (int dc = 0; dc < dataTable4.Columns.Count; dc++)
                            {
                                // The first eligible-ITC row is written as plain text in bold.
                                worksheet.Cell(iBase + 1, iColOffset).Value = dataTable4.Rows[dr][dc].ToString();
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        else
                        {
                            for (int dc = 0; dc < dataTable4.Columns.Count; dc++)
                            {
                                if (dc == 0)
                                {
                                    worksheet.Cell(iBase + 1, iColOffset).Value = dataTable4.Rows[dr][dc].ToString();
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                else
                                {
                                    // Amounts get two decimals. The override values at row 12 go
                                    // through the same format as the rest.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = string.Format("{0:0.00}", dataTable4.Rows[dr][dc]);
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase + 1, iColOffset).Style.NumberFormat.Format = "#,##0.00";
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        iBase++;
                    }
                    // The section 4 border spans B to F, four columns after the description.
                    worksheet.Range("B" + LineItemStart4 + ":F" + iBase).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    worksheet.Range("B" + LineItemStart4 + ":F" + iBase).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Section 5 starts two rows below section 4's last row.
                    iBase = iBase + 2;
                    worksheet.Range("B" + iBase + ":J" + iBase).Merge();
                    worksheet.Range("B" + iBase + ":J" + iBase).Value = "5  Values Of Exempt, Nil-Rated and Non-GST Inward Supplies";
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Font.Bold = true;
                    iBase += 1;
                    // LineItemStart5 keeps the header row for the border drawn after the rows.
                    int LineItemStart5 = iBase;
                    DataTable dataTable5 = dtExemptNilNonGSTInward;
                    // A one-row header with the same colours as section 4.
                    for (int dc = 0; dc < dataTable5.Columns.Count; dc++)
                    {
                        if (dc == 0)
                        {
                            worksheet.Cell(iBase, iColOffset).Value = dataTable5.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");

                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        else
                        {
                            worksheet.Cell(iBase, iColOffset).Value = dataTable5.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                        }
                        iColOffset++;
                    }
                    iColOffset = 2;

                    // Rows follow the same first-row and amount rules as the earlier sections.
                    for (int dr = 0; dr < dataTable5.Rows.Count; dr++)
                    {
                        if (dr == 0)
                        {
                            for (int dc = 0; dc < dataTable5.Columns.Count; dc++)
                            {
                                worksheet.Cell(iBase + 1, iColOffset).Value = dataTable5.Rows[dr][dc].ToString();
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        else
                        {
                            for (int dc = 0; dc < dataTable5.Columns.Count; dc++)
                            {
                                if (dc == 0)
                                {
                                    worksheet.Cell(iBase + 1, iColOffset).Value = dataTable5.Rows[dr][dc].ToString();
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                else
                                {
                                    worksheet.Cell(iBase + 1, iColOffset).Value = string.Format("{0:0.00}", dataTable5.Rows[dr][dc]);
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase + 1, iColOffset).Style.NumberFormat.Format = "#,##0.00";
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        iBase++;
                    }

                    // The section 5 border spans B to D only.
                    worksheet.Range("B" + LineItemStart5 + ":D" + iBase).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    worksheet.Range("B" + LineItemStart5 + ":D" + iBase).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Section 6.1 starts two rows below section 5.
                    iBase = iBase + 2;
                    worksheet.Range("B" + iBase + ":J" + iBase).Merge();
                    worksheet.Range("B" + iBase + ":J" + iBase).Value = "6.1  Payment Of Tax";
                    worksheet.Range("B" + iBase + ":J" + iBase).Style.Font.Bold = true;
                    iBase += 1;

                    // LineItemStart6 is the first of the two header rows, so the border includes
                    // both.
                    int LineItemStart6 = iBase;
                    DataTable dataTable6 = dtPaymentOfTax;

                    // The header loop splits the columns two ways. Column 0 and the single columns
                    // get a cell merged down two rows, while dc 2 to 5 share one group title.
                    for (int dc = 0; dc < dataTable6.Columns.Count; dc++)
                    {
                        if (dc == 0)
                        {
                            worksheet.Cell(iBase, iColOffset).Value = dataTable6.Columns[dc].ColumnName;
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                            worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 9;
                            worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;

                            worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                            worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            // Single columns of the tax-payment header are merged down two rows.
                            // Columns 2 to 5 instead share one "Paid through ITC" title over D:G,
                            // because dc 2 maps to column 4 and dc 5 to column 7.
                            worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Merge();
                        }
                        else
                        {
                            // dc 2 to 5 map to columns D to G, the span of the group title merged
                            // above them.
                            if (dc == 2 || dc == 3 || dc == 4 || dc == 5)
                            {
                                // The group title is rewritten and D:G re-merged on each of the
                                // four passes, with the same result each time.
                                worksheet.Cell(iBase, 4).Value = "Paid through ITC";
                                worksheet.Range(worksheet.Cell(iBase, 4), worksheet.Cell(iBase, 7)).Merge();
                                worksheet.Range(worksheet.Cell(iBase, 4), worksheet.Cell(iBase, 7)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Range(worksheet.Cell(iBase, 4), worksheet.Cell(iBase, 7)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                // The column's own name goes on the second header row, under the
                                // shared group title.
                                worksheet.Cell(iBase + 1, iColOffset).Value = dataTable6.Columns[dc].ColumnName;
                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                                worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase + 1, iColOffset).Style.Font.FontSize = 10;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                                worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase + 1, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);



                            }
                            else
                            {
                                // These columns, dc 1 and any from dc 6 on, carry their name in a
                                // cell merged down both header rows.
                                worksheet.Cell(iBase, iColOffset).Value = dataTable6.Columns[dc].ColumnName;
                                worksheet.Range(worksheet.Cell(iBase, iColOffset), worksheet.Cell(iBase + 1, iColOffset)).Merge();
                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                                worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                            }
                        }
                        // The offset advances for every column, so the next heading always lands
                        // one column to the right.
                        iColOffset++;
                    }

                    // As in 3.2, the two-row header pushes data down by one more row.
                    iBase = iBase + 1;
                    // Reset so the payment rows start again at column B.
                    iColOffset = 2;

                    // As in 3.2, the data starts two rows below the first header row.
                    for (int dr = 0; dr < dataTable6.Rows.Count; dr++)
                    {
                        if (dr == 0)
                        {
                            for (int dc = 0; dc < dataTable6.Columns.Count; dc++)
                            {
                                // The first payment row is written as plain text, without the
                                // two-decimal format applied to later rows.
                                worksheet.Cell(iBase + 1, iColOffset).Value = dataTable6.Rows[dr][dc].ToString();
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;

                                worksheet.Cell(iBase, iColOffset).Style.Font.Bold = true;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                worksheet.Cell(iBase, iColOffset).Style.Font.FontColor = XLColor.White;
                                worksheet.Cell(iBase, iColOffset).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        else
                        {
                            for (int dc = 0; dc < dataTable6.Columns.Count; dc++)
                            {
                                if (dc == 0)
                                {
                                    worksheet.Cell(iBase + 1, iColOffset).Value = dataTable6.Rows[dr][dc].ToString();
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.WrapText = true;
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Left);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                }
                                else
                                {
                                    // Example: 250 is written as "250.00" and given the #,##0.00
                                    // format.
                                    worksheet.Cell(iBase + 1, iColOffset).Value = string.Format("{0:0.00}", dataTable6.Rows[dr][dc]);

                                    worksheet.Cell(iBase + 1, iColOffset).Style.NumberFormat.Format = "#,##0.00";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontName = "arial";
                                    worksheet.Cell(iBase, iColOffset).Style.Font.FontSize = 10;
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Right);
                                    worksheet.Cell(iBase, iColOffset).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                }
                                iColOffset++;
                            }
                            iColOffset = 2;
                        }
                        iBase++;
                    }

                    // The payment border reaches column K, ten columns from B.
                    worksheet.Range("B" + LineItemStart6 + ":K" + iBase).Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    worksheet.Range("B" + LineItemStart6 + ":K" + iBase).Style.Border.OutsideBorder = XLBorderStyleValues.Thin;

                    // Changing wb.Style alters the workbook default style. The copy is applied to
                    // the Titles ranges before the default is changed again.
                    var _style = wb.Style;
                    // Bold, centred text on an olive fill is what the Titles ranges, A1:K1 and
                    // A2:K2, receive on the next line.
                    _style.Font.Bold = true;
                    _style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    _style.Fill.BackgroundColor = XLColor.Olive;
                    wb.NamedRanges.NamedRange("Titles").Ranges.Style = _style;
                    // These workbook-wide settings are made after the Titles ranges have taken
                    // their style.
                    wb.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    wb.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    wb.Style.Font.Bold = true;

                    // The response is cleared and given spreadsheet headers with the name
                    // GSTR3BReport.xlsx before the file is saved on the server.
                    Response.Clear();
                    Response.Buffer = true;
                    Response.Charset = "";
                    Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    Response.AddHeader("content-disposition", "attachment;filename= GSTR3BReport.xlsx");

                    // Saved files go to a "GSTR3B Upload" folder under the temp path, which is
                    // created when missing.
                    string storageRoot = Path.GetTempPath() + "GSTR3B Upload";
                    // The folder check runs on every export, and CreateDirectory is reached only
                    // when the folder is missing.
                    if (!Directory.Exists(storageRoot))
                    {
                        Directory.CreateDirectory(storageRoot);
                    }
                    // The name is the month with underscores, the GSTIN and the time to the
                    // second, e.g. Month_Year_GSTIN_HHmmss.xlsx. Two exports for the same month
                    // and GSTIN in the same second share one name.
                    storagefilepath = storageRoot + "\\" + sDateMonth.Replace(" ", "_") + "_" + sPrefGSTIN + "_"+ DateTime.Now.ToString("HHmmss") + ".xlsx";

                    using (System.IO.MemoryStream MyMemoryStream = new System.IO.MemoryStream())
                    {
                        // If saving throws, for example when the path cannot be written, the catch
                        // returns Status 0 with the exception message.
                        wb.SaveAs(storagefilepath);
                    }
                }
                // As in the JSON branch, the result is the saved path on the server, not the file
                // itself.
                return Json(new { Status = 1, Msg = storagefilepath }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message, and that message is returned with
                // Status 0.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BExportExcel : " + ex.Message.ToString());

                // Msg here is the raw exception message, so the caller sees the same text as the
                // log line.
                return Json(new { Status = 0, Msg = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
