/*
 * Runs a reconciliation screen for bank accounts or, when the screen type is PDCReconciliation,
 * for customer/vendor accounts. The user picks an account and a period, the server returns voucher
 * rows, and each row is marked pending or cleared with a clearance date. Columns come from a
 * server-stored customization list, and the last server result is cached in
 * objBankReconciliationDtls, which feeds the grid, the client-side search, sorting and the footer
 * totals. A status toggle, by Space or by clicking the status cell, is validated, flipped in
 * ChangeStatus and then either saved at once by ImmediateSave or left checked for a batch save
 * through PostBrsData. The footer is adjusted incrementally by parsing its own "amount Dr/Cr"
 * text, and filter choices are written to a per-company temp XML file that is read back on
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using Focus.Conn;
using Focus.Common.DataStructs;
using FControls;
using System.Windows.Media;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.UI;
using Focus.Transactions.DataStructs;
using Focus.Export;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Data;
using System.Management;
using Focus.Security.DataStructs;
using Focus.Masters.UI;
using Focus.RD.DataStructs;



namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBankReconciliation.xaml
    /// </summary>
    public partial class wndBankReconciliation : Grid
    {
        #region Local Members

        /// <summary>
        /// All customizable fields for this screen type, as returned by the server. Exist marks a
        /// field as shown and ColumnIndex gives its order. CreateGridColumns, the sort combo and
        /// the placeholder row built by Clear all take the row width from the shown subset, so this
        /// list must be loaded before any of them run.
        /// </summary>
        GridCustomization[] m_arrAllFields;
        ScreenTypeId m_objScreenTypeId;
        /// <summary>
        /// Rows per page, derived from the grid's visible height in btnGetData_Click and on page
        /// change. It stays 0 until then, so a load triggered earlier, such as the one from
        /// GetDefaultFilter, requests 0 records and gets a single page.
        /// </summary>
        int m_iTotalRecords;
        int[] m_arrActionId;
        bool m_bClearenceDtFocused = false;
        /// <summary>
        /// Row and column the user last entered or clicked. CellEnter, Click and ChangeStatus set
        /// them; the Space and click toggles, CellLeave and ImmediateSave act on them.
        /// </summary>
        int iCurrentRowIndex;
        int iCurrentColumnIndex;
        /// <summary>
        /// Last result from the server. Its DataArray holds the loaded rows and is updated after
        /// each saved status change, so search and sort show current statuses without a reload.
        /// </summary>
        BankReconciliationDtls objBankReconciliationDtls = new BankReconciliationDtls();
        int m_iBRSPageNo = 1;
        /// <summary>
        /// Advanced filter text chosen in wndBRSFilter. It is sent with every load together with
        /// m_arrAdvFilterQuery, and Clear empties both.
        /// </summary>
        String m_strFilterString = string.Empty;
        int DecimalCount = GlobalPref.DefCurrency.NoofDecimals;
        public AdvanceFilterQuery[] m_arrAdvFilterQuery;
        /// <summary>
        /// Accounting date of the company whose code is the current code's first two characters
        /// followed by "0". It is fetched once in the constructor and used as the start date of
        /// period option 1.
        /// </summary>
        int m_iBaseCompanyAccountingDate;
        /// <summary>
        /// Set only when a loaded result reports a closed company: it is one less than the
        /// accounting date of the company with the next id. The status toggles reject clearance
        /// dates after it.
        /// </summary>
        int m_iCompanyClosingDate; 


        /// <summary>
        /// Details of the last foreign-amount and local-amount columns built. When both numbered
        /// variants of a kind are shown, the one built later overwrites the earlier one here.
        /// </summary>
        public GridColumnDetails objFxAmtGrdColumnDet = new GridColumnDetails();
        public GridColumnDetails objLocalGrdColumnDet = new GridColumnDetails();

        /// <summary>
        /// Decimal counts reported by the last loaded result. The transaction-currency count starts
        /// at the default currency's count until a load replaces it.
        /// </summary>
        public int m_iNoOfDecimalsinLocalCurr;

        public int m_iDecimalsOfTransCurr = GlobalPref.DefCurrency.NoofDecimals;
        /// <summary>
        /// Fixed positions inside the server's row arrays in DataArray. Grid lookups go by column
        /// name and follow the user's layout, but these do not. The footer counts, the search
        /// totals and the cache updates after saves assume the server always puts these values at
        /// these slots.
        /// </summary>
        public int iCheckedIndex = 1;
        public int iBRSStatusIndex = 2;
        public int iClearanceDateIndex = 3;
        public int iVoucherNoIndex = 4;
        public int iDateIndex = 5;
        public int iDrAmountIndex = 6;
        public int iCrAmountIndex = 7;
        public int iChequeNoIndex = 8;
        public int iVoucherTypeIndex = 9;
        public int iTransactionIdIndex = 10;
        /// <summary>
        /// Signed cleared balance: a negative value is shown as Dr, anything else as Cr.
        /// AssignFooterValues seeds it from the result and changeFooterAmounts adjusts it on each
        /// toggle.
        /// </summary>
        decimal dClearedBal = 0;
        /// <summary>
        /// Clearance date of the row at the moment its cell was entered. CellLeave compares an
        /// edited date against it to refuse moving a pending row's date earlier.
        /// </summary>
        public int iCurrentDueDate;
        ucProgressControl objInitialiazingProgress;
        /// <summary>
        /// Request shared between btnGetData_Click, which fills it, and the progress work handler,
        /// which sends it. It must be complete before StartProgress is called. GetBRS also replaces
        /// it with its own request.
        /// </summary>
        BRSGet objBRSGet = new BRSGet();

        #endregion

        #region Constructor
        /// <summary>
        /// Builds the screen in dependency order. The screen type must be stored before
        /// Changelabels and GetAllBRSFields read it. The field list must exist before a default
        /// layout is saved and columns are created. The action ids must be set before button states
        /// are derived. The Save button is enabled by permission and then disabled again, because
        /// immediate save is the default mode.
        /// </summary>
        public wndBankReconciliation(ScreenTypeId objScreenTypeId, int[] arrActionId)
        {
            InitializeComponent();

            m_objScreenTypeId = objScreenTypeId;

            Changelabels();
            GetAllBRSFields();

            SaveDefaultBRSGridCustomization();

            CreateGridColumns();
            // CreateGridColumns turns the row check box off, so it is switched back on here once
            // the columns exist.
            grdBankReconc.ShowSerialNumber = false;
            grdBankReconc.ShowCheckBox = true;

            grdBankReconc.AddMoreMenu(GlobalPref.GetResourceValueResx("BR_CustomizeColumns").ToString(), "");

            cmbStatus.SelectedIndex = 0;

            dtpClearanceDate.IsChecked = false;

            m_arrActionId = arrActionId;

            EnableDisableButtons();

            dtpStartDate.Date = GlobalPref.AccountingDate;
            grdBankReconc.CellLeave += new FGrid.CellLeaveEventHandler(grdBankReconc_CellLeave);

            cmbCrDr.SelectedIndex = 0;

            // Convert.ToInt32 turns a null server result into 0, which then becomes the start date
            // of period option 1.
            Output objresult = new Output();
            String strlastccode = FConvert.CompanyCodeFromId(GlobalPref.CompId);
            strlastccode = strlastccode.Substring(0, 2) + "0";
            objresult = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetAccDateFromCCode, strlastccode);
            m_iBaseCompanyAccountingDate = Convert.ToInt32(objresult.ReturnData);

            // When this changes the selection, the period change handler fills both date pickers
            // from CalculateStartDateEndDate before GetDefaultFilter may overwrite them.
            cmbDatePeriod.SelectedIndex = 0;

            rdoSaveImmediate.IsChecked = true;
            btnSave.IsEnabled = false;

            // Restores the last saved filter choices. Data is loaded here only when an account is
            // already chosen.
            GetDefaultFilter();

            // The bank balance box takes the default currency's precision only when that precision
            // is positive. Otherwise the control keeps its own default.
            if (GlobalPref.DefCurrency.NoofDecimals > 0)
            {
                txtBankkBalance.DecimalPrecision = GlobalPref.DefCurrency.NoofDecimals;
            }

            BindGridFieldstoComboForSorting();
            LoadBRSVoucherTypes();

            // The panel offering to create the BRSUser field is hidden when the server reports
            // that the field exists. A null reply counts as false, so the panel is shown.
            Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.CheckBRSUser);
            if ((objOutput.ReturnData != null) ? ((bool)objOutput.ReturnData) : false)
            {
                stkpnlBRSUser.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                stkpnlBRSUser.Visibility = System.Windows.Visibility.Visible;
            }

        }

        /// <summary>
        /// Validates a clearance date edited in the grid. A date later than today is reset to today
        /// with a status message. In immediate-save mode, a pending row cannot have its date moved
        /// earlier than the value it had when the cell was entered (iCurrentDueDate, captured in
        /// CellEnter). The earlier value is restored in that case.
        /// </summary>
        private void grdBankReconc_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            // Negative row indexes, such as a header cell, are ignored.
            if (e.RowIndex < 0)
                return;

            if (e.ColumnName == "iDueDate")
            {
                if (grdBankReconc != null)
                {
                    // Dates are compared as the integers produced by Date.DateToInt, so the check
                    // relies on a later day mapping to a larger integer.
                    if (Convert.ToInt32(grdBankReconc.GetValue(e.RowIndex, "iDueDate")) > Date.DateToInt(DateTime.Today))
                    {
                        grdBankReconc.SetCellText(e.RowIndex, "iDueDate", Date.DateToInt(DateTime.Today));
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidClearanceDate").ToString());
                        return;
                    }

                    // Only a date moved earlier than the baseline captured in CellEnter reaches
                    // the pending-row rule below. Later dates up to today are accepted as typed.
                    if (Convert.ToInt32(grdBankReconc.GetValue(e.RowIndex, "iDueDate")) < iCurrentDueDate)
                    {
                        // The status is read from the BRSStatus column, wherever the layout puts
                        // it. Only pending rows are held to the earlier-date rule.
                        if (rdoSaveImmediate.IsChecked == true && Convert.ToString(grdBankReconc.GetText(e.RowIndex, "BRSStatus")) == GlobalPref.GetResourceValueResx("BR_Pending").ToString())
                        {
                            FMessageBox.Show(string.Format("Clearance date cannot be less than due date {0}", new Date(iCurrentDueDate, GlobalPref.CalenderType)), "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            grdBankReconc.SetCellText(iCurrentRowIndex, "iDueDate", iCurrentDueDate);
                            return;
                        }
                    }
                }
            }
        }

       #endregion

        #region Button Levelperm
        /// <summary>
        /// Load Action
        /// </summary>
        bool LoadActions(MenuActions ActionId)
        {
            // True when the given menu action id is among the ids granted to this screen. Order
            // and duplicates in the array do not matter.
            return m_arrActionId.Where(p => p == (int)ActionId).Count() > 0;
        }
        /// <summary>
        /// Maps four buttons to their permissions. The Save button's state is later overridden by
        /// the save-mode radio buttons.
        /// </summary>
        private void EnableDisableButtons()
        {
            btnSave.IsEnabled = LoadActions(MenuActions.Save);
            btnGetData.IsEnabled = LoadActions(MenuActions.GetData);
            btnCustomize.IsEnabled = LoadActions(MenuActions.Customize);
            btnBacktrack.IsEnabled = LoadActions(MenuActions.TraceRow);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Seeds a layout on first use. When the server returns fields but none is marked shown,
        /// the layout produced by a wndGridCustomize built without being shown is saved, and the
        /// field list is reloaded. Nothing happens when the list is null or any field is already
        /// shown.
        /// </summary>
        void SaveDefaultBRSGridCustomization()
        {
            if (m_arrAllFields == null)
                return;

            if (m_arrAllFields.Where(p => p.Exist).ToArray().Length != 0)
                return;

            wndGridCustomize wnd = new wndGridCustomize(m_arrAllFields, true);

            if (SaveGridCustomization(wnd.GridCustomizationProp))
            {
                GetAllBRSFields();
            }
        }
        /// <summary>
        /// Sets the account label and the account picker's filter by screen type. Any other screen
        /// type keeps the control's defaults.
        /// </summary>
        void Changelabels()
        {

            if (m_objScreenTypeId == ScreenTypeId.BankReconciliation)
            {
                tbAccountType.Content = GlobalPref.GetResourceValueResx("BRS_txtBank").ToString();
                ocCashOrbank.Filter = "a.iAccountTypeId=2 ";
            }
            else if (m_objScreenTypeId == ScreenTypeId.PDCReconciliation)
            {
                tbAccountType.Content = GlobalPref.GetResourceValueResx("rdoCustomerVendor").ToString();
                ocCashOrbank.Filter = "a.iAccountTypeId in ( 5,6,7)  ";
            }
        }

        /// <summary>
        /// Replaces m_arrAllFields with the server's list for this screen type and the current
        /// language. Every later layout step reads this array.
        /// </summary>
        void GetAllBRSFields()
        {
            GetAllBRSFields objGetAllBRSFields = new GetAllBRSFields();
            objGetAllBRSFields.ScreenTypeId = (int)m_objScreenTypeId;

            Output objOutput = new Output();
            objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetAllBRSFields, objGetAllBRSFields, GlobalPref.LanguageId);
            m_arrAllFields = (GridCustomization[])objOutput.ReturnData;
        }

        #endregion

        #region Event Handlers

        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            CallCustomizeGrid();
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnFilterReport_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
        #region Methods

        /// <summary>
        /// The entry added with AddMoreMenu is recognized by its localized caption, so the caption
        /// added and the caption compared here must come from the same resource key.
        /// </summary>
        void grdBankReconc_ContextMenuClick(object sender, FGrid.ContextMenuEventArgs e)
        {
            if (string.Compare(Convert.ToString(e.Name), GlobalPref.GetResourceValueResx("BR_CustomizeColumns").ToString()) == 0)
            {
                CallCustomizeGrid();
            }
        }
        /// <summary>
        /// Shows the customization dialog with shown fields listed first, passing the account's
        /// default currency id, or 0 when no account is chosen. Only when the user saves and the
        /// server accepts the layout does the screen reload the field list, rebuild the columns,
        /// reload page 0 and rebuild the sort combo. That order keeps slot positions, grid and sort
        /// choices consistent with the new layout.
        /// </summary>
        void CallCustomizeGrid()
        {
            try
            {
                m_arrAllFields = m_arrAllFields.OrderByDescending(p => p.Exist).ToArray();
                wndGridCustomize wnd = new wndGridCustomize(m_arrAllFields, (ocCashOrbank.GetMandatoryValue("iDefaultCurrency").ToString() == string.Empty) ? 0 : Convert.ToInt32(ocCashOrbank.GetMandatoryValue("iDefaultCurrency")));
                wnd.ShowDialog();
                if ((wnd.DialogResultSave) && SaveGridCustomization(wnd.GridCustomizationProp))
                {

                    GetAllBRSFields();

                    grdBankReconc.Columns.Clear();
                    grdBankReconc.ArrayDataSource = null;


                    CreateGridColumns();

                    GetBRS(0);

                    BindGridFieldstoComboForSorting();

                }
            }
            catch (Exception exc)
            {
                // The exception and any inner exception are appended to BankReconciliation.txt
                // before the message is shown.
                FConvert.LogFile("BankReconciliation.txt", exc.ToString() + (exc.InnerException != null ? exc.InnerException.ToString() : string.Empty));
                MessageBox.Show(exc.Message);
            }

        }

        /// <summary>
        /// Folds a set of structs into one. The first element's fields are copied, and each later
        /// element adds its debit and credit and appends its cheque number after " , ". For
        /// example, debits 100 and 40 with cheques A and B give 140 and "A , B". TransactionId
        /// takes the first element's AccountId. An empty array yields a list holding one default
        /// struct.
        /// </summary>
        List<BankReconciliationStruct> SetConsolidateData(BankReconciliationStruct[] arrBRS)
        {
            List<BankReconciliationStruct> lstConsolidated = new List<BankReconciliationStruct>();
            BankReconciliationStruct objConsolidated = null;
            objConsolidated = new BankReconciliationStruct();

            for (int i = 0; i < arrBRS.Length; i++)
            {
                if (i == 0)
                {
                    objConsolidated.DebitAmount = arrBRS[i].DebitAmount;
                    objConsolidated.CreditAmount = arrBRS[i].CreditAmount;
                    objConsolidated.ChequeNo = arrBRS[i].ChequeNo;
                    objConsolidated.AccountId = arrBRS[i].AccountId;
                    objConsolidated.bBrs = arrBRS[i].bBrs;
                    objConsolidated.BRSStatus = arrBRS[i].BRSStatus;
                    objConsolidated.ClearenceDate = arrBRS[i].ClearenceDate;
                    objConsolidated.Date = arrBRS[i].Date;
                    objConsolidated.IsChecked = arrBRS[i].IsChecked;
                    objConsolidated.SelectAll = arrBRS[i].SelectAll;
                    objConsolidated.Status = arrBRS[i].Status;
                    objConsolidated.TransactionId = arrBRS[i].AccountId.ToString();
                    objConsolidated.VoucherDate = arrBRS[i].VoucherDate;
                    objConsolidated.VoucherNo = arrBRS[i].VoucherNo;
                    objConsolidated.VoucherType = arrBRS[i].VoucherType;
                }
                else
                {
                    objConsolidated.DebitAmount = objConsolidated.DebitAmount + arrBRS[i].DebitAmount;
                    objConsolidated.CreditAmount = objConsolidated.CreditAmount + arrBRS[i].CreditAmount;
                    objConsolidated.ChequeNo = objConsolidated.ChequeNo + " , ";
                    objConsolidated.ChequeNo = objConsolidated.ChequeNo + arrBRS[i].ChequeNo;
                }
            }

            lstConsolidated.Add(objConsolidated);
            return lstConsolidated;
        }

        /// <summary>
        /// Row version of the same fold. The first row itself, not a copy, becomes the result. Its
        /// Amount slot receives the total of every row's Amount and its cheque slot the combined
        /// cheque numbers. Both slots are found by grid column name, and the first row is read
        /// unconditionally, so the input must hold at least one row.
        /// </summary>
        object[][] SetConsolidateData(object[][] arrData)
        {
            List<object[]> lstData = new List<object[]>();
            object[] objConsolidated = new object[arrData[0].Length];
            decimal dAmount = 0;
            StringBuilder sbChequeNos = new StringBuilder();
            int iAmountIndex = grdBankReconc.GetColumnIndex("Amount");
            int iChequeNoIndex = grdBankReconc.GetColumnIndex("sChequeNo");

            for (int i = 0; i < arrData.Length; i++)
            {
                if (i == 0)
                {
                    objConsolidated = arrData[i];
                    dAmount += Convert.ToDecimal(arrData[i][iAmountIndex]);
                    if (Convert.ToString(arrData[i][iChequeNoIndex]).Length > 0)
                    {
                        sbChequeNos.Append(Convert.ToString(arrData[i][iChequeNoIndex]));
                    }
                }
                else
                {
                    dAmount += Convert.ToDecimal(arrData[i][iAmountIndex]);
                    if (Convert.ToString(arrData[i][iChequeNoIndex]).Length > 0)
                    {
                        if (i > 0 && i != arrData.Length - 1 && sbChequeNos.ToString().Trim().Length > 0)
                        {
                            sbChequeNos.Append(" , ");
                        }
                        sbChequeNos.Append(Convert.ToString(arrData[i][iChequeNoIndex]));
                    }
                }
            }

            objConsolidated[iChequeNoIndex] = sbChequeNos.ToString();
            objConsolidated[iAmountIndex] = dAmount;
            lstData.Add(objConsolidated);
            return lstData.ToArray();
        }

        /// <summary>
        /// Merges rows that share a cheque number. For each distinct value, the Amount of every
        /// matching row is summed and the transaction ids are joined with commas into the group's
        /// first row, which is returned. For example, cheque A on rows with ids 11 and 12 and
        /// amounts 100 and 50 becomes one row with 150 and "11,12". btnBacktrack_Click later opens
        /// only the first id of such a list.
        /// </summary>
        object[][] SetConsolidateChequeData(object[][] arrData)
        {
            List<object[]> lstData = new List<object[]>();
            try
            {
                int iAmountIndex = grdBankReconc.GetColumnIndex("Amount");
                int iChequeNumberIndex = grdBankReconc.GetColumnIndex("sChequeNo");
                int iTransactionIndex = grdBankReconc.GetColumnIndex("iTransactionId");

                // Any exception, such as a null cheque cell whose key cannot be turned to text or
                // an Amount that is not a boxed decimal, shows a message and returns the groups
                // merged so far.
                foreach (IGrouping<object, object[]> objGroup in arrData.GroupBy(p => p[iChequeNumberIndex]))
                {
                    List<object[]> lstGroupRows = new List<object[]>();
                    decimal dAmount = 0;
                    string sTransactionIds = "";

                    for (int i = 0; i < arrData.Length; i++)
                    {
                        if (string.Compare(arrData[i][iChequeNumberIndex].ToString(), objGroup.Key.ToString()) == 0)
                        {
                            dAmount += (decimal)arrData[i][iAmountIndex];
                            sTransactionIds = sTransactionIds + (sTransactionIds.Length > 0 ? (object)("," + arrData[i][iTransactionIndex]) : arrData[i][iTransactionIndex]);
                            lstGroupRows.Add(arrData[i]);
                        }
                    }

                    lstGroupRows[0][iAmountIndex] = dAmount;
                    lstGroupRows[0][iTransactionIndex] = sTransactionIds;
                    lstData.Add(lstGroupRows[0]);
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            return lstData.ToArray();
        }

        private void fdpNoOfpages_OnPageChanged()
        {
        }


        #endregion
        #region Button Clicks

        /// <summary>
        /// Closing the tab. In immediate mode every toggle is already saved, so the tab closes at
        /// once. In batch mode it closes without asking when no row is checked; otherwise it asks
        /// and stays open on No.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem myTabItem = (FMDITabItem)this.Parent;
            FMDITab myTabControl = (FMDITab)myTabItem.Parent;

            if (rdoSaveImmediate.IsChecked == true)
            {
                myTabControl.RemoveTabItem(myTabItem);
                return;
            }

            object[][] objDataRows = grdBankReconc.ArrayDataSource;

            if (objDataRows == null)
                return;

            // The checked state lives in the bSelectAll slot as text such as "True" or "False",
            // which Convert.ToBoolean parses. A null slot reads as false.
            object[][] arrobjSelectedRows = objDataRows.Where(p => Convert.ToBoolean(p[GetIndexOfChecked()])).ToArray();

            if (arrobjSelectedRows == null || (arrobjSelectedRows != null && arrobjSelectedRows.Length == 0))
            {
                myTabControl.RemoveTabItem(myTabItem);
                return;
            }

            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("BRS_MsgStatusChangesContinue").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            myTabControl.RemoveTabItem(myTabItem);
        }
        #region Create Grid

        /// <summary>
        /// Rebuilds the grid columns from the shown fields in ColumnIndex order. Each row array
        /// uses slot 0 for a hidden sequence, slot 1 for the check box, slot 2 + i for the i-th
        /// shown field, and then YearId and IsTransferedVoucher. With 5 shown fields these last two
        /// land at slots 7 and 8 and a row has 9 slots. The server's rows are bound as they are, so
        /// they must follow the same layout.
        /// </summary>
        private void CreateGridColumns()
        {
            String strFieldName = "";

            GridCustomization[] arrGridCustomization = m_arrAllFields.Where(p => p.Exist).OrderBy(p => p.ColumnIndex).ToArray();

            if (arrGridCustomization != null)
            {

                GridColumnDetails objColumnProp = new GridColumnDetails();

                // Slot 0 is a hidden, zero-width sequence column.
                objColumnProp = new GridColumnDetails { ArrayIndex = 0, Name = "Sequence", HeaderText = GlobalPref.GetResourceValueResx("lblSequence").ToString(), ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Hidden = true, Width = 0 };
                grdBankReconc.AddColumnToGrid(objColumnProp);


                // The check box column is named bSelectAll. GetIndexOfChecked and GetIndexOfBRS
                // find it by that name, while the select-all handlers write slot 1 directly, so it
                // must stay at ArrayIndex 1.
                objColumnProp = new GridColumnDetails { ArrayIndex = 1, Name = "bSelectAll", DataPropertyname = "IsChecked", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Bool, Width = 40, Hidden = true, Frozen = true };
                grdBankReconc.AddColumnToGrid(objColumnProp);


                for (int i = 0; i < arrGridCustomization.Length; i++)
                {
                    if (arrGridCustomization[i].Exist)
                    {
                        strFieldName = arrGridCustomization[i].FieldName;
                        // Known field names get fixed captions from resources, fixed column types
                        // and read-only flags; any other field falls to the default branch. The
                        // clearance date column iDueDate is the only field column left editable.
                        switch (strFieldName)
                        {
                            case "BRSStatus":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("lblBRSStatus").ToString(), ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true,Width=arrGridCustomization[i].Width,Precision=arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;

                                }
                            case "iFaTag":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;

                                }
                            case "VoucherType":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("lblVoucherType").ToString(), ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "sVoucherNo":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("gdDocNo").ToString(), ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true,Width = arrGridCustomization[i].Width };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "Date":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("lblTD_Date").ToString(), ColumnType = GridColumnType.DateTimePicker, DataType = ColumnDataType.Numeric, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }

                            case "Code":
                                {
                                    // A stored width of 0 falls back to 200 here and for BookNo,
                                    // and to 150 for the clearance date.
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Width = arrGridCustomization[i].Width == 0 ? 200 : arrGridCustomization[i].Width };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "BookNo":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Width = arrGridCustomization[i].Width == 0 ? 200 : arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "iDueDate":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("BRS_ClearanceDate").ToString(), ColumnType = GridColumnType.DateTimePicker, DataType = ColumnDataType.Numeric, Width = arrGridCustomization[i].Width == 0 ? 150 : arrGridCustomization[i].Width };

                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "DebitAmount":
                                {
                                    // Amount columns align right when LanguageId is 0 and left
                                    // otherwise.
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("lblDebitAmount").ToString(), ColumnType = GridColumnType.Decimal, DataType = ColumnDataType.Decimal, Precision = arrGridCustomization[i].iPrecision, ReadOnly = true, Width = arrGridCustomization[i].Width, ColumnAlignment = GlobalPref.LanguageId == 0 ? ColumnAlignment.Right : ColumnAlignment.Left };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "CreditAmount":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("lblCreditAmount").ToString(), ReadOnly = true, ColumnType = GridColumnType.Decimal, DataType = ColumnDataType.Decimal, Precision = arrGridCustomization[i].iPrecision, Width = arrGridCustomization[i].Width, ColumnAlignment = GlobalPref.LanguageId == 0 ? ColumnAlignment.Right : ColumnAlignment.Left };

                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            
                            #region New

                            case "sChequeNo":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("grdChequeNo_BI").ToString(), ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision, ColumnAlignment = GlobalPref.LanguageId == 0 ? ColumnAlignment.Right : ColumnAlignment.Left };

                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "iTransactionId":
                                {
                                    // The transaction id column is hidden but required: saves,
                                    // backtracking and the cache updates all find rows by it.
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Hidden = true, Width = arrGridCustomization[i].Width };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "iBodyId":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Numeric, ReadOnly = true, Hidden = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "iVoucherType":
                                {
                                    // The voucher type column is an options picker over the
                                    // year-specific voucher table, joined to its language aliases
                                    // for the current language. It shows the alias when one exists
                                    // (ISNULL falls back to sName) and keys on iVoucherType. Its
                                    // cell values are therefore option objects, which
                                    // GetDataFromGrid unwraps through objPrimaryMember.
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = GlobalPref.GetResourceValueResx("lblDocType").ToString(), ColumnType = GridColumnType.OptionsPicker, OptType = OptionControlType.SingleTable, TableView = "cCore_Vouchers_" + FConvert.GetYearId(GlobalPref.CompId) + " v " +
                                "Join(" +
                                        "SELECT iVoucherType iVT, sVoucherNameAlias, ISNULL(sVoucherNameAlias, sName) sLName from cCore_Vouchers_" + FConvert.GetYearId(GlobalPref.CompId) + " v1 Left Join (" +
                                        "SELECT iVoucherId, sVoucherName sVoucherNameAlias FROM cCore_VouchersLanguage_" + FConvert.GetYearId(GlobalPref.CompId) + " WHERE iLanguageId = " + GlobalPref.LanguageId + ") l On v1.iVoucherType = l.iVoucherId" +
                                ")a ON v.iVoucherType = a.iVT ", DataType = ColumnDataType.Numeric, DisplayColumn = "sLName", PrimaryColumn = "iVoucherType", ReadOnly = true, Width = 160 };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);

                                    break;
                                }

                            case "mFXAmount1":
                            case "mFXAmount2":
                                {
                                    // Both numbered foreign-amount fields share this builder and
                                    // the public detail field above.
                                    objFxAmtGrdColumnDet = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objFxAmtGrdColumnDet);
                                    break;
                                }
                            case "fLocalAmount1":
                            case "fLocalAmount2":
                                {
                                    objLocalGrdColumnDet = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Decimal, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objLocalGrdColumnDet);
                                    break;
                                }
                            case "fCumulativeAmount":
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ReadOnly = true, ColumnType = GridColumnType.Decimal, DataType = ColumnDataType.Decimal, Precision = arrGridCustomization[i].iPrecision, Width = arrGridCustomization[i].Width, ColumnAlignment = GlobalPref.LanguageId == 0 ? ColumnAlignment.Right : ColumnAlignment.Left };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            case "TaxCode":
                                {
                                    // TaxCode is an options picker over master type 13, keyed by
                                    // iMasterId and showing sCode.
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, DataPropertyname = "TaxCode", HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.OptionsPicker, DataType = ColumnDataType.Numeric, ReadOnly = true, OptType = OptionControlType.Masters, MasterTypeId = 13, PrimaryColumn = "iMasterId", DisplayColumn = "sCode", Precision = arrGridCustomization[i].iPrecision, Width = arrGridCustomization[i].Width, ColumnAlignment = GlobalPref.LanguageId == 0 ? ColumnAlignment.Right : ColumnAlignment.Left };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                    break;
                                }
                            #endregion
                            default:

                                #region
                                // In the default branch, a field whose DataType is 4 is shown with
                                // a date picker holding numeric values. Any other field becomes
                                // read-only text.
                                if (arrGridCustomization[i].DataType == 4)
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.DateTimePicker, DataType = ColumnDataType.Numeric, ReadOnly = true, Width = arrGridCustomization[i].Width };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                }
                                else
                                {
                                    objColumnProp = new GridColumnDetails { ArrayIndex = (2 + i), Name = strFieldName, HeaderText = arrGridCustomization[i].HeaderText, ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Text, ReadOnly = true, Width = arrGridCustomization[i].Width, Precision = arrGridCustomization[i].iPrecision };
                                    grdBankReconc.AddColumnToGrid(objColumnProp);
                                }
                                #endregion

                                break;

                        }
                    }
                }
                // Trailing hidden slots come after all field slots. The toggle handlers read
                // YearId and IsTransferedVoucher to decide whether a cleared row from another year
                // may be reopened.
                objColumnProp = new GridColumnDetails{ ArrayIndex = arrGridCustomization.Length + 2, Name = "YearId", DataPropertyname = "YearId", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Numeric, Width = 40, Hidden = true };
                grdBankReconc.AddColumnToGrid(objColumnProp);

                objColumnProp = new GridColumnDetails { ArrayIndex = arrGridCustomization.Length + 3, Name = "IsTransferedVoucher", DataPropertyname = "IsTransferedVoucher", ColumnType = GridColumnType.TextBox, DataType = ColumnDataType.Numeric, Width = 40, Hidden = true };
                grdBankReconc.AddColumnToGrid(objColumnProp);  
                
                // Rows come only from the server: users can neither add nor delete them, but can
                // select several at once.
                grdBankReconc.AllowUserToAddRows = false;
                grdBankReconc.AllowUserToDeleteRows = false;

                grdBankReconc.CellSelection = true;
                grdBankReconc.RowHeaderVisible = true;

                grdBankReconc.ShowSerialNumber = false;
                grdBankReconc.ShowCheckBox = false;

                grdBankReconc.MultipleRowSelection = true;

                grdBankReconc.DonotAllowToInsertRow = true;

                // One empty row of N + 4 slots is bound so the columns render before any data
                // arrives. Handlers that act on rows skip it by its empty transaction id.
                object[][] arrtemp = new object[1][];

                for (int j = 0; j < 1; j++)
                {
                    arrtemp[j] = new object[arrGridCustomization.Length + 4];
                }

                grdBankReconc.ArrayDataSource = arrtemp;
                grdBankReconc.DataBind();

            }
        }

        /// <summary>
        /// Reacts only to the check box column, index 1. Checking a row moves focus to column 4 of
        /// that row. Unchecking clears the header check box, so it no longer claims that every row
        /// is checked.
        /// </summary>
        void grdBankReconc_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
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
            catch (Exception exc) { SetValidationMessage(true, exc.Message); }
        }

        /// <summary>
        /// Captures the entered cell and selects its row. The clearance date read here is the
        /// baseline that CellLeave compares an edited date against.
        /// </summary>
        void grdBankReconc_CellEnter(Object Sndr, FGrid.CellEnterEventArgs e)
        {
            iCurrentRowIndex = e.RowIndex;
            iCurrentColumnIndex = e.ColumnIndex;

            grdBankReconc.SelectRow(new int[] { iCurrentRowIndex });

            iCurrentColumnIndex = e.ColumnIndex;
            iCurrentDueDate = Convert.ToInt32(grdBankReconc.GetValue(e.RowIndex, "iDueDate"));
        }


        #endregion

        /// <summary>
        /// Sends the layout to the server for this screen type. Any non-blank reply text is an
        /// error, which is shown in the status bar and gives false, as does an exception. True
        /// tells the caller to reload the field list.
        /// </summary>
        bool SaveGridCustomization(GridCustomization[] arrGridCustomization)
        {
            try
            {
                SaveGridCustomization objGridCustomization = new SaveGridCustomization();
                objGridCustomization.ScreenTypeId = (int)m_objScreenTypeId;
                objGridCustomization.GridCustomization = arrGridCustomization;
                objGridCustomization.LogId = GlobalPref.LogId;
                objGridCustomization.Source = ActionSource.Save;

                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.SaveCustFields, objGridCustomization);

                string strErrorMsg = string.Empty;

                strErrorMsg = Convert.ToString(objOutput.ReturnData);

                if (strErrorMsg != null && strErrorMsg.Trim().Length > 0)
                {
                    SetValidationMessage(true, strErrorMsg);
                    return false;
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
        /// Batch save. Exceptions from PostBrsData are reported on the status bar.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PostBrsData();
            }
            catch (Exception objException) { SetValidationMessage(true, objException.Message); }
        }
        /// <summary>
        /// Formats the footer from the cached result. Each balance shows its absolute value,
        /// rounded with RoundingType.RoundDown to DecimalCount places and comma-separated, followed
        /// by Dr when negative and Cr otherwise. For example, an opening balance of -250 shows 250
        /// with the Dr suffix.
        /// </summary>
        void AssignFooterValues()
        {
            try
            {
                tbOpeningBalance.Text = RDCommon.InsertComma(FConvert.RoundOff(Math.Abs(Convert.ToDouble(objBankReconciliationDtls.OpeningBalance)), DecimalCount, RoundingType.RoundDown), DecimalCount, true) + ((objBankReconciliationDtls.OpeningBalance < 0) ? " Dr" : " Cr");
                tbOutDebits.Text = RDCommon.InsertComma(FConvert.RoundOff(Math.Abs(Convert.ToDouble(objBankReconciliationDtls.OutDebit)), DecimalCount, RoundingType.RoundDown), DecimalCount, true) + " Dr";
                tbOutCredits.Text = RDCommon.InsertComma(FConvert.RoundOff(Math.Abs(Convert.ToDouble(objBankReconciliationDtls.OutCredit)), DecimalCount, RoundingType.RoundDown), DecimalCount, true) + " Cr";
                // The counts cover every cached row with a positive debit or credit at the fixed
                // slots, whatever its status. The search handler instead counts pending rows only.
                tbDebitsCount.Text = (objBankReconciliationDtls.DataArray as object[][] != null) ? (objBankReconciliationDtls.DataArray as object[][]).Where(p => Convert.ToDecimal(p[iDrAmountIndex]) > 0).Count().ToString() : "";
                tbCreditsCount.Text = (objBankReconciliationDtls.DataArray as object[][] != null) ? (objBankReconciliationDtls.DataArray as object[][]).Where(p => Convert.ToDecimal(p[iCrAmountIndex]) > 0).Count().ToString() : "";

               tbBookBalance.Text = RDCommon.InsertComma(FConvert.RoundOff(Math.Abs(Convert.ToDouble(objBankReconciliationDtls.BookBalance)), DecimalCount, RoundingType.RoundDown), DecimalCount, true) + ((objBankReconciliationDtls.BookBalance < 0) ? " Dr" : " Cr");
                tbClearedBalance.Text = RDCommon.InsertComma(FConvert.RoundOff(Math.Abs(Convert.ToDouble(objBankReconciliationDtls.ClearedBalance)), DecimalCount, RoundingType.RoundDown), DecimalCount, true) + ((objBankReconciliationDtls.ClearedBalance < 0) ? " Dr" : "Cr");
                // Copying the cleared balance here gives changeFooterAmounts its starting point
                // for incremental adjustments.
                dClearedBal = objBankReconciliationDtls.ClearedBalance;
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message); return;
            }
        }

        /// <summary>
        /// Batch save of every checked row. The rows are converted by GetDataFromGrid, which also
        /// updates the cache, and sent in one SaveBRS call. Returns false when there is no grid
        /// data, nothing is checked or an exception occurs. Returns true after success, after a
        /// server error has been shown, and when conversion produced nothing.
        /// </summary>
        bool PostBrsData()
        {
            try
            {
                BankReconciliationDtls objBRS = new BankReconciliationDtls();


                if (grdBankReconc != null)
                {
                    object[][] objDataRows = grdBankReconc.ArrayDataSource;

                    if (objDataRows == null)
                        return false;

                    object[][] arrobjSelectedRows = objDataRows.Where(p => Convert.ToBoolean(p[GetIndexOfChecked()])).ToArray();

                    if (arrobjSelectedRows == null || (arrobjSelectedRows != null && arrobjSelectedRows.Length == 0))
                    {
                        return false;
                    }

                    // An empty conversion, which GetDataFromGrid returns on any failure, ends the
                    // save without a server call.
                    objBRS.BankReconciliationStruct = GetDataFromGrid(arrobjSelectedRows);
                    if (objBRS.BankReconciliationStruct == null || objBRS.BankReconciliationStruct.Length == 0)
                        return true;
                    m_bClearenceDtFocused = false;

                    objBRS.BRSUser = GlobalPref.UserName;
                    objBRS.LogId = GlobalPref.LogId;
                    objBRS.Source = ActionSource.Save;

                    Output objOS = new Output();

                    objOS = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.SaveBRS, objBRS);

                    string strErrorMsg = string.Empty;

                    strErrorMsg = Convert.ToString(objOS.ReturnData);

                    // Any non-empty reply is treated as error text and shown in a message box. The
                    // header check box is then left as it was.
                    if (strErrorMsg != null && strErrorMsg != null && strErrorMsg.Length > 0)
                    {
                        FMessageBox.Show(strErrorMsg, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return true;
                    }

                    SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgBRSSuccess").ToString());
                    chkHeader.IsChecked = false;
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
        /// These helpers resolve grid columns by name on each call, so they follow whatever layout
        /// the user chose. GetIndexOfBRS resolves the same check box column as GetIndexOfChecked.
        /// </summary>
        int GetIndexOfClearanceDate()
        {
            return grdBankReconc.GetColumnIndex("iDueDate");
        }

        int GetIndexOfTransaction()
        {
            return grdBankReconc.GetColumnIndex("iTransactionId");
        }

        int GetIndexOfChecked()
        {
            return grdBankReconc.GetColumnIndex("bSelectAll");
        }

        int GetIndexOfBRS()
        {
            return grdBankReconc.GetColumnIndex("bSelectAll");
        }

        /// <summary>
        /// Converts grid rows into save records: clearance date, checked flag, transaction id,
        /// voucher and cheque numbers, year, voucher type and status. It also writes each row's
        /// status text and clearance date into the cached row with the same transaction id, found
        /// through the fixed slots. If any step throws, for instance when no cached row has that
        /// id, the whole list is discarded and an empty array is returned, so nothing is saved.
        /// </summary>
        BankReconciliationStruct[] GetDataFromGrid(object[][] arrObjectArray)
        {
            List<BankReconciliationStruct> val = new List<BankReconciliationStruct>();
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

                    // The voucher type cell holds the picker's option object; its primary member
                    // is the numeric type id sent to the server.
                    objBankReconciliationStruct.VoucherType = Convert.ToString(((FGrid.OptionData)(arrObjectArray[i][grdBankReconc.GetColumnIndex("iVoucherType")])).objPrimaryMember);

                    // Status is 0 when the row shows the localized pending text and 1 for anything
                    // else, so the comparison depends on the current language's resource.
                    objBankReconciliationStruct.Status = Convert.ToString(arrObjectArray[i][grdBankReconc.GetColumnIndex("BRSStatus")]) == GlobalPref.GetResourceValueResx("BR_Pending").ToString() ? (byte)0 : (byte)1;
                    
                    val.Add(objBankReconciliationStruct);
                    ((object[][])objBankReconciliationDtls.DataArray).Where(p => p[iTransactionIdIndex].ToString() == objBankReconciliationStruct.TransactionId.ToString()).FirstOrDefault()[iBRSStatusIndex] = Convert.ToString(arrObjectArray[i][grdBankReconc.GetColumnIndex("BRSStatus")]);
                    ((object[][])objBankReconciliationDtls.DataArray).Where(p => p[iTransactionIdIndex].ToString() == objBankReconciliationStruct.TransactionId.ToString()).FirstOrDefault()[iClearanceDateIndex] = objBankReconciliationStruct.ClearenceDate;
                }
            }
            catch (Exception e)
            {
                val.Clear();
                SetValidationMessage(true, e.Message);
            }

            return val.ToArray();
        }

        #endregion

        #region Methods

        /// <summary>
        /// GetData. Checks that an account was chosen, sizes the page from the grid's height,
        /// builds the request for page 0 and runs the server call under a progress dialog. The work
        /// handler sends objBRSGet and stores the reply in objBankReconciliationDtls; the
        /// completion handler renders it.
        /// </summary>
        void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            if (ocCashOrbank.Text.Trim() == string.Empty)
            {
                SetValidationMessage(true, ((m_objScreenTypeId == ScreenTypeId.BankReconciliation) ? GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString() : GlobalPref.GetResourceValueResx("msgBRSNoCustAcc").ToString()));
                return;
            }
            // For example, a height of 600 with rows of 25 gives 24 − 3 = 21 rows per page.
            m_iTotalRecords = Convert.ToInt32(brdBRS.ActualHeight / grdBankReconc.RowHeight) - 3;

            if (ocCashOrbank.Text.Trim() == string.Empty)
            {
                SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString());
                return;
            }


            objBRSGet = new BRSGet();
            objBRSGet.SessionId = GlobalPref.SessionId;
            objBRSGet.ShowConsolidatedData = chkShowConsolidated.IsChecked.Value;
            if (ocCashOrbank.SelectedID > 0)
            {
                objBRSGet.CashOrbankCode = ocCashOrbank.SelectedID;
            }
            else
            {
                objBRSGet.CashOrbankCode = 0;
            }


            // Period option 1 sends 0 as the start date, so no lower bound is given; the other
            // known options send both pickers. An index outside 0–5 leaves both dates at 0.
            objBRSGet.DateOption = cmbDatePeriod.SelectedIndex;
            switch (cmbDatePeriod.SelectedIndex)
            {
                case 0:
                    objBRSGet.FromDate = dtpStartDate.Date;
                    objBRSGet.ToDate = dtpEndingDate.Date;
                    break;

                case 1:
                    objBRSGet.FromDate = 0;
                    objBRSGet.ToDate = dtpEndingDate.Date;
                    break;

                case 2:
                case 3:
                case 4:
                case 5:
                    objBRSGet.FromDate = dtpStartDate.Date;
                    objBRSGet.ToDate = dtpEndingDate.Date;
                    break;
            }

            // A start date after the end date is rejected before any server call. Equal dates are
            // allowed.
            if (objBRSGet.FromDate > objBRSGet.ToDate)
            {
                SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidStartDt").ToString());
                return;
            }

            // Index 0 leaves SelectionOrder at the request's default value.
            if (cmbSelectionOrder.SelectedIndex > 0)
            {
                objBRSGet.SelectionOrder = cmbSelectionOrder.SelectedIndex;
            }
            // The status and debit/credit codes come from each combo item's Tag, not its index.
            // The saved filter stores indices instead, and GetDefaultFilter restores those.
            objBRSGet.Status = (int)Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)cmbStatus.SelectedItem).Tag);
            objBRSGet.DebitCredit = Convert.ToByte(((System.Windows.Controls.ComboBoxItem)cmbCrDr.SelectedItem).Tag);
            if (m_arrAllFields != null && m_arrAllFields.Length != 0)
            {
                objBRSGet.GridCustomization = m_arrAllFields;
            }
            objBRSGet.PageNumber = 0;
            objBRSGet.RecordsCount = m_iTotalRecords;
            objBRSGet.ScreenTypeId = (int)m_objScreenTypeId;
            objBRSGet.UserId = GlobalPref.UserId;
            objBRSGet.LanguageId = GlobalPref.LanguageId;
            objBRSGet.AdvancedFilterString = m_strFilterString;
            objBRSGet.Source = ActionSource.Save;
            objBRSGet.LogId = GlobalPref.LogId;
            if (m_arrAdvFilterQuery != null)
            {
                objBRSGet.AdvanceFilterQuery = m_arrAdvFilterQuery.ToList();
            }

            objInitialiazingProgress = new ucProgressControl();

            objInitialiazingProgress = new ucProgressControl();
            objInitialiazingProgress.Title = "Please wait";
            objInitialiazingProgress.Type = ProgressType.DisplayWithProgress;
            objInitialiazingProgress.DialogType = true;
            objInitialiazingProgress.DiapatcherProp = DispatcherPriority.Normal;
            objInitialiazingProgress.PlacementTarget = this;
            // The handlers are attached before StartProgress, so the work and completion events
            // are not missed.
            objInitialiazingProgress.OnProgressWork += new FProgress(ObjInitialiazingProgress_OnProgressWork);
            objInitialiazingProgress.OnUpdateProgress += new FUpdateProgress(ObjInitialiazingProgress_OnUpdateProgress);
            objInitialiazingProgress.OnProgressComplated += new FProgress(ObjInitialiazingProgress_OnProgressComplated);
            objInitialiazingProgress.StartProgress();
        }

        /// <summary>
        /// Runs after the work handler. Shows the server's error if one came back; otherwise
        /// renders the result the same way GetBRS does, then saves the filter and refreshes the
        /// footer. Only loads started through btnGetData_Click, including those from the advanced
        /// filter, are remembered by SaveFilterToXml.
        /// </summary>
        private void ObjInitialiazingProgress_OnProgressComplated(object sender, EventArgs e)
        {
            try
            {
                Output objOutput = new Output();
                if (objBankReconciliationDtls != null && objBankReconciliationDtls.ErrorMessege != null && objBankReconciliationDtls.ErrorMessege.Trim().Length > 0)
                {
                    SetValidationMessage(true, objBankReconciliationDtls.ErrorMessege);
                    return;
                }

                if (objBankReconciliationDtls != null && objBankReconciliationDtls.DataArray as object[][] != null && (objBankReconciliationDtls.DataArray as object[][]).Length != 0)
                {
                    // Rows without a clearance date (0) take their voucher date from the Date
                    // slot, while rows that have a date keep it. The loop runs only when at least
                    // one row has 0.
                    if ((objBankReconciliationDtls.DataArray as object[][]).Where(varArray => Convert.ToInt32(varArray[iClearanceDateIndex]) == 0).Count() > 0)
                    {
                        for (int iCount = 0; iCount < (objBankReconciliationDtls.DataArray as object[][]).Count(); iCount++)
                        {
                            (objBankReconciliationDtls.DataArray as object[][])[iCount][iClearanceDateIndex] = Convert.ToInt64(((object[][])objBankReconciliationDtls.DataArray)[iCount][iClearanceDateIndex]) == 0 ? ((object[][])objBankReconciliationDtls.DataArray)[iCount][iDateIndex] : (objBankReconciliationDtls.DataArray as object[][])[iCount][iClearanceDateIndex];
                        }
                    }

                    m_iDecimalsOfTransCurr = objBankReconciliationDtls.NoOfDecimalsinTransCurrency;
                    m_iNoOfDecimalsinLocalCurr = objBankReconciliationDtls.NoOfDecimalsinLocalCurrency;
                    // Rebuilding the columns binds a placeholder row, and the result array then
                    // replaces it as the data source.
                    grdBankReconc.Columns.Clear();
                    grdBankReconc.ArrayDataSource = null;

                    CreateGridColumns();
                    grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;

                    if (m_iTotalRecords > 0)
                    {
                        // Integer division: 50 records at 21 per page gives 50 / 21 = 2, plus 1,
                        // so 3 pages.
                        pnBRS.TotalPage = Convert.ToUInt32((objBankReconciliationDtls.TotalRecords / m_iTotalRecords) + 1);
                    }
                    else
                    {
                        pnBRS.TotalPage = 1;
                    }
                }
                else
                {
                    // With no data the status bar says so, and whatever array came back, possibly
                    // empty or null, is still bound.
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoData").ToString());
                    if (objBankReconciliationDtls != null)
                    {
                        grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;
                    }
                }

                grdBankReconc.DataBind();

                // The customize entry is offered again on the context menu after each load.
                grdBankReconc.AddMoreMenu(GlobalPref.GetResourceValueResx("BR_CustomizeColumns").ToString(), "");



                // Each voucher type in the result is removed from its menu by name and then
                // re-added, so repeated loads do not list it twice. The mask keeps bits 8–15 of
                // the type (65280 is 0xFF00), and 4608 equals 0x1200, the value
                // LoadBRSVoucherTypes pairs with "Receipts". Every other type goes to the payment
                // menu.
                if (objBankReconciliationDtls.objBRSVoucherType != null)
                {
                    for (int i = 0; i < objBankReconciliationDtls.objBRSVoucherType.Length; i++)
                    {
                        if (((objBankReconciliationDtls.objBRSVoucherType[i].iVoucherType & 65280)) == 4608) //Receipt vouchers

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

                // For a closed company, the closing limit is one less than the accounting date of
                // the company with the next id, read through its company code.
                if (objBankReconciliationDtls.IsCompanyClosed)
                {
                    string sCompCode = FConvert.CompanyCodeFromId(GlobalPref.CompId + 1);
                    objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetAccDateFromCCode, sCompCode);
                    m_iCompanyClosingDate = Convert.ToInt32(objOutput.ReturnData);
                    m_iCompanyClosingDate--;
                }

                // Saving happens only after rendering, so a load that fails with a server error
                // leaves the previous saved filter in place.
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
                catch (Exception ex) { SetValidationMessage(true, ex.Message); }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void ObjInitialiazingProgress_OnUpdateProgress(int ProgressPercent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Sends the request prepared in btnGetData_Click and stores the reply. It does no UI work,
        /// which is left to the completion handler. On an exception a message box is shown and the
        /// previous result stays cached, so the completion handler renders that previous result
        /// again.
        /// </summary>
        private void ObjInitialiazingProgress_OnProgressWork(object sender, EventArgs e)
        {
            try
            {


                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetBRS, objBRSGet, GlobalPref.LanguageId);
                objBankReconciliationDtls = (BankReconciliationDtls)objOutput.ReturnData;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Remembers the filter in BRSFilterFields_&lt;company id&gt;.xml in the user's temp
        /// folder. The saved start date is always the accounting date, not the picker's value, and
        /// both date flags are stored as true.
        /// </summary>
        void SaveFilterToXml()
        {
            try
            {
                string sErrMsg = string.Empty;

                global::Focus.Synchronization.DataStructs.SyncCommon objSyncCommon = new global::Focus.Synchronization.DataStructs.SyncCommon();

                BRSFilterFields objBRSFilter = new BRSFilterFields();

                objBRSFilter.Status = cmbStatus.SelectedIndex;
                objBRSFilter.DebitCredit = (byte)cmbCrDr.SelectedIndex;
                objBRSFilter.StartDate = GlobalPref.AccountingDate;
                objBRSFilter.EndDate = dtpEndingDate.Date;
                objBRSFilter.IsStartDateChecked = true;
                objBRSFilter.IsEndDateChecked = true;
                objBRSFilter.SortOrder = cmbSelectionOrder.SelectedIndex;
                objBRSFilter.IsConsolidated = chkShowConsolidated.IsChecked.Value;
                objBRSFilter.iCompanyId = GlobalPref.CompId;
                objBRSFilter.DatePeriod = (byte)cmbDatePeriod.SelectedIndex;
                // Write errors returned through sErrMsg, and any exception, are ignored.
                objSyncCommon.WriteToXML<BRSFilterFields>(objBRSFilter, System.IO.Path.GetTempPath() + "BRSFilterFields_" + GlobalPref.CompId + ".xml", ref sErrMsg);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Restores the filter saved by SaveFilterToXml. Setting the period first lets its change
        /// handler compute the dates; for period 0 the saved dates then overwrite them. A null
        /// deserialization result skips the restore, and every exception is ignored.
        /// </summary>
        void GetDefaultFilter()
        {
            try
            {
                BRSFilterFields objBRSFilter = new BRSFilterFields();
                string sErrMsg = string.Empty;

                global::Focus.Synchronization.DataStructs.SyncCommon objSyncCommon = new global::Focus.Synchronization.DataStructs.SyncCommon();
                objBRSFilter = objSyncCommon.XMLDeserializer<BRSFilterFields>(System.IO.Path.GetTempPath() + "BRSFilterFields_" + GlobalPref.CompId + ".xml", ref sErrMsg);
                if (objBRSFilter != null)
                {
                    // For period 0 the saved start date is the accounting date, because
                    // SaveFilterToXml always stores that value.
                    cmbDatePeriod.SelectedIndex = objBRSFilter.DatePeriod;

                    if (objBRSFilter.DatePeriod == 0)
                    {
                        dtpStartDate.Date = objBRSFilter.StartDate;
                        dtpEndingDate.Date = objBRSFilter.EndDate;
                    }

                    cmbSelectionOrder.SelectedIndex = objBRSFilter.SortOrder;
                    cmbStatus.SelectedIndex = objBRSFilter.Status;
                    cmbCrDr.SelectedIndex = objBRSFilter.DebitCredit;
                    chkShowConsolidated.IsChecked = objBRSFilter.IsConsolidated;
                }
                // Data is loaded only when an account is already chosen; a fresh screen usually
                // stops here.
                if (ocCashOrbank.Text.Trim() == string.Empty)
                {
                    return;
                }
                GetBRS(0);
                if (objBankReconciliationDtls != null)
                {
                    AssignFooterValues();
                    CalDiffereceAndColor();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Synchronous load of one page, used on startup, after customization and on page change.
        /// Builds the same request as btnGetData_Click but with the given page number and the
        /// current page size, then renders the reply as the completion handler does, without saving
        /// the filter. Returns false for no account, a start date after the end date, a server
        /// error, an exception or an empty result, and true otherwise.
        /// </summary>
        bool GetBRS(int iSeqNo)
        {
            if (ocCashOrbank.Text.Trim() == string.Empty)
            {
                SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString());
                return false;
            }

            bool bstatus = true;
            try
            {
                objBRSGet = new BRSGet();
                objBRSGet.SessionId = GlobalPref.SessionId;
                objBRSGet.ShowConsolidatedData = chkShowConsolidated.IsChecked.Value;
                if (ocCashOrbank.SelectedID > 0)
                {
                    objBRSGet.CashOrbankCode = ocCashOrbank.SelectedID;
                }
                else
                {
                    objBRSGet.CashOrbankCode = 0;
                }
                objBRSGet.DateOption = cmbDatePeriod.SelectedIndex;


                switch (cmbDatePeriod.SelectedIndex)
                {
                    case 0:
                        objBRSGet.FromDate = dtpStartDate.Date;
                        objBRSGet.ToDate = dtpEndingDate.Date;
                        break;

                    case 1:
                        objBRSGet.FromDate = 0;
                        objBRSGet.ToDate = dtpEndingDate.Date;
                        break;

                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        objBRSGet.FromDate = dtpStartDate.Date;
                        objBRSGet.ToDate = dtpEndingDate.Date;
                        break;
                }

                if (objBRSGet.FromDate > objBRSGet.ToDate)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidStartDt").ToString());
                    return false;
                }

                if (cmbSelectionOrder.SelectedIndex > 0)
                {
                    objBRSGet.SelectionOrder = cmbSelectionOrder.SelectedIndex;
                }
                objBRSGet.Status = (int)Convert.ToInt16(((System.Windows.Controls.ComboBoxItem)cmbStatus.SelectedItem).Tag);
                objBRSGet.DebitCredit = Convert.ToByte(((System.Windows.Controls.ComboBoxItem)cmbCrDr.SelectedItem).Tag);

                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    objBRSGet.GridCustomization = m_arrAllFields;
                }
                // The page number is passed through as given: 0 from startup and customization,
                // CurrentPage + 1 from the page navigator.
                objBRSGet.PageNumber = iSeqNo;
                objBRSGet.RecordsCount = m_iTotalRecords;
                objBRSGet.ScreenTypeId = (int)m_objScreenTypeId;
                objBRSGet.UserId = GlobalPref.UserId;
                objBRSGet.LanguageId = GlobalPref.LanguageId;
                objBRSGet.AdvancedFilterString = m_strFilterString;
                objBRSGet.Source = ActionSource.Save;
                objBRSGet.LogId = GlobalPref.LogId;
                if (m_arrAdvFilterQuery != null)
                {
                    objBRSGet.AdvanceFilterQuery = m_arrAdvFilterQuery.ToList();
                }

                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetBRS, objBRSGet, GlobalPref.LanguageId);
                objBankReconciliationDtls = (BankReconciliationDtls)objOutput.ReturnData;

                if (objBankReconciliationDtls != null && objBankReconciliationDtls.ErrorMessege != null && objBankReconciliationDtls.ErrorMessege.Trim().Length > 0)
                {
                    SetValidationMessage(true, objBankReconciliationDtls.ErrorMessege);
                    return false;
                }

                // From here to the end of rendering the steps mirror the completion handler, so a
                // change to one of them usually belongs in both.
                if (objBankReconciliationDtls != null && objBankReconciliationDtls.DataArray as object[][] != null && (objBankReconciliationDtls.DataArray as object[][]).Length != 0)
                {
                    if ((objBankReconciliationDtls.DataArray as object[][]).Where(varArray => Convert.ToInt32(varArray[iClearanceDateIndex]) == 0).Count() > 0)
                    {
                        for (int iCount = 0; iCount < (objBankReconciliationDtls.DataArray as object[][]).Count(); iCount++)
                        {
                            (objBankReconciliationDtls.DataArray as object[][])[iCount][iClearanceDateIndex] = Convert.ToInt64(((object[][])objBankReconciliationDtls.DataArray)[iCount][iClearanceDateIndex]) == 0 ? ((object[][])objBankReconciliationDtls.DataArray)[iCount][iDateIndex] : (objBankReconciliationDtls.DataArray as object[][])[iCount][iClearanceDateIndex];
                        }
                    }

                    m_iDecimalsOfTransCurr = objBankReconciliationDtls.NoOfDecimalsinTransCurrency;
                    m_iNoOfDecimalsinLocalCurr = objBankReconciliationDtls.NoOfDecimalsinLocalCurrency;
                    grdBankReconc.Columns.Clear();
                    grdBankReconc.ArrayDataSource = null;

                    CreateGridColumns();
                    grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;

                    if (m_iTotalRecords > 0)
                    {
                        pnBRS.TotalPage = Convert.ToUInt32((objBankReconciliationDtls.TotalRecords / m_iTotalRecords) + 1);
                    }
                    else
                    {
                        pnBRS.TotalPage = 1;
                    }
                }
                else
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBRSNoData").ToString());
                    if (objBankReconciliationDtls != null)
                    {
                        grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;
                        bstatus = false;
                    }
                }

                grdBankReconc.DataBind();

                grdBankReconc.AddMoreMenu(GlobalPref.GetResourceValueResx("BR_CustomizeColumns").ToString(), "");



                if (objBankReconciliationDtls.objBRSVoucherType != null)
                {
                    for (int i = 0; i < objBankReconciliationDtls.objBRSVoucherType.Length; i++)
                    {
                        if (((objBankReconciliationDtls.objBRSVoucherType[i].iVoucherType & 65280)) == 4608) //Receipt vouchers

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

                if (objBankReconciliationDtls.IsCompanyClosed)
                {
                    string sCompCode = FConvert.CompanyCodeFromId(GlobalPref.CompId + 1);
                    objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetAccDateFromCCode, sCompCode);
                    m_iCompanyClosingDate = Convert.ToInt32(objOutput.ReturnData);
                    m_iCompanyClosingDate--;
                }
            }
            catch (Exception objException)
            {
                SetValidationMessage(true, objException.Message);
                return false;
            }
            return bstatus;
        }

        #endregion

        /// <summary>
        /// Select-all button. Writes the sender check box's state, as "True" or "False", into slot
        /// 1 of every row and rebinds. Does nothing for an empty grid, or when the first row has no
        /// transaction id, as with the placeholder row.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {

            object[][] objDataRows = grdBankReconc.ArrayDataSource;

            if (objDataRows == null || (objDataRows != null && objDataRows.Length == 0))
                return;

            if (grdBankReconc.GetText(0, grdBankReconc.GetColumnIndex("iTransactionId")) == null)
                return;

            // Select changes each row in place and returns the same row objects, so the cached
            // rows bound to the grid are marked too.
            grdBankReconc.ArrayDataSource=objDataRows.Select(p => { p[1] =  (sender as System.Windows.Controls.CheckBox).IsChecked.ToString(); return p; }).ToArray();

            grdBankReconc.DataBind();
        }

        /// <summary>
        /// Unchecks every row by writing "False" into slot 1. The placeholder row is included.
        /// </summary>
        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            object[][] objDataRows = grdBankReconc.ArrayDataSource;

            if (objDataRows == null || (objDataRows != null && objDataRows.Length == 0))
                return;

            for (int iCount = 0; iCount < objDataRows.Length; iCount++)
            {
                objDataRows[iCount][1] = "False";
            }

            grdBankReconc.ArrayDataSource = objDataRows;
            grdBankReconc.DataBind();
        }

        /// <summary>
        /// Resets filters, footer and grid. The placeholder row is built with N + 4 slots, the
        /// same width used by CreateGridColumns.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ocCashOrbank.SelectedID = -1;
                cmbDatePeriod.SelectedIndex = 0;
                dtpStartDate.Date =  GlobalPref.AccountingDate;
                dtpEndingDate.Date = new Date().GetToday(GlobalPref.CalenderType).Value;
                cmbSelectionOrder.SelectedIndex = 0;
                cmbStatus.SelectedIndex = 0;

                // The footer texts are reset to the "amount Dr/Cr" format that changeFooterAmounts
                // and CalDiffereceAndColor parse.
                tbClearedBalance.Text = "0.00 Cr";
                tbOpeningBalance.Text = "0.00 Cr";
                tbOutCredits.Text = "0.00 Cr";
                tbOutDebits.Text = "0.00 Dr";
                tbOpeningBalance.Text = "0.00 Cr";
                tbDebitsCount.Text = "0";
                tbCreditsCount.Text = "0";
                tbDifference.Text = "0.00";
                tbBookBalance.Text = "0.00 Cr";
                chkHeader.IsChecked = false;
                chkShowConsolidated.IsChecked = false;

                GridCustomization[] arrGridCustomization = m_arrAllFields.Where(p => p.Exist).ToArray();
                ocCashOrbank.Text = string.Empty;
                ocCashOrbank.SelectedID = -1;
                cmbCrDr.SelectedIndex = 0;
             
                object[][] arrtemp = new object[1][];
                for (int i = 0; i < 1; i++)
                {
                    arrtemp[i] = new object[arrGridCustomization.Length + 4];
                }
                grdBankReconc.ArrayDataSource = arrtemp;
                grdBankReconc.DataBind();
                // A fresh result object empties the cache, so search and sort return early until
                // the next load.
                objBankReconciliationDtls = new BankReconciliationDtls();
                txtFSearch.Text = "";
                m_strFilterString = string.Empty;
                m_arrAdvFilterQuery = null;
            }
            catch (Exception objException) { FMessageBox.Show(objException.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error); return; }
        }

        /// <summary>
        /// Routes messages to the application's status bar with an error or success icon. The same
        /// text is passed as both message and detail.
        /// </summary>
        void SetValidationMessage(bool bIsError, string strMsg)
        {
            if (bIsError)
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, strMsg, strMsg);
        }

        /// <summary>
        /// Header check box. Works like select all, but without the placeholder check, so every
        /// row, the placeholder included, takes the state.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                object[][] objDataRows = grdBankReconc.ArrayDataSource;

                if (objDataRows == null || (objDataRows != null && objDataRows.Length == 0))
                    return;

                string strValue = string.Empty;

                strValue = ((System.Windows.Controls.CheckBox)sender).IsChecked == true ? "True" : "False";

                grdBankReconc.ArrayDataSource = objDataRows.Select(p => { p[1] = strValue; return p; }).ToArray();

                grdBankReconc.DataBind();
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }
        }

        /// <summary>
        /// A page change recomputes the page size from the current height, in case the window was
        /// resized, and requests CurrentPage + 1.
        /// </summary>
        private void pnBRS_PageChanged(object sender, FPageNavigation.PageChangedEventArgs e)
        {
            try
            {
                m_iTotalRecords = Convert.ToInt32(brdBRS.ActualHeight / grdBankReconc.RowHeight) - 3;

                GetBRS(Convert.ToInt32(e.CurrentPage) + 1);
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }
        }

        private void hyAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DesignMasterLayout objBookMaster = new DesignMasterLayout(1, false);
                objBookMaster.ShowDialog();
            }
            catch (Exception objException) { SetValidationMessage(true, objException.Message); }
        }

        /// <summary>
        /// Backtrack: opens the voucher of the first selected row in a popup. Rows from another
        /// year are refused. The user's menu permissions, kept in
        /// Application.Current.Properties["Menu"], must hold an entry with action ids for the row's
        /// voucher type; otherwise a no-permission message is shown. An id of 0 or less does
        /// nothing.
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

                int iTransactionIdColumnIndex = grdBankReconc.GetColumnIndex("iTransactionId");

                if (grdBankReconc.GetText(iIndex, iTransactionIdColumnIndex) == null)
                    return;

                // A row's YearId must equal the current company's year id; vouchers from other
                // years cannot be opened from here.
                if (Convert.ToInt32(grdBankReconc.GetText(iIndex, grdBankReconc.GetColumnIndex("YearId"))) != FConvert.GetYearId(GlobalPref.CompId))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgBackTrackError").ToString());
                    return;
                }

                // A transaction id list such as "11,12", produced by cheque consolidation, opens
                // only its first id, 11.
                long transId = Convert.ToInt64(grdBankReconc.GetText(iIndex, iTransactionIdColumnIndex).ToString().Split(',').ToArray()[0]);
                if (transId > 0)
                {
                    int iVoucherTypeColumnIdex = grdBankReconc.GetColumnIndex("iVoucherType");
                    // The voucher type is read as the picker's stored value and matched against
                    // the TypeId of each permission entry.
                    DetailedMenuPermission objPermissionDetails = ((DetailedMenuPermission[])(Application.Current.Properties["Menu"])).Where(p => p.TypeId == Convert.ToInt32(grdBankReconc.GetValue(iIndex, iVoucherTypeColumnIdex))).FirstOrDefault();
                    if (objPermissionDetails != null && objPermissionDetails.ActionId != null)
                    {
                        await new wndVoucherPopup().LoadDocAsync(0, transId, LoadTransactionBy.TransactionID, objPermissionDetails.ActionId);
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

        private void gdBankReconciliation_Loaded(object sender, RoutedEventArgs e)
        {
            ocCashOrbank.Focus();
        }


        /// <summary>
        /// Raise receipt. Creates a new transaction dated today, entered by the current user, of
        /// the voucher type stored in the clicked menu item's Tag, with one body line whose Book is
        /// the selected account and Code is 0. The entry window opens only when the user has a
        /// permission entry with action ids for that type; otherwise nothing happens.
        /// </summary>
        private void btnRaiseReceipt_ActionMenuItemClick(object sender, RoutedEventArgs e)
        {
            Transaction objFTransaction = new Transaction();
            objFTransaction.Header.Date = Date.DateToInt(DateTime.Now);
            objFTransaction.Header.EnteredBy = GlobalPref.UserId;
            objFTransaction.Header.VoucherType = (((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as ActionMenuStruct).iMenu;

            List<TransBody> lstBodyData = new List<TransBody>();
            TransBody objBodyData = new TransBody();
            objBodyData.Book = ocCashOrbank.SelectedID;
            objBodyData.Code = 0;

            lstBodyData.Add(objBodyData);
            objFTransaction.BodyData = lstBodyData.ToArray();

            DetailedMenuPermission objPermissionDetails = ((DetailedMenuPermission[])(Application.Current.Properties["Menu"])).Where(p => p.TypeId == objFTransaction.Header.VoucherType).FirstOrDefault();
            if (objPermissionDetails != null && objPermissionDetails.ActionId != null)
            {
                FPopupWindow wndMain = new FPopupWindow();
                wndTransactions wReceipt = new wndTransactions(objFTransaction);
                wndMain.Content = wReceipt;
                wndMain.ShowDialog();
            }
        }

        /// <summary>
        /// Raise payment. Takes the same steps as the receipt handler, with the voucher type coming
        /// from the payment menu item's Tag.
        /// </summary>
        private void btnRaisePayment_ActionMenuItemClick(object sender, RoutedEventArgs e)
        {
            Transaction objFTransaction = new Transaction();
            objFTransaction.Header.Date = Date.DateToInt(DateTime.Now);
            objFTransaction.Header.EnteredBy = GlobalPref.UserId;
            objFTransaction.Header.VoucherType = (((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as ActionMenuStruct).iMenu;

            List<TransBody> lstBodyData = new List<TransBody>();
            TransBody objBodyData = new TransBody();
            objBodyData.Book = ocCashOrbank.SelectedID;
            objBodyData.Code = 0;

            lstBodyData.Add(objBodyData);
            objFTransaction.BodyData = lstBodyData.ToArray();

            DetailedMenuPermission objPermission = ((DetailedMenuPermission[])(Application.Current.Properties["Menu"])).Where(p => p.TypeId == objFTransaction.Header.VoucherType).FirstOrDefault();
            if (objPermission != null && objPermission.ActionId != null)
            {
                FPopupWindow wndMain = new FPopupWindow();
                wndTransactions wReceipt = new wndTransactions(objFTransaction);
                wndMain.Content = wReceipt;
                wndMain.ShowDialog();
            }
        }

        /// <summary>
        /// Client-side text search over the cached result, matching a row when any cell contains
        /// the text (case-sensitive). The outstanding totals and counts consider only rows whose
        /// status is the localized pending text. An empty search shows every row. A null cell is
        /// treated as empty text.
        /// </summary>
        private void txtFSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            List<Object[]> arrTemp = new List<object[]>();
            if (objBankReconciliationDtls.DataArray as object[][] == null) return;
            foreach (object[] objarray in objBankReconciliationDtls.DataArray as object[][])
            {
                for (int i = 0; i < objarray.Length; i++)
                {
                    if (Convert.ToString(objarray[i]).Contains(txtFSearch.Text))
                    {
                        arrTemp.Add(objarray);
                        break;
                    }
                }
            }

            grdBankReconc.ArrayDataSource = arrTemp.ToArray();

            grdBankReconc.DataBind();

            if (arrTemp.Count > 0)
            {
                string strPending = GlobalPref.GetResourceValueResx("BR_Pending").ToString();
                // Pending rows are found by the status text at the fixed status slot. The cache is
                // updated after each saved toggle, so rows changed in this session count with
                // their new status.
                List<Object[]> arrPending = arrTemp.Where(p => p[iBRSStatusIndex].ToString() == strPending).ToList();
                tbOutDebits.Text = RDCommon.InsertComma(Convert.ToDouble(arrPending.Sum(p => Convert.ToDecimal(p[iDrAmountIndex]))), DecimalCount, true) + "Dr";
                tbOutCredits.Text = RDCommon.InsertComma(Convert.ToDouble(arrPending.Sum(p => Convert.ToDecimal(p[iCrAmountIndex]))), DecimalCount, true) + "Cr";

                tbDebitsCount.Text = Convert.ToDecimal(arrPending.Count(p => Convert.ToDecimal(p[iDrAmountIndex]) > 0)).ToString();
                tbCreditsCount.Text = Convert.ToDecimal(arrPending.Count(p => Convert.ToDecimal(p[iCrAmountIndex]) > 0)).ToString();
            }
            else
            {
                tbOutDebits.Text = "0.00 Dr";
                tbOutCredits.Text = "0.00 Cr";
                tbCreditsCount.Text = "0";
                tbDebitsCount.Text = "0";
            }

        }

        /// <summary>
        /// When the header date box is checked, losing focus stamps its date into the clearance
        /// column of every row that shows the pending text; cleared rows keep their dates. Nothing
        /// is saved here: the dates reach the server through a later batch save or status toggle.
        /// </summary>
        private void dtpClearanceDate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dtpClearanceDate.IsChecked)
                {
                    for (int i = 0; i < grdBankReconc.GridRows; i++)
                    {
                        if (Convert.ToString(grdBankReconc.GetText(i, "BRSStatus")) == GlobalPref.GetResourceValueResx("BR_Pending").ToString())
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
        /// Shared by both save-mode radio buttons. Immediate mode disables Save, because each
        /// toggle is stored at once; batch mode enables it only with Save permission.
        /// </summary>
        private void rdoSaveImmediate_Click(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).Name == "rdoSaveImmediate")
            {
                btnSave.IsEnabled = false;

            }
            else
            {
                btnSave.IsEnabled = LoadActions(MenuActions.Save);
            }
        }

        /// <summary>
        /// Space toggles the current row's status after these checks, in order: Save permission;
        /// Edit permission to reopen a cleared row; the clearance-date cell is not current, so
        /// Space can be typed there; a selection exists; the clearance date is not before the
        /// voucher date; a future date is reset to today and rejected; a closed company's closing
        /// limit is not passed; a cleared row from another year may be reopened only if
        /// transferred. ChangeStatus then flips the row and ImmediateSave stores it in immediate
        /// mode.
        /// </summary>
        private void grdBankReconc_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                if (!LoadActions(MenuActions.Save))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString() + " " + Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));
                    return;
                }
                if (Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("BRSStatus"))) == GlobalPref.GetResourceValueResx("BR_Cleared").ToString())
                {
                    if (!LoadActions(MenuActions.Edit))
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString() + " " + Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));
                        return;
                    }
                }
                // Returning here leaves Space to the date editor instead of toggling the row.
                if (iCurrentColumnIndex == grdBankReconc.GetColumnIndex("iDueDate"))
                    return;
                if (grdBankReconc.SelectedRowIndex == null)
                    return;

                if (Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "iDueDate")) < Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "Date")))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidDt").ToString() + " " + Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));
                    return;
                }
                if (Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "iDueDate")) > Date.DateToInt(DateTime.Today))
                {
                    grdBankReconc.SetCellText(iCurrentRowIndex, "iDueDate", Date.DateToInt(DateTime.Today));
                    SetValidationMessage(true,GlobalPref.GetResourceValueResx("msgInvalidClearanceDate").ToString());
                    return;
                }

                // The closing limit applies only when the last loaded result reports a closed
                // company; otherwise any date up to today passes.
                if (objBankReconciliationDtls.IsCompanyClosed)
                {
                    if (Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "iDueDate")) > m_iCompanyClosingDate)
                    {
                        SetValidationMessage(true,"Clearence date cannot be greater that Company closing date.");
                        return;
                    }
                }
                int iRowYearId = Convert.ToInt32(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("YearId")));
                int iIsTransffered = Convert.ToInt32(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("IsTransferedVoucher")));
                // Reopening a cleared row from another year is refused unless IsTransferedVoucher
                // is non-zero. A pending row from another year may still be cleared.
                if (iRowYearId != FConvert.GetYearId(GlobalPref.CompId) && Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("BRSStatus"))) == GlobalPref.GetResourceValueResx("BR_Cleared").ToString() && iIsTransffered == 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidToggle"));
                    return;
                }
                ChangeStatus();
                ImmediateSave(iCurrentRowIndex);
            }
        }

        /// <summary>
        /// Saves one row at once, only in immediate mode, skipping rows with an empty transaction
        /// id such as the placeholder. The status is read after ChangeStatus has flipped it, so a
        /// pending row that was just cleared is sent as 1. The cached result object itself carries
        /// the request. On a server error the message is shown and the cache is left unchanged,
        /// although the grid already shows the new status.
        /// </summary>
        private void ImmediateSave(int iRowIndex)
        {
            try
            {
                if (rdoSaveImmediate.IsChecked == true)
                {
                    if (Convert.ToString(grdBankReconc.GetText(iRowIndex, GetIndexOfTransaction())) == "")
                        return;
                    List<BankReconciliationStruct> val1 = new List<BankReconciliationStruct>();
                    BankReconciliationStruct objBankReconciliationStruct = new BankReconciliationStruct();
                    objBankReconciliationStruct.ClearenceDate = Convert.ToInt32(grdBankReconc.GetValue(iRowIndex, GetIndexOfClearanceDate()));

                    objBankReconciliationStruct.IsChecked = Convert.ToBoolean(grdBankReconc.GetText(iRowIndex, GetIndexOfChecked()));

                    objBankReconciliationStruct.TransactionId = Convert.ToString((grdBankReconc.GetText(iRowIndex, GetIndexOfTransaction())));

                    objBankReconciliationStruct.VoucherNo = Convert.ToString((grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));

                    objBankReconciliationStruct.ChequeNo = Convert.ToString((grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("sChequeNo"))));

                    objBankReconciliationStruct.YearId = Convert.ToInt32(grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("YearId")));

                    objBankReconciliationStruct.Status = Convert.ToString(grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("BRSStatus"))) == GlobalPref.GetResourceValueResx("BR_Pending").ToString() ? (byte)0 : (byte)1;

                    // The voucher type is read through GetValue here, whereas GetDataFromGrid
                    // unwraps the picker's option object.
                    objBankReconciliationStruct.VoucherType = Convert.ToString(grdBankReconc.GetValue(iRowIndex, grdBankReconc.GetColumnIndex("iVoucherType")));

                    val1.Add(objBankReconciliationStruct);

                    objBankReconciliationDtls.BankReconciliationStruct = val1.ToArray();
                    objBankReconciliationDtls.BRSUser = GlobalPref.UserName;
                    objBankReconciliationDtls.LogId = GlobalPref.LogId;
                    objBankReconciliationDtls.Source = ActionSource.Save;

                    Output objOS = new Output();
                    objOS = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.SaveBRS, objBankReconciliationDtls);

                    string strErrorMsg = string.Empty;
                    strErrorMsg = Convert.ToString(objOS.ReturnData);
                    if (strErrorMsg != null && strErrorMsg != null && strErrorMsg.Length > 0)
                    {
                        FMessageBox.Show(strErrorMsg.ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Only after the server accepts the change does the cached row with the same
                    // id take the new status and date, so search and sort keep showing it.
                    object[] objData = (from varArr in (object[][])objBankReconciliationDtls.DataArray where varArr[iTransactionIdIndex].ToString() == objBankReconciliationStruct.TransactionId.ToString() select varArr).FirstOrDefault();
                    objData[iBRSStatusIndex] = Convert.ToString(grdBankReconc.GetText(iRowIndex, grdBankReconc.GetColumnIndex("BRSStatus")));
                    objData[iClearanceDateIndex] = objBankReconciliationStruct.ClearenceDate;

                    SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgBRSSuccess").ToString());
                    chkHeader.IsChecked = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Flips the first selected row. Pending to cleared: checks the row, focuses its clearance
        /// date so it can be adjusted, and takes its amounts out of the outstanding totals. Cleared
        /// to pending: checks the row too and adds the amounts back. Because both directions check
        /// the row, a later batch save picks up every toggled row. Nothing happens without a
        /// selection.
        /// </summary>
        void ChangeStatus()
        {
           
            if (grdBankReconc.SelectedRowIndex == null)
                return;
            iCurrentRowIndex = grdBankReconc.SelectedRowIndex[0];

            if (Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, "BRSStatus")) == GlobalPref.GetResourceValueResx("BR_Pending").ToString())
            {
                grdBankReconc.SetCellText(iCurrentRowIndex, GetIndexOfChecked(), true, true);
                grdBankReconc.SetCellText(iCurrentRowIndex, "BRSStatus", GlobalPref.GetResourceValueResx("BR_Cleared").ToString());
                grdBankReconc.FocusCell(iCurrentRowIndex, grdBankReconc.GetColumnIndex("iDueDate"));
                grdBankReconc.CellSelection = true;

                changeFooterAmounts(true);
                iCurrentColumnIndex = 8;
            }
            else
            {
                grdBankReconc.SetCellText(iCurrentRowIndex, GetIndexOfChecked(), true, true);
                grdBankReconc.SetCellText(iCurrentRowIndex, "BRSStatus", GlobalPref.GetResourceValueResx("BR_Pending").ToString());
                changeFooterAmounts(false);
            }
        }

        /// <summary>
        /// Adjusts the footer incrementally rather than reloading. Clearing a row takes its amounts
        /// out of the outstanding totals; reopening adds them back. The cleared balance
        /// is signed: credits add and debits subtract. For example, a balance of 500 with a 200
        /// debit cleared gives 300. Only one branch applies, with credit checked first. This relies
        /// on the footer text format "1,234.00 Dr/Cr".
        /// </summary>
        void changeFooterAmounts(bool isStatusClear)
        {
            if (isStatusClear)
            {
                // For example, "1,234.00 Dr" is split at 'D' into "1,234.00 ", loses its comma,
                // and with a 200 debit on the row becomes 1,034.00 Dr. Credits are handled the
                // same way by splitting at 'C'.
                tbOutDebits.Text = Convert.ToString(RDCommon.InsertComma(Convert.ToDouble(tbOutDebits.Text.Split('D')[0].Replace(",", "")) - Convert.ToDouble(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount")), DecimalCount, true)) + " Dr";
                tbOutCredits.Text = Convert.ToString(RDCommon.InsertComma(Convert.ToDouble(tbOutCredits.Text.Split('C')[0].Replace(",", "")) - Convert.ToDouble(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount")), DecimalCount, true)) + " Cr";
            }
            else
            {
                tbOutDebits.Text = Convert.ToString(RDCommon.InsertComma(Convert.ToDouble(tbOutDebits.Text.Split('D')[0].Replace(",", "")) + Convert.ToDouble(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount")), DecimalCount, true)) + " Dr";
                tbOutCredits.Text = Convert.ToString(RDCommon.InsertComma(Convert.ToDouble(tbOutCredits.Text.Split('C')[0].Replace(",", "")) + Convert.ToDouble(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount")), DecimalCount, true)) + " Cr";
            }

            CalDiffereceAndColor();

            if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount")) > 0 & isStatusClear)
            {
                dClearedBal = dClearedBal + Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount"));
            }
            else if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount")) > 0 & !isStatusClear)
            {
                dClearedBal = dClearedBal - Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "CreditAmount"));
            }
            else if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount")) > 0 & isStatusClear)
            {
                dClearedBal = dClearedBal - Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount"));
            }
            else if (Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount")) > 0 & !isStatusClear)
            {
                dClearedBal = dClearedBal + Convert.ToDecimal(grdBankReconc.GetText(iCurrentRowIndex, "DebitAmount"));
            }
            // This rewrite puts no space before Dr or Cr; CalDiffereceAndColor still parses it,
            // because it splits on the letter.
            tbClearedBalance.Text = (RDCommon.InsertComma(Math.Abs(Convert.ToDouble(dClearedBal)), DecimalCount, true)).ToString() + (dClearedBal < 0 ? "Dr" : "Cr");
            CalDiffereceAndColor();
        }

        /// <summary>
        /// Clicking the status cell toggles the row with the same checks as Space, except that a
        /// future clearance date is only rejected, not reset to today. The click counts only when
        /// it lands on an element with a parent while the mouse is over the grid and the current
        /// column, set by CellEnter or Click, is BRSStatus.
        /// </summary>
        private void grdBankReconc_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(e.OriginalSource as FrameworkElement != null && (e.OriginalSource as FrameworkElement).Parent != null && this.grdBankReconc.IsMouseOver && iCurrentColumnIndex == grdBankReconc.GetColumnIndex("BRSStatus"))
            {              
                if (grdBankReconc.SelectedRowIndex == null)
                    return;
                if (!LoadActions(MenuActions.Save))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString() + " " + Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));
                    return;
                }

                if (Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("BRSStatus"))) == GlobalPref.GetResourceValueResx("BR_Cleared").ToString())
                {
                    if (!LoadActions(MenuActions.Edit))
                    {
                        SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission").ToString() + " " + Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));
                        return;
                    }
                }
                if (Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "iDueDate")) < Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "Date")))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidDt").ToString() + " " + Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("sVoucherNo"))));
                    return;
                }
                if (Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "iDueDate")) > Date.DateToInt(DateTime.Today))
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidClearanceDate").ToString());
                    return;
                }
                if (objBankReconciliationDtls.IsCompanyClosed)
                {
                    if (Convert.ToInt32(grdBankReconc.GetValue(iCurrentRowIndex, "iDueDate")) > m_iCompanyClosingDate)
                    {
                        SetValidationMessage(true, "Clearence date cannot be greater that Company closing date.");
                        return;
                    }
                }
                int iRowYearId = Convert.ToInt32(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("YearId")));
                int iIsTransffered = Convert.ToInt32(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("IsTransferedVoucher")));
                if (iRowYearId != FConvert.GetYearId(GlobalPref.CompId) && Convert.ToString(grdBankReconc.GetText(iCurrentRowIndex, grdBankReconc.GetColumnIndex("BRSStatus"))) == GlobalPref.GetResourceValueResx("BR_Cleared").ToString() && iIsTransffered == 0)
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgInvalidToggle"));
                    return;
                }
                ChangeStatus();
                ImmediateSave(iCurrentRowIndex);
            }
             
        }

        /// <summary>
        /// With an empty bank balance, the difference shows the cleared balance text up to its
        /// Dr/Cr letter, without reformatting. Otherwise the difference is recomputed.
        /// </summary>
        private void txtBankkBalance_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (tbDifference != null)
                {
                    if (txtBankkBalance.Text.ToString() == "")
                    {
                        if (tbClearedBalance.Text.ToString().Contains("D"))
                        {
                            tbDifference.Text = Convert.ToString((tbClearedBalance.Text.Split('D')[0]));
                        }
                        else
                        {
                            tbDifference.Text = Convert.ToString((tbClearedBalance.Text.Split('C')[0]));
                        }
                        return;
                    }

                    txtBankkBalance.Text = (txtBankkBalance.Text.ToString() == "") ? Convert.ToString(0) : (txtBankkBalance.Text);

                    CalDiffereceAndColor();
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Difference = bank balance − |cleared balance|, with the Dr/Cr marker and commas removed
        /// from the footer text. For example, bank 1,000.00 and cleared 850.00 Cr gives 150.00. The
        /// difference is shown red unless it is exactly zero. A non-numeric bank balance counts as 0.
        /// </summary>
        private void CalDiffereceAndColor()
        {
            try
            {
                double dBankBal;
                // TryParse leaves 0 when the text does not parse; for example "abc" counts as 0.
                double.TryParse(txtBankkBalance.Text, out dBankBal);
                if (tbClearedBalance.Text.ToString().Contains("D"))
                {
                    tbDifference.Text = Convert.ToString(RDCommon.InsertComma(dBankBal - Convert.ToDouble(tbClearedBalance.Text.Split('D')[0].Replace(",", "")), DecimalCount, true));
                }
                else
                {
                    tbDifference.Text = Convert.ToString(RDCommon.InsertComma(dBankBal - Convert.ToDouble(tbClearedBalance.Text.Split('C')[0].Replace(",", "")), DecimalCount, true));
                }

                // The difference text is parsed back after removing its commas. Only an exact zero
                // is shown in black.
                if (Convert.ToDecimal(tbDifference.Text.Replace(",", "")) == Convert.ToDecimal(0))
                {
                    tbDifference.Foreground = System.Windows.Media.Brushes.Black;
                }
                else
                {
                    tbDifference.Foreground = System.Windows.Media.Brushes.Red;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the advanced filter seeded with the current queries and keeps its text and queries
        /// when the user confirms.
        /// </summary>
        private void btnAdvFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndBRSFilter objBRSFilter = new wndBRSFilter(this.m_arrAdvFilterQuery);
                objBRSFilter.Owner = Application.Current.MainWindow;
                objBRSFilter.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                if (objBRSFilter.ShowDialog() == true)
                {
                    this.m_strFilterString = objBRSFilter.m_strFilterString;
                    m_arrAdvFilterQuery = objBRSFilter.m_arrAdvFilterQuery;
                }
                // A reload follows either way, using the previous filter when the dialog was
                // cancelled.
                btnGetData_Click(sender, e);
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }


        /// <summary>
        /// Records the clicked cell and selects its row. MouseLeftButtonUp uses this column to tell
        /// whether the status cell was clicked.
        /// </summary>
        private void grdBankReconc_Click(object sender, FGrid.ClickEventArgs e)
        {
            iCurrentRowIndex = e.RowIndex;
            iCurrentColumnIndex = e.ColumnIndex;
            grdBankReconc.SelectRow(new int[] { iCurrentRowIndex });
        }

        /// <summary>
        /// Sorts a display copy. The combo's value is a slot index (ColumnIndex + 2), so rows are
        /// ordered by that slot with the default comparer; -1 restores the server's order. The
        /// cache stays unsorted, so search always starts from the server's order. Mixed value types
        /// within a slot make the sort throw, which is reported on the status bar.
        /// </summary>
        private void cmbFieldsSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (objBankReconciliationDtls.DataArray as object[][] == null) return;
                object[][] arrData = (object[][])objBankReconciliationDtls.DataArray;
                if (Convert.ToInt32(cmbFieldsSort.SelectedValue) == -1)
                    grdBankReconc.ArrayDataSource = objBankReconciliationDtls.DataArray;
                else
                {
                    List<object[]> arrTempData = new List<object[]>();

                    for (int i = 0; i < arrData.Length; i++)
                    {
                        arrTempData.Add(arrData[i]);
                    }

                    // For example, a field with ColumnIndex 3 sorts by slot 5 of each row.
                    arrData = arrTempData.OrderBy(p => p[Convert.ToInt32(cmbFieldsSort.SelectedValue)]).ToArray();
                    grdBankReconc.ArrayDataSource = arrData;
                }
                grdBankReconc.DataBind();
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }

        }

        /// <summary>
        /// Pending bills menu. Looks up the user's permission for the voucher type in the clicked
        /// item's Tag and raises the application-wide ShowUnmatched event with the type id, the
        /// menu text and the action ids. Without a permission entry only a message is shown.
        /// </summary>
        private void btnPendingBills_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iVoucherType = (((System.Windows.Controls.MenuItem)e.OriginalSource).Tag as ActionMenuStruct).iMenu;
                DetailedMenuPermission objPermissions = ((DetailedMenuPermission[])(Application.Current.Properties["Menu"])).Where(p => p.TypeId == iVoucherType).FirstOrDefault();
                IdNamePair menu = new IdNamePair();
                menu.ID = iVoucherType;


                if (objPermissions != null)
                {
                    menu.Name = objPermissions.MenuText;
                    menu.Tag = objPermissions.ActionId;
                }
                else
                {
                    SetValidationMessage(true, GlobalPref.GetResourceValueResx("msgNoPermission"));
                    return;
                }

                ((AppEvents)Application.Current.Properties["EventObject"]).OnApplicationEvents(new ApplicationEventsArgs(AplicationEvents.ShowUnmatched, menu));
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }
        }

        /// <summary>
        /// Fills the sort combo with "None" (-1) and one entry per shown field, valued ColumnIndex
        /// + 2. That matches the slot 2 + i used by CreateGridColumns when the shown fields'
        /// ColumnIndex values run 0, 1, 2… in order. Failures are reported on the status bar.
        /// </summary>
        void BindGridFieldstoComboForSorting()
        {
            try
            {

                List<GridCustomization> Fields = m_arrAllFields.Where(p => p.Exist).OrderBy(p => p.ColumnIndex).ToList();
                List<IdNamePair> arrFileColumns = new List<IdNamePair>();
                arrFileColumns.Add(new IdNamePair { ID = -1, Name = "None" });

                for (int i = 0; i < Fields.Count(); i++)
                {
                    arrFileColumns.Add(new IdNamePair { ID = Fields[i].ColumnIndex + 2, Name = Fields[i].HeaderText });
                }
                // Entries are excluded by header text: fields captioned iTransactionId or Document
                // Type cannot be chosen for sorting.
                arrFileColumns = arrFileColumns.Where(p => p.Name != "iTransactionId" & p.Name != "Document Type").ToList();

                cmbFieldsSort.ItemsSource = arrFileColumns;
                cmbFieldsSort.DisplayMemberPath = "Name";
                cmbFieldsSort.SelectedValuePath = "ID";
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }
        }

        /// <summary>
        /// Fills the pending-bills menu with voucher types. Each name is removed before it is
        /// added, so a reload does not list it twice.
        /// </summary>
        void LoadBRSVoucherTypes()
        {
            try
            {
                var arrVoucherType = new List<BRSVoucherType> { new BRSVoucherType { iVoucherType = 0x1200, sName = "Receipts" }, new BRSVoucherType { iVoucherType = 0x1300, sName = "Payments" } };

                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetBRSVoucherTypes);
                // The built-in Receipts (0x1200) and Payments (0x1300) list is kept only when the
                // call returns no Output object at all; otherwise the server's array replaces it.
                arrVoucherType = objOutput != null ? ((BRSVoucherType[])objOutput.ReturnData).ToList() : arrVoucherType;

                if (arrVoucherType != null)
                {
                    for (int i = 0; i < arrVoucherType.Count(); i++)
                    {
                        btnPendingBills.RemoveItem(arrVoucherType[i].sName);
                        btnPendingBills.AddItem(arrVoucherType[i].sName, arrVoucherType[i].iVoucherType);
                    }
                }
            }
            catch (Exception ex) { SetValidationMessage(true, ex.Message); }
        }

        /// <summary>
        /// Computes the start and end date for a period option and sets which pickers stay
        /// editable. 0: accounting date to today, both editable. 1: base company's accounting date
        /// to today. 2: first day of the current month to first day plus one month minus one day.
        /// 3: today only, both locked. 4: this week from Sunday to Saturday. 5: accounting date to
        /// today, both locked. Any other value leaves the dates and pickers unchanged.
        /// </summary>
        void CalculateStartDateEndDate(ref int iStartDate, ref int iEndDate, byte iDatePeriod)
        {
            switch (iDatePeriod)
            {
                case 0:
                    dtpStartDate.IsEnabled = true;
                    dtpEndingDate.IsEnabled = true;

                    iStartDate = GlobalPref.AccountingDate;
                    iEndDate = new Date().GetToday(GlobalPref.CalenderType).Value;
                    break;
                case 1:
                    dtpStartDate.IsEnabled = false;
                    dtpEndingDate.IsEnabled = true;

                    iStartDate = m_iBaseCompanyAccountingDate;
                    iEndDate = new Date().GetToday(GlobalPref.CalenderType).Value;
                    break;
                case 2:
                    dtpStartDate.IsEnabled = false;
                    dtpEndingDate.IsEnabled = true;

                    iStartDate = new Date(DateTime.Now.Year, DateTime.Now.Month, 1, GlobalPref.CalenderType).Value;
                    iEndDate = new Date(DateTime.Now.Year, DateTime.Now.Month, 1, GlobalPref.CalenderType).Add(1, DateAdd.MonthPart).Add(-1,DateAdd.DayPart).Value;
                    break;
                case 3:
                    dtpStartDate.IsEnabled = false;
                    dtpEndingDate.IsEnabled = false;

                    iStartDate = iEndDate = new Date().GetToday(GlobalPref.CalenderType).Value;
                    break;
                case 4:
                    dtpStartDate.IsEnabled = false;
                    dtpEndingDate.IsEnabled = true;

                    DateTime currDate = System.DateTime.Now;
                    Date sevenDaysAgo;
                    sevenDaysAgo = new Date().GetToday(GlobalPref.CalenderType);
                    // DayOfWeek counts Sunday as 0, so on a Wednesday (3) the start moves back 3
                    // days and the end is 6 days after that start.
                    sevenDaysAgo = sevenDaysAgo.Add(-(int)currDate.DayOfWeek, DateAdd.DayPart);

                    iStartDate = sevenDaysAgo.Value;
                    iEndDate = sevenDaysAgo.Add(6, DateAdd.DayPart).Value;
                    break;

                case 5:
                    dtpStartDate.IsEnabled = false;
                    dtpEndingDate.IsEnabled = false;
                    iStartDate = GlobalPref.AccountingDate;
                    iEndDate = new Date().GetToday(GlobalPref.CalenderType).Value;
                    break;
            }
        }

        /// <summary>
        /// Asks the server to create the BRSUser field, hides the prompt and reloads the field
        /// list, so the new field can be added in the customization dialog. The success message is
        /// shown without checking the server's reply; only an exception shows an error.
        /// </summary>
        private void btnYesPlease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.CreateBRSUser);
                SetValidationMessage(false, "BRSUser field has been created successfully. Add the field from customization screen. ");
                stkpnlBRSUser.Visibility = System.Windows.Visibility.Hidden;
                GetAllBRSFields();
            }
            catch (Exception objEx)
            {
                SetValidationMessage(true, objEx.Message);
            }
        }

        /// <summary>
        /// Applies the computed range to both pickers whenever the period changes. Loads read the
        /// pickers, so this must run before any load uses them.
        /// </summary>
        private void cmbDatePeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iStartDate = 0, iEndDate = 0;
            CalculateStartDateEndDate(ref iStartDate, ref iEndDate, (byte)cmbDatePeriod.SelectedIndex);
            dtpStartDate.Date = iStartDate;
            dtpEndingDate.Date = iEndDate;
        }
    }
}
