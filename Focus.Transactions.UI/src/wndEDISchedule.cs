/*
 * Lets the user edit an EDI schedule, made of a from/to window plus a recurrence (minute, hour,
 * day, week, month or year) with an end rule, and converts between the form's controls and an
 * EDISchedule holding a TaskSchedule. set() copies a stored schedule into the controls and then
 * calls the radio-button Click handlers itself, because setting IsChecked from code does not raise
 * Click; get() reads the controls back into a new object. The Click handlers only show, hide,
 * enable or clear controls, keeping the visible inputs consistent with the chosen pattern and end
 * rule. Every date conversion reads the calendar type from
 * Application.Current.Properties["CalendarType"], which must hold a CalendarType value before
 * get() or set() runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Common;

namespace Focus.Transactions.UI
{
    /// <summary>
    ///   Interaction logic for wndEDISchedule.xaml
    /// </summary>
    public partial class wndEDISchedule : FControls.FPopupWindow
    {
        /// <summary>
        /// Picks the default choices: minute recurrence, the day-of-month and on-date sub-options,
        /// and an end after a count. Only IsChecked is set, so no Click handler runs here and the
        /// group panels keep the visibility the markup gives them.
        /// </summary>
        public wndEDISchedule()
        {
            InitializeComponent();
            rbExMinute.IsChecked = true;
            rbExDayMonthly.IsChecked = true;
            rbExOnYearly.IsChecked = true;
            rbEndAfter.IsChecked = true;
        }

        #region RecurrencePattern

        /// <summary>
        /// Shared Click handler for the six recurrence radio buttons, dispatching on the sender's
        /// Name; a button with any other name falls through the switch and changes nothing. Minute,
        /// hour and day share one group and only relabel it, while weekly, monthly and yearly each
        /// show their own group and hide the start-time and end-by-time pickers (Hidden keeps their
        /// layout space, unlike Collapsed).
        /// </summary>
        private void rbExRecurrencePattern_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rbExMinute":
                case "rbExHour":
                case "rbExDay":
                    grpExDaily.Visibility = Visibility.Visible;
                    grpExWeekly.Visibility = Visibility.Collapsed;
                    grpExMonthly.Visibility = Visibility.Collapsed;
                    grpExYearly.Visibility = Visibility.Collapsed;
                    // Strips the four-character prefix, so rbExHour yields the resource key Hour;
                    // FindResource throws if no resource has that key.
                    string strResourceName = ((RadioButton)sender).Name.Remove(0, 4);
                    lblFrequency.Content = FindResource(strResourceName);
                    dpHRecStartTime.Visibility = Visibility.Visible;
                    dpEndByTime.Visibility = Visibility.Visible;
                    break;
                case "rbExWeekly":
                    grpExDaily.Visibility = Visibility.Collapsed;
                    grpExWeekly.Visibility = Visibility.Visible;
                    grpExMonthly.Visibility = Visibility.Collapsed;
                    grpExYearly.Visibility = Visibility.Collapsed;
                    // Reapplies the current monthly sub-option, which clears the inputs of
                    // whichever monthly option is not selected.
                    rbtnExMonthly_Click(rbExDayMonthly.IsChecked.Value ? rbExDayMonthly : rbExTheMonthly, new RoutedEventArgs());
                    dpHRecStartTime.Visibility = Visibility.Hidden;
                    dpEndByTime.Visibility = Visibility.Hidden;
                    break;
                case "rbExMonthly":
                    grpExDaily.Visibility = Visibility.Collapsed;
                    grpExWeekly.Visibility = Visibility.Collapsed;
                    grpExMonthly.Visibility = Visibility.Visible;
                    grpExYearly.Visibility = Visibility.Collapsed;
                    rbtnExMonthly_Click(rbExDayMonthly.IsChecked.Value ? rbExDayMonthly : rbExTheMonthly, new RoutedEventArgs());
                    dpHRecStartTime.Visibility = Visibility.Hidden;
                    dpEndByTime.Visibility = Visibility.Hidden;
                    break;
                case "rbExYearly":
                    grpExDaily.Visibility = Visibility.Collapsed;
                    grpExWeekly.Visibility = Visibility.Collapsed;
                    grpExMonthly.Visibility = Visibility.Collapsed;
                    grpExYearly.Visibility = Visibility.Visible;
                    // Reapplies the yearly sub-option so only the controls of the selected one are
                    // enabled.
                    rbtnExYearly_Click(rbExOnYearly.IsChecked.Value ? rbExOnYearly : rbExTheYearly, new RoutedEventArgs());
                    dpHRecStartTime.Visibility = Visibility.Hidden;
                    dpEndByTime.Visibility = Visibility.Hidden;
                    break;
            }
        }

        #region Monthly
        /// <summary>
        /// Switches between the two monthly options. The unselected option's inputs are disabled
        /// and reset (combos to no selection, sliders to 0), so switching back starts from empty
        /// inputs; a combo left at index -1 would be saved as 0 by get(), which adds 1.
        /// </summary>
        private void rbtnExMonthly_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rbExDayMonthly":
                    spnlExMonthlyDay.IsEnabled = true;
                    cboExRecurrMonthly.IsEnabled = false;
                    cboExRecurrMonthly.SelectedIndex = -1;
                    cmbExDay1.IsEnabled = false;
                    cmbExDay1.SelectedIndex = -1;
                    scExRecurrMonths.IsEnabled = false;
                    scExRecurrMonths.Value = 0;
                    break;
                case "rbExTheMonthly":
                    // Entering this option zeroes the day-of-month sliders, while its own combos
                    // keep any selection already made, which set() relies on when it restores a
                    // stored schedule.
                    scDExRecurrMonthly.Value = 0;
                    scDExRecurrMonths.Value = 0;
                    spnlExMonthlyDay.IsEnabled = false;
                    cboExRecurrMonthly.IsEnabled = true;
                    cmbExDay1.IsEnabled = true;
                    scExRecurrMonths.IsEnabled = true;
                    break;
            }
        }
        #endregion

        #region Yearly
        /// <summary>
        /// Same pattern for the yearly options: the on-date option uses the day and month sliders,
        /// the other uses the week, weekday and month combos; whichever is left unselected is
        /// disabled and cleared.
        /// </summary>
        private void rbtnExYearly_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rbExOnYearly":
                    scExYDays.Focus();
                    scExYDays.IsEnabled = true;
                    scExYMonth.IsEnabled = true;
                    cboExYearlyWeek.IsEnabled = false;
                    cboExYearlyWeek.SelectedIndex = -1;
                    cmbExDay2.IsEnabled = false;
                    cmbExDay2.SelectedIndex = -1;
                    cboExYearlyMonth.IsEnabled = false;
                    cboExYearlyMonth.SelectedIndex = -1;
                    break;
                case "rbExTheYearly":
                    scExYDays.IsEnabled = false;
                    scExYDays.Value = 0;
                    scExYMonth.IsEnabled = false;
                    scExYMonth.Value = 0;
                    cboExYearlyWeek.IsEnabled = true;
                    cmbExDay2.IsEnabled = true;
                    cboExYearlyMonth.IsEnabled = true;
                    break;
            }
        }
        #endregion

        #endregion

        #region RangeOfRecurrence
        /// <summary>
        /// Enables only the input belonging to the chosen end rule: occurrence count, end date and
        /// time, or nothing for a never-ending schedule. Values in disabled inputs are kept, and
        /// get() ignores them because it checks the radios, not the enabled state.
        /// </summary>
        private void rbtnRangeOfRecurrence_Click(object sender, RoutedEventArgs e)
        {
            switch (((RadioButton)sender).Name)
            {
                case "rbEndAfter":
                    scOccurences.IsEnabled = true;
                    dpEndBy.IsEnabled = false;
                    dpEndByTime.IsEnabled = false;
                    break;
                case "rbEndBy":
                    scOccurences.IsEnabled = false;
                    dpEndBy.IsEnabled = true;
                    dpEndByTime.IsEnabled = true;
                    break;
                case "rbNeverEnding":
                    scOccurences.IsEnabled = false;
                    dpEndBy.IsEnabled = false;
                    dpEndByTime.IsEnabled = false;
                    break;

            }
        }
        #endregion

        /// <summary>
        /// Checks the end-by date against the recurrence start when the end date picker loses
        /// focus. Dates and times are compared as plain integers, and times only matter when both
        /// dates are equal: equal dates with an end time value of 900 and a start time value of
        /// 1000 warn about the time, while an end date value below the start's warns about the
        /// date.
        /// </summary>
        private void dpEndBy_LostFocus(object sender, RoutedEventArgs e)
        {
            int recFromDate = 0;
            int recFromTime = 0;
            int recToDate = 0;
            int recToTime = 0;

            // The comparisons below hold only if these integers grow with later dates and times.
            recFromDate = Convert.ToInt32(dpHRecStartDate.Date);
            recFromTime = Convert.ToInt32(dpHRecStartTime.Time);

            recToDate = Convert.ToInt32(dpEndBy.Date);
            recToTime = Convert.ToInt32(dpEndByTime.Time);

            if (recToDate == recFromDate)
            {
                if (recToTime < recFromTime)
                {
                    General.TraceMessage("End time should not less than from time");
                    // An invalid end is reported to the user and the dialog stays open, so the
                    // edits are kept.
                    MessageBox.Show("End time should not less than from time");
                }
            }
            else if (recToDate < recFromDate)
            {
                General.TraceMessage("End date should not less than from date");
                MessageBox.Show("End date should not less than from date");
            }
        }

        /// <summary>
        /// Builds a new EDISchedule from the current controls without changing the form. The
        /// from/to window and the recurrence start are each assembled from a date picker and a time
        /// picker through Date and FDateTime, and the recurrence fields filled depend on which
        /// pattern radio is checked.
        /// </summary>
        public Focus.Transactions.DataStructs.EDISchedule get()
        {
            EDISchedule objRecSchedule = new EDISchedule();

            Focus.Common.DataStructs.TaskSchedule objTaskSchedule = new Focus.Common.DataStructs.TaskSchedule();

            FDateTime objFromDateTime;

            // IntToTime turns the picker's integer time into a DateTime of which only hour, minute
            // and second are used; the date part comes from Date built with the application's
            // calendar type.
            DateTime tmFromTime = global::Focus.Common.DataStructs.Time.IntToTime(this.dpFromTime.Time);
            // The cast unboxes the stored property, so a missing CalendarType entry throws
            // NullReferenceException.
            Date dFrom = new Date(this.dpFromDate.Date, (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);
            objFromDateTime = new FDateTime(dFrom.Year, dFrom.Month, dFrom.Day, tmFromTime.Hour, tmFromTime.Minute, tmFromTime.Second,
                                                (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);

            objRecSchedule.FromDate = objFromDateTime.Value;

            DateTime tmToTime = global::Focus.Common.DataStructs.Time.IntToTime(this.dpToTime.Time);
            Date dTo = new Date(this.dpToDate.Date, (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);
            FDateTime objToDateTime = new FDateTime(dTo.Year, dTo.Month, dTo.Day, tmToTime.Hour, tmToTime.Minute, tmToTime.Second,
                                                (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);
            objRecSchedule.ToDate = objToDateTime.Value;

            // The first checked radio wins; if none of the first five is checked the schedule
            // falls back to Year.
            objTaskSchedule.RecurrenceType = rbExMinute.IsChecked.Value ? RecurrenceType.Minute
                                        : rbExHour.IsChecked.Value ? RecurrenceType.Hour
                                        : rbExDay.IsChecked.Value ? RecurrenceType.Day
                                        : rbExWeekly.IsChecked.Value ? RecurrenceType.Week
                                        : rbExMonthly.IsChecked.Value ? RecurrenceType.Month : RecurrenceType.Year;

            // Defaults for patterns that don't set these fields; StartMonth is not assigned for
            // minute, hour, day or week and keeps TaskSchedule's initial value.
            objTaskSchedule.StartEvery = 0;
            objTaskSchedule.FrequencyMode = false;
            switch (objTaskSchedule.RecurrenceType)
            {
                case RecurrenceType.Minute:
                case RecurrenceType.Hour:
                case RecurrenceType.Day:
                    // Convert.ToInt16 rounds the slider's double to the nearest whole number with
                    // ties to even, e.g. 2.5 becomes 2.
                    objTaskSchedule.Frequency = Convert.ToInt16(scExDaily.Value);
                    break;
                case RecurrenceType.Week:
                    objTaskSchedule.Frequency = Convert.ToInt16(scExWeekly.Value);
                    // GetSelectedDays gives seven 0/1 flags in Monday-to-Sunday order, which
                    // DaysToValues turns into the value stored in StartEvery.
                    objTaskSchedule.StartEvery = global::Focus.Common.DataStructs.FConvert.DaysToValues(GetSelectedDays());
                    break;
                case RecurrenceType.Month:
                    // FrequencyMode true marks the day-of-month option and false the other one;
                    // set() reads the same flag to decide which monthly radio to restore.
                    objTaskSchedule.FrequencyMode = rbExDayMonthly.IsChecked.Value ? true : false;
                    if (objTaskSchedule.FrequencyMode)
                    {
                        // Convert.ToByte throws OverflowException for values outside 0 to 255, so
                        // slider ranges must stay within that.
                        objTaskSchedule.StartEvery = Convert.ToByte(scDExRecurrMonthly.Value);
                        objTaskSchedule.StartMonth = Convert.ToByte(scDExRecurrMonths.Value);

                    }
                    else
                    {
                        // Combo positions are stored one-based, e.g. the third entry (index 2) is
                        // saved as 3 and set() subtracts 1 again; no selection (-1) is saved as 0.
                        objTaskSchedule.Frequency = Convert.ToByte(cboExRecurrMonthly.SelectedIndex + 1);
                        objTaskSchedule.StartEvery = Convert.ToByte(cmbExDay1.SelectedIndex + 1);
                        objTaskSchedule.StartMonth = Convert.ToByte(scExRecurrMonths.Value);
                    }

                    break;
                case RecurrenceType.Year:
                    // Mirrors the monthly case: true for the on-date option with day and month
                    // sliders, false for the week, weekday and month combos.
                    objTaskSchedule.FrequencyMode = rbExOnYearly.IsChecked.Value ? true : false;

                    if (objTaskSchedule.FrequencyMode)
                    {
                        objTaskSchedule.StartEvery = Convert.ToByte(scExYDays.Value);
                        objTaskSchedule.StartMonth = Convert.ToByte(scExYMonth.Value);

                    }
                    else
                    {
                        objTaskSchedule.Frequency = Convert.ToByte(cboExYearlyWeek.SelectedIndex + 1);
                        objTaskSchedule.StartEvery = Convert.ToByte(cmbExDay2.SelectedIndex + 1);
                        // Unlike the monthly case, the month here is a combo position plus one
                        // rather than a slider value.
                        objTaskSchedule.StartMonth = Convert.ToByte(cboExYearlyMonth.SelectedIndex + 1);
                    }

                    break;


            }

            // The recurrence start is always read from its pickers, even when the pattern hides
            // the start-time picker, so a hidden time still goes into RecurrenceFromDate.
            DateTime tmHRecStartTime = global::Focus.Common.DataStructs.Time.IntToTime(this.dpHRecStartTime.Time);
            Date dHRecStartDate = new Date(this.dpHRecStartDate.Date, (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);
            objFromDateTime = new FDateTime(dHRecStartDate.Year, dHRecStartDate.Month, dHRecStartDate.Day, tmHRecStartTime.Hour, tmHRecStartTime.Minute, tmHRecStartTime.Second,
                                                (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);

            objTaskSchedule.RecurrenceFromDate = objFromDateTime.Value;

            // End rule codes: 0 stores the occurrence count, 1 stores an end date-time value in
            // the same RecurrenceEndValue field, 2 stores nothing. If no end radio is checked,
            // neither field is assigned.
            if (rbEndAfter.IsChecked.Value)
            {
                objTaskSchedule.RecurrenceEndType = 0;
                objTaskSchedule.RecurrenceEndValue = Convert.ToByte(scOccurences.Value);
            }
            else if (rbEndBy.IsChecked.Value)
            {
                objTaskSchedule.RecurrenceEndType = 1;
                tmToTime = global::Focus.Common.DataStructs.Time.IntToTime(this.dpEndByTime.Time);
                dTo = new Date(this.dpEndBy.Date, (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);
                objToDateTime = new FDateTime(dTo.Year, dTo.Month, dTo.Day, tmToTime.Hour, tmToTime.Minute, tmToTime.Second,
                                                    (CalendarType)System.Windows.Application.Current.Properties["CalendarType"]);
                objTaskSchedule.RecurrenceEndValue = objToDateTime.Value;
            }
            else if (rbNeverEnding.IsChecked.Value)
            {
                objTaskSchedule.RecurrenceEndType = 2;
            }
            objRecSchedule.Schedule = objTaskSchedule;
            return objRecSchedule;
        }

        /// <summary>
        /// Loads a stored schedule into the controls, the reverse of get(). The from and to values
        /// are split back into picker date and time through IntToDate and IntToTime. When Schedule
        /// is null only these four pickers change and every recurrence control keeps its current
        /// state.
        /// </summary>
        public void set(Focus.Transactions.DataStructs.EDISchedule objEDISchedule)
        {
            dpFromDate.Date = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToDate(objEDISchedule.FromDate));
            dpFromTime.Time = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToTime(objEDISchedule.FromDate));

            dpToDate.Date = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToDate(objEDISchedule.ToDate));
            dpToTime.Time = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToTime(objEDISchedule.ToDate));

            TaskSchedule objRecSchedule = objEDISchedule.Schedule;

            if (objRecSchedule != null)
            {
                RadioButton rbtnSender = null;
                RadioButton rbtnExMonthlyPattern = null;
                RadioButton rbtnExYearlyPattern = null;

                // Each case picks the pattern radio and fills that pattern's inputs; enabling and
                // hiding are left to the handler calls after the switch. A recurrence type outside
                // these six leaves rbtnSender null, so no pattern radio is checked.
                switch (objRecSchedule.RecurrenceType)
                {
                    case RecurrenceType.Minute:
                        rbtnSender = rbExMinute;
                        break;
                    case RecurrenceType.Hour:
                        rbtnSender = rbExHour;
                        break;
                    case RecurrenceType.Day:
                        rbtnSender = rbExDay;
                        break;
                    case RecurrenceType.Week:
                        scExWeekly.Value = objRecSchedule.Frequency;
                        rbtnSender = rbExWeekly;
                        // SetSelctedDays reads each element as a day index from 0 (Monday) to 6
                        // (Sunday).
                        SetSelctedDays(global::Focus.Common.DataStructs.FConvert.ValuesToDays(objRecSchedule.StartEvery));
                        break;
                    case RecurrenceType.Month:
                        rbtnSender = rbExMonthly;
                        if (objRecSchedule.FrequencyMode == true)
                        {
                            rbExDayMonthly.IsChecked = true;
                            scDExRecurrMonthly.Value = objRecSchedule.StartEvery;
                            scDExRecurrMonths.Value = objRecSchedule.StartMonth;
                            rbtnExMonthlyPattern = rbExDayMonthly;
                        }
                        else
                        {
                            rbExTheMonthly.IsChecked = true;
                            // Stored values are one-based, so subtracting 1 gives the combo index;
                            // a stored 0 becomes -1, meaning no selection.
                            cboExRecurrMonthly.SelectedIndex = objRecSchedule.Frequency - 1;
                            cmbExDay1.SelectedIndex = objRecSchedule.StartEvery - 1;
                            scExRecurrMonths.Value = objRecSchedule.StartMonth;
                            rbtnExMonthlyPattern = rbExTheMonthly;
                        }
                        break;
                    case RecurrenceType.Year:
                        rbtnSender = rbExYearly;

                        if (objRecSchedule.FrequencyMode == true)
                        {
                            rbExOnYearly.IsChecked = true;
                            scExYDays.Value = objRecSchedule.StartEvery;
                            scExYMonth.Value = objRecSchedule.StartMonth;
                            rbtnExYearlyPattern = rbExOnYearly;
                        }
                        else
                        {
                            rbExTheYearly.IsChecked = true;
                            cboExYearlyWeek.SelectedIndex = objRecSchedule.Frequency - 1;
                            cmbExDay2.SelectedIndex = objRecSchedule.StartEvery - 1;
                            cboExYearlyMonth.SelectedIndex = objRecSchedule.StartMonth - 1;
                        }
                        break;
                }

                if (rbtnSender != null)
                {
                    // The daily slider is filled for every pattern, not only minute, hour and day.
                    scExDaily.Value = objRecSchedule.Frequency;
                    // Setting IsChecked does not raise Click, so the handler is called by hand to
                    // show the right group and apply the monthly or yearly sub-option. It runs
                    // after the sub-option radios and their inputs were set above, so the values
                    // it keeps are the restored ones.
                    rbtnSender.IsChecked = true;
                    rbExRecurrencePattern_Click(rbtnSender, null);
                }

                dpHRecStartDate.Date = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToDate(objRecSchedule.RecurrenceFromDate));
                dpHRecStartTime.Time = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToTime(objRecSchedule.RecurrenceFromDate));

                // Same end codes as in get(); any other code leaves the end radios and their
                // inputs untouched.
                if (objRecSchedule.RecurrenceEndType == 0)
                {
                    rbEndAfter.IsChecked = true;
                    scOccurences.Value = objRecSchedule.RecurrenceEndValue;
                }
                else if (objRecSchedule.RecurrenceEndType == 1)
                {
                    rbEndBy.IsChecked = true;
                    dpEndBy.Date = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToDate(objRecSchedule.RecurrenceEndValue));
                    dpEndByTime.Time = Convert.ToInt32(new FDateTime((CalendarType)System.Windows.Application.Current.Properties["CalendarType"]).IntToTime(objRecSchedule.RecurrenceEndValue));
                }
                else if (objRecSchedule.RecurrenceEndType == 2)
                {
                    rbNeverEnding.IsChecked = true;
                }

                // Reapplies the restored sub-option once more after all controls are filled; only
                // the on-date yearly option is tracked here, and the other yearly option was
                // already applied through the pattern handler.
                if (rbtnExMonthlyPattern != null)
                    rbtnExMonthly_Click(rbtnExMonthlyPattern, null);
                if (rbtnExYearlyPattern != null)
                    rbtnExYearly_Click(rbtnExYearlyPattern, null);
            }
        }

        /// <summary>
        /// Returns seven 0/1 flags, one per checkbox, in fixed Monday-to-Sunday order; e.g. only
        /// Tuesday and Friday checked gives 0,1,0,0,1,0,0.
        /// </summary>
        private int[] GetSelectedDays()
        {
            List<int> lstDays = new List<int>();
            lstDays.Add(chkWExMon.IsChecked.Value ? 1 : 0);
            lstDays.Add(chkWExTue.IsChecked.Value ? 1 : 0);
            lstDays.Add(chkWExWed.IsChecked.Value ? 1 : 0);
            lstDays.Add(chkWExThu.IsChecked.Value ? 1 : 0);
            lstDays.Add(chkWExFri.IsChecked.Value ? 1 : 0);
            lstDays.Add(chkWExSat.IsChecked.Value ? 1 : 0);
            lstDays.Add(chkWExSun.IsChecked.Value ? 1 : 0);
            return lstDays.ToArray();
        }

        /// <summary>
        /// Checks the box for each day index in the array; indices outside 0 to 6 are ignored, and
        /// boxes are only ever checked, never cleared, so days already checked stay checked.
        /// </summary>
        private void SetSelctedDays(int[] arrDays)
        {
            for (int i = 0; i < arrDays.Length; i++)
            {
                switch (arrDays[i])
                {
                    case 0:
                        chkWExMon.IsChecked = true;
                        break;
                    case 1:
                        chkWExTue.IsChecked = true;
                        break;
                    case 2:
                        chkWExWed.IsChecked = true;
                        break;
                    case 3:
                        chkWExThu.IsChecked = true;
                        break;
                    case 4:
                        chkWExFri.IsChecked = true;
                        break;
                    case 5:
                        chkWExSat.IsChecked = true;
                        break;
                    case 6:
                        chkWExSun.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// OK only sets DialogResult to true; the edited values are read separately with get().
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Cancel closes the window without setting DialogResult to true.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
