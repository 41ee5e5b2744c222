/*
 * Lets the user spread one transaction row's quantity across warehouse bins, either inward
 * (putting stock away) or outward (picking it). The constructor copies a BinPopupInput into fields
 * and into m_BinsParam. Window_Loaded then builds the grid columns, requests the bin rows from the
 * server and adjusts each bin's stock, load and free space for allocations already made by this
 * row (m_arrCurrentRowBins) and by other rows (m_arrOtherRowBins). The user fills the "to be
 * allocated" amounts by picking a row, typing into cells or auto-allocating, which sorts bins by
 * preferences and fills them greedily. Every path reads and writes the shared
 * m_Binsdata.BinDetails array, which the grid shows in full or as a search-filtered subset.
 * Ok_Click turns the positive amounts into the public BinsQuantity result, while
 * DirectAutoAllocateBin produces the same kind of result without showing the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for WndBinsPopup.xaml
    /// </summary>
    public partial class wndBinsPopup : FPopupWindow
    {
        List<int> m_lstIndex = new List<int>();
        /// <summary>
        /// Parameters sent with the GetBinsDetails server request. The constructor,
        /// GetPrefrenceValue and btnAltCategory_Click fill it, and the allocation and validation
        /// code later reads its flags back (Inward, DefaultBinId, DiffBatches, UnitId and others).
        /// </summary>
        BinsParam m_BinsParam = new BinsParam();
        /// <summary>
        /// Positions collected when an allocation entry's bin matches DefaultBinId[0]. In
        /// UpdateBinData and UpdateData the position is the index inside the allocation array being
        /// scanned. LoadBinsDetails passes the list to grdBin.SelectedRowIndex when it is not
        /// empty.
        /// </summary>
        List<int> m_lstDefaultBinsRow = new List<int>();
        /// <summary>
        /// To check whether the grid is single selection or not
        /// </summary>
        private bool m_bSingleSelection;

        /// <summary>
        /// Product Id of the product from row
        /// </summary>
        private int m_iRowProductId;

        /// <summary>
        /// Quantity of the product
        /// </summary>
        private decimal m_dQuantity;
        /// <summary>
        /// Positive row quantity that never changes after construction. AutoAllocateBin copies it
        /// back into m_dQuantity because InwardAutoAllocation and OutwardAutoAllocation use
        /// m_dQuantity up as they hand out amounts.
        /// </summary>
        private decimal m_dOriginalQty;

        /// <summary>
        /// Batch of the product
        /// </summary>
        private string m_strBatch;

        /// <summary>
        /// Batch Id of the product
        /// </summary>
        private long m_iBatchId;
        /// <summary>
        /// Holds Qty Bins Quantity
        /// </summary>
        private BinsQuantity[] m_arrCurrentRowBins;
        /// <summary>
        /// Holds Qty Bins Quantity
        /// </summary>
        private IdNamePair[] m_arrOtherRowBins;
        /// <summary>
        /// Holds Bins details
        /// </summary>
        private BinsData m_Binsdata;
        /// <summary>
        /// Bins Quantity
        /// </summary>
        public BinsQuantity[] BinsQuantity { get; set; }
        /// <summary>
        /// Saving Qty
        /// </summary>
        private decimal m_dRowsQty;
        /// <summary>
        /// Set by GetPrefrenceValue from the UnitCheck preference. When true, ValidateUnitBin is
        /// consulted before a bin may take this row's quantity.
        /// </summary>
        private bool m_bUnitCheck;
        /// <summary>
        /// Volume taken by one unit of the product, never below 1 after the parameterised
        /// constructor. It converts between units and bin volume, e.g. Capacity 100, Load 40 and
        /// value 4 give FreeQuantity (100 - 40) / 4 = 15. A value above 1 also switches several
        /// methods to FreeQuantity and to AdjustQuantity.
        /// </summary>
        private decimal m_iProdCapacity;
        #region DataStruct
        /// <summary>
        /// Bin
        /// </summary>
        private enum BinDistance : int
        {
            /// <summary>
            /// Values come from the PalceItemInward or PalceItemOutward preference cast to this
            /// enum. Null and None reach the default case in GetBinOrderBySetting, so the server's
            /// order is kept.
            /// </summary>
            Null = -1,
            None = 0,
            Closest = 1,
            Farthest = 2,
            /// <summary>
            /// Variants ending in "fromTop" break distance ties by Level descending, and those
            /// ending in "fromBtm" by Level ascending.
            /// </summary>
            ClosestfromTop = 3,
            ClosestfromBtm = 4,
            FarthestfromTop = 5,
            FarthestfromBtm = 6
        }

        #endregion DataStruct

        #region Constructors

        /// <summary>
        /// Constructor for popup
        /// </summary>
        public wndBinsPopup()
        {
            // Only loads the XAML. No input is copied into m_BinsParam or the quantity fields, so
            // callers using this overload get none of the setup the other constructor does.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for popup
        /// </summary>
        public wndBinsPopup(BinPopupInput objBinPopupInput)
        {
            InitializeComponent();
            // When true, Ok_Click refuses more than one bin with a positive amount, and
            // grdBin_CellLeave uses its single-bin checks.
            m_bSingleSelection = objBinPopupInput.SingleSelection;
            // OldAllocations lists the other rows of the transaction. Each entry's Tag holds that
            // row's BinsQuantity[], which UpdateBinData, SetBinData, SetProductId, SetBatch and
            // ValidateUnitBin read.
            if ((objBinPopupInput.OldAllocations != null) && (objBinPopupInput.OldAllocations.Length > 0))
            {
                // The first entry's Name is parsed as an int. Convert.ToInt32 returns 0 for a null
                // string and throws FormatException for non-numeric text.
                m_iRowProductId = Convert.ToInt32(objBinPopupInput.OldAllocations[0].Name);
                m_arrOtherRowBins = objBinPopupInput.OldAllocations;
            }
            m_strUnit = objBinPopupInput.UnitName;
            // A zero conversion factor is replaced by 1 so that LoadBinsDetails can divide by it.
            // Example: stock 24 with factor 12 shows 2 in the transaction-unit column.
            m_dUnitConv = objBinPopupInput.UnitConv == 0 ? 1 : objBinPopupInput.UnitConv;
            // Allocations already saved for this same row. UpdateBinData refills ToBeAllocated
            // from them, and SetBinData gives them priority over other rows' allocations.
            m_arrCurrentRowBins = objBinPopupInput.PreviousQuantity;
            m_BinsParam.HeaderId = objBinPopupInput.HeaderId;
            m_BinsParam.VoucherType = objBinPopupInput.VoucherType;
            m_BinsParam.Inward = objBinPopupInput.InwardBin;
            m_BinsParam.ProductId = objBinPopupInput.ProductId;
            m_BinsParam.BinGroupId = objBinPopupInput.BingroupId;
            //For POS Return
            if (objBinPopupInput.Quantity < 0)
            {
                // The sign is dropped so that the allocation loops, which stop once m_dQuantity is
                // at or below 0, work on a positive amount. Example: -5 becomes 5 for both
                // m_dQuantity and m_dOriginalQty.
                m_dQuantity = m_dOriginalQty = objBinPopupInput.Quantity * -1;
            }
            else
            {
                m_dQuantity = m_dOriginalQty = objBinPopupInput.Quantity;
            }
            m_BinsParam.WarehouseId = objBinPopupInput.WarehouseId;
            // The batch is held in both places. m_BinsParam carries it to the server, and
            // m_strBatch is what the batch comparisons and Ok_Click's result use.
            m_strBatch = m_BinsParam.Batch = objBinPopupInput.Batch;
            m_iBatchId = m_BinsParam.BatchId = objBinPopupInput.BatchId;
            m_BinsParam.WMSReqTransId = objBinPopupInput.WMSReqTransId;
            // Bin Ids listed here are removed from the server's rows in LoadBinsDetails before any
            // other adjustment.
            m_arrExcludedBins = objBinPopupInput.ExcludedBins;
            // A default bin is kept only when its first Id is positive. Otherwise it is set to
            // null, and the default-row checks in UpdateBinData and UpdateData, which also test
            // DefaultBinId[0] > 0, are skipped.
            if ((objBinPopupInput.DefaultBinId != null) && (objBinPopupInput.DefaultBinId.Length > 0) && (objBinPopupInput.DefaultBinId[0] > 0))
            {
                m_BinsParam.DefaultBinId = objBinPopupInput.DefaultBinId;
            }
            else
            {
                m_BinsParam.DefaultBinId = null;
            }
            // "ModulesImplemented" is a bit mask; a missing property converts to 0, so both flags
            // are false. WMS is true when either the WMS bit or the WMSTWOPL bit is set, while
            // WMS3PL requires the WMSTWOPL bit. Outward popups add the Skid and Allocation status
            // columns only when WMS is true.
            m_BinsParam.WMS = (Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModuleList.WMS) > 0
                || (Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModuleList.WMSTWOPL) > 0;
            m_BinsParam.WMS3PL = (Convert.ToInt32(Application.Current.Properties["ModulesImplemented"]) & (int)ModuleList.WMSTWOPL) > 0;
            m_BinsParam.UnitId = objBinPopupInput.UnitId;
            m_BinsParam.AllocationTag = objBinPopupInput.AllocationTag;
            // A capacity of zero or less becomes 1 so that the many divisions by m_iProdCapacity,
            // such as FreeQuantity = (Capacity - Load) / m_iProdCapacity, always have a non-zero
            // divisor.
            m_iProdCapacity = objBinPopupInput.ProductCapacity <= 0 ? 1 : objBinPopupInput.ProductCapacity;
            m_BinsParam.TransactionId = objBinPopupInput.TransactionId;
            m_BinsParam.RefId = objBinPopupInput.RefId;
        }

        #endregion Constructors

        #region Window Events

        /// <summary>
        /// Event raised when window is being loaded
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_lstIndex.Add(-1);
            // The title depends only on the direction flag set by the constructor.
            this.Title = m_BinsParam.Inward ? "Bin Inward" : "Bin Outward";
            // Columns are created before LoadBinsDetails assigns grdBin.DataSource, so the rows
            // are shown through these column definitions and their DataPropertyname bindings.
            CreateBinGridColumns();
            LoadBinsDetails();
            // The formatted total is more than a label. PickRow, grdBin_CellLeave, AutoPick and
            // Balance parse txtTotalQty.Text back as the amount the bins must add up to.
            txtTotalQty.Text = string.Format("{0}", m_dQuantity.AddDecimalInColumn(Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision))));
        }

        /// <summary>
        /// Create bins grid columns
        /// </summary>
        private void CreateBinGridColumns()
        {
            bool bInwardCategory = false;
            bool bAllocateCategory = false;
            int iOutwardAllocateColumn = -1;
            bool bExpiryColumn = false;
            // True only for inward popups with the HidisplayFreeSpaceQuantityInInwardVoucher1
            // preference. It hides the Stock, Capacity, Load, Free Space and Free Quantity
            // columns, which are still created because PickRow and grdBin_CellLeave read them by
            // name.
            bool bCheckProduct = m_BinsParam.Inward && Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.HidisplayFreeSpaceQuantityInInwardVoucher1));
            //Column 1 contains the parent id of the bin
            GridColumnDetails objParentColumn = new GridColumnDetails();
            // The parent column is added first and the Id column second. Their positions 0 and 1
            // are what ParentColumn and ChildColumn refer to at the end of this method to build
            // the tree.
            objParentColumn.Name = "iParent";
            objParentColumn.HeaderText = "iParent";
            objParentColumn.DataPropertyname = "Parent";
            objParentColumn.DataType = ColumnDataType.NumericType;
            objParentColumn.Hidden = true;
            grdBin.AddColumnToGrid(objParentColumn);

            //Column 2 contains the id of the bin 
            GridColumnDetails objIdColumn = new GridColumnDetails();
            objIdColumn.Name = "iId";
            objIdColumn.HeaderText = "iId";
            objIdColumn.DataPropertyname = "Id";
            objIdColumn.DataType = ColumnDataType.NumericType;
            objIdColumn.Hidden = true;
            grdBin.AddColumnToGrid(objIdColumn);

            //Column 3 contains the name of the bin
            GridColumnDetails objBinColumn = new GridColumnDetails();
            objBinColumn.Name = "iBin";
            objBinColumn.HeaderText = GlobalPref.GetResourceValueResx("Bin");
            // The tree is drawn in the name column, while the nesting comes from the Parent and Id
            // values of the first two columns.
            objBinColumn.TreeStructure = true;
            objBinColumn.ReadOnly = true;
            objBinColumn.Width = 200;
            objBinColumn.DataPropertyname = "Name";
            grdBin.AddColumnToGrid(objBinColumn);

            // A batch column is shown only when picking (outward) a row that has a batch.
            if (!string.IsNullOrEmpty(m_strBatch) && m_BinsParam.Inward == false)
            {
                //Column 4 contains the batch
                GridColumnDetails objBatchColumn = new GridColumnDetails();
                objBatchColumn.Name = "iBatch";
                objBatchColumn.HeaderText = GlobalPref.GetResourceValueResx("Batch");
                objBatchColumn.ReadOnly = true;
                objBatchColumn.Width = 60;
                objBatchColumn.DataPropertyname = "Batch";
                grdBin.AddColumnToGrid(objBatchColumn);
            }

            //Column 5 contains the quantity in that product
            GridColumnDetails objQuantityColumn = new GridColumnDetails();
            // The Stock column is read by name ("iQuantity") in PickRow and grdBin_CellLeave as
            // the outward limit for a bin.
            objQuantityColumn.Name = "iQuantity";
            objQuantityColumn.HeaderText = "Stock";
            objQuantityColumn.DataPropertyname = "Quantity";
            objQuantityColumn.Width = 75;
            objQuantityColumn.ReadOnly = true;
            objQuantityColumn.ColumnAlignment = ColumnAlignment.Right;
            objQuantityColumn.DataType = ColumnDataType.DoubleType;
            objQuantityColumn.Precision = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision));
            objQuantityColumn.Hidden = bCheckProduct;
            grdBin.AddColumnToGrid(objQuantityColumn);

            // Shows stock in the row's own unit, filled from TransQuantity in LoadBinsDetails, and
            // only for outward popups that have a unit name.
            if (!m_BinsParam.Inward && !string.IsNullOrEmpty(m_strUnit))
            {
                //Contains the quantity in the transaction unit
                GridColumnDetails objTransQuantityColumn = new GridColumnDetails();
                objTransQuantityColumn.Name = "iTransQuantity";
                objTransQuantityColumn.HeaderText = "Stock (" + m_strUnit + ")";
                objTransQuantityColumn.DataPropertyname = "TransQuantity";
                objTransQuantityColumn.Width = 75;
                objTransQuantityColumn.ReadOnly = true;
                objTransQuantityColumn.ColumnAlignment = ColumnAlignment.Right;
                objTransQuantityColumn.DataType = ColumnDataType.DoubleType;
                objTransQuantityColumn.Precision = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision));
                grdBin.AddColumnToGrid(objTransQuantityColumn);
            }

            //Column 6 contains the capacity in that Bin
            GridColumnDetails objCapacityColumn = new GridColumnDetails();
            objCapacityColumn.Name = "iCapacity";
            objCapacityColumn.HeaderText = GlobalPref.GetResourceValueResx("CapacityVolume");
            objCapacityColumn.DataPropertyname = "Capacity";
            objCapacityColumn.Width = 80;
            objCapacityColumn.ReadOnly = true;
            objCapacityColumn.ColumnAlignment = ColumnAlignment.Right;
            objCapacityColumn.DataType = ColumnDataType.DoubleType;
            objCapacityColumn.Hidden = bCheckProduct;
            grdBin.AddColumnToGrid(objCapacityColumn);

            //Column 7 has the filled up percentage
            GridColumnDetails objLoadColumn = new GridColumnDetails();
            // "iLoad" is read by grdBin_CellLeave as the upper limit for outward amounts in Type 1
            // bins.
            objLoadColumn.Name = "iLoad";
            objLoadColumn.HeaderText = GlobalPref.GetResourceValueResx("LoadVolume");
            objLoadColumn.DataPropertyname = "Load";
            objLoadColumn.Width = 80;
            objLoadColumn.ColumnAlignment = ColumnAlignment.Right;
            objLoadColumn.ReadOnly = true;
            objLoadColumn.DataType = ColumnDataType.DoubleType;
            objLoadColumn.Precision = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision));
            objLoadColumn.Hidden = bCheckProduct;
            grdBin.AddColumnToGrid(objLoadColumn);

            //Column 8 contains the free space in bins
            GridColumnDetails objFreeSpaceColumn = new GridColumnDetails();
            // "iFreeSpace" is the inward limit in PickRow and grdBin_CellLeave when
            // m_iProdCapacity is 1.
            objFreeSpaceColumn.Name = "iFreeSpace";
            objFreeSpaceColumn.HeaderText = GlobalPref.GetResourceValueResx("FreeSpaceVolume");
            objFreeSpaceColumn.DataPropertyname = "FreeSpace";
            objFreeSpaceColumn.Width = 80;
            objFreeSpaceColumn.ReadOnly = true;
            objFreeSpaceColumn.ColumnAlignment = ColumnAlignment.Right;
            objFreeSpaceColumn.DataType = ColumnDataType.DoubleType;
            objFreeSpaceColumn.Hidden = bCheckProduct;
            grdBin.AddColumnToGrid(objFreeSpaceColumn);

            //Column 9 contains the free quantity in bins
            GridColumnDetails objFreeQuantityColumn = new GridColumnDetails();
            // "iFreeQuantity" takes over as the inward limit when m_iProdCapacity is above 1,
            // because free space is then measured in volume rather than units.
            objFreeQuantityColumn.Name = "iFreeQuantity";
            objFreeQuantityColumn.HeaderText = "Free Quantity";
            objFreeQuantityColumn.DataPropertyname = "FreeQuantity";
            objFreeQuantityColumn.Width = 80;
            objFreeQuantityColumn.ReadOnly = true;
            objFreeQuantityColumn.ColumnAlignment = ColumnAlignment.Right;
            objFreeQuantityColumn.DataType = ColumnDataType.DoubleType;
            objFreeQuantityColumn.Precision = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision));
            objFreeQuantityColumn.Hidden = bCheckProduct;
            grdBin.AddColumnToGrid(objFreeQuantityColumn);
            // The alternate category button starts collapsed. It is shown only for inward popups
            // when InwardCategoryAllocation is on.
            this.btnAltCategory.Visibility = System.Windows.Visibility.Collapsed;
            if (Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryAllocation)))
            {
                GridColumnDetails objCategoryColumn = new GridColumnDetails();
                objCategoryColumn.Name = "iCategory";
                objCategoryColumn.HeaderText = "Category";
                objCategoryColumn.DataPropertyname = "Category";
                objCategoryColumn.DataType = ColumnDataType.NumericType;
                objCategoryColumn.Width = 90;
                objCategoryColumn.ReadOnly = true;
                objCategoryColumn.ColumnType = GridColumnType.ComboBox;
                objCategoryColumn.OptType = OptionControlType.ProductCategory;
                objCategoryColumn.MasterTypeId = 1104;
                grdBin.AddColumnToGrid(objCategoryColumn);
                if (m_BinsParam.Inward == true)
                {
                    this.btnAltCategory.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // Hidden columns carry values to the grid without showing them. Distance and Level
            // feed the sort in GetBinOrderBySetting through the BinsDetails objects.
            GridColumnDetails objDistanceColumn = new GridColumnDetails();
            objDistanceColumn.Name = "iDistance";
            objDistanceColumn.HeaderText = "Distance";
            objDistanceColumn.DataType = ColumnDataType.NumericType;
            objDistanceColumn.DataPropertyname = "Distance";
            objDistanceColumn.Hidden = true;
            grdBin.AddColumnToGrid(objDistanceColumn);

            GridColumnDetails objLevelColumn = new GridColumnDetails();
            objLevelColumn.Name = "iLevel";
            objLevelColumn.HeaderText = "Level";
            objLevelColumn.DataType = ColumnDataType.NumericType;
            objLevelColumn.DataPropertyname = "Level";
            objLevelColumn.Hidden = true;
            grdBin.AddColumnToGrid(objLevelColumn);

            // Group, Products and iToBeAllocated are added one after another. grdBin_CellEnter
            // finds the editable amount column as the Group column index plus 2, so inserting a
            // column between them breaks that lookup.
            GridColumnDetails objGroupColumn = new GridColumnDetails();
            objGroupColumn.Name = "Group";
            objGroupColumn.HeaderText = "Group";
            objGroupColumn.DataType = ColumnDataType.CheckBoxType;
            objGroupColumn.DataPropertyname = "Group";
            objGroupColumn.Hidden = true;
            grdBin.AddColumnToGrid(objGroupColumn);

            GridColumnDetails objProductsColumn = new GridColumnDetails();
            objProductsColumn.Name = "Products";
            objProductsColumn.HeaderText = "Products";
            objProductsColumn.DataType = ColumnDataType.NumericArrayType;
            objProductsColumn.DataPropertyname = "Products";
            objProductsColumn.Hidden = true;
            grdBin.AddColumnToGrid(objProductsColumn);

            //Column 10 has the quantity to be allocated
            GridColumnDetails objToBeAllocatedColumn = new GridColumnDetails();
            // The only editable column. Leaving one of its cells raises grdBin_CellLeave, and
            // ShowTotal makes grdBin.RefreshTotals show the allocated sum.
            objToBeAllocatedColumn.Name = "iToBeAllocated";
            objToBeAllocatedColumn.HeaderText = m_BinsParam.Inward ? GlobalPref.GetResourceValueResx("Tobeallocated") : GlobalPref.GetResourceValueResx("Tobepicked");
            objToBeAllocatedColumn.DataPropertyname = "ToBeAllocated";
            objToBeAllocatedColumn.Width = 80;
            objToBeAllocatedColumn.ColumnAlignment = ColumnAlignment.Right;
            objToBeAllocatedColumn.ReadOnly = false;
            objToBeAllocatedColumn.ShowTotal = true;
            objToBeAllocatedColumn.ColumnType = GridColumnType.TextBox;
            objToBeAllocatedColumn.DataType = ColumnDataType.DoubleType;
            objToBeAllocatedColumn.Precision = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision));
            grdBin.AddColumnToGrid(objToBeAllocatedColumn);

            // The skid and allocation status columns are added after the amount column, so the
            // Group + 2 offset used in grdBin_CellEnter still holds.
            if (m_BinsParam.WMS && !(m_BinsParam.Inward))
            {
                //Contains the skid of the bin
                GridColumnDetails objSkidColumn = new GridColumnDetails();
                objSkidColumn.Name = "SkidName";
                objSkidColumn.HeaderText = "Skid";
                objSkidColumn.ReadOnly = true;
                objSkidColumn.Width = 80;
                objSkidColumn.DataPropertyname = "SkidName";
                grdBin.AddColumnToGrid(objSkidColumn);
                GridColumnDetails objLocationColumn = new GridColumnDetails();
                objLocationColumn.Name = "LocationName";
                objLocationColumn.HeaderText = "Allocation status";
                objLocationColumn.ReadOnly = true;
                objLocationColumn.Width = 100;
                objLocationColumn.DataPropertyname = "LocationName";
                grdBin.AddColumnToGrid(objLocationColumn);
            }

            if (m_BinsParam.Inward)
            {
                bInwardCategory = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryCheck));
                bAllocateCategory = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryAllocationCheck));
            }
            else
            {
                // Any preference value of 0 or more counts as set in the check below; only -1 or
                // lower leaves the date columns out.
                iOutwardAllocateColumn = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PickingAllocation));
                bExpiryColumn = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.BinsgriddisplayExpirydateinoutwardvoucher14));
            }

            // The hidden manufacture and expiry date columns are added when inward category checks
            // are on, or when outward expiry display or picking allocation is configured.
            if ((m_BinsParam.Inward && (bInwardCategory || bAllocateCategory)) || 
                (!m_BinsParam.Inward && (bExpiryColumn || iOutwardAllocateColumn > -1)))
            {
                GridColumnDetails objCol = new GridColumnDetails();
                objCol.Name = "ManufactureDate";
                objCol.HeaderText = GlobalPref.GetResourceValueResx("ManufactureDate");
                objCol.DataType = ColumnDataType.NumericType;
                objCol.ColumnType = GridColumnType.Date;
                objCol.DataPropertyname = "Manufacturedate";
                objCol.ReadOnly = true;
                objCol.Hidden = true;
                grdBin.AddColumnToGrid(objCol);

                GridColumnDetails objExpiryDateColumn = new GridColumnDetails();
                objExpiryDateColumn.Name = "ExpiryDate";
                objExpiryDateColumn.HeaderText = GlobalPref.GetResourceValueResx("Expirydate");
                objExpiryDateColumn.DataType = ColumnDataType.NumericType;
                objExpiryDateColumn.ColumnType = GridColumnType.Date;
                objExpiryDateColumn.DataPropertyname = "Expirydate";
                objExpiryDateColumn.ReadOnly = true;
                objExpiryDateColumn.Hidden = true;
                grdBin.AddColumnToGrid(objExpiryDateColumn);
            }

            // ParentColumn 0 and ChildColumn 1 point to iParent and iId, so the grid nests each
            // bin under the row whose Id equals its Parent.
            grdBin.RowHeaderVisible = true;
            grdBin.ParentColumn = 0;
            grdBin.ChildColumn = 1;
            grdBin.CellSelection = true;
            grdBin.ShowSerialNumber = true;
        }

        /// <summary>
        /// Loads the bins details
        /// </summary>
        private void LoadBinsDetails()
        {
            // Without a product Id no request is made. m_Binsdata then keeps whatever it already
            // held, which is null on the first load, and the display block below is skipped.
            if (m_BinsParam.ProductId > 0)
            {
                // Preferences are copied into m_BinsParam before the request so that they go with
                // it. The same call also sets m_bUnitCheck, which the validation methods read
                // later.
                GetPrefrenceValue();
                // False marks the interactive load. DirectLoadBinsDetails sends the same request
                // with true.
                m_BinsParam.DirectAllocate = false;
                Output loutput = GlobalPref.CallServeRequest(TransMethods.GetBinsDetails, m_BinsParam);
                m_Binsdata = (BinsData)loutput.ReturnData;
                // A single row with Id -1 carries a message in its Name. The message goes to
                // lblError, search is hidden and BinDetails is set to null, so the grid receives
                // no rows and UpdateBinData is not run.
                if ((m_Binsdata != null) && (m_Binsdata.BinDetails != null) && (m_Binsdata.BinDetails.Length == 1) && (m_Binsdata.BinDetails[0].Id == -1))
                {
                    txtSearch.Visibility = Visibility.Collapsed;
                    lblError.Visibility = Visibility.Visible;
                    lblError.Text = m_Binsdata.BinDetails[0].Name;
                    m_Binsdata.BinDetails = null;
                }
                else
                {
                    if ((m_arrExcludedBins != null) && (m_arrExcludedBins.Length > 0))
                    {
                        // Excluded bins are dropped by Id before UpdateBinData, so they never take
                        // part in the current-row or other-row adjustments.
                        m_Binsdata.BinDetails = m_Binsdata.BinDetails.Where(x => !m_arrExcludedBins.Contains(x.Id)).ToArray();
                    }
                    // UpdateBinData runs on every load, including the reload from
                    // btnAltCategory_Click, and always starts from fresh server figures.
                    UpdateBinData();
                }
            }

            if (m_Binsdata != null)
            {
                lblBaseUnit.Content = m_Binsdata.ProductData.BaseUnit;
                //Converting the qty to Transaction UNIT
                for (int Index = 0; m_Binsdata.BinDetails != null && Index < m_Binsdata.BinDetails.Length; Index++)
                {
                    // Stock is converted into the transaction unit by dividing by m_dUnitConv,
                    // e.g. 36 base units with a factor of 12 show 3.
                    m_Binsdata.BinDetails[Index].TransQuantity = m_Binsdata.BinDetails[Index].Quantity / m_dUnitConv;
                }
                grdBin.DataSource = m_Binsdata.BinDetails;
                // Positions gathered during UpdateBinData preselect rows when a default bin
                // matched an allocation entry.
                if (m_lstDefaultBinsRow.Count > 0)
                {
                    grdBin.SelectedRowIndex = m_lstDefaultBinsRow.ToArray();
                }
            }
        }
        /// <summary>
        /// When coming back after searching ,it will update the data with load,free space,quantity etc
        /// </summary>
        private void UpdateBinData()
        {
            // Ids of bins that the current row already uses. The removal pass below keeps these
            // bins even when their inward free space has dropped to zero or below.
            List<int> lstIds = new List<int>();
            int iIndex = 0;
            int iIndex1 = 0;
            int iSubLength = 0;
            BinsQuantity[] arrData = null;
            #region Current Row Bins

            // Each bin goes through two passes: first this row's saved allocations, then every
            // other row's allocations. Both passes change the same BinsDetails entry.
            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
            {
                iIndex1 = 0;

                //As it's an object if only the first row is validated after that by reference the value will change which shouldn't happen
                while (iIndex1 < (m_arrCurrentRowBins == null ? 0 : m_arrCurrentRowBins.Length))
                {
                    // A bin matches an entry by Id and, when the bin row has a skid (SkidId > 0),
                    // also by skid. Bin rows without a skid match entries of any skid.
                    if ((m_Binsdata.BinDetails[iIndex].Id == m_arrCurrentRowBins[iIndex1].BinId) &&
                        (m_Binsdata.BinDetails[iIndex].SkidId <= 0 || m_Binsdata.BinDetails[iIndex].SkidId == m_arrCurrentRowBins[iIndex1].SkidId))
                    {
                        lstIds.Add(m_Binsdata.BinDetails[iIndex].Id);
                        // The grid opens showing what this row already placed in the bin.
                        m_Binsdata.BinDetails[iIndex].ToBeAllocated = m_arrCurrentRowBins[iIndex1].Quantity;
                        // For inward entries with BodyId 0, the row's whole quantity is taken off
                        // the bin's stock and load. Example: Quantity 30, m_dOriginalQty 10 and
                        // capacity 2 give Quantity 20 and Load reduced by 20.
                        if (m_BinsParam.Inward && m_arrCurrentRowBins[iIndex1].BodyId == 0)
                        {
                            m_Binsdata.BinDetails[iIndex].Quantity += (m_dOriginalQty * -1);
                            m_Binsdata.BinDetails[iIndex].Load += ((m_dOriginalQty * -1) * m_iProdCapacity);
                        }
                        if (m_Binsdata.BinDetails[iIndex].Quantity < 0)
                        {
                            m_Binsdata.BinDetails[iIndex].Quantity = 0;
                        }

                        if (m_Binsdata.BinDetails[iIndex].Load < 0)
                        {
                            m_Binsdata.BinDetails[iIndex].Load = 0;
                        }
                        // A cuboidal bin whose load exceeds its capacity is capped, and both
                        // Quantity and Load are set to Capacity.
                        if (m_Binsdata.BinDetails[iIndex].Load > m_Binsdata.BinDetails[iIndex].Capacity && m_Binsdata.BinDetails[iIndex].Type == (int)BinsTypes.Cuboidal)
                        {
                            m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load = m_Binsdata.BinDetails[iIndex].Capacity;
                        }
                        if (m_Binsdata.BinDetails[iIndex].Capacity > 0)
                        {
                            // Inward entries with BodyId above 0 add their amount back as free
                            // room: FreeSpace grows by amount × capacity and FreeQuantity by the
                            // amount. Other entries recompute both from Capacity - Load, e.g.
                            // Capacity 100, Load 60 and capacity 2 give FreeSpace 40 and
                            // FreeQuantity 20.
                            if (m_arrCurrentRowBins[iIndex1].BodyId > 0 && m_BinsParam.Inward)
                            {
                                m_Binsdata.BinDetails[iIndex].FreeSpace += m_Binsdata.BinDetails[iIndex].ToBeAllocated * m_iProdCapacity;
                                m_Binsdata.BinDetails[iIndex].FreeQuantity += m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                            }
                            else
                            {
                                m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].Load;
                                m_Binsdata.BinDetails[iIndex].FreeQuantity = (m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].Load) / m_iProdCapacity;
                            }
                            // Free space can't exceed the bin's capacity after the add-back above.
                            if (m_Binsdata.BinDetails[iIndex].FreeSpace > m_Binsdata.BinDetails[iIndex].Capacity)
                            {
                                m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity ;
                            }

                            // FreeQuantity is kept consistent with FreeSpace. Example: FreeSpace
                            // 100 and capacity 2 cap FreeQuantity at 50 even if the add-back
                            // produced 70.
                            if (m_Binsdata.BinDetails[iIndex].FreeQuantity > (m_Binsdata.BinDetails[iIndex].FreeSpace / m_iProdCapacity))
                            {
                                m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeSpace / m_iProdCapacity;
                            }
                        }
                        if (m_Binsdata.BinDetails[iIndex].BatchId == m_arrCurrentRowBins[iIndex1].BatchId)
                        {
                            m_Binsdata.BinDetails[iIndex].Batch = m_arrCurrentRowBins[iIndex1].Batch;
                        }

                    }
                    iIndex1++;
                }
                #endregion Current Row Bins
                #region Other Row Bins

                iIndex1 = 0;
                while (iIndex1 < (m_arrOtherRowBins == null ? 0 : m_arrOtherRowBins.Length))
                {
                    // Other rows whose Tag is null are skipped. For the rest, the Tag is read as
                    // that row's BinsQuantity[].
                    if (m_arrOtherRowBins[iIndex1].Tag != null)
                    {
                        arrData = m_arrOtherRowBins[iIndex1].Tag as BinsQuantity[];
                        for (iSubLength = 0; iSubLength < arrData.Length; iSubLength++)
                        {
                            // Other-row entries must also agree on location: when the bin row has
                            // a LocationId above 0, it must equal the entry's AllocTag.
                            if ((m_Binsdata.BinDetails[iIndex].Id == arrData[iSubLength].BinId) &&
                                (m_Binsdata.BinDetails[iIndex].SkidId <= 0 || m_Binsdata.BinDetails[iIndex].SkidId == arrData[iSubLength].SkidId) &&
                                (m_Binsdata.BinDetails[iIndex].LocationId <= 0 || m_Binsdata.BinDetails[iIndex].LocationId == arrData[iSubLength].AllocTag))
                            {
                                // A bin without a product list gets a one-element list holding the
                                // entry's Item when that is positive, or 0 otherwise. This marks
                                // the bin as occupied for the later same-product and
                                // different-item checks.
                                if (m_Binsdata.BinDetails[iIndex].Products == null || m_Binsdata.BinDetails[iIndex].Products.Length == 0)
                                {
                                    m_Binsdata.BinDetails[iIndex].Products = new int[1];
                                    if (arrData[iSubLength].Item > 0)
                                    {
                                        m_Binsdata.BinDetails[iIndex].Products[0] = arrData[iSubLength].Item;
                                    }
                                }
                                if (m_BinsParam.DefaultBinId != null && m_BinsParam.DefaultBinId.Length > 0
                                        && m_BinsParam.DefaultBinId[0] > 0
                                        && (m_Binsdata.BinDetails[iIndex].Id == m_BinsParam.DefaultBinId[0]))
                                {
                                    m_lstDefaultBinsRow.Add(iSubLength);
                                }
                                // Same product and same batch: outward stock is reduced by what
                                // other rows already picked. Example: stock 50 with another row
                                // taking 20 shows 30 here.
                                if (m_Binsdata.BinDetails[iIndex].Products != null && m_Binsdata.BinDetails[iIndex].Products.Length > 0 &&
                                    arrData[iSubLength].Item == m_BinsParam.ProductId && m_Binsdata.BinDetails[iIndex].BatchId == arrData[iSubLength].BatchId)
                                {
                                    if (!m_BinsParam.Inward)
                                    {
                                        m_Binsdata.BinDetails[iIndex].Quantity -= arrData[iSubLength].Quantity;
                                    }
                                    if (m_Binsdata.BinDetails[iIndex].BatchId == arrData[iSubLength].BatchId)
                                    {
                                        m_Binsdata.BinDetails[iIndex].Batch = arrData[iSubLength].Batch;
                                    }

                                }
                                // Inward entries with BodyId 0 add their volume to the load.
                                // Example: 5 units with capacity 3 add 15.
                                if (m_BinsParam.Inward && arrData[iSubLength].BodyId == 0)
                                {
                                    m_Binsdata.BinDetails[iIndex].Load += (arrData[iSubLength].Quantity * m_iProdCapacity);
                                }

                                if (m_Binsdata.BinDetails[iIndex].Load < 0)
                                {
                                    m_Binsdata.BinDetails[iIndex].Load = 0;
                                }

                                // Free space and free quantity are recomputed from the updated
                                // load after every matching other-row entry.
                                m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].Load;
                                m_Binsdata.BinDetails[iIndex].FreeQuantity = (m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].Load) / m_iProdCapacity;
                                if (m_BinsParam.Inward)
                                {
                                    // Inward bins are treated as full when DiffBatches is on and
                                    // this row's batch differs from the entry's batch, or when
                                    // DiffItemSameBin or DifferentAttribute is on and the entry
                                    // holds a different item than this product.
                                    if ((m_BinsParam.DiffBatches == true && string.IsNullOrEmpty(m_strBatch) == false && m_strBatch != arrData[iSubLength].Batch) ||
                                        (((m_BinsParam.DiffItemSameBin == true) ||
                                         (m_BinsParam.DifferentAttribute == true))
                                         && (m_Binsdata.BinDetails[iIndex].Products != null && m_Binsdata.BinDetails[iIndex].Products.Length > 0
                                         && arrData[iSubLength].Item != m_BinsParam.ProductId)))
                                    {
                                        m_Binsdata.BinDetails[iIndex].FreeSpace = 0;
                                    }
                                }
                            }
                        }
                    }
                    iIndex1++;
                }
                #endregion Other Row Bins
            }
            // Removal pass over non-group bins. Inward bins of Type 0 with no free space are
            // dropped unless this row already uses them, and outward bins with no stock left are
            // dropped. Group rows are always kept so the tree keeps its parents.
            List<int> lstRemoveData = new List<int>();
            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
            {
                if (m_Binsdata.BinDetails[iIndex].Group == false)
                {
                    if (m_BinsParam.Inward && m_Binsdata.BinDetails[iIndex].Type == 0 && m_Binsdata.BinDetails[iIndex].FreeSpace <= 0)
                    {
                        bool bExists = false;
                        for (int i = 0; i < lstIds.Count; i++)
                        {
                            if (lstIds[i] == m_Binsdata.BinDetails[iIndex].Id)
                            {
                                bExists = true;
                                break;
                            }
                        }
                        if (bExists == false)
                        {
                            lstRemoveData.Add(iIndex);
                        }
                    }
                    else if (!m_BinsParam.Inward && m_Binsdata.BinDetails[iIndex].Quantity <= 0)
                    {
                        lstRemoveData.Add(iIndex);
                    }
                }
            }

            List<BinsDetails> lstOfBinData = new List<BinsDetails>();
            lstOfBinData = m_Binsdata.BinDetails.ToList();
            // Indexes are removed from highest to lowest so earlier positions stay valid, e.g.
            // removing [1, 3] deletes 3 first and then 1.
            lstRemoveData.Reverse();
            for (iIndex = 0; iIndex < lstRemoveData.Count; iIndex++)
            {
                lstOfBinData.RemoveAt(lstRemoveData[iIndex]);
            }
            m_Binsdata.BinDetails = lstOfBinData.ToArray();
        }

        /// <summary>
        /// Recomputes bin load by volume when m_iProdCapacity is above 1, and is called from
        /// SetBinData. With bNew true it uses the first entry of each other row; otherwise it uses
        /// this row's entries. For each bin, the matching quantities times the capacity are summed
        /// into dLoad, which replaces Load when positive; FreeSpace and FreeQuantity are then
        /// recomputed for every bin. Example: entries 3 and 2 with capacity 4 give Load 20, so
        /// Capacity 100 yields FreeSpace 80 and FreeQuantity 20. Returns true whenever BinDetails
        /// has rows.
        /// </summary>
        private bool AdjustQuantity(bool bNew)
        {
            bool bReturn = false;
            decimal dLoad = 0;
            decimal dOldQty = 0;
            decimal dConv = 0;
            int iIndex = 0;
            int iSubIndex = 0;
            BinsQuantity[] arrData = null;

            List<BinsQuantity> lstBins = new List<BinsQuantity>();
            if (bNew)
            {
                if (m_arrOtherRowBins != null)
                {
                    for (iIndex = 0; iIndex < m_arrOtherRowBins.Length; iIndex++)
                    {
                        if (m_arrOtherRowBins[iIndex].Tag != null)
                        {
                            arrData = m_arrOtherRowBins[iIndex].Tag as BinsQuantity[];
                            // Only the first entry of each other row's array is used here, even
                            // when that row spread its quantity over several bins.
                            lstBins.Add(arrData[0]);
                        }
                    }
                }
            }
            else
            {
                if (m_arrCurrentRowBins != null)
                {
                    for (iIndex = 0; iIndex < m_arrCurrentRowBins.Length; iIndex++)
                    {
                        lstBins.Add(m_arrCurrentRowBins[iIndex]);
                    }
                }
            }

            for (int iBinDetailsIndex = 0; iBinDetailsIndex < m_Binsdata.BinDetails.Length; iBinDetailsIndex++)
            {
                if (lstBins != null)
                {
                    dLoad = 0;
                    for (iSubIndex = 0; iSubIndex < lstBins.Count; iSubIndex++)
                    {

                        if (m_Binsdata.BinDetails[iBinDetailsIndex].Group == false && m_Binsdata.BinDetails[iBinDetailsIndex].Id == lstBins[iSubIndex].BinId)
                        {
                            dOldQty = lstBins[iSubIndex].Quantity;
                            dConv = m_iProdCapacity;
                            // A conversion of 0 counts as 1 unit of volume per unit.
                            dLoad += (dConv == 0 ? 1 : dConv) * dOldQty;
                            // For this row's own entries, the saved quantity is shown as the bin's
                            // amount. If several entries name the same bin, the last one wins.
                            if (bNew == false)
                                m_Binsdata.BinDetails[iBinDetailsIndex].ToBeAllocated = lstBins[iSubIndex].Quantity;
                        }
                    }
                    if (dLoad >= 0)
                    {
                        if (dLoad > 0)
                            m_Binsdata.BinDetails[iBinDetailsIndex].Load = dLoad;
                        m_Binsdata.BinDetails[iBinDetailsIndex].FreeSpace = m_Binsdata.BinDetails[iBinDetailsIndex].Capacity - m_Binsdata.BinDetails[iBinDetailsIndex].Load;
                        m_Binsdata.BinDetails[iBinDetailsIndex].FreeQuantity = (m_Binsdata.BinDetails[iBinDetailsIndex].Capacity - m_Binsdata.BinDetails[iBinDetailsIndex].Load) / m_iProdCapacity;
                    }
                    bReturn = true;
                }
            }

            return bReturn;
        }
        /// <summary>
        /// Sets the Bin related data.
        /// </summary>
        public void SetBinData()
        {
            int index = 0;
            // Product lists are filled first because UpdateData compares entries with Products[0].
            SetProductId();
            // Batches are copied onto bins only when the row has a batch Id or a batch name.
            if (m_iBatchId > 0 || !string.IsNullOrEmpty(m_strBatch))
            {
                SetBatch();
            }

            // When this row has its own saved allocations, those decide the figures and other
            // rows' allocations are not applied here.
            if (m_arrCurrentRowBins != null && m_arrCurrentRowBins.Length > 0 && m_Binsdata != null && m_Binsdata.BinDetails != null)
            {
                if (m_iProdCapacity > 1)
                {
                    AdjustQuantity(false);
                }
                else
                {
                    UpdateData(m_arrCurrentRowBins, m_strBatch, false);
                }
            }
            else if (m_arrOtherRowBins != null)
            {
                // For other rows, the volume pass runs first when capacity is above 1, UpdateData
                // then runs for each other row, and AdjustFreespace folds the accumulated amounts
                // into load only when capacity is 1 or less.
                if (m_iProdCapacity > 1)
                {
                    AdjustQuantity(true);
                }
                BinsQuantity[] arrData = null;
                for (index = 0; index < m_arrOtherRowBins.Length; index++)
                {
                    arrData = m_arrOtherRowBins[index].Tag as BinsQuantity[];
                    UpdateData(arrData, m_strBatch, true);
                }
                if (m_iProdCapacity <= 1)
                {
                    AdjustFreespace();
                }
            }
            // Filled or empty bins are removed after the adjustments. If nothing is left, both
            // auto-allocate buttons are disabled below.
            HideFilledBin();
            if ((m_Binsdata != null) && (m_Binsdata.BinDetails != null) && (m_Binsdata.BinDetails.Length == 0))
            {
                btnAutoAllocate.IsEnabled = false;
                btnAutoAllocateGroup.IsEnabled = false;
            }
        }
        /// <summary>
        /// To Adjust the free spacing for different volume
        /// </summary>
        /// <param name="arrData"></param>
        /// <param name="sBatch"></param>
        /// <param name="bNew"></param>
        /// <returns></returns>
        private bool UpdateData(BinsQuantity[] arrData, string sBatch, bool bNew)
        {
            int iIndex = 0;
            int iEntryIndex = 0;

            // A null or empty allocation array changes nothing and returns false. Any non-empty
            // array returns true at the end.
            if (arrData == null || arrData.Length == 0)
                return false;
            //Handle Cuoboidal Bins
            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
            {
                if (m_Binsdata.BinDetails[iIndex].Group == true)
                    continue;
                for (iEntryIndex = 0; iEntryIndex < arrData.Length; iEntryIndex++)
                {
                    // Unlike UpdateBinData, entries match bins by Id only; skid and location are
                    // not compared here.
                    if (m_Binsdata.BinDetails[iIndex].Id == arrData[iEntryIndex].BinId)
                    {
                        if (m_BinsParam.DefaultBinId != null && m_BinsParam.DefaultBinId.Length > 0
                        && m_BinsParam.DefaultBinId[0] > 0 &&
                        (m_Binsdata.BinDetails[iIndex].Id == m_BinsParam.DefaultBinId[0]))
                        {
                            m_lstDefaultBinsRow.Add(iEntryIndex);
                        }
                        //For Different batches
                        if (m_BinsParam.DiffBatches == true && string.IsNullOrEmpty(sBatch) == false && sBatch != arrData[iEntryIndex].Batch)
                        {
                            // A bin holding a different batch gets no free space while DiffBatches
                            // is on and the row has a batch.
                            m_Binsdata.BinDetails[iIndex].FreeSpace = 0;
                        }
                        else
                        {
                            if (m_Binsdata.BinDetails[iIndex].Type == (int)BinsTypes.Cuboidal)
                            {
                                // Cuboidal bins are adjusted only for entries that fit within the
                                // bin's capacity.
                                if (arrData[iEntryIndex].Quantity <= m_Binsdata.BinDetails[iIndex].Capacity)
                                {
                                    if (m_BinsParam.Inward)
                                    {
                                        if (bNew)
                                        {
                                            // Inward entries from other rows with BodyId 0
                                            // accumulate into ToBeAllocated, and AdjustFreespace
                                            // later moves that total into Load and FreeSpace.
                                            if (arrData[iEntryIndex].BodyId == 0)
                                                m_Binsdata.BinDetails[iIndex].ToBeAllocated += arrData[iEntryIndex].Quantity;
                                        }
                                        else
                                        {
                                            // A saved inward entry (BodyId other than 0) gives its
                                            // amount back as room. Example: Capacity 100,
                                            // FreeSpace 70 and entry 10 give FreeSpace 80 and Load
                                            // 20. A bin showing full capacity as free instead gets
                                            // FreeSpace = Capacity - amount and Load raised by the
                                            // amount.
                                            if (arrData[iEntryIndex].BodyId != 0)
                                            {
                                                if (m_Binsdata.BinDetails[iIndex].FreeSpace != m_Binsdata.BinDetails[iIndex].Capacity)
                                                {
                                                    m_Binsdata.BinDetails[iIndex].FreeSpace += arrData[iEntryIndex].Quantity;
                                                    m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeSpace;
                                                    m_Binsdata.BinDetails[iIndex].Load = m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].FreeSpace;
                                                    // When one unit takes one unit of volume, stock
                                                    // Quantity is kept equal to Load.
                                                    if (m_iProdCapacity == 0 || m_iProdCapacity == 1)
                                                    {
                                                        m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load;
                                                    }
                                                }
                                                else
                                                {
                                                    m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity - arrData[iEntryIndex].Quantity;
                                                    m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeSpace;
                                                    m_Binsdata.BinDetails[iIndex].Load += arrData[iEntryIndex].Quantity;
                                                    if (m_iProdCapacity == 0 || m_iProdCapacity == 1)
                                                    {
                                                        m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load;
                                                    }
                                                }
                                            }
                                            // The amount is prefilled only when the entry covers
                                            // the row's whole quantity. Example: row 10 with entry
                                            // 10 shows 10, while entry 4 shows 0.
                                            if (arrData[iEntryIndex].Quantity == m_dQuantity)
                                            {
                                                m_Binsdata.BinDetails[iIndex].ToBeAllocated = arrData[iEntryIndex].Quantity;
                                            }
                                            else
                                            {
                                                m_Binsdata.BinDetails[iIndex].ToBeAllocated = 0;
                                            }
                                        }
                                    }
                                    if (!m_BinsParam.Inward)
                                    {
                                        if (bNew)
                                        {
                                            // Outward entries for the bin's first product, with
                                            // BodyId 0 and the same batch, accumulate into
                                            // ToBeAllocated.
                                            if ((m_Binsdata.BinDetails[iIndex].Products != null && m_Binsdata.BinDetails[iIndex].Products.Length > 0
                                                && arrData[iEntryIndex].Item == m_Binsdata.BinDetails[iIndex].Products[0])
                                                && (arrData[iEntryIndex].BodyId == 0 && m_Binsdata.BinDetails[iIndex].BatchId == arrData[iEntryIndex].BatchId))
                                            {
                                                m_Binsdata.BinDetails[iIndex].ToBeAllocated += arrData[iEntryIndex].Quantity;
                                            }
                                            else if (m_Binsdata.BinDetails[iIndex].BatchId == arrData[iEntryIndex].BatchId)
                                            {
                                                // Otherwise, for the same batch, m_dRowsQty keeps
                                                // growing across entries and calls, and the bin's
                                                // FreeSpace is set to that running total with Load =
                                                // Capacity - total. Example: Capacity 100 and
                                                // entries 5 then 7 end at FreeSpace 12 and Load 88.
                                                m_Binsdata.BinDetails[iIndex].Load = 0;
                                                m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity;
                                                m_dRowsQty += arrData[iEntryIndex].Quantity;
                                                m_Binsdata.BinDetails[iIndex].FreeSpace = m_dRowsQty;
                                                m_Binsdata.BinDetails[iIndex].Load = m_Binsdata.BinDetails[iIndex].Capacity - m_dRowsQty;
                                                if (m_iProdCapacity == 0 || m_iProdCapacity == 1)
                                                {
                                                    m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load;
                                                }
                                            }
                                        }
                                        else
                                        {

                                            // Saved outward entries raise Load unless the bin is
                                            // full or Load equals FreeSpace. Example: Load 30,
                                            // Capacity 100 and entry 10 give Load 40, FreeSpace 60
                                            // and FreeQuantity 40.
                                            if (arrData[iEntryIndex].BodyId != 0)
                                            {
                                                if (m_Binsdata.BinDetails[iIndex].Load != m_Binsdata.BinDetails[iIndex].Capacity)
                                                {
                                                    if (m_Binsdata.BinDetails[iIndex].Load != m_Binsdata.BinDetails[iIndex].FreeSpace)
                                                    {
                                                        m_Binsdata.BinDetails[iIndex].Load += arrData[iEntryIndex].Quantity;
                                                        if (m_iProdCapacity == 0 || m_iProdCapacity == 1)
                                                        {
                                                            m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load;
                                                        }
                                                        m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].Load;
                                                        m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].Load;

                                                    }
                                                }
                                            }
                                            if (arrData[iEntryIndex].Quantity == m_dQuantity)
                                            {
                                                m_Binsdata.BinDetails[iIndex].ToBeAllocated = arrData[iEntryIndex].Quantity;
                                            }
                                            else
                                            {
                                                m_Binsdata.BinDetails[iIndex].ToBeAllocated = 0;
                                            }


                                        }
                                    }
                                }
                                // A cuboidal bin with negative load or with more free space than
                                // capacity is reset to empty: Load 0, and FreeSpace and
                                // FreeQuantity equal to Capacity.
                                if (m_Binsdata.BinDetails[iIndex].Load < 0 || m_Binsdata.BinDetails[iIndex].FreeSpace > m_Binsdata.BinDetails[iIndex].Capacity)
                                {
                                    m_Binsdata.BinDetails[iIndex].Load = 0;
                                    m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].Capacity;
                                    m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].Capacity;
                                }
                            }
                            else
                            {

                                if (bNew)
                                {
                                    // Non-cuboidal bins accumulate other rows' unsaved entries for
                                    // the same first product and batch, just as cuboidal bins do.
                                    if (m_Binsdata.BinDetails[iIndex].Products != null && m_Binsdata.BinDetails[iIndex].Products.Length > 0
                                        && arrData[iEntryIndex].Item == m_Binsdata.BinDetails[iIndex].Products[0] && arrData[iEntryIndex].BodyId == 0 && m_Binsdata.BinDetails[iIndex].BatchId == arrData[iEntryIndex].BatchId)
                                    {
                                        m_Binsdata.BinDetails[iIndex].ToBeAllocated += arrData[iEntryIndex].Quantity;
                                    }
                                }
                                else
                                {
                                    // For saved inward entries in non-cuboidal bins, the amount is
                                    // given back as free space, but only when the bin is not
                                    // already fully free.
                                    if (arrData[iEntryIndex].BodyId != 0 && m_BinsParam.Inward)
                                    {
                                        if (m_Binsdata.BinDetails[iIndex].FreeSpace != m_Binsdata.BinDetails[iIndex].Capacity)
                                        {
                                            m_Binsdata.BinDetails[iIndex].FreeSpace += arrData[iEntryIndex].Quantity;
                                            m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeSpace;
                                            m_Binsdata.BinDetails[iIndex].Load = m_Binsdata.BinDetails[iIndex].Capacity - m_Binsdata.BinDetails[iIndex].FreeSpace;
                                            if (m_iProdCapacity == 0 || m_iProdCapacity == 1)
                                            {
                                                m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load;
                                            }
                                        }

                                    }
                                    // For saved outward entries in non-cuboidal bins, Load rises
                                    // by the amount, while FreeQuantity copies the unchanged
                                    // FreeSpace.
                                    if (arrData[iEntryIndex].BodyId != 0 && !m_BinsParam.Inward)
                                    {
                                        m_Binsdata.BinDetails[iIndex].Load += arrData[iEntryIndex].Quantity;
                                        m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeSpace;
                                        if (m_iProdCapacity == 0 || m_iProdCapacity == 1)
                                        {
                                            m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Load;
                                        }
                                    }
                                }
                                if (m_Binsdata.BinDetails[iIndex].Load < 0)
                                {
                                    m_Binsdata.BinDetails[iIndex].Load = 0;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// For available free space
        /// </summary>
        private void AdjustFreespace()
        {
            //Adjusting the freespace df tobeallocated > 0  
            for (int iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
            {
                if (m_Binsdata.BinDetails[iIndex].Group == true)
                    continue;
                // Inward: a full Type 0 bin drops its accumulated amount. Any other bin folds it
                // in as Load + amount, FreeSpace - amount and FreeQuantity - amount, e.g. Load 20,
                // FreeSpace 80 and amount 5 become 25 and 75. ToBeAllocated then returns to 0.
                if (m_BinsParam.Inward)
                {
                    if (m_Binsdata.BinDetails[iIndex].Type == 0 && m_Binsdata.BinDetails[iIndex].Load == m_Binsdata.BinDetails[iIndex].Capacity)
                    {
                        m_Binsdata.BinDetails[iIndex].ToBeAllocated = 0;
                    }
                    else
                    {
                        m_Binsdata.BinDetails[iIndex].Load = m_Binsdata.BinDetails[iIndex].Load + m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].FreeSpace - m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeQuantity - m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        m_Binsdata.BinDetails[iIndex].ToBeAllocated = 0;
                    }
                }
                else
                {
                    // Outward reverses the fold: a Type 0 bin that is entirely free drops the
                    // amount; otherwise the amount is added to FreeSpace and taken from Load and
                    // Quantity.
                    if (m_Binsdata.BinDetails[iIndex].Type == 0 && m_Binsdata.BinDetails[iIndex].FreeSpace == m_Binsdata.BinDetails[iIndex].Capacity)
                    {
                        m_Binsdata.BinDetails[iIndex].ToBeAllocated = 0;
                    }
                    else
                    {
                        m_Binsdata.BinDetails[iIndex].FreeSpace = m_Binsdata.BinDetails[iIndex].FreeSpace + m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        m_Binsdata.BinDetails[iIndex].Load = m_Binsdata.BinDetails[iIndex].Load - m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        m_Binsdata.BinDetails[iIndex].Quantity = m_Binsdata.BinDetails[iIndex].Quantity - m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        // From SetBinData this method runs only with m_iProdCapacity at 1 or
                        // below, so there FreeQuantity is set to the new Load.
                        if (m_iProdCapacity > 1)
                        {
                            m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].FreeQuantity - m_Binsdata.BinDetails[iIndex].ToBeAllocated;
                        }
                        else
                        {
                            m_Binsdata.BinDetails[iIndex].FreeQuantity = m_Binsdata.BinDetails[iIndex].Load;
                        }
                        m_Binsdata.BinDetails[iIndex].ToBeAllocated = 0;
                        if (m_Binsdata.BinDetails[iIndex].Load < 0)
                        {
                            m_Binsdata.BinDetails[iIndex].Load = 0;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For hide the filled bins
        /// </summary>
        private void HideFilledBin()
        {
            int iIndex = 0;
            List<BinsDetails> lstOfBinData = new List<BinsDetails>();
            List<int> lstRemoveData = new List<int>();
            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
            {
                if (m_Binsdata.BinDetails[iIndex].Group == true)
                    continue;
                if (m_BinsParam.Inward)
                {
                    // Inward Type 0 bins are removed only when FreeSpace is exactly 0. Bins of
                    // other types stay but show no free space or free quantity.
                    if (m_Binsdata.BinDetails[iIndex].Type == 0)
                    {
                        if (m_Binsdata.BinDetails[iIndex].FreeSpace == 0)
                        {
                            lstRemoveData.Add(iIndex);
                        }
                    }
                    else
                    {
                        m_Binsdata.BinDetails[iIndex].FreeSpace = 0;
                        m_Binsdata.BinDetails[iIndex].FreeQuantity = 0;
                    }
                }
                else
                {
                    // Outward: a bin whose Load and Quantity are both negative is reset to 0. Type
                    // 0 and Type 1 bins with exactly 0 stock are then removed.
                    if (m_Binsdata.BinDetails[iIndex].Load < 0 && m_Binsdata.BinDetails[iIndex].Quantity < 0)
                    {
                        m_Binsdata.BinDetails[iIndex].Load = 0;
                        m_Binsdata.BinDetails[iIndex].Quantity = 0;
                    }
                    if (m_Binsdata.BinDetails[iIndex].Type == 0 || m_Binsdata.BinDetails[iIndex].Type == 1)
                    {
                        if (m_Binsdata.BinDetails[iIndex].Quantity == 0)
                        {
                            lstRemoveData.Add(iIndex);
                        }
                    }
                }
            }
            lstOfBinData = m_Binsdata.BinDetails.ToList();
            // Removal runs from the highest index down, as in UpdateBinData.
            lstRemoveData.Reverse();
            for (iIndex = 0; iIndex < lstRemoveData.Count; iIndex++)
            {
                lstOfBinData.RemoveAt(lstRemoveData[iIndex]);
            }
            m_Binsdata.BinDetails = lstOfBinData.ToArray();
        }
        /// <summary>
        /// Set the product Id
        /// </summary>
        private void SetProductId()
        {
            // Gives empty product lists a product from the other rows' allocations. Bins whose
            // Products is null are skipped, unlike in UpdateBinData.
            if (m_arrOtherRowBins != null)
            {
                BinsQuantity[] arrData = null;
                for (int index = 0; index < m_arrOtherRowBins.Length; index++)
                {
                    arrData = m_arrOtherRowBins[index].Tag as BinsQuantity[];
                    for (int ii = 0; ii < m_Binsdata.BinDetails.Length; ii++)
                    {
                        if (arrData != null)
                        {
                            for (int sub = 0; sub < arrData.Length; sub++)
                            {
                                // The product comes from the other row's Name parsed as an int,
                                // replaced by the entry's Item when that is positive. Example:
                                // Name "42" with Item 0 gives 42, and Item 57 gives 57.
                                if (m_Binsdata.BinDetails[ii].Id == arrData[sub].BinId && (m_Binsdata.BinDetails[ii].Products != null && m_Binsdata.BinDetails[ii].Products.Length == 0))
                                {
                                    m_Binsdata.BinDetails[ii].Products = new int[1];
                                    if (m_arrOtherRowBins[index].Name != null)
                                    {
                                        m_Binsdata.BinDetails[ii].Products[0] = Convert.ToInt32(m_arrOtherRowBins[index].Name);
                                    }
                                    if (arrData[sub].Item > 0)
                                    {
                                        m_Binsdata.BinDetails[ii].Products = new int[1];
                                        m_Binsdata.BinDetails[ii].Products[0] = arrData[sub].Item;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies a batch onto each non-group bin from the first allocation entry naming it. This
        /// row's entries are listed before the first entry of each other row, so they take
        /// precedence. Group rows get an empty batch, and when no entries exist nothing changes.
        /// </summary>
        private void SetBatch()
        {
            int index = 0;
            int entryIndex = 0;
            int subindex = 0;
            BinsQuantity[] arrData = null;
            List<BinsQuantity> lstBins = new List<BinsQuantity>();
            if (m_arrCurrentRowBins != null)
            {
                for (subindex = 0; subindex < m_arrCurrentRowBins.Length; subindex++)
                {
                    lstBins.Add(m_arrCurrentRowBins[subindex]);
                }
            }
            if (m_arrOtherRowBins != null)
            {
                for (subindex = 0; subindex < m_arrOtherRowBins.Length; subindex++)
                {
                    if (m_arrOtherRowBins[subindex].Tag != null)
                    {
                        arrData = m_arrOtherRowBins[subindex].Tag as BinsQuantity[];
                        if (arrData.Length > 0)
                        {
                            lstBins.Add(arrData[0]);
                        }
                    }
                }
            }

            if (lstBins != null && lstBins.Count > 0)
            {
                for (index = 0; index < m_Binsdata.BinDetails.Length; index++)
                {
                    if (m_Binsdata.BinDetails[index].Group == false)
                    {
                        for (entryIndex = 0; entryIndex < lstBins.Count; entryIndex++)
                        {
                            if (m_Binsdata.BinDetails[index].Id == lstBins[entryIndex].BinId)
                            {
                                m_Binsdata.BinDetails[index].Batch = lstBins[entryIndex].Batch;
                                break;
                            }
                        }
                    }
                    else
                    {
                        m_Binsdata.BinDetails[index].Batch = "";
                    }
                }
            }
        }
        #endregion Window Events

        #region Button Events

        /// <summary>
        /// Save button click event
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The grid's current rows are read back because in-grid edits may not yet be in the
            // held array. With a search filter active, the visible amounts are copied into the
            // full list by bin Id.
            BinsDetails[] arrGridRows = grdBin.DataSource.OfType<BinsDetails>().ToArray();
            if (txtSearch.Text.Trim() == string.Empty)
            {
                m_Binsdata.BinDetails = arrGridRows;
            }
            else
            {
                for (int iRow = 0; iRow < arrGridRows.Length; iRow++)
                {
                    for (int iHeld = 0; iHeld < m_Binsdata.BinDetails.Length; iHeld++)
                    {
                        if (arrGridRows[iRow].Id == m_Binsdata.BinDetails[iHeld].Id)
                        {
                            m_Binsdata.BinDetails[iHeld].ToBeAllocated = arrGridRows[iRow].ToBeAllocated;
                            break;
                        }
                    }
                }
            }
            #region Single Bin validation
            // With single selection, every bin holding a positive amount is counted. More than one
            // shows a message and returns with the window still open.
            if (m_bSingleSelection)
            {
                int iBinCounter = 0;
                for (int iLoopCounter = 0; iLoopCounter < m_Binsdata.BinDetails.Length; iLoopCounter++)
                {
                    if (m_Binsdata.BinDetails[iLoopCounter].ToBeAllocated > 0)
                    {
                        iBinCounter++;
                    }
                }

                if (iBinCounter > 1)
                {
                    FMessageBox.Show("Can not select multiple bins", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            #endregion Single Bin validation

            if (m_Binsdata.BinDetails != null)
            {
                // Only bins with a positive amount become result entries. Batch, batch Id and item
                // capacity come from the row, while SkidId and AllocTag come from each bin's
                // SkidId and LocationId.
                BinsQuantity = m_Binsdata.BinDetails.Where(p => p.ToBeAllocated > 0)
                                                    .Select(p => new BinsQuantity()
                                                    {
                                                        Quantity = p.ToBeAllocated,
                                                        BinId = p.Id,
                                                        Batch = m_strBatch,
                                                        BatchId = m_iBatchId,
                                                        ItemCapacity = Convert.ToDecimal(m_iProdCapacity),
                                                        SkidId = p.SkidId,
                                                        AllocTag = p.LocationId
                                                    })
                                                    .ToArray();
                // DialogResult is set only when bin rows exist. Otherwise the window closes
                // without it and BinsQuantity keeps its previous value.
                DialogResult = true;
            }
            this.Close();
        }
        /// <summary>
        /// Pick Logic
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPick_Click(object sender, RoutedEventArgs e)
        {

            int iIndex = -1;
            BinsDetails objBinsDetailsRow = null;
            if (grdBin.SelectedRowIndex != null && grdBin.SelectedRowIndex.Length > 0)
            {
                // Only the first selected row is used. Its index points into the grid's
                // DataSource, which may be a search-filtered subset.
                iIndex = Convert.ToInt32(grdBin.SelectedRowIndex[0]);
                if (iIndex >= 0)
                {
                    objBinsDetailsRow = (BinsDetails)grdBin.DataSource[iIndex];
                }
                if (objBinsDetailsRow != null && objBinsDetailsRow.Id > 0)
                {
                    // Only bins with a positive Id are picked.
                    AutoPick(iIndex, objBinsDetailsRow.Id);
                }
            }
            else
            {
                FMessageBox.Show("Select row", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Auto allocate button click event
        /// </summary>
        private void AutoAllocate_Click(object sender, RoutedEventArgs e)
        {
            // Auto-allocation runs over every held bin, whatever the search box shows.
            AutoAllocateBin(m_Binsdata.BinDetails);
        }
        /// <summary>
        /// Auto allocates the bins of the selected group
        /// </summary>
        private void AutoAllocateGroup_Click(object sender, RoutedEventArgs e)
        {
            if (grdBin.SelectedRowIndex != null && grdBin.SelectedRowIndex.Length > 0)
            {
                int iRowIndex = Convert.ToInt32(grdBin.SelectedRowIndex[0]);
                // Auto-allocation is limited to a group row's direct children, those whose Parent
                // equals the group's Id. Deeper descendants and non-group selections are ignored.
                if (Convert.ToInt32(grdBin.GetText(iRowIndex, "Group")) == 1)
                {
                    int iParentId = 0;
                    List<BinsDetails> lstGroupBins = null;
                    iParentId = Convert.ToInt32(grdBin.GetText(iRowIndex, "iId"));
                    lstGroupBins = m_Binsdata.BinDetails.Where(p => p.Parent == iParentId).ToList();
                    AutoAllocateBin(lstGroupBins.ToArray());
                }
            }
        }
        /// <summary>
        /// Filters the bins by name
        /// </summary>
        private void txtSearch_Search(object sender, RoutedEventArgs e)
        {
            List<BinsDetails> lstFiltered = null;
            int iIndex = 0;
            int iSubIndex = 0;
            if (m_Binsdata != null)
            {
                // When the search is cleared, positive amounts typed in the filtered view are
                // copied back to the full list by Id before the full list is shown again.
                if (txtSearch.Text.Trim() == string.Empty)
                {
                    object[] arrRows = grdBin.DataSource;
                    if (arrRows != null)
                    {
                        for (iIndex = 0; iIndex < arrRows.Length; iIndex++)
                        {
                            if ((arrRows[iIndex] as BinsDetails).ToBeAllocated > 0)
                            {
                                for (iSubIndex = 0; iSubIndex < m_Binsdata.BinDetails.Length; iSubIndex++)
                                {
                                    if ((arrRows[iIndex] as BinsDetails).Id == m_Binsdata.BinDetails[iSubIndex].Id)
                                    {
                                        m_Binsdata.BinDetails[iSubIndex].ToBeAllocated = (arrRows[iIndex] as BinsDetails).ToBeAllocated;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    grdBin.DataSource = m_Binsdata.BinDetails;
                }
                else
                {
                    lstFiltered = new List<BinsDetails>();
                    for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
                    {
                        // Matching is a case-insensitive substring test on the bin name. The
                        // filtered array holds the same BinsDetails entries as the full list.
                        if (m_Binsdata.BinDetails[iIndex].Name.ToLower().Contains(txtSearch.Text.ToLower()))
                        {
                            lstFiltered.Add(m_Binsdata.BinDetails[iIndex]);
                        }
                    }
                    grdBin.DataSource = lstFiltered.ToArray();
                }
            }
            // Totals are refreshed after every search so the allocated sum matches the rows now
            // shown.
            grdBin.RefreshTotals();
        }
        /// <summary>
        /// To Pick the Bins
        /// </summary>
        /// <param name="iRowIndex"></param>
        private void PickRow(int iRowIndex)
        {
            int iLoopCounter = 0;
            int iProductId = 0;
            int iInwardBinAllocation = 0;
            int iInwardCategoryAllocation = 0;
            int iInwardBatchWise = 0;

            int iRowIndex1 = Convert.ToInt32(grdBin.SelectedRowIndex[0]);
            decimal dFreespace = 0;
            decimal dNewQty = 0;
            decimal dToBeAllocated = 0;
            decimal dQty = 0;
            decimal dBalance = 0;
            // The limit for a pick is free space for inward, or free quantity when a unit takes
            // more than one unit of volume; for outward it is the bin's stock.
            if (m_BinsParam.Inward == true)
            {
                dFreespace = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iFreeSpace"));
                if (m_iProdCapacity > 1)
                {
                    dFreespace = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iFreeQuantity"));
                }
            }
            else
            {
                dFreespace = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iQuantity"));
            }
            dNewQty = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iQuantity"));
            // The target is the parsed total text, not m_dQuantity, which auto-allocation may have
            // used up.
            dQty = Convert.ToDecimal(txtTotalQty.Text);
            // For inward
            iInwardBinAllocation = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBinAllocation));
            iInwardCategoryAllocation = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryAllocation));
            iInwardBatchWise = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBatchWise));
            //Clear old value
            for (iLoopCounter = 0; iLoopCounter < grdBin.GridRows; iLoopCounter++)
            {
                grdBin.SetCellText(iLoopCounter, "iToBeAllocated", "0");
            }
            ClearAllocatedValue();
            // Only the first matching preference branch runs. The Id read from "iId" is the bin's
            // Id, despite the variable name.
            if (m_BinsParam.Inward && iInwardBinAllocation == 1)
            {
                iProductId = Convert.ToInt32(grdBin.GetText(iRowIndex, "iId"));
                if (ValidateBinsManual(iProductId))
                {
                    // With the unit check on, a bin that another row filled in a different unit is
                    // refused and totals are refreshed before returning.
                    if (m_bUnitCheck && !ValidateUnitBin(iProductId))
                    {
                        FMessageBox.Show("Diffrent Unit can not considor for same product", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        grdBin.RefreshTotals();
                        return;
                    }
                    else if (dQty <= dFreespace)
                    {
                        grdBin.SetCellText(iRowIndex, "iToBeAllocated", dQty);
                        dToBeAllocated = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iToBeAllocated"));
                        dBalance = dQty - dToBeAllocated;
                        txtBalance.Text = string.Format("{0}", dBalance.AddDecimalInColumn(Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision))));
                        if (Convert.ToDecimal(txtBalance.Text) == 0)
                        {
                            btnOk.IsEnabled = true;
                        }
                        else
                        {
                            btnOk.IsEnabled = false;
                        }
                    }
                    else
                    {
                        FMessageBox.Show("Quantity is greater than Bin capacity", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else
                {
                    FMessageBox.Show("Two diffrent product can not place in same", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else if (m_BinsParam.Inward && iInwardCategoryAllocation == 1 && m_BinsParam.AlternateCategoryCheck == false)
            {
                iProductId = Convert.ToInt32(grdBin.GetText(iRowIndex, "iId"));
                for (iLoopCounter = 0; iLoopCounter < m_Binsdata.BinDetails.Length; iLoopCounter++)
                {
                    if (m_Binsdata.BinDetails[iLoopCounter].Id == iProductId)
                    {
                        // Cuboidal bins must match the product's category and have room.
                        // Non-cuboidal bins take the whole quantity without a space check.
                        if (m_Binsdata.BinDetails[iLoopCounter].Type == (int)BinsTypes.Cuboidal)
                        {
                            if (m_Binsdata.BinDetails[iLoopCounter].Category == m_Binsdata.ProductData.Category)
                            {
                                m_Binsdata.BinDetails[iLoopCounter].ToBeAllocated = Convert.ToDecimal(txtTotalQty.Text);
                                if (dQty <= dFreespace)
                                {
                                    grdBin.SetCellText(iRowIndex, "iToBeAllocated", dQty);
                                    dToBeAllocated = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iToBeAllocated"));
                                    txtBalance.Text = Convert.ToString(dQty - dToBeAllocated);
                                    if (Convert.ToDecimal(txtBalance.Text) == 0)
                                    {
                                        btnOk.IsEnabled = true;
                                    }
                                    else
                                    {
                                        btnOk.IsEnabled = false;
                                    }
                                }
                                else
                                {
                                    FMessageBox.Show("Quantity is greater than Bin capacity", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                            else
                            {
                                FMessageBox.Show("Item you are assigning in the Bin should be based on their Category", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            m_Binsdata.BinDetails[iLoopCounter].ToBeAllocated = Convert.ToDecimal(txtTotalQty.Text);
                            grdBin.SetCellText(iRowIndex, "iToBeAllocated", dQty);
                            dToBeAllocated = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iToBeAllocated"));
                            txtBalance.Text = Convert.ToString(dQty - dToBeAllocated);
                            if (Convert.ToDecimal(txtBalance.Text) == 0)
                            {
                                btnOk.IsEnabled = true;
                            }
                            else
                            {
                                btnOk.IsEnabled = false;
                            }
                        }
                    }
                }
            }
            else if (m_BinsParam.Inward && iInwardBatchWise == 1)
            {
                iProductId = Convert.ToInt32(grdBin.GetText(iRowIndex, "iId"));
                for (iLoopCounter = 0; iLoopCounter < m_Binsdata.BinDetails.Length; iLoopCounter++)
                {
                    if (m_Binsdata.BinDetails[iLoopCounter].Id == iProductId)
                    {
                        if (m_Binsdata.BinDetails[iLoopCounter].Type == (int)BinsTypes.Cuboidal)
                        {
                            // Cuboidal bins accept the row only when they hold no batch or the
                            // same batch. For any other batch nothing is set and no message is
                            // shown.
                            if (string.IsNullOrEmpty(m_Binsdata.BinDetails[iLoopCounter].Batch) || m_Binsdata.BinDetails[iLoopCounter].Batch == m_strBatch)
                            {
                                m_Binsdata.BinDetails[iLoopCounter].ToBeAllocated = Convert.ToDecimal(txtTotalQty.Text);
                                if (dQty <= dFreespace)
                                {
                                    grdBin.SetCellText(iRowIndex, "iToBeAllocated", dQty);
                                    dToBeAllocated = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iToBeAllocated"));
                                    txtBalance.Text = Convert.ToString(dQty - dToBeAllocated);
                                    if (Convert.ToDecimal(txtBalance.Text) == 0)
                                    {
                                        btnOk.IsEnabled = true;
                                    }
                                    else
                                    {
                                        btnOk.IsEnabled = false;
                                    }
                                }
                                else
                                {
                                    FMessageBox.Show("Quantity is greater than Bin capacity", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                        }
                        else
                        {
                            m_Binsdata.BinDetails[iLoopCounter].ToBeAllocated = Convert.ToDecimal(txtTotalQty.Text);
                            grdBin.SetCellText(iRowIndex, "iToBeAllocated", dQty);
                            dToBeAllocated = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iToBeAllocated"));
                            txtBalance.Text = Convert.ToString(dQty - dToBeAllocated);
                            if (Convert.ToDecimal(txtBalance.Text) == 0)
                            {
                                btnOk.IsEnabled = true;
                            }
                            else
                            {
                                btnOk.IsEnabled = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // An outward bin with no stock can't be picked: its cell is zeroed, OK is
                // disabled, and the method returns before refreshing totals.
                if (!m_BinsParam.Inward &&  dNewQty == 0)
                {
                    btnOk.IsEnabled = false;
                    grdBin.SetCellText(iRowIndex, "iToBeAllocated", "0");
                    return;
                }
                else if (dQty <= dFreespace)
                {
                    grdBin.SetCellText(iRowIndex, "iToBeAllocated", dQty);
                    dToBeAllocated = Convert.ToDecimal(grdBin.GetText(iRowIndex, "iToBeAllocated"));
                    dBalance = dQty - dToBeAllocated;
                    txtBalance.Text = string.Format("{0}", dBalance.AddDecimalInColumn(Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision))));
                    if (Convert.ToDecimal(txtBalance.Text) == 0)
                    {
                        btnOk.IsEnabled = true;
                    }
                    else
                    {
                        btnOk.IsEnabled = false;
                    }
                }
                else
                {
                    FMessageBox.Show("Quantity is more than available quantity", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            grdBin.RefreshTotals();
        }

        /// <summary>
        /// Close button click event
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A null result tells the caller that nothing was allocated. DialogResult is left
            // unset.
            BinsQuantity = null;
            this.Close();
        }
        /// <summary>
        /// To close the window on escape key pressed
        /// </summary>
        private void FPopupWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window without clearing BinsQuantity.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Grid double click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdBin_DoubleClick(object sender, FControls.FGrid.DoubleClickEventArgs e)
        {
            BinsDetails row = null;
            // Negative indexes, such as double clicks on headers, are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }
            // The index refers to the displayed rows, which may be a filtered subset of the held
            // list.
            row = (BinsDetails)grdBin.DataSource[e.RowIndex];
            if (row != null && row.Id > 0)
            {
                AutoPick(e.RowIndex, row.Id);
            }
        }
        /// <summary>
        /// To pick
        /// </summary>
        /// <param name="iRowIndex"></param>
        /// <param name="iBinId"></param>
        private void AutoPick(int iRowIndex, int iBinId)
        {
            int iIndex = 0;
            int iLoopCounter = 0;
            BinsDetails objBinsDetailsRow = null;
            if (iRowIndex >= 0)
            {
                #region Get the selected bin based on the bin id
                // The bin is looked up by Id in the full held list. The row-index guard compares
                // the grid index with the full list's length.
                if (m_Binsdata.BinDetails != null && iRowIndex < m_Binsdata.BinDetails.Length)
                {
                    for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
                    {
                        if (iBinId == m_Binsdata.BinDetails[iIndex].Id)
                        {
                            objBinsDetailsRow = m_Binsdata.BinDetails[iIndex];
                            break;
                        }
                    }
                }
                #endregion Get the selected bin based on the bin id

                if (objBinsDetailsRow == null)
                {
                    return;
                }
                else if (objBinsDetailsRow.Group)
                {
                    btnOk.IsEnabled = false;
                    grdBin.SetCellText(iRowIndex, "iToBeAllocated", "0");
                    return;
                }
                // Outward picks and Type 0 bins go through PickRow's checks. Inward Type 1 bins
                // take the whole quantity with no capacity check, leaving a balance of 0.
                if (m_BinsParam.Inward == false || objBinsDetailsRow.Type == 0)
                {
                    PickRow(iRowIndex);
                }
                else if (objBinsDetailsRow.Type == 1)
                {
                    //Clear old value
                    for (iLoopCounter = 0; iLoopCounter < grdBin.GridRows; iLoopCounter++)
                    {
                        grdBin.SetCellText(iLoopCounter, "iToBeAllocated", "0");
                    }
                    grdBin.SetCellText(iRowIndex, "iToBeAllocated", Convert.ToDecimal(txtTotalQty.Text));
                    txtBalance.Text = Convert.ToString(0);
                    btnOk.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Called when cell value got changed
        /// </summary>
        private void grdBin_CellLeave(object sender, FControls.FGrid.CellLeaveEventArgs e)
        {
            // Leaving a cell outside the displayed rows does nothing.
            if (e.RowIndex < 0 || e.RowIndex >= grdBin.DataSource.Length)
            {
                return;
            }
            int iIndex = 0;
            decimal dtLoad = 0;
            decimal dSumVal = 0;
            decimal dQty = 0;
            decimal dFreespace = 0;
            // The grid row is swapped for the held entry with the same Id, so the write at the end
            // of this method updates the held list.
            BinsDetails objBinsDetailsRow = (BinsDetails)grdBin.DataSource[e.RowIndex];

            if (m_Binsdata.BinDetails != null)
            {
                for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
                {
                    if (m_Binsdata.BinDetails[iIndex].Id == objBinsDetailsRow.Id)
                    {
                        objBinsDetailsRow = m_Binsdata.BinDetails[iIndex];
                        break;
                    }
                }
            }

            if (objBinsDetailsRow.Group)
            {
                btnOk.IsEnabled = false;
                grdBin.SetCellText(e.RowIndex, "iToBeAllocated", "0");
                return;
            }

            // Type 1 bins: an outward amount above the bin's load is reset to 0, and the method
            // returns without writing it back.
            if (objBinsDetailsRow.Type == 1)
            {
                decimal dLoad = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iToBeAllocated"));
                if (!m_BinsParam.Inward)
                {
                    dtLoad = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iLoad"));
                    if (dLoad > dtLoad)
                    {
                        grdBin.SetCellText(e.RowIndex, "iToBeAllocated", "0");
                        return;
                    }
                }

                // The sum is taken over the displayed rows only.
                dSumVal = Convert.ToDecimal(grdBin.DataSource.OfType<BinsDetails>().ToList().Sum(p => p.ToBeAllocated));
                dQty = Convert.ToDecimal(txtTotalQty.Text);
                // When the sum equals the total, OK is enabled and the method returns before the
                // held entry is updated.
                if (dSumVal == dQty)
                {
                    btnOk.IsEnabled = true;
                    return;
                }
                else if (dSumVal < dQty)
                {
                    btnOk.IsEnabled = false;
                }
                else if (dSumVal > dQty)
                {
                    // If this cell alone equals the total, every other cell is cleared. Otherwise
                    // this cell is trimmed to what remains, e.g. total 10, others 6 and typed 7
                    // give sum 13, so the cell becomes 10 - (13 - 7) = 4.
                    if (dLoad == dQty)
                    {
                        for (iIndex = 0; iIndex < grdBin.GridRows; iIndex++)
                        {
                            grdBin.SetCellText(iIndex, "iToBeAllocated", "0");
                        }
                        grdBin.SetCellText(e.RowIndex, "iToBeAllocated", dQty);
                        btnOk.IsEnabled = true;
                        return;
                    }
                    decimal dAvaliableToFit = dSumVal - dLoad;
                    dAvaliableToFit = dQty - dAvaliableToFit;
                    grdBin.SetCellText(e.RowIndex, "iToBeAllocated", dAvaliableToFit);
                    btnOk.IsEnabled = true;
                }
            }
            else
            {
                // Other bin types are checked only when the amount column was the one left.
                if (e.ColumnName == "iToBeAllocated")
                {
                    if (!m_bSingleSelection)
                    {
                        decimal dLoad = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iLoad"));
                        dSumVal = Convert.ToDecimal(grdBin.DataSource.OfType<BinsDetails>().ToList().Sum(p => p.ToBeAllocated));
                        dQty = Convert.ToDecimal(txtTotalQty.Text);
                        if (m_BinsParam.Inward)
                        {
                            dFreespace = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iFreeSpace"));
                            if (m_iProdCapacity > 1)
                            {
                                dFreespace = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iFreeQuantity"));
                            }
                        }
                        else
                        {
                            // The outward limit is stock converted to units, e.g. stock 40 with
                            // capacity 4 allows 10.
                            dFreespace = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iQuantity"));
                            if (m_iProdCapacity > 1)
                            {
                                dFreespace = dFreespace / m_iProdCapacity;
                            }
                        }

                        //For inward
                        int iInwardBinAllocation = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBinAllocation));
                        int iInwardCategoryAllocation = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryAllocation));
                        int iInwardBatchWise = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBatchWise));

                        int iProductId = 0;
                        // These preference checks are separate ifs, so more than one can run. The
                        // final else pairs with the batch-wise check, so the general limit check
                        // runs whenever batch-wise mode is off.
                        if (m_BinsParam.Inward && iInwardBinAllocation == 1)
                        {
                            iProductId = Convert.ToInt32(grdBin.GetText(e.RowIndex, "iId"));
                            if (ValidateBinsManual(iProductId))
                            {
                                if (m_bUnitCheck && !ValidateUnitBin(iProductId))
                                {
                                    FMessageBox.Show("Diffrent Unit can not considor for same product", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    grdBin.SetCellText(e.RowIndex, "iToBeAllocated", "0");
                                    btnOk.IsEnabled = false;
                                    grdBin.RefreshTotals();
                                    return;
                                }
                                else if (Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iToBeAllocated")) <= dFreespace)
                                {
                                    // The sum here was taken before any correction, so an amount
                                    // that pushes the total above the target resets this cell to 0
                                    // and disables OK.
                                    if (dSumVal > Convert.ToDecimal(txtTotalQty.Text))
                                    {
                                        grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                        btnOk.IsEnabled = false;
                                    }
                                    else if (dSumVal == Convert.ToDecimal(txtTotalQty.Text))
                                    {
                                        btnOk.IsEnabled = true;
                                    }
                                    else
                                    {
                                        btnOk.IsEnabled = false;
                                    }
                                }
                                else
                                {
                                    grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                }
                            }
                            else
                            {
                                FMessageBox.Show("Two diffrent products cannot be places in same bin.", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                            }
                        }
                        if (m_BinsParam.Inward && iInwardCategoryAllocation == 1)
                        {
                            iProductId = Convert.ToInt32(grdBin.GetText(e.RowIndex, "iId"));
                            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
                            {
                                if (m_Binsdata.BinDetails[iIndex].Id == iProductId)
                                {
                                    if (m_Binsdata.BinDetails[iIndex].Category == m_Binsdata.ProductData.Category)
                                    {
                                        if (Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iToBeAllocated")) <= dFreespace)
                                        {
                                            if (dSumVal > Convert.ToDecimal(txtTotalQty.Text))
                                            {
                                                grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                                btnOk.IsEnabled = false;
                                            }
                                            else if (dSumVal == Convert.ToDecimal(txtTotalQty.Text))
                                            {
                                                btnOk.IsEnabled = true;
                                            }
                                            else
                                            {
                                                btnOk.IsEnabled = false;
                                            }
                                        }
                                        else
                                        {
                                            grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                        }
                                    }
                                    else
                                    {
                                        FMessageBox.Show("Items you are assigning in the Bin should be based on their Category", "Bins Validation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    }
                                }
                            }
                        }
                        if (m_BinsParam.Inward && iInwardBatchWise == 1)
                        {
                            iProductId = Convert.ToInt32(grdBin.GetText(e.RowIndex, "iId"));
                            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
                            {
                                if (m_Binsdata.BinDetails[iIndex].Id == iProductId)
                                {
                                    if (Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iToBeAllocated")) <= dFreespace)
                                    {
                                        if (dSumVal > Convert.ToDecimal(txtTotalQty.Text))
                                        {
                                            grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                            btnOk.IsEnabled = false;
                                        }
                                        else if (dSumVal == Convert.ToDecimal(txtTotalQty.Text))
                                        {
                                            btnOk.IsEnabled = true;
                                        }
                                        else
                                        {
                                            btnOk.IsEnabled = false;
                                        }
                                    }
                                    else
                                    {
                                        grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iToBeAllocated")) <= dFreespace)
                            {
                                if (dSumVal > Convert.ToDecimal(txtTotalQty.Text))
                                {
                                    grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                                    btnOk.IsEnabled = false;
                                }
                                else if (dSumVal == Convert.ToDecimal(txtTotalQty.Text))
                                {
                                    btnOk.IsEnabled = true;
                                }
                                else
                                {
                                    btnOk.IsEnabled = false;
                                }
                            }
                            else
                            {
                                grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                            }
                        }
                        // The balance is recomputed after the corrections above. OK's state is
                        // left as the checks set it.
                        dSumVal = Convert.ToDecimal(grdBin.DataSource.OfType<BinsDetails>().ToList().Sum(p => p.ToBeAllocated));
                        decimal dDiff;
                        dDiff = Convert.ToDecimal(txtTotalQty.Text) - dSumVal;
                        txtBalance.Text = string.Format("{0}", dDiff.AddDecimalInColumn(Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision))));
                    }
                    else
                    {
                        dSumVal = Convert.ToDecimal(grdBin.DataSource.OfType<BinsDetails>().ToList().Sum(p => p.ToBeAllocated));
                        dQty = Convert.ToDecimal(txtTotalQty.Text);
                        // Single selection always compares with "iFreeSpace", for either direction
                        // and any capacity.
                        decimal dTempFreeSpace = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iFreeSpace"));
                        if (dSumVal == dQty)
                        {
                            if (dQty <= dTempFreeSpace)
                            {
                                btnOk.IsEnabled = true;
                                return;
                            }
                            else
                            {
                                btnOk.IsEnabled = false;
                                grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                            }
                        }

                        // An amount that pushes the sum past the total is reset to 0.
                        if (dSumVal > dQty)
                        {
                            btnOk.IsEnabled = false;
                            grdBin.SetCellText(e.RowIndex, "iToBeAllocated", 0);
                        }
                        if (dSumVal < dQty)
                        {
                            if (dQty <= dTempFreeSpace)
                            {
                                btnOk.IsEnabled = true;
                                return;
                            }
                            else
                            {
                                btnOk.IsEnabled = false;
                            }
                        }
                    }
                }
            }
            // The cell's final value is stored on the held entry, and that entry is written back
            // into the array at the slot with the same Id.
            objBinsDetailsRow.ToBeAllocated = Convert.ToDecimal(grdBin.GetText(e.RowIndex, "iToBeAllocated"));
            for (iIndex = 0; iIndex < m_Binsdata.BinDetails.Length; iIndex++)
            {
                if (m_Binsdata.BinDetails[iIndex].Id == objBinsDetailsRow.Id)
                {
                    m_Binsdata.BinDetails[iIndex] = objBinsDetailsRow;
                    break;
                }
            }
            grdBin.RefreshTotals();
        }

        /// <summary>
        /// Disables the editor on group rows when the entered column is the amount column. It finds
        /// that column as the Group index plus 2, which relies on the column order from
        /// CreateBinGridColumns.
        /// </summary>
        private void grdBin_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            if (grdBin.GetColumnIndex("Group") + 2 == e.ColumnIndex)
            {
                if (Convert.ToBoolean(grdBin.GetText(e.RowIndex, "Group")))
                {
                    e.Control.IsEnabled = false;
                }
                else
                {
                    e.Control.IsEnabled = true;
                }
            }
        }
        #endregion Button Events

        #region Methods
        /// <summary>
        /// Auto allocate bins
        /// </summary>
        /// <param name="arrBinDetails"></param>
        private void AutoAllocateBin(BinsDetails[] arrBinDetails)
        {
            int iIndex = 0;
            int iProdRow = 0;
            // The remaining quantity is reset from the original amount, because each
            // auto-allocation run consumes m_dQuantity.
            m_dQuantity = m_dOriginalQty;
            BinsQuantity[] arrData = null;
            List<int> lstRowIndex = new List<int>();

            //Clearing the precent data
            ClearAllocatedValue();
            //if inward then wrt unitconv/ capacity
            if (m_BinsParam.Inward)
            {
                arrData = InwardAutoAllocation(arrBinDetails);
                // Inward results drop zero and negative amounts. Outward results are used as they
                // are, so zero amounts write 0.
                arrData = arrData.Where(x => x.Quantity > 0).Select(x => x).ToArray();
            }
            else
            {
                arrData = OutwardAutoAllocation(arrBinDetails);
            }
            if (arrData != null && arrData.Length > 0)
            {
                for (iIndex = 0; iIndex < arrData.Length; iIndex++)
                {
                    for (iProdRow = 0; iProdRow < m_Binsdata.BinDetails.Length; iProdRow++)
                    {
                        // Each result goes to the first held row with its bin Id that has not yet
                        // been used. This keeps two results for the same Id, e.g. different skids,
                        // on separate rows.
                        if ((arrData[iIndex].BinId == m_Binsdata.BinDetails[iProdRow].Id) && (lstRowIndex.Contains(iProdRow) == false))
                        {
                            lstRowIndex.Add(iProdRow);
                            m_Binsdata.BinDetails[iProdRow].ToBeAllocated = arrData[iIndex].Quantity;
                            break;
                        }
                    }
                }
            }

            // Rebinding shows the full list again even if a search filter was active.
            grdBin.DataSource = m_Binsdata.BinDetails;
            grdBin.DataBind();
            Balance();
        }

        /// <summary>
        /// Direct auto allocation
        /// </summary>
        /// <param name="iVoucherType"></param>
        /// <returns></returns>
        public BinsQuantity[] DirectAutoAllocateBin(VTTYPE iVoucherType, List<int> lstRestrict = null)
        {
            BinsQuantity[] arrData = null;
            // Allocates without showing the window. The voucher type is overwritten before the
            // direct load request.
            m_BinsParam.VoucherType = (int)iVoucherType;
            // The direct load skips the sentinel, excluded-bin and UpdateBinData handling that
            // LoadBinsDetails applies.
            DirectLoadBinsDetails();

            HideFilledBin();
            SetBinData();
            if (m_Binsdata != null)
            {
                if (m_BinsParam.Inward)
                {
                    // Bin Ids in lstRestrict are skipped, but only for inward allocation.
                    arrData = InwardAutoAllocation(m_Binsdata.BinDetails, lstRestrict);
                }
                else
                {
                    arrData = OutwardAutoAllocation(m_Binsdata.BinDetails);
                }
                // Zero and negative amounts are removed. The result stays null when no bin data
                // came back.
                arrData = arrData.Where(x => x.Quantity > 0).Select(x => x).ToArray();
            }
            return arrData;
        }

        /// <summary>
        /// Balance
        /// </summary>
        private void Balance()
        {
            decimal dSumVal = 0;
            decimal dQty = 0;
            decimal dBalance = 0;
            // The sum comes from the held list rather than the grid, so rows hidden by a search
            // still count.
            dSumVal = m_Binsdata.BinDetails.Sum(p => p.ToBeAllocated);
            dQty = Convert.ToDecimal(txtTotalQty.Text);
            dBalance = dQty - dSumVal;
            txtBalance.Text = string.Format("{0}", dBalance.AddDecimalInColumn(Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.General, (int)OthersPreferences.VoucherPrecision))));
            // OK is enabled only when the formatted balance text parses back to zero.
            if (Convert.ToDecimal(txtBalance.Text) == 0)
            {
                btnOk.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
            }
        }

        /// <summary>
        /// Validate bins
        /// </summary>
        /// <param name="arrBins"></param>
        private void ValidateBins(ref BinsDetails[] arrBins)
        {
            int iIndex = 0;
            int iLoopCounter = 0;
            int iInwardBinAllocation = 0;
            int iInwardCategoryAllocation = 0;
            int iInwardBatchWise = 0;
            //Inward
            iInwardBinAllocation = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBinAllocation));
            iInwardCategoryAllocation = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryAllocation));
            iInwardBatchWise = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBatchWise));

            List<BinsDetails> lstTempBins = new List<BinsDetails>();
            #region For Inward
            // Filters the bins through the first matching inward preference. Group rows are
            // dropped in these branches but kept when no preference applies.
            if (m_BinsParam.Inward && iInwardBinAllocation == 1)
            {
                // With bin allocation on and no product Id, no bin passes the filter.
                if (m_BinsParam.ProductId > 0)
                {
                    for (iIndex = 0; iIndex < arrBins.Length; iIndex++)
                    {
                        if (arrBins[iIndex].Group == false)
                        {
                            // A Type 0 bin that already holds products passes only when one of
                            // them is this product and, with the unit check on, its unit agrees. A
                            // bin listing the product twice is added twice. Bins without products,
                            // or of another type, always pass.
                            if (arrBins[iIndex].Products.Length > 0 && arrBins[iIndex].Type == 0)
                            {
                                for (iLoopCounter = 0; iLoopCounter < arrBins[iIndex].Products.Length; iLoopCounter++)
                                {
                                    if (arrBins[iIndex].Products[iLoopCounter] == m_BinsParam.ProductId)
                                    {
                                        if (m_bUnitCheck)
                                        {
                                            if (ValidateUnitBin(arrBins[iIndex].Id))
                                            {
                                                lstTempBins.Add(arrBins[iIndex]);
                                            }
                                        }
                                        else
                                        {
                                            lstTempBins.Add(arrBins[iIndex]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                lstTempBins.Add(arrBins[iIndex]);
                            }
                        }
                    }
                }
            }
            else if (m_BinsParam.Inward && iInwardCategoryAllocation == 1)
            {
                for (iIndex = 0; iIndex < arrBins.Length; iIndex++)
                {
                    if (arrBins[iIndex].Group == false)
                    {
                        // Cuboidal bins must match the product's category, while other types pass.
                        if (arrBins[iIndex].Type == (int)BinsTypes.Cuboidal)
                        {
                            if ((arrBins[iIndex].Category == m_Binsdata.ProductData.Category))
                            {
                                lstTempBins.Add(arrBins[iIndex]);
                            }
                        }
                        else
                        {
                            lstTempBins.Add(arrBins[iIndex]);
                        }
                    }
                }
            }
            else if (m_BinsParam.Inward && iInwardBatchWise == 1)
            {
                for (iIndex = 0; iIndex < arrBins.Length; iIndex++)
                {
                    if (arrBins[iIndex].Group == false)
                    {
                        if (arrBins[iIndex].Type == (int)BinsTypes.Cuboidal)
                        {
                            // Cuboidal bins pass only with no batch or this row's batch.
                            if (string.IsNullOrEmpty(arrBins[iIndex].Batch) || arrBins[iIndex].Batch == m_strBatch)
                            {
                                lstTempBins.Add(arrBins[iIndex]);
                            }
                        }
                        else
                        {
                            lstTempBins.Add(arrBins[iIndex]);
                        }
                    }
                }
            }
            else
            {
                lstTempBins.AddRange(arrBins);
            }
            #endregion For Inward
            // The filtered array replaces the caller's variable through ref.
            arrBins = lstTempBins.ToArray();
        }
        /// <summary>
        /// Validate the bins manually whether the product is saved in different bins
        /// </summary>
        /// <param name="iBinId"></param>
        private bool ValidateBinsManual(int iBinId)
        {
            bool bProductValidation = false;
            int iLoopCounter = 0;
            for (iLoopCounter = 0; iLoopCounter < m_Binsdata.BinDetails.Length; iLoopCounter++)
            {
                // Only non-group cuboidal bins with this Id are checked. A bin not found in the
                // list passes.
                if ((m_Binsdata.BinDetails[iLoopCounter].Group == false) && (m_Binsdata.BinDetails[iLoopCounter].Id == iBinId) && (m_Binsdata.BinDetails[iLoopCounter].Type == (int)BinsTypes.Cuboidal))
                {
                    if (m_Binsdata.BinDetails[iLoopCounter].Products.Length > 0)
                    {
                        for (int ii = 0; ii < m_Binsdata.BinDetails[iLoopCounter].Products.Length; ii++)
                        {
                            // Any product other than this one fails the bin. Example: Products [7,
                            // 9] with product 7 returns false, while [7] passes.
                            if (m_Binsdata.BinDetails[iLoopCounter].Products[ii] != m_BinsParam.ProductId)
                            {
                                bProductValidation = true;
                            }
                        }
                        if (bProductValidation)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Validate Unit from grid if diff unit are allready there in bins
        /// </summary>
        private bool ValidateUnitBin(int iBinId)
        {
            if (m_arrOtherRowBins != null && m_arrOtherRowBins.Length > 0)
            {
                BinsQuantity[] arrData = null;
                for (int iIndex = 0; iIndex < m_arrOtherRowBins.Length; iIndex++)
                {
                    arrData = m_arrOtherRowBins[iIndex].Tag as BinsQuantity[];
                    if (arrData != null)
                    {
                        for (int iInnerIndex = 0; iInnerIndex < arrData.Length; iInnerIndex++)
                        {
                            // A bin fails when another row placed stock there in a different,
                            // positive unit. Entries with UnitId 0 or less are ignored.
                            if (arrData[iInnerIndex].BinId == iBinId && arrData[iInnerIndex].UnitId > 0 && arrData[iInnerIndex].UnitId != m_BinsParam.UnitId)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// For inward auto allocation logic
        /// </summary>
        /// <param name="arrBinDetails"></param>
        /// <returns></returns>
        private BinsQuantity[] InwardAutoAllocation(BinsDetails[] arrBinDetails, List<int> lstRestrict = null)
        {
            int iIndex = 0;
            decimal dFreeSpace = 0;
            List<BinsQuantity> lstBinsQty = new List<BinsQuantity>();
            BinsQuantity objQty = null;
            // Bins are sorted and filtered by ValidateBins before allocation, using the
            // PalceItemInward preference.
            arrBinDetails = GetBinOrderBySetting(ref arrBinDetails, (BinDistance)CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PalceItemInward), true);
            decimal dCurrentAllocation = 0;
            for (iIndex = 0; iIndex < arrBinDetails.Length; iIndex++)
            {

                if (arrBinDetails[iIndex].Group == false)
                {
                    if (arrBinDetails[iIndex].Type == (int)BinsTypes.Cuboidal)
                    {
                        // Restricted bins are skipped before any space check.
                        if (lstRestrict != null && lstRestrict.Contains(arrBinDetails[iIndex].Id))
                            continue;
                        if (arrBinDetails[iIndex].Load > 0)
                        {
                            // A loaded bin with exactly no free space is skipped. Otherwise the
                            // room is free quantity (capacity above 1) or free space, minus any
                            // amount already in the bin.
                            if (arrBinDetails[iIndex].FreeSpace == 0)
                            {
                                continue;
                            }
                            else if (m_iProdCapacity > 1)
                            {
                                dFreeSpace = arrBinDetails[iIndex].FreeQuantity - arrBinDetails[iIndex].ToBeAllocated;
                            }
                            else
                            {
                                dFreeSpace = arrBinDetails[iIndex].FreeSpace - arrBinDetails[iIndex].ToBeAllocated;
                            }
                        }
                        else
                        {
                            if (m_iProdCapacity > 1)
                            {
                                dFreeSpace = arrBinDetails[iIndex].FreeQuantity - arrBinDetails[iIndex].ToBeAllocated;
                            }
                            else
                            {
                                dFreeSpace = arrBinDetails[iIndex].FreeSpace - arrBinDetails[iIndex].ToBeAllocated;
                            }
                        }
                        objQty = new BinsQuantity();
                        objQty.BinId = arrBinDetails[iIndex].Id;
                        // Each bin gets the lesser of its room and the remaining quantity.
                        // Remaining drops by the room, not by the amount given. Example: 10 over
                        // rooms 4, 3 and 8 gives 4, 3 and 3, leaving 6, 3 and then -5, which ends
                        // the loop.
                        if (dFreeSpace < m_dQuantity)
                        {
                            objQty.Quantity = dFreeSpace;
                            dCurrentAllocation += dFreeSpace;
                        }
                        else if (m_dQuantity < 0)
                        {
                            objQty.Quantity = 0;
                        }
                        else
                        {
                            objQty.Quantity = m_dQuantity;
                            dCurrentAllocation += m_dQuantity;
                        }
                        m_dQuantity -= dFreeSpace;
                        lstBinsQty.Add(objQty);
                        if (m_dQuantity <= 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A non-cuboidal bin takes everything still remaining in one entry, with
                        // no space check.
                        if (m_dQuantity > 0)
                        {
                            objQty = new BinsQuantity();
                            objQty.BinId = arrBinDetails[iIndex].Id;
                            objQty.Quantity = m_dQuantity;
                            lstBinsQty.Add(objQty);
                            m_dQuantity = 0;
                        }

                    }
                }
                else
                {
                    continue;
                }
            }

            return lstBinsQty.ToArray();
        }

        /// <summary>
        /// To Order the bins based on the settings
        /// </summary>
        /// <param name="arrBinDetails"></param>
        /// <param name="eBinDistance"></param>
        /// <returns></returns>
        private BinsDetails[] GetBinOrderBySetting(ref BinsDetails[] arrBinDetails, BinDistance eBinDistance, bool bInward)
        {
            int iPalceItemInward = CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PlaceItemInwardLoadedBinFirst);
            int iPalceItemOutward = CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PlaceItemOutwardFreeSpaceFirst);
            int iOutIssueExpiryDateIssueCheckOutwardExpiryDate = CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.OutwardExpiryDateIssueCheck);
            switch (eBinDistance)
            {
                case BinDistance.Closest:
                    // Closest sorts by Distance ascending, e.g. distances 5, 2 and 9 are visited
                    // as 2, 5 and 9.
                    arrBinDetails = arrBinDetails.OrderBy(p => p.Distance).ToArray();
                    break;
                case BinDistance.Farthest:
                    arrBinDetails = arrBinDetails.OrderByDescending(p => p.Distance).ToArray();
                    break;
                case BinDistance.ClosestfromTop:
                    arrBinDetails = arrBinDetails.OrderBy(p => p.Distance).ThenByDescending(p => p.Level).ToArray();
                    break;
                case BinDistance.ClosestfromBtm:
                    arrBinDetails = arrBinDetails.OrderBy(p => p.Distance).ThenBy(p => p.Level).ToArray();
                    break;
                case BinDistance.FarthestfromTop:
                    arrBinDetails = arrBinDetails.OrderByDescending(p => p.Distance).ThenByDescending(p => p.Level).ToArray();
                    break;
                case BinDistance.FarthestfromBtm:
                    arrBinDetails = arrBinDetails.OrderByDescending(p => p.Distance).ThenBy(p => p.Level).ToArray();
                    break;
                default:
                    break;
            }
            // The later sorts are full OrderByDescending calls. Because LINQ ordering is stable,
            // the distance order survives only between bins that tie on the new key.
            if (bInward)
            {
                if (iPalceItemInward == 1)
                {
                    // Inward with the loaded-first preference puts the bins with the highest Load
                    // first.
                    arrBinDetails = arrBinDetails.OrderByDescending(p => p.Load).ToArray();
                }
            }
            else
            {
                if (iPalceItemOutward == 1)
                {
                    // Outward with the free-space-first preference puts the bins with the most
                    // FreeSpace first.
                    arrBinDetails = arrBinDetails.OrderByDescending(p => p.FreeSpace).ToArray();
                }

                // With the expiry check on, the sort by manufacture date applies only if at least
                // one bin has a date above 0, and then the latest date comes first.
                if (iOutIssueExpiryDateIssueCheckOutwardExpiryDate == 1)
                {
                    int iTemp = 0;
                    for (iTemp = 0; iTemp < arrBinDetails.Length; iTemp++)
                    {
                        if (arrBinDetails[iTemp].Manufacturedate > 0)
                        {
                            arrBinDetails = arrBinDetails.OrderByDescending(p => p.Manufacturedate).ToArray();
                            break;
                        }
                    }
                }
            }

            //Step1-> First Validation
            ValidateBins(ref arrBinDetails);
            return arrBinDetails;
        }
        /// <summary>
        /// For outward Auto allocation logic
        /// </summary>
        /// <param name="arrBinDetails"></param>
        /// <returns></returns>
        private BinsQuantity[] OutwardAutoAllocation(BinsDetails[] arrBinDetails)
        {
            int iIndex = 0;
            decimal dTobeAllocated = 0;
            List<BinsQuantity> lstBinQty = new List<BinsQuantity>();
            BinsQuantity objQty = null;
            // Bins are sorted and filtered using the PalceItemOutward preference. ValidateBins
            // keeps them all for outward because its filters test Inward.
            arrBinDetails = GetBinOrderBySetting(ref arrBinDetails, (BinDistance)CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PalceItemOutward), false);

            for (iIndex = 0; iIndex < arrBinDetails.Length; iIndex++)
            {
                if (arrBinDetails[iIndex].Group == false)
                {
                    // Each bin gives up to its stock, and remaining drops by the full stock.
                    // Example: need 10 over stock 6, 3 and 8 gives 6, 3 and 1. Bins with no stock
                    // still add 0 entries.
                    dTobeAllocated = arrBinDetails[iIndex].Quantity;
                    objQty = new BinsQuantity();
                    objQty.BinId = arrBinDetails[iIndex].Id;
                    if (dTobeAllocated <= m_dQuantity)
                    {
                        objQty.Quantity = dTobeAllocated;
                    }
                    else if (m_dQuantity < 0)
                    {
                        objQty.Quantity = 0;
                    }
                    else
                    {
                        objQty.Quantity = m_dQuantity;
                    }
                    m_dQuantity -= dTobeAllocated;
                    lstBinQty.Add(objQty);
                    if (m_dQuantity <= 0)
                    {
                        break;
                    }
                }
            }
            return lstBinQty.ToArray();
        }

        /// <summary>
        /// Copies the allocation preferences into m_BinsParam before each bin request. DiffBatches
        /// follows InwardBatchWise and DiffItemSameBin follows InwardBinAllocation, so
        /// UpdateBinData's full-bin rules track the same switches PickRow reads directly.
        /// </summary>
        private void GetPrefrenceValue()
        {
            m_BinsParam.PickExpiryDate = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PlaceItemOutwardExpiryDate));
            m_BinsParam.PickManufacturingDate = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PlaceItemOutwardManufacturingDate));
            m_BinsParam.WithinExpiryDate = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.EnableOutwardExpiryDateValidation));
            m_BinsParam.CategoryCheck = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardCategoryAllocation));
            m_BinsParam.PalceItemInward = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PalceItemInward));
            m_BinsParam.PalceItemOutward = Convert.ToInt32(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.PalceItemOutward));
            m_BinsParam.DiffBatches = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBatchWise));
            m_BinsParam.DifferentAttribute = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.MultipleAttributeAndDescrInDiffBins));
            m_BinsParam.DiffItemSameBin = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.InwardBinAllocation));
            m_BinsParam.IsUnit = m_bUnitCheck = Convert.ToBoolean(CurrentData.@get().GetPreferenceValue(PreferenceCategories.Others, (int)OthersPreferences.UnitCheck));
        }

        /// <summary>
        /// Clears the quantity to be allocated in all bins
        /// </summary>
        private void ClearAllocatedValue()
        {
            for (int iLoopCounter = 0; iLoopCounter < m_Binsdata.BinDetails.Length; iLoopCounter++)
            {
                // Only the held entries are cleared; grid cells are reset separately where needed.
                m_Binsdata.BinDetails[iLoopCounter].ToBeAllocated = 0;
            }
        }

        /// <summary>
        /// Server load for DirectAutoAllocateBin with DirectAllocate true. It doesn't apply
        /// exclusions, the -1 error row, UpdateBinData or the transaction-unit conversion.
        /// </summary>
        private void DirectLoadBinsDetails()
        {
            if (m_BinsParam.ProductId > 0)
            {
                GetPrefrenceValue();
                m_BinsParam.DirectAllocate = true;
                Output loutput = GlobalPref.CallServeRequest(TransMethods.GetBinsDetails, m_BinsParam);
                m_Binsdata = (BinsData)loutput.ReturnData;
            }
        }

        #endregion Methods

        /// <summary>
        /// Turns off category matching in PickRow and sends the flag with a fresh server load.
        /// UpdateBinData reruns on the new data, and new default-row positions are added to the
        /// existing list.
        /// </summary>
        private void btnAltCategory_Click(object sender, RoutedEventArgs e)
        {
            m_BinsParam.AlternateCategoryCheck = true;
            LoadBinsDetails();
        }

        /// <summary>
        /// A non-empty unit name adds the outward stock column in the transaction unit and its
        /// header text.
        /// </summary>
        private string m_strUnit;
        /// <summary>
        /// Divisor from base stock to the transaction unit, never 0 after the parameterised
        /// constructor.
        /// </summary>
        private decimal m_dUnitConv;
        /// <summary>
        /// Bin Ids removed from the server's rows in LoadBinsDetails.
        /// </summary>
        private int[] m_arrExcludedBins;
    }
}
