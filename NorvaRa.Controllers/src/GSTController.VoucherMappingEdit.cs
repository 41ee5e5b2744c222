/*
 * Rebuilds the GST field-mapping partial view for one voucher type and business type posted from
 * the edit screen. The action reads a positional string array, then calls the business-layer
 * objects for section rows, voucher-type lists, GST fields, e-way bill settings and saved field
 * mappings. It turns the results into ViewBag flags and lists that "_GSTFields" renders. The
 * controller fields lst and strError are shared across these calls. strError is passed by ref to
 * each call and is never cleared in this method, so every IsNullOrWhiteSpace check sees whatever
 * text the latest call left there. Any exception is logged with its message, and null is returned.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using DradeVel.UI;
using NorvaRa.Models;
using DocumentFormat.OpenXml.Spreadsheet;
using DradeVel;
using System.Web.Hosting;
using PagedList;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region EditVoucher
        /// <summary>
        /// VoucherValues is positional: [0] voucher type id, [1] base voucher type, [2] business
        /// type name, [3] master storage, [4] nature of document, [5] e-way bill flag, [6]
        /// validate-GSTIN flag. A short or non-numeric array throws, and the catch turns that into
        /// a null result.
        /// </summary>
        [HttpPost]
        public ActionResult EditVoucher(int CompId, string[] VoucherValues, int LanguageId, int LoginId)
        {
            // Filled near the end with the first page of five provisional entries, ordered by
            // iPAId.
            IPagedList<ProvAsst> ProvAsst = null;
            try
            {
                string sbaseVoucherType = VoucherValues[1];
                int iVouchertype = Convert.ToInt32(VoucherValues[0]);
                ViewBag.Vouchertype = iVouchertype;
                // lst is a controller field holding the business types allowed for this voucher
                // type; the posted name is looked up in it to get its ID.
                lst = objBlWGen.BindBusinesstypeinVoucherMapping(iVouchertype);

                string sBusinessText = VoucherValues[2];
                // The match is by exact name. If no name matches, the list is empty, the later
                // Businesstype[0] read throws, and the catch returns null.
                List<IDName> Businesstype = (from x in lst
                                                       where x.Name == sBusinessText
                                                       select x).ToList();
                string sMasterStorage = VoucherValues[3];
                int iNatureOfDoc = Convert.ToInt32(VoucherValues[4]);
                int iEwaybill = Convert.ToInt32(VoucherValues[5]);
                ViewBag.iEwaybill = iEwaybill;

                // The full list goes to the view before the filter further down. Where builds a
                // new list, so that filter does not change what Vouchergridlist holds.
                List<VoucherMapping> SectionData = objBLPreferences.GetSectionsData(CompId, ref strError);
                ViewBag.Vouchergridlist = SectionData;
                bool bCall = false;
                List<IDName> ForPurchasegetData = objBLGen.GetVTypesByBaseVType("768,1280,2304,2560,7936,8192", ref strError, CompId);
                if (ForPurchasegetData != null)
                {
                    // The GSTIN-validation check applies only to voucher types returned for this
                    // base-type set.
                    if (ForPurchasegetData.Where(x => x.ID == iVouchertype).ToList().Count() > 0)
                    {
                        // This only copies the reference; the Where on the next lines builds a new
                        // list and leaves SectionData unchanged.
                        List<VoucherMapping> PurchaseSectionData = SectionData;
                        if (PurchaseSectionData != null)
                        {
                            PurchaseSectionData = PurchaseSectionData.Where(x => x.sSectionName == "B2B" || x.sSectionName == "Reverse Charge (UR Dealer)" || x.sSectionName == "IMP").ToList();
                            // Exactly one matching B2B, reverse-charge or IMP row must exist for
                            // this voucher type. Example: a type mapped only to B2B gives a count
                            // of 1 and, with business "B2B", enables validation. A type mapped to
                            // both B2B and IMP gives 2, so this branch does not enable it.
                            if (PurchaseSectionData.Where(x => x.iVoucherType == iVouchertype).ToList().Count() == 1)
                            {
                                if (sBusinessText == "B2B" || sBusinessText == "Reverse Charge (UR Dealer)")
                                {
                                    bCall = true;
                                }
                            }
                        }
                    }
                }
                // Purchase credit and debit notes enable validation whatever the section check
                // above found.
                if (sBusinessText == "CN-Purchase" || sBusinessText == "DN-Purchase")
                {
                    bCall = true;
                }
                if (bCall)
                {
                    // The view receives text flags rather than a bool, so these exact strings are
                    // what it compares.
                    ViewBag.ValidateGSTINEnable = "Enable ValidateGSTIN";
                }
                else
                {
                    ViewBag.ValidateGSTINEnable = "Disable ValidateGSTIN";
                }

                int iValidateGSTIN = Convert.ToInt32(VoucherValues[6]);
                ViewBag.iValidateGSTIN = iValidateGSTIN;

                ViewBag.SelectedBusinesstype = VoucherValues[2];
                ViewBag.Natureofdoc = iNatureOfDoc;
                ViewBag.iBusinessType = Businesstype[0].ID;
                // The section count decides below whether the existing section details are shown,
                // and it is also embedded in that details string.
                int iSectionsCount = objBLPreferences.GetSectionsCount(CompId, Convert.ToInt32(iVouchertype), Convert.ToString(sBusinessText), ref strError);
                // These lookups are only checked for errors here. Of them, only Purchase is read
                // again, in the reverse-charge check further down.
                List<IDName> SaleVoucher = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref strError, CompId);
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] CreateColumnsForVoucherFieldsMappingFGrid : Sales - " + strError);
                }
                List<IDName> Purchase = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError, CompId);
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] CreateColumnsForVoucherFieldsMappingFGrid : Purchases - " + strError);
                }
                List<IDName> DNvouchers = objBLGen.GetVTypesByBaseVType("3840", ref strError, CompId);
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] CreateColumnsForVoucherFieldsMappingFGrid : Debit Notes - " + strError);
                }
                List<IDName> CNvouchers = objBLGen.GetVTypesByBaseVType("4096", ref strError, CompId);
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] CreateColumnsForVoucherFieldsMappingFGrid : Credit Notes - " + strError);
                }
                List<IDName> Receipts = objBLGen.GetVTypesByBaseVType("4608", ref strError, CompId);
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8WGSTWUI.log", DateTime.Now.ToString() + " [Controller] CreateColumnsForVoucherFieldsMappingFGrid : Receipts - " + strError);
                }

                List<string> sectionslist = new List<string>();
                List<string> lstBtypes = new List<string> { "B2B", "B2C", "EXP", "IMP", "CN-Purchase", "DN-Purchase", "CN-Sales", "DN-Sales", "Advance Tax", "Reverse Charge (UR Dealer)", "Refund Voucher", "Advance (Reverse Charge Supplies)" };
                // Keeps only rows whose section name is one of the twelve business types listed
                // above.
                SectionData = SectionData.Where(y => lstBtypes.Any(x => x == y.sSectionName)).ToList();
                // Section details are built only when the count is not 1 and the voucher type is
                // also mapped to a section other than the selected one.
                if (iSectionsCount != 1)
                {
                    if (SectionData.Where(x => x.iVoucherType == Convert.ToInt32(iVouchertype) && x.sSectionName != sBusinessText).Count() > 0)
                    {
                        List<VoucherMapping> VouchermappingLst = new List<VoucherMapping>();
                        // Every row for this voucher type is copied, but only the first copy is
                        // used below.
                        foreach (VoucherMapping item in SectionData)
                        {
                            if (item.iVoucherType == iVouchertype)
                            {
                                VoucherMapping dgrids = new VoucherMapping();
                                dgrids.iSId = item.iSId;
                                dgrids.iVoucherType = item.iVoucherType;
                                dgrids.sSectionName = item.sSectionName;
                                dgrids.bBTypeselection = item.bBTypeselection;
                                dgrids.bCreateExtrafieldsIndiffTab = item.bCreateExtrafieldsIndiffTab;
                                dgrids.iNatureOfDocument = item.iNatureOfDocument;
                                dgrids.bEWaybill = item.bEWaybill;

                                VouchermappingLst.Add(dgrids);
                            }
                        }
                        // Example: iSId 3, type 10, "B2B", True, False, count 2, nature 1, False
                        // gives "3/10/B2B/True/False/2/1/False". None of the twelve kept section
                        // names contains "/", so splitting puts bBTypeselection at index 3.
                        string sectiondetails = Convert.ToInt32(VouchermappingLst[0].iSId) + "/" + Convert.ToString(VouchermappingLst[0].iVoucherType) + "/" + Convert.ToString(VouchermappingLst[0].sSectionName) + "/" +
                            Convert.ToString(VouchermappingLst[0].bBTypeselection) + "/" + Convert.ToString(VouchermappingLst[0].bCreateExtrafieldsIndiffTab) + "/" + iSectionsCount + "/" + Convert.ToInt32(VouchermappingLst[0].iNatureOfDocument) + "/" +
                             Convert.ToString(VouchermappingLst[0].bEWaybill);
                        sectionslist.Add(sectiondetails);

                        // Business-type selection is enabled for every kept section except the
                        // four credit and debit note types.
                        if (sBusinessText != "CN-Purchase" && sBusinessText != "CN-Sales" && sBusinessText != "DN-Purchase" && sBusinessText != "DN-Sales")
                        {
                            ViewBag.Enable = "Enable the Businesstype";
                        }
                        // check for customervendor
                        string[] inardetailssplit;
                        inardetailssplit = sectiondetails.Split(new string[] { "/" }, StringSplitOptions.None);
                        // Convert.ToString of a bool yields "True" or "False", so exactly one of
                        // these radio flags gets set.
                        if (inardetailssplit[3] == "True")
                        {
                            ViewBag.Customervendor = "Checked";
                        }
                        else if (inardetailssplit[3] == "False")
                        {
                            ViewBag.Voucher = "Checked";
                        }
                    }
                }
                // Only the null case is acted on here, and only to log the error.
                List<IDNameTag> GSTfields = objBLPreferences.GetGSTFields(CompId, sBusinessText, iVouchertype, ref strError);
                if (GSTfields == null)
                {
                    if (!string.IsNullOrWhiteSpace(strError))
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] EditCase : GetGSTFields - " + strError);
                    }
                }
                List<ClsVoucherFields> ListofVoucherFields = objBLPreferences.GetVoucherFieldsByVoucherTypeFrmDb(CompId, iVouchertype, ref strError);
                if (ListofVoucherFields == null)
                {
                    if (!string.IsNullOrWhiteSpace(strError))
                    {
                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] EditCase : GetVoucherFieldsByVoucherTypeFrmDb - " + strError);
                    }
                }
                else
                {
                    // EwaybillEnable is disabled when no e-way bill record exists or its iEWId is
                    // not positive. Otherwise it depends on whether the GST fields contain "eTrans
                    // Type". A null or empty field list leaves it unset.
                    GSTEWayBill ewayBill = objBLPreferences.GetEWayBill(CompId, ref strError);
                    if (ewayBill == null)
                    {
                        ViewBag.EwaybillEnable = "Disable EwayBill";
                    }
                    else
                    {
                        if (ewayBill.iEWId <= 0)
                        {
                            ViewBag.EwaybillEnable = "Disable EwayBill";
                        }
                        else
                        {
                            List<IDNameTag> lstGSTFields = objBLPreferences.GetGSTFields(CompId, sBusinessText, Convert.ToInt32(iVouchertype), ref strError);
                            if (lstGSTFields != null)
                            {
                                if (lstGSTFields.Count > 0)
                                {
                                    if (lstGSTFields.Where(x => x.Name == "eTrans Type").Count() <= 0)
                                    {
                                        ViewBag.EwaybillEnable = "Disable EwayBill";
                                    }
                                    else
                                    {
                                        ViewBag.EwaybillEnable = "Enable EwayBill";
                                    }
                                }
                            }
                        }
                    }
                    // The same null / non-positive iEWId test is repeated here to decide whether
                    // e-way bill fields are removed from ListofVoucherFields.
                    bool bEnewaybill = true;
                    if (ewayBill == null)
                    {
                        bEnewaybill = false;
                    }
                    else
                    {
                        if (ewayBill.iEWId <= 0)
                        {
                            bEnewaybill = false;
                        }
                    }
                    if (bEnewaybill == false)
                    {
                        // A field is kept only when its position is not 80 and its data type is
                        // not 5, so a field matching either value is dropped.
                        ListofVoucherFields = ListofVoucherFields.Where(x => (x.iFieldPosition != 80 && x.iDataTypeId != 5)).ToList();
                    }

                }

                // The credit-account flag is set only for a purchase-type voucher posted with the
                // unregistered-dealer reverse-charge business type.
                if (Purchase.Where(x => x.ID == iVouchertype).ToList().Count() > 0)
                {
                    if (sBusinessText == "Reverse Charge (UR Dealer)")
                    {
                        ViewBag.ReverceChargeURDealer = "Creditaccount";
                    }
                }

                // This list is read again from the database rather than reusing the filtered one
                // above, so VoucherFields in the view is unfiltered.
                List<ClsVoucherFields> VoucherFields = objBLPreferences.GetVoucherFieldsByVoucherTypeFrmDb(CompId, iVouchertype, ref strError);
                if (!string.IsNullOrWhiteSpace(strError))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller]: DeleteVoucherMapping - " + strError);
                }
                // This field list defines the rows of the mapping grid; each saved mapping is
                // matched against its Tag values.
                List<IDNameTag> lstGSTFileds = objBLPreferences.GetGSTFields(CompId, sBusinessText, iVouchertype, ref strError);
                if (lstGSTFileds == null)
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] BindVoucherMappingFGrid : GetGSTFields - " + strError);
                }
                List<IDNameTag> FldsShppingatVoclevel = objPrefVMW.ShippingAtVoucherLevel(CompId);
                List<IDName> PettyCash = objBLGen.GetVTypesByBaseVType("4864", ref strError, CompId);
                // Shipping-at-voucher-level fields are appended to the grid fields unless the
                // voucher type is in the petty-cash list.
                if (!(PettyCash.Where(x => x.ID == iVouchertype).Count() > 0))
                {
                    lstGSTFileds = lstGSTFileds.Concat(FldsShppingatVoclevel).ToList();
                }
                List<GSTRReportBody> FirstLi = new List<GSTRReportBody>();
                // These are the saved mappings of GST parameters to voucher fields for this
                // voucher type and business type.
                List<GSTFieldsMapping> details = objBLPreferences.GetSectionDetailsbyVType(CompId, iVouchertype, sBusinessText, ref strError, "");
                if (details.Count > 0)
                {
                    if (details != null && FldsShppingatVoclevel != null)
                    {
                        if (details.Count() > 0)
                        {
                            // && binds tighter than ||. A row is kept if its parameter matches a
                            // field Tag and it has a field name, or if its parameter is
                            // EWayBillVehicleNo. The vehicle row survives even with a blank field
                            // name, as long as lstGSTFileds is not empty.
                            details = details.Where(y => (lstGSTFileds.Any(x => (x.Tag == y.sParameterName && !string.IsNullOrWhiteSpace(y.sFocusFieldName) || y.sParameterName == "EWayBillVehicleNo")))).ToList();
                            GSTFieldsMapping obj = new GSTFieldsMapping();
                            for (int i = 0; i < details.Count; i++)
                            {
                                // Cuts the name at its last "Inp": "sCityInp" becomes "sCity", and
                                // "InpAmtInp" becomes "InpAmt". The Contains test guarantees
                                // LastIndexOf finds a position.
                                if (details[i].sFocusFieldName.Contains("Inp"))
                                {
                                    string sFocusField = details[i].sFocusFieldName;
                                    sFocusField = sFocusField.Substring(0, sFocusField.LastIndexOf("Inp"));
                                    details[i].sFocusFieldName = sFocusField;
                                }
                                if (details[i].sParameterName == "EWayBillVehicleNo")
                                {
                                    // The view shows the vehicle-number parameter under the
                                    // shorter name.
                                    details[i].sParameterName = "VehicleNo";
                                }
                            }
                        }
                        List<GSTFieldsMapping> dgridsi = new List<GSTFieldsMapping>();
                        // With either value of iEwaybill, blank mappings are appended until the
                        // row count equals the field count. Example: 9 GST fields and 6 saved rows
                        // add 3 blanks. With more rows than fields the difference is negative, and
                        // nothing is added.
                        if (iEwaybill == 0)
                        {
                            if (details.Count > 0)
                            {
                                if (details.Count != lstGSTFileds.Count)
                                {
                                    int Gstfilds = lstGSTFileds.Count(); int DbValueCount = details.Count(); int diffcount = Gstfilds - DbValueCount;
                                    for (int j = 0; j < diffcount; j++)
                                    {
                                        GSTFieldsMapping emptyobj = new GSTFieldsMapping();
                                        emptyobj.sFocusFieldName = "";
                                        dgridsi.Add(emptyobj);
                                    }
                                }
                            }
                            details = details.Concat(dgridsi).ToList();
                        }
                        else
                        {
                            if (details.Count > 0)
                            {
                                if (details.Count != lstGSTFileds.Count)
                                {
                                    int Gstfilds = lstGSTFileds.Count(); int DbValueCount = details.Count(); int diffcount = Gstfilds - DbValueCount;
                                    for (int j = 0; j < diffcount; j++)
                                    {
                                        GSTFieldsMapping emptyobj = new GSTFieldsMapping();
                                        emptyobj.sFocusFieldName = "";
                                        dgridsi.Add(emptyobj);
                                    }
                                }
                            }
                            details = details.Concat(dgridsi).ToList();
                        }
                        // GstMapping is set only when saved mappings exist; otherwise the view
                        // gets no value for it.
                        ViewBag.GstMapping = details;
                    }
                }
                // The base type of the selected voucher type is passed to the view alongside the
                // field lists.
                ViewBag.iBaseVType = objBLGen.GetTypeOfVoucher(iVouchertype, ref strError);
                ViewBag.VoucherFields = VoucherFields;
                ViewBag.BindGstFields = lstGSTFileds;
                // Page 1 with a page size of 5, after ordering by iPAId.
                ProvAsst = GetProvisionalAST(CompId).OrderBy(m => m.iPAId).ToPagedList(1, 5);
                GetIndexData(CompId);
                return PartialView("_GSTFields");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. MVC treats a null ActionResult as an empty
                // response, so the client receives no partial view.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] EditVoucher  - " + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
