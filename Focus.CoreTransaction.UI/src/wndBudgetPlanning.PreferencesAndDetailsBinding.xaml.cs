/*
 * Reads budget and account-group preferences into fields, binds the flat budget rows into a
 * parent/child grid, shows a net profit or loss, and rolls child values up into group rows.
 * BudgetPreferenceSetting must run before BindBudgetDetails, because the group ids it loads decide
 * which rows the net total uses. The five Update...GroupBudget methods share one pattern: they
 * recurse down from a parent id through objBudgetPlanningDetails, write each subgroup's child sum
 * into one value column, and return the total. UpdateHierarchyCBudgetAmount works on the same
 * array and reads and writes the iMasterId, iParentId and dAmt fields.
 */
using System;
using System.Linq;
using FocusEnums;
using Focus.Masters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Export;
using Controls = System.Windows.Controls;
using System.Windows;
using Focus.Printing.UI;
using Focus.Conn;
using FControls;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlanning : Controls.Grid
    {
        /// <summary>
        /// Any exception is shown in the footer instead of being thrown, so the fields assigned
        /// after the failing step keep their earlier values.
        /// </summary>
        void BudgetPreferenceSetting()
        {
            try
            {
                iCheckBudget = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.Budget, (int)BudgetPreferences.CheckBudget);
                iCheckBudgetGroup = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.Budget, (int)BudgetPreferences.CheckBudgetGroup);
                iTagId = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.Budget, (int)BudgetPreferences.TagName);
                // These four account-group ids are used only by BindBudgetDetails, to choose which
                // group rows feed the net total.
                iAssetsGroupId = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.AccountGroup, (int)Assets.AssetsId);
                iLiabilityGroupId = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.AccountGroup, (int)Liability.LiabilityId);
                iIncomeGroupId = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.AccountGroup, (int)Income.IncomeId);
                iExpenseGroupId = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, TranSettings.DataStructs.PreferenceCategories.AccountGroup, (int)Expense.ExpensesId);
                // A tag id above zero means a budget tag is configured. First throws if no master
                // has that id, and the catch below reports that in the footer.
                if (iTagId > 0)
                {
                    strTagName = GlobalPref.Master.Where(p => p.ID == iTagId).Select(p => p.Name).First();
                }
                else
                {
                    // With no tag, the tag picker is hidden and Save and Delete are disabled, so a
                    // budget cannot be stored without a tag.
                    lblBudgetTag.IsEnabled = false;
                    optBudgetTag.Visibility = System.Windows.Visibility.Collapsed;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                optBudgetTag.MasterTypeId = iTagId;
                // A null tag name shows an empty label.
                lblBudgetTag.Content = (strTagName == null ? "" : strTagName);
                cmbRevision.Text = Convert.ToString((int)Revision.First);
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }

        private void BindBudgetDetails()
        {
            // The source is cleared before the parent and child key columns are set, so the grid
            // rebuilds its hierarchy from ParentId and MasterId on rebind.
            fgrdBudget.DataSource = null;
            fgrdBudget.ParentColumn = "ParentId";
            fgrdBudget.ChildColumn = "MasterId";
            fgrdBudget.DataSource = objBudgetPlanningDetails;
            fgrdBudget.DataBind();
            // The array is reloaded from the grid's bound source, so later roll-ups change the
            // same row objects the grid shows.
            objBudgetPlanningDetails = fgrdBudget.DataSource.OfType<BudgetPlanningDetails>().ToArray();
            decimal totAmt = 0;
            // Report 0 gives income minus expense; any other value gives assets minus liability.
            // Only the rows whose MasterId equals the group id are summed, so those group rows
            // must already hold their rolled-up totals.
            if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
            {
                totAmt = ((fgrdBudget.DataSource.OfType<BudgetPlanningDetails>()).Where(p => p.MasterId == iIncomeGroupId).Sum(q => q.Value)) -
                            ((fgrdBudget.DataSource.OfType<BudgetPlanningDetails>()).Where(p => p.MasterId == iExpenseGroupId).Sum(q => q.Value));
            }
            else
            {
                totAmt = ((fgrdBudget.DataSource.OfType<BudgetPlanningDetails>()).Where(p => p.MasterId == iAssetsGroupId).Sum(q => q.Value)) -
                            ((fgrdBudget.DataSource.OfType<BudgetPlanningDetails>()).Where(p => p.MasterId == iLiabilityGroupId).Sum(q => q.Value));
            }
            // A negative total is shown as a positive number with the loss label. For example,
            // income 500 and expense 800 give -300, shown as 300 under "Net Loss".
            if (totAmt < 0)
            {
                txtNetProfit.Text = (-1 * totAmt).ToString();
                lblNetProfit.Content = this.FindResource("lblNetLoss").ToString();
            }
            else
            {
                txtNetProfit.Text = totAmt.ToString();
                lblNetProfit.Content = this.FindResource("lblNetProfit").ToString();
            }
        }

        /// <summary>
        /// Returns the sum of Value over the direct children of iAccountId. Each group child is
        /// first recomputed recursively and its row overwritten. Example: group 10 has leaf 11 (40)
        /// and group 12, and group 12 has leaf 13 (60). The call for 12 writes 60 to row 12, and
        /// the call for 10 returns 100. The caller must store the result on the starting row
        /// itself.
        /// </summary>
        decimal UpdateAccountGroupBudget(int iAccountId)
        {
            decimal dValue = default(decimal);
            decimal dSumValue = default(decimal);

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            // ToArray never returns null, so the real check is for no children; a row with no
            // children contributes 0.
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dValue = UpdateAccountGroupBudget(objFilter[i].MasterId);
                        // First picks the first row with this MasterId, so with duplicate ids only
                        // that row receives the total.
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().Value = dValue;
                        dSumValue += dValue;
                    }
                    else
                    {
                        // The leaf is looked up again by MasterId instead of reading
                        // objFilter[i].Value, so with duplicate ids the first matching row's value
                        // is counted.
                        dSumValue += objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).Select(p => p.Value).First();
                    }
                }
            }
            return Convert.ToDecimal(dSumValue);
        }

        /// <summary>
        /// Same recursive roll-up as UpdateAccountGroupBudget, but over ThisYearBudgetValue.
        /// </summary>
        decimal UpdateThistYearGroupBudget(int iAccountId)
        {
            decimal dValue = default(decimal);
            decimal dSumValue = default(decimal);

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dValue = UpdateThistYearGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().ThisYearBudgetValue = dValue;
                        dSumValue += dValue;

                    }
                    else
                    {
                        dSumValue += objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).Select(p => p.ThisYearBudgetValue).First();
                    }
                }
            }
            return Convert.ToDecimal(dSumValue);
        }

        /// <summary>
        /// Same recursive roll-up, but over ThisYearActualValue.
        /// </summary>
        decimal UpdateThistYearActGroupBudget(int iAccountId)
        {
            decimal dValue = default(decimal);
            decimal dSumValue = default(decimal);

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dValue = UpdateThistYearActGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().ThisYearActualValue = dValue;
                        dSumValue += dValue;

                    }
                    else
                    {
                        dSumValue += objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).Select(p => p.ThisYearActualValue).First();
                    }
                }
            }
            return Convert.ToDecimal(dSumValue);
        }

        /// <summary>
        /// Same recursive roll-up, but over LastYearBudgetValue.
        /// </summary>
        decimal UpdateLastYearGroupBudget(int iAccountId)
        {
            decimal dValue = default(decimal);
            decimal dSumValue = default(decimal);

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dValue = UpdateLastYearGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().LastYearBudgetValue = dValue;
                        dSumValue += dValue;

                    }
                    else
                    {
                        dSumValue += objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).Select(p => p.LastYearBudgetValue).First();
                    }
                }
            }
            return Convert.ToDecimal(dSumValue);
        }

        /// <summary>
        /// Same recursive roll-up, but over LastYearActualValue.
        /// </summary>
        decimal UpdateLastYearActGroupBudget(int iAccountId)
        {
            decimal dValue = default(decimal);
            decimal dSumValue = default(decimal);

            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iAccountId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        dValue = UpdateLastYearActGroupBudget(objFilter[i].MasterId);
                        objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().LastYearActualValue = dValue;
                        dSumValue += dValue;

                    }
                    else
                    {
                        dSumValue += objBudgetPlanningDetails.Where(p => p.MasterId == Convert.ToInt32(objFilter[i].MasterId)).Select(p => p.LastYearActualValue).First();
                    }
                }
            }
            return Convert.ToDecimal(dSumValue);
        }

        /// <summary>
        /// Handles the children of iMasterId. Group children are passed, with their own children,
        /// to UpdateGroupAccount. Each leaf gets its amount from CalculateBudgetAmtForAccount
        /// through dAmt. The resulting amount, adjusted by dPerc, is then written to the parent
        /// row.
        /// </summary>
        private void UpdateHierarchyCBudgetAmount()
        {
            // An empty result goes to the else branch at the end, which reports that a budget must
            // be created first.
            BudgetPlanningDetails[] objFilter = objBudgetPlanningDetails.Where(p => p.ParentId == iMasterId).ToArray();
            if (objFilter != null && objFilter.Count() > 0)
            {
                for (int i = 0; i < objFilter.Count(); i++)
                {
                    if (objFilter[i].IsGroup == true)
                    {
                        BudgetPlanningDetails[] objUpdate = objBudgetPlanningDetails.Where(p => p.ParentId == objFilter[i].MasterId).ToArray();
                        UpdateGroupAccount(objUpdate);
                    }
                    else
                    {
                        CalculateBudgetAmtForAccount(objFilter[i].MasterId);
                        // A zero amount stops processing with a message, but leaves unchanged any
                        // leaves already updated in earlier iterations.
                        if (dAmt != 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == objFilter[i].MasterId).First().Value = dAmt;
                            // objFilter was built before the loop, so changing iMasterId does not
                            // alter the iteration. After the loop, it names the last leaf that was
                            // updated.
                            iMasterId = objFilter[i].MasterId;
                        }
                        else
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgAmountShouldNotbeZero").ToString());
                            return;
                        }
                    }
                }
                // FirstOrDefault yields 0 when no row matches, and that skips the upward
                // propagation below.
                iParentId = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).Select(p => p.ParentId).FirstOrDefault();
                CalculateBudgetAmtForAccountGroup(true);
                // Applies the percentage to dAmt. For example, dAmt 200 and dPerc 10 give 220 when
                // increasing and 180 when decreasing.
                if (bIsIncrease == true)
                {
                    dAmt = dAmt + ((dAmt * dPerc) / 100);
                }
                else
                {
                    dAmt = dAmt - ((dAmt * dPerc) / 100);
                }
                // When the parent row exists, it receives the adjusted amount; otherwise the
                // adjusted amount overwrites the last leaf's own row.
                if (objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).Count() > 0)
                {
                    objBudgetPlanningDetails.Where(p => p.MasterId == iParentId).First().Value = dAmt;
                }
                else
                {
                    objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().Value = dAmt;
                }
                // The update propagates upward only for a real parent and a positive amount.
                if (iParentId > 0 && dAmt > 0)
                {
                    UpdateParentAccountBudgetValue();
                }
            }
            else
            {
                SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgApplyCreateBudget").ToString());
                return;
            }
        }
    }
}
