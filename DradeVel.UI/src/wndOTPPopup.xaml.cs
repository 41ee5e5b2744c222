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
    /// access token (bOTPVerify) or the error. ClsDradeVel's GST network session opens it with the
    /// GSTIN, user and period instead: the OTP then buys the session, which is kept.
    /// </summary>
    public partial class wndOTPPopup : Window
    {
        public bool bOTPVerify { get; set; }
        public ReturnsAPIPayload AuthTokenPayload { get; set; }

        private DispatcherTimer objTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int iSecondsLeft;

        // the GST network session's form (ClsDradeVel.DataSending_to_GSTN): the GSTIN, its user and the return
        // period whose OTP was requested
        private string sGSTIN;
        private string sUserId;
        private string sRetPeriod;

        public wndOTPPopup(ReturnsAPIPayload objAuthTokenPayload, int iMinutes)
            : this(iMinutes)
        {
            AuthTokenPayload = objAuthTokenPayload;
        }

        /// <summary>
        /// The GST network session's form: Verify asks the session's auth token with the OTP
        /// (GSTNAuthentication.RequestAuthToken) and keeps the session (BLGSPAPI.SaveSession).
        /// </summary>
        public wndOTPPopup(int iMinutes, string sGSTIN, string sUserId, string sRetPeriod)
            : this(iMinutes)
        {
            this.sGSTIN = sGSTIN;
            this.sUserId = sUserId;
            this.sRetPeriod = sRetPeriod;
        }

        private wndOTPPopup(int iMinutes)
        {
            InitializeComponent();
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
                if (AuthTokenPayload != null)
                {
                    AuthTokenPayload.error = "OTP time expired";
                }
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
            if (AuthTokenPayload == null)
            {
                VerifyGSTNSession(txtOTP.Text.Trim());
                Close();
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

        private void VerifyGSTNSession(string sOTP)
        {
            Focus.GSTN.API.GSTNAuthentication objClient = new Focus.GSTN.API.GSTNAuthentication(sGSTIN, sUserId);
            Focus.GSTN.API.GSTNResult<Focus.GSTN.API.Models.Auth.AuthTokenResponseModel> objResult;
            using (new OverrideCursor(Cursors.Wait))
            {
                objResult = objClient.RequestAuthToken(sOTP);
            }
            BL_General objBLGen = new BL_General();
            int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
            if (objResult.Data != null && objResult.Data.status_cd == "1")
            {
                objBLGen.SaveAPIDetails(iCompId, sGSTIN, sUserId, sRetPeriod, "Request for AuthToken", "AUTHTOKEN", "", "1", Environment.MachineName, DateTime.Now, true);
                bOTPVerify = new BLGSPAPI().SaveSession(iCompId, sGSTIN, sUserId, objResult.Data.auth_token, objResult.Data.sek, objResult.Data.expiry) > 0;
            }
            else
            {
                objBLGen.SaveAPIDetails(iCompId, sGSTIN, sUserId, sRetPeriod, "Request for AuthToken", "AUTHTOKEN", "", "0", Environment.MachineName, DateTime.Now, true);
                FControls.FMessageBox.Show(string.IsNullOrEmpty(objResult.Message) ? "OTP not verified" : objResult.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
