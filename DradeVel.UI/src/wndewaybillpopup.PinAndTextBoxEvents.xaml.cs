/*
 * This partial popup window validates e-way bill input fields and looks up the place and state
 * code the goods are dispatched from. GetFromPlaceAndStateCode loads the document's e-way bill
 * rows and fills in values from the header. It then runs JSON generation and either shows the
 * transaction log through ShowErrorLog or asks objBLEWaybill for the from-place and state pair.
 * Focus and text-change handlers check the transporter id, vehicle number and PIN boxes as the
 * user types or leaves them, and clear and refocus a box whose value fails. IsValidTransType
 * checks that the ship-to and dispatch-from fields needed by iTransactionType are filled before an
 * e-way bill is generated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FPopupWindow
    {
        #region Event
        /// <summary>
        /// Builds the origin place and state pair from the current header, objEWBHeader. It runs
        /// the same data load and JSON conversion used for generation and returns the business
        /// layer's answer. bOnline is only passed through to that lookup.
        /// </summary>
        IdNamePair GetFromPlaceAndStateCode(Boolean bOnline = false)
        {
            // Starts as an empty IdNamePair rather than null, so callers get a non-null value on the
            // no-row, log and exception paths. The lookup call below may still return null.
            IdNamePair objFromStateAndPlaceCode = new IdNamePair();

            try
            {
                // The wait cursor lasts as long as the using block. It is restored when the block
                // ends, including when an exception jumps to the catch below.
                using (OverrideCursor objCur = new OverrideCursor(Cursors.Wait))
                {
                    //Get the EWayBillExcelJSON
                    DataTable dtEWayBill = objBLPref.GetEWayBillExcelJSONData(iCompId, true, objEWBHeader.InvoiceType, objEWBHeader.DocumentNo, objEWBHeader.BusinessType, objPref, 0, 0, "", "", ref sError, _EWayBillCred.iExpImpPointPIN, false, true, iShipAddIsASeperateMaster, 0, false);
                    // An empty table skips everything and returns the empty pair without any
                    // message.
                    if (dtEWayBill.Rows.Count > 0)
                    {
                        List<EWayBillExcelJSON> lEWayBillJson = objBLGen.ConvertToList<EWayBillExcelJSON>(dtEWayBill);
                        if (lEWayBillJson.Count > 0)
                        {
                            // Only the first row gets the preference PIN, the customer PIN and the
                            // state override. Any further rows keep the values they were loaded
                            // with.
                            lEWayBillJson[0].PrefPIN = objEWBHeader.PrefPIN;
                            lEWayBillJson[0].CustPIN = objEWBHeader.PIN;
                            // The state code and state name from the header replace the customer
                            // state only when both are non-blank. A non-numeric code such as "2A"
                            // makes Convert.ToInt32 throw, which the catch below reports.
                            if (!String.IsNullOrWhiteSpace(objEWBHeader.ExpImpStateCode) && !String.IsNullOrWhiteSpace(objEWBHeader.ExpImpState))
                            {
                                lEWayBillJson[0].CustStateCode = Convert.ToInt32(objEWBHeader.ExpImpStateCode);
                                lEWayBillJson[0].CustState = objEWBHeader.ExpImpState;
                            }

                            // The header GSTIN fills every row whose own PrefGSTIN is blank, not
                            // just the first row. Rows that already hold a GSTIN keep it.
                            if (!String.IsNullOrEmpty(objEWBHeader.PrefGSTIN))
                            {
                                foreach (EWayBillExcelJSON eJson in lEWayBillJson)
                                {
                                    // A null, empty or whitespace-only PrefGSTIN counts as blank.
                                    if (String.IsNullOrWhiteSpace(eJson.PrefGSTIN))
                                    {
                                        eJson.PrefGSTIN = objEWBHeader.PrefGSTIN;
                                    }
                                }
                            }

                            // sTransactionsLog and IsInvoiceTypeinReverse are filled by reference
                            // during generation. The flag is then handed on to the place and state
                            // lookup.
                            string sTransactionsLog = string.Empty;
                            Boolean IsInvoiceTypeinReverse = false;
                            //Execute the JSON Convertion and then only create the EWayBill
                            List<EWayBillExcelJSON> lEWayBillExcel = objBLEWaybill.GenerateJSONandExcelData(lEWayBillJson, chkProductName.IsChecked.Value, false, ref sError
                                                                        , ref sTransactionsLog, ref IsInvoiceTypeinReverse, bValidateHSN);

                            // A non-empty transaction log wins over the generated list. The lookup
                            // is skipped, and the method returns the empty pair after the log
                            // prompt.
                            if (!string.IsNullOrEmpty(sTransactionsLog))
                            {
                                //show the error log popup
                                string sLogFileName = "EWaybillJSON_" + DateTime.Now.ToString("ddMMyyyy") + ".log";
                                ShowErrorLog(sLogFileName, sTransactionsLog);
                            }
                            else if (lEWayBillExcel != null)
                            {
                                if (lEWayBillExcel.Count > 0)
                                {
                                    objFromStateAndPlaceCode = objBLEWaybill.GetEWayBillFromPlaceAndStateCode(lEWayBillExcel, IsInvoiceTypeinReverse, chkProductName.IsChecked.Value, bOnline, ref sError);
                                    // An error is shown only when the lookup returns null and also
                                    // sets sError. A null with no error text is returned to the
                                    // caller silently.
                                    if (objFromStateAndPlaceCode == null && !string.IsNullOrEmpty(sError))
                                    {
                                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and shown. The method then returns whatever
                // the variable held when the exception happened: the empty pair, or a result
                // already fetched.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] GetFromPlaceAndStateCode : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return objFromStateAndPlaceCode;
            }

            return objFromStateAndPlaceCode;
        }

        /// <summary>
        /// Asks the user whether to view the log. The log is passed to EWaybillLogOpen on both
        /// answers; only the third argument differs, true for Yes and false for No.
        /// </summary>
        private void ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            if (!string.IsNullOrEmpty(sTransactionsLog))
            {
                if (FMessageBox.Show("Some values are not valid to Generate JSON. Do you want to check the log?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    objBLEWaybill.EWaybillLogOpen(sTransactionsLog, sLogFileName, true);
                }
                else
                {
                    objBLEWaybill.EWaybillLogOpen(sTransactionsLog, sLogFileName, false);
                }
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// One handler serves several text boxes and picks its check by the sender's Name. Names
        /// other than the two below are ignored. Empty boxes are never checked, so a cleared field
        /// can be left.
        /// </summary>
        private void ftxtTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            String sName = ((FrameworkElement)sender).Name;

            if (sName.Equals("txtUpdateTransId"))
            {
                if (!String.IsNullOrEmpty(txtUpdateTransId.Text))
                {
                    // Only ids shorter than 15 characters fail the length check. A longer id goes
                    // on to IsValidGSTIN, which decides the rest.
                    if (txtUpdateTransId.Text.Length < 15)
                    {
                        FMessageBox.Show("Update Transporter Id length must be 15 characters.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateTransId.Text = String.Empty;
                        // The box is cleared before focus is returned, so the next
                        // LostKeyboardFocus on an emptied box passes without another message.
                        txtUpdateTransId.Focus();
                    }
                    else if (!objBE.IsValidGSTIN(txtUpdateTransId.Text))
                    {
                        FMessageBox.Show("Invalid Update Transporter Id.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateTransId.Text = String.Empty;
                        txtUpdateTransId.Focus();
                    }
                }
            }
            else if (sName.Equals("txtUpdateVehicleNo"))
            {
                if (!String.IsNullOrEmpty(txtUpdateVehicleNo.Text))
                {
                    // Vehicle numbers are limited from above only: 11 characters fail here, while
                    // 10 or fewer go on to IsValidVehicleNo.
                    if (txtUpdateVehicleNo.Text.Length > 10)
                    {
                        FMessageBox.Show("Update Vehicle No length must not exceeds 10 characters", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateVehicleNo.Text = "";
                        txtUpdateVehicleNo.Focus();
                    }
                    else if (!objBE.IsValidVehicleNo(txtUpdateVehicleNo.Text))
                    {
                        FMessageBox.Show("Invalid Update Vehicle No", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateVehicleNo.Text = "";
                        txtUpdateVehicleNo.Focus();
                    }
                }
            }
        }

        private void ftxtTextBox_KeyDown(object sender, KeyEventArgs e)
        {
        }
        #endregion
        #region Function
        /// <summary>
        /// Custom validation before Generating EWB and Save and Generate only.
        /// </summary>
        /// <returns></returns>
        private Boolean IsValidTransType()
        {
            try
            {
                // The type value picks which address blocks are required: 2 needs ship-to, 3 needs
                // dispatch-from, and 4 needs both. Any other value passes with no checks. Checks
                // stop at the first missing field, which gets focus.
                if (iTransactionType == 2 || iTransactionType == 4) // Ship to Required
                {
                    // A SelectedID of zero or below is treated as no state chosen.
                    if (fOptShipToState.SelectedID <= 0)
                    {
                        FMessageBox.Show("Ship To State is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fOptShipToState.Focus1();
                        return false;
                    }

                    // IsNullOrEmpty lets a whitespace-only city or PIN through this check.
                    if (string.IsNullOrEmpty(ftxtShipToCity.Text))
                    {
                        FMessageBox.Show("Ship To City is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtShipToCity.Focus();
                        return false;
                    }
                    if (string.IsNullOrEmpty(ftxtShipToPIN.Text))
                    {
                        FMessageBox.Show("Ship To PIN is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtShipToPIN.Focus();
                        return false;
                    }
                }
                if (iTransactionType == 3 || iTransactionType == 4) // Dispatch from Required
                {
                    if (fOptDispatchFromState.SelectedID <= 0)
                    {
                        FMessageBox.Show("Dispatch From State is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fOptDispatchFromState.Focus1();
                        return false;
                    }

                    if (string.IsNullOrEmpty(ftxtDispatchFromCity.Text))
                    {
                        FMessageBox.Show("Dispatch From City is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtDispatchFromCity.Focus();
                        return false;
                    }
                    if (string.IsNullOrEmpty(ftxtDispatchFromPIN.Text))
                    {
                        FMessageBox.Show("Dispatch From PIN is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        ftxtDispatchFromPIN.Focus();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Filtering is delegated to objBE's IsValidNumberTextBox, not to the method of the same
        /// name at the end of this class.
        /// </summary>
        private void ftxtShipToPIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }

        private void ftxtShipToPIN_LostFocus(object sender, RoutedEventArgs e)
        {
            // The PIN is checked in two stages: first its format with IsValidPIN, then whether it
            // belongs to the selected ship-to state. A blank PIN skips both.
            if (!string.IsNullOrWhiteSpace(ftxtShipToPIN.Text))
            {
                if (!objBE.IsValidPIN(ftxtShipToPIN.Text))
                {
                    ftxtShipToPIN.Clear();
                    ftxtShipToPIN.Focus();
                    FMessageBox.Show("Invalid Ship To PIN.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // The state is passed by its display text, and any result of zero or below
                    // counts as a mismatch. If no state is selected yet, the outcome depends on
                    // how GetPincode_fromState handles that text.
                    int PinCode = objBLGen.GetPincode_fromState(fOptShipToState.Text, ftxtShipToPIN.Text);

                    if (PinCode <= 0)
                    {
                        ftxtShipToPIN.Clear();
                        ftxtShipToPIN.Focus();
                        FMessageBox.Show("Ship To PinCode is not valid for the selected State.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void ftxtDispatchFromPIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }

        /// <summary>
        /// Same two-stage check as the ship-to PIN, using the dispatch-from state.
        /// </summary>
        private void ftxtDispatchFromPIN_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ftxtDispatchFromPIN.Text))
            {
                if (!objBE.IsValidPIN(ftxtDispatchFromPIN.Text))
                {
                    ftxtDispatchFromPIN.Clear();
                    ftxtDispatchFromPIN.Focus();
                    FMessageBox.Show("Invalid Dispatch From PIN.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    int PinCode = objBLGen.GetPincode_fromState(fOptDispatchFromState.Text, ftxtDispatchFromPIN.Text);

                    if (PinCode <= 0)
                    {
                        ftxtDispatchFromPIN.Clear();
                        ftxtDispatchFromPIN.Focus();
                        FMessageBox.Show("Dispatch From PinCode is not valid for the selected State.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only digits and control characters from the text, then puts the caret back where
        /// it was, or at the end if the text got shorter. For example, "12a4" with the caret at 4
        /// becomes "124" with the caret clamped to 3.
        /// </summary>
        public void IsValidNumberTextBox(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            int iCaret = txtBox.SelectionStart; int iSelectionLength = txtBox.SelectionLength;

            String sNum = String.Empty;
            char[] chars = txtBox.Text.ToCharArray();
            foreach (char c in chars)
            {
                if (Char.IsDigit(c) || Char.IsControl(c))
                    sNum += c.ToString();
            }

            txtBox.Text = sNum;

            // Setting Text resets the selection. SelectionStart is clamped so it never goes past
            // the end of the filtered text.
            txtBox.SelectionStart = iCaret > txtBox.Text.Length ? txtBox.Text.Length : iCaret;
        }
    }
}
