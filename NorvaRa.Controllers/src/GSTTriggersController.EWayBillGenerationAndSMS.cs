/*
 * Builds, submits and prints e-way bills for a voucher document, and sends an SMS about the
 * result. GetFromPlaceAndStateCode resolves the business type and loads the document's e-way bill
 * rows. It overlays values from the session header and validates the rows, then asks the e-way
 * bill layer for the from-place and state code. GenerateEWB checks for an existing e-way bill,
 * builds the JSON, picks credentials, calls the API and renders a printable view from the response
 * and the payload. All actions rely on session keys set by earlier requests, such as
 * "objEwaybillHeader", "DocNumber", "iBook", "iFATag" and "CDID".
 */
namespace NorvaRa.Controllers {
    using DotNet.Highcharts;
    using FControls;
    using IDName = Focus.Common.DataStructs.IdNamePair;
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using DradeVel.IXVEBEX;
    using Focus.GSTN.API.Models.EWayBill;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO.Compression;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    public partial class GSTTriggersController : Controller {

        /// <summary>
        /// Returns the place and state code for the document's e-way bill. On every early exit it
        /// returns an empty pair; it returns null when the final lookup fails. PrefGSTIN is written
        /// only when data rows are found. Exceptions are not rethrown: the message goes to
        /// strErrMsg and the current match is returned.
        /// </summary>
        private IDName GetFromPlaceAndStateCode(int iCompanyId, int iVoucherType, string sDocNumber, int iBookNo, bool bOnline, ref string PrefGSTIN, ref string strErrMsg) {
            IDName match = new IDName();
            try {
                string strFilePath = string.Empty, strBusinessType = string.Empty, strMsg = string.Empty, sViolationMessage = string.Empty;
                int iErrorCount = 0;
                int iYearId = GetiYearID.iYearID;
                ClsTriggersW objClsTriggersW = new ClsTriggersW();
                List<GSTFieldsMapping> lstFieldMapping = new List<GSTFieldsMapping>();
                EWayBillHeader objHeaderDetails = new EWayBillHeader();
                // The header is optional; without it a default header is used, so ExportType, PIN
                // and the export/import state overrides keep their default values.
                if (Session["objEwaybillHeader"] != null) {
                    objHeaderDetails = (EWayBillHeader)Session["objEwaybillHeader"];
                }
                // Only the first account returned for the book number supplies the business type;
                // a null or empty list leaves it empty.
                List<ValidateAccount> lstAccount = objBLGen.GetAccountData(iCompanyId, iBookNo.ToString(), ref strMsg);// to get Account type from account master.
                if (lstAccount != null) {
                    if (lstAccount.Count > 0) {
                        strBusinessType = lstAccount[0].BusinessType;
                    }
                }

                // A section name replaces the account's business type only when exactly one
                // section is mapped to this voucher type; zero or several matches keep the earlier
                // value.
                List<VoucherMapping> lstSections = new BLPreferences().GetSectionsDataforEwayBill(iCompanyId, ref strMsg);
                if (lstSections.Where(x => x.iVoucherType == iVoucherType).Count() == 1) {
                    strBusinessType = lstSections.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                }
                List<IDName> lstVtypes = objBLGen.GetVTypesByBaseVType("6400,1792,2048", ref strMsg, iCompanyId);
                if (lstVtypes == null) {
                    FConvert.LogFile("Focus8GSTEWayBill.log", DateTime.Now.ToString() + " [ClsDradeVel] GetFromPlaceAndStateCode : " + strMsg);
                }
                // Voucher types not in the list for the given base types go through business-type
                // resolution. Types in the list always use an empty business type.
                if (lstVtypes.Where(x => x.ID == iVoucherType).Count() <= 0) {
                    int iBusinessTypeFrom = objBLPreferences.GetBusinessTypeFrom(iCompanyId, iVoucherType, ref strMsg);
                    // The voucher's own BusinessTypes field is read only when the preference
                    // returns 0, and only a non-empty value replaces the current business type.
                    if (iBusinessTypeFrom == 0) {
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVoucherType, "BusinessTypes", 1, ref strMsg)) {
                            string sBType = objBLGen.GetBusinessType(iVoucherType, iErrorCount, ref strMsg);
                            if (!string.IsNullOrEmpty(sBType)) {
                                strBusinessType = sBType;
                            }
                        }
                    }
                    // Export type 4 forces the business type to "EXP" and overrides every earlier
                    // step, but only in this branch.
                    if (objHeaderDetails.ExportType == 4) {
                        strBusinessType = "EXP";
                    }
                    lstFieldMapping = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, strBusinessType, ref strMsg);
                }
                else {
                    strBusinessType = "";
                    lstFieldMapping = objBLPreferences.GetVoucherMappingDatabyVtBt(iCompanyId, iVoucherType, "", ref strMsg);

                }
                // strType carries the resolved business type into the data query below.
                string strType = strBusinessType;

                GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref strMsg);
                int iShipGSTIN = 0;
                iShipGSTIN = 0;
                // iShipGSTIN stays 0 unless all three shipping preferences hold; it then carries
                // the separate ship-address master setting into the query.
                if (objPref.iShippingDetails == 1 && objPref.iShipAddIsASeperateMaster > 0 && objPref.bShipMasterValidateGSTIN) {
                    iShipGSTIN = objPref.iShipAddIsASeperateMaster;

                }
                GSTEWayBill objEWayBill = objBLPreferences.GetEWayBill(iCompanyId, ref strMsg);

                DataTable dt = objBLPreferences.GetEWayBillExcelJSONData(iCompanyId, true, iVoucherType, sDocNumber, strType, objPref, 0, 0, "", "", ref strMsg, objEWayBill.iExpImpPointPIN, false, false, iShipGSTIN, 0, false);
                // With no rows, match stays the empty pair created at the start.
                if (dt.Rows.Count > 0) {
                    List<EWayBillExcelJSON> lstJSonData = objBLGen.ConvertToList<EWayBillExcelJSON>(dt);
                    if (lstJSonData.Count > 0) {
                        // Session header values take precedence over the first row's PIN. They
                        // also replace its state, but only when both the code and the name are
                        // present. For example, a code of "27" with a state name gives
                        // CustStateCode 27. A non-numeric code throws and ends in the catch below.
                        lstJSonData[0].CustPIN = objHeaderDetails.PIN;
                        PrefGSTIN = objHeaderDetails.PrefGSTIN;
                        if (!string.IsNullOrWhiteSpace(objHeaderDetails.ExpImpStateCode) && !string.IsNullOrWhiteSpace(objHeaderDetails.ExpImpState)) {
                            lstJSonData[0].CustStateCode = Convert.ToInt32(objHeaderDetails.ExpImpStateCode);
                            lstJSonData[0].CustState = objHeaderDetails.ExpImpState;
                        }
                        // Only rows without their own PrefGSTIN receive the header value, so a
                        // GSTIN already on a row wins.
                        if (!string.IsNullOrEmpty(PrefGSTIN)) {
                            foreach (EWayBillExcelJSON item in lstJSonData) {
                                if (string.IsNullOrWhiteSpace(item.PrefGSTIN)) {
                                    item.PrefGSTIN = PrefGSTIN;
                                }
                            }
                        }
                    }
                    string sViolationMsg = string.Empty;
                    bool IsTcsTdsConfigured = false;
                    strFilePath = objClsTriggersW.GetJsonFilePath(iCompanyId, dt, sDocNumber,  bOnline, false);
                    // Validation problems come back in sViolationMsg. IsTcsTdsConfigured is set
                    // here and passed on to the place lookup.
                    List<EWayBillExcelJSON> EWayBillJSonData = new BLEWaybill().GenerateJSONandExcelData(lstJSonData, false, false, ref strMsg, ref sViolationMsg, ref IsTcsTdsConfigured, true);
                    // When validation reports violations, no lookup happens and the empty pair is
                    // returned.
                    if (!string.IsNullOrEmpty(sViolationMsg)) {
                        string path = "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                    }
                    else if (EWayBillJSonData != null && EWayBillJSonData.Count > 0) {
                        // A null result is logged only when strMsg has text; null is still
                        // returned, so callers must handle it.
                        match = new BLEWaybill().GetEWayBillFromPlaceAndStateCode(EWayBillJSonData, IsTcsTdsConfigured, false, bOnline,ref strMsg);
                        if (match == null) {
                            if (!string.IsNullOrEmpty(strMsg)) {
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GetFromPlaceAndStateCode - GetEWayBillFromPlaceAndStateCode " + strMsg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // The log line records only the method name; the exception text reaches the caller
                // through strErrMsg.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GetFromPlaceAndStateCode");
                strErrMsg = ex.Message;
            }
            return match;
        }
       
        /// <summary>
        /// Returns the pincode found for the state name and PIN as {pinstate: n}; GET requests are
        /// allowed.
        /// </summary>
        public JsonResult GetPincodefromState(string StateName, string PIN)
        {
            int pincode = objBLGen.GetPincode_fromState(StateName, PIN);
              return Json(new  {pinstate=pincode}, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns a plain status string rather than JSON. The content "SMS" means "use the message
        /// stored in the session header"; any other text is sent as given.
        /// </summary>
        [HttpPost]
        public string SendSMS(int CompanyId,string SMSContent) {
            string strJson = string.Empty;
            string sSMSURL = objBLGen.SMSUrl();
            string strMsg = string.Empty,strMobileNumber = string.Empty;
            GSTEWayBill objEWayBill = new GSTEWayBill();
            EWayBillHeader objHeaderDetails = new EWayBillHeader();

            // The e-way bill settings record decides which mobile number, if any, receives the
            // message.
            objEWayBill = objBLPreferences.GetEWayBill(CompanyId, ref strMsg);
            if(SMSContent == "SMS")
            {               
                if (Session["objEwaybillHeader"] != null)
                {
                    objHeaderDetails = (EWayBillHeader)Session["objEwaybillHeader"];
                }
                SMSContent = objHeaderDetails.SMSMessage;
            }
              
            if (objEWayBill != null)
            {
                // A number is taken only when a settings record exists (iEWId > 0) and
                // iSendMsgType is 1. Type 2, other types or no record leave it empty, so the
                // request stops at the mobile-number check.
                if (objEWayBill.iEWId > 0)
                {
                    if (objEWayBill.iSendMsgType == 1)
                    {
                        strMobileNumber = objEWayBill.sMobileNo;
                    }
                    else if (objEWayBill.iSendMsgType == 2)
                    {
                        strMobileNumber = string.Empty;
                    }
                }
            }
            // Checks run in order (URL, mobile number, content) and the first failure is returned,
            // so a missing URL is reported even when other values are also missing.
            if (string.IsNullOrEmpty(sSMSURL))
            {
                strJson = "SMS URL can not be empty (Define URL in configuration settings).";
                return strJson;
            }
            else if (string.IsNullOrEmpty(strMobileNumber))
            {
                strJson = "Mobile number can not be empty.";
                return strJson;
            }
            else if (string.IsNullOrEmpty(SMSContent))
            {
                strJson = "SMS message can not be empty.";
                return strJson;
            }
            else
            {
                // A true result returns the success text; false returns an empty string with no
                // message.
                bool result = objBLGen.SendGSTSMS(sSMSURL, strMobileNumber, SMSContent);
                if (result)
                {
                    strJson = "E-Way bill generated and sms sent successfully.";
                    return strJson;
                }
                else
                    return strJson;
            }
        }

        /// <summary>
        /// Returns JSON with status 1 and the error text in valError, or status 2 with the rendered
        /// print view in valError and a success message in valSuccess. The sDocNumber and iBookNo
        /// arguments are replaced by session values.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateEWB(int iCompanyId, int iVoucherType, string sDocNumber, int iBookNo, int iSubLedger)
        {
            Focus.GSTN.API.Models.EWayBill.PrintEWB objEWayBill = new PrintEWB();
            string sGSTIN = string.Empty, sView = string.Empty;
            // Missing session keys give an empty document number and book 0, because Convert turns
            // null into "" and 0.
            sDocNumber = Convert.ToString(Session["DocNumber"]);
            iBookNo = Convert.ToInt32(Session["iBook"]);
            try
            {
                string sMsg = string.Empty;
                var ist = new BLEInvoice().GetGenEInvoiceData(iCompanyId, iVoucherType, sDocNumber, ref sMsg);
                // A stored e-way bill number for the document stops generation, so the same
                // document is never submitted twice through this action.
                if (!string.IsNullOrWhiteSpace(ist.sEWayBillNo))
                {
                    return Json(new { valError = "E-way bill(s) are already generated for the same document number.", status = 1 }, JsonRequestBehavior.AllowGet);
                }

                // Builds the request JSON and writes the supplier GSTIN into sGSTIN; on failure
                // the text is empty and sMsg explains why.
                string generatedJSON = GenerateEWBJson(iCompanyId, true, iVoucherType, sDocNumber, iBookNo, iSubLedger, true, false, ref sGSTIN, ref sMsg);
                if (!string.IsNullOrWhiteSpace(generatedJSON))
                {
                    // A result containing ".log" is treated as an error message that points to a
                    // log file, not as JSON, and is returned to the client.
                    if (generatedJSON.Contains(".log"))
                    {
                        return Json(new { valError = generatedJSON, status = 1 }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        string sTransType = "GENEWAYBILL", transDocNumber ="Generate E Way Bill";

                        if (!string.IsNullOrEmpty(generatedJSON))
                        {
                            string sErrorMsg = string.Empty;
                            // objPref is the controller field, refreshed here. A tag of 0 or less
                            // uses the company-level e-way bill credentials. Otherwise the tag
                            // credentials are used together with the FA tag from the session,
                            // which defaults to 0.
                            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, GetiYearID.iYearID, ref sErrorMsg);
                            GSTEWayBill objEWayBill1 = new GSTEWayBill();
                            if (objPref.iTag <= 0)
                            {
                                objEWayBill1 = objBLPreferences.GetEWayBill(iCompanyId, ref sErrorMsg);
                            }
                            else
                            {
                                int iFATag = 0;
                                if (Session["iFATag"] != null)
                                {
                                    iFATag = Convert.ToInt32(Session["iFATag"]);
                                }
                                objEWayBill1 = objBLGen.GetEWayBillTagCredentials(iCompanyId, objPref.iTag, iFATag, ref sErrorMsg);
                                if (objEWayBill1 == null)
                                {
                                    return Json(new { valError = sErrorMsg, status = 1 }, JsonRequestBehavior.AllowGet);
                                }
                            }
                            if (objEWayBill1 == null)
                            {
                                return Json(new { valError = sErrorMsg, status = 1 }, JsonRequestBehavior.AllowGet);
                            }

                            // Both user name and password are needed before the API is called.
                            if (string.IsNullOrWhiteSpace(objEWayBill1.UserName) || string.IsNullOrWhiteSpace(objEWayBill1.Password))
                            {
                                return Json(new { valError = "E-Way Bill Username or Password can not be empty", status = 1 }, JsonRequestBehavior.AllowGet);
                            }

                            BLEWaybill objBLEWaybill = new BLEWaybill();
                            EwaybillResponse ewbRespDetail = new EwaybillResponse();
                            // The company code names the folder. CDID comes from the session when
                            // present, otherwise from a lookup; an empty value becomes 0 and a
                            // non-numeric one throws into the catch.
                            string FoldeID = FConvert.CompanyCodeFromId(iCompanyId);
                            string strDradeVelVersion = string.Empty;
                            string CDID = string.Empty;
                            bool bValreNix_Version = Convert.ToBoolean(Session["bValreNix_Version"]);

                            if (Session["CDID"] != null)
                                CDID = Session["CDID"].ToString();
                            else
                                CDID = objBLGen.GETFocus_CDID(bValreNix_Version);
                            long CDID1 = string.IsNullOrEmpty(CDID) ? 0 : Convert.ToInt64(CDID);
                            // EWaybillAPI reports success as a bool and fills ewbRespDetail; on
                            // failure sErrorMsg carries the reason, or a default text is shown.
                            bool result = objBLEWaybill.EWaybillAPI(CDID1,iVoucherType, sDocNumber, FoldeID, sGSTIN, objEWayBill1.UserName, objEWayBill1.Password, generatedJSON, sTransType, transDocNumber, "", 0.ToString(), "", true, ref ewbRespDetail, ref sErrorMsg);
                            if (result)
                            {
                                List<IDName> lsttransMode = new List<IDName>();
                                List<IDName> lsttransType = new List<IDName>();
                                List<IDName> lstDocType = new List<IDName>();

                                // Lookup tables keyed by ID. The first list maps subSupplyType to
                                // a reason name, and the second maps transMode to a mode name.
                                lstDocType.Add(new IDName() { ID = 1, Name = "Supply"});
                                lstDocType.Add(new IDName() { ID = 2, Name = "Import" });
                                lstDocType.Add(new IDName() { ID = 3, Name = "Export" });
                                lstDocType.Add(new IDName() { ID = 4, Name = "Job Work" });
                                lstDocType.Add(new IDName() { ID = 5, Name = "For Own Use" });
                                lstDocType.Add(new IDName() { ID = 6, Name = "Job work Returns" });
                                lstDocType.Add(new IDName() { ID = 7, Name = "Sales Return" });
                                lstDocType.Add(new IDName() { ID = 8, Name = "Others" });
                                lstDocType.Add(new IDName() { ID = 9, Name = "SKD/CKD/Lots" });
                                lstDocType.Add(new IDName() { ID = 10, Name = "Line Sales" });
                                lstDocType.Add(new IDName() { ID = 11, Name = "Recipient  Not Known" });
                                lstDocType.Add(new IDName() { ID = 12, Name = "Exhibition or Fairs" });

                                // lstDocType is pointed at a new list rather than cleared, so
                                // lsttransType keeps the first table.
                                lsttransType = lstDocType;
                                lstDocType = new List<IDName>();
                                lstDocType.Add(new IDName() { ID = 1, Name = "Road" });
                                lstDocType.Add(new IDName() { ID = 2, Name = "\tRail" });
                                lstDocType.Add(new IDName() { ID = 3, Name = "\tAir" });
                                lstDocType.Add(new IDName() { ID = 4, Name = "\tShip" });
                                lstDocType.Add(new IDName() { ID = 5, Name = "\tinTransit" });
                                lsttransMode = lstDocType;
                                // The print fields are read from the same JSON that was submitted,
                                // so they match the request.
                                JObject EWBJSON = JObject.Parse(generatedJSON);

                                // A successful call without an e-way bill number is reported as an
                                // error with status 1.
                                if (ewbRespDetail.ewayBillNo != null && ewbRespDetail.ewayBillNo != "")
                                {
                                    objEWayBill.EWay_Bill_no = ewbRespDetail.ewayBillNo.ToString();
                                    objEWayBill.EWay_Bill_Date = ewbRespDetail.ewayBillDate;
                                    // A non-empty transMode means Part B was entered: Valid_From
                                    // is the bill date plus the distance, e.g. date + "[120Kms]".
                                    // Without it, Valid_From says movement is not allowed.
                                    if (!string.IsNullOrEmpty((EWBJSON["transMode"]).ToString()))
                                    {
                                        if (!string.IsNullOrEmpty((EWBJSON["transDistance"]).ToString()))
                                        {
                                            objEWayBill.Valid_From = ewbRespDetail.ewayBillDate + "[" + (EWBJSON["transDistance"]).ToString() + "Kms]";
                                        }
                                        else
                                        {
                                            objEWayBill.Valid_From = ewbRespDetail.ewayBillDate;
                                        }
                                    }
                                    else
                                    {
                                        objEWayBill.Valid_From = " Not valid for Movement as Part B is not entered [" + (EWBJSON["transDistance"]).ToString() + "Kms]";
                                    }

                                    objEWayBill.Entered_Date = ewbRespDetail.ewayBillDate;

                                    if (!string.IsNullOrEmpty(ewbRespDetail.validUpto))
                                    {
                                        // The time after the first space is dropped, and the first
                                        // two date parts are padded to two digits. For example, a
                                        // first token "5/3/Y" becomes "05/03/Y".
                                        string[] s = ewbRespDetail.validUpto.Split(' ');
                                        string[] d = s[0].Split('/');
                                        string sValidUpto = (d[0].Length == 1 ? "0" + d[0] : d[0]) + "/" + (d[1].Length == 1 ? "0" + d[1] : d[1]) + "/" + d[2];
                                        objEWayBill.Valid_To = sValidUpto;
                                    }
                                    // By default both the generator and the supplier are the own
                                    // GSTIN plus fromTrdName; inward supplies ("I") override this
                                    // further down.
                                    objEWayBill.Generated_By = sGSTIN.ToString() + "," + (EWBJSON["fromTrdName"]).ToString();
                                    objEWayBill.GSTIN_of_Supplier = objEWayBill.Generated_By;
                                    // Dispatch state comes from fromStateCode, except for
                                    // transaction types 3 and 4, which use actFromStateCode.
                                    string sPlaceOfDispatch = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["fromStateCode"]));
                                    if (Convert.ToInt32((EWBJSON["transactionType"])) == 3 || Convert.ToInt32((EWBJSON["transactionType"])) == 4)
                                    {
                                        sPlaceOfDispatch = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actFromStateCode"]));
                                    }

                                    if (!string.IsNullOrEmpty(sPlaceOfDispatch))
                                    {
                                        // A state name containing "-" keeps only the second
                                        // segment, upper-cased; for example "code-Name" gives
                                        // "NAME".
                                        if (sPlaceOfDispatch.IndexOf("-") > -1)
                                        {
                                            string[] p1 = sPlaceOfDispatch.Split(new string[] { "-" }, StringSplitOptions.None);
                                            sPlaceOfDispatch = p1[1].ToUpper();
                                        }
                                    }
                                    string sPlaceOfDelivery = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["toStateCode"]));
                                    if (Convert.ToInt32((EWBJSON["transactionType"])) == 2 || Convert.ToInt32((EWBJSON["transactionType"])) == 4)
                                    {
                                        sPlaceOfDelivery = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actToStateCode"]));
                                    }
                                    else
                                    {
                                        sPlaceOfDelivery = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actToStateCode"]));
                                    }

                                    // The delivery state name is trimmed the same way as the
                                    // dispatch one.
                                    if (!string.IsNullOrEmpty(sPlaceOfDelivery))
                                    {
                                        if (sPlaceOfDelivery.IndexOf("-") > -1)
                                        {
                                            string[] p = sPlaceOfDelivery.Split(new string[] { "-" }, StringSplitOptions.None);
                                            sPlaceOfDelivery = p[1].ToUpper();
                                        }
                                    }
                                    objEWayBill.FromPlace = (EWBJSON["fromPlace"]).ToString();
                                    // Formatted as "fromPlace,STATE-fromPincode"; delivery below
                                    // follows the same pattern.
                                    objEWayBill.Place_of_Dispatch = (EWBJSON["fromPlace"]).ToString() + "," + sPlaceOfDispatch + "-" + (EWBJSON["fromPincode"]).ToString();
                                    // For inward supply the generator shows the recipient trade
                                    // name and the supplier comes from fromGstin and fromTrdName.
                                    if (Convert.ToString((EWBJSON["supplyType"])) == "I")
                                    {
                                        objEWayBill.Generated_By = sGSTIN.ToString() + "," + (EWBJSON["toTrdName"]).ToString();
                                        objEWayBill.GSTIN_of_Supplier = (EWBJSON["fromGstin"]).ToString() + "," + (EWBJSON["fromTrdName"]).ToString();
                                    }
                                    objEWayBill.GSTIN_of_Recipient = (EWBJSON["toGstin"]).ToString() + "," + (EWBJSON["toTrdName"]).ToString();
                                    objEWayBill.Place_of_Delivery = (EWBJSON["toPlace"]).ToString() + "," + sPlaceOfDelivery + "-" + (EWBJSON["toPincode"]).ToString();
                                    objEWayBill.Document_No = (EWBJSON["docNo"]).ToString();
                                    objEWayBill.Document_Date = (EWBJSON["docDate"]).ToString();
                                    // Transaction types 1 to 4 map to their labels; any other
                                    // value gives an empty string.
                                    objEWayBill.Transaction_Type = Convert.ToInt32((EWBJSON["transactionType"])) == 1 ? 
                                        "Regular" : Convert.ToInt32((EWBJSON["transactionType"])) == 2 ? 
                                        "Bill To-Ship To" : Convert.ToInt32((EWBJSON["transactionType"])) == 3 ? 
                                        "Bill From-Ship From" : Convert.ToInt32((EWBJSON["transactionType"])) == 4 ? 
                                        "Combination of 2 and 3" : "";
                                    objEWayBill.Value_of_Goods = string.Format("{0:0.00}", (EWBJSON["totInvValue"]).ToString());
                                    // Reason reads "Outward"/"Inward", then the sub-supply name,
                                    // then the description only for subSupplyType 8 with a
                                    // description. For example, "O" with type 1 gives "Outward -
                                    // Supply". An ID not in the table throws into the catch.
                                    if (Convert.ToInt32((EWBJSON["subSupplyType"])) == 8 && !string.IsNullOrWhiteSpace(Convert.ToString((EWBJSON["subSupplyDesc"]))))
                                    {
                                        objEWayBill.Reason_for_Transportation = (Convert.ToString((EWBJSON["supplyType"])) == "O" ? "Outward" : Convert.ToString((EWBJSON["supplyType"])) == "I" ? "Inward" : "") + " - " + lsttransType.Where(x => x.ID == Convert.ToInt32((EWBJSON["subSupplyType"]))).ToList()[0].Name + " - " + Convert.ToString(EWBJSON["subSupplyDesc"]);
                                    }
                                    else
                                    {
                                        objEWayBill.Reason_for_Transportation = (Convert.ToString((EWBJSON["supplyType"])) == "O" ? "Outward" : Convert.ToString((EWBJSON["supplyType"])) == "I" ? "Inward" : "") + " - " + lsttransType.Where(x => x.ID == Convert.ToInt32((EWBJSON["subSupplyType"]))).ToList()[0].Name;
                                    }
                                    objEWayBill.Entered_By = sGSTIN.ToString();
                                    string sVehicleTransDoc = string.Empty;
                                    // Combines the vehicle number and the transport document. This
                                    // gives the vehicle alone, "docNo & docDate", or "vehicle &
                                    // docNo & docDate".
                                    if (!string.IsNullOrEmpty(Convert.ToString((EWBJSON["vehicleNo"]))))
                                    {
                                        sVehicleTransDoc = Convert.ToString((EWBJSON["vehicleNo"]));
                                    }
                                    if (!string.IsNullOrEmpty(Convert.ToString((EWBJSON["transDocNo"]))))
                                    {
                                        if (string.IsNullOrWhiteSpace(sVehicleTransDoc))
                                        {
                                            sVehicleTransDoc = Convert.ToString((EWBJSON["transDocNo"])) + " & " +
                                            Convert.ToString((EWBJSON["transDocDate"]));
                                        }
                                        else
                                        {
                                            sVehicleTransDoc = sVehicleTransDoc + " & " + Convert.ToString((EWBJSON["transDocNo"])) + " & " +
                                            Convert.ToString((EWBJSON["transDocDate"]));
                                        }
                                    }
                                    objEWayBill.Veh_No_or_Transdoc_No = sVehicleTransDoc;
                                    // Items are sorted by taxable amount, largest first, and the
                                    // top item's HSN is shown. A code shorter than 4 characters
                                    // gets one leading "0". With three items the result looks like
                                    // "0998 - ( + 2)". An empty item list throws into the catch.
                                    var HSNs = EWBJSON["itemList"].ToObject<List<HSNCode>>();
                                    HSNs = HSNs.OrderByDescending(x => x.taxableAmount).ToList();
                                    string sHSNCode = HSNs[0].hsnCode.Length < 4 ? ("0" + HSNs[0].hsnCode) : HSNs[0].hsnCode;
                                    objEWayBill.HSNCode = HSNs.Count > 1 ? sHSNCode + " - ( + " + (HSNs.Count - 1) + ")" : sHSNCode;

                                    if (!string.IsNullOrEmpty((EWBJSON["transMode"]).ToString()))
                                    {
                                        // Mode is set only when transMode is present; a code
                                        // outside 1 to 5 throws into the catch.
                                        objEWayBill.Mode = lsttransMode.Where(x => x.ID == Convert.ToInt32((EWBJSON["transMode"]))).ToList()[0].Name;
                                    }
                                    objEWayBill.CEWBNo = "-";
                                    objEWayBill.MultiVehicleInfo = "-";
                                    // Transporter shows "id & name" when both are present,
                                    // otherwise whichever one is non-empty, or stays unset.
                                    if (!string.IsNullOrEmpty((EWBJSON["transporterId"]).ToString()) && !string.IsNullOrEmpty((EWBJSON["transporterName"]).ToString()))
                                    { 
                                        objEWayBill.Transporter = (EWBJSON["transporterId"]).ToString() + " & " + (EWBJSON["transporterName"]).ToString();
                                    }
                                    else if(!string.IsNullOrEmpty((EWBJSON["transporterId"]).ToString()))
                                    {
                                        objEWayBill.Transporter = (EWBJSON["transporterId"]).ToString();
                                    }
                                    else if (!string.IsNullOrEmpty((EWBJSON["transporterName"]).ToString()))
                                    {
                                        objEWayBill.Transporter = (EWBJSON["transporterName"]).ToString();
                                    }
                                    // The rendered print view goes back in valError with status 2;
                                    // the client must read status to tell success from error.
                                    sView = GenerateOnlinePrint(objEWayBill);
                                    
                                    return Json(new { valError = sView, valSuccess = "EWay Bill No. " + ewbRespDetail.ewayBillNo + " generated Successfully.",
                                        status = 2 }, JsonRequestBehavior.AllowGet);

                                }
                                else
                                {
                                    return Json(new { valError = "Eway bill number is empty.", status = 1 }, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {
                                return Json(new { valError = (!string.IsNullOrWhiteSpace(sErrorMsg) ? sErrorMsg : "Eway bill generation failed."), status = 1 }, JsonRequestBehavior.AllowGet);
                            }

                        }
                    }
                }
                else
                {
                    // An empty JSON with a message returns that message; without a message,
                    // execution falls through to the generic error at the end.
                    if (!string.IsNullOrWhiteSpace(sMsg))
                    {
                        return Json(new { valError = sMsg, status = 1 }, JsonRequestBehavior.AllowGet);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including missing JSON fields or failed conversions above, is
                // logged and replaced by a generic message.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWB: " + ex.Message);
               return Json(new { valError = "An error occured while Generating EWay Bill..", status = 1 }, JsonRequestBehavior.AllowGet);
            }
           // Reached when JSON generation returns nothing and gives no message.
           return Json(new { valError = "An error occured while Generating EWay Bill..", status = 1 }, JsonRequestBehavior.AllowGet);
        }


    }
}
