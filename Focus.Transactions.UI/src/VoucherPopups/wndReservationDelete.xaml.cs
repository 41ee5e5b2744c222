/*
 * Releases voucher reservations up to a chosen start date, either once on demand or through a
 * daily scheduled task. The constructor reads whether the schedule is active and mirrors that in
 * chkActive. OK confirms with the user and then asks the transaction service to delete
 * reservations for that date. Register either registers the daily task at the time in tpTime or
 * deactivates it, depending on chkActive. The constructor, the deactivation and the registration
 * all pass task key 1006 with ID 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.Conn;
using FControls;
namespace Focus.Transactions.UI.VoucherPopups
{
    /// <summary> 
    /// Interaction logic for wndReservationDelete.xaml 
    /// </summary> 
    public partial class wndReservationDelete : FPopupWindow
    {
        /// <summary> 
        /// Initializes a new instance of the <see cref="wndReservationDelete"/> class. 
        /// </summary> 
        public wndReservationDelete()
        {
            InitializeComponent();
            Output objOutput = new Output();
            objOutput = Connection.CallServeRequest(ServiceType.Synchronization, SynchronizationMethods.GetScheduleDetails, 1006, 1);
            if (objOutput != null)
            {
                // A null ReturnData leaves the box unchecked; a non-null value must be a bool, or
                // the cast throws.
                chkActive.IsChecked = objOutput.ReturnData != null ? (bool)objOutput.ReturnData : false;
            }
        }
        /// <summary> 
        /// Handles the Click event of the btnOk control. 
        /// </summary> 
        /// <param name="sender">The source of the event.</param> 
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param> 
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The start date must be earlier than today, so a date equal to today is rejected
                // as well.
                if (dtStartDate.Date >= new Date().GetToday(GlobalPref.CalType).Value)
                {
                    FMessageBox.Show("Start date cannot be greater than today's date", "Start date cannot be greater than today's date",
                                      MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                if (FMessageBox.Show(String.Format("Are you sure you want to Release Reservation"), "Focus9",
                                                 MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Output objOutput = new Output();
                    // This runs only after the user answers Yes; answering No leaves everything
                    // unchanged.
                    objOutput = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.DeleteReservationDate, dtStartDate.Date);
                    // Any Status above zero is reported as a failure, and zero or below counts as
                    // success.
                    if (Convert.ToInt16(objOutput.Status) > 0)
                    {
                        FMessageBox.Show("Error while Releasing Reservation.", "Error while Releasing Reservation.",
                                               MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    FMessageBox.Show("Released Reservation successfully.", "Released Reservation successfully",
                                           MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception err)
            {
                // Any exception, including one from a null Output when Status is read, is shown in
                // full as both text and caption.
                FMessageBox.Show(err.ToString(), err.ToString(),
                                       MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary> 
        /// Handles the Click event of the btnClose control. 
        /// </summary> 
        /// <param name="sender">The source of the event.</param> 
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param> 
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception err)
            {
                FMessageBox.Show(err.ToString(), err.ToString(),
                                   MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int IID = 1;
                // IsChecked is a nullable bool, so an indeterminate state takes the deactivation
                // branch.
                if (chkActive.IsChecked == true)
                {
                    // Registration catches its own exceptions, so the catch below only sees
                    // failures from deactivation.
                    RegisterReleaseReservation(IID);
                }
                else
                {
                    // Deactivates the task registered under the same key and ID that
                    // RegisterReleaseReservation uses.
                    Connection.CallServeRequest(ServiceType.Scheduler, SchedulerMethods.DeActivateTaskSchedule, 1006, IID, GlobalPref.iCompId);
                    FMessageBox.Show("Deactivated successfully", "Deactivated successfully",
                              MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception err)
            {
                FMessageBox.Show(err.ToString(), err.ToString(),
                                       MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }
        /// <summary>
        /// Registers a daily task that calls DeleteReservationWithDate in the business-layer
        /// assembly for the current company. The first run is today at the time picked in tpTime,
        /// and 1440 minutes between runs gives one run every 24 hours.
        /// </summary>
        private void RegisterReleaseReservation(int iId)
        {
            try
            {
                int iDays = 0;
                string sTableName = "";
                // These are the parameters handed to the scheduled method: zero, a day count of
                // zero, an empty table name and the company ID.
                object[] aParams = new object[] { 0, iDays, sTableName, GlobalPref.iCompId };

                TaskSchedule oTaskSchedule = new TaskSchedule();
                oTaskSchedule.TaskScheduleId = iId;
                oTaskSchedule.TaskScheduleName = "";
                oTaskSchedule.RecurrenceFromDate = new FDateTime().NowLong(GlobalPref.CalType);
                // Both this start time and the first-run FDateTime passed below come from the same
                // tpTime value.
                oTaskSchedule.StartTime = new Time(tpTime.Time);
                oTaskSchedule.RecurrenceType = RecurrenceType.Daily;
                oTaskSchedule.Frequency = 1440; //Minutes 
                oTaskSchedule.RecurrenceEndType = 2;

                oTaskSchedule.StartEvery = 0;
                oTaskSchedule.StartMonth = 0;
                oTaskSchedule.SelectionType = 0; //None 
                Connection.CallServeRequest(ServiceType.Scheduler, SchedulerMethods.RegisterTaskSchedule, 1006, iId, "Focus.Transactions.BL.dll", "VoucherPopups.DeleteReservationWithDate", aParams, oTaskSchedule, GlobalPref.iCompId, new FDateTime(new Date().GetToday(GlobalPref.CalType).Value, tpTime.Time, GlobalPref.CalType), 0);
                FMessageBox.Show("Registered successfully", "Registered successfully",
                                              MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception err)
            {
                FMessageBox.Show(err.ToString(), err.ToString(),
                                       MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
