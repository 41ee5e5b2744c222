/*
 * Builds a bank reconciliation screen as a WPF Grid that is hosted inside an MDI tab. On
 * construction it fetches the column configuration from the CoreTransaction service, builds grid
 * columns from the entries marked as existing, and binds an empty array so the columns show.
 * GetBRS reads the filter controls, queries reconciliation rows and binds them either as returned
 * or folded into one consolidated row. PostBrsData1 sends the checked rows that have a clearance
 * date back to the service. Every server call goes through Connection.CallServeRequest with a
 * method selector and a request object, and errors are reported in message boxes.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreTransaction.UI;
using Focus.Export;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using FocusWpfControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndCustReconciliation.xaml
    /// </summary>
    public partial class wndCustReconciliation : Grid
    {
        /// <summary>
        /// Column configuration returned by the server. The constructor fills it before
        /// CreateGridColumns reads it, so it must not be read earlier.
        /// </summary>
        private CoreTransaction.DataStructs.GridCustomization[] m_arrAllFields;

        /// <summary>
        /// The order of steps matters: GetAllBRSFields must run before CreateGridColumns, which
        /// reads m_arrAllFields. There is no try block here, so a failed server call or cast throws
        /// out of the constructor and the screen is not created.
        /// </summary>
        public wndCustReconciliation()
        {
            InitializeComponent();
            // Sets a filter expression on sChequeNo for the cheque-number picker. GetBRS later
            // reads this picker through SelectedID and Text.
            ocChequeNo.Filter = "  sChequeNo<>'' ";
            GetAllBRSFields();
            CreateGridColumns();    
            grdBankReconc.AddMoreMenu("Customize Columns", "");
        }
      
        /// <summary>
        /// Lays out the grid from the server configuration. It adds two fixed columns and then one
        /// column per existing field, each bound by ArrayIndex into a row array rather than by
        /// property name.
        /// </summary>
        private void CreateGridColumns()
        {
            string fieldName = "";
            // Entries with Exist false are dropped before indexing, so they leave no gaps. For
            // example, fields A (exists), B (not) and C (exists) become columns at ArrayIndex 2
            // and 3. A null m_arrAllFields makes Where throw ArgumentNullException.
            GridCustomization[] ObjGridColumns = m_arrAllFields.Where(p => p.Exist == true).ToArray();
            if (ObjGridColumns != null)
            {
                GridColumnDetails objGridColumnDetails = new GridColumnDetails();
                // The fixed columns take ArrayIndex 0 and 1, which is why the configured fields
                // start at i + 2.
                objGridColumnDetails = new GridColumnDetails { ArrayIndex = 0, Name = "Sequence", HeaderText = "Sequence", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 72, Sort = true };
                grdBankReconc.AddColumnToGrid(objGridColumnDetails);

                objGridColumnDetails = new GridColumnDetails { ArrayIndex = 1, Name = "bSelectAll", HeaderText = "Cleared", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Boolean };
                grdBankReconc.AddColumnToGrid(objGridColumnDetails);

                for (int i = 0; i < ObjGridColumns.Length; i++)
                {
                    if (ObjGridColumns[i].Exist)
                    {
                        fieldName = ObjGridColumns[i].FieldName;
                        // The cases differ only in column flags. The date fields are
                        // TextBlock/String, the two amounts are Double with totals, sVoucherNo and
                        // iTransactionId are hidden, and ClearanceDate is the only configured
                        // column that is not read-only.
                        switch (fieldName)
                        {

                            case "BRSStatus":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "iFaTag":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "VoucherType":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "sVoucherNo":
                                // This column is created hidden, so it stays in the row layout
                                // without being shown.
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Hidden = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "Date":
                                // Dates are shown as read-only text blocks holding strings, not as
                                // numbers.
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.String, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "Code":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "BookNo":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "ClearanceDate":
                                // ReadOnly is not set here, unlike the other configured columns.
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.String, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "DebitAmount":
                                // ShowTotal makes the grid display a total for this column.
                                // CreditAmount is set up the same way.
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Double, ShowTotal = true, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "CreditAmount":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ShowTotal = true, ReadOnly = true, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Double, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "sChequeNo":
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            case "iTransactionId":
                                // Hidden, and typed as String, unlike the other text columns,
                                // which are typed as Integer.
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.String, ReadOnly = true, Hidden = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                            default:
                                // Any field name not listed above gets a read-only Integer text
                                // column with the configured header and width.
                                objGridColumnDetails = new GridColumnDetails { ArrayIndex = i + 2, Name = fieldName, HeaderText = ObjGridColumns[i].HeaderText, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = ObjGridColumns[i].Width, Sort = true };
                                grdBankReconc.AddColumnToGrid(objGridColumnDetails);
                                break;
                        }
                    }
                }
                // Users can neither add nor delete rows, so the row count is set only by the data
                // source.
                grdBankReconc.AllowUserToAddRows = false;
                grdBankReconc.AllowUserToDeleteRows = false;
                grdBankReconc.RowHeaderVisible = true;


                // Builds an empty array with one row per existing field and, in each row, one cell
                // per field plus the two fixed columns. For example, 5 configured fields give 5 rows of 7 empty cells.
                // With no existing fields the array is empty and the grid binds with no rows.
                object[][] dataSource = new object[ObjGridColumns.Length][];
                for (int i = 0; i < ObjGridColumns.Length; i++)
                {
                    dataSource[i] = new object[ObjGridColumns.Length + 2];
                }
                grdBankReconc.ArrayDataSource = dataSource;
                grdBankReconc.DataBind();
            }
        }

        /// <summary>
        /// Asks the service for the column list with ScreenTypeId 0 and the current language id. It
        /// then stores the result in m_arrAllFields for CreateGridColumns.
        /// </summary>
        void GetAllBRSFields()
        {
            Focus.CoreTransaction.DataStructs.GetAllBRSFields allBRSFields = new Focus.CoreTransaction.DataStructs.GetAllBRSFields();
            allBRSFields.ScreenTypeId =0;
            Output objOutput = new Output();
            objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { global::Focus.Common.DataStructs.CoreTransactionsMethods.BRSGetColumnNames,allBRSFields, GlobalPref.LanguageId });
            // The cast throws InvalidCastException if ReturnData is another type. A null
            // ReturnData is stored as null and makes CreateGridColumns throw.
            m_arrAllFields = (Focus.CoreTransaction.DataStructs.GridCustomization[])objOutput.ReturnData;

        }


        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {

        }
        
        private void btnReconcile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnFilterReport_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnFindNext_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Closes the screen by removing its parent tab item from that item's parent FMDITab. Both
        /// casts throw InvalidCastException if the screen is hosted in any other container.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem tabItemHistoryReport = (FMDITabItem)this.Parent;
            ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(tabItemHistoryReport);
        }


        /// <summary>
        /// Builds a fixed set of columns bound by DataPropertyname to BankReconciliationStruct
        /// properties, instead of by ArrayIndex. Any exception is shown in an error box and the
        /// grid is left with whatever columns were added before the failure.
        /// </summary>
        private void CreateColumnsOfBankReconc()
        {
            try
            {
                GridColumnDetails gridColumnsChequeReport = new GridColumnDetails { Name = "bSelectAll", DataPropertyname = "IsChecked", HeaderText = "Cleared", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Boolean };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "VoucherType", DataPropertyname = "VoucherType", HeaderText = "VoucherType", ColumnType = GridColumnType.Text, DataType = ColumnDataType.String, ReadOnly = true, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "bBrs", DataPropertyname = "bBrs", HeaderText = "bBrs", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Boolean, ReadOnly = true, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "VoucherDate", DataPropertyname = "VoucherDate", HeaderText = "Voucher Date", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "VoucherNo", DataPropertyname = "VoucherNo", HeaderText = "Voucher number", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "ChequeNo", DataPropertyname = "ChequeNo", HeaderText = "Cheque number", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "DebitAmount", DataPropertyname = "DebitAmount", HeaderText = "Debit Amount", ColumnType = GridColumnType.Text, DataType = ColumnDataType.Double, ShowTotal = true, ReadOnly = true, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "CreditAmount", DataPropertyname = "CreditAmount", HeaderText = "Credit Amount", ShowTotal = true, ReadOnly = true, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Double, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                gridColumnsChequeReport = new GridColumnDetails { Name = "BRSStatus", DataPropertyname = "BRSStatus", HeaderText = "BRS Status", ReadOnly = true, ColumnType = GridColumnType.Text, DataType = ColumnDataType.Integer, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                // The clearance date column is added hidden, with a fixed width of 150 like the
                // others.
                gridColumnsChequeReport = new GridColumnDetails { DataPropertyname = "ClearenceDate", Name = "ClearenceDate", Hidden = true, HeaderText = "Clearence Date", ColumnType = GridColumnType.TextBlock, DataType = ColumnDataType.String, Width = 150, Sort = true };
                grdBankReconc.AddColumnToGrid(gridColumnsChequeReport);

                grdBankReconc.AllowUserToAddRows = false;
                grdBankReconc.RowHeaderVisible = true;

                // Binds a single placeholder row with Status 1 so the grid shows one row before
                // any data is loaded.
                BankReconciliationStruct[] list = new BankReconciliationStruct[] { new BankReconciliationStruct() { Status = 1 } };
                grdBankReconc.DataSource = list;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns the two status choices, 1 Pending and 2 Posted. The IdNamePair array is returned
        /// as object[] through array covariance, so storing any other type into the result throws
        /// ArrayTypeMismatchException.
        /// </summary>
        private object[] LoadStatusCombo()
        {
            Focus.Common.DataStructs.IdNamePair[] pairs = new Focus.Common.DataStructs.IdNamePair[2];
            pairs[0] = new Focus.Common.DataStructs.IdNamePair { ID = 1, Name = "Pending" };
            pairs[1] = new Focus.Common.DataStructs.IdNamePair { ID = 2, Name = "Posted" };
            return pairs;
        }

        /// <summary>
        /// When the cell in column 0 becomes checked, moves focus to column index 9 of the same
        /// row. Unchecking, or changing any other column, does nothing, and any exception from
        /// FocusCell is ignored.
        /// </summary>
        private void grdBankReconc_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 0)
                {
                    if (e.Checked == true)
                    {

                        grdBankReconc.FocusCell(e.RowIndex, 9);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void grdBankReconc_CellEnter(object Sndr, FGrid.CellEnterEventArgs e)
        {
            if (e.ColumnName == "iClearenceDate")
            {
            }
        }
        #region Methods

        /// <summary>
        /// Loads reconciliation rows from the service using the form filters and binds them to the
        /// grid. Returns false after showing a message when the server reports an error or any
        /// exception occurs, and true once the grid is bound.
        /// </summary>
        private bool GetBRS()
        {
            try
            {
                BRSGet obj = new BRSGet();
                obj.SessionId = GlobalPref.SessionId;
               
                // A missing or non-positive selection is sent as code 0.
                if (ocCashOrbank.SelectedID > 0)
                {
                    obj.CashOrbankCode = ocCashOrbank.SelectedID;
                }
                else
                {
                    obj.CashOrbankCode = 0;
                }
                // Each date bound is sent only when its picker is checked. Otherwise it is sent as
                // 0.
                if (dtpStartDate.IsChecked == true)
                {
                    obj.FromDate = dtpStartDate.Date;
                }
                else
                {
                    obj.FromDate = 0;
                }

                if (dtpEndingDate.IsChecked == true)
                {
                    obj.ToDate = dtpEndingDate.Date;
                }
                else
                {
                    obj.ToDate = 0;
                }

                // Index 0 is never sent, so the first entry leaves SelectionOrder at the request's
                // default value.
                if (cmbSelectionOrder.SelectedIndex > 0)
                {
                    obj.SelectionOrder = cmbSelectionOrder.SelectedIndex;
                }
                // The picker's Text, not its ID, is sent, and only when a positive ID is selected.
                if (ocChequeNo.SelectedID > 0)
                {
                    obj.CheckNo = ocChequeNo.Text;
                }

                Output objOut = new Output();
                Focus.CoreTransaction.DataStructs.BankReconciliationDtls objBankReconc;

                // Calls the BRSGet service method with the request and language id. The cast
                // throws if ReturnData is not BankReconciliationDtls, and that exception is caught
                // below.
                objBankReconc = (Focus.CoreTransaction.DataStructs.BankReconciliationDtls)Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { global::Focus.Common.DataStructs.CoreTransactionsMethods.BRSGet, obj, GlobalPref.LanguageId }).ReturnData;
                // A message that is null or only whitespace counts as success. Any other text is
                // shown and the grid keeps its previous rows.
                if (objBankReconc.ErrorMessege != null)
                {
                    if (objBankReconc.ErrorMessege.Trim().Length > 0)
                    {
                        System.Windows.MessageBox.Show(objBankReconc.ErrorMessege);
                        return false;
                    }
                }

                // Unchecked binds one grid row per server row. Any other state folds all rows into
                // a single consolidated row. If the row array is null in that branch, reading
                // Length throws and the exception is reported by the catch.
                if (chkShowConsolidated.IsChecked == false)
                {
                    grdBankReconc.DataSource = objBankReconc.BankReconciliationStruct;
                }
                else
                {
                    // When the server returns no rows, the grid is bound to the empty result so
                    // that earlier rows are cleared.
                    if (objBankReconc.BankReconciliationStruct.Length!=0)
                    grdBankReconc.DataSource = SetConsolidateData(objBankReconc.BankReconciliationStruct).ToArray();
                    else
                    grdBankReconc.DataSource = objBankReconc.BankReconciliationStruct;
                }
            }
            catch (Exception ea)
            {

                System.Windows.MessageBox.Show(ea.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Folds every row into one. The first row supplies all fields, and each later row adds its
        /// debit and credit and appends its cheque number. For example, debits 100, 50 and 25 with
        /// cheques "101", "102" and "103" give one row with debit 175 and cheque "101 , 102 , 103".
        /// An empty array yields a single default-constructed row.
        /// </summary>
        List<Focus.CoreTransaction.DataStructs.BankReconciliationStruct> SetConsolidateData(Focus.CoreTransaction.DataStructs.BankReconciliationStruct[] arrBRS)
        {
            List<Focus.CoreTransaction.DataStructs.BankReconciliationStruct> listConso = new List<Focus.CoreTransaction.DataStructs.BankReconciliationStruct>();
            Focus.CoreTransaction.DataStructs.BankReconciliationStruct objBank = null;

            objBank = new Focus.CoreTransaction.DataStructs.BankReconciliationStruct();
            for (int i = 0; i < arrBRS.Length; i++)
            {
                // Only the first row copies all the fields. Later rows contribute amounts and
                // cheque numbers, and their other fields are dropped.
                if (i==0)
                {
                    objBank.DebitAmount = arrBRS[i].DebitAmount;
                    objBank.CreditAmount = arrBRS[i].CreditAmount;
                    objBank.ChequeNo = arrBRS[i].ChequeNo;
                    objBank.AccountId = arrBRS[i].AccountId;
                    objBank.bBrs = arrBRS[i].bBrs;
                    objBank.BRSStatus = arrBRS[i].BRSStatus;
                    objBank.ClearenceDate = arrBRS[i].ClearenceDate;
                    objBank.Date = arrBRS[i].Date;
                    objBank.IsChecked = arrBRS[i].IsChecked;
                    objBank.SelectAll = arrBRS[i].SelectAll;
                    objBank.Status = arrBRS[i].Status;
                    // TransactionId is filled from the first row's AccountId converted to text.
                    objBank.TransactionId = arrBRS[i].AccountId.ToString();
                    objBank.VoucherDate = arrBRS[i].VoucherDate;
                    objBank.VoucherNo = arrBRS[i].VoucherNo;
                    objBank.VoucherType = arrBRS[i].VoucherType;
                }
                else
                {
                    objBank.DebitAmount = objBank.DebitAmount + arrBRS[i].DebitAmount;
                    objBank.CreditAmount = objBank.CreditAmount + arrBRS[i].CreditAmount;
                    // The separator is appended before each later cheque number, so no leading or
                    // trailing separator appears.
                    objBank.ChequeNo = objBank.ChequeNo + " , " ;
                    objBank.ChequeNo = objBank.ChequeNo + arrBRS[i].ChequeNo;
                }
            }
            // The result always holds exactly one row, even for an empty input.
            listConso.Add(objBank);
            return listConso;
        }

        #endregion

        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
                
                throw;
            }
           
        }

        #region PostBrsData

        /// <summary>
        /// Posts the grid rows that are checked, have bBrs false and have a positive ClearenceDate.
        /// Returns false after showing a message on a server error or exception. Otherwise it
        /// returns true, including when no row qualifies and nothing is sent.
        /// </summary>
        private bool PostBrsData1()
        {
            try
            {
                Focus.CoreTransaction.DataStructs.BankReconciliationDtls objBankReconc = new Focus.CoreTransaction.DataStructs.BankReconciliationDtls();

                if (grdBankReconc != null)
                {
                    if (grdBankReconc.DataSource != null)
                    {
                        List<Focus.CoreTransaction.DataStructs.BankReconciliationStruct> listBankRecon = new List<Focus.CoreTransaction.DataStructs.BankReconciliationStruct>();
                        // OfType keeps only BankReconciliationStruct items, so a data source of
                        // any other element type gives no rows to post.
                        Focus.CoreTransaction.DataStructs.BankReconciliationStruct[] bankReconciliationStruct = grdBankReconc.DataSource.OfType<Focus.CoreTransaction.DataStructs.BankReconciliationStruct>().Where(p => p.IsChecked == true && p.bBrs == false && p.ClearenceDate > 0).ToArray();
                        objBankReconc.BankReconciliationStruct = bankReconciliationStruct;
                        if (bankReconciliationStruct != null)
                            if (bankReconciliationStruct.Count() > 0)
                            {
                                Output objOutput = new Output();
                                // Unlike the fetch calls, the language id is not passed here. The
                                // result is cast to Output, and a failed cast is caught below.
                                objOutput = (Output)Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { global::Focus.Common.DataStructs.CoreTransactionsMethods.BRSPost, objBankReconc });

                                string strErrorMessage = string.Empty;
                                // Convert.ToString turns a null ReturnData into an empty string,
                                // so only non-empty text is treated as a server error.
                                strErrorMessage = Convert.ToString(objOutput.ReturnData);
                                if (strErrorMessage != null)
                                {
                                    if (strErrorMessage.Length > 0)
                                    {
                                        System.Windows.MessageBox.Show(strErrorMessage);
                                        return false;
                                    }
                                }

                                // Reached only when at least one row was sent and the server
                                // returned no error text.
                                System.Windows.MessageBox.Show("Selected Vouchers Posted Succesfully");

                            }
                    }
                }
            }
            catch (Exception ea)
            {
                System.Windows.MessageBox.Show(ea.Message);
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// The bool result of GetBRS is not used here, because GetBRS shows its own messages on
        /// failure.
        /// </summary>
        private void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            GetBRS();
        }

        private void fdpNoOfpages_OnPageChanged(int CurrentPage)
        {
            
        }

        private void fdpNoOfpages_OnPageChanged()
        {

        }
    }
}
