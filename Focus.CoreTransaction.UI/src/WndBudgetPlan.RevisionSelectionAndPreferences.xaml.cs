/*
 * Loads a saved budget revision into the budget planning grid, rolls account group totals up from
 * their child rows, and shows the resulting net profit or loss. Choosing a revision reads its
 * year, report type, tag and active flag from objBudgetPlan.BRevision and asks the server for its
 * rows. It then recomputes the top group rows with UpdateAccountGroupBudget and the other roll-up
 * helpers, copies split data into lstBudgetSplitDetails and calls BindBudgetDetails. The group ids
 * that decide which rows are fetched and summed come from BudgetPreferenceSetting, so it must run
 * before a revision is chosen. Each event-facing method catches exceptions and shows their message
 * in the footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Focus.Common;
using Focus.Common.DataStructs;

using Focus.CoreTransaction;
using Focus.CoreTransaction.DataStructs;

using Focus.TranSettings;
using Focus.TranSettings.DataStructs;

using Focus.Conn;

using FControls;
using FocusWpfControls;
using Focus.Pos.BusinessObjects;
using Focus.RD.DataStructs;
using Focus.RD.UI;
using System.Windows.Markup;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlan : Grid
    {
        /// <summary>
        /// Fills the form from the revision chosen in cmbRevision and locks the report and year
        /// combos while a revision is shown, or unlocks them when no revision is chosen.
        /// </summary>
        void RevisionSelectionChanged()
        {
            try
            {
                // Cleared first so the active box stays unchecked when no revision is chosen or a
                // lookup below throws.
                chkActive.IsChecked = false;

                // A revision value of 0 or less means no saved revision, which only re-enables the
                // combos in the else branch.
                if (Convert.ToInt32(cmbRevision.SelectedValue) > 0)
                {
                    // First throws if the chosen id is absent from BRevision; the catch below
                    // shows that message.
                    cmbYear.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Year);
                    // A year combo value of 0 sends GlobalPref.AccountingDate unchanged; any other
                    // value sends that date moved forward one year through Date.Add.
                    int iSelectedYear = (Convert.ToInt16(cmbYear.SelectedValue) == 0) ? GlobalPref.AccountingDate : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year).Value;
                    // The handler is detached so setting the report from the revision does not run
                    // cmbReport_SelectionChanged in the middle of loading; it is reattached after
                    // the active flag is set.
                    cmbReport.SelectionChanged -= cmbReport_SelectionChanged;
                    cmbReport.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Report);
                    optBudgetTag.SelectedID = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().BudgetTagId);
                    chkActive.IsChecked = Convert.ToBoolean(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Active);
                    cmbReport.SelectionChanged += cmbReport_SelectionChanged;

                    Output objOutput = new Output();
                    // Slots 0 and 1 carry the income and expense group ids and slots 2 and 3 carry
                    // the assets and liability ids; the pair not used by the current report stays
                    // 0.
                    Int32[] iMasterId = new Int32[4];

                    // Report value 0 selects income and expense. Any other value selects assets
                    // and liability, and the same value is sent to the server as a bool, where 0
                    // becomes false.
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                    {
                        // With neither group configured there is nothing to fetch, so this returns
                        // after the message and leaves the combos enabled or disabled as they
                        // were.
                        if (iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString());
                            return;
                        }
                        objBudgetPlanningDetails = null;

                        iMasterId[0] = iIncomeGroupId;//Income
                        iMasterId[1] = iExpenseGroupId;//Expense

                        // A tag id of -1, meaning no tag is selected, is sent as 0.
                        objOutput = (Output)Connection.CallServeRequest(ServiceType.CoreTransactionsMethod, new object[]
                        {
                            CoreTransactionsMethods.GetRevisionData,
                            Convert.ToInt32(cmbRevision.SelectedValue),
                            Convert.ToBoolean(cmbReport.SelectedValue),
                            iMasterId,
                            iSelectedYear,
                            optBudgetTag.SelectedID==-1?0:optBudgetTag.SelectedID
                        });
                        objBudgetPlanningDetails = ((List<BudgetPlanningDetails>)objOutput.ReturnData).ToArray();

                        // Each configured group's own row must be in the returned rows, or First
                        // throws; its Value is rebuilt from its children and the yearly columns
                        // come from the matching helpers.
                        if (iIncomeGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().Value = UpdateAccountGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iIncomeGroupId);

                        }
                        if (iExpenseGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().Value = UpdateAccountGroupBudget(iExpenseGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iExpenseGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iExpenseGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iExpenseGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iExpenseGroupId);
                        }
                    }
                    else
                    {
                        if (iAssetsGroupId <= 0 && iLiabilityGroupId <= 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_AssetsAndLiability").ToString());
                            return;
                        }
                        iMasterId[2] = iAssetsGroupId;//Assets
                        iMasterId[3] = iLiabilityGroupId;//Liabiity

                        objOutput = (Output)Connection.CallServeRequest(ServiceType.CoreTransactionsMethod, new object[]
                        {
                            CoreTransactionsMethods.GetRevisionData,
                            Convert.ToInt32(cmbRevision.SelectedValue),
                            Convert.ToBoolean(cmbReport.SelectedValue),
                            iMasterId,
                            Convert.ToInt32(iSelectedYear),
                            optBudgetTag.SelectedID==-1?0:optBudgetTag.SelectedID
                        });
                        objBudgetPlanningDetails = ((List<BudgetPlanningDetails>)objOutput.ReturnData).ToArray();

                        if (iAssetsGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().Value = UpdateAccountGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iAssetsGroupId);
                        }
                        if (iLiabilityGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().Value = UpdateAccountGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iLiabilityGroupId);
                        }

                    }
                    // Rebuilt from scratch with one split entry per returned row, in the same
                    // order.
                    lstBudgetSplitDetails = new List<BudgetSplitDetails>();
                    for (int i = 0; i < objBudgetPlanningDetails.Length; i++)
                    {
                        BudgetSplitDetails objBudgetSplit = new BudgetSplitDetails();
                        objBudgetSplit.MasterId = objBudgetPlanningDetails[i].MasterId;
                        objBudgetSplit.BudgetDate = objBudgetPlanningDetails[i].BudgetDate;
                        objBudgetSplit.SplitValue = objBudgetPlanningDetails[i].SplitValue;
                        lstBudgetSplitDetails.Add(objBudgetSplit);
                    }
                    BindBudgetDetails();
                    // Locked because the year and report now come from the loaded revision.
                    cmbReport.IsEnabled = false;
                    cmbYear.IsEnabled = false;
                }
                else
                {
                    cmbReport.IsEnabled = true;
                    cmbYear.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        #region Other Info...

        /// <summary>
        /// Deletes the selected budget plan on the server after a yes/no confirmation, then clears
        /// the form.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // -1 means no plan is selected, so the click does nothing.
                if (optBudgetPlan.SelectedID != -1)
                {
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDelete_Budget").ToString(), "Information", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        Output objOutput = new Output();
                        objOutput = (Output)Connection.CallServeRequest(ServiceType.CoreTransactionsMethod, new object[]
                        {
                            CoreTransactionsMethods.DeleteBudget,optBudgetPlan.SelectedID
                        });
                        // The form is cleared only when the server reports success; a false result
                        // leaves everything on screen.
                        if ((bool)objOutput.ReturnData)
                        {
                            btnClear_Click(sender, e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        /// <summary>
        /// Refreshes the grid for a new tag only when no revision is loaded; a loaded revision sets
        /// the tag itself from its own record.
        /// </summary>
        private void optBudgetTag_SelectedIDChanged(object sender, OptionArgs o)
        {
            try
            {
                if (Convert.ToInt32(cmbRevision.SelectedValue) == 0)
                {
                    RefreshGrid();
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Reads budget settings and the four account group ids from GlobalPref.Preferences, then
        /// sets up the tag picker from the configured tag.
        /// </summary>
        void BudgetPreferenceSetting()
        {
            try
            {
                iCheckBudget = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, 1);
                iCheckBudgetGroup = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, 2);
                iTagId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transaction, 4);

                iAssetsGroupId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.AccountGroup, 0);
                iLiabilityGroupId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.AccountGroup, 10);
                iIncomeGroupId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.AccountGroup, 9);
                iExpenseGroupId = Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.AccountGroup, 4);

                // Without a configured tag, the tag picker is hidden and both Save and Delete are
                // disabled.
                if (iTagId > 0)
                {
                    // First throws if the tag id is not in GlobalPref.Master; the catch shows the
                    // message and the label is not set.
                    strTagName = GlobalPref.Master.Where(p => p.ID == iTagId).Select(p => p.Name).First();
                }
                else
                {
                    lblBudgetTag.IsEnabled = false;
                    optBudgetTag.Visibility = System.Windows.Visibility.Collapsed;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                optBudgetTag.MasterTypeId = iTagId;
                // strTagName stays null when no tag is configured, so the label shows an empty
                // string.
                lblBudgetTag.Content = strTagName == null ? "" : strTagName;
                cmbRevision.Text = Convert.ToString(1);

            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        /// <summary>
        /// Rebinds the grid from objBudgetPlanningDetails and shows the difference between the two
        /// top groups of the current report as a net profit or net loss.
        /// </summary>
        void BindBudgetDetails()
        {
            // Clears the previous rows before BindData fills the grid again.
            fgrdBudget.DataSource = null;
            BindData(objBudgetPlanningDetails.ToList());

            // Reads back the rows BindData placed in the grid; column 9 is matched against the
            // group ids and column 2 is summed.
            object[][] obj = ((object[][])fgrdBudget.DataSource).OfType<object[]>().ToArray();
            decimal decProfit; decProfit = 0;

            // Only rows whose column 9 equals the group id itself are summed, so each side gets
            // the top group row's rolled-up value. For example, income 5000 minus expense 7000
            // gives -2000.
            if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                decProfit = (obj.Where(p => Convert.ToInt32(p[9]) == iIncomeGroupId).Sum(q => Convert.ToDecimal(q[2]))) - (obj.Where(p => Convert.ToInt32(p[9]) == iExpenseGroupId).Sum(q => Convert.ToDecimal(q[2])));
            else
                decProfit = (obj.Where(p => Convert.ToInt32(p[9]) == iAssetsGroupId).Sum(q => Convert.ToDecimal(q[2]))) - (obj.Where(p => Convert.ToInt32(p[9]) == iLiabilityGroupId).Sum(q => Convert.ToDecimal(q[2])));

            // Continuing the example, -2000 is shown as 2000 under the net loss label; 0 counts as
            // a profit.
            if (decProfit < 0)
            {
                txtNetProfit.Text = (-1 * decProfit).ToString();
                lblNetProfit.Content = GlobalPref.GetResourceValueResx("lblNetLoss").ToString();
            }
            else
            {
                txtNetProfit.Text = decProfit.ToString();
                lblNetProfit.Content = GlobalPref.GetResourceValueResx("lblNetProfit").ToString();
            }
        }

        /// <summary>
        /// Returns the total Value of all rows under a group, walking nested groups recursively and
        /// writing each subgroup's total into that subgroup's row on the way. For example, group 10
        /// holding leaf 11 worth 300 and group 12 holding leaves worth 100 and 50 sets row 12 to
        /// 150 and returns 450.
        /// </summary>
        decimal UpdateAccountGroupBudget(int iAccountId)
        {
            System.Decimal value = 0, groupValue = 0;
            // Direct children only; deeper levels are reached through the recursion below.
            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();

            // A group with no children returns 0.
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        value = UpdateAccountGroupBudget(objFilter[i].MasterId);
                        // Writing the subtotal back lets nested group rows show their own totals,
                        // not only the top group that the caller updates.
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().Value = value;
                        groupValue = groupValue + value;
                    }
                    else
                    {
                        // A leaf adds its stored Value unchanged, looked up again by its MasterId.
                        groupValue = groupValue + (objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).Select(p => p.Value).First());
                    }
                }
            }
            return (Convert.ToDecimal(groupValue));
        }
    }
}
