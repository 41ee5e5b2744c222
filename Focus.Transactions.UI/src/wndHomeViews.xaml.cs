/*
 * Dialog that creates or edits a saved view of vouchers for one voucher type: a name, a filter
 * built in the filter grid, four radio groups with three choices each, and summary or detailed
 * output. On load the data-set combo lists the voucher itself and, for purchase or sales types
 * only, one pending data set; changing the selection reloads the filter grid's field list. When an
 * existing view id is given, the view is fetched from the server and pushed into the controls by
 * FillData. Saving copies the controls into the shared TransView and sends it to the server, where
 * an empty reply counts as success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Focus.TranSettings.UI;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;
using static FControls.FilterClass;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndHomeViews.xaml
    /// </summary>
    public partial class wndHomeView : FPopupWindow
    {
        /// <summary>
        /// Base voucher values written to TransView.iBaseVoucher for the two pending data sets and
        /// passed to LoadVoucherFields to get their field lists; zero stands for the voucher's own
        /// data set.
        /// </summary>
        private const int PendingPurchaseBase = 768;
        private const int PendingSalesBase = 3328;

        /// <summary>
        /// View being built or edited; fetched from the server on load for an edit, then
        /// overwritten field by field in btnSave_Click and sent back.
        /// </summary>
        private TransView m_objTransView;
        private int m_iVoucherType;
        private string m_strVoucherName;
        private int m_iExistingViewId;
        /// <summary>
        /// Existing views, compared by name in txtName_LostFocus; may be null, in which case no
        /// name check is made.
        /// </summary>
        private IdNamePair[] m_arrViews;
        /// <summary>
        /// Filter rows shown in the grid; set only by the edit constructor, so null for a new view,
        /// and re-applied on every data-set change.
        /// </summary>
        private _Filter[] m_arrFilter;
        /// <summary>
        /// Field list for the voucher's own type, filled by the first LoadVoucherFields call for
        /// that type and reused by ClearData.
        /// </summary>
        private IdNamePair[] m_arrDefualtFields;

        /// <summary>
        /// Leaves every field at its default, including a null TransView, which btnSave_Click
        /// replaces before use.
        /// </summary>
        public wndHomeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for a new view: no view id and no starting filter.
        /// </summary>
        public wndHomeView(int iVoucherType, string strVoucherName, IdNamePair[] arrViews)
        {
            InitializeComponent();
            m_iVoucherType = iVoucherType;
            m_strVoucherName = strVoucherName;
            m_arrViews = arrViews;
            m_objTransView = new TransView();
        }
        
        /// <summary>
        /// Constructor for editing view iViewId; arrFilter seeds the filter grid once a data set is
        /// selected.
        /// </summary>
        public wndHomeView(int iVoucherType, string strVoucherName, int iViewId, IdNamePair[] arrViews, _Filter[] arrFilter)
        {
            InitializeComponent();
            m_arrFilter = arrFilter;
            m_iVoucherType = iVoucherType;
            m_iExistingViewId = iViewId;
            m_strVoucherName = strVoucherName;
            m_arrViews = arrViews;
            m_objTransView = new TransView();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The voucher itself is always item 0, and a pending entry, when added, is item 1;
            // btnSave_Click and cmbDataSet_SelectionChanged rely on these positions.
            cmbDataSet.Items.Add(m_strVoucherName);

            // Masking with 0xff00 keeps only the high byte of the voucher type, so every type
            // sharing that byte matches one EnumTranType value; for example 0x0A05 & 0xff00 gives
            // 0x0A00.
            if ((m_iVoucherType & 0xff00) == (short)EnumTranType.PURCHASE)
            {
                cmbDataSet.Items.Add("Pending purchases");
            }
            else if ((m_iVoucherType & 0xff00) == (short)EnumTranType.SALES)
            {
                cmbDataSet.Items.Add("Pending invoices");
            }

            // Moving the selection from none to item 0 raises the combo's SelectionChanged event.
            cmbDataSet.SelectedIndex = 0;

            // Only an edit, with a view id above zero, loads the stored view; the reply's
            // ReturnData is cast straight to TransView and FillData then overrides the selection
            // made above.
            if (m_iExistingViewId > 0)
            {
                Output objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.GetTransView, new IdNamePair() { ID = m_iExistingViewId, Name = string.Empty }, m_iVoucherType });
                m_objTransView = (TransView)objOutput.ReturnData;
                FillData();
            }          
        }

        /// <summary>
        /// Validates the name and filter, maps the radio groups to codes, fills m_objTransView and
        /// sends it with AddTransView for both new and edited views; the view id is written only
        /// when editing.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Each code stays -1 if no button in its group is checked; the byte casts further down
            // turn -1 into 255.
            int iAuthorized = -1;
            int iChecked = -1;
            int iQCDone = -1;
            int iSummary = -1;
            int iSuspend = -1;
            Output objOutput;
            
            if (txtName.Text.Trim() == string.Empty)
            {
                FMessageBox.Show("Enter View name", "Views", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtName.Focus();
                return;
            }
            if (grdFilter.FilterSource == null)
            {
                FMessageBox.Show("No condition has been defined.", "Views", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Each group maps its three buttons to 0, 1 and 2 in order; FillData reads the same
            // codes back, so both mappings must change together.
            if (rbAuthorized.IsChecked == true)
            {
                iAuthorized = 0;
            }
            else if (rbUnAuthorized.IsChecked == true)
            {
                iAuthorized = 1;
            }
            else if (rbAuthorizedAndUnAuthorized.IsChecked == true)
            {
                iAuthorized = 2;
            }

            if (rbChecked.IsChecked == true)
            {
                iChecked = 0;
            }
            else if (rbUnChecked.IsChecked == true)
            {
                iChecked = 1;
            }
            else if (rbCheckedAndUnChecked.IsChecked == true)
            {
                iChecked = 2;
            }

            if (rbQcDone.IsChecked == true)
            {
                iQCDone = 0;
            }
            else if (rbQcnotDone.IsChecked == true)
            {
                iQCDone = 1;
            }
            else if (rbQcDoneAndQcnotDone.IsChecked == true)
            {
                iQCDone = 2;
            }

            if (rbSuspend.IsChecked == true)
            {
                iSuspend = 0;
            }
            else if (rbNonSuspend.IsChecked == true)
            {
                iSuspend = 1;
            }
            else if (rbSuependNotSuspendAll.IsChecked == true)
            {
                iSuspend = 2;
            }


            // Summary is 1 only when rbSummary is checked; anything else, including neither button
            // checked, is saved as detailed.
            if (rbSummary.IsChecked == true)
            {
                iSummary = 1;
            }
            else
            {
                iSummary = 0;
            }


            _Filter[] arrFilter = grdFilter.FilterSource;
            // A window built with the parameterless constructor has no TransView yet.
            if (m_objTransView == null)
            {
                m_objTransView = new TransView();
            }
            if (m_iExistingViewId > 0)
            {
                m_objTransView.iViewId = m_iExistingViewId;
            }

            m_objTransView.sViewName = txtName.Text.Trim();
            m_objTransView.iVoucherType = m_iVoucherType;
            m_objTransView.iAuthorized = (byte)iAuthorized;
            m_objTransView.iChecked = (byte)iChecked;
            m_objTransView.iSuspend = (byte)iSuspend;
            m_objTransView.iQCDone = (byte)iQCDone;
            m_objTransView.bSummary = (iSummary == 1);

            // Index 0 is the voucher itself with base 0; any other selection is mapped by its
            // text, so these strings must match those added in Window_Loaded.
            if (cmbDataSet.SelectedIndex > 0)
            {
                if (cmbDataSet.SelectedItem.ToString().Trim() == "Pending purchases")
                {
                    m_objTransView.iBaseVoucher = PendingPurchaseBase;
                }
                else
                {
                    m_objTransView.iBaseVoucher = PendingSalesBase;
                }
            }
            else
            {
                m_objTransView.iBaseVoucher = 0;
            }

            m_objTransView.ArrFilter = arrFilter;

            objOutput = GlobalPref.CallServeRequest(new object[] { TransMethods.AddTransView, m_objTransView });

            // ReturnData is read as a message: an empty string means success, any other text is
            // shown as an error and the dialog stays open.
            if (Convert.ToString(objOutput.ReturnData).Length == 0)
            {
                if (m_iExistingViewId > 0)
                {
                    DialogResult = true;
                    Close();
                }
                else
                {
                    // For a new view the success message is shown and the name and controls are
                    // cleared before the closing call below.
                    this.DialogResult = true;
                    MessageBox.Show("View saved successfully", "View", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    txtName.Text = string.Empty;
                    txtName.Focus();
                    ClearData();
                }
            }
            else
            {
                MessageBox.Show(Convert.ToString(objOutput.ReturnData), this.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }

            // Close runs on every path but a failed save; in the edit branch it is reached after
            // the window has already been closed once.
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Compares the typed name with each existing view name, ignoring case, and on a match
        /// warns, clears the box and returns focus to it.
        /// </summary>
        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            int i = 0;
            if (m_arrViews != null)
            {
                for (i = 0; i < m_arrViews.Length; i++)
                {
                    if (m_arrViews[i].Name.ToLower() == txtName.Text.ToLower())
                    {
                        MessageBox.Show("This view name already exists.", "View", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        txtName.Text = string.Empty;
                        txtName.Focus();
                    }
                }
            }
        }

        private void cmbDataSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selection points the grid at the voucher type as its report, rebuilds the field
            // list for the chosen data set and re-applies the starting filter.
            if (cmbDataSet.SelectedItem != null)
            {
                grdFilter.ReportId = (uint)m_iVoucherType;
                grdFilter.VoucherSpecific = true;

                if (cmbDataSet.SelectedIndex == 0)
                {
                    grdFilter.FilterDataSource = LoadVoucherFields(m_iVoucherType);
                }
                else if (cmbDataSet.SelectedIndex == 1)
                {
                    // Index 1 exists only for purchase and sales types; the same high-byte mask as
                    // in Window_Loaded picks which pending base to load.
                    grdFilter.FilterDataSource = LoadVoucherFields((m_iVoucherType & 0xff00) == (short)EnumTranType.PURCHASE ? PendingPurchaseBase : PendingSalesBase);
                }

                grdFilter.FilterSource = m_arrFilter;
                
            }
        }

        /// <summary>
        /// return Voucher fields for property window Filter grid
        /// </summary>
        /// <param name="VType">voucher type</param>
        /// <returns> Iddpair list</returns>
        private IdNamePair[] LoadVoucherFields(int VType)
        {
            // The list for the voucher's own type is cached on the first call; lists for a pending
            // base are built from VType on each call.
            if (m_arrDefualtFields == null || VType != m_iVoucherType)
            {
                // Fields come from the document definition for VType, followed by three fixed
                // non-body fields appended to every list, typed string, numeric and numeric, each
                // with master type 0 and an empty filter.
                CVArrSource objSource = new CVArrSource();
                List<IdNamePair> lstPair = new List<IdNamePair>();
                lstPair.AddRange(objSource.GetDocFieldsForHome(VType));

                lstPair.Add(new IdNamePair(95, "Authorization status", new TranMasterInfo() { IsBodyField = false, DataType = (byte)EnumDataTypes.Str, MasterType = 0, Filter = string.Empty }));
                lstPair.Add(new IdNamePair(116,"Print count", new TranMasterInfo() { IsBodyField = false, DataType = (byte)EnumDataTypes.Numeric, MasterType = 0 , Filter =string.Empty }));
                lstPair.Add(new IdNamePair(166, "Email count", new TranMasterInfo() { IsBodyField = false, DataType = (byte)EnumDataTypes.Numeric, MasterType = 0, Filter = string.Empty }));

                if (VType != m_iVoucherType)
                {
                    return lstPair.ToArray();
                }
                 m_arrDefualtFields = lstPair.ToArray();
            }
            return m_arrDefualtFields;
        }

        /// <summary>
        /// Copies a loaded TransView back into the name box, the radio groups and the data-set
        /// combo using the codes written by btnSave_Click; a code outside 0 to 2, such as 255 from
        /// an unset group, leaves that group untouched.
        /// </summary>
        private void FillData()
        {                    
            txtName.Text = m_objTransView.sViewName;

            byte iAuthorized;
            byte iChecked;
            byte iQCDone;
            byte iSummary;
            byte iSuspend;

            iAuthorized = m_objTransView.iAuthorized;
            iChecked = m_objTransView.iChecked;
            iQCDone = m_objTransView.iQCDone;
            // The summary flag is turned into 0 or 1 so it can share the switch pattern of the
            // other groups.
            iSummary = (byte)(m_objTransView.bSummary ? 1 : 0);
            iSuspend = m_objTransView.iSuspend;


            switch (iAuthorized)
            {
                case 0:
                    rbAuthorized.IsChecked = true;
                    break;
                case 1:
                    rbUnAuthorized.IsChecked = true;
                    break;
                case 2:
                    rbAuthorizedAndUnAuthorized.IsChecked = true;
                    break;
            }

            switch (iChecked)
            {
                case 0:
                    rbChecked.IsChecked = true;
                    break;
                case 1:
                    rbUnChecked.IsChecked = true;
                    break;
                case 2:
                    rbCheckedAndUnChecked.IsChecked = true;
                    break;
            }
            switch (iQCDone)
            {
                case 0:
                    rbQcDone.IsChecked = true;
                    break;
                case 1:
                    rbQcnotDone.IsChecked = true;
                    break;
                case 2:
                    rbQcDoneAndQcnotDone.IsChecked = true;
                    break;
            }

            switch (iSuspend)
            {
                case 0:
                    rbSuspend.IsChecked = true;
                    break;
                case 1:
                    rbNonSuspend.IsChecked = true;
                    break;
                case 2:
                    rbSuependNotSuspendAll.IsChecked = true;
                    break;
            }

            switch (iSummary)
            {
                case 0:
                    rbDetailed.IsChecked = true;
                    break;
                case 1:
                    rbSummary.IsChecked = true;
                    break;
            }
            // Base 0 selects the voucher itself; PendingSalesBase selects the sales entry and any
            // other base the purchase entry, both by label, so the labels must match those added
            // in Window_Loaded.
            if (m_objTransView.iBaseVoucher == 0)
            {
                cmbDataSet.SelectedIndex = 0;
            }
            else if (m_objTransView.iBaseVoucher == PendingSalesBase)
            {
                cmbDataSet.Text = "Pending invoices";
            }
            else
            {
                cmbDataSet.Text = "Pending purchases";
            }
        }

        /// <summary>
        /// Empties the filter grid, gives it back the cached field list of the voucher itself,
        /// selects the first data set and unchecks the authorization, checked and QC groups.
        /// </summary>
        private void ClearData()
        {
            grdFilter.clear();
            grdFilter.FilterDataSource = m_arrDefualtFields; 
            cmbDataSet.SelectedIndex = 0;
            rbAuthorized.IsChecked = false;
            rbAuthorizedAndUnAuthorized.IsChecked = false;
            rbUnAuthorized.IsChecked = false;
            rbChecked.IsChecked = false;
            rbCheckedAndUnChecked.IsChecked = false;
            rbUnChecked.IsChecked = false;
            rbQcDone.IsChecked = false;
            rbQcDoneAndQcnotDone.IsChecked = false;
            rbQcnotDone.IsChecked = false;
           
        }

        private DynamicFilterFields[] GetCompareFields()
        {
            List<DynamicFilterFields> lstFields = new List<DynamicFilterFields>();
            lstFields.Add(new DynamicFilterFields() { FieldHeader = "@Today", FieldName = "@Today", Id = 1, MasterDataType = MasterDataType.Date });
            return lstFields.ToArray();
        }
    }
}
