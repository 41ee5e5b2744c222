/*
 * Edits one database entry in an XML settings file beside the program. Window_Loaded reads the
 * file, or starts an empty DatabaseConfig document, then picks or creates the active Database
 * element. btnOk_Click writes the boxes back into that element and saves the whole document, so
 * other entries survive.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Focus.ServerSetting.UI
{
    /// <summary>
    /// The database configuration window: the connection settings of the active database
    /// (the children of the Database element with Active="1" in XMLFiles/DbConfig.xml beside
    /// the program, as Focus.DatabaseFactory reads them). OK writes them back.
    /// </summary>
    public partial class wndDBConfigration : Window
    {
        /// <summary>
        /// The whole loaded document is kept so that saving rewrites every entry, not only the
        /// edited one.
        /// </summary>
        private XDocument m_objConfig;
        private XElement m_objDatabase;

        public wndDBConfigration()
        {
            InitializeComponent();
        }

        private static string ConfigPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XMLFiles", "DbConfig.xml"); }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_objConfig = File.Exists(ConfigPath) ? XDocument.Load(ConfigPath) : new XDocument(new XElement("DatabaseConfig"));
            // Only an Active attribute exactly equal to 1 matches. When several match, the first
            // in document order wins.
            m_objDatabase = m_objConfig.Root.Elements("Database").FirstOrDefault(p => (string)p.Attribute("Active") == "1");
            if (m_objDatabase == null)
            {
                // The new entry is added to the in-memory document only and reaches disk when OK
                // saves.
                m_objDatabase = new XElement("Database", new XAttribute("Active", "1"), new XAttribute("Type", "SQLServer"));
                m_objConfig.Root.Add(m_objDatabase);
            }
            // Casting a missing element to string gives null, so absent settings show as empty
            // boxes.
            txtDataSource.Text = (string)m_objDatabase.Element("Data_Source") ?? string.Empty;
            txtInitialCatalog.Text = (string)m_objDatabase.Element("Initial_Catalog") ?? string.Empty;
            chkIntegratedSecurity.IsChecked = string.Equals((string)m_objDatabase.Element("Integrated_Security"), "True", StringComparison.OrdinalIgnoreCase);
            txtUserId.Text = (string)m_objDatabase.Element("User_ID") ?? string.Empty;
            txtPassword.Password = (string)m_objDatabase.Element("Password") ?? string.Empty;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_objDatabase.SetElementValue("Data_Source", txtDataSource.Text.Trim());
                m_objDatabase.SetElementValue("Initial_Catalog", txtInitialCatalog.Text.Trim());
                m_objDatabase.SetElementValue("Integrated_Security", chkIntegratedSecurity.IsChecked == true ? "True" : "False");
                // SetElementValue with null removes the element, so with integrated security the
                // user id and password are dropped from the file.
                m_objDatabase.SetElementValue("User_ID", chkIntegratedSecurity.IsChecked == true ? null : txtUserId.Text.Trim());
                m_objDatabase.SetElementValue("Password", chkIntegratedSecurity.IsChecked == true ? null : txtPassword.Password);
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                m_objConfig.Save(ConfigPath);
            }
            catch (Exception ex)
            {
                // On any failure the error is shown and DialogResult stays unset, so the window
                // remains open for another try.
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DialogResult = true;
        }
    }
}
