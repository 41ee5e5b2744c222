/*
 * Paints the grid's column headers, vertical grid lines and cell contents onto a WPF
 * DrawingContext, as drawing methods of FGrid. DrawGridColumnLines walks the columns and adds up
 * their widths into a running right edge. For each column it either paints the header cell
 * (background, mandatory marker, sort glyph, separator and caption) or draws only a vertical grid
 * line. DrawText walks the data rows, chooses a drawing path per cell (checkbox, image, merged
 * span, tree column, search hit or formatted text) and grows each row to its tallest wrapped text.
 * Both methods place everything from shared arrays: m_arrColumnWidth, m_arrRowHeight, and
 * m_arrRowWidth, whose entry r - 1 serves as the top y of row r. All x positions are shifted left
 * by m_dScrHorz, and DrawText recomputes m_dCalculateHeight, which DrawGridColumnLines then uses
 * as the length of its full-height lines.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FControls
{
    public partial class FGrid : Grid
    {
        /// <summary>
        /// Draws the column header of the grid
        /// </summary>
        /// <param name="g"></param>
        /// <param name="width"></param>
        /// <param name="dFrozenWidth"></param>
        /// <param name="iFrozenColumn"></param>
        /// <param name="iCount"></param>
        /// <param name="blnFrozen"></param>
        /// <param name="bDrawColumnHeader"></param>
        /// <param name="bFrozenRowHeight"></param>
        private void DrawGridColumnLines(DrawingContext g, double width, double dFrozenWidth, int iFrozenColumn, int
            iCount, bool blnFrozen, bool bDrawColumnHeader, bool bFrozenRowHeight)
        {
            // dblHeightFrozenRow holds the summed height of the frozen rows, dTotalColumnHeight
            // the tallest caption seen so far, and dTextHeight the height of the most recent
            // caption.
            double dblHeightFrozenRow = 0, dTotalColumnHeight = 0, dTextHeight = 0;
            Rect rctMandatory = new Rect();

            // Starts as a default object so that, with the row header visible, display column 0
            // (which has no Columns entry) is tested against default Hidden and SuperHidden flags.
            GridColumnDetails GC = new GridColumnDetails();
            //Calculates the total height of the Frozen row .Which is required to highlight the frozen row 
            //during grid drawing and also to draw the gridlines
            if (bFrozenRowHeight)
            {
                // The sum includes the freeze index itself: with m_iFreezeRowIndex 2 and heights
                // 25, 20 and 20 the result is 65; with an index of -1 the loop does not run and
                // the height stays 0.
                for (int i = 0; i <= m_iFreezeRowIndex; i++)
                {
                    dblHeightFrozenRow += m_arrRowHeight[i];
                }
            }
            // iCol is a display index into m_arrColumnWidth; when the row header is visible,
            // display column iCol maps to Columns[iCol - 1].
            for (int iCol = 0; iCol <= m_iGrColumns - 1; iCol++)
            {

                if (!RowHeaderVisible)
                {
                    GC = Columns[iCol];
                }
                else
                {
                    // For iCol 0 with the row header visible, GC keeps its previous value, which
                    // on the first pass is the default object created above.
                    if (iCol > 0)
                    {
                        GC = Columns[iCol - 1];
                    }
                }
                //Checks if the grid is scrolled horizontally
                if (m_dScrHorz > 0)
                {
                    //Skips the column if they are hidden or made visible only when the column is available in the Grid Level Details
                    if (GC.SuperHidden || GC.Hidden)
                    {
                        // A hidden column still advances iCount, so iCount stays aligned with
                        // column indexes for GetColumnName, but width is not increased, so the
                        // column takes no horizontal space.
                        iCount++;
                        continue;
                    }
                    // width is now the right edge of this column in unscrolled coordinates.
                    width = width + m_arrColumnWidth[iCol];
                    if (blnFrozen)
                    {//Checks if the scrolling is on Frozen columns or Normal context
                        double dFrozenColumnWidth = m_arrColumnWidth[iFrozenColumn + 1];
                        // Columns up to iFrozenColumn are placed without subtracting m_dScrHorz,
                        // so they stay fixed while the other columns scroll.
                        if (iCount <= iFrozenColumn)
                        {
                            //Draw only the column headers of columns to be freezed
                            if (bDrawColumnHeader)
                            {
                                Rect rect = new Rect(new Point(width - System.Convert.ToDouble(m_arrColumnWidth[iCol]), 0), new Size
                                    (width, m_arrRowHeight[0]));
                                // When selected-row highlighting is on, every header is filled
                                // with m_DefaultBrush instead of ColumnHeaderBrush.
                                if (m_blnHighlightSelectedRow)
                                {
                                    DrawHeader(g, rect, m_DefaultBrush);
                                }
                                else
                                {
                                    if (m_iFillColumn == 2 && m_iFillColumn == 1)
                                    {
                                        if (m_objGridIndex.iCuurentColIndex == 0)
                                        {
                                            DrawHeader(g, rect, m_DefaultBrush);
                                        }
                                        else if (iCol == m_objGridIndex.iCuurentColIndex)
                                        {
                                            DrawHeader(g, rect, m_DefaultBrush);
                                        }
                                        else
                                        {
                                            DrawHeader(g, rect, ColumnHeaderBrush);
                                        }
                                    }
                                    else
                                    {
                                        DrawHeader(g, rect, ColumnHeaderBrush);
                                    }
                                }
                                // The mandatory marker is a 1-pixel-wide strip at the column's
                                // left edge, spanning the full header height.
                                if (GC.Mandatory)
                                {
                                    rctMandatory = new Rect(new Point(width - System.Convert.ToDouble(m_arrColumnWidth[iCol]), 0), new Size(1, m_arrRowHeight[0]));
                                    this.DrawMandatoryRectangle(g, rctMandatory);
                                }
                                if (GridLines)
                                {
                                    // The separator line is drawn at the column's right edge,
                                    // through the header row only.
                                    g.DrawLine(line, new Point(width, 0), new Point(width, m_arrRowHeight[0]));
                                }
                                // With the row header visible, the caption index is iCount - 1
                                // because display position 0 belongs to the row header; the
                                // caption starts 10 pixels right of the column's left edge.
                                if (RowHeaderVisible)
                                {
                                    if (iCol > 0)
                                    {
                                        dTextHeight = DrawGridFormattedText(g, GetColumnName(iCount - 1), m_arrColumnWidth[iCol],
                     width - System.Convert.ToDouble(m_arrColumnWidth[iCol]) + 10, 0, false, GC);
                                    }
                                }
                                else
                                {
                                    dTextHeight = DrawGridFormattedText(g, GetColumnName(iCount), m_arrColumnWidth[iCol],
                width - System.Convert.ToDouble(m_arrColumnWidth[iCol]) + 10, 0, false, GC);
                                }
                            }
                            else
                            {
                                if (GridLines)
                                {
                                    // Outside the header pass, a frozen column gets a vertical
                                    // line from y 0 down to m_dCalculateHeight, the total grid
                                    // height from the last DrawText.
                                    g.DrawLine(line, new Point(width, m_dCalculateHeight), new Point(width, 0));
                                }
                            }// end if bDrawColumnHeader
                        }//end iCount < iFrozenColumn
                        else //draw columns value for only Normal Grid
                        {
                            // A scrollable column is passed to DrawColumns only if its scrolled
                            // right edge lies beyond the frozen band. For example, with
                            // dFrozenWidth 150, width 300 and m_dScrHorz 200, the edge is at 100
                            // and the column is skipped.
                            if ((width - m_dScrHorz) > dFrozenWidth)
                            {
                                // DrawColumns receives true only for the last grid column and
                                // false for every other one.
                                if (iCol == m_iGrColumns - 1)
                                {
                                    DrawColumns(width, iCount, g, iCol, true, bDrawColumnHeader, GC);
                                }
                                else
                                {
                                    DrawColumns(width, iCount, g, iCol, false, bDrawColumnHeader, GC);
                                }
                            }
                        }
                    }//end blnFrozen
                    else
                    {
                        // Without frozen columns every visible column goes to DrawColumns, again
                        // flagged true only for the last one.
                        if (iCol == m_iGrColumns - 1)
                        {
                            DrawColumns(width, iCount, g, iCol, true, bDrawColumnHeader, GC);
                        }
                        else
                        {
                            DrawColumns(width, iCount, g, iCol, false, bDrawColumnHeader, GC);
                        }
                    }//end else  blnFrozen 
                }// end if (horizontal draw)
                else
                {
                    //Skips the column if they are hidden or made visible only when the column is available in the Grid Level Details
                    if (GC.SuperHidden || GC.Hidden)
                    {
                        iCount++;
                        continue;
                    }
                    // In this branch m_dScrHorz is not positive, but positions still subtract it
                    // so that header and line placement use the same formula as the scrolled case.
                    width = width + m_arrColumnWidth[iCol];
                    if (bDrawColumnHeader)
                    {
                        // The header cell spans the column's full width and the height of row 0,
                        // starting at its scrolled left edge.
                        Rect rect = new Rect(new Point(width - System.Convert.ToDouble(m_arrColumnWidth[iCol]) - m_dScrHorz, 0), new Size
                         ((double)m_arrColumnWidth[iCol], m_arrRowHeight[0]));
                        if (m_blnHighlightSelectedRow)
                        {
                            DrawHeader(g, rect, m_DefaultBrush);
                        }
                        else
                        {
                            if (m_iFillColumn == 2 && m_iFillColumn == 1)
                            {
                                if (m_objGridIndex.iCuurentColIndex == 0)
                                {
                                    DrawHeader(g, rect, m_DefaultBrush);
                                }
                                else if (iCol == m_objGridIndex.iCuurentColIndex)
                                {
                                    DrawHeader(g, rect, m_DefaultBrush);
                                }
                                else
                                {
                                    DrawHeader(g, rect, ColumnHeaderBrush);
                                }
                            }
                            else
                            {
                                DrawHeader(g, rect, ColumnHeaderBrush);
                            }
                        }

                        // A SortColumn of -1 or less means no sort glyph. Otherwise the index
                        // moves up by one when the row header is visible: SortColumn 2 becomes
                        // display column 3.
                        if (System.Convert.ToInt16(SortColumn) > -1)
                        {
                            int i = RowHeaderVisible ? System.Convert.ToInt16(SortColumn) + 1 : System.Convert.ToInt16(SortColumn);
                            if (i == iCol)
                            {
                                // The sort glyph is an 11 by 11 box placed 20 pixels left of the
                                // column's right edge and 8 pixels below the top.
                                Rect imgRect = new Rect(new Point
                                (width - 20 - m_dScrHorz, 8), new Size
                                (11, 11));
                                DrawSortColumnImage(imgRect, g);
                            }
                        }
                        if (GC.Mandatory)
                        {
                            // Same 1-pixel mandatory strip as in the frozen branch, shifted by the
                            // scroll offset.
                            rctMandatory = new Rect(new Point(width - System.Convert.ToDouble(m_arrColumnWidth[iCol]) - m_dScrHorz, 0), new Size(1, m_arrRowHeight[0]));
                            this.DrawMandatoryRectangle(g, rctMandatory);
                        }
                        if (GridLines)
                        {
                            g.DrawLine(line, new Point(width - m_dScrHorz, 0), new Point(width - m_dScrHorz, m_arrRowHeight[0]));
                        }
                    }//End bDrawColumnHeader
                    else
                    {
                        // When only the frozen rows are being lined, the vertical line stops at
                        // their summed height instead of running the full grid height.
                        if (bFrozenRowHeight)
                        {
                            if (GridLines)
                            {
                                g.DrawLine(line, new Point(width - m_dScrHorz, dblHeightFrozenRow), new Point(width - m_dScrHorz, 0));
                            }
                        }
                        else
                        {
                            if (GridLines)
                            {
                                g.DrawLine(line, new Point(width - m_dScrHorz, m_dCalculateHeight), new Point(width - m_dScrHorz, 0));
                            }
                        }
                    }//End else bDrawColumnHeader
                    //draws the column header name.
                    if (bDrawColumnHeader)
                    {
                        if (RowHeaderVisible)
                        {
                            if (iCol > 0)
                            {
                                dTextHeight = DrawGridFormattedText(g, GetColumnName(iCount - 1), m_arrColumnWidth[iCol],
                           width - System.Convert.ToDouble(m_arrColumnWidth[iCol]) + 10 - m_dScrHorz, 0, false, GC);
                            }
                        }
                        else
                        {
                            dTextHeight = DrawGridFormattedText(g, GetColumnName(iCount), m_arrColumnWidth[iCol],
                     width - System.Convert.ToDouble(m_arrColumnWidth[iCol]) + 10 - m_dScrHorz, 0, false, GC);
                        }
                    }
                }//End  Not draw horizontal
                // iCount advances for visible columns as well as hidden ones, keeping it equal to
                // the number of columns visited.
                iCount++;
                // Keeps the tallest caption so that the header row can fit the column name that
                // wraps into the most lines.
                if (dTotalColumnHeight < dTextHeight)
                {
                    dTotalColumnHeight = dTextHeight;
                }
            }//End For
            // Row 0 is resized to the tallest caption unless a group header is active; if no
            // caption was drawn, the total stays 0 and the header height is left alone.
            if (dTotalColumnHeight > 0 && (!m_bGroupHeader))
            {
                SetRowHeight(dTotalColumnHeight, 0);
            }
        }

        /// <summary>
        /// Draws the marker of a mandatory column in the column header
        /// </summary>
        /// <param name="g"></param>
        private void DrawMandatoryRectangle(DrawingContext g, Rect rctMandatory)
        {
            // A new pen is built on every call; the marker is filled with Brushes.Red and outlined
            // 1 pixel wide.
            Pen penRed = new Pen(new SolidColorBrush(Color.FromRgb(247, 11, 11)), 1);
            g.DrawRectangle(Brushes.Red, penRed, rctMandatory);
        }

        /// <summary>
        /// Draw the grid values
        /// </summary>
        /// <param name="g"></param>
        /// <param name="strText"></param>
        /// <param name="dMaxWidth"></param>
        /// <param name="dStartPoint"></param>
        /// <param name="dEndPoint"></param>
        /// <returns></returns>
        private double DrawGridFormattedText(DrawingContext g, object strText, double dMaxWidth, double dStartPoint, double dEndPoint, bool bDrawMergedCells)
        {
            // A null value is drawn as an empty string, which yields a single empty line of
            // height, not an exception.
            if (strText == null)
                strText = string.Empty;
            // This overload ignores column fonts: the text is always Verdana 12 in black, measured
            // with en-us culture.
            FormattedText formattedText = new FormattedText(strText.ToString(), CultureInfo.GetCultureInfo("en-us"),
               FlowDirection.LeftToRight,
                                      new Typeface("Verdana"),
                                      12, System.Windows.Media.Brushes.Black);
            formattedText.MaxTextWidth = dMaxWidth;
            // Text wraps at dMaxWidth and stops after 10 lines, so the returned height is at most
            // ten lines' worth.
            formattedText.MaxLineCount = 10;
            if (bDrawMergedCells)
                formattedText.TextAlignment = TextAlignment.Center;
            // dStartPoint is used as the x coordinate and dEndPoint as the y coordinate of the
            // text origin.
            TransFormAndDrawText(formattedText, dStartPoint, dEndPoint, g);

            // Returns the wrapped height so that callers can grow the row or header to fit the
            // text.
            return formattedText.Height;
        }

        /// <summary>
        /// Draws the text with the font information of the column
        /// </summary>
        /// <param name="g"></param>
        /// <param name="strText"></param>
        /// <param name="dMaxWidth"></param>
        /// <param name="dStartPoint"></param>
        /// <param name="dEndPoint"></param>
        /// <param name="bDrawMergedCells"></param>
        /// <param name="gc"></param>
        /// <returns></returns>
        private double DrawGridFormattedText(DrawingContext g, object strText, double dMaxWidth, double dStartPoint, double dEndPoint, bool bDrawMergedCells, GridColumnDetails gc)
        {
            // Passes iRow 0, so the row-style lookup in the full overload uses the m_arrRowType
            // entry for row 0, the header row.
            return this.DrawGridFormattedText(g, strText, dMaxWidth, dStartPoint, dEndPoint, bDrawMergedCells, gc, 0);
        }

        /// <summary>
        /// Draws text with the column's font family, size and colour, applies the bold or italic
        /// style stored for row iRow, and aligns the text according to the column, adjusting the
        /// width and the x position by m_dMargin. Header captions pass a y of 0 and cells pass a
        /// positive row top, and that difference selects the margin rules below.
        /// </summary>
        private double DrawGridFormattedText(DrawingContext g, object strText, double dMaxWidth, double dStartPoint, double dEndPoint, bool bDrawMergedCells, GridColumnDetails gc, int iRow)
        {
            if (strText == null)
                strText = string.Empty;

            //Gets the font information of the column
            Focus.Common.DataStructs.FontClass _fc = this.GetFontInfo(gc);
            SolidColorBrush _bkGroundColor = new SolidColorBrush();
            // The colour comes from the column's Foreground font setting and is used as the text
            // brush.
            _bkGroundColor.Color = generalMethods.ConvertToColor(_fc.Foreground);
            FontStyle _fontStyle = FontStyles.Normal;
            FontWeight _fontWeight = FontWeights.Normal;
            // Rows without an m_arrRowType entry, and rows typed Normal, keep normal style and
            // weight.
            if (this.m_arrRowType.ContainsKey(iRow))
            {
                switch ((FormatType)this.m_arrRowType[iRow])
                {
                    case FormatType.Normal: { }; break;
                    case FormatType.Italic:
                        {
                            _fontStyle = FontStyles.Italic;
                            break;
                        }
                    case FormatType.Bold:
                        {
                            _fontWeight = FontWeights.Bold;
                            break;
                        }
                    case FormatType.BoldItalic:
                        {
                            _fontWeight = FontWeights.Bold;
                            _fontStyle = FontStyles.Italic;
                            break;
                        }
                }
            }
            FormattedText formattedText = new FormattedText(strText.ToString(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new System.Windows.Media.FontFamily(_fc.FontFamily), _fontStyle, _fontWeight, new System.Windows.FontStretch()), _fc.FontSize, _bkGroundColor);

            formattedText.MaxTextWidth = dMaxWidth;
            formattedText.MaxLineCount = 10;
            //FormattedText.TextAlignment is an enumeration allowing text to be Left, Right, Center or Justified within its bounding box (as defined by the MaxTextWidth and MaxTextHeight properties).
            if (gc.ColumnAlignment == global::Focus.Common.DataStructs.ColumnAlignment.Center)
                formattedText.TextAlignment = TextAlignment.Center;
            else if (gc.ColumnAlignment == global::Focus.Common.DataStructs.ColumnAlignment.Right)
            {
                formattedText.TextAlignment = TextAlignment.Right;
                // Right-aligned text gets a narrower wrap width: with dMaxWidth 100 and m_dMargin
                // 3, a cell (y > 0) gets 97 and a header (y 0) gets 91.
                formattedText.MaxTextWidth = dMaxWidth - m_dMargin - (dEndPoint > 0 ? 0d : 2 * m_dMargin);
            }
            else
            {
                formattedText.TextAlignment = TextAlignment.Left;
                // Left-aligned header text moves left by m_dMargin, cancelling part of the
                // caller's +10 offset, while cell text moves right by m_dMargin.
                dStartPoint += (dEndPoint) == 0 ? -m_dMargin : m_dMargin;
            }
            // Merged cells are always centred, overriding the column alignment chosen above.
            if (bDrawMergedCells)
            {
                formattedText.TextAlignment = TextAlignment.Center;
            }
            // A y of 0 is replaced by m_dMargin, so header captions sit m_dMargin below the top
            // edge.
            dEndPoint = dEndPoint > 0 ? dEndPoint : m_dMargin;
            TransFormAndDrawText(formattedText, dStartPoint, dEndPoint, g);
            return formattedText.Height;
        }

        /// <summary>
        /// Draws one cell value that may span several columns or rows. If iStartColIndex lies past
        /// iColCOunt, the cell spans columns iColCOunt through iStartColIndex. Otherwise, if
        /// iStartRowIndex lies below iCnt, it spans rows iCnt through iStartRowIndex. Otherwise it
        /// is drawn as a plain cell. A span is filled with m_brMainGrid to cover the interior grid
        /// lines and then outlined; dTextHeight returns the text height by ref.
        /// </summary>
        private void DrawIfMergedCells(double dblX, double dblY, int iStartColIndex, ref int iColCOunt, object
            strValue, ref double dTextHeight, int iStartRowIndex, int iCnt, double dColLocation, DrawingContext g,
            bool bHorizontal, bool bDrawFrozenRowText, bool bDrawFrozenColumnText = false)
        {
            // m_arrRowWidth[iCnt - 1] is used as the top y of row iCnt.
            double dHeightOfTheRow = m_arrRowWidth[iCnt - 1];
            Rect rctMergedCells = new Rect();
            // For the row just below the freeze boundary, the top is kept when the gap between the
            // two coordinates holds the row height; otherwise it becomes the bottom minus the
            // height. For example, 100 and 120 with height 25 gives 95.
            if (m_iFreezeRowIndex > -1 && m_iFreezeRowIndex == iCnt - 1)
            {
                dHeightOfTheRow = (m_arrRowWidth[iCnt] - m_arrRowWidth[iCnt - 1]) >= m_arrRowHeight[iCnt] ?
                 m_arrRowWidth[iCnt - 1] : m_arrRowWidth[iCnt] - m_arrRowHeight[iCnt];
            }
            if (iStartColIndex > iColCOunt)
            {
                int j = iColCOunt;
                // The returned location is used as column j's right edge, since its left edge is
                // taken as that value minus m_arrColumnWidth[j].
                double dColumnLocation = getColumnLocation(j, true);

                double dNoOfColumns = 0; ;
                // The span width includes both end columns: j 2 to iStartColIndex 4 with widths
                // 80, 60 and 70 gives 210.
                for (int i = j; i <= iStartColIndex; i++)
                {
                    dNoOfColumns += m_arrColumnWidth[i];
                }
                if (bHorizontal)
                {
                    rctMergedCells = new Rect(new Point(dblX, dblY), new Size(dNoOfColumns, m_arrRowHeight[iCnt]));
                }
                else
                {
                    // Without bHorizontal, the span starts at column j's scrolled left edge and at
                    // the row top, and is one row tall.
                    rctMergedCells = new Rect(new
                           Point(dColumnLocation - m_arrColumnWidth[j] - m_dScrHorz, dHeightOfTheRow),
                     new Size(dNoOfColumns, m_arrRowHeight[iCnt]));
                }
                g.DrawRectangle(m_brMainGrid, new Pen(m_brGridlines, 1), rctMergedCells);
                // Frozen-column text is placed without subtracting m_dScrHorz, so it stays put
                // while the grid scrolls.
                if (bDrawFrozenColumnText)
                {
                    // The tree column's text is shifted right by GetTreeColumnDrawingMargin and
                    // placed 5 below the row top; other columns start half the span's height below
                    // the top.
                    if (j == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, dNoOfColumns, dColumnLocation -
                                m_arrColumnWidth[j] + GetTreeColumnDrawingMargin(iCnt, dColumnLocation, j),
                                dHeightOfTheRow + 5, true);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, dNoOfColumns, dColumnLocation -
                                m_arrColumnWidth[j], dHeightOfTheRow + rctMergedCells.Height / 2, true);
                    }
                }
                else
                {
                    if (j == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, dNoOfColumns, dColumnLocation -
                                m_arrColumnWidth[j] - m_dScrHorz + GetTreeColumnDrawingMargin(iCnt, dColumnLocation, j),
                                dHeightOfTheRow + 5, true);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, dNoOfColumns, dColumnLocation -
                                m_arrColumnWidth[j] - m_dScrHorz, dHeightOfTheRow
                                + rctMergedCells.Height / 2, true);
                    }
                }
                // Moving the caller's column counter to the span's last column makes its loop
                // resume after the merged columns instead of drawing them again.
                iColCOunt = iStartColIndex;

            }
            else if (iStartRowIndex > iCnt)
            {
                double dNoOf_Rows = 0;

                // The span height includes both end rows, each taken from m_arrRowHeight.
                for (int i = iCnt; i <= iStartRowIndex; i++)
                {
                    dNoOf_Rows += m_arrRowHeight[i];
                }
                if (bHorizontal)
                {
                    rctMergedCells = new Rect(new Point(dblX, dblY), new Size(m_arrColumnWidth[iColCOunt], dNoOf_Rows));
                }
                else
                {
                    rctMergedCells = new Rect(new
                                Point(dColLocation - m_arrColumnWidth[iColCOunt] - m_dScrHorz, dHeightOfTheRow),
                                new Size(m_arrColumnWidth[iColCOunt], dNoOf_Rows));
                }
                // As with column spans, the fill hides grid lines inside the merged rows and the
                // pen redraws the outer border.
                g.DrawRectangle(m_brMainGrid, new Pen(m_brGridlines, 1), rctMergedCells);
                if (bDrawFrozenColumnText)
                {
                    if (iColCOunt == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                             - m_arrColumnWidth[iColCOunt] + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dHeightOfTheRow + 5, true);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                                    - m_arrColumnWidth[iColCOunt], dHeightOfTheRow + rctMergedCells.Height / 2, true);
                    }
                }
                else
                {
                    if (iColCOunt == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                             - m_arrColumnWidth[iColCOunt] - m_dScrHorz + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dHeightOfTheRow + 5, true);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                                      - m_arrColumnWidth[iColCOunt] - m_dScrHorz, dHeightOfTheRow + rctMergedCells.Height / 2, true);
                    }
                }
            }
            else
            {
                // A plain cell gets no rectangle; its text is drawn 5 below the row top with
                // centring off, using the fixed Verdana overload.
                if (bDrawFrozenColumnText)
                {
                    if (iColCOunt == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                             - m_arrColumnWidth[iColCOunt] + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dHeightOfTheRow + 5, false);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                                    - m_arrColumnWidth[iColCOunt], dHeightOfTheRow + 5, false);
                    }
                }
                else
                {
                    if (iColCOunt == m_iTreeColumnIndex)
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                            - m_arrColumnWidth[iColCOunt] - m_dScrHorz + GetTreeColumnDrawingMargin(iCnt, dColLocation, iColCOunt), dHeightOfTheRow + 5, false);
                    }
                    else
                    {
                        dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iColCOunt], dColLocation
                                    - m_arrColumnWidth[iColCOunt] - m_dScrHorz, dHeightOfTheRow + 5, false);
                    }
                }
            }
        }

        /// <summary>
        /// This is the span where the grid rows are drawn.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="dRowLocation"></param>
        /// <param name="dColLocation"></param>
        /// <param name="bDrawFrozenRowText"></param>
        private void DrawText(DrawingContext g, double dRowLocation, double dColLocation, bool bDrawFrozenRowText)
        {
            // Draws the data rows, from row 1 up to the last edited row, for the frozen-row pass
            // or the normal pass selected by bDrawFrozenRowText. Each cell is drawn by its column
            // type, merge settings and freeze position, then each row is resized to its tallest
            // text. After a pass that is not cut short, the total grid height and MainGrid.Height
            // are recomputed.
            int r;
            int iCol = 0;
            double dTextHeight;
            double dTotalRowHeight = 0d;
            // arrSkip has one slot per display column. A positive value makes that column skip
            // rows up to and including that number, and the array is handed to
            // GetValueForRowMerge.
            int[] arrSkip = new int[m_iGrColumns];
            object strValue = null;
            GridColumnDetails GC = null;
            // Rows whose coordinate lies beyond the control height plus the header row height end
            // the loop, since they fall below the visible area.
            double maxHeight = this.ActualHeight + m_arrRowHeight[0];
            // Row 0 is the header, so data rows start at 1 and stop at the last edited row rather
            // than at GridRows.
            int iLastEditIndex = this.GetLastEditRowIndex();
            for (r = 1; r <= iLastEditIndex; r++)
            {
                if (m_arrRowWidth[r] > maxHeight)
                {
                    //this is the bottom limit of the WPF window
                    break;
                }
                // Rows with zero height are hidden and draw nothing.
                if (m_arrRowHeight[r] != 0)
                {
                    if (m_arrRowWidth[r - 1] < 0)
                        continue;
                    else
                    {
                        //Some rows will not be present as we are going into a number of level. The data will be in hidden coloumn
                        //In this situtation all the coloumns till the above row parent will be Null.
                        //This means that when data reports to View grid only the required coloumn will be populated and the row will be overall null
                        //when the data is null we dont need to draw  the same. no value will be there
                        //this case happens when rows are made visible or hidden
                        if (bDrawFrozenRowText)
                        {
                            // The frozen pass returns at the first row past the freeze index,
                            // which also skips the height recalculation at the end of the method.
                            if (r > m_iFreezeRowIndex)
                                return;
                        }
                        dColLocation = dTotalRowHeight = dTextHeight = 0;
                        dRowLocation = r == this.GridRows ? m_arrRowWidth[r - 1] : m_arrRowWidth[r];
                        for (iCol = 0; iCol < m_iGrColumns; iCol++)
                        {
                            // Display column 0 is the row header when it is visible, and it has no
                            // Columns entry.
                            if (RowHeaderVisible && iCol == 0)
                                continue;
                            GC = Columns[RowHeaderVisible ? iCol - 1 : iCol];
                            if (GC.SuperHidden || GC.Hidden)
                                continue;
                            strValue = this.GetValueFromArray(r, iCol);
                            dColLocation = getColumnLocation(iCol, true);

                            // Checkbox cells draw their box whatever the cell value is, then move
                            // straight to the next column.
                            if (GC.ColumnType == GridColumnType.CheckBox)
                            {
                                this.DrawRectangleForCheckbox(g, r, m_arrRowWidth[r - 1] + 5, false, 0, dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz, iCol);
                                continue;
                            }
                            else if (GC.ColumnType == GridColumnType.PopUp)
                            {
                                // Pop-up cells do not continue here, so their value still goes on
                                // to the text paths below.
                                this.DrawPopUpIcon(g, r, m_arrRowWidth[r - 1] + 2, dColLocation - m_dScrHorz, iCol);
                            }
                            else if (GC.ColumnType == GridColumnType.Image)
                            {
                                //Skips the cell when it has no value
                                if (!IsNotNullOrEmpty(strValue))
                                    continue;
                                // The image is stretched over the whole cell, from the row top
                                // with the column's width and the row's height.
                                Rect rectImage = new Rect(new Point(dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz, m_arrRowWidth[r - 1]),
                                new Size(m_arrColumnWidth[iCol], m_arrRowHeight[r]));
                                DrawImageInCell(strValue, g, rectImage);
                                continue;
                            }
                            // Empty cells draw nothing and add nothing to the row height.
                            if (IsNotNullOrEmpty(strValue))
                            {
                                int iStartRowIndex = r;
                                int iGrRows = GridRows;

                                int iStartColIndex = iCol;
                                int iStartRowQuery = r;

                                // A cell covered by a vertical merge from a row above is skipped,
                                // so the merged value is not drawn twice.
                                if (arrSkip[iCol] > 0 && arrSkip[iCol] >= r)
                                    continue;
                                // With both merges on, the cells to the right are probed first.
                                // Rows below are probed only if iStartColIndex has not moved past
                                // iCol, so a cell found to span columns is not also spanned
                                // downward.
                                if (GC.RowMerge && ColumnMerge)
                                {
                                    if (iCol > 0)
                                        GetValueFromArray(r, (iCol + 1), ref iStartColIndex, ref iStartRowQuery, strValue, false);
                                    if (r > 0 && iStartColIndex <= iCol)
                                        GetValueForRowMerge(r + 1, (iCol), ref iStartColIndex, ref iStartRowQuery, strValue, arrSkip, GC);
                                }
                                else if (GC.RowMerge)
                                {
                                    if (r > 0 && iStartColIndex <= iCol)
                                        GetValueForRowMerge(r + 1, (iCol), ref iStartColIndex, ref iStartRowQuery, strValue, arrSkip, GC);
                                }
                                else if (ColumnMerge)
                                {
                                    if (iCol > 0)
                                        GetValueFromArray(r, (iCol + 1), ref iStartColIndex, ref iStartRowQuery, strValue, false);

                                }
                                // With frozen rows, the frozen pass draws only rows up to the
                                // freeze index and the normal pass only the rows after it; the
                                // drawing code for the two passes is otherwise the same.
                                if (m_iFreezeRowIndex > -1)
                                {
                                    if (bDrawFrozenRowText)
                                    {
                                        if (r <= m_iFreezeRowIndex)
                                        {
                                            if (GC.RowMerge || ColumnMerge)
                                            {
                                                // iCol is passed by ref, so a column span moves this
                                                // loop past the merged columns.
                                                DrawIfMergedCells(0, 0, iStartColIndex, ref iCol, strValue, ref dTextHeight,
                            iStartRowQuery, r, dColLocation, g, false, true, false);
                                            }
                                            else
                                            {
                                                if (iCol == m_iTreeColumnIndex)
                                                {
                                                    dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol], dColLocation
                                                - m_arrColumnWidth[iCol] - m_dScrHorz + GetTreeColumnDrawingMargin(r, dColLocation, iCol), m_arrRowWidth[r - 1] + 5, false, GC);
                                                }
                                                else if (GC.ColumnType == GridColumnType.CheckBox)
                                                {
                                                    this.DrawRectangleForCheckbox(g, r, m_arrRowWidth[r - 1] + 5, false, 0, dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz, iCol);
                                                }
                                                else if (GC.ColumnType == GridColumnType.PopUp)
                                                {
                                                    this.DrawPopUpIcon(g, r, m_arrRowWidth[r - 1] + 2, dColLocation - m_dScrHorz, iCol);
                                                }
                                                else
                                                {
                                                    dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol], dColLocation
                                                - m_arrColumnWidth[iCol] - m_dScrHorz, m_arrRowWidth[r - 1] + 5, false, GC);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (r > m_iFreezeRowIndex)
                                        {
                                            if (GC.RowMerge || ColumnMerge)
                                            {
                                                DrawIfMergedCells(0, 0, iStartColIndex, ref iCol, strValue, ref dTextHeight,
                            iStartRowQuery, r, dColLocation, g, false, false, false);
                                            }
                                            else
                                            {
                                                if (iCol == m_iTreeColumnIndex)
                                                {
                                                    dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol], dColLocation
                                                - m_arrColumnWidth[iCol] - m_dScrHorz + GetTreeColumnDrawingMargin(r, dColLocation, iCol), m_arrRowWidth[r - 1] + 5, false, GC);
                                                }
                                                else if (GC.ColumnType == GridColumnType.CheckBox)
                                                {
                                                    this.DrawRectangleForCheckbox(g, r, m_arrRowWidth[r - 1] + 5, false, 0, dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz, iCol);
                                                }
                                                else if (GC.ColumnType == GridColumnType.PopUp)
                                                {
                                                    this.DrawPopUpIcon(g, r, m_arrRowWidth[r - 1] + 2, dColLocation - m_dScrHorz, iCol);
                                                }
                                                else
                                                {
                                                    dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol], dColLocation
                                                - m_arrColumnWidth[iCol] - m_dScrHorz, m_arrRowWidth[r - 1] + 5, false, GC);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (GC.RowMerge || ColumnMerge)
                                    {
                                        DrawIfMergedCells(0, 0, iStartColIndex, ref iCol, strValue, ref dTextHeight,
                             iStartRowQuery, r, dColLocation, g, false, false, false);
                                    }
                                    else
                                    {
                                        if (iCol == m_iTreeColumnIndex)
                                        {
                                            // Without frozen rows, tree-column text sits 2 below
                                            // the row top, where the frozen-row paths use 5.
                                            dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol], dColLocation
                                                - m_arrColumnWidth[iCol] - m_dScrHorz + GetTreeColumnDrawingMargin(r, dColLocation, iCol), m_arrRowWidth[r - 1] + 2, false, GC);
                                        }
                                        else if (GC.ColumnType == GridColumnType.CheckBox)
                                        {
                                            this.DrawRectangleForCheckbox(g, r, m_arrRowWidth[r - 1] + 5, false, 0, dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz, iCol);
                                        }
                                        else if (GC.ColumnType == GridColumnType.PopUp)
                                        {
                                            this.DrawPopUpIcon(g, r, m_arrRowWidth[r - 1] + 2, dColLocation - m_dScrHorz, iCol);
                                            // The pop-up text is drawn with row iRow's bold or
                                            // italic style applied.
                                            dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol], dColLocation
                                              - m_arrColumnWidth[iCol] - m_dScrHorz, m_arrRowWidth[r - 1] + 5, false, GC, r);
                                        }
                                        else if (m_arrSearchIndex.Length != 0 && m_arrSearchIndex[0] == r && m_arrSearchIndex[1] == iCol)
                                        {
                                            FormattedText formattedText = new FormattedText(strValue.ToString(), CultureInfo.GetCultureInfo("en-us")
                                                ,
                                                  FlowDirection.LeftToRight,
                                                    new Typeface("Verdana"), 12,
                                                        System.Windows.Media.Brushes.Red);
                                            formattedText.MaxTextWidth = m_arrColumnWidth[iCol];
                                            formattedText.MaxLineCount = 10;
                                            double dTrnsfrmX = dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz;

                                            TransFormAndDrawText(formattedText, dTrnsfrmX, m_arrRowWidth[r - 1] + 5, g);
                                            dTextHeight = formattedText.Height;
                                        }
                                        else
                                        {
                                            //Format the decimal column
                                            if (GC.DataType == ColumnDataType.Decimal && strValue != null)
                                                strValue = Convert.ToDecimal(strValue).ToString(string.Format("N{0}", GC.Precision), m_objCulture);
                                            // Decimal values were formatted above with "N" plus
                                            // the column precision in m_objCulture: precision 2
                                            // turns 1234.5 into 1,234.50 in a culture that groups
                                            // digits with commas.
                                            dTextHeight = DrawGridFormattedText(g, strValue, m_arrColumnWidth[iCol],
                                            dColLocation - m_arrColumnWidth[iCol] - m_dScrHorz, m_arrRowWidth[r - 1] + 5, false, GC, r);
                                        }
                                    }
                                }
                                // Tracks the tallest cell in the row, so that wrapped text in any
                                // one column sets the row's height.
                                if (dTotalRowHeight < dTextHeight)
                                {
                                    dTotalRowHeight = dTextHeight;
                                }
                            }//End value != null
                        }
                        // Only rows with drawn text are resized; rows with only checkboxes, images
                        // or empty cells keep their height.
                        if (dTotalRowHeight > 0)
                        {
                            SetRowHeight(dTotalRowHeight, r);
                        }
                    }//End non Negative
                }//End row height check
            }//End For
            // The total height sums rows 0 through GridRows inclusive, so the header row is
            // counted too.
            m_dCalculateHeight = 0;
            for (int iRowHeight = 0; iRowHeight <= this.GridRows; iRowHeight++)
            {
                m_dCalculateHeight = m_dCalculateHeight + m_arrRowHeight[iRowHeight];
            }
            // MainGrid is sized to that total, and m_dCalculateHeight is what DrawGridColumnLines
            // uses as the length of its vertical lines.
            MainGrid.Height = m_dCalculateHeight;
        }

        private void DrawRectangleForCheckbox(DrawingContext g, int r, double height, bool
    blnFrozenContext, double dHorizontalScroll, double dRectStartLocation, int Col)
        {
            try
            {
                // The 12 by 12 box starts 10 pixels right of the cell's left edge, at the y given
                // by height.
                dRectStartLocation = dRectStartLocation + 10;
                Rect rectangleBase = new Rect(new Point
                (dRectStartLocation, height), new Size
                (12, 12));
                System.Windows.Media.Pen ar = new Pen(Brushes.Black, 1d);

                g.DrawRectangle(Brushes.Transparent, ar, rectangleBase);
                BitmapImage _bmp = new BitmapImage();

                // Takes the first checkbox entry for this column. If none exists, indexing the
                // empty array throws and the catch below logs it; the box outline has already been
                // drawn by then.
                CheckBoxControl _obj = m_lstCheckboxStatus.Where(p => p.iColumnIndex == Col).ToArray()[0];
                if (_obj.IsChecked[r])
                {
                    _bmp.BeginInit();
                    _bmp.UriSource = new Uri(@"pack://application:,,,/FControls;component/Resources/Check.jpg");
                    _bmp.EndInit();
                    // The check image is shrunk to 10 by 10 and moved 1.5 pixels inward so that it
                    // sits inside the box outline.
                    rectangleBase.Width = rectangleBase.Height = 10;
                    rectangleBase.X = rectangleBase.X + 1.5;
                    rectangleBase.Y = rectangleBase.Y + 1.5;
                    g.DrawImage(_bmp, rectangleBase);
                }
                dRectStartLocation = dRectStartLocation + 25;
                // Stores the position as a string of X, separator and Y. For a checked cell this
                // is the inner image origin, offset by 1.5; otherwise it is the box origin.
                _obj.arrControlPosition[r] = rectangleBase.X + global::Focus.Common.DataStructs.FConvert.SEPARATOR + rectangleBase.Y;
            }
            catch (Exception error)
            {
                General.TraceError(error.Message);
            }
        }
        /// <summary>
        /// Draws the popup icon of the cell. No icon is drawn at present.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="r"></param>
        /// <param name="height"></param>
        /// <param name="dRectStartLocation"></param>
        /// <param name="Col"></param>
        private void DrawPopUpIcon(DrawingContext g, int r, double height, double dRectStartLocation, int Col)
        {

        }
        /// <summary>
        /// Draws a cell image from one of two kinds of value. A string is a file name under the
        /// assembly's Resources folder, loaded through a pack URI. A byte array is decoded in
        /// memory. Values of any other type draw nothing, and load or decode errors are logged
        /// through General.TraceError.
        /// </summary>
        private void DrawImageInCell(object objFile, DrawingContext g, System.Windows.Rect rct)
        {
            try
            {
                System.Windows.Rect rctImage = rct;
                BitmapImage _bmp = new BitmapImage();
                if (objFile.GetType() == typeof(string))
                {
                    _bmp.BeginInit();
                    _bmp.UriSource = new Uri(@"pack://application:,,,/FControls;component/Resources/" + objFile);
                    _bmp.EndInit();
                    g.DrawImage(_bmp, rctImage);
                }
                //if the image information is being received as byte[]
                else if (objFile.GetType() == typeof(byte[]))
                {
                    using (System.IO.MemoryStream strm = new System.IO.MemoryStream((byte[])objFile, 0, (((byte[])objFile).Length - 0)))
                    {
                        _bmp = new BitmapImage();
                        _bmp.BeginInit();
                        // OnLoad makes the image read the whole stream during EndInit, so it can
                        // still be drawn after the using block has disposed the stream.
                        _bmp.CacheOption = BitmapCacheOption.OnLoad;
                        _bmp.StreamSource = strm;
                        // The image is decoded at 200 pixels wide, then stretched into the cell
                        // rectangle when drawn.
                        _bmp.DecodePixelWidth = 200;
                        _bmp.EndInit();
                    }

                    g.DrawImage(_bmp, rctImage);
                }
            }
            catch (Exception Error)
            {
                General.TraceError(Error.Message);
            }
        }

        /// <summary>
        /// Draws the column header for the frozen column text
        /// </summary>
        /// <param name="iFrozenColumn"></param>
        /// <param name="width"></param>
        /// <param name="g"></param>
        private void DrawFrozenColumnHeader(int iFrozenColumn, double width, DrawingContext g)
        {
            // A negative frozen index means there are no frozen columns, so nothing is drawn.
            if (iFrozenColumn >= 0)//checks if has a frozen column
            {
                for (int i = 0; i <= m_iGrColumns - 1; i++)
                {
                    // Columns flagged as hidden or super-visible are skipped without adding width,
                    // so later frozen headers close up behind them.
                    if (!m_arrIsHiddenColumns[i] && !m_arrIsSuperVisibleColumns[i])
                    {
                        // The loop ends at the first visible column past the frozen index; hidden
                        // columns past it are skipped but do not end the loop.
                        if (System.Convert.ToInt32(i) > iFrozenColumn)
                            break;
                        width = width + m_arrColumnWidth[i];
                        Rect rect = new Rect(new Point(width - System.Convert.ToDouble(m_arrColumnWidth[i]), 0), new Size((double)m_arrColumnWidth[i], m_arrRowHeight[0]));
                        // Frozen headers always use ColumnHeaderBrush and the fixed Verdana
                        // overload, with no highlight, sort glyph or mandatory marker.
                        DrawHeader(g, rect, ColumnHeaderBrush);
                        if (RowHeaderVisible)
                        {
                            if (i > 0)
                                DrawGridFormattedText(g, GetColumnName(i - 1), m_arrColumnWidth[i],
                                    width - System.Convert.ToDouble(m_arrColumnWidth[i]) + 10, 0, false);
                        }
                        else
                        {
                            DrawGridFormattedText(g, GetColumnName(i), m_arrColumnWidth[i],
                                    width - System.Convert.ToDouble(m_arrColumnWidth[i]) + 10, 0, false);
                        }
                    }
                }
            }
        }
    }
}
