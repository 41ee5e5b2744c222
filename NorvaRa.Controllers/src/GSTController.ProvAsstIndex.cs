/*
 * Builds the data for the GST preferences index view. It loads the company's preferences, derives
 * "Month Year" labels for the RCM and CN/DN settings, and adjusts the GSTIN, state and
 * filing-month fields. It then loads the voucher mappings, keeps only the listed GST sections,
 * fills each mapping's nature of document and its 0/1 flags, and picks the e-way bill grid from
 * the session version flag and the product version. Results reach the view through ViewBag and
 * through controller fields such as objPref, objProvAsstEditData and lstEInvoiceVouchers, so this
 * method must run before the view reads them.
 */
#region "NameSpaces"
using FControls;
using Focus.Common.DataStructs;
using DradeVel;
using DradeVel.BL;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

#endregion

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Every failure, including the GSTIN parsing below, is logged and returns null, so callers
        /// must handle null. On success it returns the PA edit data when a public PA id is set,
        /// otherwise an empty ProvAsst.
        /// </summary>
        public ProvAsst GetIndexData(int iCompanyId)
        {
            try
            {
                // Preferences are read per company and year, and the year id is derived from the
                // company by FConvert.GetYearId.
                int iYearId = FConvert.GetYearId(iCompanyId);
                // objPref and strError are controller fields, so the preferences adjusted below
                // and any error text stay on the controller; strError is passed by ref to each
                // business-layer call that follows.
                objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref strError);
                if (objPref.bRCMMonthlycalculate > 0)
                {
                    BL_DateTime datetimeClass = new BL_DateTime();
                    // When the stored RCM application date is zero, today's date is formatted as
                    // dd/MM/yyyy and converted to the integer date form that BL_DateTime uses, so
                    // the label below always has a date to work from.
                    if (objPref.iRCMMonthlyAppDate == 0)
                    {
                        var systemDate = System.DateTime.Now.ToString("dd/MM/yyyy");
                        var dte = datetimeClass.StringToIntDate(systemDate);
                        objPref.iRCMMonthlyAppDate = dte;
                    }
                    Date ApplDate = datetimeClass.IntToDate(objPref.iRCMMonthlyAppDate);
                    int year = ApplDate.Year;
                    // The month name comes from the current culture, so the label's language
                    // follows the thread culture; for example, month 3 in an English culture gives
                    // "March" followed by a space and the four-digit year.
                    string month = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(ApplDate.Month);
                    objPref.sRCMMonthlyAppDate = month + " " + year.ToString();

                }
                // A positive CN/DN delink date turns the delink flag on and builds the same "Month
                // Year" label. It then replaces the stored integer date with the ID of the
                // BindCNDNMonths entry whose Name equals that label. If no entry matches, the
                // integer date is left as it was.
                if(objPref.iCNDNdelinkdate > 0)
                {
                    objPref.iCNDNdelink = 1;
                    BL_DateTime datetimeClass = new BL_DateTime();
                    Date ApplDate = datetimeClass.IntToDate(objPref.iCNDNdelinkdate);
                    int year = ApplDate.Year;
                    string month = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(ApplDate.Month);
                    objPref.sCNDNdelinkAppdate = month + " " + year.ToString();
                    List<IDName> CNDNDates = BindCNDNMonths(iCompanyId);

                    // The Count() > 0 test guards the [0] index on the next line, which would
                    // throw on an empty match.
                    if (CNDNDates.Where(x => x.Name == objPref.sCNDNdelinkAppdate).Count() > 0)
                    {
                        objPref.iCNDNdelinkdate = CNDNDates.Where(x => x.Name == objPref.sCNDNdelinkAppdate).ToList()[0].ID;
                    }
                }
                else
                {
                    // With no delink date, the ID of a fixed month entry is preselected if
                    // BindCNDNMonths offers it. The label is then built from the current month and
                    // year, separately from that ID.
                    List<IDName> CNDNDates = BindCNDNMonths(iCompanyId);
                    if (CNDNDates.Where(x => x.Name == "April 2020").Count() > 0)
                    {
                        objPref.iCNDNdelinkdate = CNDNDates.Where(x => x.Name == "April 2020").ToList()[0].ID;
                    }
                    var systemDate = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month);
                    objPref.sCNDNdelinkAppdate = systemDate + " " + System.DateTime.Now.Year.ToString();
                }
                objPref.sCompanyName = objBlWGen.GetCompanyName(iCompanyId);
                GSTIntegration Integrationdata = objBLPreferences.GetIntegrationDetails(iCompanyId, ref strError);
                // oldgstin starts false and is set by the state checks below. The iTag test comes
                // after them, so any positive iTag sets it back to false whatever the state value.
                ViewBag.oldgstin = false;
                // State value 25 clears the GSTIN, the state and the state code and sets oldgstin;
                // value 26 only sets oldgstin.
                if (objPref.iStateName == 25)
                {
                    objPref.sGSTIN = "";
                    objPref.iStateName = 0;
                    objPref.sStateCode = "";
                    ViewBag.oldgstin = true;

                }
                if (objPref.iStateName == 26)
                {
                    ViewBag.oldgstin = true;
                }
                if (objPref.iTag > -1)
                {
                    if (objPref.iTag > 0)
                    {
                        ViewBag.oldgstin = false;
                    }
                }


                // A zero not-filing-months count is replaced with 2 before the view sees it.
                if (objPref.iNotFilingMonths == 0)
                {
                    objPref.iNotFilingMonths = 2;

                }

                ViewBag.GstGetData = objPref;
                ViewBag.GetIntegrationdata = Integrationdata;
                // iPublicPAId is read from the controller's state. The object stored in
                // ViewBag.EditCount here is the one cast back to ProvAsst and returned at the end.
                if (iPublicPAId > 0)
                {
                    objProvAsstEditData = objBlWGen.GetProvAsstPAIdEditData(iCompanyId, iPublicPAId);
                    ViewBag.EditCount = objProvAsstEditData;
                }
                else
                {
                    // Without a public PA id, the view and the return value get an empty ProvAsst.
                    ViewBag.EditCount = new ProvAsst();
                }

                List<VoucherMapping> lstData = new List<VoucherMapping>();
                lstData = objPrefVMW.GetVoucherMappingData(iCompanyId, 0, false, ref strError);
                // The mappings are kept only when their sSectionName exactly matches one of these
                // twelve names, and the match is case-sensitive.
                List<string> lstBtypes = new List<string>();
                lstBtypes.Add("B2B");
                lstBtypes.Add("B2C");
                lstBtypes.Add("EXP");
                lstBtypes.Add("IMP");
                lstBtypes.Add("CN-Purchase");
                lstBtypes.Add("DN-Purchase");
                lstBtypes.Add("CN-Sales");
                lstBtypes.Add("DN-Sales");
                lstBtypes.Add("Advance Tax");
                lstBtypes.Add("Reverse Charge (UR Dealer)");
                lstBtypes.Add("Refund Voucher");
                lstBtypes.Add("Advance (Reverse Charge Supplies)");


                lstData = lstData.Where(y => lstBtypes.Any(x => x == y.sSectionName)).ToList();
                // lstDataVmaping is the same list instance as lstData, not a copy, so the
                // nature-of-document values and the flag integers set later are visible through
                // both names.
                List<VoucherMapping> lstDataVmaping = lstData;

                for (int i = 0; i < lstDataVmaping.Count; i++)
                {
                    if (i == lstDataVmaping.Count)
                    {
                        break;
                    }
                    // Each mapping's nature of document is looked up from its voucher type,
                    // section name and stored nature id. An error only writes a log line, and the
                    // loop goes on to the next mapping.
                    string sNatureOfDocument = objBLPreferences.GetNatureOfDocument(lstDataVmaping[i].iVoucherType, lstDataVmaping[i].sSectionName, lstDataVmaping[i].iNatureOfDocument, ref strError);
                    lstDataVmaping[i].sNatureOfDocument = sNatureOfDocument;
                    if (!string.IsNullOrWhiteSpace(strError))
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller]" + ": GetIndexData : GetNatureOfDocument - " + strError);
                    }
                }

                GSTEWayBill EwayObj = new GSTEWayBill();
                EwayObj = objBLPreferences.GetEWayBill(iCompanyId, ref strError);
                // A null e-way bill result is replaced with an empty GSTEWayBill, so
                // ViewBag.EwayBilldata is never null.
                if (EwayObj == null)
                {
                    EwayObj = new GSTEWayBill();
                }

                ViewBag.EwayBilldata = EwayObj;
                // Version-specific setup runs only when the session flag exists and converts to
                // true. Otherwise CheckBasicVersion, EwayBillGrid and EnableLytePref are not set
                // by this method.
                if (Session["bValreNix_Version"] != null && Convert.ToBoolean(Session["bValreNix_Version"]))
                {
                    BLGeneralW.UserVesrsionDetails objVersionDetails = objBlWGen.GET_ProductVersion_GSTIN(iCompanyId);
                    if (objVersionDetails != null)
                    {
                        // Product version 0 fills the GSTIN only when it is empty, always copies
                        // the PIN, and limits the e-way bill grid to voucher types 3333, 3328 and
                        // 3332. Other versions copy the GSTIN and PIN only when iTag is zero or
                        // less, and they show every loaded mapping.
                        if (objVersionDetails.iProductVersion == 0)
                        {
                            if (string.IsNullOrWhiteSpace(objPref.sGSTIN))
                            {
                                objPref.sGSTIN = objVersionDetails.GSTIN;
                            }
                            objPref.sPIN = objVersionDetails.sPIN;
                            ViewBag.CheckBasicVersion = "True";
                            List<VoucherMapping> lstVmaping = objBlWGen.LoadEWaybillTags(lstDataVmaping);
                            ViewBag.EwayBillGrid = lstVmaping.Where(x => x.iVoucherType == 3333 || x.iVoucherType == 3328 || x.iVoucherType == 3332).ToList();
                            CheckBatches_NegitiveStock(iCompanyId);

                        }
                        else
                        {
                            if(objPref.iTag <= 0)
                            {
                                if (string.IsNullOrWhiteSpace(objPref.sGSTIN))
                                {
                                    objPref.sGSTIN = objVersionDetails.GSTIN;
                                }
                                objPref.sPIN = objVersionDetails.sPIN;
                            }
                           
                            ViewBag.CheckBasicVersion = "false";
                            List<VoucherMapping> lstVmaping = objBlWGen.LoadEWaybillTags(lstDataVmaping);
                            ViewBag.EwayBillGrid = lstVmaping;
                            CheckBatches_NegitiveStock(iCompanyId);
                        }
                        // The first two GSTIN characters are parsed as the numeric state code for
                        // the state lookup, and characters 3 to 12 become the PAN. For "27"
                        // followed by ten PAN characters and more, the state lookup gets 27 and
                        // Substring(2, 10) returns those ten characters.
                        if (!string.IsNullOrWhiteSpace(objPref.sGSTIN))
                        {
                            var stateCode = objPref.sGSTIN.Substring(0, 2);
                            clsAccount objState = objBlWGen.GetStateInfo_fromstatename(Convert.ToInt32(stateCode));
                            objPref.iStateName = objState.iMasterId;

                            objPref.sStateCode = objState.TIN;
                            var PAN = objPref.sGSTIN.Substring(2, 10);
                            objPref.sCompanyPAN = PAN;
                        }
                    }
                    else
                    {
                        // Without a version record, every mapping goes to the e-way bill grid, and
                        // the view gets a new EnableLytepreferences.
                        ViewBag.CheckBasicVersion = "false";
                        List<VoucherMapping> lstVmaping = objBlWGen.LoadEWaybillTags(lstDataVmaping);
                        ViewBag.EwayBillGrid = lstVmaping;
                        ViewBag.EnableLytePref = new EnableLytepreferences();
                    }
                }

                // The e-invoice mappings are fetched once. They are used to mark each voucher
                // mapping and are also passed to the view as EInvMappedVouchers.
                List<EInvoice> einvMappedVouchers = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref strError);
                ViewBag.ProductList = new List<ProvAsstProducts>();
                // The boolean flags are mirrored into 0/1 integers for the view. iEInvoice is only
                // ever set to 1 here, so a mapping with no e-invoice entry keeps the value it
                // already had.
                foreach (VoucherMapping Obj in lstDataVmaping)
                {
                    if (Obj.bEWaybill == true)
                    {
                        Obj.iEWaybill = 1;
                    }
                    else { Obj.iEWaybill = 0; }
                    if (Obj.bValidateGSTIN == true)
                    {
                        Obj.iValidateGSTIN = 1;
                    }
                    else { Obj.iValidateGSTIN = 0; }

                    if (einvMappedVouchers.Where(x => x.iVoucherType == Obj.iVoucherType).Count() > 0)
                    {
                        Obj.iEInvoice = 1;
                    }

                }

                ViewBag.VoucherGrid = lstDataVmaping;

                var lstFilt = lstDataVmaping.Where(s => s.sSectionName == "CN-Sales" || s.sSectionName == "DN-Sales" || s.sNatureOfDocument == "Outward Supply" || s.sSectionName == "CN-Purchase" || s.sSectionName == "DN-Purchase" || s.sNatureOfDocument == "Inward Supply").ToList();
                var lst = lstFilt
                    .GroupBy(c => new { c.iVoucherType, c.sVoucherType })
                    .Select(s => new VoucherMapping
                    {
                        sVoucherType = s.Key.sVoucherType,
                        iVoucherType = s.Key.iVoucherType
                    }).ToList();


                // lstEInvoiceVouchers is a controller field, so the e-invoice voucher list stays
                // on the controller after the call as well as going to the view.
                lstEInvoiceVouchers = _BLEInvoice.GetEInvoiceVouchers(iCompanyId, ref strError);

                ViewBag.VoucherMappingEinv = lstEInvoiceVouchers;
                ViewBag.EInvMappedVouchers = einvMappedVouchers;
                return (ProvAsst)ViewBag.EditCount;
            }
            catch (Exception ex)
            {
                // ViewBag entries assigned before the exception stay set, even though the method
                // returns null.
                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now.ToString() + " [Controller] : GetIndexData" + ex.Message);
                return null;
            }
        }
    }
}
