/*
 * When a positive budget plan id is chosen, this handler asks the CoreTransaction service for that
 * plan, passing the four group ids and an accounting year. It fills the revision, report, year,
 * active and tag controls from the first revision and locks the report and year combos. It then
 * refreshes the budget and actual figures of either the income and expense rows or the assets and
 * liability rows, copies each row's split data into a new split list, and calls BindBudgetDetails.
 * Any exception becomes a footer message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;

using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;
using FControls;
using Focus.Printing.UI;
using System.Windows.Controls.Primitives;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlanning
    {
        #region Events

        void optBudgetPlan_SelectedIDChanged(object sender, OptionArgs o)
        {
            try
            {
                // A zero or negative id loads nothing and leaves the form as it was.
                if (optBudgetPlan.SelectedID > 0)
                {
                    // The four group ids always go to the service together, in this order: income,
                    // expense, assets, liability.
                    int[] iGroupId = new int[4] { iIncomeGroupId, iExpenseGroupId, iAssetsGroupId, iLiabilityGroupId };
                    objBudgetPlan = new BudgetPlan();
                    // This reads the year combo before the loaded revision overwrites it below, so
                    // the request uses the value already on screen. For example, 0 gives the
                    // accounting date itself and 1 gives the accounting date moved forward one
                    // year.
                    int iAccYearId = Convert.ToInt16(cmbYear.SelectedValue) == 0 ? GlobalPref.AccountingDate : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year).Value;
                    Output objOutput = new Output();
                    // The Output created above is replaced at once by the service result.
                    objOutput =
                        Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { 
                                CoreTransactionsMethods.GetBudgetPlan, 
                                optBudgetPlan.SelectedID,
                                iGroupId,
                                iAccYearId
                      });
                    // If ReturnData is not a BudgetPlan, the cast throws and the catch below
                    // reports it.
                    objBudgetPlan = (BudgetPlan)objOutput.ReturnData;
                    // objBudgetPlan is already replaced at this point, but with no revisions the
                    // controls, split list and grid keep the previous plan's values.
                    if (objBudgetPlan.BRevision.Length == 0)
                        return;
                    cmbRevision.ItemsSource = objBudgetPlan.BRevision.ToArray();
                    // Only the first revision is used. Report and year are stored as booleans but
                    // shown in the combos as 1 or 0.
                    cmbRevision.SelectedValue = objBudgetPlan.BRevision[0].RevisionId;
                    cmbReport.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision[0].Report ? 1 : 0);
                    cmbYear.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision[0].Year ? 1 : 0);
                    chkActive.IsChecked = (objBudgetPlan.BRevision[0].Active);
                    optBudgetTag.SelectedID = objBudgetPlan.BRevision[0].BudgetTagId;
                    // Both combos stay disabled after a load, so the report type and year keep the
                    // values from the revision.
                    cmbReport.IsEnabled = false;
                    cmbYear.IsEnabled = false;
                    // Arrays are reference types, so the writes below change the rows held in
                    // objBudgetPlan too.
                    objBudgetPlanningDetails = objBudgetPlan.BRevision[0].BPType;
                    // Report 0 refreshes the income and expense groups. Any other value refreshes
                    // the assets and liability groups.
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                    {
                        // With neither group set, a footer message is shown and the split list and
                        // grid are not rebuilt.
                        if (iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString());
                            return;
                        }
                        if (iIncomeGroupId > 0)
                        {
                            // Each field repeats the lookup for the row whose MasterId matches. If
                            // no row matches, First throws and the catch reports it, leaving the
                            // earlier fields already written.
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().Value = UpdateAccountGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iIncomeGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iIncomeGroupId);
                        }
                        // This is the same five-field refresh, applied to the expense group row.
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
                        // With neither group set, a footer message is shown and loading stops
                        // here, as in the income and expense branch.
                        if (iAssetsGroupId <= 0 && iLiabilityGroupId <= 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_AssetsAndLiability").ToString());
                            return;
                        }
                        if (iAssetsGroupId > 0)
                        {
                            // This is the same five-field refresh, applied to the assets group
                            // row.
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().Value = UpdateAccountGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iAssetsGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iAssetsGroupId);
                        }
                        if (iLiabilityGroupId > 0)
                        {
                            // This is the same five-field refresh, applied to the liability group
                            // row.
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().Value = UpdateAccountGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().ThisYearBudgetValue = UpdateThistYearGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().ThisYearActualValue = UpdateThistYearActGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().LastYearBudgetValue = UpdateLastYearGroupBudget(iLiabilityGroupId);
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().LastYearActualValue = UpdateLastYearActGroupBudget(iLiabilityGroupId);
                        }
                    }

                    // A new list is built on each load, with one entry per row in the same order,
                    // so no split values carry over from an earlier plan.
                    lstBudgetSplitDetails = new List<BudgetSplitDetails>();
                    for (int iCount = 0; iCount < objBudgetPlanningDetails.Length; iCount++)
                    {
                        BudgetSplitDetails objBudgetSplitDetails = new BudgetSplitDetails();
                        objBudgetSplitDetails.MasterId = objBudgetPlanningDetails[iCount].MasterId;
                        objBudgetSplitDetails.BudgetDate = objBudgetPlanningDetails[iCount].BudgetDate;
                        objBudgetSplitDetails.SplitValue = objBudgetPlanningDetails[iCount].SplitValue;
                        lstBudgetSplitDetails.Add(objBudgetSplitDetails);
                    }
                    // Binding runs last, after the refreshed values and the split list are both in
                    // place.
                    BindBudgetDetails();
                }
            }
            catch (Exception ex)
            {
                // Controls set before a failure keep their new values. Only the message tells the
                // user something went wrong.
                SetFooterMessag(true, ex.Message.ToString());
            }
        }

        #endregion
    }
}
