/*
 * Asks where a notification email should go: either an address typed by the user or the email on
 * file for the vendor. btnOk_Click checks the choice, looks up the vendor address through BLGSTR2
 * when one vendor is involved, checks the format with IsValidEmail, and closes only once it has a
 * usable result. The caller reads sEmailId, sCusVend and bCustomerVendor after the window closes,
 * and Cancel clears all three.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for wndNotifyData.xaml
    /// </summary>
    public partial class wndNotifyData : FPopupWindow
    {
        int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
        private BLGSTR2 objBLG2 = new BLGSTR2();
        string sCustomerVen = string.Empty;

        /// <summary>
        /// Validated, lower-cased address; set only on a successful OK.
        /// </summary>
        public string sEmailId = string.Empty;
        public string sCusVend = string.Empty;
        /// <summary>
        /// True when the vendor option was used; in multi-select mode it is the only output and no
        /// address is looked up.
        /// </summary>
        public bool bCustomerVendor = false;

        bool bMultiSelect = false;
        string sGSTIN = string.Empty;
        /// <summary>
        /// The vendor option is preselected, and Escape is wired here rather than in a Loaded
        /// handler.
        /// </summary>
        public wndNotifyData(string sVendor, string GSTIN, bool bMultiselection)
        {
            InitializeComponent();
            sCustomerVen = sVendor;
            bMultiSelect = bMultiselection;
            sGSTIN = GSTIN;
            rbEmail.IsChecked = false;
            rbVendor.IsChecked = true;
            PreviewKeyDown += new KeyEventHandler(HandleKeys);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sError = string.Empty;
                string sEmail = "";
                if (rbEmail.IsChecked == true)
                {
                    bCustomerVendor = false;
                    // Lower-cased because IsValidEmail matches the domain against lowercase
                    // letters only.
                    sEmail = txtEmail.Text.ToLower();
                    // An empty address keeps the window open, since the check below is skipped
                    // when sEmail is empty.
                    if (sEmail == "")
                    {
                        FMessageBox.Show("Email field is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        txtEmail.Focus();
                    }
                }
                else if (rbVendor.IsChecked == true)
                {
                    // With several vendors, resolving addresses is left to the caller, so the
                    // window closes at once without checking any email.
                    if (bMultiSelect)
                    {
                        bCustomerVendor = true;
                        Close();
                    }
                    else
                    {
                        sCusVend = sCustomerVen;
                        if (string.IsNullOrWhiteSpace(sCustomerVen))
                        {
                            FMessageBox.Show("Vendor is not available for selected voucher.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        // The lookup uses both the vendor and the GSTIN, and the result is
                        // lower-cased for the same reason as typed input.
                        sEmail = objBLG2.GetCustomerEmailId(iCompId, sCustomerVen, sGSTIN, ref sError)?.ToLower();
                        if (string.IsNullOrWhiteSpace(sEmail))
                        {
                            FMessageBox.Show("Mail cannot be sent as there is/are no Email addresse(s) available for selected vendor(s).", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                       // Set even when no email was found; with an empty address the window still
                       // stays open.
                       bCustomerVendor = true;
                    }
                }

                if (sEmail != "")
                {
                    bool isEmail = IsValidEmail(sEmail);
                    if (!isEmail)
                    {
                        // The flag picks the message: a vendor address cannot be edited here, so
                        // focus returns to the text box only for a typed address.
                        if (bCustomerVendor)
                        {
                            FMessageBox.Show("Invalid Email Format in Vendor Account.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else
                        {
                            FMessageBox.Show("Invalid Email Format.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                            txtEmail.Focus();
                        }
                    }
                    else
                    {
                        sEmailId = sEmail;
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndNotifyData] btnOk_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Resets every output so that a caller testing sEmailId or bCustomerVendor sees nothing
        /// chosen.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                sEmailId = "";
                sCusVend = "";
                bCustomerVendor = false;
                Close();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndNotifyData] btnOk_Click : " + ex.Message);
            }
        }

        /// <summary>
        /// Escape closes without clearing the outputs, unlike Cancel.
        /// </summary>
        private void HandleKeys(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }       
        }

        public bool IsValidEmail(string inputEmail)
        {
            string strRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
            // Built without IgnoreCase, so uppercase letters in the domain do not match, which is
            // why callers lower-case first.
            Regex re = new Regex(strRegex);
            if (!re.IsMatch(inputEmail))
                return false;
            else
                return true;
        }

       
    }
}
