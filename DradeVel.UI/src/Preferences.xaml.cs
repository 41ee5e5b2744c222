/*
 * Builds the preferences screen of a partial Grid class: three FGrid tables get their columns and
 * behaviour set up in code, and a set of checkbox, radio-button and option-box handlers switch
 * related fields on or off, clear values that no longer apply and refuse settings whose
 * prerequisites are not met. The handlers share class fields such as sError, which the
 * business-layer calls fill by reference, iCompId, sMultiEntityTagName and the objBL and objBE
 * objects. Each column builder clears its grid, adds columns, sets grid flags and then calls
 * DataBind, and reports any exception in a message box and in Focus8GSTUI.log.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using FControls;
using Newtonsoft.Json.Linq;
using Focus.GSTN.API;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using Microsoft.Win32;


namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdPreferences.xaml
    /// </summary>
    public partial class grdPreferences : Grid
    {
        #region AddColumnsForVoucherMappingFGrid

        /// <summary>
        /// Defines the voucher mapping grid: a visible selection checkbox, a voucher type picker,
        /// business type and nature of document text, and hidden columns that carry the row key and
        /// per-voucher flags. The hidden columns still bind by DataPropertyname, so their values
        /// stay with each bound row though the user never sees them.
        /// </summary>
        void CreateColumnsForVoucherMappingFGrid()
        {
            // Clearing the columns first means a repeated call rebuilds the grid instead of
            // appending a second set. Any failure in the block is shown to the user and written to
            // the log, not thrown to the caller.
            try
            {
                //Add all Grid Columns
                fgVoucherMapping.Columns.Clear();
                GridColumnDetails col = null;

                #region "Select"

                // Selection column, 40 wide and typed Bool, so each mapping row holds a true or
                // false tick.
                col = new GridColumnDetails()
                {
                    HeaderText = "Select",
                    DataPropertyname = "Selection",
                    Name = "Selection",
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ColumnType = GridColumnType.CheckBox,
                    DataType = ColumnDataType.Bool,
                    Width = 40

                };
                fgVoucherMapping.AddColumnToGrid(col);

                #endregion

                // Hidden, read-only integer key of the mapping row; it is not displayed but is
                // kept with each bound row.
                col = new GridColumnDetails()
                {
                    HeaderText = "iSId",
                    DataPropertyname = "iSId",
                    Name = "iSId",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    Hidden = true,
                    DataType = ColumnDataType.Int,
                    Width = 50
                };

                fgVoucherMapping.AddColumnToGrid(col);

                //Voucher Types
                col = new GridColumnDetails()
                {
                    HeaderText = "Voucher Types",
                    DataPropertyname = "iVoucherType",
                    Name = "iVoucherType",
                    DataType = ColumnDataType.Int,
                    ColumnType = GridColumnType.OptionControl,
                    OptType = global::Focus.Common.DataStructs.OptionControlType.OptionBox,
                    TableView = string.Format("cCore_Vouchers_{0}", BL.GetiYearID.iYearID),
                    Filter = string.Format("(iVoucherType&0xff00) IN (768,1280,2560,6400,2304,7936,8192,3328,1792,5632,3840,7424,4096,4608,4864,6144,6912,2048)"),
                    DisplayColumn = "sName",
                    PrimaryColumn = "iVoucherType",
                    Width = 180,
                    ReadOnly = true,
                };
                // The voucher type column is an option box over the per-year voucher table: with
                // an iYearID of 5 the TableView becomes cCore_Vouchers_5. The Filter masks
                // iVoucherType with 0xff00, dropping the low byte, and keeps only types whose
                // result is in the list; for example 770 masks to 768 and is offered, while 600
                // masks to 512 and is left out. The option shows sName and stores iVoucherType,
                // and the column is marked ReadOnly.
                fgVoucherMapping.AddColumnToGrid(col);

                //Business Types
                col = new GridColumnDetails()
                {
                    HeaderText = "Business Types",
                    DataPropertyname = "sSectionName",
                    Name = "sSectionName",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 180
                };

                // Business type text bound to sSectionName, read-only and 180 wide.
                fgVoucherMapping.AddColumnToGrid(col);

                //Nature of Document
                col = new GridColumnDetails()
                {
                    HeaderText = "Nature of Document",
                    DataPropertyname = "sNatureofDocument",
                    Name = "sNatureofDocument",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 130
                };

                // Nature of document text, read-only; like the other text columns it takes its
                // value from the bound data.
                fgVoucherMapping.AddColumnToGrid(col);

                // Retrun Name

                col = new GridColumnDetails()
                {
                    HeaderText = "Retrun Name",
                    DataPropertyname = "sRetrunName",
                    Name = "sRetrunName",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Hidden = true,
                    Width = 150
                };

                // Hidden string column bound by the name sRetrunName; since binding goes by
                // DataPropertyname, the spelling here has to match the field in the bound data.
                fgVoucherMapping.AddColumnToGrid(col);

                //Business Type selection
                col = new GridColumnDetails()
                {
                    HeaderText = "Business Type selection",
                    DataPropertyname = "bBTypeselection",
                    Name = "bBTypeselection",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Hidden = true,
                    Width = 100
                };

                // This and the following flag columns (bBTypeselection,
                // bCreateExtrafieldsIndiffTab, bValidateGSTIN, bEWayBill) are typed String even
                // though their names start with b, and all are hidden and read-only, so the values
                // travel with the row as text.
                fgVoucherMapping.AddColumnToGrid(col);

                //Create extra fields in diff Tab
                col = new GridColumnDetails()
                {
                    HeaderText = "Create extra fields in diff Tab",
                    DataPropertyname = "bCreateExtrafieldsIndiffTab",
                    Name = "bCreateExtrafieldsIndiffTab",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    DataType = ColumnDataType.String,
                    Hidden = true,
                    Width = 100
                };

                fgVoucherMapping.AddColumnToGrid(col);

                //Document Type
                col = new GridColumnDetails()
                {
                    HeaderText = "iDCType",
                    DataPropertyname = "iDCType",
                    Name = "iDCType",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    Hidden = true,
                    DataType = ColumnDataType.Int,
                    Width = 50
                };
                // Hidden integer document type for each row, carried alongside the visible
                // columns.
                fgVoucherMapping.AddColumnToGrid(col);

                //Validate GSTIN
                col = new GridColumnDetails()
                {
                    HeaderText = "Validate GSTIN",
                    DataPropertyname = "bValidateGSTIN",
                    Name = "bValidateGSTIN",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    DataType = ColumnDataType.String,
                    Hidden = true,
                    Width = 100
                };

                fgVoucherMapping.AddColumnToGrid(col);

                //E-Way Bill
                col = new GridColumnDetails()
                {
                    HeaderText = "E-Way Bill",
                    DataPropertyname = "bEWayBill",
                    Name = "bEWayBill",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = true,
                    DataType = ColumnDataType.String,
                    Hidden = true,
                    Width = 100
                };

                fgVoucherMapping.AddColumnToGrid(col);
                // Users may add rows at the end but DonotAllowToInsertRow blocks inserting between
                // existing rows, and deleting is switched off, so existing mappings cannot be
                // removed from the grid.
                fgVoucherMapping.AllowUserToAddRows = true;
                fgVoucherMapping.AllowUserToDeleteRows = false;
                fgVoucherMapping.CellSelection = true;
                fgVoucherMapping.RowHeaderVisible = true;
                fgVoucherMapping.ShowSerialNumber = true;
                // ShowCheckBox is turned on here in addition to the Selection column defined
                // above.
                fgVoucherMapping.ShowCheckBox = true;
                fgVoucherMapping.DonotAllowToInsertRow = true;

                fgVoucherMapping.AlternateRowsBackColor = Brushes.Beige;

                // GridRows fixes the grid at 18 rows. DataBind comes last so the grid is built
                // with every column and flag already set.
                fgVoucherMapping.GridRows = 18;
                fgVoucherMapping.DataBind();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] CreateColumnsForVoucherMappingFGrid : " + ex.Message);
            }
        }

        #endregion

        #region "AddColumnsForProvAssessmentFGrid"

        /// <summary>
        /// Defines the provisional assessment grid: a select checkbox, hidden ids and a flag, and
        /// six read-only text columns for the order and its date ranges. Rows can be neither added
        /// nor deleted, and a header checkbox from AddCheckEAll ticks all filled rows.
        /// </summary>
        void CreateColumnsForProvAssessmentFGrid()
        {
            // Columns are cleared first so a repeated call does not duplicate them; errors are
            // shown and logged instead of thrown.
            try
            {
                //Add all Grid Columns
                fgProvAssessment.Columns.Clear();
                GridColumnDetails col = null;

                #region "Select"

                // Select
                GridColumnDetails column = new GridColumnDetails();
                // The Select column is built through a separate variable with an empty header
                // text; it is centred, 35 wide and typed Bool. The chkHeader handlers write 1 or 0
                // into it by its name, Select.
                column.Frozen = false;
                column.DataPropertyname = "Select";
                column.HeaderText = "";
                column.Name = "Select";
                column.ColumnType = GridColumnType.CheckBox;
                column.DataType = ColumnDataType.Bool;
                column.ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Center;
                column.Hidden = false;
                column.Width = 35;

                fgProvAssessment.AddColumnToGrid(column);

                #endregion

                #region "iPAId"

                // Hidden key of the assessment row. The chkHeader handlers tick or clear only rows
                // where this value converts to a number above zero.
                col = new GridColumnDetails()
                {
                    HeaderText = "iPAId",
                    DataPropertyname = "iPAId",
                    Name = "iPAId",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = true,
                    DataType = ColumnDataType.String,
                    Width = 20
                };
                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region "iCDId"
                // Hidden iCDId, stored as a string and not read-only, kept with each row.
                col = new GridColumnDetails()
                {
                    HeaderText = "iCDId",
                    DataPropertyname = "iCDId",
                    Name = "iCDId",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = true,
                    DataType = ColumnDataType.String,
                    Width = 20
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region "bProvAsst"
                // Hidden flag bProvAsst, held as a string value in the row.
                col = new GridColumnDetails()
                {
                    HeaderText = "bProvAsst",
                    DataPropertyname = "bProvAsst",
                    Name = "bProvAsst",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = true,
                    DataType = ColumnDataType.String,
                    Width = 20
                };
                fgProvAssessment.AddColumnToGrid(col);
                #endregion

                #region "Order No"

                // Order number, read-only text 150 wide.
                col = new GridColumnDetails()
                {
                    HeaderText = "Order No",
                    DataPropertyname = "sOrderNo",
                    Name = "sOrderNo",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region Order Date

                // The order date is typed String and read-only, so the grid shows the bound value
                // as text rather than through a date editor; the date range columns below are set
                // up the same way.
                col = new GridColumnDetails()
                {
                    HeaderText = "Order Date",
                    DataPropertyname = "iOrderDate",
                    Name = "iOrderDate",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };

                fgProvAssessment.AddColumnToGrid(col);
                #endregion

                #region Provisional Assessment W.E.F

                // Start of the provisional assessment period (with effect from), shown as
                // read-only text.
                col = new GridColumnDetails()
                {
                    HeaderText = "Prov Asst W.E.F",
                    DataPropertyname = "iProvAsstWef",
                    Name = "iProvAsstWef",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 130
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region Provisional Assessment W.E.T

                // End of the provisional assessment period (with effect till), paired with the
                // column above.
                col = new GridColumnDetails()
                {
                    HeaderText = "Prov Asst W.E.T",
                    DataPropertyname = "iProvAsstWet",
                    Name = "iProvAsstWet",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 130
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region Extended Provisional Assessment W.E.F

                // Start of the extended period, 150 wide to fit its longer header.
                col = new GridColumnDetails()
                {
                    HeaderText = "Ext Prov Asst W.E.F",
                    DataPropertyname = "iExtProvAsstWef",
                    Name = "iExtProvAsstWef",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region Extended Provisional Assessment W.E.T

                // End of the extended period, paired with the extended start column.
                col = new GridColumnDetails()
                {
                    HeaderText = "Ext Prov Asst W.E.T",
                    DataPropertyname = "iExtProvAsstWet",
                    Name = "iExtProvAsstWet",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Width = 150
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                #region Extend Prov Assessment <True/False>

                // Hidden flag bExtendProvAsst marking whether the row has an extension, held as a
                // string.
                col = new GridColumnDetails()
                {
                    HeaderText = "Extend Prov Asst",
                    DataPropertyname = "bExtendProvAsst",
                    Name = "bExtendProvAsst",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.String,
                    ReadOnly = true,
                    Hidden = true,
                    Width = 125
                };

                fgProvAssessment.AddColumnToGrid(col);

                #endregion

                // No rows can be added, deleted or inserted, so the grid's rows come from the
                // bound data.
                fgProvAssessment.AllowUserToAddRows = false;
                fgProvAssessment.AllowUserToDeleteRows = false;
                fgProvAssessment.CellSelection = true;
                fgProvAssessment.RowHeaderVisible = true;
                fgProvAssessment.DonotAllowToInsertRow = true;

                fgProvAssessment.AlternateRowsBackColor = Brushes.Beige;

                // GridRows is 10; the chkHeader handlers use this same value as their loop bound,
                // so only these ten row indexes are visited.
                fgProvAssessment.GridRows = 10;
                // The header checkbox is added as a child of the grid before DataBind.
                AddCheckEAll();
                fgProvAssessment.DataBind();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] CreateColumnsForProvAssessmentFGrid : " + ex.Message);
            }
        }


        #endregion

        #region AddColumnsForEligibleCapitalGoodsTaxesGrid

        /// <summary>
        /// Defines the editable grid of eligible capital goods tax rates: hidden ids plus a
        /// with-effect-from date and a percentage. Unlike the other two grids, users may add and
        /// delete rows here, and leaving the percentage cell checks its value.
        /// </summary>
        void CreateColumnsForEligibleCapitalGoodsTaxesGrid()
        {
            // Columns are cleared first so repeated calls rebuild rather than duplicate; errors
            // are shown and logged.
            try
            {
                //Add all Grid Columns
                fgEligibleCapitalGoodsTaxes.Columns.Clear();
                GridColumnDetails col = null;

                #region "iCDId"

                // Hidden iCDId, not read-only, stored as a string in each rate row.
                col = new GridColumnDetails()
                {
                    HeaderText = "iCDId",
                    DataPropertyname = "iCDId",
                    Name = "iCDId",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = true,
                    DataType = ColumnDataType.String,
                    Width = 20
                };

                fgEligibleCapitalGoodsTaxes.AddColumnToGrid(col);

                #endregion

                #region "iITCId"

                // Hidden iITCId that goes with each rate row.
                col = new GridColumnDetails()
                {
                    HeaderText = "iITCId",
                    DataPropertyname = "iITCId",
                    Name = "iITCId",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    ReadOnly = false,
                    Hidden = true,
                    DataType = ColumnDataType.String,
                    Width = 20
                };
                fgEligibleCapitalGoodsTaxes.AddColumnToGrid(col);

                #endregion

                #region "With effect from *"

                // Wefdt uses a Date editor but an Int data type, so the chosen date is held as an
                // integer value. The CellLeave handler treats empty text in this cell as no date
                // entered.
                col = new GridColumnDetails()
                {
                    HeaderText = "With effect from",
                    DataPropertyname = "Wefdt",
                    Name = "Wefdt",
                    ColumnType = GridColumnType.Date,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Left,
                    DataType = ColumnDataType.Int,
                    Width = 180
                };

                fgEligibleCapitalGoodsTaxes.AddColumnToGrid(col);

                #region "% of Tax *"

                // Percentage of tax as a Double, right-aligned like other numbers; validated when
                // the cell is left.
                col = new GridColumnDetails()
                {
                    HeaderText = "% of Tax",
                    DataPropertyname = "fPerofTax",
                    Name = "fPerofTax",
                    ColumnType = GridColumnType.None,
                    ColumnAlignment = global::Focus.Common.DataStructs.ColumnAlignment.Right,
                    DataType = ColumnDataType.Double,
                    Width = 180
                };

                fgEligibleCapitalGoodsTaxes.AddColumnToGrid(col);

                #endregion

                #endregion

                // Rows can be both added and deleted here, and ShowCheckBox is off so no selection
                // checkbox appears.
                fgEligibleCapitalGoodsTaxes.AllowUserToAddRows = true;
                fgEligibleCapitalGoodsTaxes.AllowUserToDeleteRows = true;
                fgEligibleCapitalGoodsTaxes.CellSelection = true;
                fgEligibleCapitalGoodsTaxes.RowHeaderVisible = true;
                fgEligibleCapitalGoodsTaxes.ShowSerialNumber = true;
                fgEligibleCapitalGoodsTaxes.ShowCheckBox = false;

                fgEligibleCapitalGoodsTaxes.AlternateRowsBackColor = Brushes.Beige;

                // GridRows 15, then DataBind once all columns and flags are in place.
                fgEligibleCapitalGoodsTaxes.GridRows = 15;
                fgEligibleCapitalGoodsTaxes.DataBind();
                // The CellLeave handler is attached after DataBind and runs each time the user
                // leaves a cell of this grid.
                fgEligibleCapitalGoodsTaxes.CellLeave += new FGrid.CellLeaveEventHandler(fgEligibleCapitalGoodsTaxes_CellLeave);
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] CreateColumnsForEligibleCapitalGoodsTaxesGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Acts only when the cell being left is fPerofTax. Example: in row 2 with Wefdt blank and
        /// 18 typed as the rate, the rate is wiped to empty with no message; with a date set and
        /// abc typed, a warning appears, the rate is cleared and focus goes back to the grid.
        /// </summary>
        void fgEligibleCapitalGoodsTaxes_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                int iRIndex = e.RowIndex;
                int iCIndex = e.ColumnIndex;
                // Leaving any other column, including Wefdt itself, does nothing here.
                if (e.ColumnName == "fPerofTax")
                {
                    // A rate with no start date is cleared silently, so a row does not keep a
                    // percentage without its date.
                    if (String.IsNullOrEmpty(Convert.ToString(fgEligibleCapitalGoodsTaxes.GetText(iRIndex, "Wefdt"))))
                    {
                        fgEligibleCapitalGoodsTaxes.SetCellText(iRIndex, "fPerofTax", "");
                    }
                    else
                    {
                        // When objBE.IsValidNumber returns false for the typed text, the value is
                        // refused.
                        if (!objBE.IsValidNumber(Convert.ToString(fgEligibleCapitalGoodsTaxes.GetText(iRIndex, "fPerofTax"))))
                        {
                            FControls.FMessageBox.Show("Please enter valid % of Tax value.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            fgEligibleCapitalGoodsTaxes.SetCellText(iRIndex, "fPerofTax", "");
                            // Focus is put back on the grid so the user can re-enter the rate at
                            // once; the return ends the handler.
                            this.fgEligibleCapitalGoodsTaxes.Focus();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while reading or writing cells are shown and logged, not thrown from the
                // event.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now + " [grdPreferences] fgEligibleCapitalGoodsTaxes_CellLeave : " + ex.Message);
            }
        }

        #endregion

        #region AddCheckEAll

        /// <summary>
        /// Creates a new WPF CheckBox named Select, aligned top-left with a margin of 40 left and 5
        /// top, and adds it to the provisional assessment grid's Children. Its Checked and
        /// Unchecked events drive the select-all handlers below; each call adds another checkbox.
        /// </summary>
        void AddCheckEAll()
        {
            System.Windows.Controls.CheckBox Header = new System.Windows.Controls.CheckBox();
            Header.Visibility = Visibility.Visible;
            Header.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Header.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            Header.Name = "Select";
            Header.Margin = new Thickness(40, 5, 0, 0);
            fgProvAssessment.Children.Add(Header);
            // Checked and Unchecked are raised whenever IsChecked changes, whether by a click or
            // from code.
            Header.Checked += new RoutedEventHandler(chkHeader_Checked);
            Header.Unchecked += new RoutedEventHandler(chkHeader_Unchecked);
        }

        #endregion

        #region chkHeader

        /// <summary>
        /// Clears the Select cell of every row index from 0 to GridRows minus 1 (0 to 9 with the 10
        /// rows set earlier), skipping rows whose iPAId converts to 0 or less so they are left
        /// unchanged.
        /// </summary>
        void chkHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < fgProvAssessment.GridRows; i++)
            {
                if (Convert.ToInt32(fgProvAssessment.GetText(i, "iPAId")) > 0)
                {
                    fgProvAssessment.SetCellText(i, "Select", 0);
                }

            }
        }

        /// <summary>
        /// Ticks the Select cell on each row whose iPAId converts to above zero. For example, if
        /// rows 0 to 2 hold ids 4, 7 and 9 and the remaining rows hold 0, only rows 0 to 2 are
        /// ticked.
        /// </summary>
        void chkHeader_Checked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < fgProvAssessment.GridRows; i++)
            {
                if (Convert.ToInt32(fgProvAssessment.GetText(i, "iPAId")) > 0)
                {
                    fgProvAssessment.SetCellText(i, "Select", 1);
                }
            }
        }

        #endregion

        #region Multi Entity

        /// <summary>
        /// Turning multi-entity on needs at least one accounting tag. With tags present it resets
        /// the form, locks the company detail fields, hides the integration tab and e-way bill
        /// mobile, and shows the ISD or signature panel by bISDEnable. Turning it off undoes each
        /// of those changes and clears the tag selection.
        /// </summary>
        private void chkMultiEntity_Checked(object sender, RoutedEventArgs e)
        {
            if (chkMultiEntity.IsChecked.Value == true)
            {
                // Fetches the tag list from the business layer; any error text is written into the
                // shared sError field.
                List<IdNamePair> oIDName = objBLGen.GetFATag(ref sError);
                if (oIDName.Count >= 1)
                {
                    foptMultiEntity.IsEnabled = true;
                    // ResetControls runs before the company fields are disabled, and
                    // EnableDisableMenuTabItems(false) also collapses the integration tab.
                    ResetControls();
                    EnableDisableMenuTabItems(false);

                    // With exactly one tag it is chosen for the user, its name kept in
                    // sMultiEntityTagName, the option locked and the e-way bill credential columns
                    // built. With more than one, the option stays enabled so the user must pick.
                    if (oIDName.Count == 1)
                    {
                        sMultiEntityTagName = oIDName[0].Name;
                        foptMultiEntity.SelectedID = oIDName[0].ID;
                        foptMultiEntity.IsEnabled = false;
                        CreateEWBCredentialsFGridColumns();
                    }

                    // Hides the e-way bill mobile field; this also clears its text.
                    EWayBillVisibility(false);

                    // When bISDEnable is false, the signature type panel is shown and ISD hidden
                    // (Hidden keeps its layout space); otherwise the signature panel is collapsed
                    // and ISD shown.
                    if (!objBLGen.bISDEnable)
                    {
                        //Do not check ISD 
                        TypeofSignature.Visibility = Visibility.Visible;
                        ISD.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        //Check ISD
                        TypeofSignature.Visibility = Visibility.Collapsed;
                        ISD.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // No tag is defined: the user is told and the box is set back to unchecked.
                    FControls.FMessageBox.Show("Accounting Tag not defined.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Hand);
                    chkMultiEntity.IsChecked = new bool?(false);
                }
            }
            else
            {
                // Unchecked: clears the tag name and selection, re-enables the company fields and
                // integration tab, brings back the e-way bill field, unticks ISD and empties its
                // GSTIN, and restores the signature type panel with ISD hidden.
                sMultiEntityTagName = string.Empty;
                foptMultiEntity.SelectedID = 0;
                foptMultiEntity.IsEnabled = false;
                EnableDisableMenuTabItems(true);
                EWayBillVisibility(true);
                chkISD.IsChecked = new bool?(false);
                ftxtISDGSTIN.Text = "";
                TypeofSignature.Visibility = Visibility.Visible;
                ISD.Visibility = Visibility.Hidden;
            }

        }

        #region Multi Entity-- EWayBillVisibility

        /// <summary>
        /// Shows or hides the e-way bill mobile label and textbox together. Hidden, not Collapsed,
        /// is used, so the layout keeps their space.
        /// </summary>
        void EWayBillVisibility(bool bVisible)
        {
            if (bVisible)
            {
                lbleWayBillMobileNo.Visibility = Visibility.Visible;
                ftxteWayBillMobileNo.Visibility = Visibility.Visible;
            }
            else
            {
                lbleWayBillMobileNo.Visibility = Visibility.Hidden;
                ftxteWayBillMobileNo.Visibility = Visibility.Hidden;
            }

            // The text is emptied in both cases, so switching never carries over an old mobile
            // number.
            ftxteWayBillMobileNo.Text = string.Empty;
        }

        #endregion

        #endregion

        #region State Name - State

        /// <summary>
        /// On a state choice, copies its code into ftxtCompStateCode; on clearing the choice,
        /// empties the code. A code of 25 is refused with the message below and both the choice and
        /// the code are cleared.
        /// </summary>
        void foptState_SelectedIDChanged(object sender, OptionArgs o)
        {
            if (foptState.SelectedID > 0)
            {
                // The option's MandatoryValues is cast to string[] and its first entry is taken as
                // the state code.
                ftxtCompStateCode.Text = ((string[])foptState.MandatoryValues)[0].ToString();

                //Duiu validation
                if (!string.IsNullOrWhiteSpace(ftxtCompStateCode.Text))
                {
                    int iStateCode = 0;
                    // TryParse leaves 0 when the code text is not numeric, so only a numeric code
                    // of exactly 25 is refused.
                    int.TryParse(ftxtCompStateCode.Text, out iStateCode);
                    if (iStateCode == 25)
                    {
                        MessageBox.Show("Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020" +
                                    " , select DADRA & NAGAR HAVELI & DAMAN & DIU", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Both the selected state and the code are cleared so the user has to
                        // choose again.
                        foptState.SelectedID = 0;
                        ftxtCompStateCode.Text = "";
                        return;
                    }
                }
            }
            else
            {

                // No state selected (SelectedID 0 or below), so no code is shown.
                ftxtCompStateCode.Text = string.Empty;
            }
        }

        #endregion

        #region EnableDisableMenuTabItems

        /// <summary>
        /// Enables or disables every company detail field with the same flag, and shows the
        /// integration tab only when the flag is true (Collapsed otherwise, taking no space).
        /// Multi-entity passes false to lock these fields and true to release them.
        /// </summary>
        void EnableDisableMenuTabItems(bool bValue)
        {
            ftxtCompName.IsEnabled = bValue;
            ftxtLegalName.IsEnabled = bValue;
            ftxtCompGSTIN.IsEnabled = bValue;
            fdtpCompGSTINRegDate.IsEnabled = bValue;
            ftxtCompOldTIN.IsEnabled = bValue;
            foptState.IsEnabled = bValue;
            ftxtCompStateCode.IsEnabled = bValue;
            ftxtCompLastFYTurnover.IsEnabled = bValue;
            ftxtCompAprJunTurnover.IsEnabled = bValue;
            ftxtCompPAN.IsEnabled = bValue;
            fcboTaxPayersType.IsEnabled = bValue;
            ftxtCompBankName.IsEnabled = bValue;
            ftxtCompBankBranch.IsEnabled = bValue;
            ftxtCompBankAcctNo.IsEnabled = bValue;
            ftxtBranchIFSC.IsEnabled = bValue;
            ftxtUPIID.IsEnabled = bValue;
            ftxtCompPIN.IsEnabled = bValue;


            if (bValue)
            {
                tabIntegration.Visibility = Visibility.Visible;
            }
            else
            {
                tabIntegration.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region rbSignatureType

        /// <summary>
        /// Both ID fields are emptied first, so switching signature type never leaves the other
        /// type's number behind. DSC or EVC makes PAN required and Aadhaar disabled; eSign does the
        /// reverse; focus moves to the field that is now required.
        /// </summary>
        void rbSignatureType_Checked(object sender, RoutedEventArgs e)
        {
            ftxtPAN.Text = string.Empty;
            ftxtAadharNumber.Text = string.Empty;

            // IsChecked is nullable, so it is cast to bool before testing.
            if ((bool)rbDSC.IsChecked || (bool)rbEVC.IsChecked)
            {
                ftxtPAN.IsMandatory = true;
                ftxtPAN.IsEnabled = true;
                ftxtAadharNumber.IsMandatory = false;
                ftxtAadharNumber.IsEnabled = false;
                ftxtPAN.Focus();
            }
            else if ((bool)rbESign.IsChecked)
            {
                ftxtPAN.IsMandatory = false;
                ftxtPAN.IsEnabled = false;
                ftxtAadharNumber.IsMandatory = true;
                ftxtAadharNumber.IsEnabled = true;
                ftxtAadharNumber.Focus();
            }
        }

        #endregion

        #region rbShipAddrSeparateMaster_Checked

        /// <summary>
        /// When separate master is chosen, its option box is shown, enabled and focused through
        /// Focus1. Otherwise the box is hidden and disabled and the validate GSTIN checkbox for the
        /// ship master is collapsed.
        /// </summary>
        void rbShipAddrSeparateMaster_Checked(object sender, RoutedEventArgs e)
        {
            if (rbShipAddrSeparateMaster.IsChecked == true)
            {
                foptShipAddrSeparateMaster.Visibility = Visibility.Visible;
                foptShipAddrSeparateMaster.IsEnabled = true;
                foptShipAddrSeparateMaster.Focus1();

            }
            else
            {

                foptShipAddrSeparateMaster.Visibility = Visibility.Hidden;
                foptShipAddrSeparateMaster.IsEnabled = false;
                chkShipMasterValidateGSTIN.Visibility = Visibility.Collapsed;

            }
        }

        #endregion


        #region check

        /// <summary>
        /// The rate grid is editable only while the eligibility box is ticked; unticking disables
        /// it but keeps its rows.
        /// </summary>
        void chkEligibilityCapGoods_Click(object sender, RoutedEventArgs e)
        {
            if (chkEligibilityCapGoods.IsChecked == true)
            {
                fgEligibleCapitalGoodsTaxes.IsEnabled = true;
            }
            else
            {
                fgEligibleCapitalGoodsTaxes.IsEnabled = false;
            }
        }

        #endregion

        #region E-Comm TIN -- rbEComeTIN_Click

        /// <summary>
        /// Two ways to supply the e-commerce GSTIN: a separate master option or an extra field.
        /// Choosing one makes it required and enabled, disables the other and empties its value,
        /// then focuses the chosen control.
        /// </summary>
        void rbEComeTIN_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)rbECommSeparateMaster.IsChecked)
            {
                foptECommSeparateMaster.IsMandatory = true;
                // The extra field's text is emptied so only the master value is kept.
                ftxteTINExtraField.Text = string.Empty;
                foptECommSeparateMaster.IsEnabled = true;
                ftxteTINExtraField.IsMandatory = false;
                ftxteTINExtraField.IsEnabled = false;
                foptECommSeparateMaster.Focus1();

            }
            else if ((bool)rbeTINExtraField.IsChecked)
            {
                foptECommSeparateMaster.IsMandatory = false;
                // SelectedID 0 clears any master chosen before switching.
                foptECommSeparateMaster.SelectedID = 0;
                foptECommSeparateMaster.IsEnabled = false;
                ftxteTINExtraField.IsMandatory = true;
                ftxteTINExtraField.IsEnabled = true;
                ftxteTINExtraField.Focus();
            }

            // 9,5 Validate E-Comm GSTIN Implement
            if (rbECommSeparateMaster.IsChecked == true || rbeTINExtraField.IsChecked == true)
            {
                // The section 9(5) checkbox can be used only when one of the two e-commerce GSTIN
                // sources is selected.
                chkEnableSectionNineFive.IsEnabled = true;
            }
            else
            {
                chkEnableSectionNineFive.IsEnabled = false;
            }
        }


        #endregion

        #region chkvalidategstin_Checked
        /// <summary>
        /// Validate GSTIN needs e-way bill online or e-Invoice. Example: with no e-way bill record
        /// for the company and e-Invoice unticked, both flags end up false, so the box is unticked
        /// again and a warning shown; with either one present the tick stays.
        /// </summary>
        void chkvalidategstin_Checked(object sender, RoutedEventArgs e)
        {
            bool bEWayBillOnline = true;
            bool bEInvoiceIRN = false;
            GSTEWayBill oGSTEWayBill = new GSTEWayBill();
            // Loads the company's e-way bill settings by iCompId; errors go into sError.
            oGSTEWayBill = objBLPref.GetEWayBill(iCompId, ref sError);
            if (oGSTEWayBill != null)
            {
                // Only iSendMsgType 2 keeps bEWayBillOnline true; any other value, or no record at
                // all, sets it false.
                if (oGSTEWayBill.iSendMsgType != 2) // e-waybill online
                {
                    bEWayBillOnline = false;
                }
            }
            else
            {
                bEWayBillOnline = false;
            }

            if (chkEInvoice.IsChecked.Value == true) // e-Invoice online
            {
                bEInvoiceIRN = true;
            }
            // Neither prerequisite is met, so the tick is reverted before the warning is shown.
            if (!bEWayBillOnline && !bEInvoiceIRN)
            {
                chkvalidategstin.IsChecked = new bool?(false);
                FControls.FMessageBox.Show("e-way bill online/e-Invoice online not enabled.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }
        #endregion

        #region chkbQRCodeforB2C_Checked
        /// <summary>
        /// The B2C QR code option needs the e-Invoice box ticked; otherwise the tick is reverted
        /// and a warning shown.
        /// </summary>
        void chkbQRCodeforB2C_Checked(object sender, RoutedEventArgs e)
        {
            bool bEInvoiceIRN = false;

            if (chkEInvoice.IsChecked == true) // e-Invoice online
            {
                bEInvoiceIRN = true;
            }
            if (!bEInvoiceIRN)
            {
                chkbQRCodeforB2C.IsChecked = new bool?(false);
                FControls.FMessageBox.Show("e-Invoice online not enabled.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }
        #endregion

        #region Provisional Assessment

        #region EnableDisableProvAssessmentTabItems

        /// <summary>
        /// bValue enables or disables the entry fields, bButtonReset separately sets the New, Save,
        /// Edit and Delete buttons, and bReset clears every entered value. Example: a call of
        /// (false, false) disables the fields but leaves their values and keeps the buttons
        /// enabled.
        /// </summary>
        void EnableDisableProvAssessmentTabItems(bool bValue, bool bReset = false, bool bButtonReset = true)
        {
            ftxtProvAssOrderNo.IsEnabled = bValue;
            foptProduct.IsEnabled = bValue;
            btnProvAssAdd.IsEnabled = bValue;
            fdtpProvAssOrderDate.IsEnabled = bValue;
            listviewProvAssProducts.IsEnabled = bValue;
            fdtpProvAssWef.IsEnabled = bValue;
            fdtpProvAssWet.IsEnabled = bValue;

            // bButtonReset defaults to true, so callers that omit it leave all four buttons
            // enabled.
            btnProvAssNew.IsEnabled = bButtonReset;
            btnProvAssSave.IsEnabled = bButtonReset;
            btnProvAssEdit.IsEnabled = bButtonReset;
            btnProvAssDelete.IsEnabled = bButtonReset;

            // Setting IsChecked from code raises Checked and Unchecked but not Click, so
            // chkProvAssessment_Click does not run again from this reset.
            if (bReset == true)
            {
                this.chkProvAssessment.IsChecked = false;
                ftxtProvAssOrderNo.Text = string.Empty;
                foptProduct.SelectedID = 0;
                fdtpProvAssWef.Date = 0;
                fdtpProvAssWet.Date = 0;
                // All three dates are set back to 0 along with the order number and product.
                fdtpProvAssOrderDate.Date = 0;

                // Dropping the ItemsSource empties the product list.
                listviewProvAssProducts.ItemsSource = null;

            }
        }

        #endregion

        #region EnableDisableExtendProvAssessmentTabItems

        /// <summary>
        /// Enables or disables the two extension dates together; with bReset true both are also set
        /// to 0.
        /// </summary>
        void EnableDisableExtendProvAssessmentTabItems(bool bValue, bool bReset = false)
        {
            fdtpExtendProvAssWef.IsEnabled = bValue;
            fdtpExtendProvAssWet.IsEnabled = bValue;

            if (bReset == true)
            {
                fdtpExtendProvAssWef.Date = 0;
                fdtpExtendProvAssWet.Date = 0;
            }
        }

        #endregion

        #region chkProvAssessment

        /// <summary>
        /// Follows the checkbox: enables the provisional assessment fields when ticked and disables
        /// them when not. bReset is passed as false, so unticking keeps the values already entered.
        /// </summary>
        void chkProvAssessment_Click(object sender, RoutedEventArgs e)
        {
            if (chkProvAssessment.IsChecked == true)
            {
                EnableDisableProvAssessmentTabItems(true, false);
            }
            else
            {
                EnableDisableProvAssessmentTabItems(false, false);
            }
        }

        #endregion

        #region chkExtendProvAssessment

        /// <summary>
        /// Follows the extend checkbox: enables or disables the two extension dates without
        /// clearing them.
        /// </summary>
        void chkExtendProvAssessment_Click(object sender, RoutedEventArgs e)
        {
            if (chkExtendProvAssessment.IsChecked == true)
            {
                EnableDisableExtendProvAssessmentTabItems(true, false);
            }
            else
            {
                EnableDisableExtendProvAssessmentTabItems(false, false);
            }
        }
        #endregion

        #endregion
    }
}
