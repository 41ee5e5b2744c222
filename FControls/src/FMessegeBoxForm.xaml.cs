/*
 * Backs a modal, localized replacement for the standard message box. The FMessageBox helpers
 * construct it, call SetButtonContent and SetImages, fill the text controls and call ShowDialog.
 * SetButtonContent stores the button set in m_MB and tags each visible button with an enButtons
 * value. A click, or an Enter or Escape key, turns that tag or button set into Result and plays
 * the FormClose storyboard. The storyboard's completion closes the window, so ShowDialog returns
 * and the caller reads Result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Focus.Common.DataStructs;
using System.Windows.Media.Animation;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FMessegeBox.xaml
    /// </summary>
    public partial class FMessegeBoxForm : Window
    {
        /// <summary>
        /// Resource keys for the four captions, indexed by SetButtonContent: 0 OK, 1 Cancel, 2 Yes,
        /// 3 No. A key is shown as the label when no resource value exists, and a leading
        /// underscore makes the next letter the access key.
        /// </summary>
        string[] Arr = new string[] { "_Ok", "_Cancel", "Yes", "No" };
        /// <summary>
        /// Starts as MessageBoxResult.None and stays that way if the window closes before any
        /// handler assigns it, for example on Escape in an OK-only box.
        /// </summary>
        public MessageBoxResult Result;
        /// <summary>
        /// Button set last passed to SetButtonContent; Main_PreviewKeyDown reads it to choose the
        /// Enter and Escape results. It stays MessageBoxButton.OK if SetButtonContent is never
        /// called.
        /// </summary>
        public MessageBoxButton m_MB;
        /// <summary>
        /// Icon cache filled by SetBitmaps; SetImages relies on this index order: 0 information, 1
        /// exclamation, 2 question, 3 hand.
        /// </summary>
        BitmapImage[] ArrImg = new BitmapImage[4] { null, null, null, null };

        /// <summary>
        /// When true, btnSend_Click tries SendMail and keeps the window open; when false, it closes
        /// the window at once.
        /// </summary>
        private bool bErrorReporting = false;
        public FMessegeBoxForm()
        {
            InitializeComponent();
            SetBitmaps();
        }
        /// <summary>
        /// BeginInit and EndInit bracket each UriSource assignment, as BitmapImage requires for the
        /// source to take effect. The four paths must stay in the order SetImages indexes.
        /// </summary>
        private void SetBitmaps()
        {
            ArrImg[0] = new BitmapImage();
            ArrImg[0].BeginInit();
            ArrImg[0].UriSource = new Uri("Images\\Information.png", UriKind.Relative);
            ArrImg[0].EndInit();

            ArrImg[1] = new BitmapImage();
            ArrImg[1].BeginInit();
            ArrImg[1].UriSource = new Uri("Images\\Exl.png", UriKind.Relative);
            ArrImg[1].EndInit();

            ArrImg[2] = new BitmapImage();
            ArrImg[2].BeginInit();
            ArrImg[2].UriSource = new Uri("Images\\GreenHand.png", UriKind.Relative);
            ArrImg[2].EndInit();

            ArrImg[3] = new BitmapImage();
            ArrImg[3].BeginInit();
            ArrImg[3].UriSource = new Uri("Images\\Close.png", UriKind.Relative);
            ArrImg[3].EndInit();
        }

        public FMessegeBoxForm(string str)
        {
            InitializeComponent();
            SetBitmaps();
        }
        /// <summary>
        /// With a WPF Application present, the box is owned by the main window and shows imgFocus.
        /// Without one, it has no owner and shows imgMRP instead.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            if (Application.Current != null)
            {
                this.Owner = Application.Current.MainWindow;
                this.imgFocus.Visibility = Visibility.Visible;
                this.imgMRP.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.imgFocus.Visibility = Visibility.Collapsed;
                this.imgMRP.Visibility = Visibility.Visible;
            }
            base.OnInitialized(e);
        }

        /// <summary>
        /// Picks the cached bitmap by icon. Any value not listed, including None, falls to the
        /// default branch and shows the information image; Question, for example, selects
        /// ArrImg[2].
        /// </summary>
        public void SetImages(MessageBoxImage MI)
        {
            switch (MI)
            {
                case MessageBoxImage.Asterisk:
                    imgIcon.Source = ArrImg[0];
                    break;
                case MessageBoxImage.Exclamation:
                    imgIcon.Source = ArrImg[1];
                    break;
                case MessageBoxImage.Question:
                    imgIcon.Source = ArrImg[2];
                    break;
                case MessageBoxImage.Hand:
                    imgIcon.Source = ArrImg[3];
                    break;
                default:
                    imgIcon.Source = ArrImg[0];
                    break;
            }
        }
        /// <summary>
        /// Each label takes the localized resource for its key and falls back to a literal when the
        /// lookup returns null. With an Application the fallback is the key from Arr, so YesNo
        /// shows "Yes"; without one it is a fixed string such as "_Yes". For YesNoCancel the send
        /// button becomes a third, Cancel-tagged button, and an unlisted value changes nothing.
        /// </summary>
        public void SetButtonContent(MessageBoxButton Mb)
        {
            m_MB = Mb;
            switch (Mb)
            {
                case MessageBoxButton.OK:
                    if (Application.Current != null)
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[0]) == null ? Arr[0] : GlobalPref.GetResourceValueResx(Arr[0]); ;
                    }
                    else
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx("_Ok") == null ? "_Ok" : GlobalPref.GetResourceValueResx("_Ok");
                    }
                    // The Tag drives Button_Click; hiding the other two buttons leaves a single
                    // choice.
                    this.btnOk.Tag = enButtons.OK;
                    this.btnSend.Visibility = System.Windows.Visibility.Collapsed;
                    this.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    if (Application.Current != null)
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[0]) == null ? Arr[0] : GlobalPref.GetResourceValueResx(Arr[0]);
                        this.btnCancel.Content = GlobalPref.GetResourceValueResx(Arr[1]) == null ? Arr[1] : GlobalPref.GetResourceValueResx(Arr[1]);
                    }
                    else
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[0]) == null ? "_Ok" : GlobalPref.GetResourceValueResx(Arr[0]);
                        this.btnCancel.Content = GlobalPref.GetResourceValueResx(Arr[1]) == null ? "_Cancel" : GlobalPref.GetResourceValueResx(Arr[1]);
                    }
                    this.btnOk.Tag = enButtons.OK;
                    this.btnCancel.Tag = enButtons.CANCEL;
                    this.btnSend.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    if (Application.Current != null)
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[2]) == null ? Arr[2] : GlobalPref.GetResourceValueResx(Arr[2]);
                        this.btnCancel.Content = GlobalPref.GetResourceValueResx(Arr[3]) == null ? Arr[3] : GlobalPref.GetResourceValueResx(Arr[3]);
                    }
                    else
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[2]) == null ? "_Yes" : GlobalPref.GetResourceValueResx(Arr[2]);
                        this.btnCancel.Content = GlobalPref.GetResourceValueResx(Arr[3]) == null ? "_No" : GlobalPref.GetResourceValueResx(Arr[3]);
                    }
                    this.btnOk.Tag = enButtons.YES;
                    this.btnCancel.Tag = enButtons.NO;
                    this.btnSend.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (Application.Current != null)
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[2]) == null ? Arr[2] : GlobalPref.GetResourceValueResx(Arr[2]);
                        this.btnCancel.Content = GlobalPref.GetResourceValueResx(Arr[3]) == null ? Arr[3] : GlobalPref.GetResourceValueResx(Arr[3]);
                        this.btnSend.Content = GlobalPref.GetResourceValueResx(Arr[1]) == null ? Arr[1] : GlobalPref.GetResourceValueResx(Arr[1]);
                    }
                    else
                    {
                        this.btnOk.Content = GlobalPref.GetResourceValueResx(Arr[2]) == null ? "_Yes" : GlobalPref.GetResourceValueResx(Arr[2]);
                        this.btnCancel.Content = GlobalPref.GetResourceValueResx(Arr[3]) == null ? "_No" : GlobalPref.GetResourceValueResx(Arr[3]);
                        this.btnSend.Content = GlobalPref.GetResourceValueResx(Arr[1]) == null ? "_Cancel" : GlobalPref.GetResourceValueResx(Arr[1]);
                    }
                    this.btnOk.Tag = enButtons.YES;
                    this.btnCancel.Tag = enButtons.NO;
                    this.btnSend.Tag = enButtons.CANCEL;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Result is preset to No, so a tag outside the switch still yields No. An untagged button
        /// also sets No but does not start the closing animation, so the window stays open.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            Button b = (Button)sender;
            if (b.Tag != null)
            {
                switch ((enButtons)b.Tag)
                {
                    case enButtons.OK:
                        this.Result = MessageBoxResult.OK;
                        break;
                    case enButtons.CANCEL:
                        this.Result = MessageBoxResult.Cancel;
                        break;
                    case enButtons.DONTSEND:
                        this.Result = MessageBoxResult.Cancel;
                        break;
                    case enButtons.LOG:
                        this.Result = MessageBoxResult.OK;
                        break;
                    case enButtons.NO:
                        this.Result = MessageBoxResult.No;
                        break;
                    case enButtons.SEND:
                        // Result is Yes whatever SendMail returns.
                        SendMail("", "dfdf", "dfdfd", "dfdf");
                        this.Result = MessageBoxResult.Yes;
                        break;
                    case enButtons.YES:
                        this.Result = MessageBoxResult.Yes;
                        break;
                }
                // Close is deferred to the storyboard's Completed event so the closing animation
                // plays first; FindResource throws if FormClose cannot be found.
                Storyboard sb = this.FindResource("FormClose") as Storyboard;
                sb.Completed += new EventHandler(sb_Completed);
                sb.Begin(this);
            }
        }

        /// <summary>
        /// Closing here ends ShowDialog in the caller, which then reads Result.
        /// </summary>
        private void sb_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// DragMove must be called while the left button is down, which this event ensures; it lets
        /// the user move the window by dragging grdMain.
        /// </summary>
        private void grdMain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// When error reporting is off, the window closes at once, with no FormClose animation and
        /// no change to Result. When it is on, exceptions from SendMail are caught and discarded,
        /// and the flag is cleared so that a second click closes.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {

            string szSender = ((Button)sender).Content.ToString();
            if (this.bErrorReporting)
            {
                try
                {
                    SendMail("reports@", "error", "fdfdf", "fd333");
                }
                catch (System.Exception ex)
                {
                    ex.Message.ToString();
                }
                this.bErrorReporting = false;
            }
            else
            {
                this.Close();
            }

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {


        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns true unless the try block throws, in which case it returns false.
        /// </summary>
        public bool SendMail(string to, string subject, string message, string comp)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                ex.Message.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enter maps to OK for OK and OKCancel and to Yes for YesNo and YesNoCancel. Escape maps
        /// to Cancel for OKCancel and to No for YesNo, and leaves Result as it was for OK and
        /// YesNoCancel. Both keys start the closing animation, and any other key returns without
        /// closing. For example, Escape on a YesNoCancel box closes it with Result normally still
        /// None.
        /// </summary>
        private void Main_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.m_MB == MessageBoxButton.OK || this.m_MB == MessageBoxButton.OKCancel)
                {
                    this.Result = MessageBoxResult.OK;
                }
                else if (this.m_MB == MessageBoxButton.YesNo || this.m_MB == MessageBoxButton.YesNoCancel)
                {
                    this.Result = MessageBoxResult.Yes;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (this.m_MB == MessageBoxButton.OKCancel)
                {
                    this.Result = MessageBoxResult.Cancel;
                }
                else if (this.m_MB == MessageBoxButton.YesNo)
                {
                    this.Result = MessageBoxResult.No;
                }
            }
            else
            {
                return;
            }
            Storyboard sb = this.FindResource("FormClose") as Storyboard;
            sb.Completed += new EventHandler(sb_Completed);
            sb.Begin(this);


        }
    }
}
