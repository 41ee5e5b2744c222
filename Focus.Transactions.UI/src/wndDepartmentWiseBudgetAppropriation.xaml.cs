/*
 * Lets the user split one account's budget amount across departments. The constructor loads each
 * department's percentage for the account, and the grid shows department, percentage and amount.
 * The buttons fill the amounts either from the percentages or by pushing the unassigned remainder
 * into the current row. After every change the window totals the Amount column, shows what is
 * still unassigned, and enables OK only when that remainder prints as "0". On OK the grid rows are
 * copied into AppropriationData and DialogResult is set to true for the caller to read.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDepartmentWiseBudgetAppropriation.xaml
    /// </summary>
    public partial class wndDepartmentWiseBudgetAppropriation : FPopupWindow
    {
        bool m_bLoaded = false;
        int m_iAccountId;
        /// <summary>
        /// Row the user last left in the grid, set by the cell-leave handler; Pick Value adds the
        /// remainder to this row.
        /// </summary>
        int m_iCurrentRow = 0;
        DeptwiseAppropriation[] m_arrAppropriation;
        /// <summary>
        /// Total amount passed to the constructor. Apportion All multiplies it by each percentage,
        /// and the Loaded handler writes it back into both amount boxes.
        /// </summary>
        double m_dAmountTemp;

        public DeptwiseAppropriation[] AppropriationData
        {
            get { return m_arrAppropriation; }
            set { m_arrAppropriation = value; }
        }

        public wndDepartmentWiseBudgetAppropriation()
        {
            InitializeComponent();
        }

        public wndDepartmentWiseBudgetAppropriation(int iAcctId, string strAcctName, double dAmount)
        {
            m_dAmountTemp = dAmount;
            m_iAccountId = iAcctId;
            InitializeComponent();
            txtAccount.Text = strAcctName;
            txtAmtToApportion.Text = dAmount.ToString();
            DeptAppropriation[] arrDeptApproprn= General.LoadDeptAppropriation(m_iAccountId);
            // A first entry with DeptId -1 carries a message in its Value, which is shown as an
            // error; the rows below are still built from the loaded entries.
            if (arrDeptApproprn.Length > 0 && arrDeptApproprn != null && arrDeptApproprn[0].DeptId == -1)
            {
                FMessageBox.Show(arrDeptApproprn[0].Value.ToString(), base.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Each loaded entry becomes one grid row with its stored percentage and a zero amount
            // until the user apportions.
            m_arrAppropriation = new DeptwiseAppropriation[arrDeptApproprn.Length];
            for (int i = 0; i < arrDeptApproprn.Length; i++)
            {
                m_arrAppropriation[i] = new DeptwiseAppropriation();
                m_arrAppropriation[i].DeptId = arrDeptApproprn[i].DeptId;
                m_arrAppropriation[i].Percentage = arrDeptApproprn[i].Value;
                m_arrAppropriation[i].Amount = 0;
            }
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e) 
        {
            // Loaded can fire more than once; the flag keeps the grid columns from being added
            // again.
            if (m_bLoaded) return;
            m_bLoaded = true;
            CreateDeptwiseBudgetGridColumns();
            btnOk.IsEnabled = false;
            // When no departments were loaded, one blank row is bound so the grid is not empty.
            if (m_arrAppropriation.Length == 0)
            {
                m_arrAppropriation = new DeptwiseAppropriation[1];
                m_arrAppropriation[0] = new DeptwiseAppropriation();
            }
            
            fgDeptwiseBudget.DataSource = m_arrAppropriation;
            txtAmtToBeApportioned.Text = txtAmtToApportion.Text = m_dAmountTemp.ToString();    
        }

        private void btnApportionAll_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_arrAppropriation.Count(); i++)
            {
                // Example: a total of 1000 and a row of 25 percent gives 1000 * (25 / 100) = 250.
                m_arrAppropriation[i].Amount = m_dAmountTemp * (m_arrAppropriation[i].Percentage / 100);
            }
            fgDeptwiseBudget.Clear();
            fgDeptwiseBudget.DataSource = m_arrAppropriation;
            fgDeptwiseBudget.DataBind();
            // Column index 2 is the Amount column, added third in CreateDeptwiseBudgetGridColumns.
            double dAmtApport = fgDeptwiseBudget.GetTotal(2);
            txtAmtApportioned.Text = dAmtApport.ToString();
            // The subtraction is done in decimal so that double noise cancels, because converting
            // a double to decimal rounds it to 15 significant digits. For example, 1000 minus a
            // total of 999.9999999999999 yields 0 rather than a tiny fraction, so the "0" text
            // check below can succeed.
            txtAmtToBeApportioned.Text = Convert.ToDouble(Convert.ToDecimal(Convert.ToDouble(txtAmtToApportion.Text)) - Convert.ToDecimal(dAmtApport)).ToString();            
            btnOk.IsEnabled = txtAmtToBeApportioned.Text == "0" ? true : false;
        }

        private void btnPickValue_Click(object sender, RoutedEventArgs e)
        {
            // Amounts the user typed in the grid are read back first, so the total computed below
            // starts from what the grid shows.
            for (int i = 0; i < fgDeptwiseBudget.GridRows; i++)
            {
                m_arrAppropriation[i].Amount = Double.Parse((fgDeptwiseBudget.GetText(i, 2)).ToString());
            }
            if (m_iCurrentRow <= m_arrAppropriation.Length && m_iCurrentRow >= 0)
            {
                // The whole unassigned remainder goes to the last row left. Example: a total of
                // 1000 with 900 apportioned adds 100 to that row, which leaves 0 and enables OK.
                m_arrAppropriation[m_iCurrentRow].Amount += Convert.ToDouble(txtAmtToBeApportioned.Text);
                fgDeptwiseBudget.DataSource = m_arrAppropriation;
                fgDeptwiseBudget.DataBind();
                double dAmtApport = fgDeptwiseBudget.GetTotal(2);
                txtAmtApportioned.Text = dAmtApport.ToString();
                txtAmtToBeApportioned.Text = Convert.ToDouble(Convert.ToDecimal(Convert.ToDouble(txtAmtToApportion.Text)) - Convert.ToDecimal(dAmtApport)).ToString();
                btnOk.IsEnabled = txtAmtToBeApportioned.Text == "0" ? true : false;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (fgDeptwiseBudget.GetTotal("Percentage") != 100)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("SumMustBeHundred"), base.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Closing is blocked unless the remaining amount shows exactly "0".
            if (txtAmtToBeApportioned.Text != "0")
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("AmtNotApportioned"), base.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (fgDeptwiseBudget.DataSource != null)
            {
                // Only the DeptwiseAppropriation items of the bound array are kept; the caller
                // reads them through AppropriationData once DialogResult is true.
                AppropriationData = (fgDeptwiseBudget.DataSource as object[]).OfType<DeptwiseAppropriation>().ToArray();
            }
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Builds three columns in a fixed order: department, percentage and amount. This puts
        /// Amount at index 2 for GetTotal and GetText, and only that column is editable. CellLeave
        /// is wired here so the totals refresh whenever the user leaves a cell.
        /// </summary>
        private void CreateDeptwiseBudgetGridColumns()
        {
            FControls.GridColumnDetails oDeptNameColumn = new FControls.GridColumnDetails();
            oDeptNameColumn.HeaderText = GlobalPref.Pref.FATagName;
            oDeptNameColumn.ColumnType = GridColumnType.MasterCombo;
            oDeptNameColumn.OptType = OptionControlType.MasterTable;
            oDeptNameColumn.MasterTypeId = GlobalPref.Pref.FATag;
            oDeptNameColumn.DataPropertyname = "DeptId";
            oDeptNameColumn.DataType = ColumnDataType.Integer;
            oDeptNameColumn.ReadOnly = true;
            oDeptNameColumn.Name = "Department";
            oDeptNameColumn.Width = 300;
            fgDeptwiseBudget.AddColumnToGrid(oDeptNameColumn);

            FControls.GridColumnDetails oPercentageCol = new FControls.GridColumnDetails();
            oPercentageCol.HeaderText = GlobalPref.GetResourceValueResx("Percentage").ToString();
            oPercentageCol.DataPropertyname = "Percentage";
            oPercentageCol.DataType = ColumnDataType.Decimal;
            oPercentageCol.Name = "Percentage";
            oPercentageCol.ColumnType = GridColumnType.NumericTextBox;
            oPercentageCol.ReadOnly = true;
            oPercentageCol.Width = 200;
            oPercentageCol.ShowTotal = true;
            fgDeptwiseBudget.AddColumnToGrid(oPercentageCol);

            FControls.GridColumnDetails oAmtColumn = new FControls.GridColumnDetails();
            oAmtColumn.HeaderText = GlobalPref.GetResourceValueResx("Appropriated").ToString();
            oAmtColumn.DataPropertyname = "Amount";
            oAmtColumn.DataType = ColumnDataType.Decimal;
            oAmtColumn.Name = "Amount";
            oAmtColumn.ColumnType = GridColumnType.NumericTextBox;
            oAmtColumn.Width = 200;
            oAmtColumn.ShowTotal = true;
            fgDeptwiseBudget.AddColumnToGrid(oAmtColumn);

            fgDeptwiseBudget.RowHeaderVisible = true;
            fgDeptwiseBudget.ShowSerialNumber = true;
            fgDeptwiseBudget.CellLeave += new FGrid.CellLeaveEventHandler(fgDeptwiseBudget_CellLeave);

            // The grid's row count follows the loaded array, so each row maps to one department
            // entry.
            fgDeptwiseBudget.GridRows = m_arrAppropriation.Length;
            fgDeptwiseBudget.DataBind();
        }

        void fgDeptwiseBudget_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            // The row index is kept so Pick Value knows which row receives the remainder.
            m_iCurrentRow = e.RowIndex;
            double dAmtApport = fgDeptwiseBudget.GetTotal(2);
            txtAmtApportioned.Text = dAmtApport.ToString();
            txtAmtToBeApportioned.Text = Convert.ToDouble(Convert.ToDecimal(Convert.ToDouble(txtAmtToApportion.Text)) - Convert.ToDecimal(dAmtApport)).ToString();            
            btnOk.IsEnabled = txtAmtToBeApportioned.Text == "0" ? true : false;
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the window without setting DialogResult, the same way Cancel does.
            if (e.Key == Key.Escape)
                Close();
        }

    }

    /// <summary>
    /// One grid row. Its property names match the DataPropertyname values of the three columns, so
    /// renaming a property breaks that column's binding.
    /// </summary>
    public class DeptwiseAppropriation
    {
        public int DeptId { get; set; }
        public double Amount { get; set; }
        public double Percentage { get; set; }
    }
}
