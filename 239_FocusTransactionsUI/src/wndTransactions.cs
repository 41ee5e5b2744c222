using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher entry screen's own piece: its constructors and its tab members.
    /// </summary>
    public partial class wndTransactions
    {
        public wndTransactions()
        {
            InitializeComponent();
        }

        #region ITabMdi Members

        public event Closing CloseInitiated;

        public event Stretching StretchInitiated;

        public string UniqueTabName
        {
            get { return "wndTransactions" + m_iVoucherType; }
        }

        public string Title { get; set; }

        #endregion
    }
}
