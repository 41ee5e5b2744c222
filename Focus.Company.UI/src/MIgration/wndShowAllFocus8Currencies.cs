/*
 * Popup with a single grid listing the currencies from DefaultCurrencyList. On load the grid is
 * cleared, given a Name column and a Code column with localized headers, and then filled with one
 * row per pair. It does not read DataContext, so the caller needs no setup, and both buttons only
 * close it.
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
namespace Focus.Company.UI.MIgration
{
    /// <summary>
    /// Interaction logic for wndShowAllFocus8Currencies.xaml
    /// </summary>
    public partial class wndShowAllFocus8Currencies : FPopupWindow
    {
        public wndShowAllFocus8Currencies()
        {
            InitializeComponent();
        }
        #region RGrid

        /// <summary>
        /// The rows come only from DefaultCurrencyList, cast to List&lt;CompanyPair&gt; and copied
        /// to an array; an empty list leaves the grid with headers only.
        /// </summary>
        private void RGridBindDataToFocus8Curr()
        {
            CompanyPair[] arrcompanyPair = ((List<CompanyPair>)new DefaultCurrencyList()).ToArray(); ;            
            if (arrcompanyPair == null)
                return;
            if (arrcompanyPair.Length == 0)
                return;

            try
            {
                if (arrcompanyPair.Length != 0)
                {
                    // Rows are allocated up front so each pair is written by index: name in column
                    // 0 and code in column 1, matching the column order set in
                    // RgridCreatingFocus8Curr.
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

        /// <summary>
        /// Columns must exist before binding, so both are added first; the Code header uses the
        /// grdCurrencyCode resource key. Exceptions raised while adding columns or rows are caught
        /// and dropped.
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

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RgridCreatingFocus8Curr();
        }
               

        #endregion

        /// <summary>
        /// Neither button sets DialogResult, so the caller cannot tell OK from Cancel by the
        /// window's result.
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
