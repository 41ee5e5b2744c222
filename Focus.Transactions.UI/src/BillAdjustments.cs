using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The bill-wise popup of a voucher row (Up/Down on an account row with bills): the row's
    /// bills (the references adjusted on it) with the amount adjusted against each, to change
    /// in place. It answers a table of RefId and AdjAmount, or null when cancelled. One popup
    /// serves the screen (Instance); BillingVoucherData keeps the header of the voucher it
    /// adjusts for.
    /// </summary>
    public class BillAdjustments
    {
        private static readonly BillAdjustments m_objInstance = new BillAdjustments();

        public static BillAdjustments Instance
        {
            get { return m_objInstance; }
        }

        public object BillingVoucherData { get; set; }

        /// <summary>
        /// Opens the popup over objParent (at eLocation) with the row's bills (arrRowBills, whose
        /// Tag is the BillAdjustment) and gives the amounts set. A bill another row of the voucher
        /// adjusts (arrOtherRows) is not offered again. bReceipt: the bills are the party's
        /// receivables; bManualParent: bills picked by hand keep their parent's reference.
        /// </summary>
        public DataTable InstantiatePopup(FrameworkElement objParent, PopupLocation eLocation, bool bModal, IdNamePair[] arrOtherRows, IdNamePair[] arrRowBills,
            bool bReceipt, bool bManualParent)
        {
            DataTable objTable = new DataTable();
            objTable.Columns.Add("RefId", typeof(long));
            objTable.Columns.Add("Reference", typeof(string));
            objTable.Columns.Add("AdjAmount", typeof(decimal));
            long[] arrTaken = arrOtherRows.Select(p => p.Tag as BillAdjustment).Where(p => p != null).Select(p => p.iRef).ToArray();
            foreach (BillAdjustment objBill in arrRowBills.Select(p => p.Tag as BillAdjustment).Where(p => p != null && !arrTaken.Contains(p.iRef)))
                objTable.Rows.Add(objBill.iRef, objBill.sReference, objBill.mNativeCurrency);

            DataGrid grdBills = new DataGrid { ItemsSource = objTable.DefaultView, CanUserAddRows = false };
            FPopupWindow wnd = new FPopupWindow { Title = bReceipt ? "Receivables" : "Payables", Width = 420, Height = 300, Owner = Window.GetWindow(objParent) };
            if (eLocation == PopupLocation.Bottom && objParent != null && objParent.IsVisible)
            {
                Point ptBottom = objParent.PointToScreen(new Point(0, objParent.ActualHeight));
                wnd.WindowStartupLocation = WindowStartupLocation.Manual;
                wnd.Left = ptBottom.X;
                wnd.Top = ptBottom.Y - wnd.Height;
            }
            Button btnOk = new Button { Content = "OK", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += (sender, e) => { grdBills.CommitEdit(); wnd.DialogResult = true; };
            DockPanel pnl = new DockPanel();
            DockPanel.SetDock(btnOk, Dock.Bottom);
            pnl.Children.Add(btnOk);
            pnl.Children.Add(grdBills);
            wnd.Content = pnl;
            return wnd.ShowDialog() == true ? objTable : null;
        }
    }
}
