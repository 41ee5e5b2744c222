/*
 * Loads a chosen budget plan from the core-transaction service and fills the revision, report,
 * year, tag and active controls and the detail grid. When the plan selection changes, the handler
 * fetches the plan's revisions and planning rows for the income, expense, assets and liability
 * groups. It then takes either the first revision or, when the window was opened from the search
 * window with a different revision, that searched revision, fetching that revision's rows again.
 * Next it sets five totals on each configured group's master row, for either the income/expense
 * report or the balance-sheet report. Finally it rebuilds the split list and calls
 * BindBudgetDetails. Revision combo changes are passed to RevisionSelectionChanged.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreTransaction.DataStructs;
using Focus.CoreTransaction.UI;
using FComm = Focus.Common.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudgetPlan.xaml
    /// </summary>
    public partial class wndBudgetPlan : Grid
    {
        #region Events

        /// <summary>
        /// When a budget plan is selected this event loads its revisions and budget details.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="o"></param>
        private void optBudgetPlan_SelectedIDChanged(object sender, FControls.OptionArgs o)
        {
            // Any exception in the load ends up in the footer, including a cast of ReturnData to
            // the wrong type or a First() call that finds no matching revision or master row.
            try
            {
                // A selected ID of zero or below does nothing, so the previous plan, rows and grid
                // stay as they were.
                if (optBudgetPlan.SelectedID > 0)
                {
                    objBudgetPlan = new BudgetPlan();
                    Output objOutput = new Output();

                    // The slots are in the order income, expense, assets, liability, and the
                    // service receives them in that order.
                    int[] groupIds = { iIncomeGroupId, iExpenseGroupId, iAssetsGroupId, iLiabilityGroupId };

                    // A year value of 0 uses the accounting date as it is; any other value moves
                    // it one year ahead in the configured calendar, so the value 1 gives the date
                    // a year after the accounting date.
                    int iDate = Convert.ToInt16(cmbYear.SelectedValue) == 0 ? GlobalPref.AccountingDate : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, Common.DataStructs.DateAdd.Year).Value;

                    ///Get plan Details from data base for fill Grid.

                    objOutput = Connection.CallServeRequest(ServiceType.Coretransaction, new object[] { CoreTransactionsMethods.GetBudgetPlanDetails, optBudgetPlan.SelectedID, groupIds, iDate });

                    objBudgetPlan = (BudgetPlan)objOutput.ReturnData;

                    // A plan with no revisions leaves the grid, the split list and the controls
                    // unchanged.
                    if (objBudgetPlan.BRevision.Length > 0)
                    {

                        cmbRevision.ItemsSource = objBudgetPlan.BRevision.ToArray();


                        // The first revision is used when the window was not opened from search,
                        // or when the searched revision's Revision equals the first revision's;
                        // otherwise the searched revision is loaded instead.
                        if (!m_bIsLoadFromSearch || (m_bIsLoadFromSearch && objWndBudgetSearch.m_objSelectedBudget.Revision == objBudgetPlan.BRevision[0].Revision))
                        {

                            cmbRevision.SelectedValue = objBudgetPlan.BRevision[0].RevisionId;
                            // The Report and Year booleans become 0 or 1 to match the combo
                            // values; for example, Report true selects 1, the balance-sheet
                            // report, and Year true selects 1, the next year.
                            cmbReport.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision[0].Report ? 1 : 0);
                            cmbYear.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision[0].Year ? 1 : 0);
                            chkActive.IsChecked = objBudgetPlan.BRevision[0].Active;
                            optBudgetTag.SelectedID = objBudgetPlan.BRevision[0].BudgetTagId;
                            // Report and year come from the stored revision, so they are locked
                            // once a plan is shown.
                            cmbReport.IsEnabled = false;
                            cmbYear.IsEnabled = false;
                           
                            // On this path the rows delivered with the first revision are used
                            // directly, with no second service call.
                            objBudgetPlanningDetails = objBudgetPlan.BRevision[0].BPType;
                        }
                        else
                        {

                            // Each lookup below finds the revision whose RevisionId equals this
                            // selected value; if the searched id is not in BRevision, First()
                            // throws and the load stops in the catch.
                            cmbRevision.SelectedValue = objWndBudgetSearch.m_objSelectedBudget.RevisionId;
                            cmbYear.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Year);
                            // The report handler is detached while the report value is set from
                            // the revision, so that change does not fire
                            // cmbReport_SelectionChanged; it is attached again after the tag and
                            // active values are set.
                            cmbReport.SelectionChanged -= new SelectionChangedEventHandler(this.cmbReport_SelectionChanged);
                            cmbReport.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Report);
                            optBudgetTag.SelectedID = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().BudgetTagId);
                            chkActive.IsChecked = Convert.ToBoolean(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Active);
                            cmbReport.SelectionChanged += new SelectionChangedEventHandler(this.cmbReport_SelectionChanged);
                            cmbReport.IsEnabled = false;
                            cmbYear.IsEnabled = false;
                            objOutput = new Output();
                            // An income/expense report with neither an income nor an expense group
                            // configured shows a footer message and stops before the service call.
                            if (Convert.ToInt32(cmbReport.SelectedValue) == 0 && iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                            {
                                SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString());
                                return;
                            }

                            // The old rows are cleared before the refetch, so stale rows are not
                            // kept if the call fails.
                            objBudgetPlanningDetails = null;
                            // The date is recomputed because the year combo may have just changed
                            // to this revision's year.
                            iDate = Convert.ToInt16(cmbYear.SelectedValue) == 0 ? GlobalPref.AccountingDate : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, Common.DataStructs.DateAdd.Year).Value;
                            // Only the income and expense slots are rewritten; the assets and
                            // liability slots keep the values set when the array was created.
                            groupIds[0] = iIncomeGroupId;
                            groupIds[1] = iExpenseGroupId;
                            // The tag value -1 is sent as 0, and the report and year selections
                            // are sent as booleans, so 1 becomes true.
                            objOutput = Connection.CallServeRequest(ServiceType.Coretransaction, new object[] {
                                        CoreTransactionsMethods.GetBudgetPlan,
                                        Convert.ToInt32(cmbRevision.SelectedValue),
                                        Convert.ToBoolean(cmbReport.SelectedValue),
                                        groupIds,
                                        iDate,
                                        (optBudgetTag.SelectedID == -1) ? 0 : optBudgetTag.SelectedID,
                                        Convert.ToBoolean(cmbYear.SelectedValue)
                                    });

                            // This method returns a List rather than a BudgetPlan, so the result
                            // is turned into the array the rest of the handler uses.
                            objBudgetPlanningDetails = ((List<BudgetPlanningDetails>)objOutput.ReturnData).ToArray();

                            // The flag is cleared so later plan selections take the first-revision
                            // path.
                            m_bIsLoadFromSearch = false;
                        }

                        //Report == 0 -> INC, 1 -> BS
                        if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                        {
                            // On the first-revision path this check runs only after the rows are
                            // loaded, and stops before the group totals are set and anything is
                            // bound.
                            if (iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                            {
                                SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString());
                                return;
                            }

                            if (iIncomeGroupId > 0)
                            {
                                // Each configured group's master row gets its planned value and
                                // this year's and last year's budget and actual values from the
                                // Update helpers, and the row is found again for each assignment.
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
                            // A balance-sheet report needs at least one of the assets or liability
                            // groups, or it shows a message and stops.
                            if (iAssetsGroupId <= 0 && iLiabilityGroupId <= 0)
                            {
                                SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_AssetsAndLiability").ToString());
                                return;
                            }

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

                        // The split list is rebuilt on each load with one entry per planning row,
                        // in the same order, carrying its MasterId, BudgetDate and SplitValue.
                        lstBudgetSplitDetails = new List<BudgetSplitDetails>();
                        for (int i = 0; i < objBudgetPlanningDetails.Length; i++)
                        {
                            BudgetSplitDetails splitEntry = new BudgetSplitDetails();
                            splitEntry.MasterId = objBudgetPlanningDetails[i].MasterId;
                            splitEntry.BudgetDate = objBudgetPlanningDetails[i].BudgetDate;
                            splitEntry.SplitValue = objBudgetPlanningDetails[i].SplitValue;
                            lstBudgetSplitDetails.Add(splitEntry);
                        }

                        // Binding comes last, after the totals and splits have been set on the
                        // loaded rows.
                        BindBudgetDetails();
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is shown and not rethrown, so any controls or fields set before the
                // failure keep their new values.
                SetFooterMessag(true, ex.Message);
            }
        }

        private void cmbRevision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Revision changes are passed to RevisionSelectionChanged, which this handler does not
            // call itself.
            RevisionSelectionChanged();
        }

        #endregion

    }
}
