/*
 * Handles the notify button for the tab that is showing: it picks that tab's grid, gathers the
 * invoice data behind each checked row and e-mails it through SendingMailData. For each checked
 * row, dates are normalised and the shared lists are filtered by invoice number, date, voucher
 * type and GSTIN. These are lstB2BJs with the four note lists, and lstDVGST. Matches become
 * GSTRFields rows in SendFilesNew (from the B2B side) and SendFilesOld (from lstDVGST). Once a
 * company name is confirmed, the wndNotifyData dialog settles the recipients: one mail for a
 * single checked row, or, for several rows, either one mail per distinct vendor with its address
 * looked up, or one combined mail. A success counter chooses the closing message, and per-vendor
 * problems collected in sLog are written through SetLog.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Newtonsoft.Json.Linq;
using System.Windows.Documents;
using Newtonsoft.Json;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR2A.xaml
    /// </summary>
    public partial class grdMainGSTR2A : Grid
    {
        /// <summary>
        /// Every failure inside the try, including conversion errors on grid cells, is caught at
        /// the end, shown and logged, so anything not yet sent at that point is not sent. Mails
        /// already sent by SendingMailData are not undone.
        /// </summary>
        private void btnDNAAccountsNotify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // sVNo, sVDate and sGSTN are reassigned for each checked row and captured by the
                // filter lambdas below. Each ToList runs at once, so each filter uses the current
                // row's values.
                String sVNo, sVDate, sGSTN, sCompanyName;
                // These four values live across the row loop. FileNamePDF, sCustomerVendor and
                // sGSTIN end up describing the last checked row that matched B2B data, or else the
                // first one that matched only accounts data. The single-row dialog and mail use
                // them.
                string FileNamePDF = string.Empty, sCustomerVendor = string.Empty, sGSTIN = string.Empty, sEmailId = string.Empty;
                string sTempFile = Path.GetTempPath();
                sTempFile = @"" + sTempFile + "";
                // The Name of the selected tab element picks the grid and the description used in
                // the mail. A null SelectedItem makes the cast throw, and the catch below handles
                // it.
                string sVoucherType = ((FrameworkElement)tcTotalGrids.SelectedItem).Name;
                string sVoucherTypeDesc = "";
                // bTestAttach is passed unchanged to every SendingMailData call. bMultipleVendor
                // tells wndNotifyData which of its two modes to show.
                bool bTestAttach = false;
                bool bMultipleVendor = false;
                // iSuccess counts successful sends. The value -1 marks that a failure was already
                // reported, or that the dialog was cancelled. For example, two vendors mailed
                // without error leave it at 2, which shows the success message.
                int iResult = 0, iSuccess=0;

                List<string> sLog = new List<string>();
                // This new grid is only a placeholder, because every case in the switch replaces
                // it. The later identity checks such as SqlDataGrid == fgMismatchedData compare
                // references against the three grid fields.
                FGrid SqlDataGrid = new FGrid();
                switch (sVoucherType)
                {
                    case "tabitemMismatchedData":
                        SqlDataGrid = fgMismatchedData;
                        sVoucherTypeDesc = "Mismatched";
                        break;
                    case "tabitemDNAAccounts":
                        SqlDataGrid = fgDNAAccounts;
                        sVoucherTypeDesc = "Not Available in Accounts";
                        break;
                    case "tabitemDAAccounts":
                        SqlDataGrid = fgDAAccounts;
                        sVoucherTypeDesc = "Available in Accounts";
                        break;
                    // A tab other than these three exits without a message.
                    default:
                        return;
                }



                // Nothing happens when IsEmptyFGrid reports the InvNo column of the chosen grid as
                // empty.
                if (!IsEmptyFGrid("InvNo", SqlDataGrid))
                {
                    int CheckBoxCheckedCount = 0;
                    // This count of checked Select cells decides the single-vendor or multi-vendor
                    // branch after collection, so it has to agree with the rows the loop below
                    // treats as checked.
                    CheckBoxCheckedCount = GetDataGridCheckBoxCheckedCount("Select", SqlDataGrid);

                    if (CheckBoxCheckedCount == 0)
                    {
                        FMessageBox.Show("Check atleast one selection in Grid.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Answering No ends the handler with nothing collected or sent.
                    MessageBoxResult Result = FMessageBox.Show("Do you want to notify through email for selected Vendor(s)?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.Yes)
                    {
                        List<GSTRFields> SendFilesNew = new List<GSTRFields>();
                        List<GSTRFields> SendFilesOld = new List<GSTRFields>();

                        for (int i = 0; i < SqlDataGrid.GridRows; i++)
                        {
                            // A Select cell that Convert.ToBoolean cannot read throws a
                            // FormatException, which ends the whole run through the catch.
                            if(Convert.ToBoolean(SqlDataGrid.GetText(i, "Select")))
                            {
                                string sCVName = string.Empty;
                                // These filtered lists are fresh for each row, so one row's
                                // matches never leak into the next. They are only appended to
                                // SendFilesNew and SendFilesOld.
                                List<B2BIMPRCMInvoices> lstB2BJsF = new List<B2BIMPRCMInvoices>();
                                List<CDNRCDNURInvoices> lstCNJsF = new List<CDNRCDNURInvoices>();
                                List<CDNRCDNURInvoices> lstCNURjsF = new List<CDNRCDNURInvoices>();
                                List<CDNRCDNURInvoices> lstDNjsF = new List<CDNRCDNURInvoices>();
                                List<CDNRCDNURInvoices> lstDNURjsF = new List<CDNRCDNURInvoices>();
                                List<GSTR2Report> lstDVGSTF = new List<GSTR2Report>();

                                // A checked row with an empty InvNo adds nothing, because its
                                // filtered lists stay empty.
                                if (SqlDataGrid.GetText(i, "InvNo").ToString() != "")
                                {
                                    string sBillNo = string.Empty, sBillDate = string.Empty;
                                    // VType must be numeric text. Convert.ToInt32 throws on
                                    // anything else, and an empty cell converts to 0 only if the
                                    // cell is null.
                                    int VoucherType = Convert.ToInt32(SqlDataGrid.GetText(i, "VType"));
                                    sVNo = Convert.ToString(SqlDataGrid.GetText(i, "InvNo"));
                                    sVDate = Convert.ToString(SqlDataGrid.GetText(i, "InvDate"));
                                    // Every '-' becomes '/', so the grid date compares equal to
                                    // list dates, which are normalised the same way just before
                                    // each filter.
                                    sVDate = sVDate.Replace('-', '/');
                                    sGSTN = Convert.ToString(SqlDataGrid.GetText(i, "GSTIN"));

                                    // Only the mismatched grid carries BillNo and BillDate. They
                                    // are used later to find the accounts-side rows for a
                                    // mismatch.
                                    if (SqlDataGrid == fgMismatchedData)
                                    {
                                        sBillNo = Convert.ToString(SqlDataGrid.GetText(i, "BillNo"));
                                        sBillDate = Convert.ToString(SqlDataGrid.GetText(i, "BillDate"));
                                        sBillDate = sBillDate.Replace('-', '/');
                                    }

                                    if (!String.IsNullOrWhiteSpace(sVNo))
                                    {
                                        if (SqlDataGrid == fgDAAccounts)
                                        {
                                            // The shared lstB2BJs is rewritten in place, so its
                                            // dates stay in '/' form for the rest of the session.
                                            // Repeating the replacement on later clicks changes
                                            // nothing further.
                                            foreach (var row in lstB2BJs)
                                            {
                                                string InvDate = row.InvDate;
                                                InvDate = InvDate.Replace('-', '/');
                                                row.InvDate = InvDate;
                                            }

                                            // All five filters need an exact string match on
                                            // InvNo, InvDate and GSTIN and an equal VType. A
                                            // difference in case or spacing gives no match.
                                            lstB2BJsF = lstB2BJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstCNJsF = lstCNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstCNURjsF = lstCNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstDNjsF = lstDNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstDNURjsF = lstDNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();

                                            // This step runs only when all four note lists found
                                            // at least one match for the row. If any one is empty,
                                            // lstB2BJsF keeps just the direct B2B matches.
                                            if (lstCNJsF.Count() > 0 && lstCNURjsF.Count() > 0 && lstDNjsF.Count() > 0 && lstDNURjsF.Count() > 0)
                                            {
                                                // The indexed Where pairs the j-th B2B row with the
                                                // j-th note row by position. B2B rows beyond the end
                                                // of the note list are skipped.
                                                var CNx = lstB2BJsF.Where((x, j) => j < lstCNJsF.Count && x.InvNo.Contains(lstCNJsF[j].InvNo) && x.InvDate.Contains(lstCNJsF[j].InvDate)
                                                && x.VType == lstCNJsF[j].VType && x.GSTIN.Contains(lstCNJsF[j].GSTIN)).ToList();

                                                // Same positional pairing, against the unregistered
                                                // credit notes.
                                                var CNURx = lstB2BJsF.Where((x, j) => j < lstCNURjsF.Count && x.InvNo.Contains(lstCNURjsF[j].InvNo) && x.InvDate.Contains(lstCNURjsF[j].InvDate)
                                                && x.VType == lstCNURjsF[j].VType && x.GSTIN.Contains(lstCNURjsF[j].GSTIN)).ToList();

                                                // Same positional pairing, against the debit notes.
                                                var DNx = lstB2BJsF.Where((x, j) => j < lstDNjsF.Count && x.InvNo.Contains(lstDNjsF[j].InvNo) && x.InvDate.Contains(lstDNjsF[j].InvDate)
                                                && x.VType == lstDNjsF[j].VType && x.GSTIN.Contains(lstDNjsF[j].GSTIN)).ToList();

                                                // Same positional pairing, against the unregistered
                                                // debit notes.
                                                var DNURx = lstB2BJsF.Where((x, j) => j < lstDNURjsF.Count && x.InvNo.Contains(lstDNURjsF[j].InvNo) && x.InvDate.Contains(lstDNURjsF[j].InvDate)
                                                && x.VType == lstDNURjsF[j].VType && x.GSTIN.Contains(lstDNURjsF[j].GSTIN)).ToList();

                                                // Every row the pairings keep is already in
                                                // lstB2BJsF, so the concatenation appends a second
                                                // copy of it. Each copy later becomes its own
                                                // GSTRFields row.
                                                lstB2BJsF = lstB2BJsF.Concat(CNx).Concat(CNURx).Concat(DNx).Concat(DNURx).ToList();
                                            }


                                        }
                                        else if (SqlDataGrid == fgMismatchedData)
                                        {
                                            // sCVName is set only from this row's CustomerVendor
                                            // cell. It names the vendor for accounts-side rows,
                                            // which carry no vendor of their own.
                                            if (Convert.ToString(SqlDataGrid.GetText(i, "CustomerVendor")) != "")
                                            {
                                                sCVName = Convert.ToString(SqlDataGrid.GetText(i, "CustomerVendor"));
                                            }

                                            // Same in-place date normalisation of lstB2BJs as in
                                            // the available-in-accounts branch, repeated because
                                            // either branch can run first.
                                            foreach (var row in lstB2BJs)
                                            {
                                                string InvDate = row.InvDate;
                                                InvDate = InvDate.Replace('-', '/');
                                                row.InvDate = InvDate;
                                            }


                                            // The B2B side of a mismatch is matched on the grid's
                                            // invoice number and date, not on the bill values.
                                            lstB2BJsF = lstB2BJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstCNJsF = lstCNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstCNURjsF = lstCNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstDNjsF = lstDNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                            lstDNURjsF = lstDNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();

                                            if (lstCNJsF.Count() > 0 && lstCNURjsF.Count() > 0 && lstDNjsF.Count() > 0 && lstDNURjsF.Count() > 0)
                                            {

                                                // Same positional pairing and concatenation as in
                                                // the available-in-accounts branch.
                                                var CNx = lstB2BJsF.Where((x, j) => j < lstCNJsF.Count && x.InvNo.Contains(lstCNJsF[j].InvNo) && x.InvDate.Contains(lstCNJsF[j].InvDate)
                                                && x.VType == lstCNJsF[j].VType && x.GSTIN.Contains(lstCNJsF[j].GSTIN)).ToList();

                                                var CNURx = lstB2BJsF.Where((x, j) => j < lstCNURjsF.Count && x.InvNo.Contains(lstCNURjsF[j].InvNo) && x.InvDate.Contains(lstCNURjsF[j].InvDate)
                                                && x.VType == lstCNURjsF[j].VType && x.GSTIN.Contains(lstCNURjsF[j].GSTIN)).ToList();

                                                var DNx = lstB2BJsF.Where((x, j) => j < lstDNjsF.Count && x.InvNo.Contains(lstDNjsF[j].InvNo) && x.InvDate.Contains(lstDNjsF[j].InvDate)
                                                && x.VType == lstDNjsF[j].VType && x.GSTIN.Contains(lstDNjsF[j].GSTIN)).ToList();

                                                var DNURx = lstB2BJsF.Where((x, j) => j < lstDNURjsF.Count && x.InvNo.Contains(lstDNURjsF[j].InvNo) && x.InvDate.Contains(lstDNURjsF[j].InvDate)
                                                && x.VType == lstDNURjsF[j].VType && x.GSTIN.Contains(lstDNURjsF[j].GSTIN)).ToList();

                                                lstB2BJsF = lstB2BJsF.Concat(CNx).Concat(CNURx).Concat(DNx).Concat(DNURx).ToList();
                                            }

                                            // lstDVGST is normalised in place in the same way, so
                                            // its dates compare with the '/' forms read from the
                                            // grid.
                                            foreach (var row in lstDVGST)
                                            {
                                                string InvDate = row.InvDate;
                                                InvDate = InvDate.Replace('-', '/');
                                                row.InvDate = InvDate;
                                            }

                                            // When the mismatched row has both a bill number and a
                                            // bill date, the accounts rows are matched on those.
                                            // Otherwise the invoice number and date are used.
                                            // VType is not part of either accounts-side filter.
                                            if (!String.IsNullOrEmpty(sBillNo) && !String.IsNullOrEmpty(sBillDate))
                                            {
                                                lstDVGSTF = lstDVGST.Where(x => x.InvNo == sBillNo && x.InvDate == sBillDate && x.GSTIN == sGSTN).ToList();
                                            }
                                            else
                                            {
                                                lstDVGSTF = lstDVGST.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.GSTIN == sGSTN).ToList();
                                            }
                                        }
                                        else if (SqlDataGrid == fgDNAAccounts)
                                        {
                                            // For the not-in-accounts grid only accounts-side rows
                                            // are gathered. The B2B and note lists stay empty, so
                                            // SendFilesNew gets nothing from these rows.
                                            if (Convert.ToString(SqlDataGrid.GetText(i, "CustomerVendor")) != "")
                                            {
                                                sCVName = Convert.ToString(SqlDataGrid.GetText(i, "CustomerVendor"));
                                            }

                                            // Normalises lstDVGST in place before the exact-match
                                            // filter on invoice number, date and GSTIN.
                                            foreach (var row in lstDVGST)
                                            {
                                                string InvDate = row.InvDate;
                                                InvDate = InvDate.Replace('-', '/');
                                                row.InvDate = InvDate;
                                            }
                                            lstDVGSTF = lstDVGST.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.GSTIN == sGSTN).ToList();
                                        }
                                    }
                                }


                                // The first B2B match supplies the attachment name, vendor and
                                // GSTIN. Because these are reassigned on each row with B2B
                                // matches, the last such checked row wins.
                                if (lstB2BJsF != null)
                                {
                                    if (lstB2BJsF.Count() > 0)
                                    {
                                        FileNamePDF = lstB2BJsF[0].CustomerVendor + " " + lstB2BJsF[0].GSTIN + ".pdf";
                                        sCustomerVendor = lstB2BJsF[0].CustomerVendor;
                                        sGSTIN = lstB2BJsF[0].GSTIN;

                                        // Values are converted with Convert.ToDecimal, so a B2B
                                        // value that does not parse as a number throws and ends
                                        // the run through the catch. VName is stored in Vtype and
                                        // VType in VoucherType.
                                        for (int dr = 0; dr < lstB2BJsF.Count(); dr++)
                                        {
                                            SendFilesNew.Add(new GSTRFields()
                                            {
                                                VoucherType = lstB2BJsF[dr].VType,
                                                Vtype = lstB2BJsF[dr].VName,
                                                VNo = lstB2BJsF[dr].InvNo,
                                                VDate = lstB2BJsF[dr].InvDate,
                                                BillNo = lstB2BJsF[dr].BillNo,
                                                BillDate = lstB2BJsF[dr].BillDate,
                                                GSTIN = lstB2BJsF[dr].GSTIN,
                                                CustomerVendor = lstB2BJsF[dr].CustomerVendor,
                                                BusinessType = lstB2BJsF[dr].BusinessType,
                                                HSNSAC = lstB2BJsF[dr].HSN,
                                                InvValue = Convert.ToDecimal(lstB2BJsF[dr].InvValue),
                                                TaxableValue = Convert.ToDecimal(lstB2BJsF[dr].TaxableValue),
                                                CGST = Convert.ToDecimal(lstB2BJsF[dr].CGST),
                                                SGST = Convert.ToDecimal(lstB2BJsF[dr].SGST),
                                                IGST = Convert.ToDecimal(lstB2BJsF[dr].IGST),
                                                Cess = Convert.ToDecimal(lstB2BJsF[dr].Cess),
                                                Rate = Convert.ToDecimal(lstB2BJsF[dr].Rate)
                                            });
                                        }
                                    }
                                }

                                // Accounts-side rows fill the name, vendor and GSTIN only when no
                                // B2B row has already set them. The attachment name is built from
                                // the grid's vendor name and the first accounts row's GSTIN.
                                if (lstDVGSTF != null)
                                {
                                    if (lstDVGSTF.Count() > 0)
                                    {
                                        if (string.IsNullOrEmpty(FileNamePDF))
                                        {
                                            FileNamePDF = sCVName + " " + lstDVGSTF[0].GSTIN + ".pdf";
                                        }

                                        if (string.IsNullOrEmpty(sCustomerVendor))
                                        {
                                            sCustomerVendor = sCVName;
                                        }

                                        if (string.IsNullOrEmpty(sGSTIN))
                                        {
                                            sGSTIN = lstDVGSTF[0].GSTIN;
                                        }


                                        for (int dr = 0; dr < lstDVGSTF.Count(); dr++)
                                        {
                                            // Accounts rows reuse their own invoice number and
                                            // date as BillNo and BillDate, and take the vendor
                                            // name from the grid cell (sCVName). An empty sCVName
                                            // therefore leaves CustomerVendor empty, and the
                                            // multi-vendor branch skips such rows in its
                                            // per-vendor loop. Numeric values are copied directly
                                            // without conversion.
                                            SendFilesOld.Add(new GSTRFields()
                                            {
                                                VoucherType = lstDVGSTF[dr].VType,
                                                Vtype = lstDVGSTF[dr].VName,
                                                VNo = lstDVGSTF[dr].InvNo,
                                                VDate = lstDVGSTF[dr].InvDate,
                                                BillNo = lstDVGSTF[dr].InvNo,
                                                BillDate = lstDVGSTF[dr].InvDate,
                                                iTag = lstDVGSTF[dr].iTag,
                                                GSTIN = lstDVGSTF[dr].GSTIN,
                                                CustomerVendor = sCVName,
                                                BusinessType = lstDVGSTF[dr].BusinessType,
                                                Item = lstDVGSTF[dr].Item,
                                                HSNSAC = lstDVGSTF[dr].HSNSAC,
                                                InvValue = lstDVGSTF[dr].InvValue,
                                                TaxableValue = lstDVGSTF[dr].TaxableValue,
                                                CGST = lstDVGSTF[dr].CGST,
                                                SGST = lstDVGSTF[dr].SGST,
                                                IGST = lstDVGSTF[dr].IGST,
                                                Cess = lstDVGSTF[dr].Cess,
                                                Rate = lstDVGSTF[dr].Rate,
                                                Select = lstDVGSTF[dr].Select,                                               
                                                Flag = lstDVGSTF[dr].Flag,
                                                
                                                sReferenceType = lstDVGSTF[dr].sReferenceType


                                            });
                                        }                                        
                                    }
                                }
                                
                            }

                        }                       
                        // The company name is checked only after every row has been collected. A
                        // blank name stops the run before any dialog opens or any mail is sent.
                        sCompanyName = GetGSTINCompanyName();

                        if (String.IsNullOrWhiteSpace(sCompanyName))
                        {
                            FMessageBox.Show("Company Name is not defined in the respective Tag.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }


                        // With exactly one checked row, the dialog is prefilled with that row's
                        // vendor and GSTIN. All collected rows then go into one mail.
                        if (CheckBoxCheckedCount == 1)
                        {
                            wndNotifyData win2 = new wndNotifyData(sCustomerVendor, sGSTIN, bMultipleVendor);
                            // ShowDialog blocks until the window closes. The handler then reads
                            // the address, vendor name and the customer/vendor choice from the
                            // window's properties.
                            win2.ShowDialog();
                            string sVEmailId = win2.sEmailId;
                            string sVendorName = win2.sCusVend;
                            bool bCustomerVendor = win2.bCustomerVendor;

                            // An empty address without the customer/vendor choice is treated as a
                            // cancel. The handler returns without a closing message.
                            if (sVEmailId == "" && !bCustomerVendor)
                            {
                                iSuccess = -1;
                                return;
                            }

                            // In customer/vendor mode, the address the dialog returned is used,
                            // together with the vendor name taken from the collected data.
                            if (bCustomerVendor)
                            {
                                if (!string.IsNullOrWhiteSpace(sCustomerVendor))
                                {
                                    if (!string.IsNullOrWhiteSpace(sVEmailId))
                                    {
                                        
                                        // The same sending pattern is used at every call below. A
                                        // result of -1 stops the handler at once with no closing
                                        // message. A result of 0 marks a failure, and any other
                                        // result counts one success.
                                        iResult = SendingMailData(sTempFile, FileNamePDF, SendFilesNew, SendFilesOld, sVoucherTypeDesc, sCustomerVendor, sCompanyName, sVEmailId, bTestAttach);


                                        if (iResult == -1) { return; }
                                        else if (iResult == 0)
                                        {
                                            iSuccess = -1;
                                        }
                                        else { iSuccess++; }
                                    }
                                    else
                                    {
                                        FMessageBox.Show("Mail cannot be sent as there is no Email address available for selected vendor.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        // The failure is logged to Focus8GSTUI.log, and iSuccess =
                                        // -1 suppresses the generic closing message.
                                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] btnDNAAccountsNotify_Click : Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).");
                                        iSuccess = -1;
                                    }
                                }
                                else
                                {
                                    // No vendor name came from the collected rows, so the run
                                    // stops after logging.
                                    FMessageBox.Show("Vendor is not available for selected voucher.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] btnDNAAccountsNotify_Click : Vendor is not available for selected voucher.");
                                    iSuccess = -1;
                                    return;
                                }
                            }
                            else
                            {
                                // Outside customer/vendor mode, a mail is sent only when the
                                // dialog returned an address and left the vendor name empty.
                                // Otherwise nothing is sent, iSuccess stays 0, and the no-address
                                // message appears below. The attachment name is rebuilt from the
                                // collected vendor and GSTIN.
                                if (sVEmailId != "" && sVendorName == "")
                                {
                                    FileNamePDF = sCustomerVendor + " " + sGSTIN + ".pdf";
                                    iResult = SendingMailData(sTempFile, FileNamePDF, SendFilesNew, SendFilesOld, sVoucherTypeDesc, sCustomerVendor, sCompanyName, sVEmailId, bTestAttach);
                                    if (iResult == -1) { return; }
                                    else if (iResult == 0)
                                    {
                                        iSuccess = -1;
                                    }
                                    else { iSuccess++; }
                                }
                            }

                        }
                        else if (CheckBoxCheckedCount > 1)
                        {
                            // With several checked rows, the dialog gets the vendor value
                            // collected last and no GSTIN, and bMultipleVendor switches it to its
                            // multi-vendor mode.
                            bMultipleVendor = true;
                            wndNotifyData win2 = new wndNotifyData(sCustomerVendor, "", bMultipleVendor);
                            win2.ShowDialog();
                            string sVEmailId = win2.sEmailId;
                            string sVendorName = win2.sCusVend;
                            bool bCustomerVendor = win2.bCustomerVendor;

                            // An empty address without the customer/vendor choice cancels
                            // silently, as in the single-row branch.
                            if (sVEmailId == "" && !bCustomerVendor)
                            {
                                iSuccess = -1;
                                return;
                            }

                            if (bCustomerVendor)
                            {
                                // One mail goes to each distinct vendor name. The names come from
                                // whichever side the grid filled: SendFilesOld for the
                                // not-in-accounts grid, and SendFilesNew for the other two grids.
                                List<string> distinctCustomerVendor = new List<string>();

                                if (SqlDataGrid == fgMismatchedData)
                                {
                                    distinctCustomerVendor = SendFilesNew.Select(x => x.CustomerVendor).Distinct().ToList();
                                }
                                else if (SqlDataGrid == fgDNAAccounts)
                                {
                                    distinctCustomerVendor = SendFilesOld.Select(x => x.CustomerVendor).Distinct().ToList();
                                }
                                else if(SqlDataGrid == fgDAAccounts)
                                {
                                    distinctCustomerVendor = SendFilesNew.Select(x => x.CustomerVendor).Distinct().ToList();                                    
                                }

                                foreach (string CustomerVendor in distinctCustomerVendor)
                                {
                                    string sVendor = CustomerVendor;
                                    // An empty vendor name sends nothing. It adds a line to sLog,
                                    // which is shown to the user through the log prompt at the
                                    // end.
                                    if (!String.IsNullOrEmpty(sVendor))
                                    { 

                                        string sVendorGSTIN = string.Empty;
                                        List<GSTRFields> SendFilesTemp = new List<GSTRFields>();
                                        List<GSTRFields> SendFilesTempOld = new List<GSTRFields>();

                                        // For the not-in-accounts grid sVendorGSTIN is taken from
                                        // SendFilesTemp, or else from SendFilesTempOld once it is
                                        // filled.
                                        if (SqlDataGrid == fgDNAAccounts)
                                        {
                                            SendFilesTemp = SendFilesNew.Where(x => x.CustomerVendor == sVendor).ToList();

                                            if(SendFilesTemp.Count>0)
                                            {
                                                sVendorGSTIN = SendFilesTemp[0].GSTIN;
                                            }

                                            SendFilesTempOld = SendFilesOld.Where(x => x.CustomerVendor == sVendor || x.GSTIN == sVendorGSTIN).ToList();

                                            if (string.IsNullOrEmpty(sVendorGSTIN) && SendFilesTempOld.Count > 0)
                                            {
                                                sVendorGSTIN = SendFilesTempOld[0].GSTIN;
                                            }
                                        }
                                        else if (SqlDataGrid == fgMismatchedData)
                                        {
                                            // For mismatches, the vendor's GSTIN comes from its
                                            // first accounts-side row. When the vendor has no
                                            // accounts rows, the GSTIN stays empty for the file
                                            // name and the address lookup.
                                            SendFilesTemp = SendFilesNew.Where(x => x.CustomerVendor == sVendor).ToList();

                                            SendFilesTempOld = SendFilesOld.Where(x => x.CustomerVendor == sVendor || x.GSTIN == sVendorGSTIN).ToList();

                                            if(SendFilesTempOld.Count>0)
                                            {
                                                sVendorGSTIN = SendFilesTempOld[0].GSTIN;
                                            }

                                            
                                        }
                                        else if (SqlDataGrid == fgDAAccounts)
                                        {
                                            // Rows from the available-in-accounts grid have no
                                            // accounts-side part, so SendFilesTempOld stays empty
                                            // for this vendor.
                                            SendFilesTemp = SendFilesNew.Where(x => x.CustomerVendor == sVendor).ToList();

                                            if (SendFilesTemp.Count > 0)
                                            {
                                                sVendorGSTIN = SendFilesTemp[0].GSTIN;
                                            }
                                        }

                                        // When a vendor has no rows on either side, FileNamePDF
                                        // keeps the name from the previous vendor or from the
                                        // collection step.
                                        if (SendFilesTemp.Count > 0 || SendFilesTempOld.Count > 0)
                                        {  
                                            FileNamePDF = sVendor + " " + sVendorGSTIN + ".pdf";
                                        }

                                        // The address is looked up from the vendor name and GSTIN
                                        // for each vendor, not taken from the dialog. A blank
                                        // result skips this vendor and records it in sLog.
                                        sEmailId = objBLG2.GetCustomerEmailId(iCompId, sVendor, sVendorGSTIN, ref sError);

                                        if (!string.IsNullOrWhiteSpace(sEmailId))
                                        {

                                            // Only this vendor's rows are passed, so each mail
                                            // holds just that vendor's data. A result of -1 still
                                            // ends the whole loop, and later vendors are not
                                            // mailed.
                                            iResult = SendingMailData(sTempFile, FileNamePDF, SendFilesTemp, SendFilesTempOld, sVoucherTypeDesc, sVendor, sCompanyName, sEmailId, bTestAttach);



                                            if (iResult == -1) { return; }
                                            else if (iResult == 0)
                                            {
                                                iSuccess = -1;
                                            }
                                            else { iSuccess++; }
                                        }
                                        else
                                        {
                                            // The vendor name is kept in sLog for the final log.
                                            // The file log gets a generic line only.
                                            sLog.Add("Mail cannot be sent as there is no Email address available for selected vendor : (" + sVendor + ")." + Environment.NewLine);
                                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " btnDNAANotify_Click() : Email is not exist for selected GSTIN Vendor.");
                                        }
                                    }
                                    else
                                    {
                                        sLog.Add("Vendor is not available for selected voucher(s). " + Environment.NewLine);
                                    }
                                }
                            }
                            else
                            {
                                // Outside customer/vendor mode, all collected rows go in one mail
                                // to the dialog's address. The attachment is named after the tab
                                // description and carries an empty vendor name.
                                if (!string.IsNullOrWhiteSpace(sVEmailId))
                                {
                                    FileNamePDF = sVoucherTypeDesc + ".pdf";
                                    iResult = SendingMailData(sTempFile, FileNamePDF, SendFilesNew, SendFilesOld, sVoucherTypeDesc, "", sCompanyName, sVEmailId, bTestAttach);
                                    if (iResult == -1) { return; }
                                    else if (iResult == 0)
                                    {
                                        iSuccess = -1;
                                    }
                                    else { iSuccess++; }
                                }
                            }

                        }
                        // A positive count shows success. A count of 0 means nothing was sent and
                        // no failure was reported, so the no-address message is shown. At -1 the
                        // failure was already reported and no message follows.
                        if (iSuccess > 0)
                        {
                            FMessageBox.Show("Mail sent successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else if (iSuccess != -1)
                        {
                            FMessageBox.Show("Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        // The sLog lines each end with a newline, so joining them gives one
                        // multi-line text for a single log entry.
                        string Log = string.Empty;
                        if (sLog.Count() > 0)
                        {
                            for (int j = 0; j < sLog.Count(); j++)
                            {
                                Log = Log + sLog[j];
                            }
                        }

                        if (!string.IsNullOrEmpty(Log))
                        {
                            // The file name uses today's short date with '/' replaced by '-' so
                            // that it is a valid file name. An existing file of that name in the
                            // application folder is deleted before SetLog writes the entry.
                            string FErrorPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "EmailNotify" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt";
                            if (File.Exists(FErrorPath)) { File.Delete(FErrorPath); }
                            SetLog.Log("EmailNotify", DateTime.Now.ToString() + " Email Notify : " + Log);

                            MessageBoxResult rslt = FMessageBox.Show("Error in Email Notify, Do you want to see the log?", "Focus", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (rslt == MessageBoxResult.Yes)
                            {
                                // GSTLogOpen returns null on failure and leaves the reason in
                                // sError, which is shown to the user.
                                string sLogName = objBLGen.GSTLogOpen("EmailNotify", ref sError);
                                if (sLogName == null)
                                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is shown and written to Focus8GSTUI.log. The handler then ends, so
                // the summary and the sLog handling above are skipped.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR2A] btnDNAAccountsNotify_Click : " + ex.Message);
            }

        }
    }
}
