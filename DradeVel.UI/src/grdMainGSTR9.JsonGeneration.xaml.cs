/*
 * Writes the GSTR9 JSON text built by CreateJSON to a timestamped file, optionally records a
 * tracking entry for the outcome, and reports the result to the user. GenerateJSON shares the
 * sError field with CreateJSON, which fills it by reference, and the failure tracking call passes
 * that text on. Any exception ends in an error box and a log line. A separate helper releases a
 * COM reference repeatedly until its count reaches zero.
 */
#region Namespaces

using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

#endregion Namespaces

namespace DradeVel.UI
{
    public partial class grdMainGSTR9: Grid
    {
        #region Class Variable

        /// <summary>
        /// Marshal.ReleaseComObject returns the remaining reference count, so the loop keeps
        /// calling it until the count reaches zero; any exception, such as passing a non-COM
        /// object, is ignored.
        /// </summary>
        public void ReleaseComObject(Object reference)
        {
            try
            {
                while (Marshal.ReleaseComObject(reference) > 0) ;
            }
            catch { }
        }
        #endregion Class Variable
        public void GenerateJSON()
        {
            try
            {
                // Disables the JSON button while generation runs.
                RBTabGSTR9.DisableButton("btnJSON");
                using (new OverrideCursor(System.Windows.Input.Cursors.Wait))
                {
                    // Turns the year text into a file-name fragment, e.g. "2023 - 2024" becomes
                    // "2023___2024".
                    string sPeriod = fcboYear.Text.Replace(" ", "_").Replace("-", "_");
                    sError = string.Empty;
                    string sJSONFileName = string.Empty;
                    // An empty or whitespace result is treated as failure, and only the tracking
                    // branch below handles it.
                    string sJSON = CreateJSON(ref sJSONFileName, ref sError);
                    if (!string.IsNullOrWhiteSpace(sJSON))
                    {
                        // Output goes to "GSTR9 Upload\Json" under the application base directory,
                        // and each level is created if it is missing.
                        string sGSTR1Dir = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR9 Upload";
                        if (!Directory.Exists(sGSTR1Dir))
                        {
                            Directory.CreateDirectory(sGSTR1Dir);
                        }
                        sGSTR1Dir += "\\Json";
                        if (!Directory.Exists(sGSTR1Dir))
                        {
                            Directory.CreateDirectory(sGSTR1Dir);
                        }
                        // The name combines period, GSTIN and the current HHmmss time, so runs
                        // within the same second share a name.
                        string sJSONFile = sGSTR1Dir + "\\" + sPeriod + "_" + sPrefGSTIN + "_R9_Output_JSON_" + DateTime.Now.ToString("HHmmss");
                        using (StreamWriter sw = new StreamWriter(sJSONFile + ".json"))
                        {
                            sw.WriteLine(sJSON);
                        }
                        if (GSTNConstants.JSONTrackingEnable == true)
                        {
                            // With all spaces removed, "2023 - 2024" splits into "2023" and
                            // "2024", giving ReturnPeriod "032024".
                            var stringParts = fcboYear.Text.Trim().Replace(" ", "").Replace(" ", "").Split('-');
                            if (stringParts.Length == 2)
                            {
                                string ReturnPeriod = "03" + stringParts[1];
                                string ACCOUNT_ID = objBLGen.GETFocus_CDID(false).ToString();
                                // The success call passes 0 and an empty message, while the
                                // failure call below passes 1 and the sError text.
                                int Err = new BL_General().SaveJsonGenerationTracking(ReturnPeriod, objPref.iCompanyId, sPrefGSTIN, sLegalNameCompanyName, 9, 5, ACCOUNT_ID, 0, 0, foptMultyEntiyTag.SelectedID, "", GSTVersion, 0, ref sError);
                            }
                        }

                        FMessageBox.Show("Json file created successfully [" + $"{sJSONFile + ".json"}].", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);


                    }
                    else
                    {
                        if (GSTNConstants.JSONTrackingEnable == true)
                        {
                            var stringParts = fcboYear.Text.Trim().Replace(" ", "").Replace(" ", "").Split('-');
                            if (stringParts.Length == 2)
                            {
                                string ReturnPeriod = "03" + stringParts[1];
                                string ACCOUNT_ID = objBLGen.GETFocus_CDID(false).ToString();
                                int Err = new BL_General().SaveJsonGenerationTracking(ReturnPeriod, objPref.iCompanyId, sPrefGSTIN, sLegalNameCompanyName, 9, 5, ACCOUNT_ID, 1, 0, foptMultyEntiyTag.SelectedID, sError, GSTVersion, 0, ref sError);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Shows a normal arrow cursor while the error box is open.
                using (new OverrideCursor(System.Windows.Input.Cursors.Arrow))
                {
                    FMessageBox.Show(e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Appends a timestamped line to Focus8GSTUI.log.
                global::Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] GenerateJSON : " + e.Message);
            }
        }
    }
}
