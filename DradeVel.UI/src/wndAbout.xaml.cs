using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace DradeVel.UI
{
    /// <summary>
    /// The GST module's About window (no part holds it; FWindow opens it for GST menu 116): the
    /// program's name and version, read from this assembly's file version as FWindow reads the
    /// version it checks.
    /// </summary>
    public partial class wndAbout : Window
    {
        public wndAbout()
        {
            InitializeComponent();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            lblProduct.Content = string.IsNullOrEmpty(fileVersionInfo.ProductName) ? Assembly.GetExecutingAssembly().GetName().Name : fileVersionInfo.ProductName;
            lblVersion.Content = "Version " + fileVersionInfo.FileVersion;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
