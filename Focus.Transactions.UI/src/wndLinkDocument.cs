/*
 * Popup window that lists documents in the FGrid fgLinkDocumant, with a select checkbox and value
 * columns. When the window loads, CreateLinkDocumantGridColumns defines the columns and grid
 * options and then binds the grid. Cancel closes the window. Each column's DataPropertyname and
 * Name are set to the same text, so one identifier serves both roles for a column.
 */
namespace Focus.Transactions.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using FControls;
    /// <summary>
    /// Interaction logic for wndLinkDocument.xaml
    /// </summary>
    public partial class wndLinkDocument : FPopupWindow
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public wndLinkDocument()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CustomWindow Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The columns exist only after this handler runs, so the grid is empty until the
            // window has loaded.
            CreateLinkDocumantGridColumns();
        }
        #endregion

        #region Methods

        

        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// For Filter  Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnFilter_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// For OK Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnOk_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// For Cancel Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup; no selection or grid data is read before closing.
            Close();
        }

        /// <summary>
        /// To Create Link Documant Grid Columns.
        /// </summary>
        private void CreateLinkDocumantGridColumns()
        {
            // LinkId is hidden but still given a data property and a width of 150, so it can carry
            // a row's identifier without being shown.
            FControls.GridColumnDetails objgridColumnLinkId = new FControls.GridColumnDetails();
            objgridColumnLinkId.HeaderText = "LinkId";
            objgridColumnLinkId.Hidden = true;
            objgridColumnLinkId.DataPropertyname = "LinkId";
            objgridColumnLinkId.Name = "LinkId";
            objgridColumnLinkId.Width = 150;
            this.fgLinkDocumant.AddColumnToGrid(objgridColumnLinkId);

            // The checkbox column, headed "All", is 80 wide and is not marked sortable, unlike the
            // document columns added after it.
            FControls.GridColumnDetails objgridColumnSelect = new FControls.GridColumnDetails();
            objgridColumnSelect.HeaderText = "All";
            objgridColumnSelect.ColumnType = FControls.GridColumnType.CheckBox;
            objgridColumnSelect.DataPropertyname = "SelectAll";
            objgridColumnSelect.Name = "SelectAll";
            objgridColumnSelect.Width = 80;
            this.fgLinkDocumant.AddColumnToGrid(objgridColumnSelect);

            // Document number, date and particulars are text columns of width 150 with sorting
            // turned on.
            FControls.GridColumnDetails objgridColumnDocumentNo = new FControls.GridColumnDetails();
            objgridColumnDocumentNo.HeaderText = "Document No.";
            objgridColumnDocumentNo.DataPropertyname = "DocumentNo";
            objgridColumnDocumentNo.Name = "DocumentNo";
            objgridColumnDocumentNo.Width = 150;
            objgridColumnDocumentNo.Sort = true;
            this.fgLinkDocumant.AddColumnToGrid(objgridColumnDocumentNo);

            FControls.GridColumnDetails objgridDocumentDate = new FControls.GridColumnDetails();
            objgridDocumentDate.HeaderText = "Document Date";
            objgridDocumentDate.DataPropertyname = "DocumentDate";
            objgridDocumentDate.Name = "DocumentDate";
            objgridDocumentDate.Width = 150;
            objgridDocumentDate.Sort = true;
            this.fgLinkDocumant.AddColumnToGrid(objgridDocumentDate);

            FControls.GridColumnDetails objgridParticulars = new FControls.GridColumnDetails();
            objgridParticulars.HeaderText = "Particulars";
            objgridParticulars.DataPropertyname = "Particulars";
            objgridParticulars.Name = "Particulars";
            objgridParticulars.Width = 150;
            objgridParticulars.Sort = true;
            this.fgLinkDocumant.AddColumnToGrid(objgridParticulars);

            // Value, Adjusted Value and Balance Value are typed as Double, unlike the earlier
            // columns, which keep the grid's default data type.
            FControls.GridColumnDetails objgridValue = new FControls.GridColumnDetails();
            objgridValue.HeaderText = "Value";
            objgridValue.DataType = FControls.ColumnDataType.Double;
            objgridValue.DataPropertyname = "Value";
            objgridValue.Name = "Value";
            objgridValue.Sort = true;
            objgridValue.Width = 150;
            this.fgLinkDocumant.AddColumnToGrid(objgridValue);

            FControls.GridColumnDetails objgridAdjustedValue = new FControls.GridColumnDetails();
            objgridAdjustedValue.HeaderText = "Adjusted Value";
            objgridAdjustedValue.DataType = FControls.ColumnDataType.Double;
            objgridAdjustedValue.DataPropertyname = "AdjustedValue";
            objgridAdjustedValue.Name = "AdjustedValue";
            objgridAdjustedValue.Width = 150;
            objgridAdjustedValue.Sort = true;
            this.fgLinkDocumant.AddColumnToGrid(objgridAdjustedValue);

            FControls.GridColumnDetails objgridBalanceValue = new FControls.GridColumnDetails();
            objgridBalanceValue.HeaderText = "Balance Value";
            objgridBalanceValue.DataType =  FControls.ColumnDataType.Double;
            objgridBalanceValue.DataPropertyname = "BalanceValue";
            objgridBalanceValue.Name = "BalanceValue";
            objgridBalanceValue.Width = 150;
            objgridBalanceValue.Sort = true;
            this.fgLinkDocumant.AddColumnToGrid(objgridBalanceValue);

            // Grid options are set after all columns are added and before DataBind, so binding
            // uses the finished setup: row headers with serial numbers, and rows the user can add.
            this.fgLinkDocumant.RowHeaderVisible = true;
            this.fgLinkDocumant.ShowSerialNumber = true;
            // The CellLeave handler is attached here, on the load path, rather than in the
            // constructor.
            this.fgLinkDocumant.CellLeave += new FGrid.CellLeaveEventHandler(fgLinkDocumant_CellLeave);
            this.fgLinkDocumant.AllowUserToAddRows = true;
            // GridRows is set to 5 before binding.
            this.fgLinkDocumant.GridRows = 5;
            // DataBind comes last, after every column and option above has been applied.
            this.fgLinkDocumant.DataBind();
        }

        private void fgLinkDocumant_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            
        }

        void btnCustomize_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion
    }
}
