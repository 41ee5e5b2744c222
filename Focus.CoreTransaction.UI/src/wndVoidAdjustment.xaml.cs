/*
 * Runs a WPF window that posts void adjustments: it loads outlet and posting preferences from the
 * POS service, lists void transactions for a date range, and posts a voucher for each checked row
 * against either the outlet spoilage account or the row's employee account. GetDetails runs once
 * from the constructor and fills the preference fields and the wastage credit account that every
 * later post depends on. Refresh fills the grid. The header and row checkboxes set IsChecked on
 * the rows. The Wastage and Employee buttons call PostVoucher, which posts one voucher per checked
 * row through PostJournalEntriesVoucher or PostCreditNoteVoucher. It then marks the successful
 * rows as voided on the server and drops them from the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using CorePro = global::Focus.Pos.BusinessObjects;
using MTTran = global::Focus.Transactions.DataStructs;
using CoreMaster = global::Focus.Masters.DataStructs;
using Trans = global::Focus.Transactions.DataStructs;
using Connection = global::Focus.Conn.Connection;

namespace Focus.CoreTransaction.UI
{
    using Common = global::Focus.Common.DataStructs;
    /// <summary>
    /// Interaction logic for wndVoidAdjustment.xaml
    /// </summary>
    public partial class wndVoidAdjustment : FocusWpfControls.FocusWindow
    {
        /// <summary>
        /// Outlet tab preferences from GetOutletsTabPreferences; they supply the spoilage account
        /// and the wastage credit account. A failed load leaves this null.
        /// </summary>
        CorePro::PreferencesOutletTabMain m_objOutletMain = null;
        /// <summary>
        /// Posting tab preferences; their POSVoucher filters the refresh query and their
        /// VoidAdjustmentVoucher picks the voucher type to post.
        /// </summary>
        CorePro.PreferencesPostingTab m_objPreferencesPostingTab = null;
        /// <summary>
        /// Working copy of the grid rows. The handlers rebuild it from grdVoidAdjusment.ItemsSource
        /// before each use, because Refresh binds a new list without updating this field.
        /// </summary>
        List<DataStructs.VoidAdjustment> m_lstModel = new List<DataStructs.VoidAdjustment>();

        /// <summary>
        /// Account used on the other side of every posted voucher. It stays 0 if the outlet
        /// preferences fail to load, and PostVoucher then refuses to post.
        /// </summary>
        int m_iWastageCreditAccount = 0;

        #region CONSRTUCTOR

        /// <summary>
        /// InitializeComponent must run first, because GetDetails binds grdVoidAdjusment, which
        /// exists only after the XAML is loaded.
        /// </summary>
        public wndVoidAdjustment()
        {
            InitializeComponent();
            GetDetails();
        }

        #endregion

        #region METHODS

        //Intial Loading of the form
        public void GetDetails()
        {
            // If GetOutletsTabPreferences returns null, reading OutletAccountsTab throws. The grid
            // is already bound by then, the error is shown, and m_iWastageCreditAccount stays 0.
            try
            {
                m_objOutletMain = new CorePro.PreferencesOutletTabMain();
                m_objOutletMain = GetOutletsTabPreferences(GlobalPref.OutletID);

                m_objPreferencesPostingTab = GetPostingTabPrefs();

                // Binds an empty list so the grid has a source before the first Refresh.
                grdVoidAdjusment.ItemsSource = m_lstModel;

                m_iWastageCreditAccount = m_objOutletMain.OutletAccountsTab.WastageCreditAccnt;
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message ,GlobalPref.GetResourceValueResx("msgErrorHead").ToString (), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region CLOSE
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region CHECK EVENTS

        //Checks all the checkboxes when header CheckBox is Checked
        private void chkHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the rows back from the grid because Refresh may have bound a different
                // list. A null ItemsSource makes OfType throw, and that exception is caught below.
                m_lstModel = grdVoidAdjusment.ItemsSource.OfType<DataStructs.VoidAdjustment>().ToList();
                m_lstModel.ForEach((p) =>
                {
                    // A header state of null (indeterminate) converts to false, which unchecks
                    // every row.
                    p.IsChecked = Convert.ToBoolean((sender as CheckBox).IsChecked);
                });
                // Rebinding the same list makes the grid show the changed IsChecked values.
                grdVoidAdjusment.ItemsSource = m_lstModel;
            }
            catch (Exception Ex)
            {
                // Exceptions here are swallowed without any message to the user.
                Ex.Message.ToString();
            }
        }
        #endregion

        #region POST BUTTON CLICK EVENTS

        // Wastage Button
        private void btnWastage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing false makes PostVoucher use the outlet spoilage account for every row.
                // The text is appended to the confirmation question.
                PostVoucher(false, "Wastage Account");
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Employee Button
        private void btnEmployee_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing true makes PostVoucher take each row's EmpAccountId and skip rows where
                // it is 0.
                PostVoucher(true, "Employee account");
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion 

        #region POST VOUCHER  

        /// <summary>
        /// Stops early on a null source, no checked rows, a declined confirmation, an unresolved
        /// voucher type or a zero wastage credit account. The confirmation text puts the resource
        /// question first, then strText, e.g. "&lt;msgPostQ_void&gt; Wastage Account".
        /// </summary>
        public void PostVoucher(bool bIsEmployee, string strText)
        {
            try
            {
                //Checks whther Anything is Returned in the Grid
                if (grdVoidAdjusment.ItemsSource == null)
                    return;

                //LinQ Expresssion
                m_lstModel = grdVoidAdjusment.ItemsSource.OfType<DataStructs.VoidAdjustment>().ToList();
                // Nothing is posted unless at least one row has IsChecked true.
                if (m_lstModel.Where(p => p.IsChecked == true).Count() == 0)
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoRecordSelected_void").ToString(), GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                //Confirmation Message
                if (MessageBoxResult.OK != FControls.FMessageBox.Show(String.Format("{1} {0}", strText, GlobalPref.GetResourceValueResx("msgPostQ_void").ToString()), GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question))
                    return;
                //get voucher Type
                int iVouchrTyp = global::Focus.Pos.UI.PosCommon.GetVoucherType(m_objPreferencesPostingTab.VoidAdjustmentVoucher);
                //check whether Voucher Type is Present
                if (iVouchrTyp == 0)
                {
                    // A voucher type of 0 means the VoidAdjustmentVoucher preference did not
                    // resolve, so no voucher can be built.
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoVoidPreference_void").ToString(), GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                //check whther credit account is there
                if (m_iWastageCreditAccount == 0)
                {
                    // Every voucher credits or balances against this account, so posting stops
                    // when it is 0.
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoCrdtAccPref_void").ToString(), GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                //passing got Employee Account / Wastage Account ID
                int iAcntId = 0;
                // For wastage, one account is chosen here and used for all rows. For employees it
                // stays 0 until each row sets it in the loop.
                if (!bIsEmployee)
                    iAcntId = m_objOutletMain.OutletAccountsTab.SpoilageAccnt;

                // Collects the TrnsactionId of each row whose voucher posted; these are sent to
                // PostVoidTransaction afterwards.
                List<Int64> m_lstVoidId = new List<Int64>();
                List<DataStructs.VoidAdjustment> m_lstAfterVoidTrnsIds = new List<DataStructs.VoidAdjustment>();
                // This is the same list object as m_lstModel, not a copy, so removing posted rows
                // also removes them from m_lstModel.
                m_lstAfterVoidTrnsIds = m_lstModel;

                // Accumulates the Product names of rows skipped for lack of an employee account,
                // one per line.
                string strMsg = string.Empty;
                // Only these two voucher types post anything. For any other type no row is posted
                // and the method ends without a message.
                switch (iVouchrTyp)
                {
                    case 0x0E00:
                        // ToList takes a snapshot of the checked rows, so removing rows from
                        // m_lstAfterVoidTrnsIds inside the loop does not disturb the iteration.
                        foreach (var p in m_lstModel.Where(p => p.IsChecked == true).ToList())
                        {
                            if (bIsEmployee)
                            {
                                // Rows with no employee account are only named. For example,
                                // products "Tea" then "Cake" give strMsg "Tea \nCake".
                                if (p.EmpAccountId == 0)
                                {
                                    if (strMsg == string.Empty)
                                        strMsg = strMsg + p.Product;
                                    else
                                        strMsg = strMsg + " \n" + p.Product;

                                    continue;
                                }
                                else
                                    iAcntId = p.EmpAccountId;
                            }

                            // With a wastage post and a spoilage account of 0, every row is
                            // skipped here without any message.
                            if (iAcntId != 0)
                            {
                                //post Journal entry
                                bool bStatus = PostJournalEntriesVoucher(p.Gross, iAcntId, iVouchrTyp);
                                // A failed post keeps the row in the grid and out of the void
                                // list, so it can be posted again.
                                if (bStatus)
                                {
                                    m_lstVoidId.Add(p.TrnsactionId);
                                    m_lstAfterVoidTrnsIds.Remove(p);
                                }
                            }
                        }
                        break;

                    case 0x1000:
                        // Same row handling as the case above, but each row is posted as a credit
                        // note instead of a two-line journal.
                        foreach (var p in m_lstModel.Where(p => p.IsChecked == true).ToList())
                        {
                            if (bIsEmployee)
                            {
                                if (p.EmpAccountId == 0)
                                {
                                    if (strMsg == string.Empty)
                                        strMsg = strMsg + p.Product;
                                    else
                                        strMsg = strMsg + " \n" + p.Product;

                                    continue;
                                }
                                else
                                    iAcntId = p.EmpAccountId;
                            }
                            if (iAcntId != 0)
                            {
                                // A gross of zero returns true without posting, so such rows are
                                // still marked void.
                                bool bStatus = PostCreditNoteVoucher(p.Gross, iAcntId, iVouchrTyp);
                                if (bStatus)
                                {
                                    m_lstVoidId.Add(p.TrnsactionId);
                                    m_lstAfterVoidTrnsIds.Remove(p);
                                }
                            }
                        }
                        break;
                }
                // Marks every successfully posted transaction as voided on the server in one
                // request.
                if (m_lstVoidId != null && m_lstVoidId.Count > 0)
                {
                    //update void transaction
                    Common.Output DbOutput = Connection.CallServeRequest(Common.ServiceType.POS, Common.CoreTransactionsMethods.PostVoidTransaction, m_lstVoidId);
                    // A server message aborts here. The vouchers already posted above stay posted,
                    // and the grid still shows those rows.
                    if (DbOutput.Message != string.Empty)
                    {
                        FControls.FMessageBox.Show(DbOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else
                        grdVoidAdjusment.ItemsSource = m_lstAfterVoidTrnsIds;
                }

                // Only the employee path ever fills strMsg, so the employee-account message is the
                // one shown, after the skipped product names.
                if (bIsEmployee && strMsg != string.Empty)
                    FControls.FMessageBox.Show(strMsg + " \n " + GlobalPref.GetResourceValueResx("msgNoEmpAcc_void").ToString(), GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                else if (strMsg != string.Empty)
                    FControls.FMessageBox.Show(strMsg + " \n " + GlobalPref.GetResourceValueResx("msgNoSpoilageAcc_void").ToString(), GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }

            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Post Credit Note
        /// </summary>
        public bool PostCreditNoteVoucher(decimal dGrossAmt, int iAccountId, int iVoucherType)
        {
            // Starts true so that a zero gross amount, which posts nothing, still counts as
            // success.
            bool bStatus = true;
            try
            {   //encapsulate Transaction and transbody
                Trans.Transaction objTran = new Trans.Transaction();
                List<Trans.TransBody> lstTrnsBody = new List<Trans.TransBody>();

                //Transaction Header
                objTran.Header = TrnsHeader(dGrossAmt, iVoucherType);

                //Transaction Body
                if (dGrossAmt != decimal.Zero)
                {
                    // Builds one body line: the target account as Code and the wastage credit
                    // account as Book, with the gross as its amount.
                    lstTrnsBody.Add(FillBodyDetails(iAccountId, m_iWastageCreditAccount, dGrossAmt, dGrossAmt));

                    objTran.BodyData = lstTrnsBody.ToArray();

                    // The server returns a VoucherPostStatus, and its Posted flag becomes this
                    // method's result.
                    bStatus = ((MTTran.VoucherPostStatus)Connection.CallServeRequest(Common.ServiceType.Transaction, Common.TransMethods.PostTransaction, objTran, GlobalPref.UserId).ReturnData).Posted;
                }
                return bStatus;
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // Any failure, including a null header from TrnsHeader, is reported and returns
                // false, so PostVoucher leaves the row unvoided.
                return false;
            }
        }
        #endregion

        #region REFRESH
        /// <summary>
        /// Refresh function
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Unchecks the header CheckBox
                CheckBox theheader = FindChild<CheckBox>(grdVoidAdjusment, "chkHeader") as CheckBox;
                // The header checkbox lives in the grid's visual tree. If it is not found, this
                // line throws and the catch shows the error.
                theheader.IsChecked = false;

                // A reversed range is rejected and clears the grid so that no stale rows stay
                // selectable.
                if (dtpFromDate.Date > dtpToDate.Date)
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgInvalidDate_void").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    grdVoidAdjusment.ItemsSource = null;
                    return;
                }
                // The query filters by the POS voucher preference, so a value of 0 cannot return
                // meaningful rows.
                if (m_objPreferencesPostingTab.POSVoucher == 0)
                {
                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoPOSVchrPref_void").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                //encapsulates Input Data
                Common.Output DbOutput = Connection.CallServeRequest(Common.ServiceType.POS, Common.CoreTransactionsMethods.GetVoidTransactions, m_objPreferencesPostingTab.POSVoucher, new Focus.Common.DataStructs.Date(dtpFromDate.Date, GlobalPref.CalenderType).Value, new Focus.Common.DataStructs.Date(dtpToDate.Date, GlobalPref.CalenderType).Value);

                // Any non-empty message from the service is treated as an error, and the grid is
                // left unchanged.
                if (DbOutput.Message != string.Empty)
                {
                    FControls.FMessageBox.Show(DbOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // A null result keeps the current rows. Otherwise the returned list becomes the
                // new ItemsSource, which later handlers read back.
                if (DbOutput.ReturnData != null)
                    grdVoidAdjusment.ItemsSource = (List<DataStructs.VoidAdjustment>)DbOutput.ReturnData;

            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region GET PREFERENCE SETTINGS
        //Gets the OutLets Tab Preferences
        public CorePro::PreferencesOutletTabMain GetOutletsTabPreferences(int OutletID)
        {
            CorePro::PreferencesPostingTab objOutTab = new Focus.Pos.BusinessObjects.PreferencesPostingTab();

            CorePro::Preferences obPre = new Focus.Pos.BusinessObjects.Preferences();

            //EndPoint Address For Service
            System.ServiceModel.EndpointAddress objEndPoint = new System.ServiceModel.EndpointAddress(GlobalPref.PosEndPoint);
            PosService.ResponsePreferences RefPrefenNew = new PosService.ResponsePreferences();
            PosService.RequestPreferences PrefRequest = new PosService.RequestPreferences();
            Focus.Pos.BusinessObjects.PreferencesOutletTabMain objOutMain = new Focus.Pos.BusinessObjects.PreferencesOutletTabMain();

            //Calls to Proxy
            PosService.PosServicesClient objService = new PosService.PosServicesClient("wsHttpPos", objEndPoint);
            //Open Connection
            objService.Open();
            // The client is opened before the try, so a failure to open is not caught in this
            // method.
            try
            {
                //Input for the Service Request 
                obPre.OutletId = OutletID;
                PrefRequest.AccessToken = string.Empty;
                PrefRequest.CompanyID = GlobalPref.CompId;
                PrefRequest.Preference = obPre;
                //Get Prefences from the Service and get the Response
                RefPrefenNew = objService.GetOutletTabPrefsByOutletID(PrefRequest);

                // Any acknowledge other than Success returns the fresh default object created
                // above instead of null.
                if (RefPrefenNew.Acknowledge == PosService.AcknowledgeType.Success)
                    objOutMain = RefPrefenNew.Preference.PrefOutletTab;

                // The client is closed only on the success path; the catch returns without closing
                // it.
                objService.Close();
                return objOutMain;
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning null makes GetDetails throw when it reads OutletAccountsTab.
                return null;
            }
        }
        #endregion

        #region Fill TransHeader
        /// <summary>
        /// Transaction Header
        /// </summary>
        private Trans.TransHeader TrnsHeader(decimal dDiffAmt, int iVoucherType)
        {
            try
            {
                bool CreditAc = false;
                Trans.TransHeader objHead = new Trans.TransHeader();
                Trans.VoucherFlags flg = new Trans.VoucherFlags();
                // The header flags are built with UpdateFA set to false.
                flg.UpdateFA = CreditAc;

                objHead.Flags = flg;
                objHead.VoucherType = iVoucherType;
                // Stamps the voucher with today's date in the configured calendar type, as an int.
                objHead.Date = (int)new Focus.Common.DataStructs.Date().GetToday(GlobalPref.CalenderType);
                objHead.EnteredBy = GlobalPref.UserId;

                return objHead;
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                // A null header is assigned to the transaction and makes the post fail in the
                // caller's catch.
                return null;
            }
        }

        #endregion

        #region UpdateSaleTransBodyAccount
        /// <summary>
        /// Fills one voucher body line for account iCode in book iBookNo. OriginalAmounts[0] is the
        /// negated amount and OriginalAmounts[1] the amount itself, so 50 gives [-50, 50].
        /// </summary>
        private Trans.TransBody FillBodyDetails(int iCode, int iBookNo, decimal mAmount1, decimal mAmount2)
        {
            Trans.TransBody objBody = new Trans.TransBody();

            objBody = new Trans.TransBody();
            try
            {
                decimal iMultiply = decimal.One;
                objBody.Code = iCode;   //Account
                objBody.Book = iBookNo;//bookno  /salebook
                objBody.OriginalAmounts[0] = -mAmount1;
                objBody.OriginalAmounts[1] = mAmount1;
                // With a multiplier of one, Amounts copy OriginalAmounts unchanged.
                objBody.Amounts[0] = objBody.OriginalAmounts[0] * iMultiply;
                objBody.Amounts[1] = objBody.OriginalAmounts[1] * iMultiply;

                // Tags the line with the current outlet for FA and inventory, and adds two tag
                // pairs carrying the counter ID and the outlet ID.
                objBody.FATag = GlobalPref.OutletID;
                objBody.InvTag = GlobalPref.OutletID;
                List<Common.IdNamePair> id = new List<Common.IdNamePair>();
                id.Add(new Common.IdNamePair() { ID = 1100, Tag = GlobalPref.CounterID });
                id.Add(new Common.IdNamePair() { ID = 1101, Tag = GlobalPref.OutletID });
                objBody.Tags = id.ToArray();
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Returns the body even if filling it threw, so the caller may get a partly filled
            // line.
            return objBody;
        }
        #endregion

        #region PostJournalEntriesVoucher
        /// <summary>
        /// Posts a two-line journal in book 1: the target account for the gross amount and the
        /// wastage credit account for its negation.
        /// </summary>
        public bool PostJournalEntriesVoucher(decimal dGrossAmt, int iAccount, int iVoucherType)
        {
            Trans.Transaction objTran = new Trans.Transaction();
            List<Trans.TransBody> lstTrnsBody = new List<Trans.TransBody>();
            objTran.Header = TrnsHeader(dGrossAmt, iVoucherType);

            //Transaction Body
            List<Focus.Transactions.DataStructs.TransBody> lstJournalTrnBody = new List<Trans.TransBody>();

            if (dGrossAmt != decimal.Zero)
            {
                // For a gross of 50, this line gets amounts [-50, 50] and the next line, built
                // from -50, gets [50, -50], so the two lines balance.
                lstJournalTrnBody.Add(FillBodyDetails(iAccount, 1, dGrossAmt, dGrossAmt));
                lstJournalTrnBody.Add(FillBodyDetails(m_iWastageCreditAccount, 1, -dGrossAmt, -dGrossAmt));
            }
            objTran.BodyData = lstJournalTrnBody.ToArray();
            bool bStatus = true;

            // A gross of zero adds no lines, so nothing is posted and the method returns true.
            if (lstJournalTrnBody != null && lstJournalTrnBody.Count > 0)
            {
                try
                {
                    // Only the service call is guarded here. Exceptions from building the header
                    // or body surface in PostVoucher's catch.
                    bStatus = ((MTTran.VoucherPostStatus)Connection.CallServeRequest(Common.ServiceType.Transaction, Common.TransMethods.PostTransaction, objTran, GlobalPref.UserId).ReturnData).Posted;
                }
                catch (Exception Ex)
                {
                    FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return bStatus;
        }
        #endregion

        #region get Posting tab prefereneces
        public CorePro.PreferencesPostingTab GetPostingTabPrefs()
        {
            CorePro.PreferencesPostingTab objPrefTab = new Focus.Pos.BusinessObjects.PreferencesPostingTab();

            CorePro.Preferences objPref = new Focus.Pos.BusinessObjects.Preferences();
            //Implementing Web Service
            System.ServiceModel.EndpointAddress epAdrs = new System.ServiceModel.EndpointAddress(GlobalPref.PosEndPoint);

            PosService.RequestPreferences objPrefRequest = new PosService.RequestPreferences();
            PosService.ResponsePreferences objPrefResponse = new PosService.ResponsePreferences();
            PosService.PosServicesClient objService = new PosService.PosServicesClient("wsHttpPos", epAdrs);
            objPrefRequest.AccessToken = string.Empty;
            objPrefRequest.CompanyID = GlobalPref.CompId;

            objService.Open();
            try
            {
                objPrefResponse = objService.GetPostingTabPrefs(objPrefRequest);

                if (objPrefResponse.Acknowledge == PosService.AcknowledgeType.Success)
                    objPrefTab = objPrefResponse.Preference.PrefPostingTab;

                objService.Close();
                return objPrefTab;
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }
        #endregion

        #region THE CHECKBOX CLICK EVENTS

        /// <summary>
        /// Depth-first search of the visual tree for the first element of type T whose Name equals
        /// childName. With an empty name it takes the first T. It returns null if nothing matches.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
       where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                // Only elements that are not of type T are searched recursively; a match found
                // deeper stops the loop.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // An element of type T whose name does not match is neither returned nor
                    // searched beneath.
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Clears the header checkbox when any row is unchecked. It never sets the header when
        /// every row becomes checked.
        /// </summary>
        private void theCheckbox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox theheader = FindChild<CheckBox>(grdVoidAdjusment, "chkHeader") as CheckBox;
                if (theheader != null)
                {
                    // Counts the rows whose IsChecked is false. A null ItemsSource throws here and
                    // is reported by the catch.
                    int iCount = (grdVoidAdjusment.ItemsSource).OfType<DataStructs.VoidAdjustment>().ToList().Where(p => p.IsChecked == false).Count();
                    if (iCount > 0)
                        theheader.IsChecked = false;
                }
            }
            catch (Exception Ex)
            {
                FControls.FMessageBox.Show(Ex.Message, GlobalPref.GetResourceValueResx("wndVoidAdjustment").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion 
    }
}
