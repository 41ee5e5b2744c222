/*
 * Shows a read-only popup grid of HSN-wise summary rows. The constructor puts the first row's
 * document number and date into labels, builds one text column per supplied header, and then
 * copies the matching property values of each SummaryHSNWise into the grid. Column names are
 * derived from the header text, and binding relies on those names equalling property names, so the
 * columns must exist before binding runs. The Close button and Escape close the window, and errors
 * are shown in a message box and logged.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Threading;
using System.Reflection;
using System.ComponentModel;

namespace DradeVel.UI
{
    public partial class wndHSNWise : FControls.FPopupWindow
    {
        public wndHSNWise(string sFormName, GSTPreferences _Pref, List<string> lstColNames, List<SummaryHSNWise> _lsHSN)
        {
           
            // Any exception is caught here, shown and logged, and the window is left partly set
            // up; this includes the index error raised when _lsHSN is empty.
            try
            {
                InitializeComponent();

                base.Title = sFormName;

                // The labels show the values of the first item only.
                lblDocNo.Content = _lsHSN[0].DocNo;
                lblDocDate.Content = _lsHSN[0].DocDate;

                //// col creation
                if (!FGridCreation(fgHSNWise, lstColNames)) return;
                // Binding must follow column creation because it finds columns by the names
                // FGridCreation derives; a false result from either call returns before the Escape
                // handler below is attached.
                if (!BindDataintoGrids(fgHSNWise, _lsHSN)) return; 

                this.PreviewKeyDown += new KeyEventHandler(HandleKeys);

            }

            catch (Exception exp)
            {
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndHSNWise] wndHSNWise : " + exp.Message);
            }

        }



        #region "Methods"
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
        /// Rebuilds fgv's columns from header texts and returns false after showing and logging any
        /// exception. Headers for amounts are right-aligned, counts and serial numbers are centred,
        /// and the rest are left-aligned; every column is a read-only string text box 120 wide.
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

                GridColumnDetails col = null;

                ColumnAlignment _crAlign;

                for (int i = 0; i < lstCol.Count; i++)
                {
                    // Matching is exact and case-sensitive, so a header like "Taxable Value" with
                    // a capital V falls through to left alignment.
                    if (lstCol[i] == "Invoice Value" || lstCol[i] == "Taxable value" || lstCol[i] == "Value" || lstCol[i] == "IGST" || lstCol[i] == "CGST" || lstCol[i] == "Taxable value" || lstCol[i] == "Integrated tax" || lstCol[i] == "Central tax" || lstCol[i] == "State Tax" || lstCol[i] == "Cess" || lstCol[i] == "SGST/UTGST" || lstCol[i] == "State/UT tax" || lstCol[i] == "Total State/UT tax" || lstCol[i] == "Total taxable value" || lstCol[i] == "Total Invoice value" || lstCol[i] == "Total taxable value" || lstCol[i] == "Total Integrated tax" || lstCol[i] == "Total Central tax" || lstCol[i] == "Total State/UT tax" || lstCol[i] == "Total Cess" || lstCol[i] == "Tax payable Reverse Charge" || lstCol[i] == "Tax payable Other than Reverse Charge" || lstCol[i] == "Tax paid Reverse Charge" || lstCol[i] == "Tax paid Other than Reverse Charge" || lstCol[i] == "Adjustment Reverse Charge" || lstCol[i] == "Adjustment Other than Reverse Charge" || lstCol[i] == "Tax/Cess" || lstCol[i] == "Interest" || lstCol[i] == "Late Fee" || lstCol[i] == "Tax" || lstCol[i] == "Interest" || lstCol[i] == "Penalty" || lstCol[i] == "Fee" || lstCol[i] == "Other" || lstCol[i] == "Total" || lstCol[i] == "Bill of entry value")
                        _crAlign = ColumnAlignment.Right;
                    else if (lstCol[i] == "S.No" || lstCol[i] == "SNo" || lstCol[i] == "No of Invoices"|| lstCol[i] == "Number of Records")
                        _crAlign = ColumnAlignment.Center;
                    else
                        _crAlign = ColumnAlignment.Left;
                    // Name and DataPropertyname strip spaces, dots, ampersands and slashes from
                    // the header, so "S.No" becomes "SNo" and "SGST/UTGST" becomes "SGSTUTGST";
                    // BindDataintoGrids fills a column only when a property of the row type has
                    // exactly this name.
                    col = new GridColumnDetails()
                    {
                        HeaderText = lstCol[i],
                        DataPropertyname = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/",""),
                        Name = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", ""),
                        ColumnType = GridColumnType.TextBox,
                        ColumnAlignment = _crAlign,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120
                    };
                    fgv.AddColumnToGrid(col);
                }
                // Grid settings are applied after all columns are added and before DataBind.
                fgv.AllowUserToAddRows = false;
                fgv.AllowUserToDeleteRows = false;
                fgv.CellSelection = true;
                fgv.RowHeaderVisible = false;
                fgv.ShowSerialNumber = false;
                fgv.DataBind();

            }
            catch (Exception exp)
            {
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndHSNWise] FGridCreation : " + exp.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies each item of lstDetails into a grid row by reflection. For every public instance
        /// property of T whose name equals a column Name, its value is written to that cell, with
        /// null written as an empty string; properties without a matching column are skipped.
        /// Returns false after showing and logging any exception.
        /// </summary>
        private bool BindDataintoGrids<T>(FGrid DGV, List<T> lstDetails)
        {
            try
            {
                List<string> lstCol = new List<string>();
                for (int i = 0; i < DGV.Columns.Count; i++)
                {
                    lstCol.Add(DGV.Columns[i].Name);
                }

                PropertyInfo[] pt = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

                int iRows = 0;
                foreach (var _info in lstDetails)
                {
                    // A row is added for the first item, and after that only when the grid has
                    // fewer than iRows + 1 rows; for the third item (iRows 2), a row is added
                    // unless GridRows is already 3 or more.
                    if (iRows == 0 || (iRows + 1) > DGV.GridRows)
                        DGV.AddRowToGrid();
                    for (int x = 0; x < pt.Length; x++)
                    {
                        if (lstCol.Where(k => k == pt[x].Name).Count() > 0)
                        {
                            object _val = pt[x].GetValue(_info, null);
                            DGV.SetCellText(iRows, pt[x].Name, _val == null ? "" : _val);
                        }
                    }
                    iRows++;
                }
            }
            catch (Exception exp)
            {
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndHSNWise] BindDataintoGrids : " + exp.Message);
                return false;
            }
            return true;
        }

      
        #endregion
    }
}
