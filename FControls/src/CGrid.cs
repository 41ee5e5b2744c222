/*
 * Two grid controls that draw the same scalable month timeline behind their children: 24 hour
 * bands down the left and one column per day across the top, with the plot origin two bands and
 * two columns in from the top-left. Band height and column width are recomputed on every render
 * from RenderSize, and the row and column definitions are sized so grid cells line up with the
 * drawn bands. CPayrollVenueGrid draws white on black; CCanGrid draws dark blue on white and
 * colours each day header by week-offs and holidays. In both, the closing lines after each drawing
 * loop rely on the loop exit value of the class-level counter i.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace FControls
{
    [Serializable]
    public class CPayrollVenueGrid : Grid
    {
        /// <summary>
        /// Shared loop counter for the constructor, OnRender and NumberOfDays; the closing lines
        /// after each OnRender loop depend on the value it exits with.
        /// </summary>
        int i;
        Pen pn;
        Size mySize = System.Windows.Size.Empty;
        Brush brForeGround = Brushes.White;
        ContentControl ctrl = new ContentControl();
        string[] strDays = new string[] { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        short iDays = 31;
        public List<short> iweekoffs = new List<short>();
        public List<short> iholidays = new List<short>();
        public TextBlock lblStart;
        public TextBlock lblEnd;
        /// <summary>
        /// Height of one hour band and width of one day column from the latest render; both stay 0
        /// until the first OnRender.
        /// </summary>
        public double dRow;
        public double dCol;
        short iDow;
        ColumnDefinition cd;
        RowDefinition rd;

        public CPayrollVenueGrid()
        {
            this.Background = Brushes.Black;
            ShowGridLines = false;
            
            pn = new Pen(brForeGround, 1);
            // 33 equal star columns are 31 days plus two label columns, matching dCol = Width /
            // (iDays + 2) for the default 31 days.
            for(i=0;i<33;i++)
            {
                cd = new ColumnDefinition();
                cd.Width = new System.Windows.GridLength(30, GridUnitType.Star);
                this.ColumnDefinitions.Add(cd);
            }
            // 1560 equal rows are 26 bands × 60, so each band OnRender draws (two header bands
            // plus 24 hours) spans 60 rows, one per minute.
            for (i = 0; i < 1560; i++)
            {
                rd = new RowDefinition();
                rd.Height = new System.Windows.GridLength(1, GridUnitType.Star);
                this.RowDefinitions.Add(rd);
            }

            // No Width is set, so each label stretches across the cells it is placed in and
            // centres its text; lblEnd's ZIndex 6 keeps it above lblStart's 5 where they overlap.
            lblStart = new TextBlock();
            lblStart.Height = 15;
            lblStart.Text = "00:00";
            lblStart.Foreground = (Brush)new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("DarkBlue"));
            lblStart.FontSize = 11;
            lblStart.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            lblStart.FontWeight = System.Windows.FontWeights.Bold;
            lblStart.Background = Brushes.White;
            lblStart.TextAlignment = System.Windows.TextAlignment.Center;
            Panel.SetZIndex(lblStart, 5);;

            lblEnd = new TextBlock();
            lblEnd.Height = 15;
            lblEnd.Text = "00:00";
            lblEnd.Foreground = (Brush)new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("DarkBlue"));
            lblEnd.FontSize = 11;
            lblEnd.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            lblEnd.FontWeight = System.Windows.FontWeights.Bold;
            lblEnd.Background = Brushes.White;
            lblEnd.TextAlignment = System.Windows.TextAlignment.Center;
            Panel.SetZIndex(lblEnd, 6);

            lblStart.Visibility = Visibility.Hidden;
            lblEnd.Visibility = Visibility.Hidden;
            this.Children.Add(lblStart);
            this.Children.Add(lblEnd);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);

            Size ActualSize = this.RenderSize;

            // Height splits into 26 bands, two for the header plus 24 hours, and width into the
            // days plus two label columns; for 990 × 780 with 31 days both come to 30.
            dRow = ActualSize.Height / (24 + 2); 
            dCol = ActualSize.Width / (iDays + 2);
                        
            // Plot origin: two columns in from the left for hour labels, two bands down for the
            // date and weekday header.
            Point p1 = new Point(dCol*2, dRow * 2);
            Point p2 = new Point(p1.X,ActualSize.Height);
            g.DrawLine(pn, p1, p2);

            for (i = 0; i < 24; i++)
            {
                g.DrawText(new FormattedText(string.Format("{0:d2}:00", i), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(0, p1.Y + (i * dRow) - ctrl.FontSize + 3));
                // Tick lengths are fractions of p1.X: half on the hour, a third at half past and a
                // fifth at quarter past and quarter to; with p1.X = 60 that is 30, 20 and 12
                // pixels.
                g.DrawLine(pn, new Point((p1.X - (p1.X / 2)), p1.Y + (i * dRow)), new Point(p1.X, p1.Y + (i * dRow)));//0
                g.DrawLine(pn, new Point((p1.X - (p1.X / 5)), p1.Y + (i * dRow) + (dRow / 4)), new Point(p1.X, p1.Y + (i * dRow) + (dRow / 4)));//15
                g.DrawLine(pn, new Point((p1.X - (p1.X / 3)), p1.Y + (i * dRow) + (dRow / 2)), new Point(p1.X, p1.Y + (i * dRow) + (dRow / 2)));//30
                g.DrawLine(pn, new Point((p1.X - (p1.X / 5)), p1.Y + (i * dRow) + ((dRow * 3) / 4)), new Point(p1.X, p1.Y + (i * dRow) + (dRow * 3) / 4));//45
            }
            // i is 24 here, so p1.Y + 24 × dRow = 26 × dRow is exactly the bottom edge; the
            // closing 00:00 label is raised 6 extra pixels and its tick 1 pixel so both stay
            // inside the control.
            g.DrawText(new FormattedText(string.Format("{0:d2}:00",0), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(0, p1.Y + (i * dRow) - ctrl.FontSize + 3-6));
            g.DrawLine(pn, new Point((p1.X - (p1.X / 2)), p1.Y + (i * dRow)-1), new Point(p1.X, p1.Y + (i * dRow )-1));

            Point p3 = new Point(ActualSize.Width, p1.Y);
            g.DrawLine(pn, p1, p3);

            for (i = 0; i < iDays; i++)
            {
                // Date number a quarter column in from the column's left edge at two thirds of the
                // first band; the weekday name goes below it at four thirds, inside the second
                // band.
                g.DrawText(new FormattedText(string.Format("{0:d2}", i + 1), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(p1.X + (i * dCol) + (dCol / 4), (dRow * 2) / 3));
                g.DrawText(new FormattedText(string.Format("{0}", strDays[(i + iDow) % 7]), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), 9, brForeGround), new Point(p1.X + (i * dCol) + 5, (dRow * 4) / 3));
                // Divider spans only the second header band, from p1.Y − dRow down to the axis.
                g.DrawLine(pn, new Point(p1.X + (i * dCol), p1.Y - dRow), new Point(p1.X + (i * dCol), p1.Y));
            }

            // i equals iDays here, so this divider falls at (iDays + 2) × dCol, the right edge.
            g.DrawLine(pn, new Point(p1.X + (i * dCol), p1.Y - dRow), new Point(p1.X + (i * dCol), p1.Y));
        }

        /// <summary>
        /// Weekday index of day 1 into strDays; a negative value can make (i + iDow) % 7 negative
        /// and throw in OnRender. No redraw is queued, so the change shows on the next render.
        /// </summary>
        public short DayOffWeek
        {
            get { return iDow; }
            set { iDow = value; }
        }

        public short NumberOfDays
        {
            get { return iDays; }
            // Rebuilds iDays + 2 equal columns so grid columns keep lining up with the drawn day
            // columns; the 1560 rows are left as they are.
            set { iDays = value;
            this.ColumnDefinitions.Clear();
            for (i = 0; i < iDays+2; i++)
            {
                cd = new ColumnDefinition();
                cd.Width = new System.Windows.GridLength(30, GridUnitType.Star);
                this.ColumnDefinitions.Add(cd);
            } }
        }

        /// <summary>
        /// The getter returns a copy, so editing the returned array leaves the list unchanged; the
        /// setter replaces the whole list, and a null array makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public short[] WeekOffs
        {
            get
            {
                return iweekoffs.ToArray();
            }
            set
            {
                iweekoffs.Clear();
                iweekoffs.AddRange(value);
            }
        }
    }
    /// <summary>
    /// Same layout and members as CPayrollVenueGrid, but dark blue on white, with each day header
    /// coloured from iweekoffs and iholidays.
    /// </summary>
    [Serializable]
    public class CCanGrid : Grid
    {
        int i;
        Pen pn;
        Size mySize = System.Windows.Size.Empty;
        Brush brForeGround = Brushes.DarkBlue;
        ContentControl ctrl = new ContentControl();
        string[] strDays = new string[] { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        short iDays = 31;
        /// <summary>
        /// Weekday indices matched against (i + iDow) % 7, so 0 is SUN; matching days are drawn in
        /// red.
        /// </summary>
        public List<short> iweekoffs = new List<short>();
        /// <summary>
        /// Zero-based day indices (0 is day 1), drawn in orange unless the day is also a week-off.
        /// </summary>
        public List<short> iholidays = new List<short>();
        public TextBlock lblStart;
        public TextBlock lblEnd;
        public double dRow;
        public double dCol;
        short iDow;
        ColumnDefinition cd;
        RowDefinition rd;

        public CCanGrid()
        {
            this.Background = Brushes.White;
            ShowGridLines = false;

            // The pen takes the DarkBlue brush now; later reassignments of brForeGround in
            // OnRender change only the text colour, so lines stay dark blue.
            pn = new Pen(brForeGround, 1);

            for (i = 0; i < 33; i++)
            {
                cd = new ColumnDefinition();
                cd.Width = new System.Windows.GridLength(30, GridUnitType.Star);
                this.ColumnDefinitions.Add(cd);
            }

            for (i = 0; i < 1560; i++)
            {
                rd = new RowDefinition();
                rd.Height = new System.Windows.GridLength(1, GridUnitType.Star);
                this.RowDefinitions.Add(rd);
            }

            lblStart = new TextBlock();
            lblStart.Height = 15;
            lblStart.Text = "00:00";
            lblStart.Foreground = (Brush)new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("DarkBlue"));
            lblStart.FontSize = 11;
            lblStart.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            lblStart.FontWeight = System.Windows.FontWeights.Bold;
            lblStart.Background = Brushes.White;
            lblStart.TextAlignment = System.Windows.TextAlignment.Center;
            Panel.SetZIndex(lblStart, 5); ;

            lblEnd = new TextBlock();
            lblEnd.Height = 15;
            lblEnd.Text = "00:00";
            lblEnd.Foreground = (Brush)new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("DarkBlue"));
            lblEnd.FontSize = 11;
            lblEnd.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            lblEnd.FontWeight = System.Windows.FontWeights.Bold;
            lblEnd.Background = Brushes.White;
            lblEnd.TextAlignment = System.Windows.TextAlignment.Center;
            Panel.SetZIndex(lblEnd, 6);

            lblStart.Visibility = Visibility.Hidden;
            lblEnd.Visibility = Visibility.Hidden;
            this.Children.Add(lblStart);
            this.Children.Add(lblEnd);
        }
      

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);

            Size ActualSize = this.RenderSize;
            dRow = ActualSize.Height / (24 + 2);
            dCol = ActualSize.Width / (iDays + 2);

            Point p1 = new Point(dCol * 2, dRow * 2); //2 Rows BUffer on top
            Point p2 = new Point(p1.X, ActualSize.Height);
            g.DrawLine(pn, p1, p2);

            // Reset because the day loop leaves brForeGround at the last day's colour; without it,
            // hour labels on the next render would come out red or orange.
            brForeGround = Brushes.DarkBlue;
            for (i = 0; i < 24; i++)
            {
                g.DrawText(new FormattedText(string.Format("{0:d2}:00", i), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(0, p1.Y + (i * dRow) - ctrl.FontSize + 3));
                g.DrawLine(pn, new Point((p1.X - (p1.X / 2)), p1.Y + (i * dRow)), new Point(p1.X, p1.Y + (i * dRow)));//0
                g.DrawLine(pn, new Point((p1.X - (p1.X / 5)), p1.Y + (i * dRow) + (dRow / 4)), new Point(p1.X, p1.Y + (i * dRow) + (dRow / 4)));//15
                g.DrawLine(pn, new Point((p1.X - (p1.X / 3)), p1.Y + (i * dRow) + (dRow / 2)), new Point(p1.X, p1.Y + (i * dRow) + (dRow / 2)));//30
                g.DrawLine(pn, new Point((p1.X - (p1.X / 5)), p1.Y + (i * dRow) + ((dRow * 3) / 4)), new Point(p1.X, p1.Y + (i * dRow) + (dRow * 3) / 4));//45
            }
            g.DrawText(new FormattedText(string.Format("{0:d2}:00", 0), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(0, p1.Y + (i * dRow) - ctrl.FontSize + 3 - 6));
            g.DrawLine(pn, new Point((p1.X - (p1.X / 2)), p1.Y + (i * dRow) - 1), new Point(p1.X, p1.Y + (i * dRow) - 1));

            Point p3 = new Point(ActualSize.Width, p1.Y);
            g.DrawLine(pn, p1, p3);

            for (i = 0; i < iDays; i++)
            {
                // Week-off wins over holiday. Example: DayOffWeek 0 and WeekOffs {0} make days 1,
                // 8, 15, 22 and 29 red; iholidays {9} makes day 10 orange. Convert.ToInt16 is
                // needed because Contains takes a short.
                if (iweekoffs.Contains(Convert.ToInt16((i + iDow) % 7)))
                    brForeGround = Brushes.Red;
                else if (iholidays.Contains(Convert.ToInt16(i)))
                    brForeGround = Brushes.Orange;
                else brForeGround = Brushes.DarkBlue;
                g.DrawText(new FormattedText(string.Format("{0:d2}", i + 1), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(p1.X + (i * dCol) + (dCol / 4), (dRow * 2) / 3));
                g.DrawText(new FormattedText(string.Format("{0}", strDays[(i + iDow) % 7]), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), 9, brForeGround), new Point(p1.X + (i * dCol) + 5, (dRow * 4) / 3));
                g.DrawLine(pn, new Point(p1.X + (i * dCol), p1.Y - dRow), new Point(p1.X + (i * dCol), p1.Y));
            }

            g.DrawLine(pn, new Point(p1.X + (i * dCol), p1.Y - dRow), new Point(p1.X + (i * dCol), p1.Y));
        }

        public short DayOffWeek
        {
            get { return iDow; }
            set { iDow = value; }
        }

        public short NumberOfDays
        {
            get { return iDays; }
            set
            {
                iDays = value;
                this.ColumnDefinitions.Clear();
                for (i = 0; i < iDays + 2; i++)
                {
                    cd = new ColumnDefinition();
                    cd.Width = new System.Windows.GridLength(30, GridUnitType.Star);
                    this.ColumnDefinitions.Add(cd);
                }
            }
        }

        public short[] WeekOffs
        {
            get
            {
                return iweekoffs.ToArray();
            }
            set
            {
                iweekoffs.Clear();
                iweekoffs.AddRange(value);
            }
        }
    }
}
