/*
 * Drives the GSTR-1 screen's grid interactions and its books-versus-uploaded sales summary. Clicks
 * on the unsynced or available grids resolve a voucher header id from the row's VType and InvNo. A
 * header "Select" checkbox ticks or clears the Select column of whichever grid the selected tab
 * shows, and on the unsynced tab it also toggles the upload button. CreateColumnsForfgSalesMetrics
 * must run before BindFgridSalesMetrics, because binding writes into the five fixed rows that the
 * column setup creates. The remaining helpers convert between lists and DataTables by reflection,
 * offer the upload log, and keep the progress bar and status labels in step with a
 * BackgroundWorker.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Globalization;
using Focus.Common.DataStructs;
using System;
using System.Reflection;
using System.Data;
using DradeVel.BL;
using Microsoft.Win32;
using DradeVel.DataStructs;
using System.Linq;
using Forms = System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Focus.GSTN.API;
using DradeVel.Help;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Grid click handler that looks up the voucher header for the clicked row. Any exception,
        /// such as a VType that is not a number, is caught, shown in a message box and appended to
        /// the UI log.
        /// </summary>
        private void FGridData_Click(object sender, global::FControls.FGrid.ClickEventArgs e)
        {
            try
            {
                // A negative column index means the click was outside the data columns, so nothing
                // happens.
                if (e.ColumnIndex >= 0)
                {
                    FControls.FGrid objDataGrid = sender as FControls.FGrid;
                    // Clicks on the Select checkbox column only toggle selection and must not
                    // start a lookup.
                    if(objDataGrid.Columns[e.ColumnIndex].Name == "Select")
                    {
                        return;
                    }
                    // Only the unsynced and available-accounts grids carry enough data for a
                    // lookup; clicks on other grids are ignored.
                    if (objDataGrid == fgUnsyncedData || objDataGrid == fgAvailableAcctsData)
                    {
                        int iHeaderId = 0;
                        // VType holds the voucher type number. A value of zero or less, or an
                        // empty InvNo, skips the lookup and leaves iHeaderId at 0.
                        int iVno = Convert.ToInt32(objDataGrid.GetText(e.RowIndex, "VType"));
                        string sInvNo = Convert.ToString(objDataGrid.GetText(e.RowIndex, "InvNo"));
                        // The header id is resolved per company (iCompId) from the voucher type
                        // and invoice number.
                        if (iVno > 0 && !string.IsNullOrWhiteSpace(sInvNo))
                            iHeaderId = objBLGen.GetHeaderId(iCompId, iVno, sInvNo);
                        // A header id of zero means no matching voucher was found, and that case
                        // falls through to the error message below.
                        if (iVno > 0 && iHeaderId > 0)
                        {
                            Focus.Transactions.UI.wndVoucherPopup pop = new Focus.Transactions.UI.wndVoucherPopup();
                            return;
                        }
                        else
                        {
                            // Shown both when the row has no usable VType or InvNo and when the
                            // lookup returns no header.
                            FControls.FMessageBox.Show("System can't show detailed view for this record.", "Almeno8GST",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message goes to the user and also to Almeno8GSTUI.log with a timestamp and
                // the method name, so a failure can be traced afterwards.
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR1] FGridData_Click : " + ex.Message);
            }

        }

        /// <summary>
        /// Builds the select-all checkbox and places it inside the given grid, 40 units from the
        /// left and 5 from the top. It is stored in the chkE field, so a later call replaces that
        /// reference and adds one more checkbox to the grid.
        /// </summary>
        private void AddCheckEAll(FControls.FGrid fgTotal)
        {
            // The Checked and Unchecked handlers below get this checkbox as sender.
            chkE = new CheckBox();
            chkE.Visibility = Visibility.Visible;
            chkE.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            chkE.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            chkE.Name = "Select";
            // This offset positions the box over the grid's top-left area.
            chkE.Margin = new System.Windows.Thickness()
            {
                Left = 40,
                Top = 5,
                Right = 0,
                Bottom = 0
            };
            // The checkbox becomes a child of the grid, so it is laid out together with the grid.
            fgTotal.Children.Add(chkE);
            chkE.Checked += new System.Windows.RoutedEventHandler(chkE_Checked);
            chkE.Unchecked += new System.Windows.RoutedEventHandler(chkE_Unchecked);
        }

        /// <summary>
        /// Clears the Select column on the grid of the current tab. On the summary grid, rows with
        /// an empty BusinessType are left as they are.
        /// </summary>
        void chkE_Unchecked(object sender, RoutedEventArgs e)
        {
            // The sender here is the CheckBox, so the cast yields null and the grid is chosen only
            // by the selected tab.
            FControls.FGrid fgTotal = ActiveTabGrid(sender as FControls.FGrid);
            // The summary grid is matched by its Name string here, while chkE_Checked compares the
            // grid references directly.
            if (fgTotal.Name == "fgSummaryData")
            {
                for (int i = 0; i < fgTotal.GridRows; i++)
                {
                    // Rows whose BusinessType is empty are skipped, the same rule chkE_Checked
                    // applies when selecting.
                    if (Convert.ToString(fgTotal.GetText(i, "BusinessType")) != "")
                        fgTotal.SetCellText(i, "Select", 0);
                }
            }
            else
            {
                for (int i = 0; i < fgTotal.GridRows; i++)
                {
                    fgTotal.SetCellText(i, "Select", 0);
                }
                // After a full clear nothing on the unsynced tab is selected, so uploading is
                // disabled.
                if (fgTotal.Name == "fgUnsyncedData")
                {
                    RBTabGSTR1.DisableButton("btnUploadGSTR1");
                }
            }
        }

        /// <summary>
        /// The grid shown on the active tab. Tab indexes 0 to 4 map to unsynced, synced,
        /// not-available, available and summary; any other index gives fgOther.
        /// </summary>
        private FControls.FGrid ActiveTabGrid(FControls.FGrid fgOther)
        {
            // Starts from the fallback and keeps it when the selected index is outside 0 to 4.
            FControls.FGrid fgTotal = fgOther;
            switch (tcTotalData.SelectedIndex)
            {
                case 0: fgTotal = fgUnsyncedData;
                    break;
                case 1: fgTotal = fgSyncedData;
                    break;
                case 2: fgTotal = fgNotAvailableAcctsData;
                    break;
                case 3: fgTotal = fgAvailableAcctsData;
                    break;
                case 4: fgTotal = fgSummaryData;
                    break;
            }
            return fgTotal;
        }

        /// <summary>
        /// Selects rows on the grid for the active tab.
        /// </summary>
        void chkE_Checked(object sender, RoutedEventArgs e)
        {
            // As in the unchecked handler, the grid comes from the active tab. The synced and
            // available tabs match none of the branches below, so checking the box selects nothing
            // there, although unchecking does clear those grids.
            FControls.FGrid fgTotal = ActiveTabGrid(sender as FControls.FGrid);
            // On the summary grid only rows with a non-empty BusinessType are selected.
            if (fgTotal == fgSummaryData)
            {
                for (int i = 0; i < fgTotal.GridRows; i++)
                {
                    if (Convert.ToString(fgTotal.GetText(i, "BusinessType")) != "")
                        fgTotal.SetCellText(i, "Select", 1);
                }
            }
            else if (fgTotal == fgNotAvailableAcctsData)
            {
                // On the not-available grid only rows whose VType converts to a number above zero
                // are selected, so rows with a zero type stay unselected.
                for (int i = 0; i < fgTotal.GridRows; i++)
                {
                    if (Convert.ToInt32(fgTotal.GetText(i, "VType")) > 0)
                        fgTotal.SetCellText(i, "Select", 1);
                }
            }
            else if (fgTotal == fgUnsyncedData)
            {
                // On the unsynced grid every row is selected.
                for (int i = 0; i < fgTotal.GridRows; i++)
                {
                    fgTotal.SetCellText(i, "Select", 1);
                }
                // The upload button is enabled only when the GST returns API switch is on and at
                // least one row ends up checked. An empty grid therefore leaves it disabled even
                // after checking the box.
                if (GSTNConstants.GSTReturnsAPIEnable && GetDataGridCheckBoxCheckedCount(fgTotal) > 0)
                {
                    RBTabGSTR1.EnableButton("btnUploadGSTR1");
                }
                else
                {
                    RBTabGSTR1.DisableButton("btnUploadGSTR1");
                }
            }
        }

        /// <summary>
        /// Sets up fgSalesMetrics as a fixed five-row table with a label column and two amount
        /// columns, both starting blank. BindFgridSalesMetrics writes into rows 0 to 4 by index, so
        /// the row order set here has to match the order of its totals.
        /// </summary>
        private void CreateColumnsForfgSalesMetrics()
        {
            try
            {
                // Columns are cleared first so that calling the method again rebuilds the grid
                // instead of appending duplicate columns.
                fgSalesMetrics.Columns.Clear();
                if (fgSalesMetrics.GridRows > 0)
                {
                    fgSalesMetrics.Columns.Clear();
                }
                FControls.GridColumnDetails objGgridColumns;
                // The label column is bound to the property "Name", which the row loop below fills
                // with the metric names.
                objGgridColumns = new FControls.GridColumnDetails()
                {
                    HeaderText = "",
                    DataPropertyname = "Name",
                    Name = "",
                    ColumnType = FControls.GridColumnType.CheckBox,
                    ColumnAlignment = ColumnAlignment.Left,
                    DataType = FControls.ColumnDataType.String,
                    ReadOnly = true,
                    Width = 80,
                };

                // Columns are added in display order: label, books total, uploaded total.
                fgSalesMetrics.AddColumnToGrid(objGgridColumns);
                objGgridColumns = new FControls.GridColumnDetails()
                {
                    HeaderText = "Sales as per Books",
                    DataPropertyname = "SalesperBooks",
                    Name = "SalesperBooks",
                    ColumnType = FControls.GridColumnType.CheckBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = FControls.ColumnDataType.Double,
                    ReadOnly = true,
                    Width = 150,
                };
                fgSalesMetrics.AddColumnToGrid(objGgridColumns);
                objGgridColumns = new FControls.GridColumnDetails()
                {
                    HeaderText = "Sales Uploaded (GSTR-1)",
                    DataPropertyname = "UploadSalesperBooks",
                    Name = "UploadSalesperBooks",
                    ColumnType = FControls.GridColumnType.CheckBox,
                    ColumnAlignment = ColumnAlignment.Right,
                    DataType = FControls.ColumnDataType.Double,
                    ReadOnly = true,
                    Width = 150,
                };

                fgSalesMetrics.AddColumnToGrid(objGgridColumns);
                // The grid is read-only for users: no adding or deleting rows and no cell
                // selection.
                fgSalesMetrics.AllowUserToAddRows = false;
                fgSalesMetrics.AllowUserToDeleteRows = false;
                fgSalesMetrics.CellSelection = false;
                fgSalesMetrics.RowHeaderVisible = true;
                fgSalesMetrics.ShowSerialNumber = false;
                // Rows are reset to zero and rebound before the five fixed rows are added, so no
                // earlier rows remain.
                fgSalesMetrics.GridRows = 0;
                fgSalesMetrics.DataBind();
                // Row order is Taxable Value, CGST, SGST, IGST, Cess; BindFgridSalesMetrics builds
                // its total lists in this same order.
                List<string> ColNames = new List<string> { "Taxable Value","CGST", "SGST", "IGST", "Cess"};
                // The count of 5 is the length of ColNames, and each row starts with both amount
                // cells empty until binding fills them.
                for(int i=0;i<5;i++)
                {
                    fgSalesMetrics.AddRowToGrid();
                    fgSalesMetrics.SetCellText(i, "Name", ColNames[i]);
                    fgSalesMetrics.SetCellText(i, "SalesperBooks", "");
                    fgSalesMetrics.SetCellText(i, "UploadSalesperBooks", "");
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR1] CreateColumnsForfgSalesMetrics : " + ex.Message);
            }
        }

        /// <summary>
        /// Totals taxable value and each tax from the books table (dtAlmeno) and the uploaded
        /// table (dtGST), then writes both into fgSalesMetrics. Both tables need a "Document"
        /// column whenever any amount column is present.
        /// </summary>
        private void BindFgridSalesMetrics(DataTable dtAlmeno, DataTable dtGST)
        {
            try
            {
                // Taxdet holds the five book totals and Taxdet1 the five uploaded totals. A list
                // stays empty when its table has no rows, which tells the output step to treat
                // that side as absent.
                List<decimal> Taxdet = new List<decimal>();
                List<decimal> Taxdet1 = new List<decimal>();
                // Each amount column is totalled only if the table has it, so a missing column
                // leaves its total at 0. Example for CGST: rows with CGST 100 on an invoice, 30 on
                // CN-Sales and 10 on Advance Tax ADJ give 100 - 30 - 10 = 60.
                if (dtAlmeno.Rows.Count > 0)
                {
                    
                    // Running totals for the books table, in the order they are later added to
                    // Taxdet.
                    decimal dcgst = 0, dsgst = 0, digst = 0, dCess=0,dTaxableValue=0;
                    // Reading the Document column throws when the table lacks it; the catch below
                    // then shows and logs the error, and no further metric cells are written.
                    if (dtAlmeno.Columns.Contains("CGST"))
                    {
                       
                        for (int i = 0; i < dtAlmeno.Rows.Count; i++)
                        {
                            // DN-Sales, Advance Tax and any other document type add the amount. An
                            // empty or null cell counts as 0, and text that is not a number throws
                            // FormatException.
                            if(Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "DN-Sales")
                            { 
                            dcgst = dcgst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["CGST"]));
                            }
                            else if(Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "CN-Sales")
                            {
                                // Credit notes reduce the book total.
                                dcgst = dcgst - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["CGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax")
                            {
                                dcgst = dcgst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["CGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax ADJ")
                            {
                                // Advance tax adjustments also reduce the book total. The uploaded
                                // table below does not test this type, so there it is added like
                                // any other row.
                                dcgst = dcgst - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["CGST"]));
                            }
                            else
                            {
                                // Every other document type, including ordinary invoices, adds to
                                // the total.
                                dcgst = dcgst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["CGST"]));
                            }
                        }
                    }                       
                    if (dtAlmeno.Columns.Contains("SGST"))
                    {
                        
                        for (int i = 0; i < dtAlmeno.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dsgst = dsgst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["SGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "CN-Sales")
                            {
                                dsgst = dsgst - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["SGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax")
                            {
                                dsgst = dsgst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["SGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax ADJ")
                            {
                                dsgst = dsgst - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["SGST"]));
                            }
                            else
                            {
                                dsgst = dsgst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["SGST"]));
                            }
                        }
                    }
                       
                    if (dtAlmeno.Columns.Contains("IGST"))
                    {
                       
                        for (int i = 0; i < dtAlmeno.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "DN-Sales")
                            {
                                digst = digst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["IGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "CN-Sales")
                            {
                                digst = digst - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["IGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax")
                            {
                                digst = digst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["IGST"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax ADJ")
                            {
                                digst = digst - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["IGST"]));
                            }
                            else
                            {
                                digst = digst + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["IGST"]));
                            }
                        }
                    }
                        
                    if (dtAlmeno.Columns.Contains("Cess"))
                    {
                       
                        for (int i = 0; i < dtAlmeno.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dCess = dCess + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["Cess"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "CN-Sales")
                            {
                                dCess = dCess - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["Cess"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax")
                            {
                                dCess = dCess + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["Cess"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax ADJ")
                            {
                                dCess = dCess - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["Cess"]));
                            }
                            else
                            {
                                dCess = dCess + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["Cess"]));
                            }
                        }
                    }
                        
                    if (dtAlmeno.Columns.Contains("TaxableValue"))
                    {
                        
                        for (int i = 0; i < dtAlmeno.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dTaxableValue = dTaxableValue + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["TaxableValue"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "CN-Sales")
                            {
                                dTaxableValue = dTaxableValue - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["TaxableValue"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax")
                            {
                                dTaxableValue = dTaxableValue + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["TaxableValue"]));
                            }
                            else if (Convert.ToString(dtAlmeno.Rows[i]["Document"]) == "Advance Tax ADJ")
                            {
                                dTaxableValue = dTaxableValue - (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["TaxableValue"]));
                            }
                            else
                            {
                                dTaxableValue = dTaxableValue + (string.IsNullOrEmpty(Convert.ToString(dtAlmeno.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtAlmeno.Rows[i]["TaxableValue"]));
                            }
                        }
                    }                            
                    // Order here must match the row order set in CreateColumnsForfgSalesMetrics:
                    // taxable value, CGST, SGST, IGST, Cess.
                    Taxdet.Add(dTaxableValue);
                    Taxdet.Add(dcgst);
                    Taxdet.Add(dsgst);
                    Taxdet.Add(digst);
                    Taxdet.Add(dCess);
                }
                // Uploaded totals follow the same rules as the books, except that only CN-Sales
                // subtracts.
                if (dtGST.Rows.Count > 0)
                {
                    decimal dcgst = 0, dsgst = 0, digst = 0, dCess=0, dTaxableValue = 0;
                    if (dtGST.Columns.Contains("CGST"))
                    {

                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            // DN-Sales is added, just like the default branch.
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dcgst = dcgst + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            }
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                            {
                                // Only credit notes are subtracted from the uploaded totals.
                                dcgst = dcgst - (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            }
                            else
                            {
                                dcgst = dcgst + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["CGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["CGST"]));
                            }
                        }
                    }
                    if (dtGST.Columns.Contains("SGST"))
                    {
                       
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dsgst = dsgst + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            }
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                            {
                                dsgst = dsgst - (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            }
                            else
                            {
                                dsgst = dsgst + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["SGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["SGST"]));
                            }
                        }
                    }
                        
                    if (dtGST.Columns.Contains("IGST"))
                    {

                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                            {
                                digst = digst + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            }
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                            {
                                digst = digst - (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            }
                            else
                            {
                                digst = digst + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["IGST"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["IGST"]));
                            }
                        }
                    }
                       
                    if (dtGST.Columns.Contains("Cess"))
                    {
                       
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dCess = dCess + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            }
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                            {
                                dCess = dCess - (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            }
                            else
                            {
                                dCess = dCess + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["Cess"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["Cess"]));
                            }
                        }
                    }
                        
                    if (dtGST.Columns.Contains("TaxableValue"))
                    {
                       
                        for (int i = 0; i < dtGST.Rows.Count; i++)
                        {
                            if (Convert.ToString(dtGST.Rows[i]["Document"]) == "DN-Sales")
                            {
                                dTaxableValue = dTaxableValue + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            }
                            else if (Convert.ToString(dtGST.Rows[i]["Document"]) == "CN-Sales")
                            {
                                dTaxableValue = dTaxableValue - (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            }
                            else
                            {
                                dTaxableValue = dTaxableValue + (string.IsNullOrEmpty(Convert.ToString(dtGST.Rows[i]["TaxableValue"])) ? 0 : Convert.ToDecimal(dtGST.Rows[i]["TaxableValue"]));
                            }
                        }
                    }                        
                    // Same five-item order as Taxdet, so index i refers to the same grid row in
                    // both lists.
                    Taxdet1.Add(dTaxableValue);
                    Taxdet1.Add(dcgst);
                    Taxdet1.Add(dsgst);
                    Taxdet1.Add(digst);
                    Taxdet1.Add(dCess);
                }
                // If both tables are empty, the grid keeps the blank cells left by
                // CreateColumnsForfgSalesMetrics.
                if (Taxdet.Count > 0||Taxdet1.Count>0)
                {
                    // Five passes, one per metric row. Each list has either zero or exactly five
                    // items, so Taxdet[i] and Taxdet1[i] are within range whenever they are read.
                    for (int i = 0; i < 5; i++)
                    {
                        decimal DiffValue = 0;
                        decimal InterimValue = 0;
                        // InterimValue holds the uploaded total only when it is positive, and it
                        // is also added into the books cell below.
                        if (Taxdet1.Count>0)
                        {
                            // A zero or negative uploaded total is shown as 0.00 and contributes
                            // nothing to InterimValue.
                            if (Taxdet1[i] > 0) 
                            {
                                InterimValue = Taxdet1[i];
                                fgSalesMetrics.SetCellText(i, "UploadSalesperBooks", Taxdet1[i].ToString("F02", System.Globalization.CultureInfo.InvariantCulture)); 
                            } 
                            else 
                            { 
                                fgSalesMetrics.SetCellText(i, "UploadSalesperBooks", "0.00"); 
                            } 
                        }
                        if (Taxdet.Count > 0)
                        {
                            // Example: books CGST 70 and uploaded CGST 50 give 50.00 in the
                            // uploaded cell and 70 + 50 = 120.00 in the books cell.
                            if (Taxdet[i] > 0)
                            {
                                // A positive book total is shown together with the positive
                                // uploaded total, using two decimals and invariant culture so the
                                // decimal point does not depend on the user's locale.
                                DiffValue = Taxdet[i] + InterimValue;
                                fgSalesMetrics.SetCellText(i, "SalesperBooks", DiffValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // If the book total is zero or negative, only the uploaded amount
                                // is shown; with no positive upload either, the cell reads 0.00.
                                fgSalesMetrics.SetCellText(i, "SalesperBooks", InterimValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                        else 
                        { 
                            // With no book rows at all, the books cell still receives the uploaded
                            // amount, or 0.00.
                            fgSalesMetrics.SetCellText(i, "SalesperBooks", InterimValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture)); 
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, any cells already written stay in the grid, and the error is shown
                // and logged.
                FControls.FMessageBox.Show(ex.Message, "Almeno8GST", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR1] BindFgridSalesMetrics : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a DataTable named after T, with one column per public instance property and one
        /// row per list item. An empty list gives a table with columns and no rows.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            // Columns and row values both come from the same Props array, so value positions
            // always match column positions.
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // Nullable property types are unwrapped to their underlying type because DataColumn
            // does not accept Nullable<T>. A null value then ends up as DBNull in the row.
            foreach (PropertyInfo prop in Props)
            {
                //Defining type of data column gives proper data table 
                var type = (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType);
                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name, type);
            }
            // Property values are read by reflection for each item, one array per row.
            foreach (T item in items)
            {
                // The array length equals the column count, as Rows.Add requires.
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = Props[i].GetValue(item, null);
                }
                // Rows.Add maps the array to the columns by position.
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }
        /// <summary>
        /// The reverse of ToDataTable: creates one T per row and fills each property whose name
        /// matches a column exactly, since the name match is case-sensitive. Properties without a
        /// matching column keep their default values.
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            // Column names are collected once and reused for every row.
            var columnNames = dt.Columns.Cast<DataColumn>()
                .Select(c => c.ColumnName)
                .ToList();
            var properties = typeof(T).GetProperties();
            // T needs a public parameterless constructor because each object is made with
            // Activator.CreateInstance.
            return dt.AsEnumerable().Select(row =>
            {
                // A fresh object is created for each row.
                var objT = Activator.CreateInstance<T>();
                foreach (var pro in properties)
                {
                    // Columns that match no property are ignored.
                    if (columnNames.Contains(pro.Name))
                    {
                        PropertyInfo pI = objT.GetType().GetProperty(pro.Name);
                        // DBNull becomes null. Other values are converted with Convert.ChangeType
                        // to the property type, or to its underlying type for Nullable<T>, and a
                        // value that cannot convert throws.
                        pro.SetValue(objT, row[pro.Name] == DBNull.Value ? null : Convert.ChangeType(row[pro.Name], Nullable.GetUnderlyingType(pI.PropertyType) ?? pI.PropertyType));
                    }
                }
                return objT;
            }).ToList();
        }

        /// <summary>
        /// Offers to open the upload log when sTransactionsLog has content, and passes the user's
        /// choice on to GSTR1UploadLogOpen.
        /// </summary>
        private void ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            // A null or empty log means there were no invalid transactions, so no dialog is shown.
            if (!string.IsNullOrEmpty(sTransactionsLog))
            {
                FDtlsMessgebox objDtlsMsgBox = new FDtlsMessgebox();
                objDtlsMsgBox.AddOption("Ok", "It will open upload log");
                objDtlsMsgBox.AddOption("Cancel", "Return to screen");
                objDtlsMsgBox.Show("GSTR1 Report Log", " Some transactions are not valid to Export. Do you want to check the log?",
            " Else Select Cancel", false, true);

                // Options are numbered in the order they were added, so 0 is Ok and 1 is Cancel.
                int iSelection = objDtlsMsgBox.SelectedOption;
                // Both choices call GSTR1UploadLogOpen; the flag is true only when Ok was chosen.
                if (iSelection == 0)
                {
                    objBLG1.GSTR1UploadLogOpen(sTransactionsLog, sLogFileName, true);
                }
                else
                {
                    objBLG1.GSTR1UploadLogOpen(sTransactionsLog, sLogFileName, false);
                }
            }
        }

        /// <summary>
        /// Runs when the worker finishes and hides the status text, progress bar and percent label,
        /// clearing the message first.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lblStausMsg.Content = "";
            lblStausMsg.Visibility = System.Windows.Visibility.Collapsed;
            pbStatus.Visibility = System.Windows.Visibility.Collapsed;
            lblStausPercent.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Moves the progress bar to the percentage the worker reported.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbStatus.Value = System.Convert.ToDouble(e.ProgressPercentage);
        }

        /// <summary>
        /// Background work for loading GSTR-1 data. Dispatcher.Invoke runs the whole body on the UI
        /// thread, because it reads combo box and checkbox state that only that thread may touch,
        /// and the worker thread waits until it finishes.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Because the body is marshalled, the report build below occupies the UI thread for
            // its duration.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Every run adds timer_Tick to the timer's Tick event again and sets a 500
                // millisecond interval.
                timer.Tick += timer_Tick;
                timer.Interval = new TimeSpan(0, 0, 0, 0, 500);

                // GetSEDatesQry receives the month text without spaces and returns the date query,
                // filling FromSEDate and ToSEDate through ref.
                int FromSEDate = 0, ToSEDate = 0;
                string sSEDateQry = objBLG1.GetSEDatesQry(cmbMonths.Text.Replace(" ", ""), ref FromSEDate, ref ToSEDate);
                // The month key is kept in sGSTNMonth with all spaces removed, the same form
                // passed to GetSEDatesQry.
                sGSTNMonth = cmbMonths.Text.Trim().Replace(" ", "");
                // The CN/DN delink flag is read per company and month before the report is built,
                // and it is stored in a field.
                iCNDNDelinkFlag = objBLGen.GetCNDNDelinkFlag(iCompId, sGSTNMonth);

                // IsChecked is a nullable bool, so only an explicit true excludes e-invoice
                // copies; false and null both include them.
                bool bExcludeCopyEInvoice = false;
                if (ChkExcludeEInvoiceData.IsChecked == true)
                    bExcludeCopyEInvoice = true;
                // The timer starts just before the report build, so its ticks can fire while the
                // build runs.
                timer.Start();
                bool bStatus = FocusDataToGSTR1ReportGrid(sTagMasterIds, sSEDateQry, FromSEDate, ToSEDate, bExcludeCopyEInvoice, false);
            }));
        }
        /// <summary>
        /// Sets the progress bar and its percent label; for example, 45 shows as "45%".
        /// </summary>
        private void SetProgressBarValue(double dProgress)
        {
            // This direct assignment touches a WPF control, so the method has to be called on the
            // UI thread.
            pbStatus.Value = dProgress;
            // The Dispatcher call sets the value again at Background priority and writes the
            // percent label.
            pbStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { pbStatus.Value = dProgress; lblStausPercent.Content = dProgress + "%"; }));
        }
    }
}
