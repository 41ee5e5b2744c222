/*
 * Lists post-dated cheques one page at a time for an as-on date and filter. The user can tick
 * rows, change the applied bank, renumber vouchers and post the ticked cheques through a server
 * call. Loaded reads the caller's input list, builds the filter panel and column layout, then
 * starts the first load. Each load or post runs on a BackgroundWorker: m_bWorkStarted allows one
 * request at a time, and a load asked for meanwhile is flagged in m_bLoadPending and run by the
 * completion handler. Ticks are kept across pages in m_lstSelectedPDCDtls, and rows unticked under
 * Post All are kept in m_lstRemovedFromConvertAll. Both completion handlers reset the shared
 * request fields in their finally blocks.
 */
namespace Focus.CoreTransaction.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using DataStructs;
    using FControls;
    using Conn;
    using Common.DataStructs;
    using System.ComponentModel;
    using Focus.Security.DataStructs;
    using Focus.Transactions.UI;
    using Focus.Transactions.DataStructs;
    using Focus.TranSettings.DataStructs;
    using System.Windows.Documents;
    using Focus.Export;

    /// <summary>
    /// Interaction logic for wndPDCVoucherDetailsGrid.xaml
    /// </summary>
    public partial class wndPDCVoucherDetailsGrid : Grid
        {
        #region "Members"

        /// <summary>
        /// Input supplied by the host before the control's Loaded event fires. It is read only
        /// once, in CustomWindow_Loaded, which casts it to a list of IdNamePair and copies each
        /// entry into its own field by position. Changing it after loading has no effect on the
        /// screen.
        /// </summary>
        public object m_lstPDCDtls { set; get; }
        /// <summary>
        /// True from the moment a load or post worker is started until the finally block of its
        /// completion handler. Both worker starters and LoadDetils test it, so at most one server
        /// request runs at a time, and the buttons stay disabled for the same span.
        /// </summary>
        bool m_bWorkStarted;
        /// <summary>
        /// Set by LoadDetils when a load is asked for while work is running. The next completion
        /// handler clears it and calls LoadDetils once, after its reset. Several page, sort or
        /// filter changes made during one request therefore collapse into a single reload that uses
        /// the latest page number, sort and filter.
        /// </summary>
        bool m_bLoadPending;
        /// <summary>
        /// Filter text built from the advanced filter control just before each request. It is
        /// passed to both the load and the post calls, and each completion handler sets it back to
        /// empty. It is never read between requests.
        /// </summary>
        string m_strFilter = string.Empty;
        /// <summary>
        /// Carries a message from the worker thread to its completion handler. After a post, the
        /// handler also reuses it for the success text, the reload's message and the late-maturity
        /// list, and the last value written is the one shown at the end.
        /// </summary>
        string m_strWorkerErrorMsg = string.Empty;
        BackgroundWorker m_worker;
        /// <summary>
        /// Parameters for loading a page. LoadDetils fills this object, and each completion handler
        /// replaces it with a new instance, so no value from one load carries over into the next.
        /// </summary>
        PDCParameterDetails m_objPDCParameterDetails = new PDCParameterDetails();
        /// <summary>
        /// Copies of the ticked cheques due on or before the post-on date, sorted by reassigned
        /// number. The post worker sends them to the server, and the completion handler replaces
        /// them with an empty array.
        /// </summary>
        private PDCDetails[] m_arrSelectedPDCDetails;
        /// <summary>
        /// Parameters for a post, filled in btnOk_Click. The post worker may change Validate on it
        /// after a confirmation, and the completion handler's reload reads it before the finally
        /// block replaces it.
        /// </summary>
        private PDCParameterDetails m_objPDCParams = new PDCParameterDetails();
        /// <summary>
        /// Cheques the server reports as posted, filled only for status 1 or 2. The completion
        /// handler removes each of them from the current page by TransactionId.
        /// </summary>
        private List<PDCDetails> m_lstSuccessPDCs = new List<PDCDetails>();
        /// <summary>
        /// Copies of ticked cheques that mature after the post-on date. They are left out of the
        /// post, and their voucher numbers are listed in a message box once the post completes.
        /// </summary>
        private PDCDetails[] m_arrPDCDetailsMaturity;
        private string m_strVoucherPrefix = string.Empty;
        /// <summary>
        /// The rows of the page now shown. CreateGridColumns binds the grid from this list in
        /// order, and every grid handler indexes it by row, so grid row i must stay element i of
        /// this list.
        /// </summary>
        private ObservableCollection<PDCDetails> m_lstPDCVoucherDtls = new ObservableCollection<PDCDetails>();
        /// <summary>
        /// Ticked rows kept across pages and matched by TransactionId. Ticks on the current page
        /// add the row objects themselves. This is the only list btnOk_Click reads when it chooses
        /// what to post.
        /// </summary>
        private ObservableCollection<PDCDetails> m_lstSelectedPDCDtls = new ObservableCollection<PDCDetails>();
        /// <summary>
        /// Set after a successful post, so the final message in the completion handler is shown
        /// with the normal icon instead of the error icon.
        /// </summary>
        private bool bSuccessMessage;
        /// <summary>
        /// Status from the post call, read by the completion handler. 1 and 2 are success, -2 and
        /// -3 have their own texts, any other value of -1 or lower is a general failure, and 0 is
        /// the reset value.
        /// </summary>
        private int m_iStatus;
        /// <summary>
        /// One-based page number sent with each load. It starts at 1 and is set back to 1 whenever
        /// the navigator is rebuilt.
        /// </summary>
        private int m_iPageNo = 1;
        bool m_bIsLoaded;
        /// <summary>
        /// Conversion settings supplied by the caller. Element 0 also carries the current column
        /// layout to the server on every load and post.
        /// </summary>
        PDCConversionDetails[] m_arrobjPdcDet = null;
        /// <summary>
        /// As-on date and post-on date are held as integers exactly as the caller supplied them.
        /// They are compared with MaturityDate values and sent to the server unchanged.
        /// </summary>
        private int m_iAsOnDate;
        private int m_iPostOnDate;
        bool m_bIsPostOnDateChecked;
        bool m_bIsReassignChecked;
        /// <summary>
        /// Reverse posting changes how the applied bank is written: on the debit or credit side
        /// depending on the voucher type, instead of always on the debit side.
        /// </summary>
        bool m_bReversePosting;
        int m_iBankIdForReversePosting;
        /// <summary>
        /// Action ids the user is allowed, supplied through the constructor.
        /// </summary>
        int[] m_arrActionId;
        /// <summary>
        /// Page size sent with each load. It is worked out from the grid's height whenever paging
        /// is reset.
        /// </summary>
        int m_iTotalRowsPerPage;
        /// <summary>
        /// Total page count taken from the Status of the last load, and shown by the navigator when
        /// columns are rebuilt.
        /// </summary>
        int m_iTotalNoOfPages;
        ObservableCollection<GridFields> m_Fields;
        /// <summary>
        /// The page the user last moved to. btnCustomize_Click uses it to reload the same page
        /// after a layout change.
        /// </summary>
        int m_iCurrentPage;
        /// <summary>
        /// True when any conversion detail has chkVoucherNo set. It is sent with every load and
        /// post.
        /// </summary>
        bool m_bChkVNo = false;
        /// <summary>
        /// TransactionIds the user unticked while Post All applies. They go to the server so a Post
        /// All leaves them out, and they also stop rows from being ticked again when Post All
        /// re-ticks a page. Filter and sort changes reset the list.
        /// </summary>
        List<string> m_lstRemovedFromConvertAll = new List<string>();
        /// <summary>
        /// Column layout read from the server for this screen. Fields with Exist set become grid
        /// columns, and the array travels to the server with each request.
        /// </summary>
        private PDCGridCustomization[] m_arrAllFields = null;
        /// <summary>
        /// Ties the layout reads and saves to the PDC screen.
        /// </summary>
        private ScreenTypeId m_objScreenTypeId;
        private CalendarType m_objCalType;
        private int m_SelectedRow;
        #endregion

        #region "Constructor"
        /// <summary>
        /// This constructor does not call InitializeComponent, so the named controls that every
        /// handler touches exist only when the constructor that takes action ids is used.
        /// </summary>
        public wndPDCVoucherDetailsGrid()
            {

            }

        /// <summary>
        /// Builds the visual tree from the XAML, keeps the permitted action ids and fixes the
        /// screen type that the layout calls use. No data is read here; the loading happens in the
        /// Loaded handler.
        /// </summary>
        public wndPDCVoucherDetailsGrid(int[] arrActionId)
            {
            InitializeComponent();
            m_arrActionId = arrActionId;
            m_objScreenTypeId = ScreenTypeId.PDCScreen;
            }
        #endregion

        #region "Events"

        /// <summary>
        /// Runs the one-time setup in a fixed order: read the inputs, build the filter panel,
        /// decide on the renumber button, read and if needed seed the column layout, start the
        /// first load, build the columns, focus the filter and fill the sort combo. The handler has
        /// no try block, so an exception from the casts or the layout calls escapes and leaves the
        /// screen partly set up.
        /// </summary>
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
            {
            if (m_bIsLoaded == false)
                {

                #region "Load Input"
                // The flag is set before any other step, so a later Loaded does not repeat the
                // setup even if a step below throws.
                m_bIsLoaded = true;
                // m_lstPDCDtls must be a List<IdNamePair> with at least seven entries in this
                // fixed order: as-on date, post-on-date flag, post-on date, conversion details,
                // reassign flag, reverse-posting flag and reverse-posting bank id. Any other shape
                // throws here.
                List<IdNamePair> lstPars = (List<IdNamePair>)m_lstPDCDtls;
                m_iAsOnDate = Convert.ToInt32(lstPars[0].Tag);
                m_bIsPostOnDateChecked = Convert.ToBoolean(lstPars[1].Tag);
                m_iPostOnDate = Convert.ToInt32(lstPars[2].Tag);
                // m_arrobjPdcDet must be a non-empty array. The filter, load and post paths all
                // write to element 0.
                m_arrobjPdcDet = (PDCConversionDetails[])lstPars[3].Tag;
                m_bIsReassignChecked = Convert.ToBoolean(lstPars[4].Tag);
                m_bReversePosting = Convert.ToBoolean(lstPars[5].Tag);
                m_iBankIdForReversePosting = Convert.ToInt32(lstPars[6].Tag);
                #endregion

                // The filter panel must exist first, because the load started by btnFilter_Click
                // reads its query to build m_strFilter.
                FormFilterGrid();
                #region "ChkHeader"
                // Any conversion detail flagged chkVoucherNo hides the renumber button. The flag
                // is also sent with every load and post as bChkVNo.
                PDCConversionDetails[] arr = m_arrobjPdcDet.Where(p => p.chkVoucherNo == true).ToArray();
                if (arr.Length != 0)
                    {
                    btnChangeVoucherNumbers.Visibility = Visibility.Hidden;
                    m_bChkVNo = true;
                    }
                // For customization window
                GetCustomizationFields();
                // The default columns must be saved and re-read before the first load, because
                // CreateGridColumns reads m_arrAllFields and needs at least one field marked
                // Exist.
                SaveDefaultGridCustomization();
                // The first load runs from Loaded rather than the constructor because the page
                // size comes from the border's ActualHeight, which is 0 before layout.
                btnFilter_Click(sender, e);
                // The load only starts a worker, so this call binds whatever rows the list holds
                // at this moment. The load's completion handler builds the grid again once the
                // page arrives.
                CreateGridColumns();
                #endregion

                // Keyboard focus starts in the filter panel.
                strAdvFilter.Focus();

                // The sort combo is bound last. Binding items sets no selection, so
                // SelectionChanged does not fire a second load here.
                BindGridFieldstoComboForSorting();
                }
            }

        private void EnableDisableButtons()
            {
            }

        private bool LoadActions(MenuActions ActionId)
            {
            // This returns true when the action id occurs in m_arrActionId at least once. A null
            // m_arrActionId would throw.
            var Result = (from items in m_arrActionId
                          where items == (int)ActionId
                          select items).Count();

            if (Result > 0)
                {
                return true;
                }
            else
                {
                return false;
                }
            }

        /// <summary>
        /// Event triggered when a page navigation arrow button is clicked
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Arguments</param>
        private void pnPages_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
            {
            try
                {
                // The navigator's page is zero-based, while the server request uses a one-based
                // page number. For example, CurrentPage 0 loads page 1.
                m_iPageNo = (Convert.ToInt32(e.CurrentPage) + 1);
                // Kept apart from m_iPageNo so that btnCustomize_Click can go back to this page
                // after the layout changes.
                m_iCurrentPage = m_iPageNo;
                // The reload only sends a request. Selections on the previous page stay in
                // m_lstSelectedPDCDtls and are re-applied to matching rows when the new page
                // arrives.
                LoadDetils();
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void btnChangeVoucherNumbers_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                string[] arrVoucherNo = null;
                // Renumbering works only on rows ticked on the current page.
                if (m_lstPDCVoucherDtls.Where(p => p.Select == true).Count() == 0)
                    {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_PlSelChangeVoucher").ToString());
                    }
                else
                    {
                    // Each ticked row is compared only with rows on the current page. Numbers on
                    // other pages or already stored by the server are not checked here.
                    for (int iRow = 0; iRow < m_lstPDCVoucherDtls.Count(); iRow++)
                        {
                        if (m_lstPDCVoucherDtls[iRow].Select == true)
                            {
                            // The other reassigned numbers of the same voucher type are collected
                            // once per selected row, excluding rows that share this row's voucher
                            // number, so a row is never compared with itself.
                            arrVoucherNo = m_lstPDCVoucherDtls.Where(p => p.VoucherType == m_lstPDCVoucherDtls[iRow].VoucherType && p.ReassignedVNo != null && p.VoucherNo != m_lstPDCVoucherDtls[iRow].VoucherNo).Select(p => p.ReassignedVNo).ToArray();
                            for (int k = 0; k <= arrVoucherNo.Length - 1; k++)
                                {
                                if (m_lstPDCVoucherDtls[iRow].ReassignedVNo == arrVoucherNo[k])
                                    {
                                    // FConvert.GetNextNo gives the following number. The value is
                                    // written both to the row object and to its grid cell, so what
                                    // is displayed and what is later posted agree.
                                    string strNewVNo = FConvert.GetNextNo(m_lstPDCVoucherDtls[iRow].ReassignedVNo);
                                    m_lstPDCVoucherDtls[iRow].ReassignedVNo = strNewVNo;
                                    grdTest.SetCellText(iRow, "ReassignedVNo", strNewVNo);
                                    // Setting k to -1 restarts the scan at 0 after the loop
                                    // increment. Each new number is checked against every other
                                    // number again, so the loop ends only when the number is
                                    // unique. For example, if R5 clashes, it becomes R6; if R6 is
                                    // also taken, it becomes R7, and so on.
                                    k = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
            {

            }

        private TranSettings.DataStructs.VWVoucherFields[] GetVoucherFieldsByVoucherType(int iVoucherType)
            {
            TranSettings.DataStructs.VWVoucherFields[] arrobjVwVoucherField = null;
            try
                {
                arrobjVwVoucherField = (TranSettings.DataStructs.VWVoucherFields[])Connection.CallServeRequest(ServiceType.Transactions, new object[] { TransMethods.GetVoucherFieldsByVoucherType, iVoucherType }).ReturnData;
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            return arrobjVwVoucherField;
            }

        private Transactions.DataStructs.Transaction GetPDCLoadVoucherById(int iVoucherType, int iHeaderId, int iOpeningBalYearId)
            {
            Transactions.DataStructs.Transaction objTransaction = null;
            try
                {
                int iTempYear = Convert.ToInt32(GlobalPref.CompId);

                ////To avoid class library change to add last year check so to subtract value from compid
                if (iOpeningBalYearId > -1)
                    {
                    // This shifts the company id by the gap between the current year and the row's
                    // year. For example, with current year id 5 and opening year id 3, the company
                    // id is reduced by 2. A value of -1 or lower means no shift is applied.
                    iTempYear -= FConvert.GetYearId(Convert.ToInt32(GlobalPref.CompId)) - iOpeningBalYearId;
                    }

                Output op = Connection.CallServeRequest(ServiceType.Transactions, new object[] { TransMethods.LoadTransaction, iVoucherType, Convert.ToInt64(iHeaderId), default(Transactions.DataStructs.LoadTransactionBy), iTempYear, GlobalPref.LogId });

                if (op.Message != null)
                    {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, op.Message.ToString(), op.Message.ToString());
                    }
                objTransaction = (Transactions.DataStructs.Transaction)op.ReturnData;
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            return objTransaction;
            }

        private void btnOk_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                // Only the cross-page selection list is checked. Ticks reach it through the
                // check-box handlers, the header tick and Post All.
                if (m_lstSelectedPDCDtls.Where(p => p.Select == true).Count() == 0)
                    {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgSelectOnerow_PDC").ToString());
                    return;
                    }
                #region "init"
                // Ticked cheques maturing after the post-on date are copied aside. They are never
                // posted; they are listed to the user once the post finishes.
                m_arrPDCDetailsMaturity = m_lstSelectedPDCDtls.Where(p => p.Select == true && p.MaturityDate > m_iPostOnDate).Select(p => new PDCDetails()
                {
                    Select = p.Select,
                    BodyId = p.BodyId,
                    ConvertedVoucherType = p.ConvertedVoucherType,
                    CrAccount = p.CrAccount,
                    CreditAccount = p.CreditAccount,
                    DebitAccount = p.DebitAccount,
                    DebitAmt = p.DebitAmt,
                    CreditAmt = p.CreditAmt,
                    TransactionId = p.TransactionId,
                    VoucherNo = p.VoucherNo,
                    ExtraColumns = p.ExtraColumns,
                    FATag = p.FATag,
                    HeaderId = p.HeaderId,
                    ReassignedVNo = p.ReassignedVNo,
                    UpdatFA = p.UpdatFA,
                    VoucherType = p.VoucherType,
                    MDate = p.MDate,
                    YearId = p.YearId,
                    CustAcc = p.CustAcc,
                    MaturityDate = p.MaturityDate,
                    Amount = p.Amount,
                    Properties = p.Properties,
                    sCustAcc = p.sCustAcc
                }).ToArray();
                // Only cheques maturing on or before the post-on date are posted. Copies are made
                // so that edits to the grid while the worker runs do not change what is sent.
                m_arrSelectedPDCDetails = m_lstSelectedPDCDtls.Where(p => p.Select == true && p.MaturityDate <= m_iPostOnDate).Select(p => new PDCDetails()
                {
                    Select = p.Select,
                    BodyId = p.BodyId,
                    ConvertedVoucherType = p.ConvertedVoucherType,
                    CrAccount = p.CrAccount,
                    CreditAccount = p.CreditAccount,
                    DebitAccount = p.DebitAccount,
                    DebitAmt = p.DebitAmt,
                    CreditAmt = p.CreditAmt,
                    TransactionId = p.TransactionId,
                    VoucherNo = p.VoucherNo,
                    ExtraColumns = p.ExtraColumns,
                    FATag = p.FATag,
                    HeaderId = p.HeaderId,
                    ReassignedVNo = p.ReassignedVNo,
                    UpdatFA = p.UpdatFA,
                    VoucherType = p.VoucherType,
                    MDate = p.MDate,
                    YearId = p.YearId,
                    CustAcc = p.CustAcc,
                    MaturityDate = p.MaturityDate,
                    Amount = p.Amount,
                    Properties = p.Properties,
                    sCustAcc = p.sCustAcc
                }).ToArray();
                // The rows are ordered by reassigned number as strings, so "10" sorts before "9".
                m_arrSelectedPDCDetails = m_arrSelectedPDCDetails.OrderBy(p => p.ReassignedVNo).ToArray();
                // When nothing is eligible, the message depends on the cause. No selection at all
                // gives the select-a-row message; a selection where every cheque matures too late
                // gives the maturity message.
                if (m_arrSelectedPDCDetails.Length == 0)
                    {
                    if (m_arrPDCDetailsMaturity.Count() == 0)
                        {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgSelectOnerow_PDC").ToString());
                        return;
                        }
                    else
                        {
                        if (m_arrPDCDetailsMaturity.Count() > 0)
                            {
                            SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_MaturityGrtrPostDate").ToString());
                            return;
                            }
                        }
                    }
                #endregion

                #region "Form m_objPDCParams"
                // m_objPDCParams is a new instance after every request, so each post fills it from
                // the start with the user, language, post-on date and reverse-posting settings.
                m_objPDCParams.IsPostOnDateChecked = m_bIsPostOnDateChecked;
                m_objPDCParams.LanguageId = GlobalPref.LanguageId;
                m_objPDCParams.PostOnDate = m_iPostOnDate;
                m_objPDCParams.ReversePosting = m_bReversePosting;
                m_objPDCParams.UserId = GlobalPref.UserId;
                m_objPDCParams.LogId = GlobalPref.LogId;

                // With Post All, the server selects the rows itself from the as-on date and
                // filter, minus the ids the user unticked. Validate true lets the server ask for
                // confirmation first (status -4).
                if ((bool?)chkPostAll.IsChecked == true)
                    {
                    // IsPostAll is copied from the check box, which is known to be true in this
                    // branch.
                    m_objPDCParams.IsPostAll = Convert.ToBoolean(chkPostAll.IsChecked);
                    m_objPDCParams.AsonDate = m_iAsOnDate;
                    m_objPDCParams.FilterQuery = m_strFilter;
                    m_objPDCParams.RemovedListFromConvertAll = m_lstRemovedFromConvertAll;
                    m_objPDCParams.Validate = true;
                    }
                // The header tick is cleared because the grid is rebuilt after posting.
                chkHeader.IsChecked = false;
                #endregion

                #region "input parameter"

                m_objPDCParams.bChkVNo = m_bChkVNo;
                m_objPDCParams.UserId = GlobalPref.UserId;
                m_objPDCParams.LanguageId = GlobalPref.LanguageId;
                m_objPDCParams.iBankIdForReversePosting = m_iBankIdForReversePosting;
                m_objPDCParams.ReversePosting = m_bReversePosting;
                #endregion

                #region "Call for it"

                // The current column layout travels with the first conversion detail, so the
                // server can shape its returned rows to it.
                m_arrobjPdcDet[0].PDCGridCustomization = m_arrAllFields;

                // The filter is rebuilt here from the filter control. This replaces the query set
                // in the Post All branch above, so the server always receives the current filter
                // text.
                m_strFilter = FConvert.GetFilterString(strAdvFilter.AdvanceFilterQuery);
                if (m_strFilter.Contains("WHERE") == true)
                    {
                    // The conditions are wrapped in brackets so that clauses appended by the
                    // server apply to the whole user filter. For example, "WHERE a OR b" becomes
                    // "WHERE ( a OR b ) ". Every "WHERE" in the text is replaced.
                    m_strFilter = m_strFilter.Replace("WHERE", "WHERE (");
                    m_strFilter += " ) ";
                    }

                m_objPDCParams.FilterQuery = m_strFilter;
                // The post runs on a worker. The outcome, the messages and the reload of the page
                // are handled in WorkerCompleted_PostDetails.
                BackgroundWorkerProcess_PostDetails();
                #endregion
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void BackgroundWorkerProcess_PostDetails()
            {
            // A call made while other work runs does nothing. Unlike LoadDetils, nothing is queued
            // for later.
            if (!m_bWorkStarted)
                {
                m_bWorkStarted = true;
                // The buttons stay disabled until the completion handler runs, so no second load
                // or post can start while this request is in flight.
                btnApply.IsEnabled = false;
                btnFilter.IsEnabled = false;
                btnCustomize.IsEnabled = false;
                btnConvert.IsEnabled = false;
                btnCancel.IsEnabled = false;
                ctrlLoadAnimation.Visibility = Visibility.Visible;
                // A new worker is made for each request and its handlers are attached once, so
                // handlers from earlier runs never fire for this one.
                m_worker = new BackgroundWorker();
                m_worker.DoWork += new DoWorkEventHandler(DoWork_PostDetails);
                m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted_PostDetails);
                // DoWork runs on a thread-pool thread. Only RunWorkerCompleted is back on the UI
                // thread, where the grid and buttons are touched.
                m_worker.RunWorkerAsync();
                }
            }

        private void DoWork_PostDetails(object sender, DoWorkEventArgs e)
            {
            try
                {
                m_strWorkerErrorMsg = string.Empty;
                // The post sends the copied cheques, the conversion details with the layout, the
                // parameters and the log id. The server's Status picks the path the completion
                // handler takes.
                Output op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.PostPDCDetails, m_arrSelectedPDCDetails, m_arrobjPdcDet, m_objPDCParams, GlobalPref.LogId });
                // Status -4 means the server wants confirmation. A Yes answer resends the same
                // request with validation turned off. Any other answer keeps status -4, which the
                // completion handler reports as an error.
                if (Convert.ToInt32(op.Status) == -4)
                    {
                    if (MessageBox.Show(op.Message, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                        // Turning Validate off tells the server to go ahead with the post on the
                        // second call.
                        m_objPDCParams.Validate = false;
                        op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.PostPDCDetails, m_arrSelectedPDCDetails, m_arrobjPdcDet, m_objPDCParams, GlobalPref.LogId });
                        }
                    }
                // Status 1 means everything was posted and 2 means some rows were posted. Only
                // these return the list of posted cheques.
                if (Convert.ToInt32(op.Status) == 1 || Convert.ToInt32(op.Status) == 2)
                    {
                    m_lstSuccessPDCs = (List<PDCDetails>)op.ReturnData;
                    }

                // The status and message are kept in fields because the completion handler reads
                // them on the UI thread.
                m_iStatus = Convert.ToInt32(op.Status);
                // Status 0 after a reset means no post ran. Any failure status from the server,
                // and a -4 the user did not confirm, reaches the completion handler through this
                // field.
                m_strWorkerErrorMsg = op.Message;
                }
            catch (Exception ex)
                {
                m_strWorkerErrorMsg = ex.Message;
                SetValidationMessage(true, m_strWorkerErrorMsg);
                }
            finally
                {
                // The worker is disposed at the end of DoWork. The completion handler still runs,
                // and its finally block puts a new worker in m_worker.
                m_worker.Dispose();
                }
            }

        private void WorkerCompleted_PostDetails(object sender, RunWorkerCompletedEventArgs e)
            {
            try
                {
                // Selections are dropped after a post. Rows remaining on the page come back
                // unticked.
                m_lstSelectedPDCDtls.Clear();
                if (m_iStatus == 1 || m_iStatus == 2)
                    {
                    bSuccessMessage = true;
                    // Status 1 picks the full-success text and status 2 the partial-success text.
                    // Both are shown with the normal icon.
                    m_strWorkerErrorMsg = (m_iStatus == 1) ? GlobalPref.GetResourceValueResx("msgSuccessConversion_PDC").ToString() : GlobalPref.GetResourceValueResx("msgPartialConversion_PDC").ToString();
                    SetValidationMessage(false, m_strWorkerErrorMsg);
                    // Each posted cheque rebuilds the page list without it. For example, three
                    // posted cheques make three passes, and each pass leaves out one
                    // TransactionId.
                    foreach (PDCDetails objPDCDtls in m_lstSuccessPDCs)
                        {
                        // Posted cheques are removed by TransactionId before deciding whether the
                        // page needs reloading.
                        m_lstPDCVoucherDtls = new ObservableCollection<PDCDetails>(m_lstPDCVoucherDtls.Where(p => p.TransactionId != objPDCDtls.TransactionId).ToList());
                        }

                    // The current page is reloaded only if some rows survived. Otherwise the grid
                    // is simply rebuilt from the empty list.
                    if (m_lstPDCVoucherDtls.Count > 0)
                        {
                        try
                            {
                            m_strWorkerErrorMsg = string.Empty;
                            // This reload reuses m_objPDCParams, which still holds the post
                            // settings, and the page number the user was on.
                            Output op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.LoadPDCPostFields, m_iAsOnDate, m_bIsPostOnDateChecked, m_iPostOnDate, m_arrobjPdcDet, m_strFilter, m_iPageNo, m_iTotalRowsPerPage, m_objPDCParams, GlobalPref.LogId });
                            // This reload runs on the UI thread inside the completion handler, so
                            // the window waits for the server while it runs. The rows are replaced
                            // only when data comes back.
                            if (op.ReturnData != null)
                                {
                                m_lstPDCVoucherDtls = new ObservableCollection<PDCDetails>((((PDCDetails[])op.ReturnData).ToList()));
                                }
                            if (op.Status != null)
                                {
                                // As with the load worker, the Status of this call is the total
                                // page count.
                                m_iTotalNoOfPages = Convert.ToInt32(op.Status);
                                }
                            // The reload clears the success text at its start, so only a server
                            // message from the reload is kept in m_strWorkerErrorMsg.
                            if (op.Message != string.Empty)
                                {
                                m_strWorkerErrorMsg = op.Message;
                                }
                            //for Checkbox Persistance
                            if (m_lstSelectedPDCDtls.Count() > 0)
                                {
                                for (int j = 0; j < m_lstSelectedPDCDtls.Count(); j++)
                                    {
                                    for (int i = 0; i < m_lstPDCVoucherDtls.Count(); i++)
                                        {
                                        if (m_lstPDCVoucherDtls[i].TransactionId == m_lstSelectedPDCDtls[j].TransactionId)
                                            {
                                            m_lstPDCVoucherDtls[i].Select = m_lstSelectedPDCDtls[j].Select;
                                            m_lstPDCVoucherDtls[i].DebitAccount = m_lstSelectedPDCDtls[j].DebitAccount;
                                            m_lstPDCVoucherDtls[i].CreditAccount = m_lstSelectedPDCDtls[j].CreditAccount;
                                            m_lstPDCVoucherDtls[i].ChangedAccount = m_lstSelectedPDCDtls[j].ChangedAccount;
                                            }
                                        }
                                    }
                                }
                            }
                        catch (Exception ex)
                            {
                            m_strWorkerErrorMsg = ex.Message;
                            SetValidationMessage(true, m_strWorkerErrorMsg);
                            }
                        }
                    // The grid is rebuilt whether or not rows remain. With an empty list it shows
                    // only the column headers, and the navigator takes the last page count.
                    CreateGridColumns();
                    }
                else if (m_iStatus <= Convert.ToInt32(-1))
                    {
                    // -2 means no cheque was posted. A server message, if there is one, is added
                    // after the standard text with " : " between them.
                    if (m_iStatus == Convert.ToInt32(-2))
                        {
                        if (m_strWorkerErrorMsg != "")
                            {
                            SetValidationMessage(true, GlobalPref.GetResourceValueResx("NoPDCConverted").ToString() + " : " + m_strWorkerErrorMsg);
                            }
                        else
                            {
                            SetValidationMessage(true, GlobalPref.GetResourceValueResx("NoPDCConverted").ToString());
                            }
                        }
                    else if (m_iStatus == Convert.ToInt32(-3))
                        {
                        // -3 always puts the field-missing text before the server message, even
                        // when that message is empty.
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("CreatePDCNoField").ToString() + " : " + m_strWorkerErrorMsg);
                        }
                    else if (m_strWorkerErrorMsg != "")
                        {
                        // Any other failure status of -1 or lower shows the server's own message
                        // when there is one, and otherwise a general conversion error.
                        SetValidationMessage(true, m_strWorkerErrorMsg);
                        }
                    else
                        {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_ErrorConverting").ToString());
                        }
                    }
                // The late-maturing cheques are listed by voucher number, joined with commas, for
                // example "V1,V7".
                if (m_arrPDCDetailsMaturity.Count() > 0)
                    {
                    if (m_arrPDCDetailsMaturity.Count() == 1)
                        {
                        m_strWorkerErrorMsg = GlobalPref.GetResourceValueResx("PDC_MaturityGrtrPostDateV").ToString() + string.Join(",", m_arrPDCDetailsMaturity.Select(p => p.VoucherNo));
                        MessageBox.Show(m_strWorkerErrorMsg);
                        }
                    else
                        {
                        m_strWorkerErrorMsg = GlobalPref.GetResourceValueResx("PDC_MaturityGrtrPostDateV").ToString() + string.Join(",", m_arrPDCDetailsMaturity.Select(p => p.VoucherNo));
                        MessageBox.Show(m_strWorkerErrorMsg);
                        }
                    }
                // The buttons are enabled again only after every message, including the modal
                // maturity box, has been closed.
                btnApply.IsEnabled = true;
                btnFilter.IsEnabled = true;
                btnCustomize.IsEnabled = true;
                btnConvert.IsEnabled = true;
                btnCancel.IsEnabled = true;
                ctrlLoadAnimation.Visibility = Visibility.Collapsed;
                // The last text written wins: the success text, the reload's message or the
                // maturity list. The icon follows bSuccessMessage, so a maturity list shown after
                // a successful post uses the normal icon.
                if (m_strWorkerErrorMsg.Length > 0)
                    {
                    // A success text is shown as a normal message; anything else is shown as an
                    // error.
                    bool bType = (bSuccessMessage) ? false : true;
                    SetValidationMessage(bType, m_strWorkerErrorMsg);
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            finally
                {
                // Every run ends by resetting the shared state, so the next load or post starts
                // with fresh parameters and no leftover status, filter or selection arrays.
                m_strFilter = string.Empty;
                m_strWorkerErrorMsg = string.Empty;
                m_bWorkStarted = false;
                m_worker = new BackgroundWorker();
                m_objPDCParameterDetails = new PDCParameterDetails();
                m_arrSelectedPDCDetails = new PDCDetails[] { };
                m_objPDCParams = new PDCParameterDetails();
                m_lstSuccessPDCs = new List<PDCDetails>();
                m_arrPDCDetailsMaturity = new PDCDetails[] { };
                bSuccessMessage = false;
                m_iStatus = 0;
                // A load queued during the post runs only after the reset, so it builds its
                // parameters from a clean state.
                if (m_bLoadPending)
                    {
                    m_bLoadPending = false;
                    LoadDetils();
                    }
                }
            }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                // The control must be hosted in an FMDITabItem inside an FMDITab. Closing removes
                // that tab.
                FMDITabItem tab = (FMDITabItem)this.Parent;
                ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(tab);
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void grdPdcVoucherDetails_DoubleClick(object Sndr, FGrid.DoubleClickEventArgs e)
            {
            }

        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, string strReassignedVNo)
            {
            TransHeader objTransHeader = new TransHeader();
            // Vouchers built here always update FA.
            objTransHeader.Flags = new VoucherFlags() { UpdateFA = true };
            objTransHeader.DocNo = strReassignedVNo;
            objTransHeader.VoucherType = iVoucherType;
            objTransHeader.Date = iDate;
            objTransHeader.EnteredBy = GlobalPref.UserId;
            return objTransHeader;
            }

        private TransBody FillBodyDetails(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, decimal mCreditAmt, int iFATag, bool bReceipts = true)
            {
            decimal[] arrAmount = new decimal[2];
            TransBody objTransBody = new TransBody();
            objTransBody.Code = iDebitAcc;
            arrAmount[0] = mDebitAmt;
            objTransBody.Book = iCreditAcc;
            arrAmount[1] = mCreditAmt;
            // Both amount arrays hold debit then credit, in that order.
            objTransBody.OriginalAmounts = new decimal[] { mDebitAmt, mCreditAmt };
            objTransBody.Amounts = arrAmount;
            objTransBody.FATag = iFATag;
            if (bReceipts == true)
                {
                objTransBody.OrigAmount = mDebitAmt;
                }
            else
                {
                // A payment stores the debit amount negated as the original amount. For example,
                // 500 becomes -500.
                objTransBody.OrigAmount = -mDebitAmt;
                }

            // The due date is always today in the user's calendar, not the cheque's maturity date.
            objTransBody.DueDate = Convert.ToInt32(new Date().GetToday(GlobalPref.CalenderType));
            return objTransBody;
            }

        private TransBody FillBodyDetails(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, decimal mCreditAmt, int iFATag, decimal mOriginalAmt)
            {
            decimal[] arrAmount = new decimal[2];
            TransBody objTransBody = new TransBody();
            objTransBody.OrigAmount = mOriginalAmt;
            objTransBody.OriginalAmounts = new decimal[] { mDebitAmt, mCreditAmt };
            objTransBody.Code = iDebitAcc;
            arrAmount[0] = mDebitAmt;
            objTransBody.Book = iCreditAcc;
            arrAmount[1] = mCreditAmt;
            objTransBody.Amounts = arrAmount;
            objTransBody.FATag = iFATag;
            return objTransBody;
            }
        #endregion

        private void FormFilterGrid()
            {
            try
                {
                // Stays empty unless a FATag master is set up. It becomes the header of the fifth
                // filter field.
                string strCustAccName = string.Empty;
                // A configured FATag master adds a fifth filter field. Without one, the array
                // holds exactly four fields.
                int iFATagId = Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.Accounts, TranSettings.DataStructs.PreferenceHead.FATag);

                // The name is looked up only when both a FATag id and the master list exist.
                if (iFATagId > 0 && GlobalPref.Master != null)
                    {
                    // First throws when no master matches the id. The catch below reports it, and
                    // the filter is then left unset.
                    strCustAccName = GlobalPref.Master.Where(p => p.ID == iFATagId).Select(p => p.Name).First();
                    }

                int iArrLength = 4;
                if (iFATagId > 0)
                    {
                    iArrLength = 5;
                    }
                FilterClass.DynamicFilterFields[] arrDynFilter = new FilterClass.DynamicFilterFields[iArrLength];

                // Field Id 4 is the due-date picker. It is listed first and preset to the as-on
                // date, and the default condition below refers to it.
                FilterClass.DynamicFilterFields objDynFilter = new FilterClass.DynamicFilterFields()
                {
                    FieldHeader = GlobalPref.GetResourceValueResx("StartDate").ToString(),
                    IsDefault = true,
                    Id = 4,
                    FieldName = "iDueDate",
                    Value = Convert.ToString(m_iAsOnDate),
                    ControlType = FilterClass.FilterControlType.DatePicker,
                    DatePickerSettings = new FilterClass.DatePickerDet() { ShowCheckBox = true },

                    MasterDataType = MasterDataType.Int,
                    DefaultValue = Convert.ToString(m_iAsOnDate)
                };
                arrDynFilter[0] = objDynFilter;

                // A free-text field on the cheque number. It is optional in the filter.
                objDynFilter = new FilterClass.DynamicFilterFields()
                {
                    Id = 1,
                    FieldHeader = GlobalPref.GetResourceValueResx("lblChequeNo").ToString(),
                    IsDefault = true,
                    FieldName = "sChequeNo",
                    ControlType = FilterClass.FilterControlType.Textbox,
                    TextboxSettings = new FilterClass.TextBoxDet()
                    {
                        IsFTextBox = false,
                        IsMandatory = false
                    },
                };
                arrDynFilter[1] = objDynFilter;

                // A customer picker that restricts the choice to the account types in its filter
                // string, and shows names while storing master ids.
                objDynFilter = new FilterClass.DynamicFilterFields()
                {
                    Id = 2,
                    FieldHeader = GlobalPref.GetResourceValueResx("lblPBCustomer").ToString(),
                    IsDefault = true,
                    FieldName = "iCode",
                    ControlType = FilterClass.FilterControlType.OptionControl,
                    OptionControlSettings = new FilterClass.OptionControlDet()
                    {
                        MasterTypeId = 1,
                        Filter = "a.iAccountType in (5,6,7)",
                        DisplayColumn = "sName",
                        PrimaryColumn = "iMasterId",

                        OptionType = OptionControlType.Filter
                    },
                };
                arrDynFilter[2] = objDynFilter;

                // The bank picker's account-type filter is the same string used by the grid's
                // applied-bank column and by the disabled picker in CellEnter.
                string strOption1 = "a.iAccountType in (1,2)";
                objDynFilter = new FilterClass.DynamicFilterFields()
                {
                    Id = 3,
                    FieldHeader = GlobalPref.GetResourceValueResx("lblBankName").ToString(),
                    IsDefault = true,
                    FieldName = "iBookNo",
                    ControlType = FilterClass.FilterControlType.OptionControl,
                    OptionControlSettings = new FilterClass.OptionControlDet()
                    {
                        MasterTypeId = 1,
                        Filter = strOption1,
                        DisplayColumn = "sName",
                        PrimaryColumn = "iMasterId",

                        OptionType = OptionControlType.Filter
                    },
                };
                arrDynFilter[3] = objDynFilter;

                // The default condition is bound to the due-date field through FieldId 4, which
                // matches the Id given to that field above.
                AdvanceFilterQuery[] arrAdvFilter = {
                        new AdvanceFilterQuery{CompareValue = Convert.ToString(m_iAsOnDate), CompareWith = 0,
                        Conjunction = 0, FieldId = 4, FieldName = "iDueDate", FilterId = 0, Operator = 4,
                        iValueType = default(MasterDataType), Name = "iDueDate", QueryId = 0, iValue = 0}};

                // The fifth field is added only when a FATag master is set up. Its header is the
                // master's name, and its picker reads that master type.
                if (iFATagId > 0)
                    {
                    objDynFilter = new FilterClass.DynamicFilterFields()
                    {
                        Id = 5,
                        FieldHeader = strCustAccName,
                        IsDefault = true,
                        FieldName = "iFATag",
                        ControlType = FilterClass.FilterControlType.OptionControl,
                        OptionControlSettings = new FilterClass.OptionControlDet()
                        {
                            MasterTypeId = iFATagId,
                            DisplayColumn = "sName",
                            PrimaryColumn = "iMasterId",

                            OptionType = OptionControlType.Filter
                        },
                    };
                    arrDynFilter[4] = objDynFilter;
                    }

                // Assigning both replaces any earlier fields and conditions. LoadDetils later
                // reads AdvanceFilterQuery back to build the filter text.
                strAdvFilter.FilterDataSource = arrDynFilter;
                strAdvFilter.AdvanceFilterQuery = arrAdvFilter;
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                // A filter starts a new result set, so the ticks kept across pages and the Post
                // All exclusions are dropped before the first page is asked for.
                m_lstSelectedPDCDtls.Clear();
                m_lstRemovedFromConvertAll = new List<string>();
                // The rows per page are worked out from the grid's height at about 20 pixels per
                // row, less 3. For example, a height of 500 gives 25 - 3 = 22 rows.
                m_iTotalRowsPerPage = Convert.ToInt32(btdPDCVouchers.ActualHeight / 20) - 3; //To reduce scroll
                // To Remove Page navigation.
                grdMain.Children.Remove(pnPages);

                // To Create Page Navigation System
                pnPages = new FPageNavigation();
                // A new navigator is created so that its page count and current page start over.
                // The replacement must go back in row 4 and needs the handler attached again.
                pnPages.CurrentPage = 0;
                // The page number goes back to 1 along with the navigator, so the first page of
                // the new result is loaded.
                m_iPageNo = 1;
                m_iCurrentPage = m_iPageNo;
                pnPages.TotalPage = 0;
                Grid.SetRow(pnPages, 4);
                grdMain.Children.Add(pnPages);
                pnPages.PageChanged += pnPages_PageChanged;
                // If a load or post is running, this only queues the load, and it runs when that
                // work ends.
                LoadDetils();
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void LoadDetils()
            {
            try
                {
                // A page, sort or filter change during a load or post is run once that work ends.
                if (m_bWorkStarted)
                    {
                    m_bLoadPending = true;
                    return;
                    }
                // The header tick is cleared because the new page starts without it. Ticks kept in
                // m_lstSelectedPDCDtls are applied to the new rows by the worker.
                chkHeader.IsChecked = false;
                bSuccessMessage = false;

                // Each load sends the same voucher-number flag and reverse-posting settings as a
                // post, along with the user and language.
                m_objPDCParameterDetails.bChkVNo = m_bChkVNo;
                m_objPDCParameterDetails.UserId = GlobalPref.UserId;
                m_objPDCParameterDetails.LanguageId = GlobalPref.LanguageId;
                m_objPDCParameterDetails.iBankIdForReversePosting = m_iBankIdForReversePosting;
                m_objPDCParameterDetails.ReversePosting = m_bReversePosting;
                // The sort value is the ID chosen in the combo, where 0 means no sort.
                m_objPDCParameterDetails.SortBy = cmbFieldsSort.SelectedValue == null ? 0 : Convert.ToInt32(cmbFieldsSort.SelectedValue);
                // The layout and filter are rebuilt for each load, because the completion handler
                // clears m_strFilter.
                m_arrobjPdcDet[0].PDCGridCustomization = m_arrAllFields;
                m_strFilter = FConvert.GetFilterString(strAdvFilter.AdvanceFilterQuery);
                // The same bracketing as in btnOk_Click. For example, "WHERE x AND y" becomes
                // "WHERE ( x AND y ) ".
                if (m_strFilter.Contains("WHERE") == true)
                    {
                    m_strFilter = m_strFilter.Replace("WHERE", "WHERE (");
                    m_strFilter += " ) ";
                    }

                m_objPDCParameterDetails.FilterQuery = m_strFilter;
                // The load runs on a worker. If work is already running, the check at the top of
                // this method has queued it instead.
                BackgroundWorkerProcess_LoadDetails();
                }
            catch (Exception ex)
                {
                m_strWorkerErrorMsg = ex.Message;
                SetValidationMessage(true, m_strWorkerErrorMsg);
                }
            }

        private void BackgroundWorkerProcess_LoadDetails()
            {
            if (!m_bWorkStarted)
                {
                // The same locking as the post starter: the flag is set and the buttons are
                // disabled before the worker starts.
                m_bWorkStarted = true;
                btnApply.IsEnabled = false;
                btnFilter.IsEnabled = false;
                btnCustomize.IsEnabled = false;
                btnConvert.IsEnabled = false;
                btnCancel.IsEnabled = false;
                ctrlLoadAnimation.Visibility = Visibility.Visible;
                m_worker = new BackgroundWorker();
                m_worker.DoWork += new DoWorkEventHandler(DoWork_LoadDetails);
                m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted_LoadDetails);
                m_worker.RunWorkerAsync();
                }
            }

        private void DoWork_LoadDetails(object sender, DoWorkEventArgs e)
            {
            try
                {
                m_strWorkerErrorMsg = string.Empty;
                // The request carries the as-on and post-on dates, the conversion details with the
                // layout, the filter, the one-based page, the page size and the load parameters.
                Output op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.LoadPDCPostFields, m_iAsOnDate, m_bIsPostOnDateChecked, m_iPostOnDate, m_arrobjPdcDet, m_strFilter, m_iPageNo, m_iTotalRowsPerPage, m_objPDCParameterDetails, GlobalPref.LogId });
                if (op.ReturnData != null)
                    {
                    // The returned page replaces the list only when data comes back. An empty or
                    // failed response keeps the previous rows.
                    m_lstPDCVoucherDtls = new ObservableCollection<PDCDetails>(((PDCDetails[])op.ReturnData).ToList());
                    }
                if (op.Status != null)
                    {
                    // The Status of this call carries the total page count, not a success code.
                    m_iTotalNoOfPages = Convert.ToInt32(op.Status);
                    }
                if (op.Message != string.Empty)
                    {
                    m_strWorkerErrorMsg = op.Message.ToString();
                    }
                //for Checkbox Persistance
                if (m_lstSelectedPDCDtls.Count() > 0)
                    {
                    // Rows ticked on earlier visits are matched by TransactionId. The tick, the
                    // debit and credit accounts and the applied bank are copied onto the new
                    // page's row objects.
                    for (int j = 0; j < m_lstSelectedPDCDtls.Count(); j++)
                        {
                        for (int i = 0; i < m_lstPDCVoucherDtls.Count(); i++)
                            {
                            if (m_lstPDCVoucherDtls[i].TransactionId == m_lstSelectedPDCDtls[j].TransactionId)
                                {
                                m_lstPDCVoucherDtls[i].Select = m_lstSelectedPDCDtls[j].Select;
                                m_lstPDCVoucherDtls[i].DebitAccount = m_lstSelectedPDCDtls[j].DebitAccount;
                                m_lstPDCVoucherDtls[i].CreditAccount = m_lstSelectedPDCDtls[j].CreditAccount;
                                m_lstPDCVoucherDtls[i].ChangedAccount = m_lstSelectedPDCDtls[j].ChangedAccount;
                                }
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                m_strWorkerErrorMsg = ex.Message;
                SetValidationMessage(true, m_strWorkerErrorMsg);
                }
            finally
                {
                m_worker.Dispose();
                }
            }

        private void WorkerCompleted_LoadDetails(object sender, RunWorkerCompletedEventArgs e)
            {
            try
                {
                btnApply.IsEnabled = true;
                btnFilter.IsEnabled = true;
                btnCustomize.IsEnabled = true;
                btnConvert.IsEnabled = true;
                btnCancel.IsEnabled = true;
                ctrlLoadAnimation.Visibility = Visibility.Collapsed;
                // The grid is rebuilt on the UI thread from the list the worker filled, and the
                // navigator's page count is set at the same time.
                CreateGridColumns();
                // When Post All is on, the new page's rows are ticked too, except those the user
                // unticked.
                if ((bool?)chkPostAll.IsChecked == true)
                    {
                    chkPostAll_Checked(sender, new RoutedEventArgs());
                    }

                if (m_strWorkerErrorMsg.Length > 0)
                    {
                    // The server message here is a resource key, and is translated before it is
                    // shown.
                    m_strWorkerErrorMsg = GlobalPref.GetResourceValueResx(m_strWorkerErrorMsg).ToString();
                    SetValidationMessage(true, m_strWorkerErrorMsg);
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            finally
                {
                // The same reset as after a post, so loads and posts never see each other's
                // leftover parameters, filter or status.
                m_strFilter = string.Empty;
                m_strWorkerErrorMsg = string.Empty;
                m_bWorkStarted = false;
                m_worker = new BackgroundWorker();
                m_objPDCParameterDetails = new PDCParameterDetails();
                m_arrSelectedPDCDetails = new PDCDetails[] { };
                m_objPDCParams = new PDCParameterDetails();
                m_lstSuccessPDCs = new List<PDCDetails>();
                m_arrPDCDetailsMaturity = new PDCDetails[] { };
                bSuccessMessage = false;
                m_iStatus = 0;
                if (m_bLoadPending)
                    {
                    m_bLoadPending = false;
                    // A load queued during this one runs now with the latest page, sort and
                    // filter.
                    LoadDetils();
                    }
                }
            }

        private void btnCustomize_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                // Fields shown in the grid are listed first in the customization dialog.
                m_arrAllFields = m_arrAllFields.OrderByDescending(p => p.Exist).ToArray();
                // The dialog gets the reordered array. Its GridCustomizationProp is read back only
                // when the user saves.
                wndPDCGridCustomization wndFieldOrder = new wndPDCGridCustomization(m_arrAllFields);
                wndFieldOrder.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wndFieldOrder.ShowDialog();
                if (wndFieldOrder.DialogResultSave == true)
                    {
                    // The saved layout changes the columns, so selections are dropped rather than
                    // mapped onto the new shape.
                    m_lstSelectedPDCDtls.Clear();
                    // After a successful save the layout is read back from the server, so
                    // m_arrAllFields holds what was stored, not what the dialog returned. A failed
                    // save has already shown its error and nothing is reloaded.
                    if (SaveGridCustomization(wndFieldOrder.GridCustomizationProp) == true)
                        {
                        GetCustomizationFields();
                        // The columns are built at once from the current rows, then built again
                        // when the reload completes.
                        CreateGridColumns();
                        // The grid reloads the page the user was on, not the first page.
                        m_iPageNo = m_iCurrentPage;
                        LoadDetils();
                        }
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void SetValidationMessage(bool bIsError, string strMsg)
            {
            string strColor = String.Empty;
            // Every message goes to the shared status bar, and the flag only picks the error or
            // normal icon. The same text is passed as both arguments.
            if (bIsError)
                {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
                }
            else
                {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Normal, strMsg, strMsg);
                }
            }

        #region "grid Load"
        private void chkHaeder_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                // sender is the header check box. Its state is copied into column 0 of every row
                // on the page.
                var chkBox = sender as CheckBox;

                // Grid row i is assumed to be m_lstPDCVoucherDtls[i]. Both come from the same list
                // in CreateGridColumns.
                for (int i = 0; i < ((object[][])grdTest.ArrayDataSource).Count(); i++)
                    {
                    grdTest.SetCellText(i, 0, Convert.ToBoolean(chkBox.IsChecked), true);
                    // Ticking through the header adds every row on the page to the selection and
                    // clears its Post All exclusion. List.Remove does nothing when the id is not
                    // present.
                    if (chkBox.IsChecked == true)
                        {
                        if (m_lstSelectedPDCDtls.Count() > 0)
                            {
                            for (int j = 0; j < m_lstSelectedPDCDtls.Count(); j++)
                                {
                                // Any existing entry is removed before adding, so a row is never
                                // listed twice.
                                if (m_lstSelectedPDCDtls[j].TransactionId == m_lstPDCVoucherDtls[i].TransactionId)
                                    {
                                    m_lstSelectedPDCDtls.RemoveAt(j);
                                    break;
                                    }
                                }
                            }

                        m_lstSelectedPDCDtls.Add(m_lstPDCVoucherDtls[i]);
                        m_lstRemovedFromConvertAll.Remove(m_lstPDCVoucherDtls[i].TransactionId);
                        }
                    else
                        {
                        for (int j = 0; j < m_lstSelectedPDCDtls.Count(); j++)
                            {
                            if (m_lstSelectedPDCDtls[j].TransactionId == m_lstPDCVoucherDtls[i].TransactionId)
                                {
                                m_lstSelectedPDCDtls.RemoveAt(j);
                                break;
                                }
                            }
                        // Unticking through the header records every row on the page as excluded
                        // from Post All.
                        m_lstRemovedFromConvertAll.Add(m_lstPDCVoucherDtls[i].TransactionId);
                        }
                    // The row's Select is read back from the grid cell, so the list matches what
                    // the grid shows.
                    m_lstPDCVoucherDtls[i].Select = Convert.ToBoolean(grdTest.GetText(i, 0));
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void theCheckbox_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                // When a row is unticked and at least one row on the page is now unticked, the
                // first CheckBox in grdMain's visual tree is cleared.
                if (Convert.ToBoolean((sender as CheckBox).IsChecked) == false)
                    {
                    if (m_lstPDCVoucherDtls.Where(p => p.Select != true).Count() >= 1)
                        {
                        FindVisualChild<CheckBox>(grdMain).IsChecked = false;
                        }
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        /// <summary>
        /// This searches depth-first and returns the first match of the type, or null when there is
        /// none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
            {
            // Children are visited in index order, and each child's whole subtree is searched
            // before its next sibling.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is childItem)
                    {
                    return (childItem)child;
                    }
                else
                    {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        {
                        return childOfChild;
                        }
                    }
                }
            return null;
            }
        #endregion

        #region "Grid Customization"
        /// <summary>
        /// Method to get the Default Fields based on the Screen Type
        /// </summary>
        private void GetCustomizationFields()
            {
            GetGridCustomizationFields objInput = new GetGridCustomizationFields();
            Output objOutput = new Output();
            // The layout is read for this screen type in the user's language, and m_arrAllFields
            // is replaced. There is no try block, so a failed call reaches the caller.
            objInput.iScreenTypeId = (int)m_objScreenTypeId;
            objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetPDCGridCustomization, objInput, GlobalPref.LanguageId });
            m_arrAllFields = (PDCGridCustomization[])objOutput.ReturnData;
            }

        /// <summary>
        /// Method to Save Field Order Changes
        /// </summary>
        /// <param name="arrGridCustomization">Gets customization Fields</param>
        /// <returns>True-on succes</returns>
        private bool SaveGridCustomization(PDCGridCustomization[] arrGridCustomization)
            {
            try
                {
                SavePDCGridCustomization objInput = new SavePDCGridCustomization();
                objInput.iScreenTypeId = (int)m_objScreenTypeId;
                objInput.GridCustomization = arrGridCustomization;
                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SavePDCGridCustomization, objInput });
                string strError = string.Empty;
                // The server returns an error text in ReturnData. Convert.ToString turns a null
                // into an empty string, so an empty or blank text means the save worked.
                strError = Convert.ToString(objOutput.ReturnData);
                if (strError != null && strError.Trim().Length > 0)
                    {
                    SetValidationMessage(true, strError);
                    return false;
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                return false;
                }
            return true;
            }

        private void SaveDefaultGridCustomization()
            {
            // With no layout from the server there is nothing to seed, and CreateGridColumns will
            // then find no fields.
            if (m_arrAllFields == null)
                {
                return;
                }

            // The default layout is saved only when no field is marked Exist yet. Otherwise the
            // stored layout is kept.
            if (m_arrAllFields.Where(p => p.Exist == true).ToArray().Length > 0)
                {
                return;
                }

            // The dialog is only constructed to get its default layout. It is never shown.
            wndPDCGridCustomization wndFieldOrder = new wndPDCGridCustomization(m_arrAllFields, true);
            // After the default layout is saved it is read back, so m_arrAllFields has fields
            // marked Exist before the first grid is built.
            if (SaveGridCustomization(wndFieldOrder.GridCustomizationProp) == true)
                {
                GetCustomizationFields();
                }
            }

        private void CreateGridColumns()
            {
            string strGridColumn = "";
            // Only fields marked Exist become columns, in the order the layout lists them after
            // the tick-box column.
            var arrGrid = m_arrAllFields.Where(p => p.Exist == true).ToArray();
            // Made ObservableCollection not NULL as it is initialized in latest version itself 
            m_lstPDCVoucherDtls = new ObservableCollection<PDCDetails>(m_lstPDCVoucherDtls == null ? new ObservableCollection<PDCDetails>() : m_lstPDCVoucherDtls);
            GridColumnDetails objGridCol = new GridColumnDetails();
            int iPropsCount = 0;
            if (arrGrid != null)
                {
                // The columns are cleared and rebuilt on every call, so the grid depends only on
                // the current layout and the current rows.
                grdTest.Columns.Clear();
                // The tick-box column is always column 0. The header tick, Post All and CellLeave
                // all rely on that index.
                objGridCol = new GridColumnDetails()
                {
                    ArrayIndex = 0,
                    Name = strGridColumn,
                    DataPropertyname = "Select",
                    HeaderText = "",
                    ColumnType = GridColumnType.CheckBoxColumn,
                    DataType = ColumnDataType.BOOL,
                    Width = 45,
                    Frozen = true
                };
                grdTest.AddColumnToGrid(objGridCol);
                // Each known field name maps to one column, except CrAccount, which adds two: the
                // account name and the editable applied-bank picker named ChangedAccount.
                for (int j = 0; j < arrGrid.Length; j++)
                    {
                    if (arrGrid[j].Exist == true)
                        {
                        strGridColumn = arrGrid[j].sFieldName;
                        // A field name not listed below falls to default and adds no column.
                        switch (strGridColumn)
                            {
                            case "sVoucherNo":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("header_PDCNum_PDC").ToString(),
                                    DataPropertyname = "VoucherNo",
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    ReadOnly = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "iDueDate":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("header_MaturityDate_PDC").ToString(),
                                    DataPropertyname = "MaturityDate",
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    ColumnType = GridColumnType.DateColumn,
                                    ReadOnly = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "CreditAccount":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("header_Name_PDC").ToString(),
                                    DataPropertyname = "CreditAccount",
                                    Hidden = true,
                                    ReadOnly = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "CrAccount":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("header_Name_PDC").ToString(),
                                    DataPropertyname = "CrAccount",
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    ReadOnly = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                // The Name ChangedAccount is what CellEnter, CellLeave and Apply
                                // use to find this column. Its picker uses the same account-type
                                // filter as the bank filter.
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "ChangedAccount",
                                    DataType = ColumnDataType.INTEGER,
                                    ColumnType = GridColumnType.OptionColumn,
                                    OptType = OptionControlType.Filter,
                                    Filter = "a.iAccountType in (1,2)",
                                    MasterTypeId = 1,
                                    DisplayColumn = "sName",
                                    Name = "ChangedAccount",
                                    HeaderText = GlobalPref.GetResourceValueResx("grdAppliedBank").ToString(),
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    Sort = true,
                                    MandatoryFields = "iMasterId,sName,sCode"
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "CustomerAccount":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("PDCGrid_CustAcc").ToString(),
                                    DataPropertyname = "CustAcc",
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    ReadOnly = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            // Amounts are aligned right when LanguageId is 0 and left otherwise.
                            // They show the default currency's number of decimal places.
                            case "CreditAmt":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("header_Amount_PDC").ToString(),
                                    DataPropertyname = "CreditAmt",
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    ReadOnly = true,
                                    ColumnAlignment = (GlobalPref.LanguageId == 0) ? ColumnAlignment.Right : ColumnAlignment.Left,
                                    Precision = GlobalPref.DefCurrency.NoofDecimals
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "ReassignedVNo":
                                objGridCol = new GridColumnDetails()
                                {
                                    HeaderText = GlobalPref.GetResourceValueResx("header_ReassignedVNo_PDC").ToString(),
                                    DataPropertyname = "ReassignedVNo",
                                    Width = (arrGrid[j].iWidth == 0) ? 150 : arrGrid[j].iWidth,
                                    ReadOnly = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            // Hidden columns are added only when their field is marked Exist.
                            // chkPostAll_Checked reads colTransactionId, so the iTransactionId
                            // field has to be in the layout for the exclusions to be kept in the
                            // grid.
                            case "iFaTag":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "FATag",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "iTransactionId":
                                // The column name colTransactionId is how chkPostAll reads each
                                // row's id back from the grid.
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "TransactionId",
                                    Hidden = true,
                                    Name = "colTransactionId"
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "UpdateFA":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "UpdatFA",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "iBodyId":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "BodyId",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "DebitAmt":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "DebitAmt",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "DebitAccount":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "DebitAccount",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "sChequeNo":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "sChequeNo",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            case "iChequeDiscountTransId":
                                objGridCol = new GridColumnDetails()
                                {
                                    DataPropertyname = "iChequeDiscountTransId",
                                    Hidden = true
                                };
                                grdTest.AddColumnToGrid(objGridCol);
                                break;
                            default:
                                break;
                            }
                        }
                    }
                if (m_lstPDCVoucherDtls != null)
                    {
                    if (m_lstPDCVoucherDtls != null && m_lstPDCVoucherDtls.Count > 0 && m_lstPDCVoucherDtls.First().Properties != null)
                        {
                        // The extra property columns take their names and widths from the first
                        // row. The cells are bound to sCustAcc only as a placeholder and are
                        // overwritten with the real values below.
                        foreach (var item in m_lstPDCVoucherDtls.First().Properties.Select((x, i) => new { Name = x.Name, Index = i, Width = x.Width }).ToArray())
                            {
                            string VariableName = string.Format("Properties[{0}].Value", item.Index);
                            objGridCol = new GridColumnDetails()
                            {
                                HeaderText = item.Name,
                                DataPropertyname = "sCustAcc",
                                Width = (item.Width == 0) ? 150 : item.Width,
                                ReadOnly = true,
                                DataType = ColumnDataType.STRING,
                                ColumnType = GridColumnType.TextBox
                            };
                            grdTest.AddColumnToGrid(objGridCol);
                            }
                        }
                    grdTest.RowHeaderVisible = true;
                    // Rows are bound in list order, which keeps grid row i and list element i
                    // aligned for every handler.
                    grdTest.DataSource = (object[])m_lstPDCVoucherDtls.ToArray();
                    grdTest.DataBind();
                    }

                if (m_lstPDCVoucherDtls.Count() > 0)
                    {
                    var properties = m_lstPDCVoucherDtls.First().Properties.Select((x, i) => new { Name = x.Name, Index = i, Width = x.Width }).ToArray();
                    // The property columns are the last ones in the grid. For example, with 8
                    // columns and 3 properties, columns 5 to 7 are filled. Every row must have at
                    // least as many properties as the first.
                    iPropsCount = grdTest.Columns.Count() - properties.Count();
                    for (int i = 0; i < m_lstPDCVoucherDtls.Count(); i++)
                        {
                        int propIndex = 0;
                        for (int k = iPropsCount; k < grdTest.Columns.Count(); k++)
                            {
                            // propIndex walks the row's properties from 0 while k walks the
                            // trailing columns, so property n fills column iPropsCount + n.
                            grdTest.SetCellText(i, k, (m_lstPDCVoucherDtls[i].Properties[propIndex].Value).ToString(), true);
                            propIndex++;
                            }
                        }
                    }

                // The page count comes from the last load's status.
                pnPages.TotalPage = Convert.ToUInt32(m_iTotalNoOfPages);
                }
            }
        #endregion

        private async void grdTest_MouseDoubleClick(object sender, FGrid.DoubleClickEventArgs e)
            {
            try
                {
                // A negative row index is not a data row, so nothing opens.
                if (e.RowIndex < 0)
                    {
                    return;
                    }

                // TransactionId may hold several ids separated by commas; the first one is the
                // header id.
                long iHeaderId = Convert.ToInt64(m_lstPDCVoucherDtls[e.RowIndex].TransactionId.ToString().Split(',')[0]);
                int iOpeningBalYearId = Convert.ToInt32(m_lstPDCVoucherDtls[e.RowIndex].YearId.ToString());
                // Only rows whose YearId equals the current year id open. Any other year shows the
                // backtrack message and nothing is loaded.
                int iCurrentYearId = FConvert.GetYearId(Convert.ToInt32(GlobalPref.CompId));

                // For Avoiding backtrack N/W calls
                if (iOpeningBalYearId != iCurrentYearId)
                    {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBackTrackError").ToString());
                    return;
                    }

                // A header id of 0 or less opens nothing and does not reload.
                if (iHeaderId > 0)
                    {
                    var iVoucherTypeTemp = Convert.ToInt32(m_lstPDCVoucherDtls[e.RowIndex].VoucherType);
                    // Permissions come from the menu list stored in the application properties
                    // under "Menu", matched on the row's voucher type. A missing entry or missing
                    // action ids gives the no-permission message.
                    DetailedMenuPermission m_objPer = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.TypeId == Convert.ToInt32((iVoucherTypeTemp))).FirstOrDefault();

                    if (m_objPer != null && m_objPer.ActionId != null)
                        {
                        wndVoucherPopup objGetVoucher = new wndVoucherPopup();
                        // The popup is awaited, so the reload below runs only after LoadDocAsync
                        // completes.
                        await objGetVoucher.LoadDocAsync(0, iHeaderId, LoadTransactionBy.ById, m_objPer.ActionId);
                        }
                    else
                        {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString());
                        }
                    // The list is reloaded after the popup, because the voucher may have been
                    // changed. This also resets paging and selections.
                    btnFilter_Click(null, null);
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void btnApply_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                int iTotal = 0;
                List<PDCDetails> lstTempdtls = new List<PDCDetails>();
                List<PDCDetails> lstTempdtls2 = new List<PDCDetails>();
                // A bank must be chosen in opcBankChange. An id of 0 or less shows the select-bank
                // message and changes nothing.
                if (opcBankChange.SelectedID > 0)
                    {
                    // The tick test reads column 0 of the grid's own data, not the row objects.
                    if (((object[][])grdTest.ArrayDataSource).Where(p => Convert.ToBoolean(p[0]) == true).Count() <= 0)
                        {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_SelRecChangeBank").ToString());
                        return;
                        }
                    else if (m_lstPDCVoucherDtls.Where(p => p.Select == true && p.PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == true).Count() > 0 && m_bReversePosting == false)
                        {
                        // This only warns. Discounted cheques are skipped by the loops below, so
                        // the other ticked rows still change.
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_VouchersChqDiscCannotChanged").ToString());
                        }
                    // In reverse posting, both the page rows and the cross-page selection are
                    // updated. Each row is handled as a journal voucher or as another voucher
                    // type.
                    if (m_bReversePosting == true)
                        {
                        for (int i = 0; i < m_lstPDCVoucherDtls.Count(); i++)
                            {
                            if (Convert.ToBoolean(((object[][])grdTest.ArrayDataSource)[i][0]))
                                {
                                // PDCDisc is a comma-separated list of booleans. A cheque counts
                                // as discounted when any entry is true, for example "False,True".
                                if (m_lstPDCVoucherDtls[i].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == false)
                                    {
                                    // For a journal voucher, the applied bank replaces the debit
                                    // side. For other types it replaces the credit side, and is
                                    // also swapped into the comma-separated customer account list.
                                    if ((m_lstPDCVoucherDtls[i].ConvertedVoucherType & (int)VoucherFields.VoucherType) == Convert.ToInt32(VoucherType.JournalVoucher))
                                        {
                                        if (m_lstPDCVoucherDtls[i].CreditAccount == opcBankChange.SelectedID)
                                            {
                                            iTotal += 1;
                                            }
                                        else
                                            {
                                            m_lstPDCVoucherDtls[i].DebitAccount = Convert.ToInt32(opcBankChange.SelectedID);
                                            grdTest.SetCellText(i, "ChangedAccount", opcBankChange.SelectedID);
                                            m_lstPDCVoucherDtls[i].ChangedAccount = Convert.ToInt32(grdTest.GetValue(i, "ChangedAccount"));
                                            }
                                        }
                                    else
                                        {
                                        // sCustAcc is a comma-separated list of account ids, and
                                        // each entry equal to the current credit account becomes
                                        // the new bank. For example, "12,40" with credit 40 and
                                        // bank 7 becomes "12,7".
                                        string[] arrCustAcc = m_lstPDCVoucherDtls[i].sCustAcc.Split(',').ToArray<string>();
                                        for (int iTotalCust = 0; iTotalCust < arrCustAcc.Count(); iTotalCust++)
                                            {
                                            if (m_lstPDCVoucherDtls[i].CreditAccount == Convert.ToInt32(arrCustAcc[iTotalCust]))
                                                {
                                                arrCustAcc[iTotalCust] = Convert.ToString(opcBankChange.SelectedID);
                                                }
                                            }
                                        m_lstPDCVoucherDtls[i].sCustAcc = string.Join(",", arrCustAcc.ToArray<string>());
                                        if (m_lstPDCVoucherDtls[i].DebitAccount == opcBankChange.SelectedID)
                                            {
                                            iTotal += 1;
                                            }
                                        else
                                            {
                                            m_lstPDCVoucherDtls[i].CreditAccount = Convert.ToInt32(opcBankChange.SelectedID);
                                            grdTest.SetCellText(i, "ChangedAccount", opcBankChange.SelectedID);
                                            m_lstPDCVoucherDtls[i].ChangedAccount = Convert.ToInt32(grdTest.GetValue(i, "ChangedAccount"));
                                            }
                                        }
                                    }
                                }
                            }
                        // Rows ticked on other pages are not in the grid, so they are updated only
                        // here, through the selection list. No grid cell is set for them.
                        for (int i = 0; i < m_lstSelectedPDCDtls.Count(); i++)
                            {
                            if (m_lstSelectedPDCDtls[i].Select == true)
                                {
                                if (m_lstSelectedPDCDtls[i].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == false)
                                    {
                                    if ((m_lstSelectedPDCDtls[i].ConvertedVoucherType & (int)VoucherFields.VoucherType) == Convert.ToInt32(VoucherType.JournalVoucher))
                                        {
                                        if (m_lstSelectedPDCDtls[i].CreditAccount == opcBankChange.SelectedID)
                                            {
                                            iTotal += 1;
                                            }
                                        else
                                            {
                                            m_lstSelectedPDCDtls[i].DebitAccount = Convert.ToInt32(opcBankChange.SelectedID);
                                            m_lstSelectedPDCDtls[i].ChangedAccount = Convert.ToInt32(opcBankChange.SelectedID);
                                            }
                                        }
                                    else
                                        {
                                        string[] arrCustAcc = m_lstSelectedPDCDtls[i].sCustAcc.Split(',').ToArray<string>();
                                        for (int iTotalCust = 0; iTotalCust < arrCustAcc.Count(); iTotalCust++)
                                            {
                                            if (m_lstSelectedPDCDtls[i].CreditAccount == Convert.ToInt32(arrCustAcc[iTotalCust]))
                                                {
                                                arrCustAcc[iTotalCust] = Convert.ToString(opcBankChange.SelectedID);
                                                }
                                            }
                                        m_lstSelectedPDCDtls[i].sCustAcc = string.Join(",", arrCustAcc.ToArray<string>());
                                        if (m_lstSelectedPDCDtls[i].DebitAccount == opcBankChange.SelectedID)
                                            {
                                            iTotal += 1;
                                            }
                                        else
                                            {
                                            m_lstSelectedPDCDtls[i].CreditAccount = Convert.ToInt32(opcBankChange.SelectedID);
                                            m_lstSelectedPDCDtls[i].ChangedAccount = Convert.ToInt32(opcBankChange.SelectedID);
                                            }
                                        }
                                    }
                                }
                            }
                        // iTotal counts rows where the chosen bank equals the opposite side of the
                        // entry. Any such row gives an error, although the other rows have already
                        // been changed.
                        if (iTotal > 0)
                            {
                            SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_DebitCrditCannotSame").ToString());
                            return;
                            }
                        }
                    else
                        {
                        // In normal posting, the chosen bank becomes the debit account of every
                        // ticked cheque that is not discounted.
                        for (int i = 0; i < m_lstPDCVoucherDtls.Count(); i++)
                            {
                            if (Convert.ToBoolean(m_lstPDCVoucherDtls[i].Select))
                                {
                                if (m_lstPDCVoucherDtls[i].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == false)
                                    {
                                    // The bank is written to the grid cell and read back, so the
                                    // row's ChangedAccount and DebitAccount take the value as the
                                    // grid stores it.
                                    grdTest.SetCellText(i, "ChangedAccount", opcBankChange.SelectedID);
                                    m_lstPDCVoucherDtls[i].ChangedAccount = Convert.ToInt32(grdTest.GetValue(i, "ChangedAccount"));
                                    m_lstPDCVoucherDtls[i].DebitAccount = Convert.ToInt32(grdTest.GetValue(i, "ChangedAccount"));
                                    }
                                }
                            }
                        // Rows ticked on other pages get the same debit and applied bank through
                        // the selection list, unless they are discounted.
                        for (int i = 0; i < m_lstSelectedPDCDtls.Count(); i++)
                            {
                            if (m_lstSelectedPDCDtls[i].Select == true)
                                {
                                if (m_lstSelectedPDCDtls[i].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == false)
                                    {
                                    m_lstSelectedPDCDtls[i].ChangedAccount = opcBankChange.SelectedID;
                                    m_lstSelectedPDCDtls[i].DebitAccount = opcBankChange.SelectedID;
                                    }
                                }
                            }
                        }
                    }
                else
                    {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_PlzSelBank").ToString());
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void grdTest_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
            {
            try
                {
                if (e.RowIndex < 0)
                    {
                    return;
                    }
                if (e.RowIndex >= m_lstPDCVoucherDtls.Count)
                    {
                    return;
                    }
                // Column 0 is the tick box. The row's Select follows the value stored in that
                // cell.
                if (e.ColumnIndex == 0)
                    {
                    m_lstPDCVoucherDtls[e.RowIndex].Select = Convert.ToBoolean(((object[][])grdTest.ArrayDataSource)[e.RowIndex][e.ColumnIndex]);
                    }
                else if (e.ColumnName == "ChangedAccount")
                    {
                    // In normal posting, a discounted cheque cannot take an applied bank. Any
                    // choice is reset to 0 in both the row and the cell, with a message.
                    if (m_lstPDCVoucherDtls[e.RowIndex].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == true && m_bReversePosting == false)
                        {
                        if ((((FOptionControl)e.Control).SelectedID) > 0)
                            {
                            m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount = 0;
                            grdTest.SetCellText(e.RowIndex, e.ColumnIndex, 0, true);
                            SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_VouchersChqDiscCannotChanged").ToString());
                            }
                        }
                    else if (e.ColumnName == "ChangedAccount")
                        {
                        // The new bank id comes from the OptionData stored in the edited cell. The
                        // id used for the comparison below is read with GetValue.
                        int iPrimMemId = Convert.ToInt32(((FGrid.OptionData)((object[][])((FGrid)sender).ArrayDataSource)[e.RowIndex][e.ColumnIndex]).objPrimaryMember);
                        int iPrimMemIdOldValue = Convert.ToInt32(grdTest.GetValue(e.RowIndex, "ChangedAccount"));
                        // Clearing a cell that already has a bank is ignored, and the previous
                        // value stays.
                        if (iPrimMemId <= 0 && iPrimMemIdOldValue > 0)
                            {
                            return;
                            }
                        if (m_bReversePosting == true)
                            {
                            // Reverse posting needs a bank on every edited row. An empty choice
                            // puts back the row's previous ChangedAccount.
                            if (iPrimMemId <= 0)
                                {
                                grdTest.SetCellText(e.RowIndex, e.ColumnIndex, m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount, true);
                                SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_AppBankCannotEmpty").ToString());
                                return;
                                }
                            else
                                {
                                // The same journal and non-journal split as in Apply, but checked
                                // for one row as it is edited. The same bank on both sides is
                                // reverted.
                                if ((m_lstPDCVoucherDtls[e.RowIndex].ConvertedVoucherType & (int)VoucherFields.VoucherType) == Convert.ToInt32(VoucherType.JournalVoucher))
                                    {
                                    if (iPrimMemId == m_lstPDCVoucherDtls[e.RowIndex].CreditAccount)
                                        {
                                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_DebitCrditCannotSame").ToString());
                                        grdTest.SetCellText(e.RowIndex, e.ColumnIndex, m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount, true);
                                        return;
                                        }
                                    else
                                        {
                                        m_lstPDCVoucherDtls[e.RowIndex].DebitAccount = iPrimMemId;
                                        }
                                    }
                                else
                                    {
                                    string[] arrCustAcc = m_lstPDCVoucherDtls[e.RowIndex].sCustAcc.Split(',').ToArray<string>();
                                    for (int iTotalCust = 0; iTotalCust < arrCustAcc.Count(); iTotalCust++)
                                        {
                                        if (m_lstPDCVoucherDtls[e.RowIndex].CreditAccount == Convert.ToInt32(arrCustAcc[iTotalCust]))
                                            {
                                            arrCustAcc[iTotalCust] = Convert.ToString(iPrimMemId);
                                            }
                                        }
                                    m_lstPDCVoucherDtls[e.RowIndex].sCustAcc = string.Join(",", arrCustAcc.ToArray<string>());
                                    if (iPrimMemId == m_lstPDCVoucherDtls[e.RowIndex].DebitAccount)
                                        {
                                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("PDC_DebitCrditCannotSame").ToString());
                                        grdTest.SetCellText(e.RowIndex, e.ColumnIndex, m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount, true);
                                        return;
                                        }
                                    else
                                        {
                                        m_lstPDCVoucherDtls[e.RowIndex].CreditAccount = iPrimMemId;
                                        }
                                    }
                                // ChangedAccount is updated only after the side check passes, so a
                                // rejected choice is reverted to the last accepted bank.
                                m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount = iPrimMemId;
                                }
                            }
                        else
                            {
                            // In normal posting, the new bank becomes the debit account unless the
                            // cheque is discounted. A choice of 0 or less leaves the row as it
                            // was.
                            if (m_lstPDCVoucherDtls[e.RowIndex].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == false)
                                {
                                if (iPrimMemId > 0)
                                    {
                                    m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount = iPrimMemId;
                                    m_lstPDCVoucherDtls[e.RowIndex].DebitAccount = iPrimMemId;
                                    }
                                }
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void grdTest_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
            {
            try
                {
                // Events for rows beyond the bound list are ignored.
                if (e.RowIndex >= m_lstPDCVoucherDtls.Count)
                    {
                    return;
                    }
                // The row object follows the new cell state before the selection lists are
                // updated.
                m_lstPDCVoucherDtls[e.RowIndex].Select = Convert.ToBoolean(e.Checked);
                if (e.Checked == true)
                    {
                    // A tick adds the row to the selection and removes its id from the Post All
                    // exclusions. List.Remove does nothing when the id is not present.
                    m_lstSelectedPDCDtls.Add(m_lstPDCVoucherDtls[e.RowIndex]);
                    m_lstRemovedFromConvertAll.Remove(m_lstPDCVoucherDtls[e.RowIndex].TransactionId);
                    }
                else
                    {
                    // An untick removes the row from the selection by TransactionId and adds its
                    // id to the exclusions.
                    for (int i = 0; i < m_lstSelectedPDCDtls.Count(); i++)
                        {
                        if (m_lstSelectedPDCDtls[i].TransactionId == m_lstPDCVoucherDtls[e.RowIndex].TransactionId)
                            {
                            m_lstSelectedPDCDtls.RemoveAt(i);
                            m_lstRemovedFromConvertAll.Add(m_lstPDCVoucherDtls[e.RowIndex].TransactionId);
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void grdTest_CellEnter(object sender, FGrid.CellEnterEventArgs e)
            {
            try
                {
                if (e.ColumnName == "ChangedAccount")
                    {
                    // Discounted cheques get a disabled bank picker. It shows the current bank in
                    // reverse posting and is blank otherwise.
                    if (m_lstPDCVoucherDtls[e.RowIndex].PDCDisc.Split(',').ToArray().Any(z => Convert.ToBoolean(z)) == true)
                        {
                        // A new disabled picker replaces the cell's control each time the cell is
                        // entered.
                        FOptionControl objFilterCntrl = new FOptionControl();
                        if (m_bReversePosting)
                            {
                            objFilterCntrl.IsEnabled = false;
                            objFilterCntrl.OptionType = OptionControlType.Filter;
                            // The settings match the applied-bank column, so the disabled picker
                            // can still show the bank's name.
                            objFilterCntrl.Filter = "a.iAccountType in (1,2)";
                            objFilterCntrl.MasterTypeId = 1;
                            objFilterCntrl.DisplayColumn = "sName";
                            objFilterCntrl.MandatoryFields = "iMasterId,sName,sCode";
                            objFilterCntrl.SelectedID = m_lstPDCVoucherDtls[e.RowIndex].ChangedAccount;
                            grdTest.SetControl(e.RowIndex, e.ColumnIndex, objFilterCntrl);
                            }
                        else
                            {
                            grdTest.SetCellText(e.RowIndex, e.ColumnIndex, "",true);
                            objFilterCntrl.IsEnabled = false;
                            grdTest.SetControl(e.RowIndex, e.ColumnIndex, objFilterCntrl);
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private async void grdTest_Click(object sender, FGrid.ClickEventArgs e)
            {
            try
                {
                if (e.RowIndex < 0)
                    {
                    return;
                    }

                // Like the double-click handler, this opens the row's voucher in a popup and then
                // reloads the list. The year test differs: only a YearId of -1 passes.
                long iHeaderId = Convert.ToInt64(m_lstPDCVoucherDtls[e.RowIndex].TransactionId.ToString().Split(',')[0]);
                int iOpeningBalYearId = Convert.ToInt32(m_lstPDCVoucherDtls[e.RowIndex].YearId.ToString());

                // For Avoiding backtrack N/W calls
                if (iOpeningBalYearId != -1)
                    {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBackTrackError").ToString());
                    return;
                    }

                if (iHeaderId > 0)
                    {
                    var iVoucherTypeTemp = Convert.ToInt32(m_lstPDCVoucherDtls[e.RowIndex].VoucherType);
                    DetailedMenuPermission m_objPer = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.TypeId == Convert.ToInt32((iVoucherTypeTemp))).FirstOrDefault();

                    if (m_objPer != null && m_objPer.ActionId != null)
                        {
                        wndVoucherPopup objGetVoucher = new wndVoucherPopup();
                        await objGetVoucher.LoadDocAsync(0, iHeaderId, LoadTransactionBy.ById, m_objPer.ActionId);
                        }
                    else
                        {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString());
                        }
                    btnFilter_Click(null, null);
                    }
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void grdTest_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
            int count = e.ClickCount;
            }
        private void chkPostAll_Checked(object sender, RoutedEventArgs e)
            {
            // Called both by the check box and after every page load, so it acts on whichever page
            // is shown and uses the box's current state.
            bool isChecked = Convert.ToBoolean(chkPostAll.IsChecked);
            for (int i = 0; i < m_lstPDCVoucherDtls.Count(); i++)
                {
                if (isChecked)
                    {
                    // When ticking, any entry already held for the row is removed first, so adding
                    // it again leaves one entry per row.
                    if (m_lstSelectedPDCDtls.Count() > 0)
                        {
                        for (int j = 0; j < m_lstSelectedPDCDtls.Count(); j++)
                            {
                            if (m_lstSelectedPDCDtls[j].TransactionId == m_lstPDCVoucherDtls[i].TransactionId)
                                {
                                m_lstSelectedPDCDtls.RemoveAt(j);
                                break;
                                }
                            }
                        }
                    // This is true only when the row's id is not in the removed list. An empty
                    // removed list also counts as not removed.
                    if (m_lstRemovedFromConvertAll.Where(p => m_lstRemovedFromConvertAll.Contains(m_lstPDCVoucherDtls[i].TransactionId) == true).Count() <= 0)
                        {
                        m_lstSelectedPDCDtls.Add(m_lstPDCVoucherDtls[i]);
                        }
                    }
                else
                    {
                    // When unticking, each page row found in the selection is removed from it and
                    // its id is recorded as excluded.
                    for (int j = 0; j < m_lstSelectedPDCDtls.Count(); j++)
                        {
                        if (m_lstSelectedPDCDtls[j].TransactionId == m_lstPDCVoucherDtls[i].TransactionId)
                            {
                            m_lstSelectedPDCDtls.RemoveAt(j);
                            m_lstRemovedFromConvertAll.Add(m_lstPDCVoucherDtls[i].TransactionId);
                            break;
                            }
                        }
                    }

                // A row's Select follows the Post All state only when its id is not in the
                // exclusions.
                if (m_lstRemovedFromConvertAll.Where(p => m_lstRemovedFromConvertAll.Contains(m_lstPDCVoucherDtls[i].TransactionId) == true).Count() <= 0)
                    {
                    m_lstPDCVoucherDtls[i].Select = isChecked;
                    }
                }
            // setting check box after checking unchecking.
            for (int i = 0; i < ((object[][])grdTest.ArrayDataSource).Count(); i++)
                {
                // The grid's id column is checked so that rows the user unticked stay unticked.
                if (m_lstRemovedFromConvertAll.Where(p => m_lstRemovedFromConvertAll.Contains(grdTest.GetText(i, "colTransactionId"))).Count() <= 0)
                    {
                    // Column 0 is written only for rows whose hidden id is not excluded, so the
                    // grid matches the row objects.
                    grdTest.SetCellText(i, 0, Convert.ToBoolean(isChecked), true);
                    }
                }
            }

        private void UpdateSelectedPDCsList()
            {
            try
                {
                }
            catch (Exception)
                {
                throw;
                }
            }

        private void cmbFieldsSort_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
            try
                {
                m_lstSelectedPDCDtls.Clear();
                m_lstRemovedFromConvertAll = new List<string>();
                // Changing the sort resets paging, selections and exclusions in the same way as
                // Filter.
                m_iTotalRowsPerPage = Convert.ToInt32(btdPDCVouchers.ActualHeight / 20) - 3; //To reduce scroll
                // To Remove Page navigation.
                grdMain.Children.Remove(pnPages);

                // To Create Page Navigation System
                pnPages = new FPageNavigation();
                pnPages.CurrentPage = 0;
                m_iPageNo = 1;
                m_iCurrentPage = m_iPageNo;
                pnPages.TotalPage = 0;
                Grid.SetRow(pnPages, 4);
                grdMain.Children.Add(pnPages);
                pnPages.PageChanged += pnPages_PageChanged;
                // LoadDetils reads the new sort id from the combo's SelectedValue.
                LoadDetils();
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }

        private void BindGridFieldstoComboForSorting()
            {
            try
                {
                List<IdNamePair> lstGridFields = new List<IdNamePair>();
                // These IDs are sent to the server as SortBy, so their order and values must match
                // what the server expects.
                lstGridFields.Add(new IdNamePair { ID = 0, Name = "None" });
                lstGridFields.Add(new IdNamePair { ID = 1, Name = "Cheque No" });
                lstGridFields.Add(new IdNamePair { ID = 2, Name = "Voucher No" });
                lstGridFields.Add(new IdNamePair { ID = 3, Name = "Maturity Date" });
                lstGridFields.Add(new IdNamePair { ID = 4, Name = "Customer Account" });
                lstGridFields.Add(new IdNamePair { ID = 5, Name = "Account" });
                // SelectedValue returns the ID once SelectedValuePath is set. LoadDetils turns no
                // selection into 0.
                cmbFieldsSort.ItemsSource = lstGridFields;
                cmbFieldsSort.DisplayMemberPath = "Name";
                cmbFieldsSort.SelectedValuePath = "ID";
                }
            catch (Exception ex)
                {
                SetValidationMessage(true, ex.Message);
                }
            }
        }
}
