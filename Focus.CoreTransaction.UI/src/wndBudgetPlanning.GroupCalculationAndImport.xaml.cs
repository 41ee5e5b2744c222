/*
 * Computes budget amounts for accounts and account groups in a budget plan, and handles the
 * screen's year and report choices, the import dialog, grid search and deletion by revision. The
 * calculation methods share fields and not return values. The shared fields are iMethodType,
 * dPerc, bIsIncrease, iMasterId, iParentId and the result field dAmt, all read against the rows in
 * objBudgetPlanningDetails. UpdateGroupAccount drives the others: it calls
 * CalculateBudgetAmtForAccount per leaf, recurses into groups, then calls
 * CalculateBudgetAmtForAccountGroup for the parent. BindComboValue must run first, because the
 * branches test the cmbYear IDs it sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using System.Management;
using Focus.CoreTransaction.DataStructs;
using System.Windows.Threading;
using Microsoft.Win32;
using Focus.Printing.UI;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudgetPlanning.xaml
    /// </summary>
    public partial class wndBudgetPlanning : Grid
    {
        /// <summary>
        /// Sets the field dAmt, not a return value. The source column depends on iMethodType and
        /// the cmbYear choice. If no branch matches, dAmt is 0. First() throws when iMasterId has
        /// no row.
        /// </summary>
        private void CalculateBudgetAmtForAccount(int iMasterId)
        {
            // dAmt is reset first, so a method and year pair that matches no branch gives 0, and 0
            // stays 0 after the percentage step.
            dAmt = 0;
            // Method 3 reads LastYearActualValue when cmbYear is 0 and ThisYearActualValue
            // otherwise; methods 4 and 5 read ThisYearActualValue and match only when cmbYear is 1.
            if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 0)
            {
                // Method 1 reads budget columns: cmbYear 0 picks LastYearBudgetValue and 1 picks
                // ThisYearBudgetValue; method 2 reads the matching actual columns.
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).LastYearBudgetValue;

            }
            else if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).ThisYearBudgetValue;
            }
            else if ((iMethodType == 2 || iMethodType == 3) && Convert.ToInt32(cmbYear.SelectedValue) == 0)
            {
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).LastYearActualValue;
            }
            else if (iMethodType == 2 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).ThisYearActualValue;
            }
            else if (iMethodType == 3)
            {
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).ThisYearActualValue;
            }
            else if (iMethodType == 4 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).ThisYearActualValue;
            }
            else if (iMethodType == 5 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
            {
                dAmt = ((from p in objBudgetPlanningDetails
                         where p.MasterId == iMasterId
                         select p).First()).ThisYearActualValue;
            }
            // dPerc is a percentage of the picked amount, for example dAmt 200 with dPerc 10 gives
            // 220 when bIsIncrease is true and 180 otherwise.
            if (bIsIncrease)
            {
                dAmt += dAmt * (dPerc) / 100;
            }
            else
            {
                dAmt -= dAmt * (dPerc) / 100;
            }
        }
        /// <summary>
        /// Puts into dAmt a sum over the rows whose ParentId equals iParentId, which the caller
        /// must set first. With true it uses the same method and year table as
        /// CalculateBudgetAmtForAccount; with false it sums the current Value column. No percentage
        /// is applied. dAmt is not reset, so when no branch of the true path matches it keeps its
        /// earlier value. A parent with no child rows gives 0.
        /// </summary>
        private void CalculateBudgetAmtForAccountGroup(bool IsCreateBudget)
        {
            if (IsCreateBudget)
            {
                if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.LastYearBudgetValue);

                }
                else if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.ThisYearBudgetValue);
                }
                else if ((iMethodType == 2 || iMethodType == 3) && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.LastYearActualValue);
                }
                else if (iMethodType == 2 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.ThisYearActualValue);
                }
                else if (iMethodType == 3)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.ThisYearActualValue);
                }
                else if (iMethodType == 4 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.ThisYearActualValue);
                }
                else if (iMethodType == 5 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                {
                    dAmt = (from p in objBudgetPlanningDetails
                            where p.ParentId == iParentId
                            select p).Sum(q => q.ThisYearActualValue);
                }
            }
            else
            {
                // Sums the current Value column, so amounts already written by the account-level
                // pass are included.
                dAmt = (from p in objBudgetPlanningDetails
                        where p.ParentId == iParentId
                        select p).Sum(q => q.Value);
            }
        }
        /// <summary>
        /// Recomputes Value for each row in objBFilter. Leaf accounts get their own adjusted
        /// amount, and groups with at least one child are handled by recursion. Afterwards the
        /// parent of the last row handled gets the sum of its children, adjusted again by the
        /// percentage.
        /// </summary>
        private void UpdateGroupAccount(BudgetPlanningDetails[] objBFilter)
        {
            for (int i = 0; i < objBFilter.Count(); i++)
            {
                // iMasterId is a shared field that the recursive call also overwrites. After the
                // loop it holds the id assigned last anywhere in this call tree, not necessarily
                // the last row of objBFilter.
                iMasterId = (objBFilter[i]).MasterId;
                if ((objBFilter[i]).IsGroup == false)
                {
                    CalculateBudgetAmtForAccount((objBFilter[i]).MasterId);
                    // Only a nonzero amount is written; a zero result leaves the row's existing
                    // Value as it was.
                    if (dAmt != 0)
                        (from p in objBudgetPlanningDetails
                         where p.MasterId == (objBFilter[i]).MasterId
                         select p).First().Value = dAmt;

                }
                else if ((objBFilter[i]).IsGroup == true)
                {
                    // Collects the direct children of this group, the rows whose ParentId is the
                    // group's MasterId.
                    BudgetPlanningDetails[] objBFilter1 = (from p in objBudgetPlanningDetails
                                                           where p.ParentId == (objBFilter[i]).MasterId
                                                           select p).ToArray();

                    // A group with no children does not recurse. It sums the rows under its own
                    // ParentId and writes that sum to its parent.
                    if (objBFilter1 != null && objBFilter1.Count() > 0)
                    {
                        UpdateGroupAccount(objBFilter1);
                    }
                    else
                    {
                        dAmt = (from p in objBudgetPlanningDetails
                                where p.ParentId == (objBFilter[i]).ParentId
                                select p).Sum(q => q.Value);

                        (from p in objBudgetPlanningDetails
                         where p.MasterId == (objBFilter[i]).ParentId
                         select p).First().Value = dAmt;
                    }
                }
            }
            // FirstOrDefault gives 0 when no row matches, and a ParentId of 0 or less skips both
            // writes below.
            iParentId = (from p in objBudgetPlanningDetails where p.MasterId == iMasterId select p.ParentId).FirstOrDefault();
            // Passing true sums the method and year source column over the children of iParentId,
            // not their edited Values. For example, child amounts 100 and 300 with dPerc 5 and
            // bIsIncrease false give 400 − 20 = 380.
            CalculateBudgetAmtForAccountGroup(true);
            if (bIsIncrease)
            {
                dAmt += dAmt * (dPerc) / 100;
            }
            else
            {
                dAmt -= dAmt * (dPerc) / 100;
            }
            if (iParentId > 0)
                (from p in objBudgetPlanningDetails
                 where p.MasterId == iParentId
                 select p).First().Value = dAmt;
            // UpdateParentAccountBudgetValue runs only when a parent exists and the amount is
            // positive; a zero or negative total stops here.
            if (iParentId > 0 && dAmt > 0)
                UpdateParentAccountBudgetValue();
        }
        private void BindComboValue()
        {
            try
            {
                // The calculations test only the year IDs 0 and 1. In the import, an ID of 1
                // becomes true for both Year and Report.
                objYear = new IdNamePair[]
                    {
                        new IdNamePair { ID = 0, Name = GlobalPref.GetResourceValueResx("cmbThisYear").ToString() },
                        new IdNamePair { ID = 1, Name = GlobalPref.GetResourceValueResx("cmbNextYear").ToString() }
                    };
                objReport = new IdNamePair[]
                    {
                        new IdNamePair { ID = 0, Name = "Profit & Loss" },
                        new IdNamePair { ID = 1, Name =GlobalPref.GetResourceValueResx("cmbBalanceSheet").ToString() }
                    };


                cmbYear.ItemsSource = objYear.ToArray();
                cmbYear.DisplayMemberPath = "Name";
                cmbYear.SelectedValuePath = "ID";
                // Both combos start on ID 0, the first entry.
                cmbYear.SelectedValue = 0;

                cmbReport.ItemsSource = objReport.ToArray();
                cmbReport.DisplayMemberPath = "Name";
                cmbReport.SelectedValuePath = "ID";
                cmbReport.SelectedValue = 0;

            }
            catch (Exception ex)
            {
                // A failure at any step, such as a resource lookup, leaves the combos after it
                // unbound, and the message goes to the footer.
                SetFooterMessag(true, ex.Message);
            }


        }

        private void btnImportFromExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both the plan text and the revision text must be nonblank; the first failing
                // check shows a footer message and stops.
                if (optBudgetPlan.Text.Trim() == "")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgEnterBudgetPlan").ToString());
                    return;
                }
                if (cmbRevision.Text.Trim() == "")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgEnterRevision").ToString());
                    return;
                }
                BudgetPlan objBudgetPlan = new BudgetPlan();
                // A SelectedID of -1 means no existing plan is selected, so the plan goes out with
                // id 0. The revision below takes SelectedID unchanged.
                objBudgetPlan.BudgetPlanId = optBudgetPlan.SelectedID == -1 ? 0 : optBudgetPlan.SelectedID;
                objBudgetPlan.BPlan = optBudgetPlan.Text;
                List<BudgetPlanningDetails> lstBudgetPlanning = new List<BudgetPlanningDetails>();
                BudgetRevision[] objBudgetRevision = new BudgetRevision[1];
                objBudgetRevision[0] = new BudgetRevision();
                objBudgetRevision[0].BudgetPlanId = Convert.ToInt32(optBudgetPlan.SelectedID);
                objBudgetRevision[0].RevisionId = Convert.ToInt32(cmbRevision.SelectedValue);
                // The revision text must parse as an integer; otherwise Convert throws and the
                // outer catch shows the message in the status bar.
                objBudgetRevision[0].Revision = Convert.ToInt32(cmbRevision.Text.Trim());
                objBudgetRevision[0].Year = Convert.ToInt32(cmbYear.SelectedValue) == 1 ? true : false;
                objBudgetRevision[0].Report = Convert.ToInt32(cmbReport.SelectedValue) == 1 ? true : false;
                objBudgetRevision[0].BudgetTagName = optBudgetTag.Text;
                // strName keeps the tag name so it can be passed to the import dialog alongside
                // the plan.
                strName = objBudgetRevision[0].BudgetTagName;
                objBudgetRevision[0].Active = (bool)chkActive.IsChecked;
                objBudgetPlan.BRevision = objBudgetRevision;
                wndBudgetPlanningImport wndBudgetPlanning = new wndBudgetPlanningImport(objBudgetPlan, m_bScreenIdentityFlag, strName);
                try
                {
                    // The owner is found by walking a fixed chain of parents from a TabItem up to
                    // a Window. If the layout differs, an as cast yields null and the next Parent
                    // access throws. The empty catch absorbs that, and the dialog then opens with
                    // no owner.
                    wndBudgetPlanning.Owner = this.Parent.GetType().ToString() == "System.Windows.Controls.TabItem" ? ((((((((System.Windows.Controls.TabItem)(this.Parent)).Parent as System.Windows.Controls.TabControl).Parent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Border).Parent as System.Windows.Window : null;
                }
                catch { }
                bool? result = wndBudgetPlanning.ShowDialog();
                // The status message appears only when the dialog returned true and an existing
                // plan, with SelectedID above 0, was chosen.
                if (result == true && optBudgetPlan.SelectedID > 0)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, GlobalPref.GetResourceValueResx("msgBPlanExist").ToString(), GlobalPref.GetResourceValueResx("msgBPlanExist").ToString());
                }
            }
            catch (Exception ex)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, ex.Message, ex.Message);
            }
        }

        private void txtFSearch_Search(object sender, RoutedEventArgs e)
        {
            if (fgrdBudget.DataSource == null)
                return;
            // OfType keeps only BudgetPlanningDetails items, and the index i below is used
            // directly as the grid row.
            List<BudgetPlanningDetails> objG = (((object[])fgrdBudget.DataSource)).OfType<BudgetPlanningDetails>().ToList();
            for (int i = 0; i < objG.Count(); i++)
            {
                // Matching is a case-insensitive substring test, so empty search text matches the
                // first row. Only the first match gets focus, in column 5.
                if (objG[i].Account.ToLower().Contains(txtFSearch.Text.ToLower()))
                {
                    fgrdBudget.FocusCell(i, 5);
                    break;
                }
            }
            // The event is marked handled even when no row matched, but not when the grid has no
            // data source.
            e.Handled = true;
        }
        private void btnDeleteRevision_Click(object sender, RoutedEventArgs e)
        {
            Output objOutput = new Output();
            string strQuery = "";
            // Sends the plan id, the selected revision value, the company id and an empty query
            // string to DeleteBudgetValueByRevision. The reply's ReturnData is read as a bool.
            objOutput = Connection.CallServeRequest(ServiceType.TModule, new object[] { CoreTransactionsMethods.DeleteBudgetValueByRevision, (int)optBudgetPlan.SelectedID, cmbRevision.SelectedValue, GlobalPref.CompId, strQuery });
            // On true the screen shows a status message and resets through btnClear_Click; on
            // false nothing is shown.
            if ((bool)objOutput.ReturnData)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Success, "Delete Budget plan by Revision", "");
                btnClear_Click(sender, e);
            }
        }
    }
}
