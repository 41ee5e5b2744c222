/*
 * Draws time bars for a calendar on the grid panel canBar, either from payroll venue entries set
 * through the PayrollVenues dependency property or from draw structs passed directly to
 * CalenderList. Setting PayrollVenues works out the start date, month header and day count, turns
 * each entry into a CWPFDrawStruct whose column is a day offset and whose row is a minute of the
 * day, and hands the list to CalenderList. CalenderList removes the bars it drew before and adds
 * new ones, recording them in myRects. The bPayrollVenue flag picks CPayrollVenueRect elements or
 * plain Rectangles copied from four hidden template rectangles. Hovering a bar moves two shared
 * labels to show its start and end times, and the month and cancel buttons only raise events.
 */
using FControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls ;
using System.Windows.Shapes ;
using System.Windows.Input;

namespace WelneTor
{
    /// <summary>
    /// Interaction logic for CGridBarControl.xaml
    /// </summary>
    public partial class CGridBarControl : UserControl
    {
        /// <summary>
        /// The value must be a CPayrollVenue array, because the change callback casts it to Array
        /// and then to CPayrollVenue[], and any other non-null type throws InvalidCastException.
        /// </summary>
        public static readonly DependencyProperty PayrollVenuesProperty =
                                              DependencyProperty.Register("PayrollVenues", typeof(object),
                                              typeof(CGridBarControl), new PropertyMetadata(new object(),
                                              new PropertyChangedCallback(OnPayrollVenuesPropertyChanged)));

        /// <summary>
        /// Each of these events is raised by the matching button handler, with the button itself as
        /// the sender.
        /// </summary>
        public event NextMonthClickEventHandler NextMonthClick;
        public event PrevioustMonthClickEventHandler PreviousMonthClick;
        public event CancelButtonClickEventHandler ButtonCancelClick;
        
        /// <summary>
        /// Set by the PayrollVenues callback to the date part of the earliest dtFrom, and every
        /// bar's column is counted from it.
        /// </summary>
        public DateTime StartDate{get; set;}

        protected static void OnPayrollVenuesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CGridBarControl ctrl = (CGridBarControl)sender;

            // A null or empty array leaves the drawn bars, header and day count as they were.
            if (e.NewValue != null && ((Array)e.NewValue).Length > 0)
            {
                int nCount = 0;
                ctrl.btnCancel.Visibility = Visibility.Hidden;
                ctrl.m_arrVenues = (CPayrollVenue[])e.NewValue;
                //..if there are multiple venues in an order any entry can be the first one in the 
                //..calendar view
                ctrl.StartDate = ctrl.m_arrVenues.Min(p => p.dtFrom).Date;

                ctrl.MonthHeader = string.Format("{0} {1}", ctrl.StartDate.ToString("MMMM"), ctrl.StartDate.Year);
                // DayOfWeek counts from Sunday as 0 up to Saturday as 6, and the value is handed
                // to canBar unchanged.
                ctrl.DayOffWeek = (short)ctrl.StartDate.DayOfWeek;
                ctrl.CalenderName = "Venue Details";
                // Counts whole days from StartDate through the latest dtTo date, inclusive; for
                // example, entries running from 3 March 22:00 to 5 March 01:00 give 2 + 1 = 3
                // days.
                ctrl.NumberOfDays = (short) ((ctrl.m_arrVenues.Max(p => p.dtTo).Date - ctrl.StartDate).Days + 1);
                // Must be set before CalenderList is called so that the venue branch is taken;
                // nothing in this class sets it back to false.
                ctrl.bPayrollVenue = true;

                //...call the method to draw the rectangles
                ArrayList rectList = new ArrayList();
                CWPFDrawStruct rectData = null;

                ctrl.Clear();
                for (nCount = 0; nCount < ctrl.m_arrVenues.Length; nCount++)
                {
                    rectData = new CWPFDrawStruct();
                    // Type cycles 0, 1, 2, 3, 0, and so on, so neighbouring entries are built with
                    // different type values.
                    rectData.iType = (short)(nCount % 4);
                    rectData.bMovable = true;
                    rectData.bResizable = true;
                    rectData.strDisplay = ctrl.m_arrVenues[nCount].strDisplayText;
                    // The column is the day on which the entry starts, counted from StartDate, so an
                    // entry running past midnight is drawn in its start day.
                    rectData.iCol = (ctrl.m_arrVenues[nCount].dtFrom.Date - ctrl.StartDate).Days;
                    // The row is the minute of the day the entry starts; 09:30 gives 9 * 60 + 30 =
                    // 570.
                    rectData.iRow = (ctrl.m_arrVenues[nCount].dtFrom.Hour * 60) + ctrl.m_arrVenues[nCount].dtFrom.Minute;
                    // Only the Hours and Minutes parts of the difference are used, so 09:30 to
                    // 17:15 gives 7 * 60 + 45 = 465, while the Days part is dropped and a 25-hour
                    // entry gives 60. An end before the start gives a negative span, and
                    // CalenderList skips it.
                    rectData.iRowSpan = (ctrl.m_arrVenues[nCount].dtTo - ctrl.m_arrVenues[nCount].dtFrom).Hours * 60 + (ctrl.m_arrVenues[nCount].dtTo - ctrl.m_arrVenues[nCount].dtFrom).Minutes;
                    rectList.Add(rectData);
                }

                // ToArray with a type argument returns an array typed as CWPFDrawStruct, which is
                // what makes the cast work.
                ctrl.CalenderList((CWPFDrawStruct[])rectList.ToArray(typeof (CWPFDrawStruct)));
            }
        }

        public object PayrollVenues
        {
            // Returns the stored value cast to CPayrollVenue[].
            get { return (CPayrollVenue[])GetValue(PayrollVenuesProperty); }
            set { SetValue(PayrollVenuesProperty, value); }
        }

        /// <summary>
        /// Receives the message of any exception caught while Clear removes elements.
        /// </summary>
        private string strMsg;
        /// <summary>
        /// Scratch placement data, overwritten on every mouse enter and read straight after.
        /// </summary>
        private CWPFDrawStruct  m_rectInfo;
        
        private CPayrollVenue[] m_arrVenues;
        
        private bool bPayrollVenue;

        /// <summary>
        /// Holds only the elements this control added to canBar, so Clear removes those and leaves
        /// canBar's own children in place.
        /// </summary>
        List<object> myRects = new List<object>();

        public CGridBarControl()
        {
            InitializeComponent();
            // The four template rectangles stay hidden; their Fill, Stroke, thickness and radii
            // are copied onto the bars built in CalenderList.
            rectOrange.Visibility = Visibility.Hidden; rectGray.Visibility = Visibility.Hidden;
            rectGreen.Visibility = Visibility.Hidden; rectBlue.Visibility = Visibility.Hidden;

            m_rectInfo = new CWPFDrawStruct();
        }
               
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            OnNextMonthClick(e);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            OnPreviousMonthClick(e);
        }

        /// <summary>
        /// With no subscribers the null check makes this do nothing; a derived class can override
        /// it to change how the event is raised.
        /// </summary>
        protected virtual void OnButtonCancelClick(RoutedEventArgs e)
        {
            if (ButtonCancelClick != null)
            {
                ButtonCancelClick(btnCancel, e);
            }
        }

        protected virtual void OnNextMonthClick(RoutedEventArgs e)
        {
            if (NextMonthClick != null)
            {
                NextMonthClick(btnNext, e);
            }
        }

        protected virtual void OnPreviousMonthClick(RoutedEventArgs e)
        {
            if (PreviousMonthClick != null)
            {
                PreviousMonthClick(btnBack, e);
            }
        }

        /// <summary>
        /// Each removal is tried on its own, so a failing element does not stop the others being
        /// removed, and the list is emptied afterwards in every case.
        /// </summary>
        public void Clear()
        {
            foreach (object rect in myRects)
            {
                try
                {
                    canBar.Children.Remove((UIElement)rect);
                }
                catch (Exception ex)
                {
                    strMsg = ex.Message;
                }
            }

            myRects.Clear();

        }

        //----------------------     public functions

        public void CalenderList(CWPFDrawStruct[] rects)
        {
            // Clearing first makes each call replace the previous bars rather than add to them,
            // and the holiday list is rebuilt from scratch because only type 3 structs in this
            // call add to it.
            Clear();
            canBar.iholidays.Clear();

            if (bPayrollVenue)
            {
                CPayrollVenueRect newRect = null;

                foreach (CWPFDrawStruct rectData in rects)
                {
                    // An entry with no positive span is skipped, and the entries after it are
                    // still drawn.
                    if (rectData.iRowSpan <= 0)
                    {
                        continue;
                    }

                    newRect = new CPayrollVenueRect(rectData.iType);
                    newRect.TTip = "Sample        0000000000000000000000000000";

                    newRect.HorizontalAlignment = HorizontalAlignment.Left;
                    newRect.VerticalAlignment = VerticalAlignment.Top;
                    // Rows are shifted by 120 and columns by 2 on the grid; rect_MouseEnter
                    // subtracts the 120 again, so an entry starting at row 570 sits on grid row
                    // 690 and its label reads 09:30.
                    Grid.SetRow(newRect, rectData.iRow + 120);
                    Grid.SetColumn(newRect, rectData.iCol + 2);
                    Grid.SetRowSpan(newRect, rectData.iRowSpan);
                    newRect.Margin = new Thickness(1, 0, 1, 0);

                    // the mouse enter and leave are used for displaying the times
                    newRect.MouseEnter += new MouseEventHandler(rect_MouseEnter);
                    newRect.MouseLeave += new MouseEventHandler(rect_MouseLeave);

                    canBar.Children.Add(newRect);
                    myRects.Add(newRect);
                }
            }
            else
            {
                Rectangle newRect = null;

                foreach (CWPFDrawStruct rectData in rects)
                {
                    if (rectData.iRowSpan <= 0)
                    {
                        continue;
                    }

                    newRect = new Rectangle();

                    // The type picks the template to copy, and structs with any other type are
                    // skipped by the default branch without being drawn. Using the type as ZIndex
                    // stacks higher types above lower ones, so a holiday bar (3) covers a green
                    // one (0).
                    switch (rectData.iType)
                    {
                        case 0:
                            newRect.Fill = rectGreen.Fill;
                            newRect.Stroke = rectGreen.Stroke;
                            newRect.StrokeThickness = rectGreen.StrokeThickness;
                            newRect.RadiusX = rectGreen.RadiusX;
                            newRect.RadiusY = rectGreen.RadiusY;
                            newRect.ToolTip = rectData.strTooltip;

                            //Keep the rectangle on the top 
                            Panel.SetZIndex(newRect, rectData.iType);
                            break;
                        case 1:
                            newRect.Fill = rectGray.Fill;
                            newRect.Stroke = rectGray.Stroke;
                            newRect.StrokeThickness = rectGray.StrokeThickness;
                            newRect.RadiusX = rectGray.RadiusX;
                            newRect.RadiusY = rectGray.RadiusY;
                            newRect.ToolTip = "Break";

                            //Keep the rectangle on the top 
                            Panel.SetZIndex(newRect, rectData.iType);
                            break;
                        case 2:
                            newRect.Fill = rectBlue.Fill;
                            newRect.Stroke = rectBlue.Stroke;
                            newRect.StrokeThickness = rectBlue.StrokeThickness;
                            newRect.RadiusX = rectBlue.RadiusX;
                            newRect.RadiusY = rectBlue.RadiusY;
                            newRect.ToolTip = "Off";

                            //Keep the rectangle on the top 
                            Panel.SetZIndex(newRect, rectData.iType);
                            break;
                        case 3:
                            newRect.Fill = rectOrange.Fill;
                            newRect.Stroke = rectOrange.Stroke;
                            newRect.StrokeThickness = rectOrange.StrokeThickness;
                            newRect.RadiusX = rectOrange.RadiusX;
                            newRect.RadiusY = rectOrange.RadiusY;
                            newRect.ToolTip = "Holiday";

                            //Keep the rectangle on the top 
                            Panel.SetZIndex(newRect, rectData.iType);
                            //..to know about the holidays
                            canBar.iholidays.Add((short)rectData.iCol);
                            break;
                        default:
                            continue;
                    }
                    Grid.SetRow(newRect, rectData.iRow + 120);
                    Grid.SetColumn(newRect, rectData.iCol + 2);
                    Grid.SetRowSpan(newRect, rectData.iRowSpan);
                    newRect.Margin = new Thickness(1, 0, 1, 0);

                    // the mouse enter and leave are used for displaying the times
                    newRect.MouseEnter += new MouseEventHandler(rect_MouseEnter);
                    newRect.MouseLeave += new MouseEventHandler(rect_MouseLeave);

                    canBar.Children.Add(newRect);
                    myRects.Add(newRect);
                }

            }

            // Requests a fresh render of canBar once its children and holiday list have changed.
            canBar.InvalidateVisual();

        }

        //////        All hidden properties
        //////----------------------------------

        public short DayOffWeek
        {
            get
            {
                // The day-of-week and day-count properties keep no value of their own and read and
                // write canBar directly.
                return canBar.DayOffWeek;
            }
            set
            {
                canBar.DayOffWeek = value;
            }
        }

        public short NumberOfDays
        {
            get
            {
                return canBar.NumberOfDays;
            }
            set
            {
                canBar.NumberOfDays = value;
            }
        }

        public string MonthHeader
        {
            get
            {
                // Reads back whatever the header content holds, converted with ToString.
                return contentControl1.Content.ToString();
            }
            set
            {
                contentControl1.Content = value;
            }
        }

        public string CalenderName
        {
            get
            {
                return lblCalname.Content.ToString();
            }
            set
            {
                lblCalname.Content = value;
            }
        }

        public short[] WeekOffs
        {
            get
            {
                // Passes the array through to canBar as it is, without copying it.
                return canBar.WeekOffs;
            }
            set
            {
                canBar.WeekOffs = value;
            }
        }


        /////////////    private functions

        private void FillRectInformation(FrameworkElement rect)
        {
            // The row read here includes the +120 offset applied in CalenderList, and the hover
            // handler relies on that.
            m_rectInfo.iCol = Grid.GetColumn(rect);
            m_rectInfo.iRow = Grid.GetRow(rect);
            m_rectInfo.iRowSpan = Grid.GetRowSpan(rect);

            m_rectInfo.margin = rect.Margin;
        }

        /// <summary>
        /// One start label and one end label on canBar are shared by all bars and are moved to the
        /// bar under the mouse. For a bar on grid row 690 with span 465, the start label shows (690
        /// - 120) / 60 and % 60, which is 09:30, and the end label shows 1035 minutes, which is
        /// 17:15.
        /// </summary>
        void rect_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement rect = (FrameworkElement)sender;
            FillRectInformation(rect);
            //...Change the column and row span for start lable and 
            // put it where it should be
            Grid.SetColumn(canBar.lblStart, m_rectInfo.iCol - 1);
            // Places the start label 2 * dRow + 15 rows above the bar's top, one column to the
            // left, spanning two columns.
            Grid.SetRow(canBar.lblStart, m_rectInfo.iRow - ((int)canBar.dRow * 2) - 15);
            Grid.SetRowSpan(canBar.lblStart, (int)canBar.dRow * 2);
            Grid.SetColumnSpan(canBar.lblStart, 2);
            canBar.lblStart.Text = string.Format("{0:d2}:{1:d2}", (m_rectInfo.iRow - 120) / 60, (m_rectInfo.iRow - 120) % 60);
            //...Change the column and row span for end lable and 
            // put it where it should be
            Grid.SetColumn(canBar.lblEnd, m_rectInfo.iCol - 1);
            // The end label starts on the first row below the bar.
            Grid.SetRow(canBar.lblEnd, m_rectInfo.iRow + m_rectInfo.iRowSpan);
            Grid.SetRowSpan(canBar.lblEnd, (int)canBar.dRow * 2);
            Grid.SetColumnSpan(canBar.lblEnd, 2);
            canBar.lblEnd.Text = string.Format("{0:d2}:{1:d2}", (m_rectInfo.iRow + m_rectInfo.iRowSpan-120) / 60, (m_rectInfo.iRow + m_rectInfo.iRowSpan-120) % 60);
            //...to make it visible
            canBar.lblStart.Visibility = Visibility.Visible;
            canBar.lblEnd.Visibility = Visibility.Visible;

        }   //rect_MouseEnter

        /// <summary>
        /// Hiding the shared labels on leave means only the bar under the mouse ever shows its
        /// times.
        /// </summary>
        void rect_MouseLeave(object sender, MouseEventArgs e)
        {
            //..to hide it
            canBar.lblStart.Visibility = Visibility.Hidden;
            canBar.lblEnd.Visibility = Visibility.Hidden;


        }   //rectMouseLeave


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The cancel button is hidden whenever PayrollVenues is set to a non-empty array.
            OnButtonCancelClick(e);
        }
    }
}
