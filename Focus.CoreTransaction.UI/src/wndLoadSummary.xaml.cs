/*
 * Popup window that lists each employee's pending work counts in a grid and opens a details window
 * for one checked employee. Construction fetches this screen's customizable field list from the
 * CoreTransactions service; if none of the fields is marked as existing, it saves a default
 * customization and fetches the list again. On load it builds fixed columns plus one column per
 * existing field, then fetches the summary rows. Saving a grid customization clears the grid and
 * repeats the fetch, column build and data load. The action IDs given at construction are passed
 * on unchanged to the details window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndLoadSummary.xaml
    /// </summary>
    public partial class wndLoadSummary : FPopupWindow
    {
        /// <summary>
        /// Chooses the service call and details-window constructor that take the extra flag. Only
        /// the second constructor sets it here; otherwise it stays false unless set from outside.
        /// </summary>
        public bool isNewScreen;

        /// <summary>
        /// Action IDs received from the caller and handed to every details window this popup opens.
        /// </summary>
        private int[] m_arrActionIDs;
        private LoadSummary[] m_arrSummary;
        /// <summary>
        /// Field list for this screen returned by the service; entries with Exist true become extra
        /// grid columns. It is null until GetCustomizationFields runs, and is reset and refetched
        /// after a saved customization.
        /// </summary>
        private GridCustomization[] m_arrAllFields;
        /// <summary>
        /// UserId of the row most recently opened in the details window.
        /// </summary>
        private int m_iEmpId;
        /// <summary>
        /// The field list must be fetched before SaveDefaultGridCustomization, which inspects it to
        /// decide whether a default must be saved.
        /// </summary>
        public wndLoadSummary(int[] arrActionId)
        {
            InitializeComponent();
            m_arrActionIDs = arrActionId;
            GetCustomizationFields();
            SaveDefaultGridCustomization();
        }
        /// <summary>
        /// Same steps as the first constructor; isNewScreen is set last, and neither the fetch nor
        /// the default save reads it.
        /// </summary>
        public wndLoadSummary(int[] arrActionId, bool NewScreen)
        {
            InitializeComponent();
            m_arrActionIDs = arrActionId;
            GetCustomizationFields();
            SaveDefaultGridCustomization();
            isNewScreen = NewScreen;
        }

        /// <summary>
        /// Columns are defined first, then the summary rows are fetched and bound.
        /// </summary>
        private void wndLoadSummary_Loaded(object sender, RoutedEventArgs e)
        {
            setGridColumns();
            LoadDetails();
        }

        private  void setGridColumns()
        {
            try
            {
                #region Variable Declaration
                string sPropName = "";
                // If m_arrAllFields is null, the query throws ArgumentNullException; the catch
                // below reports it on the status bar, and the grid setup after this point is
                // skipped.
                GridCustomization[] val = (from p in m_arrAllFields where p.Exist == true select p).ToArray();


                #endregion
                if (val != null)
                {
                    FControls.GridColumnDetails t = new FControls.GridColumnDetails();
                    // Fixed columns: a Select checkbox, a hidden UserId, the employee name and the
                    // pending counts, each bound by property name to LoadSummary.
                    t = new FControls.GridColumnDetails { HeaderText = GlobalPref.GetResourceValueResx("lblSelect_PDC").ToString(), DataPropertyname = "Select", ColumnType = FControls.GridColumnType.CheckBoxColumn, DataType = FControls.ColumnDataType.String, Width = 40 };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = "UserId", Name = "colUserId", Width = 0, DataPropertyname = "UserId", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true, Hidden = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = GlobalPref.GetResourceValueResx("gdEmpName").ToString(), Name = "colEmpName", Width = 100, DataPropertyname = "EmployeeName", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Text, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = GlobalPref.GetResourceValueResx("gdPendingASN").ToString(), Name = "colPendingASN", Width = 100, DataPropertyname = "PendingASN", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = GlobalPref.GetResourceValueResx("gdPendingSRA").ToString(), Name = "colPendingSRA", Width = 100, DataPropertyname = "PendingSRA", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);                     
                    t = new FControls.GridColumnDetails { HeaderText = GlobalPref.GetResourceValueResx("gdPendingPL").ToString(), Name = "colPendingPL", Width = 100, DataPropertyname = "PendingPL", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = "Replinishment", Name = "PendingREP", Width = 100, DataPropertyname = "PendingREP", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = "Put Away", Name = "PendingPA", Width = 100, DataPropertyname = "PendingPA", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = "Move", Name = "PendingMV", Width = 100, DataPropertyname = "PendingMV", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = "Dispatch Request", Name = "PendingDR", Width = 100, DataPropertyname = "PendingDR", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    // Added like the other count columns but hidden, so the value sits in the grid
                    // without being shown.
                    t = new FControls.GridColumnDetails { HeaderText = "Pending CycleCountRequet", Name = "PendingCR", Width = 100, DataPropertyname = "PendingCCR", ColumnType = FControls.GridColumnType.TextBoxColumn,DataType = FControls.ColumnDataType.Integer, Hidden = true, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);
                    t = new FControls.GridColumnDetails { HeaderText = GlobalPref.GetResourceValueResx("gdVol").ToString(), Name = "colVol", Width = 90, DataPropertyname = "Vol", ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Integer, ReadOnly = true };
                    grdLoadSummary.AddColumnToGrid(t);

                    // Adds one read-only text column per existing field except sName. ArrayIndex
                    // is the field's position in val plus 2; for example, the third existing field
                    // (iTemp 2) gets ArrayIndex 4.
                    for (int iTemp = 0; iTemp < val.Length; iTemp++)
                    {
                        if (val[iTemp].Exist == true)
                        {
                            sPropName = val[iTemp].FieldName;
                            switch (sPropName)
                            {
                                case ("sName"):
                                    // Inside the switch, continue moves to the next field, so
                                    // sName gets no column.
                                    continue;
                                default:
                                    {
                                        t = new FControls.GridColumnDetails { ArrayIndex = iTemp + 2, Name = sPropName, HeaderText = val[iTemp].HeaderText , ColumnType = FControls.GridColumnType.TextBoxColumn, DataType = FControls.ColumnDataType.Text, ReadOnly = true, Width = val[iTemp].Width, Sort = true };
                                        grdLoadSummary.AddColumnToGrid(t);
                                    }
                                    break;
                            }
                        }
                    }
                }
                grdLoadSummary.IsEnabled = true;
                grdLoadSummary.RowHeaderVisible = true;
                // Binds one placeholder row of val.Length + 3 empty cells; for example, 5 existing
                // fields give 8 cells. LoadDetails then assigns the real rows through DataSource.
                Object[][] o = new Object[1][];
                for (int i = 0; i < 1; i++)
                {
                    o[i] = new Object[val.Length + 3];
                }
                grdLoadSummary.ArrayDataSource = o;
                grdLoadSummary.DataBind();
            }
            catch (Exception ex)
            {
                // The inner exception text, when present, becomes the status bar's second message.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Failed, ex.Message, ex.InnerException != null ? ex.InnerException.ToString() : ex.Message);
            }
        }


        /// <summary>
        /// Fetches the summary rows; in new-screen mode the service call gets an extra true
        /// argument. With no rows it binds one zeroed row with an empty name and shows msgSRNoData,
        /// so the grid is never left without a row.
        /// </summary>
        private void LoadDetails()
        {
            Output objOutput = new Output();
            if (isNewScreen)
            {
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.LoadSummaryGet, true);
            }
            else
            {
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.LoadSummaryGet);
            }
            // A null ReturnData casts to null and falls to the no-data branch; a reply of another
            // type throws InvalidCastException here.
            m_arrSummary = (LoadSummary[])objOutput.ReturnData;
            if (m_arrSummary != null && m_arrSummary.Length > 0)
            {
                grdLoadSummary.DataSource = m_arrSummary;
            }
            else
            {
                grdLoadSummary.DataSource = new LoadSummary[] { new LoadSummary { EmployeeName = "", PendingASN = 0, PendingSRA = 0, PendingPL = 0, Vol = 0, UserId = 0 } };
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Failed, GlobalPref.GetResourceValueResx("msgSRNoData").ToString(), GlobalPref.GetResourceValueResx("msgSRNoData").ToString());
            }
        }

        /// <summary>
        /// Exactly one row must be checked; zero or several checked rows only show a status-bar
        /// message. The details window is modal, so this handler waits until it closes.
        /// </summary>
        private void btnLoadDetails_Click(object sender, RoutedEventArgs e)
        {
            // Casting DataSource to object[] works for the bound LoadSummary[] through array
            // covariance; OfType then skips any item that is not a LoadSummary.
            LoadSummary[] arrData = (from p in ((object[])grdLoadSummary.DataSource).OfType<LoadSummary>()
                                     select p).ToArray<LoadSummary>();
            LoadSummary[] arrdataCheck = (from p in arrData where p.Select == true select p).ToArray();
            if (arrdataCheck.Length == 1)
            {
                 m_iEmpId = (from p in arrData where p.Select == true select p).First<LoadSummary>().UserId;
                 wndEmployeeDocDetails wndDetails;
                 if (isNewScreen)
                 {
                     wndDetails = new wndEmployeeDocDetails(m_arrActionIDs, m_iEmpId, isNewScreen);
                 }
                 else
                 {
                     wndDetails = new wndEmployeeDocDetails(m_arrActionIDs, m_iEmpId);
                 }
                
                wndDetails.ShowDialog();
            }
            else
            {
                SetValidationMessage(true, "Please select one record to display details");
            }
        }

        #region "Customize Grid Settings"

        /// <summary>
        /// Opens the customization dialog on the current field list. Only when the user saves and
        /// SaveGridCustomization succeeds is the grid rebuilt: source and columns are cleared, the
        /// fields are refetched, columns are rebuilt and rows reloaded. Errors are shown in a
        /// message box.
        /// </summary>
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndGridCustomize objGridCustomize = new wndGridCustomize(m_arrAllFields);
                objGridCustomize.ShowDialog();
                if (objGridCustomize.DialogResultSave)
                {
                    if (SaveGridCustomization(objGridCustomize.GridCustomizationProp))
                    {
                        // Source and columns are cleared so setGridColumns and LoadDetails start
                        // from an empty grid.
                        grdLoadSummary.DataSource = null;
                        grdLoadSummary.Columns.Clear();
                        // m_arrActionIDs is kept, so a details window opened after customizing
                        // still receives the action IDs.
                        m_arrSummary = null;
                        m_arrAllFields = null;
                        GetCustomizationFields();
                        setGridColumns();
                        LoadDetails();
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows strMsg as both status-bar texts, with a failed image when bIsError is true and a
        /// success image otherwise.
        /// </summary>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            string strToolTipMsg = string.Empty;
            if (bIsError)
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Failed, strMsg, strMsg);
            else
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, strMsg, strMsg);
        }

        /// <summary>
        /// Saves the customization for the load summary screen type. The service signals failure by
        /// returning non-blank text, which is shown and returns false; an exception is shown and
        /// also returns false.
        /// </summary>
        private bool SaveGridCustomization(GridCustomization[] arrGridCustomization)
        {
            try
            {
                SaveGridCustomization objSaveGridCustomization = new SaveGridCustomization();
                objSaveGridCustomization.ScreenTypeId = Convert.ToInt32(ScreenTypeCode.DataCapturingLoadSummary);
                objSaveGridCustomization.GridCustomization = arrGridCustomization;

                Output objOutput = new Output();
                objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.SaveGridCustomization, objSaveGridCustomization);
                string strErrMsg = string.Empty;
                // Convert.ToString turns a null ReturnData into an empty string, so a null reply
                // counts as success.
                strErrMsg = Convert.ToString(objOutput.ReturnData);
                if (strErrMsg != null && strErrMsg.Trim().Length > 0)
                {
                    SetValidationMessage(true, strErrMsg);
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
        /// Requests all fields for the load summary screen type in the current language and
        /// replaces m_arrAllFields with the reply, which may be null.
        /// </summary>
        public void GetCustomizationFields()
        {
            GetAllBRSFields objFields = new GetAllBRSFields();
            objFields.ScreenTypeId = Convert.ToInt32(ScreenTypeCode.DataCapturingLoadSummary);
            Output objOutput = new Output();
            objOutput = Connection.CallServeRequest(ServiceType.CoreTransactions, CoreTransactionsMethods.GetAllBRSFields, objFields, GlobalPref.LanguageId);
            m_arrAllFields = (GridCustomization[])objOutput.ReturnData;
        }


        /// <summary>
        /// When a field list exists but no entry is marked Exist, builds a default customization
        /// through wndGridCustomize with true as the second argument, without showing the window.
        /// It saves that default and refetches, so setGridColumns has columns to add. A null list
        /// does nothing.
        /// </summary>
        private void SaveDefaultGridCustomization()
    {
        if (m_arrAllFields != null)
        {
            GridCustomization[] val = (from p in m_arrAllFields where p.Exist == true select p).ToArray();
            if (val != null)
            {
                if (val.Length == 0)
                {
                    wndGridCustomize objGridCustomize = new wndGridCustomize(m_arrAllFields, true);
                    if (SaveGridCustomization(objGridCustomize.GridCustomizationProp))
                        GetCustomizationFields();
                }
            }
        }
    }

        #endregion
    }
}
