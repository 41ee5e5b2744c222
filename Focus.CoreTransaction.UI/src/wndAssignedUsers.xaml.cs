/*
 * Lists transaction vouchers for one allocation type, page by page, in a grid where a user can be
 * assigned or reassigned to each voucher, and saves those choices through the CoreTransactions
 * service. A radio-button change, a page change or a finished save or customization all run
 * LoadDetails and then SetData. LoadDetails fetches one page and the column layout into
 * arrAssignedUsersDetails and m_arrAllFields. SetData rebuilds the grid columns from that layout
 * and copies the rows in. grdAllocUsers_CellLeave records each user pick in lstData, keyed by
 * voucher header id, and btnSave_Click sends lstData.
 */
using FControls;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Export;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Linq;
using System.Management;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndAssignedUsers.xaml
    /// </summary>
    public partial class wndAssignedUsers : Grid
    {
        /// <summary>
        /// When false, SetData returns at once and leaves the grid untouched. Within this class
        /// only LoadDetails sets it false, and nothing here sets it back to true.
        /// </summary>
        public bool bShowScreen
        {
            get { return _bShowScreen; }
            set { _bShowScreen = value; }
        }
        /// <summary>
        /// Records from the last successful load. The customization dialog and the save path use
        /// element 0.
        /// </summary>
        public List<AssignedUsers> m_lstAssignedUsers;
        /// <summary>
        /// Pending user assignments for the current page, one entry per HeaderId, because CellLeave
        /// removes any earlier entry for the same header. LoadDetails replaces the list on each
        /// reload, so unsaved picks are discarded on a page or mode change.
        /// </summary>
        public List<AllocationData> lstData=new List<AllocationData>();
        /// <summary>
        /// Column layout returned with the data. SetData uses only the entries whose Exist flag is
        /// true.
        /// </summary>
        GridCustomization[] m_arrAllFields;
        int[] m_arrActionId;
        AllocationType AUT;
        ObservableCollection<GridCustomization> m_Fields = null;
        ObservableCollection<AssignedUsers> records = new ObservableCollection<AssignedUsers>();
        AssignedUsers[] arrAssignedUsersDetails;
        int iColumnCount;
        bool _bShowScreen = true;
        /// <summary>
        /// Page size sent to GetAssignedUsers.
        /// </summary>
        int iNoOfRows=15;
        /// <summary>
        /// AUT and the action ids are stored before InitializeComponent, so they are already set if
        /// a handler runs while the XAML loads. Checking rdoNonAssigned selects the unassigned
        /// mode, which LoadDetails, SetData and CellLeave branch on.
        /// </summary>
        public wndAssignedUsers(AllocationType objAUT,int[] arrActionId)
        {
            m_arrActionId = arrActionId;
            AUT = objAUT;
            this.InitializeComponent();
            rdoNonAssigned.IsChecked = true;
          
        }
        /// <summary>
        /// Rebuilds all grid columns and then fills one grid row per data row. It must run after
        /// LoadDetails, because it reads arrAssignedUsersDetails[0] and m_arrAllFields from that
        /// load.
        /// </summary>
        private void SetData()
        {
            if (!bShowScreen)
                return;
            string sColumnName = "";
            // A null record list becomes an empty collection rather than a null one.
            records = new ObservableCollection<AssignedUsers>(m_lstAssignedUsers == null ? new List<AssignedUsers>() : m_lstAssignedUsers);
            MasterDataType MDT;
            GridCustomization[] arrFields = m_arrAllFields.Where(p => p.Exist == true).ToArray();
            GridColumnDetails objColdtls = new GridColumnDetails();
            if (grdAllocUsers.Columns != null)
            {
                grdAllocUsers.Columns.Clear();
            }
            // ArrayIndex is i + 1 for the fixed columns. In assigned mode, the user field adds a
            // second column at i + 2, so the generic columns below move to i + 3 instead of i + 2.
            for (int i = 0; i < arrFields.Length; i++)
            {
                if (arrFields[i].Exist)
                {
                    sColumnName = arrFields[i].FieldName;

                    // Known field names get fixed column settings, and each case ends with
                    // continue. Any other name falls through to the generic column after the
                    // switch.
                    switch (sColumnName)
                    {
                        case "iHeaderId":
                            // The hidden HeaderId column is grid column 0. CellLeave reads the
                            // voucher id from it, so it has to stay first in the layout.
                            objColdtls = new GridColumnDetails() { ArrayIndex = i + 1, Name = sColumnName, DataPropertyname = "HeaderId", HeaderText = arrFields[i].HeaderText, ColumnType = GridColumnType.Native, DataType = ColumnDataType.Number, ReadOnly = true, Width = 0, Hidden = true, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;
                            
                        case "sVoucherNo":
                            // The header text depends on the allocation type: ASN gives "ASN No",
                            // OutwardPickList gives "Pick List No", and every other type gives
                            // "SRA No". A stored width of 0 means the default, here 200.
                            objColdtls = new GridColumnDetails() { ArrayIndex = i + 1, DataPropertyname = "VoucherNo", Name = sColumnName, HeaderText = AUT == AllocationType.ASN ? "ASN No" : AUT == AllocationType.OutwardPickList ? "Pick List No" : "SRA No", ColumnType = GridColumnType.Native, DataType = ColumnDataType.String, ReadOnly = true, Hidden = false, Width = arrFields[i].Width == 0 ? 200 : arrFields[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;
                       
                        case "ExpectedRecDate":
                            objColdtls = new GridColumnDetails() { ArrayIndex = i + 1, Name = sColumnName, DataPropertyname = "ExpectedRecDate", HeaderText = AUT == AllocationType.OutwardPickList ? "Pick List Date" : arrFields[i].HeaderText, ColumnType = GridColumnType.Date, DataType = ColumnDataType.String, ReadOnly = true, Hidden = false, Width = arrFields[i].Width == 0 ? 100 : arrFields[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;
                            
                        case "Qty":
                            objColdtls = new GridColumnDetails() { ArrayIndex = i + 1, Name = sColumnName, HeaderText = arrFields[i].HeaderText, DataPropertyname = "Quantity", ColumnType = GridColumnType.Native, DataType = ColumnDataType.Number, ReadOnly = true, Hidden = false, Width = arrFields[i].Width == 0 ? 80 : arrFields[i].Width, Sort = true };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;

                        case "iAllocatedUserId":

                            // In assigned mode the user field becomes two columns. The first is a
                            // read-only column showing the current user (iOldAllocatedUserId). The
                            // second is an editable "Re Assign Users" column bound to
                            // iAllocatedUserId, where the new user is chosen.
                            if (rdoAssigned.IsChecked == true)
                            {

                                objColdtls = new GridColumnDetails() { DataPropertyname = "iOldAllocatedUserId", ArrayIndex = i + 1, DataType = ColumnDataType.Number, ColumnType = GridColumnType.FOptionControlOpenMasterWindow, OptType = OptionControlType.Windows, MasterTypeId = 800, DisplayColumn = "sName", Name = "iOldAllocatedUserId", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = arrFields[i].Width == 0 ? 150 : arrFields[i].Width, Sort = true, MandatoryFields = "iMasterId,sName,sCode", ReadOnly = true };
                                grdAllocUsers.AddColumnToGrid(objColdtls);
                                objColdtls = new GridColumnDetails() { DataPropertyname = "iAllocatedUserId", ArrayIndex = i + 2, DataType = ColumnDataType.Number, ColumnType = GridColumnType.FOptionControlOpenMasterWindow, OptType = OptionControlType.Windows, MasterTypeId = 800, DisplayColumn = "sName", Name = "iAllocatedUserId", HeaderText = "Re Assign Users", Hidden = false, Width = 150, Sort = true, MandatoryFields = "iMasterId,sName,sCode"};
                                grdAllocUsers.AddColumnToGrid(objColdtls);
                            }
                            else
                            {
                                // In non-assigned mode there is a single editable user column,
                                // with no ReadOnly setting.
                                objColdtls = new GridColumnDetails() { DataPropertyname = "iAllocatedUserId", ArrayIndex = i + 1, DataType = ColumnDataType.Number, ColumnType = GridColumnType.FOptionControlOpenMasterWindow, OptType = OptionControlType.Windows, MasterTypeId = 800, DisplayColumn = "sName", Name = "iAllocatedUserId", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = arrFields[i].Width == 0 ? 150 : arrFields[i].Width, Sort = true, MandatoryFields = "iMasterId,sName,sCode"};
                                grdAllocUsers.AddColumnToGrid(objColdtls);
                            }
                            continue;

                        case "VendorAC":

                            // The three account columns are read-only master pickers that share
                            // one master type. They differ only in the bound property and in the
                            // Filter expression that limits which accounts are listed.
                            objColdtls = new GridColumnDetails() { DataPropertyname = "VendorAC", ArrayIndex = i + 1, DataType = ColumnDataType.Number, ColumnType = GridColumnType.FOptionControlOpenMasterWindow, OptType = OptionControlType.Windows, MasterTypeId = 1, DisplayColumn = "sName", Name = "VendorAC", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = arrFields[i].Width == 0 ? 150 : arrFields[i].Width, Sort = true, Filter="iAccountType = 6", ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;

                        case "SalesAC":

                            objColdtls = new GridColumnDetails() { DataPropertyname = "SalesAC", ArrayIndex = i + 1, DataType = ColumnDataType.Number, ColumnType = GridColumnType.FOptionControlOpenMasterWindow, OptType = OptionControlType.Windows, MasterTypeId = 1, DisplayColumn = "sName", Name = "SalesAC", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = arrFields[i].Width == 0 ? 150 : arrFields[i].Width, Sort = true, Filter = "iAccountType = 3", ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;

                        case "CustomerAC":

                            objColdtls = new GridColumnDetails() { DataPropertyname = "CustomerAC", ArrayIndex = i + 1, DataType = ColumnDataType.Number, ColumnType = GridColumnType.FOptionControlOpenMasterWindow, OptType = OptionControlType.Windows, MasterTypeId = 1, DisplayColumn = "sName", Name = "CustomerAC", HeaderText = arrFields[i].HeaderText, Hidden = false, Width = arrFields[i].Width == 0 ? 150 : arrFields[i].Width, Sort = true, Filter="iAccountType = 5", ReadOnly = true, MandatoryFields = "iMasterId,sName,sCode" };
                            grdAllocUsers.AddColumnToGrid(objColdtls);
                            continue;

                    }
                    // Any other field takes its column type from its master data type. Numeric,
                    // edit-text, combo and text fields become text boxes. Checkbox, date-time and
                    // time fields use the Date column type. Everything else becomes an option
                    // control.
                    MDT = (MasterDataType)arrFields[i].DataType;
                    objColdtls = new GridColumnDetails();
                    objColdtls = new GridColumnDetails() { ArrayIndex = rdoAssigned.IsChecked == true ? i + 3 : i + 2, Name = sColumnName, HeaderText = arrFields[i].HeaderText, ColumnType = MDT == MasterDataType.Numeric || MDT == MasterDataType.EditText || MDT == MasterDataType.ComboBox || MDT == MasterDataType.Text ? GridColumnType.TextBox : MDT == MasterDataType.Checkbox || MDT == MasterDataType.DateTime || MDT == MasterDataType.Time ? GridColumnType.Date : GridColumnType.FOptionControl, DataType = ColumnDataType.String, ReadOnly = true, Width = arrFields[i].Width == 0 ? 100 : arrFields[i].Width, Sort = true };
                    grdAllocUsers.AddColumnToGrid(objColdtls);
                }
            }
            // Row adding is on, so the grid can grow past the loaded rows. CellLeave deals with
            // those extra rows.
            grdAllocUsers.AllowUserToAddRows = true;
            grdAllocUsers.AllowUserToDeleteRows = false;
            grdAllocUsers.CellSelection = true;
            grdAllocUsers.RowHeaderVisible = true;
            grdAllocUsers.ShowSerialNumber = false;
            grdAllocUsers.ShowCheckBox = true;
            grdAllocUsers.Clear();
            grdAllocUsers.Reset();
            grdAllocUsers.DataBind();
  

            // Each data row is an object array. Element 0 is skipped, because cell j reads
            // arrTest[j + 1], and the last element is never reached. In assigned mode the value
            // for j == 6 (arrTest[7]) is dropped, and later values move one column left. For
            // example, j = 7 writes arrTest[8] into column 6. Non-assigned mode does the same at j
            // == 5.
            for (int i = 0; i < ((Object[][])arrAssignedUsersDetails[0].DataArray).Length; i++)
            {
                grdAllocUsers.AddRowToGrid();
                Object[] arrTest = ((Object[][])arrAssignedUsersDetails[0].DataArray)[i];
                for (int j = 0; j < arrTest.Length - 1; j++)
                {
                    if (rdoAssigned.IsChecked == true)
                    {
                        if (j != 6)
                        {
                            if (j < 6)
                            {
                                grdAllocUsers.SetCellText(i, j, arrTest[j + 1], true);
                            }
                            else
                            {
                                grdAllocUsers.SetCellText(i, j - 1, arrTest[j + 1], true);
                            }
                        }
                    }
                    else
                    {
                        if (j != 5)
                        {
                            if (j < 5)
                            {
                                grdAllocUsers.SetCellText(i, j, arrTest[j + 1], true);
                            }
                            else
                            {
                                grdAllocUsers.SetCellText(i, j - 1, arrTest[j + 1], true);
                            }
                        }
                    }
                }
            }
            // GridRows is set to the number of data rows. When there are no rows, the empty
            // DataArray is bound as the source, so the grid shows an empty page.
            grdAllocUsers.GridRows = ((Object[][])arrAssignedUsersDetails[0].DataArray).Length;
            if (((Object[][])arrAssignedUsersDetails[0].DataArray).Length == 0)
            {
                grdAllocUsers.ArrayDataSource = arrAssignedUsersDetails[0].DataArray;
                grdAllocUsers.DataBind();
            }
        }
        /// <summary>
        /// Loads and redraws the page the navigator moved to, keeping the current mode.
        /// </summary>
        private void pnAssignedUser_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            pnAssignedUser.CurrentPage = e.CurrentPage;
            LoadDetails();
            SetData();
        }
        /// <summary>
        /// Opens the column customization dialog with the layout from the first loaded record. A
        /// saved result is stored locally and sent to the service with SetSelectedColumns. The
        /// screen then reloads from page 0 through rdoAssigned_Checked. Errors, including an empty
        /// record list, go to the status bar.
        /// </summary>
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Indexing m_lstAssignedUsers[0] throws when nothing has been loaded. The catch
                // below then shows that error.
                wndGridCustomize Cust = new wndGridCustomize(m_lstAssignedUsers[0].lstTreeCustomization.ToArray(),AUT);
                Cust.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Cust.ShowDialog();
                if (Cust.DialogResultSave)
                {
                    m_lstAssignedUsers[0].lstTreeCustomization = Cust.GridCustomizationProp.ToList();
                    Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SetSelectedColumns,Cust.GridCustomizationProp.ToList(), AUT, GlobalPref.CompId});
                    rdoAssigned_Checked(sender, null);
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Shows the load summary dialog for the action ids given at construction.
        /// </summary>
        private void btnLoadSummary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndLoadSummary objLoadSummary = new wndLoadSummary(m_arrActionId);
                objLoadSummary.ShowDialog();
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Sends every pending assignment with a user id above 0. Entries with user id 0, whose
        /// picked cell gave no iMasterId, are dropped first. When none remain, a prompt is shown
        /// and nothing is sent.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lstData = lstData.Where(p => p.UserId > 0).ToList();
                if (lstData.Count > 0)
                {
                    // The customization list on the first record is cleared before saving. The
                    // reload at the end of the method refills the records from the service.
                    m_lstAssignedUsers[0].lstTreeCustomization = null;
                    Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SaveAssignedUsers, lstData, GlobalPref.CompId, AUT, GlobalPref.UserId });
                    int iReturnVal = 0;
                    // A nonzero ReturnData is treated as failure, and the service's Message is
                    // shown as an error. A zero value shows the resource success message. In both
                    // cases the screen reloads from page 0.
                    iReturnVal = Convert.ToInt32(objOutput.ReturnData); String sMsg = Convert.ToString(objOutput.Message);
                    if (iReturnVal != 0)
                    {
                        SetValidationMessage(true, sMsg);
                    }
                    else
                    {
                        SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgAUSuccess").ToString());
                    }
                    rdoAssigned_Checked(sender, null);
                }
                else
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgpleaseEnteratleastoneRecordtosave").ToString());
                }
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Closes this screen by removing its hosting tab from the tab control. The casts require
        /// the parent to be an FMDITabItem whose parent is an FMDITab. Otherwise the cast throws,
        /// and the exception is rethrown.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FMDITabItem WindowToClose = (FMDITabItem)this.Parent;
                ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(WindowToClose);
            }
            catch (Exception)
            {
                
                throw;
            }
        }
        /// <summary>
        /// Sends strMsg to the shared status bar, as both arguments, with either the error icon or
        /// the information icon.
        /// </summary>
        private void SetValidationMessage(Boolean bIsError, String strMsg)
        {
            if (bIsError == true)
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, strMsg, strMsg);
        }

        /// <summary>
        /// Records a user pick when focus leaves the user column. Option control 5 is the "Re
        /// Assign Users" column in assigned mode, and option control 4 is the only user column
        /// otherwise. These indexes match the column order SetData builds.
        /// </summary>
        private void grdAllocUsers_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                if (e.ColumnName == "iAllocatedUserId")
                {
                    // Rows at or past the number of loaded data rows are ones the grid added for
                    // new input. The row after the current one is deleted and nothing is recorded.
                    // For example, with 15 loaded rows, leaving row 15 deletes row 16 if the grid
                    // has at least 16 rows.
                    if(e.RowIndex>=((Object[][])arrAssignedUsersDetails[0].DataArray).Length)
                    {
                        if (e.RowIndex <= grdAllocUsers.GridRows - 1)
                        {
                            grdAllocUsers.DeleteRow(e.RowIndex + 1);
                        }
                        return;
                    }
                    if (rdoAssigned.IsChecked == true)
                    {
                        FOptionControl objUsers = (sender as FGrid).GetOptionControl(5);
                        // An empty iMasterId, meaning nothing was picked, is stored as user id 0.
                        // btnSave_Click then leaves that entry out.
                        objUsers.SelectedID = grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(5).GetMandatoryValue("iMasterId")) : 0;
                        // The voucher id comes from grid column 0, the hidden HeaderId column.
                        // Removing before adding keeps a single entry per header, and the last
                        // pick wins.
                        int iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, 0));
                        AllocationData objData = new AllocationData();
                        objData.HeaderId = iVoucherId;
                        objData.UserId = objUsers.SelectedID;
                        lstData.RemoveAll(x => x.HeaderId == iVoucherId);
                        lstData.Add(objData);
                    }
                    else
                    {
                        FOptionControl objUsers = (sender as FGrid).GetOptionControl(4);
                        objUsers.SelectedID = grdAllocUsers.GetOptionControl(4).GetMandatoryValue("iMasterId").ToString() != "" ? Convert.ToInt32(grdAllocUsers.GetOptionControl(4).GetMandatoryValue("iMasterId")) : 0;
                        int iVoucherId = Convert.ToInt32(grdAllocUsers.GetText(e.RowIndex, 0));
                        AllocationData objData = new AllocationData();
                        objData.HeaderId = iVoucherId;
                        objData.UserId = objUsers.SelectedID;
                        lstData.RemoveAll(x => x.HeaderId == iVoucherId);
                        lstData.Add(objData);
                    }
                }
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Both radio-button modes are served by this handler, which reads the checked state. It
        /// restarts at page 0, so the total page count is recomputed, then reloads and rebuilds the
        /// grid. Save and customize also call it with a null event argument.
        /// </summary>
        private void rdoAssigned_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                pnAssignedUser.CurrentPage = 0;
                LoadDetails();
                SetData();
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }
        /// <summary>
        /// Fetches one page of vouchers for the current mode and page. It fills
        /// arrAssignedUsersDetails, m_arrAllFields, the voucher count box and m_lstAssignedUsers.
        /// It also clears lstData, so picks from earlier pages are not carried over.
        /// </summary>
        private void LoadDetails()
        {
            try
            {
                int iCanUser = 0;
                // Only the Outward type reads the sales preference into iCanUser. For Outward with
                // a value of 0 or below, a message box explains why the screen is unavailable. For
                // every other type iCanUser stays 0, so the check below hides the screen.
                if (AUT == AllocationType.Outward)
                {
                    iCanUser = Convert.ToInt32(Preference.GetValue((CompanyPreferences)Application.Current.Properties["Preference"], PreferenceCategories.Sales_Related, 1));
                    if (iCanUser <= 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("AU_plSelectVoucherSR").ToString() + " ", GlobalPref.GetResourceValueResx("AU_plSelectVoucher").ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }

                if (iCanUser <= 0)
                {
                    bShowScreen = false;
                    return;
                }

                lstData = new List<AllocationData>();

                if (m_Fields != null)
                    m_Fields.Select(p => new GridCustomization { Caption = p.Caption, FieldId = p.FieldId, FieldName = p.FieldName, IsSelected = p.IsSelected }).ToList();
                Output objoutput;
                int iPageNo = Convert.ToInt32(pnAssignedUser.CurrentPage);
                // The two calls differ only in the boolean flag, which follows the radio-button
                // state. The paging arguments are the column count, the page size of 15 and the
                // current page number.
                if (rdoAssigned.IsChecked == true)
                { objoutput = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedUsers, null, iColumnCount, iNoOfRows, iPageNo, AUT, true, GlobalPref.CompId, GlobalPref.LanguageId }); }
                else
                { objoutput = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedUsers, null, iColumnCount, iNoOfRows, iPageNo, AUT, false, GlobalPref.CompId, GlobalPref.LanguageId }); }
                // Old grid content and arrays are replaced only when the service returned data.
                // Otherwise the previous arrays remain for the page count and for SetData.
                if (objoutput.ReturnData != null)
                {
                    grdAllocUsers.Clear();
                    grdAllocUsers.Reset();
                    arrAssignedUsersDetails = null;
                    m_arrAllFields = null;
                    arrAssignedUsersDetails = (AssignedUsers[])objoutput.ReturnData;
                    m_arrAllFields = arrAssignedUsersDetails[0].lstTreeCustomization.ToArray();
                    txtNoOfVouchers.Text = Convert.ToString(arrAssignedUsersDetails[0].iVouchersCount);
                }
                if (pnAssignedUser.CurrentPage == 0)
                {
                    // The page total is computed only on page 0 and is kept while paging. It is
                    // the voucher count integer-divided by 15, plus 1. For example, 20 vouchers
                    // give 20 / 15 + 1 = 2 pages.
                    pnAssignedUser.TotalPage = Convert.ToUInt32((arrAssignedUsersDetails[0].iVouchersCount / 15) + 1);
                }
                // A non-empty service message is shown as an error, and m_lstAssignedUsers is left
                // unchanged. Otherwise the loaded records replace it, or, when none came back, it
                // becomes empty and the resource message is shown.
                if (objoutput.Message != string.Empty)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, objoutput.Message, objoutput.Message);
                }
                else if (arrAssignedUsersDetails != null && arrAssignedUsersDetails.Length > 0)
                {
                    m_lstAssignedUsers = arrAssignedUsersDetails.ToList();
                }
                else
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.None, GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString(), GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString());
                    m_lstAssignedUsers = new List<AssignedUsers>();
                }
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }

        /// <summary>
        /// Issues a fixed series of CoreTransactions calls for the Inward type. It sets the
        /// allocation status to Process, requests the assigned count and a progress page, then
        /// saves a Success status for two entries with voucher numbers "1" and "2". The call
        /// results are not read, and only exceptions reach the status bar.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int CurrentPage = Convert.ToInt32(pnAssignedUser.CurrentPage);
                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SetAllocationStatus, AllocationType.Inward,AllocationStatus.Process,true,0,GlobalPref.CompId });
                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedCount,AllocationType.Inward,GlobalPref.CompId,GlobalPref.LanguageId });
                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetAssignedProgress,10,10,1,AllocationType.Inward,AllocationStatus.Process,true,0,GlobalPref.CompId,GlobalPref.LanguageId });
                List<AllocationProgress> m_Lisdta = new List<AllocationProgress>();
                AllocationProgress Data = new AllocationProgress();
                Data.VoucherNo = "1";
                Data.Status = AllocationStatus.Success;
                m_Lisdta.Add(Data);
                Data = new AllocationProgress();
                Data.VoucherNo = "2";
                Data.Status = AllocationStatus.Success;
                m_Lisdta.Add(Data);
                Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.SaveAssignedStatus, m_Lisdta,AllocationType.Inward,2,GlobalPref.CompId });
            }
            catch (Exception Ex)
            {
                SetValidationMessage(true, Ex.Message);
            }
        }
    }
}
