/*
 * Shows one annexure summary section as a read-only grid and reports which document type the user
 * clicked through the iAnn1Navigate field. The constructor sets the title from the supply type,
 * builds columns from the given header texts and fills them by reflection from Annexure1Summary
 * objects. A column is filled from a property when the header, with spaces, dots, '&' and '/'
 * removed, equals the property name. A click in column 1 maps the row's DocumentType text to 0, 1
 * or 2 and closes the window.
 */
using FControls;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using System.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Windows.Markup;
using System.Reflection;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndSummarySubGrid.xaml
    /// </summary>
    public partial class wndSummarySubGrid : FPopupWindow, IComponentConnector
	{
        /// <summary>
        /// Stays -1 when the window is closed by Escape, the Close button or a click on a row whose
        /// type is not one of the three known names. Otherwise it is 0 for Invoice, 1 for Debit
        /// Note and 2 for Credit Note.
        /// </summary>
        internal int iAnn1Navigate = -1;

        public wndSummarySubGrid(string sOutwardInwardSupplyType, List<string> lstCols, List<DradeVel.DataStructs.Annexure1Summary> lstSummarySubGrids)
        {
            try
            {
                InitializeComponent();

                // Titles starting with "3K" get a fixed width of 680; other titles keep the width
                // from the XAML.
                if (sOutwardInwardSupplyType.StartsWith("3K")) this.Width = 680;
                this.Title = sOutwardInwardSupplyType;

                // If column creation fails, the constructor returns early, so no rows are bound,
                // column 1 is not coloured and Escape is not hooked.
                if (!FGridCreation(fgSummary, lstCols)) return;

                BindDataintoGrids(fgSummary, lstSummarySubGrids);

                // Highlights column 1, the only column whose clicks fgSummary_Click acts on.
                fgSummary.SetColumnColor(1, Brushes.LightBlue);

                PreviewKeyDown += new KeyEventHandler(HandleKeys);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndSummarySubGrid] wndSummarySubGrid : " + ex.Message.ToString());
            }
        }

        private void fgSummary_Click(object sender, FGrid.ClickEventArgs e)
        {
            try
            {
                FGrid sndr = sender as FGrid;
                // Only clicks on a data row in column 1 do anything. The window closes even when
                // the document type is unknown, leaving iAnn1Navigate at its previous value.
                if (e.ColumnIndex == 1 && e.RowIndex > -1)
                {
                    // "DocumentType" is the column name produced from the header "Document Type"
                    // by FGridCreation.
                    string sType = Convert.ToString(sndr.GetText(e.RowIndex, "DocumentType"));
                    if (sType == "Invoice") iAnn1Navigate = 0;
                    else if (sType == "Debit Note") iAnn1Navigate = 1;
                    else if (sType == "Credit Note") iAnn1Navigate = 2;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndSummarySubGrid] fgSummary_Click : " + ex.Message.ToString());
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

		private void HandleKeys(object sender, KeyEventArgs e)
        {
            // To Close Form
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Builds one read-only text column per header, 120 wide. "Document Type" is left-aligned,
        /// "No of Invoices" is centred and every other column is right-aligned. Returns false after
        /// showing and logging any exception.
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

                GridColumnDetails colvdgv = null;
                ColumnAlignment calign = ColumnAlignment.Left;
                for (int i = 0; i < lstCol.Count; i++)
                {
                    if (lstCol[i] == "Document Type") calign = ColumnAlignment.Left;
                    else if (lstCol[i] == "No of Invoices")
                    {
                        calign = ColumnAlignment.Center;
                        // Column names drop spaces, dots, '&' and '/', so "No of Invoices" becomes
                        // "NoofInvoices". This name has to equal a property of the bound type for
                        // BindDataintoGrids to fill it.
                        colvdgv = new GridColumnDetails() { HeaderText = lstCol[i],
                                                            DataPropertyname = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&","").Replace("/",""),
                                                            Name = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&","").Replace("/",""),
                                                            ColumnType = GridColumnType.Text,
                                                            ColumnAlignment = calign,
                                                            DataType = ColumnDataType.String,
                                                            ReadOnly = true,
                                                            Width = 120 };
                        fgv.AddColumnToGrid(colvdgv);
                        continue;
                    }
                    else calign = ColumnAlignment.Right;

                    colvdgv = new GridColumnDetails()
                    {
                        HeaderText = lstCol[i],
                        DataPropertyname = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&","").Replace("/",""),
                        Name = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&","").Replace("/",""),
                        ColumnType = GridColumnType.Text,
                        ColumnAlignment = calign,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 120 
                    };
                    fgv.AddColumnToGrid(colvdgv);
                }

                fgv.AllowUserToAddRows = false;
                fgv.AllowUserToDeleteRows = false;
                fgv.CellSelection = true;
                fgv.RowHeaderVisible = false;
                fgv.ShowSerialNumber = false;
                fgv.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndSummarySubGrid] FGridCreation : " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the grid from any list by matching public instance property names of T to column
        /// names. Properties with no column are ignored, columns with no property stay empty, and
        /// null values are written as empty text.
        /// </summary>
        private bool BindDataintoGrids<T>(FGrid DGV, List<T> lstDetails)
        {
            try
            {
                List<string> sPropNamesGrid = new List<string>();
                for (int i = 0; i < DGV.Columns.Count; i++)
                {
                    sPropNamesGrid.Add(DGV.Columns[i].Name);
                }

                PropertyInfo[] _ppt = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                int j = 0;
                foreach (T det in lstDetails)
                {
                    // A row is added for the first item, and for later items only when the grid
                    // has fewer than j + 1 rows. Item j always writes to row j.
                    if (j == 0 || j + 1 > DGV.GridRows) DGV.AddRowToGrid();
                    for (int k = 0; k < _ppt.Length; k++)
                    {
                        // Matching is exact and case-sensitive, so a property named DocumentType
                        // fills only a column named exactly "DocumentType".
                        if (sPropNamesGrid.Where(x => x == _ppt[k].Name).Count() > 0)
                        {
                            object sPropVal = _ppt[k].GetValue(det, null);
                            DGV.SetCellText(j, _ppt[k].Name, sPropVal == null ? "" : sPropVal);
                        }
                    }
                    j++;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndSummarySubGrid] BindDataintoGrids : " + ex.Message.ToString());
                return false;
            }
            return true;
        }
    }
}
