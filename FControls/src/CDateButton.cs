/*
 * Draws a one-row header of 60-unit-wide day columns with a gray separator at each column edge.
 * Each column shows either a short date or a weekday abbreviation. Weekday names are coloured red
 * for entries in weekOffs and orange for dates in arrHolidays. Nothing is drawn until bStartRender
 * is set. Setting AddDays redraws at once, while StartDate, NumberOfDays, WeekOffs and Holidays
 * only show on the next render. The column count is capped by both the rendered width and
 * NumberOfDays.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Linq;


namespace FControls
{
    #region Canvas
    public class CDateButton : Label
    {
        public DateTime StartDate
        {
            get { return dtStart; }
            set { dtStart = value; }
        }

        /// <summary>
        /// AddDays is the day offset from StartDate of the first drawn column, so with AddDays 3
        /// and NumberOfDays 10 only day indices 3 to 9 are drawn.
        /// </summary>
        public int AddDays
        {
            get { return iAdd; }
            set
            {
                iAdd = value;
                InvalidateVisual();
            }
        }

        public int NumberOfDays
        {
            get { return iMaxDays; }
            set {iMaxDays = value;}
        }

        /// <summary>
        /// The getter returns a copy, and the setter refills the same list in place; values are
        /// matched against (short)DayOfWeek, where Sunday is 0 and Saturday is 6.
        /// </summary>
        public short[] WeekOffs
        {
            get { return weekOffs.ToArray(); }
            set 
            {
                weekOffs.Clear();
                weekOffs.AddRange(value);
            }
        }

        /// <summary>
        /// Rendering compares entries with a date cut to midnight by .Date, so only holidays whose
        /// time part is midnight can match.
        /// </summary>
        public DateTime[] Holidays
        {
            get { return arrHolidays.ToArray(); }
            set
            {
                arrHolidays.Clear();
                arrHolidays.AddRange(value);
            }
        }

        /// <summary>
        /// i holds the x position in pixels and j the day index; both are fields reused by each
        /// OnRender loop.
        /// </summary>
        int i, j, iAdd, iMaxDays;
        public enDate en;

        Size mySize = Size.Empty;
        short iDay = (short)DateTime.Today.DayOfWeek;
        DateTime dtStart = DateTime.Today, dtDraw;
        public bool bStartRender;

        /// <summary>
        /// Indexed by (short)DayOfWeek, so the order must start at Sunday.
        /// </summary>
        string[] strDays = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

        public List<short> weekOffs = new List<short>();
        public List<DateTime> arrHolidays = new List<DateTime>();
        
        Brush brFore;
        
        public CDateButton()
        {
        
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            InvalidateVisual();
        }
        protected override void OnRender(DrawingContext g)
        {
            base.OnRender(g);
            if (!bStartRender)
                return;
            mySize = RenderSize;
            // Separators start at x = 0, one at the left edge of each 60-unit column.
            for (i = 0; i < mySize.Width; i += 60)
            {
                g.DrawLine(new Pen(Brushes.Gray, 0.6), new Point(i, 0), new Point(i, mySize.Height));
            }
            if (en == enDate.Day)
            {
                // The loop stops at whichever limit comes first. With width 300, iAdd 0 and
                // iMaxDays 10, dates are drawn at x = 0, 60, 120, 180 and 240, giving five
                // columns.
                for (i = 0, j = iAdd; i < mySize.Width && j < iMaxDays; j++, i += 60)
                {
                    dtDraw = dtStart.AddDays(j);

                    g.DrawText(new FormattedText(dtDraw.ToShortDateString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 11, this.Foreground), new Point((i+2), 10));
                }
            }
            else
            {
                for (i = 0, j = iAdd; i < mySize.Width && j < iMaxDays; j++, i += 60)
                {
                    dtDraw = dtStart.AddDays(j).Date;
                    iDay = (short)dtDraw.DayOfWeek;


                    brFore = weekOffs.Contains(iDay) ? Brushes.Red : this.Foreground;
                    // This check runs second, so a holiday that also falls on a week-off day is
                    // shown in orange, not red.
                    brFore = arrHolidays.Contains(dtDraw) ? Brushes.Orange : brFore;

                    g.DrawText(new FormattedText(strDays[iDay], System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), 15, brFore), new Point((i + 15), 10));
                }
            }
        }
    }
    #endregion
}
