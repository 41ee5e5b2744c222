using System.Windows;

namespace Focus.Company.UI
{
    /// <summary>
    /// The program's start (App's StartupUri): signs in through the login window (user, company,
    /// product registration); on success the main window takes over, otherwise the program ends.
    /// </summary>
    public partial class wndLogin : Window
    {
        public wndLogin()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Hide();
            wndNewLogin objLogin = new wndNewLogin();
            if (objLogin.ShowDialog() == true)
            {
                new wndMain().Show();
                Close();
            }
            else
                Application.Current.Shutdown();
        }
    }
}
