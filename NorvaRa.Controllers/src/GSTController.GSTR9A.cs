/*
 * Serves the GSTR-9A screen. The index action sets up the multi-entity and year choices.
 * GetGSTR9AData checks a date range against the chosen financial year and renders the computed
 * grids, the export action turns posted grids into an Excel or JSON file, and the save action
 * flattens posted grids into numbered rows for storage. Each action reloads preferences into the
 * shared objPref field, and the data actions take the GSTIN and company name from the selected
 * multi-entity tag item when preferences carry a tag, otherwise from preferences. Read errors come
 * back as JSON with t1 set to 50, export errors with t1 false, and save errors through ViewBag.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TelsaRix.Schema;
using DocumentFormat.OpenXml.Office.CustomUI;

namespace NorvaRa.Controllers
{
    #region GSTR2Controller
    public partial class GSTController : Controller
    {
        //#----------------------------------------
        #region GSTR9
        public ActionResult GSTR9A(int iCompId)
        {
            // Builds the first page: the multi-entity drop-down, the year list, the product
            // variant flags, and empty grids that GetGSTR9AData fills in later.
            GSTR9AW objGSTR9AW = new GSTR9AW();
            string strDBTable = string.Empty;
            string strMasterType = string.Empty;
            string sAPIType = "Disable";
            Session["GSTAPI"] = sAPIType;
            // Preferences here use the year from GetiYearID, while the data actions use
            // FConvert.GetYearId for the company. Both write the objPref field, and strError is
            // also a controller field, so later code in the request reads these results.
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            // The drop-down is filled from the tag master only when both iCDId and iTag are
            // positive. Otherwise the view gets a one-item placeholder with id 0 and an empty
            // name, labelled "Multientity".
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                int iMAFBaseYearId = GetiYearID.iYearID;

                List<TagDetails> lstTagData = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lstTagData != null)
                {
                    // Only the first tag record is used. A null or empty list leaves strDBTable
                    // and strMasterType empty, and GetMultientitydata is still called with the
                    // empty table name.
                    if (lstTagData.Count() > 0)
                    {
                        strDBTable = lstTagData[0].TableName;
                        strMasterType = lstTagData[0].MasterName;
                    }
                }
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, strDBTable);
                ViewBag.lbtmultientity = strMasterType;

            }
            else
            {
                clscorProducts productgstr1Cmp = new clscorProducts();
                productgstr1Cmp.productinfo = new List<clscorProducts>();
                productgstr1Cmp.productinfo.Add(new clscorProducts() { iMasterId = 0, sName = "" });
                ViewBag.Multientitydata = productgstr1Cmp;
                ViewBag.lbtmultientity = "Multientity";
            }
            BindfcboYear(objPref.sAccountingYear);
            // Convert.ToBoolean on a missing session value returns false, so without the
            // bValreNix_Version flag the "Focusweb" branch runs, and only that branch sets
            // isFocusX.
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            LstGSTR9A objTotalGSTR9 = objGSTR9AW.DataLoadingBeforeButtonClick();
            return View(objTotalGSTR9);
        }
        /// <summary>
        /// Checks the requested range, resolves the GSTIN, maps the taxpayer type to two flags and
        /// asks GSTR9AW for the grid data. A failure comes back as JSON { t1 = 50, IsAuthenticated
        /// = message }, which lets the caller tell it apart from the HTML partial returned on
        /// success.
        /// </summary>
        public ActionResult GetGSTR9AData(int iCompanyid, string fcboYear, int foptMultyEntiyTag, string FromDate, string Todate)
        {
            try
            {
                BL_DateTime objBLDateTime = new BL_DateTime();
                BLPreferences objBLPreferences = new BLPreferences();
                GSTR9AW objGSTR9AW = new GSTR9AW();
                string strMultiEntityCompName = string.Empty;
                string strMsg = string.Empty;
                // sPrefGSTIN is a controller field. It is cleared here so it holds only the GSTIN
                // resolved below, or stays empty if no GSTIN is resolved.
                sPrefGSTIN = string.Empty;
                int iAocuntTaxPayer = 0;
                int iMulGST = 0;
                int fiYear = FConvert.GetYearId(iCompanyid);
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyid, fiYear, ref strMsg);
                int stateCode = 0;

                // A blank state code stays 0. A non-numeric code makes Convert.ToInt32 throw, and
                // the catch below handles it.
                if (!string.IsNullOrWhiteSpace(objPref.sStateCode))
                {
                    stateCode = Convert.ToInt32(objPref.sStateCode);
                }

                // Each date string goes from string to int date to DateTime to long focus date, so
                // it can be compared with the financial-year bounds built by
                // getLongFocusDateQuery.
                int iFDate = objBLDateTime.StringToIntDate(FromDate);
                DateTime selectedStartDate = objBLDateTime.IntToDateTime(iFDate);
                int iTDate = objBLDateTime.StringToIntDate(Todate);
                DateTime selectedEndDate = objBLDateTime.IntToDateTime(iTDate);
                long chFDate = objBLDateTime.getLongFocusDate(selectedStartDate);
                long chTDate = objBLDateTime.getLongFocusDate(selectedEndDate);
                // fcboYear must be two years joined by a hyphen. Spaces are removed first, so "X -
                // Y" splits into "X" and "Y". Without a hyphen, sFY[1] throws and the catch below
                // handles it.
                string[] sFY = fcboYear.Replace(" ", "").Split('-');
                long iSFY = getLongFocusDateQuery("01", "07", "2017");
                long iRequiredSCFY = getLongFocusDateQuery("01", "04", sFY[0]);
                long iRequiredECFY = getLongFocusDateQuery("31", "03", sFY[1]);
                // The range must start on or after 1 April of the first year and end on or before
                // 31 March of the second. This check runs before the order check, so a reversed
                // range that also falls outside the year reports the financial-year message.
                if (!(chFDate >= iRequiredSCFY && chTDate <= iRequiredECFY) || chFDate > iRequiredECFY || chTDate < iRequiredSCFY)
                {
                    strMsg = "From Date and To Date should be in a selected financial year.";
                    return Json(new
                    {
                        t1 = 50,
                        IsAuthenticated = strMsg
                    });
                }
                // Reached only when both ends lie inside the year, so this catches a start after
                // the end, for example a From Date in May with a To Date in April of the same
                // year.
                if (chTDate < chFDate)
                {
                    strMsg = "From Date should not exceed To Date .";
                    return Json(new
                    {
                        t1 = 50,
                        IsAuthenticated = strMsg
                    });
                }

                // With a tag, the GSTIN and name come from the chosen tag item foptMultyEntiyTag.
                // A null or empty tag list leaves sPrefGSTIN empty, and the code carries on to
                // FillGSTR9AData.
                if (objPref.iTag > 0)
                {
                    List<TagDetails> lstTagDetails = objBLPreferences.GetTagsData(iCompanyid, objPref.iTag, ref strMsg);
                    if (lstTagDetails != null)
                    {
                        if (lstTagDetails.Count() > 0)
                        {
                            string tbName = lstTagDetails[0].MasterName;
                            string ssPrefGSTIN = string.Empty;
                            string strMultiEntityCmpGSTIN = string.Empty;
                            bool bIsGroup = false;
                            decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                            int multiEntityItemTagId = foptMultyEntiyTag;
                            ssPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyid, objPref.iTag, multiEntityItemTagId, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strMsg);
                            // A tag item without a GSTIN stops here, and the message names the
                            // tag's master name.
                            if (string.IsNullOrWhiteSpace(ssPrefGSTIN))
                            {
                                string strMesg = tbName + " Selected tag (" + tbName + ") GSTIN can not be empty.";
                                return Json(new
                                {
                                    t1 = 50,
                                    IsAuthenticated = strMesg
                                });
                            }
                            strMultiEntityCompName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyid, objPref.iTag, multiEntityItemTagId, ref strMsg);
                            sPrefGSTIN = ssPrefGSTIN;
                        }
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    strMultiEntityCompName = objPref.sCompanyName;
                }
                // Taxpayer types 1, 11 and 12 set iMulGST to 1 and map to iAocuntTaxPayer values
                // 1, 2 and 5. For example, type 11 gives iMulGST 1 and iAocuntTaxPayer 2. Any
                // other type leaves both at 0.
                if (objPref.iTypeofTaxPayer == 1 || objPref.iTypeofTaxPayer == 11 || objPref.iTypeofTaxPayer == 12)
                {
                    iMulGST = 1;
                    if (objPref.iTypeofTaxPayer == 1)
                    {
                        iAocuntTaxPayer = 1;
                    }
                    else if (objPref.iTypeofTaxPayer == 11)
                    {
                        iAocuntTaxPayer = 2;
                    }
                    else
                    {
                        iAocuntTaxPayer = 5;
                    }
                }
                // FillGSTR9AData reports problems through strMsg, so a non-empty message is
                // returned in place of the grid data.
                LstGSTR9A objTotalGSTR9 = objGSTR9AW.FillGSTR9AData(iCompanyid, fcboYear, objPref, foptMultyEntiyTag, iMulGST, iAocuntTaxPayer, stateCode, FromDate, Todate, ref strMsg);
                if (!string.IsNullOrWhiteSpace(strMsg))
                {
                    return Json(new
                    {
                        t1 = 50,
                        IsAuthenticated = strMsg
                    });
                }
                return View("_GSTR9AGrids", objTotalGSTR9);
            }
            catch (Exception ex)
            {
                // An exception is logged with the time and message, and the full GSTR9A view is
                // returned instead of the partial. The year list is refilled first because the
                // full view needs it.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + "GetGSTR9A : " + ex.Message);
                BindfcboYear(objPref.sAccountingYear);
                return View("GSTR9A");
            }
        }
        /// <summary>
        /// Posted grids are exported as they were sent. Only the GSTIN, company name and turnover
        /// are looked up again from preferences or the tag.
        /// </summary>
        [HttpPost]
        public ActionResult GSTR9AExportToExcelJSON(int iCompanyid, string fcboYear, int foptMultyEntiyTag, LstGSTR9A lstTotalGSTR9A, string ExportType, string FromDate, string Todate)
        {
            BLPreferences objBLPreferences = new BLPreferences();
            GSTR9AW objGSTR9AW = new GSTR9AW();
            string strMultiEntityCompName = string.Empty;
            string strMasterName = string.Empty;
            int fiYear = FConvert.GetYearId(iCompanyid);
            objPref = objBLPreferences.GetPreferencesDetails(iCompanyid, fiYear, ref strMasterName);

            sPrefGSTIN = string.Empty;
            decimal CRDecimal = 0;
            // The turnover passed to the export is the tag's last-financial-year turnover
            // (dAggregateTurnOverLFY) when a tag is set. Otherwise it is the preferences'
            // aggregate turnover of the last financial year.
            if (objPref.iTag > 0)
            {
                List<TagDetails> lstTagDetails = objBLPreferences.GetTagsData(iCompanyid, objPref.iTag, ref strMasterName);
                if (lstTagDetails != null)
                {
                    if (lstTagDetails.Count() > 0)
                    {
                        string tbName = lstTagDetails[0].MasterName;
                        string ssPrefGSTIN = string.Empty;
                        string strMultiEntityCmpGSTIN = string.Empty;
                        bool bIsGroup = false;
                        decimal dAggregateTurnOverLFY = 0, dAggregateTurnOverAprJun = 0;
                        int multiEntityItemTagId = foptMultyEntiyTag;
                        // The tag lookup fills the group flag and two turnover figures by ref, and
                        // only dAggregateTurnOverLFY goes on to the export.
                        ssPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyid, objPref.iTag, multiEntityItemTagId, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strMasterName);
                        if (string.IsNullOrWhiteSpace(ssPrefGSTIN))
                        {
                            string strMesg = tbName + " Selected tag (" + tbName + ") GSTIN can not be empty.";
                        }
                        CRDecimal = dAggregateTurnOverLFY;
                        strMultiEntityCompName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyid, objPref.iTag, multiEntityItemTagId, ref strMasterName);
                        sPrefGSTIN = ssPrefGSTIN;
                    }
                }
            }
            else
            {
                CRDecimal = objPref.fAggregateTurnOverLFY;
                sPrefGSTIN = objPref.sGSTIN;
                strMultiEntityCompName = objPref.sCompanyName;
            }
            string strOutPath = string.Empty;
            // ExportType is matched case-sensitively against "Excel" and "Json". Excel returns {
            // t1 = true, t2 = path } on success and { t1 = false, t2 = message } when
            // ExporttoExcelTemplate sets a message. Json returns the bare path string.
            if (ExportType == "Excel")
            {
                string strMsg = string.Empty;
                string outPath = objGSTR9AW.ExporttoExcelTemplate(fcboYear, sPrefGSTIN, strMultiEntityCompName, CRDecimal, FromDate, Todate, lstTotalGSTR9A, ref strMsg);
                if (!string.IsNullOrWhiteSpace(strMsg))
                {
                    return Json(new
                    {
                        t1 = false,
                        t2 = strMsg
                    });
                }
                return Json(new
                {
                    t1 = true,
                    t2 = outPath
                });
            }
            else if (ExportType == "Json")
            {
                strOutPath = objGSTR9AW.ExportToJSON(fcboYear, sPrefGSTIN, strMultiEntityCompName, CRDecimal, FromDate, Todate, lstTotalGSTR9A);
                return Json(strOutPath);
            }
            else
            {
                // Any other ExportType refills the year list and returns an empty string as JSON.
                BindfcboYear(objPref.sAccountingYear);
                return Json(strOutPath);
            }
        }
        /// <summary>
        /// Flattens six posted grids into 27 GSTR9Data rows and stores them under "GSTR9A" for the
        /// financial year. Each row's serial number is the table number plus the letter
        /// IntToLetters gives for the row's 1-based position.
        /// </summary>
        public ActionResult GSTR9ASaveData(int iCompanyid, string fcboYear, int foptMultyEntiyTag, LstGSTR9A lstTotalGSTR9A, string FromDate, string Todate)
        {

            List<GSTR9Data> lstGSTR9Save = new List<GSTR9Data>();
            BL_DateTime objBLDateTime = new BL_DateTime();
            BLGSTR9 objBLGSTR9 = new BLGSTR9();
            // Each grid must be non-null and hold at least as many rows as its loop reads: 7, 4,
            // 5, 7, 2 and 2. Fewer rows throw ArgumentOutOfRangeException, and this action has no
            // catch.
            List<DGVGSTR9> gvPT19 = lstTotalGSTR9A.gvPTIII9.ToList();
            List<DGVGSTR9> gvPT4 = lstTotalGSTR9A.gvPT14.ToList();
            List<DGVGSTR9> gvPT5 = lstTotalGSTR9A.gvPT15.ToList();
            List<DGVGSTR9> gvPT6 = lstTotalGSTR9A.gvPT16.ToList();

            // Blank cells become 0 through Convert.ToString and IsNullOrWhiteSpace, while
            // non-blank text that is not a number makes Convert.ToDecimal throw. In table 9,
            // TaxPayable is stored as 0 for the second and third rows (i of 1 and 2), whatever the
            // grid holds.
            for (int i = 0; i < 7; i++)
            {
                lstGSTR9Save.Add(new GSTR9Data() { SNO = "9." + BussinessEntities.IntToLetters(i + 1), TaxPayable = (i == 1 || i == 2) ? 0 : (string.IsNullOrWhiteSpace(Convert.ToString(gvPT19[i].TaxPayable)) ? 0 : Convert.ToDecimal(gvPT19[i].TaxPayable)), Paid = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT19[i].Paid)) ? 0 : Convert.ToDecimal(gvPT19[i].Paid)) });
            }
            List<DGVGSTR9> gvPT18 = lstTotalGSTR9A.gvPTIV.ToList();
            for (int i = 0; i < 4; i++)
            {
                // Table 10 rows carry the taxable value and all four tax amounts, read from the
                // gvPTIV grid.
                lstGSTR9Save.Add(new GSTR9Data() { SNO = "10." + BussinessEntities.IntToLetters(i + 1), TaxableValue = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT18[i].TaxableValue))) ? 0 : Convert.ToDecimal(gvPT18[i].TaxableValue), CGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT18[i].CGST))) ? 0 : Convert.ToDecimal(gvPT18[i].CGST), SGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT18[i].SGST))) ? 0 : Convert.ToDecimal(gvPT18[i].SGST), IGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT18[i].IGST))) ? 0 : Convert.ToDecimal(gvPT18[i].IGST), Cess = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT18[i].Cess))) ? 0 : Convert.ToDecimal(gvPT18[i].Cess) });
            }
            for (int i = 0; i < 5; i++)
            {
                // Table 14 keeps Payable only for the fifth row (i = 4), so rows one to four store
                // 0 there, while Paid is kept for all five rows.
                lstGSTR9Save.Add(new GSTR9Data() { SNO = "14." + BussinessEntities.IntToLetters(i + 1), Payable = (i != 4) ? 0 : (string.IsNullOrWhiteSpace(Convert.ToString(gvPT4[i].Payable)) ? 0 : Convert.ToDecimal(gvPT4[i].Payable)), Paid = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT4[i].Paid)) ? 0 : Convert.ToDecimal(gvPT4[i].Paid)) });
            }
            for (int i = 0; i < 7; i++)
            {
                // Table 15 copies seven tax, interest, penalty and late-fee columns for each of
                // its seven rows.
                lstGSTR9Save.Add(new GSTR9Data() { SNO = "15." + BussinessEntities.IntToLetters(i + 1), CGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].CGST))) ? 0 : Convert.ToDecimal(gvPT5[i].CGST), SGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].SGST))) ? 0 : Convert.ToDecimal(gvPT5[i].SGST), IGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].IGST))) ? 0 : Convert.ToDecimal(gvPT5[i].IGST), Cess = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].Cess))) ? 0 : Convert.ToDecimal(gvPT5[i].Cess), Interest = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].Interest))) ? 0 : Convert.ToDecimal(gvPT5[i].Interest), Penalty = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].Penalty))) ? 0 : Convert.ToDecimal(gvPT5[i].Penalty), latefeeOthers = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT5[i].latefeeOthers))) ? 0 : Convert.ToDecimal(gvPT5[i].latefeeOthers) });
            }
            for (int i = 0; i < 2; i++)
            {
                lstGSTR9Save.Add(new GSTR9Data() { SNO = "16." + BussinessEntities.IntToLetters(i + 1), CGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT6[i].CGST))) ? 0 : Convert.ToDecimal(gvPT6[i].CGST), SGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT6[i].SGST))) ? 0 : Convert.ToDecimal(gvPT6[i].SGST), IGST = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT6[i].IGST))) ? 0 : Convert.ToDecimal(gvPT6[i].IGST), Cess = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT6[i].Cess))) ? 0 : Convert.ToDecimal(gvPT6[i].Cess) });
            }
            List<DGVGSTR9> gvPT11 = lstTotalGSTR9A.gvPT17.ToList();
            for (int i = 0; i < 2; i++)
            {
                // Table 17 rows come from the gvPT17 grid and keep both Payable and Paid.
                lstGSTR9Save.Add(new GSTR9Data() { SNO = "17." + BussinessEntities.IntToLetters(i + 1), Payable = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT11[i].Payable)) ? 0 : Convert.ToDecimal(gvPT11[i].Payable)), Paid = (string.IsNullOrWhiteSpace(Convert.ToString(gvPT11[i].Paid)) ? 0 : Convert.ToDecimal(gvPT11[i].Paid)) });
            }

            string[] stringSeparators = new string[] { "-" };
            // Spaces are not removed before splitting here, unlike in GetGSTR9AData, so the year
            // parts reach the date strings as they are. sFY[1] needs a hyphen in fcboYear.
            string[] sFY = fcboYear.Split(stringSeparators, StringSplitOptions.None);
            string sStartYear = sFY[0];
            string sEndYear = sFY[1];
            string strStartQuarterDate = "01-04-" + sStartYear;
            Date selectedStartDate = objBLDateTime.StringToDate(strStartQuarterDate);
            int iStartQuarterDate = objBLDateTime.DateToInt(selectedStartDate);
            string strEndQuarterDate = "31-03-" + sEndYear;
            Date selectedEndDate = objBLDateTime.StringToDate(strEndQuarterDate);
            int iEndQuarterDate = objBLDateTime.DateToInt(selectedEndDate);

            // Every row gets the same year label and the whole financial year, 1 April to 31
            // March, as its stored period.
            lstGSTR9Save.ForEach(x =>
            {
                x.sYear = fcboYear;
                x.iFromDate = iStartQuarterDate;
                x.iToDate = iEndQuarterDate;
            });

            // strError is the shared controller field passed by ref. A failed save that leaves it
            // empty sets no ViewBag message.
            int iRes = objBLGSTR9.SaveGSTR9Data(iCompanyid, "GSTR9A", lstGSTR9Save, ref strError);
            if (iRes > 0)
            {
                ViewBag.success = "Data saved successfully.";
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    ViewBag.Failure = strError;
                }
            }
            // The posted grids are sent back unchanged in the partial, so the user sees what was
            // submitted next to the success or failure message.
            return View("_GSTR9AGrids", lstTotalGSTR9A);
        }

        #endregion
        //--------------------------------------------

    }
    #endregion

}
