using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using Transitionals;

namespace FControls
{
    /// <summary>
    /// This class for paginating a Fgrid
    /// </summary>
    public class FGridPaginator : DocumentPaginator
    {
        #region Members
        /// <summary>
        /// Member rows per page
        /// </summary>
        private int m_iRowsPerPage = 0;
        /// <summary>
        /// the grid to be paginated
        /// </summary>
        private FGrid m_grid = null;
        /// <summary>
        /// the page size
        /// </summary>
        private Size m_sizeOfPage;

        #endregion

        #region Properties

        /// <summary>
        /// Property that represents the Grid to be printed
        /// </summary>
        public FGrid Grid
        {
            get { return m_grid; }
            set { m_grid = value; }
        }

        #endregion

        #region DocumentPaginator Members

        /// <summary>
        /// Returns a page
        /// </summary>
        /// <param name="pageNumber">
        /// Number of the page to return
        /// </param>
        /// <returns>document page</returns>
        public override DocumentPage GetPage(int pageNumber)
        {
            // Row state lives in a static field of PageElement, so pages have to be requested in
            // order 0, 1, 2 and so on; asking for a page out of order continues from wherever the
            // last rendered page stopped.
            PageElement pageCanvas = new PageElement(pageNumber == 0 ? 0 : PageElement.CurrentRow(), m_grid);

            pageCanvas.Width = PageSize.Width;

            pageCanvas.Height = PageSize.Height;

            // Page rows are drawn in OnRender, which advances the static row counter, so the
            // counter only moves once the page is actually rendered.
            pageCanvas.Measure(PageSize);
            pageCanvas.Arrange(new Rect(new Point(0, 0), PageSize));
            return new DocumentPage(pageCanvas);
        }

        /// <summary>
        /// Gets if is the page count is valid
        /// </summary>
        public override bool IsPageCountValid
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the page count
        /// </summary>
        public override int PageCount
        {
            get
            {
                // One extra row is counted for the header. For example, 50 rows at 40 rows per
                // page gives ceil(51/40) = 2 pages. If PageSize has not been set, m_iRowsPerPage
                // is 0 and the double division gives infinity, so the int cast does not give a
                // real count.
                return (int)Math.Ceiling(((double)(m_grid.GridRows + 1) / m_iRowsPerPage));
            }
        }

        /// <summary>
        /// Gets or sets the size of the page
        /// </summary>
        public override Size PageSize
        {
            get
            {
                return m_sizeOfPage;
            }
            set
            {
                m_sizeOfPage = value;
                // The rows per page are recalculated from the height every time PageSize is set,
                // so PageCount depends on the page size being assigned first.
                m_iRowsPerPage = PageElement.RowsPerPage(m_sizeOfPage.Height);
            }
        }

        /// <summary>
        /// Gets the DocumentPaginatorSource
        /// </summary>
        public override IDocumentPaginatorSource Source
        {
            get
            {
                // There is no source document, so a null is returned.
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Page element for printing fgrid
    /// </summary>
    public class PageElement : UserControl
    {
        #region Members

        /// <summary>
        /// member page margin
        /// </summary>
        private const int m_iPageMargin = 36;
        /// <summary>
        /// member line height
        /// </summary>
        private const int m_iLineHeight = 23;

        /// <summary>
        /// member current row being printed
        /// </summary>
        static int m_iCurrentRow = 0;
        /// <summary>
        /// hte Fgrid to be printed
        /// </summary>
        private FGrid m_grid = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor takes in parameters and sets the properties
        /// </summary>
        /// <param name="iCurrentRow">
        ///current row</param>
        /// <param name="grid">the grid to be printed</param>
        public PageElement(int iCurrentRow, FGrid grid)
        {
            Margin = new Thickness(m_iPageMargin);
            m_iCurrentRow = iCurrentRow;
            m_grid = grid;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the number of rows that will be contained per page
        /// </summary>
        /// <param name="dHeight">Height of the page</param>
        /// <returns>number of rows</returns>
        public static int RowsPerPage(double dHeight)
        {
            // Two margins and the header line are taken off the height, then the rest is divided
            // by the line height. For example, with a height of 1056, (1056 - 72 - 23) / 23 =
            // 41.78, which rounds down to 41 rows.
            return (int)Math.Floor(((dHeight - (m_iPageMargin * 2) - m_iLineHeight) /
                (m_iLineHeight * 1)));
        }

        /// <summary>
        /// Returns the current row
        /// </summary>
        /// <returns>the current row</returns>
        public static int CurrentRow()
        {
            return m_iCurrentRow;
        }

        /// <summary>
        /// Performs the drawing of the page
        /// </summary>
        /// <param name="dc">Drawing context</param>
        protected override void OnRender(DrawingContext dc)
        {
            if (m_grid == null || m_grid.Columns == null)
            {
                return;
            }

            int iCol = 0;
            double dRowHeight = 0;

            Point Pt = new Point(m_iPageMargin, m_iPageMargin);

            GridColumnDetails gc = null;

            for (iCol = 0; iCol < m_grid.Columns.Count; iCol++)
            {
                if (m_grid.Columns[iCol].Hidden)
                {
                    continue;
                }

                // Columns that would go past the right margin are cut off, not carried over to
                // another page.
                if (Pt.X + m_iPageMargin >= ActualWidth - (m_iPageMargin * 2))
                {
                    break; // 2 Page margin
                }

                gc = (GridColumnDetails)m_grid.Columns[iCol];

                FormattedText txt = MakeText(gc.HeaderText, gc);

                dc.DrawText(txt, Pt);

                Pt.X += gc.Width;

                dRowHeight = dRowHeight < txt.Height ? txt.Height : dRowHeight;
            }

            // The rule is drawn 2 units above the bottom of the header and the offset is added
            // back below, so the first row starts right under the text.
            Pt.Y += dRowHeight - 2;

            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, Pt.Y), new Point(Pt.X, Pt.Y));

            Pt.X = m_iPageMargin;

            Pt.Y += 2;


            while (m_iCurrentRow < m_grid.GridRows)
            {
                // Rows stop once the next row would reach into the bottom margins. The height
                // tested is the previous row's height, not that of the row about to be drawn.
                if (Pt.Y + m_iPageMargin >= ActualHeight - (m_iPageMargin * 2) - dRowHeight) // 2 Page margin
                {
                    break;
                }

                dRowHeight = 0;

                // When a row header is shown, the column index is offset by one so it lines up
                // with the value array, which has an extra leading column and row.
                for (iCol = (m_grid.RowHeaderVisible ? 1 : 0); iCol < m_grid.Columns.Count + (m_grid.RowHeaderVisible ? 1 : 0); iCol++)
                {
                    if (Pt.X + m_iPageMargin >= ActualWidth - (m_iPageMargin * 2))
                    {
                        break; // 2 Page margin
                    }

                    gc = (GridColumnDetails)m_grid.Columns[iCol - (m_grid.RowHeaderVisible ? 1 : 0)];

                    if (gc.Hidden)
                    {
                        continue;
                    }

                    // GetValueFromArray has to return a non-null value, because ToString is called
                    // on it directly.
                    FormattedText txt = MakeText(m_grid.GetValueFromArray(m_iCurrentRow + (m_grid.RowHeaderVisible ? 1 : 0), iCol).ToString(), gc);

                    dc.DrawText(txt, Pt);

                    Pt.X += gc.Width;

                    dRowHeight = dRowHeight < txt.Height ? txt.Height : dRowHeight;
                }

                Pt.Y += dRowHeight;

                Pt.X = m_iPageMargin;

                // The static counter carries the next row over into the following GetPage call.
                m_iCurrentRow++;
            }

            FormattedText txt2 = MakeText("a ", gc);

            // Text drawn at the far bottom-right corner lies outside the arranged area.
            dc.DrawText(txt2, new Point(ActualWidth, ActualHeight));
        }

        /// <summary>
        /// Makes a formatted text with the parameters of string and grid column
        /// </summary>
        /// <param name="strText">text</param>
        /// <param name="gc">grid column</param>
        /// <returns></returns>
        static FormattedText MakeText(string strText, GridColumnDetails gc)
        {
            if (strText == null)
            {
                strText = string.Empty;
            }

            Focus.Common.DataStructs.FontClass FC = GetFontInfo(gc);

            SolidColorBrush ScBursh = new SolidColorBrush();

            ScBursh.Color = generalMethods.ConvertToColor(FC.Foreground);

            // Text is always shaped with the en-us culture, whatever the UI culture is.
            FormattedText txt = new FormattedText(strText.ToString(),
                System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(FC.FontFamily), FC.FontSize, ScBursh);

            if (gc == null)
            {
                return txt;
            }

            // Text wraps to the column width, so long values grow the row height instead of
            // spilling into the next column.
            txt.MaxTextWidth = gc.Width;

            if (gc.ColumnAlignment == global::Focus.Common.DataStructs.ColumnAlignment.Center)
            {
                txt.TextAlignment = TextAlignment.Center;
            }
            else if (gc.ColumnAlignment == global::Focus.Common.DataStructs.ColumnAlignment.Right ||
                gc.DataType == ColumnDataType.Decimal || gc.DataType == ColumnDataType.Double ||
                gc.DataType == ColumnDataType.Numeric || gc.DataType == ColumnDataType.Integer || gc.DataType == ColumnDataType.Long)
            {
                txt.TextAlignment = TextAlignment.Right;
            }
            else
            {
                txt.TextAlignment = TextAlignment.Left;
            }
            return txt;
        }

        /// <summary>
        /// Gets the font info 
        /// </summary>
        /// <param name="gc">grid column object</param>
        /// <returns>the font info</returns>
        static Focus.Common.DataStructs.FontClass GetFontInfo(GridColumnDetails gc)
        {
            if (gc == null || gc.ColumnFormatting == null)
            {
                // This default is used when a column has no formatting of its own, and also for
                // the final draw call when every column is hidden and gc is still null.
                return new Focus.Common.DataStructs.FontClass()
                {
                    FontFamily = "Verdana",
                    Foreground = -16777216,
                    Background = -1,
                    FontStyle = 0, FontSize = 12, FontWeight = 0
                };
            }
            else
            {
                return gc.ColumnFormatting;
            }
        }

        #endregion

    }
}
