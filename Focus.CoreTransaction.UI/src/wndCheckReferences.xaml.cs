/*
 * Shows, in a tab-hosted grid, the reference rows returned by the core transaction service, and
 * opens the matching voucher in a popup when a row or cell is clicked. The constructor builds the
 * column layout and wires the grid click events. The Get Data button starts a progress dialog: its
 * work handler calls GetData to fill m_lstCheckReferences, and its completion handler passes that
 * list to OutputData to fill the grid. That field carries the data between the two handlers.
 * Column positions fixed in creatreferencesgrid are read back by index in OutputData and
 * OpenVoucherPopUp, so they must stay in step.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreTransaction.DataStructs;
using Focus.Security.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using System.Windows.Controls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndCheckReferences.xaml
    /// </summary>
    public partial class wndCheckReferences : Grid
    {
        /// <summary>
        /// Fallback action ids for the voucher popup, used when the menu permissions hold no entry
        /// for the clicked row's voucher type.
        /// </summary>
        int[] m_arrAction;
        /// <summary>
        /// Written by GetData in the progress work step and read by OutputData on completion. It
        /// keeps its earlier value when the server returns no data.
        /// </summary>
        List<CheckReferences> m_lstCheckReferences;
        #region Constructor

        public wndCheckReferences(int[] arrActionId)
        {
            InitializeComponent();

            m_arrAction = arrActionId;

            // Columns are built before the click handlers are attached, so the grid already has
            // its full layout when the first click arrives.
            creatreferencesgrid();
            grdreferences.ColumnDoubleClick += Grdreferences_ColumnDoubleClick;
            grdreferences.RowClick += Grdreferences_RowClick;
            grdreferences.CellClick += Grdreferences_CellClick;
        }

        /// <summary>
        /// Cell clicks and row clicks both open the popup with the same row index.
        /// </summary>
        private async void Grdreferences_CellClick(object sender, RGrid.CellClickEventArgs e)
        {
            await OpenVoucherPopUp(e.RowIndex);
        }

        private async void Grdreferences_RowClick(object sender, RGrid.RowClickEventArgs e)
        {
            await OpenVoucherPopUp(e.RowIndex);
        }

        private async Task OpenVoucherPopUp(int RowIndex)
        {
            // Column 0 holds BodyId and column 3 holds VoucherTypeId, as written by OutputData.
            // The cell text must parse as an integer.
            int iV_Id = Convert.ToInt32(grdreferences.GetCellText(RowIndex, 0));
            int iVoucherTypeId =Convert.ToInt32(grdreferences.GetCellText(RowIndex, 3));
            DetailedMenuPermission voucherMenu = null;

            // The first menu permission whose TypeId equals the voucher type supplies the action
            // ids. The Count check and FirstOrDefault each scan the array from
            // Application.Current.Properties["Menu"].
            if (((DetailedMenuPermission[])Application.Current.Properties["Menu"])
               .Where<DetailedMenuPermission>(p => p.TypeId == iVoucherTypeId).Count() > 0)
                voucherMenu = ((DetailedMenuPermission[])Application.Current.Properties["Menu"])
                    .Where<DetailedMenuPermission>(p => p.TypeId == iVoucherTypeId)
                           .FirstOrDefault();
            
            wndVoucherPopup wndPopup = new wndVoucherPopup();
            // The voucher is loaded by voucher type and id. It uses the matched menu entry's
            // ActionId, or else m_arrAction when no entry matched.
            await wndPopup.LoadDocAsync(iVoucherTypeId, iV_Id, LoadTransactionBy.VoucherTypeId, (voucherMenu != null ? voucherMenu.ActionId:m_arrAction));
        }

        private void Grdreferences_ColumnDoubleClick(object sender, RGrid.ColumnDoubleClickEventArgs e)
        {
           
        }
        #endregion
        #region creategrid
        /// <summary>
        /// create Grid
        /// </summary>
        public void creatreferencesgrid()
        {
            // Clears all rows and columns, then adds 13 columns in a fixed order. Indices 0 to 5
            // are hidden id columns and 6 to 12 are visible, matching the SetCellText indices in
            // OutputData.
            grdreferences.Clear();
            grdreferences.Columns.Clear();
            // An exception while adding a column is caught and discarded. The grid then keeps only
            // the columns added before it.
            try
            {

                ColumnDetails oRGridcol = new ColumnDetails();
                oRGridcol.DataPropertyName = "iBodyId"; oRGridcol.HeaderText = "iBodyId"; oRGridcol.Width = 10; oRGridcol.Hidden = true; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iHeaderId"; oRGridcol.HeaderText = "iHeaderId"; oRGridcol.Width = 10; oRGridcol.Hidden = true; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iQuery"; oRGridcol.HeaderText = "Query"; oRGridcol.Width = 10; oRGridcol.Hidden = true; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iVoucherTypeId"; oRGridcol.HeaderText = "iVoucherTypeId"; oRGridcol.Width = 10; oRGridcol.Hidden = true; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iRef"; oRGridcol.HeaderText = "Ref"; oRGridcol.Width = 10; oRGridcol.Hidden = true; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iCustomerId"; oRGridcol.HeaderText = "CustomerId"; oRGridcol.Width = 10; oRGridcol.Hidden = true; grdreferences.AddColumn(oRGridcol);

                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "VoucherType"; oRGridcol.HeaderText = "Voucher Type"; oRGridcol.Width = 150; oRGridcol.Hidden = false; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "sVoucherNo"; oRGridcol.HeaderText = "Voucher No"; oRGridcol.Width = 120; oRGridcol.Hidden = false; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "CustomerName"; oRGridcol.HeaderText = "Customer Name"; oRGridcol.Width = 150; oRGridcol.Hidden = false; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iDate"; oRGridcol.HeaderText = "Date"; oRGridcol.Width = 100; oRGridcol.Hidden = false; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "VoucherAmount"; oRGridcol.HeaderText = "Voucher Amount"; oRGridcol.Width = 120; oRGridcol.Hidden = false; grdreferences.AddColumn(oRGridcol);
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "ReferenceAmount"; oRGridcol.HeaderText = "Reference Amount"; oRGridcol.Width = 120; oRGridcol.Hidden = false; grdreferences.AddColumn(oRGridcol);
                // Hidden is left unset for the last column, so its visibility follows the
                // ColumnDetails default.
                oRGridcol = new ColumnDetails(); oRGridcol.DataPropertyName = "iCDate"; oRGridcol.HeaderText = "CDate"; oRGridcol.Width = 100;
                grdreferences.AddColumn(oRGridcol);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region method
        public void GetData()
        {
            // A blocking server call, run from the progress dialog's work handler rather than
            // directly from the button click.
            Output oOut = Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.CheckReferences);

            if (oOut.ReturnData != null)
            {
                // The as cast yields null if ReturnData is not a List<CheckReferences>. A null
                // list leaves the grid untouched in OutputData.
                m_lstCheckReferences = oOut.ReturnData as List<CheckReferences>;
            }
        }


        /// <summary>
        /// Pagination split function
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="pagecapacity"></param>
        /// <returns></returns>
        public static List<List<T>> Split<T>(List<T> source, int pagecapacity)
        {
            // Numbers items by position and groups them by position divided by pagecapacity. For
            // example, five items with capacity 2 give keys 0,0,1,1,2, which yields pages of 2, 2
            // and 1 items. An empty source gives an empty list, and a capacity of 0 throws
            // DivideByZeroException.
            return source
            .Select((x, i) => new { Index = i, Value = x })
            .GroupBy(x => x.Index / pagecapacity)
            .Select(x => x.Select(v => v.Value).ToList())
            .ToList();
        }

        private void OutputData(IList<CheckReferences> lstCheckReferences)
        {
            if (lstCheckReferences != null && lstCheckReferences.Count > 0)
            {
                // creatreferencesgrid clears the rows and columns again itself, so the grid is
                // fully rebuilt before the rows are added.
                grdreferences.Clear();
                grdreferences.Columns.Clear();
                creatreferencesgrid();
                // All rows are created first and then filled by index, one row per list item in
                // list order.
                grdreferences.AddRows(lstCheckReferences.Count);

                for (int i = 0; i < lstCheckReferences.Count; i++)
                {
                    grdreferences.SetCellText(i, 0, lstCheckReferences[i].BodyId);
                    grdreferences.SetCellText(i, 1, lstCheckReferences[i].HeaderId);
                    grdreferences.SetCellText(i, 2, lstCheckReferences[i].Query);
                    grdreferences.SetCellText(i, 3, lstCheckReferences[i].VoucherTypeId);
                    grdreferences.SetCellText(i, 4, lstCheckReferences[i].Ref);
                    grdreferences.SetCellText(i, 5, lstCheckReferences[i].CustomerId);

                    grdreferences.SetCellText(i, 6, lstCheckReferences[i].VoucherType);
                    grdreferences.SetCellText(i, 7, lstCheckReferences[i].VoucherNo);
                    grdreferences.SetCellText(i, 8, lstCheckReferences[i].CustomerName);
                    // Date and CDate come as integer-valued fields. They are converted to int and
                    // turned into display dates by IntToDate.
                    grdreferences.SetCellText(i, 9, new Date().IntToDate(Convert.ToInt32(lstCheckReferences[i].Date)));
                    grdreferences.SetCellText(i, 10, lstCheckReferences[i].VoucherAmount);
                    grdreferences.SetCellText(i, 11, lstCheckReferences[i].ReferenceAmount);
                    grdreferences.SetCellText(i, 12, new Date().IntToDate(Convert.ToInt32(lstCheckReferences[i].CDate)));
                }
             
                grdreferences.InvalidateVisual();
            }
            else if (lstCheckReferences != null && lstCheckReferences.Count == 0)
            {
                // An empty result list rebuilds the grid with five blank rows; a null list, as when
                // the server returned no data, leaves the grid untouched.
                creatreferencesgrid();
                grdreferences.AddRows(5);
            }
        }
        #endregion
        #region Controls Events

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the panel is the content of an FMDITabItem inside an FMDITab. Removing that
            // tab item closes the panel, and the cast throws if it is hosted elsewhere.
            FMDITabItem item = (FMDITabItem)Parent;
            ((FMDITab)item.Parent).RemoveTabItem(item);
        }

        private void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            // Modal loading dialog placed over this panel, which runs the fetch and then the grid
            // fill through the handlers below.
            ucProgressControl ucProgress = new ucProgressControl();
            ucProgress.Title = "Retrieving data..";
            ucProgress.Type = ProgressType.Loading;
            ucProgress.DialogType = true;
            ucProgress.PlacementTarget = this;
            // Work, progress and completion handlers are attached before StartProgress so that
            // none of the callbacks is missed.
            ucProgress.OnProgressWork += new FProgress(ObjImportingProgress_OnProgressWork);
            ucProgress.OnUpdateProgress += new FUpdateProgress(ObjImportingProgress_OnUpdateProgress);
            ucProgress.OnProgressComplated += new FProgress(ObjImportingProgress_OnProgressComplated);
            ucProgress.StartProgress();

        }

        /// <summary>
        /// Runs after the work step, so it sees the list that GetData stored.
        /// </summary>
        private void ObjImportingProgress_OnProgressComplated(object sender, EventArgs e)
        {
            OutputData(m_lstCheckReferences);
        }

        private void ObjImportingProgress_OnUpdateProgress(int ProgressPercent)
        {
        }

        /// <summary>
        /// Runs the server fetch as the dialog's work step. The grid itself is filled later in the
        /// completion handler.
        /// </summary>
        private void ObjImportingProgress_OnProgressWork(object sender, EventArgs e)
        {
            GetData();
        }


        private void ctrlPager_OnPageChanged(int CurrentPage)
        {
        }
        #endregion
    }
}
