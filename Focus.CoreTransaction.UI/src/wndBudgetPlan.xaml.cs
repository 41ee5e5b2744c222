/*
 * Event handlers for a budget planning grid that load account budgets from the server, split
 * selected account budgets into periods through a dialog, and propose the next revision number.
 * btnGetDetails_Click fills objBudgetPlanningDetails from a CoreTransactions service call,
 * recomputes the two top group rows, binds the grid and rebuilds lstBudgetSplitDetails with one
 * empty entry per MasterId. btnSplit_Click reads those two collections, so it depends on a prior
 * load. It copies the dialog's per-period figures back into both collections, then recomputes the
 * group totals and rebinds. Each handler reports errors, including exceptions, in the footer
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.OleDb;
using Focus.Common.DataStructs;
using Focus.Conn;
using TransactionBudget = Focus.CoreTransaction.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBudgetPlan.xaml
    /// </summary>
    public partial class wndBudgetPlan : Grid
    {
        /// <summary>
        /// Collects the selected leaf rows with a positive budget, checks them, and opens
        /// wndSplitBudget with them. On OK, it writes the returned period values and totals back
        /// into lstBudgetSplitDetails and objBudgetPlanningDetails, then refreshes the group totals
        /// and the grid.
        /// </summary>
        private void btnSplit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no row selected, the footer asks for an account and nothing else happens.
                if (fgrdBudget.SelectedRowIndex.Length == 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgSelectAccForSplitBudget").ToString());
                    return;
                }
                int[] iSelectedItems = fgrdBudget.SelectedRowIndex;
                List<TransactionBudget.BudgetPlanningDetails> lstData = new List<TransactionBudget.BudgetPlanningDetails>();
                
                int iCompId = GlobalPref.CompId;
                for (int i = 0; i < iSelectedItems.Length; i++)
                {
                    ReportRowHeader t = (ReportRowHeader)fgrdBudget.GetCellText(iSelectedItems[i], 0);
                    // Group rows are skipped, so only leaf accounts are offered for splitting;
                    // their parent totals are recomputed later.
                    if (!t.TreeData.IsGroup)
                    {
                        // A row whose budget cell is zero or negative is left out, so an account
                        // with no budget never reaches the dialog.
                        if (Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iBudgetIndex)) > 0)
                        {
                            TransactionBudget.BudgetPlanningDetails objBPDetails = new TransactionBudget.BudgetPlanningDetails();
                            objBPDetails.BudgetPlanDetailsId = t.Id;
                            objBPDetails.ParentId = Convert.ToInt32(fgrdBudget.GetCellText(iSelectedItems[i], iParentIdIndex));
                            objBPDetails.MasterId = Convert.ToInt32(fgrdBudget.GetCellText(iSelectedItems[i], iMasterIdIndex));
                            objBPDetails.Account = fgrdBudget.GetCellText(iSelectedItems[i], iAccountIndex).ToString();
                            objBPDetails.Value = Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iBudgetIndex));
                            objBPDetails.RevisionId = Convert.ToInt16(cmbRevision.SelectedValue);
                            objBPDetails.year = Convert.ToInt32(cmbYear.SelectedValue);
                            // For a non-yearly row the saved period dates and values come from
                            // lstBudgetSplitDetails, matched by MasterId. First() throws when no
                            // entry matches, and the catch block then shows that message in the
                            // footer.
                            if (Convert.ToString(fgrdBudget.GetCellText(iSelectedItems[i], iSplitTypeIndex)) != "Yearly")
                            {
                                objBPDetails.SplitValue = lstBudgetSplitDetails.Where(p => p.MasterId ==objBPDetails.MasterId).First().SplitValue;
                                objBPDetails.BudgetDate = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails.MasterId).First().BudgetDate;
                            }
                            else
                            {
                                // A yearly row reads its split data from objBudgetPlanningDetails
                                // at the grid row index. This relies on grid rows lining up
                                // one-to-one with that array.
                                objBPDetails.SplitValue = objBudgetPlanningDetails[iSelectedItems[i]].SplitValue;
                                objBPDetails.BudgetDate = objBudgetPlanningDetails[iSelectedItems[i]].BudgetDate;
                            }
                            objBPDetails.SplitType = objBudgetPlanningDetails[iSelectedItems[i]].SplitType;                            
                            if (fgrdBudget.GetCellText(iSelectedItems[i], iBudgetIndex) == null)
                            {
                                objBPDetails.Value = 0;
                            }
                            else
                            {
                                objBPDetails.Value = Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iBudgetIndex));
                            }

                            objBPDetails.ThisYearActualValue = Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iThisYearActualIndex));
                            objBPDetails.ThisYearBudgetValue = Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iThisYearBudgetIndex));
                            objBPDetails.LastYearActualValue = Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iLastYearActualIndex));
                            objBPDetails.LastYearBudgetValue = Convert.ToDecimal(fgrdBudget.GetCellText(iSelectedItems[i], iLastYearBudgetIndex));
                            lstData.Add(objBPDetails);
                        }
                    }
                }

                // Among positive rows, Yearly ones are ignored and the remaining split types are
                // counted once each. For example, Monthly plus Yearly gives one type and passes,
                // while Monthly plus Weekly gives two and is rejected.
                if (lstData.Where(p=>p.Value>0 && p.SplitType!="Yearly").Select(p => p.SplitType).Distinct().ToList().Count > 1)
                {
                    // Select Either Montly or Weekly ,It is not allow to select Both.
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgCanNotSelectSplit").ToString());
                    return;
                }
               

                  // This runs after the type check. An empty list has no split types, so the check
                  // above passes, and it is caught here instead.
                  if (lstData.Count <= 0)
                {
                    // Budget not define for selected Account
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgBudgetNotDefinedForAcc").ToString());
                    return;
                }

                wndSplitBudget wSplitBudget = new wndSplitBudget(lstData.ToArray(), Convert.ToBoolean(cmbYear.SelectedValue),Convert.ToInt32(optBudgetTag.SelectedID),m_arrActionId,  FConvert.GetYearId(iCompId));
                wSplitBudget.ShowDialog();
                // Everything below runs only when the dialog is confirmed; a cancelled dialog
                // leaves both collections and the grid untouched.
                if (wSplitBudget.DialogResult == true)
                {
                    // Each split entry is matched to each dialog row by MasterId, taken from
                    // column 0 of that row.
                    for (int iCount = 0; iCount < lstBudgetSplitDetails.Count; iCount++)
                    {
                        for (int iNo = 0; iNo < wSplitBudget.arrObjArrayDataSource.Length; iNo++)
                        {
                            if (lstBudgetSplitDetails[iCount].MasterId == Convert.ToInt32(wSplitBudget.arrObjArrayDataSource[iNo][0]))
                            {
                                // Columns 0 to 2 of a dialog row are fixed fields, and every
                                // column from index 3 on is one period. For example, a row 15 wide
                                // gives 12 periods, and column 3 lands in slot 0. Both array sizes
                                // come from row 0, so all rows are assumed to be that width.
                                int[] iBudgetdate = new int[wSplitBudget.arrObjArrayDataSource[0].Length - 3];
                                decimal[] decSplitValue = new decimal[wSplitBudget.arrObjArrayDataSource[0].Length - 3];
                                for (int i = 0; i < wSplitBudget.arrObjArrayDataSource[0].Length; i++)
                                {
                                    if (i > 2)
                                    {
                                        decSplitValue[i - 3] = Convert.ToDecimal(wSplitBudget.arrObjArrayDataSource[iNo][i]);
                                        // The column header of a period column is parsed as a date
                                        // and stored in the integer form produced by
                                        // Date.DateToInt.
                                        iBudgetdate[i - 3] = Date.DateToInt(Convert.ToDateTime(wSplitBudget.fgrdSplitBudget.GetColumnName(i)));
                                    }
                                }
                                lstBudgetSplitDetails[iCount].BudgetDate = iBudgetdate;
                                lstBudgetSplitDetails[iCount].SplitValue = decSplitValue;                             
                                // Column 2 of the dialog row becomes the account's new budget
                                // Value in the planning array.
                                objBudgetPlanningDetails.Where(p => p.MasterId == lstBudgetSplitDetails[iCount].MasterId).First().Value =  Convert.ToDecimal(wSplitBudget.arrObjArrayDataSource[iNo][2]);
                                // A split selector value of 1 marks the account Monthly; any other
                                // value marks it Weekly.
                                if(Convert.ToInt32(wSplitBudget.cmbSplit.SelectedValue)==1)
                                objBudgetPlanningDetails.Where(p => p.MasterId == lstBudgetSplitDetails[iCount].MasterId).First().SplitType="Monthly";
                                else
                                objBudgetPlanningDetails.Where(p => p.MasterId == lstBudgetSplitDetails[iCount].MasterId).First().SplitType = "Weekly";
                            }
                        }
                       
                    }
                    // Report value 0 selects the income/expense pair, and any other value selects
                    // the assets/liability pair. A group id of 0 or less means that group is
                    // absent and is skipped.
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                    {
                        if (iIncomeGroupId > 0)
                        {
                            // The group row is recomputed only after the leaf Values above have
                            // been updated, so the new total includes the split results.
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().Value = UpdateAccountGroupBudget(iIncomeGroupId);
                        }
                        if (iExpenseGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().Value = UpdateAccountGroupBudget(iExpenseGroupId);
                        }
                    }
                    else
                    {
                        if (iAssetsGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().Value = UpdateAccountGroupBudget(iAssetsGroupId);
                        }

                        if (iLiabilityGroupId > 0)
                        {
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().Value = UpdateAccountGroupBudget(iLiabilityGroupId);
                        }
                    }
                    // Rebinding pushes the updated Values and split types into the grid.
                    BindBudgetDetails();
                    
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing MasterId in a First() lookup or a bad conversion,
                // ends up here as a footer message.
                SetFooterMessag(true, ex.Message);
            }
        }

        /// <summary>
        /// Loads the budget accounts for the two top groups of the selected report type, recomputes
        /// those group rows, binds the grid, and resets the split cache.
        /// </summary>
        private void btnGetDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Holds the two group ids sent to the server, in the order income/expense or
                // assets/liability.
                int[] iArrType = new int[2];
                // Do not Allow To refresh Revised Budget.
                if (Convert.ToInt32(cmbRevision.SelectedValue) > 0)
                {                    
                    // A revision above 0 leaves the grid unchanged and shows no message.
                    return;
                }
                if (Convert.ToBoolean(cmbReport.SelectedValue) == false)
                {
                    // At least one of the pair must be defined; an undefined id (0 or less) is
                    // still sent in its slot.
                    if (iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                    {
                        SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString());
                        return;
                    }
                    iArrType[0] = iIncomeGroupId;
                    iArrType[1] = iExpenseGroupId;
                }
                else
                {
                    if (iAssetsGroupId <= 0 && iLiabilityGroupId <= 0)
                    {
                        SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_AssetsAndLiability").ToString());
                        return;
                    }
                    iArrType[0] = iAssetsGroupId;
                    iArrType[1] = iLiabilityGroupId;
                }

                Output opRes = new Output();
                // The request carries the method id, the group ids, the report kind as Int16, the
                // selected budget tag option and iTagId. ReturnData is then cast to a list of
                // BudgetPlanningDetails, and any other type throws into the catch.
                opRes = Connection.CallServeRequest(ServiceType.CoreTransactions, new object[] { CoreTransactionsMethods.GetBudgetAccountDetails, iArrType, Convert.ToInt16(cmbReport.SelectedValue), optBudgetTag.SelectedID , iTagId});
                objBudgetPlanningDetails = ((List<TransactionBudget.BudgetPlanningDetails>)opRes.ReturnData).ToArray();
				if (Convert.ToInt32(cmbReport.SelectedValue) == 0) {

                    // Each present group row gets its Value and its four comparison columns (this
                    // and last year, budget and actual) from the matching Update* helpers. First()
                    // requires the group row to be in the returned data.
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
                // The grid is bound before the split cache is rebuilt. The cache is then filled
                // with one empty BudgetSplitDetails per loaded row, so earlier splits are
                // discarded and the MasterId lookup in btnSplit_Click can succeed.
                BindBudgetDetails();
                lstBudgetSplitDetails = new List<TransactionBudget.BudgetSplitDetails>();
                for (int i = 0; i < objBudgetPlanningDetails.Length; i++)
                {
                    TransactionBudget.BudgetSplitDetails objBudgetSplitDet = new TransactionBudget.BudgetSplitDetails();
                    objBudgetSplitDet.MasterId = objBudgetPlanningDetails[i].MasterId;
                    lstBudgetSplitDetails.Add(objBudgetSplitDet);
                }
            }
            catch (Exception ex)
            {
                SetFooterMessag(true, ex.Message);
            }
        }      

        /// <summary>
        /// Proposes the next revision number in the revision combo without saving anything.
        /// </summary>
        private void btnCNRevision_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (objBudgetPlan != null && objBudgetPlan.BRevision != null)
                {
                    // For example, existing revisions 0, 1 and 2 give 3.
                    int MaxRevId = (from T in objBudgetPlan.BRevision select T.Revision).Max() + 1;
                    cmbRevision.Text = MaxRevId.ToString();
                }
                else
                {
                    // With no plan or no revision list loaded, the first revision number, 1, is
                    // proposed.
                    cmbRevision.Text = Convert.ToString(1);
                }
                // Focus is moved to the combo so the user can accept or edit the proposed number.
                cmbRevision.Focus();
            }
            catch (Exception ex)
            {
                // Any failure while computing the number appears in the footer rather than being
                // thrown.
                SetFooterMessag(true, ex.Message);
            }
        }
    }
}
