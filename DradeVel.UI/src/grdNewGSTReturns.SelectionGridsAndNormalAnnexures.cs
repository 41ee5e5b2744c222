/*
 * Drives the GST returns screen's selection controls, its grid construction and the views behind
 * the normal annexure table summaries. The year combo is filled from the company's year list and
 * selects its last entry, the period combo is refilled for a chosen year, and the entity picker is
 * pointed at a table named after the first tag and the year id. CreateGrids takes the return-type
 * index, builds that type's columns, clears the grids through ResetGrids and then calls the
 * matching load. The summary grids are rebuilt by FGridCreation with a frozen tick column. The
 * view buttons read those ticks, filter the shared lstTableSummary list by the ticked row's keys,
 * open a modal summary window and clear the ticks afterwards. Most methods catch their own
 * exceptions, showing a message box and writing a log line instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using IxlaBex.GST.BL;

namespace DradeVel.UI
{
    /// <summary>
    /// What the pieces of the new GST returns screen call and no piece holds: the selection's
    /// bindings (tags, years, periods), the grids a return type shows and their loads, the grid
    /// helpers, and the normal annexures' handlers, written after their Sahaj/Sugam neighbours.
    /// </summary>
    public partial class grdNewGSTReturns : Grid
    {
        #region [Connector]
        // The .NormalAnnexure1Loading piece declares IComponentConnector; the layout is built in code (the .LayoutAndControls piece's
        // InitializeComponent), which wires the handlers itself, so no connection id is handed out.
        void IComponentConnector.InitializeComponent()
        {
            InitializeComponent();
        }

        void IComponentConnector.Connect(int connectionId, object target)
        {
        }
        #endregion [Connector]

        #region [Selection]
        /// <summary>
        /// Points the entity picker at the tag master for the current year, as the statutory
        /// returns screen does.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                // The year id becomes the suffix of the picker's table view, so it is read before
                // the tags are fetched.
                int iYearId = GetiYearID.iYearID;
                // GetTagsData reports failure by returning null and filling the shared sError
                // field through ref, which the else branch shows. Only the first tag in the list
                // is used.
                List<TagDetails> lstTags = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                if (lstTags != null)
                {
                    // An empty tag list shows no error and leaves the picker and its label in
                    // whatever enabled state they already had.
                    if (lstTags.Count() > 0)
                    {
                        foptMultyEntiyTag.IsEnabled = true;
                        lblMultyentity.IsEnabled = true;
                        // The view name is the first tag's table name, an underscore and the year
                        // id. For example, a year id of 3 gives "<TableName>_3".
                        foptMultyEntiyTag.TableView = string.Format(lstTags[0].TableName + "_" + iYearId.ToString());
                        // Keeps only rows whose iStatus is neither 1 nor 5 and whose iTreeId is 0.
                        foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                        lblMultyentity.Content = lstTags[0].MasterName;
                    }
                }
                else
                {
                    // A null list means the lookup failed, so the error text from sError is logged
                    // and shown to the user.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] BindOptTags : " + sError);
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] BindOptTags : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// The GST years from the preferences' accounting year on (016's BLGeneralW.BindcmbYear, the
        /// same list the web screen offers); the last, the current year, is selected, which binds
        /// the report range and periods.
        /// </summary>
        private void BindcmbYear()
        {
            try
            {
                // Each year is copied into an IDName so the combo can bind to ID and Name. The
                // list is also kept in the lstYears field for other code on the screen.
                lstYears = new BLGeneralW().BindcmbYear(iCompId).Select(x => new IDName { ID = x.ID, Name = x.Name }).ToList();
                cmbYear.DisplayMemberPath = "Name";
                cmbYear.SelectedValuePath = "ID";
                cmbYear.ItemsSource = lstYears;
                // An empty list leaves the combo with nothing selected, so nothing that depends on
                // a chosen year runs.
                if (lstYears.Count > 0)
                    cmbYear.SelectedIndex = lstYears.Count - 1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] BindcmbYear : " + ex.Message);
            }
        }

        /// <summary>
        /// The months (or quarters) of the year up to now (016's BLGeneralW.BindMonth); btnOk reads
        /// the chosen one's text.
        /// </summary>
        private void BindMonth(bool bQuarter, int iYear)
        {
            try
            {
                cmbMQY.DisplayMemberPath = "Name";
                cmbMQY.SelectedValuePath = "ID";
                // Each call replaces the whole item list. bQuarter decides whether the entries are
                // quarters or months.
                cmbMQY.ItemsSource = new BLGeneralW().BindMonth(bQuarter, iYear);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] BindMonth : " + ex.Message);
            }
        }
        #endregion [Selection]

        #region [Grids]
        /// <summary>
        /// Builds the columns of the grids the return type shows (the RET tables as the statutory
        /// returns screen lists them, the annexure summaries from the fields their loads fill), empties
        /// them and loads the type's data. No piece loads the normal RET-1 (0) or PMT (9) tables, so
        /// those stay empty.
        /// </summary>
        private void CreateGrids(int iTypeofReturn)
        {
            try
            {
                // These header lists are shared by several grids below. Grids that share one get
                // their own copy through new List<string>(...), so each grid owns its header list.
                // Each annexure list is passed as it is, because only one grid at a time uses it.
                List<string> lstSupply = new List<string>() { "SNO", "Type of Supply", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" };
                List<string> lstDescription = new List<string>() { "SNO", "Description", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" };
                List<string> lstTax = new List<string>() { "SNO", "Type of Tax", "IGST", "CGST", "SGST/UTGST" };
                List<string> lstRefund = new List<string>() { "SNO", "Description", "Tax", "Interest", "Penalty", "Fee", "Other", "Total" };
                List<string> lstAnx1 = new List<string>() { "img", "SNO", "Outward/Inward Supply Type", "Number of Records", "Taxable Value", "Integrated tax", "Central tax", "State tax", "Cess" };
                List<string> lstAnx2 = new List<string>() { "SNO", "Type of inward supplies", "Number of Records", "Taxable Value", "Integrated tax", "Central tax", "State tax", "Cess", "Total tax" };
                // Return-type index mapping: 0 gives the normal RET-1 tables, 1 ANX-1, 2 ANX-2, 3
                // (Sahaj) and 6 (Sugam) share one set of grids, 4 and 7 share the annexure-1
                // summary, and 5 and 8 share the annexure-2 summary. Any other index builds no
                // columns but still goes through ResetGrids.
                if (iTypeofReturn == 0)
                {
                    DGVCreation(tbl_3ANF, new List<string>(lstSupply));
                    DGVCreation(tbl_Rtn3BNF, new List<string>(lstSupply));
                    DGVCreation(tbl_Rtn3CNF, new List<string>(lstSupply));
                    DGVCreation(tbl_Rtn3DNF, new List<string>(lstSupply));
                    // The total grid E has no SNO column. Its first header carries the row label
                    // instead.
                    DGVCreation(tbl_Rtn3ENF, new List<string>() { "E. Total value and tax liability [A + B + C+ D]", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_4ANF, new List<string>(lstDescription));
                    DGVCreation(tbl_Rtn4BNF, new List<string>(lstDescription));
                    DGVCreation(tbl_Rtn4C, new List<string>() { "SNO", "C. ITC available (net of reversals) (A- B)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_Rtn4DNF, new List<string>(lstDescription));
                    DGVCreation(tbl_Rtn4E, new List<string>() { "SNO", "E. Net ITC available (C-D)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_5NF, new List<string>(lstTax));
                    DGVCreation(tbl_8NF, new List<string>(lstRefund));
                }
                else if (iTypeofReturn == 1)
                    DGVCreation(DGVNA1Main, lstAnx1);
                else if (iTypeofReturn == 2)
                    DGVCreation(DGVNA2Main, lstAnx2);
                else if (iTypeofReturn == 3 || iTypeofReturn == 6)
                {
                    DGVCreation(tbl_SahajSugam_3A, new List<string>(lstSupply));
                    DGVCreation(tbl_SahajSugam_3B, new List<string>(lstSupply));
                    DGVCreation(tbl_SahajSugam_3C, new List<string>(lstSupply));
                    // As with grid E of the normal form, the total grid D has no SNO column, and
                    // its first header holds the label.
                    DGVCreation(tbl_SahajSugam_3D, new List<string>() { "D. Total value and tax liability [A + B + C]", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_SahajSugam_4A, new List<string>(lstDescription));
                    DGVCreation(tbl_SahajSugam_4B, new List<string>(lstDescription));
                    DGVCreation(tbl_SahajSugam_4C, new List<string>() { "SNO", "C. ITC available (net of reversals) (A- B)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_SahajSugam_4D, new List<string>(lstDescription));
                    DGVCreation(tbl_SahajSugam_4E, new List<string>() { "SNO", "E.Net ITC available (C-D)", "Invoice Value", "Taxable Value", "IGST", "CGST", "SGST/UTGST", "Cess" });
                    DGVCreation(tbl_SahajSugam_5, new List<string>(lstTax));
                    DGVCreation(tbl_SahajSugam_8, new List<string>(lstRefund));
                }
                else if (iTypeofReturn == 4 || iTypeofReturn == 7)
                    DGVCreation(DGVSahajSugamANX1Main, lstAnx1);
                else if (iTypeofReturn == 5 || iTypeofReturn == 8)
                    DGVCreation(DGVSahajSugamANX2Main, lstAnx2);

                // The reset comes after the columns exist and before any load, so each load writes
                // into empty grids.
                ResetGrids(iTypeofReturn);
                // Index 0 has no case, so the normal RET-1 grids keep only their headers after the
                // reset.
                switch (iTypeofReturn)
                {
                    case 1:
                        LoadNormalAnnexure1Data();
                        break;
                    case 2:
                        LoadNormalAnnexure2Data();
                        break;
                    case 3:
                        LoadSahajData();
                        break;
                    case 6:
                        LoadSugamData();
                        break;
                    case 4:
                    case 7:
                        LoadSahajSugamAnnexure1Data();
                        break;
                    case 5:
                    case 8:
                        LoadSahajSugamAnnexure2Data();
                        break;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] CreateGrids : " + ex.Message);
            }
        }

        /// <summary>
        /// The Sugam RET-3 tables from 016's NewGSTReturnsBLW.LoadSugamData (the web form's), shown in the
        /// grids the Sahaj form fills, as the rows (DGVGSTNormalForm) the save reads back.
        /// </summary>
        private bool LoadSugamData()
        {
            string sErr;
            // sErr is filled by the business layer. A null result counts as failure.
            GSTSugamDataList oSugam = new NewGSTReturnsBLW().LoadSugamData(iCompId, _Statuatoryreturns, out sErr);
            if (oSugam == null)
            {
                // A load failure is only logged here, with no message box, and the Sahaj/Sugam
                // grids stay as the reset left them.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadSugamData : " + sErr);
                return false;
            }
            // Converts Sugam rows to the form rows through a JSON round trip. Properties with the
            // same names carry their values across, and the rest take their defaults. A null table
            // becomes the JSON text "null" and comes back as null, which leaves that grid without
            // rows.
            Func<List<DGVGSTSugam>, List<DGVGSTNormalForm>> fRows = l => Newtonsoft.Json.JsonConvert.DeserializeObject<List<DGVGSTNormalForm>>(Newtonsoft.Json.JsonConvert.SerializeObject(l));
            // The grid array and the table array below are paired by position, 13 entries each.
            // Reordering one without the other would put a table into the wrong grid.
            DataGrid[] grids = { tbl_SahajSugam_3A, tbl_SahajSugam_3B, tbl_SahajSugam_3C, tbl_SahajSugam_3D, tbl_SahajSugam_4A, tbl_SahajSugam_4B, tbl_SahajSugam_4C, tbl_SahajSugam_4D, tbl_SahajSugam_4E, tbl_SahajSugam_5, tbl_SahajSugam_6, tbl_SahajSugam_7, tbl_SahajSugam_8 };
            List<DGVGSTSugam>[] tables = { oSugam.lstTbl_3A, oSugam.lstTbl_3B, oSugam.lstTbl_3C, oSugam.lstTbl_3D, oSugam.lstTbl_4A, oSugam.lstTbl_4B, oSugam.lstTbl_4C, oSugam.lstTbl_4D, oSugam.lstTbl_4E, oSugam.lstTbl_5, oSugam.lstTbl_6, oSugam.lstTbl_7, oSugam.lstTbl_8 };
            for (int i = 0; i < grids.Length; i++)
            {
                // Clearing the source first drops the previous rows before the converted list is
                // attached.
                grids[i].ItemsSource = null;
                grids[i].ItemsSource = fRows(tables[i]);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds a table-summary grid from its headers, as the invoice-wise popup builds its own:
        /// the frozen tick column "Selection", read-only text columns bound to the header without
        /// spaces, '.', '&amp;' and '/', the VoucherType and CustomerVendorCode keys hidden (the
        /// view buttons read them).
        /// </summary>
        private bool FGridCreation(FGrid fgv, List<string> lstCol, bool bAllowUserToAddRows, bool bAllowUserToDeleteRows)
        {
            try
            {
                // Clearing first lets the grid be rebuilt each time the table changes, without
                // stacking the old columns.
                fgv.Columns.Clear();
                for (int i = 0; i < lstCol.Count; i++)
                {
                    // The tick column is frozen, editable and has an empty header. The view
                    // methods read it as "Selection".
                    if (lstCol[i] == "Selection")
                    {
                        fgv.AddColumnToGrid(new GridColumnDetails() { Frozen = true, DataPropertyname = "Selection", HeaderText = "", Name = "Selection", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.Error, ColumnAlignment = ColumnAlignment.Center, Hidden = false, ReadOnly = false, Width = 35 });
                        continue;
                    }
                    // Alignment follows the header text. "Taxable Value", "Central tax", "Total
                    // tax" and "Cess" align right, "SNO" and "No of Invoices" are centred, and
                    // anything else, such as "Place of Supply" or "Number of Records", aligns
                    // left.
                    ColumnAlignment eAlignment = (lstCol[i].StartsWith("Total") || lstCol[i].EndsWith("tax") || lstCol[i].EndsWith("Value") || lstCol[i].EndsWith("value") || lstCol[i] == "Cess") ? ColumnAlignment.Right
                        : (lstCol[i] == "SNO" || lstCol[i] == "S.No" || lstCol[i] == "No of Invoices") ? ColumnAlignment.Center : ColumnAlignment.Left;
                    // The bound property name is the header with spaces, dots, ampersands and
                    // slashes removed. For example, "SGST/UTGST" becomes "SGSTUTGST" and "Place of
                    // Supply" becomes "PlaceofSupply", the name ShowInvoiceWise reads back with
                    // GetText.
                    string sName = lstCol[i].Replace(" ", "").Replace(".", "").Replace("&", "").Replace("/", "");
                    fgv.AddColumnToGrid(new GridColumnDetails()
                    {
                        HeaderText = lstCol[i],
                        DataPropertyname = sName,
                        Name = sName,
                        ColumnType = GridColumnType.TextColumn,
                        ColumnAlignment = eAlignment,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = (lstCol[i] == "SNO" || lstCol[i] == "S.No") ? 45 : 120,
                        Hidden = lstCol[i] == "VoucherType" || lstCol[i] == "CustomerVendorCode"
                    });
                }
                fgv.AllowUserToAddRows = bAllowUserToAddRows;
                fgv.AllowUserToDeleteRows = bAllowUserToDeleteRows;
                fgv.CellSelection = true;
                fgv.RowHeaderVisible = false;
                fgv.ShowSerialNumber = false;
                fgv.ShowCheckBox = true;
                // Setting the row count to zero empties the grid before DataBind, so a rebuilt
                // grid starts with no rows until data is bound.
                fgv.GridRows = 0;
                fgv.DataBind();
                // Removing the handler before adding it keeps exactly one subscription however
                // often the grid is rebuilt. Otherwise each rebuild would make fgv_CheckedChanged
                // run once more per tick.
                fgv.CheckedChanged -= fgv_CheckedChanged;
                fgv.CheckedChanged += fgv_CheckedChanged;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] FGridCreation : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The matching-results grids: read-only columns bound to the MatchingResults fields named.
        /// </summary>
        private bool FGridCreationM(FGrid fgv, List<string> lstCol)
        {
            try
            {
                fgv.Columns.Clear();
                // Every column that does not start with "NumberofRecords" is titled "Matching
                // Result". For example, "NumberofRecords3A" is headed "Number of Records" and
                // centred, while any other name is left-aligned.
                foreach (string sCol in lstCol)
                {
                    fgv.AddColumnToGrid(new GridColumnDetails()
                    {
                        HeaderText = sCol.StartsWith("NumberofRecords") ? "Number of Records" : "Matching Result",
                        DataPropertyname = sCol,
                        Name = sCol,
                        ColumnType = GridColumnType.TextColumn,
                        ColumnAlignment = sCol.StartsWith("NumberofRecords") ? ColumnAlignment.Center : ColumnAlignment.Left,
                        DataType = ColumnDataType.String,
                        ReadOnly = true,
                        Width = 150
                    });
                }
                fgv.AllowUserToAddRows = false;
                fgv.AllowUserToDeleteRows = false;
                fgv.RowHeaderVisible = false;
                fgv.ShowSerialNumber = false;
                // Rows are cleared before DataBind, so these grids also start with no rows until
                // data is bound.
                fgv.GridRows = 0;
                fgv.DataBind();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] FGridCreationM : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes false into the given checkbox column for every row.
        /// </summary>
        private void ResetFGridCheckBoxCheckedRows(String checkboxDataPropertyName, FGrid fGrid)
        {
            // Loops over the grid's current row count, so an empty grid is left untouched.
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                fGrid.SetCellText(i, checkboxDataPropertyName, false);
            }
        }

        /// <summary>
        /// The index of the grid row under the mouse (the event's GetPosition), -1 when no row is
        /// hit or the rows are not generated yet.
        /// </summary>
        private int GetDataGridItemCurrentRowIndex(Func<IInputElement, Point> getPosition, DataGrid dataGrid)
        {
            // Goes through every item in order, and the first row that contains the point wins.
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                // Rows whose containers are not generated, such as virtualized rows off screen,
                // come back null and are skipped, so they can never match.
                DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                // getPosition is called with the row itself, so the mouse point is in the row's
                // own coordinates, the same space GetDescendantBounds uses.
                if (row != null && VisualTreeHelper.GetDescendantBounds(row).Contains(getPosition(row)))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The ANX-1 summary's rows (section names), as 016's copy of this screen's list gives them.
        /// </summary>
        private List<Annexure1Summary> GetNormalAnnexure1Data()
        {
            // A new business-layer object is created on every call, so no state is shared between
            // calls.
            return new NewGSTReturnsBLW().GetNormalAnnexure1Data();
        }
        #endregion [Grids]

        #region [Normal Annexures]
        /// <summary>
        /// ANX-1 table summary: opens the invoice-wise summary of each ticked supplier, as the
        /// Sahaj/Sugam ANX-1 view does (place of supply compared for B2C and RCM).
        /// </summary>
        private void btnTSSWView_Click(object sender, RoutedEventArgs e)
        {
            // true turns on the place-of-supply comparison for B2C and RCM rows. The ANX-2 button
            // passes false.
            ShowInvoiceWise(cmbTableName, FGVTSSW, GetBusinessTypeByIndex, true);
        }

        /// <summary>
        /// ANX-1 table summary: opens the HSN-wise summary of each ticked document.
        /// </summary>
        private void btnTSDWView_Click(object sender, RoutedEventArgs e)
        {
            ShowHSNWise(cmbTableName, FGVTSDW);
        }

        /// <summary>
        /// ANX-2 table summary: rebuilds both grids for the chosen table, as cmbTableName does for
        /// ANX-1 (ANX-2 has no document-type combo: all types).
        /// </summary>
        private void cmbTableNameAnn2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 counts as no table chosen. Higher indexes map to table numbers one
                // lower, so combo index 3 loads table 2.
                int iRow = cmbTableNameAnn2.SelectedIndex;
                if (iRow > 0)
                {
                    iRow = iRow - 1;
                    // Both grids are rebuilt for the new table before any data is bound, so the
                    // bound rows match the new columns. The second argument, 0 or 1, is the
                    // supplier-wise or document-wise kind, and the same value is passed to
                    // GetTableSummaryData.
                    FGridCreation(FGVTSSWAnn2, GetColNames(iRow, 0, cmbTypeofReturn.SelectedIndex), false, false);
                    FGridCreation(FGVTSDWAnn2, GetColNames(iRow, 1, cmbTypeofReturn.SelectedIndex), false, false);
                    BindDataintoFGrids<Annexure1TableSummary>(FGVTSSWAnn2, GetTableSummaryData(0, iRow, cmbTypeofReturn.SelectedIndex, ""));
                    BindDataintoFGrids<Annexure1TableSummary>(FGVTSDWAnn2, GetTableSummaryData(1, iRow, cmbTypeofReturn.SelectedIndex, ""));
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] cmbTableNameAnn2_SelectionChanged : " + ex.Message);
            }
        }

        /// <summary>
        /// ANX-2 summary rows: rows after the first four in the total colour, all read-only, as the
        /// Sahaj/Sugam ANX-2 summary.
        /// </summary>
        private void DGVNA2Main_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the total colour starts at the fifth row (index 4).
            if (e.Row.GetIndex() > 3)
                e.Row.Background = new SolidColorBrush(clrTotal);
            // Every row is disabled, so none of the summary's rows can be clicked or edited.
            e.Row.IsEnabled = false;
        }

        private void btnTSSWViewAnn2_Click(object sender, RoutedEventArgs e)
        {
            // false skips the place-of-supply comparison, so ANX-2 rows match on supplier code and
            // business type alone.
            ShowInvoiceWise(cmbTableNameAnn2, FGVTSSWAnn2, GetBusinessTypeByIndexAnn2, false);
        }

        private void btnTSDWViewAnn2_Click(object sender, RoutedEventArgs e)
        {
            ShowHSNWise(cmbTableNameAnn2, FGVTSDWAnn2);
        }

        // As their Sahaj/Sugam neighbours (fgMR3a3bSahajSugam_Click, btnTSDWUpdateSahajSugam_Click), these do nothing.
        private void fgMR3a3b_Click(object sender, FGrid.ClickEventArgs e)
        {
        }

        private void fgMR3a3g_Click(object sender, FGrid.ClickEventArgs e)
        {
        }

        private void btnTSDWUpdate_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The supplier-wise view of the Sahaj/Sugam annexures for a normal annexure's grid: each
        /// ticked row's documents of the table's business type (and, with bPlaceofSupply, the row's
        /// place of supply for B2C/RCM) in the invoice-wise summary.
        /// </summary>
        private void ShowInvoiceWise(FComboBox cmbTable, FGrid fgv, Func<int, string> fnBusinessType, bool bPlaceofSupply)
        {
            try
            {
                int iSelectedIndex = cmbTable.SelectedIndex;
                // Combo index 0 counts as no table chosen. Every later lookup uses the index minus
                // one.
                if (iSelectedIndex <= 0)
                {
                    FMessageBox.Show("Table name selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // A -1 row index is passed to the tick check, and a false result ends the view
                // without opening anything.
                if (!ChekcMultipleCheckBoxChanged(fgv, -1))
                    return;
                // The place of supply is read only when matching is on and the grid actually has
                // that column. Otherwise an empty string is used, which only matches B2C or RCM
                // entries whose place of supply is also empty.
                bool bPOSColumn = bPlaceofSupply && fgv.ColumnNames.Contains("Place of Supply");
                bool bCheck = false;
                for (int j = 0; j < fgv.GridRows; j++)
                {
                    if (!Convert.ToBoolean(fgv.GetText(j, "Selection")))
                        continue;
                    // A ticked row counts as a selection even if no entries match it, so the
                    // "Selection is mandatory" message is not shown in that case.
                    bCheck = true;
                    string sCVCode = Convert.ToString(fgv.GetText(j, "CustomerVendorCode"));
                    // The business type comes from the table index, not from the row, so every
                    // ticked row is matched against the same type.
                    string sBusType = fnBusinessType(iSelectedIndex - 1);
                    string sPlaceofSupply = bPOSColumn ? Convert.ToString(fgv.GetText(j, "PlaceofSupply")) : string.Empty;
                    // Entries must match the row's supplier code and the table's business type.
                    // B2C and RCM entries must also match the place of supply when that check is
                    // on. Unless the combo index is 9, only entries with a blank e-commerce GSTIN
                    // are kept, so index 9 is the only table that includes e-commerce entries.
                    List<Annexure1TableSummary> lstInvoice = lstTableSummary.Where(x => x.CustomerVendorCode == sCVCode && x.NRBusinessType == sBusType && ((bPlaceofSupply && (x.NRBusinessType == "B2C" || x.NRBusinessType == "RCM")) ? x.PlaceofSupply == sPlaceofSupply : true) && ((iSelectedIndex != 9) ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                    // A ticked row with no matching entries opens nothing and shows no message,
                    // unlike the HSN-wise view.
                    if (lstInvoice.Count > 0)
                    {
                        List<SummaryInvoiceWise> lstinvoicewise = lstInvoice.Select(x => new SummaryInvoiceWise()
                        {
                            GSTIN = x.GSTIN, VoucherType = x.VoucherType, DocumentNumber = x.DocumentNumber, Documentdate = x.Documentdate, DocumentType = x.DocumentType,
                            HSN = x.HSN, PlaceofSupply = x.PlaceofSupply, InvoiceValue = x.InvoiceValue, TaxableValue = x.TaxableValue, Integratedtax = x.Integratedtax,
                            Centraltax = x.Centraltax, StateUTtax = x.StateUTtax, Cess = x.Cess, ExportType = x.ExportType, PortCode = x.PortCode,
                            ShippingBillNumber = x.ShippingBillNumber, ShippingBilldate = x.ShippingBilldate, Billofentrynumber = x.Billofentrynumber, Billofentrydate = x.Billofentrydate,
                            Billofentryvalue = x.Billofentryvalue, BillNumber = x.BillNumber, Billdate = x.Billdate, OriginalDocumentNumber = x.OriginalDocumentNumber,
                            OriginalDocumentdate = x.OriginalDocumentdate, OriginalDocumenttype = x.OriginalDocumenttype, OriginalInvoicevalue = x.OriginalInvoicevalue,
                            RevisedDocumentNumber = x.RevisedDocumentNumber, RevisedDocumentdate = x.RevisedDocumentdate, RevisedDocumenttype = x.RevisedDocumenttype, RevisedInvoicevalue = x.RevisedInvoicevalue
                        }).ToList();
                        // The window gets two column sets from GetColNames, kinds 3 and 2, for the
                        // table one below the combo index, along with the mapped rows.
                        wndInvoiceWiseSummary w1 = new wndInvoiceWiseSummary("Invoice Wise Summary", objPref, GetColNames(iSelectedIndex - 1, 3, cmbTypeofReturn.SelectedIndex), GetColNames(iSelectedIndex - 1, 2, cmbTypeofReturn.SelectedIndex), lstinvoicewise);
                        w1.ShowDialog();
                        // The window is modal, so the ticks are cleared only after the user closes
                        // it.
                        ResetFGridCheckBoxCheckedRows("Selection", fgv);
                    }
                }
                if (!bCheck)
                    FMessageBox.Show("Selection is mandatory in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] ShowInvoiceWise : " + ex.Message);
            }
        }

        /// <summary>
        /// The document-wise view of the Sahaj/Sugam annexures for a normal annexure's grid: each
        /// ticked document's lines (voucher type and number) in the HSN-wise summary.
        /// </summary>
        private void ShowHSNWise(FComboBox cmbTable, FGrid fgv)
        {
            try
            {
                int iSelectedIndex = cmbTable.SelectedIndex;
                if (iSelectedIndex <= 0)
                {
                    FMessageBox.Show("Table name selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (!ChekcMultipleCheckBoxChanged(fgv, -1))
                    return;
                // The revised document number is preferred when the grid has that column, and the
                // plain document number is used otherwise. The chosen field is the header with its
                // spaces removed, the name FGridCreation bound.
                string sNumberField = fgv.ColumnNames.Contains("Revised Document Number") ? "RevisedDocumentNumber" : fgv.ColumnNames.Contains("Document Number") ? "DocumentNumber" : "";
                bool bCheck = false;
                for (int j = 0; j < fgv.GridRows; j++)
                {
                    if (!Convert.ToBoolean(fgv.GetText(j, "Selection")))
                        continue;
                    bCheck = true;
                    string sDocumentNumber = Convert.ToString(fgv.GetText(j, sNumberField));
                    // The hidden VoucherType cell is converted to an integer so it can be compared
                    // with the summary entry's numeric voucher type.
                    int VoucherType = Convert.ToInt32(fgv.GetText(j, "VoucherType"));
                    // A document is identified by voucher type and number together. The same
                    // e-commerce rule applies as in the invoice-wise view: blank GSTINs only,
                    // except for combo index 9.
                    List<Annexure1TableSummary> lstHSNTable = lstTableSummary.Where(x => x.VoucherType == VoucherType && x.DocumentNumber == sDocumentNumber && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                    if (lstHSNTable.Count > 0)
                    {
                        List<SummaryHSNWise> lstHSN = lstHSNTable.Select(x => new SummaryHSNWise()
                        {
                            DocNo = x.DocumentNumber, DocDate = x.Documentdate, HSNCode = x.HSN, Totaltaxablevalue = x.TaxableValue,
                            TotalIntegratedtax = x.Integratedtax, TotalCentraltax = x.Centraltax, TotalStateUTtax = x.StateUTtax, TotalCess = x.Cess
                        }).ToList();
                        // The HSN window gets one column set, GetColNames kind 2, and the lines of
                        // the ticked document.
                        wndHSNWise w1 = new wndHSNWise("HSN Wise Summary", objPref, GetColNames(iSelectedIndex - 1, 2, cmbTypeofReturn.SelectedIndex), lstHSN);
                        w1.ShowDialog();
                        // As in the invoice-wise view, the ticks are cleared once the modal window
                        // has closed.
                        ResetFGridCheckBoxCheckedRows("Selection", fgv);
                    }
                    else
                        FMessageBox.Show("No Invoice data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                if (!bCheck)
                    FMessageBox.Show("Selection is mandatory in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] ShowHSNWise : " + ex.Message);
            }
        }
        #endregion [Normal Annexures]
    }
}
