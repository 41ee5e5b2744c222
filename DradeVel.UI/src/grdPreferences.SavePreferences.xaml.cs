/*
 * Saves the GST preferences form: it validates the form, copies every control into one
 * GSTPreferences object and stores it through objBLPref. It then runs the optional steps that
 * depend on that saved row, in this order: capital-goods eligibility, taxpayer details, e-Invoice
 * credential checks, e-Way Bill credential checks, integration contact details, master-field
 * default values and extra-field creation. Every online credential check calls Check_Taxpayer and
 * then asks for an access token before anything is stored. The class field sError carries error
 * text by ref between the business-layer calls. iRetVal, the id returned by the first save, keys
 * every later save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using Common = Focus.Common;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using EwbConstants = Focus.GSTN.API.GSTNConstants;

namespace DradeVel.UI
{


    public partial class grdPreferences
    {

        /// <summary>
        /// Returns true only when the whole chain finishes, including master extra-field creation.
        /// Validation failures, declined prompts, failed online checks, failed saves and any
        /// exception all return false. The first SavePreferencesDetails call commits the
        /// preferences row before most checks run, so a false return after it does not undo that
        /// save.
        /// </summary>
        private bool SavePreferences()
        {
            // The catch at the end handles every exception here, including FormatException from
            // Convert or ParseExact on bad user text. It shows the message, logs it and returns
            // false, so a parse error only aborts the remaining steps.
            try
            {
                // sError is a class field shared by ref with nearly every business-layer call. It
                // is cleared first so that text left over from an earlier call is not shown or
                // tested as a fresh failure.
                sError = string.Empty;

                // These two values only decide which zero-turnover prompt to show. The values
                // actually stored are parsed again from the same text boxes once the prompts are
                // answered.
                decimal decAggregateTurnOverLFY = 0;
                decimal decAggregateTurnOverAprJun = 0;

                // When the validator rejects the form, control drops to the final return false.
                // This method shows nothing itself in that case, so any message has to come from
                // IsValidPreferencesData.
                if (IsValidPreferencesData())
                {
                    // All work runs inside a wait-cursor scope. Each prompt further down opens its
                    // own OverrideCursor scope with Cursors.Arrow while the message box is shown.
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        //For the assembly version
                        var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                        // The version string comes from the file version of the executing
                        // assembly, not the assembly version. It is stored as sPatchVersion and
                        // also passed to the taxpayer-detail saves.
                        var productVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                        var sVersion = productVersion.FileVersion;

                        string sAccountingYear = string.Empty;
                        int iStateYear = 0;
                        int iStateMonth = 0;
                        int iDateToBase = GetiYearID.iYearID;

                        var iUserId = Convert.ToInt32(Application.Current.Properties["UserId"]);
                        // The company code is derived from the numeric iCompId. It keys the
                        // preferences row and is sent as focuscompanycode in every access-token
                        // request.
                        string sCompanyCode = Common.DataStructs.FConvert.CompanyCodeFromId(iCompId);

                        // If the AccountingDate property is missing, Convert.ToInt32 of null gives
                        // 0. The guard below then skips the calculation and sAccountingYear stays
                        // empty.
                        int actaccdate = Convert.ToInt32(Application.Current.Properties["AccountingDate"]);
                        if (actaccdate > 0)
                        {
                            iStateYear = objBLDateTime.IntToDate(actaccdate).Year;
                            iStateMonth = objBLDateTime.IntToDate(actaccdate).Month;
                            if (iStateYear > 0)
                            {
                                // Months 1 to 3 belong to a financial year that started in April
                                // of the previous calendar year. For year Y, month 2 gives
                                // "(Y-1)-Y" and month 5 gives "Y-(Y+1)".
                                if (iStateMonth == 1 || iStateMonth == 2 || iStateMonth == 3)
                                {
                                    sAccountingYear = (iStateYear - 1) + "-" + iStateYear;
                                }
                                else
                                {
                                    sAccountingYear = iStateYear + "-" + (iStateYear + 1);
                                }
                            }
                        }

                        //For Saving the Data
                        var objGSTPreferences = new GSTPreferences();

                        // These locals carry the entity and shipping-master choices past the save.
                        // SavedStateOptions drives the multi-entity default values,
                        // CreateMasterExtraFields, EWayBillMasterExtraFieldsCreation and
                        // UpdateDamanDiuMasters. SavedMasterFieldOptions and LastEntityChoice go
                        // only to CreateMasterExtraFields. The values -1 and empty mean that no
                        // master was chosen.
                        int SavedStateOptions = -1;
                        int SavedMasterFieldOptions = -1;
                        string LastEntityChoice = string.Empty;
                        string StateEntityChoice = string.Empty;
                        //Integration page data
                        objGSTPreferences.sCompanyCode = sCompanyCode;
                        objGSTPreferences.sAccountingYear = sAccountingYear;
                        objGSTPreferences.sCompanyCode = sCompanyCode;
                        objGSTPreferences.iCompanyId = iCompId;
                        objGSTPreferences.iYearId = GetiYearID.iYearID;
                        // Created and modified dates are both stamped with the current time on
                        // every save. They are converted to the integer date form through
                        // objBLDateTime.
                        objGSTPreferences.iCreatedDate = Convert.ToInt32(objBLDateTime.DateToInt(DateTime.Now));
                        objGSTPreferences.iModifiedDate = Convert.ToInt32(objBLDateTime.DateToInt(DateTime.Now));
                        objGSTPreferences.iGSTRegistrationDate = fdtpCompGSTINRegDate.Date;
                        // In multi-entity mode the per-company fields (names, GSTIN, turnover,
                        // bank) are not read. The selected entity master id goes into iTag
                        // instead. The old GSTIN and old state values cleared here are overwritten
                        // further down from the txtOLD text boxes in both modes.
                        if (chkMultiEntity.IsChecked == true)
                        {
                            objGSTPreferences.iTag = foptMultiEntity.SelectedID;
                            SavedStateOptions = foptMultiEntity.SelectedID;
                            StateEntityChoice = foptMultiEntity.Text;
                            objGSTPreferences.iTypeofTaxPayer = -1;
                            objGSTPreferences.iStateName = -1;
                            objGSTPreferences.sOLDGSTIN = "";
                            objGSTPreferences.iOLDStateName = -1;
                            objGSTPreferences.sOLDStateCode = "";
                        }
                        else
                        {
                            // In single-entity mode iTag is -1 and the company identity, address,
                            // turnover, PAN, taxpayer type and bank details are read from the
                            // form.
                            objGSTPreferences.iTag = -1;
                            objGSTPreferences.sCompanyName = ((TextBox)ftxtCompName).Text;
                            objGSTPreferences.sLegalName = ((TextBox)ftxtLegalName).Text;
                            objGSTPreferences.sGSTIN = ((TextBox)ftxtCompGSTIN).Text;
                            objGSTPreferences.sGSTIN = ((TextBox)ftxtCompGSTIN).Text;
                            objGSTPreferences.sTIN = ((TextBox)ftxtCompOldTIN).Text;
                            objGSTPreferences.iStateName = (int)foptState.SelectedID;
                            objGSTPreferences.sStateCode = ((TextBox)ftxtCompStateCode).Text;
                            objGSTPreferences.sPIN = ((TextBox)ftxtCompPIN).Text;
                            // An empty box counts as zero, but text that is not a number makes
                            // Convert.ToDecimal throw. That exception ends the save through the
                            // outer catch.
                            decAggregateTurnOverLFY = string.IsNullOrEmpty(((TextBox)ftxtCompLastFYTurnover).Text) ? 0 : Convert.ToDecimal(((TextBox)ftxtCompLastFYTurnover).Text);
                            decAggregateTurnOverAprJun = string.IsNullOrEmpty(((TextBox)ftxtCompAprJunTurnover).Text) ? 0 : Convert.ToDecimal(((TextBox)ftxtCompAprJunTurnover).Text);

                            // The result steers the zero-turnover prompts. -1 or any error text
                            // aborts with that text. 0 enables the prompts below. Any other value
                            // skips the prompts and saves the turnovers as entered.
                            int flag = objBLGen.GetAggregatesIsExistornot(ref sError);

                            if (flag == -1 || sError != "")
                            {
                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }
                            else if (flag == 0)
                            {
                                // The three branches cover both turnovers zero, only last-FY zero,
                                // and only the quarter zero. For example, last FY empty and
                                // quarter 500 picks the second prompt. Answering No returns false
                                // before anything has been saved.
                                if (decAggregateTurnOverLFY == 0 && decAggregateTurnOverAprJun == 0)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        if (FControls.FMessageBox.Show("Do you want to save Aggreagate Turnover(Last FY & Apr-Jun 2017) with zero?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                                        {
                                            return false;
                                        }
                                    }
                                }
                                else if (decAggregateTurnOverLFY == 0 && decAggregateTurnOverAprJun != 0)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        if (FControls.FMessageBox.Show("Do you want to save Aggreagate Turnover(Last FY) with zero?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                                        {
                                            return false;
                                        }
                                    }
                                }
                                else if (decAggregateTurnOverLFY != 0 && decAggregateTurnOverAprJun == 0)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        if (FControls.FMessageBox.Show("Do you want to save Aggreagate Turnover( Apr-Jun 2017) with zero?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            // These are parsed from the text boxes again and give the same values
                            // as the locals above. A confirmed zero is stored as 0.
                            objGSTPreferences.fAggregateTurnOverLFY = string.IsNullOrEmpty(((TextBox)ftxtCompLastFYTurnover).Text) ? 0 : Convert.ToDecimal(((TextBox)ftxtCompLastFYTurnover).Text);
                            objGSTPreferences.fAggregateTurnOverAprJun = string.IsNullOrEmpty(((TextBox)ftxtCompAprJunTurnover).Text) ? 0 : Convert.ToDecimal(((TextBox)ftxtCompAprJunTurnover).Text);
                            objGSTPreferences.sCompanyPAN = ((TextBox)ftxtCompPAN).Text;
                            // The taxpayer type is stored as the combo's SelectedIndex, so -1 is
                            // stored when nothing is selected. The index positions must line up
                            // with the TypeofTaxpayers default-value list written to the masters
                            // further down.
                            objGSTPreferences.iTypeofTaxPayer = ((Selector)fcboTaxPayersType).SelectedIndex;
                            objGSTPreferences.sNameoftheBank = ((TextBox)ftxtCompBankName).Text;
                            objGSTPreferences.sBranch = ((TextBox)ftxtCompBankBranch).Text;
                            objGSTPreferences.sAccountNo = ((TextBox)ftxtCompBankAcctNo).Text;
                        }
                        // The product version is the fixed value 8. The patch version is the file
                        // version read above.
                        objGSTPreferences.iProductVersion = 8;
                        objGSTPreferences.sPatchVersion = sVersion;
                        
                        // Both shipping fields start at -1 and stay there if no shipping radio
                        // button is checked. The codes are: 0 for accounts master, 1 for a
                        // separate master with its id, 2 for voucher level. When e-Invoice
                        // vouchers are already mapped, these values are compared against the
                        // stored ones further down.
                        objGSTPreferences.iShippingDetails = -1;
                        objGSTPreferences.iShipAddIsASeperateMaster = -1;
                        if (rbShipAddrAccountsMaster.IsChecked == true)
                        {
                            objGSTPreferences.iShippingDetails = 0;
                            objGSTPreferences.iShipAddIsASeperateMaster = 1;
                            // For the accounts-master option the master-field option is fixed to 1
                            // and the entity name to "Account". These two values are passed later
                            // to CreateMasterExtraFields.
                            SavedMasterFieldOptions = 1;
                            LastEntityChoice = "Account";
                            objGSTPreferences.bShipMasterValidateGSTIN = false;
                        }
                        else if (rbShipAddrSeparateMaster.IsChecked == true)
                        {
                            objGSTPreferences.iShippingDetails = 1;
                            // For a separate shipping master, the selected master id is both
                            // stored and kept for extra-field creation. The GSTIN-validation
                            // checkbox applies only in this mode and is forced to false in the
                            // other two.
                            objGSTPreferences.iShipAddIsASeperateMaster = Convert.ToInt32(foptShipAddrSeparateMaster.SelectedID);
                            SavedMasterFieldOptions = Convert.ToInt32(foptShipAddrSeparateMaster.SelectedID);
                            LastEntityChoice = foptShipAddrSeparateMaster.Text;
                            objGSTPreferences.bShipMasterValidateGSTIN = chkShipMasterValidateGSTIN.IsChecked == true;
                        }
                        else if (rbShipAddrVoucherLevel.IsChecked == true)
                        {
                            objGSTPreferences.iShippingDetails = 2;
                            objGSTPreferences.iShipAddIsASeperateMaster = -1;
                            objGSTPreferences.bShipMasterValidateGSTIN = false;
                        }
                        // With DSC or EVC the signing PAN is stored. Otherwise the Aadhaar number
                        // is parsed as a 64-bit integer: empty gives 0 and non-numeric text throws
                        // into the outer catch.
                        if (rbDSC.IsChecked == true || rbEVC.IsChecked == true)
                        {
                            objGSTPreferences.bTypeofSignature = true;
                            objGSTPreferences.sPAN = ((TextBox)ftxtPAN).Text;
                        }
                        else
                        {
                            objGSTPreferences.bTypeofSignature = true;
                            objGSTPreferences.iAadharNo = string.IsNullOrEmpty(((TextBox)ftxtAadharNumber).Text) ? 0 : Convert.ToInt64(((TextBox)ftxtAadharNumber).Text);
                        }

                        // The ISD GSTIN text is stored whether or not the ISD box is checked. Only
                        // bISD reflects the checkbox.
                        if (chkISD.IsChecked == true)
                        {
                            objGSTPreferences.bISD = true;
                            objGSTPreferences.sISDNo = ((TextBox)ftxtISDGSTIN).Text;
                        }
                        else
                        {
                            objGSTPreferences.bISD = false;
                            objGSTPreferences.sISDNo = ((TextBox)ftxtISDGSTIN).Text;
                        }

                        // These two flags are only ever set to true. When a box is unchecked
                        // nothing is assigned, so the value the new GSTPreferences object starts
                        // with is kept.
                        if (chkEligibilityCapGoods.IsChecked == true) objGSTPreferences.bITConCapitalGoods = true;

                        if (chkDonotshowpopup.IsChecked == true) objGSTPreferences.bTaxratesPopup = true;
                        // The e-commerce operator option is stored one of two ways. A separate
                        // master stores its id and bEcom_etin false. An eTIN extra field stores
                        // the field name and bEcom_etin true. With neither radio checked, only the
                        // -1 master id is set. The eTIN field name is reused when voucher fields
                        // are created after the save.
                        objGSTPreferences.iEComOperatorAsASeparateMaster = -1;
                        if (rbECommSeparateMaster.IsChecked == true)
                        {
                            objGSTPreferences.bEcom_etin = false;
                            objGSTPreferences.iEComOperatorAsASeparateMaster = Convert.ToInt32(foptECommSeparateMaster.SelectedID);
                        }
                        else if (rbeTINExtraField.IsChecked == true)
                        {
                            objGSTPreferences.bEcom_etin = true;
                            objGSTPreferences.sEtinAsExtraField = ((TextBox)ftxteTINExtraField).Text;
                        }

                        if (chkEnableSectionNineFive.IsChecked == true)
                        {
                            objGSTPreferences.bEnableSectionNineFive = true;
                        }
                        else
                        {
                            objGSTPreferences.bEnableSectionNineFive = false;
                        }

                        //For B2C

                        if (rbB2CDateWise.IsChecked == true)
                        {
                            // The B2C, e-mail JSON and both RCM options are stored as 1 or 0
                            // integers rather than booleans.
                            objGSTPreferences.bB2CData = 1;
                        }
                        else
                        {
                            objGSTPreferences.bB2CData = 0;
                        }

                        if (chkEmailJSON.IsChecked == true)
                        {
                            objGSTPreferences.iEmailJSON = 1;
                        }
                        else
                        {
                            objGSTPreferences.iEmailJSON = 0;
                        }

                        if (chkRCMDaily.IsChecked == true)
                        {
                            objGSTPreferences.bRCMCalculate = 1;
                        }
                        else
                        {
                            objGSTPreferences.bRCMCalculate = 0;
                        }
                        if (chkRCMMonthly.IsChecked == true)
                        {
                            objGSTPreferences.bRCMMonthlycalculate = 1;
                        }
                        else
                        {
                            objGSTPreferences.bRCMMonthlycalculate = 0;
                        }

                        // The combo text is a month name followed by a four-digit year. Spaces are
                        // removed, the last four characters give the year, and the rest is parsed
                        // with the "MMMM" format. For "March Y" this gives "March" → month 3 →
                        // "01-3-Y", which is then converted to the integer date form. Month names
                        // must match the current culture, otherwise ParseExact throws.
                        if (!string.IsNullOrEmpty(((ComboBox)cmbRCMMonthlyAppDate).Text.Trim()))
                        {

                            string rcmMonthlyAppDate = ((ComboBox)cmbRCMMonthlyAppDate).Text.Replace(" ", "");
                            // Math.Max keeps Substring and Remove in range for text shorter than
                            // four characters. In that case the whole text is taken as the year
                            // and the month part is empty, so one of the parses throws into the
                            // outer catch.
                            int rcmMonthlyAppDateYear = Convert.ToInt32(rcmMonthlyAppDate.Substring(Math.Max(0, rcmMonthlyAppDate.Length - 4)));

                            int monthIndex = DateTime.ParseExact(rcmMonthlyAppDate.Remove(Math.Max(0, rcmMonthlyAppDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                            string rcmMonthlyAppselDate = "01" + "-" + monthIndex + "-" + rcmMonthlyAppDateYear;
                            Date rcmMonthlyAppSelDateToDate = objBLDateTime.StringToDate(rcmMonthlyAppselDate);
                            int rcmMonthlyAppSelDateToInt = objBLDateTime.DateToInt(rcmMonthlyAppSelDateToDate);

                            objGSTPreferences.iRCMMonthlyAppDate = rcmMonthlyAppSelDateToInt;
                        }

                        // The posted flag is derived from the RCM monthly button: a disabled
                        // button stores 1 and an enabled one stores 0.
                        objGSTPreferences.bMonthlySelfInvoicesPosted = Convert.ToInt32(!btnRCMMonthly.IsEnabled);

                        // The credit/debit-note delink date uses the same month-name-plus-year
                        // parsing as the RCM date above and ends up in iCNDNdelinkdate as an
                        // integer date.
                        if (!string.IsNullOrEmpty(((ComboBox)cmbCNDNDelinkDate).Text.Trim()))
                        {
                            string cnDNDelinkDateNDate = ((ComboBox)cmbCNDNDelinkDate).Text.Replace(" ", "");
                            int cnDNDelinkDateYear = Convert.ToInt32(cnDNDelinkDateNDate.Substring(Math.Max(0, cnDNDelinkDateNDate.Length - 4)));

                            int monthIndex = DateTime.ParseExact(cnDNDelinkDateNDate.Remove(Math.Max(0, cnDNDelinkDateNDate.Length - 4)), "MMMM", System.Globalization.CultureInfo.CurrentCulture).Month;
                            string cnDNDelinkDateDate = "01" + "-" + monthIndex + "-" + cnDNDelinkDateYear;
                            Date cnDNDelinkDateDateToDate = objBLDateTime.StringToDate(cnDNDelinkDateDate);
                            int rcmMonthlyAppSelDateToInt = objBLDateTime.DateToInt(cnDNDelinkDateDateToDate);

                            objGSTPreferences.iCNDNdelinkdate = rcmMonthlyAppSelDateToInt;
                        }

                        // These checkbox flags are plain copies. bGSTINValidate is read again
                        // later to choose the argument passed to InsertAccountMasterTrigger.
                        objGSTPreferences.bReportUOM = chkReportUOM.IsChecked == true;
                        objGSTPreferences.bInvNoValidate = chkInvNoValidate.IsChecked == true;
                        objGSTPreferences.bValidations = chkVoucherValidation.IsChecked == true;
                        objGSTPreferences.bGSTINValidate = chkvalidategstin.IsChecked == true;
                        objGSTPreferences.sOLDGSTIN = ((TextBox)txtOLDGSTIN).Text;
                        int oldStateName = -1;
                        // If the text does not parse, int.TryParse sets oldStateName to 0, so an
                        // empty or non-numeric box stores 0, not the -1 it was initialised with.
                        if (int.TryParse(((TextBox)txtOLDStatename).Text, out oldStateName)) { }
                        objGSTPreferences.iOLDStateName = oldStateName;
                        objGSTPreferences.sOLDStateCode = ((TextBox)txtOLDStateCode).Text;

                        if (chkEWBEINVValues.IsChecked == true)
                        {
                            objGSTPreferences.bEWBValuesFromEINV = true;
                        }
                        if (chkbItemtypeHSNcode.IsChecked == true)
                        {
                            objGSTPreferences.bItemtypeHSNcode = true;
                        }
                        if (chkeInvHSNWise.IsChecked == true)
                        {
                            objGSTPreferences.beInvHSNWise = true;
                        }
                        // The B2C QR-code choice is remembered here but saved as false at first.
                        // It is set to true and saved a second time only after e-Invoice
                        // credentials pass the online checks, so it is never stored as true when
                        // e-Invoice is off.
                        var bChecked = chkbQRCodeforB2C.IsChecked == true;
                        objGSTPreferences.bQRCodeforB2C = false;
                        objGSTPreferences.sBranchIFSC = ((TextBox)ftxtBranchIFSC).Text;
                        objGSTPreferences.sUPIID = ((TextBox)ftxtUPIID).Text;
                        // bGSTIN and iRetVal are filled by SavePreferencesDetails. iRetVal is the
                        // id of the saved row and keys every later save. bGSTIN decides whether
                        // the "GST Fields created" message appears at the end.
                        var bGSTIN = false;
                        var iRetVal = 0;

                        // A positive result means the preferences row was stored. Any other result
                        // is logged and shown with sError, and the method returns false.
                        var iStateSave = objBLPref.SavePreferencesDetails(objGSTPreferences, ref bGSTIN, ref sError, ref iRetVal,false);
                        if (iStateSave > 0)
                        {
                            // The saved row id is kept in the class field iPublicCDID for use
                            // outside this method.
                            iPublicCDID = iRetVal;
                            #region -- Save of It Concap Goods
                            if (chkEligibilityCapGoods.IsChecked == true)
                            {
                                // A failure here returns false even though the preferences row is
                                // already saved.
                                if (!SaveITConCapitalGoods(iCompId, iRetVal)) return false;
                            }
                            #endregion

                            // Taxpayer details are stored with the company code and patch version
                            // before any online check. The online branches call it again just
                            // before their own Check_Taxpayer call.
                            SaveTaxpayerdetails(objGSTPreferences.sCompanyCode, objGSTPreferences.sPatchVersion);

                            bool bShowSuccessMsgbox = false;
                            // One client object is used for the portal calls. Some paths replace
                            // it with a fresh instance before calling again.
                            EWayBill objFocusASPEway = new EWayBill();
                            if (chkEInvoice.IsChecked == true)
                            {
                                #region -- Save E-Way Bill Generate
                                // objD holds the dispatch setting and, in single-entity mode, the
                                // credentials. lstEwbD collects the multi-entity credential rows
                                // read from the grid. lstEwbS collects the rows that passed
                                // verification and are the ones saved in multi-entity mode.
                                int iUserTag = -1;
                                bool bValidCredentials = true;
                                var lstEwbS = new List<GSTEInvoice>();
                                var lstEwbD = new List<GSTEInvoice>();
                                var objD = new GSTEInvoice();
                                objD.iEInvoiceId = iRetVal;
                                objD.iDispatchDetails = -1;
                                // The dispatch setting is -1 when neither radio is checked, 0 for
                                // company details, and 1 for a separate master, whose id is stored
                                // as well.
                                if (rbnEInvDisCompDetails.IsChecked == true)
                                {
                                    objD.iDispatchDetails = 0;
                                }
                                else if (rbnEInvDisSeparateMaster.IsChecked == true)
                                {
                                    objD.iDispatchDetails = 1;
                                    objD.iDispatchSeparateMaster = Convert.ToInt32(foptEInvDisSeparateMaster.SelectedID);
                                    iUserTag = Convert.ToInt32(foptEInvDisSeparateMaster.SelectedID);
                                }

                                #region --------------- Check Voucher Mapping while save -----------------
                                // When e-Invoice vouchers are already set up, three guards run
                                // before any credentials are checked. Every mapped voucher must
                                // still exist. The shipping settings must match
                                // iEInvoiceShippingDetails and iEInvoiceShipAddIsASeperateMaster.
                                // The dispatch settings must match objEInvoiceCheck. Each failure
                                // selects the relevant tab and returns false.
                                if (bEInvoiceVouchers)
                                {
                                    List<EInvoice> lstEInoiceMapping = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);
                                    if (lstEInoiceMapping != null && lstEInoiceMapping.Count > 0)
                                    {
                                        // The returned names are the mapped vouchers missing from
                                        // the e-Invoice view. They are joined with ", " into one
                                        // remap message.
                                        var lstString = new BLEInvoice().GetEInvoiceViewNotExistsVouchers(iCompId, lstEInoiceMapping);
                                        if (lstString != null && lstString.Count > 0)
                                        {
                                            var strResult = string.Join(", ", lstString);

                                            FControls.FMessageBox.Show("Please remap e-Invocie vouchers: " + strResult, "Focus8GST",
                                                MessageBoxButton.OK, MessageBoxImage.Error);
                                            btnSave.Focus();
                                            return false;
                                        }
                                    }

                                    // Both shipping values are compared, so changing only the
                                    // separate-master id also blocks the save.
                                    if (iEInvoiceShippingDetails != objGSTPreferences.iShippingDetails || iEInvoiceShipAddIsASeperateMaster != objGSTPreferences.iShipAddIsASeperateMaster)
                                    {
                                        this.tabMain.IsSelected = true;
                                        FControls.FMessageBox.Show("Do not change Shipping details, e-Invoice vocuhers already mapped with shipping details.", "Focus8GST",
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                                        btnSave.Focus();
                                        return false;
                                    }

                                    if (objEInvoiceCheck.iDispatchDetails != objD.iDispatchDetails || objEInvoiceCheck.iDispatchSeparateMaster != objD.iDispatchSeparateMaster)
                                    {
                                        this.tabeInvoice.IsSelected = true;
                                        FControls.FMessageBox.Show("Do not change Dispatch location, e-Invoice vocuhers already mapped with dispatch location.", "Focus8GST",
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                                        btnSave.Focus();
                                        return false;
                                    }
                                }
                                #endregion
                                if (chkMultiEntity.IsChecked != true)
                                {
                                    // Whitespace-only user name, password or GSTIN is stored as an
                                    // empty string rather than passed on as blanks.
                                    objD.sUserName = string.IsNullOrWhiteSpace(((TextBox)ftxteInvUsername).Text) ? "" : ((TextBox)ftxteInvUsername).Text;
                                    objD.sPassword = string.IsNullOrWhiteSpace(ftxteInvPassword.Text) ? "" : ftxteInvPassword.Text;
                                    objD.sGSTIN = string.IsNullOrWhiteSpace(((TextBox)ftxtCompGSTIN).Text)
                                        ? "" : ((TextBox)ftxtCompGSTIN).Text;

                                    objFocusASPEway = new EWayBill();
                                    if (chkMultiEntity.IsChecked != true)
                                    {
                                        // The CDID comes back as a string: empty gives 0 and
                                        // non-numeric text throws into the outer catch. The same
                                        // number goes into the taxpayer check, the token request
                                        // and the expiry message.
                                        var strCDID = objBLGen.GETFocus_CDID(false);
                                        var lngCDIDNo = string.IsNullOrEmpty(strCDID) ? 0 : Convert.ToInt32(strCDID);
                                        var objData = new CheckTaxpayer();
                                        objData.iCDIDNo = lngCDIDNo;
                                        objData.sGSTINNo = ((TextBox)ftxtCompGSTIN).Text;
                                        SaveTaxpayerdetails(objGSTPreferences.sCompanyCode, objGSTPreferences.sPatchVersion);
                                        // The e-Invoice check passes iCheckEnable 3. The e-Way
                                        // Bill checks further down pass 2.
                                        objData.iCheckEnable = 3;
                                        var objCheck = objFocusASPEway.Check_Taxpayer(EwbConstants.Check_TaxpayerURL, objData);

                                        // An iStatus of -1 or 0 fails. The credential boxes are
                                        // cleared and the portal message is shown. A message
                                        // containing the validity-extension phrase is replaced
                                        // with a fixed expiry text that includes the CDID.
                                        if (objCheck.iStatus == -1 || objCheck.iStatus == 0)
                                        {
                                            this.tabeInvoice.IsSelected = true;
                                            ((TextBox)ftxteInvUsername).Text = "";
                                            ftxteInvPassword.Text = "";
                                            var strMsg = objCheck.sMessage;
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                if (strMsg.Contains("extending e-Invoice feature"))
                                                {
                                                    strMsg = "CDID " + lngCDIDNo + " – Einvoice generation validity has expired. Please contact support team for validity extension";
                                                }
                                                FControls.FMessageBox.Show(strMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                            return false;
                                        }
                                        // The token request combines the e-Invoice client id and
                                        // secret constants with the user's credentials, the
                                        // company GSTIN, company code, CDID and the machine's
                                        // public IP. The e-Way Bill requests use a separate pair
                                        // of client constants and token URL.
                                        var obj = new FASPAccessToken();
                                        obj.clientid = EwbConstants.Focus_eINV_client_id;
                                        obj.clientsecret = EwbConstants.Focus_eINV_client_secret;
                                        obj.username = objD.sUserName;
                                        obj.password = objD.sPassword;
                                        obj.gstin = objD.sGSTIN;
                                        obj.focuscompanycode = sCompanyCode;
                                        obj.iCDID = lngCDIDNo;
                                        obj.taxpayerip = BL_General.GetPublicIP();
                                        var strTokenUrl = EwbConstants.Focus_eINV_client_Accesstokenurl;
                                        var result = objFocusASPEway.FocusASP_AccessToken(strTokenUrl, obj);
                                        // A null result and a status of 0 both stop the save with
                                        // the credential boxes kept. The error list is shown if
                                        // there is one, otherwise a generic credentials message.
                                        // Any other status counts as success here.
                                        if (result != null)
                                        {
                                            if (result.status == 0)
                                            {
                                                this.tabeInvoice.IsSelected = true;
                                                var sErrorMessage = string.Empty;
                                                if (result.error != null)
                                                {
                                                    // The untyped error object is serialized to JSON and
                                                    // read back as a list of EWBErrorInfo so that each
                                                    // desc can be read. The descs are joined one per
                                                    // line.
                                                    var serializer = new JavaScriptSerializer();
                                                    var sErrorJson = serializer.Serialize(result.error);
                                                    List<EWBErrorInfo> lstErrorInfo = serializer.Deserialize<List<EWBErrorInfo>>(sErrorJson);
                                                    foreach (EWBErrorInfo item in lstErrorInfo)
                                                    {
                                                        sErrorMessage = sErrorMessage + item.desc + Environment.NewLine;
                                                    }
                                                }
                                                using (new OverrideCursor(Cursors.Arrow))
                                                {
                                                    if (!string.IsNullOrWhiteSpace(sErrorMessage))
                                                    {
                                                        FControls.FMessageBox.Show(sErrorMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    }
                                                    else
                                                    {
                                                        FControls.FMessageBox.Show("Provide valid credentials as created by you for enabling e-Invoice for Focus Landatix as your GSP on the e-Invoice portal.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                    }
                                                }
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            this.tabeInvoice.IsSelected = true;
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FControls.FMessageBox.Show("Provide valid credentials as created by you for enabling e-Invoice for Focus Landatix as your GSP on the e-Invoice portal.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                            return false;
                                        }
                                        sError = string.Empty;
                                        // The preferences row is saved a second time only so that
                                        // bQRCodeforB2C is stored as true now that the credentials
                                        // are verified.
                                        if (bChecked)
                                        {
                                            objGSTPreferences.bQRCodeforB2C = true;
                                            iStateSave = objBLPref.SavePreferencesDetails(objGSTPreferences, ref bGSTIN, ref sError, ref iRetVal,false);
                                        }

                                        // In single-entity mode lstEwbD is still empty here, so
                                        // only objD is saved. On success the e-Way
                                        // Bill-from-e-Invoice checkbox is shown and the dashboard
                                        // menu entry is added. On failure the error is logged and
                                        // shown, and the method returns false.
                                        iStateSave = objBLPref.SaveEInvoice(iCompId, iRetVal, objD, lstEwbD, ref sError);
                                        if (iStateSave > 0)
                                        {
                                            bShowSuccessMsgbox = true;
                                            chkEWBEINVValues.Visibility = Visibility.Visible;
                                            iStateSave = objBLPref.InsertEInvoiceDashboardMenu(iCompId, false, ref sError);
                                        }
                                        else
                                        {
                                            Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveEInvoice : " + sError);
                                            this.tabeInvoice.IsSelected = true;
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    // In multi-entity mode objD keeps only the dispatch setting.
                                    // Credentials come from the grid rows instead. A null list, an
                                    // empty list and a duplicated master name are rejected
                                    // separately, each focusing the credentials grid.
                                    objD.sUserName = "";
                                    objD.sPassword = "";
                                    bool bDuplicateTagName = false;
                                    var strMasterName = string.Empty;
                                    var lstR = GetDGVEInvoiceCredentials(ref bDuplicateTagName);
                                    if (lstR == null)
                                    {
                                        this.tabeWayBill.IsSelected = true;
                                        FControls.FMessageBox.Show("Online e-Invoice master entry is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        ((UIElement)fgEWBCredentials).Focus();
                                        return false;
                                    }
                                    if (lstR.Count <= 0)
                                    {
                                        this.tabeWayBill.IsSelected = true;
                                        FControls.FMessageBox.Show("At least one Online e-Invoice master entry is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        ((UIElement)fgEWBCredentials).Focus();
                                        return false;
                                    }
                                    else
                                    {
                                        if (bDuplicateTagName)
                                        {
                                            this.tabeWayBill.IsSelected = true;
                                            FControls.FMessageBox.Show("e-Invoice Online grid master name fields are mapped multiple times.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            ((UIElement)fgEWBCredentials).Focus();
                                            return false;
                                        }
                                    }

                                    if (lstR != null)
                                    {
                                        var strBlankGSTIN = string.Empty;
                                        // Rows with no GSTIN are collected by master name and the
                                        // rest become candidates. For example, rows A and B
                                        // without a GSTIN produce "A,B" in one message, and
                                        // nothing is verified until all rows have a GSTIN.
                                        foreach (var item in lstR)
                                        {
                                            if (string.IsNullOrEmpty(item.sGSTIN))
                                            {
                                                if (string.IsNullOrEmpty(strMasterName))
                                                {
                                                    strMasterName = item.sTagMasterName;
                                                }
                                                else
                                                {
                                                    strMasterName = strMasterName + "," + item.sTagMasterName;
                                                }
                                            }
                                            else
                                            {
                                                lstEwbD.Add(new GSTEInvoice()
                                                {
                                                    iTagMasterId = item.iTagMasterId,
                                                    sUserName = item.sUserName,
                                                    sPassword = item.sPassword,
                                                    sGSTIN = item.sGSTIN
                                                });
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(strMasterName))
                                        {
                                            this.tabeWayBill.IsSelected = true;
                                            FControls.FMessageBox.Show("GSTIN can not be empty for seleced e-Invoice Online credentials masters (" + strMasterName + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            ((UIElement)fgEWBCredentials).Focus();
                                            return false;
                                        }
                                    }

                                    // With no candidate rows, the e-Invoice part is skipped
                                    // silently and nothing is saved for it.
                                    if (lstEwbD.Count > 0)
                                    {
                                        string strApicerror = string.Empty;
                                        var lstEwbsMER = new List<GSTEWayBill>();
                                        var strCDID = objBLGen.GETFocus_CDID(false);
                                        var lngCDIDNo = string.IsNullOrEmpty(strCDID) ? 0 : Convert.ToInt32(strCDID);
                                        var objCheckTaxpayer = new CheckTaxpayer();
                                        objCheckTaxpayer.iCDIDNo = lngCDIDNo;
                                        objCheckTaxpayer.iCheckEnable = 3;
                                        // Every candidate's taxpayer details are stored first.
                                        // Here the e-Invoice user name and password go into the
                                        // later pair of credential parameters, while the e-Way
                                        // Bill loop further down fills the earlier pair.
                                        foreach (var items in lstEwbD)
                                        {
                                            SaveTaxpayerdetailsMultiEntity(lngCDIDNo, objGSTPreferences.sPatchVersion, items.sCompanyName, sCompanyCode,
                                                   items.sGSTIN, items.iTagMasterId, "", "", items.sUserName, items.sPassword, "");
                                        }
                                        foreach (var item in lstEwbD)
                                        {
                                            // A row whose user name and password pair is already
                                            // in lstEInvOnlineExistsData is accepted without an
                                            // online check. Other rows go through the taxpayer
                                            // check and the token request.
                                            if (lstEInvOnlineExistsData.Where(x => x.sUserName == item.sUserName
                                            && x.sPassword == item.sPassword).Count() <= 0)
                                            {
                                                objFocusASPEway = new EWayBill();
                                                objCheckTaxpayer.sGSTINNo = item.sGSTIN;
                                                var objCheck = objFocusASPEway.Check_Taxpayer(EwbConstants.Check_TaxpayerURL, objCheckTaxpayer);

                                                // A failed taxpayer check returns false at once, so
                                                // later rows are not checked.
                                                if (objCheck.iStatus == -1 || objCheck.iStatus == 0)
                                                {
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        var strMsg = objCheck.sMessage;
                                                        if (strMsg.Contains("extending e-Invoice feature"))
                                                        {
                                                            strMsg = "CDID " + lngCDIDNo + " – Einvoice generation validity has expired. Please contact support team for validity extension";
                                                        }
                                                        FControls.FMessageBox.Show(strMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                    return false;
                                                }
                                                var obj = new FASPAccessToken();
                                                obj.clientid = EwbConstants.Focus_eINV_client_id;
                                                obj.clientsecret = EwbConstants.Focus_eINV_client_secret;
                                                obj.username = item.sUserName;
                                                obj.password = item.sPassword;
                                                obj.gstin = item.sGSTIN;
                                                obj.focuscompanycode = sCompanyCode;
                                                obj.iCDID = lngCDIDNo;
                                                obj.taxpayerip = BL_General.GetPublicIP();
                                                var strTokenUrl = EwbConstants.Focus_eINV_client_Accesstokenurl;
                                                var result = objFocusASPEway.FocusASP_AccessToken(strTokenUrl, obj);
                                                if (result != null)
                                                {
                                                    // Only a positive status accepts the row. Any other
                                                    // status adds each error desc, prefixed with the
                                                    // user name, and marks the batch invalid. The loop
                                                    // still goes on so that every row's errors are
                                                    // collected into one message.
                                                    if (result.status > 0)
                                                    {
                                                        lstEwbS.Add(new GSTEInvoice()
                                                        {
                                                            iTagMasterId = item.iTagMasterId,
                                                            sUserName = item.sUserName,
                                                            sPassword = item.sPassword,
                                                            sGSTIN = item.sGSTIN,
                                                            sCompanyName = objD.sCompanyName
                                                        });
                                                    } 
                                                    else
                                                    {
                                                        if (result.error != null)
                                                        {
                                                            var serializer = new JavaScriptSerializer();
                                                            var sErrorJson = serializer.Serialize(result.error);
                                                            List<EWBErrorInfo> lstErrorInfo = serializer.Deserialize<List<EWBErrorInfo>>(sErrorJson);

                                                            foreach (EWBErrorInfo objErrorInfo in lstErrorInfo)
                                                            {
                                                                strApicerror = strApicerror + "User Name: " + item.sUserName + " Error desc: " + objErrorInfo.desc + Environment.NewLine;
                                                            }
                                                        }
                                                        bValidCredentials = false;
                                                    }
                                                }
                                                else 
                                                {
                                                    bValidCredentials = false;
                                                }
                                            }
                                            else
                                            {
                                                lstEwbS.Add(new GSTEInvoice()
                                                {
                                                    iTagMasterId = item.iTagMasterId,
                                                    sUserName = item.sUserName,
                                                    sPassword = item.sPassword,
                                                    sGSTIN = item.sGSTIN,
                                                    sCompanyName = objD.sCompanyName
                                                });
                                            }
                                        }

                                        // Grid rows are read until the first row whose tag id is
                                        // not positive, which marks the end of the filled rows.
                                        // Each row is marked Matched if its tag id is among the
                                        // accepted credentials and Unmatched otherwise. An
                                        // unmatched row fails the save, and the status column is
                                        // written before the error is shown.
                                        for (int i = 0; i < fgEInvMultiEntity.GridRows; i++)
                                        {
                                            if (Convert.ToInt32(fgEInvMultiEntity.GetValue(i, "sMETagId")) <= 0) break;

                                            if (Convert.ToInt32(fgEInvMultiEntity.GetValue(i, "sMETagId")) > 0)
                                            {
                                                string matchingStatus = "Unmatched";
                                                if (lstEwbS.Where(x => x.iTagMasterId == Convert.ToInt32(fgEInvMultiEntity.GetValue(i, "sMETagId"))).Count() <= 0)
                                                {
                                                    bValidCredentials = false;
                                                }
                                                else
                                                {
                                                    matchingStatus = "Matched";
                                                }
                                                fgEInvMultiEntity.SetCellText(i, "sEInvEnableStatus", matchingStatus);
                                            }
                                        }

                                       
                                        // Any rejected or unmatched row stops the save. The
                                        // collected portal errors are shown if there are any,
                                        // otherwise a generic credentials message.
                                        if (bValidCredentials == false)
                                        {
                                            tabeInvoice.IsSelected = true;
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                if (!string.IsNullOrWhiteSpace(strApicerror))
                                                {
                                                    FControls.FMessageBox.Show(strApicerror, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                }
                                                else
                                                {
                                                    FControls.FMessageBox.Show("Provide valid credentials as created by you for enabling e-Invoice for Focus Landatix as your GSP on the e-Invoice portal.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                }
                                            }
                                            return false;
                                        }
                                        if (bChecked)
                                        {
                                            objGSTPreferences.bQRCodeforB2C = true;
                                            iStateSave = objBLPref.SavePreferencesDetails(objGSTPreferences, ref bGSTIN, ref sError, ref iRetVal,false);
                                        }
                                        sError = string.Empty;
                                        // Only verified rows in lstEwbS are saved. The QR-code
                                        // save above runs only when all rows passed.
                                        iStateSave = objBLPref.SaveEInvoice(iCompId, iRetVal, objD, lstEwbS, ref sError);
                                        if (iStateSave > 0)
                                        {
                                            bShowSuccessMsgbox = true;
                                            chkEWBEINVValues.Visibility = Visibility.Visible;
                                            iStateSave = objBLPref.InsertEInvoiceDashboardMenu(iCompId, false, ref sError);
                                        }
                                        else
                                        {
                                            Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveEInvoice : " + sError);
                                            this.tabeInvoice.IsSelected = true;
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                            return false;
                                        }
                                    }
                                }

                                #endregion
                            }
                            // lstEWBD is filled only in the multi-entity online e-Way Bill branch.
                            // In every other case it stays empty, and the verification block after
                            // this section is skipped.
                            List<GSTEWayBill> lstEWBD = new List<GSTEWayBill>();
                            objFocusASPEway = new EWayBill();
                            var strEWBSMessageg = string.Empty;
                            // The e-Way Bill settings run only when their section is enabled. The
                            // online option verifies credentials. Any other option stores blank
                            // credentials through SaveEWaBill after setting the account-master
                            // trigger.
                            if (chkeWayBillShowContent.IsChecked == true)
                            {
                                if (rbeWayBillOnline.IsChecked == true)
                                {
                                    if (chkMultiEntity.IsChecked != true)
                                    {
                                        var strCDID = objBLGen.GETFocus_CDID(false);
                                        var lngCDIDNo = string.IsNullOrEmpty(strCDID) ? 0 : Convert.ToInt32(strCDID);

                                        var objData = new CheckTaxpayer();
                                        objFocusASPEway = new EWayBill();
                                        objData.iCDIDNo = lngCDIDNo;
                                        objData.sGSTINNo = ((TextBox)ftxtCompGSTIN).Text;
                                        SaveTaxpayerdetails(objGSTPreferences.sCompanyCode, objGSTPreferences.sPatchVersion);
                                        objData.iCheckEnable = 2;
                                        // This check is the same as the e-Invoice one but passes
                                        // iCheckEnable 2. On failure it clears the e-Way Bill
                                        // credential boxes and uses the e-Way Bill expiry phrase
                                        // for the substitute message.
                                        var objCheck = objFocusASPEway.Check_Taxpayer(EwbConstants.Check_TaxpayerURL, objData);

                                        if (objCheck.iStatus == -1 || objCheck.iStatus == 0)
                                        {
                                            this.tabeWayBill.IsSelected = true;
                                            ((TextBox)ftxteWayBillUsername).Text = "";
                                            ftxteWayBillPassword.Text = "";
                                            var strMsg = objCheck.sMessage;
                                            using (new OverrideCursor(Cursors.Arrow))
                                            {
                                                if (strMsg.Contains("extending eWay bill online"))
                                                {
                                                    strMsg = "CDID " + lngCDIDNo + " – e-Waybill generation validity has expired. Please contact support team for validity extension";
                                                }
                                                FControls.FMessageBox.Show(strMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                            }
                                            return false;
                                        }
                                        var obj = new FASPAccessToken();
                                        obj.clientid = EwbConstants.Focusclient_id;
                                        obj.clientsecret = EwbConstants.Focusclient_secret;
                                        obj.username = ((TextBox)ftxteWayBillUsername).Text;
                                        obj.password = ftxteWayBillPassword.Text;
                                        obj.gstin = ((TextBox)ftxtCompGSTIN).Text;
                                        obj.focuscompanycode = sCompanyCode;
                                        obj.iCDID = lngCDIDNo;
                                        obj.taxpayerip = BL_General.GetPublicIP();
                                        var strTokenUrl = EwbConstants.Focusclient_Accesstokenurl;
                                        var result = objFocusASPEway.FocusASP_AccessToken(strTokenUrl, obj);
                                        if (result != null)
                                        {
                                            // A status of 0 clears the credentials and resets the
                                            // radio to None. A message containing code FGSP-600 is
                                            // shown as information only. Any other message asks
                                            // Yes/No, and Yes opens the setup guide through
                                            // Process.Start.
                                            if (result.status == 0)
                                            {
                                                this.tabeWayBill.IsSelected = true;
                                                ((TextBox)ftxteWayBillUsername).Text = "";
                                                ftxteWayBillPassword.Text = "";
                                                rbeWayBillNone.IsChecked = true;
                                                if (result.error != null)
                                                {
                                                    var serializer = new JavaScriptSerializer();
                                                    var sErrorJson = serializer.Serialize(result.error);
                                                    List<EWBErrorInfo> lstErrorInfo = serializer.Deserialize<List<EWBErrorInfo>>(sErrorJson);
                                                    foreach (EWBErrorInfo item in lstErrorInfo)
                                                    {
                                                        strEWBSMessageg = strEWBSMessageg + Environment.NewLine + item.desc;
                                                    }
                                                }
                                                if (strEWBSMessageg.Contains("FGSP-600"))
                                                {
                                                    FControls.FMessageBox.Show(strEWBSMessageg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    return false;
                                                }
                                                else
                                                {
                                                    var strMessage = string.Empty;
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        if (strEWBSMessageg != "")
                                                        {
                                                            strMessage = strEWBSMessageg;
                                                        }
                                                        else strMessage = "Provide valid credentials as created by you for enabling online integration for Focus Landatix as your GSP on the eWay Bill portal. Click Yes to know how to enable Focus Landatix as GSP for your e-Way Bill online integration";

                                                    }
                                                    var message = FControls.FMessageBox.Show(strMessage, "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information);
                                                    if (message == MessageBoxResult.Yes)
                                                    {
                                                        Process.Start("https://www.gsp-guide.example/GST/SetGSPonEwbPortal.pdf");
                                                    }
                                                    return false;
                                                }
                                            }
                                            // After a successful token, the account-master trigger
                                            // gets 0 when GSTIN validation is on and 1 when it is
                                            // off. The shipping-master validation flag and master
                                            // id are passed with it.
                                            if (objGSTPreferences.bGSTINValidate)
                                            {
                                                objBLPref.InsertAccountMasterTrigger(iCompId, 0, objGSTPreferences.bShipMasterValidateGSTIN,
                                                    objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                            }
                                            else
                                            {
                                                objBLPref.InsertAccountMasterTrigger(iCompId, 1, objGSTPreferences.bShipMasterValidateGSTIN,
                                                    objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                            }
                                        }
                                        else
                                        {
                                            this.tabeWayBill.IsSelected = true;
                                            ((TextBox)ftxteWayBillUsername).Text = "";
                                            ftxteWayBillPassword.Text = "";
                                            var message = FControls.FMessageBox.Show("Provide valid credentials as created by you for enabling online integration for Focus Landatix as your GSP on the eWay Bill portal. Click Yes to know how to enable Focus Landatix as GSP for your e-Way Bill online integration", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information);
                                            if (message == MessageBoxResult.Yes)
                                            {
                                                Process.Start("https://www.gsp-guide.example/GST/SetGSPonEwbPortal.pdf");
                                            }
                                            return false;
                                        }
                                        // The single-entity credentials are stored with a null
                                        // list. The result of SaveEWaBill is not checked on this
                                        // path.
                                        SaveEWaBill(iRetVal, ((TextBox)ftxteWayBillUsername).Text, ftxteWayBillPassword.Text, null);
                                    }
                                    else
                                    {
                                        // Rows with no GSTIN or company name are filled in from
                                        // the tag master of the selected entity. A row still
                                        // missing a GSTIN goes to the master-name list. A row with
                                        // a GSTIN but no company name goes to the company-name
                                        // list. Only complete rows become lstEWBD entries.
                                        string strMasterName = string.Empty;
                                        string strCompName = string.Empty;
                                        var bDuplicateTagName = false;
                                        var lstEWB = new List<GSTEWayBill>();
                                        lstEWB = GetDGVEWBCredentials(ref bDuplicateTagName);
                                        if (lstEWB == null)
                                        {
                                            this.tabeWayBill.IsSelected = true;
                                            FControls.FMessageBox.Show("Online E-Way Bill master entry is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            ((UIElement)fgEWBCredentials).Focus();
                                            return false;
                                        }
                                        if (lstEWB.Count <= 0)
                                        {
                                            this.tabeWayBill.IsSelected = true;
                                            FControls.FMessageBox.Show("At least one Online E-Way Bill master entry is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            ((UIElement)fgEWBCredentials).Focus();
                                            return false;
                                        }
                                        else
                                        {
                                            if (bDuplicateTagName)
                                            {
                                                this.tabeWayBill.IsSelected = true;
                                                FControls.FMessageBox.Show("E-Way Bill Online grid master name fields are mapped multiple times.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                ((UIElement)fgEWBCredentials).Focus();
                                                return false;
                                            }
                                        }
                                        if (lstEWB != null)
                                        {
                                            foreach (var item in lstEWB)
                                            {
                                                var bIsGroup = false;

                                                string strGSTIN = item.sGSTIN;
                                                string strCompanyName = string.Empty;
                                                if (string.IsNullOrEmpty(strGSTIN))
                                                {
                                                    decimal dAggregateTurnOverLFY = 0;
                                                    decimal dAggregateTurnOverAprJun = 0;
                                                    strGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, foptMultiEntity.SelectedID, item.iTagMasterId, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                                                }
                                                if (string.IsNullOrEmpty(item.sCompanyName))
                                                {
                                                    strCompanyName = objBLGen.GetMultiEnityTagCompanyName(iCompId, foptMultiEntity.SelectedID, item.iTagMasterId, ref bIsGroup, ref sError);
                                                }
                                                else
                                                {
                                                    strCompanyName = item.sCompanyName;
                                                }
                                                if (string.IsNullOrEmpty(strGSTIN))
                                                {
                                                    if (string.IsNullOrEmpty(strMasterName))
                                                    {
                                                        strMasterName = item.sTagMasterName;
                                                    }
                                                    else
                                                    {
                                                        strMasterName = strMasterName + "," + item.sTagMasterName;
                                                    }
                                                }
                                                else if (string.IsNullOrEmpty(strCompanyName))
                                                {
                                                    if (string.IsNullOrEmpty(strCompName))
                                                    {
                                                        strCompName = item.sTagMasterName;
                                                    }
                                                    else
                                                    {
                                                        strCompName = strCompName + "," + item.sTagMasterName;
                                                    }
                                                }
                                                else
                                                {
                                                    lstEWBD.Add(new GSTEWayBill()
                                                    {
                                                        iTagMasterId = item.iTagMasterId,
                                                        UserName = item.UserName,
                                                        Password = item.Password,
                                                        sGSTIN = strGSTIN,
                                                        sCompanyName = strCompanyName
                                                    });
                                                }
                                            }
                                            // A missing GSTIN is reported before a missing company
                                            // name. Each message lists the master names joined by
                                            // commas.
                                            if (!string.IsNullOrEmpty(strMasterName))
                                            {
                                                this.tabeWayBill.IsSelected = true;
                                                FControls.FMessageBox.Show("GSTIN can not be empty for seleced E-Way Bill Online credentials masters (" + strMasterName + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                ((UIElement)fgEWBCredentials).Focus();
                                                return false;
                                            }
                                            if (!string.IsNullOrEmpty(strCompName))
                                            {
                                                this.tabeWayBill.IsSelected = true;
                                                FControls.FMessageBox.Show("Company Name can not be empty for seleced E-Way Bill Online credentials masters (" + strCompName + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                ((UIElement)fgEWBCredentials).Focus();
                                                return false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without online e-Way Bill the trigger argument is 1 when
                                    // e-Invoice is off. When e-Invoice is on, it follows
                                    // bGSTINValidate in the same way as the online path.
                                    if (chkEInvoice.IsChecked != true)
                                    {
                                        objBLPref.InsertAccountMasterTrigger(iCompId, 1, objGSTPreferences.bShipMasterValidateGSTIN,
                                                   objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                    }
                                    else
                                    {
                                        if (objGSTPreferences.bGSTINValidate)
                                        {
                                            objBLPref.InsertAccountMasterTrigger(iCompId, 0, objGSTPreferences.bShipMasterValidateGSTIN,
                                                 objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                        }
                                        else
                                        {
                                            objBLPref.InsertAccountMasterTrigger(iCompId, 1, objGSTPreferences.bShipMasterValidateGSTIN,
                                             objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                        } 
                                    }
                                    SaveEWaBill(iRetVal, "", "", null);
                                }
                            }


                            if (lstEWBD.Count > 0)
                            {
                                strEWBSMessageg = string.Empty;
                                var bValidCredentials = true;
                                var lstEwbsMER = new List<GSTEWayBill>();
                                var strCDID = objBLGen.GETFocus_CDID(false);
                                var lngCDIDNo = string.IsNullOrEmpty(strCDID) ? 0 : Convert.ToInt32(strCDID);
                                var objCheckTaxpayer = new CheckTaxpayer();
                                objCheckTaxpayer.iCDIDNo = lngCDIDNo;
                                foreach (var item in lstEWBD)
                                {
                                    // lstEwbsMER is always empty during this first loop, so the OR
                                    // condition holds for every entry and each one's taxpayer
                                    // details are saved with the e-Way Bill credentials.
                                    if ((lstEWBOnlineExistsData.Where(x => x.UserName == item.UserName
                                    && x.Password == item.Password).Count() <= 0)
                                        || (lstEwbsMER.Where(x => x.UserName == item.UserName
                                        && x.Password == item.Password).Count() <= 0))
                                    {
                                        SaveTaxpayerdetailsMultiEntity(lngCDIDNo, objGSTPreferences.sPatchVersion, item.sCompanyName, sCompanyCode,
                                               item.sGSTIN, item.iTagMasterId, item.UserName, item.Password, "", "", "");
                                    }
                                }
                                foreach (var item in lstEWBD)
                                {
                                    // Because of the OR, an entry skips the portal check only when
                                    // its user name and password pair is already in
                                    // lstEWBOnlineExistsData and was also accepted earlier in this
                                    // loop. For example, two rows with the same existing pair: the
                                    // first is checked and the second is accepted directly.
                                    if ((lstEWBOnlineExistsData.Where(x => x.UserName == item.UserName
                                    && x.Password == item.Password).Count() <= 0)
                                        || (lstEwbsMER.Where(x => x.UserName == item.UserName
                                        && x.Password == item.Password).Count() <= 0))
                                    {
                                        objCheckTaxpayer.sGSTINNo = item.sGSTIN;
                                        objCheckTaxpayer.iCheckEnable = 2;
                                        var objCheck = objFocusASPEway.Check_Taxpayer(EwbConstants.Check_TaxpayerURL, objCheckTaxpayer);

                                        // A failed taxpayer check returns false at once. No tab is
                                        // selected and no grid status is written.
                                        if (objCheck.iStatus == -1 || objCheck.iStatus == 0)
                                        {
                                            var strMsg = objCheck.sMessage;
                                            if (strMsg.Contains("extending eWay bill online"))
                                            {
                                                strMsg = "CDID " + lngCDIDNo + " – e-Waybill generation validity has expired. Please contact support team for validity extension";
                                            }
                                            FControls.FMessageBox.Show(strMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                            return false;
                                        }
                                        var obj = new FASPAccessToken();
                                        obj.clientid = EwbConstants.Focusclient_id;
                                        obj.clientsecret = EwbConstants.Focusclient_secret;
                                        obj.username = item.UserName;
                                        obj.password = item.Password;
                                        obj.gstin = item.sGSTIN;
                                        obj.focuscompanycode = sCompanyCode;
                                        obj.iCDID = lngCDIDNo;
                                        obj.taxpayerip = BL_General.GetPublicIP();
                                        var strTokenUrl = EwbConstants.Focusclient_Accesstokenurl;
                                        var result = objFocusASPEway.FocusASP_AccessToken(strTokenUrl, obj);
                                        if (result != null)
                                        {
                                            // Each accepted entry also re-runs
                                            // InsertAccountMasterTrigger with the same arguments
                                            // and is added to lstEwbsMER, the list that
                                            // SaveEWaBill stores.
                                            if (result.status > 0)
                                            {
                                                
                                                if (objGSTPreferences.bGSTINValidate)
                                                {
                                                    objBLPref.InsertAccountMasterTrigger(iCompId, 0, objGSTPreferences.bShipMasterValidateGSTIN,
                                                        objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                                }
                                                else
                                                {
                                                    objBLPref.InsertAccountMasterTrigger(iCompId, 1, objGSTPreferences.bShipMasterValidateGSTIN,
                                                        objGSTPreferences.iShipAddIsASeperateMaster, "", ref sError, false);
                                                }

                                                lstEwbsMER.Add(new GSTEWayBill
                                                {
                                                    iTagMasterId = item.iTagMasterId,
                                                    UserName = item.UserName,
                                                    Password = item.Password
                                                });
                                            }
                                            else
                                            {
                                                // A rejected entry adds its error descs to the
                                                // shared message. When that message contains
                                                // FGSP-600, the loop stops and no further entries
                                                // are checked.
                                                bValidCredentials = false;
                                                if (result.error != null)
                                                {
                                                    var serializer = new JavaScriptSerializer();
                                                    var sErrorJson = serializer.Serialize(result.error);
                                                    List<EWBErrorInfo> lstErrorInfo = serializer.Deserialize<List<EWBErrorInfo>>(sErrorJson);
                                                    foreach (EWBErrorInfo objErrorInfo in lstErrorInfo)
                                                    {
                                                        strEWBSMessageg = strEWBSMessageg + Environment.NewLine + objErrorInfo.desc;
                                                    }
                                                }
                                                if (strEWBSMessageg.Contains("FGSP-600"))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            bValidCredentials = false;
                                        }
                                    }
                                    else
                                    {
                                        lstEwbsMER.Add(new GSTEWayBill
                                        {
                                            iTagMasterId = item.iTagMasterId,
                                            UserName = item.UserName,
                                            Password = item.Password
                                        });
                                    }

                                }
                               
                                // Same row scan as for e-Invoice: rows are read until the first
                                // non-positive tag id, and each is marked Matched or Unmatched
                                // against lstEwbsMER. Entries skipped after an FGSP-600 stop
                                // therefore show as Unmatched.
                                for (int i = 0; i < fgEWBCredentials.GridRows; i++)
                                {
                                    if (Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")) <= 0) break;

                                    if (Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")) > 0)
                                    {
                                        string matchingStatus = "Unmatched";
                                        if (lstEwbsMER.Where(x => x.iTagMasterId == Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId"))).Count() <= 0)
                                        {
                                            bValidCredentials = false;
                                        }
                                        else
                                        {
                                            matchingStatus = "Matched";
                                        }
                                        fgEWBCredentials.SetCellText(i, "sEWBEnableStatus", matchingStatus);
                                    }
                                }

                                // An FGSP-600 message is shown as information only. Any other
                                // failure shows the portal errors or the generic text and asks
                                // Yes/No, and Yes opens the setup guide.
                                if (bValidCredentials == false)
                                {
                                    this.tabeWayBill.IsSelected = true;
                                    if (strEWBSMessageg.Contains("FGSP-600"))
                                    {
                                        FControls.FMessageBox.Show(strEWBSMessageg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    else
                                    {
                                        var strMessage = string.Empty;
                                        using (new OverrideCursor(Cursors.Arrow))
                                        {
                                            if (strEWBSMessageg != "")
                                            {
                                                strMessage = strEWBSMessageg;
                                            }
                                            else strMessage = "Provide valid credentials as created by you for enabling online integration for Focus Landatix as your GSP on the eWay Bill portal. Click Yes to know how to enable Focus Landatix as GSP for your e-Way Bill online integration";

                                        }
                                        var message = FControls.FMessageBox.Show(strMessage, "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information);
                                        if (message == MessageBoxResult.Yes)
                                        {
                                            Process.Start("https://www.gsp-guide.example/GST/SetGSPonEwbPortal.pdf");
                                        }
                                    }
                                    return false;
                                }

                                // Only when the accepted list is stored successfully are the e-Way
                                // Bill fields created for the mapped masters.
                                int value = SaveEWaBill(iRetVal, "", "", lstEwbsMER);
                                if (value > 0)
                                {
                                    objBLPref.EwaybillFieldsCreationAfterMapping(iCompId, ref sError);
                                }
                            }



                            //For Integration

                            var objEInvIntegration = new GSTIntegration();
                            // The integration contact details are saved against the same row id. A
                            // failure is only logged and does not stop the method.
                            objEInvIntegration.sUserName = ((TextBox)ftxtInUserName).Text;
                            objEInvIntegration.sContactPerson = ((TextBox)ftxtInContactPersonName).Text;
                            objEInvIntegration.sMobileNo = ((TextBox)ftxtInMobileNo).Text;
                            objEInvIntegration.sPhoneNo = ((TextBox)ftxtInPhoneNo).Text;
                            objEInvIntegration.sAddress = ((TextBox)ftxtInAddress).Text;
                            objEInvIntegration.sPIN = ((TextBox)ftxtInPIN).Text;
                            objEInvIntegration.sEmail = ((TextBox)ftxtInEmail).Text;
                            objEInvIntegration.sAddress1 = ((TextBox)ftxtInAddress1).Text;
                            objEInvIntegration.iCity = foptCity.SelectedID;
                            objEInvIntegration.sDistrict = ((TextBox)ftxtInDistrict).Text;
                            int iRes = objBLPref.SaveIntegrationDetails(iCompId, objEInvIntegration, iRetVal, ref sError);
                            if (iRes < 0 && !string.IsNullOrEmpty(sError))
                            {
                                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveIntegrationDetails : " + sError);
                            }

                            // The success message appears before the master-field steps. A later
                            // failure in CreateMasterExtraFields or eTIN field creation still
                            // makes the method return false after this message.
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FControls.FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            // Runs only in multi-entity mode, where SavedStateOptions holds the
                            // entity master id. Each default value is a comma list of index,label
                            // pairs. For example, "0,B2B,1,B2C" maps 0 to B2B and 1 to B2C on the
                            // master named by foptMultiEntity.Text.
                            if (SavedStateOptions > 0)
                            {
                                string sFieldValue = "0,B2B,1,B2C,2,EXP,3,IMP";
                                // When this call returns false, the default value is written with
                                // UpdateMasterDefaultValue. Either way, errors are only logged and
                                // the save goes on.
                                if (!objBLGen.IsMasterFldDefaultValueUpdate("BusinessTypes", sFieldValue, foptMultiEntity.Text, ref sError))
                                {
                                    List<ClsMasterFields> lstmasterdata = new List<ClsMasterFields>()
                                    {
                                        new ClsMasterFields()
                                            {
                                                sMasterName =foptMultiEntity.Text,
                                                sDefaultValue = sFieldValue,
                                                sFieldName ="BusinessTypes"
                                            }
                                    };
                                    // sError is cleared so that text left by the check is not
                                    // logged as an update failure.
                                    sError = string.Empty;
                                    iStateSave = objBLGen.UpdateMasterDefaultValue(iCompId, lstmasterdata, ref sError);
                                    if (iStateSave > 0)
                                    {
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(sError))
                                            Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(sError))
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                                }

                                sFieldValue = "0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer";
                                if (!objBLGen.IsMasterFldDefaultValueUpdate("TypeofTaxpayers", sFieldValue, foptMultiEntity.Text, ref sError))
                                {
                                    List<ClsMasterFields> lstmasterdata = new List<ClsMasterFields>()
                                    {
                                        new ClsMasterFields()
                                            {
                                                sMasterName =foptMultiEntity.Text,
                                                sDefaultValue = sFieldValue,
                                                sFieldName ="TypeofTaxpayers"
                                            }
                                    };
                                    sError = string.Empty;
                                    iStateSave = objBLGen.UpdateMasterDefaultValue(iCompId, lstmasterdata, ref sError);
                                    if (iStateSave > 0)
                                    {
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(sError))
                                            Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(sError))
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                                }
                            }

                            // ProductCategory on the Product master and TypeofTaxpayers on the
                            // Account master are written on every save, whatever the entity mode.
                            if (!objBLGen.IsMasterFldDefaultValueUpdate("ProductCategory", "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil", "Product", ref sError))
                            {
                                List<ClsMasterFields> lstmasterdata = new List<ClsMasterFields>()
                                {
                                    new ClsMasterFields()
                                        {
                                            sMasterName ="Product",
                                            sDefaultValue = "0,Normal,1,Capital Goods,2,Exempted,3,Non-GST,4,Reverse Charge,5,Nil",
                                            sFieldName ="ProductCategory"
                                        }
                                };
                                sError = string.Empty;
                                iStateSave = objBLGen.UpdateMasterDefaultValue(iCompId, lstmasterdata, ref sError);
                                if (iStateSave > 0)
                                {
                                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(sError))
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sError))
                                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                            }

                            if (!objBLGen.IsMasterFldDefaultValueUpdate("TypeofTaxpayers", "0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer", "Account", ref sError))
                            {
                                List<ClsMasterFields> lstmasterdata = new List<ClsMasterFields>()
                                {
                                    new ClsMasterFields()
                                        {
                                            sMasterName ="Account",
                                            sDefaultValue = "0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer",
                                            sFieldName ="TypeofTaxpayers"
                                        }
                                };
                                sError = string.Empty;
                                iStateSave = objBLGen.UpdateMasterDefaultValue(iCompId, lstmasterdata, ref sError);
                                if (iStateSave > 0)
                                {
                                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - Success ");
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(sError))
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : UpdateMasterDefaultValue - " + sError);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sError))
                                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindPreferencesData : IsMasterFldDefaultValueUpdate - " + sError);
                            }

                            // Extra fields for the masters are created from the entity,
                            // e-commerce, import/export PIN and shipping-master choices made
                            // above. A false result is logged, shown and returns false, even
                            // though the success message has already appeared.
                            if (objBLPref.CreateMasterExtraFields(iCompId, SavedStateOptions, foptECommSeparateMaster.SelectedID,
                                foptExpImpPointPIN.SelectedID, chkShipMasterValidateGSTIN.IsChecked == true, SavedMasterFieldOptions, LastEntityChoice, ref sError))
                            {
                                #region Masters mapping for related Types
                                // For the eTIN extra-field option, the voucher field is created
                                // once per voucher type. Sections are limited to voucher types
                                // returned for the listed base types, then to the six named
                                // sections, then to the first row of each voucher type. If two
                                // rows share a voucher type, only the first row's tab setting is
                                // used.
                                if (rbeTINExtraField.IsChecked == true)
                                {
                                    List<VoucherMapping> dtSectionsData = objBLPref.GetSectionsData(iCompId, ref sError);

                                    if (!string.IsNullOrEmpty(sError))
                                    {
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SavePreferencesDetails : GetSectionsData - " + sError);
                                    }


                                    List<IdNamePair> lstSal = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,4096,3840,7424,2048", ref sError, 0);
                                    if (!string.IsNullOrEmpty(sError))
                                        Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SavePreferencesDetails : GetVTypesByBaseVType Sales -  " + sError);


                                    dtSectionsData = dtSectionsData.Where(p1 => lstSal.Any(p2 => p2.ID == p1.iVoucherType)).ToList();

                                    dtSectionsData = dtSectionsData.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C"
                                    || x.sSectionName == "CN-Purchase" || x.sSectionName == "DN-Purchase" || x.sSectionName == "CN-Sales" || x.sSectionName == "DN-Sales").ToList();
                                    dtSectionsData = dtSectionsData.GroupBy(x => x.iVoucherType).Select(y => y.FirstOrDefault()).ToList();

                                    for (int i = 0; i < dtSectionsData.Count; i++)
                                    {
                                        if (!objBLPref.eTINVoucherFieldCreation(iCompId, dtSectionsData[i].iVoucherType, dtSectionsData[i].bCreateExtrafieldsIndiffTab, ((TextBox)ftxteTINExtraField).Text, ref sError))
                                        {
                                            Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] eTINVoucherFieldCreation : " + sError);
                                            return false;
                                        }
                                    }
                                }

                                #endregion

                                #region Ewaybill Fields implemention for customers
                                // A failure here is shown but does not stop the save or change the
                                // result.
                                var bValue = true;
                                bValue = objBLPref.EWayBillMasterExtraFieldsCreation(iCompId, SavedStateOptions, ref sError);
                                if (!bValue)
                                {
                                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                #endregion
                                if (chkMultiEntity.IsChecked == true && SavedStateOptions > 0)
                                {
                                    // Runs only for a chosen entity master and passes the current
                                    // log id from the application properties.
                                    objBLPref.UpdateDamanDiuMasters(SavedStateOptions, iCompId, Convert.ToInt32(Application.Current.Properties["LogId"]));

                                }

                                // bGSTIN is the value set by the most recent
                                // SavePreferencesDetails call, including the QR-code re-save if
                                // one ran.
                                if (bGSTIN)
                                {
                                    using (new OverrideCursor(Cursors.Arrow))
                                    {
                                        FControls.FMessageBox.Show("GST Fields created successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(sError))
                                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] CreateMasterExtraFields : " + sError);
                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            return true;
                        }
                        else
                        {
                            // The preferences row was not stored. Nothing after the first save has
                            // run, so only this error is logged and shown.
                            Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SavePreferencesDetails : " + sError);
                            FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
                // Reached only when IsValidPreferencesData rejects the form.
                return false;
            }
            catch (Exception ex)
            {
                // The exception text is shown first and then logged. Work finished before the
                // exception, including saved preferences, stays in place.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SavePreferences : " + ex.Message);
                return false;
            }
        }
    }
}
