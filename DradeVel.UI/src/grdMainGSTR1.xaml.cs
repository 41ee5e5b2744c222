/*
 * Code-behind for the GSTR1 sales screen, held in one part of a WPF Grid class. BindcmbMonth fills
 * cmbMonths with month or quarter periods from the accounting year, and InitializeRibbon builds
 * the toolbar and turns on Reconciliation only when returns credentials exist. FocusValidData then
 * checks the chosen period, tag and GSTIN fields before data is loaded. It stores the results in
 * class fields: sPrefGSTIN, iPrefPlaceofSupply, iMultiTag, sTagMasterIds and sCustFilterQry.
 * ResetSalesMetrics relabels the same count boxes and tabs for reconciliation or sync mode, and
 * btnSummaryExcel_Click exports the checked business types from lstGSTR1DtlSum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
    public partial class grdMainGSTR1 : System.Windows.Controls.Grid
    {
        #region GSTR1Sales
        //GSTR1Sales
        private bool FocusValidData(ref string sSEDates, ref int iEnableCrDrBodyFldsQuery, ref int iAggregateTurnover)
        {
            // Returns true only when every check passes. The ref outputs are written at the
            // wait-cursor block, so any return before it leaves sSEDates and the two ints
            // unchanged. On a false return the shared fields may hold values from a partial run.
            try
            {
                string sMinRegDate = string.Empty;
                string sMaxInvDate = string.Empty;
                string sErr = string.Empty;
                string sTag = string.Empty;
                string sOldGSTIN = string.Empty;

                // This runs before the month check, so even a rejected attempt wipes the previous
                // counts and summary.
                ClearTextBoxes();
                // BindcmbMonth leaves the index at -1 after filling the list, so the user must
                // pick a period here.
                if (cmbMonths.SelectedIndex == -1)
                {
                    FControls.FMessageBox.Show("Month selection is mandatory.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    cmbMonths.Focus();
                    return false;
                }

                // Reset the shared outputs so values from an earlier run can't carry over. A value
                // of -1 means not yet chosen.
                sTagMasterIds = string.Empty;
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;

                // Spaces are stripped from the period text, for example "Jul-Sep 2017" becomes
                // "Jul-Sep2017". The flag is tested below: 1 skips the old-GSTIN lookup, and 0
                // allows the old GSTIN and state to be used.
                iDamanDiuFlag = objBLGen.GetDamanDiuFlag(cmbMonths.Text.Replace(" ", ""));                
                // A tag preference above -1 switches to per-tag GSTIN handling. Otherwise the
                // company-level GSTIN fields in objPref are used.
                if (objPref.iTag > -1)
                {
                    // A null list means the lookup failed, and its message arrives in sTag. An
                    // empty list skips all tag handling and moves on to the field check, with
                    // sPrefGSTIN empty and iPrefPlaceofSupply at -1.
                    List<TagDetails> lstTags = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sTag);
                    if (lstTags != null)
                    {
                        if (lstTags.Count() > 0)
                        {
                            // The first tag's MasterName is used only to word the messages below.
                            string sTagName = lstTags[0].MasterName;
                            string strMultiEnityTagGSTIN = string.Empty;
                            string sStateCode = string.Empty;
                            bool bIsGroup = false;

                            // When the entity-tag picker is enabled, a tag must be selected and it
                            // needs a positive last-year turnover.
                            if (foptMultyEntiyTag.IsEnabled)
                            {
                                if (foptMultyEntiyTag.SelectedID <= 0)
                                {
                                    FControls.FMessageBox.Show(sTagName + " selection is mandatory.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }
                                decimal fAggregateTurnOverLFY = 0, fAggregateTurnOverAprJun = 0;
                                iMultiTag = foptMultyEntiyTag.SelectedID;
                                strMultiEnityTagGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsGroup, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun, ref sTag);
                                // A zero or negative last-year turnover rejects the tag. The
                                // Apr-Jun figure is not checked.
                                if (fAggregateTurnOverLFY <= 0)
                                {
                                    FControls.FMessageBox.Show("Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sTagName + ").", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }

                                int iPOSGSTR1 = 0;
                                // sTag is cleared so a message left by the earlier lookup can't be
                                // shown for this one.
                                sTag = string.Empty;
                                // With iDamanDiuFlag 1 the lookup is skipped, so iPOSGSTR1 stays 0
                                // and the else branch below is always taken.
                                sOldGSTIN = iDamanDiuFlag != 1 ? objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref iPOSGSTR1, ref sTag) : string.Empty;
                                // Only when the flag is 0 and the tag's old place of supply is 25
                                // are the old GSTIN and that state used. In every other case the
                                // tag's current GSTIN and state are used.
                                if (iDamanDiuFlag == 0 && iPOSGSTR1 == 25)//Valid only for GSTR1
                                {
                                    if (string.IsNullOrEmpty(sOldGSTIN))
                                    {
                                        FControls.FMessageBox.Show("Selected tag (" + sTagName + ") OLD GSTIN can not be empty.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                                        foptMultyEntiyTag.Focus1();
                                        return false;
                                    }
                                    else
                                    {
                                        sPrefGSTIN = sOldGSTIN;
                                        iPrefPlaceofSupply = iPOSGSTR1;
                                    }
                                }
                                else
                                {
                                    // Here the tag's current GSTIN must be present, and its state
                                    // code becomes the place of supply.
                                    if (string.IsNullOrEmpty(strMultiEnityTagGSTIN))
                                    {
                                        FControls.FMessageBox.Show("Selected tag (" + sTagName + ") GSTIN can not be empty.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                                        foptMultyEntiyTag.Focus1();
                                        return false;
                                    }
                                    else
                                    {
                                        iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsGroup, ref sTag);
                                        sPrefGSTIN = strMultiEnityTagGSTIN;
                                    }
                                }
                                // The turnovers are copied onto the shared objPref, so later steps
                                // read them from there, not from locals.
                                objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                            }
                            else
                                sPrefGSTIN = strMultiEnityTagGSTIN;
                            // Null signals an error whose text is in sTag. An empty string means
                            // the tag is not a group, so the single selected id is used instead:
                            // for example, iMultiTag 12 gives "12", or "-1" when the picker is
                            // disabled.
                            sTagMasterIds = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref sTag);
                            if (sTagMasterIds != null)
                            {
                                if (string.IsNullOrEmpty(sTagMasterIds))
                                    sTagMasterIds = iMultiTag.ToString();
                            }
                            else
                            {
                                FControls.FMessageBox.Show(sTag, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                return false;
                            }
                            // The customer filter query is built from the tag id list, which may
                            // be comma-joined for a group.
                            sCustFilterQry = objBLG1.GetTagQryIsGroup(objPref.iTag, sTagMasterIds);
                        }
                    }
                    else
                    {
                        FControls.FMessageBox.Show(sTag, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    // TryParse's result is ignored, so a missing or non-numeric old state code
                    // leaves iOldPOS at 0, and the current GSTIN is used.
                    int iOldPOS = 0;
                    if (int.TryParse(objPref.sOLDStateCode, out iOldPOS)) { }

                    if (iDamanDiuFlag == 0 && iOldPOS > 0)
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOldPOS;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // An empty state code maps to 0. A non-numeric code throws inside
                        // Convert.ToInt32 and is reported by the catch below.
                        iPrefPlaceofSupply = string.IsNullOrEmpty(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                // The wait cursor stays until the using block ends. Message boxes inside nest an
                // Arrow override so the user sees a normal pointer.
                using (OverrideCursor Wait = new OverrideCursor(Cursors.Wait))
                {
                    string sCurrentDirectoty = AppDomain.CurrentDomain.BaseDirectory.ToString();
                    // One call returns the date query for the period and also sets both ref flags.
                    // iEnableCrDrBodyFldsQuery must be set here before the field check, which
                    // takes it as input.
                    sSEDates = objBLG1.GetSEDatesQry(cmbMonths.Text.Replace(" ", ""), ref iEnableCrDrBodyFldsQuery, ref iAggregateTurnover);
                    // A null result means the check itself failed, with its text in sTag. Empty
                    // text means no fields are missing, and any other text lists the missing
                    // fields.
                    StringBuilder sValidCheck = objBLGen.CheckGSTFieldsValid(iCompId, ref sTag, iEnableCrDrBodyFldsQuery);
                    if (sValidCheck != null)
                    {
                        if (sValidCheck.ToString().Trim() != "")
                        {
                            // Logging happens only for non-empty text, so the log never gets blank
                            // entries.
                            if (sValidCheck.ToString().Trim() != "")
                                SetLog.Log("GSTMissingFields", " GSTMissingFields : " + sValidCheck.ToString()); //Avoiding blank entries

                            // A null return means the log could not be opened, and the reason in
                            // sTag is shown instead.
                            if (objBLGen.GSTLogOpen("GSTMissingFields", ref sTag) == null) //open html file in the browser
                            {
                                using (OverrideCursor Default = new OverrideCursor(Cursors.Arrow))
                                {
                                    FControls.FMessageBox.Show(sTag, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                            }
                            // Missing fields always fail validation, whether or not the log was
                            // opened.
                            return false;
                        }
                    }
                    else
                    {
                        using (OverrideCursor Default = new OverrideCursor(Cursors.Arrow))
                        {
                            FControls.FMessageBox.Show(sTag, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                        return false;
                    }

                }
            }
            catch (Exception ex)
            {
                using (OverrideCursor Default = new OverrideCursor(Cursors.Arrow)) { }
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                //Write log
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] RBTabGSTR1_OnClick : " + ex.Message);
                return false;
            }
            // Reached only after every check passed and the ref outputs were filled.
            return true;
        }

        /// <summary>
        /// Empties the six count text boxes, including the ones that are hidden in the current
        /// mode.
        /// </summary>
        private void ClearTextBoxes()
        {
            txtUnSyncedMismatchedInv.Clear();
            txtSyncedMatchedInv.Clear();
            txtAvailableAcctsInv.Clear();
            txtNotAvailableAcctsInv.Clear();
            txtMismatchedCustomers.Clear();
            txtReverseChargeInv.Clear();
            CreateColumnsforDataGridViews(); //To Clear Summary instead of Zero.
        }
        /// <summary>
        /// The same two count boxes and two tabs are reused in both modes, with different captions.
        /// Reverse-charge appears only in sync mode, and the available and not-available account
        /// counts only in reconciliation. Both branches set each of the ten controls, so switching
        /// modes in either direction leaves no stale visibility.
        /// </summary>
        private void ResetSalesMetrics(bool bReconciliation)
        {
            if (bReconciliation)
            {
                lblReverseChargeInv.Visibility = Visibility.Collapsed;
                txtReverseChargeInv.Visibility = Visibility.Collapsed;

                lblUnSyncedMismatchedInv.Content = "Mismatched Invoices";
                lblSyncedMatchedInv.Content = "Matched Invoices";

                lblNotAvailableAcctsInv.Visibility = Visibility.Visible;
                txtNotAvailableAcctsInv.Visibility = Visibility.Visible;
                lblAvailableAcctsInv.Visibility = Visibility.Visible;
                txtAvailableAcctsInv.Visibility = Visibility.Visible;

                tabUnsynced.Header = "Mismatched Data";
                tabSyncedData.Header = "Matched Data";
            }
            else
            {
                lblUnSyncedMismatchedInv.Content = "Un-Synced Invoices";
                lblSyncedMatchedInv.Content = "Synced Invoices";

                lblReverseChargeInv.Visibility = Visibility.Visible;
                txtReverseChargeInv.Visibility = Visibility.Visible;

                lblNotAvailableAcctsInv.Visibility = Visibility.Collapsed;
                txtNotAvailableAcctsInv.Visibility = Visibility.Collapsed;
                lblAvailableAcctsInv.Visibility = Visibility.Collapsed;
                txtAvailableAcctsInv.Visibility = Visibility.Collapsed;

                tabUnsynced.Header = "Un-Synced Data";
                tabSyncedData.Header = "Synced Data";


            }

        }
        /// <summary>
        /// Rebuilds the summary. Any exception from the binding is shown and written to the UI log
        /// instead of escaping the handler.
        /// </summary>
        private void btnSummaryOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BindingGSTR1Summary();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                //Write log
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] btnSummaryOk_Click : " + ex.Message);
            }
        }
        /// <summary>
        /// Exports unsynced detail rows whose business type is checked in the summary grid. Nothing
        /// is exported unless rows are loaded, at least one row is checked, the user chooses Ok and
        /// the Unsynched box is checked.
        /// </summary>
        private void btnSummaryExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Null here means reading the grid threw and the message was already shown. Only
                // an empty list triggers the "select at least one" prompt below.
                List<string> lstBtypes = GetCheckedBType();
                // Zero grid rows means no summary has been loaded yet.
                if (fgSummaryData.GridRows > 0)
                {
                    if (lstBtypes != null && !(lstBtypes.Count > 0))
                    {
                        FControls.FMessageBox.Show("Select atleast one chekbox in grid.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }
                    FDtlsMessgebox objMessgeBox = new FDtlsMessgebox();
                    objMessgeBox.AddOption("Ok", "It will export to Excel");
                    objMessgeBox.AddOption("Cancel", "Return to screen");
                    objMessgeBox.Show("GSTR1 Excel Upload", " Do you want to export data to the Excel?", " Else Select Cancel", false, true);
                    // Option 0 is "Ok", the first option added. Any other choice leaves without
                    // exporting.
                    int iOption = objMessgeBox.SelectedOption;
                    if (iOption == 0)
                    {
                        using (OverrideCursor Default = new OverrideCursor(Cursors.Arrow))
                        {
                            // The button is disabled during the export and re-enabled on each exit
                            // path inside the Ok branch, including the catch.
                            btnSummaryExcel.IsEnabled = false;
                            List<GSTR1Report> destinationList = new List<GSTR1Report>();
                            // Only this branch fills destinationList, so with Unsynched unchecked
                            // the export always ends with "No data found".
                            if (chkUnsynched.IsChecked == true)
                            {
                                // Lines are grouped by invoice, voucher type and the three
                                // invoice-level amounts. Invoice value is the sum over lines of
                                // taxable value plus CGST, SGST, IGST and Cess, plus RoundOff,
                                // OtherCharges and Discount once each, as stored. For example,
                                // lines of 100+9+9 and 200+18+18 with RoundOff 0.5, OtherCharges
                                // 10 and Discount -5 give 359.5.
                                List<GSTR1Report> lstAllGSTR1Exp = (from x in lstGSTR1DtlSum
                                                                    group x by new { x.InvNo, x.VType, x.RoundOff, x.OtherCharges, x.Discount } into y
                                                                    select new GSTR1Report
                                                                    {
                                                                        InvNo = y.Key.InvNo,
                                                                        VType = y.Key.VType,
                                                                        InvValue = y.Sum(z => z.TaxableValue + z.CGST + z.SGST + z.IGST + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)
                                                                    }).ToList();
                                // The total is written back onto the matching lines in
                                // lstGSTR1DtlSum itself. If one invoice forms more than one group,
                                // the group handled last sets the value.
                                foreach (var item in lstAllGSTR1Exp)
                                {
                                    List<GSTR1Report> lstDisInv = (from x in lstGSTR1DtlSum
                                                                   where x.VType == item.VType &&
                                                                       x.InvNo == item.InvNo
                                                                   select x).ToList();
                                    foreach (var subItem in lstDisInv)
                                    {
                                        subItem.InvValue = item.InvValue;
                                    }
                                }
                                // Filters by the checked types. A checked "B2B,SEZ,DE" summary row
                                // has already been expanded into its three types.
                                List<GSTR1Report> lstBtypesSum = (from x in lstGSTR1DtlSum
                                                                  where lstBtypes.Any(y => y == x.BusinessType)
                                                                  select x).ToList();

                                if (lstBtypesSum.Count > 0)
                                {
                                    // These are the same objects held in lstGSTR1DtlSum, so the
                                    // status change is visible there too.
                                    lstBtypesSum.ForEach(x => x.Status = "Un-synced");
                                    destinationList = lstBtypesSum.ToList();
                                }
                            }
                            if (destinationList.Count > 0)
                            {
                                ExportSummaryDataToExcel(destinationList, "GSTR1 Summary");
                            }
                            else
                            {
                                btnSummaryExcel.IsEnabled = true;
                                FControls.FMessageBox.Show("No data found to export.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                return;
                            }

                            btnSummaryExcel.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    btnSummaryExcel.IsEnabled = true;
                    FControls.FMessageBox.Show("Load the data.", "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                using (OverrideCursor Default = new OverrideCursor(Cursors.Arrow))
                {
                    btnSummaryExcel.IsEnabled = true;
                    FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    //Write log
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] btnSummaryExcel_Click : " + ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Reads each summary row's Select cell as a boolean and collects the BusinessType of
        /// checked rows. A cell text that Convert.ToBoolean can't parse throws, and after showing
        /// the error the method returns null.
        /// </summary>
        private List<string> GetCheckedBType()
        {
            try
            {
                List<string> lstBtypes = new List<string>();
                for (int iValue = 0; iValue < fgSummaryData.GridRows; iValue++)
                {
                    bool checkBoxVal = Convert.ToBoolean(fgSummaryData.GetText(iValue, "Select"));
                    if (checkBoxVal)
                    {
                        string sBType = Convert.ToString(fgSummaryData.GetText(iValue, "BusinessType"));
                        // The combined summary row stands for three detail business types, so it
                        // is expanded to match the detail rows' BusinessType values.
                        if (sBType == "B2B,SEZ,DE")
                        {
                            lstBtypes.Add("B2B");
                            lstBtypes.Add("SEZ");
                            lstBtypes.Add("DE");
                        }
                        else
                        {
                            lstBtypes.Add(sBType);
                        }                      
                    }
                }
                return lstBtypes.ToList();
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] GetCheckedBType : " + ex.Message);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Fills cmbMonths with "MonthName Year" entries, or with quarter labels when bQarter is
        /// true. The default start is July 2017. When preferences exist, the first four characters
        /// of the accounting year give the start year, and any year other than 2017 starts in
        /// April.
        /// </summary>
        private void BindcmbMonth(bool bQarter)
        {
            try
            {
                BL_Registry objBLReg = new BL_Registry();
                List<string> lstMonths = new List<string>();
                int iYearID = GetiYearID.iYearID;
                string strFromYear = string.Empty, sFromYear = string.Empty;
                bool bPrefYearExists = false;
                bool bCreditNoteApplicable = false;
                int iFromYear = 2017, iStartMonth = 7;

                // This local objPref hides the class field of the same name for the rest of the
                // method, so the field used by FocusValidData is not changed here.
                GSTPreferences objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                if (objPref != null)
                {
                    sFromYear = objPref.sAccountingYear;
                    // For example, an accounting year starting "2019" gives iFromYear 2019 and
                    // iStartMonth 4. A string shorter than four characters throws, and the catch
                    // reports it.
                    sFromYear = sFromYear.Substring(0, 4);
                    if (sFromYear != "2017")
                    {
                        iFromYear = Convert.ToInt32(sFromYear);
                        iStartMonth = 4;
                    }
                }

                // The query returns 1 only when exactly one cGST_Preferences row exists for
                // iYearID + 1. bPrefYearExists is true when it returns 0, so true means there is
                // no such single row.
                int iPreviousYearID = iYearID + 1;
                string qry = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iPreviousYearID;
                DataSet ds = objBLReg.GetData(qry, ref sError, iCompId);
                if (ds != null)
                {
                    // With no rows returned the flag stays false.
                    if (ds.Tables[0].Rows.Count > 0)
                        bPrefYearExists = Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0 ? false : true;

                    // A start year below 2017 is raised to July 2017 only when bPrefYearExists is
                    // true.
                    if (bPrefYearExists && iFromYear < 2017)
                    {
                        iFromYear = 2017;
                        iStartMonth = 7;
                    }
                }

                // Adds months from the start, using current-culture month names, and stops after
                // the current month. Once the loop wraps past December, the flag makes it stop
                // before April whenever bPrefYearExists is false. For example, a start of April
                // 2019 with a later current date lists April 2019 to March 2020.
                if (!bQarter)
                {
                    while (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month) + " " + System.DateTime.Now.Year.ToString() != strFromYear)
                    {
                        if (!bPrefYearExists && bCreditNoteApplicable && iStartMonth == 4)
                        {
                            break;
                        }
                        strFromYear = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iStartMonth) + " " + iFromYear.ToString();
                        lstMonths.Add(strFromYear);
                        // This break fires right after the current month is added, so future
                        // months are never listed.
                        if (System.DateTime.Now.Year <= Convert.ToInt32(iFromYear))
                        {
                            if (System.DateTime.Now.Month <= iStartMonth)
                            {
                                break;
                            }
                        }
                        iStartMonth++;
                        // Month 13 rolls over to January of the next year. This also arms the
                        // April stop above.
                        if (iStartMonth == 13)
                        {
                            iStartMonth = 1;
                            iFromYear++;
                            bCreditNoteApplicable = true;
                        }
                    }
                }
                else
                {
                    DateTime dtnow = System.DateTime.Now;
                    int iMonth = dtnow.Month;
                    int iCurYear = dtnow.Year;
                    int iPreYear;
                    // Years below 2017 are treated as 2017 for the quarter list.
                    if (Convert.ToInt32(sFromYear) < 2017)
                    {
                        sFromYear = "2017";
                    }

                    // A 2017 start begins with the two quarters from July 2017, then walks the
                    // years from 2018 up to the current year.
                    if (sFromYear == "2017")
                    {
                        lstMonths.Add("Jul-Sep 2017");
                        lstMonths.Add("Oct-Dec 2017");

                        iPreYear = Convert.ToInt32(sFromYear) + 1;
                        while (iCurYear >= iPreYear)
                        {
                            if (iCurYear > iPreYear && iCurYear != 2017)
                            {
                                while (iPreYear < iCurYear)
                                {
                                    lstMonths.Add("Apr-Jun " + iPreYear.ToString());
                                    lstMonths.Add("Jul-Sep " + iPreYear.ToString());
                                    lstMonths.Add("Oct-Dec " + iPreYear.ToString());
                                    // iMonth is always at least 1, so the Jan-Mar quarter of the
                                    // following year is added for every full year walked.
                                    if (iMonth >= 1)
                                        lstMonths.Add("Jan-Mar " + (iPreYear + 1).ToString());
                                    iPreYear++;
                                }
                                if (iMonth >= 4)
                                    lstMonths.Add("Apr-Jun " + iCurYear.ToString());
                                if (iMonth >= 7)
                                    lstMonths.Add("Jul-Sep " + iCurYear.ToString());
                                if (iMonth >= 10)
                                {
                                    lstMonths.Add("Oct-Dec " + iCurYear.ToString());
                                }
                            }
                            else
                            {
                                if (iMonth >= 1)
                                    lstMonths.Add("Jan-Mar " + iPreYear.ToString());
                                if (bPrefYearExists)
                                {
                                    if (iMonth >= 4)
                                        lstMonths.Add("Apr-Jun " + iPreYear.ToString());
                                    if (iMonth >= 7)
                                        lstMonths.Add("Jul-Sep " + iPreYear.ToString());
                                    lstMonths.Add("Oct-Dec " + iPreYear.ToString());
                                }
                            }
                            iPreYear++;
                        }
                    }
                    else
                    {
                        // For other start years, each full year adds Apr-Jun, Jul-Sep, Oct-Dec and
                        // the following Jan-Mar, then quarters of the current year reached so far.
                        // For example, a 2019 start in August 2020 gives the four 2019-20
                        // quarters, then Apr-Jun 2020 and Jul-Sep 2020.
                        iPreYear = Convert.ToInt32(sFromYear);
                        if (iCurYear > iPreYear)
                        {
                            while (iPreYear < iCurYear)
                            {
                                lstMonths.Add("Apr-Jun " + iPreYear.ToString());
                                lstMonths.Add("Jul-Sep " + iPreYear.ToString());
                                lstMonths.Add("Oct-Dec " + iPreYear.ToString());
                                if (iMonth >= 1)
                                    lstMonths.Add("Jan-Mar " + (iPreYear + 1).ToString());
                                iPreYear++;
                            }
                            if (iMonth >= 4)
                                lstMonths.Add("Apr-Jun " + iCurYear.ToString());
                            if (iMonth >= 7)
                                lstMonths.Add("Jul-Sep " + iCurYear.ToString());
                            if (iMonth >= 10)
                            {
                                lstMonths.Add("Oct-Dec " + iCurYear.ToString());
                            }
                        }
                        else
                        {
                            // When the start year is the current year, only quarters whose first
                            // month has been reached are listed.
                            if (iMonth >= 4)
                                lstMonths.Add("Apr-Jun " + iPreYear.ToString());
                            if (iMonth >= 7)
                                lstMonths.Add("Jul-Sep " + iPreYear.ToString());
                            if (iMonth >= 10)
                            {
                                lstMonths.Add("Oct-Dec " + iPreYear.ToString());
                                if (iMonth >= 1)
                                    lstMonths.Add("Jan-Mar " + iPreYear.ToString());
                            }
                        }
                    }
                }
                // The new list replaces the combo's items. Index -1 forces a fresh choice, which
                // FocusValidData requires.
                cmbMonths.ItemsSource = lstMonths;                
                cmbMonths.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                //Write log
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] BindcmbMonth : " + ex.Message);
            }
        }
        /// <summary>
        /// Builds one ribbon tab with six groups of one button each, then turns it into a toolbar.
        /// After that it sets which online features are available from the stored returns
        /// credentials.
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                //Tab1
                int Tab1 = 0, Group1 = 0;
                Tab1 = RBTabGSTR1.AddTab("GSTR1");
                //Add group Data
                Group1 = RBTabGSTR1.AddGroup("FocusData", 1, 1, false, Tab1);
                //Add button to ImageandTextButtonList use 1 using Direction up and down
                RBTabGSTR1.AddImageandTextButton("Focus Data", "btnFocusData", Group1, "/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 25, FControls.enumTextImageRelation.ImageOnly, false, false, Tab1);

                //Add group Filter
                Group1 = RBTabGSTR1.AddGroup("Filter", 1, 1, false, Tab1);
                //Add button to ImageandTextButtonList use 1 using Direction up and down
                RBTabGSTR1.AddImageandTextButton("Filter", "btnFilter", Group1, "/DradeVel.BL;component/Images/Filter.png", 0, 0, 1, 1, 25, FControls.enumTextImageRelation.ImageOnly, false, false, Tab1);

                //Add group Reconciliation
                Group1 = RBTabGSTR1.AddGroup("Reconciliation", 1, 1, false, Tab1);
                //Add button to ImageandTextButtonList use 1 using Direction up and down
                RBTabGSTR1.AddImageandTextButton("Reconciliation", "btnReconciliation", Group1, "/DradeVel.BL;component/Images/Modify.png", 0, 0, 1, 1, 25, FControls.enumTextImageRelation.ImageOnly, false, false, Tab1);

                //Add group UploadGSTR1
                Group1 = RBTabGSTR1.AddGroup("UploadGSTR1", 1, 1, false, Tab1);
                //Add button to ImageandTextButtonList use 1 using Direction up and down
                RBTabGSTR1.AddImageandTextButton("Upload GSTR1", "btnUploadGSTR1", Group1, "/DradeVel.BL;component/Images/Save.png", 0, 0, 1, 1, 30, FControls.enumTextImageRelation.ImageOnly, false, false, Tab1);

                //Add group FileGSTR1
                Group1 = RBTabGSTR1.AddGroup("FileGSTR1", 1, 1, false, Tab1);
                //Add button to ImageandTextButtonList use 1 using Direction up and down
                RBTabGSTR1.AddImageandTextButton("File GSTR1", "btnFileGSTR1", Group1, "/DradeVel.BL;component/Images/upload.png", 0, 0, 1, 1, 30, FControls.enumTextImageRelation.ImageOnly, false, false, Tab1);

                //Add group Close
                Group1 = RBTabGSTR1.AddGroup("Close", 1, 2, false, Tab1);
                //Add button to ImageandTextButtonList use 1 using Direction up and down
                RBTabGSTR1.AddImageandTextButton("Close", "btnClose", Group1, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, FControls.enumTextImageRelation.ImageOnly, false, false, Tab1);

                //ConvertToToolbar
                RBTabGSTR1.ConvertToToolBar();
                RBTabGSTR1.Title = "  GSTR1";
                
                // Any returns credential row marks the company as online. bReturnsOnline is only
                // ever set to true here, never cleared.
                lstGSTROnlineMastersData = objBLPref.GetReturnsCredentials(iCompId, objPref.iTag, ref sError);
                if (lstGSTROnlineMastersData.Count > 0)
                {
                    bReturnsOnline = true;
                }
                else
                {
                    // Without credentials, the tabs that need online data are hidden.
                    tabSyncedData.Visibility = Visibility.Collapsed;
                    tabNotAvailableAccts.Visibility = Visibility.Collapsed;
                    tabAvailableAccts.Visibility = Visibility.Collapsed;
                }

                // All three online actions start disabled. Only Reconciliation is re-enabled here,
                // and only when credentials exist and the returns API is switched on. Upload and
                // File stay disabled at this point.
                RBTabGSTR1.DisableButton("btnReconciliation");
                RBTabGSTR1.DisableButton("btnUploadGSTR1");
                RBTabGSTR1.DisableButton("btnFileGSTR1");

                if (bReturnsOnline && GSTNConstants.GSTReturnsAPIEnable)
                {
                    RBTabGSTR1.EnableButton("btnReconciliation");
                }
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                //Write log
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] InitializeRibbon : " + ex.Message);
            }
        }
    }
}
