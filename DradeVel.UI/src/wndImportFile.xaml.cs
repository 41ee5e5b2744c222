/*
 * Lets the user pick a zip file, extracts it to a fixed folder and reads the first JSON file
 * found. When opened with calling code 0, it deserializes that JSON into a GSTR2_Total that must
 * match the GSTIN and fp given to the constructor. The caller reads the outcome from public fields
 * after the window closes: bClose is true only after a successful OK, bCancel only after Cancel,
 * and G2OfflineModel holds the result. Escape closes the window with both flags false, and errors
 * are shown in a message box and logged.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR2;
using FControls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndImportFile.xaml
    /// </summary>
    /// 
    public partial class wndImportFile : FControls.FPopupWindow
    {

        /// <summary>
        /// Replaced with a fresh empty model on every OK click; it is filled from the JSON only
        /// when iCallingFrom is 0, so for other callers it stays empty.
        /// </summary>
        public GSTR2_Total G2OfflineModel = null;

        string sFocfp = string.Empty;
        string sGSTIN = string.Empty;
        string sError = string.Empty;
        BL_General objBLGen = new BL_General();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();
        public bool bClose = false;
        public bool bCancel = false;
        /// <summary>
        /// Caller code that decides whether OK validates the file; only 0 triggers deserialization
        /// and the GSTIN and period checks.
        /// </summary>
        int iCallingFrom = -1;

        /// <summary>
        /// GSTIN and sSelfp are kept so they can be compared with the gstin and fp of the imported
        /// JSON.
        /// </summary>
        public wndImportFile(string sversion, string GSTIN, string sSelfp, int _iCallingFrom)
        {
            try
            {
                InitializeComponent();

                sFocfp = sSelfp;
                sGSTIN = GSTIN;
                iCallingFrom = _iCallingFrom;

                // Escape closes the window without setting bClose or bCancel.
                this.PreviewKeyDown += new KeyEventHandler(HandleKeys);
            }
            catch (Exception exp)
            {
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndImportFile] wndImportFile() : " + exp.Message);
            }
        }

        #region "Events & Functions"
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the Windows Forms file dialog, limited to .zip files; the chosen path only
                // goes into txtfilepath, and nothing is read until OK is clicked.
                System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
                fd.DefaultExt = "zip";
                fd.Filter = "zip Files|*.zip";
                fd.FileName = "";
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtfilepath.Text = fd.FileName;
                    if (string.IsNullOrWhiteSpace(txtfilepath.Text))
                    {
                        FMessageBox.Show("Browse the json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            }
            catch (Exception exp)
            {
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndImportFile] btnBrowse_Click : " + exp.Message);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor covers the whole import and is released by the using block, even
                // on an early return or an exception.
                using (new OverrideCursor(Cursors.Wait))
                {
                    G2OfflineModel = new GSTR2_Total();

                    string sJsonPath = string.Empty;

                    string zipFilePath = txtfilepath.Text;
                    if (string.IsNullOrWhiteSpace(zipFilePath))
                    {
                        FMessageBox.Show("Browse the json file", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    string destinationPathBackup = string.Empty;
                    string tempPath = Path.GetTempPath();
                    destinationPathBackup = tempPath + "GSTExtractJson";
                    // The folder sits at the root of the temp path's drive: the first three
                    // characters of a temp path such as "C:\Temp\" are "C:\", which gives
                    // "C:\GSTExtractJson".
                    destinationPathBackup = tempPath.Substring(0, 3) + "GSTExtractJson";
                    if (Directory.Exists(destinationPathBackup))
                    {
                        // Files left from an earlier import are deleted first, since
                        // ExtractToDirectory throws when an entry would overwrite an existing
                        // file; only top-level files are removed, not subfolders.
                        Array.ForEach(Directory.GetFiles(destinationPathBackup), File.Delete);
                    }
                    ZipFile.ExtractToDirectory(zipFilePath, destinationPathBackup);
                    sJsonPath = destinationPathBackup;
                    if (!Directory.Exists(sJsonPath))
                    {
                        FMessageBox.Show("Selected directory not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    DirectoryInfo d = new DirectoryInfo(sJsonPath);
                    // Only the top level of the extracted folder is searched, and if there are
                    // several .json files the first one returned is used.
                    FileInfo[] files = d.GetFiles("*.json");
                    if (files != null && files.Count() > 0)
                    {
                        sJsonPath = sJsonPath + "\\" + files[0].Name;
                        if (!File.Exists(sJsonPath))
                        {
                            FMessageBox.Show("Selected file not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // From here on, sJsonPath holds the file's text, not a path.
                        sJsonPath = File.ReadAllText(sJsonPath);
                    }
                    else
                    {
                        FMessageBox.Show("No json file found in imported zip file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(sJsonPath))
                    {
                        FMessageBox.Show("No data found in imported file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Any value other than 0 skips deserialization and both checks, and accepts
                    // the file as soon as its text is non-empty.
                    if (iCallingFrom == 0)
                    {
                        G2OfflineModel = JsonConvert.DeserializeObject<GSTR2_Total>(sJsonPath);
                        // The GSTIN is checked before the period, so a file for the wrong GSTIN
                        // reports that error first; either failure leaves the window open with
                        // bClose false.
                        if (G2OfflineModel.gstin != sGSTIN)
                        {
                            FMessageBox.Show("Please download JSON file of the GSTIN defined in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (G2OfflineModel.fp != sFocfp)
                        {
                            FMessageBox.Show("Please download JSON file of the selected month in GSTR2A.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }

                    // bClose marks a successful import for the caller, which reads it after the
                    // window closes.
                    bClose = true;
                    this.Close();
                }
            }
            catch (Exception exp)
            {
                FMessageBox.Show(exp.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndImportFile] btnOk_Click : " + exp.Message);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // bCancel lets the caller tell an explicit Cancel apart from closing with Escape.
            bCancel = true;
            this.Close();
        }
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }

        }
        #endregion

    }

}
