/*
 * Shows a popup list of pending documents that can be linked to a transaction line, lets the user
 * search and select rows, and returns the chosen rows' ids, voucher numbers, pending values and
 * tolerances through public array properties. The constructor stores the link context, builds the
 * positional request parameters and loads any saved column layout. On load, the window builds the
 * grid columns and a request record, then starts the progress control. Its work handler pages
 * through the report service, wraps each row's key values in a LinkLineData held in cell 0, and
 * adjusts pending values against earlier links; its completion handler fills the grid from
 * m_objReportMatrix. Search, select-all, refine and OK all read the grid's DataSource, whose cell
 * 0 is the LinkLineData that OK turns into the results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common.UI;
using Focus.TranSettings.UI;

using FControls;
using Focus.Conn;
using System.Windows.Media;

namespace Focus.Transactions.UI
{
    public partial class wndLinks : FPopupWindow
    {
        /// <summary>
        /// Matching mode used by SearchOnContent; the search combo sets Content, Begin and End by
        /// index 0 to 2, and Exact is used only while btnSelDoc_Click runs.
        /// </summary>
        private enum SearchType
        {
            Content,
            Begin,
            End,
            Exact
        }

        /// <summary>
        /// Sub-report id for the link list; it is used to find the saved layout, to build the
        /// request record and to set up the customize dialog.
        /// </summary>
        private const int TransactionReferenceSubReportId = 3;
        /// <summary>
        /// SetCellText treats a customized column with this field id and SubParentId 0 as the
        /// amount column whose text is replaced by the pending value.
        /// </summary>
        private const int TotalFieldId = 26;
        /// <summary>
        /// Amount field id; it is matched with SubParentId -1 on customized columns, or on its own
        /// on default columns.
        /// </summary>
        private const int AmountFieldId = 4;
        /// <summary>
        /// Transaction preference read as a byte for RDPreferenceData; preference ids are keys
        /// within their category, so sharing the number 26 with TotalFieldId has no link to it.
        /// </summary>
        private const int ExchangeRatePreferenceId = 26;
        /// <summary>
        /// Transaction preference converted to bool and passed as the second RDPreferenceData
        /// argument.
        /// </summary>
        private const int RoundPreferenceId = 8;
        /// <summary>
        /// Printing preference converted to bool and passed as the third RDPreferenceData argument.
        /// </summary>
        private const int CompactPreferenceId = 12;

        private string strCol = string.Empty;

        #region Class Variables

        /// <summary>
        /// Makes CustomWindow_Loaded run its setup only once, even if the Loaded event fires again.
        /// </summary>
        private bool m_bLoaded;
        private bool m_bSuspended;
        /// <summary>
        /// Set by PreviewKeyDown only when Shift is the sole modifier, cleared on any key release,
        /// and read by fgPendingList_RowClick to select a range.
        /// </summary>
        private bool m_bShiftKeyDown;
        /// <summary>
        /// Result array filled by btnOk_Click; it stays null until OK is pressed.
        /// </summary>
        private long[] arrTransId;
        private string[] arrVoucherNos;
        private decimal[] arrPendingValues;
        private decimal[] arrExtra;
        private long[] arrRefId;
        /// <summary>
        /// Link field id that picks the default link columns used for the grid, the request columns
        /// and the customize dialog.
        /// </summary>
        private int m_iLinkField;
        /// <summary>
        /// Field id of the column last chosen in the grid; GridMenu_Click uses it as the sort order
        /// id.
        /// </summary>
        private int m_iCurrentColumn;
        /// <summary>
        /// When false, the select-all button is disabled on load; row clicks can still build a
        /// multi-row selection.
        /// </summary>
        private bool m_bMultipleSelect;
        /// <summary>
        /// Id of the line being edited; AssignPendingValue compares it with each previous link's ID
        /// to tell this line's own links from other lines' links.
        /// </summary>
        private int m_iCurrentRow;
        private bool bCopyDocAsCreated = false;
        private bool bLoadFooter = true;

        // Extra Attributes.
        private int m_iBaseVoucher;
        /// <summary>
        /// Link id passed as the first positional request input.
        /// </summary>
        private int m_iLinkId;
        private bool m_bCustomizeCol = false;
        /// <summary>
        /// Filled by SetHiddenDataToGrid with (column index, text) pairs taken from the last two
        /// cells of each row.
        /// </summary>
        private List<FControls.IDName> m_lstHiddenData = new List<IDName>();
        /// <summary>
        /// Links already made by lines of the document; each Tag holds a DataLink array whose RefId
        /// and UsedValue drive AssignPendingValue.
        /// </summary>
        private List<IdNamePair> m_lstPrevLinks;
        /// <summary>
        /// Runs OnProgressWork to fetch the data and then OnProgressComplated to show it; it is
        /// started on load, after a sort and after customizing.
        /// </summary>
        private ucProgressControl m_objucProgressControl;
        /// <summary>
        /// Set from the last fetched page's EndOfFile and reset by ClearData; the completion
        /// handler ends the server report session only when it is true.
        /// </summary>
        private bool m_bEndOfData = false;
        /// <summary>
        /// Direction of the next select-all click: true after selecting all rows, false after
        /// clearing them.
        /// </summary>
        private bool m_bToggle = false;
        /// <summary>
        /// Saved column layout; null means the grid and request use the default link columns.
        /// </summary>
        private _Reports m_objColumnCustomize;
        /// <summary>
        /// Saved layout id; only a positive id causes a layout to be loaded.
        /// </summary>
        private int m_iLayoutId;
        /// <summary>
        /// Request record reused across fetches; it carries the sort, the paging state and the
        /// server's UniqueId between calls.
        /// </summary>
        private RepRecord m_objRec;
        /// <summary>
        /// Positional inputs built once in the constructor and attached to each new request record.
        /// </summary>
        private IdValuePair[] m_arrInput;
        private SearchType m_SearchTye;
        /// <summary>
        /// Grid column index to search; 0 searches every column from index 1 on.
        /// </summary>
        private int m_iSearchOn;
        /// <summary>
        /// Row made current after loading; AssignPendingValue sets it to a row that the edited line
        /// already links to.
        /// </summary>
        private int m_iSelectedRowIndex;

        /// <summary>
        /// Zero-based page shown by the pager; the page label adds one.
        /// </summary>
        private int m_iCurrentHeaderPage;
        /// <summary>
        /// Number of rows in the grid, used for paging and to close the window when nothing is
        /// pending.
        /// </summary>
        private int m_HeaderDataLength;
        private int m_iTotalPage;
        /// <summary>
        /// Fallback rows-per-page used when the grid reports 0.
        /// </summary>
        private int m_RowsPerPage;

        /// <summary>
        /// Row indexes kept by RetainSearch_Click and added to later search results;
        /// btnRefresh_Click clears them.
        /// </summary>
        private List<int> m_arrRetainSearch;
        /// <summary>
        /// Matrix produced by the work handler; the completion handler and btnRefresh_Click rebuild
        /// the grid from it without fetching again.
        /// </summary>
        private ReportMatrix m_objReportMatrix;
        /// <summary>
        /// Snapshot of rows that SetSearchData filters; btnRefine_Click takes it from the current
        /// grid data.
        /// </summary>
        private object[] m_arrMainData;
        private Operator m_objOperator;
        /// <summary>
        /// When true, quantities used by other lines are added back to a row's pending value
        /// instead of being subtracted.
        /// </summary>
        private bool m_bAddToBase;
        #endregion

        #region Properties
        /// <summary>
        /// Transaction ids of the rows chosen on OK, one per row and in selection order.
        /// </summary>
        public long[] TransactionIds
        {
            get { return arrTransId; }
            set { arrTransId = value; }
        }

        /// <summary>
        /// Voucher numbers parallel to TransactionIds.
        /// </summary>
        public string[] VoucherNos
        {
            get { return arrVoucherNos; }
            set { arrVoucherNos = value; }
        }

        /// <summary>
        /// Pending values parallel to TransactionIds, already adjusted by AssignPendingValue.
        /// </summary>
        public decimal[] PendingValue
        {
            get { return arrPendingValues; }
            set { arrPendingValues = value; }
        }

        /// <summary>
        /// btnOk_Click fills this from the same transaction id list, so after OK it holds the same
        /// values as TransactionIds.
        /// </summary>
        public long[] RefIds
        {
            get { return arrRefId; }
            set { arrRefId = value; }
        }

        /// <summary>
        /// Tolerance of each chosen row, taken from cell 8 of the raw report row.
        /// </summary>
        public decimal[] Tolerance
        {
            get { return arrExtra; }
            set { arrExtra = value; }
        }

        /// <summary>
        /// Read once in CustomWindow_Loaded to enable the customize button, so it must be set
        /// before the window loads.
        /// </summary>
        public bool CanCustomize { get; set; }
        #endregion

        /// <summary>
        /// Builds only the XAML content; the link context, layout and request inputs keep their
        /// default values.
        /// </summary>
        public wndLinks()
        {
            m_bSuspended = false;
            m_bLoaded = false;
            InitializeComponent();
        }
        #region Constructor
        /// <summary>
        /// Constructor that keeps the link details and prepares the request for the pending list.
        /// </summary>
        public wndLinks(int iLinkId, int iBaseVoucherType, int iLinkVoucherType, int iLinkField, int iDate, 
            IdNamePair[] arrIdNamePair, bool bMultipleSelect, List<IdNamePair> lstLinkData, int iCurrentRow, bool bIsSuspended,
            long iTransactionId, bool bIgnoreTagSecurity, bool bAddToBase = false)
        {
            // Assign the items to the class level variable
            m_bLoaded = false;
            // Stored for the caller's context; the remaining assignments follow
            // InitializeComponent so that named controls exist.
            m_bSuspended = bIsSuspended;
            this.InitializeComponent();
            m_iLinkId = iLinkId;
            m_iLinkField = iLinkField;
            m_bMultipleSelect = bMultipleSelect;
            m_iCurrentRow = iCurrentRow;
            // Must be assigned before GetInputValue runs, because that method reads this field
            // rather than its iBaseVoucherType parameter.
            m_iBaseVoucher = iBaseVoucherType;
            m_lstPrevLinks = lstLinkData;
            m_bAddToBase = bAddToBase;

            // The progress control separates the long fetch (work) from the grid update
            // (completed); both handlers share m_objReportMatrix.
            m_objucProgressControl = new ucProgressControl();
            m_objucProgressControl.Type = ProgressType.Circular;
            m_objucProgressControl.PlacementTarget = this;
            m_objucProgressControl.Title = "  Loading";
            m_objucProgressControl.OnProgressWork += new FProgress(m_objucProgressControl_OnProgressWork);
            m_objucProgressControl.OnProgressComplated += new FProgress(m_objucProgressControl_OnProgressComplated);

            //Pick the Customization
            m_iLayoutId = GlobalPref.LoadLayoutId(iBaseVoucherType, TransactionReferenceSubReportId);
            if (m_iLayoutId > 0)
            {
                m_objColumnCustomize = GlobalPref.LoadLayout(m_iLayoutId, iBaseVoucherType);
            }
            // Header ids are passed as null and the from-get-voucher flag as false; the same array
            // is reused for every later request.
            m_arrInput = GetInputValue(iLinkId, iBaseVoucherType, iLinkVoucherType, iLinkField,
               iDate, arrIdNamePair, null, false, iTransactionId, bIgnoreTagSecurity);
        }
        #endregion

        #region Form Loading
        /// <summary>
        /// Load the columns of the pending list and start fetching the data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // this is to handle the loaded event once per open of the window
            if (m_bLoaded) return;
            // The flag is set before any work so that a second Loaded event returns at once.
            m_bLoaded = true;

            if (!m_bMultipleSelect)
            {
                // With single selection the select-all button stays disabled.
                this.btnSelAll.IsEnabled = false;
            }
            // ClearData resets the end-of-data flag and the grid data before the columns are
            // built.
            ClearData();
            CreateGrid();

            // Only visible columns are offered as search columns, and each item's Tag is the grid
            // column index, which SearchInGrid also uses as the cell index in the row array.
            if (this.fgPendingList.Columns.Count > 0)
            {
                ComboBoxItem oComboBoxItem = null;
                for (int iColumn = 0; iColumn < this.fgPendingList.Columns.Count; iColumn++)
                {
                    oComboBoxItem = new ComboBoxItem();
                    if (!fgPendingList.Columns[iColumn].Hidden)
                    {
                        oComboBoxItem.Content = fgPendingList.Columns[iColumn].HeaderText;
                        oComboBoxItem.Tag = iColumn;
                        this.cmbSelectColumns.Items.Add(oComboBoxItem);
                    }
                }
            }
            this.btnCustomize.IsEnabled = CanCustomize;
            // The request is built after the grid because GetInputData reads m_iLayoutId and
            // m_objColumnCustomize, which decide the sub-report id and the customization.
            this.m_objRec = GetInputData();
            m_objRec.Inputs = m_arrInput;

            // Starting the progress control runs the fetch and then fills the grid through the
            // completion handler.
            m_objucProgressControl.StartProgress();
            txtSearch.Focus();
        }

        /// <summary>
        /// Rebuilds the grid columns: a hidden HeaderId column at index 0, then either the saved
        /// layout's columns or the default link columns without the first one. Keeping index 0
        /// hidden lets grid column indexes match the row cell arrays, whose cell 0 later holds the
        /// LinkLineData. Any exception is swallowed, leaving the columns added so far.
        /// </summary>
        public void CreateGrid()
        {
            int iColumnCount = 0;
            ColumnDetails oColumnDetails = null;
            this.fgPendingList.Clear();
           
            // The handler builds the sort menu for the chosen column and records its field id.
            this.fgPendingList.ColumnSelectionChanged += new RGrid.ColumnSelectionChangedEventHandler(FgPendingList_ColumnSelectionChanged);
            ReportColumn[] objReportColumns = null;

            try
            {
                 
                //Adding for Header Id, It is also added in customization CS
                oColumnDetails = new ColumnDetails();
                // Column 0 is hidden and has no Tag; btnRefine_Click maps a null Tag to field id
                // 0.
                oColumnDetails.HeaderText = "HeaderId";
                oColumnDetails.Name = "HeaderId";
                oColumnDetails.Width = 50;
                oColumnDetails.Hidden = true;
                this.fgPendingList.AddColumn(oColumnDetails);


                //this for date column 
                this.fgPendingList.ShowIntAsDateTime = true;

                if (m_objColumnCustomize != null && m_objColumnCustomize.Layout != null && m_objColumnCustomize.Layout.Columns != null)
                {
                    // Added Columns into Grid as per the customization
                    for (iColumnCount = 0; iColumnCount < m_objColumnCustomize.Layout.Columns.Length; iColumnCount++)
                    {
                        oColumnDetails = new ColumnDetails();
                        oColumnDetails.HeaderText = m_objColumnCustomize.Layout.Columns[iColumnCount].AliasName;
                        // The column name is the field id as text, so columns are identified by
                        // field rather than by caption.
                        oColumnDetails.Name = m_objColumnCustomize.Layout.Columns[iColumnCount].FieldId.ToString();
                        oColumnDetails.Width = m_objColumnCustomize.Layout.Columns[iColumnCount].ColumnWidth;
                        oColumnDetails.ToolTip = m_objColumnCustomize.Layout.Columns[iColumnCount].ColumnToolTip;

                        // Base-currency and exchange columns are added but hidden, so cell
                        // positions stay aligned with the data while the user does not see them.
                        if(m_objColumnCustomize.Layout.Columns[iColumnCount].Miscelleneous.GetMiscValue(MiscFields.IsBaseCurrency) || m_objColumnCustomize.Layout.Columns[iColumnCount].Miscelleneous.GetMiscValue(MiscFields.IsExchange))
                        {
                            oColumnDetails.Hidden = true;
                        }

                        switch ((ColumnAlignment)(m_objColumnCustomize.Layout.Columns[iColumnCount].ColumnAlignment.GetAlignment()))
                        {
                            case ColumnAlignment.Right:
                                oColumnDetails.ColumnAlignment = ColumnAlignment.Right;
                                break;

                            case ColumnAlignment.Left:
                                oColumnDetails.ColumnAlignment = ColumnAlignment.Left;
                                break;

                            case ColumnAlignment.Center:
                                oColumnDetails.ColumnAlignment = ColumnAlignment.Center;
                                break;

                            // For an unset alignment, numbers align right and everything else
                            // aligns left, based on the column's DataType.
                            default:
                                if (oColumnDetails.DataType == MasterDataType.DecimalNumber || oColumnDetails.DataType == MasterDataType.Int)
                                    oColumnDetails.ColumnAlignment = ColumnAlignment.Right;
                                else
                                    oColumnDetails.ColumnAlignment = ColumnAlignment.Left;
                                break;
                        }

                        if (m_objColumnCustomize.Layout.Columns[iColumnCount].GroupName != null && m_objColumnCustomize.Layout.Columns[iColumnCount].GroupName.Length > 0)
                        {
                            oColumnDetails.GroupHeader = m_objColumnCustomize.Layout.Columns[iColumnCount].GroupName;
                        }
                        // The Tag keeps the layout column; other handlers tell the two
                        // grid-building branches apart by checking the Tag's type.
                        oColumnDetails.Tag = m_objColumnCustomize.Layout.Columns[iColumnCount];
                        this.fgPendingList.AddColumn(oColumnDetails);
                    }
                }
                else
                {
                    //Load default columns
                    objReportColumns = GlobalPref.GetLinkDefaultColumns(m_iLinkField);

                    if (objReportColumns != null && objReportColumns.Length > 0)
                    {
                        // Column Count is 1 to avoid Transction Id in gridview.
                        for (iColumnCount = 1; iColumnCount < objReportColumns.Length; iColumnCount++)
                        {
                            // Default columns keep their DataType and Hidden flag, and the
                            // ReportColumn itself is kept as the Tag.
                            oColumnDetails = new ColumnDetails();
                            oColumnDetails.HeaderText = objReportColumns[iColumnCount].Name;
                            oColumnDetails.Name = objReportColumns[iColumnCount].FieldId.ToString();
                            oColumnDetails.DataType = objReportColumns[iColumnCount].DataType;
                            oColumnDetails.Hidden = objReportColumns[iColumnCount].Hidden;
                            oColumnDetails.Tag = objReportColumns[iColumnCount];
                            fgPendingList.AddColumn(oColumnDetails);
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Works out whether the chosen column is numeric from its Tag (ReportColumn or _Column),
        /// asks RDDefault whether the report can be sorted on such a column, and attaches the
        /// matching context menu. The column's field id is stored for GridMenu_Click.
        /// </summary>
        private void FgPendingList_ColumnSelectionChanged(object sender, RGrid.ColumnSelectionChangedEventArgs e)
        {
            bool bIsNumber = false;
            bool bIsSortable = false;
            if(fgPendingList.Columns[e.ColumnIndex].Tag is ReportColumn)
            {
                if ((fgPendingList.Columns[e.ColumnIndex].Tag as ReportColumn).DataType == MasterDataType.Int || (fgPendingList.Columns[e.ColumnIndex].Tag as ReportColumn).DataType == MasterDataType.DecimalNumber)
                {
                    bIsNumber = true;
                }
            }
            else if(fgPendingList.Columns[e.ColumnIndex].Tag is _Column)
            {
                if ((fgPendingList.Columns[e.ColumnIndex].Tag as _Column).DataTypeId == MasterDataType.Int || (fgPendingList.Columns[e.ColumnIndex].Tag as _Column).DataTypeId == MasterDataType.DecimalNumber)
                {
                    bIsNumber = true;
                }
            }
            RDDefault objDefRD = new RDDefault();
            bIsSortable = objDefRD.IsSortableReport(m_objRec.ReportId, bIsNumber);

            // For a ReportColumn Tag the cast gives null, which does not affect the menu because
            // GetContextMenu builds its items without reading oColumn.
            this.fgPendingList.ContextMenu = GetContextMenu((fgPendingList.Columns[e.ColumnIndex].Tag as _Column), bIsSortable, bIsNumber);
            if(fgPendingList.Columns[e.ColumnIndex].Tag is _Column)
                m_iCurrentColumn =(fgPendingList.Columns[e.ColumnIndex].Tag as _Column).FieldId;
            else
            m_iCurrentColumn = (fgPendingList.Columns[e.ColumnIndex].Tag as ReportColumn).FieldId;
        }

        /// <summary>
        /// Returns an empty menu when sorting is not allowed; otherwise it adds two sort items,
        /// worded for numbers or for text, plus a custom sort item.
        /// </summary>
        private ContextMenu GetContextMenu(_Column oColumn, bool bShortable, bool bNumeric)
        {
            ContextMenu ctx = null;

            ctx = new ContextMenu();
            if (bShortable)
            {
                if (bNumeric)
                {
                    ctx.Items.Add(GetGridContextMenu(new IdValuePair((int)ReportColumnMenuType.SortAscending, null), "Sort Smallest to Largest"));
                    ctx.Items.Add(GetGridContextMenu(new IdValuePair((int)ReportColumnMenuType.SortDecending, null), "Sort Largest to Smallest"));
                }
                else
                {
                    ctx.Items.Add(GetGridContextMenu(new IdValuePair((int)ReportColumnMenuType.SortAscending, null), "Sort A to Z"));
                    ctx.Items.Add(GetGridContextMenu(new IdValuePair((int)ReportColumnMenuType.SortDecending, null), "Sort Z to A"));
                }
                ctx.Items.Add(GetGridContextMenu(new IdValuePair((int)ReportColumnMenuType.CustomSort, null), "Custom sort..."));
            }
            return ctx;

        }

        /// <summary>
        /// Each item carries its ReportColumnMenuType in the Tag's ID so that GridMenu_Click can
        /// tell which item was clicked.
        /// </summary>
        private MenuItem GetGridContextMenu(IdValuePair oValue, string strMenuName)
        {
            MenuItem mnu = new MenuItem();
            mnu.Header = strMenuName;
            mnu.Tag = oValue;
            mnu.Click += new System.Windows.RoutedEventHandler(GridMenu_Click);
            return mnu;
        }

        /// <summary>
        /// Ascending and descending sorts set ColumnSort on the shared request and fetch the data
        /// again; custom sort has no action here.
        /// </summary>
        private void GridMenu_Click(object sender, RoutedEventArgs e)
        {
            _ColumnOrder ordColumn = null;
            switch ((ReportColumnMenuType)((sender as MenuItem).Tag as IdValuePair).ID)
            {
                case ReportColumnMenuType.SortDecending:
                case ReportColumnMenuType.SortAscending:
                    ordColumn = new _ColumnOrder();
                    ordColumn.OrderId = m_iCurrentColumn;
                    // The direction comes from the clicked item's ID: ascending only for
                    // SortAscending.
                    ordColumn.IsAscending = ((sender as MenuItem).Tag as IdValuePair).ID == (int)ReportColumnMenuType.SortAscending ? true : false;
                    m_objRec.ColumnSort = ordColumn;

                    // The fetch resets the page to 0; IsStartOfReport was left true by the
                    // previous fetch's last page, so the sorted report starts from the beginning.
                    m_objucProgressControl.StartProgress();

                    break;
                case ReportColumnMenuType.CustomSort:
                    break;
             
            }
        }

        /// <summary>
        /// Toggles between selecting every row and clearing the selection, and swaps the button
        /// caption to match.
        /// </summary>
        private void btnSelAll_Click(object sender, RoutedEventArgs e)
        {
            int iCounter = 0;
            List<int> lstSelIndex = new List<int>();

            this.m_bToggle = !this.m_bToggle;

            if (((Array)fgPendingList.DataSource) != null)
            {
                if (this.m_bToggle)
                {
                    // reset the grid to select all rows

                    // check how many rows are there
                    for (iCounter = 0; iCounter < ((Array)fgPendingList.DataSource).Length; iCounter++)
                    {
                        // Selects indexes 0 to n-1; for 4 rows the selection becomes {0,1,2,3}.
                        lstSelIndex.Add(iCounter);
                    }

                    //Assign all Indexes to the control
                    fgPendingList.SelectedRowIndex = lstSelIndex.ToArray();

                    fgPendingList.RefreshGrid();
                    btnSelAll.Content = GlobalPref.GetResourceValueResx("btnUnSelectAll");
                }
                else
                {
                    for (iCounter = 0; iCounter < fgPendingList.SelectedRowIndex.Length; iCounter++)
                    {
                        // Clears the selection; with an empty selection the loop does not run and
                        // the selection is already empty.
                        fgPendingList.SelectedRowIndex = new int[0];
                    }

                    fgPendingList.RefreshGrid();
                    btnSelAll.Content = GlobalPref.GetResourceValueResx("btnSelectAll");

                }
            }
        }
        #endregion

        #region Search Control Events

        /// <summary>
        /// Event to capture the search results
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">event args if any</param>
        private void txtSearch_Search(object sender, RoutedEventArgs e)
        {
            // Each search starts from an empty selection, so earlier hits are dropped unless they
            // were retained.
            fgPendingList.SelectedRowIndex = new int[0];

            // If the value in the search text is empty, then 
            // reset the selection of the options and return
            if (txtSearch.Text.Trim() == string.Empty)
            {
                // Empty or blank text only resets the caption and disables retaining; retained
                // rows are not reapplied.
                btnSelAll.Content = GlobalPref.GetResourceValueResx("btnSelectAll");
                fgPendingList.RefreshGrid();
                btnRetainSelection.IsEnabled = false;
                return;
            }

            // Declare and Initialize Variables
            int[] arrSelectedIndex = null;

            // Search in the items
            arrSelectedIndex = SearchInGrid(txtSearch.Text);
            // Apply the results or reset the selection
            if (arrSelectedIndex != null && arrSelectedIndex.Length > 0)
            {
                List<int> lstSelectedIndex = new List<int>();

                // Retained rows are added after the new hits, so duplicates are possible;
                // btnOk_Click removes them with Distinct.
                lstSelectedIndex.AddRange(arrSelectedIndex);
                if (m_arrRetainSearch != null && m_arrRetainSearch.Count > 0)
                {
                    lstSelectedIndex.AddRange(m_arrRetainSearch);
                }

                fgPendingList.SelectedRowIndex = lstSelectedIndex.ToArray();
                // The first hit becomes the current row so that the grid shows it.
                fgPendingList.CurrentRowIndex = arrSelectedIndex[0];
                // Retaining becomes possible only after a search has found rows.
                btnRetainSelection.IsEnabled = true;
            }
            else
                btnSelAll.Content = GlobalPref.GetResourceValueResx("btnSelectAll");

            fgPendingList.RefreshGrid();
        }

        /// <summary>
        /// Adds the current selection to the retained list, which later searches merge into their
        /// results. Repeated clicks add the same indexes again; duplicates are removed on OK.
        /// </summary>
        private void RetainSearch_Click(object sender, RoutedEventArgs e)
        {
            if (m_arrRetainSearch == null)
            {
                m_arrRetainSearch = new List<int>();
            }

            if (fgPendingList.SelectedRowIndex != null && fgPendingList.SelectedRowIndex.Length > 0)
            {
                m_arrRetainSearch.AddRange(fgPendingList.SelectedRowIndex);
            }
        }
        #endregion

        #region Button Events
        /// <summary>
        /// Event to capture the Save Button Click Event
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">EventArgs</param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            #region Validation
            // Check for the valid Data
            if (((Array)fgPendingList.DataSource) == null) return;

            // Check for Valid SelectedIndex
            if (fgPendingList.SelectedRowIndex == null) return;
            #endregion

            // Declare and Initialize Variables
            int[] arrIndex = null;
            // The current row is used only when nothing is selected; any selection replaces it.
            List<int> lstIndexes = new List<int>();

            #region Form the Final Selected Options
            // Validation for the current row index is not equal to -1
            if (fgPendingList.CurrentRowIndex >= 0)
            {
                lstIndexes.Add(fgPendingList.CurrentRowIndex);
                arrIndex = lstIndexes.ToArray();
            }

            if (fgPendingList.SelectedRowIndex.Length > 0)
            {
                // Example: CurrentRowIndex 4 and SelectedRowIndex {2,2,7} give rows {2,7}, in that
                // order.
                arrIndex = fgPendingList.SelectedRowIndex.Distinct().ToArray();
            }
            #endregion


            List<long> lstTransIds = new List<long>();
            List<string> lstVoucherNo = new List<string>();
            List<decimal> lstPendValue = new List<decimal>();
            List<decimal> lstExtra = new List<decimal>();

            if (arrIndex != null)
            {
                int iSelectedRow = 0;
                object[] arrValues = null;
                LinkLineData objLineData = null;

                for (int iCounter = 0; iCounter < arrIndex.Length; iCounter++)
                {
                    iSelectedRow = arrIndex[iCounter];

                    arrValues = (((Array)fgPendingList.DataSource).GetValue(iSelectedRow) as object[]);
                    // Rows without a LinkLineData in cell 0, such as the error message row, add
                    // nothing to the results.
                    if (arrValues != null && (arrValues[0] is LinkLineData))
                    {
                        objLineData = (LinkLineData)arrValues[0];
                        lstTransIds.Add(objLineData.TransactionIds);
                        lstVoucherNo.Add(objLineData.VoucherNo);
                        lstPendValue.Add(objLineData.PendingValue);
                        lstExtra.Add(objLineData.Tolerance);
                    }
                }
            }

            // The five arrays are parallel, with one entry per chosen row; if no rows qualify they
            // are empty but the dialog still returns true.
            arrTransId = lstTransIds.ToArray();
            VoucherNos = lstVoucherNo.ToArray();
            PendingValue = lstPendValue.ToArray();
            RefIds = lstTransIds.ToArray();
            Tolerance = lstExtra.ToArray();
            base.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Event to capture the Cancael Button Click Event
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">EventArgs</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so the result properties keep their earlier
            // values.
            this.Close();
        }
        #endregion

        #region Other Event

        private void chkCopyDoc_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) check state counts as false.
            bCopyDocAsCreated = chkCopyDoc.IsChecked == true ? true : false;
        }

        private void chkLoadFooter_Click(object sender, RoutedEventArgs e)
        {
            bLoadFooter = chkLoadFooter.IsChecked == true ? true : false;
        }
        #endregion

        /// <summary>
        /// Opens the layout dialog for the link sub-report, seeded with the visible default columns
        /// and, for a positive base voucher, the document's transaction fields. When the dialog
        /// returns true, the layout is reloaded, the grid and search combo are rebuilt, and the
        /// data is fetched again with a new request record.
        /// </summary>
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            ReportColumn[] objDefaults = GlobalPref.GetLinkDefaultColumns(m_iLinkField);
            wndCustomize objCust = new wndCustomize(m_objColumnCustomize);
            objCust.ReportId = Convert.ToUInt32(m_iBaseVoucher);
            objCust.SubReportId = TransactionReferenceSubReportId;
            objCust.LayoutId = GlobalPref.LoadLayoutId(m_iBaseVoucher, objCust.SubReportId);
            objCust.ReportType = ReportType.TransactionReference;

            // Hidden default columns are not offered in the dialog.
            objCust.DefaultFields = (from p in objDefaults where !p.Hidden select new IdNamePair( p.FieldId, p.Name, p.DataType)).ToArray<IdNamePair>();
            if (m_iBaseVoucher > 0)
            {
                objCust.ReportName = this.Title;
                objCust.GroupTitle  = "Transaction fields";
                CVArrSource source = new CVArrSource();
                objCust.TransactionFields = source.GetDocFieldsForHome(m_iBaseVoucher);
            }

            // With no saved layout, the dialog starts from a standard layout that already holds
            // all default columns.
            if (objCust.LayoutId == 0)
            {
                objCust.LayoyutName = "Standard (link)";
                objCust.AddAllDefualtColumns(objDefaults);
            }

            Nullable<bool> result = objCust.ShowDialog();
            if (result == true)
            {
                m_iLayoutId = objCust.LayoutId;
                // A layout id of 0 or less after the dialog leaves the customization null, so
                // CreateGrid uses the default columns.
                m_objColumnCustomize = null;
                if (m_iLayoutId > 0)
                {
                    m_objColumnCustomize = GlobalPref.LoadLayout(m_iLayoutId, m_iBaseVoucher);
                }

                ClearData();
                CreateGrid();
                cmbSelectColumns.Items.Clear();
                // Index 0 means all columns to cmbSelectColumns_SelectionChanged, so it is
                // inserted before the column items.
                cmbSelectColumns.Items.Add("All columns");
                cmbSelectColumns.SelectedIndex = 0;
                if (this.fgPendingList.Columns.Count > 0)
                {
                    ComboBoxItem oComboBoxItem = null;
                    for (int iColumn = 0; iColumn < this.fgPendingList.Columns.Count; iColumn++)
                    {
                        oComboBoxItem = new ComboBoxItem();
                        if (!fgPendingList.Columns[iColumn].Hidden)
                        {
                            oComboBoxItem.Content = fgPendingList.Columns[iColumn].HeaderText;
                            oComboBoxItem.Tag = iColumn;
                            this.cmbSelectColumns.Items.Add(oComboBoxItem);
                        }
                    }
                }
                // A new request record drops any sort or UniqueId from the earlier fetch and picks
                // up the new layout.
                m_objRec = GetInputData();
                m_objRec.Inputs = m_arrInput;

                m_objucProgressControl.StartProgress();
            }
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing any key clears the Shift flag; Escape also closes the window without a
            // dialog result.
            m_bShiftKeyDown = false;
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Method to check whether the current column is a default column or not
        /// </summary>
        /// <returns>flag indicating the status</returns>
        private bool GetDefaultColumnNames(string strColumnName)
        {
            // Dclare and Intialize Variables
            string[] arrDefaultColumns = { "TransactionId", "Voucher No", "Date", "Name", "Quantity", "Suspended", "RefId", "Extra", "Serial no" };

            // The comparison ignores case, so "voucher no" matches "Voucher No".
            foreach (string strColName in arrDefaultColumns)
            {
                if (strColName.ToLower() == strColumnName.ToLower())
                    return true;
            }

            return false;
        }

        private void cmbSearchSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only indexes 0 to 2 are mapped; any other index keeps the previous search mode.
            if (this.cmbSearchSelection.SelectedIndex == 0)
            {
                m_SearchTye = SearchType.Content;
            }
            if (this.cmbSearchSelection.SelectedIndex == 1)
            {
                m_SearchTye = SearchType.Begin;
            }
            if (this.cmbSearchSelection.SelectedIndex == 2)
            {
                m_SearchTye = SearchType.End;
            }
        }

        private void cmbSelectColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmbSelectColumns.SelectedIndex > 0)
            {
                // The Tag holds the grid column index set when the combo was filled.
                m_iSearchOn = Convert.ToInt32(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag);
            }
            else
            {
                m_iSearchOn = 0;
            }
        }

        /// <summary>
        /// Builds a fresh request for the link report: page 0, start of report, 5000 rows per page,
        /// with the default link columns as the column list. With a saved layout, the layout's own
        /// sub-report id and customization replace the defaults. Callers attach m_arrInput
        /// afterwards.
        /// </summary>
        private RepRecord GetInputData()
        {
            RepRecord tmpRecord = null;
            ReportColumn[] reportColumns = null;
            List<IdNamePair> lstIdNamePair = null;

            tmpRecord = new RepRecord();
            tmpRecord.UserId = CurrentData.Current.UserId;
            tmpRecord.Module = Module.Transaction;
            tmpRecord.SourceType = DataSourceType.SPReport;
            tmpRecord.LanguageId = CurrentData.Current.AlternateLanguageId;
            tmpRecord.LayoutId = m_iLayoutId;
            tmpRecord.ReportId = (uint)m_iBaseVoucher;
            tmpRecord.SubReportId = (uint)TransactionReferenceSubReportId;
            if (m_objColumnCustomize != null)
            {
                // The layout's sub-report id overrides the constant set just above.
                tmpRecord.SubReportId = Convert.ToUInt32(m_objColumnCustomize.Layout.SubReportId);
                tmpRecord.ReportCustomize = m_objColumnCustomize;
            }

            if (tmpRecord != null)
            {
                lstIdNamePair = new List<IdNamePair>();
                reportColumns = GlobalPref.GetLinkDefaultColumns(m_iLinkField);
                for (int iCounter = 0; iCounter < reportColumns.Length; iCounter++)
                {
                    lstIdNamePair.Add(new IdNamePair(reportColumns[iCounter].FieldId, reportColumns[iCounter].Name, reportColumns[iCounter].DataType));
                }
                tmpRecord.Columns = lstIdNamePair.ToArray();
                tmpRecord.IsStartOfReport = true;
                tmpRecord.CurrentPage = 0;
                tmpRecord.RowsPerPage = 5000;
            }

            return tmpRecord;
        }

        /// <summary>
        /// Fetches every page of the report into one list, then builds a LinkLineData per row from
        /// the raw cells before customization can reorder them. After customization it puts each
        /// wrapper back into cell 0 of the row with the same index, so this step relies on the
        /// customized rows keeping the same count and order. Pending values are then adjusted
        /// against earlier links, and the result is stored for the completion handler.
        /// </summary>
        private void m_objucProgressControl_OnProgressWork(object sender, EventArgs e)
        {
            int iCount = 0;
            List<LineData> lstNewReport = new List<LineData>();
            List<LinkLineData> lstLinkLineData = new List<LinkLineData>();

            //get the data from report
            ReportMatrix objReportMatrix = null;
            RDConversion objConversion = new RDConversion(GlobalPref.CalType);
            RDPreferenceData objPrefData = new RDPreferenceData((byte)CurrentData.Current.GetPreferenceValue(global::Focus.TranSettings.DataStructs.PreferenceCategories.Transaction, ExchangeRatePreferenceId),
                                                                            Convert.ToBoolean(CurrentData.Current.GetPreferenceValue(global::Focus.TranSettings.DataStructs.PreferenceCategories.Transaction, RoundPreferenceId)),
                                                                            Convert.ToBoolean(CurrentData.Current.GetPreferenceValue(global::Focus.TranSettings.DataStructs.PreferenceCategories.Printing, CompactPreferenceId)));

            //remove paging
            m_objRec.CurrentPage = 0;
            // Paging is turned off so that the loop collects the whole pending list.
            m_objRec.IsSelectAll = true;
            do
            {
                objReportMatrix = (ReportMatrix)GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetReportData, m_objRec });
                // The server's report id is sent back on the next page request and later closes
                // the session in EndReport.
                m_objRec.UniqueId = objReportMatrix.UniqueId;

                // A true EndOfFile also marks the next request as a new report, so a later fetch
                // starts again from the beginning.
                m_objRec.IsStartOfReport = objReportMatrix.EndOfFile;
                m_bEndOfData = objReportMatrix.EndOfFile;

                if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
                {
                    for (iCount = 0; iCount < objReportMatrix.ColumnData.Length; iCount++)
                    {
                        lstNewReport.Add(objReportMatrix.ColumnData[iCount]);
                    }
                }
            } while (!m_bEndOfData);

            // Create a LinkLineData Object for Selize Purpose
            if (lstNewReport.Count > 0)
            {
                lstLinkLineData.Clear();
                // objReportMatrix now holds the last page only, so its rows are replaced with the
                // rows of all pages.
                objReportMatrix.ColumnData = lstNewReport.ToArray();
                for (iCount = 0; iCount < lstNewReport.Count; iCount++)
                {
                    LinkLineData objlink = new LinkLineData();
                    // Raw cells 1, 2, 3, 5, 7 and 8 hold the transaction id, voucher number, date
                    // as an int, pending value, ref id and tolerance.
                    objlink.TransactionIds = Convert.ToInt64(((object[])lstNewReport[iCount].CellData)[1]);
                    objlink.VoucherNo = Convert.ToString(((object[])lstNewReport[iCount].CellData)[2]);
                    objlink.Date = Convert.ToInt32(((object[])lstNewReport[iCount].CellData)[3]);
                    objlink.PendingValue = Convert.ToDecimal(((object[])lstNewReport[iCount].CellData)[5]);
                    objlink.RefIds = Convert.ToInt64(((object[])lstNewReport[iCount].CellData)[7]);
                    objlink.Tolerance = Convert.ToDecimal(((object[])lstNewReport[iCount].CellData)[8]);
                    lstLinkLineData.Add(objlink);
                }
            }
            else if (objReportMatrix.Error == true && !string.IsNullOrEmpty(objReportMatrix.Message))
            {
                // With no rows and a server error, a single row shows the message in cell 1; cell
                // 0 stays null, so OK and select-document skip that row.
                LineData objLineData = new LineData();
                objLineData.CellData = new object[2];
                (objLineData.CellData as object[])[1] = objReportMatrix.Message;
                objReportMatrix.ColumnData = new LineData[] { objLineData };
            }

            if (m_objRec.ReportCustomize != null)
            {
                m_bCustomizeCol = true;
                m_objRec.DateFormat = Convert.ToString(System.Windows.Application.Current.Properties["DateFormat"]);
                // The date format comes from the application properties and is applied together
                // with the preference data.
                objReportMatrix = objConversion.ApplyCustomization(objReportMatrix, m_objRec, objPrefData);
            }
            else
            {
                m_bCustomizeCol = false;
            }

            // Reinserts the wrappers by row index, so each row's cell 0 is its own LinkLineData
            // again.
            for (iCount = 0; iCount < lstLinkLineData.Count; iCount++)
            {
                ((object[])objReportMatrix.ColumnData[iCount].CellData)[0] = lstLinkLineData[iCount];
            }

            // Pending values are adjusted only when earlier links exist.
            if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0 && m_lstPrevLinks.Count > 0)
            {
                AssignPendingValue(ref objReportMatrix);
            }
            m_objReportMatrix = objReportMatrix;
        }

        /// <summary>
        /// Copies the paging, filter and sort settings of a full request into the lighter request
        /// type.
        /// </summary>
        private RepRecordLite convertInputToLite(RepRecord objRec)
        {
            return new RepRecordLite()
            {
                ReportId = objRec.ReportId,
                SubReportId = objRec.SubReportId,
                UserId = objRec.UserId,
                LayoutId = objRec.LayoutId,
                LanguageId = objRec.LanguageId,
                Inputs = objRec.Inputs,
                RowsPerPage = objRec.RowsPerPage,
                FilterSource = objRec.FilterSource,
                CustomSorts = objRec.CustomSorts,
                FetchAllData = objRec.FetchAllData
            };
        }
        
        /// <summary>
        /// For every Date-typed grid column, replaces the int value in the same cell index of each
        /// fetched row with its Gregorian date text. This changes m_objReportMatrix's rows in
        /// place, because m_arrMainData points to the same array.
        /// </summary>
        public void ConvertIntToDate()
        {
            m_arrMainData = m_objReportMatrix.ColumnData;

            for(int iColumnCount=0; iColumnCount< fgPendingList.Columns.Count;iColumnCount++)
            {
                if (fgPendingList.Columns[iColumnCount].DataType == MasterDataType.Date)
                {
                    for (int iRowCount = 0; iRowCount < m_arrMainData.Length; iRowCount++)
                    {
                        // Format the date value.
                        Date objValue = new Date(Convert.ToInt32(((LineData[])m_arrMainData)[iRowCount].CellData[iColumnCount]), CalendarType.Gregorian);
                        ((LineData[])m_arrMainData)[iRowCount].CellData[iColumnCount] = objValue.ToString();
                    }
                }                
            }
        }

        /// <summary>
        /// Rebuilds the grid from the fetched matrix, closes the server report session once all
        /// data has been read, shows the pager only when the rows exceed one grid page, and
        /// restores the current row. With no rows the window closes without a dialog result.
        /// </summary>
        private void m_objucProgressControl_OnProgressComplated(object sender, EventArgs e)
        {
            this.fgPendingList.DataSource = null;

            SetCellText(m_objReportMatrix);
            
            if (m_bEndOfData == true)
            {
                EndReport();
            }

            // Example: 120 rows and 50 rows per page show the pager; 40 rows hide it.
            if (m_HeaderDataLength > this.fgPendingList.RowsPerPage)
            {
                this.btnNext.Visibility = System.Windows.Visibility.Visible;
                this.btnPrevious.Visibility = System.Windows.Visibility.Visible;
                this.txtPageNo.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                this.btnNext.Visibility = System.Windows.Visibility.Hidden;
                this.btnPrevious.Visibility = System.Windows.Visibility.Hidden;
                this.txtPageNo.Visibility = System.Windows.Visibility.Hidden;
            }
            CheckPageNo(m_iCurrentHeaderPage);
            this.fgPendingList.CurrentRowIndex = m_iSelectedRowIndex;
            this.fgPendingList.RefreshGrid();
            if (this.m_HeaderDataLength == 0)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Finds the amount column once from the column Tags, then copies every row's cells into
        /// the grid. The amount column shows the adjusted pending value from cell 0, formatted by
        /// the column's settings when the column is customized. The grid's row count is stored for
        /// paging afterwards.
        /// </summary>
        private void SetCellText(ReportMatrix objReportMatrix)
        {
            // Declare and Initializevariables
            int iRow = 0;
            int iColumn = 0;
            int iAmountColumn = -1;
            object objCellValue = null;
            _Column oColumn = null;
            ReportColumn orColumn = null;
            RDConversion objConversion = new RDConversion(GlobalPref.CalType);
            if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
            {
                // The scan walks the first row's cells and reads the grid column at the same
                // index, so grid columns and row cells must line up one to one.
                for (iColumn = 0; iColumn < ((object[])objReportMatrix.ColumnData[iRow].CellData).Length; iColumn++)
                {
                    if (fgPendingList.Columns[iColumn].Tag is _Column)
                    {
                        // get the control details
                        oColumn = fgPendingList.Columns[iColumn].Tag as _Column;
                        // && binds tighter than ||, so this reads (Total and SubParentId 0) or
                        // (Amount and SubParentId -1).
                        if (oColumn.FieldId == TotalFieldId && oColumn.SubParentId == 0 || oColumn.FieldId == AmountFieldId && oColumn.SubParentId == -1)
                        {
                            iAmountColumn = iColumn;
                            break;
                        }
                    }
                    else if (fgPendingList.Columns[iColumn].Tag is ReportColumn)
                    {
                        orColumn = fgPendingList.Columns[iColumn].Tag as ReportColumn;
                        if ((orColumn!=null )&& orColumn.FieldId == AmountFieldId)
                        {
                            iAmountColumn = iColumn;
                            break;
                        }
                    }

                }
                // Rows are added for every data row, including header rows, whose cells are not
                // filled below.
                fgPendingList.AddRows(objReportMatrix.ColumnData.Length);

                for (iRow = 0; iRow < objReportMatrix.ColumnData.Length; iRow++)
                {
                    if (!(((object[])objReportMatrix.ColumnData[iRow].CellData)[0] is ReportRowHeader))
                    {
                        for (iColumn = 0; iColumn < ((object[])objReportMatrix.ColumnData[iRow].CellData).Length; iColumn++)
                        {
                            // Format the date value.
                            if (iAmountColumn == iColumn)
                            {
                                objCellValue = ((LineData[])objReportMatrix.ColumnData)[iRow].CellData[0];
                                // The raw amount is not shown; the pending value from the
                                // LinkLineData wrapper is shown instead, which may have been
                                // reduced or raised by AssignPendingValue.
                                objCellValue = (objCellValue as LinkLineData).PendingValue;
                                if (oColumn != null)
                                {
                                    // Formatting applies only when oColumn is set, which happens
                                    // when customized columns were scanned.
                                    objCellValue = objConversion.ApplySettingOnData(objCellValue, oColumn);
                                }
                            }
                            else
                            {
                                objCellValue = ((LineData[])objReportMatrix.ColumnData)[iRow].CellData[iColumn];
                            }

                            // Get the Cell value and add date
                            fgPendingList.SetCellText(iRow, iColumn, objCellValue);
                        }
                    }
                }
            }

            if (fgPendingList.DataSource != null)
            {
                // The row count is updated only when the grid has data; otherwise it keeps its
                // previous value.
                this.m_HeaderDataLength = ((Array)fgPendingList.DataSource).Length;
            }
        }

        /// <summary>
        /// Tells the report service to release the report identified by the request's UniqueId; a
        /// failure is shown to the user instead of being thrown.
        /// </summary>
        private void EndReport()
        {
            try
            {
                Input objInput = new Input();
                objInput.Params = new object[2];
                ((object[])objInput.Params)[0] = RDMethods.EndReport;
                ((object[])objInput.Params)[1] = m_objRec.UniqueId;
                Connection.ServeRequest(ServiceType.RDService, objInput);
            }
            catch (Exception ex)
            {
                General.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Builds the positional inputs for the pending list: the link id, base voucher, link
        /// voucher type, link field and date as IDs, then the id-name pairs, header ids,
        /// get-voucher flag, transaction id and tag-security flag as Values. The server reads these
        /// by position, so their order must not change.
        /// </summary>
        private IdValuePair[] GetInputValue(int iLinkId, int iBaseVoucherType, int iLinkVoucherType, int iLinkField,
                                                int iDate, IdNamePair[] arrIdNamePair, int[] iHeaderIds, bool bCalledFromGetVoucher, long iTransactionId, bool bIgnoreTagSecurity)
        {
            List<IdValuePair> arrInput = new List<IdValuePair>();
            IdValuePair objValue = null;

            objValue = new IdValuePair();
            objValue.ID = iLinkId;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            // Uses the field instead of the iBaseVoucherType parameter, so the constructor assigns
            // the field first.
            objValue.ID = m_iBaseVoucher;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.ID = iLinkVoucherType;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.ID = iLinkField;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.ID = iDate;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.Value = arrIdNamePair;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.Value = iHeaderIds;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.Value = bCalledFromGetVoucher;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.Value = iTransactionId;
            arrInput.Add(objValue);

            objValue = new IdValuePair();
            objValue.Value = bIgnoreTagSecurity;
            arrInput.Add(objValue);

            return arrInput.ToArray();
        }

        /// <summary>
        /// Makes the next fetch start with the end-of-data flag cleared and removes the grid's
        /// rows.
        /// </summary>
        private void ClearData()
        {
            this.m_bEndOfData = false;
            this.fgPendingList.DataSource = null;
          
        }

        /// <summary>
        /// Returns the indexes of rows whose text matches under the current search mode, in the
        /// column chosen in the combo or in every column from index 1 on. Index 0 is skipped
        /// because it holds the LinkLineData. In all-columns mode a row is added once for each
        /// matching column, so indexes can repeat.
        /// </summary>
        private int[] SearchInGrid(string strSearch)
        {
            int row = 0;
            int col = 0;
            List<int> lstResult = new List<int>();
            object[] arrColumnData = null;
            string strColumnData = string.Empty;
            if (fgPendingList.DataSource != null)
            {
                for (row = 0; row < ((Array)fgPendingList.DataSource).Length; row++)
                {
                    arrColumnData = (object[])((Array)fgPendingList.DataSource).GetValue(row);
                    if (m_iSearchOn == 0)
                    {
                        for (col = 1; col < arrColumnData.Length; col++)
                        {
                            strColumnData = Convert.ToString(arrColumnData[col]);

                            // Empty cells never match, so an empty search cannot select rows
                            // through blank cells.
                            if (strColumnData == "") continue;

                            if (SearchOnContent(strColumnData, strSearch))
                            {
                                lstResult.Add(row);
                            }
                        }
                    }
                    else
                    {
                        // The combo's column index is used directly as the cell index in the row
                        // array.
                        strColumnData = Convert.ToString(arrColumnData[m_iSearchOn]);
                        if (strColumnData == "") continue;

                        if (SearchOnContent(strColumnData, strSearch))
                        {
                            lstResult.Add(row);
                        }
                    }
                }

            }

            return lstResult.ToArray();
        }

        /// <summary>
        /// Compares case-insensitively by lowering both strings. Begin and End first check the
        /// lengths so that Substring cannot go out of range; for example, "INV-0042" ends with "42"
        /// because Substring(6, 2) gives "42".
        /// </summary>
        private bool SearchOnContent(string strColumndata, string strSearch)
        {
            switch (m_SearchTye)
            {
                case SearchType.Exact:
                    if (strColumndata.ToLower() == strSearch.ToLower())
                    {
                        return true;
                    }
                    break;
                case SearchType.Content:
                    if (strColumndata.ToLower().Contains(strSearch.ToLower()))
                    {
                        return true;
                    }
                    break;
                case SearchType.Begin:
                    if (strColumndata.Length > 0 && strColumndata.Length >= strSearch.Length && strColumndata.Substring(0, strSearch.Length).ToLower() == strSearch.ToLower())
                    {
                        return true;
                    }
                    break;
                case SearchType.End:
                    if (strColumndata.Length > 0 && strColumndata.Length >= strSearch.Length && strColumndata.Substring((strColumndata.Length - strSearch.Length), strSearch.Length).ToLower() == strSearch.ToLower())
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        // Assign the Pending Values
        private void AssignPendingValue(ref ReportMatrix objReportMatrix)
        {
            // Declare and Initialize Variables
            int iCounter = 0;
            // The method runs in three passes: adjust pending values by other lines' links, drop
            // rows with nothing pending unless the edited line links to them, then select the rows
            // the edited line already uses.
            int iCounterRef = 0;
            int iCounterRow = 0;            
            long lRefId = 0;
            decimal OldPendingValue = 0;
            decimal Zero = 0;
            List<LineData> lsthidden = new List<LineData>();
            DataLink[] arrLinkData = null;
            object[] tmpData = null;
            LinkLineData objLinkData = null;

            #region Assign the Pending Values To the PendinglList

            // Loop for all the Link Data
            for (iCounter = 0; iCounter < m_lstPrevLinks.Count; iCounter++)
            {
                // Assign the Data Links
                arrLinkData = (DataLink[])m_lstPrevLinks[iCounter].Tag;

                // Only Check for the Valid Data in the PendingList
                if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
                {
                    #region Assign Pending Values To Appropiate Column Data
                    //  Loop for All Available Data in the Pending List
                    for (iCounterRow = 0; iCounterRow < objReportMatrix.ColumnData.Length; iCounterRow++)
                    {
                        // Rows without a wrapper use ref id 0 and pending value 0, so they only
                        // match a DataLink whose RefId is 0.
                        tmpData = objReportMatrix.ColumnData[iCounterRow].CellData;
                        if (tmpData != null && (tmpData[0] is LinkLineData))
                        {
                            objLinkData = (LinkLineData)tmpData[0];
                            lRefId = objLinkData.TransactionIds;
                            OldPendingValue = objLinkData.PendingValue;
                        }
                        else
                        {
                            lRefId = 0;
                            OldPendingValue = 0;
                        }

                        // Only the first DataLink with a matching RefId counts for each earlier
                        // link on a row.
                        for (iCounterRef = 0; iCounterRef < arrLinkData.Length; iCounterRef++)
                        {
                            if (lRefId == arrLinkData[iCounterRef].RefId)
                            {
                                // Check for the Edit Case
                                if (m_lstPrevLinks[iCounter].ID == m_iCurrentRow)
                                {
                                    // The edited line's own use is not deducted, so its earlier
                                    // quantity stays available while it is being edited.
                                    break;
                                }
                                else
                                {
                                    // Example: pending 100 and another line used 30 give 70, or
                                    // 130 with add-to-base. Several other lines add up, because
                                    // the same wrapper object is updated each time.
                                    if (m_bAddToBase)
                                    {
                                        objLinkData.PendingValue = OldPendingValue + arrLinkData[iCounterRef].UsedValue;
                                    }
                                    else
                                    {
                                        objLinkData.PendingValue = OldPendingValue - arrLinkData[iCounterRef].UsedValue;
                                    }
                                    // Assign the Data
                                    (objReportMatrix.ColumnData[iCounterRow].CellData as object[])[0] = objLinkData;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion
                    
                }
            }

            #endregion

            #region Remove Non Pendling List Had Zero Pending Value
            // Second pass: keep only rows with something pending, plus rows at zero or below that
            // the edited line links to, so they stay visible while it is edited.
            for (int i = 0; i < objReportMatrix.ColumnData.Length; i++)
            {
                tmpData = objReportMatrix.ColumnData[i].CellData;
                if (tmpData != null && (tmpData[0] is LinkLineData))
                {
                    objLinkData = (LinkLineData)tmpData[0];
                    // Example: pending 0 after deductions drops the row unless one of the edited
                    // line's DataLinks has that transaction id.
                    if (objLinkData.PendingValue > Zero)
                    {                            
                        lsthidden.Add(objReportMatrix.ColumnData[i]);

                    }
                    else
                    {
                        for (int j = 0; j < m_lstPrevLinks.Count; j++)
                        {
                            if (m_iCurrentRow == m_lstPrevLinks[j].ID)
                            {
                                arrLinkData = (DataLink[])m_lstPrevLinks[j].Tag;
                                for (int k = 0; k < arrLinkData.Length; k++)
                                {
                                    tmpData = objReportMatrix.ColumnData[i].CellData;
                                    if (tmpData != null && (tmpData[0] is LinkLineData))
                                    {
                                        objLinkData = (LinkLineData)tmpData[0];
                                        if (objLinkData.TransactionIds == arrLinkData[k].RefId)
                                        {
                                            lsthidden.Add(objReportMatrix.ColumnData[i]);
                                            break;

                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            #endregion

            if (lsthidden.Count > 0)
            {
                //Assigning the List to the Matrix
                objReportMatrix.ColumnData = lsthidden.ToArray();
            }
            else
            {
                // With no row left, the matrix ends up with an empty row array, so the grid gets
                // nothing to show.
                lsthidden = new List<LineData>();
                objReportMatrix.ColumnData = lsthidden.ToArray();
                return;
            }


           // Check for the PendingList Data
            for (int i = 0; i < objReportMatrix.ColumnData.Length; i++)
            {
                // Third pass: each row the edited line links to is selected in turn; each match
                // replaces the selection, so the last matching row ends up selected and current.
                for (int j = 0; j < m_lstPrevLinks.Count; j++)
                {
                    if (m_iCurrentRow == m_lstPrevLinks[j].ID)
                    {
                        arrLinkData = (DataLink[])m_lstPrevLinks[j].Tag;
                        for (int k = 0; k < arrLinkData.Length; k++)
                        {
                            tmpData = objReportMatrix.ColumnData[i].CellData;
                            if (tmpData != null && (tmpData[0] is LinkLineData))
                            {
                                objLinkData = (LinkLineData)tmpData[0];
                                if (objLinkData.TransactionIds == arrLinkData[k].RefId)
                                {
                                    fgPendingList.SelectedRowIndex = new int[] { i };
                                    m_iSelectedRowIndex = i;
                                    break;
                                }
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds grid rows, then stores each row's last two cells as (cell index, text) pairs in
        /// m_lstHiddenData; the indexes come from the matrix's column count, not from the grid.
        /// </summary>
        private void SetHiddenDataToGrid(ReportMatrix objReportMatrix)
        {
            int iCounter = 0;
            IDName obj;

            if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
            {
                fgPendingList.AddRows(objReportMatrix.ColumnData.Length);
                for (iCounter = 0; iCounter < objReportMatrix.ColumnData.Length; iCounter++)
                {
                    obj = new FControls.IDName();
                    obj.ID = objReportMatrix.Columns.Length - 2;
                    obj.Name = Convert.ToString(((object[])objReportMatrix.ColumnData[iCounter].CellData)[obj.ID]);
                    m_lstHiddenData.Add(obj);

                    obj = new FControls.IDName();
                    obj.ID = objReportMatrix.Columns.Length - 1;
                    obj.Name = Convert.ToString(((object[])objReportMatrix.ColumnData[iCounter].CellData)[obj.ID]);
                    m_lstHiddenData.Add(obj);
                }
            }
        }

        /// <summary>
        /// Moves the grid one page forward and clamps the page number to the last page before
        /// updating the label.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            int iRequestedPage = 0;
            fgPendingList.SetKeyEvent(Key.Next);
            iRequestedPage = m_iCurrentHeaderPage + 1;
            if (iRequestedPage >= m_iTotalPage)
            {
                iRequestedPage = m_iTotalPage - 1;
            }
            CheckPageNo(iRequestedPage);
        }

        /// <summary>
        /// Moves the grid one page back and clamps the page number at 0.
        /// </summary>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            int iRequestedPage = 0;
            fgPendingList.SetKeyEvent(Key.Prior);
            iRequestedPage = m_iCurrentHeaderPage - 1;
            if (iRequestedPage <= 0)
            {
                iRequestedPage = 0;
            }
            CheckPageNo(iRequestedPage);
        }

        /// <summary>
        /// Ceiling division of the row count by rows per page. Example: 23 rows at 10 per page give
        /// 2 full pages plus 1 for the remainder, so 3. If both the grid and the fallback report 0,
        /// the total is left unchanged.
        /// </summary>
        private void CalculatePage()
        {
            if (fgPendingList.RowsPerPage > 0 || m_RowsPerPage > 0)
            {
                m_RowsPerPage = fgPendingList.RowsPerPage == 0 ? m_RowsPerPage : fgPendingList.RowsPerPage;
                m_iTotalPage = m_HeaderDataLength / m_RowsPerPage;
                if (m_HeaderDataLength % m_RowsPerPage > 0)
                {
                    m_iTotalPage = m_iTotalPage + 1;
                }
            }
        }

        /// <summary>
        /// Recomputes the page total, stores the page and shows it one-based, for example "1 of 3"
        /// for page 0.
        /// </summary>
        private void CheckPageNo(int iCurrPage)
        {
            string strPageNo = null;

            CalculatePage();
            m_iCurrentHeaderPage = iCurrPage;
            strPageNo = string.Format("{0} of {1}", m_iCurrentHeaderPage + 1, m_iTotalPage);
            txtPageNo.Text = strPageNo;
        }

        /// <summary>
        /// Selects every row with the same voucher number as the current row, so a document with
        /// several lines can be picked at once. The search is run as an exact match and the earlier
        /// mode is restored afterwards. It still uses m_iSearchOn, so with one search column
        /// chosen, only that column is compared.
        /// </summary>
        private void btnSelDoc_Click(object sender, RoutedEventArgs e)
        {
            object[] arrValues = null;
            LinkLineData objLineData = null;
            int[] arrSelectedRows = null;
            if (fgPendingList.DataSource != null && fgPendingList.CurrentRowIndex > -1 && fgPendingList.CurrentRowIndex < ((Array)fgPendingList.DataSource).Length)
            {
                arrValues = ((Array)fgPendingList.DataSource).GetValue(fgPendingList.CurrentRowIndex) as object[];
                if (arrValues != null && (arrValues[0] is LinkLineData))
                {
                    objLineData = (LinkLineData)arrValues[0];
                    var temp = m_SearchTye;
                    m_SearchTye = SearchType.Exact;
                    arrSelectedRows = SearchInGrid(objLineData.VoucherNo);
                    m_SearchTye = temp;
                    
                    if (arrSelectedRows != null && arrSelectedRows.Length>0)
                    {
                        if (fgPendingList.SelectedRowIndex != null)
                        {
                            var lstRowIndexes = fgPendingList.SelectedRowIndex.ToList();
                            lstRowIndexes.AddRange(arrSelectedRows);
                            // New rows are merged with the existing selection, and duplicates are
                            // removed.
                            arrSelectedRows = lstRowIndexes.Distinct().ToArray();
                        }
                        fgPendingList.SelectedRowIndex = arrSelectedRows;
                        fgPendingList.CurrentRowIndex = arrSelectedRows[0];
                    }
                    fgPendingList.RefreshGrid();
                }
            }
        }

        /// <summary>
        /// Opens the refine dialog with the grid's columns and data; when it returns true, the grid
        /// is rebuilt with only the matching rows and the row count and page label are updated. The
        /// snapshot is taken from the current grid data, so repeated refines narrow the list
        /// further until a refresh restores it.
        /// </summary>
        private void btnRefine_Click(object sender, RoutedEventArgs e)
        {
            wndSearch wSearch = new wndSearch();
            // The Tag type of column 1 decides how every Tag is cast; the hidden column 0 has no
            // Tag and maps to field id 0.
            if(fgPendingList.Columns[1].Tag is _Column)
                wSearch.Columns = (from p in fgPendingList.Columns select new IdNamePair(p.Tag == null ? 0 : (p.Tag as _Column).FieldId, p.HeaderText, p.DataType)).ToArray();
            else
                wSearch.Columns = (from p in fgPendingList.Columns select new IdNamePair(p.Tag == null ? 0 : (p.Tag as ReportColumn).FieldId, p.HeaderText, p.DataType)).ToArray();
            wSearch.ReportData = fgPendingList.DataSource;
            Nullable<bool> result = wSearch.ShowDialog();
            if (result == true)
            {
                m_arrMainData = fgPendingList.DataSource;
                fgPendingList.DataSource = null;
                m_objOperator = wSearch.FindOption;
                SetSearchData(wSearch.SearchTexts, wSearch.CurrentColumn, this.m_objOperator);
                m_HeaderDataLength = fgPendingList.DataSource == null ? 0 : ((Array)fgPendingList.DataSource).Length;
                CheckPageNo(m_iCurrentHeaderPage);
                fgPendingList.RefreshGrid();
            }
        }

        /// <summary>
        /// A row matches when any search text compares true with the chosen operator, either in the
        /// chosen column or, when the column is 0, in any column from index 1 on. Matching rows are
        /// appended to the grid in their original order, and the current row returns to the first
        /// one.
        /// </summary>
        private void SetSearchData(string[] arrSearchText, int iCurrColumn, Operator objOperator)
        {
            int iCount = 0;
            int iColumnCount = 0;
            int iTextCount = 0;
            int iFillCount = 0;
            bool result = false;
            object[] arrTemp = null;
            if (m_arrMainData != null)
            {
                for (iCount = 0; iCount < m_arrMainData.Length; iCount++)
                {
                    result = false;
                    arrTemp = m_arrMainData[iCount] as object[];
                    if (iCurrColumn > 0)
                    {
                        for (iTextCount = 0; iTextCount < arrSearchText.Length; iTextCount++)
                        {
                            result = RDCommon.CompareValues(arrTemp[iCurrColumn], arrSearchText[iTextCount], objOperator);
                            if (result == true)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (iColumnCount = 1; iColumnCount < arrTemp.Length; iColumnCount++)
                        {
                            for (iTextCount = 0; iTextCount < arrSearchText.Length; iTextCount++)
                            {
                                result = RDCommon.CompareValues(arrTemp[iColumnCount], arrSearchText[iTextCount], objOperator);
                                if (result == true)
                                {
                                    break;
                                }
                            }
                            if (result == true)
                            {
                                break;
                            }
                        }
                    }
                    if (result == true)
                    {
                        fgPendingList.AddRows(1);
                        for (iColumnCount = 0; iColumnCount < arrTemp.Length; iColumnCount++)
                        {
                            fgPendingList.SetCellText(iFillCount, iColumnCount, arrTemp[iColumnCount]);
                        }
                        iFillCount++;
                    }
                }
                fgPendingList.CurrentRowIndex = 0;
            }
        }

        /// <summary>
        /// Restores the full list from the last fetched matrix without another server call, and
        /// clears the selection, the retained rows and the select-all caption.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            btnRetainSelection.IsEnabled = false;
            fgPendingList.DataSource = null;
            fgPendingList.SelectedRowIndex = new int[0];
            if (m_arrRetainSearch != null)
            {
                m_arrRetainSearch.Clear();
            }
            btnSelAll.Content = GlobalPref.GetResourceValueResx("btnSelectAll");
            SetCellText(m_objReportMatrix);
            m_HeaderDataLength = ((Array)fgPendingList.DataSource).Length;
            CheckPageNo(m_iCurrentHeaderPage);
            fgPendingList.RefreshGrid();
        }

        /// <summary>
        /// A header click (row -1) selects all rows unless all are already selected, in which case
        /// the empty list clears the selection. Clicking a row toggles it, and with Shift held the
        /// range between it and the first remaining selected row replaces the selection.
        /// </summary>
        private void fgPendingList_RowClick(object sender, RGrid.RowClickEventArgs e)
        {
            int iCount = 0;
            bool bFlag = false;
            List<int> lstSelectedIndexes = null;

            lstSelectedIndexes = new List<int>();
            //if all rows are selected then deselect all rows
            if (e.RowIndex == -1)
            {
                if (fgPendingList.SelectedRowIndex.Length != ((Array)fgPendingList.DataSource).Length)
                {
                    for (iCount = 0; iCount < ((Array)fgPendingList.DataSource).Length; iCount++)
                    {
                        lstSelectedIndexes.Add(iCount);
                    }
                }
            }
            else
            {
                lstSelectedIndexes.AddRange(this.fgPendingList.SelectedRowIndex);
                for (iCount = 0; iCount < lstSelectedIndexes.Count; iCount++)
                {
                    if (e.RowIndex == lstSelectedIndexes[iCount])
                    {
                        // A row that was already selected is removed, so a second click deselects
                        // it.
                        lstSelectedIndexes.RemoveAt(iCount);
                        bFlag = true;
                        break;
                    }
                }
                if (m_bShiftKeyDown && lstSelectedIndexes.Count > 0)
                {
                    // Example: selection {3}, Shift-click on 7 gives start 3 and end 7, so the
                    // selection becomes {3,4,5,6,7}.
                    int iStartIndex = e.RowIndex > lstSelectedIndexes[0] ? lstSelectedIndexes[0] : e.RowIndex;
                    int iEndIndex = e.RowIndex > lstSelectedIndexes[0] ? e.RowIndex : lstSelectedIndexes[0];
                    lstSelectedIndexes.Clear();
                    for (; iStartIndex <= iEndIndex; iStartIndex++)
                    {
                        lstSelectedIndexes.Add(iStartIndex);
                    }
                }
                // The clicked row is added only when the scan did not find it; after a Shift range
                // the list is longer than the scan, so the row is not added again. Example: {3}
                // then clicking 7 without Shift gives {3,7}.
                if (iCount >= lstSelectedIndexes.Count && !bFlag)
                    lstSelectedIndexes.Add(e.RowIndex);
            }
            fgPendingList.SelectedRowIndex = lstSelectedIndexes.ToArray();
            fgPendingList.RefreshGrid();
        }

        private void FPopupWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Shift or any other combination leaves the flag false, so only Shift alone turns
            // on range selection.
            m_bShiftKeyDown = Keyboard.Modifiers == ModifierKeys.Shift;
        }
	}
}
