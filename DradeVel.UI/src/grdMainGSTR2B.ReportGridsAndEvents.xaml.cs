/*
 * Fills the GSTR-2B reconciliation screen from a G2BITC result and handles the screen's buttons,
 * tabs and radio options. One binder copies the ITC summary lists into four grids. Items 0 to 19
 * of each list go to a Part A grid and the rest go to a Part B grid. The other binder normalises
 * seven record groups in place and binds each one to its tab's DataGrid. For each group it sets
 * serial numbers, bill-of-entry substitution, two-decimal rounding, Y/N flags, status names and
 * default Accept marks. Progress-bar steps depend on the parity of iOkClickCount, tab headers are
 * addressed by position, and btnAction_Click routes the chosen action to UpdateStatusInGrid for
 * the selected tab.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using FControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2B.xaml
    /// </summary>
    public partial class grdMainGSTR2B : Grid
    {
        /// <summary>
        /// Fills the four ITC summary grids. The Available list feeds both Available grids and the
        /// NotAvailable list feeds both NotAvailable grids, and BindITCFGV picks which items each
        /// part keeps. Returns true on every path, even after a caught exception, so failure is
        /// visible only as a message box and a log line.
        /// </summary>
        public bool BindDataToGSTR2BITCReportGrids(G2BITC _G2BITC)
        {
            try
            {
                // Column setup runs before any binding, because the binding below addresses cells
                // by column names such as SlNo, Heading and AcctsIGST.
                CreateColumnsforITCReports();
                // Each call catches its own exceptions, so a failure in one grid does not stop the
                // next three from being filled.
                BindITCFGV(_G2BITC.G2BITCAvailable, fgITCAvailablePartA);
                BindITCFGV(_G2BITC.G2BITCAvailable, fgITCAvailablePartB);
                BindITCFGV(_G2BITC.G2BITCNotAvailable, fgITCNotAvailablePartA);
                BindITCFGV(_G2BITC.G2BITCNotAvailable, fgITCNotAvailablePartB);
                // Reached only if column setup and the four calls return without throwing out of
                // this try block.
                SetProgressBarValue(60);
            }
            catch (Exception _e)
            {
                FMessageBox.Show(_e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] " + "BindDataToGSTR2ReportGrids" + " : " + _e.Message);
            }

            return true;
        }

        /// <summary>
        /// Copies one summary list into one grid, split by position: Part A grids take items 0 to
        /// 19 and Part B grids take items 20 onward. With 25 items, Part A gets items 0-19 in rows
        /// 0-19 and Part B gets items 20-24 in rows 0-4. Any other grid receives every item. An
        /// empty list adds nothing, and a null list throws inside the try and is reported.
        /// </summary>
        private void BindITCFGV(List<G2BITCData> lstGF, FGrid FGV)
        {
            try
            {
                if (lstGF.Count > 0)
                {
                    // iRow counts the rows written to this grid, separately from i, so Part B's
                    // first kept item lands in row 0.
                    int iRow = 0;
                    for (int i = 0; i < lstGF.Count; i++)
                    {
                        // Break rather than continue ends the loop at i == 20 for Part A, because
                        // no later index can qualify.
                        if ((FGV == fgITCAvailablePartA || FGV == fgITCNotAvailablePartA) && (i > 19))
                            break;
                        else if ((FGV == fgITCAvailablePartB || FGV == fgITCNotAvailablePartB) && (i < 20))
                            continue;
                        // A row is added before its cells are written, and the cells are then
                        // addressed by iRow.
                        FGV.AddRowToGrid();
                        FGV.SetCellText(iRow, "SlNo", lstGF[i].SlNo);
                        FGV.SetCellText(iRow, "Heading", lstGF[i].Heading);
                        // Amounts use F02 with the invariant culture, so 1234.5 shows as 1234.50
                        // with a dot separator whatever the machine's regional settings.
                        FGV.SetCellText(iRow, "AcctsIGST", lstGF[i].AcctsIGST.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "JSONIGST", lstGF[i].JSONIGST.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "AcctsCGST", lstGF[i].AcctsCGST.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "JSONCGST", lstGF[i].JSONCGST.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "AcctsSGST", lstGF[i].AcctsSGST.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "JSONSGST", lstGF[i].JSONSGST.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "AcctsCess", lstGF[i].AcctsCess.ToString("F02", CultureInfo.InvariantCulture));
                        FGV.SetCellText(iRow, "JSONCess", lstGF[i].JSONCess.ToString("F02", CultureInfo.InvariantCulture));
                        iRow++;
                    }
                }
            }
            catch (Exception _e)
            {
                FMessageBox.Show(_e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] " + "BindFGV" + " : " + _e.Message);
            }
        }

        /// <summary>
        /// Normalises each reconciliation group of the result in place and binds it to its tab's
        /// DataGrid, advancing the progress bar between groups. The lists are modified and then
        /// bound as they are, so the caller's G2BITC sees every change. An exception in one group
        /// skips all later groups. The method still returns true.
        /// </summary>
        public bool BindDataToGSTR2BDetailsReportGrids(G2BITC _G2BITC)
        {
            try
            {
                int iLoadedPer = 0;
                
                // The parity of iOkClickCount picks one of two progress sequences. Even counts
                // give 50, 60, 70, 80, 90 across the steps, and odd counts give 45, 55, 65, 75,
                // 85.
                if (iOkClickCount % 2 == 0)
                {
                    iLoadedPer = 50;
                }
                else
                {
                    iLoadedPer = 45;
                }
                SetProgressBarValue(iLoadedPer);
                #region Matched Data
                // A null group is checked before Count, so a missing list takes the empty branch
                // instead of throwing.
                if (_G2BITC.MatchedData != null && _G2BITC.MatchedData.Count > 0)
                {
                    // Serial numbers restart at 1 for each group, and the closure increments i
                    // once per item in list order.
                    int i = 1;
                    _G2BITC.MatchedData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        // For IMP and SEZ rows, the bill of entry number and date replace the bill
                        // number and date shown in the grid.
                        item.BillNo = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryNo : item.BillNo;
                        item.BillDate = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryDate : item.BillDate;
                        // Rounds to two places by formatting and parsing back, both with the
                        // current culture so the decimal separator survives the round trip;
                        // 123.456 becomes 123.46.
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        // Integer flags become text: 0 gives N, 1 gives Y, and any other value
                        // gives an empty string.
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                        // Enum.GetName returns null when Action matches no ReturnsAction member,
                        // so Status is then null.
                        item.Status = Enum.GetName(typeof(ReturnsAction), item.Action);
                        // Rows with no action yet (Action zero or below) and no mismatch reason
                        // are pre-marked Accept and selected. Only the Matched and Others groups
                        // do this.
                        if (item.Action <= 0 && string.IsNullOrWhiteSpace(item.MismatchReason))
                        {
                            item.DGAction = "Accept";
                            item.bSelect = true;
                        }
                    });

                    // Clearing ItemsSource first makes the DataGrid regenerate its rows even when
                    // the same list instance is assigned again, since a List raises no change
                    // notifications.
                    dgMatchedData.ItemsSource = null;
                    // Tab headers are reached by index 0 to 6, so these indices must follow the
                    // tab order in tcDetailsReportGrids. A non-empty group shows its count, for
                    // example Matched (12).
                    dgMatchedData.ItemsSource = _G2BITC.MatchedData;
                    (tcDetailsReportGrids.Items[0] as TabItem).Header = "Matched (" + _G2BITC.MatchedData.Count.ToString() + ")";
                }
                else
                {
                    // A null or empty group still gets a fresh empty list, so rows from a previous
                    // run disappear, and the header drops the count.
                    dgMatchedData.ItemsSource = null;
                    dgMatchedData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[0] as TabItem).Header = "Matched";
                }
                #endregion

                #region Partial Matched Data
                // Partial, probable and available groups get the same normalisation as Matched but
                // no automatic Accept marking.
                if (_G2BITC.PartialMatchedData != null && _G2BITC.PartialMatchedData.Count > 0)
                {
                    int i = 1;
                    _G2BITC.PartialMatchedData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        item.BillNo = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryNo : item.BillNo;
                        item.BillDate = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryDate : item.BillDate;
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                        item.Status = Enum.GetName(typeof(ReturnsAction), item.Action);
                    });

                    dgPartialMatchedData.ItemsSource = null;
                    dgPartialMatchedData.ItemsSource = _G2BITC.PartialMatchedData;
                    (tcDetailsReportGrids.Items[1] as TabItem).Header = "Partial Matched (" + _G2BITC.PartialMatchedData.Count.ToString() + ")";
                }
                else
                {
                    dgPartialMatchedData.ItemsSource = null;
                    dgPartialMatchedData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[1] as TabItem).Header = "Partial Matched";
                }
                #endregion
                if (iOkClickCount % 2 == 0)
                {
                    iLoadedPer = 60;
                }
                else
                {
                    iLoadedPer = 55;
                }
                SetProgressBarValue(iLoadedPer);
                #region Probable Matched Data
                if (_G2BITC.ProbableMatchedData != null && _G2BITC.ProbableMatchedData.Count > 0)
                {
                    int i = 1;
                    _G2BITC.ProbableMatchedData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        item.BillNo = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryNo : item.BillNo;
                        item.BillDate = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryDate : item.BillDate;
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                        item.Status = Enum.GetName(typeof(ReturnsAction), item.Action);
                    });

                    dgProbablematchedData.ItemsSource = null;
                    dgProbablematchedData.ItemsSource = _G2BITC.ProbableMatchedData;
                    (tcDetailsReportGrids.Items[2] as TabItem).Header = "Probable Matched (" + _G2BITC.ProbableMatchedData.Count.ToString() + ")";
                }
                else
                {
                    dgProbablematchedData.ItemsSource = null;
                    dgProbablematchedData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[2] as TabItem).Header = "Probable Matched";
                }
                #endregion

                #region Mismatched Data
                // Mismatched rows are normalised without assigning Status, so each item keeps
                // whatever Status it already holds.
                if (_G2BITC.MismatchedData != null && _G2BITC.MismatchedData.Count > 0)
                {
                    int i = 1;
                    _G2BITC.MismatchedData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        item.BillNo = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryNo : item.BillNo;
                        item.BillDate = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryDate : item.BillDate;
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                    });

                    dgMismatchedData.ItemsSource = null;
                    dgMismatchedData.ItemsSource = _G2BITC.MismatchedData;
                    (tcDetailsReportGrids.Items[3] as TabItem).Header = "Mismatched (" + _G2BITC.MismatchedData.Count.ToString() + ")";
                }
                else
                {
                    dgMismatchedData.ItemsSource = null;
                    dgMismatchedData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[3] as TabItem).Header = "Mismatched";
                }
                #endregion
                if (iOkClickCount % 2 == 0)
                {
                    iLoadedPer = 70;
                }
                else
                {
                    iLoadedPer = 65;
                }
                SetProgressBarValue(iLoadedPer);

                #region Not Available In Accounts Data	
                // Rows not available in accounts take their bill number and date from InvNo and
                // InvDate, which are then cleared. These rows get no IMP/SEZ substitution and no
                // Status. Running this a second time on the same list would blank BillNo and
                // BillDate, so each list must pass through here only once.
                if (_G2BITC.NotAvailableAcctsData != null && _G2BITC.NotAvailableAcctsData.Count > 0)
                {
                    int i = 1;
                    _G2BITC.NotAvailableAcctsData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        item.BillNo = item.InvNo;
                        item.BillDate = item.InvDate;
                        item.InvNo = "";
                        item.InvDate = "";
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                    });

                    dgNotAvblInACData.ItemsSource = null;
                    dgNotAvblInACData.ItemsSource = _G2BITC.NotAvailableAcctsData;
                    (tcDetailsReportGrids.Items[4] as TabItem).Header = "Not Available in Accounts (" + _G2BITC.NotAvailableAcctsData.Count.ToString() + ")";
                }
                else
                {
                    dgNotAvblInACData.ItemsSource = null;
                    dgNotAvblInACData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[4] as TabItem).Header = "Not Available in Accounts";
                }
                #endregion

                if (iOkClickCount % 2 == 0)
                {
                    iLoadedPer = 80;
                }
                else
                {
                    iLoadedPer = 75;
                }
                SetProgressBarValue(iLoadedPer);
                #region Available In Accounts Data
                if (_G2BITC.AvailableAcctsData != null && _G2BITC.AvailableAcctsData.Count > 0)
                {
                    int i = 1;
                    _G2BITC.AvailableAcctsData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        item.BillNo = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryNo : item.BillNo;
                        item.BillDate = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryDate : item.BillDate;
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                        item.Status = Enum.GetName(typeof(ReturnsAction), item.Action);
                    });

                    dgAvblInACData.ItemsSource = null;
                    dgAvblInACData.ItemsSource = _G2BITC.AvailableAcctsData;
                    (tcDetailsReportGrids.Items[5] as TabItem).Header = "Available in Accounts (" + _G2BITC.AvailableAcctsData.Count.ToString() + ")";
                }
                else
                {
                    dgAvblInACData.ItemsSource = null;
                    dgAvblInACData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[5] as TabItem).Header = "Available in Accounts";
                }
                #endregion

                // Last progress step of this method: 90 or 85, so the bar does not reach 100 here.
                if (iOkClickCount % 2 == 0)
                {
                    iLoadedPer = 90;
                }
                else
                {
                    iLoadedPer = 85;
                }
                SetProgressBarValue(iLoadedPer);
                #region Others
                if (_G2BITC.OthersData != null && _G2BITC.OthersData.Count > 0)
                {
                    int i = 1;
                    _G2BITC.OthersData.ForEach(item =>
                    {
                        item.SlNo = i++;
                        item.BillNo = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryNo : item.BillNo;
                        item.BillDate = (item.BusinessType == "IMP" || item.BusinessType == "SEZ") ? item.BillofEntryDate : item.BillDate;
                        item.InvValue = Convert.ToDecimal(string.Format("{0:0.00}", item.InvValue));
                        item.TaxableValue = Convert.ToDecimal(string.Format("{0:0.00}", item.TaxableValue));
                        item.CGST = Convert.ToDecimal(string.Format("{0:0.00}", item.CGST));
                        item.SGST = Convert.ToDecimal(string.Format("{0:0.00}", item.SGST));
                        item.IGST = Convert.ToDecimal(string.Format("{0:0.00}", item.IGST));
                        item.Cess = Convert.ToDecimal(string.Format("{0:0.00}", item.Cess));
                        item.RevChrg = item.iRevChrg == 0 ? "N" : item.iRevChrg == 1 ? "Y" : "";
                        item.ITCAvbl = item.iITCAvbl == 0 ? "N" : item.iITCAvbl == 1 ? "Y" : "";
                        item.Status = Enum.GetName(typeof(ReturnsAction), item.Action);
                        // Same Accept pre-marking as the Matched group.
                        if (item.Action <= 0 && string.IsNullOrWhiteSpace(item.MismatchReason))
                        {
                            item.DGAction = "Accept";
                            item.bSelect = true;
                        }
                    });

                    dgOthersData.ItemsSource = null;
                    dgOthersData.ItemsSource = _G2BITC.OthersData;
                    (tcDetailsReportGrids.Items[6] as TabItem).Header = "Others (" + _G2BITC.OthersData.Count.ToString() + ")";
                }
                else
                {
                    dgOthersData.ItemsSource = null;
                    dgOthersData.ItemsSource = new List<GSTR2Report>();
                    (tcDetailsReportGrids.Items[6] as TabItem).Header = "Others";
                }
                #endregion

                (tabitemNotAvblInACData).IsSelected = true;
            }
            catch (Exception _e)
            {
                FMessageBox.Show(_e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] " + "BindDataToGSTR2ReportGrids" + " : " + _e.Message);
            }

            return true;
        }

        /// <summary>
        /// Shades a row peach when its record has bDiffMonthColor set. Rows bound to anything other
        /// than a GSTR2Report are left unchanged.
        /// </summary>
        private void dgMatchedData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                GSTR2Report rr2 = e.Row.Item as GSTR2Report;

                if (rr2 != null)
                {
                    if (rr2.bDiffMonthColor)
                    {
                        e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.PeachPuff);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here show a message but are not written to the log file, unlike the other
                // handlers in this class.
                FMessageBox.Show("MatchedData LoadingRow" + ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void dgPartialMatchedData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the row container at index, or null if none can be produced. With row
        /// virtualisation, off-screen rows have no container, so the grid scrolls the item into
        /// view and asks again.
        /// </summary>
        public static DataGridRow GetRow(DataGrid grid, int index)
        {
            DataGridRow row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        private void dgProbablematchedData_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        private void dgMismatchedData_LoadingRow(object sender, DataGridRowEventArgs e)
        {

        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the settings window with argument 2. ShowDialog blocks until the window
                // closes.
                wndReconciliationSettings ws = new wndReconciliationSettings(2);
                ws.ShowDialog();
            }
            catch (Exception _e)
            {
                FMessageBox.Show(_e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] " + "btnSetting_Click" + " : " + _e.Message);
            }
        }

        /// <summary>
        /// Opens the filter popup and disables Settings, OK and Close. This handler does not
        /// re-enable them.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            FilterPopup.IsOpen = true;
            btnSettings.IsEnabled = false;
            btnOk.IsEnabled = false;
            btnClose.IsEnabled = false;
        }

        private void rdoOFD_Checked(object sender, RoutedEventArgs e)
        {
            // Only the offline option shows the JSON file label, path box and Browse button; the
            // other two options hide them. Hidden rather than Collapsed keeps their layout space,
            // so the form does not shift when switching modes.
            lbljsonfile.Visibility = System.Windows.Visibility.Hidden;
            txtfilepath.Visibility = System.Windows.Visibility.Hidden;
            btnBrowse.Visibility = System.Windows.Visibility.Hidden;
        }

        private void rdoOffline_Checked(object sender, RoutedEventArgs e)
        {
            lbljsonfile.Visibility = System.Windows.Visibility.Visible;
            txtfilepath.Visibility = System.Windows.Visibility.Visible;
            btnBrowse.Visibility = System.Windows.Visibility.Visible;
        }

        private void rdoOnline_Checked(object sender, RoutedEventArgs e)
        {
            lbljsonfile.Visibility = System.Windows.Visibility.Hidden;
            txtfilepath.Visibility = System.Windows.Visibility.Hidden;
            btnBrowse.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Applies the chosen action to the selected tab's grid, picking the grid and action combo
        /// box by the tab's Name. Tab names in XAML must match these strings exactly. The
        /// Mismatched and Not Available in Accounts tabs have no case, so the button does nothing
        /// there. With no tab selected, reading Name throws and the catch reports it.
        /// </summary>
        private void btnAction_Click(object sender, EventArgs e)
        {
            try
            {
                switch (((FrameworkElement)tcDetailsReportGrids.SelectedItem).Name)
                {
                    case "tabitemMatchedData":
                        UpdateStatusInGrid(dgMatchedData, cmbMatchedActions, 19);
                        break;
                    case "tabitemPartialmatchedData":
                        UpdateStatusInGrid(dgPartialMatchedData, cmbPartialmatchedActions, 19);
                        break;
                    case "tabitemProbablematchedData":
                        UpdateStatusInGrid(dgProbablematchedData, cmbProbablematchedActions, 19);
                        break;
                    case "tabitemAvblInACData":
                        UpdateStatusInGrid(dgAvblInACData, cmbAvblInACActions, 19);
                        break;
                    case "tabitemOthersData":
                        UpdateStatusInGrid(dgOthersData, cmbOthersActions, 19);
                        break;
                }
            }
            catch (Exception _e)
            {
                FMessageBox.Show(_e.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2B] " + "btnAction_Click" + " : " + _e.Message);
            }
        }

    }
}
