/*
 * Builds the company-closing dialog and turns the user's choices into a CloseCompanyParam for the
 * caller. The constructor fetches the non-closing tags from the Company service and splits them
 * into a stock list and a financial list. Each tag becomes a checkbox, and each list allows at
 * most eight user-checked tags. On load, the window fills its options from the saved closing
 * details. The OK button copies the choices into CloseCompanyParam and, for a registered
 * organization, confirms the closing with the sync server before setting DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Company.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Conn;
using GlobalPref = Focus.Conn.GlobalPref;
using System.ServiceModel;
using System.Xml.Linq;
using Focus.Organization.DataStructs;

namespace Focus.Company.UI
{
    public partial class wndCompanyClosing : FPopupWindow
    {
        #region "Constructors"

        /// <summary>
        /// Builds the two tag checkbox lists from the company's preferences. Load later overlays
        /// the saved closing settings onto these defaults.
        /// </summary>
        public wndCompanyClosing()
        {
            InitializeComponent();
            // The balance-sheet and profit-and-loss preference values are tag IDs. The matching
            // tag in each list starts checked and locked.
            int iStkId = CurrentData.get().GetPreferenceValue(PreferenceCategories.General, (int)PreferenceTypes.BalanceSheetBasedOn);
            int iFAId = CurrentData.get().GetPreferenceValue(PreferenceCategories.General, (int)PreferenceTypes.ProfitAndLossBasedOn);

            // One service call returns the stock and financial tags together. Each item's Tag is
            // "0" for a stock tag or "1" for a financial tag, and the two filters below split them
            // on that value.
            Output output = Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.wsGetStockAccNonCloseTags, GlobalPref.CompId, iFAId, iStkId, GlobalPref.LanguageId });
            IdNamePair[] arrNonCloseTags = (IdNamePair[])output.ReturnData;
            lstMaster.Children.Clear();

            IdNamePair[] stockList = arrNonCloseTags.Where(p => Convert.ToString(p.Tag) == "0").ToArray();

            for (int i = 0; i < stockList.Length; i++)
            {
                // The same chk field is reused for each row, so after the loop it holds only the
                // last box created. The handlers below are reached through the event sender, not
                // through this field.
                chk = new CheckBox();
                chk.Checked -= new RoutedEventHandler(chk_Checked);
                chk.Unchecked -= new RoutedEventHandler(chk_Unchecked);
                chk.Tag = stockList[i].ID;
                chk.Content = stockList[i].Name;
                // For example, if iStkId is 3, the box whose Tag is 3 is checked and disabled. Its
                // handlers are attached only after IsChecked is set, so this default check never
                // raises chk_Checked and is not counted in lMaster.
                if (iStkId == stockList[i].ID)
                {
                    chk.IsChecked = true;
                    chk.IsEnabled = false;
                }
                else
                {
                    chk.IsChecked = false;
                    chk.IsEnabled = true;
                }
                this.lstMaster.Children.Add(chk);
                // Handlers are attached after the box is added and its initial state is set. From
                // then on, only user or code changes to IsChecked update lMaster.
                chk.Checked += new RoutedEventHandler(chk_Checked);
                chk.Unchecked += new RoutedEventHandler(chk_Unchecked);
            }
            // An empty stock list collapses the whole stock preserve section.
            stockPrerserve.Visibility = stockList.Length == 0 ? Visibility.Collapsed : Visibility.Visible;

            lstFAMaster.Children.Clear();
            // The financial tags follow the same pattern as the stock tags, but use their own
            // checkbox list, handlers and tracking list.
            IdNamePair[] tmpTagsFA = arrNonCloseTags.Where(p => Convert.ToString(p.Tag) == "1").ToArray();
            for (int i = 0; i < tmpTagsFA.Length; i++)
            {
                chkFA = new CheckBox();
                chkFA.Checked -= new RoutedEventHandler(chkFA_Checked);
                chkFA.Unchecked -= new RoutedEventHandler(chkFA_Unchecked);
                chkFA.Tag = tmpTagsFA[i].ID;
                chkFA.Content = tmpTagsFA[i].Name;
                if (iFAId == tmpTagsFA[i].ID)
                {
                    chkFA.IsChecked = true;
                    chkFA.IsEnabled = false;
                }
                else
                {
                    chkFA.IsChecked = false;
                    chkFA.IsEnabled = true;
                }
                this.lstFAMaster.Children.Add(chkFA);
                chkFA.Checked += new RoutedEventHandler(chkFA_Checked);
                chkFA.Unchecked += new RoutedEventHandler(chkFA_Unchecked);
            }
            // An empty financial list collapses the financial preserve section.
            FAPrerserve.Visibility = tmpTagsFA.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion
        /// <summary>
        /// Holds the financial checkbox most recently created by the constructor.
        /// </summary>
        CheckBox chkFA = new CheckBox();

        /// <summary>
        /// Tracks the financial boxes checked through events, which means the user's choices and
        /// tags restored on load. It is used only to enforce the eight-tag limit.
        /// </summary>
        List<CheckBox> lFAMaster = new List<CheckBox>();

        /// <summary>
        /// Also runs when chkFA_Checked rejects a box by unchecking it. That box was never added,
        /// so Remove simply returns false.
        /// </summary>
        private void chkFA_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            lFAMaster.Remove(chk);
        }

        /// <summary>
        /// The check runs before adding, so with 7 boxes tracked the eighth is accepted, making 8.
        /// With 8 tracked, the ninth is refused, shows the message and is unchecked again. The
        /// locked preference tag is not in this list, so it does not count.
        /// </summary>
        private void chkFA_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (lFAMaster.Count > 7)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgMaximum8Tagscanbeselected"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                chk.IsChecked = false;
                return;
            }
            lFAMaster.Add(chk);
        }

        /// <summary>
        /// Holds the stock checkbox most recently created by the constructor.
        /// </summary>
        CheckBox chk = new CheckBox();

        /// <summary>
        /// Tracks stock boxes checked through events. It is used only for the eight-tag limit, in
        /// the same way lFAMaster is used for financial tags.
        /// </summary>
        List<CheckBox> lMaster = new List<CheckBox>();
        private void chk_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            lMaster.Remove(chk);
        }

        /// <summary>
        /// This follows the same rule as chkFA_Checked: a ninth tracked stock box is refused and
        /// unchecked.
        /// </summary>
        private void chk_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (lMaster.Count > 7)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgMaximum8Tagscanbeselected"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                chk.IsChecked = false;
                return;
            }
            lMaster.Add(chk);
        }

        /// <summary>
        /// Filled only by btnOk_Click. It stays null if the dialog is cancelled.
        /// </summary>
        public CloseCompanyParam CloseCompanyParam { get; set; }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Gathers every option into a new CloseCompanyParam. It then sets DialogResult, which
        /// closes the dialog and returns that result to the caller.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.CloseCompanyParam = new CloseCompanyParam();
            this.CloseCompanyParam.LogId = GlobalPref.LogId;
            this.CloseCompanyParam.UserId = GlobalPref.UserId;
            this.CloseCompanyParam.CloingDate = dtpClosingDate.Date;
            // CarryUsingFIFO is taken from the weighted-average checkbox.
            this.CloseCompanyParam.CarryUsingFIFO = Carryforwardstockageonweightedavg.IsChecked.Value;
            this.CloseCompanyParam.Bins = chkCarryforwardStockBINwise.IsChecked.Value;
            this.CloseCompanyParam.Batch = chkCarryforwardthestocksbatchwise.IsChecked.Value;
            // BRS and PDC have no control in this window and are always sent as true.
            this.CloseCompanyParam.BRS = true;
            this.CloseCompanyParam.PDC = true;
            this.CloseCompanyParam.RetireProductWithZeroBalance = RetireProductsWithZeroBalance.IsChecked.Value;
            this.CloseCompanyParam.RetireAcountWithZeroBalance = RetireAccountsWithZeroBalance.IsChecked.Value;
            this.CloseCompanyParam.RetireProduct = RetireProductsthatdonehavetransactioninlastyear.IsChecked.Value;
            this.CloseCompanyParam.RetireAcount = RetireAccountsthatdonehavetransactioninlastyear.IsChecked.Value;
            this.CloseCompanyParam.RetireProductWithZeroBalance = RetireProductsWithZeroBalance.IsChecked.Value;
            this.CloseCompanyParam.RetireAcountWithZeroBalance = RetireAccountsWithZeroBalance.IsChecked.Value;
            this.CloseCompanyParam.CopyNewTransactions = FACopynewtransactionsBelongingtothenewyeartothenewCompany.IsChecked.Value;


            // The preserved tags are read from the visible checked boxes, not from lMaster. So the
            // locked preference tag is included along with the user's choices.
            int[] arrMasterId = lstMaster.Children.OfType<CheckBox>().Where(p => p.IsChecked == true).ToArray().Select(q => Convert.ToInt32(q.Tag)).ToArray();
            this.CloseCompanyParam.PreserveTagsInv = arrMasterId;
            int[] arrMasterFAId = lstFAMaster.Children.OfType<CheckBox>().Where(p => p.IsChecked == true).ToArray().Select(q => Convert.ToInt32(q.Tag)).ToArray();
            this.CloseCompanyParam.PreserveTagsFA = arrMasterFAId;

            this.CloseCompanyParam.OrgRegId = GlobalPref.OrgRegId;
            this.CloseCompanyParam.LocationId = GlobalPref.LocationId;
            this.CloseCompanyParam.CalType = GlobalPref.CalenderType;


            int iServerSyncId = 0;
            // The sync check runs only when the application-level OrgRegID is positive. Otherwise,
            // the dialog is accepted directly and the sync ID stays 0.
            if ((int)Application.Current.Properties["OrgRegID"] > 0)
                DialogResult = CheckSyncBeforeClosing(ref iServerSyncId);
            else
                DialogResult = true;
            // Runs after DialogResult is set. The caller still reads this value once the dialog
            // returns.
            this.CloseCompanyParam.ServerPullSyncId = iServerSyncId;
        }


        /// <summary>
        /// Check whether the closing is garanteed in the latest sync else do not allow.
        /// </summary>
        private bool CheckSyncBeforeClosing(ref int iNewServerSyncId)
        {
            // Returns true when closing may go ahead and false when it must be blocked. Any
            // exception, including a failed service call, returns false and so blocks the closing.
            try
            {
                if (GlobalPref.OrgRegId <= 0)
                    return true;

                bool IsLatestDtls = false;

                ServSetting objServerDetails = null;

                objServerDetails = new ServerSetting.UI.ServerSettingDetails().GetServerSettingDtls();

                string Url = string.Format("{2}://{0}/{1}/Organization.svc/wsHttpOrganization", objServerDetails.Organization.ServerName, objServerDetails.Organization.VirtualDirectory, objServerDetails.Organization.Binding);

                Output output = global::Focus.Conn.Connection.CallServeRequest(ServiceType.OrgGroup,
                         new object[] { OrganizationMethods.wsCheckUserLicenseRegDtls, Url, GlobalPref.OrgRegId, GlobalPref.CompId, GlobalPref.LocationId });
                // If no registration comes back, there is nothing to check against, and closing is
                // allowed.
                SyncOrgRegistration objRegistration = output.ReturnData != null ? (SyncOrgRegistration)output.ReturnData : null;
                if (objRegistration == null)
                {
                    return true;
                }

                // If the server's registration ID matches the local OrgRegId, the details are
                // treated as current, and no sync server update is needed.
                if (objRegistration.OrgRegistrationId == GlobalPref.OrgRegId)
                {
                    IsLatestDtls = true;
                }

                if (IsLatestDtls)
                    return true;

                // For a mismatched registration, the import schedule decides the next step. Only a
                // positive recurrence SyncId leads to the closing update on the server.
                output = global::Focus.Conn.Connection.CallServeRequest(ServiceType.Synchronization,
                                                                    new object[] { SynchronizationMethods.GetImpSchedule });
                if ((output.ReturnData != null ? (Focus.Synchronization.DataStructs.ScheduleImport)output.ReturnData : null).objRecurrence.SyncId > 0)
                {
                    // The target is the registered server's MasterServices endpoint, built from
                    // the registration's binding, server name and virtual directory.
                    string DestinationURL = string.Format("{0}://{1}/{2}/MasterServices.svc/wsHttpMasterServices", objRegistration.Binding, objRegistration.ServerName, objRegistration.VirtualDirectory);
                    // This is one more than the company ID. For example, CompId 5 sends 6.
                    int MaxLocId = GlobalPref.CompId + 1;

                    output = global::Focus.Conn.Connection.CallServeRequest(ServiceType.Synchronization,
                                                                    new object[] { SynchronizationMethods.UpdateClosing, DestinationURL, Convert.ToInt32(objRegistration.CompanyId), MaxLocId, GlobalPref.LocationId });

                    // A positive return value is the new server pull sync ID, and it comes back to
                    // btnOk_Click through the ref parameter. A zero or negative value blocks the
                    // closing and shows the message.
                    iNewServerSyncId = output != null ? Convert.ToInt32(output.ReturnData) : 0;
                    if (iNewServerSyncId <= 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSyncServerNotClosed"), "Closing", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                // This is also reached when the schedule has no positive SyncId, so closing is
                // allowed without a server update.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Runs after the constructor has built the tag lists, so restored tag IDs can be matched
        /// against existing checkboxes.
        /// </summary>
        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CompanyClose objCmn = new CompanyClose();

            // Language IDs 1 and 2 switch the whole window to right-to-left layout.
            if (GlobalPref.LanguageId == 1 || GlobalPref.LanguageId == 2)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            // The window is sized from the two group boxes' rendered sizes, plus fixed margins of
            // 100 and 20.
            this.Height = grp.ActualHeight + 100;
            this.Width = grp.ActualWidth + grp1.ActualWidth + 20;

            int iStkAct = CurrentData.get().GetPreferenceValue(PreferenceCategories.Stock, (int)PreferenceTypes.StockAccounting);
            // The batch-wise option defaults to checked when stock accounting is batch-based.
            // Saved details applied below can override this.
            this.chkCarryforwardthestocksbatchwise.IsChecked = (iStkAct == (int)StkAccting.Batch) ? true : false;

            Output op = Connection.CallServeRequest(ServiceType.Company, new object[] { CompanyMethods.wsGetCloseCompanyDetails, objCmn, GlobalPref.CompId });
            CompanyClose objCompanyClosereturn = (CompanyClose)op.ReturnData;
            // Saved settings are applied only when details come back and the reply message is
            // empty. Otherwise, the constructor and preference defaults remain.
            if (objCompanyClosereturn != null && op.Message.Length == 0)
            {
                this.dtpClosingDate.Date = objCompanyClosereturn.iClosingDate;
                if (objCompanyClosereturn.bCFrwStockAgeOnWtAvg == true)
                {
                    Carryforwardstockageonweightedavg.IsChecked = true;
                }
                else if (objCompanyClosereturn.bCFrwStockAgeOnWtAvg == false)
                {
                    Carryforwardstockageonweightedavg.IsChecked = false;
                }
                if (objCompanyClosereturn.bCFrwStockByBatch == true)
                {
                    this.chkCarryforwardthestocksbatchwise.IsChecked = true;
                }
                else if (objCompanyClosereturn.bCFrwStockByBatch == false)
                {
                    this.chkCarryforwardthestocksbatchwise.IsChecked = false;
                }
                if (objCompanyClosereturn.bCFrwStockByBin == true)
                {
                    this.chkCarryforwardStockBINwise.IsChecked = true;
                }
                else if (objCompanyClosereturn.bCFrwStockByBin == false)
                {
                    this.chkCarryforwardStockBINwise.IsChecked = false;
                }
                // The zero-balance retire options are assigned directly from the saved values,
                // unlike the other options.
                this.RetireProductsWithZeroBalance.IsChecked = objCompanyClosereturn.RetireProdWithZero;
                this.RetireAccountsWithZeroBalance.IsChecked = objCompanyClosereturn.RetireAccWithZero;
                if (objCompanyClosereturn.bRetireProdNotInTrans == true)
                {
                    this.RetireProductsthatdonehavetransactioninlastyear.IsChecked = true;
                }
                else if (objCompanyClosereturn.bRetireProdNotInTrans == false)
                {
                    this.RetireProductsthatdonehavetransactioninlastyear.IsChecked = false;
                }
                if (objCompanyClosereturn.bRetireActNotInTrans == true)
                {
                    this.RetireAccountsthatdonehavetransactioninlastyear.IsChecked = true;
                }
                else if (objCompanyClosereturn.bRetireActNotInTrans == false)
                {
                    this.RetireAccountsthatdonehavetransactioninlastyear.IsChecked = false;
                }
                if (objCompanyClosereturn.bCopyNewTransBelongsToNextyear == true)
                {
                    this.FACopynewtransactionsBelongingtothenewyeartothenewCompany.IsChecked = true;
                }
                else if (objCompanyClosereturn.bCopyNewTransBelongsToNextyear == false)
                {
                    this.FACopynewtransactionsBelongingtothenewyeartothenewCompany.IsChecked = false;
                }

                // The restored tags, the OK/message toggle, and the resizing all sit in this
                // block. Stock tags are restored only when the stock tag array is non-null.
                {

                    this.Height = grp.ActualHeight + 100;
                    this.Width = grp.ActualWidth + grp1.ActualWidth + 20;
                    if (objCompanyClosereturn.arrStockMatserTypeId != null && this.lstMaster.Children.Count > 0)
                    {
                        for (int i = 0; i < objCompanyClosereturn.arrStockMatserTypeId.Length; i++)
                        {
                            // A saved tag ID with no matching box is skipped. Checking a box
                            // raises chk_Checked, so restored tags count toward the eight-tag
                            // limit and can trigger its message.
                            CheckBox prevChk = this.lstMaster.Children.OfType<CheckBox>().Where(p => Convert.ToInt32(p.Tag) == objCompanyClosereturn.arrStockMatserTypeId[i]).FirstOrDefault();
                            if (prevChk != null)
                                prevChk.IsChecked = true;
                        }
                    }
                    if (objCompanyClosereturn.arrFinMatserTypeId != null)
                    {
                        if (this.lstFAMaster.Children.Count > 0)
                        {
                            for (int i = 0; i < objCompanyClosereturn.arrFinMatserTypeId.Length; i++)
                            {
                                CheckBox prevChk = this.lstFAMaster.Children.OfType<CheckBox>().Where(p => Convert.ToInt32(p.Tag) == objCompanyClosereturn.arrFinMatserTypeId[i]).FirstOrDefault();
                                if (prevChk != null)
                                    prevChk.IsChecked = true;
                            }
                        }
                    }
                    // With no saved close ID and no closing date, the OK button stays available.
                    // When both are set, OK is hidden and the message is shown. If only one is
                    // set, neither control is changed.
                    if (objCompanyClosereturn.iCloseCompanyId == 0 && objCompanyClosereturn.iClosingDate == 0)
                    {
                        this.btnOk.Visibility = Visibility.Visible;
                    }
                    else if ((objCompanyClosereturn.iCloseCompanyId != 0 && objCompanyClosereturn.iClosingDate != 0))
                    {
                        this.btnOk.Visibility = Visibility.Collapsed;
                        this.tbMessage.Visibility = Visibility.Visible;
                    }

                }
            }
        }
    }
}
