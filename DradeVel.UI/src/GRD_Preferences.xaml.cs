/*
 * Manages two parts of a preferences grid: the e-Invoice voucher mapping list and the GST Returns
 * online credentials, for both a single entity and a multi-entity grid. The mapping buttons open
 * wndEInvoiceFieldsMapping or call objBLPref to delete rows, and then rebuild the list with
 * BindDGVEInvMapping. Checked rows travel between methods as "id/voucherType" strings built by
 * GetMapEInvList and split back apart by edit and delete. For Returns, chkReturns chooses which
 * panel is shown. CreateReturnsCredentialsFGridColumns builds the multi-entity grid,
 * BindDGVReturnsCredentials fills it, and the CellLeave handler completes GSTINs. The handlers
 * share iCompId, sError, sVReturnsMsg and objBLPref; every handler catches its own exceptions,
 * shows them and appends them to the UI log file.
 */
using FControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DradeVel;
using System.Timers;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Focus.Common.DataStructs;
using Common = Focus.Common;




namespace DradeVel.UI
{
    public partial class grdPreferences : Grid
    {
        #region Grid e-Invoice Events

        /// <summary>
        /// Shows an information note, then opens the mapping window in create mode (true, with an
        /// empty field array). ShowDialog blocks, so BindDGVEInvMapping runs only after the window
        /// closes and any row saved there appears in the list.
        /// </summary>
        private void btnEInvVMNew_Click(object sender, RoutedEventArgs e)
        {
            // Exceptions are not rethrown: the message is shown and written to the UI log with a
            // timestamp and the handler name, the same pattern every handler here uses.
            try
            {
                FControls.FMessageBox.Show("The mandatory fields required for generating e-Invoice for the invoices to be mapped.User needs to create and map optional fields if required.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                wndEInvoiceFieldsMapping oMappingWnd = new wndEInvoiceFieldsMapping(true, new string[0]);
                oMappingWnd.ShowDialog();
                BindDGVEInvMapping();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnEInvVMNew_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the mapping window in edit mode for exactly one checked row; zero or several
        /// checked rows are refused with a message.
        /// </summary>
        private void btnEInvVMEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty grid, judged by IsEmptyFGrid on the iEInvoiceSId column, goes to the
                // "No data found" branch below.
                if (!IsEmptyFGrid("iEInvoiceSId", fgEInvoiceVMapping))
                {
                    // Counts ticks in the Selection column; only a count of exactly one reaches
                    // the edit window.
                    int iCheckedCount = GetFGridCheckBoxCheckedCount("Selection", fgEInvoiceVMapping);
                    if (iCheckedCount == 0)
                    {
                        FControls.FMessageBox.Show("Check atleast one checkbox to edit.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else if (iCheckedCount > 1)
                    {
                        FControls.FMessageBox.Show("Too many checked rows to edit. Check only one checkbox to edit.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        // When several rows are ticked, every tick is cleared so the user starts
                        // the selection again instead of unticking rows one by one.
                        ResetFGridCheckBoxCheckedRows("Selection", fgEInvoiceVMapping);
                        fgEInvoiceVMapping.Focus();
                    }
                    else
                    {
                        // With one row ticked the list holds a single "id/voucherType" entry; the
                        // Count check still guards against an empty result, in which case nothing
                        // happens.
                        List<string> lstMapEInv = GetMapEInvList("Selection", "iEInvoiceSId", "iVoucherType", fgEInvoiceVMapping);
                        if (lstMapEInv.Count > 0)
                        {
                            string sMapEInv = Convert.ToString(lstMapEInv[0]);
                            // Splitting on "/" turns an entry such as "5/20" into ["5", "20"].
                            // That array is the window's edit key, passed with false for edit
                            // mode.
                            string[] arrMapEInv = sMapEInv.Split(new string[] { "/" }, StringSplitOptions.None);
                            wndEInvoiceFieldsMapping oMappingWnd = new wndEInvoiceFieldsMapping(false, arrMapEInv);
                            oMappingWnd.ShowDialog();
                            // After the dialog closes, ticks are cleared and the grid is rebound,
                            // so the row reflects whatever the window saved.
                            ResetFGridCheckBoxCheckedRows("Selection", fgEInvoiceVMapping);
                            BindDGVEInvMapping();
                            fgEInvoiceVMapping.Focus();
                        }
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("No data found.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    fgEInvoiceVMapping.Focus();
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnEInvVMEdit_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes every ticked mapping row after a confirmation. Unlike edit, any number of ticked
        /// rows is allowed.
        /// </summary>
        private void btnEInvVMDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsEmptyFGrid("iEInvoiceSId", fgEInvoiceVMapping))
                {
                    // An empty list means nothing is ticked, which leads to the "Check atleast one
                    // checkbox" branch.
                    List<string> lstMapEInv = GetMapEInvList("Selection", "iEInvoiceSId", "iVoucherType", fgEInvoiceVMapping);
                    if (lstMapEInv.Count > 0)
                    {
                        // SelectedOption is the index of the chosen option, so "Ok" is 0 only
                        // because it is added first; reordering the AddOption calls would change
                        // which answer deletes.
                        FDtlsMessgebox oMBox = new FDtlsMessgebox();
                        oMBox.AddOption("Ok", "It will delete the selected Row");
                        oMBox.AddOption("Cancel", "Return to screen");
                        oMBox.Show("e-Invoice Mapping deletion warning!", " Would you like to delete the selected Row.", " Else Select Cancel", false, true);

                        int iRes = oMBox.SelectedOption;

                        // Any answer other than option 0 returns to the screen without a message
                        // and leaves the data untouched.
                        if (iRes == 0)
                        {
                            // Builds one comma-separated id list plus a list of voucher types. For
                            // example, entries "5/20" and "7/31" give "5,7" and [20, 31].
                            string sEInvoiceSIds = string.Empty;
                            List<int> lstVoucherTypes = new List<int>();
                            int iDelStatus;
                            for (int iIdx = 0; iIdx < lstMapEInv.Count; iIdx++)
                            {
                                string sMapEInv = lstMapEInv[iIdx].ToString();
                                string[] arrMapEInv = sMapEInv.Split(new string[] { "/" }, StringSplitOptions.None);
                                // The first id is taken as is so the list never starts with a
                                // comma.
                                if (string.IsNullOrEmpty(sEInvoiceSIds))
                                {
                                    sEInvoiceSIds = arrMapEInv[0];
                                }
                                else
                                {
                                    sEInvoiceSIds = sEInvoiceSIds + "," + arrMapEInv[0];
                                }
                                // Convert.ToInt32 throws on a non-numeric voucher type; the outer
                                // catch then reports it and nothing has been deleted yet.
                                lstVoucherTypes.Add(Convert.ToInt32(arrMapEInv[1]));
                            }
                            // One call deletes all ticked mappings by the id list; its result is
                            // kept for the success check below.
                            iDelStatus = objBLPref.DeleteEInvoiceMappingData(iCompId, sEInvoiceSIds, ref sError);
                            // Triggers are removed for each voucher type whatever the mapping
                            // delete returned, and the result of DeleteVMTriggers is not checked.
                            for (int iIdx = 0; iIdx < lstVoucherTypes.Count; iIdx++)
                            {
                                objBLPref.DeleteVMTriggers(iCompId, lstVoucherTypes[iIdx], "", -1, ref sError, "", false, true);
                            }
                            // A positive status shows success and rebinds the grid. Otherwise the
                            // business-layer error is only logged, with no message, and the grid
                            // keeps its old rows.
                            if (iDelStatus > 0)
                            {
                                FControls.FMessageBox.Show("Data deleted successfully.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                BindDGVEInvMapping();
                            }
                            else
                            {
                                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnVMDelete_Click : DeleteVoucherMappingData - " + sError);
                            }
                        }
                    }
                    else
                    {
                        FControls.FMessageBox.Show("Check atleast one checkbox to delete.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        fgEInvoiceVMapping.Focus();
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("No data found.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    fgEInvoiceVMapping.Focus();
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnEInvVMDelete_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns one "id/voucherType" string per ticked row, in row order, or an empty list. The
        /// checkbox text goes through Convert.ToBoolean, so it must read as a boolean (null gives
        /// false); other text throws to the caller's catch. The id is read as text and normalised
        /// through Convert.ToInt32, while the voucher type comes from GetValue, the stored value
        /// rather than the shown text.
        /// </summary>
        private List<string> GetMapEInvList(string checkboxPropertyName, string iEInvoiceSId, string iVoucherType, FControls.FGrid fGrid)
        {
            List<string> lstMapEInv = new List<string>();
            for (int iRow = 0; iRow < fGrid.GridRows; iRow++)
            {
                bool bChecked = Convert.ToBoolean(fGrid.GetText(iRow, checkboxPropertyName));
                if (bChecked)
                {
                    string sMapEInv = Convert.ToInt32(fGrid.GetText(iRow, iEInvoiceSId)).ToString() + "/" + Convert.ToString(fGrid.GetValue(iRow, iVoucherType));
                    lstMapEInv.Add(sMapEInv);
                }
            }
            return lstMapEInv;
        }

        /// <summary>
        /// When leaving the dispatch master picker, the two pickers are compared only if both the
        /// Shipping address and the e-Invoice Dispatch location are set to "separate master" with a
        /// selection made. Choosing the same master for both shows a message, clears the dispatch
        /// selection to 0 and puts focus back on it.
        /// </summary>
        private void foptEInvDisSeparateMaster_LostFocus(object sender, RoutedEventArgs e)
        {
            if (rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID > 0 && (rbnEInvDisSeparateMaster.IsChecked.Value && foptEInvDisSeparateMaster.SelectedID > 0))
            {
                if (foptShipAddrSeparateMaster.SelectedID == foptEInvDisSeparateMaster.SelectedID)
                {
                    FControls.FMessageBox.Show("Dispatch location is a separate master and Shipping address is a separate master in main tab must not be same, select another one.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    foptEInvDisSeparateMaster.SelectedID = 0;
                    foptEInvDisSeparateMaster.Focus1();
                }
            }
        }

        /// <summary>
        /// Confirms before a multi-entity e-Invoice credentials row is removed. On Cancel, and in
        /// the catch block, e.RowIndex is set to -1, the only value this handler writes back into
        /// the event args.
        /// </summary>
        private void fgEInvMultiEntity_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
            try
            {
                if (fgEInvMultiEntity.SelectedRowIndex != null)
                {
                    FDtlsMessgebox oMBox = new FDtlsMessgebox();
                    oMBox.AddOption("Ok", "It will delete the selected credentials");
                    oMBox.AddOption("Cancel", "Return to screen");
                    oMBox.Show("e-Invoice deletion warning! ", "Would you like to delete the selected credentials", " Else Select Cancel", false, true);

                    int iRes = oMBox.SelectedOption;

                    if (iRes == 0)
                    {
                        // Only the first selected row index is used, even when several rows are
                        // selected.
                        int iRowIdx = Convert.ToInt32(fgEInvMultiEntity.SelectedRowIndex[0]);
                        int iTagMasterId = Convert.ToInt32(fgEInvMultiEntity.GetValue(iRowIdx, "sMETagId"));
                        string sEInvEnableStatus = Convert.ToString(fgEInvMultiEntity.GetText(iRowIdx, "sEInvEnableStatus"));
                        // A blank status counts as "Unmatched". Such rows, and rows with no tag
                        // master, get a message and return early without changing e.RowIndex.
                        if (string.IsNullOrWhiteSpace(sEInvEnableStatus))
                        {
                            sEInvEnableStatus = "Unmatched";
                        }

                        if (iTagMasterId <= 0)
                        {
                            FControls.FMessageBox.Show("Tag Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        if (sEInvEnableStatus == "Unmatched")
                        {
                            FControls.FMessageBox.Show("Delete allowed for status matched credentials.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        string sDelError = string.Empty;
                        // Credentials are deleted by tag master id with 0 as the first argument.
                        // The status and sDelError are not inspected here.
                        int iDelStatus = objBLPref.DeleteEInvoiceCredentials(0, iTagMasterId, ref sDelError);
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
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] fgEInvMultiEntity_RowDeleting : " + ex.Message);
                e.RowIndex = -1;
            }
        }

        #endregion

        #region Grid Returns Events

        /// <summary>
        /// While Returns is checked, a panel is shown only when objGSTPref exists with iCDId &gt;
        /// 0; otherwise visibility is left as it was. The multi-entity panel needs the multi-entity
        /// box checked and a master chosen, and its grid columns are rebuilt each time this runs.
        /// Unchecking hides both panels.
        /// </summary>
        private void chkReturns_Checked(object sender, RoutedEventArgs e)
        {
            if (chkReturns.IsChecked.Value)
            {
                if (objGSTPref != null && objGSTPref.iCDId > 0)
                {
                    if (chkMultiEntity.IsChecked.Value && foptMultiEntity.SelectedID > 0)
                    {
                        spReturnsSingleEntity.Visibility = Visibility.Collapsed;
                        spReturnsMultiEntity.Visibility = Visibility.Visible;
                        CreateReturnsCredentialsFGridColumns();
                    }
                    else
                    {
                        spReturnsSingleEntity.Visibility = Visibility.Visible;
                        spReturnsMultiEntity.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                spReturnsSingleEntity.Visibility = Visibility.Collapsed;
                spReturnsMultiEntity.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clears and rebuilds the five columns of the multi-entity Returns grid. The column names
        /// sMETagId, sGSTIN, sGSTUsername, sGSTEnableStatus and ValidateReturns are the keys that
        /// the CellLeave, bind and row-delete code read and write, so renaming one here breaks
        /// them.
        /// </summary>
        private void CreateReturnsCredentialsFGridColumns()
        {
            try
            {
                fgReturnsMultiEntity.Columns.Clear();
                GridColumnDetails oGCD = null;
                // The name column autocompletes from the view "vmCore_" + sMultiEntityTagName,
                // shows sName and stores iMasterId. The filter leaves out iStatus 1 and 5 and
                // keeps only iTreeId 0. MandatoryFields "GSTIN" is what GetMandatoryValues later
                // reads in CellLeave.
                oGCD = new FControls.GridColumnDetails
                {
                    HeaderText = "Name",
                    DataPropertyname = "sMETagId",
                    Name = "sMETagId",
                    DataType = FControls.ColumnDataType.Integer,
                    ColumnType = GridColumnType.Autocompletion,
                    OptType = Common.DataStructs.OptionControlType.Text,
                    TableView = string.Format("vmCore_{0}", sMultiEntityTagName),
                    Filter = "(iStatus <> 1 and iStatus <> 5) and iTreeId = 0",
                    DisplayColumn = "sName",
                    PrimaryColumn = "iMasterId",
                    MandatoryFields = "GSTIN",
                    Width = 180,
                    ReadOnly = false,
                    Hidden = false
                };
                fgReturnsMultiEntity.AddColumnToGrid(oGCD);


                // Read-only GSTIN, filled by CellLeave after a master is picked or by
                // BindDGVReturnsCredentials.
                oGCD = new FControls.GridColumnDetails
                {
                    HeaderText = "GSTIN",
                    DataPropertyname = "sGSTIN",
                    Name = "sGSTIN",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    Hidden = false,
                    DataType = ColumnDataType.String,
                    Width = 140,

                };
                fgReturnsMultiEntity.AddColumnToGrid(oGCD);


                // The only user-editable text column; the asterisk in the header marks it as
                // required.
                oGCD = new FControls.GridColumnDetails
                {
                    HeaderText = "GST Username *",
                    DataPropertyname = "sGSTUsername",
                    Name = "sGSTUsername",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = false,
                    DataType = ColumnDataType.String,
                    Width = 200,

                };
                fgReturnsMultiEntity.AddColumnToGrid(oGCD);

                // Read-only status. Bind sets it to "Matched", and the row-delete handler treats a
                // blank value as "Unmatched".
                oGCD = new FControls.GridColumnDetails
                {
                    HeaderText = "Status",
                    DataPropertyname = "sGSTEnableStatus",
                    Name = "sGSTEnableStatus",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    Hidden = false,
                    DataType = ColumnDataType.String,
                    Width = 100,

                };
                fgReturnsMultiEntity.AddColumnToGrid(oGCD);


                // Button column whose caption CellLeave sets to "VALIDATE" once a GSTIN is known
                // and clears otherwise.
                oGCD = new FControls.GridColumnDetails
                {
                    HeaderText = "",
                    DataPropertyname = "ValidateReturns",
                    Name = "ValidateReturns",
                    ColumnType = GridColumnType.Button,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Center,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 100,
                };
                fgReturnsMultiEntity.AddColumnToGrid(oGCD);


                fgReturnsMultiEntity.AllowUserToAddRows = true;
                fgReturnsMultiEntity.AllowUserToDeleteRows = true;
                fgReturnsMultiEntity.CellSelection = true;
                fgReturnsMultiEntity.RowHeaderVisible = true;
                fgReturnsMultiEntity.ShowSerialNumber = true;
                fgReturnsMultiEntity.AlternateRowsBackColor = Brushes.Beige;
                // The grid starts with 12 rows.
                fgReturnsMultiEntity.GridRows = 12;

                fgReturnsMultiEntity.DataBind();
                fgReturnsMultiEntity.Focus();
                // Unsubscribing before subscribing keeps a single CellLeave handler attached, even
                // though this method runs on every Returns check and on every bind.
                fgReturnsMultiEntity.CellLeave -= FgReturnsMultiEntity_CellLeave;
                fgReturnsMultiEntity.CellLeave += FgReturnsMultiEntity_CellLeave;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] CreateReturnsCredentialsFGridColumns : " + ex.Message);
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Only leaving the sMETagId column does any work. sVReturnsMsg holds the last message
        /// shown and is compared before each message box; it is cleared each time the tag cell is
        /// left.
        /// </summary>
        private void FgReturnsMultiEntity_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRowIndex = e.RowIndex;
                int iColIndex = e.ColumnIndex;

                if (e.ColumnName == "sMETagId")
                {
                    sVReturnsMsg = "";
                }

                if (e.ColumnName == "sMETagId")
                {
                    // An empty or non-positive tag id clears the username and, if the message
                    // guard allows, shows the error and clears the tag, GSTIN and button caption.
                    if (string.IsNullOrEmpty(Convert.ToString(fgReturnsMultiEntity.GetValue(iRowIndex, "sMETagId"))) || !(Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRowIndex, "sMETagId")) > 0))
                    {
                        fgReturnsMultiEntity.SetCellText(iRowIndex, "sGSTUsername", "");
                        string sMessage = "Select Onilne Returns Master Name.";
                        if (sVReturnsMsg != sMessage && sVReturnsMsg != "GSTIN can not be empty for selected master.")
                        {
                            FControls.FMessageBox.Show(sMessage, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            sVReturnsMsg = sMessage;
                            fgReturnsMultiEntity.SetCellText(iRowIndex, iColIndex, "", true);
                            fgReturnsMultiEntity.SetCellText(iRowIndex, "sGSTIN", "");
                            fgReturnsMultiEntity.SetCellText(iRowIndex, "ValidateReturns", "");
                            fgReturnsMultiEntity.Focus();

                        }
                    }
                    else
                    {
                        // The GSTIN is first taken from the autocompletion row's mandatory GSTIN
                        // field. If that is blank, it is looked up through the business layer for
                        // this tag under the selected multi-entity master; the group flag and
                        // turnover out-values are ignored.
                        string sGSTIN = Convert.ToString(fgReturnsMultiEntity.GetMandatoryValues("sMETagId", iRowIndex, "GSTIN", 0));
                        if (string.IsNullOrWhiteSpace(sGSTIN))
                        {
                            int iTagMasterId = Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRowIndex, "sMETagId"));
                            decimal dAggregateTurnOverLFY = 0;
                            decimal dAggregateTurnOverAprJun = 0;
                            bool bGroup = true;
                            sGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, foptMultiEntity.SelectedID, iTagMasterId, ref bGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);
                        }
                        // Still no GSTIN: the tag is reset to 0 and the GSTIN and button caption
                        // are cleared, so the row cannot be validated.
                        if (string.IsNullOrWhiteSpace(sGSTIN))
                        {
                            string sMessage = "GSTIN can not be empty for selected master.";
                            if (sVReturnsMsg != sMessage && sVReturnsMsg != "Select Onilne e-Invoice Master Name.")
                            {
                                FControls.FMessageBox.Show(sMessage, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                sVReturnsMsg = sMessage;
                                fgReturnsMultiEntity.SetCellText(iRowIndex, "sMETagId", 0);
                                fgReturnsMultiEntity.SetCellText(iRowIndex, "sGSTIN", "");
                                fgReturnsMultiEntity.SetCellText(iRowIndex, "ValidateReturns", "");
                                fgReturnsMultiEntity.Focus();
                            }
                        }
                        else
                        {
                            // A found GSTIN is shown and the button gets its "VALIDATE" caption.
                            fgReturnsMultiEntity.SetCellText(iRowIndex, "sGSTIN", sGSTIN);
                            fgReturnsMultiEntity.SetCellText(iRowIndex, "ValidateReturns", "VALIDATE");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] FgReturnsMultiEntity_CellLeave : " + ex.Message);
            }

        }

        /// <summary>
        /// Rebuilds the columns and fills them with the saved credentials for objGSTPref.iTag under
        /// a wait cursor, so objGSTPref must be set before this is called. Every loaded row is
        /// marked "Matched", which is the status the row-delete handler requires.
        /// </summary>
        private void BindDGVReturnsCredentials()
        {
            try
            {
                using (OverrideCursor oLoad = new OverrideCursor(Cursors.Wait))
                {
                    CreateReturnsCredentialsFGridColumns();
                    // The result is kept in the shared field lstReturnsOnlineExistsData. A null
                    // result is only logged; an empty list leaves the fresh grid blank.
                    lstReturnsOnlineExistsData = objBLPref.GetReturnsCredentials(iCompId, objGSTPref.iTag, ref sError);
                    if (lstReturnsOnlineExistsData != null)
                    {
                        if (lstReturnsOnlineExistsData.Count() > 0)
                        {
                            int iRw = 0;
                            foreach (var oMultiEntityCreds in lstReturnsOnlineExistsData)
                            {
                                // Rows 0–4 are written in place, and from the sixth entry on a row
                                // is appended first. For example, 7 entries fill rows 0–4 directly
                                // and call AddRowToGrid before rows 5 and 6.
                                if (iRw > 4)
                                {
                                    fgReturnsMultiEntity.AddRowToGrid();
                                }
                                fgReturnsMultiEntity.SetCellText(iRw, "sMETagId", Convert.ToInt32(oMultiEntityCreds.iTagMasterId));
                                fgReturnsMultiEntity.SetCellText(iRw, "sGSTUsername", Convert.ToString(oMultiEntityCreds.sGSTUserName));
                                fgReturnsMultiEntity.SetCellText(iRw, "sGSTIN", Convert.ToString(oMultiEntityCreds.sGSTIN));
                                fgReturnsMultiEntity.SetCellText(iRw, "sGSTEnableStatus", "Matched");
                                iRw += 1;
                            }
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindDGVReturnsCredentials : GetMETagEInvMastersData - " + sError);
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindDGVReturnsCredentials : " + ex.Message);
            }
        }

        /// <summary>
        /// Same confirmation flow as the e-Invoice row delete, applied to Returns credentials. On
        /// Cancel or an exception, e.RowIndex is set to -1.
        /// </summary>
        private void fgReturnsMultiEntity_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {
            try
            {
                if (fgReturnsMultiEntity.SelectedRowIndex != null)
                {
                    FDtlsMessgebox oMBox = new FDtlsMessgebox();
                    oMBox.AddOption("Ok", "It will delete the selected credentials");
                    oMBox.AddOption("Cancel", "Return to screen");
                    oMBox.Show("Returns deletion warning! ", "Would you like to delete the selected credentials", " Else Select Cancel", false, true);

                    int iRes = oMBox.SelectedOption;

                    if (iRes == 0)
                    {
                        // Only the first selected row is considered. A missing tag or a
                        // blank/"Unmatched" status returns early with a message.
                        int iRowIdx = Convert.ToInt32(fgReturnsMultiEntity.SelectedRowIndex[0]);
                        int iTagMasterId = Convert.ToInt32(fgReturnsMultiEntity.GetValue(iRowIdx, "sMETagId"));
                        string sGSTEnableStatus = Convert.ToString(fgReturnsMultiEntity.GetText(iRowIdx, "sGSTEnableStatus"));
                        if (string.IsNullOrWhiteSpace(sGSTEnableStatus))
                        {
                            sGSTEnableStatus = "Unmatched";
                        }

                        if (iTagMasterId <= 0)
                        {
                            FControls.FMessageBox.Show("Tag Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        if (sGSTEnableStatus == "Unmatched")
                        {
                            FControls.FMessageBox.Show("Delete allowed for status matched credentials.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        // This local sError shadows the shared field, so the field keeps its
                        // previous value.
                        string sError = string.Empty;
                        // Deletes by tag master id with 0 as the company argument, the reverse of
                        // btnReturnsDelete_Click, which passes the company id and tag 0. The
                        // result is not checked.
                        int iDelStatus = objBLPref.DeleteReturnsCredentials(0, iTagMasterId, ref sError);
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
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] fgReturnsMultiEntity_RowDeleting : " + ex.Message);
                e.RowIndex = -1;
            }
        }

        /// <summary>
        /// Single-entity Returns validation. A blank username is refused. Otherwise the username is
        /// trimmed back into its box, taxpayer details are saved, and the credentials (tag 0, the
        /// company GSTIN box, the username) are checked with ValidateGSTRCredentials.
        /// </summary>
        private void btnReturnsValidate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ftxtReturnsUsername.Text))
                {
                    using (OverrideCursor oLoad = new OverrideCursor(Cursors.Wait))
                    {
                        ftxtReturnsUsername.Text = ftxtReturnsUsername.Text.Trim();
                        string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                        // The version sent along is the file version of the running assembly's
                        // file on disk.
                        System.Reflection.Assembly oAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                        FileVersionInfo oVersionInfo = FileVersionInfo.GetVersionInfo(oAssembly.Location);
                        string sVersion = oVersionInfo.FileVersion;
                        // Taxpayer details are saved before validation, so they are stored even
                        // when validation then fails.
                        SaveTaxpayerdetails(sCompanyCode, sVersion);
                        TelbeDex.ReturnsCredentials oCredentials = new TelbeDex.ReturnsCredentials();
                        oCredentials.iTagMasterId = 0;
                        oCredentials.sGSTIN = ftxtCompGSTIN.Text;
                        oCredentials.sGSTUserName = ftxtReturnsUsername.Text;
                        string sValidateMsg = string.Empty;
                        int iValidateStatus = 0;
                        bool bValid = ValidateGSTRCredentials(oCredentials, sCompanyCode, ref iValidateStatus, ref sValidateMsg);
                        // On success the credentials are saved. Only a positive save status swaps
                        // the Validate button for Delete, but the success message is shown either
                        // way.
                        if (bValid)
                        {
                            sError = string.Empty;
                            int iSaveStatus = objBLPref.SaveReturnsCredentials(iCompId, oCredentials, ref sError);
                            if (iSaveStatus > 0)
                            {
                                btnReturnsValidate.Visibility = Visibility.Collapsed;
                                btnReturnsDelete.Visibility = Visibility.Visible;
                                btnReturnsDelete.IsEnabled = true;
                            }
                            FControls.FMessageBox.Show("GST Returns online credentials successfully validated.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else if (iValidateStatus == 0)
                        {
                            FControls.FMessageBox.Show(sValidateMsg, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else if (!string.IsNullOrWhiteSpace(sValidateMsg))
                        {
                            FControls.FMessageBox.Show("GST Returns online credentials validate failed - " + sValidateMsg, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else
                        {
                            FControls.FMessageBox.Show("Provide valid credentials as created by you for enabling GST Returns online integration for Almeno Landatix as your GSP on the GST portal.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
                else
                {
                    FControls.FMessageBox.Show("User Name is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnReturnsValidate_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the single-entity Returns credentials by company id with tag 0. A blank username
        /// box makes the click do nothing, with no message.
        /// </summary>
        private void btnReturnsDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ftxtReturnsUsername.Text))
                {
                    using (OverrideCursor oLoad = new OverrideCursor(Cursors.Wait))
                    {
                        // The confirmation is asked inside the wait-cursor scope. Only "Yes"
                        // proceeds.
                        if (FControls.FMessageBox.Show("Are you sure you want to delete?", "Almeno8GST", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            sError = string.Empty;
                            int iDelStatus = objBLPref.DeleteReturnsCredentials(iCompId, 0, ref sError);
                            // A positive status clears the username and swaps the Delete button
                            // back to Validate. Any other status leaves the screen unchanged with
                            // no message.
                            if (iDelStatus > 0)
                            {
                                ftxtReturnsUsername.Text = "";
                                btnReturnsValidate.Visibility = Visibility.Visible;
                                btnReturnsValidate.IsEnabled = true;
                                btnReturnsDelete.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnReturnsDelete_Click : " + ex.Message);
            }
        }

        #endregion


    }

}
