/*
 * Drives an application status bar. It shows the company name, the login time with a running timer
 * updated every frame, a summary and detail message with an icon that fades out or is echoed to an
 * alert popup, and a count and list of open documents. Dependency properties feed change
 * callbacks, which copy values into the named XAML elements and into m_LoginTime; the Rendering
 * handler reads m_LoginTime on every frame. OpenDocument keeps m_lstDocs and the list box in step,
 * and a selection in that list is passed out through OnListSelectionChange. Button handlers toggle
 * popups, and the clear button calls back into SetMessage with empty text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Windows.Interop;
using System.Reflection;
using System.ServiceModel;
using Focus.Common.DataStructs;
using WelneTor;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FStatusControl.xaml
    /// </summary>
    public partial class FStatusControl : UserControl
    {
        #region dependency properties
        /// <summary>
        /// The change callback copies the value into lblCompanyName, which the CompanyName getter
        /// reads back.
        /// </summary>
        public static readonly DependencyProperty CompanyNameProperty = DependencyProperty.Register(
            "CompanyName", typeof(string), typeof(FStatusControl),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnCompanyNamePropertyChanged)));

        /// <summary>
        /// The default is computed once, when the type is first initialised, so every instance
        /// shares that same instant; the constructor sets m_LoginTime separately.
        /// </summary>
        public static readonly DependencyProperty LoginTimeProperty = DependencyProperty.Register(
            "LoginTime", typeof(FDateTime), typeof(FStatusControl),
            new PropertyMetadata(new FDateTime().NowFDateTime(GlobalPref.CalType),new PropertyChangedCallback(OnLoginTimePropertyChanged)));

        public static readonly DependencyProperty StatusBarColorProperty = DependencyProperty.Register(
            "StatusBarColor", typeof(Brush), typeof(FStatusControl),
            new PropertyMetadata(Brushes.FloralWhite,new PropertyChangedCallback(OnStatusBarColorPropertyChanged)));

        #endregion
        #region event handlers
        /// <summary>
        /// Raised with the selected index of the open-documents list and a null second argument.
        /// </summary>
        public event OnListItemSelectionChange OnListSelectionChange;

        /// <summary>
        /// Names with equal values are the same member, so Failed, ERROR, Failure and StatusError
        /// all behave as Error in SetMessage, and Ok, Sucess and StatusSuccess as Success; only
        /// NoImage, Success and Error have cases there.
        /// </summary>
        public enum ImageType
        {
            NoImage = -1,
            Success,
            Error,
            Warning,
            // further kinds the screens pass; they show no image
            Information,
            About,
            Capsule,
            None = NoImage,
            Failed = Error,
            // the voucher entry screen's names; no source gives their numbers: numbered on
            Normal = 9,
            none = 10,
            // 010's budget planning's names
            ERROR = Error,
            INFORMATION = Information,
            // 010's budget plan's names
            Info = Information,
            Failure = Error,
            // 010's bank reconciliation and PDC screens: other names
            Sucess = Success,
            Ok = Success,
            StatusSuccess = Success,
            StatusError = Error,
            StatusInformation = Information,
        };

        /// <summary>
        /// Records the creation time of Focus9.exe beside the executing assembly for the company
        /// popup, starts the login timer from now and hooks the per-frame Rendering event.
        /// </summary>
        public FStatusControl()
        {
            InitializeComponent();
            //to get creation time of exe
            // it may take focus.controls.dll. hence hard coded file name.
            System.IO.FileInfo fi = null;
            String strAssembly = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
               
            // strAssembly holds a directory path, so the file name is appended unless that string
            // already contains it.
            if (strAssembly.Contains("Focus9.exe") == false)
                fi = new System.IO.FileInfo(strAssembly + "\\Focus9.exe");
            else
                fi = new System.IO.FileInfo(strAssembly);

            time = fi.CreationTime;

            m_LoginTime = new FDateTime().NowFDateTime(GlobalPref.CalType);
            m_lstDocs = new List<string>();
            // Rendering is a static event raised once for each rendered frame.
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);       
        }

        /// <summary>
        /// Updates the timer only while lblLoginTime shows text; any exception is swallowed so a
        /// bad value never interrupts rendering.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            try
            {
                if (lblLoginTime.Text != string.Empty)
                {
                    // m_LoginTime is set in the constructor and updated whenever LoginTime is
                    // assigned, so the timer counts from the current login time.
                    DateTime dtd = new FDateTime(GlobalPref.CalType).IntToDateTime(m_LoginTime.Value);
                    TimeSpan ts = DateTime.Now - dtd;
                    // Only the hours, minutes and seconds components are shown, without padding: a
                    // span of 1 day, 2 hours, 5 minutes and 7 seconds reads "2 : 5 : 7".
                    lblTimeSpan.Text = string.Format("Logged in since: {0} : {1} : {2}", ts.Hours.ToString(), ts.Minutes.ToString(), ts.Seconds.ToString());
                }
            }
            catch
            {
            }
        }

        private DateTime time;
        private FDateTime m_LoginTime;
        private List<string> m_lstDocs;
        private bool m_bNoAnimation = false;
        #endregion
        #region event triggers
        protected static void OnCompanyNamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FStatusControl stcontrol = sender as FStatusControl;
            if (e.NewValue != null)
                stcontrol.lblCompanyName.Text = e.NewValue.ToString();
            else
                stcontrol.lblCompanyName.Text = string.Empty;
        }


        /// <summary>
        /// A null value falls back to the current time in the preferred calendar, so this callback
        /// never leaves m_LoginTime null.
        /// </summary>
        protected static void OnLoginTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FStatusControl stcontrol = sender as FStatusControl;
            if (e.NewValue != null)
            {
                stcontrol.m_LoginTime = (FDateTime)e.NewValue;
                stcontrol.lblLoginTime.Text = stcontrol.m_LoginTime.ToString();
            }
            else
            {
                FDateTime fd = new FDateTime().NowFDateTime(GlobalPref.CalType);
                stcontrol.m_LoginTime = fd;
                stcontrol.lblLoginTime.Text = fd.ToString();
            }
        }

        /// <summary>
        /// A null brush leaves the previous background in place.
        /// </summary>
        protected static void OnStatusBarColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FStatusControl stcontrol = sender as FStatusControl;
            if (e.NewValue != null)
            {
                stcontrol.grdStatus.Background = e.NewValue as Brush;
            }
            stcontrol.InvalidateVisual();
        }
        #endregion
        #region methods
        /// <summary>
        /// The getter reads the label rather than the dependency property; both hold the same text
        /// once the change callback has run.
        /// </summary>
        public string CompanyName
        {
            get { return lblCompanyName.Text; }
            set { SetValue(CompanyNameProperty, value); }
        }

        /// <summary>
        /// Returns the field kept by the change callback, which holds the constructor's time until
        /// LoginTime is first set.
        /// </summary>
        public FDateTime LoginTime
        {
            get { return m_LoginTime; }
            set { SetValue(LoginTimeProperty, value); }
        }

        public Brush StatusBarColor
        {
            get { return (Brush)GetValue(StatusBarColorProperty); }
            set { SetValue(StatusBarColorProperty, value); }
        }

        /// <summary>
        /// When true, SetMessage skips the fade animation and routes every message to the alert
        /// popup when one is registered.
        /// </summary>
        public bool IsNoAnimation { get { return m_bNoAnimation; } set { m_bNoAnimation = value; } }


        private void lblLoginTime_MouseEnter(object sender, MouseEventArgs e)
        {
            popTime.IsOpen = true;
        }

        private void lblLoginTime_MouseLeave(object sender, MouseEventArgs e)
        {
            popTime.IsOpen = false;
        }

        /// <summary>
        /// Clearing the selection, as btnOpenDocs_Click does, raises this event with no selected
        /// item, which returns here without notifying listeners.
        /// </summary>
        private void lstOpenDocs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox).SelectedItem == null)
                return;

            int iIndex = lstOpenDocs.SelectedIndex;
            if (OnListSelectionChange != null)
                OnListSelectionChange(iIndex, null);
        }

        /// <summary>
        /// strSummary must not be null, since its Length is read below; an empty or null strDetails
        /// falls back to the summary text in lblDetails.
        /// </summary>
        public void SetMessage(ImageType bImage, string strSummary, string strDetails)
        {
            if (strSummary == string.Empty && strDetails == string.Empty)
                btnClear.Visibility = Visibility.Collapsed;
            else
            {
                btnClear.Visibility = Visibility.Visible;

                // The clear button takes column 2 when there are no details and column 1
                // otherwise.
                Grid.SetColumn(btnClear, (string.IsNullOrEmpty(strDetails) ? 2 : 1));
            }

            ImageType bCurrImage = bImage;
            // Cleared first so that image types without a case below show no image.
            Image.Source = null;

            switch (bCurrImage)
            {
                case ImageType.NoImage: { Image.Source = null; break; }
                case ImageType.Success:
                    {
                        var bitmapImage = new BitmapImage(new Uri(@"Resources/Apply.png", UriKind.Relative));
                        Image.Source = bitmapImage;
                        break;
                    }
                case ImageType.Error:
                    { var bitmapImage = new BitmapImage(new Uri(@"Resources/ErrorPro.png", UriKind.Relative));
                        Image.Source = bitmapImage;
                        break;
                    }
            }

            lblSummary.Text = strSummary;
            lblDetails.Text = strDetails == null || strDetails.Length==0  ? strSummary : strDetails;
            btnMessage.Visibility = strSummary.Length > 0 ? Visibility.Visible : Visibility.Hidden;

            if (!m_bNoAnimation)
            {
                // Opacity starts at 2 and falls linearly to 0 over 30 seconds; values above 1
                // render as fully opaque, so the summary stays solid for about the first 15
                // seconds, is at 0.5 after 22.5 seconds and is invisible at 30.
                DoubleAnimation da = new DoubleAnimation();
                da.From = 2;
                da.To = 0;
                da.Duration = new Duration(TimeSpan.FromSeconds(30));
                grdSummary.BeginAnimation(FStatusControl.OpacityProperty, da);
            }

            // The "Pref" application property is cast directly; if it is absent the method ends
            // here without an alert.
            Focus.Common.DataStructs.GeneralPreference gp = (Focus.Common.DataStructs.GeneralPreference)Application.Current.Properties["Pref"];

            // If Pref is Alert, show details message as alert.
            if (gp==null)
                return;
            if (gp.IsShowStatusMessageInAlert || m_bNoAnimation)
            {
                FAlertPopup AlertPopup = (FAlertPopup)Application.Current.Properties["AlertPopup"];
                if (AlertPopup != null)
                {
                    AlertPopup.PlacementTarget = lblCompanyName;
                    // Details are shown in the alert in preference to the summary when both are
                    // given.
                    if (string.IsNullOrEmpty(strDetails))
                        AlertPopup.ShowAlert("Alert", strSummary, null);
                    else
                        AlertPopup.ShowAlert("Alert", strDetails, null);
                }
            }
        }

        /// <summary>
        /// A non-empty MenuName is added, or removed when bRemove is true; an empty MenuName clears
        /// the whole list. MenuName must not be null. Adding the same name twice keeps two entries,
        /// and removal drops only the first match.
        /// </summary>
        public void OpenDocument(string MenuName, bool bRemove)
        {
            //if no openDocs are empty we need to hide the button on the statusbar
            btnOpenDocs.Visibility = Visibility.Visible;

            if (MenuName.Length > 0)
            {
                if (bRemove == true)
                {
                    m_lstDocs.Remove(MenuName);
                    lstOpenDocs.Items.Remove(MenuName);
                }
                else
                {
                    m_lstDocs.Add(MenuName);
                    lstOpenDocs.Items.Add(MenuName);
                }
            }
            else
            {
                m_lstDocs.Clear();
                lstOpenDocs.Items.Clear();
            }
           
            // Example: after two adds the label reads "2 Open Documents"; once the count reaches
            // zero the label is emptied and the button hidden again.
            if (m_lstDocs.Count == 1)
                lblOpenDocs.Text = string.Format("{0} Open Document", m_lstDocs.Count);
            else if (m_lstDocs.Count > 1)
                lblOpenDocs.Text = string.Format("{0} Open Documents", m_lstDocs.Count);
            else
            {
                lblOpenDocs.Text = string.Empty;
                btnOpenDocs.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Finds the Popup inside each popup element and, if found, anchors it to its grid, closes
        /// it on outside clicks and gives it a scroll animation. The locals shadow the fields of
        /// the same names.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Popup popOpenDocs = generalMethods.FindVisualDescendantByType<Popup>(this.popOpenDocs);
            Popup popMessage = generalMethods.FindVisualDescendantByType<Popup>(this.popMessage);
            if (popOpenDocs != null)
            {
                popOpenDocs.PlacementTarget = grdOpenDoc;
                popOpenDocs.StaysOpen = false;
                popOpenDocs.PopupAnimation = PopupAnimation.Scroll;
            }

            if (popMessage != null)
            {
                popMessage.PlacementTarget = grdMessage;
                popMessage.StaysOpen = false;
                popMessage.PopupAnimation = PopupAnimation.Scroll;
            }
        }

        private void btnOpenDocs_Click(object sender, RoutedEventArgs e)
        {
            // Resetting the selection lets the user pick the same document again and still raise
            // OnListSelectionChange.
            lstOpenDocs.SelectedIndex = -1;
            popOpenDocs.IsOpen = !popOpenDocs.IsOpen;
        }

        private void btnMessage_Click(object sender, RoutedEventArgs e)
        {
            popMessage.IsOpen = !popMessage.IsOpen;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Hides the clear and message buttons, removes the image and empties both texts; with
            // the alert preference on, an empty message is also passed to the alert popup.
            SetMessage(ImageType.NoImage, string.Empty, string.Empty);
        }

        private void btnCompany_Click(object sender, RoutedEventArgs e)
        {
            // time is the creation time recorded in the constructor.
            lblCompany.Text = CompanyName + " " + time.ToString();
            popCompany.IsOpen = !popCompany.IsOpen;
        }
        #endregion

    }
}
