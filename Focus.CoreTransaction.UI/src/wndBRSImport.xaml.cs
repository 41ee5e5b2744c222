/*
 * Reconciles a bank statement file against voucher rows from the server and posts clearance dates
 * back. Three grids work together. grdFieldName maps statement columns onto voucher fields,
 * grdBankData shows the statement entries, and grdFocusData shows the vouchers, whose columns come
 * from the server's grid customization. Browsing a file lists its columns as mapping choices. Load
 * captures the mapping into m_ArrIdentifier and starts a BackgroundWorker, which fetches the
 * vouchers, saves the mapping to the temp folder and reads the file. BindToGrids then pairs the
 * two lists row by row on the UI thread. Much of the flow passes through fields such as
 * m_arrAllFields, m_lstIdNamePair, m_ArrIdentifier and m_strWorkerErrorMsg, so the order in which
 * they are filled matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreTransaction.UI;
using Focus.Export;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using Microsoft.Win32;
using FControls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBRSImport.xaml
    /// </summary>
    public partial class wndBRSImport : Grid
    {
        #region Declarations


        /// <summary>
        /// Workbook handle shared by the Excel header loader and the Excel reader. Each of them
        /// opens a new one for the chosen path and closes it in its finally block.
        /// </summary>
        private FExcel clsFExcel;
        /// <summary>
        /// The bank field combo column of grdFieldName. It is kept in a field so that browsing a
        /// file can swap its choices for that file's columns and btnClear can empty them.
        /// </summary>
        private GridColumnDetails m_GridColumnDetailsImportFieldName;
        private string m_strSheetName = string.Empty;
        /// <summary>
        /// Voucher rows checked by the Map Selected Row handler before it acts. btnLoad_Click
        /// resets it to an empty list.
        /// </summary>
        List<object[]> m_lstDataSource = new List<object[]>();
        /// <summary>
        /// Latest voucher reply from GetBRS or the load worker. Its DataArray is the object-array
        /// source that BindToGrids pairs with the bank entries.
        /// </summary>
        BankReconciliationDtls m_objBankReconciliationDtls;
        /// <summary>
        /// Row and column of the bank grid cell last right-clicked. grdBankData_RightClick sets
        /// them, and the context menu handlers and GetCreditDebitAmount read them.
        /// </summary>
        int m_iRow = 0;
        int m_iCol = 0;
        /// <summary>
        /// Mapping rows taken from grdFieldName when Load is pressed. Each reader indexes them by
        /// the slot positions set out in DefaultMapGridData.
        /// </summary>
        Identifier[] m_ArrIdentifier;
        /// <summary>
        /// Every voucher field for this screen as returned by the server, with FieldId, FieldName,
        /// HeaderText, Width and the Exist flag. Column building, field id lookups and each voucher
        /// request read it.
        /// </summary>
        GridCustomization[] m_arrAllFields;
        ScreenTypeId m_objScreenTypeId;
        /// <summary>
        /// Action ids granted for this screen. LoadActions reads them to decide which buttons are
        /// usable.
        /// </summary>
        int[] m_arrActionId;
        /// <summary>
        /// Zero-based sheet index. Both Excel routines add 1 before selecting the worksheet, and
        /// btnClear sets it back to 0.
        /// </summary>
        int m_intSheetNo = 0;
        /// <summary>
        /// Bank entries that BindToGrids could not pair with a voucher. The Missing Entries window
        /// shows them, and btnClear empties the list.
        /// </summary>
        List<BankData> lstExistedBankData = new List<BankData>();
        /// <summary>
        /// Bank entries in voucher-row order as paired by BindToGrids, blank placeholders included.
        /// btnSelectMatchedData_Click reads it.
        /// </summary>
        private BankData[] arrBankMatchedData;
        /// <summary>
        /// Choices for the voucher field column of the mapping grid: each field other than the two
        /// internal keys, then a final Type entry.
        /// </summary>
        List<IdNamePair> m_lstIdNamePair = new List<IdNamePair>();
        /// <summary>
        /// Message passed from the readers and worker methods to the completion handlers and
        /// PostBrsData. The completion handlers clear it in their finally blocks.
        /// </summary>
        string m_strWorkerErrorMsg = string.Empty;
        /// <summary>
        /// Set to true when a worker is started and back to false when its completion handler runs.
        /// </summary>
        bool m_bWorkStarted = false;

        /// <summary>
        /// Current BackgroundWorker. A new instance is created for each run and again after each
        /// completion.
        /// </summary>
        private BackgroundWorker m_worker;
        BRSGet m_objBRSGet = new BRSGet();
        /// <summary>
        /// Post request that PostBrsData builds and DoWork_PostDetails sends to the server.
        /// </summary>
        BankReconciliationDtls m_objBRSPostDtls = new BankReconciliationDtls();

        /// <summary>
        /// These values are copied from the controls on the UI thread just before the load worker
        /// starts. DoWork_LoadDetails reads the copies instead of the controls.
        /// </summary>
        bool m_IsConsoldated = false;
        int m_iStartDate = 0;
        int m_iEndDate = 0;
        string m_strFilepath = string.Empty;
        bool m_IsStartDateChecked = false;
        bool m_IsEndDateChecked = false;
        string m_strFileType = string.Empty;
        /// <summary>
        /// Statement entries read by the load worker. WorkerCompleted_LoadDetails hands them to
        /// BindToGrids.
        /// </summary>
        BankData[] m_objBankData;

        #endregion
        #region Constructor

        /// <summary>
        /// Builds the screen for the actions in arrActionId; only those actions get their buttons
        /// enabled.
        /// </summary>
        public wndBRSImport(int[] arrActionId)
        {
            InitializeComponent();
            m_objScreenTypeId = ScreenTypeId.BRS;
            // The screen type must be set before this call, because the field request inside
            // CreateControls sends it to the server.
            CreateControls();
            // Restricts the account picker to accounts whose type id is 2.
            ocAccount.Filter = "a.iAccountTypeId=2 ";
            m_arrActionId = arrActionId;
            // Runs after m_arrActionId is stored, because LoadActions reads that array.
            EnableDisableButtons();
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// True when the user's action list holds ActionId; it decides which buttons are enabled.
        /// </summary>
        bool LoadActions(MenuActions ActionId)
        {
            // Counts the granted ids equal to the action. For example, with m_arrActionId {3, 5}
            // and an action worth 5 the count is 1, so the result is true.
            return (from p in m_arrActionId where p == (int)ActionId select p).Count() > 0;
        }

        /// <summary>
        /// Sets four buttons from the granted actions. The worker completion handlers call it again
        /// to restore them after a run has disabled them.
        /// </summary>
        private void EnableDisableButtons()
        {
            btnMEntries.IsEnabled = LoadActions(MenuActions.ACCOMP_VIEW_MISSINGENTRIES);
            btnCustomize.IsEnabled = LoadActions(MenuActions.ACCOMP_VIEW_CUSTOMIZECOLUMNS);
            btnLoad.IsEnabled = LoadActions(MenuActions.LOAD);
            btnPost.IsEnabled = LoadActions(MenuActions.POST_TO_VOUCHER);

        }
        /// <summary>
        /// This is called on Load  function is used to create controls dynamically
        /// </summary>
        private void CreateControls()
        {
            try
            {
                BindDocumentType();
                // The bank grid columns depend on no server data, so they are built before the
                // voucher fields are fetched.
                CreateColumnsOfBankData();
                GetAllBRSFields();
                // Must run after GetAllBRSFields, because it inspects m_arrAllFields and reloads
                // it after saving the defaults.
                SaveDefaultBRSGridCustomization();
                // Voucher columns are built only after any default customization has been saved
                // and fetched again, so the Exist flags they filter on are final.
                CreateGridColumns();
                // grdFocusData_ContextMenuClick matches on this exact text.
                grdFocusData.AddMoreMenu("Customize Columns", "");
                // Must follow GetAllBRSFields, because the Focus field combo and
                // DefaultMapGridData read m_lstIdNamePair.
                CreateColumnsOfFieldNames();
                // grdBankData_ContextMenuClick matches these two names exactly, so renaming one
                // here breaks its menu action.
                grdBankData.AddMoreMenu("Map Selected Row", "");
                grdBankData.AddMoreMenu("Post to Voucher", "");
            }
            catch (Exception ex)
            {
                // A failure in any step skips every later step in this list, and the message goes
                // to the status bar.
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Save Default GridCustomization while loading the form first time.
        /// </summary>

        private void SaveDefaultBRSGridCustomization()
        {
            // When no field is marked Exist, the defaults from wndGridCustomize are saved and then
            // fetched again, so the voucher grid never starts with no data columns.
            if ((from p in m_arrAllFields where p.Exist select p).ToArray().Length == 0)
            {
                // No dialog is shown here. GridCustomizationProp is read straight from the new
                // window and saved as this screen's customization.
                wndGridCustomize objWndGC = new wndGridCustomize(m_arrAllFields, true);
                // When the save fails, m_arrAllFields keeps the fetched fields with none marked
                // Exist, and the voucher grid then gets only its fixed columns.
                if (SaveGridCustomization(objWndGC.GridCustomizationProp))
                    GetAllBRSFields();
            }
        }

        /// <summary>
        /// To Get the Default/Customized Columns 
        /// </summary>
        private void GetAllBRSFields()
        {
            try
            {
                // Requests this screen's voucher fields, carrying their saved order, width and
                // visibility.
                GetAllBRSFields objRequest = new GetAllBRSFields();
                objRequest.ScreenTypeId = (int)m_objScreenTypeId;

                Output objOutput = new Output();
                objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                    new object[] { CoreTransactionsMethods.GetBRSGridColumns, objRequest, GlobalPref.LanguageId });
                // A server message ends the method here, so m_arrAllFields and m_lstIdNamePair
                // keep their earlier contents.
                if (objOutput != null && objOutput.Message.Length > 0)
                {
                    FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("wndBRSImport").ToString());
                    return;
                }
                // A null reply leaves m_arrAllFields null. The lookup helpers then return 0, -1 or
                // an empty name instead of searching.
                m_arrAllFields = (objOutput.ReturnData != null ? (GridCustomization[])objOutput.ReturnData : null);
                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    // Fields become mapping choices whether or not they are marked Exist, so a
                    // hidden field can still be chosen.
                    for (int i = 0; i < m_arrAllFields.Length; i++)
                    {
                        ComboBoxItem objCBReportType = new ComboBoxItem();
                        string strFieldName = m_arrAllFields[i].FieldName;
                        // iBodyId and iTransactionId are internal keys, so they are kept out of
                        // the fields a bank column can be mapped to.
                        if (((String.Compare(strFieldName, "iBodyId") != 0)) && ((String.Compare(strFieldName, "iTransactionId") != 0)))
                        {
                            IdNamePair objIdNamePair = new IdNamePair();
                            objIdNamePair.Name = m_arrAllFields[i].HeaderText;
                            objIdNamePair.ID = m_arrAllFields[i].FieldId;
                            m_lstIdNamePair.Add(objIdNamePair);
                        }
                    }
                    // "Type" takes the next ID after the listed fields. For example, with 9
                    // mappable fields it gets ID 10, and DefaultMapGridData relies on that,
                    // because it uses m_lstIdNamePair.Count as the Type field id.
                    m_lstIdNamePair.Add(new IdNamePair { ID = m_lstIdNamePair.Count + 1, Name = "Type" });


                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }
        #region CreateGridColumns
        /// <summary>
        /// this function should create columns in the file grid which user is gonna see it
        /// this function uses m_arrAllFields. these defaults fields are set by bl while this screen is loading
        /// </summary>
        private void CreateGridColumns()
        {

            string strFieldName = "";

            // Only fields marked Exist become columns, and i counts within this filtered set, so
            // ArrayIndex follows the customized order.
            GridCustomization[] objGridCustomization = (from p in m_arrAllFields where p.Exist select p).ToArray();
            grdFocusData.ShowSerialNumber = true;
            if (objGridCustomization != null)
            {

                // Sequence (index 0) and bSelectAll (index 1) are fixed columns ahead of the
                // customized fields. chkHaeder_Click and btnSelectMatchedData_Click write index 1
                // directly.
                GridColumnDetails objColumn = new GridColumnDetails();
                objColumn = new GridColumnDetails();
                objColumn.ArrayIndex = 0;
                objColumn.Name = "Sequence";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdSequence_BI").ToString(); ;
                objColumn.ColumnType = GridColumnType.TextBox;
                objColumn.DataType = ColumnDataType.String;
                objColumn.ReadOnly = true;
                objColumn.Hidden = true;
                objColumn.Width = 72;
                objColumn.Sort = true;
                grdFocusData.AddColumnToGrid(objColumn);



                objColumn = new GridColumnDetails();
                objColumn.ArrayIndex = 1;
                objColumn.Name = "bSelectAll";
                objColumn.ColumnType = GridColumnType.CheckBox;
                objColumn.DataType = ColumnDataType.Boolean;
                objColumn.Width = 40;
                objColumn.Frozen = true;
                grdFocusData.AddColumnToGrid(objColumn);
                for (int i = 0; i < objGridCustomization.Length; i++)
                {

                    if (objGridCustomization[i].Exist)
                    {
                        strFieldName = objGridCustomization[i].FieldName;
                        // Each known field name gets its own header key, editor or data type. Any
                        // other name falls to the default read-only text column with the stored
                        // header.
                        switch (strFieldName)
                        {
                            case "BRSStatus":
                                objColumn = new GridColumnDetails();
                                // Every field column uses i + 2 because the Sequence and
                                // bSelectAll columns take the first two slots.
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                // The header comes from a resource key instead of the stored
                                // HeaderText, so it follows the interface language.
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("lblBRSStatus").ToString();
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "iFaTag":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "VoucherType":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("lblVoucherType").ToString();
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "sVoucherNo":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("gdDocNo").ToString();
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                // A stored width of 0 falls back to 200 for voucher and cheque
                                // numbers so that they stay readable.
                                objColumn.Width = objGridCustomization[i].Width == 0 ? 200 : objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "Date":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("lblTD_Date").ToString();
                                objColumn.ColumnType = GridColumnType.DateTimePicker;
                                // Dates are held as integers, in the form Date.DateToInt produces,
                                // and shown through a date picker.
                                objColumn.DataType = ColumnDataType.Integer;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "Code":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "BookNo":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            // This is the only editable field column. It holds the clearance date,
                            // which PostBrsData reads through GetIndexOfClearanceDate.
                            case "iDueDate":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("lblDueDate").ToString();
                                objColumn.ColumnType = GridColumnType.DateTimePicker;
                                objColumn.DataType = ColumnDataType.Integer;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "DebitAmount":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("lblDebitAmount").ToString();
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.Double;
                                // Amounts show the default currency's number of decimals, and
                                // ShowTotal gives the column a total.
                                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                                objColumn.ShowTotal = true;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                objColumn.ColumnAlignment = ColumnAlignment.Right;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "CreditAmount":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("lblCreditAmount").ToString();
                                objColumn.ShowTotal = true;
                                objColumn.ReadOnly = true;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.Double;
                                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.ColumnAlignment = ColumnAlignment.Right;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "sChequeNo":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdChequeNo_BI").ToString();
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width == 0 ? 200 : objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            // Hidden, but kept in each row: PostBrsData sends it as the
                            // transaction id, and a double-click opens the voucher it names.
                            case "iTransactionId":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Hidden = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            // Hidden like the transaction id and carried along in each row as an
                            // integer.
                            case "iBodyId":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.Integer;
                                objColumn.ReadOnly = true;
                                objColumn.Hidden = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            case "iVoucherType":
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                // An option control that stores the voucher type number and looks
                                // up the display name in the vouchers table.
                                objColumn.ColumnType = GridColumnType.OptionControl;
                                // The voucher table name carries the year id of the current
                                // company.
                                objColumn.TableView = string.Format("cCore_Vouchers_{0}", FConvert.GetYearId(GlobalPref.CompId));
                                objColumn.OptType = OptionControlType.Vouchers_Transtype_DayBook;
                                objColumn.DataType = ColumnDataType.Integer;
                                // The cell holds the iVoucherType value and shows the sName of
                                // that voucher type.
                                objColumn.DisplayColumn = "sName";
                                objColumn.PrimaryColumn = "iVoucherType";
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;
                            default:
                                objColumn = new GridColumnDetails();
                                objColumn.ArrayIndex = i + 2;
                                objColumn.Name = strFieldName;
                                objColumn.HeaderText = objGridCustomization[i].HeaderText;
                                objColumn.ColumnType = GridColumnType.TextBox;
                                objColumn.DataType = ColumnDataType.String;
                                objColumn.ReadOnly = true;
                                objColumn.Width = objGridCustomization[i].Width;
                                objColumn.Sort = true;
                                grdFocusData.AddColumnToGrid(objColumn);
                                break;

                        }
                    }
                }
                objColumn = new GridColumnDetails();
                // With N visible fields, YearId sits at N + 2 and IsTransferedVoucher at N + 3.
                // For example, with 10 fields they are at 12 and 13.
                objColumn.ArrayIndex = objGridCustomization.Length + 2;
                objColumn.Name = "YearId";
                objColumn.DataPropertyname = "YearId";
                objColumn.ColumnType = GridColumnType.TextBox;
                objColumn.DataType = ColumnDataType.Integer;
                objColumn.Width = 40;
                objColumn.Hidden = true;
                grdFocusData.AddColumnToGrid(objColumn);

                objColumn = new GridColumnDetails();
                objColumn.ArrayIndex = objGridCustomization.Length + 3;
                objColumn.Name = "IsTransferedVoucher";
                objColumn.DataPropertyname = "IsTransferedVoucher"; ;
                objColumn.ColumnType = GridColumnType.TextBox;
                objColumn.DataType = ColumnDataType.Integer;
                objColumn.Width = 40;
                objColumn.Hidden = true;
                grdFocusData.AddColumnToGrid(objColumn);
                // Rows come only from data binding and AddRowToGrid. Users cannot add or delete
                // them in the grid.
                grdFocusData.AllowUserToAddRows = false;
                grdFocusData.AllowUserToDeleteRows = false;
                grdFocusData.CellSelection = true;
                grdFocusData.RowHeaderVisible = true;

                // Binds one blank row so that the grid shows its columns before any data is
                // loaded.
                Object[][] objData = new object[1][];
                for (int j = 0; j < 1; j++)
                {
                    // The blank row is sized N + 3, which is one slot short of the
                    // IsTransferedVoucher index.
                    objData[j] = new object[objGridCustomization.Length + 3];

                }
                // Binding the blank row makes the column layout visible before the first load.
                grdFocusData.ArrayDataSource = objData;
                grdFocusData.DataBind();

            }
        }
        #endregion

        #region Create Columns of Bank Data
        /// <summary>
        /// Builds the bank-side grid. Its DataPropertyname values bind to BankData properties, so
        /// the column name "ClearenceDate" shows BankData.Date and "dDrAmount" shows
        /// BankData.Amount.
        /// </summary>
        private void CreateColumnsOfBankData()
        {
            try
            {
                // Serial numbers give each bank row a visible number, which helps when comparing
                // it with the voucher row at the same position.
                grdBankData.ShowSerialNumber = true;
                GridColumnDetails objColumn = new GridColumnDetails();
                objColumn.Name = "IsSelected";
                objColumn.DataPropertyname = "IsSelected";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdSelect_BI").ToString();
                objColumn.ColumnType = GridColumnType.CheckBox;
                objColumn.DataType = ColumnDataType.Boolean;
                objColumn.Width = 50;
                // The select column is hidden, and rows are ticked on the voucher grid instead.
                objColumn.Hidden = true;
                grdBankData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.Name = "ClearenceDate";
                objColumn.DataPropertyname = "Date";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdClearanceDt_BI").ToString();
                objColumn.ColumnType = GridColumnType.DateTimePicker;
                // Clearance dates are integers in the same form as the voucher dates and are shown
                // through a date picker.
                objColumn.DataType = ColumnDataType.Integer;
                objColumn.ReadOnly = true;
                objColumn.Width = 120;
                objColumn.Sort = true;
                grdBankData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.Name = "sChequeNo";
                objColumn.DataPropertyname = "ChequeNo";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdChequeNo_BI").ToString();
                objColumn.ColumnType = GridColumnType.TextBox;
                objColumn.DataType = ColumnDataType.String;
                objColumn.ReadOnly = true;
                objColumn.Width = 120;
                objColumn.Sort = true;
                grdBankData.AddColumnToGrid(objColumn);
                objColumn = new GridColumnDetails();
                objColumn.Name = "dDrAmount";
                objColumn.DataPropertyname = "Amount";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdAmount_BI").ToString();
                objColumn.ColumnType = GridColumnType.TextBox;
                objColumn.DataType = ColumnDataType.Double;
                objColumn.ReadOnly = true;
                objColumn.Precision = GlobalPref.DefCurrency.NoofDecimals;
                objColumn.Width = 120;
                objColumn.Sort = true;
                objColumn.ColumnAlignment = ColumnAlignment.Right;
                // The total of this column sums the Amount values of the bound entries.
                objColumn.ShowTotal = true;
                grdBankData.AddColumnToGrid(objColumn);

                objColumn = new GridColumnDetails();
                // The Type column shows the statement text read from the type slot of the mapping.
                objColumn.Name = "Type";
                objColumn.DataPropertyname = "Type";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdType_BI").ToString();
                objColumn.ColumnType = GridColumnType.TextBox;
                objColumn.DataType = ColumnDataType.String;
                objColumn.ReadOnly = true;
                objColumn.Width = 120;
                objColumn.Sort = true;
                grdBankData.AddColumnToGrid(objColumn);

                // A single empty BankData is bound so that the bank grid shows its columns before
                // a file is loaded.
                BankData[] objBankData = new BankData[] { };
                // The empty cheque number marks this as a placeholder. btnPost_Click drops entries
                // with empty or null cheque numbers before pairing again.
                BankData objtemp = new BankData();
                objtemp.ChequeNo = "";
                objBankData = new[] { objtemp };
                grdBankData.DataSource = (Object[])objBankData;
                grdBankData.DataBind();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }


        #endregion

        #region Create Columns of field names
        /// <summary>
        /// Customize Fields with Focus fields..
        /// </summary>
        private void CreateColumnsOfFieldNames()
        {
            try
            {
                GridColumnDetails objColumn = new GridColumnDetails();

                // Until a file is read, the only bank column choice is the blank entry with ID -1.
                var itemSource = new List<IdNamePair>() { { new IdNamePair() { ID = -1, Name = "" } } };

                // The voucher field column offers m_lstIdNamePair, so GetAllBRSFields must have
                // filled it first. grdFieldName_CellEnter decides which rows may change it.
                objColumn = new GridColumnDetails();
                objColumn.Name = "FocusFieldId";
                objColumn.DataPropertyname = "FocusFieldId";
                objColumn.HeaderText = GlobalPref.GetResourceValueResx("grdFocusFields_BI").ToString();
                objColumn.ColumnType = GridColumnType.ComboBox;
                objColumn.ComboDataSource = m_lstIdNamePair.ToArray();
                objColumn.DisplayMember = "Name";
                objColumn.ValueMember = "ID";
                objColumn.DataType = ColumnDataType.Integer;
                objColumn.Width = 150;
                objColumn.Sort = true;
                objColumn.Customizable = true;
                grdFieldName.AddColumnToGrid(objColumn);

                // Until a file is browsed this column offers only the blank choice. The field-name
                // loaders later replace its ComboDataSource with the file's columns.
                m_GridColumnDetailsImportFieldName = new GridColumnDetails();
                m_GridColumnDetailsImportFieldName.Name = "ImportFieldName";
                m_GridColumnDetailsImportFieldName.DataPropertyname = "IdentifierId";
                m_GridColumnDetailsImportFieldName.HeaderText = GlobalPref.GetResourceValueResx("grdBankFields_BI").ToString();
                m_GridColumnDetailsImportFieldName.ColumnType = GridColumnType.ComboBox;
                m_GridColumnDetailsImportFieldName.ComboDataSource = itemSource.ToArray();
                m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
                m_GridColumnDetailsImportFieldName.ValueMember = "ID";
                m_GridColumnDetailsImportFieldName.DataType = ColumnDataType.Integer;
                m_GridColumnDetailsImportFieldName.Width = 150;
                m_GridColumnDetailsImportFieldName.Sort = true;
                m_GridColumnDetailsImportFieldName.Customizable = true;
                grdFieldName.AddColumnToGrid(m_GridColumnDetailsImportFieldName);
                // These handlers make each cell editable or read-only as it is entered.
                grdFieldName.CellEnter += new FGrid.CellEnterEventHandler(grdFieldName_CellEnter);
                grdFieldName.CellLeave += new FGrid.CellLeaveEventHandler(grdFieldName_CellLeave);


                // The five-slot array is replaced at once by the default rows.
                Identifier[] arrIdentifier = new Identifier[5];
                arrIdentifier = DefaultMapGridData();
                grdFieldName.DataSource = (Object[])arrIdentifier;
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Builds the five default mapping rows. The readers depend on these positions: 0 is the
        /// cheque number, 1 the date, 2 the amount, 3 the voucher number and 4 the type. Every row
        /// starts unmapped with IdentifierId -1.
        /// </summary>
        private Identifier[] DefaultMapGridData()
        {
            Identifier[] arrIdentifier = new Identifier[5];
            int iChequeNo = GetFieldIdFieldName("sChequeNo");
            // GetFieldIdFieldName returns 0 when no fields are loaded, so the cheque row then
            // keeps the default FocusFieldId.
            if (iChequeNo > 0)
            {
                arrIdentifier[0] = new Identifier { FocusFieldId = iChequeNo, IdentifierId = -1 };
            }
            else
            {
                arrIdentifier[0] = new Identifier { IdentifierId = -1 };
            }
            // The date row defaults to iDueDate, the column that holds the clearance date. If a
            // lookup here throws, the catch in CreateColumnsOfFieldNames reports it and
            // grdFieldName gets no rows.
            arrIdentifier[1] = new Identifier { FocusFieldId = GetFieldIdFieldName("iDueDate"), IdentifierId = -1 };
            // The amount row defaults to CreditAmount and the voucher row to sVoucherNo. Each
            // starts with bank id -1 until a column is chosen.
            arrIdentifier[2] = new Identifier { FocusFieldId = GetFieldIdFieldName("CreditAmount"), IdentifierId = -1 };
            arrIdentifier[3] = new Identifier { FocusFieldId = GetFieldIdFieldName("sVoucherNo"), IdentifierId = -1 };
            // The Type row points at the ID given to "Type" in GetAllBRSFields, which equals the
            // list count.
            arrIdentifier[4] = new Identifier { FocusFieldId = m_lstIdNamePair.Count, IdentifierId = -1 };
            return arrIdentifier;
        }
        #endregion

        #region Bind Documents Type to cmb box
        /// <summary>
        /// To select data source of Documents Type combo box
        /// </summary>
        private void BindDocumentType()
        {
            try
            {
                // Only the first slot is filled, so the other five entries are null.
                IdNamePair[] arrObjIdNamePair = new IdNamePair[6];
                // Excel gets id 1. Readers and loaders switch on the displayed text, so the text
                // "Excel" is what selects them.
                arrObjIdNamePair[0] = new IdNamePair(1, "Excel");
                cmbFileType.ItemsSource = arrObjIdNamePair;
                cmbFileType.DisplayMemberPath = "Name";
                cmbFileType.SelectedValuePath = "ID";
                // Selecting index 0 makes Excel the starting type. btnBrowse_Click and the load
                // worker read it back as cmbFileType.Text.
                cmbFileType.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// To Get the Item Source for IIdentifier Combo Box in Grid
        /// </summary>
        /// <returns></returns>
        private object LoadIdentifierCombo()
        {
            // Returns three data-type choices (String 1, Int 2, Decimal 3) followed by a null
            // entry.
            return new[] { new IdNamePair { ID = 1, Name = "String" }, new IdNamePair { ID = 2, Name = "Int" }, new IdNamePair { ID = 3, Name = "Decimal" }, null };
        }


        /// <summary>
        /// Reads statement rows from the Excel sheet, starting at row 2 because row 1 holds the
        /// headers that LoadFieldNamesFromExcel lists. Column numbers are the 1-based header
        /// positions stored as IdentifierId, read through the mapping positions set out in
        /// DefaultMapGridData.
        /// </summary>
        private BankData[] GetBankDataFromExcel()
        {
            OleDbConnection MyConnection = null;
            List<BankData> lstBankData = new List<BankData>();
            BankData objBankData = new BankData();

            try
            {
                // Uses the path copied on the UI thread, since this method runs inside the load
                // worker.
                clsFExcel = new FExcel(m_strFilepath, false, false);
                // SelectWorkSheet takes a 1-based number, so sheet index 0 opens the first sheet.
                clsFExcel.SelectWorkSheet(m_intSheetNo + 1);
                bool IsDrCrColumnMapped = true;
                string temp = "";
                // The loop reads at most 65563 data rows, and it ends earlier at the first row
                // whose cheque, type and amount cells are all empty.
                for (int i = 2; i < 65565; i++)
                {
                    objBankData = new BankData();
                    int intFocusFieldId = m_ArrIdentifier[0].FocusFieldId;
                    try
                    {
                        // The cheque (slot 0), type (slot 4) and amount (slot 2) cells of the row
                        // are read with each slot's IdentifierId as the column number.
                        if (Convert.ToString(clsFExcel.GetCellText(i, Convert.ToInt16(m_ArrIdentifier[0].IdentifierId))) == "" &&
                            Convert.ToString((clsFExcel.GetCellText(i, Convert.ToInt32(m_ArrIdentifier[4].IdentifierId))).ToString()) == "" &&
                            Convert.ToString((clsFExcel.GetCellText(i, Convert.ToInt32(m_ArrIdentifier[2].IdentifierId))).ToString()) == "")
                            break;
                        // Every entry starts unticked.
                        objBankData.IsSelected = false;
                        objBankData.ChequeNo = Convert.ToString(clsFExcel.GetCellText(i, Convert.ToInt16(m_ArrIdentifier[0].IdentifierId)));
                        // Date slot 1. An empty cell skips all date handling, so Date and strDate
                        // are not assigned for that row.
                        if ((clsFExcel.GetCellText(i, Convert.ToInt16(m_ArrIdentifier[1].IdentifierId))).ToString() != string.Empty)
                        {
                            temp = (clsFExcel.GetCellText(i, Convert.ToInt16(m_ArrIdentifier[1].IdentifierId))).ToString();
                            // A day written with one digit is padded with a leading zero. For
                            // example, "5/03/2021" becomes "05/03/2021", which lets the dd-MM-yyyy
                            // pattern match.
                            if ((clsFExcel.GetCellText(i, Convert.ToInt16(m_ArrIdentifier[1].IdentifierId))).ToString().IndexOf("/") == 1 || (clsFExcel.GetCellText(i, Convert.ToInt16(m_ArrIdentifier[1].IdentifierId))).ToString().IndexOf("-") == 1)
                            {
                                temp = "0" + temp;
                            }
                            // strDate keeps the text as read, after padding, before any parsing.
                            objBankData.strDate = temp;
                            // The separator found in the text is reused in every pattern, so both
                            // "/" and "-" dates are accepted.
                            string strSep = temp.Contains("/") ? "/" : "-";
                            try
                            {
                                // The day-first reading is tried first. If it fails, the text is
                                // read as en-US and formatted month-first. If that fails too, a
                                // strict dd/MM/yyyy parse builds the date in the user's calendar
                                // type.
                                try
                                {
                                    temp = DateTime.ParseExact(temp, $"dd{strSep}MM{strSep}yyyy", null).ToString($"dd{strSep}MM{strSep}yyyy");
                                    var fromDate = Convert.ToDateTime(temp, CultureInfo.GetCultureInfo("en-US")).ToString($"dd{strSep}MM{strSep}yyyy");
                                    objBankData.Date = Date.DateToInt(Convert.ToDateTime(fromDate));
                                }
                                catch (Exception)
                                {
                                    var fromDate = Convert.ToDateTime(temp, CultureInfo.GetCultureInfo("en-US")).ToString($"MM{strSep}dd{strSep}yyyy");
                                    objBankData.Date = Date.DateToInt(Convert.ToDateTime(fromDate));
                                }
                            }
                            catch (Exception)
                            {
                                DateTime dtParsed = DateTime.ParseExact(temp, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                                // The Date is built from the parsed year, month and day under
                                // GlobalPref.CalenderType and cast to its integer form.
                                objBankData.Date = (int)new Date(dtParsed.Year, dtParsed.Month, dtParsed.Day, GlobalPref.CalenderType);
                            }
                        }
                        // Amount slot 2. An empty cell leaves Amount unassigned for this row.
                        if ((clsFExcel.GetCellText(i, Convert.ToInt32(m_ArrIdentifier[2].IdentifierId))).ToString() != string.Empty)
                        {
                            // Once an amount cell has been seen, a later row error stops the read
                            // with the amount message. Before that, each error is recorded and the
                            // loop moves on to the next row.
                            IsDrCrColumnMapped = false;
                            // A non-numeric amount throws, and that error is handled by the catch
                            // below.
                            objBankData.Amount = Convert.ToDecimal((clsFExcel.GetCellText(i, Convert.ToInt32(m_ArrIdentifier[2].IdentifierId))).ToString());
                        }
                        // The type cell is copied as text.
                        objBankData.Type = Convert.ToString((clsFExcel.GetCellText(i, Convert.ToInt32(m_ArrIdentifier[4].IdentifierId))).ToString());

                        if (objBankData.Type == "" && Convert.ToString(objBankData.Amount) == "" && objBankData.strDate == "")
                            break;
                        // Only a row that got this far without an exception is kept. Rows that
                        // throw are left out.
                        lstBankData.Add(objBankData);
                    }
                    catch (Exception ex)
                    {
                        // An exception whose message is empty is replaced with a prompt to map the
                        // right column.
                        string strFocusField = ex.Message.Length > 0 ? ex.Message : "please Map apropriate column With Amount";
                        string strBankField = ex.Message.Length > 0 ? ex.Message : "please Map apropriate column with Date";
                        if (IsDrCrColumnMapped == false)
                        {
                            m_strWorkerErrorMsg = strFocusField;
                            break;
                        }
                        else
                        {
                            m_strWorkerErrorMsg = strBankField;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // Errors outside the row loop, such as failing to open the workbook, go into
                // m_strWorkerErrorMsg. Rows read up to that point are kept.
                m_strWorkerErrorMsg = ex.Message;
            }
            finally
            {
                // The workbook is closed on every path, including after an error.
                clsFExcel.Close();
                if (MyConnection != null)
                {
                    if (MyConnection.State != System.Data.ConnectionState.Closed)
                    {
                        MyConnection.Close();
                    }
                }
            }

            // The rows read so far are returned even after an error, and the message travels
            // separately in m_strWorkerErrorMsg.
            return lstBankData.ToArray();
        }

        /// <summary>
        /// Reads one record per child of the root element. The mapped ids are 1-based child
        /// positions, matching the j + 1 ids given out by LoadFieldNamesFromXML.
        /// </summary>
        private BankData[] GetBankDataFromXML()
        {
            List<BankData> lstBankData = new List<BankData>();
            BankData objBankData = null;
            try
            {
                XmlDocument myXmlDoc = new XmlDocument();
                // With a null resolver, the document loads no external resources such as a DTD.
                myXmlDoc.XmlResolver = null;
                myXmlDoc.Load(txtDataFilePath.Text);
                XmlNodeList myXmlNodeList = myXmlDoc.DocumentElement.ChildNodes;
                // Each child of the root element is one statement record.
                for (int i = 0; i < myXmlNodeList.Count; i++)
                {
                    XmlNodeList mytempxmlNodelist = myXmlNodeList[i].ChildNodes;
                    objBankData = new BankData();
                    for (int j = 0; j < mytempxmlNodelist.Count; j++)
                    {
                        // A field is read only when the record has more children than the slot
                        // number. For example, the type in slot 4 needs at least five children.
                        switch (j)
                        {
                            case 1:
                                // An id of 0 means the field is not mapped, and the field is then
                                // skipped.
                                if (m_ArrIdentifier[1].IdentifierId != 0)
                                {
                                    // IdentifierId is 1-based, so id 3 reads the record's third
                                    // child element.
                                    objBankData.ChequeNo = mytempxmlNodelist[m_ArrIdentifier[1].IdentifierId - 1].InnerText;
                                    break;
                                }
                                break;
                            case 2:
                                if (m_ArrIdentifier[2].IdentifierId != 0)
                                {
                                    // Non-numeric text throws here. The catch below then ends the
                                    // whole read and keeps the records already added.
                                    objBankData.Amount = Convert.ToDecimal(mytempxmlNodelist[m_ArrIdentifier[2].IdentifierId - 1].InnerText);
                                    break;
                                }
                                break;
                            case 4:
                                if (m_ArrIdentifier[4].IdentifierId != 0)
                                {
                                    objBankData.Type = Convert.ToString(mytempxmlNodelist[m_ArrIdentifier[4].IdentifierId - 1].InnerText);
                                    break;
                                }
                                break;
                        }
                    }
                    // A record is added even when none of its fields were filled.
                    lstBankData.Add(objBankData);
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            return lstBankData.ToArray();
        }

        /// <summary>
        /// Reads every row of the mAccounts table from an Access .mdb file. Any other extension
        /// returns an empty array. Mapped ids are 1-based column ordinals.
        /// </summary>
        private BankData[] GetBankDataFromODBC()
        {
            List<BankData> lstBankData = new List<BankData>();
            BankData objBankData = null;
            try
            {
                // The comparison is case-sensitive on the last four characters, so only a
                // lower-case ".mdb" ending is read.
                if (txtDataFilePath.Text.Substring(txtDataFilePath.Text.Length - 4, 4) == ".mdb")
                {
                    OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + txtDataFilePath.Text + ";");
                    myConnection.Open();
                    // The table name is fixed, so the file must contain a table called mAccounts.
                    OleDbCommand myCommand = new OleDbCommand("SELECT * FROM mAccounts", myConnection);
                    OleDbDataAdapter myDa = new OleDbDataAdapter();
                    myDa.SelectCommand = myCommand;
                    DataSet myDs = new DataSet();
                    myDa.Fill(myDs);
                    foreach (DataRow row in myDs.Tables[0].Rows)
                    {
                        objBankData = new BankData();
                        if (m_ArrIdentifier[1].IdentifierId != 0)
                        {
                            // Ids are 1-based ordinals, so id 1 reads column 0 of the row.
                            objBankData.ChequeNo = row[m_ArrIdentifier[1].IdentifierId - 1].ToString();
                        }
                        if (m_ArrIdentifier[2].IdentifierId != 0)
                        {
                            // In this reader, slots 2 and 3 fill DebitAmount and CreditAmount.
                            objBankData.DebitAmount = Convert.ToDecimal(row[m_ArrIdentifier[2].IdentifierId - 1]);
                        }
                        if (m_ArrIdentifier[3].IdentifierId != 0)
                        {
                            objBankData.CreditAmount = Convert.ToDecimal(row[m_ArrIdentifier[3].IdentifierId - 1]);
                        }
                        lstBankData.Add(objBankData);
                    }
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            return lstBankData.ToArray();
        }

        /// <summary>
        /// The MDF type returns an empty array, so loading it shows no bank entries.
        /// </summary>
        private BankData[] GetBankDataFromMDF()
        {
            List<BankData> lstBankData = new List<BankData>();
            return lstBankData.ToArray();
        }

        /// <summary>
        /// Reads a comma-separated file. The first line is a header and is skipped. Reading stops
        /// at the first empty line. Fields are split on commas without quote handling, so a quoted
        /// comma splits a value.
        /// </summary>
        private BankData[] GetBankDataFromCSV()
        {


            List<BankData> lstBankData = new List<BankData>();
            BankData objBankData = new BankData();
            try
            {
                using (StreamReader sr = new StreamReader(txtDataFilePath.Text))
                {
                    String line;
                    string[] strDetails = null;
                    string[] strDetails1 = null;

                    if (((line = sr.ReadLine()) != null) && line.Length != 0)
                    {
                        strDetails = line.Split(',');
                    }
                    // An empty or missing first line means the file has no header, and nothing is
                    // read.
                    if (strDetails == null)
                        return lstBankData.ToArray();
                    while (((line = sr.ReadLine()) != null) && line.Length != 0)
                    {
                        strDetails1 = line.Split(',');
                        objBankData = new BankData();
                        // A slot is read only when the line has more fields than the slot number.
                        // For example, a line with three fields reaches indexes 0 to 2, so slot 3
                        // and CreditAmount are not read.
                        for (int i = 0; i < strDetails1.Length; i++)
                        {
                            switch (i)
                            {
                                case 1:
                                    if (m_ArrIdentifier[1].IdentifierId != 0)
                                    {
                                        // The slot's id picks the field. Id 2 reads
                                        // strDetails1[1].
                                        objBankData.ChequeNo = strDetails1[m_ArrIdentifier[1].IdentifierId - 1];
                                        break;
                                    }
                                    break;
                                case 2:
                                    if (m_ArrIdentifier[2].IdentifierId != 0)
                                    {
                                        // Convert.ToDecimal throws on non-numeric text, which ends
                                        // the whole read and keeps the lines already added.
                                        objBankData.DebitAmount = Convert.ToDecimal(strDetails1[m_ArrIdentifier[2].IdentifierId - 1]);
                                        break;
                                    }
                                    break;
                                case 3:
                                    if (m_ArrIdentifier[3].IdentifierId != 0)
                                    {
                                        objBankData.CreditAmount = Convert.ToDecimal(strDetails1[m_ArrIdentifier[3].IdentifierId - 1]);
                                        break;
                                    }
                                    break;
                            }
                        }
                        lstBankData.Add(objBankData);
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            return lstBankData.ToArray();
        }
        /// <summary>
        /// Works like the CSV reader but splits on single spaces, so repeated spaces produce empty
        /// fields.
        /// </summary>
        private BankData[] GetBankDataFromSDF()
        {
            List<BankData> lstBankData = new List<BankData>();
            BankData objBankData = new BankData();
            try
            {
                using (StreamReader sr = new StreamReader(txtDataFilePath.Text))
                {
                    String line;
                    string[] strDetails = null;
                    string[] strDetails1 = null;

                    if (((line = sr.ReadLine()) != null) && line.Length != 0)
                    {
                        // The header is split on single spaces, matching how the data lines are
                        // split.
                        strDetails = line.Split(' ');
                    }
                    if (strDetails == null)
                        return lstBankData.ToArray();
                    while (((line = sr.ReadLine()) != null) && line.Length != 0)
                    {
                        strDetails1 = line.Split(' ');
                        objBankData = new BankData();
                        // As in the CSV reader, a line needs at least four space-separated parts
                        // before slot 3 is read.
                        for (int i = 0; i < strDetails1.Length; i++)
                        {
                            switch (i)
                            {
                                case 1:
                                    if (m_ArrIdentifier[1].IdentifierId != 0)
                                    {
                                        objBankData.ChequeNo = strDetails1[m_ArrIdentifier[1].IdentifierId - 1];
                                        break;
                                    }
                                    break;
                                case 2:
                                    if (m_ArrIdentifier[2].IdentifierId != 0)
                                    {
                                        objBankData.DebitAmount = Convert.ToDecimal(strDetails1[m_ArrIdentifier[2].IdentifierId - 1]);
                                        break;
                                    }
                                    break;
                                case 3:
                                    if (m_ArrIdentifier[3].IdentifierId != 0)
                                    {
                                        objBankData.CreditAmount = Convert.ToDecimal(strDetails1[m_ArrIdentifier[3].IdentifierId - 1]);
                                        break;
                                    }
                                    break;
                            }
                        }
                        lstBankData.Add(objBankData);
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            return lstBankData.ToArray();
        }



        /// <summary>
        /// Pairs bank entries with voucher rows on the exact cheque text, colours matched and
        /// unmatched rows, and fills m_lstDataSource, which the Map Selected Row check reads.
        /// </summary>
        private void BindToGrids_old(BankData[] objBankData, Object[][] arrFocusData)
        {

            try
            {
                grdBankData.Clear();
                grdFocusData.Clear();
                List<BankData> lstObjBankData = objBankData.ToList();

                for (int i = 0; i < lstObjBankData.Count; i++)
                {
                    bool blnMatch = false;
                    for (int j = 0; j < arrFocusData.Length; j++)
                    {
                        int iFocusDateIndex = 0;
                        int j_FocusdDate = 0;
                        int iChequeIndex = 0;
                        int iRowIndex = 0;
                        int iAmount = 0;
                        int iAmountIndex = 0;
                        int k_BankData_Date = 0;
                        k_BankData_Date = Date.DateToInt(Convert.ToDateTime(lstObjBankData[i].Date));
                        iFocusDateIndex = grdFocusData.GetColumnIndex("ClearanceDate");


                        if (arrFocusData[j][iFocusDateIndex] != null)
                        {
                            j_FocusdDate = Convert.ToInt32(arrFocusData[j][iFocusDateIndex]);
                        }
                        iChequeIndex = GetChequeFieldIndex();
                        // A String.Compare result of 0 means the two cheque texts are identical,
                        // case included.
                        if (String.Compare(lstObjBankData[i].ChequeNo, Convert.ToString(arrFocusData[j][iChequeIndex])) == 0)
                        {
                            if (!blnMatch)
                            {
                                grdBankData.AddRow(lstObjBankData[i]);
                                grdBankData.SetRowColor(i, new SolidColorBrush(Colors.LightGreen));
                            }
                            blnMatch = true;
                            // A bank date that differs from the voucher date colours the voucher
                            // date cell red.
                            if (k_BankData_Date != j_FocusdDate)
                            {
                                grdFocusData.SetCellColor(i, iFocusDateIndex, new SolidColorBrush(Colors.Red));
                            }
                            iRowIndex = i;
                            iAmount = grdFocusData.GetColumnIndex("Amount");
                            if (lstObjBankData[i].CreditAmount != Convert.ToDecimal(arrFocusData[j][iAmountIndex]))
                            {
                                grdFocusData.SetCellColor(iRowIndex, iAmount, new SolidColorBrush(Colors.Red));
                            }
                            grdBankData.SetRowColor(i, new SolidColorBrush(Colors.LightGreen));
                            m_lstDataSource.Add(arrFocusData[j]);
                            grdFocusData.SetRowColor(i, new SolidColorBrush(Colors.Red));
                        }
                    }
                    if (!blnMatch)
                    {
                        grdBankData.AddRow(lstObjBankData[i]);
                        grdBankData.SetRowColor(i, new SolidColorBrush(Colors.LightBlue));
                        if (arrFocusData.Length == 0)
                        {
                            Object[] arrDatasource = new Object[arrFocusData[0].Length];
                            m_lstDataSource.Add(arrDatasource);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            grdFocusData.ArrayDataSource = m_lstDataSource.ToArray();
            grdFocusData.DataBind();
            grdFocusData.SetCellColor(5, 2, new SolidColorBrush(Colors.Red));
        }

        /// <summary>
        /// Pairs each voucher row with one bank entry in the same row position, so that the two
        /// side-by-side grids line up. It also writes the bank date into each matched voucher row
        /// and sets the three total labels.
        /// </summary>
        private void BindToGrids(BankData[] objBankData, Object[][] arrFocusData)
        {

            try
            {
                grdBankData.Clear();
                int iColumnIndex = GetChequeFieldIndex();
                int iAmountIndex = grdFocusData.GetColumnIndex("CreditAmount");
                int iDrAmountIndex = grdFocusData.GetColumnIndex("DebitAmount");
                List<int> lstLineNos = new List<int>();
                // One entry is added per voucher row, so entry k lines up with voucher row k in
                // the side-by-side grids.
                List<BankData> lstObjBankData = new List<BankData>();
                lstExistedBankData = new List<BankData>();

                // lstExistedBankData starts as a copy of the bank entries. A match removes the
                // entry, so what remains is the bank entries no voucher claimed, which Missing
                // Entries shows.
                lstExistedBankData = objBankData.ToList();
                int iCount = 0;
                decimal dTotalCrAmt = decimal.Zero;
                decimal dTotalDrAmt = decimal.Zero;
                decimal TotalAmt = decimal.Zero;
                BankData objBankData1 = null;
                // The credit and debit totals cover every voucher row, paired or not.
                for (int iFRow = 0; iFRow < arrFocusData.Length; iFRow++)
                {
                    // Convert.ToDecimal turns a null cell into 0, so an empty amount adds nothing.
                    dTotalCrAmt = dTotalCrAmt + Convert.ToDecimal(arrFocusData[iFRow][iAmountIndex]);
                    dTotalDrAmt = dTotalDrAmt + Convert.ToDecimal(arrFocusData[iFRow][iDrAmountIndex]);
                    // This loop runs at most once per voucher row. Every branch breaks, so it only
                    // guards against an empty bank list, in which case no placeholder is added.
                    foreach (BankData objbankData in objBankData)
                    {
                        // For example, if voucher cheque 1001 appears twice among the unclaimed
                        // bank entries, iCount is 2 and the amount test below chooses between
                        // them.
                        iCount = (int)lstExistedBankData.Where(p => p.ChequeNo == Convert.ToString(arrFocusData[iFRow][iColumnIndex])).Count();
                        // A cheque number that occurs only once among the unclaimed entries is
                        // taken whatever its amount.
                        if (iCount == 1)
                        {
                            objBankData1 = lstExistedBankData.Where(p => p.ChequeNo == Convert.ToString(arrFocusData[iFRow][iColumnIndex])).FirstOrDefault();
                            if (objBankData1.Date != 0)
                            {
                                // The bank date is written into slot 3 of the voucher row. A zero
                                // date leaves the slot unchanged.
                                arrFocusData[iFRow][3] = objBankData1.Date;
                            }
                            // The claimed entry takes this voucher's position in the paired list
                            // and leaves the unclaimed list, so a later voucher cannot take it
                            // again.
                            lstObjBankData.Add(objBankData1);
                            lstExistedBankData.Remove(objBankData1);
                            break;
                        }
                        else if (iCount >= 2)
                        {
                            // Among duplicates, the first entry whose Amount equals the voucher's
                            // credit or debit amount wins. With credit 500 and debit 0, a bank
                            // entry of 500 is taken.
                            objBankData1 = lstExistedBankData.Where(p => p.ChequeNo == Convert.ToString(arrFocusData[iFRow][iColumnIndex]) & (p.Amount == Convert.ToDecimal(arrFocusData[iFRow][iAmountIndex]) || p.Amount == Convert.ToDecimal(arrFocusData[iFRow][iDrAmountIndex]))).FirstOrDefault();
                            // When no amount matches, a blank entry holds the position, and the
                            // Remove below then has nothing to remove.
                            lstObjBankData.Add(objBankData1 != null ? objBankData1 : new BankData
                            {
                                ChequeNo = "",
                                strDate = string.Empty,
                                Date = 0,
                                Type = ""

                            });
                            if (objBankData1 != null && objBankData1.Date != 0)
                            {
                                arrFocusData[iFRow][3] = objBankData1.Date;
                            }
                            // Removing the chosen entry keeps it from being paired with a later
                            // voucher that has the same cheque.
                            lstExistedBankData.Remove(objBankData1);
                            break;
                        }
                        else
                        {
                            // A voucher with no matching cheque gets an empty BankData, so that
                            // the next voucher still lines up with its own bank row.
                            lstObjBankData.Add(new BankData());
                            break;
                        }
                    }
                }
                // This is captured before the unclaimed entries are appended, so Select Matched
                // only sees entries that were paired with a voucher.
                arrBankMatchedData = lstObjBankData.ToArray();
                // Each unclaimed bank entry goes below the paired rows, and a voucher row is added
                // for it so that both grids have the same number of rows.
                foreach (BankData obj in lstExistedBankData)
                {
                    lstObjBankData.Add(obj);
                    grdFocusData.AddRowToGrid();
                }
                foreach (BankData bd in lstObjBankData.ToArray())
                {
                    // Each amount is rounded to the currency precision before it is summed, so the
                    // total agrees with the amounts shown.
                    TotalAmt = TotalAmt + Math.Round(bd.Amount, GlobalPref.DefCurrency.NoofDecimals);
                }
                // The bank grid shows the paired entries first and the unclaimed ones after them.
                grdBankData.DataSource = (Object[])lstObjBankData.ToArray();
                grdBankData.DataBind();
                // The voucher grid is rebound from arrFocusData, which now holds the copied bank
                // dates. An empty voucher array leaves the grid cleared.
                grdFocusData.Clear();
                if (arrFocusData.Length != 0)
                {
                    grdFocusData.ArrayDataSource = arrFocusData;
                    grdFocusData.DataBind();
                }
                // Each label is rebuilt from a fixed English prefix plus a rounded total. For
                // example, credits of 100.254 and 50 with two decimals show "Total Credit Amount :
                // 150.25".
                lblTotalCrAmt.Content = "Total Credit Amount : ";
                lblTotalDrAmt.Content = "Total Debit Amount : ";
                lblTotalAmt.Content = "Total Amount : ";
                lblTotalCrAmt.Content = lblTotalCrAmt.Content + Math.Round(dTotalCrAmt, GlobalPref.DefCurrency.NoofDecimals).ToString();
                lblTotalDrAmt.Content = lblTotalDrAmt.Content + Math.Round(dTotalDrAmt, GlobalPref.DefCurrency.NoofDecimals).ToString();
                lblTotalAmt.Content = lblTotalAmt.Content + Math.Round(TotalAmt, GlobalPref.DefCurrency.NoofDecimals).ToString();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Finds the voucher grid column of the Focus field mapped in the cheque row, mapping
        /// position 0.
        /// </summary>
        private int GetChequeFieldIndex()
        {
            int iFieldId = m_ArrIdentifier[0].FocusFieldId;
            string strFieldName = GetFieldNameByFieldId(iFieldId);
            return grdFocusData.GetColumnIndex(strFieldName);
        }

        private string GetFieldNameByFieldId(int iFieldId)
        {
            if (m_arrAllFields != null && m_arrAllFields.Length != 0)
            {
                // First throws when no field has this id, and the callers' catch blocks report
                // that error.
                return (from p in m_arrAllFields where p.FieldId == iFieldId select p.FieldName).First();
            }
            return "";
        }

        /// <summary>
        /// Returns the position of the id in m_arrAllFields, or -1 when the id is absent or no
        /// fields are loaded.
        /// </summary>
        private int GetFieldIndexByFieldId(int iFieldId)
        {
            if (m_arrAllFields != null && m_arrAllFields.Length != 0)
            {
                for (int i = 0; i < m_arrAllFields.Length; i++)
                {
                    if (m_arrAllFields[i].FieldId == iFieldId)
                    {
                        return i;
                    }
                }
            }
            else
            {
                return -1;
            }
            return -1;
        }

        private int GetFieldIdFieldName(string strFieldName)
        {
            if (m_arrAllFields != null && m_arrAllFields.Length != 0)
            {
                // First throws when the field name is absent. The method returns 0 when no fields
                // are loaded.
                return Convert.ToInt32((from p in m_arrAllFields where string.Compare(p.FieldName, strFieldName) == 0 select p.FieldId).First());
            }
            return 0;
        }


        /// <summary>
        /// Lists the header cells of row 1 as bank column choices, with ids equal to their 1-based
        /// column numbers. The list stops at the first empty header or at column 254. A mapping
        /// saved for a file of the same name is then restored.
        /// </summary>
        private void LoadFieldNamesFromExcel(string strFilePath)
        {
            OleDbConnection MyConnection = null;
            // The blank entry with ID -1 stays first, so a mapping row can still show as unmapped.
            List<IdNamePair> fieldNames = new List<IdNamePair>()
                                 {
                                     {new IdNamePair {ID = -1, Name = ""}}
                                 };
            try
            {
                List<IdNamePair> lstIdNamePair = new List<IdNamePair>();
                // The browsed file is opened here on the UI thread to read its headers.
                // GetBankDataFromExcel opens it again on the worker when loading.
                clsFExcel = new FExcel(strFilePath, false, false);

                clsFExcel.SelectWorkSheet(m_intSheetNo + 1);

                // For example, headers in columns 1 to 3 with column 4 empty give choices 1, 2 and
                // 3 after the blank one.
                for (int i = 1; i < 255; i++)
                {
                    if (((clsFExcel.GetCellText(1, i)).ToString().Length) > 0)
                    {
                        fieldNames.Add(new IdNamePair { ID = i, Name = ((clsFExcel.GetCellText(1, i)).ToString()) });
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
                // A file that cannot be read clears the path, so Load then asks for a file.
                txtDataFilePath.Text = string.Empty;
            }
            finally
            {
                clsFExcel.Close();
                if (MyConnection != null)
                {
                    if (MyConnection.State != System.Data.ConnectionState.Closed)
                    {
                        MyConnection.Close();
                    }
                }
            }
            // The choices are replaced even after a read error, and then only the blank entry
            // remains.
            m_GridColumnDetailsImportFieldName.ComboDataSource = fieldNames.ToArray();
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
            grdFieldName.DataBind();
            // Mappings are stored in the temp folder under the file name without its extension, so
            // a file of the same name in any folder reuses the mapping.
            string strMapDetailsFilePath = System.IO.Path.GetTempPath() + System.IO.Path.GetFileNameWithoutExtension(txtDataFilePath.Text) + ".xml";
            if (!System.IO.File.Exists(strMapDetailsFilePath))
            {
                return;
            }
            else
            {
                List<Identifier> lstId = new List<Identifier>();
                try
                {
                    using (StreamReader sr = new StreamReader(strMapDetailsFilePath))
                    {
                        // The mapping is written as Identifier[] and read back as
                        // List<Identifier>. XmlSerializer gives both types the same root element,
                        // so the read succeeds.
                        System.Xml.Serialization.XmlSerializer deserializer = new XmlSerializer(typeof(List<Identifier>));
                        lstId = (List<Identifier>)deserializer.Deserialize(sr);
                        sr.Close();
                    }
                }
                catch (Exception)
                {
                }
                // An unreadable or empty mapping file is ignored and the current mapping rows
                // stay.
                if (lstId.Count > 0)
                {
                    // The restored rows replace the mapping rows in grdFieldName, so the next Load
                    // uses them. Only this Excel loader restores a saved mapping.
                    grdFieldName.DataSource = (Object[])lstId.ToArray();
                }
            }
        }

        /// <summary>
        /// Loads the whole sheet named Table. HDR=Yes treats row 1 as headers, and IMEX=1 reads
        /// mixed columns as text. Any extension other than .xls or .xlsx leaves the connection
        /// null.
        /// </summary>
        public static DataTable GetDataTableExcel(string strFileName, string Table)
        {
            string constr = string.Empty;
            OleDbConnection MyConnection = null;
            // The extension test is case-sensitive, so ".XLS" matches neither branch.
            if (System.IO.Path.GetExtension(strFileName) == ".xls")
            {
                MyConnection = new OleDbConnection("Provider=Microsoft.Jet.OleDb.4.0; " + "Data Source = " + strFileName + "; " + "Extended Properties = \"Excel 8.0;HDR=Yes;IMEX=1\";");
            }
            else if (System.IO.Path.GetExtension(strFileName) == ".xlsx")
            {
                // The ACE provider opens .xlsx files, while the extended properties still name
                // Excel 8.0.
                MyConnection = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0; " + "Data Source = " + strFileName + "; " + "Extended Properties = \"Excel 8.0;HDR=Yes;IMEX=1\";");
            }
            MyConnection.Open();
            // Any "]" in the sheet name is doubled so that the name stays inside the brackets.
            OleDbDataAdapter oda = new OleDbDataAdapter("SELECT * FROM [" + Convert.ToString(Table).Replace("]", "]]") + "]", MyConnection);
            DataSet ds = new DataSet();
            oda.Fill(ds);
            // Only the first table of the filled set is returned.
            return ds.Tables[0];
        }
        /// <summary>
        /// Offers the child element names of the first record as columns, numbered from 1.
        /// </summary>
        private void LoadFieldNamesFromXML()
        {
            // Unlike the Excel loader, no blank -1 entry is added, so each choice names a real
            // element.
            List<IdNamePair> fieldNames = new List<IdNamePair>();
            try
            {
                XmlDocument myXmlDoc = new XmlDocument();
                myXmlDoc.XmlResolver = null;
                myXmlDoc.Load(txtDataFilePath.Text);
                XmlNodeList myXmlNodeList = myXmlDoc.DocumentElement.ChildNodes;
                if (myXmlNodeList.Count > 0)
                {
                    // Only the first record's children name the columns. Later records are read by
                    // position, so their children must come in the same order.
                    XmlNodeList mytempxmlNodelist = myXmlNodeList[0].ChildNodes;
                    for (int j = 0; j < mytempxmlNodelist.Count; j++)
                    {
                        fieldNames.Add(new IdNamePair { ID = j + 1, Name = mytempxmlNodelist[j].Name });
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            m_GridColumnDetailsImportFieldName.ComboDataSource = fieldNames.ToArray();
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
        }

        private void LoadFieldNamesFromODBC()
        {
            List<IdNamePair> fieldNames = new List<IdNamePair>();
            try
            {
                if (txtDataFilePath.Text.Substring(txtDataFilePath.Text.Length - 4, 4) == ".mdb")
                {
                    OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + txtDataFilePath.Text + ";");
                    myConnection.Open();
                    OleDbCommand myCommand = new OleDbCommand("SELECT * FROM mAccounts", myConnection);
                    DataTable dt;
                    // Each row of the schema table describes one column. Column 0 of each row
                    // holds the column name, which is offered with a running 1-based number.
                    dt = myCommand.ExecuteReader(CommandBehavior.KeyInfo).GetSchemaTable();
                    int iCount = 1;
                    foreach (DataRow row in dt.Rows)
                    {
                        // In the schema table, column 0 is ColumnName, so each row yields one
                        // column name of mAccounts.
                        DataColumn column = dt.Columns[0];
                        IdNamePair objIdNamePair = new IdNamePair { ID = iCount++, Name = row[column].ToString() };
                        fieldNames.Add(objIdNamePair);
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            m_GridColumnDetailsImportFieldName.ComboDataSource = fieldNames.ToArray();
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
        }

        /// <summary>
        /// The MDF type gets an empty choice list, matching its empty reader.
        /// </summary>
        private void LoadFieldNamesFromMDF()
        {
            List<IdNamePair> fieldNames = new List<IdNamePair>();
            m_GridColumnDetailsImportFieldName.ComboDataSource = fieldNames.ToArray();
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
        }

        /// <summary>
        /// Offers the comma-separated header names of the first line as columns, numbered from 1.
        /// </summary>
        private void LoadFieldNamesFromCSV()
        {
            List<IdNamePair> fieldNames = new List<IdNamePair>();
            try
            {
                using (StreamReader sr = new StreamReader(txtDataFilePath.Text))
                {
                    String line;
                    string[] strDetails = null;

                    if (((line = sr.ReadLine()) != null) && line.Length != 0)
                    {
                        strDetails = line.Split(',');
                        for (int i = 0; i < strDetails.Length; i++)
                        {
                            // For example, a header line "a,b,c" gives choices 1 a, 2 b and 3 c.
                            fieldNames.Add(new IdNamePair { ID = i + 1, Name = strDetails[i] });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            m_GridColumnDetailsImportFieldName.ComboDataSource = fieldNames.ToArray();
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
        }

        private void LoadFieldNamesFromSDF()
        {
            List<IdNamePair> fieldNames = new List<IdNamePair>();
            try
            {
                using (StreamReader sr = new StreamReader(txtDataFilePath.Text))
                {
                    String line;
                    string[] strDetails = null;

                    if (((line = sr.ReadLine()) != null) && line.Length != 0)
                    {
                        // Two spaces in a row give an empty name between them, which still takes a
                        // number.
                        strDetails = line.Split(' ');
                        for (int i = 0; i < strDetails.Length; i++)
                        {
                            fieldNames.Add(new IdNamePair { ID = i + 1, Name = strDetails[i] });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            m_GridColumnDetailsImportFieldName.ComboDataSource = fieldNames.ToArray();
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
        }
        #endregion


        #region Grid event methods
        private void grdFieldName_CellEnter(object Sndr, FControls.FGrid.CellEnterEventArgs e)
        {
            // In the Focus field column, only the row at index 1 (the date row) can be changed.
            // The other rows keep their default Focus fields.
            if (e.ColumnName == "FocusFieldId" && e.RowIndex == 1)
            {
                e.ReadOnly = false;
            }
            else if (e.ColumnName == "FocusFieldId")
            {
                e.ReadOnly = true;
            }
        }

        private void grdFieldName_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            if (e.ColumnName == "ImportFocusFieldName")
            {
            }
            else if (e.ColumnName == "ImportFieldName")
            {
            }
        }
        #endregion

        #region Events

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The screen is hosted in an MDI tab. Closing it removes that tab, and the cast throws
            // if the parent is anything else.
            FMDITabItem objFMDITabItem = (FMDITabItem)Parent;
            FMDITab objFMDITab = (FMDITab)((FMDITabItem)Parent).Parent;
            objFMDITab.RemoveTabItem(objFMDITabItem);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // A new file invalidates the loaded data, so both grids and the path are cleared
            // first.
            grdBankData.Clear();
            grdFocusData.Clear();
            txtDataFilePath.Text = "";
            OpenFileDialog objOFD = new OpenFileDialog();
            string strFileType = cmbFileType.Text.ToString();
            switch (strFileType)
            {
                case "Excel":
                    objOFD.Filter = "Excel Files(.xls)|*.xls|Excel Files(.xlsx)|*.xlsx";
                    break;
                case "XML":
                    objOFD.Filter = "XML files|*.xml";
                    break;
                case "ODBC":
                    objOFD.Filter = "Access Db(*.mdb)|*.mdb";
                    break;
                case "MDF":
                    objOFD.Filter = "MDF|*.mdf";
                    break;
                case "CSV":
                    objOFD.Filter = "CSV|*.csv";
                    break;
                case "SDF":
                    objOFD.Filter = "SDF|*.sdf";
                    break;
            }
            objOFD.ShowDialog();
            txtDataFilePath.Text = (objOFD.FileName);

            string strFileName = objOFD.FileName;
            // A cancelled dialog returns an empty file name, which leaves the mapping choices as
            // they were.
            if (strFileName.Trim().Length == 0)
                return;
            if (!System.IO.File.Exists(strFileName))
            {
                return;
            }
            strFileType = cmbFileType.Text.ToString();
            switch (strFileType)
            {
                case "Excel":
                    LoadFieldNamesFromExcel(strFileName);
                    break;
                case "XML":
                    LoadFieldNamesFromXML();
                    break;
                case "ODBC":
                    LoadFieldNamesFromODBC();
                    break;
                case "MDF":
                    LoadFieldNamesFromMDF();
                    break;
                case "CSV":
                    LoadFieldNamesFromCSV();
                    break;
                case "SDF":
                    LoadFieldNamesFromSDF();
                    break;
            }
        }


        /// <summary>
        /// Validates file, account, dates and mapping on the UI thread, then loads the vouchers and
        /// the statement on a background worker.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {

            grdBankData.Clear();
            grdFocusData.Clear();
            m_lstDataSource = new List<object[]>();
            if (txtDataFilePath.Text.Length == 0)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgBRSFileSelect").ToString(), GlobalPref.GetResourceValueResx("msgBRSFileSelect").ToString());
                return;
            }
            if (!System.IO.File.Exists(txtDataFilePath.Text))
            {
                txtDataFilePath.Text = "";
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgBRSNoFile").ToString(), GlobalPref.GetResourceValueResx("msgBRSNoFile").ToString());
                return;
            }
            // SelectedID -1 means no account is chosen.
            if (ocAccount.SelectedID == -1)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString(), GlobalPref.GetResourceValueResx("msgBRSNoBankAcc").ToString());
                return;
            }
            if (dtpStartDate.Date > dtpEndDate.Date)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgBRSInvalidDates").ToString(), GlobalPref.GetResourceValueResx("msgBRSInvalidDates").ToString());
                return;
            }
            // bInvalid starts true, so the load is refused unless at least one row maps Focus
            // field 6, 7 or 8. An id of 0 on any such row refuses it too.
            bool bInvalid = true;
            // The mapping rows are captured here. The worker and the readers index into them by
            // position.
            m_ArrIdentifier = (from p in (Object[])grdFieldName.DataSource select p).OfType<Identifier>().ToArray();
            foreach (Identifier I in m_ArrIdentifier)
            {
                if ((I.FocusFieldId == 6) || (I.FocusFieldId == 7) || (I.FocusFieldId == 8))
                {
                    if (I.IdentifierId == 0)
                    {
                        bInvalid = true;
                        break;
                    }
                    else if (I.IdentifierId != 0)
                    {
                        bInvalid = false;
                    }
                }
            }
            if (bInvalid)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgBRSNoMapData").ToString(), GlobalPref.GetResourceValueResx("msgBRSNoMapData").ToString());
                return;
            }

            grFileMappingData.IsEnabled = true;
            spButtons.IsEnabled = true;
            try
            {
                BackgroundWorkerProcess_LoadDetails();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Convert Object Array To C# Objects For Bank Reconsile Struct
        /// </summary>
        private BankReconciliationStruct[] ConvertObjectArrayToBankReconsile(Object[][] arrObj)
        {
            List<BankReconciliationStruct> lstBankReconsile = new List<BankReconciliationStruct>();
            try
            {
                for (int i = 0; i < m_ArrIdentifier.Length; i++)
                {
                    BankReconciliationStruct objBankReconsile = new BankReconciliationStruct();
                    Identifier objIdentifier = m_ArrIdentifier[i];
                    string strColumnHeader = GetFieldNameByFieldId(objIdentifier.IdentifierId);
                }
            }
            catch (Exception ex)
            {
                lstBankReconsile.Clear();
                SetValidationMessage(true,ex.Message);
            }
            return lstBankReconsile.ToArray();
        }
        private void dgBankData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void dgFocusDataData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }



        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox objData = sender as CheckBox;
            if (Convert.ToBoolean(objData.IsChecked))
            {
            }
            else
            {
            }
        }





        /// <summary>
        /// Changing the type empties both grids, because the rows shown came from the previous
        /// type's reader.
        /// </summary>
        private void cmbFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            grdBankData.Clear();
            grdFocusData.Clear();
        }


        private void btnViewData_Click(object sender, RoutedEventArgs e)
        {
        }

        private void grdBankData_RightClick(object sender, FGrid.RightClickEventArgs e)
        {
            // The right-clicked cell is stored for the context menu command that follows.
            m_iCol = e.ColumnIndex;
            m_iRow = e.RowIndex;
        }
        /// <summary>
        /// "Map Selected Row" copies the clearance date of the right-clicked bank row onto the same
        /// voucher row, posts, and reloads. "Post to Voucher" opens a new voucher for the entry.
        /// </summary>
        private void grdBankData_ContextMenuClick(object sender, FGrid.ContextMenuEventArgs e)
        {
            try
            {
                if (String.Compare(Convert.ToString(e.Name), "Map Selected Row") == 0)
                {
                    string strData = Convert.ToString(grdBankData[m_iRow, m_iCol]);
                    // This acts only when exactly one voucher row is selected.
                    if (grdFocusData.SelectedRowIndex.Length == 1)
                    {
                        int iSelectAll = grdFocusData.GetColumnIndex("bSelectAll");
                        int iFocusData = grdFocusData.GetColumnIndex("ClearenceDate");
                        int iBankdata = grdBankData.GetColumnIndex("ClearenceDate");
                        // The voucher row must already be ticked. The check reads m_lstDataSource,
                        // which is only refilled by BindToGrids_old.
                        if (m_lstDataSource != null && m_lstDataSource.Count > 0 && Convert.ToBoolean(m_lstDataSource[m_iRow][iSelectAll]))
                        {
                            if (FMessageBox.Show(GlobalPref.GetResourceValueResx("grdMapQ_BI").ToString(), GlobalPref.GetResourceValueResx("wndBRSImport").ToString(), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                // The bank date text at the right-clicked row is turned into an
                                // integer date and written to the voucher row at the same
                                // position.
                                string strDate = Convert.ToString(grdBankData.GetText(m_iRow, iBankdata));
                                if (strDate.Trim().Length > 0)
                                {
                                    int iDate = Date.DateToInt(Convert.ToDateTime(strDate));
                                    grdFocusData.SetCellText(m_iRow, iFocusData, iDate, true);
                                }
                                // If the post fails, the handler stops without reloading.
                                if (!PostBrsData())
                                {
                                    return;
                                }
                                // GetBRS refreshes m_objBankReconciliationDtls from the server.
                                GetBRS(0);
                                grdFocusData.UnselectRow();
                            }
                            else
                            {
                                grdFocusData.UnselectRow();
                            }
                        }
                    }
                }
                else if (String.Compare(Convert.ToString(e.Name), "Post to Voucher") == 0)
                {

                    // A new voucher is prepared with today's date, the current user and voucher
                    // type 0.
                    Transaction objTransaction = new Transaction();
                    objTransaction.Header.Date = Date.DateToInt(DateTime.Now);
                    int iDueDateIndex = grdBankData.GetColumnIndex("iDueDate");
                    try
                    {
                        // Any failure reading the due date is ignored, and the voucher opens
                        // without one.
                        int iDueDate = Convert.ToInt32(grdBankData.GetText(m_iRow, iDueDateIndex));
                        objTransaction.BodyData[0].DueDate = iDueDate;
                    }
                    catch (Exception)
                    {
                    }
                    
                    objTransaction.Header.EnteredBy = GlobalPref.UserId;
                    objTransaction.Header.VoucherType = 0;
                    // Both amounts are read from the bank row last right-clicked, m_iRow.
                    decimal CreditAmount = GetCreditDebitAmount(false);
                    decimal DebitAmount = GetCreditDebitAmount(true);

                    List<TransBody> lstBody = new List<TransBody>();
                    TransBody textileBody = new TransBody();
                    textileBody.Book = 0;
                    textileBody.Code = 0;
                    lstBody.Add(textileBody);
                    // BodyData is replaced with a single body row whose book and code are 0.
                    objTransaction.BodyData = lstBody.ToArray();
                    // The voucher window is modal, so the reload test below runs only after it
                    // closes.
                    Window wnd = new wndVoucherPopup(objTransaction);
                    wnd.ShowDialog();
                    // The list is reloaded only when the voucher window returns false.
                    if (wnd.DialogResult == false)
                    {
                        GetBRS(0);
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Returns the credit (bCredit true) or debit amount of the bank row at m_iRow, and 0 when
        /// no such row exists.
        /// </summary>
        private decimal GetCreditDebitAmount(bool bCredit)
        {
            decimal dAmount = decimal.Zero;
            try
            {
                BankData[] arrbd = (from p in (Object[])grdBankData.DataSource select p).OfType<BankData>().ToArray();
                for (int i = 0; i < arrbd.Length; i++)
                {
                    if (i == m_iRow)
                    {
                        if(bCredit)
                        dAmount = arrbd[i].CreditAmount;
                        else
                            dAmount = arrbd[i].DebitAmount;
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            return dAmount;
        }
        /// <summary>
        /// To Post the details
        /// </summary>
        private void btnPost_Click(object sender, RoutedEventArgs e)
        {

            // A failed post, or one with no eligible rows, returns before any reload.
            if (!PostBrsData())
            {
                return;
            }
            // Fetches the vouchers again, so the status and dates reflect the post.
            GetBRS(0);
            BankData[] objBankData = null;

            objBankData = (from p in (Object[])grdBankData.DataSource select p).OfType<BankData>().ToArray();
            // Placeholder rows carry an empty or null cheque number. They are dropped so they are
            // not paired again.
            objBankData = (from p in objBankData where p.ChequeNo != string.Empty && p.ChequeNo != null select p).ToArray();
            // The fresh voucher rows are paired again with the bank entries still shown, without
            // reading the file a second time.
            BindToGrids(objBankData, (Object[][])m_objBankReconciliationDtls.DataArray);
        }

        /// <summary>
        /// To Send Data to DB for Posting
        /// </summary>
        /// <returns></returns>
        private bool PostBrsData()
        {
            try
            {
                BankReconciliationDtls objBankReconciliationDtls = new BankReconciliationDtls();
                if (grdFocusData != null)
                {
                    List<BankReconciliationStruct> lst = new List<BankReconciliationStruct>();
                    Object[][] objData = grdFocusData.ArrayDataSource;
                    if (objData == null)
                        return false;
                    // Only rows that are ticked and have a clearance date above 0 are posted.
                    Object[][] arrData = (from p in objData where Convert.ToBoolean(p[GetIndexOfChecked()]) && Convert.ToInt32(p[GetIndexOfClearanceDate()]) > 0 select p).ToArray();
                    if (arrData != null && arrData.Length > 0)
                    {
                        // Each eligible row becomes a BankReconciliationStruct. A conversion error
                        // in GetDataFromGrid gives an empty array, and nothing is posted.
                        objBankReconciliationDtls.BankReconciliationStruct = GetDataFromGrid(arrData);
                        if (objBankReconciliationDtls.BankReconciliationStruct != null && objBankReconciliationDtls.BankReconciliationStruct.Length > 0)
                        {
                            objBankReconciliationDtls.LogId = GlobalPref.LogId;
                            objBankReconciliationDtls.Source = ActionSource.BRS_GetAll;
                            objBankReconciliationDtls.ScreenTypeId = Convert.ToInt16(m_objScreenTypeId);
                            objBankReconciliationDtls.ImportFileName = txtDataFilePath.Text;
                            // The request is stored in the field that DoWork_PostDetails sends.
                            m_objBRSPostDtls = objBankReconciliationDtls;
                            // DoWork_PostDetails is called directly rather than through a worker,
                            // so the post runs on the UI thread and waits for the server's reply.
                            DoWork_PostDetails(null, null);
                            if (m_strWorkerErrorMsg != null && m_strWorkerErrorMsg.Length > 0)
                            {
                                // The server's message is a resource key, shown as its localized text.
                                FMessageBox.Show(GlobalPref.GetResourceValueResx(m_strWorkerErrorMsg).ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                // A server error still returns true, so the callers go on to
                                // reload after the message.
                                return true;
                            }
                            SetValidationMessage(false, GlobalPref.GetResourceValueResx("msgPOstSuccess_BI").ToString());
                        }
                    }
                    else
                    {
                        // With no ticked row that has a date, the method returns false and the
                        // callers skip the reload.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// To Convert Object Array In To BankReconsile
        /// </summary>
        /// <param name="arrObjectArray"></param>
        /// <returns></returns>
        private BankReconciliationStruct[] GetDataFromGrid(Object[][] arrObjectArray)
        {
            List<BankReconciliationStruct> lst = new List<BankReconciliationStruct>();
            try
            {
                for (int i = 0; i < arrObjectArray.Length; i++)
                {
                    BankReconciliationStruct objBrs = new BankReconciliationStruct();
                    // The clearance date comes from the iDueDate column, which is the only
                    // editable field column.
                    objBrs.ClearenceDate = Convert.ToInt32(arrObjectArray[i][GetIndexOfClearanceDate()]);
                    objBrs.IsChecked = Convert.ToBoolean(arrObjectArray[i][GetIndexOfChecked()]);
                    objBrs.TransactionId = Convert.ToString(arrObjectArray[i][GetIndexOfTransaction()]);
                    // YearId is read from the hidden column added after the visible fields.
                    objBrs.YearId = Convert.ToInt32(arrObjectArray[i][grdFocusData.GetColumnIndex("YearId")]);
                    objBrs.VoucherNo = Convert.ToString(arrObjectArray[i][grdFocusData.GetColumnIndex("sVoucherNo")]);
                    objBrs.ChequeNo = Convert.ToString(arrObjectArray[i][grdFocusData.GetColumnIndex("sChequeNo")]);
                    // Status is 1 when the row shows the localized "pending" text, and 0
                    // otherwise.
                    objBrs.Status = Convert.ToString(arrObjectArray[i][grdFocusData.GetColumnIndex("BRSStatus")]) == GlobalPref.GetResourceValueResx("BR_Pending").ToString() ? Convert.ToByte(1) : Convert.ToByte(0);
                    lst.Add(objBrs);
                }
            }
            catch (Exception ex)
            {
                lst.Clear();
                // Any conversion error drops the whole batch, so nothing is posted.
                MessageBox.Show(ex.Message);
            }
            return lst.ToArray();
        }

        /// <summary>
        /// The clearance date lives in the iDueDate column.
        /// </summary>
        private int GetIndexOfClearanceDate()
        {
            return grdFocusData.GetColumnIndex("iDueDate");
        }

        private int GetIndexOfTransaction()
        {
            return grdFocusData.GetColumnIndex("iTransactionId");
        }

        private int GetIndexOfChecked()
        {
            return grdFocusData.GetColumnIndex("bSelectAll");
        }

        /// <summary>
        /// Returns the tick column index, the same result as GetIndexOfChecked.
        /// </summary>
        private int GetIndexOfBRS()
        {
            return grdFocusData.GetColumnIndex("bSelectAll");
        }

        /// <summary>
        /// Runs when a tick changes in the voucher grid, and reads the bank clearance date at the
        /// same row position.
        /// </summary>
        private void grdFocusData_CheckedChanged(object sender, FGrid.CheckedChangedEventArgs e)
        {
            try
            {

                string strChequeNo = Convert.ToString(grdBankData.GetValue(e.RowIndex, "ClearenceDate"));
                if (strChequeNo.Trim().Length > 0)
                {
                    Date objDate = new Date(Convert.ToInt32(strChequeNo), GlobalPref.CalenderType);
                    var dtValue = objDate.Value;
                    int ClearenceDateindexforBank = grdBankData.GetColumnIndex("ClearenceDate");
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Opens the voucher of the double-clicked row. When iTransactionId holds a comma-separated
        /// list, the first id is used.
        /// </summary>
        private async void grdFocusData_DoubleClick(object Sndr, FGrid.DoubleClickEventArgs e)
        {
            try
            {
                // A double-click on an empty cell does nothing.
                if (grdFocusData[e.RowIndex, e.ColumnIndex] != null)
                {
                    Transaction objTransaction = new Transaction();
                    int iTransactionIndex = grdFocusData.GetColumnIndex("iTransactionId");
                    // For example, a transaction cell holding "120,121" opens transaction 120.
                    long iTransationId = Convert.ToInt64((((grdFocusData.GetText(e.RowIndex, iTransactionIndex)).ToString()).Split(',')).ToArray()[0]);
                    iTransactionIndex = grdFocusData.GetColumnIndex("iVoucherType");
                    var iVoucherType = Convert.ToInt32(grdFocusData.GetValue(e.RowIndex, iTransactionIndex));
                    wndVoucherPopup objwndVoucherPopUp = new wndVoucherPopup();
                    // The voucher loads asynchronously, and the handler resumes on the UI thread
                    // afterwards.
                    await objwndVoucherPopUp.LoadDocAsync(0, iTransationId, LoadTransactionBy.ByTransaction);
                    // The list is reloaded only when the voucher window returns false.
                    if (((Window)objwndVoucherPopUp).DialogResult == false)
                    {
                        GetBRS(0);
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Customize Columns, Edit Voucher Based on e.Name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdFocusData_ContextMenuClick(object sender, FGrid.ContextMenuEventArgs e)
        {
            if (String.Compare(Convert.ToString(e.Name), "Edit Voucher") == 0)
            {
            }
            else if (String.Compare(Convert.ToString(e.Name), "Customize Columns") == 0)
            {
                CallCustomizeGrid();
            }

        }

        /// <summary>
        /// Fields marked Exist are ordered first before they are offered for customizing. After a
        /// save, the fields are fetched again, the voucher grid columns are rebuilt and the data is
        /// reloaded.
        /// </summary>
        private void CallCustomizeGrid()
        {
            try
            {
                m_arrAllFields = (from p in m_arrAllFields orderby p.Exist descending select p).ToArray();

                wndGridCustomize objWndGC = new wndGridCustomize(m_arrAllFields);
                // The dialog is modal. Nothing changes unless it reports a save and that save
                // succeeds.
                objWndGC.ShowDialog();
                if (objWndGC.DialogResultSave && SaveGridCustomization(objWndGC.GridCustomizationProp))
                {
                    GetAllBRSFields();
                    // Columns and data are dropped together, because the ArrayIndex layout of the
                    // old rows no longer fits the new columns.
                    grdFocusData.Columns.Clear();
                    grdFocusData.ArrayDataSource = null;
                    CreateGridColumns();
                    GetBRS(0);
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true,ex.Message);
            }
        }
        #endregion
        #region Backend

        /// <summary>
        /// Fetches the vouchers of the chosen account into m_objBankReconciliationDtls. An
        /// unchecked date picker sends 0, and account 0 means none is chosen. A server error
        /// message returns false.
        /// </summary>
        private bool GetBRS(int iSeqNo)
        {
            try
            {
                BRSGet objBRSGet = new BRSGet();
                objBRSGet.SessionId = GlobalPref.SessionId;
                objBRSGet.ShowConsolidatedData = Convert.ToBoolean(chkShowConsolidatedAmounts.IsChecked);
                // Account 0 is sent when no account is chosen.
                if (ocAccount.SelectedID > 0)
                {
                    objBRSGet.CashOrbankCode = ocAccount.SelectedID;
                }
                else
                {
                    objBRSGet.CashOrbankCode = 0;
                }
                if (dtpStartDate.IsChecked)
                {
                    objBRSGet.FromDate = dtpStartDate.Date;
                }
                else
                {
                    objBRSGet.FromDate = 0;
                }
                if (dtpEndDate.IsChecked)
                {
                    objBRSGet.ToDate = dtpEndDate.Date;
                }
                else
                {
                    objBRSGet.ToDate = 0;
                }
                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    objBRSGet.GridCustomization = m_arrAllFields;
                }
                // PageNumber is the iSeqNo argument, and every call in this class passes 0.
                objBRSGet.PageNumber = iSeqNo;
                objBRSGet.ScreenTypeId = Convert.ToInt16(m_objScreenTypeId);
                objBRSGet.Status = Convert.ToInt16(2);
                objBRSGet.DebitCredit = Convert.ToByte(2);
                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    objBRSGet.GridCustomization = m_arrAllFields;
                }
                objBRSGet.PageNumber = iSeqNo;
                objBRSGet.RecordsCount = 0;
                objBRSGet.UserId = GlobalPref.UserId;
                objBRSGet.LanguageId = GlobalPref.LanguageId;
                objBRSGet.Source = ActionSource.BRS_GetAll;
                objBRSGet.LogId = GlobalPref.LogId;
                objBRSGet.ImportFileName = txtDataFilePath.Text;
               
                Output objOutput = new Output();

                objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                    new object[] { CoreTransactionsMethods.GetBRSDetails, objBRSGet, GlobalPref.LanguageId });
                // If ReturnData is null, the ErrorMessege check throws, and the catch reports the
                // error and returns false.
                m_objBankReconciliationDtls = (BankReconciliationDtls)objOutput.ReturnData;
                if (m_objBankReconciliationDtls.ErrorMessege != null && m_objBankReconciliationDtls.ErrorMessege.Trim().Length > 0)
                {
                    SetValidationMessage(true, m_objBankReconciliationDtls.ErrorMessege);
                    return false;
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends a new cheque number for one body row. It returns false only when the call throws.
        /// </summary>
        private bool UpdateChequeNumber(string strChequeNumber, int iBodyId)
        {
            try
            {
                ChequeNumber objbrsclearence = new ChequeNumber();
                objbrsclearence.BodyId = iBodyId;
                objbrsclearence.ChequeNo = strChequeNumber;
                Output objOutput = new Output();
                objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                    new object[] { CoreTransactionsMethods.ChequeNumberUpdate, objbrsclearence });
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
                return false;
            }
            return true;
        }

        private bool SaveGridCustomization(GridCustomization[] arrGridCustomization)
        {
            try
            {
                // The customization is saved under this screen's type id, so GetAllBRSFields
                // fetches it back.
                SaveGridCustomization objSaveGridCustomization = new SaveGridCustomization
                                                                 { ScreenTypeId = (int)m_objScreenTypeId,
                                                                     GridCustomization = arrGridCustomization
                                                                 };
                Output objOutput = new Output();

                objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                    new object[] { CoreTransactionsMethods.SaveGridCustomization, objSaveGridCustomization });
                string strError = string.Empty;
                // strError is never assigned, so only an exception makes this return false.
                if (strError != null && strError.Trim().Length > 0)
                {
                    MessageBox.Show(strError);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }
        #endregion

        #region Methods of Focus Grid
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            CallCustomizeGrid();
        }
        #endregion

        #region Scroll Bar Properties
        /// <summary>
        /// To Synchronize the Scroll Bar
        /// </summary>
        private void svFocus_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The two grids scroll together because their rows are paired by position in
            // BindToGrids.
            svBank.ScrollToVerticalOffset(e.VerticalOffset);
        }
        #endregion

        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            if (bIsError)
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Ok, strMsg, strMsg);
        }

        private void svBank_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // This mirrors svFocus_ScrollChanged, so each grid scrolls the other to the same
                // offset.
                svFocus.ScrollToVerticalOffset(e.VerticalOffset);
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        private void btnMEntries_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the bank entries BindToGrids could not pair. The list is empty before any
                // load and after Clear.
                wndMissingEntries objMissingEntries = new wndMissingEntries(lstExistedBankData.ToArray());
                objMissingEntries.ShowDialog();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Resets the form to the state it had on open: today's dates, no account, default mapping,
        /// no bank column choices and sheet 1.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtDataFilePath.Text = "";
            dtpStartDate.Date = (int)new Date().GetToday(GlobalPref.CalenderType);
            dtpEndDate.Date = (int)new Date().GetToday(GlobalPref.CalenderType);
            ocAccount.SelectedID = -1;
            grdBankData.Clear();
            grdFocusData.Clear();
            lstExistedBankData = new List<BankData>();
            // m_ArrIdentifier also takes the default rows until the next Load captures the grid
            // again.
            m_ArrIdentifier = DefaultMapGridData();
            m_GridColumnDetailsImportFieldName.ComboDataSource = new IdNamePair[] { };
            m_GridColumnDetailsImportFieldName.DisplayMember = "Name";
            m_GridColumnDetailsImportFieldName.ValueMember = "ID";
            grdFieldName.DataSource = (Object[])m_ArrIdentifier;
            grdFieldName.DataBind();
            m_intSheetNo = 0;
        }


        /// <summary>
        /// Ticks or unticks the bSelectAll column (index 1) on every voucher row.
        /// </summary>
        private void chkHaeder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chkbox = sender as CheckBox;
                // The loop covers every grid row, including the rows added for unpaired bank
                // entries.
                for (int iRow = 0; iRow < grdFocusData.GridRows; iRow++)
                {
                    if (Convert.ToBoolean(chkbox.IsChecked))
                    {
                        // Each row's tick cell at index 1 gets the checkbox state.
                        grdFocusData.SetCellText(iRow, 1, true, true);
                    }
                    else
                    {
                        grdFocusData.SetCellText(iRow, 1, false, true);
                    }

                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Ticks each voucher row whose value at index 8 appears as a cheque number among the
        /// matched bank entries. Index 8 assumes the cheque field is the seventh visible field.
        /// </summary>
        private void btnSelectMatchedData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iCount = 0;
                Object[][] arrFocusMatchedData = grdFocusData.ArrayDataSource;
                if (arrFocusMatchedData != null && arrFocusMatchedData.Length > 0)
                {
                    for (int iFRow = 0; iFRow < arrFocusMatchedData.Length; iFRow++)
                    {
                        // Each branch breaks, so this loop makes at most one pass per voucher row.
                        // If no load has run, arrBankMatchedData is null, and the catch reports
                        // the error.
                        foreach (BankData objbankData in arrBankMatchedData)
                        {
                            iCount = (int)(from p in arrBankMatchedData where p.ChequeNo == Convert.ToString(arrFocusMatchedData[iFRow][8]) select p).Count();
                            if (iCount == 1)
                            {
                                // The cell gets the text "true", which Convert.ToBoolean later
                                // reads as true when posting.
                                arrFocusMatchedData[iFRow][1] = "true";
                                break;
                            }
                            else if (iCount < 2)
                            {
                                break;
                            }
                            else
                            {
                                arrFocusMatchedData[iFRow][1] = "true";
                                break;
                            }
                        }
                    }
                    grdFocusData.ArrayDataSource = arrFocusMatchedData;
                    grdFocusData.DataBind();
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            txtDataFilePath.Focus();
        }
        #region Background process

        /// <summary>
        /// Disables the action buttons while loading. UI values are copied into fields here,
        /// because WPF controls can only be read on the UI thread.
        /// </summary>
        private void BackgroundWorkerProcess_LoadDetails()
        {
           
            m_bWorkStarted = false;
            if (!m_bWorkStarted)
            {
                // disable controls during execution
                m_bWorkStarted = true;
                btnLoad.IsEnabled = false;
                btnPost.IsEnabled = false;
                btnCustomize.IsEnabled = false;
                btnSelectMatchedData.IsEnabled = false;
                btnCancel.IsEnabled = false;

                // These properties are cross threaded and can not be accessesd in the background thread
                m_IsConsoldated = Convert.ToBoolean(chkShowConsolidatedAmounts.IsChecked);
                m_iStartDate = dtpStartDate.Date;
                m_iEndDate = dtpEndDate.Date;
                m_strFilepath = txtDataFilePath.Text;
                m_IsStartDateChecked = dtpStartDate.IsChecked;
                m_IsEndDateChecked = dtpEndDate.IsChecked;
                m_strFileType = cmbFileType.Text;
                ctrlLoadAnimation.Visibility = System.Windows.Visibility.Visible;
                // A fresh worker is created for each run. DoWork runs on a pool thread, and
                // RunWorkerCompleted is raised back on the UI thread.
                m_worker = new BackgroundWorker();
                m_worker.DoWork += new DoWorkEventHandler(DoWork_LoadDetails);
                m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted_LoadDetails);
                m_worker.RunWorkerAsync();
            }

        }

        private void DoWork_LoadDetails(object sender, DoWorkEventArgs e)
        {
            try
            {
                BRSGet objBRSGet = new BRSGet();
                objBRSGet.SessionId = GlobalPref.SessionId;
                objBRSGet.ShowConsolidatedData = m_IsConsoldated;
                if (ocAccount.SelectedID > 0)
                {
                    objBRSGet.CashOrbankCode = ocAccount.SelectedID;
                }
                else
                {
                    objBRSGet.CashOrbankCode = 0;
                }
                if (m_IsStartDateChecked)
                {
                    objBRSGet.FromDate = m_iStartDate;
                }
                else
                {
                    objBRSGet.FromDate = 0;
                }
                if (m_IsEndDateChecked)
                {
                    objBRSGet.ToDate = m_iEndDate;
                }
                else
                {
                    objBRSGet.ToDate = 0;
                }
                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    objBRSGet.GridCustomization = m_arrAllFields;
                }
                objBRSGet.PageNumber = 0;
                objBRSGet.ScreenTypeId = Convert.ToInt16(m_objScreenTypeId);
                objBRSGet.Status = Convert.ToInt16(2);
                objBRSGet.DebitCredit = Convert.ToByte(2);
                if (m_arrAllFields != null && m_arrAllFields.Length != 0)
                {
                    objBRSGet.GridCustomization = m_arrAllFields;
                }
                objBRSGet.PageNumber = 0;
                objBRSGet.RecordsCount = 0;
                objBRSGet.UserId = GlobalPref.UserId;
                objBRSGet.LanguageId = GlobalPref.LanguageId;
                objBRSGet.Source = ActionSource.BRS_GetAll;
                objBRSGet.LogId = GlobalPref.LogId;
                objBRSGet.ImportFileName = m_strFilepath;
                // The message is cleared before the request, so any later message comes from this
                // run.
                m_strWorkerErrorMsg = string.Empty;
                Output objOutput = new Output();
                objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                    new object[] { CoreTransactionsMethods.GetBRSDetails, objBRSGet, GlobalPref.LanguageId });
                m_objBankReconciliationDtls = (BankReconciliationDtls)objOutput.ReturnData;
                if (m_objBankReconciliationDtls.ErrorMessege != null && m_objBankReconciliationDtls.ErrorMessege.Trim().Length > 0)
                {
                    m_strWorkerErrorMsg = m_objBankReconciliationDtls.ErrorMessege;
                }
                BankData[] objBankData = null;
                if (m_ArrIdentifier.Length > 0)
                {
                    // The current mapping is saved under the file name so that
                    // LoadFieldNamesFromExcel can restore it the next time the file is browsed.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.GetTempPath() + System.IO.Path.GetFileNameWithoutExtension(m_strFilepath) + ".xml");
                    try
                    {
                        XmlSerializer mySerializer = new XmlSerializer(typeof(Identifier[]));
                        mySerializer.Serialize(sw, m_ArrIdentifier);
                        sw.Close();
                    }
                    catch (Exception)
                    {
                        // If serializing fails, the writer is disposed instead, and loading goes
                        // on without a saved mapping.
                        sw.Dispose();
                    }
                }
                // The type chosen picks the reader. An unlisted type leaves objBankData null.
                switch (m_strFileType)
                {
                    case "Excel":
                        objBankData = GetBankDataFromExcel();
                        break;
                    case "XML":
                        objBankData = GetBankDataFromXML();
                        break;
                    case "ODBC":
                        objBankData = GetBankDataFromODBC();
                        break;
                    case "MDF":
                        objBankData = GetBankDataFromMDF();
                        break;
                    case "CSV":
                        objBankData = GetBankDataFromCSV();
                        break;
                    case "SDF":
                        objBankData = GetBankDataFromSDF();
                        break;
                }
                // The message is shown and cleared here, so the completion handler does not show
                // it a second time.
                if (m_strWorkerErrorMsg.Length > 0)
                {
                    SetValidationMessage(true, m_strWorkerErrorMsg);
                    m_strWorkerErrorMsg = "";
                }
                // objBankData stays null for an unlisted type. BindToGrids then throws and reports
                // the error through its catch.
                m_objBankData = objBankData;
            }
            catch (Exception ex)
            {
                m_strWorkerErrorMsg = ex.Message;
                SetValidationMessage(true, m_strWorkerErrorMsg);
                return;
            }
            finally
            {
                m_worker.Dispose();
            }
        }
        /// <summary>
        /// Runs on the UI thread. It re-enables the buttons that the user's actions allow, pairs
        /// the statement with the vouchers and shows any worker message.
        /// </summary>
        private void WorkerCompleted_LoadDetails(object sender, RunWorkerCompletedEventArgs e)
        {

            try
            {
                if (m_strWorkerErrorMsg.Length > 0)
                {
                    SetValidationMessage(true, m_strWorkerErrorMsg);
                }
                btnSelectMatchedData.IsEnabled = true;
                // EnableDisableButtons restores only the permitted actions. Select Matched and
                // Cancel are enabled again in every case.
                EnableDisableButtons();
                btnCancel.IsEnabled = true;
                ctrlLoadAnimation.Visibility = System.Windows.Visibility.Hidden;
                // If the server call threw, m_objBankReconciliationDtls may be null. Reading
                // DataArray then throws into the catch below.
                BindToGrids(m_objBankData, (Object[][])m_objBankReconciliationDtls.DataArray);

                if (m_strWorkerErrorMsg.Length > 0)
                {

                    // A worker message is treated as a resource key and replaced by its localized
                    // text.
                    m_strWorkerErrorMsg = GlobalPref.GetResourceValueResx(m_strWorkerErrorMsg).ToString();
                    SetValidationMessage(true, m_strWorkerErrorMsg);
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            finally
            {
                // The error is cleared on every path, so a later run starts without it.
                m_strWorkerErrorMsg = string.Empty;
                m_bWorkStarted = false;
                m_worker = new BackgroundWorker();
            }
        }
        #endregion

        #region Background Process for Post

        /// <summary>
        /// Disables the action buttons and posts m_objBRSPostDtls on a background worker.
        /// </summary>
        private void BackgroundWorkerProcess_PostDetails()
        {

            // Disables the same buttons as the load worker and shows the animation while the post
            // runs.
            m_bWorkStarted = false;
            if (!m_bWorkStarted)
            {
                // disable controls during execution
                m_bWorkStarted = true;
                btnLoad.IsEnabled = false;
                btnPost.IsEnabled = false;
                btnCustomize.IsEnabled = false;
                btnSelectMatchedData.IsEnabled = false;
                btnCancel.IsEnabled = false;
                ctrlLoadAnimation.Visibility = System.Windows.Visibility.Visible;
                // The completion handler re-enables the buttons and shows any message left in
                // m_strWorkerErrorMsg.
                m_worker = new BackgroundWorker();
                m_worker.DoWork += new DoWorkEventHandler(DoWork_PostDetails);
                m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted_PostDetails);
                m_worker.RunWorkerAsync();
            }

        }

        private void DoWork_PostDetails(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The message is cleared first, so a stale error cannot look like this post's
                // result.
                m_strWorkerErrorMsg = string.Empty;
                Output objOutput = new Output();
                objOutput = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction,
                    new object[] { CoreTransactionsMethods.PostBRSDetails, m_objBRSPostDtls });
                // The server returns its error as ReturnData. An empty value means the post
                // succeeded.
                m_strWorkerErrorMsg = Convert.ToString(objOutput.ReturnData);
            }
            catch (Exception ex)
            {
                m_strWorkerErrorMsg = ex.Message;
                // A failed call is shown here and also left in m_strWorkerErrorMsg. PostBrsData
                // then shows it again as a resource lookup.
                SetValidationMessage(true, m_strWorkerErrorMsg);
                return;
            }
            finally
            {
                m_worker.Dispose();
            }
        }
        private void WorkerCompleted_PostDetails(object sender, RunWorkerCompletedEventArgs e)
        {

            try
            {
                btnSelectMatchedData.IsEnabled = true;
                EnableDisableButtons();
                btnCancel.IsEnabled = true;
                ctrlLoadAnimation.Visibility = System.Windows.Visibility.Hidden;

                if (m_strWorkerErrorMsg.Length > 0)
                {

                    // A worker message is treated as a resource key and replaced by its localized
                    // text.
                    m_strWorkerErrorMsg = GlobalPref.GetResourceValueResx(m_strWorkerErrorMsg).ToString();
                    SetValidationMessage(true, m_strWorkerErrorMsg);
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
            finally
            {
                m_strWorkerErrorMsg = string.Empty;
                m_bWorkStarted = false;
                m_worker = new BackgroundWorker();
            }
        }
        #endregion
    }
}
