/*
 * Checks the GSTIN saved on a master and shows the taxpayer details the GST portal returns for it.
 * It applies to customer accounts, supplier and cash-party masters, and to other masters when the
 * ship-master setting in GST preferences is on. The GSTIN is first checked offline for format,
 * length and one retired state prefix. It is then looked up online, first through e-Invoice
 * credentials. The e-Waybill credentials are tried only when the e-Invoice path has no usable
 * credentials or its taxpayer check fails. Each online path runs a taxpayer check, then an
 * access-token request, then a GSTIN details request whose result is shown in a message box. Both
 * paths share the CDID, the preferences object and one CheckTaxpayer request object. Problems are
 * written to Almeno8GSTUI.log.
 */
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Masters.DataStructs;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows;
using Focus.Transactions.UI;
using Focus.Conn;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns true after every outcome except one: preferences name a tag but no e-Invoice
        /// credentials exist for that tag. That case shows an error dialog and returns false.
        /// MasterTypeId and iMasterId choose the master whose saved API data supplies the GSTIN.
        /// </summary>
        public bool GSTINValidate(int MasterTypeId, int iMasterId, int iRowIndex, int iColIndex, string ControlName, Master objMaster, ref MasterDataInfo objData, ServSetting objServSetting)
        {
            // Any exception thrown in the steps below, such as a failed cast or number conversion,
            // is caught at the end, logged, and the method still returns true.
            try
            {
                MasterAPI objMasterAPI = new MasterAPI();
                int iCompId = 0;
                EWayBill objEWAPI = new EWayBill();
                // Convert.ToInt32 turns a missing CompId property (null) into 0, so a missing
                // company id does not throw here.
                iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                string sErrorMsg = string.Empty;
                GSTPreferences objGSTPref = new GSTPreferences();
                GSTEWayBill objEwb = new GSTEWayBill();
                BussinessEntities objBusiEnt = new BussinessEntities();
                // The year id comes from the company and is used only to read the GST preferences
                // below.
                int yearId = FConvert.GetYearId(iCompId);
                // Set by the master-kind checks below. While it stays false, no GSTIN check runs
                // and the method falls through to the final return true.
                bool bValidationCondition = false;

                //Check Preferences
                objGSTPref = objBLPref.GetPreferencesDetails(iCompId, yearId, ref sErrorMsg);

                    // Asks the FocusDesign service for the saved API data of this master. The
                    // casts below expect an Output whose ReturnData is a MasterAPI; any other
                    // result throws into the catch.
                    object Result = Connection.CallServeRequest(ServiceType.FocusDesign, new object[] { MastersMethods.GetMasterAPIInfo, MasterTypeId, iMasterId, 0, 0, 0, false });
                    //Get Master EWB API Control data
                    objMasterAPI = (MasterAPI)((Output)Result).ReturnData;

                    // Because && binds tighter than ||, a Customer counts only on an Account
                    // master, but CashParty and Supplier count on any master type. For example, a
                    // Supplier on a non-account master sets the flag without consulting the
                    // ship-master preference.
                    if ((MasterTypeId == (int)MasterType.Account && objMasterAPI.AccountType == AccountType.Customer) || objMasterAPI.AccountType == AccountType.CashParty || (objMasterAPI.AccountType == AccountType.Supplier))
                    {
                        bValidationCondition = true;
                    }
                    else if (MasterTypeId != (int)MasterType.Account)
                    {
                        //Validation applicable for shiptomaster
                        if (objGSTPref.bShipMasterValidateGSTIN == true)
                        {
                            bValidationCondition = true;
                        }
                    }

                    // Both conditions must hold before the GSTIN field is read.
                    if (objMasterAPI != null && bValidationCondition)
                    {
                        // The GSTIN field holds an IdNamePair whose Tag carries the GSTIN text.
                        // When the field is null, nothing is checked and true is returned at the
                        // end.
                        object objOut1 = (object)objMasterAPI.HeaderData.MAPIDataRow.GetField("GSTIN");
                        if (objOut1 != null)
                        {
                            IdNamePair objIdNamePair = (IdNamePair)(objOut1);
                            string sGSTIN = Convert.ToString(objIdNamePair.Tag);
                            // An empty or whitespace GSTIN skips every check and ends with true.
                            if (!string.IsNullOrWhiteSpace(sGSTIN))
                            {
                                // The value must pass IsValidGSTIN and also be exactly 15
                                // characters long. A 14-character value is rejected whatever
                                // IsValidGSTIN returns.
                                if (!objBusiEnt.IsValidGSTIN(sGSTIN) || sGSTIN.Length != 15)
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINValidate : (" + objMasterAPI.Name + "-" + objMasterAPI.Code + ") GSTIN is not valid.");
                                    FControls.FMessageBox.Show("Invalid GSTIN.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    // Returns true after telling the user, just as in the
                                    // successful cases.
                                    return true;
                                }

                                // The length check above guarantees at least two characters here,
                                // so Substring(0, 2) cannot run past the end.
                                string sGSTNo = sGSTIN.Substring(0, 2);
                                // A GSTIN starting with "25" is refused with the union-territory
                                // message before any online call is made.
                                if (sGSTNo == "25")
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINValidate : (" + objMasterAPI.Name + "-" + objMasterAPI.Code + ") GSTIN is not valid.");
                                    FControls.FMessageBox.Show("Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , select proper GSTIN", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    return true;
                                }

                                #region EWaybillAPIValidateGSTIN

                                #region EWaybillAPIConnection
                                // The CDID stays 0 when the stored value is empty. A non-numeric
                                // value makes Convert.ToInt64 throw, which lands in the catch.
                                long iCDID = 0;
                                //Get almeno CDID
                                string sCDIDValue = objBLGen.GETFocus_CDID(false);
                                if (!string.IsNullOrEmpty(sCDIDValue))
                                {
                                    iCDID = Convert.ToInt64(sCDIDValue);
                                }
                                #endregion


                                #region EWaybillAPICredentialsCheck

                                // This request object is reused by both online paths. Each path
                                // sets its own iCheckEnable and sGSTINNo before calling
                                // Check_Taxpayer, and both calls go to the same Check_TaxpayerURL.
                                Focus.GSTN.API.Models.EWayBill.CheckTaxpayer objck = new Focus.GSTN.API.Models.EWayBill.CheckTaxpayer();
                                objck.iCDIDNo = iCDID;
                                string sURL = GSTNConstants.Check_TaxpayerURL;

                                //Check e-Invoice or e-Waybill Credentials exist or not
                                GSTEInvoice objGSTEInv = objBLPref.GetEInvoiceDetails(iCompId, ref sError);
                                // With no e-Invoice record (id 0 or less), this branch does
                                // nothing and control goes straight to the e-Waybill credentials
                                // further down.
                                if (objGSTEInv.iEInvoiceId <= 0)
                                {
                                    //e-Invoice Credentials not exist
                                }
                                else
                                {
                                    //Get e-Invoice or e-waybill Credentials
                                    if (objGSTPref.iTag > 0)
                                    {
                                        // The master table name is needed only for the wording of
                                        // the error dialog below.
                                        string sMasterTableName = objBLGen.GetMasterTableName(iCompId, objGSTPref.iTag, ref sError);
                                        // Keeps the text after the last underscore, for example
                                        // "x_Region" becomes "Region". With no underscore,
                                        // LastIndexOf returns -1, so the whole name is kept.
                                        string sMasterTableNames = sMasterTableName.Substring(sMasterTableName.LastIndexOf("_") + 1);
                                        // Cleared so that text left by the table-name lookup is
                                        // not carried into the credential lookup that follows.
                                        sError = string.Empty;
                                        GSTEInvoice objGSTEInv1 = objBLGen.GetEInvoiceTagCredentialsGSTINValidation(ref sError);
                                        // A positive iTagMasterId means credentials are configured
                                        // for the tag. Its user name, password and GSTIN then
                                        // replace those read from the company's e-Invoice details.
                                        if (objGSTEInv1.iTagMasterId > 0)
                                        {
                                            objGSTEInv.sUserName = objGSTEInv1.sUserName;
                                            objGSTEInv.sPassword = objGSTEInv1.sPassword;
                                            // A null or empty tag GSTIN is stored as "", so later
                                            // string use does not meet null.
                                            objGSTEInv.sGSTIN = string.IsNullOrEmpty(objGSTEInv1.sGSTIN) ? "" : objGSTEInv1.sGSTIN;
                                        }
                                        else
                                        {
                                            FControls.FMessageBox.Show("Provide e-Invoice Online credentials for either selected " + sMasterTableNames + " master or group.", "Almeno GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            // This is the only place the method returns false.
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // Without a tag, the company GSTIN comes from the
                                        // preferences, while the user name and password remain
                                        // those from GetEInvoiceDetails.
                                        objGSTEInv.sGSTIN = objGSTPref.sGSTIN;
                                    }
                                    // If either the user name or the password is blank, the online
                                    // e-Invoice lookup is skipped and control drops into the
                                    // e-Waybill path below.
                                    if (!string.IsNullOrWhiteSpace(objGSTEInv.sUserName) && !string.IsNullOrWhiteSpace(objGSTEInv.sPassword))
                                    {
                                        // The e-Invoice path sends 3 here, while the e-Waybill
                                        // path sends 2. The GSTIN sent is the company's, not the
                                        // master's.
                                        objck.iCheckEnable = 3;
                                        objck.sGSTINNo = objGSTEInv.sGSTIN;

                                        Focus.GSTN.API.Models.EWayBill.FResult result1 = objEWAPI.Check_Taxpayer(sURL, objck);
                                        // A status of -1 or 0 is only logged, with no dialog.
                                        // Execution then leaves this block and continues into the
                                        // e-Waybill path, which gets a second chance. Any other
                                        // status goes on to request a token.
                                        if (result1.iStatus == -1 || result1.iStatus == 0)
                                        {
                                            FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " GSTINValidate : " + result1.sMessage);
                                        }
                                        else
                                        {
                                            #region EInvoiceGSTNValidation

                                            #region FASP_AccessToken

                                            // The token request combines the e-Invoice client
                                            // constants with the company's credentials, GSTIN,
                                            // company code, the CDID and the machine's public IP.
                                            Focus.GSTN.API.Models.EWayBill.FASPAccessToken objtk1 = new Focus.GSTN.API.Models.EWayBill.FASPAccessToken();
                                            objtk1.clientid = GSTNConstants.Focus_eINV_client_id;
                                            objtk1.clientsecret = GSTNConstants.Focus_eINV_client_secret;
                                            objtk1.username = objGSTEInv.sUserName;
                                            objtk1.password = objGSTEInv.sPassword;
                                            objtk1.gstin = objGSTEInv.sGSTIN;
                                            objtk1.focuscompanycode = objGSTPref.sCompanyCode;
                                            objtk1.iCDID = iCDID;
                                            objtk1.taxpayerip = BL_General.GetPublicIP();

                                            string sAuthenURL = GSTNConstants.Focus_eINV_client_Accesstokenurl;

                                            Focus.GSTN.API.Models.EWayBill.FASPAccessTokenResponse objtoken = objEWAPI.FocusASP_AccessToken(sAuthenURL, objtk1);
                                            // A null token response shows nothing and leads to the
                                            // return true after this region.
                                            if (objtoken != null)
                                            {
                                                if (objtoken.status == 1)
                                                {
                                                    string AuthToken = objtoken.sAccessToken;

                                                    // Even with status 1, an empty token ends with a
                                                    // logged message and a dialog instead of a lookup.
                                                    if (!string.IsNullOrEmpty(AuthToken))
                                                    {
                                                        #region AlmenoEInvoiceGSTINDetails

                                                        // custgstin is the master's GSTIN being looked up.
                                                        // gstin and username identify the company making the
                                                        // request.
                                                        Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST objSearchGST = new Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST();

                                                        objSearchGST.accesstoken = AuthToken;
                                                        objSearchGST.custgstin = sGSTIN;
                                                        objSearchGST.gstin = objGSTEInv.sGSTIN;
                                                        objSearchGST.username = objGSTEInv.sUserName;
                                                        objSearchGST.taxpayerip = BLEWaybill.Getpublicip();

                                                        sAuthenURL = GSTNConstants.Focus_eINV_GSTINDetailsurl;

                                                        Focus.GSTN.API.Models.EWayBill.APIResponse row = objEWAPI.FocusEINVGSTIN_Response(sAuthenURL, objSearchGST);

                                                        // Only status 1 counts as a completed lookup. Any
                                                        // other status logs the errors, if present, and
                                                        // reports that the GSTIN is not available on the
                                                        // portal.
                                                        if (row.status == 1)
                                                        {
                                                            // Details are shown only when data came back and the
                                                            // error list is null. Data together with errors is
                                                            // handled as an error.
                                                            if (row.data != null && row.error == null)
                                                            {
                                                                List<string> strDisplayInformation = new List<string>();
                                                                // row.data is turned into text with Convert.ToString
                                                                // and parsed as eInvGetGSTINDetails. This expects
                                                                // that text form to be the JSON of the details.
                                                                Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails objeInv = JsonConvert.DeserializeObject<Focus.GSTN.API.Models.EWayBill.eInvGetGSTINDetails>(Convert.ToString(row.data));
                                                                strDisplayInformation.Add("The details of the GSTIN " + objeInv.Gstin + " provided by you are given below: " + System.Environment.NewLine);
                                                                // Address1 joins four parts with commas, so empty
                                                                // parts leave bare commas. For example, an empty
                                                                // building name, number "12", an empty floor and
                                                                // street "Main St" give ",12,,Main St".
                                                                strDisplayInformation.Add("Trade Name : " + objeInv.TradeName + System.Environment.NewLine + "Legal Name : " + objeInv.LegalName + System.Environment.NewLine + "Address1 : " + objeInv.AddrBnm + "," + objeInv.AddrBno + "," + objeInv.AddrFlno + "," + objeInv.AddrSt + System.Environment.NewLine + "Address2 : " + objeInv.AddrLoc + System.Environment.NewLine + "PIN Code : " + objeInv.AddrPncd.ToString() + System.Environment.NewLine + "Taxpayer Type : " + objeInv.TxpType);

                                                                // The registration date, status, block status and
                                                                // de-registration date lines are added only when the
                                                                // portal returned a value for them.
                                                                if (!string.IsNullOrWhiteSpace(objeInv.DtReg))
                                                                {
                                                                    strDisplayInformation.Add("Date of Registration : " + objeInv.DtReg);
                                                                }

                                                                if (!string.IsNullOrWhiteSpace(objeInv.Status))
                                                                {
                                                                    // Known status codes are spelled out. Any other code
                                                                    // is shown as it arrived, so "XYZ" gives "Status :
                                                                    // XYZ".
                                                                    if (objeInv.Status == "ACT")
                                                                    {
                                                                        strDisplayInformation.Add("Status : Active");
                                                                    }
                                                                    else if (objeInv.Status == "CNL")
                                                                    {
                                                                        strDisplayInformation.Add("Status : Cancelled");
                                                                    }
                                                                    else if (objeInv.Status == "INA")
                                                                    {
                                                                        strDisplayInformation.Add("Status : Inactive");
                                                                    }
                                                                    else if (objeInv.Status == "PRO")
                                                                    {
                                                                        strDisplayInformation.Add("Status : Provision");
                                                                    }
                                                                    else
                                                                    {
                                                                        strDisplayInformation.Add("Status : " + objeInv.Status);
                                                                    }
                                                                }

                                                                // Convert.ToString lets the comparison work whatever
                                                                // type BlkStatus has. Only "B" and "U" add a line;
                                                                // any other value adds nothing.
                                                                if (!string.IsNullOrWhiteSpace(Convert.ToString(objeInv.BlkStatus)))
                                                                {
                                                                    if (Convert.ToString(objeInv.BlkStatus) == "B")
                                                                    {
                                                                        strDisplayInformation.Add("Block Status : Blocked");
                                                                    }
                                                                    else if (Convert.ToString(objeInv.BlkStatus) == "U")
                                                                    {
                                                                        strDisplayInformation.Add("Block Status : Unblocked");
                                                                    }
                                                                }

                                                                if (!string.IsNullOrWhiteSpace(objeInv.DtDReg))
                                                                {
                                                                    // A de-registration date that contains "1900"
                                                                    // anywhere is left out of the dialog.
                                                                    if (!objeInv.DtDReg.Contains("1900"))
                                                                    {
                                                                        strDisplayInformation.Add("Date of De-registration : " + objeInv.DtDReg);
                                                                    }
                                                                }

                                                                string sDisplayInformation = string.Empty;
                                                                // The two header entries above are always present,
                                                                // so this branch always shows the dialog and returns
                                                                // true.
                                                                if (strDisplayInformation.Count > 0)
                                                                {
                                                                    foreach (string item in strDisplayInformation)
                                                                    {
                                                                        // Every entry gets a trailing newline. The first
                                                                        // entry already ends with one, so a blank line
                                                                        // follows the header.
                                                                        sDisplayInformation = sDisplayInformation + item + System.Environment.NewLine;
                                                                    }
                                                                    FControls.FMessageBox.Show(sDisplayInformation, "", MessageBoxButton.OK, MessageBoxImage.Information);

                                                                    return true;
                                                                }
                                                            }
                                                            else if (row.error != null)
                                                            {
                                                                List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> lstError = row.error;
                                                                foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo objError in lstError)
                                                                {
                                                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (row.error != null)
                                                            {
                                                                List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> lstError = row.error;
                                                                foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo objError in lstError)
                                                                {
                                                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                                                }
                                                            }
                                                            // Shown whether or not an error list was present.
                                                            FControls.FMessageBox.Show("GSTIN provided is not available on the GST portal.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                        }

                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        // The token response said success but carried no
                                                        // token.
                                                        FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " AlmenoASP_EWaybillAccessToken : AccessToken is empty");
                                                        FControls.FMessageBox.Show("AccessToken is empty.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                }
                                                else
                                                {
                                                    // Any token status other than 1 is reported as a
                                                    // failed generation.
                                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " AlmenoASP_EWaybillAccessToken : AccessToken generation failed");
                                                    FControls.FMessageBox.Show("AccessToken generation failed", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                            }

                                            #endregion

                                            // Once the e-Invoice taxpayer check has passed, the
                                            // method always ends here, whatever the token or
                                            // lookup outcome. The e-Waybill path runs only when
                                            // that check failed or was never made.
                                            return true;

                                            #endregion
                                        }
                                    }
                                }


                                //Get e-Waybill Login/Auth Token Credentials
                                if (objGSTPref.iTag <= 0)
                                {
                                    // Without a tag, the company's own e-Waybill credentials are
                                    // used.
                                    objEwb = objBLPref.GetEWayBill(iCompId, ref sErrorMsg);
                                }
                                else
                                {
                                    // With a tag, the tag's credentials are used and their GSTIN
                                    // overwrites the preferences GSTIN. The taxpayer check and the
                                    // token request below then use the tag's GSTIN.
                                    objEwb = objBLGen.GetEWayBillTagCredentials(iCompId, objGSTPref.iTag, 0, ref sErrorMsg);
                                    objGSTPref.sGSTIN = objEwb.sGSTIN;
                                }

                                // Null credentials end the method quietly with true and no dialog.
                                if (objEwb.UserName == null || objEwb.Password == null)
                                {
                                    return true;
                                }

                                // Non-null but blank credentials skip the lookup. Control falls
                                // through to the final return true.
                                if (!string.IsNullOrWhiteSpace(objEwb.UserName) && !string.IsNullOrWhiteSpace(objEwb.Password))
                                {
                                    // Reuses the shared request object, switching it to the
                                    // e-Waybill mode and the company (or tag) GSTIN.
                                    objck.iCheckEnable = 2;
                                    objck.sGSTINNo = objGSTPref.sGSTIN;

                                    Focus.GSTN.API.Models.EWayBill.FResult result = objEWAPI.Check_Taxpayer(sURL, objck);
                                    // Unlike the e-Invoice path, a failed taxpayer check here is
                                    // shown to the user and ends the method, because no further
                                    // fallback exists.
                                    if (result.iStatus == -1 || result.iStatus == 0)
                                    {
                                        FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " GSTINValidate : " + result.sMessage);
                                        FControls.FMessageBox.Show(result.sMessage, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        return true;
                                    }
                                    else
                                    {
                                        #region FASP_AccessToken

                                        // Same token request shape as the e-Invoice path, but
                                        // built from the e-Waybill client constants and the
                                        // e-Waybill credentials.
                                        Focus.GSTN.API.Models.EWayBill.FASPAccessToken objtk = new Focus.GSTN.API.Models.EWayBill.FASPAccessToken();
                                        objtk.clientid = GSTNConstants.Focusclient_id;
                                        objtk.clientsecret = GSTNConstants.Focusclient_secret;
                                        objtk.username = objEwb.UserName;
                                        objtk.password = objEwb.Password;
                                        objtk.gstin = objGSTPref.sGSTIN;
                                        objtk.focuscompanycode = objGSTPref.sCompanyCode;
                                        objtk.iCDID = iCDID;
                                        objtk.taxpayerip = BLEWaybill.Getpublicip();

                                        string sAuthenURL = GSTNConstants.Focusclient_Accesstokenurl;

                                        Focus.GSTN.API.Models.EWayBill.FASPAccessTokenResponse objtoken = objEWAPI.FocusASP_AccessToken(sAuthenURL, objtk);
                                        // A null response shows nothing and reaches the return
                                        // true below.
                                        if (objtoken != null)
                                        {
                                            if (objtoken.status == 1)
                                            {
                                                string AuthToken = objtoken.sAccessToken;

                                                if (!string.IsNullOrEmpty(AuthToken))
                                                {
                                                    #region DradeVelINDetails

                                                    // This request carries only the token, the master's
                                                    // GSTIN and the public IP. It has no company GSTIN
                                                    // or user name, unlike the e-Invoice request.
                                                    Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST objSearchGST = new Focus.GSTN.API.Models.EWayBill.FGSTINREQUEST();
                                                    objSearchGST.accesstoken = AuthToken;
                                                    objSearchGST.custgstin = sGSTIN;
                                                    objSearchGST.taxpayerip = BLEWaybill.Getpublicip();

                                                    sAuthenURL = GSTNConstants.Focus_EWB_GSTINDetailsurl;

                                                    // Sent to the e-Waybill GSTIN details URL, which
                                                    // differs from the e-Invoice one.
                                                    Focus.GSTN.API.Models.EWayBill.APIResponse row = objEWAPI.DradeVelIN_Response(sAuthenURL, objSearchGST);

                                                    if (row.status == 1)
                                                    {
                                                        // As in the e-Invoice path, data is shown only when
                                                        // no error list came with it.
                                                        if (row.data != null && row.error == null)
                                                        {
                                                            List<string> strDisplayInformation = new List<string>();
                                                            // The data object is serialized back to JSON text
                                                            // and read as GetGSTINDetails. That is a different
                                                            // type from the e-Invoice details, with lower-case
                                                            // property names.
                                                            string sResult = JsonConvert.SerializeObject(row.data);
                                                            Focus.GSTN.API.Models.EWayBill.GetGSTINDetails objeInv = JsonConvert.DeserializeObject<Focus.GSTN.API.Models.EWayBill.GetGSTINDetails>(sResult);
                                                            strDisplayInformation.Add("The details of the GSTIN " + objeInv.gstin + " provided by you are given below: " + System.Environment.NewLine);
                                                            // This path shows no registration date, status,
                                                            // block status or de-registration lines.
                                                            strDisplayInformation.Add("Trade Name : " + objeInv.tradeName + System.Environment.NewLine + "Legal Name : " + objeInv.legalName + System.Environment.NewLine + "Address1 : " + objeInv.address1 + System.Environment.NewLine + "Address2 : " + objeInv.address2 + System.Environment.NewLine + "PIN Code : " + objeInv.pinCode + System.Environment.NewLine + "Taxpayer Type : " + objeInv.txpType);

                                                            string sDisplayInformation = string.Empty;
                                                            if (strDisplayInformation.Count > 0)
                                                            {
                                                                foreach (string item in strDisplayInformation)
                                                                {
                                                                    // Each entry is prefixed with a space, so every line
                                                                    // of this dialog starts indented by one character.
                                                                    sDisplayInformation = sDisplayInformation + " " + item + System.Environment.NewLine;
                                                                }
                                                                FControls.FMessageBox.Show(sDisplayInformation, "", MessageBoxButton.OK, MessageBoxImage.Information);

                                                                return true;
                                                            }
                                                        }
                                                        else if (row.error != null)
                                                        {
                                                            // Errors that come with status 1 are logged only.
                                                            // Control continues to the return true below.
                                                            List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> lstError = row.error;
                                                            foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo objError in lstError)
                                                            {
                                                                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (row.error != null)
                                                        {
                                                            List<Focus.GSTN.API.Models.EWayBill.EWBErrorInfo> lstError = row.error;
                                                            foreach (Focus.GSTN.API.Models.EWayBill.EWBErrorInfo objError in lstError)
                                                            {
                                                                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " Error Code: " + objError.code + " and Message: " + objError.desc);
                                                            }
                                                        }
                                                        // Shown after logging any errors, whenever the
                                                        // lookup status is not 1.
                                                        FControls.FMessageBox.Show("GSTIN provided is not available on the GST portal.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }

                                                    #endregion
                                                }
                                                else
                                                {
                                                    // The token response said success but carried no
                                                    // token.
                                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " AlmenoASP_EWaybillAccessToken : AccessToken is empty");
                                                    FControls.FMessageBox.Show("AccessToken is empty.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                            }
                                            else
                                            {
                                                // Any token status other than 1 ends here with a log
                                                // entry and a dialog.
                                                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " AlmenoASP_EWaybillAccessToken : AccessToken generation failed");
                                                FControls.FMessageBox.Show("AccessToken generation failed", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                        }

                                        #endregion

                                        // Every outcome after a passed e-Waybill taxpayer check
                                        // ends here with true.
                                        return true;
                                    }
                                }

                                #endregion

                                #endregion
                            }
                        }
                    }
            }
            #region Catch
            catch (Exception ex)
            {
                // Only the exception message is logged, with no dialog. The method then returns
                // true below.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINValidate : " + ex.Message);
            }
            #endregion
            // Also reached when validation does not apply, the GSTIN field is missing or empty, or
            // the e-Waybill credentials are blank.
            return true;
        }

    }
}
