/*
 * Handles the save and close buttons of the preferences grid and checks the entered preference
 * data before it is accepted. Saving calls SavePreferences and turns any exception into an error
 * box plus a timestamped line in the UI log file. Closing removes the grid's own MDI tab from its
 * tab control by walking up two parent levels. IsValidPreferencesData runs an ordered chain of
 * field checks across the main, integration, e-invoice, miscellaneous and e-way bill tabs. It
 * stops at the first missing or invalid value, selects the owning tab where one is set, shows a
 * message, moves focus there and returns false.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Any exception thrown while saving, including one raised inside SavePreferences, is shown
        /// to the user and appended to Almeno8GSTUI.log rather than propagating out of the click
        /// handler.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SavePreferences();
            }
            catch (Exception err)
            {
                FMessageBox.Show(err.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log line is the current local time, the class and handler name, then the
                // exception message, e.g. "<time> [grdPreferences] btnSave_Click : <message>"; the
                // stack trace is not written.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnSave_Click : " + err.Message);
            }
        }

        /// <summary>
        /// Expects the grid to sit directly inside an FMDITabItem whose parent is an FMDITab;
        /// closing removes that tab item from the tab control.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If Parent is not an FMDITabItem the cast throws InvalidCastException; if Parent
                // is null the cast yields null and the next line throws NullReferenceException;
                // either case ends in the catch below.
                var tpDll = (FMDITabItem)this.Parent;
                var tabControl = (FMDITab)tpDll.Parent;
                tabControl.RemoveTabItem(tpDll);
            }
            catch (Exception err)
            {
                // Errors on this path are shown but, unlike the save path, not written to the log
                // file.
                FMessageBox.Show(err.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true only if every applicable check passes; the first failing check shows its
        /// message, focuses the offending control and returns false at once, so later checks do not
        /// run and the user sees one problem at a time. Any exception raised while checking is
        /// shown, logged and also yields false.
        /// </summary>
        private bool IsValidPreferencesData()
        {
            // IsValid stays true unless a check fails; each failure uses "return IsValid = false",
            // which assigns and returns false in one step.
            bool IsValid = true;

            try
            {
                // The main tab is selected first so that checks which do not select a tab of their
                // own report with the main tab showing; later checks switch to their own tab
                // before showing a message.
                tabMain.IsSelected = true;
                // IsChecked is a bool? in WPF, so reading .Value throws if a checkbox is in the
                // indeterminate state; that exception is handled by the catch at the end. A
                // SelectedID of zero or below counts as nothing chosen.
                if (chkMultiEntity.IsChecked.Value && foptMultiEntity.SelectedID <= 0)
                {
                    FMessageBox.Show("Multiple Entity selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptMultiEntity.Focus1();
                    return IsValid = false;
                }
                // ISD decides which block runs: with ISD checked only its GSTIN is required and
                // the whole company block, including the shipping and signing checks, is skipped;
                // with ISD unchecked that block runs only when multi-entity is also unchecked.
                if (chkISD.IsChecked.Value)
                {
                    if (string.IsNullOrEmpty(ftxtISDGSTIN.Text))
                    {
                        FMessageBox.Show("GSTIN of ISD is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtISDGSTIN.Focus();
                        return IsValid = false;
                    }
                }
                else
                if (!chkMultiEntity.IsChecked.Value)
                {

                    // Worked example: ISD and multi-entity both unchecked with an empty name box
                    // gives "Name is mandatory.", focus on ftxtCompName and false, without looking
                    // at legal name or GSTIN. IsNullOrEmpty accepts a value of only spaces, unlike
                    // the e-invoice credential checks further down, which use IsNullOrWhiteSpace.
                    if (string.IsNullOrEmpty(ftxtCompName.Text))
                    {
                        FMessageBox.Show("Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompName.Focus();
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtLegalName.Text))
                    {
                        FMessageBox.Show("Legal Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtLegalName.Focus();
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtCompGSTIN.Text))
                    {
                        FMessageBox.Show("GSTIN is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompGSTIN.Focus();
                        return IsValid = false;
                    }

                    if (foptState.SelectedID <= 0)
                    {
                        FMessageBox.Show("State Name selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptState.Focus1();
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtCompPIN.Text))
                    {
                        FMessageBox.Show("Company PIN is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompPIN.Focus();
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtCompPAN.Text))
                    {
                        FMessageBox.Show("Company PAN is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompPAN.Focus();
                        return IsValid = false;
                    }
                    // A SelectedIndex below zero means no taxpayer type is chosen; the drop-down
                    // is opened as well as focused so the choices are shown straight away.
                    if (fcboTaxPayersType.SelectedIndex < 0)
                    {
                        FMessageBox.Show("Type of Taxpayer is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fcboTaxPayersType.Focus();
                        fcboTaxPayersType.IsDropDownOpen = true;
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtCompBankName.Text))
                    {
                        FMessageBox.Show("Name of the Bank is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompBankName.Focus();
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtCompBankBranch.Text))
                    {
                        FMessageBox.Show("Branch is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompBankBranch.Focus();
                        return IsValid = false;
                    }
                    if (string.IsNullOrEmpty(ftxtCompBankAcctNo.Text))
                    {
                        FMessageBox.Show("Account No is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtCompBankAcctNo.Focus();
                        return IsValid = false;
                    }
                    // The QR code option decides which set of fields is mandatory: when checked,
                    // branch IFSC and UPI ID; when unchecked, the mobile number, city and email on
                    // the integration tab instead. The two sets are never checked in the same run.
                    if (chkbQRCodeforB2C.IsChecked.Value)
                    {
                        if (string.IsNullOrEmpty(ftxtBranchIFSC.Text))
                        {
                            FMessageBox.Show("Branch IFSC is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxtBranchIFSC.Focus();
                            return IsValid = false;
                        }
                        if (string.IsNullOrEmpty(ftxtUPIID.Text))
                        {
                            FMessageBox.Show("UPI ID is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxtUPIID.Focus();
                            return IsValid = false;
                        }
                    }
                    else
                    {
                        // This field lives on the integration tab, so that tab is selected before
                        // the message so the almeno lands on a visible control.
                        if (string.IsNullOrEmpty(ftxtInMobileNo.Text))
                        {
                            tabIntegration.IsSelected = true;
                            FMessageBox.Show("Mobile No is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxtInMobileNo.Focus();
                            return IsValid = false;
                        }

                        if (foptCity.SelectedID <= 0)
                        {
                            tabIntegration.IsSelected = true;
                            FMessageBox.Show("City is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            foptCity.Focus1();
                            return IsValid = false;
                        }
                        if (string.IsNullOrEmpty(ftxtInEmail.Text))
                        {
                            tabIntegration.IsSelected = true;
                            FMessageBox.Show("Email is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxtInEmail.Focus();
                            return IsValid = false;
                        }
                    }

                    // The three shipping radio buttons must not all be off; when they are, focus
                    // goes to the group box because no single button is at fault.
                    if ((!rbShipAddrAccountsMaster.IsChecked.Value && !rbShipAddrSeparateMaster.IsChecked.Value && !rbShipAddrVoucherLevel.IsChecked.Value))
                    {
                        FMessageBox.Show("At least one Shipping address selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        gbShippingDetails.Focus();
                        return IsValid = false;
                    }
                    // Choosing the separate-master shipping option also requires a master to be
                    // picked in its selector.
                    if (rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID <= 0)
                    {
                        FMessageBox.Show("Shipping address is a separate master selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptShipAddrSeparateMaster.Focus1();
                        return IsValid = false;
                    }
                    // This gate reads bISDEnable on objBLGen rather than the chkISD box, and the
                    // signing checks below run only when that flag is false.
                    if (!objBLGen.bISDEnable)
                    {
                        // DSC and EVC share the PAN requirement: the box must first be non-empty
                        // and then pass objBE.IsValidPAN, so an empty box gets the mandatory
                        // message rather than "Invalid PAN.".
                        if (rbDSC.IsChecked.Value || rbEVC.IsChecked.Value)
                        {
                            if (string.IsNullOrEmpty(ftxtPAN.Text))
                            {
                                FMessageBox.Show("PAN is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                ftxtPAN.Focus();
                                return IsValid = false;
                            }
                            if (!objBE.IsValidPAN(ftxtPAN.Text))
                            {
                                FMessageBox.Show("Invalid PAN.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                ftxtPAN.Focus();
                                return IsValid = false;
                            }

                        }
                        if (rbESign.IsChecked.Value)
                        {
                            if (string.IsNullOrEmpty(ftxtAadharNumber.Text))
                            {
                                FMessageBox.Show("Aadhar Number is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                ftxtAadharNumber.Focus();
                                return IsValid = false;
                            }
                            // Only the length is checked: "123456789012" passes and an
                            // 11-character value fails, but the characters are not tested for
                            // being digits here.
                            if (ftxtAadharNumber.Text.Length != 12)
                            {
                                FMessageBox.Show("Invalid Aadhar Number.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                ftxtAadharNumber.Focus();
                                return IsValid = false;
                            }
                        }
                    }

                }

                // The e-invoice block runs whatever the ISD and multi-entity settings are; only
                // its credential and address checks are limited to the case where multi-entity is
                // unchecked.
                if (chkEInvoice.IsChecked.Value)
                {
                    // No single field is at fault here, so only the tab is selected and no control
                    // gets almeno.
                    if (!rbnEInvDisCompDetails.IsChecked.Value && !rbnEInvDisSeparateMaster.IsChecked.Value)
                    {
                        tabeInvoice.IsSelected = true;
                        FMessageBox.Show("e-Invoice Dispatch details is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return IsValid = false;
                    }
                    if (rbnEInvDisSeparateMaster.IsChecked.Value && foptEInvDisSeparateMaster.SelectedID <= 0)
                    {
                        tabeInvoice.IsSelected = true;
                        FMessageBox.Show("e-Invoice Dispatch details from separate master selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptEInvDisSeparateMaster.Focus1();
                        return IsValid = false;
                    }
                    if (!chkMultiEntity.IsChecked.Value)
                    {
                        // IsNullOrWhiteSpace means a username or password made only of spaces is
                        // rejected here.
                        if (string.IsNullOrWhiteSpace(ftxteInvUsername.Text))
                        {
                            tabeInvoice.IsSelected = true;
                            FMessageBox.Show("e-Invoice User Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxteInvUsername.Focus();
                            return IsValid = false;
                        }
                        if (string.IsNullOrWhiteSpace(ftxteInvPassword.Text))
                        {
                            tabeInvoice.IsSelected = true;
                            FMessageBox.Show("e-Invoice Password is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxteInvPassword.Focus();
                            return IsValid = false;
                        }
                        // Although this check is part of the e-invoice block, the Address1 field
                        // is on the integration tab, so that tab is selected instead of the
                        // e-invoice tab.
                        if (string.IsNullOrEmpty(ftxtInAddress.Text))
                        {
                            tabIntegration.IsSelected = true;
                            FMessageBox.Show("Address1 is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            ftxtInAddress.Focus();
                            return IsValid = false;
                        }
                    }
                }
                // Fails only when the capital-goods option is on and IsEmptyFGrid returns true for
                // both the Wefdt and fPerofTax columns; with && the second call is made only if
                // the first returns true.
                if (chkEligibilityCapGoods.IsChecked.Value && IsEmptyFGrid("Wefdt", fgEligibleCapitalGoodsTaxes) && IsEmptyFGrid("fPerofTax", fgEligibleCapitalGoodsTaxes))
                {
                    tabMiscellaneous.IsSelected = true;
                    FMessageBox.Show("Atlest one row is mandatory in ITC on Capital Goods  grid.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fgEligibleCapitalGoodsTaxes.Focus();
                    return IsValid = false;
                }
                // This check and the eTIN check below apply in every entity mode and report on the
                // miscellaneous tab.
                if (rbECommSeparateMaster.IsChecked.Value && foptECommSeparateMaster.SelectedID <= 0)
                {
                    tabMiscellaneous.IsSelected = true;
                    FMessageBox.Show("E-Commerce Operator as a separate master selection is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptECommSeparateMaster.Focus1();
                    return IsValid = false;
                }
                if (rbeTINExtraField.IsChecked.Value && string.IsNullOrEmpty(ftxteTINExtraField.Text))
                {
                    tabMiscellaneous.IsSelected = true;
                    FMessageBox.Show("eTIN as extra field is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    ftxteTINExtraField.Focus();
                    return IsValid = false;
                }

                // SMS mode requires a mobile number, and online mode requires both username and
                // password; each condition repeats the multi-entity test, so with multi-entity
                // checked none of these three checks apply.
                if (!chkMultiEntity.IsChecked.Value && rbeWayBillSendSMS.IsChecked.Value && (string.IsNullOrEmpty(ftxteWayBillMobileNo.Text)))
                {
                    tabeWayBill.IsSelected = true;
                    FMessageBox.Show("Mobile Number is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    ftxteWayBillMobileNo.Focus();
                    return IsValid = false;
                }
                if (!chkMultiEntity.IsChecked.Value && rbeWayBillOnline.IsChecked.Value && (string.IsNullOrEmpty(ftxteWayBillUsername.Text)))
                {
                    tabeWayBill.IsSelected = true;
                    FMessageBox.Show("UserName is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    ftxteWayBillUsername.Focus();
                    return IsValid = false;
                }
                if (!chkMultiEntity.IsChecked.Value && rbeWayBillOnline.IsChecked.Value && (string.IsNullOrEmpty(ftxteWayBillPassword.Text)))
                {
                    tabeWayBill.IsSelected = true;
                    FMessageBox.Show("Password is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    ftxteWayBillPassword.Focus();
                    return IsValid = false;
                }
            }
            catch (Exception err)
            {
                // Any unexpected error, such as a null IsChecked read through .Value, is shown and
                // logged in the same form as the save path and counts as invalid data.
                FMessageBox.Show(err.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] IsValidPreferencesData : " + err.Message);
                return false;
            }
            // Reached only when no check returned early, so the value returned here is true.
            return IsValid;
        }
    }
}
