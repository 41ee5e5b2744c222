/*
 * Maintains dated rates for one selected product and shows them in a paged grid. Picking a product
 * loads its rates from the server into m_objCurrentRate, sorts them by effective date and rebuilds
 * the grid. Add, edit and delete each call the server first and change the local list only when
 * the reply is an empty string. Grid row i always mirrors list index i, which row click, edit and
 * delete depend on. The same rates can be exported to an .xlsx file in the temp folder. Rates can
 * also be imported from a chosen .xlsx file whose product names are resolved to ids on the server.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using FControls;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Export;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndCurrentRate.xaml
    /// </summary>
    public partial class wndCurrentRate : Grid
    {
        #region Variables
        /// <summary>
        /// Id and name pairs returned by the server during import, used to turn each product name
        /// in the sheet into an item id.
        /// </summary>
        IdNamePair[] arrProductIds;
        /// <summary>
        /// In-memory copy of the selected product's rates, kept sorted by effective date after
        /// every change so that its indexes line up with grid rows.
        /// </summary>
        List<CurrentRate> m_objCurrentRate = new List<CurrentRate>();
        /// <summary>
        /// Holds the selected index of cmbProduct, passed to the server when resolving imported
        /// product names.
        /// </summary>
        int m_iTagTpye;

        #endregion

        #region Constructor
        public wndCurrentRate()
        {
            this.InitializeComponent();
            // The pager stays hidden until a loaded list needs more than one page.
            this.m_objPageNavigation.Visibility = Visibility.Collapsed;
            // Rate precision follows the current currency's decimals when that is above 0,
            // otherwise the transaction quantity precision preference.
            if (CurrentData.Get().Currency != null && CurrentData.Get().Currency.NoofDecimals > 0)
            {
                txtRate.DecimalPrecision = CurrentData.Get().Currency.NoofDecimals;
            }
            else
            {
                txtRate.DecimalPrecision = CurrentData.Get().GetPreferenceValue(PreferenceCategories.Transaction, (int)PrecisionPreferences.Quantity);
            }

        }
        #endregion

        #region Control Events

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            CurrentRate objCurrentRate = new CurrentRate();
            // Used only to convert stored integer dates for sorting.
            Date dt = new Date();
            if (ValidateData())
            {
                objCurrentRate.ItemId = optProduct.SelectedID;
                objCurrentRate.EffectiveDate = txtEffectiveDate.Date;
                objCurrentRate.Rate = Convert.ToDouble(txtRate.Text);
                // The button caption is the mode switch. RefreshData sets it to "Add", and a row
                // click sets it to "Edit".
                if (btnAdd.Content.ToString() == "Add")
                {
                    // The server returns an empty string on success and error text otherwise. On
                    // error the text is traced and the list is left unchanged.
                    string strResult = (string)GlobalPref.CallServeRequest(TransMethods.SaveCurrentRateMaster, objCurrentRate).ReturnData;
                    if (strResult != string.Empty)
                    {
                        General.TraceError(strResult);
                    }
                    else
                    {
                        m_objCurrentRate.Add(objCurrentRate);
                        // The new rate is appended and the list is then re-sorted, so it lands in
                        // date order and row indexes stay aligned with the grid.
                        m_objCurrentRate = m_objCurrentRate.OrderBy(p => (dt.IntToDate(p.EffectiveDate))).ToList();
                        LoadGrid();
                        RefreshData();
                        UpdatePage((rgrd.DataSource as Object[]).Length);
                    }
                }
                else if (btnAdd.Content.ToString() == "Edit")
                {
                    // Length ends up as the last valid row index (count minus 1), or 0 when the
                    // grid has no object array.
                    int Length = 0;
                    int intIndex = rgrd.CurrentRowIndex;
                    if (rgrd.DataSource as object[] != null)
                        Length = (rgrd.DataSource as Object[]).Length - 1;

                    // -1 means no row is selected, so nothing is edited.
                    if (intIndex != -1 && intIndex <= Length)
                    {
                        // The row's old effective date is sent along with the new values, so the
                        // server can find the record even when the date itself is being changed.
                        string strResult = (string)GlobalPref.CallServeRequest(TransMethods.EditCurrentRateMaster, objCurrentRate, m_objCurrentRate[intIndex].EffectiveDate).ReturnData;
                        if (strResult == string.Empty)
                        {
                            m_objCurrentRate[intIndex].EffectiveDate = txtEffectiveDate.Date;
                            m_objCurrentRate[intIndex].Rate = Convert.ToDouble(txtRate.Text);
                            // The list is re-sorted because an edited date can move the row to a
                            // new position.
                            m_objCurrentRate = m_objCurrentRate.OrderBy(p => (dt.IntToDate(p.EffectiveDate))).ToList();
                            LoadGrid();
                            RefreshData();
                        }
                        else
                            General.TraceError(strResult);
                    }
                }
            }
        }


        /// <summary>
        /// Puts the editor back into a new-entry state: today's date in the configured calendar,
        /// rate 0, "Add" mode and no selected row.
        /// </summary>
        public void RefreshData()
        {
            txtEffectiveDate.Date = new Date().GetToday(GlobalPref.CalType).Value;
            txtRate.Text = "0";
            btnAdd.Content = "Add";
            // Clearing the selection also stops ValidateData from treating any row as the one
            // being edited.
            rgrd.CurrentRowIndex = -1;
        }

        /// <summary>
        /// Requires a selected product and a non-empty rate, and an effective date that no other
        /// entry already uses.
        /// </summary>
        private bool ValidateData()
        {
            if (optProduct.SelectedID <= 0)
            {
                FMessageBox.Show("select atleast one product");
                optProduct.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(txtRate.Text))
            {
                FMessageBox.Show("Rate should not be empty");
                txtRate.Focus();
                return false;
            }

            for (int intCounter = 0; intCounter < m_objCurrentRate.Count; intCounter++)
            {
                // In Edit mode the row being edited is skipped. For example, with entries at dates
                // A and B, editing row B and keeping date B passes, but changing it to A is
                // rejected.
                if (btnAdd.Content.ToString() != "Edit" || intCounter != rgrd.CurrentRowIndex)
                {
                    if (m_objCurrentRate[intCounter].EffectiveDate == txtEffectiveDate.Date)
                    {
                        FMessageBox.Show("Date already Exists");
                        txtEffectiveDate.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        private void rgrd_RowClick(object sender, FControls.RGrid.RowClickEventArgs e)
        {
            // A plain row click loads that entry into the editors and switches the button to
            // "Edit", so the next click updates that entry.
            if (e.ActionType == FControls.RGrid.ActionType.CurrentRowClick)
            {
                txtEffectiveDate.Date = m_objCurrentRate[e.RowIndex].EffectiveDate;
                txtRate.Text = Convert.ToString(m_objCurrentRate[e.RowIndex].Rate);
                btnAdd.Content = "Edit";
            }
            else if (e.ActionType == FControls.RGrid.ActionType.DeleteRow)
            {
                if (FMessageBox.Show("Do you want delete this row?", "", MessageBoxButton.OKCancel, MessageBoxImage.Warning) ==
                    MessageBoxResult.OK)
                {
                    int indexes = 0;
                    indexes = Convert.ToInt32(rgrd.CurrentRowIndex);
                    if (indexes != -1 && rgrd.DataSource as object[] != null)
                    {
                        // A delete is keyed by the entry's effective date and item id. The local
                        // list shrinks only after the server returns an empty string.
                        string strResult = (string)GlobalPref.CallServeRequest(TransMethods.DeleteCurrentRateMaster, m_objCurrentRate[indexes].EffectiveDate, m_objCurrentRate[indexes].ItemId).ReturnData;
                        if (strResult == string.Empty)
                        {
                            m_objCurrentRate.RemoveAt(indexes);
                            LoadGrid();
                            RefreshData();
                            if (rgrd.DataSource as object[] != null)
                            {
                                UpdatePage((rgrd.DataSource as Object[]).Length);
                            }
                            else
                            {
                                // With nothing left in the grid the pager is hidden.
                                m_objPageNavigation.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                            General.TraceError(strResult);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch, one row per list entry in list order. Column 0 holds the
        /// date formatted in the configured calendar, and column 1 holds the rate as text.
        /// </summary>
        private void LoadGrid()
        {
            int intCounter;
            rgrd.DataSource = null;
            Date dt = new Date(GlobalPref.CalType);
            for (intCounter = 0; intCounter < m_objCurrentRate.Count; intCounter++)
            {
                rgrd.AddRows(1);
                dt.Value = m_objCurrentRate[intCounter].EffectiveDate;
                rgrd.SetCellText(intCounter, 0, dt.ToString());
                rgrd.SetCellText(intCounter, 1, Convert.ToString(m_objCurrentRate[intCounter].Rate));
            }
            rgrd.RefreshGrid();
        }

        private void optProduct_SelectedIDChanged(object sender, OptionArgs o)
        {
            Date dt = new Date();
            // -1 means no product is chosen; the previously loaded list is left as it is.
            if (optProduct.SelectedID == -1)
            {
                return;
            }
            Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetCurrentRateMaster, optProduct.SelectedID);
            // The reply replaces the whole local list for the newly chosen product.
            m_objCurrentRate = (List<CurrentRate>)objOutput.ReturnData;
            m_objCurrentRate = m_objCurrentRate.OrderBy(p => (dt.IntToDate(p.EffectiveDate))).ToList();
            LoadGrid();
            RefreshData();
            if (rgrd.DataSource as object[] != null)
            {
                UpdatePage((rgrd.DataSource as Object[]).Length);
            }
            else
            {
                m_objPageNavigation.Visibility = Visibility.Collapsed;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The control must be hosted in an FMDITabItem inside an FMDITab. Closing removes that
            // tab; the casts throw if the control sits anywhere else.
            FMDITabItem frmTemp = (FMDITabItem)Parent;
            ((FMDITab)((FMDITabItem)Parent).Parent).RemoveTabItem(frmTemp);
        }

        /// <summary>
        /// Computes the page count by rounding up, with a minimum of 1. For example, 25 rows at 10
        /// per page gives 2 full pages plus 1 for the remainder, so 3 pages. With 10 rows, 0 rows,
        /// or a RowsPerPage of 0 or less, the count is 1. The pager is shown only when the count is
        /// above 1.
        /// </summary>
        private void UpdatePage(int iTotalRow)
        {
            int iMod = 0;
            if (iTotalRow == 0 || rgrd.RowsPerPage <= 0)
            {
                iTotalRow = 0;
            }
            else
            {
                iMod = iTotalRow % rgrd.RowsPerPage > 0 ? 1 : 0;
                iTotalRow = iTotalRow / rgrd.RowsPerPage;
                iTotalRow = iTotalRow + iMod;
            }
            iTotalRow = iTotalRow == 0 ? 1 : iTotalRow;
            if (iTotalRow > 1)
            {
                this.m_objPageNavigation.Visibility = Visibility.Visible;
                m_objPageNavigation.TotalPage = Convert.ToUInt32(iTotalRow);
            }
            else
                this.m_objPageNavigation.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The event handler for the grid page navigation selection change.
        /// </summary>
        private void m_objPageNavigation_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            // Moves the current row to the first row of the new page, which is page times
            // RowsPerPage. The mode is reset to "Add" so an edit cannot target a row from the
            // previous page.
            this.rgrd.CurrentRowIndex = Convert.ToInt32(e.CurrentPage) * this.rgrd.RowsPerPage;
            btnAdd.Content = "Add";
            this.UpdatePage((rgrd.DataSource as Object[]).Length);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The page count is recomputed on resize.
            if (rgrd.DataSource as object[] != null)
            {
                UpdatePage((rgrd.DataSource as Object[]).Length);
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            int iRowStart = 1, iColStart = 1, iColRate = 2, rows = 0;
            
            string sFile = null;
            // Export runs only when a product is selected and it has at least one rate.
            if ((optProduct.SelectedID > 0) && (m_objCurrentRate.Count > 0))
            {
                string sProduct = optProduct.Text;

                if (string.IsNullOrEmpty(sFile))
                {
                    // The file goes into the temp folder, named after the product text shown in
                    // the picker.
                    sFile = sFile = string.Format("{0}{1}.xlsx", Path.GetTempPath(), sProduct);
                }

                FExcel oFr = new FExcel(sFile);
                oFr.SetColumnWidth(1, Convert.ToDouble(12));
                oFr.SetCellText(iRowStart, iColStart, "Product");
                // The layout is: row 1 holds "Product" and the product name, row 2 holds the
                // "Effective Date" and "Rate" headers, and each rate follows from row 3 down.
                oFr.SetCellText(iRowStart++, iColRate, sProduct);

                oFr.SetCellText(iRowStart, iColStart, "Effective Date");
                oFr.SetCellText(iRowStart++, iColRate, "Rate");
                for (rows = 0; rows < m_objCurrentRate.Count; rows++)
                {
                    // Dates are written with the "d" short date pattern of the current culture.
                    oFr.SetCellText(iRowStart, iColStart, new Date(GlobalPref.CalType).IntToDate(m_objCurrentRate[rows].EffectiveDate).Date.ToString("d"));
                    oFr.SetCellText(iRowStart++, iColRate, Convert.ToString(m_objCurrentRate[rows].Rate));
                }
                oFr.Save();
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            List<CurrentRate> lstImportRate = new List<CurrentRate>();
            OpenFileDialog ofdBrowse = new OpenFileDialog();
            ofdBrowse.Filter = "Excel Files | *.xlsx";
            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("ImportCurRate"), GlobalPref.GetResourceValueResx("TitleCurRate"),
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (ofdBrowse.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        string pNameOrCode = string.Empty;
                        int iRowStart = 1, iColStart = 1, rows = 0, cols = 0;
                        int Head = 0, iPName = 0, iEffectiveDate = 0, iRate = 0;
                        int iItemId = 0;
                        List<string> listArr = new List<string>();

                        FExcel oImport = new FExcel(ofdBrowse.FileName, false, false);
                        // Fills rows and cols with the sheet's used size; the loops below read
                        // cells by 1-based row and column.
                        oImport.ReadArray(1, 1, ref rows, ref cols);

                        // Finds the three columns in row 1 by exact header text, so their order in
                        // the sheet does not matter.
                        for (iColStart = 1; iColStart <= cols; iColStart++)
                        {
                            if (Convert.ToString(oImport.GetCellText(iRowStart, iColStart)) == "Product")
                            {
                                iPName = iColStart;
                            }
                            else if (Convert.ToString(oImport.GetCellText(iRowStart, iColStart)) == "Effective Date")
                            {
                                iEffectiveDate = iColStart;
                            }
                            else if (Convert.ToString(oImport.GetCellText(iRowStart, iColStart)) == "Rate")
                            {
                                iRate = iColStart;
                            }
                        }
                        iRowStart = 1;
                        // All three headers must be present, or the import stops with an error
                        // message.
                        if (iPName == 0 || iEffectiveDate == 0 || iRate == 0)
                        {
                            FMessageBox.Show("Failed : Column Name should be like Product, Effective Date and Rate", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        for (iRowStart = 1; iRowStart <= rows; iRowStart++)
                        {
                            // A row is skipped only when all three of its cells equal their header
                            // texts.
                            if (Convert.ToString(oImport.GetCellText(iRowStart, iPName)) != "Product" || Convert.ToString(oImport.GetCellText(iRowStart, iEffectiveDate)) != "Effective Date" || Convert.ToString(oImport.GetCellText(iRowStart, iRate)) != "Rate")
                            {
                                if (Convert.ToString(oImport.GetCellText(iRowStart, iPName)) != string.Empty)
                                {
                                    pNameOrCode = Convert.ToString(oImport.GetCellText(iRowStart, iPName));
                                    listArr.Add(pNameOrCode);
                                }
                            }
                        }
                        // Non-empty product names from all data rows are resolved to ids in a
                        // single server call, using the tag type taken from cmbProduct.
                        Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetProductIdFromExcel, listArr.ToArray(), m_iTagTpye, false, false);
                        arrProductIds = (IdNamePair[])objOutput.ReturnData;

                        CurrentRate objCurrentRate = null;
                        for (iRowStart = 1; iRowStart <= rows; iRowStart++)
                        {
                            if (Convert.ToString(oImport.GetCellText(iRowStart, iPName)) != "Product" || Convert.ToString(oImport.GetCellText(iRowStart, iEffectiveDate)) != "Effective Date" || Convert.ToString(oImport.GetCellText(iRowStart, iRate)) != "Rate")
                            {
                                objCurrentRate = new CurrentRate();
                                if (Convert.ToString(oImport.GetCellText(iRowStart, iPName)) != string.Empty)
                                {
                                    pNameOrCode = Convert.ToString(oImport.GetCellText(iRowStart, iPName));
                                    // Each name must match exactly one returned pair; otherwise
                                    // the exception lands in the catch below and nothing is sent.
                                    // A row with a blank product cell keeps the item id from the
                                    // row before it.
                                    iItemId = arrProductIds.Where(a => a.Name == pNameOrCode).SingleOrDefault().ID;
                                }
                                // Rows with an empty date or rate are skipped.
                                if (Convert.ToString(oImport.GetCellText(iRowStart, iEffectiveDate)) != string.Empty && Convert.ToString(oImport.GetCellText(iRowStart, iRate)) != string.Empty)
                                {
                                    // The date must read as dd-MM-yyyy, for example "05-03-2021";
                                    // any other form throws and ends the import in the catch.
                                    int effdate = Date.DateToInt(DateTime.ParseExact(Convert.ToString(oImport.GetCellText(iRowStart, iEffectiveDate)), "dd-MM-yyyy", CultureInfo.InvariantCulture));
                                    objCurrentRate.ItemId = iItemId;
                                    objCurrentRate.EffectiveDate = effdate;
                                    objCurrentRate.Rate = Convert.ToDouble(oImport.GetCellText(iRowStart, iRate));
                                    lstImportRate.Add(objCurrentRate);
                                }
                            }
                        }
                        // The server returns a count, and any value above 0 is reported as
                        // success.
                        if (Convert.ToInt32(GlobalPref.CallServeRequest(TransMethods.ImportCurRate, lstImportRate.ToArray()).ReturnData) > 0)
                        {
                            General.ShowMessage("Import from Excel Sucessfully");
                        }
                        else
                        {
                            General.ShowMessage("Import from Excel Failed");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or converting the sheet is traced, and the
                        // whole import is abandoned.
                        GlobalPref.TraceError(ex.Message);
                    }

                }
            }
        }

        private void cmbProduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected index is stored as the tag type used for name lookup during import.
            m_iTagTpye = cmbProduct.SelectedIndex;
        }

        #endregion

    }

}
