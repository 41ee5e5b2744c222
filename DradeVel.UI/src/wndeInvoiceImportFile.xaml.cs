/*
 * Lets the user pick a zip archive, unpacks it into a fixed folder at the root of the temp path's
 * drive, reads the first JSON file found there and deserializes it into eInvoiceData. The caller
 * opens the popup and checks bClose after it closes. Only when bClose is true has eInvoiceData
 * been filled from a file whose Version equals eInvVersion. bCancel is set only by the Cancel
 * button, and Escape closes with both flags left false. Every failure shows a message box, and
 * caught exceptions are also appended to the UI log.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.UI;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelsaRixschemaModels = TelsaRix.Schema.Models;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndeInvoiceImportFile.xaml
    /// </summary>
    public partial class wndeInvoiceImportFile : FPopupWindow
    {
        /// <summary>
        /// Result of the import, read by the caller after the window closes; it starts as an empty
        /// object and is replaced by the deserialized file in btnOk_Click.
        /// </summary>
        public TelsaRixschemaModels.EInvoice.eInvoice_Data eInvoiceData = new TelsaRixschemaModels.EInvoice.eInvoice_Data();

        string sGSTIN = string.Empty;
        string sError = string.Empty;
        BL_General objBLGen = new BL_General();
        GSTPreferences objPref = new GSTPreferences();
        BLPreferences objBLPref = new BLPreferences();
        BussinessEntities objBE = new BussinessEntities();

        /// <summary>
        /// Set true only after a successful import, just before Close, so the caller can tell a
        /// loaded eInvoiceData from the default one.
        /// </summary>
        public bool bClose = false;
        public bool bCancel = false;
        /// <summary>
        /// Compared as an exact string against the Version field of the imported JSON, so a value
        /// such as "1.10" or " 1.1" is rejected.
        /// </summary>
        string eInvVersion = "1.1";

        public wndeInvoiceImportFile()
        {
            try
            {
                InitializeComponent();

                // PreviewKeyDown is a tunnelling event, so the window sees Escape before the
                // focused child control handles it.
                PreviewKeyDown += HandleKeys;
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [wndeInvoiceImportFile] wndeInvoiceImportFile() : " + Ex.Message);
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog only filters for zip archives; the chosen path is not opened until OK
                // is pressed.
                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.DefaultExt = @"zip";
                openFileDialog1.Filter = @"zip Files|*.zip";
                openFileDialog1.FileName = "";

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtfilepath.Text = openFileDialog1.FileName;
                    if (string.IsNullOrWhiteSpace(txtfilepath.Text))
                    {
                        FMessageBox.Show("Browse the json file.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndeInvoiceImportFile] btnBrowse_Click : " + Ex.Message.ToString());
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    string sJsonData = string.Empty;
                    string sPath = txtfilepath.Text;

                    // A blank path stops here, before any folder is deleted or created.
                    if (string.IsNullOrWhiteSpace(sPath))
                    {
                        FMessageBox.Show("Browse the json file", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    string tempPath = Path.GetTempPath();
                    string extractPath = tempPath + "GSTeInvExtractJson";
                    // Only the first three characters of the temp path are kept. For a temp path
                    // such as C:\Temp\ that is the drive root, so the folder becomes
                    // C:\GSTeInvExtractJson.
                    extractPath = (tempPath.Substring(0, 3) + "GSTeInvExtractJson");


                    // The whole folder, subfolders included, is removed before each import.
                    // Deletion must come before extraction, because ExtractToDirectory throws when
                    // a target file already exists.
                    if (Directory.Exists(extractPath))
                    {
                        Directory.Delete(extractPath, true);
                    }

                    // A file that is not a valid zip throws here, and the catch block shows and
                    // logs the message.
                    ZipFile.ExtractToDirectory(sPath, extractPath);
                    // From here on sPath names the extracted folder instead of the zip.
                    sPath = extractPath;

                    if (!Directory.Exists(sPath))
                    {
                        FMessageBox.Show("Selected directory not exist.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    DirectoryInfo dirInfo = new DirectoryInfo(sPath);
                    // Only JSON files directly in the folder match, so files in subfolders of the
                    // archive are ignored; when several match, only the first returned is read.
                    FileInfo[] filesInfo = dirInfo.GetFiles("*.json");
                    if (filesInfo != null && filesInfo.Count() > 0)
                    {
                        sPath = sPath + "\\" + filesInfo[0].Name;
                        if (!File.Exists(sPath))
                        {
                            FMessageBox.Show("Selected file not exist.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        else
                        {
                            sJsonData = File.ReadAllText(sPath);
                        }
                    }
                    else
                    {
                        FMessageBox.Show("No json file found in imported zip file.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(sJsonData))
                    {
                        FMessageBox.Show("No data found in imported file.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Malformed JSON throws and is reported by the catch block; a null result, as
                    // from the literal text null, is handled in the else branch below.
                    eInvoiceData = JsonConvert.DeserializeObject<TelsaRixschemaModels.EInvoice.eInvoice_Data>(sJsonData);
                    if (eInvoiceData != null)
                    {
                        if (eInvoiceData.Version != eInvVersion)
                        {
                            FMessageBox.Show("Please import valid e-Invoice json file.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        FMessageBox.Show("Json deserialization failed.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Setting bClose before Close tells the caller to use eInvoiceData, while each
                    // early return above keeps the window open for another try.
                    bClose = true;
                    Close();
                }
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [wndeInvoiceImportFile] btnOk_Click : " + Ex.Message.ToString());
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            bCancel = true;
            Close();
        }

        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) { Close(); }
        }

    }
}
