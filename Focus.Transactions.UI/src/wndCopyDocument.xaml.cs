/*
 * Lets the user pick vouchers of a chosen type and hands their lines back to the caller, or, in
 * find-and-load mode, hands back one voucher number. The type's body fields define the body grid
 * columns and the advanced filter, while the report service pages vouchers into a header grid
 * under a report id that EndReport closes. Selecting header rows loads each voucher and turns its
 * Normal lines into rows through the recorded column indexes, optionally merging rows of the same
 * item. OK exposes the chosen lines, the header of the lowest selected row and a multi-document
 * flag through the public properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using Focus.Transactions.DataStructs;
using FControls;
using Focus.RD.DataStructs;
using Focus.Printing.UI;
using Focus.Conn;
using CTD = Focus.CoreMasters.DataStructs;
using LABBOOKING = Focus.Pos.BusinessObjects;
using System.Windows.Documents;
using Focus.Security.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Common.UI;
using Focus.Common;
using CompareWith = Focus.Common.DataStructs.CompareWith;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndCopyDocument.xaml
    /// </summary>
    public partial class wndCopyDocument : FPopupWindow
    {
        /// <summary>
        /// Set to true by btnOK_Click when the copied lines carry more than one distinct DocNo.
        /// Nothing in this class sets it back to false, so a caller reading it after the dialog
        /// closes sees true only after a copy from several documents.
        /// </summary>
        public bool IsCopiedFromDiffDocs
        {
            get
            {
                return m_bCopiedFromDiffDocs;
            }
            set
            {
                m_bCopiedFromDiffDocs = value;
            }
        }

        /// <summary>
        /// Holds the lines handed back after OK: the TransBody objects behind the selected body
        /// rows, or every loaded line when the body grid reports no selection. Their Links were
        /// cleared when they were loaded in m_gridHeader_RowSelectionChanged. In find-and-load mode
        /// it is not assigned.
        /// </summary>
        public TransBody[] TransBodyData
        {
            get { return objTransBody; }
            set { objTransBody = value; }
        }

        /// <summary>
        /// In find-and-load mode btnOK_Click stores the voucher number of the first selected header
        /// row here. FillCheckedGridCol writes each row's number into the same field as it walks
        /// the grid, so before OK it holds whatever that walk read last.
        /// </summary>
        public string VoucherNo
        {
            get { return m_strVoucherNo; }
            set { m_strVoucherNo = value; }
        }

        /// <summary>
        /// Mirrors the voucher type picked in ocVoucherType. ocVoucherType_SelectedIDChanged
        /// assigns it only after the body fields and header list have been rebuilt, and only for an
        /// ID above zero.
        /// </summary>
        public int VoucherType
        {
            get { return (m_strVoucherType); }
            set { m_strVoucherType = value; }
        }

        /// <summary>
        /// Header of the selected voucher whose header-grid row index is lowest.
        /// m_gridHeader_RowSelectionChanged replaces it, together with HeaderExtra and HeaderDocs,
        /// each time the selection is rebuilt. Example: rows 4 and 2 selected gives the header of
        /// the voucher in row 2.
        /// </summary>
        public TransHeader HeaderData
        {
            get
            {
                return m_objHeaderData;
            }
            set
            {
                m_objHeaderData = value;
            }
        }

        public IdNamePair[] HeaderExtra
        {
            get
            {
                return m_arrHeaderExtra;
            }
            set
            {
                m_arrHeaderExtra = value;
            }
        }

        public IdNamePair[] HeaderDocs { get; set; }

        /// <summary>
        /// Column 0 of the header grid; CreateHeaderGridColumn hides the column at this index.
        /// </summary>
        private const int SELECTROW = 0;
        private int m_iVoucherType;
        /// <summary>
        /// Body-row array indexes of particular fields, recorded while body columns are built; the
        /// constructor sets each to -1, which stays when the field is not in the layout.
        /// m_iItemCol, m_iQtyCol, m_iGrossCol and m_iRateCol drive the merging in LoadClubData and
        /// AddClubbedLines.
        /// </summary>
        private int m_iItemCol;
        private int m_iInvTagCol;
        private int m_iCodeCol;
        private int m_iBookCol;
        private int m_iUnitCol;
        private int m_iGrossCol;
        private int m_iQtyCol;
        private int m_iQtyInBase;
        private int m_iRateCol;
        private int m_iDebitCol;
        private int m_iCreditCol;
        private int m_iAmountCol;
        private int m_iBatchCol;
        private bool m_bInventory = false;
        private bool m_bNegative = false;
        /// <summary>
        /// Header-grid paging state: m_iCurrentPage is the zero-based page shown, m_lstPages lists
        /// the pages already written into the grid, m_iGoToPage is the target of a forward fetch,
        /// m_iLastPage is the page count worked out in SetDataToHeaderGrid, and m_bEndOfData turns
        /// true once the report service reports end of file.
        /// </summary>
        private int m_iCurrentPage = 0;
        private int m_iTotalRows;
        private int m_iGridRowsCount;
        /// <summary>
        /// After CreateBodyGridColumnId runs this equals the number of body fields; LoadBodyData
        /// sizes each row array to m_iSeq + 1.
        /// </summary>
        private int m_iSeq;
        private string m_strVoucherNo;
        private string m_strVoucherColName;
        private int m_strVoucherType;
        private bool m_bFindAndLoad;
        private List<Int32> m_lstPages = new List<int>();
        /// <summary>
        /// One HeaderData per loaded selected voucher, holding its body rows. m_lstTransBody holds
        /// the matching TransBody objects flattened in the same order, so the n-th body row counted
        /// across m_arrMainData is the n-th TransBody. m_lstBodyData holds the rows currently bound
        /// to the body grid, merged or not.
        /// </summary>
        private List<HeaderData> m_arrMainData = new List<HeaderData>();
        private List<object[]> m_lstBodyData = new List<object[]>();
        private List<TransBody> m_lstTransBody = new List<TransBody>();
        /// <summary>
        /// Ties each body field to the row-array index LoadBodyData writes its value to; rebuilt
        /// with the body columns.
        /// </summary>
        private List<CopyDocFields> m_arrFieldIndex;
        private List<int> m_lstScreenColIndex;
        private List<int> m_lstTagsColIndex;
        private List<string> m_lstVoucherNoBody;
        private List<string> m_lstVoucherNoHeader;
        private List<GridDataBuffer> m_arrGridDataBuffer;
        private GridFieldDetail m_objData;
        private TransHeader m_objHeaderData;
        private IdNamePair[] m_arrHeaderExtra;
        private VTTYPE iMaskedVoucherType;
        private Transaction m_objTrans;
        private TransBody[] objTransBody;
        private bool m_bCopiedFromDiffDocs;
        private bool m_bLoadOnce = false;
        private int m_iSearchOn = 0;
        private bool bInwards;
        private bool m_bSelectToggle = false;
        private int m_iLayoutId = 0;
        private int m_iGoToPage = 0;
        private int m_iLastPage = 0;
        /// <summary>
        /// Next header-grid row that SetCellText writes to. Pages are appended below rows already
        /// written, so it must go back to 0 whenever the header grid is emptied.
        /// </summary>
        private int m_iCurrentRowIndex = 0;
        private bool m_bEndOfData = false;
        /// <summary>
        /// Report request sent to the report service for every page; its UniqueId names the report
        /// that EndReport asks the service to end.
        /// </summary>
        private RepRecord m_objRec;
        private _Reports m_objColumnCustomize;
        private SearchType m_SearchTye = SearchType.Content;
        private IdNamePair[] m_arrDefualtFields;

        /// <summary>
        /// Filters chosen in wndFilter; GetInputData copies them into each new RepRecord.
        /// </summary>
        private _Filter[] m_arrFilters;
        private RGrid m_gridHeader;

        public wndCopyDocument()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// iVoucherType may carry bits beyond the base type; masking with BITWISE_VOUCHERTYPE gives
        /// the base type from which the inward flag is worked out.
        /// </summary>
        public wndCopyDocument(int iVoucherType, bool bFindAndLoad)
        {
            this.InitializeComponent();
            m_arrFieldIndex = new List<CopyDocFields>();
            // -1 marks each column index as not yet found until the body columns are built.
            m_iItemCol = m_iInvTagCol = m_iRateCol = m_iQtyCol = m_iQtyInBase = m_iGrossCol = m_iDebitCol = m_iCreditCol = m_iAmountCol = -1;
            m_iBookCol = m_iCodeCol = m_iUnitCol = m_iBatchCol = -1;
            this.m_iVoucherType = iVoucherType;
            m_lstVoucherNoBody = new List<string>();
            m_lstTagsColIndex = new List<int>();
            m_lstScreenColIndex = new List<int>();
            m_arrGridDataBuffer = new List<GridDataBuffer>();
            m_lstVoucherNoHeader = new List<string>();
            this.m_bFindAndLoad = bFindAndLoad;
            iMaskedVoucherType = (VTTYPE)(m_iVoucherType & (int)VTTYPE.BITWISE_VOUCHERTYPE);
            bInwards = FConvert.IsItInwardVoucher((int)iMaskedVoucherType);

            // The header grid is created in code and placed in the scroll viewer; its row click
            // and selection events drive the loading of body lines.
            m_gridHeader = new RGrid();
            m_gridHeader.ShowIntAsDateTime = true;
            m_gridHeader.RowClick += new RGrid.RowClickEventHandler(m_gridHeader_RowClick);
            m_gridHeader.RowSelectionChanged += new RGrid.RowSelectionChangedEventHandler(m_gridHeader_RowSelectionChanged);
            m_scrollViewer.Content = m_gridHeader;
        }

        /// <summary>
        /// Runs once per window (m_bLoadOnce): sets up the voucher-type picker, filters it by menu
        /// permission and by the kind of type being copied into, adjusts the view for find-and-load
        /// mode, and then loads the first list by calling the selection-change handler directly.
        /// </summary>
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bLoadOnce)
            {
                return;
            }

            m_bLoadOnce = true;

            ocVoucherType.OptionType = OptionControlType.PreloadPickList;
            // The picker is fed from the voucher table for the current company and language, shows
            // sName, is keyed by iVoucherType and starts on the type passed to the constructor
            // with no filter.
            ocVoucherType.TableView = FConvert.GetVoucherTable(CurrentData.get().CompanyId, CurrentData.get().LanguageId);
            ocVoucherType.DisplayColumn = "sName";
            ocVoucherType.PrimaryColumn = "iVoucherType";
            ocVoucherType.SelectedID = m_iVoucherType;
            ocVoucherType.Filter = string.Empty;

            // For a user id above 1 with a Menu property present, the picker is limited to the
            // type ids of menu entries whose MenuType is 1. Example: type ids 3 and 7 give the
            // filter iVoucherType IN (3,7).
            if (GlobalPref.iUserId > 1 && Application.Current.Properties["Menu"] != null)
            {

                string[] arrMenuIds = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.MenuType == 1).Select(p => p.TypeId.ToString()).ToArray();
                ocVoucherType.Filter = string.Format("iVoucherType IN ({0})", string.Join(",", arrMenuIds));
            }

            VTTYPE vttype = (VTTYPE)m_iVoucherType;
            // Inventory target types show the club option and restrict the picker to inventory
            // voucher types below; m_bNegative marks the return and credit note types.
            m_bInventory = (vttype == VTTYPE.SALES || vttype == VTTYPE.PURCHASE || vttype == VTTYPE.ADJUSTMENT || vttype == VTTYPE.DELINVOICE || vttype == VTTYPE.STOCKTRANSFER || vttype == VTTYPE.BOOKING || vttype == VTTYPE.PURC_ORDER || vttype == VTTYPE.SALESORDER || vttype == VTTYPE.QUOTATION);
            m_bNegative = (vttype == VTTYPE.SALESRETURN || vttype == VTTYPE.PURCHASERETURN || vttype == VTTYPE.CREDITNOTE);


            if (m_bInventory)
            {
                chkClubSimilarTrans.Visibility = Visibility.Visible;
                if (ocVoucherType.Filter != "")
                {
                    ocVoucherType.Filter += " AND bInventory = 1";
                }
                else
                    ocVoucherType.Filter = "bInventory = 1";
            }
            else if (m_iVoucherType == ((int)VTTYPE.III_DELIVERYCHALLAN | (int)VTTYPE.III_PURC_RETURN | (int)VTTYPE.III_SALESRETURN)
                || m_iVoucherType == ((int)VTTYPE.IV_DELIVERYCHALLAN_RETURN | (int)VTTYPE.IV_PURC_RETURN | (int)VTTYPE.IV_SALESRETURN))
            {
                // Reached when the type equals one of two exact combined flag values; the picker
                // then lists only types whose masked base type is III_DELIVERYCHALLAN or
                // IV_DELIVERYCHALLAN_RETURN.
                if (ocVoucherType.Filter != "")
                {
                    // The added OR is wrapped in parentheses, so the permission filter before it
                    // applies to both alternatives.
                    ocVoucherType.Filter += " AND ((iVoucherType & " + ((int)VTTYPE.BITWISE_VOUCHERTYPE).ToString() + ") = " + ((int)VTTYPE.III_DELIVERYCHALLAN).ToString() + " or " + "(iVoucherType & " + ((int)VTTYPE.BITWISE_VOUCHERTYPE).ToString() + ") = " + ((int)VTTYPE.IV_DELIVERYCHALLAN_RETURN).ToString() + ")";

                }
                else
                {
                    // With no permission filter in front, the OR expression is used as it stands,
                    // so no outer parentheses are added.
                    ocVoucherType.Filter = " (iVoucherType & " + ((int)VTTYPE.BITWISE_VOUCHERTYPE).ToString() + ") = " + ((int)VTTYPE.III_DELIVERYCHALLAN).ToString() + " or " + "(iVoucherType & " + ((int)VTTYPE.BITWISE_VOUCHERTYPE).ToString() + ") = " + ((int)VTTYPE.IV_DELIVERYCHALLAN_RETURN).ToString();
                }
            }
            // Find-and-load mode keeps only the header list: the club option, select-all, btnOk,
            // the type picker and the body group are hidden, and OK returns a voucher number
            // instead of lines.
            if (m_bFindAndLoad)
            {
                chkClubSimilarTrans.Visibility = Visibility.Hidden;
                btnSelectAll.Visibility = Visibility.Hidden;
                btnOk.Visibility = Visibility.Hidden;
                this.Title = "Find and Load";
                lblVoucherType.Visibility = Visibility.Hidden;
                ocVoucherType.Visibility = Visibility.Hidden;
                gbCopyDocumentData.Visibility = Visibility.Collapsed;
            }
            // Called with null arguments to load the field layout and the first page for the
            // starting type; the handler reads only ocVoucherType.
            ocVoucherType_SelectedIDChanged(null, null);
        }

        /// <summary>
        /// Resets search text, paging and the header grid, then rebuilds body columns and filter
        /// fields (LoadBodyFields) before the header list (LoadHeaderData), because body column
        /// indexes must exist before any voucher's lines are turned into rows. IDs of zero or below
        /// are ignored.
        /// </summary>
        private void ocVoucherType_SelectedIDChanged(object sender, OptionArgs o)
        {
            if (ocVoucherType.SelectedID > 0)
            {
                txtSearch.Text = string.Empty;

                m_bEndOfData = false;

                // Paging restarts at page 0 with no pages held, since the header grid is emptied
                // for the new type.
                m_iGoToPage = m_iCurrentPage = m_iCurrentRowIndex = 0;
                m_lstPages.Clear();

                m_gridHeader.DataSource = null;

                this.m_lstVoucherNoBody.Clear();
                LoadBodyFields();
                LoadHeaderData();
                this.VoucherType = ocVoucherType.SelectedID;
            }
        }

        /// <summary>
        /// Rebuilds m_lstBodyData from the loaded vouchers, merged by item when the box is checked,
        /// binds it to the body grid and writes each visible cell. Also called with null arguments
        /// from m_gridHeader_RowSelectionChanged once vouchers are loaded.
        /// </summary>
        private void chkClubSimilarTrans_Click(object sender, RoutedEventArgs e)
        {
            object[][] selectedGridData = LoadClubData(chkClubSimilarTrans.IsChecked == true);
            m_gridBody.DataSource = (object[])selectedGridData;

            for (int i = 0; i < selectedGridData.Length; i++)
            {
                for (int j = 0; j < selectedGridData[i].Length; j++)
                {
                    m_gridBody.CurrentRowIndex = i;
                    m_gridBody.CurrentColumnIndex = j;
                    // Columns missing from the grid or with zero width are not written; the row
                    // data stays in the DataSource either way.
                    if (m_gridBody.Columns.Count > j && m_gridBody.Columns[j].Width != 0)
                    {
                        m_gridBody.SetCellText(i, j, selectedGridData[i][j], true);
                    }
                }
            }

            m_gridBody.CurrentRowIndex = 0;
        }

        /// <summary>
        /// Grows the window to fit the advanced filter grid once a type is picked, and by a further
        /// 70 in find-and-load mode; collapsing the expander restores a fixed height of 500.
        /// </summary>
        private void m_expander_Expanded(object sender, RoutedEventArgs e)
        {
            m_expander.BorderThickness = new Thickness(1);

            if (ocVoucherType.SelectedID > 0)
            {
                this.Height = grdAdvancedFilter.ActualHeight + 150;
            }

            if (m_bFindAndLoad)
            {
                this.Height = this.ActualHeight + 70;
            }
        }

        private void m_expander_Collapsed(object sender, RoutedEventArgs e)
        {
            m_expander.BorderThickness = new Thickness(0);
            this.Height = 500;
        }

        /// <summary>
        /// Starts the list over: clears search text, paging, rows and the stored report id, calls
        /// EndReport, then fetches page 0 again with the existing m_objRec and its filters, with
        /// IsSelectAll set on the request.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Text = string.Empty;
            m_bEndOfData = false;
            m_objRec.IsSelectAll = true;
            m_gridHeader.CurrentRowIndex = m_iCurrentPage = m_iCurrentRowIndex = 0;
            m_lstPages.Clear();
            m_iGoToPage = 0;
            m_gridHeader.DataSource = null;
            m_objRec.UniqueId = null;
            EndReport();
            this.SetDataToHeaderGrid();
            this.m_gridHeader.CurrentRowIndex = m_iCurrentPage * m_objRec.RowsPerPage;
            txtpageNumber.Text = (m_iCurrentPage + 1).ToString();
        }

        /// <summary>
        /// Shared handler for the page buttons and the page box. The box is recognised by type and
        /// the buttons by the text of their TextBlock content: "9" goes to the first page, "3" back
        /// one, ":" to the last, "4" forward one. A page not yet in m_lstPages is then fetched, and
        /// the grid scrolls to that page's first row.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            string tag = string.Empty;
            if (sender is FTextBox)
            {
                tag = "txtPage";
            }
            else
            {
                tag = ((TextBlock)((ContentControl)sender).Content).Text;
            }

            switch (tag)
            {
                case "txtPage":
                    // Text in the page box that is not a number keeps the current page.
                    // Setting m_iGoToPage before clamping lets SetDataToHeaderGrid fetch forward
                    // up to the requested page.
                    int iPage;
                    if (int.TryParse(txtpageNumber.Text, out iPage)) m_iCurrentPage = iPage - 1;
                    m_iGoToPage = m_iCurrentPage;
                    if (m_iCurrentPage < 0) m_iCurrentPage = 0;
                    if (m_bEndOfData && m_iCurrentPage >= m_iLastPage) m_iCurrentPage = m_iLastPage;
                    break;
                case "9": m_iCurrentPage = 0; break;
                case "3":
                    // Back one page, never below page 0.
                    m_iCurrentPage--;
                    if (m_iCurrentPage < 0) m_iCurrentPage = 0;
                    break;
                // While more data remains, m_iGoToPage = Int32.MaxValue makes SetDataToHeaderGrid
                // fetch every remaining page with FetchAllData set; once the end is known the page
                // simply becomes m_iLastPage - 1 and is fetched only if it is not in m_lstPages.
                case ":":
                    if (m_iCurrentPage < 0) m_iCurrentPage = 0;
                    if (!m_bEndOfData)
                    {
                        m_iCurrentPage++;
                        m_iGoToPage = Int32.MaxValue;
                    }
                    else
                    {
                        m_iGoToPage = 0;
                        m_iCurrentPage = m_iLastPage - 1;
                    }
                    break;
                // Forward one page, held at the last page once the end is known. Example:
                // m_iLastPage 3 with current page 2 stays at 2.
                case "4":
                    m_iCurrentPage++;
                    if (m_bEndOfData && m_iCurrentPage >= m_iLastPage)
                    {
                        m_iCurrentPage = m_iLastPage - 1;
                    }
                    break;
            }

            // Pages already in m_lstPages are in the grid already, so only the scroll position
            // changes. Example: RowsPerPage 23 and page 2 scroll to row 46.
            if (!m_lstPages.Contains(m_iCurrentPage))
            {
                this.SetDataToHeaderGrid();
            }

            this.m_gridHeader.CurrentRowIndex = m_iCurrentPage * m_objRec.RowsPerPage;
            txtpageNumber.Text = (m_iCurrentPage + 1).ToString();
        }

        /// <summary>
        /// Builds the dialog result. In find-and-load mode only the voucher number of a selected
        /// header row is taken; otherwise the lines behind the selected body rows are collected, or
        /// all loaded lines when the body grid reports no selection. More than one distinct DocNo
        /// sets m_bCopiedFromDiffDocs, and the report is ended after DialogResult is set.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<TransBody> arrValidData = new List<TransBody>();
                List<string> voucherNoBody = new List<string>();
                if (m_bFindAndLoad)
                {
                    // Only the first selected index is used, even when several header rows are
                    // selected.
                    int[] iRowIndex = m_gridHeader.SelectedRowIndex;
                    if (iRowIndex != null && iRowIndex.Length > 0)
                    {
                        if (m_gridHeader.DataSource != null && ((object[])m_gridHeader.DataSource).Length > 0)
                        {
                            // Without a voucher-number column from the layout the default column
                            // name is used; GetColumnIndex returns 0 when no column matches that
                            // name.
                            if (string.IsNullOrEmpty(m_strVoucherColName))
                                m_strVoucherColName = "colVoucherNo";
                            m_strVoucherNo = Convert.ToString(m_gridHeader.GetCellText(iRowIndex[0], GetColumnIndex(m_strVoucherColName)));
                        }
                    }
                    else
                    {
                        // With no header row selected a message is shown and the dialog stays
                        // open.
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectVoucherType"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                else
                {
                    // An empty body grid shows a message and the dialog stays open.
                    if (m_gridBody.GridRows > 0)
                    {
                        if (m_gridBody.SelectedRowIndex != null)
                        {
                            // Repeated indexes are removed so a line is not copied twice.
                            int[] iRowIndex = m_gridBody.SelectedRowIndex.Distinct().ToArray();
                            if (iRowIndex != null)
                            {
                                for (int i = 0; i < iRowIndex.Length; i++)
                                {
                                    // Column 0 (DocNo) of a body row is taken as the voucher number.
                                    // Distinct numbers across the selected lines set
                                    // IsCopiedFromDiffDocs. When clubbing is on, grid rows are
                                    // merged rows, so the unmerged lines behind each one are copied.
                                    if (chkClubSimilarTrans.IsChecked == true)
                                    {
                                        AddClubbedLines(m_lstBodyData[iRowIndex[i]], arrValidData, voucherNoBody);
                                        continue;
                                    }
                                    // Unmerged rows match m_lstTransBody one to one, since both
                                    // lists are built from the same vouchers in the same order.
                                    voucherNoBody.Add(Convert.ToString(m_lstBodyData[iRowIndex[i]][0]));
                                    if (iRowIndex[i] <= m_lstBodyData.Count)
                                    {
                                        arrValidData.Add(m_lstTransBody[iRowIndex[i]]);
                                    }
                                }
                                this.TransBodyData = arrValidData.ToArray();
                            }
                        }
                        else
                        {
                            this.TransBodyData = m_lstTransBody.ToArray();
                        }
                    }
                    else
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectVoucherNo"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                // Example: lines from DocNo A1, A1 and B2 give two distinct numbers, so the flag
                // is set.
                if (voucherNoBody.Distinct().ToArray().Length > 1)
                {
                    m_bCopiedFromDiffDocs = true;
                }
                this.DialogResult = true;
                EndReport();
            }
            catch (Exception ex)
            {
                // An exception raised before DialogResult is set shows its message and leaves the
                // dialog open.
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds every unmerged line whose item matches the merged row, with its DocNo.
        /// </summary>
        private void AddClubbedLines(object[] arrMergedRow, List<TransBody> arrValidData, List<string> voucherNoBody)
        {
            // iLine counts lines across all vouchers in m_arrMainData order, which is the order of
            // m_lstTransBody, so it indexes the TransBody of each matching line. Items compare as
            // integers: a merged row for item 12 pulls in every loaded line whose item column
            // converts to 12, from any voucher, and each such line's DocNo feeds the
            // multi-document check.
            int iLine = 0;
            foreach (HeaderData hd in this.m_arrMainData)
            {
                // Stops at the first voucher without body rows, the same rule LoadClubData uses,
                // so both walks see the same lines.
                if (hd.BodyData == null)
                {
                    break;
                }
                for (int j = 0; j < hd.BodyData.Length; j++, iLine++)
                {
                    if (Convert.ToInt32(hd.BodyData[j][m_iItemCol]) == Convert.ToInt32(arrMergedRow[m_iItemCol]))
                    {
                        arrValidData.Add(m_lstTransBody[iLine]);
                        voucherNoBody.Add(Convert.ToString(hd.BodyData[j][0]));
                    }
                }
            }
        }

        /// <summary>
        /// Ends the report held by m_objRec before the window closes.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            EndReport();
            this.Close();
        }

        /// <summary>
        /// Asks the report service to end the report named by m_objRec.UniqueId. Any exception,
        /// including one from m_objRec not yet being set, is shown as a message rather than thrown,
        /// so callers such as btnOK_Click carry on.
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

        #region Header Grid Row Selection Functions

        /// <summary>
        /// Toggles the selection by hand. RowIndex -1 selects every row unless all are already
        /// selected, in which case the empty list clears the selection. Otherwise the clicked row
        /// is removed if selected or added if not. Example: selection {1,4} and a click on 4 gives
        /// {1}; a click on 2 gives {1,2}.
        /// </summary>
        void m_gridHeader_RowClick(object sender, FControls.RGrid.RowClickEventArgs e)
        {
            int i = 0;
            bool bFind = false;
            List<int> lstNumber = null;
            lstNumber = new List<int>();
            if (e.RowIndex == -1)
            {
                if (m_gridHeader.SelectedRowIndex.Length != ((object[])m_gridHeader.DataSource).Length)
                {
                    for (i = 0; i < ((object[])m_gridHeader.DataSource).Length; i++)
                    {
                        lstNumber.Add(i);
                    }
                }
            }
            else
            {
                lstNumber.AddRange(m_gridHeader.SelectedRowIndex);
                for (i = 0; i < lstNumber.Count; i++)
                {
                    if (e.RowIndex == lstNumber[i])
                    {
                        lstNumber.RemoveAt(i);
                        bFind = true;
                        break;
                    }
                }
                // The loop ends with i equal to the count only when no match was removed; bFind
                // makes that test explicit.
                if (i >= lstNumber.Count && bFind == false)
                {
                    lstNumber.Add(e.RowIndex);
                }
            }

            m_gridHeader.SelectedRowIndex = lstNumber.ToArray();
            m_gridHeader.RefreshGrid();
            // The new selection is pushed back and the change handler run directly so the body
            // grid follows the click.
            m_gridHeader_RowSelectionChanged(null, null);
        }

        /// <summary>
        /// In find-and-load mode only enables OK. Otherwise rebuilds the loaded data: each distinct
        /// selected row's voucher is loaded, its non-Normal rows dropped, its lines turned into
        /// rows by LoadBodyData and collected into m_lstTransBody with Links cleared. The header
        /// properties come from the lowest selected row, and the body grid is refilled through
        /// chkClubSimilarTrans_Click.
        /// </summary>
        void m_gridHeader_RowSelectionChanged(object sender, FControls.RGrid.RowSelectionChangedEventArgs e)
        {
            if (m_bFindAndLoad)
            {
                btnOK.IsEnabled = true;
                return;
            }

            this.m_arrMainData.Clear();
            // An empty selection clears the body grid and returns; m_arrMainData has already been
            // emptied at this point while m_lstTransBody is left as it was.
            if (m_gridHeader.SelectedRowIndex.Length == 0)
            {
                m_gridBody.DataSource = null;
                return;
            }
            this.m_lstTransBody.Clear();
            HeaderData hd = new HeaderData();
            int[] sHIndex = m_gridHeader.SelectedRowIndex;
            // Repeated indexes are removed so a voucher is loaded once; Min picks the row whose
            // voucher supplies HeaderData, HeaderExtra and HeaderDocs.
            int[] iUniqueRow = sHIndex.Distinct().ToArray();
            int iMinRow = iUniqueRow.Min();
            for (int i = 0; i < iUniqueRow.Length; i++)
            {
                if (((object[])m_gridHeader.DataSource) != null)
                {
                    hd = new HeaderData();

                    // The voucher number is read from the colVoucherNo column; rows with an empty
                    // number load nothing.
                    hd.VoucherNo = Convert.ToString(m_gridHeader.GetCellText(iUniqueRow[i], GetColumnIndex("colVoucherNo")));
                    hd.Status = true;
                    if (!string.IsNullOrEmpty(hd.VoucherNo))
                    {
                        // Each voucher is loaded again through General.LoadVoucher on every
                        // selection change for the type in the picker.
                        m_objTrans = General.LoadVoucher(ocVoucherType.SelectedID, hd.VoucherNo, -1, true);

                        // Only Normal rows are kept, so LoadBodyData and m_lstTransBody work on
                        // the same lines in the same order.
                        m_objTrans.BodyData = m_objTrans.BodyData.Where(p => p.RowType == _RowType.Normal).ToArray();

                        if (m_objTrans.Header.HeaderId > 0)
                        {
                            // For a saved header, with an id above zero, the transaction service
                            // is asked to populate its header details.
                            GlobalPref.CallServeRequest(new object[] { TransMethods.PopulateHeaderDetails, m_objTrans.Header.HeaderId });
                        }

                        if (iUniqueRow[i] == iMinRow)
                        {
                            this.m_objHeaderData = m_objTrans.Header;
                            this.m_arrHeaderExtra = m_objTrans.HeaderExtra;
                            this.HeaderDocs = m_objTrans.HeaderDocs;

                        }
                        hd.BodyData = LoadBodyData(m_objTrans);
                        this.m_arrMainData.Add(hd);
                        if (m_objTrans.BodyData != null)
                        {
                            for (int j = 0; j < m_objTrans.BodyData.Length; j++)
                            {
                                // Links are cleared on each line before it is kept for copying.
                                m_objTrans.BodyData[j].Links = null;
                                m_lstTransBody.Add(m_objTrans.BodyData[j]);
                            }
                        }
                    }
                }
            }

            // The body grid is refilled with the current club setting; the handler ignores its
            // arguments.
            chkClubSimilarTrans_Click(null, null);
        }

        /// <summary>
        /// Returns the position in m_arrMainData of the loaded voucher with this number, or -1.
        /// Example: loaded A1 and B2, asked for B2, gives 1.
        /// </summary>
        private int IsVoucherLoaded(string strVoucherNo)
        {
            int i = 0;
            foreach (HeaderData item in this.m_arrMainData)
            {
                if (item.VoucherNo == strVoucherNo)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Builds the advanced filter field list: two fixed date fields first with ids -1 and -2,
        /// then one entry per voucher field with a control chosen from its data type, then drops
        /// entries whose Id repeats and renames clashing names before binding to grdAdvancedFilter.
        /// Exceptions show a message and leave the grid unbound.
        /// </summary>
        public void BindAdvFilterGrid(VWVoucherFields[] arrFields)
        {
            try
            {
                // Sized to the field count plus the two date entries at positions 0 and 1; field j
                // goes to position j + 2.
                FilterClass.DynamicFilterFields[] filterfields = new FilterClass.DynamicFilterFields[arrFields.Length + 2];
                filterfields[0] = new FilterClass.DynamicFilterFields { FieldName = "dtpStartDate", FieldHeader = "Starting Date", Id = -1, IsDefault = true, ControlType = FilterClass.FilterControlType.FDateTime };
                filterfields[1] = new FilterClass.DynamicFilterFields { FieldName = "dtpEndDate", FieldHeader = "End Date", Id = -2, IsDefault = true, ControlType = FilterClass.FilterControlType.FDateTime };

                for (int i = 2, j = 0; i < filterfields.Length; i++, j++)
                {
                    filterfields[i] = new FilterClass.DynamicFilterFields();
                    // Fields of master types above Ledger get a combined Id with the field id in
                    // the upper 16 bits and the master type id in the lower. Example: field id 3
                    // with master type id m gives (3 << 16) | m, which is 196608 + m for m below
                    // 65536.
                    if (arrFields[j].iMasterTypeId > (int)MasterTypes.Ledger)
                    {
                        filterfields[i].Id = (arrFields[j].iFieldId << 16) | arrFields[j].iMasterTypeId;
                    }
                    else
                    {
                        filterfields[i].Id = (arrFields[j].iFieldId);
                    }
                    // Names holding L- lose that marker; other names go through
                    // FConvert.GetValidName. An empty caption falls back to the field name.
                    filterfields[i].FieldName = arrFields[j].sFieldName.Contains("L-") ? arrFields[j].sFieldName.Replace("L-", "") : FConvert.GetValidName(arrFields[j].sFieldName);
                    filterfields[i].FieldHeader = (arrFields[j].sCaption.Length == 0) ? filterfields[i].FieldName : arrFields[j].sCaption;
                    filterfields[i].MasterDataType = (MasterDataType)arrFields[j].iDataTypeId;
                    // Every field except Time is marked as a default filter field.
                    if (filterfields[i].FieldName == "Time")
                    {
                        filterfields[i].IsDefault = false;
                    }
                    else
                    {
                        filterfields[i].IsDefault = true;
                    }
                    switch (arrFields[j].iDataTypeId)
                    {
                        case (int)MasterDataType.OptionControl:
                            filterfields[i].ControlType = FilterClass.FilterControlType.FOptionControl;
                            filterfields[i].OptionControlSettings = new FilterClass.OptionControlDet();
                            if (arrFields[j].iMasterTypeId > 0)
                            {
                                filterfields[i].OptionControlSettings.OptionType = OptionControlType.LookupPanel;
                                filterfields[i].OptionControlSettings.MasterTypeId = arrFields[j].iMasterTypeId;
                            }
                            else
                            {
                                switch ((VTFIELDID)arrFields[j].iFieldId)
                                {
                                    case (VTFIELDID.FLD_CURRENCY):
                                        filterfields[i].OptionControlSettings.OptionType = OptionControlType.PreloadPickList;
                                        filterfields[i].OptionControlSettings.TableOrViewName = "mCore_Currency";
                                        filterfields[i].OptionControlSettings.PrimaryColumn = "iCurrencyId";
                                        filterfields[i].OptionControlSettings.DisplayColumn = "sName";
                                        break;
                                    case (VTFIELDID.FLD_UNIT):
                                        filterfields[i].OptionControlSettings.OptionType = OptionControlType.PreloadPickList;
                                        filterfields[i].OptionControlSettings.TableOrViewName = "mCore_Units";
                                        filterfields[i].OptionControlSettings.PrimaryColumn = "iMasterId";
                                        filterfields[i].OptionControlSettings.DisplayColumn = "sName";
                                        break;
                                }
                            }
                            break;
                        case (int)MasterDataType.Date:
                            filterfields[i].ControlType = FilterClass.FilterControlType.FDateTime;
                            break;
                        case (int)MasterDataType.Boolean:
                            filterfields[i].ControlType = FilterClass.FilterControlType.FComboBox;
                            break;
                        case (int)MasterDataType.Integer:
                            filterfields[i].TextboxSettings = new FilterClass.TextBoxDet();
                            filterfields[i].ControlType = FilterClass.FilterControlType.FTextBox;
                            filterfields[i].TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Numbers;
                            filterfields[i].TextboxSettings.WaterMark = "Enter Number Only";
                            break;
                        case (int)MasterDataType.Number:
                            filterfields[i].TextboxSettings = new FilterClass.TextBoxDet();
                            filterfields[i].ControlType = FilterClass.FilterControlType.FTextBox;
                            filterfields[i].TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Numbers;
                            filterfields[i].TextboxSettings.WaterMark = "Enter Number Only";
                            break;
                        case (int)MasterDataType.Dropdown:
                            // sDefaultValue holds id,name pairs: "1,Open,2,Closed" yields (1,Open)
                            // and (2,Closed). A pair whose id text is empty is skipped and its
                            // slot in the array stays null.
                            string[] arrCaption = arrFields[j].sDefaultValue.Split(',');
                            IdNamePair[] dropdownData = new IdNamePair[arrCaption.Length / 2];
                            int idxCaption = 0;
                            int idxData = 0;
                            for (; idxCaption < arrCaption.Length; idxCaption += 2)
                            {
                                if (arrCaption[idxCaption].Length > 0)
                                {
                                    dropdownData[idxData++] = new IdNamePair(Convert.ToInt32(arrCaption[idxCaption]), arrCaption[idxCaption + 1]);
                                }
                            }
                            filterfields[i].ComboBoxSettings = new FilterClass.ComboboxDet();
                            filterfields[i].ComboBoxSettings.ComboItemSource = dropdownData;
                            break;
                        case (int)MasterDataType.ComboBox:
                            // ComboBox values are a plain comma list and each item's id is its
                            // position: "Low,High" gives (0,Low) and (1,High).
                            string[] arrCaption1 = arrFields[j].sDefaultValue.Split(',');
                            filterfields[i].ComboBoxSettings = new FilterClass.ComboboxDet();
                            filterfields[i].ComboBoxSettings.ComboItemSource = new IdNamePair[arrCaption1.Length];
                            for (int k = 0; k < arrCaption1.Length; k++)
                            {
                                filterfields[i].ComboBoxSettings.ComboItemSource[k] = new IdNamePair(k, arrCaption1[k]);
                            }
                            break;
                        case (int)MasterDataType.CheckBox:
                            filterfields[i].ControlType = FilterClass.FilterControlType.FCheckBox;
                            break;
                        default:
                            filterfields[i].TextboxSettings = new FilterClass.TextBoxDet();
                            filterfields[i].ControlType = FilterClass.FilterControlType.FTextBox;
                            filterfields[i].TextboxSettings.TextBoxType = FTextBox.FTextBoxType.Normal;
                            filterfields[i].TextboxSettings.WaterMark = " ";
                            break;
                    }
                }

                List<FilterClass.DynamicFilterFields> fields = new List<FilterClass.DynamicFilterFields>();
                if (filterfields != null)
                {
                    // Compares every pair of entries. An entry is kept only if no other entry has
                    // its Id, so both entries of a repeated Id are left out. When Ids differ but
                    // names match, the other entry gets its index appended: fields named Amount at
                    // positions 4 and 6 become Amount and Amount6 when j is 4.
                    for (int j = 0; j < filterfields.Length; j++)
                    {
                        bool bDupKey = false;
                        for (int i = 0; i < filterfields.Length; i++)
                        {
                            if (j != i && filterfields[j].Id == filterfields[i].Id)
                            {
                                bDupKey = true;
                            }
                            else if (j != i && filterfields[j].FieldName == filterfields[i].FieldName)
                            {
                                filterfields[i].FieldName = filterfields[i].FieldName + i.ToString();
                            }
                        }
                        if (!bDupKey)
                        {
                            fields.Add(filterfields[j]);
                        }
                    }
                }
                grdAdvancedFilter.FilterDataSource = fields.ToArray();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Appends each current header row's voucher number to m_lstVoucherNoHeader, then binds
        /// objData.GridValue as the new data and writes every cell of it, setting the current row
        /// and column before each write. Exceptions show a message.
        /// </summary>
        private void FillCheckedGridCol(GridFieldDetail objData)
        {
            try
            {
                for (int i = 0; i < ((object[])m_gridHeader.DataSource).Length; i++)
                {
                    m_strVoucherNo = Convert.ToString(m_gridHeader.GetCellText(i, GetColumnIndex("colVoucherNo")));
                    this.m_lstVoucherNoHeader.Add(m_strVoucherNo);
                }

                m_gridHeader.DataSource = (object[][])objData.GridValue;
                if ((object[][])objData.GridValue != null)
                {
                    m_gridHeader.GridRows = ((object[][])objData.GridValue).Length;
                    for (int row = 0; row < ((object[][])objData.GridValue).Length; row++)
                    {
                        for (int col = 0; col < ((object[][])objData.GridValue)[row].Length; col++)
                        {
                            m_gridHeader.CurrentRowIndex = row;
                            m_gridHeader.CurrentColumnIndex = col;
                            m_gridHeader.SetCellText(row, col, ((object[][])objData.GridValue)[row][col]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds a string column of width 100 named col plus the header text without spaces, so "Doc
        /// Date" gives colDocDate. Column 0 is hidden, and so is column 9 for booking, purchase
        /// order, sales order and quotation types or column 7 for other types, judged on the masked
        /// voucher type.
        /// </summary>
        private void CreateHeaderGridColumn(int iColumnIndex, string strHeaderText)
        {
            try
            {
                FControls.ColumnDetails objColumn = new FControls.ColumnDetails();
                objColumn.HeaderText = strHeaderText;
                objColumn.Name = "col" + (strHeaderText).Replace(" ", "");
                objColumn.DataType = MasterDataType.String;
                objColumn.Width = 100;

                short iMaskedVochertype = Convert.ToInt16(((short)m_iVoucherType) & Convert.ToUInt16(VTTYPE.BITWISE_VOUCHERTYPE));
                bool bIsBook = ((VTTYPE)iMaskedVochertype == VTTYPE.BOOKING || (VTTYPE)iMaskedVochertype == VTTYPE.PURC_ORDER || (VTTYPE)iMaskedVochertype == VTTYPE.SALESORDER || (VTTYPE)iMaskedVochertype == VTTYPE.QUOTATION);
                int j = 0;
                if (bIsBook)
                {
                    j = 9;
                }
                else
                {
                    j = 7;
                }

                if (iColumnIndex == SELECTROW || iColumnIndex == j)
                {
                    objColumn.Hidden = true;
                }
                m_gridHeader.Columns.Add(objColumn);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prepares the header list for the current type: resets paging, sizes m_iGridRowsCount
        /// from the grid height, and when m_objData holds rows buffers them and adds a leading
        /// hidden column. It then hands over to CreateHeaderFieldGrid(true), which builds the
        /// report columns and may fetch the first page.
        /// </summary>
        private void LoadHeaderData()
        {
            this.m_lstPages.Clear();
            grdFilter.Visibility = Visibility.Visible;
            m_iVoucherType = ocVoucherType.SelectedID > 0 ? ocVoucherType.SelectedID : m_iVoucherType;

            try
            {
                GridDataBuffer objGridBuffer = new GridDataBuffer();

                if (grdAdvancedFilter.AdvanceFilterQuery != null)
                {
                    grdAdvancedFilter.AdvanceFilterQuery.Where(p => p.FieldId >= 0).ToArray();
                }

                m_iCurrentPage = 0;
                // Rows of Row_Height are fitted into Height less 30, rounded up, and one is taken
                // off afterwards. Example: Height 330 and Row_Height 25 give 300 / 25 = 12 with no
                // remainder, so 12, then 11.
                if (m_iGridRowsCount == 0)
                {
                    m_iGridRowsCount = (int)((m_gridHeader.Height - 30.0) / m_gridHeader.Row_Height) + (((m_gridHeader.Height - 30.0) % m_gridHeader.Row_Height) == 0.00 ? 0 : 1);
                }
                m_iGridRowsCount--;
                m_iTotalRows = 0;

                // Rows buffered in m_objData add a grid column at the front: a hidden SelectAll
                // checkbox column normally, or a hidden zero-width HeaderId column in
                // find-and-load mode. An entry named error in the first field shows that field's
                // header text.
                if (m_objData != null && m_objData.objGridValue != null && ((object[][])m_objData.objGridValue).Length != 0)
                {
                    grdButtons.Visibility = Visibility.Visible;
                    if (m_objData.GridField[0].FieldName == "error")
                    {
                        FMessageBox.Show(m_objData.GridField[0].HeaderText);
                    }
                    objGridBuffer.arrGridFieldDetail = this.m_objData;
                    objGridBuffer.iPageIndex = 0;
                    m_arrGridDataBuffer.Add(objGridBuffer);
                    m_gridHeader.Columns.Clear();
                    if (!m_bFindAndLoad)
                    {
                        FControls.ColumnDetails objColumn = new FControls.ColumnDetails();
                        objColumn.HeaderText = "All";
                        objColumn.DataType = MasterDataType.Boolean;
                        objColumn.Name = "SelectAll";
                        objColumn.Hidden = true;
                        objColumn.Width = 80;
                        m_gridHeader.Columns.Add(objColumn);
                    }
                    else
                    {
                        FControls.ColumnDetails objColumn = new FControls.ColumnDetails();
                        objColumn.Name = "HeaderId";
                        objColumn.Hidden = true;
                        objColumn.Width = 0;
                        m_gridHeader.Columns.Add(objColumn);
                    }
                    m_gridHeader.CurrentRowIndex = 0;

                    txtpageNumber.Text = (m_iCurrentPage + 1).ToString();
                }
                else
                {
                    m_gridHeader.DataSource = null;
                }
                CreateHeaderFieldGrid(true);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fetches one page of vouchers from the transaction service with the advanced filter,
        /// sizing the page from ActualHeight the same way LoadHeaderData sizes it from Height. The
        /// returned Status becomes m_iTotalRows and is sent back on the next call. Positive integer
        /// dates become calendar text, then rows go to the grid through FillCheckedGridCol, or
        /// directly in find-and-load mode.
        /// </summary>
        private void FillHeaderGridData(int iPageNumber)
        {
            try
            {
                GridDataBuffer objGridBuffer = new GridDataBuffer();
                AdvanceFilterQuery[] lstArrQuery = grdAdvancedFilter.AdvanceFilterQuery;

                m_iGridRowsCount = (int)((m_gridHeader.ActualHeight - 30.0) / m_gridHeader.Row_Height) + (((m_gridHeader.ActualHeight - 30.0) % m_gridHeader.Row_Height) == 0.00 ? 0 : 1);
                m_iGridRowsCount--;
                // Sends the page number, row count, voucher type (m_iVoucherType when the picker
                // holds -1), the running total and the filter query.
                Output objOut = (Output)GlobalPref.CallServeRequest(new object[] { TransMethods.GetIdVouchers, iPageNumber, m_iGridRowsCount, ocVoucherType.SelectedID == -1 ? m_iVoucherType : ocVoucherType.SelectedID, m_iTotalRows, lstArrQuery });
                objGridBuffer.arrGridFieldDetail = (GridFieldDetail)objOut.ReturnData;
                m_iTotalRows = (int)objOut.Status;

                if (!m_bFindAndLoad)
                {
                    // Outside find-and-load mode an empty page returns at once, leaving the grid
                    // and buffer as they were.
                    if (((object[][])objGridBuffer.arrGridFieldDetail.GridValue).Length == 0)
                        return;
                }

                if (objGridBuffer != null)
                {
                    objGridBuffer.iPageIndex = iPageNumber;
                    m_arrGridDataBuffer.Add(objGridBuffer);
                }

                int i = 0, row;
                int iColStart = (m_bFindAndLoad) ? 0 : 1;
                for (i = 0; i < objGridBuffer.arrGridFieldDetail.GridField.Length; i++)
                {
                    if (objGridBuffer.arrGridFieldDetail.GridField[i].DataType == MasterDataType.Date)
                    {
                        for (row = 0; row < ((object[][])objGridBuffer.arrGridFieldDetail.GridValue).Length; row++)
                        {
                            // Empty date cells convert as 0 and are left unchanged; only positive
                            // values become Date text in GlobalPref.CalType.
                            int iDate = Convert.ToInt32(((object[][])objGridBuffer.arrGridFieldDetail.GridValue)[row][i].ToString().Length > 0 ? ((object[][])objGridBuffer.arrGridFieldDetail.GridValue)[row][i] : 0);
                            if (iDate > 0)
                            {
                                ((object[][])objGridBuffer.arrGridFieldDetail.GridValue)[row][i] = (iDate > 0) ? new Date(iDate, GlobalPref.CalType).ToString() : new Date().GetToday(GlobalPref.CalType).ToString();
                            }
                        }
                    }
                }
                if (!m_bFindAndLoad)
                {
                    FillCheckedGridCol(objGridBuffer.arrGridFieldDetail);
                }
                else
                {
                    // Find-and-load mode writes the rows directly, without the voucher-number pass
                    // of FillCheckedGridCol.
                    m_gridHeader.DataSource = (object[][])objGridBuffer.arrGridFieldDetail.GridValue;
                    if ((object[][])objGridBuffer.arrGridFieldDetail.GridValue != null)
                    {
                        m_gridHeader.GridRows = ((object[][])objGridBuffer.arrGridFieldDetail.GridValue).Length;
                        for (row = 0; row < ((object[][])objGridBuffer.arrGridFieldDetail.GridValue).Length; row++)
                        {
                            for (int col = 0; col < ((object[][])objGridBuffer.arrGridFieldDetail.GridValue)[row].Length; col++)
                            {
                                m_gridHeader.CurrentRowIndex = row;
                                m_gridHeader.CurrentColumnIndex = col;
                                m_gridHeader.SetCellText(row, col, ((object[][])objGridBuffer.arrGridFieldDetail.GridValue)[row][col]);
                            }
                        }
                    }
                }
                m_gridHeader.CurrentRowIndex = 0;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the body grid columns for the fields flagged bBody, after a hidden DocNo column
        /// that body rows fill at index 0. For each field it records a CopyDocFields entry whose
        /// ColumnIndex is the grid's column count just before that field's column is added, which
        /// LoadBodyData uses as the row-array index, and it notes the item, gross, quantity and
        /// rate columns used when merging. All field columns are read-only and sortable.
        /// </summary>
        private void CreateBodyGridColumnId(VWVoucherFields[] arrFields, GridCustomizationHeader[] arrCustomization)
        {
            this.m_lstTagsColIndex.Clear();
            this.m_lstScreenColIndex.Clear();
            this.m_arrFieldIndex.Clear();
            this.m_iSeq = 0;
            CopyDocFields objFieldData = null;
            try
            {
                if (m_gridBody.Columns.Count > 0)
                    m_gridBody.Columns.Clear();
                VWVoucherFields[] arrMainFields = arrFields.Where(p => p.bBody).ToArray();
                FControls.GridColumnDetails objColDet = new FControls.GridColumnDetails();
                objColDet.Hidden = true;
                objColDet.DataType = ColumnDataType.Others;
                objColDet.Name = "DocNo";
                objColDet.Sort = true;
                objColDet.ArrayIndex = this.m_iSeq;
                m_iSeq += 1;
                m_gridBody.AddColumnToGrid(objColDet);
                for (int i = 0; i < arrMainFields.Length; i++)
                {
                    objColDet = new FControls.GridColumnDetails();
                    objColDet.ReadOnly = true;
                    switch ((MasterDataType)arrMainFields[i].iDataTypeId)
                    {
                        case (MasterDataType.OptionControl):
                            objColDet.ColumnType = GridColumnType.Lookup;
                            if (arrMainFields[i].iMasterTypeId > 0)
                            {
                                objColDet.MasterTypeId = arrMainFields[i].iMasterTypeId;
                                objColDet.OptType = OptionControlType.LookupPanel;
                                objColDet.Sort = true;
                            }
                            else
                            {
                                switch ((VTFIELDID)arrMainFields[i].iFieldId)
                                {
                                    case (VTFIELDID.FLD_CURRENCY):
                                        objColDet.OptType = OptionControlType.PreloadPickList;
                                        objColDet.TableView = "mCore_Currency";
                                        objColDet.PrimaryColumn = "iCurrencyId";
                                        objColDet.DisplayColumn = "sName";
                                        objColDet.Sort = true;
                                        break;

                                    case (VTFIELDID.FLD_UNIT):
                                        // Unit fields without a master type become integer
                                        // drop-down columns here.
                                        objColDet.ColumnType = GridColumnType.DropDown;
                                        objColDet.DataType = ColumnDataType.Integer;
                                        objColDet.Sort = true;
                                        break;
                                }
                            }
                            if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_PRODUCT)
                            {
                                this.m_iItemCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_CODE)
                            {
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_BOOK)
                            {
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_UNIT)
                            {
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_INVTAG)
                            {
                                // The inventory tag column takes its caption from CurrentData's
                                // InvTagName.
                                arrMainFields[i].sCaption = CurrentData.get().InvTagName;
                            }
                            else if (objColDet.MasterTypeId > 0)
                            {
                                // Other master-typed lookups are recorded by their position i
                                // among body fields, not by grid column.
                                this.m_lstTagsColIndex.Add(i);
                            }
                            objColDet.Width = 150d;
                            objColDet.Sort = true;
                            break;

                        case MasterDataType.Boolean:
                            objColDet.ColumnType = GridColumnType.CheckBox;
                            objColDet.Sort = true;
                            objColDet.DataType = ColumnDataType.Boolean;
                            break;

                        case MasterDataType.Date:
                            objColDet.ColumnType = GridColumnType.DateTime;
                            objColDet.DataType = ColumnDataType.Date;
                            objColDet.Sort = true;
                            break;

                        case MasterDataType.Number:
                            objColDet.ColumnType = GridColumnType.Text;
                            objColDet.DataType = ColumnDataType.MoneyPositive;
                            objColDet.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                            objColDet.Width = 80d;
                            objColDet.ColumnAlignment = ColumnAlignment.Right;
                            objColDet.ShowTotal = true;
                            objColDet.Sort = true;
                            switch ((VTFIELDID)arrMainFields[i].iFieldId)
                            {
                                case (VTFIELDID.FLD_GROSSAMT):
                                    this.m_iGrossCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    break;
                                case (VTFIELDID.FLD_QTY):
                                    this.m_iQtyCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    break;
                                case (VTFIELDID.FLD_QTYINBASE):
                                    break;
                                case (VTFIELDID.FLD_RATE):
                                    this.m_iRateCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    // Rate is the one number field whose column shows no total.
                                    objColDet.ShowTotal = false;
                                    objColDet.Sort = true;
                                    break;
                                case (VTFIELDID.FLD_DEBIT):
                                    break;
                                case (VTFIELDID.FLD_CREDIT):
                                    break;
                                case (VTFIELDID.FLD_AMOUNT):
                                    break;
                                case (VTFIELDID.FLD_FOREIGNAMOUNT):
                                    break;
                            }
                            // Fields carrying the FLD_NET bit are also listed in
                            // m_lstScreenColIndex by column index.
                            if ((arrMainFields[i].iFieldId & (int)VTFIELDID.FLD_NET) > 0)
                            {
                                this.m_lstScreenColIndex.Add(Convert.ToInt16(m_gridBody.Columns.Count));
                            }
                            break;

                        case MasterDataType.Integer:
                            objColDet.ColumnType = GridColumnType.Text;
                            objColDet.DataType = ColumnDataType.Integer;
                            objColDet.Sort = true;
                            break;

                        case MasterDataType.Dropdown:
                            objColDet.ColumnType = GridColumnType.ComboBox;
                            objColDet.DataType = ColumnDataType.Integer;
                            objColDet.Sort = true;
                            // sDefaultValue is read as id,name pairs, so "1,Open,2,Closed" gives
                            // entries with ids 1 and 2; a value with fewer than two parts gives an
                            // empty list and the loop is skipped.
                            string[] arrCaption = arrMainFields[i].sDefaultValue.Split(',');
                            IdNamePair[] dataSource = new IdNamePair[arrCaption.Length / 2];
                            if (dataSource.Length != 0)
                            {
                                int j = 0;
                                int k = 0;
                                for (; j < arrCaption.Length; j += 2)
                                {
                                    dataSource[k++] = new IdNamePair(Convert.ToInt32(arrCaption[j]), arrCaption[j + 1]);
                                }
                            }
                            objColDet.ComboDataSource = (object[])dataSource;
                            objColDet.DisplayMember = "Name";
                            objColDet.ValueMember = "ID";
                            break;

                        case MasterDataType.ComboBox:
                            {
                                objColDet.ColumnType = GridColumnType.ComboBox;
                                objColDet.DataType = ColumnDataType.String;
                                objColDet.Sort = true;
                                string[] arrCaption1 = arrMainFields[i].sDefaultValue.Split(',');
                                objColDet.ComboDataSource = (string[])arrCaption1;
                                break;
                            }

                        case MasterDataType.CheckBox:
                            objColDet.ColumnType = GridColumnType.CheckBox;
                            objColDet.Sort = true;
                            break;

                        default:
                            // Among text fields, a read-only description becomes a label, batch is
                            // always a label, and every other field becomes a lookup column.
                            if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_DESC)
                            {
                                if (arrMainFields[i].bReadOnly)
                                {
                                    objColDet.ColumnType = GridColumnType.Label;
                                }
                                objColDet.Sort = true;
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_BATCH)
                            {
                                objColDet.ColumnType = GridColumnType.Label;
                                objColDet.Sort = true;
                            }
                            else
                            {
                                objColDet.ColumnType = GridColumnType.Lookup;
                                objColDet.Sort = true;
                            }
                            objColDet.DataType = ColumnDataType.String;
                            objColDet.Sort = true;
                            break;
                    }
                    // This entry is what ties the field to the row-array index LoadBodyData fills;
                    // the column's ArrayIndex is the running m_iSeq instead.
                    objFieldData = new CopyDocFields();
                    objFieldData.ColumnIndex = m_gridBody.Columns.Count;
                    objFieldData.FieldId = arrMainFields[i].iFieldId;
                    objFieldData.DataTypeId = (MasterDataType)arrMainFields[i].iDataTypeId;
                    objFieldData.MasterTypeId = arrMainFields[i].iMasterTypeId;
                    m_arrFieldIndex.Add(objFieldData);
                    objColDet.Tag = arrMainFields[i].iFieldId;
                    objColDet.ArrayIndex = m_iSeq++;
                    objColDet.Sort = true;
                    // Header text is the caption, or the field name when the caption is empty,
                    // with any L- marker removed; spaces are then removed for both Name and
                    // HeaderText. Example: caption "L-Unit Price" gives UnitPrice.
                    string sHeaderTtext = (arrMainFields[i].sCaption.Length > 0) ? (arrMainFields[i].sCaption.Contains("L-") ? arrMainFields[i].sCaption.Replace("L-", "") : arrMainFields[i].sCaption) : (arrMainFields[i].sFieldName.Contains("L-") ? arrMainFields[i].sFieldName.Replace("L-", "") : arrMainFields[i].sFieldName);
                    objColDet.Name = sHeaderTtext.Contains(" ") == true ? sHeaderTtext.Replace(" ", "") : sHeaderTtext;
                    objColDet.HeaderText = sHeaderTtext.Contains(" ") == true ? sHeaderTtext.Replace(" ", "") : sHeaderTtext;
                    this.m_gridBody.AddColumnToGrid(objColDet);
                }
                m_gridBody.MultipleRowSelection = true;
                m_gridBody.ShowSerialNumber = true;
                m_gridBody.RowHeaderVisible = true;
                // m_iSeq ends as the number of body fields, the size LoadBodyData builds rows
                // from.
                m_iSeq = arrMainFields.Length;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Another way to build the body columns that also records the code, book, unit, inventory
        /// tag, quantity-in-base, debit, credit, amount and batch columns and sets visibility per
        /// field, but does not fill m_arrFieldIndex.
        /// </summary>
        private void CreateBodyGridColumn(VWVoucherFields[] arrFields, GridCustomizationHeader[] arrCustomization)
        {
            this.m_lstTagsColIndex.Clear();
            this.m_lstScreenColIndex.Clear();
            bool bVisible = true;
            this.m_iSeq = 0;
            try
            {
                if (m_gridBody.Columns.Count > 0)
                    m_gridBody.Columns.Clear();
                VWVoucherFields[] arrMainFields = arrFields.Where(p => p.bBody).ToArray();
                FControls.GridColumnDetails objColDet = new FControls.GridColumnDetails();
                objColDet.Hidden = true;
                objColDet.DataType = ColumnDataType.Others;
                objColDet.Name = "DocNo";
                objColDet.ArrayIndex = this.m_iSeq;
                m_iSeq += 1;
                m_gridBody.AddColumnToGrid(objColDet);
                for (int i = 0; i < arrMainFields.Length; i++)
                {
                    // bVisible starts true and is turned off for lookup fields, gross, quantity,
                    // quantity-in-base, rate and net fields. It is assigned to both Customizable
                    // and Hidden, so those fields are shown and not customizable while all other
                    // fields are hidden but customizable.
                    bVisible = true;
                    objColDet = new FControls.GridColumnDetails();
                    objColDet.ReadOnly = true;
                    switch ((MasterDataType)arrMainFields[i].iDataTypeId)
                    {
                        case (MasterDataType.OptionControl):
                            objColDet.ColumnType = GridColumnType.Lookup;
                            if (arrMainFields[i].iMasterTypeId > 0)
                            {
                                objColDet.MasterTypeId = arrMainFields[i].iMasterTypeId;
                                objColDet.OptType = OptionControlType.LookupPanel;
                            }
                            else
                            {
                                switch ((VTFIELDID)arrMainFields[i].iFieldId)
                                {
                                    case (VTFIELDID.FLD_CURRENCY):
                                        objColDet.OptType = OptionControlType.PreloadPickList;
                                        objColDet.TableView = "mCore_Currency";
                                        objColDet.PrimaryColumn = "iCurrencyId";
                                        objColDet.DisplayColumn = "sName";
                                        break;

                                    case (VTFIELDID.FLD_UNIT):
                                        objColDet.OptType = OptionControlType.PreloadPickList;
                                        objColDet.TableView = "mCore_Units";
                                        objColDet.PrimaryColumn = "iMasterId";
                                        objColDet.DisplayColumn = "sName";
                                        break;
                                }
                            }
                            if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_PRODUCT)
                            {
                                this.m_iItemCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_CODE)
                            {
                                this.m_iCodeCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_BOOK)
                            {
                                this.m_iBookCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_UNIT)
                            {
                                this.m_iUnitCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_INVTAG)
                            {
                                arrMainFields[i].sCaption = CurrentData.get().InvTagName;
                                this.m_iInvTagCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else if (objColDet.MasterTypeId > 0)
                            {
                                this.m_lstTagsColIndex.Add(i);
                            }
                            objColDet.Width = 150d;
                            bVisible = false;
                            break;

                        case MasterDataType.Boolean:
                            objColDet.ColumnType = GridColumnType.CheckBox;
                            break;

                        case MasterDataType.Date:
                            objColDet.ColumnType = GridColumnType.DateTime;
                            break;

                        case MasterDataType.Number:
                            objColDet.ColumnType = GridColumnType.Text;
                            objColDet.DataType = ColumnDataType.MoneyPositive;
                            objColDet.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                            objColDet.Width = 80d;
                            objColDet.ColumnAlignment = ColumnAlignment.Right;
                            objColDet.ShowTotal = true;
                            switch ((VTFIELDID)arrMainFields[i].iFieldId)
                            {
                                case (VTFIELDID.FLD_GROSSAMT):
                                    this.m_iGrossCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    bVisible = false;
                                    break;
                                case (VTFIELDID.FLD_QTY):
                                    this.m_iQtyCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    bVisible = false;
                                    break;
                                case (VTFIELDID.FLD_QTYINBASE):
                                    this.m_iQtyInBase = Convert.ToInt16(m_gridBody.Columns.Count);
                                    bVisible = false;
                                    break;
                                case (VTFIELDID.FLD_RATE):
                                    this.m_iRateCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    bVisible = false;
                                    objColDet.ShowTotal = false;
                                    break;
                                case (VTFIELDID.FLD_DEBIT):
                                    this.m_iDebitCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    break;
                                case (VTFIELDID.FLD_CREDIT):
                                    this.m_iCreditCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    break;
                                case (VTFIELDID.FLD_AMOUNT):
                                    this.m_iAmountCol = Convert.ToInt16(m_gridBody.Columns.Count);
                                    break;
                                case (VTFIELDID.FLD_FOREIGNAMOUNT):
                                    break;
                            }
                            if ((arrMainFields[i].iFieldId & (int)VTFIELDID.FLD_NET) > 0)
                            {
                                this.m_lstScreenColIndex.Add(Convert.ToInt16(m_gridBody.Columns.Count));
                                bVisible = false;
                            }
                            break;

                        case MasterDataType.Integer:
                            objColDet.ColumnType = GridColumnType.Text;
                            objColDet.DataType = ColumnDataType.Integer;
                            break;

                        case MasterDataType.Dropdown:
                            objColDet.ColumnType = GridColumnType.ComboBox;
                            objColDet.DataType = ColumnDataType.Integer;
                            string[] arrCaption = arrMainFields[i].sDefaultValue.Split(',');
                            IdNamePair[] dataSource = new IdNamePair[arrCaption.Length / 2];
                            int j = 0;
                            int k = 0;
                            for (; j < arrCaption.Length; j += 2)
                            {
                                dataSource[k++] = new IdNamePair(Convert.ToInt32(arrCaption[j]), arrCaption[j + 1]);
                            }
                            objColDet.ComboDataSource = (object[])dataSource;
                            objColDet.DisplayMember = "Name";
                            objColDet.ValueMember = "ID";
                            break;

                        case MasterDataType.ComboBox:
                            objColDet.ColumnType = GridColumnType.ComboBox;
                            objColDet.DataType = ColumnDataType.String;
                            string[] arrCaption1 = arrMainFields[i].sDefaultValue.Split(',');
                            objColDet.ComboDataSource = (string[])arrCaption1;
                            break;

                        case MasterDataType.CheckBox:
                            objColDet.ColumnType = GridColumnType.CheckBox;
                            break;

                        default:
                            if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_DESC)
                            {
                                if (arrMainFields[i].bReadOnly)
                                {
                                    objColDet.ColumnType = GridColumnType.Label;
                                }
                            }
                            else if (arrMainFields[i].iFieldId == (int)VTFIELDID.FLD_BATCH)
                            {
                                objColDet.ColumnType = GridColumnType.Label;
                                this.m_iBatchCol = Convert.ToInt16(m_gridBody.Columns.Count);
                            }
                            else
                            {
                                objColDet.ColumnType = GridColumnType.Lookup;
                            }
                            objColDet.DataType = ColumnDataType.String;
                            break;
                    }
                    objColDet.Tag = arrMainFields[i].iFieldId;
                    objColDet.ArrayIndex = m_iSeq++;
                    objColDet.Customizable = bVisible;
                    objColDet.Hidden = bVisible;
                    string sHeaderTtext = (arrMainFields[i].sCaption.Length > 0) ? (arrMainFields[i].sCaption.Contains("L-") ? arrMainFields[i].sCaption.Replace("L-", "") : arrMainFields[i].sCaption) : (arrMainFields[i].sFieldName.Contains("L-") ? arrMainFields[i].sFieldName.Replace("L-", "") : arrMainFields[i].sFieldName);
                    objColDet.Name = sHeaderTtext.Contains(" ") == true ? sHeaderTtext.Replace(" ", "") : sHeaderTtext;
                    objColDet.HeaderText = sHeaderTtext.Contains(" ") == true ? sHeaderTtext.Replace(" ", "") : sHeaderTtext;
                    this.m_gridBody.AddColumnToGrid(objColDet);
                }

                m_gridBody.MultipleRowSelection = true;
                m_gridBody.ShowSerialNumber = true;
                m_gridBody.RowHeaderVisible = true;
                m_iSeq = arrMainFields.Length;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Gets the fields which will be displayed in the body grid
        /// </summary>
        private void LoadBodyFields()
        {
            // Fetches the field definitions of every layout of the type in the current language,
            // makes a new VWVoucherFields from each, builds the advanced filter from them and,
            // outside find-and-load mode, rebuilds the body columns. Exceptions show a message.
            try
            {
                m_iVoucherType = ocVoucherType.SelectedID > 0 ? ocVoucherType.SelectedID : m_iVoucherType;
                GridCustomizationHeader[] arrLayoutCustomizationFields = null;

                VWVoucherFields[] objVoucherFieldsData = (VWVoucherFields[])GlobalPref.CallServeRequest(new object[] { TransMethods.GetVoucherFieldsDataForAllLayout, m_iVoucherType, CurrentData.get().LanguageId }).ReturnData;
                VWVoucherFields[] arrVWDocFieldsData = new VWVoucherFields[objVoucherFieldsData.Length];
                for (int i = 0; i < objVoucherFieldsData.Length; i++)
                {
                    arrVWDocFieldsData[i] = new VWVoucherFields(objVoucherFieldsData[i]);
                }

                if (arrVWDocFieldsData != null)
                {
                    BindAdvFilterGrid(arrVWDocFieldsData);
                    if (!m_bFindAndLoad)
                    {
                        CreateBodyGridColumnId(arrVWDocFieldsData, arrLayoutCustomizationFields);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Prepare a finally multi dimensional array of the header and body data
        /// </summary>
        private object[][] LoadBodyData(Transaction objTrans)
        {
            // Turns each body line of the voucher into an object array of m_iSeq + 1 slots: index
            // 0 holds the header DocNo and each field in m_arrFieldIndex is written at its
            // ColumnIndex as read by GlobalPref.GetBodyValue. Excise account and voucher type
            // fields are left as empty strings. Returns null for a null voucher and an empty array
            // when it has no lines; the club option is shown whenever lines exist.
            int i = 0, j = 0;
            int iColumnIndex = 0;
            TemplateFields objTemplate = null;
            List<object[]> selectedData = null;
            if (objTrans == null)
            {
                return null;
            }
            selectedData = new List<object[]>();
            object[] arrobjTemp = new object[m_iSeq + 1];
            GlobalPref.IsDontConvertField = true;
            if (objTrans.BodyData != null && objTrans.BodyData.Length > 0)
            {
                chkClubSimilarTrans.Visibility = Visibility.Visible;
                for (i = 0; i < objTrans.BodyData.Length; i++)
                {
                    arrobjTemp = new object[m_iSeq + 1];
                    arrobjTemp[0] = objTrans.Header.DocNo;
                    arrobjTemp[m_iSeq] = objTrans.BodyData[i].BodyId;
                    // m_arrFieldIndex is rebuilt with the body columns, so its entries match the
                    // current voucher type; the bounds check skips any column beyond the array.
                    for (j = 0; j < m_arrFieldIndex.Count; j++)
                    {
                        objTemplate = new TemplateFields();
                        iColumnIndex = Convert.ToInt32(m_arrFieldIndex[j].ColumnIndex);
                        objTemplate.FieldId = m_arrFieldIndex[j].FieldId;
                        if (objTemplate.FieldId == (int)VTFIELDID.FLD_EXCISEACID ||
                            objTemplate.FieldId == (int)VTFIELDID.FLD_VOUCHERTYPEV)
                        {
                            arrobjTemp[iColumnIndex] = string.Empty;
                        }
                        else if (iColumnIndex < arrobjTemp.Length)
                            arrobjTemp[iColumnIndex] = GlobalPref.GetBodyValue(m_arrFieldIndex[j].FieldId, MasterDataType.String, 0, objTrans, i, 0, 0);
                    }
                    selectedData.Add(arrobjTemp);
                }
            }
            return selectedData.ToArray();
        }

        /// <summary>
        /// Rebuilds m_lstBodyData from m_arrMainData. Without merging, rows are added as they are.
        /// With merging, each line is matched by item to the first row already added: a new item
        /// adds a copy of its row, a repeat adds its quantity and gross to that copy, and when the
        /// rates differ the rate becomes gross divided by quantity. Example: 2 at 10 (gross 20)
        /// plus 3 at 12 (gross 36) give 5, gross 56, rate 11.2.
        /// </summary>
        private object[][] LoadClubData(bool bClubSameItem)
        {
            m_lstBodyData.Clear();

            for (int i = 0; i < m_arrMainData.Count; i++)
            {
                if (m_arrMainData[i].BodyData == null)
                {
                    break;
                }

                if (!bClubSameItem)
                {
                    m_lstBodyData.AddRange(m_arrMainData[i].BodyData);
                }
                else
                {
                    for (int j = 0; j < m_arrMainData[i].BodyData.Length; j++)
                    {
                        int k = 0;

                        for (k = 0; k < m_lstBodyData.Count; k++)
                        {
                            // Item ids compare as integers, and the search covers rows from
                            // earlier vouchers too, so one item across several vouchers becomes
                            // one row.
                            if (Convert.ToInt32(m_lstBodyData[k][m_iItemCol]) == Convert.ToInt32(m_arrMainData[i].BodyData[j][m_iItemCol]))
                            {
                                break;
                            }
                        }

                        if (k >= m_lstBodyData.Count)
                        {
                            // A copy is stored so that the sums do not change the row kept in
                            // m_arrMainData, which AddClubbedLines reads line by line.
                            object[] arrData = new object[m_arrMainData[i].BodyData[j].Length];
                            for (int l = 0; l < m_arrMainData[i].BodyData[j].Length; l++)
                            {
                                arrData[l] = m_arrMainData[i].BodyData[j][l];
                            }
                            m_lstBodyData.Add(arrData);
                        }
                        else
                        {
                            m_lstBodyData[k][m_iQtyCol] = Convert.ToDecimal(m_lstBodyData[k][m_iQtyCol]) + Convert.ToDecimal(m_arrMainData[i].BodyData[j][m_iQtyCol]);
                            m_lstBodyData[k][m_iGrossCol] = Convert.ToDecimal(m_lstBodyData[k][m_iGrossCol]) + Convert.ToDecimal(m_arrMainData[i].BodyData[j][m_iGrossCol]);
                            // Equal rates keep the rate; otherwise the rate is recomputed from the
                            // summed values, and a summed quantity of zero makes the decimal
                            // division throw DivideByZeroException.
                            if (Convert.ToDecimal(m_lstBodyData[k][m_iRateCol]) != Convert.ToDecimal(m_arrMainData[i].BodyData[j][m_iRateCol]))
                            {
                                m_lstBodyData[k][m_iRateCol] = Convert.ToDecimal(m_lstBodyData[k][m_iGrossCol]) / Convert.ToDecimal(m_lstBodyData[k][m_iQtyCol]);
                            }
                        }
                    }
                }
            }
            return m_lstBodyData.ToArray();
        }

        private void ResetGrids()
        {
            try
            {
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        /// <summary>
        /// Linear search of header columns by Name; returns 0, the first column's index, when
        /// nothing matches, so a miss looks the same as a match on column 0.
        /// </summary>
        private int GetColumnIndex(string strColName)
        {
            int iColIndex = 0;
            for (int i = 0; i < m_gridHeader.Columns.Count; i++)
            {
                if (strColName == m_gridHeader.Columns[i].Name)
                {
                    iColIndex = i;
                    break;
                }
            }
            return iColIndex;
        }

        /// <summary>
        /// Leaving the page box runs the page handler with the text box as sender, which
        /// btnNext_Click treats as a go-to-page request.
        /// </summary>
        private void txtPageNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            btnNext_Click(sender, null);
        }

        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            SetToggleStatus();
            m_gridHeader.RefreshGrid();
        }

        /// <summary>
        /// Alternates between selecting every header row and clearing the selection, switching the
        /// button text to match, then rebuilds the body through the selection handler.
        /// m_bSelectToggle starts false, so the first click selects all rows and shows Unselect
        /// All.
        /// </summary>
        private void SetToggleStatus()
        {
            List<int> indices = new List<int>();

            if (m_bSelectToggle)
            {
                indices.Clear();
                m_gridHeader.SelectedRowIndex = indices.ToArray();
                btnSelectAll.Content = "Select All";
            }
            else
            {
                for (int i = 0; i < ((object[])m_gridHeader.DataSource).Length; i++)
                    indices.Add(i);

                m_gridHeader.SelectedRowIndex = indices.ToArray();
                btnSelectAll.Content = "Unselect All";
            }

            m_bSelectToggle = !m_bSelectToggle;
            m_gridHeader_RowSelectionChanged(null, null);

        }

        /// <summary>
        /// Ends the current report, then reloads the body from the current header selection.
        /// </summary>
        private void btnOk_Click_1(object sender, RoutedEventArgs e)
        {
            EndReport();
            m_gridHeader_RowSelectionChanged(null, null);
        }

        /// <summary>
        /// Index 0 is All Columns; other items carry the header-grid column index in their Tag,
        /// which SearchInGrid reads as a column position.
        /// </summary>
        private void cmbSelectColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbSelectColumns.SelectedIndex > 0)
            {
                m_iSearchOn = Convert.ToInt32((cmbSelectColumns.SelectedItem as ComboBoxItem).Tag);
            }
            else
            {
                m_iSearchOn = 0;
            }
        }

        /// <summary>
        /// Indexes 0, 1 and 2 pick contains, starts-with and ends-with matching; any other index
        /// keeps the mode already set.
        /// </summary>
        private void cmbSearchSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbSearchSelection.SelectedIndex == 0)
            {

                this.m_SearchTye = SearchType.Content;
            }
            if (cmbSearchSelection.SelectedIndex == 1)
            {

                this.m_SearchTye = SearchType.Begin;
            }
            if (cmbSearchSelection.SelectedIndex == 2)
            {

                this.m_SearchTye = SearchType.End;
            }
        }

        /// <summary>
        /// A blank search clears the header selection and the body grid; otherwise every matching
        /// row is selected and the first match becomes the current row.
        /// </summary>
        private void txtSearch_Search(object sender, RoutedEventArgs e)
        {
            if (txtSearch.Text.Trim() == string.Empty)
            {

                m_gridHeader.SelectedRowIndex = new int[0];
                m_gridHeader.RefreshGrid();
                m_gridBody.DataSource = null;
                return;
            }
            int[] rowIndex = null;
            rowIndex = this.SearchInGrid(txtSearch.Text);

            if (rowIndex != null && rowIndex.Length > 0)
            {
                m_gridHeader.SelectedRowIndex = rowIndex;
                m_gridHeader.CurrentRowIndex = rowIndex[0];
            }
            else
            {
                m_gridHeader.SelectedRowIndex = new int[0];
            }
            m_gridHeader.RefreshGrid();

        }

        /// <summary>
        /// Scans every row of the header data. With m_iSearchOn 0 each non-empty column other than
        /// 0 and 9 is tested, and a row is added once per matching column, so the result can list
        /// one row several times. Otherwise only column m_iSearchOn is tested. A null DataSource
        /// gives an empty array.
        /// </summary>
        private int[] SearchInGrid(string strSearch)
        {
            int i = 0;
            int j = 0;
            List<int> rowIndex = new List<int>();
            object[] colValue = null;
            string strCol = string.Empty;
            if (m_gridHeader.DataSource != null)
            {
                for (i = 0; i < ((object[])m_gridHeader.DataSource).Length; i++)
                {
                    colValue = (object[])((object[])m_gridHeader.DataSource)[i];
                    if (m_iSearchOn == 0)
                    {
                        for (j = 0; j < colValue.Length; j++)
                        {
                            if (j == 0 || j == 9) continue; //row numbers and vouchertype
                            strCol = Convert.ToString(colValue[j]);
                            if (strCol == "")
                                continue;
                            if (this.SearchOnContent(strCol, strSearch))
                            {
                                rowIndex.Add(i);
                            }
                        }
                    }
                    else
                    {
                        strCol = Convert.ToString(colValue[m_iSearchOn]);
                        if (strCol == "")
                            continue;
                        if (this.SearchOnContent(strCol, strSearch))
                        {
                            rowIndex.Add(i);
                        }
                    }
                }
            }
            return rowIndex.ToArray();
        }

        /// <summary>
        /// Matches without regard to case by lowercasing both strings. Begin and End compare a
        /// slice of the value as long as the search text, so a search longer than the value never
        /// matches. Example: End with "001" matches "INV001" but not "INV0010".
        /// </summary>
        private bool SearchOnContent(string strColumndata, string strSearch)
        {
            string TempData;
            string TempMask = string.Empty;
            switch (m_SearchTye)
            {
                case SearchType.Content:
                    if (strColumndata.ToLower().Contains(strSearch.ToLower()) == true)
                    {
                        return true;
                    }
                    break;

                case SearchType.Begin:
                    if (strColumndata.Length > 0 && strColumndata.Length >= strSearch.Length)
                    {
                        TempData = strColumndata.Substring(0, strSearch.Length);
                        if (TempData.ToLower() == strSearch.ToLower())
                        {
                            return true;
                        }
                    }
                    break;

                case SearchType.End:
                    if (strColumndata.Length > 0 && strColumndata.Length >= strSearch.Length)
                    {
                        TempData = strColumndata.Substring(strColumndata.Length - strSearch.Length, strSearch.Length);
                        if (TempData.ToLower() == strSearch.ToLower())
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }


        /// <summary>
        /// Lists All Columns with tag 0, then each visible header column with its index as tag;
        /// hidden columns are skipped, so a combo position and its tag differ once any column is
        /// hidden.
        /// </summary>
        private void FillColumnsInCombo()
        {
            cmbSelectColumns.Items.Clear();
            ComboBoxItem item = null;
            item = new ComboBoxItem();
            item.Content = "All Columns";
            item.Tag = 0;
            cmbSelectColumns.Items.Add(item);
            cmbSelectColumns.SelectedIndex = 0;
            int j = 0;
            if (this.m_gridHeader.Columns.Count > 0)
            {
                for (j = 0; j < this.m_gridHeader.Columns.Count; j++)
                {
                    item = new ComboBoxItem();
                    if (m_gridHeader.Columns[j].Hidden == false)
                    {
                        item.Content = m_gridHeader.Columns[j].HeaderText;
                        item.Tag = j;
                        cmbSelectColumns.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the report-driven header list: loads the saved layout for the type if there is
        /// one, builds the request with GetInputData, copies advanced filter entries into it as
        /// _Filter objects, rebuilds the columns and search combo, and fetches the first page
        /// unless bOnLoad is true and the PreLoadDocumentDatainDocumentList preference is above
        /// zero.
        /// </summary>
        private void CreateHeaderFieldGrid(bool bOnLoad)
        {
            bool bPreLoad = false;
            m_objColumnCustomize = null;
            // A layout id of 0 or below means no saved layout, so CreateGridColumn falls back to
            // the default columns.
            m_iLayoutId = GlobalPref.LoadLayoutId(this.m_iVoucherType, 1);
            if (m_iLayoutId > 0)
            {
                m_objColumnCustomize = GlobalPref.LoadLayout(m_iLayoutId, m_iVoucherType);
            }

            m_objRec = GetInputData();

            if (grdAdvancedFilter.AdvanceFilterQuery != null)
            {
                _Filter filter = null;
                List<_Filter> lstFilter = new List<_Filter>();
                // Entries with a negative FieldId are left out of the report filter.
                AdvanceFilterQuery[] lstArrQuery = grdAdvancedFilter.AdvanceFilterQuery.Where(p => p.FieldId >= 0).ToArray();
                if (lstArrQuery != null)
                {
                    for (int i = 0; i < lstArrQuery.Length; i++)
                    {
                        filter = new _Filter();
                        filter.CompareText = null;
                        filter.CompareValue = lstArrQuery[i].CompareValue;
                        filter.CompareWith = (CompareWith)lstArrQuery[i].CompareWith;
                        filter.Conjuction = (Conjuction)lstArrQuery[i].Conjunction;
                        filter.FieldId = lstArrQuery[i].FieldId;
                        filter.FilterId = lstArrQuery[i].FilterId;
                        filter.Operator = (Operator)lstArrQuery[i].Operator;
                        filter.sExtraFieldName = lstArrQuery[i].FieldName;
                        lstFilter.Add(filter);
                    }
                    // These filters replace any that GetInputData copied from m_arrFilters.
                    m_objRec.FilterSource = lstFilter.ToArray();
                }
            }

            CreateGridColumn();
            if (m_gridHeader.Columns != null && m_gridHeader.Columns.Count > 0)
            {
                FillColumnsInCombo();
            }

            if (bOnLoad)
            {
                bPreLoad = CurrentData.get().GetPreferenceValue(PreferenceCategories.Print, (int)PreferenceCategoriesPrint.PreLoadDocumentDatainDocumentList) > 0;
            }

            if (bPreLoad == false)
            {
                SetDataToHeaderGrid();
            }
            m_gridHeader.CurrentRowIndex = 0;
            txtpageNumber.Text = (m_iCurrentPage + 1).ToString();
        }

        /// <summary>
        /// Fetches header rows from the report service into the grid unless the end of data was
        /// already reached. A plain call fetches one page and records m_iCurrentPage in m_lstPages.
        /// When m_iGoToPage is ahead, pages are fetched one by one and their lines gathered until
        /// the target is reached or the service returns a message or end of file, and all gathered
        /// lines are written at once. The report id, end flag and last page are then updated.
        /// </summary>
        public void SetDataToHeaderGrid()
        {
            RDConversion convert = new RDConversion(GlobalPref.CalType);
            RDPreferenceData prefData;

            // Report preferences give the decimal places, big-number notation and month-first date
            // settings used when a saved layout's customization is applied to the result.
            prefData = new RDPreferenceData((byte)CurrentData.get().GetPreferenceValue(PreferenceCategories.Report, (int)PreferenceCategoriesReport.DefaultNoOfDecimals),
                                            Convert.ToBoolean(CurrentData.get().GetPreferenceValue(PreferenceCategories.Report, (int)PreferenceCategoriesReport.UseBigNumberNotation)),
                                            Convert.ToBoolean(CurrentData.get().GetPreferenceValue(PreferenceCategories.Report, (int)PreferenceCategoriesReport.SelectDateMonthFirst)));

            if (m_objRec != null && !m_bEndOfData)
            {
                m_objRec.CurrentPage = m_iCurrentPage;
                ReportMatrix objReportMatrix = null;

                if (m_iGoToPage > m_iCurrentPage)//For Go To page 
                {
                    List<LineData> lstLineData = new List<LineData>();
                    // Int32.MaxValue is the marker set by the last-page button; it asks the
                    // service for all remaining data.
                    m_objRec.FetchAllData = m_iGoToPage == Int32.MaxValue;
                    while (m_iCurrentPage < m_iGoToPage)
                    {
                        objReportMatrix = (ReportMatrix)GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetNextPage, m_objRec });
                        lstLineData.AddRange(objReportMatrix.ColumnData);
                        if (objReportMatrix.Message != null || objReportMatrix.EndOfFile)
                        {
                            // On a message or end of file, one page number per RowsPerPage
                            // gathered lines is appended after the last recorded page, and the
                            // current page becomes the last of them. Example: 50 lines at 23 per
                            // page append 50 / 23 + 1 = 3 pages.
                            for (int i = 0; i <= (lstLineData.Count / m_objRec.RowsPerPage); i++)
                            {
                                m_lstPages.Add(m_lstPages[m_lstPages.Count - 1] + 1);
                            }
                            m_iCurrentPage = m_lstPages.Count - 1;
                            break;
                        }
                        else
                        {
                            m_iCurrentPage++;
                        }
                    }
                    // objReportMatrix still refers to the last response, so its end flag and id
                    // are kept while its lines are replaced by all gathered ones.
                    objReportMatrix.ColumnData = lstLineData.ToArray();
                }
                else
                {
                    objReportMatrix = (ReportMatrix)GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetNextPage, m_objRec });
                    m_lstPages.Add(m_iCurrentPage);
                }
                if (m_objRec.ReportCustomize != null)
                {
                    objReportMatrix = convert.ApplyCustomization(objReportMatrix, m_objRec, prefData);
                }

                // Rows are appended at m_iCurrentRowIndex, below those of earlier pages.
                SetCellText(objReportMatrix);
                m_objRec.UniqueId = objReportMatrix.UniqueId;
                m_objRec.IsStartOfReport = objReportMatrix.EndOfFile;
                m_bEndOfData = objReportMatrix.EndOfFile;
                // On the first page the last page comes from the service's total row count; once
                // the end is reached it is recomputed from the rows actually held in the grid.
                if (m_objRec.CurrentPage == 0)
                {
                    m_iLastPage = CountTotalPage(objReportMatrix.TotalRow, m_objRec.RowsPerPage);
                }
                if (objReportMatrix.EndOfFile && m_gridHeader.DataSource != null)
                {
                    m_iLastPage = CountTotalPage(((object[])m_gridHeader.DataSource).Length, m_objRec.RowsPerPage);
                }
            }
        }

        /// <summary>
        /// Builds a fresh report request for summary voucher data, with the current type as
        /// ReportId, the default column set, page 0, start of report, and rows per page from the
        /// grid or 23 when the grid reports none. A saved layout supplies SubReportId and the
        /// customization, and filters from wndFilter are attached when present.
        /// </summary>
        private RepRecord GetInputData()
        {
            RepRecord objData = null;
            ReportColumn[] arrColumns = null;
            List<IdNamePair> objColumn = null;
            objData = new RepRecord();
            objData.UserId = CurrentData.get().UserId;
            objData.Module = Common.DataStructs.Module.Masters;
            objData.SourceType = DataSourceType.SummaryVoucher;
            objData.LanguageId = CurrentData.get().AlternateLanguageId;
            objData.LayoutId = m_iLayoutId;
            objData.IsSummary = true;
            objData.ReportId = (uint)m_iVoucherType;
            objData.SubReportId = 1;
            if (m_objColumnCustomize != null)
            {
                if (objData.SubReportId == 1)
                    objData.SubReportId = Convert.ToUInt32(m_objColumnCustomize.Layout.SubReportId);
                objData.ReportCustomize = m_objColumnCustomize;
            }

            if (objData != null)
            {
                objColumn = new List<IdNamePair>();
                arrColumns = GlobalPref.GetDefaultColumns();
                for (int i = 0; i < arrColumns.Length; i++)
                {
                    objColumn.Add(new IdNamePair(arrColumns[i].FieldId, arrColumns[i].Name, arrColumns[i].DataType));
                }
                objData.Columns = objColumn.ToArray();
                objData.IsStartOfReport = true;
                objData.CurrentPage = 0;
                objData.RowsPerPage = (m_gridHeader.RowsPerPage <= 0) ? 23 : (m_gridHeader.RowsPerPage);
            }
            if (m_arrFilters != null && m_arrFilters.Length > 0)
            {
                objData.FilterSource = m_arrFilters;
            }
            return objData;
        }

        /// <summary>
        /// Clears the header grid and adds a hidden HeaderId column, then either the layout's
        /// columns when a customization with columns exists, or the default columns. The voucher
        /// number column's name is kept in m_strVoucherColName for btnOK_Click. Exceptions are
        /// swallowed, leaving whatever columns were already added.
        /// </summary>
        private void CreateGridColumn()
        {
            int i = 0;
            FControls.ColumnDetails objColumn = null;

            List<FControls.ColumnDetails> objTempColumns = new List<FControls.ColumnDetails>();
            m_gridHeader.Clear();
            m_strVoucherColName = null;
            try
            {
                if (m_objColumnCustomize != null && m_objColumnCustomize.Layout != null && m_objColumnCustomize.Layout.Columns != null)
                {
                    //For fetching meta data
                    objColumn = new FControls.ColumnDetails();
                    objColumn.HeaderText = "HeaderId";
                    objColumn.Name = "HeaderId";
                    objColumn.Width = 50;
                    objColumn.Hidden = true;
                    m_gridHeader.AddColumn(objColumn);
                    for (i = 0; i < m_objColumnCustomize.Layout.Columns.Length; i++)
                    {
                        objColumn = new FControls.ColumnDetails();
                        string sHeaderText = m_objColumnCustomize.Layout.Columns[i].AliasName;
                        objColumn.HeaderText = sHeaderText;
                        objColumn.Name = ("col" + sHeaderText).Replace(" ", "");
                        // A column counts as the voucher number when it is the voucher-number
                        // field of the main part or of the body part.
                        if ((m_objColumnCustomize.Layout.Columns[i].SubParentId == (int)DocLinkageType.Main && m_objColumnCustomize.Layout.Columns[i].FieldId == (int)VTFIELDID.FLD_VOUCHERNO) ||
                            (m_objColumnCustomize.Layout.Columns[i].SubParentId == (int)DocLinkageType.Body && m_objColumnCustomize.Layout.Columns[i].FieldId == (int)VTFIELDID.FLD_BODY_VOUCHERNO))
                        {
                            m_strVoucherColName = objColumn.Name;
                        }
                        // Option-control and option-panel columns are shown as strings.
                        objColumn.DataType = (m_objColumnCustomize.Layout.Columns[i].DataTypeId == MasterDataType.OptionControl || m_objColumnCustomize.Layout.Columns[i].DataTypeId == MasterDataType.OptionPanel) ? MasterDataType.String : m_objColumnCustomize.Layout.Columns[i].DataTypeId;
                        objColumn.ColumnAlignment = (ColumnAlignment)GetColumnAlignment(m_objColumnCustomize.Layout.Columns[i].ColumnAlignment, AlignmentType.Horizontal);
                        objColumn.Width = m_objColumnCustomize.Layout.Columns[i].ColumnWidth;
                        objColumn.ToolTip = m_objColumnCustomize.Layout.Columns[i].ColumnToolTip;
                        // Columns flagged hidden or do-not-print in the layout's misc value are
                        // hidden in the grid.
                        if (RDCommon.GetMiscValue(m_objColumnCustomize.Layout.Columns[i].Miscelleneous, MiscFields.IsHidden) || RDCommon.GetMiscValue(m_objColumnCustomize.Layout.Columns[i].Miscelleneous, MiscFields.DoNotPrintColumn))
                        {
                            objColumn.Hidden = true;
                        }
                        // The alignment from RDCommon.GetAlignment replaces the one set above;
                        // when it is none of the three, numbers and integers align right and other
                        // types left.
                        switch ((ColumnAlignment)((byte)RDCommon.GetAlignment(m_objColumnCustomize.Layout.Columns[i].ColumnAlignment)))
                        {
                            case ColumnAlignment.Right:
                                objColumn.ColumnAlignment = ColumnAlignment.Right;
                                break;
                            case ColumnAlignment.Left:
                                objColumn.ColumnAlignment = ColumnAlignment.Left;
                                break;
                            case ColumnAlignment.Centre:
                                objColumn.ColumnAlignment = ColumnAlignment.Centre;
                                break;
                            default:
                                if (objColumn.DataType == MasterDataType.Number || objColumn.DataType == MasterDataType.Integer)
                                {
                                    objColumn.ColumnAlignment = ColumnAlignment.Right;
                                }
                                else
                                {
                                    objColumn.ColumnAlignment = ColumnAlignment.Left;
                                }
                                break;
                        }
                        if (m_objColumnCustomize.Layout.Columns[i].GroupName != null && m_objColumnCustomize.Layout.Columns[i].GroupName.Length > 0)
                        {
                            objColumn.GroupHeader = m_objColumnCustomize.Layout.Columns[i].GroupName;
                        }
                        objColumn.Tag = m_objColumnCustomize.Layout.Columns[i];
                        m_gridHeader.AddColumn(objColumn);
                    }
                }
                else
                {
                    m_gridHeader.Clear();
                    ReportColumn[] arrColumns = GlobalPref.GetDefaultColumns();
                    if (arrColumns != null && arrColumns.Length > 0)
                    {
                        //For getting meta data
                        objColumn = new FControls.ColumnDetails();
                        objColumn.HeaderText = "HeaderId";
                        objColumn.Name = "HeaderId";
                        objColumn.Width = 50;
                        objColumn.Hidden = true;
                        m_gridHeader.AddColumn(objColumn);
                        // Starts at 1, so the first default column is not added; the hidden
                        // HeaderId column takes the first grid slot instead.
                        for (i = 1; i < arrColumns.Length; i++)
                        {
                            objColumn = new FControls.ColumnDetails();
                            string sHeaderText = arrColumns[i].Name;
                            objColumn.HeaderText = sHeaderText;
                            objColumn.Name = ("col" + sHeaderText).Replace(" ", "");
                            if (arrColumns[i].FieldId == (int)VTFIELDID.FLD_VOUCHERNO)
                            {
                                m_strVoucherColName = objColumn.Name;
                            }
                            objColumn.DataType = arrColumns[i].DataType;
                            objColumn.Tag = arrColumns[i];
                            m_gridHeader.AddColumn(objColumn);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        #region Report
        /// <summary>
        /// Extracts one packed alignment value from iValue: horizontal from bits 3 and 4, vertical
        /// from bits 2 and 3, sign from bits 4 to 7. Example: 24 (binary 11000) gives horizontal
        /// (24 &gt;&gt; 3) &amp; 3 = 3, vertical (24 &amp; 12) &gt;&gt; 2 = 2 and sign (24 &amp;
        /// 240) &gt;&gt; 4 = 1.
        /// </summary>
        private byte GetColumnAlignment(int iValue, AlignmentType alignment)
        {
            byte value = 0;
            switch (alignment)
            {
                case AlignmentType.Horizontal:
                    value = (byte)((iValue >> 3) & 3);
                    break;
                case AlignmentType.Vertical:
                    value = (byte)((iValue & 12) >> 2);
                    break;
                case AlignmentType.Sign:
                    value = (byte)((iValue & 240) >> 4);
                    break;
            }
            return value;
        }



        /// <summary>
        /// Adds grid rows for the page and writes each cell at its row offset by
        /// m_iCurrentRowIndex, then moves the offset past them. Example: after 23 rows, a second
        /// page of 23 fills rows 23 to 45. The grid is refreshed even when the page is empty.
        /// </summary>
        private void SetCellText(ReportMatrix objReportMatrix)
        {
            int row = 0;
            int col = 0;
            if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
            {
                m_gridHeader.AddRows(objReportMatrix.ColumnData.Length);
                for (row = 0; row < objReportMatrix.ColumnData.Length; row++)
                {
                    for (col = 0; col < ((object[])objReportMatrix.ColumnData[row].CellData).Length; col++)
                    {
                        object objData = ((object[])objReportMatrix.ColumnData[row].CellData)[col];
                        m_gridHeader.SetCellText(row + m_iCurrentRowIndex, col, objData);
                    }
                }
                m_iCurrentRowIndex += objReportMatrix.ColumnData.Length;
            }
            m_gridHeader.RefreshGrid();
        }

        /// <summary>
        /// Rounds the page count up: 50 rows at 23 per page give 2 + 1 = 3 pages and 46 rows give
        /// exactly 2. Zero rows still count as one page.
        /// </summary>
        private int CountTotalPage(int iTotalRow, int iRowsPerPage)
        {
            if (iTotalRow != 0)
            {
                iTotalRow = (iTotalRow / iRowsPerPage) + (((iTotalRow % iRowsPerPage) > 0) ? 1 : 0);
            }
            return (iTotalRow == 0) ? 1 : iTotalRow;
        }

        #endregion

        /// <summary>
        /// Writes m_objData's rows into the header grid, creating header columns while writing the
        /// first row and turning date fields into Gregorian text. Source column 0 is skipped, and
        /// for types other than booking, purchase order, sales order and quotation so are 8 and 9;
        /// k counts written columns, so later columns close up. Example: in a non-booking row
        /// source column 10 lands in grid column 8.
        /// </summary>
        private void SetData()
        {
            int i, j;
            int k = 1;
            object[] arrobjTemp;
            short iMaskedVochertype = Convert.ToInt16(((short)m_iVoucherType) & Convert.ToUInt16(VTTYPE.BITWISE_VOUCHERTYPE));
            bool bIsBook = ((VTTYPE)iMaskedVochertype == VTTYPE.BOOKING || (VTTYPE)iMaskedVochertype == VTTYPE.PURC_ORDER || (VTTYPE)iMaskedVochertype == VTTYPE.SALESORDER || (VTTYPE)iMaskedVochertype == VTTYPE.QUOTATION);
            m_gridHeader.AddRows(((object[][])this.m_objData.GridValue).Length);
            try
            {
                m_gridHeader.DataSource = (object[])(object[][])m_objData.GridValue;
                for (i = 0; i < ((object[][])this.m_objData.GridValue).Length; i++)
                {
                    
                    arrobjTemp = ((object[][])this.m_objData.GridValue)[i];
                    k = 1;
                    for (j = 1; j < arrobjTemp.Length; j++)
                    {
                        //row and vouchername doesn't included
                        if (bIsBook || (j != 8 && j != 9))
                        {
                            if (i == 0)
                            {

                                CreateHeaderGridColumn(k, m_objData.GridField[k].HeaderText);
                            }

                            if (m_objData.GridField[k].DataType == MasterDataType.Date)
                            {
                                arrobjTemp[j] = new Date(Convert.ToInt32(arrobjTemp[j]), CalendarType.Gregorian).ToString();
                            }

                            m_gridHeader.SetCellText(i, k, arrobjTemp[j].ToString());
                            k++;
                        }
                    }
                }
            }
            catch (Exception) { }
        }


        #region Filter
        /// <summary>
        /// Opens wndFilter with the type's default fields and the current filters; on OK the new
        /// filters are stored, paging and rows are reset, the report is ended, and the header list
        /// is rebuilt and fetched again through CreateHeaderFieldGrid(false).
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            wndFilter frmFilter = new wndFilter();
            frmFilter.ReportId = m_objRec.ReportId;
            frmFilter.VoucherSpecific = true;
            frmFilter.IsDateRangeOption = true;
            frmFilter.LoadVoucherFields(this.GetDefaultFields(), m_objRec.FilterSource);
            if (frmFilter.ShowDialog() == true)
            {
                m_bEndOfData = false;
                this.m_iCurrentRowIndex = 0;
                m_iCurrentPage = m_iGoToPage = 0;
                m_lstPages.Clear();
                m_arrFilters = frmFilter.FilterSource;
                EndReport();
                CreateHeaderFieldGrid(false);
            }
        }

        /// <summary>
        /// Built on the first call and kept in m_arrDefualtFields afterwards: the type's document
        /// fields from CVArrSource plus four fixed entries for net, authorization status, print
        /// count and email count.
        /// </summary>
        private IdNamePair[] GetDefaultFields()
        {
            if (m_arrDefualtFields == null)
            {
                CVArrSource objList = new CVArrSource();
                List<IdNamePair> lstPairs = new List<IdNamePair>();
                lstPairs.AddRange(objList.GetDocFieldsForHome(m_iVoucherType));
                lstPairs.Add(new IdNamePair(75, "Net", new TranMasterInfo() { IsBodyField = true, DataType = (int)MasterDataType.Number, MasterType = (int)MasterTypes.None, Filter = string.Empty }));
                lstPairs.Add(new IdNamePair(95, "Authorization status", new TranMasterInfo() { IsBodyField = false, DataType = (int)MasterDataType.String, MasterType = (int)MasterTypes.None, Filter = string.Empty }));
                lstPairs.Add(new IdNamePair(116, "Print count", new TranMasterInfo() { IsBodyField = false, DataType = (int)MasterDataType.Integer, MasterType = (int)MasterTypes.None, Filter = string.Empty }));
                lstPairs.Add(new IdNamePair(166, "Email count", new TranMasterInfo() { IsBodyField = false, DataType = (int)MasterDataType.Integer, MasterType = (int)MasterTypes.None, Filter = string.Empty }));
                m_arrDefualtFields = lstPairs.ToArray();
            }
            return m_arrDefualtFields;
        }

        /// <summary>
        /// Picks which packed value GetColumnAlignment extracts.
        /// </summary>
        private enum AlignmentType : byte
        {
            Horizontal = 0,
            Vertical,
            Sign
        }
        #endregion

    }
}
