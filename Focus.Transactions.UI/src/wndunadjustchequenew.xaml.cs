/*
 * Popup for raising the reverse voucher of an unadjusted cheque. The user picks an account and
 * enters a cheque number, or the caller passes them in; LoadData asks the server for matching
 * unadjusted cheques of the payment or receipt type and binds them to the grid. On OK the selected
 * row's body id loads its voucher, and PostVoucher converts it to the opposite of the two voucher
 * types, posts it and links the bounced cheque row to the new rows. m_bPayment chooses the
 * direction throughout: payment uses 4608 as source and 4864 as target, and receipt uses the
 * reverse.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    public partial class wndUnadjustChequeNew : FPopupWindow
    {
        private bool m_bPayment = false;
        /// <summary>
        /// m_iBouncedChequeBodyId is set when a row is chosen on OK and is read later by
        /// PostVoucher to link the posted voucher back to that cheque row.
        /// </summary>
        private int m_iAccount = 0, m_iBouncedChequeBodyId = 0;
        private string m_sChequeNo;
        private UnadjustCheque[] m_arrUnadjustCheque;
        private Transaction m_objTrans = null;

        public wndUnadjustChequeNew()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The account and cheque arguments are stored before LoadData runs.
        /// </summary>
        public wndUnadjustChequeNew(int iAccountId, string strAccountName, string strCheque, bool bPayment)
        {
            InitializeComponent();

            m_bPayment = bPayment;
            m_iAccount = iAccountId;
            m_sChequeNo = strCheque;
            LoadData();
        }

        /// <summary>
        /// Same as above but with no cheque number, so the query is sent with a null cheque number.
        /// </summary>
        public wndUnadjustChequeNew(int iAccountId, string strAccountName, bool bPayment)
        {
            InitializeComponent();

            m_bPayment = bPayment;
            m_iAccount = iAccountId;

            LoadData();
        }

        /// <summary>
        /// Loads nothing; the list fills when the user picks an account and leaves the cheque
        /// number box.
        /// </summary>
        public wndUnadjustChequeNew(bool bPayment)
        {
            InitializeComponent();
            m_bPayment = bPayment;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string strSelectedValue = string.Empty;
            int iBodyId = 0;
            try
            {
                if (m_arrUnadjustCheque != null && m_arrUnadjustCheque.Length > 0)
                {
                    if (fgUnadjustCheque.SelectedRowIndex == null || fgUnadjustCheque.SelectedRowIndex[0] < 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectVoucherType"), base.Title, (MessageBoxButton.OK), (MessageBoxImage.Information));
                    }
                    else
                    {
                        // When several rows are selected, each valid row overwrites the previous
                        // one, so the last selected row in SelectedRowIndex order is the one used.
                        for (int i = 0; i < fgUnadjustCheque.SelectedRowIndex.Length; i++)
                        {
                            if (fgUnadjustCheque.SelectedRowIndex[i] >= 0)
                            {
                                strSelectedValue = Convert.ToString(fgUnadjustCheque.GetText(fgUnadjustCheque.SelectedRowIndex[i], "VoucherNo"));
                                iBodyId = Convert.ToInt32(fgUnadjustCheque.GetText(fgUnadjustCheque.SelectedRowIndex[i], "BodyId"));

                                m_iBouncedChequeBodyId = iBodyId;
                            }
                        }
                    }
                }

                // An empty voucher number means no row was picked, so m_objTrans keeps whatever it
                // held before and the null check below decides.
                if (!string.IsNullOrEmpty(strSelectedValue))
                {
                    if (m_bPayment)
                    {
                        // Loads the whole voucher that contains the selected body row, using the
                        // source type for the current direction.
                        m_objTrans = General.LoadVoucherById(4608, iBodyId, LoadTransactionBy.BodyId);
                    }
                    else
                    {
                        m_objTrans = General.LoadVoucherById(4864, iBodyId, LoadTransactionBy.BodyId);
                    }
                }
                // When no voucher is found the window stays open so the user can choose again.
                if (m_objTrans == null || m_objTrans.Header == null)
                {
                    FMessageBox.Show("No voucher found.");
                    return;
                }
                else if (m_objTrans != null && m_objTrans.Header != null && m_objTrans.Header.Flags != null && !m_objTrans.Header.Flags.Approved)
                {
                    FMessageBox.Show("Voucher is not authorize.");
                }
                else
                {
                    PostVoucher();
                }

                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtChequeNo_LostFocus(object sender, RoutedEventArgs e)
        {
            // Reloads only when an account is chosen and some cheque text was typed; clearing the
            // box leaves the earlier list in place.
            if (opCustomerId.SelectedID > 0 && txtChequeNo.Text.Length > 0)
            {
                m_iAccount = opCustomerId.SelectedID;
                m_sChequeNo = txtChequeNo.Text;
                LoadData();
            }
        }
       
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LoadData()
        {
            try
            {
                // Server arguments are the method id, the source voucher type for the direction,
                // the account id and the cheque number.
                var o = GlobalPref.CallServeRequest(new Object[] { TransMethods.GetUnadjustChequeList, m_bPayment ? 4608 : 4864, m_iAccount, m_sChequeNo });
                m_arrUnadjustCheque = (UnadjustCheque[])o.ReturnData;
                if (m_arrUnadjustCheque != null && m_arrUnadjustCheque.Length > 0)
                {
                    // A first row whose cheque number is the text "error" carries a server message
                    // in its VoucherNo, which is shown; the rows are still bound below.
                    if (m_arrUnadjustCheque[0].ChequeNo == "error")
                        MessageBox.Show(m_arrUnadjustCheque[0].VoucherNo);

                    fgUnadjustCheque.RowHeaderVisible = true;
                    fgUnadjustCheque.ReadOnly = true;
                    // The grid is read-only and is only rebound when the result is not empty, so
                    // an empty result leaves the previous rows showing.
                    fgUnadjustCheque.DataSource = (object[])m_arrUnadjustCheque;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Column names here must match the keys btnOk reads with GetText; the hidden BodyId column
        /// supplies the body id, and VoucherNo shows whether a row was chosen.
        /// </summary>
        private void CreateGridColums()
        {
            GridColumnDetails gridCol1 = new GridColumnDetails();
            gridCol1.HeaderText = GlobalPref.GetResourceValueResx("Date");
            gridCol1.ColumnType = GridColumnType.TextBox;
            gridCol1.DataPropertyname = "BodyId";
            gridCol1.Name = "BodyId";
            gridCol1.DataType = ColumnDataType.Int;
            gridCol1.Hidden = true;
            gridCol1.ReadOnly = true;
            fgUnadjustCheque.AddColumnToGrid(gridCol1);

            GridColumnDetails gridCol2 = new GridColumnDetails();
            gridCol2.HeaderText = GlobalPref.GetResourceValueResx("Date");
            gridCol2.ColumnType = GridColumnType.TextBox;
            gridCol2.DataPropertyname = "Date";
            gridCol2.Name = "Date";
            gridCol2.DataType = ColumnDataType.Int;
            gridCol2.Width = 200;
            gridCol2.ReadOnly = true;
            fgUnadjustCheque.AddColumnToGrid(gridCol2);

            GridColumnDetails gridCol3 = new GridColumnDetails();
            gridCol3.HeaderText = GlobalPref.GetResourceValueResx("lblVoucherNo");
            gridCol3.ColumnType = GridColumnType.TextBox;
            gridCol3.DataPropertyname = "VoucherNo";
            gridCol3.Name = "VoucherNo";
            gridCol3.DataType = ColumnDataType.String; 
            gridCol3.Width = 175;
            gridCol3.ReadOnly = true;
            fgUnadjustCheque.AddColumnToGrid(gridCol3);

            GridColumnDetails gridCol4 = new GridColumnDetails();
            gridCol4.HeaderText = GlobalPref.GetResourceValueResx("ChequeNo");
            gridCol4.ColumnType = GridColumnType.TextBox;
            gridCol4.DataPropertyname = "ChequeNo";
            gridCol4.Name = "ChequeNo";
            gridCol4.DataType = ColumnDataType.String;
            gridCol4.Width = 175;
            gridCol4.ReadOnly = true;
            fgUnadjustCheque.AddColumnToGrid(gridCol4);

            fgUnadjustCheque.ShowSerialNumber = true;
            fgUnadjustCheque.RowHeaderVisible = true;
            // Starts with one empty row until LoadData sets a data source.
            fgUnadjustCheque.GridRows = 1;
            fgUnadjustCheque.DataBind();
        }

        private void PostVoucher()
        {
            int i1 = 0, i2 = 0;
            try
            {
                if (m_objTrans != null)
                {
                    // Field lists for both sides are fetched from the server: the current
                    // direction's type as source and the opposite type as target.
                    var FromFieldmaster = (VWVoucherFields[])GlobalPref.CallServeRequest(new object[] { TransMethods.GetMapListForPrinting, m_bPayment ? 4608 : 4864, CurrentData.get().LanguageId }).ReturnData;
                    var ToFieldmaster = (VWVoucherFields[])GlobalPref.CallServeRequest(new object[] { TransMethods.GetMapListForPrinting, m_bPayment ? 4864 : 4608, CurrentData.get().LanguageId }).ReturnData;

                    // Fields shown in transactions or reports with a master type id above 0 are
                    // compared, so every tag on the source must also exist on the target.
                    var FromFields = FromFieldmaster.Where(p => ((p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInTransaction) > 0 || (p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInReport) > 0) && p.iMasterTypeId > 0).ToArray();
                    var ToFields = ToFieldmaster.Where(p => ((p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInTransaction) > 0 || (p.iFieldId & (int)global::Focus.Common.DataStructs.TagOptions.DisplayInReport) > 0) && p.iMasterTypeId > 0).ToArray();
                    
                    // i2 reaches ToFields.Length only when no target field shares the source
                    // field's master type, and then the post is abandoned with a message.
                    for (i1 = 0; i1 < FromFields.Length; i1++)
                    {
                        for (i2 = 0; i2 < ToFields.Length; i2++)
                            if (FromFields[i1].iMasterTypeId == ToFields[i2].iMasterTypeId)
                                break;
                        if (i2 == ToFields.Length)
                        {
                            FMessageBox.Show("The target document type does not contain all the tags, it cannot be posted", "Valdetra", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    var IDMapping = General.MapFields(FromFieldmaster, ToFieldmaster);
                    // The new transaction is built with the opposite type, for example source 4608
                    // when paying gives target 4864.
                    m_objTrans = new TransGeneral().CreateTransactionFromMapping(m_objTrans, m_bPayment ? 4864 : 4608, IDMapping, false, 0, 0, GlobalPref.Pref.FATag, GlobalPref.Pref.InvTag);

                    // The converted voucher is unsuspended and its billwise data cleared before
                    // posting.
                    m_objTrans.Header.Flags.Suspended = false;
                    if (m_objTrans.BodyData != null)
                    {
                        for (i1 = 0; i1 < m_objTrans.BodyData.Length; i1++)
                        {
                            m_objTrans.BodyData[i1].BillwiseData = null;
                        }
                    }
                    var objStatus = new General().PostVoucher(m_objTrans);
                    if (objStatus.Posted == false)
                    {
                        FMessageBox.Show("Data could not be posted", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        objStatus = null;
                    }
                    else
                    {
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, "Cheque return raised", "Document no. " + objStatus.VoucherNo);
                        if (objStatus.BodyIds.Length > 0)
                        {
                            // The single bounced cheque row is linked to every body row of the
                            // posted voucher; this is skipped when no body ids came back.
                            GlobalPref.CallServeRequest(new object[] { TransMethods.UpdateBosunCreditRef, new int[] { m_iBouncedChequeBodyId }, objStatus.BodyIds, true });
                        }
                    }
                }

                // Set after both a successful and a failed post, and also when m_objTrans is null.
                this.DialogResult = true;

                Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            opCustomerId.MasterTypeId = (int)MasterList.Account_Head;
            // The account lookup shows only bank, LO and cash ledger accounts, joined with "or"
            // into a single filter expression.
            opCustomerId.Filter = string.Format("({0} or {1} or {2} )", "iAccountTypeId = " + (byte)AccType.BankAccount, "iAccountTypeId = " + (byte)AccType.LOAccount, "iAccountTypeId = " + (byte)AccType.CashLedger);
            // Grid columns are added when the window loads.
            CreateGridColums();
        }

        public VWVoucherFields[] Fields { get; set; }
    }
}
