using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Focus.Common.DataStructs;
using System.IO;
using FControls;
namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndCompanyTemplates.xaml
    /// </summary>
    public partial class wndCompanyTemplates : FPopupWindow
    {
        private System.Windows.Forms.OpenFileDialog DialogSave;

        public wndCompanyTemplates()
        {
            InitializeComponent();

            // The handler is detached while rdoLocal is checked here, so the constructor fills no
            // list; rdoLocal.Checked fires during construction, before Loaded builds the grid
            // columns.
            rdoLocal.Checked -= new RoutedEventHandler(rdoServer_Checked);
          
            this.rdoLocal.IsChecked = true;
            // Reattached after the initial check, so later user clicks on Local reload the local
            // templates.
            rdoLocal.Checked += new RoutedEventHandler(rdoServer_Checked);
            
        }

        /// <summary>
        /// Cancel Click Event Handler
        /// </summary>
        /// <param name="sender">Cancel Button</param>
        /// <param name="e">Cancel Clicked EventArgs"</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog already closes it; the Close
            // call follows as well.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Getting/Setting the Template Name
        /// </summary>
        public string TemplateName
        {
            get;
            set;
        }

        /// <summary>
        /// Getting/Setting the Template File path
        /// </summary>
        public string FilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Occurs when import button is clicked
        /// Selects a template to import the Company
        /// </summary>
        /// <param name="sender">Import Button</param>
        /// <param name="e">Import Button Clicked EventArgs </param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // TemplateName is set only by a list selection, so OK stays blocked until a row has
            // been picked in the current source.
            if (string.IsNullOrEmpty(TemplateName))
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelecttheTemplate"), this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
                DialogResult = true;
            Close();
        }

         /// <summary>
        /// Occurs when listview selection is changed
        /// Selects a company template to import the company
        /// </summary>
        /// <param name="sender">Listview</param>
        /// <param name="e">Selection Changed</param>
        private void lstTemplateList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // AddedItems is empty when the selection is cleared, for example after ItemsSource
                // is replaced; the index then throws and the catch leaves TemplateName and
                // FilePath at their previous values.
                this.TemplateName = (e.AddedItems[0] as IdNamePair).Name;
                // Tag holds the full path for browsed and local items, and the description label
                // shows that same path.
                FilePath = (e.AddedItems[0] as IdNamePair).Tag.ToString();
                string strTypeDesc = FilePath;
                lblCompanyTemplateDesc.Text = strTypeDesc;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Occurs after display of window
        /// </summary>
        /// <param name="sender">this window</param>
        /// <param name="e">Loaded EventArgs</param>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Creating the Columns of the Grid
            refreshGrid();
            CompanyTemplate cbase = new CompanyTemplate();
            if (rdoLocal.IsChecked == true)
                lstTemplateList.ItemsSource = cbase.GetCompanyTemplates();
        }

        /// <summary>
        /// To refresh the grid when local/server radio options selected
        /// </summary>
        private void refreshGrid()
        {
            try
            {
                // Columns are rebuilt from scratch on each call, so repeated calls never stack
                // duplicate columns.
                grdView.Columns.Clear();

                GridViewColumn gvcNo = new GridViewColumn();
                gvcNo.Width = 25;
                gvcNo.Header = "";
                // Returns null when no "ItemTemplate" resource is found, and the first column then
                // renders empty cells.
                DataTemplate template = TryFindResource("ItemTemplate") as DataTemplate;
                gvcNo.CellTemplate = template;
                grdView.Columns.Add(gvcNo);

                 gvcNo = new GridViewColumn();
                gvcNo.Width = 120;
                gvcNo.Header = GlobalPref.GetResourceValueResx("lbTemplateName");
                Binding b = new Binding("Name");
                gvcNo.DisplayMemberBinding = b;
                grdView.Columns.Add(gvcNo);

                gvcNo = new GridViewColumn();
                gvcNo.Width = 200;
                gvcNo.Header = GlobalPref.GetResourceValueResx("lbFilesize");
                // The column headed as file size is bound to Tag, which holds the file path for
                // browsed items.
                Binding b1 = new Binding("Tag");
                gvcNo.DisplayMemberBinding = b1;
                grdView.Columns.Add(gvcNo);
            }
            catch (Exception exc)
            {
                FMessageBox.Show(exc.Message.ToString(), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Occurs when clicking local or server radio button
        /// To get the Local/Server Templates from Focus/server
        /// </summary>
        /// <param name="sender">Local/Server</param>
        /// <param name="e">CHecked</param>
        private void rdoServer_Checked(object sender, RoutedEventArgs e)
        {
            // Tag is "local" or "server" as set in the XAML; any other value falls through the
            // switch and changes nothing.
            string strRdType = (sender as RadioButton).Tag.ToString();

            switch (strRdType)
            {
                case "local":
                    refreshGrid();
                    CompanyTemplate ctn = new CompanyTemplate();
                    lstTemplateList.ItemsSource = ctn.GetCompanyTemplates();
                    break;
                case "server":
                    CompanyTemplate ct = new CompanyTemplate();
                    // The current server list is passed in and the result is stored back, so
                    // whatever that call does with it carries over into the next Server click.
                    m_lstServerTemplates = ct.GetCompanyTemplatesFromServer("ftp://templates.example", "<ftp-user>", "<ftp-password>", "Template", ".ftl", m_lstServerTemplates);
                    // Bound as an array copy, so later changes to m_lstServerTemplates do not
                    // reach the ListView.
                    lstTemplateList.ItemsSource = m_lstServerTemplates.ToArray();
                    break;
            }
        }

        

        /// <summary>
        /// Templates fetched from the server
        /// </summary>
        List<IdNamePair> m_lstServerTemplates = new List<IdNamePair>();

        /// <summary>
        /// Occurs when ...Button Clicked to Browse the Brackup files
        /// Assigns the list to the company template grid
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...Button Clicked</param>
        private void btnBrowsed_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbDialog = null;
            try
            {
                fbDialog = new System.Windows.Forms.FolderBrowserDialog();
                fbDialog.ShowNewFolderButton = false;
                if (fbDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    List<IdNamePair> lstBrowsedTemplates = new List<IdNamePair>();
                    txtFilePath.Text = fbDialog.SelectedPath;
                    // Only the top folder is searched for *.fbak files; an empty folder yields an
                    // empty list, which clears the grid.
                    string[] s1 = Directory.GetFiles(txtFilePath.Text, "*.fbak");
                    for (int i = 0; i < s1.Length; i++)
                    {
                        FileInfo fInfo = new FileInfo(s1[i]);
                        IdNamePair i1 = new IdNamePair
                        {
                            Name = Path.GetFileName(s1[i]),
                            Tag = txtFilePath.Text + @"\" + Path.GetFileName(s1[i])
                        };
                        lstBrowsedTemplates.Add(i1);
                    }
                    lstTemplateList.ItemsSource = lstBrowsedTemplates;

                }
            }
            catch (Exception exc)
            {
                // Errors such as an unreadable folder go to the status bar and leave the list as
                // it was.
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, this.Title, exc.Message);
            }
        }
    }
}
