/*
 * Code-behind for a screen that assigns users to allocation vouchers of the one AllocationType
 * chosen at construction. LoadDetails fetches a page of vouchers from the CoreTransactions service
 * into arrAssignedUsersDetails, and SetData rebuilds the header grid from that result, so
 * LoadDetails must run before SetData. Selecting a header row fetches that voucher's lines into a
 * second grid, where lines can be merged per carton. Edits in either grid are not sent straight
 * away: they are gathered in lstData (one entry per voucher) and lstDataBody (one entry per line
 * and bin pair), and btnSave_Click sends both in one request. Most reload paths clear both lists
 * and reset iPrevRowIndex, so unsaved edits are lost on a mode switch, a carton toggle, a filter
 * or a save.
 */
namespace Focus.CoreTransaction.UI
{
    using Focus.Common.DataStructs;
    using Focus.Conn;
    using Focus.CoreMasters.DataStructs;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Masters.DataStructs;
    using FControls;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class wndAssignedUsersNew
    {
        /// <summary>
        /// Header-grid field customizations from the latest successful LoadDetails. SetData builds
        /// one or more columns from each entry whose Exist flag is true, in array order.
        /// </summary>
        private GridCustomization[] m_arrAllFields;
        /// <summary>
        /// Line-grid field customizations. grdAllocUsers_Click fills this from the server only
        /// while bLoadLineWiseCustomization is true or nothing is held yet, and reuses it for later
        /// rows. CreateAllocUserLineWiseGrid returns at once while it is null.
        /// </summary>
        private GridCustomization[] m_arrAllFieldsBody;
        /// <summary>
        /// List built from the loaded AssignedUsers array. The two customize handlers read element
        /// 0 for the current header and line customizations. LoadDetails leaves it unchanged when
        /// the server returns a message.
        /// </summary>
        public List<AssignedUsers> m_lstAssignedUsers;
        /// <summary>
        /// Pending header-level edits. Each add first removes any entry with the same HeaderId, so
        /// the list holds at most one entry per voucher. btnSave_Click sends it, and LoadDetails
        /// replaces it with an empty list on every load.
        /// </summary>
        public List<AllocationData> lstData = new List<AllocationData>();
        /// <summary>
        /// Pending line-level edits, matched on TransactionId, BinId and ToBinId together.
        /// btnSave_Click drops entries whose AllocatedUserId is not above zero before sending. The
        /// grid fills read it to show users that are chosen but not yet saved.
        /// </summary>
        public List<AllocationLineWise> lstDataBody = new List<AllocationLineWise>();
        /// <summary>
        /// Header row whose selection checkbox changed last. GetHeaderRowIndex returns it when no
        /// loaded row carries the searched voucher id.
        /// </summary>
        public int iHeaderRowIndex = 0;
        /// <summary>
        /// When true, the next GetAssignedUsersLinewise request also asks for line customizations.
        /// grdAllocUsers_Click sets it false after building the line columns, and every reload sets
        /// it true again.
        /// </summary>
        public bool bLoadLineWiseCustomization = true;
        /// <summary>
        /// Voucher type id chosen by AssignVoucherType and sent with every line request. It stays 0
        /// for allocation types without a case in that switch.
        /// </summary>
        public int iVoucherType;
        private int[] m_arrActionId;
        private bool _bShowScreen = true;
        /// <summary>
        /// Allocation type fixed at construction. It selects the voucher type id, which columns are
        /// visible, whether lines carry bins, and which filter limits the users that can be chosen.
        /// </summary>
        private AllocationType AUT;
        private AllocationTypeBody AUTBody;
        private ObservableCollection<GridCustomization> m_Fields;
        private int iNoOfRows = 15;
        /// <summary>
        /// Result of the last successful LoadDetails; only element 0 is read. Its DataArray holds
        /// the header rows as object[][]. Its lstAllocationLineWise[0].DataArray holds the line
        /// rows of the voucher opened last in grdAllocUsers_Click.
        /// </summary>
        private AssignedUsers[] arrAssignedUsersDetails;
        private int iColumnCount;
        /// <summary>
        /// Header row whose lines are currently shown; -1 means none. grdAllocUsers_Click skips the
        /// server fetch when the clicked row equals this value, so reloads set it back to -1.
        /// </summary>
        private int iPrevRowIndex = -1;
        /// <summary>
        /// Header row to open. It is set either from a click or by grdAllocUsers_CellEnter just
        /// before it calls grdAllocUsers_Click with a null event argument.
        /// </summary>
        private int iCurrentRowIndex = -1;
        /// <summary>
        /// Merged rows that setCarton last put into the line grid in carton mode.
        /// grdAllocUsers_CellLeave walks this array and treats index i as row i of the line grid.
        /// </summary>
        private object[][] m_arrCartonRows = new object[0][];

        /// <summary>
        /// When false, SetData returns at once and the header grid keeps its previous columns and
        /// rows.
        /// </summary>
        public bool bShowScreen
        {
            get
            {
                return this._bShowScreen;
            }
            set
            {
                this._bShowScreen = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="wndAssignedUsersNew" /> class.
        /// </summary>
        public wndAssignedUsersNew(AllocationType objAUT,int[] arrActionId)
        {
            this.m_arrActionId = arrActionId;

            this.AUT = objAUT;
            this.InitializeComponent();

            this.bLoadLineWiseCustomization = true;

            // The carton check box is offered only for sales invoice and putaway allocation. For
            // every other type it is Hidden, not Collapsed, so it still takes its layout space.
            if (objAUT == AllocationType.SalesInvoice || objAUT == AllocationType.Putaway)
            {                
                this.chkCartonWise.Visibility = Visibility.Visible;
            }
            else
            {              
                this.chkCartonWise.Visibility = Visibility.Hidden;
            }

            // The screen opens in non-assigned mode. SetGroupIdVisibility below reads this radio
            // button, so it has to be set first.
            this.rdoNonAssigned.IsChecked = true;

            // iVoucherType must be set before any header row is clicked, because
            // grdAllocUsers_Click sends it with the line request.
            this.AssignVoucherType();
            this.SetGroupIdVisibility();
        }

        private void SetGroupIdVisibility()
        {
            // The group id text box, its label and its apply button are shown only for Picking in
            // non-assigned mode. rdoAssigned_Checked calls this again after each reload, so the
            // controls follow the radio buttons.
            if (this.AUT == AllocationType.Picking && this.rdoNonAssigned.IsChecked == true)
            {
                this.txtGroupId.Visibility = Visibility.Visible;
                lblGroupId.Visibility = Visibility.Visible;
                btnApplyGroupId.Visibility = Visibility.Visible;
            }
            else
            {
                this.txtGroupId.Visibility = Visibility.Collapsed;
                lblGroupId.Visibility = Visibility.Collapsed;
                btnApplyGroupId.Visibility = Visibility.Collapsed;
            }

        }


        private void AssignVoucherType()
        {
            try
            {
                // Each allocation type is mapped to the voucher type id used in line requests.
                // SalesInvoice and IMSalesOrder share one id. A type without a case leaves
                // iVoucherType at its previous value, which is 0 at first.
                switch (AUT)
                {
                    case AllocationType.Picking:
                        iVoucherType = 11008;
                        break;

                    case AllocationType.Putaway:
                        iVoucherType = 9472;
                        break;

                    case AllocationType.Mergebin:
                        iVoucherType = 9984;
                        break;

                    case AllocationType.ReplenishmentManual:
                        iVoucherType = 10496;
                        break;
                    case AllocationType.QualityAssurance:
                        iVoucherType = 11520;
                        break;

                    case AllocationType.Supervision:
                        iVoucherType = 12032;
                        break;
                    case AllocationType.SalesInvoice:
                        iVoucherType = 8960;
                        break;
                    case AllocationType.IMSalesOrder:
                        iVoucherType = 8960;
                        break;
                    default:
                        break;
                }

            }
            catch (Exception objException)
            {
                // The switch cannot throw by itself; any exception is shown on the status bar
                // instead of being raised.
                SetValidationMessage(true, objException.Message);
            }
        }
     

        #region method

        /// <summary>
        /// Sets the data.
        /// </summary>
        private void SetData()
        {
            // When the screen is not shown, nothing is rebuilt, and the grid keeps whatever an
            // earlier call left in it.
            if (bShowScreen == false)
            {
                return;
            }

            string strFieldName = "";

            GridCustomization[] arrFields;
            // Only fields marked Exist become columns. The index i, and every ArrayIndex derived
            // from it, therefore counts visible fields only, not all customizations.
            arrFields = m_arrAllFields.Where(p => p.Exist).ToArray();

            GridColumnDetails objColumn = new GridColumnDetails();

            if (grdAllocUsers.Columns != null)
            {
                // Columns are cleared on every call, so the set built below always follows the
                // current mode and customization.
                grdAllocUsers.Columns.Clear();
            }

            for (int i = 0; i < arrFields.Length; i++)
            {

                if (arrFields[i].Exist == true)
                {
                    strFieldName = arrFields[i].FieldName;

                    switch (strFieldName)
                    {
                        // The selection column is visible only for Picking or in assigned mode.
                        // btnDelete_Click and btnApplyGroupId_Click read its value row by row. A
                        // stored width of 0 falls back to 40.
                        case "bLineWiseAllocation":
                            GridColumnDetails objcol = new GridColumnDetails { ArrayIndex = i + 1, Name = strFieldName, DataPropertyname = "bLineWiseAllocation", HeaderText = "Select", ColumnType = GridColumnType.CheckBoxSelector, DataType = ColumnDataType.Boolean };
                            objcol.Width = (double)(arrFields[i].Width == 0 ? 40 : arrFields[i].Width);
                            objcol.Hidden = (this.AUT != AllocationType.Picking && this.rdoAssigned.IsChecked != true);
                            objcol.Sort = true;
                            objColumn = objcol;
                            grdAllocUsers.AddColumnToGrid(objColumn);

                            break;

                        case "iHeaderId":
                            // Hidden key column holding the voucher id. grdAllocUsers_Click, both
                            // header cell handlers and GetHeaderRowIndex read it by the name
                            // iHeaderId.
                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, Name = strFieldName, DataPropertyname = "HeaderId", HeaderText = arrFields[i].HeaderText, ColumnType = GridColumnType.Label, DataType = ColumnDataType.Double, ReadOnly = true };
                            objColumn.Width = 0;
                            objColumn.Hidden = true;
                            objColumn.Sort = true;
                            grdAllocUsers.AddColumnToGrid(objColumn);

                            break;

                        case "sVoucherNo":

                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, DataPropertyname = "VoucherNo", Name = strFieldName, HeaderText = arrFields[i].HeaderText, ColumnType = GridColumnType.Label, DataType = ColumnDataType.String, ReadOnly = true, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 200 : arrFields[i].Width), Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                        case "ExpectedRecDate":
                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, Name = strFieldName, DataPropertyname = "ExpectedRecDate", HeaderText = arrFields[i].HeaderText, ColumnType = GridColumnType.Date, DataType = ColumnDataType.String, ReadOnly = true, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 100 : arrFields[i].Width), Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                        case "Qty":

                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, Name = strFieldName, HeaderText = "Quantity", DataPropertyname = "Quantity", ColumnType = GridColumnType.Label, DataType = ColumnDataType.Double, ReadOnly = true, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 80 : arrFields[i].Width), Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                        case "iAllocatedUserId":
                            // In assigned mode this field yields two columns: a read-only current
                            // user bound to iOldAllocatedUserId, and an editable "Re Assign"
                            // column at the next ArrayIndex. The header handlers read the editable
                            // user from option control 6 in this mode and from 5 otherwise.
                            if (this.rdoAssigned.IsChecked == true)
                            {
                                objColumn = new GridColumnDetails { DataPropertyname = "iOldAllocatedUserId", ArrayIndex = i + 1, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.SalesMan, DisplayColumn = "sName", Name = "iOldAllocatedUserId", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, MandatoryFields = "iMasterId,sName,sCode", ReadOnly = true, };
                                grdAllocUsers.AddColumnToGrid(objColumn);

                                objColumn = new GridColumnDetails { DataPropertyname = "iAllocatedUserId", ArrayIndex = i + 2, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.SalesMan, DisplayColumn = "sName", Name = "iAllocatedUserId", HeaderText = "Re Assign", Hidden = false, Width = (double)(150), Sort = true, MandatoryFields = "iMasterId,sName,sCode" };
                                grdAllocUsers.AddColumnToGrid(objColumn);
                                break;
                            }

                            else
                            {

                                // In non-assigned mode there is one editable user column, with the
                                // customized header text and a default width of 150.
                                objColumn = new GridColumnDetails { DataPropertyname = "iAllocatedUserId", ArrayIndex = i + 1, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.SalesMan, DisplayColumn = "sName", Name = "iAllocatedUserId", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, MandatoryFields = "iMasterId,sName,sCode" };
                                grdAllocUsers.AddColumnToGrid(objColumn);
                                break;
                            }


                        case "VendorAC":
                            // The vendor, sales and customer account columns are read-only
                            // lookups, each filtered to one account type: sundry creditors, sales
                            // accounts and sundry debtors.
                            objColumn = new GridColumnDetails { DataPropertyname = "VendorAC", ArrayIndex = i + 1, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "VendorAC", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, Filter = "iAccountType = " + (int)AccountType.Sundry_Creditors, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;


                        case "SalesAC":
                            objColumn = new GridColumnDetails { DataPropertyname = "SalesAC", ArrayIndex = i + 1, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "SalesAC", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, Filter = "iAccountType = " + (int)AccountType.Sales_Account, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;


                        case "CustomerAC":
                            objColumn = new GridColumnDetails { DataPropertyname = "CustomerAC", ArrayIndex = i + 1, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.Account, DisplayColumn = "sName", Name = "CustomerAC", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, Filter = "iAccountType = " + (int)AccountType.Sundry_Debtors, ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                        case "iPriority":
                            // Priority options are inserted in Low, Medium, High order. The combo
                            // stores the enum number as ID and shows the enum name, and the
                            // handlers read it back with GetValue.
                            List<IdNamePair> lstPriority = new List<IdNamePair>();
                            lstPriority.Insert(0, new IdNamePair() { ID = (int)PriorityType.Low, Name = Convert.ToString(PriorityType.Low) });
                            lstPriority.Insert(1, new IdNamePair() { ID = (int)PriorityType.Medium, Name = Convert.ToString(PriorityType.Medium) });
                            lstPriority.Insert(2, new IdNamePair() { ID = (int)PriorityType.High, Name = Convert.ToString(PriorityType.High) });

                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, Name = strFieldName, HeaderText = arrFields[i].HeaderText, DataPropertyname = "Priority", ColumnType = GridColumnType.ComboBox, DataType = ColumnDataType.Double, DisplayMember = "Name", ValueMember = "ID", ComboDataSource = lstPriority.ToArray(), ReadOnly = false, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 80 : arrFields[i].Width), Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                        case "sGroupPickId":

                            // The group id column is visible only for Picking, which matches the
                            // group id controls handled by SetGroupIdVisibility.
                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, DataPropertyname = "Group Id", Name = strFieldName, HeaderText = arrFields[i].HeaderText, ColumnType = GridColumnType.Label, DataType = ColumnDataType.String, ReadOnly = true, Hidden = (this.AUT == AllocationType.Picking ? false : true), Width = (double)(arrFields[i].Width == 0 ? 100 : arrFields[i].Width), Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                        case "iGateId":

                            // The gate column is visible only for SalesInvoice.
                            // grdAllocUsers_CellEnter and grdAllocUsersLineWise_CellEnter read its
                            // value to limit the users offered.
                            objColumn = new GridColumnDetails { ArrayIndex = i + 1, DataPropertyname = "iGateId", Name = strFieldName, HeaderText = arrFields[i].HeaderText, ReadOnly = true, Hidden = (this.AUT == AllocationType.SalesInvoice ? false : true), Width = (double)(arrFields[i].Width == 0 ? 100 : arrFields[i].Width), Sort = true, DataType = ColumnDataType.Double, ColumnType=GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId=(int)MasterType.Gate, DisplayColumn="sName" };
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;


                        default:
                            // Any other customized field becomes a read-only column typed by its
                            // master data type. String, boolean, integer and text give a text box,
                            // the three date kinds give a date column, and anything else gives a
                            // numeric box. Width is taken as stored, with no default for 0.
                            MasterDataType objDataType = (MasterDataType)arrFields[i].DataType;
                            GridColumnDetails objCol = new GridColumnDetails();

                            // ArrayIndex here adds 3 to i in assigned mode and 2 otherwise. For
                            // example, the fifth visible field (i = 4) gets ArrayIndex 7 in
                            // assigned mode and 6 in non-assigned mode.
                            objCol.ArrayIndex = this.rdoAssigned.IsChecked == true ? i + 3 : i + 2;

                            objCol.Name = strFieldName;
                            objCol.HeaderText = arrFields[i].HeaderText;
                            objCol.ColumnType = (objDataType == MasterDataType.String || objDataType == MasterDataType.Boolean || objDataType == MasterDataType.Integer || objDataType == MasterDataType.Text) ? GridColumnType.TextBox : (objDataType == MasterDataType.Date || objDataType == MasterDataType.DateTime || objDataType == MasterDataType.DateTime24 ? GridColumnType.Date : GridColumnType.NumericTextBox);
                            objCol.DataType = ColumnDataType.String;
                            objCol.ReadOnly = true;
                            objCol.Width = (double)arrFields[i].Width;
                            objCol.Sort = true;
                            objColumn = objCol;
                            grdAllocUsers.AddColumnToGrid(objColumn);
                            break;

                    }
                }
            }

            // The grid settings are fixed: users cannot add or delete rows, and the row checkbox
            // is shown. Clear, Reset and DataBind then empty the grid, so the rows can be added
            // one at a time below.
            grdAllocUsers.AllowUserToAddRows = false;
            grdAllocUsers.AllowUserToDeleteRows = false;
            grdAllocUsers.CellSelection = true;
            grdAllocUsers.RowHeaderVisible = true;
            grdAllocUsers.ShowSerialNumber = false;
            grdAllocUsers.ShowCheckBox = true;
            grdAllocUsers.Clear();
            grdAllocUsers.Reset();
            grdAllocUsers.DataBind();

            // Each header row is copied cell by cell. Cell h takes value h+1, so value 0 of a row
            // is never shown, and the loop stops at Length-2, so the last value is still read.
            for (int j = 0; j < ((object[][])this.arrAssignedUsersDetails[0].DataArray).Length; j++)
            {
                grdAllocUsers.AddRowToGrid();
                object[] arrColValues = ((object[][])this.arrAssignedUsersDetails[0].DataArray)[j];

                for (int h = 0; h < arrColValues.Length - 1; h++)
                {
                    // In assigned mode, position 7 is skipped and later values move one cell left.
                    // Example: with 11 values, h runs from 0 to 9; cells 0 to 6 get values 1 to 7,
                    // value 8 is dropped, and values 9 and 10 land in cells 7 and 8.
                    if (this.rdoAssigned.IsChecked == true)
                    {
                        if (h != 7)
                        {
                            if (h < 8)
                            {
                                grdAllocUsers.SetCellText(j, h, arrColValues[h + 1], true);
                            }
                            else
                            {
                                grdAllocUsers.SetCellText(j, h - 1, arrColValues[h + 1], true);
                            }
                        }
                    }
                    else
                    {
                        // In non-assigned mode, the skipped position is the one numbered by
                        // AssignedUsersInfo.iAllocatedUserId, with the same one-cell left shift
                        // after it.
                        if (h != ((int)AssignedUsersInfo.iAllocatedUserId))
                        {
                            if (h < (int)(AssignedUsersInfo.iAllocatedUserId))
                            {
                                grdAllocUsers.SetCellText(j, h, arrColValues[h + 1], true);
                            }
                            else
                            {
                                grdAllocUsers.SetCellText(j, h - 1, arrColValues[h + 1], true);
                            }
                        }
                    }
                }
            }

            // GridRows is set to the loaded row count. btnDelete_Click, btnApplyGroupId_Click and
            // GetHeaderRowIndex loop up to it. When there are no rows, the empty data array is
            // bound as the grid's data source instead.
            grdAllocUsers.GridRows = ((object[][])this.arrAssignedUsersDetails[0].DataArray).Length;
            if (((object[][])this.arrAssignedUsersDetails[0].DataArray).Length == 0)
            {
                grdAllocUsers.ArrayDataSource = this.arrAssignedUsersDetails[0].DataArray;
                grdAllocUsers.DataBind();
            }

            // The panel width follows the columns. For example, widths 40, 200 and 100 sum to 340,
            // and adding 35 gives 375.
            pnAssignedUser.Width = grdAllocUsers.Columns.Sum(x => x.Width);
            pnAssignedUser.Width += 35;

        }
        #endregion method
  
        /// <summary>
        /// Handles the PageChanged event of the pnAssignedUser control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FPageNavigation.PageChangedEventArgs"/> instance containing the event data.</param>
        private void pnAssignedUser_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            // The new page is loaded with LoadDetails(null), so a filter chosen in btnFilter_Click
            // is not sent for it. LoadDetails replaces lstData with an empty list, but lstDataBody
            // keeps its entries on this path.
            pnAssignedUser.CurrentPage = e.CurrentPage;
            this.LoadDetails(null);
            this.SetData();
        }


        /// <summary>
        /// Handles the Click event of the grdCustomize control.
        /// </summary>
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog gets the header customizations of element 0. The false argument is
                // sent both to the dialog and to SaveGridCustomization; btnCustomizeDetails_Click
                // sends true in the same places for the line grid.
                wndGridCustomize ucCustomize = new wndGridCustomize(m_lstAssignedUsers[0].lstTreeCustomization.ToArray(), AUT, false);              
                ucCustomize.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ucCustomize.ShowDialog();

                if (ucCustomize.DialogResultSave == true)
                {                 
                    // After a save in the dialog, the new list is kept locally and stored on the
                    // server. rdoAssigned_Checked then reloads, so SetData rebuilds the header
                    // columns, and that reload also clears every pending edit.
                    m_lstAssignedUsers[0].lstTreeCustomization = ucCustomize.GridCustomizationProp.ToList();
                   
                    Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] {CoreTransactionsMethods.SaveGridCustomization,
                       ucCustomize.GridCustomizationProp.ToList(), AUT, false, GlobalPref.CompId});
                    this.rdoAssigned_Checked(sender, null);
                }

            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        #region  // Load Summary

        /// <summary>
        /// Handles the Click event of the btnLoadSummary control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLoadSummary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The load summary opens modally with the action ids passed to the constructor;
                // nothing is read back from it.
                wndLoadSummary objLoadSummary = new wndLoadSummary(this.m_arrActionId,true);                
                objLoadSummary.ShowDialog();
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        #endregion // Load Summary
        
        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Line entries whose user is not above zero are removed first, so lines left
                // without a chosen user are not sent. The filtered list stays in lstDataBody.
                lstDataBody = lstDataBody.Where(p => p.AllocatedUserId>0).ToList();
                // Nothing is sent unless at least one header or line edit is pending; otherwise a
                // resource message asks for a record.
                if (lstData.Count > 0 || lstDataBody.Count > 0)
                {
                    m_lstAssignedUsers[0].lstTreeCustomization = null;
                    Output objOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SaveAssignedUsers, lstData, lstDataBody, GlobalPref.CompId, AUT,true,GlobalPref.UserId });

                    int iChkDetailExist = 0;
                    // The result code is read from ReturnData here, while btnDelete_Click reads
                    // Status.
                    iChkDetailExist = Convert.ToInt32(objOutPut.ReturnData);

                    if (iChkDetailExist != (int)DataStructs.ProcessingResult.Success)
                    {
                        SetValidationMessage(true, objOutPut.Message);
                    }
                    else
                    {
                        SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgAUSuccess").ToString());
                    }

                    // The reload runs after both success and failure and clears both pending
                    // lists, so edits the server rejected have to be entered again.
                    this.rdoAssigned_Checked(sender, null);
                }
                else
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgpleaseEnteratleastoneRecordtosave").ToString());
                }
            }
            catch (Exception)
            {
                // Exceptions here are rethrown to the caller instead of being shown on the status
                // bar, unlike in most handlers of this class.
                throw;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The screen removes itself from its host tab control. The casts need the parent
                // to be an FMDITabItem inside an FMDITab; any other parent raises an exception,
                // which is rethrown.
                FMDITabItem tabParent = (FMDITabItem)this.Parent;
                FMDITab fmditabParent = (FMDITab)tabParent.Parent;
                fmditabParent.RemoveTabItem(tabParent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the validation message.
        /// </summary>
        /// <param name="bIsError">if set to <c>true</c> [b is error].</param>
        /// <param name="strMsg">The STR MSG.</param>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            // The message goes to the shared status bar with an error or a success icon. The same
            // text is passed for both message arguments.
            if (bIsError)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, strMsg, strMsg);
            }
        }

        /// <summary>
        /// When the user cell or the priority cell of a header row is left, the row is recorded in
        /// lstData. For a user change, the same user is also copied to every line of that voucher,
        /// in lstDataBody and in the line grid.
        /// </summary>
        private void grdAllocUsers_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iVoucherId;
                FOptionControl optUser;
                if (e.ColumnName == "iAllocatedUserId")
                {
                    // A row beyond the loaded data carries no voucher. If e.RowIndex is at most
                    // GridRows-1, the grid row at e.RowIndex+1 is deleted, and nothing is
                    // recorded.
                    if (e.RowIndex >= ((object[][])this.arrAssignedUsersDetails[0].DataArray).Length)
                    {
                        if (e.RowIndex <= grdAllocUsers.GridRows - 1)
                        {
                            grdAllocUsers.DeleteRow(e.RowIndex + 1);
                        }

                        return;
                    }
                    // The editable user sits in option control 6 in assigned mode and 5 otherwise.
                    // Its iMasterId value becomes SelectedID, with an empty value giving 0, and a
                    // user id not above zero ends the handler with nothing recorded.
                    if (this.rdoAssigned.IsChecked == true)
                    {
                        optUser = (sender as FGrid).GetOptionControl(6);
                        optUser.SelectedID = grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;
                        if (optUser.SelectedID <= 0)
                        {
                            return;
                        }

                        // The AllocationData entry is built from the row's current selection flag,
                        // priority and group id. It replaces any pending entry for the same
                        // voucher, so lstData holds the latest state of each edited header.
                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));
                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = optUser.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));

                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }
                    else
                    {
                        optUser = (sender as FGrid).GetOptionControl(5);
                        optUser.SelectedID = grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")) : 0;
                        if (optUser.SelectedID <= 0)
                        {
                            return;
                        }

                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));
                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = optUser.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));

                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }
                    // In carton mode, the merged rows cached by setCarton are walked, and each row
                    // with a matching header id produces line entries. Bin lists are read from
                    // grid row i, so cache index i must still match line grid row i.
                    if (this.chkCartonWise.IsChecked == true)
                    {
                        var AZ = m_arrCartonRows;
                        for (int i = 0; i < AZ.Length; i++)
                        {
                            if (Convert.ToInt32(AZ[i][(int)AssignedUserDetailsInfo.iHeaderId]) == iVoucherId)
                            {
                                // A merged row holds comma-joined transaction ids. For example,
                                // "101,102" yields two entries; for the bin-based types, entry 0
                                // takes the first value of each comma list in iBin, iBinTo and
                                // iToTransactionId, and entry 1 takes the second.
                                string[] transidarr = AZ[i][0].ToString().Split(',');
                                if (transidarr.Length>1)
                                {
                                    for (int tid = 0; tid < transidarr.Length; tid++)
                                    {
                                        AllocationLineWise objALC = new AllocationLineWise();
                                        objALC.HeaderId = iVoucherId;
                                        objALC.TransactionId = Convert.ToInt64(transidarr[tid]);
                                        // Only the six bin-based allocation types carry bins.
                                        // Other types store 0 for BinId, ToBinId and
                                        // ToTransactionId, and the later lookups compare against
                                        // that 0.
                                        if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.Supervision || AUT == AllocationType.QualityAssurance)
                                        {
                                            string[] binarr = Convert.ToString(grdAllocUsersLineWise.GetText(i, "iBin")).Split(',');
                                            objALC.BinId = Convert.ToInt32(binarr[tid]);
                                            string[] tobinarr = Convert.ToString(grdAllocUsersLineWise.GetText(i, "iBinTo")).Split(',');
                                            objALC.ToBinId = Convert.ToInt32(tobinarr[tid]);
                                            string[] totransidarr = Convert.ToString(grdAllocUsersLineWise.GetText(i, "iToTransactionId")).Split(',');
                                            objALC.ToTransactionId = Convert.ToInt64(totransidarr[tid]);
                                        }
                                        else
                                        {
                                            objALC.BinId = 0;
                                            objALC.ToBinId = 0;
                                            objALC.ToTransactionId = 0;
                                        }
                                        objALC.AllocatedUserId = optUser.SelectedID;
                                        // An entry with the same TransactionId, BinId and ToBinId
                                        // is replaced, so repeated edits leave a single entry per
                                        // line and bin pair.
                                        if (lstDataBody.Where(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId).ToList().Count > 0)
                                        {
                                            lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId));
                                        }
                                        lstDataBody.Add(objALC);
                                    }
                                }
                                else
                                {
                                    // A row with a single transaction id takes its bin values
                                    // directly from the cached row, at the AssignedUserDetailsInfo
                                    // positions.
                                    AllocationLineWise objALC = new AllocationLineWise();
                                    objALC.HeaderId = iVoucherId;
                                    objALC.TransactionId = Convert.ToInt64(AZ[i][0]);
                                    if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.Supervision || AUT == AllocationType.QualityAssurance)
                                    {
                                        objALC.BinId = Convert.ToInt32(AZ[i][(int)AssignedUserDetailsInfo.iBin]);
                                        objALC.ToBinId = Convert.ToInt32(AZ[i][(int)AssignedUserDetailsInfo.iBinTo]);
                                        objALC.ToTransactionId = Convert.ToInt64(AZ[i][(int)AssignedUserDetailsInfo.iToTransactionId]);
                                    }
                                    else
                                    {
                                        objALC.BinId = 0;
                                        objALC.ToBinId = 0;
                                        objALC.ToTransactionId = 0;
                                    }
                                    objALC.AllocatedUserId = optUser.SelectedID;
                                    if (lstDataBody.Where(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId).ToList().Count > 0)
                                    {
                                        lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId));
                                    }
                                    lstDataBody.Add(objALC);
                                }

                                // The line grid's user cell for row i is refreshed from
                                // lstDataBody. Each transaction id of the row is looked up, and
                                // the last one with a match decides the value; if none matches, 0
                                // is written. Except for SalesInvoice, bins are paired with ids by
                                // position in the comma lists.
                                if (lstDataBody.Count > 0)
                                {
                                    int iBinId = 0;
                                    int iAllocatedUserId = 0;

                                    string[] transids = Convert.ToString(AZ[i][(int)AssignedUserDetailsInfo.iTransactionId]).Split(',');
                                    if (AUT != AllocationType.SalesInvoice)
                                    {
                                        string[] iBinids = Convert.ToString(AZ[i][(int)AssignedUserDetailsInfo.iBin]).Split(',');
                                        for (int x = 0; x < transids.Length; x++)
                                        {
                                            if (lstDataBody.Select(p => p).Where(p => p.TransactionId == Convert.ToInt64(transids[x]) && p.BinId == Convert.ToInt32(iBinids[x])).ToArray().Count() > 0)
                                            {
                                                iAllocatedUserId = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transids[x]) && p.BinId == Convert.ToInt32(iBinids[x])).Select(p => p.AllocatedUserId).First();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int x = 0; x < transids.Length; x++)
                                        {
                                            if (lstDataBody.Select(p => p).Where(p => Convert.ToString(p.TransactionId) == transids[x] && p.BinId == iBinId).ToArray().Count() > 0)
                                            {
                                                iAllocatedUserId = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transids[x]) && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                            }
                                        }
                                    }

                                    grdAllocUsersLineWise.SetCellText(i, grdAllocUsersLineWise.GetColumnIndex("AllocatedUserId"), iAllocatedUserId, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without cartons, every cached line of the voucher gets the new user
                        // written into its data row, changing the cache in place, and also gets a
                        // matching lstDataBody entry.
                        List<object[]> objdate = new List<object[]>();
                        for (int d = 0; d < ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray).Length; d++)
                        {
                            if (Convert.ToInt32(((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d][(int)AssignedUserDetailsInfo.iHeaderId]) == iVoucherId)
                            {
                                ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d][(int)AssignedUserDetailsInfo.iAllocatedUserId] = optUser.SelectedID;

                                AllocationLineWise objALC = new AllocationLineWise();
                                objALC.HeaderId = iVoucherId;
                                objALC.TransactionId = Convert.ToInt64(((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d][(int)AssignedUserDetailsInfo.iTransactionId]);
                                if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.Supervision || AUT == AllocationType.QualityAssurance)
                                {
                                    objALC.BinId = Convert.ToInt32(((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d][(int)AssignedUserDetailsInfo.iBin]);
                                    objALC.ToBinId = Convert.ToInt32(((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d][(int)AssignedUserDetailsInfo.iBinTo]);
                                    objALC.ToTransactionId = Convert.ToInt64(((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d][(int)AssignedUserDetailsInfo.iToTransactionId]);
                                }
                                else
                                {
                                    objALC.BinId = 0;
                                    objALC.ToBinId = 0;
                                    objALC.ToTransactionId = 0;
                                }
                                objALC.AllocatedUserId = optUser.SelectedID;

                                if (lstDataBody.Where(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId).ToList().Count > 0)
                                {
                                    lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objALC.TransactionId && x.BinId == objALC.BinId && x.ToBinId == objALC.ToBinId));
                                }
                                lstDataBody.Add(objALC);
                            }

                        }
                        // The line grid is then rebuilt with only this voucher's lines from the
                        // updated cache.
                        for (int d = 0; d < ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray).Length; d++)
                        {
                            object[] objSingleLineWise = ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d];
                            if (Convert.ToInt32(objSingleLineWise[(int)AssignedUserDetailsInfo.iHeaderId]) == iVoucherId)
                                objdate.Add(objSingleLineWise);
                        }

                        grdAllocUsersLineWise.GridRows = 0;
                        grdAllocUsersLineWise.Clear();
                        grdAllocUsersLineWise.Reset();
                        grdAllocUsersLineWise.DataBind();

                        for (int jj = 0; jj < objdate.ToArray().Length; jj++)
                        {


                            grdAllocUsersLineWise.AddRowToGrid();
                            object[] arrColValues = objdate.ToArray()[jj];

                            for (int h = 0; h < arrColValues.Length; h++)
                            {
                                // Column 6 shows the pending user from lstDataBody for the line's
                                // transaction and bin: bin is value 8 of the row, or 0 for
                                // SalesInvoice. If no pending entry matches, the stored value is
                                // shown.
                                if (h == 6 && lstDataBody.Count > 0) // Update Details grid Asssigned User column
                                {
                                    long iTranId = Convert.ToInt64(arrColValues[0]);
                                    int iBinId = 0;
                                    if (AUT != AllocationType.SalesInvoice)
                                    {
                                        iBinId = Convert.ToInt32(arrColValues[8]);
                                    }
                                    if (lstDataBody.Select(p => p).Where(p => p.TransactionId == iTranId && p.BinId == iBinId).ToArray().Count() > 0)
                                    {
                                        int AUID = lstDataBody.Where(p => p.TransactionId == iTranId && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                        grdAllocUsersLineWise.SetCellText(jj, h, AUID, true);
                                    }
                                    else
                                        grdAllocUsersLineWise.SetCellText(jj, h, arrColValues[h], true);

                                }
                                else
                                    grdAllocUsersLineWise.SetCellText(jj, h, arrColValues[h], true);
                            }

                        }


                    }
                }
                else if (e.ColumnName == "iPriority")
                {
                    if (this.rdoAssigned.IsChecked == true)
                    {
                        optUser = (sender as FGrid).GetOptionControl(6);
                        optUser.SelectedID = grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;

                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));
                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = optUser.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));

                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }
                    else
                    {
                        optUser = (sender as FGrid).GetOptionControl(5);
                        optUser.SelectedID = grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")) : 0;

                        iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));
                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = iVoucherId;
                        objAD.UserId = optUser.SelectedID;
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(e.RowIndex, "sGroupPickId"));

                        if (lstData.Where(x => x.HeaderId == iVoucherId).ToList().Count > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == iVoucherId));
                        }
                        lstData.Add(objAD);
                    }
                }

            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        private void rdoAssigned_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The line grid is reset and paging returns to the first page before the reload.
                // btnCustomize_Click, btnSave_Click, btnDelete_Click and btnCustomizeDetails_Click
                // also call this handler as a general reload.
                grdAllocUsersLineWise.DataSource = null;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.DataBind();
                pnAssignedUser.CurrentPage = 0;
                // Delete is enabled only in assigned mode, which matches the early return in
                // btnDelete_Click.
                if (this.rdoAssigned.IsChecked == true)
                {
                    btnDelete.IsEnabled = true;
                }
                else
                {
                    btnDelete.IsEnabled = false;
                }
                this.LoadDetails(null);
                this.SetData();
                // The pending lists are cleared after the new rows are shown, so edits made
                // against the old rows cannot be saved. iPrevRowIndex set to -1 makes the next row
                // click fetch its lines again.
                lstData.Clear();
                lstDataBody.Clear();
                bLoadLineWiseCustomization = true;
                iPrevRowIndex = -1;
                this.SetGroupIdVisibility();
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        private void LoadDetails(AllocationDataFilter ADF)
        {
            try
            {
                // A null filter is replaced by a default AllocationDataFilter, which is sent as
                // is.
                if (ADF == null)
                {
                    ADF = new AllocationDataFilter();
                }
                // lstData is replaced with an empty list on every load; lstDataBody is not touched
                // here.
                lstData = new List<AllocationData>();

                if (m_Fields != null)
                {
                    List<GridCustomization> lstGridFields = (from p in m_Fields
                                                             select new GridCustomization()
                                                             {
                                                                 Caption = p.Caption,
                                                                 FieldId = p.FieldId,
                                                                 FieldName = p.FieldName,
                                                                 IsSelected = p.IsSelected,
                                                             }).ToList<GridCustomization>();
                }

                // The request is the same in both modes except its fourth argument, which is true
                // in assigned mode; the carton check box state is sent as well.
                int currpageindex = Convert.ToInt32(pnAssignedUser.CurrentPage);

                Output aOutPut;

                if (rdoAssigned.IsChecked == true)
                {
                    aOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions,
                        new object[] { CoreTransactionsMethods.GetAssignedUsersDetails, currpageindex, AUT, true, true, ADF, GlobalPref.CompId, GlobalPref.LanguageId,chkCartonWise.IsChecked,true });
                }
                else
                {
                    aOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions,
                        new object[] { CoreTransactionsMethods.GetAssignedUsersDetails, currpageindex, AUT, false, true, ADF, GlobalPref.CompId, GlobalPref.LanguageId, chkCartonWise.IsChecked, true });
                }

                // The stored result and customizations are replaced only when ReturnData is not
                // null. Otherwise the previous result stays, and the page count and a later
                // SetData use it.
                if (aOutPut.ReturnData != null)
                {
                    grdAllocUsers.Clear();
                    grdAllocUsers.Reset();
                    this.arrAssignedUsersDetails = null;
                    m_arrAllFields = null;
                    m_arrAllFieldsBody = null;
                    arrAssignedUsersDetails = (AssignedUsers[])aOutPut.ReturnData;
                    m_arrAllFields = arrAssignedUsersDetails[0].lstTreeCustomization.ToArray();
                    txtNoOfVouchers.Text = Convert.ToString(arrAssignedUsersDetails[0].iVouchersCount);
                    txtGroupId.Text = Convert.ToString(arrAssignedUsersDetails[0].sGroupPickId);
                }
                if (pnAssignedUser.CurrentPage == 0)
                {
                    // The page count is set only when on the first page, as iVouchersCount / 20 +
                    // 1 in integer division. For example, 45 vouchers give 2 + 1 = 3 pages.
                    pnAssignedUser.TotalPage = Convert.ToUInt32(arrAssignedUsersDetails[0].iVouchersCount / 20 + 1);
                }
                // A non-empty server message is shown as an error, and m_lstAssignedUsers then
                // keeps its earlier value.
                if (aOutPut.Message != string.Empty)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, aOutPut.Message, aOutPut.Message);
                }
                else if (arrAssignedUsersDetails != null && arrAssignedUsersDetails.Length != 0)
                {
                    m_lstAssignedUsers = arrAssignedUsersDetails.ToList<AssignedUsers>();
                }
                else
                {
                    // With no rows, a warning text from the resources is shown and
                    // m_lstAssignedUsers becomes an empty list.
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString(), GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString());
                    m_lstAssignedUsers = new List<AssignedUsers>();
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fixed series of CoreTransactions requests is sent with literal arguments:
                // progress counts, a load summary run and read, the assigned users, and the
                // allocation progress. Two progress entries with voucher numbers "1" and "2" are
                // then saved. Every response is discarded and the screen is not refreshed.
                int[] arrActionId = new int[2] { 8960, 11520 };

                int currpageindex = Convert.ToInt32(pnAssignedUser.CurrentPage);

                Connection.CallServeRequest(ServiceType.CoreTransactions,
                    new object[] { CoreTransactionsMethods.GetVouchersCountwithAllocProgress, 11008, 9216, 4, 10, 1, AllocationStatus.FullyAssigned, true, 1, GlobalPref.CompId, GlobalPref.LanguageId });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.ExecuteLoadSummary, 1, 1, 1, "", GlobalPref.CompId });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetLoadSummary, arrActionId, AllocationStatus.FullyAssigned, true, 0, GlobalPref.CompId, false });

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedUsers, AllocationType.SalesInvoice, GlobalPref.CompId, GlobalPref.LanguageId });


                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAllocationProgress, 11008, "4", 0, 0, AllocationStatus.FullyAssigned, GlobalPref.CompId });

                List<AllocationProgress> objAllocationProgress = new List<AllocationProgress>();
                AllocationProgress ALP = new AllocationProgress();
                ALP.VoucherNo = "1";
                ALP.Status = AllocationStatus.IncompleteAssignment;
                objAllocationProgress.Add(ALP);

                ALP = new AllocationProgress();
                ALP.VoucherNo = "2";
                ALP.Status = AllocationStatus.IncompleteAssignment;
                objAllocationProgress.Add(ALP);

                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SaveAllocationProgress, objAllocationProgress, AllocationType.SalesInvoice, 2, GlobalPref.CompId });


            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        #region for Sales Invoice,CreateAllocUserLineWiseGrid
        /// <summary>
        /// The line grid columns are rebuilt from m_arrAllFieldsBody, the grid is filled with every
        /// cached line, and then it is hidden. grdAllocUsers_Click clears it right after and
        /// refills it with one voucher's lines.
        /// </summary>
        public void CreateAllocUserLineWiseGrid()
        {
            if (this.m_arrAllFieldsBody == null) { return; }

            GridCustomization[] arrFields = m_arrAllFieldsBody.Where(p => p.Exist).ToArray();       

            GridColumnDetails objColumn = new GridColumnDetails();

            // The field at the CartonWisePack.CartonWisePack position is renamed to sCarton or to
            // sProductName. The switch below therefore builds either a carton column or a product
            // name column in that place, depending on the check box.
            if (chkCartonWise.IsChecked == true)
            {
                arrFields[(int)CartonWisePack.CartonWisePack].FieldName = "sCarton";
                arrFields[(int)CartonWisePack.CartonWisePack].HeaderText = "Carton";
            }
            else
            {
                arrFields[(int)CartonWisePack.CartonWisePack].FieldName = "sProductName";
                arrFields[(int)CartonWisePack.CartonWisePack].HeaderText = "Product name";
            }
            if (grdAllocUsersLineWise.Columns != null)
            {
                // Existing columns are cleared, so switching carton mode or customization leaves
                // no earlier columns behind.
                grdAllocUsersLineWise.Columns.Clear();
            }
            try
            {
                string strFieldName = "";
                for (int i = 0; i < arrFields.Length; i++)
                {
                    if (arrFields[i].Exist == true)
                    {
                        strFieldName = arrFields[i].FieldName;

                        switch (strFieldName)
                        {

                            case "iTransactionId":
                                // Key columns (transaction, header, product, bins and target
                                // transaction) are hidden columns of width 0. The line handlers
                                // read them by Name, so these Name values must match the names
                                // used in grdAllocUsersLineWise_CellLeave,
                                // grdAllocUsersLineWise_CellEnter and grdAllocUsers_CellLeave.
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "TransactionId", Name = "TransactionId", DataPropertyname = "TransactionId", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "iHeaderId":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "HeaderId", Name = "HeaderId", DataPropertyname = "HeaderId", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "iProductId":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "ProductId", Name = "ProductId", DataPropertyname = "ProductId", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "sProduct":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "Product code", Name = "sProduct", DataPropertyname = "sProduct", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "sProductName":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "Product name", Name = "sProductName", DataPropertyname = "sProductName", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "sCarton":
                                // The carton column is created with width 0 but is not hidden.
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "Cartons", Name = "sCarton", DataPropertyname = "sCarton", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, ReadOnly = true, Hidden = false };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "Quantity":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "Quantity", Name = "Quantity", DataPropertyname = "Quantity", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(arrFields[i].Width == 0 ? 100 : arrFields[i].Width), ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "AllocatedUserId":
                                // This is the editable user column of the line grid. The line
                                // handlers read the chosen user from option control 6 and give
                                // that control a user filter when the cell is entered.
                                objColumn = new GridColumnDetails { ArrayIndex = i, DataPropertyname = "AllocatedUserId", DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.SalesMan, DisplayColumn = "sName", Name = "AllocatedUserId", HeaderText = "Assigned To", Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, MandatoryFields = "iMasterId,sName,sCode" };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "iUnitId":
                                objColumn = new GridColumnDetails { DataPropertyname = "iUnitId", ArrayIndex = i, DataType = ColumnDataType.Double, ColumnType = GridColumnType.OptionControl, OptType = OptionControlType.MasterControl, MasterTypeId = (int)MasterType.Unit, DisplayColumn = "sName", Name = "iUnitId", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = (double)(arrFields[i].Width == 0 ? 150 : arrFields[i].Width), Sort = true, MandatoryFields = "iMasterId,sName,sCode", ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "iBin":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "iBin", Name = "iBin", DataPropertyname = "iBin", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "sBin":
                                // The source bin is hidden for QualityAssurance and Supervision.
                                // For those types the target bin column is labelled "Bin" instead.
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = arrFields[i].HeaderText, Name = "sBin", DataPropertyname = "sBin", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(arrFields[i].Width == 0 ? 100 : arrFields[i].Width), ReadOnly = true, Hidden = (AUT == AllocationType.QualityAssurance || AUT == AllocationType.Supervision ? true : false) };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "iBinTo":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = "iBinTo", Name = "iBinTo", DataPropertyname = "iBinTo", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, Hidden = true, ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;
                            case "sBinTo":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = (AUT == AllocationType.QualityAssurance || AUT == AllocationType.Supervision) ? "Bin" : arrFields[i].HeaderText, Name = "sBinTo", DataPropertyname = "sBinTo", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = (double)(arrFields[i].Width == 0 ? 100 : arrFields[i].Width), ReadOnly = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;

                            case "iToTransactionId":
                                objColumn = new GridColumnDetails { ArrayIndex = i, HeaderText = arrFields[i].HeaderText, Name = "iToTransactionId", DataPropertyname = "iToTransactionId", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, Width = 0, ReadOnly = true, Hidden = true };
                                grdAllocUsersLineWise.Columns.Add(objColumn);
                                break;

                            default:
                                // Other fields use the same type mapping as SetData, but their
                                // ArrayIndex is i itself. They go through AddColumnToGrid, while
                                // the named cases above use Columns.Add.
                                MasterDataType objDataType = (MasterDataType)arrFields[i].DataType;
                                GridColumnDetails objCol = new GridColumnDetails();
                                objCol.ArrayIndex = i;
                                objCol.Name = strFieldName;
                                objCol.HeaderText = arrFields[i].HeaderText;
                                objCol.ColumnType = (objDataType == MasterDataType.String || objDataType == MasterDataType.Boolean || objDataType == MasterDataType.Integer || objDataType == MasterDataType.Text) ? GridColumnType.TextBox : (objDataType == MasterDataType.Date || objDataType == MasterDataType.DateTime || objDataType == MasterDataType.DateTime24 ? GridColumnType.Date : GridColumnType.NumericTextBox);
                                objCol.DataType = ColumnDataType.String;
                                objCol.ReadOnly = true;
                                objCol.Width = (double)arrFields[i].Width;
                                objCol.Sort = true;
                                objColumn = objCol;
                                grdAllocUsersLineWise.AddColumnToGrid(objColumn);
                                break;
                        }
                    }
                }

                grdAllocUsersLineWise.AllowUserToAddRows = false;
                grdAllocUsersLineWise.AllowUserToDeleteRows = false;
                grdAllocUsersLineWise.CellSelection = true;
                grdAllocUsersLineWise.RowHeaderVisible = true;
                grdAllocUsersLineWise.ShowSerialNumber = false;
                grdAllocUsersLineWise.ShowCheckBox = true;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.DataBind();
                // If no lines are cached, the grid keeps its columns with no rows, and the hide
                // step at the end is skipped.
                if (((object)this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray) == null) { return; }
                for (int j = 0; j < ((object[][])this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray).Length; j++)
                {
                    grdAllocUsersLineWise.AddRowToGrid();
                    object[] arrColValues = ((object[][])this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[j];


                    // Every value of a line row is copied into the cell with the same index, with
                    // no offset, unlike the header grid.
                    for (int h = 0; h < arrColValues.Length; h++)
                    {
                        grdAllocUsersLineWise.SetCellText(j, h, arrColValues[h], true);
                    }

                }

                // The grid is hidden and the details customize button is disabled until a caller
                // decides to show the lines.
                grdAllocUsersLineWise.Visibility = Visibility.Hidden;
                btnCustomizeDetails.IsEnabled = false;
                grdAllocUsersLineWise.AllowUserToAddRows = false;
                grdAllocUsersLineWise.AllowUserToDeleteRows = false;
                grdAllocUsersLineWise.CellSelection = true;
                grdAllocUsersLineWise.RowHeaderVisible = true;
                grdAllocUsersLineWise.ShowCheckBox = true;

            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }
        #endregion

        private void grdAllocUsers_Click(object sender, FGrid.ClickEventArgs e)
        {
            try
            {
                // e is null when grdAllocUsers_CellEnter calls this method, and that caller has
                // already set iCurrentRowIndex.
                if (e != null)
                {
                    iCurrentRowIndex = e.RowIndex;
                }

                if (iCurrentRowIndex >= 0)
                {
                    grdAllocUsersLineWise.Visibility = Visibility.Visible;
                    // Clicking the row that is already open only shows the line grid again, with
                    // no server call.
                    if (iCurrentRowIndex == iPrevRowIndex)
                    {
                        return;
                    }
                    int iHeaderId = Convert.ToInt32(grdAllocUsers.GetText(iCurrentRowIndex, "iHeaderId"));
                    int currpageindex = Convert.ToInt32(pnAssignedUser.CurrentPage);

                    Output aOutPut;
                    // The filter sent with the line request carries only the carton flag.
                    AllocationDataFilter ADF = new AllocationDataFilter { IsCarton = chkCartonWise.IsChecked == true ? true : false };
                    // If no line customization is held yet, it is requested again whatever the
                    // flag says.
                    if (m_arrAllFieldsBody == null || m_arrAllFieldsBody.Count() <= 0)
                    {
                        this.bLoadLineWiseCustomization = true;
                    }
                    if (this.rdoAssigned.IsChecked == true)
                    {
                        aOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions,
                             new object[] { CoreTransactionsMethods.GetAssignedUsersLinewise, iVoucherType
                , iHeaderId, true, AUT, bLoadLineWiseCustomization,ADF, GlobalPref.CompId, GlobalPref.LanguageId });
                    }
                    else
                    {
                        aOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions,
                             new object[] { CoreTransactionsMethods.GetAssignedUsersLinewise, iVoucherType
                , iHeaderId, false, AUT, bLoadLineWiseCustomization,ADF, GlobalPref.CompId, GlobalPref.LanguageId } );
                    }
                    List<AllocationLineWise> lstAllocLW = new List<AllocationLineWise>();
                    AllocationLineWise ALW1 = new AllocationLineWise();
                    lstAllocLW.Add(ALW1);
                    // The line list of element 0 is replaced by one new entry holding the returned
                    // rows. Customization is taken from the response only when it was requested;
                    // otherwise the held m_arrAllFieldsBody is copied in when the new entry has
                    // none.
                    this.arrAssignedUsersDetails[0].lstAllocationLineWise = lstAllocLW;
                    this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray = ((List<AllocationLineWise>)aOutPut.ReturnData)[0].DataArray;
                    if (bLoadLineWiseCustomization)
                    {
                        this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody = ((List<AllocationLineWise>)aOutPut.ReturnData)[0].lstTreeCustomizationBody;
                        m_arrAllFieldsBody = this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody.ToArray();
                    }
                    else if (this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody.Count == 0 && m_arrAllFieldsBody.Count() > 0)
                    { this.arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody = m_arrAllFieldsBody.ToList(); }

                    // The columns are built before the flag is cleared, so the first row opened
                    // after a reload uses the fresh customization.
                    CreateAllocUserLineWiseGrid();
                    bLoadLineWiseCustomization = false;
                    List<object[]> objdate = new List<object[]>();
                    // The returned rows are filtered again to those whose header id matches the
                    // clicked voucher.
                    for (int d = 0; d < ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray).Length; d++)
                    {
                        object[] objSingleLineWise = ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d];
                        if (Convert.ToInt32(objSingleLineWise[(int)AssignedUserDetailsInfo.iHeaderId]) == iHeaderId)
                            objdate.Add(objSingleLineWise);
                    }

                    grdAllocUsersLineWise.GridRows = 0;
                    grdAllocUsersLineWise.Clear();
                    grdAllocUsersLineWise.Reset();
                    grdAllocUsersLineWise.DataBind();
                    List<object[]> lstDAMod = new List<object[]>();
                    if (chkCartonWise.IsChecked == true)
                    {
                        // Carton mode needs an sCarton field in the line customization. Without it
                        // an error is shown and the handler returns before iPrevRowIndex is set,
                        // so clicking the same row again retries the fetch.
                        if (arrAssignedUsersDetails[0].lstAllocationLineWise[0].lstTreeCustomizationBody.Where(s => s.FieldName == "sCarton").Count() == 0)
                        {
                            SetValidationMessage(true, "Select the Carton Field From the CustomizeFields");
                            return;
                        }
                        // Rows are merged only if there is at least one row with at least 8
                        // values; otherwise nothing is added and the grid stays hidden.
                        if (objdate.Count() >= 1 && objdate[0].Length >= 8)
                        {
                            // Lines are grouped by value 4 of each row, and each group is then
                            // collected by comparing the string form of that value with the group
                            // key.
                            var grDA = objdate.GroupBy(p => p.ElementAt(4));
                            foreach (var gdsin in grDA)
                            {
                                string groupid;
                                if (Convert.ToString(gdsin.Key) == "")
                                {
                                    groupid = "";
                                }
                                else
                                    groupid = Convert.ToString(gdsin.Key);
                                var subitemarr = objdate.Select(p => p).Where(p => Convert.ToString(p.ElementAt(4)) == groupid).ToArray();
                                // A group with more than one row becomes one clone of its last
                                // row. Example: two rows with ids 101 and 102 and quantities 3 and
                                // 4 give value 0 = "101,102" and value 5 = 7. For the bin-based
                                // types, positions 8 to 12 are comma-joined in the same order. A
                                // group with one row is passed on unchanged.
                                if (subitemarr.Count() > 1)
                                {
                                    int Quantity = Convert.ToInt32(subitemarr.Sum(x => Convert.ToUInt32(x.ElementAt(5))));
                                    string transid = string.Join(",", subitemarr.Select(a => a.ElementAt(0)).ToArray());
                                    object[] tempA = (object[])subitemarr[subitemarr.Count() - 1].Clone();
                                    tempA[0] = transid;
                                    tempA[5] = Quantity;
                                    if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.QualityAssurance || AUT == AllocationType.Supervision)
                                    {
                                        string binid = string.Join(",", subitemarr.Select(a => a.ElementAt(8)).ToArray());
                                        string tobinid = string.Join(",", subitemarr.Select(a => a.ElementAt(10)).ToArray());
                                        string transdetailid = string.Join(",", subitemarr.Select(a => a.ElementAt(12)).ToArray());
                                        string utid = string.Join(",", subitemarr.Select(a => a.ElementAt(11)).ToArray());
                                        string sbin = string.Join(",", subitemarr.Select(a => a.ElementAt(9)).ToArray());
                                        tempA[8] = binid;
                                        tempA[10] = tobinid;
                                        tempA[12] = transdetailid;
                                        tempA[11] = utid;
                                        tempA[9] = sbin;
                                    }
                                    lstDAMod.Add(tempA);
                                }
                                else
                                    lstDAMod.Add(subitemarr[subitemarr.Count() - 1]);
                            }
                            // setCarton fills the grid and caches the merged rows for
                            // grdAllocUsers_CellLeave. The grid is then shown whatever setCarton
                            // decided from the selection flag.
                            setCarton(lstDAMod, iCurrentRowIndex);

                            grdAllocUsersLineWise.Visibility = Visibility.Visible;
                            btnCustomizeDetails.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // Without cartons, the rows are copied cell by cell. Column 6 takes a
                        // pending user from lstDataBody when one matches the line's transaction
                        // and bin; the bin is value 8, or 0 for SalesInvoice.
                        for (int k = 0; k < objdate.ToArray().Length; k++)
                        {
                            grdAllocUsersLineWise.AddRowToGrid();
                            object[] arrColValues = objdate.ToArray()[k];

                            for (int h = 0; h < arrColValues.Length; h++)
                            {
                                if (h == 6 && lstDataBody.Count > 0) // Update Details grid Asssigned User column
                                {
                                    long iTranId = Convert.ToInt64(arrColValues[0]);
                                    int iBinId = 0;
                                    if (AUT != AllocationType.SalesInvoice)
                                    {
                                        iBinId = Convert.ToInt32(arrColValues[8]);
                                    }
                                    if (lstDataBody.Select(p => p).Where(p => p.TransactionId == iTranId && p.BinId == iBinId).ToArray().Count() > 0)
                                    {
                                        int AUID = lstDataBody.Where(p => p.TransactionId == iTranId && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                        grdAllocUsersLineWise.SetCellText(k, h, AUID, true);
                                    }
                                    else
                                        grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                                }
                                else
                                {
                                    // The cell at the CartonWisePack.sCarton position is hidden
                                    // when the check box is off and shown when it is on; the value
                                    // is written in both cases.
                                    if (h == (int)CartonWisePack.sCarton && chkCartonWise.IsChecked == false)
                                    {
                                        grdAllocUsersLineWise.Columns[h].Hidden = true;
                                    }
                                    if (h == (int)CartonWisePack.sCarton && chkCartonWise.IsChecked == true)
                                    {
                                        grdAllocUsersLineWise.Columns[h].Hidden = false;
                                        grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                                    }
                                    else
                                        grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                                }
                            }


                        }

                        grdAllocUsersLineWise.Visibility = Visibility.Visible;
                        btnCustomizeDetails.IsEnabled = true;
                    }
                    // The row is recorded only once its lines are shown, so a later click on the
                    // same row returns early.
                    iPrevRowIndex = iCurrentRowIndex;
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        #region grdAllocUserLineWiseLeave
        /// <summary>
        /// Records a line-level user change. Each affected transaction gets an entry in
        /// lstDataBody, and the voucher gets an lstData entry with UserId 0 and LineWiseAllocation
        /// true. That entry takes priority and group id from the header row of the edited voucher.
        /// </summary>
        private void grdAllocUsersLineWise_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnName == "AllocatedUserId")
                {
                    if (chkCartonWise.IsChecked == true)
                    {
                        // In carton mode one cell holds the comma-joined ids from the setCarton
                        // merge, so each id gets its own entry. Its bins come from the same
                        // position in the comma lists of iBin, iBinTo and iToTransactionId.
                        string[] transidarr = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId")).Split(',');
                        if (transidarr != null && transidarr.Length > 0)
                        {
                            for (int tid = 0; tid < transidarr.Length; tid++)
                            {
                                long iTransactionId = Convert.ToInt64(transidarr[tid]);
                                // When the cached line list has an entry with this TransactionId,
                                // its AllocatedUserId is updated from the cell value as well.
                                int iLineIndex = arrAssignedUsersDetails[0].lstAllocationLineWise.FindIndex(x => x.TransactionId == iTransactionId);
                                if (iLineIndex != -1)
                                {
                                    arrAssignedUsersDetails[0].lstAllocationLineWise[iLineIndex].AllocatedUserId = Convert.ToInt32(grdAllocUsersLineWise.GetValue(e.RowIndex, "AllocatedUserId"));
                                }
                                // The user comes from option control 6, with an empty value giving
                                // 0. Unlike the header handler, a user of 0 is still recorded
                                // here; btnSave_Click drops it later.
                                FOptionControl optUser = (sender as FGrid).GetOptionControl(6);
                                optUser.SelectedID = grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;

                                AllocationLineWise objLW = new AllocationLineWise();
                                objLW.HeaderId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "HeaderId"));
                                objLW.TransactionId = Convert.ToInt64(transidarr[tid]);

                                if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.Supervision || AUT == AllocationType.QualityAssurance)
                                {
                                    string[] binarr = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin")).Split(',');
                                    objLW.BinId = Convert.ToInt32(binarr[tid]);
                                    string[] tobinarr = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo")).Split(',');
                                    objLW.ToBinId = Convert.ToInt32(tobinarr[tid]);
                                    string[] totransidarr = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iToTransactionId")).Split(',');
                                    objLW.ToTransactionId = Convert.ToInt32(totransidarr[tid]);
                                }
                                else
                                {
                                    objLW.BinId = 0;
                                    objLW.ToBinId = 0;
                                    objLW.ToTransactionId = 0;
                                }

                                objLW.AllocatedUserId = optUser.SelectedID;
                                if (lstDataBody.Where(x => x.TransactionId == objLW.TransactionId && x.BinId == objLW.BinId && x.ToBinId == objLW.ToBinId).ToList().Count > 0)
                                {
                                    lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objLW.TransactionId && x.BinId == objLW.BinId && x.ToBinId == objLW.ToBinId));
                                }
                                lstDataBody.Add(objLW);

                                // To Update Details grid with AssignedUserId column
                                AllocationData objAD = new AllocationData();
                                objAD.HeaderId = objLW.HeaderId;
                                objAD.UserId = 0;
                                objAD.LineWiseAllocation = true;
                                // Priority and group id are read from the header row that
                                // GetHeaderRowIndex finds for this voucher, which keeps them as
                                // currently shown in the header grid.
                                int iEditedHeaderRow = GetHeaderRowIndex(objAD.HeaderId);
                                objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(iEditedHeaderRow, "iPriority"));
                                objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(iEditedHeaderRow, "sGroupPickId"));

                                if (lstData.Where(x => x.HeaderId == objAD.HeaderId).ToList().Count > 0)
                                {
                                    // Any pending entry for the same voucher is removed first, so
                                    // each voucher keeps one header entry, with UserId 0 and the
                                    // line-wise flag set.
                                    lstData.RemoveAt(lstData.FindIndex(p => p.HeaderId == objLW.HeaderId));
                                }
                                lstData.Add(objAD);
                            }
                        }
                    }
                    else
                    {
                        // Without cartons the cell holds a single transaction id, and the bins are
                        // read directly from the hidden columns of the row.
                        long iTransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId"));

                        int iLineIndex = arrAssignedUsersDetails[0].lstAllocationLineWise.FindIndex(x => x.TransactionId == iTransactionId);
                        if (iLineIndex != -1)
                        {
                            arrAssignedUsersDetails[0].lstAllocationLineWise[iLineIndex].AllocatedUserId = Convert.ToInt32(grdAllocUsersLineWise.GetValue(e.RowIndex, "AllocatedUserId"));
                        }
                        FOptionControl optUser = (sender as FGrid).GetOptionControl(6);
                        optUser.SelectedID = grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsersLineWise.GetOptionControl(6).GetMandatoryValue("iMasterId")) : 0;

                        AllocationLineWise objLW = new AllocationLineWise();
                        objLW.HeaderId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "HeaderId"));
                        objLW.TransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "TransactionId"));

                        if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.Supervision || AUT == AllocationType.QualityAssurance)
                        {
                            objLW.BinId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin"));
                            objLW.ToBinId = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo"));
                            objLW.ToTransactionId = Convert.ToInt64(grdAllocUsersLineWise.GetText(e.RowIndex, "iToTransactionId"));
                        }
                        else
                        {
                            objLW.BinId = 0;
                            objLW.ToBinId = 0;
                            objLW.ToTransactionId = 0;
                        }

                        objLW.AllocatedUserId = optUser.SelectedID;
                        if (lstDataBody.Where(x => x.TransactionId == objLW.TransactionId && x.BinId == objLW.BinId && x.ToBinId == objLW.ToBinId).ToList().Count > 0)
                        {
                            lstDataBody.RemoveAt(lstDataBody.FindIndex(x => x.TransactionId == objLW.TransactionId && x.BinId == objLW.BinId && x.ToBinId == objLW.ToBinId));
                        }
                        lstDataBody.Add(objLW);

                        // To Update Details grid with AssignedUserId column
                        AllocationData objAD = new AllocationData();
                        objAD.HeaderId = objLW.HeaderId;
                        objAD.UserId = 0;
                        objAD.LineWiseAllocation = true;
                        int iEditedHeaderRow = GetHeaderRowIndex(objAD.HeaderId);
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(iEditedHeaderRow, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(iEditedHeaderRow, "sGroupPickId"));

                        if (lstData.Where(x => x.HeaderId == objAD.HeaderId).ToList().Count > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == objAD.HeaderId));
                        }
                        lstData.Add(objAD);
                    }
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }
        #endregion

        private void grdAllocUsers_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                // The row is kept in iHeaderRowIndex for GetHeaderRowIndex. Lines are taken from
                // the cache, which holds only the voucher opened last, so checking a different
                // voucher's row finds no lines.
                int iHeaderId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, "iHeaderId"));
                iHeaderRowIndex = e.RowIndex;

                List<object[]> objdate = new List<object[]>();
                for (int d = 0; d < ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray).Length; d++)
                {
                    object[] objSingleLineWise = ((object[][])arrAssignedUsersDetails[0].lstAllocationLineWise[0].DataArray)[d];
                    if (Convert.ToInt32(objSingleLineWise[(int)AssignedUserDetailsInfo.iHeaderId]) == iHeaderId)
                        objdate.Add(objSingleLineWise);
                }

                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.DataBind();

                List<object[]> lstDAMod = new List<object[]>();
                if (chkCartonWise.IsChecked == true)
                {
                    // The carton merge here is the same as in grdAllocUsers_Click: rows are
                    // grouped by value 4, quantities are summed and ids are comma-joined.
                    if (objdate.Count() >= 1 && objdate[0].Length >= 8)
                    {
                        var grDA = objdate.GroupBy(p => p.ElementAt(4));
                        foreach (var gdsin in grDA)
                        {
                            string groupid;
                            if (Convert.ToString(gdsin.Key) == "")
                            {
                                groupid = "";
                            }
                            else
                                groupid = Convert.ToString(gdsin.Key);
                            var subitemarr = objdate.Select(p => p).Where(p => Convert.ToString(p.ElementAt(4)) == groupid).ToArray();
                            if (subitemarr.Count() > 1)
                            {
                                int Quantity = Convert.ToInt32(subitemarr.Sum(x => Convert.ToUInt32(x.ElementAt(5))));
                                string transid = string.Join(",", subitemarr.Select(a => a.ElementAt(0)).ToArray());
                                object[] tempA = (object[])subitemarr[subitemarr.Count() - 1].Clone();
                                tempA[0] = transid;
                                tempA[5] = Quantity;
                                if (AUT == AllocationType.Picking || AUT == AllocationType.Putaway || AUT == AllocationType.Mergebin || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.QualityAssurance || AUT == AllocationType.Supervision)
                                {
                                    string binid = string.Join(",", subitemarr.Select(a => a.ElementAt(8)).ToArray());
                                    string tobinid = string.Join(",", subitemarr.Select(a => a.ElementAt(10)).ToArray());
                                    string transdetailid = string.Join(",", subitemarr.Select(a => a.ElementAt(12)).ToArray());
                                    string utid = string.Join(",", subitemarr.Select(a => a.ElementAt(11)).ToArray());
                                    string sbin = string.Join(",", subitemarr.Select(a => a.ElementAt(9)).ToArray());
                                    tempA[8] = binid;
                                    tempA[10] = tobinid;
                                    tempA[12] = transdetailid;
                                    tempA[11] = utid;
                                    tempA[9] = sbin;
                                }
                                lstDAMod.Add(tempA);
                            }
                            else
                                lstDAMod.Add(subitemarr[subitemarr.Count() - 1]);
                        }
                        setCarton(lstDAMod, e.RowIndex);
                    }
                }
                else
                {
                    for (int k = 0; k < objdate.ToArray().Length; k++)
                    {
                        grdAllocUsersLineWise.AddRowToGrid();
                        object[] arrColValues = objdate.ToArray()[k];

                        for (int h = 0; h < arrColValues.Length; h++)
                        {
                            if (h == 6 && lstDataBody.Count > 0) // Update Details grid Asssigned User column
                            {
                                long iTranId = Convert.ToInt64(arrColValues[0]);
                                int iBinId = 0;
                                // Here the bin lookup uses 0 for both SalesInvoice and
                                // IMSalesOrder, while grdAllocUsers_Click uses 0 only for
                                // SalesInvoice.
                                if (AUT != AllocationType.SalesInvoice && AUT != AllocationType.IMSalesOrder)
                                {
                                    iBinId = Convert.ToInt32(arrColValues[8]);
                                }
                                if (lstDataBody.Select(p => p).Where(p => p.TransactionId == iTranId && p.BinId == iBinId).ToArray().Count() > 0)
                                {
                                    int AUID = lstDataBody.Where(p => p.TransactionId == iTranId && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                    grdAllocUsersLineWise.SetCellText(k, h, AUID, true);
                                }
                                else
                                    grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                            }
                            else
                            {
                                if (h == (int)CartonWisePack.sCarton && chkCartonWise.IsChecked == false)
                                {
                                    grdAllocUsersLineWise.Columns[h].Hidden = true;
                                }
                                if (h == (int)CartonWisePack.sCarton && chkCartonWise.IsChecked == true)
                                {
                                    grdAllocUsersLineWise.Columns[h].Hidden = false;
                                    grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                                }
                                else
                                    grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                            }
                        }
                    }
                    // Lines are shown only when the row's selection flag is false. A checked row
                    // hides the line grid and disables the details customize button.
                    if (!Convert.ToBoolean(grdAllocUsers.GetText(e.RowIndex, "bLineWiseAllocation")))
                    {
                        grdAllocUsersLineWise.Visibility = Visibility.Visible;
                        btnCustomizeDetails.IsEnabled = true;
                    }
                    else
                    {
                        grdAllocUsersLineWise.Visibility = Visibility.Hidden;
                        btnCustomizeDetails.IsEnabled = false;
                    }
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        /// <summary>
        /// Header rows are scanned in order, and the first row with this voucher id is returned. If
        /// none matches, for example when GridRows is 0, the last row whose checkbox changed is
        /// returned.
        /// </summary>
        private int GetHeaderRowIndex(int iHeaderId)
        {
            for (int r = 0; r < grdAllocUsers.GridRows; r++)
            {
                if (Convert.ToInt32(grdAllocUsers.GetText(r, "iHeaderId")) == iHeaderId)
                {
                    return r;
                }
            }
            return iHeaderRowIndex;
        }

        private void setCarton(List<object[]> obj, int gridRowIndex)
        {
            // The rows are cached before the grid is filled, so grdAllocUsers_CellLeave can map
            // each carton row back to its transaction ids.
            m_arrCartonRows = obj.ToArray();
            for (int k = 0; k < obj.ToArray().Length; k++)
            {
                grdAllocUsersLineWise.AddRowToGrid();
                object[] arrColValues = obj.ToArray()[k];

                for (int h = 0; h < arrColValues.Length; h++)
                {
                    // For the bin-based types, each id is paired with the bin at the same position
                    // in the comma list. Each match overwrites the cell, so the last matching pair
                    // wins, and with no match the cell stays empty. For SalesInvoice and
                    // IMSalesOrder only the first id is checked, with bin 0.
                    if (h == 6 && lstDataBody.Count > 0) // Update Details grid Asssigned User column
                    {
                        int iHeaderId = Convert.ToInt32(arrColValues[1]);
                        string[] transidarr = arrColValues[0].ToString().Split(',');
                        int iBinId = 0;
                        if (AUT != AllocationType.SalesInvoice && AUT != AllocationType.IMSalesOrder)
                        {
                            string[] iBinids = Convert.ToString(arrColValues[8]).Split(',');
                            if (transidarr.Length > 0)
                            {
                                for (int x = 0; x < transidarr.Length; x++)
                                {
                                    if (lstDataBody.Select(p => p).Where(p => p.TransactionId == Convert.ToInt64(transidarr[x]) && p.BinId == Convert.ToInt32(iBinids[x])).ToArray().Count() > 0)
                                    {
                                        int AUID = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transidarr[x]) && p.BinId == Convert.ToInt32(iBinids[x])).Select(p => p.AllocatedUserId).First();

                                        grdAllocUsersLineWise.SetCellText(k, h, AUID, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (transidarr.Length > 0)
                            {
                                if (lstDataBody.Select(p => p).Where(p => p.TransactionId == Convert.ToInt64(transidarr[0]) && p.BinId == iBinId).ToArray().Count() > 0)
                                {
                                    int AUID = lstDataBody.Where(p => p.TransactionId == Convert.ToInt64(transidarr[0]) && p.BinId == iBinId).Select(p => p.AllocatedUserId).First();
                                    grdAllocUsersLineWise.SetCellText(k, h, AUID, true);
                                }
                            }
                            else
                                grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                        }
                    }
                    else
                    {
                        // Columns whose names contain sProductName, sProduct or iBin are hidden.
                        // This is a substring test, so iBinTo is hidden as well.
                        if (grdAllocUsersLineWise.Columns[h].Name.Contains("sProductName") || grdAllocUsersLineWise.Columns[h].Name.Contains("sProduct") || grdAllocUsersLineWise.Columns[h].Name.Contains("iBin"))
                        { grdAllocUsersLineWise.Columns[h].Hidden = true; }
                        if (h == (int)CartonWisePack.sCarton && chkCartonWise.IsChecked == false)
                        {
                            grdAllocUsersLineWise.Columns[h].Hidden = true;
                        }
                        if (h == (int)CartonWisePack.sCarton && chkCartonWise.IsChecked == true)
                        {
                            grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                        }
                        else
                            grdAllocUsersLineWise.SetCellText(k, h, arrColValues[h], true);
                    }
                }
            }

            // Visibility follows the selection flag of the header row, as in
            // grdAllocUsers_CellCheckedChanged: an unchecked row shows the lines.
            if (!Convert.ToBoolean(grdAllocUsers.GetText(gridRowIndex, "bLineWiseAllocation")))
            {
                grdAllocUsersLineWise.Visibility = Visibility.Visible;
                btnCustomizeDetails.IsEnabled = true;
            }
            else
            {
                grdAllocUsersLineWise.Visibility = Visibility.Hidden;
                btnCustomizeDetails.IsEnabled = false;
            }

        }

        private void btnCustomizeDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing opens unless element 0 holds line data with a line customization, which
                // is set once a header row has been opened.
                if (m_lstAssignedUsers[0].lstAllocationLineWise == null)
                {
                    return;
                }
                if (m_lstAssignedUsers[0].lstAllocationLineWise[0].lstTreeCustomizationBody == null)
                {
                    return;
                }

                wndGridCustomize ucCustomize = new wndGridCustomize(m_lstAssignedUsers[0].lstAllocationLineWise[0].lstTreeCustomizationBody.ToArray(),AUT,true);
                ucCustomize.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ucCustomize.ShowDialog();

                if (ucCustomize.DialogResultSave == true)
                {
                    m_lstAssignedUsers[0].lstAllocationLineWise[0].lstTreeCustomizationBody = ucCustomize.GridCustomizationProp.ToList<GridCustomization>();
                    
                    Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] {CoreTransactionsMethods.SaveGridCustomization,
                            ucCustomize.GridCustomizationProp.ToList(), AUT, true, GlobalPref.CompId});
                    // After a save the flag is set, so the reload fetches the new customization
                    // along with the next row's lines.
                    bLoadLineWiseCustomization = true;
                    this.rdoAssigned_Checked(sender, null);
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }

        }

        /// <summary>
        /// Handles the CellEnter event of the grdAllocUsersLineWise control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FGrid.CellEnterEventArgs"/> instance containing the event data.</param>
        private void grdAllocUsersLineWise_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                // Before the user cell is edited, its option control gets a filter that limits
                // users to those returned for the row's bins by a database function whose name
                // ends in the company's year id. For Putaway, carton rows can hold comma lists, so
                // only the first value is parsed, and TryParse leaves 0 on bad text.
                if (e.ColumnName == "AllocatedUserId" && AUT == AllocationType.Putaway)
                {

                    string[] iBins = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin")).Split(',');
                    string[] iBinsTo = Convert.ToString(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo")).Split(',');
                    int iBinFrom;
                    int iBinToId;
                    int.TryParse(iBins[0], out iBinFrom);
                    int.TryParse(iBinsTo[0], out iBinToId);
                    (sender as FGrid).GetOptionControl(6).Filter = string.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},0)) \r\n                                                            and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},1))", iBinFrom, iBinToId, FConvert.GetYearId(GlobalPref.CompId));
                }
                else if (e.ColumnName == "AllocatedUserId")
                {
                    // Picking passes flag 1 for the source bin and 0 for the target bin; the other
                    // bin types pass 0 and 1.
                    if (AUT == AllocationType.Picking || AUT == AllocationType.ReplenishmentManual || AUT == AllocationType.Mergebin || AUT == AllocationType.Putaway)
                    {
                        int iBin = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBin"));
                        int iBinTo = Convert.ToInt32(grdAllocUsersLineWise.GetText(e.RowIndex, "iBinTo"));
                        FOptionControl optUser = (sender as FGrid).GetOptionControl(6);
                        if (AUT == AllocationType.Picking)
                        {
                            optUser.Filter = String.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},1)) \r\n                                                            and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},0)) ", iBin, iBinTo, FConvert.GetYearId(GlobalPref.CompId));
                        }
                        else
                            optUser.Filter = String.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({0},0)) \r\n                                                            and a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforBin_{2}({1},1))", iBin, iBinTo, FConvert.GetYearId(GlobalPref.CompId));
                    }
                    else if (e.ColumnName == "AllocatedUserId" && AUT == AllocationType.SalesInvoice)
                    {
                        // For SalesInvoice, users are limited by the gate of the header row in
                        // iCurrentRowIndex.
                        int iGateId = Convert.ToInt32(grdAllocUsers.GetValue(iCurrentRowIndex, "iGateId"));
                        FOptionControl optUser;
                        if (rdoAssigned.IsChecked == true)
                        {
                            optUser = (sender as FGrid).GetOptionControl(6);
                        }
                        else
                        {
                            optUser = (sender as FGrid).GetOptionControl(6);
                        }
                        optUser.Filter = String.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforGate({0})) ", iGateId, FConvert.GetYearId(GlobalPref.CompId));
                    }
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        /// <summary>
        /// Handles the Checked event of the chkCartonWise control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkCartonWise_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reload is needed because LoadDetails sends the carton flag to the server.
                // The steps match rdoAssigned_Checked, except that the delete button and group id
                // controls are not updated, and the line grid is collapsed.
                grdAllocUsersLineWise.DataSource = null;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.DataBind();
                pnAssignedUser.CurrentPage = 0;
                this.LoadDetails(null);
                this.SetData();
                lstData.Clear();
                lstDataBody.Clear();
                bLoadLineWiseCustomization = true;
                grdAllocUsersLineWise.Visibility = Visibility.Collapsed;

                iPrevRowIndex = -1;
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }

        }

        /// <summary>
        /// Handles the Unchecked event of the chkCartonWise control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkCartonWise_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same reload as chkCartonWise_Checked, so both states fetch data with the current
                // carton flag.
                grdAllocUsersLineWise.DataSource = null;
                grdAllocUsersLineWise.Clear();
                grdAllocUsersLineWise.Reset();
                grdAllocUsersLineWise.GridRows = 0;
                grdAllocUsersLineWise.DataBind();
                pnAssignedUser.CurrentPage = 0;
                this.LoadDetails(null);
                this.SetData();
                lstData.Clear();
                lstDataBody.Clear();
                bLoadLineWiseCustomization = true;
                grdAllocUsersLineWise.Visibility = Visibility.Collapsed;
                iPrevRowIndex = -1;
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        private void grdAllocUsers_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            try
            {
                // Entering a cell of a different row opens that row's lines through
                // grdAllocUsers_Click, which is called with a null event argument.
                if (e.RowIndex != iPrevRowIndex)
                {
                    iCurrentRowIndex = e.RowIndex;
                    grdAllocUsers_Click(sender, null);
                }
                // For SalesInvoice, the user control, number 6 in assigned mode and 5 otherwise,
                // is limited to users of the row's gate, after SelectedID is set to -2.
                if (e.ColumnName == "iAllocatedUserId" && AUT == AllocationType.SalesInvoice)
                {
                    int iGateId = Convert.ToInt32(grdAllocUsers.GetValue(e.RowIndex, "iGateId"));
                    FOptionControl optUser;
                    if (rdoAssigned.IsChecked == true)
                    {
                        optUser = (sender as FGrid).GetOptionControl(6);
                    }
                    else
                    {
                        optUser = (sender as FGrid).GetOptionControl(5);
                    }
                    optUser.SelectedID = -2;
                    optUser.Filter = String.Format(" a.iMasterId in (select iMasterId from dbo.fn_GetEmpIdsforGate({0})) ", iGateId, FConvert.GetYearId(GlobalPref.CompId));

                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Deletion works only in assigned mode, where rows already have users.
                if (rdoNonAssigned.IsChecked == true)
                {
                    return;
                }
                // This local lstData hides the field, so pending edits are not touched by a
                // delete. lstLW is sent empty.
                List<AllocationData> lstData = new List<AllocationData>();
                List<AllocationLineWise> lstLW = new List<AllocationLineWise>();

                AllocationData objAD = new AllocationData();
                AllocationLineWise objLW = new AllocationLineWise();

                // Rows are counted from GridRows, which SetData sets to the loaded row count.
                for (int i = 0; i < grdAllocUsers.GridRows; i++)
                {
                    // Every row whose selection column is checked adds an entry carrying only its
                    // HeaderId.
                    if (Convert.ToBoolean(grdAllocUsers.GetText(i, "bLineWiseAllocation")))
                    {
                        objAD = new AllocationData();
                        objAD.HeaderId = Convert.ToInt32(grdAllocUsers.GetText(i, "iHeaderId"));
                        lstData.Add(objAD);
                    }
                }
                if (lstData.Count <= 0)
                {
                    SetValidationMessage(true, "Select vouchers to delete");
                    return;
                }
                if (lstData.Count > 0 || lstLW.Count > 0)
                {
                    // A confirmation box asks first; answering No ends the handler with nothing
                    // sent.
                    if (MessageBox.Show("Delete the selected Rows?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }

                    Output objOutPut = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.DeleteAssignedUsers, lstData, lstLW, GlobalPref.CompId, AUT });

                    int iChkDetailExist = 0;
                    // The result code is read from Status here, not from ReturnData as in
                    // btnSave_Click.
                    iChkDetailExist = Convert.ToInt32(objOutPut.Status);
                    String strMsg = Convert.ToString(objOutPut.Message);
                    if (iChkDetailExist != (int)DataStructs.ProcessingResult.Success)
                    {
                        SetValidationMessage(true, strMsg);
                        return;
                    }
                    else
                    {
                        // Only a successful delete reloads, which clears the pending lists; on
                        // failure the screen is left as it was.
                        SetValidationMessage(false, "Deleted Successfully");
                        this.rdoAssigned_Checked(sender, null);
                    }
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        private void btnApplyGroupId_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every checked row gets txtGroupId written into its group column. A full header
                // entry built from that row then replaces any pending entry for the voucher;
                // nothing is sent until btnSave_Click.
                AllocationData objAD = new AllocationData();
                for (int i = 0; i < grdAllocUsers.GridRows; i++)
                {
                    if (Convert.ToBoolean(grdAllocUsers.GetText(i, "bLineWiseAllocation")))
                    {
                        grdAllocUsers.SetCellText(i, "sGroupPickId", Convert.ToString(this.txtGroupId.Text));
                        objAD = new AllocationData();
                        objAD.HeaderId = Convert.ToInt32(grdAllocUsers.GetText(i, "iHeaderId"));
                        // The user is read as the value of the iAllocatedUserId column, so in
                        // assigned mode this is the "Re Assign" column, not the old user.
                        objAD.UserId = Convert.ToInt32(grdAllocUsers.GetValue(i, "iAllocatedUserId"));
                        objAD.LineWiseAllocation = Convert.ToBoolean(grdAllocUsers.GetText(i, "bLineWiseAllocation"));
                        objAD.Priority = Convert.ToInt32(grdAllocUsers.GetValue(i, "iPriority"));
                        objAD.GroupPickId = Convert.ToString(grdAllocUsers.GetText(i, "sGroupPickId"));

                        if (lstData.Where(x => x.HeaderId == objAD.HeaderId).ToList().Count > 0)
                        {
                            lstData.RemoveAt(lstData.FindIndex(x => x.HeaderId == objAD.HeaderId));
                        }
                        lstData.Add(objAD);
                    }
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The filter carries the account, product and user chosen in the dialog; its other
                // members keep their defaults.
                wndFilter wndfilter = new wndFilter(this.AUT);
                AllocationDataFilter ADF = new AllocationDataFilter();
                wndfilter.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wndfilter.ShowDialog();

                if (wndfilter.DialogResultOk == true)
                {
                    ADF.iAccountId = wndfilter.iAccountId;
                    ADF.iProductId = wndfilter.iProductId;
                    ADF.iUserId = wndfilter.iUserId;
                    // The current page is not reset and iPrevRowIndex is kept, so clicking the row
                    // index that was open before only shows the hidden line grid again. The
                    // pending lists are cleared after the reload.
                    LoadDetails(ADF);
                    SetData();
                    lstData.Clear();
                    lstDataBody.Clear();
                    grdAllocUsersLineWise.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }
    }
}
