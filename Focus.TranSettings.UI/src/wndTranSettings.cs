using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Focus.TranSettings.UI
{
    /// <summary>
    /// The voucher settings panel the voucher entry lays over itself (its settings button): the
    /// voucher type's fields as the transaction service lists them (CVArrSource), and a close
    /// button; closing raises CloseClick, on which the voucher entry reloads with the settings.
    /// </summary>
    public class wndTranSettings : Grid
    {
        public delegate void CloseEventHandler(object sender);

        public event CloseEventHandler CloseClick;

        /// <summary>
        /// Opened from a voucher entry (not from the settings menu).
        /// </summary>
        public bool m_bCallFromTrasaction;

        private readonly ListBox m_lstFields = new ListBox();
        private int m_iVoucherType;

        public wndTranSettings()
        {
            Background = Brushes.White;
            Button btnClose = new Button { Content = "Close", Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            btnClose.Click += (sender, e) => { if (CloseClick != null) CloseClick(this); };
            DockPanel pnl = new DockPanel();
            DockPanel.SetDock(btnClose, Dock.Bottom);
            pnl.Children.Add(btnClose);
            pnl.Children.Add(m_lstFields);
            Children.Add(pnl);
        }

        /// <summary>
        /// The voucher type whose settings are shown: its fields are listed.
        /// </summary>
        public int VoucherType
        {
            get { return m_iVoucherType; }
            set
            {
                m_iVoucherType = value;
                m_lstFields.ItemsSource = new CVArrSource().GetDocFields(value).Select(p => p.Name).ToArray();
            }
        }
    }
}
