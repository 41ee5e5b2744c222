/*
 * Shows the pending documents of a chosen link path in a report grid and lets the user switch
 * chosen rows between open and closed. Choosing a link in opPendingLink builds a RepRecord request
 * and starts the progress control. Its work handler pulls every page from the report server and
 * writes the cells, and its completion handler ends the server report and refreshes the grid. The
 * filter button reruns the same request with filter criteria added. The OK handlers turn chosen
 * rows into Links objects carrying the opposite status and send them in one
 * UpdatePendingLinkStatus call, resetting the window when it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.Conn;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.UI;
using Focus.Masters.UI;
using Focus.Transactions.DataStructs;
using FControls;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndPendingLinkStatus.xaml
    /// </summary>
    public partial class wndPendingLinkStatus : FPopupWindow
    {
        /// <summary>
        /// Id of the link path chosen in opPendingLink; it is sent as the request Code and as each
        /// Links.TransactionId.
        /// </summary>
        private Int32 m_iLinkId;
        private Boolean m_bToggle;
        /// <summary>
        /// Base voucher id read from the option control's mandatory values; it becomes the report
        /// id and picks the fields offered by the filter dialog.
        /// </summary>
        private Int32 m_iBaseVoucher;
        /// <summary>
        /// Set by the paging loop in the progress work handler and read by the completion handler,
        /// which ends the server report only when it is true.
        /// </summary>
        private Boolean m_bEndOfData;
        /// <summary>
        /// Report request shared by link selection, the filter button and the paging loop; the loop
        /// also writes the server's UniqueId into it.
        /// </summary>
        private RepRecord m_objRec;
        private ucProgressControl m_objucProgressControl;
        /// <summary>
        /// Last accepted filter criteria, passed back into the filter dialog so it opens with them.
        /// </summary>
        private _Filter[] m_arrReportFilter;
        public wndPendingLinkStatus()
        {
            InitializeComponent();
        }
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            fgPendingList.DataSource = null;
            CreateRGrid();
            // Builds the view name from the current company's suffix, so the option list reads
            // that company's links.
            opPendingLink.TableView = String.Format("vmCore_Links{0}", FConvert.GetSuffix(CurrentData.Get().CompanyId));
            opPendingLink.PrimaryColumn = "iLinkPathId";
            opPendingLink.DisplayColumn = "LinkName";
            // Makes the option control return BaseVoucherId with each selection; the handlers read
            // it as MandatoryValues[0].
            opPendingLink.MandatoryFields = "BaseVoucherId";   
            m_objucProgressControl = new ucProgressControl();
            m_objucProgressControl.Type = ProgressType.Normal;
            m_objucProgressControl.PlacementTarget = this;
            m_objucProgressControl.Title = "  Loading";
            // StartProgress runs these two handlers: the work handler loads the data, then the
            // completion handler finishes the report.
            m_objucProgressControl.OnProgressWork += new FProgress(m_objucProgressControl_OnProgressWork);
            m_objucProgressControl.OnProgressComplated += new FProgress(m_objucProgressControl_OnProgressComplated);
        }
        private void CreateFGrid()
        {
        }
        private void CreateRGrid()
        {
            // Builds grid columns in a fixed order: one hidden column at position 0, then one
            // column per configured report column. SetCellText writes values by position, so this
            // order decides which value lands in which column. Any exception is swallowed, leaving
            // whatever columns were added up to that point.
            Int32 iColIndex = 0;
            ColumnDetails objCD = null;
            List<ColumnDetails> objCDC = new List<ColumnDetails>();
            fgPendingList.Clear();
            ReportColumn[] objRCC = null;
            try
            {
                #region First Add hidden Column

                objCD = new ColumnDetails();
                objCD.HeaderText = "RefId";
                objCD.Name = "RefId";
                objCD.Width = 50;
                objCD.Hidden = true;
                fgPendingList.AddColumn(objCD);
                #endregion First Add hidden Column

                #region add remaining columns from repreport

                objRCC = GlobalPref.GetPendingLinkStatusColumns();

                if (objRCC != null && objRCC.Length > 0)
                {
                    for (iColIndex = 0; iColIndex < objRCC.Length; iColIndex++)
                    {
                        objCD = new ColumnDetails();
                        objCD.HeaderText = objRCC[iColIndex].Name;
                        // The column name is the field id, and GetInputData requests the same
                        // configured column list, so the grid columns and the requested fields
                        // match.
                        objCD.Name = objRCC[iColIndex].FieldId.ToString();
                        objCD.DataType = objRCC[iColIndex].DataType;
                        objCD.Hidden = objRCC[iColIndex].Hidden;
                        objCD.Width = 100;
                        // Keeps the full ReportColumn definition on the column for later lookup.
                        objCD.Tag = objRCC[iColIndex];
                        fgPendingList.AddColumn(objCD);
                    }
                }




                #endregion add remaining columns from repreport
            }
            catch (Exception Ex)
            {
            }
        }
        private void LoadLinkData()
        {

            // Binds the Links array returned for the current link directly to the grid; the filter
            // button is enabled only when at least one link comes back.
            Links[] objLinks = (Links[])GlobalPref.CallServeRequest(new object[] { TransMethods.PendingLinksReport, m_iLinkId }).ReturnData;
            if (objLinks.Length > 0)
            {
                fgPendingList.DataSource = null;
                fgPendingList.GridRows = objLinks.Length;
                fgPendingList.DataSource = objLinks;
                btnFilter.IsEnabled = true;
            }
            else
            {
                btnFilter.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clears the grid and the link selection, so the user must pick a link again to see the
        /// updated statuses.
        /// </summary>
        private void Reset()
        {
            fgPendingList.RefreshGrid();
            fgPendingList.DataSource = null;
            this.opPendingLink.SelectedID = -1;
            btnFilter.IsEnabled = false;
        }


        void m_objucProgressControl_OnProgressWork(object sender, EventArgs e)
        {
            Int32 i = 0;
            List<LineData> lstLD = new List<LineData>();
            ReportMatrix objRM = null;
            RDConversion objConv = new RDConversion(GlobalPref.CalType);
            RDPreferenceData objPrefData = new RDPreferenceData((byte)CurrentData.Get().GetPreferenceValue(PreferenceCategories.Reporting, (Int32)ReportingPreferences.WorkingDecimals),
            Convert.ToBoolean(CurrentData.Get().GetPreferenceValue(PreferenceCategories.Reporting, (Int32)ReportingPreferences.UseThousandsSeparator)),
            Convert.ToBoolean(CurrentData.Get().GetPreferenceValue(PreferenceCategories.Display, (Int32)DisplayPreferences.UseLocalDate)));
            // Every run restarts at page 0; the loop then asks the server for pages until it
            // reports end of file.
            m_objRec.CurrentPage = 0;
            do
            {
                objRM = (ReportMatrix)GlobalPref.CallServeRequestRD(new object[] { RDMethods.GetReportData, m_objRec });


                // Later page requests carry the UniqueId the server returned, tying them to the
                // same server-side report.
                m_objRec.UniqueId = objRM.UniqueId;
                // Stays false while more pages remain, so each follow-up request continues the
                // report. It becomes true on the last page, so a later rerun with this same
                // record, as the filter button does, starts a fresh report.
                m_objRec.IsStartOfReport = objRM.EndOfFile;
                m_bEndOfData = objRM.EndOfFile;

                if (objRM.ColumnData != null && objRM.ColumnData.Length > 0)
                {
                    for (i = 0; i < objRM.ColumnData.Length; i++)
                    {
                        lstLD.Add(objRM.ColumnData[i]);
                    }
                }
            }
            while (!m_bEndOfData);

            // The accumulated rows from every page replace the last page's rows.
            if (lstLD.Count > 0)
            {
                objRM.ColumnData = lstLD.ToArray();
            }
            if (m_objRec.ReportCustomize != null)
            {
                // Report customization from the request is applied only after all rows are merged,
                // using the working decimals, thousands separator and local date preferences read
                // above.
                objRM = objConv.ApplyCustomization(objRM, m_objRec, objPrefData);
            }

            SetCellText(objRM);




        }
        void m_objucProgressControl_OnProgressComplated(object sender, EventArgs e)
        {
            // Releases the server report only when the loop reached end of file.
            if (m_bEndOfData)
            {
                EndReport();
            }
            fgPendingList.RefreshGrid();
        }
        /// <summary>
        /// Writes each report row into the grid by position: value i of a row goes to grid column
        /// i. The grid first gets one row per report row.
        /// </summary>
        private void SetCellText(ReportMatrix objReportMatrix)
        {
            Int32 iIndex = 0;
            Int32 iSubRowIndex = 0;
            Object objText = null;
            if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
            {
                fgPendingList.AddRows(objReportMatrix.ColumnData.Length);
                for (iIndex = 0; iIndex < objReportMatrix.ColumnData.Length; iIndex++)
                {
                    for (iSubRowIndex = 0; iSubRowIndex < ((Object[])objReportMatrix.ColumnData[iIndex].CellData).Length; iSubRowIndex++)
                    {
                        objText = ((Object[])objReportMatrix.ColumnData[iIndex].CellData)[iSubRowIndex];
                        // Position 5 is always shown as "0", whatever the server sent.
                        if (iSubRowIndex == 5)
                        {
                            objText = "0";
                        }
                        // Position 6 holds a boolean closed flag that is shown as text; the OK
                        // handlers read this text back, so a true value becomes "Closed" and false
                        // becomes "Open".
                        if (iSubRowIndex == 6)
                        {
                            if (Convert.ToBoolean(objText))
                            {
                                objText = "Closed";
                            }
                            else
                            {
                                objText = "Open";
                            }
                        }
                        fgPendingList.SetCellText(iIndex, iSubRowIndex, objText);
                    }
                }
            }
        }

        /// <summary>
        /// Tells the report server to end the report identified by the stored UniqueId; any failure
        /// is shown to the user as a message instead of being thrown.
        /// </summary>
        private void EndReport()
        {
            try
            {
                Input objIN = new Input();

                objIN.Params = new object[2];
                ((object[])objIN.Params)[0] = RDMethods.EndReport;
                ((object[])objIN.Params)[1] = m_objRec.UniqueId;

                Connection.ServeRequest(ServiceType.ReportServer, objIN);
            }
            catch (Exception Ex)
            {
                General.ShowMessage(Ex.Message);
            }

        }



        #region GetInputData()
        /// <summary>
        /// To Get InputData for Report
        /// </summary>
        private RepRecord GetInputData()
        {
            RepRecord objRR = null;
            ReportColumn[] objRCC = null;
            List<IdNamePair> lstCols = null;
            objRR = new RepRecord();
            objRR.UserId = CurrentData.Get().UserId;
            objRR.Module = Module.Transactions;
            objRR.SourceType = DataSourceType.SQLServer;
            objRR.LanguageId = CurrentData.Get().AlternateLanguageId;
            objRR.LayoutId = 0;
            objRR.ReportId = (uint)m_iBaseVoucher;
            objRR.SubReportId = (uint)VReport.LinkStatus;

            if (objRR != null)
            {
                lstCols = new List<IdNamePair>();
                objRCC = GlobalPref.GetPendingLinkStatusColumns();
                for (int i = 0; i < objRCC.Length; i++)
                {
                    lstCols.Add(new IdNamePair(objRCC[i].FieldId, objRCC[i].Name, objRCC[i].DataType));
                }
                objRR.Columns = lstCols.ToArray();
                objRR.IsStartOfReport = true;
                objRR.CurrentPage = 0;
                // Asks for as many rows per page as an Int32 allows, with the request marked as
                // the start of a new report.
                objRR.RowsPerPage = int.MaxValue;
            }
            return objRR;
        }
        #endregion GetInputData()



        private void ClearData()
        {
            fgPendingList.DataSource = null;
        }



        /// <summary>
        /// Only a positive selected id triggers a load. The request is rebuilt, the grid and its
        /// row selection are cleared, the select-all box is unchecked, and the progress control is
        /// started to fill the grid.
        /// </summary>
        private void opPendingLink_SelectedIDChanged(object sender, OptionArgs o)
        {

            if (opPendingLink.SelectedID > 0)
            {
                m_iBaseVoucher = Convert.ToInt32(((object[])opPendingLink.MandatoryValues)[0]);
                m_iLinkId = opPendingLink.SelectedID;
                chkSelectAllItems.IsChecked = false;
                if (m_iLinkId > 0)
                {
                    m_objRec = GetInputData();
                    // The chosen link id goes into the request Code, which the report server
                    // receives with every page request.
                    m_objRec.Code = m_iLinkId;
                    fgPendingList.DataSource = null;
                    fgPendingList.RefreshGrid();
                    fgPendingList.SelectedRowIndex = new Int32[0];
                    m_objucProgressControl.StartProgress();

                    if (fgPendingList.GridRows > 0)
                    {
                        btnFilter.IsEnabled = true;
                    }
                    else
                    {
                        btnFilter.IsEnabled = false;
                    }
                }

            }

        }
        private void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reruns the current report with filter criteria. This relies on m_objRec having been
        /// built by an earlier link selection.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {

            // Reads the base voucher again so the dialog lists fields of the currently chosen
            // link's voucher.
            m_iBaseVoucher = Convert.ToInt32(((object[])opPendingLink.MandatoryValues)[0]);
            IdNamePair[] objDocs = new CVArrSource().GetDocFieldsForHome(m_iBaseVoucher);
            wndFilter objFilter = new wndFilter();
            // The dialog's save option is hidden and disabled, so filters set here last only for
            // this window.
            objFilter.chkSave.Visibility = Visibility.Hidden;
            objFilter.chkSave.IsEnabled = false;
            objFilter.LoadVoucherFields(objDocs, m_arrReportFilter);
            if (objFilter.ShowDialog() == true)
            {
                m_arrReportFilter = objFilter.FilterSource;
                // Cancelling the dialog, or accepting it with no filter, leaves the grid
                // unchanged; otherwise the same request is run again with the filter attached.
                if (m_arrReportFilter != null)
                {
                    m_objRec.Code = m_iLinkId;
                    m_objRec.FilterSource = m_arrReportFilter;
                    fgPendingList.RefreshGrid();
                    fgPendingList.DataSource = null;
                    m_objucProgressControl.StartProgress();
                }
            }

        }


        /// <summary>
        /// Collects rows whose grid column 0 reads "True" and sends their status switch to the
        /// server.
        /// </summary>
        private void btnOk1_Click(object sender, RoutedEventArgs e)
        {
            List<Object[]> objSelectedRowData = new List<object[]>();
            List<Object> objSelectedRow = null;
            List<Links> objLinks = null;
            Links objLink = null;
            String strStatus = string.Empty;
            Int32 ItemNo = 0;
            Int32 iColIndex = 0;

            for (ItemNo = 0; ItemNo < fgPendingList.GridRows; ItemNo++)
            {
                if (Convert.ToString(fgPendingList.GetCellText(ItemNo, 0)) == "True")
                {
                    objSelectedRow = new List<object>();
                    // Copies grid columns from 1 on, so RowData indexes are one lower than grid
                    // columns: RowData[0] is grid column 1 and RowData[5] is grid column 6.
                    for (iColIndex = 1; iColIndex < fgPendingList.Columns.Count; iColIndex++)
                    {
                        Object objText = fgPendingList.GetCellText(ItemNo, iColIndex);
                        objSelectedRow.Add(objText);
                    }
                    objSelectedRowData.Add(objSelectedRow.ToArray());
                }
            }

            if (objSelectedRowData.Count > 0 && objSelectedRowData != null)
            {
                objLinks = new List<Links>();

                for (ItemNo = 0; ItemNo < objSelectedRowData.Count; ItemNo++)
                {
                    Object[] RowData = objSelectedRowData[ItemNo];
                    objLink = new Links();
                    objLink.RefId = Convert.ToInt64(RowData[0]);
                    objLink.TransactionId = m_iLinkId;
                    // Inverts the shown status: a row shown as "Open" is sent as closed, and any
                    // other text is sent as open.
                    if (Convert.ToString(RowData[5]) == "Open")
                    {
                        objLink.IsClosed = true;
                    }
                    else
                    {
                        objLink.IsClosed = false;
                    }
                    objLinks.Add(objLink);
                }

                if (objLinks.Count > 0)
                {
                    // An empty returned string means the update succeeded; any other text is an
                    // error message shown to the user.
                    strStatus = (string)GlobalPref.CallServeRequest(new object[] { TransMethods.UpdatePendingLinkStatus, objLinks.ToArray(), new Date().GetToday(GlobalPref.CalType).Value, Time.Now.Value }).ReturnData;

                    if (strStatus.Length > 0)
                    {
                        FMessageBox.Show(strStatus, "Pending Links Status Error", MessageBoxButton.OKCancel);
                    }
                    else
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("LinkStatusUpdate"), "Pending Links Status", MessageBoxButton.OKCancel);
                        Reset();
                    }
                }
            }
        }



        /// <summary>
        /// Sends a status switch for the selected grid rows. It returns early when the grid has no
        /// data or no selection array.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            List<Object[]> objSelectedRows = new List<Object[]>();
            List<Links> objLinks = null;
            Links objLink = null;
            String strMessage = string.Empty;
            Int32 ItemNo = 0;
            if (fgPendingList.DataSource == null)
            {
                return;
            }
            if (fgPendingList.SelectedRowIndex == null)
            {
                return;
            }
            Int32[] RowIndex = null;
            List<Int32> iSelRows = new List<Int32>();

            // The current row is used alone unless a multi-row selection exists, which then
            // replaces it with duplicates removed. Example: current row 2 with selection [4, 4, 7]
            // gives rows 4 and 7.
            if (fgPendingList.CurrentRowIndex >= 0)
            {
                iSelRows.Add((Int32)fgPendingList.CurrentRowIndex);
                RowIndex = iSelRows.ToArray();
            }
            if (fgPendingList.SelectedRowIndex.Length > 0)
            {
                RowIndex = fgPendingList.SelectedRowIndex.Distinct().ToArray();
            }
            if (RowIndex != null)
            {
                Int32 iRows = 0;
                Object[] RowData = null;
                for (ItemNo = 0; ItemNo < RowIndex.Length; ItemNo++)
                {
                    iRows = RowIndex[ItemNo];
                    // Reads rows straight from the bound DataSource array; entries that are not
                    // object arrays are skipped.
                    RowData = ((Object[])fgPendingList.DataSource)[iRows] as Object[];
                    if (RowData != null)
                    {
                        objSelectedRows.Add(RowData);
                    }
                }
            }
            if (objSelectedRows.Count > 0 && objSelectedRows != null)
            {
                objLinks = new List<Links>();
                for (ItemNo = 0; ItemNo < objSelectedRows.Count; ItemNo++)
                {
                    Object[] objRowData = objSelectedRows[ItemNo];
                    objLink = new Links();
                    // RefId comes from position 1 and the status text from position 6. The year is
                    // set only when a row has at least 8 values.
                    objLink.RefId = Convert.ToInt64(objRowData[1]);
                    objLink.TransactionId = m_iLinkId;
                    // Inverts the shown status: "Open" is sent as IsClosed true, and "Closed" as
                    // false.
                    objLink.IsClosed = (Convert.ToString(objRowData[6]) == "Open" ? true : false);
                    if (objRowData.Length >= 8)
                    {
                        objLink.YearId = Convert.ToInt32(objRowData[7]);
                    }
                    objLinks.Add(objLink);
                }
                if (objLinks.Count > 0)
                {
                    Date Today = new Date();
                    // Sends today's date in the configured calendar type and the current time with
                    // the changed links in one request.
                    String strStatus = (string)GlobalPref.CallServeRequest(new object[] { TransMethods.UpdatePendingLinkStatus, objLinks.ToArray(), Today.GetToday(GlobalPref.CalType).Value, Time.Now.Value }).ReturnData;

                    if (strStatus.Length > 0)
                    {
                        FMessageBox.Show(strStatus, "Pending Links Status Error", MessageBoxButton.OKCancel);
                    }
                    else
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("LinkStatusUpdate"), "Pending Links Status", MessageBoxButton.OKCancel);
                        Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Checking the box selects every DataSource row index (three rows give [0, 1, 2]);
        /// unchecking it clears the selection. Nothing happens when the grid has no data.
        /// </summary>
        private void chkSelectAllItems_Click(object sender, RoutedEventArgs e)
        {
            int iRow = 0;
            if (fgPendingList.DataSource != null)
            {
                if (chkSelectAllItems.IsChecked == true)
                {
                    List<Int32> SelectedIndex = new List<Int32>();
                    for (iRow = 0; iRow < ((Object[])fgPendingList.DataSource).Length; iRow++)
                    {
                        SelectedIndex.Add(iRow);
                    }
                    fgPendingList.SelectedRowIndex = SelectedIndex.ToArray();
                    fgPendingList.RefreshGrid();
                }
                else
                {
                    // Clears the row selection to an empty array.
                    for (iRow = 0; iRow < fgPendingList.SelectedRowIndex.Length; iRow++)
                    {
                        fgPendingList.SelectedRowIndex = new Int32[0];
                    }
                    fgPendingList.RefreshGrid();
                }
            }
            return;





        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
        }

        private void FPopupWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window.
            if (e.Key == System.Windows.Input.Key.Escape)
                this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
