using System;
using System.Data;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Resources;
using Focus.Common.DataStructs;
using FocusWpfControls;
using System.Windows.Input.StylusPlugIns;
namespace FControls
{
    public partial class FGrid : Grid
    {
        /// <summary>
        /// Paints the header rectangle with brHeader, outlined by a 0.35-thick pen whose brush is a
        /// vertical gradient from white at the top to a fixed color at the bottom. The later
        /// changes to rect only touch the local copy, because Rect is a value type.
        /// </summary>
        private void DrawHeader(DrawingContext dc, Rect rect, Brush brHeader)
        {
            Pen pen = new Pen();
            pen.Thickness = 0.35;
            LinearGradientBrush geBrush = new LinearGradientBrush();
            geBrush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
            geBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#666666"), 1.0));
            geBrush.StartPoint = new Point(0, 0);
            geBrush.EndPoint = new Point(0, 1);
            pen.Brush = geBrush;
            dc.DrawRectangle(brHeader, pen, rect);//bkcolor
            rect.X = rect.X - 2;
            rect.Y = rect.Y - 2;
            rect.Width = rect.Width - 0;
            rect.Height = 15;
        }
        /// <summary>
        /// When Header is false, the rectangle is first filled with the white-to-red gradient and
        /// then painted with brHeader over it, so the gradient only shows where brHeader lets it
        /// through. The second half works out a 15-unit strip, moved 2 units up and left and
        /// clamped so it never starts at a negative coordinate. That strip gets a
        /// blue-to-transparent gradient. Example: a rect at (1, 30) gives a strip at (0, 28), 15
        /// high.
        /// </summary>
        private void DrawHeader(DrawingContext dc, Rect rect, Brush brHeader, bool Header)
        {
            Pen pen = new Pen();
            pen.Thickness = 0.35;
            LinearGradientBrush geBrush = new LinearGradientBrush();
            geBrush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
            geBrush.GradientStops.Add(new GradientStop(Colors.Red, 1.0));
            geBrush.StartPoint = new Point(0, 0);
            geBrush.EndPoint = new Point(0, 1);
            pen.Brush = geBrush;
            if (!Header)
            {
                dc.DrawRectangle(geBrush, pen, rect);
            }
            dc.DrawRectangle(brHeader, pen, rect);//bkcolor
            rect.X = rect.X - 2;
            rect.Y = rect.Y - 2;
            rect.Width = rect.Width - 0;
            rect.Height = 15;
            if (rect.X < 0)
            {
                rect.X = 0;
            }
            if (rect.Y < 0)
            {
                rect.Y = 0;
            }
            // A transparent pen draws the gradient strip with no visible border.
            pen = new Pen(Brushes.Transparent, 1);
            LinearGradientBrush geBrush1 = new LinearGradientBrush();
            geBrush1.GradientStops.Add(new GradientStop(Colors.Transparent, 1));
            // Stops are placed by their offsets, not by the order they are added, so blue sits at
            // the top (0) and fades to transparent at the bottom (1).
            geBrush1.GradientStops.Add(new GradientStop(Colors.Blue, 0.0));
            geBrush1.StartPoint = new Point(0, 0);
            geBrush1.EndPoint = new Point(0, 1);
            dc.DrawRectangle(geBrush1, pen, rect);
        }
        /// <summary>
        /// Sets each column's Color from its ColumnFormatting background, or white when there is
        /// none. It then paints the row brushes from m_arrBrRows and after that the cell brushes
        /// from m_arrBrCells, so cell colors end up on top of row colors. Every rectangle is
        /// outlined with a 0.5 gridline pen.
        /// </summary>
        private void DrawRowAndCellBackColor(DrawingContext g)
        {
            for (int i = 0; i < Columns.Count; i++)
            {

                if (Columns[i].ColumnFormatting != null)
                {
                    SolidColorBrush brColumnBack = new SolidColorBrush();
                    brColumnBack.Color = generalMethods.ConvertToColor(Columns[i].ColumnFormatting.Background);
                    Columns[i].Color = brColumnBack;
                }
                else
                {
                    Columns[i].Color = Brushes.White;
                }
            }
            // dRowLocation builds up row heights, so after each step it holds the bottom edge of
            // row iRow. The vertical scroll is subtracted only once, at iRow 0, which shifts every
            // later bottom by the same amount.
            int iRow = 0;
            double dRowLocation = 0;
            Rect rct = new Rect();

            double x = 0.0, y = 0.0;
           
            if (m_arrBrRows.Count > 0)
            {
                // The loop runs up to and including GridRows, so m_arrRowHeight must hold GridRows
                // + 1 entries.
                for (iRow = 0; iRow <= GridRows; iRow++)
                {
                    dRowLocation = dRowLocation + m_arrRowHeight[iRow];
                    if (iRow == 0)
                    {
                        dRowLocation = dRowLocation - m_dScrVert;
                    }
                    // If several brushes share a row index, only the first match is used.
                    BrushRows[] brRows = m_arrBrRows.Where(b => (b.iRowIndx == iRow)).ToArray();
                    if (brRows.Length > 0)
                    {
                        BrushRows theBrushRow = brRows[0];
                        // A row is drawn only when its bottom edge lies inside the control (0 to
                        // ActualHeight).
                        if (dRowLocation >= 0 && dRowLocation <= this.ActualHeight)
                        {
                            // Here x holds the rectangle's top and y its height. For a row partly
                            // scrolled above the top, the rectangle starts at 0 and is as tall as
                            // the row's visible bottom. Example: height 25 with bottom 10 gives a
                            // top of -15, so the drawn rect runs from 0 with height 10.
                            if (((dRowLocation - m_arrRowHeight[iRow]) < 0))
                            {
                                x = 0;
                                y = dRowLocation;
                            }
                            else
                            {
                                x = dRowLocation - m_arrRowHeight[iRow];
                                y = m_arrRowHeight[iRow];
                            }
                            // With a row header, the band starts after column 0 and is narrowed by
                            // the header width and the horizontal scroll. Without one, it spans
                            // the full calculated width from 0.
                            if (RowHeaderVisible)
                            {
                                rct = new Rect(new Point(m_arrColumnWidth[0], x), new Size(m_dCalculateWidth - m_dScrHorz - (m_arrColumnWidth[0]), y));
                            }
                            else
                            {
                                rct = new Rect(new Point(0, x), new Size(m_dCalculateWidth, y));
                            }
                            g.DrawRectangle(theBrushRow.brRows, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
                        }
                    }
                }
            }
            // For each cell brush, dRow becomes the cell's bottom edge and dGridHeight its visible
            // height. The rectangle is then drawn upward from dRow.
            foreach (BrushCells theBrushcells in m_arrBrCells)
            {
                
                double dRow = 0;
                double dGridHeight = 0;
                double dColumn = 0;
                if (m_iFreezeRowIndex > -1)
                {
                    double dFreezeHeight = GetRowHeight(m_iFreezeRowIndex);
                    // With a freeze height of 40, a bottom of 100 and a height of 25, 100 - 40 >=
                    // 25, so the full row is drawn. With a bottom of 55, only 15 units are drawn,
                    // starting at the frozen row's bottom.
                    if (m_arrRowWidth[theBrushcells.iRowIndx] - dFreezeHeight >= m_arrRowHeight[theBrushcells.iRowIndx])
                    {
                        dRow = dRow + m_arrRowWidth[theBrushcells.iRowIndx];
                        dGridHeight = m_arrRowHeight[theBrushcells.iRowIndx];
                    }
                    else
                    {
                        dRow = dRow + m_arrRowWidth[theBrushcells.iRowIndx];
                        dGridHeight = m_arrRowWidth[theBrushcells.iRowIndx] - dFreezeHeight;
                    }
                }
                else
                {
                    // Without a frozen row, the arrays are read at iRowIndx + 1, so cell row
                    // indices are one behind the row arrays here.
                    dRow = dRow + m_arrRowWidth[theBrushcells.iRowIndx + 1];
                    if (dRow < m_arrRowHeight[theBrushcells.iRowIndx + 1])
                    {
                        dGridHeight = m_arrRowWidth[theBrushcells.iRowIndx];
                        dRow = m_arrRowHeight[theBrushcells.iRowIndx];
                    }
                    else
                    {
                        dGridHeight = m_arrRowHeight[theBrushcells.iRowIndx + 1];
                    }
                }
                // A visible row header takes grid column 0. Cell column indices shift by one,
                // which is why widths below are read at that shifted index.
                int Column = theBrushcells.iColIndx + (RowHeaderVisible == true ? 1 : 0);
                // Frozen columns stay in place, while other columns move with the horizontal
                // scroll. Example: a location of 300 with a scroll of 120 draws the cell at 180.
                if (m_iFreezeColIndex > -1 && Column <= m_iFreezeColIndex)
                {
                    dColumn = getColumnLocation(Column);
                }
                else
                {
                    dColumn = getColumnLocation(Column) - m_dScrHorz;
                }
                // Cells with no visible height, such as those fully hidden under a frozen row, are
                // skipped.
                if (dGridHeight > 0)
                {
                    rct = new Rect(new Point(dColumn, dRow - dGridHeight), new Size(m_arrColumnWidth[Column], dGridHeight));
                    g.DrawRectangle(theBrushcells.brcells, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
                }
            }
        }
        /// <summary>
        /// Draws two-level column headers. Each entry of m_lstGroupHeaderIndex is an array of grid
        /// column indices forming one group. The group band starts at the first column's location.
        /// For each visible column it is redrawn wider, with its caption, so the last draw covers
        /// all visible columns. Below the band, each column's own header cell and text are drawn.
        /// </summary>
        private void DrawColumnGroupHeader(DrawingContext g)
        {
            double Location = 0;
            double Longlocation = 0;
            Rect rct = new Rect();
            for (int iGroupCount = 0; iGroupCount < m_lstGroupHeaderIndex.Count; iGroupCount++)
            {
                double Groupwidth = 0;
                int[] arrIndex = m_lstGroupHeaderIndex[iGroupCount];
                // The start location comes from arrIndex[0] whether or not that column is hidden.
                Location= getColumnLocation(arrIndex[0]);
                for (int i = 0; i < arrIndex.Length; i++)
                {
                    // Grid column indices are one ahead of Columns when the row header is shown,
                    // hence the minus 1.
                    if (!Columns[RowHeaderVisible == true?arrIndex[i]-1:arrIndex[i]].Hidden)
                    {
                        Groupwidth += m_arrColumnWidth[arrIndex[i]];
                        // The band is m_arrRowHeight[0] - RowHeight - 3 tall. Example: a header
                        // row of 50 with RowHeight 25 gives a 22-unit band, and the column cells
                        // below start at y 25 and are 25 high.
                        rct = new Rect(new Point(Location-m_dScrHorz, 0), new Size(Groupwidth, m_arrRowHeight[0] - RowHeight-3));
                        DrawHeader(g, rct, ColumnHeaderBrush);
                        DrawGridFormattedText(g, Columns[RowHeaderVisible == true ? arrIndex[i] - 1 : arrIndex[i]].GroupHeader, Groupwidth, Location-m_dScrHorz, 0, true);
                        Longlocation = getColumnLocation(arrIndex[i]);
                        rct = new Rect(new Point(Longlocation-m_dScrHorz, RowHeight), new Size(m_arrColumnWidth[arrIndex[i]], m_arrRowHeight[0] - RowHeight));
                        DrawHeader(g, rct, ColumnHeaderBrush);
                        // Column captions are placed 10 units in from the cell's scrolled left
                        // edge.
                        DrawGridFormattedText(g, Columns[RowHeaderVisible == true ? arrIndex[i] - 1 : arrIndex[i]].HeaderText, m_arrColumnWidth[arrIndex[i]], (Longlocation-m_dScrHorz) + 10, RowHeight, false);
                    }
                }
            }
        }
        /// <summary>
        /// Paints every data row with the default brush and pen, from the row-header edge across
        /// the scrolled width. Each row's number is appended to m_strSelectedRow, which is not
        /// reset here, so the list grows onto whatever it already holds.
        /// </summary>
        private void DrawAllColumns(DrawingContext g)
        {
            for (int o = 1; o <= GridRows; o++)
            {
                m_strSelectedRow = m_strSelectedRow + FConvert.SEPARATOR + o;
                double dtest = 0;
                if (o == GridRows)
                    dtest = m_arrRowWidth[o - 1];
                else
                    dtest = m_arrRowWidth[o - 1];

                double dHeaderWidth = 0;
                dHeaderWidth = RowHeaderVisible == true ? m_arrColumnWidth[0] : 0;
                // A row's top is taken from m_arrRowWidth[o - 1], the bottom edge of the entry
                // before it, and its height is m_arrRowHeight[o].
                Rect ch = new Rect(new Point(dHeaderWidth, dtest), new Size(m_dCalculateWidth - m_dScrHorz - (dHeaderWidth), m_arrRowHeight[o]));
                g.DrawRectangle(m_DefaultBrush, m_DefaultPen, ch);
            }
        }
        /// <summary>
        /// Paints the current column's cell in every row with the default brush, clipped to the
        /// part that is visible. It does nothing when there is no current column (index below 0).
        /// m_strSelectedRow is rebuilt from empty on each call.
        /// </summary>
        private void DrawRowsColumnSelected(DrawingContext g)
        {
            if (m_objGridIndex.iCuurentColIndex < 0)
                return;
            m_strSelectedRow = string.Empty;
            Rect rect;
            double dCutColumnWidth = 0;
            for (int k = 1; k <= GridRows; k++)
            {
                m_strSelectedRow = m_strSelectedRow + FConvert.SPLIT_CHAR + k;

                double dtest = 0;
                if (k == GridRows)
                    dtest = m_arrRowWidth[k - 1];
                else
                    dtest = m_arrRowWidth[k - 1];
                // The column starts left of the scroll offset. A frozen column keeps its full
                // width, while a scrolled one is clipped to what remains visible. With a location
                // of 200, a scroll of 250 and a width of 80, 30 units are drawn.
                if (m_dScrHorz > getColumnLocation(m_objGridIndex.iCuurentColIndex))
                {
                    if (m_objGridIndex.iCuurentColIndex <= m_iFreezeColIndex)
                    {
                        dCutColumnWidth = m_arrColumnWidth[m_objGridIndex.iCuurentColIndex];
                    }
                    else
                    {
                        double dRemainigwidth = getColumnLocation(m_objGridIndex.iCuurentColIndex) + m_arrColumnWidth[m_objGridIndex.iCuurentColIndex] - m_dScrHorz;
                        if (dRemainigwidth > 0)
                        {
                            if (m_arrColumnWidth[m_objGridIndex.iCuurentColIndex] > dRemainigwidth)
                            {
                                dCutColumnWidth = dRemainigwidth;
                            }
                            else
                            {
                                dCutColumnWidth = m_arrColumnWidth[m_objGridIndex.iCuurentColIndex];
                            }
                        }
                        else
                        {
                            dCutColumnWidth = 0;
                        }

                    }
                }
                else
                {
                    dCutColumnWidth = m_arrColumnWidth[m_objGridIndex.iCuurentColIndex];
                }
                // When the row-header column itself is current, the whole row to the right of the
                // header is painted instead. The highlight flag is turned off, and
                // m_strSelectedRow is cleared on every row, so it ends up empty.
                if (RowHeaderVisible == true  && m_objGridIndex.iCuurentColIndex == 0 && m_objGridIndex.iCuurentColIndex == 0)
                {
                    rect = new Rect(new Point(getColumnLocation(1), dtest), new Size(m_dCalculateWidth - (getColumnLocation(1)), m_arrRowHeight[k]));
                    g.DrawRectangle(m_DefaultBrush, m_DefaultPen, rect);
                    m_blnHighlightSelectedRow = false;
                    m_strSelectedRow = string.Empty;
                }

                if (dCutColumnWidth > 0)
                {
                    // The x value lines up the rectangle's right edge with the column's scrolled
                    // right edge, so the clipping removes width from the left. Example: 200 - 250
                    // + 80 - 30 = 0, so the 30 visible units are drawn from x 0.
                    rect = new Rect(new Point(getColumnLocation(m_objGridIndex.iCuurentColIndex) - m_dScrHorz + m_arrColumnWidth[m_objGridIndex.iCuurentColIndex] - dCutColumnWidth, dtest), new Size(dCutColumnWidth, m_arrRowHeight[k]));
                    g.DrawRectangle(m_DefaultBrush, m_DefaultPen, rect);
                }
            }
        }
        /// <summary>
        /// Draws one cell of row iCnt, where dColLocation is the cell's right edge and dRowLocation
        /// its bottom edge. It paints the background, looks up the value, and lets the merge
        /// helpers move iCurrentCol/iCurrentRow to the merge source. It then renders the cell by
        /// column type. When iCnt is GridRows - 1, the same call also draws the row below it.
        /// </summary>
        private void DrawWithoutFrozenCOlumn(ref double dTextHeight, double dColLocation, int iCnt, ref int iColCOunt, double dRowLocation, DrawingContext g, ref int[] iMergeRowIndex, GridColumnDetails gcDetails)
        {
            Rect rct = new Rect(new Point(dColLocation - m_arrColumnWidth[iColCOunt], dRowLocation - m_arrRowHeight[iCnt]),
                  new Size(Convert.ToDouble(m_arrColumnWidth[iColCOunt]), m_arrRowHeight[iCnt]));
            // Passing true skips the row-header repaint inside DrawAlternateRows.
            DrawAlternateRows(rct, g, iCnt, 0, true);

            int iCurrentCol = iColCOunt;
            int iCurrentRow = iCnt;
            object OBJ = GetValueFromArray(iCnt, iColCOunt);
            if (gcDetails.RowMerge && ColumnMerge)
            {
                // check is previous column have value
                if (iColCOunt > 0)
                    GetValueFromArray(iCnt, (iColCOunt + 1), ref iCurrentCol, ref iCurrentRow, OBJ, false);
                // Check Previous Row have value
                if (iCnt > 0 && iCurrentCol <= iColCOunt)
                    GetValueForRowMerge((iCnt + 1), iColCOunt, ref iCurrentCol, ref iCurrentRow, OBJ, iMergeRowIndex, gcDetails);
            }
            else if (gcDetails.RowMerge)
            {
                // Check Previous Row have value
                if (iCnt > 0 && iCurrentCol <= iColCOunt)
                    GetValueForRowMerge((iCnt + 1), iColCOunt, ref iCurrentCol, ref iCurrentRow, OBJ, iMergeRowIndex, gcDetails);
            }
            else if (ColumnMerge && iColCOunt > 0)
            {
                GetValueFromArray(iCnt, (iColCOunt + 1), ref iCurrentCol, ref iCurrentRow, OBJ, false);
            }



            // The row-header column gets only its background; no content is drawn in it.
            if (RowHeaderVisible == true && iColCOunt == 0)
                return;


            GridColumnDetails GCTEmp = RowHeaderVisible ? Columns[((iColCOunt) - 1)] : Columns[(iColCOunt)];

            if (GCTEmp.ColumnType == GridColumnType.CheckBox)
            {
                // The checkbox's vertical position comes from m_arrRowWidth[iCnt - 1], the
                // previous entry's bottom, which is this row's top; 5 units are added to it.
                DrawRectangleForCheckbox(g, iCnt, m_arrRowWidth[iCnt - 1] + 5, false, 0, dColLocation - m_arrColumnWidth[iColCOunt], iColCOunt);
            }
            else if (GCTEmp.ColumnType == GridColumnType.PopUp)
            {
                DrawPopUpIcon(g, iCnt, m_arrRowWidth[iCnt - 1] + 2, dColLocation, iColCOunt);
                // Text is drawn 5 units below the cell's top edge.
                dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColLocation - m_arrColumnWidth[iColCOunt], dRowLocation - m_arrRowHeight[iCnt] + 5, false, GCTEmp);
            }
            else if (GCTEmp.RowMerge || ColumnMerge)
            {
                DrawIfMergedCells((dColLocation - m_arrColumnWidth[iColCOunt]),
                    (dRowLocation - m_arrRowHeight[iCnt]),
                    iCurrentCol, ref iColCOunt, OBJ, ref dTextHeight, iCurrentRow, iCnt,
                    dColLocation, g, true, false);
            }
            else if (iColCOunt == m_iTreeColumnIndex)
            {
                dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColLocation - m_arrColumnWidth[iColCOunt] + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dRowLocation - m_arrRowHeight[iCnt] + 5, false, GCTEmp);
            }
            else
            {
                dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColLocation - m_arrColumnWidth[iColCOunt], dRowLocation - m_arrRowHeight[iCnt] + 5, false, GCTEmp);
            }

            // For the last loop index, the following row is drawn directly under this one,
            // starting at dRowLocation and reusing this row's height and column.
            if (iCnt == GridRows - 1)
            {
                rct = new Rect(new Point(dColLocation - m_arrColumnWidth[iColCOunt], dRowLocation), new Size(Convert.ToDouble(m_arrColumnWidth[iColCOunt]), m_arrRowHeight[iCnt]));
                DrawAlternateRows(rct, g, iCnt + 1, 0, true);

                // A tree-node rectangle is drawn only for rows with a positive height and an index
                // above 0.
                if (m_arrRowHeight[iCnt] > 0 && iCnt > 0)
                {
                    DrawRectangleForTreeNode(rct, g, iCnt, dRowLocation + m_arrRowHeight[iCnt], false, m_dScrHorz);
                }
                OBJ = GetValueFromArray(iCnt + 1, iColCOunt);
                if (GCTEmp.ColumnType == GridColumnType.CheckBox)
                {
                    DrawRectangleForCheckbox(g, iCnt + 1, m_arrRowWidth[iCnt] + 5, false, 0, dColLocation - m_arrColumnWidth[iColCOunt], iColCOunt);
                }
                else if (GCTEmp.ColumnType == GridColumnType.PopUp)
                {
                    DrawPopUpIcon(g, iCnt, m_arrRowWidth[iCnt] + 2, dColLocation, iColCOunt);
                    dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColLocation - m_arrColumnWidth[iColCOunt], dRowLocation + 5, false, GCTEmp);
                }
                else if (IsNotNullOrEmpty(OBJ))
                {
                    if (GCTEmp.RowMerge || ColumnMerge)
                    {
                        DrawIfMergedCells((dColLocation - m_arrColumnWidth[iColCOunt]),
                     dRowLocation,
                     iCurrentCol, ref iColCOunt, OBJ, ref dTextHeight, iCurrentRow, iCnt,
                     dColLocation, g, true, false);
                    }
                    else if (iColCOunt == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColLocation - m_arrColumnWidth[iColCOunt] + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dRowLocation + 5, false, GCTEmp);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColLocation - m_arrColumnWidth[iColCOunt], dRowLocation + 5, false, GCTEmp);
                    }
                }
            }
        }
        /// <summary>
        /// Draws one cell when there is no row header, or when a frozen row has to be handled.
        /// blnRowheader chooses the left edge: the cell's own left edge, or 0. Frozen rows (index
        /// up to m_iFreezeRowIndex) get a silver background. Other rows get the alternating
        /// background, pinned so they do not start above the frozen area. Any exception is traced
        /// by its message and ends drawing of this cell.
        /// </summary>
        private void DrawWithoutRowHeader(ref double dTextHeight, int iCnt, double dColLocation, ref int iColCOunt, double dRowLocation, DrawingContext g,
            bool blnRowheader, ref int[] iMergeRowIndex, GridColumnDetails gcDetails)
        {
            try
            {
                double dColumnlocation = 0;
                dColumnlocation = blnRowheader ? dColLocation - m_arrColumnWidth[iColCOunt] : 0;
                int iCurrentCol = iColCOunt;
                int iCurrentRow = iCnt;
                object OBJ = GetValueFromArray(iCnt, iColCOunt);
                Rect rct;
                if (iCnt <= m_iFreezeRowIndex)
                {
                    rct = new Rect(new Point(dColumnlocation, dRowLocation - m_arrRowHeight[iCnt]),
                               new Size(Convert.ToDouble(m_arrColumnWidth[iColCOunt]), m_arrRowHeight[iCnt]));
                    g.DrawRectangle(System.Windows.Media.Brushes.Silver, line, rct);
                }
                else
                {
                    // m_arrRowWidth[m_iFreezeRowIndex] is the bottom of the frozen area. A row
                    // reaching less than its full height below it is drawn from that bottom with
                    // its full height. Example: frozen bottom 60, row bottom 80 and height 25 give
                    // 20, which is not more than 25, so the rect starts at 60.
                    if (dRowLocation - m_arrRowWidth[m_iFreezeRowIndex] > m_arrRowHeight[iCnt])
                        rct = new Rect(new Point(dColumnlocation, dRowLocation - m_arrRowHeight[iCnt]),
                            new Size(Convert.ToDouble(m_arrColumnWidth[iColCOunt]), m_arrRowHeight[iCnt]));
                    else
                        rct = new Rect(new Point(dColumnlocation, m_arrRowWidth[m_iFreezeRowIndex]),
                               new Size(Convert.ToDouble(m_arrColumnWidth[iColCOunt]), m_arrRowHeight[iCnt]));
                    DrawAlternateRows(rct, g, iCnt, 0, true);
                }
                // Empty cells stop here, except on the second-last index, whose call must still go
                // on to draw the final row.
                if (!IsNotNullOrEmpty(OBJ) && iCnt != GridRows - 1)
                    return;

                if (gcDetails.RowMerge && ColumnMerge)
                {
                    // check is previous column have value
                    if (iColCOunt > 0)
                        GetValueFromArray(iCnt, (iColCOunt + 1), ref iCurrentCol, ref iCurrentRow, OBJ, false);
                    // Check Previous Row have value
                    if (iCnt > 0 && iCurrentCol <= iColCOunt)
                        GetValueForRowMerge((iCnt + 1), iColCOunt, ref iCurrentCol, ref iCurrentRow, OBJ, iMergeRowIndex, gcDetails);
                }
                else if (gcDetails.RowMerge)
                {
                    // Check Previous Row have value
                    if (iCnt > 0 && iCurrentCol <= iColCOunt)
                        GetValueForRowMerge((iCnt + 1), iColCOunt, ref iCurrentCol, ref iCurrentRow, OBJ, iMergeRowIndex, gcDetails);
                }
                else if (ColumnMerge && iColCOunt > 0)
                {
                    GetValueFromArray(iCnt, (iColCOunt + 1), ref iCurrentCol, ref iCurrentRow, OBJ, false);
                }
                // Frozen rows place text at the row top minus 5; other rows use the top plus 5.
                // Example: a bottom of 60 and a height of 25 give 30 and 40.
                if (iCnt <= m_iFreezeRowIndex)
                {
                    if (IsNotNullOrEmpty(OBJ))
                    {
                        if (gcDetails.RowMerge || ColumnMerge)
                        {
                            // The final true marks the merge drawing as taking place in the frozen
                            // area.
                            DrawIfMergedCells((dColumnlocation),
                       (dRowLocation - m_arrRowHeight[iCnt]),
                       iCurrentCol, ref iColCOunt, OBJ, ref dTextHeight, iCurrentRow, iCnt,
                       dColLocation, g, true, true);
                        }
                        else if (iColCOunt == m_iTreeColumnIndex)
                        {
                            dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], (dColumnlocation) + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dRowLocation - (m_arrRowHeight[iCnt] + 5), false);
                        }
                        else
                        {
                            dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColumnlocation, dRowLocation - (m_arrRowHeight[iCnt] + 5), false);
                        }
                    }
                }
                else
                {
                    if (IsNotNullOrEmpty(OBJ))
                    {
                        if (gcDetails.RowMerge || ColumnMerge)
                        {
                            DrawIfMergedCells((dColumnlocation),
                               (dRowLocation - m_arrRowHeight[iCnt]),
                               iCurrentCol, ref iColCOunt, OBJ, ref dTextHeight, iCurrentRow, iCnt,
                               dColLocation, g, true, false);
                        }
                        else if (iColCOunt == m_iTreeColumnIndex)
                        {
                            dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], (dColumnlocation) + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dRowLocation - m_arrRowHeight[iCnt] + 5, false);
                        }
                        else
                        {
                            dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColumnlocation, dRowLocation - m_arrRowHeight[iCnt] + 5, false);
                        }
                    }
                    // As in the unfrozen path, the second-last index also draws the final row
                    // under the current one.
                    if (iCnt == GridRows - 1)
                    {
                        rct = new Rect(new Point(dColumnlocation, dRowLocation),
                               new Size(Convert.ToDouble(m_arrColumnWidth[iColCOunt]), m_arrRowHeight[iCnt]));
                        DrawAlternateRows(rct, g, iCnt + 1, 0, true);
                        OBJ = GetValueFromArray(iCnt + 1, iColCOunt);
                        if (IsNotNullOrEmpty(OBJ))
                        {
                            if (gcDetails.RowMerge || ColumnMerge)
                            {
                                DrawIfMergedCells((dColumnlocation),
                                    dRowLocation,
                                    iCurrentCol, ref iColCOunt, OBJ, ref dTextHeight, iCurrentRow, iCnt,
                                    dColLocation, g, true, false, false);
                            }
                            else if (iColCOunt == m_iTreeColumnIndex)
                            {
                                dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], (dColumnlocation) + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dRowLocation + 5, false);
                            }
                            else
                            {
                                dTextHeight = DrawGridFormattedText(g, OBJ, m_arrColumnWidth[iColCOunt], dColumnlocation, dRowLocation + 5, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// With no alternate color set, every row uses RowBackColor, or white when that is null.
        /// Otherwise even values of r use AlternateRowsBackColor and odd values fall back the same
        /// way. Example: r 4 gets the alternate color and r 5 gets RowBackColor. Unless
        /// blnFrozenContext is true, the row-header cell beside the row is repainted too.
        /// </summary>
        protected void DrawAlternateRows(Rect rct, DrawingContext g, int r, double height, bool blnFrozenContext = false)
        {
            if (AlternateRowsBackColor == null)
            {
                if (RowBackColor != null)
                    g.DrawRectangle(RowBackColor, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
                else
                    g.DrawRectangle(System.Windows.Media.Brushes.White, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
            }
            else if (r % 2 == 0)
            {
                g.DrawRectangle(AlternateRowsBackColor, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
            }
            else
            {
                if (RowBackColor != null)
                    g.DrawRectangle(RowBackColor, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
                else
                    g.DrawRectangle(System.Windows.Media.Brushes.White, new System.Windows.Media.Pen(m_brGridlines, 0.5), rct);
            }
            if (blnFrozenContext)
                return;


            if (RowHeaderVisible)
            {
                 // The row-header cell spans column 0's width at the same y and height as the row
                 // rectangle.
                 Rect rectRowHeader = new Rect(new Point(0, rct.Y), new Size(m_arrColumnWidth[0], rct.Height));
                if (m_iFillColumn == 2 && m_iFillColumn == 1) //Added to fill the RowHeader empty area 
                {
                    g.DrawRectangle(m_DefaultBrush, m_DefaultPen, rectRowHeader);
                }
                else if (!m_blnHighlightSelectedRow || r != m_objGridIndex.iCurrentRowIndex)
                {
                    
                    g.DrawRectangle(m_brGridBackground, line, rectRowHeader);
                }
            }
        }
        /// <summary>
        /// Writes the row number r in black 12-point Verdana with en-us formatting. It is limited
        /// to column 0's width and a single line, and drawn 3 units from the left and 5 below the
        /// rectangle's top.
        /// </summary>
        protected void DrawNumberOnRowHeader(Rect rct, DrawingContext g, int r)
        {
            FormattedText FT = new FormattedText(r.ToString(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);
            FT.MaxTextWidth = m_arrColumnWidth[0];
            FT.MaxLineCount = 1;
            TransFormAndDrawText(FT, 3, rct.Y + 5, g);
        }
        /// <summary>
        /// Draws a single red Webdings glyph whose font size equals the rectangle's height. It is
        /// placed 10 units right of column 0's location, at the rectangle's top.
        /// </summary>
        protected void DrawErrorRectangle(Rect rct, DrawingContext g)
        {
            FormattedText FT = new FormattedText("4", CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Webdings"), rct.Height, System.Windows.Media.Brushes.Red);
            double xAxis = getColumnLocation(0) + 10;
            TransFormAndDrawText(FT, xAxis, rct.Y, g);
        }
    }
}
