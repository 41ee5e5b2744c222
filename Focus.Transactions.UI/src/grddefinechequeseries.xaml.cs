/*
 * Edits the list of cheque number series for one bank account. Choosing an account loads its
 * series from the server into the grid. Rows are then changed only on screen through the From, To
 * and Active inputs and btnAdd, whose caption text decides whether it adds or updates. CheckSeries
 * rejects a range that overlaps another row. Nothing reaches the server until Save sends every
 * grid row as one definition, or Delete removes all series of the account after a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FControls;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
using WelneTor;
using System.Data.SqlTypes;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for grdDefineChequeSeries.xaml
    /// </summary>
    public partial class grdDefineChequeSeries : Grid, ITabMdi
    {
        FGrid grdChequeSeries = new FGrid();
        /// <summary>
        /// WPF can raise Loaded more than once, for example when the element is added to the visual
        /// tree again; the flag keeps the setup to the first time.
        /// </summary>
        bool m_bCallOnce = false;        
        /// <summary>
        /// Sum of the measured text widths of the columns, built in CreateColumnsRgrid.
        /// </summary>
        double m_dTotalWidth = 0;
        /// <summary>
        /// Column positions must match the order in which CreateColumnsRgrid adds From, To and
        /// Active.
        /// </summary>
        private const int iFromCol = 0;
        private const int iToCol = 1;
        private const int iActiveCol = 2;
        /// <summary>
        /// Replaced with the server's list each time GetChequeSeriesDetails runs.
        /// </summary>
        List<Focus.Transactions.DataStructs.ChequeSeries> arrChequeSeries;

        public grdDefineChequeSeries()
        {
            InitializeComponent();
            // Columns exist before any account is chosen, so the loading and editing code can
            // address cells by index.
            CreateColumnsRgrid();
            arrChequeSeries = new List<Focus.Transactions.DataStructs.ChequeSeries>();
        }

        /// <summary>
        /// Event called when window loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bCallOnce == true)
            {
                return;
            }
            m_bCallOnce = true;
            // Limits the account picker to accounts whose type value is 2.
            optAccount.Filter = string.Format("a.iAccountType={0}", 2);
        }

        /// <summary>
        /// Create Column for grid
        /// </summary>
        private void CreateColumnsRgrid()
        {
            // Columns are cleared first so a second call does not add a second set.
            grdChequesSeries.Columns.Clear();
            grdChequesSeries.AddColumn(new ColumnDetails { HeaderText = "From", DataType = MasterDataType.AlphaNumeric, ColumnAlignment = ColumnAlignment.Center });
            grdChequesSeries.AddColumn(new ColumnDetails { HeaderText = "To", DataType = MasterDataType.AlphaNumeric, ColumnAlignment = ColumnAlignment.Center });
            grdChequesSeries.AddColumn(new ColumnDetails { HeaderText = "Active", DataType = MasterDataType.Checkbox, ColumnAlignment = ColumnAlignment.Center });

            for (int iCount = 0; iCount < grdChequesSeries.Columns.Count; iCount++)
            {
                // Each column's ToString text is measured in Verdana at size 10 with en-us
                // culture, and its width is added to m_dTotalWidth.
                System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(
                      grdChequesSeries.Columns[iCount].ToString(),
                      System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                      FlowDirection.LeftToRight,
                      new System.Windows.Media.Typeface("Verdana"),
                      10,
                      System.Windows.Media.Brushes.Black);

                m_dTotalWidth += formattedText.Width;
            }
        }

        private void GetChequeSeriesDetails(int iMasterId)
        {
            Output result = new Output();

            // The request uses the picker's current account.
            result = GlobalPref.CallServeRequest(TransMethods.GetChequeSeries, optAccount.SelectedID);
            // ToList throws if the server returns no series array, so the null check below does
            // not cover that case.
            arrChequeSeries = ((Focus.Transactions.DataStructs.ChequeSeriesDefinition)result.ReturnData).ChequeSeries.ToList<Focus.Transactions.DataStructs.ChequeSeries>();
            // Save is enabled even when the account has no series yet, so the first series can be
            // added and saved.
            btnSave.IsEnabled = true;
            if (arrChequeSeries != null && arrChequeSeries.Count > 0)
            {
                int iRow = 0;
                int iCol = 0;
                btnDelete.IsEnabled = true;
                // Rows are appended to whatever the grid holds, so callers clear the grid first,
                // as optAccount_SelectedIDChanged does.
                grdChequesSeries.AddRows(arrChequeSeries.Count);                

                for (iRow = 0; iRow < arrChequeSeries.Count; iRow++)
                {
                    iCol = 0;
                    // Cells are filled in the fixed column order From, To, Active.
                    grdChequesSeries.SetCellText(iRow, iCol, arrChequeSeries[iRow].From);
                    iCol++;
                    grdChequesSeries.SetCellText(iRow, iCol, arrChequeSeries[iRow].To);
                    iCol++;
                    grdChequesSeries.SetCellText(iRow, iCol, arrChequeSeries[iRow].Active);
                }
            }
        }

        private void SaveChequeSeries()
        {
            int iIndex = 0;
            Focus.Transactions.DataStructs.ChequeSeriesDefinition objchqsereisdefn = new Focus.Transactions.DataStructs.ChequeSeriesDefinition();
            List<Focus.Transactions.DataStructs.ChequeSeries> arrsetails = new List<Focus.Transactions.DataStructs.ChequeSeries>();

            objchqsereisdefn.AccountId = optAccount.SelectedID;
            // With no rows in the grid nothing is sent and no message is shown.
            if (grdChequesSeries.DataSource != null)
            {
                // Every grid row is sent, active or not, as a single definition for the chosen
                // account.
                for (iIndex = 0; iIndex < ((Object[])grdChequesSeries.DataSource).Length; iIndex++)
                {
                    Focus.Transactions.DataStructs.ChequeSeries objchqseriesdtls = new Focus.Transactions.DataStructs.ChequeSeries();
                    objchqseriesdtls.From = Convert.ToString(grdChequesSeries.GetCellText(iIndex, iFromCol));
                    objchqseriesdtls.To = Convert.ToString(grdChequesSeries.GetCellText(iIndex, iToCol));
                    // The Active cell holds the check box value stored by btnAdd_Click or loaded
                    // from the server.
                    objchqseriesdtls.Active = Convert.ToBoolean(grdChequesSeries.GetCellText(iIndex, iActiveCol));
                    arrsetails.Add(objchqseriesdtls);
                }
                objchqsereisdefn.ChequeSeries = arrsetails.ToArray();

                if ((bool)GlobalPref.CallServeRequest(TransMethods.SaveChequeSeries, objchqsereisdefn).ReturnData)
                {
                    General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Success, "Data saved successfully");
                    // After a successful save the series are reloaded and then cleared off the
                    // screen, and the picker is set to -1, which optAccount_SelectedIDChanged
                    // ignores, so the screen ends empty.
                    GetChequeSeriesDetails(optAccount.SelectedID);
                    ClearForm();
                    ClearGrid();
                    optAccount.SelectedID = -1;
                }
                else
                {
                    General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Error occured while saving");
                }
            }
        }

        private void ClearForm()
        {
            txtFrom.Text = string.Empty;
            txtTo.Text = string.Empty;
            chkUsed.IsChecked = false;
        }

        private void ClearGrid()
        {
            grdChequesSeries.DataSource = null;
            grdChequesSeries.RefreshGrid();
        }

        private void DeleteChequeSeries()
        {
            if ((bool)GlobalPref.CallServeRequest(TransMethods.DeleteChequeSeries, optAccount.SelectedID).ReturnData)
            {
                General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Success, "Data deleted successfully");
                GetChequeSeriesDetails(optAccount.SelectedID);
                ClearForm();
                ClearGrid();
                optAccount.SelectedID = -1;
            }
            else
            {
                General.StatusBar.SetMessage(FControls.FStatusControl.ImageType.Error, "Error occured while deleting");
            }
        }


        /// <summary>
        /// Both ends are inclusive: IsOverlapping(150, 100, 150) is true and IsOverlapping(151,
        /// 100, 150) is false.
        /// </summary>
        private bool IsOverlapping(int iValue, int iStart, int iEnd)
        {
            if (iValue>=iStart && iValue <= iEnd)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Needs both boxes filled with whole numbers and From no greater than To. From equal to To
        /// is a one-cheque series. Non-numeric text returns false.
        /// </summary>
        private bool IsValid()
        {
            if (txtFrom.Text.Length > 0 && txtTo.Text.Length > 0)
            {
                int iFromValue;
                int iToValue;
                // The single & runs both TryParse calls, so iToValue is always assigned before the
                // comparison below; with && the compiler would reject its use.
                bool bNumeric = int.TryParse(txtFrom.Text, out iFromValue) & int.TryParse(txtTo.Text, out iToValue);
               
                // From equal to To passes; From 200 with To 150 fails.
                if (!bNumeric || txtTo.Text.Length == 0 || txtFrom.Text.Length == 0 || iToValue < iFromValue)
                {
                    General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "Invalid data " + string.Empty);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "Text box can not be empty");
                return false;
            }
        }

        private bool ValidateSeriesNumer()
        {
            if (CheckSeries() == false)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool CheckSeries()
        {
            int iRow = 0;
            int iFromValue = 0;
            int iToValue = 0;
            int iGridFrom = 0;
            int iGridTo = 0;
            int iSelectedRow = 0;
       
            if (IsValid()==false)
            {
                return false;
            }
            else
            {
                // These conversions cannot fail here because IsValid has already parsed both
                // boxes.
                iFromValue = Convert.ToInt32(txtFrom.Text);
                iToValue = Convert.ToInt32(txtTo.Text);
                // When adding, no row is skipped, so a new range is checked against every row.
                iSelectedRow = btnAdd.Content.ToString() == "_Update Cheque" ? grdChequesSeries.CurrentRowIndex : -1;

                if (grdChequesSeries.DataSource != null && ((Object[])grdChequesSeries.DataSource).Length > 0)
                {
                    // In update mode the edited row is skipped, so changing 100-150 to 100-160 is
                    // not compared with its own old values.
                    for (iRow = 0; iRow < ((Object[])grdChequesSeries.DataSource).Length; iRow++)
                    {
                        if (iRow != iSelectedRow)
                        {
                            // Grid text is converted with Convert.ToInt32, so a non-numeric cell
                            // throws here.
                            iGridFrom = Convert.ToInt32(grdChequesSeries.GetCellText(iRow, iFromCol));
                            iGridTo = Convert.ToInt32(grdChequesSeries.GetCellText(iRow, iToCol));

                            // The three tests together catch any overlap: with a row of 100-150, a
                            // new 90-120 fails the first test, 140-160 the second, and 90-160,
                            // which encloses the row, the third, since 100 lies in 90-160.
                            if (IsOverlapping(iFromValue, iGridFrom, iGridTo))
                            {
                                General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "Overlap cheque no");
                                return false;
                            }

                            if (IsOverlapping(iToValue, iGridFrom, iGridTo))
                            {
                                General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "Overlap cheque no");
                                return false;
                            }

                            if (IsOverlapping(iGridFrom, iFromValue, iToValue))
                            {
                                General.StatusBar.SetMessage(FStatusControl.ImageType.Error, "Overlap cheque no");
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }
                
        private void optAccount_SelectedIDChanged(object sender, OptionArgs o)
        {
            // -1 means the picker was cleared by code such as Save, Delete or Clear, so nothing is
            // reloaded.
            if (optAccount.SelectedID == -1)
            {
                return;
            }

            // The editor and grid are emptied before loading so AddRows starts from an empty grid.
            ClearForm();
            ClearGrid();
            GetChequeSeriesDetails(optAccount.SelectedID);
            btnAdd.IsEnabled = true;
            // A newly chosen account always starts in add mode.
            btnAdd.Content = "_Add Cheque";
        }

        private void grdChequesSeries_RowClick(object sender, RGrid.RowClickEventArgs e)
        {
            // The editor is reset first, so a click on a row index past the data leaves it empty
            // and in add mode.
            txtFrom.Text = txtTo.Text=string.Empty;
            btnAdd.Content = "_Add Cheque";
            chkUsed.IsChecked = false;
            // Selection is cleared, then set to the clicked row alone.
            grdChequesSeries.SelectedRowIndex = new int[] { };

            // A click while DataSource is null leaves the editor empty in add mode.
            if (grdChequesSeries.DataSource != null && e.RowIndex < ((Object[])grdChequesSeries.DataSource).Length)
            {
                txtFrom.Text = Convert.ToString(grdChequesSeries.GetCellText(e.RowIndex, iFromCol));
                txtTo.Text = Convert.ToString(grdChequesSeries.GetCellText(e.RowIndex, iToCol));
                chkUsed.IsChecked = Convert.ToBoolean(grdChequesSeries.GetCellText(e.RowIndex, iActiveCol));
                btnAdd.Content = "_Update Cheque";
                grdChequesSeries.SelectedRowIndex = new int[] { e.RowIndex };
                grdChequesSeries.RefreshGrid();
            }
            // Remove is enabled after any click, even one that selected no row.
            btnRemove.IsEnabled = true;
        }

        private void grdChequesSeries_RowSelectionChanged(object sender, RGrid.RowSelectionChangedEventArgs e)
        {
            txtFrom.Text = txtTo.Text = string.Empty;
            btnAdd.Content = "_Add Cheque";
            chkUsed.IsChecked = false;
            grdChequesSeries.SelectedRowIndex = new int[] {};

            // Only a selected row is copied into the editor; a deselection leaves the editor empty
            // and in add mode.
            if (grdChequesSeries.DataSource != null && e.RowIndex < ((Object[])grdChequesSeries.DataSource).Length && e.IsSelected == true)
            {
                txtFrom.Text = Convert.ToString(grdChequesSeries.GetCellText(e.RowIndex, iFromCol));
                txtTo.Text = Convert.ToString(grdChequesSeries.GetCellText(e.RowIndex, iToCol));
                chkUsed.IsChecked = Convert.ToBoolean(grdChequesSeries.GetCellText(e.RowIndex, iActiveCol));
                btnAdd.Content = "_Update Cheque";
                grdChequesSeries.SelectedRowIndex = new int[] {e.RowIndex};
            }
            btnRemove.IsEnabled = true;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            int iRowIndex = 0;
            int iColumn = 0;
            string strAdd = "_Add Cheque";
            string strUpdate = "_Update Cheque";

            // The button caption is the mode flag; these strings must match exactly the ones set
            // elsewhere and the one CheckSeries tests.
            if (btnAdd.Content.ToString() == strAdd)
            {
                if (ValidateSeriesNumer() == true)
                {
                    grdChequesSeries.AddRows(1);
                    // The row added just above is the last one in DataSource.
                    iRowIndex = ((Object[])grdChequesSeries.DataSource).Length - 1;
                    grdChequesSeries.SetCellText(iRowIndex, iColumn++, txtFrom.Text);
                    grdChequesSeries.SetCellText(iRowIndex, iColumn++, txtTo.Text);
                    grdChequesSeries.SetCellText(iRowIndex, iColumn, chkUsed.IsChecked);
                }
            }
            else if (btnAdd.Content.ToString() == strUpdate)
            {
                // CurrentRowIndex is -1 when no row is current, and then nothing is updated.
                iRowIndex = grdChequesSeries.CurrentRowIndex;
                if (iRowIndex != -1 && ValidateSeriesNumer() == true)
                {
                    grdChequesSeries.SetCellText(iRowIndex, iColumn++, txtFrom.Text);
                    grdChequesSeries.SetCellText(iRowIndex, iColumn++, txtTo.Text);
                    grdChequesSeries.SetCellText(iRowIndex, iColumn, chkUsed.IsChecked);
                }
                // Update mode always falls back to add mode, even when validation failed.
                btnAdd.Content = "_Add Cheque";
            }

            // The inputs are cleared on every path, including a failed check, so rejected input
            // must be typed again.
            ClearForm();
            grdChequesSeries.RefreshGrid();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (grdChequesSeries.CurrentRowIndex > -1)
            {
                int iRow = grdChequesSeries.CurrentRowIndex;
                grdChequesSeries.DeleteRow(iRow);
                grdChequesSeries.RefreshGrid();
                ClearForm();
            }
            // Remove is disabled after each use until another row is clicked or selected.
            btnRemove.IsEnabled = false;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clears everything on screen and disables Save and Delete; the server data is not
            // touched.
            optAccount.SelectedID = -1;
            txtFrom.Text = string.Empty;
            txtTo.Text = string.Empty;
            chkUsed.IsChecked = false;
            grdChequesSeries.DataSource = null;
            grdChequesSeries.RefreshGrid();
            btnAdd.Content = "_Add Cheque";
            btnDelete.IsEnabled = false;
            btnSave.IsEnabled = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveChequeSeries();            
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string strMessage = "";
            // The confirmation is offered only when the grid has data and the picker holds 0 or a
            // higher id.
            if (grdChequesSeries.DataSource != null && optAccount.SelectedID > -1)
            {
                FDtlsMessgebox dtlMsgBok = new FDtlsMessgebox();

                dtlMsgBok.AddOption("OK", "It will delete all the data");
                dtlMsgBok.AddOption("Cancel", "It will retrun");
                strMessage = "It will Delete all the Data of Selected Account";
                dtlMsgBok.Show("Focus", "Are You Sure You Want To Delete", strMessage, true, true);
                int iIndex = dtlMsgBok.SelectedOption;

                // Option 0 is treated as OK and 1 as Cancel, the order in which they were added.
                if (iIndex == 0)
                {
                    DeleteChequeSeries();
                }
                else if (iIndex == 1)
                {
                    dtlMsgBok.Close();
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The casts need this grid to be the content of a TabItem inside a TabControl; any
            // other host throws InvalidCastException.
            TabItem tabForm = (TabItem)this.Parent;
            ((TabControl)((TabItem)this.Parent).Parent).Items.Remove(tabForm);
            GlobalPref.StatusBar.OpenDocument(tabForm.Header.ToString().Replace('_', ' ').Trim(), true);
        }

        #region ITabMdi Members

        public event Focus.Common.DataStructs.Closing CloseInitiated;

        public event Focus.Common.DataStructs.Stretching StretchInitiated;

        public string UniqueTabName
        {

            get { return "wndBarCodeGenerator"; }
        }

        public string Title
        {
            get
            {
                return "Bar Code Definition";
            }
            set
            {
            }
        }
        #endregion
    }
}
