/*
 * Fills the bulk e-invoice grid from a list of invoice records and handles the ribbon buttons that
 * act on the rows selected in it. Refresh rebuilds the columns, rebinds the data and turns
 * Generate, Print and Cancel on or off depending on whether binding reported a message. Generate,
 * Cancel and Print each read the ticked rows back out of the grid by column name into
 * BulkEInvoiceData objects, so the column names written during binding must match the ones read
 * here. Generate then passes the rows without an IRN to GenerateBulkInvoice after CDID, gateway
 * and taxpayer checks. Cancel handles exactly one row and calls CancelEInvoiceEWayBill. Print
 * builds lstEINVEWBPrint and prints it through a PrintDocument wired to
 * printBulkEwayBill_PrintPage, using the shared iPrintDoc and bPrintPage fields.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Path = System.IO.Path;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Controls;
using static DradeVel.DataStructs.GSTJSONS;
using TaxpayerValidate = Focus.GSTN.API.Models.EWayBill.TaxpayerValidate;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdBulkEInvoice.xaml
    /// </summary>
    /// 
    public partial class grdBulkEInvoice : Grid
    {
        #region function

        /// <summary>
        /// Writes one grid row per record, in list order, with a one-based serial number in iSId,
        /// visible invoice columns and helper columns (ids, types, dates) that the button handlers
        /// read back later. An empty list leaves the grid as it is. Any exception stops binding
        /// part way, so rows already written stay filled, and the error is logged and shown instead
        /// of being thrown to the caller.
        /// </summary>
        private void BindBulkEInvoiceFGrid(List<BulkEInvoiceData> lsteInvoiceData)
        {
            try
            {
                // The wait cursor is restored when the using block is disposed, including when an
                // exception leaves it.
                using (new OverrideCursor(Cursors.Wait))
                {
                    if (lsteInvoiceData.Count > 0)
                    {
                        for (int i = 0; i < lsteInvoiceData.Count; i++)
                        {
                            // Rows 0 to 17 are written without adding a row, so the grid must
                            // already hold at least 18 rows. From index 18 on, each record first
                            // appends a row. For example, 20 records append 2 rows, for indexes 18
                            // and 19.
                            if (i > 17)
                            {
                                fgBulkEInvoice.AddRowToGrid();
                            }
                            int iTempValue = 0;

                            // The serial number is the list position plus one. The button handlers
                            // use this column to tell whether the grid is empty.
                            fgBulkEInvoice.SetCellText(i, "iSId", i + 1);
                            fgBulkEInvoice.SetCellText(i, "sVoucherName", lsteInvoiceData[i].VoucherName);
                            fgBulkEInvoice.SetCellText(i, "sSupplyType", lsteInvoiceData[i].SupplyType);
                            fgBulkEInvoice.SetCellText(i, "sVoucherNo", lsteInvoiceData[i].VoucherNo);
                            fgBulkEInvoice.SetCellText(i, "sVoucherDate", lsteInvoiceData[i].VoucherDate);
                            fgBulkEInvoice.SetCellText(i, "sCustomerName", lsteInvoiceData[i].CustomerName);
                            // The taxable value is shown with exactly two decimals in invariant
                            // culture, so 1234.5 becomes "1234.50" whatever the user's locale is.
                            fgBulkEInvoice.SetCellText(i, "dTaxableValue", Convert.ToDecimal(lsteInvoiceData[i].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));

                            fgBulkEInvoice.SetCellText(i, "sEWBNumber", lsteInvoiceData[i].EWBNumber);

                            fgBulkEInvoice.SetCellText(i, "sAckNo", lsteInvoiceData[i].AckNo);

                            fgBulkEInvoice.SetCellText(i, "sIRNNumber", lsteInvoiceData[i].IRNNumber);
                            fgBulkEInvoice.SetCellText(i, "sEINVCancelDt", lsteInvoiceData[i].EINVCancelDt);
                            
                            // The reset keeps a value parsed for the previous record from being
                            // used when TryParse fails.
                            iTempValue = 0;
                            // The stored reason is a numeric id that is turned into its name
                            // through lstReasonC. Text that is not a number, zero, a negative
                            // number or an id missing from lstReasonC all show a blank reason. For
                            // example, "2" shows the Name of the entry with ID 2.
                            if (int.TryParse(lsteInvoiceData[i].EINVReason, out iTempValue) && iTempValue > 0)
                            {
                                if (lstReasonC.Where(x=>x.ID == iTempValue).Count() > 0)
                                {
                                    fgBulkEInvoice.SetCellText(i, "sEINVReason", lstReasonC.Where(x => x.ID == iTempValue).ToList()[0].Name);
                                }
                                else
                                {
                                    fgBulkEInvoice.SetCellText(i, "sEINVReason", "");
                                }
                            }
                            else
                            {
                                fgBulkEInvoice.SetCellText(i, "sEINVReason", "");
                            }

                            // EWBEnabled is 1 when the record's VType is among the Ids in
                            // lstEWBVTypes and 0 otherwise, which flags per row whether its
                            // voucher type belongs to that list.
                            if (lstEWBVTypes.Where(x => x.Id == lsteInvoiceData[i].VType).Count() > 0)
                            {
                                fgBulkEInvoice.SetCellText(i, "EWBEnabled", 1);
                            }
                            else
                            {
                                fgBulkEInvoice.SetCellText(i, "EWBEnabled", 0);
                            }

                            // The columns from here on carry the identifiers, types and e-Way Bill
                            // dates that Generate, Cancel and Print read back with GetText.
                            // Renaming any of them here means renaming it in those branches too.
                            fgBulkEInvoice.SetCellText(i, "iHeaderId", lsteInvoiceData[i].HeaderId);
                            // VType is stored as its integer text so that Convert.ToInt16 can read
                            // it back in the button handlers.
                            fgBulkEInvoice.SetCellText(i, "iVType", Convert.ToInt32(lsteInvoiceData[i].VType).ToString());
                            fgBulkEInvoice.SetCellText(i, "VoucherType", lsteInvoiceData[i].VoucherType);
                            fgBulkEInvoice.SetCellText(i, "iTransactionType", lsteInvoiceData[i].TransactionType);
                            fgBulkEInvoice.SetCellText(i, "EWBDistance", lsteInvoiceData[i].EWBDistance);
                            fgBulkEInvoice.SetCellText(i, "EWBGenDt", lsteInvoiceData[i].EWBGenDt);
                            fgBulkEInvoice.SetCellText(i, "EWBValiduptoDt", lsteInvoiceData[i].EWBValiduptoDt);
                            fgBulkEInvoice.SetCellText(i, "EWBCancelDt", lsteInvoiceData[i].EWBCancelDt);
                            fgBulkEInvoice.SetCellText(i, "AckDt", lsteInvoiceData[i].AckDt);
                            fgBulkEInvoice.SetCellText(i, "NNEType", lsteInvoiceData[i].NNEType);
                            fgBulkEInvoice.SetCellText(i, "ServiceItemsOnly", lsteInvoiceData[i].ServiceItemsOnly);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is written to the log file first and then shown to the user in a
                // message box.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindEWayBillFGrid : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles every ribbon button on this tab by switching on the clicked button's Name. A
        /// sender that is not an FButton leaves selectedBbutton null, and reading Name then throws
        /// into the outer catch. Each branch except Close runs under a wait cursor. A return inside
        /// a using block still disposes it, so the cursor is restored on every early exit.
        /// </summary>
        private void RBTabBulkEInvoice_OnClick(object sender, MouseEventArgs e)
        {

            try
            {
                // The shared validation message is cleared at the start of every click.
                sValidationMsg = string.Empty;

                FButton selectedBbutton = sender as FButton;

                switch (selectedBbutton.Name)
                {
                    case "btnRefresh":

                        // A refresh only goes ahead when the entry data passes IsValidEntryData.
                        // Otherwise the grid and the ribbon buttons keep their current state.
                        if (IsValidEntryData() == false)
                        {
                            break;
                        }

                        using (new OverrideCursor(Cursors.Wait))
                        {
                            // The e-Way Bill checkbox is cleared before the columns are recreated
                            // and the data rebound, so every refresh starts with IRN-only mode.
                            chkEWBeInvoice.IsChecked = false;
                            CreateColumnsForBulkEInvoiceFGrid();
                            // BindFocusDataToGrid returns an empty string on success. Any
                            // non-empty message disables Generate, Print and Cancel, so these can
                            // only be used on a grid that loaded without a message.
                            String sDisplayMsg = BindFocusDataToGrid();
                            if (sDisplayMsg == "")
                            {
                                RBTabeWayBill.EnableButton("btnGenerate");
                                RBTabeWayBill.EnableButton("btnPrint");
                                RBTabeWayBill.EnableButton("btnCancel");
                            }
                            else
                            {

                                RBTabeWayBill.DisableButton("btnGenerate");
                                RBTabeWayBill.DisableButton("btnPrint");
                                RBTabeWayBill.DisableButton("btnCancel");
                            }
                        }
                        break;

                    case "btnGenerate":
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            try
                            {
                                string sMultyCDIDOrGST = string.Empty;

                                // The grid counts as empty when its iSId column has no values.
                                // That case falls to the "No data found" message.
                                if (IsEmptyFGrid("iSId", fgBulkEInvoice) == false)
                                {

                                    // At least one ticked Select checkbox is required. Return
                                    // leaves the whole handler, and the wait cursor is restored on
                                    // the way out.
                                    if (GetFGridCheckBoxCheckedCount("Select", fgBulkEInvoice) == 0)
                                    {
                                        FMessageBox.Show("Selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }

                                    var lstBulkEwaybillData = new List<BulkEInvoiceData>();

                                    int iEInvGenCount = 0;

                                    // Every grid row is scanned, including blank rows. Blank rows
                                    // are skipped further down because their VoucherType cell is
                                    // empty.
                                    long lnTotalRows = Convert.ToInt64(fgBulkEInvoice.GridRows.ToString());

                                    for (int i = 0; i < lnTotalRows; i++)
                                    {
                                        string sSelectChk = Convert.ToString(fgBulkEInvoice.GetText(i, "Select"));


                                        // The Select cell is read as text and compared with "true"
                                        // without regard to case, so only ticked rows are
                                        // collected.
                                        if (sSelectChk.ToLower().Equals("true"))
                                        {
                                            string sVoucherType = Convert.ToString(fgBulkEInvoice.GetText(i, "VoucherType"));
                                            // Rows without a voucher type hold no invoice and are
                                            // ignored even when ticked.
                                            if (sVoucherType != "")
                                            {
                                                object sVoucherName = fgBulkEInvoice.GetText(i, "sVoucherName");
                                                object sVoucherNo = fgBulkEInvoice.GetText(i, "sVoucherNo");
                                                object sIRNNumber = fgBulkEInvoice.GetText(i, "sIRNNumber");
                                                object sEWBNumber = fgBulkEInvoice.GetText(i, "sEWBNumber");
                                                object iHeaderId = fgBulkEInvoice.GetText(i, "iHeaderId");
                                                object iVType = fgBulkEInvoice.GetText(i, "iVType");
                                                object iTransactionType = fgBulkEInvoice.GetText(i, "iTransactionType");
                                                object sSupplyType = fgBulkEInvoice.GetText(i, "sSupplyType");

                                                // The Convert.ToInt16 and Convert.ToInt32 calls
                                                // assume the helper columns hold numeric text as
                                                // written during binding. Non-numeric text throws
                                                // into the catch of this branch.
                                                var objEInvData = new BulkEInvoiceData
                                                {
                                                    VoucherNo = Convert.ToString(sVoucherNo),
                                                    VoucherName = Convert.ToString(sVoucherName),
                                                    IRNNumber = Convert.ToString(sIRNNumber),
                                                    EWBNumber = Convert.ToString(sEWBNumber),
                                                    HeaderId = Convert.ToInt32(iHeaderId),
                                                    VoucherType = Convert.ToInt16(sVoucherType),
                                                    VType = Convert.ToInt16(iVType),
                                                    TransactionType = Convert.ToInt16(iTransactionType),
                                                    SupplyType = Convert.ToString(sSupplyType)
                                                };
                                                // Only rows with an empty IRN are queued, so rows
                                                // that already have an IRN are skipped without a
                                                // message. For example, with three ticked rows of
                                                // which one has an IRN, two rows are queued and
                                                // iEInvGenCount is 2.
                                                if (objEInvData.IRNNumber == "")
                                                {
                                                    iEInvGenCount++;
                                                    //Bulk IRN Generation
                                                    lstBulkEwaybillData.Add(objEInvData);
                                                }
                                            }
                                        }
                                    }

                                    // A count of zero means every ticked row already had an IRN,
                                    // or none had a voucher type.
                                    if (iEInvGenCount <= 0)
                                    {
                                        FMessageBox.Show("IRN is already generated for selected invoice(s)", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        return;
                                    }

                                    string s = "";
                                    // The confirmation text says whether e-Way Bills will be
                                    // generated along with the IRNs, depending on the e-Way Bill
                                    // checkbox.
                                    if (chkEWBeInvoice.IsChecked == true)
                                    {
                                        s = "Do you want to generate IRN and e-Way Bill for selected voucher(s)?";
                                    }
                                    else
                                    {
                                        s = "Do you want to generate IRN for selected voucher(s)?";
                                    }

                                    if (FMessageBox.Show(s, "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                                    {
                                        // The checkbox is passed to GenerateBulkInvoice as 1 when
                                        // ticked and 0 otherwise.
                                        int iEWbCheck = chkEWBeInvoice.IsChecked == true ? 1 : 0;
                                        // The multi-entity tag selection is converted to an
                                        // integer. Non-numeric text throws into the catch of this
                                        // branch.
                                        int iMultyEntiyTagCode = Convert.ToInt16(foptMultyEntiyTag.SelectedID.ToString());

                                        //check for CDID to generate ewb
                                        string sCDID = objBLGen.GETFocus_CDID(false);
                                        // If the CDID text does not parse as a long, lnCDIDEWB
                                        // stays 0 and the check below stops generation.
                                        long lnCDIDEWB = 0;
                                        if (long.TryParse(sCDID, out lnCDIDEWB))
                                        {

                                        }
                                        // A zero CDID ends the handler before the gateway check
                                        // and before any generation.
                                        if (lnCDIDEWB == 0)
                                        {
                                            FMessageBox.Show("CDID is not available.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                            return;
                                        }

                                        //Gateway recharge
                                        FResult objFResult = new EWayBill().checkpaymentgateway();
                                        // The GSTIN lookup and taxpayer validation run only when
                                        // the gateway check returns Success. GenerateBulkInvoice
                                        // below is called whatever this check returns.
                                        if (objFResult.iStatus == (int)ResultStatus.Success)
                                        {
                                            string sGSTINS = string.Empty;

                                            // When objPref.iTag is positive, the GSTIN list comes
                                            // from the multi-entity lookup, but only if a tag code
                                            // is selected. With iTag positive and a tag code of 0,
                                            // sGSTINS stays empty. With iTag 0 or below, the
                                            // single GSTIN from objPref is used.
                                            if (objPref.iTag > 0)
                                            {
                                                if(iMultyEntiyTagCode > 0)
                                                {
                                                    sMultyCDIDOrGST = string.Empty;
                                                    bool bIsGroup = false;
                                                    decimal dAggregateTurnOverLFY = default, dAggregateTurnOverAprJun = default;
                                                    // sMultyCDIDOrGST is cleared before the call because
                                                    // the lookup fills it by reference, together with
                                                    // the group flag and the two turnover figures.
                                                    sGSTINS = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultyEntiyTagCode, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun,ref sMultyCDIDOrGST);
                                                }
                                            }
                                            else
                                            {
                                                sGSTINS = objPref.sGSTIN;
                                            }

                                            // The validation request combines the CDID checked
                                            // above, the company code derived from iCompId and the
                                            // GSTIN text chosen above.
                                            TaxpayerValidate objTaxpayerValidate = new TaxpayerValidate();
                                            objTaxpayerValidate.iCDIDNo = lnCDIDEWB;
                                            objTaxpayerValidate.sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                                            objTaxpayerValidate.sGSTINNo = sGSTINS;

                                            FResult objValidateFResult = new EWayBill().TaxPayerAPIValidate(objTaxpayerValidate);
                                            // Only the ErrorWithMsg status shows the two-option
                                            // dialog. Any other status goes straight on to
                                            // generation.
                                            if (objValidateFResult.iStatus == (int)ResultStatus.ErrorWithMsg)
                                            {
                                                string sFinalMsg = objValidateFResult.sMessage;
                                                FDtlsMessgebox objFDMsg = new FDtlsMessgebox();
                                                objFDMsg.AddOption("Recharge", "It will redirect to recharge page");
                                                objFDMsg.AddOption("Continue", "It will continue");
                                                objFDMsg.Show("Focus-eInvoice", sFinalMsg, string.Empty, false, true);

                                                int iSelectedOption = objFDMsg.SelectedOption;

                                                // Option 0, Recharge, opens the generated recharge
                                                // URL with the shell. Any other choice, including
                                                // Continue, carries on to GenerateBulkInvoice.
                                                if (iSelectedOption == 0)
                                                {
                                                    string sCompanyCode = FConvert.CompanyCodeFromId(iCompId);
                                                    string sURL = new EWayBill().RechargeURLGeneration(lnCDIDEWB, sCompanyCode, "Focus9");
                                                    Process.Start(sURL);
                                                }
                                            }
                                        }
                                        // Generation is reached after a Yes answer and a non-zero
                                        // CDID, whatever the gateway and validation results were,
                                        // and works only on the rows queued above.
                                        GenerateBulkInvoice(iCompId, iEWbCheck, iMultyEntiyTagCode, lstBulkEwaybillData);
                                    }
                                } //Fetch Grid is empty
                                else
                                {
                                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    // Break leaves the switch. This catch handles errors in this
                                    // branch only, so they do not reach the outer catch and are
                                    // not logged.
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            }
                        }
                        break;

                    case "btnCancel":
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            try
                            {
                                // Cancel collects ticked rows the same way as Generate, with the
                                // e-Invoice cancel date added so that already cancelled invoices
                                // can be found.
                                if (IsEmptyFGrid("iSId", fgBulkEInvoice) == false)
                                {

                                    if (GetFGridCheckBoxCheckedCount("Select", fgBulkEInvoice) == 0)
                                    {
                                        FMessageBox.Show("Selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }

                                    var lstBulkInvoiceData = new List<BulkEInvoiceData>();

                                    long lnTotalRows = Convert.ToInt64(fgBulkEInvoice.GridRows.ToString());

                                    for (int i = 0; i < lnTotalRows; i++)
                                    {
                                        string sSelectChk = Convert.ToString(fgBulkEInvoice.GetText(i, "Select"));

                                        if (sSelectChk.ToLower().Equals("true"))
                                        {
                                            string sVoucherType = Convert.ToString(fgBulkEInvoice.GetText(i, "VoucherType"));
                                            if (sVoucherType != "")
                                            {
                                                object sVoucherName = fgBulkEInvoice.GetText(i, "sVoucherName");
                                                object sVoucherNo = fgBulkEInvoice.GetText(i, "sVoucherNo");
                                                object sIRNNumber = fgBulkEInvoice.GetText(i, "sIRNNumber");
                                                object sEWBNumber = fgBulkEInvoice.GetText(i, "sEWBNumber");
                                                object iHeaderId = fgBulkEInvoice.GetText(i, "iHeaderId");
                                                object iVType = fgBulkEInvoice.GetText(i, "iVType");
                                                object iTransactionType = fgBulkEInvoice.GetText(i, "iTransactionType");
                                                object sSupplyType = fgBulkEInvoice.GetText(i, "sSupplyType");
                                                object sEINVCancelDt = fgBulkEInvoice.GetText(i, "sEINVCancelDt");

                                                var objEInvData = new BulkEInvoiceData
                                                {
                                                    VoucherNo = Convert.ToString(sVoucherNo),
                                                    VoucherName = Convert.ToString(sVoucherName),
                                                    IRNNumber = Convert.ToString(sIRNNumber),
                                                    EWBNumber = Convert.ToString(sEWBNumber),
                                                    HeaderId = Convert.ToInt32(iHeaderId),
                                                    VoucherType = Convert.ToInt16(sVoucherType),
                                                    VType = Convert.ToInt16(iVType),
                                                    TransactionType = Convert.ToInt16(iTransactionType),
                                                    SupplyType = Convert.ToString(sSupplyType),
                                                    EINVCancelDt = Convert.ToString(sEINVCancelDt)
                                                };

                                                lstBulkInvoiceData.Add(objEInvData);
                                            }
                                        }
                                    }

                                    // If no ticked row has a voucher type, the list stays empty
                                    // and nothing else happens.
                                    if (lstBulkInvoiceData.Count > 0)
                                    {
                                        // Cancelling works on exactly one invoice at a time. Two
                                        // or more ticked rows are rejected before any
                                        // confirmation.
                                        if(lstBulkInvoiceData.Count > 1)
                                        {
                                            FMessageBox.Show("Too many checked rows to Cancel. Check only one checkbox to Cancel e-Invoice/e-Way Bill.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return;
                                        }

                                        //Check is already cancelled
                                        string sChkCancelMsg = "Do you want to cancel IRN for selected voucher?";
                                        if (chkEWBeInvoice.IsChecked == true)
                                        {
                                            // A row counts as already cancelled when its e-Invoice
                                            // cancel date is not blank. In that case every Select
                                            // checkbox is cleared before the message is shown.
                                            if (lstBulkInvoiceData.Where(x => string.IsNullOrWhiteSpace(x.EINVCancelDt)).Count() <= 0)
                                            {
                                                SelectUnselectAllInGrid(fgBulkEInvoice, false, false);
                                                FMessageBox.Show("IRN and e-Way Bill is already cancelled for selected invoice(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return;
                                            }
                                            // With the e-Way Bill checkbox ticked, the
                                            // confirmation also mentions the e-Way Bill. The
                                            // already-cancelled test is the same in both branches.
                                            sChkCancelMsg = "Do you want to cancel IRN and e-Way Bill for selected voucher?";
                                        }
                                        else
                                        {
                                            if (lstBulkInvoiceData.Where(x => string.IsNullOrWhiteSpace(x.EINVCancelDt)).Count() <= 0)
                                            {
                                                SelectUnselectAllInGrid(fgBulkEInvoice, false, false);
                                                FMessageBox.Show("IRN is already cancelled for selected invoice(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return;
                                            }
                                        }

                                        // Answering No ends the handler without changes.
                                        if (FMessageBox.Show(sChkCancelMsg, "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                                        {
                                            return;
                                        }

                                        // CancelEInvoiceEWayBill sets iSuccessCnt by reference,
                                        // and its value decides whether the grid is reloaded.
                                        int iSuccessCnt = 0;

                                        CancelEInvoiceEWayBill(lstBulkInvoiceData, ref iSuccessCnt);

                                        //Clear grid
                                        if (iSuccessCnt > 0)
                                        {
                                            // After at least one successful cancellation, the
                                            // checkbox is cleared and the grid rebuilt so the new
                                            // cancel date is shown. The message returned by
                                            // BindFocusDataToGrid is not checked here, so the
                                            // ribbon buttons keep their state.
                                            chkEWBeInvoice.IsChecked = false;
                                            CreateColumnsForBulkEInvoiceFGrid();
                                            BindFocusDataToGrid();
                                        }
                                    }


                                } //Fetch Grid is empty
                                else
                                {
                                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    break;
                                }

                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            }
                        }
                        break;

                    case "btnPrint":
                        using (new OverrideCursor(Cursors.Wait))
                        {
                            try
                            {
                                if (IsEmptyFGrid("iSId", fgBulkEInvoice) == false)
                                {

                                    if (GetFGridCheckBoxCheckedCount("Select", fgBulkEInvoice) == 0)
                                    {
                                        FMessageBox.Show("Selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }

                                   
                                    // bPrintPage is set to true only after a print job is sent, so
                                    // the success message appears only when the print dialog was
                                    // confirmed.
                                    bPrintPage = false;
                                    
                                    var lstBulkInvoiceData = new List<BulkEInvoiceData>();

                                    // The loop reads more columns than Cancel does because the
                                    // print records need the acknowledgement, distance and e-Way
                                    // Bill dates.
                                    long lnTotalRows = Convert.ToInt64(fgBulkEInvoice.GridRows.ToString());

                                    for (int i = 0; i < lnTotalRows; i++)
                                    {
                                        string sSelectChk = Convert.ToString(fgBulkEInvoice.GetText(i, "Select"));


                                        if (sSelectChk.ToLower().Equals("true"))
                                        {
                                            string sVoucherType = Convert.ToString(fgBulkEInvoice.GetText(i, "VoucherType"));
                                            if (sVoucherType != "")
                                            {
                                                object sVoucherName = fgBulkEInvoice.GetText(i, "sVoucherName");
                                                object sVoucherNo = fgBulkEInvoice.GetText(i, "sVoucherNo");
                                                object sIRNNumber = fgBulkEInvoice.GetText(i, "sIRNNumber");
                                                object sAckNo = fgBulkEInvoice.GetText(i, "sAckNo");
                                                object sAckDt = fgBulkEInvoice.GetText(i, "AckDt");
                                                object sEWBNumber = fgBulkEInvoice.GetText(i, "sEWBNumber");
                                                object sEWBDistance = fgBulkEInvoice.GetText(i, "EWBDistance");
                                                object iHeaderId = fgBulkEInvoice.GetText(i, "iHeaderId");
                                                object iVType = fgBulkEInvoice.GetText(i, "iVType");
                                                object iTransactionType = fgBulkEInvoice.GetText(i, "iTransactionType");
                                                object sSupplyType = fgBulkEInvoice.GetText(i, "sSupplyType");
                                                object sEWBGenDt = fgBulkEInvoice.GetText(i, "EWBGenDt");
                                                object sEWBValiduptoDt = fgBulkEInvoice.GetText(i, "EWBValiduptoDt");
                                                object sEWBCancelDt = fgBulkEInvoice.GetText(i, "EWBCancelDt");
                                                object sEINVCancelDt = fgBulkEInvoice.GetText(i, "sEINVCancelDt");

                                                var objEInvData = new BulkEInvoiceData
                                                {
                                                    VoucherNo = Convert.ToString(sVoucherNo),
                                                    VoucherName = Convert.ToString(sVoucherName),
                                                    IRNNumber = Convert.ToString(sIRNNumber),
                                                    AckNo = Convert.ToString(sAckNo),
                                                    AckDt = Convert.ToString(sAckDt),
                                                    EWBNumber = Convert.ToString(sEWBNumber),
                                                    EWBDistance = Convert.ToInt32(sEWBDistance),
                                                    HeaderId = Convert.ToInt32(iHeaderId),
                                                    VoucherType = Convert.ToInt16(sVoucherType),
                                                    VType = Convert.ToInt16(iVType),
                                                    TransactionType = Convert.ToInt16(iTransactionType),
                                                    SupplyType = Convert.ToString(sSupplyType),
                                                    EWBGenDt = Convert.ToString(sEWBGenDt),
                                                    EWBValiduptoDt = Convert.ToString(sEWBValiduptoDt),
                                                    EWBCancelDt = Convert.ToString(sEWBCancelDt),
                                                    EINVCancelDt = Convert.ToString(sEINVCancelDt)
                                                };

                                                lstBulkInvoiceData.Add(objEInvData);
                                            }
                                        }
                                    }

                                    if (lstBulkInvoiceData != null && lstBulkInvoiceData.Count > 0)
                                    {
                                        // Only rows that already have an e-Way Bill number are
                                        // kept. For example, three ticked rows of which one has an
                                        // e-Way Bill leave one row to print.
                                        lstBulkInvoiceData = lstBulkInvoiceData.Where(x => !string.IsNullOrWhiteSpace(x.EWBNumber)).ToList();
                                        if (!(lstBulkInvoiceData.Count > 0))
                                        {
                                            FMessageBox.Show("e-Way Bill is not generated for selected invoice(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            break;
                                        }
                                        else if (FMessageBox.Show("Do you want to print e-Way Bill for selected voucher(s)?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                                        {
                                            break;
                                        }

                                        // A new list is assigned to the shared field for each
                                        // print run, so records from an earlier run are not
                                        // printed again.
                                        lstEINVEWBPrint = new List<EInvoiceEWayBillPrint>();
                                        foreach (BulkEInvoiceData objEInvdata in lstBulkInvoiceData)
                                        {
                                            string sSPLYTY = "";
                                            // The supply type passed for printing is set only for
                                            // VType 1. The codes EXPWP, EXPWOP, SEZWP, SEZWOP and
                                            // DEXP are passed as "EXP", any other code as it is,
                                            // for example "SEZWOP" becomes "EXP" and "B2B" stays
                                            // "B2B". Any other VType passes an empty string.
                                            if (objEInvdata.VType == 1)
                                            {
                                                if (objEInvdata.SupplyType == "EXPWP" || objEInvdata.SupplyType == "EXPWOP" || objEInvdata.SupplyType == "SEZWP" || objEInvdata.SupplyType == "SEZWOP" || objEInvdata.SupplyType == "DEXP")
                                                {
                                                    sSPLYTY = "EXP";
                                                }
                                                else
                                                {
                                                    sSPLYTY = objEInvdata.SupplyType;
                                                }
                                            }

                                            int iEINVEWBHSNCount = 0;
                                            // The business layer returns the e-Way Bill JSON for
                                            // the voucher and sets iEINVEWBHSNCount by reference.
                                            // An empty result leaves the voucher out of the print
                                            // list.
                                            string sJSON = _BLEInvoice.GetPrintEwayBillJSON(iCompId, objEInvdata.VoucherType, objEInvdata.VoucherNo, sSPLYTY, objPref, ref iEINVEWBHSNCount);

                                            if (!string.IsNullOrEmpty(sJSON))
                                            {
                                                lstEINVEWBPrint.Add(new EInvoiceEWayBillPrint()
                                                {
                                                    sIRN = objEInvdata.IRNNumber,
                                                    sAckNo = objEInvdata.AckNo,
                                                    sAckDt = objEInvdata.AckDt,
                                                    sEWBJSON = sJSON,
                                                    iDistance = objEInvdata.EWBDistance,
                                                    sEWayBillNo = objEInvdata.EWBNumber,
                                                    sEWayBillDate = objEInvdata.EWBGenDt,
                                                    sEWayBillValidUpto = objEInvdata.EWBValiduptoDt,
                                                    sEWayBillCancelDate = objEInvdata.EWBCancelDt,
                                                    iEINVEWBHSNCount = iEINVEWBHSNCount,
                                                });
                                            }
                                        }

                                        // An empty list means no selected voucher returned JSON,
                                        // which is reported as a failed print.
                                        if (lstEINVEWBPrint.Count > 0)
                                        {
                                            try
                                            {
                                                // The page counter is reset before each print job.
                                                iPrintDoc = 0;
                                                iPrintDoc = 0;
                                                PrintDocument myDoc = new PrintDocument();
                                                myDoc.DocumentName = "BulkEInvoice";
                                                previewDlg = new System.Windows.Forms.PrintDialog();
                                                previewDlg.Document = myDoc;
                                                previewDlg.UseEXDialog = true;
                                                // Only an OK answer in the print dialog attaches
                                                // printBulkEwayBill_PrintPage and calls Print. If
                                                // the dialog is cancelled, bPrintPage stays false
                                                // and no message is shown.
                                                if (previewDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                {
                                                    // The handler is attached before Print because
                                                    // PrintDocument raises PrintPage during Print.
                                                    // Attaching it afterwards would produce no pages.
                                                    myDoc.PrintPage += new PrintPageEventHandler(printBulkEwayBill_PrintPage);
                                                    myDoc.Print();
                                                    bPrintPage = true;
                                                }
                                                if (bPrintPage)
                                                {
                                                    FMessageBox.Show("E-Way Bill printed successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Errors raised while printing are only written to
                                                // the log. The user sees no message for them.
                                                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " E-Invoice e-Way Bill prntEWBBulkOnline Print Page : " + ex.Message);
                                            }
                                        }
                                        else
                                        {
                                            FMessageBox.Show("E-Way Bill print failed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                        }
                                    }
                                } //Fetch Grid is empty
                                else
                                {
                                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            }
                        }
                        break;

                    case "btnClose":
                        // Closing assumes this grid is hosted directly in an FMDITabItem whose
                        // parent is an FMDITab. Any other parent makes the cast throw into the
                        // outer catch. Removing the tab item closes this screen.
                        FMDITabItem _frmMenu = (FMDITabItem)this.Parent;
                        FMDITab _mdiTab = (FMDITab)((FMDITabItem)this.Parent).Parent;
                        _mdiTab.RemoveTabItem(_frmMenu);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors not handled inside a branch, such as a missing sender name or a failed
                // cast on Close, are shown and then appended to the log file.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] RBTabeWayBill_OnClick : " + ex.Message);
            }
        }
        #endregion
    }
}
