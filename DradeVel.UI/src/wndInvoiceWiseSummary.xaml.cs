/*
 * Shows a summary grid of invoices for one GSTIN, and for one selected document it opens a
 * breakdown by HSN code. The constructor builds the grid columns from the given names and keeps
 * the raw line rows in lstInvoiceWise. It then groups those rows into one row per document,
 * summing the tax amounts, and binds the groups into fgInvoiceWise by matching property names to
 * column names. Only one row may be selected: the CheckedChanged handler and the HSN button both
 * check the Selection column through ChekcMultipleCheckBoxChanged. The HSN button finds the raw
 * rows for the selected document, shows them in a modal wndHSNWise, then clears every Selection
 * cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Win32;
using System.ComponentModel;
using Microsoft.SqlServer.Server;
using System.Net.NetworkInformation;
using System.IO.Compression;
using FControls;
using Newtonsoft.Json;
using DradeVel.BL;

namespace DradeVel.UI
{
    public partial class wndInvoiceWiseSummary : FControls.FPopupWindow
    {
        private string sError = string.Empty;
        DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();
        DradeVel.DataStructs.GSTPreferences objPref = new DradeVel.DataStructs.GSTPreferences();
        /// <summary>
        /// Set to true when the constructor catches an exception, so the code that creates the
        /// window can read it and skip showing a half-built window.
        /// </summary>
        public bool bClose = false;
        int iProductVersion = -1;
        /// <summary>
        /// Column names handed unchanged to each wndHSNWise opened from btnHSNDetails_Click.
        /// </summary>
        List<string> _lstHSNColNames = new List<string>();
        /// <summary>
        /// Created by AddCheckEAll; its Checked and Unchecked events drive SelectUnselectAllInGrid
        /// on fgInvoiceWise.
        /// </summary>
        private CheckBox chkE = null;
        /// <summary>
        /// Holds the ungrouped line rows, one per HSN line, as received by the constructor. The
        /// grid shows grouped rows, so btnHSNDetails_Click looks here to recover the per-HSN lines
        /// of a document.
        /// </summary>
        List<SummaryInvoiceWise> lstInvoiceWise = new List<SummaryInvoiceWise>();
        
        /// <summary>
        /// Expects _lstInvoiceWise to have at least one item: an empty list throws when the label
        /// is read from index 0, which lands in the catch block and sets bClose.
        /// </summary>
        public wndInvoiceWiseSummary(string sFormName, DradeVel.DataStructs.GSTPreferences _Pref, List<string> lstColNames, List<string> lstHSNColNames, List<DradeVel.DataStructs.SummaryInvoiceWise> _lstInvoiceWise)
        {
            try
            {
                InitializeComponent();
                this.Title = sFormName;
                _lstHSNColNames = lstHSNColNames;
                objPref = _Pref;
                lblGSTIN.Content = _lstInvoiceWise[0].GSTIN;
                // Columns must exist before binding, because BindDataintoGrids writes only to
                // properties whose name matches a column Name.
                if (!FGridCreation(fgInvoiceWise, lstColNames)) return;

                // The ungrouped list is saved before the parameter is reassigned to the grouped
                // result on the next statement.
                lstInvoiceWise = _lstInvoiceWise;
                // Groups rows that share every listed document field, so lines that differ only in
                // HSN or amounts merge into one grid row. Each amount field is summed, with empty
                // strings counted as 0; text that is not a number throws and ends in the catch
                // block. InvoiceValue and RevisedInvoicevalue both become taxable + integrated +
                // central + state/UT + cess. Example: two lines of one invoice with taxable 100
                // and 50 and integrated tax 18 and 9 give TaxableValue "150", Integratedtax "27"
                // and InvoiceValue "177". OriginalInvoicevalue and Billofentryvalue are part of
                // the key, so they are not summed.
                _lstInvoiceWise = _lstInvoiceWise.GroupBy(x => new { x.GSTIN, x.VoucherType, x.DocumentNumber, x.Documentdate, x.DocumentType, x.PlaceofSupply, x.ExportType, x.PortCode, x.ShippingBillNumber, x.ShippingBilldate, x.Billofentrynumber, x.Billofentrydate, x.Billofentryvalue, x.BillNumber, x.Billdate, x.OriginalDocumentNumber, x.OriginalDocumentdate, x.OriginalDocumenttype, x.OriginalInvoicevalue, x.RevisedDocumentNumber, x.RevisedDocumentdate, x.RevisedDocumenttype, x.RevisedInvoicevalue }).Select(y => new SummaryInvoiceWise
                {
                    GSTIN = y.Key.GSTIN,
                    VoucherType = y.Key.VoucherType,
                    DocumentNumber = y.Key.DocumentNumber,
                    Documentdate = y.Key.Documentdate,
                    DocumentType = y.Key.DocumentType,
                    PlaceofSupply = y.Key.PlaceofSupply,
                    InvoiceValue = (y.Sum(z => string.IsNullOrEmpty(z.TaxableValue) ? 0 : Convert.ToDecimal(z.TaxableValue))
                                  + y.Sum(z => string.IsNullOrEmpty(z.Integratedtax) ? 0 : Convert.ToDecimal(z.Integratedtax))
                                  + y.Sum(z => string.IsNullOrEmpty(z.Centraltax) ? 0 : Convert.ToDecimal(z.Centraltax))
                                  + y.Sum(z => string.IsNullOrEmpty(z.StateUTtax) ? 0 : Convert.ToDecimal(z.StateUTtax))
                                  + y.Sum(z => string.IsNullOrEmpty(z.Cess) ? 0 : Convert.ToDecimal(z.Cess))).ToString(),
                    TaxableValue = y.Sum(z => string.IsNullOrEmpty(z.TaxableValue) ? 0 : Convert.ToDecimal(z.TaxableValue)).ToString(),
                    Integratedtax = y.Sum(z => string.IsNullOrEmpty(z.Integratedtax) ? 0 : Convert.ToDecimal(z.Integratedtax)).ToString(),
                    Centraltax = y.Sum(z => string.IsNullOrEmpty(z.Centraltax) ? 0 : Convert.ToDecimal(z.Centraltax)).ToString(),
                    StateUTtax = y.Sum(z => string.IsNullOrEmpty(z.StateUTtax) ? 0 : Convert.ToDecimal(z.StateUTtax)).ToString(),
                    Cess = y.Sum(z => string.IsNullOrEmpty(z.Cess) ? 0 : Convert.ToDecimal(z.Cess)).ToString(),
                    ExportType = y.Key.ExportType,
                    PortCode = y.Key.PortCode,
                    ShippingBillNumber = y.Key.ShippingBillNumber,
                    ShippingBilldate = y.Key.ShippingBilldate,
                    Billofentrynumber = y.Key.Billofentrynumber,
                    Billofentrydate = y.Key.Billofentrydate,
                    Billofentryvalue = y.Key.Billofentryvalue,
                    BillNumber = y.Key.BillNumber,
                    Billdate = y.Key.Billdate,
                    OriginalDocumentNumber = y.Key.OriginalDocumentNumber,
                    OriginalDocumentdate = y.Key.OriginalDocumentdate,
                    OriginalDocumenttype = y.Key.OriginalDocumenttype,
                    OriginalInvoicevalue = y.Key.OriginalInvoicevalue,
                    RevisedDocumentNumber = y.Key.RevisedDocumentNumber,
                    RevisedDocumentdate = y.Key.RevisedDocumentdate,
                    RevisedDocumenttype = y.Key.RevisedDocumenttype,
                    RevisedInvoicevalue = (y.Sum(z => string.IsNullOrEmpty(z.TaxableValue) ? 0 : Convert.ToDecimal(z.TaxableValue))
                                  + y.Sum(z => string.IsNullOrEmpty(z.Integratedtax) ? 0 : Convert.ToDecimal(z.Integratedtax))
                                  + y.Sum(z => string.IsNullOrEmpty(z.Centraltax) ? 0 : Convert.ToDecimal(z.Centraltax))
                                  + y.Sum(z => string.IsNullOrEmpty(z.StateUTtax) ? 0 : Convert.ToDecimal(z.StateUTtax))
                                  + y.Sum(z => string.IsNullOrEmpty(z.Cess) ? 0 : Convert.ToDecimal(z.Cess))).ToString()
                }).ToList();

                // Binds the grouped rows. Fields such as HSN have no column of the same name, so
                // they are not written to the grid.
                if (!this.BindDataintoGrids<SummaryInvoiceWise>(fgInvoiceWise, _lstInvoiceWise)) return;
                // PreviewKeyDown sees the key before child controls do, so Escape closes the
                // window even while the grid has focus.
                this.PreviewKeyDown += new KeyEventHandler(HandleKeys);

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] wndInvoiceWiseSummary : " + ex.Message.ToString());
                // The window itself is not closed here; bClose reports the failure to the caller.
                this.bClose = true;
            }
        }

        /// <summary>
        /// Collects the column-1 text of every row whose "Select" cell converts to true. On an
        /// exception it shows the error and returns null, not an empty list.
        /// </summary>
        private List<string> GetCheckedBType()
        {
            try
            {
                List<string> lstType = new List<string>();
                for (int i = 0; i < fgInvoiceWise.GridRows; i++)
                {
                    bool bSelection = Convert.ToBoolean(fgInvoiceWise.GetText(i, "Select"));
                    if (bSelection)
                    {
                        // Uses the column at index 1, not a column looked up by name.
                        lstType.Add(Convert.ToString(fgInvoiceWise.GetText(i, 1)));
                    }
                }
                return lstType.ToList();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GetCheckedBType : " + ex.Message);
                return null;
            }
        }

        #region BUTTON CLICK EVENTS
                
        /// <summary>
        /// Runs when a checkbox cell changes. It acts only on data rows (RowIndex not -1) in the
        /// Selection column whose cell reads false when the event fires. If any other row reads
        /// checked, ChekcMultipleCheckBoxChanged rejects the change and clears this row.
        /// </summary>
        void fgv_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                FGrid fgv = sender as FGrid;

                if (fgv != null)
                {
                    int rowIndex = e.RowIndex;
                    int colIndex = e.ColumnIndex;
                    if (e.RowIndex != -1 && fgv.Columns[colIndex].Name == "Selection" && !Convert.ToBoolean(fgv.GetText(rowIndex, "Selection")))
                    {
                        ChekcMultipleCheckBoxChanged(fgv, rowIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] fgv_CheckedChanged : " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Opens HSN details for the one checked row. More than one checked row fails at once; no
        /// checked row shows the "mandatory" message after the loop. The document and voucher type
        /// read from the grid select the matching raw lines from lstInvoiceWise.
        /// </summary>
        private void btnHSNDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // With -1, the helper counts the checked rows and fails if there are two or more,
                // so the loop below runs for at most one checked row.
                if (!ChekcMultipleCheckBoxChanged(fgInvoiceWise, -1)) return;

                // Picks the property-style column name from the header names present. A grid for
                // revised documents reads the revised number and date; otherwise it reads the
                // plain ones. If neither header exists, the name is an empty string.
                string docnum = fgInvoiceWise.ColumnNames.Contains("Revised Document Number") ? "RevisedDocumentNumber" : fgInvoiceWise.ColumnNames.Contains("Document Number") ? "DocumentNumber" : "";
                string Docdate = fgInvoiceWise.ColumnNames.Contains("Revised Document date") ? "RevisedDocumentdate" : fgInvoiceWise.ColumnNames.Contains("Document date") ? "Documentdate" : "";

                bool bSelection = false;
                for (int i = 0; i < fgInvoiceWise.GridRows; i++)
                {
                    if (Convert.ToBoolean(fgInvoiceWise.GetText(i, "Selection")))
                    {
                        bSelection = true;
                        string sDocumentNumber = Convert.ToString(fgInvoiceWise.GetText(i, docnum));
                        string sDocDate = Convert.ToString(fgInvoiceWise.GetText(i, Docdate));
                        // VoucherType comes from a column that FGridCreation hides. The hidden
                        // column exists so the lookup below can match the voucher type as well as
                        // the document number.
                        int VoucherType = Convert.ToInt32(fgInvoiceWise.GetText(i, "VoucherType"));

                        // Matches raw lines on DocumentNumber. The same number can appear under
                        // different voucher types, which is why VoucherType is also compared.
                        List<SummaryInvoiceWise> lstInvWise = lstInvoiceWise.Where(x => x.VoucherType == VoucherType && x.DocumentNumber == sDocumentNumber).ToList();
                        if (lstInvWise.Count > 0)
                        {
                            // Maps one SummaryHSNWise per raw line, without grouping, so the
                            // detail window gets one entry per stored line with its own amounts.
                            List<SummaryHSNWise> lstHSNWise = lstInvWise.Select(x => new SummaryHSNWise
                            {
                                DocNo = x.DocumentNumber,
                                DocDate = x.Documentdate,
                                HSNCode = x.HSN,
                                Totaltaxablevalue = x.TaxableValue,
                                TotalIntegratedtax = x.Integratedtax,
                                TotalCentraltax = x.Centraltax,
                                TotalStateUTtax = x.StateUTtax,
                                TotalCess = x.Cess
                            }).ToList();

                            wndHSNWise InvWisewndHSNWise = new wndHSNWise("HSN Details", this.objPref, _lstHSNColNames, lstHSNWise);
                            InvWisewndHSNWise.ShowDialog();
                            // ShowDialog blocks until the detail window closes. Then every
                            // Selection cell is cleared, so the next click starts with no row
                            // checked.
                            ResetFGridCheckBoxCheckedRows("Selection", fgInvoiceWise);
                        }
                        else
                        {
                            FMessageBox.Show("No HSN data found", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                // bSelection stays false only when no row had its Selection cell set.
                if (!bSelection)
                {
                    FMessageBox.Show("Selection is mandatory in Grid.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] btnHSNDetails_Click : " + ex.Message.ToString());
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Rebuilds all columns of fgv from lstCol and leaves the grid with zero rows. Each
        /// column's Name and DataPropertyname come from its header with spaces, dots, ampersands
        /// and slashes removed. Returns false after showing and logging any exception.
        /// </summary>
        private bool FGridCreation(FGrid fgv, List<string> lstCol)
        {
            try
            {
                fgv.Columns.Clear();
                if (fgv.GridRows > 0)
                {
                    fgv.Columns.Clear();
                }

                GridColumnDetails column = null;
                ColumnAlignment eAlignment = ColumnAlignment.Left;
                int width = 120;
                for (int i = 0; i < lstCol.Count; i++)
                {
                    // "Selection" becomes an editable, frozen checkbox column 35 wide with an
                    // empty header. Its Name is the literal "Selection" that the selection helpers
                    // read.
                    if (lstCol[i] == "Selection")
                    {
                        GridColumnDetails col = new GridColumnDetails();
                        col.Frozen = true;
                        col.DataPropertyname = "Selection";
                        col.HeaderText = "";
                        col.Name = "Selection";
                        col.ColumnType = GridColumnType.CheckBox;
                        col.DataType = ColumnDataType.Error;
                        col.ColumnAlignment = ColumnAlignment.Center;
                        col.Hidden = false;
                        col.ReadOnly = false;
                        col.Width = 35;
                        col.Frozen = true;
                        fgv.AddColumnToGrid(col);
                    }
                    else
                    {
                        // Money and amount headers are right-aligned, and count or serial headers
                        // are centered. Alignment and width are reset on every pass, so no setting
                        // carries over from the previous column.
                        if (lstCol[i] == "Invoice Value" || lstCol[i] == "Taxable value" || lstCol[i] == "Value" || lstCol[i] == "IGST" || lstCol[i] == "CGST" || lstCol[i] == "Taxable value" || lstCol[i] == "Integrated tax" || lstCol[i] == "Central tax" || lstCol[i] == "State Tax"
                            || lstCol[i] == "Cess" || lstCol[i] == "SGST/UTGST" || lstCol[i] == "State/UT tax" || lstCol[i] == "Total State/UT tax" || lstCol[i] == "Total taxable value" || lstCol[i] == "Total Invoice value"
                            || lstCol[i] == "Total taxable value" || lstCol[i] == "Total Integrated tax" || lstCol[i] == "Total Central tax" || lstCol[i] == "Total State/UT tax" || lstCol[i] == "Total Cess"
                            || lstCol[i] == "Tax payable Reverse Charge" || lstCol[i] == "Tax payable Other than Reverse Charge" || lstCol[i] == "Tax paid Reverse Charge" || lstCol[i] == "Tax paid Other than Reverse Charge"
                            || lstCol[i] == "Adjustment Reverse Charge" || lstCol[i] == "Adjustment Other than Reverse Charge" || lstCol[i] == "Tax/Cess" || lstCol[i] == "Interest" || lstCol[i] == "Late Fee" || lstCol[i] == "Tax"
                            || lstCol[i] == "Interest" || lstCol[i] == "Penalty" || lstCol[i] == "Fee" || lstCol[i] == "Other" || lstCol[i] == "Total" || lstCol[i] == "Bill of entry value")
                        {
                            eAlignment = ColumnAlignment.Right;
                        }
                        else if (lstCol[i] == "S.No" || lstCol[i] == "SNo" || lstCol[i] == "No of Invoices" || lstCol[i] == "Number of Records")
                        {
                            eAlignment = ColumnAlignment.Center;
                        }
                        else
                        {
                            eAlignment = ColumnAlignment.Left;
                        }

                        bool hide = false;

                        // VoucherType is kept but hidden: btnHSNDetails_Click reads it back for
                        // the lookup.
                        if (lstCol[i] == "VoucherType")
                        {
                            hide = true;
                        }

                        // Wide columns for descriptive text: "Description" gets 250, and
                        // "S.No"/"SNo" get 45. Every other header gets 120.
                        if (lstCol[i] == "Description" || lstCol[i] == "Type of Supply" || lstCol[i] == "S.No" || lstCol[i] == "SNo" || lstCol[i] == "Outward/Inward Supply Type")
                        {
                            width = (lstCol[i] == "SNo" || lstCol[i] == "S.No") ? 45 : 250;
                        }
                        else
                        {
                            width = 120;
                        }

                        // Removing the characters makes the Name match a SummaryInvoiceWise
                        // property, which is how BindDataintoGrids finds the column. Example:
                        // "State/UT tax" becomes "StateUTtax" and "Document date" becomes
                        // "Documentdate".
                        column = new GridColumnDetails()
                        {
                            HeaderText = lstCol[i],
                            DataPropertyname = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                            Name = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                            ColumnType = GridColumnType.TextColumn,
                            ColumnAlignment = eAlignment,
                            DataType = ColumnDataType.String,
                            ReadOnly = true,
                            Width = width,
                            Hidden = hide
                        };
                        fgv.AddColumnToGrid(column);
                    }
                }
                fgv.AllowUserToAddRows = false;
                fgv.AllowUserToDeleteRows = false;
                fgv.CellSelection = true;

                fgv.RowHeaderVisible = false;
                fgv.ShowSerialNumber = false;
                fgv.ShowCheckBox = true;
                // Zero rows here is what lets BindDataintoGrids add exactly one row per item.
                fgv.GridRows = 0;

                fgv.DataBind();
                // Removing the handler before adding it means rebuilding the same grid keeps only
                // one subscription.
                fgv.CheckedChanged -= fgv_CheckedChanged;
                fgv.CheckedChanged += fgv_CheckedChanged;

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] FGridCreation : " + ex.Message.ToString());
                return false;
            }
            return true;

        }

        /// <summary>
        /// Places a checkbox over fgTotal at a fixed margin and wires its Checked and Unchecked
        /// events. Both events act on fgInvoiceWise, whatever grid is passed in.
        /// </summary>
        private void AddCheckEAll(FGrid fgTotal)
        {
            chkE = new CheckBox();
            chkE.Visibility = Visibility.Visible;
            chkE.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            chkE.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            chkE.Name = "Selection";
            chkE.Margin = new Thickness() { Left = 10, Top = 5, Right = 0, Bottom = 0 };
            fgTotal.Children.Add(chkE);
            chkE.Checked += new RoutedEventHandler(chkE_Checked);
            chkE.Unchecked += new RoutedEventHandler(chkE_Unchecked);
        }

        private void chkE_Checked(object sender, RoutedEventArgs e)
        {
            SelectUnselectAllInGrid(fgInvoiceWise, sender as CheckBox);
        }

        private void chkE_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectUnselectAllInGrid(fgInvoiceWise, sender as CheckBox);
        }
        /// <summary>
        /// Writes 1 or 0 into the Selection cell of every row whose column-1 text is not empty,
        /// following the checkbox state. An indeterminate (null) state does nothing. After a
        /// select-all with two or more rows, btnHSNDetails_Click rejects the click as a multiple
        /// selection.
        /// </summary>
        private void SelectUnselectAllInGrid(FGrid fgv, CheckBox chk)
        {
            try
            {
                if (chk.IsChecked == true)
                {


                    for (int i = 0; i < fgv.GridRows; i++)
                    {
                        string sAssetNo = Convert.ToString(fgv.GetText(i, 1));
                        // Rows with empty column-1 text are left unchanged in both branches.
                        if (sAssetNo != "")
                        {

                            fgv.SetCellText(i, "Selection", 1);
                        }
                    }
                }
                else if (chk.IsChecked == false)
                {
                    for (int i = 0; i < fgv.GridRows; i++)
                    {
                        string sAssetNo = Convert.ToString(fgv.GetText(i, 1));
                        if (sAssetNo != "")
                        {
                            fgv.SetCellText(i, "Selection", 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] SelectUnselectAllInGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds read-only text columns 120 wide, with no checkbox column and no hidden columns.
        /// "Document Type" is left-aligned, "No of Invoices" centered, and every other header
        /// right-aligned. Unlike FGridCreation, it attaches CheckedChanged without removing it
        /// first and does not reset GridRows.
        /// </summary>
        private bool FGridCreation1(FGrid fgv, List<string> lstCol)
        {
            try
            {
                fgv.Columns.Clear();
                if (fgv.GridRows > 0)
                {
                    fgv.Columns.Clear();
                }

                GridColumnDetails column = null;
                ColumnAlignment eAlignment = ColumnAlignment.Left;
                for (int i = 0; i < lstCol.Count; i++)
                {

                    if (lstCol[i] == "Document Type")
                    {
                        eAlignment = ColumnAlignment.Left;
                    }
                    else if (lstCol[i] == "No of Invoices")
                    {
                        eAlignment = ColumnAlignment.Center;
                        // This column is added here and the loop skips the shared code below, so
                        // "No of Invoices" is added once with centered alignment.
                        column = new GridColumnDetails()
                        {
                            HeaderText = lstCol[i],
                            DataPropertyname = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                            Name = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                            ColumnType = GridColumnType.TextColumn,
                            ColumnAlignment = eAlignment,
                            DataType = ColumnDataType.String,
                            ReadOnly = true,
                            Width = 120
                        };
                        fgv.AddColumnToGrid(column);
                        continue;
                    }
                    else
                    {
                        eAlignment = ColumnAlignment.Right;
                    }

                    column = new GridColumnDetails()
                    {
                        HeaderText = lstCol[i],
                        DataPropertyname = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                        Name = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                        ColumnType = GridColumnType.TextColumn,
                        ColumnAlignment = eAlignment,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgv.AddColumnToGrid(column);
                }

                fgv.AllowUserToAddRows = false;
                fgv.AllowUserToDeleteRows = false; ;
                fgv.CellSelection = true;
                fgv.RowHeaderVisible = false;
                fgv.ShowSerialNumber = false;
                fgv.DataBind();
                fgv.CheckedChanged += fgv_CheckedChanged;

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] FGridCreation1 : " + ex.Message.ToString());
                return false;
            }
            return true;

        }
        /// <summary>
        /// Copies each item of lstDetails into one grid row. Each public instance property whose
        /// name equals a column Name goes into that cell, with null written as an empty string. An
        /// empty list adds no rows and still returns true.
        /// </summary>
        private bool BindDataintoGrids<T>(FGrid DGV, List<T> lstDetails)
        {
            try
            {
                List<string> _lstColumns = new List<string>();

                for (int i = 0; i < DGV.Columns.Count; i++)
                {
                    _lstColumns.Add(DGV.Columns[i].Name);
                }
                // Reflection lets the same code bind any row type, as long as its property names
                // match the column Names made by FGridCreation.
                PropertyInfo[] _ppt = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

                int iRow = 0;
                foreach (T _Det in lstDetails)
                {
                    // Adds a row for the first item and whenever the index passes the current row
                    // count. Starting from 0 rows, items 0, 1 and 2 each add a row, giving 3 rows.
                    // If the grid already had rows, the first item adds one and later items reuse
                    // existing rows.
                    if (iRow == 0 || (iRow + 1) > DGV.GridRows) DGV.AddRowToGrid();
                    for (int j = 0; j < _ppt.Length; j++)
                    {
                        // Properties without a matching column are skipped without error.
                        if (_lstColumns.Where(x => x == _ppt[j].Name).Count() > 0)
                        {
                            object oValue = _ppt[j].GetValue(_Det, null);
                            DGV.SetCellText(iRow, _ppt[j].Name, oValue == null ? "" : oValue);
                        }
                    }
                    iRow++;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] BindDataintoGrids : " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enforces single selection in two modes. With iRow -1, it counts checked rows and fails
        /// when the count reaches 2. With iRow 0 or more, it fails at the first row that reads
        /// checked and clears iRow's Selection cell. Example, iRow -1 with rows 0 and 2 checked:
        /// the count is 1 at row 0 and 2 at row 2, so it shows the message and returns false. A
        /// null grid returns true.
        /// </summary>
        private bool ChekcMultipleCheckBoxChanged(FGrid FGV, int iRow)
        {
            try
            {
                if (FGV != null)
                {

                    int iCount = 0;
                    for (int i = 0; i < FGV.GridRows; i++)
                    {
                        bool cheSelection = Convert.ToBoolean(FGV.GetText(i, "Selection"));

                        // Counting happens only in the -1 mode; the row mode needs just one
                        // checked row to fail.
                        if ((iRow == -1 && cheSelection))
                            iCount++;

                        if ((iRow == -1 && iCount > 1) || (iRow > -1 && cheSelection))
                        {
                            FMessageBox.Show("Multiple selction is not allowed in the Grid.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            // Only the row mode undoes the user's change; the -1 mode leaves the
                            // checks as they are.
                            if (iRow > -1)
                                FGV.SetCellText(iRow, "Selection", false);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndInvoiceWiseSummary] ChekcMultipleCheckBoxChanged : " + ex.Message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Sets the named checkbox column to false on every row, whatever its current value.
        /// </summary>
        private void ResetFGridCheckBoxCheckedRows(String checkboxDataPropertyName, FGrid fGrid)
        {
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                fGrid.SetCellText(i, checkboxDataPropertyName, false);
            }
        }
    }
}
