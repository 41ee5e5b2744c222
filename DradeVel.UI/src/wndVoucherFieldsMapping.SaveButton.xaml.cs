/*
 * Saves the voucher-to-GST field mapping chosen in this window when the Save button is clicked. It
 * first derives flags from the selected voucher type and business type, validates the input, then
 * classifies the voucher type by checking it against lists of voucher types fetched for fixed base
 * type IDs. From the business type text it builds a list of section names and saves the grid
 * mapping once per section, updating posted-account fields after each successful save. It then
 * inserts a trigger, enables detail posting for reverse charge, creates extra fields according to
 * the check boxes and preferences, and closes the window. Any failure before closing shows or logs
 * an error and leaves the window open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using System.Data;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Windows.Controls.Primitives;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System.Windows.Controls;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        #region Events  
        /// <summary>
        /// Works only with the window's shared state: the controls, objBLGen, objBLPref,
        /// objGSTEWayBill, iCompId and sError, which each business call fills on failure.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // iVtType and bUnRegTypeFlg are passed to IsValidVoucherMappingData; with no
                // voucher type selected they stay 0 and true.
                int iVtType = 0;
                bool bUnRegTypeFlg = true;

                if (foptVoucherType.SelectedID > 0)
                {
                    // The selected ID is passed as a single base type string, so lstVouType holds
                    // the voucher types derived from the selected one.
                    var lstVouType = objBLGen.GetVTypesByBaseVType(Convert.ToString(Convert.ToInt32(foptVoucherType.SelectedID)), ref sError);
                    // iVtType becomes 2 only when a derived type has one of the five listed IDs
                    // and the business type combo is at index 3; every other selected voucher type
                    // gets 1.
                    if (lstVouType.Where(x => x.ID == 768 || x.ID == 1280 || x.ID == 2560 || x.ID == 6400
                                                         || x.ID == 2304).Count() > 0 && fcboBusinessType.SelectedIndex == 3)
                    {
                        iVtType = 2;
                    }
                    else
                    {
                        iVtType = 1;
                    }
                    // Gathers the types derived from the four base IDs that are later fetched one
                    // by one as lstDN, lstCN, lstDNPlain and lstCNPlain.
                    var allBaseVTypes = new List<IdNamePair>();
                    var lstExportVType = objBLGen.GetVTypesByBaseVType("3840", ref sError);
                    allBaseVTypes.AddRange(lstExportVType);
                    lstExportVType = objBLGen.GetVTypesByBaseVType("4096", ref sError);
                    allBaseVTypes.AddRange(lstExportVType);
                    lstExportVType = objBLGen.GetVTypesByBaseVType("4608", ref sError);
                    allBaseVTypes.AddRange(lstExportVType);
                    lstExportVType = objBLGen.GetVTypesByBaseVType("4864", ref sError);
                    allBaseVTypes.AddRange(lstExportVType);
                    // bUnRegTypeFlg is cleared only when the selected voucher type is itself in
                    // that combined list.
                    if (allBaseVTypes.Where(x => x.ID == foptVoucherType.SelectedID).Count() > 0)
                    {
                        bUnRegTypeFlg = false;
                    }
                }

                // Nothing is read or saved unless validation returns true; the flags above let it
                // apply different rules to these voucher type groups.
                if (IsValidVoucherMappingData(true, false, iVtType, bUnRegTypeFlg))
                {
                    // The wait cursor stays for the whole save; each message box below that is
                    // wrapped in an Arrow cursor scope shows a normal pointer.
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        int iVoucherTypeFlg = -1;
                        int iNatOfDoc = 0;
                        string sUnregisteredType = fcboBusinessType.Text;
                        string sVoucherType = foptVoucherType.Text;
                        int iVoucherType = Convert.ToInt32(foptVoucherType.SelectedID);
                        // Index 0 of the nature of document combo leaves iNatOfDoc at 0; any other
                        // index uses its selected value.
                        if (fcboNatureOfDoc.SelectedIndex > 0)
                        {
                            iNatOfDoc = Convert.ToInt32(fcboNatureOfDoc.SelectedValue);
                        }
                        // Each of the six lookups must return a list; a null result shows the
                        // message in sError and returns before anything is saved.
                        var lstSales = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref sError);
                        if (lstSales == null)
                        {
                            FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        var lstPurchase = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sError);
                        if (lstPurchase == null)
                        {
                            FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        var lstDN = objBLGen.GetVTypesByBaseVType("3840", ref sError);
                        if (lstDN == null)
                        {
                            FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        var lstCN = objBLGen.GetVTypesByBaseVType("4096", ref sError);
                        if (lstCN == null)
                        {
                            FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        var lstDNPlain = objBLGen.GetVTypesByBaseVType("4608", ref sError);
                        if (lstDNPlain == null)
                        {
                            FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        var lstCNPlain = objBLGen.GetVTypesByBaseVType("4864", ref sError);
                        if (lstCNPlain == null)
                        {
                            FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // The sales list is checked before the purchase list, so an ID found in
                        // both gives 0. An ID found in neither leaves the flag at -1, which the
                        // business type checks below may still replace.
                        if (lstSales.Where(x => x.ID == Convert.ToInt32(iVoucherType)).Count() > 0)
                            iVoucherTypeFlg = 0;
                        else if (lstPurchase.Where(x => x.ID == Convert.ToInt32(iVoucherType)).Count() > 0)
                            iVoucherTypeFlg = 1;
                        // Stays false when neither radio button is checked; it is saved with each
                        // section as the unregistered-type setting.
                        bool bUnRegType = false;
                        if (rbBusinessTypefromVoucher.IsChecked.Value)
                        {
                            bUnRegType = false;
                        }
                        else if (rbBusinessTypefromCustVendorMaster.IsChecked.Value)
                        {
                            bUnRegType = true;
                        }
                        // Reads the grid rows; null and empty results are rejected separately,
                        // each with its own message.
                        var lstFieldsMapping = GetFGridVoucherFieldsMapping(false);
                        if (lstFieldsMapping == null)
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("Grid Mapping is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        if (!(lstFieldsMapping.Count > 0))
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("At least one mapping is mandatory.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        // ltOutput holds the section names to save under, and iVoucherTypeFlg
                        // chooses the field builder for all of them.
                        var ltOutput = new List<string>();
                        var lstVouchFieldsMapping = new List<GSTFieldsMapping>();
                        string sTryCatchOutput = fcboBusinessType.Text;
                        // The checks run in order: debit and credit note texts first, then
                        // membership in lstCNPlain, then the switch. For example "CN-Sales" sets
                        // the flag to 2 and gives the sections "CN-Sales" and "CDNURSal".
                        if (sTryCatchOutput == "DN-Purchase" || sTryCatchOutput == "CN-Sales")
                        {
                            iVoucherTypeFlg = 2;
                            ltOutput.Add(sTryCatchOutput);
                            ltOutput.Add("CDNURSal");
                        }
                        else if (sTryCatchOutput == "CN-Purchase" || sTryCatchOutput == "DN-Sales")
                        {
                            iVoucherTypeFlg = 3;
                            ltOutput.Add(sTryCatchOutput);
                            ltOutput.Add("CDNURPur");
                        }
                        else if (lstCNPlain.Where(x => x.ID == iVoucherType).Count() > 0)
                        {
                            iVoucherTypeFlg = 2;
                            ltOutput.Add(sTryCatchOutput);
                        }
                        else
                        {
                            // Text not listed here leaves ltOutput empty, so the loop saves
                            // nothing, lstOutput stays empty, and the later field creation and
                            // Close are skipped, although the trigger is still inserted.
                            switch (fcboBusinessType.Text)
                            {
                                case "B2B":
                                    // "B2B" gets the extra "B2BUR" section only when the voucher
                                    // type was found in the purchase list (flag 1).
                                    ltOutput.Add("B2B");
                                    if (iVoucherTypeFlg == 1)
                                    {
                                        ltOutput.Add("B2BUR");
                                    }
                                    break;
                                case "B2C":
                                    ltOutput.Add("B2C");
                                    ltOutput.Add("B2CS");
                                    ltOutput.Add("B2CL");
                                    break;
                                case "EXP":
                                    ltOutput.Add("EXP");
                                    break;
                                case "IMP":
                                    ltOutput.Add("IMP");
                                    ltOutput.Add("Importofgoods");
                                    ltOutput.Add("Impofservicesbills");
                                    break;
                                case "Advance Tax":
                                    // "Advance Tax" forces flag 2, so both of its sections use the
                                    // outward builder whatever the voucher type list gave.
                                    iVoucherTypeFlg = 2;
                                    ltOutput.Add("Advance Tax");
                                    ltOutput.Add("Tax Paid");
                                    break;
                                case "Reverse Charge (UR Dealer)":
                                    ltOutput.Add("Reverse Charge (UR Dealer)");
                                    break;
                                default:
                                    break;
                            }
                        }
                        // lstGSTFieldsMapping is the same list as lstFieldsMapping, so both names
                        // refer to the grid rows read above.
                        var lstGSTFieldsMapping = lstFieldsMapping;
                        var lstOutput = new List<GSTFieldsMapping>();
                        int iGridStatus = 0;
                        bool bEWBILLTrigger;
                        int iTriggerFlg;
                        int iWordDoxTriggrStatus;

                        #region GSTFieldsMapping

                        // One save per section: build that section's field list, append the
                        // mandatory fields, save, then update the posted-account fields.
                        foreach (var item in ltOutput)
                        {
                            // Flags 0 and 2 use the outward builder and flags 1 and 3 the inward
                            // builder; with flag -1 no case matches and the list keeps its earlier
                            // value, an empty list on the first pass.
                            switch (iVoucherTypeFlg)
                            {
                                case 0:
                                    lstVouchFieldsMapping = GetGSTOutwardFields(iVoucherType, item, lstGSTFieldsMapping);
                                    break;
                                case 1:
                                    lstVouchFieldsMapping = GetGSTInwardFields(iVoucherType, item, lstGSTFieldsMapping);
                                    break;
                                case 2:
                                    lstVouchFieldsMapping = GetGSTOutwardFields(iVoucherType, item, lstGSTFieldsMapping);
                                    break;
                                case 3:
                                    lstVouchFieldsMapping = GetGSTInwardFields(iVoucherType, item, lstGSTFieldsMapping);
                                    break;
                                default:
                                    break;
                            }

                            // A null mandatory list stops the handler, but sections saved on
                            // earlier passes stay saved.
                            var lstVouchMandatoryFields = GSTMandatoryFields(lstVouchFieldsMapping);
                            if (lstVouchMandatoryFields == null)
                            {
                                FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            // The mandatory fields are appended after the section fields, so both
                            // are saved together in one call.
                            lstVouchFieldsMapping = lstVouchFieldsMapping.Concat(lstVouchMandatoryFields).ToList();
                            if (lstVouchFieldsMapping != null)
                            {
                                if (lstVouchFieldsMapping.Count > 0)
                                {
                                    // Each save carries the section name, nature of document,
                                    // unregistered-type setting and the three check box states;
                                    // only a result of 1 counts as success.
                                    iGridStatus = objBLPref.SaveGSTFieldsMappingData(iCompId, Convert.ToInt32(foptVoucherType.SelectedID), item, iNatOfDoc, bUnRegType, chkExFldDiffTab.IsChecked.Value, chkEWayBill.IsChecked.Value, chkValidateGSTIN.IsChecked.Value, lstVouchFieldsMapping, ref sError);
                                    if (iGridStatus == 1)
                                    {
                                        // A null is added as a marker for each saved section; the
                                        // count of these markers later decides whether the save is
                                        // reported and the window closes.
                                        lstOutput.Add(null);

                                        #region Update Fields Post to Accounts

                                        // Errors here are shown but not rethrown, so one failed
                                        // account update does not stop the remaining sections.
                                        try
                                        {
                                            var lstScrAcctFields = lstGSTFieldsMapping;
                                            // Only grid rows whose parameter name is crt, irt, srt
                                            // or csrt take part in the account update.
                                            lstScrAcctFields = lstScrAcctFields.Where(x => x.sParameterName == "crt" || x.sParameterName == "irt" || x.sParameterName == "srt" || x.sParameterName == "csrt").ToList();
                                            var lstAccFields = objBLGen.GetScreenFieldsPostAccounts(Convert.ToInt32(foptVoucherType.SelectedID), ref sError);
                                            // A null field list returns from the whole handler, so
                                            // later sections, the trigger and the success message
                                            // are all skipped.
                                            if (lstAccFields == null)
                                                return;
                                            List<ClsVoucherFields> lstVouchFields = new List<ClsVoucherFields>();
                                            if (lstScrAcctFields.Count > 0)
                                            {
                                                if (lstAccFields.Count > 0)
                                                {
                                                    for (int i = 0; i < lstScrAcctFields.Count; i++)
                                                    {
                                                        // A row is sent when its accounts differ from the
                                                        // stored field with that caption, or when it has any
                                                        // account set. The field id is looked up by
                                                        // sFocusFieldName, and [0] throws if no field has
                                                        // that caption. That exception is caught by the
                                                        // inner catch, which shows it and then lets the loop
                                                        // go on to the next section.
                                                        if (lstAccFields.Where(x => x.sCaption == lstScrAcctFields[i].sParameterName && (x.iDebitAccount != lstScrAcctFields[i].iDrAccount || x.iCreditAccount != lstScrAcctFields[i].iCrAccount)).Count() > 0)
                                                        {
                                                            lstVouchFields.Add(new ClsVoucherFields() { bPostToAccount = 1, iFieldId = lstAccFields.Where(x => x.sCaption == lstScrAcctFields[i].sFocusFieldName).ToList()[0].iFieldId, sCaption = lstScrAcctFields[i].sParameterName, iDebitAccount = lstScrAcctFields[i].iDrAccount, iCreditAccount = lstScrAcctFields[i].iCrAccount });
                                                        }
                                                        else if (lstScrAcctFields[i].iDrAccount > 0 || lstScrAcctFields[i].iCrAccount > 0)
                                                        {
                                                            lstVouchFields.Add(new ClsVoucherFields() { bPostToAccount = 1, iFieldId = lstAccFields.Where(x => x.sCaption == lstScrAcctFields[i].sFocusFieldName).ToList()[0].iFieldId, sCaption = lstScrAcctFields[i].sParameterName, iDebitAccount = lstScrAcctFields[i].iDrAccount, iCreditAccount = lstScrAcctFields[i].iCrAccount });
                                                        }
                                                    }
                                                }
                                            }

                                            // The update is called only when some row qualified; a
                                            // result above 0 is logged and any other result is not
                                            // reported.
                                            if (lstVouchFields.Count > 0)
                                            {
                                                iTriggerFlg = objBLGen.UpdateScreenFeildsPostAccounts(iCompId, Convert.ToInt32(foptVoucherType.SelectedID), lstVouchFields, ref sError);
                                                if (iTriggerFlg > 0)
                                                {
                                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] : Screen fields accounts updated.");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }

                                        #endregion
                                    }
                                    else
                                    {
                                        FMessageBox.Show(sError, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                        return;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                        #endregion

                        #region Trigger

                        // The e-way bill trigger needs a loaded e-way bill setting with an ID
                        // above 0, the e-way bill box checked, nature of document not at index 2,
                        // and either the voucher trigger set or a send message type above 0.
                        bEWBILLTrigger = false;
                        if (objGSTEWayBill != null)
                        {
                            if (objGSTEWayBill.iEWId > 0)
                            {
                                if (chkEWayBill.IsChecked.Value == true && fcboNatureOfDoc.SelectedIndex != 2 && (objGSTEWayBill.bVoucherTrigger == true || objGSTEWayBill.iSendMsgType > 0))
                                    bEWBILLTrigger = true;
                            }
                        }
                        // Runs once after the loop, even when no section was saved; the status it
                        // returns is overwritten by the reverse charge step below.
                        iWordDoxTriggrStatus = objBLPref.InsertTrigger(iCompId, iVoucherType, sUnregisteredType, iNatOfDoc, bEWBILLTrigger, ref sError);

                        #region Reverse Charge Mechanism

                        if (sUnregisteredType == "Reverse Charge (UR Dealer)")
                        {
                            // sError is cleared so that the log line below holds only this call's
                            // message.
                            sError = string.Empty;
                            iWordDoxTriggrStatus = objBLPref.RCMEnableDetailPosting(iCompId, iVoucherType, ref sError);
                            // A result of 0 is only logged; the save still goes on to the success
                            // message.
                            if (iWordDoxTriggrStatus == 0)
                            {
                                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click - RCMEnableDetailPosting : " + sError);
                            }
                        }

                        #endregion

                        #endregion

                        // True as soon as one section has been saved, since each successful save
                        // added a null to lstOutput.
                        if ((lstOutput.Count > 0) || lstOutput.Where(x => x == null).Count() > 0)
                        {
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("Data saved successfully.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            }

                            // Extra business type fields are needed only when the business type is
                            // taken from the voucher.
                            var ltSectionName = new List<string>();
                            if (rbBusinessTypefromVoucher.IsChecked.Value)
                            {
                                var lstSections = objBLPref.GetSectionsData(iCompId, ref sError);
                                if (lstSections != null)
                                {
                                    // Keeps the four main sections, then those stored for this
                                    // voucher type; fields are created only when the type belongs
                                    // to more than one of them.
                                    lstSections = lstSections.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "IMP").ToList();

                                    var lstVTypes = lstSections.Where(x => x.iVoucherType == iVoucherType).ToList();
                                    if (lstVTypes.Count() > 0)
                                    {
                                        ltSectionName = lstSections.Where(x => x.iVoucherType == iVoucherType).Select(x => x.sSectionName).ToList();

                                        if (ltSectionName.Count() > 1)
                                        {
                                            // A failure here, or a null section list, is logged
                                            // and returns after the success message, so the window
                                            // stays open.
                                            if (!objBLPref.BTypeFieldCreation(iCompId, iVoucherType, chkExFldDiffTab.IsChecked.Value, ref sError))
                                            {
                                                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnSave_Click Fields Creation : BTypeStatusFieldsCreation -" + sError);
                                                return;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnSave_Click Fields Creation : GetSectionsData -" + sError);
                                    return;
                                }
                            }

                            #region validated_by_GST_merchant_Fields_Creation

                            // A failed GSTIN field creation is only logged and the handler goes on
                            // to the QR code step.
                            if (chkValidateGSTIN.IsChecked.Value)
                            {
                                if (!objBLPref.ValidateGSTINFieldCreation(iCompId, iVoucherType, ref sError))
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnSave_Click Fields Creation : ValidateGSTINFieldCreation -" + sError);
                                }
                            }

                            #endregion

                            #region qrCodeData

                            // Preferences are read for the current company and year; the QR code
                            // field is created only for B2C with nature of document 1, when a
                            // preference record with an ID above 0 enables QR codes for B2C.
                            int iYearId = FConvert.GetYearId(iCompId);
                            var objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                            if (objGSTPref != null)
                            {
                                if (objGSTPref.iCDId > 0)
                                {
                                    if (objGSTPref.bQRCodeforB2C == true)
                                    {
                                        if (sUnregisteredType == "B2C" && iNatOfDoc == 1)
                                        {
                                            // The result of the QR code field creation is not
                                            // checked, so its failure does not keep the window
                                            // open.
                                            objBLPref.QRCodeFieldCreation(iCompId, iVoucherType, chkExFldDiffTab.IsChecked.Value, ref sError);
                                        }
                                    }
                                }
                            }

                            #endregion

                            // Closing is reached only when a section was saved and none of the
                            // checks above returned early.
                            Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught by the inner catch ends the save here; it is logged
                // with its message and shown, and the window stays open.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnSave_Click : " + ex.Message);
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
