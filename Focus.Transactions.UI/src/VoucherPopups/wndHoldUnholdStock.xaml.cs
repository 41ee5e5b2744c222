/*
 * Loads stock records from a server request filtered by a date range and by one of user, warehouse
 * or bin, shows them in a nine-column grid, lets the user flip the hold status of checked rows and
 * sends the collected changes back on save. On first load the date-option combo is filled, the
 * start date is set and the grid columns are built. Load discards pending changes and refills the
 * grid, Toggle appends one ID and flag pair per checked row, and Save posts that list. The column
 * order built in CreateGrid must match the cell indexes 0 to 8 used by every other method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Common;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.RD.DataStructs;
using Focus.Transactions.DataStructs;
namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary>
    /// Interaction logic for wndHoldUnholdStock.xaml
    /// </summary>
    public partial class wndHoldUnholdStock : Grid, ITabMdi
    {
        /// <summary>
        /// Guards Grid_Loaded so the combo and grid columns are set up once, since WPF raises
        /// Loaded again whenever the element is re-added to the visual tree, for example when its
        /// tab is shown again.
        /// </summary>
        private bool m_bLoadOnce = true;
        public event Stretching StretchInitiated;
        public event Closing CloseInitiated;
        /// <summary>
        /// Fixed key reported through ITabMdi.
        /// </summary>
        public string UniqueTabName
        {
            get
            {
                return "wndRestore";
            }
        }

        public string Title
        {
            get
            {
                return "Restore";
            }

            // Assigned values are discarded, so Title always reads the fixed text.
            set
            {
                
            }
        }
        /// <summary>
        /// Pending status changes sent by Save, where Tag true means the row becomes Hold and false
        /// means UnHold. It is cleared on Load and after a save that returns no error, but each
        /// Toggle press appends, so a row toggled twice appears twice.
        /// </summary>
        List<IdNamePair> m_lstStatus = new List<IdNamePair>();
        public wndHoldUnholdStock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the one-time setup: date options, default start date from the current data, then
        /// the grid columns.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bLoadOnce)
            {
                CurrentData objCurrentData = CurrentData.get();
                cmbDatetype.ItemsSource = EnumUtils.GetEnumMembers(RD.DataStructs.DateOptions.Null, true);
                cmbDatetype.DisplayMemberPath = "Name";
                cmbDatetype.SelectedValuePath = "ID";
                cmbDatetype.SelectedIndex = 0;
                dtStartDate.Date = objCurrentData.StartDate;
                m_bLoadOnce = false;
                CreateGrid();
            }
        }

        /// <summary>
        /// Columns are added in index order: 0 hidden Id, 1 Select check, 2 Warehouse, 3 Bin, 4
        /// Product, 5 Physical Stock, 6 Focus Stock, 7 difference, 8 Status. The variable suffixes
        /// do not follow these positions.
        /// </summary>
        private void CreateGrid() 
        {
            GridColumnDetails objColumn = new GridColumnDetails();
            objColumn.HeaderText = "Id";
            objColumn.Width = 0;
            objColumn.Hidden = true;
            objColumn.Frozen = false;
            grdData.AddColumnToGrid(objColumn);

            GridColumnDetails objColumnCheckbox = new GridColumnDetails();
            objColumnCheckbox.HeaderText = "Select";
            objColumnCheckbox.Width = 75;
            objColumnCheckbox.Frozen = false;
            objColumnCheckbox.ColumnType = GridColumnType.Check;
            objColumnCheckbox.DataType = ColumnDataType.BooleanData;
            grdData.AddColumnToGrid(objColumnCheckbox);

            GridColumnDetails objColumn1 = new GridColumnDetails();
            objColumn1.HeaderText = "Warehouse";
            objColumn1.Width = 100;
            objColumn1.Frozen = false;
            objColumn1.ReadOnly = true;
            grdData.AddColumnToGrid(objColumn1);

            GridColumnDetails objColumn2 = new GridColumnDetails();
            objColumn2.HeaderText = "Bin";
            objColumn2.Width = 100;
            objColumn2.ReadOnly = true;
            objColumn2.Frozen = false;
            grdData.AddColumnToGrid(objColumn2);

            GridColumnDetails objColumn3 = new GridColumnDetails();
            objColumn3.HeaderText = "Product";
            objColumn3.Width = 100;
            objColumn3.ReadOnly = true;
            objColumn3.Frozen = false;
            grdData.AddColumnToGrid(objColumn3);

            GridColumnDetails objColumn4 = new GridColumnDetails();
            objColumn4.HeaderText = "Physical Stock";
            objColumn4.Width = 100;
            objColumn4.Frozen = false;
            objColumn4.ReadOnly = true;
            grdData.AddColumnToGrid(objColumn4);

            GridColumnDetails objColumn5 = new GridColumnDetails();
            objColumn5.HeaderText = "Focus Stock";
            objColumn5.Width = 100;
            objColumn5.Frozen = false;
            objColumn5.ReadOnly = true;
            grdData.AddColumnToGrid(objColumn5);

            GridColumnDetails objColumn7 = new GridColumnDetails();
            objColumn7.HeaderText = "Diffrences";
            objColumn7.Width = 100;
            objColumn7.Frozen = false;
            objColumn7.ReadOnly = true;
            grdData.AddColumnToGrid(objColumn7);

            GridColumnDetails objColumn6 = new GridColumnDetails();
            objColumn6.HeaderText = "Status";
            objColumn6.Width = 75;
            // Status is the only frozen column.
            objColumn6.Frozen = true;
            objColumn6.ReadOnly = true;
            grdData.AddColumnToGrid(objColumn6);

            // The grid starts with one empty row until Load supplies data.
            grdData.RowHeaderVisible = true;
            grdData.GridRows = 1;
            grdData.DataBind();
        }

        /// <summary>
        /// Returns the ID of the first entry the server gives for the start-of-week preference, or
        /// -1 when the preference is not positive or the server returns nothing.
        /// </summary>
        private int LoadStartOfWeek()
        {
            ComboData[] arrStartOfWeek = null;
            int iStartOFWeek = CurrentData.get().GetPreferenceValue(PreferenceCategories.General, (int)GeneralPreferences.G_StartOfWeek);
            if (iStartOFWeek > 0)
            {
                arrStartOfWeek = (ComboData[])GlobalPref.CallServeRequest(RDMethods.ServedComboDataArray, 0, iStartOFWeek, LayoutType.StartOfWeek).ReturnData;
                if (arrStartOfWeek != null && arrStartOfWeek.Length > 0)
                    return arrStartOfWeek[0].ID;
            }
            return -1;
        }

        /// <summary>
        /// Flips the status from its current text: "UnHold" becomes "Hold" with Tag true, and any
        /// other text, including "Hold" or empty, becomes "UnHold" with Tag false. The new text is
        /// written to cell 8 of the same row.
        /// </summary>
        private void ChangeStatus(int iRow,int iId,string strStatus) 
        {
            IdNamePair objPair = new IdNamePair();
            objPair.ID = iId;
            if (strStatus == "UnHold")
            {
                grdData.SetCellText(iRow, 8, "Hold", true);
                objPair.Tag = true;
            }
            else
            {
                grdData.SetCellText(iRow, 8, "UnHold", true);
                objPair.Tag = false;
            }
            m_lstStatus.Add(objPair);
        }

        /// <summary>
        /// The current picker dates are passed by reference so ApplyDateSetting can replace them
        /// for the chosen option, and they are then written back to the pickers.
        /// </summary>
        private void cmbDatetype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iStartDate = dtStartDate.Date, iEndDate = dtEndDate.Date;
            Focus.RD.DataStructs.DateOptions enuSelectedValue = (Focus.RD.DataStructs.DateOptions)Convert.ToInt32((sender as ComboBox).SelectedValue);
            int iStartOfWeek = 0;
            // Only Weekly and Monthly need a start of week; a -1 from LoadStartOfWeek is clamped
            // to 0.
            if (enuSelectedValue == DateOptions.Weekly || enuSelectedValue == DateOptions.Monthly)
                iStartOfWeek = Math.Max(0, LoadStartOfWeek()); 

            RDCommon.ApplyDateSetting(enuSelectedValue, GlobalPref.CalType, (int)CurrentData.get().AccountingDate, iStartOfWeek, ref iStartDate, ref iEndDate);

            // Custom enables both pickers, Yearly and HalfYearly enable only the end date, and the
            // fixed ranges disable both. Options not listed here leave the enabled state
            // unchanged.
            switch (enuSelectedValue)
            {
                case DateOptions.Custom:                    
                    dtStartDate.IsEnabled = dtEndDate.IsEnabled = true;
                    break;
                case DateOptions.Yearly:
                    dtStartDate.IsEnabled = false;
                    dtEndDate.IsEnabled = true;
                    break;
                case DateOptions.HalfYearly:
                    dtStartDate.IsEnabled = false;
                    dtEndDate.IsEnabled = true;
                    break;
                case DateOptions.Quarterly:
                case DateOptions.Weekly:
                case DateOptions.Monthly:
                case DateOptions.Daily:
                case DateOptions.Fortnight:
                case DateOptions.Today:
                    dtStartDate.IsEnabled = dtEndDate.IsEnabled = false;
                    break;
            }
            dtEndDate.Date = iEndDate;
            dtStartDate.Date = iStartDate;
        }

        /// <summary>
        /// Queries the server with the current filters and refills the grid.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            HoldStockInput objInput = GetInputData();

            if (objInput != null)
            {
                // Pending changes are dropped because their row positions refer to the previous
                // data.
                m_lstStatus.Clear();
                HoldStock[] arrHold = (HoldStock[])GlobalPref.CallServeRequest(TransMethods.GetHoldStock, objInput).ReturnData;
                string strStatus = string.Empty;
                if (arrHold != null && arrHold.Length > 0)
                {
                    // The grid is resized and rebound before any cells are filled, so row indexes
                    // 0 to Length-1 exist for SetCellText. When nothing is returned, the grid
                    // is reset to one row and its cells, which keep the previous first row, are
                    // cleared.
                    grdData.GridRows = arrHold.Length;
                    grdData.DataBind();

                    for (int i = 0; i < arrHold.Length; i++)
                    {

                        grdData.SetCellText(i, 0, arrHold[i].Id, true);
                        // The Hold flag goes into the Select check column, so held rows start
                        // checked and one Toggle press would flip them to UnHold.
                        grdData.SetCellText(i, 1, arrHold[i].Hold, true);
                        grdData.SetCellText(i, 2, arrHold[i].WarehouseId, true);
                        grdData.SetCellText(i, 3, arrHold[i].BinId, true);
                        grdData.SetCellText(i, 4, arrHold[i].ItemId, true);
                        grdData.SetCellText(i, 5, arrHold[i].Quantity, true);
                        grdData.SetCellText(i, 6, arrHold[i].BinCapacity, true);
                        // The difference is Quantity minus BinCapacity, for example 120 minus 100
                        // gives 20.
                        grdData.SetCellText(i, 7, (arrHold[i].Quantity - (decimal)arrHold[i].BinCapacity), true);
                        // The status text is derived from the Hold flag and is read back from
                        // column 8 by Toggle.
                        if (arrHold[i].Hold)
                            strStatus = "Hold";
                        else
                            strStatus = "UnHold";
                        grdData.SetCellText(i, 8, strStatus, true);      
                    }
                }
                else
                {
                    grdData.GridRows = 1;
                    grdData.DataBind();
                    grdData.Clear();
                }
            }
        }

        /// <summary>
        /// Only one filter is sent, with precedence user, then warehouse, then bin. If user 5 and
        /// warehouse 3 are both selected, only UserId 5 is set.
        /// </summary>
        private HoldStockInput GetInputData()
        {
            HoldStockInput objInput = new HoldStockInput();
            objInput.StartDate = dtStartDate.Date;
            objInput.EndDate = dtEndDate.Date;
            if (opUsers.SelectedID > 0)
                objInput.UserId = opUsers.SelectedID;
            else if (opWarehouse.SelectedID > 0)
                objInput.WarehouseId = opWarehouse.SelectedID;
            else if (opBins.SelectedID > 0)
                objInput.BinId = opBins.SelectedID;
            return objInput;
        }

        /// <summary>
        /// Walks the grid's backing rows and calls ChangeStatus for each row whose column 1
        /// converts to true, passing the Id from column 0 and the status text from column 8. A null
        /// check cell converts to false, so that row is skipped.
        /// </summary>
        private void btnToggle_Click(object sender, RoutedEventArgs e)
        {
            object[][] arrObjects = (object[][])grdData.ArrayDataSource;
            object objRow = null;
            for (int i = 0; i < arrObjects.Length; i++)
            {
                objRow = arrObjects[i];
                if (Convert.ToBoolean(((object[])objRow)[1]))
                    ChangeStatus(i, Convert.ToInt32(((object[])objRow)[0]), Convert.ToString(((object[])objRow)[8]));
            }        
                
        }

        /// <summary>
        /// Nothing is sent when no changes are pending.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            
            if (m_lstStatus.Count > 0)
            {
                string strError=(string)GlobalPref.CallServeRequest(TransMethods.UpdateHoldStock,m_lstStatus.ToArray()).ReturnData;
                // A non-empty string from the server is shown as the error, and the list is kept
                // so the same changes can be saved again.
                if (strError.Length > 0)
                {
                    General.ShowMessage(strError);
                }
                else
                {
                    m_lstStatus.Clear();
                    General.ShowMessage(GlobalPref.GetResourceValueResx("DataSavedSucessfully"));
                }
            }
        }

        /// <summary>
        /// Expects to be hosted directly in an FMDITabItem whose parent is an FMDITab, and removes
        /// its own tab; any other host makes the casts throw InvalidCastException.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            FMDITabItem item = (FMDITabItem)this.Parent;
            FMDITab tabParent = (FMDITab)((FMDITabItem)this.Parent).Parent;
            tabParent.RemoveTabItem(item);   
        }




    }

}
