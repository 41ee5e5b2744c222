/*
 * Shows one employee's documents in a read-only popup grid filled from the CoreTransaction
 * service. When the window loads, setGridColumns defines a hidden HeaderId column and four visible
 * columns, then binds a blank placeholder row. LoadDetails then requests the documents for
 * m_iEmpId and either binds them or keeps a placeholder and reports that no data was found.
 * isNewScreen decides which form of the server request is sent. Column headers come from resource
 * keys through GlobalPref.GetResourceValueResx.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;

namespace Focus.CoreTransaction.UI
{
    using System.Windows;

    public partial class wndEmployeeDocDetails : FControls.FPopupWindow
    {
        private int[] m_arrActionIDs;
        /// <summary>
        /// Defaults to false, so the two-argument constructor leads LoadDetails to send the request
        /// without the flag. Because the field is public, a caller can also change it before the
        /// window loads.
        /// </summary>
        public bool isNewScreen = false;
        /// <summary>
        /// Holds the most recent server result; it is null or empty when no documents came back.
        /// </summary>
        private LoadEmpDocDetails[] m_arrDocDetails;
        private int m_iEmpId;

        /// <summary>
        /// Popup listing one employee's documents. arrActionId is stored but not read by this
        /// class.
        /// </summary>
        public wndEmployeeDocDetails(int[] arrActionId, int iEmpId)
        {
            this.InitializeComponent();
            m_arrActionIDs = arrActionId;
            m_iEmpId = iEmpId;
        }

        /// <summary>
        /// Works like the other constructor but also sets isNewScreen, which switches LoadDetails
        /// to the request that passes the flag to the server.
        /// </summary>
        public wndEmployeeDocDetails(int[] arrActionId, int iEmpId, bool bNewScreen)
        {
            this.InitializeComponent();
            m_arrActionIDs = arrActionId;
            m_iEmpId = iEmpId;
            isNewScreen = bNewScreen;
        }

        /// <summary>
        /// Columns must exist before LoadDetails assigns data to the grid.
        /// </summary>
        private void wndEmployeeDocDetails_Loaded(object sender, RoutedEventArgs e)
        {
            // A failure inside setGridColumns is caught there, so LoadDetails still runs even if
            // the column setup did not finish.
            setGridColumns();
            LoadDetails();
        }

        private void setGridColumns()
        {
            try
            {
                // Hidden zero-width column that keeps HeaderId in each row without displaying it.
                GridColumnDetails HideString = new GridColumnDetails
                {
                    HeaderText = "HeaderId",
                    Name = "colHeaderId",
                    Width = 0,
                    DataPropertyname = "HeaderId",
                    ColumnType = GridColumnType.TextBox,
                    DataType = ColumnDataType.Integer,
                    ReadOnly = true,
                    Hidden=true
                };
                grdDocDetails.AddColumnToGrid(HideString);
                // Visible columns are all ReadOnly, so the grid only displays the server data and
                // offers no editing.
                GridColumnDetails grdColDocNo = new GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdDocNo").ToString(),
                    Name = "colDocNo",
                    Width = 100,
                    DataPropertyname = "DocNo",
                    ColumnType = GridColumnType.TextBox,
                    DataType = ColumnDataType.String,
                    ReadOnly = true
                };
                grdDocDetails.AddColumnToGrid(grdColDocNo);

                GridColumnDetails grdColReceivingdate = new GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdReceivingDate").ToString(),
                    Name = "colRecDate",
                    Width = 100,
                    DataPropertyname = "ReceivingDate",
                    ColumnType = GridColumnType.Date,
                    DataType = ColumnDataType.Integer,
                    ReadOnly = true
                };
                grdDocDetails.AddColumnToGrid(grdColReceivingdate);

                GridColumnDetails grdColPickdate = new GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdPickDate").ToString(),
                    Name = "colPickdate",
                    Width = 100,
                    DataPropertyname = "PickDate",
                    ColumnType = GridColumnType.Date,
                    DataType = ColumnDataType.Integer,
                    ReadOnly = true
                };
                grdDocDetails.AddColumnToGrid(grdColPickdate);

                GridColumnDetails grdColVol = new GridColumnDetails
                {
                    HeaderText = GlobalPref.GetResourceValueResx("gdVol").ToString(),
                    Name = "colVol",
                    Width = 90,
                    DataPropertyname = "Vol",
                    ColumnType = GridColumnType.TextBox,
                    DataType = ColumnDataType.Integer,
                    ReadOnly = true
                };
                grdDocDetails.AddColumnToGrid(grdColVol);
                grdDocDetails.IsEnabled = true;
                // One blank placeholder row so the grid shows its columns before data arrives.
                LoadEmpDocDetails[] TempEmpStruct = { new LoadEmpDocDetails { DocNo = "", Vol = 0, HeaderId = 0 } };
                grdDocDetails.DataSource = TempEmpStruct;
                grdDocDetails.RowHeaderVisible = true;
            }
            catch (System.Exception ex)
            {
                // Setup errors go to the status bar instead of a message box. The detail text is
                // the inner exception when there is one, otherwise the full exception text.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.InnerException != null ? ex.InnerException.ToString() : ex.ToString());

            }
        }

        private void LoadDetails()
        {
            // This new Output is replaced by whichever request runs below, so its initial contents
            // are never read.
            Output output = new Output();
            // The server call adds the extra argument only when isNewScreen is true; otherwise it
            // uses the two-argument form.
            if (isNewScreen == true)
            {
                output = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetEmployeeDocDetails, m_iEmpId, isNewScreen);
            }
            else
            {
                output = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetEmployeeDocDetails, m_iEmpId);
            }
            
            // Direct cast: a ReturnData of another type throws here, and this method has no catch.
            m_arrDocDetails = (LoadEmpDocDetails[])output.ReturnData;
            // Only an array with at least one row replaces the placeholder. Example: an empty
            // array from the server takes the else branch just as null does.
            if (m_arrDocDetails != null && m_arrDocDetails.Length > 0)
            {
                grdDocDetails.DataSource = m_arrDocDetails;
            }
            else
            {
                // No rows or null data: the grid is reset to a blank placeholder row and the
                // no-data resource text is shown on the status bar as an error.
                LoadEmpDocDetails[] arrTemp = { new LoadEmpDocDetails { DocNo = "", Vol = 0, HeaderId = 0 } };
                grdDocDetails.DataSource = arrTemp;
                // The same no-data resource text is passed as both the status message and its
                // detail.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, GlobalPref.GetResourceValueResx("msgSRNoData").ToString(), GlobalPref.GetResourceValueResx("msgSRNoData").ToString());
            }
        }
    }
}
