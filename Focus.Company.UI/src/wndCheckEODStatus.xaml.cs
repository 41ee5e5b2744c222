/*
 * A popup that lists error details, one row per entry with its Description and Message, and closes
 * when OK is clicked. The constructor stores the array and then builds the columns, and column
 * building itself calls the binder, so rows are filled during construction. A null or empty array
 * yields the two columns with no rows.
 */
using System;
using FControls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Company.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndCheckEODStatus.xaml
    /// </summary>
    public partial class wndCheckEODStatus : FPopupWindow
    {
        /// <summary>
        /// Set once by the constructor and read only by the binder.
        /// </summary>
        ErrorDetails[] m_objEroorDtls;

        public wndCheckEODStatus(ErrorDetails[] objEroorDtls)
        {
            InitializeComponent();
            m_objEroorDtls = objEroorDtls;
            // Must run after the array is stored, because it goes on to bind rows from
            // m_objEroorDtls.
            RgridCreatingAbbrGridColumns();
        }

        private void RgridCreatingAbbrGridColumns()
        {
            this.dgvEODStatus.Clear();
            this.dgvEODStatus.Columns.Clear();

            try
            {
                // Column 0 takes Description and column 1 takes Message; the binder writes cells
                // by these indexes, so reordering the columns here means changing the SetCellText
                // calls too.
                ColumnDetails mycolumn = new ColumnDetails();
                mycolumn.DataPropertyName = "Description";
                mycolumn.HeaderText = GlobalPref.GetResourceValueResx("AGK_CounterName");
                mycolumn.Width = 150;
                this.dgvEODStatus.AddColumn(mycolumn);
                mycolumn = new ColumnDetails();
                mycolumn.DataPropertyName = "Message";
                mycolumn.HeaderText = GlobalPref.GetResourceValueResx("AGK_UserName");
                mycolumn.Width = 300;
                this.dgvEODStatus.AddColumn(mycolumn);
                // Binding runs inside this try, so an exception while binding is swallowed by the
                // same empty catch as a column error.
                RGridBindDataToEODStatusGrid();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Function To bind the EOD status details to the Grid.
        /// </summary>
        private void RGridBindDataToEODStatusGrid()
        {
            if (m_objEroorDtls == null)
            {
                return;
            }

            if (m_objEroorDtls.Length == 0)
            {
                return;
            }
            int rowNo = 0;
            try
            {
                if (m_objEroorDtls.Length > 0)
                {
                    // Rows are added in one call sized to the array, then each cell is written by
                    // row and column index.
                    this.dgvEODStatus.AddRows(m_objEroorDtls.Length);
                    for (rowNo = 0; rowNo < m_objEroorDtls.Length; rowNo++)
                    {
                        this.dgvEODStatus.SetCellText(rowNo, 0, m_objEroorDtls[rowNo].Description);
                        this.dgvEODStatus.SetCellText(rowNo, 1, m_objEroorDtls[rowNo].Message);
                    }
                    this.dgvEODStatus.RefreshGrid();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Method to Close the Form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closing the popup is the only action it offers.
            this.Close();
        }
    }
}
