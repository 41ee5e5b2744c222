using System;
using System.Configuration;
using System.Windows;

namespace Focus.Company.UI
{
    public partial class App
    {
        /// <summary>
        /// Puts the program's settings (the service addresses that Focus.Conn.GlobalPref reads, such
        /// as MasterServer or TransactionServer) into the application properties before the first
        /// window opens, the messages the windows look up, and the program's event channel
        /// (AppEvents) the windows raise their events on.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            foreach (string strKey in ConfigurationManager.AppSettings)
                Properties[strKey] = ConfigurationManager.AppSettings[strKey];
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Focus.Company.UI;component/Messages.xaml", UriKind.Relative) });
            Resources["Resource"] = new ResourceStrings();
            Properties["EventObject"] = new Focus.Common.DataStructs.AppEvents();
            base.OnStartup(e);
        }
    }
}
