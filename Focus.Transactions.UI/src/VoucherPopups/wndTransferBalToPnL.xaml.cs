/*
 * Posts a journal entry through the transaction service that transfers balances into the profit &
 * loss account. On first load the window checks that a profit & loss account is set in preferences
 * and narrows the document type picker. It then builds one checkbox per ledger from the master
 * service, with the profit & loss ledger ticked and locked. The checkbox handlers keep lFAMaster
 * matching the ticked ledgers, capped at eight. OK sends those ids with the closing date, document
 * type and log id, reports the outcome and closes the window.
 */
namespace Focus.Transactions.UI.VoucherPopups
{
    using Focus.Common.DataStructs;
    using Focus.Conn;
    using Focus.TranSettings.DataStructs;
    using Focus.Transactions.DataStructs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class wndTransferBalToPnL : FControls.FPopupWindow
    {
        /// <summary>
        /// Guards Window_Loaded against a second run, which would add another set of checkboxes and
        /// put the profit &amp; loss id into lFAMaster twice.
        /// </summary>
        private bool m_bLoaded;
        /// <summary>
        /// Ids of the ticked ledgers in the order they were ticked. The profit &amp; loss id goes
        /// in first at load and stays, since its checkbox is disabled.
        /// </summary>
        private List<int> lFAMaster;

        public wndTransferBalToPnL()
        {
            this.InitializeComponent();
            this.m_bLoaded = false;
            this.lFAMaster = new List<int>();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Output lOutput = Connection.CallServeRequest(ServiceType.Transaction,
                       new object[] { TransMethods.TransferBal2PL, this.lFAMaster.ToArray(),
                                        dtClosingDate.Date,
                                        optDocType.SelectedID,
                                        Convert.ToInt32(Application.Current.Properties["LogId"])});

            // A null ReturnData is treated as a failed post with no detail and is shown as the
            // generic error.
            if (lOutput.ReturnData == null)
            {
                FControls.FMessageBox.Show("Journal entry could not be posted. Please refer log.", "Focus9",
                                MessageBoxButton.OK, MessageBoxImage.Error);

                this.Close();
                return;
            }
            VoucherPostStatus lReturn = (VoucherPostStatus)lOutput.ReturnData;
            // Outcomes are tested in this order: posted, then HeaderId -3 for nothing to post,
            // then the first server message if there is one, else the generic error.
            if (lReturn.Posted)
                FControls.FMessageBox.Show("Journal entry has been posted with document no. " + lReturn.VoucherNo + ".", "Focus9");
            else if (lReturn.HeaderId == -3)
                FControls.FMessageBox.Show("No balances found to post.",
                        "Focus9", MessageBoxButton.OK, MessageBoxImage.Information);
            else if (lReturn.Messages != null && lReturn.Messages.Length > 0)
                FControls.FMessageBox.Show("Journal entry could not be posted. " + lReturn.Messages[0],
                        "Focus9", MessageBoxButton.OK, MessageBoxImage.Error);
            else
                FControls.FMessageBox.Show("Journal entry could not be posted. Please refer log.", "Focus9",
                        MessageBoxButton.OK, MessageBoxImage.Error);

            // The window closes after every outcome, so each OK click posts at most once.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            if (this.m_bLoaded)
            {
                return;
            }
            this.m_bLoaded = true;

            // A value of zero or less means no profit & loss account is set. The window closes
            // before anything is built.
            if (CurrentData.Get().GetPreferenceValue(PreferenceCategories.TranVouchers, 13) <= 0)
            {
                FControls.FMessageBox.Show("Select Profit & Loss account in Transaction settings to use this feature.", "Focus9",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                this.Close();
                return;
            }

            this.optDocType.TableView = FConvert.GetVoucherTable(Convert.ToInt32(Application.Current.Properties["CompId"]),
                                                                    Convert.ToInt32(Application.Current.Properties["LanguageId"]));

            // Masks iVoucherType down to its high byte and keeps only types equal to 8704, and the
            // same number is preselected below.
            this.optDocType.Filter = string.Format("(iVoucherType & 0xff00) = {0}", 8704);

            this.optDocType.SelectedID = 8704;

            int lReturn = CurrentData.Get().GetPreferenceValue(PreferenceCategories.General, 1);
            int lPnLId = CurrentData.Get().GetPreferenceValue(PreferenceCategories.TranVouchers, 13);

            // Of the ledgers returned, only pairs whose Tag converts to the string "1" are kept.
            var lFA = ((IdNamePair[])Connection.CallServeRequest(ServiceType.Master,
                                new object[] { CompanyMethods.RePublishShortLedgers, CurrentData.Get().CompanyId, 
                lPnLId, lReturn, CurrentData.Get().LanguageId }).ReturnData).Where(p => Convert.ToString(p.Tag) == "1").ToArray();

            for (int i = 0; i < lFA.Length; i++)
            {
                CheckBox lChk = new CheckBox();
                lChk.Checked -= chkFA_Checked;
                lChk.Unchecked -= chkFA_Unchecked;
                lChk.Tag = lFA[i].ID;
                lChk.Content = lFA[i].Name;
                // The profit & loss ledger is ticked and disabled so the user cannot drop it from
                // the transfer.
                if (lPnLId == lFA[i].ID)
                {
                    lChk.IsChecked = true;
                    lChk.IsEnabled = false;
                    this.lFAMaster.Add(lPnLId);
                }
                else
                {
                    lChk.IsChecked = false;
                    lChk.IsEnabled = true;
                }
                this.lstPanel.Children.Add(lChk);
                // Handlers are attached only after IsChecked is set, so the initial tick of the
                // profit & loss box does not run chkFA_Checked and add its id a second time.
                lChk.Checked += chkFA_Checked;
                lChk.Unchecked += chkFA_Unchecked;
            }
        }

        private void chkFA_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox lChk = sender as CheckBox;

            // Count includes the locked profit & loss id. For example, profit & loss plus seven
            // others gives a Count of 8, which is greater than 7, so the next tick is refused.
            if (this.lFAMaster.Count > 7)
            {
                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgMaximum8Tagscanbeselected"), this.Title, MessageBoxButton.OK, MessageBoxImage.Stop);
                // Clearing the box raises chkFA_Unchecked, whose Remove finds no such id and
                // leaves the list unchanged.
                lChk.IsChecked = false;
                return;
            }
            this.lFAMaster.Add((int)lChk.Tag);
        }

        private void chkFA_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox lChk = sender as CheckBox;

            // A box can only be ticked again after being unticked, and unticking removes its id,
            // so the list never holds the same id twice.
            this.lFAMaster.Remove((int)lChk.Tag);
        }
    }
}
