/*
 * Writes the current return data to a JSON file and reports whether that worked. The export folder
 * sits under the application's base directory, and the type-of-return combo index picks both the
 * subfolder and which objNGR generator gets the data. The file name is built from the return
 * period, the current time and sGSTIN. The user is told the outcome in a message box. An exception
 * is shown and logged, and the method then returns false.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdNewGSTReturns.xaml
    /// </summary>
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Export to Json - fetch data from DGV and export in json format
        /// </summary>
        private bool ExportToJson()
        {
            try
            {
                bool bGenerated = false;
                string sFile = string.Empty;

                // The base folder is created on first use; the nested subfolder is created
                // separately below.
                string sFolderPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "New GSTReturns Upload";
                if (!System.IO.Directory.Exists(sFolderPath))
                {
                    System.IO.Directory.CreateDirectory(sFolderPath);
                }
                // Only index 0, 1, 2 or 9 adds a subfolder; any other index leaves the file
                // directly in the base folder.
                if (cmbTypeofReturn.SelectedIndex == 0)
                {
                    sFolderPath = sFolderPath + @"\NormalRET1 Json";
                }
                else if (cmbTypeofReturn.SelectedIndex == 1)
                {
                    sFolderPath = sFolderPath + @"\Anx1 Json";
                }
                else if (cmbTypeofReturn.SelectedIndex == 2)
                {
                    sFolderPath = sFolderPath + @"\Anx2 Json";
                }
                else if (cmbTypeofReturn.SelectedIndex == 9)
                {
                    sFolderPath = sFolderPath + @"\NormalPMT Json";
                }

                // This second check is needed because the subfolder path is only known after the
                // base folder was ensured.
                if (!System.IO.Directory.Exists(sFolderPath))
                {
                    System.IO.Directory.CreateDirectory(sFolderPath);
                }
                // The time part has second resolution, so an export at 14:05:09 inserts "_140509_"
                // between the period and the GSTIN, and two exports in the same second produce the
                // same name.
                sFile = sFolderPath + @"\" + _Statuatoryreturns.sMonthQuarterFY + "_" + System.DateTime.Now.ToString("HHmmss") + "_" + sGSTIN + ".json";

                if (cmbTypeofReturn.SelectedIndex == 0)
                {
                    bGenerated = this.objNGR.GenerateJsonForNormalRET(this.objNormalFormData, sGSTIN, sFile, _Statuatoryreturns.sRetPrd);
                }
                else if (cmbTypeofReturn.SelectedIndex == 9)
                {
                    bGenerated = this.objNGR.GenerateJsonForNormalPMT(_lstNormalPMT, sGSTIN, sFile, _Statuatoryreturns.sRetPrd);
                }
                else
                {
                    // Only this branch checks for empty data; every index other than 0 and 9 goes
                    // to the Anx1 generator, with the index passed on to it.
                    if (lstTableSummary.Count() > 0)
                    {
                        bGenerated = this.objNGR.GenerateJsonForAnx1(sComapnyName, lstTableSummary, cmbTypeofReturn.SelectedIndex, iPrefPOSCode, sGSTIN, sFile, _Statuatoryreturns.sRetPrd);
                    }
                    else
                    {
                        FMessageBox.Show("No data found to export", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        // Returns without showing the failure message below.
                        return false;
                    }
                }
                if (bGenerated)
                {
                    FMessageBox.Show("JSON generated successfully(" + sFile + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    FMessageBox.Show("Exporting failed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                return bGenerated;
            }
            catch (Exception ex)
            {
                // Any exception shows its message, is logged with a timestamp and counts as not
                // generated.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdNewGSTReturns] ExportToExcel : " + ex.Message.ToString());
                return false;
            }
        }
    }
}
