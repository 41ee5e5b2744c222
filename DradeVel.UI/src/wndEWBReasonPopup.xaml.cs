/*
 * Shows a dialog that collects the inputs for one e-way bill action and writes them into the first
 * element of the list it was given. The constructor's mode number picks the panel: 1 and 7 update
 * the vehicle, 2 cancels, 4 updates the transporter id and 5 extends validity. Each panel is
 * pre-filled from that element. btnOk_Click checks the same mode's inputs, stores them into
 * lstUpdateGridData[0] and closes. Cancel or Escape instead leave an empty list in the public
 * field as the result. Key and focus-loss handlers on the two text boxes limit length and check
 * transporter id and vehicle number format.
 */
namespace DradeVel.UI
{
    using FControls;
    using DradeVel.BL;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class wndEWBReasonPopup : FPopupWindow
    {
        /// <summary>
        /// Mode from the constructor's iBtnType; both the constructor and btnOk_Click branch on it,
        /// and any value other than 1, 2, 4, 5 or 7 gets no panel setup and OK closes without
        /// writing anything.
        /// </summary>
        int iAPIType = -1;
        BussinessEntities objBE = new BussinessEntities();
        /// <summary>
        /// Result for the caller: holds the caller's list, whose first element OK edits in place.
        /// Cancel and Escape replace it with a new empty list, leaving the caller's list and its
        /// elements as they were.
        /// </summary>
        public List<DradeVel.DataStructs.EWayBillExcelJSON> lstUpdateGridData = new List<DradeVel.DataStructs.EWayBillExcelJSON>();
        /// <summary>
        /// Modes 1, 2, 4, 5 and 7 read lstGridData[0], so for those modes the list must hold at
        /// least one element or the indexer throws.
        /// </summary>
        public wndEWBReasonPopup(int iBtnType, List<DradeVel.DataStructs.EWayBillExcelJSON> lstGridData)
        {
            InitializeComponent();
            this.PreviewKeyDown += new KeyEventHandler(HandleEsc);
            iAPIType = iBtnType;
            lstUpdateGridData = lstGridData;
            // The existing-value label starts hidden and is shown only in modes 1 and 4 when the
            // record already has a vehicle number or transporter id.
            lblExistingFldName.Visibility = Visibility.Hidden;
            double VerticalOffset = 50;
            // The default width of 660 stays for modes 1, 5 and 7; modes 2 and 4 narrow the window
            // to 350.
            wndOnlineEWBReason.Width = 660;
            if (iAPIType == 1)
            {
                spUpdateVehicle.Visibility = Visibility.Visible;
                spCancel.Visibility = Visibility.Collapsed;
                spUpdateTransId.Visibility = Visibility.Collapsed;
                spExtendValidity.Visibility = Visibility.Collapsed;
                // The stored reason code is used directly as the combo index, and btnOk_Click
                // stores the index back unchanged.
                cmbUReason.SelectedIndex= lstGridData[0].UpdateVehicleReason;
                if(!string.IsNullOrEmpty(lstGridData[0].VehicleNo))
                {
                    lblExistingFldName.Visibility = Visibility.Visible;
                    lblExistingFldName.Content = "Existing Vehicle No : " + lstGridData[0].VehicleNo;
                }
            }
            else if (iAPIType == 2)
            {
                spUpdateVehicle.Visibility = Visibility.Collapsed;
                spUpdateTransId.Visibility = Visibility.Collapsed;
                spExtendValidity.Visibility = Visibility.Collapsed;
                spCancel.Visibility = Visibility.Visible;
                wndOnlineEWBReason.Width = 350;
                cmbCReason.SelectedIndex = lstGridData[0].CancelReason;
            }
            else if (iAPIType == 4)
            {
                spUpdateVehicle.Visibility = Visibility.Collapsed;
                spCancel.Visibility = Visibility.Collapsed;
                spExtendValidity.Visibility = Visibility.Collapsed;
                spUpdateTransId.Visibility = Visibility.Visible;
                wndOnlineEWBReason.Width = 350;
                if (!string.IsNullOrEmpty(lstGridData[0].TransId))
                {
                    lblExistingFldName.Visibility = Visibility.Visible;
                    lblExistingFldName.Content = "Existing Transporter Id : " + lstGridData[0].TransId;
                }
            }
            else if (iAPIType == 5)
            {
                spUpdateVehicle.Visibility = Visibility.Collapsed;
                spCancel.Visibility = Visibility.Collapsed;
                spUpdateTransId.Visibility = Visibility.Collapsed;
                spExtendValidity.Visibility = Visibility.Visible;
                System.Windows.Point point = spExtendValidity.TransformToAncestor(spEWBRAPI).Transform(new System.Windows.Point(0, VerticalOffset));
                spExtendValidity.SetVerticalOffset(VerticalOffset);

                // Stored extend-validity codes do not all match combo positions: code 5 shows item
                // 3, code 99 shows item 5, and any other code is used as the index. btnOk_Click
                // reverses this mapping.
                cmbEReason.SelectedIndex = lstGridData[0].ExtendValidityReason == 5 ? 3 : (lstGridData[0].ExtendValidityReason == 99 ? 5 : lstGridData[0].ExtendValidityReason);
                txtRDistance.Text = lstGridData[0].RemaingDistance.ToString();
            }
            else if(iAPIType == 7)
            {
                spUpdateVehicle.Visibility = Visibility.Visible;
                spCancel.Visibility = Visibility.Collapsed;
                spUpdateTransId.Visibility = Visibility.Collapsed;
                spExtendValidity.Visibility = Visibility.Collapsed;
                cmbUReason.SelectedIndex = lstGridData[0].UpdateVehicleReason;
                // Mode 7 keeps the vehicle-update panel but clears and hides the vehicle number,
                // so OK only requires and saves a reason.
                txtUpdateVehicleNo.Text = "";
                lblUpdateVehicleNo.Visibility = Visibility.Hidden;
                txtUpdateVehicleNo.Visibility = Visibility.Hidden;
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (iAPIType == 1)
            {
                // An index below 1, whether -1 for no selection or 0 for the first item, counts as
                // no reason chosen.
                if (cmbUReason.SelectedIndex < 1)
                {
                    FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbUReason.Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(txtUpdateVehicleNo.Text))
                {
                    FMessageBox.Show("Vehicle No is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtUpdateVehicleNo.Focus();
                    return;
                }
                lstUpdateGridData[0].UpdateVehicleReason = cmbUReason.SelectedIndex;
                lstUpdateGridData[0].VehicleNo = txtUpdateVehicleNo.Text;
            }
           else if (iAPIType == 2)
            {
                if (cmbCReason.SelectedIndex < 1)
                {
                    FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                lstUpdateGridData[0].CancelReason = cmbCReason.SelectedIndex;
            }
            else if (iAPIType == 4)
            {
                // Only emptiness is checked here; length and GSTIN format are checked when the box
                // loses focus, which clears an invalid value.
                if (string.IsNullOrEmpty(txtUpdateTransId.Text))
                {
                    FMessageBox.Show("Update Transporter Id is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtUpdateTransId.Focus();
                    return;
                }
                lstUpdateGridData[0].TransId = txtUpdateTransId.Text;
            }
            else if (iAPIType == 5)
            {
                if (cmbEReason.SelectedIndex < 1)
                {
                    FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbEReason.Focus();
                    return;
                }
                // The text must convert to an integer above zero; for example "0" fails with the
                // same message as empty text.
                if (string.IsNullOrWhiteSpace(txtRDistance.Text) || !(Convert.ToInt32(txtRDistance.Text) > 0))
                {
                    FMessageBox.Show("Remaining distance is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    txtRDistance.Focus();
                    return;
                }
                // Reverse of the constructor mapping: item 3 saves code 5, item 5 saves code 99,
                // and any other item saves its own index, so picking item 2 saves 2.
                int index = cmbEReason.SelectedIndex;
                if (cmbEReason.SelectedIndex == 3)
                {
                    index = 5;
                }
                if (cmbEReason.SelectedIndex == 5)
                {
                    index = 99;
                }
                lstUpdateGridData[0].ExtendValidityReason = index;
                lstUpdateGridData[0].RemaingDistance = Convert.ToInt32(txtRDistance.Text);
            }
            else if (iAPIType == 7)
            {
                if (cmbUReason.SelectedIndex < 1)
                {
                    FMessageBox.Show("Reason selection is mandatory", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    cmbUReason.Focus();
                    return;
                }
                lstUpdateGridData[0].UpdateVehicleReason = cmbUReason.SelectedIndex;
            }
            // Reached only when the mode's checks pass; each failure returns early and keeps the
            // popup open, most of them with focus moved to the field.
            this.Close();
        }

        void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // An empty result list marks the dialog as cancelled; the caller's original list
                // is not cleared.
                lstUpdateGridData = new List<DradeVel.DataStructs.EWayBillExcelJSON>();
                this.Close();
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            lstUpdateGridData = new List<DradeVel.DataStructs.EWayBillExcelJSON>();
            this.Close();
        }

        private void txtRDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Input filtering for the distance box is delegated to
            // BussinessEntities.IsValidNumberTextBox.
            objBE.IsValidNumberTextBox(sender, e);
        }

        private void ftxtTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // One handler serves both text boxes and picks the check by the element's Name.
            string textBox = ((FrameworkElement)sender).Name;
            if (textBox.Equals("txtUpdateTransId"))
            {
                if (!String.IsNullOrEmpty(txtUpdateTransId.Text))
                {
                    // Text shorter than 15 characters is rejected before the GSTIN check; a
                    // rejected value is cleared and focus is put back.
                    if (txtUpdateTransId.Text.Length < 15)
                    {
                        FMessageBox.Show("Update Transporter Id length must be 15 characters.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateTransId.Text = string.Empty;
                        txtUpdateTransId.Focus();
                    }
                    else if (!objBE.IsValidGSTIN(txtUpdateTransId.Text))
                    {
                        FMessageBox.Show("Invalid Update Transporter Id.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateTransId.Text = string.Empty;
                        txtUpdateTransId.Focus();
                    }
                }
            }
            else if(textBox.Equals("txtUpdateVehicleNo"))
            {
                if (!String.IsNullOrEmpty(txtUpdateVehicleNo.Text))
                {
                    if (txtUpdateVehicleNo.Text.Length > 10)
                    {
                        FMessageBox.Show("Update Vehicle No length must not exceeds 10 characters", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        txtUpdateVehicleNo.Text = "";
                        txtUpdateVehicleNo.Focus();
                    }
                    else if (!objBE.IsValidVehicleNo(txtUpdateVehicleNo.Text))
                    {
                        // An invalid vehicle number is left in the box for editing, unlike the
                        // other failures here, which clear it.
                        FMessageBox.Show("Invalid Update Vehicle No", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);                        
                        txtUpdateVehicleNo.Focus();
                        txtUpdateVehicleNo.Focus();
                    }
                }
            }
        }

        private void ftxtTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            string textBox = ((FrameworkElement)sender).Name;
            if (textBox.Equals("txtUpdateTransId"))
            {
                // Backspace is always let through; any other key is marked handled once the box
                // already holds 15 characters (Length > 14), the same length the focus-loss check
                // requires.
                if (e.Key != Key.Back)
                {
                    if (txtUpdateTransId.Text.Length > 14)
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (textBox.Equals("txtUpdateVehicleNo"))
            {
                if (e.Key != Key.Back)
                {
                    // Same rule for the vehicle number with a 10-character limit (Length > 9), the
                    // limit the focus-loss check enforces.
                    if (txtUpdateVehicleNo.Text.Length > 9)
                    {
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
