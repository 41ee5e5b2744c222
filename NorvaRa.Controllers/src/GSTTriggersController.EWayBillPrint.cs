/*
 * Builds a printable e-way bill page as HTML for the document whose header and body lines are
 * stored in session. PrintEwayBill reads the company preferences and loads the document row
 * through GetEWayBillExcelJSONData. It checks the PINs and the company state code, and can overlay
 * buyer, shipping and dispatch values taken from the matching e-invoice. The voucher
 * classification and the transaction type then decide which party fills the From box and which
 * fills the To box. The page is built by string concatenation from the single detail entry, and
 * every data value passes through EncodeEWayBillText.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using DradeVel.UI;
using DradeVel.IXVEBEX;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
 
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Focus.TranSettings.BL;
using ClosedXML.Excel;
using Focus.TranSettings.DataStructs;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Focus.Common.DataStructs;
 
using Image = System.Drawing.Image;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using System.Globalization;
using Focus.Masters.BL;
using QRCoder;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        #region "EWayBill"

        /// <summary>
        /// Builds the HTML body of a printable e-way bill for the document held in session. It
        /// returns an empty string when the voucher type cannot be resolved. On a PIN or state-code
        /// validation failure it returns the log file name instead of HTML, so callers cannot tell
        /// the outcomes apart by type alone.
        /// </summary>
        [HttpPost]
        public string PrintEwayBill(int iCompanyId, string Subtype, string Supplytype, string Etranstype, string DocType, string sTransactionType, string TransMode)
        {
            #region Variables

            // This list holds at most one entry. It is added only after the document row has
            // passed every check and the voucher classification is known. The print section reads
            // index 0 alone. An early return, an empty query result or a missing session header
            // therefore leaves the list empty, and the method returns an empty page.
            List<ClsEWayBillDetails> _LstClsEwaybillDetails = new List<ClsEWayBillDetails>();
            // The year id comes from the company id alone. The preferences read below are
            // therefore those of whichever year GetYearId returns for this company, not a year
            // chosen by the caller.
            int iYearId = BLGeneralW.GetYearId(iCompanyId);
            ClsTriggersW objTrigW = new ClsTriggersW();
            // A fresh header is used when the session holds none. It is never null, so the main
            // branch below still runs, and the query is made with the header's default voucher
            // type and document number.
            DradeVel.DataStructs.EWayBillHeader objEwayBillHeader = new DradeVel.DataStructs.EWayBillHeader();
            EwayBillW objEwayBill = new EwayBillW();
            // The body lines are used only for the goods totals near the end of the page. When the
            // session holds none, this list stays empty and every amount prints as 0.00.
            List<EWayBillBody> lstEwaybillbody = new List<EWayBillBody>();
            // sMessage is passed by reference to nearly every lookup in the method. Several steps
            // clear it just before a call so that only that call's text remains. The only place
            // its content is read is the log entry written when the voucher classification fails.
            string sMessage = string.Empty;
            // bVPOS starts false, so for most bills the e-invoice buyer or buyer-shipping PIN is
            // free to replace the row PIN in the address loop. It turns true only in the export
            // branch for transaction types 1 and 3.
            bool bVPOS = false;
            // This flag becomes true only when the fetched row's business type is EXP. Its one use
            // is to gate the export-port and shipping-PIN block inside the e-invoice section.
            bool bIsForeignCurr = false;
            // This flag is set only inside the export-port block. Once it is true, each branch of
            // the address loop ends by writing the shipping address, city and PIN over whatever it
            // wrote before.
            bool bPinUpdatedOnShipPin = false;

            // The session value is cast directly. Any object other than an EWayBillHeader under
            // this key raises InvalidCastException, not a blank page.
            if (Session["objEwaybillHeader"] != null)
            {
                objEwayBillHeader = (EWayBillHeader)Session["objEwaybillHeader"];
            }

            // The body list is cast the same way as the header. A missing key keeps the empty list
            // created above.
            if (Session["staticlstEwaybillbody"] != null)
            {
                lstEwaybillbody = (List<EWayBillBody>)Session["staticlstEwaybillbody"];
            }


            // Preferences are read once and drive several later choices. The shipping settings
            // pick the ship master and the address branch, bEWBValuesFromEINV turns the e-invoice
            // section on, and iTag selects the wording of the state-code error.
            DradeVel.DataStructs.GSTPreferences objPrefDetails = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sMessage);
            // iShipMaster stays 0 unless three things hold: shipping mode is 1, the separate ship
            // master index is positive and GSTIN validation on that master is on. For example,
            // mode 1 with master 3 and validation on passes 3 to the query. Mode 2 with the same
            // master passes 0.
            int iShipMaster = 0;
            if ((objPrefDetails.iShippingDetails == 1) && (objPrefDetails.iShipAddIsASeperateMaster > 0) && (objPrefDetails.bShipMasterValidateGSTIN))
            {
                iShipMaster = objPrefDetails.iShipAddIsASeperateMaster;
            }
            string sGeneratedBy = string.Empty;

            if (objEwayBillHeader != null)
            {

                // objEWBTransType gathers the transaction type with the ship-to and dispatch-from
                // details of the header. State ids are turned into place-of-supply TINs here.
                // Blank cities and PINs become empty strings, so the switch below never copies a
                // null into the printed address.
                EWBTransactionType objEWBTransType = new EWBTransactionType();
                if (objEWBTransType != null)
                {
                    objEWBTransType.iTransactionType = objEwayBillHeader.TransactionType;
                    objEWBTransType.sVoucherNo = objEwayBillHeader.DocumentNo;
                    // Convert.ToInt32 gives 0 for a null lookup result and throws on non-numeric
                    // text. A 0 here leaves the ship-to state name empty later, because only TINs
                    // above 0 are looked up.
                    objEWBTransType.iShipToState = Convert.ToInt32(objBLGen.GetPlaceOfSupplyTIN(objEwayBillHeader.iShipToState, ref sMessage));
                    objEWBTransType.sShipToCity = string.IsNullOrWhiteSpace(objEwayBillHeader.sShipToCity) ? "" : objEwayBillHeader.sShipToCity;
                    objEWBTransType.sShipToPin = string.IsNullOrWhiteSpace(objEwayBillHeader.sShipToPin) ? "" : objEwayBillHeader.sShipToPin;
                    objEWBTransType.iDispatchFromState = Convert.ToInt32(objBLGen.GetPlaceOfSupplyTIN(objEwayBillHeader.iDispatchFromState, ref sMessage));
                    objEWBTransType.sDispatchFromCity = string.IsNullOrWhiteSpace(objEwayBillHeader.sDispatchFromCity) ? "" : objEwayBillHeader.sDispatchFromCity;
                    objEWBTransType.sDispatchFromPin = string.IsNullOrWhiteSpace(objEwayBillHeader.sDispatchFromPin) ? "" : objEwayBillHeader.sDispatchFromPin;
                }

                // ExportType 4 rewrites the business type on the header before the query runs. The
                // document is therefore fetched with the EXP business type in that case.
                if (objEwayBillHeader.ExportType == 4)
                {
                    objEwayBillHeader.BusinessType = "EXP"; //SEZ-EXP- (SEZ on bond)
                }

                List<EWayBillExcelJSON> _ExcelUploadJson = new List<EWayBillExcelJSON>();
                // Most arguments are fixed. Only the company, voucher type, document number,
                // business type, preferences and ship master vary from call to call. Single values
                // such as the bill number and the company details are later read from row 0 only,
                // while the e-invoice steps update every row.
                DataTable dtEWB = objBLPreferences.GetEWayBillExcelJSONData(iCompanyId, false,
                    objEwayBillHeader.InvoiceType, objEwayBillHeader.DocumentNo, objEwayBillHeader.BusinessType,
                    objPrefDetails, 0, 0, "", "", ref sMessage, 0, false, true, iShipMaster, 0, false);

                // When the query returns no rows, nothing is validated or logged, the detail list
                // stays empty, and the caller gets an empty page.
                if (dtEWB.Rows.Count > 0)
                {
                    // ConvertToList maps the table into typed rows. The second count check covers
                    // a conversion that yields no items even though the table had rows.
                    _ExcelUploadJson = objBLGen.ConvertToList<EWayBillExcelJSON>(dtEWB);
                    if (_ExcelUploadJson.Count > 0)
                    {
                        // The log name carries the day, month and four-digit year with no
                        // separators, so each day writes to its own file. This is the name
                        // returned to the caller when a PIN or state-code check fails.
                        String lfilename = "EWaybillPrint_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                        // The header's PrefPIN replaces the row value before the checks below. The
                        // header therefore decides the From PIN that is validated and later
                        // printed for the company side.
                        _ExcelUploadJson[0].PrefPIN = objEwayBillHeader.PrefPIN;
                        // The export test reads sBType from the fetched row, so only rows the
                        // query marks as EXP take the header PIN, the foreign-currency flag and
                        // the state override.
                        if (_ExcelUploadJson[0].sBType == "EXP")
                        {
                            bIsForeignCurr = true;
                            // For exports the receiver PIN comes from the header. The e-invoice
                            // shipping PIN can later replace it on both the row and the header.
                            _ExcelUploadJson[0].CustPIN = objEwayBillHeader.PIN;

                            if (objEWBTransType.iTransactionType == 1 || objEWBTransType.iTransactionType == 3)
                            {
                                // Both the export/import state code and its name must be non-blank
                                // before either is used. The code must also parse as an int, or
                                // Convert.ToInt32 throws. For example, code "96" with a name sets
                                // CustStateCode to 96 and CustState to that name.
                                if (!string.IsNullOrWhiteSpace(objEwayBillHeader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEwayBillHeader.ExpImpState))
                                {
                                    _ExcelUploadJson[0].CustStateCode = Convert.ToInt32(objEwayBillHeader.ExpImpStateCode);
                                    _ExcelUploadJson[0].CustState = objEwayBillHeader.ExpImpState;
                                }
                                // bVPOS stops the e-invoice buyer PIN from replacing CustPIN
                                // further down. This keeps the PIN taken from the header for
                                // export bills of transaction type 1 or 3.
                                bVPOS = true;
                            }
                        }

                        // The length checks run only when both PINs are non-empty. A single
                        // missing PIN is not reported here. With a null PIN, .Length would throw.
                        if (_ExcelUploadJson[0].PrefPIN != "" && _ExcelUploadJson[0].CustPIN != "")
                        {
                            // Only the minimum length is checked. A 5-digit PIN such as "56001" is
                            // rejected. A longer or non-numeric string passes.
                            if (_ExcelUploadJson[0].PrefPIN.Length < 6)
                            {
                                // EWayBillLog writes the message and returns a file name. That
                                // name becomes the action's whole result, in place of any HTML.
                                lfilename = objEwayBill.EWayBillLog("Document Number:" + objEwayBillHeader.DocumentNo + "From Pin Code must be between 100000 to 999999", lfilename);
                                return lfilename;
                            }
                            // The To check runs only after the From check passes, so at most one
                            // PIN error is logged on each call.
                            if (_ExcelUploadJson[0].CustPIN.Length < 6)
                            {
                                lfilename = objEwayBill.EWayBillLog("Document Number:" + objEwayBillHeader.DocumentNo + "To Pin Code must be between 100000 to 999999", lfilename);
                                return lfilename;
                            }

                        }

                        // A missing company state code stops the print. The message names the
                        // multi-entity tag when iTag is -1 or higher, and Preferences otherwise.
                        if (_ExcelUploadJson[0].PrefStateCode <= 0)
                        {
                            if (objPrefDetails.iTag > -1)
                            {
                                lfilename = objEwayBill.EWayBillLog("Document Number:" + objEwayBillHeader.DocumentNo + " State code mandatory in Multi Entity Tag.", lfilename);
                                return lfilename;
                            }
                            else
                            {
                                lfilename = objEwayBill.EWayBillLog("Document Number:" + objEwayBillHeader.DocumentNo + " State code mandatory in Preferences.", lfilename);
                                return lfilename;
                            }
                        }

                        //To update from preference, if ewb excel json PrefGstin is empty - FMR-17-01
                        if (!String.IsNullOrEmpty(objEwayBillHeader.PrefGSTIN))
                        {
                            // Only an empty row GSTIN is filled from the header. A non-empty one
                            // is kept.
                            if (String.IsNullOrWhiteSpace(_ExcelUploadJson[0].PrefGSTIN))
                            { _ExcelUploadJson[0].PrefGSTIN = objEwayBillHeader.PrefGSTIN; }
                        }

                        #region E-WayBill from E-Invoice

                        // This list stays empty unless the whole e-invoice chain below succeeds.
                        // Its emptiness later decides whether the ship-to and dispatch-from state
                        // names come from e-invoice state codes or from the header.
                        List<EInvoiceEWayBillData> LstEInvoiceEWBData = new List<EInvoiceEWayBillData>();

                        if (objPrefDetails.bEWBValuesFromEINV)
                        {
                            // The voucher type and number identify the e-invoice whose buyer,
                            // shipping and dispatch values are fetched.
                            int iVoucherType = objEwayBillHeader.InvoiceType;
                            string sVoucherNo = objEwayBillHeader.DocumentNo;
                            BLEInvoice objBLEinvoice = new BLEInvoice();
                            // The mapping list is used only to test whether the voucher type
                            // appears in it. Nothing else in it is read here.
                            List<EInvoice> LstEInvoices = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref sMessage);

                            // Every condition in this chain must hold before any e-invoice value
                            // is used: the voucher type is mapped for e-invoice, it appears in the
                            // voucher list, it is not iVType 2, it is not a purchase credit or
                            // debit note, and it has mapping rows. If any one fails, the bill
                            // prints from the e-way bill data alone.
                            if (LstEInvoices.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                // The e-invoice voucher list supplies the iVType and section name
                                // that the exclusion test below relies on.
                                List<VoucherMapping> LstVouchers = objBLEinvoice.GetEInvoiceVouchers(iCompanyId, ref sMessage);

                                if (LstVouchers.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                                {
                                    // When several vouchers share the type, only the first match
                                    // is used.
                                    VoucherMapping _Voucher = LstVouchers.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                    // The section names are compared exactly. A name that differs
                                    // in case or spacing from "CN-Purchase" or "DN-Purchase" does
                                    // not exclude the voucher.
                                    if (_Voucher.iVType != 2 && _Voucher.sSectionName != "CN-Purchase" && _Voucher.sSectionName != "DN-Purchase")
                                    {
                                        // This condition text is passed unchanged to
                                        // GetEInvoiceSectionDetails as an extra filter on the
                                        // section rows. The values in it are taken as they stand.
                                        string sConditionNames = "AND (iBDSIPRE IN (1,2,3,8,7))";
                                        List<EInvoiceMapping> LstEInvoiceMapping = objBLEinvoice.GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sConditionNames, ref sMessage);
                                        if (LstEInvoiceMapping != null && LstEInvoiceMapping.Count > 0)
                                        {
                                            // The EInvoice object carries only the voucher type,
                                            // the number and the section mappings needed for the
                                            // lookup. Of the entries GetEWayBillValuesFromEInvoice
                                            // returns, only the first is ever read.
                                            EInvoice objEInvoice = new EInvoice();
                                            objEInvoice.iVoucherType = iVoucherType;
                                            objEInvoice.sVoucherNo = sVoucherNo;
                                            objEInvoice.EInvoiceMapping = LstEInvoiceMapping;

                                            LstEInvoiceEWBData = objBLEinvoice.GetEWayBillValuesFromEInvoice(iCompanyId, objEInvoice, ref sMessage);
                                            if (LstEInvoiceEWBData != null && LstEInvoiceEWBData.Count > 0)
                                            {
                                                if (bIsForeignCurr)
                                                {
                                                    int iRepType = 0;
                                                    sMessage = string.Empty;
                                                    // The export type here comes from the voucher
                                                    // through GetExportTypeValue. It is separate from
                                                    // the header's ExportType that the switch reads
                                                    // later.
                                                    string _ExportType = objBLGen.GetExportTypeValue(iVoucherType, sVoucherNo, ref sMessage);
                                                    // A non-numeric export type leaves iRepType at 0.
                                                    // That counts as a match for the 0-or-1 test below.
                                                    int.TryParse(_ExportType, out iRepType);
                                                    // Only a non-blank export port on the first
                                                    // e-invoice entry lets the shipping PIN and its
                                                    // state replace the customer's.
                                                    string sExpPort = LstEInvoiceEWBData[0].ExportPort;
                                                    // These are the same two transaction types that set
                                                    // bVPOS above. In that case the PIN from the header
                                                    // is kept unless this block replaces it with the
                                                    // shipping PIN.
                                                    if (objEwayBillHeader.TransactionType == 1 || objEwayBillHeader.TransactionType == 3)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(sExpPort))
                                                        {
                                                            if (iRepType == 0 || iRepType == 1)
                                                            {
                                                                // Setting this flag makes every branch of the loop
                                                                // below print the shipping address, city and PIN.
                                                                // The buyer address is not used.
                                                                bPinUpdatedOnShipPin = true;
                                                                // When the shipping PIN is blank, sPin stays empty
                                                                // and the row and header PINs are left alone.
                                                                // Parsing then gives 0, and the state lookup below
                                                                // still runs, for PIN 0.
                                                                string sPin = string.Empty;
                                                                if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingPin))
                                                                {
                                                                    // Spaces are removed so the PIN parses as an int.
                                                                    // For example, "560 001" becomes 560001.
                                                                    sPin = LstEInvoiceEWBData[0].ShippingPin.Replace(" ", "");
                                                                    // Every row and the header receive the new PIN. The
                                                                    // header copy is what the case 1, type 1 export
                                                                    // print uses as the receiver PIN.
                                                                    _ExcelUploadJson.ForEach(x => { x.CustPIN = sPin; });
                                                                    objEwayBillHeader.PIN = sPin;
                                                                }
                                                                int _Pin = 0;
                                                                int.TryParse(sPin, out _Pin);
                                                                string sPinState = string.Empty;
                                                                // The PIN 999999 skips the PIN-to-state lookup and
                                                                // forces state code 99. Any other PIN, including 0
                                                                // when parsing fails, goes through GetState_fromPin.
                                                                // When that lookup returns nothing, the customer
                                                                // state is left as it was.
                                                                if (_Pin != 999999)
                                                                {
                                                                    BLPreferences objBLPrefs = new BLPreferences();
                                                                    sPinState = objBLGen.GetState_fromPin(_Pin);
                                                                    if (!string.IsNullOrWhiteSpace(sPinState))
                                                                    {
                                                                        // The state name found from the PIN is turned into a
                                                                        // TIN with GetStateTINFromName, and then into a
                                                                        // stored name with GetStatename. Both values are
                                                                        // written to every row.
                                                                        int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                                        string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                                        _ExcelUploadJson.ForEach(x => { x.CustStateCode = iStateTempValue; x.CustState = sStateName; });
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // For 999999 the name is fetched for code 99. Rows
                                                                    // are updated only when that lookup returns a
                                                                    // non-blank name.
                                                                    sPinState = objBLGen.GetStatename(99);
                                                                    if (!string.IsNullOrWhiteSpace(sPinState))
                                                                    {
                                                                        _ExcelUploadJson.ForEach(x => { x.CustStateCode = 99; x.CustState = sPinState; });

                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // Overrides apply in a fixed order per row. First
                                                // come the buyer or buyer-shipping values. Then the
                                                // shipping address replaces them when
                                                // bPinUpdatedOnShipPin is set. Last, the transaction
                                                // type 2/4 and 3/4 blocks overwrite the receiver or
                                                // sender address. Reordering these steps changes
                                                // which address is printed.
                                                foreach (EWayBillExcelJSON item in _ExcelUploadJson)
                                                {

                                                    // This branch runs for shipping mode 2, or mode 1
                                                    // with a ship-address master index of 0 or more. All
                                                    // other settings fall through to the plain buyer
                                                    // address.
                                                    if (objPrefDetails.iShippingDetails == 2 ||
                                                        (objPrefDetails.iShippingDetails == 1 && objPrefDetails.iShipAddIsASeperateMaster > -1))
                                                    {
                                                        // bvalidateGSTInMaster is reset for each row. The
                                                        // buyer-shipping branch is therefore the default
                                                        // whenever the master table or the linked master id
                                                        // cannot be resolved.
                                                        bool bvalidateGSTInMaster = false;
                                                        int iBuyerShipping = 0;
                                                        // The master table name is looked up from the
                                                        // separate ship master index. A blank name skips the
                                                        // "NA" test entirely.
                                                        string sTempMasterType = objBLGen.GetMasterTableName(iCompanyId, objPrefDetails.iShipAddIsASeperateMaster, ref sMessage);
                                                        if (!string.IsNullOrWhiteSpace(sTempMasterType))
                                                        {
                                                            int iBillingMasterIndex = 0;
                                                            // The buyer-shipping master id must be a non-empty
                                                            // integer string. For example, "15" gives index 15,
                                                            // while "abc" or an empty value leaves it at 0, and
                                                            // the NA test is skipped.
                                                            if (!string.IsNullOrEmpty(LstEInvoiceEWBData[0].BuyerShippingMasterId) && int.TryParse(LstEInvoiceEWBData[0].BuyerShippingMasterId, out iBuyerShipping))
                                                            {
                                                                iBillingMasterIndex = iBuyerShipping;
                                                            }
                                                            // bvalidateGSTInMaster becomes true only when the
                                                            // linked shipping master resolves to the name "NA".
                                                            // In that case the buyer values are used, not the
                                                            // buyer-shipping values.
                                                            if (iBillingMasterIndex > 0)
                                                            {
                                                                // The comparison with "NA" is exact and
                                                                // case-sensitive. "na" or "N/A" keeps the
                                                                // buyer-shipping branch.
                                                                string sMasterName = objBLGen.GetMasterName(iCompanyId, sTempMasterType, iBillingMasterIndex, ref sMessage);
                                                                if (sMasterName == "NA")
                                                                {
                                                                    bvalidateGSTInMaster = true;
                                                                }
                                                            }
                                                        }



                                                        if (bvalidateGSTInMaster)
                                                        {
                                                            // "URP" customers keep that GSTIN and are never
                                                            // overwritten by e-invoice data.
                                                            if (item.CustGSTIN != "URP")
                                                            {
                                                                // A blank buyer GSTIN is written as an empty string.
                                                                // A non-URP customer can therefore print with no
                                                                // GSTIN at all.
                                                                item.CustGSTIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerGstin) ? "" : LstEInvoiceEWBData[0].BuyerGstin;
                                                            }
                                                            // The trade name replaces CustName only when it is
                                                            // non-blank. Address lines and city are overwritten
                                                            // even when the e-invoice value is blank, which
                                                            // clears the row's own values.
                                                            if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerTrdNm))
                                                            {
                                                                item.CustName = LstEInvoiceEWBData[0].BuyerTrdNm;
                                                            }
                                                            item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerAddr1) ? "" : LstEInvoiceEWBData[0].BuyerAddr1;
                                                            item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerAddr2) ? "" : LstEInvoiceEWBData[0].BuyerAddr2;
                                                            item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerLoc) ? "" : LstEInvoiceEWBData[0].BuyerLoc;
                                                            if (!bVPOS)
                                                            {
                                                                item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerPin) ? "" : LstEInvoiceEWBData[0].BuyerPin;
                                                            }

                                                            // This runs after the buyer values, so when the flag
                                                            // is set the shipping address, city and PIN win.
                                                            // Blank shipping values are written as empty
                                                            // strings, not skipped.
                                                            if (bPinUpdatedOnShipPin)
                                                            {
                                                                item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr1) ? "" : LstEInvoiceEWBData[0].ShippingAddr1;
                                                                item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr2) ? "" : LstEInvoiceEWBData[0].ShippingAddr2;
                                                                item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingLoc) ? "" : LstEInvoiceEWBData[0].ShippingLoc;
                                                                item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingPin) ? "" : LstEInvoiceEWBData[0].ShippingPin;

                                                            }

                                                        }
                                                        else
                                                        {
                                                            // In this branch the GSTIN source depends on the
                                                            // settings. Mode 2 takes the buyer GSTIN. Mode 1
                                                            // with master validation takes the buyer-shipping
                                                            // GSTIN when present. Mode 1 without validation
                                                            // keeps the row's own GSTIN.
                                                            if (item.CustGSTIN != "URP")
                                                            {
                                                                if (objPrefDetails.iShippingDetails == 2)
                                                                {
                                                                    item.CustGSTIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerGstin) ? "" : LstEInvoiceEWBData[0].BuyerGstin;
                                                                }
                                                                else if (objPrefDetails.bShipMasterValidateGSTIN)
                                                                {
                                                                    if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingGstin))
                                                                    {
                                                                        // Inside this guard the value is already known to be
                                                                        // non-blank, so the ternary always takes the GSTIN.
                                                                        item.CustGSTIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingGstin) ? "" : LstEInvoiceEWBData[0].BuyerShippingGstin;
                                                                    }
                                                                }
                                                            }

                                                            // With master GSTIN validation on, the name comes
                                                            // from the buyer-shipping entry. Otherwise it comes
                                                            // from the buyer. A blank value in either case keeps
                                                            // the row name.
                                                            if (objPrefDetails.bShipMasterValidateGSTIN)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingTrdNm))
                                                                {
                                                                    item.CustName = LstEInvoiceEWBData[0].BuyerShippingTrdNm;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerTrdNm))
                                                                {
                                                                    item.CustName = LstEInvoiceEWBData[0].BuyerTrdNm;
                                                                }
                                                            }

                                                            // The buyer-shipping address and city always replace
                                                            // the row values here, blanks included. The PIN is
                                                            // replaced only when bVPOS is false.
                                                            item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingAddr1) ? "" : LstEInvoiceEWBData[0].BuyerShippingAddr1;
                                                            item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingAddr2) ? "" : LstEInvoiceEWBData[0].BuyerShippingAddr2;
                                                            item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingLoc) ? "" : LstEInvoiceEWBData[0].BuyerShippingLoc;

                                                            if (!bVPOS)
                                                            {
                                                                item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerShippingPin) ? "" : LstEInvoiceEWBData[0].BuyerShippingPin;
                                                            }

                                                            if (bPinUpdatedOnShipPin)
                                                            {
                                                                item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr1) ? "" : LstEInvoiceEWBData[0].ShippingAddr1;
                                                                item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr2) ? "" : LstEInvoiceEWBData[0].ShippingAddr2;
                                                                item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingLoc) ? "" : LstEInvoiceEWBData[0].ShippingLoc;
                                                                item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingPin) ? "" : LstEInvoiceEWBData[0].ShippingPin;

                                                            }
                                                        }
                                                    }
                                                    else
                                                    {

                                                        // This fallback uses the plain buyer values, the
                                                        // same as the NA branch above. It applies when the
                                                        // shipping settings match neither mode 2 nor mode 1
                                                        // with a ship master index of 0 or more.
                                                        if (item.CustGSTIN != "URP")
                                                        {
                                                            item.CustGSTIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerGstin) ? "" : LstEInvoiceEWBData[0].BuyerGstin;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerTrdNm))
                                                        {
                                                            item.CustName = LstEInvoiceEWBData[0].BuyerTrdNm;
                                                        }
                                                        item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerAddr1) ? "" : LstEInvoiceEWBData[0].BuyerAddr1;
                                                        item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerAddr2) ? "" : LstEInvoiceEWBData[0].BuyerAddr2;
                                                        item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerLoc) ? "" : LstEInvoiceEWBData[0].BuyerLoc;
                                                        if (!bVPOS)
                                                        {
                                                            item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].BuyerPin) ? "" : LstEInvoiceEWBData[0].BuyerPin;
                                                        }

                                                        if (bPinUpdatedOnShipPin)
                                                        {
                                                            item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr1) ? "" : LstEInvoiceEWBData[0].ShippingAddr1;
                                                            item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr2) ? "" : LstEInvoiceEWBData[0].ShippingAddr2;
                                                            item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingLoc) ? "" : LstEInvoiceEWBData[0].ShippingLoc;
                                                            item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingPin) ? "" : LstEInvoiceEWBData[0].ShippingPin;
                                                        }

                                                    }
                                                    //For Transaction Type 2-Bill To - Ship To
                                                    if (objEwayBillHeader.TransactionType == 2 || objEwayBillHeader.TransactionType == 4)
                                                    {
                                                        // Address lines 1 and 2 are replaced only when the
                                                        // shipping value is non-blank. City and PIN are
                                                        // always replaced, even with an empty string.
                                                        if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr1))
                                                        {
                                                            item.CustAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr1) ? "" : LstEInvoiceEWBData[0].ShippingAddr1;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr2))
                                                        {
                                                            item.CustAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingAddr2) ? "" : LstEInvoiceEWBData[0].ShippingAddr2;
                                                        }
                                                        item.CustCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingLoc) ? "" : LstEInvoiceEWBData[0].ShippingLoc;
                                                        item.CustPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingPin) ? "" : LstEInvoiceEWBData[0].ShippingPin;
                                                    }
                                                    //For Transaction Type 3-Bill From - Dispatch From
                                                    if (objEwayBillHeader.TransactionType == 3 || objEwayBillHeader.TransactionType == 4)
                                                    {
                                                        // Here the dispatch values overwrite the company
                                                        // (Pref) side, not the customer side. For
                                                        // transaction type 4 both this block and the ship-to
                                                        // block above apply to the same row.
                                                        if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchAddr1))
                                                        {
                                                            item.PrefAddress1 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchAddr1) ? "" : LstEInvoiceEWBData[0].DispatchAddr1;
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchAddr2))
                                                        {
                                                            item.PrefAddress2 = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchAddr2) ? "" : LstEInvoiceEWBData[0].DispatchAddr2;
                                                        }
                                                        // Dispatch city and PIN are always written. A blank
                                                        // dispatch value therefore clears the company city
                                                        // and PIN on the row, and that PIN is what the From
                                                        // box later prints.
                                                        item.PrefCity = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchLoc) ? "" : LstEInvoiceEWBData[0].DispatchLoc;
                                                        item.PrefPIN = string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchPin) ? "" : LstEInvoiceEWBData[0].DispatchPin;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        int iVoucherTypeBasedOnTransType = 0;
                        // GetTypeOfVoucher classifies the voucher type. The switch below handles
                        // the values 1 to 4, and each value swaps the roles of company and
                        // customer differently.
                        iVoucherTypeBasedOnTransType = objBLGen.GetTypeOfVoucher(objEwayBillHeader.InvoiceType, ref sMessage);
                        // A zero or negative voucher classification ends the print with an empty
                        // string. A message, when present, is logged first.
                        if (!(iVoucherTypeBasedOnTransType > 0))
                        {
                            // Only a non-empty message is logged, to a fixed log file and not the
                            // daily e-way bill log. The caller receives an empty string in either
                            // case, which is the same result as a blank page.
                            if (!string.IsNullOrWhiteSpace(sMessage))
                            {
                                FConvert.LogFile("Focus8GSTWUI.log", System.DateTime.Now + " [GSTTriggersController]" + sMessage);
                            }
                            return string.Empty;
                        }

                        #region "Ship To Details Overwriting on Print for Export Bills"
                        // These strings start empty and are filled only for transaction types that
                        // name a separate ship-to or dispatch-from. The switch reads the two name
                        // strings for types 2 to 4.
                        string sShipToState = string.Empty;
                        string sShipToStateName = string.Empty;
                        string sDispatchStateFrom = string.Empty;
                        string sDispatchStateFromName = string.Empty;

                        if (LstEInvoiceEWBData != null && LstEInvoiceEWBData.Count > 0)
                        {
                            // When e-invoice data exists, the state names come from its state
                            // codes. Otherwise they come from the header's ship-to and
                            // dispatch-from states, and only for transaction types above 1.
                            if (objEwayBillHeader.TransactionType == 2 || objEwayBillHeader.TransactionType == 4)
                            {
                                // The e-invoice state code goes through GetStateTINFromName. Only
                                // a positive TIN leads to a printable name.
                                if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].ShippingStcd))
                                {
                                    int iState = objBLGen.GetStateTINFromName(LstEInvoiceEWBData[0].ShippingStcd);
                                    if (iState > 0)
                                    {
                                        sShipToState = Convert.ToString(iState);
                                        sMessage = string.Empty;
                                        // The print later shows the text after the first "-" of
                                        // this name. A name without a "-" leaves the state part of
                                        // that line blank.
                                        sShipToStateName = objBLGen.GetPrintPlaceOfSupplyCodeName(iState, ref sMessage);
                                    }
                                }
                            }
                            if (objEwayBillHeader.TransactionType == 3 || objEwayBillHeader.TransactionType == 4)
                            {
                                if (!string.IsNullOrWhiteSpace(LstEInvoiceEWBData[0].DispatchStcd))
                                {
                                    int iState = objBLGen.GetStateTINFromName(LstEInvoiceEWBData[0].DispatchStcd);
                                    if (iState > 0)
                                    {
                                        sDispatchStateFrom = Convert.ToString(iState);
                                        sMessage = string.Empty;
                                        sDispatchStateFromName = objBLGen.GetPrintPlaceOfSupplyCodeName(objEWBTransType.iDispatchFromState, ref sMessage);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Type 1 has no separate ship-to or dispatch-from, so both names stay
                            // empty.
                            if (objEWBTransType.iTransactionType > 1)
                            {
                                // Header states are used only when their converted TIN is above 0.
                                // A 0 from the conversions near the top leaves the name empty.
                                if (objEWBTransType.iShipToState > 0)
                                {
                                    sShipToState = Convert.ToString(objEWBTransType.iShipToState);
                                    sMessage = string.Empty;
                                    sShipToStateName = objBLGen.GetPrintPlaceOfSupplyCodeName(objEWBTransType.iShipToState, ref sMessage);
                                }
                                if (objEWBTransType.iDispatchFromState > 0)
                                {
                                    sDispatchStateFrom = Convert.ToString(objEWBTransType.iDispatchFromState);
                                    sMessage = string.Empty;
                                    sDispatchStateFromName = objBLGen.GetPrintPlaceOfSupplyCodeName(objEWBTransType.iDispatchFromState, ref sMessage);
                                }
                            }
                        }

                        #endregion


                        // The entry first gets the fields that do not depend on who sends: the
                        // request values, the header's document and transport fields, and the
                        // bill, IRN and acknowledgement values from row 0. DocNO shows InvoiceNo,
                        // while the lookups above used DocumentNo. TransDate converts the header's
                        // integer date through IntToDateTime and is formatted with a leading
                        // space, as " dd/MM/yyyy".
                        _LstClsEwaybillDetails.Add(new ClsEWayBillDetails
                        {
                            supType = Supplytype,
                            subType = Subtype,
                            subSupplyDesc = objEwayBillHeader.sSubSupplyDescription,
                            DocType = DocType,
                            EtransType = Etranstype,
                            TransactionType = sTransactionType,
                            DocNO = objEwayBillHeader.InvoiceNo,
                            DocNODate = objEwayBillHeader.InvoiceDate,
                            TransMode = objEwayBillHeader.sTransMode,
                            TransName = objEwayBillHeader.TransName,
                            TransId = objEwayBillHeader.TransId,
                            TransDoc = objEwayBillHeader.TransDocNo,
                            TransDate = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(objEwayBillHeader.iTransDate))).ToString(" dd/MM/yyyy"),
                            VehNo = objEwayBillHeader.VehicleNo,
                            ApprDist = objEwayBillHeader.ApproxKM,
                            vehicleType = _ExcelUploadJson[0].vehicleType,
                            EWayBillNo = _ExcelUploadJson[0].EWayBillNo,
                            EWBGenDt = _ExcelUploadJson[0].EWBGenDt,
                            EWBValiduptoDt = _ExcelUploadJson[0].EWBValiduptoDt,
                            EWBCancelDt = _ExcelUploadJson[0].EWBCancelDt,
                            IRNNumber = _ExcelUploadJson[0].IRNNumber,
                            AckNo = _ExcelUploadJson[0].AckNo,
                            AckDt = _ExcelUploadJson[0].AckDt
                        });
                        // Shown as "Generated By" in the header and "Entered By" in the vehicle
                        // table. Both use the company GSTIN from the first row, whichever side it
                        // is printed on.
                        sGeneratedBy = _ExcelUploadJson[0].PrefGSTIN;

                        #region Switch Transaction Type & CallAct

                        // The four cases swap which party fills the "From" (Cus*) and "To" (Prf*)
                        // boxes. In cases 1 and 4 the company from preferences is the sender and
                        // the customer is the receiver. In cases 2 and 3 the customer is the
                        // sender and the company is the receiver. Every later print step reads
                        // only _LstClsEwaybillDetails[0], so every field it touches must be set in
                        // each case.
                        switch (iVoucherTypeBasedOnTransType)
                        {
                            // Case 1 always makes the company the sender. For transaction type 1
                            // its own city, PIN and state are printed. The receiver side then
                            // depends on whether the row is an export.
                            case 1:
                                #region ACTtoACT
                                if (objEWBTransType.iTransactionType == 1) //Bill from - Bill to
                                {
                                    _LstClsEwaybillDetails[0].CustName = _ExcelUploadJson[0].PrefCompName;
                                    _LstClsEwaybillDetails[0].CusGSTIN = _ExcelUploadJson[0].PrefGSTIN;
                                    // Address lines are joined with ";" only when line 2 is
                                    // present. The print step splits on ";" to get the two lines
                                    // back. A ";" inside line 1 would therefore move text into the
                                    // second line.
                                    _LstClsEwaybillDetails[0].CusAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress1) ? "" : _ExcelUploadJson[0].PrefAddress1) +
                                        (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : _ExcelUploadJson[0].PrefAddress2);
                                    _LstClsEwaybillDetails[0].CusPlace = _ExcelUploadJson[0].PrefCity;
                                    _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].PrefPIN;
                                    _LstClsEwaybillDetails[0].Cusstate = _ExcelUploadJson[0].PrefStateName;
                                    // actFromStateCode feeds the city line of the From box, and
                                    // Cusstate feeds its separate state line. Both get the company
                                    // state name in this branch.
                                    _LstClsEwaybillDetails[0].actFromStateCode = _ExcelUploadJson[0].PrefStateName;
                                    _LstClsEwaybillDetails[0].PrfName = _ExcelUploadJson[0].CustName;
                                    _LstClsEwaybillDetails[0].PrfGSTIN = _ExcelUploadJson[0].CustGSTIN;
                                    _LstClsEwaybillDetails[0].PrfAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress1) ? "" : _ExcelUploadJson[0].CustAddress1) +
                                        (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : _ExcelUploadJson[0].CustAddress2);
                                    _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].CustCity;
                                    // Exports take the receiver PIN from the header, which the
                                    // shipping-PIN step may have updated. The customer state goes
                                    // on the receiver's city line.
                                    if (_ExcelUploadJson[0].sBType == "EXP")
                                    {
                                        _LstClsEwaybillDetails[0].PrfPincode = objEwayBillHeader.PIN;
                                        _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].CustState;
                                        // ExportType above 1 prints the receiver state as
                                        // "99-Other Country". Type 1 or below uses the place of
                                        // supply.
                                        if (_ExcelUploadJson[0].ExportType > 1)
                                        {
                                            _LstClsEwaybillDetails[0].Prfstate = "99-Other Country";
                                        }
                                        else
                                        {
                                            _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                        }
                                    }
                                    else
                                    {
                                        // Non-exports print the customer state on the state line
                                        // and the place of supply on the city line, with the row
                                        // PIN.
                                        _LstClsEwaybillDetails[0].PrfPincode = _ExcelUploadJson[0].CustPIN;
                                        _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].CustState;
                                        _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                        if (_ExcelUploadJson[0].ExportType > 1)
                                        {
                                            // The header PIN is used only when the row PIN is
                                            // blank.
                                            if (string.IsNullOrWhiteSpace(_ExcelUploadJson[0].CustPIN) && !string.IsNullOrWhiteSpace(objEwayBillHeader.PIN))
                                            {
                                                _LstClsEwaybillDetails[0].PrfPincode = objEwayBillHeader.PIN;
                                            }
                                            _LstClsEwaybillDetails[0].Prfstate = "99-Other Country";
                                        }
                                    }
                                }
                                else
                                {
                                    // For transaction types 2 to 4 the company stays the sender.
                                    // The city, PIN and state may come instead from the header's
                                    // dispatch-from or ship-to details.
                                    _LstClsEwaybillDetails[0].CustName = _ExcelUploadJson[0].PrefCompName;
                                    _LstClsEwaybillDetails[0].CusGSTIN = _ExcelUploadJson[0].PrefGSTIN;
                                    _LstClsEwaybillDetails[0].CusAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress1) ? "" : _ExcelUploadJson[0].PrefAddress1) +
                                        (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : _ExcelUploadJson[0].PrefAddress2);
                                    _LstClsEwaybillDetails[0].Cusstate = _ExcelUploadJson[0].PrefStateName;
                                    // Types 3 and 4 print the dispatch-from city, PIN and state in
                                    // place of the company's own.
                                    if (objEWBTransType.iTransactionType == 3 || objEWBTransType.iTransactionType == 4)
                                    {
                                        _LstClsEwaybillDetails[0].CusPlace = objEWBTransType.sDispatchFromCity;
                                        _LstClsEwaybillDetails[0].CusPincode = objEWBTransType.sDispatchFromPin;

                                        // The dispatch state name comes from the state block
                                        // above. It stays empty when neither source gave a
                                        // positive TIN, and the city line then prints no state.
                                        _LstClsEwaybillDetails[0].actFromStateCode = sDispatchStateFromName;
                                    }
                                    else
                                    {
                                        _LstClsEwaybillDetails[0].CusPlace = _ExcelUploadJson[0].PrefCity;
                                        _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].PrefPIN;
                                        _LstClsEwaybillDetails[0].actFromStateCode = _ExcelUploadJson[0].PrefStateName;
                                    }
                                    _LstClsEwaybillDetails[0].PrfName = _ExcelUploadJson[0].CustName;
                                    _LstClsEwaybillDetails[0].PrfGSTIN = _ExcelUploadJson[0].CustGSTIN;
                                    _LstClsEwaybillDetails[0].PrfAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress1) ? "" : _ExcelUploadJson[0].CustAddress1) +
                                        (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : _ExcelUploadJson[0].CustAddress2);
                                    // For exports the receiver PIN still comes from the header,
                                    // unless transaction type 2 or 4 supplies a ship-to PIN.
                                    if (_ExcelUploadJson[0].sBType == "EXP")
                                    {
                                        // Types 2 and 4 print the ship-to city, PIN and state in
                                        // place of the customer's own.
                                        if (objEWBTransType.iTransactionType == 2 || objEWBTransType.iTransactionType == 4)
                                        {
                                            _LstClsEwaybillDetails[0].PrfPlace = objEWBTransType.sShipToCity;
                                            _LstClsEwaybillDetails[0].PrfPincode = objEWBTransType.sShipToPin;
                                            _LstClsEwaybillDetails[0].actToStateCode = sShipToStateName;
                                            _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].CustState;
                                        }
                                        else
                                        {
                                            _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                            _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].CustCity;
                                            _LstClsEwaybillDetails[0].PrfPincode = objEwayBillHeader.PIN;
                                            _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].CustState;
                                        }
                                    }
                                    else
                                    {
                                        // Non-exports always print the customer state on the state
                                        // line. Only the city, PIN and city-line state depend on
                                        // the transaction type.
                                        _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].CustState;

                                        if (objEWBTransType.iTransactionType == 2 || objEWBTransType.iTransactionType == 4)
                                        {
                                            _LstClsEwaybillDetails[0].PrfPlace = objEWBTransType.sShipToCity;
                                            _LstClsEwaybillDetails[0].PrfPincode = objEWBTransType.sShipToPin;
                                            _LstClsEwaybillDetails[0].actToStateCode = sShipToStateName;
                                        }
                                        else
                                        {
                                            _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].CustCity;
                                            _LstClsEwaybillDetails[0].PrfPincode = _ExcelUploadJson[0].CustPIN;
                                            _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                        }
                                    }
                                }
                                break;
                            #endregion
                            // Case 2 makes the customer the sender and the company the receiver.
                            // The place of supply fills both the receiver state and its city-line
                            // state. The transaction type changes nothing in this case.
                            case 2:
                                #region NACTtoACT
                                _LstClsEwaybillDetails[0].CustName = _ExcelUploadJson[0].CustName;
                                _LstClsEwaybillDetails[0].CusGSTIN = _ExcelUploadJson[0].CustGSTIN;
                                _LstClsEwaybillDetails[0].CusAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress1) ? "" : _ExcelUploadJson[0].CustAddress1) +
                                    (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : _ExcelUploadJson[0].CustAddress2);
                                _LstClsEwaybillDetails[0].CusPlace = _ExcelUploadJson[0].CustCity;
                                // Imports take the sender state from the header's ExpImpState, not
                                // from the customer row.
                                if (_ExcelUploadJson[0].sBType == "IMP")
                                {
                                    // Both branches print the row PIN. Only the source of the
                                    // sender state differs.
                                    _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].CustPIN;
                                    _LstClsEwaybillDetails[0].Cusstate = objEwayBillHeader.ExpImpState;
                                    _LstClsEwaybillDetails[0].actFromStateCode = objEwayBillHeader.ExpImpState;
                                }
                                else
                                {
                                    _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].CustPIN;
                                    _LstClsEwaybillDetails[0].Cusstate = _ExcelUploadJson[0].CustState;
                                    _LstClsEwaybillDetails[0].actFromStateCode = _ExcelUploadJson[0].CustState;
                                }

                                // The receiver is always the company from preferences, with its
                                // own address, city and PIN.
                                _LstClsEwaybillDetails[0].PrfName = _ExcelUploadJson[0].PrefCompName;
                                _LstClsEwaybillDetails[0].PrfGSTIN = _ExcelUploadJson[0].PrefGSTIN;
                                _LstClsEwaybillDetails[0].PrfAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress1) ? "" : _ExcelUploadJson[0].PrefAddress1) +
                                    (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : _ExcelUploadJson[0].PrefAddress2);
                                _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].PrefCity;
                                _LstClsEwaybillDetails[0].PrfPincode = _ExcelUploadJson[0].PrefPIN;
                                _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                break;
                            #endregion 
                            // Case 3 makes the customer the sender and the company the receiver.
                            // For transaction type 1 every field is the party's own. Other types
                            // may take city, PIN and state from the header's ship-to and
                            // dispatch-from details.
                            case 3:
                                #region ACTtoNACT
                                if (objEWBTransType.iTransactionType == 1)
                                {
                                    _LstClsEwaybillDetails[0].CustName = _ExcelUploadJson[0].CustName;
                                    _LstClsEwaybillDetails[0].CusGSTIN = _ExcelUploadJson[0].CustGSTIN;
                                    _LstClsEwaybillDetails[0].CusAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress1) ? "" : _ExcelUploadJson[0].CustAddress1) +
                                        (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : _ExcelUploadJson[0].CustAddress2);
                                    _LstClsEwaybillDetails[0].CusPlace = _ExcelUploadJson[0].CustCity;
                                    _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].CustPIN;
                                    _LstClsEwaybillDetails[0].Cusstate = _ExcelUploadJson[0].CustState;
                                    _LstClsEwaybillDetails[0].actFromStateCode = _ExcelUploadJson[0].CustState;

                                    _LstClsEwaybillDetails[0].PrfName = _ExcelUploadJson[0].PrefCompName;
                                    _LstClsEwaybillDetails[0].PrfGSTIN = _ExcelUploadJson[0].PrefGSTIN;
                                    _LstClsEwaybillDetails[0].PrfAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress1) ? "" : _ExcelUploadJson[0].PrefAddress1) +
                                     (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : _ExcelUploadJson[0].PrefAddress2);
                                    _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].PrefCity;
                                    _LstClsEwaybillDetails[0].PrfPincode = _ExcelUploadJson[0].PrefPIN;
                                    _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].PrefStateName;
                                    _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].PrefStateName;
                                }
                                else
                                {
                                    _LstClsEwaybillDetails[0].CustName = _ExcelUploadJson[0].CustName;
                                    _LstClsEwaybillDetails[0].CusGSTIN = _ExcelUploadJson[0].CustGSTIN;
                                    _LstClsEwaybillDetails[0].CusAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress1) ? "" : _ExcelUploadJson[0].CustAddress1) +
                                        (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : _ExcelUploadJson[0].CustAddress2);
                                    _LstClsEwaybillDetails[0].Cusstate = _ExcelUploadJson[0].CustState;
                                    // Here the ship-to details fill the sender (Cus*) side. This
                                    // is the reverse of case 1, because in this case the customer
                                    // is the sender.
                                    if (objEWBTransType.iTransactionType == 2 || objEWBTransType.iTransactionType == 4)
                                    {
                                        _LstClsEwaybillDetails[0].CusPlace = objEWBTransType.sShipToCity;
                                        _LstClsEwaybillDetails[0].CusPincode = objEWBTransType.sShipToPin;

                                        _LstClsEwaybillDetails[0].actFromStateCode = sShipToStateName;
                                    }
                                    else
                                    {
                                        _LstClsEwaybillDetails[0].CusPlace = _ExcelUploadJson[0].CustCity;
                                        _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].CustPIN;
                                        _LstClsEwaybillDetails[0].actFromStateCode = _ExcelUploadJson[0].CustState;
                                    }
                                    _LstClsEwaybillDetails[0].PrfName = _ExcelUploadJson[0].PrefCompName;
                                    _LstClsEwaybillDetails[0].PrfGSTIN = _ExcelUploadJson[0].PrefGSTIN;
                                    _LstClsEwaybillDetails[0].PrfAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress1) ? "" : _ExcelUploadJson[0].PrefAddress1) +
                                     (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : _ExcelUploadJson[0].PrefAddress2);
                                    _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].PrefStateName;

                                    // The dispatch-from details fill the receiver (Prf*) side,
                                    // because the company receives in this case.
                                    if (objEWBTransType.iTransactionType == 3 || objEWBTransType.iTransactionType == 4)
                                    {
                                        _LstClsEwaybillDetails[0].PrfPlace = objEWBTransType.sDispatchFromCity;
                                        _LstClsEwaybillDetails[0].PrfPincode = objEWBTransType.sDispatchFromPin;
                                        _LstClsEwaybillDetails[0].actToStateCode = sDispatchStateFromName;
                                    }
                                    else
                                    {
                                        _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].PrefCity;
                                        _LstClsEwaybillDetails[0].PrfPincode = _ExcelUploadJson[0].PrefPIN;
                                        _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].PrefStateName;
                                    }
                                }

                                break;
                            #endregion
                            // Case 4 makes the company the sender and the customer the receiver,
                            // with no transaction-type variants. The receiver's city line shows
                            // the place of supply.
                            case 4:
                                #region NACTtoNACT

                                _LstClsEwaybillDetails[0].CustName = _ExcelUploadJson[0].PrefCompName;
                                _LstClsEwaybillDetails[0].CusGSTIN = _ExcelUploadJson[0].PrefGSTIN;
                                _LstClsEwaybillDetails[0].CusAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress1) ? "" : _ExcelUploadJson[0].PrefAddress1) +
                                    (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].PrefAddress2) ? "" : _ExcelUploadJson[0].PrefAddress2);
                                _LstClsEwaybillDetails[0].CusPlace = _ExcelUploadJson[0].PrefCity;
                                _LstClsEwaybillDetails[0].CusPincode = _ExcelUploadJson[0].PrefPIN;
                                _LstClsEwaybillDetails[0].Cusstate = _ExcelUploadJson[0].PrefStateName;
                                _LstClsEwaybillDetails[0].actFromStateCode = _ExcelUploadJson[0].PrefStateName;

                                _LstClsEwaybillDetails[0].PrfName = _ExcelUploadJson[0].CustName;
                                _LstClsEwaybillDetails[0].PrfGSTIN = _ExcelUploadJson[0].CustGSTIN;
                                _LstClsEwaybillDetails[0].PrfAddr = (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress1) ? "" : _ExcelUploadJson[0].CustAddress1) +
                                    (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : ";") + (string.IsNullOrEmpty(_ExcelUploadJson[0].CustAddress2) ? "" : _ExcelUploadJson[0].CustAddress2);

                                _LstClsEwaybillDetails[0].PrfPlace = _ExcelUploadJson[0].CustCity;
                                _LstClsEwaybillDetails[0].PrfPincode = _ExcelUploadJson[0].CustPIN;
                                _LstClsEwaybillDetails[0].Prfstate = _ExcelUploadJson[0].CustState;
                                _LstClsEwaybillDetails[0].actToStateCode = _ExcelUploadJson[0].VouPlaceofSupplyName;
                                break;
                                #endregion
                        }
                        #endregion

                    }
                }

            }

            #endregion

            #region Print 
            #region Declaration
            // The whole page is built in this string. It is returned empty when no detail entry
            // exists.
            string _pdfHrml = string.Empty;
            string strEwayCancelled = string.Empty;
            // bIsValid decides only whether the QR image appears in the title row. The other
            // sections do not read it.
            bool bIsValid = true;
            #endregion Declaration
            // An empty list, caused by a missing session header, no rows or an early exit,
            // produces an empty page.
            if (_LstClsEwaybillDetails.Count > 0)
            {
                #region EWB CAncel
                // Any non-blank cancel date overlays the cancelled stamp image on the page.
                if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWBCancelDt))
                {
                    // The stamp file is read from the site's images folder on every cancelled
                    // print. A missing file makes Image.FromFile throw.
                    string pdfPath = Server.MapPath("~/Content/images/cancelewb.png");

                    using (Image ewaycancelled = System.Drawing.Image.FromFile(pdfPath))
                    using (MemoryStream m = new MemoryStream())
                    {
                        // RawFormat saves the image again in the format it was loaded with. The
                        // data URI always says image/png, so the stamp file must itself be a PNG
                        // for the two to match.
                        ewaycancelled.Save(m, ewaycancelled.RawFormat);
                        byte[] imageBytes = m.ToArray();

                        // Convert byte[] to Base64 String
                        string base64String = Convert.ToBase64String(imageBytes);
                        base64String = "data:image/png;base64," + base64String;

                        // The image is inlined as a data URI so the page needs no further image
                        // request.
                        strEwayCancelled = "<img width='300' height='250' style='position: absolute;margin-left : 45% !important;margin-top : -20% !important;' src='" + base64String + "'>";
                    }
                }
                #endregion

                // _GSTIN_QRCode holds the QR image for the title row. _EWAYBILL_QRCode holds the
                // Code 128 barcode shown above the bill number at the end of the page.
                string _GSTIN_QRCode = string.Empty;
                string _EWAYBILL_QRCode = string.Empty;

                if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWayBillNo))
                {
                    // The QR payload is the bill number, the receiver GSTIN and the generation
                    // date, separated by "/". For example,
                    // "331000000001/29ABCDE1234F1Z5/01/01/2024 10:00:00 AM".
                    string EWBData = _LstClsEwaybillDetails[0].EWayBillNo + "/" + _LstClsEwaybillDetails[0].PrfGSTIN + "/" + _LstClsEwaybillDetails[0].EWBGenDt;
                    // Both images are built only when a bill number exists. Without one, the title
                    // row and the footer omit them.
                    using (MemoryStream stream = new MemoryStream())
                    {
                        QRCoder.QRCodeGenerator ewbpdfgen = new QRCoder.QRCodeGenerator();


                        // ECC level L is QRCoder's lowest error-correction level, which gives the
                        // fewest modules. GetGraphic(20) draws each module 20 pixels wide, and the
                        // page then scales the image down to 115px.
                        QRCoder.QRCodeData qrCodeData = ewbpdfgen.CreateQrCode(EWBData, QRCoder.QRCodeGenerator.ECCLevel.L);
                        QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
                        using (Bitmap bitMap = qrCode.GetGraphic(20))
                        {
                            bitMap.Save(stream, ImageFormat.Png);
                            _GSTIN_QRCode = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
                        }
                    }

                    // BarcodeLib renders the barcode as a PNG into memory. The image is then
                    // inlined as a data URI, the same way as the QR code.
                    BarcodeLib.Barcode barcodegen = new BarcodeLib.Barcode();
                    // The barcode library is given the bill number unchanged. Its length and
                    // digits must suit the chosen symbology, or Encode may throw.
                    barcodegen.Encode(BarcodeLib.TYPE.CODE128, _LstClsEwaybillDetails[0].EWayBillNo);
                    System.IO.MemoryStream barcodeImgMemory = new MemoryStream();
                    barcodegen.SaveImage(barcodeImgMemory, BarcodeLib.SaveTypes.PNG);
                    barcodeImgMemory.Seek(0, SeekOrigin.Begin);
                    _EWAYBILL_QRCode = "data:image/png;base64," + Convert.ToBase64String(barcodeImgMemory.GetBuffer());

                    // A road bill with a transporter ID but no vehicle number is printed without
                    // the QR code.
                    if (string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].VehNo) && !string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].TransId) &&
                        Convert.ToString(_LstClsEwaybillDetails[0].TransMode).Contains("Road"))
                    {
                        bIsValid = false;// Print QR Only For Part B
                    }
                }
                {
                    // The QR image is included only when a bill number exists and the vehicle
                    // check above passed. In every other case only the title row is printed.
                    if (bIsValid && !string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWayBillNo))
                    {

                        // The title row puts the heading in a 7-column cell and the QR image in a
                        // 5-column cell of the 12-column grid. The image is floated right at 115px
                        // wide.
                        _pdfHrml += "<div class=\"row\">";
                        _pdfHrml += "<div class=\"col-sm-7 col-md-7 col-lg-7 col-xs-7\"><div class=\"text-right\"><p style='margin-top: 20px;padding:35px 35px;'><span><strong style='font-size: 20px;font-weight:bold;'>e-Way Bill</strong></span></p></div></div>";
                        _pdfHrml += "<div class=\"col-sm-5 col-md-5 col-lg-5 col-xs-5\"><div><p><span><img style='width:115px;float:right' src='" + _GSTIN_QRCode + "'></span></p></div></div>";
                        _pdfHrml += "</div>";
                    }
                    else
                    {
                        _pdfHrml += "<div class=\"row\">";
                        _pdfHrml += "<div class=\"col-sm-7 col-md-7 col-lg-7 col-xs-7\"><div class=\"text-right\"><p style='margin-top: 20px;padding:35px 35px;'><span><strong style='font-size: 20px;font-weight:bold;'>e-Way Bill</strong></span></p></div></div>";
                        _pdfHrml += "</div>";
                    }

                    // With a bill number, the details row shows the number, the generation date,
                    // the generating GSTIN and the validity date. Without one, only the section
                    // heading is printed.
                    if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWayBillNo))
                    {
                        _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"text-align:center;font-size:large;font-weight:bold;\"></div></div></div><hr style=\"border-top:2px solid #b3b3b3;margin-top:4px;margin-bottom:10px;\" />";
                        _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:small;margin-bottom:10px;font-weight:bold;\"> 1. E-WAY BILL Details </div></div></div>";
                        _pdfHrml += "<div style=\"margin-bottom:5px;\" class=\"row\">";
                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal; color: #928787;\"> eWay Bill No: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].EWayBillNo) + "</label></div></div>";
                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal; color: #928787;\"> Generated Date: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].EWBGenDt) + "</label></div></div>";
                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;margin-left:-32px;font-weight:normal; color: #928787;\"> Generated By: " + EncodeEWayBillText(sGeneratedBy) + "</label></div></div>";
                        string validTo = string.Empty;
                        if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWBValiduptoDt))
                        {
                            // Only the part before the first space is shown. For example,
                            // "15/01/2024 11:59:00 PM" becomes "15/01/2024".
                            string[] strSplitDateTime = _LstClsEwaybillDetails[0].EWBValiduptoDt.Split(new string[] { " " }, StringSplitOptions.None);
                            validTo = strSplitDateTime[0];
                        }

                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;margin-left:0px;font-weight:normal;\"> Valid Upto: " + EncodeEWayBillText(validTo) + "</label></div></div>";
                        _pdfHrml += "</div>";
                    }
                    else
                    {
                        _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"text-align:center;font-size:large;font-weight:bold;\"></div></div></div><hr style=\"border-top:2px solid #b3b3b3;margin-top:4px;margin-bottom:5px;\" />";
                        _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:small;margin-bottom:10px;font-weight:bold;\"> 1. E-WAY BILL Details </div></div></div>";
                    }

                    // This row always prints. When the cancel stamp is set it is placed here and
                    // positioned absolutely over the page.
                    _pdfHrml += "<div style=\"margin-bottom:5px;\" class=\"row\">";
                    _pdfHrml += strEwayCancelled;
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Mode: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransMode) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Approx Distance: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].ApprDist) + "km</label></div></div>";
                    _pdfHrml += "</div>";
                    _pdfHrml += "<div style=\"margin-bottom:5px;\" class=\"row\">";
                    // The sub-supply description is added only when the sub type is exactly
                    // "Others" and a description exists. For example, "Outward", "Others" and
                    // "Samples" print "Type: Outward - Others - Samples".
                    if (_LstClsEwaybillDetails[0].subType == "Others" && !string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].subSupplyDesc))
                    {
                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\">Type: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].supType) + " - " + EncodeEWayBillText(_LstClsEwaybillDetails[0].subType) + " - "
                            + EncodeEWayBillText(_LstClsEwaybillDetails[0].subSupplyDesc) + "</label></div></div>";
                    }
                    else
                    {
                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\">Type: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].supType) + " - " + EncodeEWayBillText(_LstClsEwaybillDetails[0].subType) + "</label></div></div>";
                    }
                    // Document type, number and date are joined with " - ". Empty parts still keep
                    // their separators.
                    _pdfHrml += "<div class=\"col-sm-5 col-md-5 col-lg-5 col-xs-5\"><div><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Document Details: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].DocType) + " - " + EncodeEWayBillText(_LstClsEwaybillDetails[0].DocNO) + " - " + EncodeEWayBillText(_LstClsEwaybillDetails[0].DocNODate) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-4 col-md-4 col-lg-4 col-xs-4\"><div><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Transaction Type: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransactionType) + "</label></div></div>";
                    _pdfHrml += "</div>";

                    // The IRN and acknowledgement lines appear only when an IRN exists. Each such
                    // line ends with its own rule.
                    if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].IRNNumber))
                    {
                        _pdfHrml += "<div style=\"margin-bottom:5px;\" class=\"row\">";
                        _pdfHrml += "<div class=\"col-sm-11 col-md-11 col-lg-11 col-xs-11\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> IRN: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].IRNNumber) + "</label></div></div>";
                        _pdfHrml += "<div class=\"col-sm-1 col-md-1 col-lg-1 col-xs-1\"></div>";
                        _pdfHrml += "</div>";
                        _pdfHrml += "<div style=\"margin-bottom:5px;\" class=\"row\">";
                        _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Ack No: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].AckNo) + "</label></div></div>";
                        _pdfHrml += "<div class=\"col-sm-6 col-md-6 col-lg-6 col-xs-6\"><div><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Ack Date: " + EncodeEWayBillText(_LstClsEwaybillDetails[0].AckDt) + "</label></div></div>";
                        _pdfHrml += "</div><hr style=\"border-top:2px solid #b3b3b3;margin-bottom:4px;margin-top:4px;\" />";
                    }
                    else
                    {
                        // This adds a filler column plus rule so spacing matches the IRN layout
                        // when there is no IRN.
                        _pdfHrml += "<div class=\"col-sm-1 col-md-1 col-lg-1 col-xs-1\"></div><hr style=\"border-top:2px solid #b3b3b3;margin-bottom:10px;margin-top:7px;\" />";
                    }


                    _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:small;margin-bottom:10px;font-weight:bold;\"> 2. Address Details </div></div></div>";
                    _pdfHrml += "<div class=\"row\">";
                    _pdfHrml += "<div class=\"col-md-6 col-sm-6 col-lg-6 col-xs-6\">";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:small;font-weight:normal;font-weight:bold;margin-left:20px;\">From</label></div></div></div>";
                    _pdfHrml += "<div class=\"row\" ";
                    _pdfHrml += "style=\"width:330px;margin-left:1px;margin-right:10px;margin-bottom:4px;height:202px;border:2px solid #cccccc;border-radius:7px;padding:20px 20px;box-sizing:border-box;\">";
                    // The sender GSTIN is regrouped for display only. A value under 15 characters
                    // prints unchanged.
                    string custGstin = _LstClsEwaybillDetails[0].CusGSTIN;
                    // A GSTIN of 15 or more characters is grouped as 5+5+rest. For example,
                    // "29ABCDE1234F1Z5" becomes "29ABC DE123 4F1Z5".
                    if (!string.IsNullOrWhiteSpace(custGstin) && custGstin.Length >= 15)
                    {
                        custGstin = custGstin.Substring(0, 5) + " " + custGstin.Substring(5, 5) + " " + custGstin.Substring(10);
                    }

                    string actFromStateNamefordisp = string.Empty;
                    string actFromStateCodefordisp = string.Empty;
                    string addr1fordisp = string.Empty;
                    string addr2fordisp = string.Empty;

                    // State strings are expected as "code-name". Only the part after the first "-"
                    // is shown. For example, "29-Karnataka" becomes "Karnataka". Without a "-" the
                    // line is left blank. A null here would throw.
                    if (_LstClsEwaybillDetails[0].Cusstate.Contains("-"))
                    {

                        actFromStateNamefordisp = _LstClsEwaybillDetails[0].Cusstate.Substring(_LstClsEwaybillDetails[0].Cusstate.IndexOf("-") + 1);
                    }
                    if (_LstClsEwaybillDetails[0].actFromStateCode.Contains("-"))
                    {

                        actFromStateCodefordisp = _LstClsEwaybillDetails[0].actFromStateCode.Substring(_LstClsEwaybillDetails[0].actFromStateCode.IndexOf("-") + 1);
                    }
                    if (_LstClsEwaybillDetails[0].CusAddr.Contains(";"))
                    {
                        // Only the first two parts are printed. A third ";" segment is dropped.
                        string[] words = _LstClsEwaybillDetails[0].CusAddr.Split(new string[] { ";" }, StringSplitOptions.None);
                        addr1fordisp = words[0];
                        addr2fordisp = words[1];
                    }
                    else
                    {
                        addr1fordisp = _LstClsEwaybillDetails[0].CusAddr;
                    }

                    // The GSTIN, name and state lines are upper-cased before encoding. Address
                    // lines, city and PIN keep their original case.
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">GSTIN : " + EncodeEWayBillText(custGstin.ToUpper()) + "</label></div></div></div>";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].CustName.ToUpper()) + "</label></div></div></div>";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(actFromStateNamefordisp.ToUpper()) + "</label></div></div></div></br>";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\"> :: Dispatch From ::  </label></div></div></div>";
                    // Line breaks inside the address text are removed, so each address part prints
                    // as one line.
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(addr1fordisp.Replace("\n", "").Replace("\r", "")) + "</label></div></div></div>";
                    // The last line of the box reads "City,STATE-PIN", with the state taken from
                    // actFromStateCode. For example, city "Mysuru", "29-Karnataka" and PIN
                    // "570001" print "Mysuru,KARNATAKA-570001". Only the number of address lines
                    // differs between the two branches.
                    if (!string.IsNullOrWhiteSpace(addr2fordisp))
                    {
                        _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(addr2fordisp.Replace("\n", "").Replace("\r", "")) + "</label></div></div></div>";
                        _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].CusPlace) + "," + EncodeEWayBillText(actFromStateCodefordisp.ToUpper()) + "-" + EncodeEWayBillText(_LstClsEwaybillDetails[0].CusPincode) + "</label></div></div></div>";
                    }
                    else
                    {
                        _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].CusPlace) + "," + EncodeEWayBillText(actFromStateCodefordisp.ToUpper()) + "-" + EncodeEWayBillText(_LstClsEwaybillDetails[0].CusPincode) + "</label></div></div></div>";
                    }
                    _pdfHrml += "</div>";
                    _pdfHrml += "</div>";
                    // The To box mirrors the From box using the Prf* fields. Its address block is
                    // labelled "Ship To".
                    _pdfHrml += "<div class=\"col-md-6 col-sm-6 col-lg-6 col-xs-6\">";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:small;font-weight:normal;font-weight:bold;\">To</label></div></div></div>";
                    _pdfHrml += "<div class=\"row\" ";
                    _pdfHrml += "style=\"width:330px;height:202px;margin-bottom:6px;border:2px solid #cccccc;border-radius:7px;padding:20px 20px;box-sizing:border-box;\">";
                    string prefGstn = _LstClsEwaybillDetails[0].PrfGSTIN;
                    if (!string.IsNullOrWhiteSpace(prefGstn) && prefGstn.Length >= 15)
                    {
                        prefGstn = prefGstn.Substring(0, 5) + " " + prefGstn.Substring(5, 5) + " " + prefGstn.Substring(10);
                    }
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">GSTIN : " + EncodeEWayBillText(prefGstn.ToUpper()) + "</label></div></div></div>";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].PrfName.ToUpper()) + "</label></div></div></div>";


                    string prfStateNamefordisp = string.Empty;
                    string prfActStateCodefordisp = string.Empty;
                    string addr1fordisp1 = string.Empty;
                    string addr2fordisp1 = string.Empty;

                    // When the receiver state prints as "OTHER COUNTRY" but the PIN is not 999999
                    // and the GSTIN has 15 or more characters, the state is looked up from the PIN
                    // instead.
                    if (_LstClsEwaybillDetails[0].Prfstate.Contains("-"))
                    {
                        // The name after the first "-" is compared, upper-cased, with "OTHER
                        // COUNTRY".
                        prfStateNamefordisp = Convert.ToString(_LstClsEwaybillDetails[0].Prfstate.Substring(_LstClsEwaybillDetails[0].Prfstate.IndexOf("-") + 1));

                        string pinCode = _LstClsEwaybillDetails[0].PrfPincode;
                        int iPrefpin = 0;

                        // A non-numeric PIN parses to 0. That is not 999999, so the PIN-to-state
                        // lookup still runs for 0.
                        int.TryParse(pinCode, out iPrefpin);
                        if (prefGstn.Length >= 15)
                        {
                            string sStateName = string.Empty;
                            // The lookup replaces "Other Country" only when it returns a name. For
                            // example, "99-Other Country" with PIN 560001 and a 15-character GSTIN
                            // prints the state found for 560001. A failed lookup keeps "OTHER
                            // COUNTRY".
                            if (iPrefpin != 999999 && prfStateNamefordisp.ToUpper() == "OTHER COUNTRY")
                            {
                                sStateName = objBLGen.GetState_fromPin(iPrefpin);
                                if (!string.IsNullOrWhiteSpace(sStateName))
                                {
                                    prfStateNamefordisp = sStateName.ToUpper();
                                }
                            }
                        }
                    }

                    // The city-line state comes from actToStateCode and is split at the first "-",
                    // the same way as the sender side.
                    if (_LstClsEwaybillDetails[0].actToStateCode.Contains("-"))
                    {

                        prfActStateCodefordisp = _LstClsEwaybillDetails[0].actToStateCode.Substring(_LstClsEwaybillDetails[0].actToStateCode.IndexOf("-") + 1);
                    }
                    // The receiver address is split at ";" exactly as on the sender side. Only the
                    // first two parts are used.
                    if (_LstClsEwaybillDetails[0].PrfAddr.Contains(";"))
                    {
                        string[] words = _LstClsEwaybillDetails[0].PrfAddr.Split(new string[] { ";" }, StringSplitOptions.None);
                        addr1fordisp1 = words[0];
                        addr2fordisp1 = words[1];
                    }
                    else
                    {
                        addr1fordisp1 = _LstClsEwaybillDetails[0].PrfAddr;
                    }
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(prfStateNamefordisp.ToUpper()) + "</label></div></div></div></br>";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\"> :: Ship To ::  </label></div></div></div>";
                    _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(addr1fordisp1.Replace("\n", "").Replace("\r", "")) + "</label></div></div></div>";
                    if (!string.IsNullOrWhiteSpace(addr2fordisp1))
                    {
                        _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(addr2fordisp1.Replace("\n", "").Replace("\r", "")) + "</label></div></div></div>";
                        _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].PrfPlace) + "," + EncodeEWayBillText(prfActStateCodefordisp.ToUpper()) + "-" + EncodeEWayBillText(_LstClsEwaybillDetails[0].PrfPincode) + "</label></div></div></div>";
                    }
                    else
                    {
                        _pdfHrml += "<div class=\"row\"><div class=\"col-sm-12 col-md-12 col-lg-12 col-xs-12\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].PrfPlace) + "," + EncodeEWayBillText(prfActStateCodefordisp.ToUpper()) + "-" + EncodeEWayBillText(_LstClsEwaybillDetails[0].PrfPincode) + "</label></div></div></div>";
                    }
                    _pdfHrml += "</div>";
                    _pdfHrml += "</div>";

                    _pdfHrml += "</div><hr style=\"border-top:2px solid #b3b3b3;margin-bottom:10px;margin-top:7px;\" />";

                    // Goods are not listed line by line. The section only points to the IRN print
                    // and then shows totals.
                    _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:small;margin-bottom:10px;margin-top:7px;font-weight:bold;\"> 3. Goods Details</div></div></div>";
                    _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:12px;margin-bottom:10px;margin-left:10px;\"> Please Refer IRN Print to view Goods Details</div></div></div>";

                    // A null list becomes empty, so every sum below returns 0.
                    if (lstEwaybillbody == null)
                    {
                        lstEwaybillbody = new List<EWayBillBody>();
                    }
                    // The other-value and non-advol cess amounts are taken from the first body
                    // line only. They are not summed across lines.
                    decimal dOtherValue = lstEwaybillbody.Count > 0 ? lstEwaybillbody[0].OtherValueCalcValue : 0m;
                    decimal dCessNonAdValue = lstEwaybillbody.Count > 0 ? lstEwaybillbody[0].CesNonAdValCalcValue : 0m;


                    _pdfHrml += "<div style=\"margin-bottom:5px;\" class=\"row\">";
                    // InvariantCulture keeps "." as the decimal separator whatever the server
                    // culture is.
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Tot.Taxable Amt : &#8377 " + lstEwaybillbody.Sum(x => x.dTaxableValue).ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\">  CGST Amt : &#8377 " + lstEwaybillbody.Sum(x => x.dCGSTAmount).ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;margin-left:-35px;font-weight:normal;\"> SGST Amt : &#8377 " + lstEwaybillbody.Sum(x => x.dSGSTAmount).ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;margin-left:-35px;font-weight:normal;\"> IGST Amt : &#8377 " + lstEwaybillbody.Sum(x => x.dIGSTAmount).ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "</div>";
                    // The invoice total is the sum of taxable value, CGST, SGST, IGST and cess
                    // across all lines, plus the two first-line values above. For example, 1000 +
                    // 90 + 90 + 0 + 0 + 5 + 0 = 1185.00.
                    decimal totalInvAmt = lstEwaybillbody.Sum(x => x.dTaxableValue) +
                        lstEwaybillbody.Sum(x => x.dCGSTAmount) + lstEwaybillbody.Sum(x => x.dSGSTAmount) +
                        lstEwaybillbody.Sum(x => x.dIGSTAmount) +
                         lstEwaybillbody.Sum(x => x.dCessAmount) + dOtherValue +
                         dCessNonAdValue;
                    _pdfHrml += "<div class=\"row\">";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;margin-left:0px;font-weight:normal;\"> CESS Amt : &#8377 " + lstEwaybillbody.Sum(x => x.dCessAmount).ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    // These two amounts are the first-line values taken above. They are printed as
                    // they are, not totalled.
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\">CESS Non.Advol Amt : &#8377 " + dCessNonAdValue.ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\">  Other Amt : &#8377 " + dOtherValue.ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-3 col-md-3 col-lg-3 col-xs-3\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:11px;font-weight:normal;\"> Total Inv Amt : &#8377 " + totalInvAmt.ToString("F02", CultureInfo.InvariantCulture) + "</label></div></div>";
                    _pdfHrml += "</div>";
                    _pdfHrml += "</div><hr style=\"border-top:2px solid #b3b3b3;margin-bottom:10px;margin-top:7px;\" />";
                    _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:small;margin-bottom:10px;font-weight:bold;\"> 4. Transportation Details</div></div></div>";
                    _pdfHrml += "<div class=\"row\">";
                    // Transporter ID and name, and document number and date, are joined with " & "
                    // even when a part is empty. Both parts missing print a bare " & ".
                    _pdfHrml += "<div class=\"col-sm-6 col-md-6 col-lg-3 col-xs-6\"><div class=\"text-left\"><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\">  Transporter ID & Name :  " + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransId) + " & " + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransName) + "</label></div></div>";
                    _pdfHrml += "<div class=\"col-sm-6 col-md-6 col-lg-6 col-xs-6\"><div><label style=\"font-family:Arial;font-size:13px;font-weight:normal;\"> Transporter Doc. No & Date :  " + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransDoc) + " & " + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransDate) + "</label></div></div>";
                    _pdfHrml += "</div>";
                    _pdfHrml += "</div><hr style=\"border-top:2px solid #b3b3b3;margin-bottom:10px;margin-top:7px;\" />";

                    _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"font-size:small;margin-bottom:5px;font-weight:bold;\"> 5. Vehicle Details</div></div></div>";

                    _pdfHrml += "<div class=\"row\">";
                    _pdfHrml += "</div>";

                    // The vehicle table has one header row of seven columns and one data row. The
                    // CEWB and multi-vehicle columns always print "-".
                    _pdfHrml += "<div class=\"row\" style=\"margin-top:5px;\">";
                    _pdfHrml += "<div class=\"col-lg-12 col-md-12 col-sm-12 col-xs-12\">";
                    _pdfHrml += "<table style=\"width:100%;border-collapse:collapse;\">";
                    _pdfHrml += "<thead style=\"background-color:#aeb0b2 !important;border-collapse:collapse; text-align:left;border:1px solid grey;border-left:none;border-right:none;\"><tr>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-right:none;padding:5px;\">Mode</th>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-left:none;border-right:none;padding:5px;\">Vehicle / Trans <br />Doc No &Dt.</th>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-left:none;border-right:none;padding:5px;\">From</th>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-left:none;border-right:none;padding:5px;\">Entered Date</th>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-left:none;border-right:none;padding:5px;\">Entered By</th>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-left:none;border-right:none;padding:5px;\"> CEWB <br />No.(if any)</th>";
                    _pdfHrml += "<th style=\"border:1px solid black; height:25px;font-weight:bold;font-family:Arial;font-size:9px;border-left:none;padding:5px;\">Multi<br />Veh.Info(if any)</th>";
                    _pdfHrml += "</tr></thead>";
                    _pdfHrml += " <tbody style=\"border:1px solid black;text-align:left;\"><tr style=\"border-right:1px;height:20px;\">";
                    _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-right:none;padding:5px;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].TransMode) + "</td>";
                    string vehTransDetails = string.Empty;
                    if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].VehNo))
                    {
                        vehTransDetails = _LstClsEwaybillDetails[0].VehNo;
                    }
                    if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].TransDoc))
                    {
                        // The result reads "vehicle & doc & date", or "doc & date" when no vehicle
                        // is given. With a vehicle but no document, only the vehicle is shown.
                        vehTransDetails = string.IsNullOrWhiteSpace(vehTransDetails) ? _LstClsEwaybillDetails[0].TransDoc + " & " + _LstClsEwaybillDetails[0].TransDate :
                            vehTransDetails + " & " + _LstClsEwaybillDetails[0].TransDoc + " & " + _LstClsEwaybillDetails[0].TransDate;
                    }
                    // The vehicle and transport text is encoded as a whole, so the "&" separators
                    // appear as encoded ampersands in the markup.
                    _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\">" + EncodeEWayBillText(vehTransDetails) + "</td>";
                    // The "From" place and "Entered Date" are filled only after a bill number
                    // exists.
                    if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWayBillNo))
                    {
                        _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].CusPlace) + "</td>";
                        _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\">" + EncodeEWayBillText(_LstClsEwaybillDetails[0].EWBGenDt) + "</td>";
                    }
                    else
                    {
                        _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\"></td>";
                        _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\"></td>";
                    }
                    _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\">" + EncodeEWayBillText(sGeneratedBy) + "</td>";
                    _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;border-right:none;padding:10px;\">-</td>";
                    _pdfHrml += "<td style=\"text-align:left;font-weight:normal;font-family:Arial;font-size:10px;border-right:1px solid black;border-left:none;padding:10px;\">-</td>";
                    _pdfHrml += " </tr></tbody>";
                    _pdfHrml += "</table>";
                    _pdfHrml += "</br>";
                    _pdfHrml += "</div>";
                    _pdfHrml += "</div>";

                    // The barcode and the bill number under it form the footer. It is printed only
                    // when a bill number exists.
                    if (!string.IsNullOrWhiteSpace(_LstClsEwaybillDetails[0].EWayBillNo))
                    {
                        _pdfHrml += "<div class=\"row\" style=\"margin-top:15px;\">";
                        _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"text-align:center;font-size:large;font-weight:bold;\"><img style='width:225px;height:50px;text-align:center;' src='" + _EWAYBILL_QRCode + "'></div></div></div>";
                        _pdfHrml += "<div class=\"row\"> <div class=\"col-xs-12 col-md-12 col-lg-12 col-sm-12\"><div style=\"text-align:center;font-size:large;font-size:small;font-weight:bold;\"> " + EncodeEWayBillText(_LstClsEwaybillDetails[0].EWayBillNo) + " </div></div></div>";
                        _pdfHrml += "</div>";
                    }
                    _pdfHrml += "<hr style=\"border-top:2px solid #b3b3b3;margin-bottom:4px;margin-top:4px;\" />";
                }
            }
            // This point returns HTML, possibly empty. The early exits above return either a log
            // file name or an empty string instead.
            return _pdfHrml;
            #endregion
        }

        /// <summary>
        /// Every value taken from data is HTML-encoded before it is put into the markup.
        /// </summary>
        private static string EncodeEWayBillText(object value)
        {
            // HtmlEncode with an object argument returns null for null, which string concatenation
            // prints as nothing. Other values are converted to text with the current culture
            // before encoding. A value that already implements IHtmlString is passed through
            // without encoding.
            return System.Web.HttpUtility.HtmlEncode(value);
        }

        #endregion
    }
}
