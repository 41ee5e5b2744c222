/*
 * Two button handlers for the budget grid share the row array objBudgetPlanningDetails, the
 * per-account split list lstBudgetSplitDetails and four group ids. btnGetDetails_Click loads saved
 * budget rows from the transaction service, recomputes the group rows' totals, redraws the grid
 * and then rebuilds lstBudgetSplitDetails with one entry per row. btnSplit_Click collects the
 * checked leaf accounts and opens wndSplitBudget as a modal dialog. On acceptance it copies the
 * per-period values and dates back into lstBudgetSplitDetails, updates row totals and split types,
 * and recomputes group totals. Split looks up lstBudgetSplitDetails by MasterId, so get-details
 * has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreTransaction.DataStructs;
using Focus.Security.DataStructs;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlanning : Grid
    {
        #region -- Button events --

        /// <summary>
        /// Builds one BudgetPlanningDetails per qualifying checked grid row and hands them to the
        /// split dialog; failures anywhere end up as a footer message.
        /// </summary>
        private void btnSplit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing checked the handler only shows a message and returns.
                if (fgrdBudget.CheckNodes.Length == 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgSelectAccForSplitBudget").ToString());
                    return;
                }

                List<BudgetPlanningDetails> lstBudgetPlanning = new List<BudgetPlanningDetails>();
                BudgetPlanningDetails objBPDetails;
                for (int i = 0; i < fgrdBudget.CheckNodes.Length; i++)
                {
                    // Only non-group rows with a positive Value are collected, so group rows and
                    // zero budgets are skipped silently; Convert.ToDecimal turns a null cell into
                    // 0, so an empty Value is skipped too.
                    if (!Convert.ToBoolean(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "IsGroup")) && Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "Value")) > 0)
                    {
                        objBPDetails = new BudgetPlanningDetails();

                        objBPDetails.BudgetPlanDetailsId = Convert.ToInt32(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "BudgetPlanDetailsId"));
                        objBPDetails.ParentId = Convert.ToInt32(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "ParentId"));
                        objBPDetails.MasterId = Convert.ToInt32(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "MasterId"));
                        objBPDetails.Account = fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "Account").ToString();
                        objBPDetails.Value = Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "Value"));
                        // The revision goes through Int16 before widening, so a value outside the
                        // short range throws OverflowException, which the catch below shows in the
                        // footer.
                        objBPDetails.RevisionId = (int)Convert.ToInt16(cmbRevision.SelectedValue);
                        objBPDetails.year = Convert.ToInt32(cmbYear.SelectedValue);
                        // Non-yearly rows take their split periods from lstBudgetSplitDetails by
                        // MasterId; First throws when no entry matches. Yearly rows read them from
                        // objBudgetPlanningDetails, using the checked node number as the array
                        // index, so grid rows and array positions must line up.
                        if (Convert.ToString(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "SplitType")) != "Yearly")
                        {
                            objBPDetails.SplitValue = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails.MasterId).First().SplitValue;
                            objBPDetails.BudgetDate = lstBudgetSplitDetails.Where(p => p.MasterId == objBPDetails.MasterId).First().BudgetDate;
                        }
                        else
                        {
                            objBPDetails.SplitValue = objBudgetPlanningDetails[fgrdBudget.CheckNodes[i]].SplitValue;
                            objBPDetails.BudgetDate = objBudgetPlanningDetails[fgrdBudget.CheckNodes[i]].BudgetDate;
                        }
                        // The split type always comes from the stored row, never from the grid
                        // cell that chose the branch above.
                        objBPDetails.SplitType = objBudgetPlanningDetails[fgrdBudget.CheckNodes[i]].SplitType;
                        if (fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "Value") == null)
                        {
                            objBPDetails.Value = 0;
                        }
                        else
                        {
                            objBPDetails.Value = Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "Value"));
                        }

                        // The four comparison figures are copied from the grid into the record
                        // passed to the dialog.
                        objBPDetails.ThisYearActualValue = Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "ThisYearActualValue"));
                        objBPDetails.ThisYearBudgetValue = Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "ThisYearBudgetValue"));
                        objBPDetails.LastYearActualValue = Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "LastYearActualValue"));
                        objBPDetails.LastYearBudgetValue = Convert.ToDecimal(fgrdBudget.GetText(fgrdBudget.CheckNodes[i], "LastYearBudgetValue"));

                        lstBudgetPlanning.Add(objBPDetails);
                    }
                }

                // Yearly rows are ignored here, and all other collected rows must share one split
                // type: Monthly plus Yearly counts 1 and passes, while Monthly plus Weekly counts
                // 2 and is rejected.
                if (lstBudgetPlanning.Where(p => p.Value > 0 && p.SplitType != "Yearly").Select(p => p.SplitType).Distinct().ToList().Count > 1)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgCanNotSelectSplit").ToString());
                    return;
                }

                // The list is empty when every checked row was a group or had no positive value.
                if (lstBudgetPlanning.Count <= 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgBudgetNotDefinedForAcc").ToString());
                    return;
                }

                //Show split budget window
                int compId = GlobalPref.CompId;
                // The dialog gets the collected rows as an array plus the year, tag, action ids
                // and the current company's year id; ShowDialog blocks until it closes.
                wndSplitBudget objSplitBudget = new wndSplitBudget(lstBudgetPlanning.ToArray(), Convert.ToBoolean(cmbYear.SelectedValue), Convert.ToInt32(optBudgetTag.SelectedID), m_arrActionId, FConvert.GetYearId(compId));
                objSplitBudget.ShowDialog();

                // Only an accepted dialog changes state; cancelling leaves rows and split details
                // untouched.
                if (objSplitBudget.DialogResult == true)
                {
                    //Update split details in object
                    for (int i = 0; i < lstBudgetSplitDetails.Count; i++)
                    {
                        // Each dialog data row holds the MasterId in column 0, a total in column
                        // 2, and one period value per column from index 3 on, whose column name is
                        // a date.
                        for (int j = 0; j < objSplitBudget.arrObjArrayDataSource.Length; j++)
                        {
                            if (lstBudgetSplitDetails[i].MasterId == Convert.ToInt32(objSplitBudget.arrObjArrayDataSource[j][0]))
                            {
                                // Array sizes come from the first row's width, so every row is
                                // assumed equally wide; for example, 12 monthly columns give rows
                                // of length 15 and arrays of 12.
                                int[] iDate = new int[objSplitBudget.arrObjArrayDataSource[0].Length - 3];
                                decimal[] value = new decimal[objSplitBudget.arrObjArrayDataSource[0].Length - 3];
                                for (int k = 0; k < objSplitBudget.arrObjArrayDataSource[0].Length; k++)
                                {
                                    if (k > 2)
                                    {
                                        value[k - 3] = Convert.ToDecimal(objSplitBudget.arrObjArrayDataSource[j][k]);
                                        // The period column name is parsed as a DateTime and
                                        // stored as an int through Date.DateToInt; a name that
                                        // does not parse throws and lands in the catch.
                                        iDate[k - 3] = Date.DateToInt(Convert.ToDateTime(objSplitBudget.fgrdSplitBudget.GetColumnName(k)));
                                    }
                                }
                                // The new arrays replace the earlier split periods for this
                                // MasterId instead of merging with them.
                                lstBudgetSplitDetails[i].BudgetDate = iDate;
                                lstBudgetSplitDetails[i].SplitValue = value;
                                // The row total in column 2 becomes the Value of the planning row
                                // with the same MasterId.
                                objBudgetPlanningDetails.Where(p => p.MasterId == lstBudgetSplitDetails[i].MasterId).First().Value = Convert.ToDecimal(objSplitBudget.arrObjArrayDataSource[j][2]);
                                // A cmbSplit value of 1 marks the row Monthly; any other value
                                // marks it Weekly.
                                if (Convert.ToInt32(objSplitBudget.cmbSplit.SelectedValue) == 1)
                                {
                                    objBudgetPlanningDetails.Where(p => p.MasterId == lstBudgetSplitDetails[i].MasterId).First().SplitType = "Monthly";
                                }
                                else
                                {
                                    objBudgetPlanningDetails.Where(p => p.MasterId == lstBudgetSplitDetails[i].MasterId).First().SplitType = "Weekly";
                                }
                            }
                        }
                    }
                    //Refresh screen
                    if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                    {
                        // Report 0 uses the income and expense groups, any other the assets and
                        // liability groups; each configured group's Value is recomputed from its
                        // changed accounts before the grid is rebound.
                        if (iIncomeGroupId > 0)
                            objBudgetPlanningDetails.Where(p => p.MasterId == iIncomeGroupId).First().Value = UpdateAccountGroupBudget(iIncomeGroupId);
                        if (iExpenseGroupId > 0)
                            objBudgetPlanningDetails.Where(p => p.MasterId == iExpenseGroupId).First().Value = UpdateAccountGroupBudget(iExpenseGroupId);
                    }
                    else
                    {
                        if (iAssetsGroupId > 0)
                            objBudgetPlanningDetails.Where(p => p.MasterId == iAssetsGroupId).First().Value = UpdateAccountGroupBudget(iAssetsGroupId);
                        if (iLiabilityGroupId > 0)
                            objBudgetPlanningDetails.Where(p => p.MasterId == iLiabilityGroupId).First().Value = UpdateAccountGroupBudget(iLiabilityGroupId);
                    }
                    // Redraws the grid from objBudgetPlanningDetails so the new totals show.
                    BindBudgetDetails();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed First lookup or conversion, is shown in the
                // footer instead of propagating.
                SetFooterMessag(true, ex.Message);
            }
        }

        /// <summary>
        /// Reloads the budget rows for the selected report type and tag, then resets all split
        /// state.
        /// </summary>
        private void btnGetDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int[] iGroupId = new int[2];
                // A positive revision returns at once without a message; only revision values of
                // zero or less load details.
                if (Convert.ToInt32(cmbRevision.SelectedValue) > 0)
                {
                    return;
                }
                // A false report value selects income and expense, otherwise assets and liability;
                // one id of the pair may be zero, and it is still passed to the service.
                if (!Convert.ToBoolean(cmbReport.SelectedValue))
                {
                    if (iIncomeGroupId <= 0 && iExpenseGroupId <= 0)
                    { SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_IncomeAndExpense").ToString()); return; }
                    iGroupId[0] = iIncomeGroupId;
                    iGroupId[1] = iExpenseGroupId;
                }
                else
                {
                    if (iAssetsGroupId <= 0 && iLiabilityGroupId <= 0)
                    { SetFooterMessag(true, GlobalPref.GetResourceValueResx("Budget_AssetsAndLiability").ToString()); return; }
                    iGroupId[0] = iAssetsGroupId;
                    iGroupId[1] = iLiabilityGroupId;
                }
                Output objOutput = new Output();
                // The group pair, the report type as Int16, the selected tag and iTagId go to the
                // service; the returned list replaces objBudgetPlanningDetails entirely.
                objOutput = Connection.CallServeRequest(ServiceType.TRAN, CoreTransactionsMethods.GetExistingBudgetPlanning, iGroupId, Convert.ToInt16(cmbReport.SelectedValue), optBudgetTag.SelectedID, iTagId);
                objBudgetPlanningDetails = ((List<BudgetPlanningDetails>)objOutput.ReturnData).ToArray();

                // For each configured group, the budget value and the four this-year and last-year
                // figures are recomputed by the Update helpers; the group's row must be in the
                // returned data or First throws.
                if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                {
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

                // The grid is bound before the split list is rebuilt, so an exception in binding
                // leaves the old split list in place.
                BindBudgetDetails();

                // The list is rebuilt from scratch with one entry per loaded row, holding only its
                // MasterId, so every earlier split edit is discarded.
                lstBudgetSplitDetails = new List<BudgetSplitDetails>();
                for (int i = 0; i < objBudgetPlanningDetails.Length; i++)
                {
                    BudgetSplitDetails objAccDetails = new BudgetSplitDetails();
                    objAccDetails.MasterId = objBudgetPlanningDetails[i].MasterId;
                    lstBudgetSplitDetails.Add(objAccDetails);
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
