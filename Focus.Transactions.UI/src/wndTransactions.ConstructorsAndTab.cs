using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using FieldProperties = Focus.Transactions.DataStructs.FieldProperties;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The voucher entry screen's own piece: its constructors and its tab members.
    /// </summary>
    public partial class wndTransactions
    {
        #region Declarations no piece holds

        /// <summary>
        /// The ids the summary bar shows a body total under (the gross column's).
        /// </summary>
        private enum enumBodyCol
        {
            Gross = 1
        }

        /// <summary>
        /// Set to switch the row-by-row auto save off whatever the voucher says.
        /// </summary>
        private const bool NOAUTOSAVE = false;

        // when the save began: the posting times logged are measured from it
        private DateTime dtStart;
        // the set whose rows are being deleted, -1 for none
        private int m_iDeleteSetId = -1;
        // the last body row the auto save saved, -1 for none
        private int m_iLastSaveIndex = -1;
        private bool m_bAutoSave;
        private int m_iBaseCurrency;
        private bool bIncludeSet;
        // the triggers whose SMS is still to be sent
        private List<int> m_lstSms = new List<int>();
        private short m_iAccountCol = -1;
        private decimal m_dExchangeRoundOff;
        private bool bcValidation;
        private int static_RowCount;
        private List<FieldProperties> m_lstLayoutCols = new List<FieldProperties>();
        // the body row id a zoom into another document came back from
        private int m_iZoombackId;
        private int m_iGSTRegId;
        // the choices of a string combo column (its default value, comma-separated)
        private string[] m_ComboList;

        #endregion

        public wndTransactions()
        {
            InitializeComponent();
            m_objTrans = new Transaction();
            m_objGrid = new VoucherGridMasters(grdBody);
        }

        /// <summary>
        /// A screen that shows the transaction given (a document the voucher popup opens whole).
        /// </summary>
        public wndTransactions(Transaction objTrans) : this()
        {
            m_objTrans = objTrans;
            m_iVoucherType = objTrans.Header.VoucherType;
        }

        /// <summary>
        /// The voucher type the screen enters.
        /// </summary>
        public int VoucherType
        {
            get { return m_iVoucherType; }
            set { m_iVoucherType = value; }
        }

        /// <summary>
        /// Loads a document of the voucher type by its id (as objLoadBy reads it) before the screen
        /// is shown: the screen shows it when it loads.
        /// </summary>
        public async System.Threading.Tasks.Task ShowDocAsync(int iVoucherType, long iId, LoadTransactionBy objLoadBy)
        {
            if (iVoucherType != 0)
                m_iVoucherType = iVoucherType;
            m_objTrans = await General.LoadVoucherByIdAsync(m_iVoucherType, iId, objLoadBy, 0) ?? new Transaction();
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
