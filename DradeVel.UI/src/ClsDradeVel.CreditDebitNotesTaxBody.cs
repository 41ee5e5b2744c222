/*
 * Calculates tax rates for credit and debit note vouchers, lets the user edit them in a dialog,
 * and writes the resulting tax amounts back into the voucher body. For vouchers that
 * IsSalesorPurRtns marks as returns, it only checks the header invoice number, date and value
 * through GetCNDNReturnsLog. For other vouchers it loads the debit- or credit-note mapping,
 * resolves header and body field ids by tag, turns each account row's tax amounts into percentage
 * rates and passes them to wndCalculateCDNotesTax. After the dialog closes, each returned row is
 * validated, then the body is rebuilt from those rows with recalculated tax and net amounts, and
 * the header invoice fields are set from the first row. A false result means a validation message,
 * a missing field definition or an exception; true also covers skipped cases such as a suspended
 * or unmapped voucher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// To Calculate Credit/Debit Notes Tax
        /// </summary>
        private bool PostCreditDebitNotesTaxBody(Focus.Transactions.DataStructs.Transaction objTrans, Focus.TranSettings.DataStructs.VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex, int iCDTax)
        {
            // Any exception in the body ends up in the catch at the end, which shows the message,
            // logs it and returns false. This includes the index error thrown when a .ToList()[0]
            // lookup finds no field with the requested tag.
            try
            {
                // A suspended voucher is left untouched and reported as success, so no tax rows
                // are read, shown or rewritten.
                if (objTrans.Header.Flags.Suspended) { return true; }
                // sInvioceNo, iInvDate, dInvoiceValue and iProduct are declared once for the whole
                // method. The row loop below overwrites them only when a row carries the matching
                // field, and the no-rows branch near the end reads whatever values the loop left
                // behind.
                int iVendorId = 0, iCode = 0; decimal dCRDRAmount = 0, dCGST = 0, dSGST = 0, dIGST = 0, dCess = 0; string sInvioceNo = String.Empty; int iInvDate = 0; decimal dInvoiceValue = 0; int iPOS = 0, iProduct = 0, iInclusiveTax = 0, iTypeofPurchase = 0, iReasonForIssuingNote = 0;

                bool bLossorForfeit = false; bool bEdit; int iCompId; int iVoucherTypeId; int iPrefType = 0;
                List<ClsNotesTaxRates> lstCalNotesTaxDetails = new List<ClsNotesTaxRates>();
                // The company id comes from the WPF application-wide properties; Convert.ToInt32
                // turns a missing (null) entry into 0.
                iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                iVoucherTypeId = objTrans.Header.VoucherType;
                iPrefType = Focus.TranSettings.DataStructs.CurrentData.Get().GetPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.Invoice, 10);
                
                // The editing flag decides later whether existing body rows are reused in place or
                // every row is rebuilt from the first one, and it is also passed to the dialog.
                bEdit = objTrans.Header.Flags.Editing;

                // A positive result from IsSalesorPurRtns switches the method into the returns
                // path, which only validates the header invoice details and never opens the tax
                // dialog.
                int iType = objBLPref.IsSalesorPurRtns(iCompId, iVoucherTypeId);
                if (iType > 0)
                {
                    bLossorForfeit = true;
                }

                List<int> lstEmpty = new List<int>();
                List<CLsCreditNotesBT> lstCDSettings = new List<CLsCreditNotesBT>();
                List<AccountToPost> lstBodyFields = new List<AccountToPost>();
                if (bLossorForfeit)
                {
                    // The tags are passed as one quoted, comma-separated string. Each id found is
                    // combined with the VoucherSpecific flag so that it can compare equal to the
                    // ids stored in HeaderExtra.
                    List<IDNameTag> lstHeaderFields = objBLGen.GetFieldsId(iCompId, iVoucherTypeId, "'inum','idt','val'", 1);
                    int iInvioceNo = lstHeaderFields.Where(y => y.Tag == "inum").ToList()[0].Id;
                    iInvioceNo |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                    int iInvDt = lstHeaderFields.Where(y => y.Tag == "idt").ToList()[0].Id;
                    iInvDt |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                    int iInvValue = lstHeaderFields.Where(y => y.Tag == "val").ToList()[0].Id;
                    iInvValue |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                    // This is a single pass over the header extras, and each id matches at most
                    // one branch. If an id appears twice, the last matching entry wins.
                    for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                    {
                        if (objTrans.HeaderExtra[i].ID == iInvioceNo)
                        {
                            sInvioceNo = Convert.ToString(objTrans.HeaderExtra[i].Tag);
                        }
                        else if (objTrans.HeaderExtra[i].ID == iInvDt)
                        {
                            iInvDate = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                        }
                        else if (objTrans.HeaderExtra[i].ID == iInvValue)
                        {
                            dInvoiceValue = Convert.ToDecimal(objTrans.HeaderExtra[i].Tag);
                        }
                    }
                    // GetCNDNReturnsLog receives the voucher date plus the referenced invoice
                    // number, date and value. A non-empty result is shown to the user in a message
                    // box and turns the result into false.
                    string strException = this.GetCNDNReturnsLog(objTrans.Header.Date, sInvioceNo, iInvDate, dInvoiceValue);
                    if (!string.IsNullOrEmpty(strException))
                    {
                        FControls.FMessageBox.Show(strException, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    // Returns vouchers stop here with success. The mapping, dialog and body
                    // rewrite below apply only to other voucher types.
                    return true;
                }

                // When iCDTax is 1, the debit-note mapping for this voucher type is loaded; any
                // other value loads the credit-note mapping. Lookup errors come back through the
                // shared sError field.
                if (iCDTax == 1)
                {
                    lstCDSettings = objBLPref.GetVouchersmappingDebitNotes(iCompId, iVoucherTypeId, ref sError);
                }
                else
                {
                    lstCDSettings = objBLPref.GetVouchersmappingCreditNotes(iCompId, iVoucherTypeId, ref sError);
                }
                // Each body posting setting has a field name and a bDebitAcctToPost flag. The
                // inclusive-tax paths below read the CGST, IGST and Cess entries, and when the
                // flag is set they add that tax to the row amount or remove it from the row
                // amount.
                lstBodyFields = objBLGen.GetBodyFieldsPostAccounts(iVoucherTypeId, ref sError);

                // A null mapping is logged with sError, and an empty one is logged as not mapped.
                // In both cases the method returns true without changing the voucher.
                if (lstCDSettings != null)
                {
                    if (lstCDSettings.Count() > 0)
                    {
                        // Only the first mapping entry is used. Its section name decides whether
                        // the purchase-only TypeofPurchase field is required, read and written.
                        string sSectionName = lstCDSettings[0].sSectionName;
                        // The party and the account are taken from the first body row. If either
                        // is not positive, a message is shown and the method still returns true,
                        // leaving the voucher unchanged.
                        iVendorId = objTrans.BodyData[0].Book;
                        if (!(iVendorId > 0))
                        {
                            FControls.FMessageBox.Show("Customer/Vendor selection is madatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return true;
                        }
                        iCode = objTrans.BodyData[0].Code;
                        if (!(iCode > 0))
                        {
                            FControls.FMessageBox.Show("Account selection is madatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return true;
                        }
                        // Preferences are loaded for the company and the current year. When iCDId
                        // and iTag are positive and the first row has a positive FATag, iStateName
                        // is replaced by the master id that GetMEPOSMasterId returns.
                        GSTPreferences objPref = new GSTPreferences();
                        int iYearId = GetiYearID.iYearID;
                        objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                        if (objPref != null)
                        {
                            if (objPref.iCDId > 0)
                            {
                                if (objPref.iTag > 0)
                                {
                                    int iDeliveryID = objTrans.BodyData[0].FATag;
                                    if (iDeliveryID > 0)
                                    {
                                        objPref.iStateName = objBLGen.GetMEPOSMasterId(iCompId, objPref.iTag, iDeliveryID, ref sError);
                                    }
                                }
                            }
                        }
                        // Two lookups are made. The first list supplies ids that are later
                        // combined with VoucherSpecific and matched against header extras. The
                        // second supplies ids that are combined with the Body flag and matched
                        // against body extras.
                        List<IDNameTag> lstPOSField = objBLGen.GetFieldsId(iCompId, iVoucherTypeId, "'PlaceofSupply','inum','idt','val','InclusiveTax'", 1);
                        List<IDNameTag> lstTaxField = objBLGen.GetFieldsId(iCompId, iVoucherTypeId, "'crt','srt','irt','csrt','TypeofPurchase','PlaceofSupplyb','InvoiceNo','InvoiceDate','valb','InclusiveTaxb','ReasonForIssuingNoteb','Item'", 0);
                        // A missing body field definition is only written to the log, with no
                        // message box, and the method returns false. The checks run in this order,
                        // so the log names the first missing group. The header tags and the Item
                        // tag are not checked here, so a missing one throws at its [0] lookup and
                        // is reported by the catch block.
                        if (lstTaxField.Where(y => y.Tag == "PlaceofSupplyb").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax : Place of Supply field is not defined in body.");
                            return false;
                        }
                        if ((lstTaxField.Where(y => y.Tag == "InvoiceNo").ToList().Count <= 0) || (lstTaxField.Where(y => y.Tag == "InvoiceDate").ToList().Count <= 0) || (lstTaxField.Where(y => y.Tag == "valb").ToList().Count <= 0))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax : Invoice No or Invoice Date or Invoice Value fields are not defined in body.");
                            return false;
                        }
                        if ((lstTaxField.Where(y => y.Tag == "InclusiveTaxb").ToList().Count <= 0) || (lstTaxField.Where(y => y.Tag == "ReasonForIssuingNoteb").ToList().Count <= 0))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax : Inclusive Tax or Reason For Issuing Note field is not defined in body.");
                            return false;
                        }
                        if (lstTaxField.Where(y => y.Tag == "crt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax : CGST field is not defined in body.");
                            return false;
                        }
                        if (lstTaxField.Where(y => y.Tag == "srt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax: SGST field is not defined in body.");
                            return false;
                        }
                        if (lstTaxField.Where(y => y.Tag == "irt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax: IGST field is not defined in body.");
                            return false;
                        }
                        if (lstTaxField.Where(y => y.Tag == "csrt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax: Cess field is not defined in body.");
                            return false;
                        }
                        // CN-Purchase and DN-Purchase are the only section names that require the
                        // TypeofPurchase body field.
                        if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                        {
                            if (lstTaxField.Where(y => y.Tag == "TypeofPurchase").ToList().Count <= 0)
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax: Type of Purchase field is not defined in body.");
                                return false;
                            }
                        }
                        // Each id is combined with its dimension flag so that it compares equal to
                        // the ids in HeaderExtra or BodyExtra. iPOSCheckId keeps the raw header
                        // id, and the header Place of Supply is written back only when that raw id
                        // is positive.
                        int iPOSId = lstPOSField.Where(y => y.Tag == "PlaceofSupply").ToList()[0].Id;
                        int iPOSCheckId = iPOSId;
                        iPOSId |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                        lstEmpty.Add(iPOSId);
                        int iInvNo = lstPOSField.Where(y => y.Tag == "inum").ToList()[0].Id;
                        int iInvNoCheck = iInvNo;
                        iInvNo |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                        lstEmpty.Add(iInvNo);
                        int iIdt = lstPOSField.Where(y => y.Tag == "idt").ToList()[0].Id;
                        int iIdtCheck = iIdt;
                        iIdt |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                        lstEmpty.Add(iIdt);
                        int iVal = lstPOSField.Where(y => y.Tag == "val").ToList()[0].Id;
                        int iValCheck = iVal;
                        iVal |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                        lstEmpty.Add(iVal);
                        int iPOSb = lstTaxField.Where(y => y.Tag == "PlaceofSupplyb").ToList()[0].Id;
                        iPOSb |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iPOSb);
                        int iInv = lstTaxField.Where(y => y.Tag == "InvoiceNo").ToList()[0].Id;
                        iInv |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iInv);
                        int iIdtb = lstTaxField.Where(y => y.Tag == "InvoiceDate").ToList()[0].Id;
                        iIdtb |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iIdtb);
                        int iValb = lstTaxField.Where(y => y.Tag == "valb").ToList()[0].Id;
                        iValb |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iValb);
                        int iReasonForIssuingNoteb = lstTaxField.Where(y => y.Tag == "ReasonForIssuingNoteb").ToList()[0].Id;
                        iReasonForIssuingNoteb |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iReasonForIssuingNoteb);
                        int iInclusiveId = lstPOSField.Where(y => y.Tag == "InclusiveTax").ToList()[0].Id;
                        int iInclusiveChk = iInclusiveId;
                        iInclusiveId |= Convert.ToInt32(FieldDimIndex.VoucherSpecific);
                        lstEmpty.Add(iInclusiveId);
                        int iInclusive = lstTaxField.Where(y => y.Tag == "InclusiveTaxb").ToList()[0].Id;
                        iInclusive |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iInclusive);
                        int iCrt = lstTaxField.Where(y => y.Tag == "crt").ToList()[0].Id;
                        iCrt |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iCrt);
                        int iSrt = lstTaxField.Where(y => y.Tag == "srt").ToList()[0].Id;
                        iSrt |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iSrt);
                        int iIrt = lstTaxField.Where(y => y.Tag == "irt").ToList()[0].Id;
                        iIrt |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iIrt);
                        int iCsrt = lstTaxField.Where(y => y.Tag == "csrt").ToList()[0].Id;
                        iCsrt |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iCsrt);
                        // For other sections iTypeofPurchase stays 0, and every later read or
                        // write of it is guarded by the same section check.
                        if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                        {
                            iTypeofPurchase = lstTaxField.Where(y => y.Tag == "TypeofPurchase").ToList()[0].Id;
                            iTypeofPurchase |= Convert.ToInt32(FieldDimcode.Body);
                            lstEmpty.Add(iTypeofPurchase);
                        }
                        int iProductCheck = lstTaxField.Where(y => y.Tag == "Item").ToList()[0].Id;
                        iProductCheck |= Convert.ToInt32(FieldDimcode.Body);
                        lstEmpty.Add(iProductCheck);


                        // Each pass resets the tax amounts, place of supply, inclusive flag and
                        // reason. It does not reset the invoice number, date, value or product, so
                        // a row without one of those fields inherits the value from an earlier
                        // row.
                        for (int i = 0; i < objTrans.BodyData.Count(); i++)
                        {
                            int iEditVendor = -1;
                            decimal dTaxAmount = 0;
                            dCGST = 0; dSGST = 0; dIGST = 0; dCess = 0; dCRDRAmount = 0;
                            iPOS = 0; iInclusiveTax = 0; iReasonForIssuingNote = 0;
                            iCode = objTrans.BodyData[i].Code;
                            // iRowindex is reassigned to the loop index, and every row access
                            // below goes through it.
                            iRowindex = i;
                            // Only account rows produce a rate entry. The list built here can
                            // therefore be shorter than BodyData, and its positions need not match
                            // body row positions.
                            if (objTrans.BodyData[iRowindex].RowType == _RowType.Account)
                            {
                                // OrigAmount is the amount the rates are derived from. The tax
                                // amounts come from the body extra fields, and dTaxAmount sums
                                // CGST, SGST, IGST and Cess for the inclusive calculation.
                                dCRDRAmount = objTrans.BodyData[iRowindex].OrigAmount;
                                for (int b = 0; b < objTrans.BodyData[iRowindex].BodyExtra.Count(); b++)
                                {
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iCrt)
                                    {
                                        dCGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                        dTaxAmount += dCGST;
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iSrt)
                                    {
                                        dSGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                        dTaxAmount += dSGST;
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iIrt)
                                    {
                                        dIGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                        dTaxAmount += dIGST;
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iCsrt)
                                    {
                                        dCess = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                        dTaxAmount += dCess;
                                    }
                                    // iEditVendor keeps its -1 default unless a row in a purchase
                                    // section carries a TypeofPurchase value.
                                    if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                                    {
                                        if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iTypeofPurchase)
                                        {
                                            iEditVendor = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                        }
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iInv)
                                    {
                                        sInvioceNo = Convert.ToString(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iProductCheck)
                                    {
                                        iProduct = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iIdtb)
                                    {
                                        iInvDate = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iValb)
                                    {
                                        dInvoiceValue = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iPOSb)
                                    {
                                        iPOS = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iInclusive)
                                    {
                                        iInclusiveTax = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                    if (objTrans.BodyData[iRowindex].BodyExtra[b].ID == iReasonForIssuingNoteb)
                                    {
                                        iReasonForIssuingNote = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[b].Tag);
                                    }
                                }
                                // For inclusive tax, rate = tax / (amount - total tax) * 100.
                                // Example: OrigAmount 1000, CGST 90 and SGST 90 with the CGST
                                // debit flag set gives an amount of 1180 and a base of 1180 - 180
                                // = 1000, so the CGST rate is 9.000. Without the flag the base is
                                // 1000 - 180 = 820 and the rate is 10.976.
                                if (iInclusiveTax == 1)
                                {
                                    if (lstBodyFields.Count > 0)
                                    {
                                        bool bDebit = false;
                                        // The CGST setting is used only when both CGST and SGST
                                        // are positive; otherwise the IGST setting is used when
                                        // IGST is positive. When neither applies, bDebit stays
                                        // false. Cess has its own setting and is added
                                        // independently.
                                        if ((lstBodyFields.Where(x => x.sFieldName == "CGST").Count() > 0) && (dCGST > 0 && dSGST > 0))
                                        {
                                            bDebit = lstBodyFields.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        else if ((lstBodyFields.Where(x => x.sFieldName == "IGST").Count() > 0) && dIGST > 0)
                                        {
                                            bDebit = lstBodyFields.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                        }
                                        if (bDebit == true)
                                        {
                                            dCRDRAmount = dCRDRAmount + dIGST + dCGST + dSGST;
                                        }
                                        if ((lstBodyFields.Where(x => x.sFieldName == "Cess").Count() > 0) && dCess > 0)
                                        {
                                            if (lstBodyFields.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost == true)
                                            {
                                                dCRDRAmount += dCess;
                                            }
                                        }
                                    }
                                    // CGST and SGST rates are rounded to 3 decimals, and IGST and
                                    // Cess to 2. A zero base makes the decimal division throw
                                    // DivideByZeroException, which the catch block reports.
                                    if (dCGST != 0) { dCGST = Math.Round((dCGST / (dCRDRAmount - dTaxAmount)) * 100, 3); }
                                    if (dSGST != 0) { dSGST = Math.Round((dSGST / (dCRDRAmount - dTaxAmount)) * 100, 3); }
                                    if (dIGST != 0) { dIGST = Math.Round((dIGST / (dCRDRAmount - dTaxAmount)) * 100, 2); }
                                    if (dCess != 0) { dCess = Math.Round((dCess / (dCRDRAmount - dTaxAmount)) * 100, 2); }
                                }
                                else
                                {
                                    // For exclusive tax, rate = tax * 100 / row amount; for
                                    // example, CGST 90 on 1000 gives 9.000. A zero row amount with
                                    // a non-zero tax throws and is reported by the catch block.
                                    if (dCGST != 0) { dCGST = Math.Round((dCGST * 100) / dCRDRAmount, 3); }
                                    if (dSGST != 0) { dSGST = Math.Round((dSGST * 100) / dCRDRAmount, 3); }
                                    if (dIGST != 0) { dIGST = Math.Round((dIGST * 100) / dCRDRAmount, 2); }
                                    if (dCess != 0) { dCess = Math.Round((dCess * 100) / dCRDRAmount, 2); }
                                }
                                // Each entry stores percentage rates, not amounts, with
                                // dCRDRAmount as their base. The write-back below turns the rates
                                // back into amounts from that base.
                                ClsNotesTaxRates objTaxRates = new ClsNotesTaxRates();
                                objTaxRates.iDocDate = objTrans.Header.Date;
                                objTaxRates.iCode = iCode;
                                objTaxRates.sInvioceNo = sInvioceNo;
                                objTaxRates.iInvDate = iInvDate;
                                objTaxRates.dInvoiceValue = dInvoiceValue;
                                objTaxRates.CGST = dCGST;
                                objTaxRates.SGST = dSGST;
                                objTaxRates.IGST = dIGST;
                                objTaxRates.Cess = dCess;
                                objTaxRates.dCRDRAmount = dCRDRAmount;
                                objTaxRates.iInclusiveTax = iInclusiveTax;
                                objTaxRates.iTypeofPurchase = iEditVendor;
                                objTaxRates.iReasonForIssuingNote = iReasonForIssuingNote;
                                objTaxRates.iPlaceofSupply = iPOS;
                                objTaxRates.iProduct = iProduct;
                                lstCalNotesTaxDetails.Add(objTaxRates);

                            }
                        }
                        // The dialog is modal. After it closes, its lstCalNotesTaxDetails replaces
                        // the local list, so whatever rows it holds drive the rest of the method.
                        wndCalculateCDNotesTax wndCDNotesTax = new wndCalculateCDNotesTax(lstCalNotesTaxDetails, sSectionName, iVendorId, bEdit);
                        wndCDNotesTax.ShowDialog();
                        lstCalNotesTaxDetails = wndCDNotesTax.lstCalNotesTaxDetails;
                        // Every returned row is checked with GetCNDNReturnsLog. The messages are
                        // joined with newlines, and each is prefixed by its 1-based position in
                        // the list, such as "At body row no:2". Any message shows one box and
                        // returns false before the voucher is changed.
                        if (lstCalNotesTaxDetails.Count > 0)
                        {
                            string strExceptions = string.Empty; string strResult = string.Empty;
                            for (int i = 0; i < lstCalNotesTaxDetails.Count; i++)
                            {
                                strResult = GetCNDNReturnsLog(objTrans.Header.Date, lstCalNotesTaxDetails[i].sInvioceNo, lstCalNotesTaxDetails[i].iInvDate, lstCalNotesTaxDetails[i].dInvoiceValue);
                                if (!string.IsNullOrEmpty(strResult))
                                {
                                    strExceptions = strExceptions + (!string.IsNullOrEmpty(strExceptions) ? "\n" : "") + "At body row no:" + ((i + 1)).ToString() + "\n" + strResult;
                                }
                            }
                            if (!string.IsNullOrEmpty(strExceptions))
                            {
                                FControls.FMessageBox.Show(strExceptions, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return false;
                            }
                            if (lstCalNotesTaxDetails != null)
                            {
                                if (lstCalNotesTaxDetails.Count() > 0)
                                {
                                    // The new body has exactly one row per returned entry and
                                    // replaces BodyData at the end, so body rows that produced no
                                    // entry are not kept. objBodyTemp holds the rows as they were
                                    // before the rewrite.
                                    Focus.Transactions.DataStructs.TransBody[] objBody = new Focus.Transactions.DataStructs.TransBody[lstCalNotesTaxDetails.Count];
                                    Focus.Transactions.DataStructs.TransBody[] objBodyTemp = objTrans.BodyData.ToArray<Focus.Transactions.DataStructs.TransBody>();
                                    for (int i = 0; i < lstCalNotesTaxDetails.Count; i++)
                                    {
                                        // Tax amounts are rounded to 2 decimals, or to 5 when both
                                        // the CGST and SGST rates equal 0.125.
                                        int iRoundOFF = 2; 
                                        if (lstCalNotesTaxDetails[i].CGST == Convert.ToDecimal(0.125) && lstCalNotesTaxDetails[i].SGST == Convert.ToDecimal(0.125))
                                        {
                                            iRoundOFF = 5;
                                        }
                                        // While editing, existing rows are reused in order. Extra
                                        // rows are copies of the first row with BodyId 0 so they
                                        // are treated as new. On a new voucher every row starts
                                        // from its own copy of the first row.
                                        if (bEdit)
                                        {
                                            if (i <= objBodyTemp.Length - 1)
                                            {
                                                objBody[i] = objBodyTemp[i];
                                            }
                                            else
                                            {
                                                objBody[i] = new Focus.Transactions.DataStructs.TransBody(objBodyTemp[0]);
                                                objBody[i].BodyId = 0;
                                            }
                                        }
                                        else
                                        {
                                            objBody[i] = new Focus.Transactions.DataStructs.TransBody(objBodyTemp[0]);
                                        }
                                        // For exclusive tax, each amount is base * rate / 100. For
                                        // example, a dCRDRAmount of 1000 at CGST 9 and SGST 9
                                        // gives 90.00 each, and the row amount stays 1000.
                                        objBody[i].Code = lstCalNotesTaxDetails[i].iCode;
                                        decimal dCalcAmount = lstCalNotesTaxDetails[i].dCRDRAmount;
                                        dCGST = lstCalNotesTaxDetails[i].CGST;
                                        dCGST = Math.Round(dCalcAmount * (dCGST / 100), iRoundOFF);
                                        dSGST = lstCalNotesTaxDetails[i].SGST;
                                        dSGST = Math.Round(dCalcAmount * (dSGST / 100), iRoundOFF);
                                        dIGST = lstCalNotesTaxDetails[i].IGST;
                                        dIGST = Math.Round(dCalcAmount * (dIGST / 100), iRoundOFF);
                                        dCess = lstCalNotesTaxDetails[i].Cess;
                                        dCess = Math.Round(dCalcAmount * (dCess / 100), iRoundOFF);
                                        decimal dTempCrdrAmount = dCalcAmount;
                                        // dTempPer is 100 plus all four rates, for example 118 for
                                        // CGST 9 and SGST 9. It is used only by the inclusive
                                        // branch.
                                        decimal dTempPer = Math.Round((100 + lstCalNotesTaxDetails[i].CGST + lstCalNotesTaxDetails[i].SGST + lstCalNotesTaxDetails[i].IGST + lstCalNotesTaxDetails[i].Cess), 2);
                                        // The inclusive choice is read from the first entry and
                                        // applied to every row. The amounts are recomputed as base
                                        // * rate / dTempPer, replacing the exclusive ones; for
                                        // example, 1180 * 9 / 118 gives 90.00.
                                        if (lstCalNotesTaxDetails[0].iInclusiveTax == 1)
                                        {
                                            dCGST = Math.Round((dTempCrdrAmount * (lstCalNotesTaxDetails[i].CGST)) / dTempPer, iRoundOFF);
                                            dSGST = Math.Round((dTempCrdrAmount * (lstCalNotesTaxDetails[i].SGST)) / dTempPer, iRoundOFF);
                                            dIGST = Math.Round((dTempCrdrAmount * (lstCalNotesTaxDetails[i].IGST)) / dTempPer, iRoundOFF);
                                            dCess = Math.Round((dTempCrdrAmount * (lstCalNotesTaxDetails[i].Cess)) / dTempPer, iRoundOFF);

                                            // When the matching debit flag is set, the recomputed
                                            // taxes are subtracted to give the net row amount, for
                                            // example 1180 - 180 = 1000. Without the flag the row
                                            // keeps 1180. The CGST-then-IGST choice mirrors the
                                            // reading loop, and Cess is handled separately.
                                            if (lstBodyFields.Count > 0)
                                            {
                                                bool bDebit = false;
                                                if ((lstBodyFields.Where(x => x.sFieldName == "CGST").Count() > 0) && (dCGST > 0 && dSGST > 0))
                                                {
                                                    bDebit = lstBodyFields.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                                }
                                                else if ((lstBodyFields.Where(x => x.sFieldName == "IGST").Count() > 0) && dIGST > 0)
                                                {
                                                    bDebit = lstBodyFields.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                                }
                                                if (bDebit == true)
                                                {
                                                    dTempCrdrAmount = dTempCrdrAmount - (dIGST + dSGST + dCGST);
                                                }
                                                if ((lstBodyFields.Where(x => x.sFieldName == "Cess").Count() > 0) && dCess > 0)
                                                {
                                                    if (lstBodyFields.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost == true)
                                                    {
                                                        dTempCrdrAmount -= (dCess);
                                                    }
                                                }
                                            }
                                        }
                                        
                                        // Header fields are written only once, from the first
                                        // entry. These are the invoice number, date, value and
                                        // inclusive flag, plus Place of Supply when its raw header
                                        // id is positive.
                                        if (i == 0)
                                        {
                                            iPOS = lstCalNotesTaxDetails[0].iStateCode;
                                            for (int t = 0; t < objTrans.HeaderExtra.Count(); t++)
                                            {
                                                if (objTrans.HeaderExtra[t].ID == iInvNo)
                                                {
                                                    objTrans.HeaderExtra[t].Tag = lstCalNotesTaxDetails[0].sInvioceNo;
                                                }
                                                else if (objTrans.HeaderExtra[t].ID == iIdt)
                                                {
                                                    objTrans.HeaderExtra[t].Tag = lstCalNotesTaxDetails[0].iInvDate;
                                                }
                                                else if (objTrans.HeaderExtra[t].ID == iVal)
                                                {
                                                    objTrans.HeaderExtra[t].Tag = lstCalNotesTaxDetails[0].dInvoiceValue;
                                                }
                                                else if ((objTrans.HeaderExtra[t].ID == iPOSId) && iPOSCheckId > 0)
                                                {
                                                    objTrans.HeaderExtra[t].Tag = lstCalNotesTaxDetails[0].iPlaceofSupply;
                                                }
                                                else if (objTrans.HeaderExtra[t].ID == iInclusiveId)
                                                {
                                                    objTrans.HeaderExtra[t].Tag = lstCalNotesTaxDetails[0].iInclusiveTax;
                                                }
                                            }
                                        }
                                        // An existing extra matches when its id, with the Body
                                        // flag added, equals the flagged id. The id is then
                                        // rewritten in flagged form before the value is set, so an
                                        // id stored without the flag still matches and ends up
                                        // carrying it. Each extra hits at most one branch of this
                                        // chain.
                                        for (int t = 0; t < objBody[i].BodyExtra.Length; t++)
                                        {
                                            if (iCrt == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iCrt;
                                                objBody[i].BodyExtra[t].Tag = dCGST;
                                            }
                                            else if (iSrt == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iSrt;
                                                objBody[i].BodyExtra[t].Tag = dSGST;
                                            }
                                            else if (iIrt == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iIrt;
                                                objBody[i].BodyExtra[t].Tag = dIGST;
                                            }
                                            else if (iCsrt == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iCsrt;
                                                objBody[i].BodyExtra[t].Tag = dCess;
                                            }
                                            else if (iInv == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iInv;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].sInvioceNo;
                                            }
                                            else if (iIdtb == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iIdtb;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].iInvDate;
                                            }
                                            else if (iValb == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iValb;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].dInvoiceValue;
                                            }
                                            else if ((iPOSb == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body))) && (lstCalNotesTaxDetails[i].iPlaceofSupply > 0))
                                            {
                                                objBody[i].BodyExtra[t].ID = iPOSb;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].iPlaceofSupply;
                                            }
                                            else if ((iProductCheck == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body))) && (lstCalNotesTaxDetails[i].iProduct > 0))
                                            {
                                                objBody[i].BodyExtra[t].ID = iProductCheck;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].iProduct;
                                            }
                                            else if (iInclusive == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iInclusive;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].iInclusiveTax;
                                            }
                                            else if (iReasonForIssuingNoteb == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                            {
                                                objBody[i].BodyExtra[t].ID = iReasonForIssuingNoteb;
                                                objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].iReasonForIssuingNote;
                                            }
                                            // This check sits outside the else-if chain, so in
                                            // purchase sections it is tested for every extra.
                                            if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase")
                                            {
                                                if (iTypeofPurchase == (objBody[i].BodyExtra[t].ID | Convert.ToInt32(FieldDimcode.Body)))
                                                {
                                                    objBody[i].BodyExtra[t].ID = iTypeofPurchase;
                                                    objBody[i].BodyExtra[t].Tag = lstCalNotesTaxDetails[i].iTypeofPurchase;
                                                }
                                            }
                                        }
                                        // The net amount is stored as a pair, the amount and its
                                        // negation, in both Amounts and OriginalAmounts; for
                                        // example 1000 and -1000.
                                        objBody[i].OrigAmount = dTempCrdrAmount;
                                        objBody[i].Amounts[0] = dTempCrdrAmount;
                                        objBody[i].Amounts[1] = -dTempCrdrAmount;
                                        objBody[i].OriginalAmounts[0] = dTempCrdrAmount;
                                        objBody[i].OriginalAmounts[1] = -dTempCrdrAmount;
                                    }

                                    // Assigning the new array replaces the whole body of the
                                    // voucher.
                                    objTrans.BodyData = objBody;
                                }
                            }
                        }
                        else
                        {
                            // This branch is reached when the dialog returns no rows. The invoice
                            // values left by the row loop are checked with GetCNDNReturnsLog, and
                            // a returned message yields false. The mandatory-field message covers
                            // the remaining case.
                            if (!string.IsNullOrEmpty(sInvioceNo.Trim()) || !string.IsNullOrEmpty(dInvoiceValue.ToString().Trim()))
                            {
                                string strException = this.GetCNDNReturnsLog(objTrans.Header.Date, sInvioceNo, iInvDate, dInvoiceValue);
                                if (!string.IsNullOrEmpty(strException))
                                {
                                    FControls.FMessageBox.Show(strException, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    return false;
                                }
                            }
                            else
                            {
                                FControls.FMessageBox.Show("Invoice No, Invoice Date and Invoice Value fields are mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostNotesTax : Voucher was not mapped");
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostNotesTax : " + sError);
                }
                // This is reached after a successful rewrite, after an empty dialog result that
                // passes validation, and when the mapping is missing or empty.
                return true;
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user and logged with a timestamp, then the
                // method returns false.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostNotesTax : " + ex.Message);
                return false;
            }
        }
    }
}
