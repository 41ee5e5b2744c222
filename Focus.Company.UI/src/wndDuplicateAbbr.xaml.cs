/*
 * A migration report popup that runs in one of two modes, chosen by the MigWindowType passed to
 * the constructor: duplicate abbreviations or currency count differences. On Loaded, the mode sets
 * the heading, builds three grid columns and fills the rows from DataContext. DataContext must
 * already hold a DuplicateAbbr[] or CurrencyCount[] that matches the mode, or the grid stays
 * empty. The Correct Data button sends the company codes of the list given to the constructor to
 * the matching master-service request. OK only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using Focus.CoreMasters.DataStructs;
using Focus.Masters.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndDuplicateAbbr.xaml
    /// </summary>
    public partial class wndDuplicateAbbr : FPopupWindow
    {
        /// <summary>
        /// Chosen once in the constructor; it decides which columns, data type and server request
        /// are used.
        /// </summary>
        MigWindowType m_objMigWindowType;
        /// <summary>
        /// The companies whose codes are sent by Correct Data; it is separate from the rows shown,
        /// which come from DataContext.
        /// </summary>
        List<MigrationCompanyList> m_lstNew;
        public wndDuplicateAbbr(MigWindowType objMigWindowType, List<MigrationCompanyList> lstNew)
        {
            m_objMigWindowType = objMigWindowType;
            m_lstNew = lstNew;
            InitializeComponent();
        }

        /// <summary>
        /// create column and assign the value grid
        /// </summary>
        private void RgridCreatingCurrGridColumns()
        {
            // Rows and columns are cleared first, so building the grid again does not leave old
            // data behind.
            dgvAbbr.Clear();
            dgvAbbr.Columns.Clear();
            try
            {
                ColumnDetails Col = new ColumnDetails();
                Col.DataPropertyName = "CompanyCode";
                Col.HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
                Col.Width = 150;
                dgvAbbr.AddColumn(Col);

                Col = new ColumnDetails();
                Col.DataPropertyName = "CuurrInDB";
                Col.HeaderText = GlobalPref.GetResourceValueResx("lblCurrInDatabase");
                Col.Width = 300;
                dgvAbbr.AddColumn(Col);

                Col = new ColumnDetails();
                Col.DataPropertyName = "CuurrInPref";
                Col.HeaderText = GlobalPref.GetResourceValueResx("lblCurrInPref");
                Col.Width = 150;
                dgvAbbr.AddColumn(Col);

                // Rows are filled only after the columns exist, because cells are set by column
                // position 0 to 2 in the order added above.
                RGridBindDataToCurrGrid();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// create column and assign the value grid
        /// </summary>
        private void RgridCreatingAbbrGridColumns()
        {
            dgvAbbr.Clear();
            dgvAbbr.Columns.Clear();
            try
            {
                ColumnDetails Col = new ColumnDetails();
                Col.DataPropertyName = "CompanyCode";
                Col.HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
                Col.Width = 150;
                dgvAbbr.AddColumn(Col);

                Col = new ColumnDetails();
                Col.DataPropertyName = "Name";
                Col.HeaderText = GlobalPref.GetResourceValueResx("Name");
                Col.Width = 300;
                dgvAbbr.AddColumn(Col);

                Col = new ColumnDetails();
                Col.DataPropertyName = "Abbr";
                Col.HeaderText = GlobalPref.GetResourceValueResx("txtAbbreviation");
                Col.Width = 150;
                dgvAbbr.AddColumn(Col);

                // Any exception while building or filling is caught and ignored, so the grid is
                // left as far as it got.
                RGridBindDataToAbbrGrid();
            }
            catch (Exception)
            {
            }
        }


        private void RGridBindDataToAbbrGrid()
        {
            if (this.DataContext == null)
                return;
            // The as cast gives null when DataContext is another type, such as a CurrencyCount[]
            // in this mode, so no rows are added.
            DuplicateAbbr[] arrAbbr = this.DataContext as DuplicateAbbr[];
            if (arrAbbr == null)
                return;
            if (arrAbbr.Length == 0)
                return;
            int i = 0;
            try
            {
                if (arrAbbr.Length != 0)
                {
                    // All rows are added up front; for example, 3 entries give rows 0, 1 and 2,
                    // each set with code, name and abbreviation in columns 0, 1 and 2.
                    dgvAbbr.AddRows(arrAbbr.Length);
                    for (i = 0; i < arrAbbr.Length; i++)
                    {
                        dgvAbbr.SetCellText(i, 0, arrAbbr[i].CompanyCode);
                        dgvAbbr.SetCellText(i, 1, arrAbbr[i].Name);
                        dgvAbbr.SetCellText(i, 2, arrAbbr[i].Abbr);
                    }
                    // The grid is redrawn once, after every cell has been set.
                    dgvAbbr.RefreshGrid();
                }
            }
            catch (Exception)
            {
            }
        }

        private void RGridBindDataToCurrGrid()
        {
            if (this.DataContext == null)
                return;
            // The same checks as the abbreviation grid apply: a wrong type, null or an empty array
            // leaves the grid empty.
            CurrencyCount[] arrCurr = this.DataContext as CurrencyCount[];
            if (arrCurr == null)
                return;
            if (arrCurr.Length == 0)
                return;
            int i = 0;
            try
            {
                if (arrCurr.Length != 0)
                {
                    dgvAbbr.AddRows(arrCurr.Length);
                    for (i = 0; i < arrCurr.Length; i++)
                    {
                        dgvAbbr.SetCellText(i, 0, arrCurr[i].CompanyCode);
                        // CuurrInDB and CuurrInPref are written to columns 1 and 2, which match
                        // the column order built for this mode.
                        dgvAbbr.SetCellText(i, 1, arrCurr[i].CuurrInDB);
                        dgvAbbr.SetCellText(i, 2, arrCurr[i].CuurrInPref);
                    }
                    dgvAbbr.RefreshGrid();
                }
            }
            catch (Exception)
            {
            }
        }

        #region Event Handlers

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A MigWindowType other than these two leaves the heading, the grid and the error
            // label as loaded.
            switch (m_objMigWindowType)
            {
                case MigWindowType.DuplicateAbbr:
                    lbDuplicateAbbr.Text = GlobalPref.GetResourceValueResx("lbDuplicateabbreviationfoundinBelowVoucherType");
                    RgridCreatingAbbrGridColumns();
                    // The error label is shown only in the duplicate abbreviation mode and hidden
                    // for currency counts.
                    lbError.Visibility = Visibility.Visible;
                    break;
                case MigWindowType.CurrencyCount:
                    lbDuplicateAbbr.Text = GlobalPref.GetResourceValueResx("lblCurrencyCountDiff");
                    RgridCreatingCurrGridColumns();
                    lbError.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCorrectData_Click(object sender, RoutedEventArgs e)
        {
            switch (m_objMigWindowType)
            {
                case MigWindowType.DuplicateAbbr:
                    // The reply is not read, and the window stays open after the request is sent.
                    Connection.CallServeRequest(ServiceType.Master, MastersMethods.DataMigRemDuplicate, m_lstNew.Select(p => p.CompanyCode).ToArray());
                    break;
                case MigWindowType.CurrencyCount:
                    // This sends the same company codes as the duplicate case, but to the currency
                    // request.
                    Connection.CallServeRequest(ServiceType.Master, MastersMethods.DataMigRemDuplicateCurr, m_lstNew.Select(p => p.CompanyCode).ToArray());
                    break;
            }
        }
        #endregion
    }
}
