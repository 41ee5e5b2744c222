/*
 * Lists the purchase rows left unmatched against a GSTR-2B statement for a chosen date range.
 * Browse only stores a file path, and nothing is read until Show runs. Show checks the dates,
 * loads the GST preferences and, when a path is given, parses the JSON file and checks its GSTIN.
 * It then builds the month list and the period object and passes them to BLGSTR2B.GetGSTR2BData.
 * GetUnReconciledData turns that result into the grid rows. Every failure ends with a message box
 * and leaves the grid as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR2B;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-2B unreconciled invoices (no part holds it; FWindow opens it for GST menu 119,
    /// "GSTR2B Unreconciled"): the purchase vouchers dated in the period are reconciled with the
    /// GSTR-2B statement file chosen (JSON, as the GSTR-2B screen's offline file) through
    /// BLGSTR2B.GetGSTR2BData, and the rows left unreconciled are listed
    /// (BLGSTR2B.GetUnReconciledData). Without a file the period's vouchers are read alone and
    /// all are listed as not in GSTR-2B.
    /// </summary>
    public partial class grdMainUnReconsile : Grid
    {
        public grdMainUnReconsile(int[] arrActionId, string sVersion)
        {
            // InitializeComponent must run first, so that the named controls used by both handlers
            // exist.
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Only JSON files are offered. Picking one just fills txtFilePath, and cancelling
            // leaves the old path in place.
            Microsoft.Win32.OpenFileDialog dlgOpen = new Microsoft.Win32.OpenFileDialog();
            dlgOpen.Filter = "JSON files (*.json)|*.json";
            if (dlgOpen.ShowDialog() == true)
            {
                txtFilePath.Text = dlgOpen.FileName;
            }
        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DatePicker.SelectedDate is nullable, so both dates must be set before the range
                // can be used.
                if (dtpFromDate.SelectedDate == null || dtpToDate.SelectedDate == null)
                {
                    FMessageBox.Show("From and To dates are mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Date drops any time part, so the two dates are compared by day only.
                DateTime dtFromDate = dtpFromDate.SelectedDate.Value.Date;
                DateTime dtEndDate = dtpToDate.SelectedDate.Value.Date;
                // Equal dates pass this check and give a one-day range.
                if (dtEndDate < dtFromDate)
                {
                    FMessageBox.Show("From Period should not exceeds To Period", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The cursor object is disposed on every exit from this block, including the early
                // returns and an exception.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // The company id comes from application-wide properties, and the year id is
                    // derived from it. Both feed the preferences lookup and the reconciliation
                    // call.
                    int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    int iYearId = FConvert.GetYearId(iCompId);
                    string sError = string.Empty;
                    GSTPreferences objPref = new BLPreferences().GetPreferencesDetails(iCompId, iYearId, ref sError);
                    // A null preferences object ends the run and shows the error text that the
                    // call returned through sError.
                    if (objPref == null)
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // the statement file: reco type 2 (offline), file type 1 (JSON); none reads the books alone (type 1)
                    int iRecoType = 1, iRecoFileType = 0;
                    GSTR2B_Data objGSTR2B = null;
                    // A blank or whitespace path means no file. The run then keeps reco type 1,
                    // and objGSTR2B stays null.
                    if (!string.IsNullOrWhiteSpace(txtFilePath.Text))
                    {
                        // The whole file is read and deserialized in one step. A missing file or
                        // malformed JSON throws to the catch below, while JSON with no data
                        // section is stopped by the null check.
                        objGSTR2B = JsonConvert.DeserializeObject<GSTR2B_Data>(File.ReadAllText(txtFilePath.Text));
                        if (objGSTR2B == null || objGSTR2B.data == null)
                        {
                            FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // This is an exact, case-sensitive string match against the GSTIN in the
                        // preferences.
                        if (objGSTR2B.data.gstin != objPref.sGSTIN)
                        {
                            FMessageBox.Show("The file provided does not belong to the GSTIN defined in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        iRecoType = 2;
                        iRecoFileType = 1;
                    }

                    // one MMYYYY return period per month of the range, as the GSTR-2B screen's date range gives them
                    List<string> lstReturnPeriod = new List<string>();
                    // The loop starts on the first of the from month, so a mid-month start still
                    // counts its month. For example, a range from mid month 3 to early month 5
                    // gives three entries, for months 3, 4 and 5.
                    for (DateTime dtMonth = new DateTime(dtFromDate.Year, dtFromDate.Month, 1); dtMonth <= dtEndDate; dtMonth = dtMonth.AddMonths(1))
                    {
                        lstReturnPeriod.Add(dtMonth.ToString("MMyyyy"));
                    }
                    int iNew = 0, igstr1a = 0;
                    // iNew and igstr1a can only become 1 when BL_General.bCrDrbodyFlds is set.
                    // Each also needs the from date to fall on or after its own cutoff, and the to
                    // date plays no part in either.
                    if (BL_General.bCrDrbodyFlds)
                    {
                        if (dtFromDate >= new DateTime(2018, 2, 1))
                        {
                            iNew = 1;
                        }
                        if (dtFromDate >= new DateTime(2021, 4, 1))
                        {
                            igstr1a = 1;
                        }
                    }
                    BL_DateTime objBLDt = new BL_DateTime();
                    // Both dates are passed as ints from DateToInt. The returned text goes to
                    // GetGSTR2BData both directly and inside objG2Date.
                    string sSEDates = new BLGSTR1().GetSEDatesUnReconcile(objBLDt.DateToInt(dtFromDate), objBLDt.DateToInt(dtEndDate));
                    // objG2Date carries the range twice: as short date strings in the current
                    // culture and as DateTime values.
                    GSTR2ForPeriod objG2Date = new GSTR2ForPeriod();
                    objG2Date.iCompanyId = iCompId;
                    objG2Date.bForPeriod = true;
                    objG2Date.FromPeriod = dtFromDate.ToShortDateString();
                    objG2Date.dtFromPeriod = dtFromDate;
                    objG2Date.ToPeriod = dtEndDate.ToShortDateString();
                    objG2Date.dtToPeriod = dtEndDate;
                    objG2Date.sForPeriodSEDates = sSEDates;

                    string sExceptions = string.Empty;
                    BLGSTR2B objBLG2B = new BLGSTR2B();
                    // The reco type and file type set above travel with objGSTR2B, which is null
                    // when no file was chosen.
                    G2BITC objReco = objBLG2B.GetGSTR2BData(iCompId, iYearId, iRecoType, iRecoFileType, objPref, "Date Range", string.Empty, lstReturnPeriod, sSEDates,
                        string.Empty, new GSTR1Filter(), iNew, igstr1a, objG2Date, false, objGSTR2B, null, ref sExceptions);
                    // A non-blank Message stops the run before binding, so the grid keeps its
                    // earlier rows.
                    if (!string.IsNullOrWhiteSpace(objReco.Message))
                    {
                        FMessageBox.Show(objReco.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    dgUnReconciled.ItemsSource = objBLG2B.GetUnReconciledData(objReco);
                    // This prompt comes after the grid is filled, so the rows stay visible
                    // whichever answer is chosen.
                    if (!string.IsNullOrWhiteSpace(sExceptions))
                    {
                        if (FMessageBox.Show("Some transactions are not valid. Do you want to check the log? ", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // The sExceptions text is handed to Process.Start as it stands.
                            System.Diagnostics.Process.Start(sExceptions);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from file reading, deserializing and the business calls all land here.
                // Each is shown and also written to the UI log with the method name.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainUnReconsile] btnShow_Click : " + ex.Message);
            }
        }
    }
}
