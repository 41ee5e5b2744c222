/*
 * Maintains GST database triggers for a company's voucher types, checks credit/debit note invoice
 * fields, authenticates with the GSTN API before data is sent, offers an RCM log prompt, and fixes
 * a party master's GST state from its GSTIN. InsertTriggerIfAnyMissed reads voucher, e-way bill
 * and e-invoice settings through objBLPref and inserts triggers from them. DataSending_to_GSTN
 * checks the company's GSTIN and user. It then either rebuilds a GSTNAuthentication from a stored
 * unexpired session or runs the OTP flow, and returns the client, GSTIN and user through ref
 * parameters. Most business-layer calls here write errors into the class-level sError field rather
 * than into the caller's error string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.BL;
using FControls;
using Focus.GSTN.API;
using System.Windows.Forms;
using Microsoft.SqlServer.Server;
using System.Text;
using System.Linq;
using System.Web;
using TelsaRix.Schema;
using DradeVel.UI;
using System.Net;
using System.Security;
using System.Reflection;
using System.IO.Compression;
using DradeVel.Help;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;
using Focus.Masters.DataStructs;
using Focus.Conn;
namespace DradeVel.UI
{
    public partial class ClsDradeVel 
    {
        #region InsertTriggerIfAnyMissed
        /// <summary>
        /// Inserts one trigger per mapped voucher type, then e-invoice triggers if e-invoice is set
        /// up. It returns true unless an exception is thrown. Errors that the business calls write
        /// into sError do not make it return false.
        /// </summary>
        public bool InsertTriggerIfAnyMissed(int iCompanyId, ref string strError,string serverurl="")
        {
            try
            {
                // Repeated web triggers are removed after the mappings are read and before any
                // insert, so the inserts below start from a list without repeats.
                List<VoucherMapping> objVouMapping = objBLPref.GetVoucherMappingData(iCompanyId, 0, false, ref sError);
                objBLPref.RemoveWebRepeatedTriggers(iCompanyId);
                GSTEWayBill objewaybill = new GSTEWayBill();
                objewaybill = objBLPref.GetEWayBill(iCompanyId, ref sError);
                foreach (var items in objVouMapping)
                {
                    bool IsDeliveryChallanEWaybill = false;
                    // The e-way bill flag is raised only when an e-way bill setup exists (iEWId
                    // above 0). The mapping must also have bEWaybill set and iNatureOfDocument not
                    // equal to 2. Finally, either bVoucherTrigger is on or iSendMsgType is 1 or 2.
                    // If any of these fails, the trigger is inserted with the flag false.
                    if (objewaybill != null && objewaybill.iEWId > 0)
                    {
                        if ((items.bEWaybill) && (items.iNatureOfDocument != 2)&& (objewaybill.bVoucherTrigger == true || objewaybill.iSendMsgType == 1 || objewaybill.iSendMsgType == 2))
                        {
                            IsDeliveryChallanEWaybill = true;
                        }
                    }
                    objBLPref.InsertTrigger(iCompanyId, items.iVoucherType, items.sSectionName, items.iNatureOfDocument, IsDeliveryChallanEWaybill, ref sError, serverurl);
                }

                // The e-invoice pass runs only when an e-invoice record with a positive id is
                // returned.
                GSTEInvoice objEInvoice = objBLPref.GetEInvoiceDetails(iCompanyId, ref sError);
                if (objEInvoice.iEInvoiceId > 0)
                {
                    BLEInvoice objBLEInvoice = new BLEInvoice();
                    // This call reports into the caller's strError, unlike the sError calls around
                    // it.
                    List<VoucherMapping> objVouMappingI = objBLEInvoice.GetEInvoiceVouchers(iCompanyId, ref strError);
                    List<EInvoice> objEInvoiceMappingView = objBLPref.GetEInvoiceMappingDetails(iCompanyId, ref sError);
                    if (objEInvoiceMappingView != null)
                    {
                        if (objEInvoiceMappingView.Count > 0)
                        {
                            foreach (var mpping in objEInvoiceMappingView)
                            {
                                // These start as defaults for e-invoice mappings whose voucher
                                // type is not among the e-invoice vouchers. In that case the
                                // section name stays empty, nothing is deleted, and InsertTrigger
                                // is called with bDéleteIfExists false.
                                bool bDéleteIfExists = false;
                                bool IsDeliveryChallanEInvoice = true;
                                string sSecName = string.Empty;
                                int sVouType = 0;
                                if (objVouMappingI.Where(x => x.iVoucherType == mpping.iVoucherType).Count() > 0)
                                {
                                    // When several e-invoice vouchers share the voucher type, only
                                    // the first match supplies iVType and the section name.
                                    VoucherMapping objVouMaping = objVouMappingI.Where(x => x.iVoucherType == mpping.iVoucherType).ToList()[0];
                                    sVouType = objVouMaping.iVType;
                                    sSecName = objVouMaping.sSectionName;
                                    if (objVouMaping.iVType == 2 || objVouMaping.sSectionName == "CN-Purchase" || objVouMaping.sSectionName == "DN-Purchase")
                                    {
                                        IsDeliveryChallanEInvoice = false;
                                    }
                                }
                                // Existing e-invoice triggers are deleted only when the flag was
                                // cleared above. The section must also be B2B, IMP, CN-Purchase or
                                // DN-Purchase, and iVType must not be 3. Example: iVType 2 with
                                // section "B2B" deletes. Section "B2C" with iVType 2 does not,
                                // because of the section test.
                                if (IsDeliveryChallanEInvoice == false)
                                {
                                    if (sSecName == "B2B" || sSecName == "IMP" || sSecName== "CN-Purchase" || sSecName== "DN-Purchase")
                                    {
                                        if (sVouType != 3)
                                        {
                                            bDéleteIfExists = true;
                                            objBLPref.DeleteEInvoiceTriggers(iCompanyId, mpping.iVoucherType, ref sError);
                                        }
                                    }
                                }
                                // IsDeliveryChallanEInvoice is not passed on. Only bDéleteIfExists
                                // carries the result of the checks above into the insert.
                                objBLPref.InsertTrigger(iCompanyId, mpping.iVoucherType, "", -1, false, ref sError, "", true, bDéleteIfExists);
                            }
                        }
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] InsertTriggerIfAnyMissed : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }
        #endregion

        #region GetCNDNReturnsLog
        /// <summary>
        /// Collects every validation message, each ending in a new line, so the caller can show
        /// them all at once. An empty result means every check passed.
        /// </summary>
        public string GetCNDNReturnsLog(int iDocDate,string sInvoiceNo, int iInvoiceDate,decimal sInvoiceValue)
        {
            string sError = string.Empty;
            try
            {
                
                if (string.IsNullOrEmpty(sInvoiceNo.Trim()))
                    sError += "Invoice No field is mandatory." + Environment.NewLine;
                if(iInvoiceDate<=0)
                    sError += "Invoice Date field is mandatory." + Environment.NewLine;
                // An invoice dated the same as the document passes. Only a document date lower
                // than the invoice date adds the message.
                if (iDocDate < iInvoiceDate)
                    sError += "Invoice date should always be less than or equal to Document date." + Environment.NewLine;

                if (sInvoiceValue<=0)
                    sError += "Invoice Value field is mandatory." + Environment.NewLine;
                
            }
            catch (Exception ex)
            {
                // If an exception occurs, a message box is shown and an empty string is returned,
                // which reads the same as "no errors".
                FMessageBox.Show(ex.Message, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            return sError;
        }
        #endregion
        #region DataSending_to_GSTN        
        /// <summary>
        /// Returns true when the client holds a usable session, either rebuilt from storage or
        /// confirmed through the OTP popup. Otherwise it returns false with strErr set, except when
        /// the popup closes without verification, which leaves strErr as it was.
        /// </summary>
        public bool DataSending_to_GSTN(int iCompanyId, bool bFileEsign_DSC, string sMonth, int iTag, ref GSTNAuthentication client, ref string gstin, ref string userid, int iFormType, int iReqType,ref string strErr)
        {
            try
            {                
                string retPeriod = string.Empty;
                string gstnnumber = string.Empty;
                string perOrUser = string.Empty;
                string AuthToken = string.Empty;
                string appKey = string.Empty;
                string sessionKey = string.Empty;
                long Expirydt = 0;
                string sCurrent = string.Empty;
                string sMonthtmp = string.Empty;
                string sTableName = string.Empty;
                BLGSPAPI bLGSPAPI = new BLGSPAPI();

                if (sMonth == "")
                {
                    strErr = "Month selection is mandatory";
                    return false;
                }
                
                // The month is turned into a return period before use. That period, kept in
                // sMonthtmp, is what the save check and the OTP records are keyed on.
                sMonth = objBLGen.GetRetPeriod(sMonth);
                
                int iCount = objBLGen.GetGSTNDetails(iCompanyId, iTag, ref retPeriod, ref gstnnumber, ref perOrUser, ref sError);

                if (string.IsNullOrWhiteSpace(gstnnumber))
                {
                    strErr = "GSTIN number is mandatory.";
                    return false;
                }
                else if (gstnnumber.Length < 15)
                {
                    strErr = "'" + gstnnumber + "' GSTIN number length must be 15 characters.";
                    return false;
                }
                else if (!objBE.IsValidGSTIN(gstnnumber))
                {
                    strErr = "'" + gstnnumber + "' Invalid GSTIN number.";
                    return false;
                }
                else if (string.IsNullOrWhiteSpace(perOrUser))
                {
                    strErr = "Define Username and details in GST Preferences - GSTIN tab.";
                    return false;
                }
                // gstin and userid are written back to the caller only after every check has
                // passed.
                gstin = gstnnumber;
                userid = perOrUser;

                DateTime dtCurrent = DateTime.Now;
                long lCurrentSeconds =UpdateDatabase. DateTimeToInt(dtCurrent);

                // Fills Expirydt, the app key, the auth token and the encrypted session key for
                // this GSTIN and user from the stored session, if there is one.
                objBLGen.SessionExpiryDateTime(lCurrentSeconds, gstin, userid, ref Expirydt, ref appKey, ref AuthToken, ref sessionKey, ref sError);
               
                if (bFileEsign_DSC)
                {
                    // Setting the expiry to zero means the reuse branch below fails for any
                    // positive current time. Filing by e-sign or DSC therefore goes through the
                    // OTP flow.
                    Expirydt = 0;
                }

                sMonthtmp = sMonth;
                
                // For form type 1 with request type 2, the return must already be recorded as
                // saved. This check runs before any session reuse or OTP request.
                if (iFormType == 1 && iReqType == 2)
                {
                    if (!objBLGen.CheckSavedOrNot(gstnnumber, perOrUser, sMonthtmp, iFormType, ref sError)) 
                    {
                        strErr = "Save GSTR1 before filing.";
                        return false;
                    }
                }
               
                // The stored session is reused only while its expiry is later than now, which
                // avoids asking for a new OTP.
                if (Expirydt > lCurrentSeconds)
                {
                    lCurrentSeconds = Expirydt;
                    client = new GSTNAuthentication(gstin, userid);

                    client.userid = userid;
                    client.AuthToken = AuthToken;

                    // The app key is kept in a static member of GSTNConstants, so setting it here
                    // affects every later use of that member. The session key is decrypted with it
                    // using AES.
                    GSTNConstants.appKey = GSTNConstants.StringToByteArray(appKey);
                    client.DecryptedKey = EncryptDecrypt.AesDecrypt(sessionKey, GSTNConstants.appKey);
                    string msg = Encoding.UTF8.GetString(client.DecryptedKey);
                    return true;
                }
                else
                {
                    // The default popup timeout of 10 applies when a new OTP is requested.
                    int iRemainingTimeOut = 10;
                    DateTime ApiUsageTime = DateTime.Now;

                    double OTPRequestTime = objBLGen.GetOTPPrvRequstedTime(gstin, userid, sMonthtmp, "Request for OTP", "1", ref sError);
                    // A positive time means an OTP was already requested for this GSTIN, user and
                    // period. No new OTP is requested, and the popup opens with the remaining time
                    // instead. Example: 7.85 becomes "7.85", is cut to "7", and parses to 7.
                    if (OTPRequestTime > 0)
                    {
                        string tmpTime = OTPRequestTime.ToString();
                        tmpTime = tmpTime.Contains(".") ? tmpTime.Remove(tmpTime.IndexOf('.')) : tmpTime;
                        Int32.TryParse(tmpTime, out iRemainingTimeOut);
                    }
                    else
                    {
                        client = new GSTNAuthentication(gstin, userid);
                        GSTNResult<Focus.GSTN.API.Models.Auth.OTPResponseModel> otpResponse = client.RequestOTP();
                        if (otpResponse != null)
                        {
                            if (otpResponse.HttpStatusCode == (int)HttpStatusCode.OK)
                            {
                                // A status code of "1" is recorded as a successful request, and
                                // the flow moves on to the popup. Any other status, or an HTTP
                                // status other than OK, is recorded with "0" and ends the call.
                                if (otpResponse.Data.status_cd == "1")
                                {
                                    objBLGen.SaveAPIDetails(iCompanyId, gstin, userid, sMonthtmp, "Request for OTP", "OTPREQUEST", "", "1", Environment.MachineName, ApiUsageTime, true);
                                }
                                else
                                {
                                    objBLGen.SaveAPIDetails(iCompanyId, gstin, userid, sMonthtmp, "Request for OTP", "OTPREQUEST", "", "0", Environment.MachineName, ApiUsageTime, true);
                                    strErr = "OTP Receiveing Problem";
                                    return false;
                                }
                            }
                            else
                            {
                                objBLGen.SaveAPIDetails(iCompanyId, gstin, userid, sMonthtmp, "Request for OTP", "OTPREQUEST", "", "0", Environment.MachineName, ApiUsageTime, true);
                                strErr = otpResponse.Message;
                                return false;
                            }
                        }
                        else
                        {
                            strErr = "API access is not available,Refer GSTIN tab under GST Preferences";
                            return false;
                        }
                    }
                    // The popup is modal, so the result is read only after it closes.
                    var dlg = new wndOTPPopup(iRemainingTimeOut, gstin, userid,sMonthtmp);
                    dlg.ShowDialog();
                  

                    if (dlg.bOTPVerify)
                        return true;
                }
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                FConvert.LogFile("FocusGSPAPI.log", DateTime.Now.ToString() + " [ClsDradeVel] DataSending_to_GSTN : " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Does nothing for an empty log. Otherwise it asks whether to open the upload log. Option
        /// 0 is "Ok", the first option added, and passes true to GSTR1UploadLogOpen. Any other
        /// choice passes false.
        /// </summary>
        private void ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            if (!string.IsNullOrEmpty(sTransactionsLog))
            {
                FDtlsMessgebox fMessage = new FDtlsMessgebox();
                fMessage.AddOption("Ok", "It will open upload log");
                fMessage.AddOption("Cancel", "Return to screen");
                fMessage.Show("RCM Log", " Some transactions are not valid to raise RCM Self Invoices. Do you want to check the log?", " Else Select Cancel", false, true);
                int choice = fMessage.SelectedOption;
                if (choice == 0)
                {
                    BLGSTR1 objBLST = new BLGSTR1();
                    objBLST.GSTR1UploadLogOpen(sTransactionsLog, sLogFileName, true);
                }
                else
                {
                    BLGSTR1 objBLST = new BLGSTR1();
                    objBLST.GSTR1UploadLogOpen(sTransactionsLog, sLogFileName, false);
                }
            }
        }
        #endregion
        #region Load Selected Master State

        /// <summary>
        /// Sets the GST state of a debtor, creditor or bank account master from the first two
        /// digits of its GSTIN, then saves the master. It returns true on every path, including an
        /// invalid GSTIN and an exception, so the caller's load never stops here.
        /// </summary>
        public bool GSTINStateLoad(int MasterTypeId, int iMasterId, int iRowIndex, int iColIndex, string ControlName, Master objMaster, ref MasterDataInfo objData, ServSetting objServSetting)
        {
            try
            {

                if (iMasterId > 0)
                {
                    MasterAPI masterInfo = new MasterAPI();

                    // Loads the full master record through the service layer so that it can be
                    // changed and saved back whole.
                    Output recMasterRow = Connection.CallServeRequest(ServiceType.MasterN, new object[] { MastersMethods.Master, 1, iMasterId, 0, 0, 0, false });
                    masterInfo = (MasterAPI)recMasterRow.ReturnData;

                    if (masterInfo.AccountType == AccountType.Sundry_Debtors || masterInfo.AccountType == AccountType.Sundry_Creditors || masterInfo.AccountType == AccountType.Bank_Accounts)
                    {
                        if (masterInfo != null)
                        {
                            var getGSTIN = masterInfo.HeaderData.MAPIDataRow.GetField("GSTIN");
                            if (getGSTIN != null)
                            {
                                // The GSTIN text is read from the Tag of the field's IdNamePair,
                                // not from the field itself.
                                IdNamePair getGSTINValue = (IdNamePair)getGSTIN;
                                string GSTINVal = Convert.ToString(getGSTINValue.Tag);
                                if (!string.IsNullOrEmpty(GSTINVal))
                                {

                                    // An invalid GSTIN is only logged. The master is left
                                    // unchanged.
                                    if (!objBE.IsValidGSTIN(GSTINVal))
                                    {
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINStateLoad : Customer/Vendor (" + masterInfo.Name + "-" + masterInfo.Code + ") GSTIN is not valid.");
                                        return true;
                                    }

                                    // The first two characters are parsed as a number to look up
                                    // the state master. For example, "27ABCDE1234F1Z5" gives 27.
                                    // Non-digit leading characters would throw and be caught
                                    // below.
                                    int StateMasterId = objBLGen.GetPOSStateiMasterId(Convert.ToInt32(GSTINVal.Substring(0, 2)));
                                    var getGSTState = masterInfo.HeaderData.MAPIDataRow.GetField("GSTStateName");
                                    if (getGSTState != null)
                                    {
                                        IdNamePair getState = (IdNamePair)getGSTState;
                                        // The state's MasterField is changed in place inside the
                                        // loaded record, so the save below carries the new
                                        // MasterId.
                                        MasterField mastField = (MasterField)getState.Tag;
                                        mastField.MasterId = StateMasterId;
                                    }

                                    string sError = string.Empty;
                                    Output outref = Connection.CallServeRequest(ServiceType.MasterN, new object[] { MastersMethods.Save, masterInfo, sError });

                                    if (!string.IsNullOrEmpty(sError))
                                    {
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] GSTINStateLoad : CallServeRequest - " + sError);
                                    }
                                    int result = Convert.ToInt32(outref.ReturnData);
                                    // Success is logged only when the save returns a positive
                                    // value. Otherwise nothing more is logged.
                                    if (result > 0)
                                    {
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINStateLoad : Customer/Vendor (" + masterInfo.Name + "-" + masterInfo.Code + ") State updated successfully.");
                                    }
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINStateLoad : " + ex.Message);
            }
            return true;
        }
        #endregion
    }
}
