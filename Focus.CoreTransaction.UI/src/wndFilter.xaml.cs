/*
 * A filter dialog for allocation screens. The constructor fits the account lookup's filter, the
 * label and the category field to the allocation type, and points the skid lookup at a
 * year-specific table. Pressing OK copies the selections into public properties and sets
 * DialogResultOk before closing, so callers should check that flag before reading the values.
 */
namespace Focus.CoreTransaction.UI
{
    #region

    using System;
    using System.Windows;
    using Focus.CoreTransaction.DataStructs;
    using Focus.Common.DataStructs;

    using FControls;

    #endregion

    /// <summary>
    /// Interaction logic for wndFilter.xaml
    /// </summary>
    public partial class wndFilter
    {
        #region Data Members

        /// <summary>
        /// Set only by the OK and Close buttons, so closing the window any other way leaves its
        /// earlier value.
        /// </summary>
        public bool DialogResultOk { get; set; }
        public int iAccountId { get; set; }
        public int iProductId { get; set; }
        public int iUserId { get; set; }
        public int iSkidId { get; set; }
        public int iBinId { get; set; }
        public int iCategoryId { get; set; }
        public string sVoucherNo { get; set; }
        public string sGroupNo { get; set; }

        public AllocationType AUT { get; set; }

        #endregion

        #region Constructors

        public wndFilter(AllocationType _Aut)
        {
            AUT = _Aut;
            InitializeComponent();
            if (AUT == AllocationType.Sales || AUT == AllocationType.Sales_Request_Order)
            {
                lblVendor.Text = "Account";
                ocAccount.Filter = "a.iAccountType in (5,6) ";
            }

            // For Sales the category picker is hidden and the account filter from the block above
            // stays as types 5 and 6.
            if (AUT == AllocationType.Sales)
            {
                lblCategory.Visibility = Visibility.Hidden;
                ocCategory.Visibility = Visibility.Hidden;      
            }
            else
            {
                // Runs for every type except Sales, so Sales_Request_Order ends up with its
                // account filter narrowed to type 5 alone.
                ocAccount.Filter = "a.iAccountType = " + 5;
                lblVendor.Text = "Account";  
            }
            // The table name ends in the year id for the current company; for example, year id 3
            // gives tCore_Skid_3.
            ocSkid.TableView = String.Format("tCore_Skid_{0}", FConvert.GetYearId(GlobalPref.CompId));
        }

        #endregion

        #region Control Events

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The properties are filled only here, so they keep their previous values unless
                // OK is pressed.
                iAccountId = ocAccount.SelectedID;
                iProductId = ocProduct.SelectedID;
                iUserId = ocUser.SelectedID;
                iSkidId = ocSkid.SelectedID;
                iBinId = ocBin.SelectedID;
                iCategoryId = ocCategory.SelectedID;
                sVoucherNo = txtVoucherNo.Text;
                sGroupNo = txtGroupNo.Text;
                DialogResultOk = true;
                Close();
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResultOk = false;
                Close();
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, ex.Message, ex.Message);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only account, user, product and the two text boxes are reset; skid, bin and
                // category keep their selections.
                ocAccount.SelectedID = -2;
                ocUser.SelectedID = -2;
                ocProduct.SelectedID = -2;
                txtGroupNo.Text = "";
                txtVoucherNo.Text = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
