/*
 * Hosts a popup window that maps GST fields to voucher fields for one voucher type and business
 * type, either for a new mapping or for editing a stored one. The constructor builds an empty grid
 * and loads the shipping preferences and the e-Way Bill setup. When editing, it restores each
 * control from the positional values in sValueSplit, then blocks editing if the voucher type
 * already has an e-Invoice mapping. CreateColumnsForVoucherFieldsMappingFGrid rebuilds every grid
 * column from the GST field list, the voucher's own fields and the account master, sizing the
 * window from the voucher type's base-type group. lstGSTShipFileds, filled by
 * ShippingAtVoucherLevel, extends the GST field choices, and objGSTEWayBill decides whether the
 * e-Way Bill checkbox and the e-Way Bill voucher fields are offered.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using FControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Web.UI;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.ComponentModel;
using Focus.Transactions.DataStructs;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Application = System.Windows.Application;
using MessageBox = FControls.FMessageBox;
using ColumnAlignment = Focus.Common.DataStructs.ColumnAlignment;
using OptionControlType = Focus.Common.DataStructs.OptionControlType;
using TelsaRix.Schema;
using Focus.Conn;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        /// <summary>
        /// Company id read once from the application-wide property bag when the window is created;
        /// Convert.ToInt32 on a missing (null) property gives 0, and every data call below passes
        /// this value on.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        /// <summary>
        /// Shared error text passed by ref into every data call; each log line and message box
        /// shows whatever the most recent call left in it.
        /// </summary>
        string sError = string.Empty;
        /// <summary>
        /// Extra shipping entries appended to the GST field choices when a grid is built with bNew
        /// false; only ShippingAtVoucherLevel fills it, so it is empty for any grid built before
        /// that method runs.
        /// </summary>
        List<IDNameTag> lstGSTShipFileds = new List<IDNameTag>();

        private BLPreferences objBLPref = new BLPreferences();
        private BL_General objBLGen = new BL_General();

        private bool bVMBusType = false;
        private int iPurchaseCount = 0;

        /// <summary>
        /// e-Way Bill setup; an iEWId above zero enables the e-Way Bill checkbox and keeps the
        /// e-Way Bill voucher fields in the grid. Both the constructor and each column rebuild
        /// reassign it.
        /// </summary>
        GSTEWayBill objGSTEWayBill = new GSTEWayBill();

        /// <summary>
        /// Replaced by the result of GetPreferencesDetails in ShippingAtVoucherLevel, which can be
        /// null.
        /// </summary>
        GSTPreferences objPref = new GSTPreferences();

        private bool bmsg = false;

        /// <summary>
        /// Voucher fields offered by the latest column build, after the e-Way Bill filter has been
        /// applied.
        /// </summary>
        private List<ClsVoucherFields> lstVoucherFields = new List<ClsVoucherFields>();

        /// <summary>
        /// bNew true opens the window for a new mapping; false restores a stored one from
        /// sValueSplit, read by position: [1] voucher type id, [2] business type text, [3] whether
        /// the business type comes from the customer/vendor master, [4] extra-fields flag, [5] "1"
        /// for the import/export case, [6] nature-of-document id, [7] e-Way Bill flag, [8] GSTIN
        /// validation flag. Index 0 is not read here.
        /// </summary>
        public wndVoucherFieldsMapping(bool bNew, string[] sValueSplit)
        {
            try
            {
                InitializeComponent();
                // Attached at preview level, so Escape reaches HandleEsc before child controls
                // handle the key.
                PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandleEsc);

                // The using block scopes the wait cursor to the whole load and disposes it on
                // every exit, including the early return after the e-Invoice check.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // The voucher type lookup reads a per-year table whose name comes from the
                    // company's year id; for example, year id 3 gives cCore_Vouchers_3.
                    foptVoucherType.TableView = string.Format("cCore_Vouchers_{0}", FConvert.GetYearId(iCompId));

                    BindBusinessTypes(new List<IdNamePair>(), true);
                    // The first build passes voucher type 0, an empty business type and bNew true,
                    // so both combo columns get empty sources and are read-only, and only the
                    // Account To Post column shows.
                    CreateColumnsForVoucherFieldsMappingFGrid(0, "", true);
                    // Runs after that first build, so its shipping fields reach only grids built
                    // later with bNew false; because it appends, a second call would duplicate the
                    // four entries.
                    ShippingAtVoucherLevel();

                    // Must be fetched before LoadEWaybillTags in the edit branch, which tests
                    // iEWId on this object.
                    objGSTEWayBill = objBLPref.GetEWayBill(iCompId, ref sError);

                    if (bNew == false)
                    {
                        try
                        {
                            // Edit mode locks the voucher type, the business type and the Display
                            // button, so the key of the stored mapping cannot change; only Save is
                            // offered.
                            chkExFldDiffTab.IsEnabled = false;
                            foptVoucherType.IsEnabled = false;
                            fcboBusinessType.IsEnabled = false;
                            btnDisplay.IsEnabled = false;
                            btnSave.IsEnabled = true;

                            // Voucher Type
                            foptVoucherType.SelectedID = Convert.ToInt32(sValueSplit[1]);
                            fcboBusinessType.Text = sValueSplit[2];
                            // Nature of Document
                            if (BindNatureOfDocument(Convert.ToInt32(sValueSplit[1]), sValueSplit[2], Convert.ToInt32(sValueSplit[6]),false) == true)
                            {
                                // BindNatureOfDocument is called with false as its last argument.
                                // When it returns true, the combo is enabled and the stored id is
                                // selected only if it is above zero, so an id of 0 leaves no
                                // selection.
                                fcboNatureOfDoc.IsEnabled = true;
                                if (Convert.ToInt32(sValueSplit[6]) > 0)
                                {
                                    fcboNatureOfDoc.SelectedValue = Convert.ToInt32(sValueSplit[6]);
                                }
                            }
                            BindVoucherMappingFGrid(Convert.ToInt32(sValueSplit[1]), sValueSplit[2]);

                            // Business Type (ShipToOrBillTo
                            if (sValueSplit[5] == "1") // Check for Import/Exports
                            {
                                // A value of "1" in position 5 marks the import/export case, where
                                // neither source for the business type applies, so both radio
                                // buttons are cleared and locked.
                                rbBusinessTypefromCustVendorMaster.IsChecked = false;
                                rbBusinessTypefromVoucher.IsChecked = false;
                                rbBusinessTypefromCustVendorMaster.IsEnabled = false;
                                rbBusinessTypefromVoucher.IsEnabled = false;
                            }
                            else
                            {
                                rbBusinessTypefromCustVendorMaster.IsEnabled = true ;
                                rbBusinessTypefromVoucher.IsEnabled = true ;
                                // Business Type (ShipToOrBillTo
                                if (sValueSplit[3] == "True")
                                {
                                    // Flags are compared with exact, case-sensitive "True"/"False"
                                    // text; any other value, including empty, leaves the radio
                                    // buttons as they were.
                                    rbBusinessTypefromCustVendorMaster.IsChecked = true;
                                }
                                else if (sValueSplit[3] == "False")
                                {
                                    rbBusinessTypefromVoucher.IsChecked = true;
                                }
                            }

                            // ExtraFields DiffTab
                            if (sValueSplit[4] == "True")
                            {
                                chkExFldDiffTab.IsChecked = true;
                            }
                            else if (sValueSplit[4] == "False")
                            {
                                chkExFldDiffTab.IsChecked = false;
                            }
                            // e-Way Bill
                            LoadEWaybillTags(Convert.ToInt32(sValueSplit[1]));
                            // LoadEWaybillTags, called just above, reads the nature-of-document
                            // selection made earlier and always leaves the checkbox unchecked, so
                            // this stored flag must be applied after it. A stored True also locks
                            // the box, so an existing e-Way Bill setting cannot be switched off
                            // here.
                            if (sValueSplit[7] == "True")
                            {
                                chkEWayBill.IsChecked = true;
                                chkEWayBill.IsEnabled = false;
                            }
                            else if (sValueSplit[7] == "False")
                            {
                                chkEWayBill.IsChecked = false;
                            }

                            // validate ISD Purchase "GSTIN / UIN of Recipient"
                            bool bVisible = false;
                            // For a voucher type in this base-type group, the GSTIN option shows
                            // only when exactly one of its section mappings is B2B, Reverse Charge
                            // (UR Dealer) or IMP and the stored business type is B2B or Reverse
                            // Charge (UR Dealer). For example, one B2B mapping with business type
                            // B2B shows it, while mappings under both B2B and IMP give a count of
                            // two and hide it.
                            List<IdNamePair> lstVchTypes = objBLGen.GetVTypesByBaseVType("768,1280,2304,2560,7936,8192", ref sError);
                            if (lstVchTypes != null)
                            {
                                if (lstVchTypes.Where(x => x.ID == Convert.ToInt32(sValueSplit[1])).Count() > 0)
                                {
                                    List<VoucherMapping> lstVoucherMappingDetails=objBLPref.GetSectionsData(iCompId, ref sError);
                                    if (lstVoucherMappingDetails != null)
                                    {
                                        lstVoucherMappingDetails = lstVoucherMappingDetails.Where(x => x.sSectionName == "B2B" || x.sSectionName == "Reverse Charge (UR Dealer)" || x.sSectionName == "IMP").ToList();
                                        if(lstVoucherMappingDetails.Where(x=>x.iVoucherType==Convert.ToInt32(sValueSplit[1])).Count() ==1)
                                        { 
                                            if (sValueSplit[2] == "B2B" || sValueSplit[2] == "Reverse Charge (UR Dealer)"  )
                                            {
                                                bVisible = true;
                                            }
                                        }
                                    }
                                    
                                }
                            }
                            // Purchase credit-note and debit-note business types show the option
                            // whatever the lookup above found.
                            if (sValueSplit[2] == "CN-Purchase" || sValueSplit[2] == "DN-Purchase")
                            {
                                bVisible = true;
                            }

                            if (bVisible == true)
                            {
                                chkValidateGSTIN.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // Hidden rather than Collapsed keeps the checkbox's layout space,
                                // so the window does not reflow.
                                chkValidateGSTIN.Visibility = Visibility.Hidden;
                            }

                            // The stored validation flag is restored even when the checkbox is
                            // hidden.
                            if (sValueSplit[8] == "True")
                            {
                                chkValidateGSTIN.IsChecked = true;
                            }
                            else if (sValueSplit[8] == "False")
                            {
                                chkValidateGSTIN.IsChecked = false;
                            }

                            // Focus goes to the grid before the e-Invoice check, so the user lands
                            // there even when editing is then blocked.
                            fgVoucherFieldsMapping.Focus();

                            // e-Invoice mapping
                            List<DataStructs.EInvoice> lstEInvoice = objBLPref.GetEInvoiceMappingDetails(iCompId, ref sError);
                            // A voucher type that already has an e-Invoice mapping cannot be
                            // edited here: the restored controls stay as they are, Save and
                            // auto-map are disabled, and the constructor returns.
                            if (lstEInvoice.Where(x => x.iVoucherType == Convert.ToInt32(sValueSplit[1])).Count() > 0)
                            {
                                FControls.FMessageBox.Show("Can not edit, selected voucher already mapped for e-Invoice. Delete e-Invoice mapping then edit.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                btnCreateAutoMap.IsEnabled = false;
                                btnSave.IsEnabled = false;
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures while restoring are only logged, not shown, so the window
                            // still opens with whatever was restored up to the failing step.
                            FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] Edit Case : " + ex.Message);
                        }
                    }
                    else
                    {
                        // For a new mapping only the voucher type, the business type and the
                        // Display button start enabled; the business-type source radios stay
                        // disabled and unchecked, and the GSTIN option is hidden.
                        chkValidateGSTIN.Visibility = Visibility.Hidden;
                        chkExFldDiffTab.IsChecked = false;
                        rbBusinessTypefromVoucher.IsEnabled = false;
                        rbBusinessTypefromVoucher.IsChecked = false;
                        rbBusinessTypefromCustVendorMaster.IsEnabled = false;
                        rbBusinessTypefromCustVendorMaster.IsChecked = false;
                        foptVoucherType.IsEnabled = true;
                        fcboBusinessType.IsEnabled = true;
                        btnDisplay.IsEnabled = true;
                        foptVoucherType.Focus1();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the edit block are both logged and shown, and the window is
                // still constructed.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] wndVoucherFieldsMapping : " + ex.Message);
                MessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }            
        }

        /// <summary>
        /// Enables the e-Way Bill checkbox only when an e-Way Bill setup exists (iEWId above zero),
        /// the voucher type is in this base-type group and the nature-of-document combo is not at
        /// index 2; every path leaves the box unchecked. It returns false only when the group
        /// lookup returns null, after showing the error and closing the window. Exceptions are
        /// logged and the method still returns true.
        /// </summary>
        private bool LoadEWaybillTags(int iVoucherType)
        {
            try
            {
                if (objGSTEWayBill.iEWId > 0)
                {

                    List<IdNamePair> lstVchTypes = objBLGen.GetVTypesByBaseVType("768,6400,3328,1792,1280,6912,7936,8192,6144", ref sError);
                    if (lstVchTypes == null)
                    {
                        FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        this.Close();
                        return false;
                    }

                    // Example: a voucher type in the group with nature index 0 enables the box;
                    // the same type with nature index 2 keeps it disabled.
                    if (lstVchTypes.Where(x => x.ID == iVoucherType).Count() > 0 && fcboNatureOfDoc.SelectedIndex != 2)
                    {
                        chkEWayBill.IsEnabled = true;
                        chkEWayBill.IsChecked = false;
                    }
                    else
                    {
                        chkEWayBill.IsEnabled = false;
                        chkEWayBill.IsChecked = false;
                    }
                    
                }
                else
                {
                    chkEWayBill.IsEnabled = false;
                    chkEWayBill.IsChecked = false;
                }                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] LoadEWaybillTags : " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// When the preferences are set up (iCDId above zero) and iShippingDetails is 2, adds four
        /// voucher-level shipping fields: two address lines, city and state name. Values 0 and 1
        /// add nothing. Each entry shows its Name and stores its space-free Tag.
        /// </summary>
        private void ShippingAtVoucherLevel()
        {
            try
            {
                // Preferences are read per company and per financial year.
                int iYearID = FConvert.GetYearId(iCompId);
                int iShippingDetails = -1;

                objPref = objBLPref.GetPreferencesDetails(iCompId, iYearID, ref sError);
                if (objPref != null)
                {
                    if(objPref.iCDId>0)
                    { 
                        iShippingDetails = objPref.iShippingDetails;
                        // 0-No, 1-Customer's Master, 2-Voucher Level
                        if (iShippingDetails == 2) //2-Voucher Level
                        {
                            lstGSTShipFileds.Add(new IDNameTag() { Name = "Shipping Address1", Tag = "ShippingAddress1" });
                            lstGSTShipFileds.Add(new IDNameTag() { Name = "Shipping Address2", Tag = "ShippingAddress2" });
                            lstGSTShipFileds.Add(new IDNameTag() { Name = "City", Tag = "City" });
                            lstGSTShipFileds.Add(new IDNameTag() { Name = "State Name", Tag = "StateName" });
                        }
                    }
                }
                else
                {
                    // Null preferences mean the load failed; the error is logged and shown, and no
                    // shipping fields are added.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] ShippingAtVoucherLevel : GetPreferencesDetails - " + sError);
                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] ShippingAtVoucherLevel : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Rebuilds every grid column for a voucher type and business type. It loads the base-type
        /// groups, the GST field list and the voucher's own fields, drops the e-Way Bill fields
        /// when no setup exists, and sizes the window. It then adds two hidden id columns, the two
        /// field combos and the debit and credit account lookups. With bNew true the combos are
        /// empty and read-only. If either field lookup returns null, the error is shown and the
        /// method returns before clearing, so the previous columns remain.
        /// </summary>
        private void CreateColumnsForVoucherFieldsMappingFGrid(int iVoucherType, string sBtype, bool bNew = false)
        {
            try
            {
                // Both account columns start hidden; the voucher-type branches below clear these
                // flags.
                bool bDebitAccountHide = true;
                bool bCreditAccountHide = true;
                string sCaption = string.Empty;
                // Default layout is a 735-wide window with 205-wide columns; only the purchase
                // group with imports or reverse charge widens it.
                double WidthOfCol = 205;
                windowGSTFieldsMapping.Width = 735;
                List<IdNamePair> lstVchType_BillOfSupply = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,1792,7424,2048", ref sError);
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Sales - " + sError);
                }

                List<IdNamePair> lstVchType_BillOfSuppler = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sError);
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Purchases - " + sError);
                }
                List<IdNamePair> lstVchType_DebitNote = objBLGen.GetVTypesByBaseVType("3840", ref sError);
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Debit Notes - " + sError);
                }

                List<IdNamePair> lstVchType_CreditNote = objBLGen.GetVTypesByBaseVType("4096", ref sError);
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Credit Notes - " + sError);
                }

                List<IdNamePair> lstVchType_Receipts = objBLGen.GetVTypesByBaseVType("4608", ref sError);
                if (!string.IsNullOrEmpty(sError))
                {
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : Receipts - " + sError);
                }

                List<IdNamePair> lstGSTFields = new List<IdNamePair>();
                // The GST field choices depend on both the business type and the voucher type.
                List<IDNameTag> lstGSTFieldNames = objBLPref.GetGSTFields(iCompId, sBtype, iVoucherType, ref sError);
                if (lstGSTFieldNames == null)
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : GetGSTFields - " + sError);
                    }
                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;

                }

                // Voucher types in this base-type group get no shipping fields. All other types
                // get lstGSTShipFileds appended after the GST fields, so the shipping entries
                // appear last in the combo.
                List<IdNamePair> lstWithOut_Inv_No = objBLGen.GetVTypesByBaseVType("4864", ref sError);
                if(lstWithOut_Inv_No.Where(x=>x.ID==iVoucherType).Count() >0)
                { 

                }
                else
                { 
                    lstGSTFieldNames = lstGSTFieldNames.Concat(lstGSTShipFileds).ToList();
                }
                List<ClsVoucherFields> lstVchFields = objBLPref.GetVoucherFieldsByVoucherTypeFrmDb(iCompId, iVoucherType, ref sError);
                if (lstVchFields == null)
                {
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : GetVoucherFieldsByVoucherTypeFrmDb - " + sError);
                    }
                    FControls.FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;

                }
                // e-Way Bill
                bool bEway = true;
                // Re-read here so the filter below follows the current e-Way Bill setup; a null
                // result or an iEWId of zero or less counts as no setup.
                objGSTEWayBill = objBLPref.GetEWayBill(iCompId, ref sError);
                if (objGSTEWayBill == null)
                {
                    bEway = false;
                }
                else
                {
                    if (objGSTEWayBill.iEWId <= 0)
                    {
                        bEway = false;
                    }
                }

                if (bEway == false)
                {
                    // Without a setup, any field at position 80 or with data type 5 is dropped; a
                    // field stays only if it matches neither condition.
                    lstVchFields = lstVchFields.Where(x => x.iFieldPosition != 80 && x.iDataTypeId != 5).ToList();
                }
                // Stored after filtering, so the field holds exactly the list that the editable
                // combo offers.
                lstVoucherFields = lstVchFields;
                if (iVoucherType > 0)
                {
                    lstGSTFields = objBLGen.GetVTypesByBaseVType(iVoucherType.ToString(), ref sError);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : GetVTypesByBaseVType - " + sError);
                    }
                }

                // Debit Note, Credit Note, Receipts
                if ((lstVchType_DebitNote.Where(x => x.ID == iVoucherType).Count() > 0 || lstVchType_CreditNote.Where(x => x.ID == iVoucherType).Count() > 0) || lstVchType_Receipts.Where(x => x.ID == iVoucherType).Count() > 0) //3840-DN, 4096-CN, 4608
                {
                    // The note and receipt groups, plain purchases and sales all keep the
                    // 735/205/650 layout. Only the purchase branch below can switch to an 830
                    // window, 180-wide columns and a 755 group box.
                    windowGSTFieldsMapping.Width = 735;
                    WidthOfCol = 205;
                    grpboxBusinessType.Width = 650;
                }
                // Purchases
                else if (lstVchType_BillOfSuppler.Where(x => x.ID == iVoucherType).Count() > 0)//2560,1280,768
                {
                    // Either test is enough: index 3 selected in the combo, or business type text
                    // equal to Reverse Charge (UR Dealer), even while the combo shows something
                    // else.
                    if (fcboBusinessType.SelectedIndex == 3 || sBtype == "Reverse Charge (UR Dealer)") //3-Imports
                    {
                        windowGSTFieldsMapping.Width = 830;
                        WidthOfCol = 180;
                        grpboxBusinessType.Width = 755;
                    }
                    else
                    {
                        windowGSTFieldsMapping.Width = 735;
                        WidthOfCol = 205;
                        grpboxBusinessType.Width = 650;
                    }
                }
                else  // Sales
                {
                    windowGSTFieldsMapping.Width = 735;
                    WidthOfCol = 205;
                    grpboxBusinessType.Width = 650;
                }
                // All columns are removed before the rebuild, so column order follows the adds
                // below.
                fgVoucherFieldsMapping.Columns.Clear();
                GridColumnDetails objcol = null;
                // Hidden integer id columns carried with each row.
                objcol = new GridColumnDetails { HeaderText = "iSId", DataPropertyname = "iSId", Name = "iSId", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = FControls.ColumnDataType.Integer, Width= 50 };
                fgVoucherFieldsMapping.AddColumnToGrid(objcol);

                objcol = new GridColumnDetails { HeaderText = "iSDId", DataPropertyname = "iSDId", Name = "iSDId", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = true, DataType = FControls.ColumnDataType.Integer, Width = 50 };
                fgVoucherFieldsMapping.AddColumnToGrid(objcol);

                if (bNew == true)
                {
                    // New-mapping layout: empty combo sources and both columns read-only, so rows
                    // cannot be filled until a later build with bNew false.
                    objcol = new GridColumnDetails { HeaderText = "GST Fields", DataPropertyname = "sParameterName", Name = "sParameterName", DataType = FControls.ColumnDataType.Integer, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = new List<IDNameTag>().ToArray(), ValueMember = "Tag", DisplayMember = "Name", ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = WidthOfCol };
                    fgVoucherFieldsMapping.AddColumnToGrid(objcol);

                    objcol = new GridColumnDetails { HeaderText = "Focus Fields", DataPropertyname = "sFocusFieldName", Name = "sFocusFieldName", DataType = FControls.ColumnDataType.Integer, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = new List<ClsVoucherFields>().ToArray(), ValueMember = "sFieldName", DisplayMember = "sCaption", ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = WidthOfCol };
                    fgVoucherFieldsMapping.AddColumnToGrid(objcol);
                }
                else
                {
                    // Stores the entry's Tag and shows its Name; the column is read-only in the
                    // grid.
                    objcol = new GridColumnDetails { HeaderText = "GST Fields", DataPropertyname = "sParameterName", Name = "sParameterName", DataType = FControls.ColumnDataType.Text, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = lstGSTFieldNames.ToArray(), ValueMember = "Tag", DisplayMember = "Name", ColumnAlignment = ColumnAlignment.Left, ReadOnly = true, Hidden = false, Width = WidthOfCol };
                    fgVoucherFieldsMapping.AddColumnToGrid(objcol);

                    // The only editable combo column: it stores the voucher field's sFieldName,
                    // shows its sCaption and draws its items from the filtered list.
                    objcol = new GridColumnDetails { HeaderText = "Focus Fields", DataPropertyname = "sFocusFieldName", Name = "sFocusFieldName", DataType = FControls.ColumnDataType.Text, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = lstVchFields.ToArray(), ValueMember = "sFieldName", DisplayMember = "sCaption", ColumnAlignment = ColumnAlignment.Left, ReadOnly = false, Hidden = false, Width = WidthOfCol };
                    fgVoucherFieldsMapping.AddColumnToGrid(objcol);
                }

                if (iVoucherType > 0)
                {
                    if ((lstVchType_DebitNote.Where(x => x.ID == iVoucherType).Count() == 0 || lstVchType_CreditNote.Where(x => x.ID == iVoucherType).Count() == 0) || lstVchType_Receipts.Where(x => x.ID == iVoucherType).Count() == 0) // 3840,4096,4608
                    {
                        if (lstVchType_BillOfSuppler.Where(x => x.ID == iVoucherType).Count() > 0)//2560,1280,768
                        {

                            // In the purchase group, imports or reverse charge show both account
                            // columns; other purchase types, like sales, show only the first
                            // account column.
                            if (fcboBusinessType.SelectedIndex == 3 || sBtype == "Reverse Charge (UR Dealer)") //3-Imports
                            {
                                bDebitAccountHide = false;
                                bCreditAccountHide = false;
                            }
                            else
                            {
                                bDebitAccountHide = false;
                                bCreditAccountHide = true;
                            }
                        }
                        else // Sales
                        {
                            bDebitAccountHide = false;
                            bCreditAccountHide = true;
                        }

                    }
                }
                else
                {
                    // Voucher type 0, as in the constructor's first build, shows only the first
                    // account column.
                    bDebitAccountHide = false;
                    bCreditAccountHide = true;
                }


                // With both columns visible the first is labelled Debit Account; otherwise it is
                // the single Account To Post column.
                if (bDebitAccountHide == false && bCreditAccountHide == false)
                {
                    sCaption = "Debit Account";
                }
                else
                {
                    sCaption = "Account To Post";
                }
                // Account lookups read vmCore_Account, store iMasterId and show sName, limited by
                // the same filter as the credit column; visibility comes from the flags set above.
                objcol = new GridColumnDetails  {HeaderText = sCaption, DataPropertyname = "iDebitAcct", Name = "iDebitAcct", DataType = FControls.ColumnDataType.Integer,ColumnType = FControls.GridColumnType.OptCode, OptType = OptionControlType.Text, TableView = string.Format("vmCore_Account"), Filter = "(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iAccountType not in (5,6,7) and iTreeId = 0", DisplayColumn = "sName", PrimaryColumn = "iMasterId", Width = WidthOfCol, ReadOnly = false, Hidden = bDebitAccountHide };
                fgVoucherFieldsMapping.AddColumnToGrid(objcol);

                // This filter also ends with an ordering clause, so the credit list is sorted by
                // iMasterId.
                objcol = new GridColumnDetails { HeaderText = "Credit Account", DataPropertyname = "iCreditAcct", Name = "iCreditAcct", DataType = FControls.ColumnDataType.Integer, ColumnType = FControls.GridColumnType.OptCode, OptType = OptionControlType.Text, TableView = string.Format("vmCore_Account"), Filter = "(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iAccountType not in (5,6,7) and iTreeId = 0 order by iMasterId", DisplayColumn = "sName", PrimaryColumn = "iMasterId", Width = WidthOfCol, ReadOnly = false, Hidden = bCreditAccountHide };
                fgVoucherFieldsMapping.AddColumnToGrid(objcol);

                // Rows can be added but not deleted from the grid.
                fgVoucherFieldsMapping.AllowUserToAddRows = true;
                fgVoucherFieldsMapping.AllowUserToDeleteRows = false;
                fgVoucherFieldsMapping.CellSelection = true;
                fgVoucherFieldsMapping.RowHeaderVisible = true;
                fgVoucherFieldsMapping.ShowSerialNumber = true;
                fgVoucherFieldsMapping.ShowCheckBox = true;
                fgVoucherFieldsMapping.DonotAllowToInsertRow = true;

                fgVoucherFieldsMapping.AlternateRowsBackColor = Brushes.Beige;
                fgVoucherFieldsMapping.GridRows = 10;
                fgVoucherFieldsMapping.DataBind();
                fgVoucherFieldsMapping.CellLeave += new FControls.FGrid.CellLeaveEventHandler(fgVoucherFieldsMapping_CellLeave);
                fgVoucherFieldsMapping.Focus();
            }
            catch (Exception ex)
            {
                // Errors are logged and shown; any columns added before the failure stay in the
                // grid.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
