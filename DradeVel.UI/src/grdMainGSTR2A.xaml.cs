/*
 * Handles the events and setup for a GST reconciliation screen whose FGrid tables sit inside the
 * tcTotalGrids tab control. Clicking a row opens one of two views. For most grids it loads the
 * matching voucher into a popup. For the mismatched and DNA grids it gathers related rows from
 * lstB2BJs and lstDVGST into a modal detailed view. FocusValidData runs before data is loaded: it
 * resolves the GSTIN, place of supply and tag filter into shared fields such as sPrefGSTIN,
 * iPrefPlaceofSupply, iMultiTag and sTagQry, then checks the company's GST field setup.
 * InitializeRibbon builds the toolbar and decides whether online-return controls stay visible.
 * BindcmbMonth fills cmbMonths with "Month Year" strings that the DNA save handler later parses
 * back into a numeric month code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Common.DataStructs;
using Focus.Transactions.UI;
using FControls;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2A : Grid
    {
        /// <summary>
        /// Shared click handler for the result grids, choosing a path by which grid raised the
        /// click. Grids other than fgMismatchedData and fgDNAAccounts open the voucher popup inside
        /// the try block. Those two grids open wndDetailedView in the block after it.
        /// </summary>
        async void fgDetailedViewData_Click(Object sender, FGrid.ClickEventArgs e)
        {
            FGrid fg = sender as FGrid;
            try
            {
                // The voucher-popup path runs only for grids other than the mismatched and DNA
                // grids. For those two grids this whole block is skipped and control falls through
                // to the detailed-view block.
                if ((fg != fgMismatchedData) && (fg != fgDNAAccounts))
                {
                    // A negative column index skips the popup path, and the later block does
                    // nothing for these grids either, so such a click has no effect.
                    if (e.ColumnIndex >= 0)
                    {
                        // Clicks in the Select column return at once, so they never open a view.
                        if (fg.Columns[e.ColumnIndex].Name == "Select")
                            return;

                        int iHeaderId = 0;
                        int iVoucherType = (Convert.ToInt32(fg.GetText(e.RowIndex, "VType")));
                        string sInvNo = (Convert.ToString(fg.GetText(e.RowIndex, "InvNo")));

                        // The header id is looked up only when both the voucher type and the
                        // invoice number are present. Otherwise it stays 0 and the error message
                        // below is shown.
                        if (iVoucherType > 0 && !string.IsNullOrWhiteSpace(sInvNo))
                        {
                            iHeaderId = objBLGen.GetHeaderId(iCompId, iVoucherType, sInvNo);
                        }
                        // Both a positive voucher type and a positive header id are needed. The
                        // popup's document load is awaited before the handler returns.
                        if (iVoucherType > 0 && iHeaderId > 0)
                        {
                            wndVoucherPopup wnd = new wndVoucherPopup();
                            await wnd.LoadDocAsync(iVoucherType, iHeaderId);
                            return;
                        }
                        else
                        {
                            FMessageBox.Show("System can't show detailed view for this record.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure on the popup path is shown to the user and appended to the UI log
                // file with a timestamp, then the handler stops.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] FGridData_Click : " + ex.Message);
                return;
            }

            if ((fg == fgMismatchedData) || (fg == fgDNAAccounts))
            {
                // The same Select-column and header checks apply to the detailed-view path before
                // any row value is read.
                if (e.ColumnIndex >= 0)
                {
                    if (fg.Columns[e.ColumnIndex].Name == "Select")
                        return;
                    // A row index of -1 returns without action; only a real row supplies the cell
                    // values read below.
                    if (e.RowIndex != -1)
                    {
                        List<B2BIMPRCMInvoices> lstTemp = new List<B2BIMPRCMInvoices>();
                        List<GSTR2Report> lstDetailsDV = new List<GSTR2Report>();
                        List<GSTR2Report> lstDNAAccountsDetails = new List<GSTR2Report>();

                        // Rows with an empty InvNo cell open nothing.
                        if ((fg.GetText(e.RowIndex, "InvNo")).ToString() != "")
                        {
                            string sCustomerVendor = string.Empty;
                            string sBillNo = string.Empty;
                            string sMonth = string.Empty;

                            int VoucherType = Convert.ToInt32(fg.GetText(e.RowIndex, "VType"));
                            string sVNo = Convert.ToString(fg.GetText(e.RowIndex, "InvNo"));
                            string sVDate = Convert.ToString(fg.GetText(e.RowIndex, "InvDate"));
                            // Dashes in the grid date become slashes so the string comparisons
                            // below use the same separator as the lstDVGST dates, which are
                            // normalized the same way further down. For example, 05-08-2018
                            // becomes 05/08/2018.
                            sVDate = sVDate.Replace('-', '/');
                            string sGSTN = Convert.ToString(fg.GetText(e.RowIndex, "GSTIN"));

                            // BillNo and BillDate are read only for the mismatched grid. For the
                            // DNA grid both stay empty, which later selects the plain
                            // invoice-number lookup.
                            if (fg == fgMismatchedData)
                            {
                                sBillNo = Convert.ToString(fg.GetText(e.RowIndex, "BillNo"));
                                sMonth = Convert.ToString(fg.GetText(e.RowIndex, "BillDate"));
                                sMonth = sMonth.Replace('-', '/');
                            }

                            if (!string.IsNullOrWhiteSpace(sVNo))
                            {
                                if (fg == fgDAAccounts)
                                {
                                    lstTemp = lstB2BJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    if (lstTemp.Count() > 0)
                                    {
                                        for (int i = 0; i < lstTemp.Count(); i++)
                                        {
                                            lstDetailsDV.Add(new GSTR2Report()
                                            {
                                                VType = lstTemp[i].VType,
                                                VName = lstTemp[i].VName,
                                                InvNo = lstTemp[i].InvNo,
                                                InvDate = lstTemp[i].InvDate,
                                                BillNo = lstTemp[i].BillNo,
                                                BillDate = lstTemp[i].BillDate,
                                                GSTIN = lstTemp[i].GSTIN,
                                                CustomerVendor = lstTemp[i].CustomerVendor,
                                                BusinessType = lstTemp[i].BusinessType,
                                                HSNSAC = lstTemp[i].HSN,
                                                InvValue = Convert.ToDecimal(lstTemp[i].InvValue),
                                                TaxableValue = Convert.ToDecimal(lstTemp[i].TaxableValue),
                                                CGST = Convert.ToDecimal(lstTemp[i].CGST),
                                                SGST = Convert.ToDecimal(lstTemp[i].SGST),
                                                IGST = Convert.ToDecimal(lstTemp[i].IGST),
                                                Cess = Convert.ToDecimal(lstTemp[i].Cess),
                                                Rate = Convert.ToDecimal(lstTemp[i].Rate)
                                            });
                                        }
                                    }
                                }
                                else if (fg == fgMismatchedData)
                                {
                                    // CustomerVendor is passed through to the detailed view. An
                                    // empty cell leaves it as an empty string.
                                    if (Convert.ToString(fg.GetText(e.RowIndex, "CustomerVendor")) != "")
                                    {
                                        sCustomerVendor = Convert.ToString(fg.GetText(e.RowIndex, "CustomerVendor"));
                                    }

                                    //For Popup
                                    lstTemp = lstB2BJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.GSTIN == sGSTN && x.VType == VoucherType).ToList();
                                    // Every lstB2BJs row matching on invoice number, slash-form
                                    // date, GSTIN and voucher type is copied into a GSTR2Report,
                                    // so an invoice with several rows keeps them all. HSN is
                                    // mapped to HSNSAC, and the amount and rate fields are
                                    // converted to decimal.
                                    if (lstTemp.Count() > 0)
                                    {
                                        for (int i = 0; i < lstTemp.Count(); i++)
                                        {
                                            lstDetailsDV.Add(new GSTR2Report()
                                            {
                                                VType = lstTemp[i].VType,
                                                VName = lstTemp[i].VName,
                                                InvNo = lstTemp[i].InvNo,
                                                InvDate = lstTemp[i].InvDate,
                                                BillNo = lstTemp[i].BillNo,
                                                BillDate = lstTemp[i].BillDate,
                                                GSTIN = lstTemp[i].GSTIN,
                                                CustomerVendor = lstTemp[i].CustomerVendor,
                                                BusinessType = lstTemp[i].BusinessType,
                                                HSNSAC = lstTemp[i].HSN,
                                                InvValue = Convert.ToDecimal(lstTemp[i].InvValue),
                                                TaxableValue = Convert.ToDecimal(lstTemp[i].TaxableValue),
                                                CGST = Convert.ToDecimal(lstTemp[i].CGST),
                                                SGST = Convert.ToDecimal(lstTemp[i].SGST),
                                                IGST = Convert.ToDecimal(lstTemp[i].IGST),
                                                Cess = Convert.ToDecimal(lstTemp[i].Cess),
                                                Rate = Convert.ToDecimal(lstTemp[i].Rate)
                                            });
                                        }
                                    }

                                    // Each lstDVGST date is rewritten in place with slashes. The
                                    // change stays in the shared list for later clicks, and dates
                                    // that are already normalized are left as they are.
                                    foreach (GSTR2Report gstr2report in lstDVGST)
                                    {
                                        string sDV_InvDate = gstr2report.InvDate;
                                        sDV_InvDate = sDV_InvDate.Replace('-', '/');
                                        gstr2report.InvDate = sDV_InvDate;
                                    }

                                    // When the row has both a bill number and a bill date,
                                    // lstDVGST is searched with that bill number against its InvNo
                                    // field; otherwise the row's own invoice number is used. GSTIN
                                    // must match in both cases and the date is not compared. For
                                    // example, a row with InvNo 101 and BillNo B-7 looks up InvNo
                                    // B-7.
                                    if (!string.IsNullOrEmpty(sBillNo) && !string.IsNullOrEmpty(sMonth))
                                    {
                                        lstDNAAccountsDetails = lstDVGST.Where(x => x.InvNo == sBillNo && x.GSTIN == sGSTN).ToList();
                                    }
                                    else
                                        lstDNAAccountsDetails = lstDVGST.Where(x => x.InvNo == sVNo && x.GSTIN == sGSTN).ToList();

                                }
                                else if (fg == fgDNAAccounts)
                                {
                                    // As on the mismatched path, a non-empty CustomerVendor cell
                                    // is carried into the view.
                                    if (Convert.ToString(fg.GetText(e.RowIndex, "CustomerVendor")) != "")
                                    {
                                        sCustomerVendor = Convert.ToString(fg.GetText(e.RowIndex, "CustomerVendor"));
                                    }

                                    foreach (GSTR2Report gstr2report in lstDVGST)
                                    {
                                        string sDV_InvDate = gstr2report.InvDate;
                                        sDV_InvDate = sDV_InvDate.Replace('-', '/');
                                        gstr2report.InvDate = sDV_InvDate;
                                    }

                                    // For the DNA grid, lstDVGST rows must match invoice number,
                                    // normalized date and GSTIN. lstDetailsDV stays empty on this
                                    // path because nothing adds to it here.
                                    lstDNAAccountsDetails = lstDVGST.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.GSTIN == sGSTN).ToList();
                                }

                                // The view receives both lists, the customer or vendor, the name
                                // of the clicked grid and the company name. ShowDialog below
                                // blocks until the view is closed.
                                string sCompanyName = GetGSTINCompanyName();

                                wndDetailedView wndDetailedview = new wndDetailedView(lstDNAAccountsDetails, lstDetailsDV, sCustomerVendor, fg.Name, sCompanyName, false, 0);
                                wndDetailedview.ShowDialog();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the rows of fgDNAAccounts for the selected month as one GST_DataNA header plus its
        /// detail list, stamped with the current user and the creation date and time.
        /// </summary>
        void btnDNAAccountsSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Spaces are stripped, then the last four characters are taken as the year and the
                // rest as the full month name. For example, "August 2018" becomes "August2018",
                // giving year 2018, month 8 and code "08", so iMonth = Convert.ToInt32("082018") =
                // 82018; "December 2018" gives 122018.
                string strMonthYear = cmbMonths.Text.Trim().Replace(" ", "");
                GST_DataNA objNA = new GST_DataNA();

                int iYear = Convert.ToInt32(strMonthYear.Substring(Math.Max(0, strMonthYear.Length - 4)));
                string sMonth = strMonthYear.Remove(Math.Max(0, strMonthYear.Length - 4));
                // The "MMMM" format parses with the current culture, the same culture BindcmbMonth
                // uses to write the names, so list entries round-trip. Any other text throws and
                // is reported by the catch.
                int iMonth = DateTime.ParseExact(sMonth, "MMMM", CultureInfo.CurrentCulture).Month;
                string sMonthCode = (iMonth.ToString().Length == 1 ? "0" + iMonth.ToString() : iMonth.ToString());
                objNA.iMonth = Convert.ToInt32(sMonthCode + iYear.ToString());
                // Convert.ToInt32 turns a missing UserId property (null) into 0.
                objNA.iUserId = Convert.ToInt32(Application.Current.Properties["UserId"]);

                // The creation date is formatted as dd/MM/yyyy text, then converted by
                // objBLDatetime into its Date type and from there into an integer. The time below
                // is handled the same way through TimeToInt.
                string sCDate = System.DateTime.Now.ToString("dd/MM/yyyy");
                Date dtCreated = objBLDatetime.StringToDate(sCDate);
                objNA.iCreatedDate = objBLDatetime.DateToInt(dtCreated);

                string sCTime = System.DateTime.Now.ToString("HH: mm:ss");
                objNA.iCreatedTime = objBLDatetime.TimeToInt(sCTime);

                List<GST_DataNADetails> lstNADetails = GetDNAAGridDataForTrans(fgDNAAccounts);
                // If the grid yields no detail rows, nothing is saved and no message appears.
                if (lstNADetails.Count > 0)
                {
                    // A positive return counts as success. Otherwise sError, filled through ref by
                    // the save call, is shown and the handler returns.
                    if (objBLG2.SaveGSTRTransactions(iCompId, objNA, lstNADetails, ref sError) > 0)
                    {
                        FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] btnDNAAccountsSave_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Exports the grid on the currently selected tab to Excel, named after the tab header,
        /// after asking the user to confirm.
        /// </summary>
        private void btnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sTabName = string.Empty;
                string sExcelName = string.Empty;

                FGrid fGrid = new FGrid();

                // The tab's Name is read by reflection on the selected item. A null selection
                // throws a NullReferenceException, which is caught below.
                sTabName = tcTotalGrids.SelectedItem.GetType().GetProperty("Name").GetValue(tcTotalGrids.SelectedItem).ToString();

                // Each of the ten tab names maps to its grid. Any other name leaves fGrid as the
                // new FGrid created above.
                switch (sTabName)
                {
                    case "tabitemMatchedData": { fGrid = fgMatchedData; break; }
                    case "tabitemMismatchedData": { fGrid = fgMismatchedData; break; }
                    case "tabitemDNAAccounts": { fGrid = fgDNAAccounts; break; }
                    case "tabitemDAAccounts": { fGrid = fgDAAccounts; break; }
                    case "tabitemImports": { fGrid = fgImports; break; }
                    case "tabitemReverseCharge": { fGrid = fgReverseCharge; break; }
                    case "tabitemNilRatedData": { fGrid = fgNilRatedData; break; }
                    case "tabitemAdvPaymentsRCMsupplies": { fGrid = fgAdvPaymentsRCMsupplies; break; }
                    case "tabitemAdvadjustedRCMSupplies": { fGrid = fgAdvadjustedRCMSupplies; break; }
                    case "tabitemITCReversal": { fGrid = fgITCReversal; break; }
                }

                // The workbook name is the tab's header text. The cast requires the selected item
                // to be a HeaderedContentControl, such as a TabItem.
                sExcelName = Convert.ToString(((HeaderedContentControl)tcTotalGrids.SelectedItem).Header);

                // With no rows the user is asked to load data first. Otherwise the export runs
                // only if the user answers Yes.
                if (fGrid.GridRows > 0)
                {
                    MessageBoxResult messageBoxResult = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        ExportToExcel(fGrid, sExcelName);
                    }
                }
                else { FMessageBox.Show("Load the data.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); return; }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] RBTabGSTR2A_OnClick : " + ex.Message);
            }
        }

        private void btnSaveFalg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selected tab is identified by its Name through reflection, as in
                // btnExportExcel_Click.
                switch (tcTotalGrids.SelectedItem.GetType().GetProperty("Name").GetValue(tcTotalGrids.SelectedItem).ToString())
                {
                    case "tabitemMatchedData":
                        {
                            break;
                        }

                    case "tabitemMismatchedData":
                        {
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] RBTabGSTR2A_OnClick : " + ex.Message);
            }
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the reconciliation settings as a modal window, so the handler continues
                // only after that window closes.
                wndReconciliationSettings wndSettings = new wndReconciliationSettings(0);
                wndSettings.ShowDialog();                
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] btnSetting_Click : " + Ex.Message);
            }
        }
        /// <summary>
        /// Runs before data is loaded and returns false after showing a message at the first failed
        /// check, or true when all checks pass. It resets and fills the shared fields sTagQry,
        /// sPrefGSTIN, iPrefPlaceofSupply, iMultiTag and sMultiCompanyName. The ref outputs
        /// sSEDates, iEnableCrDrBodyFldsQuery and iAggregateTurnover are filled only after the tag
        /// and GSTIN steps succeed.
        /// </summary>
        private bool FocusValidData(ref string sSEDates, ref int iEnableCrDrBodyFldsQuery, ref int iAggregateTurnover)
        {
            try
            {
                string stagemastername = string.Empty, sGSTIN1 = string.Empty, sFU = string.Empty, sDR = string.Empty;
                // create dataGridView columns.               
                this.CreateColumnsforDataGridViews();
                // These shared fields are reset to empty or -1 on every call so values from an
                // earlier month or tag selection do not carry into this run.
                sTagQry = string.Empty;
                sPrefGSTIN = string.Empty;
                iPrefPlaceofSupply = -1;
                iMultiTag = -1;
                string sAmendmentMonths = string.Empty;
                // The flag comes from the selected month text with spaces removed. When it is 1,
                // the old GSTIN and old state values are never used below; when it is 0, they may
                // be.
                iDamanDiuFlag = objBLGen.GetDamanDiuFlag(cmbMonths.Text.Replace(" ", ""));
                // A tag preference above -1 switches GSTIN resolution to the tag path. Otherwise
                // the company's own preference GSTIN and state code are used.
                if (objPref.iTag > -1)
                {
                    List<TagDetails> TagList = objBLPref.GetTagsData(iCompId, objPref.iTag, ref sError);
                    // A null tag list means the lookup failed, and sError is shown. An empty list
                    // leaves sTagQry empty and goes on to the field checks.
                    if (TagList != null)
                    {
                        if (TagList.Count() > 0)
                        {
                            string sTagMasterName = TagList[0].MasterName;
                            string sTmpPrefGSTIN = string.Empty;
                            bool bIsGroup = false;

                            // The selection and turnover checks apply only while the multi-entity
                            // tag control is enabled. Otherwise iMultiTag stays -1 when passed to
                            // the group lookup below.
                            if (foptMultyEntiyTag.IsEnabled == true)
                            {
                                if (foptMultyEntiyTag.SelectedID <= 0)
                                {
                                    FMessageBox.Show(sTagMasterName + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }
                                decimal fAggregateTurnOverLFY = 0; decimal fAggregateTurnOverAprJun = 0;
                                iMultiTag = foptMultyEntiyTag.SelectedID;
                                // One call returns the tag's GSTIN and, through ref, the group
                                // flag and both turnover figures.
                                sTmpPrefGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsGroup, ref fAggregateTurnOverLFY, ref fAggregateTurnOverAprJun, ref sError);
                                // A last-year turnover of zero or less stops validation and
                                // returns focus to the tag control.
                                if (fAggregateTurnOverLFY <= 0)
                                {
                                    FMessageBox.Show("Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sTagMasterName + ").", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }

                                int iOLDStateCode = 0;
                                sError = string.Empty;
                                // When iDamanDiuFlag is 1, the old GSTIN lookup is skipped and
                                // sOLDGSTIN is empty. Otherwise the old state code is returned
                                // through ref.
                                string sOLDGSTIN = iDamanDiuFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, foptMultyEntiyTag.SelectedID, ref iOLDStateCode, ref sError);
                                // The old GSTIN and old state code are used only when the flag is
                                // 0 and the old state code is 25. Every other case uses the tag
                                // GSTIN together with the state from GetMultiEnityTagStateIsGroup.
                                if ((iDamanDiuFlag == 0) && (iOLDStateCode == 25))
                                {
                                    if (string.IsNullOrEmpty(sOLDGSTIN))
                                    {
                                        FMessageBox.Show("Selected tag (" + sTagMasterName + ") OLD GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        foptMultyEntiyTag.Focus1();
                                        return false;
                                    }
                                    sPrefGSTIN = sOLDGSTIN;
                                    iPrefPlaceofSupply = iOLDStateCode;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(sTmpPrefGSTIN))
                                    {
                                        FMessageBox.Show("Selected tag (" + sTagMasterName + ") GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        foptMultyEntiyTag.Focus1();
                                        return false;
                                    }
                                    iPrefPlaceofSupply = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref bIsGroup, ref sError);
                                    sPrefGSTIN = sTmpPrefGSTIN;
                                }

                                if (string.IsNullOrEmpty(sTmpPrefGSTIN))
                                {
                                    FMessageBox.Show("Selected tag (" + sTagMasterName + ") GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    foptMultyEntiyTag.Focus1();
                                    return false;
                                }

                                // sMultiCompanyName is assigned only on this enabled-tag path.
                                sMultiCompanyName = objBLGen.GetMultiEnityTagGSTINIsGroupCmpName(iCompId, objPref.iTag, iMultiTag, ref sError);

                                // The tag's turnover figures overwrite the values held in objPref.
                                objPref.fAggregateTurnOverLFY = fAggregateTurnOverLFY;
                                objPref.fAggregateTurnOverAprJun = fAggregateTurnOverAprJun;
                            }
                            // A null result means the lookup failed and stops validation. An empty
                            // string is replaced by the selected tag id alone; for example, ""
                            // with iMultiTag 12 becomes "12".
                            string invIDS = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref sError);
                            if (invIDS != null)
                            {
                                if (string.IsNullOrEmpty(invIDS))
                                    invIDS = iMultiTag.ToString();
                            }
                            else
                            {
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            // sTagQry is built from the tag preference and those ids.
                            sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, invIDS);
                        }
                    }
                    else
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    int iOLDStateCode = 0;
                    // TryParse leaves iOLDStateCode at 0 when sOLDStateCode is empty or not a
                    // number, and 0 selects the current GSTIN below.
                    if (int.TryParse(objPref.sOLDStateCode, out iOLDStateCode)) { }
                    if ((iDamanDiuFlag == 0) && (iOLDStateCode > 0))
                    {
                        sPrefGSTIN = objPref.sOLDGSTIN;
                        iPrefPlaceofSupply = iOLDStateCode;
                    }
                    else
                    {
                        sPrefGSTIN = objPref.sGSTIN;
                        // An empty state code gives place of supply 0. A non-numeric one throws,
                        // and the catch turns that into a false result.
                        iPrefPlaceofSupply = string.IsNullOrEmpty(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
                    }
                }

                // A wait cursor covers the queries below. Each message box inside switches back to
                // the arrow cursor while it is open.
                using (new OverrideCursor(Cursors.Wait))
                {
                    string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                    // Builds the date-range query for the selected month and returns the two flags
                    // to the caller through ref. The first flag is then passed to the field check.
                    sSEDates = objBLG1.GetSEDatesQry(cmbMonths.Text.Replace(" ", ""), ref iEnableCrDrBodyFldsQuery, ref iAggregateTurnover);
                    // A non-empty result lists missing GST fields. That text is written to the
                    // GSTMissingFields log, the log is opened, and validation fails. A null result
                    // means the check itself failed, and sError is shown instead.
                    StringBuilder objstrBldGSTFieldsValid = objBLGen.CheckGSTFieldsValid(iCompId, ref sError, iEnableCrDrBodyFldsQuery);
                    if (objstrBldGSTFieldsValid != null)
                    {
                        if (objstrBldGSTFieldsValid.ToString().Trim() != "")
                        {
                            if (objstrBldGSTFieldsValid.ToString().Trim() != "")
                                SetLog.Log("GSTMissingFields", " GSTMissingFields : " + objstrBldGSTFieldsValid.ToString());

                            // A null return from GSTLogOpen means the log could not be opened, so
                            // sError is shown.
                            if (objBLGen.GSTLogOpen("GSTMissingFields", ref sError) == null)
                            {
                                using (new OverrideCursor(Cursors.Arrow))
                                {
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            return false;
                        }
                    }
                    else
                    {
                        using (new OverrideCursor(Cursors.Arrow))
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                using (new OverrideCursor(Cursors.Arrow))
                {
                }
                // Any exception is shown, logged with a timestamp and reported as a failed
                // validation.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] RBTabGSTR1_OnClick : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Initializing Ribbon
        /// </summary>
        private void InitializeRibbon()
        {
            try
            {
                int iTabID = 0, iGroupID = 0;

                // Builds one ribbon tab with five groups, each holding one image-and-text button.
                // The button names, such as btnOnlineRECO, are the keys later passed to
                // DisableButton.
                iTabID = RBTabGSTR2A.AddTab("GSTR2");
                iGroupID = RBTabGSTR2A.AddGroup("FocusData", 1, 1, false, iTabID);
                RBTabGSTR2A.AddImageandTextButton("Focus Data", "btnFocusData", iGroupID, "/DradeVel.BL;component/Images/Refresh.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabID);

                iGroupID = RBTabGSTR2A.AddGroup("Filter", 1, 1, false, iTabID);
                RBTabGSTR2A.AddImageandTextButton("Filter ", "btnFilter", iGroupID, "/DradeVel.BL;component/Images/Filter.png", 0, 0, 1, 1, 25, enumTextImageRelation.ImageAboveText, false, false, iTabID);

                iGroupID = RBTabGSTR2A.AddGroup("OfflineRECO", 1, 1, false, iTabID);
                RBTabGSTR2A.AddImageandTextButton("Offline RECO", "btnOfflineRECO", iGroupID, "/DradeVel.BL;component/Images/Down1.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabID);

                iGroupID = RBTabGSTR2A.AddGroup("OnlineRECO", 1, 1, false, iTabID);
                RBTabGSTR2A.AddImageandTextButton("Online RECO", "btnOnlineRECO", iGroupID, "/DradeVel.BL;component/Images/Down1.png", 0, 0, 1, 1, 30, enumTextImageRelation.ImageAboveText, false, false, iTabID);

                iGroupID = RBTabGSTR2A.AddGroup("Close", 1, 2, false, iTabID);
                RBTabGSTR2A.AddImageandTextButton("Close", "btnClose", iGroupID, "/DradeVel.BL;component/Images/Exit.png", 0, 0, 1, 2, 30, enumTextImageRelation.ImageAboveText, false, false, iTabID);

                // The ribbon is then shown in toolbar form under the given title.
                RBTabGSTR2A.ConvertToToolBar();
                RBTabGSTR2A.Title = "  GSTR2";

                // Defaults assume offline mode: the single-month label and a hidden period panel.
                lblAsonMonth.Content = "For the Month";
                pnlForPeriod.Visibility = Visibility.Collapsed;

                // Online mode needs both stored return credentials for the company and tag and
                // GSTNConstants.GSTReturnsAPIEnable. Only then does bReturnsOnline become true and
                // the period panel appear. With no credentials at all, the online reconciliation
                // button is disabled.
                lstGSTROnlineMastersData = objBLPref.GetReturnsCredentials(iCompId, objPref.iTag, ref sError);
                if (lstGSTROnlineMastersData.Count > 0)
                {
                    if (GSTNConstants.GSTReturnsAPIEnable)
                    {
                        bReturnsOnline = true;
                        lblAsonMonth.Content = "As on Month";
                        pnlForPeriod.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    RBTabGSTR2A.DisableButton("btnOnlineRECO");
                }

                // Without online returns, the action combos and the action and save buttons of the
                // matched and mismatched tabs are hidden.
                if (!bReturnsOnline)
                {
                    HideOnlineReturns();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] InitializeRibbon : " + ex.Message);
            }
        }

        void HideOnlineReturns()
        {
            // Only visibility changes here; the controls keep their items and state.
            cmbMatchedActions.Visibility = Visibility.Collapsed;
            btnMatchedAction.Visibility = Visibility.Collapsed;
            btnMatchedSave.Visibility = Visibility.Collapsed;
            cmbMismatchedActions.Visibility = Visibility.Collapsed;
            btnMismatchedAction.Visibility = Visibility.Collapsed;
            btnMismatchedSave.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Fills cmbMonths with "Month Year" entries from the start month forward. The list ends at
        /// the current month, or at the end of the accounting year when preferences for the next
        /// year id exist.
        /// </summary>
        private void BindcmbMonth()
        {
            try
            {
                BL_Registry objBLRegistry = new BL_Registry();
                List<string> lstTxnMonthYears = new List<string>();
                int iYearID = GetiYearID.iYearID;
                string sMtMonthYear = string.Empty;
                string sAccountingYear = string.Empty;
                bool bIs2019ExistLatest = false;
                bool bIsMonthStarted = false;

                // Start defaults to July 2017. An accounting year whose first four characters are
                // not 2017 starts in April of that year; for example, a value beginning 2018
                // starts at April 2018.
                int iYear = 2017;
                int iMonth = 7; //July 2017   

                GSTPreferences objYearPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                if (objYearPref != null)
                {
                    sAccountingYear = objYearPref.sAccountingYear;
                    sAccountingYear = sAccountingYear.Substring(0, 4);
                    if (sAccountingYear != "2017")
                    {
                        iYear = Convert.ToInt32(sAccountingYear);
                        iMonth = 4;
                    }
                }

                int iNextYearid = iYearID + 1;
                // The query returns 1 when exactly one cGST_Preferences row exists for the next
                // year id, and 0 otherwise.
                string sQry = "SELECT case when count(*) = 1 then 1 else 0 end db FROM cGST_Preferences WHERE iYearId =" + iNextYearid.ToString() + "";
                System.Data.DataSet dsYear = objBLRegistry.GetData(sQry, ref sError, iCompId);

                if (dsYear != null)
                {
                    if (dsYear.Tables[0].Rows.Count > 0)
                        bIs2019ExistLatest = Convert.ToInt32(dsYear.Tables[0].Rows[0][0]) > 0 ? false : true;

                    if (bIs2019ExistLatest)
                    {
                        if (iYear < 2017)
                        {
                            iYear = 2017; iMonth = 7;
                        }
                    }
                }
                // The loop ends once the last added entry equals the current month and year. Both
                // strings use the same culture's month names.
                while (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month) + " " + System.DateTime.Now.Year.ToString()
                    != sMtMonthYear)
                {
                    // When next-year preferences exist, the list stops at March. After December
                    // rolls over, reaching April again breaks before that April is added, so an
                    // April 2018 start yields April 2018 to March 2019 when today is later than
                    // that.
                    if (!bIs2019ExistLatest && bIsMonthStarted && iMonth == 4)
                        break;

                    sMtMonthYear = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth) + " " + iYear.ToString();
                    lstTxnMonthYears.Add(sMtMonthYear);

                    // The loop also stops after adding a month that is not earlier than today's
                    // month, in a year not earlier than today's year. For example, on a November
                    // 2018 date, adding November 2018 ends the loop.
                    if ((System.DateTime.Now.Year <= (Convert.ToInt32(iYear)))
                        && (System.DateTime.Now.Month <= (iMonth)))
                        break;

                    iMonth += 1;
                    // After December, the month wraps to January of the next year, and
                    // bIsMonthStarted records that the rollover has happened.
                    if (iMonth == 13)
                    {
                        iMonth = 1; iYear++; bIsMonthStarted = true;
                    }
                }

                cmbMonths.ItemsSource = lstTxnMonthYears;
                // No month is preselected, so the user must pick one. The DNA save handler parses
                // the chosen text.
                cmbMonths.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [grdMainGSTR2A] BindcmbMonth : " + ex.Message);
            }
        }
    }
}
