/*
 * Shows the alternate items passed in as id/name/tag pairs in a grid and returns the id of the row
 * the user confirms. The array constructor supplies the rows that Window_Loaded reads, and the OK
 * button copies the selected row's id into Item before closing with a true dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Focus.Common.DataStructs;

using FControls;

namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndAlternateItem.xaml
    /// </summary>
    public partial class wndAlternateItem : FControls.FPopupWindow
    {
        Focus.Common.DataStructs.IdNamePair[] m_arrData;
        public wndAlternateItem()
        {
            InitializeComponent();
        }
        public wndAlternateItem(Focus.Common.DataStructs.IdNamePair[] arrList)
        {
            InitializeComponent();
            m_arrData = arrList;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ColumnDetails col = null;
            //ItemId
            col = new ColumnDetails();
            col.HeaderText = "ItemId";
            col.Name = "ItemId";
            col.Width = 50;
            // The id column is kept but hidden so that cell indexes 0, 1 and 2 below match the id,
            // description and balance columns.
            col.Hidden = true;
            grdBody.AddColumn(col);
            //Desc
            col = new ColumnDetails();
            col.HeaderText = "Description";
            col.Name = "Description";
            col.Width = 300;
            col.Hidden = false;
            col.ColumnAlignment = ColumnAlignment.Left;
            grdBody.AddColumn(col);
            //Balance
            col = new ColumnDetails();
            col.HeaderText = "Balance";
            col.Name = "Balance";
            col.Width = 150;
            col.Hidden = false;
            col.ColumnAlignment = ColumnAlignment.Right;
            grdBody.AddColumn(col);
            // All rows are created up front and then filled by index, so grid row i always matches
            // m_arrData[i], which btnOk_Click relies on.
            grdBody.AddRows(m_arrData.Length);
            for (int i = 0; i < m_arrData.Length; i++)
            {
                grdBody.SetCellText(i, 0, m_arrData[i].ID);
                grdBody.SetCellText(i, 1, m_arrData[i].Name);
                // Tag becomes the balance. Convert.ToDecimal gives 0 for a null Tag and throws for
                // text that is not numeric.
                grdBody.SetCellText(i, 2, Convert.ToDecimal(m_arrData[i].Tag));
            }
            grdBody.RefreshGrid(); 
        }
        /// <summary>
        /// Holds the chosen id only after OK succeeds. Otherwise it is left unchanged.
        /// </summary>
        public int Item { get; set; }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // This check guards both ends. With no row selected or on an empty list, OK just
            // returns.
            if (grdBody.CurrentRowIndex < 0 || grdBody.CurrentRowIndex >= m_arrData.Length)
                return; 
            // The grid row index is also the array index because the rows were filled in array
            // order.
            Item = m_arrData[grdBody.CurrentRowIndex].ID;
            this.DialogResult = true;
            this.Close();
        }
   }
}
