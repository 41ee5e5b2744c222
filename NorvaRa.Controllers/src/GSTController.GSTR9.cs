/*
 * Drives the GSTR-9 annual return screen. GSTR9 builds the first page: API enablement, the
 * multi-entity dropdown, the financial-year list and the initial grids. GetGSTR9Data checks that
 * the chosen dates fall inside the selected financial year, then resolves the GSTIN and company
 * name, either from the chosen tag or from preferences. It fills the grids through FillGSTR9Data
 * and returns them as the "_GSTR9Grids" partial view. GSTR9ExportToExcel and GetGSTR9MonthlyData
 * resolve the GSTIN the same way and pass the posted grid data on for export or monthly
 * comparison. Each action reloads the shared objPref and sPrefGSTIN fields on every request, and
 * BindfcboYear refills ViewBag.YearComboGSTR9.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using NorvaRa.Models;

using DradeVel.BL;
using IxlaBex.GST.BL;
using DradeVel.UI;
using Focus.Common.BL;
using System.IO.Compression;
using PagedList;
using DradeVel.Help;

namespace NorvaRa.Controllers
{
    #region "Class: GSTController"
    public partial class GSTController : Controller
    {
        #region GSTR-9 Annual Return

        public ActionResult GSTR9(int iCompId)
        {
            // The view gets the host name joined to the option-control data route.
            string strFocusHostName = GetValueofFocusHostName();

            ViewBag.sFocusHostName = strFocusHostName + "/Transactions/TransData/GetOptionControlData";
            ViewBag.iMasterTypeId = 0;

            GSTR9W objGSTR9 = new GSTR9W();

            String strCompanyGSTIN = string.Empty;
            String strCompanyName = string.Empty;
            string sAPIEnableDisable = "Disable";
             
            objPref = objBLPreferences.GetPreferencesDetails(iCompId, GetiYearID.iYearID, ref strError);
            // The returns API is enabled only when it is switched on globally and the company has
            // at least one set of returns credentials for its tag. Otherwise the session records
            // "Disable".
            if (GSTNConstants.GSTReturnsAPIEnable == false)
            {
                sAPIEnableDisable = "Disable";
            }
            else
            {
                List<ReturnsCredentials> lst1 = objBLPreferences.GetReturnsCredentials(iCompId, objPref.iTag, ref strError);
                if (lst1.Count > 0)
                {
                    ViewBag.EnableReturnsAPI = true;
                    sAPIEnableDisable = "Enable";
                }
            }
            Session["GSTAPI"] = sAPIEnableDisable;

            // With multi-entity setup, the first tag record supplies the table that lists the
            // entities and the label shown for them. The tag id also goes to the view as
            // iMasterTypeId.
            if (objPref.iCDId > 0 && objPref.iTag > 0)
            {
                Int32 iYearId = GetiYearID.iYearID;
                List<DradeVel.DataStructs.TagDetails> lstTags = objBLPreferences.GetTagsData(iCompId, objPref.iTag, ref strError);
                if (lstTags != null)
                {
                    if (lstTags.Count() > 0)
                    {
                        strCompanyGSTIN = lstTags[0].TableName;
                        strCompanyName = lstTags[0].MasterName;
                    }

                }

                ViewBag.iMasterTypeId = objPref.iTag;
                ViewBag.Multientitydata = objBlWGen.GetMultientitydata(iCompId, strCompanyGSTIN);
                ViewBag.lbtmultientity = strCompanyName;
            }
            else
            {
                // Without multi-entity setup, one blank entry with id 0 keeps the dropdown
                // renderable.
                clscorProducts objprod = new clscorProducts();
                objprod.productinfo = new List<clscorProducts>();
                objprod.productinfo.Add(new clscorProducts
                {
                    iMasterId = 0,
                    sName = "",
                });
                ViewBag.Multientitydata = objprod;
                ViewBag.lbtmultientity = "Multientity";
            }


            BindfcboYear(objPref.sAccountingYear);

            // The page opens with the grids from DataLoadintoGridsBeforeButtonclick; real figures
            // arrive later through GetGSTR9Data.
            LstGSTR9 lstTotalGSTR9 = objGSTR9.DataLoadintoGridsBeforeButtonclick();            
            if (Convert.ToBoolean(Session["bValreNix_Version"]))
            {
                ViewBag.Version = "Lyte";
            }
            else
            {
                ViewBag.Version = "Focusweb";
                ViewBag.isFocusX = IsFocusX(objPref);
            }
            
           
            return View(lstTotalGSTR9);
        }

        //Refresh Data
        public ActionResult GetGSTR9Data(int iCompanyid, string fcboYear, int foptMultyEntiyTag, string FromDate, string Todate, Boolean bInwardHSNFY=true)
        {
            WriteToFile("GSTR9 Refresh start", iCompanyid);


           
            // Kept in the session so other requests in the session can read the company.
            Session["CompanyId"] = iCompanyid; 

            var DT = new DradeVel.BL.BL_DateTime();
            var bl_Preference = new DradeVel.BL.BLPreferences();
            GSTR9W objGSTR9 = new GSTR9W();
            string strError = string.Empty;
            string sMultiCompanyName = string.Empty;
           
            // Clears the shared GSTIN field, so a value left from an earlier request cannot leak
            // into this one.
            sPrefGSTIN = string.Empty;

            // The posted date strings become int dates, then DateTime values, then the long date
            // values that are compared below.
            int iFrom = DT.StringToIntDate(FromDate);
            DateTime fromDate = DT.IntToDateTime(iFrom);
            int iTo = DT.StringToIntDate(Todate);
            DateTime toDate = DT.IntToDateTime(iTo);

            double FromEinvoiceDate = DT.getLongFocusDate(fromDate);
            double ToEinvoiceDate = DT.getLongFocusDate(toDate);

            // Spaces are removed before splitting on "-". For example, "2023 - 2024" gives
            // ["2023", "2024"]. A value without a "-" throws when the second part is read.
            string[] fromDateArr = fcboYear.Replace(" ", "").Split('-');
            double JulyDate = getLongFocusDateQuery("01", "07", "2017");
            // The selected financial year runs from 1 April of the first year to 31 March of the
            // second.
            double ComboYearFromDateint = getLongFocusDateQuery("01", "04", fromDateArr[0]);
            double ComboYearToDateint = getLongFocusDateQuery("31", "03", fromDateArr[1]);

            // Both dates must lie inside the selected financial year. For example, with
            // "2023-2024", a From Date of 15-03-2023 falls before 1 April 2023 and is rejected.
            if (!(FromEinvoiceDate >= ComboYearFromDateint && ToEinvoiceDate <= ComboYearToDateint) || FromEinvoiceDate > ComboYearToDateint || ToEinvoiceDate < ComboYearFromDateint)
            {
                string strValidationMsg = "From Date and To Date should be in a selected financial year.";
                return Json(new { status = 50, GSTR9 = strValidationMsg });
            }
            else if (ToEinvoiceDate < FromEinvoiceDate)
            {
                string strValidationMsg = "From Date should not exceed To Date .";
                return Json(new { status = 50, GSTR9 = strValidationMsg });
            }
            else
            {
                int iYearId = FConvert.GetYearId(iCompanyid);
                objPref = bl_Preference.GetPreferencesDetails(iCompanyid, iYearId, ref strError);
                // With a tag, the GSTIN comes from the ledger picked in the entity dropdown, and a
                // blank GSTIN stops the refresh with a message. Without a tag, the company's own
                // GSTIN and name from preferences are used.
                if (objPref.iTag > 0)
                {
                    List<DradeVel.DataStructs.TagDetails> lstTags = bl_Preference.GetTagsData(iCompanyid, objPref.iTag, ref strError);
                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            String strMultiEntityName = lstTags[0].MasterName;
                            string sPrefGSTIN = string.Empty;
                            string sMultiCompanyAddress = string.Empty;
                            bool bIsPromoter = false;
                            decimal dAggregateTurnOverLFY = default(decimal);
                            decimal dAggregateTurnOverAprJun = default(decimal);
                            Int32 iLedgerOfTagid = foptMultyEntiyTag;                            
                            sPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyid, objPref.iTag, iLedgerOfTagid, ref bIsPromoter, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);

                            if (string.IsNullOrWhiteSpace(sPrefGSTIN))
                            {
                                string strValidationMsg = strMultiEntityName + " Selected tag (" + strMultiEntityName + ") GSTIN can not be empty.";
                                return Json(new { status = 50, GSTR9 = strValidationMsg });
                            }

                            sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyid, objPref.iTag, iLedgerOfTagid, ref strError);
                            // The GSTIN found in the tag branch is copied into the shared field
                            // for later use.
                            this.sPrefGSTIN = sPrefGSTIN;
                        }
                    }
                }
                else
                {
                    sPrefGSTIN = objPref.sGSTIN;
                    sMultiCompanyName = objPref.sCompanyName;
                }

                // The year string is split again, this time without removing spaces, to build the
                // 1 April and 31 March int dates passed to FillGSTR9Data.
                string[] arr = fcboYear.Split(new string[] { "-" }, StringSplitOptions.None);
                string sStartYear = arr[0];
                string sEndYear = arr[1];
                string sFromDate = "01-04-" + sStartYear;
                Date FromDate1 = new BL_DateTime().StringToDate(sFromDate);
                int iStartYearInt = new BL_DateTime().DateToInt(FromDate1);
                string sToDate = "31-03-" + sEndYear;
                Date Todate1 = new BL_DateTime().StringToDate(sToDate);
                int iEndYearInt = new BL_DateTime().DateToInt(Todate1);

                LstGSTR9 lstTotalGSTR9 = objGSTR9.FillGSTR9Data(iCompanyid, fcboYear, objPref, foptMultyEntiyTag, FromDate, Todate, bInwardHSNFY, ref strError, iStartYearInt, iEndYearInt);

                // FillGSTR9Data reports failure through strError, not an exception. Any text in it
                // turns the whole response into a status 50 message.
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    WriteToFile("GSTR9 Refresh end with FillGSTR9Data error", iCompanyid);
                    return Json(new { status = 50, GSTR9 = strError });
                }
                else
                {
                    //To bind the financial year in the dropdown
                    BindfcboYear(objPref.sAccountingYear);
                    WriteToFile("GSTR9 Refresh end", iCompanyid);
                    return View("_GSTR9Grids", lstTotalGSTR9);
                }
            }

        }

        /// <summary>
        /// Packs a date into one ordered number. Each month has a 32-day slot and each year a
        /// 416-day span counted from 1950. For example, 01-07-2017 gives (2017-1950)*416 + 32*7 + 1
        /// = 27872 + 224 + 1 = 28097. Because 416 is larger than the biggest month-and-day part
        /// (12*32+31 = 415), later dates always get larger numbers.
        /// </summary>
        public long getLongFocusDateQuery(string Day, string Month, string Year)
        {
            long iAccountingYearFrom = 0;
            iAccountingYearFrom = (Int32.Parse(Year.ToString()) - 1950) * 416 + 32 * Int32.Parse(Month.ToString()) + Int32.Parse(Day.ToString());
            return iAccountingYearFrom;
        }

        /// <summary>
        /// Exports the grid data posted back from the page. "Excel" builds a workbook; any other
        /// ExportType builds JSON and may record a tracking entry. Both return the string from the
        /// export call as JSON.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public ActionResult GSTR9ExportToExcel(int iCompanyid, string fcboYear, int foptMultyEntiyTag, LstGSTR9 lstTotalGSTR9, string ExportType)

        {
            var bl_Preference = new DradeVel.BL.BLPreferences();

            GSTR9W objGSTR9 = new GSTR9W();
            string strError = string.Empty;
            string sMultiCompanyName = string.Empty;

            int iYearId = FConvert.GetYearId(iCompanyid);
            objPref = bl_Preference.GetPreferencesDetails(iCompanyid, iYearId, ref strError);
            sPrefGSTIN = string.Empty;
            // The GSTIN and company name are resolved the same way as in GetGSTR9Data. Here,
            // though, a blank GSTIN does not stop the export.
            if (objPref.iTag > 0)
            {
                List<DradeVel.DataStructs.TagDetails> lstTags = bl_Preference.GetTagsData(iCompanyid, objPref.iTag, ref strError);
                if (lstTags != null)
                {
                    if (lstTags.Count() > 0)
                    {
                        String strMultiEntityName = lstTags[0].MasterName;
                        string sPrefGSTIN = string.Empty;
                        string sMultiCompanyAddress = string.Empty;
                        bool bIsPromoter = false;
                        decimal dAggregateTurnOverLFY = default(decimal);
                        decimal dAggregateTurnOverAprJun = default(decimal);
                        Int32 iLedgerOfTagid1 = foptMultyEntiyTag;
                        sPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyid, objPref.iTag, iLedgerOfTagid1, ref bIsPromoter, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                        if (string.IsNullOrWhiteSpace(sPrefGSTIN))
                        {
                            string strValidationMsg = strMultiEntityName + " Selected tag (" + strMultiEntityName + ") GSTIN can not be empty.";
                        }
                        sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyid, objPref.iTag, iLedgerOfTagid1, ref strError);
                        this.sPrefGSTIN = sPrefGSTIN;
                    }
                }
            }
            else
            {
                sPrefGSTIN = objPref.sGSTIN;
                sMultiCompanyName = objPref.sCompanyName;
            }


            string lstGSTRpt = string.Empty;
            // Any ExportType other than "Excel" takes the JSON path.
            if (ExportType == "Excel")
            {
                lstGSTRpt = objGSTR9.ExportToExcel(fcboYear, sPrefGSTIN, sMultiCompanyName, lstTotalGSTR9);
            }

            else
            {
                string strFileName1 = string.Empty;
                string sJSONFileGenarationMode = string.Empty;
                // ExportToJSON also reports, through the ref argument, the generation mode that is
                // stored with the tracking record.
                lstGSTRpt = objGSTR9.ExportToJSON(fcboYear, sPrefGSTIN, sMultiCompanyName, lstTotalGSTR9, ref sJSONFileGenarationMode);
                
                int iVersion = 0;
                // Version 1 marks the Lyte edition in the tracking record, and 0 marks the other
                // edition.
                if (Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    iVersion = 1;
                }

                string strProductCode = string.Empty;
                bool bVisible = Convert.ToBoolean(Session["bValreNix_Version"]);

                // The product code comes from the session CDID when present; otherwise it is
                // looked up with the same Lyte flag.
                if (Session["CDID"] != null)
                {
                   
                    strProductCode = Session["CDID"].ToString();
                }
                else
                {
                    strProductCode = objBLGen.GETFocus_CDID(bVisible);
                }

                // Tracking is saved only when the export returned something, tracking is enabled,
                // and a product code is known.
                if (!string.IsNullOrWhiteSpace(lstGSTRpt))
                {
                    // A result naming a ".log" file is recorded with flag 1, and any other result
                    // with flag 0. The flag is the only difference between the two tracking calls.
                    if (lstGSTRpt.Contains(".log"))
                    {
                        if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(strProductCode))
                        {
                            string FinanacilYear = objBLGen.GetJGTRetPeriod(fcboYear);
                            int iReturn = new BL_General().SaveJsonGenerationTracking(FinanacilYear, iCompanyid, sPrefGSTIN, this.sMultiCompanyName, 9, iVersion, strProductCode, 1, 0, iMultiTag, sJSONFileGenarationMode, Convert.ToString(objPref.iProductVersion), 0, ref this.strError);
                        }
                    }
                    else
                    {
                        if (GSTNConstants.JSONTrackingEnable && !string.IsNullOrWhiteSpace(strProductCode))
                        {
                            string FinanacilYear = objBLGen.GetJGTRetPeriod(fcboYear);
                            int iReturn = new BL_General().SaveJsonGenerationTracking(FinanacilYear, iCompanyid, sPrefGSTIN, this.sMultiCompanyName, 9, iVersion, strProductCode, 0, 0, iMultiTag, sJSONFileGenarationMode, Convert.ToString(objPref.iProductVersion), 0, ref this.strError);
                        }
                    }
                }

               

                //To bind the financial year in the dropdown
                BindfcboYear(objPref.sAccountingYear);
                // The JSON path rebinds the year list before returning. The Excel path skips that
                // step and returns the file result at the end.
                return Json(lstGSTRpt);


            }
            return Json(lstGSTRpt);

        }

        #endregion

        #region "GSTR-9 Monthly Comparision"

        /// <summary>
        /// Resolves the GSTIN and company name the same way as GetGSTR9Data, without stopping on a
        /// blank GSTIN. It then returns the comparison built from the posted grid data as a JSON
        /// string.
        /// </summary>
        public ActionResult GetGSTR9MonthlyData(int iCompanyid, string fcboYear, int foptMultyEntiyTag, string FromDate, string Todate, LstGSTR9 lstTotalGSTR9, Boolean bInwardHSNFY = true)
        {
            WriteToFile("GSTR9 Monthly Comparison start", iCompanyid);

            var bl_Preference = new DradeVel.BL.BLPreferences();
            GSTR9W objGSTR9 = new GSTR9W();
            string strError = string.Empty;
            string sMultiCompanyName = string.Empty;
            
            sPrefGSTIN = string.Empty;

            int iYearId = FConvert.GetYearId(iCompanyid);
            objPref = bl_Preference.GetPreferencesDetails(iCompanyid, iYearId, ref strError);
            if (objPref.iTag > 0)
            {
                List<DradeVel.DataStructs.TagDetails> lstTags = bl_Preference.GetTagsData(iCompanyid, objPref.iTag, ref strError);
                if (lstTags != null)
                {
                    if (lstTags.Count() > 0)
                    {
                        String strMultiEntityName = lstTags[0].MasterName;
                        string sPrefGSTIN = string.Empty;
                        string sMultiCompanyAddress = string.Empty;
                        bool bIsPromoter = false;
                        decimal dAggregateTurnOverLFY = default(decimal);
                        decimal dAggregateTurnOverAprJun = default(decimal);
                        Int32 iLedgerOfTagid = foptMultyEntiyTag;
                        sPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyid, objPref.iTag, iLedgerOfTagid, ref bIsPromoter, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                        if (string.IsNullOrWhiteSpace(sPrefGSTIN))
                        {
                            string strValidationMsg = strMultiEntityName + " Selected tag (" + strMultiEntityName + ") GSTIN can not be empty.";
                        }
                        sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompanyid, objPref.iTag, iLedgerOfTagid, ref strError);
                        this.sPrefGSTIN = sPrefGSTIN;
                    }
                }
            }
            else
            {
                sPrefGSTIN = objPref.sGSTIN;
                sMultiCompanyName = objPref.sCompanyName;
            }

            // The financial year is split into 1 April and 31 March int dates, as in GetGSTR9Data.
            string[] arr = fcboYear.Split(new string[] { "-" }, StringSplitOptions.None);
            string sStartYear = arr[0];
            string sEndYear = arr[1];
            string sFromDate = "01-04-" + sStartYear;
            Date FromDate1 = new BL_DateTime().StringToDate(sFromDate);
            int iStartYearInt = new BL_DateTime().DateToInt(FromDate1);
            string sToDate = "31-03-" + sEndYear;
            Date Todate1 = new BL_DateTime().StringToDate(sToDate);
            int iEndYearInt = new BL_DateTime().DateToInt(Todate1);


            string strMonComp = objGSTR9.FillGSTR9MonthlyData(iCompanyid, fcboYear, objPref, sPrefGSTIN, sMultiCompanyName, foptMultyEntiyTag, FromDate, Todate, lstTotalGSTR9, bInwardHSNFY, iStartYearInt, iEndYearInt);

            //To bind the financial year in the dropdown
            BindfcboYear(objPref.sAccountingYear);
            WriteToFile("GSTR9 Monthly Comparison end", iCompanyid);

            return Json(strMonComp);


        }

        /// <summary>
        /// Fills ViewBag.YearComboGSTR9 with a blank entry followed by one "YYYY-YYYY" entry for
        /// each financial year, from the accounting year's start up to the current financial year.
        /// No year earlier than 2017 is listed. For example, with accounting year "2019-2020" in
        /// May 2024, iEndYear becomes 2025 and the list runs "2019-2020" … "2024-2025".
        /// </summary>
        public void BindfcboYear(string sAccountingYear)
        {

            try
            {
                List<string> YearCombo = new List<string>();
                // The leading empty string gives the dropdown a blank first option.
                YearCombo.Add("");
                DateTime dt = DateTime.Now;
                int iEndYear = dt.Year;

                // Only the first four characters are read. A shorter or non-numeric string throws
                // here or in the conversion, the error is only logged, and the ViewBag list stays
                // unset.
                sAccountingYear = sAccountingYear.Substring(0, 4);
                int iStartYear = Convert.ToInt32(sAccountingYear);
                int iYear = 0;
                if (int.TryParse(sAccountingYear, out iYear))
                {
                    // A start year of 2017 or earlier is moved to 2017, so no year before it is
                    // offered.
                    if (iYear <= 2017)
                    {
                        iYear = iEndYear;
                        iStartYear = 2017;
                    }
                }
                // From April onward the current calendar year has begun a new financial year, so
                // one more entry is added.
                if (DateTime.Now.Month > 3)
                {
                    iEndYear++;
                }
                while (iEndYear > iStartYear)
                {
                    YearCombo.Add(iStartYear + "-" + (iStartYear + 1));
                    iStartYear++;
                }

                ViewBag.YearComboGSTR9 = YearCombo;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now + "BindComboYears : " + e.Message.ToString());
            }


        }

        #endregion
    }
    #endregion
}
