/*
 * Collects the filter that narrows a GST return listing (voucher type, customer, product, business
 * type, GSTIN, HSN/SAC code and, for GSTR2 only, type of purchase) in a popup, and hands it back
 * through public fields. The constructor fills the voucher-type and purchase-type lists first and
 * then restores any filter passed in, so earlier choices reappear when the window is reopened.
 * btnOk_Click packs the controls into a single GSTR1Filter, builds a GSTIN query fragment, sets
 * bButton and closes. The caller reads lstGSTR1AFilterData, sCustFilterQry and bButton after the
 * window closes; closing by the Close button or Escape leaves bButton false.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndMainFilter.xaml
    /// </summary>
    public partial class wndMainFilter : FPopupWindow
    {
        /// <summary>
        /// Company id taken from application-wide properties; if the key is absent, Convert.ToInt32
        /// of null gives 0.
        /// </summary>
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        BLPreferences objBLPref = new BLPreferences();
        GSTPreferences objTagPref = new GSTPreferences();
        private BussinessEntities objBE = new BussinessEntities();
        string sError = string.Empty;
        /// <summary>
        /// Set to true only when OK completes, so the caller can tell an applied filter from a
        /// dismissed window.
        /// </summary>
        public bool bButton = false;

        /// <summary>
        /// On entry this holds the filter passed to the constructor; OK replaces it with a new list
        /// holding at most one entry, and that list is empty when every field was left blank.
        /// </summary>
        public List<GSTR1Filter> lstGSTR1AFilterData;
        /// <summary>
        /// SQL condition fragment built on OK, beginning with " and ", so the caller can append it
        /// to an existing WHERE clause; it stays empty when no GSTIN is entered.
        /// </summary>
        public string sCustFilterQry = string.Empty;

        string sReturnsName = string.Empty;
        public wndMainFilter(GSTPreferences objPref, List<GSTR1Filter> lstGSTR1AFilterDetails, string sReturnName)
        {
            try
            {
                InitializeComponent();
                // Must be stored before BindVoucherTypes, which passes it to the voucher-type
                // lookup.
                sReturnsName = sReturnName;
                foptCustomer.TableView = string.Format("vmCore_Account");
                // The pickers query these views with these predicates; group rows (bGroup=0) are
                // excluded so only leaf accounts and products can be chosen.
                foptCustomer.Filter = string.Format("(iMasterId = 0 OR (iAccountType=5 or iAccountType=6 or iAccountType=7)) and iStatus =0 and bGroup=0");
                foptProduct.TableView = string.Format("vmCore_Product");
                foptProduct.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0");
                objTagPref = objPref;

                // The tag picker starts hidden and disabled; BindOptTags is what enables it and
                // points it at a table.
                foptMultyEntiyTag.IsEnabled = false;
                foptMultyEntiyTag.Visibility = Visibility.Hidden;
                lblMultyentity.Visibility = Visibility.Hidden;

                // The list sources are bound before BindFilterData so that restoring SelectedValue
                // can match an existing item.
                BindVoucherTypes();

                // Type of purchase applies only to the GSTR2 return; for other returns the combo
                // stays empty and collapsed, so OK records -1 for it.
                if (sReturnName == "GSTR2")
                {
                    lblTypeofPurchase.Visibility = Visibility.Visible;
                    cmbTypeofPurchase.Visibility = Visibility.Visible;
                    BindTypeofPurchase();
                }
                else
                {
                    lblTypeofPurchase.Visibility = Visibility.Collapsed;
                    cmbTypeofPurchase.Visibility = Visibility.Collapsed;
                }

                // A null or empty list leaves every control at its default.
                lstGSTR1AFilterData = lstGSTR1AFilterDetails;
                if (lstGSTR1AFilterData != null)
                {
                    if (lstGSTR1AFilterData.Count() > 0)
                    {
                        BindFilterData(lstGSTR1AFilterData);
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] wndMainFilter : " + ex.Message);
            }
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Escape handling is attached once the window has loaded.
            PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }

        private void txtGSTIN_TextChanged(object sender, TextChangedEventArgs e)
        {
            // CharacterCasing affects typing, so characters entered from this point on are
            // upper-cased; text already present is left as it is.
            txtGSTIN.CharacterCasing = CharacterCasing.Upper;
        }
        private void txtGSTIN_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs whenever the box loses focus and only warns, so focus moves on and OK still
            // accepts the value.
            if (!objBE.IsValidGSTIN(txtGSTIN.Text))
            {
                FMessageBox.Show("Invalid GSTIN.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void txtGSTIN_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fresh list is built on each OK press rather than the one passed in being
                // changed.
                lstGSTR1AFilterData = new List<GSTR1Filter>();
                GSTR1Filter objFilter = new GSTR1Filter();
                objFilter.VoucherType = Convert.ToInt32(cmbVoucherTypes.SelectedValue);
                objFilter.TagVal = foptMultyEntiyTag.SelectedID;
                objFilter.Customer = foptCustomer.SelectedID;
                objFilter.Product = foptProduct.SelectedID;
                objFilter.BusinessType = cmbBusinessType.Text;
                objFilter.GSTIN = txtGSTIN.Text.Trim();
                objFilter.HSNSACCode = txtHSNSACCode.Text.Trim();

                // -1 means no type of purchase, the same ID as the blank first item from
                // BindTypeofPurchase, so "nothing selected" and "blank selected" are stored alike.
                if (cmbTypeofPurchase.SelectedValue == null)
                {
                    objFilter.iTypeofPurchase = -1;
                }
                else
                {
                    objFilter.iTypeofPurchase = Convert.ToInt32(cmbTypeofPurchase.SelectedValue);
                }

                // The filter is added unless every field is empty (pickers at -1, texts blank), or
                // whenever a type of purchase shows. Example: a GSTIN alone gives a one-item list,
                // and all blanks give an empty list.
                if (!(foptMultyEntiyTag.SelectedID == -1 && foptCustomer.SelectedID == -1 && foptProduct.SelectedID == -1
                   && string.IsNullOrWhiteSpace(cmbBusinessType.Text) && string.IsNullOrWhiteSpace(txtGSTIN.Text) && string.IsNullOrWhiteSpace(txtHSNSACCode.Text)
                   && string.IsNullOrWhiteSpace(cmbVoucherTypes.Text)) || !string.IsNullOrWhiteSpace(cmbTypeofPurchase.Text))
                    lstGSTR1AFilterData.Add(objFilter);

                BLGSTR1 objBLGSTR1 = new BLGSTR1();
                string sFilter = string.Empty;
                if (!string.IsNullOrEmpty(txtGSTIN.Text.Trim()))
                {
                    // Apostrophes are doubled, as SQL string literals require, so for instance O'K
                    // becomes O''K inside the quotes.
                    sFilter += " and bookac.GSTIN='" + txtGSTIN.Text.Trim().Replace("'", "''") + "'";
                }

                sCustFilterQry = sFilter;
                bButton = true;
                Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] btnOk_Click : " + ex.Message.ToString());
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only Escape is handled, and it closes without setting bButton.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Runs only when the preferences name a tag (iCDId &gt; 0, iTag &gt; -1). It then points
        /// the tag picker at the first returned table for the current year, for example TableName
        /// "T" and year 3 give view "T_3", and shows its master name as the label. A null result
        /// shows and logs sError, while an empty list changes nothing.
        /// </summary>
        private void BindOptTags()
        {
            try
            {
                if (objTagPref.iCDId > 0 && objTagPref.iTag > -1)
                {
                    int iYearID = GetiYearID.iYearID;
                    List<TagDetails> lstTagdetails = objBLPref.GetTagsData(iCompId, objTagPref.iTag, ref sError);
                    if (lstTagdetails != null)
                    {
                        if (lstTagdetails.Count() > 0)
                        {
                            foptMultyEntiyTag.IsEnabled = true;
                            lblMultyentity.IsEnabled = true;
                            foptMultyEntiyTag.TableView = string.Format(lstTagdetails[0].TableName + "_" + iYearID.ToString());
                            foptMultyEntiyTag.Filter = string.Format("(iStatus <> 1 and iStatus <> 5) and iTreeId = 0");
                            lblMultyentity.Content = lstTagdetails[0].MasterName;
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] BindOptTags : " + sError);
                        FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    foptMultyEntiyTag.IsEnabled = false;
                    lblMultyentity.IsEnabled = false;
                }


            }
            catch (Exception ex)
            {

                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] BindOptTags : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Only the first element is restored, matching btnOk_Click, which never stores more than
        /// one.
        /// </summary>
        private void BindFilterData(List<GSTR1Filter> lstFilterData)
        {
            try
            {
                if (lstFilterData.Count() > 0)
                {
                    foptMultyEntiyTag.SelectedID = lstFilterData[0].TagVal;
                    foptCustomer.SelectedID = lstFilterData[0].Customer;
                    foptProduct.SelectedID = lstFilterData[0].Product;
                    cmbBusinessType.Text = lstFilterData[0].BusinessType;
                    txtGSTIN.Text = lstFilterData[0].GSTIN;
                    txtHSNSACCode.Text = lstFilterData[0].HSNSACCode;
                    cmbVoucherTypes.SelectedValue = lstFilterData[0].VoucherType;
                    // For GSTR2, -1 selects the blank item; for other returns the combo has no
                    // items, so nothing visible changes.
                    cmbTypeofPurchase.SelectedValue = lstFilterData[0].iTypeofPurchase;
                }
            }
            catch (Exception ex)
            {

                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] BindFilterData : " + ex.Message);
            }
        }

        private void BindVoucherTypes()
        {
            try
            {
                // sError receives the lookup's message and is shown only when the result is null;
                // an empty list leaves the combo unbound.
                List<IdNamePair> lstTypes = objBLPref.GetGSTRVTypes(iCompId, sReturnsName, ref sError);
                if (lstTypes != null)
                {
                    // Sorted by display name; SelectedIndex -1 then starts with no voucher type
                    // chosen, so its text is blank and it does not count as a set filter.
                    lstTypes = lstTypes.OrderBy(x => x.Name).ToList();
                    if (lstTypes.Count() > 0)
                    {
                        cmbVoucherTypes.ItemsSource = lstTypes;
                        cmbVoucherTypes.DisplayMemberPath = "Name";
                        cmbVoucherTypes.SelectedValuePath = "ID";
                        cmbVoucherTypes.SelectedIndex = -1;
                    }
                }
                else
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] BindVoucherTypes : " + ex.Message);
            }
        }

        /// <summary>
        /// The ID values are what btnOk_Click stores in iTypeofPurchase, so their order and
        /// numbering must stay as they are for saved filters to restore.
        /// </summary>
        private void BindTypeofPurchase()
        {
            try
            {
                List<IdNamePair> lstTypes = new List<IdNamePair>();
                // Blank first entry with ID -1 lets the user clear a choice back to "none".
                lstTypes.Add(new IdNamePair() { ID = -1, Name = "" });
                lstTypes.Add(new IdNamePair() { ID = 0, Name = "Non Business(T1)" });
                lstTypes.Add(new IdNamePair() { ID = 1, Name = "Exempt Supply(T2)" });
                lstTypes.Add(new IdNamePair() { ID = 2, Name = "CR not available(T3)" });
                lstTypes.Add(new IdNamePair() { ID = 3, Name = "Taxable Supply(T4)" });
                lstTypes.Add(new IdNamePair() { ID = 4, Name = "CC Non Business" });
                lstTypes.Add(new IdNamePair() { ID = 5, Name = "CC Exempt Supply" });
                lstTypes.Add(new IdNamePair() { ID = 6, Name = "Ineligible Credit Section 17(5)" });

                cmbTypeofPurchase.ItemsSource = lstTypes;
                cmbTypeofPurchase.DisplayMemberPath = "Name";
                cmbTypeofPurchase.SelectedValuePath = "ID";
                cmbTypeofPurchase.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndMainFilter] BindTypeofPurchase : " + ex.Message);
            }
        }
    }
}
