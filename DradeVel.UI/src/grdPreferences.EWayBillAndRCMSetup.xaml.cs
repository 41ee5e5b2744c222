/*
 * Handles the e-way bill and reverse-charge (RCM) self-invoice parts of the preferences grid. The
 * e-way bill button checks the delivery choices and saves them through SaveEWaBill. It then asks
 * objBLPref to create fields on masters and on every voucher that the business layer returns. The
 * RCM daily and monthly handlers follow one path. They load the saved preferences for the current
 * year and turn the chosen date or month into integers through objBLDateTime. They test it against
 * today, a fixed GST window and the financial-year window, then call GetSelfInvoiceDeletionData
 * and ClsDradeVel.CreateSelfInvoices and act on the returned status code. The Checked and
 * Unchecked handlers, with two visibility helpers, show or hide each mode's date input and posting
 * button, and the handlers share the class fields iCompId, sError, objBLPref, objBLGen and
 * objBLDateTime.
 */
namespace DradeVel.UI
{
    using FControls;
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : Grid
    {
        /// <summary>
        /// Runs when the e-commerce operator master picker loses focus, and rejects a choice that
        /// clashes with another master chosen elsewhere in the preferences. Each check applies only
        /// when both sides are switched on by their radio button or checkbox and both pickers hold
        /// an ID above 0; this file uses 0 for "no selection". On a clash the picker is reset to 0
        /// and focus goes back to it, so the same master cannot be left in two roles.
        /// </summary>
        private void foptECommSeparateMaster_LostFocus(object sender, RoutedEventArgs e)
        {
            if (rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID > 0
                && (rbECommSeparateMaster.IsChecked.Value && foptECommSeparateMaster.SelectedID > 0))
            {
                // Example: a shipping address master ID of 12 and an e-commerce master ID of 12
                // show the error and clear the e-commerce picker, while 12 against 13 passes
                // silently.
                if (foptShipAddrSeparateMaster.SelectedID == foptECommSeparateMaster.SelectedID)
                {
                    FControls.FMessageBox.Show("E-Commerce Operator as a separate master and Shipping address is a separate master in main tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptECommSeparateMaster.SelectedID = 0;
                    foptECommSeparateMaster.Focus1();
                }
            }

            // This second check compares against the export/import point master on the e-way bill
            // tab. It runs after the first check even when that check has already cleared the
            // picker, because the first block does not return.
            if (rbECommSeparateMaster.IsChecked.Value && foptECommSeparateMaster.SelectedID > 0
                && (chkExpImpPointPIN.IsChecked.Value && foptExpImpPointPIN.SelectedID > 0))
            {
                if (foptExpImpPointPIN.SelectedID == foptECommSeparateMaster.SelectedID)
                {
                    FControls.FMessageBox.Show("E-Commerce Operator as a separate master and Exp/Imp point as Master in ewaybill tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptECommSeparateMaster.SelectedID = 0;
                    foptECommSeparateMaster.Focus1();
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the company GSTIN, old TIN, state, state code, turnover, PAN, taxpayer type, bank
        /// and UPI inputs. foptState gets 0, the no-selection value, and the text boxes get empty
        /// strings. The taxpayer-type combo is cleared through its Text, not its selected index.
        /// </summary>
        private void ResetControls()
        {
            ftxtCompGSTIN.Text = string.Empty;
            ftxtCompOldTIN.Text = string.Empty;
            foptState.SelectedID = 0;
            ftxtCompStateCode.Text = string.Empty;
            ftxtCompLastFYTurnover.Text = string.Empty;
            ftxtCompAprJunTurnover.Text = string.Empty;
            ftxtCompPAN.Text = string.Empty;
            fcboTaxPayersType.Text = string.Empty;
            ftxtCompBankName.Text = string.Empty;
            ftxtCompBankBranch.Text = string.Empty;
            ftxtCompBankAcctNo.Text = string.Empty;
            ftxtBranchIFSC.Text = string.Empty;
            ftxtUPIID.Text = string.Empty;
        }

        /// <summary>
        /// Opens the e-way bill mapping popup, then checks and saves the e-way bill settings. It
        /// then creates e-way bill fields on masters, for multi-entity setups, and on every voucher
        /// returned by the business layer. A failed check or a failed field creation stops the run
        /// with a message. A failed settings save or vehicle-number save is only reported, and the
        /// run goes on.
        /// </summary>
        private void btneWayBillCreateAutoMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks until the popup closes, so all the saving below runs only
                // after the user has finished with it.
                wndEWayBillPopup frmLDMapping = new wndEWayBillPopup(null, null, null, null, false, true, true, false, null);
                frmLDMapping.ShowDialog();

                // The e-way bill tab is selected first, so the controls that the checks below may
                // focus are on screen.
                tabeWayBill.IsSelected = true;

                // The wait cursor from OverrideCursor covers the whole check, save and
                // field-creation run, including the early returns inside the using block.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // At least one delivery mode is required: show content, send SMS or online.
                    // With all three off, the run stops before anything is saved or created.
                    if ((!chkeWayBillShowContent.IsChecked.Value) && (!rbeWayBillSendSMS.IsChecked.Value) && (!rbeWayBillOnline.IsChecked.Value))
                    {
                        FControls.FMessageBox.Show("Show Content or Send SMS for E-Way Bill or Online selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        chkeWayBillShowContent.Focus();
                        return;
                    }

                    // A mobile number is required only for SMS mode in single-entity setups. With
                    // multi-entity on, SaveEWaBill does not store the number, so it is not
                    // checked. Trim makes an entry of only spaces count as empty.
                    if ((!chkMultiEntity.IsChecked.Value) && ((rbeWayBillSendSMS.IsChecked.Value) && (String.IsNullOrEmpty(ftxteWayBillMobileNo.Text.Trim()))))
                    {
                        FControls.FMessageBox.Show("Mobile Number is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxteWayBillMobileNo.Focus();
                        return;
                    }

                    // SaveEWaBill shows its own error and returns -1 when it fails. Here any
                    // result of 0 or less is only written to the log, and field creation still
                    // goes ahead.
                    int iCheckSave = SaveEWaBill(iPublicCDID, ftxteWayBillUsername.Text, ftxteWayBillPassword.Text, null);
                    if (iCheckSave <= 0)
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveEWaBill : " + sError);
                    }

                    // In multi-entity setups the extra master fields for the selected entity are
                    // created before any voucher work. A false result shows the sError filled by
                    // the business layer and stops the run.
                    if (chkMultiEntity.IsChecked.Value)
                    {
                        bool bRslt = objBLPref.EWayBillMasterExtraFieldsCreation(iCompId, foptMultiEntity.SelectedID, ref sError);
                        if (!bRslt)
                        {
                            FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    // A null list means the lookup failed; the else branch shows sError and stops.
                    // An empty list skips the loop and still reaches the success message.
                    List<int> lstVouchers = objBLPref.GetEWayBillVouchers(ref sError);
                    if (lstVouchers != null)
                    {
                        if (lstVouchers.Count() > 0)
                        {
                            // Vouchers are handled in list order. A field-creation failure stops
                            // at that voucher, and nothing here undoes the vouchers already done.
                            // A vehicle-number save failure is shown, but the loop moves on to the
                            // next voucher.
                            for (int iRowCount = 0; iRowCount < lstVouchers.Count; iRowCount++)
                            {
                                bool bRslt = objBLPref.EWayBillVoucherFieldsCreation(iCompId, lstVouchers[iRowCount], string.Empty, ref sError);
                                if (!bRslt)
                                {
                                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                                bool bRSaveV = objBLPref.SaveVehicleNoInSectionDtls(iCompId, 0, lstVouchers[iRowCount], ref sError);
                                if (!bRSaveV)
                                {
                                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                    }
                    else
                    {
                        FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    FControls.FMessageBox.Show("Voucher Fields created successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here, including one from the popup or the business layer. It
                // is shown and then logged with the handler name.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btneWayBillCreateAutoMap_Click : " + ex.Message);
            }
        }

        // E-Way Bill & RCM Part-Start
        private int SaveEWaBill(int iCDID, string sEWBUsername, string sEWBPassword, List<GSTEWayBill> lstEWBOnline)
        {
            // Builds a GSTEWayBill from the e-way bill controls and passes it to
            // objBLPref.SaveEWayBill with the company, the given preferences record ID and the
            // optional online list; the auto-map button passes null for that list. It returns the
            // business layer's value when that value is zero or more. It returns -1 after showing
            // and logging an error when the value is negative or an exception is thrown.
            try
            {
                GSTEWayBill objEWayBill = new GSTEWayBill();
                objEWayBill.bShowcontent = chkeWayBillShowContent.IsChecked.Value;
                objEWayBill.bVoucherTrigger = chkeWayBillVouchers.IsChecked.Value;
                // The send type is 1 for SMS, 2 for online and 0 for neither. SMS is tested first,
                // so it wins if both radio buttons read as checked.
                if (rbeWayBillSendSMS.IsChecked.Value)
                {
                    objEWayBill.iSendMsgType = 1;
                }
                else if (rbeWayBillOnline.IsChecked.Value)
                {
                    objEWayBill.iSendMsgType = 2;
                }
                else
                {
                    objEWayBill.iSendMsgType = 0;
                }

                // Mobile number, user name and password are set only in single-entity setups. With
                // multi-entity on, they are left unset on the new object.
                if (!chkMultiEntity.IsChecked.Value)
                {
                    objEWayBill.sMobileNo = ftxteWayBillMobileNo.Text;
                    objEWayBill.UserName = sEWBUsername;
                    objEWayBill.Password = sEWBPassword;
                }

                // The export/import point master ID is stored only when its checkbox is on.
                // Otherwise the field keeps the new object's value.
                if (chkExpImpPointPIN.IsChecked.Value)
                {
                    objEWayBill.iExpImpPointPIN = foptExpImpPointPIN.SelectedID;
                }

                int iSaved = objBLPref.SaveEWayBill(iCompId, objEWayBill, iCDID, lstEWBOnline, ref sError);
                // Only negative values count as failure. Zero is passed back unchanged, and the
                // auto-map button logs it.
                if (iSaved < 0)
                {
                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveEWaBill : " + sError);
                    return -1;
                }
                return iSaved;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] SaveEWaBill : " + sError);
                return -1;
            }
        }

        /// <summary>
        /// Shows and enables, or hides and disables, the monthly month label, month combo and
        /// posting button together. Visibility.Hidden keeps their layout space, so the nearby
        /// controls do not move when they disappear.
        /// </summary>
        private void RCMMonthlyVisiblility(bool bVisible)
        {
            if (!bVisible)
            {
                lblRCMMonthlyAppDate.IsEnabled = false;
                cmbRCMMonthlyAppDate.IsEnabled = false;
                btnRCMMonthly.IsEnabled = false;

                lblRCMMonthlyAppDate.Visibility = Visibility.Hidden;
                cmbRCMMonthlyAppDate.Visibility = Visibility.Hidden;
                btnRCMMonthly.Visibility = Visibility.Hidden;
            }
            else
            {
                lblRCMMonthlyAppDate.IsEnabled = true;
                cmbRCMMonthlyAppDate.IsEnabled = true;
                btnRCMMonthly.IsEnabled = true;

                lblRCMMonthlyAppDate.Visibility = Visibility.Visible;
                cmbRCMMonthlyAppDate.Visibility = Visibility.Visible;
                btnRCMMonthly.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Daily counterpart of RCMMonthlyVisiblility. It changes only Visibility, not IsEnabled,
        /// so chkRCMDaily_Unchecked disables btnRCMDaily itself before hiding it.
        /// </summary>
        private void RCMDailyVisiblility(bool bVisible)
        {
            if (!bVisible)
            {
                lblRCMDailyAppDate.Visibility = Visibility.Hidden;
                fdtpRCMDailyAppDate.Visibility = Visibility.Hidden;
                btnRCMDaily.Visibility = Visibility.Hidden;
            }
            else
            {
                lblRCMDailyAppDate.Visibility = Visibility.Visible;
                fdtpRCMDailyAppDate.Visibility = Visibility.Visible;
                btnRCMDaily.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// While bRCMDailyCalculateEnable is set, checking the daily box is refused: an information
        /// message is shown and the box is unchecked again. Setting IsChecked to false inside this
        /// handler raises the box's Unchecked event. When the flag is off, the check stays and
        /// nothing else happens here.
        /// </summary>
        private void chkRCMDaily_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (bRCMDailyCalculateEnable)
                {
                    if (chkRCMDaily.IsChecked.Value)
                    {
                        FControls.FMessageBox.Show("Though RCM Self-Invoice is applicable from 1st Feb, 2019, as per CGST (AMENDMENT) ACT, 2018 released on 29th August, 2018, CBIC is yet to specify a class of registered persons who shall, in respect of supply of specified categories of goods or services or both received from an unregistered supplier. Once notified, RCM Self-Invoice posting will be activated.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        chkRCMDaily.IsChecked = false;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] chkRCMDaily_Checked : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Disables the daily posting button, then hides the daily label, date picker and button.
        /// </summary>
        private void chkRCMDaily_Unchecked(object sender, RoutedEventArgs e)
        {
            btnRCMDaily.IsEnabled = false;
            RCMDailyVisiblility(false);
        }

        /// <summary>
        /// Checks the daily applicable-from date and, after a Yes answer, posts daily self invoices
        /// for the mapped RCM vouchers. Nothing runs unless the daily box is checked.
        /// blCreateFinalizeInvoice is false here and true in the monthly handler. The same flag
        /// goes to GetSelfInvoiceDeletionData, CreateSelfInvoices and GetUpdateSelfInvoicePosted in
        /// each mode.
        /// </summary>
        private void btnRCMDaily_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkRCMDaily.IsChecked.Value)
                {
                    bool blCreateFinalizeInvoice = false;
                    GSTPreferences objGSTPreferences = new GSTPreferences();
                    int iYearID = GetiYearID.iYearID;
                    // Preferences are read for the current year from GetiYearID. A null result
                    // returns without a message, and an iCDId of 0 or less means the preferences
                    // have not been saved yet.
                    objGSTPreferences = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                    if (objGSTPreferences != null)
                    {
                        if (objGSTPreferences.iCDId <= 0)
                        {
                            FControls.FMessageBox.Show("First save GST preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }

                    // The first four characters of sAccountingYear are taken as the starting year.
                    // A null string, or one shorter than four characters, makes this line throw,
                    // and the catch block below reports it. A prefix that is not a number fails
                    // TryParse, and the handler ends without a message.
                    string sPreFY = objGSTPreferences.sAccountingYear;
                    sPreFY = sPreFY.Substring(0, 4);
                    if (string.IsNullOrEmpty(sPreFY) == false)
                    {
                        int iPreFY = 0;
                        if (int.TryParse(sPreFY, out iPreFY))
                        {
                            // Each fixed day string goes through StringToDate and DateToInt, so
                            // every bound is a plain integer. The checks below compare these with
                            // < and >, treating a larger integer as a later day.
                            string sGSTStartDate = "01-07-2017";
                            Date oT1 = objBLDateTime.StringToDate(sGSTStartDate);
                            int iGSTStartDate = objBLDateTime.DateToInt(oT1);

                            // For a year prefix Y, the financial-year window runs from the string
                            // '01-04-Y' to '31-03-(Y+1)'.
                            string sFYApr = "01-04-" + iPreFY.ToString();
                            Date oT2 = objBLDateTime.StringToDate(sFYApr);
                            int iFYAprStartDate = objBLDateTime.DateToInt(oT2);

                            string sFYMar = "31-03-" + (iPreFY + 1).ToString();
                            Date oT3 = objBLDateTime.StringToDate(sFYMar);
                            int iFYMarEndDate = objBLDateTime.DateToInt(oT3);

                            string sGSTEndDate = "13-10-2017";
                            Date oT4 = objBLDateTime.StringToDate(sGSTEndDate);
                            int iGSTEndDate = objBLDateTime.DateToInt(oT4);

                            string sDailyFromRule31 = "01-02-2019";
                            Date oDr31 = objBLDateTime.StringToDate(sDailyFromRule31);
                            int iDailyFromRule = objBLDateTime.DateToInt(oDr31);

                            // The picker's Date is read as an int and compared directly with the
                            // converted bounds.
                            int iReversalDate = fdtpRCMDailyAppDate.Date;
                            // Today is written day first, to match the day-month-year order of the
                            // constants before conversion.
                            string sCurrentDate = DateTime.Now.ToString("dd/MM/yyyy");
                            Date oCDate = objBLDateTime.StringToDate(sCurrentDate);
                            int iCurrentDate = objBLDateTime.DateToInt(oCDate);

                            // A future applicable date is rejected before any range check.
                            if (iReversalDate > iCurrentDate)
                            {
                                FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(3) - Monthly Applicable from date must be less than or equal to current date.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // A date before the GST start constant is rejected at once, so the
                            // else branch only sees dates on or after it.
                            if (iReversalDate < iGSTStartDate)
                            {
                                FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(4) - Daily Applicable from date must be greater than or equal to 1st July 2017.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            else
                            {
                                int iOpenendedCompany = 0;
                                string sCompCode = FConvert.CompanyCodeFromId(iCompId);
                                // Accepts the date when it lies inside the GST window (start to
                                // end constant), inside the financial-year window, or when the
                                // company is open-ended. Read the negated part as: not (outside
                                // the GST window and outside the financial-year window). Because
                                // || short-circuits, IsOpenEndedCompany is called only when the
                                // date fails both windows. Example with prefix Y: a date after the
                                // GST end constant but between '01-04-Y' and '31-03-(Y+1)' passes.
                                // A date between the two windows passes only for an open-ended
                                // company.
                                if (!((iReversalDate < iGSTStartDate || iReversalDate > iGSTEndDate) && (iReversalDate < iFYAprStartDate || iReversalDate > iFYMarEndDate))
                                    || (objBLGen.IsOpenEndedCompany(sCompCode, ref iOpenendedCompany)))
                                {
                                    // sError is cleared first, so a message from an earlier call
                                    // is not left in it for this lookup.
                                    sError = string.Empty;
                                    List<IdNameTag> lstRCMVouchers = objBLPref.GetRCMVouchersSections(iCompId, ref sError);
                                    // Count is read directly, so a null list throws into the catch
                                    // block. An empty list means no RCM vouchers are mapped and
                                    // goes to the else branch.
                                    if (lstRCMVouchers.Count > 0)
                                    {
                                        MessageBoxResult res = FControls.FMessageBox.Show("This will calculate & post self invoices based on INR 5000 limit per day and also will remove taxes from vouchers (Pur-UR & Pmt-UR) which is <= 5000 per day w.e.f from 1st February 2019.", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                        if (res == MessageBoxResult.Yes)
                                        {
                                            using (new OverrideCursor(Cursors.Wait))
                                            {
                                                // Called before posting with the same preferences
                                                // and mode flag, so its work for this mode is done
                                                // before new self invoices are created.
                                                int iRowAffected = GetSelfInvoiceDeletionData(objGSTPreferences, blCreateFinalizeInvoice);

                                                ClsDradeVel oClsDradeVel = new ClsDradeVel();
                                                // The status codes handled below come from the
                                                // messages shown: 1 posted, 0 failed, 2 nothing to
                                                // post, 3 the log must be cleared first. Any other
                                                // value leaves the form as it is, with no message.
                                                int iPosted = oClsDradeVel.CreateSelfInvoices(iCompId, lstRCMVouchers, blCreateFinalizeInvoice, iReversalDate);
                                                if (iPosted == 1)
                                                {
                                                    // On success the posted state is recorded with the
                                                    // applicable date. The checkbox and button are then
                                                    // disabled, so the posting cannot be started again
                                                    // from this form.
                                                    int iUpdated = objBLGen.GetUpdateSelfInvoicePosted(sCompCode, blCreateFinalizeInvoice, iReversalDate, 0);
                                                    // A nested OverrideCursor with the arrow cursor
                                                    // covers only the message box.
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FControls.FMessageBox.Show("Self Invoices data successfully posted.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                    chkRCMDaily.IsEnabled = false;
                                                    btnRCMDaily.IsEnabled = false;
                                                }
                                                else if (iPosted == 0)
                                                {
                                                    // On failure the controls stay enabled, so the
                                                    // button can be pressed again.
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FControls.FMessageBox.Show("Self Invoices data posted failed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                }
                                                else if (iPosted == 2)
                                                {
                                                    // Code 2 records the posted state like code 1, but
                                                    // only logs the outcome instead of showing a
                                                    // message. It then disables the same controls.
                                                    int iUpdated = objBLGen.GetUpdateSelfInvoicePosted(sCompCode, blCreateFinalizeInvoice, iReversalDate, 0);
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnRCMMonthly_Click : No data available and Self invoice updated.");
                                                    }
                                                    chkRCMDaily.IsEnabled = false;
                                                    btnRCMDaily.IsEnabled = false;
                                                }
                                                else if (iPosted == 3)
                                                {
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FControls.FMessageBox.Show("Clear the log to generate Self Invoices.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                    // Code 3 unchecks the daily box, which raises its
                                                    // Unchecked event.
                                                    chkRCMDaily.IsChecked = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FControls.FMessageBox.Show("RCM vouchers are not mapped,first map the RCM vouchers.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        chkRCMMonthly.IsChecked = false;
                                    }
                                }
                                else
                                {
                                    if (iReversalDate >= iGSTStartDate && iReversalDate <= iGSTEndDate)
                                    {
                                        FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(4) - Daily Applicable from date must be between 1st July 2017 and 13th October 2017.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    else
                                    {
                                        // The message quotes the financial-year bounds built from
                                        // iPreFY: prefix Y gives 1st April Y and 31st March Y+1.
                                        FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(4) - Daily Applicable from date must be between financial year 1st April " + iPreFY.ToString() + " and 31st March " + (iPreFY + 1).ToString() + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, lookups and posting all end here. They are logged with
                // the handler name and then shown.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnRCMDaily_Click : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region RCM Monthly Setup
        /// <summary>
        /// While bRCMMonthlyCalculateEnable is set, checking the monthly box makes sure a
        /// self-invoice voucher exists for the current year before the month combo and posting
        /// button are shown. An existing voucher ID above 0 simply shows them. Otherwise
        /// CreateRCMSelfInvoices is called, and only a result of exactly 1 counts as created. When
        /// the flag is off, checking the box changes nothing here.
        /// </summary>
        private void chkRCMMonthly_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (bRCMMonthlyCalculateEnable)
                {
                    if (chkRCMMonthly.IsChecked.Value)
                    {
                        int iYearID = GetiYearID.iYearID;
                        int iVoucherId = objBLGen.CheckSelfInvoiceVoucherExists(iCompId, iYearID);
                        if (iVoucherId > 0)
                        {
                            RCMMonthlyVisiblility(true);
                        }
                        else
                        {
                            // Any result other than 1, whether 0 or a count above 1, is treated as
                            // failure and hides the monthly controls.
                            int iRowCount = objBLPref.CreateRCMSelfInvoices(iYearID, iCompId);
                            if (iRowCount == 1)
                            {
                                RCMMonthlyVisiblility(true);
                                FControls.FMessageBox.Show("RCM Self Invoice is created successfully", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }
                            else
                            {
                                RCMMonthlyVisiblility(false);
                                FControls.FMessageBox.Show("RCM Self Invoice creation was failed", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] chkRCMMonthly_Checked : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Disables and hides the monthly month combo, label and posting button.
        /// RCMMonthlyVisiblility(false) also disables all three.
        /// </summary>
        private void chkRCMMonthly_Unchecked(object sender, RoutedEventArgs e)
        {
            btnRCMMonthly.IsEnabled = false;
            cmbRCMMonthlyAppDate.IsEnabled = false;
            RCMMonthlyVisiblility(false);
        }

        /// <summary>
        /// Monthly counterpart of btnRCMDaily_Click, with the same preference checks, date windows
        /// and status handling. Here the applicable date is the first day of the month chosen in
        /// cmbRCMMonthlyAppDate, blCreateFinalizeInvoice is true, and the confirmation offers only
        /// OK.
        /// </summary>
        private void btnRCMMonthly_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkRCMMonthly.IsChecked.Value)
                {
                    bool blCreateFinalizeInvoice = true;
                    GSTPreferences objGSTPreferences = new GSTPreferences();
                    int iYearID = GetiYearID.iYearID;
                    objGSTPreferences = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                    if (objGSTPreferences != null)
                    {
                        if (objGSTPreferences.iCDId <= 0)
                        {
                            FControls.FMessageBox.Show("First save GST preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }

                    // SelectedIndex -1 means no month has been chosen. It is checked after the
                    // preferences, so an unsaved setup is reported first.
                    if (cmbRCMMonthlyAppDate.SelectedIndex == -1)
                    {
                        FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(3) - Monthly Applicable from month selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        cmbRCMMonthlyAppDate.Focus();
                        return;
                    }

                    string sPreFY = objGSTPreferences.sAccountingYear;
                    sPreFY = sPreFY.Substring(0, 4);
                    if (string.IsNullOrEmpty(sPreFY) == false)
                    {
                        int iPreFY = 0;
                        if (int.TryParse(sPreFY, out iPreFY))
                        {
                            string sGSTStartDate = "01-07-2017";
                            Date oT1 = objBLDateTime.StringToDate(sGSTStartDate);
                            int iGSTStartDate = objBLDateTime.DateToInt(oT1);

                            string sFYApr = "01-04-" + iPreFY.ToString();
                            Date oT2 = objBLDateTime.StringToDate(sFYApr);
                            int iFYAprStartDate = objBLDateTime.DateToInt(oT2);

                            string sFYMar = "31-03-" + (iPreFY + 1).ToString();
                            Date oT3 = objBLDateTime.StringToDate(sFYMar);
                            int iFYMarEndDate = objBLDateTime.DateToInt(oT3);

                            string sGSTEndDate = "13-10-2017";
                            Date oT4 = objBLDateTime.StringToDate(sGSTEndDate);
                            int iGSTEndDate = objBLDateTime.DateToInt(oT4);

                            string sDailyFromRule31 = "01-02-2019";
                            Date oDr31 = objBLDateTime.StringToDate(sDailyFromRule31);
                            int iDailyFromRule = objBLDateTime.DateToInt(oDr31);

                            // The combo text is read as a month name followed by a four-digit
                            // year. Spaces are removed, the last four characters become the year,
                            // and the rest is parsed as a full month name in the current culture.
                            // Example: 'June' with year Y becomes 'JuneY', iMonth is 6 and the
                            // start string is '01-6-Y'. Math.Max keeps the index at 0 for texts
                            // shorter than four characters. Text that does not fit this pattern
                            // throws into the catch block.
                            string sRMonth = cmbRCMMonthlyAppDate.Text.Replace(" ", "");
                            int iYear = Convert.ToInt32(sRMonth.Substring(Math.Max(0, sRMonth.Length - 4)));
                            int iMonth = DateTime.ParseExact(sRMonth.Remove(Math.Max(0, sRMonth.Length - 4)), "MMMM", CultureInfo.CurrentCulture).Month;
                            string sStartDate = "01" + "-" + iMonth.ToString() + "-" + iYear.ToString();
                            Date oStartDate = objBLDateTime.StringToDate(sStartDate);
                            int iStartDate = objBLDateTime.DateToInt(oStartDate);
                            // DaysInMonth gives the month's last day, for example 30 for June or
                            // 29 for February in a leap year. That day builds the month's end
                            // string.
                            int iDays = DateTime.DaysInMonth(iYear, iMonth);
                            string sEndDate = iDays.ToString() + "-" + iMonth.ToString() + "-" + iYear.ToString();
                            Date oEndDate = objBLDateTime.StringToDate(sEndDate);
                            int iEndDate = objBLDateTime.DateToInt(oEndDate);

                            string sCurrentDate = DateTime.Now.ToString("dd/MM/yyyy");
                            Date oCDate = objBLDateTime.StringToDate(sCurrentDate);
                            int iCurrentDate = objBLDateTime.DateToInt(oCDate);

                            // The checks use the month's first day: a month starting after today
                            // is rejected, and so is one starting before the GST start constant.
                            if (iStartDate > iCurrentDate)
                            {
                                FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(3) - Monthly Applicable from date must be less than or equal to current date.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            if (iStartDate < iGSTStartDate)
                            {
                                FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(3) - Monthly Applicable from date must be greater than or equal to 1st July 2017.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;

                            }
                            else
                            {
                                int iOpenendedCompany = 0;
                                string sCompCode = FConvert.CompanyCodeFromId(iCompId);
                                // Same window test as the daily handler, applied to the first day
                                // of the chosen month.
                                if (!((iStartDate < iGSTStartDate || iStartDate > iGSTEndDate) && (iStartDate < iFYAprStartDate || iStartDate > iFYMarEndDate))
                                    || (objBLGen.IsOpenEndedCompany(sCompCode, ref iOpenendedCompany)))
                                {
                                    sError = string.Empty;
                                    List<IdNameTag> lstRCMVouchers = objBLPref.GetRCMVouchersSections(iCompId, ref sError);
                                    if (lstRCMVouchers.Count > 0)
                                    {
                                        // The dialog offers only OK, so posting goes ahead
                                        // whenever it returns OK.
                                        MessageBoxResult res = FControls.FMessageBox.Show("This will generate and post one Self-Invoice per month for the purchase of RCM Goods & services from Un-registered Dealer.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        if (res == MessageBoxResult.OK)
                                        {
                                            using (new OverrideCursor(Cursors.Wait))
                                            {
                                                int iRowAffected = GetSelfInvoiceDeletionData(objGSTPreferences, blCreateFinalizeInvoice);

                                                ClsDradeVel oClsDradeVel = new ClsDradeVel();
                                                // Same status codes as the daily handler. After code
                                                // 1 or code 2 the month combo is disabled as well.
                                                int iPosted = oClsDradeVel.CreateSelfInvoices(iCompId, lstRCMVouchers, blCreateFinalizeInvoice, iStartDate);
                                                if (iPosted == 1)
                                                {
                                                    int iUpdated = objBLGen.GetUpdateSelfInvoicePosted(sCompCode, blCreateFinalizeInvoice, iStartDate, 0);
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FControls.FMessageBox.Show("Self Invoices data successfully posted.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                    chkRCMMonthly.IsEnabled = false;
                                                    cmbRCMMonthlyAppDate.IsEnabled = false;
                                                    btnRCMMonthly.IsEnabled = false;
                                                }
                                                else if (iPosted == 0)
                                                {
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FControls.FMessageBox.Show("Self Invoices data posted failed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                }
                                                else if (iPosted == 2)
                                                {
                                                    int iUpdated = objBLGen.GetUpdateSelfInvoicePosted(sCompCode, blCreateFinalizeInvoice, iStartDate, 0);
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnRCMMonthly_Click : No data available and Self invoice updated.");
                                                    }
                                                    chkRCMMonthly.IsEnabled = false;
                                                    cmbRCMMonthlyAppDate.IsEnabled = false;
                                                    btnRCMMonthly.IsEnabled = false;
                                                }
                                                else if (iPosted == 3)
                                                {
                                                    using (new OverrideCursor(Cursors.Arrow))
                                                    {
                                                        FControls.FMessageBox.Show("Clear the log to generate Self Invoices.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                    }
                                                    // Code 3 unchecks the monthly box, which raises its
                                                    // Unchecked event.
                                                    chkRCMMonthly.IsChecked = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no mapped RCM vouchers, the monthly box is
                                        // unchecked after the message, which raises its Unchecked
                                        // event.
                                        FControls.FMessageBox.Show("RCM vouchers are not mapped,first map the RCM vouchers.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        chkRCMMonthly.IsChecked = false;
                                    }
                                }
                                else
                                {
                                    if (iStartDate >= iGSTStartDate && iStartDate <= iGSTEndDate)
                                    {
                                        FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(3) - Monthly Applicable from date must be between 1st July 2017 and 13th October 2017.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                    else
                                    {
                                        FControls.FMessageBox.Show("Enable Self-Invoice posting for Section 9(3) - Monthly Applicable from date must be between financial year 1st April " + iPreFY.ToString() + " and 31st March " + (iPreFY + 1).ToString() + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnRCMMonthly_Click : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
        // E-Way Bill & RCM Part-End
    }
}
