/*
 * Builds e-Way Bill JSON files for a voucher and returns where they were written. GenerateJson is
 * the posted entry point. With iAPI of -1 it calls GenerateEWBJson, which reads the voucher's
 * e-Way Bill rows, works out the business type, and patches customer and dispatch details. Those
 * details come from the session-held header and, when preferences allow, from e-Invoice data,
 * before the rows go to ClsTriggersW.GetJsonFilePath. Any other iAPI value builds a request JSON
 * through EWayBillAPIJSON and writes it to a temp folder directly. Both paths read the document
 * number, book and header from Session, so an earlier request must have stored them.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Returns one string that holds a JSON file path, the error text from GenerateEWBJson, or
        /// an empty string when nothing was produced, so callers must tell them apart by content.
        /// The sDocNumber and iBookNo arguments are replaced by Session values before use. Through
        /// Convert, a missing "DocNumber" entry becomes an empty string and a missing "iBook"
        /// becomes 0.
        /// </summary>
        [HttpPost]
        public string GenerateJson(int iCompanyId, int iVoucherType, string sDocNumber, int iBookNo, int iSubLedger, List<EWayBillHeader> _objEWBHeader, int iAPI)
        {
            string sPath = string.Empty;
            sDocNumber = Convert.ToString(Session["DocNumber"]);
            iBookNo = Convert.ToInt32(Session["iBook"]);
            string sFilePath = string.Empty;
            // An iAPI of -1 selects full generation, with the online and print flags passed as
            // false. Any other value builds a request JSON whose file label is picked from the
            // iAPI code below.
            if (iAPI == -1)
            {
                bool bOnline = false;
                bool bOnlineEWBPrint = false;
                string PrefGSTIN = string.Empty;
                string sErrorMsg = string.Empty;
                sFilePath = GenerateEWBJson(iCompanyId, true, iVoucherType, sDocNumber, iBookNo, iSubLedger, bOnline, bOnlineEWBPrint, ref PrefGSTIN, ref sErrorMsg);
                // A non-empty error message replaces the path, so the caller receives the message
                // text instead. With no message, the return value is whatever GenerateEWBJson
                // produced, which can itself be empty.
                if (!string.IsNullOrWhiteSpace(sErrorMsg))
                {
                    sFilePath = sErrorMsg;
                }
            }
            else
            {
                string FromStateCode = string.Empty;
                // Fills sPath and FromStateCode by reference and returns the origin data that
                // EWayBillAPIJSON consumes below. Only the first entry of _objEWBHeader is read or
                // changed here, so the list must hold at least one header.
                var objfromplaceandstatecode = GetFromPlaceAndStateCode(iCompanyId, iVoucherType, sDocNumber, iBookNo, true, ref sPath, ref FromStateCode);
                // Maps the display transport mode to its numeric code: "Road-Regular" and
                // "Road-ODC" become 1, "Rail" 2, "Air" 3, "Ship" and "Ship-ODC" 4. Any other text
                // leaves TransMode as it arrived with the request.
                if (_objEWBHeader[0].sTransMode == "Road-Regular" || _objEWBHeader[0].sTransMode == "Road-ODC") { _objEWBHeader[0].TransMode = 1; }
                else if (_objEWBHeader[0].sTransMode == "Rail") { _objEWBHeader[0].TransMode = 2; }
                else if (_objEWBHeader[0].sTransMode == "Air") { _objEWBHeader[0].TransMode = 3; }
                else if (_objEWBHeader[0].sTransMode == "Ship" || _objEWBHeader[0].sTransMode == "Ship-ODC") { _objEWBHeader[0].TransMode = 4; }
                // FromStateCode is cleared before being passed by reference again. The value set
                // by GetFromPlaceAndStateCode therefore does not carry into EWayBillAPIJSON or the
                // later GetLegalFileName call.
                FromStateCode = string.Empty;
                var sJson = EWayBillAPIJSON(iCompanyId, iVoucherType, sDocNumber, iBookNo, _objEWBHeader, iAPI, objfromplaceandstatecode, ref FromStateCode);
                // An empty JSON result skips writing, so the method returns an empty sFilePath.
                if (!string.IsNullOrEmpty(sJson))
                {
                    string sJsonName = string.Empty;
                    // Chooses the label used in the file name from the request code. iAPI values
                    // outside 0 to 4 leave it empty, which gives a name starting "eWaybill__"
                    // followed by the document number.
                    if (iAPI == 0)
                        sJsonName = "UpdateVehicle";
                    else if (iAPI == 1)
                        sJsonName = "Cancel";
                    else if (iAPI == 2)
                        sJsonName = "Reject";
                    else if (iAPI == 3)
                        sJsonName = "Updatetransporter";
                    else if (iAPI == 4)
                        sJsonName = "ExtendValidity";
                    // GetTempPath returns a path ending in a directory separator, so the folder
                    // sits directly inside the user's temp directory. The folder is created on
                    // first use.
                    var ljsonpath = System.IO.Path.GetTempPath() + "EWaybill JSON";
                    if (!System.IO.Directory.Exists(ljsonpath))
                    {
                        System.IO.Directory.CreateDirectory(ljsonpath);
                    }
                    // The time stamp carries only hours, minutes and seconds. For iAPI 1, document
                    // "SI12" at 14:05:09 the name before GetLegalFileName is
                    // "eWaybill_Cancel_SI12_140509".
                    string lFileName = "eWaybill_" + sJsonName + "_" + sDocNumber + "_" + DateTime.Now.ToString("HHmmss");
                    // GetLegalFileName receives FromStateCode by reference. When it returns an
                    // empty name, that reference value is what the log line below records.
                    lFileName = objBLGen.GetLegalFileName(lFileName, ref FromStateCode);
                    if (!string.IsNullOrEmpty(lFileName))
                    {
                        // This StreamWriter constructor overwrites an existing file of the same
                        // name. The using block disposes the writer before the path is assigned,
                        // so the file is closed by the time the caller gets the path.
                        using (StreamWriter lfile = new StreamWriter(ljsonpath + "\\" + lFileName + ".json"))
                        {
                            lfile.WriteLine(sJson);
                        }
                        sFilePath = ljsonpath + "\\" + lFileName + ".json";
                    }
                    else
                    {
                        // No file is written in this branch, and sFilePath stays empty for the
                        // caller.
                        FConvert.LogFile("EwayBill.log", DateTime.Now.ToString() + "ClsTriggersW:GetLegalFileName" + FromStateCode);
                    }
                }
            }
            return sFilePath;
        }
        #region EwayBill 
        /// <summary>
        /// Builds the e-Way Bill rows for one voucher and returns whatever GetJsonFilePath yields
        /// for them. It returns an empty string when the data table has no rows or the HSN check
        /// fails. Error text goes out through sErrorMsg, and the first row's preferred GSTIN goes
        /// out through PrefGSTIN. Most lookups report through the shared sMsg, which each later
        /// call overwrites.
        /// </summary>
        private string GenerateEWBJson(int iCompanyId, bool bEWayBillPopup, int iVoucherType, string sDocNumber, int iBookNo, int iSubLedger, bool bOnline, bool bOnlineEWBPrint, ref string PrefGSTIN, ref string sErrorMsg)
        {



            var sretStr = string.Empty;
            var sBType = string.Empty;
            string sMsg = string.Empty;
            // Passed as the second argument to GetBusinessType below; nothing in this method
            // changes it from 0.
            var TaxDecimalValue = 0;

            // The year id is used only for the preferences lookup further down.
            int iYearId = GetiYearID.iYearID;
            var ClsTriggerW = new ClsTriggersW();
            List<GSTFieldsMapping> lstFieldmapping = new List<GSTFieldsMapping>();
            EWayBillHeader objEwaybillheader = new EWayBillHeader();
            int iPin = 0;
            // Set when export rows take their customer PIN from the session header. Afterwards,
            // most e-Invoice buyer and shipping PIN assignments leave CustPIN alone.
            bool isValueFrom = false;
            // Set when the first row's business type is "EXP"; only then does the e-Invoice
            // export-port check run.
            bool isExport = false;
            // Set only in the export path when an export port exists and the export type is 0 or
            // 1. It makes the e-Invoice shipping address, city and PIN override the buyer values
            // on every row.
            bool isToPay = false;
            sMsg = string.Empty;
            // The export/import point PIN is read only when an e-Way Bill setup record exists with
            // a positive id. Otherwise iPin stays 0 and is passed as 0 to
            // GetEWayBillExcelJSONData.
            GSTEWayBill objEWayBill = objBLPreferences.GetEWayBill(iCompanyId, ref sMsg);
            if (objEWayBill != null && objEWayBill.iEWId > 0)
            {
                iPin = objEWayBill.iExpImpPointPIN;
            }
            // Without a session header a fresh EWayBillHeader is used, so its default field values
            // drive every later TransactionType and ExportType check.
            if (Session["objEwaybillHeader"] != null)
            {
                objEwaybillheader = (EWayBillHeader)Session["objEwaybillHeader"];
            }
            // The business type comes from the session header when it has one. Otherwise it comes
            // from the first row of the account-side lookup. An empty or null result leaves sBType
            // empty.
            if (string.IsNullOrWhiteSpace(objEwaybillheader.BusinessType))
            {
                List<ValidateAccount> lstvaliAct = new List<ValidateAccount>();
                if (iSubLedger > 0)
                {
                    // The id is passed as text. A positive iSubLedger uses sub-ledger data, so the
                    // book's account is not consulted in that case.
                    lstvaliAct = objBLGen.GetSubLedgerData(iCompanyId, iSubLedger.ToString(), ref sMsg);
                }
                else
                {
                    lstvaliAct = objBLGen.GetAccountData(iCompanyId, iBookNo.ToString(), ref sMsg);
                }

                if (lstvaliAct != null)
                {
                    if (lstvaliAct.Count > 0)
                    {
                        sBType = lstvaliAct[0].BusinessType;
                    }
                }
            }
            else
            {
                sBType = objEwaybillheader.BusinessType;
            }

            // Fetches voucher types for the listed base types. Membership of iVoucherType in this
            // list decides whether the voucher takes the base path, which uses an empty business
            // type for the mapping lookup.
            List<IDName> lstVTypes = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref sMsg, iCompanyId);
            if (lstVTypes == null)
            {
                // A null result is logged together with the lookup's message.
                FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] GenerateEWBJson : " + sMsg);
            }

            bool isBaseVoucher = lstVTypes.Where(x => x.ID == iVoucherType).Count() > 0;
            if (!isBaseVoucher)
            {
                // For other voucher types without a header business type, the sources are tried in
                // order. First comes the section name when exactly one e-Way Bill section mapping
                // matches. Next comes the value from GetBusinessType, used only when
                // GetBusinessTypeFrom returns 0 and the "BusinessTypes" field is active. If
                // neither applies, the value found earlier from account data stays.
                if (string.IsNullOrWhiteSpace(objEwaybillheader.BusinessType))
                {
                    List<VoucherMapping> lstdata = new BLPreferences().GetSectionsDataforEwayBill(iCompanyId, ref sMsg); //get section name
                    // The count must be exactly 1. With two sections mapped to the same voucher
                    // type, the section name is not used and the later checks decide.
                    if (lstdata.Where(x => x.iVoucherType == iVoucherType).Count() == 1)
                    {
                        sBType = lstdata.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName; //Vouchertype is same
                    }
                    else
                    {
                        // Any result other than 0 keeps sBType as found earlier from the account
                        // or sub-ledger data.
                        int exists = objBLPreferences.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref sMsg);  // Check Column is selected .
                        if (exists == 0)
                        {
                            var validate = objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref sMsg);// check field is active or not in fields
                            if (validate)
                            {
                                string sVType = objBLGen.GetBusinessType(iVoucherType, TaxDecimalValue, ref sMsg);
                                if (!string.IsNullOrEmpty(sVType))
                                {
                                    sBType = sVType;
                                }
                            }
                        }
                    }
                }
                else
                {
                    sBType = objEwaybillheader.BusinessType;
                }
                // An ExportType of 4 in the session header forces the "EXP" business type over
                // every source above, before the field mapping is fetched for it.
                if(objEwaybillheader.ExportType == 4)
                {
                    sBType = "EXP";
                }
                lstFieldmapping = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, sBType, ref sMsg);
            }
            else
            {
                sBType = "";
                lstFieldmapping = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, "", ref sMsg);
            }

            GSTPreferences objpreferences = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sMsg);
            var iShipToAdd = 0;
            // The separate ship-to master id is passed on only when three things hold: shipping
            // details mode is 1, a positive master id is configured, and GSTIN validation on that
            // master is on. Otherwise 0 is sent.
            if (objpreferences.iShippingDetails == 1 && objpreferences.iShipAddIsASeperateMaster > 0 && objpreferences.bShipMasterValidateGSTIN)
            {
                iShipToAdd = objpreferences.iShipAddIsASeperateMaster;
            }
            // Returns the voucher's e-Way Bill data as a table. An empty table skips everything
            // below, and the method then returns an empty string.
            DataTable lsdt = objBLPreferences.GetEWayBillExcelJSONData(iCompanyId, true, iVoucherType, sDocNumber, sBType, objpreferences, 0, 0, "", "", ref sMsg, iPin, false, false, iShipToAdd, 0, false);
            if (lsdt.Rows.Count > 0)
            {
                // ConvertToList maps each table row to an EWayBillExcelJSON. All later edits work
                // on this list, which is turned back into a table at the end.
                List<EWayBillExcelJSON> lstretEWayParam = objBLGen.ConvertToList<EWayBillExcelJSON>(lsdt);

                if (lstretEWayParam.Count > 0)
                {
                    // In the popup flow, at least one item must have an HSN that does not start
                    // with "99". For items with HSNs "9954" and "9983" nothing qualifies, so
                    // sErrorMsg is set and an empty string is returned before any file is made.
                    if (bEWayBillPopup)
                    {
                        //Load all item HSN
                        if (lstretEWayParam.Where(x => x.HSN.StartsWith("99") == false).Count() == 0)
                        {
                            sErrorMsg = "HSN code of at least one item should be of goods to generate e-Way Bill";
                            return sretStr;
                        }
                    }
                    // The preferred GSTIN is read from the first row only and handed back by
                    // reference.
                    PrefGSTIN = lstretEWayParam[0].PrefGSTIN;
                    //To Get Shipping details if here any shipping document than replace with the shipping details

                    if (lstretEWayParam[0].sBType == "EXP")
                    {
                        // Export is decided by the first row's business type. For transaction
                        // types 1 and 3, every row takes its customer PIN from the header. When
                        // both the header's export/import state code and name are set, every row
                        // also takes its customer state from them, with the code text converted
                        // through Convert.ToInt32.
                        isExport = true;
                        if (objEwaybillheader.TransactionType == 1 || objEwaybillheader.TransactionType == 3)
                        {
                            lstretEWayParam.ForEach(x =>
                            {
                                x.CustPIN = objEwaybillheader.PIN;
                            });
                            if (!string.IsNullOrWhiteSpace(objEwaybillheader.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objEwaybillheader.ExpImpState))
                            {
                                lstretEWayParam.ForEach(x =>
                                {
                                    x.CustStateCode = Convert.ToInt32(objEwaybillheader.ExpImpStateCode);
                                    x.CustState = objEwaybillheader.ExpImpState;
                                });
                            }
                            isValueFrom = true;
                        }
                    }
                    // Transaction types 2, 3 and 4 patch only the first row. Type 2 takes the
                    // ship-to city, PIN and state from the header and copies the preferred state
                    // into the actual preferred fields. The ship-to state id goes through
                    // GetStateTIN to become a code.
                    if (objEwaybillheader.TransactionType == 2)
                    {
                        lstretEWayParam[0].CustCity = objEwaybillheader.sShipToCity;
                        lstretEWayParam[0].CustPIN = objEwaybillheader.sShipToPin;
                        lstretEWayParam[0].ActualCustStateCode = Convert.ToInt32(objBLGen.GetStateTIN(Convert.ToInt32(objEwaybillheader.iShipToState)));
                        lstretEWayParam[0].ActualCustState = objEwaybillheader.sShipToState;
                        lstretEWayParam[0].ActualPrefStateCode = lstretEWayParam[0].PrefStateCode;
                        lstretEWayParam[0].ActualPrefStateName = lstretEWayParam[0].PrefStateName;
                    }
                    // Type 3 keeps the customer state as the actual customer state and takes the
                    // dispatch-from city, PIN and state from the header.
                    if (objEwaybillheader.TransactionType == 3)
                    {
                        lstretEWayParam[0].ActualCustStateCode = lstretEWayParam[0].CustStateCode;
                        lstretEWayParam[0].ActualCustState = lstretEWayParam[0].CustState;
                        lstretEWayParam[0].PrefCity = objEwaybillheader.sDispatchFromCity;
                        lstretEWayParam[0].PrefPIN = objEwaybillheader.sDispatchFromPin;
                        lstretEWayParam[0].ActualPrefStateCode = Convert.ToInt32(objBLGen.GetStateTIN(Convert.ToInt32(objEwaybillheader.iDispatchFromState)));
                        lstretEWayParam[0].ActualPrefStateName = objEwaybillheader.sDispatchFromState;
                    }
                    // Type 4 combines both: ship-to values fill the customer side and
                    // dispatch-from values fill the preferred side.
                    if (objEwaybillheader.TransactionType == 4)
                    {
                        lstretEWayParam[0].CustCity = objEwaybillheader.sShipToCity;
                        lstretEWayParam[0].CustPIN = objEwaybillheader.sShipToPin;
                        lstretEWayParam[0].ActualCustStateCode = Convert.ToInt32(objBLGen.GetStateTIN(Convert.ToInt32(objEwaybillheader.iShipToState)));
                        lstretEWayParam[0].ActualCustState = objEwaybillheader.sShipToState;
                        lstretEWayParam[0].PrefCity = objEwaybillheader.sDispatchFromCity;
                        lstretEWayParam[0].PrefPIN = objEwaybillheader.sDispatchFromPin;
                        lstretEWayParam[0].ActualPrefStateCode = Convert.ToInt32(objBLGen.GetStateTIN(Convert.ToInt32(objEwaybillheader.iDispatchFromState)));
                        lstretEWayParam[0].ActualPrefStateName = objEwaybillheader.sDispatchFromState;
                    }

                    // When preferences say e-Way Bill values come from the e-Invoice, rows are
                    // overwritten again with e-Invoice data. This needs three things: the voucher
                    // type has an e-Invoice mapping, it appears among e-Invoice vouchers, and its
                    // first matching mapping is neither iVType 2 nor a "CN-Purchase" or
                    // "DN-Purchase" section.
                    if (objpreferences.bEWBValuesFromEINV)
                    {
                        BLEInvoice objBLEinv = new BLEInvoice();
                        List<EInvoice> lstEnabled = objBLPreferences.GetEInvoiceMappingDetails(iCompanyId, ref sMsg);
                        if (lstEnabled.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                        {
                            List<VoucherMapping> lstEVoucher = objBLEinv.GetEInvoiceVouchers(iCompanyId, ref sMsg);
                            if (lstEVoucher.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                // The first matching voucher mapping decides; later matches are
                                // ignored.
                                VoucherMapping objBase = lstEVoucher.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                if (objBase.iVType != 2 && objBase.sSectionName != "CN-Purchase" && objBase.sSectionName != "DN-Purchase")
                                {
                                    // The filter limits e-Invoice section details to the listed
                                    // iBDSIPRE values. An empty or null result skips all e-Invoice
                                    // overrides.
                                    string sWhere = "AND (iBDSIPRE IN (1,2,3,8,7))";
                                    List<EInvoiceMapping> lstEInvMap = objBLEinv.GetEInvoiceSectionDetails(iCompanyId, iVoucherType, sWhere, ref sMsg);
                                    if (lstEInvMap != null && lstEInvMap.Count > 0)
                                    {
                                        EInvoice objEinv = new EInvoice();
                                        objEinv.iVoucherType = iVoucherType;
                                        objEinv.sVoucherNo = sDocNumber;
                                        objEinv.EInvoiceMapping = lstEInvMap;
                                        // Only the first returned record, lstEInv[0], is used for
                                        // every row below.
                                        List<EInvoiceEWayBillData> lstEInv = objBLEinv.GetEWayBillValuesFromEInvoice(iCompanyId, objEinv, ref sMsg);
                                        if (lstEInv != null && lstEInv.Count > 0)
                                        {
                                            //Shipping state
                                            int iTempValue = 0;
                                            // These hold state codes looked up from the shipping
                                            // and dispatch state names. They are used below for
                                            // the actual customer and preferred state codes and
                                            // stay 0 when the name is blank.
                                            int iTempValue1 = 0;
                                            if (!string.IsNullOrWhiteSpace(lstEInv[0].ShippingStcd))
                                                iTempValue = objBLGen.GetStateTINFromName(lstEInv[0].ShippingStcd);
                                            //Dispatch state
                                            if (!string.IsNullOrWhiteSpace(lstEInv[0].DispatchStcd))
                                                iTempValue1 = objBLGen.GetStateTINFromName(lstEInv[0].DispatchStcd);
                                            if (isExport)
                                            {
                                                // The voucher's export type text is parsed into
                                                // iExportType. Text that does not parse leaves it 0,
                                                // which is handled the same as type 0 below.
                                                sMsg = string.Empty;
                                                int iExportType = 0;
                                                string sExportType = objBLGen.GetExportTypeValue(iVoucherType, sDocNumber, ref sMsg);
                                                if (Int32.TryParse(sExportType, out iExportType))
                                                {
                                                }
                                                string sExportPort = lstEInv[0].ExportPort;
                                                // Export overrides apply only for transaction types
                                                // 1 and 3 with a non-empty export port and export
                                                // type 0 or 1. They set isToPay and rewrite the
                                                // customer PIN and state on every row.
                                                if (objEwaybillheader.TransactionType == 1 || objEwaybillheader.TransactionType == 3)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sExportPort))
                                                    {
                                                        if (iExportType == 0 || iExportType == 1)
                                                        {
                                                            isToPay = true;
                                                            string sPin = string.Empty;
                                                            if (!string.IsNullOrWhiteSpace(lstEInv[0].ShippingPin))
                                                            {
                                                                // Spaces are removed from the shipping PIN, so "123
                                                                // 456" becomes "123456", before it is stored on
                                                                // every row. A blank shipping PIN leaves sPin empty
                                                                // and the rows keep their PIN.
                                                                sPin = lstEInv[0].ShippingPin.Replace(" ", "");
                                                                lstretEWayParam.ForEach(x =>
                                                                {
                                                                    x.CustPIN = sPin;
                                                                });
                                                            }
                                                            int iPinCode = 0;
                                                            // A PIN that does not parse leaves iPinCode at 0,
                                                            // which then goes through the lookup branch below.
                                                            if (Int32.TryParse(sPin, out iPinCode))
                                                            {
                                                            }
                                                            string sPinState = string.Empty;
                                                            // Any PIN other than 999999 is resolved to a state
                                                            // through GetState_fromPin. Every row then gets that
                                                            // state's code as customer state code and place of
                                                            // supply. A blank lookup leaves the rows unchanged.
                                                            // The value 999999 instead sets code 99 and the name
                                                            // GetStatename returns for it.
                                                            if (iPinCode != 999999)
                                                            {
                                                                BLPreferences objpre = new BLPreferences();
                                                                sPinState = objBLGen.GetState_fromPin(iPinCode);
                                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                                {
                                                                    // The looked-up state name is mapped to a code, and
                                                                    // GetStatename supplies the name stored on the rows.
                                                                    // CustState therefore holds that returned name, not
                                                                    // the PIN lookup's text.
                                                                    int iStateTempValue = objBLGen.GetStateTINFromName(sPinState);
                                                                    string sStateName = objBLGen.GetStatename(iStateTempValue);
                                                                    lstretEWayParam.ForEach(x =>
                                                                    {
                                                                        x.CustStateCode = iStateTempValue;
                                                                        x.CustState = sStateName;
                                                                        x.VouPlaceofSupplyCode = iStateTempValue.ToString();
                                                                    });
                                                                }
                                                            }
                                                            else
                                                            {
                                                                sPinState = objBLGen.GetStatename(99);
                                                                if (!string.IsNullOrWhiteSpace(sPinState))
                                                                {
                                                                    lstretEWayParam.ForEach(x =>
                                                                    {
                                                                        x.CustStateCode = 99;
                                                                        x.CustState = sPinState;
                                                                        x.VouPlaceofSupplyCode = "99";
                                                                    });
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //Check shipping popup
                                            foreach (EWayBillExcelJSON obj in lstretEWayParam)
                                            {
                                                //Seperate
                                                if (objpreferences.iShippingDetails == 2 || (objpreferences.iShippingDetails == 1 && objpreferences.iShipAddIsASeperateMaster > -1))
                                                {
                                                    // Rows take the separate-master branch when shipping
                                                    // details mode is 2, or mode 1 with
                                                    // iShipAddIsASeperateMaster above -1. Otherwise the
                                                    // common branch fills buyer values. The flag below
                                                    // turns true only if the buyer shipping master's
                                                    // name equals "NA".
                                                    bool isShipMasterValidateGSTIN = false;
                                                    int iMasterID = 0;
                                                    // The table name comes from the configured master
                                                    // id. A blank name leaves isShipMasterValidateGSTIN
                                                    // false, so the shipping-master fields are used.
                                                    string sBuyerShippingTableName = objBLGen.GetMasterTableName(iCompanyId, objpreferences.iShipAddIsASeperateMaster, ref sMsg);
                                                    if (!string.IsNullOrWhiteSpace(sBuyerShippingTableName))
                                                    {
                                                        int imasterbuyerShippingId = 0;
                                                        // The buyer shipping master id arrives as text. A
                                                        // blank or non-numeric value leaves it 0 and skips
                                                        // the name lookup.
                                                        if (!string.IsNullOrEmpty(lstEInv[0].BuyerShippingMasterId) && int.TryParse(lstEInv[0].BuyerShippingMasterId, out iMasterID))
                                                        {
                                                            imasterbuyerShippingId = iMasterID;
                                                        }
                                                        if (imasterbuyerShippingId > 0)
                                                        {
                                                            string sMasterName = objBLGen.GetMasterName(iCompanyId, sBuyerShippingTableName, imasterbuyerShippingId, ref sMsg);
                                                            if (sMasterName == "NA")
                                                            {
                                                                isShipMasterValidateGSTIN = true;
                                                            }
                                                        }
                                                    }
                                                    // With the "NA" master, rows take buyer fields as in
                                                    // the common branch. A customer GSTIN of "URP" is
                                                    // never replaced. Blank e-Invoice values become
                                                    // empty strings, except the trade name, which is
                                                    // copied only when non-blank.
                                                    if (isShipMasterValidateGSTIN)
                                                    {
                                                        if (obj.CustGSTIN != "URP")
                                                            obj.CustGSTIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerGstin) ? "" : lstEInv[0].BuyerGstin;
                                                        if (!string.IsNullOrWhiteSpace(lstEInv[0].BuyerTrdNm))
                                                             obj.CustName = lstEInv[0].BuyerTrdNm;
                                                        obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].BuyerAddr1) ? "" : lstEInv[0].BuyerAddr1;
                                                        obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].BuyerAddr2) ? "" : lstEInv[0].BuyerAddr2;
                                                        obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].BuyerLoc) ? "" : lstEInv[0].BuyerLoc;
                                                        // CustPIN is kept when the export path already set
                                                        // it from the header.
                                                        if (!isValueFrom)
                                                            obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerPin) ? "" : lstEInv[0].BuyerPin;
                                                        // The isToPay step runs last, so shipping address,
                                                        // city and PIN replace the buyer values just
                                                        // written. This includes the PIN even when
                                                        // isValueFrom is set.
                                                        if (isToPay)
                                                        {
                                                            obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr1) ? "" : lstEInv[0].ShippingAddr1;
                                                            obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr2) ? "" : lstEInv[0].ShippingAddr2;
                                                            obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].ShippingLoc) ? "" : lstEInv[0].ShippingLoc;
                                                            obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].ShippingPin) ? "" : lstEInv[0].ShippingPin;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The GSTIN source depends on the mode. Mode 2 takes
                                                        // the buyer GSTIN. Mode 1 with shipping-master
                                                        // validation takes the shipping GSTIN only when
                                                        // present. Otherwise the row keeps its GSTIN.
                                                        if (obj.CustGSTIN != "URP")
                                                        {
                                                            if (objpreferences.iShippingDetails == 2)
                                                                obj.CustGSTIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerGstin) ? "" : lstEInv[0].BuyerGstin;
                                                            else if (objpreferences.bShipMasterValidateGSTIN)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingGstin))
                                                                {
                                                                    obj.CustGSTIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingGstin) ? "" : lstEInv[0].BuyerShippingGstin;
                                                                }
                                                            }
                                                        }
                                                        // The name comes from the shipping trade name when
                                                        // the shipping master validates GSTIN, and from the
                                                        // buyer trade name otherwise. A blank source keeps
                                                        // the current name.
                                                        if (objpreferences.bShipMasterValidateGSTIN)
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingTrdNm))
                                                                obj.CustName = lstEInv[0].BuyerShippingTrdNm;
                                                        }
                                                        else
                                                        {
                                                            if (!string.IsNullOrWhiteSpace(lstEInv[0].BuyerTrdNm))
                                                            {
                                                                obj.CustName = lstEInv[0].BuyerTrdNm;
                                                            }
                                                        }
                                                        // Address and city always come from the buyer
                                                        // shipping fields here, with blank ones becoming
                                                        // empty strings.
                                                        obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingAddr1) ? "" : lstEInv[0].BuyerShippingAddr1;
                                                        obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingAddr2) ? "" : lstEInv[0].BuyerShippingAddr2;
                                                        obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingLoc) ? "" : lstEInv[0].BuyerShippingLoc;
                                                        if (!isValueFrom)
                                                            obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerShippingPin) ? "" : lstEInv[0].BuyerShippingPin;
                                                        if (isToPay)
                                                        {
                                                            obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr1) ? "" : lstEInv[0].ShippingAddr1;
                                                            obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr2) ? "" : lstEInv[0].ShippingAddr2;
                                                            obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].ShippingLoc) ? "" : lstEInv[0].ShippingLoc;
                                                            obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].ShippingPin) ? "" : lstEInv[0].ShippingPin;
                                                        }
                                                    }
                                                }
                                                else//Common
                                                {
                                                    // Common mode fills customer fields from the buyer
                                                    // section of the e-Invoice, following the same
                                                    // "URP", PIN and isToPay rules as the separate
                                                    // branch.
                                                    if (obj.CustGSTIN != "URP")
                                                        obj.CustGSTIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerGstin) ? "" : lstEInv[0].BuyerGstin;
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].BuyerTrdNm))
                                                         obj.CustName = lstEInv[0].BuyerTrdNm;
                                                    obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].BuyerAddr1) ? "" : lstEInv[0].BuyerAddr1;
                                                    obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].BuyerAddr2) ? "" : lstEInv[0].BuyerAddr2;
                                                    obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].BuyerLoc) ? "" : lstEInv[0].BuyerLoc;
                                                    if (!isValueFrom)
                                                        obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].BuyerPin) ? "" : lstEInv[0].BuyerPin;
                                                    if (isToPay)
                                                    {
                                                        obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr1) ? "" : lstEInv[0].ShippingAddr1;
                                                        obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr2) ? "" : lstEInv[0].ShippingAddr2;
                                                        obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].ShippingLoc) ? "" : lstEInv[0].ShippingLoc;
                                                        obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].ShippingPin) ? "" : lstEInv[0].ShippingPin;
                                                    }
                                                }
                                                // Transaction types 2 and 4 apply the e-Invoice
                                                // shipping section last, over anything set above.
                                                // Address lines are replaced only when non-blank,
                                                // while the city always is. With a shipping state
                                                // name the actual customer state code uses
                                                // iTempValue; without one it copies the row's
                                                // customer state.
                                                if (objEwaybillheader.TransactionType == 2 || objEwaybillheader.TransactionType == 4)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr1))
                                                        obj.CustAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr1) ? "" : lstEInv[0].ShippingAddr1;
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr2))
                                                        obj.CustAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].ShippingAddr2) ? "" : lstEInv[0].ShippingAddr2;
                                                    obj.CustCity = string.IsNullOrWhiteSpace(lstEInv[0].ShippingLoc) ? "" : lstEInv[0].ShippingLoc;
                                                    // Unlike the address lines, the PIN still respects
                                                    // isValueFrom here, so export rows keep the header
                                                    // PIN.
                                                    if (!isValueFrom) obj.CustPIN = string.IsNullOrWhiteSpace(lstEInv[0].ShippingPin) ? "" : lstEInv[0].ShippingPin;
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].ShippingStcd))
                                                    {
                                                        obj.ActualCustStateCode = iTempValue;
                                                        obj.ActualCustState = string.IsNullOrWhiteSpace(lstEInv[0].ShippingStcd) ? "" : lstEInv[0].ShippingStcd;
                                                    }
                                                    else
                                                    {
                                                        obj.ActualCustStateCode = obj.CustStateCode;
                                                        obj.ActualCustState = obj.CustState;
                                                    }
                                                }
                                                // Types 3 and 4 do the same on the dispatch side
                                                // from the e-Invoice dispatch section. Here the PIN
                                                // is written regardless of isValueFrom. A missing
                                                // dispatch state falls back to the row's preferred
                                                // state.
                                                if (objEwaybillheader.TransactionType == 3 || objEwaybillheader.TransactionType == 4)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].DispatchAddr1))
                                                        obj.PrefAddress1 = string.IsNullOrWhiteSpace(lstEInv[0].DispatchAddr1) ? "" : lstEInv[0].DispatchAddr1;
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].DispatchAddr2))
                                                        obj.PrefAddress2 = string.IsNullOrWhiteSpace(lstEInv[0].DispatchAddr2) ? "" : lstEInv[0].DispatchAddr2;
                                                    obj.PrefCity = string.IsNullOrWhiteSpace(lstEInv[0].DispatchLoc) ? "" : lstEInv[0].DispatchLoc;
                                                    obj.PrefPIN = string.IsNullOrWhiteSpace(lstEInv[0].DispatchPin) ? "" : lstEInv[0].DispatchPin;
                                                    if (!string.IsNullOrWhiteSpace(lstEInv[0].DispatchStcd))
                                                    {
                                                        obj.ActualPrefStateCode = iTempValue1;
                                                        obj.ActualPrefStateName = string.IsNullOrWhiteSpace(lstEInv[0].DispatchStcd) ? "" : lstEInv[0].DispatchStcd;
                                                    }
                                                    else
                                                    {
                                                        obj.ActualPrefStateCode = obj.PrefStateCode;
                                                        obj.ActualPrefStateName = obj.PrefStateName;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The patched list is converted back to a table and passed to GetJsonFilePath with
                // the online flags, and its result becomes the return value. This runs whenever
                // the data table had rows, even if the converted list was empty.
                DataTable dt = objBLGen.ToDataTable<EWayBillExcelJSON>(lstretEWayParam);
                sretStr = ClsTriggerW.GetJsonFilePath(iCompanyId, dt, sDocNumber, bOnline, bOnlineEWBPrint);
            }
            // sretStr is empty unless GetJsonFilePath ran.
            return sretStr;
        }
        #endregion
    }
}
