/*
 * Lets the user pick exactly one return from a list of ClsReturnsTax records and exposes that
 * choice through public fields after the window closes. The constructor builds the grid columns,
 * fills one row per record and hooks the Escape key. Rows whose year ID differs from
 * BL.GetiYearID.iYearID get a year-range suffix and a peach background. Post counts the checked
 * rows, and only when exactly one is checked does it copy that row's hidden values into the fields
 * before closing. Escape and Close reset the fields first, so a cancelled window leaves 0, empty
 * strings and "0.00".
 */
using FControls;
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Markup;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndReturnsPosting.xaml
    /// </summary>
    public partial class wndReturnsPosting : FPopupWindow, IComponentConnector
    {
        private DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();
        // Object of General Preferences
        private DradeVel.DataStructs.GSTPreferences objPref = new DradeVel.DataStructs.GSTPreferences();
        // BL From Preferences Class
        private DradeVel.BL.BLPreferences objBLPref = new DradeVel.BL.BLPreferences();
        private DradeVel.BL.BussinessEntities objBE = new DradeVel.BL.BussinessEntities();
        // List Data Structs Variables
        private List<DradeVel.DataStructs.ClsReturnsTax> lstReturnsData = new List<DradeVel.DataStructs.ClsReturnsTax>();

        /// <summary>
        /// Result of the selection: these stay at their defaults unless btnPost_Click copies a
        /// checked row into them. They are public so they can still be read from outside once Close
        /// has run.
        /// </summary>
        public int iSelectVType = 0;
        public int iSelectedYearID = 0;
        public string sSelectedInvNo = "";
        public string sSelectedInvDate = "";
        public string sSelectedAmount = "0.00";

        /// <summary>
        /// The order matters: the columns must exist before BindReturnsData writes cells by column
        /// name. Any exception is shown and logged rather than rethrown, so the window can still
        /// open with a partly built grid.
        /// </summary>
        public wndReturnsPosting(List<DradeVel.DataStructs.ClsReturnsTax> lstData)
        {
            try
            {
                this.InitializeComponent();
                lstReturnsData = lstData;
                FGVCreation();
                BindReturnsData(lstReturnsData);
                // PreviewKeyDown is a tunnelling event, so Escape reaches HandleKeys even when the
                // focused grid cell would otherwise consume the key.
                PreviewKeyDown += new KeyEventHandler(HandleKeys);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReturnsPosting] wndReturnsPosting : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Escape is treated like the Close button: the selection fields go back to their defaults
        /// so a previous choice is not reported after cancelling.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            // To Close Form
            if (e.Key == Key.Escape)
            {
                iSelectVType = 0;
                iSelectedYearID = 0;
                sSelectedInvNo = "";
                sSelectedInvDate = "";
                sSelectedAmount = "0.00";
                this.Close();
            }
        }

        /// <summary>
        /// Columns are addressed later by their Name (for example "Selection" or "iVType") in
        /// SetCellText and GetText, so renaming a column here requires the same change in every
        /// lookup.
        /// </summary>
        private void FGVCreation()
        {
            try
            {
                fgReturns.Columns.Clear();

                if (fgReturns.GridRows > 0)
                {
                    fgReturns.Columns.Clear();
                }

                GridColumnDetails colvdgv = null;
                // Checkbox column used for picking a row; btnPost_Click and
                // GetDataGridCheckBoxCheckedCount read it by the name "Selection".
                colvdgv = new GridColumnDetails() { HeaderText = "", DataPropertyname = "Selection", Name = "Selection", ColumnAlignment = ColumnAlignment.Left, ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Boolean, Width = 35 };
                fgReturns.AddColumnToGrid(colvdgv);

                colvdgv = new GridColumnDetails() { HeaderText = "Voucher Type", DataPropertyname = "Name", Name = "Name", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = ColumnDataType.String, ReadOnly = false, Width = 220 };
                fgReturns.AddColumnToGrid(colvdgv);

                colvdgv = new GridColumnDetails() { HeaderText = "Amount", DataPropertyname = "dAmount", Name = "dAmount", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = false, Width = 100 };
                fgReturns.AddColumnToGrid(colvdgv);

                // The hidden columns carry the record's voucher type, year ID, invoice number and
                // invoice date, so btnPost_Click can read them back from the chosen row without
                // indexing into lstReturnsData.
                colvdgv = new GridColumnDetails() { HeaderText = "VType", DataPropertyname = "iVType", Name = "iVType", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = true, Width = 10 };
                fgReturns.AddColumnToGrid(colvdgv);

                colvdgv = new GridColumnDetails() { HeaderText = "iYearID", DataPropertyname = "iYearID", Name = "iYearID", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = true, Width = 10 };
                fgReturns.AddColumnToGrid(colvdgv);

                colvdgv = new GridColumnDetails() { HeaderText = "sInvNo", DataPropertyname = "sInvNo", Name = "sInvNo", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = true, Width = 10 };
                fgReturns.AddColumnToGrid(colvdgv);

                colvdgv = new GridColumnDetails() { HeaderText = "sInvDate", DataPropertyname = "sInvDate", Name = "sInvDate", ColumnType = GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = true, Width = 10 };
                fgReturns.AddColumnToGrid(colvdgv);

                fgReturns.AllowUserToAddRows = false;
                fgReturns.AllowUserToDeleteRows = true;
                fgReturns.CellSelection = true;
                fgReturns.RowHeaderVisible = true;
                fgReturns.ShowSerialNumber = true;
                fgReturns.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReturnsPosting] FGVCreation : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds one grid row per record, in list order. An empty list leaves the grid with
        /// columns and no rows.
        /// </summary>
        private void BindReturnsData(List<DradeVel.DataStructs.ClsReturnsTax> lstDetails)
        {
            try
            {
                // Rebuilds the columns before adding rows, so every bind starts from the same
                // column layout.
                FGVCreation();
                String sYear = string.Empty;
                // The accounting date is stored as an integer in the application properties;
                // IntToDate turns it into a date whose Year serves as the base for labelling rows
                // from other years.
                int iDate = Convert.ToInt32(Application.Current.Properties["AccountingDate"]);
                int iYear = new DradeVel.BL.BL_DateTime().IntToDate(iDate).Year;

                if (lstDetails.Count() > 0)
                {
                    for (int i = 0; i < lstDetails.Count(); i++)
                    {
                        bool IsPrevYear = false;
                        sYear = string.Empty;

                        if (lstDetails[i].iYearID != BL.GetiYearID.iYearID)
                        {
                            // Counts back from the current year by the gap in year IDs. Example:
                            // iYear 2024, current year ID 5, row year ID 3 gives y = 2022 and the
                            // suffix " (2022-2023)".
                            int y = (iYear - (BL.GetiYearID.iYearID - lstDetails[i].iYearID));
                            sYear = " (" + y.ToString() + "-" + (y + 1).ToString() + ")";
                            IsPrevYear = true;
                        }

                        // Cells are addressed by the loop index i, so rows line up with lstDetails
                        // only when the grid starts with no rows.
                        fgReturns.AddRowToGrid();
                        fgReturns.SetCellText(i, "Name", lstDetails[i].VoucherType + sYear);
                        // The "F02" format with the invariant culture always gives two decimals
                        // and a '.' separator, for example 1234.5 becomes "1234.50". This text is
                        // what later lands in sSelectedAmount.
                        fgReturns.SetCellText(i, "dAmount", lstDetails[i].dAmount.ToString("F02", CultureInfo.InvariantCulture));
                        fgReturns.SetCellText(i, "iVType", lstDetails[i].iVType);
                        fgReturns.SetCellText(i, "iYearID", lstDetails[i].iYearID);
                        fgReturns.SetCellText(i, "sInvNo", lstDetails[i].sInvoiceNo);
                        fgReturns.SetCellText(i, "sInvDate", lstDetails[i].iDate);

                        if (IsPrevYear)
                        {
                            // Marks rows from a year other than the current one, matching the year
                            // suffix added to the name.
                            fgReturns.SetRowColor(i, Brushes.PeachPuff);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReturnsPosting] BindReturnsData() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Counts the rows whose cell in the given column converts to true. btnPost_Click uses the
        /// count to require a single choice.
        /// </summary>
        private int GetDataGridCheckBoxCheckedCount(string dataPropertyName, FGrid FGridView)
        {
            int checkBoxColumnSelectedCount = 0;

            for (int iCount = 0; iCount < FGridView.GridRows; iCount++)
            {
                bool isChecked = Convert.ToBoolean(FGridView.GetText(iCount, dataPropertyName));
                if (isChecked)
                {
                    checkBoxColumnSelectedCount = checkBoxColumnSelectedCount + 1;
                }
            }
            return checkBoxColumnSelectedCount;
        }

        /// <summary>
        /// Accepts only a single checked row. With none it shows an error and keeps the window
        /// open; with several it clears every checkbox, refocuses the grid and keeps the window
        /// open.
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iSelectionCount;

                iSelectionCount = GetDataGridCheckBoxCheckedCount("Selection", fgReturns);
                if (iSelectionCount == 0)
                {
                    FMessageBox.Show("Please select at least one selection box on this Returns Posting.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (iSelectionCount > 1)
                {
                    FMessageBox.Show("Too many checked rows to post. Check only one checkbox to post.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Clears all checks rather than guessing which one was meant, so the user has
                    // to pick again.
                    ResetFGridCheckBoxCheckedRows("Selection", fgReturns);
                    fgReturns.Focus();
                    return;
                }
                else
                {
                    // Exactly one row is checked here, so the first match is the only one and the
                    // loop stops there.
                    for (int i = 0; i < fgReturns.GridRows; i++)
                    {
                        bool bChecked = Convert.ToBoolean(fgReturns.GetText(i, "Selection"));
                        if (bChecked)
                        {
                            iSelectVType = Convert.ToInt32(fgReturns.GetText(i, "iVType"));
                            iSelectedYearID = Convert.ToInt32(fgReturns.GetText(i, "iYearID"));
                            sSelectedInvNo = Convert.ToString(fgReturns.GetText(i, "sInvNo"));
                            sSelectedInvDate = Convert.ToString(fgReturns.GetText(i, "sInvDate"));
                            // The amount is taken as the formatted grid text, not as a number.
                            sSelectedAmount = Convert.ToString(fgReturns.GetText(i, "dAmount"));
                            break;
                        }
                    }
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndReturnsPosting] btnPost_Click() : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same reset as the Escape key, so closing without posting never reports a selection.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            iSelectVType = 0;
            iSelectedYearID = 0;
            sSelectedInvNo = "";
            sSelectedInvDate = "";
            sSelectedAmount = "0.00";
            this.Close();
        }

        /// <summary>
        /// Reset FGrid All rows under its Data-Property CheckBox column
        /// </summary>
        /// <param name="checkboxDataPropertyName"></param>
        private void ResetFGridCheckBoxCheckedRows(string checkboxDataPropertyName, FGrid fGrid)
        {
            // Writes false into the named column on every row, unchecking all checkboxes.
            for (int iCount = 0; iCount < fGrid.GridRows; iCount++)
            {
                fGrid.SetCellText(iCount, checkboxDataPropertyName, false);
            }
        }
    }
}
