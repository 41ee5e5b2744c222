/*
 * Renders one month as a WPF grid calendar. Row 0 holds the culture's day names, each day gets a
 * bordered cell placed by weekday column and week row, and each day's values are coloured by their
 * ID. A legend strip uses the same colours. Callers set Month, Year, Legends and DataSource, then
 * call DisplayCanedar, which rebuilds the legends and then the day grid. Day cells are added to
 * grdMain before any other child, so a day number minus one is its child index, and
 * SelectCurrentCell relies on that to move the highlight. Mouse clicks and arrow keys both go
 * through SelectCurrentCell, and clicks also raise CalendarClickEvent with the day's values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using System.Windows.Media;
using System.Windows.Input;

namespace Focus.Common.UI
{
    /// <summary>
    /// Interaction logic for grdcashcalendar.xaml
    /// </summary>
    public partial class grdCalendar : Grid
    {
        #region Variables
        /// <summary>
        /// Month (1 to 12) and year to show, both defaulting to today's in the constructor; a
        /// change takes effect on the next DisplayCanedar call, and the key handler also reads them
        /// to clamp the selection.
        /// </summary>
        private int m_iMonth;
        private int m_iYear;
        /// <summary>
        /// Day of month currently highlighted, or 0 before any selection; keyboard moves start from
        /// it and SelectCurrentCell turns its cell back to white.
        /// </summary>
        private int m_iPreviousDay;
        /// <summary>
        /// The legend at index i is drawn in the colour for ID i + 1, so it matches values whose ID
        /// is i + 1.
        /// </summary>
        private IdValuePair[] m_arrLegends;
        /// <summary>
        /// Values per day, keyed by day of month; each value's ID picks its text colour, and a null
        /// dictionary leaves every cell showing only its number.
        /// </summary>
        private Dictionary<int, IdValuePair[]> m_arrData;
        /// <summary>
        /// Tracks whether grdMain currently has the extra row for six-week months, so that row is
        /// added or removed only once across redraws.
        /// </summary>
        private bool m_bExtraRowAdded = false;
        /// <summary>
        /// Border width shared by day and filler cells; XMARGIN and YMARGIN below are the
        /// horizontal and vertical text margins used in cells and legends.
        /// </summary>
        private double THICKNESS = 0.5;
        private int XMARGIN = 5;
        private int YMARGIN = 0;
        #endregion
        #region Constructor
        public grdCalendar()
        {
            InitializeComponent();
            this.m_iMonth = DateTime.Now.Month;
            this.m_iYear = DateTime.Now.Year;
        }
        #endregion
        #region Properties

        public int Month
        {
            get { return this.m_iMonth; }
            set { this.m_iMonth = value; }
        }

        public int Year
        {
            get { return this.m_iYear; }
            set { this.m_iYear = value; }
        }

        public IdValuePair[] Legends
        {
            get { return this.m_arrLegends; }
            set { this.m_arrLegends = value; }
        }

        public Dictionary<int, IdValuePair[]> DataSource
        {
            get { return this.m_arrData; }
            set { this.m_arrData = value; }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Rebuilds the legend strip and then the month grid from the current Month, Year, Legends
        /// and DataSource; call it again after changing any of them.
        /// </summary>
        public void DisplayCanedar()
        {
            this.DrawLegends();
            this.FillCurrentMonthDays();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Row 0 is kept for day names and weeks start at row 1, with each day placed in the column
        /// of its DayOfWeek (Sunday = 0).
        /// </summary>
        private void FillCurrentMonthDays()
        {
            this.grdMain.Children.Clear();
            int iCurRow = 1, iCurCol = 0, iTotalDays = 0;
            // A month needs a sixth week row only for a 30-day month starting on Saturday or a
            // 31-day month starting on Friday or Saturday; for example, a 31-day month starting on
            // Friday puts days 1 and 2 in row 1 and day 31 alone in row 6.
            iCurCol = (int)new DateTime(this.m_iYear, this.m_iMonth, 1).DayOfWeek;
            iTotalDays = DateTime.DaysInMonth(this.m_iYear, this.m_iMonth);
            bool bSixWeeks = (iTotalDays == 30 && iCurCol == 6) || (iTotalDays == 31 && iCurCol > 4);
            // The row is added only if absent and removed only if present, so repeated redraws
            // never stack extra rows.
            if (m_bExtraRowAdded == false)
            {
                if (bSixWeeks)
                {
                    this.grdMain.RowDefinitions.Add(new RowDefinition());
                    m_bExtraRowAdded = true;
                }
            }
            else if (!bSixWeeks)
            {
                this.grdMain.RowDefinitions.RemoveAt(this.grdMain.RowDefinitions.Count - 1);
                m_bExtraRowAdded = false;
            }
            // Day cells are added before any other child, so day n ends up at Children[n - 1];
            // SelectCurrentCell depends on this order.
            for (int iCount = 1; iCount <= DateTime.DaysInMonth(this.m_iYear, this.m_iMonth); iCount++)
            {
                iCurCol = (int)new DateTime(this.m_iYear, this.m_iMonth, iCount).DayOfWeek;
                Border objBorder = this.GetCurrentValue(iCount);
                Grid.SetColumn(objBorder, iCurCol);
                Grid.SetRow(objBorder, iCurRow);
                this.grdMain.Children.Add(objBorder);
                // After Saturday the next day wraps to column 0 of the next row; when the loop
                // ends, iCurCol and iCurRow hold the last day's column and row, or column 0 of the
                // following row if the last day was a Saturday.
                if (iCurCol >= 6)
                {
                    iCurCol = 0; iCurRow++;
                }
            }
            // Day names and filler borders are added only after the day cells, which keeps the
            // day-to-index order above intact.
            this.DrawDayNames();
            this.DrawRemainingDays(iCurCol, iCurRow);
        }
        /// <summary>
        /// DayNames is indexed Sunday first, matching the DayOfWeek columns; these TextBlocks carry
        /// no Tag, so a click on a header converts to day 0 and is ignored.
        /// </summary>
        private void DrawDayNames()
        {
            for (int iCount = 0; iCount < 7; iCount++)
            {
                TextBlock objText = new TextBlock();
                objText.Text = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[iCount];
                objText.FontWeight = FontWeights.Bold;
                objText.FontSize = 15;
                objText.TextAlignment = TextAlignment.Center;
                objText.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetColumn(objText, iCount);
                Grid.SetRow(objText, 0);
                this.grdMain.Children.Add(objText);
            }
        }
        /// <summary>
        /// Adds empty gray borders to frame the grid: on row 1 from column 0 through the first
        /// day's column, and on the last row from iCurCol through column 6. A month ending on
        /// Wednesday (column 3) gets fillers in columns 3 to 6 of that row. These borders have no
        /// child, so clicks on them resolve to no day.
        /// </summary>
        private void DrawRemainingDays(int iCurCol, int iCurRow)
        {

            int iStartDayCount = 0;
            iStartDayCount = (int)new DateTime(this.m_iYear, this.m_iMonth, 1).DayOfWeek;
            for (int iCount = iStartDayCount; iCount >= 0; iCount--)
            {
                Border objBorder = new Border();
                objBorder.BorderThickness = new Thickness(this.THICKNESS);
                objBorder.BorderBrush = Brushes.Gray;
                Grid.SetColumn(objBorder, iCount);
                Grid.SetRow(objBorder, 1);
                this.grdMain.Children.Add(objBorder);
            }
            for (int iCount = iCurCol; iCount < 7; iCount++)
            {
                Border objBorder = new Border();
                objBorder.BorderThickness = new Thickness(this.THICKNESS);
                objBorder.BorderBrush = Brushes.Gray;
                Grid.SetColumn(objBorder, iCount);
                Grid.SetRow(objBorder, iCurRow);
                this.grdMain.Children.Add(objBorder);
            }
        }
        /// <summary>
        /// Each legend takes a pair of columns: a 24-pixel colour swatch and a label 8 pixels wide
        /// per character, so a four-letter label gets 32 pixels. iCurrentCol advances twice per
        /// legend, so legend i uses columns 2i and 2i + 1.
        /// </summary>
        private void DrawLegends()
        {
            this.grdLegends.Children.Clear();
            if (this.m_arrLegends != null)
            {
                int iCurrentCol = 0;

                for (int iLegendCount = 0; iLegendCount < this.m_arrLegends.Length; iLegendCount++)
                {
                    string strText = Convert.ToString(this.m_arrLegends[iLegendCount].Value);
                    ColumnDefinition objColumn = new ColumnDefinition();
                    objColumn.Width = new GridLength(24.0);
                    this.grdLegends.ColumnDefinitions.Add(objColumn);
                    objColumn = new ColumnDefinition();
                    objColumn.Width = new GridLength(strText.Length * 8);
                    this.grdLegends.ColumnDefinitions.Add(objColumn);
                    TextBlock objTextBox = new TextBlock();
                    objTextBox.Height = 24;
                    objTextBox.Background = GetBrushFromIndex(iLegendCount + 1);
                    Grid.SetColumn(objTextBox, iCurrentCol++);
                    this.grdLegends.Children.Add(objTextBox);

                    objTextBox = new TextBlock();
                    objTextBox.Text = strText;
                    objTextBox.FontWeight = FontWeights.Bold;
                    objTextBox.Margin = new Thickness(this.XMARGIN, this.YMARGIN, 0, this.YMARGIN);
                    objTextBox.TextAlignment = TextAlignment.Left;
                    objTextBox.VerticalAlignment = VerticalAlignment.Center;
                    Grid.SetColumn(objTextBox, iCurrentCol++);
                    this.grdLegends.Children.Add(objTextBox);
                }
            }
        }

        /// <summary>
        /// Maps a value or legend ID to its colour; IDs 1 to 6 have their own colours, and any
        /// other ID, including 0 and negatives, is drawn in black.
        /// </summary>
        private SolidColorBrush GetBrushFromIndex(int iIndex)
        {
            switch (iIndex)
            {
                case 1:
                    return Brushes.Magenta;
                case 2:
                    return Brushes.Green;
                case 4:
                    return Brushes.Blue;
                case 3:
                    return Brushes.Red;
                case 5:
                    return Brushes.Cyan;
                case 6:
                    return Brushes.Pink;
                default:
                    return Brushes.Black;
            }
        }

        /// <summary>
        /// Builds one day cell: a white border around a StackPanel with the day number in two
        /// digits (5 becomes "05"), followed by one right-aligned line per value for that day in
        /// two decimals (a numeric 1234.5 becomes "1234.50").
        /// </summary>
        private Border GetCurrentValue(int iDate)
        {
            StackPanel objStackPanel = null;
            IdValuePair[] arrValue = null;
            // A null DataSource or a day missing from it leaves arrValue null, and the cell shows
            // only its number.
            if (this.m_arrData != null)
            {
                this.m_arrData.TryGetValue(iDate, out arrValue);
            }
            objStackPanel = new StackPanel();
            // The day is stored in the Tag of the panel and of every TextBlock, so the mouse
            // handler can recover it whichever element was hit.
            objStackPanel.Tag = iDate;
            TextBlock objTextBox = new TextBlock();
            objTextBox.Margin = new Thickness(XMARGIN, YMARGIN, XMARGIN, YMARGIN);
            objTextBox.Text = String.Format("{0:00}", iDate);
            objTextBox.Tag = iDate;
            objTextBox.FontWeight = FontWeights.Bold;
            objTextBox.FontSize = 15;
            objTextBox.VerticalAlignment = VerticalAlignment.Top;
            objTextBox.TextAlignment = TextAlignment.Left;
            objStackPanel.Children.Add(objTextBox);
            if (arrValue != null)
            {
                if (arrValue.Length > 0)
                {
                    for (int iValCount = 0; iValCount < arrValue.Length; iValCount++)
                    {
                        objTextBox = new TextBlock();
                        objTextBox.Margin = new Thickness(XMARGIN, YMARGIN, XMARGIN, YMARGIN);
                        objTextBox.Foreground = GetBrushFromIndex(arrValue[iValCount].ID);
                        objTextBox.Text = String.Format("{0:0.00}", arrValue[iValCount].Value);
                        objTextBox.Tag = iDate;
                        objTextBox.FontWeight = FontWeights.Bold;
                        objTextBox.VerticalAlignment = VerticalAlignment.Top;
                        objTextBox.TextAlignment = TextAlignment.Right;
                        objStackPanel.Children.Add(objTextBox);
                    }
                }
            }
            // The white background is what SelectCurrentCell restores when the highlight moves
            // away.
            return new Border() { BorderThickness = new Thickness(this.THICKNESS), BorderBrush = Brushes.Gray, Background = Brushes.White, Child = objStackPanel };
        }
        #endregion
        #region Events
        public event CalendarClickEventHandler CalendarClickEvent;
        /// <summary>
        /// Carries the clicked day, its DataSource values (null when the day has none) and the
        /// mouse click count, which lets handlers tell a double click from a single one.
        /// </summary>
        public class CalendarClickEventArgs : EventArgs
        {
            private int _iClickCount;
            private IdValuePair[] _arrValue;
            private int _iDate;
            public CalendarClickEventArgs() { }

            public CalendarClickEventArgs(int iDate, IdValuePair[] arrValue, int iClickCount)
            {
                this._iDate = iDate;
                this._arrValue = arrValue;
                this._iClickCount = iClickCount;
            }

            public int Date
            {
                get { return this._iDate; }
                set { this._iDate = value; }
            }

            public int ClickCount
            {
                get { return this._iClickCount; }
                set { this._iClickCount = value; }
            }

            public IdValuePair[] Value
            {
                get { return this._arrValue; }
                set { this._arrValue = value; }
            }
        }

        public delegate void CalendarClickEventHandler(object sender, CalendarClickEventArgs e);

        /// <summary>
        /// Raises CalendarClickEvent with this calendar as the sender, and does nothing when no
        /// handler is attached.
        /// </summary>
        public void OnCalendarClick(CalendarClickEventArgs e)
        {
            if (this.CalendarClickEvent != null)
                CalendarClickEvent(this, e);
        }

        /// <summary>
        /// Finds the clicked day from the element under the mouse: a TextBlock gives its own Tag
        /// and a Border gives its StackPanel's Tag. The type checks are exact, so subclasses don't
        /// match. Headers convert to 0 and filler borders stay at -1, and the iDate &gt; 0 test
        /// ignores both.
        /// </summary>
        private void grdMain_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int iDate = -1;
            if (e.Source.GetType() == typeof(TextBlock))
            {
                iDate = Convert.ToInt32((e.Source as TextBlock).Tag);
            }
            if (e.Source.GetType() == typeof(Border))
            {
                StackPanel objPanel = (e.Source as Border).Child as StackPanel;
                if (objPanel != null)
                    iDate = Convert.ToInt32(objPanel.Tag);
            }
            if (iDate > 0)
            {
                IdValuePair[] arrValue = null;
                if (this.m_arrData != null)
                    this.m_arrData.TryGetValue(iDate, out arrValue);
                // Handlers run before the highlight moves, so while the event is raised the
                // previous day is still highlighted.
                this.OnCalendarClick(new CalendarClickEventArgs(iDate, arrValue, e.ClickCount));
                this.SelectCurrentCell(iDate);
            }
        }

        /// <summary>
        /// Left and right move one day and up and down move seven, clamped to the month. From day
        /// 3, Up gives -4, which clamps to 1; from day 28 of a 30-day month, Down gives 35, which
        /// clamps to 30. Other keys keep the day, which does nothing unless no day was selected
        /// yet, in which case day 1 is selected.
        /// </summary>
        private void grdMain_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int iDay = this.m_iPreviousDay;
            switch (e.Key)
            {
                case Key.Left:
                    iDay--;
                    break;
                case Key.Right:
                    iDay++;
                    break;
                case Key.Up:
                    iDay -= 7;
                    break;
                case Key.Down:
                    iDay += 7;
                    break;
                default:
                    break;
            }
            if (iDay < 1)
                iDay = 1;
            else if (iDay > DateTime.DaysInMonth(this.m_iYear, this.m_iMonth))
                iDay = DateTime.DaysInMonth(this.m_iYear, this.m_iMonth);
            this.SelectCurrentCell(iDay);
        }

        /// <summary>
        /// Highlights day iDate in beige and turns the previous day back to white, finding both
        /// through Children[day - 1]. The bounds and Border checks skip indexes that aren't day
        /// cells, and m_iPreviousDay changes only once the new cell is highlighted, so selecting
        /// the same day again does nothing.
        /// </summary>
        private void SelectCurrentCell(int iDate)
        {
            if (m_iPreviousDay != iDate)
            {
                if (iDate > 0 && iDate - 1 < grdMain.Children.Count)
                    if (this.grdMain.Children[iDate - 1].GetType() == typeof(Border))
                    {
                        ((this.grdMain.Children[iDate - 1] as Border)).Background = Brushes.Beige;
                        if (m_iPreviousDay > 0 && m_iPreviousDay - 1 < grdMain.Children.Count)
                            if (this.grdMain.Children[m_iPreviousDay - 1].GetType() == typeof(Border))
                                ((this.grdMain.Children[m_iPreviousDay - 1] as Border)).Background = Brushes.White;
                        this.m_iPreviousDay = iDate;
                    }
            }
        }
        #endregion
    }
}
