/*
 * Preview of generated return data held in five DataTables: HSN-wise, B2B, B2BA, nil-rated and
 * documents issued. The constructor binds four of them to grids; B2BA has no grid, and the bool
 * argument is not used. The Excel button asks for a .xls path and writes each non-null table to
 * its own sheet in that file.
 */
using DradeVel.DataStructs;
using Microsoft.Win32;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndGeneratedPreview.xaml
    /// </summary>
    public partial class wndGeneratedPreview : Window
    {
        DataTable oDtHSNWise = new DataTable();
        DataTable oDtB2B = new DataTable();
        DataTable oDtB2BA = new DataTable();
        DataTable oDtNilRated = new DataTable();
        DataTable oDtDocumentIssued = new DataTable();

        /// <summary>
        /// These fields receive the same DataTable references as the ones above, not copies, so a
        /// change made through either set shows in both and in the bound grids.
        /// </summary>
        DataTable oDtHSNWiseD = new DataTable();
        DataTable oDtB2BD = new DataTable();
        DataTable oDtB2BAD = new DataTable();
        DataTable oDtNilRatedD = new DataTable();
        DataTable oDtDocumentIssuedD = new DataTable();

        public wndGeneratedPreview(bool val, DataTable dtHSNWise, DataTable dtB2B, DataTable dtB2BA, DataTable dtNilRated, DataTable dtDocumentIssued)
        {
            InitializeComponent();

            oDtHSNWise = dtHSNWise;
            oDtB2B = dtB2B;
            oDtB2BA = dtB2BA;
            oDtNilRated = dtNilRated;
            oDtDocumentIssued = dtDocumentIssued;

            oDtHSNWiseD = dtHSNWise;
            oDtB2BD = dtB2B;
            oDtB2BAD = dtB2BA;
            oDtNilRatedD = dtNilRated;
            oDtDocumentIssuedD = dtDocumentIssued;

            // A null table leaves its grid unbound. A non-null table is shown through a DataView
            // over the same table, so later row changes in the table appear in the grid.
            if (dtHSNWise != null)
            {
                dgHSNWise.ItemsSource = null;
                dgHSNWise.ItemsSource = dtHSNWise.AsDataView();
            }
            else
            {
                dgHSNWise.ItemsSource = null;
            }
            if (dtB2B != null)
            {
                dgB2B.ItemsSource = null;
                dgB2B.ItemsSource = dtB2B.AsDataView();                
            }
            else
            {
                dgB2B.ItemsSource = null;
            }
            if (dtDocumentIssued != null)
            {
                dgDocumentIssued.ItemsSource = null;
                dgDocumentIssued.ItemsSource = dtDocumentIssued.AsDataView();
            }
            else
            {
                dgDocumentIssued.ItemsSource = null;
            }
            if (dtNilRated != null)
            {
                dgExempted.ItemsSource = null;
                dgExempted.ItemsSource = dtNilRated.AsDataView();
            }
            else
            {
                dgExempted.ItemsSource = null;
            }
        }

        private void btnExcelBtoB_Click(object sender, RoutedEventArgs e)
        {
            // The suggested name carries today's date in dd-MMM-yyyy form between "GSTR1_B2B_" and
            // ".xls".
            string excelName = "GSTR1_B2B_" + DateTime.Now.ToString("dd-MMM-yyyy") + ".xls";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try
            {
                // Setting the Filter of SaveDialog
                saveFileDialog.Filter = "Excel Files|*.xls";
                saveFileDialog.AddExtension = true;
                saveFileDialog.FileName = excelName;
                // Show the dialog and result will be true if the user clicked OK
                saveFileDialog.InitialDirectory = GstCommon_Methods.sExcelsFile_Path;
                // ShowDialog returns a nullable bool; Convert.ToBoolean turns null into false, so
                // only an explicit OK continues.
                bool sResult = Convert.ToBoolean(saveFileDialog.ShowDialog());

                if (sResult)
                {
                    // Export happens only if at least one table has rows; once it does, every
                    // non-null table is written, including empty ones.
                    if ((oDtHSNWise != null && oDtHSNWise.Rows.Count != 0) || (oDtB2B != null && oDtB2B.Rows.Count != 0) || (oDtB2BA != null && oDtB2BA.Rows.Count != 0) || (oDtNilRated != null && oDtNilRated.Rows.Count != 0) || (oDtDocumentIssued != null && oDtDocumentIssued.Rows.Count != 0))
                    {
                        if (oDtB2B != null)
                        {
                            // Sheets go into the same file in the order B2B, B2BA, DOC_ISSUE,
                            // NIL_SUP, HSN. Only the B2B call passes true, so if oDtB2B is null,
                            // no call passes true.
                            GstCommon_Methods._excelOperations.ExportDataTableIntoExcel(oDtB2B, saveFileDialog.FileName, "B2B", true, 0, 0);
                        }
                        if (oDtB2BA != null)
                        {
                            GstCommon_Methods._excelOperations.ExportDataTableIntoExcel(oDtB2BA, saveFileDialog.FileName, "B2BA", false, 0, 0);
                        }
                        if (oDtDocumentIssued != null)
                        {
                            GstCommon_Methods._excelOperations.ExportDataTableIntoExcel(oDtDocumentIssued, saveFileDialog.FileName, "DOC_ISSUE", false, 0, 0);
                        }
                        if (oDtNilRated != null)
                        {
                            GstCommon_Methods._excelOperations.ExportDataTableIntoExcel(oDtNilRated, saveFileDialog.FileName, "NIL_SUP", false, 0, 0);
                        }
                        if (oDtHSNWise != null)
                        {
                            GstCommon_Methods._excelOperations.ExportDataTableIntoExcel(oDtHSNWise, saveFileDialog.FileName, "HSN", false, 0, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the dialog or the export is shown as a message box instead of
                // propagating to the caller.
                FControls.FMessageBox.Show(ex.Message, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
