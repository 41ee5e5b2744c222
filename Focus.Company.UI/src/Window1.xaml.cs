/*
 * Loads the company list from the company service when the window loads and shows it in a
 * two-level tree grid. Window_Loaded stores the returned array in m_objCompanyList, then builds
 * the columns before binding rows, because rows are written by column index 0 to 3. Each row's
 * first, hidden cell holds a ReportRowHeader whose tree data decides whether the row is an
 * expandable group and at which indent level it sits. Exceptions raised while building columns or
 * binding rows are caught and ignored.
 */
using System;
using FControls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using Focus.Company.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        /// <summary>
        /// Company rows from the last load, kept in the order the server returned them; that order
        /// alone decides the tree shape in RGridBindDataToCompanyGrid.
        /// </summary>
        CompanyList[] m_objCompanyList;
        /// <summary>
        /// Holds the server's message from the last load; a non-empty value stops Window_Loaded
        /// before the grid is built.
        /// </summary>
        string m_strErrorMsg = "";
        public Window1()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The call returns its Output before anything else happens, so the window has no
            // columns until the reply arrives.
            Output objOutput =
                    Connection.CallServeRequest(ServiceType.Company,
                    CompanyMethods.GetCompanyListByParentCompanyId, true);

            if (objOutput != null)
            {
                m_strErrorMsg = objOutput.Message;
                // A non-empty message ends the load here, so the grid gets no columns or rows and
                // neither grid event handler is attached.
                if (m_strErrorMsg.Length > 0)
                {
                    return;
                }
                else
                {
                    bool blStatus = (bool)objOutput.Status;
                    this.m_objCompanyList = (CompanyList[])objOutput.ReturnData;
                }
            }

            // Columns must exist before binding, since binding writes cells by column index.
            RgridCreatingGridColumns();
            RGridBindDataToCompanyGrid(m_objCompanyList);
            // The handlers are attached only on the path that reaches binding, so they are never
            // wired when the early return is taken.
            rgridCompanyList.CellClick += new RGrid.CellClickEventHandler(rgridCompanyList_CellClick);
            rgridCompanyList.RowSelectionChanged += new RGrid.RowSelectionChangedEventHandler(rgridCompanyList_RowSelectionChanged);
        }

        void rgridCompanyList_CellClick(object sender, RGrid.CellClickEventArgs e)
        {
        }

        void rgridCompanyList_RowSelectionChanged(object sender, RGrid.RowSelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Resets the grid and defines four columns in the order the binder writes them: a hidden
        /// header column, then name (width 200), code (100) and fiscal date (80, typed as a date),
        /// with header texts looked up by resource key.
        /// </summary>
        private void RgridCreatingGridColumns()
        {
            rgridCompanyList.Clear();
            rgridCompanyList.Columns.Clear();
            try
            {
                // Column 0 has no header and stays hidden; it carries the ReportRowHeader that
                // drives the tree.
                ColumnDetails mycolumn = new ColumnDetails();
                mycolumn.Hidden = true;
                this.rgridCompanyList.AddColumn(mycolumn);
                mycolumn = new ColumnDetails();
                mycolumn.HeaderText = GlobalPref.GetResourceValueResx("lblName");
                mycolumn.Width = 200;
                this.rgridCompanyList.AddColumn(mycolumn);
                mycolumn = new ColumnDetails();
                mycolumn.HeaderText = GlobalPref.GetResourceValueResx("lblCompanyCode");
                mycolumn.Width = 100;
                this.rgridCompanyList.AddColumn(mycolumn);
                mycolumn = new ColumnDetails();
                mycolumn.HeaderText = GlobalPref.GetResourceValueResx("ghFiscalDate");
                mycolumn.DataType = MasterDataType.DateTimeType;
                mycolumn.Width = 80;
                this.rgridCompanyList.AddColumn(mycolumn);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Function to Display data on Grid.
        /// </summary>
        /// <param name="arrCompanyList"></param>
        private void RGridBindDataToCompanyGrid(CompanyList[] arrCompanyList)
        {
            int rowNo = 0;
            ReportRowHeader objReportRowHeader = null;
            try
            {
                // An empty array adds no rows and skips the refresh; a null array throws on
                // Length, the empty catch below swallows it, and only the columns remain.
                if (arrCompanyList.Length > 0)
                {
                    this.rgridCompanyList.AddRows(arrCompanyList.Length);
                    this.rgridCompanyList.ShowExpandCollapsed = true;
                    this.rgridCompanyList.ShowTreeEffect = true;

                    // blIsGroup says the next row followed by a child may open a group. A row
                    // becomes an expandable group of type ACCOUNTGROUPTOTAL only when the
                    // following row has a ParentCompanyId above zero and no group has opened since
                    // the last parentless follower; a parentless follower sets the flag again.
                    // Level is 1 for rows with a ParentCompanyId above zero, otherwise 0.
                    bool blIsGroup = true;
                    for (rowNo = 0; rowNo < arrCompanyList.Length; rowNo++)
                    {
                        objReportRowHeader = new ReportRowHeader();
                        objReportRowHeader.Id = arrCompanyList[rowNo].ChildCompanyId;
                        objReportRowHeader.TreeData = new ReportTreeInfo();
                        // With parent ids 0, 5, 5, 0, row 0 sees a child next and becomes a
                        // level-0 group; row 1 sees a child but the flag is spent, so it is a
                        // level-1 leaf; row 2 sees a parentless row next, sets the flag again and
                        // is a level-1 leaf; row 3 is last and a level-0 leaf.
                        if (rowNo < (arrCompanyList.Length - 1))
                        {
                            if (arrCompanyList[rowNo + 1].ParentCompanyId > 0)
                            {
                                if (blIsGroup)
                                {
                                    objReportRowHeader.RowType = ReportRowType.ACCOUNTGROUPTOTAL;
                                    objReportRowHeader.TreeData.IsGroup = true;
                                    objReportRowHeader.TreeData.GroupLevel = (arrCompanyList[rowNo].ParentCompanyId > 0) ? 1 : 0;
                                    blIsGroup = false;
                                }
                                else
                                {
                                    objReportRowHeader.TreeData.IsGroup = false;
                                    objReportRowHeader.TreeData.GroupLevel = (arrCompanyList[rowNo].ParentCompanyId > 0) ? 1 : 0;
                                }
                            }
                            else
                            {
                                blIsGroup = true;
                                objReportRowHeader.TreeData.IsGroup = false;
                                objReportRowHeader.TreeData.GroupLevel = (arrCompanyList[rowNo].ParentCompanyId > 0) ? 1 : 0;
                            }
                        }
                        else
                        {
                            // The last row is always placed as a non-group, at level 1 when it
                            // has a parent and level 0 otherwise.
                            objReportRowHeader.TreeData.IsGroup = false;
                            objReportRowHeader.TreeData.GroupLevel = (arrCompanyList[rowNo].ParentCompanyId > 0) ? 1 : 0;
                        }
                        // Cells 0 to 3 follow the column order from RgridCreatingGridColumns; the
                        // header object, whose Id is the ChildCompanyId, goes into the hidden
                        // column.
                        this.rgridCompanyList.SetCellText(rowNo, 0, objReportRowHeader);
                        this.rgridCompanyList.SetCellText(rowNo, 1, arrCompanyList[rowNo].Name);
                        this.rgridCompanyList.SetCellText(rowNo, 2, arrCompanyList[rowNo].Code);
                        this.rgridCompanyList.SetCellText(rowNo, 3, arrCompanyList[rowNo].FiscalDate);
                    }
                    // Called once after every cell has been set, not once per row.
                    this.rgridCompanyList.RefreshGrid();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
