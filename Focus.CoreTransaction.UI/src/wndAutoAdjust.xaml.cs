/*
 * A popup window that gathers auto-adjustment options and, on OK, packs them into an
 * AutoAdjuststruct kept in a private field. The constructor fills the account-type combo and
 * defaults it to All. One Checked handler, shared by several radio buttons, shows or hides the
 * date choice and the master list and resizes the window. Cancel closes the window without
 * building anything.
 */
using System.Collections.Generic;
using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndAutoAdjust.xaml
    /// </summary>
    public partial class wndAutoAdjust : FControls.FPopupWindow
    {
        #region Constructor
        /// <summary>
        /// Replaced by a new instance on every OK click, so nothing from an earlier click carries
        /// over.
        /// </summary>
        AutoAdjuststruct m_AutoAdjuststruct;
        public wndAutoAdjust()
        {
            InitializeComponent();
            ucMasterCtrl.IsReportView = false;
            ucMasterCtrl.MasterTypeId = 1;

            // The IDs match the AdjustedAccountType codes on AutoAdjuststruct. SelectedValuePath
            // makes SelectedValue return the ID, and index 0 makes All the default.
            List<IdNamePair> items = new List<IdNamePair>();
            items.Add(new IdNamePair { ID = 0, Name = "All" });
            items.Add(new IdNamePair { ID = 1, Name = "Customer" });
            items.Add(new IdNamePair { ID = 2, Name = "Customer/Vendor" });
            items.Add(new IdNamePair { ID = 3, Name = "Vendor" });
            cmbAccounts.ItemsSource = items.ToArray();
            cmbAccounts.SelectedValuePath = "ID";
            cmbAccounts.DisplayMemberPath = "Name";
            cmbAccounts.SelectedIndex = 0;

        }

        #endregion

        #region RadioButton Change Events
        /// <summary>
        /// Tells the radio buttons apart by their Name. The null checks cover a Checked event that
        /// fires while InitializeComponent has not yet created the later named elements.
        /// </summary>
        private void rdoSetAutoAlwRef_Checked(object sender, RoutedEventArgs e)
        {
            var currMetorFace = sender as System.Windows.Controls.RadioButton;
            // Any other button collapses the date choice only while References is not checked, so
            // checking Selected or All leaves it shown while References stays checked.
            if (currMetorFace.Name == "rdoSetAutoAlwRef" && currMetorFace.IsChecked == true)
            {
                if (stckDates != null)
                    stckDates.Visibility = System.Windows.Visibility.Visible;
            }
            else if (rdoSetAutoAlwRef == null || rdoSetAutoAlwRef.IsChecked != true)
            {
                if (stckDates != null)
                    stckDates.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Selected shows the master list and raises the height to 500. All hides the list and
            // sets the window back to 270 by 750. Only the All branch sets the width.
            if (currMetorFace.Name == "rdoSelected" && currMetorFace.IsChecked == true)
            {
                if (ucMasterCtrl != null)
                {
                    ucMasterCtrl.Visibility = System.Windows.Visibility.Visible;
                    this.Height = 500;
                }
            }
            else if (currMetorFace.Name == "rdoAll" && currMetorFace.IsChecked == true)
            {
                if (ucMasterCtrl != null)
                {
                    ucMasterCtrl.Visibility = System.Windows.Visibility.Collapsed;
                    this.Height = 270;
                    this.Width = 750;
                }
            }
        }
        #endregion

        #region button events
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // SelectedMasterIds stays null unless Selected is checked, which matches the rule
            // stated on that property.
            m_AutoAdjuststruct = new AutoAdjuststruct();
            if (ucMasterCtrl != null)
            {
                if (rdoSelected.IsChecked == true)
                {
                    m_AutoAdjuststruct.SelectedMasterIds = ucMasterCtrl.GetCheckedRowsMasterIds();
                }
            }
            // If none of the three buttons is checked, AdjustmentType keeps its default of 0, the
            // same value as FIFO. IsDueDate is set only in the references branch and is false
            // otherwise.
            if (rdoAutoAdjustOnFifo.IsChecked == true)
                m_AutoAdjuststruct.AdjustmentType = 0;
            else if (rdoSetAutoAlwRef.IsChecked == true)
            {
                m_AutoAdjuststruct.AdjustmentType = 1;
                m_AutoAdjuststruct.IsDueDate = rdoDueDate.IsChecked == true ? true : false;
            }
            else if (rdoManual.IsChecked == true)
                m_AutoAdjuststruct.AdjustmentType = 2;

            // The nullable IsChecked is copied as it is, so a checkbox in its indeterminate state
            // yields null.
            m_AutoAdjuststruct.ExcludePdc = chkExcludePdc.IsChecked;

            m_AutoAdjuststruct.IsSelection = rdoSelected.IsChecked == true ? true : false;
            // SelectedValue is the int ID from 0 to 3, so Customer gives byte 1. A null selection
            // converts to 0, which is All.
            m_AutoAdjuststruct.AdjustedAccountType = System.Convert.ToByte(cmbAccounts.SelectedValue);
        }

        #endregion
    }

    /// <summary>
    /// Plain data carrier for the chosen options. Its byte codes are listed on each property.
    /// </summary>
    public class AutoAdjuststruct
    {
        /// <summary>
        /// 0 - all account types
        /// 1 - Customer
        /// 2 - Customer/Vendor
        /// 3 - Vendor
        /// </summary>
        public byte AdjustedAccountType { get; set; }
        /// <summary>
        /// 0 - adjust based on fifo
        /// 1 - adjust based on references
        /// 2 - manual
        /// </summary>
        public byte AdjustmentType { get; set; }
        /// <summary>
        /// true - DueDate
        /// false - Date
        /// </summary>
        public bool IsDueDate { get; set; }
        /// <summary>
        /// true - Selected, false - all
        /// </summary>
        public bool IsSelection { get; set; }
        /// <summary>
        /// true - exclude
        /// false - include
        /// </summary>
        public bool? ExcludePdc { get; set; }
        /// <summary>
        /// if selection array of ids else null
        /// </summary>
        public IEnumerable<int> SelectedMasterIds { get; set; }
    }
}
