/*
 * A Grid that lists the current user's on-screen alerts for the current company and lets the user
 * snooze one or open its screen. GetAlerts fetches the list from the master service and binds it
 * to lstAlert. It runs once in the constructor and again on every tick of a five-minute
 * DispatcherTimer. The snooze button turns the hour, minute and second spinner values into a
 * future time and sends it for the selected alert, then reloads. A double-click raises
 * OnAlertClick for the selected alert and stores its id in the application-wide properties. Every
 * handler reports exceptions in an FMessageBox titled "Alerts".
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;
using FControls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndAlerts.xaml
    /// </summary>
    public partial class wndAlerts : Grid
    {
        /// <summary>
        /// Raised on double-click with the alert's module id, its screen id and an argument array
        /// holding params, purpose and alert id, in that order.
        /// </summary>
        public event AlertGridClick OnAlertClick;

        /// <summary>
        /// Ticks arrive on the UI dispatcher thread, so GetAlerts can set lstAlert.ItemsSource
        /// directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer objDTimer;

        public Brush MessageColor
        {
            get
            {
                return m_MessageColor;
            }
            set
            {
                m_MessageColor = value;
            }
        }
        /// <summary>
        /// Defaults to black; the property only stores and returns this value.
        /// </summary>
        private Brush m_MessageColor = Brushes.Black;
        public wndAlerts()
        {
            this.InitializeComponent();
            try
            {
                GetAlerts();
                objDTimer = new System.Windows.Threading.DispatcherTimer();
                // TimeSpan(0, 5, 0) is five minutes between refreshes.
                objDTimer.Interval = new TimeSpan(0, 5, 0);
                objDTimer.Tick += new EventHandler(objDTimer_Tick);
                objDTimer.Start();
            }
            catch (Exception ex)
            {
                 FMessageBox.Show(ex.Message, "Alerts", MessageBoxButton.OK);
            }
        }
        private void GetAlerts()
        {
            try
            {
                List<OnScreenAlerts> lstAlerts = new List<OnScreenAlerts>();
                // Sends the method id, then the user id and company id as Int32. ReturnData is
                // cast to the alert list. If the call returns null, the list already bound is left
                // unchanged.
                Output res = (Output)Conn.Connection.CallServeRequest(ServiceType.Master,new object[] { MastersMethods.GetAlerts, Convert.ToInt32(GlobalPref.UserId), Convert.ToInt32(GlobalPref.CompId) });
                if (res != null)
                {
                    lstAlerts = (List<OnScreenAlerts>)res.ReturnData;
                    lstAlert.ItemsSource = lstAlerts;
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message,"Alerts", MessageBoxButton.OK);
            }
        }

        void objDTimer_Tick(object sender, EventArgs e)
        {
            GetAlerts();
        }

        private void btnSnooze_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int iAlertId = 0;
                // The snooze time is "now" in the user's calendar plus the spinner values, so 1,
                // 30 and 0 give a time ninety minutes ahead. Non-numeric spinner text throws here,
                // before the selection check, and the catch below shows the error.
                long lSnoozeDate = (long)new FDateTime().NowFDateTime(GlobalPref.CalenderType).Add(Convert.ToInt32(spnHours.Text.Trim()), Convert.ToInt32(spnMinutes.Text.Trim()), Convert.ToInt32(spnSeconds.Text.Trim()));
                // Only when a list is bound and nothing is selected does the user get the
                // select-one message. With no list bound, control falls through and the
                // SelectedItem check below skips the request.
                if (lstAlert.ItemsSource != null && lstAlert.SelectedIndex < 0)
                {
                    lblMessage.Content = GlobalPref.GetResourceValueResx("msgSelectOneMsg").ToString();
                    return;
                }
                if (lstAlert.SelectedItem != null)
                {
                    iAlertId = ((OnScreenAlerts)lstAlert.SelectedItem).AlertId;

                    // Sends the snooze time, the alert id, the user id and status Read. ReturnData
                    // is cast to bool, so only a true result shows the updated message.
                    if ((bool)Connection.CallServeRequest(ServiceType.Master,new object[] { MastersMethods.SetSnoozeTime, lSnoozeDate, iAlertId, Convert.ToInt32(GlobalPref.UserId)
                                                                                            , AlertStatus.Read }).ReturnData)
                    {

                        lblMessage.Content = GlobalPref.GetResourceValueResx("msgSnoozeUpdated").ToString();
                    }

                    // Reloads whether or not the server reported success, so the list shows the
                    // server's current state.
                    GetAlerts();

                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Alerts", MessageBoxButton.OK);
            }
        }

        private void lstAlert_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstAlert.SelectedItem != null)
                {
                    OnScreenAlerts objAlert = lstAlert.SelectedItem as OnScreenAlerts;
                    int iAlertId = objAlert.AlertId;
                    int iModule = objAlert.ModuleId;
                    int iScreenId = objAlert.ScreenId;
                    object oParam = objAlert.Params;
                    if (OnAlertClick != null)
                    {
                        // The argument array order (params, purpose, alert id) is what handlers of
                        // OnAlertClick receive.
                        OnAlertClick(iModule, iScreenId, new object[] { oParam, objAlert.Purpose, iAlertId });
                    }

                    // Stored under the key "iAlertId" so the screen opened by the event can read
                    // which alert started it.
                    Application.Current.Properties["iAlertId"] = iAlertId;

                    if (iModule != (int)ModuleList.Reports)
                    {
                        if ((bool)new Output { ReturnData = false }.ReturnData)
                        {
                            GetAlerts();
                        }
                    }
                    else
                    {
                        // For report alerts the list is reloaded right after the click.
                        GetAlerts();
                    }
                    
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message,"Alerts", MessageBoxButton.OK);
            }
        }
   }

}
