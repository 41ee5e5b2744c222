/*
 * Builds the grid control's child tree in code, declares its dependency properties and public
 * events, and rearranges its data: swapping a column with the last visible one, swapping two rows,
 * marking rows, filtering rows through a checkbox popup, printing, and opening the search panel.
 * Rows passed in are shifted by one before they index m_arrData, m_arrRowHeight or the selection
 * string. When RowHeaderVisible is set, column indexes into the data arrays and side lists sit one
 * higher than in Columns. The side lists for checkbox, combo, document, image, option and brush
 * entries each store a data column index, and SwapColumns rewrites those indexes so entries stay
 * with their column. Each On* method raises one event and stops any handler exception from
 * reaching the caller, and three of them log it first. The nested classes hold per-column
 * controls, indexes, positions and event data.
 */
using WelneTor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

using Focus.Common.DataStructs;
using System.ServiceModel.Channels;
using System.Windows.Media.Animation;
using Image = System.Windows.Controls.Image;
using Path = System.Windows.Shapes.Path;
using DataGrid = FControls.FGrid;
using Point = System.Windows.Point;


namespace FControls
{
        public partial class FGrid : Grid
    {
        private static double m_dMargin = 5;

        /// <summary>
        /// A change goes through OnColumnHeaderBrushChanged, which stores the new value and redraws
        /// the grid.
        /// </summary>
        public static DependencyProperty ColumnHeaderBrushProperty = DependencyProperty.Register(
                            "ColumnHeaderBrush",
                            typeof(Brush),
                            typeof(FGrid),
                            new PropertyMetadata(m_DefaultBrush, OnColumnHeaderBrushChanged)
            );

        /// <summary>
        /// A change only triggers a redraw through OnRowColorChanged, so RowColor is read at render
        /// time.
        /// </summary>
        public static DependencyProperty RowColorProperty = DependencyProperty.Register(
                            "RowColor",
                            typeof(Brush),
                            typeof(FGrid),
                            new PropertyMetadata(m_DefaultBrush, OnRowColorChanged)
            );

        /// <summary>
        /// WPF shares one default value across every instance, so all FGrid objects start out
        /// pointing at the same empty array.
        /// </summary>
        public static DependencyProperty DataSourceProperty = DependencyProperty.Register(
                            "DataSource",
                            typeof(object[]),
                            typeof(FGrid),
                            new PropertyMetadata(new object[0], OnDataSourceChanged)
            );

        /// <summary>
        /// Starts as null; each new value is handed to OnSourceChanged.
        /// </summary>
        public static DependencyProperty SourceProperty = DependencyProperty.Register(
                            "Source",
                            typeof(object),
                            typeof(FGrid),
                            new PropertyMetadata(null, OnSourceChanged)
            );

        /// <summary>
        /// Set on the first InitializeComponent call so that later calls return early instead of
        /// adding a second set of children.
        /// </summary>
        private bool _contentLoaded;
        /// <summary>
        /// These references stay null until InitializeComponent has run, so members that touch them
        /// need that call first.
        /// </summary>
        internal ScrollViewer svGrid;
        internal Grid MainGrid;
        internal ScrollViewer scrlViewerCalculate;
        internal CalculationGrid grdCalculateTotal;
        internal FMovingPanel popupSearch;
        internal Popup popUpFilter;
        internal FCheckedListBox chkFilter;
        internal Button btnAll;
        internal Button btnClosePopup;

        /// <summary>
        /// Builds two scroll viewers, one with the main cell grid and one with the totals grid,
        /// then the movable search panel and the filter popup. The popup holds the checked list
        /// plus the All and close buttons, whose click handlers are wired here. The order of the
        /// Children.Add calls sets the stacking order inside this Grid, so later children draw
        /// above earlier ones.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            svGrid = new ScrollViewer();
            MainGrid = new Grid();
            svGrid.Content = MainGrid;
            Children.Add(svGrid);

            scrlViewerCalculate = new ScrollViewer();
            grdCalculateTotal = new CalculationGrid();
            scrlViewerCalculate.Content = grdCalculateTotal;
            Children.Add(scrlViewerCalculate);

            popupSearch = new FMovingPanel();
            popupSearch.Content = new FSearchControl();
            Children.Add(popupSearch);

            popUpFilter = new Popup();
            StackPanel pnlFilter = new StackPanel();
            chkFilter = new FCheckedListBox();
            pnlFilter.Children.Add(chkFilter);
            btnAll = new Button();
            btnAll.Content = "All";
            btnAll.Click += new RoutedEventHandler(btnAll_Click);
            pnlFilter.Children.Add(btnAll);
            btnClosePopup = new Button();
            btnClosePopup.Click += new RoutedEventHandler(btnClosePopup_Click);
            pnlFilter.Children.Add(btnClosePopup);
            popUpFilter.Child = pnlFilter;
            Children.Add(popUpFilter);
        }

        /// <summary>
        /// Swaps the column at iColIndex with the last non-hidden column across row data, Columns,
        /// widths, names and every per-column side list, then redraws. iColIndex is given in
        /// Columns terms. Example with the row header shown, five columns and index 3 as the last
        /// visible one: a call with 1 swaps data columns 2 and 4 and Columns entries 1 and 3. If
        /// iColIndex already is the last visible column, the swaps leave everything in place.
        /// </summary>
        public void SwapColumns(int iColIndex)
        {
            //Getting visisble last column..From the global column list we get only visible and swap with index to swap
            int iLastVisibleColumn = -1;
            // Scans all columns and keeps the highest non-hidden index, so hidden columns after it
            // are never picked.
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].Hidden)
                    iLastVisibleColumn = i;
            }
            //Getting actual visible column index considering the row header
            if (RowHeaderVisible)
            {
                // Column 0 of each data row belongs to the row header, so both indexes move one to
                // the right in data terms.
                iLastVisibleColumn = iLastVisibleColumn + 1;
                iColIndex = iColIndex + 1;
            }
            //Swaping cell data for the rows 
            object[][] objData = new object[m_arrData.GetLength(0)][];
            for (int i = 0; i < m_arrData.GetLength(0); i++)
            {
                objData[i] = new object[2];
            }

            // Both cells of a row are copied out before either is written, so neither value is
            // overwritten before it is read.
            for (int iRow = 0; iRow < m_arrData.GetLength(0); iRow++)
            {
                objData[iRow][0] = m_arrData[iRow][iColIndex];
                objData[iRow][1] = m_arrData[iRow][iLastVisibleColumn];
            }

            for (int iRow = 0; iRow < m_arrData.GetLength(0); iRow++)
            {
                m_arrData[iRow][iColIndex] = objData[iRow][1];
                m_arrData[iRow][iLastVisibleColumn] = objData[iRow][0];
            }
            // From here on, iColumnsIndex/iLastColumnsIndex index Columns, while
            // iColIndex/iLastVisibleColumn index the data arrays and side lists. Mixing the two
            // shifts everything by one column when the row header is shown.
            int iColumnsIndex = RowHeaderVisible ? iColIndex - 1 : iColIndex;
            int iLastColumnsIndex = RowHeaderVisible ? iLastVisibleColumn - 1 : iLastVisibleColumn;

            // Both column objects are read before any RemoveAt, because removing shifts the list
            // and would change what the second index points to.
            GridColumnDetails oCol = Columns[iColumnsIndex];
            GridColumnDetails oLastCol = Columns[iLastColumnsIndex];
            // Removing and inserting at iColumnsIndex first, then at iLastColumnsIndex, keeps
            // Columns.Count the same after each pair, so iLastColumnsIndex still points at the
            // right slot. When iColumnsIndex equals iLastColumnsIndex, the same object is put back
            // in place.
            Columns.RemoveAt(iColumnsIndex);
            Columns.Insert(iColumnsIndex, oLastCol);
            Columns.RemoveAt(iLastColumnsIndex);
            Columns.Insert(iLastColumnsIndex, oCol);

            // Widths are stored as whole numbers, so a fractional column width is rounded here by
            // Convert.ToInt32.
            m_arrColumnWidth[iLastVisibleColumn] = Convert.ToInt32(oCol.Width);
            m_arrColumnWidth[iColIndex] = Convert.ToInt32(oLastCol.Width);

            //Getting all columns values of check box,options, combo type
            int[] iColIndexArray = new int[2];
            iColIndexArray[0] = iColumnsIndex;
            iColIndexArray[1] = iLastColumnsIndex;
            // One flag per control type makes each side list remap only once, even when both
            // swapped columns share a type; a second remap would swap the indexes back.
            bool blnFlag = false;
            bool arrCmb = false;
            bool arrDoc = false;
            bool arrOpt = false;
            bool arrimg = false;
            for (int indx = 0; indx < iColIndexArray.Length; indx++)
            {
                // The type is read after the swap, so it is checked at both positions and a side
                // list is remapped if either column has that type.
                GridColumnType oType = Columns[iColIndexArray[indx]].ColumnType;
                switch (oType)
                {
                    case GridColumnType.CheckBox:
                        {
                            // Inside the switch, continue moves on to the next index in the for
                            // loop, skipping this column type.
                            if (blnFlag)
                                continue;

                            // Both sets of matching entries are gathered into arrays before any
                            // index changes, so the entries moved to iLastVisibleColumn are not
                            // caught again by the second query and sent back.
                            var chkArray = (m_lstCheckboxStatus.OfType<CheckBoxControl>().Where(f => f.iColumnIndex == iColIndex)).ToArray();
                            var chkArrayL = (m_lstCheckboxStatus.OfType<CheckBoxControl>().Where(f => f.iColumnIndex == iLastVisibleColumn)).ToArray();

                            for (int indxR = 0; indxR < chkArray.Length; indxR++)
                            {
                                chkArray[indxR].iColumnIndex = iLastVisibleColumn;
                            }

                            for (int indxR = 0; indxR < chkArrayL.Length; indxR++)
                            {
                                chkArrayL[indxR].iColumnIndex = iColIndex;
                            }
                            blnFlag = true;
                            break;

                        }

                    case GridColumnType.Combobox:
                        {
                            if (arrCmb)
                                continue;

                            var cmb = (m_arrComboColumnList.OfType<StoreComboColumns>().Where(f => f.iColIndex == iColIndex)).ToArray();
                            var cmblast = (m_arrComboColumnList.OfType<StoreComboColumns>().Where(f => f.iColIndex == iLastVisibleColumn)).ToArray();

                            for (int indxColCmb = 0; indxColCmb < cmb.Length; indxColCmb++)
                            {
                                cmb[indxColCmb].iColIndex = iLastVisibleColumn;
                            }

                            for (int indxColCmb = 0; indxColCmb < cmblast.Length; indxColCmb++)
                            {
                                cmblast[indxColCmb].iColIndex = iColIndex;
                            }
                            arrCmb = true;
                            break;
                        }
                    case GridColumnType.DocumentControl:
                        {
                            if (arrDoc)
                                continue;

                            var doc = (m_arrDocumentColumnList.OfType<StoreDOcumentControls>().Where(f => f.iColindex == iColIndex)).ToArray();
                            var doclast = (m_arrDocumentColumnList.OfType<StoreDOcumentControls>().Where(f => f.iColindex == iLastVisibleColumn)).ToArray();

                            for (int indxColdoc = 0; indxColdoc < doc.Length; indxColdoc++)
                            {
                                doc[indxColdoc].iColindex = iLastVisibleColumn;
                            }

                            for (int indxColdoc = 0; indxColdoc < doclast.Length; indxColdoc++)
                            {
                                doclast[indxColdoc].iColindex = iColIndex;
                            }
                            arrDoc = true;
                            break;
                        }

                    case GridColumnType.Image:
                        {

                            if (arrimg)
                                continue;

                            var cmb = (m_arrImageColumnList.OfType<ImageText>().Where(f => f.iColIndex == iColIndex)).ToArray();
                            var cmblast = (m_arrImageColumnList.OfType<ImageText>().Where(f => f.iColIndex == iLastVisibleColumn)).ToArray();

                            for (int indxColimg = 0; indxColimg < cmb.Length; indxColimg++)
                            {
                                cmb[indxColimg].iColIndex = iLastVisibleColumn;
                            }

                            for (int indxColimg = 0; indxColimg < cmblast.Length; indxColimg++)
                            {
                                cmblast[indxColimg].iColIndex = iColIndex;
                            }
                            arrimg = true;
                            break;
                        }

                    case GridColumnType.OptionControl:
                        {
                            if (arrOpt)
                                continue;

                            var opt = (m_arrOptionColumnList.Where(f => f.iColIndex == iColIndex)).ToArray();
                            var optlast = (m_arrOptionColumnList.Where(f => f.iColIndex == iLastVisibleColumn)).ToArray();

                            for (int indxColopt = 0; indxColopt < opt.Length; indxColopt++)
                            {
                                opt[indxColopt].iColIndex = iLastVisibleColumn;

                            }

                            for (int indxColopt = 0; indxColopt < optlast.Length; indxColopt++)
                            {
                                optlast[indxColopt].iColIndex = iColIndex;

                            }
                            arrOpt = true;
                            break;
                        }
                }
            }
            //SwapBackgrounds

            var colBrushes = (m_arrBrColumns.OfType<BrushColumns>().Where(f => f.iColIndx == iColIndex)).ToArray();
            // Column and cell brushes are remapped whatever the column types are, using the same
            // gather-first, rewrite-after order as the lists above.
            var colLBrushs = (m_arrBrColumns.OfType<BrushColumns>().Where(f => f.iColIndx == iLastVisibleColumn)).ToArray();

            for (int indx = 0; indx < colBrushes.Length; indx++)
            {
                colBrushes[indx].iColIndx = iLastVisibleColumn;
            }

            for (int indx = 0; indx < colLBrushs.Length; indx++)
            {
                colLBrushs[indx].iColIndx = iColIndex;
            }
            var cellBrushes = (m_arrBrCells.OfType<BrushCells>().Where(f => f.iColIndx == iColIndex)).ToArray();
            var cellLBrushs = (m_arrBrCells.OfType<BrushCells>().Where(f => f.iColIndx == iLastVisibleColumn)).ToArray();

            for (int indx = 0; indx < cellBrushes.Length; indx++)
            {
                cellBrushes[indx].iColIndx = iLastVisibleColumn;
            }

            for (int indx = 0; indx < cellLBrushs.Length; indx++)
            {
                cellLBrushs[indx].iColIndx = iColIndex;
            }





            // Rebuilt from the new Columns order as a comma-joined list with a trailing comma,
            // using HeaderText where set and Name otherwise; with columns A and B it becomes
            // "A,B,".
            ColumnNames = String.Empty;
            //To save the column name in grid layout
            for (int i = 0; i < Columns.Count; i++)
            {
                ColumnNames = ColumnNames + (String.IsNullOrEmpty(Columns[i].HeaderText) ? Columns[i].Name : Columns[i].HeaderText) + ",";
            }

            // Unlike ColumnNames, this prefers Name and falls back to HeaderText.
            m_arrColumnName[iColIndex] = String.IsNullOrEmpty(oLastCol.Name) ? oLastCol.HeaderText : oLastCol.Name;
            m_arrColumnName[iLastVisibleColumn] = String.IsNullOrEmpty(oCol.Name) ? oCol.HeaderText : oCol.Name;

            InvalidateVisual();
        }

        /// <summary>
        /// Looks up the column by name and subtracts one when the row header is shown, because the
        /// int overload adds that one back before touching the data arrays.
        /// </summary>
        public void SwapColumns(string ColumnName)
        {
            int iColIndex = GetColumnIndex(ColumnName);
            SwapColumns(RowHeaderVisible ? iColIndex - 1 : iColIndex);
        }
        /// <summary>
        /// Swaps every cell of two rows, given without the header-row offset, and moves the
        /// selection marker to ToRow. The number of cells swapped is m_iBindingColumns when
        /// positive, otherwise Columns.Count plus one for the row header column.
        /// </summary>
        public void SwapRows(int FromRow, int ToRow)
        {
            int arrIndex = 0;
            object[][] objArray = new object[2][];
            int iCnt = 0;

            //Update Values
            iCnt = m_iBindingColumns > 0 ? m_iBindingColumns : Columns.Count + 1;
            arrIndex = 0;
            for (arrIndex = 0; arrIndex < 2; arrIndex++)
            {
                objArray[arrIndex] = new object[iCnt];
            }


            arrIndex = 0;
            for (arrIndex = 0; arrIndex < iCnt; arrIndex++)
            {
                // Both rows are copied into objArray before either is written, so the swap keeps
                // both original rows.
                objArray[0][arrIndex] = m_arrData[FromRow + 1][arrIndex];
                objArray[1][arrIndex] = m_arrData[ToRow + 1][arrIndex];
            }
            arrIndex = 0;
            for (arrIndex = 0; arrIndex < iCnt; arrIndex++)
            {
                m_arrData[FromRow + 1][arrIndex] = objArray[1][arrIndex];
                m_arrData[ToRow + 1][arrIndex] = objArray[0][arrIndex];
            }

            
            // Rows in the selection string are written as SEPARATOR followed by the row number,
            // which is offset by one like the data rows.
            if (m_blnHighlightSelectedRow && m_strSelectedRow.IndexOf(FConvert.SEPARATOR + string.Concat(FromRow + 1)) > -1)
            {
                m_strSelectedRow = FConvert.SEPARATOR + string.Concat(ToRow + 1) + FConvert.SEPARATOR;
            }
            // Whatever the branch above did, the selection string ends as SEPARATOR plus ToRow+1;
            // swapping rows 2 and 5 leaves it pointing at data row 6.
            m_strSelectedRow = FConvert.SEPARATOR + string.Concat(ToRow + 1);
            InvalidateVisual();
            
        }
        /// <summary>
        /// Replaces the whole marked set with the given indexes rather than adding to it, then
        /// redraws.
        /// </summary>
        public void MarkRows(int[] RowIndex)
        {
            this.m_lstMarkRows.Clear();
            for (int i = 0; i < RowIndex.Length; i++)
            {
                this.m_lstMarkRows.Add(RowIndex[i]);
            }
            InvalidateVisual();
        }
        /// <summary>
        /// Removes each given index from the marked set and redraws; a null array returns at once
        /// with no redraw, and indexes not marked are passed over.
        /// </summary>
        public void UnMarkRows(int[] RowIndex)
        {
            if (RowIndex == null) return;
            for (int i = 0; i < RowIndex.Length; i++)
            {
                this.m_lstMarkRows.Remove(RowIndex[i]);
            }
            InvalidateVisual();
        }

        public event KeyDownEventHandler CellKeyDown;
        public event CellLeaveEventHandler CellLeave;
        public event CalcTotalEventHandler CalculateTotal;
        public event CellEnterEventHandler CellEnter;
        public event ForcedCellEnterEventHandler ForcedCellEnter; public event DoubleClickEventHandler DoubleClick;
        public event RowDeleteEventHandler RowDeleting;
        public event RowDeleteEventHandler RowDeleted;
        public event RowFillingEventHandler RowFilling;
        public event PopupDeleteEventHandler PopupDeleting;
        public event RowInsertEventHandler RowInserted;
        public event MasterEditEventHandler EditingMaster;
        public event MasterOpenReportEventHandler MasterReportOpening;
        public event ClickEventHandler Click;
        public event ContextMenuEventHandler ContextMenuClick;
        public event RowSelectionChangedEventHandler RowSelectionChanged;
        public event CheckedChangedEventHandler CheckedChanged;
        public event RightClickEventHandler RightClick;
        /// <summary>
        /// All On* raisers follow this pattern: nothing happens without subscribers, and an
        /// exception thrown by a handler is caught so the grid's own code goes on. This one and the
        /// next ones discard the exception without a trace.
        /// </summary>
        public void OnRightClick(RightClickEventArgs e)
        {
            if (RightClick != null)
            {
                try
                {
                    RightClick(this, e);
                }
                catch (Exception) { }
            }

        }
        public void OnCheckedChanged(CheckedChangedEventArgs e)
        {
            if (CheckedChanged != null)
            {
                try
                {
                    CheckedChanged(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnRowSelectionChanged(RowSelectionChangedEventArgs e)
        {
            if (RowSelectionChanged != null)
            {
                try
                {
                    RowSelectionChanged(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnContextMenuClick(ContextMenuEventArgs e)
        {
            if (ContextMenuClick != null)
            {
                try
                {
                    ContextMenuClick(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnRowDeleting(RowDeletingEventArgs e)
        {
            if (RowDeleting != null)
            {
                try
                {
                    RowDeleting(this, e);
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// RowFilling is raised with the same argument type as the delete events.
        /// </summary>
        public void OnRowFilling(RowDeletingEventArgs e)
        {
            if (RowFilling != null)
            {
                try
                {
                    RowFilling(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnPopupDeleting(ClickEventArgs e)
        {
            if (PopupDeleting != null)
            {
                try
                {
                    PopupDeleting(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnRowDeleted(RowDeletingEventArgs e)
        {
            if (RowDeleted != null)
            {
                try
                {
                    RowDeleted(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnRowInserted(RowInsertEventArgs e)
        {
            if (RowInserted != null)
            {
                try
                {
                    RowInserted(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnEditingMaster(MasterEditEventArgs e)
        {
            if (EditingMaster != null)
            {
                try
                {
                    EditingMaster(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnClick(ClickEventArgs e)
        {
            if (Click != null)
            {
                try
                {
                    Click(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnCellKeyDown(KeyDownEventArgs e)
        {
            if (CellKeyDown != null)
            {
                try
                {
                    CellKeyDown(this, e);
                }
                catch (Exception) { }
            }
        }
        public void OnDoubleClick(DoubleClickEventArgs e)
        {
            if (DoubleClick != null)
            {
                try
                {
                    DoubleClick(this, e);
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// From here on the raisers write the exception message to General.TraceError instead of
        /// dropping it silently.
        /// </summary>
        public void OnCellLeave(CellLeaveEventArgs e)
        {
            if (CellLeave != null)
            {
                try
                {
                    CellLeave(this, e);
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
            }
        }
        public void OnCalcTotal(CalcTotalEventArgs e)
        {
            if (CalculateTotal != null)
            {
                try
                {
                    CalculateTotal(this, e);
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
            }
        }
        /// <summary>
        /// Raises CellEnter and then sets whether the current editing control is enabled from
        /// m_bCellReadOnly. Because this runs after the handlers, a change they make to that flag
        /// applies to this cell. With no subscribers, or if a handler throws, the control's enabled
        /// state is left as it was.
        /// </summary>
        public void OnCellEnter(CellEnterEventArgs e)
        {
            if (CellEnter != null)
            {
                try
                {
                    CellEnter(this, e);

                    if (m_objStoreControls.CurrentControl != null)
                    {
                        if (m_bCellReadOnly)
                        {
                            m_objStoreControls.CurrentControl.IsEnabled = false;

                        }
                        else
                        {
                            m_objStoreControls.CurrentControl.IsEnabled = true;

                        }
                    }
                }
                catch (Exception ex)
                {
                    General.TraceError(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// The new brush is not copied anywhere; the redraw picks up RowColor on the next render.
        /// </summary>
        public static void OnRowColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FGrid ctrl = (FGrid)sender;
            ctrl.InvalidateVisual();
        }
        /// <summary>
        /// Writes the new value back through ColumnHeaderBrush and then redraws; a value that is
        /// not a Brush becomes null.
        /// </summary>
        public static void OnColumnHeaderBrushChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FGrid ctrl = (FGrid)sender;
            ctrl.ColumnHeaderBrush = e.NewValue as Brush;
            ctrl.InvalidateVisual();
        }
        /// <summary>
        /// Only Output.Printer does anything; any other value falls through the default branch with
        /// no effect. Exceptions while printing are logged, not rethrown.
        /// </summary>
        public void ExportGrid(Output outputType)
        {
            try
            {
                switch (outputType)
                {
                    case Output.Printer:
                        PrintDialog printDialog = new PrintDialog();
                        bool? print = printDialog.ShowDialog();

                        // ShowDialog returns a nullable bool, and only an explicit true (the user
                        // confirmed) prints; false or null skips it.
                        if (print == true)
                        {
                            FGridPaginator p = new FGridPaginator();
                            p.Grid = this;
                            // The paginator gets the printable area chosen in the dialog as its
                            // page size and reads the cells from this grid; the print job is named
                            // "FGrid".
                            p.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                            printDialog.PrintDocument(p, "FGrid");
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }

        }
        /// <summary>
        /// Applies the filter popup: each unchecked value hides all rows whose text in the current
        /// column equals it, and every other row gets its normal height back. Example: with "A"
        /// unchecked and row 2 holding "A", m_lstHideRows gets 3 and m_arrRowHeight[3] becomes 0.
        /// </summary>
        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            List<string> lstUncheckedRows = new List<string>();
            // Items and Children are matched by position, so the i-th checkbox stands for the i-th
            // item string.
            for (i = 0; i < chkFilter.Items.Count; i++)
            {
                if ((chkFilter.Children[i] as CheckBox).IsChecked == false)
                {
                    lstUncheckedRows.Add(chkFilter.Items[i] as string);
                }
            }
            m_lstHideRows = new List<int>();
            // Only rows before GetLastEditRowIndex are visited, so rows from that index onward
            // keep their current height.
            int rowIndex = GetLastEditRowIndex();
            for (i = 0; i < rowIndex; i++)
            {
                // Every visited row is reset to the default height first, so rows hidden by an
                // earlier filter reappear unless they match again.
                m_arrRowHeight[i + 1] = RowHeight;
                for (int j = 0; j < lstUncheckedRows.Count; j++)
                {
                    // The current column index is reduced by one before GetText is called.
                    if (lstUncheckedRows[j] == Convert.ToString(GetText(i, m_objGridIndex.iCuurentColIndex - 1)))
                    {
                        // Stored with the one-row offset used by m_arrRowHeight, not as the row
                        // number passed to GetText.
                        m_lstHideRows.Add(i + 1);
                        m_arrRowHeight[i + 1] = 0;
                    }
                }
            }

            popUpFilter.IsOpen = false;
            InvalidateVisual();
        }
        /// <summary>
        /// Toggles all filter checkboxes, with the button's caption acting as the state: "All"
        /// checks every box and switches the caption to "Unselect"; any other caption unchecks
        /// every box and restores "All".
        /// </summary>
        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            if (btnAll.Content.ToString() == "All")
            {
                for (int i = 0; i < chkFilter.Items.Count; i++)
                {
                    (chkFilter.Children[i] as CheckBox).IsChecked = true;
                }
                btnAll.Content = "Unselect";
            }
            else
            {
                for (int i = 0; i < chkFilter.Items.Count; i++)
                {
                    (chkFilter.Children[i] as CheckBox).IsChecked = false;
                }
                btnAll.Content = "All";
            }
        }
        /// <summary>
        /// Does nothing unless CellSelection is on; otherwise it shows the search panel, clears the
        /// previous query and result text, and puts focus in the search box.
        /// </summary>
        public void DisplaySearch()
        {
            if (CellSelection)
            {
                this.popupSearch.Visibility = Visibility.Visible;
                m_frmSearchControl.txtSearch.Text = string.Empty;
                m_frmSearchControl.lblResult.Content = string.Empty;
                m_frmSearchControl.txtSearch.Focus();
            }
        }

        [Serializable]
        protected class StoreFTextBoxControl
        {
            /// <summary>
            /// Data column index of the text box, in the same index space as the other side lists.
            /// </summary>
            public int iColIndex;
            public FTextBox objfTextBox;
        }

        [Serializable]
        protected class StoreFPasswordBoxControl
        {
            public int iColIndex;
            public FPasswordBox objfPasswordBox;
        }

        [Serializable]
        public class DateTimePickerData
        {
            public int iDate;
            public string strDate;
            public int iColIndex;
            /// <summary>
            /// The parameterless constructor leaves iDate at 0 and both strings null.
            /// </summary>
            public DateTimePickerData()
            {
            }
            /// <summary>
            /// Copies the three fields into a new object; the string is shared, which does no harm
            /// since strings cannot change.
            /// </summary>
            public DateTimePickerData(DateTimePickerData obj)
            {
                iDate = obj.iDate;
                strDate = obj.strDate;
                iColIndex = obj.iColIndex;
            }
        }

        [Serializable]
        public class TimePickerData
        {
            public int iTime;
            public string strTime;
            public int iColIndex;
        }

        [Serializable]
        protected class ImageText
        {
            public object objImageFile;
            public object objValue;
            public int iColIndex;
        }

        [Serializable]
        protected class CheckBoxControl
        {
            /// <summary>
            /// iColumnIndex is the data column index that SwapColumns rewrites so the checkbox
            /// states follow their column.
            /// </summary>
            public object[] arrControlPosition;
            public bool[] IsChecked;
            public int iColumnIndex;
        }

        [Serializable]
        protected class TreeIndex
        {
            /// <summary>
            /// Row indexes held by one tree node, with its parent row, depth level and expanded or
            /// checked state.
            /// </summary>
            public int[] iRowIndex;
            public int iParentRowIndex;
            public int iHeirarchyIndex;
            public bool IsExpanded;
            public double EndLocation;
            public bool IsChecked;
            public int GridRowIndex;
            public int iPrimaryId;
        }

        /// <summary>
        /// Background brush for a whole column; iColIndx is in data column terms and is remapped by
        /// SwapColumns.
        /// </summary>
        private class BrushColumns
        {
            public Brush brColumn;
            public int iColIndx;
        }

        protected class BrushRows
        {
            public Brush brRows;
            public int iRowIndx;
        }

        /// <summary>
        /// Background brush for one cell; only iColIndx is changed when columns are swapped,
        /// iRowIndx stays as it is.
        /// </summary>
        private class BrushCells
        {
            public Brush brcells;
            public int iRowIndx;
            public int iColIndx;
        }

        [Serializable]
        public class OptionData
        {
            public FOptionControl CtrlOption;
            public object objPrimaryMember;
            public string strDisplayMember;
            public string DisplayPropertyName;
            /// <summary>
            /// objPrimaryMember starts as a boxed int 0 rather than null, so reading it before
            /// assignment gives 0.
            /// </summary>
            public OptionData()
            {
                objPrimaryMember = 0;
            }
            /// <summary>
            /// Field-by-field copy; CtrlOption and objPrimaryMember still refer to the same objects
            /// as the source.
            /// </summary>
            public OptionData(OptionData obj)
            {
                objPrimaryMember = obj.objPrimaryMember;
                CtrlOption = obj.CtrlOption;
                strDisplayMember = obj.strDisplayMember;
                DisplayPropertyName = obj.DisplayPropertyName;
            }
        }

        [Serializable]
        public class ComboData
        {
            public ComboBox CmbControl;
            public object objValueMember;
            public string strDisplayMember;
            public ComboData()
            {
            }
            /// <summary>
            /// The copy shares the source's ComboBox and value object instead of creating new ones.
            /// </summary>
            public ComboData(ComboData obj)
            {
                CmbControl = obj.CmbControl;
                objValueMember = obj.objValueMember;
                strDisplayMember = obj.strDisplayMember;
            }
        }

        /// <summary>
        /// The document control for a data column; iColindex is remapped by SwapColumns.
        /// </summary>
        private class StoreDOcumentControls
        {
            public FDocumentControl docControl;
            public int iColindex;
        }

        private class StoreOptionControls
        {
            public FOptionControl optControl;
            public int iColIndex;
            public string DisplayPropertyName;
        }

        /// <summary>
        /// Combo box for a data column; iColIndex is remapped by SwapColumns.
        /// </summary>
        private class StoreComboColumns
        {
            public ComboBox cmb;
            public int iColIndex;
        }

        /// <summary>
        /// CurrentControl is the editing control that OnCellEnter enables or disables from the
        /// read-only flag.
        /// </summary>
        public class StoreControls
        {
            public UIElement PrevousControl;
            public UIElement CurrentControl;
        }

        /// <summary>
        /// Previous and current cell position; the filter popup uses iCuurentColIndex, less one, to
        /// pick the column it compares.
        /// </summary>
        protected class StoreGridIndex
        {
            public int iPrevRowIndex;
            public int iCurrentRowIndex;
            public int iPrevColIndex;
            public int iCuurentColIndex;
        }

        /// <summary>
        /// Current, previous and in-progress pointer coordinates, in the grid's coordinate space.
        /// </summary>
        protected class StrorePosition
        {
            public double dblCurrnetXLocation;
            public double dblCurrnetYLocation;
            public double dblPeviousXLocation;
            public double dblPreviousYLocation;
            public double dMovingXlocation;
            public double dMovingYLocation;
        }

        /// <summary>
        /// Carries the row and column of a right click; both are set once in the constructor and
        /// exposed read-only.
        /// </summary>
        public class RightClickEventArgs : EventArgs
        {
            /// <summary>
            /// The -1 defaults are always replaced, because the only constructor assigns both
            /// fields.
            /// </summary>
            private int iGRid = -1;
            private int iGCid = -1;
            public RightClickEventArgs(int iRowId, int iColid)
            {
                iGRid = iRowId;
                iGCid = iColid;
            }
            public int RowIndex
            {
                get { return iGRid; }
            }
            public int ColumnIndex
            {
                get { return iGCid; }
            }
        }

        public partial class CheckedChangedEventArgs : EventArgs
        {
            private bool bChecked;
        }
    }

    
}
