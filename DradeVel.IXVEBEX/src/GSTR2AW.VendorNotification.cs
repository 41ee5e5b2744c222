/*
 * Collects the invoice and note records behind a set of selected grid rows and emails them to
 * vendors as a notification. NotifyData first walks the selected rows and looks up matching
 * records in the class-level invoice and note lists and in the caller's report list. It rewrites
 * their dates from dashes to slashes in place and copies every hit into two GSTRFields lists. It
 * then fetches the company name and asks SendEmailmethod for the recipient. One selected row sends
 * a single mail; several rows send either one mail per distinct vendor or one combined mail. The
 * returned string is the status text for the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;
using FConverts = Focus.Common.DataStructs.FConvert;

namespace DradeVel.IXVEBEX
{
    ///<summary>
    ///To Notify Mismatched Data...
    ///</summary>
    public partial class GSTR2AW
    {
        /// <summary>
        /// GridName chooses how records are looked up for each row, while Gridname chooses the mail
        /// label and how vendors are grouped for multi-row sends; if the two differ, the two stages
        /// follow different grids. The return value is the status text. SendEmailmethod receives
        /// ErrorMessage by reference and can fill it.
        /// </summary>
        public string NotifyData(int iCompId, List<GSTRFields> lstSelected, string GridName, List<GSTR2Report> lstDVGST, string sEmailtxt, bool rbEmail, bool rbVendor, string Gridname, ref string ErrorMessage)
        {
            // sErrorMsg is what the method returns, and it starts empty, so every exit that
            // returns before assigning it gives an empty string. sFileNm, sVName and sGSTIN are
            // taken from the invoice matches of each row that has any, so the last such row
            // decides them.
            string sErrorMsg = string.Empty,
                sVName = string.Empty,
                sVendorName = string.Empty,
                sGSTIN = string.Empty,
                sFileNm = string.Empty,
                sCompanyName = string.Empty,
                sEmail = string.Empty,
                sGrid = string.Empty;
            // iFinal holds the last SendingMailData result; the code reads -1 as missing mail
            // settings, 0 as failure and 1 as success.
            int iFinal = -1;
            // iSent counts successful sends and is set to -1 on a failure; a later success adds 1
            // to that, so a failure followed by one success leaves 0 and neither final status
            // message is picked.
            int iSent = 0;
            // The only value passed on to SendingMailData is the empty string assigned last.
            string sAppPath = System.IO.Path.GetTempPath();
            sAppPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            sAppPath = "";
            string EmailId = "";
            // lstB2B gathers the invoice-list matches and lstDVGSTR the report-list matches across
            // all selected rows; the multi-row branch later splits them per vendor.
            List<GSTRFields> lstB2B = new List<GSTRFields>();
            List<GSTRFields> lstDVGSTR = new List<GSTRFields>();
            List<string> lstErrorMsg = new List<string>();
            // bAttachment stays false and is passed unchanged to every send.
            bool bAttachment = false;
            bool bMultiple = false;
            try
            {
                // The label goes into each mail and names the combined file; a grid name other
                // than these three leaves it empty.
                if (Gridname == "fgMismatchedData")
                    sGrid = "Mismatched";
                else if (Gridname == "fgDNAAccounts")
                    sGrid = "Not Available in Accounts";
                else if (Gridname == "fgDAAccounts")
                    sGrid = "Available in Accounts";
                // A null or empty selection skips all work and returns the empty status.
                if (lstSelected != null && lstSelected.Count > 0)
                {
                    for (int i = 0; i < lstSelected.Count; i++)
                    {
                        // The per-row result lists are recreated each pass, so a row with a blank
                        // voucher number adds nothing to the accumulated lists.
                        List<B2BIMPRCMInvoices> listB2B = new List<B2BIMPRCMInvoices>();
                        List<CDNRCDNURInvoices> listCNJs1 = new List<CDNRCDNURInvoices>();
                        List<CDNRCDNURInvoices> listCNURJs1 = new List<CDNRCDNURInvoices>();
                        List<CDNRCDNURInvoices> listDNJs1 = new List<CDNRCDNURInvoices>();
                        List<CDNRCDNURInvoices> listDNURJs1 = new List<CDNRCDNURInvoices>();
                        List<GSTR2Report> listDVGSTR = new List<GSTR2Report>();
                        // A null VNo throws here, and the outer catch then returns the status
                        // built so far.
                        if (lstSelected[i].VNo.ToString() != "")
                        {
                            string sBillNo = string.Empty, sBillDate = string.Empty;
                            sVendorName = string.Empty;
                            int VoucherType = Convert.ToInt32(lstSelected[i].VoucherType);
                            string sVNo = Convert.ToString(lstSelected[i].VNo);
                            string sVDate = Convert.ToString(lstSelected[i].VDate);
                            // Dashes become slashes on both the row date and the record dates, so
                            // the same date written in either form compares equal in the
                            // exact-match filters below.
                            sVDate = sVDate.Replace('-', '/');
                            string sGSTN = Convert.ToString(lstSelected[i].GSTIN);
                            // Bill number and date are read only for the mismatched grid, where
                            // they switch the report lookup to match by bill number.
                            if (GridName == "fgMismatchedData")
                            {
                                sBillNo = Convert.ToString(lstSelected[i].BillNo);
                                sBillDate = Convert.ToString(lstSelected[i].BillDate);
                            }
                            if (!String.IsNullOrWhiteSpace(sVNo))
                            {
                                // The available-in-accounts grid searches only the class-level
                                // invoice and note lists, so listDVGSTR stays empty and no report
                                // records are collected for it.
                                if (GridName == "fgDAAccounts")
                                {
                                    // This rewrites InvDate on the shared class-level objects, and
                                    // it does so again for every selected row; after the first
                                    // pass there are no dashes left, so later passes change
                                    // nothing.
                                    foreach (B2BIMPRCMInvoices item in lstB2BJs)
                                    {
                                        string sDate = item.InvDate;
                                        sDate = sDate.Replace('-', '/');
                                        item.InvDate = sDate;
                                    }
                                    // All five lists are filtered on the same four exact keys:
                                    // invoice number, date, voucher type and GSTIN. Every
                                    // duplicate that matches is kept.
                                    listB2B = lstB2BJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listCNJs1 = lstCNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listCNURJs1 = lstCNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listDNJs1 = lstDNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listDNURJs1 = lstDNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    // The note-based additions only happen when each of the four
                                    // note lists has at least one match; if any of them is empty,
                                    // listB2B keeps just the plain invoice matches.
                                    if (listCNJs1.Count() > 0 && listCNURJs1.Count() > 0 && listDNJs1.Count() > 0 && listDNURJs1.Count() > 0)
                                    {
                                        // The indexed Where pairs the j-th invoice with the j-th
                                        // note and matches by substring. Invoices beyond the end
                                        // of the note list are skipped.
                                        List<B2BIMPRCMInvoices> CNB2BJs = listB2B.Where((x, j) => j < listCNJs1.Count && x.InvNo.Contains(listCNJs1[j].InvNo) && x.InvDate.Contains(listCNJs1[j].InvDate) && x.VType == listCNJs1[j].VType && x.GSTIN.Contains(listCNJs1[j].GSTIN)).ToList();
                                        List<B2BIMPRCMInvoices> CNURB2BJs = listB2B.Where((x, j) => j < listCNURJs1.Count && x.InvNo.Contains(listCNURJs1[j].InvNo) && x.InvDate.Contains(listCNURJs1[j].InvDate) && x.VType == listCNURJs1[j].VType && x.GSTIN.Contains(listCNURJs1[j].GSTIN)).ToList();
                                        List<B2BIMPRCMInvoices> DNB2BJs = listB2B.Where((x, j) => j < listDNJs1.Count && x.InvNo.Contains(listDNJs1[j].InvNo) && x.InvDate.Contains(listDNJs1[j].InvDate) && x.VType == listDNJs1[j].VType && x.GSTIN.Contains(listDNJs1[j].GSTIN)).ToList();
                                        List<B2BIMPRCMInvoices> DNURB2BJs = listB2B.Where((x, j) => j < listDNURJs1.Count && x.InvNo.Contains(listDNURJs1[j].InvNo) && x.InvDate.Contains(listDNURJs1[j].InvDate) && x.VType == listDNURJs1[j].VType && x.GSTIN.Contains(listDNURJs1[j].GSTIN)).ToList();
                                        // Concat appends, so an invoice that passes several note
                                        // checks appears once for its own match and once more for
                                        // each check it passes. For example, an invoice that
                                        // passes the CN and DN checks ends up in listB2B three
                                        // times.
                                        listB2B = listB2B.Concat(CNB2BJs).Concat(CNURB2BJs).Concat(DNB2BJs).Concat(DNURB2BJs).ToList();
                                    }
                                }
                                else if (GridName == "fgMismatchedData")
                                {
                                    // The selected row's vendor name is stored here and later used
                                    // as CustomerVendor on every report record copied for this
                                    // row.
                                    if (Convert.ToString(lstSelected[i].CustomerVendor) != "")
                                        sVendorName = Convert.ToString(lstSelected[i].CustomerVendor);
                                    foreach (B2BIMPRCMInvoices item in lstB2BJs)
                                    {
                                        string sDate = item.InvDate;
                                        sDate = sDate.Replace('-', '/');
                                        item.InvDate = sDate;
                                    }
                                    // The invoice and note lookup repeats the
                                    // available-in-accounts logic, including the pairing of
                                    // invoices with notes by index.
                                    listB2B = lstB2BJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listCNJs1 = lstCNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listCNURJs1 = lstCNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listDNJs1 = lstDNJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    listDNURJs1 = lstDNURJs.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.VType == VoucherType && x.GSTIN == sGSTN).ToList();
                                    if (listCNJs1.Count() > 0 && listCNURJs1.Count() > 0 && listDNJs1.Count() > 0 && listDNURJs1.Count() > 0)
                                    {
                                        List<B2BIMPRCMInvoices> CNB2BJs = listB2B.Where((x, j) => j < listCNJs1.Count && x.InvNo.Contains(listCNJs1[j].InvNo) && x.InvDate.Contains(listCNJs1[j].InvDate) && x.VType == listCNJs1[j].VType && x.GSTIN.Contains(listCNJs1[j].GSTIN)).ToList();
                                        List<B2BIMPRCMInvoices> CNURB2BJs = listB2B.Where((x, j) => j < listCNURJs1.Count && x.InvNo.Contains(listCNURJs1[j].InvNo) && x.InvDate.Contains(listCNURJs1[j].InvDate) && x.VType == listCNURJs1[j].VType && x.GSTIN.Contains(listCNURJs1[j].GSTIN)).ToList();
                                        List<B2BIMPRCMInvoices> DNB2BJs = listB2B.Where((x, j) => j < listDNJs1.Count && x.InvNo.Contains(listDNJs1[j].InvNo) && x.InvDate.Contains(listDNJs1[j].InvDate) && x.VType == listDNJs1[j].VType && x.GSTIN.Contains(listDNJs1[j].GSTIN)).ToList();
                                        List<B2BIMPRCMInvoices> DNURB2BJs = listB2B.Where((x, j) => j < listDNURJs1.Count && x.InvNo.Contains(listDNURJs1[j].InvNo) && x.InvDate.Contains(listDNURJs1[j].InvDate) && x.VType == listDNURJs1[j].VType && x.GSTIN.Contains(listDNURJs1[j].GSTIN)).ToList();
                                        listB2B = listB2B.Concat(CNB2BJs).Concat(CNURB2BJs).Concat(DNB2BJs).Concat(DNURB2BJs).ToList();
                                    }
                                    // Report-list dates are normalised in place on the caller's
                                    // objects, like the invoice dates above.
                                    foreach (GSTR2Report item in lstDVGST)
                                    {
                                        string sDate = item.InvDate;
                                        sDate = sDate.Replace('-', '/');
                                        item.InvDate = sDate;
                                    }
                                    // When the row has both a bill number and a bill date, report
                                    // records match on bill number and GSTIN only, and the date is
                                    // not compared. Otherwise they match on voucher number and
                                    // GSTIN.
                                    if (!String.IsNullOrEmpty(sBillNo) && !String.IsNullOrEmpty(sBillDate))
                                    {
                                        listDVGSTR = lstDVGST.Where(x => x.InvNo == sBillNo && x.GSTIN == sGSTN).ToList();
                                    }
                                    else
                                        listDVGSTR = lstDVGST.Where(x => x.InvNo == sVNo && x.GSTIN == sGSTN).ToList();
                                }
                                else if (GridName == "fgDNAAccounts")
                                {
                                    // The not-available-in-accounts grid collects only report
                                    // records, and for it the date is also part of the match.
                                    if (Convert.ToString(lstSelected[i].CustomerVendor) != "")
                                        sVendorName = Convert.ToString(lstSelected[i].CustomerVendor);
                                    foreach (GSTR2Report item in lstDVGST)
                                    {
                                        string sDate = item.InvDate;
                                        sDate = sDate.Replace('-', '/');
                                        item.InvDate = sDate;
                                    }
                                    listDVGSTR = lstDVGST.Where(x => x.InvNo == sVNo && x.InvDate == sVDate && x.GSTIN == sGSTN).ToList();
                                }
                            }
                        }
                        // listB2B was created at the top of the pass, so only the count decides
                        // whether anything is copied.
                        if (listB2B != null)
                        {
                            if (listB2B.Count() > 0)
                            {
                                // A vendor named V with GSTIN G gives the file name "V G.pdf";
                                // each row with invoice matches overwrites these three values.
                                sFileNm = listB2B[0].CustomerVendor + " " + listB2B[0].GSTIN + ".pdf";
                                sVName = listB2B[0].CustomerVendor;
                                sGSTIN = listB2B[0].GSTIN;
                                for (int j = 0; j < listB2B.Count(); j++)
                                {
                                    // Numeric fields of the invoice records are converted with
                                    // Convert.ToDecimal into the decimal fields of GSTRFields.
                                    lstB2B.Add(new GSTRFields()
                                    {
                                        VoucherType = listB2B[j].VType,
                                        Vtype = listB2B[j].VName,
                                        VNo = listB2B[j].InvNo,
                                        VDate = listB2B[j].InvDate,
                                        BillNo = listB2B[j].BillNo,
                                        BillDate = listB2B[j].BillDate,
                                        GSTIN = listB2B[j].GSTIN,
                                        CustomerVendor = listB2B[j].CustomerVendor,
                                        BusinessType = listB2B[j].BusinessType,
                                        HSNSAC = listB2B[j].HSN,
                                        InvValue = Convert.ToDecimal(listB2B[j].InvValue),
                                        TaxableValue = Convert.ToDecimal(listB2B[j].TaxableValue),
                                        CGST = Convert.ToDecimal(listB2B[j].CGST),
                                        SGST = Convert.ToDecimal(listB2B[j].SGST),
                                        IGST = Convert.ToDecimal(listB2B[j].IGST),
                                        Cess = Convert.ToDecimal(listB2B[j].Cess),
                                        Rate = Convert.ToDecimal(listB2B[j].Rate),
                                    });
                                }
                            }
                        }
                        if (listDVGSTR != null)
                        {
                            if (listDVGSTR.Count() > 0)
                            {
                                // Report records only fill the file name, vendor and GSTIN when no
                                // invoice match has set them yet.
                                if (string.IsNullOrEmpty(sFileNm))
                                {
                                    sFileNm = sVendorName + " " + listDVGSTR[0].GSTIN + ".pdf";
                                }
                                if (string.IsNullOrEmpty(sVName))
                                {
                                    sVName = sVendorName;
                                }
                                if (string.IsNullOrEmpty(sGSTIN))
                                {
                                    sGSTIN = listDVGSTR[0].GSTIN;
                                }
                                for (int j = 0; j < listDVGSTR.Count(); j++)
                                {
                                    // BillNo and BillDate are copied from the record's own invoice
                                    // number and date. CustomerVendor comes from the selected row,
                                    // not from the record, and the per-vendor grouping later keys
                                    // on it.
                                    lstDVGSTR.Add(new GSTRFields()
                                    {
                                        VoucherType = listDVGSTR[j].VType,
                                        Vtype = listDVGSTR[j].VName,
                                        VNo = listDVGSTR[j].InvNo,
                                        VDate = listDVGSTR[j].InvDate,
                                        BillNo = listDVGSTR[j].InvNo,
                                        BillDate = listDVGSTR[j].InvDate,
                                        iTag = listDVGSTR[j].iTag,
                                        GSTIN = listDVGSTR[j].GSTIN,
                                        CustomerVendor = sVendorName,
                                        BusinessType = listDVGSTR[j].BusinessType,
                                        Item = listDVGSTR[j].Item,
                                        HSNSAC = listDVGSTR[j].HSNSAC,
                                        InvValue = listDVGSTR[j].InvValue,
                                        TaxableValue = listDVGSTR[j].TaxableValue,
                                        CGST = listDVGSTR[j].CGST,
                                        SGST = listDVGSTR[j].SGST,
                                        IGST = listDVGSTR[j].IGST,
                                        Cess = listDVGSTR[j].Cess,
                                        Rate = listDVGSTR[j].Rate,
                                        Select = listDVGSTR[j].Select,
                                        Flag = listDVGSTR[j].Flag,
                                        sReferenceType = listDVGSTR[j].sReferenceType
                                    });
                                }
                            }
                        }
                    }
                    // The company name is checked only after all rows are collected; if it is
                    // missing, the method logs this and returns before any mail is sent.
                    sCompanyName = GetGSTINCompanyName();
                    if (string.IsNullOrWhiteSpace(sCompanyName))
                    {
                        FConverts.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [GSTR2AW] GetGSTINCompanyName : Company Name is not defined in the respective Tag.");
                        return sErrorMsg = "Company Name is not defined in the respective Tag.";
                    }
                    // A single selected row sends at most one mail, using the recipient that
                    // SendEmailmethod resolves.
                    if (lstSelected.Count == 1)
                    {
                        bool requireWriteback = false;
                        // SendEmailmethod is called with the multiple flag false and may replace
                        // sEmailtxt and sVName through ref. A non-empty ErrorMessage stops the
                        // method here with an empty return value, so the caller must read
                        // ErrorMessage.
                        SendEmailmethod(iCompId, rbEmail, ref sEmailtxt, rbVendor, ref sVName, sGSTIN, false, ref ErrorMessage, ref requireWriteback);
                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {
                            return sErrorMsg;
                        }
                        string sEmailAdd = sEmailtxt;
                        string sEmailTo = sVName;
                        bool isMail = true;
                        if (sEmailAdd == "" && isMail == false)
                        {
                            iSent = -1;
                            return sErrorMsg;
                        }
                        if (isMail == true)
                        {
                            // Both a vendor name and an address are needed before anything is
                            // sent; each missing value has its own logged message.
                            if (!String.IsNullOrWhiteSpace(sVName))
                            {
                                if (!String.IsNullOrWhiteSpace(sEmailAdd))
                                {
                                    // All records collected for the single row go into one mail to
                                    // the resolved address.
                                    iFinal = SendingMailData(sAppPath, sFileNm, lstB2B, lstDVGSTR, sGrid, sVName, sCompanyName, sEmailAdd, bAttachment);
                                    // A -1 result returns the mail-settings message before iSent
                                    // is touched.
                                    if (iFinal == -1)
                                    {
                                        return sErrorMsg = "Mail Settings is not defined in Configure Transactions";
                                    }
                                    if (iFinal == 0)
                                        iSent = -1;
                                    else
                                        iSent = iSent + 1;
                                    if (iFinal == 1)
                                        return sErrorMsg = "Mail Sent to" + sEmailAdd + "Account Successfully.";
                                    else
                                        return sErrorMsg = "Mail not sent. Please find the Log File";
                                }
                                else
                                {
                                    // The message is logged before it is returned.
                                    FConverts.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " GSTR2AW-:[NotifyData] : Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).");
                                    return sErrorMsg = "Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).";
                                }
                            }
                            else
                            {
                                FConverts.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " GSTR2AW-:[NotifyData] : Vendor is not available for selected voucher.");
                                return sErrorMsg = "Vendor is not available for selected voucher.";
                            }
                        }
                        if (sEmailAdd != "" && sEmailTo == "")
                        {
                            sFileNm = sVName + " " + sGSTIN + ".pdf";
                            iFinal = SendingMailData(sAppPath, sFileNm, lstB2B, lstDVGSTR, sGrid, sVName, sCompanyName, sEmailAdd, bAttachment);
                            if (iFinal == -1)
                            {
                                return sErrorMsg = "Mail Settings is not defined in Configure Transactions";
                            }
                            if (iFinal == 0)
                                iSent = -1;
                            else
                                iSent = iSent + 1;
                            if (iFinal == 1)
                                return sErrorMsg = "Mail Sent to" + sEmailAdd + "Account Successfully.";
                            else
                                return sErrorMsg = "Mail not sent. Please find the Log File";
                        }
                    }
                    else if (lstSelected.Count > 1)
                    {
                        // For several rows, SendEmailmethod starts with requireWriteback set true
                        // and may clear it. True sends one mail per vendor. False with an address
                        // sends one combined mail. False with no address returns an empty status.
                        bMultiple = true;
                        bool requireWriteback = true;
                        SendEmailmethod(iCompId, rbEmail, ref sEmailtxt, rbVendor, ref sVName, sGSTIN, bMultiple, ref ErrorMessage, ref requireWriteback);
                        string sEmailAdd = sEmailtxt;
                        string sEmailTo = sVName;
                        if (sEmailAdd == "" && requireWriteback == false)
                        {
                            iSent = -1;
                            return sErrorMsg;
                        }
                        if (requireWriteback == true)
                        {
                            // Vendor names are taken from the list that fits the grid, which is
                            // the report list only for the not-available-in-accounts grid; an
                            // unrecognised grid gives no vendors and sends nothing.
                            List<string> Vendor = new List<string>();
                            if (Gridname == "fgMismatchedData")
                            {
                                Vendor = lstB2B.Select(x => x.CustomerVendor).Distinct().ToList();
                            }
                            else if (Gridname == "fgDNAAccounts")
                            {
                                Vendor = lstDVGSTR.Select(x => x.CustomerVendor).Distinct().ToList();
                            }
                            else if (Gridname == "fgDAAccounts")
                            {
                                Vendor = lstB2B.Select(x => x.CustomerVendor).Distinct().ToList();
                            }
                            foreach (String sCustomerVendor in Vendor)
                            {
                                // A blank vendor name ends the whole loop at once; vendors mailed
                                // before it keep their mails, and the ones after it are skipped.
                                if (!string.IsNullOrEmpty(sCustomerVendor))
                                {
                                    string sVGSTIN = string.Empty;
                                    List<GSTRFields> lstB2B1 = new List<GSTRFields>();
                                    List<GSTRFields> listDVGSTR1 = new List<GSTRFields>();
                                    if (Gridname == "fgMismatchedData")
                                    {
                                        // For the mismatched grid, the vendor's GSTIN comes from
                                        // its first invoice record. Report records are then taken
                                        // if they carry either the vendor name or that GSTIN.
                                        lstB2B1 = lstB2B.Where(x => x.CustomerVendor == sCustomerVendor).ToList();
                                        if (lstB2B1.Count > 0)
                                        {
                                            sVGSTIN = lstB2B1[0].GSTIN;
                                        }
                                        else if (listDVGSTR1.Count > 0)
                                        {
                                            sVGSTIN = listDVGSTR1[0].GSTIN;
                                        }
                                        listDVGSTR1 = lstDVGSTR.Where(x => x.CustomerVendor == sCustomerVendor || x.GSTIN == sVGSTIN).ToList();
                                    }
                                    if (Gridname == "fgDNAAccounts")
                                    {
                                        // Here the filter runs before sVGSTIN is assigned, and the
                                        // GSTIN is then taken from the first record found.
                                        listDVGSTR1 = lstDVGSTR.Where(x => x.CustomerVendor == sCustomerVendor || x.GSTIN == sVGSTIN).ToList();
                                        if (listDVGSTR1.Count > 0)
                                        {
                                            sVGSTIN = listDVGSTR1[0].GSTIN;
                                        }
                                    }

                                    if (Gridname == "fgDAAccounts")
                                    {
                                        lstB2B1 = lstB2B.Where(x => x.CustomerVendor == sCustomerVendor).ToList();
                                        if (lstB2B1.Count > 0)
                                        {
                                            sVGSTIN = lstB2B1[0].GSTIN;
                                        }
                                    }
                                    // The file name is updated only when this vendor has records;
                                    // otherwise the previous file name is reused.
                                    if (lstB2B1.Count > 0 || listDVGSTR1.Count > 0)
                                    {
                                        sFileNm = sCustomerVendor + " " + sVGSTIN + ".pdf";
                                    }
                                    // The address is looked up per vendor from the vendor name and
                                    // GSTIN.
                                    sEmail = objBLG2.GetCustomerEmailId(iCompId, sCustomerVendor, sVGSTIN, ref EmailId);
                                    if (!string.IsNullOrWhiteSpace(sEmail))
                                    {
                                        // Each vendor receives only its own filtered records, with
                                        // the vendor name as the recipient name.
                                        iFinal = SendingMailData(sAppPath, sFileNm, lstB2B1, listDVGSTR1, sGrid, sCustomerVendor, sCompanyName, sEmail, bAttachment);
                                        if (iFinal == -1)
                                        {
                                            return sErrorMsg = "Mail Settings is not defined in Configure Transactions";
                                        }
                                        // A failed send is recorded for the summary and the loop
                                        // moves on to the next vendor.
                                        if (iFinal == 0)
                                        {
                                            iSent = -1;
                                            lstErrorMsg.Add("Mail not sent to vendor : (" + sCustomerVendor + ")." + Environment.NewLine);
                                        }
                                        else
                                            iSent = iSent + 1;
                                    }
                                    else
                                    {
                                        // A vendor without an address returns at once with a fixed
                                        // message. Entries already gathered in lstErrorMsg are not
                                        // reported, and the remaining vendors are not mailed.
                                        lstErrorMsg.Add("Mail cannot be sent as there is no Email address available for selected vendor : (" + sCustomerVendor + ")." + Environment.NewLine);
                                        TelsaRix.Schema.SetLog.Log("NorvaRaBL", DateTime.Now.ToString() + " btnDNAANotify_Click() : Email is not exist for selected GSTIN Vendor.");
                                        return sErrorMsg = "Email is not exist for selected GSTIN Vendor.";
                                    }
                                }
                                else
                                {
                                    lstErrorMsg.Add("Vendor is not available for selected voucher(s). " + Environment.NewLine);
                                    sErrorMsg = "Vendor is not available for selected voucher(s).";
                                    return sErrorMsg;
                                }
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(sEmailAdd))
                        {
                            // The combined mail is named after the grid label, for example
                            // "Mismatched.pdf", and is sent with an empty vendor name and every
                            // collected record.
                            sFileNm = sGrid + ".pdf";
                            iFinal = SendingMailData(sAppPath, sFileNm, lstB2B, lstDVGSTR, sGrid, "", sCompanyName, sEmailAdd, bAttachment);
                            if (iFinal == -1)
                            {
                                // Unlike the other branches, missing mail settings here return the
                                // empty status.
                                return sErrorMsg;
                            }
                            if (iFinal == 0)
                                iSent = -1;
                            else
                                iSent = iSent + 1;
                        }
                        // Per-vendor messages take priority. For two vendors where one send fails,
                        // the result is that vendor's line followed by "Please find the Log File".
                        // Otherwise iSent picks a failure or success message.
                        if (lstErrorMsg.Count > 0)
                            sErrorMsg = string.Concat(lstErrorMsg) + "Please find the Log File";
                        else if (iSent == -1)
                            sErrorMsg = "Mail not sent. Please find the Log File";
                        else if (iSent > 0)
                            sErrorMsg = "Mail Sent Successfully.";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns whatever status was set when it
                // was thrown, which is usually empty.
                FConverts.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [GSTR2AW] GetGSTINCompanyName :" + ex.Message);
                return sErrorMsg;
            }
            // The multi-row branch ends here with the summary status chosen above.
            return sErrorMsg;
        }
    }
}
