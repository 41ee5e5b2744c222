/*
 * Builds the automatic GST field mapping for the voucher type picked in this window, validates the
 * form and its mapping grid before anything is created, and fills the business type combo. A click
 * on the create button checks the voucher type's related types to pick validation flags, then
 * calls IsValidVoucherMappingData, which calls ChcekMandatoryMappingData to scan the grid rows. If
 * validation passes, the method assembles a field list from several business-layer lookups and
 * calls VoucherFieldsCreation. On success it saves the mapping and inserts triggers, then closes
 * the window. Validation and creation both read shared window state such as lstGSTShipFileds,
 * lstVoucherFields, bVMBusType and objGSTEWayBill.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using DradeVel.DataStructs;
using DradeVel.BL;
using FControls;
using IdNamePair = Focus.Common.DataStructs.IdNamePair;

using FConvert = Focus.Common.DataStructs.FConvert;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Runs the whole create sequence: pick flags, validate, build the field list, create
        /// fields, save the mapping, insert triggers, then close. Every failure path either shows
        /// sError and returns with the window still open, or (for SaveVoucherMapping) only logs and
        /// returns. Any exception is caught at the end, logged and shown.
        /// </summary>
        private void btnCreateAutoMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The year id is needed later by GetEtin and GetPreferencesDetails.
                int iYearID = FConvert.GetYearId(iCompId);
                bool bScreenFooterFlds = true;
                // Despite the b prefix this is an int: 0 when no voucher type is selected,
                // otherwise 1 or 2, and it ends up as the account-count argument of validation.
                int bCheckAccts = 0;
                List<IdNamePair> lstvTypes = null;
                bool bScreenFlds = true;

                #region Mandatory Need Fields
                if (foptVoucherType.SelectedID > 0)
                {
                    lstvTypes = objBLGen.GetVTypesByBaseVType(Convert.ToString(foptVoucherType.SelectedID), ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click : GetVTypesByBaseVType -" + sError);
                    }

                    // The value becomes 2 only when one of the related voucher types has an ID in
                    // this fixed set and the business combo is at index 3, which is EXP when the
                    // list came from BindBusinessTypes with bEdit true. Otherwise it is 1, so the
                    // debit/credit account check in ChcekMandatoryMappingData, which needs a count
                    // above 1, is skipped.
                    if ((lstvTypes.Where(x => x.ID == 768 || x.ID == 1280 || x.ID == 2560 || x.ID == 6400 || x.ID == 2304 || x.ID == 7936 || x.ID == 8192).Count()) > 0 && fcboBusinessType.SelectedIndex == 3)
                    {
                        bCheckAccts = 2;
                    }
                    else
                    {
                        bCheckAccts = 1;
                    }

                    // Collects every voucher type derived from four base types so the selected
                    // type can be tested against them.
                    List<IdNamePair> lstVTypesInvntory = new List<IdNamePair>();
                    List<IdNamePair> lstvTypes1 = objBLGen.GetVTypesByBaseVType("3840", ref sError);
                    lstVTypesInvntory.AddRange(lstvTypes1);
                    lstvTypes1 = objBLGen.GetVTypesByBaseVType("4096", ref sError);
                    lstVTypesInvntory.AddRange(lstvTypes1);
                    lstvTypes1 = objBLGen.GetVTypesByBaseVType("4608", ref sError);
                    lstVTypesInvntory.AddRange(lstvTypes1);
                    lstvTypes1 = objBLGen.GetVTypesByBaseVType("4864", ref sError);
                    lstVTypesInvntory.AddRange(lstvTypes1);

                    // For a selected type in that set both screen flags are cleared, and the grid
                    // scan in validation is then skipped entirely (see the call below).
                    if ((lstVTypesInvntory.Where(x => x.ID == foptVoucherType.SelectedID).Count()) > 0)
                    {
                        bScreenFlds = false;
                        bScreenFooterFlds = false;
                    }
                }

                // Arguments bind by position: bFlag=false, parameter bCheckAccts=local
                // bScreenFooterFlds, iAcctsCount=local int bCheckAccts, parameter
                // bScreenFooterFlds=local bScreenFlds. So the grid check runs only while
                // bScreenFooterFlds is true. Because parameter bCheckAccts is then true, blank
                // Focus fields are not reported as missing.
                if (IsValidVoucherMappingData(false, bScreenFooterFlds, bCheckAccts, bScreenFlds))
                #endregion
                {
                    using (new OverrideCursor(Cursors.Wait))
                    {
                        // iNatDoc stays 0 unless the selected nature value converts to a positive
                        // number. It then takes the combo's index, not its value, so the later
                        // tests iNatDoc == 1 and iNatDoc == 3 compare positions in that list.
                        int iNatDoc = 0;
                        int iVType = foptVoucherType.SelectedID;
                        string sBType = fcboBusinessType.Text;
                        if (Convert.ToInt32(fcboNatureOfDoc.SelectedValue) > 0)
                        {
                            iNatDoc = fcboNatureOfDoc.SelectedIndex;
                        }

                        // Stays empty unless the business type comes from voucher fields and
                        // stored sections match this voucher type; an empty list is passed to
                        // VoucherFieldsCreation as an empty array.
                        List<string> lstBTypes = new List<string>();
                        if (rbBusinessTypefromVoucher.IsChecked.Value)
                        {
                            List<VoucherMapping> lstSections = objBLPref.GetSectionsData(iCompId, ref sError);
                            if (lstSections != null)
                            {
                                lstSections = lstSections.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "IMP").ToList();
                                if (lstSections.Where(x => x.iVoucherType == iVType).Count() > 0)
                                {
                                    // Example: sections B2B and EXP are stored for this voucher
                                    // type and the combo shows B2C, so the list becomes B2B, EXP,
                                    // B2C. The current business type is appended only when it is
                                    // absent, so it never appears twice.
                                    lstBTypes = lstSections.Where(x => x.iVoucherType == iVType).Select(x => x.sSectionName).ToList();
                                    if (!(lstBTypes.Where(x => x == fcboBusinessType.Text).Count() > 0))
                                    {
                                        lstBTypes.Add(fcboBusinessType.Text);
                                    }
                                }
                            }
                            else
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click : GetSectionsData -" + sError);
                            }
                        }

                        List<IdNamePair> lstvTypes3 = objBLGen.GetVTypesByBaseVType("1792,2048,6400", ref sError);
                        sError = string.Empty;
                        if (!string.IsNullOrEmpty(sError))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click SalRExcessinStocks : " + sError);
                        }

                        // The base GST field list for this company, business type and voucher
                        // type; a null result aborts with the error message before anything is
                        // created.
                        List<IDNameTag> lstFields = objBLPref.GetGSTFields(iCompId, sBType, iVType, ref sError);
                        if (lstFields == null)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click Fields Creation : GetGSTFields - " + sError);
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (!chkEWayBill.IsChecked.Value)
                        {
                            // When e-way bill is off, its fields for this voucher type are removed
                            // by IDNameTagComparer. LINQ Except also drops duplicate entries from
                            // the remaining list.
                            List<IDNameTag> lstEWayBill = objBLPref.GetEWaybillFieldsByVtype(iVType, ref sError);
                            lstFields = lstFields.Except(lstEWayBill, new IDNameTagComparer()).ToList();
                        }

                        // lstGSTShipFileds is window state that persists between clicks. The test
                        // adds Is IGST and Place of Supply only when the list already has entries
                        // and neither tag is present, so repeated clicks do not add them twice.
                        if (lstGSTShipFileds.Count() > 0 && !lstGSTShipFileds.Any(x => x.Tag == "IsIGST" || x.Tag == "PlaceofSupply"))
                        {
                            lstGSTShipFileds.Add(new IDNameTag { Name = "Is IGST", Tag = "IsIGST" });
                            lstGSTShipFileds.Add(new IDNameTag { Name = "Place of Supply", Tag = "PlaceofSupply" });
                        }

                        // The CVType field is added only for voucher types derived from the three
                        // base types queried above.
                        if (lstvTypes3.Where(x => x.ID == iVType).Count() > 0)
                        {
                            lstFields.Add(new IDNameTag { Name = "CVType", Tag = "Type" });
                        }

                        // Credit and debit note business types get the original invoice number,
                        // date and value fields.
                        if (sBType == "CN-Purchase" || sBType == "DN-Purchase" || sBType == "CN-Sales" || sBType == "DN-Sales")
                        {
                            lstFields.Add(new IDNameTag { Name = "Invoice No", Tag = "inum" });
                            lstFields.Add(new IDNameTag { Name = "Invoice Date", Tag = "idt" });
                            lstFields.Add(new IDNameTag { Name = "Invoice Value", Tag = "val" });
                        }

                        // lstvTypes is set here because validation already required a selected
                        // voucher type. When ID 4864 is among the related types the shipping
                        // fields are left out, and the next block adds bill fields for Reverse
                        // Charge (UR Dealer) instead.
                        if (!(lstvTypes.Where(x => x.ID == 4864).Count() > 0))
                        {
                            lstFields = lstFields.Concat(lstGSTShipFileds).ToList();
                        }

                        if (lstvTypes.Where(x => x.ID == 4864).Count() > 0)
                        {
                            if (sBType == "Reverse Charge (UR Dealer)")
                            {
                                lstFields.Add(new IDNameTag { Name = "Bill No", Tag = "BillNo" });
                                lstFields.Add(new IDNameTag { Name = "Bill Date", Tag = "BillDate" });
                            }
                        }

                        if (sBType == "B2B" || sBType == "B2C" || sBType == "CN-Purchase" || sBType == "DN-Purchase" || sBType == "CN-Sales" || sBType == "DN-Sales")
                        {
                            // For these business types GetEtin must return an object; null stops
                            // the run with an information message.
                            IDNameTag objIN = objBLPref.GetEtin(iCompId, iYearID, ref sError);
                            if (objIN == null)
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click Fields Creation : GetEtin -" + sError);
                                FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }

                            // Only when the returned Id is 1 and the voucher type derives from one
                            // of the listed base types is an etin field added, named from the
                            // returned Tag.
                            if (objIN.Id == 1)
                            {
                                List<IdNamePair> lstvTypes2 = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,4608,4096,3840,2048", ref sError);
                                if (!string.IsNullOrEmpty(sError))
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click Fields Creation : objIN.Id Sal/Dnt/Cnt - " + sError);
                                }

                                if (lstvTypes2.Where(x => x.ID == iVType).Count() > 0)
                                    lstFields.Add(new IDNameTag { Name = objIN.Tag, Tag = "etin" });
                            }
                        }


                        // Set directly from the different-tab checkbox; it is passed to both field
                        // creation and QR field creation.
                        bool bHSNApplyofCombination = false;
                        if (chkExFldDiffTab.IsChecked.Value)
                            bHSNApplyofCombination = true;

                        // Only the CGST, IGST, SGST and Cess rows of the grid are passed to field
                        // creation.
                        List<GSTFieldsMapping> lstFGridFields = GetFGridVoucherFieldsMapping(true);
                        lstFGridFields = lstFGridFields.Where(x => x.sParameterName == "CGST" || x.sParameterName == "IGST" || x.sParameterName == "SGST" || x.sParameterName == "Cess").ToList();

                        // Ref Doc and Ref Date are added for every voucher type.
                        lstFields.Add(new IDNameTag { Name = "Ref Doc", Tag = "RefDoc" });
                        lstFields.Add(new IDNameTag { Name = "Ref Date", Tag = "RefDate" });

                        List<IdNamePair> lstvTypes4 = objBLGen.GetVTypesByBaseVType("3328,5632,7424,6144,6912", ref sError);
                        sError = string.Empty;
                        if (!string.IsNullOrEmpty(sError))
                        {
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click TypeofDeliveryNote : " + sError);
                        }

                        // Type of Delivery Note is added only for voucher types derived from these
                        // five base types and when the nature combo is at index 3.
                        if (lstvTypes4.Where(x => x.ID == iVType).Count() > 0 && iNatDoc == 3)
                        {
                            lstFields.Add(new IDNameTag { Name = "Type of Delivery Note", Tag = "TypeofDeliveryNote" });
                        }

                        // Field creation must succeed before the mapping is saved. Its error text
                        // is shown in the else branch below, and the window stays open.
                        if (objBLPref.VoucherFieldsCreation(iCompId, iVType, sBType, lstBTypes.ToArray(), lstFields, bHSNApplyofCombination, chkEWayBill.IsChecked.Value, chkValidateGSTIN.IsChecked.Value, ref sError, lstFGridFields))
                        {
                            // Mapping comes from the customer/vendor master only when that radio
                            // is checked; in every other case it is false.
                            bool bMasterMapping = false;
                            if (rbBusinessTypefromVoucher.IsChecked.Value)
                                bMasterMapping = false;

                            else if (rbBusinessTypefromCustVendorMaster.IsChecked.Value)
                                bMasterMapping = true;

                            GSTPreferences objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                            // The QR code field is created only when preferences exist with a
                            // positive iCDId, QR for B2C is on, the business type is B2C and the
                            // nature combo is at index 1.
                            if (objGSTPref != null && objGSTPref.iCDId > 0)
                            {
                                if (objGSTPref.bQRCodeforB2C)
                                {
                                    if (sBType == "B2C" && iNatDoc == 1)
                                    {
                                        objBLPref.QRCodeFieldCreation(iCompId, iVType, bHSNApplyofCombination, ref sError);
                                    }
                                }
                            }

                            // The grid is read again, this time unfiltered, so the saved mapping
                            // holds every row and not only the four tax rows.
                            List<GSTFieldsMapping> lstFGridFields1 = GetFGridVoucherFieldsMapping(true);
                            // A result of 0 or less logs and returns without a message. The fields
                            // created above remain, and the window stays open.
                            if (!(objBLPref.SaveVoucherMapping(iCompId, foptVoucherType.SelectedID, fcboBusinessType.Text.Trim(), iNatDoc, bMasterMapping, chkExFldDiffTab.IsChecked.Value, chkEWayBill.IsChecked.Value, chkValidateGSTIN.IsChecked.Value, lstFGridFields1, ref sError) > 0))
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click Fields Creation : SaveVoucherMapping - " + sError);
                                return;
                            }

                            // The e-way bill trigger flag needs e-way settings with a positive
                            // iEWId, the checkbox on, the nature combo not at index 2, and either
                            // voucher trigger or a positive message type.
                            bool bEWBTrigger = false;
                            if (objGSTEWayBill != null)
                            {
                                if (objGSTEWayBill.iEWId > 0)
                                {
                                    if ((chkEWayBill.IsChecked.Value && fcboNatureOfDoc.SelectedIndex != 2) && (objGSTEWayBill.bVoucherTrigger || objGSTEWayBill.iSendMsgType > 0))
                                    {
                                        bEWBTrigger = true;
                                    }
                                }
                            }

                            // For Reverse Charge (UR Dealer) a second call, with the
                            // "ReverseChargeExceed" key, reuses iR; a result of 0 is logged.
                            int iR = objBLPref.InsertTrigger(iCompId, iVType, sBType, iNatDoc, bEWBTrigger, ref sError);
                            if (sBType == "Reverse Charge (UR Dealer)")
                            {
                                sError = string.Empty;
                                iR = objBLPref.IsTriggerRCM(iCompId, iVType, "ReverseChargeExceed", ref sError);
                                if (iR == 0)
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click - IsTriggerRCM : " + sError);
                                }
                            }

                            // A nested arrow cursor replaces the wait cursor while the success
                            // message is open; the wait cursor returns when this scope ends.
                            using (new OverrideCursor(Cursors.Arrow))
                            {
                                FMessageBox.Show("Voucher Fields created successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            // Section details are saved after the message and before the window
                            // closes.
                            SaveSectionDetails(foptVoucherType.SelectedID);
                            this.Close();
                        }
                        else
                        {
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] btnCreateAutoMap_Click : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Closes the window without creating or saving anything.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Check Mandatory Data, Voucher Mapping
        /// <summary>
        /// Returns true only when every check passes; each failure shows a message and focuses the
        /// offending control. Checks run in this order: voucher type, business type, nature of
        /// document (only when BindNatureOfDocument returns true), then the grid and the
        /// business-type source radios. bFlag false means a failed selection check also rebuilds
        /// the grid with empty columns.
        /// </summary>
        private bool IsValidVoucherMappingData(bool bFlag, bool bCheckAccts = false, int iAcctsCount = 0, bool bScreenFooterFlds = true)
        {
            try
            {
                int iVType = foptVoucherType.SelectedID;
                int iBType = fcboBusinessType.SelectedIndex;
                string sField = string.Empty;

                if (!(iVType > 0))
                {
                    FMessageBox.Show("Voucher Type selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptVoucherType.Focus1();
                    if (!bFlag)
                    {
                        CreateColumnsForVoucherFieldsMappingFGrid(0, "", true);
                    }
                    return false;
                }

                // Index 0 is the blank first entry of the list built by BindBusinessTypes, so a
                // blank selection fails here.
                if (!(iBType > 0))
                {
                    FMessageBox.Show("Business Type selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    fcboBusinessType.Focus();
                    fcboBusinessType.IsDropDownOpen = true;
                    if (!bFlag)
                    {
                        CreateColumnsForVoucherFieldsMappingFGrid(0, "", true);
                    }
                    return false;
                }

                if (iVType > 0 && iBType > 0)
                {
                    // Nature of document is required only when BindNatureOfDocument returns true
                    // for this voucher and business type; index 0 counts as no selection.
                    if (BindNatureOfDocument(iVType, fcboBusinessType.Text, 0, true))
                    {
                        if (!(fcboNatureOfDoc.SelectedIndex > 0))
                        {
                            FMessageBox.Show("Nature of Document selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            fcboNatureOfDoc.Focus();
                            fcboNatureOfDoc.IsDropDownOpen = true;
                            if (!bFlag)
                            {
                                CreateColumnsForVoucherFieldsMappingFGrid(0, "", true);
                            }
                            return false;
                        }
                    }
                }

                // With bFlag true the grid check runs regardless of bCheckAccts, and the radio
                // check follows it.
                if (bFlag)
                {
                    if (!ChcekMandatoryMappingData(ref sField, bCheckAccts, iAcctsCount, bScreenFooterFlds))
                    {
                        FMessageBox.Show(sField, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fgVoucherFieldsMapping.Focus();
                        return false;
                    }

                    if (bVMBusType)
                    {
                        if (!(rbBusinessTypefromVoucher.IsChecked.Value || rbBusinessTypefromCustVendorMaster.IsChecked.Value))
                        {
                            FMessageBox.Show("Business Type from either Voucher fields or Customer/Vendor master seletion is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            rbBusinessTypefromVoucher.Focus();
                            return false;
                        }
                    }
                }

                // When called from the create button (bFlag false), this is the only place the
                // grid scan can run.
                if (bCheckAccts)
                {
                    if (!ChcekMandatoryMappingData(ref sField, bCheckAccts, iAcctsCount, bScreenFooterFlds))
                    {
                        FMessageBox.Show(sField, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fgVoucherFieldsMapping.Focus();
                        return false;
                    }
                }

                // Requires one of the two business-type source radios whenever bVMBusType is set
                // and bFlag is false; with bFlag true the same check already ran above.
                if (bVMBusType && !bFlag)
                {
                    if (!(rbBusinessTypefromVoucher.IsChecked.Value || rbBusinessTypefromCustVendorMaster.IsChecked.Value))
                    {
                        FMessageBox.Show("Business Type from either Voucher fields or Customer/Vendor master seletion is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        rbBusinessTypefromVoucher.Focus();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] IsValidVoucherMappingData : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks every mapping grid row and returns false with the first problem written to
        /// sGSTField. Rows with an empty parameter name are ignored. The checks, in order, are: a
        /// required Focus field, a Focus field of data type 30 for the screen-based parameters, and
        /// paired debit/credit accounts for the four tax rows.
        /// </summary>
        private bool ChcekMandatoryMappingData(ref string sGSTField, bool bCheckAccts = false, int iAcctsCount = 0, bool bScreenFooterFlds = true)
        {
            try
            {
                // Parameters whose mapped Focus field must exist among lstVoucherFields with data
                // type 30 when bScreenFooterFlds is set.
                List<string> lstFieldsBasedScreen = new List<string> { "CGST", "SGST", "IGST", "Cess", "Taxable Value", "Round Off", "Other Charges", "Discount", "Cess Non-Advol", "State Cess Rate", "State Cess Non-Advol" };
                string[] lstEWayBillFields = new[] { "Ship To State", "Ship To City", "Ship To PIN", "Dispatch From State", "Dispatch From City", "Dispatch From PIN", "Sub Supply Description" };
                // Parameter names found in this list are also treated as optional when the e-way
                // bill checkbox is off.
                List<IDNameTag> lstEWB = objBLPref.GetEWayBillFields(ref sError);
                for (int iR = 0; iR < fgVoucherFieldsMapping.GridRows; iR++)
                {
                    string sParameterName = Convert.ToString(fgVoucherFieldsMapping.GetText(iR, "sParameterName"));
                    if (!string.IsNullOrEmpty(sParameterName))//Others ignore
                    {
                        string sFocusFieldName = Convert.ToString(fgVoucherFieldsMapping.GetText(iR, "sFocusFieldName"));
                        // Blank Focus fields are allowed here for the listed optional parameters,
                        // the fixed e-way bill parameters, and, when e-way bill is off, any name
                        // from lstEWB. Those rows are skipped entirely.
                        if (string.IsNullOrWhiteSpace(sFocusFieldName))
                        {
                            if (sParameterName == "Taxable Value" || sParameterName == "Round Off" || sParameterName == "Other Charges" || sParameterName == "Discount" || sParameterName == "Cess Non-Advol" || sParameterName == "State Cess Rate" || sParameterName == "State Cess Non-Advol" || lstEWayBillFields.Contains(sParameterName) || (!(chkEWayBill.IsChecked.Value) && lstEWB.Where(x => x.Name == sParameterName).Count() > 0))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // With e-way bill off, these five mapped parameters are skipped
                            // without any further check.
                            if (!(chkEWayBill.IsChecked.Value) && (sParameterName == "Other Charges" || sParameterName == "Discount" || sParameterName == "Cess Non-Advol" || sParameterName == "State Cess Rate" || sParameterName == "State Cess Non-Advol"))
                            {
                                continue;
                            }
                        }

                        // When bCheckAccts is true, a blank Focus field passes this point; the
                        // screen check that follows needs a non-empty field, so such rows end
                        // without error.
                        if (!bCheckAccts)
                        {
                            if (string.IsNullOrEmpty(sFocusFieldName))
                            {
                                sGSTField = "Focus field is mandatory for " + sParameterName + ".";
                                return false;
                            }
                        }

                        // Example: Taxable Value mapped to a field that lstVoucherFields lists
                        // with a data type other than 30 fails with the body-or-footer message.
                        if (bScreenFooterFlds && !string.IsNullOrEmpty(sFocusFieldName) && lstFieldsBasedScreen.Where(x => x == sParameterName).Count() > 0)
                        {
                            if (!(lstVoucherFields.Where(x => x.sFieldName == sFocusFieldName && x.iDataTypeId == 30).Count() > 0))
                            {
                                sGSTField = "Focus field must be mapped either Edit Screen Body or Footer field for " + sParameterName + ".";
                                return false;
                            }
                        }

                        if (iAcctsCount > 0)
                        {
                            if (sParameterName == "CGST" || sParameterName == "SGST" || sParameterName == "IGST" || sParameterName == "Cess")
                            {
                                // The account pair is checked only when iAcctsCount is 2 or more.
                                // If either account is set, both must be: debit 5 with credit 0 on
                                // CGST returns "Credit Account field is mandatory for CGST.". Both
                                // at 0 passes.
                                if (iAcctsCount > 1)
                                {
                                    int iDebitAcct = Convert.ToInt32(fgVoucherFieldsMapping.GetValue(iR, "iDebitAcct"));
                                    int iCreditAcct = Convert.ToInt32(fgVoucherFieldsMapping.GetValue(iR, "iCreditAcct"));
                                    if (iDebitAcct > 0 || iCreditAcct > 0)
                                    {
                                        if (!(iDebitAcct > 0))
                                        {
                                            sGSTField = "Debit Account field is mandatory for " + sParameterName + ".";
                                            return false;
                                        }

                                        if (!(iCreditAcct > 0))
                                        {
                                            sGSTField = "Credit Account field is mandatory for " + sParameterName + ".";
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] ChcekMandatoryMappingData : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
        #endregion

        #region Bind Methods
        /// <summary>
        /// With bEdit true the passed list is ignored and replaced by a fixed list. That list
        /// starts with a blank entry at index 0, which is why validation treats index 0 as no
        /// selection and why index 3 is EXP.
        /// </summary>
        public void BindBusinessTypes(List<IdNamePair> lstBtypes, bool bEdit)
        {
            try
            {
                if (bEdit)
                {
                    lstBtypes = new List<IdNamePair>();
                    lstBtypes.Add(new IdNamePair { ID = 0, Name = "" });
                    lstBtypes.Add(new IdNamePair { ID = 1, Name = "B2B" });
                    lstBtypes.Add(new IdNamePair { ID = 2, Name = "B2C" });
                    lstBtypes.Add(new IdNamePair { ID = 3, Name = "EXP" });
                    lstBtypes.Add(new IdNamePair { ID = 4, Name = "IMP" });
                    lstBtypes.Add(new IdNamePair { ID = 5, Name = "CN-Purchase" });
                    lstBtypes.Add(new IdNamePair { ID = 6, Name = "DN-Purchase" });
                    lstBtypes.Add(new IdNamePair { ID = 7, Name = "CN-Sales" });
                    lstBtypes.Add(new IdNamePair { ID = 8, Name = "DN-Sales" });
                    lstBtypes.Add(new IdNamePair { ID = 9, Name = "Advance Tax" });
                    lstBtypes.Add(new IdNamePair { ID = 10, Name = "Reverse Charge (UR Dealer)" });
                    lstBtypes.Add(new IdNamePair { ID = 11, Name = "Refund Voucher" });
                    lstBtypes.Add(new IdNamePair { ID = 12, Name = "Advance (Reverse Charge Supplies)" });
                }

                // Both the value and display paths are Name, so SelectedValue and Text are the
                // business type name that later steps compare against strings such as "B2C".
                fcboBusinessType.ItemsSource = lstBtypes;
                fcboBusinessType.SelectedValuePath = "Name";
                fcboBusinessType.DisplayMemberPath = "Name";
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] BindBusinessTypes : " + ex.Message);
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
