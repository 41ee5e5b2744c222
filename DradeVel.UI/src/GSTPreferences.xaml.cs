/*
 * These are event handlers and helpers for a GST preferences screen. They manage the
 * voucher-mapping grid (edit, delete, rebind), check text boxes keystroke by keystroke, and
 * validate identifiers and date ranges when focus leaves a control. They also turn buttons on or
 * off depending on the stored preferences. Grid rows travel between handlers as one "/"-joined
 * string per checked row, built by GetMapIdList. The business-layer calls take the company id from
 * iCompId and pass the shared sError field by ref, and the code reads that field for messages and
 * log lines after a failed call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    public partial class grdPreferences
    {
        /// <summary>
        /// Opens the mapping dialog for exactly one checked grid row. Zero checked rows gets an
        /// error; more than one gets an error and clears every checkbox. After the modal dialog
        /// closes, the grid is reloaded so that any saved change shows.
        /// </summary>
        private void btnVMEdit_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // IsEmptyFGrid is tested on the iSId column, so a grid whose rows hold no mapping
                // id counts as having no data.
                if (!IsEmptyFGrid("iSId", this.fgVoucherMapping))
                {
                    // The count decides the branch: 0 stops here, 1 goes on to the dialog, and 2
                    // or more clears the selection and returns focus to the grid.
                    int iCheckedCountRecords = GetFGridCheckBoxCheckedCount("Selection", this.fgVoucherMapping);
                    if (iCheckedCountRecords == 0) { FMessageBox.Show("Check atleast one checkbox to edit.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); return; }
                    else if (iCheckedCountRecords > 1) { FMessageBox.Show("Too many checked rows to edit. Check only one checkbox to edit.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error); ResetFGridCheckBoxCheckedRows("Selection", this.fgVoucherMapping); this.fgVoucherMapping.Focus(); return; }

                    // The column names passed here must match the grid columns set in
                    // BindVoucherMappingFGrid, because GetMapIdList reads cells by these names.
                    List<string> lstMapId = GetMapIdList("Selection", "iSId", "iVoucherType", "sSectionName", "bBTypeselection", "bCreateExtrafieldsIndiffTab", "iDCType", "bEWayBill", "bValidateGSTIN", fgVoucherMapping);
                    if (lstMapId.Count > 0)
                    {
                        // With exactly one checked row, the list holds one entry, for example
                        // "12/3/B2B/True/False/1/0/True/False". Splitting on "/" gives a 9-element
                        // array in the order GetMapIdList built it.
                        string sMapId = Convert.ToString(lstMapId[0]);
                        string[] sValueSplit = sMapId.Split(new[] { "/" }, StringSplitOptions.None);
                        // The first argument is false here, and the split values are handed to the
                        // dialog positionally.
                        wndVoucherFieldsMapping wndVoucherFieldDetails = new wndVoucherFieldsMapping(false, sValueSplit);
                        wndVoucherFieldDetails.ShowDialog();
                        // This runs after ShowDialog returns, so the checkbox is cleared and the
                        // grid is reloaded only once the dialog has closed.
                        ResetFGridCheckBoxCheckedRows("Selection", this.fgVoucherMapping);
                        BindVoucherMappingFGrid();
                        this.fgVoucherMapping.Focus();
                    }
                }
                else
                {
                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.fgVoucherMapping.Focus();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the edit flow is shown to the user and appended to the UI log
                // file with a timestamp, and then the handler ends.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnVMEdit_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds one "/"-joined string for each row whose checkbox cell reads true. The fields
        /// are, in order: id, voucher type, section name, B-type flag, extra-fields flag, section
        /// count, document type, e-way bill flag and GSTIN-validation flag. It calls the business
        /// layer once per checked row to get the section count. A count of -1 makes it show sError
        /// and return null without finishing the list.
        /// </summary>
        private List<string> GetMapIdList(string checkboxPropertyName, string iSId, string iVoucherType, string sSectionName, string bBTypeselection, string bCreateExtrafieldsIndiffTab, string iDCType, string bEWayBill, string bValidateGSTIN, FGrid fGrid)
        {
            List<string> lstMapId = new List<string>();
            for (int i = 0; i < fGrid.GridRows; i++)
            {
                // The checkbox cell text goes through Convert.ToBoolean, so "True" or "False" are
                // the accepted forms.
                bool bCheckbox = Convert.ToBoolean(fGrid.GetText(i, checkboxPropertyName));
                if (bCheckbox)
                {
                    // The voucher type is read with GetValue and not GetText, so it is the cell's
                    // underlying value and not its display text.
                    int iCountSections = objBLPref.GetSectionsCount(iCompId, Convert.ToInt32(fGrid.GetValue(i, iVoucherType)), Convert.ToString(fGrid.GetText(i, sSectionName)), ref sError);
                    if (iCountSections == -1)
                    {
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }
                    // The field order here is what callers rely on when they split: index 0 is the
                    // mapping id, index 1 is the voucher type and index 2 is the section name.
                    // Section names are joined raw, so a "/" inside one would shift every later
                    // index.
                    string values = Convert.ToInt32(fGrid.GetText(i, iSId)) + "/" + Convert.ToString(fGrid.GetValue(i, iVoucherType)) + "/" + Convert.ToString(fGrid.GetText(i, sSectionName)) + "/" + Convert.ToString(fGrid.GetText(i, bBTypeselection)) + "/" + Convert.ToString(fGrid.GetText(i, bCreateExtrafieldsIndiffTab)) + "/" + iCountSections + "/" + Convert.ToInt32(fGrid.GetText(i, iDCType)) + "/" + Convert.ToString(fGrid.GetText(i, bEWayBill)) + "/" + Convert.ToString(fGrid.GetText(i, bValidateGSTIN));
                    lstMapId.Add(values);
                }
            }
            return lstMapId;
        }

        /// <summary>
        /// Deletes the checked mappings after two confirmations. Rows whose voucher type already
        /// has an e-Invoice mapping are left out. Trigger entries are removed for each id to be
        /// deleted, then the mappings themselves are deleted in one call, and the grid is reloaded.
        /// </summary>
        private void btnVMDelete_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsEmptyFGrid("iSId", this.fgVoucherMapping))
                {
                    // A null result is replaced with an empty list, so the e-Invoice lookups below
                    // can run without a null check.
                    List<EInvoice> objEinv = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);
                    if (objEinv == null) { objEinv = new List<EInvoice>(); }
                    int icount = 0;
                    // Unlike the edit handler, any number of checked rows is accepted here. An
                    // empty list falls through to the "check at least one" message.
                    List<string> lstMapId = GetMapIdList("Selection", "iSId", "iVoucherType", "sSectionName", "bBTypeselection", "bCreateExtrafieldsIndiffTab", "iDCType", "bEWayBill", "bValidateGSTIN", fgVoucherMapping);
                    if (lstMapId.Count > 0)
                    {
                        FDtlsMessgebox _Confirm = new FDtlsMessgebox();
                        _Confirm.AddOption("Ok", "It will delete the selected Row");
                        _Confirm.AddOption("Cancel", "Return to screen");
                        // Show blocks until the user picks an option. SelectedOption then holds
                        // the index of that option in the order the options were added, so 0 means
                        // "Ok".
                        _Confirm.Show("Voucher Mapping deletion warning!", " Would you like to delete the selected Row.", " Else Select Cancel", false, true);
                        int iclicked = _Confirm.SelectedOption;
                        if (iclicked == 0)
                        {
                            string sMapId = String.Empty;
                            string sMapIdUpdated = String.Empty;
                            for (int i = 0; i < lstMapId.Count; i++)
                            {
                                bool bvoucher = false;
                                string sMapIdIndex = lstMapId[i].ToString();
                                string[] sValueSplit = sMapIdIndex.Split(new[] { "/" }, StringSplitOptions.None);

                                // Index 1 of the split string is the voucher type. A row is
                                // skipped only when at least one e-Invoice mapping exists with
                                // that same voucher type.
                                if (objEinv.Count > 0 && !string.IsNullOrWhiteSpace(sValueSplit[1]))
                                {
                                    if ((objEinv.Where(x => x.iVoucherType == Convert.ToInt32(sValueSplit[1])).Count()) > 0)
                                    {
                                        icount += 1;
                                        bvoucher = true;// voucehr already mapped for einvoice.
                                    }
                                }
                                // Ids that are kept are joined with commas. For example, selected
                                // rows with ids 12, 15 and 20, where only 15 has an e-Invoice
                                // mapping, give sMapId "12,20" and icount 1.
                                if (!bvoucher)
                                {
                                    if (string.IsNullOrEmpty(sMapId))
                                        sMapId = sValueSplit[0];
                                    else
                                        sMapId = sMapId + "," + sValueSplit[0];
                                }
                            }
                            // An empty sMapId means every checked row was skipped, so the user
                            // gets the e-Invoice error and nothing is deleted.
                            if (!String.IsNullOrEmpty(sMapId))
                            {
                                string sqry = "Are you sure you want to delete it?";
                                // When only some rows were skipped, the second prompt tells the
                                // user that the e-Invoice vouchers will be left out. Answering No
                                // returns without deleting anything.
                                if (icount == lstMapId.Count)
                                    sqry = "Can not delete, selected voucher(s) already mapped for e-Invoice.";
                                else if (icount > 0)
                                    sqry = "Some voucher(s) are already mapped for e-Invoice. Are you sure you want to skip e-Invoice vouchers and delete?";

                                MessageBoxResult result = FMessageBox.Show(sqry, "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result == MessageBoxResult.No)
                                {
                                    this.fgVoucherMapping.Focus(); return;
                                }
                            }
                            else
                            {
                                FMessageBox.Show("Can not delete, selected voucher(s) already mapped for e-Invoice.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                this.fgVoucherMapping.Focus(); return;
                            }

                            #region MAJ_DPP
                            // All stored mappings for the company are loaded once, with 0 and
                            // false as the filter arguments, and each id to be deleted is looked
                            // up in this list.
                            List<VoucherMapping> lstvoumpmpdata = objBLPref.GetVoucherMappingData(iCompId, 0, false, ref sError);

                            string[] smapidupd = sMapId.Split(',');
                            // For each id to be deleted, the inner loop runs once per checked row.
                            // Every pass finds the stored mapping with that id, works out the
                            // trigger flag, and calls DeleteVMTriggers with that mapping's voucher
                            // type, section and document type.
                            foreach (var item in smapidupd)
                            {
                                for (int i = 0; i < lstMapId.Count; i++)
                                {
                                    var ssectionLine = lstMapId[i].ToString();
                                    string[] ssectionline = ssectionLine.Split('/');
                                    int iVoucherType = Convert.ToInt32(ssectionline[1]);
                                    string sSections = Convert.ToString(ssectionline[2]);
                                    GSTEWayBill edt = new GSTEWayBill();
                                    // btrigger becomes true only when all of these hold: an e-way
                                    // bill setup exists with iEWId above 0, the stored mapping has
                                    // its e-way bill flag set, its document type is not 2, and the
                                    // setup either has the voucher trigger flag or an iSendMsgType
                                    // above 0.
                                    bool btrigger = false;
                                    // Convert.ToInt32 throws on a non-numeric id. Every id comes
                                    // from index 0 of a GetMapIdList string, which was itself
                                    // produced by Convert.ToInt32.
                                    List<VoucherMapping> lstItemData = lstvoumpmpdata.Where(x => x.iSId == Convert.ToInt32(item)).ToList();
                                    edt = objBLPref.GetEWayBill(iCompId, ref sError);
                                    if (edt != null)
                                    {
                                        if (edt.iEWId > 0)
                                        {
                                            if (lstItemData != null && lstItemData.Count > 0)
                                            {
                                                if (lstItemData[0].bEWaybill == true && (lstItemData[0].iNatureOfDocument != 2) && (edt.bVoucherTrigger == true || edt.iSendMsgType > 0))
                                                    btrigger = true;
                                            }
                                        }
                                    }

                                    if (lstItemData != null && lstItemData.Count > 0)
                                    {
                                        // A trigger deletion is requested only when a stored
                                        // mapping with this id was found. The returned count is
                                        // not checked.
                                        int idel = objBLPref.DeleteVMTriggers(iCompId, lstItemData[0].iVoucherType, lstItemData[0].sSectionName, lstItemData[0].iNatureOfDocument, ref sError, string.Empty, btrigger, false);
                                    }

                                }

                            }
                            #endregion


                            // The comma-separated id list is deleted in one call. A result of 0 or
                            // less logs sError and shows no message to the user.
                            int d = objBLPref.DeleteVoucherMappingData(iCompId, sMapId, ref sError);
                            if (d > 0)
                            {
                                FMessageBox.Show("Data deleted successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                                BindVoucherMappingFGrid();
                            }
                            else
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnVMDelete_Click : DeleteVoucherMappingData - " + sError);
                        }
                    }
                    else
                    {
                        FMessageBox.Show("Check atleast one checkbox to delete.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.fgVoucherMapping.Focus();
                    }
                }
                else
                {
                    FMessageBox.Show("No data found.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.fgVoucherMapping.Focus();
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] btnVMDelete_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the grid columns and fills the grid from the stored mappings. Only rows whose
        /// section name is in a fixed list of twelve return sections are kept. A failed load is
        /// logged, and no rows are written.
        /// </summary>
        private void BindVoucherMappingFGrid()
        {
            try
            {
                CreateColumnsForVoucherMappingFGrid();
                // A null list means the load failed, and sError holds the reason for the log line
                // in the else branch.
                List<VoucherMapping> lstVM = objBLPref.GetVoucherMappingData(iCompId, 0, false, ref sError);
                if (lstVM != null)
                {
                    List<string> lstBtypes = new List<string>() {
                    "B2B",
                    "B2C",
                    "EXP",
                    "IMP",
                    "CN-Purchase",
                    "DN-Purchase",
                    "CN-Sales",
                    "DN-Sales",
                    "Advance Tax",
                    "Reverse Charge (UR Dealer)",
                    "Refund Voucher",
                    "Advance (Reverse Charge Supplies)"
                    };
                    // The section name must equal a list entry exactly, including case and
                    // spacing. Mappings for any other section are dropped from the grid.
                    lstVM = lstVM.Where(y => lstBtypes.Any(x => x == y.sSectionName)).ToList();
                    if (lstVM.Count > 0)
                    {
                        for (int i = 0; i < lstVM.Count; i++)
                        {
                            string sNatureOfDocument = string.Empty;
                            // Indices 0 through 16 are written without adding a row. From index 17
                            // onward, a row is appended before it is written, so a list of 20
                            // mappings appends 3 rows.
                            if (i > 16)
                            {
                                this.fgVoucherMapping.AddRowToGrid();
                            }
                            // The description of the document type is looked up once per row. Any
                            // error text is logged, and the row is still written with whatever the
                            // call returned.
                            sNatureOfDocument = objBLPref.GetNatureOfDocument(lstVM[i].iVoucherType, lstVM[i].sSectionName, lstVM[i].iNatureOfDocument, ref sError);
                            if (!String.IsNullOrEmpty(sError))
                            {
                                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindVoucherMappingFGrid : GetNatureOfDocument - " + sError);
                            }
                            this.fgVoucherMapping.SetCellText(i, "iSId", lstVM[i].iSId.ToString());
                            this.fgVoucherMapping.SetCellText(i, "sRetrunName", lstVM[i].sRetrunName.ToString());
                            this.fgVoucherMapping.SetCellText(i, "sSectionName", lstVM[i].sSectionName.ToString());
                            this.fgVoucherMapping.SetCellText(i, "iVoucherType", lstVM[i].iVoucherType);
                            this.fgVoucherMapping.SetCellText(i, "bBTypeselection", lstVM[i].bBTypeselection);
                            this.fgVoucherMapping.SetCellText(i, "bCreateExtrafieldsIndiffTab", lstVM[i].bCreateExtrafieldsIndiffTab);
                            // The iDCType column holds the numeric document type. The edit and
                            // delete handlers read this value back as index 6 of the row string.
                            this.fgVoucherMapping.SetCellText(i, "iDCType", lstVM[i].iNatureOfDocument.ToString());
                            this.fgVoucherMapping.SetCellText(i, "sNatureofDocument", sNatureOfDocument);
                            this.fgVoucherMapping.SetCellText(i, "bEWayBill", lstVM[i].bEWaybill);
                            this.fgVoucherMapping.SetCellText(i, "bValidateGSTIN", lstVM[i].bValidateGSTIN);
                        }
                    }
                }
                else
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindVoucherMappingFGrid : GetVoucherMappingData - " + sError);
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] BindVoucherMappingFGrid : " + ex.Message);
            }
        }

        /// <summary>
        /// Filters keys per text box by reading the sender's Name. Setting e.Handled suppresses the
        /// key. Only the five named boxes are filtered, and any other sender passes through
        /// unchanged.
        /// </summary>
        private void ftxtTextBox_KeyDown(Object sender, KeyEventArgs e)
        {
            string sname = ((FrameworkElement)sender).Name;
            // The digit keys on the main row and the number pad.
            bool bDigitKey = (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
            if (sname.Equals("ftxtCompGSTIN"))
            {
                // Once 15 characters are present, every key except Backspace is suppressed, which
                // caps the GSTIN at 15 characters.
                if (e.Key != Key.Back && ftxtCompGSTIN.Text.Length > 14)
                {
                    e.Handled = true;
                }
            }
            else if (sname.Equals("ftxtCompOldTIN"))
            {
                // This check casts the Key enum value to a char, so it does not test the character
                // the user typed. Keys that get past it are capped at 12 characters in the box,
                // with Backspace always allowed.
                if (!(char.IsDigit((char)e.Key)))
                {
                    if (e.Key != Key.Back && ftxtCompOldTIN.Text.Length > 11)
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (sname.Equals("ftxtCompLastFYTurnover"))
            {
                // For the turnover fields, only digit keys, Decimal and Backspace are accepted,
                // and a second Decimal is suppressed.
                if (!bDigitKey)
                {
                    // Key.Decimal is the number-pad decimal key, so the main-row period key is
                    // suppressed by this branch.
                    if (e.Key != Key.Back && !(e.Key == Key.Decimal))
                    {
                        e.Handled = true;
                    }
                    else if (e.Key != Key.Back && ftxtCompLastFYTurnover.Text.Contains("."))
                    {
                        // When the box already contains ".", a second Decimal press is blocked.
                        // For example, "12.5" followed by Decimal is rejected.
                        e.Handled = true;
                    }
                }
            }
            else if (sname.Equals("ftxtCompAprJunTurnover"))
            {
                if (!bDigitKey)
                {
                    if (e.Key != Key.Back && !(e.Key == Key.Decimal))
                    {
                        e.Handled = true;
                    }
                    else if (e.Key != Key.Back && ftxtCompAprJunTurnover.Text.Contains("."))
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (sname.Equals("ftxtCompBankAcctNo"))
            {
                // The account number box accepts Backspace, plus the digit keys on the main row
                // and the number pad.
                if (!bDigitKey)
                {
                    // Any key other than a digit or Backspace is suppressed, and that includes Tab
                    // and the arrow keys.
                    if (!(e.Key == Key.Back))
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Validates a field when keyboard focus leaves it. On failure it shows an error, clears
        /// the box and moves focus back to it, and for some fields it first selects the tab that
        /// holds the box. The username field is trimmed instead of validated.
        /// </summary>
        private void ftxtTextBox_LostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
            string sname = ((FrameworkElement)sender).Name;

            if (sname.Equals("ftxtCompGSTIN"))
            {
                if (!String.IsNullOrEmpty(this.ftxtCompGSTIN.Text))
                {
                    // GSTIN format validation is skipped when the taxpayer-type combo is at index
                    // 9. In that case only the length checks below apply.
                    if (this.fcboTaxPayersType.SelectedIndex != 9 && !(objBE.IsValidGSTIN(this.ftxtCompGSTIN.Text)))
                    {
                        FMessageBox.Show("Invalid GSTIN.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.ftxtCompGSTIN.Text = String.Empty;
                        this.ftxtCompGSTIN.Focus();
                        return;
                    }
                    else
                    {
                        // A GSTIN shorter than 15 characters is rejected here. KeyDown already
                        // limits typing to 15.
                        if (this.ftxtCompGSTIN.Text.Length < 15)
                        {
                            FMessageBox.Show("Invalid GSTIN.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            this.ftxtCompGSTIN.Text = String.Empty;
                            this.ftxtCompGSTIN.Focus();
                            return;
                        }
                        else if (this.ftxtCompGSTIN.Text.Length == 15)
                        {
                            var sCurrentGSTStateCode = this.ftxtCompGSTIN.Text.Substring(0, 2);
                            // A state code of "25" in the first two characters clears the GSTIN
                            // and shows the merger notice. The PAN box is left unchanged.
                            if (sCurrentGSTStateCode == "25")
                            {
                                MessageBox.Show("Now Daman and Diu, Dadra and Nagar Haveli to be one Union Territory(i.e DADRA & NAGAR HAVELI & DAMAN & DIU) from 1st August 2020 , select proper GSTIN", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Information);
                                this.ftxtCompGSTIN.Clear();
                                return;
                            }
                            else
                            {
                                // Under the standard GSTIN layout, characters 3 to 12 are the
                                // holder's PAN. For example, Substring(2, 10) of a 15-character
                                // GSTIN copies those 10 characters into the company PAN box.
                                this.ftxtCompPAN.Text = this.ftxtCompGSTIN.Text.Substring(2, 10);
                            }
                        }
                    }
                }
            }
            else if (sname.Equals("ftxtCompOldTIN"))
            {
                // When the TIN text is empty, this condition is false and no validation runs. A
                // non-empty TIN that fails IsValidTIN is cleared.
                if ((!String.IsNullOrEmpty(this.ftxtCompOldTIN.Text) || this.ftxtCompOldTIN.Text == "0") && !(objBE.IsValidTIN(this.ftxtCompOldTIN.Text)))
                {
                    FMessageBox.Show("Invalid TIN Number.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.ftxtCompOldTIN.Text = String.Empty;
                    this.ftxtCompOldTIN.Focus();
                    return;
                }
            }
            else if (sname.Equals("ftxtCompPAN"))
            {
                if (!String.IsNullOrEmpty(this.ftxtCompPAN.Text) && !(objBE.IsValidPAN(this.ftxtCompPAN.Text)))
                {
                    // The main tab is selected before the message so that the PAN box being
                    // refocused is on screen.
                    tabMain.IsSelected = true;
                    FMessageBox.Show("Invalid Company PAN number.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.ftxtCompPAN.Text = String.Empty;
                    this.ftxtCompPAN.Focus();
                    return;
                }
            }
            else if (sname.Equals("ftxtPAN"))
            {
                if (!String.IsNullOrEmpty(this.ftxtPAN.Text) && !(objBE.IsValidPAN(this.ftxtPAN.Text)))
                {
                    tabMain.IsSelected = true;
                    FMessageBox.Show("Invalid PAN Number.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.ftxtPAN.Text = String.Empty;
                    this.ftxtPAN.Focus();
                    return;
                }
            }
            else if (sname.Equals("ftxtAadharNumber"))
            {
                // Only the length is checked, so exactly 12 characters passes. The digits-only
                // rule is left to the TextChanged handler for this box.
                if (!String.IsNullOrEmpty(this.ftxtAadharNumber.Text) && !(this.ftxtAadharNumber.Text.Length == 12))
                {
                    FMessageBox.Show("Invalid Aadhar Number.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.ftxtAadharNumber.Text = String.Empty;
                    this.ftxtAadharNumber.Focus();
                    return;
                }
            }
            else if (sname.Equals("ftxtInEmail"))
            {
                if (!String.IsNullOrEmpty(this.ftxtInEmail.Text) && !(objBE.IsValidEmail(this.ftxtInEmail.Text)))
                {
                    tabIntegration.IsSelected = true;
                    FMessageBox.Show("Invalid Email.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.ftxtInEmail.Text = String.Empty;
                    this.ftxtInEmail.Focus();
                    return;
                }
            }
            #region MAJ_EWB_New
            else if (sname.Equals("ftxtReturnsUsername"))
            {
                // Leaving the username box always shows the validate button. The button is enabled
                // only when the trimmed username is non-blank.
                btnReturnsValidate.Visibility = Visibility.Visible;
                if (!string.IsNullOrWhiteSpace(this.ftxtReturnsUsername.Text))
                {
                    this.ftxtReturnsUsername.Text = this.ftxtReturnsUsername.Text.Trim();
                    btnReturnsValidate.IsEnabled = true;
                }
                else
                    btnReturnsValidate.IsEnabled = false;
            }
            #endregion
        }

        /// <summary>
        /// When either the voucher-mapping tab or the provisional-assessment tab is selected,
        /// preferences for the current company and year are loaded. All seven buttons on those two
        /// tabs are enabled or disabled together.
        /// </summary>
        private void GSTPreferences_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (tabVoucherMapping.IsSelected || tabProvAssessment.IsSelected)
            {
                // The year id comes from GetiYearID at the moment of the call, so preferences are
                // reloaded on every selection change.
                int iYearId = GetiYearID.iYearID;
                GSTPreferences objGSTPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                if (objGSTPref != null)
                {
                    // An iCDId of 0 or below disables every add, edit, save and delete button on
                    // both tabs, so mappings can't be changed before this id is set.
                    if (objGSTPref.iCDId <= 0)
                    {
                        // iPublicCDID is set only in this branch, when the id is 0 or below, and
                        // keeps its previous value when the id is positive.
                        iPublicCDID = objGSTPref.iCDId;
                        this.btnVMNew.IsEnabled = false;
                        this.btnVMEdit.IsEnabled = false;
                        this.btnVMDelete.IsEnabled = false;
                        this.btnProvAssNew.IsEnabled = false;
                        this.btnProvAssSave.IsEnabled = false;
                        this.btnProvAssEdit.IsEnabled = false;
                        this.btnProvAssDelete.IsEnabled = false;
                    }
                    else
                    {
                        this.btnVMNew.IsEnabled = true;
                        this.btnVMEdit.IsEnabled = true;
                        this.btnVMDelete.IsEnabled = true;
                        this.btnProvAssNew.IsEnabled = true;
                        this.btnProvAssSave.IsEnabled = true;
                        this.btnProvAssEdit.IsEnabled = true;
                        this.btnProvAssDelete.IsEnabled = true;
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdPreferences] GSTPreferences_SelectionChanged : GetPreferencesDetails - " + sError);
                }
            }
        }

        /// <summary>
        /// The digit-only boxes (bank account, Aadhar, old TIN, mobile, PIN) hand their TextChanged
        /// event to IsValidNumberTextBox. The two turnover boxes use IsValidDecimal instead.
        /// </summary>
        private void ftxtCompBankAcctNo_TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }

        private void ftxtAadharNumber_TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }

        private void ftxtCompOldTIN_TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }

        private void ftxtCompLastFYTurnover_TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidDecimal(sender, e);
        }

        private void ftxtCompAprJunTurnover_TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidDecimal(sender, e);
        }

        private void ftxtInMobileNo_TextChanged(System.Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }
        private void ftxtPIN_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            objBE.IsValidNumberTextBox(sender, e);
        }

        /// <summary>
        /// Keeps each W.E.F/W.E.T date pair in order when a picker loses focus. When the order is
        /// broken, the W.E.F date is set equal to the W.E.T date, an error is shown, and focus
        /// returns to the picker that was just left.
        /// </summary>
        private void fdtpDatePicker_LostFocus(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            string sname = ((FrameworkElement)sender).Name;

            if (sname.Equals("fdtpProvAssWef"))
            {
                // For example, a W.E.F of the 10th against a W.E.T of the 5th fails this check,
                // and the W.E.F is reset to the 5th.
                if (this.fdtpProvAssWef.Date > this.fdtpProvAssWet.Date)
                {
                    FMessageBox.Show("Provisional W.E.F Date can't be greater than Provisional W.E.T", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.fdtpProvAssWef.Date = this.fdtpProvAssWet.Date;
                    this.fdtpProvAssWef.Focus();
                    return;
                }
            }
            else if (sname.Equals("fdtpProvAssWet"))
            {
                if (this.fdtpProvAssWet.Date < this.fdtpProvAssWef.Date)
                {
                    FMessageBox.Show("Provisional W.E.T Date can't be less than Provisional W.E.F", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    // In the W.E.T branch it is still the W.E.F date that is overwritten, so the
                    // W.E.T value the user entered is kept.
                    this.fdtpProvAssWef.Date = this.fdtpProvAssWet.Date;
                    this.fdtpProvAssWet.Focus();
                    return;
                }
            }
            else if (sname.Equals("fdtpExtendProvAssWef"))
            {
                if (this.fdtpExtendProvAssWef.Date > this.fdtpExtendProvAssWet.Date)
                {
                    FMessageBox.Show("Extend Provisional W.E.F Date can't be greater than Extend Provisional W.E.T", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.fdtpExtendProvAssWef.Date = this.fdtpExtendProvAssWet.Date;
                    this.fdtpExtendProvAssWef.Focus();
                    return;
                }
            }
            else if (sname.Equals("fdtpExtendProvAssWet"))
            {
                if (this.fdtpExtendProvAssWet.Date < this.fdtpExtendProvAssWef.Date)
                {
                    FMessageBox.Show("Extend Provisional W.E.T Date can't be less than Extend Provisional W.E.F", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.fdtpExtendProvAssWef.Date = this.fdtpExtendProvAssWet.Date;
                    this.fdtpExtendProvAssWet.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// The shipping-address master must differ from three other master selections: the
        /// e-commerce operator master, the export/import point master and the e-invoice dispatch
        /// master. Each check applies only when its option is active and both ids are positive. A
        /// clash resets the shipping selection to 0 and refocuses it, which also stops the later
        /// checks from matching.
        /// </summary>
        private void foptShipAddrSeparateMaster_LostFocus(object sender, RoutedEventArgs e)
        {

            // IsChecked.Value is read directly, so these checks assume each radio button and
            // checkbox holds true or false and not null.
            if (this.rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID > 0 && this.rbECommSeparateMaster.IsChecked.Value && foptECommSeparateMaster.SelectedID > 0)
            {
                if (foptShipAddrSeparateMaster.SelectedID == foptECommSeparateMaster.SelectedID)
                {
                    FMessageBox.Show("Shipping address is a separate master and E-Commerce Operator as a separate master in miscellaneous tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptShipAddrSeparateMaster.SelectedID = 0;
                    foptShipAddrSeparateMaster.Focus1();
                }
            }

            if (this.rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID > 0 && chkExpImpPointPIN.IsChecked.Value && foptExpImpPointPIN.SelectedID > 0)
            {
                if (foptExpImpPointPIN.SelectedID == foptShipAddrSeparateMaster.SelectedID)
                {
                    FMessageBox.Show("Shipping address is a separate master and Exp/Imp point as Master in ewaybill tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptShipAddrSeparateMaster.SelectedID = 0;
                    foptShipAddrSeparateMaster.Focus1();
                }
            }
            #region MAJ_EWB_Master
            if (this.rbShipAddrSeparateMaster.IsChecked.Value && foptShipAddrSeparateMaster.SelectedID > 0 && rbnEInvDisSeparateMaster.IsChecked.Value && foptEInvDisSeparateMaster.SelectedID > 0)
            {
                if (foptShipAddrSeparateMaster.SelectedID == foptEInvDisSeparateMaster.SelectedID)
                {
                    FMessageBox.Show("Shipping address is a separate master and Dispatch location is a separate master in e-invoice tab must not be same, select another one.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptShipAddrSeparateMaster.SelectedID = 0;
                    foptShipAddrSeparateMaster.Focus1();
                }
            }
            #endregion
            // This check runs after the clash checks, so a selection cleared above hides the
            // GSTIN-validation checkbox and unchecks it.
            if (foptShipAddrSeparateMaster.SelectedID > 0)
            {
                chkShipMasterValidateGSTIN.Visibility = Visibility.Visible;
            }
            else
            {
                chkShipMasterValidateGSTIN.IsChecked = false;
                chkShipMasterValidateGSTIN.Visibility = Visibility.Collapsed;
            }
        }
    }
}
