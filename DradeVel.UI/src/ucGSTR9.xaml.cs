/*
 * Builds the GSTR9 payload from the screen, uploads it through the business layer and handles the
 * grid that shows its PT II section 4 rows. CreateJSON takes the year from the text of fcboYear,
 * fills the object from PrepareJSONData with the GSTIN and filing period, and returns the JSON
 * text from objBLG9. Failures are shown to the user and logged. CreateJSONFile can store that text
 * on disk under the application folder. The two grid handlers set row colours, which rows can be
 * edited and the width of the Cess column.
 */
using System;
using System.Windows.Controls;
using System.IO;
using FControls;
using DradeVel.BL;
using Focus.Common.DataStructs;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for ucGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        #region CreateJSON
        public string CreateJSON(ref string sLogPath, ref string sError)
        {
            string sJson = string.Empty;
            try
            {
                using (OverrideCursor cursor = new OverrideCursor(Cursors.Wait))
                {
                    // The text must hold a '-'; without one, Month[1] throws and the catch below
                    // returns an empty string. For "2023-24", Yr is "24".
                    var Month = fcboYear.Text.Split('-');
                    var Mn = Month[0];
                    var Yr = Month[1];
                    global::TelsaRix.Schema.Models.GSTR9.Save_GSTR9 objRoot = PrepareJSONData();
                    // If no data is prepared, the empty string is returned and sLogPath and sError
                    // keep the values the caller passed in.
                    if (objRoot != null)
                    {
                        objRoot.gstin = sPrefGSTIN;
                        // With Yr "24", fp becomes "0324".
                        objRoot.fp = "03" + Yr;

                        // Both ref outputs are cleared so that only the values from this upload
                        // reach the caller.
                        sError = string.Empty;
                        sLogPath = string.Empty;
                        sJson = objBLG9.UploadGSTR9JsonData(objRoot, ref sLogPath, ref sError);
                    }
                }
            }
            catch (Exception ex)
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                    FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] CreateJSON : " + ex.Message);
            }
            return sJson;
        }

        private bool CreateJSONFile(string sG1Json, string sFileName, string sSCreatTime)
        {
            try
            {
                // Blank JSON writes nothing but still returns true.
                if (!string.IsNullOrWhiteSpace(sG1Json))
                {
                   
                    string sDestinationPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR9 Upload";

                    if (!Directory.Exists(sDestinationPath))
                        Directory.CreateDirectory(sDestinationPath);

                    sDestinationPath += @"\GSTR9 Json";

                    if (!Directory.Exists(sDestinationPath))
                        Directory.CreateDirectory(sDestinationPath);

                    // The path ends as BaseDirectory\GSTR9 Upload\GSTR9 Json\<sSCreatTime>, and
                    // each missing level is created in turn.
                    sDestinationPath = sDestinationPath + "\\" + sSCreatTime;

                    if (!Directory.Exists(sDestinationPath))
                        Directory.CreateDirectory(sDestinationPath);

                    // StreamWriter overwrites any file of the same name.
                    using (StreamWriter sw = new StreamWriter(sDestinationPath + "\\" + sFileName + ".json"))
                    {
                        sw.WriteLine(sG1Json);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR9] CreateJSONFile : " + ex.Message);
                return false;
            }
            return true;
        }

        #endregion
              
        private void dgPTII4_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                Color colorRed = Color.FromArgb(255, 252, 214, 122);
                Color colorGreen = Color.FromArgb(255, 166, 166, 166);
                Color clDisabled = Color.FromArgb(255, 173, 216, 230);
                // Colour and editability depend only on the row's position, not its data.
                int Rindex = e.Row.GetIndex();

                if (Rindex == 7 || Rindex == 12 || Rindex == 13)
                {
                    e.Row.Background = new SolidColorBrush(clDisabled);
                }
                else if (Rindex == 10 || Rindex == 11)
                {
                    e.Row.Background = new SolidColorBrush(colorRed);
                }
                else
                {
                    // WPF can reuse row containers, so clearing the brush keeps a row from showing
                    // the colour of an earlier index.
                    e.Row.ClearValue(Control.BackgroundProperty);
                }

                // Only rows 10, 11 and those from 14 on can be edited.
                if (Rindex == 0 || Rindex == 1 || Rindex == 2 || Rindex == 3 || Rindex == 4 || Rindex == 5 || Rindex == 6 || Rindex == 7 || Rindex == 8 || Rindex == 9 || Rindex == 12 || Rindex == 13)
                {
                    e.Row.IsEnabled = false;
                }
                else
                {
                    e.Row.IsEnabled = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void dgPTII4_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column.Header.ToString() == "Cess")
            {
                // A star width lets Cess take the remaining width of the grid.
                e.Column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
        }
    }
}
