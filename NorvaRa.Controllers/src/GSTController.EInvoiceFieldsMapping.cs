/*
 * Builds the HTML grid in which a user maps each e-invoice field of one voucher type to a voucher
 * column and, optionally, to a master field. It returns the grid with the _GSTFieldsEinv partial
 * view, or a JSON message when a check fails. The single action loads GST and e-invoice
 * preferences, the voucher grid fields, the GST parameter bindings and the e-invoice field list,
 * and checks the required master fields. It then walks a fixed list of detail groups, writing a
 * header row and one row of three dropdowns per field. Saved section rows decide the selections
 * when present; otherwise field names and parameter bindings propose them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using NorvaRa.Models;
using QRCoder;
using BarcodeLib;
using System.Security.Cryptography.X509Certificates;
using System.Drawing.Imaging;
using QRCoder.Exceptions;
using System.IO.Compression;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        #region EInvoice

        // POST: /GST/BindEInvoiceFieldsMapping/
        [HttpPost]
        public ActionResult BindEInvoiceFieldsMapping(int iCompId, int iVoucherType, bool bEdit)
        {
            // Builds the mapping grid for company iCompId and voucher type iVoucherType. On
            // success it returns the partial view _GSTFieldsEinv with the table in ViewBag.Grid.
            // Every other path returns JSON whose Message is "mapped", a "FieldCheck:" text naming
            // a missing master field, "Error", "Session expired", or "Exception:" followed by the
            // error text. bEdit only matters for the duplicate check: with bEdit false, a voucher
            // type that already has saved mappings stops early with "mapped".
            try
            {
                // strError is a controller field passed by reference to each business-layer call
                // below. Clearing it first keeps text left by an earlier call or request out of
                // this one.
                strError = string.Empty;
                // The whole table is concatenated into strRow. It stays empty when the GST section
                // details are null; ViewBag.Grid then holds an empty string, and the partial view
                // is still returned.
                string strRow = string.Empty;

                // Base voucher type of the selected voucher, read from the e-invoice voucher list.
                // If iVoucherType is not in that list it stays 0, so no comparison with types 1 to
                // 6 matches. GetEInvoiceFields then receives 0, the purchase-side shipping
                // override does not apply unless the section name triggers it, and the default
                // master labels fall back to Account.
                int iOriginalVType = 0;

                // Export flag of the matching voucher entry. It is passed to GetEInvoiceFields
                // together with the base type when the e-invoice field list is loaded, and stays
                // false when the voucher type is not in the e-invoice voucher list.
                bool bIsExportType = false;
                // Switches the Buyer Shipping group (code 8) on. It is set for shipping modes 1
                // and 2 in the preferences and cleared again for purchase-side vouchers; when
                // false, that group is skipped and no row with id 8 is written.
                bool bShippingDetails = false;
                // Set only for shipping mode 1 with bShipMasterValidateGSTIN. In the Buyer
                // Shipping group it keeps every row visible and makes GSTIN and Trade Name
                // mandatory; when false, the GSTIN, Trade Name and Legal Name rows are written
                // hidden. It also disables the GSTIN additional-field dropdown and changes which
                // master field that dropdown preselects.
                bool bShiptoMaster = false;
                // Becomes true once sub-ledger on GST is found enabled for the company. In the
                // default grid the Buyer dropdown and every Buyer Voucher dropdown then get a
                // selected option with value 50, labelled with strSectionName.
                bool bGSTINisMandatory = false;

                // Label for the value-50 option. GetMasterName replaces it whenever
                // bGSTINisMandatory is set, and the option is only written in that case, so this
                // starting text never reaches the page.
                string strSectionName = "Sub Ledger";

                // Both preference objects are controller fields. Resetting them first keeps the
                // previous request's preferences from surviving. GetPreferencesDetails and
                // GetEInvoiceDetails then replace them, and they reach the view as ViewBag.GSTPref
                // and ViewBag.EinvPref.
                _GSTPref = new GSTPreferences();

                _EInvoicePref = new GSTEInvoice();

                // GST preferences are read for the company and for the year that
                // FConvert.GetYearId returns for it. A null result, or one whose iCDId is zero or
                // less, skips the whole build and returns the Session expired message at the end
                // of the try block.
                _GSTPref = objBLPreferences.GetPreferencesDetails(iCompId, (int)Focus.Common.DataStructs.FConvert.GetYearId(iCompId), ref strError);
                if (_GSTPref != null)
                {
                    if (_GSTPref.iCDId > 0)
                    {
                        // Shipping mode 1 or 2 enables the Buyer Shipping group, and only mode 1
                        // also honours bShipMasterValidateGSTIN. Mode 0 and any other value leave
                        // both flags false. The same mode is read again further down to decide
                        // where shipping data comes from and which master fields must exist.
                        if (_GSTPref.iShippingDetails == 1)
                        {
                            bShippingDetails = true;

                            if (_GSTPref.bShipMasterValidateGSTIN)
                            {
                                bShiptoMaster = true;
                            }
                        }
                        else if (_GSTPref.iShippingDetails == 2)
                        {
                            bShippingDetails = true;
                        }

                        strError = string.Empty;
                        // The e-invoice preferences play no part in building the grid; they are
                        // only handed to the view.
                        _EInvoicePref = objBLPreferences.GetEInvoiceDetails(iCompId, ref strError);

                        // Grid fields of the voucher type are the candidates offered in the
                        // voucher-field dropdowns (ddFocusFields). A voucher type of 0 or less
                        // leaves the list empty, and the null check that follows turns a null
                        // result into an empty list, so later LINQ calls never run on null.
                        List<GSTFieldsMapping> _lstEInvFields = new List<GSTFieldsMapping>();
                        if (iVoucherType > 0)
                            _lstEInvFields = GetVoucherGridFields(iCompId, iVoucherType);

                        if (_lstEInvFields == null || _lstEInvFields.Count <= 0)
                            _lstEInvFields = new List<GSTFieldsMapping>();

                        // Reused throughout for whichever master's fields were loaded last. The
                        // shipping checks and several row loops overwrite it, and its final value
                        // is what ViewBag.lstMFields receives.
                        List<GSTFieldsMapping> _lstMasterFields = new List<GSTFieldsMapping>();

                        // Saved mappings of every voucher type for the company, normalised to an
                        // empty list when null. Only the duplicate check below reads them.
                        List<EInvoice> _lstEInvoice = objBLPreferences.GetEInvoiceMappingDetails(iCompId, ref strError);
                        if (_lstEInvoice == null || _lstEInvoice.Count <= 0)
                            _lstEInvoice = new List<EInvoice>();

                        // Create mode refuses a voucher type that already has a saved mapping. For
                        // example, a request with bEdit false and iVoucherType 3, where one saved
                        // entry has iVoucherType 3, returns "mapped" before any master-field check
                        // or grid building. Edit mode skips this test.
                        if (!bEdit)
                        {
                            if (_lstEInvoice.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                return Json(new { Message = "mapped" });
                        }

                        // lstEInvoiceVouchers is a controller field. Its new empty list is at once
                        // replaced by the vouchers the business layer reports for e-invoice, each
                        // carrying a base type, an export flag and a section name.
                        lstEInvoiceVouchers = new List<VoucherMapping>();
                        lstEInvoiceVouchers = _BLEInvoice.GetEInvoiceVouchers(iCompId, ref strError);

                        // Section name of the voucher. CN-Purchase and DN-Purchase are treated
                        // like base type 2 for shipping and for the Seller details label.
                        string strVoucherSection = string.Empty;
                        bool bIsCreditDebitNote = false;

                        // Only the first voucher entry for the type counts, and its base type,
                        // export flag and section name drive everything below. Base types 5 and 6
                        // set bIsCreditDebitNote, which changes how Item rate rows are marked and
                        // preselected and keeps the HSN Code additional dropdown editable.
                        if (lstEInvoiceVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                        {
                            VoucherMapping _VM = lstEInvoiceVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                            iOriginalVType = _VM.iVType;

                            bIsExportType = _VM.IsExportType;
                            strVoucherSection = _VM.sSectionName;

                            if (iOriginalVType == 5 || iOriginalVType == 6)
                                bIsCreditDebitNote = true;
                        }

                        // GST parameter bindings for the voucher: each entry pairs an
                        // sParameterName, such as crt, txval or ShipToCity, with the voucher
                        // column in sColumn. The table is built only when this list is not null,
                        // and the list also supplies the rate, dispatch and ship-to locks used
                        // below.
                        List<GSTFieldsMapping> _lstFields = objBLPreferences.GetSectionDetailsbyVType(iCompId, iVoucherType, strVoucherSection, ref strError, "");

                        // Purchase-side vouchers never get shipping rows, whatever the preference
                        // says, and the same condition relabels the Buyer group as Seller details.
                        // iShippingMaster below is still computed from the preference alone.
                        if (iOriginalVType == 2 || strVoucherSection == "CN-Purchase" || strVoucherSection == "DN-Purchase")
                        {
                            bShippingDetails = false;
                            bShiptoMaster = false;
                        }

                        // Source of shipping data: a master id, or the sentinel -11 for the
                        // voucher header. Mode 0 gives 1, mode 1 gives the separate master id or
                        // 1, and mode 2 or any other value keeps -11. With -11 the shipping group
                        // is titled Buyer Voucher details and offers header fields instead of
                        // master fields.
                        int iShippingMaster = -11;

                        // Master "1" is the one whose option the grid labels Customer, Vendor or
                        // Account. When it has any fields, it must contain a GSTIN column and a
                        // GSTStateName column of master data type 12, or the request stops with a
                        // FieldCheck message. An empty field list skips both checks.
                        _lstMasterFields = GetMaster_Fields(iCompId, "1");
                        if (_lstMasterFields.Count > 0)
                        {
                            if (_lstMasterFields.Where(x => x.sColumn == "GSTIN").Count() <= 0)
                                return Json(new { Message = "FieldCheck:GSTIN field not exists in Customer/Vendor master" });
                            if (_lstMasterFields.Where(x => x.sColumn == "GSTStateName" && x.iMasterDataType == 12).Count() <= 0)
                                return Json(new { Message = "FieldCheck:State Name field not exists in Customer/Vendor master" });
                        }

                        // Mode 0 takes shipping data from master 1 and needs no further checks,
                        // since master 1 was already checked above.
                        if (_GSTPref.iShippingDetails == 0)
                        {
                            iShippingMaster = 1;
                        }
                        else if (_GSTPref.iShippingDetails == 1)
                        {
                            // A separate shipping master replaces master 1, and its fields
                            // overwrite _lstMasterFields. GSTIN is required only with
                            // bShipMasterValidateGSTIN, while a StateName column of data type 12
                            // is always required; both checks are skipped when that master returns
                            // no fields. Mode 1 without a separate master falls back to master 1.
                            if (_GSTPref.iShipAddIsASeperateMaster > 0)
                            {
                                iShippingMaster = _GSTPref.iShipAddIsASeperateMaster;
                                _lstMasterFields = GetMaster_Fields(iCompId, _GSTPref.iShipAddIsASeperateMaster.ToString());
                                if (_lstMasterFields.Count > 0)
                                {
                                    if (_GSTPref.bShipMasterValidateGSTIN)
                                    {
                                        if (_lstMasterFields.Where(x => x.sColumn == "GSTIN").Count() <= 0)
                                            return Json(new { Message = "FieldCheck:GSTIN field not exists in Shipping Tag master" });
                                    }

                                    if (_lstMasterFields.Where(x => x.sColumn == "StateName" && x.iMasterDataType == 12).Count() <= 0)
                                        return Json(new { Message = "FieldCheck:State Name field not exists in Shipping Tag master" });
                                }
                            }
                            else
                            {
                                iShippingMaster = 1;
                            }
                        }
                        else if (_GSTPref.iShippingDetails == 2)
                        {
                            // Mode 2 keeps the sentinel -11 and reads shipping from the voucher
                            // header. For base type 1 the header must have a StateName field of
                            // data type 12; other base types are not checked.
                            if (iOriginalVType == 1)
                            {
                                if (_lstEInvFields.Where(x => x.sColumn == "StateName" && x.iDataType == 12).Count() <= 0)
                                    return Json(new { Message = "FieldCheck:State Name field not exists in Voucher Header fields" });
                            }
                        }

                        // E-invoice field definitions for the base type and export flag. Each
                        // entry carries a group code in iBDSIPRE, a column, a display name and a
                        // mandatory flag, and the same entries go to the view as
                        // ViewBag.lstEinvoiceFields. A null list stops with Error, while an empty
                        // list still yields a table of group headers only.
                        lstEInvoiceFields = new List<EInvoiceMapping>();
                        lstEInvoiceFields = _BLEInvoice.GetEInvoiceFields(iOriginalVType, ref strError, bIsExportType);

                        if (lstEInvoiceFields == null)
                            return Json(new { Message = "Error" });

                        // Without GST parameter bindings no table is written and
                        // ViewBag.RateFieldIds stays unset. The remaining ViewBag values and the
                        // view are still returned.
                        if (_lstFields != null)
                        {
                            // Bindings for the tax rates, taxable value, round-off, other charges,
                            // discount and cess parameters. In the default grid each matching Item
                            // row offers only the column bound here, selected and locked.
                            List<GSTFieldsMapping> _lstRateIDs = _lstFields.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt" || x.sParameterName == "txval" || x.sParameterName == "roundoff" || x.sParameterName == "OtherCharges" || x.sParameterName == "Discount" || x.sParameterName == "CesNonAdVal" || x.sParameterName == "StateCesNonAdvlAmt" || x.sParameterName == "StateCes").ToList();
                            // Header fields are the grid fields at position 0. They are the
                            // choices for Dispatch From, Ship To and Buyer Voucher rows, and the
                            // set against which a bound dispatch or ship-to column is tested.
                            List<GSTFieldsMapping> _VoucherHeaderFields = _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList();
                            // Bindings of the six dispatch-from and ship-to parameters. A bound
                            // column that is also a header field locks the matching City, PIN or
                            // State row to that column.
                            List<GSTFieldsMapping> DspchAndShipTofields = _lstFields.Where(x => x.sParameterName == "ShipToState" || x.sParameterName == "ShipToCity" || x.sParameterName == "ShipToPIN" || x.sParameterName == "DispatchFromState" || x.sParameterName == "DispatchFromCity" || x.sParameterName == "DispatchFromPIN").ToList();

                            // Saved per-section rows for this voucher type. Any saved row sends
                            // every group through the saved-mapping branch, while none, or a null
                            // result, sends every group through the default branch that proposes
                            // mappings.
                            List<EInvoiceMapping> lstSections = _BLEInvoice.GetEInvoiceSectionDetails(iCompId, iVoucherType, null, ref strError);
                            if (lstSections == null || lstSections.Count <= 0)
                            {
                                lstSections = new List<EInvoiceMapping>();
                            }

                            // Master type id of the core Country master. The Country row of the
                            // Export group only offers fields tied to this id or to master 1.
                            int iCountryMasterTypeId = objBLGen.GetMasterTypeId(iCompId, "Country", "Core", ref strError);

                            // The table has four columns: a serial number, the e-invoice field,
                            // the voucher field (ddFocusFields) and the additional master field
                            // (ddAdditionalFields).
                            strRow += "<table class='table tableFixHead table-hover table-bordered pursal-tax-table' id='EInvTable'>";
                            strRow += "<thead><tr><th></th><th>e-Invoice Fields</th><th>Focus Fields</th><th>Additional Master Fields</th></tr></thead><tbody>";

                            // ictr numbers every dropdown across all groups and never restarts, so
                            // ids such as ddFocusFields12 stay unique on the page. A header row
                            // reuses the current value: with five Buyer fields the header is
                            // einvhdr0, their rows use 0 to 4, and the next header is einvhdr5.
                            int ictr = 0;
                            // Ids of Item dropdowns locked to tax or amount columns. The list is
                            // sent to the view as ViewBag.RateFieldIds and may hold the same id
                            // more than once.
                            List<string> _lstIDs = new List<string>();

                            // Groups in display order. Id only labels an entry, while val is the
                            // group code compared with iBDSIPRE and written as each row's id. Item
                            // details, for instance, has Id 2 but val 4, so it gathers the fields
                            // with iBDSIPRE 4 and its rows read id='4'. NA has val 0 and writes
                            // nothing.
                            List<EInvDetailsType> lstEInvoiceDetailsType = new List<EInvDetailsType>();

                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 0, Name = "NA", val = 0 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 1, Name = "Buyer details", val = 1 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 8, Name = "Buyer Shipping details", val = 8 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 2, Name = "Item details", val = 4 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 3, Name = "Payment details", val = 5 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 4, Name = "Ship To details", val = 3 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 5, Name = "Dispatch From details", val = 2 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 6, Name = "Export details", val = 7 });
                            lstEInvoiceDetailsType.Add(new EInvDetailsType { Id = 7, Name = "Reference details", val = 6 });

                            // Each group writes one header row and then one row per e-invoice
                            // field whose iBDSIPRE equals the group's val.
                            foreach (EInvDetailsType iEInvoiceDetailsType in lstEInvoiceDetailsType)
                            {
                                // The header text starts as the group name and may be replaced
                                // below. Only the text changes; the group code used for filtering
                                // and row ids stays the same.
                                string sEinvoiceType = iEInvoiceDetailsType.Name;

                                // Base type 2 and the CN-Purchase and DN-Purchase sections show
                                // the first group as Seller details.
                                if (sEinvoiceType == "Buyer details")
                                {
                                    if (iOriginalVType == 2 || strVoucherSection == "CN-Purchase" || strVoucherSection == "DN-Purchase")
                                        sEinvoiceType = "Seller details";
                                }
                                else if (sEinvoiceType == "Buyer Shipping details")
                                {
                                    // Without shipping, the Buyer Shipping group is skipped with
                                    // no header at all. With the header as shipping source
                                    // (sentinel -11), the group is titled Buyer Voucher details.
                                    if (!bShippingDetails)
                                        continue;
                                    if (iShippingMaster == -11)
                                        sEinvoiceType = "Buyer Voucher details";
                                }

                                // Groups with code 0 write nothing. Both header variants produce
                                // the same centred cell spanning the four columns, with the
                                // current ictr in its id.
                                if (iEInvoiceDetailsType.val > 0)
                                {
                                    if (sEinvoiceType == "Buyer Shipping details" || sEinvoiceType == "Buyer Voucher details")
                                    {
                                        strRow += "<tr><td id=einvhdr" + ictr + " colspan='4' align='center' style='color:black;background-color: rgb(222, 245, 253) !important;'>" + sEinvoiceType + "</td></tr>";
                                    }
                                    else
                                    {
                                        strRow += "<tr><td id=einvhdr" + ictr + " colspan='4' align='center' style='color:black;background-color: rgb(222, 245, 253) !important;'>" + sEinvoiceType + "</td></tr>";
                                    }

                                    // This check runs once per written group. When sub-ledger on
                                    // GST is enabled, GetMasterName for master 50 sets the label
                                    // of the value-50 option, and bGSTINisMandatory stays true for
                                    // the rest of the request.
                                    if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                                    {
                                        bGSTINisMandatory = true;
                                        DradeVel.IXVEBEX.ClsTriggersW _TR = new DradeVel.IXVEBEX.ClsTriggersW();
                                        strSectionName = _TR.GetMasterName(iCompId, 50, ref strError);
                                    }

                                    // Saved-mapping branch: each field either shows its saved
                                    // choice or, without a saved row, a reduced set of defaults.
                                    // lstSections is the same for every group, so all groups take
                                    // the same branch.
                                    if (lstSections.Count > 0)
                                    {
                                        List<EInvoiceMapping> lstEinvoice = new List<EInvoiceMapping>();
                                        List<EInvoiceMapping> lstvouchersection = new List<EInvoiceMapping>();

                                        // Fields of this group, in the order GetEInvoiceFields
                                        // returned them. Every row's first dropdown lists all of
                                        // them.
                                        lstEinvoice = lstEInvoiceFields.Where(x => x.iBDSIPRE == iEInvoiceDetailsType.val).ToList();

                                        // Saved rows of this group; they are matched to fields by
                                        // sEInvoiceColumn.
                                        lstvouchersection = lstSections.Where(x => x.iBDSIPRE == iEInvoiceDetailsType.val).ToList();
                                        // Visible serial number, restarting at 1 in each group
                                        // while ictr keeps running.
                                        int iEinvfieldctr = 1;
                                        foreach (EInvoiceMapping EinvField in lstEinvoice)
                                        {
                                            // Opens the row with the group code as its id. In
                                            // Buyer Shipping without bShiptoMaster, the GSTIN,
                                            // Trade Name and Legal Name rows are hidden and the
                                            // rest are numbered three lower, so if those three
                                            // come first the fourth field shows 1. With
                                            // bShiptoMaster, GSTIN and Trade Name are marked
                                            // mandatory on the shared field object, which also
                                            // affects grequired below and
                                            // ViewBag.lstEinvoiceFields.
                                            if (bShippingDetails)
                                            {
                                                if (iEInvoiceDetailsType.val == 8)
                                                {
                                                    if (bShiptoMaster)
                                                    {
                                                        if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "Trade Name")
                                                        {
                                                            EinvField.bMandatory = true;
                                                        }

                                                        strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                        strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "Trade Name" || EinvField.sEInvoiceName == "Legal Name")
                                                        {
                                                            strRow += "<tr id='" + iEInvoiceDetailsType.val + "' style='display: none;'>";
                                                            strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                            strRow += "<td align='center'>" + (iEinvfieldctr - 3) + "</td>";
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                    strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                                }

                                            }
                                            else
                                            {
                                                strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                            }
                                            // First column: a disabled list of all the group's
                                            // fields with this row's field selected, so the row's
                                            // e-invoice field is visible but cannot be changed.
                                            // This branch adds a blank first option; the default
                                            // branch does not.
                                            strRow += "<td style='width:32%'><select id=ddEinvoiceFields" + ictr + " class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                            strRow += "<option value=''></option>";
                                            foreach (EInvoiceMapping _EM in lstEinvoice)
                                            {
                                                if (EinvField.sEInvoiceColumn == _EM.sEInvoiceColumn)
                                                {
                                                    strRow += "<option value='" + _EM.sEInvoiceColumn + "' selected=\"selected\">" + _EM.sEInvoiceName + "</option>";
                                                }
                                                else
                                                {
                                                    strRow += "<option value='" + _EM.sEInvoiceColumn + "'>" + _EM.sEInvoiceName + "</option>";
                                                }
                                            }
                                            strRow += "</select></td>";

                                            // Set when the voucher-field dropdown ends up with the
                                            // saved choice selected; only then does the third
                                            // column list additional master fields. No step sets
                                            // it in Dispatch From or Ship To rows, whose third
                                            // column therefore holds only the blank option.
                                            bool bIsMappedfieldExists = false;
                                            // A saved row exists for this field. _EM is the first
                                            // saved row with the same e-invoice column; it carries
                                            // the stored voucher column in sColumn, its display
                                            // name in sFocusFieldName and the stored master column
                                            // in sMasterColumn.
                                            if (lstvouchersection.Where(x => x.sEInvoiceColumn == EinvField.sEInvoiceColumn).Count() > 0)
                                            {
                                                EInvoiceMapping _EM = lstvouchersection.Where(x => x.sEInvoiceColumn == EinvField.sEInvoiceColumn).ToList()[0];

                                                // Buyer rows: GSTIN and State are disabled only when
                                                // mandatory, and other rows stay editable. The
                                                // grequired class marks every mandatory dropdown for
                                                // the page.
                                                if (iEInvoiceDetailsType.val == 1)
                                                {
                                                    if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State")
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' >";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 8)
                                                {
                                                    // Buyer Shipping rows: with the header as source
                                                    // only State is locked, and with a master both GSTIN
                                                    // and State are locked. Here bMandatory never
                                                    // decides locking; it only adds grequired.
                                                    if (iShippingMaster == -11)
                                                    {
                                                        if (EinvField.sEInvoiceName == "State")
                                                        {
                                                            if (EinvField.bMandatory)
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (EinvField.bMandatory)
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State")
                                                        {
                                                            if (EinvField.bMandatory)
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (EinvField.bMandatory)
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                        }

                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 4)
                                                {

                                                    // Item rows. Credit and debit notes mark the four
                                                    // GST rate rows as required and leave every row
                                                    // editable. Other vouchers lock the mandatory rate,
                                                    // cess, discount and other-charge rows and the
                                                    // mandatory HSN Code, Quantity and Unit rows; the
                                                    // remaining mandatory rows stay editable.
                                                    if (bIsCreditDebitNote)
                                                    {
                                                        if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate")
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate" || EinvField.sEInvoiceName == "Discount" || EinvField.sEInvoiceName == "Other Charges" || EinvField.sEInvoiceName == "Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Rate")
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                            else if (EinvField.sEInvoiceName == "HSN Code" || EinvField.sEInvoiceName == "Quantity" || EinvField.sEInvoiceName == "Unit")
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 2)
                                                {
                                                    // Dispatch From rows: City, PIN or State is locked
                                                    // when its dispatch parameter is bound to a column
                                                    // that is also a header field. For example, with
                                                    // DispatchFromPIN bound to a header column, the
                                                    // Dispatch from PIN dropdown is disabled, and any
                                                    // other Dispatch From row is never locked.
                                                    bool bDisabled = false;

                                                    if (EinvField.sEInvoiceName == "Dispatch from City")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                            {
                                                                bDisabled = true;
                                                            }
                                                        }

                                                    }
                                                    else if (EinvField.sEInvoiceName == "Dispatch from PIN")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                            {
                                                                bDisabled = true;
                                                            }
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Dispatch from State")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                            {
                                                                bDisabled = true;
                                                            }
                                                        }
                                                    }
                                                    // Locking and the required mark are independent, so
                                                    // a locked mandatory row still carries grequired.
                                                    if (bDisabled)
                                                    {

                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 3)
                                                {
                                                    // Ship To rows follow the Dispatch From rule, using
                                                    // the ShipToCity, ShipToPIN and ShipToState
                                                    // bindings.
                                                    bool bDisabled = false;

                                                    if (EinvField.sEInvoiceName == "Ship to City")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                            {
                                                                bDisabled = true;
                                                            }
                                                        }

                                                    }
                                                    else if (EinvField.sEInvoiceName == "Ship to PIN")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                            {
                                                                bDisabled = true;
                                                            }
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Ship to State")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                            {
                                                                bDisabled = true;
                                                            }
                                                        }
                                                    }
                                                    // As for Dispatch From, bDisabled only adds
                                                    // disabled, and bMandatory only adds grequired.
                                                    if (bDisabled)
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    // Payment, Export and Reference rows are never
                                                    // locked here; bMandatory only adds grequired.
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }

                                                // Buyer rows offer just the saved column under its
                                                // stored name, already selected, and the row counts
                                                // as mapped.
                                                if (iEInvoiceDetailsType.val == 1)
                                                {
                                                    bIsMappedfieldExists = true;
                                                    strRow += "<option value='" + _EM.sColumn + "' selected=\"selected\">" + _EM.sFocusFieldName + "</option>";
                                                }
                                                else if (iEInvoiceDetailsType.val == 8)
                                                {
                                                    // Header-sourced shipping: base types 2 and 4 offer
                                                    // only the saved column. Other types list every
                                                    // header field and then value 1, labelled Customer
                                                    // for types 1 and 3 or Account otherwise, and select
                                                    // whichever matches the saved column; the row counts
                                                    // as mapped only when one of them matches.
                                                    if (iShippingMaster == -11)
                                                    {
                                                        if (iOriginalVType == 2 || iOriginalVType == 4)
                                                        {
                                                            bIsMappedfieldExists = true;
                                                            strRow += "<option value='" + _EM.sColumn + "' selected=\"selected\">" + _EM.sFocusFieldName + "</option>";
                                                        }
                                                        else
                                                        {

                                                            string sMasterName = string.Empty;

                                                            if (iOriginalVType == 1 || iOriginalVType == 3)
                                                            {
                                                                sMasterName = "Customer";
                                                            }
                                                            else
                                                            {
                                                                sMasterName = "Account";
                                                            }

                                                            foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                            {
                                                                if (_EM.sColumn == _FM.sColumn)
                                                                {
                                                                    bIsMappedfieldExists = true;
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                                else
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }

                                                            if (_EM.sColumn == "1")
                                                            {
                                                                bIsMappedfieldExists = true;
                                                                strRow += "<option value='1' selected=\"selected\">" + sMasterName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='1'>" + sMasterName + "</option>";
                                                            }
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Master-sourced shipping offers only the saved
                                                        // column, selected, and the row counts as mapped.
                                                        bIsMappedfieldExists = true;
                                                        strRow += "<option value='" + _EM.sColumn + "' selected=\"selected\">" + _EM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 2)
                                                {
                                                    // Dispatch From options come from the header fields.
                                                    // For City, PIN and State, the field bound to the
                                                    // matching parameter is written selected and
                                                    // disabled and ends the list, so header fields after
                                                    // it are not offered. With header fields A, B and C
                                                    // and DispatchFromPIN bound to B, the list holds A
                                                    // only if it is saved or of data type 0, then B
                                                    // locked.
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                    {
                                                        if (EinvField.sEInvoiceName == "Dispatch from City")
                                                        {
                                                            string sMappedColumn = string.Empty;
                                                            if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").Count() > 0)
                                                            {
                                                                sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                            {
                                                                if (sMappedColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                    break;
                                                                }
                                                            }

                                                            // If the loop did not stop, City rows list the
                                                            // header field anyway, selected when it is the saved
                                                            // column.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Dispatch from PIN")
                                                        {
                                                            string sMappedColumn = string.Empty;
                                                            if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").Count() > 0)
                                                            {
                                                                sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                            {
                                                                if (sMappedColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                    break;
                                                                }
                                                            }
                                                            // PIN rows list the saved field plus header fields
                                                            // of data type 0 only; other fields are left out.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                if (_FM.iDataType == 0)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Dispatch from State")
                                                        {
                                                            string sMappedColumn = string.Empty;
                                                            if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").Count() > 0)
                                                            {
                                                                sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                            {
                                                                if (sMappedColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                    break;
                                                                }
                                                            }

                                                            // State rows list the saved field plus header fields
                                                            // of data type 12 or with an empty column.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                if (_FM.iDataType == 12 || _FM.sColumn == "")
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Other Dispatch From rows list every header field,
                                                            // selecting the saved one.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }


                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 3)
                                                {
                                                    // Ship To options repeat the Dispatch From rules
                                                    // with the ShipToCity, ShipToPIN and ShipToState
                                                    // bindings: a bound header field is written locked
                                                    // and ends the list.
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                    {
                                                        if (EinvField.sEInvoiceName == "Ship to City")
                                                        {
                                                            string sMappedColumn = string.Empty;
                                                            if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").Count() > 0)
                                                            {
                                                                sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                            {
                                                                if (sMappedColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                    break;
                                                                }
                                                            }
                                                            // City rows list every remaining header field,
                                                            // selecting the saved one.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Ship to PIN")
                                                        {
                                                            string sMappedColumn = string.Empty;
                                                            if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").Count() > 0)
                                                            {
                                                                sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                            {
                                                                if (sMappedColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                    break;
                                                                }
                                                            }
                                                            // PIN rows keep the saved field and header fields of
                                                            // data type 0.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                if (_FM.iDataType == 0)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Ship to State")
                                                        {
                                                            string sMappedColumn = string.Empty;
                                                            if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").Count() > 0)
                                                            {
                                                                sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                            {
                                                                if (sMappedColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                    break;
                                                                }
                                                            }

                                                            // State rows keep the saved field, header fields of
                                                            // data type 12 and fields with an empty column.
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                if (_FM.iDataType == 12 || _FM.sColumn == "")
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (_EM.sColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Item, Payment, Export and Reference rows list
                                                    // every grid field. A field is the saved choice when
                                                    // its column equals the saved one; for columns
                                                    // containing mInput its iHBSFM must match as well,
                                                    // so entries that share an mInput column but differ
                                                    // in iHBSFM are told apart.
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                    {
                                                        if (_EM.sColumn == _FM.sColumn)
                                                        {
                                                            if (_EM.sColumn.Contains("mInput"))
                                                            {
                                                                if (_EM.iHBSFM == _FM.iHBSFM)
                                                                {
                                                                    bIsMappedfieldExists = true;
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";

                                                                    // Tax and amount rows add this dropdown's id to
                                                                    // _lstIDs. The id is added once for each grid field
                                                                    // carrying the saved column, whether or not iHBSFM
                                                                    // matched.
                                                                    if (iEInvoiceDetailsType.val == 4)
                                                                    {
                                                                        if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate" || EinvField.sEInvoiceName == "Taxable Amount" || EinvField.sEInvoiceName == "Rounded off amount" || EinvField.sEInvoiceName == "Discount" || EinvField.sEInvoiceName == "Other Charges" || EinvField.sEInvoiceName == "Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Rate")
                                                                            _lstIDs.Add("ddFocusFields" + ictr);
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    if (iEInvoiceDetailsType.val == 4)
                                                                    {
                                                                        if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate" || EinvField.sEInvoiceName == "Taxable Amount" || EinvField.sEInvoiceName == "Rounded off amount" || EinvField.sEInvoiceName == "Discount" || EinvField.sEInvoiceName == "Other Charges" || EinvField.sEInvoiceName == "Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Rate")
                                                                            _lstIDs.Add("ddFocusFields" + ictr);
                                                                    }

                                                                    // An mInput column with a different iHBSFM is still
                                                                    // offered, just not selected.
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";

                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Columns without mInput need only the column to
                                                                // match.
                                                                bIsMappedfieldExists = true;
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";

                                                                if (iEInvoiceDetailsType.val == 4)
                                                                {
                                                                    if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate" || EinvField.sEInvoiceName == "Taxable Amount" || EinvField.sEInvoiceName == "Rounded off amount" || EinvField.sEInvoiceName == "Discount" || EinvField.sEInvoiceName == "Other Charges" || EinvField.sEInvoiceName == "Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Rate")
                                                                        _lstIDs.Add("ddFocusFields" + ictr);

                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // Other entries in Item rows: Taxable Amount,
                                                            // Rounded off amount, Discount, Other Charges, Cess
                                                            // Non-Advol, State Cess Non-Advol and State Cess
                                                            // Rate offer only fields with iHBSFM 0, 3 or 4. The
                                                            // four GST rate rows and all other item rows take
                                                            // every field.
                                                            if (iEInvoiceDetailsType.val == 4)
                                                            {
                                                                if (EinvField.sEInvoiceName == "Taxable Amount" || EinvField.sEInvoiceName == "Rounded off amount" || EinvField.sEInvoiceName == "Discount" || EinvField.sEInvoiceName == "Other Charges" || EinvField.sEInvoiceName == "Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Rate")
                                                                {
                                                                    if (_FM.iHBSFM == 0 || _FM.iHBSFM == 3 || _FM.iHBSFM == 4)
                                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                                else
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                            else if (iEInvoiceDetailsType.val == 7)
                                                            {
                                                                // Country offers only fields with iHBSFM 0, fields
                                                                // with iHBSFM 5 whose column is the Country master
                                                                // type id or 1, and fields with iHBSFM 1 and data
                                                                // type 12 linked to the Country master. Column 1 is
                                                                // labelled Customer for base types 1 and 3 and
                                                                // Account otherwise. With a Country master type id
                                                                // of 40, for example, an entry with iHBSFM 5 and
                                                                // column 40 is offered.
                                                                if (EinvField.sEInvoiceName == "Country")
                                                                {
                                                                    if (_FM.iHBSFM == 0 || (_FM.iHBSFM == 5 && (_FM.sColumn == Convert.ToString(iCountryMasterTypeId) || _FM.sColumn == "1")) || (_FM.iHBSFM == 1 && _FM.iDataType == 12 && _FM.iMasterLink == iCountryMasterTypeId))
                                                                    {
                                                                        string sMsterName = _FM.sFocusFieldName;
                                                                        if (_FM.sColumn == "1")
                                                                        {
                                                                            if (iOriginalVType == 1 || iOriginalVType == 3)
                                                                            {
                                                                                sMsterName = "Customer";
                                                                            }
                                                                            else
                                                                            {
                                                                                sMsterName = "Account";
                                                                            }
                                                                        }
                                                                        strRow += "<option value='" + _FM.sColumn + "'>" + sMsterName + "</option>";
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Payment and Reference rows list every grid field,
                                                                // with only the saved one selected.
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                    }
                                                }
                                                strRow += "</select></td>";

                                                // Additional fields for the saved choice: column -3
                                                // reads the preference master fields. Any other
                                                // column that parses as an integer is taken as a
                                                // master id and that master's fields are loaded,
                                                // while a non-numeric column leaves the list empty.
                                                int iMasterfieldID = 0;
                                                List<GSTFieldsMapping> _lstAdditionalFields = new List<GSTFieldsMapping>();
                                                if (_EM.sColumn == "-3")
                                                {
                                                    _lstAdditionalFields = _BLEInvoice.GetPreferenceMasterFields();
                                                }
                                                else if (int.TryParse(_EM.sColumn, out iMasterfieldID))
                                                {
                                                    _lstAdditionalFields = GetMaster_Fields(iCompId, _EM.sColumn);
                                                }

                                                // The third column is disabled for Buyer GSTIN and
                                                // State, for Buyer Shipping State, for Buyer
                                                // Shipping GSTIN when bShiptoMaster is set, and for
                                                // Item HSN Code except on credit and debit notes.
                                                if (iEInvoiceDetailsType.val == 1 || iEInvoiceDetailsType.val == 8)
                                                {
                                                    if (iEInvoiceDetailsType.val == 1 && (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State"))
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                    }
                                                    else if (iEInvoiceDetailsType.val == 8 && ((bShiptoMaster && EinvField.sEInvoiceName == "GSTIN") || EinvField.sEInvoiceName == "State"))
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens'>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 4 && EinvField.sEInvoiceName == "HSN Code" && !bIsCreditDebitNote)
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                }
                                                else
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens'>";
                                                }

                                                strRow += "<option value=''></option>";
                                                // Options are listed only when the voucher-field
                                                // dropdown shows the saved choice.
                                                if (bIsMappedfieldExists)
                                                {
                                                    if (_lstAdditionalFields != null)
                                                    {
                                                        foreach (GSTFieldsMapping _FM in _lstAdditionalFields)
                                                        {
                                                            // The saved row is looked up again for each option,
                                                            // as the first one with the same column and master
                                                            // column as _EM. The option whose column equals its
                                                            // sMasterColumn is selected.
                                                            EInvoiceMapping _MappedField = lstvouchersection.Where(x => x.sColumn == _EM.sColumn && x.sMasterColumn == _EM.sMasterColumn).ToList()[0];
                                                            if (_MappedField != null)
                                                            {
                                                                if (_MappedField.sMasterColumn == _FM.sColumn)
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                                else
                                                                {
                                                                    strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                    }
                                                }
                                                strRow += "</select></td>";


                                            }
                                            else
                                            {
                                                // No saved row exists for this field, so the
                                                // dropdown is never locked, and bMandatory only adds
                                                // grequired.
                                                if (EinvField.bMandatory)
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                }
                                                else
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                }

                                                // Buyer rows get one selected option with value 1,
                                                // labelled Customer for base type 1 or Vendor for
                                                // base type 2; other base types get no option here.
                                                if (iEInvoiceDetailsType.val == 1)
                                                {
                                                    if (iOriginalVType == 1)
                                                    {
                                                        strRow += "<option value='1' selected=\"selected\">Customer</option>";
                                                    }
                                                    else if (iOriginalVType == 2)
                                                    {
                                                        strRow += "<option value='1' selected=\"selected\">Vendor</option>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 2)
                                                {
                                                    // Dispatch From and Ship To list all header fields
                                                    // with nothing selected.
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                    {
                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 3)
                                                {
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                    {
                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 4)
                                                {
                                                    // Item rows preselect grid fields by name pairs,
                                                    // such as Quantity to Quantity, Unit to Unit and
                                                    // Unit Price to Rate. Product Name, Product
                                                    // Description and HSN Code each preselect the field
                                                    // named Product.
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                    {
                                                        if (EinvField.sEInvoiceName == "Product Name" && _FM.sFocusFieldName == "Product" ||
                                                            EinvField.sEInvoiceName == "Product Description" && _FM.sFocusFieldName == "Product" ||
                                                            EinvField.sEInvoiceName == "HSN Code" && _FM.sFocusFieldName == "Product" ||
                                                            EinvField.sEInvoiceName == "Quantity" && _FM.sFocusFieldName == "Quantity" ||
                                                            EinvField.sEInvoiceName == "Unit" && _FM.sFocusFieldName == "Unit" ||
                                                            EinvField.sEInvoiceName == "Unit Price" && _FM.sFocusFieldName == "Rate" ||
                                                            EinvField.sEInvoiceName == "Discount" && _FM.sFocusFieldName == "Mode Of Payment")
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                        else if (EinvField.sEInvoiceName == "CGST Rate" && _FM.sFocusFieldName == "CGST" ||
                                                                EinvField.sEInvoiceName == "SGST Rate" && _FM.sFocusFieldName == "SGST" ||
                                                                EinvField.sEInvoiceName == "IGST Rate" && _FM.sFocusFieldName == "IGST" ||
                                                                EinvField.sEInvoiceName == "Cess Rate" && _FM.sFocusFieldName == "Cess" ||
                                                                EinvField.sEInvoiceName == "Taxable Amount" && _FM.sFocusFieldName == "Taxable Value")
                                                        {
                                                            // The CGST, SGST, IGST, Cess and Taxable Value
                                                            // fields are written selected and disabled, and this
                                                            // dropdown's id is recorded for the page.
                                                            strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                            _lstIDs.Add("ddFocusFields" + ictr);
                                                        }
                                                        else
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 5 || iEInvoiceDetailsType.val == 6)
                                                {
                                                    // Payment and Reference rows list every grid field
                                                    // unselected.
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                    {
                                                        strRow += "<option value='" + _FM.sColumn + "' >" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 7)
                                                {
                                                    // Country uses the same filter and Customer or
                                                    // Account label as in the saved case above; other
                                                    // Export rows list every grid field.
                                                    if (EinvField.sEInvoiceName == "Country")
                                                    {
                                                        List<GSTFieldsMapping> _lstGSTMfields = _lstEInvFields.Where(x => x.iHBSFM == 0 || (x.iHBSFM == 5 && (x.sColumn == Convert.ToString(iCountryMasterTypeId) || x.sColumn == "1")) || (x.iHBSFM == 1 && x.iDataType == 12 && x.iMasterLink == iCountryMasterTypeId)).ToList();
                                                        foreach (GSTFieldsMapping _FM in _lstGSTMfields)
                                                        {
                                                            string sMsterName = _FM.sFocusFieldName;
                                                            if (_FM.sColumn == "1")
                                                            {
                                                                if (iOriginalVType == 1 || iOriginalVType == 3)
                                                                {
                                                                    sMsterName = "Customer";
                                                                }
                                                                else
                                                                {
                                                                    sMsterName = "Account";
                                                                }
                                                            }
                                                            strRow += "<option value='" + _FM.sColumn + "' >" + sMsterName + "</option>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "' >" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                }
                                                strRow += "</select></td>";

                                                // Third-column locking follows the same rules as for
                                                // rows with a saved choice.
                                                if (iEInvoiceDetailsType.val == 1 || iEInvoiceDetailsType.val == 8)
                                                {
                                                    if (iEInvoiceDetailsType.val == 1 && (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State"))
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                    }
                                                    else if (iEInvoiceDetailsType.val == 8 && ((bShiptoMaster && EinvField.sEInvoiceName == "GSTIN") || EinvField.sEInvoiceName == "State"))
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens'>";
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 4 && EinvField.sEInvoiceName == "HSN Code" && !bIsCreditDebitNote)
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                }
                                                else
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens'>";
                                                }
                                                strRow += "<option value=''></option>";

                                                // Buyer additional fields come from master 1,
                                                // preselecting the one whose name equals the
                                                // e-invoice field name exactly; without such a field
                                                // nothing is selected. Each option carries the
                                                // master field id and master data type in its mfldid
                                                // and mdtid attributes.
                                                if (iEInvoiceDetailsType.val == 1)
                                                {
                                                    string sPreferenceLinkedLable = string.Empty;

                                                    _lstMasterFields = GetMaster_Fields(iCompId, "1");
                                                    if (_lstMasterFields.Count > 0)
                                                    {
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).ToList()[0].sFocusFieldName;
                                                        }
                                                    }

                                                    foreach (GSTFieldsMapping _FM in _lstMasterFields)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(sPreferenceLinkedLable) && sPreferenceLinkedLable == _FM.sFocusFieldName)
                                                        {
                                                            strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                }
                                                else if (iEInvoiceDetailsType.val == 4)
                                                {
                                                    // Product Name, Product Description and HSN Code
                                                    // look up the first grid field named Product or
                                                    // Item. If its column parses to a positive master
                                                    // id, that master's fields are offered with Name,
                                                    // Code or HSN/SAC preselected respectively; other
                                                    // item rows keep only the blank option.
                                                    if (EinvField.sEInvoiceName == "Product Name" || EinvField.sEInvoiceName == "Product Description" || EinvField.sEInvoiceName == "HSN Code")
                                                    {
                                                        if (_lstEInvFields.Where(x => x.sFocusFieldName == "Product" || x.sFocusFieldName == "Item").Count() > 0)
                                                        {
                                                            string sItemLink = _lstEInvFields.Where(x => x.sFocusFieldName == "Product" || x.sFocusFieldName == "Item").ToList()[0].sColumn;
                                                            // TryParse leaves 0 when the column is not a number,
                                                            // so a non-numeric column loads no master fields.
                                                            int iMasterfieldID = 0;
                                                            int.TryParse(sItemLink, out iMasterfieldID);
                                                            if (iMasterfieldID > 0)
                                                            {
                                                                _lstMasterFields = GetMaster_Fields(iCompId, sItemLink);
                                                                foreach (GSTFieldsMapping _FM in _lstMasterFields)
                                                                {
                                                                    if (EinvField.sEInvoiceName == "Product Name" && _FM.sFocusFieldName == "Name" ||
                                                                   EinvField.sEInvoiceName == "Product Description" && _FM.sFocusFieldName == "Code" ||
                                                                   EinvField.sEInvoiceName == "HSN Code" && _FM.sFocusFieldName == "HSN/SAC")
                                                                    {
                                                                        strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                                    }
                                                                    else
                                                                    {
                                                                        strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The row is closed. Both counters advance once per
                                            // e-invoice field, hidden rows included, which is why
                                            // visible shipping rows can be numbered three lower.
                                            strRow += "</tr>";
                                            ictr = ictr + 1;
                                            iEinvfieldctr = iEinvfieldctr + 1;
                                        }
                                    }
                                    else
                                    {
                                        // Default branch, used when there are no saved rows: the
                                        // same row layout, with every choice proposed from field
                                        // names, preferences and GST parameter bindings.
                                        List<EInvoiceMapping> lstEinvoice = new List<EInvoiceMapping>();

                                        lstEinvoice = lstEInvoiceFields.Where(x => x.iBDSIPRE == iEInvoiceDetailsType.val).ToList();
                                        int iEinvfieldctr = 1;
                                        foreach (EInvoiceMapping EinvField in lstEinvoice)
                                        {
                                            // Row opening and serial follow the saved branch:
                                            // hidden GSTIN, Trade Name and Legal Name shipping
                                            // rows without bShiptoMaster, and GSTIN and Trade Name
                                            // made mandatory with it.
                                            if (bShippingDetails)
                                            {
                                                if (iEInvoiceDetailsType.val == 8)
                                                {
                                                    if (bShiptoMaster)
                                                    {
                                                        if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "Trade Name")
                                                        {
                                                            EinvField.bMandatory = true;
                                                        }

                                                        strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                        strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "Trade Name" || EinvField.sEInvoiceName == "Legal Name")
                                                        {
                                                            strRow += "<tr id='" + iEInvoiceDetailsType.val + "' style='display: none;'>";
                                                            strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                            strRow += "<td align='center'>" + (iEinvfieldctr - 3) + "</td>";
                                                        }

                                                    }
                                                }
                                                else
                                                {
                                                    strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                    strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                                }

                                            }
                                            else
                                            {
                                                strRow += "<tr id='" + iEInvoiceDetailsType.val + "'>";
                                                strRow += "<td align='center'>" + iEinvfieldctr + "</td>";
                                            }
                                            // First column: disabled, with this row's field
                                            // selected and no blank option.
                                            strRow += "<td style='width:32%'><select id='ddEinvoiceFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                            foreach (EInvoiceMapping _EM in lstEinvoice)
                                            {
                                                if (EinvField.sEInvoiceColumn == _EM.sEInvoiceColumn)
                                                {
                                                    strRow += "<option value='" + _EM.sEInvoiceColumn + "' selected=\"selected\">" + _EM.sEInvoiceName + "</option>";
                                                }
                                                else
                                                {
                                                    strRow += "<option value='" + _EM.sEInvoiceColumn + "'>" + _EM.sEInvoiceName + "</option>";
                                                }
                                            }
                                            strRow += "</select></td>";
                                            // Buyer rows lock GSTIN and State only when mandatory,
                                            // as in the saved branch.
                                            if (iEInvoiceDetailsType.val == 1)
                                            {
                                                if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State")
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' >";
                                                    }
                                                }
                                                else
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 8)
                                            {
                                                // Buyer Shipping locks State with the header as
                                                // source, and GSTIN and State with a master.
                                                if (iShippingMaster == -11)
                                                {
                                                    if (EinvField.sEInvoiceName == "State")
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State")
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "' disabled='disabled'>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (EinvField.bMandatory)
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 4)
                                            {

                                                // Item locking and required marks match the saved
                                                // branch: rate rows required on credit and debit
                                                // notes, mandatory tax, charge, HSN Code, Quantity
                                                // and Unit rows locked otherwise.
                                                if (bIsCreditDebitNote)
                                                {
                                                    if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate")
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }
                                                else
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        if (EinvField.sEInvoiceName == "CGST Rate" || EinvField.sEInvoiceName == "SGST Rate" || EinvField.sEInvoiceName == "IGST Rate" || EinvField.sEInvoiceName == "Cess Rate" || EinvField.sEInvoiceName == "Discount" || EinvField.sEInvoiceName == "Other Charges" || EinvField.sEInvoiceName == "Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Non-Advol" || EinvField.sEInvoiceName == "State Cess Rate")
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else if (EinvField.sEInvoiceName == "HSN Code" || EinvField.sEInvoiceName == "Quantity" || EinvField.sEInvoiceName == "Unit")
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                        else
                                                        {
                                                            strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }


                                            }
                                            else if (iEInvoiceDetailsType.val == 2)
                                            {
                                                // A Dispatch From City, PIN or State row is locked
                                                // when its parameter is bound to a header field.
                                                bool bDisabled = false;

                                                if (EinvField.sEInvoiceName == "Dispatch from City")
                                                {
                                                    string sMappedColumn = string.Empty;
                                                    if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").Count() > 0)
                                                    {
                                                        sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                    {
                                                        if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                        {
                                                            bDisabled = true;
                                                        }
                                                    }
                                                }
                                                else if (EinvField.sEInvoiceName == "Dispatch from PIN")
                                                {
                                                    string sMappedColumn = string.Empty;
                                                    if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").Count() > 0)
                                                    {
                                                        sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                    {
                                                        if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                        {
                                                            bDisabled = true;
                                                        }
                                                    }
                                                }
                                                else if (EinvField.sEInvoiceName == "Dispatch from State")
                                                {
                                                    string sMappedColumn = string.Empty;
                                                    if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").Count() > 0)
                                                    {
                                                        sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                    {
                                                        if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                        {
                                                            bDisabled = true;
                                                        }
                                                    }
                                                }
                                                if (bDisabled)
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }
                                                else
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 3)
                                            {
                                                // A Ship To City, PIN or State row is locked when
                                                // its parameter is bound to a header field.
                                                bool bDisabled = false;

                                                if (EinvField.sEInvoiceName == "Ship to City")
                                                {
                                                    string sMappedColumn = string.Empty;
                                                    if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").Count() > 0)
                                                    {
                                                        sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                    {
                                                        if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                        {
                                                            bDisabled = true;
                                                        }
                                                    }

                                                }
                                                else if (EinvField.sEInvoiceName == "Ship to PIN")
                                                {
                                                    string sMappedColumn = string.Empty;
                                                    if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").Count() > 0)
                                                    {
                                                        sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                    {
                                                        if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                        {
                                                            bDisabled = true;
                                                        }
                                                    }
                                                }
                                                else if (EinvField.sEInvoiceName == "Ship to State")
                                                {
                                                    string sMappedColumn = string.Empty;
                                                    if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").Count() > 0)
                                                    {
                                                        sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                    {
                                                        if (_VoucherHeaderFields.Where(x => x.sColumn == sMappedColumn).Count() > 0)
                                                        {
                                                            bDisabled = true;
                                                        }
                                                    }
                                                }
                                                if (bDisabled)
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' disabled='disabled' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }
                                                else
                                                {
                                                    if (EinvField.bMandatory)
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Payment, Export and Reference rows are only marked
                                                // required when mandatory.
                                                if (EinvField.bMandatory)
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown grequired allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                }
                                                else
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddFocusFields" + ictr + "' class ='form-control sfocusfields gdropdown allvalues forsmscreens' name='" + iEInvoiceDetailsType + "'>";
                                                }
                                            }

                                            // Buyer default: with sub-ledger on GST the only
                                            // option is value 50 labelled with the sub-ledger
                                            // master name. Otherwise it is value 1, labelled
                                            // Vendor for base types 2 and 4, Customer for 1 and 3,
                                            // and Account for any other, including 0.
                                            if (iEInvoiceDetailsType.val == 1)
                                            {
                                                if (bGSTINisMandatory)
                                                {
                                                    strRow += "<option value='" + 50 + "' selected=\"selected\">" + strSectionName + "</option>";
                                                }
                                                else
                                                {
                                                    if (iOriginalVType == 2 || iOriginalVType == 4)
                                                    {
                                                        strRow += "<option value='1' selected=\"selected\">Vendor</option>";
                                                    }
                                                    else
                                                    {
                                                        string sMasterName = string.Empty;

                                                        if (iOriginalVType == 1 || iOriginalVType == 3)
                                                        {
                                                            sMasterName = "Customer";
                                                        }
                                                        else
                                                        {
                                                            sMasterName = "Account";
                                                        }

                                                        strRow += "<option value='1' selected=\"selected\">" + sMasterName + "</option>";
                                                    }
                                                }


                                            }
                                            else if (iEInvoiceDetailsType.val == 8)
                                            {
                                                // The Buyer Shipping group is only reached when
                                                // bShippingDetails is set. sMasterName gives the
                                                // value-1 option its Customer or Account label.
                                                if (bShippingDetails)
                                                {
                                                    string sMasterName = string.Empty;


                                                    if (iOriginalVType == 1 || iOriginalVType == 3)
                                                    {
                                                        sMasterName = "Customer";
                                                    }
                                                    else
                                                    {
                                                        sMasterName = "Account";
                                                    }

                                                    // Header-sourced shipping preselects the header
                                                    // field whose name equals the e-invoice name,
                                                    // ignoring case. An e-invoice field Pincode, for
                                                    // example, selects a header field named PINCODE.
                                                    if (iShippingMaster == -11)
                                                    {
                                                        string sPreferenceLinkedLable = string.Empty;

                                                        if (_lstEInvFields.Where(x => x.iFieldPosition == 0 && EinvField.sEInvoiceName.ToLower().Equals(x.sFocusFieldName.ToLower())).Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstEInvFields.Where(x => x.iFieldPosition == 0 && EinvField.sEInvoiceName.ToLower().Equals(x.sFocusFieldName.ToLower())).ToList()[0].sFocusFieldName;
                                                        }

                                                        // State is matched to a header field named "state
                                                        // name" instead, whatever its case.
                                                        if (EinvField.sEInvoiceName == "State")
                                                        {
                                                            sPreferenceLinkedLable = "state name";
                                                        }


                                                        foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(sPreferenceLinkedLable) && sPreferenceLinkedLable.ToLower().Equals(_FM.sFocusFieldName.ToLower()))
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }

                                                        // After the header fields comes one more option:
                                                        // value 50, selected in every row, when sub-ledger
                                                        // on GST is enabled; otherwise value 1 with the
                                                        // master label, selected for GSTIN, Trade Name and
                                                        // Legal Name. A single-choice list shows the last
                                                        // option marked selected, so this option wins over a
                                                        // header match.
                                                        if (bGSTINisMandatory)
                                                        {
                                                            strRow += "<option value='" + 50 + "' selected=\"selected\">" + strSectionName + "</option>";
                                                        }
                                                        else
                                                        {
                                                            if ((EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "Trade Name" || EinvField.sEInvoiceName == "Legal Name"))
                                                            {
                                                                strRow += "<option value='1' selected=\"selected\">" + sMasterName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option value='1'>" + sMasterName + "</option>";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With a shipping master, the grid fields whose
                                                        // column equals that master id are offered, all
                                                        // marked selected. For example, with iShippingMaster
                                                        // 7, only grid fields with column "7" appear, and
                                                        // none leaves the list empty.
                                                        if (_lstEInvFields.Where(x => x.sColumn == iShippingMaster.ToString()).Count() > 0)
                                                        {
                                                            List<GSTFieldsMapping> _FMLsts = _lstEInvFields.Where(x => x.sColumn == iShippingMaster.ToString()).ToList();
                                                            foreach (GSTFieldsMapping _FM in _FMLsts)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            else if (iEInvoiceDetailsType.val == 2)
                                            {
                                                // Dispatch From defaults list header fields with
                                                // nothing preselected, except that a field bound to
                                                // the City, PIN or State parameter is written
                                                // selected and disabled and ends the list.
                                                foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                {
                                                    if (EinvField.sEInvoiceName == "Dispatch from City")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromCity").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (sMappedColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                break;
                                                            }
                                                        }
                                                        // City rows list every header field up to the bound
                                                        // one.
                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Dispatch from PIN")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromPIN").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (sMappedColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                break;
                                                            }
                                                        }
                                                        // PIN rows list only header fields of data type 0.
                                                        if (_FM.iDataType == 0)
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Dispatch from State")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "DispatchFromState").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (sMappedColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                break;
                                                            }
                                                        }
                                                        // State rows list header fields of data type 12 or
                                                        // with an empty column.
                                                        if (_FM.iDataType == 12 || _FM.sColumn == "")
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 3)
                                            {
                                                // Ship To defaults use the same rules with the
                                                // ShipToCity, ShipToPIN and ShipToState bindings.
                                                foreach (GSTFieldsMapping _FM in _lstEInvFields.Where(x => x.iFieldPosition == 0).ToList())
                                                {
                                                    if (EinvField.sEInvoiceName == "Ship to City")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToCity").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (sMappedColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                break;
                                                            }
                                                        }

                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Ship to PIN")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToPIN").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (sMappedColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                break;
                                                            }
                                                        }
                                                        // PIN rows keep only header fields of data type 0.
                                                        if (_FM.iDataType == 0)
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Ship to State")
                                                    {
                                                        string sMappedColumn = string.Empty;
                                                        if (DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").Count() > 0)
                                                        {
                                                            sMappedColumn = DspchAndShipTofields.Where(x => x.sParameterName == "ShipToState").ToList()[0].sColumn;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sMappedColumn))
                                                        {
                                                            if (sMappedColumn == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                break;
                                                            }
                                                        }
                                                        // State rows keep header fields of data type 12 or
                                                        // with an empty column.
                                                        if (_FM.iDataType == 12 || _FM.sColumn == "")
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 4)
                                            {
                                                // Item defaults walk every grid field and choose by
                                                // the row's e-invoice name.
                                                foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                {
                                                    // Credit and debit notes preselect the field named
                                                    // Item for Product Name. The four rate rows select
                                                    // and lock the field of the same GST name and record
                                                    // the dropdown id; every other field is listed
                                                    // unselected, and no loop stops early.
                                                    if (bIsCreditDebitNote)
                                                    {
                                                        if (EinvField.sEInvoiceName == "Product Name" && _FM.sFocusFieldName == "Item")
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                        else if (EinvField.sEInvoiceName == "CGST Rate" && _FM.sFocusFieldName == "CGST" ||
                                                            EinvField.sEInvoiceName == "SGST Rate" && _FM.sFocusFieldName == "SGST" ||
                                                            EinvField.sEInvoiceName == "IGST Rate" && _FM.sFocusFieldName == "IGST" ||
                                                            EinvField.sEInvoiceName == "Cess Rate" && _FM.sFocusFieldName == "Cess")
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                            _lstIDs.Add("ddFocusFields" + ictr);
                                                        }
                                                        else
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Other vouchers preselect by name pairs, Product
                                                        // for the three product rows and Quantity, Unit and
                                                        // Rate for their rows, while listing every other
                                                        // field unselected.
                                                        if (EinvField.sEInvoiceName == "Product Name" && _FM.sFocusFieldName == "Product" ||
                                                        EinvField.sEInvoiceName == "Product Description" && _FM.sFocusFieldName == "Product" ||
                                                        EinvField.sEInvoiceName == "HSN Code" && _FM.sFocusFieldName == "Product" ||
                                                        EinvField.sEInvoiceName == "Quantity" && _FM.sFocusFieldName == "Quantity" ||
                                                        EinvField.sEInvoiceName == "Unit" && _FM.sFocusFieldName == "Unit" ||
                                                        EinvField.sEInvoiceName == "Unit Price" && _FM.sFocusFieldName == "Rate")
                                                        {
                                                            strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                        else if (EinvField.sEInvoiceName == "CGST Rate")
                                                        {

                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "crt").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "crt").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "SGST Rate")
                                                        {
                                                            // SGST Rate works the same way with srt, IGST Rate
                                                            // with irt, Cess Rate with csrt and Taxable Amount
                                                            // with txval.
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "srt").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "srt").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "IGST Rate")
                                                        {
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "irt").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "irt").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Cess Rate")
                                                        {
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "csrt").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "csrt").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Taxable Amount")
                                                        {
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "txval").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "txval").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Rounded off amount")
                                                        {
                                                            // Round-off binds through roundoff. When the
                                                            // binding's iHBSFM is 4 the column gets an f prefix,
                                                            // and the field must match in both column and
                                                            // iHBSFM. A binding with column 12 and iHBSFM 4 thus
                                                            // selects the grid field with column f12 and iHBSFM
                                                            // 4.
                                                            string lstGSTFM = string.Empty;
                                                            int iHBSFM = 0;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "roundoff").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "roundoff").ToList()[0].sColumn;
                                                                iHBSFM = _lstRateIDs.Where(x => x.sParameterName == "roundoff").ToList()[0].iHBSFM;
                                                                if (iHBSFM == 4)
                                                                {
                                                                    lstGSTFM = "f" + lstGSTFM;
                                                                }
                                                            }
                                                            if (lstGSTFM == _FM.sColumn && iHBSFM == _FM.iHBSFM)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Discount")
                                                        {
                                                            // Discount follows the round-off rule with the
                                                            // Discount binding, including the f prefix for
                                                            // iHBSFM 4.
                                                            string lstGSTFM = string.Empty;
                                                            int iHBSFM = 0;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "Discount").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "Discount").ToList()[0].sColumn;
                                                                iHBSFM = _lstRateIDs.Where(x => x.sParameterName == "Discount").ToList()[0].iHBSFM;
                                                                if (iHBSFM == 4)
                                                                {
                                                                    lstGSTFM = "f" + lstGSTFM;
                                                                }
                                                            }
                                                            if (lstGSTFM == _FM.sColumn && iHBSFM == _FM.iHBSFM)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "Other Charges")
                                                        {
                                                            // Other Charges follows the same rule with the
                                                            // OtherCharges binding.
                                                            string lstGSTFM = string.Empty;
                                                            int iHBSFM = 0;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "OtherCharges").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "OtherCharges").ToList()[0].sColumn;
                                                                iHBSFM = _lstRateIDs.Where(x => x.sParameterName == "OtherCharges").ToList()[0].iHBSFM;
                                                                if (iHBSFM == 4)
                                                                {
                                                                    lstGSTFM = "f" + lstGSTFM;
                                                                }
                                                            }
                                                            if (lstGSTFM == _FM.sColumn && iHBSFM == _FM.iHBSFM)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }

                                                        else if (EinvField.sEInvoiceName == "Cess Non-Advol")
                                                        {
                                                            // Cess Non-Advol, State Cess Non-Advol and State
                                                            // Cess Rate match on the column alone, using
                                                            // CesNonAdVal, StateCesNonAdvlAmt and StateCes.
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "CesNonAdVal").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "CesNonAdVal").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "State Cess Non-Advol")
                                                        {
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "StateCesNonAdvlAmt").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "StateCesNonAdvlAmt").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }
                                                        else if (EinvField.sEInvoiceName == "State Cess Rate")
                                                        {
                                                            string lstGSTFM = string.Empty;
                                                            if (_lstRateIDs.Where(x => x.sParameterName == "StateCes").Count() > 0)
                                                            {
                                                                lstGSTFM = _lstRateIDs.Where(x => x.sParameterName == "StateCes").ToList()[0].sColumn;
                                                            }
                                                            if (lstGSTFM == _FM.sColumn)
                                                            {
                                                                strRow += "<option value='" + _FM.sColumn + "' selected=\"selected\" disabled='disabled'>" + _FM.sFocusFieldName + "</option>";
                                                                _lstIDs.Add("ddFocusFields" + ictr);
                                                                break;
                                                            }
                                                        }

                                                        else
                                                        {
                                                            // Item rows without a special rule list every grid
                                                            // field unselected.
                                                            strRow += "<option value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                        }
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 5 || iEInvoiceDetailsType.val == 6)
                                            {
                                                // Payment and Reference rows list every grid field
                                                // unselected.
                                                foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                {
                                                    strRow += "<option value='" + _FM.sColumn + "' >" + _FM.sFocusFieldName + "</option>";
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 7)
                                            {
                                                // Country offers only fields linked to the Country
                                                // master or master 1, labelling column 1 Customer
                                                // for base types 1 and 3 and Account otherwise.
                                                if (EinvField.sEInvoiceName == "Country")
                                                {
                                                    List<GSTFieldsMapping> _lstGSTMfields = _lstEInvFields.Where(x => x.iHBSFM == 0 || (x.iHBSFM == 5 && (x.sColumn == Convert.ToString(iCountryMasterTypeId) || x.sColumn == "1")) || (x.iHBSFM == 1 && x.iDataType == 12 && x.iMasterLink == iCountryMasterTypeId)).ToList();
                                                    foreach (GSTFieldsMapping _FM in _lstGSTMfields)
                                                    {
                                                        string sMsterName = _FM.sFocusFieldName;
                                                        if (_FM.sColumn == "1")
                                                        {
                                                            if (iOriginalVType == 1 || iOriginalVType == 3)
                                                            {
                                                                sMsterName = "Customer";
                                                            }
                                                            else
                                                            {
                                                                sMsterName = "Account";
                                                            }
                                                        }
                                                        strRow += "<option value='" + _FM.sColumn + "' >" + sMsterName + "</option>";
                                                    }
                                                }
                                                else
                                                {
                                                    foreach (GSTFieldsMapping _FM in _lstEInvFields)
                                                    {
                                                        strRow += "<option value='" + _FM.sColumn + "' >" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                            }
                                            strRow += "</select></td>";

                                            // Third-column locking: Buyer GSTIN and State, Buyer
                                            // Shipping State, Buyer Shipping GSTIN with
                                            // bShiptoMaster, and Item HSN Code except on credit
                                            // and debit notes.
                                            if (iEInvoiceDetailsType.val == 1 || iEInvoiceDetailsType.val == 8)
                                            {
                                                if (iEInvoiceDetailsType.val == 1 && (EinvField.sEInvoiceName == "GSTIN" || EinvField.sEInvoiceName == "State"))
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                }
                                                else if (iEInvoiceDetailsType.val == 8 && ((bShiptoMaster && EinvField.sEInvoiceName == "GSTIN") || EinvField.sEInvoiceName == "State"))
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                                }
                                                else
                                                {
                                                    strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens'>";
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 4 && EinvField.sEInvoiceName == "HSN Code" && !bIsCreditDebitNote)
                                            {
                                                strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens' disabled='disabled'>";
                                            }
                                            else
                                            {
                                                strRow += "<td style='width:34%'><select id='ddAdditionalFields" + ictr + "' class ='form-control gdropdown allvalues forsmscreens'>";
                                            }
                                            strRow += "<option value=''></option>";

                                            // Buyer additional defaults reload master 1 for every
                                            // row and match names after trimming and lower-casing.
                                            // Trade Name and Legal Name take the field called
                                            // name, Pincode takes pin, State takes state name,
                                            // Phone Number takes phone or tel no, and EMail ID
                                            // takes e mail. For example, a master field " Tel No "
                                            // is preselected for Phone Number.
                                            if (iEInvoiceDetailsType.val == 1)
                                            {
                                                string sPreferenceLinkedLable = string.Empty;

                                                _lstMasterFields = GetMaster_Fields(iCompId, "1");
                                                if (_lstMasterFields.Count > 0)
                                                {
                                                    if (EinvField.sEInvoiceName == "Trade Name" || EinvField.sEInvoiceName == "Legal Name")
                                                    {
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").ToList()[0].sFocusFieldName;
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Pincode")
                                                    {
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "pin").Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "pin").ToList()[0].sFocusFieldName;
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "State")
                                                    {
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "state name").Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "state name").ToList()[0].sFocusFieldName;
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "Phone Number")
                                                    {
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "phone" || x.sFocusFieldName.Trim().ToLower() == "tel no").Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "phone" || x.sFocusFieldName.Trim().ToLower() == "tel no").ToList()[0].sFocusFieldName;
                                                        }
                                                    }
                                                    else if (EinvField.sEInvoiceName == "EMail ID")
                                                    {
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "e mail").Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "e mail").ToList()[0].sFocusFieldName;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Other Buyer fields need an exact, case-sensitive
                                                        // name match.
                                                        if (_lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).Count() > 0)
                                                        {
                                                            sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).ToList()[0].sFocusFieldName;
                                                        }
                                                    }
                                                }

                                                foreach (GSTFieldsMapping _FM in _lstMasterFields)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sPreferenceLinkedLable) && sPreferenceLinkedLable == _FM.sFocusFieldName)
                                                    {
                                                        strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                    else
                                                    {
                                                        strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 8)
                                            {
                                                // Shipping additional defaults depend on the source:
                                                // master 1 for the header sentinel, otherwise the
                                                // shipping master.
                                                if (bShippingDetails)
                                                {
                                                    if (iShippingMaster == -11)
                                                    {
                                                        string sPreferenceLinkedLable = string.Empty;

                                                        _lstMasterFields = GetMaster_Fields(iCompId, "1");
                                                        if (_lstMasterFields.Count > 0)
                                                        {
                                                            // For GSTIN, the name field is preselected without
                                                            // bShiptoMaster and the field named GSTIN with it;
                                                            // Trade Name and Legal Name take name, and other
                                                            // rows preselect nothing.
                                                            if (EinvField.sEInvoiceName == "GSTIN")
                                                            {
                                                                if (!bShiptoMaster)
                                                                {
                                                                    if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").Count() > 0)
                                                                    {
                                                                        sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").ToList()[0].sFocusFieldName;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (_lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).Count() > 0)
                                                                    {
                                                                        sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).ToList()[0].sFocusFieldName;
                                                                    }

                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "Trade Name" || EinvField.sEInvoiceName == "Legal Name")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                        }

                                                        foreach (GSTFieldsMapping _FM in _lstMasterFields)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(sPreferenceLinkedLable) && sPreferenceLinkedLable == _FM.sFocusFieldName)
                                                            {
                                                                strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With a shipping master, names are matched after
                                                        // trimming and lower-casing: Address takes shipping
                                                        // address1, Address1 takes shipping address2,
                                                        // Pincode pin, State state name, Phone Number phone
                                                        // or tel no, and EMail ID e mail. Any other field
                                                        // needs an exact name match.
                                                        string sPreferenceLinkedLable = string.Empty;

                                                        _lstMasterFields = GetMaster_Fields(iCompId, iShippingMaster.ToString());
                                                        if (_lstMasterFields.Count > 0)
                                                        {
                                                            if (EinvField.sEInvoiceName == "GSTIN")
                                                            {
                                                                if (!bShiptoMaster)
                                                                {
                                                                    if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").Count() > 0)
                                                                    {
                                                                        sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").ToList()[0].sFocusFieldName;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (_lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).Count() > 0)
                                                                    {
                                                                        sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).ToList()[0].sFocusFieldName;
                                                                    }

                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "Trade Name" || EinvField.sEInvoiceName == "Legal Name")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "name").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "Address")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "shipping address1").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "shipping address1").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "Address1")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "shipping address2").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "shipping address2").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "Pincode")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "pin").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "pin").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "State")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "state name").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "state name").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "Phone Number")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "phone" || x.sFocusFieldName.Trim().ToLower() == "tel no").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "phone" || x.sFocusFieldName.Trim().ToLower() == "tel no").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else if (EinvField.sEInvoiceName == "EMail ID")
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "e mail").Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName.Trim().ToLower() == "e mail").ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (_lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).Count() > 0)
                                                                {
                                                                    sPreferenceLinkedLable = _lstMasterFields.Where(x => x.sFocusFieldName == EinvField.sEInvoiceName).ToList()[0].sFocusFieldName;
                                                                }
                                                            }
                                                        }

                                                        foreach (GSTFieldsMapping _FM in _lstMasterFields)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(sPreferenceLinkedLable) && sPreferenceLinkedLable == _FM.sFocusFieldName)
                                                            {
                                                                strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                            else
                                                            {
                                                                strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (iEInvoiceDetailsType.val == 4)
                                            {
                                                // Item additional defaults use the same Product or
                                                // Item master lookup as the saved branch,
                                                // preselecting Name, Code or HSN/SAC.
                                                if (EinvField.sEInvoiceName == "Product Name" || EinvField.sEInvoiceName == "Product Description" || EinvField.sEInvoiceName == "HSN Code")
                                                {
                                                    if (_lstEInvFields.Where(x => x.sFocusFieldName == "Product" || x.sFocusFieldName == "Item").Count() > 0)
                                                    {
                                                        string sItemLink = _lstEInvFields.Where(x => x.sFocusFieldName == "Product" || x.sFocusFieldName == "Item").ToList()[0].sColumn;
                                                        // A non-numeric or zero column leaves iMasterfieldID
                                                        // at 0, and then no options are added.
                                                        int iMasterfieldID = 0;
                                                        int.TryParse(sItemLink, out iMasterfieldID);
                                                        if (iMasterfieldID > 0)
                                                        {
                                                            _lstMasterFields = GetMaster_Fields(iCompId, sItemLink);
                                                            foreach (GSTFieldsMapping _FM in _lstMasterFields)
                                                            {
                                                                if (EinvField.sEInvoiceName == "Product Name" && _FM.sFocusFieldName == "Name" ||
                                                               EinvField.sEInvoiceName == "Product Description" && _FM.sFocusFieldName == "Code" ||
                                                               EinvField.sEInvoiceName == "HSN Code" && _FM.sFocusFieldName == "HSN/SAC")
                                                                {
                                                                    strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "' selected=\"selected\">" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                                else
                                                                {
                                                                    strRow += "<option mfldid=" + _FM.iFieldId + " mdtid=" + _FM.iMasterDataType + " value='" + _FM.sColumn + "'>" + _FM.sFocusFieldName + "</option>";
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Closing the row advances ictr for ids and the group
                                            // serial for display.
                                            strRow += "</select></td>";
                                            strRow += "</tr>";
                                            ictr = ictr + 1;
                                            iEinvfieldctr = iEinvfieldctr + 1;
                                        }
                                    }
                                }
                            }
                            // ViewBag.RateFieldIds is only set here, when the section details were
                            // not null.
                            strRow += "</tbody></table>";

                            ViewBag.RateFieldIds = _lstIDs;
                        }
                        // The view receives the table, a fixed flag and the lists used to build
                        // it.
                        ViewBag.Grid = strRow;
                        ViewBag.bCreateEinvoicelst = true;
                        // All grid fields, sorted by display name.
                        ViewBag.lstFocusFields = _lstEInvFields.OrderBy(x => x.sFocusFieldName).ToList();
                        // Holds whichever master field list was loaded last, which depends on the
                        // last group and field processed.
                        ViewBag.lstMFields = _lstMasterFields;
                        ViewBag.lstEinvoiceFields = lstEInvoiceFields;
                        ViewBag.GSTPref = _GSTPref;
                        ViewBag.EinvPref = _EInvoicePref;

                        // Every check has passed; the partial view renders the values placed in
                        // ViewBag.
                        return PartialView("_GSTFieldsEinv");
                    }
                }
                // Reached only when the GST preferences are null or their iCDId is zero or less.
                return Json(new { Message = "Session expired" });
            }
            catch (Exception ex)
            {
                // The exception message is written with the current time through FConvert.LogFile
                // and returned to the caller after the Exception: prefix.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] BindEInvoiceFieldMappings : " + ex.Message);
                return Json(new { Message = "Exception:" + ex.Message });
            }
        }
        #endregion
    }
}
