using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher entry's own piece: the toolbar buttons and the handlers the header, footer and
    /// body controls are wired to, the header's size, the info panel and the master popups.
    /// </summary>
    public partial class wndTransactions
    {
        /// <summary>
        /// The host window that holds the screen: its form and its popups (HP: the master, print
        /// and print-service popups; MRP: the master details popup).
        /// </summary>
        internal wndTransactionHome m_frmParent;

        /// <summary>
        /// The masters of the body's cells (Alt+Down, F2).
        /// </summary>
        private VoucherGridMasters m_objGrid;

        /// <summary>
        /// The choices of the combo column being built (Focus.Transactions.UI's column setup).
        /// </summary>
        private IdNamePair[] m_ComboDataSource;

        /// <summary>
        /// The voucher as it stood when the bill-wise popup opened.
        /// </summary>
        public Transaction Header { get; set; }

        /// <summary>
        /// The element the screen's popups are placed over: the host window's form, else the screen.
        /// </summary>
        public FrameworkElement ScreenParent
        {
            get { return m_frmParent != null ? m_frmParent.Form : (FrameworkElement)this; }
        }

        public wndTransactions(int iVoucherType, wndTransactionHome frmParent) : this()
        {
            m_iVoucherType = iVoucherType;
            m_frmParent = frmParent;
        }

        #region Toolbar

        /// <summary>
        /// A new voucher: unsaved changes are confirmed, then the screen is cleared with the next
        /// document number.
        /// </summary>
        private async void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (m_bDirty && !m_objTrans.Header.Flags.Draft && FMessageBox.Show(GlobalPref.GetResourceValueResx(StringResources.ContentChanged),
                GlobalPref.GetResourceValueResx(StringResources.Warning), MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                return;
            if (m_objTrans.Header.HeaderId > 0 && !m_objTrans.Header.Flags.AlreadyLoaded)
                GlobalPref.CallServeRequest(TransMethods.DeleteFromMem, m_objTrans.Header.HeaderId);
            await ResetScreen(true);
        }

        /// <summary>
        /// The print button: the voucher's print window (layouts, printers, copies) opens with the
        /// voucher shown; with the button up again the print popup closes.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (m_frmParent != null && m_frmParent.HP.PopupPrinting.IsOpen)
            {
                m_frmParent.HP.PopupPrinting.IsOpen = false;
                btnPrint.IsChecked = false;
                return;
            }
            if (m_objTrans.Header.HeaderId <= 0)
            {
                btnPrint.IsChecked = false;
                return;
            }
            wndVoucherLayout objLayout = new wndVoucherLayout(m_arrSecurityRights);
            objLayout.Transaction = (Transaction)GlobalPref.CloneObject(m_objTrans);
            objLayout.ShowDialog();
            btnPrint.IsChecked = false;
        }

        /// <summary>
        /// Prints the saved voucher through the printing service (its popup's print).
        /// </summary>
        private async void Button_Printing_Service(object sender, RoutedEventArgs e)
        {
            if (m_frmParent != null)
                m_frmParent.HP.PopupPrintingService.IsOpen = false;
            btnPrint.IsChecked = false;
            if (m_objTrans.Header.HeaderId <= 0)
                return;
            Output objOut = await GlobalPref.CallServeRequestAsync(TransMethods.PrintThroughService, m_iVoucherType, m_objTrans.Header.HeaderId);
            GlobalPref.StatusBar.SetMessage(objOut != null && Convert.ToBoolean(objOut.ReturnData ?? false) ? FStatusControl.ImageType.Success : FStatusControl.ImageType.Error,
                GlobalPref.GetResourceValueResx("PrintingService"));
        }

        /// <summary>
        /// Mails the saved voucher: the address is asked for (several separated by ';') and the
        /// voucher goes out in its default layout.
        /// </summary>
        private void Button_Email(object sender, RoutedEventArgs e)
        {
            if (m_objTrans.Header.HeaderId <= 0)
                return;
            VoucherPopups.wndRemarks wndTo = new VoucherPopups.wndRemarks();
            if (wndTo.ShowDialog() != true || string.IsNullOrEmpty(wndTo.Remarks))
                return;
            string strResult = new wndVoucherLayout().SendMail(m_objTrans, 0, wndTo.Remarks);
            if (!string.IsNullOrEmpty(strResult))
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strResult);
        }

        /// <summary>
        /// Ctrl+E: the saved voucher shown is opened for editing when the user's rights let it.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (m_objTrans.Header.HeaderId <= 0 || m_objTrans.Header.Flags.CantEdit || m_objTrans.Header.Flags.Editing)
                return;
            m_objTrans.Header.Flags.Editing = true;
            grdBody.ReadOnly = false;
            rbnTrans.EnableButton("btn_Save");
        }

        /// <summary>
        /// Ctrl+M: sales mode, the body takes the whole screen (the header and footer fold away)
        /// for quick item entry, and back.
        /// </summary>
        private void btnSalesMode_Click(object sender, RoutedEventArgs e)
        {
            ToggleState();
            if (m_iItemCol > 0)
                grdBody.SetFocusToCell(grdBody.GetLastEditRowIndex(), m_iItemCol);
        }

        /// <summary>
        /// F12 and the header button: the header is shown whole ("2") or folded to its first rows
        /// ("1"); shown by the user it stays shown when a field takes focus.
        /// </summary>
        private void btnToggleHeader_Click(object sender, RoutedEventArgs e)
        {
            if (btnToggleHeader.Content as string == "1")
            {
                MaximizeHeader(true);
                m_bToggleHeader = true;
            }
            else
            {
                MinimizeHeader();
                m_bToggleHeader = false;
            }
        }

        /// <summary>
        /// Alt+Backspace over the print options: the voucher's settings open (its print settings
        /// among them).
        /// </summary>
        private void btnCCPSettings_Click(object sender, RoutedEventArgs e)
        {
            grdPrinting.Visibility = Visibility.Collapsed;
            OpenSettings();
        }

        /// <summary>
        /// Ctrl+F: a document of this voucher type is found and loaded.
        /// </summary>
        private async void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            wndCopyDocument objFind = new wndCopyDocument(m_iVoucherType, true);
            objFind.ShowDialog();
            await LoadVoucher(objFind.VoucherNo);
        }

        /// <summary>
        /// Ctrl+H: the keys of the screen in a popup over it, and away again.
        /// </summary>
        private void ShowHideHelpPopup(object sender, RoutedEventArgs e)
        {
            if (m_frmParent == null)
                return;
            System.Windows.Controls.Primitives.Popup popHelp = m_frmParent.HP.PopupMaster;
            if (popHelp.IsOpen && popHelp.Tag as string == "Help")
            {
                popHelp.IsOpen = false;
                return;
            }
            TextBlock txtHelp = new TextBlock { Margin = new Thickness(8), Background = Brushes.White };
            txtHelp.Text = "Enter / Ctrl+S  Save\nCtrl+N  New\nCtrl+P  Print\nCtrl+E  E-mail\nCtrl+M  Sales mode\nCtrl+D  Full screen\n"
                + "Ctrl+L  Pending links\nCtrl+F  Find\nF2 / F4  Master\nAlt+Down  Master details\nF12  Header\nShift+[ / ]  Previous / next voucher";
            popHelp.Child = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = txtHelp };
            popHelp.PlacementTarget = this;
            popHelp.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            popHelp.Tag = "Help";
            popHelp.IsOpen = true;
        }

        /// <summary>
        /// The zoom slider scales the screen (50% to 200%).
        /// </summary>
        private void slZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_dScaleX = m_dSCaleY = e.NewValue / 100;
            this.LayoutTransform = new ScaleTransform(m_dScaleX, m_dSCaleY);
            lblZoom.Content = Convert.ToInt32(e.NewValue).ToString() + "%";
        }

        #endregion

        #region Header size

        /// <summary>
        /// The whole header is shown (bByUser: asked by the user rather than by a field taking focus).
        /// </summary>
        private void MaximizeHeader(bool bByUser)
        {
            if (grdScreen.RowDefinitions.Count > 1)
                grdScreen.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Auto);
            btnToggleHeader.Content = "2";
            if (bByUser)
                m_bToggleHeader = true;
        }

        /// <summary>
        /// The header folds back to its first rows (120 pixels, as the full screen shows it).
        /// </summary>
        private void MinimizeHeader()
        {
            if (grdScreen.RowDefinitions.Count > 1)
                grdScreen.RowDefinitions[1].Height = new GridLength(120);
            btnToggleHeader.Content = "1";
        }

        #endregion

        #region Control handlers

        /// <summary>
        /// A body cell is entered: its value is kept to tell an edit on leaving, the info panel
        /// shows the cell's field, and the field's external modules for entering run.
        /// </summary>
        private void grdBody_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            m_objPrevCellValue = grdBody[e.RowIndex, e.ColumnIndex];
            FieldProperties objField = grdBody.Columns[e.ColumnIndex].Tag as FieldProperties;
            if (objField == null || m_bLoading)
                return;
            SetInfoPanelValues(objField.FieldId, e.RowIndex);
            if (m_bExternalModules && objField.ExternalModules != null && objField.ExternalModules.Any(p => p.OnEvent == (int)FieldExternalModuleEvents.GotFocus))
                CallExternalModuleOnField(FieldExternalModuleEvents.GotFocus, objField.FieldId, objField.FieldName, e.RowIndex);
        }

        /// <summary>
        /// A formula asks for a variable: its value on the formula's row.
        /// </summary>
        private void objFormula_ValueNeeded(object sender, VariablePar objVar)
        {
            objVar.Value = GetVariableValue(objVar, ((FFormula)sender).RowIndex);
        }

        private void dtpGeneric_GotFocus(object sender, RoutedEventArgs e)
        {
            if (btnToggleHeader.Content as string == "1" && !m_bToggleHeader)
                MaximizeHeader(false);
            m_objPrevCellValue = ((FDateTimePicker)sender).Date;
        }

        /// <summary>
        /// A header date left: a changed document date runs the date change; another date field
        /// marks the voucher changed and runs its formulas.
        /// </summary>
        private async void dtpGeneric_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FDateTimePicker dtp = (FDateTimePicker)sender;
            if (m_objPrevCellValue == null || Convert.ToInt32(m_objPrevCellValue) == dtp.Date)
                return;
            m_objPrevCellValue = dtp.Date;
            SetDirty();
            if (dtp == dtDate)
                await ImplementDocDateChange();
            CheckAllHeaderFieldsForFormula();
        }

        private void dtpGeneric_LostFocus(object sender, RoutedEventArgs e)
        {
            HeaderFieldProperties objProp = m_lstHeaderFields.FirstOrDefault(p => p.Control == sender);
            if (objProp != null)
                SetInfoPanelValues(objProp.FieldId, (int)LocationFrom.HeaderPanel);
        }

        private void chkGeneric_Checked(object sender, RoutedEventArgs e)
        {
            if (!m_bLoading)
            {
                SetDirty();
                CheckAllHeaderFieldsForFormula();
            }
        }

        private void chkGeneric_Unchecked(object sender, RoutedEventArgs e)
        {
            chkGeneric_Checked(sender, e);
        }

        private void chkGeneric_GotFocus(object sender, RoutedEventArgs e)
        {
            if (btnToggleHeader.Content as string == "1" && !m_bToggleHeader)
                MaximizeHeader(false);
        }

        private void chkGeneric_LostFocus(object sender, RoutedEventArgs e)
        {
            dtpGeneric_LostFocus(sender, e);
        }

        /// <summary>
        /// A header combo's choice changed: the voucher is changed and the header formulas run.
        /// </summary>
        private void CmbGeneric_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bLoading)
                return;
            SetDirty();
            CheckAllHeaderFieldsForFormula();
        }

        private void txtGeneric_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (btnToggleHeader.Content as string == "1" && !m_bToggleHeader)
                MaximizeHeader(false);
            m_objPrevCellValue = ((TextBox)sender).Text;
        }

        /// <summary>
        /// A header document field took another file: the voucher is changed.
        /// </summary>
        private void DcGeneric_onDocumentChanged(string DocText)
        {
            if (!m_bLoading)
                SetDirty();
        }

        /// <summary>
        /// A header look-up asks to open its master (to add or edit it): the master window, then
        /// the cached variables of that master type are read again.
        /// </summary>
        private void optGeneric_MasterEditing(object sender, MasterEditEventArgs e)
        {
            Masters.UI.wndUserMaster wndMaster = string.IsNullOrEmpty(e.Name) || e.MasterId > 0
                ? new Masters.UI.wndUserMaster(e.MasterTypeId, 0, e.MasterId)
                : new Masters.UI.wndUserMaster(e.MasterTypeId, 0, e.Name);
            if (!wndMaster.CanMasterShowdialog)
                return;
            wndMaster.ShowDialog();
            if (wndMaster.DesignLayoutResults.Saved)
                m_lstMasterVars.RemoveAll(p => p.MasterTypeId == e.MasterTypeId);
        }

        /// <summary>
        /// A header look-up asks for its master's report: the body's master report path.
        /// </summary>
        private void optGeneric_MasterReportOpening(object sender, MasterEditEventArgs e)
        {
            grdBody_MasterReportOpening(sender, new FGrid.MasterEditEventArgs(e.MasterTypeId, e.MasterId, e.Name));
        }

        /// <summary>
        /// A master field's caption clicked: the master picked in its look-up opens.
        /// </summary>
        private void lblGeneric_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IdNamePair objTag = (sender as Label).Tag as IdNamePair;
            FOptionControl ocOption = objTag == null ? null : objTag.Tag as FOptionControl;
            if (ocOption == null)
                return;
            optGeneric_MasterEditing(ocOption, new MasterEditEventArgs(ocOption.MasterTypeId > 0 ? ocOption.MasterTypeId : objTag.ID, ocOption.SelectedID));
        }

        #endregion

        #region Info panel and master popups

        /// <summary>
        /// The info panel's user panels follow the field just left or entered (iRowIndex: the body
        /// row, or LocationFrom for the header): their variables are worked out on that row.
        /// </summary>
        private void SetInfoPanelValues(int iFieldId, int iRowIndex = 0)
        {
            if (grdInfoPanelSlider.Visibility != Visibility.Visible)
                return;
            grdInfoPanelSlider.SetValues(iFieldId, strVariable =>
            {
                VariablePar objVar = new VariablePar { Var = strVariable };
                return GetVariableValue(objVar, iRowIndex == (int)LocationFrom.HeaderPanel ? 0 : iRowIndex);
            });
        }

        /// <summary>
        /// F2/F4 on a body cell: the cell's master opens in the master details popup under the cell.
        /// </summary>
        private void Show_F2(FieldProperties objField, MasterRow[] arrMasters)
        {
            if (m_frmParent == null || arrMasters == null || arrMasters.Length == 0 || arrMasters[0].MasterId <= 0)
                return;
            MasterDetails objDetails = new MasterDetails { IsDisplayMultipledetails = false, CloseClick = MDetails_CloseClick };
            objDetails.MasterData = arrMasters[0].MasterData;
            m_frmParent.MRP.PopupCustom.Child = objDetails;
            m_frmParent.MRP.PopupCustom.PlacementTarget = grdBody.CurrentCellInfo.CellContent as UIElement;
            m_frmParent.MRP.PopupCustom.IsOpen = true;
        }

        private void MDetails_CloseClick(object sender, RoutedEventArgs e)
        {
            if (m_frmParent != null)
                m_frmParent.MRP.PopupCustom.IsOpen = false;
            grdBody.Focus();
        }

        #endregion
    }
}
