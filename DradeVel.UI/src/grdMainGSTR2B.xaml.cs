/*
 * Builds and drives the setup parts of a GSTR2B screen. It defines the columns of six ITC summary
 * FGrids and seven WPF detail DataGrids, and wires a header check box that selects or clears every
 * row. It also switches the period inputs between month, quarter and date range, checks the files
 * the user picks, and lays out two ribbon toolbars. The column helpers clear and rebuild each
 * grid's columns, so they have to run before the grids are filled; the detail grids bind by the
 * property names set here. State is shared through the designer controls and fields of the partial
 * class such as iCompId, objPref and sError, and each method catches its own errors, shows them in
 * an FMessageBox and mostly appends them to Focus8GSTUI.log.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2B.xaml
    /// </summary>
    
    public partial class grdMainGSTR2B : Grid
    {
        /// <summary>
        /// Shows or hides the status message, the percent label and the progress bar as one group;
        /// Hidden keeps their layout space, so the rest of the screen does not shift when they
        /// appear or disappear.
        /// </summary>
        private void StatusBarVisibilty(bool bHidden)
        {
            if (bHidden)
            {
                lblStausMsg.Visibility = Visibility.Hidden;
                lblStausPercent.Visibility = Visibility.Hidden;
                pbStatus.Visibility = Visibility.Hidden;

            }
            else
            {
                lblStausMsg.Visibility = Visibility.Visible;
                lblStausPercent.Visibility = Visibility.Visible;
                pbStatus.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Writes the raw value into the bar and, with a percent sign, into the label; no rounding
        /// is applied, so 42.5 shows as "42.5%" in the current culture's number format.
        /// </summary>
        private void SetProgressBarValue(double dProgress)
        {
            // Sets the value directly as well as inside the dispatcher call below; a direct set
            // only works from the thread that owns the bar.
            pbStatus.Value = dProgress;
            // Invoke is synchronous, and at Background priority the dispatcher first handles
            // queued work of higher priority such as layout and rendering, so the bar and label
            // get a chance to repaint while a long job keeps the UI thread busy.
            pbStatus.Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
            {
                pbStatus.Value = dProgress;
                lblStausPercent.Content = dProgress.ToString() + "%";
            }));
        }

        #region Create Columns for FGrids

        /// <summary>
        /// To Bind Tags Entities to Multi Entity Tags
        /// </summary>
        private void BindOptTags()
        {
            // Loads tag metadata for the company and the preferred tag, then points the
            // multi-entity tag picker at that tag's table for the current year and labels it with
            // the tag's master name.
            try
            {
                // The year id becomes part of the table name, so the picker reads the table for
                // one year only.
                int iYearid = GetiYearID.iYearID;
                // sError is passed by ref and filled by the business layer; a null list counts as
                // failure, and sError is then what gets logged and shown.
                var lstTagDetails = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (lstTagDetails != null)
                {
                    // An empty list leaves the picker and its label in whatever state they already
                    // had, with no message.
                    if (lstTagDetails.Count() > 0)
                    {
                    foptMultyEntiyTag.IsEnabled = true;
                    lblMultyentity.IsEnabled = true;
                    // Only the first returned tag is used; a TableName of "T" with year id 3 gives
                    // the view "T_3".
                    foptMultyEntiyTag.TableView = string.Format(lstTagDetails[0].TableName + "_" + iYearid);
                    // Rows whose iStatus is 1 or 5 are left out of the picker.
                    foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5)");
                    lblMultyentity.Content = lstTagDetails[0].MasterName;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2B] BindOptTags : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2B] BindOptTags : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// To Create  ITCAvl-Columns for FGV
        /// </summary>
        private void CreatingITCFGV(FGrid _FGrid)
        {
            // Rebuilds the given FGrid with ten read-only columns: a serial number, a heading, and
            // for each of IGST, CGST, SGST and Cess a pair of Accounts and GSTR2B amounts side by
            // side.
            try
            {
                // Clearing first makes the method repeatable, so calling it twice on the same grid
                // does not duplicate columns.
                _FGrid.Columns.Clear();
                if(_FGrid.GridRows>0)
                {
                    _FGrid.Columns.Clear();
                }
                GridColumnDetails ClDetails = null;
                // The DataPropertyname values here (SlNo, Heading, AcctsIGST, JSONIGST and so on)
                // are the names the row data must supply for each column to show a value.
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "S.No",
                    DataPropertyname = "SlNo",
                    Name = "SlNo",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 50,
                };
                _FGrid.AddColumnToGrid(ClDetails);

                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "Heading",
                    DataPropertyname = "Heading",
                    Name = "Heading",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 280

                };
                _FGrid.AddColumnToGrid(ClDetails);
                // Amount columns are Decimal and right-aligned so figures line up; each tax
                // appears as an Accounts column followed by its GSTR2B column for direct
                // comparison.
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "IGST Accounts",
                    DataPropertyname = "AcctsIGST",
                    Name = "AcctsIGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120
                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "IGST GSTR2B",
                    DataPropertyname = "JSONIGST",
                    Name = "JSONIGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120
                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "CGST Accounts",
                    DataPropertyname = "AcctsCGST",
                    Name = "AcctsCGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120

                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "CGST GSTR2B",
                    DataPropertyname = "JSONCGST",
                    Name = "JSONCGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120

                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "SGST Accounts",
                    DataPropertyname = "AcctsSGST",
                    Name = "AcctsSGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120

                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "SGST GSTR2B",
                    DataPropertyname = "JSONSGST",
                    Name = "JSONSGST",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120

                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "Cess Accounts",
                    DataPropertyname = "AcctsCess",
                    Name = "AcctsCess",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 120
                };
                _FGrid.AddColumnToGrid(ClDetails);
                ClDetails = new GridColumnDetails()
                {
                    HeaderText = "Cess GSTR2B",
                    DataPropertyname = "JSONCess",
                    Name = "JSONCess",
                    ColumnType = GridColumnType.TextBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    ReadOnly = true,
                    Width = 100
                };
                _FGrid.AddColumnToGrid(ClDetails);

                // Users cannot add or delete rows, so the grid shows only what code binds to it.
                _FGrid.AllowUserToAddRows = false;
                _FGrid.AllowUserToDeleteRows = false;
                _FGrid.CellSelection = true;
                _FGrid.RowHeaderVisible = false;
                _FGrid.ShowSerialNumber = false;
                _FGrid.AlternateRowsBackColor = Brushes.Beige;
                // The row count is reset to zero before DataBind, so the grid starts empty with
                // only its headers until data is loaded.
                _FGrid.GridRows = 0;
                _FGrid.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [wndReconciliationSettings] CreatingFGV : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Applies the same ITC column layout to all six summary grids; CreatingITCFGV catches its
        /// own errors, so a failure on one grid does not stop the others from being built.
        /// </summary>
        private void CreateColumnsforITCReports()
        {
            try
            {
                CreatingITCFGV(fgITCAvblColumns);
                CreatingITCFGV(fgITCNotAvblColumns);
                CreatingITCFGV(fgITCAvailablePartA);
                CreatingITCFGV(fgITCAvailablePartB);
                CreatingITCFGV(fgITCNotAvailablePartA);
                CreatingITCFGV(fgITCNotAvailablePartB);

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2B] CreateColumnsforDataGridViews : " + ex.Message);

            }
        }
        /// <summary>
        /// Gives all seven detail DataGrids one shared column list, then trims the tab headers.
        /// </summary>
        private void CreateColumnsforDetailsReports()
        {
            try
            {
                // Order matters: DGVCreation adds columns in this order after its check box column
                // and freezes the first seven by position, so inserting a name before Bill Date
                // changes which columns stay pinned. Each name also becomes a binding path, so a
                // new entry needs a matching property on the row items.
                List<string> lstCol = new List<string>() { "SlNo", "Voucher Type", "Voucher No", "Voucher Date", "Bill No", "Bill Date", "GSTIN", "Vendor", "Business Type", "Inv Value", "Taxable Value", "CGST", "SGST", "IGST", "Cess",
                    "RevChrg", "ITC Avbl", "Status", "Action", "Type of Voucher", "Remarks", "Mismatch Reason", "VType", "JsonBillNo", "Return Period", "CustomerVendorEMail",
                    "bGSTNColor","bBillNoColor","bBillDateColor","bTaxableColor", "bCGSTColor", "bSGSTColor", "bIGSTColor","bCessColor","bInvValueColor","bDiffMonthColor"};
               
                DGVCreation(dgMatchedData, lstCol);
                DGVCreation(dgPartialMatchedData, lstCol);
                DGVCreation(dgProbablematchedData, lstCol);
                DGVCreation(dgMismatchedData, lstCol);
                DGVCreation(dgNotAvblInACData, lstCol);
                DGVCreation(dgAvblInACData, lstCol);
                DGVCreation(dgOthersData, lstCol);


                // Cuts each tab header at its first "(", so "Matched (12)" becomes "Matched " with
                // the space before the bracket kept; a header without "(" is left alone. The cast
                // expects every tab item to be a HeaderedContentControl.
                for (int i = 0; i < tcDetailsReportGrids.Items.Count; i++)
                {
                    string sData = Convert.ToString(((HeaderedContentControl)tcDetailsReportGrids.Items[i]).Header);
                    if (sData.Contains("("))
                    {
                        sData = sData.Substring(0, sData.IndexOf('('));
                        ((HeaderedContentControl)tcDetailsReportGrids.Items[i]).Header = sData;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2B] CreateColumnsforDataGridViews : " + ex.Message);
            }

        }


        /// <summary>
        /// To Create Columns for DataGridView
        /// </summary>
        /// <param name="fgv"></param>
        /// <param name="lstCol"></param>
        private void DGVCreation(DataGrid fgv, List<string> lstCol)
        {
            try
            {
                // Rebuilds a DataGrid by hand: one editable check box column bound to bSelect,
                // then one read-only text column per name in lstCol, each with a width, alignment,
                // binding path and visibility chosen from the name and from which grid is being
                // built.
                DataGridTextColumn textBoxColumn = null;
                fgv.Columns.Clear();
                // With auto generation off, only these columns show, whatever other properties the
                // bound items have.
                fgv.AutoGenerateColumns = false;

                //for select we have to use custom checkbox in header along with binding the datagrid with "bSelect" property.
                var headerCheckBox = new CheckBox();
                headerCheckBox.Name = "Select";
                headerCheckBox.Content = "";
                headerCheckBox.Click += new RoutedEventHandler(CheckUnCheckAll);
                headerCheckBox.IsEnabled = true;
                // The grid is kept in the header's Tag so CheckUnCheckAll can tell which grid a
                // click belongs to; one handler serves all seven grids.
                headerCheckBox.Tag = fgv;
                
                // This column is added before any text column, which gives it display index 0;
                // CheckUnCheckAll and ClearGridCheckbox look it up by that index.
                var column = new DataGridCheckBoxColumn();
                column.Header = headerCheckBox;
                column.IsReadOnly = false;
                // The select column is the only editable one and binds to bSelect by path on each
                // row item.
                column.Binding = new System.Windows.Data.Binding("bSelect");
                fgv.Columns.Add(column);

                for (int i = 0; i < lstCol.Count; i++)
                {
                    // Width defaults to 120 and the branches below narrow or widen known columns,
                    // e.g. SlNo 50, the two dates and Business Type 100, RevChrg and ITC Avbl 65,
                    // Type of Voucher 170, Mismatch Reason 250.
                    bool bReadOnly = true;
                    int iwidth = 120;
                    if (lstCol[i] == "SlNo")
                    {
                        iwidth = 50;
                    }
                    else if (lstCol[i] == "Voucher Date" || lstCol[i] == "Bill Date" || lstCol[i] == "Business Type")
                    {
                        iwidth = 100;
                    }
                    else if (lstCol[i] == "RevChrg" || lstCol[i] == "ITC Avbl")
                    {
                        iwidth = 65;
                    }
                    else if (lstCol[i] == "Status" || lstCol[i] == "Action")
                    {
                        iwidth = 80;
                    }
                    else if (lstCol[i] == "Type of Voucher")
                    {
                        iwidth = 170;
                    }
                    else if (lstCol[i] == "Mismatch Reason")
                    {
                        iwidth = 250;
                    }
                    
                    textBoxColumn = new DataGridTextColumn();
                    Style defaultTextblockStyle = new Style(typeof(TextBlock));
                    Style columnTextblockStyle = new Style();
                    columnTextblockStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                    // SlNo and the amount columns align right, the two flag columns RevChrg and
                    // ITC Avbl are centred, and every other column aligns left.
                    if (lstCol[i] == "SlNo" || lstCol[i] == "Taxable Value" || lstCol[i] == "Inv Value" || lstCol[i] == "CGST" || lstCol[i] == "SGST" || lstCol[i] == "IGST" || lstCol[i] == "Cess")
                    {
                        columnTextblockStyle.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right));
                    }
                    else if (lstCol[i] == "RevChrg" || lstCol[i] == "ITC Avbl")
                    {
                        columnTextblockStyle.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Center));
                    }
                    else
                    {
                        columnTextblockStyle.Setters.Add(new Setter(TextBox.TextAlignmentProperty, TextAlignment.Left));
                    }

                    // The binding path is the header with spaces, "&" and "/" removed, so "Inv
                    // Value" binds to InvValue and "Mismatch Reason" to MismatchReason; the five
                    // overrides below cover headers whose property has another name, e.g. "Voucher
                    // No" binds to InvNo and "Action" to DGAction.
                    string sColName = lstCol[i].Replace(" ", "").Replace("&", "").Replace("/", "");

                    if (lstCol[i] == "Voucher Type")
                        sColName = "VName";
                    if (lstCol[i] == "Voucher No")
                        sColName = "InvNo";
                    if (lstCol[i] == "Voucher Date")
                        sColName = "InvDate";
                    if (lstCol[i] == "Vendor")
                        sColName = "CustomerVendor";
                    if (lstCol[i] == "Action")
                        sColName = "DGAction";

                    // The header keeps the readable name while the binding uses sColName, so
                    // renaming a header changes its binding too unless an override is added.
                    textBoxColumn.Header = lstCol[i];
                    textBoxColumn.Binding = new System.Windows.Data.Binding(sColName);
                    textBoxColumn.IsReadOnly = bReadOnly;
                    textBoxColumn.CanUserSort = false;
                    textBoxColumn.CellStyle = columnTextblockStyle;
                    textBoxColumn.FontSize = 12;
                    textBoxColumn.Width = iwidth;
                    // Visibility is chosen per grid by reference comparison: Status and Action are
                    // hidden in dgMismatchedData and dgNotAvblInACData, and Remarks in
                    // dgAvblInACData and dgOthersData.
                    if ((lstCol[i] == "Status" || lstCol[i] == "Action") && (fgv == dgMismatchedData || fgv == dgNotAvblInACData))
                    {
                        textBoxColumn.Visibility = Visibility.Collapsed;
                    }
                    if (lstCol[i] == "Remarks" &&  (fgv == dgAvblInACData || fgv == dgOthersData))
                    {
                        textBoxColumn.Visibility = Visibility.Collapsed;
                    }
                    // dgNotAvblInACData also hides Voucher Type and Mismatch Reason.
                    if (((lstCol[i] == "Voucher Type") || (lstCol[i] == "Mismatch Reason"))  && fgv == dgNotAvblInACData)
                    {
                        textBoxColumn.Visibility = Visibility.Collapsed;
                    }
                    // Type of Voucher is shown only in dgOthersData.
                    if (lstCol[i] == "Type of Voucher" && !(fgv == dgOthersData))
                    {
                        textBoxColumn.Visibility = Visibility.Collapsed;
                    }
                    // These four columns are bound but collapsed in every grid, so their values
                    // stay on the row item without being shown.
                    if (lstCol[i] == "VType" || lstCol[i] == "JsonBillNo" || lstCol[i] == "Return Period" || lstCol[i] == "CustomerVendorEMail")
                    {
                        textBoxColumn.Visibility = Visibility.Collapsed;
                    }

                    // The ten colour flag columns are likewise collapsed in every grid; they stay
                    // bound per row but are never displayed.
                    if (lstCol[i] == "bGSTNColor" || lstCol[i] == "bBillNoColor" || lstCol[i] == "bBillDateColor" || lstCol[i] == "bInvValueColor" || lstCol[i] == "bTaxableColor" || lstCol[i] == "bCGSTColor" || lstCol[i] == "bSGSTColor" || lstCol[i] == "bIGSTColor" || lstCol[i] == "bCessColor" || lstCol[i] == "bDiffMonthColor")
                    {
                        textBoxColumn.Visibility = Visibility.Collapsed;
                    }
                    fgv.Columns.Add(textBoxColumn);
                }

                // Rows cannot be added or deleted by the user, so row items come only from code.
                fgv.CanUserAddRows = false;
                fgv.CanUserDeleteRows = false;
                // Seven frozen columns cover the select check box plus SlNo, Voucher Type, Voucher
                // No, Voucher Date, Bill No and Bill Date, which stay in place while the rest
                // scroll sideways.
                fgv.FrozenColumnCount = 7;
                fgv.HeadersVisibility = DataGridHeadersVisibility.Column;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainUnReconsile] DGVCreation : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// To Check and Uncheck All values in CheckBox Column within DG 
        /// </summary>
        private void CheckUnCheckAll(object sender, RoutedEventArgs e)
        {
            // Handles a click on any header check box that DGVCreation created.
            var headerChekbox = sender as CheckBox;
            // Tag holds the grid that DGVCreation stored when it built the header.
            DataGrid fgGrid = (DataGrid)headerChekbox.Tag;
            // The select column is found as the check box column at display index 0; if the user
            // has moved it away from the first position, the handler returns without changing
            // anything.
            var checkBoxColumn = fgGrid.Columns.OfType<DataGridCheckBoxColumn>().FirstOrDefault(c => c.DisplayIndex == 0);
            if (headerChekbox == null || checkBoxColumn == null)
            {
                return;
            }

            if (fgGrid?.Items == null) return;

            foreach (var item in fgGrid.Items)
            {
                // The bound bSelect value is set on every item so rows scrolled out of view pick
                // up the new state when realised. GetCellContent only returns a cell for rows
                // that are currently realised.
                var report = item as GSTR2Report;
                if (report != null)
                {
                    // Only GSTR2Report items get bSelect written here; items of any other type are
                    // reached only through their realised cells below.
                    report.bSelect = headerChekbox.IsChecked == true;
                }
                var checkBoxCell = checkBoxColumn.GetCellContent(item) as CheckBox;
                if (checkBoxCell == null) continue;

                // The header is a two-state check box, so each realised row box receives true or
                // false.
                checkBoxCell.IsChecked = headerChekbox.IsChecked;
            }
        }

        /// <summary>
        /// To clear the check box values from datagrid
        /// </summary>
        private void ClearGridCheckbox(DataGrid dgGrid)
        {
            // Unchecks the select boxes of a grid through their cells only; unlike CheckUnCheckAll
            // it writes no bSelect on the items, so only rows whose cells currently exist are
            // reached.
            var checkBoxColumn = dgGrid.Columns.OfType<DataGridCheckBoxColumn>().FirstOrDefault(c => c.DisplayIndex == 0);
            if (checkBoxColumn == null)
            {
                return;
            }
            if (dgGrid?.Items == null) return;

            foreach (var item in dgGrid.Items)
            {
                var checkBoxCell = checkBoxColumn.GetCellContent(item) as CheckBox;
                if (checkBoxCell == null) continue;

                checkBoxCell.IsChecked = false;
            }
        }

        private void FgGrid_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            // When an FGrid row's Select cell reads false or empty and the row carries a mismatch
            // reason, the user is warned and Select is written back as 0.
            FGrid fgGrid = (FGrid)sender;
            int iRowIndex = e.RowIndex;
            int iColumnIndex = e.ColumnIndex;

            // The Select cell is read as text and lower-cased, so "False" and "false" both match.
            var sSelect = Convert.ToString(fgGrid.GetText(iRowIndex, "Select"));
            if (sSelect.ToLower().Equals("false") || string.IsNullOrEmpty(sSelect))
            {
                var sMisMReason = Convert.ToString(fgGrid.GetText(iRowIndex, "MismatchReason"));
                // Any non-blank MismatchReason triggers the message; a blank or whitespace-only
                // reason passes silently.
                if (!string.IsNullOrWhiteSpace(sMisMReason))
                {
                    FMessageBox.Show("ITC mismatched for selected voucher.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fgGrid.SetCellText(iRowIndex, "Select", 0);
                }
            }
        }
        private void dgDetails_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Rows whose item is a CLPreview with isColor set get a fixed highlight
                // background; other item types and unflagged rows keep the default brush.
                CLPreview rowData = e.Row.Item as CLPreview;
                if (rowData != null)
                {
                    Boolean isColor = rowData.isColor;
                    if (isColor)
                    {
                        e.Row.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FA8072");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown but not written to the log file, unlike the other
                // handlers.
                FMessageBox.Show("Details LoadingRow" + ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        private void cmbDateOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 and 1 pick a period from cmbMonth, as month or as quarter; any other
                // index switches to a start and end date, and no selection (-1) changes nothing.
                if (cmbDateOption.SelectedIndex > -1)
                {
                    if (cmbDateOption.SelectedIndex == 0 || cmbDateOption.SelectedIndex == 1)
                    {
                        lblMonth.Visibility = Visibility.Visible;
                        cmbMonth.Visibility = Visibility.Visible;
                        lblStartDate.Visibility = Visibility.Collapsed;
                        dtpStartDate.Visibility = Visibility.Collapsed;
                        lblEndDate.Visibility = Visibility.Collapsed;
                        dtpEndDate.Visibility = Visibility.Collapsed;
                        bool isMonth = true;
                        lblMonth.Content = "Month";
                        if (cmbDateOption.SelectedIndex == 1)
                        {
                            isMonth = false;
                            lblMonth.Content = "Quarter";
                        }
                        // isMonth asks the business layer for months when true and quarters when
                        // false; the list is reloaded for the company on every change.
                        var lstMonth = objBLGen.BindGSTR2BMonth(iCompId, isMonth);
                        cmbMonth.ItemsSource = lstMonth;
                        cmbMonth.DisplayMemberPath = "Name";
                        // Clearing the selection makes the user choose a period again after
                        // switching between month and quarter, so a month choice cannot carry over
                        // into quarter mode.
                        cmbMonth.SelectedIndex = -1;
                    }
                    else
                    {

                        lblMonth.Visibility = Visibility.Collapsed;
                        cmbMonth.Visibility = Visibility.Collapsed;
                        lblStartDate.Visibility = Visibility.Visible;
                        dtpStartDate.Visibility = Visibility.Visible;
                        lblEndDate.Visibility = Visibility.Visible;
                        dtpEndDate.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] cmbTypeofReturn_SelectedIndexChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// To Browse the files
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick one or more zip, JSON or Excel files, stores them in txtfilepath,
            // then checks their extensions and unpacks any zip to look at its contents.
            try
            {

                var filepath = string.Empty;
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.DefaultExt = "zip";
                dlg.Filter = "All files (*.*)|*.zip;*.json;*.xls;*.xlsx;|Zip Files|*.zip;|Json Files|*.json;|Excel Files|*.xls;*.xlsx;";
                dlg.Multiselect = true;
                dlg.FileName = "";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtfilepath.Text = string.Empty;
                    // Paths are joined with commas, so picking two files gives "first path,second
                    // path"; the checks below split the text on commas to get them back.
                    foreach (string file in dlg.FileNames)
                    {
                        if (string.IsNullOrWhiteSpace(txtfilepath.Text))
                        {
                            txtfilepath.Text = file;
                        }
                        else
                        {
                            txtfilepath.Text = txtfilepath.Text + "," + file;
                        }
                    }
                    filepath = txtfilepath.Text;

                    if (!string.IsNullOrWhiteSpace(filepath))
                    {
                        if (string.IsNullOrWhiteSpace(filepath))
                        {
                            return;
                        }
                        var sFilePath = txtfilepath.Text;
                        string[] PathArray = sFilePath.Split(',');
                        // iExCount counts Excel files across the whole selection; a second
                        // directly picked Excel file ends the handler with a message, while
                        // txtfilepath still holds the selection.
                        int iExCount = 0;
                        foreach (string _filename in PathArray)
                        {
                            var _sfileExtn = Path.GetExtension(_filename);
                            // The check runs per file; an unlisted extension shows a message and
                            // the loop goes on with the remaining checks and files.
                            if ((_sfileExtn != ".zip") && (_sfileExtn != ".json") && (_sfileExtn != ".xls") && (_sfileExtn != ".xlsx"))
                            {
                                FMessageBox.Show("Reconciliation accepts Zip, Json and Excel files only.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            if (_sfileExtn == ".xls" || _sfileExtn == ".xlsx")
                            {
                                iExCount = iExCount + 1;
                                if (iExCount > 1)
                                {
                                    FMessageBox.Show("Select only one excel file.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                            }
                            if (_sfileExtn == ".zip")
                            {
                                string sBaseDirPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                                string sPathString = sBaseDirPath + "GSTExtractJson";
                                // The extraction folder sits at the root of the drive the
                                // application runs from: Substring(0, 3) keeps "C:\" from a base
                                // directory such as C:\App\, giving C:\GSTExtractJson.
                                sPathString = sBaseDirPath.Substring(0, 3) + "GSTExtractJson";
                                // Any earlier extraction is deleted first, since
                                // ZipFile.ExtractToDirectory throws when a file it would write
                                // already exists.
                                if (Directory.Exists(sPathString))
                                {
                                    Directory.Delete(sPathString, true);
                                }
                                if (!Directory.Exists(sPathString))
                                {
                                    Directory.CreateDirectory(sPathString);
                                }

                                filepath = _filename;
                                ZipFile.ExtractToDirectory(filepath, sPathString);
                                filepath = sPathString;
                                if (!Directory.Exists(filepath))
                                {
                                    FMessageBox.Show("Selected directory not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                                DirectoryInfo directory = new DirectoryInfo(filepath);
                                // GetFiles lists only the top level of the extracted folder, so
                                // files inside subfolders of the zip are not examined.
                                FileInfo[] jsonFiles = directory.GetFiles();
                                if (jsonFiles != null && jsonFiles.Count() > 0)
                                {
                                    foreach (FileInfo f in jsonFiles)
                                    {
                                        string extension = string.Empty;
                                        filepath = f.FullName;
                                        if (!File.Exists(filepath))
                                        {
                                            FMessageBox.Show("Selected file not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }
                                        if (!string.IsNullOrWhiteSpace(f.Name))
                                        {
                                            extension = Path.GetExtension(f.Name);
                                        }
                                        // Excel files inside the zip add to the same iExCount as
                                        // directly picked ones; once the count passes one, a
                                        // message is shown for each further Excel file.
                                        if (extension == ".xls" || extension == ".xlsx")
                                        {
                                            iExCount = iExCount + 1;
                                            if (iExCount > 1)
                                            {
                                                FMessageBox.Show("Select only one excel file.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A zip that extracts no top-level files ends the handler with
                                    // a message.
                                    FMessageBox.Show("No file found in imported zip file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                            }
                        }

                    }
                    // Shown only if no path ended up in txtfilepath after the dialog closed with
                    // OK.
                    if (string.IsNullOrWhiteSpace(txtfilepath.Text))
                    {
                        FMessageBox.Show("Browse the file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        #endregion

        #region Initialize Ribbon

        /// <summary>
        /// Builds the summary report's toolbar: a GSTR2B tab with Back, Detailed and Close groups
        /// holding the buttons btnBack, btnDetailed and btnClose. Each button goes into the tab id
        /// returned by AddTab and the group id returned by the AddGroup just before it, so a group
        /// has to be added before its button.
        /// </summary>
        private void InitializeReportRibbon()
        {
            try
            {
                int mainTab = 0;
                int groupid = 0;
                mainTab = RBTabReport.AddTab("GSTR2B");

                groupid = RBTabReport.AddGroup("Back", 1, 1, false, mainTab);
                RBTabReport.AddImageandTextButton("Back", "btnBack", groupid, "/DradeVel.BL;component/Images/Back.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, mainTab);

                groupid = RBTabReport.AddGroup("Detailed", 1, 1, false, mainTab);
                RBTabReport.AddImageandTextButton("Detailed", "btnDetailed", groupid, "/DradeVel.BL;component/Images/Accept.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, mainTab);

                groupid = RBTabReport.AddGroup("Close", 1, 2, false, mainTab);
                RBTabReport.AddImageandTextButton("Close", "btnClose", groupid, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, mainTab);
                RBTabReport.ConvertToToolBar();
                RBTabReport.Title = "  GSTR2B";
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2B] InitializeRibbon : " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the details report's toolbar the same way, with a Send Mail group holding
        /// btnNotify in place of Detailed.
        /// </summary>
        private void InitializeDetailsReportRibbon()
        {
            try
            {
                int mainTab = 0;
                int groupid = 0;
                mainTab = RBTabDetailsReport.AddTab("GSTR2B");

                groupid = RBTabDetailsReport.AddGroup("Back", 1, 1, false, mainTab);
                RBTabDetailsReport.AddImageandTextButton("Back", "btnBack", groupid, "/DradeVel.BL;component/Images/Back.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, mainTab);

                groupid = RBTabDetailsReport.AddGroup("SendMail", 1, 1, false, mainTab);
                RBTabDetailsReport.AddImageandTextButton("Send Mail", "btnNotify", groupid, "/DradeVel.BL;component/Images/Notify.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, mainTab);

                groupid = RBTabDetailsReport.AddGroup("Close", 1, 2, false, mainTab);
                RBTabDetailsReport.AddImageandTextButton("Close", "btnClose", groupid, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, mainTab);
                RBTabDetailsReport.ConvertToToolBar();
                RBTabDetailsReport.Title = "  GSTR2B";
                // Send Mail starts disabled; the name passed here has to match the one given to
                // AddImageandTextButton above.
                RBTabDetailsReport.DisableButton("btnNotify");
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2B] InitializeRibbon : " + ex.Message);
            }
        }
        #endregion
    }
}
