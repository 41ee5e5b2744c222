/*
 * Runs a reconciliation screen that lists ledger entries of one bank account, or of one customer
 * or vendor account, and lets the user mark each entry Cleared or Pending with a clearance date.
 * The constructor loads the per-screen field layout from the server and builds the grid columns
 * from it. Get Data sends the filter and page size to the GetBRS service, binds the returned rows,
 * fills the footer totals and writes the filter to a temp XML file that is read back when the
 * screen loads. Toggling a row's status adjusts the outstanding and cleared totals and the
 * difference against the bank balance the user types. In save-immediately mode each toggle is
 * posted through PostBRS at once; otherwise Save posts every checked row. The methods share
 * objBankReconciliationDtls, the current cell indices and dClearedBal, and the footer text boxes
 * hold numbers as text that later steps parse back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Drawing;
using System.Windows.Media;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.Security.DataStructs;
using FControls;
using Focus.Synchronization.DataStructs;
using System.IO;
using System.Text;
using Focus.Transactions.DataStructs;
using Focus.Masters.UI;
using Focus.Transactions.UI;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBRS.xaml
    /// </summary>
    public partial class wndBRS : Grid
    {
        #region Global Variables

        // Private Members
        GridCustomization[] m_arrAllFields;
        /// <summary>
        /// Chooses between the bank and the customer/vendor variant; it sets the account label and
        /// picker filter and is sent with every server request.
        /// </summary>
        ScreenTypeId m_objScreenTypeId;
        /// <summary>
        /// Holds the number of rows per page, not a record total: it is worked out from the grid's
        /// visible height before each load and sent as RecordsCount.
        /// </summary>
        int m_iTotalRecords;
        int m_iBRSPageNo = 1;
        /// <summary>
        /// Menu action ids granted to the user; LoadActions looks up buttons and immediate saving
        /// in it, so it must be assigned before EnableDisableButtons runs.
        /// </summary>
        int[] m_arrActionId;
        private bool m_bClearenceDtFocused = false;
        /// <summary>
        /// Read once when the control is built, so a change to the default currency's decimals
        /// later is not reflected in the footer rounding.
        /// </summary>
        int DecimalCount = GlobalPref.DefCurrency.NoofDecimals;

        /// <summary>
        /// Row and column of the last cell entered or clicked; the key, mouse and status handlers
        /// act on this row rather than reading the grid's own current cell.
        /// </summary>
        int iCurrentRowIndex = 0;
        int iCurrentColumnIndex = 0;
        /// <summary>
        /// Signed cleared balance from the last load, kept apart from its displayed text so
        /// changeFooterAmounts can add or subtract row amounts and keep the sign that the footer
        /// drops.
        /// </summary>
        decimal dClearedBal = 0;
        
        #endregion

        #region Constructor
        /// <param name="objScreenTypeId">Bank or Customer/Vendor reconciliation</param>
        /// <param name="arrActionId">Actions permitted to the user</param>
        public wndBRS(ScreenTypeId objScreenTypeId, int[] arrActionId)
        {
            // The order below matters: the screen type must be stored before labels and fields are
            // loaded, the default layout must exist before columns are built, and the grid flags
            // set after CreateGridColumns override the ShowCheckBox value it sets.
            InitializeComponent();
            m_objScreenTypeId = objScreenTypeId;
            Changelabels();
            GetAllBRSFields();
            // Runs before CreateGridColumns because columns are built only from fields marked
            // Exist; with none marked the grid would have only its fixed columns.
            SaveDefaultBRSGridCustomization();
            CreateGridColumns();
            grdBankReconc.ShowSerialNumber = false;
            grdBankReconc.ShowCheckBox = true;
            grdBankReconc.AddMoreMenu("Customize Columns", "");
            cmbStatus.SelectedIndex = 0;
            dtpStartDate.IsChecked = false;
            dtpEndingDate.IsChecked = false;
            dtpClearanceDate.IsChecked = false;
            // Assigned before EnableDisableButtons, which queries this array through LoadActions.
            m_arrActionId = arrActionId;
            EnableDisableButtons();
            dtpStartDate.Date = GlobalPref.AccountingDate;
            this.grdBankReconc.CellLeave+=new FGrid.CellLeaveEventHandler(grdBankReconc_CellLeave);
            cmbCrDr.SelectedIndex = 0;
            cmbDatePeriod.SelectedIndex = 1;
            rdoSaveImmediate.IsChecked = true;
           // Save starts disabled because save-immediately is selected just above;
           // rdoSaveImmediate_Click enables it again when the other mode is chosen.
           btnSave.IsEnabled = false;

        }

        /// <summary>
        /// Persists a clearance date edited in the grid: when the user leaves the iDueDate cell of
        /// a row whose status text reads Cleared, the row's transaction id and the date value go to
        /// the server at once, independent of the save mode.
        /// </summary>
        void grdBankReconc_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            // Negative row indexes come from header cells and carry no data.
            if (e.RowIndex < 0) return;
            if (e.ColumnName == "iDueDate")
            {
             // The status text is read from the BRSStatus column, wherever the layout puts it.
             if( this.grdBankReconc!=null && Convert.ToString(this.grdBankReconc.GetText(e.RowIndex,"BRSStatus")) == "Cleared")
            {
                Int64 iTransId = Convert.ToInt64(this.grdBankReconc.GetText(e.RowIndex, "iTransactionId"));
                int iDNDt = Convert.ToInt32(this.grdBankReconc.GetValue(e.RowIndex, "iDueDate"));

                     // Convert.ToBoolean turns a null ReturnData into false, so an empty server
                     // reply is reported as an error just like an explicit false.
                     bool bIsDone = (bool)Convert.ToBoolean(Conn.Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.Update_BankReconciliationDueDate, iTransId, iDNDt).ReturnData);
                    if (!bIsDone)
                    {
                        FMessageBox.Show("Error while updating clearance date");
                        return;
                    }
           
            }
        }            
        }
      
        /// <summary>
        /// Returns true when ActionId's integer value appears at least once in the permitted list;
        /// duplicate ids make no difference.
        /// </summary>
        bool LoadActions(MenuActions ActionId)
        {
            return m_arrActionId.Where(p => p == (Int32)ActionId).Count() > 0 ? true : false;
        }

        /// <summary>
        /// Each button is enabled only when its matching menu action is in the permitted list.
        /// </summary>
        void EnableDisableButtons()
        {
            btnSave.IsEnabled = LoadActions(MenuActions.Save) ? true : false;
            btnGetData.IsEnabled = LoadActions(MenuActions.GetData) ? true : false;
            btnCustomize.IsEnabled = LoadActions(MenuActions.GridCustomization) ? true : false;
            btnBacktrack.IsEnabled = LoadActions(MenuActions.BackTrack) ? true : false;

        }
        #endregion

        #region Local Methodes

        /// <summary>
        /// Last result from GetBRS: rows, totals and voucher types. btnClear_Click replaces it with
        /// an empty object, the footer methods read it, and ImmediateSave writes its one-row
        /// posting list into it before sending it.
        /// </summary>
        private BankReconciliationDtls objBankReconciliationDtls = new BankReconciliationDtls();

        /// <summary>
        /// Creates a default layout when the server returns fields but none is marked Exist: the
        /// field list goes through wndGridCustomize without showing it, its resulting layout is
        /// saved, and the fields are reloaded so the saved flags take effect.
        /// </summary>
        private void SaveDefaultBRSGridCustomization()
        {
            // A null list, such as when the load reply carried no fields, leaves the layout
            // untouched.
            if (m_arrAllFields == null) return;
            GridCustomization[] arrResult = m_arrAllFields.Where(p => p.Exist).ToArray();

            // Any field already marked Exist means a layout has been saved before, so nothing is
            // written.
            if (arrResult.Length > 0) return;
            bool bIsSaved = false;
            wndGridCustomize wGrid = new wndGridCustomize(m_arrAllFields,true);
            bIsSaved = SaveGridCustomization(wGrid.GridCustomizationProp);
            if (bIsSaved) GetAllBRSFields();
        }

        /// <summary>
        /// Sets the account label and the picker's filter expression for the screen type; any other
        /// screen type leaves both as the markup defines them.
        /// </summary>
        private void Changelabels()
        {
            switch(m_objScreenTypeId)
            {
                case ScreenTypeId.frmBankReconciliation:
                    tbAccountType.Content = "Bank";
                 ocCashOrbank.Filter="iAccountTypeId=2 ";
                    break;
                case ScreenTypeId.frmCustomerVendorReconciliation:
                    tbAccountType.Content = "Customer/Vendor";
                 ocCashOrbank.Filter="  iAccountTypeId in ( 5,6,7)  ";
                    break;
            }
           
        }

        /// <summary>
        /// Loads every grid field for this screen type in the user's language; the Exist flag on
        /// each entry decides whether it becomes a visible column.
        /// </summary>
        private void GetAllBRSFields()
        {
            GetAllBRSFields objSearch = new GetAllBRSFields();
            objSearch.ScreenTypeId = (int)m_objScreenTypeId;

            Output objOutput = new Output();
            objOutput = (Output)Conn.Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetAllBRSFields, objSearch, GlobalPref.LanguageId);
            m_arrAllFields = (GridCustomization[])objOutput.ReturnData;
        }

        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            CallCustomizeGrid();
        }

        /// <summary>
        /// Closes the tab that hosts this control, which must sit directly in an FMDITabItem inside
        /// an FMDITab or the casts throw.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem objTabItem = (FMDITabItem)this.Parent;
            FMDITab objTab = (FMDITab)((FMDITabItem)this.Parent).Parent;

            // In save-immediately mode each change has already been posted, so the tab closes
            // without asking.
            if (rdoSaveImmediate.IsChecked == true)
            {
                objTab.RemoveTabItem(objTabItem);
                return;
            }

            object[][] arrGrd = grdBankReconc.ArrayDataSource;

            if (arrGrd == null) return;

            // Checked rows are the ones still waiting for Save; with none the tab closes,
            // otherwise the user must confirm leaving them unsaved.
            object[][] arrSelected = arrGrd.Where(p => Convert.ToBoolean(p[GetIndexOfChecked()])).ToArray();

            if (arrSelected == null || arrSelected.Length == 0)
            {
                objTab.RemoveTabItem(objTabItem);
                return;
            }

            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("BRS_MsgStatusChangesContinue").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            objTab.RemoveTabItem(objTabItem);
        }

        /// <summary>
        /// Builds the grid columns in a fixed array layout: cell 0 is the hidden Sequence, cell 1
        /// is the hidden bSelectAll check, field k of the Exist list goes to cell k+2, and YearId
        /// comes last at cell count+2. With 5 fields, for example, the fields fill cells 2 to 6,
        /// YearId is cell 7 and each row has 8 cells.
        /// </summary>
        private void CreateGridColumns()
        {
            string strFieldName = "";
            // Only fields marked Exist become columns, so every ArrayIndex below follows the
            // position in this filtered list rather than in the full field list.
            GridCustomization[] arrFields = m_arrAllFields.Where(p => p.Exist).ToArray();

            if (arrFields == null) return;

            GridColumnDetails objColumn = new GridColumnDetails { ArrayIndex = 0, Name = "Sequence", HeaderText = "Sequence", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 0, Sort = true };
            grdBankReconc.AddColumnToGrid(objColumn);

            // Column 1 holds the row's checked state; several handlers write to cell 1 directly
            // and rely on this position.
            objColumn = new GridColumnDetails { ArrayIndex = 1, Name = "bSelectAll", DataPropertyname = "IsChecked", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Boolean, Width = 40, Hidden = true, Frozen = true };
            grdBankReconc.AddColumnToGrid(objColumn);

            for (int k = 0; k < arrFields.Length; k++)
            {
                if (!arrFields[k].Exist) continue;

                strFieldName = arrFields[k].FieldName;
                switch (strFieldName)
                {
                    case "Date":
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.DatePicker, DataType = ColumnDataType.Integer, ReadOnly = true, Width = (double)arrFields[k].Width, Sort = true };
                        break;
                    case "Code":
                    case "BookNo":
                        // A width of 0 from the layout falls back to 200 here and to 150 for the
                        // date column; other fields keep their stored width as given.
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, ReadOnly = true, Width = (double)(arrFields[k].Width == 0 ? 200 : arrFields[k].Width), Sort = true };
                        break;
                    case "iDueDate":
                        // The clearance date column is the only field column left editable;
                        // grdBankReconc_CellLeave posts its value when the row is Cleared.
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.DatePicker, DataType = ColumnDataType.Integer, Width = (double)(arrFields[k].Width == 0 ? 150 : arrFields[k].Width), Sort = true };
                        break;
                    case "DebitAmount":
                    case "CreditAmount":
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.NumericTextBox, DataType = ColumnDataType.Decimal, Precision = GlobalPref.DefCurrency.NoofDecimals, ReadOnly = true, Width = (double)arrFields[k].Width, Sort = true, ColumnAlignment = ColumnAlignment.Right };
                        break;
                    case "iTransactionId":
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true, Width = (double)arrFields[k].Width, Sort = true };
                        break;
                    case "iBodyId":
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Integer, ReadOnly = true, Hidden = true, Width = (double)arrFields[k].Width, Sort = true };
                        break;
                    case "iVoucherType":
                        // Voucher types are shown by name, looked up in the voucher table of the
                        // current company's year through the year id returned by
                        // FConvert.GetYearId.
                        objColumn = new GridColumnDetails
                        {
                            ArrayIndex = k + 2,
                            Name = strFieldName,
                            HeaderText = arrFields[k].HeaderText,
                            ColumnType = GridColumnType.OptionControl,
                            TableView = string.Format("cCore_Vouchers_{0}", FConvert.GetYearId(GlobalPref.CompId)),
                            OptType = OptionControlType.Voucher,
                            DataType = ColumnDataType.Integer,
                            DisplayColumn = "sName",
                            PrimaryColumn = "iVoucherType",
                            ReadOnly = true,
                            Width = 160,
                            Sort = true
                        };
                        break;
                    default:
                        objColumn = new GridColumnDetails { ArrayIndex = k + 2, Name = strFieldName, HeaderText = arrFields[k].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.String, ReadOnly = true, Width = (double)arrFields[k].Width, Sort = true };
                        break;
                }
                grdBankReconc.AddColumnToGrid(objColumn);
            }

            // YearId is placed after all field columns, so the server rows must carry it in that
            // last cell for GetDataFromGrid and ImmediateSave to read it.
            objColumn = new GridColumnDetails { ArrayIndex = arrFields.Length + 2, Name = "YearId", DataPropertyname = "YearId", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Integer, Width = 40, Hidden = true };
            grdBankReconc.AddColumnToGrid(objColumn);

            grdBankReconc.AllowUserToAddRows = false;
            grdBankReconc.AllowUserToDeleteRows = false;
            grdBankReconc.CellSelection = true;
            grdBankReconc.RowHeaderVisible = true;
            grdBankReconc.ShowSerialNumber = false;
            grdBankReconc.ShowCheckBox = false;
            grdBankReconc.MultipleRowSelection = true;
            grdBankReconc.DonotAllowToInsertRow = true;

            // One empty placeholder row of the full width (fields plus the 3 fixed cells) is bound
            // so the grid shows its columns before any data is loaded.
            object[][] arrCol = new object[1][];
            for (int i = 0; i < 1; i++)
            {
                arrCol[i] = new object[arrFields.Length + 3];
            }
            grdBankReconc.ArrayDataSource = arrCol;
            grdBankReconc.DataBind();
        }

        /// <summary>
        /// Reacts to ticking the row check box in column 1: a tick moves focus to column 4 of that
        /// row, and clearing a tick also unticks the header box so it no longer claims every row is
        /// checked.
        /// </summary>
        private void grdBankReconc_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 1)
                {
                    if (e.Checked)
                    {
                        grdBankReconc.FocusCell(e.RowIndex, 4);
                    }
                    else
                    {
                        chkHeader.IsChecked = false;
                    }
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        /// <summary>
        /// Remembers the entered cell and selects its whole row; the key and mouse handlers later
        /// act on this remembered row and column.
        /// </summary>
        private void grdBankReconc_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            iCurrentRowIndex = e.RowIndex;
            iCurrentColumnIndex = e.ColumnIndex;
            grdBankReconc.SelectRow(new int[] { iCurrentRowIndex });
        }

        /// <summary>
        /// Saves the grid column customization of this screen
        /// </summary>
        private bool SaveGridCustomization(GridCustomization[] arrGridCustomization)
        {
            try
            {
                // The layout is saved per screen type, so the bank and customer/vendor screens
                // keep separate column sets.
                SaveGridCustomization objSearch = new SaveGridCustomization();
                objSearch.ScreenTypeId = (int)m_objScreenTypeId;
                objSearch.GridCustomization = arrGridCustomization;

                Output objOutput = new Output();
                objOutput = (Output)Conn.Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.SaveGridCustomization, objSearch);

                string strMessage = string.Empty;
                // Convert.ToString turns a null reply into an empty string, so null and blank both
                // count as success; any other text is treated as the server's error message.
                strMessage = Convert.ToString(objOutput.ReturnData);

                if (strMessage != null)
                {
                    if (strMessage.Trim().Length > 0)
                    {
                        SetValidationMessage(true, strMessage);
                        return false; ;
                    }
                }
               
            }
            catch (Exception objException)
            {
                
                SetValidationMessage(true, objException.Message);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Posts the selected rows and refreshes the footer values
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {


            try
            {
                // PostBrsData returns false when nothing is checked or the single-row step stops
                // to focus the date, and then the footers are not refreshed.
                if (PostBrsData() == false) return;


                if (objBankReconciliationDtls != null)
                {

                    AssignFooterValues();

                    CalDiffereceAndColor();
                }

            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }

        }

        /// <summary>
        /// Writes the footer totals from the last load, rounding each magnitude to the currency's
        /// decimals. The opening balance takes its side from the sign: -1234.567 with 2 decimals
        /// shows "1234.57 Dr", while 0 or more shows Cr. The debit and credit counts tally rows
        /// whose cell 5 or cell 6 holds a value above zero.
        /// </summary>
        private void AssignFooterValues()
        {
            try
            {
                tbOpeningBalance.Text = (Math.Round(Math.Abs(objBankReconciliationDtls.OpeningBalance), DecimalCount)).ToString() +
                                         ((objBankReconciliationDtls.OpeningBalance < 0) ? " Dr" : " Cr");
                tbOutDebits.Text = (Math.Round(Math.Abs(objBankReconciliationDtls.OutDebit), DecimalCount)).ToString() + " Dr";
                tbOutCredits.Text = (Math.Round(Math.Abs(objBankReconciliationDtls.OutCredit), DecimalCount)).ToString() + " Cr";

                tbDebitsCount.Text = objBankReconciliationDtls.DataArray != null ? ((object[][])objBankReconciliationDtls.DataArray).Where(p => Convert.ToDecimal(p[5]) > 0).Count().ToString() : "";
                tbCreditsCount.Text = objBankReconciliationDtls.DataArray != null ? ((object[][])objBankReconciliationDtls.DataArray).Where(p => Convert.ToDecimal(p[6]) > 0).Count().ToString() : "";
                // Book and cleared balances are shown without a Dr/Cr suffix, so
                // CalDiffereceAndColor's split on D or C leaves this text whole.
                tbBookBalance.Text = (Math.Round(Math.Abs(objBankReconciliationDtls.BookBalance),DecimalCount)).ToString();
                tbClearedBalance.Text = (Math.Round(Math.Abs(objBankReconciliationDtls.ClearedBalance), DecimalCount)).ToString();
                // The signed value is kept because the display drops the sign; changeFooterAmounts
                // adjusts this value and rewrites the text from it.
                dClearedBal = objBankReconciliationDtls.ClearedBalance;

                // The Dr/Cr filter's Tag decides which side is left out: Tag 1 zeroes the
                // outstanding debits text and Tag 0 zeroes the outstanding credits text. The value
                // written has no space before the suffix, which the later split on D or C still
                // parses.
                if (Convert.ToByte(((ComboBoxItem)(cmbCrDr.SelectedItem)).Tag) == 1)
                {
                    tbOutDebits.Text = "0.00" + "Dr";
                }
                else if (Convert.ToByte(((ComboBoxItem)(cmbCrDr.SelectedItem)).Tag) == 0)
                {
                    tbOutCredits.Text = "0.00" + "Cr";
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        /// <summary>
        /// Posts every checked row. It returns false when there is nothing to post or when the
        /// single-row step stops, and true after a post, after a server error message has been
        /// shown, or when GetDataFromGrid produced no rows.
        /// </summary>
        private bool PostBrsData()
        {
            try
            {
                // A new local object carries only the selected rows to PostBRS; the field of the
                // same name keeps the data from the last GetBRS, and the footer refresh in
                // btnSave_Click reads from that field.
                BankReconciliationDtls objBankReconciliationDtls = new BankReconciliationDtls();

                if (grdBankReconc != null)
                {
                    object[][] arrGrd = grdBankReconc.ArrayDataSource;

                    if (arrGrd == null) return false;

                    // The checked cell is read through the column's index and parsed with
                    // Convert.ToBoolean, so "True"/"False" strings and booleans both work and a
                    // null cell counts as unchecked.
                    object[][] arrSelected = arrGrd.Where(p => Convert.ToBoolean(p[GetIndexOfChecked()])).ToArray();

                    if (arrSelected == null || (arrSelected != null && arrSelected.Length == 0)) return false;

                    objBankReconciliationDtls.BankReconciliationStruct = GetDataFromGrid(arrSelected);

                    // GetDataFromGrid returns an empty array when a cell fails to convert; it has
                    // already shown the error, and the method returns true without posting.
                    if (objBankReconciliationDtls.BankReconciliationStruct == null || objBankReconciliationDtls.BankReconciliationStruct.Length == 0) return true;

                    // With exactly one checked row, column 0 of that row serves as a flag: below 1
                    // it is set to 1 and posting goes on; at 1 or more it is reset to 0, focus
                    // moves to the row's clearance date and nothing is posted.
                    if (objBankReconciliationDtls.BankReconciliationStruct.Length == 1)
                    {
                        for (int i = 0; i < ((object[][])grdBankReconc.ArrayDataSource).Length; i++)
                        {
                            // The first row whose check cell reads true, in any letter case,
                            // becomes the current row for the flag test below.
                            if (((object)grdBankReconc.GetText(i, 1)).ToString().ToLower() == "true")
                            {
                                grdBankReconc.CurrentRowIndex = i;
                                break;

                            }

                        }

                        if (Convert.ToInt32((object)grdBankReconc.GetText(grdBankReconc.CurrentRowIndex,0)) < 1)
                        {
                            grdBankReconc.SetCellText(grdBankReconc.CurrentRowIndex, 0, 1, true);
                        }
                        else
                        {
                            grdBankReconc.SetCellText(grdBankReconc.CurrentRowIndex, 0, 0, true);
                            grdBankReconc.FocusCell(grdBankReconc.CurrentRowIndex,grdBankReconc.GetColumnIndex("iDueDate"));
                            return false;
                        }
                       
                    }

                    m_bClearenceDtFocused = false;


                    Output objOutput = new Output();
                    objOutput = (Output)Conn.Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.PostBRS, objBankReconciliationDtls);
                    string strMessage = string.Empty;
                    strMessage = Convert.ToString(objOutput.ReturnData);
                    // Convert.ToString never yields null here, so a non-empty string is the
                    // server's error; it is shown in a message box and the method still returns
                    // true.
                    if (strMessage != null)
                    {
                        if (strMessage.Length > 0)
                        {
                            FMessageBox.Show(strMessage, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                            return true;
                        }
                    }

                    SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgBRSSuccess").ToString());
                    // The header box is unticked after a successful post, so it no longer claims
                    // that every row is checked.
                    this.chkHeader.IsChecked = false;
                }

            }
            catch (Exception oEx)
            {
                SetValidationMessage(true, oEx.Message);
                return false;
            }

            return true;
        }


        /// <summary>
        /// These helpers look columns up by name on each call, so they stay correct after
        /// customization changes the column order.
        /// </summary>
        private int GetIndexOfClearanceDate()
        {
            return  grdBankReconc.GetColumnIndex("iDueDate");
        }

        private int GetIndexOfTransaction()
        {
            return  grdBankReconc.GetColumnIndex("iTransactionId");
        }

        private int GetIndexOfChecked()
        {
            return grdBankReconc.GetColumnIndex("bSelectAll");
        }

        private int GetIndexOfBRS()
        {
            return grdBankReconc.GetColumnIndex("bSelectAll");
        }

        /// <summary>
        /// Turns grid rows into posting records by reading cells through their column names. If any
        /// cell fails to convert, the list is emptied and the error shown, so the caller gets
        /// either every row or none.
        /// </summary>
        private BankReconciliationStruct[] GetDataFromGrid(object[][] arrObjectArray)
        {
            List<BankReconciliationStruct> objGridStruct = new List<BankReconciliationStruct>();

            try
            {
                for (int i = 0; i < arrObjectArray.Length; i++)
                {
                    BankReconciliationStruct objBankReconciliationStruct = new BankReconciliationStruct();
                    objBankReconciliationStruct.ClearenceDate = Convert.ToInt32(arrObjectArray[i][GetIndexOfClearanceDate()]);
                    objBankReconciliationStruct.IsChecked = Convert.ToBoolean(arrObjectArray[i][GetIndexOfChecked()]);
                    objBankReconciliationStruct.TransactionId = Convert.ToString(arrObjectArray[i][GetIndexOfTransaction()]);
                    objBankReconciliationStruct.VoucherNo = Convert.ToString(arrObjectArray[i][grdBankReconc.GetColumnIndex("sVoucherNo")]);
                    objBankReconciliationStruct.ChequeNo = Convert.ToString(arrObjectArray[i][grdBankReconc.GetColumnIndex("sChequeNo")]);
                    objBankReconciliationStruct.YearId = Convert.ToInt32(arrObjectArray[i][grdBankReconc.GetColumnIndex("YearId")]);
                    objGridStruct.Add(objBankReconciliationStruct);
                }
            }
            catch (Exception objException)
            {
                objGridStruct.Clear();
                SetValidationMessage(true, objException.Message);
            }
            return objGridStruct.ToArray();
        }

        /// <summary>
        /// An account must be picked before loading; the message names a bank or a customer/vendor
        /// account depending on the screen type.
        /// </summary>
        private void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            if (this.ocCashOrbank.Text.Trim() == string.Empty)
            {
                SetValidationMessage(true, m_objScreenTypeId == ScreenTypeId.frmBankReconciliation ?
                                               GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString() :
                                                GlobalPref.GetResourceValueResx("msgBRSNoCustAcc").ToString());
                return;
            }
            // Rows per page equals the grid area's height divided by one row's height, less 3; a
            // 600-pixel area with 25-pixel rows gives 24 - 3 = 21 rows.
            m_iTotalRecords = Convert.ToInt32(this.brdBRS.ActualHeight / grdBankReconc.RowHeight) - 3;
            
            // The first page is requested as 0, while pnBRS_PageChanged sends the zero-based page
            // plus one.
            GetBRS(0);
            // The filter is saved right after the load, whether or not the load succeeded, so the
            // next opening of the screen restores it.
            SaveFilterToXml();
            try
            {
                if (objBankReconciliationDtls != null)
                {

                    AssignFooterValues();

                    CalDiffereceAndColor();

                }
                grdBankReconc.ShowSerialNumber = false;
                grdBankReconc.ShowCheckBox = true;
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }


        }

        /// <summary>
        /// Writes the current filter to BRSFilterFields_&lt;company id&gt;.xml in the user's temp
        /// folder, so each company keeps its own last filter. Status, Dr/Cr and period are stored
        /// as combo indexes, which GetDefaultFilter puts back as indexes. Any failure is swallowed,
        /// so the filter is simply not saved.
        /// </summary>
        private void SaveFilterToXml()
        {
            try
            {
                string sErrorMsg = string.Empty;
                BRSFilterFields objBRSFilter = new BRSFilterFields();
                SyncCommon objSyncCommon = new SyncCommon();
                objBRSFilter.Status = this.cmbStatus.SelectedIndex;
                objBRSFilter.DebitCredit = (byte)this.cmbCrDr.SelectedIndex;
                objBRSFilter.CustomerBankID = ocCashOrbank.SelectedID;
                objBRSFilter.StartDate = dtpStartDate.IsChecked ? dtpStartDate.Date : GlobalPref.AccountingDate;
                // An unticked end date is stored as 0, and an unticked start date falls back to
                // the accounting date, matching the way GetBRS fills these dates.
                objBRSFilter.EndDate = dtpEndingDate.IsChecked ? dtpEndingDate.Date : 0;
                objBRSFilter.IsStartDateChecked = dtpStartDate.IsChecked;
                objBRSFilter.IsEndDateChecked = dtpEndingDate.IsChecked;
                objBRSFilter.SortOrder = this.cmbSelectionOrder.SelectedIndex;
                objBRSFilter.IsConsolidated = this.chkShowConsolidated.IsChecked.Value;
                objBRSFilter.iCompanyId = GlobalPref.CompId;
                objBRSFilter.DatePeriod = (byte)cmbDatePeriod.SelectedIndex;
                objSyncCommon.WriteToXML<BRSFilterFields>(objBRSFilter, 
                    Path.GetTempPath() + "BRSFilterFields_" + GlobalPref.CompId + ".xml", ref sErrorMsg);
            }
            catch (Exception)
            {   
            }
        }

        /// <summary>
        /// Works out the period's integer dates through Date.DateToInt; any period value not listed
        /// leaves both ref values as they came in.
        /// </summary>
        private void CalculateStartDateEndDate(ref int iStartDate, ref int iEndDate, byte iDatePeriod)
        {
            switch (iDatePeriod)
            {
                case 0: //None
                case 4: //Custom
                    iStartDate = dtpStartDate.IsChecked ? dtpStartDate.Date : GlobalPref.AccountingDate;
                    iEndDate = dtpEndingDate.IsChecked ? dtpEndingDate.Date : 0;
                    break;

                case 1://This Month
                    // This Month runs from the 1st to the day before the 1st of next month, so a
                    // leap-year February ends on the 29th.
                    DateTime dtStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    iStartDate = global::Focus.Common.DataStructs.Date.DateToInt(dtStartDate);
                    iEndDate = global::Focus.Common.DataStructs.Date.DateToInt(dtStartDate.AddMonths(1).AddDays(-1));
                    break;
                case 2://Today
                    iStartDate = iEndDate = global::Focus.Common.DataStructs.Date.DateToInt(DateTime.Now);
                    break;
                case 3://This week
                    DateTime now = DateTime.Now;
                    // DayOfWeek counts Sunday as 0, so the week runs Sunday to Saturday; on a
                    // Wednesday the start moves back 3 days.
                    now = now.AddDays(-(int)now.DayOfWeek);
                    iStartDate = global::Focus.Common.DataStructs.Date.DateToInt(now);
                    iEndDate = global::Focus.Common.DataStructs.Date.DateToInt(now.AddDays(6));
                    break;
            }
        }

        /// <summary>
        /// Restores the last saved filter and, when it names an account, loads the data. Any
        /// failure, including a file that cannot be read, is swallowed and leaves the controls as
        /// they were.
        /// </summary>
        private void GetDefaultFilter()
        {
            try
            {
                string sErrorMsg = string.Empty;
                SyncCommon objSyncCommon = new SyncCommon();
                BRSFilterFields objBRSFilter = new BRSFilterFields();
                objBRSFilter = objSyncCommon.XMLDeserializer<BRSFilterFields>(Path.GetTempPath()
                                                                               + "BRSFilterFields_" + GlobalPref.CompId + ".xml", ref sErrorMsg);

               

                ocCashOrbank.SelectedID = objBRSFilter.CustomerBankID;
                // Setting the period index raises cmbDatePeriod_SelectionChanged when the index
                // changes, which works out the dates for preset periods; the stored dates are put
                // back only for period 0 (None).
                cmbDatePeriod.SelectedIndex = objBRSFilter.DatePeriod;
                if (objBRSFilter.DatePeriod == 0)
                {
                    dtpStartDate.IsChecked = objBRSFilter.IsStartDateChecked;
                    dtpEndingDate.IsChecked = objBRSFilter.IsEndDateChecked;
                    dtpStartDate.Date = objBRSFilter.StartDate;
                    dtpEndingDate.Date = objBRSFilter.EndDate;
                }
                this.cmbSelectionOrder.SelectedIndex = objBRSFilter.SortOrder;
                this.cmbStatus.SelectedIndex = objBRSFilter.Status;
                cmbCrDr.SelectedIndex = objBRSFilter.DebitCredit;
                this.chkShowConsolidated.IsChecked = objBRSFilter.IsConsolidated;
                // An empty account text means nothing to load, so the grid keeps its placeholder
                // row.
                if (this.ocCashOrbank.Text.Trim() == string.Empty) return;
                GetBRS(0);
                if (objBankReconciliationDtls != null)
                {

                    AssignFooterValues();

                    CalDiffereceAndColor();

                }

            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Handles the grid's own context menu item added in the constructor and in GetBRS; the
        /// text compared here must match the name passed to AddMoreMenu.
        /// </summary>
        private void grdBankReconc_ContextMenuClick(object sender, FGrid.ContextMenuEventArgs e)
        {
            if (string.Compare(Convert.ToString(e.Name), "Customize Columns") == 0)
            {
                CallCustomizeGrid();
            }
        }

        /// <summary>
        /// Shows the column editor and, after a successful save, rebuilds the grid: fields
        /// reloaded, columns and data cleared, columns recreated, first page reloaded. The reload
        /// is needed because cell positions depend on which fields exist.
        /// </summary>
        private void CallCustomizeGrid()
        {
            try
            {
                // Sorting by Exist descending puts the shown fields first; LINQ's ordering is
                // stable, so each group keeps its previous order.
                m_arrAllFields = m_arrAllFields.OrderByDescending(p => p.Exist).ToArray();
                wndGridCustomize wGrid = new wndGridCustomize(m_arrAllFields);
                ((Window)wGrid).ShowDialog();
                if (wGrid.DialogResultSave)
                {
                    bool bIsSaved = SaveGridCustomization(wGrid.GridCustomizationProp);
                    if (bIsSaved)
                    {
                        GetAllBRSFields();
                        grdBankReconc.Columns.Clear();
                        grdBankReconc.ArrayDataSource = null;
                        CreateGridColumns();
                        GetBRS(0);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("BankReconciliation.txt", ex.ToString() + Convert.ToString(ex.InnerException));
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Merges every record into one: the first supplies all fields, and later records add their
        /// debit and credit amounts and append their cheque numbers after " , ". Rows of 100, 50
        /// and 25 debit give 175. The merged TransactionId is the first record's AccountId as text.
        /// An empty array still yields one default record.
        /// </summary>
        private List<BankReconciliationStruct> SetConsolidateData(BankReconciliationStruct[] arrBRS)
        {
            List<BankReconciliationStruct> objBankReconciliationStruct = new List<BankReconciliationStruct>();

            BankReconciliationStruct objBankRecStruct = null;
            objBankRecStruct = new BankReconciliationStruct();

            for (int i = 0; i < arrBRS.Length; i++)
            {
                if (i == 0)
                {
                    objBankRecStruct.DebitAmount = arrBRS[i].DebitAmount;
                    objBankRecStruct.CreditAmount = arrBRS[i].CreditAmount;
                    objBankRecStruct.ChequeNo = arrBRS[i].ChequeNo;
                    objBankRecStruct.AccountId = arrBRS[i].AccountId;
                    objBankRecStruct.bBrs = arrBRS[i].bBrs;
                    objBankRecStruct.BRSStatus = arrBRS[i].BRSStatus;
                    objBankRecStruct.ClearenceDate = arrBRS[i].ClearenceDate;
                    objBankRecStruct.Date = arrBRS[i].Date;
                    objBankRecStruct.IsChecked = arrBRS[i].IsChecked;
                    objBankRecStruct.SelectAll = arrBRS[i].SelectAll;
                    objBankRecStruct.Status = arrBRS[i].Status;
                    objBankRecStruct.TransactionId = arrBRS[i].AccountId.ToString();
                    objBankRecStruct.VoucherDate = arrBRS[i].VoucherDate;
                    objBankRecStruct.VoucherNo = arrBRS[i].VoucherNo;
                    objBankRecStruct.VoucherType = arrBRS[i].VoucherType;
                }
                else
                {
                    objBankRecStruct.DebitAmount += arrBRS[i].DebitAmount;
                    objBankRecStruct.CreditAmount += arrBRS[i].CreditAmount;
                    objBankRecStruct.ChequeNo += " , ";
                    objBankRecStruct.ChequeNo += arrBRS[i].ChequeNo;
                }

            }
            objBankReconciliationStruct.Add(objBankRecStruct);

            return objBankReconciliationStruct;
        }

        /// <summary>
        /// Merges grid rows into one by summing the Amount column and joining cheque numbers. The
        /// first row is reused as the result and changed in place, and an empty input throws at the
        /// line below because arrData[0] does not exist.
        /// </summary>
        private object[][] SetConsolidateData(object[][] arrData)
        {
            List<object[]> arrResult = new List<object[]>();

            object[] arrValues = new object[arrData[0].Length];

            decimal iSum;
            iSum = 0;

            System.Text.StringBuilder sbChequeNos = new System.Text.StringBuilder();

            int iAmountIndex = grdBankReconc.GetColumnIndex("Amount") ;
            int iChequeNumberIndex = grdBankReconc.GetColumnIndex("sChequeNo");

            for (int i = 0; i < arrData.Length; i++)
            {
                if (i == 0)
                {
                    arrValues = arrData[i];
                    iSum += Convert.ToDecimal(arrData[i][iAmountIndex]);

                    if (Convert.ToString(arrData[i][iChequeNumberIndex]).Length > 0)
                    {
                        sbChequeNos.Append(Convert.ToString(arrData[i][iChequeNumberIndex]));
                    }


                }
                else
                {
                    iSum += Convert.ToDecimal(arrData[i][iAmountIndex]);

                    if (Convert.ToString(arrData[i][iChequeNumberIndex]).Length > 0)
                    {
                        // A separator is added only when the row is neither the first nor the last
                        // one and some cheque text has already been appended.
                        if (i > 0 && i != (arrData.Length - 1) && sbChequeNos.ToString().Trim().Length > 0)
                        {
                            sbChequeNos.Append(" , ");
                        }
                        sbChequeNos.Append(Convert.ToString(arrData[i][iChequeNumberIndex]));
                    }

                }
            }
            arrValues[iChequeNumberIndex] = sbChequeNos.ToString();
            arrValues[iAmountIndex] = iSum;
            arrResult.Add(arrValues);

            return arrResult.ToArray();
        }

        /// <summary>
        /// Collapses rows that share a cheque number: each group's amounts are summed and its
        /// transaction ids joined with commas into the group's first row, which is changed in
        /// place. Rows with cheque 55 for 100 and 40 and ids 7 and 9 become one row of 140 with ids
        /// "7,9"; btnBacktrack_Click splits that list on commas.
        /// </summary>
        private object[][] SetConsolidateChequeData(object[][] arrData)
        {
            List<object[]> arrResult = new List<object[]>();

            try
            {

                int iAmountIndex = grdBankReconc.GetColumnIndex("Amount");
                int iChequeNumberIndex = grdBankReconc.GetColumnIndex("sChequeNo");
                int iIndex = grdBankReconc.GetColumnIndex("iTransactionId");



                var reslt = arrData.GroupBy(sortId => sortId[iChequeNumberIndex]);

                foreach (var item in reslt)
                {
                    List<object[]> sValues = new List<object[]>();
                    decimal iSum;
                    iSum = 0;
                    string TransId = "";
                    for (int i = 0; i < arrData.Length; i++)
                    {
                        if (string.Compare(arrData[i][iChequeNumberIndex].ToString(), item.Key.ToString()) == 0)
                        {
                            // The amount cell must hold a boxed decimal for this cast; any other
                            // type throws, and the catch returns only the groups finished so far.
                            iSum += (decimal)arrData[i][iAmountIndex];
                            TransId = TransId + ((TransId.Length > 0) ? "," + arrData[i][iIndex] : arrData[i][iIndex]);
                            sValues.Add(arrData[i]);
                        }

                    }

                    sValues[0][iAmountIndex] = iSum;
                    sValues[0][iIndex] = TransId;
                    arrResult.Add(sValues[0]);

                }
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }

            return arrResult.ToArray();
        }

        /// <summary>
        /// Loads one page of rows from the server and binds it. It returns false when no account is
        /// picked, the dates are out of order, the server reports an error or no rows come back. On
        /// a server error the grid keeps its old rows, while the field already holds the new reply.
        /// </summary>
        private bool GetBRS(int iSeqNo)
        {
            if (this.ocCashOrbank.Text.Trim() == string.Empty)
            {
                SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString());
                return false;
            }

            bool bValue = true;
            try
            {
                BRSGet objBRSGetStruct = new BRSGet();
                objBRSGetStruct.SessionId = GlobalPref.SessionId;
                objBRSGetStruct.ShowConsolidatedData = this.chkShowConsolidated.IsChecked.Value;
                // An unselected picker is sent as 0 rather than a negative id.
                if (ocCashOrbank.SelectedID > 0)
                {
                    objBRSGetStruct.CashOrbankCode = ocCashOrbank.SelectedID;
                }
                else
                {
                    objBRSGetStruct.CashOrbankCode = 0;
                }
                switch (cmbDatePeriod.SelectedIndex)
                {
                    case 0://None
                        // With period None an unticked start falls back to the accounting date,
                        // while the end date is sent as the picker holds it; btnClear_Click and
                        // the None selection both set that end date to 0.
                        objBRSGetStruct.FromDate = dtpStartDate.IsChecked ? dtpStartDate.Date : GlobalPref.AccountingDate;
                        objBRSGetStruct.ToDate = dtpEndingDate.Date;
                        break;
                    case 1://This Month
                    case 2://Today
                    case 3://This Week
                    case 4://Custom
                        // For presets and Custom the pickers already hold the range set by
                        // cmbDatePeriod_SelectionChanged, so they are sent as they stand.
                        objBRSGetStruct.FromDate = dtpStartDate.Date;
                        objBRSGetStruct.ToDate = dtpEndingDate.Date;
                        break;
                }
                // Order is checked only when both dates are ticked, so an unticked end date of 0
                // does not fail the check.
                if (dtpStartDate.IsChecked && dtpEndingDate.IsChecked && objBRSGetStruct.FromDate > objBRSGetStruct.ToDate)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidStartDt").ToString());
                    return false;
                }
                // Index 0 of the selection order is not sent, so the request keeps its default
                // order.
                if (((Selector)cmbSelectionOrder).SelectedIndex > 0)
                {
                    objBRSGetStruct.SelectionOrder = ((Selector)this.cmbSelectionOrder).SelectedIndex;
                }
                // Status and Dr/Cr are sent from each combo item's Tag rather than its position,
                // so their markup Tags must be numbers.
                objBRSGetStruct.Status = (int)Convert.ToInt16(((ComboBoxItem)(this.cmbStatus.SelectedItem)).Tag);
                
                objBRSGetStruct.DebitCredit = Convert.ToByte(((ComboBoxItem)(this.cmbCrDr.SelectedItem)).Tag);
                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    objBRSGetStruct.GridCustomization = m_arrAllFields;
                }
                objBRSGetStruct.PageNumber = iSeqNo;
                objBRSGetStruct.RecordsCount = m_iTotalRecords;
                objBRSGetStruct.ScreenTypeId = (int)m_objScreenTypeId;
                objBRSGetStruct.UserId  = GlobalPref.UserId;

                Output objOutput = new Output();
                objOutput = (Output)Conn.Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetBRS, objBRSGetStruct, GlobalPref.LanguageId);
                objBankReconciliationDtls = (BankReconciliationDtls)objOutput.ReturnData;

                if (objBankReconciliationDtls != null)
                {
                    if (objBankReconciliationDtls.ErrorMessege != null)
                    {
                        if (objBankReconciliationDtls.ErrorMessege.Trim().Length > 0)
                        {
                            SetValidationMessage(true, objBankReconciliationDtls.ErrorMessege);
                     
                            return false;
                        }
                    }
                }



                if (objBankReconciliationDtls != null && objBankReconciliationDtls.DataArray != null && objBankReconciliationDtls.DataArray.Length != 0)
                {
                    grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;
                    if (m_iTotalRecords > 0)
                    {
                        // With integer counts the page count is the whole-number quotient plus
                        // one: 50 records at 21 per page give 2 + 1 = 3 pages.
                        pnBRS.TotalPage = Convert.ToUInt32((objBankReconciliationDtls.TotalRecords / m_iTotalRecords) + 1);
                    }
                    else
                    {
                        pnBRS.TotalPage =  1;
                    }
                }
                else
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoData").ToString());
                    if (objBankReconciliationDtls != null)
                    {
                        // The empty reply is bound too, so old rows disappear from the grid.
                        grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;
                    }
                    bValue = false;

                }
                grdBankReconc.DataBind();
                // Binding rebuilds the grid's menu, so the Customize Columns item is added again
                // after each load.
                grdBankReconc.AddMoreMenu("Customize Columns", "");

                // Runs after binding even when no rows came back; a null reply throws here and the
                // catch turns it into a false return.
                if (objBankReconciliationDtls.objBRSVoucherType != null)
                {
                    for (int i = 0; i < objBankReconciliationDtls.objBRSVoucherType.Length; i++)
                    {
                        // Voucher types whose value masked with 0xFF00 equals 4608 go to the
                        // receipt button and the rest to the payment button; each name is removed
                        // before it is added, so repeated loads do not list it twice.
                        if ((objBankReconciliationDtls.objBRSVoucherType[i].iVoucherType & 0xFF00) == 4608)
                        {
                            btnRaiseReceipt.RemoveItem(objBankReconciliationDtls.objBRSVoucherType[i].sName);
                            btnRaiseReceipt.AddItem(objBankReconciliationDtls.objBRSVoucherType[i].sName, objBankReconciliationDtls.objBRSVoucherType[i].iVoucherType);
                        }
                        else
                        {
                            btnRaisePayment.RemoveItem(objBankReconciliationDtls.objBRSVoucherType[i].sName);
                            btnRaisePayment.AddItem(objBankReconciliationDtls.objBRSVoucherType[i].sName, objBankReconciliationDtls.objBRSVoucherType[i].iVoucherType);
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
                return false;
            }
            return bValue;

        }

        #endregion

        #region Event
        /// <summary>
        /// Sets the check cell of every row to the sender check box's state as "True"/"False", or
        /// to an empty string when that state is null. The sender must be a CheckBox.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            object[][] arrGrd = grdBankReconc.ArrayDataSource;

            if (arrGrd == null || (arrGrd != null && arrGrd.Length == 0)) return;

            // A first row with no transaction id, such as the empty placeholder row, leaves the
            // grid untouched.
            if (grdBankReconc.GetText(0, grdBankReconc.GetColumnIndex("iTransactionId")) == null) return;

            grdBankReconc.ArrayDataSource = arrGrd.Select(p =>
                                             {
                                                 p[1] = (sender as CheckBox).IsChecked.ToString();
                                                 return p;
                                             }).ToArray();
            grdBankReconc.DataBind();
        }

        /// <summary>
        /// Unticks every row by writing "False" into cell 1, then rebinds so the grid shows the
        /// change.
        /// </summary>
        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            object[][] arrGrd = grdBankReconc.ArrayDataSource;

            if (arrGrd == null || (arrGrd != null && arrGrd.Length == 0)) return;

            for (int i = 0; i < arrGrd.Length; i++)
            {
                arrGrd[i][1] = "False";
            }
            grdBankReconc.ArrayDataSource = arrGrd;
            grdBankReconc.DataBind();
        }

        /// <summary>
        /// Puts the screen back to its first state: filters reset, footers zeroed, and one empty
        /// placeholder row bound. The field is replaced with an empty object, so search and footer
        /// code find no data array afterward.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ocCashOrbank.SelectedID = -1;
                cmbDatePeriod.SelectedIndex = 0;
                dtpStartDate.Date = GlobalPref.AccountingDate;
                // The end date takes today's value in the user's calendar even though its tick is
                // cleared below, so GetBRS with period None would send it as the end date.
                dtpEndingDate.Date = (int)new Date().GetToday(GlobalPref.CalenderType);
                ((Selector)this.cmbSelectionOrder).SelectedIndex = 0;
                this.cmbStatus.SelectedIndex = 0;
                this.dtpStartDate.IsChecked = false;
                this.dtpEndingDate.IsChecked = false;

                tbClearedBalance.Text = "0.00" + " Cr";
                tbOpeningBalance.Text = "0.00" + " Cr";
                tbOutCredits.Text = "0.00" + " Cr";
                tbOutDebits.Text = "0.00" + " Dr";
                tbOpeningBalance.Text = "0.00" + " Cr"; ;
                tbDebitsCount.Text = "0";
                tbCreditsCount.Text = "0";
                tbDifference.Text = "0.00";
                tbBookBalance.Text = "0.00";
                this.chkHeader.IsChecked = false;
                this.chkShowConsolidated.IsChecked = false;
                // The placeholder width comes from the fields currently marked Exist, so it
                // matches the layout CreateGridColumns last built.
                GridCustomization[] arrField = m_arrAllFields.Where(p => p.Exist == true).ToArray();
                ocCashOrbank.Text = string.Empty;
                ocCashOrbank.SelectedID = -1;
                cmbCrDr.SelectedIndex = 0;
                object[][] arrCol = new object[1][];
                for (int i = 0; i < 1; i++)
                {
                    // The placeholder is built with the field count plus 3 cells.
                    arrCol[i] = new object[arrField.Length + 3];

                }
                grdBankReconc.ArrayDataSource = arrCol;
                grdBankReconc.DataBind();
                objBankReconciliationDtls = new BankReconciliationDtls();
                ((TextBox)txtFSearch).Text = "";

            }
            catch (Exception ex)
            {

                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }




        /// <summary>
        /// Shows a message in the shared status bar with an error or success image; the same text
        /// goes into both text arguments.
        /// </summary>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            if (bIsError)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Sucess, strMsg, strMsg);
            }
        }

        /// <summary>
        /// Handler for the header check box: copies its state to cell 1 of every row as "True" or
        /// "False" and rebinds.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                object[][] arrGrd = grdBankReconc.ArrayDataSource;

                if (arrGrd == null || (arrGrd != null && arrGrd.Length == 0)) return;

                string strValue = string.Empty;
                strValue = ((CheckBox)sender).IsChecked == true ? "True" : "False";

                grdBankReconc.ArrayDataSource = arrGrd.Select(p =>
                                                 {
                                                     p[1] = strValue;
                                                     return p;
                                                 }).ToArray();
                grdBankReconc.DataBind();
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }

        }

        /// <summary>
        /// The navigator's page is zero-based and is sent plus one. The page size is recomputed
        /// first because the grid area may have been resized since the last load.
        /// </summary>
        private void pnBRS_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            try
            {
                m_iTotalRecords = Convert.ToInt32(brdBRS.ActualHeight / grdBankReconc.RowHeight) - 3;
                GetBRS(Convert.ToInt32(e.CurrentPage)+1);
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }

        }

        /// <summary>
        /// Opens the master layout designer as a modal dialog with the arguments 1 and false; any
        /// error goes to the status bar.
        /// </summary>
        private void hyAccount_Click(object sender, RoutedEventArgs e)
        {   
            try
            {
                DesignMasterLayout wa = new DesignMasterLayout(1, false);
                ((Window)wa).ShowDialog();
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }

        /// <summary>
        /// Opens the source voucher of the first selected row. The row's transaction text may hold
        /// comma-joined ids from consolidated rows, so it is split on commas and only the first id
        /// is used; ids of 0 or less do nothing.
        /// </summary>
        private async void btnBacktrack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (grdBankReconc.SelectedRowIndex == null || (grdBankReconc.SelectedRowIndex != null && grdBankReconc.SelectedRowIndex.Length == 0))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoRowSelected").ToString());
                    return;
                }
                int iIndex = grdBankReconc.SelectedRowIndex[0];
                int iTransId = grdBankReconc.GetColumnIndex("iTransactionId");

                if (grdBankReconc.GetText(iIndex, iTransId) == null) return;

                string[] arrTransactions = Convert.ToString(grdBankReconc.GetText(iIndex, iTransId)).ToString().Split(',');

                long iTransactionId = Convert.ToInt64(arrTransactions[0]);

                if (iTransactionId > 0)
                {
                    int iVoucherTypeColumnIdex = grdBankReconc.GetColumnIndex("iVoucherType");

                    // Permission is looked up in the menu list kept in application properties by
                    // the row's voucher type; without a matching entry that has action ids, a
                    // no-permission message is shown instead.
                    DetailedMenuPermission objDetailedMenuPermission = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.TypeId == Convert.ToInt32(grdBankReconc.GetValue(iIndex, iVoucherTypeColumnIdex))).FirstOrDefault(); ;
                    if (objDetailedMenuPermission != null && objDetailedMenuPermission.ActionId != null)
                    {
                        await new wndVoucherPopup().LoadDocAsync(0, iTransactionId, LoadTransactionBy.ReferenceNo, objDetailedMenuPermission.ActionId);
                    }
                    else
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString());
                    }

                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
            }
        }


        /// <summary>
        /// On load, focus goes to the account picker, and a saved filter file for the current
        /// company, when present, is applied and loaded.
        /// </summary>
        private void gdBankReconciliation_Loaded(object sender, RoutedEventArgs e)
        {
            ((UIElement)this.ocCashOrbank).Focus();
            if (File.Exists(Path.GetTempPath() + "BRSFilterFields_" + GlobalPref.CompId + ".xml"))
            {
                GetDefaultFilter();
            }
        }

        /// <summary>
        /// Opens a new receipt of the voucher type held in the clicked menu item's Tag, dated today
        /// and entered by the current user, with one body line booked to the selected account and
        /// Code 0. The window opens only when the user has a menu entry with action ids for that
        /// type; otherwise nothing is shown.
        /// </summary>
        private void btnRaiseReceipt_ActionMenuItemClick(object sender, RoutedEventArgs e)
        {
            Transaction objFTransaction = new Transaction();
            objFTransaction.Header.Date = Common.DataStructs.Date.DateToInt(DateTime.Now);
            objFTransaction.Header.EnteredBy = GlobalPref.UserId;
            objFTransaction.Header.VoucherType = ((e.OriginalSource as MenuItem).Tag as ActionMenuStruct).iMenu;
            List<TransBody> lstTransBody = new List<TransBody>();
            TransBody tbTransBody = new TransBody();
            tbTransBody.Book = ocCashOrbank.SelectedID;
            tbTransBody.Code = 0;
            lstTransBody.Add(tbTransBody);
            objFTransaction.BodyData = lstTransBody.ToArray();
            DetailedMenuPermission objDetailedMenuPermission = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.TypeId == objFTransaction.Header.VoucherType).FirstOrDefault();
            if (objDetailedMenuPermission != null)
            {
                if (objDetailedMenuPermission.ActionId != null)
                {
                    FPopupWindow wc = new FPopupWindow();
                    global::Focus.Transactions.UI.wndTransactions wt = new global::Focus.Transactions.UI.wndTransactions(objFTransaction);
                    ((ContentControl)wc).Content = wt;
                    ((Window)wc).ShowDialog();
                }

            }
        }

        /// <summary>
        /// Same flow as the receipt handler, used for the payment voucher types that GetBRS placed
        /// on this button.
        /// </summary>
        private void btnRaisePayment_ActionMenuItemClick(object sender, RoutedEventArgs e)
        {
            Transaction objFTransaction = new Transaction();
            objFTransaction.Header.Date = Common.DataStructs.Date.DateToInt(DateTime.Now);
            objFTransaction.Header.EnteredBy = GlobalPref.UserId;
            objFTransaction.Header.VoucherType = ((e.OriginalSource as MenuItem).Tag as ActionMenuStruct).iMenu;
            List<TransBody> lstTransBody = new List<TransBody>();
            TransBody tbTransBody = new TransBody();
            tbTransBody.Book = ocCashOrbank.SelectedID;
            tbTransBody.Code = 0;
            lstTransBody.Add(tbTransBody);
            objFTransaction.BodyData = lstTransBody.ToArray();
            DetailedMenuPermission objDetailedMenuPermission = ((DetailedMenuPermission[])Application.Current.Properties["Menu"]).Where(p => p.TypeId == objFTransaction.Header.VoucherType).FirstOrDefault();
            if (objDetailedMenuPermission != null)
            {
                if (objDetailedMenuPermission.ActionId != null)
                {
                    FPopupWindow wc = new FPopupWindow();
                    global::Focus.Transactions.UI.wndTransactions wt = new global::Focus.Transactions.UI.wndTransactions(objFTransaction);
                    ((ContentControl)wc).Content = wt;
                    ((Window)wc).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Period None makes both pickers editable and unticked, with the start at the accounting
        /// date and the end at 0, which GetBRS and SaveFilterToXml both treat as an open end.
        /// </summary>
        private void cmbDatePeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbDatePeriod.SelectedIndex == 0)//None
            {
                dtpStartDate.IsChecked = false;
                ((UIElement)dtpStartDate).IsEnabled = true;
                dtpEndingDate.IsChecked = false;
                ((UIElement)dtpEndingDate).IsEnabled = true;
                dtpStartDate.Date = GlobalPref.AccountingDate;
                dtpEndingDate.Date = 0;
            }
            else
            {
                // Preset periods lock the pickers, so the worked-out range cannot be edited;
                // "Custom" leaves them enabled and checked for the user's own dates.
                bool bCustom = cmbDatePeriod.SelectedIndex == 4;
                dtpStartDate.IsChecked = bCustom;
                ((UIElement)dtpStartDate).IsEnabled = bCustom;
                dtpEndingDate.IsChecked = bCustom;
                ((UIElement)dtpEndingDate).IsEnabled = bCustom;
                // Both values start at 0 because CalculateStartDateEndDate leaves them unchanged
                // for an index it does not list.
                int iStartDate=0,iEndDate=0;
                CalculateStartDateEndDate(ref iStartDate, ref iEndDate, (byte)cmbDatePeriod.SelectedIndex);
                dtpStartDate.Date = iStartDate;
                dtpEndingDate.Date = iEndDate;
            }
        }

     
        /// <summary>
        /// Filters the last loaded rows by the search text: a row stays when any cell's text
        /// contains it, compared by case-sensitive ordinal match. An empty search matches every
        /// row, so it restores the full list. Rows come from the last server reply, so earlier grid
        /// edits that are not stored there are not shown.
        /// </summary>
        private void txtFSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            List<Object[]> objRows = new List<Object[]>();
            if (objBankReconciliationDtls.DataArray == null) return;
            foreach (Object[] objCol in (Object[][])objBankReconciliationDtls.DataArray)
            {
                for (int i = 0; i < objCol.Length; i++)
                {
                    if (Convert.ToString(objCol[i]).Contains(((TextBox)txtFSearch).Text))
                    {
                        objRows.Add(objCol);
                        break;
                    }
                }
            }
            grdBankReconc.ArrayDataSource = objRows.ToArray();
            grdBankReconc.DataBind();
        }

        /// <summary>
        /// When the clearance date is ticked, leaving it stamps its date into the iDueDate cell of
        /// every row whose status is Pending; Cleared rows keep their own dates.
        /// </summary>
        private void dtpClearanceDate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dtpClearanceDate.IsChecked)
                {
                    for (int i = 0; i < grdBankReconc.GridRows; i++)
                    {
                        if (Convert.ToString(grdBankReconc.GetText(i, "BRSStatus")) == "Pending")
                        {
                            grdBankReconc.SetCellText(i, "iDueDate", dtpClearanceDate.Date);
                        }
                    }
                }
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Shared click handler for both save-mode radio buttons, told apart by name: immediate
        /// mode disables Save because each toggle posts itself, and the other mode enables it only
        /// with Save permission.
        /// </summary>
        private void rdoSaveImmediate_Click(object sender, RoutedEventArgs e)
        {
            if(((System.Windows.Controls.RadioButton)sender).Name=="rdoSaveImmediate")
            {
                btnSave.IsEnabled = false;
            }
            else
            {
                btnSave.IsEnabled = LoadActions(MenuActions.Save);

            }
        }
        
        /// <summary>
        /// Space toggles the current row's status and, in immediate mode, posts it; on the
        /// clearance date column the key is left to the date editor.
        /// </summary>
        private void grdBankReconc_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (iCurrentColumnIndex == grdBankReconc.GetColumnIndex("iDueDate"))
                {
                    return;
                }
                else
                {
                    ChangeStatus();
                    ImmediateSave(iCurrentRowIndex);
                }

            }
        }

        /// <summary>
        /// Posts only the given row, and only in immediate mode with Save permission; rows with an
        /// empty transaction id, such as the placeholder row, are skipped. The one-row list is put
        /// into the shared result object, so it rides along with the loaded data that object
        /// already holds. Exceptions are rethrown to the caller.
        /// </summary>
        private void ImmediateSave(int iRowIndex)
        {
            try
            {
                if (rdoSaveImmediate.IsChecked == true && LoadActions(MenuActions.Save))
                {
                    if (Convert.ToString(grdBankReconc.GetText(iRowIndex, GetIndexOfTransaction())) == "") return;

                    List<BankReconciliationStruct> lstBankReconciliationStruct = new List<BankReconciliationStruct>();
                    BankReconciliationStruct objBankReconciliationStruct = new BankReconciliationStruct();
                    objBankReconciliationStruct.ClearenceDate = Convert.ToInt32(grdBankReconc.GetValue(iRowIndex, GetIndexOfClearanceDate()));
                    objBankReconciliationStruct.IsChecked = Convert.ToBoolean(grdBankReconc.GetText(iRowIndex, GetIndexOfChecked()));
                    objBankReconciliationStruct.TransactionId = Convert.ToString(grdBankReconc.GetText(iRowIndex, GetIndexOfTransaction()));
                    objBankReconciliationStruct.VoucherNo = Convert.ToString(grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo")));
                    objBankReconciliationStruct.ChequeNo = Convert.ToString(grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("sChequeNo")));
                    objBankReconciliationStruct.YearId = Convert.ToInt32(grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("YearId")));
                    lstBankReconciliationStruct.Add(objBankReconciliationStruct);

                    objBankReconciliationDtls.BankReconciliationStruct = lstBankReconciliationStruct.ToArray();


                    Output objOutput = new Output();
                    objOutput = (Output)Conn.Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.PostBRS, objBankReconciliationDtls);
                    string strMessage = string.Empty;
                    strMessage = Convert.ToString(objOutput.ReturnData);
                    if (strMessage != null)
                    {
                        if (strMessage.Length > 0)
                        {
                            FMessageBox.Show(strMessage, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);    
                            return;
                        }
                    }

                    SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgBRSSuccess").ToString());
                    this.chkHeader.IsChecked = false;
                }
            }
            catch (Exception)
            {
              
                throw;
            }
        }

        /// <summary>
        /// Flips the first selected row between Pending and Cleared, ticks its check cell either
        /// way and moves the outstanding and cleared totals to match. Clearing also moves focus to
        /// the row's clearance date so it can be filled in.
        /// </summary>
        private void ChangeStatus()
        {
            if (grdBankReconc.SelectedRowIndex == null) return;
            iCurrentRowIndex =   grdBankReconc.SelectedRowIndex[0];
          if (Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, "BRSStatus")) == "Pending")
            {
             
                grdBankReconc.SetCellText(iCurrentRowIndex, GetIndexOfChecked(), true, true);
                grdBankReconc.SetCellText(iCurrentRowIndex, "BRSStatus", "Cleared");
                grdBankReconc.FocusCell(iCurrentRowIndex, grdBankReconc.GetColumnIndex("iDueDate"));
                grdBankReconc.CellSelection = true;
                changeFooterAmounts(true);
                iCurrentColumnIndex =8 ;
                return;
            }
            else
            {
             
                grdBankReconc.SetCellText(iCurrentRowIndex, GetIndexOfChecked(), true, true);
                grdBankReconc.SetCellText(iCurrentRowIndex, "BRSStatus", "Pending");
               
                changeFooterAmounts(false);
            }
        }

        /// <summary>
        /// Moves one row's amounts between the outstanding and cleared footers. The outstanding
        /// text is parsed by cutting at the D or C of its suffix: "500.00 Dr" less a 120 debit
        /// gives "380.00 Dr", and marking the row Pending again adds the amount back.
        /// </summary>
        private void changeFooterAmounts(bool isStatusClear)
        {
            if (isStatusClear)
            {

                tbOutDebits.Text = Convert.ToString(Convert.ToDecimal(tbOutDebits.Text.Split('D')[0]) - Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount"))) + " Dr";
                tbOutCredits.Text = Convert.ToString(Convert.ToDecimal(tbOutCredits.Text.Split('C')[0]) - Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount"))) + " Cr";
            }
            else
            {
                tbOutDebits.Text = Convert.ToString(Convert.ToDecimal(tbOutDebits.Text.Split('D')[0]) + Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount"))) + " Dr";
                tbOutCredits.Text = Convert.ToString(Convert.ToDecimal(tbOutCredits.Text.Split('C')[0]) + Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount"))) + " Cr";
            }

            CalDiffereceAndColor();

            // Credit is checked first, so a row with both amounts only changes the cleared balance
            // by its credit. Clearing a 200 credit on a balance of 1000 gives 1200, and clearing a
            // 200 debit gives 800.
            if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount")) > 0 && isStatusClear )
            {           
               dClearedBal += Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount"));
            }
            else if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount")) > 0 && !isStatusClear)
            {
               dClearedBal -= Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount"));
            }
            else if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount")) > 0 && isStatusClear)
            {
              dClearedBal -= Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount"));
            }
            else if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount")) > 0 && !isStatusClear)
            {
             dClearedBal += Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount"));
            }
            // The cleared footer shows only the magnitude, so the sign lives in dClearedBal alone.
            tbClearedBalance.Text = (Math.Round(Math.Abs(dClearedBal), DecimalCount)).ToString();

            CalDiffereceAndColor();
        }
        
       

        /// <summary>
        /// A left click that lands on the status column toggles that row and, in immediate mode,
        /// posts it; the column comes from the last cell entered or clicked.
        /// </summary>
        private void grdBankReconc_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (((FrameworkElement)e.OriginalSource).Parent != null && grdBankReconc.IsMouseOver)
            {
                 if (iCurrentColumnIndex == grdBankReconc.GetColumnIndex("BRSStatus"))
                {
                    if (grdBankReconc.SelectedRowIndex == null) return;
                    ChangeStatus();
                    ImmediateSave(iCurrentRowIndex);
                }
            }
        }

        /// <summary>
        /// Recomputes the difference whenever the bank balance is typed. An empty box shows the
        /// cleared balance text as the difference, cut at its D or C suffix, without recoloring it.
        /// </summary>
        private void txtBankkBalance_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (tbDifference != null)
                {
                    if ( ((TextBox)txtBankkBalance).Text.ToString() == "")
                    {
                        if (tbClearedBalance.Text.ToString().Contains("D"))
                        {
                            tbDifference.Text = Convert.ToString(tbClearedBalance.Text.Split('D')[0]);
                        }
                        else
                        {
                            tbDifference.Text = Convert.ToString(tbClearedBalance.Text.Split('C')[0]);
                        }
                        return;
                    }

                    ((TextBox)txtBankkBalance).Text = (((TextBox)txtBankkBalance).Text.ToString() == "") ? Convert.ToString(0) : ((TextBox)txtBankkBalance).Text;

                    CalDiffereceAndColor();
                }
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Difference = bank balance less cleared balance, both taken as typed or displayed. 1000
        /// less 950 gives 50, shown in red; only exactly zero is black. Bank balance text that is
        /// not a number counts as 0.
        /// </summary>
        private void CalDiffereceAndColor()
        {
            try
            {
                // Text without a D or C, as AssignFooterValues writes it, passes through the split
                // whole.
                if (tbClearedBalance.Text.ToString().Contains("D"))
                {
                    tbDifference.Text = Convert.ToString(GetBankBalance() - Convert.ToDecimal(tbClearedBalance.Text.Split('D')[0]));
                }
                else
                {
                    tbDifference.Text = Convert.ToString(GetBankBalance() - Convert.ToDecimal(tbClearedBalance.Text.Split('C')[0]));
                }
                if(Convert.ToDecimal(tbDifference.Text) == Convert.ToDecimal(0))
                    tbDifference.Foreground = System.Windows.Media.Brushes.Black;
                else
                    tbDifference.Foreground = System.Windows.Media.Brushes.Red;
            }
            catch (Exception)
            {
                
                throw;
            }
        }

       

        #endregion

        /// <summary>
        /// Unparsable or empty text yields 0 because TryParse sets its out value to 0 on failure;
        /// parsing follows the current culture, so group separators such as "1,250.50" are accepted
        /// where that culture uses them.
        /// </summary>
        private decimal GetBankBalance()
        {
            decimal dBankBal;
            decimal.TryParse(((TextBox)txtBankkBalance).Text, out dBankBal);
            return dBankBal;
        }

        /// <summary>
        /// Same bookkeeping as CellEnter for mouse clicks, so a click on a cell that already had
        /// focus still updates the row the status handlers use.
        /// </summary>
        private void grdBankReconc_Click(object sender, FGrid.ClickEventArgs e)
        {
            iCurrentRowIndex = e.RowIndex;
            iCurrentColumnIndex = e.ColumnIndex;
            grdBankReconc.SelectRow(new int[] { iCurrentRowIndex });
        }
    }


}
