using System;
using System.Globalization;
using Calendar = System.Windows.Controls.Calendar;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// A date entry box with a drop-down calendar. The date travels as the program's packed
    /// integer (year * 65536 | month * 256 | day, 0 for no date) in Date, or as a DateTime in
    /// SelectedDate; the box shows it in DateFormat / CustomFormat.
    /// </summary>
    public class FDateTimePicker : UserControl
    {
        public TextBox txtEdit;
        private readonly CheckBox m_chkSelect;
        private readonly Popup m_popCalendar;
        private readonly Calendar m_calendar;
        private DateTime m_dtSelected = DateTime.Today;
        private bool m_bBlank;
        private bool m_bMonthView;
        private enDateFormat m_enDateFormat = enDateFormat.Custom;
        private string m_strCustomFormat = "dd/MM/yyyy";

        public FDateTimePicker()
        {
            Grid grdLayout = new Grid();
            grdLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grdLayout.ColumnDefinitions.Add(new ColumnDefinition());
            grdLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            m_chkSelect = new CheckBox { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed, IsChecked = true };
            txtEdit = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            txtEdit.LostFocus += (s, e) => { RefreshDate(); ShowMandatory(); };
            txtEdit.KeyDown += txtEdit_KeyDown;
            Button btnDrop = new Button { Content = "...", Width = 18, Focusable = false };
            btnDrop.Click += (s, e) => m_popCalendar.IsOpen = !m_popCalendar.IsOpen;

            m_calendar = new Calendar();
            m_calendar.SelectedDatesChanged += calendar_SelectedDatesChanged;
            m_calendar.DisplayModeChanged += calendar_DisplayModeChanged;
            m_popCalendar = new Popup { Child = m_calendar, PlacementTarget = txtEdit, StaysOpen = false };

            Grid.SetColumn(txtEdit, 1);
            Grid.SetColumn(btnDrop, 2);
            grdLayout.Children.Add(m_chkSelect);
            grdLayout.Children.Add(txtEdit);
            grdLayout.Children.Add(btnDrop);
            grdLayout.Children.Add(m_popCalendar);
            Content = grdLayout;
            ShowDate();
        }

        public CalendarType CalType { get; set; }

        public enDateFormat DateFormat
        {
            get { return m_enDateFormat; }
            set { m_enDateFormat = value; ShowDate(); }
        }

        public string CustomFormat
        {
            get { return m_strCustomFormat; }
            set { m_strCustomFormat = value; ShowDate(); }
        }

        /// <summary>
        /// True while the picker holds no date (Date is 0 and the box is empty).
        /// </summary>
        public bool BlankDate
        {
            get { return m_bBlank; }
            set { m_bBlank = value; ShowDate(); }
        }

        /// <summary>
        /// A box left without a date shows a red border.
        /// </summary>
        public bool IsMandatory { get; set; }

        private Brush m_brBorder;

        private void ShowMandatory()
        {
            if (m_brBorder == null)
                m_brBorder = txtEdit.BorderBrush;
            txtEdit.BorderBrush = IsMandatory && m_bBlank ? Brushes.Red : m_brBorder;
        }

        public bool ShowCheckBox
        {
            get { return m_chkSelect.Visibility == Visibility.Visible; }
            set { m_chkSelect.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsChecked
        {
            get { return m_chkSelect.IsChecked == true; }
            set { m_chkSelect.IsChecked = value; }
        }

        /// <summary>
        /// Month view picks a month rather than a day: the calendar opens on the months of a
        /// year and the date is the first of the chosen month.
        /// </summary>
        public bool MonthView
        {
            get { return m_bMonthView; }
            set
            {
                m_bMonthView = value;
                m_calendar.DisplayMode = value ? CalendarMode.Year : CalendarMode.Month;
                ShowDate();
            }
        }

        /// <summary>
        /// The date (another name of SelectedDate, as 028's wndBillAdjustment reads it).
        /// </summary>
        public DateTime Value
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }

        public DateTime SelectedDate
        {
            get { return m_dtSelected; }
            set { m_dtSelected = value.Date; m_bBlank = false; ShowDate(); }
        }

        /// <summary>
        /// The packed date: year * 65536 | month * 256 | day; 0 when blank.
        /// </summary>
        public int Date
        {
            get { return m_bBlank ? 0 : (m_dtSelected.Year << 16) | (m_dtSelected.Month << 8) | m_dtSelected.Day; }
            set
            {
                if (value == 0)
                {
                    m_bBlank = true;
                }
                else
                {
                    m_dtSelected = new DateTime(value >> 16, (value >> 8) & 0xFF, value & 0xFF);
                    m_bBlank = false;
                }
                ShowDate();
            }
        }

        /// <summary>
        /// Takes the date typed in the box: an empty box makes the date blank; text that is not a
        /// date in the display format puts the current date back in the box.
        /// </summary>
        public void RefreshDate()
        {
            string strText = txtEdit.Text.Trim();
            DateTime dtTyped;
            if (strText.Length == 0)
                m_bBlank = true;
            else if (DateTime.TryParseExact(strText, DisplayFormat(), CultureInfo.CurrentCulture, DateTimeStyles.None, out dtTyped)
                     || DateTime.TryParse(strText, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtTyped))
            {
                m_dtSelected = dtTyped.Date;
                m_bBlank = false;
            }
            ShowDate();
        }

        private string DisplayFormat()
        {
            if (m_bMonthView)
                return "MMM yyyy";
            switch (m_enDateFormat)
            {
                case enDateFormat.Short:
                    return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                case enDateFormat.Long:
                    return CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                default:
                    return string.IsNullOrEmpty(m_strCustomFormat) ? "dd/MM/yyyy" : m_strCustomFormat;
            }
        }

        private void ShowDate()
        {
            if (txtEdit != null)
            {
                txtEdit.Text = m_bBlank ? string.Empty : m_dtSelected.ToString(DisplayFormat(), CultureInfo.CurrentCulture);
                txtEdit.ToolTip = m_bHijriDate && !m_bBlank ? HijriDate(m_dtSelected) : null;
            }
        }

        private bool m_bHijriDate;

        /// <summary>
        /// Whether the date is also shown in the Hijri calendar (as the box's tooltip).
        /// </summary>
        public bool IsEnableHijriDate
        {
            get { return m_bHijriDate; }
            set { m_bHijriDate = value; ShowDate(); }
        }

        private static string HijriDate(DateTime dtDate)
        {
            HijriCalendar objHijri = new HijriCalendar();
            return string.Format("{0:00}/{1:00}/{2:0000}", objHijri.GetDayOfMonth(dtDate), objHijri.GetMonth(dtDate), objHijri.GetYear(dtDate));
        }

        private void txtEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F4 || (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt))
            {
                m_popCalendar.IsOpen = true;
                e.Handled = true;
            }
        }

        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_calendar.SelectedDate.HasValue)
            {
                SelectedDate = m_calendar.SelectedDate.Value;
                m_popCalendar.IsOpen = false;
            }
        }

        private void calendar_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
            // In month view choosing a month (the calendar going down to its days) is the choice.
            if (m_bMonthView && e.NewMode == CalendarMode.Month)
            {
                SelectedDate = new DateTime(m_calendar.DisplayDate.Year, m_calendar.DisplayDate.Month, 1);
                m_calendar.DisplayMode = CalendarMode.Year;
                m_popCalendar.IsOpen = false;
            }
        }
    }
}
