using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The tab that holds a voucher entry of one voucher type: the screen sits in a form grid
    /// (Form) under it, with the popups it opens (HP: master, print, print service; MRP: master
    /// details). Reloading puts a fresh screen of the same type in (after the voucher settings
    /// changed); closing asks the tab to close.
    /// </summary>
    public partial class wndTransactionHome : Grid, ITabMdi
    {
        private readonly int m_iVoucherType;
        private readonly Grid m_grdScreen = new Grid();
        private wndTransactions m_objScreen;

        public wndTransactionHome(int iVoucherType)
        {
            m_iVoucherType = iVoucherType;
            Title = "Voucher " + iVoucherType;
            Form = new Grid();
            Form.Children.Add(m_grdScreen);
            Children.Add(Form);
            ReloadScreen(false, false);
        }

        public Grid Form { get; private set; }

        public TransactionPopups HP { get; } = new TransactionPopups();

        public TransactionPopups MRP { get; } = new TransactionPopups();

        /// <summary>
        /// The voucher entry shown.
        /// </summary>
        public wndTransactions Screen
        {
            get { return m_objScreen; }
        }

        /// <summary>
        /// A fresh voucher entry of the same type replaces the one shown (bSettingsChanged: its
        /// settings changed; bKeepVoucher: the voucher shown is loaded into the new screen).
        /// </summary>
        public async void ReloadScreen(bool bSettingsChanged, bool bKeepVoucher)
        {
            string strDocNo = bKeepVoucher && m_objScreen != null ? m_objScreen.txtDocNo.Text : null;
            m_grdScreen.Children.Clear();
            m_objScreen = new wndTransactions(m_iVoucherType, this);
            if (m_arrActionArray != null)
                m_objScreen.SecurityRights = m_arrActionArray;
            m_objScreen.CloseInitiated += (sender, e) => { if (!bSettingsChanged && CloseInitiated != null) CloseInitiated(this, e); };
            m_grdScreen.Children.Add(m_objScreen);
            if (!string.IsNullOrEmpty(strDocNo))
                await m_objScreen.LoadVoucher(strDocNo);
        }

        /// <summary>
        /// The voucher entry asks for its tab to be closed.
        /// </summary>
        public void CloseScreen()
        {
            m_grdScreen.Children.Clear();
            if (CloseInitiated != null)
                CloseInitiated(this, new System.EventArgs());
        }

        #region ITabMdi Members

        public event Closing CloseInitiated;

        public event Stretching StretchInitiated;

        public string UniqueTabName
        {
            get { return "wndTransactionHome" + m_iVoucherType; }
        }

        public string Title { get; set; }

        #endregion
    }
}
