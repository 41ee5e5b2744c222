using System.Windows;

namespace FControls
{
    /// <summary>
    /// GlobalPref's missing piece: the main window's status bar (the application property
    /// "StatusBar") that windows report their messages on.
    /// </summary>
    public partial class GlobalPref
    {
        public static FStatusControl StatusBar
        {
            get { return (FStatusControl)Application.Current.Properties["StatusBar"]; }
        }
    }
}
