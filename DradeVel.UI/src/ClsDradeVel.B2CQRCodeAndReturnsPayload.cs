/*
 * Builds and stores a text payload for a B2C invoice QR code, made of a UPI payment URI followed
 * by seller and tax details, and supplies helpers for GST returns: finding whether a referenced
 * invoice was IGST, checking the GSTIN, user name and state code a returns payload needs, and
 * reading an executable's version. QRCodeforB2C passes a chain of gates (preferences, e-invoice
 * setup, a QRCode field on the voucher type, voucher status, business type "B2C", no earlier
 * e-invoice record) before it reads tax rows and writes the result into the voucher's QRCode extra
 * field. The methods share the class's sError field and business-logic objects, and pass sError by
 * ref into each call, so it holds whatever the latest call put there. TEST replaces a
 * transaction's body with two rows carrying fixed amounts. Most methods catch exceptions, show or
 * log the message, and return false, 0 or an empty string.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using SetLog = TelsaRix.Schema.SetLog;
using GST = DradeVel;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {

        /// <summary>
        /// Returns true whenever nothing blocks the save, including every case where QR generation
        /// does not apply, such as when the tax query returns a table with no rows. It returns
        /// false only after showing a message box: for missing payee data, a null tax table, or a
        /// document number that already has an e-invoice record. objSettings, iFieldId,
        /// strFieldName and iRowindex are not read.
        /// </summary>
        public bool QRCodeforB2C(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            int iHeaderId = objTrans.Header.HeaderId;
            int iVoucherType = objTrans.Header.VoucherType;
            string sDocNumber = objTrans.Header.DocNo;
            // BodyData[0] needs at least one body row; this method has no try block, so an empty
            // body throws to the caller.
            int iFATag = objTrans.BodyData[0].FATag;
            int iCode = objTrans.BodyData[0].Code;
            // The book account is later used to look up the party's default business type.
            int iBook = objTrans.BodyData[0].Book;

            // The stored integer date is converted and formatted day first. For example, day 5 of
            // month 3 becomes 05/03 followed by the four-digit year. In a custom .NET format the
            // "/" is replaced by the current culture's date separator.
            string sInvDate = Convert.ToDateTime(objBLDate.IntToDateTime(objTrans.Header.Date)).ToString("dd/MM/yyyy");

            int iYearId = GetiYearID.iYearID;
            // Convert.ToInt32 turns a missing CompId property into 0, and with that value the
            // preference lookups below run for company 0.
            int iCompID = Convert.ToInt32(Application.Current.Properties["CompId"]);
            GSTPreferences objGST = objBLPref.GetPreferencesDetails(iCompID, iYearId, ref sError);

            // Without preferences or with iCDId of 0 or less, the method skips everything and
            // returns true at the end.
            if (objGST != null && objGST.iCDId > 0)
            {
                if (objGST.bQRCodeforB2C)
                {
                    GST.DataStructs.GSTEInvoice objGSTEInvoice = objBLPref.GetEInvoiceDetails(iCompID, ref sError);

                    // Without an e-invoice configuration for the company there is no QR work to
                    // do, so the save is allowed.
                    if (objGSTEInvoice.iEInvoiceId <= 0)
                    {
                        return true;
                    }

                    // The QR text is written into the voucher's QRCode field further down, so a
                    // voucher type without that field is skipped.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompID, iVoucherType, "QRCode", 1, ref sError))
                    {
                        return true;
                    }

                    // sError is cleared so text left by earlier calls does not carry into the
                    // status check.
                    sError = string.Empty;
                    int iStatusCode = 0;
                    // The status code comes back by ref, and only a positive value lets generation
                    // continue.
                    bool bVoucherSuspend = objBLGen.IsVoucherSuspended(iCompID, iVoucherType, sDocNumber, ref iStatusCode, ref sError);

                    // When the auth check flag is off, the status is forced to 1, so the gate
                    // below always passes.
                    if (!BL_General.bAuthCheck)
                    {
                        iStatusCode = 1;
                    }

                    if (iStatusCode <= 0)
                    {
                        return true;
                    }

                    // The business type is resolved in this order. The party account gives the
                    // default. Exactly one voucher mapping for this voucher type overrides it with
                    // its section name. Otherwise, when GetBusinessTypeFrom returns 0 and the
                    // voucher has a BusinessTypes field, a non-empty header value overrides it.
                    string sBusinessType = "";
                    List<ValidateAccount> lstParties = objBLGen.GetAccountData(iCompID, iBook.ToString(), ref sError);

                    if (lstParties != null)
                    {
                        if (lstParties.Count > 0)
                        {
                            sBusinessType = lstParties[0].BusinessType;
                        }
                    }
                    List<GST.DataStructs.VoucherMapping> lstVMDatabyRnvt = new BLPreferences().GetSectionsDataforEwayBill(iCompID, ref sError);

                    // The count must be exactly 1. With zero matches, or two or more, the section
                    // name is not used and the else branch decides.
                    if ((lstVMDatabyRnvt.Where(x => x.iVoucherType == iVoucherType).Count() == 1))
                    {
                        sBusinessType = lstVMDatabyRnvt.Where(x => x.iVoucherType == iVoucherType).ToList()[0].sSectionName;
                    }
                    else
                    {
                        // Any non-zero result keeps the business type taken from the account.
                        int iGetBusinessTypeFromAccount = objBLPref.GetBusinessTypeFrom(iCompID, iVoucherType, ref sError);
                        if (iGetBusinessTypeFromAccount == 0)
                        {
                            if (objBLGen.CheckVoucherHdrBodyFlds(iCompID, iVoucherType, "BusinessTypes", 1, ref sError))
                            {
                                string sBusinessTypeheader = objBLGen.GetBusinessType(iVoucherType, iHeaderId, ref sError);
                                if (!string.IsNullOrEmpty(sBusinessTypeheader))
                                {
                                    sBusinessType = sBusinessTypeheader;
                                }
                            }
                        }
                    }

                    // The comparison is exact and case-sensitive, so only "B2C" goes on to QR
                    // generation.
                    if (sBusinessType == "B2C")
                    {
                        if (objGST != null && objGST.iCDId > 0)
                        {
                            BLEInvoice objBLGST_Einvoice = new BLEInvoice();

                            // A record with iId above 0 means this document number already has
                            // e-invoice data. Saving is then refused with the message in the else
                            // branch.
                            GenEInvoiceData objGendata = objBLGST_Einvoice.GetGenEInvoiceData(iCompID, iVoucherType, sDocNumber, ref sError);
                            if (objGendata.iId <= 0)
                            {
                                // A null table is reported by showing sError from this call. A
                                // table with no rows falls through to the final return true, and
                                // no QR is written.
                                DataTable dt = objBLPref.GetB2CQRcodeEntryData(iCompID, objGST, iVoucherType, sDocNumber, sBusinessType, ref sError);
                                if (dt != null)
                                {
                                    if (dt.Rows.Count > 0)
                                    {
                                        string UPAId = string.Empty;
                                        List<B2CQRcodeEntryData> lstCompData = objBLGen.ConvertToList<B2CQRcodeEntryData>(dt);

                                        // SendIn builds the payment URI step by step. The payee
                                        // UPI ID goes after pa=, and the company name after pn=.
                                        string SendIn = "upi://pay?pa=";
                                        B2CQRData objJsondata = new B2CQRData();
                                        // When the preferences carry a tag, the UPI ID, account
                                        // and IFSC come from the tag-level bank data for the first
                                        // body row's FATag. Otherwise they come from the GST
                                        // preferences themselves. Both branches need all three
                                        // values, and any missing one stops with a message before
                                        // anything is written.
                                        if (objGST.iTag > 0)
                                        {
                                            int iTag = objTrans.BodyData[0].FATag;
                                            QRCodeBankData objQR = objBLGen.GetMEQRCodeBankData(iCompID, objGST.iTag, iTag, ref sError);
                                            // The seller GSTIN is taken before validation, but it
                                            // only reaches storage if the later checks pass.
                                            objJsondata.SellerGstin = objQR.sGSTIN;

                                            if (!string.IsNullOrEmpty(objQR.sUPIID))
                                            {
                                                SendIn = SendIn + objQR.sUPIID;
                                            }
                                            else
                                            {
                                                FControls.FMessageBox.Show("Selected Tag 'UPI ID' is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                                return false;
                                            }

                                            // Account number and IFSC are checked together, so one
                                            // message covers either missing value.
                                            if (string.IsNullOrWhiteSpace(objQR.sAccountNo) || string.IsNullOrWhiteSpace(objQR.sBranchIFSC))
                                            {
                                                FControls.FMessageBox.Show("Selected Tag 'Account No' and 'Branch IFSC' details are mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                                return false;
                                            }
                                            else
                                            {
                                                UPAId = objQR.sUPIID;
                                                objJsondata.PayeeBankAccountNo = objQR.sAccountNo;
                                                objJsondata.IFSC = objQR.sBranchIFSC;
                                            }
                                            SendIn = SendIn + "&pn=" + objQR.sCompanyName;
                                        }
                                        else
                                        {
                                            // In this branch the GSTIN, UPI ID, bank details and
                                            // company name all come from the GST preferences.
                                            objJsondata.SellerGstin = objGST.sGSTIN;
                                            if (!string.IsNullOrEmpty(objGST.sUPIID))
                                            {
                                                SendIn = SendIn + objGST.sUPIID;
                                            }
                                            else
                                            {
                                                FControls.FMessageBox.Show("UPI Id is mandatory in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                                return false;
                                            }

                                            if (string.IsNullOrWhiteSpace(objGST.sAccountNo) || string.IsNullOrWhiteSpace(objGST.sBranchIFSC))
                                            {
                                                FControls.FMessageBox.Show("'Account No' and 'Branch IFSC' details are mandatory in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                                return false;
                                            }
                                            else
                                            {
                                                UPAId = objGST.sUPIID;
                                                objJsondata.PayeeBankAccountNo = objGST.sAccountNo;
                                                objJsondata.IFSC = objGST.sBranchIFSC;
                                            }
                                            SendIn = SendIn + "&pn=" + objGST.sCompanyName;
                                        }

                                        objJsondata.INVNo = sDocNumber;
                                        objJsondata.INVDt = sInvDate.ToString();
                                        // Tax amounts are summed over all rows, but round-off and
                                        // discount come only from the first row, and only when its
                                        // flag equals 1. Otherwise they stay 0.
                                        if (lstCompData != null && lstCompData.Count > 0)
                                        {
                                            objJsondata.CGST = lstCompData.Sum(x => x.dCGSTAmount);
                                            objJsondata.SGST = lstCompData.Sum(x => x.dSGSTAmount);
                                            objJsondata.IGST = lstCompData.Sum(x => x.dIGSTAmount);
                                            objJsondata.Cess = lstCompData.Sum(x => x.dCessAmount);
                                            decimal dFooterRoundoff = 0;
                                            decimal dFooterDiscount = 0;
                                            decimal dFooterOthCharges = 0;
                                            decimal dFooterCesNonAdVal = 0;
                                            decimal dFooterStateCesAmt = 0;
                                            decimal dFooterStateCesNonAdvlAmt = 0;

                                            if (lstCompData[0].bFooterRoundOff == 1)
                                            {
                                                dFooterRoundoff = lstCompData[0].RoundOff;
                                            }
                                            if (lstCompData[0].bFooterDiscount == 1)
                                            {
                                                dFooterDiscount = lstCompData[0].Discount;
                                            }
                                            // Other charges with flag 1 take the first row's
                                            // value. Otherwise they are summed over all rows.
                                            if (lstCompData[0].bFooterOthChg == 1)
                                            {
                                                dFooterOthCharges = lstCompData[0].OtherCharges;
                                            }
                                            else
                                            {
                                                dFooterOthCharges = lstCompData.Sum(x => x.OtherCharges);
                                            }

                                            dFooterCesNonAdVal = lstCompData.Sum(x => x.CesNonAdVal);
                                            objJsondata.CessNonAdvol = dFooterCesNonAdVal;

                                            dFooterStateCesAmt = lstCompData.Sum(x => x.StateCesAmt);
                                            dFooterStateCesNonAdvlAmt = lstCompData.Sum(x => x.StateCesNonAdvlAmt);

                                            // Total tax is CGST + SGST + IGST + Cess +
                                            // non-ad-valorem cess. State cess is not part of it
                                            // and is added to the invoice value below instead.
                                            objJsondata.TotGSTAmt = objJsondata.CGST + objJsondata.SGST + objJsondata.IGST + objJsondata.Cess + dFooterCesNonAdVal;
                                            // When the taxable values sum above 0, the invoice
                                            // value is taxable plus total tax. Otherwise it falls
                                            // back to the summed InvValue column.
                                            if (lstCompData.Sum(x => x.dTaxableValue) > 0)
                                            {
                                                objJsondata.TotInvVal = lstCompData.Sum(x => x.dTaxableValue) + objJsondata.TotGSTAmt;
                                            }
                                            else
                                            {
                                                objJsondata.TotInvVal = lstCompData.Sum(x => x.InvValue);
                                            }

                                            // Math.Abs subtracts the discount whether it is stored
                                            // as positive or negative. For example, taxable 1000
                                            // with CGST 90 and SGST 90 gives total tax 180 and
                                            // value 1180. A discount of -20, other charges of 5
                                            // and round-off of 0.4 then give 1180 - 20 + 5 + 0.4 =
                                            // 1165.4.
                                            objJsondata.TotInvVal = objJsondata.TotInvVal - Math.Abs(dFooterDiscount) + dFooterStateCesAmt + dFooterStateCesNonAdvlAmt + dFooterOthCharges + dFooterRoundoff;
                                        }
                                        // Only a positive invoice value produces QR text. A zero
                                        // or negative value writes an empty string, which clears
                                        // any earlier QR text on the voucher.
                                        if (objJsondata.TotInvVal > 0)
                                        {
                                            string strTransaID = "Inv No:" + objJsondata.INVNo + ",Inv Dt:" + objJsondata.INVDt;
                                            // This appends tn= with "Inv No:<number>,Inv
                                            // Dt:<date>", am= with the decimal total in its
                                            // default string form, cu=INR and mode=01, and ends
                                            // the URI line with a newline.
                                            SendIn = SendIn + "&tn=" + strTransaID + "&am=" + objJsondata.TotInvVal.ToString() + "&cu=INR&mode=01" + Environment.NewLine;

                                            // The stored payload is the URI line, followed by
                                            // readable SELLER DETAILS and INVOICE DETAILS
                                            // sections, one value per line.
                                            System.Text.StringBuilder b = new System.Text.StringBuilder();
                                            b.AppendFormat("{0}", SendIn + "\n");
                                            b.AppendFormat("SELLER DETAILS:\n");
                                            b.AppendFormat("GSTIN - " + objJsondata.SellerGstin + "\n");
                                            b.AppendFormat("UPI ID - " + UPAId + "\n");
                                            b.AppendFormat("Bank A/c Number - " + objJsondata.PayeeBankAccountNo + "\n");
                                            b.AppendFormat("Bank IFSC Code - " + objJsondata.IFSC + Environment.NewLine + "\n");
                                            b.AppendFormat("INVOICE DETAILS:\n");
                                            b.AppendFormat("Number - " + objJsondata.INVNo + "\n");
                                            b.AppendFormat("Date - " + objJsondata.INVDt + "\n");
                                            b.AppendFormat("Amount - " + objJsondata.TotInvVal.ToString() + "\n");
                                            b.AppendFormat("IGST - " + objJsondata.IGST.ToString() + "\n");
                                            b.AppendFormat("CGST - " + objJsondata.CGST.ToString() + "\n");
                                            b.AppendFormat("SGST - " + objJsondata.SGST.ToString() + "\n");
                                            b.AppendFormat("Cess - " + objJsondata.Cess.ToString() + "\n");
                                            b.AppendFormat("CessNonAdvol - " + objJsondata.CessNonAdvol.ToString() + "\n");
                                            b.AppendFormat("Total Tax - " + objJsondata.TotGSTAmt.ToString() + "\n");

                                            string strQRCode = b.ToString();

                                            // The text goes into the voucher's QRCode extra field,
                                            // found by company, voucher type and document number.
                                            objBLGen.UpdateExtraFieldData(iCompID, iVoucherType, sDocNumber, "QRCode", strQRCode, ref sError);
                                        }
                                        else
                                        {
                                            objBLGen.UpdateExtraFieldData(iCompID, iVoucherType, sDocNumber, "QRCode", "", ref sError);
                                        }
                                        return true;
                                    }
                                }
                                else
                                {
                                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    return false;
                                }
                            }
                            else
                            {
                                sError = "Invoice No. '" + sDocNumber + "' was earlier raised for Einvoice and cancelled. Same Invoice no. cannot be used. ";
                                FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces objTrans.BodyData with a two-row array. Row 0 starts from the existing first
        /// body row, with chosen extra-field entries rewritten, and row 1 is a new row with four
        /// extra-field entries. Both rows get Code 30 and fixed amounts, and any body rows after
        /// the first are left out of the new array. Only objTrans is read from the parameters.
        /// </summary>
        public bool TEST(Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            try
            {
                TransBody[] autoTRTran = new TransBody[2];

                // The four IDs, 62 to 65, are paired with their names and become row 1's
                // extra-field entries.
                List<IDNameTag> autoTRLedExp = new List<IDNameTag>();
                autoTRLedExp.Add(new IDNameTag { Id = 62, Name = "crt" });
                autoTRLedExp.Add(new IDNameTag { Id = 63, Name = "srt" });
                autoTRLedExp.Add(new IDNameTag { Id = 64, Name = "irt" });
                autoTRLedExp.Add(new IDNameTag { Id = 65, Name = "csrt" });

                for (int iBodyCnt = 0; iBodyCnt < 2; iBodyCnt++)
                {
                    decimal dbCharges;
                    if (iBodyCnt > 0)
                    {
                        autoTRTran[iBodyCnt] = new TransBody();
                        // The array is sized 4 to match the four entries added above.
                        autoTRTran[iBodyCnt].BodyExtra = new IdNamePair[4];
                        for (int iRowCnt = 0; iRowCnt < autoTRLedExp.Count; iRowCnt++)
                        {
                            autoTRTran[iBodyCnt].BodyExtra[iRowCnt] = new IdNamePair();
                            // OR-ing 16777216 sets the same high bit on each ID. For example, 62 |
                            // 16777216 = 16777278.
                            autoTRTran[iBodyCnt].BodyExtra[iRowCnt].ID = autoTRLedExp[iRowCnt].Id | 16777216;
                            autoTRTran[iBodyCnt].BodyExtra[iRowCnt].Name = autoTRLedExp[iRowCnt].Name;
                            autoTRTran[iBodyCnt].BodyExtra[iRowCnt].Tag = 6;
                        }
                    }
                    else
                    {
                        autoTRTran[iBodyCnt] = objTrans.BodyData[0];
                        for (int i = 0; i < autoTRTran[iBodyCnt].BodyExtra.Length; i++)
                        {
                            // The ID is OR-ed with 16777216 before it is compared, so an entry
                            // matches whether it holds 62 or already holds 16777278. Matched
                            // entries get the high-bit ID and Tag 6, the ID 63 entry gets Tag 9,
                            // and all other entries are left as they are.
                            if (16777278 == (autoTRTran[iBodyCnt].BodyExtra[i].ID | 16777216))
                            {
                                autoTRTran[iBodyCnt].BodyExtra[i].ID = 16777278;
                                autoTRTran[iBodyCnt].BodyExtra[i].Tag = 6;
                            }
                            else if (16777279 == (autoTRTran[iBodyCnt].BodyExtra[i].ID | 16777216))
                            {
                                autoTRTran[iBodyCnt].BodyExtra[i].ID = 16777279;
                                autoTRTran[iBodyCnt].BodyExtra[i].Tag = 9;
                            }
                        }
                    }

                    // The charge is (index + 1) * 100, so 100 for row 0 and 200 for row 1.
                    // Amounts[0] gets the negative value and Amounts[1] the positive value. If
                    // either amount array is not allocated, the exception is caught below.
                    dbCharges = (decimal)((iBodyCnt + 1) * 100);
                    autoTRTran[iBodyCnt].OrigAmount = dbCharges;
                    autoTRTran[iBodyCnt].Code = 30;
                    autoTRTran[iBodyCnt].Amounts[0] = -dbCharges;//Dr row
                    autoTRTran[iBodyCnt].Amounts[1] = dbCharges;//Cr row
                    autoTRTran[iBodyCnt].OriginalAmounts[0] = -dbCharges;//Dr row
                    autoTRTran[iBodyCnt].OriginalAmounts[1] = dbCharges;//Cr row
                }

                // BodyData is reassigned only after both rows are built, so if an exception occurs
                // the transaction keeps its original array reference.
                objTrans.BodyData = autoTRTran;
                return true;
            }
            catch (Exception ex)
            {
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostNotesTax : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the IGST flag of the first returns-tax row for an invoice reference written as
        /// "abbreviation:number". It does this only when the reference contains a colon and the
        /// current year ID is 0. Otherwise it returns 0, and 0 is also the result when no row is
        /// found.
        /// </summary>
        public int GetIsIGST_FromInvoiceNumber(int iCompanyId, string sInvoiceNo, int iBook)
        {
            int iIsIGST = 0;
            try
            {
                int iYearId = GetiYearID.iYearID;
                List<GST.DataStructs.ClsReturnsTax> lstRetTax = new List<ClsReturnsTax>();

                if (!string.IsNullOrWhiteSpace(sInvoiceNo))
                {
                    if (sInvoiceNo.Contains(":") && iYearId == 0)
                    {
                        // The text is split at the first colon. For example, "SI:1001" gives the
                        // abbreviation "SI" and the number "1001", while "A:B:C" gives "A" and
                        // "B:C".
                        string sInvoiceNoAbbr = sInvoiceNo.Substring(0, sInvoiceNo.IndexOf(":"));
                        string sInvoiceNumber = sInvoiceNo.Substring(sInvoiceNo.IndexOf(":") + 1);
                        // The abbreviation is resolved to a voucher type, which then drives the
                        // mapping lookups below.
                        int iInvoiceNoAbbrVT = objBLGen.GetVoucherTypebyAbbr(iCompanyId, sInvoiceNoAbbr);

                        List<GST.DataStructs.VoucherMapping> lstVoucherMapping = objBLPref.GetSectionsDataforPostReturnValues(iCompanyId, iInvoiceNoAbbrVT, ref sError);
                        List<GST.DataStructs.GSTFieldsMapping> lstFlds = new List<GSTFieldsMapping>();
                        string sRNVTSectionName = string.Empty;
                        if (lstVoucherMapping != null && lstVoucherMapping.Count > 0)
                        {
                            // Only the first mapping's section name is used. Without a mapping,
                            // the section name stays empty and lstFlds stays empty for the detail
                            // query.
                            sRNVTSectionName = lstVoucherMapping[0].sSectionName;

                            List<GST.DataStructs.GSTFieldsMapping> lstFieldMapping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompanyId, iInvoiceNoAbbrVT, sRNVTSectionName, ref sError);

                            // A null mapping result is logged and replaced with an empty list, so
                            // the LINQ steps below still run.
                            if (lstFieldMapping == null)
                            {
                                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                lstFieldMapping = new List<GST.DataStructs.GSTFieldsMapping>();
                            }

                            // Duplicates by field name, column and table are removed, and the
                            // first of each group is kept.
                            lstFieldMapping = lstFieldMapping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                                    .Select(y => y.First()).ToList();

                            // Only the input-side tax fields, those whose names end in "Inp", are
                            // kept.
                            List<string> lstFlds_1 = new List<string>() { "CGSTInp", "SGSTInp", "IGSTInp", "CessInp", "Taxable ValueInp" };
                            lstFieldMapping = lstFieldMapping.Where(y => lstFlds_1.Any(x => x == y.sFocusFieldName)).ToList();

                            List<string> lstFlds_2 = new List<string>() { "CGST", "SGST", "IGST", "Cess", "Taxable Value" };

                            // Builds one parameter per tax name from its "<name>Inp" mapping. For
                            // example, CGSTInp mapped to column X adds {X, "CGST"}, while no
                            // IGSTInp mapping adds {"", "IGST"}. A mapping that exists but has an
                            // empty column adds nothing.
                            foreach (string item in lstFlds_2)
                            {
                                if (lstFieldMapping.Where(x => x.sFocusFieldName == item + "Inp").Count() > 0)
                                {
                                    string sColumnName = lstFieldMapping.Where(x => x.sFocusFieldName == item + "Inp").ToList()[0].sColumn;
                                    if (!string.IsNullOrEmpty(sColumnName))
                                    {
                                        lstFlds.Add(new GSTFieldsMapping { sColumn = sColumnName, sParameterName = item });
                                    }
                                }
                                else
                                {
                                    lstFlds.Add(new GSTFieldsMapping { sColumn = "", sParameterName = item });
                                }
                            }
                        }

                        // The second argument is passed as -1, and the book is passed through to
                        // the query.
                        List<GST.DataStructs.ClsReturnsTax> lstDetByInvoice = objBLPref.GetDetailsByVTForSI(iCompanyId, -1, iInvoiceNoAbbrVT, sInvoiceNumber, lstFlds, sRNVTSectionName, ref sError, iBook);

                        if (lstDetByInvoice.Count > 0)
                        {
                            iIsIGST = lstDetByInvoice[0].iIsIGST;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception shows a message, is logged, and gives 0, the same value as a
                // non-IGST or not-found invoice.
                FControls.FMessageBox.Show(ex.Message, "GST Invoice log", MessageBoxButton.OK, MessageBoxImage.Hand);
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GetIsIGST_FromInvoiceNumber : " + ex.Message);
                return 0;
            }
            return iIsIGST;
        }

        /// <summary>
        /// Checks the inputs in this order: month, GSTIN present, GSTIN length, GSTIN format, user
        /// name, state code. It stops at the first failure with a message in strErr. The ref
        /// outputs gstin, userid and statecd are assigned only when every check passes.
        /// </summary>
        public bool IsValidReturnsPayloadDataOld(int iCompanyId, string sMonth, int iTag, ref string gstin, ref string userid, ref string statecd, ref string strErr)
        {
            try
            {
                string sStateCode = string.Empty;
                string sGstIn = string.Empty;
                string sUserName = string.Empty;
                if (sMonth == "")
                {
                    strErr = "Month selection is mandatory";
                    return false;
                }
                // GetGSTNDetails fills the state code, GSTIN and user name by ref for the company
                // and tag.
                int iGSTNTaxComp = objBLGen.GetGSTNDetails(iCompanyId, iTag, ref sStateCode, ref sGstIn, ref sUserName, ref sError);

                if (string.IsNullOrWhiteSpace(sGstIn))
                {
                    strErr = "GSTIN number is mandatory.";
                    return false;
                }
                // Values shorter than 15 characters are rejected here. Longer ones go on to the
                // format check.
                if (sGstIn.Length < 15)
                {
                    strErr = "'" + sGstIn + "' GSTIN number length must be 15 characters.";
                    return false;
                }
                if (!objBE.IsValidGSTIN(sGstIn))
                {
                    strErr = "'" + sGstIn + "' Invalid GSTIN number.";
                    return false;
                }
                // The message points to the tag or to GST Preferences, depending on whether a tag
                // was selected.
                if (string.IsNullOrWhiteSpace(sUserName))
                {
                    if(iTag > 0)
                    {
                        strErr = "Define Username and details in selected tag.";
                    }
                    else
                    {
                        strErr = "Define Username and details in GST Preferences - GSTIN tab.";
                    }
                    return false;
                }
                if (string.IsNullOrWhiteSpace(sStateCode))
                {
                    if(iTag > 0)
                    {
                        strErr = "Define State in selected tag.";
                    }
                    return false;
                }
                gstin = sGstIn;
                userid = sUserName;
                statecd = sStateCode;
                return true;
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " IsValidReturnsPayloadData : " + ex.Message);
                strErr = ex.Message.ToString();
                return false;
            }
        }

        /// <summary>
        /// Takes the same checks as the method above, but reads the credentials from
        /// GetReturnsCredentials and derives the state code from the GSTIN. gstin and statecd are
        /// cleared first, so after a failure they are empty, while userid keeps its incoming value.
        /// </summary>
        public bool IsValidReturnsPayloadData(int iCompId, string sMonth, int iTag, ref string gstin, ref string userid, ref string statecd, ref string strErr)
        {
            try
            {
                gstin = string.Empty;
                statecd = string.Empty;
                string sStateCode = string.Empty;
                string sGstIn = string.Empty;
                string sUserName = string.Empty;

                if (sMonth == "")
                {
                    strErr = "Month selection is mandatory";
                    return false;
                }

                sError = string.Empty;
                List<ReturnsCredentials> lstParty = objBLPref.GetReturnsCredentials(iCompId, iTag, ref sError);

                if (lstParty.Count > 0)
                {
                    ReturnsCredentials objParty = new ReturnsCredentials();
                    // The first credential whose iTagMasterId equals iTag is used. If none
                    // matches, the GSTIN stays empty and the check below reports it as mandatory.
                    if (lstParty.Where(x => x.iTagMasterId == iTag).Count() > 0)
                    {
                        objParty = lstParty.Where(x => x.iTagMasterId == iTag).ToList()[0];
                        sGstIn = objParty.sGSTIN;
                        sUserName = objParty.sGSTUserName;
                        // The length guard protects Substring(0, 2). The state code is the first
                        // two characters of the GSTIN, for example "27" from a GSTIN starting with
                        // 27.
                        if (!string.IsNullOrWhiteSpace(sGstIn) && sGstIn.Length > 1)
                        {
                            sStateCode = sGstIn.Substring(0, 2);
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(sGstIn))
                {
                    strErr = "GSTIN number is mandatory.";
                    return false;
                }
                if (sGstIn.Length < 15)
                {
                    strErr = "'" + sGstIn + "' GSTIN number length must be 15 characters.";
                    return false;
                }
                if (!objBE.IsValidGSTIN(sGstIn))
                {
                    strErr = "'" + sGstIn + "' Invalid GSTIN number.";
                    return false;
                }
                if (string.IsNullOrWhiteSpace(sUserName))
                {
                    if (iTag > 0)
                    {
                        strErr = "Define Username and details in selected tag.";
                    }
                    else
                    {
                        strErr = "Define Username and details in GST Preferences - GSTIN tab.";
                    }
                    return false;
                }
                // The state code here comes from the GSTIN, and any GSTIN that reaches this point
                // has at least 15 characters. So the state code is blank only when its first two
                // characters are whitespace.
                if (string.IsNullOrWhiteSpace(sStateCode))
                {
                    if (iTag > 0)
                    {
                        strErr = "Define State in selected tag.";
                    }
                    return false;
                }
                gstin = sGstIn;
                userid = sUserName;
                statecd = sStateCode;
                return true;
            }
            catch (Exception ex)
            {
                // The exception message is returned in strErr, so callers show the failure the
                // same way as a validation failure.
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + " IsValidReturnsPayloadData : " + ex.Message);
                strErr = ex.Message.ToString();
                return false;
            }
        }

        /// <summary>
        /// Reads the version of Focus.Company.UI.exe (which holds DradeVel.UI's classes) from the application base directory without
        /// loading the assembly. It returns an empty string if the file is missing or unreadable.
        /// </summary>
        public string GetVersionFromDll()
        {
            try
            {
                string assemblyPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string dllFilePath = assemblyPath + "Focus.Company.UI.exe";
                // GetAssemblyName reads only the assembly's identity from the file, and it throws
                // if the file is absent or is not an assembly.
                System.Reflection.AssemblyName an = System.Reflection.AssemblyName.GetAssemblyName(dllFilePath);
                // Version.ToString gives all four parts of an assembly version, such as 8.0.12.5.
                string version = an.Version.ToString();
                return version;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " GetVersionFromDll : " + ex.Message.ToString());
                return string.Empty;
            }
        }
    }
}
