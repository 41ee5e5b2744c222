/*
 * Draws a scrollable WPF schedule grid where each day is a column 60 units wide and each minute of
 * the day is one unit of height, so a full day is 1440 units tall. Every item is a canvas child
 * whose Tag is a ScheduleStructure holding its absolute position and size; the scroll handlers
 * place children at that position minus ptScrollpos. Type 0 items are the linked segments of one
 * job, type 1 items are other schedules it may not overlap, and type 2 items are breaks it must
 * flow around. Dragging or double-clicking a segment reflows the job's total minutes, held in
 * MCapture.iLinkHeight, through the free gaps found by FreeCellsAfterBreaks, column by column. The
 * old segments are then replaced by new ones, and the view scrolls to the first of them.
 */
namespace FControls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.Linq;

    public partial class CScheduleCtrl {

        #region Payroll Venues

        /// <summary>
        /// Holds the venue array from the latest non-empty PayrollVenues value; only the change
        /// callback reads it.
        /// </summary>
        private CPayrollVenue[] m_arrVenues;
        /// <summary>
        /// Bindable venue input; every change goes through OnPayrollVenuesPropertyChanged, which
        /// rebuilds the grid from the new array.
        /// </summary>
        public static readonly DependencyProperty PayrollVenuesProperty = DependencyProperty.Register("PayrollVenues",
                                            typeof(object), typeof(CScheduleCtrl), new PropertyMetadata(new object(),
                                            new PropertyChangedCallback(OnPayrollVenuesPropertyChanged)));

        public object PayrollVenues {
            get { return (CPayrollVenue[])GetValue(PayrollVenuesProperty); }
            set { SetValue(PayrollVenuesProperty, value); }
        }

        /// <summary>
        /// Turns a venue array into a grid. The date range is set to cover every venue, and each
        /// venue becomes one movable, resizable type 0 rectangle. Setting bPayrollVenue makes
        /// AddControl keep these out of LinkedCtrls, and makes a drop only snap the item instead of
        /// reflowing it.
        /// </summary>
        protected static void OnPayrollVenuesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            CScheduleCtrl State = (CScheduleCtrl)sender;
            // A null or empty array leaves the current grid untouched; any other value must be an
            // array of CPayrollVenue or the casts throw.
            if(e.NewValue != null && ((Array)e.NewValue).Length > 0) {
                int i = 0;
                State.m_arrVenues = (CPayrollVenue[])e.NewValue;
                // StartDate is set before NumberOfDays because the NumberOfDays setter derives
                // DisplayDateEnd from hdrDate.StartDate. For example, venues from the 3rd 09:00 to
                // the 5th 17:00 give StartDate on the 3rd and NumberOfDays 2 + 1 = 3.
                State.StartDate         = State.m_arrVenues.Min(p => p.dtFrom).Date;
                State.WorkCenter        = "Venue Details";
                State.NumberOfDays      = (State.m_arrVenues.Max(p => p.dtTo).Date - State.StartDate).Days + 1;
                State.Maximized         = true;
                State.bPayrollVenue     = true;

                ArrayList al            = new ArrayList();
                ScheduleStructure str   = null;

                for(i = 0; i < State.m_arrVenues.Length; i++) {
                    str                 = new ScheduleStructure();
                    str.iRectType       = 0;
                    str.bMouseMove      = true;
                    str.bResizable      = true;
                    // X is the whole-day offset of dtTo from StartDate times 60, giving its
                    // column. Y is the minute of day of dtFrom, so 09:30 gives 570.
                    str.ptRect          = new Point((State.m_arrVenues[i].dtTo - State.StartDate).Days * 60, 
                                                    State.m_arrVenues[i].dtFrom.Hour * 60 + State.m_arrVenues[i].dtFrom.Minute);

                    // Height is the Hours and Minutes parts of the duration, so 09:30 to 17:15
                    // gives 7 * 60 + 45 = 465. The TimeSpan's Days part is not added.
                    str.szRect          = new Size(60d, (State.m_arrVenues[i].dtTo - State.m_arrVenues[i].dtFrom).Hours * 60
                                                    + (State.m_arrVenues[i].dtTo - State.m_arrVenues[i].dtFrom).Minutes);

                    al.Add(str);
                }
                // Assigning DrawingList clears all tagged children, then adds one
                // SchedulingRectangle per structure.
                State.DrawingList = (ScheduleStructure[])al.ToArray(typeof(ScheduleStructure));
            }
        }

        private void getVenueDetails() {
        }

        #endregion

        /// <summary>
        /// True until the first OnRenderSizeChanged finishes; while true, a leftover of more than
        /// half a cell is not counted as an extra visible row or column.
        /// </summary>
        private bool            bLoad               = true;
        /// <summary>
        /// Backing field for ConsiderAllMovingControlsHeight; the property is the only code here
        /// that reads it.
        /// </summary>
        private bool            bConsiderMoving     = true;

        /// <summary>
        /// Pointer displacement from the resize anchor stored in MCapture.ptOffset, recomputed on
        /// every resize move.
        /// </summary>
        private Point           ptDif               = new Point(0d, 0d);
        /// <summary>
        /// A 1x1 rect at the pointer in canvas view coordinates, used as the hit-test probe.
        /// </summary>
        private Rect            rec                 = Rect.Empty;
        private Rect            rcCtrl              = Rect.Empty;
        private string          strMsg              = string.Empty;
        /// <summary>
        /// Current scroll offset in grid units. The scroll handlers always snap it down to a
        /// multiple of 60, so it stays aligned to whole days and whole hours. Adding it to a view
        /// coordinate gives an absolute ptRect coordinate.
        /// </summary>
        private Point           ptScrollpos         = new Point(0d, 0d);
        /// <summary>
        /// Serves both as the width of one day column and as the number of minutes in one hour row.
        /// </summary>
        private const int       RULER               = 60;
        /// <summary>
        /// Minutes in a day, which is also the full height of a column in grid units.
        /// </summary>
        private const int       VERTMAX             = 1440;

        /// <summary>
        /// Scratch integer shared by the paging, date-picker and ScheduledTo code; it holds no
        /// state between calls.
        /// </summary>
        private int             i_Value;
        private bool            bPayrollVenue;

        /// <summary>
        /// Shared drag and resize state: the captured control, the grab offset, the bounds at
        /// resize start, the scroll position at capture, and the total linked minutes.
        /// </summary>
        private MouseCapture         MCapture;
        /// <summary>
        /// The type 0 segments that together make up one scheduled job. ScheduledTo reads the first
        /// entry as the start and the last as the end, so the list order must be chronological.
        /// </summary>
        private List<FrameworkElement>  LinkedCtrls = new List<FrameworkElement>();

        /// <summary>
        /// Counts OnControlMoving calls since the last edge auto-scroll. Without a scrollbar Tag,
        /// at least 3 moves are needed before the next scroll, which slows edge scrolling while
        /// dragging.
        /// </summary>
        private short           iBack               = 0;
        private FrameworkElement brkCtrl            = null;

        /// <summary>
        /// Scratch values reused by the label, paging and ScheduledTo code.
        /// </summary>
        private DateTime        dt1, dt2;
        /// <summary>
        /// Last selected date of dtpDate, used to ignore reselecting the same day.
        /// </summary>
        private DateTime        dtDate;
        private TimeSpan        ts;
        private string          strCaption          = "Scheduling";

        /// <summary>
        /// When true, the InfoPanel is shown and its height is reserved by the layout in
        /// OnRenderSizeChanged.
        /// </summary>
        private bool            bMaximized  = false;

        public event ScheduleDoubleClickEventHandler ScheduleDoubleClick;
        public event UserCtrlDoubleClickEventHandler UserCtrlDoubleClick;

        /// <summary>
        /// Sets up the headers and limits the canvas to one day of 1440 units high; bPayrollVenue
        /// starts false so type 0 items are tracked as linked.
        /// </summary>
        public CScheduleCtrl() {
            this.InitializeComponent();
            this.MCapture                   = new MouseCapture();
            this.hdrDay.en                  = enDate.Day;
            this.hdrTime1.bNoDraw           = true;
            this.hdrTime.bStartRender       = true;
            this.hdrDate.bStartRender       = true;
            this.hdrDay.bStartRender        = true;

            this.canDrawing.MaxHeight       = 1440.00;
            this.tracker.VerticalContentAlignment    = VerticalAlignment.Center;
            this.tracker.HorizontalContentAlignment  = HorizontalAlignment.Left;
            this.bPayrollVenue              = false;
        }

        /// <summary>
        /// Raises UserCtrlDoubleClick with this control as the sender.
        /// </summary>
        protected virtual void OnUserCtrlDoubleClick(MouseButtonEventArgs e) {
            if(UserCtrlDoubleClick != null) {
                UserCtrlDoubleClick(this, e);
            }
        }

        /// <summary>
        /// Lets handlers of ScheduleDoubleClick react first and cancel. Otherwise it reflows the
        /// job's linked minutes from a target time. iType 0 fills forward from e.dt, iType 1 fills
        /// backward so the job ends at e.dt1, and any other iType fills the span from e.dt to
        /// e.dt1. If the target date lies outside the current range, the range is first widened.
        /// </summary>
        protected virtual void OnScheduleDoubleClick(ScheduleArgs e) {
            if(ScheduleDoubleClick != null) {
                ScheduleDoubleClick(e.Ctrl, e);
            }
            int i   = 0;
            int j   = 0;
            if(e.Cancel) {
                return;
            }

            // Refreshes MCapture.iLinkHeight, which becomes cell2, the number of minutes left to
            // lay out.
            this.CalculateLinkedHeight();

            Point pt1, pt2;
            Rect rcTmp1;
            short cell1, cell2;
            Point ptStart;
            Rect[] rects;

            bool bInitial;
            List<Rect> rcPoints;
            ScheduleStructure Str;

            if(e.iType == 0) {
                // i starts at 0, so this is the only place that marks a target date outside the
                // range for widening.
                if(e.dt < this.StartDate || e.dt > this.dtpDate.DisplayDateEnd) {
                    i                       = -1;
                }
                if(i < 0) {
                    i                       = 0;

                    bool bNew               = false;
                    // For a target before the range, the new start moves back by the gap in days
                    // plus 2. Every tagged child is shifted right by that many columns so its
                    // absolute X still points to the same date. For example, dtStart on the 10th
                    // and e.dt on the 7th at 00:00 give ts.Days 3, so i = 5, the start moves to
                    // the 5th, and items move 300 units right.
                    if(e.dt < e.dtStart) {
                        bNew                    = true;
                        DateTime dtTmp          = e.dtStart;
                        ts                      = dtTmp - e.dt;
                        i                       = ts.Days + 2;
                        dtTmp                   = e.dtStart.AddDays(0 - i);
                        j                       = i * 60;
                        foreach(FrameworkElement ctrl in this.canDrawing.Children) {
                            if(ctrl.Tag != null) {
                                ((ScheduleStructure)ctrl.Tag).ptRect.Offset(j, 0.00);
                            }
                        }
                        this.StartDate          = dtTmp;
                        this.NumberOfDays       += i;

                        // e.objBreaks must be a ScheduleStructure array; its breaks are added at
                        // their own ptRect as BreakRectangles.
                        for(j = 0; j < ((ScheduleStructure[])e.objBreaks).Length; j++) {
                            this.AddControl(new BreakRectangle(), ref ((ScheduleStructure[])e.objBreaks)[j]);
                        }
                        j                       = 0;
                    }
                    else {
                        // For a target after the range, the day count grows by the gap plus 2. The
                        // given breaks are moved right by the column of e.dtEnd, that is days from
                        // StartDate times 60, before they are added.
                        DateTime dtTmp          = e.dtEnd;
                        ts                      = e.dt - dtTmp;
                        i                       = ts.Days + 2;
                        this.NumberOfDays       += i;
                        ts                      = e.dtEnd - this.StartDate;
                        i                       = ts.Days * RULER;
                        for(j = 0; j < ((ScheduleStructure[])e.objBreaks).Length; j++) {
                            ScheduleStructure str= ((ScheduleStructure[])e.objBreaks)[j];
                            str.ptRect.Offset(i, 0.00);
                            this.AddControl(new BreakRectangle(), ref str);
                        }
                        j                       = 0;
                    }
                    // The new horizontal maximum is (NumberOfDays minus visible columns) times 60;
                    // i then becomes how much the maximum grew. For example, a canvas 600 wide (10
                    // columns) and 20 days give a maximum of 600.
                    i                           = (int)this.canDrawing.Width / RULER;
                    int k                       = (this.NumberOfDays - i) * RULER;
                    i                           = (int)this.scrHorizontal.Maximum;
                    this.scrHorizontal.Maximum  = k;
                    i                           = k - i;
                    // When days were added in front, the scroll value moves by the growth so the
                    // same dates stay in view; when days were added at the end, the old position
                    // is kept.
                    if(bNew) {
                        this.scrHorizontal.Value  = this.ptScrollpos.X + i;
                    }
                    else {
                        this.scrHorizontal.Value  = this.ptScrollpos.X;
                    }
                    this.scrHorizontal_Scroll(this.scrHorizontal,
                        new ScrollEventArgs(ScrollEventType.SmallIncrement, this.scrHorizontal.Value));
                }
            }
            // Start point: iType 0 starts at e.dt's column and minute; iType 1 starts at the top
            // of e.dt1's column.
            pt1                                 = new Point(0,0);
            if(e.iType == 0) {
                ts                              = e.dt - this.StartDate;
                i                               = ts.Days;
            }
            else if(e.iType == 1) {
                ts                              = e.dt1 - this.StartDate;
                i                               = ts.Days;
            }
            if(e.iType == 0) {
                pt1                         = new Point(i * RULER, (e.dt.Hour * RULER) + e.dt.Minute);
            }
            else if(e.iType == 1) {
                pt1                         = new Point(i * RULER, 0.00);
            }
            // The column of pt1, cut off at e.dt1's minute of day; iType 1 uses it to clip the
            // first column it fills.
            rcTmp1                          = new Rect(pt1.X, 0.00, RULER, (e.dt1.Hour * RULER) + e.dt1.Minute );
            cell2                           = (short)this.MCapture.iLinkHeight;
            // Snaps X to the nearest column boundary: a remainder of 30 or more rounds up. For
            // example, X 95 gives remainder 35 and X 120, while X 80 gives remainder 20 and X 60.
            cell1                           = (short)(pt1.X % (double)RULER);
            pt1.X                           = cell1 >= 30 ? pt1.X - (cell1 - RULER) : pt1.X - cell1;

            ptStart                         = pt1;
            rects                           = null;
            bInitial                        = true;
            j                               = 0;
            short iDiff                     = 0;
            rcPoints                        = new List<Rect>();
            if(ptStart.X < 0.00) {
                ptStart.X                   = 0.00;
            }
            if(ptStart.Y < 0.00) {
                ptStart.Y                   = 0.00;
            }
            // Fills one column per pass until cell2 reaches 0. A column that FreeCellsAfterBreaks
            // reports as blocked is skipped forward for iType 0 and backward for iType 1. Going
            // past MaxWidth (NumberOfDays * 60) or before column 0 aborts and restores the view.
            if(e.iType < 2) {
                while(cell2 > 0) {
                    if(ptStart.X >= this.canDrawing.MaxWidth) {
                        MessageBox.Show("Schedule will not possible ", this.strCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        gotoPreviousPlace(e.Ctrl);
                        return;
                    }
                    if(FreeCellsAfterBreaks(ref rects, ptStart, bInitial)) {
                        if(e.iType == 0) {
                            ptStart             = new Point(ptStart.X + RULER, 0.00);
                        }
                        else if(e.iType == 1) {
                            ptStart             = new Point(ptStart.X - RULER, 0.00);
                            if(ptStart.X < 0.00) {
                                gotoPreviousPlace(e.Ctrl);
                                return;
                            }
                        }
                        bInitial                = false;
                        continue;
                    }
                    else {
                        // Fallback gap spanning the column from ptStart.Y down to the end of the
                        // day.
                        if(rects == null) {
                            rects               = new Rect[]{ new Rect (ptStart.X, ptStart.Y, RULER, (1440.00 - ptStart.Y))};
                        }
                        // Backward filling clips the gaps of the first column to end at e.dt1's
                        // minute, dropping any gap that starts at or below it. In every column it
                        // then reverses the gaps so they are used from the bottom up.
                        if(e.iType == 1) {
                            if(bInitial) {
                                ArrayList arClipped = new ArrayList();
                                Rect TmpR       = Rect.Empty;

                                for(j = 0; j < rects.Length; j ++) {
                                    TmpR        = rects[j];
                                    if(TmpR.Y >= rcTmp1.Bottom) {
                                        continue;
                                    }
                                    if(TmpR.Bottom > rcTmp1.Bottom) {
                                        TmpR.Height = rcTmp1.Bottom - TmpR.Y;
                                    }
                                    arClipped.Add(TmpR);
                                }
                                rects           = (Rect[])arClipped.ToArray(typeof(Rect));
                                arClipped.Clear();
                                j               = 0;
                            }

                            Array.Reverse(rects);
                        }
                        // Each gap is first checked against type 1 schedules, and any overlap
                        // aborts. A gap smaller than what remains is taken whole. Otherwise only
                        // part of it is taken and the column loop ends.
                        foreach(Rect rect in rects) {
                            iDiff               = (short)(cell2 - Convert.ToInt16(rect.Height));
                            if(iDiff > 0) {
                                if(!checkforschedule(rect)) {
                                    gotoPreviousPlace(e.Ctrl);
                                    return;
                                }
                                rcPoints.Add(rect);
                                cell2           -= (short)rect.Height;
                            }
                            else {
                                // Going backward, the taken part is the bottom of the gap. For
                                // example, a gap at Y 600 with height 120 and 45 minutes left
                                // gives iDiff -75, so the part is Y 675 with height 45 and still
                                // ends at 720. Going forward, the part is the top of the gap.
                                if(e.iType == 1 && (bInitial || rect.Height > cell2)) {
                                    rcTmp1                  = rect;
                                    rcTmp1.Y               += (iDiff * -1);
                                    rcTmp1.Height           = cell2;
                                    if(!checkforschedule(rcTmp1)){
                                        gotoPreviousPlace(e.Ctrl);
                                        return;
                                    }
                                    rcPoints.Add(rcTmp1);
                                }
                                else {
                                    if(!checkforschedule(new Rect(rect.TopLeft, new Size(RULER, cell2)))){
                                        gotoPreviousPlace(e.Ctrl);
                                        return;
                                    }
                                    rcPoints.Add(new Rect(rect.TopLeft, new Size(RULER, cell2))); 
                                }
                                cell2           = 0;
                                break;
                            }
                        }
                        bInitial                = false;
                        // Moves to the next column, where filling starts at minute 0.
                        if(e.iType == 0) {
                            ptStart             = new Point(ptStart.X + RULER, 0.00);
                        }
                        else if(e.iType == 1) {
                            ptStart             = new Point(ptStart.X - RULER, 0.00);
                            if(ptStart.X < 0.00) {
                                gotoPreviousPlace(e.Ctrl);
                                return;
                            }
                        }
                    }
                }
            }
            else {
                // Span mode starts at e.dt's exact position and stops after the column of e.dt1;
                // pt2.Y, e.dt1's minute of day, bounds the last column.
                ts                              = e.dt - this.StartDate;
                i                               = ts.Days;
                pt1                             = new Point(i*RULER, e.dt.Hour * RULER + e.dt.Minute);
                ts                              = e.dt1 - this.StartDate;
                i                               = ts.Days;
                pt2                             = new Point(i*RULER, e.dt1.Hour * RULER + e.dt1.Minute);
                rcTmp1                          = new Rect(pt2.X, 0.00, RULER, pt2.Y);
                ptStart                         = pt1;
                if(ptStart.X < 0.00) {
                    ptStart.X                   = 0.00;
                }
                if(ptStart.Y < 0.00) {
                    ptStart.Y                   = 0.00;
                }

                // bFirstColumnBlocked is set only when the first column is blocked. In that case gaps
                // are consumed against the linked total, as for iType 0, and the loop stops once it is
                // used up. Otherwise every free gap up to e.dt1 is taken whole.
                bool bFirstColumnBlocked        = false;
                // Walks columns from the start through pt2's column; like the other modes, it
                // aborts once past MaxWidth.
                while(ptStart.X <= pt2.X) {
                    if(ptStart.X >= this.canDrawing.MaxWidth){
                        MessageBox.Show("Schedule will not possible ", this.strCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        gotoPreviousPlace(e.Ctrl);
                        return;
                    }
                    if(FreeCellsAfterBreaks(ref rects, ptStart, bInitial)) {
                        ptStart                 = new Point(ptStart.X + RULER, 0.00);
                        if(bInitial) {
                            bFirstColumnBlocked = true;
                        }
                        bInitial                = false;
                        continue;
                    }
                    else {
                        if(rects == null) {
                            rects               = new Rect[]{ new Rect (ptStart.X, ptStart.Y, RULER, (1440.00 - ptStart.Y))};
                        }

                        // In the final column, gaps are clipped to end at e.dt1's minute, and any
                        // gap starting at or below it is dropped.
                        if(ptStart.X == pt2.X) {
                            ArrayList arClipped = new ArrayList();
                            Rect TmpR       = Rect.Empty;

                            for(j = 0; j < rects.Length; j ++) {
                                TmpR        = rects[j];
                                if(TmpR.Y >= rcTmp1.Bottom) {
                                    continue;
                                }
                                if(TmpR.Bottom > rcTmp1.Bottom) {
                                    TmpR.Height = rcTmp1.Bottom - TmpR.Y;
                                }
                                arClipped.Add(TmpR);
                            }
                            rects           = (Rect[])arClipped.ToArray(typeof(Rect));
                            arClipped.Clear();
                            j               = 0;
                        }
                        foreach(Rect rect in rects) {
                            // With bFirstColumnBlocked false, iDiff is the gap height, so every gap
                            // with any height is taken whole and cell2 is not reduced.
                            iDiff               = (short)(bFirstColumnBlocked ? cell2 - Convert.ToInt16(rect.Height) : rect.Height);
                            if(iDiff > 0) {
                                if(!checkforschedule(rect)) {
                                    gotoPreviousPlace(e.Ctrl);
                                    return;
                                }
                                rcPoints.Add(rect);
                                if(bFirstColumnBlocked) {
                                    cell2       -=  (short)rect.Height;
                                }
                            }
                            else {
                                if(!checkforschedule(new Rect(rect.TopLeft, new Size(RULER, cell2)))) {
                                    gotoPreviousPlace(e.Ctrl);
                                    return;
                                }
                                rcPoints.Add(new Rect(rect.TopLeft, new Size(RULER, cell2))); 
                                cell2           = 0;
                                break;
                            }
                        }
                        // When the first column was blocked, filling stops as soon as the linked
                        // total has been used up; otherwise it continues to pt2's column.
                        ptStart                 = new Point(ptStart.X + RULER, 0.00);
                        bInitial                = false;
                        if(bFirstColumnBlocked && cell2 <= 0) {
                            break;

                        }
                    }
                }
            }
            // When no segment could be placed, the view is restored and then scrolled back to the
            // existing first linked segment.
            if(rcPoints.Count == 0) {
                MessageBox.Show("Schedule will not possible ", this.strCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.gotoPreviousPlace(e.Ctrl);
                this.btnSchedule_Click(this.btnSchedule, null);
                return;
            }
            // Replaces the job's segments. The old linked controls leave the canvas, and one
            // SchedulingRectangle is made per collected rect from the double-clicked control's
            // structure. Each is given the rect's absolute position and size, and is placed at
            // that position minus the scroll offset.
            Str                                 = e.Ctrl.Tag as ScheduleStructure;
            for(j = 0; j < this.LinkedCtrls.Count; j++) {
                this.canDrawing.Children.Remove(LinkedCtrls[j]);
            }
            this.LinkedCtrls.Clear();
            rects                               = (Rect[])rcPoints.ToArray();
            // Backward filling collects columns right to left and gaps bottom up, so a full
            // reverse restores chronological order for LinkedCtrls and ScheduledTo.
            if(e.iType == 1) {
                Array.Reverse(rects);
            }
            foreach(Rect rect in rects) {
                SchedulingRectangle sch         = new SchedulingRectangle();
                sch.Tag                         = new ScheduleStructure(Str);
                Canvas.SetLeft(sch, (rect.X - this.ptScrollpos.X));
                Canvas.SetTop(sch, (rect.Y - this.ptScrollpos.Y));
                sch.Width                       = rect.Width;
                sch.Height                      = rect.Height;
                ((ScheduleStructure)sch.Tag).ptRect   = rect.TopLeft;
                ((ScheduleStructure)sch.Tag).szRect   = rect.Size;
                this.canDrawing.Children.Add(sch);
                this.LinkedCtrls.Add(sch);
            }
            // Scrolls so the first new segment is in view.
            this.btnSchedule_Click(this.btnSchedule, null);
        }

        /// <summary>
        /// Snaps the vertical offset down to a whole hour, for example 150 to 120, which sets
        /// hdrTime.StartTime to 2. Every tagged child is then re-placed at its absolute Y minus the
        /// offset. A scrollbar Tag that matches a child is cleared, so later edge auto-scrolls
        /// during a drag must wait for iBack.
        /// </summary>
        private void scrVertical_Scroll(object sender, ScrollEventArgs e) {
            this.ptScrollpos.Y              = e.NewValue - (e.NewValue % 60d);
            this.hdrTime.StartTime          = (int)(this.ptScrollpos.Y / 60d);

            foreach(FrameworkElement ctrl in this.canDrawing.Children){
                if(ctrl.Tag != null){
                    if(((Control)sender).Tag != null && (Control)((Control)sender).Tag == ctrl) {
                        ((Control)sender).Tag   = null;
                    }
                    Canvas.SetTop(ctrl, ((ScheduleStructure)ctrl.Tag).ptRect.Y - this.ptScrollpos.Y );
                }
            }
        }

        /// <summary>
        /// Same as the vertical handler but for columns: the first visible day index goes to both
        /// date headers, and each tagged child's left edge is re-placed.
        /// </summary>
        private void scrHorizontal_Scroll(object sender, ScrollEventArgs e) {
            this.ptScrollpos.X              = e.NewValue - (e.NewValue % 60d);
            this.hdrDate.AddDays            = (int)(ptScrollpos.X / 60d);
            this.hdrDay.AddDays             = (int)(ptScrollpos.X / 60d);
            foreach(FrameworkElement ctrl in this.canDrawing.Children){
                if(ctrl.Tag != null){
                    if(((Control)sender).Tag != null && (Control)((Control)sender).Tag == ctrl) {
                        ((Control)sender).Tag   = null;
                    }
                    Canvas.SetLeft(ctrl, ((ScheduleStructure)ctrl.Tag).ptRect.X - this.ptScrollpos.X);
                }
            }
        }

        /// <summary>
        /// Sizes the canvas to a whole number of hours and days, and spreads the leftover space as
        /// equal padding. For example, width 700 gives (700 - 80) % 60 = 20, so the padding is 10
        /// on each side and the canvas is 700 - (20 + 20 + 60) = 600, or 10 columns. Height 600
        /// with the panel hidden gives (600 - 130) % 60 = 50 and a canvas of 600 - 180 = 420, or 7
        /// hours.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            try {
                Size szTmp                      = sizeInfo.NewSize;
                szTmp.Height                    = (sizeInfo.NewSize.Height - (105.00 + (this.bMaximized ? this.InfoPanel.Height : 25.00))) % RULER;
                szTmp.Width                     = (sizeInfo.NewSize.Width - 80.00) % RULER;
                this.border.Padding             = new Thickness(
                                                                szTmp.Width / 2.00,
                                                                szTmp.Height / 2.00,
                                                                szTmp.Width / 2.00,
                                                                szTmp.Height / 2.00
                                                                );

                this.canDrawing.Height          = sizeInfo.NewSize.Height - (szTmp.Height + 25.00 + 20.00 + 60 +
                                                  (this.bMaximized ? this.InfoPanel.Height : 25));
                this.hdrTime.Height             = this.canDrawing.Height;

                this.canDrawing.Width           = sizeInfo.NewSize.Width - (szTmp.Width + 20.00 + 60.00);
                hdrDate.Width   = hdrDay.Width  = this.canDrawing.Width;
                // Margins depend on whether the InfoPanel is shown: its height is reserved below
                // the scrollbars, canvas and headers, or fixed values of 25 to 75 are used when it
                // is hidden.
                if(this.bMaximized) {
                    Thickness tg                = this.scrHorizontal.Margin;
                    tg.Bottom                   = this.InfoPanel.Height;
                    this.scrHorizontal.Margin   = tg;
                    tg                          = this.scrVertical.Margin;
                    tg.Bottom                   = this.InfoPanel.Height + 20.00;
                    this.scrVertical.Margin     = tg;
                    tg                          = this.canDrawing.Margin;
                    tg.Bottom                   = this.InfoPanel.Height + 30.00 + 20.00;
                    this.canDrawing.Margin      = tg;
                    tg                          = this.hdrTime.Margin;
                    tg.Bottom                   = this.InfoPanel.Height + 20.00;
                    this.hdrTime.Margin         = tg;
                    tg                          = this.stkUpDown.Margin;
                    tg.Bottom                   = this.InfoPanel.Height;
                    this.stkUpDown.Margin       = tg;

                    tg                          = this.InfoPanel.Margin;
                    tg.Top                      = 10.00;
                    this.InfoPanel.Margin       = tg;

                    this.contentControl1.HorizontalAlignment   = 
                                                  HorizontalAlignment.Center;

                }
                else {
                    Thickness tg                = this.scrHorizontal.Margin;
                    tg.Bottom                   = 25.00;
                    this.scrHorizontal.Margin   = tg;

                    tg                          = this.scrVertical.Margin;
                    tg.Bottom                   = 45.00;
                    this.scrVertical.Margin     = tg;
                    tg                          = this.canDrawing.Margin;
                    tg.Bottom                   = 75.00;
                    this.canDrawing.Margin      = tg;
                    tg                          = this.hdrTime.Margin;
                    tg.Bottom                   = 45.00;
                    this.hdrTime.Margin         = tg;
                    tg                          = this.stkUpDown.Margin;
                    tg.Bottom                   = 25.00;
                    this.stkUpDown.Margin       = tg;

                    this.contentControl1.HorizontalAlignment   = 
                                                  HorizontalAlignment.Left;
                }
                this.InfoPanel.Visibility       = this.bMaximized ? 
                                                  Visibility.Visible : Visibility.Collapsed;

                // Keeps the view inside 24 hours. With 7 visible hours and StartTime 20, StartTime
                // becomes 17, the offset moves by -180, and the vertical maximum becomes (24 - 7)
                // * 60 = 1020.
                int i                           = (int)(this.canDrawing.Height) / RULER;
                int j                           = (int)(this.canDrawing.Height) % RULER;
                int k                           = hdrTime.StartTime;
                if(24 - k < i) {
                    this.hdrTime.StartTime      = 24 - i;
                }
                k                               = (hdrTime.StartTime - k) * RULER;
                if(j > 30 && bLoad == false)  {
                    i                           += 1;
                }
                int iCnt                        = (24 - i) * RULER;
                this.scrVertical.Maximum        = iCnt;
                this.ptScrollpos.Offset(0.00, k);
                scrVertical_Scroll(scrVertical, new ScrollEventArgs(ScrollEventType.SmallIncrement, ptScrollpos.Y));

                // Same adjustment for days: the first visible day is pulled back so the view does
                // not pass NumberOfDays, and the horizontal maximum is set from the hidden days.
                i                               = (int)this.canDrawing.Width / RULER;
                j                               = (int)this.canDrawing.Width % RULER;
                k                               = hdrDate.AddDays;
                if((hdrDate.NumberOfDays - k) < i) {
                    hdrDate.AddDays             = hdrDate.NumberOfDays - i;
                    hdrDate.AddDays             = hdrDate.AddDays;
                }
                k                               = (hdrDate.AddDays - k) * RULER;
                if(j > 30 && bLoad == false)  {
                    i                           += 1;
                }
                iCnt                            = (hdrDate.NumberOfDays - i) * RULER;
                this.scrHorizontal.Maximum      = iCnt;
                this.ptScrollpos.Offset(k, 0.00);
                scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.SmallIncrement, ptScrollpos.X));
            }
            catch {
            }
            // Any exception during layout is swallowed and leaves the layout partly updated; bLoad
            // is cleared either way.
            if(bLoad) {
                bLoad                           = false;
            }
        }

        /// <summary>
        /// On load, scrolls to the first linked segment.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            btnSchedule_Click(this.btnSchedule, null);
        }

        /// <summary>
        /// Shows only the start time beside a rect given in view coordinates. The label goes to the
        /// left, or to the right when there is no room on the left. The hour is the visible row
        /// plus hdrTime.StartTime and the minute is Y mod 60, so Y 150 with StartTime 8 shows
        /// 10:30. Only the HH:mm part of dt1 is used.
        /// </summary>
        private void ShowStartTime(Rect rcCtrl) {
            if(rcCtrl.X - lblStart.Width  <= 0) {
                Canvas.SetLeft(lblStart, rcCtrl.X + rcCtrl.Width);
                Canvas.SetLeft(lblEnd, rcCtrl.X + rcCtrl.Width);
            }
            else {
                Canvas.SetLeft(lblStart, rcCtrl.X - lblStart.Width);
                Canvas.SetLeft(lblEnd, rcCtrl.X - lblStart.Width);
            }
            if(rcCtrl.Y <= 0) {
                Canvas.SetTop(lblStart, 5.00);
            }
            else {
                Canvas.SetTop(lblStart , rcCtrl.Y - 12.5);
            }
            if(rcCtrl.Bottom > this.canDrawing.Height) {
                Canvas.SetTop(lblEnd, this.canDrawing.Height - 12.5);
            }
            else {
                Canvas.SetTop(lblEnd, rcCtrl.Bottom);
            }
            short cell1                     = (short)((int)(rcCtrl.Y / RULER) + this.hdrTime.StartTime);
            short cell2                     = (short)(int)(rcCtrl.Y % RULER);
            this.dt1                        = new DateTime(1979, 07, 13, cell1 < 0 ? 24 + cell1: cell1, cell2 < 0 ? RULER + cell2 : cell2, 0);
            this.lblStart.Content           = this.dt1.ToString("HH:mm");
            this.lblStart.Visibility        = Visibility.Visible;
            this.lblEnd.Visibility          = Visibility.Hidden;
        }

        /// <summary>
        /// Same as ShowStartTime but also shows an end label from the rect's bottom. An hour of 24
        /// or more is shown as 00, so a bottom at midnight reads 00:00.
        /// </summary>
        private void ShowTimes(Rect rcCtrl) {
            if(rcCtrl.X - lblStart.Width  <= 0) {
                Canvas.SetLeft(lblStart, rcCtrl.X + rcCtrl.Width);
                Canvas.SetLeft(lblEnd, rcCtrl.X + rcCtrl.Width);
            }
            else {
                Canvas.SetLeft(lblStart, rcCtrl.X - lblStart.Width);
                Canvas.SetLeft(lblEnd, rcCtrl.X - lblStart.Width);
            }
            if(rcCtrl.Y <= 0) {
                Canvas.SetTop(lblStart, 5.00);
            }
            else {
                Canvas.SetTop(lblStart , rcCtrl.Y - 12.5);
            }
            if(rcCtrl.Bottom >= this.canDrawing.Height) {
                Canvas.SetTop(lblEnd, this.canDrawing.Height - 12.5);
            }
            else {
                Canvas.SetTop(lblEnd, rcCtrl.Bottom);
            }
            short cell1                     = (short)((int)(rcCtrl.Y / RULER) + this.hdrTime.StartTime);
            short cell2                     = (short)(int)(rcCtrl.Y % RULER);
            this.dt1                        = new DateTime(1979, 07, 13, cell1 < 0 ? 24 + cell1: cell1, cell2 < 0 ? RULER + cell2 : cell2, 0);
            this.lblStart.Content           = this.dt1.ToString("HH:mm");

            cell1                           = (short)((int)(rcCtrl.Bottom / RULER) + this.hdrTime.StartTime);
            cell2                           = (short)(int)(rcCtrl.Bottom % RULER);
            if(cell1 >= 24) {
                cell1                       = 0;
            }
            this.dt1                        = new DateTime(1979, 07, 13, cell1 < 0 ? 24 + cell1: cell1, cell2 < 0 ? RULER + cell2 : cell2, 0);
            this.lblEnd.Content             = this.dt1.ToString("HH:mm");
            this.lblStart.Visibility        = Visibility.Visible;
            this.lblEnd.Visibility          = Visibility.Visible;
        }

        /// <summary>
        /// On a double-click, hit-tests only the linked segments. Because a linked segment was hit,
        /// LinkedCtrls is not empty and ScheduledTo does not return null. The event args carry the
        /// job's current start and end together with the grid's first and last dates.
        /// </summary>
        private void canDrawing_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if(e.ClickCount == 2) {
                rec                         = new Rect(e.GetPosition(this.canDrawing),new Size(1,1));
                foreach(FrameworkElement ctrl in this.LinkedCtrls) {
                    rcCtrl                  = new Rect(
                                                       new Point(Canvas.GetLeft(ctrl), Canvas.GetTop(ctrl)),
                                                       ctrl.RenderSize);
                    if(rcCtrl.IntersectsWith(rec)) {
                        ScheduleArgs  args          = new ScheduleArgs();
                        args.Ctrl                   = ctrl;
                        args.mouse                  = e;
                        DateTime[] dates            = this.ScheduledTo;
                        args.dt                     = dates[0];
                        args.dt1                    = dates[1];
                        args.dtStart                = this.StartDate;
                        args.dtEnd                  = this.dtpDate.DisplayDateEnd.Value;
                        OnScheduleDoubleClick(args);
                        return;
                    }
                }
            }
        }

        #region canDrawing_PreviewMouseMove
        /// <summary>
        /// Handles three mouse modes. With the button down and a resize armed, it resizes the armed
        /// control. With a drag captured, it moves the tracker. With the button down over a movable
        /// item, it starts a drag. Without the button, it hover-tests items to show times, show
        /// information and arm resizing.
        /// </summary>
        private void canDrawing_PreviewMouseMove(object sender, MouseEventArgs e) {
            rec                 = new Rect(e.GetPosition(this.canDrawing),new Size(1,1));
            rcCtrl              = Rect.Empty;
            if(e.LeftButton == MouseButtonState.Pressed) {
                if(canDrawing.Cursor == Cursors.SizeNS) {
                    // A top-edge resize keeps the bottom fixed: y2 works out to rectBounds.Y +
                    // Height, while y1 follows the pointer. A bottom-edge resize has its anchor at
                    // the bottom, so y2 works out to the pointer Y while the top stays fixed.
                    if(this.MCapture.bResizeLocation || this.MCapture.bResizeSize) {
                        this.ptDif.X            = rec.X - this.MCapture.ptOffset.X;
                        this.ptDif.Y            = rec.Y - this.MCapture.ptOffset.Y;
                        rcCtrl                  = this.MCapture.bResizeLocation ? 
                                                  generalMethods.GetNormalizedRect(this.MCapture.rectBounds.X, rec.Y, 
                                                                         this.MCapture.rectBounds.X + this.MCapture.rectBounds.Width,
                                                                         rec.Y + this.MCapture.rectBounds.Height -this.ptDif.Y)
                                                  :
                                                  generalMethods.GetNormalizedRect(this.MCapture.rectBounds.X, 
                                                                         this.MCapture.rectBounds.Y,
                                                                         this.MCapture.rectBounds.X 
                                                                            + this.MCapture.rectBounds.Width,
                                                                         this.MCapture.rectBounds.Y 
                                                                            + this.MCapture.rectBounds.Height 
                                                                            + this.ptDif.Y);

                        Canvas.SetLeft(MCapture.Ctrl, rcCtrl.X);
                        Canvas.SetTop(MCapture.Ctrl, rcCtrl.Y);
                        MCapture.Ctrl.Height    = rcCtrl.Height;
                        MCapture.Ctrl.Width     = rcCtrl.Width;
                        ShowTimes(rcCtrl);
                        return;
                    }
                }
                if(this.MCapture.bCapture) {
                    OnControlMoving(rec);
                    return;
                }

                // Captures the first movable tagged item under the pointer. Only the horizontal
                // grab offset is kept, so the tracker's top follows the pointer. The tracker, at
                // most 90 high, stands in for the hidden segments and shows the linked total as
                // hh:mm, so 150 minutes shows 02:30. Setting scrHorizontal.Tag allows the first
                // edge auto-scroll to happen at once.
                foreach(FrameworkElement ctrl in this.canDrawing.Children) {
                    if(ctrl.Tag != null) {
                        // A Tag that is not a ScheduleStructure throws on the cast and that child
                        // is skipped.
                        try {
                            if(((ScheduleStructure)ctrl.Tag).bMouseMove == false) {
                                continue;
                            }
                            rcCtrl      = new Rect(
                                                   new Point(Canvas.GetLeft(ctrl), Canvas.GetTop(ctrl)),
                                                   new Size(ctrl.Width, ctrl.Height));
                            if(rcCtrl.IntersectsWith(rec)) {
                                this.MCapture.bCapture              = true;
                                this.MCapture.Ctrl                  = ctrl;
                                this.MCapture.ptOffset              = new Point(rec.X - rcCtrl.X, 0.00);
                                this.MCapture.ptScr                 = ptScrollpos;
                                scrHorizontal.Tag       = ctrl;
                                scrHorizontal.Tag       = ctrl;
                                Canvas.SetLeft(this.tracker, rcCtrl.X);
                                Canvas.SetTop(this.tracker, rec.Y);
                                this.tracker.Width      = RULER;
                                this.tracker.Height     = rcCtrl.Height < 90 ? rcCtrl.Height : 90;
                                this.tracker.Visibility = Visibility.Visible;

                                this.HideSchedules();
                                this.canDrawing.Cursor  = Cursors.Hand;
                                CalculateLinkedHeight();
                                tracker.Content         = string.Format("{0:d2}:{1:d2}", this.MCapture.iLinkHeight / 60, this.MCapture.iLinkHeight % 60);
                                return;
                            }
                        }
                        catch {
                        }
                    }
                }
            }
            
            // Hover pass: every tagged child that misses the pointer resets the cursor and clears
            // MCapture until the first hit is reached. So only the hit control's resize arming
            // remains, and later children are not visited.
            foreach(FrameworkElement ctrl in this.canDrawing.Children) {
                if(ctrl.Tag != null) {
                    rcCtrl                      = new Rect(
                                                           new Point(Canvas.GetLeft(ctrl), Canvas.GetTop(ctrl)),
                                                           new Size(ctrl.Width, ctrl.Height));
                    if(rcCtrl.IntersectsWith(rec)) {
                        this.ShowTimes(rcCtrl);
                        if(ctrl.Tag != null && this.bMaximized) {
                            this.InfoPanel.Information      = ((ScheduleStructure)ctrl.Tag).strImfomation;
                            if(((ScheduleStructure)ctrl.Tag).strImfomation != null) {
                                this.InfoPanel.Show();
                            }
                            else {
                                this.InfoPanel.Hide();
                            }
                        }
                        // The top 4 units arm a top-edge resize. A 6-unit band starting 2 above
                        // the bottom arms a bottom-edge resize, but only when the top was not
                        // armed.
                        if(ctrl.Tag != null && ((ScheduleStructure)ctrl.Tag).bResizable) {
                            Rect rcTmp1         = new Rect(
                                                           new Point(Canvas.GetLeft(ctrl), Canvas.GetTop(ctrl)),
                                                           new Size(rcCtrl.Width, 4));

                            //  Setting the parameter for Resizing Top or Bottom of the rectangle.
                            if(rcTmp1.IntersectsWith(rec)) {
                                this.MCapture.bResizeLocation       = true;
                                this.canDrawing.Cursor              = Cursors.SizeNS;
                                this.MCapture.ptOffset              = new Point(rcCtrl.X , rcCtrl.Y);
                                this.MCapture.rectBounds            = rcCtrl;
                                this.MCapture.Ctrl                  = ctrl;
                            }
                            rcTmp1                              = new Rect(
                                                                new Point(Canvas.GetLeft(ctrl), 
                                                                Canvas.GetTop(ctrl) + rcCtrl.Height - 2 ),
                                                                new Size(rcCtrl.Width, 6));
                            if(!this.MCapture.bResizeLocation && rcTmp1.IntersectsWith(rec)) {
                                this.MCapture.bResizeSize        = true;
                                this.canDrawing.Cursor           = Cursors.SizeNS;
                                this.MCapture.ptOffset           = new Point(rcCtrl.X , rcCtrl.Y + rcCtrl.Height );
                                this.MCapture.Ctrl               = ctrl;
                                this.MCapture.rectBounds         = rcCtrl; 
                            }
                        }
                        return;
                    }
                    else {
                        this.canDrawing.Cursor  = Cursors.Arrow;
                        MCapture.Clear();
                    }
                }
            }
            // Nothing is under the pointer, so the information panel and time labels are hidden.
            if(this.bMaximized) {
                this.InfoPanel.Hide();
            }
            lblStart.Visibility                  = Visibility.Collapsed;
            lblEnd.Visibility                    = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// Moves the tracker to the pointer minus the grab offset. Near an edge it scrolls one
        /// column or one hour when there is room, but only when the scrollbar Tag is set or at
        /// least 3 moves have passed since the last scroll. Otherwise the position is clamped. The
        /// scroll handlers read only NewValue, so the ScrollEventType passed has no effect.
        /// </summary>
        private void OnControlMoving(Rect rc) {
            Point pt                        = new Point(rc.X, rc.Y);
            pt.Offset(-this.MCapture.ptOffset.X, -this.MCapture.ptOffset.Y);

            if(this.iBack >= 0) {
                this.iBack++;
            }
            if(pt.X < 0 && ((ptScrollpos.X - RULER) >= 0.0)) {
                if(scrHorizontal.Tag != null || this.iBack >= 3) {
                    scrHorizontal.Value         = ptScrollpos.X - RULER;
                    scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.LargeDecrement, scrHorizontal.Value));
                    iBack                       = 0;
                }
            }
            else if(pt.X < 0) {
                pt.X                            = 0.00;
            }
            // Scrolling right stops one column short of the maximum; when the position cannot
            // scroll, the tracker is kept within the last visible column.
            if(pt.X > canDrawing.Width - RULER && ((ptScrollpos.X < (scrHorizontal.Maximum - RULER)))) {
                if(scrHorizontal.Tag != null || this.iBack >= 3) {
                    scrHorizontal.Value         = ptScrollpos.X + RULER;
                    if(scrHorizontal.Value >= scrHorizontal.Maximum) {
                        scrHorizontal.Value     -= RULER;
                    }
                    scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.LargeDecrement, scrHorizontal.Value));
                    iBack                       = 0;
                }
            }
            else if(pt.X >= canDrawing.Width - RULER) {
                pt.X                            = canDrawing.Width - RULER;
            }

            if(pt.Y < 0 && ((ptScrollpos.Y - RULER) >= 0.0)) {
                if(scrVertical.Tag != null || this.iBack >= 3) {
                    scrVertical.Value           = ptScrollpos.Y - RULER;
                    scrVertical_Scroll(scrVertical, new ScrollEventArgs(ScrollEventType.LargeDecrement, scrVertical.Value));
                    iBack                       = 0;
                }
            }
            else if(pt.Y < 0 && pt.X <= 60) {
                pt.Y                            = 0.00;
            }

            if(pt.Y > canDrawing.Height - RULER &&((ptScrollpos.Y < (scrVertical.Maximum - RULER)))) {
                if(scrVertical.Tag != null || this.iBack >= 3) {
                    scrVertical.Value           = ptScrollpos.Y + RULER;
                    if(scrVertical.Value >= scrVertical.Maximum) {
                        scrVertical.Value       -= RULER;
                    }
                    scrVertical_Scroll(scrVertical, new ScrollEventArgs(ScrollEventType.LargeDecrement, scrVertical.Value));
                    iBack                       = 0;
                }
            }
            else if(pt.Y > canDrawing.Height - RULER  && pt.X >= canDrawing.Width - RULER) {
                pt.Y                            = canDrawing.Height - RULER;
            }
            Canvas.SetLeft(tracker, pt.X);
            Canvas.SetTop(tracker, pt.Y);

            rcCtrl              = new Rect(
                                 new Point(Canvas.GetLeft(tracker), Canvas.GetTop(tracker)),
                                 new Size(this.tracker.Width, this.tracker.Height));
            this.ShowStartTime(rcCtrl);
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
        }

        /// <summary>
        /// Ends a gesture. A drag reflows the job from the tracker's drop point. A resize writes
        /// the new top, converted back to an absolute Y, and the new size into the control's
        /// structure. All capture state, the cursor and the labels are then reset. Called with null
        /// from canDrawing_PreviewMouseUp, in which case the base handler is skipped.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
            if(e != null) {
                base.OnPreviewMouseUp(e);
            }
            if(this.MCapture.bCapture && this.MCapture.Ctrl != null) {
                this.Control_MouseUp(tracker);
            }
            else if(canDrawing.Cursor == Cursors.SizeNS) {
                if(this.MCapture.bResizeLocation || this.MCapture.bResizeSize) {
                    if(this.MCapture.bResizeLocation) {
                        ((ScheduleStructure)this.MCapture.Ctrl.Tag).ptRect  = new Point(((ScheduleStructure)this.MCapture.Ctrl.Tag).ptRect.X,
                                                                            Canvas.GetTop(this.MCapture.Ctrl) + this.ptScrollpos.Y);
                    }
                    ((ScheduleStructure)this.MCapture.Ctrl.Tag).szRect  = new Size(this.MCapture.Ctrl.Width,
                                                                            this.MCapture.Ctrl.Height);   
                }
            }
            this.iBack                  = 0;
            this.MCapture.Clear();
            canDrawing.Cursor           = Cursors.Arrow;
            lblStart.Visibility         = Visibility.Collapsed;
            lblEnd.Visibility           = Visibility.Collapsed;
        }

        /// <summary>
        /// Forwards a left-button release to the shared mouse-up handling.
        /// </summary>
        private void canDrawing_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            if(e.LeftButton == MouseButtonState.Released) {
                OnPreviewMouseUp(null);
            }
        }

        /// <summary>
        /// Switches the time header's display format from the checkbox state.
        /// </summary>
        private void chkFormat_Click(object sender, RoutedEventArgs e) {
            this.hdrTime.TimeFormat         = this.chkFormat.IsChecked.Value;
        }

        //  This method has to be called whenever a control is added or removed dynamically.
        public bool CalculateLinkedHeight() {
            // The total is the sum of each segment's height minus the breaks it overlaps; the
            // method always returns true.
            this.MCapture.iLinkHeight       = 0;
            foreach(FrameworkElement ctrl in LinkedCtrls) {
                this.MCapture.iLinkHeight   += this.isControlHavingBreaks(ctrl);
            }
            return true;
        }

        /* -------------------------- Public Methods ------------------------- */
        //  Add a control on the scheduler
        public virtual void AddControl(FrameworkElement Ctrl, ref ScheduleStructure sch) {
            // Places the control at the structure's absolute position without subtracting
            // ptScrollpos; the next scroll handler call re-places it. Z-order puts breaks (0)
            // above linked items (-1), and linked items above other schedules (-2).
            Canvas.SetLeft(Ctrl, sch.ptRect.X);
            Canvas.SetTop(Ctrl, sch.ptRect.Y);
            Ctrl.Width          = sch.szRect.Width;
            Ctrl.Height         = sch.szRect.Height;
            Ctrl.Tag            = sch;
            switch(sch.iRectType) {
            case 0:
                if(!this.bPayrollVenue) {
                    LinkedCtrls.Add((FrameworkElement)Ctrl);
                }
                Panel.SetZIndex(Ctrl, -1);
                break;
            case 1:
                Panel.SetZIndex(Ctrl, -2);
                break;
            case 2:
                Panel.SetZIndex(Ctrl, 0);
                break;
            default:
                Panel.SetZIndex(Ctrl, 0);
                break;
            }
            this.canDrawing.Children.Add(Ctrl); 
        }

        public bool ConsiderAllMovingControlsHeight {
            get {
                return this.bConsiderMoving;
            }
            set {
                bConsiderMoving                    = value;
            }
        }

        /// <summary>
        /// Returns the control's height minus the full height of every break that intersects it.
        /// Each break's width and height are first cut by 2 when larger than 2. For example, a
        /// 180-minute segment crossed by one 30-minute break yields 150.
        /// </summary>
        private short isControlHavingBreaks(FrameworkElement ctrl) {
            Rect rcCtrl                         = new Rect(((ScheduleStructure)ctrl.Tag).ptRect, new Size(ctrl.Width, ctrl.Height));
            Rect rect                           = Rect.Empty;
            short iBreak                        = (short)rcCtrl.Height;

            foreach(FrameworkElement cntrl in this.canDrawing.Children) {
                if(cntrl.Tag != null && ((ScheduleStructure)cntrl.Tag).iRectType == 2) { 
                    rect                        = new Rect(((ScheduleStructure)cntrl.Tag).ptRect, ((ScheduleStructure)cntrl.Tag).szRect);
                    rect.Location.Offset(1, 1);
                    if(rect.Width > 2) {
                        rect.Width              -= 2;
                    }
                    if(rect.Height > 2) {
                        rect.Height             -= 2;
                    }
                    if(rect.IntersectsWith(rcCtrl)) {
                        iBreak                  -= (short)rect.Height;
                    }
                }
            }
            return iBreak;
        }

        private Point ChkControlBottomContainBreak(FrameworkElement ctrl) {
            Rect rcCtrl                         = new Rect(((ScheduleStructure)ctrl.Tag).ptRect, ctrl.RenderSize);
            Rect rect                           = Rect.Empty;
            Rect rcTemp                         = new Rect(rcCtrl.Left, rcCtrl.Bottom, 1.00, 1.00);
            foreach(FrameworkElement cntrl in this.canDrawing.Children) {
                if(ctrl.Tag != null && ((ScheduleStructure)ctrl.Tag).iRectType == 2) { 
                    rect                        = new Rect(((ScheduleStructure)cntrl.Tag).ptRect, cntrl.RenderSize);
                    if(rect.IntersectsWith(rcTemp)) {
                        return new Point(rect.Left, rect.Top);
                    }
                }
            }
            return (new Point(rcCtrl.Left, rcCtrl.Bottom));
        }

        private bool isControlHavingBreak(FrameworkElement ctrl, short ibrk) {
            Rect rcCtrl                         = Rect.Empty;
            Rect rect                           = Rect.Empty;
            foreach(Control cntrl in this.canDrawing.Children) {
                if(ctrl.Tag != null && ((ScheduleStructure)ctrl.Tag).iRectType == 2) { 
                    rcCtrl                      = new Rect(((ScheduleStructure)ctrl.Tag).ptRect, ctrl.RenderSize);
                    rect                        = new Rect(((ScheduleStructure)cntrl.Tag).ptRect, cntrl.RenderSize);
                    if(rect.IntersectsWith(rcCtrl)) {
                        ibrk                    = (short)rect.Height;
                        this.brkCtrl            = cntrl;
                        return true;
                    }
                }
            }
            ibrk                                = 0;
            this.brkCtrl                        = null;
            return false;
        }

        /// <summary>
        /// Finds the free gaps in column pt.X. A full-day break makes it return true with rects
        /// null, meaning the column is skipped. Otherwise it returns false and fills rects with
        /// gaps sorted top-down, covering the time from pt.Y to the end of the day. For example,
        /// pt.Y 0 and breaks at 720-780 and 1020-1080 give the gaps 0-720, 780-1020 and 1080-1440.
        /// </summary>
        private bool FreeCellsAfterBreaks(ref Rect[] rects, Point pt, bool bInitial) {
            ArrayList al                    = new ArrayList();
            Rect rectBreak                  = Rect.Empty;
            foreach(FrameworkElement ctrl in this.canDrawing.Children) {
                if(ctrl.Tag != null && ((ScheduleStructure)ctrl.Tag).iRectType == 2) { 
                    rectBreak               = new Rect(((ScheduleStructure)ctrl.Tag).ptRect, ((ScheduleStructure)ctrl.Tag).szRect);
                    if(rectBreak.X == pt.X) {
                        if(rectBreak.Top == 0.00 && rectBreak.Bottom == 1440.00) {
                            al.Clear();
                            rects           = null;
                            return true;
                        }
                        else {
                            // Only in the first column, a start point inside a break moves to that
                            // break's bottom. If the break runs to the end of the day, the column
                            // is reported as blocked.
                            if(bInitial && rectBreak.IntersectsWith(new Rect(pt, new Size(1, 1)))) {
                                if(rectBreak.Bottom == 1440.00) {
                                    return true;
                                }
                                pt.Y        = rectBreak.Bottom;
                            }
                            if(rectBreak.Y >= pt.Y) {
                                al.Add(rectBreak);
                            }
                        }
                    }
                }
            }
            // With no breaks at or below pt.Y, the whole rest of the column is one gap.
            if(al.Count <= 0) {
                al.Add(new Rect(pt.X, pt.Y, RULER, (1440.00 - pt.Y)));
                rects                       = (Rect[])al.ToArray(typeof(Rect));
                al.Clear();
                return false;
            }
            rects                           = (Rect[])al.ToArray(typeof(Rect));
            al.Clear();

            // Sorts the breaks by their Top value, truncated to short.
            short[] iPoints                 = new short[rects.Length];
            short iInst                     = 0;
            foreach(Rect rect in rects) {
                iPoints[iInst++]            =(short)rect.Top; 
            }
            Array.Sort(iPoints);
            foreach(short s in iPoints) {
                foreach(Rect rct in rects) { 
                    if(rct.Top == s){
                        al.Add(rct);
                    }
                }
            }
            rects           = (Rect[])al.ToArray(typeof(Rect));
            al.Clear();

            Rect rectTmp                    = Rect.Empty;
            double iRemainder               = 0.00;
            iInst                           = 0;
            // Gaps come from the space before the first break, between consecutive breaks, and
            // after the last break. Each height is increased by the fractional part of its Y.
            for(iInst = 0; iInst < rects.Length; iInst++) {
                if(iInst == 0) {
                    if((rects[iInst].Top - pt.Y) > 0.00) {
                        rectTmp         = new Rect(pt.X, pt.Y, RULER, (rects[iInst].Top - pt.Y));
                        iRemainder      = rectTmp.Y - (int)rectTmp.Y;
                        rectTmp.Height  += iRemainder;
                        al.Add(rectTmp);
                    }
                }
                else {
                    if((rects[iInst].Top - rects[iInst-1].Bottom) > 0.00) {
                        rectTmp         = new Rect(pt.X, rects[iInst-1].Bottom, RULER, rects[iInst].Top - rects[iInst-1].Bottom);
                        iRemainder      = rectTmp.Y - (int)rectTmp.Y;
                        rectTmp.Height  += iRemainder;
                        al.Add(rectTmp);
                    }
                }
            }
            iInst--;
            if((1440.00 - rects[iInst].Bottom) > 0.00) {
                rectTmp                 = new Rect(pt.X, rects[iInst].Bottom, RULER, (1440.00 - rects[iInst].Bottom));
                iRemainder              = rectTmp.Y - (int)rectTmp.Y;
                rectTmp.Height          += iRemainder;
                al.Add(rectTmp);
            }
            iInst                       = 0;
            rects                       = (Rect[])al.ToArray(typeof(Rect));
            return false;
        }

        /// <summary>
        /// Collects the distinct breaks in column pt.X, sized by RenderSize, and sorts them by top.
        /// It returns true only for a full-day break; with no breaks, rects becomes null and it
        /// returns false.
        /// </summary>
        private bool BreaksAtPoint(ref Rect[] rects, ref Point pt) {
            ArrayList al          = new ArrayList();
            Rect rectBreak      = Rect.Empty;
            bool bIsAvailable   = false;

            foreach(FrameworkElement ctrl in this.canDrawing.Children) {
                if(ctrl.Tag != null && ((ScheduleStructure)ctrl.Tag).iRectType == 2) { 
                    rectBreak   = new Rect(((ScheduleStructure)ctrl.Tag).ptRect, ctrl.RenderSize);
                    if(rectBreak.X == pt.X){
                        if(rectBreak.Top == 0.00 && rectBreak.Bottom == 1440.00) {
                            al.Clear();
                            return true;
                        }
                        else {
                            bIsAvailable    = false;
                            foreach(Rect rect in al.ToArray(typeof(Rect))) {
                                if(rect == rectBreak) {
                                    bIsAvailable = true;
                                    break;
                                }
                            }
                            if(bIsAvailable == false) {
                                al.Add(rectBreak);
                            }
                        }
                    }
                }
            }
            if(al == null || (al != null && al.Count <= 0)) {
                al.Clear();
                rects = null;
                return false;
            }
            rects                               = (Rect[])al.ToArray(typeof(Rect));
            al.Clear();

            short[] iPoints                     = new short[rects.Length];
            short iInst                         = 0;
            foreach(Rect rect in rects) {
                iPoints[iInst++]                = (short)rect.Top; 
            }
            Array.Sort(iPoints);
            foreach(short s in iPoints) {
                foreach(Rect rct in rects) { 
                    if(rct.Top == s){
                        al.Add(rct);
                    }
                }
            }
            rects                               = (Rect[])al.ToArray(typeof(Rect));
            al.Clear();
            return false;
        }

        /// <summary>
        /// Returns false and shows a message when rc overlaps any type 1 schedule. Each schedule is
        /// inset by 1 on each side, so rects that only share an edge do not count. Schedules whose
        /// X is exactly one column right of rc.X are skipped.
        /// </summary>
        private bool checkforschedule(Rect rc) {
            Rect rcCtrl                         = Rect.Empty;
            foreach(FrameworkElement cntrl in this.canDrawing.Children) {
                if(cntrl.Tag != null && ((ScheduleStructure)cntrl.Tag).iRectType == 1) { 
                    rcCtrl          = new Rect(((ScheduleStructure)cntrl.Tag).ptRect,
                                               ((ScheduleStructure)cntrl.Tag).szRect);
                    if((rcCtrl.X - rc.X) != RULER){
                        if(rcCtrl.X >= 0) {
                            rcCtrl.Offset(1,0);
                        }
                        if(rcCtrl.Y >= 0) {
                            rcCtrl.Offset(0,1);
                        }
                        if(rcCtrl.Height > 2) {
                            rcCtrl.Height   -= 2;
                        }
                        if(rcCtrl.Width > 2) {
                            rcCtrl.Width   -= 2;
                        }
                        if(rcCtrl.IntersectsWith(rc)) {
                            MessageBox.Show("Schedule will not possible ", this.strCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collapses the linked segments while the tracker stands in for them during a drag.
        /// </summary>
        private void HideSchedules() {
            foreach(FrameworkElement ctrl in this.LinkedCtrls) {
                ctrl.Visibility     = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Undoes a failed placement: restores the scroll position saved in MCapture at capture
        /// time, shows the linked segments again and hides the tracker.
        /// </summary>
        private void gotoPreviousPlace(FrameworkElement ctrl) {
            this.scrHorizontal.Value  = this.MCapture.ptScr.X;
            this.scrHorizontal_Scroll(this.scrHorizontal,
                    new ScrollEventArgs(ScrollEventType.SmallIncrement, this.scrHorizontal.Value));
            this.scrVertical.Value    = this.MCapture.ptScr.Y;
            this.scrVertical_Scroll(this.scrVertical,
                    new ScrollEventArgs(ScrollEventType.SmallIncrement, this.scrVertical.Value));

            foreach(FrameworkElement cntrl in this.LinkedCtrls) {
                cntrl.Visibility        = Visibility.Visible;
            }
            tracker.Visibility          = Visibility.Hidden;
        }

        /// <summary>
        /// Reflows the job forward from the tracker's drop point. The point is converted to
        /// absolute coordinates and snapped to the nearest column, but not to an hour. For example,
        /// 600 linked minutes dropped at X 120, Y 900 on a day without breaks take 900-1440 (540
        /// minutes), then 0-60 in the next column.
        /// </summary>
        private void Control_MouseUp(FrameworkElement ctrl) {
            ScheduleStructure str           = (ScheduleStructure)this.MCapture.Ctrl.Tag;
            Point pt1                       = new Point(Canvas.GetLeft(ctrl), Canvas.GetTop(ctrl));
            pt1.Offset(ptScrollpos.X, ptScrollpos.Y);

            //  Link height calculation.
            short cell2                     = (short)this.MCapture.iLinkHeight;
            short cell1                     = (short)(pt1.X % RULER);
            pt1.X                           = cell1 >= 30 ? pt1.X - (cell1 - RULER) : pt1.X - cell1;

            Point ptStart                   = pt1;

            Rect[] rects                    = null;
            bool bInitial                   = true;
            List<Rect> rcPoints             = new List<Rect>();
            if(ptStart.X < 0.00) {
                ptStart.X                   = 0.00;
            }
            if(ptStart.Y < 0.00) {
                ptStart.Y                   = 0.00;
            }

            // In venue mode the dropped item is only repositioned at the snapped point; no reflow
            // or segment rebuild happens.
            if(this.bPayrollVenue) {
                Canvas.SetTop(ctrl, ptStart.Y);
                Canvas.SetLeft(ctrl, ptStart.X);
                return;
            }
            while(cell2 > 0) {
                if(ptStart.X >= this.canDrawing.MaxWidth){
                    MessageBox.Show("Schedule will not possible ", this.strCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    gotoPreviousPlace(ctrl);
                    return;
                }
                if(FreeCellsAfterBreaks(ref rects, ptStart, bInitial)) {
                    ptStart                 = new Point(ptStart.X + RULER, 0.00);
                    bInitial                = false;
                    continue;
                }
                else {
                    foreach(Rect rect in rects) {
                        if((short)(cell2 - Convert.ToInt16((int)rect.Height)) > 0) {
                            if(!checkforschedule(rect)){
                                gotoPreviousPlace(ctrl);
                                return;
                            }
                            rcPoints.Add(rect);
                            cell2           -= (short)rect.Height;
                        }
                        else {
                            if(!checkforschedule(new Rect(rect.TopLeft, new Size(RULER, cell2)))){
                                gotoPreviousPlace(ctrl);
                                return;
                            }
                            rcPoints.Add(new Rect(rect.TopLeft, new Size(RULER, cell2)));
                            cell2           = 0;
                            break;
                        }
                    }
                    ptStart                 = new Point(ptStart.X + RULER, 0.00);
                    bInitial                = false;
                }
            }
            // Success replaces the old segments with new ones built from the dragged control's
            // structure, in the order they were collected.
            for(int i = 0; i < this.LinkedCtrls.Count; i++) {
                this.canDrawing.Children.Remove(LinkedCtrls[i]);
            }
            this.LinkedCtrls.Clear();

            foreach(Rect rect in rcPoints) {
                SchedulingRectangle sch             = new SchedulingRectangle();
                sch.Tag                             = new ScheduleStructure(str);
                Canvas.SetLeft(sch, (rect.X - this.ptScrollpos.X));
                Canvas.SetTop(sch, (rect.Y - this.ptScrollpos.Y));
                sch.Width                           = rect.Width;
                sch.Height                          = rect.Height;
                ((ScheduleStructure)sch.Tag).ptRect = rect.TopLeft;
                ((ScheduleStructure)sch.Tag).szRect = rect.Size;
                this.canDrawing.Children.Add(sch);
                this.LinkedCtrls.Add(sch);
            }
            this.tracker.Visibility             = Visibility.Collapsed;
        }

        /// <summary>
        /// True when column pt.X holds a break covering the whole day.
        /// </summary>
        private bool checkforoff(Point pt) {
            Rect rcCtrl                         = Rect.Empty;
            foreach(FrameworkElement cntrl in this.canDrawing.Children) {
                if(cntrl.Tag != null && ((ScheduleStructure)cntrl.Tag).iRectType == 2) { 
                    rcCtrl          = new Rect(((ScheduleStructure)cntrl.Tag).ptRect,
                                               ((ScheduleStructure)cntrl.Tag).szRect);
                    if(rcCtrl.X == pt.X && rcCtrl.Top == 0.00 && rcCtrl.Bottom == 1440){
                        return true;
                    }
                }
            }
            return false;
        }
        #region Properties
        /// <summary>
        /// The first date of the grid, stored in hdrDate; setting it also moves the date picker's
        /// selection and earliest date.
        /// </summary>
        public DateTime StartDate {
            set {
                this.hdrDate.StartDate              = value;
                this.hdrDay.StartDate               = value;
                this.dtpDate.SelectedDate           = value;
                this.dtpDate.DisplayDateStart       = value;
            }
            get {
                return (this.hdrDate.StartDate);
            }
        }
        /// <summary>
        /// Sets the day count on both headers. MaxWidth becomes days * 60, which bounds every
        /// placement loop, and the picker's last date becomes StartDate plus days - 1.
        /// </summary>
        public int NumberOfDays {
            set {
                this.hdrDate.NumberOfDays           = value;
                this.hdrDay.NumberOfDays            = value;
                this.canDrawing.MaxWidth            = (value * RULER);
                dtpDate.DisplayDateEnd              = this.hdrDate.StartDate.AddDays(value - 1);
            }
            get {
                return (this.hdrDate.NumberOfDays);
            }
        }
        public ScheduleStructure[] DrawingList {
            set {
                // Takes a snapshot list first, because removing from Children while enumerating it
                // would throw. Children without a Tag stay on the canvas.
                foreach(FrameworkElement ctrl in this.canDrawing.Children.OfType<FrameworkElement>().Where(c => c.Tag != null).ToList()) {
                    this.canDrawing.Children.Remove(ctrl);
                }
                this.LinkedCtrls.Clear();
                // Rebuilds items by type: 0, 1 and 2 make scheduling, scheduled and break
                // rectangles, and other types are ignored. The link height is then recomputed.
                for(int i = 0; i < value.Length; i ++) {
                    if(value[i].iRectType == 0) {
                        this.AddControl(new SchedulingRectangle(), ref value[i]);
                    }
                    else if(value[i].iRectType == 1) {
                        this.AddControl(new ScheduledRectangle(), ref value[i]);
                    }
                    else if(value[i].iRectType == 2) {
                        this.AddControl(new BreakRectangle(), ref value[i]);
                    }
                }
                this.CalculateLinkedHeight();
            }
        }
        public string WorkCenter {
            set {
                this.contentControl1.Content    = value;
            }
            get {
                return this.contentControl1.Content.ToString();
            }
        }
        /// <summary>
        /// Converts the first segment's top and the last segment's bottom back into dates: column /
        /// 60 gives the day, Y / 60 the hour and Y % 60 the minute. For example, a last segment in
        /// column 120 ending at 1440 gives hour 24, which becomes 00:00 on day 3. Returns null when
        /// there are no linked segments.
        /// </summary>
        public DateTime[] ScheduledTo {
            get {
                DateTime[] dt                   = new DateTime[2];
                if(LinkedCtrls.Count <= 0) {
                    return null;
                }
                i_Value                         = LinkedCtrls.Count;
                ScheduleStructure schFirst      = (LinkedCtrls[0].Tag as ScheduleStructure);
                this.dt1                        = this.StartDate.Date;
                short days                      = (short)(schFirst.ptRect.X / RULER);
                this.dt1                        = this.dt1.AddDays(days);
                days                            = (short)(schFirst.ptRect.Y / RULER);
                short min                       = (short)(schFirst.ptRect.Y % RULER);
                dt[0]                           = new DateTime(this.dt1.Year, this.dt1.Month, 
                                                               this.dt1.Day, days, min, 0);

                ScheduleStructure schLast       = (LinkedCtrls[i_Value - 1].Tag as ScheduleStructure);
                this.dt1                        = this.StartDate.Date;
                days                            = (short)(schLast.ptRect.X / RULER);
                this.dt1                        = this.dt1.AddDays(days);
                days                            = (short)(schLast.Bounds.Bottom / RULER);
                min                             = (short)(schLast.Bounds.Bottom % RULER);
                if(days >= 24) {
                    this.dt1                    = this.dt1.AddDays(1);
                    days                        -= 24;
                }
                dt[1]                           = new DateTime(this.dt1.Year, this.dt1.Month, 
                                                               this.dt1.Day, days, min, 0);
                return dt;
            }
        }

        public short[] WeekOffs {
            set {
                this.hdrDay.WeekOffs            = value;
            }
            get {
                return this.hdrDay.WeekOffs;
            }
        }
        public DateTime[] Holidays {
            set {
                this.hdrDay.Holidays            = value;
            }
            get {
                return this.hdrDay.Holidays;
            }
        }
        /// <summary>
        /// Layout reads this only in OnRenderSizeChanged, so a change shows after the next size
        /// change; hovering also uses it to decide whether to show information.
        /// </summary>
        public bool Maximized {
            set {
                this.bMaximized                 = value;
            }
            get {
                return (this.bMaximized);
            }
        }
        public string Caption {
            set {
                this.strCaption                 = value;
            }
            get {
                return (this.strCaption);
            }
        }
        #endregion

        private void hdrTime1_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            this.OnUserCtrlDoubleClick(e);
        }

        /// <summary>
        /// Acts only on a pick from the open drop-down that differs from the last date. It scrolls
        /// so the picked day is the first visible column, capped at the maximum. dtDate keeps its
        /// old value when the selection is null.
        /// </summary>
        private void datePicker1_SelectedDateChanged(object sender, SelectionChangedEventArgs e) {
            if(this.dtpDate.IsDropDownOpen) {
                dt1                             = (DateTime)this.dtpDate.SelectedDate;
                if(DateTime.Compare(this.dtDate.Date, this.dt1.Date) != 0) {
                    this.ts                     = dt1.Date - this.StartDate.Date;
                    i_Value                     = this.ts.Days * RULER;
                    if (i_Value >= this.scrHorizontal.Maximum) {
                        i_Value                 = (int)this.scrHorizontal.Maximum;
                    }
                    this.scrHorizontal.Value    = i_Value;
                    scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrHorizontal.Value));
                }
            }
            dtDate                              = this.dtpDate.SelectedDate ?? dtDate;
        }

        /// <summary>
        /// Pages right by one canvas width. If the last day of the next page would reach or pass
        /// the last day, it goes to the maximum instead. For example, 10 visible columns at day 0
        /// check day 19, and with 15 days it jumps to the end.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e) {
            if(this.scrHorizontal.Value == this.scrHorizontal.Maximum) {
                return;
            }
            i_Value                 = (int)(this.canDrawing.Width / RULER);
            this.dt1                = this.hdrDate.StartDate.AddDays(this.hdrDate.AddDays + i_Value + (i_Value - 1));
            this.dt2                = this.hdrDate.StartDate.AddDays(NumberOfDays - 1);
            if(this.dt1 >= this.dt2) {
                scrHorizontal.Value = scrHorizontal.Maximum;
            }
            else {
                scrHorizontal.Value = ptScrollpos.X + (i_Value * RULER);
            }
            scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrHorizontal.Value));
        }

        /// <summary>
        /// Pages left by one canvas width, or goes back to 0 when a full page back would reach the
        /// first day.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e) {
            if(this.scrHorizontal.Value == 0) {
                return;
            }
            i_Value                 = (int)(this.canDrawing.Width / RULER);
            this.dt1                = this.hdrDate.StartDate;
            this.dt2                = this.hdrDate.StartDate.AddDays(this.hdrDate.AddDays - i_Value);
            if(this.dt2 <= this.dt1) {
                scrHorizontal.Value = 0;
            }
            else {
                scrHorizontal.Value = ptScrollpos.X - (i_Value * RULER);
            }
            scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrHorizontal.Value));
        }

        /// <summary>
        /// Pages up by the number of visible hours, stopping at 0.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e) {
            if(this.scrVertical.Value == 0) {
                return;
            }
            i_Value                 = (int)(this.canDrawing.Height / RULER);
            if((this.hdrTime.StartTime - 1 -i_Value) <= 0) {
                scrVertical.Value   = 0;
            }
            else {
                scrVertical.Value   = ptScrollpos.Y - (i_Value * RULER);
            }
            scrVertical_Scroll(scrVertical, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrVertical.Value));
        }

        /// <summary>
        /// Pages down by the number of visible hours, or goes to the maximum when a full page would
        /// pass 24 hours.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e) {
            if(this.scrVertical.Value == scrVertical.Maximum) {
                return;
            }
            i_Value                 = (int)(this.canDrawing.Height / RULER);
            if((this.hdrTime.StartTime + i_Value + i_Value) > 24) {
                scrVertical.Value   = scrVertical.Maximum;
            }
            else {
                scrVertical.Value   = ptScrollpos.Y + (i_Value * RULER);
            }
            scrVertical_Scroll(scrVertical, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrVertical.Value));
        }

        /// <summary>
        /// Scrolls to the first linked segment: its column horizontally, and its hour row
        /// vertically, since Y is floored to a multiple of 60 (570 becomes 540). Both are capped at
        /// the scroll maximums.
        /// </summary>
        private void btnSchedule_Click(object sender, RoutedEventArgs e) {
            if(this.LinkedCtrls.Count <= 0) {
                return;
            }
            Point pt                = ((ScheduleStructure)this.LinkedCtrls[0].Tag).ptRect;
            if(pt.X >= this.scrHorizontal.Maximum) {
                scrHorizontal.Value = this.scrHorizontal.Maximum;
            }
            else {
                scrHorizontal.Value = pt.X;
            }
            scrHorizontal_Scroll(scrHorizontal, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrHorizontal.Value));
            pt.Y                    -= (pt.Y % 60);
            if(pt.Y >= this.scrVertical.Maximum) {
                scrVertical.Value   = this.scrVertical.Maximum;
            }
            else {
                scrVertical.Value   = pt.Y;
            }
            scrVertical_Scroll(scrVertical, new ScrollEventArgs(ScrollEventType.SmallIncrement, scrVertical.Value));
        }
    }
}
