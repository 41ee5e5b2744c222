/*
 * Popup that shows a message and then calls Dwonload_FileFromSFTP on the helper with the path and
 * file name given to the constructor.
 */
using DradeVel.BL;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndCommanPopup.xaml
    /// </summary>
    public partial class wndCommanPopup : Window
    {
        string sMsg = string.Empty;
        string sPath = string.Empty;
        string sFilename = string.Empty;
        private ClsHelpers objClsHelpers = new ClsHelpers();
        public wndCommanPopup(string Msg, string FilePath, string FileName)
        {
            InitializeComponent();
            this.sMsg = Msg;
            this.sPath = FilePath;
            this.sFilename = FileName;
            this.Loaded += new RoutedEventHandler(wndPopup_Loaded);
        }

        private void wndPopup_Loaded(object sender, RoutedEventArgs e)
        {
            txtmsg.Text = sMsg;
            // ContextIdle priority queues the call after pending layout and render work, so the
            // message text is drawn first. The call still runs on the UI thread, so the window
            // does not respond until it returns.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => objClsHelpers.Dwonload_FileFromSFTP(sPath, sFilename)));
        }
    }
}
