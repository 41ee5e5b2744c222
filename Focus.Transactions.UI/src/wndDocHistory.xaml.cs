/*
 * Shows the audit history of one voucher in a grid. When the user presses OK, it loads the
 * selected historical version of the transaction from the server and exposes it through Trans. On
 * Loaded, the grid's columns are added and its rows are fetched using the voucher type, number and
 * header id given to the constructor. The parameterless constructor leaves those at their
 * defaults.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndDocHistory.xaml
    /// </summary>
    public partial class wndDocHistory : Window
    {
        #region Private Members
        /// <summary>
        /// Voucher type, number and header id identify the voucher whose history is requested;
        /// m_objTrans stays null until OK loads a version.
        /// </summary>
        int m_iVoucherType;
        string m_strVoucherNo;
        Transaction m_objTrans;
        int m_iHeaderId;
        #endregion
        #region Constructors
        public wndDocHistory() 
        {
            InitializeComponent();
            m_objTrans = null;
        }

        public wndDocHistory(int iVoucherType, string strVoucherNo, int iHeaderId)
        {
            InitializeComponent();
            m_iVoucherType = iVoucherType;
            m_strVoucherNo = strVoucherNo;
            m_iHeaderId = iHeaderId;
            m_objTrans = null;
        }
        #endregion
        #region Private Methods
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CreateGrid();
        }
        /// <summary>
        /// Columns are added before DataSource is set. The hidden Audit Id and Header Id columns
        /// carry the values that the OK handler reads from the selected row. The server result is
        /// cast directly to DocHistory[].
        /// </summary>
        private void CreateGrid() 
        {
            grdHistory.AddColumn(new ColumnDetails { Width = 75, HeaderText = "Audit Id", DataPropertyName = "AuditId", DataType = MasterDataType.Number, Hidden = true });
            grdHistory.AddColumn(new ColumnDetails { Width = 100, HeaderText = GlobalPref.GetResourceValueResx("ModifiedBy"), DataPropertyName = "ModifiedBy" });
            grdHistory.AddColumn(new ColumnDetails { Width = 100, HeaderText = GlobalPref.GetResourceValueResx("CreatedBy"), DataPropertyName = "CreatedBy" });
            grdHistory.AddColumn(new ColumnDetails { Width = 150, HeaderText = GlobalPref.GetResourceValueResx("Date"), DataPropertyName = "Date", DataType = MasterDataType.Date });
            grdHistory.AddColumn(new ColumnDetails { Width = 150, HeaderText = GlobalPref.GetResourceValueResx("Time"), DataPropertyName = "Time", DataType = MasterDataType.Time });
            grdHistory.AddColumn(new ColumnDetails { Width = 100, HeaderText = "Header Id", DataPropertyName = "HeaderId", DataType = MasterDataType.Number, Hidden =true  });
             Output objResult = GlobalPref.CallServeRequest(new Object[] { TransMethods.GetTransactionHistory, m_iVoucherType, m_strVoucherNo, m_iHeaderId });
            grdHistory.ShowIntAsDateTime = true;
            grdHistory.DataSource = (DocHistory[])objResult.ReturnData;
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// Reads the audit id from the selected row, or keeps -1 when no row is selected, and
        /// requests that version of the transaction.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            int iAuditId = -1;
            

            if (grdHistory.SelectedRow != null)
            {
                iAuditId = (grdHistory.SelectedRow as DocHistory).AuditId;
                int iHeaderId = (grdHistory.SelectedRow as DocHistory).HeaderId;
            }

            // Only the voucher type and audit id are sent; the result is cast directly to
            // Transaction.
            Output objpreView = GlobalPref.CallServeRequest(new Object[] { TransMethods.GetTransaction, m_iVoucherType, iAuditId });
            m_objTrans = (Transaction)objpreView.ReturnData;
            // Setting DialogResult closes a dialog opened with ShowDialog and reports success to
            // the caller.
            DialogResult = true;
            this.Close();

        }

        /// <summary>
        /// Null unless OK has loaded a transaction.
        /// </summary>
        public Transaction Trans
        {
            get { return m_objTrans; }
        }
        #endregion
        /// <summary>
        /// Closes without touching m_objTrans, so Trans keeps its previous value.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
