/*
 * Shows a report in a grid panel that switches between a compact layout and a full-screen layout.
 * On load, each layout's ID is looked up for the voucher type (sub-report 102 for compact, 101 for
 * full screen), and its column layout is fetched. A request record is then built and sent to get a
 * report matrix, all through GlobalPref.CallServeRequestRD. Only the compact layout is drawn at
 * load, but both layouts and their data are kept in fields, so ToggleState can rebuild the grid
 * from memory without another server call.
 */
namespace Focus.Transactions.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Imaging;
    using FControls;
    using Focus.Common.DataStructs;
    using Focus.RD.DataStructs;
    using System.Collections.Generic;
    using Focus.TranSettings.DataStructs;


    /// <summary>
    /// Interaction logic for wndInfoPanelReport.xaml
    /// </summary>
    public partial class grdInfoPanelReport : Grid
    {
        /// <summary>
        /// True while the compact layout is showing, meaning the next toggle switches to full
        /// screen; it starts true because Window_Loaded draws the compact layout.
        /// </summary>
        bool m_bFullScreen = true;
        readonly int m_iPanelId;
        readonly int m_iVoucherType;
        readonly int m_iType;
        readonly _Filter[] m_arrFilter;
        /// <summary>
        /// Column layouts and report matrices for both views are filled once in Window_Loaded and
        /// reused by ToggleState; a full-screen field stays null when no full-screen layout ID is
        /// found.
        /// </summary>
        _Reports m_objCompactColumns;
        _Reports m_objNormalColumns;
        ReportMatrix m_objCompactReport;
        ReportMatrix m_objNormalReport;

        /// <summary>
        /// Constructor
        /// </summary>
        public grdInfoPanelReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="iPanelId"></param>
        /// <param name="iVoucherType"></param>
        public grdInfoPanelReport(int iPanelId, int iVoucherType,int iType, _Filter[] arrFilter)
        {
            // Only stores the IDs and filters; nothing is requested until the Loaded event runs
            // Window_Loaded.
            InitializeComponent();
            m_iPanelId = iPanelId;
            m_iVoucherType = iVoucherType;
            m_iType = iType;
            m_arrFilter = arrFilter;
        }

        /// <summary>
        /// When window loaded load the report and bind grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var iCompactLayoutId = 0;
            RepRecord objRepRecord = null;

            #region For Compact Report

            // Compact data is requested even when no layout ID is found, with LayoutId 0 and no
            // customization, whereas the full-screen block below skips everything in that case.
            iCompactLayoutId = LoadLayoutId(m_iVoucherType, 102);
            if (iCompactLayoutId > 0)
            {
                m_objCompactColumns = LoadLayout(iCompactLayoutId, m_iVoucherType);
            }
            objRepRecord = GetInputData(m_objCompactColumns, iCompactLayoutId, false);
            if (objRepRecord != null)
            {
                m_objCompactReport = GetReportData(objRepRecord);
            }
            // CreateColumns clears the grid first, so columns are rebuilt before any rows are
            // filled.
            CreateColumns(m_objCompactColumns);
            if (m_objCompactReport != null)
            {
                SetCellText(m_objCompactReport);
            }
            #endregion

            #region For Full Screen Report
            // The same local is reused to hold the full-screen layout ID.
            iCompactLayoutId = LoadLayoutId(m_iVoucherType, 101);
            if (iCompactLayoutId > 0)
            {
                m_objNormalColumns = LoadLayout(iCompactLayoutId, m_iVoucherType);
                objRepRecord = GetInputData(m_objNormalColumns, iCompactLayoutId, true);
                if (objRepRecord != null)
                {
                    m_objNormalReport = GetReportData(objRepRecord);
                }
            }
            #endregion
            // Redraws the grid once all rows and cells have been set.
            rgdData.RefreshGrid();
        }

        /// <summary>
        /// Toggle state of report
        /// </summary>
        private void btnToggleState_Click(object sender, RoutedEventArgs e)
        {
            ToggleState();
        }

        /// <summary>
        /// Load layout id based on voucher type
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <param name="iSubReportId"></param>
        /// <returns></returns>
        private int LoadLayoutId(int iVoucherType, int iSubReportId)
        {
            int iLayoutId = 0;
            int iRepLayoutId = 0;
            IdNamePair[] arrIDs = null;
            if (iVoucherType > 0)
            {
                // The request array carries the method selector first, then the voucher type as
                // UInt32, then the sub-report ID.
                object[] arrInput = { RDMethods.GetReportLayoutIDs, Convert.ToUInt32(iVoucherType), iSubReportId };
                arrIDs = (IdNamePair[])GlobalPref.CallServeRequestRD(arrInput);
            }
            if (arrIDs != null && arrIDs.Length > 0)
            {
                // Defaults to the first entry; the loop replaces it with the first entry whose Tag
                // has bit 1 set, and 0 is returned when the voucher type is not positive or no IDs
                // come back.
                iRepLayoutId = arrIDs[0].ID;
                for (iLayoutId = 0; iLayoutId < arrIDs.Length; iLayoutId++)
                {
                    // Shift binds tighter than &, so this is (Tag >> 1) & 1: for Tag 6 (binary
                    // 110), 6 >> 1 = 3 and 3 & 1 = 1, so that entry is chosen; for Tag 5, 5 >> 1 =
                    // 2 and 2 & 1 = 0, so it is skipped.
                    if ((Convert.ToInt64(arrIDs[iLayoutId].Tag) >> 1 & 0x1) == 1)
                    {
                        iRepLayoutId = arrIDs[iLayoutId].ID;
                        break;
                    }
                }
            }
            return iRepLayoutId;
        }

        /// <summary>
        /// Load layout
        /// </summary>
        /// <param name="iLayoutId"></param>
        /// <returns></returns>
        private _Reports LoadLayout(int iLayoutId, int iVoucherType)
        {
            _Reports objCustomize = null;
            // A layout ID of zero or less returns null without a server call.
            if (iLayoutId > 0)
            {
                object[] arrInput = { RDMethods.GetLayout, Convert.ToUInt32(iVoucherType), iLayoutId };
                objCustomize = (_Reports)GlobalPref.CallServeRequestRD(arrInput);
            }
            return objCustomize;
        }

        /// <summary>
        /// Get input data to render report
        /// </summary>
        /// <param name="objCustomize"></param>
        /// <param name="iLayoutId"></param>
        /// <param name="bFullScreen"></param>
        /// <returns></returns>
        private RepRecord GetInputData(_Reports objCustomize, int iLayoutId, bool bFullScreen)
        {
            RepRecord objRepRecord = null;
            ReportColumn[] arrBasicColumn = null;
            var arrBasicColumnReport = new List<IdNamePair>();

            // SubReportId starts as 101 for full screen or 102 for compact, the same IDs used to
            // look up the layout.
            objRepRecord = new RepRecord
            {
                UserId = CurrentData.get().UserId,
                Module = Module.VoucherType,
                LanguageId = CurrentData.get().AlternateLanguageId,
                LayoutId = iLayoutId,
                ReportId = (uint)m_iType,
                SubReportId = bFullScreen ? 101u : 102u,                
                FilterSource = m_arrFilter
            };
            if (objCustomize != null)
            {
                // When a layout was loaded, its own SubReportId replaces the default, and the
                // layout is attached as the customization that GetReportData later applies.
                if (objRepRecord.SubReportId == 101 || objRepRecord.SubReportId == 102)
                {
                    objRepRecord.SubReportId = Convert.ToUInt32(objCustomize.Layout.SubReportId);
                }
                objRepRecord.ReportCustomize = objCustomize;
            }
            if (objRepRecord != null)
            {
                // Only one column, HeaderId, is requested explicitly; the grid's hidden first
                // column has the same header.
                arrBasicColumn = new List<ReportColumn> { new ReportColumn(0, "HeaderId", MasterDataType.Account, true) }.ToArray();
                for (var iIndex = 0; iIndex < arrBasicColumn.Length; iIndex++)
                {
                    arrBasicColumnReport.Add(new IdNamePair(arrBasicColumn[iIndex].FieldId, arrBasicColumn[iIndex].Name, arrBasicColumn[iIndex].DataType));
                }
                objRepRecord.Columns = arrBasicColumnReport.ToArray();
                // Asks for the first page, sized to the grid's RowsPerPage.
                objRepRecord.IsStartOfReport = true;
                objRepRecord.CurrentPage = 0;
                objRepRecord.RowsPerPage = rgdData.RowsPerPage;
            }
            return objRepRecord;
        }

        /// <summary>
        /// Get report data to display on grid
        /// </summary>
        /// <param name="objRec"></param>
        /// <returns></returns>
        private ReportMatrix GetReportData(RepRecord objRec)
        {
            // The converter and the font-size, ledger and running-total preferences are used only
            // when the record carries a customization.
            var objConverter = new RDConversion(GlobalPref.CalType);
            var objPrefData = new RDPreferenceData((byte)CurrentData.get().GetPreferenceValue(PreferenceCategories.Retail, (int)Preferences.FontSize),
                                                    Convert.ToBoolean(CurrentData.get().GetPreferenceValue(PreferenceCategories.Retail, (int)Preferences.Ledgernotinvaluationreport)),
                                                    Convert.ToBoolean(CurrentData.get().GetPreferenceValue(PreferenceCategories.Common, (int)Preferences.RunTotal)));
            ReportMatrix objReport;
            object[] arrInput = { RDMethods.GetReportMatrix, objRec };
            objReport = (ReportMatrix)GlobalPref.CallServeRequestRD(arrInput);
            // Copies the server's UniqueId back onto the request and stores the EndOfFile flag in
            // IsStartOfReport.
            objRec.UniqueId = objReport.UniqueId;
            var sErrMsg = objReport.Error;
            objRec.IsStartOfReport = objReport.EndOfFile;
            if (objRec.ReportCustomize != null)
            {
                objReport = objConverter.ApplyCustomization(objReport, objRec, objPrefData);
            }
            return objReport;
        }

        /// <summary>
        /// For create basic columns
        /// </summary>
        /// <param name="objCustomize"></param>
        private void CreateColumns(_Reports objCustomize)
        {
            rgdData.Clear();
            if (objCustomize != null && objCustomize.Layout != null && objCustomize.Layout.Columns.Length > 0)
            {
                // Column 0 is the hidden HeaderId column, so layout column i goes to grid column i
                // + 1; SetCellText writes a row's cell n into grid column n. With no layout or no
                // columns, the grid is left empty.
                rgdData.AddColumn(new ColumnDetails { HeaderText = "HeaderId", Width = 0, Hidden = true });
                for (var iIndex = 0; iIndex < objCustomize.Layout.Columns.Length; iIndex++)
                {
                    rgdData.AddColumn(new ColumnDetails { HeaderText = objCustomize.Layout.Columns[iIndex].ColumnName, Width = objCustomize.Layout.Columns[iIndex].ColumnWidth });
                }
            }
        }

        /// <summary>
        /// Set Header Text to grid
        /// </summary>
        /// <param name="objReportMatrix"></param>
        private void SetCellText(ReportMatrix objReportMatrix)
        {
            int iIndex;
            int iIndex2;
            object objData;

            if (objReportMatrix.ColumnData != null && objReportMatrix.ColumnData.Length > 0)
            {
                // Each ColumnData entry becomes one grid row, and its CellData, cast to object[],
                // supplies that row's cells: 3 entries of 4 cells give 3 rows and 12 SetCellText
                // calls.
                rgdData.AddRows(objReportMatrix.ColumnData.Length);
                for (iIndex = 0; iIndex < objReportMatrix.ColumnData.Length; iIndex++)
                {
                    for (iIndex2 = 0; iIndex2 < ((object[])objReportMatrix.ColumnData[iIndex].CellData).Length; iIndex2++)
                    {
                        objData = ((object[])objReportMatrix.ColumnData[iIndex].CellData)[iIndex2];

                        rgdData.SetCellText(iIndex, iIndex2, objData);
                    }
                }
            }
        }

        /// <summary>
        /// For toggle state of data and reload it
        /// </summary>
        private void ToggleState()
        {
            if (m_bFullScreen)
            {
                // Shows the full-screen layout; the tooltip and image then offer a way back to
                // compact.
                btnToggleState.ToolTip = "Compact";
                btnToggleState.Content = new Image { Source = new BitmapImage(new Uri("/Focus.Transactions.UI;component/Resources/FullScreen.png", UriKind.RelativeOrAbsolute)) };
                // When no full-screen layout was loaded, the grid keeps its compact content,
                // though the flag below still flips.
                if (m_objNormalColumns != null)
                {
                    CreateColumns(m_objNormalColumns);
                    if (m_objNormalReport != null)
                    {
                        SetCellText(m_objNormalReport);
                    }
                }
            }
            else
            {
                btnToggleState.ToolTip = "Normal";
                btnToggleState.Content = new Image { Source = new BitmapImage(new Uri("/Focus.Transactions.UI;component/Resources/NormalScreen.png", UriKind.RelativeOrAbsolute)) };
                // Rebuilds the compact view from the fields cached at load.
                CreateColumns(m_objCompactColumns);
                SetCellText(m_objCompactReport);
            }
            // The flag flips after either branch, and the grid is redrawn so the rebuilt columns
            // and rows appear.
            m_bFullScreen = !m_bFullScreen;
            rgdData.RefreshGrid();
        }
    }
}
