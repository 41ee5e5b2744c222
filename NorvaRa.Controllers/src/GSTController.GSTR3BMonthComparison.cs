/*
 * Builds a GSTR-3B comparison between a selected return period and the period just before it,
 * rendered through the _GSTR3BGrids partial view. The action first derives the previous period's
 * label from the selected month or quarter text. It then resolves the GSTIN and place of supply,
 * either from a multi-entity tag or from the company preferences, and stores them, the preferences
 * and a customer filter query in controller members shared with the rest of the partial class.
 * Current-period data comes from FillGSTR3BData and previous-period data from GetPrev3BQMData, and
 * both reach the view through the model and ViewBag. A non-empty log string from either fetch
 * swaps the model for empty grids, and any exception is logged and answered with the GSTR3B view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using PagedList;
using System.Data;
using DotNet.Highcharts;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using System.Web.SessionState;
using ClosedXML.Excel;
using Newtonsoft.Json;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using HttpPostAttribute = System.Web.Mvc.HttpPostAttribute;
using HttpPutAttribute = System.Web.Mvc.HttpPutAttribute;
using DradeVel.BL;
using DradeVel.DataStructs;

using Focus.GSTN.API;
using System.IO.Compression;
using DradeVel.IXVEBEX;
using QRCoder;
using BarcodeLib;
using System.Security.Cryptography;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// sDateMonth is either a month label such as "April 2024" or a quarter label such as
        /// "Jan-Mar 2024". iTagValue picks the entity under the preferences tag, sMultientitytext
        /// only appears in messages, and bFileDate is passed unchanged to both data fetches.
        /// </summary>
        public ActionResult GSTR3BCompareMonth(int iCompanyId, string sDateMonth, int iTagValue, string sMultientitytext, bool bFileDate)
        {
            try
            {
                // Stores the label as received, before spaces are stripped below.
                ViewBag.CurrentMonthSelected = sDateMonth;
                string sDateMonth2;
                sDateMonth2 = string.Empty;
                List<string> lstDates = new List<string>();
                // lstDates[0] keeps the original spaced text for the current-period fetch.
                // lstDates[1] is added later as the previous-period label, so the order of the two
                // Add calls matters.
                lstDates.Add(sDateMonth);
                int Sfrm = 0;
                int Sto = 0;
                int Spm = 0;
                // Stripping spaces makes the year the last four characters, for example "Jan-Mar
                // 2024" becomes "Jan-Mar2024".
                sDateMonth = sDateMonth.Replace(" ", "");
                // A hyphen marks a quarter label; anything else is treated as a single month.
                if (sDateMonth.Contains("-"))
                {
                    string[] sddArray = sDateMonth.Trim().Split('-');
                    Sfrm = Convert.ToInt32(objBLGen.GetMonthNum(sddArray[0].ToLower()));
                    // The second part still carries the year ("Mar2024"), so Remove(3) keeps only
                    // the first three letters.
                    Sto = Convert.ToInt32(objBLGen.GetMonthNum(sddArray[1].Remove(3).ToLower()));

                    string Syear = string.Empty;
                    // The previous quarter's label is picked from the starting month. A starting
                    // month other than 1, 4, 7 or 10 leaves Syear empty.
                    if (Sfrm == 1) { Syear = "Oct-Dec"; }
                    else if (Sfrm == 4) { Syear = "Jan-Mar"; }
                    else if (Sfrm == 7) { Syear = "Apr-Jun"; }
                    else if (Sfrm == 10) { Syear = "Jul-Sep"; }

                    int yearvalue = 0;
                    string Yearname = string.Empty;
                    // Only a quarter starting in January has a predecessor in the prior calendar
                    // year. "Jan-Mar 2024" gives "Oct-Dec 2023", while "Apr-Jun 2024" gives
                    // "Jan-Mar 2024".
                    if (Sfrm == 1)
                    {
                        yearvalue = Convert.ToInt32(sDateMonth.Substring(Math.Max(0, sDateMonth.Length - 4))) - 1;
                        Yearname = Convert.ToString(yearvalue);
                    }
                    else
                    {
                        yearvalue = Convert.ToInt32(sDateMonth.Substring(Math.Max(0, sDateMonth.Length - 4)));
                        Yearname = Convert.ToString(yearvalue);
                    }

                    sDateMonth2 = Syear + " " + Yearname;
                    lstDates.Add(sDateMonth2);
                }
                else
                {
                    // Drops the four-digit year and parses the full month name with the current
                    // culture, so "April2024" becomes "April", which parses to 4. A name that is
                    // not a full month name in that culture throws, and the catch below handles
                    // it.
                    Spm = DateTime.ParseExact(sDateMonth.Remove(Math.Max(0, sDateMonth.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;

                    Sfrm = Spm;
                    // The previous month wraps January back to 12.
                    if (Sfrm == 1)
                    {
                        Sto = Sfrm + 11;
                    }
                    else
                    {
                        Sto = Sfrm - 1;
                    }

                    int yearvalue = 0;
                    string Yearname = string.Empty;
                    // Only January moves the year back: "January 2024" gives "December 2023",
                    // while "April 2024" gives "March 2024".
                    if (Sfrm == 1)
                    {
                        yearvalue = Convert.ToInt32(sDateMonth.Substring(Math.Max(0, sDateMonth.Length - 4))) - 1;
                        Yearname = Convert.ToString(yearvalue);
                    }
                    else
                    {
                        yearvalue = Convert.ToInt32(sDateMonth.Substring(Math.Max(0, sDateMonth.Length - 4)));
                        Yearname = Convert.ToString(yearvalue);
                    }

                    // The date exists only to turn the month number into its full name, so the
                    // year 2000 has no effect on the result.
                    DateTime Startdt = new DateTime(2000, Sto, 1);
                    string Month = Startdt.ToString("MMMM");
                    sDateMonth2 = Month + " " + Yearname;
                    lstDates.Add(sDateMonth2);
                }

                string sMultiEntityInitial = string.Empty;
                GSTR3BW objBLGSTR3B = new GSTR3BW();
                bool bErrorMessage = false;
                ViewBag.PreviousMonthSelected = sDateMonth2;
                string sDaterange;
                sDaterange = string.Empty;
                string sDatemonth1 = "";

                // Loads the preferences for the company's current year into the shared objPref
                // member. Later steps change it and pass it to both fetches.
                int iPrefYearId = FConvert.GetYearId(iCompanyId);
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iPrefYearId, ref strError);

                // The flag comes from the space-stripped period text. A value of 1 skips the
                // old-GSTIN lookup below, and 0 allows the old-GSTIN paths.
                int DMFlag = objBLGen.GetDamanDiuFlag(sDateMonth.Replace(" ", ""));

                // A positive iTag means the preferences define a multi-entity tag, so the GSTIN
                // and state come from the selected tag value rather than from the company.
                if (objPref.iTag > 0)
                {
                    decimal dAggregateTurnOverLFY = 0,dAggregateTurnOverAprJun=0;
                    // Returns the tag's GSTIN and fills both turnover figures through the ref
                    // arguments.
                    string sGsin = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iTagValue, ref bErrorMessage, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref strError);
                    // A zero or negative last-year turnover stops the action with a message and no
                    // view.
                    if (dAggregateTurnOverLFY <= 0)
                    {
                        ViewBag.GSTINMessage = "Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sMultientitytext + ").";
                        return null;

                    }
                    int iPlaceofSupply = 0;
                    strError = string.Empty;
                    string OLDPrefGSTIN = "";
                    if (DMFlag == 1)
                        OLDPrefGSTIN = "";
                    else
                        OLDPrefGSTIN = objBLGen.GetMETagOLDGSTINState(iCompanyId, objPref.iTag, iTagValue, ref iPlaceofSupply, ref strError);

                    // With place of supply 25 and the flag at 0, the old GSTIN must be present and
                    // is used in place of the current one.
                    if ((DMFlag == 0) && (iPlaceofSupply == 25)) // Not DMase && is daman Diu
                    {
                        if (string.IsNullOrWhiteSpace(OLDPrefGSTIN))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + sMultientitytext + ") OLD GSTIN can not be empty.";
                            return null;

                        }
                        else
                        {
                            sPrefGSTIN = OLDPrefGSTIN;
                            iPrefPlaceofSupply = iPlaceofSupply;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(sGsin))
                        {
                            ViewBag.GSTINMessage = "Selected tag (" + sMultientitytext + ") GSTIN can not be empty.";
                            return null;
                        }
                        // The state code comes back as text. Empty text stops the action, and
                        // non-numeric text makes Convert.ToInt32 throw into the catch.
                        string sGSTINIsGroup = objBLGSTR3B.GetStateCodefromMultipleEntity(iCompanyId, objPref.iTag, iTagValue);
                        if (sGSTINIsGroup == "")
                        {
                            ViewBag.PlaceofSupply = "Place of supply not defined.";
                            return null;
                        }
                        else
                        {

                            iPrefPlaceofSupply = Convert.ToInt32(sGSTINIsGroup);
                            sPrefGSTIN = sGsin;
                        }
                    }

                    // Copies the tag's turnovers into objPref, so both fetches see the tag's
                    // figures rather than the company's.
                    objPref.fAggregateTurnOverLFY = dAggregateTurnOverLFY;
                    objPref.fAggregateTurnOverAprJun = dAggregateTurnOverAprJun;
                    // Blank text falls back to the tag value as a string, while null ends the
                    // action.
                    sMultiEntityInitial = objBLGen.GetMultiEnityTagIsGroup(iCompanyId, objPref.iTag, iTagValue, ref strError);
                    if (sMultiEntityInitial != null && string.IsNullOrWhiteSpace(sMultiEntityInitial)) sMultiEntityInitial = iTagValue.ToString();
                    else if (sMultiEntityInitial == null) return null;

                    // The filter query built here is passed to both the current and previous
                    // period fetches.
                    sCustFilterQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sMultiEntityInitial);
                }
                else
                {
                    int iPlaceofSupply = 0;
                    // TryParse leaves 0 on failure, so a blank or non-numeric old state code falls
                    // through to the current GSTIN.
                    if (Int32.TryParse(objPref.sOLDStateCode, out iPlaceofSupply)) { }

                    if ((DMFlag == 0) && (iPlaceofSupply > 0)) // Not DMase && is daman Diu
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iPlaceofSupply;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // A blank state code gives place of supply 0.
                        iPrefPlaceofSupply = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }
                G3BData Focusdata = new G3BData();
                int iSfrm, iSto;
                iSfrm = 0; iSto = 0;
                // The range query and the period bounds returned by ref feed only the
                // current-period fetch.
                sDaterange = objBLG1.GetSEDatesQry(sDateMonth.Replace(" ", ""), ref iSfrm, ref iSto);

                bool bAPIFlag = false;

                List<ReturnsCredentials> objReturnCredentials = objBLPreferences.GetReturnsCredentials(iCompanyId, objPref.iTag, ref strError);
                // The returns API is used only when it is enabled globally and the tag has at
                // least one set of saved credentials.
                if (GSTNConstants.GSTReturnsAPIEnable && objReturnCredentials.Count > 0) { bAPIFlag = true; }

                // Fetches the current period using the original spaced label. A non-empty
                // sDatemonth1 coming back signals a log for that period.
                Focusdata = objBLGSTR3B.FillGSTR3BData(iCompanyId, sMultiEntityInitial, sDaterange, lstDates[0], objPref, iTagValue, iPrefPlaceofSupply, sCustFilterQry, ref sDatemonth1, iSfrm, iSto, bAPIFlag, bFileDate,"");
                if (Focusdata.lst3BOutwardSuppliesInwardReverseCharge.Count > 0)
                    ViewBag.Focusdata = "Datapresent";
                else
                    ViewBag.Focusdata = "Nodata";

                // When a log is found, every grid list is set to an empty list so the partial
                // renders no rows, and both month ViewBag entries are cleared.
                if (sDatemonth1 != "")
                {
                    ViewBag.CompareCurrentMonthlog = "Log found.";

                    G3BData cd = new G3BData();
                    cd.lst3BOutwardSuppliesInwardReverseCharge = new List<GST3BOutwardSuppliesInwardReverseCharge>();
                    cd.lstEcomSupplies = new List<GST3BOutwardSuppliesInwardReverseCharge>();
                    cd.lstGST3BEligibleITC = new List<GST3BEligibleITC>();
                    cd.lst3BGST3BPaymentofTax = new List<GST3BPaymentofTax>();
                    cd.lstGST3BExemptNilNonGSTInward = new List<GST3BExemptNilNonGSTInward>();
                    cd.lst3BInterURCompositionUINSupplies = new List<GST3BInterURCompositionUINSupplies>();
                    cd.lstGST3BITConInputsData = new List<GST3BITC>();
                    cd.lstGST3BITConCapitalGoodsData = new List<GST3BITC>();

                    ViewBag.CurrentMonth = null;
                    ViewBag.PreviousMonth = null;
                    return PartialView("_GSTR3BGrids", cd);
                }

                // Holds the place of supply of the last row that started a new output row.
                string sStateCode = "";
                List<GST3BInterURCompositionUINSuppliesW> lstInterURCompositionUINSupplies = new List<GST3BInterURCompositionUINSuppliesW>();
                // Pivots rows of (nature, place) into one row per place of supply, with separate
                // columns for unregistered persons, composition taxpayers and UIN holders.
                if (Focusdata.lst3BInterURCompositionUINSupplies != null)
                {
                    foreach (var item in Focusdata.lst3BInterURCompositionUINSupplies)
                    {
                        GST3BInterURCompositionUINSuppliesW iObj = new GST3BInterURCompositionUINSuppliesW();
                        iObj.NatureofSupplies = item.NatureofSupplies;
                        iObj.PlaceofSupply = item.PlaceofSupply;
                        // A row with the same place as the previous one fills columns on the row
                        // already added for that place. This relies on rows for one place being
                        // adjacent. For example, (unregistered, "27", 100/18), (UIN, "27", 50/9),
                        // (unregistered, "29", 200/36) yield two rows: "27" with both column pairs
                        // filled and "29" with only the unregistered pair.
                        if (sStateCode == item.PlaceofSupply)
                        {
                            if (iObj.NatureofSupplies == "Supplies made to Unregistered Persons")
                            {
                                var iObj1 = (from a in lstInterURCompositionUINSupplies where a.PlaceofSupply == item.PlaceofSupply select a).SingleOrDefault();
                                iObj1.SMUPIGSTAmount = item.IGSTAmount;
                                iObj1.SMUPTaxableValue = item.TaxableValue;
                            }
                            if (iObj.NatureofSupplies == "Supplies made to Composition Taxable Persons")
                            {
                                var iObj2 = (from a in lstInterURCompositionUINSupplies where a.PlaceofSupply == item.PlaceofSupply select a).SingleOrDefault();
                                iObj2.SMCTPIGSTAmount = item.IGSTAmount;
                                iObj2.SMCTPTaxableValue = item.TaxableValue;
                            }
                            if (iObj.NatureofSupplies == "Supplies made to UIN holders")
                            {
                                var iObj3 = (from a in lstInterURCompositionUINSupplies where a.PlaceofSupply == item.PlaceofSupply select a).SingleOrDefault();
                                iObj3.UINIGSTAmount = item.IGSTAmount;
                                iObj3.UINTaxableValue = item.TaxableValue;
                            }
                        }
                        else
                        {
                            // A new place starts a new output row and becomes the place tracked
                            // for the rows that follow.
                            sStateCode = item.PlaceofSupply;
                            if (iObj.NatureofSupplies == "Supplies made to Unregistered Persons")
                            {
                                iObj.SMUPTaxableValue = item.TaxableValue;
                                iObj.SMUPIGSTAmount = item.IGSTAmount;
                            }

                            if (iObj.NatureofSupplies == "Supplies made to Composition Taxable Persons")
                            {
                                iObj.SMCTPTaxableValue = item.TaxableValue;
                                iObj.SMCTPIGSTAmount = item.IGSTAmount;
                            }

                            if (iObj.NatureofSupplies == "Supplies made to UIN holders")
                            {
                                iObj.UINTaxableValue = item.TaxableValue;
                                iObj.UINIGSTAmount = item.IGSTAmount;
                            }
                            lstInterURCompositionUINSupplies.Add(iObj);
                        }

                    }

                    // The pivoted list goes into the model, and the whole model also goes into
                    // ViewBag.CurrentMonth for the comparison grids.
                    Focusdata.lstUIN3b = lstInterURCompositionUINSupplies;
                    ViewBag.CurrentMonth = Focusdata;
                }
                else
                {
                    Focusdata.lstUIN3b = new List<GST3BInterURCompositionUINSuppliesW>();
                    ViewBag.CurrentMonth = Focusdata;
                }

                List<GSTR1Report> lstChartView = new List<GSTR1Report>();
                List<GSTR1Report> lstSummaryView1 = new List<GSTR1Report>();
                ViewBag.IncludedJsonDetails = "";
                ViewBag.ExcludedJsonDetails = "";
                // Summarises the included vouchers by business type. InvValue is the taxable value
                // plus all four taxes, so taxable 1000, CGST 90, SGST 90, IGST 0 and cess 0 give
                // 1180.
                if (Focusdata.lstVoucherDetails.Count > 0)
                {
                    List<GSTR1Report> lstSummaryView2 = Focusdata.lstVoucherDetails
                                .GroupBy(x => new { x.BusinessType })
                                .Select(y => new GSTR1Report
                                {
                                    BusinessType = y.Key.BusinessType,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    InvValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.IGST) + y.Sum(z => z.Cess)
                                }
                        ).ToList();
                    // Concatenating onto the empty list yields just the grouped rows.
                    lstSummaryView1 = lstSummaryView1.Concat(lstSummaryView2).ToList();
                    Focusdata.lstSummaryVoucherDetails = lstSummaryView1;

                    // The raw voucher rows are also serialised to JSON for the view.
                    ViewBag.IncludedJsonDetails = Newtonsoft.Json.JsonConvert.SerializeObject(Focusdata.lstVoucherDetails);
                }
                else
                {
                    Focusdata.lstSummaryVoucherDetails = new List<GSTR1Report>();
                }

                // The excluded and error vouchers get the same per-business-type summary, kept in
                // their own model list and JSON entry.
                if (Focusdata.lstExcludedErrorVoucherDetails.Count > 0)
                {
                    List<GSTR1Report> lstSummaryView3 = Focusdata.lstExcludedErrorVoucherDetails
                                .GroupBy(x => new { x.BusinessType })
                                .Select(y => new GSTR1Report
                                {
                                    BusinessType = y.Key.BusinessType,
                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                    CGST = y.Sum(z => z.CGST),
                                    SGST = y.Sum(z => z.SGST),
                                    IGST = y.Sum(z => z.IGST),
                                    Cess = y.Sum(z => z.Cess),
                                    InvValue = y.Sum(z => z.TaxableValue) + y.Sum(z => z.CGST) + y.Sum(z => z.SGST) + y.Sum(z => z.IGST) + y.Sum(z => z.Cess)
                                }
                        ).ToList();
                    lstChartView = lstChartView.Concat(lstSummaryView3).ToList();
                    Focusdata.lstSummaryExcludedErrorVoucherDetails = lstChartView;

                    ViewBag.ExcludedJsonDetails = Newtonsoft.Json.JsonConvert.SerializeObject(Focusdata.lstExcludedErrorVoucherDetails);
                }
                else
                {
                    Focusdata.lstSummaryExcludedErrorVoucherDetails = new List<GSTR1Report>();
                }

                // Fetches the previous period with lstDates[1], reusing the same preferences,
                // place of supply and filter. sDatemonth1 is still empty here, because a non-empty
                // value would already have returned above.
                ViewBag.PreviousMonth = GetPrev3BQMData(iCompanyId, sMultiEntityInitial, lstDates[1], objPref, iTagValue, iPrefPlaceofSupply, sCustFilterQry, ref sDatemonth1, bFileDate);
           

                // ViewBag.PreviousMonth is dynamic, so its list is read at run time. When both
                // periods are empty, the message is returned with the current model, and this
                // check runs before the previous period's log check.
                if (Focusdata.lst3BOutwardSuppliesInwardReverseCharge.Count <= 0 && ViewBag.PreviousMonth.lst3BOutwardSuppliesInwardReverseCharge.Count <= 0)
                {
                    ViewBag.Message = "No data found.";
                    return PartialView("_GSTR3BGrids", Focusdata);
                }

                // A log found for the previous period gives the same empty-grid result as one
                // found for the current period.
                if (sDatemonth1 != "")
                {
                    ViewBag.CompareMonthlog = "Log found.";
                    G3BData cd = new G3BData();
                    cd.lst3BOutwardSuppliesInwardReverseCharge = new List<GST3BOutwardSuppliesInwardReverseCharge>();
                    cd.lstEcomSupplies = new List<GST3BOutwardSuppliesInwardReverseCharge>();
                    cd.lstGST3BEligibleITC = new List<GST3BEligibleITC>();
                    cd.lst3BGST3BPaymentofTax = new List<GST3BPaymentofTax>();
                    cd.lstGST3BExemptNilNonGSTInward = new List<GST3BExemptNilNonGSTInward>();
                    cd.lst3BInterURCompositionUINSupplies = new List<GST3BInterURCompositionUINSupplies>();
                    cd.lstGST3BITConInputsData = new List<GST3BITC>();
                    cd.lstGST3BITConCapitalGoodsData = new List<GST3BITC>();

                    ViewBag.CurrentMonth= null;
                    ViewBag.PreviousMonth = null;
                    return PartialView("_GSTR3BGrids", cd);
                }

                // The normal result: the current period is the model, and both periods are also in
                // ViewBag for comparison.
                return PartialView("_GSTR3BGrids", Focusdata);
            }
            catch (Exception ex)
            {
                // Writes the exception message with a timestamp to the UI log file.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] GSTR3BCompareMonth : " + ex.Message.ToString());
                // Errors return the full GSTR3B view rather than the partial grid view.
                return View("GSTR3B");
            }


           
        }
    }
}
