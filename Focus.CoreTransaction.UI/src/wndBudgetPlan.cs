/*
 * This partial WPF Grid holds the state behind a budget-planning grid of accounts and account
 * groups. Its shown handler recomputes the budget of one selected account from a method and
 * percentage picked in a dialog. The constructor binds the combos, preferences and revision
 * control, and the first Loaded event fills the grid. The click handler checks the selection and
 * split type, then takes a base amount from the cached rows in objBudgetPlanningDetails, chosen by
 * method and by cmbYear (0 or 1). It transforms that amount, writes it back, recomputes the group
 * totals and rebinds the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Conn;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using System.Data.Linq.SqlClient;
using Focus.Common;
using System.Windows.Threading;

namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlan : Grid
    {
        private BudgetPlan objBudgetPlan = new BudgetPlan();
        IdNamePair[] objYear;
        IdNamePair[] objReport;
        /// <summary>
        /// Cached planning rows, looked up by MasterId; the click handler reads their year columns
        /// and writes their Value before rebinding.
        /// </summary>
        BudgetPlanningDetails[] objBudgetPlanningDetails;
        List<BudgetRevision> lstBudgetRevision;
        List<BudgetSplitDetails> lstBudgetSplitDetails;

        int iTagId;
        int iMasterId;
        /// <summary>
        /// The four group ids below are only used for roll-up when they are greater than zero;
        /// report 0 uses income and expense, any other report uses assets and liabilities.
        /// </summary>
        int iIncomeGroupId;
        int iExpenseGroupId;
        int iAssetsGroupId;
        int iLiabilityGroupId;
        int iParentId;
        int[] m_arrActionId;

        decimal dAmt;
        decimal dPerc;
        bool bIsIncrease;
        bool m_bScreenIdentityFlag = false;

        short iMethodType;
        int iCheckBudget;
        int iCheckBudgetGroup;
        bool byear;

        string strTagName = "";
        /// <summary>
        /// Column indexes into fgrdBudget, used to read cell text such as the MasterId of a
        /// selected row.
        /// </summary>
        int iMasterIdIndex;
        int iParentIdIndex;
        int iAccountIndex;
        int iBudgetIndex;
        int iSplitTypeIndex;
        int iThisYearBudgetIndex;
        int iThisYearActualIndex;
        int iLastYearBudgetIndex;
        int iLastYearActualIndex;
        string strValue = string.Empty;
        string strName = string.Empty;

        wndBudgetSearch objWndBudgetSearch = new wndBudgetSearch();
        /// <summary>
        /// Set true at the end of the constructor and cleared on the first Loaded, so the grid is
        /// bound once even if Loaded fires again.
        /// </summary>
        bool m_IsFirst = false;
        bool m_bWorkStarted;
        BackgroundWorker m_worker;
        bool m_bIsLoadFromSearch;
        object m_Sender;

        public string ToTag { get; set; }

        public wndBudgetPlan(int[] arrActionId)
        {
            InitializeComponent();
            BindComboValue();
            BudgetPreferenceSetting();
            BindBRevisionControl();
            // The action ids are stored before EnableDisableButtons runs.
            m_arrActionId = arrActionId;
            EnableDisableButtons();
            m_IsFirst = true;
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_IsFirst)
            {
                m_IsFirst = false;
                BindBudgetPlanning();
                fgrdBudget.RefreshGridRows();
            }
        }

        private void btnCBudget_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection array the handler returns silently; an empty array instead
                // shows a footer message.
                if (fgrdBudget.SelectedRowIndex == null)
                    return;

                if (fgrdBudget.SelectedRowIndex.Length == 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgbudgetaccountdetails").ToString());
                    return;
                }
                int[] arr = fgrdBudget.SelectedRowIndex;

                // The cached rows must exist and the first must have a positive MasterId before
                // any row is worked on.
                if (objBudgetPlanningDetails.Length == 0 || objBudgetPlanningDetails[0].MasterId <= 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgbudgetaccountdetails").ToString());
                    return;
                }

                // Only the first selected row is used, even when several rows are selected.
                iMasterId = Convert.ToInt32(fgrdBudget.GetCellText((int)arr.GetValue(0), iMasterIdIndex));


                // A row that is missing or not split as Yearly gets a footer message; duplicate
                // MasterIds make SingleOrDefault throw, and the catch below reports it.
                if (Convert.ToString(objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).Select(s => s.SplitType).SingleOrDefault()) != "Yearly")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgOnlyYearlyBP").ToString());
                    return;
                }


                wndCreateBudget objWndCreateBudget = new wndCreateBudget(m_arrActionId);
                objWndCreateBudget.ShowDialog();

                // The dialog's percentage, method and direction are read only when it closes with
                // a true result.
                if (objWndCreateBudget.DialogResult == true)
                {
                    dPerc = objWndCreateBudget.dPerc;
                    iMethodType = objWndCreateBudget.iMethodType;
                    bIsIncrease = objWndCreateBudget.IsIncrease;

                    // With year selection 0, the Projected and Average methods are refused before
                    // any amount changes.
                    if (Convert.ToInt16(cmbYear.SelectedValue) == 0)
                    {
                        if (iMethodType == (short)CBuget.Projected || iMethodType == (short)CBuget.Average)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgOnlyNextYearBP").ToString());
                            return;
                        }
                    }

                    // Column 0 holds the row header; group rows go to the hierarchy update instead
                    // of the single-account calculation below.
                    if (((ReportRowHeader)fgrdBudget.GetCellText((int)arr.GetValue(0), 0)).TreeData.IsGroup == true)
                    {
                        UpdateHierarchyCBudgetAmount();
                    }
                    else
                    {
                        iMasterId = Convert.ToInt32(fgrdBudget.GetCellText((int)arr.GetValue(0), iMasterIdIndex));

                        // Picks the base amount: year selection 0 reads the last-year columns and
                        // 1 reads the this-year columns, using budget values for Population and
                        // actual values for the other methods. First throws if the row is missing,
                        // and the catch reports it.
                        if (iMethodType == (short)CBuget.Population && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearBudgetValue;
                        }
                        else if (iMethodType == (short)CBuget.Population && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearBudgetValue;
                        }
                        else if (iMethodType == (short)CBuget.ManualIncreaseOrDecrease && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == (short)CBuget.ManualIncreaseOrDecrease && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
                        }
                        else if (iMethodType == (short)CBuget.PreviousYear && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == (short)CBuget.Projected && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
                        }
                        else if (iMethodType == (short)CBuget.Average && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == (short)CBuget.PreviousYear && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == (short)CBuget.PreviousYear && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().ThisYearActualValue;
                        }

                        // A zero base is rejected before it is scaled or divided.
                        if (dAmt == 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgAmountShouldNotbeZero").ToString());
                            return;
                        }

                        // Percentage change, e.g. 1000 at 10 percent gives 1100 when increasing
                        // and 900 when decreasing.
                        if (iMethodType == (short)CBuget.Population || iMethodType == (short)CBuget.ManualIncreaseOrDecrease)
                        {
                            if (bIsIncrease)
                                dAmt = dAmt + ((dAmt * dPerc) / 100);
                            else
                                dAmt = dAmt - ((dAmt * dPerc) / 100);
                        }
                        else if (iMethodType == (short)CBuget.Projected)
                        {
                            // Annualises the amount over the month difference between now and the
                            // accounting date, e.g. 600 over -3 months gives |600 * 12 / -3| =
                            // 2400; a zero month difference throws and is reported in the footer.
                            int months = SqlMethods.DateDiffMonth(System.DateTime.Now, new Date(GlobalPref.CalenderType).IntToDate(GlobalPref.AccountingDate));
                            dAmt = Math.Abs(dAmt * 12 / months);
                        }
                        else if (iMethodType == (short)CBuget.Average)
                        {
                            Output objOutput = new Output();

                            // Divides by the server's revision count for this account and the
                            // selected tag, e.g. 3000 over 3 revisions gives 1000; a count of zero
                            // leaves the amount unchanged.
                            decimal DRCount = Convert.ToDecimal(Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetBRevisionCount, iMasterId, Convert.ToInt32(optBudgetTag.SelectedID)).ReturnData);
                            if (DRCount != 0)
                            {
                                dAmt = dAmt / DRCount;
                            }
                        }

                        // The new amount goes into the cached row, so the group totals computed
                        // next include it.
                        objBudgetPlanningDetails.Where(p => p.MasterId == iMasterId).First().Value = dAmt;

                        // Group totals are recomputed from the cached rows after the account
                        // change, so the parent figures match the new value.
                        if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                        {
                            if (iIncomeGroupId > 0)
                            {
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
                    }
                    // Rebinding runs for both the group path and the single-account path, so the
                    // grid shows the updated cached values.
                    BindBudgetDetails();
                }
                objWndCreateBudget.ShowInTaskbar = false;
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, including a missing row or a division by zero,
                // is shown in the footer instead of being raised.
                SetFooterMessag(true, ex.Message);
            }
        }
    }
}
