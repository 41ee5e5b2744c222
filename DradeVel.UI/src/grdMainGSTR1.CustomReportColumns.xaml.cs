/*
 * Builds the column layouts of FGrid controls on the GSTR1 screen and then binds them.
 * CreateColumnsForFgridTotalDataOld lays down a fixed set of columns: a frozen checkbox column
 * followed by twelve read-only label columns. CreatingFGGSTR1RptCustom builds its columns from a
 * DataTable's column names instead. It matches each name against the GSTFieldsMapping list to get
 * a readable header and an alignment, and it adds the checkbox column only for fgUnsyncedData.
 * Both methods clear the existing columns first, set the grid properties next and call DataBind
 * last. Exceptions are shown in a message box and written to Focus8GSTUI.log instead of being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Data;
using FControls;
using System.Linq;
using Common = Focus.Common;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : Grid
    {
        /// <summary>
        /// CreateColumnsForFgridTotalData
        /// </summary>
        /// <param name="fgTotalData"></param>
        void CreateColumnsForFgridTotalDataOld(FGrid fgTotalData)
        {
            try
            {
                // Columns are cleared before anything is added, so calling the method again
                // rebuilds the layout instead of appending a second set of columns.
                fgTotalData.Columns.Clear();
                if (fgTotalData.GridRows > 0)
                {
                    fgTotalData.Columns.Clear();
                }

                GridColumnDetails GridColumn = null;
                
                #region * Check box

                // The selection checkbox column is added first, so it sits at the far left, ahead
                // of every data column.
                GridColumnDetails GridColumny = new GridColumnDetails();
                // Frozen is assigned twice in this block. The later assignment of true is the one
                // that takes effect, so the checkbox column stays pinned while the user scrolls
                // sideways.
                GridColumny.Frozen = false;
                GridColumny.DataPropertyname = "Select";
                GridColumny.HeaderText = "";
                GridColumny.Name = "Select";
                GridColumny.ColumnType = GridColumnType.iCheckBoxColumn;
                GridColumny.DataType = ColumnDataType.Boolean;
                GridColumny.ColumnAlignment = Common.DataStructs.ColumnAlignment.Center;
                GridColumny.Hidden = false;
                GridColumny.ReadOnly = false;
                GridColumny.Width = 35;
                GridColumny.Frozen = true;
                fgTotalData.AddColumnToGrid(GridColumny);

                #endregion

                #region * Column

                // Each column uses the same property for DataPropertyname and Name, so the name
                // given here must match a column of the data bound later, or the cell shows
                // nothing.
                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "VNo",
                    DataPropertyname = "VNo",
                    Name = "VNo",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                // Only the header reads "VDate". The binding and the column name are both "Date",
                // so the data source needs a column named "Date".
                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "VDate",
                    DataPropertyname = "Date",
                    Name = "Date",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.DateTime,
                    ReadOnly = true,
                    Width = 150
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "GSTIN",
                    DataPropertyname = "GSTIN",
                    Name = "GSTIN",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "Customer",
                    DataPropertyname = "Customer",
                    Name = "Customer",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "Business Type",
                    DataPropertyname = "BusinessType",
                    Name = "BusinessType",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                // The monetary columns from here through Cess are typed Decimal and right-aligned,
                // so the digits line up. The text columns above them are left-aligned.
                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "Inv Value",
                    DataPropertyname = "InvValue",
                    Name = "InvValue",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                // The binding name "TaxbleValue" is matched exactly as written against the data
                // source's column names.
                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "Taxble Value",
                    DataPropertyname = "TaxbleValue",
                    Name = "TaxbleValue",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "CGST",
                    DataPropertyname = "CGST",
                    Name = "CGST",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "SGST",
                    DataPropertyname = "SGST",
                    Name = "SGST",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "IGST",
                    DataPropertyname = "IGST",
                    Name = "IGST",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "Cess",
                    DataPropertyname = "Cess",
                    Name = "Cess",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Decimal,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                GridColumn = new GridColumnDetails()
                {
                    HeaderText = "Flag",
                    DataPropertyname = "Flag",
                    Name = "Flag",
                    ColumnType = GridColumnType.iLabelColumn,
                    ColumnAlignment = Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    Width = 150,
                    ReadOnly = true
                };
                fgTotalData.AddColumnToGrid(GridColumn);

                #endregion

                #region * Grid properties

                // The user can delete rows but cannot add them, so the grid shows only the rows
                // supplied by the data.
                fgTotalData.AllowUserToAddRows = false;
                fgTotalData.AllowUserToDeleteRows = true;
                fgTotalData.CellSelection = true;
                fgTotalData.RowHeaderVisible = true;
                fgTotalData.ShowSerialNumber = true;
                fgTotalData.ShowCheckBox = true;
                // GridRows is set to 1 before AddCheckEAll and DataBind, so the grid has a
                // starting row when the select-all checkbox is wired and the binding runs.
                fgTotalData.GridRows = 1;
                AddCheckEAll(fgTotalData);
                fgTotalData.DataBind();

                #endregion
            }
            catch (Exception ex)
            {
                // The method returns nothing, so a caller cannot tell that the layout failed. The
                // only traces are this message box and the log entry.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [grdMainGSTR1] CreateColumnsforDataGridViews : " + ex.Message);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="FGridView"></param>
        /// <param name="dtCust"></param>
        /// <returns></returns>
        bool CreatingFGGSTR1RptCustom(FGrid FGridView, DataTable dtCust, List<GSTFieldsMapping> lstGRB)
        {
            // Returns true when every column is added and the grid is bound. Returns false when
            // any step throws; the error is then shown and logged as well.
            try
            {
                FGridView.Columns.Clear();
                if (FGridView.GridRows > 0)
                {
                    FGridView.Columns.Clear();
                }

                GridColumnDetails GridColumn = null;

                // This is a reference comparison. Only the fgUnsyncedData grid gets the selection
                // checkbox column, and later the select-all wiring.
                if (FGridView == fgUnsyncedData)
                {
                    GridColumnDetails GridColumny = new GridColumnDetails();
                    GridColumny.Frozen = false;
                    GridColumny.DataPropertyname = "Select";
                    GridColumny.HeaderText = "";
                    GridColumny.Name = "Select";
                    GridColumny.ColumnType = GridColumnType.iCheckBoxColumn;
                    GridColumny.DataType = ColumnDataType.Boolean;
                    GridColumny.ColumnAlignment = Common.DataStructs.ColumnAlignment.Center;
                    GridColumny.Hidden = false;
                    GridColumny.ReadOnly = false;
                    GridColumny.Width = 35;
                    GridColumny.Frozen = true;
                    FGridView.AddColumnToGrid(GridColumny);
                }

                #region * Column
                // One grid column is created for each DataTable column, in the table's column
                // order. An empty table gives a grid with no data columns.
                int iColnCnt = dtCust.Columns.Count;
                string sColumnName = string.Empty;
                string sHeaderText = "",sCustomFieldName,sColName;

                Common.DataStructs.ColumnAlignment ob = Common.DataStructs.ColumnAlignment.Left;
               
                for (int iColn = 0; iColn < iColnCnt; iColn++)
                {
                    // Every per-column value is reset at the start of each pass. Without this, the
                    // right alignment of one column would carry over to the next column that has
                    // no mapping.
                    sHeaderText = "";
                    sColName = "";
                    sCustomFieldName = "";
                    ob = Common.DataStructs.ColumnAlignment.Left;
                    sColumnName = string.Empty;
                    
                    sColumnName = dtCust.Columns[iColn].ColumnName;
                    // A mapping matches when its sFocusFieldName, with commas, periods, slashes
                    // and spaces removed, equals the table column name. For example,
                    // "Customer/Vendor" becomes "CustomerVendor". If nothing matches, the raw
                    // column name is used as the header.
                    if (lstGRB.Where(x => x.sFocusFieldName.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty) == sColumnName).Count() > 0)
                    {
                        // When several mappings normalise to the same name, only the first one
                        // decides the header text and the alignment.
                        List<GSTFieldsMapping> list = lstGRB.Where(x => x.sFocusFieldName.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty) == sColumnName).ToList();
                        // The header takes the mapping's original field name, punctuation and
                        // spaces included, in place of the squeezed table column name.
                        sColumnName = list[0].sFocusFieldName;
                        // The header is shortened to "Customer". The binding still uses the
                        // table's "CustomerVendor".
                        if (sColumnName == "Customer/Vendor") sColumnName = "Customer";
                        // Likewise "Sales Account/Pur Account" is shortened in the header only.
                        if (sColumnName == "Sales Account/Pur Account") sColumnName = "Sales Account";

                        // A column is right-aligned when its mapping points to the body or footer
                        // screen-data tables, or when its source column starts with "mAmount2".
                        // Any other mapped column keeps the left alignment set at the top of the
                        // loop.
                        if (list[0].sTableName == "tCore_IndtaBodyScreenData_" || list[0].sTableName == "tCore_IndtaFooterScreenData_" || list[0].sColumn.StartsWith("mAmount2")) ob = Common.DataStructs.ColumnAlignment.Right;
                    }

                    // A column named exactly "TaxableValue" gets a spaced header and right
                    // alignment whether or not a mapping matched it.
                    if (sColumnName == "TaxableValue")
                    {
                        ob = Common.DataStructs.ColumnAlignment.Right;
                        sColumnName = "Taxable Value";
                    }

                    sHeaderText = sColumnName;
                    // The binding name is the table column name. The column name is the header
                    // with the same four characters removed.
                    sCustomFieldName = dtCust.Columns[iColn].ColumnName;
                    // The grid column name is the header squeezed the same way as in the match
                    // above. For example, the table column "SalesAccountPurAccount" gets the
                    // header "Sales Account", the Name "SalesAccount" and the binding
                    // "SalesAccountPurAccount".
                    sColName = sColumnName.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty);

                    bool Chk = false;
                    // The iHeaderId and iVoucherType columns are still added and bound, so their
                    // values stay in each row, but they are hidden from view.
                    if (sColName == "iHeaderId" || sColName == "iVoucherType") Chk = true;

                    // Every custom column is a read-only String label 120 wide. Numeric values are
                    // shown as text, and only the alignment tells them apart.
                    GridColumn = new GridColumnDetails()
                    {
                        HeaderText = sHeaderText,
                        DataPropertyname = sCustomFieldName,
                        Name = sColName,
                        ColumnType = GridColumnType.iLabelColumn,
                        ColumnAlignment = ob,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Hidden = Chk,
                        Width = 120
                    };
                    FGridView.AddColumnToGrid(GridColumn);

                }

                #endregion

                #region * Grid properties

                // These properties are set after all the columns are added, and DataBind runs last
                // so the binding sees the finished column set.
                FGridView.AllowUserToAddRows = false;
                FGridView.AllowUserToDeleteRows = true;
                FGridView.CellSelection = true;
                FGridView.RowHeaderVisible = true;
                FGridView.ShowSerialNumber = true;
                FGridView.ShowCheckBox = true;
                FGridView.GridRows = 1;
                // AddCheckEAll is called only for the grid that received the checkbox column. Any
                // other grid passed in has no "Select" column to wire.
                if (FGridView == fgUnsyncedData) AddCheckEAll(FGridView);
                FGridView.DataBind();

                #endregion
            }
            catch (Exception ex)
            {
                // The failure is shown to the user and logged, and returning false lets the caller
                // stop before loading rows into a half-built grid.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [grdMainGSTR1] CreatingFGGSTR1RptCustom : " + ex.Message);
                return false;
            }
            // The method reaches this point only when no exception was thrown during the build.
            return true;
        }
    }
}
