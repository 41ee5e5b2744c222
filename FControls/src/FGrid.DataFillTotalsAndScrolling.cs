/*
 * Fills and maintains the grid's cell store `m_arrData`, where data rows run from 1 to GridRows
 * and row 0 is outside every total and search loop. It sizes that store and auto-builds columns
 * from an object source or an array source, and seeds editor-backed cells (combo, option,
 * document, date and time pickers) with fresh data objects. It uses `m_arrMapping`, which
 * MappingColumn builds, to match source fields to grid columns. Column totals are written to
 * `grdCalculateTotal`, whose scroll viewer is kept in step with `svGrid` through the running
 * offsets `m_dScrHorz` and `m_dScrVert`. It also handles tree-row check cascades, drag selection
 * with `m_rectGotFocus`, arrow-key movement, text search and key filtering for FTextBox editors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Markup;
using Focus.Common.DataStructs;
using System.Windows.Shapes;
using System.Windows.Automation;
using System.ServiceModel;
using FControls;
using FocusWpfControls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using Microsoft.Win32;
using Transitionals;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>
    public partial class FGrid : Grid
    {
        /// <summary>
        /// Function for Filling Class to Array
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="f"></param>
        /// <param name="iArrayColLength"></param>
        /// <param name="iArrayRowLength"></param>
        private void FillControlClassToArray(object[] obj, ClassFieldInfo[] f, int iArrayColLength, int iArrayRowLength)
        {
            // With field info from an object source, a stored editor column is seeded only when
            // some field maps to it through `m_arrMapping`. Without field info, it is seeded when
            // its index lies in 0..iArrayColLength-1, for iArrayRowLength rows.
            if (f != null)
            {
                // For each combo column, the inner loop only tests whether any field maps to it.
                // The break after the first match stops a column from being seeded twice when
                // several fields share its index.
                foreach (StoreComboColumns objStoreCombo in m_arrComboColumnList)
                {
                    for (int iCount = 0; iCount < f.Length; iCount++)
                    {
                        if (objStoreCombo.iColIndex == m_arrMapping[iCount])
                        {
                            // Each pass creates one new ComboData and writes it to both row 0 and
                            // data row iInnerCount+1. `m_arrData` therefore needs at least
                            // obj.Length+1 rows, or the write throws.
                            for (int iInnerCount = 0; iInnerCount < obj.Length; iInnerCount++)
                            {
                                ComboData dataCombo = new ComboData();
                                // Only the instance made on the first pass carries the combo
                                // control. Every other data row gets a ComboData with no control
                                // set.
                                if (iInnerCount == 0)
                                    dataCombo.CmbControl = objStoreCombo.cmb;
                                m_arrData[0][objStoreCombo.iColIndex] = dataCombo;
                                m_arrData[iInnerCount + 1][objStoreCombo.iColIndex] = dataCombo;
                            }
                            break;
                        }
                    }
                }
                // Option columns follow the same scheme as combo columns. The first instance also
                // copies the display property name that the option control uses.
                foreach (StoreOptionControls objStoreComboOptions in m_arrOptionColumnList)
                {
                    for (int iCount = 0; iCount < f.Length; iCount++)
                    {
                        if (objStoreComboOptions.iColIndex == m_arrMapping[iCount])
                        {
                            for (int iInnerCount = 0; iInnerCount < obj.Length; iInnerCount++)
                            {
                                OptionData dataOption = new OptionData();
                                if (iInnerCount == 0)
                                {
                                    dataOption.CtrlOption = objStoreComboOptions.optControl;
                                    dataOption.DisplayPropertyName = objStoreComboOptions.DisplayPropertyName;
                                }
                                m_arrData[0][objStoreComboOptions.iColIndex] = dataOption;
                                m_arrData[iInnerCount + 1][objStoreComboOptions.iColIndex] = dataOption;
                            }
                            break;
                        }
                    }
                }
                // Document columns get a blank DocumentData per row with nothing copied from the
                // stored column. Note that the stored index field here is spelled iColindex.
                foreach (StoreDOcumentControls objDocCols in m_arrDocumentColumnList)
                {
                    for (int iCount = 0; iCount < f.Length; iCount++)
                    {
                        if (objDocCols.iColindex == m_arrMapping[iCount])
                        {
                            for (int iInnerCount = 0; iInnerCount < obj.Length; iInnerCount++)
                            {
                                Focus.Common.DataStructs.DocumentData objDoc = new Focus.Common.DataStructs.DocumentData();
                                m_arrData[0][objDocCols.iColindex] = objDoc;
                                m_arrData[iInnerCount + 1][objDocCols.iColindex] = objDoc;
                            }
                            break;
                        }
                    }
                }
                //datetimepicker
                foreach (DateTimePickerData dttimepicker in m_arrDateTimePicker)
                {
                    // Date-time and time picker columns receive a new empty picker data object per
                    // row. A picker cell never shares an instance with another data row.
                    for (int iCount = 0; iCount < f.Length; iCount++)
                    {
                        if (dttimepicker.iColIndex == m_arrMapping[iCount])
                        {
                            for (int iInnerCount = 0; iInnerCount < obj.Length; iInnerCount++)
                            {
                                DateTimePickerData objNewDatePicker = new DateTimePickerData();
                                m_arrData[0][dttimepicker.iColIndex] = objNewDatePicker;
                                m_arrData[iInnerCount + 1][dttimepicker.iColIndex] = objNewDatePicker;
                            }
                            break;
                        }
                    }
                }
                //timepicker
                foreach (TimePickerData tmepckr in m_arrTimePicker)
                {
                    for (int iCount = 0; iCount < f.Length; iCount++)
                    {
                        if (tmepckr.iColIndex == m_arrMapping[iCount])
                        {
                            for (int iInnerCount = 0; iInnerCount < obj.Length; iInnerCount++)
                            {
                                TimePickerData objNewTimePicker = new TimePickerData();
                                m_arrData[0][tmepckr.iColIndex] = objNewTimePicker;
                                m_arrData[iInnerCount + 1][tmepckr.iColIndex] = objNewTimePicker;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // This array-source branch runs the same seeding in a different order: pickers,
                // then documents, combos and options. A stored index of iArrayColLength or more
                // matches no iCount and is left unseeded.
                foreach (DateTimePickerData dttimepicker in m_arrDateTimePicker)
                {
                    for (int iCount = 0; iCount < iArrayColLength; iCount++)
                    {
                        if (dttimepicker.iColIndex == iCount)
                        {
                            // Rows here are counted by iArrayRowLength rather than by a source
                            // array length. This matters when the grid was padded to a fixed row
                            // count.
                            for (int iInnerCount = 0; iInnerCount < iArrayRowLength; iInnerCount++)
                            {
                                DateTimePickerData objNewDatePicker = new DateTimePickerData();
                                m_arrData[0][dttimepicker.iColIndex] = objNewDatePicker;
                                m_arrData[iInnerCount + 1][dttimepicker.iColIndex] = objNewDatePicker;
                            }
                            break;
                        }
                    }
                }
                //timepicker
                foreach (TimePickerData tmepckr in m_arrTimePicker)
                {
                    for (int iCount = 0; iCount < iArrayColLength; iCount++)
                    {
                        if (tmepckr.iColIndex == iCount)
                        {
                            for (int iInnerCount = 0; iInnerCount < iArrayRowLength; iInnerCount++)
                            {
                                TimePickerData objNewTimePicker = new TimePickerData();
                                m_arrData[0][tmepckr.iColIndex] = objNewTimePicker;
                                m_arrData[iInnerCount + 1][tmepckr.iColIndex] = objNewTimePicker;
                            }
                            break;
                        }
                    }
                }
                foreach (StoreDOcumentControls objDocCols in m_arrDocumentColumnList)
                {
                    for (int iCount = 0; iCount < iArrayColLength; iCount++)
                    {
                        if (objDocCols.iColindex == iCount)
                        {
                            for (int iInnerCount = 0; iInnerCount < iArrayRowLength; iInnerCount++)
                            {
                                Focus.Common.DataStructs.DocumentData objDoc = new Focus.Common.DataStructs.DocumentData();
                                m_arrData[0][objDocCols.iColindex] = objDoc;
                                m_arrData[iInnerCount + 1][objDocCols.iColindex] = objDoc;
                            }
                            break;
                        }
                    }
                }
                foreach (StoreComboColumns objStoreCombo in m_arrComboColumnList)
                {
                    for (int iCount = 0; iCount < iArrayColLength; iCount++)
                    {
                        if (objStoreCombo.iColIndex == iCount)
                        {
                            for (int iInnerCount = 0; iInnerCount < iArrayRowLength; iInnerCount++)
                            {
                                ComboData dataCombo = new ComboData();
                                if (iInnerCount == 0)
                                    dataCombo.CmbControl = objStoreCombo.cmb;
                                m_arrData[0][objStoreCombo.iColIndex] = dataCombo;
                                m_arrData[iInnerCount + 1][objStoreCombo.iColIndex] = dataCombo;
                            }
                            break;
                        }
                    }
                }
                foreach (StoreOptionControls objStoreComboOptions in m_arrOptionColumnList)
                {
                    for (int iCount = 0; iCount < iArrayColLength; iCount++)
                    {
                        if (objStoreComboOptions.iColIndex == iCount)
                        {
                            for (int iInnerCount = 0; iInnerCount < iArrayRowLength; iInnerCount++)
                            {
                                OptionData dataOption = new OptionData();
                                if (iInnerCount == 0)
                                {
                                    dataOption.CtrlOption = objStoreComboOptions.optControl;
                                    dataOption.DisplayPropertyName = objStoreComboOptions.DisplayPropertyName;
                                }
                                m_arrData[0][objStoreComboOptions.iColIndex] = dataOption;
                                m_arrData[iInnerCount + 1][objStoreComboOptions.iColIndex] = dataOption;
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fill array with datasource
        /// </summary>
        private void FillDataStructure()
        {
            int iColCount = 0;
            // The object source is tested first. When both sources are set, the array source is
            // ignored; when neither is set, GridRows and Columns stay as they were.
            if (m_objDataSource != null)
            {
                // An empty object source logs a trace and clears the grid to zero rows. It returns
                // before any column is created.
                if (m_objDataSource.Length == 0)
                {
                    General.TraceError("DataSource is null..");
                    GridRows = 0;
                    return;
                }

                // Field info comes from element 0 only, so every element is treated as having the
                // first element's fields. `m_objSetObject` keeps that first element.
                ClassFieldInfo[] f = generalMethods.GetEnumarateClass(m_objDataSource[0]);
                m_objSetObject = m_objDataSource[0];
                // Columns are generated only when none exist, so predefined columns are never
                // replaced. Each field becomes a 150-wide, unfrozen, sortable column whose header,
                // name and data property all equal the field name.
                if (Columns.Count <= 0)
                {
                    for (iColCount = 0; iColCount < f.Length; iColCount++)
                    {
                        GridColumnDetails GridCol = new GridColumnDetails();
                        GridCol.HeaderText = f[iColCount].fldName;
                        GridCol.Width = 150;
                        GridCol.Frozen = false;
                        GridCol.DataPropertyname = f[iColCount].fldName;
                        GridCol.Name = f[iColCount].fldName;
                        GridCol.Sort = true;
                        Columns.Add(GridCol);
                    }
                }

                // A fixed row count only raises the row count, never lowers it. For example, a
                // fixed count of 20 with 5 source items gives 20 rows, and a fixed count of 3 with
                // 5 items gives 5.
                if (m_iFixedGridRows == 0)
                    GridRows = m_objDataSource.Length;
                else
                    GridRows = (m_iFixedGridRows > m_objDataSource.Length) ? m_iFixedGridRows : m_objDataSource.Length;
            }
            else if (m_arrDataSorce != null)
            {
                // An empty array source sets zero rows without logging. It also returns before
                // touching the columns.
                if (m_arrDataSorce.Length == 0)
                {
                    GridRows = 0;
                    return;
                }
                // The column count is taken from the first row array, so later rows are assumed to
                // be at least that long.
                int iColLen = m_arrDataSorce[0].Length;

                // Generated array columns have empty headers and no property name. They find their
                // data through ArrayIndex, the column's position in the row array.
                if (Columns.Count <= 0)
                    for (iColCount = 0; iColCount < iColLen; iColCount++)
                    {
                        GridColumnDetails GridCol = new GridColumnDetails();
                        GridCol.HeaderText = "";
                        GridCol.Width = 150;
                        GridCol.Frozen = false;
                        GridCol.ArrayIndex = iColCount;
                        GridCol.Sort = true;
                        Columns.Add(GridCol);
                    }

                if (m_iFixedGridRows == 0)
                    GridRows = m_arrDataSorce.GetLength(0);
                else
                    GridRows = (m_iFixedGridRows > m_arrDataSorce.GetLength(0)) ? m_iFixedGridRows : m_arrDataSorce.GetLength(0);
            }

        }
        /// <summary>
        /// Collects descendants of tree rows into iExpandOrCollapse by one forward scan of
        /// `m_lstTreeIndex` starting at iRow. An entry is taken when its parent index is already in
        /// the list; its GridRowIndex and its child indexes are then added without duplicates.
        /// Because the scan never goes back, a descendant is found only if it appears after the
        /// entry that put its parent in the list.
        /// </summary>
        private void FillListForExpandOrCollapse(int iRow, ref List<int> iExpandOrCollapse)
        {
            for (int iCount = iRow; iCount < m_lstTreeIndex.Count; iCount++)
            {
                if (iExpandOrCollapse.Contains(m_lstTreeIndex[iCount].iParentRowIndex))
                {
                    if (!iExpandOrCollapse.Contains(m_lstTreeIndex[iCount].GridRowIndex))
                    {
                        iExpandOrCollapse.Add(m_lstTreeIndex[iCount].GridRowIndex);
                    }

                    // An entry reached here must have a non-null iRowIndex array, because its
                    // Length is read with no check.
                    for (int iInnerCount = 0; iInnerCount < m_lstTreeIndex[iCount].iRowIndex.Length; iInnerCount++)
                    {
                        if (!iExpandOrCollapse.Contains(m_lstTreeIndex[iCount].iRowIndex[iInnerCount]))
                        {
                            iExpandOrCollapse.Add(m_lstTreeIndex[iCount].iRowIndex[iInnerCount]);
                        }
                    }
                }
            }
        }
        private void AddNumericTotal()
        {
            try
            {
                for (int iColCount = 0; iColCount < m_iGrColumns; iColCount++)
                {
                    // With the row header visible, grid column 0 is the header and has no Columns
                    // entry. Grid column n then maps to Columns[n-1].
                    if (RowHeaderVisible && iColCount == 0)
                        continue;

                    double iValue = 0;
                    if (Columns[(RowHeaderVisible) ? iColCount - 1 : iColCount].ShowTotal)
                    {
                        for (int iRowCount = 1; iRowCount <= GridRows; iRowCount++)
                        {
                            if (RowHeaderVisible)
                            {
                                // With the header visible, the CalcTotal event is raised only for
                                // non-empty cells. Without the header it is raised for every row.
                                // In both cases the event carries a zero-based row and the Columns
                                // index.
                                if (IsNotNullOrEmpty(m_arrData[iRowCount][iColCount]))
                                {
                                    CalcTotalEventArgs objEvent = new CalcTotalEventArgs((iRowCount - 1), iColCount - 1, "");
                                    OnCalcTotal(objEvent);
                                    // A handler can set Calculate to false to leave a row out of
                                    // the total. For example, the values "10", "" and "2.5" give
                                    // 12.5, or 10 if the handler rejects the third row.
                                    if (IsNotNullOrEmpty(m_arrData[iRowCount][iColCount]) && objEvent.Calculate)
                                        iValue = iValue + Convert.ToDouble(m_arrData[iRowCount][iColCount]);
                                }
                            }
                            else
                            {
                                CalcTotalEventArgs objEvent = new CalcTotalEventArgs((iRowCount - 1), iColCount, "");
                                OnCalcTotal(objEvent);
                                if (IsNotNullOrEmpty(m_arrData[iRowCount][iColCount]) && objEvent.Calculate)
                                    iValue = iValue + Convert.ToDouble(m_arrData[iRowCount][iColCount]);
                            }
                        }
                    }
                    // Totals are stored by grid column index, including the header offset, not by
                    // Columns index.
                    grdCalculateTotal.dblStoreNumericValue[iColCount].Tag = iValue;
                }
            }
            catch (Exception objException)
            {
                General.TraceError(objException.Message);
            }
        }
        /// <summary>
        /// Recomputes one column's total after an edit. iCol is a grid column index. Unlike
        /// AddNumericTotal, this method raises no CalcTotal event, so every non-empty cell is
        /// summed. When ShowTotal is false, the stored total is left unchanged.
        /// </summary>
        private void CalcTotal(int iCol)
        {
            try
            {
                // The index is shifted down to address Columns, then shifted back up before
                // storing. For example, with the header visible, iCol 4 checks Columns[3], reads
                // data column 4 and stores the total in slot 4.
                if (RowHeaderVisible)
                    iCol--;
                double iValue = 0;

                if (Columns[iCol].ShowTotal)
                {
                    // Data rows run from 1 to GridRows inclusive, as in AddNumericTotal.
                    for (int iRowCount = 1; iRowCount <= GridRows; iRowCount++)
                    {
                        if (IsNotNullOrEmpty(m_arrData[iRowCount][(RowHeaderVisible) ? iCol + 1 : iCol]))
                        {
                            if (!RowHeaderVisible)
                                iValue = iValue + Convert.ToDouble(m_arrData[iRowCount][iCol]);
                            else
                                iValue = iValue + Convert.ToDouble(m_arrData[iRowCount][iCol + 1]);
                        }
                    }
                    iCol = (RowHeaderVisible) ? iCol + 1 : iCol;
                    grdCalculateTotal.dblStoreNumericValue[iCol].Tag = iValue;
                    // The grid redraws only when a total was recomputed.
                    this.InvalidateVisual();
                }
            }
            catch (Exception objException) { General.TraceError(objException.Message); }

        }

        /// <summary>
        /// A click in the totals strip hides the cell selection rectangle and records the hide in
        /// `m_bScrolled`.
        /// </summary>
        private void scrlViewerCalculate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_rectGotFocus.Visibility == Visibility.Visible)
            {
                m_rectGotFocus.Visibility = Visibility.Hidden;
                m_bScrolled = true;
            }
        }

        /// <summary>
        /// Scrolling the totals strip drags the main grid to the same horizontal offset. This
        /// happens only while the totals strip is shown.
        /// </summary>
        private void scrlViewerCalculate_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (m_bShowCalculateGrid)
                svGrid.ScrollToHorizontalOffset(e.HorizontalOffset);
        }

        /// <summary>
        /// Tracks the main grid's scroll position as running sums of the deltas in `m_dScrHorz` and
        /// `m_dScrVert`. These sums equal the real offsets only if every change passes through
        /// here. The handler mirrors horizontal movement onto the totals strip and saves the text
        /// of an open editor into its cell.
        /// </summary>
        private void svGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // ScrollChanged bubbles up from nested scroll viewers as well. An exact type test
                // keeps only events whose source is precisely a ScrollViewer, so subclasses are
                // ignored too.
                if ((e.Source as UIElement).GetType() != typeof(ScrollViewer))
                {
                    return;
                }
                // While this flag is set, deltas are not added to the running offsets. The totals
                // strip is simply re-aligned to the stored offset, and the event is marked
                // handled.
                if (m_blnDoNotAddHorizontalScroll)
                {
                    if (m_bShowCalculateGrid)
                    {
                        grdCalculateTotal.dHorizontalSize = m_dScrHorz;

                        scrlViewerCalculate.ScrollToHorizontalOffset(m_dScrHorz);
                        // At offset 0 the totals grid is redrawn explicitly as well as scrolled.
                        if (m_dScrHorz == 0)
                            grdCalculateTotal.InvalidateVisual();
                    }
                    e.Handled = true;
                    return;
                }

                m_dScrHorz = m_dScrHorz + e.HorizontalChange;
                m_dScrVert = m_dScrVert + e.VerticalChange;
                if (m_bShowCalculateGrid && e.HorizontalChange != 0)
                {
                    grdCalculateTotal.dHorizontalSize = m_dScrHorz;

                    scrlViewerCalculate.ScrollToHorizontalOffset(m_dScrHorz);
                    if (m_dScrHorz == 0)
                        grdCalculateTotal.InvalidateVisual();
                }
                if ((e.Source as UIElement).GetType() == typeof(ScrollViewer))
                {
                    // Once the grid is off its origin, the text of an open TextBox, FTextBox or
                    // FPasswordBox editor is copied into the current cell. Editors of any other
                    // type, including subclasses, are not saved here.
                    if (m_dScrHorz > 0 || m_dScrVert > 0)
                    {
                        if (m_objStoreControls.CurrentControl != null)
                        {
                            if (m_objStoreControls.CurrentControl.GetType() == typeof(System.Windows.Controls.TextBox))
                            {
                                m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = (m_objStoreControls.CurrentControl as System.Windows.Controls.TextBox).Text;
                            }
                            else if (m_objStoreControls.CurrentControl.GetType() == typeof(FTextBox))
                            {
                                m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = (m_objStoreControls.CurrentControl as FTextBox).Text;
                            }
                            else if (m_objStoreControls.CurrentControl.GetType() == typeof(FPasswordBox))
                            {
                                m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] = (m_objStoreControls.CurrentControl as FPasswordBox).Text;
                            }
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                General.TraceError(objException.Message);
            }
            // This repaint also runs after an exception is logged, but not after either early
            // return.
            this.InvalidateVisual();
        }

        /// <summary>
        /// checked or unchecked on right click
        /// </summary>
        /// <param name="RowIndex"></param>
        private void CheckUncheck(int RowIndex)
        {
            int iAccCounter = 0;
            List<int> iExpandOrCollapse = new List<int>();
            // RowIndex is a zero-based position in `m_lstTreeIndex`. The list values used below,
            // such as RowIndex + 1 and parent indexes, are one-based, which is why they are read
            // with "- 1". A parent index of 0 marks a top-level row.
            if (m_lstTreeIndex[RowIndex].IsChecked == false)
            {
                m_lstTreeIndex[RowIndex].IsChecked = true;
                // Checking a row also checks every ancestor that GetParentRowIndex returns.
                // Unchecking, in the else branch, leaves ancestors as they are.
                if (m_lstTreeIndex[RowIndex].iParentRowIndex > 0)
                {
                    List<int> parentRows = new List<int>();
                    GetParentRowIndex(RowIndex, ref parentRows);
                    for (iAccCounter = 0; iAccCounter < parentRows.Count; iAccCounter++)
                    {
                        m_lstTreeIndex[parentRows[iAccCounter] - 1].IsChecked = true;
                    }
                }
                // Only rows with a children array cascade to descendants.
                if (m_lstTreeIndex[RowIndex].iRowIndex != null)
                {
                    // The list is seeded with this row's own one-based index so that
                    // FillListForExpandOrCollapse can recognise entries whose parent is this row.
                    // Top-level rows also add their direct children up front.
                    iExpandOrCollapse.Add(RowIndex + 1);
                    if (m_lstTreeIndex[RowIndex].iParentRowIndex == 0)
                    {
                        for (iAccCounter = 0; iAccCounter < m_lstTreeIndex[RowIndex].iRowIndex.Length; iAccCounter++)
                        {
                            iExpandOrCollapse.Add(m_lstTreeIndex[RowIndex].iRowIndex[iAccCounter]);
                        }

                    }
                    FillListForExpandOrCollapse(RowIndex, ref iExpandOrCollapse);
                    // The loop starts at 1 to skip the seed, which is the row already toggled
                    // above. Duplicate direct children only set the same flag twice.
                    for (iAccCounter = 1; iAccCounter < iExpandOrCollapse.Count; iAccCounter++)
                    {
                        m_lstTreeIndex[iExpandOrCollapse[iAccCounter] - 1].IsChecked = true;
                    }
                }
            }
            else
            {
                // Unchecking cascades false through the same descendant list that checking builds.
                m_lstTreeIndex[RowIndex].IsChecked = false;
                if (m_lstTreeIndex[RowIndex].iRowIndex != null)
                {
                    iExpandOrCollapse.Add(RowIndex + 1);
                    if (m_lstTreeIndex[RowIndex].iParentRowIndex == 0)
                    {
                        for (iAccCounter = 0; iAccCounter < m_lstTreeIndex[RowIndex].iRowIndex.Length; iAccCounter++)
                        {
                            iExpandOrCollapse.Add(m_lstTreeIndex[RowIndex].iRowIndex[iAccCounter]);
                        }

                    }
                    FillListForExpandOrCollapse(RowIndex, ref iExpandOrCollapse);
                    for (iAccCounter = 1; iAccCounter < iExpandOrCollapse.Count; iAccCounter++)
                    {
                        m_lstTreeIndex[iExpandOrCollapse[iAccCounter] - 1].IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Adds the widths of all frozen columns to dblFrozenWidth and sets iFrozenCol to the
        /// highest frozen index. It returns whether any column is frozen. The width is added to the
        /// caller's value, so the caller should pass 0. For example, frozen flags [true, false,
        /// true] with widths [50, 80, 60] add 110, set index 2 and return true.
        /// </summary>
        private bool CheckFrozenColumns(ref double dblFrozenWidth, ref int iFrozenCol)
        {
            bool isFrozen = false;
            try
            {
                for (int iChkFinIsFrozen = 0; iChkFinIsFrozen <= m_arrIslnFrozenColumn.Length - 1; iChkFinIsFrozen++)
                {
                    if (m_arrIslnFrozenColumn[iChkFinIsFrozen] == true)
                    {
                        dblFrozenWidth = dblFrozenWidth + m_arrColumnWidth[iChkFinIsFrozen];
                        iFrozenCol = iChkFinIsFrozen;
                        isFrozen = true;
                    }
                }
            }
            catch (Exception objException)
            {
                General.TraceError(objException.Message);
            }
            return isFrozen;
        }
        /// <summary>
        /// Searches the grid for the searchstring
        /// </summary>
        /// <param name="strSearch">Search string</param>
        /// <returns>
        /// indexes of the matching rows
        /// </returns>
        public int[] SearchInGrid(string strSearch)
        {
            // Rows are scanned in ascending order, and a row is added once per matching column.
            // The final Distinct therefore yields ascending, one-based `m_arrData` row indexes.
            List<int> iObjectIndex = new List<int>();
            for (int iRow = 1; iRow <= GridRows; iRow++)
            {
                for (int iCol = 0; iCol < m_iGrColumns; iCol++)
                {
                    if (m_arrData[iRow][iCol] != null)
                    {
                        // A cell whose ToString is empty is skipped before its type is checked.
                        // This applies even to editor data objects.
                        if (m_arrData[iRow][iCol].ToString() != string.Empty)
                        {
                            // Type tests are exact. ComboData and OptionData match on their
                            // display member, and DateTimePickerData matches on its date string.
                            // Subclasses of these, and every other value, match on their ToString.
                            if (m_arrData[iRow][iCol].GetType() == typeof(ComboData))
                            {
                                ComboData arrCmbSelectedData = (ComboData)m_arrData[iRow][iCol];
                                if (arrCmbSelectedData.strDisplayMember != null)
                                {
                                    // The match is a case-insensitive substring test. The search
                                    // string is trimmed but the cell text is not, and an empty
                                    // search matches every row that has a non-empty cell. A null
                                    // search string throws, and nothing here catches it.
                                    if (arrCmbSelectedData.strDisplayMember.ToUpper().Contains(strSearch.ToUpper().Trim()))
                                    {
                                        iObjectIndex.Add(iRow);
                                    }
                                }
                            }
                            else if (m_arrData[iRow][iCol].GetType() == typeof(OptionData))
                            {
                                OptionData arrOptionSelData = (OptionData)m_arrData[iRow][iCol];
                                if (arrOptionSelData.strDisplayMember != null)
                                {
                                    if (arrOptionSelData.strDisplayMember.ToUpper().Contains(strSearch.ToUpper().Trim()))
                                    {
                                        iObjectIndex.Add(iRow);
                                    }
                                }
                            }
                            else if (m_arrData[iRow][iCol].GetType() == typeof(DateTimePickerData))
                            {
                                DateTimePickerData objDttimePickerData = (DateTimePickerData)m_arrData[iRow][iCol];
                                if (objDttimePickerData.strDate != null)
                                {
                                    if (objDttimePickerData.strDate.ToUpper().Contains(strSearch.ToUpper().Trim()))
                                    {
                                        iObjectIndex.Add(iRow);
                                    }
                                }
                            }
                            else
                            {
                                if (m_arrData[iRow][iCol].ToString().ToUpper().Contains(strSearch.ToUpper().Trim()))
                                {
                                    iObjectIndex.Add(iRow);
                                }
                            }
                        }
                    }
                }
            }
            return iObjectIndex.Distinct().ToArray();
        }

        /// <summary>
        /// Function to Check Objective is Null or not
        /// </summary>
        /// <param name="obj">object paramter</param>
        /// <returns>return true or false based on nullobject check condition</returns>
        private bool IsNotNullOrEmpty(object obj)
        {
            if (obj != null && Convert.ToString(obj).Length > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Get Font Information
        /// </summary>
        /// <param name="gc"></param>
        /// <returns>returns Fontclass</returns>
        private FontClass GetFontInfo(GridColumnDetails gc)
        {
            // A missing column, or a column with no formatting, falls back to the grid's default
            // font.
            if (gc == null || gc.ColumnFormatting == null)
                return m_DefaultFont;
            else
                return gc.ColumnFormatting;
        }
        /// <summary>
        /// Create the ClipBoardInXposition
        /// </summary>
        /// <param name="blnRight"></param>
        private void CreateClipBoardInXposition(bool blnRight)
        {
            try
            {
                // Grows or shrinks the selection rectangle by one column during a drag.
                // `m_iBeginColumnIndex` is the anchor column and `m_iIncrementColumnIndex` is the
                // column at the moving edge. Moving right while the edge is left of the anchor
                // trims from the left: the margin moves right and the width shrinks by that
                // column's width.
                if (blnRight == true)
                {
                    if (m_iIncrementColumnIndex < m_iBeginColumnIndex)
                    {

                        m_rectGotFocus.Width = m_rectGotFocus.Width - m_arrColumnWidth[m_iIncrementColumnIndex];
                        m_ptRectDown.X = m_ptRectDown.X + m_arrColumnWidth[m_iIncrementColumnIndex + 1];
                        m_dOldMarginX = m_dOldMarginX + m_arrColumnWidth[m_iIncrementColumnIndex];
                        m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                        m_iIncrementColumnIndex = m_iIncrementColumnIndex + 1;
                    }
                    else
                    {
                        m_iIncrementColumnIndex = m_iIncrementColumnIndex + 1;
                        m_rectGotFocus.Width = m_rectGotFocus.Width + m_arrColumnWidth[m_iIncrementColumnIndex];
                        m_ptRectDown.X = m_ptRectDown.X + m_arrColumnWidth[m_iIncrementColumnIndex];
                    }
                }
                else
                {
                    // Moving left while the edge is at or left of the anchor extends the rectangle
                    // leftward. When `m_bMargin` is false, the edge steps left and the margin
                    // moves left by the new edge column's width. When it is true, the margin moves
                    // left by the current edge column's width and the edge index is not changed.
                    if (m_iIncrementColumnIndex <= m_iBeginColumnIndex)
                    {
                        if (!m_bMargin)
                        {
                            m_iIncrementColumnIndex = m_iIncrementColumnIndex - 1;
                            Thickness objThickGotFocus = m_rectGotFocus.Margin;
                            m_rectGotFocus.Margin = new Thickness(objThickGotFocus.Left - m_arrColumnWidth[m_iIncrementColumnIndex], objThickGotFocus.Top, 0, 0);
                            m_dOldMarginX = m_rectGotFocus.Margin.Left;
                            m_dOldMarginY = m_rectGotFocus.Margin.Top;
                            m_bOldMargin = true;
                        }
                        else
                        {
                            m_dOldMarginX = m_dOldMarginX - m_arrColumnWidth[m_iIncrementColumnIndex];
                            m_rectGotFocus.Margin = new Thickness(m_dOldMarginX, m_dOldMarginY, 0, 0);
                        }
                        m_rectGotFocus.Width = m_rectGotFocus.Width + m_arrColumnWidth[m_iIncrementColumnIndex];
                        m_ptRectDown.X = m_ptRectDown.X - m_arrColumnWidth[m_iIncrementColumnIndex + 1];
                    }
                    else
                    {
                        // Moving left while the edge is right of the anchor trims the rightmost
                        // column and then steps the edge back.
                        m_rectGotFocus.Width = m_rectGotFocus.Width - m_arrColumnWidth[m_iIncrementColumnIndex];
                        m_ptRectDown.X = m_ptRectDown.X - m_arrColumnWidth[m_iIncrementColumnIndex];
                        m_iIncrementColumnIndex = m_iIncrementColumnIndex - 1;
                    }

                }
            }
            catch (Exception objException) { General.TraceError(objException.Message); }
        }
        /// <summary>
        /// Mouse-down on the selection rectangle starts one of three actions. Near its bottom-right
        /// corner it starts a fill-handle drag. A double click opens the cell's editor. Any other
        /// click starts a rectangular selection at the clicked cell.
        /// </summary>
        private void rectGotFocus_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Nothing new starts while cell selection is off or a drag (`m_bDown`) or
                // rectangle selection (`m_bRectDown`) is already in progress.
                if (!CellSelection || m_bDown || m_bRectDown)
                    return;

                m_iBeginRowIndex = m_iBeginColumnIndex = -1;
                // The rectangle's bottom-right corner is computed in grid coordinates so it can be
                // compared with the click point.
                Point rootPoint = m_rectGotFocus.TransformToAncestor((Visual)this).Transform(new Point(0, 0));
                Point ptParentbottomRight = new Point(rootPoint.X + m_rectGotFocus.ActualWidth, rootPoint.Y + m_rectGotFocus.ActualHeight);
                m_ptRectDown = e.GetPosition(this);
                m_ptDown = e.GetPosition(this);

                // Down positions are stored as content coordinates by adding the running scroll
                // offsets.
                m_dDownYPosition = m_ptDown.Y + m_dScrVert;
                m_dDownXPosition = m_ptDown.X + m_dScrHorz;

                // A click within 10 units of the corner on both axes counts as grabbing the fill
                // handle.
                if (Math.Abs(m_ptDown.X - ptParentbottomRight.X) <= 10 && Math.Abs(m_ptDown.Y - ptParentbottomRight.Y) <= 10)
                {
                    if (m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex] != null && m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex].ToString().Trim() != string.Empty)
                    {
                        if (Char.IsDigit(m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex].ToString().Trim()[0]) == true)
                        {
                            m_dStartDragValue = Convert.ToDouble(m_arrData[m_objGridIndex.iCurrentRowIndex][m_objGridIndex.iCuurentColIndex]);
                        }
                        else
                        {
                            m_dStartDragValue = 0;
                        }
                    }
                    m_miCopyDuplicate.Tag = m_objGridIndex.iCurrentRowIndex;
                    m_iIncrementRowIndex = m_objGridIndex.iCurrentRowIndex;
                    m_dIncrementDragValue = m_dStartDragValue;
                    m_iBeginRowIndex = m_objGridIndex.iCurrentRowIndex;
                    // The vertical start is set from GetRowHeight for the row after the current
                    // one, the same value used below as the bottom of a selected row.
                    m_ptDown.Y = GetRowHeight(m_iBeginRowIndex + 1);

                    m_dDownYPosition = m_ptDown.Y;
                    m_bDown = true;
                    Cursor = Cursors.Cross;
                }
                else if (e.ClickCount == 2)
                {
                    if (e.Source.GetType() == typeof(System.Windows.Shapes.Rectangle))
                    {
                        // Columns are indexed one lower than grid columns when the row header is
                        // shown. Read-only and PopUp columns ignore the double click.
                        if (!Columns[(RowHeaderVisible) ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex].ReadOnly)
                        {
                            if (Columns[(RowHeaderVisible) ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex].ColumnType != GridColumnType.PopUp)
                            {
                                // A CheckBox editor only hides the rectangle. Any other editor is
                                // placed over the cell and focused, and the click is consumed.
                                if (m_objStoreControls.CurrentControl.GetType() == typeof(CheckBox))
                                {
                                    m_rectGotFocus.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    SetControlToGrid(m_objGridIndex.iCurrentRowIndex, m_objGridIndex.iCuurentColIndex, m_objStoreControls.CurrentControl as Control);
                                    m_objStoreControls.CurrentControl.Focus();
                                    e.Handled = true;
                                }

                                // Double-clicking in the last row appends a row when users may add
                                // rows.
                                if ((AllowUserToAddRows) && (m_objGridIndex.iCurrentRowIndex == GridRows))
                                    AddRowToGrid();
                            }
                        }
                    }
                }
                else
                {
                    GetXLocation(ref m_ptDown);
                    // Clicks below the header row are shifted by the vertical scroll. With frozen
                    // rows, only clicks below the frozen area are shifted, because frozen rows do
                    // not scroll.
                    if (m_iFreezeRowIndex > -1)
                    {
                        double dDownHorzLine = GetRowHeight(m_iFreezeRowIndex + 1);
                        if ((m_ptDown.Y >= m_arrRowHeight[0]) && (dDownHorzLine < m_ptDown.Y))
                            m_ptDown.Y = m_ptDown.Y + m_dScrVert;
                    }
                    else
                    {
                        if (m_ptDown.Y >= m_arrRowHeight[0])
                        {
                            m_ptDown.Y = m_ptDown.Y + m_dScrVert;
                        }
                    }
                    int cell_row = -1;
                    int cell_column = -1;
                    // The cell under the point becomes both the anchor and the moving edge of the
                    // new selection. Its column edges and row top and bottom are recorded for
                    // later CreateClipBoardInXposition calls.
                    GetCellIndex(m_ptDown.X, m_ptDown.Y, ref cell_row, ref cell_column, true, true);
                    m_dDownXPosition = getColumnLocation(cell_column, false);
                    m_ptRectDown.X = getColumnLocation(cell_column, true);
                    m_iIncrementColumnIndex = cell_column;
                    m_iBeginColumnIndex = cell_column;

                    m_iBeginRowIndex = cell_row;
                    m_iIncrementRowIndex = cell_row;
                    m_dRectDownBottom = GetRowHeight(m_iBeginRowIndex + 1);
                    m_dRectDownTop = GetRowHeight(m_iBeginRowIndex);
                    m_dDownYPosition = m_dRectDownTop;
                    m_bRectDown = true;
                }
            }
            catch (Exception objException)
            {
                General.TraceError(objException.Message);
            }
        }
        /// <summary>
        /// validate FTextbox
        /// </summary>
        /// <param name="objKey"></param>
        /// <param name="objfTxtBox"></param>
        /// <returns></returns>
        private bool ValidatefTextBox(Key objKey, FTextBox objfTxtBox)
        {
            bool isKey = false;
            char chrKey = Convert.ToChar(objKey);

            // Returns true for keys that an Integer or Decimal FTextBox should reject, and false
            // for keys it accepts. Accepted keys are two ranges of Key values, Back, Tab, F2,
            // Delete, Left, Right, Subtract and OemMinus. Any other box type returns false for
            // every key.
            if (objfTxtBox.TextBoxType == FTextBox.FTextBoxType.Integer)
            {

                bool isKeypad = ((int)objKey >= 74 && (int)objKey <= 83);
                isKey = ((int)objKey >= 34 && (int)objKey <= 43);


                if (isKeypad || isKey)
                {
                    return false;
                }
                if ((objKey == Key.Back) || (objKey == Key.Tab) || (objKey == Key.F2) || (objKey == Key.Delete) || (objKey == Key.Left) || (objKey == Key.Right) || (objKey == Key.Subtract) || (objKey == Key.OemMinus))
                {
                    return false;
                }
                return true;

            }
            else if (objfTxtBox.TextBoxType == FTextBox.FTextBoxType.Decimal)
            {
                // A second decimal point is rejected when the text already contains ".". For
                // example, "3.5" plus OemPeriod returns true.
                if (!string.IsNullOrEmpty(objfTxtBox.Text))
                {
                    if (objfTxtBox.Text.Contains("."))
                    {
                        if (objKey == Key.Decimal || objKey == Key.OemPeriod)
                        {
                            return true;
                        }

                    }
                }
                // Decimal boxes accept Key.Decimal and Key.OemPeriod in addition to the integer
                // keys.
                bool isKeypad = ((int)objKey >= 74 && (int)objKey <= 83) || objKey == Key.Decimal;
                isKey = ((int)objKey >= 34 && (int)objKey <= 43) || objKey == Key.OemPeriod;

                if (isKeypad || isKey)
                {
                    return false;
                }
                if (objKey == Key.Back || objKey == Key.Tab || objKey == Key.F2 || (objKey == Key.Delete) || objKey == Key.Left || objKey == Key.Right || (objKey == Key.Subtract) || (objKey == Key.OemMinus))
                {
                    return false;
                }
                return true;

            }
            return false;
        }
        /// <summary>
        /// This function will be called when user press up,down,left right arrow key
        /// </summary>
        /// <param name="e"></param>
        /// <param name="iArrowCheck"></param>
        private void FocusOnArrow(KeyEventArgs e, int iArrowCheck)
        {
            // Moves the current cell one step; an iArrowCheck of 3 moves to the next column, 2 the
            // previous column, 1 the previous row and 0 the next row. A column index of -1 is
            // first reset to 1. The old position is saved as the previous one before moving.
            if (m_objGridIndex.iCuurentColIndex == -1)
                m_objGridIndex.iCuurentColIndex = 1;
            m_objGridIndex.iPrevRowIndex = m_objGridIndex.iCurrentRowIndex;
            m_objGridIndex.iPrevColIndex = m_objGridIndex.iCuurentColIndex;
            if (iArrowCheck == 3)
                m_objGridIndex.iCuurentColIndex = m_objGridIndex.iCuurentColIndex + 1;
            else if (iArrowCheck == 2)
                m_objGridIndex.iCuurentColIndex = m_objGridIndex.iCuurentColIndex - 1;
            else if (iArrowCheck == 1)
                m_objGridIndex.iCurrentRowIndex = m_objGridIndex.iCurrentRowIndex - 1;
            else if (iArrowCheck == 0)
                m_objGridIndex.iCurrentRowIndex = m_objGridIndex.iCurrentRowIndex + 1;
            double dblColWidth = m_arrColumnWidth[m_objGridIndex.iCuurentColIndex];
            m_objGridPosition.dblPeviousXLocation = m_objGridPosition.dblCurrnetXLocation;
            m_objGridPosition.dblPreviousYLocation = m_objGridPosition.dblCurrnetYLocation;
            // The new X location is this column's width multiplied by its index plus one.
            m_objGridPosition.dblCurrnetXLocation = dblColWidth * (m_objGridIndex.iCuurentColIndex + 1);
            m_objGridPosition.dblCurrnetYLocation = GetRowHeight(m_objGridIndex.iCurrentRowIndex);

            if (iArrowCheck == 3)
            {
                double colLocation = getColumnLocation(m_objGridIndex.iCuurentColIndex, true);
                // The scroll target simplifies to colLocation minus ActualWidth. For example, a
                // location of 900 with width 600 and scroll 100 gives 200 > 0, so the grid scrolls
                // to 300.
                if (((colLocation - this.ActualWidth) - m_dScrHorz) > 0)
                    svGrid.ScrollToHorizontalOffset(((colLocation - this.ActualWidth) - m_dScrHorz) + m_dScrHorz);
            }
            else if (iArrowCheck == 2)
            {
                // Moving left scrolls back by one column width whenever the column's location lies
                // right of the current horizontal scroll.
                if ((getColumnLocation(m_objGridIndex.iCuurentColIndex, false) - m_dScrHorz) > 0)
                    svGrid.ScrollToHorizontalOffset(m_dScrHorz - m_arrColumnWidth[m_objGridIndex.iCuurentColIndex]);
            }
            else
            {
                // Control: To set Focus to specific Control (specific Row and Column)
                SetFocusToControl(true);
            }
            ////Control: check whether the column is a hided column or superhided columns are visible
            if (m_arrIsSuperVisibleColumns[m_objGridIndex.iCuurentColIndex])
            {
                // Landing on a super-visible or hidden column repeats the move in the same
                // direction. Each nested call also runs its own callEvents, so events fire once
                // per skipped column.
                FocusOnArrow(e, iArrowCheck);
            }
            if (m_arrIsHiddenColumns[m_objGridIndex.iCuurentColIndex])
            {
                FocusOnArrow(e, iArrowCheck);
            }
            e.Handled = true;

            callEvents();

        }
        /// <summary>
        /// Include the columns(tablecolumns and custom columns) to control array ,according to columnFlag the array inedex content will be changed
        /// </summary>
        /// <param name="bCheck"></param>
        /// <param name="arrFieldInfo"></param>
        /// <param name="strDispLayOptName"></param>
        private int MappingColumn(bool bCheck, ClassFieldInfo[] arrFieldInfo, string strDispLayOptName)
        {
            // With no field info, the array source is mapped by reading each property name as a
            // column number. The names are read from index 1 when the row header takes slot 0. Any
            // conversion failure is logged and 0 is returned.
            if (arrFieldInfo == null)
            {
                try
                {
                    int iColLen = m_arrDataSorce[0].Length;
                    m_arrMapping = new Int32[iColLen];
                    for (int iCol = 0; iCol < iColLen; iCol++)
                    {
                        if (RowHeaderVisible)
                        {
                            m_arrMapping[iCol] = Convert.ToInt32(m_arrDataPropertyName[iCol + 1]);
                        }
                        else
                        {
                            m_arrMapping[iCol] = Convert.ToInt32(m_arrDataPropertyName[iCol]);
                        }
                    }
                    return 0;
                }
                catch (Exception objException)
                {
                    General.TraceError(objException.Message);
                    return 0;
                }
            }
            else
            {
                // In lookup mode, returns the position of the field whose trimmed name equals
                // strDispLayOptName. No match also returns 0, the same as a match on the first
                // field.
                if (bCheck)
                {
                    for (int N = 0; N <= arrFieldInfo.Length - 1; N++)
                    {
                        if (arrFieldInfo[N].fldName.ToString().Trim() == strDispLayOptName.Trim())
                        {
                            return N;
                        }
                    }
                }
                else
                {
                    // Each field maps to the index of the first data property name that equals its
                    // name. A non-null name that does not match sets -1. A field stays 0 only when
                    // every property name is null.
                    m_arrMapping = new int[arrFieldInfo.Length];
                    for (int iOutterCount = 0; iOutterCount < arrFieldInfo.Length; iOutterCount++)
                    {
                        for (int iInnerCount = 0; iInnerCount <= m_arrDataPropertyName.Length - 1; iInnerCount++)
                        {
                            if (m_arrDataPropertyName[iInnerCount] != null)
                            {
                                if (arrFieldInfo[iOutterCount].fldName.ToString().Trim() == m_arrDataPropertyName[iInnerCount].ToString().Trim())
                                {
                                    m_arrMapping[iOutterCount] = iInnerCount;
                                    break;
                                }
                                else
                                    m_arrMapping[iOutterCount] = -1;
                            }
                        }
                    }
                    // Unmatched fields get consecutive slots after the named ones. For example,
                    // with the header shown, names [null, "A", "B"] and fields [A, X, B] give
                    // mappings 1, -1 and 2, and X then becomes 3.
                    int iaccCount;
                    if (RowHeaderVisible)
                        iaccCount = m_arrDataPropertyName.Length;
                    else
                        iaccCount = m_arrDataPropertyName.Length - 1;
                    for (int iMappingCount = 0; iMappingCount < m_arrMapping.Length; iMappingCount++)
                    {
                        if (m_arrMapping[iMappingCount] == -1)
                        {
                            m_arrMapping[iMappingCount] = iaccCount;
                            iaccCount++;
                        }
                    }
                }
            }
            return 0;
        }
    }
}
