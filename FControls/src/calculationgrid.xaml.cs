/*
 * Draws a grid's totals row. OnRender draws nothing until bDraw is true. It then draws a vertical
 * line after each visible column, the formatted column totals, and shaded cells over the frozen
 * columns. Callers must fill the public fields and arrays before setting bDraw. The per-column
 * arrays are indexed by column and must cover GridColumns and dblStoreNumericValue.Length. Columns
 * up to and including iColumnFreeze are shifted right by dHorizontalSize. GetFrozenWidth also sets
 * m_objCulture, which DrawTotal formats with, so it must run before DrawTotal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Focus.Common.DataStructs;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace FControls
{
    /// <summary>
    /// Interaction logic for CalculationGrid.Xaml
    /// </summary>
    public partial class CalculationGrid
    {
        public bool bDraw = false;
        public int GridColumns;
        public int[] AllColWidth;
        public double dColumnHeight;
        public Brush brGridLines;
        public double dHorizontalSize;
        public bool bRowHeader = false;
        public IdNamePair[] dblStoreNumericValue;
        public bool[] blnHidden;
        public bool[] blnSuperHidden;
        /// <summary>
        /// -1 means no frozen columns. Otherwise this is the index of the last frozen column,
        /// inclusive.
        /// </summary>
        public int iColumnFreeze = -1;
        private CultureInfo m_objCulture;
        
        public CalculationGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chooses the number culture: "hi-IN" when the preference's NumericSeparator is 0,
        /// otherwise "en-US", and "en-US" when no preference is stored. It then sums the widths of
        /// columns 0 to iColumnFreeze, hidden ones included. For example, widths {40, 100, 80} with
        /// iColumnFreeze 1 give 140.
        /// </summary>
        private double GetFrozenWidth()
        {
            if((Application.Current != null) && (Application.Current.Properties["Pref"] != null))
            {
                string strCulture = ((GeneralPreference)Application.Current.Properties["Pref"]).NumericSeparator == 0 ? "hi-IN" : "en-US";
                m_objCulture = new CultureInfo(strCulture);
            }
            else
            {
                m_objCulture = new CultureInfo("en-US");
            }
            // Finding the Frozen Width
            double dColWidth = 0;

            if (iColumnFreeze > -1)
            {
                for (int iCount = 0; iCount <= iColumnFreeze; iCount++)
                {
                    dColWidth += AllColWidth[iCount];
                }
            }
            return dColWidth;
        }


        protected override void OnRender(DrawingContext dc)
        {
            if (bDraw == false)
            {
                return;
            }

            base.OnRender(dc);

            // Bind colour of lines to Grid Line Brush
            var p = new Pen(brGridLines, 1);
            double dWalkAlongX = 0;

            // DrawTotal formats numbers with m_objCulture, which this call sets. Without it, the
            // first render would format with a null culture.
            GetFrozenWidth();

            for (int iCount = 0; iCount < GridColumns; iCount++)
            {
                if (!(blnSuperHidden[iCount]) && !(blnHidden[iCount]))
                {
                    // Hidden columns add no width, so each line sits at the right edge of a
                    // visible column. For example, visible widths 40 and 100 put lines at x = 40
                    // and x = 140.
                    dWalkAlongX += AllColWidth[iCount];
                    // Frozen columns are offset by dHorizontalSize. Other columns are drawn at
                    // their plain running x.
                    double dXCoord = dWalkAlongX + ((iColumnFreeze > -1 && iCount <= iColumnFreeze) ?
                        dHorizontalSize : 0);

                    dc.DrawLine(p, new Point(dXCoord, dColumnHeight), new Point(dXCoord, 0));
                }
            }
            // The order matters here. DrawRectangle fills the frozen cells after the totals are
            // drawn, so it paints over DrawTotal's text for those columns.
            DrawTotal(dc);
            DrawRectangle(dc);
        }        

        private void DrawRectangle(DrawingContext dc)
        {
            var p = new Pen(brGridLines, .5);
            // With a row header, column 0 shows the sigma image instead of a total.
            if (bRowHeader==true)
            {
                Rect re = new Rect(new Point(0 + dHorizontalSize, 0), new Size(AllColWidth[0], dColumnHeight));

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/sigma.png");
                image.EndInit();

                dc.DrawImage(image,re);
            }
            double dWalkAlongx = 0;
            int iVal = 0;
            if (iColumnFreeze > -1)
            {
                // Column 0 is skipped by the loop, but its width is still added so the next cells
                // start after the header.
                if (bRowHeader==true)
                {
                    iVal = 1;
                    dWalkAlongx += AllColWidth[0];
                }
                else
                {
                    iVal = 0;
                }

                for (int iColumn = iVal; iColumn < GridColumns; iColumn++)
                {
                    // Only columns up to iColumnFreeze get a shaded cell.
                    if (iColumn > iColumnFreeze)
                    {
                        break;
                    }
                    if (blnSuperHidden[iColumn] || blnHidden[iColumn])
                    {
                        continue;
                    }
                    dWalkAlongx += AllColWidth[iColumn];
                    Rect re = new Rect(new Point(dWalkAlongx - AllColWidth[iColumn] + dHorizontalSize, 0),
                        new Size(AllColWidth[iColumn], dColumnHeight));

                    dc.DrawRectangle(Brushes.AliceBlue, p, re);

                   
                    if (Convert.ToDouble(dblStoreNumericValue[iColumn].Tag)>0.00)
                    {
                        FormattedText tex = new FormattedText(dblStoreNumericValue[iColumn].Tag.ToString(),
                            System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                            FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black);
                        tex.MaxTextWidth = AllColWidth[iColumn];

                        dc.DrawText(tex, new Point(dWalkAlongx - AllColWidth[iColumn] + dHorizontalSize + 10, 5));
                    }
                    
                }
            }
        }

        /// <summary>
        /// The loop runs to dblStoreNumericValue.Length rather than GridColumns. ID sets the
        /// decimal places through "N{ID}". For example, Tag 1234567.5 with ID 2 gives
        /// "1,234,567.50" in en-US and "12,34,567.50" in hi-IN.
        /// </summary>
        private void DrawTotal(DrawingContext dc)
        {
            double dTotalWalkAlongX = 0;
            for (int iCount = 0; iCount < dblStoreNumericValue.Length; iCount++)
            {
                if (!(blnSuperHidden[iCount]) && !(blnHidden[iCount]))
                {
                    dTotalWalkAlongX += AllColWidth[iCount];

                    if (Convert.ToDouble(dblStoreNumericValue[iCount].Tag) != 0)
                    {
                        String dblCustomToString = Convert.ToDouble(dblStoreNumericValue[iCount].Tag).ToString(
                                    string.Format("N{0}", dblStoreNumericValue[iCount].ID), m_objCulture);
                        FormattedText tex = new FormattedText(dblCustomToString, m_objCulture,
                            FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black);
                        tex.SetFontWeight(FontWeights.Bold);

                        // Right alignment within the column width minus 5 leaves a 5 px right
                        // margin.
                        tex.MaxTextWidth = AllColWidth[iCount] - 5;
                        tex.TextAlignment = TextAlignment.Right;

                        var dXCoordinate = dTotalWalkAlongX - AllColWidth[iCount] + ((iColumnFreeze > -1 && iCount <= iColumnFreeze) ? dHorizontalSize : 0);

                        MatrixTransform currentTransform = null;
                        // The matrix maps x to MaxTextWidth - x. Because the start x is negated,
                        // the text box still covers x..x+MaxTextWidth, but it is mirrored back
                        // against the element's right-to-left flip.
                        if (this.FlowDirection == FlowDirection.RightToLeft)
                        {
                            Double d1 = tex.MaxTextWidth;
                            Double d2 = 0d;
                            currentTransform = new MatrixTransform(-1, 0, 0, 1, d1, d2);
                            dXCoordinate *= -1;
                        }

                        if (currentTransform != null)
                        {
                            dc.PushTransform(currentTransform);
                        }
                        dc.DrawText(tex, new Point(dXCoordinate, 5));
                        // Popping after each draw stops the mirror from building up across
                        // columns.
                        if (currentTransform != null)
                        {
                            dc.Pop();
                        }

                    }
                }
            }
        }
    }
}
