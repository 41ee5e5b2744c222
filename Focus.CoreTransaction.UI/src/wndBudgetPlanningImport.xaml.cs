/*
 * Lets a user pick a spreadsheet, map its header columns to the fields Account, Amount, Tag and
 * Type, and import each data row as a budget plan detail. Browsing reads the row-1 headers into
 * the mapping grid's dropdown. Importing then reads rows from row 2 onward until one has no
 * account, tag or type, splits each amount into weekly, monthly or yearly values, and sends the
 * whole plan to the CoreTransaction service. SplitValue writes into shared field arrays (value,
 * Date, val2, DateMonthly) that the import loop reads right after calling it, so those arrays are
 * reset before each call. The status the service returns decides which message is shown and
 * whether the dialog closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common;
using Focus.CoreTransaction.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using FocusWpfControls;
using Microsoft.Win32;
using Focus.RD.DataStructs;
using Focus.Printing.UI;
using System.Data.OleDb;
using Focus.Export;
using Focus.CoreMasters.DataStructs;
using Focus.TranSettings.DataStructs;
using System.Data;
using System.IO;


namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudgetPlanningImport.xaml
    /// </summary>
    public partial class wndBudgetPlanningImport : FPopupWindow
    {
        #region Public Variables

        #endregion

        #region Private Variables

        /// <summary>
        /// Set by the constructor; the Loaded handler uses it to choose between the cost-centre tag
        /// preference and the GL tag preference.
        /// </summary>
        private bool m_bScreenIdentityFlag;
        private int PlanId;
        private string m_strSheetName = string.Empty;
        DataTable dt = new DataTable();
        string strInvTagName = "";
        /// <summary>
        /// Weekly split amounts written by SplitValue, one slot per week entry, up to 54 entries;
        /// Date at the same index holds that entry's date as an int.
        /// </summary>
        decimal[] value = new decimal[54];
        /// <summary>
        /// Per-row weekly values read from the sheet's cells after the Type column; a new array is
        /// made for each spreadsheet row.
        /// </summary>
        decimal[] val1 = new decimal[54];
        /// <summary>
        /// Monthly split amounts, at most 12; SplitValue fills them with Amount/12, and DateMonthly
        /// holds the matching month dates.
        /// </summary>
        decimal[] val2 = new decimal[12];
        /// <summary>
        /// Opened by the import handler and read by GetColumnIndex, so GetColumnIndex only works
        /// while an import has the workbook open.
        /// </summary>
        FExcel clsFExcel;
        Output objOutput;       
        int iInvTagId;
        /// <summary>
        /// SplitValue maps 0 to Sunday and 2 through 7 to Monday through Saturday when choosing the
        /// first day of a week.
        /// </summary>
        int iWeekStartsFrom;
        /// <summary>
        /// When true, SplitValue moves its start date forward by one year.
        /// </summary>
        bool bYearType;
        /// <summary>
        /// When true, SplitValue skips aligning later week entries to the first day of the week.
        /// </summary>
        bool bIsMonth;
        /// <summary>
        /// Running sum of the period cells read for one row; it is reset to 0 after each row that
        /// has a Type column beyond column 3.
        /// </summary>
        decimal dTotalAmount;
        /// <summary>
        /// Revision number given to the single new revision built by the import.
        /// </summary>
        int iRevision = 1;
        int[] Date = new int[54];
        int[] DateMonthly = new int[12];
        string Type = string.Empty;
        /// <summary>
        /// Together with m_iCheckBudgetGroup, decides how a row with no type is split: 1 here with
        /// a group value below 2 gives the 64-slot split from SplitBudgetValue.
        /// </summary>
        int m_iCheckBudget;
        int m_iCheckBudgetGroup;
        BudgetPlan objImportBudgetPlan = new BudgetPlan();
        BudgetRevision objRevision = new BudgetRevision();
        string strTagName = string.Empty;
        public BudgetPlanningDetails[] objBudget;
        public object[][] arrObjArrayDataSource;

        #endregion

        #region Events

        #endregion

        #region Constructors

        public wndBudgetPlanningImport()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Keeps the plan to import into, the cost-centre/GL flag and an optional tag name; a
        /// non-empty tag name limits the import to rows with that tag.
        /// </summary>
        public wndBudgetPlanningImport(BudgetPlan objBudPlan, bool bScreenIdentityFlag, string strName)
        {
            InitializeComponent();
            m_bScreenIdentityFlag = bScreenIdentityFlag;
            objImportBudgetPlan = objBudPlan;
            strTagName = strName;
            m_iCheckBudget = Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.BudgetPlanTagFilters, (int)PropBudgetPlanFilters.BudgetControl);
            m_iCheckBudgetGroup = Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.BudgetPlanTagFilters, (int)PropBudgetPlanFilters.BudgetPlanTypeDefault);

        }
        #endregion

        #region Method(s)
        /// <summary>
        /// Form load
        /// </summary>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the four-row mapping grid; the user chooses an ExternalFieldName (a
            // spreadsheet header) for each local field before importing.
            try
            {
                List<ImportExcelFile> lstIFile = new List<ImportExcelFile>();
                lstIFile.Add(new ImportExcelFile() { LocalFieldName = "Account" });
                lstIFile.Add(new ImportExcelFile() { LocalFieldName = "Amount" });
                lstIFile.Add(new ImportExcelFile() { LocalFieldName = "Tag" });
                lstIFile.Add(new ImportExcelFile() { LocalFieldName = "Type" });
                dtgvBody.ItemsSource = lstIFile;
                if (m_bScreenIdentityFlag)
                {
                    // The tag name is looked up in the master list; First throws when no entry has
                    // that id, and the catch below shows that message.
                    iInvTagId = Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.BudgetPlanTag, (int)PropBudgetPlanFilters.MONCostCenterBudgetPlan);
                    if (iInvTagId > 0)
                        if (GlobalPref.Master != null)
                            strInvTagName = GlobalPref.Master.Where(p => p.ID == iInvTagId).Select(p => p.Name).First();
                }
                else
                {
                    iInvTagId = Preference.GetValue(GlobalPref.Preferences, global::Focus.TranSettings.DataStructs.PreferenceCategories.BudgetPlanTag, (int)PropBudgetPlanFilters.MONGLBudgetPlanTag);
                    if (iInvTagId > 0)
                        if (GlobalPref.Master != null)
                            strInvTagName = GlobalPref.Master.Where(p => p.ID == iInvTagId).Select(p => p.Name).First();

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Browse the excel file
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The path is cleared first, so it stays empty unless the new file's headers load.
                txtDataFilePath.Text = "";
                OpenFileDialog ofDialog = new OpenFileDialog();
                ofDialog.Filter = "Excel 98-2003|*.xls|Excel 2010|*.xlsx|Spread Sheet Files|*.xls;*.odt;*.xlsx";
                // The dialog result is not checked; a cancel leaves FileName empty, which the next
                // check handles.
                ofDialog.ShowDialog();
                string strFile = ofDialog.FileName;
                if (strFile.Trim().Length == 0)
                    return;
                if (!File.Exists(strFile))
                    return;
                // The path is shown only when the header row was read into the dropdown.
                if (LoadFieldNamesFromExcel(strFile))
                {
                    txtDataFilePath.Text = ofDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        /// <summary>
        ///  Get the date and range of columns
        /// </summary>
        /// <param name="sFieldName"></param>
        /// <returns></returns>
        private int GetColumnIndex(string sFieldName)
        {
            // Scans row 1 from column 1 through 254 and stops at the first empty header; it
            // returns the 1-based column whose text exactly matches, or -1. For headers
            // Account|Amount|Tag, "Tag" gives 3 and "Qty" gives -1.
            string sCell = string.Empty;
            int iColumnIndex = -1;
            int col = 1;
            int row = 1;
            for (col = 1; col < 255; col++)
            {
                sCell = Convert.ToString(clsFExcel.GetCellText(row, col));
                if (string.IsNullOrEmpty(sCell) == true && col > 0)
                    break;
                if (sCell == sFieldName)
                {
                    iColumnIndex = col;
                    break;
                }
            }
            return iColumnIndex;
        }

        /// <summary>
        /// Import Account,Amount and Tag
        /// </summary>
        private void btnImportData_Click(object sender, RoutedEventArgs e)
        {
            try
            {   
                // The grid's item list carries the header the user chose for each local field.
                List<ImportExcelFile> lstImportFields = new List<ImportExcelFile>();
                lstImportFields = dtgvBody.ItemsSource as List<ImportExcelFile>;
                List<BudgetPlanningImportData> arrDataValues = new List<BudgetPlanningImportData>();
                // Opens the workbook at the displayed path; it stays open for the whole loop
                // because GetColumnIndex reads it through this field.
                clsFExcel = new FExcel(txtDataFilePath.Text, false, false);
                
                // Data starts at row 2, below the header row; the loop normally ends at the first
                // blank row, checked further down.
                for (int row = 2; row < 65565; row++)
                {
                    // New arrays for each row, so each row's Value keeps its own numbers rather
                    // than sharing one array.
                    val1 = new decimal[54];
                    val2 = new decimal[12];
                    BudgetPlanningImportData objRow = new BudgetPlanningImportData();
                    string strLocalFieldName = string.Empty;
                    int iColIndex = 0;
                    // Each field is read in its own try, so an unmapped field (SingleOrDefault
                    // gives null and the property access throws) or a bad number leaves only that
                    // field at its default.
                    try
                    {
                        strLocalFieldName = lstImportFields.SingleOrDefault(p => p.LocalFieldName == "Account").ExternalFieldName;
                        
                        iColIndex = GetColumnIndex(strLocalFieldName);
                        if (strLocalFieldName != null)
                            if (clsFExcel.GetCellText(row, iColIndex) != DBNull.Value)
                                objRow.Account = (clsFExcel.GetCellText(row, iColIndex)).ToString();
                    }
                    catch { }
                    #region Import
                    try
                    {
                        strLocalFieldName = lstImportFields.SingleOrDefault(p => p.LocalFieldName == "Amount").ExternalFieldName;
                        iColIndex = GetColumnIndex(strLocalFieldName);
                        if (strLocalFieldName != null)
                            if (clsFExcel.GetCellText(row, iColIndex) != DBNull.Value)
                                objRow.Amount = Convert.ToDecimal(clsFExcel.GetCellText(row, iColIndex));
                    }
                    catch (Exception) { }

                    #endregion
                    try
                    {
                        strLocalFieldName = lstImportFields.SingleOrDefault(p => p.LocalFieldName == "Tag").ExternalFieldName;

                        iColIndex = GetColumnIndex(strLocalFieldName);
                        if (strLocalFieldName != null)
                            if (clsFExcel.GetCellText(row, iColIndex) != DBNull.Value)
                                objRow.Tag = (Convert.ToString(clsFExcel.GetCellText(row, iColIndex)));
                    }
                    catch (Exception) { }
                    try
                    {
                        // Fills the shared split arrays from this row's Amount column; for a
                        // Monthly row, a month cell left blank keeps the Amount/12 value written
                        // here into val2.
                        SplitValue(objRow.Amount);
                        strLocalFieldName = lstImportFields.SingleOrDefault(p => p.LocalFieldName == "Type").ExternalFieldName;
                        iColIndex = GetColumnIndex(strLocalFieldName);
                        if (strLocalFieldName != null)
                            if (clsFExcel.GetCellText(row, iColIndex) != DBNull.Value)
                            {
                                objRow.Type = (Convert.ToString(clsFExcel.GetCellText(row, iColIndex)));
                                int i = 0;
                                // Period values are read only when the Type column is past column
                                // 3; the cells right after the Type column are taken as the period
                                // amounts.
                                if (iColIndex > 3)
                                {

                                    if (objRow.Type == "Weekly")
                                    {
                                        // Reads up to 54 cells after the Type column; empty cells
                                        // are skipped and the rest are packed into consecutive
                                        // slots, so blanks do not leave gaps.
                                        for (int j = iColIndex + 1; j <= iColIndex + 54; j++)
                                        {
                                            if (clsFExcel.GetCellText(row, j) != DBNull.Value)
                                            {
                                                if (i == 54)
                                                    break;
                                                val1[i] = Convert.ToDecimal(clsFExcel.GetCellText(row, j));
                                                dTotalAmount = dTotalAmount + val1[i];
                                                i++;
                                            }
                                        }
                                        objRow.Value = val1;
                                    }
                                    if (objRow.Type == "Monthly")
                                    {
                                        // Reads the 12 cells after the Type column; non-empty
                                        // cells fill val2 in order, overwriting the Amount/12
                                        // values.
                                        for (int j = iColIndex + 1; j <= iColIndex + 12; j++)
                                        {
                                            if (clsFExcel.GetCellText(row, j) != DBNull.Value)
                                            {
                                                val2[i] = Convert.ToDecimal(clsFExcel.GetCellText(row, j));
                                                dTotalAmount = dTotalAmount + val2[i];
                                                i++;
                                            }
                                        }
                                        objRow.Value = val2;
                                    }
                                    // A non-zero sum of the period cells replaces the Amount
                                    // column, e.g. twelve monthly cells of 100 give 1200 whatever
                                    // the Amount cell held.
                                    if (dTotalAmount != 0)
                                        objRow.Amount = dTotalAmount;
                                    dTotalAmount = 0;
                                }


                            }
                    }
                    catch (Exception)
                    {
                    }
                    // The first row with no Account, Tag or Type ends the import; an Amount alone
                    // does not keep it going.
                    if ((objRow.Account == "" || objRow.Account == null) && (objRow.Tag == "" || objRow.Tag == null) && (objRow.Type == "" || objRow.Type == null))
                        break;
                    arrDataValues.Add(objRow);
                }
                // The workbook is closed before the service call.
                clsFExcel.Close();
                if (arrDataValues != null && arrDataValues.Count > 0)
                {
                    List<BudgetPlanningDetails> lstBudgetPlanning = new List<BudgetPlanningDetails>();
                    for (int i = 0; i < arrDataValues.Count; i++)
                    {
                        BudgetPlanningDetails objbudget = new BudgetPlanningDetails();
                        // Every detail gets the revision id of the plan's first existing revision.
                        objbudget.RevisionId = objImportBudgetPlan.BRevision[0].RevisionId;
                        objbudget.BudgetPlanDetailsId = 0;
                        objbudget.IsGroup = false;
                        objbudget.Account = arrDataValues[i].Account;                        
                        decimal Dcmlval = arrDataValues[i].Amount;
                        objbudget.BudgetTagName = arrDataValues[i].Tag;
                        Type = (arrDataValues[i].Type);
                        // Fresh arrays are made for each row, so every row gets its own split of
                        // its own amount and no row shares an array with another.
                        value = new decimal[54];
                        Date = new int[54];
                        val2 = new decimal[12];
                        DateMonthly = new int[12];
                        SplitValue(Dcmlval);
                        // A row with no type is stored as Yearly.
                        if ((Type == "" || Type == null || Type == DBNull.Value.ToString()))
                        {
                            objbudget.SplitType = "Yearly";
                            Type = "Yearly";
                            BudgetPlanningDetails objBudgetPlanningDetails = new BudgetPlanningDetails();
                            objBudgetPlanningDetails.Value = Dcmlval;
                            // With these preferences the yearly amount is spread over 64 slots
                            // without dates; otherwise it is one value dated on the accounting
                            // date, or one year later when the revision's Year flag is set.
                            if (m_iCheckBudget == 1 && m_iCheckBudgetGroup < 2)
                            {
                                SplitBudgetValue(ref objBudgetPlanningDetails);
                                objbudget.SplitValue = objBudgetPlanningDetails.SplitValue;
                                objbudget.BudgetDate = null;
                            }
                            else
                            {
                                decimal[] arrValues = new decimal[1];
                                arrValues[0] = Dcmlval;
                                // Year is treated as a flag: 0 means the current accounting year.
                                if (Convert.ToInt32(objImportBudgetPlan.BRevision[0].Year) == 0)
                                {
                                    int[] intDate = new int[1] { GlobalPref.AccountingDate };
                                    objbudget.BudgetDate = intDate;
                                }
                                else
                                {
                                    int[] intDate = new int[1] { (int)new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year) };
                                    objbudget.BudgetDate = intDate;
                                }
                                objbudget.SplitValue = arrValues;
                            }

                        }
                        else if (Type == "" || Type == null || Type == DBNull.Value.ToString() || Type == "Weekly")
                        {
                            // Weekly rows take the week entries and dates SplitValue just computed
                            // for this amount.
                            objbudget.SplitType = "Weekly";
                            Type = "Weekly";
                            objbudget.SplitValue = value;
                            objbudget.BudgetDate = Date;

                        }
                        else if (Type == "Monthly")
                        {
                            // Monthly rows take the 12 monthly amounts and their dates; SplitType
                            // is set from Type further down.
                            objbudget.SplitValue = val2;
                            objbudget.BudgetDate = DateMonthly;
                        }
                        // Values read from the sheet replace the computed split, while BudgetDate
                        // keeps the computed dates.
                        if (arrDataValues[i].Value != null)
                        {
                            objbudget.SplitValue = arrDataValues[i].Value;
                        }
                        objbudget.Value = Dcmlval;
                        objbudget.BudgetTagName = arrDataValues[i].Tag;
                        objbudget.SplitType = Type;
                        lstBudgetPlanning.Add(objbudget);
                    }
                    // When a tag name was given, only rows with that exact tag are kept.
                    if (strTagName != "")
                    {
                        lstBudgetPlanning = lstBudgetPlanning.Where(p => p.BudgetTagName == strTagName).ToList();
                    }
                    List<string> strTagname = new List<string>();
                    List<BudgetRevision> listRevision = new List<BudgetRevision>();
                    // If the tag filter leaves no rows, indexing [0] throws and the outer catch
                    // shows the exception message.
                    if (!strTagname.Contains(lstBudgetPlanning[0].BudgetTagName))
                    {
                        string strValues = lstBudgetPlanning[0].BudgetTagName;
                        // All details go into one new revision that copies the Year flag from the
                        // plan's first revision.
                        BudgetRevision objRevision = new BudgetRevision()
                        {
                            Revision = iRevision,
                            Report = false,
                            BPType = lstBudgetPlanning.ToArray(),
                            Active = true,
                            Year = objImportBudgetPlan.BRevision[0].Year
                        };
                        listRevision.Add(objRevision);
                        strTagname.Add(strValues);
                    }


                    // The plan's revisions are replaced by the single new one, so it is the only
                    // revision sent.
                    objImportBudgetPlan.BRevision = listRevision.ToArray();

                    // The week-start preference for inventory transactions is passed to the
                    // service with the plan.
                    short week = Convert.ToInt16(Preference.GetValue((CompanyPreferences)(Application.Current.Properties["Preference"]), PreferenceCategories.InventoryTransaction, (int)PropInventoryTransactionFilters.WeekStartsFrom));
                    int iMaxAccDate = GlobalPref.AccountingDate;
                    // The latest accounting date allowed moves one year forward when the revision
                    // is for the next year.
                    if (objImportBudgetPlan.BRevision[0].Year)
                    {
                        iMaxAccDate = new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year).Value;
                    }

                    // Arguments go in the order method id, plan, maximum accounting date, week
                    // start.
                    objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.InsertImportBudgetPlanning, objImportBudgetPlan, iMaxAccDate, week });
                    // Each status is checked on its own; a message is shown and the dialog closes
                    // only when ReturnData is not empty, otherwise the window stays open with no
                    // message.
                    if (Convert.ToInt32(objOutput.Status) == (int)COPAAccounts.InvalidBudgetPlanName && !string.IsNullOrEmpty(Convert.ToString(objOutput.ReturnData)))
                    {

                        // The message names the tag the import was limited to.
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBPTagNotinExcel").ToString() + " '" + strTagName.ToString() + "'", GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        DialogResult = true;
                    }
                    if (Convert.ToInt32(objOutput.Status) == (int)COPAAccounts.InvalidBudgetPlanTag)
                    {
                        string str = "";
                        // The service message, when present, is shown inside quotes after the
                        // text.
                        if (Convert.ToString(objOutput.Message) != "")
                        {
                            str = objOutput.Message;
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(objOutput.ReturnData)))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBPTagNotExists").ToString() + " '" + str.ToString() + "'", GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            DialogResult = true;
                        }
                    }
                    if (Convert.ToInt32(objOutput.Status) == (int)COPAAccounts.CheckBudgetPlan)
                    {
                        string str = "";
                        if (Convert.ToString(objOutput.Message) != "")
                        {
                            str = objOutput.Message;
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(objOutput.ReturnData)))
                        {
                            FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBPImportFail").ToString() + " '" + str.ToString() + "'", GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            DialogResult = true;
                        }
                    }
                    // Success closes the dialog with a true result once the confirmation is
                    // dismissed.
                    if (Convert.ToInt32(objOutput.Status) == (int)OutputStatus.SuccessfulOperation && !string.IsNullOrEmpty(Convert.ToString(objOutput.ReturnData)))
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBPImportSuc").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        DialogResult = true;
                    }
                }
            }

            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Close
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtDataFilePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Load headers
        /// </summary>
        private bool LoadFieldNamesFromExcel(string strFilePath)
        {

            // Reads the header row left to right until an empty cell; each header becomes an
            // IdNamePair whose ID is its 1-based column, and the list feeds the external-field
            // dropdown. It returns false after showing the error if reading fails; the finally
            // block closes the workbook in every case.
            FExcel excel = new FExcel(strFilePath, false, false);
            try
            {
                m_strSheetName = string.Empty;
                OleDbConnection oleDbConn = null;
                List<IdNamePair> FieldsGroup = new List<IdNamePair>();
                try
                {                    
                        string strCellValue = string.Empty;
                        for (int iCol = 1; iCol < 255; iCol++)
                        {
                            strCellValue = string.Empty;
                            // An empty header cell ends the scan, so headers after a gap are not
                            // offered.
                            if (excel.GetCellText(1, iCol).ToString().Length > 0)
                            {
                                FieldsGroup.Add(new IdNamePair() { ID = iCol, Name = excel.GetCellText(1, iCol).ToString() });
                                continue;
                            }
                            break;
                        }
                        colExternalFields.ItemsSource = FieldsGroup;
                        return true;
                }
                catch (Exception ex)
                {
                    FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                finally
                {
                    excel.Close();
                    if (oleDbConn != null && oleDbConn.State != ConnectionState.Closed)
                        oleDbConn.Close();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Reads a whole sheet through the ACE OLE DB provider: HDR=Yes takes row 1 as column names
        /// and IMEX=1 reads mixed columns as text. Closing brackets in the sheet name are doubled
        /// so the name stays inside the bracket quoting, and the first table of the filled DataSet
        /// is returned.
        /// </summary>
        public System.Data.DataTable GetDataTableExcel(string strFileName, string Table)
        {
            OleDbConnection oleDbConn = new OleDbConnection();
            OleDbConnectionStringBuilder connBuilder = new OleDbConnectionStringBuilder();
            connBuilder.Provider = "Microsoft.ACE.OLEDB.12.0";
            connBuilder.DataSource = strFileName;
            connBuilder["Extended Properties"] = "Excel 8.0;HDR=Yes;IMEX=1";
            oleDbConn = new System.Data.OleDb.OleDbConnection(connBuilder.ConnectionString);

            oleDbConn.Open();
            OleDbDataAdapter sda = new OleDbDataAdapter("SELECT * FROM [" + (Table ?? string.Empty).Replace("]", "]]") + "]", oleDbConn);
            DataSet ds = new DataSet();
            sda.Fill(ds);
            System.Data.DataTable data = ds.Tables[0];
            return data;

        }

        /// <summary>
        /// Splits Amount over a one-year window starting at the accounting date, or one year later
        /// when the first revision's Year flag is set. It writes the weekly entries into value/Date
        /// and the monthly entries into val2/DateMonthly, then returns Amount unchanged.
        /// </summary>
        private decimal SplitValue(decimal Amount)
        {
            string firstDay;
            // firstDay is the localized name of the weekday that starts a week; the comparisons
            // below use localized names.
            if (iWeekStartsFrom == 0)
                firstDay = GlobalPref.GetResourceValueResx("Sunday").ToString();
            else if (iWeekStartsFrom == 2)
                firstDay = GlobalPref.GetResourceValueResx("Monday").ToString();
            else if (iWeekStartsFrom == 3)
                firstDay = GlobalPref.GetResourceValueResx("Tuesday").ToString();
            else if (iWeekStartsFrom == 4)
                firstDay = GlobalPref.GetResourceValueResx("Wednesday").ToString();
            else if (iWeekStartsFrom == 5)
                firstDay = GlobalPref.GetResourceValueResx("Thursday").ToString();
            else if (iWeekStartsFrom == 6)
                firstDay = GlobalPref.GetResourceValueResx("Friday").ToString();
            else if (iWeekStartsFrom == 7)
                firstDay = GlobalPref.GetResourceValueResx("Saturday").ToString();
            else
                firstDay = null;
            int accDate = objImportBudgetPlan.BRevision[0].Year ? new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year).Value : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Value;

            Date currentDate = new Date(accDate, GlobalPref.CalenderType);
            DateTime start = new DateTime(currentDate.Year, currentDate.Month, 1);
            DateTime currentDateTime = (DateTime)new Date(accDate, GlobalPref.CalenderType);
            int next = accDate;
            // End of the window, one year after the accounting date, measured before any bYearType
            // shift.
            DateTime endcurrentDayYear = currentDateTime.AddYears(1);
            if (bYearType == true)
            {
                start = start.AddYears(1);;
                currentDateTime = currentDateTime.AddYears(1);

            }
            DateTime nextDay = currentDateTime;
            // The first week entry is the start date itself; the second is the next day after it
            // that is the first day of the week, or seven days later when the start already falls
            // on that day. Example: start on a Wednesday with weeks starting Monday gives
            // Wednesday, then the following Monday, then every Monday.
            if (bIsMonth != true)
            {
                // Compares the localized resource name of each day with the localized first day.
                if (GlobalPref.GetResourceValueResx(currentDateTime.DayOfWeek.ToString()).ToString() != firstDay)
                {
                    nextDay = currentDateTime.AddDays(1);
                    short a = 0;
                    while (a == 0)
                    {
                        if (GlobalPref.GetResourceValueResx(nextDay.DayOfWeek.ToString()).ToString() == firstDay)
                        {
                            a = 1;
                            continue;
                        }
                        nextDay = nextDay.AddDays(1);
                    }
                }
                else
                    nextDay = currentDateTime.AddDays(7);
            }
            next = new Date(currentDateTime.Year,currentDateTime.Month,currentDateTime.Day,GlobalPref.CalenderType).Value;
            int i = 0;
            // Every week entry gets Amount/52 however many entries fit, e.g. 5200 gives 100 per
            // entry, so 53 or 54 entries total more than Amount.
            decimal  amountTotal = Amount / 52;
            Date[i] = next;
            value[i] = amountTotal;
            next = global::Focus.Common.DataStructs.Date.DateToInt(nextDay.Date);
            i++;
            // Adds 7-day steps while the date is before the window end, stopping at 54 entries.
            while ((DateTime)new Date(next, GlobalPref.CalenderType) < endcurrentDayYear)
            {
                if (i >= 54)
                    break;
                Date[i] = next;
                value[i] = amountTotal;
                next = new Date(next, GlobalPref.CalenderType).Add(7, DateAdd.Day).Value;
                i++;
            }
            // Monthly entries start at the same date and step one month at a time, at most 12
            // before the window end, each Amount/12 without rounding, e.g. 1200 gives 100.
            next = new Date(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, GlobalPref.CalenderType).Value;
            i = 0;
            amountTotal = Amount / 12;
            while ((DateTime)new Date(next, GlobalPref.CalenderType) < endcurrentDayYear)
            {
                if (i >= 12)
                    break;
                DateMonthly[i] = next;
                val2[i] = amountTotal;
                next = new Date(next, GlobalPref.CalenderType).Add(1, DateAdd.Month).Value;
                i++;
            }
            return Amount;
        }
        /// <summary>
        /// Fills a 64-slot SplitValue from Value: slots 0 to 11 get Value/12 and slots 12 to 63 get
        /// Value/52, each rounded to the default currency's decimals. For 1200 with two decimals,
        /// slots 0 to 11 are 100.00 and the rest 23.08.
        /// </summary>
        private void SplitBudgetValue(ref BudgetPlanningDetails objBudgetPlanningDetails)
        {
            try
            {
                objBudgetPlanningDetails.SplitValue = new decimal[64];
                Int16 iNumSplit = 64;
              
                    for (int i = 0; i < 64; i++)
                    {
                        for (int j = 0; j < iNumSplit; j++)
                        {
                            if (j < 12)
                            { 
                            objBudgetPlanningDetails.SplitValue[j] =Math.Round( objBudgetPlanningDetails.Value / 12, GlobalPref.DefCurrency.NoofDecimals);
                            }
                            else
                            { objBudgetPlanningDetails.SplitValue[j] =Math.Round( objBudgetPlanningDetails.Value / 52, GlobalPref.DefCurrency.NoofDecimals);
                            }
                       }
                    }
            }
            catch (Exception ex)
            {
                // A failure is reported to the user and leaves whatever slots were already
                // written.
                FMessageBox.Show(ex.Message);
            }
        }         

        #endregion

    }
}
