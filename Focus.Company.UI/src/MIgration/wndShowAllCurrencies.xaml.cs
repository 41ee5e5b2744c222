/*
 * Popup that lists currencies in two grids side by side: dgvFocus8Curr is filled from
 * DefaultCurrencyList, and dgvFocus7Curr from a CompanyPair array that the caller puts in
 * DataContext. When the window loads, each grid is cleared, given a Name column and a Code column
 * with localized headers, and then filled with one row per pair. The caller must set DataContext
 * before the window loads; if it is null, both fill steps return early and both grids show headers
 * only. Both buttons just close the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Resources;

using System.Xml.Serialization;

using Focus.Conn;

using GlobalPref = Focus.Conn.GlobalPref;
using Focus.Masters.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Security.DataStructs;
using System.Collections.Generic;

using FControls;
using Focus.RD.DataStructs;
using Focus.Company.DataStructs;
using Focus.Company.UI.MIgration;
namespace Focus.Company.UI.MIgration
{
    /// <summary>
    /// Interaction logic for wndShowAllCurrencies.xaml
    /// </summary>
    public partial class wndShowAllCurrencies : FPopupWindow
    {      
        public wndShowAllCurrencies()
        {
            InitializeComponent();
        }
        #region RGrid

        /// <summary>
        /// The rows come from DefaultCurrencyList, yet a null DataContext still skips this grid.
        /// </summary>
        private void RGridBindDataToFocus8Curr()
        {           
            if (this.DataContext == null)
                return;

            // The cast needs DefaultCurrencyList to be convertible to List<CompanyPair>; ToArray
            // gives the array that the loop below indexes.
            CompanyPair[] arrcompanyPair = ((List<CompanyPair>)new DefaultCurrencyList()).ToArray();
            if (arrcompanyPair == null)
                return;
            if (arrcompanyPair.Length == 0)
                return;

            // Any exception from the grid calls is caught and dropped, so filling can stop
            // partway, leaving rows added but later cells blank.
            try
            {
                if (arrcompanyPair.Length != 0)
                {
                    // All rows are added first so that each pair can be written by index; with
                    // three pairs, rows 0 to 2 get the name in column 0 and the code in column 1.
                    dgvFocus8Curr.AddRows(arrcompanyPair.Length);

                    for (int iLoop = 0; iLoop < arrcompanyPair.Length; iLoop++)
                    {
                        dgvFocus8Curr.SetCellText(iLoop, 0, arrcompanyPair[iLoop].Name);
                        dgvFocus8Curr.SetCellText(iLoop, 1, arrcompanyPair[iLoop].Code);
                    }

                    dgvFocus8Curr.RefreshGrid();
                }
            }                                
            catch (Exception ex)
            {}
        }

        private void RGridBindDataToFocus7Curr()
        {
            if (this.DataContext == null)
                return;

            // The as cast gives null for anything other than a CompanyPair array, for example a
            // List, and the grid then stays empty.
            CompanyPair[] arrcompanyPair = this.DataContext as CompanyPair[];            
            if (arrcompanyPair == null)
                return;
            if (arrcompanyPair.Length == 0)
                return;

            try
            {
                if (arrcompanyPair.Length != 0)
                {
                    dgvFocus7Curr.AddRows(arrcompanyPair.Length);
                    
                    for (int iLoop = 0; iLoop < arrcompanyPair.Length; iLoop++)
                    {
                        dgvFocus7Curr.SetCellText(iLoop, 0, arrcompanyPair[iLoop].Name);
                        dgvFocus7Curr.SetCellText(iLoop, 1, arrcompanyPair[iLoop].Code);
                    }

                    dgvFocus7Curr.RefreshGrid();
                }
            }                                
            catch (Exception ex)
            {}
        }

        /// <summary>
        /// Rows and columns are cleared so the grid is rebuilt from empty; columns are added in the
        /// order the binding writes them (Name at index 0, Code at index 1), and binding runs last
        /// because it needs those columns.
        /// </summary>
        private void RgridCreatingFocus8Curr()
        {
            dgvFocus8Curr.Clear();
            dgvFocus8Curr.Columns.Clear();

            try
            {
                ColumnDetails cdTemp = new ColumnDetails();
                cdTemp.DataPropertyName = "Name";
                cdTemp.HeaderText = GlobalPref.GetResourceValueResx("CurrencyName");
                cdTemp.Width = 300;
                dgvFocus8Curr.AddColumn(cdTemp);

                cdTemp = new ColumnDetails();
                cdTemp.DataPropertyName = "Code";
                cdTemp.HeaderText = GlobalPref.GetResourceValueResx("grdCurrencyCode");
                cdTemp.Width = 150;
                dgvFocus8Curr.AddColumn(cdTemp);
                
                RGridBindDataToFocus8Curr();
            }
            catch (Exception ex)
            {}
            
        }

        private void RgridCreatingFocus7Curr()
        {
            dgvFocus7Curr.Clear();
            dgvFocus7Curr.Columns.Clear();

            try
            {
                ColumnDetails cdTemp = new ColumnDetails();
                cdTemp.DataPropertyName = "Name";
                cdTemp.HeaderText = GlobalPref.GetResourceValueResx("CurrencyName");
                cdTemp.Width = 300;
                dgvFocus7Curr.AddColumn(cdTemp);

                cdTemp = new ColumnDetails();
                cdTemp.DataPropertyName = "Code";
                cdTemp.HeaderText = GlobalPref.GetResourceValueResx("CurrencyCode");
                cdTemp.Width = 150;
                dgvFocus7Curr.AddColumn(cdTemp);

                RGridBindDataToFocus7Curr();
            }
            catch (Exception ex)
            {}
            
        }

        /// <summary>
        /// Builds the Focus8 grid, then the Focus7 grid; each swallows its own exceptions raised
        /// while adding columns or rows.
        /// </summary>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RgridCreatingFocus8Curr();
            RgridCreatingFocus7Curr();
        }
               

        #endregion

        /// <summary>
        /// Neither button sets DialogResult; both only close the window.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
