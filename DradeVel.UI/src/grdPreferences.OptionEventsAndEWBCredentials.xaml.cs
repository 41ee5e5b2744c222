/*
 * Supports one part of a GST preferences grid. It fills two month pickers with ranges worked out
 * from the company's open-ended status and its end date. It handles option checkboxes and radio
 * buttons that enable, show or reset dependent controls, and it deletes unposted reverse-charge
 * self-invoice vouchers. It also manages a grid of e-way bill usernames and passwords for each
 * multi-entity master, with four steps: build the columns, load rows, check each row as cells are
 * left, and read the rows back with a duplicate check. The real password sits in a hidden column
 * while the visible cell shows asterisks. That hidden value is the one GetDGVEWBCredentials
 * returns and BindDGVEWBCredentials restores.
 */
namespace DradeVel.UI
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Xaml;

    using FControls;
    using Focus.Common.DataStructs;
    using DradeVel.BL;
    using DradeVel.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.Transactions.DataStructs;

    using Newtonsoft.Json.Linq;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Automation;

    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : Grid
    {

        /// <summary>
        /// Fills cmbRCMMonthlyAppDate with "MonthName Year" entries, shown in the current culture,
        /// and selects the last one. The list starts at month 7 of 2017, or at the company end date
        /// when one is returned. It moves forward one month at a time until it reaches the current
        /// month. For a company that is not open-ended, it also stops just before the first month 4
        /// after crossing a year boundary.
        /// </summary>
        private void BindRCMMonths()
        {
            try
            { 
                BL_Registry objRegistry = new BL_Registry();
                List<string> lstMonth = new List<string>();
                int iyearId = GetiYearID.iYearID; string sDate = string.Empty, sLastDate = string.Empty;
                bool bRecordExists = false, bYearVisited = false;
                // These defaults are used when IsOpenEndedCompany leaves iEndDate at 0. An end
                // date earlier than 2017 is also pulled back to them.
                int iFormYear = 2017, iFormMonth = 7;
                int iEndDate = 0;

                string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                // bRecordExists is true only for an open-ended company. Only then may the list run
                // past the first month 4 of a following year.
                if (objBLGen.IsOpenEndedCompany(sCompanyCode, ref iEndDate))
                    bRecordExists = true;

                if (iEndDate > 0)
                {
                    Date dtLock = objBLDateTime.IntToDate(iEndDate);
                    iFormYear = dtLock.Year; iFormMonth = dtLock.Month;
                    if (iFormYear < 2017) { iFormYear = 2017; iFormMonth = 7; }
                }

                // The first pass always runs because sDate starts empty and bYearVisited starts
                // false. The list therefore always has at least one entry, and SelectedIndex below
                // is never negative.
                while ((System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month) + " " + System.DateTime.Now.Year.ToString()) != sDate)
                {
                    // Example for a company that is not open-ended, starting at 7/2017 with today
                    // in 5/2018. It adds 7 to 12 of 2017, wraps to 1/2018 and sets bYearVisited,
                    // then adds 1 to 3. At month 4 it breaks, so 5/2018 is never listed.
                    if (!bRecordExists) if (bYearVisited) if (iFormMonth == 4) break;
                    sDate = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iFormMonth) + " " + iFormYear.ToString();
                    lstMonth.Add(sDate);
                    // The loop stops once the entry just added is in or after the current month
                    // and year, for example at 5/2018 when today is 5/2018. This happens even when
                    // the while test has not matched yet.
                    if (System.DateTime.Now.Year <= Convert.ToInt32(iFormYear)) if (System.DateTime.Now.Month <= iFormMonth) break;
                    iFormMonth += 1;
                    // Month 13 rolls over to month 1 of the next year. This is the only place
                    // bYearVisited becomes true and enables the month-4 cutoff above.
                    if (iFormMonth == 13) { iFormMonth = 1; iFormYear += 1; bYearVisited = true; }
                }
                cmbRCMMonthlyAppDate.ItemsSource = lstMonth;
                // Selects the latest listed month by default.
                cmbRCMMonthlyAppDate.SelectedIndex = lstMonth.Count - 1;
            }
            catch (Exception ex) { FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        
        /// <summary>
        /// Works the same way as BindRCMMonths and fills cmbCNDNDelinkDate. Its default start is
        /// month 4 of 2020, and that default is also used when the end date's year is before 2017.
        /// </summary>
        private void BindCNDNMonths()
        {
            try
            {
                BL_Registry objRegistry = new BL_Registry();
                List<string> lstMonth = new List<string>();
                int iyearId = GetiYearID.iYearID; string sDate = string.Empty,sLastDate = string.Empty;
                bool bRecordExists = false, bYearVisited=false;
                int iFormYear = 2020,iFormMonth = 4;
                int iEndDate = 0;

                string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                if (objBLGen.IsOpenEndedCompany(sCompanyCode, ref iEndDate))
                    bRecordExists = true;

                if (iEndDate > 0)
                {
                    Date dtLock = objBLDateTime.IntToDate(iEndDate);
                    iFormYear = dtLock.Year; iFormMonth = dtLock.Month;
                    if (iFormYear < 2017) { iFormYear = 2020; iFormMonth = 4; }
                }

                while ((System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month) + " " + System.DateTime.Now.Year.ToString()) != sDate)
                {
                    // Example for a company that is not open-ended, starting at 4/2020. It lists 4
                    // to 12 of 2020 and 1 to 3 of 2021, then breaks at the first month 4 after the
                    // year wrap, unless the current month comes first.
                    if (!bRecordExists) if (bYearVisited) if (iFormMonth == 4) break;
                    sDate = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iFormMonth) + " " + iFormYear.ToString();
                    lstMonth.Add(sDate);
                    if (System.DateTime.Now.Year <= Convert.ToInt32(iFormYear)) if (System.DateTime.Now.Month <= iFormMonth) break;
                    iFormMonth += 1;
                    if (iFormMonth == 13) { iFormMonth = 1; iFormYear += 1;bYearVisited = true; }
                }
                cmbCNDNDelinkDate.ItemsSource = lstMonth;
                cmbCNDNDelinkDate.SelectedIndex = lstMonth.Count - 1;
            }
            catch (Exception ex) { FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        /// <summary>
        /// Reminds the user to rerun the RCM data process when the monthly application month
        /// changes. This happens only while monthly RCM calculation is enabled and chkRCMMonthly is
        /// checked.
        /// </summary>
        private void cmbRCMMonthlyAppDate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bRCMMonthlyCalculateEnable)
                if (chkRCMMonthly.IsChecked.Value)
                    FMessageBox.Show("Please click RCM data process, to post monthly self-invoices from the selected month.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Deletes the existing self-invoice vouchers of the voucher type with abbreviation "RCM"
        /// and returns how many were deleted. Deletion happens only when a calculation flag is 1
        /// and its matching posted flag is 0. Otherwise, or if any step throws, it returns 0; an
        /// error is also logged and shown.
        /// </summary>
        public int GetSelfInvoiceDeletionData(GSTPreferences objPref, bool bRCMMonthly)
        {
            int iCount = 0;
            try
            {
                // The first pair of flags covers regular RCM calculation and the second covers
                // monthly calculation. Either pair alone is enough to trigger deletion.
                if ((objPref.bRCMCalculate == 1 && objPref.bSelfInvoicePosted == 0) || (objPref.bRCMMonthlycalculate == 1 && objPref.bMonthlySelfInvoicesPosted == 0))
                {
                    int iVoucherId = objBLGen.GetVoucherTypebyAbbr(iCompId, "RCM");
                    // bRCMMonthly is passed through, so which existing voucher numbers are fetched
                    // depends on the caller's choice and not on the flags tested above.
                    List<string> sExistVoucherNos = objBLGen.GetExistSelfInvoiceVoucherNos(iVoucherId, bRCMMonthly);
                    iCount = objBLPref.DeleteSInvVouchers(iVoucherId, sExistVoucherNos, null);
                }
                return iCount;
            }
            catch (Exception ex) { FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); return iCount; }
        }

        /// <summary>
        /// The update time picker becomes editable only while auto update is checked.
        /// </summary>
        private void chkAutoUpdate_Checked(object sender, RoutedEventArgs e)
        {
            if (chkAutoUpdate.IsChecked == true)
                ftpkrUpdateTime.IsEnabled = true;
        }

        private void chkAutoUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            if (chkAutoUpdate.IsChecked == false)
            {
                ftpkrUpdateTime.IsEnabled = false;
                // Unchecking also resets the stored update time to the integer form of midnight.
                ftpkrUpdateTime.Time = objBLDateTime.TimeToInt("00:00:00");
            }
        }

        private void chkRCMValue_Checked(object sender, RoutedEventArgs e)
        {
            try { } catch (Exception ex) { FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// When ISD is checked, the ISD GSTIN becomes mandatory. When it is not checked, the text
        /// is cleared and the field becomes optional; both branches leave it enabled.
        /// </summary>
        private void chkISD_Checked(object sender, RoutedEventArgs e)
        {
            if (chkISD.IsChecked.Value)
            {
                ftxtISDGSTIN.IsEnabled = true;
                ftxtISDGSTIN.IsMandatory = true;
            }
            else
            {
                ftxtISDGSTIN.IsEnabled = true;
                ftxtISDGSTIN.Text = string.Empty;
                ftxtISDGSTIN.IsMandatory = false;
            }
        }

        /// <summary>
        /// Opens the old GSTIN dialog modally with the current GSTIN and state code. After it
        /// closes, the dialog's olddetails are copied back into the three text boxes, including the
        /// state name.
        /// </summary>
        private void btndaman_Click(object sender, EventArgs e)
        {
            try
            {
                OLDGSTINDetails objolddetails = new OLDGSTINDetails();
                objolddetails.oldgstin = txtOLDGSTIN.Text;
                objolddetails.oldstatecd = txtOLDStateCode.Text;
                frmOLDGSTN frm = new frmOLDGSTN(objolddetails);
                frm.ShowDialog();
                objolddetails = frm.olddetails;
                txtOLDGSTIN.Text = objolddetails.oldgstin;
                txtOLDStatename.Text = objolddetails.oldstatename;
                txtOLDStateCode.Text = objolddetails.oldstatecd;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// HSN-wise e-invoice may stay checked only while chkEInvoice is checked. Convert.ToBoolean
        /// turns a null IsChecked into false, so an indeterminate e-invoice box also reverts this
        /// one.
        /// </summary>
        private void chkeInvHSNWise_Checked(object sender, RoutedEventArgs e)
        {
            Boolean bEnabled = false;
            if (Convert.ToBoolean(chkEInvoice.IsChecked) == true) bEnabled = true;
            if (!bEnabled)
            {
                chkeInvHSNWise.IsChecked = false;
                FMessageBox.Show("e-Invoice online not enabled.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// chkEWBEINVValues is visible only when e-way bill content and e-way bill vouchers are
        /// both checked and an e-invoice configuration id above 0 exists. In every other case it is
        /// unchecked and collapsed, so a hidden box never stays checked.
        /// </summary>
        private void chkeWayBillVouchers_Checked(object sender, RoutedEventArgs e)
        {
            if (chkeWayBillShowContent.IsChecked.Value && chkeWayBillVouchers.IsChecked.Value)
            {
                if (objEInvoice.iEInvoiceId > 0)
                {
                    chkEWBEINVValues.Visibility = Visibility.Visible;
                }
                else
                {
                    chkEWBEINVValues.IsChecked = false;
                    chkEWBEINVValues.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                chkEWBEINVValues.IsChecked = false;
                chkEWBEINVValues.Visibility = Visibility.Collapsed;
                return;
            }
        }

        /// <summary>
        /// The mobile number is cleared unless online mode is selected. The mobile panel is
        /// editable only while SMS mode is checked, and both single-user credential panels and the
        /// multi-entity grid are hidden.
        /// </summary>
        private void rbeWayBillSendSMS_Checked(object sender, RoutedEventArgs e)
        {
            if (!rbeWayBillOnline.IsChecked.Value)
            {
                ftxteWayBillMobileNo.Text = string.Empty;
            }

            paneleWayBillMobileNo.IsEnabled = rbeWayBillSendSMS.IsChecked.Value;
            HideEWayBillCredentials();
        }

        /// <summary>
        /// Checking or unchecking e-way bill content enables or disables every dependent e-way bill
        /// control together.
        /// </summary>
        private void chkeWayBillShowContent_Checked(object sender, RoutedEventArgs e)
        {
            bool bCheck = chkeWayBillShowContent.IsChecked.Value;
            EnableEWayBill(bCheck);
        }

        /// <summary>
        /// Also enables or disables the export/import point checkbox, which
        /// chkExpImpPointPIN_Checked requires to have e-way bill content enabled.
        /// </summary>
        private void EnableEWayBill(bool bValue)
        {
            chkeWayBillVouchers.IsEnabled = bValue;
            rbeWayBillNone.IsEnabled = bValue;
            rbeWayBillSendSMS.IsEnabled = bValue;
            rbeWayBillOnline.IsEnabled = bValue;
            chkExpImpPointPIN.IsEnabled = bValue;
        }

        /// <summary>
        /// In online mode with multi-entity checked, credentials are entered per master in the grid
        /// and the single username and password panels are hidden. In any other case the single
        /// panels show and the grid is hidden.
        /// </summary>
        private void rbeWayBillOnline_Checked(object sender, RoutedEventArgs e)
        {
            if (rbeWayBillOnline.IsChecked.Value && chkMultiEntity.IsChecked.Value)
            {
                gbEWBCredentials.Visibility = Visibility.Visible; 
                 paneleWayBillOnlineUser.Visibility = Visibility.Hidden;
                paneleWayBillOnlinePassword.Visibility = Visibility.Hidden; 
            }
            else
            {
                paneleWayBillOnlineUser.Visibility = Visibility.Visible;
                paneleWayBillOnlinePassword.Visibility = Visibility.Visible; 
                gbEWBCredentials.Visibility = Visibility.Hidden; 
            }
            // Choosing online mode also forces e-way bill vouchers on.
            if(rbeWayBillOnline.IsChecked.Value)
                chkeWayBillVouchers.IsChecked = true;
        }

        /// <summary>
        /// The export/import point master must differ from the separate shipping address master and
        /// from the separate e-commerce operator master. Each check runs only when its option is
        /// selected and both ids are above 0. On a match the selection is reset to 0 and focus
        /// returns to the picker.
        /// </summary>
        private void foptExpImpPointPIN_LostFocus(object sender, RoutedEventArgs e)
        {
            if (rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID > 0 && chkExpImpPointPIN.IsChecked.Value && foptExpImpPointPIN.SelectedID > 0)
                if (foptExpImpPointPIN.SelectedID == foptShipAddrSeparateMaster.SelectedID)
                {
                    FMessageBox.Show("Exp/Imp point as Master and Shipping address is a separate master in main tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptExpImpPointPIN.SelectedID = 0;
                    foptExpImpPointPIN.Focus1();
                }

            if (rbECommSeparateMaster.IsChecked.Value && foptECommSeparateMaster.SelectedID > 0 && chkExpImpPointPIN.IsChecked.Value && foptExpImpPointPIN.SelectedID > 0)
                if (foptExpImpPointPIN.SelectedID == foptECommSeparateMaster.SelectedID)
                {
                    FMessageBox.Show("Exp/Imp point as Master and E-Commerce Operator as a separate master in miscellaneous tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptExpImpPointPIN.SelectedID = 0;
                    foptExpImpPointPIN.Focus1();
                }
        }

        /// <summary>
        /// The export/import point can be turned on only after e-way bill content is enabled. It
        /// then becomes mandatory and takes focus. Otherwise the check is undone and an error is
        /// shown.
        /// </summary>
        private void chkExpImpPointPIN_Checked(object sender, RoutedEventArgs e)
        {
            if (chkeWayBillShowContent.IsChecked.Value)
            {
                foptExpImpPointPIN.IsMandatory = true;
                foptExpImpPointPIN.IsEnabled = true;
                foptExpImpPointPIN.Focus1();
            }
            else
            {
                chkExpImpPointPIN.IsChecked = false;
                FMessageBox.Show("First Enable E-Waybill.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Turning the option off makes the picker optional and disables it, but keeps its selected
        /// value.
        /// </summary>
        private void chkExpImpPointPIN_Unchecked(object sender, RoutedEventArgs e)
        {
            foptExpImpPointPIN.IsMandatory = false;
            foptExpImpPointPIN.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds the credentials grid from scratch, with 6 columns and 12 rows, and then binds
        /// it. Values are set by column name, so BindDGVEWBCredentials calls this before filling
        /// any cell.
        /// </summary>
        private void CreateEWBCredentialsFGridColumns()
        {
            try
            {
                fgEWBCredentials.Columns.Clear();
                GridColumnDetails objGridClmDetails = null;
                // Tag picker column. It stores iMasterId and shows sName from the view named after
                // sMultiEntityTagName. The filter excludes status 1 and 5 and keeps only iTreeId
                // 0. Listing GSTIN as a mandatory field lets GetMandatoryValues read the chosen
                // master's GSTIN later.
                objGridClmDetails = new GridColumnDetails { HeaderText = "Name", DataPropertyname = "sMETagId", Name = "sMETagId",
                    DataType = ColumnDataType.IntegerType, ColumnType = GridColumnType.OptionType, OptType = OptionControlType.FTagControl,
                    TableView = "vmCore_" + sMultiEntityTagName,
                    Filter = "(iStatus <> 1 and iStatus <> 5) and iTreeId = 0",
                    DisplayColumn = "sName", PrimaryColumn = "iMasterId",MandatoryFields="GSTIN", Width = 180, ReadOnly = false, Hidden = false };
                fgEWBCredentials.AddColumnToGrid(objGridClmDetails);
                objGridClmDetails = new GridColumnDetails { HeaderText = "GSTIN", DataPropertyname = "sGSTIN", Name = "sGSTIN", ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Center, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 140 };
                fgEWBCredentials.AddColumnToGrid(objGridClmDetails);
                objGridClmDetails = new GridColumnDetails { HeaderText = "E-Way Bill Username", DataPropertyname = "sEWBUsername", Name = "sEWBUsername", ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Center, ReadOnly = false, Hidden = false, DataType = ColumnDataType.StringType, Width = 150 };
                fgEWBCredentials.AddColumnToGrid(objGridClmDetails);
                objGridClmDetails = new GridColumnDetails { HeaderText = "E-Way Bill Password", DataPropertyname = "sEWBPassword", Name = "sEWBPassword", ColumnType = GridColumnType.Password,
                    ColumnAlignment = ColumnAlignment.Center, ReadOnly = false, Hidden = false, DataType = ColumnDataType.StringType, Width = 150 };
                fgEWBCredentials.AddColumnToGrid(objGridClmDetails);
                objGridClmDetails = new GridColumnDetails { HeaderText = "Status", DataPropertyname = "sEWBEnableStatus", Name = "sEWBEnableStatus", ColumnType = GridColumnType.Text,
                    ColumnAlignment = ColumnAlignment.Center, ReadOnly = true, Hidden = false, DataType = ColumnDataType.StringType, Width = 100 };
                fgEWBCredentials.AddColumnToGrid(objGridClmDetails);

                // Hidden read-only column that keeps the real password typed into the visible
                // sEWBPassword column. The visible cell is replaced with asterisks.
                objGridClmDetails = new GridColumnDetails { HeaderText = "Password", DataPropertyname = "sHEWBPassword", Name = "sHEWBPassword", ColumnType = GridColumnType.Password,
                    ColumnAlignment = ColumnAlignment.Center, ReadOnly = true, Hidden = true, DataType = ColumnDataType.StringType, Width = 150 };
                fgEWBCredentials.AddColumnToGrid(objGridClmDetails);
                
                fgEWBCredentials.AllowUserToAddRows = true;
                fgEWBCredentials.AllowUserToDeleteRows = true;
                fgEWBCredentials.CellSelection = true;
                fgEWBCredentials.RowHeaderVisible = true;
                fgEWBCredentials.ShowSerialNumber = true;
                fgEWBCredentials.AlternateRowsBackColor = Brushes.Beige;
                fgEWBCredentials.GridRows = 12;
                fgEWBCredentials.DataBind();
                fgEWBCredentials.Focus();
                // Removing the handler before adding it keeps exactly one subscription when this
                // method runs more than once.
                fgEWBCredentials.CellLeave -= FgEWBCredentials_CellLeave;
                fgEWBCredentials.CellLeave += FgEWBCredentials_CellLeave;
            }
            catch (Exception ex) { FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Checks a credentials row when the user leaves a cell. sVEWBMsg remembers the last error
        /// shown so the same popup does not repeat on every cell leave. It also masks a newly typed
        /// password into the hidden column.
        /// </summary>
        private void FgEWBCredentials_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRowIndex = e.RowIndex;
                int iColIndex = e.ColumnIndex;

                // Leaving the tag column resets the remembered message, so a later error can show
                // again.
                if (e.ColumnName == "sMETagId")
                {
                    sVEWBMsg = "";
                }
                if (e.ColumnName == "sEWBUsername" || e.ColumnName == "sEWBPassword")
                {
                    // A username or password without a valid tag clears the username and GSTIN.
                    // The error is shown only if neither it nor the GSTIN error was the last one
                    // shown, and then the current cell is cleared.
                    if (string.IsNullOrEmpty(Convert.ToString(fgEWBCredentials.GetValue(iRowIndex, "sMETagId"))) || Convert.ToInt32(fgEWBCredentials.GetValue(iRowIndex, "sMETagId")) <= 0)
                    {

                        fgEWBCredentials.SetCellText(iRowIndex, "sEWBUsername", "");
                        fgEWBCredentials.SetCellText(iRowIndex, "sGSTIN", "");
                        string sMessage = "Select Onilne e-Way Bill Master Name.";
                        if (sVEWBMsg != sMessage)
                        {
                            if (sVEWBMsg != "GSTIN can not be empty for selected master.")
                            {
                                FMessageBox.Show(sMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                sVEWBMsg = sMessage;
                                fgEWBCredentials.SetCellText(iRowIndex, iColIndex, "", true);
                                fgEWBCredentials.Focus();
                            }
                        }
                    }
                    else
                    {
                        // The GSTIN is read first from the tag master's mandatory GSTIN field. If
                        // that is blank, the business layer is asked for the multi-entity tag's
                        // GSTIN under the selected multi-entity master.
                        string sigstin = Convert.ToString(fgEWBCredentials.GetMandatoryValues("sMETagId", iRowIndex, "GSTIN", 0));
                        if (string.IsNullOrWhiteSpace(sigstin))
                        {
                            int iTagMasterId = Convert.ToInt32(fgEWBCredentials.GetValue(iRowIndex, "sMETagId"));
                            decimal dAggregateTurnOverLFY = 0;
                            decimal dAggregateTurnOverAprJun = 0;
                            bool bInterState = true;
                            sigstin = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, foptMultiEntity.SelectedID, iTagMasterId, ref bInterState, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                        }
                        if (string.IsNullOrWhiteSpace(sigstin))
                        {
                            string sMessage = "GSTIN can not be empty for selected master.";
                            if (sVEWBMsg != sMessage)
                            {
                                if (sVEWBMsg != "Select Onilne e-Invoice Master Name.")
                                {
                                    FMessageBox.Show(sMessage, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    sVEWBMsg = sMessage;
                                    // A master with no GSTIN cannot be used, so its tag and GSTIN
                                    // cells are reset.
                                    fgEWBCredentials.SetCellText(iRowIndex, "sMETagId", 0);
                                    fgEWBCredentials.SetCellText(iRowIndex, "sGSTIN", "");
                                    fgEWBCredentials.Focus();
                                }
                            }
                        }
                        else
                            fgEWBCredentials.SetCellText(iRowIndex, "sGSTIN", sigstin);
                    }

                    // Masking applies only when leaving the password column and it is not empty.
                    if (e.ColumnName == "sEWBPassword")
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(fgEWBCredentials.GetText(iRowIndex, "sEWBPassword"))))
                        {
                            string sPassword = Convert.ToString(fgEWBCredentials.GetText(iRowIndex, "sEWBPassword"));
                            string sStar = new string('*', sPassword.Length);
                            // Text made only of asterisks is treated as already masked and leaves
                            // the hidden value untouched. Example: typing "ab12" stores "ab12" in
                            // sHEWBPassword and shows "****"; leaving the cell again finds "****"
                            // all asterisks and changes nothing.
                            if (!sStar.Equals(sPassword))
                            {
                                fgEWBCredentials.SetCellText(iRowIndex, "sHEWBPassword", Convert.ToString(fgEWBCredentials.GetText(iRowIndex, "sEWBPassword")));
                                string sArtifitialStar = string.Empty;
                                sArtifitialStar = sArtifitialStar.PadLeft(Convert.ToString(fgEWBCredentials.GetText(iRowIndex, "sEWBPassword")).Length, '*');
                                fgEWBCredentials.SetCellText(iRowIndex, "sEWBPassword", sArtifitialStar);
                            }
                        }
                    }
                }

            }
            catch (Exception ex) { FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Reads the grid's credentials into a list. Password comes from the hidden column and
        /// GSTIN from the tag's mandatory field. bDuplicate is true when the same tag master
        /// appears more than once. Returns null after showing and logging an exception.
        /// </summary>
        private List<GSTEWayBill> GetDGVEWBCredentials(ref bool bDuplicate)
        {
            bDuplicate = false;
            List<GSTEWayBill> objEWBData = new List<GSTEWayBill>();
            try
            {
                for (int i = 0; i < fgEWBCredentials.GridRows; i++)
                {
                    // Scanning stops at the first row without a tag above 0, so rows after a gap
                    // are never read.
                    if(!(Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")) > 0))
                    {
                        break;
                    }
                    // A tagged row with an empty visible username or password is skipped but does
                    // not end the scan. The hidden password is what gets stored.
                    if (Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")) > 0 && !string.IsNullOrEmpty(fgEWBCredentials.GetText(i, "sEWBUsername").ToString()) && !string.IsNullOrEmpty(fgEWBCredentials.GetText(i, "sEWBPassword").ToString()))
                    {
                        objEWBData.Add(new GSTEWayBill
                        {
                            sTagMasterName = Convert.ToString(fgEWBCredentials.GetText(i, "sMETagId")),
                            iTagMasterId = Convert.ToInt32(fgEWBCredentials.GetValue(i, "sMETagId")),
                            UserName = fgEWBCredentials.GetText(i, "sEWBUsername").ToString(),
                            Password = fgEWBCredentials.GetText(i, "sHEWBPassword").ToString(),
                            sGSTIN = Convert.ToString(fgEWBCredentials.GetMandatoryValues("sMETagId", i, "GSTIN", 0)),
                            sEnableStatus = Convert.ToString(fgEWBCredentials.GetText(i, "sEWBEnableStatus"))
                        });
                    }
                }

                // HashSet.Add returns false for an id it already holds, and Count() runs the
                // deferred query once. Example: tag ids 5, 7, 5 give one failed Add, a count of 1,
                // and bDuplicate true.
                var hashset = new HashSet<int>();
                var duplicateUsingExcept =
                    objEWBData
                    .Where(x => !hashset.Add(x.iTagMasterId));
                if (duplicateUsingExcept.Count() > 0)
                    bDuplicate = true;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return null;
            }
            return objEWBData;
        }

        /// <summary>
        /// Rebuilds the grid columns and fills one row per credential, under a wait cursor. It uses
        /// the given list, or loads the company's saved credentials when the list is null. The list
        /// used is kept in lstEWBOnlineExistsData.
        /// </summary>
        private void BindDGVEWBCredentials(List<GSTEWayBill> lstEWBOnlineData)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    CreateEWBCredentialsFGridColumns();
                    // Passing null means "load from storage"; passing a list redisplays it without
                    // reloading.
                    if (lstEWBOnlineData == null)
                    {
                        lstEWBOnlineExistsData = objBLPref.GetMETagEWBMastersData(iCompId, ref sError);
                    }
                    else
                    {
                        lstEWBOnlineExistsData = lstEWBOnlineData;
                    }
                    // A null result means loading failed. It is logged with sError and the grid
                    // keeps its columns but no data. An empty list also leaves the grid empty, but
                    // logs nothing.
                    if (lstEWBOnlineExistsData != null)
                    {
                        if (lstEWBOnlineExistsData.Count() > 0)
                        {
                            int iRowCount = 0;
                            foreach (GSTEWayBill item in lstEWBOnlineExistsData)
                            {
                                // Before filling each item from index 9 onward, the grid gets one
                                // more row. Example: 11 items add rows for indices 9 and 10.
                                if (iRowCount > 8) fgEWBCredentials.AddRowToGrid();
                                string sPassword = string.Empty;
                                // The visible cell gets one asterisk per password character, and
                                // the real password goes into the hidden column. This matches the
                                // masking done in FgEWBCredentials_CellLeave.
                                sPassword = sPassword.PadLeft(item.Password.Length, '*');

                                fgEWBCredentials.SetCellText(iRowCount, "sMETagId", Convert.ToInt32(item.iTagMasterId));
                                fgEWBCredentials.SetCellText(iRowCount, "sEWBUsername", Convert.ToString(item.UserName));
                                fgEWBCredentials.SetCellText(iRowCount, "sEWBPassword", Convert.ToString(sPassword));
                                fgEWBCredentials.SetCellText(iRowCount, "sHEWBPassword", Convert.ToString(item.Password));

                                fgEWBCredentials.SetCellText(iRowCount, "sGSTIN", Convert.ToString(item.sGSTIN));
                                // Every loaded row is marked "Matched", the status
                                // fgEWBCredentials_RowDeleting needs before it deletes stored
                                // credentials.
                                fgEWBCredentials.SetCellText(iRowCount, "sEWBEnableStatus", "Matched");
                                iRowCount += 1;
                            }
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : GetMETagEWBMastersData - " + sError);
                        return;
                    }
                }
            }
            catch (Exception ex) { FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Confirms a row deletion, then deletes the stored credentials for that row's tag through
        /// the business layer. Option index 0 is "Ok", the first option added.
        /// </summary>
        private void fgEWBCredentials_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
            try
            {
                if(fgEWBCredentials.SelectedRowIndex != null)
                {
                    FDtlsMessgebox deleteMessage = new FDtlsMessgebox();
                    deleteMessage.AddOption("Ok", "It will delete the selected credentials");
                    deleteMessage.AddOption("Cancel", "Return to screen");
                    deleteMessage.Show("e-Way Bill deletion warning! ", "Would you like to delete the selected credentials", " Else Select Cancel", false, true);
                    int iSelectedOption = deleteMessage.SelectedOption;
                    // Anything but "Ok" sets the event's RowIndex to -1 and returns; the catch
                    // block does the same on an exception.
                    if (iSelectedOption == 0)
                    {
                        // Only the first selected row is checked and deleted.
                        int iRow = Convert.ToInt32(fgEWBCredentials.SelectedRowIndex[0]);
                        int iTagId = Convert.ToInt32(fgEWBCredentials.GetValue(iRow, "sMETagId"));
                        string enablestatus= Convert.ToString(fgEWBCredentials.GetText(iRow, "sEWBEnableStatus"));
                        // A blank status is treated as "Unmatched", so rows never loaded from
                        // storage fail the status check.
                        if(string.IsNullOrWhiteSpace(enablestatus))
                        {
                            enablestatus = "Unmatched";
                        }
                        // A row must have a tag above 0 and a status other than "Unmatched" before
                        // deletion is requested; each failure shows an error and returns.
                        if (iTagId <= 0)
                        {
                            FMessageBox.Show("Tag Name is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);

                            return;
                        }
                        else if(enablestatus== "Unmatched")
                        {
                            FMessageBox.Show("Delete allowed for status matched credentials.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);

                            return;
                        }
                        else
                        {
                            string sRetMessage = string.Empty;
                            // The first argument is passed as 0, with the row's tag id as the
                            // second; sRetMessage receives the business layer's message by
                            // reference.
                            int iUperloadid = objBLPref.DeleteEWaybillCredentials(0, iTagId, ref sRetMessage);
                        }
                    }
                    else
                    {
                        e.RowIndex = -1;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdPreferences] " + MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                e.RowIndex = -1;
                return;
            }
        }

        /// <summary>
        /// Choosing "None" hides every e-way bill credential entry area.
        /// </summary>
        private void rbeWayBillNone_Checked(object sender, RoutedEventArgs e)
        {
            HideEWayBillCredentials();
        }

        /// <summary>
        /// Hides the single username and password panels and the multi-entity credentials area.
        /// Each element is null-checked, so elements that are still null are skipped.
        /// spEWBCredentials is hidden only when gbEWBCredentials is not null.
        /// </summary>
        private void HideEWayBillCredentials()
        {
            if (paneleWayBillOnlineUser != null)
                paneleWayBillOnlineUser.Visibility = Visibility.Hidden;
            if (paneleWayBillOnlinePassword != null)
                paneleWayBillOnlinePassword.Visibility = Visibility.Hidden;
            if (gbEWBCredentials != null)
            {
                gbEWBCredentials.Visibility = Visibility.Hidden;
                spEWBCredentials.Visibility = Visibility.Hidden;
            }
        }

        
    }
    
}
