/*
 * Fills the preferences screen from saved GST settings and sends some of those settings back out.
 * BindPreferencesData reads the stored preferences for the current company and year. It then reads
 * the integration, e-way bill, e-invoice and returns-credential records and sets checkboxes,
 * option lists, text boxes and visibility from them. When no saved record exists, it seeds default
 * values for a master field instead. SaveITConCapitalGoods hands the capital-goods grid rows to
 * the business layer and reports failure with a message box. SaveTaxpayerdetails copies company,
 * contact and credential fields from the screen into a taxpayer record and posts it through the
 * e-way bill client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using FControls;
using System.Windows;
using Focus.Conn;
using DradeVel.UI;
using MessageBox = System.Windows.MessageBox;
using Newtonsoft.Json;
using Focus.GSTN.API;
using Newtonsoft.Json.Linq;
using GSTN = Focus.GSTN;
using Focus.Transactions.UI;
using Color = System.Windows.Media.Color;

namespace DradeVel.UI
{
    public partial class grdPreferences
    {
        /// <summary>
        /// Builds the taxpayer record only from the current control values, the caller's company
        /// code and patch version, and the CDID from the business layer, so the screen must already
        /// hold the data to send. The post is made only when multi-entity is unchecked, a GSTIN is
        /// entered and the CDID is positive; otherwise nothing is sent. The method returns nothing
        /// to its caller.
        /// </summary>
        private void SaveTaxpayerdetails(string sCompanyCode, string sPatchVersion)
        {
            string sFocus_CDID = "";
            // The CDID comes back as a string; the next line turns it into the number used by the
            // post guard below.
            sFocus_CDID = objBLGen.GETFocus_CDID(false);
            // A null or empty id becomes 0, and 0 later blocks the post. A non-numeric string
            // makes Convert.ToInt32 throw, and this method has no catch of its own.
            int iFocus_CDID = string.IsNullOrEmpty(sFocus_CDID) ? 0 : Convert.ToInt32(sFocus_CDID);
            GSTN.API.Clients.EWayBill objEWayBill = new GSTN.API.Clients.EWayBill();
            GSTN.API.Models.EWayBill.TaxPayer_Company_Details objTaxpayerCompDetails = new GSTN.API.Models.EWayBill.TaxPayer_Company_Details();
            objTaxpayerCompDetails.sCompanyName = ftxtCompName.Text;
            objTaxpayerCompDetails.sCompanyCode = sCompanyCode;
            objTaxpayerCompDetails.iFocus_CDID = iFocus_CDID;
            objTaxpayerCompDetails.sGSTINNo = ftxtCompGSTIN.Text;
            objTaxpayerCompDetails.sPANNo = ftxtCompPAN.Text;
            objTaxpayerCompDetails.sGSTUserName = ftxtReturnsUsername.Text;
            objTaxpayerCompDetails.sEWBUserName = ftxteWayBillUsername.Text;
            objTaxpayerCompDetails.sEWBPassword = ftxteWayBillPassword.Text;
            objTaxpayerCompDetails.sContactpersonName = ftxtInContactPersonName.Text;
            objTaxpayerCompDetails.sMobile = ftxtInMobileNo.Text;
            objTaxpayerCompDetails.sPhoneNo = ftxtInPhoneNo.Text;
            objTaxpayerCompDetails.sAddress1 = ftxtInAddress.Text;
            objTaxpayerCompDetails.sAddress2 = ftxtInAddress1.Text;
            objTaxpayerCompDetails.sCity = foptCity.Text;
            objTaxpayerCompDetails.sState = Convert.ToString(foptState.Text);
            objTaxpayerCompDetails.sZipcode = ftxtInPIN.Text;
            objTaxpayerCompDetails.sEmail = ftxtInEmail.Text;
            // The registration, created and modified dates are all stamped from the current clock
            // through Date.DateToInt, so each save sends today's date rather than a stored one.
            objTaxpayerCompDetails.iRegistrationDate = Date.DateToInt(DateTime.Now);
            // The product-type label puts the caller's patch version inside parentheses after a
            // fixed prefix.
            objTaxpayerCompDetails.sProductType = "Focus9 - (" + sPatchVersion + ")";
            objTaxpayerCompDetails.sEWBUserName = ftxteWayBillUsername.Text;
            objTaxpayerCompDetails.sEWBPassword = ftxteWayBillPassword.Text;
            // Online API access and the GSP id are fixed values here and do not depend on anything
            // on the screen.
            objTaxpayerCompDetails.bOnlineAPIaccess = true;
            objTaxpayerCompDetails.iGSPId = 1;
            objTaxpayerCompDetails.iCreatedDate = Date.DateToInt(DateTime.Now);
            objTaxpayerCompDetails.iModifiedDate = Date.DateToInt(DateTime.Now);
            objTaxpayerCompDetails.seInvoiceusername = ftxteInvUsername.Text;
            objTaxpayerCompDetails.seInvoicePassword = ftxteInvPassword.Text;
            // IsChecked is a nullable bool, so only an explicit false enters this block; a checked
            // or indeterminate checkbox skips the post the same way.
            if (chkMultiEntity.IsChecked == false)
            {
                objTaxpayerCompDetails.bMultientity = false;
                // Both a non-empty GSTIN and a positive CDID are needed. For example, an empty
                // CDID string gives 0 above, so no request is made.
                if (!string.IsNullOrEmpty(objTaxpayerCompDetails.sGSTINNo) && objTaxpayerCompDetails.iFocus_CDID > 0)
                {
                    // The endpoint comes from the shared constants, and the filled record is
                    // posted to it in a single call.
                    string apiURL = GSTNConstants.Post_TaxpayerCompanyDetailsURL;
                    GSTN.API.Models.EWayBill.FResult objresult = objEWayBill.Post_CompanyDetails(apiURL, objTaxpayerCompDetails);
                }
            }
        }
        /// <summary>
        /// Returns true unless the business layer returns -1 or an exception occurs.
        /// GetEligibleCapitalGoodsData runs as an argument inside the try block, so failures while
        /// reading the grid are caught here too. The sError field is passed by reference, and the
        /// business layer fills it with the message shown on failure.
        /// </summary>
        private bool SaveITConCapitalGoods(int iCompanyId, int iCDId)
        {
            try
            {
                int iResult = objBLPref.SavePreferencesDetailsITC(iCompanyId, GetEligibleCapitalGoodsData(), iCDId, ref sError);
                // Only -1 counts as failure, so any other result, including 0, is reported as
                // success.
                if (iResult == -1)
                {
                    // The text shown is whatever the save call placed in the shared sError field.
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                return true;
            }
            catch (Exception ec)
            {
                // On an exception the user sees the message. The same message is written with a
                // timestamp and method tag to the UI log file, and false is returned.
                FMessageBox.Show(ec.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveITConCapitalGoods : " + ec.Message);
                return false;
            }
        }
        /// <summary>
        /// Grid columns are created first, then the saved preferences for the company and the
        /// current year are read. A null result is logged and the method returns with the controls
        /// untouched. A record whose iCDId is positive is treated as saved and spread across the
        /// screen. Any other record is treated as a new company: only the name fields are filled
        /// and a master default value is seeded. Any exception is shown and logged, and controls
        /// set before it keep their values.
        /// </summary>
        private void BindPreferencesData()
        {
            try
            {
                // The capital-goods grid gets its columns before anything else, so the grid is
                // ready when BindDGVITCOnCapitalGoods fills it further down.
                CreateColumnsForEligibleCapitalGoodsTaxesGrid();
                int iYearId = GetiYearID.iYearID;
                // sError is the class-level message field; here it is only used in the log line
                // when the result is null.
                GSTPreferences objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                if (objPref != null)
                {
                    // A positive iCDId marks an existing saved record; zero or less falls to the
                    // new-company branch at the end.
                    if (objPref.iCDId > 0)
                    {
                        // The record and its CDID are kept in class fields so other members of the
                        // class can use them after binding.
                        objGSTPref = objPref;
                        iPublicCDID = objPref.iCDId;
                        // A positive tag means multi-entity mode. The tag selector is checked and
                        // locked on the stored tag, and the single-company fields are reset
                        // instead of filled. The tabs, e-way bill section, signature, ISD and the
                        // two state buttons are hidden.
                        if (objPref.iTag > 0)
                        {
                            chkMultiEntity.IsChecked = true;
                            foptMultiEntity.IsEnabled = false;
                            foptMultiEntity.SelectedID = objPref.iTag;
                            List<IdNamePair> lsttag = objBLGen.GetFATag(ref sError);
                            // When exactly one tag exists, its name is taken from the list.
                            // Otherwise the name comes from the selector's current text after
                            // SelectedID was set.
                            if (lsttag.Count == 1)
                            {
                                sMultiEntityTagName = lsttag[0].Name;
                            }
                            else
                            {
                                sMultiEntityTagName = foptMultiEntity.Text;
                            }
                            // ResetControls runs after the tag name is captured, so the reset
                            // cannot change the name stored above.
                            ResetControls();
                            EnableDisableMenuTabItems(false);
                            EWayBillVisibility(false);
                            TypeofSignature.Visibility = Visibility.Hidden;
                            ISD.Visibility = Visibility.Hidden;
                            btndaman.Visibility = Visibility.Hidden;
                            btndau.Visibility = Visibility.Hidden;

                        }
                        else
                        {
                            // Single-company mode: the company, state, tax and bank fields are
                            // filled from the record.
                            ftxtCompName.Text = objPref.sCompanyName;
                            ftxtLegalName.Text = objPref.sLegalName;
                            // A stored state id of 25 is shown as no state: GSTIN and state code
                            // are blank and the state selector is set to 0. Every other id is
                            // shown as stored.
                            if (objPref.iStateName == 25) { 
                                ftxtCompGSTIN.Text = "";
                                foptState.SelectedID = 0;
                                ftxtCompStateCode.Text = "";
                            }
                            else { 
                            ftxtCompGSTIN.Text = (objPref.sGSTIN);
                            foptState.SelectedID = objPref.iStateName;
                                ftxtCompStateCode.Text = (objPref.sStateCode);
                            }
                            fdtpCompGSTINRegDate.Date = Convert.ToInt32(objPref.iGSTRegistrationDate);
                            // A stored TIN of "0" is shown as an empty box.
                            ftxtCompOldTIN.Text = objPref.sTIN == "0" ? "" : Convert.ToString(objPref.sTIN);
                            ftxtCompLastFYTurnover.Text = Convert.ToString(objPref.fAggregateTurnOverLFY);
                            ftxtCompAprJunTurnover.Text = Convert.ToString(objPref.fAggregateTurnOverAprJun);
                            ftxtCompPAN.Text = Convert.ToString(objPref.sCompanyPAN);
                            // The stored taxpayer type is used directly as the combo index, so its
                            // numbering must match the order of the combo's items.
                            fcboTaxPayersType.SelectedIndex = Convert.ToInt32(objPref.iTypeofTaxPayer);
                            ftxtCompBankName.Text = objPref.sNameoftheBank;
                            ftxtCompBankBranch.Text = objPref.sBranch;
                            ftxtCompBankAcctNo.Text = objPref.sAccountNo;
                            ftxtBranchIFSC.Text = objPref.sBranchIFSC;
                            ftxtUPIID.Text = objPref.sUPIID;
                            ftxtCompPIN.Text = objPref.sPIN;

                            // An old state id of 25 or a current state id of 26 shows the old
                            // GSTIN, state and state code and makes both buttons visible. Any
                            // other pair hides the buttons and leaves the old fields as they are.
                            if (objPref.iOLDStateName == 25 || (objPref.iStateName == 26))
                            {
                                txtOLDGSTIN.Text = (objPref.sOLDGSTIN);
                                txtOLDStatename.Text = Convert.ToString(objPref.iOLDStateName);
                                txtOLDStateCode.Text = (objPref.sOLDStateCode);
                                btndaman.Visibility = Visibility.Visible;
                                btndau.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                btndaman.Visibility = Visibility.Hidden;
                                btndau.Visibility = Visibility.Hidden;
                            }
                        }
                        // iShippingDetails picks the radio: 0 is the accounts master, 1 a separate
                        // master, 2 voucher level. Only 1 shows the GSTIN-validation checkbox and
                        // sets its value from the record. Any other value leaves all three radios
                        // as they were.
                        if (objPref.iShippingDetails == 0)
                        {
                            rbShipAddrAccountsMaster.IsChecked = true;
                            chkShipMasterValidateGSTIN.Visibility = Visibility.Collapsed;
                            chkShipMasterValidateGSTIN.IsChecked = false;
                        }
                        else if (objPref.iShippingDetails == 1)
                        {
                            rbShipAddrSeparateMaster.IsChecked = true;
                            foptShipAddrSeparateMaster.Visibility = Visibility.Visible;
                            foptShipAddrSeparateMaster.IsEnabled = true;
                            foptShipAddrSeparateMaster.SelectedID = objPref.iShipAddIsASeperateMaster;
                            chkShipMasterValidateGSTIN.Visibility = Visibility.Visible;
                            chkShipMasterValidateGSTIN.IsChecked = objPref.bShipMasterValidateGSTIN;
                        }
                        else if (objPref.iShippingDetails == 2)
                        {
                            rbShipAddrVoucherLevel.IsChecked = true;
                            chkShipMasterValidateGSTIN.Visibility = Visibility.Collapsed;
                            chkShipMasterValidateGSTIN.IsChecked = false;
                        }
                        // The raw shipping values are copied to fields for the e-invoice logic
                        // whichever radio was chosen, including values outside 0 to 2.
                        iEInvoiceShippingDetails = objPref.iShippingDetails;
                        iEInvoiceShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;
                        // A stored PAN always selects EVC with the PAN box enabled. e-Sign is
                        // chosen only when the signature flag is true and the PAN is empty; the
                        // Aadhaar box then shows the stored number as text. With the flag false
                        // and no PAN, neither radio is set here, but the PAN box is still enabled.
                        if (objPref.bTypeofSignature == false)
                        {
                            if (!string.IsNullOrEmpty(objPref.sPAN))
                            {
                                rbEVC.IsChecked = true;
                            }
                            ftxtPAN.Text = objPref.sPAN;
                            ftxtPAN.IsEnabled = true;
                            ftxtAadharNumber.IsEnabled = false;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(objPref.sPAN))
                            {
                                rbEVC.IsChecked = true;
                                ftxtPAN.Text = objPref.sPAN;
                                ftxtPAN.IsEnabled = true;
                                ftxtAadharNumber.IsEnabled = false;
                            }
                            else
                            {
                                rbESign.IsChecked = true;
                                ftxtAadharNumber.Text = Convert.ToString(objPref.iAadharNo);
                                ftxtPAN.IsEnabled = false;
                                ftxtAadharNumber.IsEnabled = true;
                            }
                        }
                        // Both branches show the stored ISD number; only the checkbox state
                        // differs.
                        if (objPref.bISD == false)
                        {
                            chkISD.IsChecked = false;
                            ftxtISDGSTIN.Text = Convert.ToString(objPref.sISDNo);
                        }
                        else
                        {
                            chkISD.IsChecked = true;
                            ftxtISDGSTIN.Text = Convert.ToString(objPref.sISDNo);
                        }
                        // Only a true flag changes anything: it checks the box, loads the
                        // capital-goods rows and enables the grid. A false flag leaves them as
                        // they were.
                        if (objPref.bITConCapitalGoods)
                        {
                            chkEligibilityCapGoods.IsChecked = true;
                            BindDGVITCOnCapitalGoods();
                            fgEligibleCapitalGoodsTaxes.IsEnabled = true;
                        }
                        // A false flag leaves the checkbox as it was rather than clearing it.
                        if (objPref.bTaxratesPopup)
                        {
                            chkDonotshowpopup.IsChecked = true;
                        }
                        // The e-commerce operator source takes priority in this order. A separate
                        // master is used when bEcom_etin is false and a master id is set.
                        // Otherwise an extra field is used when its name is stored. If neither
                        // holds, the section nine-five checkbox is disabled. The mandatory flags
                        // follow whichever source is chosen.
                        if (objPref.bEcom_etin == false && objPref.iEComOperatorAsASeparateMaster > 0)
                        {
                            foptECommSeparateMaster.IsMandatory = true;
                            ftxteTINExtraField.IsMandatory = false;
                            rbECommSeparateMaster.IsEnabled = true;
                            rbECommSeparateMaster.IsChecked = true;
                            ftxteTINExtraField.IsEnabled = false;
                            foptECommSeparateMaster.IsEnabled = true;
                            foptECommSeparateMaster.SelectedID = objPref.iEComOperatorAsASeparateMaster;
                            chkEnableSectionNineFive.IsEnabled = true;
                        }
                        else if (!string.IsNullOrEmpty(objPref.sEtinAsExtraField))
                        {
                            foptECommSeparateMaster.IsMandatory = false;
                            ftxteTINExtraField.IsMandatory = true;
                            rbeTINExtraField.IsEnabled = true;
                            rbeTINExtraField.IsChecked = true;
                            ftxteTINExtraField.IsEnabled = true;
                            foptECommSeparateMaster.IsEnabled = false;
                            ftxteTINExtraField.Text = objPref.sEtinAsExtraField;
                            chkEnableSectionNineFive.IsEnabled = true;
                        }
                        else
                        {
                            chkEnableSectionNineFive.IsEnabled = false;
                        }
                        // The section nine-five checkbox takes the stored value even when the
                        // branch above disabled it.
                        if (objPref.bEnableSectionNineFive == true)
                        {
                            chkEnableSectionNineFive.IsChecked = true;
                        }
                        else
                        {
                            chkEnableSectionNineFive.IsChecked = false;
                        }
                        // Only 1 selects the date-wise B2C view; every other value, including 0,
                        // selects month-wise.
                        if (objPref.bB2CData == 1)
                        {
                            rbB2CDateWise.IsChecked = true;
                        }
                        else
                        {
                            rbB2CMonthWise.IsChecked = true;
                        }
                        if (objPref.iEmailJSON == 1)
                        {
                            chkEmailJSON.IsChecked = true;
                        }
                        else
                        {
                            chkEmailJSON.IsChecked = false;
                        }
                        // Any non-empty stored time turns auto update on and is converted below
                        // into the picker's integer time.
                        if (objPref.sAutoupdateTime != "")
                        {
                            chkAutoUpdate.IsChecked = true;
                            string stime = objPref.sAutoupdateTime;
                            if (stime.Contains("PM"))
                            {
                                string sHr = stime.Substring(0, 2);
                                stime = stime.Remove(5);
                                stime = stime.Remove(0, 2);
                                // The stored time is expected as a two-digit hour, a colon,
                                // two-digit minutes and an AM/PM marker. For a PM time the hour is
                                // lifted by 12, so "03:30 PM" gives sHr "03", then "03:30", then
                                // ":30", and finally "15:30:00". An hour of 12 stays 12. A value
                                // that does not follow this layout makes Substring, Remove or
                                // Convert.ToInt32 throw, and the outer catch reports that exception.
                                stime = ((Convert.ToInt32(sHr) % 12) + 12).ToString() + stime + ":00";
                            }
                            else
                            {
                                // An AM time keeps its first five characters, so "09:15 AM"
                                // becomes "09:15:00", and an hour of 12 becomes 00. That is the
                                // hh:mm:ss form TimeToInt is given here.
                                stime = stime.Remove(5);
                                if (stime.StartsWith("12"))
                                {
                                    stime = "00" + stime.Substring(2);
                                }
                                stime = stime + ":00";
                            }
                            // The hh:mm:ss string from either branch is turned into the integer
                            // the time picker expects.
                            ftpkrUpdateTime.Time = objBLDateTime.TimeToInt(stime);
                        }
                        else
                        {
                            chkAutoUpdate.IsChecked = false;
                            // With no stored time, the picker shows midnight.
                            ftpkrUpdateTime.Time = objBLDateTime.TimeToInt("00:00:00");
                        }
                        // Once daily RCM calculation is stored as 1, the checkbox stays checked
                        // and locked and the enable flag is cleared. Any other value leaves it
                        // unchecked and editable.
                        if (objPref.bRCMCalculate == 1)
                        {
                            bRCMDailyCalculateEnable = false;
                            RCMDailyVisiblility(true);
                            chkRCMDaily.IsChecked = true;
                            chkRCMDaily.IsEnabled = false;
                        }
                        else
                        {
                            chkRCMDaily.IsChecked = false;
                            chkRCMDaily.IsEnabled = true;
                        }
                        // Monthly RCM works the same way. After self-invoices are posted, the
                        // button and the application-date combo are also locked. The combo value
                        // is built as month name and year, so a stored date in March 2021 selects
                        // "March 2021" under an English culture.
                        if (objPref.bRCMMonthlycalculate == 1)
                        {
                            bRCMMonthlyCalculateEnable = false;
                            RCMMonthlyVisiblility(true);
                            chkRCMMonthly.IsChecked = true;
                            chkRCMMonthly.IsEnabled = false;
                            if (objPref.bMonthlySelfInvoicesPosted == 1)
                            {
                                btnRCMMonthly.IsEnabled = false;
                                if (objPref.iRCMMonthlyAppDate > 0)
                                {
                                    Date updatetimeref = objBLDateTime.IntToDate(objPref.iRCMMonthlyAppDate);
                                    int iTempYear = updatetimeref.Year;
                                    // The month name comes from the current culture, so the combo
                                    // items must use the same culture's names or no item will
                                    // match.
                                    string smonth = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(updatetimeref.Month);
                                    cmbRCMMonthlyAppDate.SelectedValue = smonth + " " + iTempYear.ToString();
                                }
                                cmbRCMMonthlyAppDate.IsEnabled = false;
                            }
                        }
                        else
                        {
                            chkRCMMonthly.IsChecked = false;
                            chkRCMMonthly.IsEnabled = true;
                        }
                        // A stored delink date selects its own month and year. With no stored
                        // date, the combo falls back to the fixed value in the else branch.
                        if(objPref.iCNDNdelinkdate > 0)
                        {
                            Date temp = objBLDateTime.IntToDate(objPref.iCNDNdelinkdate);
                            int iTempYear = temp.Year;
                            string smonth = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(temp.Month);
                            cmbCNDNDelinkDate.SelectedValue = smonth + " " + iTempYear.ToString();
                        }
                        else
                        {
                            cmbCNDNDelinkDate.SelectedValue = "April 2020";
                        }

                        chkReportUOM.IsChecked = objPref.bReportUOM;
                        chkInvNoValidate.IsChecked = objPref.bInvNoValidate;
                        // Voucher validation is always shown checked and cannot be changed,
                        // whatever is stored.
                        chkVoucherValidation.IsChecked = true;
                        chkVoucherValidation.IsEnabled = false;
                        GSTIntegration objInteg = new GSTIntegration();
                        // Only a non-empty sError prevents the contact fields from being filled.
                        // Null strings in the integration record are shown as empty boxes.
                        objInteg = objBLPref.GetIntegrationDetails(iCompId, ref sError);
                        if (!string.IsNullOrEmpty(sError))
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            ftxtInUserName.Text = string.IsNullOrEmpty(objInteg.sUserName) ? "" : objInteg.sUserName;
                            ftxtInContactPersonName.Text = string.IsNullOrEmpty(objInteg.sContactPerson) ? "" : objInteg.sContactPerson;
                            ftxtInMobileNo.Text = string.IsNullOrEmpty(objInteg.sMobileNo) ? "" : objInteg.sMobileNo;
                            ftxtInPhoneNo.Text = string.IsNullOrEmpty(objInteg.sPhoneNo) ? "" : objInteg.sPhoneNo;
                            ftxtInAddress.Text = string.IsNullOrEmpty(objInteg.sAddress) ? "" : objInteg.sAddress;
                            ftxtInPIN.Text = string.IsNullOrEmpty(objInteg.sPIN) ? "" : objInteg.sPIN;
                            ftxtInEmail.Text = string.IsNullOrEmpty(objInteg.sEmail) ? "" : objInteg.sEmail;
                            ftxtInAddress1.Text = string.IsNullOrEmpty(objInteg.sAddress1) ? "" : objInteg.sAddress1;
                            // The city is selected by id; the other contact fields are text.
                            foptCity.SelectedID = objInteg.iCity;
                            ftxtInDistrict.Text = string.IsNullOrEmpty(objInteg.sDistrict) ? "" : objInteg.sDistrict;
                        }
                        // The e-invoice record is kept in a class field and checked for null
                        // further down; sError is not checked after this call.
                        objEInvoice = objBLPref.GetEInvoiceDetails(iCompId, ref sError);
                        GSTEWayBill objEWB = new GSTEWayBill();
                        objEWB = objBLPref.GetEWayBill(iCompId, ref sError);
                        // With an e-way bill record, its flags, message type, contact and
                        // credentials fill the e-way bill tab. A null record only shows sError
                        // when one was set.
                        if (objEWB != null)
                        {
                            chkeWayBillShowContent.IsChecked = Convert.ToBoolean(objEWB.bShowcontent);
                            chkeWayBillVouchers.IsChecked = Convert.ToBoolean(objEWB.bVoucherTrigger);
                            // Message type 0 is none, 1 SMS and 2 online; any other value clears
                            // all three radios.
                            if (objEWB.iSendMsgType == 0)
                            {
                                rbeWayBillNone.IsChecked = true;
                            }
                            else if (objEWB.iSendMsgType == 1)
                            {
                                rbeWayBillSendSMS.IsChecked = true;
                            }
                            else if (objEWB.iSendMsgType == 2)
                            {
                                rbeWayBillOnline.IsChecked = true;
                            }
                            else
                            {
                                rbeWayBillNone.IsChecked = false;
                                rbeWayBillSendSMS.IsChecked = false;
                                rbeWayBillOnline.IsChecked = false;
                            }
                            ftxteWayBillMobileNo.Text = (string.IsNullOrEmpty(objEWB.sMobileNo) ? string.Empty : objEWB.sMobileNo);
                            ftxteWayBillUsername.Text = (string.IsNullOrEmpty(objEWB.UserName) ? string.Empty : objEWB.UserName);
                            ftxteWayBillPassword.Text = (string.IsNullOrEmpty(objEWB.Password) ? string.Empty : objEWB.Password);
                            // IsChecked was just set from a Convert.ToBoolean result, so Value has
                            // a value here. Once show-content is on, the checkbox is locked.
                            if (chkeWayBillShowContent.IsChecked.Value)
                            {
                                chkeWayBillShowContent.IsEnabled = false;
                            }
                            // A positive PIN id enables the export/import point selector on that
                            // id. Otherwise the selector is cleared to 0 and disabled.
                            if (objEWB.iExpImpPointPIN > 0)
                            {
                                chkExpImpPointPIN.IsChecked = true;
                                foptExpImpPointPIN.IsEnabled = true;
                                foptExpImpPointPIN.SelectedID = objEWB.iExpImpPointPIN;
                            }
                            else
                            {
                                chkExpImpPointPIN.IsChecked = false;
                                foptExpImpPointPIN.IsEnabled = false;
                                foptExpImpPointPIN.SelectedID = 0;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        // An e-invoice id above zero marks e-invoicing as set up. Its record is
                        // copied to objEInvoiceCheck, and the HSN, QR code and item-type flags are
                        // read from the preferences record rather than the e-invoice record.
                        if (objEInvoice != null)
                        {
                            if (objEInvoice.iEInvoiceId > 0)
                            {
                                objEInvoiceCheck = objEInvoice;
                                chkEInvoice.IsChecked = true;
                                chkeInvHSNWise.IsChecked = objPref.beInvHSNWise;
                                chkbQRCodeforB2C.IsChecked = objPref.bQRCodeforB2C;
                                chkbItemtypeHSNcode.IsChecked = objPref.bItemtypeHSNcode;
                                // Dispatch 0 uses company details. Dispatch 1 uses a separate
                                // master and selects its stored id. Other values set neither
                                // radio.
                                if(objEInvoice.iDispatchDetails==0)
                                {
                                    rbnEInvDisCompDetails.IsChecked = true;
                                }
                                else if (objEInvoice.iDispatchDetails==1)
                                {
                                    rbnEInvDisSeparateMaster.IsChecked = true;
                                    foptEInvDisSeparateMaster.SelectedID = objEInvoice.iDispatchSeparateMaster;
                                }
                                ftxteInvUsername.Text = string.IsNullOrEmpty(objEInvoice.sUserName) ? "" : objEInvoice.sUserName;
                                ftxteInvPassword.Text = string.IsNullOrEmpty(objEInvoice.sPassword) ? "" : objEInvoice.sPassword;
                                // One credentials entry is appended to lstEInvOnlineExistsData
                                // each time this runs; the list is not cleared here. Multi-entity
                                // mode adds blank credentials, and single-company mode adds the
                                // values just placed in the boxes.
                                if (chkMultiEntity.IsChecked.Value)
                                {
                                    lstEInvOnlineExistsData.Add(new GSTEInvoice
                                    {
                                        sUserName = "",
                                        sPassword = "",
                                        sGSTIN = ""
                                    });
                                }
                                else
                                {
                                    lstEInvOnlineExistsData.Add(new GSTEInvoice
                                    {
                                        sUserName = ftxteInvUsername.Text,
                                        sPassword = ftxteInvPassword.Text,
                                        sGSTIN = ftxtCompGSTIN.Text
                                    });
                                }

                                // Once e-invoice mappings exist for the company, the shipping and
                                // dispatch panels are locked so those choices cannot change.
                                if (objBLPref.IsEInvoiceMappingExists(iCompId))
                                {
                                    spShippingDetails.IsEnabled = false;
                                    spDispatchDetails.IsEnabled = false;
                                }
                                else
                                {
                                    spShippingDetails.IsEnabled = true;
                                    spDispatchDetails.IsEnabled = true;
                                }
                                // The checkbox for taking e-way bill values from the e-invoice is
                                // shown only when an e-way bill record with a positive id has both
                                // show-content and voucher trigger on. In other cases its
                                // visibility is not changed here.
                                if (objEWB != null && objEWB.iEWId > 0)
                                {
                                    if (Convert.ToBoolean(objEWB.bShowcontent) && Convert.ToBoolean(objEWB.bVoucherTrigger))
                                    {
                                        chkEWBEINVValues.Visibility = Visibility.Visible;
                                        if (objPref.bEWBValuesFromEINV == true)
                                        {
                                            chkEWBEINVValues.IsChecked = true;
                                        }
                                        else
                                        {
                                            chkEWBEINVValues.IsChecked = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without an e-invoice id, the e-way-bill-from-e-invoice option is
                                // unchecked and hidden. A null e-invoice record changes neither.
                                chkEWBEINVValues.IsChecked = false;
                                chkEWBEINVValues.Visibility = Visibility.Collapsed;
                            }
                        }
                        // Returns credentials are read for the company and its tag. Any entry
                        // checks the returns option. An entry with tag master id 0 supplies the
                        // main username and swaps the validate button for delete.
                        lstGSTROnlineMastersData = objBLPref.GetReturnsCredentials(iCompId,objPref.iTag, ref sError);
                        if (lstGSTROnlineMastersData.Count > 0)
                        {
                            chkReturns.IsChecked = true;
                            if (lstGSTROnlineMastersData.Where(x => x.iTagMasterId == 0).Count() > 0)
                            {
                                ftxtReturnsUsername.Text = lstGSTROnlineMastersData.Where(x => x.iTagMasterId == 0).ToList()[0].sGSTUserName;
                                btnReturnsValidate.Visibility = Visibility.Collapsed;
                                btnReturnsDelete.Visibility = Visibility.Visible;
                                btnReturnsDelete.IsEnabled = true;
                            }
                        }
                        // GSTIN validation is set from the stored flag for every saved record, in
                        // both single-company and multi-entity mode.
                        chkvalidategstin.IsChecked = objPref.bGSTINValidate;
                    }
                    else
                    {
                        // New company: both name boxes default to the class's company name, or
                        // empty. Then the account master's business-type default is checked and
                        // written if needed. Because of the else-if, the product category default
                        // is checked only when the business-type default is already in place, so
                        // at most one master field is written per call.
                        string _CompName = sCompanyName;
                        ftxtCompName.Text = string.IsNullOrEmpty(_CompName) ? string.Empty : _CompName;
                        ftxtLegalName.Text = string.IsNullOrEmpty(_CompName) ? string.Empty : _CompName;
                        if (!objBLGen.IsMasterFldDefaultValueUpdate("BusinessTypes", "0,B2B,1,B2C,2,EXP,3,IMP", "Account", ref sError))
                        {
                            List<ClsMasterFields> lstMasterFld = new List<ClsMasterFields> { 
                                       new ClsMasterFields 
                                   { 
                                       sMasterName = "Account",
                                       sDefaultValue="0,B2B,1,B2C,2,EXP,3,IMP",
                                       sFieldName="BusinessTypes"
                                   }                                   
                                };
                            // sError is cleared before the write, so only an error from the write
                            // itself is logged below.
                            sError = string.Empty;
                            int iResult = objBLGen.UpdateMasterDefaultValue(iCompId, lstMasterFld, ref sError);
                            // A positive result is logged as success. Otherwise a line is written
                            // only when sError holds a message.
                            if (iResult > 0)
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sError))
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                                }
                            }
                        }
                        else if (!objBLGen.IsMasterFldDefaultValueUpdate("ProductCategory", "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil", "Product", ref sError))
                        {
                            List<ClsMasterFields> lstMasterFld = new List<ClsMasterFields> { 
                                       new ClsMasterFields 
                                   { 
                                       sMasterName = "Product",
                                       sDefaultValue="0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil",
                                       sFieldName="ProductCategory"
                                   }                                   
                                };
                            int iResult = objBLGen.UpdateMasterDefaultValue(iCompId, lstMasterFld, ref sError);
                            if (iResult > 0)
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue ProductCategory - Success ");
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sError))
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue ProductCategory - " + sError);
                                }
                            }
                        }
                        else
                        {
                            // Both defaults already match, so only an error left by the check is
                            // logged.
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                            }
                        }
                    }
                }
                else
                {
                    // With no preferences record the reason is logged, and the method returns
                    // before any control is changed.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : GetPreferencesDetails - " + sError);
                    return;
                }
            }
            catch (Exception ec)
            {
                // The message is shown and logged. Controls set before the exception keep the
                // values they were given.
                FMessageBox.Show(ec.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : " + ec.Message);
            }
        }
    }
}
