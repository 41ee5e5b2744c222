/*
 * Code-behind for a popup window that shows bins in the ftgBin grid. The constructor loads the
 * XAML layout, the select-all checkbox forwards its checked state to SelectAccount, and
 * CreateBinGridColumns defines two grid columns, both bound to the BinId property.
 */
using System.Drawing.Design;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.Common;
using System.Data.SqlClient;
using Focus.MRP.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.Pos.BusinessObjects;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;


namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndBin.xaml
    /// </summary>
    public partial class wndBin : FPopupWindow
    {
        public wndBin()
        {
            InitializeComponent();
        }
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void AcctrbdAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate checkbox passes null on to
            // SelectAccount.
            bool? nStatus = (sender as CheckBox).IsChecked;
            SelectAccount(nStatus);
        }
        private void SelectAccount(bool? bCheck)
        {
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
        }
        private void CreateBinGridColumns()
        {
            // Hidden column that carries each row's bin id without displaying it.
            GridColumnDetails gcBinNumber = new GridColumnDetails();
            gcBinNumber.HeaderText = "BinId";
            gcBinNumber.Width = 150;
            gcBinNumber.Hidden  = true;
            gcBinNumber.DataPropertyname = "BinId";
            gcBinNumber.Name = "BinId";
            ftgBin.AddColumnToGrid(gcBinNumber);

            // Visible column titled Bin Number, marked as the tree column and also bound to BinId.
            GridColumnDetails gcBinId = new GridColumnDetails();
            gcBinId.HeaderText = "Bin Number";
            gcBinId.Width = 200;
            gcBinId.TreeStructure = true;
            gcBinId.DataPropertyname = "BinId";
            gcBinId.Name = "BinId";
            ftgBin.AddColumnToGrid(gcBinId);
        }
    }
}
