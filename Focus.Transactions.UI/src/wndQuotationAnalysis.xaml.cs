/*
 * A two-step popup for analysing quotations: Next and Back swap between the grdMain and grdNext
 * panels, and Cancel or Escape closes the window. Picking a voucher type asks the server for that
 * voucher's fields and lists their names in cmbFieldToUse. Picking a reference number enables the
 * product picker and adds a Product entry to the Analyze menu, and picking a product removes the
 * Product item from btnView. The results grid gets two read-only numeric columns when the window
 * is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndQuotationAnalysis.xaml
    /// </summary>
    public partial class wndQuotationAnalysis : FControls.FPopupWindow
    {
        /// <summary>
        /// Builds the window and grid only; unlike the other constructor, it gives ocVoucherType no
        /// table or filter.
        /// </summary>
        public wndQuotationAnalysis()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because fgrd only exists once the XAML has
            // loaded.
            CreateGridColumns();
        }

        public wndQuotationAnalysis(bool bQType)
        {
            InitializeComponent();
            CreateGridColumns();
            // The voucher list is loaded for the current company and language.
            ocVoucherType.TableView = global::Focus.Common.DataStructs.FConvert.GetVoucherTable(TranSettings.DataStructs.CurrentData.get().CompanyId, TranSettings.DataStructs.CurrentData.get().LanguageId);
            // The filter keeps rows whose iVoucherType, masked with 65280, equals 2304 when bQType
            // is true or 7424 when it is false.
            if (bQType)
            {
                ocVoucherType.Filter = string.Format(" (iVoucherType & {0}) = {1} ", 65280, 2304);
            }
            else
            {
                ocVoucherType.Filter = string.Format(" (iVoucherType & {0}) = {1} ", 65280, 7424);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Both panels stay loaded, so values entered on grdMain are still there after Back.
            grdMain.Visibility = System.Windows.Visibility.Hidden;
            grdNext.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            grdMain.Visibility = System.Windows.Visibility.Visible;
            grdNext.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnApprove_Click(object sender, RoutedEventArgs e)
        {

        }

        private void cmbHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void cmbFieldToUse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void fbtnNext_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnAnalyze_Click(object sender, RoutedEventArgs e)
        {
            // Show is non-modal, so this window stays usable while the date range window is open.
            wndDateRange wnd = new wndDateRange();
            wnd.Show();
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ocProduct_SelectedIDChanged(object sender, FControls.OptionArgs o)
        {
            // A SelectedID of zero or less means nothing is chosen, so nothing is removed.
            if (ocProduct.SelectedID > 0)
            {
                btnView.RemoveItem("Product");
            }
        }

        private void ocRefNo_SelectedIDChanged(object sender, FControls.OptionArgs o)
        {
            if (ocRefNo.SelectedID > 0)
            {
                lblProduct.IsEnabled = true;
                ocProduct.IsEnabled = true;
                MenuItem mi = new MenuItem();
                mi.Header = "Product";
                mi.Click += new RoutedEventHandler(btnAnalyze_Click);
                // The item goes in at index 0 so it is listed first, and clicking it opens the
                // same date range window as the button.
                btnAnalyze.Items.Insert(0, mi);
                
            }
        }

        private void ocVoucherType_SelectedIDChanged(object sender, FControls.OptionArgs o)
        {
            if (ocVoucherType.SelectedID > 0)
            {
                // The server call gets the request code, the chosen voucher ID and the current
                // language, and its ReturnData is cast to an array of voucher fields.
                Focus.TranSettings.DataStructs.VWVoucherFields[] lstVF = (Focus.TranSettings.DataStructs.VWVoucherFields[])GlobalPref.CallServeRequest(new object[] { Common.DataStructs.TransMethods.eGetFieldList, ocVoucherType.SelectedID, TranSettings.DataStructs.CurrentData.get().LanguageId }).ReturnData;
                // On a null result the combo keeps its earlier items; otherwise it is cleared and
                // refilled in the order the server returned.
                if (lstVF != null)
                {
                    cmbFieldToUse.Items.Clear();
                    for (int i = 0; i < lstVF.Length; i++)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = lstVF[i].sFieldName;
                        cmbFieldToUse.Items.Add(item);
                    }
                }
            }
        }

        private void CreateGridColumns()
        {
            FControls.GridColumnDetails col0 = new FControls.GridColumnDetails();
            col0.HeaderText = "Average Rate";
            col0.DataType = FControls.ColumnDataType.NUMERIC;
            col0.Name = "AvgRate";
            col0.ColumnType = FControls.GridColumnType.Textbox;
            col0.Width = 150;
            // Columns appear in the order they are added, so Average Rate comes before Outstanding
            // Balance.
            fgrd.AddColumnToGrid(col0);

            FControls.GridColumnDetails col1 = new FControls.GridColumnDetails();
            col1.HeaderText = "Outstanding Balance";
            col1.DataType = FControls.ColumnDataType.NUMERIC;
            col1.Name = "OutstandingBal";
            col1.ColumnType = FControls.GridColumnType.Textbox;
            col1.Width = 150;
            fgrd.AddColumnToGrid(col1);

            fgrd.RowHeaderVisible = true;
            fgrd.ShowSerialNumber = true;
            fgrd.ReadOnly = true;
            fgrd.GridRows = 3;

            // DataBind comes last so the grid is built with all the columns and settings above,
            // including its three rows.
            fgrd.DataBind();
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // PreviewKeyUp reaches the window before any child control, so Escape closes the
            // window whichever control has focus.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
    }
}
