/*
 * Supports an e-way bill popup window: it copies ship-to and dispatch-from address values into the
 * form according to a numeric transaction type, lays out a read-only item grid and fills it row by
 * row from body lines, and handles closing the window and sending an SMS. BindEWayBillFGrid calls
 * CreateColumnsForEWayBillFGrid before writing any cells, so each bind starts from a freshly built
 * grid. The SMS handler reads the objBLGen and objEWBHeader fields of the class but does not set
 * them. The two binding methods and the column setup catch every exception, write it with a
 * timestamp to a log file and show it in a message box instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DradeVel.BL;
using FControls;
using DradeVel.DataStructs;
using static Focus.Common.DataStructs.FConvert;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEWayBillPopup.xaml
    /// </summary>
    public partial class wndEWayBillPopup : FPopupWindow
    {
        #region Private & Public methods

        /// <summary>
        /// Changes nothing unless the record has a positive iId, so the address controls keep their
        /// current values in that case. Type 2 fills ship-to and clears dispatch-from, type 3 does
        /// the reverse, type 4 fills both, and any other type clears both. For example, type 3 with
        /// iDispatchFromState 5 selects state 5 in the dispatch list and resets the ship-to state
        /// to 0.
        /// </summary>
        private void BindEWBTransactionType(int iTransactionType, EWBTransactionType _EWBTransactionType)
        {
            try
            {
                if (_EWBTransactionType.iId > 0)
                {
                    if (iTransactionType == 2)
                    {
                        fOptShipToState.SelectedID = _EWBTransactionType.iShipToState;
                        ftxtShipToCity.Text = _EWBTransactionType.sShipToCity;
                        ftxtShipToPIN.Text = _EWBTransactionType.sShipToPin;

                        // Clearing the dispatch side keeps values left by an earlier type 3 or 4
                        // binding from staying on screen next to the new ship-to data.
                        fOptDispatchFromState.SelectedID = 0;
                        ftxtDispatchFromCity.Text = "";
                        ftxtDispatchFromPIN.Text = "";
                    }
                    else if (iTransactionType == 3)
                    {
                        fOptShipToState.SelectedID = 0;
                        ftxtShipToCity.Text = "";
                        ftxtShipToPIN.Text = "";

                        fOptDispatchFromState.SelectedID = _EWBTransactionType.iDispatchFromState;
                        ftxtDispatchFromCity.Text = _EWBTransactionType.sDispatchFromCity;
                        ftxtDispatchFromPIN.Text = _EWBTransactionType.sDispatchFromPin;
                    }
                    else if(iTransactionType == 4)
                    {
                        fOptShipToState.SelectedID = _EWBTransactionType.iShipToState;
                        ftxtShipToCity.Text = _EWBTransactionType.sShipToCity;
                        ftxtShipToPIN.Text = _EWBTransactionType.sShipToPin;

                        fOptDispatchFromState.SelectedID = _EWBTransactionType.iDispatchFromState;
                        ftxtDispatchFromCity.Text = _EWBTransactionType.sDispatchFromCity;
                        ftxtDispatchFromPIN.Text = _EWBTransactionType.sDispatchFromPin;
                    }
                    else
                    {
                        // Types other than 2, 3 and 4 reach this branch and blank both address
                        // groups.
                        fOptShipToState.SelectedID = 0;
                        ftxtShipToCity.Text = "";
                        ftxtShipToPIN.Text = "";

                        fOptDispatchFromState.SelectedID = 0;
                        ftxtDispatchFromCity.Text = "";
                        ftxtDispatchFromPIN.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so the caller goes on with whatever controls
                // were already assigned before the failure.
                LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEWayBillPopup] BindEWBTransactionType : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds the grid's column set from scratch on each call, so repeated binds do not
        /// duplicate columns. Each column's Name is the key that BindEWayBillFGrid passes to
        /// SetCellText, so renaming a column here means changing those calls too. Every column is
        /// read-only text, including the numeric ones, because values arrive as preformatted
        /// strings.
        /// </summary>
        private void CreateColumnsForEWayBillFGrid()
        {
            try
            {
                fgEWayBill.Columns.Clear();

                FControls.GridColumnDetails tempColumn = null;
                tempColumn = new FControls.GridColumnDetails() { HeaderText = "HSN", DataPropertyname = "sHSN", Name = "sHSN", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left, DataType = ColumnDataType.Text, ReadOnly = true, Width = 120 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "Quantity", DataPropertyname = "dQuantity", Name = "dQuantity", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Width = 100 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "Units", DataPropertyname = "sUnits", Name = "sUnits", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left, DataType = ColumnDataType.Text, ReadOnly = true, Width = 120 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                // Rate is hidden but still filled during binding, so its value stays in the row
                // without being displayed.
                tempColumn = new FControls.GridColumnDetails() { HeaderText = "Rate", DataPropertyname = "dRate", Name = "dRate", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Hidden = true, Width = 80 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "Taxable Value", DataPropertyname = "dTaxableValue", Name = "dTaxableValue", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Width = 150 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "CGST", DataPropertyname = "dCGST", Name = "dCGST", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Width = 100 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "SGST", DataPropertyname = "dSGST", Name = "dSGST", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Width = 100 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "IGST", DataPropertyname = "dIGST", Name = "dIGST", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Width = 100 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                tempColumn = new FControls.GridColumnDetails() { HeaderText = "Cess", DataPropertyname = "dCess", Name = "dCess", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right, DataType = ColumnDataType.Text, ReadOnly = true, Width = 100 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                // Hidden column that keeps each row's header id alongside the visible item data.
                tempColumn = new FControls.GridColumnDetails() { HeaderText = "iHeaderId", DataPropertyname = "iHeaderId", Name = "iHeaderId", ColumnType = GridColumnType.TextBlock, ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left, DataType = ColumnDataType.Text, ReadOnly = true, Hidden = true, Width = 20 };
                fgEWayBill.AddColumnToGrid(tempColumn);

                fgEWayBill.AllowUserToAddRows = true;
                fgEWayBill.AllowUserToDeleteRows = false;
                fgEWayBill.CellSelection = true;
                fgEWayBill.RowHeaderVisible = true;
                fgEWayBill.ShowSerialNumber = true;
                fgEWayBill.ShowCheckBox = true;
                fgEWayBill.DonotAllowToInsertRow = true;
                fgEWayBill.AlternateRowsBackColor = Brushes.Beige;
                fgEWayBill.GridRows = 18;
                // DataBind runs only after all columns and grid options are set, so the grid is
                // built with the final layout.
                fgEWayBill.DataBind();
                fgEWayBill.Focus();
            }
            catch (Exception ex)
            {
                LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The wait cursor is shown for the whole rebuild and restored when the using block exits,
        /// even if an exception is thrown. An empty list leaves only the newly built columns. A
        /// null list fails on Count, and that exception is logged and shown by the catch below.
        /// </summary>
        private void BindEWayBillFGrid(List<EWayBillBody> lstBodyTemp)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    CreateColumnsForEWayBillFGrid();

                    if (lstBodyTemp.Count > 0)
                    {
                        for (int iRows = 0; iRows < lstBodyTemp.Count; iRows++)
                        {
                            // Items with index 0 to 8 are written without adding a row first; from
                            // the tenth item onward a row is appended before its cells are set.
                            if (iRows > 8)
                                fgEWayBill.AddRowToGrid();

                            fgEWayBill.SetCellText(iRows, "sHSN", lstBodyTemp[iRows].sHSN);
                            // Amounts are written with two decimals in invariant culture, so 12.5
                            // appears as "12.50" with a period whatever the user's regional
                            // settings.
                            fgEWayBill.SetCellText(iRows, "dQuantity", Convert.ToDecimal(lstBodyTemp[iRows].dQuantity).ToString("F02", CultureInfo.InvariantCulture));
                            fgEWayBill.SetCellText(iRows, "sUnits", lstBodyTemp[iRows].sUnits);
                            fgEWayBill.SetCellText(iRows, "dRate", Convert.ToDecimal(lstBodyTemp[iRows].dRate).ToString("F02", CultureInfo.InvariantCulture));
                            fgEWayBill.SetCellText(iRows, "dTaxableValue", Convert.ToDecimal(lstBodyTemp[iRows].dTaxableValue).ToString("F02", CultureInfo.InvariantCulture));

                            // If either the CGST or the SGST rate lies between 0.12 and 0.13
                            // inclusive, both columns show the literal "0.125", because
                            // two-decimal formatting cannot show that value exactly. For example,
                            // CGST 0.125 with SGST 0 still puts "0.125" in both columns.
                            if ((lstBodyTemp[iRows].dCGSTRate >= (decimal)0.12 && lstBodyTemp[iRows].dCGSTRate <= (decimal)0.13) ||
                                (lstBodyTemp[iRows].dSGSTRate >= (decimal)0.12 && lstBodyTemp[iRows].dSGSTRate <= (decimal)0.13))
                            {
                                fgEWayBill.SetCellText(iRows, "dCGST", "0.125");
                                fgEWayBill.SetCellText(iRows, "dSGST", "0.125");
                            }
                            else
                            {
                                fgEWayBill.SetCellText(iRows, "dCGST", Convert.ToDecimal(lstBodyTemp[iRows].dCGSTRate).ToString("F02", CultureInfo.InvariantCulture));
                                fgEWayBill.SetCellText(iRows, "dSGST", Convert.ToDecimal(lstBodyTemp[iRows].dSGSTRate).ToString("F02", CultureInfo.InvariantCulture));
                            }

                            fgEWayBill.SetCellText(iRows, "dIGST", Convert.ToDecimal(lstBodyTemp[iRows].dIGSTRate).ToString("F02", CultureInfo.InvariantCulture));
                            fgEWayBill.SetCellText(iRows, "dCess", Convert.ToDecimal(lstBodyTemp[iRows].dCessRate).ToString("F02", CultureInfo.InvariantCulture));
                            // The header id is written as a plain integer string with no decimals.
                            fgEWayBill.SetCellText(iRows, "iHeaderId", Convert.ToInt32(lstBodyTemp[iRows].iHeaderId).ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindEWayBillFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Only the Escape key closes the window; other keys are left alone and the event is not
        /// marked handled.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The checks run in a fixed order: URL, then mobile number, then message text. The first
        /// empty value is reported and no SMS is attempted.
        /// </summary>
        private void btnSendSMS_Click(object sender, RoutedEventArgs e)
        {
            string url = objBLGen.SMSUrl();

            if (string.IsNullOrEmpty(url))
            {
                FMessageBox.Show("SMS URL can not be empty (Define URL in configuration settings).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (string.IsNullOrEmpty(objEWBHeader.Mobile))
            {
                FMessageBox.Show("Mobile number can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (string.IsNullOrEmpty(objEWBHeader.SMSMessage))
            {
                FMessageBox.Show("SMS message can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // A success message appears only when the send returns true; a false result closes
                // the handler with no message shown here.
                bool IsSuccess = objBLGen.SendGSTSMS(url, objEWBHeader.Mobile, objEWBHeader.SMSMessage);

                if (IsSuccess)
                {
                    FMessageBox.Show("E-Way bill generated and sms sent successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        #endregion
    }
}
