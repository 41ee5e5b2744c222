/*
 * Validates and saves the e-invoice field mapping for the voucher type picked in this popup. The
 * handler looks up the chosen voucher in lstEInvoiceVouchers to get its section, whether it counts
 * as a transaction type, and whether it is HSN-based. It then collects the grid mappings through
 * GetDGVEInvoiceFieldsMapping, which also reports unmapped mandatory master fields. Checks run in
 * a fixed order: voucher chosen, mappings present, no error fields, e-invoice fields created,
 * master tags defined on the voucher. Only after these pass are the mappings saved, the view built
 * and the trigger inserted, and any failure shows a message box and leaves the window open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DradeVel.Help;
using DradeVel.DataStructs;
using DradeVel.BL;

using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndEInvoiceFieldsMapping.xaml
    /// </summary>
    public partial class wndEInvoiceFieldsMapping : FControls.FPopupWindow
    {
        /// <summary>
        /// Each check shows a message and returns early, so field creation, saving and trigger
        /// insertion run only after every earlier check has passed.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A SelectedID of zero or less means no voucher type is picked.
                if (foptVoucherType.SelectedID <= 0)
                {
                    FControls.FMessageBox.Show("Voucher Type selection is mandatory.",
                        "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptVoucherType.Focus1();
                    return;
                }

                // These defaults apply when the voucher type has no entry in lstEInvoiceVouchers:
                // a transaction type that is export, not HSN-based, with a count of 0 and B-type
                // selection on.
                string sSection = string.Empty;
                bool bIsTransactionType = true;
                bool bExportType = true;
                bool bForHsnCd = false;
                int iVMCnt = 0;
                bool bHasBType = true;

                if (lstEInvoiceVouchers.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID)).Count() > 0)
                {
                    // If several entries share the voucher type, only the first one is used.
                    VoucherMapping result = lstEInvoiceVouchers.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID)).ToList()[0];

                    sSection = result.sSectionName;

                    iVMCnt = result.iVMCount;
                    bHasBType = result.bBTypeselection;

                    bExportType = result.IsExportType;

                    // iVType 2 and the purchase credit and debit note sections count as
                    // non-transaction types. For them, field creation and view building are
                    // skipped, and GetDGVEInvoiceFieldsMapping gets a different flag.
                    if (result.iVType == 2 || result.sSectionName == "CN-Purchase" || result.sSectionName == "DN-Purchase")
                    {
                        bIsTransactionType = false;
                    }

                    // iVType 5 or 6 marks an HSN-based voucher, which is passed on to field
                    // creation and view building.
                    if (result.iVType == 5 || result.iVType == 6)
                        bForHsnCd = true;
                }

                List<string> lstErrorFields = new List<string>();
                // lstErrorFields is filled by ref with the names of mandatory master mappings left
                // empty.
                List<EInvoiceMapping> lstEInvoiceFieldMapping = GetDGVEInvoiceFieldsMapping(bIsTransactionType, bExportType, ref lstErrorFields);

                // A null result and an empty list are told apart so that each gets its own
                // message.
                if (lstEInvoiceFieldMapping == null)
                {
                    FControls.FMessageBox.Show("Grid Mapping is mandatory.",
                          "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (lstEInvoiceFieldMapping.Count <= 0)
                {
                    FControls.FMessageBox.Show("At least one mapping is mandatory.",
                          "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string sErrorString = string.Empty;
                // Any error field blocks the save completely, because all saving sits in the else
                // branch.
                if (lstErrorFields.Count > 0)
                {
                    foreach (string item in lstErrorFields)
                    {
                        // For example, the fields "A" and "B" give " A\n B\n", one per line.
                        sErrorString = sErrorString + " " + item + Environment.NewLine;
                    }

                    if (!string.IsNullOrEmpty(sErrorString))
                    {
                        string sMsg = "Below field(s) maaping are mandatory (-> Master mapping)." + Environment.NewLine;
                        FControls.FMessageBox.Show(sMsg + Environment.NewLine + sErrorString,
                            "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    EInvoice eInvSettings = new EInvoice();
                    eInvSettings.iVoucherType = Convert.ToInt32(foptVoucherType.SelectedID);
                    eInvSettings.bExpImpType = bExpImpType;
                    eInvSettings.iVMCount = iVMCnt;
                    eInvSettings.bBTypeselection = bHasBType;
                    eInvSettings.EInvoiceMapping = lstEInvoiceFieldMapping;

                    List<EInvoiceMapping> lstTagsList;
                    if (bIsTransactionType)
                    {
                        sError = string.Empty;

                        bool bOnlyItemTags = false;
                        // When there is no report UOM preference, an HSN-based voucher gets only
                        // item tags created.
                        if (!_GSTPref.bReportUOM & bForHsnCd)
                        {
                            bOnlyItemTags = true;
                        }
                        // The e-invoice fields are created before the mapping is saved; any text
                        // put in sError by ref stops the save.
                        _BLPref.EInvoiceFieldsCreation(iCompId, foptVoucherType.SelectedID, bOnlyItemTags, bForHsnCd, ref sError);
                        if (!string.IsNullOrEmpty(sError))
                        {
                            FControls.FMessageBox.Show(sError,
                                "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    // This keeps master mappings (iHBSFM 5, keyed by iMasterId) whose column is
                    // not "1" or "2". The column values left over are read as tag numbers.
                    lstTagsList = lstEInvoiceFieldMapping.Where(x => x.sTablePkey == "iMasterId" && x.iHBSFM == 5 && x.sColumn != "1" && x.sColumn != "2").ToList();
                    if (lstTagsList.Count > 0)
                    {
                        // Only positive tag numbers go on to the tag check.
                        lstTagsList = lstTagsList.Where(x => Convert.ToInt32(x.sColumn) > 0).ToList();

                        List<IDNameTag> lstTags = new List<IDNameTag>();
                        foreach (EInvoiceMapping item in lstTagsList)
                        {
                            int cmb = 0;
                            if (int.TryParse(item.sColumn, out cmb))
                            {
                                // If two mappings share a Focus field name, only the first one's
                                // tag is kept.
                                if (lstTags.Where(x => x.Name == item.sFocusFieldName).Count() <= 0)
                                {
                                    // For example, column "7" for a field named Branch gives the
                                    // tag 'iTag7', with single quotes. Joining the tags then gives
                                    // text such as 'iTag7','iTag9'.
                                    lstTags.Add(new IDNameTag { Name = item.sFocusFieldName, Tag = "'iTag" + cmb.ToString() + "'" });
                                }
                            }
                        }

                        if (lstTags.Count > 0)
                        {
                            string settingsText = string.Join(",", lstTags.Select(x => x.Tag).ToList());

                            // Returns those tags from the list that are already defined as voucher
                            // master tags.
                            List<IDNameTag> _TagsExists = _BLEInvoice.IsDefinedVoucherMasterTags(iCompId, settingsText, ref sError);

                            List<IDNameTag> lstTagsToAdd = new List<IDNameTag>();
                            string _TagsExistsStr = string.Join(",", _TagsExists.Select(x => x.Tag).ToList());
                            // If no tag is found at all, every collected tag is reported as
                            // missing.
                            if (string.IsNullOrWhiteSpace(_TagsExistsStr))
                            {
                                lstTagsToAdd = lstTags;
                            }
                            else
                            {
                                // A tag counts as missing when its Tag string matches none in
                                // _TagsExists.
                                lstTagsToAdd = lstTags.Where(t1 => !_TagsExists.Any(t2 => t1.Tag == t2.Tag)).ToList();
                            }

                            if (lstTagsToAdd.Count > 0)
                            {
                                // The missing field names are joined with "/", as in Branch/Dept.
                                settingsText = string.Join("/", lstTagsToAdd.Select(x => x.Name).ToList());
                                FControls.FMessageBox.Show(settingsText + " Master Tag(s) not defined in Voucher.",
                                   "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                    }

                    sError = string.Empty;
                    // Only a result above zero counts as success. Otherwise nothing further runs,
                    // and the window stays open with no message.
                    int iResult = _BLEInvoice.SaveEInvoiceFieldsMappingData(iCompId, eInvSettings, ref sError);

                    if (iResult > 0)
                    {
                        bool bUpdateTrigger = false;
                        // For transaction types, the e-invoice view is built. For non-transaction
                        // vouchers in the B2B or IMP sections, InsertTrigger is asked to update
                        // the trigger instead.
                        if (bIsTransactionType)
                        {
                            sError = string.Empty;
                            _BLEInvoice.CreateEInvoiceView(iCompId, eInvSettings, bForHsnCd, ref sError);
                            if (!string.IsNullOrEmpty(sError))
                            {
                                FControls.FMessageBox.Show(sError,
                                    "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                        else
                        {
                            if (sSection == "B2B" || sSection == "IMP")
                                bUpdateTrigger = true;
                        }

                        sError = string.Empty;
                        // The result of InsertTrigger does not stop the success message.
                        iResult = _BLPref.InsertTrigger(iCompId, foptVoucherType.SelectedID, "", -1, false, ref sError, "", true, bUpdateTrigger);

                        FControls.FMessageBox.Show("Data saved successfully.",
                        "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                        // The window closes only after the mapping is saved and the trigger step
                        // has run.
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is written with a timestamp to Focus8GSTUI.log and then
                // shown to the user.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndEInvoiceFieldsMapping] HandleEsc : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message,
                  "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


    }
}
