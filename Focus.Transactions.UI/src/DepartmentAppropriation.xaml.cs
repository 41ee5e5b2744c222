/*
 * Edits how one account's budget is split by percentage across departments. The account
 * constructor loads the saved split through General.LoadDeptAppropriation into m_arrAppropriation.
 * The Loaded handler builds the two grid columns and binds that array to the grid. Save checks the
 * total, filters the rows and sends them with the account id to the server. The grid setup reads
 * m_arrAppropriation, and only the account constructor fills it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using FControls;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDepartmentAppropriation.xaml
    /// </summary>
    public partial class wndDepartmentAppropriation : FPopupWindow
    {
        #region Variables
        /// <summary>
        /// Set on the first Loaded event, because Loaded can be raised more than once for the same
        /// window and the grid columns must be added only once.
        /// </summary>
        private bool m_bLoaded;
        int m_iAccountId;
        /// <summary>
        /// One entry per department row; bound as the grid's data source, then replaced on save by
        /// the filtered rows that are sent.
        /// </summary>
        DeptAppropriation[] m_arrAppropriation;
        #endregion

        #region Constructor

        public wndDepartmentAppropriation()
        {
            m_bLoaded = false;
            InitializeComponent();
        }

        public wndDepartmentAppropriation(int iAcctId, string strAccName)
        {
            m_iAccountId = iAcctId;
            m_bLoaded = false;
            InitializeComponent();
            txtAccount.Text = strAccName;

            m_arrAppropriation = General.LoadDeptAppropriation(m_iAccountId);
            // A first entry whose DeptId is -1 is treated as an error marker from the loader, and
            // its Value is shown as the message text.
            if (m_arrAppropriation.Length != 0 && m_arrAppropriation != null && m_arrAppropriation[0].DeptId == -1)
            {
                FMessageBox.Show(m_arrAppropriation[0].Value.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Control events
        public void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bLoaded) return;

            m_bLoaded = true;
            CreateDeptAppGridColumns();
            // An account with no saved split still gets one blank row bound to the grid, so the
            // user has a row to start typing in.
            if (m_arrAppropriation.Length == 0)
            {
                m_arrAppropriation = new DeptAppropriation[1];
                m_arrAppropriation[0] = new DeptAppropriation();
            }
            fgDeptwiseBudget.DataSource = m_arrAppropriation;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The Percentage column total must be exactly 100. For example, 60 and 40 pass, while
            // 60 and 30 stop here before anything is sent.
            if (fgDeptwiseBudget.GetTotal("Percentage") != 100)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("SumMustBeHundred"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (fgDeptwiseBudget.DataSource is object[])
            {
                // Keeps only rows with a chosen department (DeptId above 0) and a non-negative
                // value, so a blank row with DeptId 0 is dropped. If the data source is not an
                // object array, the array loaded earlier is sent unchanged.
                m_arrAppropriation = (from p in ((object[])fgDeptwiseBudget.DataSource).OfType<DeptAppropriation>().Where(p => (p.DeptId > 0) && (p.Value >= 0)) select p).ToArray();
            }

            // The server answers with a bool. The window closes only on true; on false it stays
            // open with the user's edits intact.
            Output objOutput = GlobalPref.CallServeRequest(TransMethods.SaveDeptAppropriation, m_arrAppropriation, m_iAccountId);
            if((bool)objOutput.ReturnData)
            {
                MessageBox.Show(GlobalPref.GetResourceValueResx("DataSaved"), Title,MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            else
            {
                MessageBox.Show(GlobalPref.GetResourceValueResx("ErrorInSaving"), Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region Form Fns

        /// <summary>
        /// Column 0 picks a department into DeptId. Column 1 holds the integer percentage in Value
        /// and shows a total. Its Name "Percentage" is the key that btnSave_Click passes to
        /// GetTotal.
        /// </summary>
        private void CreateDeptAppGridColumns()
        {
            GridColumnDetails dtc1 = new GridColumnDetails();
            dtc1.HeaderText = GlobalPref.Pref.FATagName;
            dtc1.ColumnType = GridColumnType.AutoFillTextBox;
            dtc1.OptType = OptionControlType.Addable;
            dtc1.MasterTypeId = GlobalPref.Pref.FATag;
            dtc1.DataPropertyname = "DeptId";
            dtc1.DataType = ColumnDataType._String;
            dtc1.Name = "Department";
            dtc1.Width = 350;
            fgDeptwiseBudget.AddColumnToGrid(dtc1);

            GridColumnDetails dtc2 = new GridColumnDetails();
            dtc2.HeaderText = GlobalPref.GetResourceValueResx("Percentage");
            dtc2.DataPropertyname = "Value";
            dtc2.DataType = ColumnDataType._Integer;
            dtc2.Name = "Percentage";
            dtc2.ColumnType = GridColumnType.TextBox;
            dtc2.Width = 200;
            dtc2.ShowTotal = true;
            fgDeptwiseBudget.AddColumnToGrid(dtc2);

            fgDeptwiseBudget.RowHeaderVisible = true;
            fgDeptwiseBudget.ShowSerialNumber = true;
            fgDeptwiseBudget.CellLeave += new FGrid.CellLeaveEventHandler(fgDeptwiseBudget_CellLeave);
            fgDeptwiseBudget.AllowUserToAddRows = true;
            // The starting row count follows the array length at the time the columns are built.
            fgDeptwiseBudget.GridRows = m_arrAppropriation.Length;
            fgDeptwiseBudget.DataBind();
        }

        private void fgDeptwiseBudget_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            // Rechecks every row's percentage in column 1 each time a cell is left, showing one
            // message per value outside 1 to 100, such as 0 or 120. It only warns; the value stays
            // in the grid.
            for (int iRow = 0; iRow < fgDeptwiseBudget.GridRows; iRow++)
            {
                double dPercentage = Convert.ToDouble(fgDeptwiseBudget.GetText(iRow, 1));
                if (dPercentage <= 0 || dPercentage > 100)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("PerBetOneAndHundred"), Title, MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }
        }
        #endregion
        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the window without saving, like Cancel.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }


    }

}
