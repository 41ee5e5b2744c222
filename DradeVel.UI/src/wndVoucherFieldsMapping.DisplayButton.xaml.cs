/*
 * Validates a chosen voucher type and business type against the company's existing section
 * mappings, then loads the field-mapping grid for that pair. The existing mappings come from
 * objBLPref.GetSectionsData and are narrowed to a fixed set of business types. Conflict checks
 * then run in a fixed order. The first one that fails shows an error, resets both selectors to
 * their first entry, refocuses the voucher-type selector and leaves the handler. Only when every
 * check passes are the grid bound and the save and auto-map buttons enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Controls.Primitives;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndVoucherFieldsMapping.xaml
    /// </summary>
    public partial class wndVoucherFieldsMapping : FPopupWindow
    {
        #region events

        private void btnDisplay_Click(object sender, RoutedEventArgs e)
        {
            // The whole handler runs only when IsValidVoucherMappingData returns true; otherwise
            // the click does nothing.
            if (IsValidVoucherMappingData(false, false, 0, true))
            {
                List<VoucherMapping> lstOldBusinessType = new List<VoucherMapping>();
                // GetSectionsData reports failure by returning null and filling sError by
                // reference, so sError is both logged and shown before leaving.
                lstOldBusinessType = objBLPref.GetSectionsData(iCompId, ref sError);
                if (lstOldBusinessType == null)
                {
                    FConvert.LogFile("BeldaVikUI.log", System.DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : GetSectionsData - " + sError);
                    FMessageBox.Show(sError, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                //To List array of old Businesses
                List<string> lstBtypes = new List<string> { "B2B", "B2C", "EXP", "IMP", "CN-Purchase", "DN-Purchase", "CN-Sales", "DN-Sales", "Advance Tax", "Reverse Charge (UR Dealer)", "Refund Voucher", "Advance (Reverse Charge Supplies)" };
                // Keeps only mappings whose section name equals one of the listed business types
                // exactly, using ordinal, case-sensitive string equality.
                lstOldBusinessType = lstOldBusinessType.Where(y => lstBtypes.Any(x => x == y.sSectionName)).ToList();

                // Rejects an exact repeat, where the same voucher type is already mapped to the
                // same business type.
                if (lstOldBusinessType.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID) && x.sSectionName == fcboBusinessType.Text).Count() > 0)
                {
                    FMessageBox.Show(foptVoucherType.Text + " already mapped with " + fcboBusinessType.Text + ".", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptVoucherType.SelectedID = 0; fcboBusinessType.SelectedIndex = 0; foptVoucherType.Focus1();
                    return;
                }

                // Treats the two reverse-charge sections as one group. If the selected voucher
                // type is already in this group, the reset and return on the next lines run for
                // every business type. A message is shown only for the four business types named
                // in the branches. For example, choosing EXP for a voucher type already mapped to
                // Reverse Charge (UR Dealer) resets the form without a message.
                var oldBTypes = lstOldBusinessType.Where(x => x.sSectionName == "Reverse Charge (UR Dealer)" || x.sSectionName == "Advance (Reverse Charge Supplies)").ToList();
                if (oldBTypes.Count() > 0)
                {
                    if (oldBTypes.Where(x => x.iVoucherType == foptVoucherType.SelectedID).Count() > 0)
                    {
                        if (fcboBusinessType.Text == "Reverse Charge (UR Dealer)")
                            FMessageBox.Show(foptVoucherType.Text + " already mapped with either Refund Voucher or Advance (Reverse Charge Supplies).", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        else if (fcboBusinessType.Text == "Advance (Reverse Charge Supplies)")
                            FMessageBox.Show(foptVoucherType.Text + " already mapped with either Refund Voucher or Reverse Charge (UR Dealer).", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        else if (fcboBusinessType.Text == "Refund Voucher")
                            FMessageBox.Show(foptVoucherType.Text + " already mapped with either Reverse Charge (UR Dealer) or Advance (Reverse Charge Supplies).", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        else if (fcboBusinessType.Text == "B2B" || fcboBusinessType.Text == "IMP")
                            FMessageBox.Show(foptVoucherType.Text + " already mapped with Reverse Charge (UR Dealer).", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptVoucherType.SelectedID = 0; fcboBusinessType.SelectedIndex = 0; foptVoucherType.Focus1(); return;
                    }
                }

                // A voucher type mapped to either credit-note section is blocked from any further
                // mapping, whatever business type is now chosen.
                var oldBTypes1 = lstOldBusinessType.Where(x => x.sSectionName == "CN-Purchase" || x.sSectionName == "CN-Sales").ToList();
                if (oldBTypes1.Count() > 0)
                {
                    if (oldBTypes1.Where(x => x.iVoucherType == foptVoucherType.SelectedID).Count() > 0)
                    {
                        FMessageBox.Show(foptVoucherType.Text + " already mapped with either CN-Purchase or CN-Sales.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptVoucherType.SelectedID = 0; fcboBusinessType.SelectedIndex = 0; foptVoucherType.Focus1(); return;
                    }
                }

                // Same grouping rule as the credit-note check, applied to the two debit-note
                // sections.
                var oldBTypes2 = lstOldBusinessType.Where(x => x.sSectionName == "DN-Purchase" || x.sSectionName == "DN-Sales").ToList();
                if (oldBTypes2.Count() > 0)
                {
                    if (oldBTypes2.Where(x => x.iVoucherType == foptVoucherType.SelectedID).Count() > 0)
                    {
                        FMessageBox.Show(foptVoucherType.Text + " already mapped with either DN-Purchase or DN-Sales.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptVoucherType.SelectedID = 0; fcboBusinessType.SelectedIndex = 0; foptVoucherType.Focus1(); return;
                    }
                }

                // For Reverse Charge (UR Dealer), any existing mapping of this voucher type among
                // the filtered sections blocks it.
                if (fcboBusinessType.Text == "Reverse Charge (UR Dealer)")
                {
                    List<IdNamePair> lstSalesTypes = objBLGen.GetVTypesByBaseVType(foptVoucherType.SelectedID.ToString(), ref sError);
                    if (lstOldBusinessType.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID)).Count() > 0)
                    {
                        FMessageBox.Show(foptVoucherType.Text + " already mapped with either B2B or IMP.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                        foptVoucherType.SelectedID = 0; fcboBusinessType.SelectedIndex = 0; foptVoucherType.Focus1(); return;
                    }
                }

                // A voucher type already mapped under a different business type sets bVMBusType.
                // Both business-type source options are enabled and cleared so the user has to
                // pick one.
                if (lstOldBusinessType.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID) && x.sSectionName != fcboBusinessType.Text).Count() > 0)
                {
                    bVMBusType = true;
                    rbBusinessTypefromVoucher.IsEnabled = true; rbBusinessTypefromVoucher.IsChecked = false;
                    rbBusinessTypefromCustVendorMaster.IsEnabled = true; rbBusinessTypefromCustVendorMaster.IsChecked = false;
                }

                LoadEWaybillTags(foptVoucherType.SelectedID);

                var typesExcluding_SalesPrchsDbtCrdtTypes = objBLGen.GetVTypesByBaseVType("768,1280,2304,2560,7936,8192", ref sError);
                int cntIsImp = lstOldBusinessType.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID) && x.sSectionName == "IMP").Count();
                // The GSTIN checkbox shows when CN-Purchase or DN-Purchase is chosen. It also
                // shows when B2B or Reverse Charge is chosen, the voucher type has no IMP mapping,
                // and it appears in the list returned above. For example, B2B for a type in that
                // list with no IMP mapping shows it; the same type with an IMP mapping hides it.
                if ((cntIsImp == 0 && (fcboBusinessType.Text == "B2B" || fcboBusinessType.Text == "Reverse Charge (UR Dealer)") && typesExcluding_SalesPrchsDbtCrdtTypes.Where(x => x.ID == Convert.ToInt32(foptVoucherType.SelectedID)).Count() > 0)
                    || (fcboBusinessType.Text == "CN-Purchase" || fcboBusinessType.Text == "DN-Purchase"))
                    chkValidateGSTIN.Visibility = Visibility.Visible;
                else
                    chkValidateGSTIN.Visibility = Visibility.Hidden;
                // Any existing mapping of this voucher type with bValidateGSTIN set blocks the new
                // mapping. This check runs after the option buttons, e-way bill tags and checkbox
                // visibility have already been updated, so those changes stay in place when it
                // rejects.
                if (lstOldBusinessType.Where(x => x.iVoucherType == Convert.ToInt32(foptVoucherType.SelectedID) && x.bValidateGSTIN == true).Count() > 0)
                {
                    FMessageBox.Show($"Mapping is not allowed for a {foptVoucherType.Text} voucher when ‘Validate GSTIN from voucher’ is selected.", "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                    foptVoucherType.SelectedID = 0; fcboBusinessType.SelectedIndex = 0; foptVoucherType.Focus1(); return;
                }

                // The grid is bound only after every conflict check has passed. It uses the
                // numeric voucher type and the business type's display text.
                BindVoucherMappingFGrid(Convert.ToInt32(foptVoucherType.SelectedID), fcboBusinessType.Text);
                // Save and auto-map are enabled here and nowhere else in this handler. Until a
                // display succeeds, their state is whatever it was before the click.
                btnSave.IsEnabled = true; btnCreateAutoMap.IsEnabled = true;
            }
        }
    #endregion events
    }
}
