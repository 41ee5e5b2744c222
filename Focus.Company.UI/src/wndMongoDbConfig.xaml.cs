/*
 * Edits a MongoConn in a dialog. The caller may set MongoCon before showing it, and Window_Loaded
 * copies its fields into the boxes. OK writes the values back into that same object and closes
 * with DialogResult true.
 */
using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// Shows the MongoDB connection (MongoCon) for editing; OK takes the values back into it.
    /// </summary>
    public partial class wndMongoDbConfig : Window
    {
        public wndMongoDbConfig()
        {
            InitializeComponent();
        }

        public MongoConn MongoCon { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With no object from the caller an empty one is made, so the box filling below and
            // btnOk_Click always have a MongoConn to use.
            if (MongoCon == null)
                MongoCon = new MongoConn();
            txtServerName.Text = MongoCon.ServerName;
            txtPortNo.Text = MongoCon.PortNo;
            txtUserName.Text = MongoCon.DomainUserName;
            txtPassword.Password = MongoCon.Password ?? string.Empty;
            txtDbPath.Text = MongoCon.MongoDbPath;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            MongoCon.ServerName = txtServerName.Text.Trim();
            MongoCon.PortNo = txtPortNo.Text.Trim();
            MongoCon.DomainUserName = txtUserName.Text.Trim();
            // Only the password is kept untrimmed, so leading or trailing spaces stay part of it.
            MongoCon.Password = txtPassword.Password;
            MongoCon.MongoDbPath = txtDbPath.Text.Trim();
            DialogResult = true;
        }
    }
}
