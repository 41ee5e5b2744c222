using System.Windows;
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndEmailSent.xaml
    /// </summary>
    public partial class wndEmailSent : Window
    {
        /// <summary>
        /// Must be assigned before the window loads, because CreateGrid reads it once from the
        /// Loaded handler; if it is left unset, the request is sent with 0.
        /// </summary>
        public int HeaderId { get; set; }


        public wndEmailSent()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The columns and data are built on load rather than in the constructor, so a HeaderId
            // assigned after construction is the one used for the request.
            CreateGrid();
        }

        private void CreateGrid()
        {
            // The Id column is kept in the grid but hidden from view.
            grdHistory.AddColumn(new ColumnDetails { Width = 75, HeaderText = "Id", DataPropertyName = "Id", DataType = MasterDataType.INT, Hidden = true });
            grdHistory.AddColumn(new ColumnDetails { Width = 268, HeaderText = GlobalPref.GetResourceValueResx("SentTo"), DataPropertyName = "Email" });
            grdHistory.AddColumn(new ColumnDetails { Width = 65, HeaderText = GlobalPref.GetResourceValueResx("SentBy"), DataPropertyName = "SentBy" });
            grdHistory.AddColumn(new ColumnDetails { Width = 80, HeaderText = GlobalPref.GetResourceValueResx("Date"), DataPropertyName = "Date", DataType = MasterDataType.DATE });
            grdHistory.AddColumn(new ColumnDetails { Width = 80, HeaderText = GlobalPref.GetResourceValueResx("Time"), DataPropertyName = "Time", DataType = MasterDataType.TIME });

            // Fetches the sent-email history for this header from the server in one synchronous
            // call.
            Output dataRequest = GlobalPref.CallServeRequest(TransMethods.GetEmailSentHistory, HeaderId);
            grdHistory.ShowIntAsDateTime = true;
            // The double cast throws InvalidCastException if ReturnData is not an EmailSent array,
            // while a null ReturnData passes through as a null DataSource.
            grdHistory.DataSource = (object[])(EmailSent[])dataRequest.ReturnData;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window; no dialog result is set.
            Close();
        }
    }
}
