/*
 * Draws a fixed-pixel month timeline on a black canvas: 24 hour rows of 30 pixels down the left
 * and one 30-pixel column per day across the top, both axes starting at (60, 60). OnRender
 * rebuilds every line and label from RenderSize, DayOffWeek and NumberOfDays, and
 * OnRenderSizeChanged queues that redraw after each resize. Setting NumberOfDays widens or narrows
 * the canvas so the day columns fit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    [Serializable]
    public class CBarCanvas : Canvas
    {
        Pen pn;
        Size mySize = System.Windows.Size.Empty;
        Brush brForeGround = Brushes.White;
        /// <summary>
        /// Never added to the visual tree; only its default font values are read to build the
        /// typeface for hour and day text.
        /// </summary>
        ContentControl ctrl = new ContentControl();
        string[] strDays = new string[] { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
        short iDow, iDays = 31;
        public TextBlock lblStart;
        public TextBlock lblEnd;

        public CBarCanvas()
        { 
            this.Background = Brushes.Black;
             
            pn = new Pen(brForeGround, 1);

            lblStart = new TextBlock();
            lblStart.Height = 15;
            lblStart.Width = 40;
            lblStart.Text = "00:00";
            lblStart.Foreground = (Brush)new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("DarkBlue"));
            lblStart.FontSize = 11;
            lblStart.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            lblStart.FontWeight = System.Windows.FontWeights.Bold;
            lblStart.Background = Brushes.White;
            Canvas.SetLeft(lblStart, -25);
            Canvas.SetTop(lblStart, -25);
            Panel.SetZIndex(lblStart, 1); ;

            lblEnd = new TextBlock();
            lblEnd.Height = 15;
            lblEnd.Width = 40;
            lblEnd.Text = "00:00";
            lblEnd.Foreground = (Brush)new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("DarkBlue"));
            lblEnd.FontSize = 11;
            lblEnd.FontFamily = new System.Windows.Media.FontFamily("Verdana");
            lblEnd.FontWeight = System.Windows.FontWeights.Bold;
            lblEnd.Background = Brushes.White;
            Canvas.SetLeft(lblEnd, -25);
            Canvas.SetTop(lblEnd, -25);
            Panel.SetZIndex(lblEnd, 1);

            lblStart.Visibility = Visibility.Hidden;
            lblEnd.Visibility = Visibility.Hidden;
            this.Children.Add(lblStart);
            this.Children.Add(lblEnd);


            // These limits match the 31-day layout: the last day divider lands at 60 + 31 × 30 =
            // 990 and the closing 00:00 tick at 60 + 24 × 30 = 780.
            this.MaxHeight = 785;
            this.MaxWidth = 990;

        }

        #region Methods

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);

            Size ActualSize = this.RenderSize;
            
            //General
            Point p1 = new Point(60, 60);
            Point p2 = new Point(p1.X, ActualSize.Height);
            g.DrawLine(pn, p1, p2);

            int i=0;
            for(i=0;i<=23;i++)
            {
                // Hour i sits at y = 60 + 30i; the label is lifted by the font size less 3 so it
                // sits beside its tick, e.g. i = 5 gives "05:00" near y = 210.
                g.DrawText(new FormattedText(string.Format("{0:d2}:00", i), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(0, (p1.Y + (i * 30)) - ctrl.FontSize + 3));
                // Tick lengths mark quarter hours: 30 pixels on the hour, 15 at half past and 7.5
                // at quarter past and quarter to, all ending on the axis.
                g.DrawLine(pn, new Point(30, p1.Y + (i * 30)), new Point(60, p1.Y + (i * 30)));//0 
                g.DrawLine(pn, new Point(52.5, p1.Y + (i * 30) + 7.5), new Point(60, p1.Y + (i * 30) + 7.5));//15 
                g.DrawLine(pn, new Point(45, p1.Y + (i * 30) + 15), new Point(60, p1.Y + (i * 30) + 15));//30 
                g.DrawLine(pn, new Point(52.5, p1.Y + (i * 30) + 22.5), new Point(60, p1.Y + (i * 30) + 22.5));//45 
            }

            //Left Bufferering Hour XAxis
            g.DrawText(new FormattedText(string.Format("{0:d2}:00",0), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(0, (p1.Y + (i * 30)) - ctrl.FontSize + 3-5));
            // With i left at 24 by the loop, this tick and the 00:00 label above it, raised 5
            // extra pixels, close the day at y = 780.
            g.DrawLine(pn, new Point(30, p1.Y + (i * 30)), new Point(60, p1.Y + (i * 30)));

            //General
            Point p3 = new Point(ActualSize.Width, p1.Y);
            g.DrawLine(pn, p1, p3);

            for (i = 0; i <= iDays - 1; i++)
            {
                g.DrawText(new FormattedText(string.Format("{0:d2}", i + 1), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), ctrl.FontSize, brForeGround), new Point(p1.X + (i * 30) + 7.5, 20));
                // Weekday name at 9 points: with DayOffWeek 3, day 1 shows WED and day 5 wraps to
                // (4 + 3) % 7 = 0, SUN; a negative DayOffWeek can make the index negative and
                // throw.
                g.DrawText(new FormattedText(string.Format("{0}", strDays[(i + iDow) % 7]), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(ctrl.FontFamily, ctrl.FontStyle, ctrl.FontWeight, ctrl.FontStretch), 9, brForeGround), new Point(p1.X + (i * 30) + 5, 40));
                g.DrawLine(pn, new Point(p1.X + (i * 30), 30), new Point(p1.X + (i * 30), 60));
            }

            // i equals iDays here, so this closes the right edge of the last column.
            g.DrawLine(pn, new Point(p1.X + (i * 30), 30), new Point(p1.X + (i * 30), 60));
        }
        #endregion

        #region Properties
        public short DayOffWeek
        {
            get { return iDow; }
            set { iDow = value; }
        }

        public short NumberOfDays
        {
            get { return iDays; }
            // Width is 30 per day plus the 60-pixel margin, e.g. 28 days gives 900; when this
            // changes the rendered size, OnRenderSizeChanged redraws with the new count.
            set { iDays = value; this.Width = value * 30 + 60; }
        }
        #endregion
    }
}
