/*
 * Validates the GST returns online credentials entered on one row of the multi-entity returns grid
 * and records the result in that row. A click on the row's action column checks that the row has a
 * tag, a GSTIN and a username and that no other filled row uses the same tag. It then posts the
 * taxpayer's company details, built from the tag's master details, to the taxpayer API. Next it
 * checks that the GSTIN is enabled and requests an access token, showing an OTP popup when no
 * token comes back. Credentials are saved only once a token is held, and the row is then marked
 * "Matched" or "Unmatched". The shared sError field carries error text between the business-layer
 * calls and this code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;

using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using FControls;

namespace DradeVel.UI
{
    public partial class grdPreferences:Grid
    {
        /// <summary>
        /// Acts only on clicks in grid column 4; clicks on any other column do nothing. Any
        /// exception, including one rethrown by SaveTaxpayerdetailsMultiEntity or a null list from
        /// GetDGVReturnsCredentials, ends in the catch, which shows and logs the message.
        /// </summary>
        private void fgReturnsMultiEntity_Click(Object sender, FGrid.ClickEventArgs e)
        {
            try
            {
                int iRowIndex = e.RowIndex;
                int iColIndex = e.ColumnIndex;
                
                if (iColIndex == 4)
                {
                    // The tag column's value is its master id, while GSTIN and username are read
                    // as display text; an empty tag cell converts to 0 and fails the next check.
                    int iTagMasterId = Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRowIndex, "sMETagId"));
                    string strGSTIN = Convert.ToString(fgReturnsMultiEntity.GetText(iRowIndex, "sGSTIN"));
                    string strGSTUsername = Convert.ToString(fgReturnsMultiEntity.GetText(iRowIndex, "sGSTUsername"));

                    if (iTagMasterId <= 0)
                    {
                        FMessageBox.Show("Tag Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(strGSTIN))
                    {
                        FMessageBox.Show("GSTIN is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(strGSTUsername))
                    {
                        FMessageBox.Show("GST Username is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Passing the clicked row's index leaves that row out of the list, so a row is
                    // not counted as a duplicate of itself.
                    List<ReturnsCredentials> lstReturnsCredentials = GetDGVReturnsCredentials(iRowIndex);
                    if (lstReturnsCredentials.Count > 0)
                    {
                        // Rows compare only by tag id. For example, if rows 0 and 2 both hold tag
                        // 5, clicking row 2 finds row 0 and stops with the duplicate message.
                        if (lstReturnsCredentials.Where(x => x.iTagMasterId == iTagMasterId).Count() > 0)
                        {
                            FMessageBox.Show("Duplicate entry is not allowed.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    // A null or empty CDID string gives 0, and a non-numeric string throws into
                    // the catch. With a CDID of 0, SaveTaxpayerdetailsMultiEntity posts nothing.
                    string sCDIDNo = objBLGen.GETFocus_CDID(false);
                    int iCDIDNo = string.IsNullOrEmpty(sCDIDNo) ? 0 : Convert.ToInt32(sCDIDNo);

                    //Get ASSEMBLY Information
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    // The executing assembly's file version is passed on as the patch version and
                    // ends up in the product type label sent with the taxpayer details.
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
                    string sPatchVersion = fvi.FileVersion;

                    int iYearID = GetiYearID.iYearID;
                    int iUsrId = Convert.ToInt32(Application.Current.Properties["UserId"]);
                    string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                    int accountingDate = Convert.ToInt32(Application.Current.Properties["AccountingDate"]);

                    //Method to save TaxPayer Details
                    SaveTaxpayerdetailsMultiEntity(iCDIDNo, sPatchVersion, "", sCompanyCode, strGSTIN, iTagMasterId, "", "", "", "", strGSTUsername);

                    // Only tag id, GSTIN and username are filled here. These three fields are all
                    // that ValidateGSTRCredentials reads, and it passes the same object on to be
                    // saved.
                    ReturnsCredentials objReturnsCredentials = new ReturnsCredentials();
                    objReturnsCredentials.iTagMasterId = iTagMasterId;
                    objReturnsCredentials.sGSTIN = strGSTIN;
                    objReturnsCredentials.sGSTUserName = strGSTUsername;
                    string sErrMsg = string.Empty;
                    int iGSTR_EnableStatus = 0;
                    // iGSTR_EnableStatus reports how far validation got: 0 means the GSTIN
                    // enablement check failed, and 1 means it passed and the later token or save
                    // step decided the result.
                    bool isValidCredentials = ValidateGSTRCredentials(objReturnsCredentials, sCompanyCode, ref iGSTR_EnableStatus, ref sErrMsg);
                    if (isValidCredentials)
                    {
                        fgReturnsMultiEntity.SetCellText(iRowIndex, "sGSTEnableStatus", "Matched");
                        FMessageBox.Show("GST Returns online credentials successfully validated.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        // The row is marked "Unmatched" on every failure before the message is
                        // chosen, so the grid always reflects the last validation attempt.
                        fgReturnsMultiEntity.SetCellText(iRowIndex, "sGSTEnableStatus", "Unmatched");

                        // On an enablement failure, sErrMsg already holds a readable message built
                        // by ValidateGSTRCredentials, so it is shown as it is.
                        if (iGSTR_EnableStatus == 0)
                        {
                            FMessageBox.Show(sErrMsg, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(sErrMsg))
                            {
                                FMessageBox.Show("GST Returns online credentials validate failed - " + sErrMsg, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                // This message is reached when the token step fails without any
                                // error text. An example is the OTP popup returning no access
                                // token and no error.
                                FMessageBox.Show("Provide valid credentials as created by you for enabling GST Returns online integration for Almeno Landatix as your GSP on the GST portal.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] fgReturnsMultiEntity_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the GSTIN is enabled, an access token is obtained directly or
        /// through OTP, and the credentials are saved without error. Every false return leaves the
        /// reason in sErrMsg, which can be empty, and sets iEnableStatus to 0 or 1 as described at
        /// the call site.
        /// </summary>
        private bool ValidateGSTRCredentials(ReturnsCredentials _ReturnsCredentials, string sCompanyCode, ref int iEnableStatus, ref string sErrMsg)
        {
            try
            {
                // The wait cursor covers both API calls. It is set back to the arrow only while
                // the modal OTP popup is open.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // The CDID is read again here rather than taken from the caller, with the same
                    // rule that empty gives 0.
                    string sCDIDNo = objBLGen.GETFocus_CDID(false);
                    int iCDIDNo = string.IsNullOrEmpty(sCDIDNo) ? 0 : Convert.ToInt32(sCDIDNo);
                    EWayBill _client = new EWayBill();
                    CheckTaxpayer _checkTaxPayer = new CheckTaxpayer();
                    _checkTaxPayer.iCDIDNo = iCDIDNo;
                    _checkTaxPayer.sGSTINNo = _ReturnsCredentials.sGSTIN;
                    string url = GSTNConstants.Check_TaxpayerURL;
                    _checkTaxPayer.iCheckEnable = 4;
                    var result = _client.Check_Taxpayer(url, _checkTaxPayer);
                    // A status of -1 or 0 is treated as failure. Any other status continues to the
                    // token request.
                    if (result.iStatus == -1 || result.iStatus == 0)
                    {
                        // call failed
                        iEnableStatus = 0;
                        if (!string.IsNullOrEmpty(result.sMessage))
                        {
                            var message = result.sMessage;

                            // A server message containing this phrase is replaced with an expiry
                            // message that names the CDID. For example, with CDID 1234 the text
                            // begins "CDID 1234 – GST Returns online validity has expired".
                            if (message.Contains("extending GST Returns online"))
                            {
                                message = "CDID " + iCDIDNo.ToString() + " – GST Returns online validity has expired. Please contact support team for validity extension";
                            }

                            sErrMsg = message;
                        }
                        else
                        {
                            sErrMsg = "Please contact Almeno Support for enabling GST Returns online integration feature for your GSTIN";
                        }
                        
                        return false;
                    }

                    //Success
                    iEnableStatus = 1;
                    // The state code defaults to "0" and is replaced by the GSTIN's first two
                    // characters when it has at least two. For example, "29ABCDE1234F1Z5" gives
                    // "29", while a one-character GSTIN keeps "0".
                    string sGSTIN_StateCode = "0";
                    if(!string.IsNullOrWhiteSpace(_ReturnsCredentials.sGSTIN))
                    {
                        if(_ReturnsCredentials.sGSTIN.Length > 1)
                        {
                            //GST first 2 chars..
                            sGSTIN_StateCode = _ReturnsCredentials.sGSTIN.Substring(0, 2);
                        }
                    }

                    // Validate Provided Credentials...
                    ReturnsAPIPayload objReturnsAPIPayload = new ReturnsAPIPayload();
                    objReturnsAPIPayload.iFocusCDID = iCDIDNo;
                    objReturnsAPIPayload.sCompanyCode = sCompanyCode;
                    objReturnsAPIPayload.userid = _ReturnsCredentials.sGSTUserName;
                    objReturnsAPIPayload.gstin = _ReturnsCredentials.sGSTIN;
                    objReturnsAPIPayload.statecd = sGSTIN_StateCode;
                    objReturnsAPIPayload.jsondata = "";
                    objReturnsAPIPayload.otp = "";
                    // The payload starts as an OTP request with empty OTP and JSON data. The OTP
                    // popup receives this payload and hands back an updated one.
                    objReturnsAPIPayload.apiaction = "OTPREQUEST";

                    // sError is a field shared with the business-layer calls, so it is cleared
                    // before each use to keep old text from being taken as a new error.
                    sError = string.Empty;
                    string strToken = string.Empty;
                    // The result has three outcomes: success with a token, which is used directly;
                    // success without a token, which needs the OTP popup; or failure, with error
                    // text in sError.
                    bool bAuth = objBLGen.GSTReturnsAPIAccessToken(objReturnsAPIPayload, ref strToken, ref sError);
                    if (bAuth)
                    {
                        if (string.IsNullOrEmpty(strToken))
                        {
                            // Call authtoken with OTP
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                // The popup is given a countdown value of 10 along with the
                                // payload.
                                int iCountDown = 10;
                                wndOTPPopup popup = new wndOTPPopup(objReturnsAPIPayload, iCountDown);
                                popup.ShowDialog();
                                if (popup.bOTPVerify)
                                {
                                    objReturnsAPIPayload = popup.AuthTokenPayload;
                                }
                                else
                                {
                                    // The popup's payload replaces the local one even when
                                    // verification fails. The method returns early only if that
                                    // payload carries a non-blank error; otherwise it continues to
                                    // the access token check.
                                    objReturnsAPIPayload = popup.AuthTokenPayload;
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(objReturnsAPIPayload.error)))
                                    {
                                        sError = objReturnsAPIPayload.error.ToString();
                                        if (!string.IsNullOrEmpty(sError))
                                        {
                                            sError = "Auth token failed - " + sError;
                                        }
                                        else
                                        {
                                            sError = "Auth token failed";
                                        }
                                        sErrMsg = sError;
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            objReturnsAPIPayload.accesstoken = strToken;
                        }

                        // Credentials are saved only when an access token exists, whether it came
                        // from the first call or from the popup. Any non-blank sError from the
                        // save turns the result into false.
                        if (!string.IsNullOrWhiteSpace(objReturnsAPIPayload.accesstoken))
                        {
                            sError = string.Empty;
                            objBLPref.SaveReturnsCredentials(iCompId, _ReturnsCredentials, ref sError);
                            if (!string.IsNullOrWhiteSpace(sError))
                            {
                                sErrMsg = sError;
                                return false;
                            }
                        }
                        else
                        {
                            // No token and no error text: false with an empty sErrMsg, which the
                            // caller reports with its generic credentials message.
                            return false;
                        }
                    }
                    else
                    {
                        // The error text is parsed as a JSON array of EWBErrorInfo, and each desc
                        // is joined on its own line. Text that is not such an array makes
                        // Deserialize throw into the catch below.
                        if(!string.IsNullOrWhiteSpace(sError))
                        {
                            sErrMsg = string.Empty;
                            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                            List<EWBErrorInfo> lstErr = jss.Deserialize<List<EWBErrorInfo>>(sError);
                            foreach (EWBErrorInfo chk in lstErr)
                            {
                                sErrMsg = sErrMsg + chk.desc + Environment.NewLine;
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown and logged here and then reported as false, so the caller
                // marks the row "Unmatched" and may show a second message.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] ValidateGSTRCredentials : " + ex.Message);
                return false;
            }

            // Reached only after a token was obtained and the save reported no error.
            return true;
        }

        /// <summary>
        /// Builds the list of filled rows other than iRowIndex, used by the caller's duplicate
        /// check. On an exception it shows the message and returns null instead of a list.
        /// </summary>
        private List<ReturnsCredentials> GetDGVReturnsCredentials(int iRowIndex)
        {
            List<ReturnsCredentials> lstReturnsCredentials = new List<ReturnsCredentials>();
            try
            {
                for (int iRow = 0; iRow < fgReturnsMultiEntity.GridRows; iRow++)
                {
                    // Skipping the excluded row before the blank-row test means a blank clicked
                    // row does not end the scan early.
                    if (iRowIndex == iRow)
                    {
                        continue;
                    }

                    // Check for blank row
                    if (Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRow, "sMETagId")) <= 0)
                    {
                        // The first row without a tag ends the scan, so filled rows after a gap
                        // are not read. For example, with tags 5, 0, 7 in rows 0 to 2 and row 2
                        // clicked, only row 0 is collected.
                        break;
                    }

                    // Valid rows...
                    if (Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRow, "sMETagId")) > 0
                        && !string.IsNullOrEmpty(fgReturnsMultiEntity.GetText(iRow, "sGSTIN").ToString())
                        && !string.IsNullOrEmpty(fgReturnsMultiEntity.GetText(iRow, "sGSTUsername").ToString()))
                    {
                        // A row is collected only if GSTIN and username are also non-empty. A row
                        // with a tag but a blank GSTIN is skipped without ending the scan.
                        lstReturnsCredentials.Add(new ReturnsCredentials()
                        {
                            sTagMasterName = Convert.ToString(fgReturnsMultiEntity.GetText(iRow, "sMETagId")),
                            iTagMasterId = Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRow, "sMETagId")),
                            sGSTIN = Convert.ToString(fgReturnsMultiEntity.GetText(iRow, "sGSTIN")),
                            sGSTUserName = fgReturnsMultiEntity.GetText(iRow, "sGSTUsername").ToString(),
                            sGSTEnableStatus = Convert.ToString(fgReturnsMultiEntity.GetText(iRow, "sGSTEnableStatus")),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] GetDGVReturnsCredentials : " + ex.Message);
                return null;
            }
            return lstReturnsCredentials;
        }

        /// <summary>
        /// Method to save TaxpayerDetails
        /// </summary>
        public void SaveTaxpayerdetailsMultiEntity(int iGSTCDID, string sPatchVersion, string sCompanyName, string sCompanyCode, string sTaxpayerGSTIN,
            int iTagMasterId, string sEntryEWBUsername, string sEntryEWBPassword, string sEntryEInvUsername, string sEntryEInvPassword, string sGSTUsername = "")
        {
            // Posts the company details for one tag to the taxpayer API. Detail fields are filled
            // only when iTagMasterId is positive; otherwise the GSTIN stays unset and nothing is
            // posted.
            try
            {
                string sTagCompanyCode = string.Empty;
                string sCompanyGUID = string.Empty;
                string sGSTNO = string.Empty;
                string sStateID = string.Empty;
                string sState = string.Empty;
                string sCompanyEntiryName = string.Empty;
                string sCompanyPanNo = string.Empty;
                string sCity = string.Empty;
                string sAddress1 = string.Empty;
                string sContactPersonName = string.Empty;
                string sContactNo = string.Empty;
                string sZipcode = string.Empty;
                string sPhoneNo = string.Empty;
                string sEmail = string.Empty;
                string sCountryName = string.Empty;
                string sCountryCode = string.Empty;
                
                BL_DateTime objfilldate = new BL_DateTime();
                BLPreferences objBLPreferences = new BLPreferences();
                EWayBill client = new EWayBill();
                TaxPayer_Company_Details objTaxPayer = new TaxPayer_Company_Details();

                objTaxPayer.iFocus_CDID = iGSTCDID;
                objTaxPayer.sCompanyCode = sCompanyCode;

                // All the local strings start empty, so any detail the tag lookup leaves unfilled
                // is sent as an empty string.
                if (iTagMasterId > 0)
                {
                    // The tag lookup uses the company id and the selected multi-entity option, and
                    // it fills the locals by reference, including the company GUID and tag company
                    // code.
                    objBLGen.GetMultiEnityTagDetailsAPI(iCompId, foptMultiEntity.SelectedID, iTagMasterId,
                        ref sCompanyGUID, ref sGSTNO, ref sStateID, ref sCity, ref sCompanyPanNo, ref sCompanyEntiryName, ref sAddress1,
                        ref sContactPersonName, ref sContactNo, ref sPhoneNo, ref sZipcode, ref sEmail, ref sCountryName, ref sCountryCode, ref sTagCompanyCode);
                    // A non-blank company name from the caller takes priority over the tag's
                    // entity name. For the GSTIN it is the other way round: the tag's GSTIN wins,
                    // and the caller's is used only when the tag has none.
                    if (!string.IsNullOrWhiteSpace(sCompanyName))
                    {
                        objTaxPayer.sCompanyName = sCompanyName;
                    }
                    else
                    {
                        objTaxPayer.sCompanyName = sCompanyEntiryName;
                    }
                    if (!string.IsNullOrEmpty(sGSTNO))
                    {
                        objTaxPayer.sGSTINNo = sGSTNO;
                    }
                    else
                    {
                        objTaxPayer.sGSTINNo = sTaxpayerGSTIN;
                    }
                    objTaxPayer.sGSTUserName = sGSTUsername;
                    objTaxPayer.sContactpersonName = sContactPersonName;
                    objTaxPayer.sAddress1 = sAddress1;
                    objTaxPayer.sAddress2 = "";
                    objTaxPayer.sCity = sCity;
                    // Fetch State
                    if (sStateID != "")
                    {
                        // The state id must convert to an integer; non-numeric text throws. An
                        // empty id leaves the state name empty.
                        sState = objBLGen.GetStatenameFromMasterID(Convert.ToInt32(sStateID));
                    }
                    objTaxPayer.sState = sState;
                    objTaxPayer.sPANNo = sCompanyPanNo;
                    objTaxPayer.sMobile = sContactNo;
                    objTaxPayer.sPhoneNo = sPhoneNo;
                    objTaxPayer.sZipcode = sZipcode;
                    objTaxPayer.sEmail = sEmail;

                    objTaxPayer.sEWBUserName = sEntryEWBUsername;
                    objTaxPayer.sEWBPassword = sEntryEWBPassword;
                    objTaxPayer.seInvoiceusername = sEntryEInvUsername;
                    objTaxPayer.seInvoicePassword = sEntryEInvPassword;
                    objTaxPayer.bMultientity = true;
                }

                // Registration, created and modified dates all come from the current time through
                // the same Date.DateToInt conversion.
                objTaxPayer.iRegistrationDate = Date.DateToInt(DateTime.Now);
                objTaxPayer.bOnlineAPIaccess = true;
                objTaxPayer.iGSPId = 1;
                objTaxPayer.iCreatedDate = Date.DateToInt(DateTime.Now);
                objTaxPayer.iModifiedDate = Date.DateToInt(DateTime.Now);
                objTaxPayer.sProductType = "Almeno9 - (" + sPatchVersion + ")";

                // The post is skipped when no GSTIN was resolved or the CDID is 0 or less. The
                // response is not read, so a failed post is not reported to the caller.
                if (!string.IsNullOrEmpty(objTaxPayer.sGSTINNo)
                    && objTaxPayer.iFocus_CDID > 0)
                {
                    string url = GSTNConstants.Post_TaxpayerCompanyDetailsURL;
                    var response = client.Post_CompanyDetails(url, objTaxPayer);
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, so the click handler's catch shows and logs
                // them, and validation of that row does not take place.
                throw;
            }
        }
    }
}
