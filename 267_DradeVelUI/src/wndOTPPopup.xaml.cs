using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The GST returns portal's OTP popup (no part holds it; the preferences' returns credentials
    /// check opens it when the sign-in asks for an OTP): the user types the OTP the portal sent
    /// within the minutes given, and Verify asks the access token with it
    /// (BL_General.GSTReturnsAPIAccessToken). AuthTokenPayload hands the request back with the
    /// access token (bOTPVerify) or the error.
    /// </summary>
    public partial class wndOTPPopup : Window
    {
        public bool bOTPVerify { get; set; }
        public ReturnsAPIPayload AuthTokenPayload { get; set; }

        private DispatcherTimer objTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int iSecondsLeft;

        public wndOTPPopup(ReturnsAPIPayload objAuthTokenPayload, int iMinutes)
        {
            InitializeComponent();
            AuthTokenPayload = objAuthTokenPayload;
            iSecondsLeft = iMinutes * 60;
            ShowTimeLeft();
            objTimer.Tick += objTimer_Tick;
            objTimer.Start();
            Closed += (sender, e) => objTimer.Stop();
        }

        private void objTimer_Tick(object sender, EventArgs e)
        {
            iSecondsLeft--;
            ShowTimeLeft();
            if (iSecondsLeft <= 0)
            {
                objTimer.Stop();
                btnVerify.IsEnabled = false;
                AuthTokenPayload.error = "OTP time expired";
            }
        }

        private void ShowTimeLeft()
        {
            lblTimeLeft.Content = string.Format("{0:00}:{1:00}", iSecondsLeft / 60, iSecondsLeft % 60);
        }

        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtOTP.Text))
            {
                FControls.FMessageBox.Show("Enter the OTP.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            AuthTokenPayload.otp = txtOTP.Text.Trim();
            string sToken = string.Empty;
            string sError = string.Empty;
            bool bAuth;
            using (new OverrideCursor(Cursors.Wait))
            {
                bAuth = new BL_General().GSTReturnsAPIAccessToken(AuthTokenPayload, ref sToken, ref sError);
            }
            if (bAuth && !string.IsNullOrEmpty(sToken))
            {
                AuthTokenPayload.accesstoken = sToken;
                bOTPVerify = true;
            }
            else
            {
                AuthTokenPayload.error = string.IsNullOrEmpty(sError) ? "OTP not verified" : sError;
            }
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
