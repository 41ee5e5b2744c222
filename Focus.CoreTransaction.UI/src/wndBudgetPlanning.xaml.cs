/*
 * Lets a user re-plan the budget amount of one selected account row. It uses the amounts already
 * loaded for each account, with the choices made in a separate budget-creation dialog. The
 * constructor loads data, fills the combo boxes and settings, then enables buttons for the given
 * action ids. On the button click, the amount is looked up by MasterId in the loaded details array
 * and written back into the same array. The parent group totals are then recomputed and the grid
 * is rebound.
 */
using Focus.Conn;
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common;
using Focus.CoreTransaction.DataStructs;
using Focus.Security.DataStructs;
using System.Data;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;


namespace Focus.CoreTransaction.UI
{
    public partial class wndBudgetPlanning : Grid
    {
        #region Data Members
        /// <summary>
        /// Rows loaded for the grid; every lookup below finds its row by MasterId with First or
        /// SingleOrDefault.
        /// </summary>
        BudgetPlan objBudgetPlan = new BudgetPlan();

        Common.DataStructs.IdNamePair[] objYear;
        Common.DataStructs.IdNamePair[] objReport;
        BudgetPlanningDetails[] objBudgetPlanningDetails;
        List<BudgetRevision> lstBudgetRevision;
        List<BudgetSplitDetails> lstBudgetSplitDetails;
        string strTagName = "";
        int iTagId;
        int iMasterId;
        int iIncomeGroupId;
        /// <summary>
        /// Master ids of the top account groups; a value above zero means the group is present, and
        /// its total is recomputed after any account changes.
        /// </summary>
        int iExpenseGroupId;
        int iAssetsGroupId;
        int iLiabilityGroupId;
        int iParentId;
        string strValue = string.Empty;
        string strName = string.Empty;
        int[] m_arrActionId;
        /// <summary>
        /// The amount, percentage, direction and method are fields, not locals, so they keep their
        /// last values between clicks.
        /// </summary>
        decimal dAmt;
        decimal dPerc;
        bool bIsIncrease;
        bool m_bScreenIdentityFlag;
        private short iMethodType;
        private int iCheckBudget;
        private int iCheckBudgetGroup;
        bool byear;
        #endregion

        #region Constructor

        public wndBudgetPlanning(int[] arrActionId)
        {
            InitializeComponent();
            BindBudgetPlanning();
            BindComboValue();
            BudgetPreferenceSetting();
            BindBRevisionControl();
            // Multiple rows can be selected, but the click handler acts only on the first selected
            // index.
            fgrdBudget.MultipleRowSelection = true;
            m_arrActionId = arrActionId;
            // Runs last, after m_arrActionId is stored, so the button state is set from the action
            // ids passed in.
            EnableDisableButtons();

        }
        #endregion

        #region Events
        public string ToTag { get; set; }

        private void btnCBudget_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null selection means no row is chosen, so nothing happens and no message is
                // shown.
                if (fgrdBudget.SelectedRowIndex == null) return;
                int[] arrRowIndex = fgrdBudget.SelectedRowIndex;

                // An empty array, or a first row with a MasterId of zero or less, is treated as
                // having no account details to plan.
                if (objBudgetPlanningDetails.Length == 0 || objBudgetPlanningDetails[0].MasterId <= 0)
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgbudgetaccountdetails").ToString());
                    return;
                }

                iMasterId = Convert.ToInt32(fgrdBudget.GetText(arrRowIndex[0], "MasterId"));

                // Only rows split yearly can be re-planned. A MasterId with no match gives no
                // split type, so it is rejected too. A MasterId that matches more than one row
                // throws, and the catch below shows that error in the footer.
                if (Convert.ToString(objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).Select((s) => s.SplitType).SingleOrDefault()) != "Yearly")
                {
                    SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgOnlyYearlyBP").ToString());
                    return;
                }

                wndCreateBudget cdwnd = new wndCreateBudget(m_arrActionId);
                cdwnd.ShowDialog();
                if (cdwnd.DialogResult == true)
                {
                    // With year selection 0, methods 4 and 5 are refused before any value is
                    // changed.
                    if (Convert.ToInt16(cmbYear.SelectedValue) == 0)
                    {
                        if (cdwnd.iMethodType == 4 || cdwnd.iMethodType == 5)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgOnlyNextYearBP").ToString());
                            return;
                        }
                    }

                    dPerc = cdwnd.dPerc;
                    iMethodType = cdwnd.iMethodType;
                    bIsIncrease = cdwnd.IsIncrease;
                    // A group row goes through the hierarchy update; only a leaf row gets the
                    // per-method calculation below.
                    if (Convert.ToBoolean(fgrdBudget.GetText(arrRowIndex[0], "IsGroup")))
                    {
                        UpdateHierarchyCBudgetAmount();
                    }
                    else
                    {
                        // MasterId is read again here, this time by column index 2 rather than by
                        // column name.
                        iMasterId = Convert.ToInt32(fgrdBudget.GetText(arrRowIndex[0], 2));
                        // The base amount depends on both the method type and the year selection,
                        // and most year-0 cases read the last-year columns. If no branch matches,
                        // dAmt keeps whatever value it held from an earlier click.
                        if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().LastYearBudgetValue;
                        }
                        else if (iMethodType == 1 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().ThisYearBudgetValue;
                        }
                        else if (iMethodType == 2 && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == 2 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().ThisYearActualValue;
                        }
                        else if (iMethodType == 3 && Convert.ToInt32(cmbYear.SelectedValue) == 0)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == 4 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().ThisYearActualValue;
                        }
                        else if (iMethodType == 5 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().LastYearActualValue;
                        }
                        else if (iMethodType == 3 && Convert.ToInt32(cmbYear.SelectedValue) == 1)
                        {
                            dAmt = objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().ThisYearActualValue;
                        }
                        // A zero base amount stops the update, so the percentage and proportion
                        // steps never work on zero.
                        if (dAmt == 0)
                        {
                            SetFooterMessag(true, GlobalPref.GetResourceValueResx("msgAmountShouldNotbeZero").ToString());
                            return;
                        }
                        // Methods 1 and 2 apply a percentage change. For example, an amount of
                        // 1000 at 10% becomes 1100 when increasing or 900 when decreasing.
                        if (iMethodType == 1 || iMethodType == 2)
                        {
                            if (bIsIncrease)
                            {
                                dAmt = dAmt + ((dAmt * dPerc) / 100);
                            }
                            else
                            {
                                dAmt = dAmt - ((dAmt * dPerc) / 100);
                            }
                        }
                        else if (iMethodType == 4)
                        {
                            // Method 4 annualises the amount over the months between now and the
                            // accounting date. For example, 6000 over 6 months gives 6000 * 12 / 6
                            // = 12000. Math.Abs drops the sign of a negative month count. A month
                            // count of zero throws, and the catch reports it.
                            Int32 month = SqlMethods.DateDiffMonth(DateTime.Now, new Date(GlobalPref.CalenderType).IntToDate(GlobalPref.AccountingDate));
                            dAmt = Math.Abs((dAmt * 12) / month);
                        }
                        else if (iMethodType == 5)
                        {
                            Output objOutput = new Output();
                            // Method 5 scales the amount by its share of the account balance total
                            // that the service returns for this account and the selected tag. For
                            // example, 200 / 1000 * 5000 gives 1000. When the total is zero, the
                            // base amount is kept unchanged.
                            decimal dTotal = Convert.ToDecimal(Connection.CallServeRequest(ServiceType.CoreTransactionService, CoreTransactionsMethods.GetSumOfAccountBalance, iMasterId, Convert.ToInt32(optBudgetTag.SelectedID)).ReturnData);
                            if (dTotal != 0)
                            {
                                dAmt = dAmt / dTotal * objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().ThisYearActualValue;
                            }
                        }

                        // The new value is written into the loaded row itself, so the group totals
                        // computed next include it.
                        objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iMasterId).First().Value = dAmt;
                        // Report selection 0 recomputes the income and expense groups; any other
                        // value recomputes the assets and liability groups.
                        if (Convert.ToInt32(cmbReport.SelectedValue) == 0)
                        {
                            if (iIncomeGroupId > 0)
                            {
                                objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iIncomeGroupId).First().Value = UpdateAccountGroupBudget(iIncomeGroupId);
                            }
                            if (iExpenseGroupId > 0)
                            {
                                objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iExpenseGroupId).First().Value = UpdateAccountGroupBudget(iExpenseGroupId);
                            }
                        }
                        else
                        {
                            if (iAssetsGroupId > 0)
                            {
                                objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iAssetsGroupId).First().Value = UpdateAccountGroupBudget(iAssetsGroupId);
                            }
                            if (iLiabilityGroupId > 0)
                            {
                                objBudgetPlanningDetails.Where((BudgetPlanningDetails p) => p.MasterId == iLiabilityGroupId).First().Value = UpdateAccountGroupBudget(iLiabilityGroupId);
                            }
                        }
                    }
                    // Called after both the group path and the leaf path, so the grid is rebound
                    // only once per accepted dialog.
                    BindBudgetDetails();

                }

                cdwnd.ShowInTaskbar = false;
            }
            catch (Exception ex)
            {
                // Any exception in the handler is shown as a footer message instead of being
                // raised further.
                SetFooterMessag(true, ex.Message);
            }
        }
        #endregion
    }
}
