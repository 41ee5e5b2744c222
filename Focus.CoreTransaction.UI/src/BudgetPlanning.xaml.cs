/*
 * Handles the budget planning screen's events: loading a saved revision, deleting a plan, editing
 * budget values in the tree grid, and reacting to a change of budget tag. Selecting a revision
 * fills the year, report, tag and active controls from objBudgetPlan.BRevision. It then fetches
 * rows from the core transaction service into objBudgetPlanningDetails, refreshes the top group
 * rows, copies split data into lstBudgetSplitDetails and rebinds the grid. Editing a Value cell
 * writes into that same array, rolls the change up to the parent and higher levels, rebinds, and
 * recomputes the net profit or loss. Each handler catches exceptions and shows their message in
 * the footer through SetFooterMessag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FControls;
using System.Linq;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Security.DataStructs;
using System.Collections.Generic;
using Focus.Conn;
namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for BudgetPlanning.xaml
    /// </summary>

    public partial class wndBudgetPlanning : Grid
    {
        #region CmbRevision_SelectionChange
        /// <summary>
        /// Loads a saved revision when one with an id above 0 is chosen, and unlocks the report and
        /// year combos when the selection goes back to 0.
        /// </summary>
        private void cmbRevision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The active box is cleared first, so it stays unchecked when no revision is
                // chosen or when the lookup below throws.
                chkActive.IsChecked = false;
                if (Convert.ToInt32(cmbRevision.SelectedValue) > 0)
                {
                    // Each of the four lookups takes the first BRevision entry with the selected
                    // RevisionId; First() throws when there is none, and the catch below turns
                    // that into a footer message.
                    cmbYear.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Year);
                    // A year selection of 0 gives GlobalPref.AccountingDate unchanged; any other
                    // value gives that date moved forward one year through Date.Add.
                    int iYear = (Convert.ToInt16(cmbYear.SelectedValue) == 0) ? GlobalPref.AccountingDate : new Date(GlobalPref.AccountingDate, GlobalPref.CalenderType).Add(1, DateAdd.Year).Value;
                    // The report handler is detached while the report combo is set from the
                    // revision, so cmbReport_SelectionChanged does not run for this programmatic
                    // change.
                    cmbReport.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(cmbReport_SelectionChanged);
                    cmbReport.SelectedValue = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Report);
                    optBudgetTag.SelectedID = Convert.ToInt32(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().BudgetTagId);
                    chkActive.IsChecked = Convert.ToBoolean(objBudgetPlan.BRevision.Where(Q => Q.RevisionId == Convert.ToInt32(cmbRevision.SelectedValue)).First().Active);
                    // The handler is reattached so that later user changes to the report combo are
                    // handled again.
                    cmbReport.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cmbReport_SelectionChanged);
                    // The four group slots are used in pairs: 0 and 1 hold income and expense, 2
                    // and 3 hold assets and liability, and the unused pair stays 0.
                    Output result = new Output();int[] iGroups = new int[4];
                    // Report value 0 selects the income and expense view; any other value selects
                    // the assets and liability view.
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                    {
                        // At least one of the two group ids must be positive. Otherwise the footer
                        // shows a message and the method returns, leaving the grid and the combo
                        // enabled states as they were.
                        if (iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString());
                            return;
                        }
                        objBudgetPlanningDetails = null;
                        iGroups[0] = iIncomeGroupId;
                        iGroups[1] = iExpenseGroupId;
                        // The report value is sent as a boolean, so 0 becomes false here. A budget
                        // tag of -1 is sent as 0.
                        result = Connection.CallServeRequest(ServiceType.CORETRANSACTION, CoreTransactionsMethods.GETBUDGETPLANNING, Convert.ToInt32(cmbRevision.SelectedValue), Convert.ToBoolean(cmbReport.SelectedValue), iGroups, iYear, (optBudgetTag.SelectedID == -1) ? 0 : optBudgetTag.SelectedID);
                        // ReturnData must be a List<BudgetPlanningDetails>; any other type makes
                        // the cast throw, and the message ends up in the footer.
                        objBudgetPlanningDetails = ((List<BudgetPlanningDetails>)result.ReturnData).ToArray();
                        // For each positive top group id, the five summary fields of that group's
                        // row are overwritten with the results of the matching Update helpers.
                        // First() throws if the server returned no row with that MasterId.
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
                        // Same guard as the income and expense branch, applied to the assets and
                        // liability pair, with its own footer message.
                        if (iAssetsGroupId <= 0 && iLiabilityGroupId <= 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_AssetsAndLiability").ToString());
                            return;
                        }

                        iGroups[2] = iAssetsGroupId;
                        iGroups[3] = iLiabilityGroupId;
                        // Here the report value is nonzero, so it is sent as true.
                        result = Connection.CallServeRequest(ServiceType.CORETRANSACTION, CoreTransactionsMethods.GETBUDGETPLANNING, Convert.ToInt32(cmbRevision.SelectedValue), Convert.ToBoolean(cmbReport.SelectedValue), iGroups, Convert.ToInt32(iYear), (optBudgetTag.SelectedID == -1) ? 0 : optBudgetTag.SelectedID);
                        objBudgetPlanningDetails = ((List<BudgetPlanningDetails>)result.ReturnData).ToArray();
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
                    // Builds a fresh split list with one entry per fetched row, copying only
                    // MasterId, BudgetDate and SplitValue from that row.
                    lstBudgetSplitDetails = new List<BudgetSplitDetails>();
                    for (int i = 0; i < objBudgetPlanningDetails.Length; i++)
                    {
                        BudgetSplitDetails objBudgetSplit = new BudgetSplitDetails();
                        objBudgetSplit.MasterId = objBudgetPlanningDetails[i].MasterId;
                        objBudgetSplit.BudgetDate = objBudgetPlanningDetails[i].BudgetDate;
                        objBudgetSplit.SplitValue = objBudgetPlanningDetails[i].SplitValue;
                        lstBudgetSplitDetails.Add(objBudgetSplit);
                    }
                    // The grid is rebound only after the group rows and split list are set, so it
                    // shows the updated values.
                    BindBudgetDetails();
                    // Report and year are locked while a saved revision is loaded, because both
                    // were taken from that revision.
                    this.cmbReport.IsEnabled = false;
                    this.cmbYear.IsEnabled = false;
                }
                else
                {
                    // With no revision chosen, report and year are editable again.
                    this.cmbReport.IsEnabled = true;
                    this.cmbYear.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the handler ends here, including a failed service call or a
                // missing row.
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes the selected budget plan after a Yes/No confirmation; nothing happens when the
        /// selected id is -1 or the user answers No.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.optBudgetPlan.SelectedID != -1)
                {
                    if (FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDelete_Budget").ToString(), "Information", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        Output result = new Output();
                        // The plan's id is the only argument to the delete request.
                        result = Connection.CallServeRequest(ServiceType.CORETRANSACTION, CoreTransactionsMethods.DELETEBUDGETPLAN, optBudgetPlan.SelectedID);
                        // The form is cleared through btnClear_Click only when ReturnData converts
                        // to true; otherwise the screen is left as it was.
                        if (System.Convert.ToBoolean(result.ReturnData))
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
        #endregion

        #region Grid BudgetPlan
        /// <summary>
        /// Recalculates budget totals after a Value cell is edited in the tree grid. It works only
        /// when column 5 now differs from the strValue field.
        /// </summary>
        private void fgrdBudget_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // Column 5 holds the value, and its text is compared with strValue as strings, so
                // an unchanged cell skips all the work below.
                if (this.strValue != Convert.ToString(((FControls.FGrid)fgrdBudget)[e.RowIndex, 5]))
                {
                    List<int> nodeIndex = new List<int>();
                    // The checked nodes are saved before rebinding and assigned back afterwards,
                    // so BindBudgetDetails does not lose them.
                    nodeIndex = ((FControls.FGrid)fgrdBudget).CheckNodes.ToList();
                    // Only edits in the Value column are handled; leaving any other column does
                    // nothing.
                    if (e.ColumnName == "Value")
                    {
                        // A negative value is replaced by 0 in the cell, and the method returns
                        // before anything is stored or summed.
                        if (fgrdBudget.GetText(e.RowIndex, 5) != null && Convert.ToDecimal(fgrdBudget.GetText(e.RowIndex, 5)) < 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_ValueShouldNotNegative").ToString());
                            fgrdBudget.SetCellText(e.RowIndex, 5, 0, true);
                            return;
                        }

                        // Rows flagged as parents are skipped, since their values come from
                        // summing their children below.
                        if (Convert.ToBoolean(fgrdBudget.GetText(e.RowIndex, 3))) // 3: index of isparent column
                            return;
                        // Column 2 gives the edited row's MasterId, and column 1 gives its parent,
                        // stored in the iParentId field.
                        int mId = Convert.ToInt32(this.fgrdBudget.GetText(e.RowIndex, 2)); // 2:master id column
                        iParentId = Convert.ToInt32(this.fgrdBudget.GetText(e.RowIndex, 1)); // 1:parent id column
                        decimal val = Convert.ToDecimal(fgrdBudget.GetText(e.RowIndex, 5)); // 5: index of value column
                        // The new value is written into the row array, not only the grid, so the
                        // sibling sum below already includes it.
                        objBudgetPlanningDetails.Where(p => p.MasterId == mId).First().Value = Convert.ToDecimal(val);
                        // dAmt sums the Value of every row with the same parent, after the edited
                        // value is stored in its row, e.g. siblings 100 and 50 give dAmt = 150.
                        dAmt = objBudgetPlanningDetails.Where(p => p.ParentId == iParentId).Sum(q => q.Value);

                        // The parent is set to that sum.
                        // First() throws if no row has this MasterId, including parent id 0.
                        objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).First().Value = dAmt;

                        // Higher levels are updated whenever there is a parent.
                        if (iParentId > 0)
                            this.UpdateParentAccountBudgetValue();
                        // Rebinding shows the edited row, its parent and any higher levels with
                        // their new totals.
                        this.BindBudgetDetails();

                        ((FControls.FGrid)fgrdBudget).CheckNodes = nodeIndex.ToArray();
                        fgrdBudget.Focus();
                        // The net amount is a sum over rows whose MasterId equals the first top
                        // group, minus the same for the second, taken from the grid's DataSource.
                        // In the income view, income 500 and expense 700 give amt = -200.
                        decimal amt = 0;
                        // Report 0 compares income with expense; any other report compares assets
                        // with liability.
                        if (Convert.ToInt32(this.cmbReport.SelectedValue) == 0)
                            amt = ((object[])((FGrid)fgrdBudget).DataSource).OfType<BudgetPlanningDetails>().Where(p => p.MasterId == iIncomeGroupId).Sum(q => q.Value) - ((object[])((FGrid)fgrdBudget).DataSource).OfType<BudgetPlanningDetails>().Where(p => p.MasterId == iExpenseGroupId).Sum(q => q.Value);
                        else
                            amt = ((object[])((FGrid)fgrdBudget).DataSource).OfType<BudgetPlanningDetails>().Where(p => p.MasterId == iAssetsGroupId).Sum(q => q.Value) - ((object[])((FGrid)fgrdBudget).DataSource).OfType<BudgetPlanningDetails>().Where(p => p.MasterId == iLiabilityGroupId).Sum(q => q.Value);

                        // A negative amount is shown as a positive number under the net loss
                        // label; for example, -200 shows 200 as a net loss. Zero or more is shown
                        // under the net profit label.
                        if (amt < 0)
                        {
                            txtNetProfit.Text = (-1 * amt).ToString();
                            lblNetProfit.Content = this.FindResource("lblNetLoss").ToString();
                        }
                        else
                        {
                            txtNetProfit.Text = amt.ToString();
                            lblNetProfit.Content = this.FindResource("lblNetProfit").ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion

        #region Optbudged_SelectedIDChanged
        /// <summary>
        /// When the budget tag changes, empties the grid only if no saved revision is chosen; with
        /// a revision loaded, the grid is kept.
        /// </summary>
        private void optBudgetTag_SelectedIDChanged(object sender, OptionArgs o)
        {
            try
            {
                // Revision 0 means no saved revision, so the grid's rows may not match the new tag
                // and are removed before RefreshGrid.
                if (Convert.ToInt32(cmbRevision.SelectedValue) == 0)
                {
                    fgrdBudget.DataSource = null; this.RefreshGrid();
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
    }
}
