/*
 * A drop-down date picker that keeps one date in m_dtCurrent and one display mode in
 * m_curDisplayType, and redraws either a day grid (grdCalendar) or a month, year or decade grid
 * (grdMonth). Each clicked TextBlock or Image carries a ControlType in its Tag; the click handler
 * copies that Tag into the mode, adjusts the date, may switch the visible grid with an animation,
 * and then calls FillDateInCalendar, which picks what to draw from the mode. The header
 * lblMonthName also stores a ControlType in its Tag to record which level is shown, and UpdateData
 * reads it to step back or forward by a month, year, decade or century. calendar_Opened stores the
 * size of grdMonth, and ShowCurrentGrid later uses that size as the end value of its grow
 * animation, so the popup has to be opened first.
 */
namespace FControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Globalization;

    /// <summary>
    /// Interaction logic for FMonthCalendar.xaml
    /// </summary>
    public partial class FMonthCalendar : UserControl
    {
        /// <summary>
        /// Values are stored in element Tags and turned back into this enum with Convert.ToInt32,
        /// so the numbers matter. No member has the value 0, so an untagged element reads as a
        /// value that matches no case.
        /// </summary>
        private enum ControlType : byte
        {
            PreviousMonthDay = 1,
            CuurentMonthDay = 2,
            NextMonthDay = 3,
            WeekName = 4,
            CurrentMonthText = 5,
            MonthName = 6,
            CurrentYearText = 7,
            Years = 8,
            CurrentDecadeText = 9,
            Decades = 10
        }

        #region Class Members
        /// <summary>
        /// Includes the time of day until the first click or fill builds a new DateTime from year,
        /// month and day only.
        /// </summary>
        private System.DateTime m_dtCurrent = System.DateTime.Now;
        /// <summary>
        /// Starts in the day view; the switch in FillDateInCalendar sends this value to its default
        /// branch.
        /// </summary>
        private FMonthCalendar.ControlType m_curDisplayType = FMonthCalendar.ControlType.CuurentMonthDay;
        /// <summary>
        /// The last TextBlock under the pointer, whose hover highlight is cleared on the next mouse
        /// move.
        /// </summary>
        private TextBlock m_tbPrevious;
        private Storyboard m_sbAnimation;
        /// <summary>
        /// Size of grdMonth taken when the popup opens; ShowCurrentGrid grows either grid to this
        /// size.
        /// </summary>
        double m_dWidth;
        double m_dHeight;
        #endregion

        /// <summary>	
        /// Initializes a new instance of the <see cref="FMonthCalendar"/> class.	
        /// </summary>	
        public FMonthCalendar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The getter always returns a value. The setter reads value.Value, so assigning null
        /// throws, and it does not redraw the grids.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return m_dtCurrent; }
            set { m_dtCurrent = value.Value; }
        }

        #region Private Events

        /// <summary>
        /// Redraws for the current mode and then records the grid size used by later animations.
        /// </summary>
        private void calendar_Opened(object sender, EventArgs e)
        {
            this.FillDateInCalendar();

            m_dWidth = grdMonth.ActualWidth;
            m_dHeight = grdMonth.ActualHeight;
        }

        private void calendar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the exact types TextBlock and Image count; the exact type is compared, so
            // subclasses fall through to the early return and nothing changes.
            if (e.OriginalSource.GetType() == typeof(TextBlock))
            {
                // A TextBlock with no Tag converts to 0. That matches no case below, and
                // FillDateInCalendar's default branch then redraws the day view.
                this.m_curDisplayType = (FMonthCalendar.ControlType)Convert.ToInt32((e.OriginalSource as TextBlock).Tag);
            }
            else if (e.OriginalSource.GetType() == typeof(Image))
            {
                this.m_curDisplayType = (FMonthCalendar.ControlType)Convert.ToInt32((e.OriginalSource as Image).Tag);
            }
            else
            {
                return;
            }

            // Modes with no case here, such as PreviousMonthDay and NextMonthDay, change no date
            // in this switch; FillDateInCalendar then moves by one month, year or decade through
            // UpdateData.
            switch (m_curDisplayType)
            {
                case FMonthCalendar.ControlType.CuurentMonthDay:
                    // The day number comes from the cell text, and the month and year stay the
                    // same. Closing the popup ends the pick.
                    this.m_dtCurrent = new DateTime(this.m_dtCurrent.Year, this.m_dtCurrent.Month, Convert.ToInt32((e.OriginalSource as TextBlock).Text));
                    this.calendar.IsOpen = false;
                    break;

                case FMonthCalendar.ControlType.CurrentMonthText:
                    ShowCurrentGrid();
                    break;

                case FMonthCalendar.ControlType.MonthName:
                    // The day is clamped to the length of the chosen month. For example, 31 Jan
                    // 2024 plus a click on the February cell gives DaysInMonth(2024, 2) = 29, so
                    // the date becomes 29 Feb 2024. The cell text is matched back to a month
                    // number by CurrentMonth.
                    this.m_dtCurrent = new DateTime(this.m_dtCurrent.Year
                                                    , CurrentMonth((e.OriginalSource as TextBlock).Text)
                                                    , (this.m_dtCurrent.Day > DateTime.DaysInMonth(this.m_dtCurrent.Year, CurrentMonth((e.OriginalSource as TextBlock).Text))) ? DateTime.DaysInMonth(this.m_dtCurrent.Year, CurrentMonth((e.OriginalSource as TextBlock).Text)) : this.m_dtCurrent.Day);
                    // With the mode set to MonthName, this animates grdCalendar into view, and the
                    // fill below takes the default branch, which draws the days of the chosen
                    // month.
                    ShowCurrentGrid();
                    break;

                case FMonthCalendar.ControlType.CurrentYearText:
                case FMonthCalendar.ControlType.Years:
                    // The header text in year view and each year cell hold a plain year number.
                    // The day is clamped the same way as for months: 29 Feb 2024 and a click on
                    // 2023 gives 28 Feb 2023.
                    this.m_dtCurrent = new DateTime(Convert.ToInt32((e.OriginalSource as TextBlock).Text), this.m_dtCurrent.Month, Math.Min(this.m_dtCurrent.Day, DateTime.DaysInMonth(Convert.ToInt32((e.OriginalSource as TextBlock).Text), this.m_dtCurrent.Month)));
                    ShowCurrentGrid();
                    break;

                // The decade header was clicked, so the fill below switches to the century view of
                // ten-year cells.
                case FMonthCalendar.ControlType.CurrentDecadeText:
                    ShowCurrentGrid();
                    break;

                case FMonthCalendar.ControlType.Decades:
                    // Decade cells read like "2020-" plus a line break plus "2029 ". Splitting on
                    // '-' makes the first part the start year, which becomes the new year with the
                    // day clamped to that month's length.
                    string[] strArray = (e.OriginalSource as TextBlock).Text.Split(new char[] { '-' });
                    this.m_dtCurrent = new DateTime(Convert.ToInt32(strArray[0]), this.m_dtCurrent.Month, Math.Min(this.m_dtCurrent.Day, DateTime.DaysInMonth(Convert.ToInt32(strArray[0]), this.m_dtCurrent.Month)));
                    ShowCurrentGrid();
                    break;
            }

            // Runs after every handled click, so the grid always matches the mode that was just
            // set.
            this.FillDateInCalendar();
        }

        private void calendar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_tbPrevious != null)
            {
                // Clears the highlight only on cell kinds that take one, so header texts and
                // week-day names keep their own background.
                FMonthCalendar.ControlType curDisplayType = (FMonthCalendar.ControlType)Convert.ToInt32(m_tbPrevious.Tag);
                if (curDisplayType == FMonthCalendar.ControlType.CuurentMonthDay
                    || curDisplayType == FMonthCalendar.ControlType.NextMonthDay
                    || curDisplayType == FMonthCalendar.ControlType.PreviousMonthDay
                    || curDisplayType == FMonthCalendar.ControlType.MonthName
                    || curDisplayType == FMonthCalendar.ControlType.Years
                    || curDisplayType == FMonthCalendar.ControlType.Decades)
                {
                    // White is written over the cell's background, and that includes the
                    // LightSkyBlue set on the selected day.
                    this.m_tbPrevious.Background = Brushes.White;
                }
            }
            if (e.OriginalSource.GetType() == typeof(TextBlock))
            {
                FMonthCalendar.ControlType curDisplayType = (FMonthCalendar.ControlType)Convert.ToInt32((e.OriginalSource as TextBlock).Tag);
                if (curDisplayType == FMonthCalendar.ControlType.CuurentMonthDay
                    || curDisplayType == FMonthCalendar.ControlType.NextMonthDay
                    || curDisplayType == FMonthCalendar.ControlType.PreviousMonthDay
                    || curDisplayType == FMonthCalendar.ControlType.MonthName
                    || curDisplayType == FMonthCalendar.ControlType.Years
                    || curDisplayType == FMonthCalendar.ControlType.Decades)
                {
                    (e.OriginalSource as TextBlock).Background = Brushes.LightSkyBlue;
                }
                // Saved even when the cell kind is not highlighted, so the next move checks its
                // Tag again.
                this.m_tbPrevious = e.OriginalSource as TextBlock;
            }
        }

        /// <summary>
        /// Jumps to today and closes the popup. The mode is left as it was, and the redraw uses
        /// that mode.
        /// </summary>
        private void ButtonToday_Click(object sender, RoutedEventArgs e)
        {
            this.m_dtCurrent = DateTime.Now;
            this.calendar.IsOpen = false;
            this.FillDateInCalendar();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Draws one view chosen by m_curDisplayType and sets the header text and header Tag so
        /// that a later click on the header goes up one level: month to year to decade to century.
        /// </summary>
        private void FillDateInCalendar()
        {
            int iCurRow = 0;
            switch (this.m_curDisplayType)
            {
                // A previous-month cell or control first moves the date back through UpdateData,
                // then draws the day grid like the default branch, but without rewriting txtToday.
                case FMonthCalendar.ControlType.PreviousMonthDay:
                    this.UpdateData(true);
                    iCurRow = this.FillCurrentMonthDays();
                    this.FillPrevMonthDays();
                    this.FillNextMonthDays(iCurRow);
                    break;

                case FMonthCalendar.ControlType.NextMonthDay:
                    this.UpdateData(false);
                    iCurRow = this.FillCurrentMonthDays();
                    this.FillPrevMonthDays();
                    this.FillNextMonthDays(iCurRow);
                    break;

                default:
                    // MonthNames is zero-based, so Month - 1 picks the name; for example "March,
                    // 2024".
                    this.lblMonthName.Text = string.Format("{0}, {1}", DateTimeFormatInfo.CurrentInfo.MonthNames[this.m_dtCurrent.Month - 1], this.m_dtCurrent.Year);
                    this.lblMonthName.Tag  = FMonthCalendar.ControlType.CurrentMonthText;
                    this.txtToday.Text     = DateTime.Now.ToShortDateString();
                    iCurRow = this.FillCurrentMonthDays();
                    this.FillPrevMonthDays();
                    this.FillNextMonthDays(iCurRow);
                    break;

                case FMonthCalendar.ControlType.CurrentMonthText:
                case FMonthCalendar.ControlType.Years:
                    this.lblMonthName.Tag  = FMonthCalendar.ControlType.CurrentYearText;
                    this.lblMonthName.Text = this.m_dtCurrent.Year.ToString();
                    this.FillMonthInCalendar();
                    break;

                case FMonthCalendar.ControlType.CurrentYearText:
                case FMonthCalendar.ControlType.Decades:
                    // iCurRow is reused here as the offset inside the decade: 2024 % 10 = 4 gives
                    // the header "2020-2029".
                    iCurRow = this.m_dtCurrent.Year % 10;
                    this.lblMonthName.Tag  = FMonthCalendar.ControlType.CurrentDecadeText;
                    this.lblMonthName.Text = string.Format("{0}-{1}", this.m_dtCurrent.Year - iCurRow, ((this.m_dtCurrent.Year + 9) - iCurRow));
                    this.FillYearInCalendar(iCurRow, false);
                    break;

                case FMonthCalendar.ControlType.CurrentDecadeText:
                    // Offset inside the century: 2024 % 100 = 24 gives "2000-2099", and the grid
                    // is filled with ten-year cells.
                    iCurRow = this.m_dtCurrent.Year % 100;
                    this.lblMonthName.Tag  = FMonthCalendar.ControlType.CurrentDecadeText;
                    this.lblMonthName.Text = string.Format("{0}-{1}", this.m_dtCurrent.Year - iCurRow, ((this.m_dtCurrent.Year + 99) - iCurRow));
                    this.FillYearInCalendar(iCurRow, true);
                    break;
            }
        }

        /// <summary>
        /// Fills the current month day.
        /// </summary>
        /// <returns></returns>
        private int FillCurrentMonthDays()
        {
            //Create Calendar Header
            this.grdCalendar.Children.Clear();
            // Row 0 holds the week-day names, with Sunday in column 0, because DayNames starts at
            // Sunday; the culture's first day of the week is not used. Each name must have at
            // least three characters for Substring.
            for (int iColumn = 0; iColumn < 7; iColumn++)
            {
                TextBlock objDay = new TextBlock();
                objDay.Text = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[iColumn].Substring(0, 3);
                objDay.TextAlignment = TextAlignment.Center;
                objDay.VerticalAlignment = VerticalAlignment.Center;
                objDay.Tag = FMonthCalendar.ControlType.WeekName;

                Grid.SetColumn(objDay, iColumn);
                grdCalendar.Children.Add(objDay);
            }

            //Fill Calendar
            int iColumnNo = 1;
            // Holds the column for the current day, its day-of-week number from 0 (Sunday) to 6,
            // while iColumnNo counts rows from 1.
            int iRow = 0;
            int iCurDay = 0;

            for (iCurDay = 1; iCurDay <= DateTime.DaysInMonth(this.m_dtCurrent.Year, this.m_dtCurrent.Month); iCurDay++)
            {
                TextBlock txtDate = new TextBlock();
                txtDate.Text = iCurDay.ToString();
                txtDate.VerticalAlignment = VerticalAlignment.Center;
                txtDate.TextAlignment = TextAlignment.Center;
                txtDate.Tag = FMonthCalendar.ControlType.CuurentMonthDay;

                // Marks the day of m_dtCurrent as selected.
                if (m_dtCurrent.Day == iCurDay)
                {
                    txtDate.Background = Brushes.LightSkyBlue;
                }

                iRow = (int)new DateTime(this.m_dtCurrent.Year, this.m_dtCurrent.Month, iCurDay).DayOfWeek;
                Grid.SetColumn(txtDate, iRow);

                Grid.SetRow(txtDate, iColumnNo);
                this.grdCalendar.Children.Add(txtDate);

                // After a Saturday the next day starts a new row. For example, Feb 2015 starts on
                // Sunday and ends on Saturday 28, so its days fill rows 1 to 4.
                if (iRow >= 6)
                {
                    iRow = 0;
                    iColumnNo++;
                }
            }

            // Returns the row after the last day, or the row one past it when the month ends on a
            // Saturday; Feb 2015 returns 5. FillNextMonthDays starts filling from this row.
            return iColumnNo;
        }

        /// <summary>
        /// Fills the prev month days.
        /// </summary>
        private void FillPrevMonthDays()
        {
            // The previous month wraps from January back to December of the prior year, and its
            // length gives the last day number to count down from.
            int iRow = (this.m_dtCurrent.Month <= 1) ? 12 : this.m_dtCurrent.Month - 1;
            int iPrevDays = DateTime.DaysInMonth((this.m_dtCurrent.Month <= 1) ? this.m_dtCurrent.Year - 1 : this.m_dtCurrent.Year, iRow);

            // The number of empty cells before day 1, minus one, is the rightmost column left to
            // fill. A month starting on Wednesday gives 2, so columns 2, 1 and 0 of row 1 get 31,
            // 30 and 29 after a 31-day month. A month starting on Sunday gives -1, and nothing is
            // added.
            int iTemp = (int)new DateTime(this.m_dtCurrent.Year, this.m_dtCurrent.Month, 1).DayOfWeek - 1;
            while (iTemp >= 0)
            {
                TextBlock txtBlock = new TextBlock();
                txtBlock.VerticalAlignment = VerticalAlignment.Center;
                txtBlock.TextAlignment = TextAlignment.Center;
                txtBlock.Foreground = Brushes.Gray;
                txtBlock.Tag = FMonthCalendar.ControlType.PreviousMonthDay;
                txtBlock.Text = iPrevDays.ToString();

                Grid.SetColumn(txtBlock, iTemp);
                Grid.SetRow(txtBlock, 1);
                this.grdCalendar.Children.Add(txtBlock);
                iTemp--;
                iPrevDays--;
            }
        }

        /// <summary>
        /// Fills the next month days.
        /// </summary>
        /// <param name="iCurRow">The i cur row.</param>
        private void FillNextMonthDays(int iCurRow)
        {
            int iColumn = 1;
            // The next month wraps from December to January of the next year.
            int iMonth = (this.m_dtCurrent.Month >= 12) ? 1 : this.m_dtCurrent.Month + 1;
            // iYear actually holds the weekday of the next month's first day, which is the column
            // just after the current month's last day.
            int iYear = (int)new DateTime((this.m_dtCurrent.Month >= 12) ? this.m_dtCurrent.Year + 1 : this.m_dtCurrent.Year, iMonth, 1).DayOfWeek;

            // Fills through row 6 and numbers the cells from 1. After Feb 2015 (row 5, and 1 Mar
            // 2015 is a Sunday), rows 5 and 6 get 1 to 14.
            while (iCurRow <= 6)
            {
                TextBlock txtBlock = new TextBlock();
                txtBlock.VerticalAlignment = VerticalAlignment.Center;
                txtBlock.TextAlignment = TextAlignment.Center;
                txtBlock.Foreground = Brushes.Gray;
                txtBlock.Tag = FMonthCalendar.ControlType.NextMonthDay;
                txtBlock.Text = iColumn.ToString();

                Grid.SetColumn(txtBlock, iYear);
                Grid.SetRow(txtBlock, iCurRow);
                this.grdCalendar.Children.Add(txtBlock);
                if (iYear >= 6)
                {
                    iYear = 0;
                    iCurRow++;
                }
                else
                    iYear++;

                iColumn++;
            }
        }

        /// <summary>
        /// Fills the month in calendar.
        /// </summary>
        private void FillMonthInCalendar()
        {
            // Draws the twelve three-letter month names in four columns and three rows of
            // grdMonth.
            this.grdMonth.Children.Clear();

            int iCell = 0;
            int iColumnPosition = 0;
            int iRowPosition = 0;
            while (iCell < 12)
            {
                TextBlock txtCell = new TextBlock();
                txtCell.Text = DateTimeFormatInfo.CurrentInfo.MonthNames[iCell].Substring(0, 3);
                txtCell.TextAlignment = TextAlignment.Center;
                txtCell.VerticalAlignment = VerticalAlignment.Center;
                txtCell.Tag = FMonthCalendar.ControlType.MonthName;

                Grid.SetColumn(txtCell, iColumnPosition);
                Grid.SetRow(txtCell, iRowPosition);
                this.grdMonth.Children.Add(txtCell);

                if (iColumnPosition >= 3)
                {
                    // Set to -1 so that the increment at the end of the loop puts the next cell in
                    // column 0 of the next row.
                    iColumnPosition = -1;
                    iRowPosition++;
                }
                iCell++;
                iColumnPosition++;
            }
        }

        /// <summary>
        /// Fills the year in calendar.
        /// </summary>
        /// <param name="iValue">The i value.</param>
        /// <param name="bCentury">if set to <c>true</c> [century].</param>
        private void FillYearInCalendar(int iValue, bool bCentury)
        {
            this.grdMonth.Children.Clear();
            // Year view steps by 1 and century view by 10, and both draw twelve cells: one before
            // the range, ten inside it and one after it.
            int iStep = (bCentury) ? 10 : 1;
            // With 2024 and offset 4 the range is 2019 to 2030. In the century view with offset 24
            // it is 1990 to 2100 in steps of 10.
            int iStart = this.m_dtCurrent.Year - iValue - (1 * iStep);
            int iEnd = (this.m_dtCurrent.Year + (10 * iStep)) - iValue;
            int iColumnPosition = 0;
            int iRowPosition = 0;
            int iCounter = 0;

            while (iStart <= iEnd)
            {
                TextBlock txtCell = new TextBlock();
                txtCell.Text = (bCentury) ? string.Format("{0}-\r\n{1} ", iStart, iStart + 9) : iStart.ToString();
                txtCell.TextAlignment = TextAlignment.Center;
                txtCell.VerticalAlignment = VerticalAlignment.Center;
                txtCell.Tag = (bCentury) ? FMonthCalendar.ControlType.Decades : FMonthCalendar.ControlType.Years;
                // The first and last cells lie outside the shown decade or century, so they are
                // drawn in gray.
                if (iCounter == 0 || iStart == iEnd)
                {
                    txtCell.Foreground = Brushes.Gray;
                }
                Grid.SetColumn(txtCell, iColumnPosition);
                Grid.SetRow(txtCell, iRowPosition);
                this.grdMonth.Children.Add(txtCell);
                if (iColumnPosition >= 3)
                {
                    iColumnPosition = -1;
                    iRowPosition++;
                }
                iStart += iStep;
                iColumnPosition++;
                iCounter++;
            }
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="bPrevious">if set to <c>true</c> [previous].</param>
        private void UpdateData(bool bPrevious)
        {
            // -1 moves backward and +1 moves forward, scaled below by a month, a year, or ten or a
            // hundred years.
            int iTemp = (bPrevious) ? -1 : 1;
            switch (this.m_curDisplayType)
            {
                case FMonthCalendar.ControlType.PreviousMonthDay:
                case FMonthCalendar.ControlType.CuurentMonthDay:
                case FMonthCalendar.ControlType.NextMonthDay:
                    // The header Tag tells which level is on screen, so the same previous or next
                    // action steps by the right unit.
                    switch ((FMonthCalendar.ControlType)this.lblMonthName.Tag)
                    {
                        case FMonthCalendar.ControlType.CurrentMonthText:
                            // AddMonths clamps the day to the new month's length, so 31 Mar 2024
                            // stepped back once gives 29 Feb 2024.
                            this.m_dtCurrent = this.m_dtCurrent.AddMonths(iTemp);
                            lblMonthName.Text = string.Format("{0}, {1}", DateTimeFormatInfo.CurrentInfo.MonthNames[this.m_dtCurrent.Month - 1], this.m_dtCurrent.Year);
                            this.lblMonthName.Tag = FMonthCalendar.ControlType.CurrentMonthText;
                            return;

                        case FMonthCalendar.ControlType.CurrentYearText:
                            // In year view the month cells stay the same, so only the date and the
                            // header change.
                            this.m_dtCurrent = this.m_dtCurrent.AddYears(iTemp);
                            this.lblMonthName.Tag = FMonthCalendar.ControlType.CurrentYearText;
                            this.lblMonthName.Text = this.m_dtCurrent.Year.ToString();
                            return;

                        case FMonthCalendar.ControlType.CurrentDecadeText:
                            // The kind of the first cell in grdMonth tells the century view from
                            // the decade view, because both use the same header Tag. This needs
                            // grdMonth to have at least one child.
                            bool bCentury = (FMonthCalendar.ControlType)(this.grdMonth.Children[0] as TextBlock).Tag == FMonthCalendar.ControlType.Decades;
                            this.m_dtCurrent = this.m_dtCurrent.AddYears(iTemp * (bCentury ? 100 : 10));
                            int iOffset = this.m_dtCurrent.Year % (bCentury ? 100 : 10);
                            this.lblMonthName.Tag = FMonthCalendar.ControlType.CurrentDecadeText;
                            this.lblMonthName.Text = string.Format("{0}-{1}", this.m_dtCurrent.Year - iOffset, ((this.m_dtCurrent.Year + (bCentury ? 99 : 9)) - iOffset));
                            // Redraws grdMonth here. FillDateInCalendar then goes on to redraw the
                            // day grid as well.
                            this.FillYearInCalendar(iOffset, bCentury);
                            break;
                    }
                    break;

                case FMonthCalendar.ControlType.MonthName:
                    this.m_dtCurrent = this.m_dtCurrent.AddYears(iTemp);
                    break;
            }
        }

        /// <summary>
        /// Shows the current grid.
        /// </summary>
        private void ShowCurrentGrid()
        {
            // Both grids are hidden first, so only the one chosen below is visible.
            this.grdCalendar.Visibility = Visibility.Hidden;
            this.grdMonth.Visibility = Visibility.Hidden;

            // Both animations grow from 0 to the size stored when the popup opened, over half a
            // second. If the popup has not opened yet, that size is 0.
            DoubleAnimation hoAnimation = new DoubleAnimation(0, m_dHeight, new Duration(TimeSpan.FromSeconds(.5)));
            DoubleAnimation woAnimation = new DoubleAnimation(0, m_dWidth, new Duration(TimeSpan.FromSeconds(.5)));

            m_sbAnimation = new Storyboard();
            
            m_sbAnimation.Children.Add(hoAnimation);
            Storyboard.SetTargetProperty(hoAnimation, new PropertyPath(FrameworkElement.HeightProperty));
            
            m_sbAnimation.Children.Add(woAnimation);
            Storyboard.SetTargetProperty(woAnimation, new PropertyPath(FrameworkElement.WidthProperty));

            switch (this.m_curDisplayType)
            {
                case FMonthCalendar.ControlType.CurrentMonthText:
                case FMonthCalendar.ControlType.CurrentYearText:
                case FMonthCalendar.ControlType.Years:
                case FMonthCalendar.ControlType.CurrentDecadeText:
                case FMonthCalendar.ControlType.Decades:
                    Storyboard.SetTargetName(hoAnimation, "grdMonth");
                    Storyboard.SetTargetName(woAnimation, "grdMonth");
                    this.grdMonth.Visibility = Visibility.Visible;
                    // Begin(this) looks up the target name "grdMonth" in this control's name
                    // scope.
                    m_sbAnimation.Begin(this);
                    break;

                case FMonthCalendar.ControlType.MonthName:
                    // Choosing a month grows the day grid back into view. The same stored grdMonth
                    // size is used here as well.
                    Storyboard.SetTargetName(hoAnimation, "grdCalendar");
                    Storyboard.SetTargetName(woAnimation, "grdCalendar");
                    this.grdCalendar.Visibility = Visibility.Visible;
                    m_sbAnimation.Begin(this);
                    break;

                default:
                    // Any other mode shows the day grid right away, with no animation.
                    this.grdCalendar.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Gets the month.
        /// </summary>
        /// <param name="strMonth">The STR month.</param>
        /// <returns></returns>
        private int CurrentMonth(string strMonth)
        {
            // Compares the first three letters of each of the twelve month names in the current
            // culture with the text, which matches the text drawn by FillMonthInCalendar.
            for (int iMonth = 0; iMonth < 12; iMonth++)
            {
                if (CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[iMonth].Substring(0, 3) == strMonth)
                {
                    return iMonth + 1;
                }
            }
            // If no name matches, the current month of today is returned.
            return DateTime.Now.Month;
        }
        #endregion

        /// <summary>
        /// Does the same as ButtonToday_Click, but on mouse down: it sets today, closes the popup
        /// and redraws for the current mode.
        /// </summary>
        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.m_dtCurrent = DateTime.Now;
            this.calendar.IsOpen = false;
            this.FillDateInCalendar();
        }
    }
}
