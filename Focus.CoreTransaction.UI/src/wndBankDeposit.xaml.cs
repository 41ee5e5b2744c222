/*
 * Shows transactions fetched from the server for a chosen undeposited-funds account and date
 * range, and lets the user tick rows and post them as deposits into a chosen bank account. Loading
 * runs through LoadBankDepositData, which fills lstBanDepositDtls and m_arrAllFields from the
 * first returned BankDeposit. CreateGridColumns then builds one column per field flagged Exist and
 * binds that element's DataArray, so it must run after a load. The customize dialog saves a new
 * field layout to the server and then repeats the same load-then-build sequence. Saving gathers
 * the ticked rows, using the checkbox in column 0, into BankDeposit records sent in a single call.
 */
#region NameSpaces
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.Security.DataStructs;
using Focus.CoreTransaction.DataStructs;
using FControls;
using System.Linq;
#endregion

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBankDeposit.xaml
    /// </summary>
    public partial class wndBankDeposit : Grid
    {
        /// <summary>
        /// Full field layout taken from the first BankDeposit of the last load; CreateGridColumns,
        /// btnClear_Click and CallCustomizeGrid all read it, so each needs a load to have happened
        /// first.
        /// </summary>
        private GridCustomization[] m_arrAllFields;        
        /// <summary>
        /// Screen type sent with the grid layout when it is saved, so the server stores the layout
        /// for this screen.
        /// </summary>
        private ScreenTypeId m_objScreenTypeId;
        private bool _bShowScreen = true;
        
        /// <summary>
        /// Is ShowScreen prop
        /// </summary>
        public bool bShowScreen
        {
            get { return _bShowScreen; }
            set { _bShowScreen = value; }
        }

        /// <summary>
        /// Result of the last load; only element 0 is used, its DataArray as the row data and its
        /// lstTreeCustomization as the field list. The search box always filters from this list,
        /// not from the rows currently in the grid.
        /// </summary>
        private List<BankDeposit> lstBanDepositDtls = new List<BankDeposit>();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objScreenTypeId"></param>
        public wndBankDeposit(ScreenTypeId objScreenTypeId)
        {
            InitializeComponent();
            m_objScreenTypeId = objScreenTypeId;
        }

        /// <summary>
        /// Initial load and column build; afterwards both date pickers are unchecked, so later
        /// loads send the accounting date as start and 0 as end until the user checks a picker.
        /// </summary>
        private void gdBankDeposit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The load must come first because CreateGridColumns reads m_arrAllFields, which
                // the load assigns.
                LoadBankDepositData();
                CreateGridColumns();

                // These run after CreateGridColumns, which sets both to false, so the first
                // display shows serial numbers and checkboxes while rebuilds from Get Data do not.
                grdBankDeposit.ShowSerialNumber = true;
                grdBankDeposit.ShowCheckBox = true;
                dtpStartDate.IsChecked = false;
                dtpEndingDate.IsChecked = false;

            }
            catch (Exception ex)
            {
                // Errors are shown on the status bar with the full exception text in both message
                // arguments, as in every handler here.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }

        #region DataGrid
        /// <summary>
        /// Creating DataGrid Columns 
        /// </summary>
        private void CreateGridColumns()
        {
            // Existing columns are removed so a rebuild after reload or customization does not
            // append duplicates.
            if (grdBankDeposit.Columns != null)
                grdBankDeposit.Columns.Clear();


            string strHeaderName = "";

            // Only fields flagged Exist become columns, and their order in the array sets the
            // column order.
            GridCustomization[] arrSelectedFields = m_arrAllFields.Where(p => p.Exist == true).ToArray();
            try
            {
                if (arrSelectedFields != null)
                {
                    /// Checkbox for Select 
                    GridColumnDetails objGridCol = new GridColumnDetails();
                    // Column 0 is the row-select checkbox bound to IsChecked; btnSave_Click reads
                    // GetText(i, 0) and chkHeader_Click writes p[0], so it has to stay first and
                    // frozen.
                    objGridCol = new GridColumnDetails { Name = "bSelectAll", DataPropertyname = "IsChecked", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Boolean, Width = 40, Frozen = true };
                    grdBankDeposit.AddColumnToGrid(objGridCol);

                    // Data columns use ArrayIndex i + 1 because slot 0 of each row belongs to the
                    // checkbox; for example, the third selected field (i = 2) reads index 3 of
                    // every row array.
                    for (int i = 0; i < arrSelectedFields.Length; i++)
                    {
                        if (arrSelectedFields[i].Exist)
                        {
                            strHeaderName = arrSelectedFields[i].FieldName;
                            switch (strHeaderName)
                            {
                                case "VoucherType":
                                    {
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Width = arrSelectedFields[i].Width, Sort = true };

                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "sVoucherNo":
                                    {
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Width = arrSelectedFields[i].Width, Sort = true };

                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "Date":
                                    {
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.Date, DataType = ColumnDataType.Date, ReadOnly = true, Width = arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "Code":
                                    {
                                        // A customized width of 0 falls back to 200 for Code, and
                                        // BookNo below does the same.
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Width = arrSelectedFields[i].Width == 0 ? 200 : arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "BookNo":
                                    {
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Width = arrSelectedFields[i].Width == 0 ? 200 : arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "iDueDate":
                                    {
                                        // The due-date column leaves ReadOnly unset, unlike the
                                        // other columns here, and falls back to width 150;
                                        // btnSave_Click reads its value through GetValue as the
                                        // integer date.
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name =strHeaderName, HeaderText =arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.Date, DataType = ColumnDataType.Date, Width =  arrSelectedFields[i].Width == 0 ? 150 : arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "DebitAmount":
                                    {
                                        // Amount columns use the default currency's decimal count
                                        // and right alignment; btnSave_Click takes DebitAmount as
                                        // the deposit amount.
                                        objGridCol = new GridColumnDetails {ArrayIndex = i + 1, Name=strHeaderName, HeaderText=arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.AmountBox, DataType = ColumnDataType.Currency, Precision = GlobalPref.DefCurrency.NoofDecimals,  ReadOnly = true, Width = arrSelectedFields[i].Width, Sort = true, ColumnAlignment = ColumnAlignment.Right };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "CreditAmount":
                                    {
                                        objGridCol = new GridColumnDetails {ArrayIndex = i + 1, Name= strHeaderName, HeaderText=arrSelectedFields[i].HeaderText, ReadOnly = true, ColumnType = GridColumnType.AmountBox, DataType = ColumnDataType.Currency, Precision = GlobalPref.DefCurrency.NoofDecimals, Width = arrSelectedFields[i].Width, ColumnAlignment = ColumnAlignment.Right, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }

                                case "sChequeNo":
                                    {
                                        objGridCol = new GridColumnDetails() { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Width = arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "iTransactionId":
                                    {
                                        // Hidden, but btnSave_Click and chkHeader_Click look this
                                        // column up by name to get each row's transaction id.
                                        objGridCol = new GridColumnDetails() { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Hidden = true, Width = arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "iBodyId":
                                    {
                                        objGridCol = new GridColumnDetails() { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Long, ReadOnly = true, Hidden = true, Width = arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                case "iVoucherType":
                                    {
                                        // Voucher type ids are shown by name through a combo bound
                                        // to the vouchers table for the company's year id,
                                        // displaying sName; the width is fixed at 160 whatever the
                                        // customization says.
                                        objGridCol = new GridColumnDetails() { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.ComboBox, TableView = string.Format("cCore_Vouchers_{0}", FConvert.GetYearId(GlobalPref.CompId)), OptType = OptionControlType.ComboItem, DataType = ColumnDataType.Long, DisplayColumn = "sName", PrimaryColumn = "iVoucherType", ReadOnly = true, Width = 160, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }
                                default:
                                    {
                                        // Any other field becomes a sortable read-only text column
                                        // with its customized width.
                                        objGridCol = new GridColumnDetails { ArrayIndex = i + 1, Name = strHeaderName, HeaderText = arrSelectedFields[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.TextBox, ReadOnly = true, Width = arrSelectedFields[i].Width, Sort = true };
                                        grdBankDeposit.AddColumnToGrid(objGridCol);
                                        break;
                                    }

                            }
                        }
                    }

                    // With no loaded list, one blank row sized to the selected fields plus three
                    // slots is bound; for example, 5 selected fields give 8 slots.
                    if (lstBanDepositDtls == null)
                    {
                        object[][] arrEmpty = new object[1][];
                        for (int i = 0; i < 1; i++)
                        {
                            arrEmpty[i] = new object[arrSelectedFields.Length + 3];
                        }
                        grdBankDeposit.ArrayDataSource = arrEmpty;
                    }

                    // The grid is cleared, reset and bound once before the real rows are assigned,
                    // then bound again at the end with the new source and settings.
                    grdBankDeposit.Clear();
                    grdBankDeposit.Reset();
                    grdBankDeposit.DataBind();
                    // Rows come only from the first element's DataArray, cast to a jagged array
                    // with one object array per row.
                    if (lstBanDepositDtls != null && lstBanDepositDtls[0].DataArray != null)
                    {
                        grdBankDeposit.ArrayDataSource = (Object[][])lstBanDepositDtls[0].DataArray;
                    }
                    // The grid is limited to the loaded rows: users cannot add, delete or insert
                    // rows.
                    grdBankDeposit.AllowUserToAddRows = false;
                    grdBankDeposit.AllowUserToDeleteRows = false;
                    grdBankDeposit.CellSelection = true;
                    grdBankDeposit.RowHeaderVisible = true;
                    grdBankDeposit.ShowSerialNumber = false;
                    grdBankDeposit.ShowCheckBox = false;
                    grdBankDeposit.DonotAllowToInsertRow = true;
                    grdBankDeposit.DataBind();
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }
        #endregion

        #region SaveGridCustomization

        /// <summary>
        /// Sends this screen's type id and the field layout to the server. Any non-blank text in
        /// ReturnData is treated as an error, shown, and makes the method return false; blank text
        /// returns true. An exception is shown on the status bar and the method still returns true.
        /// </summary>
        private bool SaveGridCustomization(GridCustomization[] arrGridCustomization)
        {
            try
            {
                SaveGridCustomization objGridCustomization = new SaveGridCustomization();
                objGridCustomization.ScreenTypeId = (Int32)m_objScreenTypeId;
                objGridCustomization.GridCustomization = arrGridCustomization;
                Output outputResult = new Output();
                outputResult = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.SaveGridCustomization, objGridCustomization);
                string strReturnMessage = string.Empty;
                strReturnMessage = Convert.ToString(outputResult.ReturnData);
                if (strReturnMessage != null && strReturnMessage.Trim().Length > 0)
                {
                    this.SetValidationMessage(true, strReturnMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Picks the error or success icon and passes the same text as both status-bar messages.
        /// </summary>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            if (bIsError)
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, strMsg, strMsg);
        }

        #endregion

        #region Customize
        private void CallCustomizeGrid()
        {
            try
            {
                // Selected fields are moved ahead of unselected ones before the dialog opens;
                // OrderByDescending on a bool puts true first and is stable, so the order within
                // each group is kept.
                m_arrAllFields = m_arrAllFields.OrderByDescending(p => p.Exist).ToArray();
                Focus.CoreTransaction.UI.wndGridCustomize wndGridCustomize = new Focus.CoreTransaction.UI.wndGridCustomize(m_arrAllFields, false, true);
                wndGridCustomize.ShowDialog();
                // Nothing is reloaded unless the dialog was closed with save and the server
                // accepted the layout.
                if (wndGridCustomize.DialogResultSave)
                {
                    if (SaveGridCustomization(wndGridCustomize.GridCustomizationProp))
                    {
                        // The reload brings back the saved field list in m_arrAllFields, and only
                        // then are the columns cleared, the data source dropped and the grid
                        // rebuilt from it.
                        LoadBankDepositData();
                        grdBankDeposit.Columns.Clear();
                        grdBankDeposit.ArrayDataSource = null;
                        CreateGridColumns();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }

        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            CallCustomizeGrid();
        }
        #endregion

        /// <summary>
        /// Loads only when an undeposited account is chosen (SelectedID above 0); otherwise a
        /// resource message is shown and the server is not called.
        /// </summary>
        private void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (opcUndepositedAc.SelectedID <= 0)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("BD_SelectUndepFunds").ToString(),GlobalPref.GetResourceValueResx("BD_SelectUndepFunds").ToString());
                    return;
                }
                LoadBankDepositData();
                CreateGridColumns();
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }

        /// <summary>
        /// Load the BankDeposit based on Condition.
        /// </summary>
        private void LoadBankDepositData()
        {
            // Sends the undeposited account id, the start date (the picker date if checked, else
            // the accounting date), the end date (the picker date if checked, else 0) and the
            // language id. Exceptions are not caught here and reach the caller's handler.
            Output objOutput = new Output();
            string ColumnNames = string.Empty;
            objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetBankDepositData,
                Convert.ToInt32(opcUndepositedAc.SelectedID), dtpStartDate.IsChecked ? dtpStartDate.Date : GlobalPref.AccountingDate,
                dtpEndingDate.IsChecked ? dtpEndingDate.Date : 0, GlobalPref.LanguageId);
            lstBanDepositDtls = (List<BankDeposit>)objOutput.ReturnData;
            // The field layout comes back with the data, so every load also replaces the column
            // definitions.
            m_arrAllFields = lstBanDepositDtls[0].lstTreeCustomization.ToArray();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // -1 puts both account pickers back to the unselected state that the Get Data and
                // Save checks reject with <= 0.
                opcBankAc.SelectedID = -1;
                opcUndepositedAc.SelectedID = -1;
                GridCustomization[] arrSelectedFields = m_arrAllFields.Where(p => p.Exist == true).ToArray();
                // The grid is given one blank row of selected-field count plus two slots;
                // lstBanDepositDtls is left alone, so a later search still filters the previously
                // loaded rows.
                object[][] arrEmpty = new object[1][];
                for (int i = 0; i < 1; i++)
                {
                    arrEmpty[i] = new object[arrSelectedFields.Length + 2];
                }
                grdBankDeposit.ArrayDataSource = arrEmpty;
                grdBankDeposit.DataBind();
                // With both pickers unchecked, the next load sends the accounting date and an open
                // end date of 0.
                dtpStartDate.IsChecked = false;
                dtpEndingDate.IsChecked = false;
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A target bank account is required before anything is collected.
                if (opcBankAc.SelectedID <= 0)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString(), GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString());
                    return;
                }
                BankDeposit arrBankDeposit = new BankDeposit();
                List<BankDeposit> lstBankDeposit = new List<BankDeposit>();
                // Walks the array currently bound to the grid, which after a search holds only the
                // matching rows, so only those rows can be saved.
                for (int i = 0; i < ((Object[][])grdBankDeposit.ArrayDataSource).Length; i++)
                {
                    // The checkbox cell's text is compared to "true" without case, which matches
                    // the "True" written by chkHeader_Click.
                    if (grdBankDeposit.GetText(i, 0).ToString().ToLower() == "true")
                    {
                        arrBankDeposit = new BankDeposit();
                        // Each ticked row becomes one record: transaction id from the hidden
                        // column, due date as an integer, amount from DebitAmount, plus both
                        // chosen accounts and the current login and user ids.
                        arrBankDeposit.TransactionId = Convert.ToInt64(grdBankDeposit.GetText(i, grdBankDeposit.GetColumnIndex("iTransactionId")));
                        arrBankDeposit.BankAccId = opcBankAc.SelectedID;
                        arrBankDeposit.Date = Convert.ToInt32(grdBankDeposit.GetValue(i, grdBankDeposit.GetColumnIndex("iDueDate")));
                        arrBankDeposit.Amount = Convert.ToDecimal(grdBankDeposit.GetText(i, grdBankDeposit.GetColumnIndex("DebitAmount")));
                        arrBankDeposit.LoginId = GlobalPref.LogId;
                        arrBankDeposit.UserId = GlobalPref.UserId;
                        arrBankDeposit.UnDepAccId = opcUndepositedAc.SelectedID;
                        lstBankDeposit.Add(arrBankDeposit);
                    }
                }
                // If no row is ticked, a message is shown and no server call is made.
                if (lstBankDeposit.Count <= 0)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("BD_msgSelect").ToString(), GlobalPref.GetResourceValueResx("BD_msgSelect").ToString());
                    return;
                }
                Output objOutput = new Output();
                string ColumnNames = string.Empty;
                // All records go in a single request; an empty Message in the reply means success,
                // and any other text is shown as the error.
                objOutput=Connection.CallServeRequest(ServiceType.CoreTransaction,CoreTransactionsMethods.SaveBankDeposit,lstBankDeposit.ToArray());

                if (objOutput.Message.ToString() != "")
                {
                    string sMessage = objOutput.Message;
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, sMessage, sMessage);
                }
                else
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx("msgSaved").ToString(), GlobalPref.GetResourceValueResx("msgSaved").ToString());
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }

        private void chkHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Select-all header: stops when the grid has no rows, or when row 0 has no
                // transaction id, which is the case for the blank placeholder row.
                object[][] arrgrdBankDeposit = grdBankDeposit.ArrayDataSource;
                if (arrgrdBankDeposit == null || (arrgrdBankDeposit != null && arrgrdBankDeposit.Length == 0))
                    return;

                if (grdBankDeposit.GetText(0, grdBankDeposit.GetColumnIndex("iTransactionId")) == null)
                    return;

                // Writes the header's IsChecked as text ("True" or "False") into slot 0 of every
                // row array, then rebinds so every checkbox shows the new state.
                grdBankDeposit.ArrayDataSource = arrgrdBankDeposit.Select(p => { p[0] = ((CheckBox)sender).IsChecked.ToString(); return p; }).ToArray();
                grdBankDeposit.DataBind();
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }
        /// <summary>
        /// Index 0 is the custom range: both pickers are enabled and unchecked, start reset to the
        /// accounting date and end to 0, so a load uses the default range until the user checks a
        /// picker.
        /// </summary>
        private void cmbDatePeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbDatePeriod.SelectedIndex == 0)
            {
                dtpStartDate.IsChecked = false;
                dtpStartDate.IsEnabled = true;
                dtpEndingDate.IsChecked = false;
                dtpEndingDate.IsEnabled = true;
                dtpStartDate.Date = GlobalPref.AccountingDate;
                dtpEndingDate.Date = 0;
            }
            else
            {
                // The preset ranges lock the pickers and leave them checked, so LoadBankDepositData
                // sends the computed range.
                dtpStartDate.IsChecked = true;
                dtpStartDate.IsEnabled = false;
                dtpEndingDate.IsChecked = true;
                dtpEndingDate.IsEnabled = false;

                int iStartDate = 0, iEndDate = 0;
                // The index selects the preset range; indexes with no matching case in
                // CalculateStartDateEndDate leave both dates at 0.
                CalculateStartDateEndDate(ref iStartDate, ref iEndDate, (byte)cmbDatePeriod.SelectedIndex);
                dtpStartDate.Date = iStartDate;
                dtpEndingDate.Date = iEndDate;
            }
        }

        /// <summary>
        /// Fills the start and end dates as integers from Date.DateToInt for the chosen period;
        /// case 0 applies the same picker-or-default rule as LoadBankDepositData.
        /// </summary>
        private void CalculateStartDateEndDate(ref int iStartDate, ref int iEndDate, Byte iDatePeriod)
        {
            switch (iDatePeriod)
            {
                case 0: /// Custom

                    iStartDate = dtpStartDate.IsChecked ? dtpStartDate.Date : GlobalPref.AccountingDate;
                    iEndDate = dtpEndingDate.IsChecked ? dtpEndingDate.Date : 0;
                    break;

                case 1: /// This Month
                    // The current month from the machine clock: the end is the first day of the
                    // next month minus one day, for example the 1st to the 30th in a 30-day month.
                    DateTime dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    iStartDate = Date.DateToInt(dt);
                    iEndDate = Date.DateToInt(dt.AddMonths(1).AddDays(-1));
                    break;

                case 2: /// today
                    iStartDate = iEndDate = Date.DateToInt(DateTime.Now);
                    break;

                case 3: ///This week

                    DateTime dtt = DateTime.Now;
                    // DayOfWeek counts from Sunday as 0, so subtracting it gives the most recent
                    // Sunday; for example, a Wednesday (3) goes back 3 days, and the end date is 6
                    // days after that Sunday, a Saturday.
                    dtt = dtt.AddDays(-(int)dtt.DayOfWeek);
                    iStartDate = Date.DateToInt(dtt);
                    iEndDate = Date.DateToInt(dtt.AddDays(6));

                    break;
            }
        }

        /// <summary>
        /// Runs when the search box loses focus: it keeps each row of the last load where the text
        /// of any cell contains the search text, using a case-sensitive ordinal match. Empty search
        /// text matches every row, which restores the full list.
        /// </summary>
        private void txtFSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                List<object[]> lstObjects = new List<object[]>();

                foreach (object[] item in (object[][])lstBanDepositDtls[0].DataArray)
                {
                    for (int i = 0; i < item.Length; i++)
                    {
                        if (item[i].ToString().Contains(txtFSearch.Text))
                        {
                            lstObjects.Add(item);
                            break;
                        }
                    }
                }
                // The filtered rows replace the grid source, so Save and select-all then act on
                // those rows only.
                grdBankDeposit.ArrayDataSource = lstObjects.ToArray();
                grdBankDeposit.DataBind();
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the screen by removing its hosting FMDITabItem from the parent FMDITab;
                // if the grid is not hosted that way, the cast fails and the error goes to the
                // status bar.
                FMDITabItem mdiTabItem = ((FMDITabItem)this.Parent);
                ((FMDITab)mdiTabItem.Parent).RemoveTabItem(mdiTabItem);
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.ToString(), ex.ToString());
            }

        }
    }
}
