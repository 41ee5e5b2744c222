/*
 * Assigns inward stock to FA tag records. The user filters by product, voucher type, voucher
 * number, batch and allocation type, searches, picks a voucher line in the left grid and enters
 * tag-wise quantities in the right grid. A search fills m_lstReallocation from the
 * FillReallocation service call and binds it to fgrdBody, and clicking a body row loads that row's
 * ReleaseAllocation list into fgrdAllocation. Edits are copied back on cell leave and row delete
 * into the selected Reallocation and into lstReallocationsaving, matched by TransactionId. The
 * Reallocation button filters that list and sends it to AllocateStock, then clears the form on
 * success.
 */
using Focus.CoreTransaction.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Focus.TranSettings.DataStructs;
using Focus.Synchronization.DataStructs;
using FControls;
using Focus.RD.DataStructs;
using System.ComponentModel;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.UI;
using System.Management;
using Focus.Common;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreTransaction.UI
{
    public partial class wndStockAllocationInwards : Grid
    {
        #region Variable Declaration

        /// <summary>
        /// Option control of the FA tag cell last entered in fgrdAllocation; CellEnter sets its
        /// filter so one tag cannot be picked on two rows.
        /// </summary>
        private FOptionControl optObject;
        /// <summary>
        /// Action ids the user is allowed, checked by LoadActions; may be null or empty, which
        /// grants nothing to a non-system user.
        /// </summary>
        private int[] m_arrActions;
        /// <summary>
        /// Master type id of the FA tag, read from the transaction preferences; it types the FA tag
        /// column and is passed to both service calls.
        /// </summary>
        private int m_iTagId;
        private string sFATagName = string.Empty;
        /// <summary>
        /// Body row picked by the last FgrdBody_Click; CellLeave does nothing until this is set.
        /// </summary>
        private Reallocation m_objReallocation;
        /// <summary>
        /// Result of the last search; the Reallocation button needs it to be non-empty.
        /// </summary>
        private List<Reallocation> m_lstReallocation;
        /// <summary>
        /// Comma-joined voucher type ids from GetVoucher, reused in the voucher type filter and
        /// sent with every search.
        /// </summary>
        private string voucherfilter = string.Empty;
        /// <summary>
        /// Entries edited in this session, at most one per TransactionId; every path that stores an
        /// entry first removes any entry with the same TransactionId before adding. This list is
        /// what the Reallocation button saves.
        /// </summary>
        private List<Reallocation> lstReallocationsaving=new List<Reallocation>();
        /// <summary>
        /// TransactionIds of body rows the user has clicked; an empty list makes the Reallocation
        /// button show "No Records to allocate".
        /// </summary>
        private List<long> lstTransactionIds = new List<long>();
        /// <summary>
        /// Per-product allocation type from the first search result; a Tag of zero blocks
        /// allocation for that product in FgrdBody_Click.
        /// </summary>
        private List<IdNamePair> ProductAllocationType;
        #endregion Variable Declaration

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="wndStockAllocationInwards"/> class.
        /// </summary>
        public wndStockAllocationInwards(int[] arrActionId)
        {
            // Controls must exist before rights, option controls and grids are set up.
            InitializeComponent();
            m_arrActions = arrActionId;
            SecurityRights();
            // Must run before CreateAllocationGrid, which uses sFATagName as a column header and
            // m_iTagId as the column's master type.
            setOptioncontrols();
            CreateGrid();
            CreateAllocationGrid();
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Securities the rights.
        /// </summary>
        public void SecurityRights()
        {
            // Both lines write the same property, so the enabled state that remains is the one
            // from the Post check.
            btnReallocation.IsEnabled = LoadActions(MenuActions.Save);
            btnReallocation.IsEnabled = LoadActions(MenuActions.Post);
        }
        private bool LoadActions(Focus.Common.DataStructs.MenuActions objAction)
        {
            // A user id at or below the System user's id gets every action; any other user needs
            // the action's id in m_arrActions.
            return (GlobalPref.UserId <= (int)Common.DataStructs.SystemUsers.System) || (m_arrActions != null && m_arrActions.Length != 0 && m_arrActions.Where(p => p == (int)objAction).Count() > 0);
        }
        private void setOptioncontrols()
        {
            // The preference holds the master type id used for FA tags.
            m_iTagId = Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.TranPreferences, (int)TranPreferences.FATagName);

            // The masters list is read from application properties; if the id is not in it, the
            // column header falls back to the fixed text.
            if (((IdNamePair[])Application.Current.Properties["Masters"]).Where(p => p.ID == m_iTagId).Count() > 0)
            {
                sFATagName = ((IdNamePair[])Application.Current.Properties["Masters"]).Where(p => p.ID == m_iTagId).FirstOrDefault().Name;
            }
            else
            {
                sFATagName = "FA Tag";
            }
            optProduct.OptionType = OptionControlType.Mastertype;
            optProduct.MasterTypeId = (int)MasterType.Product;
            optProduct.PrimaryColumn = "iMasterId";
            optProduct.DisplayColumn = "sName";

            optVoucherType.OptionType = OptionControlType.View;
            // The voucher view name ends in the year id of the current company, so the lookup only
            // covers that year.
            optVoucherType.TableView = string.Format(@"cCore_Vouchers_{0}", FConvert.GetYearId(GlobalPref.CompId));
            optVoucherType.PrimaryColumn = "iVoucherType";
            optVoucherType.DisplayColumn = "sName";
            // GetVoucher returns a list of voucher type ids; if it returns null, no filter is set
            // and voucherfilter stays empty.
            var output = Connection.CallServeRequest(Common.DataStructs.ServiceType.CoreTransactions,  CoreTransactionsMethods.GetVoucher);
            if (output.ReturnData != null)
            {
                List<int> vouchers = (List<int>)output.ReturnData;
                voucherfilter = string.Join(",", vouchers);
                // Each voucher type is masked with the given constants; it must be in the
                // GetVoucher list and have the inventory flag bit set.
                optVoucherType.Filter = string.Format("iVoucherType&0xff00 in ({0}) and " +
                    " iInvFlag&0x4000000 >0", voucherfilter);
            }
            // The voucher number lookup depends on the voucher type, so it is enabled and set up
            // only after the type control loses focus.
            optVoucherType.LostFocus += OptVoucherType_LostFocus;
            optVoucherNo.IsEnabled = false;
            var source = new List<IdNamePair>();
            // These items feed cmbType; its selected ID is sent as the last argument of
            // FillReallocation.
            source.Add(new IdNamePair() { ID = (int)Allocationtype.ALL, Name = "All" });
            source.Add(new IdNamePair() { ID = (int)Allocationtype.Allocated, Name = "Allocated" });
            source.Add(new IdNamePair() { ID = (int)Allocationtype.UnAllocated, Name = "UnAllocated" });
            cmbType.ItemsSource = source.ToArray();
            cmbType.SelectedValuePath = "ID";
            cmbType.DisplayMemberPath = "Name";
            cmbType.SelectedIndex = 0;
        }
        private void OptVoucherType_LostFocus(object sender, RoutedEventArgs e)
        {
            // The number lookup is left disabled and unchanged when no voucher type is chosen.
            if (optVoucherType.SelectedID > 0)
            {
                optVoucherNo.IsEnabled = true;
                optVoucherNo.OptionType = OptionControlType.View;
                optVoucherNo.TableView = string.Format("tCore_Header_{0}", FConvert.GetYearId(GlobalPref.CompId));
                optVoucherNo.PrimaryColumn = "iHeaderId";
                optVoucherNo.DisplayColumn = "sVoucherNo";
                // Lists only headers whose masked voucher type matches the chosen type id.
                optVoucherNo.Filter = string.Format("iVoucherType&0xff00 in ({0})", optVoucherType.SelectedID);
            }
        }
        /// <summary>
        /// Builds the left grid. Handlers read it by index, and column 0 must stay the hidden
        /// TransactionId because FgrdBody_Click, CellLeave and RowDeleted read it as a long.
        /// </summary>
        private void CreateGrid()
        {
            try
            {
                // Clearing columns and rows first lets the method rebuild the grid from scratch.
                fgrdBody.Columns.Clear();
                fgrdBody.Clear();
                GridColumnDetails objDetails=null;
                objDetails = new GridColumnDetails();
                objDetails.HeaderText = "";
                objDetails.Name = "TransactionId";
                objDetails.DataPropertyname = "TransactionId";
                objDetails.ColumnType = GridColumnType.Text;
                objDetails.DataType = ColumnDataType.Long;
                objDetails.Width = 10;
                objDetails.Hidden = true;
                fgrdBody.AddColumnToGrid(objDetails);

                objDetails = new GridColumnDetails();
                objDetails.DataPropertyname = "VoucherTypeId";
                objDetails.Name = "VoucherTypeId";
                objDetails.HeaderText = "";
                objDetails.ColumnType = GridColumnType.Text;
                objDetails.DataType = ColumnDataType.Int;
                objDetails.Sort = true;
                objDetails.Hidden = true;
                fgrdBody.AddColumnToGrid(objDetails);

                objDetails = new GridColumnDetails();
                objDetails.DataPropertyname = "VoucherName";
                objDetails.Name = "VoucherName";
                objDetails.HeaderText = "Voucher Name";
                objDetails.ColumnType = GridColumnType.Text;
                objDetails.DataType = ColumnDataType.String;
                objDetails.ReadOnly = true;
                objDetails.Width = 150;
                objDetails.Sort = true;
                fgrdBody.AddColumnToGrid(objDetails);

                objDetails = new GridColumnDetails();
                objDetails.HeaderText = "Voucher No";
                objDetails.DataPropertyname = "VoucherNo";
                objDetails.Name = "VoucherNo";
                objDetails.ColumnType = GridColumnType.Text;
                objDetails.DataType = ColumnDataType.String;
                objDetails.Mandatory = true;
                objDetails.Width = 100;
                objDetails.ReadOnly = true;
                objDetails.Sort = true;
                fgrdBody.AddColumnToGrid(objDetails);                
                objDetails = new GridColumnDetails();
                objDetails.HeaderText = "";
                objDetails.DataPropertyname = "ProductId";
                objDetails.Name = "ProductId";
                objDetails.ColumnType = GridColumnType.Text;
                objDetails.DataType = ColumnDataType.Int;
                objDetails.Width = 10;
                objDetails.Hidden = true;
                objDetails.Precision = 10;
                objDetails.Sort = true;
                fgrdBody.AddColumnToGrid(objDetails);

                objDetails = new GridColumnDetails { HeaderText = "Product", Name = "Product", ColumnType = GridColumnType.Text, DataType = ColumnDataType.String, Width = 220, DataPropertyname = "ProductName", ReadOnly = true };
                fgrdBody.AddColumnToGrid(objDetails);
          
                ////BatchNo
                objDetails = new GridColumnDetails { HeaderText = "BatchNo", Name = "BatchNo", ColumnType = GridColumnType.Text, DataType = ColumnDataType.String, Width = 80, DataPropertyname = "BatchNo", ReadOnly = true };
                fgrdBody.AddColumnToGrid(objDetails);
                objDetails = new GridColumnDetails { HeaderText = "BatchId", Name = "BatchId", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Int, Width = 10, Hidden = true, DataPropertyname = "BatchId", ReadOnly = true };
                fgrdBody.AddColumnToGrid(objDetails);
                objDetails = new GridColumnDetails { HeaderText = "Quantity", Name = "Quantity", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Quantity, Width = 50, DataPropertyname = "Quantity", ReadOnly = true };
                fgrdBody.AddColumnToGrid(objDetails);
                // AllowUserToDeleteRows is set again below, so rows cannot be deleted from this
                // grid.
                fgrdBody.AllowUserToAddRows = true;
                fgrdBody.AllowUserToDeleteRows = true;
                fgrdBody.RowHeaderVisible = true;
                // Clicking a row is what loads its allocations into the right grid.
                fgrdBody.Click += new FGrid.ClickEventHandler(FgrdBody_Click);
                fgrdBody.CellSelection = false;
                fgrdBody.AllowUserToDeleteRows = false;
                // A single blank Reallocation gives the grid an empty row before the first search.
                fgrdBody.DataSource = new Reallocation[] { new Reallocation() };

            }
            catch (Exception ex)
            {
                // The grid setup failure is shown to the user and not rethrown, so the window
                // still opens.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("wndExchangeRateDefinition").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Builds the right grid. The handlers rely on its indexes: 0 TransactionId, 1 FA tag, 2
        /// Quantity, 3 ReleaseQuantity.
        /// </summary>
        private void CreateAllocationGrid()
        {
            try
            {
                fgrdAllocation.Columns.Clear();
                fgrdAllocation.Clear();
                GridColumnDetails objDetails=null;
                objDetails = new GridColumnDetails();
                objDetails.HeaderText = "";
                objDetails.Name = "TransactionId";
                objDetails.DataPropertyname = "TransactionId";
                objDetails.ColumnType = GridColumnType.Text;
                objDetails.DataType = ColumnDataType.Long;
                objDetails.Width = 10;
                objDetails.Hidden = true;
                fgrdAllocation.AddColumnToGrid(objDetails);

                //FA Tag
                objDetails = new GridColumnDetails();
                // Column 1 is a master lookup of the FA tag type from the preference; CellEnter
                // narrows its choices per row.
                objDetails.DataPropertyname = "FATagRecordId";
                objDetails.Name = "FATagRecordId";
                objDetails.HeaderText = sFATagName;
                objDetails.ColumnType = GridColumnType.OptionsType;
                objDetails.MasterTypeId = m_iTagId;
                objDetails.DataType = ColumnDataType.Int;
                objDetails.OptType= OptionControlType.Mastertype;
           
                objDetails.DisplayColumn = "sName";
                objDetails.PrimaryColumn = "iMasterId";
                objDetails.Mandatory = true;
                objDetails.Width=180;
                objDetails.Sort = true;
                fgrdAllocation.AddColumnToGrid(objDetails);

                // Column 2, the editable quantity checked in CellLeave.
                objDetails = new GridColumnDetails { HeaderText = "Quantity", Name = "Quantity", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Quantity, Width = 150, DataPropertyname = "Quantity" };
                fgrdAllocation.AddColumnToGrid(objDetails);


                // Column 3, read-only; CellLeave rejects a column 2 value below it.
                objDetails = new GridColumnDetails { HeaderText = "ReleaseQuantity", Name = "ReleaseQuantity", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Quantity, Width = 150, DataPropertyname = "ReleaseQuantity",ReadOnly=true };
                fgrdAllocation.AddColumnToGrid(objDetails);

                fgrdAllocation.AllowUserToAddRows = true;
                fgrdAllocation.AllowUserToDeleteRows = true;
                fgrdAllocation.RowHeaderVisible = true;
                // Cell leave copies edits back into the selected Reallocation, and cell enter sets
                // the tag filter.
                fgrdAllocation.CellLeave+=new FGrid.CellLeaveEventHandler(FgrdAllocation_CellLeave);
                fgrdAllocation.CellEnter += new FGrid.CellEnterEventHandler(FgrdAllocation_CellEnter);
                fgrdAllocation.RowDeleting += new FGrid.RowDeleteEventHandler(FgrdAllocation_RowDeleting);
                fgrdAllocation.RowDeleted += new FGrid.RowDeleteEventHandler(FgrdAllocation_RowDeleted);
                fgrdAllocation.AllowUserToDeleteRows = false;
                // A single blank ReleaseAllocation gives an empty row to type into.
                fgrdAllocation.DataSource = new ReleaseAllocation[] { new ReleaseAllocation() };
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("wndExchangeRateDefinition").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// After a row is removed, the grid's remaining rows become the ReleaseAllocation list of
        /// the saved entry for the selected body row.
        /// </summary>
        void FgrdAllocation_RowDeleted(object sender, FGrid.RowDeletingEventArgs e)
        {
            if (fgrdAllocation.DataSource != null && lstReallocationsaving != null && lstReallocationsaving.Count>0)
            {
                // First needs an entry in lstReallocationsaving with the selected TransactionId;
                // FgrdBody_Click adds one when the row is picked.
                lstReallocationsaving.Where(s => s.TransactionId == (long)fgrdBody.GetText(fgrdBody.SelectedRowIndex[0],0)).First().ReleaseAllocation = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList();
            }
        }

        void FgrdAllocation_RowDeleting(object sender, FGrid.RowDeletingEventArgs e)
        {

        }

        void FgrdAllocation_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            // Allocation rows belong to a body row, so entry is refused until one is selected.
            if (fgrdBody.SelectedRowIndex == null)
            {
                FMessageBox.Show("Select the Voucher from left grid to allocate");
                return;
            }
            try
            {
                FGrid grd = (sender as FGrid);
                // Only the FA tag column (index 1) needs a filter.
                if (e.ColumnIndex == 1)
                {
                    try
                    {
                        optObject = grd.GetOptionControl(e.ColumnIndex);
                        if (grd.DataSource != null)
                        {
                            // The tag id already in this row; it stays selectable.
                            int savedValue = grd.GetValue(e.RowIndex, e.ColumnIndex);
                            string savedrecords = string.Empty;
                            if (e.ColumnIndex == 1)
                            {
                                optObject.Filter = "";
                                // Joins the tag ids of all rows, turning this row's own id into -1
                                // and "\0" into -1. Example: rows with tags 5, 7 and 9, entering
                                // the row holding 7, give "5,-1,9".
                                savedrecords = string.Join(",", (((object[])grd.DataSource).OfType<ReleaseAllocation>().Select(p => Convert.ToString(p.FATagRecordId)).Select(s => s == savedValue.ToString() ? "-1" : s).ToArray())).Replace("\0", "-1");
                                // The lookup then hides every tag used on another row, e.g.
                                // "a.iMasterId not in (5,-1,9)".
                                optObject.Filter = string.Format("a.iMasterId not in ({0}) ",savedrecords);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Filter errors go to the status bar so the edit can go on.
                        GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("wndExchangeRateDefinition").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void FgrdAllocation_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            // Runs only when a body row is selected with a TransactionId in column 0 and a row has
            // been clicked, so m_objReallocation is set.
            if (fgrdAllocation.DataSource != null&&m_objReallocation!=null&&fgrdBody.SelectedRowIndex!=null && fgrdBody.SelectedRowIndex.Length>0 && fgrdBody.GetText(fgrdBody.SelectedRowIndex[0], 0) !=null)
            {
                Reallocation objselected = null;
                // Column 2 is Quantity, the only column with checks; leaving any other column just
                // copies the rows back.
                if (e.ColumnIndex == 2)
                {
                    // Sum of Quantity over every allocation row, including the value just typed.
                    decimal totalAllocationqty = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList().Sum(s => s.Quantity);
                    // The body row matching the selected TransactionId; its Quantity caps the
                    // total.
                    objselected = ((object[])fgrdBody.DataSource).OfType<Reallocation>().ToList().Where(s => s.TransactionId == (long)fgrdBody.GetText(fgrdBody.SelectedRowIndex[0], 0)).First();
                    if (fgrdAllocation.GetText(e.RowIndex,3) !=null && fgrdAllocation.GetText(e.RowIndex,2) !=null)
                    {
                        decimal ReleaseQuantity = (decimal)fgrdAllocation.GetText(e.RowIndex, 3);
                        // Example: release quantity 6 and entered quantity 4 is rejected, and the
                        // cell is reset.
                        if (Convert.ToDecimal(fgrdAllocation.GetText(e.RowIndex, 2)) < ReleaseQuantity)
                        {
                            FMessageBox.Show("Can not Allocate Quantity less than Release Quantity", "Stock Allocation", MessageBoxButton.OK);
                            if (objselected != null)
                            {
                                // Restores the quantity stored for this row index in the selected
                                // row's ReleaseAllocation list, taken from the grid on the last
                                // click or cell leave.
                                fgrdAllocation.SetCellText(e.RowIndex, 2, objselected.ReleaseAllocation[e.RowIndex].Quantity, true);
                            }
                            else
                            {
                                fgrdAllocation.SetCellText(e.RowIndex, 2, ReleaseQuantity, true);
                            }
                            return;
                        }
                    }
                    // Example: body quantity 10 with rows of 6 and 5 gives 11, so the cell is
                    // reset to 0 and nothing is copied back.
                    if (objselected.Quantity < totalAllocationqty)
                    {
                        FMessageBox.Show("Can't allocate more Quantities than left selected quantity");
                        fgrdAllocation.SetCellText(e.RowIndex, 2, 0, true);
                        return;
                    }

                    // After both checks pass, the grid rows become the selected row's allocation
                    // list.
                    objselected.ReleaseAllocation = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList();
                    if (lstReallocationsaving != null)
                    {
                        if (lstReallocationsaving.Count > 0)
                        {
                            // The saved entry is replaced by the updated object; FgrdBody_Click
                            // has usually added one for this TransactionId already.
                            if (lstReallocationsaving.Where(s => s.TransactionId == objselected.TransactionId).Count() > 0)
                            {
                                lstReallocationsaving.RemoveAt(lstReallocationsaving.FindIndex(s => s.TransactionId == objselected.TransactionId));
                                lstReallocationsaving.Add(objselected);
                            }
                        }
                        else
                        {
                            lstReallocationsaving.Add(objselected);
                        }
                    }
                }
                else
                {
                    // Same copy-back as above without the quantity checks, so tag changes are kept
                    // too.
                    objselected = ((object[])fgrdBody.DataSource).OfType<Reallocation>().ToList().Where(s => s.TransactionId == (long)fgrdBody.GetText(fgrdBody.SelectedRowIndex[0], 0)).First();
                    objselected.ReleaseAllocation = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList();
                    if (lstReallocationsaving != null)
                    {
                        if (lstReallocationsaving.Count > 0)
                        {
                            if (lstReallocationsaving.Where(s => s.TransactionId == objselected.TransactionId).Count() > 0)
                            {
                                lstReallocationsaving.RemoveAt(lstReallocationsaving.FindIndex(s => s.TransactionId == objselected.TransactionId));
                                lstReallocationsaving.Add(objselected);
                            }
                        }
                        else
                        {
                            lstReallocationsaving.Add(objselected);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles the Click event of the FgrdBody control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FGrid.ClickEventArgs"/> instance containing the event data.</param>
        private void FgrdBody_Click(object sender, FGrid.ClickEventArgs e)
        {
            // Needs a selected row and bound data; a row with no data clears the right grid.
            if (fgrdBody.SelectedRowIndex != null && fgrdBody.SelectedRowIndex.Length>0 && fgrdBody.DataSource!=null)
            {
                // GetData returns the row as an object array whose first item is the bound
                // Reallocation.
                object[] selectedrow = (object[])fgrdBody.GetData(fgrdBody.SelectedRowIndex[0]);
                if (selectedrow.Length > 0)
                {

                    if (fgrdBody.GetText(e.RowIndex, 0) != null)
                    {
                        // Records the clicked TransactionId once; the Reallocation button needs at
                        // least one.
                        if (!lstTransactionIds.Contains((long)fgrdBody.GetText(e.RowIndex, 0)))
                        {
                            lstTransactionIds.Add((long)fgrdBody.GetText(e.RowIndex, 0));
                        }
                       
                        m_objReallocation = (Reallocation)selectedrow[0];
                        // Looks up the product's allocation type in the list from the last search;
                        // no match lets the click go on.
                        IdNamePair objProductAllocationType = ProductAllocationType != null ? ProductAllocationType.FirstOrDefault(s => s.ID == m_objReallocation.ProductId) : null;
                        // A Tag of zero stops the click before the right grid is loaded or the row
                        // is saved.
                        if (objProductAllocationType != null && Convert.ToInt32(objProductAllocationType.Tag) == 0)
                        {
                            FMessageBox.Show("Please Select AllocationType For this Product", "Stock Allocation", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        // A null ReleaseAllocation leaves the right grid as it was.
                        if (m_objReallocation.ReleaseAllocation !=null)
                        {
                            // An empty list means this object holds no allocations yet, so edits
                            // already saved under the same TransactionId are reloaded if there are
                            // any.
                            if (m_objReallocation.ReleaseAllocation.Count == 0)
                            {
                                if (lstReallocationsaving.Count > 0)
                                {
                                    if (lstReallocationsaving.Where(s => s.TransactionId == m_objReallocation.TransactionId).Count() > 0)
                                    {
                                        fgrdAllocation.Clear();
                                        // The saved entry's allocations are bound and then read
                                        // back, so the body row and the grid share the same rows.
                                        fgrdAllocation.DataSource = lstReallocationsaving.Where(s => s.TransactionId == m_objReallocation.TransactionId).First().ReleaseAllocation.ToArray();
                                        if (fgrdAllocation.DataSource != null)
                                        {
                                            m_objReallocation.ReleaseAllocation = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList();
                                        }
                                    }
                                    else
                                    {
                                        fgrdAllocation.Clear();
                                        // No saved entry: one blank row is bound and becomes the
                                        // row's allocation list.
                                        fgrdAllocation.DataSource = new ReleaseAllocation[] { new ReleaseAllocation() };
                                        m_objReallocation.ReleaseAllocation = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList();
                                    }
                                }
                                else
                                {
                                    fgrdAllocation.Clear();
                                    fgrdAllocation.DataSource = new ReleaseAllocation[] { new ReleaseAllocation() };
                                    m_objReallocation.ReleaseAllocation = ((object[])fgrdAllocation.DataSource).OfType<ReleaseAllocation>().ToList();
                                }
                               
                            }
                            else
                            {
                                // The row already has allocations, so they are bound as they are.
                                fgrdAllocation.DataSource = m_objReallocation.ReleaseAllocation.ToArray();
                            }
                        }

                        // The clicked row is stored as the saved entry for its TransactionId,
                        // replacing any earlier one, so later edits have an entry to update.
                        if (lstReallocationsaving != null)
                        {
                            if (lstReallocationsaving.Count > 0)
                            {
                                if (lstReallocationsaving.Where(s => s.TransactionId == m_objReallocation.TransactionId).Count() > 0)
                                {
                                    lstReallocationsaving.RemoveAt(lstReallocationsaving.FindIndex(s => s.TransactionId == m_objReallocation.TransactionId));
                                    lstReallocationsaving.Add(m_objReallocation);
                                }
                                else
                                {
                                    lstReallocationsaving.Add(m_objReallocation);
                                }
                            }
                            else
                            {
                                lstReallocationsaving.Add(m_objReallocation);
                            }
                        }
                    }
                }
                else
                {
                    fgrdAllocation.Clear();
                    fgrdAllocation.DataSource = null;
                }
            }
        }
        private void btnReallocation_Click(object sender, RoutedEventArgs e)
        {
            // Saving needs at least one clicked body row and a non-empty search result; with no
            // search result nothing happens and no message is shown.
            if (lstTransactionIds != null && lstTransactionIds.Count > 0)
            {
                if (m_lstReallocation != null && m_lstReallocation.Count > 0)
                {
                    if (lstReallocationsaving.Count > 0)
                    {
                        // Entries with no allocation rows are dropped from the list kept in the
                        // field.
                        lstReallocationsaving = lstReallocationsaving.Where(s => s.ReleaseAllocation != null && s.ReleaseAllocation.Count > 0).ToList();
                        for (int i = 0; i < lstReallocationsaving.Count; i++)
                        {
                            // Rows without a quantity or without a tag are dropped. Example: rows
                            // (tag 5, qty 3), (tag 0, qty 2) and (tag 7, qty 0) leave only the
                            // first.
                            lstReallocationsaving[i].ReleaseAllocation = lstReallocationsaving[i].ReleaseAllocation.Where(s => s.Quantity != 0 && s.FATagRecordId !=0).ToList();
                        }
                        if (lstReallocationsaving.Count > 0)
                        {
                            // If filtering left every entry empty, nothing is sent.
                            if (lstReallocationsaving.Where(s => s.ReleaseAllocation.Count == 0).Count() == lstReallocationsaving.Count)
                            {
                                FMessageBox.Show("No records to Allocate");
                                return;
                            }
                            // Sends the filtered entries and the FA tag master type id; ReturnData
                            // is read as a bool.
                            var output = Connection.CallServeRequest(Common.DataStructs.ServiceType.CoreTransactions, CoreTransactionsMethods.AllocateStock, lstReallocationsaving, m_iTagId);
                            // A message with a false result is shown and the form keeps its data
                            // so the user can correct it.
                            if (output.Message.Length > 0 && !(bool)output.ReturnData)
                            {
                                FMessageBox.Show(output.Message);
                            }
                            else if (output.Message.Length == 0 && (bool)output.ReturnData)
                            {
                                // Only an empty message with a true result counts as success,
                                // which resets the form through btnClear_Click.
                                FMessageBox.Show("Record allocated successfully");
                                btnClear_Click(null, null);
                                return;
                            }
                        }
                        else
                        {
                            FMessageBox.Show("No Records to allocate");
                            return;
                        }
                    }
                    else
                    {
                        FMessageBox.Show("No Records to allocate");
                        return;
                    }
                }
            }
            else
            {
                FMessageBox.Show("No Records to allocate");
                return;
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The panel is hosted in a tab item whose parent tab control removes it.
            FMDITabItem mdiTabItem = (FMDITabItem)(this.Parent);
            ((FMDITab)mdiTabItem.Parent).RemoveTabItem(mdiTabItem);
        }
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Resets the filters, grids and session lists so the next search starts with no
            // pending allocations.
            optProduct.SelectedID = 0;
            // The voucher controls are reset to -2 and the number lookup is disabled until a type
            // is chosen again.
            optVoucherNo.SelectedID = -2;
            optVoucherType.SelectedID = -2;
            optVoucherNo.IsEnabled = false;
            txtBatchNo.Text = "";
            fgrdBody.Clear();
            fgrdBody.DataSource = null;
            fgrdAllocation.Clear();
            fgrdAllocation.DataSource = null;
            lstReallocationsaving.Clear();
            lstTransactionIds.Clear();
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each filled filter adds a pair: ID is the WhereClause kind, Name a column name and
            // Tag the value.
            List<IdNamePair> lst = new List<IdNamePair>();
            if (optProduct.SelectedID > 0)
            {
                lst.Add(new IdNamePair() { ID = (int)WhereClause.ProductId, Name = "FATag2", Tag = optProduct.SelectedID }); 
            }

            if (optVoucherType.SelectedID > 0)
            {
                lst.Add(new IdNamePair() { ID = (int)WhereClause.VoucherType, Name = "iVoucherType", Tag = optVoucherType.SelectedID }); 
            }
            if (optVoucherNo.SelectedID > 0)
            {
                // The voucher number is sent as the text shown in the control, not the header id.
                lst.Add(new IdNamePair() { ID = (int)WhereClause.VoucherNo, Name = "sVoucherNo", Tag = optVoucherNo.Text }); 
            }
            if (txtBatchNo.Text.Length > 0)
            {
                lst.Add(new IdNamePair() { ID = (int)WhereClause.BatchNo, Name = "sBatchNo", Tag = txtBatchNo.Text }); 
            }
            // Earlier clicks and edits are discarded, as they belong to the previous result.
            if (lstTransactionIds != null)
            {
                lstTransactionIds.Clear();
            }
            if (lstReallocationsaving != null)
            {
                lstReallocationsaving.Clear();
            }
            if (m_lstReallocation != null)
            {
                m_lstReallocation.Clear();
            }
            // Sends the filters, tag type, voucher type filter and cmbType's selected value;
            // ReturnData is cast to a list of Reallocation.
            Common.DataStructs.Output output = Connection.CallServeRequest(Common.DataStructs.ServiceType.CoreTransactions, CoreTransactionsMethods.FillReallocation, lst, m_iTagId, voucherfilter, cmbType.SelectedValue);
            m_lstReallocation = (List<Reallocation>)output.ReturnData;
            if (m_lstReallocation != null && m_lstReallocation.Count > 0)
            {
                // Allocation types come from the first item only and are used for every row.
                ProductAllocationType = m_lstReallocation[0].ProductAllocationType;
            }
            // An empty result clears the left grid; a null result leaves both grids as they were.
            if (m_lstReallocation != null && m_lstReallocation.Count == 0)
            {
                FMessageBox.Show("No Records found", "Stock Allocation", MessageBoxButton.OK,MessageBoxImage.Warning);
                fgrdBody.DataSource = null;
                fgrdBody.Clear();
                return;
            }

            if (m_lstReallocation != null && m_lstReallocation.Count > 0)
            {
                fgrdBody.Clear();
                fgrdAllocation.Clear();
                // Setting null before the new array makes the grid rebind with the new rows.
                fgrdBody.DataSource = null;
                fgrdBody.DataSource = m_lstReallocation.ToArray();
            }
        }
        #endregion Methods
    }
}
