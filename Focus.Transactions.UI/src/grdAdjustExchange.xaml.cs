/*
 * Builds a tab page for posting exchange adjustments and wires it up once, on first load. It
 * creates an account tree, a checkbox list of account types, pickers for voucher type and gain and
 * loss accounts, and a grid that pairs a master type with a master. On OK it checks the three
 * pickers, collects the filled grid rows and packs every setting into a positional array for
 * GlobalPref.CallServeRequest. It then reports any returned document numbers and clears the
 * selections. Cancel removes the tab that hosts this grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using FControls;

using Focus.Common.DataStructs;
using Focus.Common;
using Focus.TranSettings.DataStructs;
using Focus.Masters.UI;
using System.Windows.Controls.Primitives;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for grdAdjustExchange.xaml
    /// </summary>
    public partial class grdAdjustExchange : Grid
    {
        #region Instance Variables
        /// <summary>
        /// Created in Grid_Loaded. btnOK_Click reads its SelectedMasters, and Clear deselects every
        /// entry.
        /// </summary>
        private ucMasterHome m_trAccount;
        bool m_bLoaded=false;
        #endregion

        #region Constructor
        public grdAdjustExchange()
        {
            InitializeComponent();
        }
        #endregion

        void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the element is re-attached, so returning here stops a
            // second tree and a duplicate set of checkboxes from being added.
            if (m_bLoaded) return;

            m_bLoaded = true;

            m_trAccount = new ucMasterHome();

            m_trAccount.IsReportView = true;
            m_trAccount.ShowSelectTree = Visibility.Collapsed;
            m_trAccount.ShowSelectView = Visibility.Collapsed;
            m_trAccount.ShowBookmarks = Visibility.Collapsed;
            m_trAccount.VisibleSelectAllButtons = true;
            m_trAccount.MasterTypeId = (int)global::Focus.Common.DataStructs.MasterType.Account;
            m_trAccount.VerticalAlignment = VerticalAlignment.Stretch;
            m_trAccount.HorizontalAlignment = HorizontalAlignment.Stretch;

            // Row 1, column 1 of grdAccounts.
            Grid.SetRow(m_trAccount, 1);
            Grid.SetColumn(m_trAccount, 1);

            grdAccounts.Children.Add(m_trAccount);

            System.Windows.Controls.CheckBox _objCheckBox = null;   
            _objCheckBox = new System.Windows.Controls.CheckBox();
            _objCheckBox.Checked +=new RoutedEventHandler(chk_Checked);
            // Tags 99 and 100 lie outside the 1–34 range used for the AccountTypes entries below,
            // so the handlers can tell these two entries apart.
            _objCheckBox.Tag = 99;
            _objCheckBox.Unchecked +=new RoutedEventHandler(chk_Unchecked);
            _objCheckBox.Content = GlobalPref.GetResourceValueResx("lblPnLAccs");
            lstAccountTypes.Items.Add(_objCheckBox);    

            _objCheckBox = new System.Windows.Controls.CheckBox();
            _objCheckBox.Checked += new RoutedEventHandler(chk_Checked);
            _objCheckBox.Tag = 100;
            _objCheckBox.Unchecked += new RoutedEventHandler(chk_Unchecked);
            _objCheckBox.Content = GlobalPref.GetResourceValueResx("lblBSAccs");
            lstAccountTypes.Items.Add(_objCheckBox);

            // Adds one checkbox per AccountTypes value from 1 to 34, labelled by Description().
            // Its Tag holds the numeric value.
            for (int i = 1; i <= 34; i++)
            {
                _objCheckBox = new System.Windows.Controls.CheckBox();   
                _objCheckBox.Checked +=new RoutedEventHandler(chk_Checked);
                _objCheckBox.Tag = i;
                _objCheckBox.Unchecked +=new RoutedEventHandler(chk_Unchecked);
                _objCheckBox.Content = ((AccountTypes)i).Description();
                lstAccountTypes.Items.Add(_objCheckBox);    
            }

            // Voucher Type
            optVoucherType.TableView = "cCore_Vouchers_" + FConvert.GetYearId(GlobalPref.iCompId);
            optVoucherType.DisplayColumn = "sName";
            optVoucherType.PrimaryColumn = "iVoucherType";
            // Masking with 0xff00 drops the low byte, so 0x0A05 and 0x0A07 both compare as 0x0A00.
            // This keeps only voucher types whose high byte matches Journal.
            optVoucherType.Filter = string.Format("(iVoucherType&0xff00) = {0}", (int)VoucherTypeId.Journal);
            optVoucherType.SelectedID = (int)VoucherTypeId.Journal;

            // Gain Account
            int id = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Accounting, (int)AccountingPreferences.sForexGainAccount);
            optGainAccount.SelectedID = id;

            // Loss Account
            id = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Accounting, (int)AccountingPreferences.sForexLossAccount);
            optLossAccount.SelectedID = id;

            // Requires GlobalPref.Masters to hold an entry whose ID equals FATag; otherwise the
            // [0] index throws.
            chkPostByTag.Content = GlobalPref.GetResourceValueResx("lblPostBy") + " " + GlobalPref.Masters.Where(p => p.ID == GlobalPref.Pref.FATag).ToArray()[0].Name;

            // Column 0 lists master types from cCore_MasterDef with an id above 2. btnOK_Click
            // reads it as the ID of each pair.
            GridColumnDetails grdColumnOptions = new GridColumnDetails();
            grdColumnOptions.Name = "colTag";
            grdColumnOptions.HeaderText = "Tag";
            grdColumnOptions.ColumnType = GridColumnType.CellList;
            grdColumnOptions.DataType = ColumnDataType.Other;
            grdColumnOptions.OptType = OptionControlType.MasterType;
            grdColumnOptions.TableView = "cCore_MasterDef";
            grdColumnOptions.DisplayColumn = "sMasterName";
            grdColumnOptions.PrimaryColumn = "iMasterTypeId";
            grdColumnOptions.Filter = "iMasterTypeId > 2";
            grdColumnOptions.Width = 200;
            grdTags.AddColumnToGrid(grdColumnOptions);

            // Column 1 lists masters of the type chosen in column 0 of the same row. The handlers
            // below set that type.
            grdColumnOptions = new GridColumnDetails();
            grdColumnOptions.Name = "colId";
            grdColumnOptions.HeaderText = GlobalPref.GetResourceValueResx("Master");
            grdColumnOptions.ColumnType = GridColumnType.CellList;
            grdColumnOptions.DataType = ColumnDataType.Other;
            grdColumnOptions.OptType = OptionControlType.Master;
            grdColumnOptions.Width = 200;
            grdTags.AddColumnToGrid(grdColumnOptions);
            grdTags.CellEnter += new FGrid.CellEnterEventHandler(grdTags_CellEnter);
            grdTags.CellLeave += new FGrid.CellLeaveEventHandler(grdTags_CellLeave);

            //set the row height of the grid
            grdTags.RowHeight = 20;
            grdTags.RowHeaderVisible = true;
            grdTags.ShowSerialNumber = true;
            grdTags.CellSelection = true;
            // Six rows are offered for master type and master pairs.
            grdTags.GridRows = 6;
            grdTags.DataBind();
        }

        /// <summary>
        /// When column 1 is entered, its editing control gets the master type from column 0 of that
        /// row, so the list shows only masters of that type.
        /// </summary>
        void grdTags_CellEnter(object sender, FGrid.CellEnterEventArgs e)
        {
            if (e.ColumnIndex == 1)
            {
                int masterTypeId = grdTags.GetValue(e.RowIndex, 0 );
                FControls.FOptionControl FOptionControl = e.Control as FControls.FOptionControl;
                FOptionControl.MasterTypeId = masterTypeId;
            }
        }

        /// <summary>
        /// Runs on leaving any cell, including in column 0, so column 1 follows the type just
        /// chosen on that row.
        /// </summary>
        void grdTags_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            int masterTypeId = grdTags.GetValue(e.RowIndex, 0 );
            grdTags.Columns[1].MasterTypeId = masterTypeId;
        }

        private void chk_Unchecked(object sender, RoutedEventArgs e)
        {
            // Tags range from 1 to 100, so Convert.ToByte cannot overflow.
            byte i = Convert.ToByte((sender as System.Windows.Controls.CheckBox).Tag);

            if (i != 99)
            {
            }
        }

        private void chk_Checked(object sender, RoutedEventArgs e)
        {
            byte i = Convert.ToByte((sender as System.Windows.Controls.CheckBox).Tag);

            if (i != 99)
            {
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // ValidData shows its own message and moves focus, so nothing more is needed here.
            if (!ValidData())
                return;

            List<IdNamePair> _Master = new List<IdNamePair>();

            // Each row holds FGrid.OptionData cells. Column 0 gives the master type and column 1
            // the master.
            object[][] _objData = grdTags.ArrayDataSource;

            if (_objData != null)
                for (int i = 0; i < _objData.Length; i++)
                {
                    IdNamePair _idNamePair = new IdNamePair();

                    _idNamePair.ID = Convert.ToInt32((_objData[i][0] as FGrid.OptionData).objPrimaryMember);
                    _idNamePair.Tag = Convert.ToInt32((_objData[i][1] as FGrid.OptionData).objPrimaryMember);

                    // Rows missing either value are skipped. For example, type 5 with master 0 is
                    // dropped.
                    if (_idNamePair.ID > 0 && Convert.ToInt32(_idNamePair.Tag) > 0)
                        _Master.Add(_idNamePair);
                }

            // Each value's position is fixed by the index comments, so inserting an entry shifts
            // every later index.
            object[] _args = new object[]{
                    //object[0]
                    TransMethods.AdjustPayment,
                    //object[1]
                    dtpDate.Date,
                    //object[2]
                    GlobalPref.DefaultCurrency.CurrencyId,
                    //object[3]
                    optVoucherType.SelectedID,
                    //object[4]
                    m_trAccount.SelectedMasters,
                    //object[5]
                    chkPostByTag.IsChecked,
                    //object[6]
                    optGainAccount.SelectedID,
                    //object[7]
                    optLossAccount.SelectedID,
                    //object[8]
                    _Master.ToArray(),
                    //object[9]
                    GlobalPref.LogId,
                    //object[10]
                    chkReverse.IsChecked,
                    //object[11]
                    ((Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Exchange, (int)ExchangePreferences.bMultiCurrency) == 1) ? true: false)
                };

            Output _output = GlobalPref.CallServeRequest(_args);

            if (_output.ReturnData != null)
            {
                // A single "--" entry means nothing was posted. Any other entries are document
                // numbers.
                string[] _arrDocNos = _output.ReturnData as string[];

                if (_arrDocNos.Length > 0)
                {
                    if (_arrDocNos.Length == 1 && _arrDocNos[0] == "--")
                        FControls.FMessageBox.Show("No data found to post.", "Focus9", MessageBoxButton.OK, MessageBoxImage.Information);
                    else
                    {
                        // The numbers are joined into one comma-separated string for the message.
                        string _sDocNo = FConvert.ArrayToCommaSeparated(_arrDocNos);
                        FControls.FMessageBox.Show(string.Format("Voucher(s) posted with following document numbers : {0}", _sDocNo), "Focus9", MessageBoxButton.OK);
                    }
                }
            }
            // Runs after every validated request, whether or not numbers came back. Clear leaves
            // the grid, date, voucher type and accounts as they are.
            this.Clear();
        }

        private void Clear()
        {
            chkPostByTag.IsChecked = false;
            chkReverse.IsChecked = false;
            m_trAccount.SelectAllMasters(false);

            // Every item in lstAccountTypes was added as a CheckBox in Grid_Loaded, so the cast
            // holds.
            for (int i = 0; i < lstAccountTypes.Items.Count; i++)
                (lstAccountTypes.Items[i] as System.Windows.Controls.CheckBox).IsChecked = false;  
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Assumes this grid sits directly in an FMDITabItem whose parent is an FMDITab.
            // Removing that tab item closes the page.
            FControls.FMDITabItem tabItem = (FControls.FMDITabItem)this.Parent;
            ((FControls.FMDITab)tabItem.Parent).RemoveTabItem(tabItem);
        }

        /// <summary>
        /// Checks the gain account, then the loss account, then the voucher type. An id of zero or
        /// below counts as no selection. The first failure shows its message, moves focus to that
        /// picker and returns false.
        /// </summary>
        private bool ValidData()
        {
            if (optGainAccount.SelectedID <= 0)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectTheForexGainAccountToProceed"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                optGainAccount.Focus();
                return false;
            }
            if (optLossAccount.SelectedID <= 0)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectTheForexLossAccountToProceed"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                optLossAccount.Focus();
                return false;
            }
            if (optVoucherType.SelectedID <= 0)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSelectTheVoucherTypeToProceed"), "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                optVoucherType.Focus();
                return false;
            }
            return true;
        }
    }
}
