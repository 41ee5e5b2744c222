/*
 * Lets a user hand vouchers and their lines to users for one allocation type: as a whole voucher,
 * line by line, or split by quantity among several users. The assignments are then saved to the
 * server. LoadDetails fetches a page of vouchers, and SetData turns its field customization and
 * rows into the header grid. Entering or clicking a header row fetches that voucher's lines and
 * fills the line grid, grouping them by carton when the carton box is checked. Cell-leave handlers
 * collect pending edits in lstData, one entry per voucher, and lstDataBody, one per transaction,
 * bin and to-bin; btnSave_Click trims, rescales and sends both. Mode switches, the carton box,
 * filtering and customization reload the data and discard pending edits, and LoadDetails must run
 * before SetData because SetData reads what it stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Pos.BusinessObjects;
using System.Linq;
using Focus.Common;
using FControls;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common.Extensions;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for AssignedUsersQuantitywise.xaml
    /// </summary>
    public partial class wndAssignedUsersQuantitywise : System.Windows.Controls.Grid
    {

        /// <summary>
        /// When false, SetData returns at once, so the header grid is neither rebuilt nor refilled.
        /// Nothing else in this class reads it.
        /// </summary>
        public bool bShowScreen { get; set; } = true;
        /// <summary>
        /// Header-grid field customization from the last successful LoadDetails. SetData builds one
        /// column for each field whose Exist flag is true, in array order.
        /// </summary>
        GridCustomization[] m_arrAllFields;
        /// <summary>
        /// Line-grid field customization. LoadDetails sets it to null, grdAllocUsers_Click then
        /// asks the server for a fresh copy, and CreateAllocUserLineWiseGrid does nothing while it
        /// is still null.
        /// </summary>
        GridCustomization[] m_arrAllFieldsBody;
        /// <summary>
        /// List form of the last server result. Element 0 holds the header and line customizations
        /// that the two customize buttons edit and store back.
        /// </summary>
        public List<AssignedUsers> m_lstAssignedUsers;
        /// <summary>
        /// Pending voucher-level assignments sent on save. Every writer first removes any entry
        /// with the same HeaderId, so the list holds at most one entry per voucher and the last
        /// edit wins. LoadDetails replaces it with a new empty list.
        /// </summary>
        public List<AllocationData> lstData = new List<AllocationData>();
        /// <summary>
        /// Pending line-level assignments sent on save. Writers remove any entry with the same
        /// TransactionId, BinId and ToBinId before adding, so that triple acts as the key. An entry
        /// carries either one user for the whole line or a list of quantity splits.
        /// </summary>
        public List<AllocationLineWise> lstDataBody = new List<AllocationLineWise>();
        int iNoOfRows = 15;
        /// <summary>
        /// Header row whose lines are loaded in the line grid. grdAllocUsers_Click returns early
        /// when the selected row equals it, so every reload resets it to -1 to make the next
        /// selection fetch lines again.
        /// </summary>
        int iPrevRowIndex = -1;
        /// <summary>
        /// Header row last selected. grdAllocUsers_Click loads its lines, and the gate filters of
        /// the line and quantity grids read its gate id.
        /// </summary>
        int iCurrentRowIndex = -1;
        /// <summary>
        /// Line-grid row last entered. The quantity grid has no link of its own to a line, so its
        /// handlers read quantity, ids, bins and factor from this row.
        /// </summary>
        int iCurrentRowIndexDetails = -1;
        /// <summary>
        /// Set by grdAllocUsers_CheckedChanged. Line-level edits copy priority and group id from
        /// this header row when their own voucher's row is not found.
        /// </summary>
        public int iHeaderRowIndex;
        /// <summary>
        /// Menu action ids the user may perform. LoadActions checks Save against it, and the load
        /// summary window receives it too.
        /// </summary>
        int[] m_arrActionId;
        /// <summary>
        /// Carton rows last drawn by setCarton, one per line-grid row and in the same order.
        /// grdAllocUsers_CellLeave walks it while reading the line grid at the same index, so the
        /// two must stay aligned. It starts empty, so a carton-wise header edit before any carton
        /// view touches no lines.
        /// </summary>
        object[][] m_arrCartonRows = new object[0][];
        /// <summary>
        /// When true, the next GetAllocationLines request asks the server for the line
        /// customization, and m_arrAllFieldsBody is replaced with it. grdAllocUsers_Click clears it
        /// after building the line grid, and every reload sets it again.
        /// </summary>
        public bool bLoadLineWiseCustomization = false;
        /// <summary>
        /// Allocation type fixed at construction. It picks the voucher type, which columns show,
        /// whether lines carry bins, and which user filter applies.
        /// </summary>
        AllocationType AUT;
        AllocationTypeBody AUTBody;
        /// <summary>
        /// Voucher type derived from the allocation type by AssignVoucherType and passed with each
        /// GetAllocationLines request.
        /// </summary>
        public int iVoucherType;
        ObservableCollection<GridCustomization> m_Fields;
        /// <summary>
        /// Last server result for the current page. Element 0 carries the header rows in DataArray,
        /// the selected voucher's line rows in lstAllocationLineWise[0].DataArray, the voucher
        /// count and the next group id. Every handler reads only element 0.
        /// </summary>
        AssignedUsers[] arrAssignedUsersDetails;
        int iColumnCount;
        /// <summary>
        /// Decimal places from the company's general preferences. They are used to round line
        /// quantities after division by their factor, and as the precision of the allocated
        /// quantity column.
        /// </summary>
        int iNoOfDecimals;

        /// <summary>
        /// Sets up the screen for one allocation type and the caller's permitted actions, starting
        /// in non-assigned mode. The allocation type must be stored before AssignVoucherType and
        /// SetGroupIdVisibility read it. InitializeComponent must run before any named control is
        /// touched, and the decimal count must be read before CreateQtyWiseGrid uses it as column
        /// precision. The constructor itself does not call LoadDetails.
        /// </summary>
        public wndAssignedUsersQuantitywise(AllocationType objAUT, int[] arrActionId)
        {
            m_arrActionId = arrActionId;
            AUT = objAUT;
            InitializeComponent();
            // Set so that the first header row selected also fetches the line customization.
            bLoadLineWiseCustomization = true;
            // The carton-wise box is offered only for Gate and PLD. Hidden keeps its space in the
            // layout, unlike the Collapsed used for the group id controls.
            if (objAUT == AllocationType.Gate || objAUT == AllocationType.PLD)
            {
                chkCartonWise.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                chkCartonWise.Visibility = System.Windows.Visibility.Hidden;
            }

            // Non-assigned mode is the starting mode. SetGroupIdVisibility and the column layout
            // built later depend on this selection.
            cmbNonAssigned.IsSelected = true;
            AssignVoucherType();
            SetGroupIdVisibility();
            iNoOfDecimals = Convert.ToInt32(Preference.GetValue((CompanyPreferences)Application.Current.Properties["Preference"], PreferenceCategories.General, (int)GeneralPreferences.NoOfDecimals));
            CreateQtyWiseGrid();
            // Save stays disabled unless LoadActions grants the Save action, which it always does
            // for user ids of 1 or less.
            btnSave.IsEnabled = LoadActions(global::Focus.Common.DataStructs.MenuActions.Save);
        }

        /// <summary>
        /// Shows the group id box, its label and the apply button only for CWP in non-assigned
        /// mode; otherwise they are collapsed and take no space. It reads the current tab
        /// selection, so cmbAssigned_Selected calls it again after each switch.
        /// </summary>
        void SetGroupIdVisibility()
        {
            if (AUT == AllocationType.CWP && cmbNonAssigned.IsSelected)
            {
                txtGroupId.Visibility = System.Windows.Visibility.Visible;
                lblGroupId.Visibility = System.Windows.Visibility.Visible;
                btnApplyGroupId.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                txtGroupId.Visibility = System.Windows.Visibility.Collapsed;
                lblGroupId.Visibility = System.Windows.Visibility.Collapsed;
                btnApplyGroupId.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps the allocation type to the voucher type sent with line requests. BinChange shares
        /// the GateEntry voucher type with Gate, and QCControl maps to QC. Any other value leaves
        /// iVoucherType at its default of 0. A failure is shown on the status bar rather than
        /// thrown.
        /// </summary>
        void AssignVoucherType()
        {
            try
            {
                switch (AUT)
                {
                    case AllocationType.Gate:
                        iVoucherType = (int)VoucherType.GateEntry;
                        break;
                    case AllocationType.CWPControl:
                        iVoucherType = (int)VoucherType.CWPControl;
                        break;
                    case AllocationType.CWP:
                        iVoucherType = (int)VoucherType.CWP;
                        break;
                    case AllocationType.QCControl:
                        iVoucherType = (int)VoucherType.QC;
                        break;
                    case AllocationType.PLD:
                        iVoucherType = (int)VoucherType.PLD;
                        break;
                    case AllocationType.IPD:
                        iVoucherType = (int)VoucherType.IPD;
                        break;
                    case AllocationType.MachinePacking:
                        iVoucherType = (int)VoucherType.MachinePacking;
                        break;
                    case AllocationType.BreakingControl:
                        iVoucherType = (int)VoucherType.BreakingControl;
                        break;
                    case AllocationType.BinChange:
                        iVoucherType = (int)VoucherType.GateEntry;
                        break;
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Rebuilds the header grid from m_arrAllFields and fills it from
        /// arrAssignedUsersDetails[0].DataArray, so LoadDetails must have run first. Column
        /// ArrayIndex values are offset by one because cell k is filled from row element k+1. In
        /// assigned mode a second user column shifts later columns by one more. After filling, the
        /// page navigator is widened to the total column width.
        /// </summary>
        void SetData()
        {
            // Returning here also skips the row copy and the navigator width, so the grid keeps
            // whatever it showed before.
            if (bShowScreen == false) return;
            string name = "";
            MasterDataType DataType;
            // Only fields marked as existing become columns. Each column's ArrayIndex comes from
            // its position in this filtered array, not in the full customization.
            GridCustomization[] dd = m_arrAllFields.Where(p => p.Exist == true).ToArray();
            GridColumnDetails objGridColDt = new GridColumnDetails();
            // Columns are cleared first so that a rebuild after a mode switch or a customization
            // does not append a second set.
            if (grdAllocUsers.Columns != null)
            {
                grdAllocUsers.Columns.Clear();
            }
            for (int i = 0; i < dd.Length; i++)
            {
                if (dd[i].Exist == true)
                {
                    name = dd[i].FieldName;
                    switch (name)
                    {
                        case "bLineWiseAllocation":
                            // Selection column with a default width of 40, visible only for CWP or
                            // in assigned mode. btnDelete_Click and btnApplyGroupId_Click treat a
                            // checked row as selected, and grdAllocUsers_CheckedChanged uses the
                            // value to hide or show the line grid.
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, Name = name, DataPropertyname = "bLineWiseAllocation", HeaderText = "Select", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.CheckBox, Width = dd[i].Width == 0 ? 40 : dd[i].Width, Hidden = AUT == AllocationType.CWP || cmbAssigned.IsSelected ? false : true, Sort = true };

                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "iHeaderId":
                            // Kept although hidden with zero width, because every handler reads a
                            // row's voucher id through GetText with the name iHeaderId.
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, Name = name, DataPropertyname = "HeaderId", HeaderText = dd[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 0, Hidden = true, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "sVoucherNo":
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, DataPropertyname = "VoucherNo", Name = name, HeaderText = dd[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.None, ReadOnly = true, Hidden = false, Width = dd[i].Width == 0 ? 200 : dd[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "ExpectedRecDate":
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, Name = name, DataPropertyname = "ExpectedRecDate", HeaderText = dd[i].HeaderText, ColumnType = GridColumnType.DateTime, DataType = ColumnDataType.None, ReadOnly = true, Hidden = false, Width = dd[i].Width == 0 ? 100 : dd[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "Qty":
                            // The header text is fixed to Quantity whatever the customization
                            // says.
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, Name = name, HeaderText = "Quantity", DataPropertyname = "Quantity", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Hidden = false, Width = dd[i].Width == 0 ? 80 : dd[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        // In assigned mode this field yields two columns: the current user,
                        // read-only, and an editable Re Assign column at ArrayIndex i+2. That
                        // extra column is why the handlers take the user option control at 6 in
                        // assigned mode and at 5 otherwise. It is also why default columns use i+3
                        // instead of i+2.
                        case "iAllocatedUserId":
                            if (cmbAssigned.IsSelected == true)
                            {
                                objGridColDt = new GridColumnDetails { DataPropertyname = "iOldAllocatedUserId", ArrayIndex = i + 1, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.All, DisplayColumn = "sName", Name = "iOldAllocatedUserId", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, MandatoryFields = "iMasterId,sName,sCode", ReadOnly = true };
                                grdAllocUsers.AddColumnToGrid(objGridColDt);
                                objGridColDt = new GridColumnDetails { DataPropertyname = "iAllocatedUserId", ArrayIndex = i + 2, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.All, DisplayColumn = "sName", Name = "iAllocatedUserId", HeaderText = "Re Assign", Hidden = false, Width = 150, Sort = true, MandatoryFields = "iMasterId,sName,sCode" };
                                grdAllocUsers.AddColumnToGrid(objGridColDt);
                            }
                            else
                            {
                                objGridColDt = new GridColumnDetails { DataPropertyname = "iAllocatedUserId", ArrayIndex = i + 1, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.All, DisplayColumn = "sName", Name = "iAllocatedUserId", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, MandatoryFields = "iMasterId,sName,sCode" };
                                grdAllocUsers.AddColumnToGrid(objGridColDt);
                            }
                            break;
                        // The four account columns differ only in data property and in the
                        // account-type filter on the lookup: vendor, other cash purchase or
                        // customer. All are read-only and show the account name.
                        case "VendorAC":
                            objGridColDt = new GridColumnDetails { DataPropertyname = "VendorAC", ArrayIndex = i + 1, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "VendorAC", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, Filter = "iAccountType = " + (int)AccountType.Vendor, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "SalesAC":
                            objGridColDt = new GridColumnDetails { DataPropertyname = "SalesAC", ArrayIndex = i + 1, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "SalesAC", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, Filter = "iAccountType = " + (int)AccountType.OtherCashPurchase, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "CustomerAC":
                            objGridColDt = new GridColumnDetails { DataPropertyname = "CustomerAC", ArrayIndex = i + 1, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "CustomerAC", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, Filter = "iAccountType = " + (int)AccountType.Customer, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "Customers":
                            objGridColDt = new GridColumnDetails { DataPropertyname = "Customers", ArrayIndex = i + 1, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "Customers", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, Filter = "iAccountType = " + (int)AccountType.Customer, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "iPriority":
                            // Three fixed priorities, stored by their enum value and shown by
                            // their enum name. grdAllocUsers_CellLeave records a changed value in
                            // lstData.
                            List<IdNamePair> priorityList = new List<IdNamePair>();
                            priorityList.Insert(0, new IdNamePair { ID = (int)PriorityType.Normal, Name = Convert.ToString(PriorityType.Normal) });
                            priorityList.Insert(1, new IdNamePair { ID = (int)PriorityType.Moderate, Name = Convert.ToString(PriorityType.Moderate) });
                            priorityList.Insert(2, new IdNamePair { ID = (int)PriorityType.High, Name = Convert.ToString(PriorityType.High) });
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, Name = name, HeaderText = dd[i].HeaderText, DataPropertyname = "Priority", ColumnType = GridColumnType.ComboBox, DataType = ColumnDataType.Integer, DisplayMember = "Name", ValueMember = "ID", ComboDataSource = priorityList.ToArray(), ReadOnly = false, Hidden = false, Width = dd[i].Width == 0 ? 80 : dd[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "sGroupPickId":
                            // The group id is visible only for CWP and is filled by
                            // btnApplyGroupId_Click. Every voucher entry built in this class reads
                            // it by name, so the column must exist even when hidden.
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, DataPropertyname = "Group Id", Name = name, HeaderText = dd[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.None, ReadOnly = true, Hidden = AUT == AllocationType.CWP ? false : true, Width = dd[i].Width == 0 ? 100 : dd[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "iGateId":
                            // The gate column is visible only for Gate. The gate user filters in
                            // the cell-enter handlers read its value to limit the user lookup.
                            objGridColDt = new GridColumnDetails { ArrayIndex = i + 1, DataPropertyname = "iGateId", Name = name, HeaderText = dd[i].HeaderText, ReadOnly = true, Hidden = AUT == AllocationType.Gate ? false : true, Width = dd[i].Width == 0 ? 100 : dd[i].Width, Sort = true, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.GeneralMaster, DisplayColumn = "sName" };
                            grdAllocUsers.AddColumnToGrid(objGridColDt);
                            break;
                        case "iInvTag":
                            // Hidden tag column added straight to Columns with ArrayIndex i, not
                            // i+1. btnApplyGroupId_Click compares its values between checked rows
                            // to decide when a new group number starts.
                            objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = dd[i].HeaderText, Name = "iInvTag", DataPropertyname = "iInvTag", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.Integer, Width = 0, ReadOnly = true, Hidden = true };
                            grdAllocUsers.Columns.Add(objGridColDt);
                            break;
                        default:
                            // Any other field is shown read-only. String, parent, master name,
                            // master code and integer types appear as text, date and time types as
                            // dates, and everything else as a number.
                            DataType = (MasterDataType)dd[i].DataType;
                            GridColumnDetails GridCol = new GridColumnDetails { ArrayIndex = cmbAssigned.IsSelected == true ? (i + 3) : (i + 2), Name = name, HeaderText = dd[i].HeaderText, ColumnType = DataType == MasterDataType.String || DataType == MasterDataType.ParentId || DataType == MasterDataType.MasterName || DataType == MasterDataType.MasterCode || DataType == MasterDataType.Integer ? GridColumnType.TextBlock : DataType == MasterDataType.Date || DataType == MasterDataType.DateTime || DataType == MasterDataType.Time ? GridColumnType.DateTime : GridColumnType.Number, DataType = ColumnDataType.None, ReadOnly = true, Width = dd[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(GridCol);
                            break;
                    }
                }
            }
            // Rows come only from server data, so users cannot add or delete them.
            grdAllocUsers.AllowUserToAddRows = false;
            grdAllocUsers.AllowUserToDeleteRows = false;
            grdAllocUsers.CellSelection = true;
            grdAllocUsers.RowHeaderVisible = true;
            grdAllocUsers.ShowSerialNumber = false;
            grdAllocUsers.ShowCheckBox = true;
            // Clear, Reset and DataBind run before AddRowToGrid so that rows are appended to an
            // empty grid, not to the previous page's rows.
            grdAllocUsers.Clear();
            grdAllocUsers.Reset();
            grdAllocUsers.DataBind();
            // Each data row dr fills cells from dr[1] onward, the last element is never shown, and
            // one element is skipped. Non-assigned example with dr of length 10: k runs 0 to 8,
            // cells 0-5 get dr[1]-dr[6], k=6 skips dr[7], and cells 6-7 get dr[8]-dr[9]. In
            // assigned mode k=7 is skipped instead, so dr[8] is not shown and later elements move
            // one cell left.
            for (int i = 0; i < arrAssignedUsersDetails[0].DataArray.Length; i++)
            {
                grdAllocUsers.AddRowToGrid();
                object[] dr = arrAssignedUsersDetails[0].DataArray[i];
                for (int k = 0; k < dr.Length - 1; k++)
                {
                    if (cmbAssigned.IsSelected == false)
                    {
                        if (k != 6)
                        { //--> Not Display column index
                            if (k < 6)
                            {
                                grdAllocUsers.SetCellText(i, k, dr[k + 1], true);
                            }
                            else
                            {
                                grdAllocUsers.SetCellText(i, k - 1, dr[k + 1], true);
                            }
                        }
                    }
                    else
                    {
                        if (k != 7)
                        {
                            if (k < 8)
                            {
                                grdAllocUsers.SetCellText(i, k, dr[k + 1], true);
                            }
                            else
                            {
                                grdAllocUsers.SetCellText(i, k - 1, dr[k + 1], true);
                            }
                        }
                    }
                }
            }
            // With no rows, the empty array is bound as the source so the grid shows nothing from
            // the previous page.
            grdAllocUsers.GridRows = arrAssignedUsersDetails[0].DataArray.Length;
            if (arrAssignedUsersDetails[0].DataArray.Length == 0) { grdAllocUsers.ArrayDataSource = arrAssignedUsersDetails[0].DataArray; grdAllocUsers.DataBind(); }

            // The navigator width is the sum of column widths plus 35; columns of 40, 200 and 100
            // give 375.
            pnAssignedUser.Width = grdAllocUsers.Columns.Sum(x => x.Width);
            pnAssignedUser.Width = pnAssignedUser.Width + 35;

        }

            /// <summary>
            /// Loads the newly chosen page without a filter and rebuilds the header grid.
            /// LoadDetails starts lstData afresh, but lstDataBody is left as it is, so line edits
            /// from the earlier page stay pending and are sent on the next save.
            /// </summary>
            private void pnAssignedUser_PageChanged(object sender, FControls.FPageNavigation.PageChangedEventArgs e)
        {
            pnAssignedUser.CurrentPage = e.CurrentPage;

            LoadDetails(null);
            SetData();
        }//Paging Event

        /// <summary>
        /// Opens the header customization dialog with the current field list. On save, the new list
        /// is kept locally and sent to the server, and cmbAssigned_Selected reloads. That reload
        /// rebuilds the header columns and discards pending edits.
        /// </summary>
        private void btnCustomize_Click(object sender, RoutedEventArgs e) //-->btnCustomize
        {
            try
            {
                wndGridCustomize wCustomize = new wndGridCustomize(m_lstAssignedUsers[0].lstTreeCustomization.ToArray(), AUT, false);
                wCustomize.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wCustomize.ShowDialog();

                if (wCustomize.DialogResultSave == true)
                {
                    this.m_lstAssignedUsers[0].lstTreeCustomization = wCustomize.GridCustomizationProp.ToList(); ;
                    // The list is sent as the header customization, with false as the line-wise
                    // flag, for this allocation type and company.
                    Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SetAssignedUsersCustomization, wCustomize.GridCustomizationProp.ToList(), AUT, false, GlobalPref.CompId });
                    cmbAssigned_Selected(sender, null);
                }
            }
            catch (Exception err)
            {
                SetValidationMessage(true, err.Message);
            }
        }

        /// <summary>
        /// Opens the load summary window modally, passing the permitted action ids. Exceptions go
        /// to the status bar.
        /// </summary>
        private void btnLoadSummary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndLoadSummary LoadSummary = new wndLoadSummary(m_arrActionId, true);
                LoadSummary.ShowDialog();
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Saves pending edits after several passes over lstDataBody. They drop lines with neither
        /// a user nor a split list, keep only splits with a positive user and quantity, and give
        /// lines without a list an empty one. Lines left with no splits and no user are then
        /// dropped. Finally quantities are multiplied by each line's factor, because the line grid
        /// shows them divided by it. Both lists go to the server, and cmbAssigned_Selected reloads
        /// in the current mode, clearing them.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // First pass: a line stays only if it has a user of its own or a split list, even
                // an empty one.
                lstDataBody = lstDataBody.Where(p => p.AllocatedUserId > 0 || p.lstAllocationQtyData != null).ToList();

                // After this pass every remaining line has a non-null split list, which the Count
                // call in the following filter needs.
                for (int i = 0; i < lstDataBody.Count(); i++)
                {
                    if (lstDataBody[i].lstAllocationQtyData != null && lstDataBody[i].lstAllocationQtyData.Count() > 0)
                    {
                        lstDataBody[i].lstAllocationQtyData = lstDataBody[i].lstAllocationQtyData.Where(p => p.AllocatedUserId > 0 && p.AllocatedQty > 0).ToList();
                    }
                    else
                    {
                        if (lstDataBody[i].lstAllocationQtyData == null)
                        {
                            lstDataBody[i].lstAllocationQtyData = new List<AllocationQtyData>();
                        }
                    }
                }

                //--------------------added for deleting the rows which has value in iAllocateduserid but no values in lstAllocationQtyData
                lstDataBody = lstDataBody.Where(p => p.lstAllocationQtyData.Count() > 0 || p.AllocatedUserId > 0).ToList();

                // Lines whose splits were all filtered out survive only with a user of their own.
                // Then, for example, a line with factor 12 and a split of 2 is sent as 24, and a
                // line with no splits and quantity 3 is sent with quantity 36. Splits are scaled;
                // the line quantity is scaled only when there are none.
                for (int i = 0; i < lstDataBody.Count(); i++)
                {
                    if (lstDataBody[i].lstAllocationQtyData != null && lstDataBody[i].lstAllocationQtyData.Count() > 0)
                    {
                        List<AllocationQtyData> objA = new List<AllocationQtyData>();
                        objA = lstDataBody[i].lstAllocationQtyData.Where(p => p.AllocatedUserId > 0 && p.AllocatedQty > 0).ToList();
                        for (int j = 0; j < objA.Count(); j++)
                        {
                            objA[j].AllocatedQty = objA[j].AllocatedQty * lstDataBody[i].xFactor;
                        }
                    }
                    else
                    {
                        lstDataBody[i].Quantity = lstDataBody[i].Quantity * lstDataBody[i].xFactor;
                    }
                }


                // The count is taken after trimming, so lines cleared of splits and users do not
                // count.
                if (lstDataBody.Count > 0)
                {
                    m_lstAssignedUsers[0].lstTreeCustomization = null;
                    // The server receives lstData, the trimmed lstDataBody, the company, the
                    // allocation type, the mode flag and the current user. A non-zero ReturnData
                    // is treated as failure, and its message is shown.
                    Output op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SetAllocationProgress, lstData, lstDataBody, GlobalPref.CompId, AUT, cmbAssigned.IsSelected, GlobalPref.UserId });
                    int Status = 0;
                    Status = Convert.ToInt32(op.ReturnData);
                    string Message = Convert.ToString(op.Message);
                    if (Status != 0)
                    {
                        SetValidationMessage(true, Message);
                    }
                    else
                    {
                        SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgAUSuccess").ToString()); //--> Saved Successfully
                    }
                    // The reload runs after both success and failure.
                    cmbAssigned_Selected(sender, null);
                }
                else
                {
                    // Nothing is sent when every line was filtered out, even if lstData holds
                    // voucher-level entries.
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgpleaseEnteratleastoneRecordtosave").ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// User ids of 1 or less get every action. Others need the action's id in m_arrActionId; a
        /// null or empty array means no.
        /// </summary>
        bool LoadActions(MenuActions objAction)
        {
            return GlobalPref.UserId <= 1 || (m_arrActionId != null && m_arrActionId.Length > 0 && m_arrActionId.Where(p => p == (int)objAction).Count() > 0);
        }

        /// <summary>
        /// Closes the screen by removing its tab from the hosting tab control. The control must be
        /// the content of an FMDITabItem inside an FMDITab; otherwise the cast throws, and the
        /// exception is rethrown to the caller.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FMDITabItem TabItem = (FMDITabItem)this.Parent;
                FMDITab Parent = (FMDITab)(((FMDITabItem)this.Parent).Parent);
                Parent.RemoveTabItem(TabItem);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shows a message on the shared status bar as an error or as information, passing the same
        /// text for both message arguments.
        /// </summary>
        void SetValidationMessage(bool bIsError, string strMsg)
        {
            if (bIsError == true)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, strMsg, strMsg);
            }
        }

        /// <summary>
        /// Records header-level edits. Leaving the user column replaces the voucher's lstData entry
        /// and copies the user to the voucher's lines in lstDataBody. Those lines come from the
        /// carton rows when carton-wise and from the raw line rows otherwise, and the line grid is
        /// then redrawn. Leaving the priority column replaces the voucher entry with the new
        /// priority. Line copying only reaches lines already loaded for this voucher.
        /// </summary>
        private void grdAllocUsers_CellLeave(object sender, FGrid.CellLeaveEventArgs e) //-->Assigned Users Grid
        {
            try
            {
                int iVoucherId;
                if (e.ColumnName == "iAllocatedUserId")
                {
                    // A row past the loaded data has no voucher. The row after it is deleted while
                    // it lies within GridRows, and nothing is recorded.
                    if (e.RowIndex >= arrAssignedUsersDetails[0].DataArray.Length)
                    {
                        if (e.RowIndex <= grdAllocUsers.GridRows - 1)
                        {
                            grdAllocUsers.DeleteRow(e.RowIndex + 1);
                        }
                        return;
                    }
                    FOptionControl oc;
                    if (cmbAssigned.IsSelected == true)
                    {
                        // Assigned mode takes the Re Assign lookup at position 6. Its iMasterId,
                        // or 0 when empty, becomes the selected id, and without a positive id
                        // nothing is recorded.
                        oc = (sender as FGrid).GetOptionControl(6);
                        oc.SelectedID = (grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId")).ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;
                        if (oc.SelectedID <= 0) { return; }

                        // The voucher id comes from the hidden iHeaderId column of the row being
                        // left.
                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));

                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        // In assigned mode the user comes from the lookup, while the non-assigned
                        // branch reads the iAllocatedUserId cell value instead.
                        objAD.UserId = oc.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));
                        // Removing an older entry first keeps one entry per voucher.
                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count() > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        // The new entry is appended, so lstData order follows edit order.
                        lstData.Add(objAD);
                    }
                    else
                    {
                        oc = (sender as FGrid).GetOptionControl(5);
                        oc.SelectedID = (grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")).ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")) : 0;
                        if (oc.SelectedID <= 0) { return; }

                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));

                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iAllocatedUserId"));
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));
                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count() > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }

                    // A carton row may stand for several transactions joined by commas in element
                    // 0, and each transaction gets its own line entry. Example: ids "101,102" with
                    // iBin "4,5" in the line grid give an entry for 101 at bin 4 and one for 102
                    // at bin 5, both with the header's user.
                    if (chkCartonWise.IsChecked == true)
                    {
                        object[][] arrLWDetails = m_arrCartonRows;
                        for (int i = 0; i < arrLWDetails.Length; i++)
                        {

                            if (Convert.ToInt32(arrLWDetails[i][1] /*Header*/) == iVoucherId)
                            {
                                // Split on commas; a single id yields one element and takes the
                                // single-row branch below.
                                string[] transId = (arrLWDetails[i][0].ToString()).Split(',');
                                if (transId.Length > 1)
                                {
                                    for (int j = 0; j < transId.Length; j++)
                                    {
                                        AllocationLineWise objALC = new AllocationLineWise();
                                        objALC.HeaderId = iVoucherId;
                                        objALC.TransactionId = Convert.ToInt64(transId[j]);
                                        // Seven types carry bins: CWP, PLD, IPD, MachinePacking,
                                        // BreakingControl, QCControl and CWPControl. For them, the
                                        // joined bin, to-bin and to-transaction values come from
                                        // the line-grid row with the same index i as the carton
                                        // row. That holds because setCarton draws the rows in
                                        // order. Other types use zeros.
                                        if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                                        {
                                            string[] binId = Convert.ToString((grdAllocUsersLineWise.GetText(i, "iBin"))).Split(',');
                                            objALC.BinId = Convert.ToInt32(binId[j]);
                                            string[] binTo = Convert.ToString((grdAllocUsersLineWise.GetText(i, "iBinTo"))).Split(',');
                                            objALC.ToBinId = Convert.ToInt32(binTo[j]);
                                            string[] iToTransId = Convert.ToString((grdAllocUsersLineWise.GetText(i, "iToTransactionId"))).Split(',');
                                            objALC.ToTransactionId = Convert.ToInt64(iToTransId[j]);
                                        }
                                        else
                                        {
                                            objALC.BinId = 0;
                                            objALC.ToBinId = 0;
                                            objALC.ToTransactionId = 0;
                                        }
                                        // These entries take the lookup's selected id.
                                        objALC.AllocatedUserId = oc.SelectedID;

                                        // This is the same key every lstDataBody writer uses:
                                        // transaction, bin and to-bin.
                                        if (lstDataBody.Where(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId).ToList().Count() > 0)
                                        {
                                            lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId));
                                        }
                                        lstDataBody.Add(objALC);
                                    }
                                }
                                else
                                {
                                    // A single-transaction carton row is read by position: element
                                    // 0 is the transaction and 5 the quantity. For bin types, 8 is
                                    // the bin, 10 the to-bin, 12 the to-transaction and 13 the
                                    // factor; other types keep the factor at 8.
                                    AllocationLineWise objALC = new AllocationLineWise();
                                    objALC.HeaderId = iVoucherId;
                                    objALC.TransactionId = Convert.ToInt64(arrLWDetails[i][0]);
                                    objALC.Quantity = Convert.ToDecimal(arrLWDetails[i][5]);
                                    if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                                    {
                                        objALC.BinId = Convert.ToInt32(arrLWDetails[i][8]);
                                        objALC.ToBinId = Convert.ToInt32(arrLWDetails[i][10]);
                                        objALC.ToTransactionId = Convert.ToInt64(arrLWDetails[i][12]);
                                        objALC.xFactor = Convert.ToDecimal(arrLWDetails[i][13]);
                                    }
                                    else
                                    {
                                        objALC.BinId = 0;
                                        objALC.ToBinId = 0;
                                        objALC.ToTransactionId = 0;
                                        objALC.xFactor = Convert.ToDecimal(arrLWDetails[i][8]);
                                    }
                                    objALC.AllocatedUserId = oc.SelectedID;

                                    if (lstDataBody.Where(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId).ToList().Count() > 0)
                                    {
                                        lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId));
                                    }
                                    lstDataBody.Add(objALC);
                                }
                                // Writes back to the line grid's user cell the user now recorded
                                // for this row's transactions. They are matched pairwise with the
                                // joined bins, or with bin 0 for Gate. The last match wins, and 0
                                // is written when none matches.
                                if (lstDataBody.Count > 0)
                                {
                                    int iBinId = 0;
                                    int iUserId = 0;
                                    string[] transids = Convert.ToString(arrLWDetails[i][0]).Split(',');
                                    if (AUT != AllocationType.Gate)
                                    {
                                        string[] iBinids = Convert.ToString(arrLWDetails[i][8]).Split(',');
                                        for (int n = 0; n < transids.Length; n++)
                                        {
                                            if (lstDataBody.Select(p => p).ToArray().Where(p => p.TransactionId == Convert.ToInt64(transids[n]) && p.BinId == Convert.ToInt32(iBinids[n])).ToArray().Count() > 0)
                                            {
                                                iUserId = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transids[n]) && p.BinId == Convert.ToInt32(iBinids[n])).Select(p => p.AllocatedUserId).First();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int n = 0; n < transids.Length; n++)
                                        {
                                            if (lstDataBody.Select(p => p).ToArray().Where(p => Convert.ToString(p.TransactionId) == transids[n] && p.BinId == iBinId).ToArray().Count() > 0)
                                            {
                                                iUserId = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transids[n]) && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                            }
                                        }
                                    }
                                    // The user cell is found by name, so it is reached wherever
                                    // the customization places it.
                                    grdAllocUsersLineWise.SetCellText(i, grdAllocUsersLineWise.GetColumnIndex("AllocatedUserId"), iUserId, true);
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // Without cartons, each raw line row of this voucher gets the header's
                        // user in element 6, so later redraws show it. A line entry is also built
                        // from the row's positional values.
                        for (int i = 0; i < arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray.Length; i++)
                        {
                            if (Convert.ToInt32(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][1] /*Header*/) == iVoucherId)
                            {
                                arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][6] = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iAllocatedUserId"));

                                AllocationLineWise objALC = new AllocationLineWise();
                                objALC.HeaderId = iVoucherId;
                                objALC.TransactionId = Convert.ToInt64(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][0]);
                                // Element 5 already holds the quantity divided by the factor in
                                // CreateAllocUserLineWiseGrid; btnSave_Click multiplies it back.
                                objALC.Quantity = Convert.ToDecimal(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][5]);
                                if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                                {
                                    objALC.BinId = Convert.ToInt32(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][8]);
                                    objALC.ToBinId = Convert.ToInt32(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][10]);
                                    objALC.ToTransactionId = Convert.ToInt64(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][12]);
                                    objALC.xFactor = Convert.ToDecimal(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][13]);
                                }
                                else
                                {
                                    objALC.BinId = 0;
                                    objALC.ToBinId = 0;
                                    objALC.ToTransactionId = 0;
                                    objALC.xFactor = Convert.ToDecimal(arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][8]);
                                }
                                objALC.AllocatedUserId = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iAllocatedUserId"));

                                if (lstDataBody.Where(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId).ToList().Count() > 0)
                                {
                                    lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId));
                                }
                                lstDataBody.Add(objALC);
                            }
                        }

                        // Redraws the line grid with only this voucher's rows. Cell 6 prefers the
                        // user in lstDataBody for the row's transaction and bin, using bin 0 for
                        // Gate. Example: dr[0]=501 and dr[8]=3 with a pending entry for (501, 3,
                        // user 9) shows user 9.
                        List<object[]> Line = new List<object[]>();
                        for (int i = 0; i < arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray.Length; i++)
                        {
                            object[] dr = arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i];
                            if (Convert.ToInt32(dr[1]) == iVoucherId)
                            {
                                Line.Add(dr);
                            }
                        }
                        // The line grid is emptied, reset and rebound before the rows are
                        // appended.
                        grdAllocUsersLineWise.GridRows = 0;
                        grdAllocUsersLineWise.Clear();
                        grdAllocUsersLineWise.Reset();
                        grdAllocUsersLineWise.DataBind();
                        for (int i = 0; i < Line.ToArray().Length; i++)
                        {
                            grdAllocUsersLineWise.AddRowToGrid();
                            object[] dr = Line.ToArray()[i];
                            for (int k = 0; k < dr.Length; k++)
                            {
                                if (k == 6 && lstDataBody.Count > 0)
                                {
                                    long iTranId = Convert.ToInt64(dr[0]);
                                    int iBinId = 0;
                                    if (AUT != AllocationType.Gate)
                                    {
                                        iBinId = Convert.ToInt32(dr[8]);
                                    }
                                    if (lstDataBody.Select(p => p).ToArray().Where(p => p.TransactionId == iTranId && p.BinId == iBinId).ToArray().Count() > 0)
                                    {
                                        int iUserId = lstDataBody.Where(p => p.TransactionId == iTranId && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                        grdAllocUsersLineWise.SetCellText(i, k, iUserId, true);
                                    }
                                    else
                                    {
                                        grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                    }
                                }
                                else
                                {
                                    grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                }
                            }
                        }
                    }
                }
                else if (e.ColumnName == "iPriority")
                {
                    // A priority change records the voucher entry with the lookup's current user,
                    // or 0 when none is chosen. Unlike the user column, it is recorded even
                    // without a user. Assigned mode reads the lookup at 6, non-assigned mode at 5.
                    FOptionControl ocPrio;
                    if (cmbAssigned.IsSelected == true)
                    {
                        ocPrio = (sender as FGrid).GetOptionControl(6);
                        ocPrio.SelectedID = (grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId")).ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;

                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));

                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = ocPrio.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));
                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count() > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }
                    else
                    {
                        ocPrio = (sender as FGrid).GetOptionControl(5);
                        ocPrio.SelectedID = (grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")).ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")) : 0;

                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));

                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = ocPrio.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));
                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count() > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Fetches one page of vouchers for the current mode, carton setting and filter, and stores
        /// it for SetData. It always starts lstData afresh. When data comes back, the header grid
        /// is cleared and the stored result and header fields are replaced. The line field list is
        /// set to null so the next line load asks for it again. Errors are reported, not thrown.
        /// </summary>
        private void LoadDetails(AllocationDataFilter ADF)
        {
            try
            {
                // A null filter becomes a default filter object, so the request always carries
                // one. Page changes, mode switches and the carton box all pass null, so only
                // btnFilter_Click loads with a filter.
                if (ADF == null)
                { ADF = new AllocationDataFilter(); }

                lstData = new List<AllocationData>();
                if (m_Fields != null)
                {
                    m_Fields.Select(p => new GridCustomization { Caption = p.Caption, FieldId = p.FieldId, FieldName = p.FieldName, IsSelected = p.IsSelected }).ToList();
                }
                Output op;
                int PageNo = Convert.ToInt32(pnAssignedUser.CurrentPage);
                // The two requests differ only in the third argument, which is true in assigned
                // mode.
                if (cmbAssigned.IsSelected == true)
                {
                    op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedUsers, PageNo, AUT, true, true, ADF, GlobalPref.CompId, GlobalPref.LanguageId, chkCartonWise.IsChecked, true });
                }
                else
                {
                    op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedUsers, PageNo, AUT, false, true, ADF, GlobalPref.CompId, GlobalPref.LanguageId, chkCartonWise.IsChecked, true });
                }
                // When no data comes back, the previous result and grid stay in place.
                if (op.ReturnData != null)
                {
                    grdAllocUsers.Clear();
                    grdAllocUsers.Reset();
                    arrAssignedUsersDetails = null;
                    m_arrAllFields = null;
                    m_arrAllFieldsBody = null;
                    arrAssignedUsersDetails = (AssignedUsers[])op.ReturnData;
                    // The header customization comes with every successful load, so SetData builds
                    // columns from the server's current list.
                    m_arrAllFields = arrAssignedUsersDetails[0].lstTreeCustomization.ToArray();

                    // The voucher count feeds both this box and the page count below.
                    txtNoOfVouchers.Text = Convert.ToString(arrAssignedUsersDetails[0].iVouchersCount);
                    // The group id box is reset to the server's next group id, from which
                    // btnApplyGroupId_Click numbers groups.
                    txtGroupId.Text = Convert.ToString(arrAssignedUsersDetails[0].sGroupPickId);
                }
                // Any server message is shown as an error, and the method stops before the page
                // count and m_lstAssignedUsers are updated.
                if (op.Message != string.Empty)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, op.Message, op.Message);//message to be displayed
                    return;
                }

                // The page count is set only when loading page 0, as voucher count / 20 + 1 in
                // integer division; 45 vouchers give 3 pages.
                if (pnAssignedUser.CurrentPage == 0)
                {
                    pnAssignedUser.TotalPage = Convert.ToUInt32(arrAssignedUsersDetails[0].iVouchersCount / 20 + 1);
                }
                // m_lstAssignedUsers follows the result. When nothing is returned, a notice goes
                // to the status bar and it becomes an empty list.
                if (arrAssignedUsersDetails != null && arrAssignedUsersDetails.Length > 0)
                {
                    m_lstAssignedUsers = arrAssignedUsersDetails.ToList();
                }
                else
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.None, GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString(), GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString());
                    m_lstAssignedUsers = new List<AssignedUsers>();
                }

            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Sends a fixed series of requests with literal arguments for pending work, progress,
        /// allocation types and pending vouchers, and ignores every result. Only exceptions reach
        /// the status bar.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int PageNo = Convert.ToInt32(pnAssignedUser.CurrentPage);

                int[] VoucherTypes = new int[] { (int)VoucherType.CWP };

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetPendingWork, 8961, 9216, 3, 10, 1, AllocationStatus.Default, false, 0, GlobalPref.CompId, GlobalPref.LanguageId, 0, 0, true });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetPendingWork, (int)VoucherType.GateEntry, 9216, 3, 10, 1, AllocationStatus.Default, false, 0, GlobalPref.CompId, GlobalPref.LanguageId, 0, 0, true });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetPendingWork, (int)VoucherType.CWP, 11264, 3, 10, 1, AllocationStatus.Inprogress, true, 313, GlobalPref.CompId, GlobalPref.LanguageId, 0, 0, true });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetPendingWork, (int)VoucherType.PLD, (int)VoucherType.PLDTRF, 40, 300, 1, AllocationStatus.Default, true, 0, GlobalPref.CompId, GlobalPref.LanguageId, 0, 0, false });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetProgress, VoucherTypes, AllocationStatus.Default, false, 0, GlobalPref.CompId, 0, false });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAllocationTypeList, AllocationType.Gate, GlobalPref.CompId, GlobalPref.LanguageId});

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetPending, (int)VoucherType.GateEntry, "69", 0, 0, AllocationStatus.Inprogress, GlobalPref.CompId, "", true });

                // Two progress records, with voucher numbers "1" and "2" and both in progress, are
                // then passed to the removal request for Gate.
                List<AllocationProgress> AP = new List<AllocationProgress>();
                AllocationProgress TestAp = new AllocationProgress();
                TestAp.VoucherNo = "1";
                TestAp.Status = AllocationStatus.Inprogress;
                AP.Add(TestAp);
                TestAp = new AllocationProgress();
                TestAp.VoucherNo = "2";
                TestAp.Status = AllocationStatus.Inprogress;
                AP.Add(TestAp);
                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.RemoveAllocationProgress, AP, AllocationType.Gate, 2, GlobalPref.CompId });
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }


        //grdAllocUsersLineWise
        public void CreateAllocUserLineWiseGrid()
        {
            // Builds the line grid's columns from m_arrAllFieldsBody, fills it with every loaded
            // line row, and hides it; grdAllocUsers_Click then refills it with the selected
            // voucher's rows and shows it. Column ArrayIndex equals the position among existing
            // fields, and cell k is filled from row element k, with no offset as in the header
            // grid. Each quantity is divided by its factor, both in the grid and in the stored
            // row. The method does nothing until line customization has been loaded.
            if (m_arrAllFieldsBody == null)
            {
                return;
            }
            GridCustomization[] dd = m_arrAllFieldsBody.Where(p => p.Exist == true).ToArray();
            GridColumnDetails objGridColDt = new GridColumnDetails();

            // The fifth existing field is renamed so that the switch below builds it as the carton
            // column in carton mode and as the product name otherwise. At least five existing
            // fields are needed.
            if (chkCartonWise.IsChecked == true)
            {
                dd[4].FieldName = "sCarton";
                dd[4].HeaderText = "Carton";
            }
            else
            {
                dd[4].FieldName = "sProductName";
                dd[4].HeaderText = "Product name";
            }
            // Cleared so that a rebuild does not append columns.
            if (grdAllocUsersLineWise.Columns != null) { grdAllocUsersLineWise.Columns.Clear(); }
            try
            {
                string name = "";
                for (int i = 0; i < dd.Length; i++)
                {
                    if (dd[i].Exist == true)
                    {
                        name = dd[i].FieldName;
                        switch (name) //--filedname local
                        {
                            case "iTransactionId":
                                // The id columns are hidden but must exist, because the cell-leave
                                // and quantity handlers read TransactionId and HeaderId by these
                                // names.
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "TransactionId", Name = "TransactionId", DataPropertyname = "TransactionId", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);

                                break;
                            case "iHeaderId":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "HeaderId", Name = "HeaderId", DataPropertyname = "HeaderId", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);

                                break;
                            case "iProductId":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "ProductId", Name = "ProductId", DataPropertyname = "ProductId", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);

                                break;
                            case "sProduct":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "Product code", Name = "sProduct", DataPropertyname = "sProduct", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = dd[i].Width == 0 ? 150 : dd[i].Width, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "sProductName":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "Product name", Name = "sProductName", DataPropertyname = "sProductName", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = dd[i].Width == 0 ? 150 : dd[i].Width, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "sCarton":
                                // The carton column is not hidden, but it starts with zero width.
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "Cartons", Name = "sCarton", DataPropertyname = "sCarton", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, ReadOnly = true, Hidden = false };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "Quantity":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "Quantity", Name = "Quantity", DataPropertyname = "Quantity", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = dd[i].Width == 0 ? 100 : dd[i].Width, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "AllocatedUserId":
                                // The user column is created hidden.
                                // grdAllocUsersLineWise_CellLeave reacts to its name, and
                                // grdAllocUsers_CellLeave finds it by name to write the header's
                                // user.
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, DataPropertyname = "AllocatedUserId", DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.All, DisplayColumn = "sName", Name = "AllocatedUserId", HeaderText = "Assigned To", Hidden = true, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, MandatoryFields = "iMasterId,sName,sCode" };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "iUnitId":
                                objGridColDt = new GridColumnDetails { DataPropertyname = "iUnitId", ArrayIndex = i, DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.Unit, DisplayColumn = "sName", Name = "iUnitId", HeaderText = dd[i].HeaderText, Hidden = false, Width = dd[i].Width == 0 ? 150 : dd[i].Width, Sort = true, MandatoryFields = "iMasterId,sName,sCode", ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "iBin":
                                // The bin, to-bin, to-transaction and factor columns are hidden.
                                // The cell-leave and quantity handlers still read them by name to
                                // build line entries and user filters.
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "iBin", Name = "iBin", DataPropertyname = "iBin", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "sBin":
                                // For BreakingControl and CWPControl, the from-bin name is hidden
                                // and the to-bin column is headed Bin instead.
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = dd[i].HeaderText, Name = "sBin", DataPropertyname = "sBin", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = dd[i].Width == 0 ? 100 : dd[i].Width, ReadOnly = true, Hidden = AUT == AllocationType.BreakingControl || AUT == AllocationType.CWPControl ? true : false };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "iBinTo":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = "iBinTo", Name = "iBinTo", DataPropertyname = "iBinTo", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "sBinTo":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = AUT == AllocationType.BreakingControl || AUT == AllocationType.CWPControl ? "Bin" : dd[i].HeaderText, Name = "sBinTo", DataPropertyname = "sBinTo", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = dd[i].Width == 0 ? 100 : dd[i].Width, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "iToTransactionId":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = dd[i].HeaderText, Name = "iToTransactionId", DataPropertyname = "iToTransactionId", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, ReadOnly = true, Hidden = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            case "XFactor":
                                objGridColDt = new GridColumnDetails { ArrayIndex = i, HeaderText = dd[i].HeaderText, Name = "XFactor", DataPropertyname = "XFactor", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.None, Width = 0, ReadOnly = true, Hidden = true };
                                grdAllocUsersLineWise.Columns.Add(objGridColDt);
                                break;
                            default:
                                // Unlike the header grid, the string type is not in the text list
                                // here, so string fields get the number column type.
                                MasterDataType DataType = (MasterDataType)dd[i].DataType;
                                GridColumnDetails GridCol = new GridColumnDetails { ArrayIndex = i, Name = name, HeaderText = dd[i].HeaderText, ColumnType = DataType == MasterDataType.ParentId || DataType == MasterDataType.MasterName || DataType == MasterDataType.MasterCode || DataType == MasterDataType.Integer ? GridColumnType.TextBlock : DataType == MasterDataType.Date || DataType == MasterDataType.DateTime || DataType == MasterDataType.Time ? GridColumnType.DateTime : GridColumnType.Number, DataType = ColumnDataType.None, ReadOnly = true, Width = dd[i].Width, Sort = true };
                                grdAllocUsersLineWise.AddColumnToGrid(GridCol);
                                break;
                        }
                    }
                }
                // Users cannot add or delete line rows, and each row gets a selection box.
                grdAllocUsersLineWise.AllowUserToAddRows = false;
                grdAllocUsersLineWise.AllowUserToDeleteRows = false;
                grdAllocUsersLineWise.CellSelection = true;
                grdAllocUsersLineWise.RowHeaderVisible = true;
                grdAllocUsersLineWise.ShowSerialNumber = false;
                grdAllocUsersLineWise.ShowCheckBox = true;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.DataBind();

                // Without line rows the method stops after building the columns, before the
                // quantity division and the hide step.
                if (arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray == null) { return; }
                // Every loaded row is drawn here, whatever its voucher; the caller redraws with
                // the selected voucher's rows.
                for (int i = 0; i < arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray.Length; i++)
                {
                    grdAllocUsersLineWise.AddRowToGrid();
                    object[] dr = arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i];
                    for (int k = 0; k < dr.Length; k++)
                    {
                        grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                    }
                }

                // Rows shorter than 14 elements are divided by element 8 and longer ones by
                // element 13, the same positions where the cell-leave handlers read the factor.
                // Example: dr[5]=24 and dr[13]=12 with two decimals make both the cell and dr[5]
                // 2.00. grdAllocUsers_Click replaces the rows from the server before each call, so
                // each row is divided only once. A zero factor throws and is reported by the catch
                // below.
                for (int i = 0; i < arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray.Length; i++)
                {
                    object[] dr = arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i];
                    if (dr.Length < 14)
                    {
                        grdAllocUsersLineWise.SetCellText(i, "Quantity", Math.Round(Convert.ToDecimal(dr[5]) / Convert.ToDecimal(dr[8]), iNoOfDecimals));
                        arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][5] = Math.Round(Convert.ToDecimal(dr[5]) / Convert.ToDecimal(dr[8]), iNoOfDecimals);
                    }
                    else
                    {
                        grdAllocUsersLineWise.SetCellText(i, "Quantity", Math.Round(Convert.ToDecimal(dr[5]) / Convert.ToDecimal(dr[13]), iNoOfDecimals));
                        arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i][5] = Math.Round(Convert.ToDecimal(dr[5]) / Convert.ToDecimal(dr[13]), iNoOfDecimals);
                    }
                }

                // Hidden until the caller has refilled the grid for the selected voucher.
                grdAllocUsersLineWise.Visibility = Visibility.Hidden;
                btnCustomizeDetails.IsEnabled = false;
                grdAllocUsersLineWise.AllowUserToAddRows = false;
                grdAllocUsersLineWise.AllowUserToDeleteRows = false;
                grdAllocUsersLineWise.CellSelection = true;
                grdAllocUsersLineWise.RowHeaderVisible = true;
                grdAllocUsersLineWise.ShowCheckBox = true;
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Loads the selected header row's lines and shows them; a null argument means
        /// grdAllocUsers_CellEnter already set iCurrentRowIndex. It returns early for the row
        /// already loaded. Otherwise it fetches the lines, takes the line customization when
        /// requested, builds the line grid, and redraws only this voucher's rows, grouped by carton
        /// when the box is checked. iPrevRowIndex is updated only when the whole path completes.
        /// </summary>
        private void grdAllocUsers_Click(object sender, FGrid.ClickEventArgs e)
        {

            try
            {
                if (e != null)
                {
                    iCurrentRowIndex = e.RowIndex;
                }
                if (iCurrentRowIndex >= 0)
                {
                    // Shown before the early return, so a row that was already loaded becomes
                    // visible again.
                    grdAllocUsersLineWise.Visibility = System.Windows.Visibility.Visible;
                    if (iCurrentRowIndex == iPrevRowIndex) { return; }

                    int iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(iCurrentRowIndex, "iHeaderId"));
                    int PageNo = Convert.ToInt32(pnAssignedUser.CurrentPage);

                    Output op;
                    AllocationDataFilter objFltr = new AllocationDataFilter();
                    objFltr.IsCarton = (chkCartonWise.IsChecked == true ? true : false);
                    // Customization is requested whenever none is cached, even when the flag was
                    // cleared.
                    if (m_arrAllFieldsBody == null || m_arrAllFieldsBody.Count() <= 0)
                    {
                        bLoadLineWiseCustomization = true;
                    }
                    if (cmbAssigned.IsSelected == true)
                    {
                        op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAllocationLines, iVoucherType, iVoucherId, true, AUT, bLoadLineWiseCustomization, objFltr, GlobalPref.CompId, GlobalPref.LanguageId });
                    }
                    else
                    {
                        op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAllocationLines, iVoucherType, iVoucherId, false, AUT, bLoadLineWiseCustomization, objFltr, GlobalPref.CompId, GlobalPref.LanguageId });
                    }
                    // The line list is replaced by one new entry whose rows come from the first
                    // returned element. Anything stored in the earlier entry, such as
                    // AllocatedUserId values set by the line cell-leave handler, is dropped.
                    List<AllocationLineWise> abc = new List<AllocationLineWise>();
                    AllocationLineWise dsa = new AllocationLineWise();
                    abc.Add(dsa);
                    arrAssignedUsersDetails[0].lstAllocationLineWise = abc;
                    arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray = ((List<AllocationLineWise>)(op.ReturnData))[0].DataArray;
                    // When customization was requested, both the entry and m_arrAllFieldsBody take
                    // the server's list. Otherwise the entry gets the cached list when it has none
                    // of its own.
                    if (bLoadLineWiseCustomization == true)
                    {
                        arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody = ((List<AllocationLineWise>)(op.ReturnData))[0].lstTreeCustomizationBody;
                        m_arrAllFieldsBody = arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody.ToArray();

                    }
                    else if (arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody.Count == 0 && m_arrAllFieldsBody.Count() > 0)
                    {
                        arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody = m_arrAllFieldsBody.ToList();
                    }

                    CreateAllocUserLineWiseGrid();
                    // Cleared only after the grid is built, so a failure above leaves the next
                    // selection asking for customization again.
                    bLoadLineWiseCustomization = false;
                    //TO SET DATA FOR ADDED ROW FOR CARTON WISE

                    List<object[]> obj = new List<object[]>();
                    for (int i = 0; i < arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray.Length; i++)
                    {
                        object[] dr = arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i];
                        // Element 1 of a line row is its voucher id, and only rows of the selected
                        // voucher are drawn.
                        if (Convert.ToInt32(dr[1]) == iVoucherId)
                        {
                            obj.Add(dr);
                        }
                    }

                    grdAllocUsersLineWise.GridRows = 0;
                    grdAllocUsersLineWise.Clear();
                    grdAllocUsersLineWise.Reset();
                    grdAllocUsersLineWise.DataBind();

                    List<object[]> objfinal = new List<object[]>();

                    // Carton grouping needs the sCarton field in the line customization. Without
                    // it, a message is shown and the grid stays empty.
                    if (chkCartonWise.IsChecked == true)
                    {
                        if (arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody.Where(s => s.FieldName == "sCarton").Count() == 0)
                        {
                            SetValidationMessage(true, "Select the Carton Field From the CustomizeFields");
                            return;
                        }
                        else if (obj.Count() >= 1 && obj[0].Count() >= 8)
                        {
                            // Rows are grouped by element 4. A group with several rows becomes one
                            // row copied from its last member, with element 0 holding the
                            // comma-joined transaction ids and element 5 the total. Example:
                            // transactions 101 and 102 in one carton, with quantities 2 and 3,
                            // become one row "101,102" with 5.
                            foreach (var groupobj in obj.GroupBy(p => p.ElementAt(4)))
                            {
                                string groupid;
                                // Convert.ToString gives an empty string for a null key, and
                                // members are reselected by string comparison, so a null carton
                                // and an empty carton land in the same set.
                                if (Convert.ToString(groupobj.Key) == "")
                                {
                                    groupid = "";
                                }
                                else
                                {
                                    groupid = Convert.ToString(groupobj.Key);
                                }
                                var Car = obj.Where(p => Convert.ToString(p.ElementAt(4)) == groupid).ToArray();
                                if (Car.Count() > 1)
                                {
                                    // Each quantity is converted to an unsigned whole number
                                    // before summing, rounding to the nearest and to even on a
                                    // tie, so 2.5 becomes 2. A negative quantity throws.
                                    int Qty = Convert.ToInt32(Car.Sum(x => Convert.ToUInt32(x.ElementAt(5))));
                                    string Trnanss = string.Join(",", Car.Select(a => a.ElementAt(0)).ToArray());

                                    // The row is cloned so that the stored raw row keeps its own
                                    // values.
                                    object[] temp = (object[])Car[Car.Count() - 1].Clone();
                                    temp[0] = Trnanss;
                                    temp[5] = Qty;
                                    if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                                    {
                                        // For bin types, bins (8), factors (9), to-bins (10),
                                        // element 11 and to-transactions (12) are joined in the
                                        // same member order as the ids. Position j in each list
                                        // therefore belongs to the j-th transaction.
                                        string iBinid = string.Join(",", Car.Select(a => a.ElementAt(8)).ToArray());
                                        string ToiBinid = string.Join(",", Car.Select(a => a.ElementAt(10)).ToArray());
                                        string iTotranId = string.Join(",", Car.Select(a => a.ElementAt(12)).ToArray());
                                        string iToBinId = string.Join(",", Car.Select(a => a.ElementAt(11)).ToArray());
                                        string XFactor = string.Join(",", Car.Select(a => a.ElementAt(9)).ToArray());
                                        temp[8] = iBinid;
                                        temp[10] = ToiBinid;
                                        temp[12] = iTotranId;
                                        temp[11] = iToBinId;
                                        temp[9] = XFactor;
                                    }

                                    objfinal.Add(temp);
                                }
                                else
                                {
                                    // A single-row group keeps the stored row itself.
                                    objfinal.Add(Car[Car.Count() - 1]);
                                }
                            }

                            // setCarton draws the rows and records them in m_arrCartonRows. This
                            // path then shows the grid and enables line customization whatever
                            // setCarton chose.
                            setCarton(objfinal, iCurrentRowIndex);
                            grdAllocUsersLineWise.Visibility = System.Windows.Visibility.Visible;
                            btnCustomizeDetails.IsEnabled = true;
                        }

                    }
                    else
                    {
                        // Plain lines are copied cell by cell. Cell 6 shows the pending user from
                        // lstDataBody for the row's transaction and bin, with bin 0 for Gate, and
                        // column 8 is hidden when the carton box is unchecked.
                        for (int i = 0; i < obj.ToArray().Length; i++)
                        {

                            grdAllocUsersLineWise.AddRowToGrid();
                            object[] dr = obj.ToArray()[i];
                            for (int k = 0; k < dr.Length; k++)
                            {
                                if (k == 6 && lstDataBody.Count > 0)
                                {
                                    long iTranId = Convert.ToInt64(dr[0]);
                                    int iBinId = 0;
                                    if (AUT != AllocationType.Gate)
                                    {
                                        iBinId = Convert.ToInt32(dr[8]);
                                    }

                                    if (lstDataBody.Select(p => p).ToArray().Where(p => p.TransactionId == iTranId && p.BinId == iBinId).ToArray().Count() > 0)
                                    {
                                        int iUserId = lstDataBody.Where(p => p.TransactionId == iTranId && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                        grdAllocUsersLineWise.SetCellText(i, k, iUserId, true);
                                    }
                                    else
                                    {
                                        grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                    }
                                }
                                else
                                {
                                    if (k == 8)
                                    {
                                        if (chkCartonWise.IsChecked == false)
                                        {
                                            grdAllocUsersLineWise.Columns[k].Hidden = true;
                                        }
                                    }
                                    if (k == 8)
                                    {
                                        if (chkCartonWise.IsChecked == true)
                                        {
                                            grdAllocUsersLineWise.Columns[k].Hidden = false;
                                            grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                            continue;  
                                        }
                                    }
                                    grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                }
                            }
                        }

                        grdAllocUsersLineWise.Visibility = Visibility.Visible;
                        btnCustomizeDetails.IsEnabled = true;
                    }
                    // Only now is the row remembered, so an early return above lets the next
                    // selection retry.
                    iPrevRowIndex = iCurrentRowIndex;
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Records a line-level user when the "Assigned To" cell is left. The header entry is
        /// marked line-wise, with user 0, and takes priority and group id from its voucher's row.
        /// </summary>
        private void grdAllocUsersLineWise_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnName == "AllocatedUserId")
                {
                    // In carton mode the row's TransactionId, iBin, iBinTo and iToTransactionId
                    // cells hold comma-joined values in the same order. Each position becomes one
                    // line entry, and all of them share the row's total quantity and the chosen
                    // user.
                    if (chkCartonWise.IsChecked == true)
                    {
                        // Split always returns at least one element, so a single id runs the loop
                        // once.
                        string[] arrTrans = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId")).Split(',');
                        if (arrTrans != null && arrTrans.Length > 0)
                        {
                            for (int i = 0; i < arrTrans.Length; i++)
                            {

                                long iTransactionId = Convert.ToInt64(arrTrans[i]);

                                if (arrAssignedUsersDetails[0].lstAllocationLineWise.FindIndex(x => x.TransactionId == iTransactionId) != -1)
                                {
                                    arrAssignedUsersDetails[0].lstAllocationLineWise[i].AllocatedUserId = Convert.ToInt32(grdAllocUsersLineWise.GetValue(e.RowIndex, "AllocatedUserId"));
                                }
                                // The user comes from the lookup at position 6 as its iMasterId,
                                // or 0 when it is empty.
                                FOptionControl oc = (sender as FGrid).GetOptionControl(6);
                                oc.SelectedID = (grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId")).ToString() != "" ? Convert.ToInt32(grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;
                                AllocationLineWise obj = new AllocationLineWise();
                                obj.HeaderId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "HeaderId"));
                                // The quantity read is the row's carton total as shown, which is
                                // after division by the factor.
                                obj.Quantity = Convert.ToDecimal(grdAllocUsersLineWise.GetText(e.RowIndex, "Quantity"));
                                obj.TransactionId = Convert.ToInt64(arrTrans[i]);
                                if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                                {
                                    string[] binId = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin")).Split(',');
                                    obj.BinId = Convert.ToInt32(binId[i]);
                                    string[] binTo = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo")).Split(',');
                                    obj.ToBinId = Convert.ToInt32(binTo[i]);
                                    string[] iToTransId = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iToTransactionId")).Split(',');
                                    obj.ToTransactionId = Convert.ToInt64(iToTransId[i]);
                                }
                                else
                                {
                                    obj.BinId = 0;
                                    obj.ToBinId = 0;
                                    obj.ToTransactionId = 0;
                                }
                                obj.AllocatedUserId = oc.SelectedID;

                                // Replacing by transaction, bin and to-bin keeps one entry per
                                // line.
                                if (lstDataBody.Where(x => x.TransactionId == obj.TransactionId && x.BinId == obj.BinId && x.ToBinId == obj.ToBinId ).ToList().Count() > 0)
                                {
                                    int iIndex = lstDataBody.FindIndex(p => p.TransactionId == obj.TransactionId && p.BinId == obj.BinId && p.ToBinId == obj.ToBinId);
                                    lstDataBody.RemoveAt(iIndex);
                                }
                                lstDataBody.Add(obj);

                                // Because the voucher is now assigned by line, its voucher entry
                                // carries no user, and any existing entry for the voucher is
                                // replaced.
                                AllocationData objAD = new AllocationData();
                                objAD.HeaderId = obj.HeaderId;
                                objAD.UserId = 0;
                                objAD.LineWiseAllocation = true;
                                // The voucher row is found by id in the header grid. When it is
                                // absent, the last checked row stands in.
                                int iEditedHeaderRow = GetHeaderRowIndex(objAD.HeaderId);
                                objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(iEditedHeaderRow, "iPriority"));
                                objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(iEditedHeaderRow, "sGroupPickId"));
                                if (lstData.Where(x => x.HeaderId == objAD.HeaderId).ToList().Count() > 0)
                                {
                                    int iIndexoflstData = lstData.FindIndex(p => p.HeaderId == obj.HeaderId);
                                    lstData.RemoveAt(iIndexoflstData);
                                }
                                lstData.Add(objAD);
                            }
                        }
                    }
                    else
                    {
                        // Without cartons, the row is one transaction and its values are read
                        // directly.
                        long iTransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId"));

                        int arrIndex = arrAssignedUsersDetails[0].lstAllocationLineWise.FindIndex(x => x.TransactionId == iTransactionId);
                        if (arrIndex != -1)
                        {
                            // A stored line entry with this transaction, if any, also takes the
                            // new user.
                            arrAssignedUsersDetails[0].lstAllocationLineWise[arrIndex].AllocatedUserId = Convert.ToInt32(grdAllocUsersLineWise.GetValue(e.RowIndex, "AllocatedUserId"));
                        }
                        FOptionControl oc = (sender as FGrid).GetOptionControl(6);
                        oc.SelectedID = (grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId")).ToString() != "" ? Convert.ToInt32(grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;
                        AllocationLineWise obj = new AllocationLineWise();
                        obj.HeaderId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "HeaderId"));
                        obj.TransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId"));
                        obj.Quantity = Convert.ToDecimal(grdAllocUsersLineWise.GetText(e.RowIndex, "Quantity"));
                        if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                        {
                            obj.BinId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin"));
                            obj.ToBinId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo"));
                            obj.ToTransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "iToTransactionId"));
                            // The factor is read in both branches, since btnSave_Click multiplies
                            // line quantities by it.
                            obj.xFactor = Convert.ToDecimal(grdAllocUsersLineWise.GetText(e.RowIndex, "XFactor"));
                        }
                        else
                        {
                            obj.BinId = 0;
                            obj.ToBinId = 0;
                            obj.ToTransactionId = 0;
                            obj.xFactor = Convert.ToDecimal(grdAllocUsersLineWise.GetText(e.RowIndex, "XFactor"));
                        }
                        obj.AllocatedUserId = oc.SelectedID;

                        if (lstDataBody.Where(x => x.TransactionId == obj.TransactionId && x.BinId == obj.BinId && x.ToBinId == obj.ToBinId ).ToList().Count() > 0)
                        {
                            lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == obj.TransactionId && x.BinId == obj.BinId && x.ToBinId == obj.ToBinId));
                        }
                        lstDataBody.Add(obj);

                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = obj.HeaderId;
                        objAD.UserId = 0;
                        objAD.LineWiseAllocation = true;
                        int iEditedHeaderRow = GetHeaderRowIndex(objAD.HeaderId);
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(iEditedHeaderRow, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(iEditedHeaderRow, "sGroupPickId"));
                        if (lstData.Where(x => x.HeaderId == objAD.HeaderId).ToList().Count() > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == objAD.HeaderId));
                        }
                        lstData.Add(objAD);
                    }
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Redraws the line grid for the header row whose selection box changed, using the line
        /// rows already loaded, and remembers the row for GetHeaderRowIndex. Carton rows are
        /// grouped as in grdAllocUsers_Click and drawn by setCarton. Plain rows are copied with
        /// pending users in cell 6. A checked row hides the line grid, and an unchecked one shows
        /// it.
        /// </summary>
        private void grdAllocUsers_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                // The checked row's voucher id selects which loaded line rows are drawn.
                int iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));
                // Stored for GetHeaderRowIndex, which falls back to it when a voucher id is not in
                // the grid.
                iHeaderRowIndex = e.RowIndex;
                List<object[]> obj = new List<object[]>();
                for (int i = 0; i < arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray.Length; i++)
                {
                    object[] dr = arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray[i];
                    if (Convert.ToInt32(dr[1]) == iVoucherId)
                    {
                        obj.Add(dr);
                    }
                }

                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.DataBind();

                List<object[]> objfinal = new List<object[]>();

                if (chkCartonWise.IsChecked == true)
                {
                    // Unlike grdAllocUsers_Click, this path does not check for the carton field.
                    if (obj.Count() >= 1 && obj[0].Count() >= 8)
                    {
                        foreach (var groupobj in obj.GroupBy(p => p.ElementAt(4)))
                        {
                            string groupid;
                            if (Convert.ToString(groupobj.Key) == "")
                            {
                                groupid = "";
                            }
                            else
                            {
                                groupid = Convert.ToString(groupobj.Key);
                            }
                            var Car = obj.Where(p => Convert.ToString(p.ElementAt(4)) == groupid).ToArray();
                            if (Car.Count() > 1)
                            {
                                int Qty = Convert.ToInt32(Car.Sum(x => Convert.ToUInt32(x.ElementAt(5))));
                                string Trnanss = string.Join(",", Car.Select(a => a.ElementAt(0)).ToArray());

                                object[] temp = (object[])Car[Car.Count() - 1].Clone();
                                temp[0] = Trnanss;
                                temp[5] = Qty;
                                if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                                {
                                    string iBinid = string.Join(",", Car.Select(a => a.ElementAt(8)).ToArray());
                                    string ToiBinid = string.Join(",", Car.Select(a => a.ElementAt(10)).ToArray());
                                    string iTotranId = string.Join(",", Car.Select(a => a.ElementAt(12)).ToArray());
                                    string iToBinId = string.Join(",", Car.Select(a => a.ElementAt(11)).ToArray());
                                    string XFactor = string.Join(",", Car.Select(a => a.ElementAt(9)).ToArray());
                                    temp[8] = iBinid;
                                    temp[10] = ToiBinid;
                                    temp[12] = iTotranId;
                                    temp[11] = iToBinId;
                                    temp[9] = XFactor;
                                }

                                objfinal.Add(temp);
                            }
                            else
                            {
                                objfinal.Add(Car[Car.Count() - 1]);
                            }
                        }

                        setCarton(objfinal, e.RowIndex);
                    }
                }
                else
                {
                    for (int i = 0; i < obj.ToArray().Length; i++)
                    {

                        grdAllocUsersLineWise.AddRowToGrid();
                        object[] dr = obj.ToArray()[i];
                        for (int k = 0; k < dr.Length; k++)
                        {
                            if (k == 6 && lstDataBody.Count > 0)
                            {
                                long iTranId = Convert.ToInt64(dr[0]);
                                int iBinId = 0;
                                // Gate and BinChange rows are matched with bin 0; other types use
                                // element 8.
                                if (AUT != AllocationType.Gate && AUT != AllocationType.BinChange)
                                {
                                    iBinId = Convert.ToInt32(dr[8]);
                                }
                                if (lstDataBody.Select(p => p).ToArray().Where(p => p.TransactionId == iTranId && p.BinId == iBinId).ToArray().Count() > 0)
                                {
                                    int iUserId = lstDataBody.Where(p => p.TransactionId == iTranId && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                    grdAllocUsersLineWise.SetCellText(i, k, iUserId, true);
                                }
                                else
                                {
                                    grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                }
                            }
                            else
                            {
                                if (k == 8)
                                {
                                    if (chkCartonWise.IsChecked == false)
                                    {
                                        grdAllocUsersLineWise.Columns[k].Hidden = true;
                                    }
                                }
                                if (k == 8)
                                {
                                    if (chkCartonWise.IsChecked == true)
                                    {
                                        grdAllocUsersLineWise.Columns[k].Hidden = false;
                                        grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                        continue;
                                    }
                                }
                                grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                            }
                        }
                    }
                    // In plain mode, a checked header row hides the line grid and disables line
                    // customization, and an unchecked row shows them.
                    if (Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation")) == false)
                    {
                        grdAllocUsersLineWise.Visibility = System.Windows.Visibility.Visible;
                        btnCustomizeDetails.IsEnabled = true;
                    }
                    else
                    {
                        grdAllocUsersLineWise.Visibility = System.Windows.Visibility.Hidden;
                        btnCustomizeDetails.IsEnabled = false;
                    }
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Finds the header-grid row holding a voucher id by scanning every row; with rows holding
        /// ids 10, 20 and 30, the id 20 gives 1. When none matches, it falls back to
        /// iHeaderRowIndex, the row last checked or unchecked, which is 0 before any check.
        /// </summary>
        int GetHeaderRowIndex(int iHeaderId)
        {
            // GridRows bounds the scan.
            for (int r = 0; r < grdAllocUsers.GridRows; r++)
            {
                if (Convert.ToInt32(grdAllocUsers.GetText(r, "iHeaderId")) == iHeaderId)
                {
                    return r;
                }
            }
            return iHeaderRowIndex;
        }

        /// <summary>
        /// Draws carton rows into the line grid and keeps them in m_arrCartonRows, whose order
        /// grdAllocUsers_CellLeave relies on. Cell 6 shows a matching pending user from
        /// lstDataBody, and product and bin columns are hidden. The grid is shown only when the
        /// header row at gridRowIndex is unchecked.
        /// </summary>
        void setCarton(List<object[]> obj, int gridRowIndex)
        {
            // Stored before drawing, so m_arrCartonRows[i] matches line-grid row i.
            m_arrCartonRows = obj.ToArray();
            for (int i = 0; i < obj.ToArray().Length; i++)
            {
                grdAllocUsersLineWise.AddRowToGrid();
                object[] dr = obj.ToArray()[i];
                for (int k = 0; k < dr.Length; k++)
                {
                    // With pending lines, cell 6 takes the user of the last transaction and bin
                    // pair that matches. For bin types, a row with no match leaves the cell unset
                    // rather than copying element 6. Gate and BinChange match only the first
                    // transaction, with bin 0.
                    if (k == 6 && lstDataBody.Count > 0)
                    {
                        int iVoucherId = Convert.ToInt32(dr[1]);
                        string[] transidarr = dr[0].ToString().Split(',');
                        int iBinId = 0;
                        if (AUT != AllocationType.Gate && AUT != AllocationType.BinChange)
                        {
                            // Ids and bins are paired by position: "101,102" with bins "4,5"
                            // checks (101, 4) and then (102, 5).
                            string[] iBinids = Convert.ToString(dr[8]).Split(',');

                            if (transidarr.Length > 0)
                            {
                                for (int j = 0; j < transidarr.Length; j++)
                                {
                                    if (lstDataBody.Select(p => p).ToArray().Where(p => p.TransactionId == Convert.ToInt64(transidarr[j]) && p.BinId == Convert.ToInt32(iBinids[j])).ToArray().Count() > 0)
                                    {
                                        int iUserId = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transidarr[j]) && p.BinId == Convert.ToInt32(iBinids[j])).Select(p => p.AllocatedUserId).First();
                                        grdAllocUsersLineWise.SetCellText(i, k, iUserId, true);
                                    }
                                }
                            }


                        }
                        else
                        {
                            if (transidarr.Length > 0)
                            {
                                if (lstDataBody.Select(p => p).ToArray().Where(p => p.TransactionId == Convert.ToInt64(transidarr[0]) && p.BinId == iBinId).ToArray().Count() > 0)
                                {
                                    int iUserId = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transidarr[0]) && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                    grdAllocUsersLineWise.SetCellText(i, k, iUserId, true);
                                }
                            }
                            else
                            {
                                grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                            }

                        }
                    }
                    else
                    {
                        // Names are matched with Contains, so iBinTo is hidden along with iBin,
                        // and sProductName also matches sProduct.
                        if (grdAllocUsersLineWise.Columns[k].Name.Contains("sProductName") || grdAllocUsersLineWise.Columns[k].Name.Contains("sProduct") || grdAllocUsersLineWise.Columns[k].Name.Contains("iBin"))
                        {
                                grdAllocUsersLineWise.Columns[k].Hidden = true;
                        }
                        if (k == 8)
                        {
                            if (chkCartonWise.IsChecked == false)
                            {
                                grdAllocUsersLineWise.Columns[k].Hidden = true;
                            }
                        }
                        // In carton mode, column 8 keeps its visibility and is filled.
                        if (k == 8 )
                        {
                            if (chkCartonWise.IsChecked == true)
                            {
                                grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                                continue;
                            }
                        }
                        grdAllocUsersLineWise.SetCellText(i, k, dr[k], true);
                    }
                }
            }

            // Visibility follows the header row's selection box: the grid is shown when the box is
            // unchecked.
            if (Convert.ToBoolean(grdAllocUsers.GetText(gridRowIndex, "bLineWiseAllocation")) == false)
            {
                grdAllocUsersLineWise.Visibility = System.Windows.Visibility.Visible;
                btnCustomizeDetails.IsEnabled = true;
            }
            else
            {
                grdAllocUsersLineWise.Visibility = System.Windows.Visibility.Hidden;
                btnCustomizeDetails.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens the line customization dialog once line data has been loaded. A saved list is
        /// stored in the first line entry and sent with the line-wise flag set to true. The flag is
        /// also set so the next line load fetches the list, and cmbAssigned_Selected then reloads
        /// and drops pending edits.
        /// </summary>
        private void btnCustomizeDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Line customization is only available after a header row's lines have been
                // loaded.
                if (m_lstAssignedUsers[0].lstAllocationLineWise == null || m_lstAssignedUsers[0].lstAllocationLineWise.Count() <= 0)
                {
                    SetValidationMessage(true, "Please select grid for customization");
                    return;
                }
                if (m_lstAssignedUsers[0].lstAllocationLineWise[0].lstTreeCustomizationBody == null) { return; }

                wndGridCustomize wCustomize = new wndGridCustomize(m_lstAssignedUsers[0].lstAllocationLineWise[0].lstTreeCustomizationBody.ToArray(), AUT, true);
                wCustomize.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wCustomize.ShowDialog();

                if (wCustomize.DialogResultSave == true)
                {
                    this.m_lstAssignedUsers[0].lstAllocationLineWise[0].lstTreeCustomizationBody = wCustomize.GridCustomizationProp.ToList(); ;
                    Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SetAssignedUsersCustomization, wCustomize.GridCustomizationProp.ToList(), AUT, true, GlobalPref.CompId });
                    bLoadLineWiseCustomization = true;
                    cmbAssigned_Selected(sender, null);
                }

            }
            catch (Exception err)
            {
                SetValidationMessage(true, err.Message);
            }
        }

        /// <summary>
        /// Prepares the quantity split grid for the line row just entered and limits the user
        /// lookup of the line grid. The row becomes iCurrentRowIndexDetails, which the split
        /// handlers read. In assigned mode the splits come from the server; otherwise they come
        /// from the pending lstDataBody entry for the line. Entering the user column then filters
        /// the lookup by bin pair or by gate.
        /// </summary>
        private void grdAllocUsersLineWise_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                int iBinIdForQty;
                int iBinIdToForQty;
                long iTransIdForQty;
                iCurrentRowIndexDetails = e.RowIndex;
                // Selecting the whole row marks which line the split grid belongs to.
                grdAllocUsersLineWise.SelectRow(new int[] { e.RowIndex });

                //-------------------Start --  code for clearing data in qty grid
                grdAllocUsersLineWiseQuantity.DataSource = null;
                // The split grid is emptied and left with one blank row, so a line without splits
                // still offers a row to type into.
                grdAllocUsersLineWiseQuantity.Clear();
                grdAllocUsersLineWiseQuantity.Reset();
                grdAllocUsersLineWiseQuantity.DataBind();
                grdAllocUsersLineWiseQuantity.GridRows = 0;
                grdAllocUsersLineWiseQuantity.Visibility = Visibility.Visible;
                grdAllocUsersLineWiseQuantity.AddRowToGrid();
                grdAllocUsersLineWiseQuantity.DataBind();
                //-------------------End --  code for clearing data in qty grid

                //--------------------Start -- code for setting data in qty grid
                if (AUT == AllocationType.Gate)
                {
                    // Gate lines have no bins, so the key uses zeros, matching how Gate entries
                    // are stored.
                    iBinIdForQty = 0;
                    iBinIdToForQty = 0;
                    iTransIdForQty = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId"));
                }
                else
                {
                    // Other types read both bins from the hidden columns to form the same key that
                    // lstDataBody uses.
                    iBinIdForQty = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin"));
                    iBinIdToForQty = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo"));
                    iTransIdForQty = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId"));
                }
            
                    if (cmbAssigned.IsSelected == true)
                    {
                        AllocationLineWise objALC = new AllocationLineWise();
                        objALC.TransactionId = iTransIdForQty;
                        objALC.BinId = iBinIdForQty;
                        objALC.ToBinId = iBinIdToForQty;
                        // The server receives the line's transaction, bin, to-bin and the company,
                        // and the result is read as that line's saved splits.
                        Output opQty = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAllocationsQtyData, objALC, GlobalPref.CompId});
                        if (opQty.ReturnData != null)
                        {
                            for (int i = 0; i < (opQty.ReturnData as object[][]).Count(); i++)
                            {
                                grdAllocUsersLineWiseQuantity.AddRowToGrid();
                                // Each server row gives quantity, user and status in elements 0 to
                                // 2. The quantity is divided by the line's factor, so 24 with
                                // factor 12 shows as 2.
                                grdAllocUsersLineWiseQuantity.SetCellText(i, "AllocatedQuantity", Convert.ToDecimal((opQty.ReturnData as object[][])[i][0]) / Convert.ToDecimal(grdAllocUsersLineWise.GetText(e.RowIndex, "XFactor")));
                                grdAllocUsersLineWiseQuantity.SetCellText(i, "AllocatedUserId", Convert.ToInt32((opQty.ReturnData as object[][])[i][1]));
                                grdAllocUsersLineWiseQuantity.SetCellText(i, "iStatus", Convert.ToInt16((opQty.ReturnData as object[][])[i][2]));
                            }
                            grdAllocUsersLineWiseQuantity.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {

                        // Pending splits are shown as entered, since btnSave_Click scales them
                        // only when sending.
                        if (lstDataBody.Where(x => x.TransactionId == iTransIdForQty && x.BinId == iBinIdForQty && x.ToBinId == iBinIdToForQty).ToList().Count() > 0)
                        {
                            List<AllocationQtyData> arr = new List<AllocationQtyData>();
                            // A pending line assigned through the user cell rather than by splits
                            // has no split list, so nothing is shown.
                            if (lstDataBody.Where(x => x.TransactionId == iTransIdForQty && x.BinId == iBinIdForQty && x.ToBinId == iBinIdToForQty).First().lstAllocationQtyData != null)
                            {
                                arr = lstDataBody.Where(x => x.TransactionId == iTransIdForQty && x.BinId == iBinIdForQty && x.ToBinId == iBinIdToForQty).First().lstAllocationQtyData.ToList(); //lstAllocationQtyData
                                if (arr.Count() > 0)
                                {
                                    for (int i = 0; i < arr.Count(); i++)
                                    {

                                        grdAllocUsersLineWiseQuantity.AddRowToGrid();
                                        grdAllocUsersLineWiseQuantity.SetCellText(i, "AllocatedQuantity", arr[i].AllocatedQty);
                                        grdAllocUsersLineWiseQuantity.SetCellText(i, "AllocatedUserId", arr[i].AllocatedUserId);

                                    }
                                    grdAllocUsersLineWiseQuantity.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                //--------------------End -- code for setting data in qty grid


                if (e.ColumnName == "AllocatedUserId" && AUT == AllocationType.PLD)
                {
                    // PLD uses the first id of each comma list, since carton rows join them, and
                    // TryParse leaves 0 when parsing fails. The lookup is limited to ids returned
                    // by the bin function for the from bin with flag 0 and the to bin with flag 1.
                    // The company's year id completes the function name.
                    string[] iBin = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin")).Split(',');
                    string[] iBinto = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo")).Split(',');
                    int iBinFromId;
                    int iBinToId;
                    int.TryParse(iBin[0], out iBinFromId);
                    int.TryParse(iBinto[0], out iBinToId);

                    (sender as FGrid).GetOptionControl(6).Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},0)) \r\n" +
                                                            " and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},1))", iBinFromId, iBinToId, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));


                }
                else if (e.ColumnName == "AllocatedUserId" && (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.QCControl))
                {
                    // PLD has already taken the branch above. CWP passes flag 1 for the from bin
                    // and 0 for the to bin, while the other types use PLD's order. These types
                    // read single bin ids, not comma lists.
                    int iBin = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin"));
                    int iBinTo = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo"));
                    FOptionControl oc = (sender as FGrid).GetOptionControl(6);
                    if (AUT == AllocationType.CWP)
                    {
                        oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},1)) \r\n" +
                                                            " and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},0)) ", iBin, iBinTo, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
                    }
                    else
                    {
                        oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},0)) \r\n" +
                                                            " and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},1))", iBin, iBinTo, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
                    }
                }
                else if (e.ColumnName == "AllocatedUserId" && AUT == AllocationType.Gate)
                {
                    // Gate limits the lookup to ids from the gate function for the current header
                    // row's gate. The year id is passed, but the format string uses only the gate.
                    int iGateID = Convert.ToInt32(grdAllocUsers.GetValue(iCurrentRowIndex, "iGateId"));
                    FOptionControl oc;
                    if (cmbAssigned.IsSelected == true)
                    { oc = (sender as FGrid).GetOptionControl(6); }
                    else { oc = (sender as FGrid).GetOptionControl(6); }
                    oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforGate({0})) ", iGateID, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Starts over when carton mode is switched on. The line grid is emptied, page 0 is
        /// reloaded and the header grid rebuilt, pending edits are dropped, and the next line load
        /// asks for customization. LoadDetails must come before SetData, which reads what it
        /// stored.
        /// </summary>
        private void chkCartonWise_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                grdAllocUsersLineWise.DataSource = null;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.DataBind();
                // Page 0 also makes LoadDetails recompute the page count.
                pnAssignedUser.CurrentPage = 0;
                LoadDetails(null);
                SetData();
                // Cleared after the reload, so even edits that LoadDetails left in lstDataBody are
                // dropped.
                lstData.Clear();
                lstDataBody.Clear();
                bLoadLineWiseCustomization = true;
                // Collapsed until a header row is selected, and iPrevRowIndex of -1 makes that
                // selection fetch lines.
                grdAllocUsersLineWise.Visibility = Visibility.Collapsed;
                iPrevRowIndex = -1;
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Performs the same reset as chkCartonWise_Checked, for carton mode switched off.
        /// </summary>
        private void chkCartonWise_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                grdAllocUsersLineWise.DataSource = null;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.DataBind();
                pnAssignedUser.CurrentPage = 0;
                LoadDetails(null);
                SetData();
                lstData.Clear();
                lstDataBody.Clear();
                bLoadLineWiseCustomization = true;
                grdAllocUsersLineWise.Visibility = Visibility.Collapsed;
                iPrevRowIndex = -1;
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Clears the split grid and loads lines when a different header row is entered. When the
        /// user column is entered for Gate, that row's lookup is limited to the gate's users. The
        /// lookup is at 6 in assigned mode and 5 otherwise, because the Re Assign column shifts it.
        /// </summary>
        private void grdAllocUsers_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {

                grdAllocUsersLineWiseQuantity.DataSource = null;
                grdAllocUsersLineWiseQuantity.Clear();
                grdAllocUsersLineWiseQuantity.Reset();
                grdAllocUsersLineWiseQuantity.Visibility = Visibility.Hidden;

                // Entering another cell of the row already loaded does not fetch again.
                if (e.RowIndex != iPrevRowIndex)
                {
                    iCurrentRowIndex = e.RowIndex;
                    grdAllocUsers_Click(sender, null);
                }

                if (e.ColumnName == "iAllocatedUserId" && AUT == AllocationType.Gate)
                {
                    int iGateID = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iGateId"));
                    FOptionControl oc;
                    if (cmbAssigned.IsSelected == true)
                    { oc = (sender as FGrid).GetOptionControl(6); }
                    else { oc = (sender as FGrid).GetOptionControl(5); }
                    oc.SelectedID = -2;
                    oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforGate({0})) ", iGateID, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Removes the allocations of checked vouchers, only in assigned mode. After a Yes answer,
        /// the voucher ids go to the server with an empty line list. Failure is read here from
        /// op.Status, not from ReturnData as in save, and the screen reloads only on success.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Delete applies only to existing assignments, so non-assigned mode returns at
                // once.
                if (cmbNonAssigned.IsSelected == true) { return; }
                List<AllocationData> objVouchers = new List<AllocationData>();
                List<AllocationLineWise> objAllLW = new List<AllocationLineWise>();
                AllocationData objAD=new AllocationData();
                AllocationLineWise objLW=new AllocationLineWise();
                for (int i = 0; i < grdAllocUsers.GridRows; i++)
                {
                    // Only rows whose selection box is checked are collected, each by its voucher
                    // id.
                    if (Convert.ToBoolean(grdAllocUsers.GetText(i, "bLineWiseAllocation")) == true)
                    {
			            objAD=new AllocationData(); 
                        objAD.HeaderId = Convert.ToInt32(grdAllocUsers.GetText(i, "iHeaderId"));
                        objVouchers.Add(objAD);
                    }
                }
                if (objVouchers.Count() <= 0)
                {
                    SetValidationMessage(true, "Select vouchers to delete");
                    return;
                }

                if (objVouchers.Count() > 0 || objAllLW.Count() > 0)
                {
                    // Answering No leaves everything unchanged.
                    if (MessageBox.Show("Delete the selected Rows?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }
                    Output op = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.RemoveAllocation, objVouchers, objAllLW,GlobalPref.CompId , AUT });
                    int Status = 0;
                    Status = Convert.ToInt32(op.Status);
                    string Message = Convert.ToString(op.Message);
                    if (Status != 0)
                    {
                        SetValidationMessage(true, Message);
                        return;
                    }
                    else
                    {
                        SetValidationMessage(false, "Deleted Successfully");
                    }
                    cmbAssigned_Selected(sender, null);
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Numbers groups over checked rows, starting from the next group id given by the server.
        /// Consecutive checked rows with the same tag share a number, and a change of tag adds one,
        /// so tags A, A, B, A starting from 7 give 7, 7, 8, 9. Each checked row is recorded in
        /// lstData. Unchecked rows have their group id cleared but are not recorded.
        /// </summary>
        private void btnApplyGroupId_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AllocationData obj = new AllocationData();
                int GrpId = 0;
                int ivt = 0;
                // Numbering always restarts from the server value, so pressing the button twice
                // gives the same numbers.
                txtGroupId.Text = Convert.ToString(arrAssignedUsersDetails[0].sGroupPickId);
                for (int i = 0; i < grdAllocUsers.GridRows; i++)
                {
                    if (Convert.ToBoolean(grdAllocUsers.GetText(i, "bLineWiseAllocation")) == true)
                    {
                        // A tag of 0 on the first checked row leaves ivt at 0, so the next checked
                        // row starts again from the box's current value.
                        if (ivt == 0)
                        {
                            ivt = Convert.ToInt32(grdAllocUsers.GetText(i, "iInvTag"));
                            GrpId = Convert.ToInt32(txtGroupId.Text);
                        }
                        else
                        {
                            if (ivt == Convert.ToInt32(grdAllocUsers.GetText(i, "iInvTag")))
                            {
                                GrpId = Convert.ToInt32(txtGroupId.Text);
                            }
                            else
                            {
                                ivt = Convert.ToInt32(grdAllocUsers.GetText(i, "iInvTag"));
                                // A change of tag moves to the next number and updates the box, so
                                // the next change counts on from there.
                                GrpId = Convert.ToInt32(txtGroupId.Text) + 1;
                                txtGroupId.Text = GrpId.ToString();
                            }
                        }

                        // The number is written into the grid, so voucher entries built later from
                        // this row, such as those of the line handlers, carry it.
                        grdAllocUsers.SetCellText(i, "sGroupPickId", Convert.ToString(GrpId));
                        obj = new AllocationData();
                        obj.HeaderId = Convert.ToInt32(grdAllocUsers.GetText(i, "iHeaderId"));
                        obj.UserId = Convert.ToInt32(grdAllocUsers.GetValue(i, "iAllocatedUserId"));
                        obj.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(i, "bLineWiseAllocation"));
                        obj.Priority = Convert.ToInt32(grdAllocUsers.GetValue(i, "iPriority"));
                        obj.GroupPickId = Convert.ToString(grdAllocUsers.GetText(i, "sGroupPickId"));
                        if (lstData.Where(x => x.HeaderId == obj.HeaderId).ToList().Count() > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == obj.HeaderId));
                        }
                        lstData.Add(obj);
                    }
                    else
                    {
                        // Unchecked rows lose any group id shown in the grid.
                        grdAllocUsers.SetCellText(i, "sGroupPickId", "");
                    }
                }

            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        private void grdAllocUsersLineWise_Click(object sender, FGrid.ClickEventArgs e)
        {
        }

        /// <summary>
        /// Builds the split grid once, at construction. It has an editable quantity column with the
        /// preference's precision, a user lookup that the split handlers reach at position 1, and a
        /// hidden status column. Users may add rows, and the grid starts with one blank row.
        /// </summary>
        private void CreateQtyWiseGrid()
        {
            GridColumnDetails objGridColDt = new GridColumnDetails();
            // The quantity column is editable, and its decimals follow the preference.
            objGridColDt = new GridColumnDetails { Name = "AllocatedQuantity", HeaderText = "Allocated Quantity", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.Decimal, ReadOnly = false, Width = 120, Sort = true, Precision = iNoOfDecimals };
            grdAllocUsersLineWiseQuantity.AddColumnToGrid(objGridColDt);

            // User lookup column at position 1 of the split grid;
            // grdAllocUsersLineWiseQuantity_CellEnter filters it.
            objGridColDt = new GridColumnDetails { Name = "AllocatedUserId", HeaderText = "Assigned To", DataType = ColumnDataType.Integer, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.OptionControlSearchMaster, MasterTypeId = (int)MasterType.All, DisplayColumn = "sName", ReadOnly = false, Width = 200, Sort = true };
            grdAllocUsersLineWiseQuantity.AddColumnToGrid(objGridColDt);

            // Hidden status column, filled from the server's splits in assigned mode.
            objGridColDt = new GridColumnDetails { Name = "iStatus", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 0, Hidden = true, Sort = true };
            grdAllocUsersLineWiseQuantity.AddColumnToGrid(objGridColDt);

            //iStatus
            grdAllocUsersLineWiseQuantity.DataBind();
            // Users may add rows, one for each further user to split to.
            grdAllocUsersLineWiseQuantity.AllowUserToAddRows = true;

            grdAllocUsersLineWiseQuantity.AddRowToGrid();
            grdAllocUsersLineWiseQuantity.DataBind();

        }
        private void grdAllocUsersLineWiseQuantity_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // The line quantity as shown in the line grid, after division by the factor, so
                // splits are entered on the same scale.
                decimal Qty = Convert.ToDecimal(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "Quantity"));
                decimal qab = 0;
                if (e.ColumnName == "AllocatedQuantity")
                {
                    for (int i = 0; i < (grdAllocUsersLineWiseQuantity.ArrayDataSource as Array[]).Count(); i++)
                    {
                        qab = qab + Convert.ToDecimal(grdAllocUsersLineWiseQuantity.GetText(i, "AllocatedQuantity"));
                        if (qab > Qty)
                        {
                            SetValidationMessage(true, "Allocated Quantity Should Be less Than Quantity");
                            // Only the cell being left is reset; earlier splits keep their values.
                            grdAllocUsersLineWiseQuantity.SetCellText(e.RowIndex, "AllocatedQuantity", 0);
                            return;
                        }
                    }
                }

                AllocationLineWise obj = new AllocationLineWise();
                obj.HeaderId = Convert.ToInt32(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "HeaderId"));
                obj.TransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "TransactionId"));
                obj.Quantity = Convert.ToDecimal(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "Quantity"));
                if (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.BreakingControl || AUT == AllocationType.QCControl || AUT == AllocationType.CWPControl)
                {
                    obj.BinId = Convert.ToInt32(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iBin"));
                    obj.ToBinId = Convert.ToInt32(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iBinTo"));
                    obj.ToTransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iToTransactionId"));
                    obj.xFactor = Convert.ToDecimal(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "XFactor"));
                }
                else
                {
                    obj.BinId = 0;
                    obj.ToBinId = 0;
                    obj.ToTransactionId = 0;
                    obj.xFactor = Convert.ToDecimal(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "XFactor"));
                }
                // The line itself has no user. btnSave_Click keeps it because of its splits, after
                // dropping splits without a positive user and quantity.
                obj.AllocatedUserId = 0;
                if (lstDataBody.Where(x => x.TransactionId == obj.TransactionId && x.BinId == obj.BinId && x.ToBinId == obj.ToBinId).ToList().Count() > 0)
                {
                    lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == obj.TransactionId && x.BinId == obj.BinId && x.ToBinId == obj.ToBinId));
                }

                List<AllocationQtyData> list = new List<AllocationQtyData>();

                // All rows are stored, blank ones included, since btnSave_Click filters them.
                for (int i = 0; i < (grdAllocUsersLineWiseQuantity.ArrayDataSource as Array[]).Count(); i++)
                {
                    AllocationQtyData Obj = new AllocationQtyData();
                    Obj.AllocatedQty = Convert.ToDecimal(grdAllocUsersLineWiseQuantity.GetText(i, "AllocatedQuantity"));
                    Obj.AllocatedUserId = Convert.ToInt32(grdAllocUsersLineWiseQuantity.GetValue(i, "AllocatedUserId"));
                    list.Add(Obj);

                }

                // The new split list replaces whatever the line's previous entry held.
                obj.lstAllocationQtyData =list;
                lstDataBody.Add(obj);
                
                AllocationData objAD = new AllocationData();
                objAD.HeaderId = obj.HeaderId;
                objAD.UserId = 0;
                objAD.LineWiseAllocation = true;
                // Priority and group id are copied from the voucher's header row, found by id.
                int iEditedHeaderRow = GetHeaderRowIndex(objAD.HeaderId);
                objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(iEditedHeaderRow, "iPriority"));
                objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(iEditedHeaderRow, "sGroupPickId"));
                if (lstData.Where(x => x.HeaderId == objAD.HeaderId).ToList().Count() > 0)
                {
                    int iIndexoflstData = lstData.FindIndex(p => p.HeaderId == obj.HeaderId);
                    lstData.RemoveAt(iIndexoflstData);
                }
                lstData.Add(objAD);

            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Switches between the assigned and non-assigned views. It is also the general reload
        /// after save, delete and customization, keeping the current tab. It empties both line
        /// grids, returns to page 0 and enables delete only in assigned mode. It then reloads,
        /// rebuilds the header grid, drops pending edits, asks for line customization again, and
        /// resets the loaded row and group id controls.
        /// </summary>
        private void cmbAssigned_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both line grids are emptied first so that no rows of the previous view remain.
                grdAllocUsersLineWise.DataSource = null;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.DataBind();

                grdAllocUsersLineWiseQuantity.DataSource = null;
                grdAllocUsersLineWiseQuantity.Clear();
                grdAllocUsersLineWiseQuantity.Reset();
                grdAllocUsersLineWiseQuantity.GridRows = 0;
                grdAllocUsersLineWiseQuantity.Visibility = Visibility.Hidden;
                // Page 0 also makes LoadDetails recompute the page count.
                pnAssignedUser.CurrentPage = 0;
                if (cmbAssigned.IsSelected == true)
                {
                    btnDelete.IsEnabled = true;
                }
                else
                {
                    btnDelete.IsEnabled = false;
                }
                LoadDetails(null);
                SetData();
                lstData.Clear();
                lstDataBody.Clear();
                bLoadLineWiseCustomization = true;
                iPrevRowIndex = -1;
                // The group id controls depend on the mode just selected.
                SetGroupIdVisibility();
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

        /// <summary>
        /// Limits the split grid's user lookup at position 1 by the bins or gate of the current
        /// line row. CWP takes the first branch here, reading the first id of each comma list with
        /// flag 0 for the from bin and 1 for the to bin. PLD, IPD, MachinePacking and QCControl
        /// take the second branch, with the same flag order.
        /// </summary>
        private void grdAllocUsersLineWiseQuantity_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            if (e.ColumnName == "AllocatedUserId" && AUT == AllocationType.CWP)
            {
                string[] iBin = Convert.ToString(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iBin")).Split(',');
                string[] iBinto = Convert.ToString(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iBinTo")).Split(',');
                int iBinFromId;
                int iBinToId;
                // Carton rows join their bins, so only the first id is used, and TryParse leaves 0
                // when parsing fails.
                int.TryParse(iBin[0], out iBinFromId);
                int.TryParse(iBinto[0], out iBinToId);

                (sender as FGrid).GetOptionControl(1).Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},0)) \r\n" +
                                                        " and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},1))", iBinFromId, iBinToId, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));


            }
            else if (e.ColumnName == "AllocatedUserId" && (AUT == AllocationType.CWP || AUT == AllocationType.PLD || AUT == AllocationType.IPD || AUT == AllocationType.MachinePacking || AUT == AllocationType.QCControl))
            {
                int iBin = Convert.ToInt32(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iBin"));
                int iBinTo = Convert.ToInt32(grdAllocUsersLineWise.GetText(iCurrentRowIndexDetails, "iBinTo"));
                FOptionControl oc = (sender as FGrid).GetOptionControl(1);
                if (AUT == AllocationType.CWP)
                {
                    oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},1)) \r\n" +
                                                        " and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},0)) ", iBin, iBinTo, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
                }
                else
                {
                    oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},0)) \r\n" +
                                                        " and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},1))", iBin, iBinTo, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
                }
            }
            else if (e.ColumnName == "AllocatedUserId" && AUT == AllocationType.Gate)
            {
                // Gate uses the gate of the current header row, as the line grid does.
                int iGateID = Convert.ToInt32(grdAllocUsers.GetValue(iCurrentRowIndex, "iGateId"));
                FOptionControl oc;
                if (cmbAssigned.IsSelected == true)
                { oc = (sender as FGrid).GetOptionControl(1); }
                else { oc = (sender as FGrid).GetOptionControl(1); }
                oc.Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforGate({0})) ", iGateID, global::Focus.Common.DataStructs.FConvert.GetYearId(GlobalPref.CompId));
            }
        }

        /// <summary>
        /// Applies the filter dialog's account, product, user, voucher number, group number, bin,
        /// skid and category to a reload of the current page. Pending edits are dropped and the
        /// line grid hidden. The page is not reset, so the page count is recomputed only when
        /// already on page 0. Later page changes and mode switches load with a null filter again.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndFilter WF = new wndFilter(AUT);
                AllocationDataFilter ADF = new AllocationDataFilter();
                WF.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WF.ShowDialog();
                if (WF.DialogResultOk == true)
                {
                    // Forgetting the loaded row makes the next selection fetch lines under the new
                    // filter.
                    iPrevRowIndex = -1;
                    ADF.iAccountId = WF.iAccountId;
                    ADF.iProductId = WF.iProductId;
                    ADF.iUserId = WF.iUserId;
                    ADF.sVoucherNo = WF.sVoucherNo;
                    ADF.sGroupNo = WF.sGroupNo;
                    ADF.iBinId = WF.iBinId;
                    ADF.iSkidId = WF.iSkidId;
                    ADF.iCategoryId = WF.iCategoryId;

                    LoadDetails(ADF);
                    SetData();
                    lstData.Clear();
                    lstDataBody.Clear();
                    grdAllocUsersLineWise.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception er)
            {
                SetValidationMessage(true, er.Message);
            }
        }

    }
}
