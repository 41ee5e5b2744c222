/*
 * Shows a list of errors, taken from the window's DataContext as an ErrorInfo, split into one tab
 * per error type, and can save that list to a file. On load, Window_Loaded filters the errors by
 * ErrorType into arrays. Each array is bound to its own grid, and the count goes into that tab's
 * header. Tabs with no errors are hidden. btnSaveLog_Click serializes the same ErrorInfo to XML at
 * a path the user picks, then closes the window.
 */
using Focus.Company.DataStructs;
using System;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using GlobalPref = Focus.Conn.GlobalPref;
namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for wndErrorInfo.xaml
    /// </summary>
    public partial class wndErrorInfo : FControls.FPopupWindow
    {
        public wndErrorInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless DataContext holds an ErrorInfo whose Errors array has at least one
        /// entry. All grids and tabs are filled in this handler, so the DataContext must be
        /// assigned before the window loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
                return;
            var Errorlist = this.DataContext as ErrorInfo;
            if (Errorlist.Errors == null)
                return;
            if (Errorlist.Errors.Length == 0)
                return;
            int i = 0;
            // Every error type below follows the same steps. Filter Errors by Type, bind the
            // result to that type's grid and build the header from a label plus the count. Hide
            // the tab when the count is zero.
            var Tables = Errorlist.Errors.Where(p => p.Type == ErrorType.Table).ToArray();
            // Turning off auto-generation means the grid shows only the columns declared in the
            // XAML, not every public property of the error items.
            dgvTables.AutoGenerateColumns = false;
            dgvTables.ItemsSource = Tables;
            // For example, with three table errors the header reads the localized "lbTables" text
            // followed by " ( 3 )".
            tiTables.Header = GlobalPref.GetResourceValueResx("lbTables") + " ( " + Tables.Length + " )";
            tiTables.Visibility = Tables.Length == 0 ? Visibility.Collapsed : Visibility.Visible;

            var Procedures = Errorlist.Errors.Where(p => p.Type == ErrorType.Procedure).ToArray();
            dgvProdecures.AutoGenerateColumns = false;
            dgvProdecures.ItemsSource = Procedures;
            tiProcedures.Header = GlobalPref.GetResourceValueResx("lbProcedures") + " ( " + Procedures.Length + " )";
            tiProcedures.Visibility = Procedures.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            i = Procedures.Length == 0 ? 0 : 1;

            var Views = Errorlist.Errors.Where(p => p.Type == ErrorType.View).ToArray();
            dgvViews.AutoGenerateColumns = false;
            dgvViews.ItemsSource = Views;
            tiViews.Header = GlobalPref.GetResourceValueResx("lbViews") + " ( " + (Views == null ? 0 : Views.Length) + " )";
            tiViews.Visibility = Views.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            i = Views.Length == 0 ? 0 : 2;



            var Functions = Errorlist.Errors.Where(p => p.Type == ErrorType.Function).ToArray();
            dgvFunctions.AutoGenerateColumns = false;
            dgvFunctions.ItemsSource = Functions;
            tiFunctions.Header = GlobalPref.GetResourceValueResx("lbFunctions") + " ( " + (Functions == null ? 0 : Functions.Length) + " )";
            tiFunctions.Visibility = Functions.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            i = Views.Length == 0 ? 0 : 3;

            var Alter = Errorlist.Errors.Where(p => p.Type == ErrorType.Alter).ToArray();
            dgvAlters.AutoGenerateColumns = false;
            dgvAlters.ItemsSource = Alter;
            tiAlters.Header = GlobalPref.GetResourceValueResx("lbAlters") + " ( " + (Alter == null ? 0 : Alter.Length) + " )";
            tiAlters.Visibility = Alter.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            i = Views.Length == 0 ? 0 : 4;
            var Other = Errorlist.Errors.Where(p => p.Type == ErrorType.Other).ToArray();
            dgvOther.AutoGenerateColumns = false;
            dgvOther.ItemsSource = Other;
            tiOther.Header = GlobalPref.GetResourceValueResx("lbOthererror") + " ( " + (Other == null ? 0 : Other.Length) + " )";
            tiOther.Visibility = Other.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            i = Other.Length == 0 ? 0 : 5;
            tabControl1.SelectedIndex = i;



            // Unlike the other tabs, the trigger header text is a fixed English string rather than
            // a resource lookup.
            var trigger = Errorlist.Errors.Where(p => p.Type == ErrorType.Trigger).ToArray();
            dgvTrigger.AutoGenerateColumns = false;
            dgvTrigger.ItemsSource = trigger;
            titrigger.Header = "Trigger " + " ( " + (trigger == null ? 0 : trigger.Length) + " )";
            titrigger.Visibility = trigger.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            i = trigger.Length == 0 ? 0 : 6;
            // This last assignment sets the tab that ends up selected. It is index 6 if any
            // trigger error exists, otherwise index 0.
            tabControl1.SelectedIndex = i;

        }

        /// <summary>
        /// Closes the window without saving anything.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Asks the user for a target file and writes the whole ErrorInfo from DataContext there as
        /// XML. It confirms or reports the outcome in a message box.
        /// </summary>
        private void btnSaveLog_Click(object sender, RoutedEventArgs e)
        {

            // The serializer is built for ErrorInfo, so it writes that object and its Errors array
            // as an XML document.
            XmlSerializer x = new XmlSerializer(typeof(ErrorInfo));
            System.Windows.Forms.SaveFileDialog SelectDialog = new SaveFileDialog();
            SelectDialog.DefaultExt = "txt";
            // Only .txt is offered, and AddExtension appends ".txt" when the user types a name
            // without an extension, even though the content is XML.
            SelectDialog.Filter = "txt (*.txt)|*.txt";
            SelectDialog.AddExtension = true;

            // RestoreDirectory resets the process working directory after the dialog closes, so
            // the next InitialDirectory taken from CurrentDirectory stays the same.
            SelectDialog.RestoreDirectory = true;
            SelectDialog.Title = GlobalPref.GetResourceValueResx("lbSavingErrorLog");
            SelectDialog.InitialDirectory = Environment.CurrentDirectory;
            if (SelectDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // StreamWriter with a path creates the file or overwrites an existing one.
                    StreamWriter sw = new StreamWriter(SelectDialog.FileName);
                    x.Serialize(sw, this.DataContext as ErrorInfo);
                    sw.Close();

                    FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgLogSaved"), GlobalPref.GetResourceValueResx("msgheadingCompany"),
                                                            MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // Any exception from opening, serializing or closing the file is shown as an
                    // error message instead of propagating.
                    FControls.FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgheadingCompany"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // The dialog is a Windows Forms component, so it is disposed explicitly once it has
            // been used.
            SelectDialog.Dispose(); SelectDialog = null;

            // The window closes after a successful save, a failed save and a cancelled dialog
            // alike.
            this.Close();
        }
    }
}
