/*
 * Window with a progress bar set to a 0–100 range starting at 0, whose header shows "Focus "
 * followed by the application version once loaded; on load it also calls downloadCompressedFile.
 */
using DradeVel.BL;
using System.Windows;
using System.Windows.Controls;





namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndDownloader.xaml
    /// </summary>
    public partial class wndDownloader : Window
    {
        string sError = string.Empty;
        ClsDradeVel oClsDradeVel = new ClsDradeVel();

        public wndDownloader()
        {
            InitializeComponent();

            // Two Loaded handlers are attached; WPF runs them in subscription order, so the header
            // is set before downloadCompressedFile is called.
            Loaded += (Sender, args) => lblHeader.Content = "Focus " + oClsDradeVel.GetVersionOfApplication();
            pb.Visibility = Visibility.Visible;
            pb.Minimum = 0;
            pb.Maximum = 100;
            pb.Value = 0;
            this.Loaded += new RoutedEventHandler(wndDownloader_Loaded);
        }

        void wndDownloader_Loaded(object sender, RoutedEventArgs e)
        {
            downloadCompressedFile();
        }
        
        public void downloadCompressedFile()
        {
        }
        
        public delegate void DownloadDelegator(string sDectination);
    }
}
