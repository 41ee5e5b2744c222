/*
 * Defines the WCF service contract for budget planning: loading, saving and deleting budget plans,
 * reading details by revision, computing budget and last-year actual figures for an account and
 * budget tag, splitting values for a new budget, and searching saved budgets. Every operation
 * takes iCompanyId to pick the company data, and saving and searching report failure through ref
 * error number and message arguments.
 */
using System;
using Focus.DatabaseFactory;
using System.ServiceModel;
using System.Collections.Generic;
using Focus.CoreTransaction.DataStructs;


namespace Focus.CoreTransaction.BL
{
    [ServiceContract]
    public interface IBudgetPlanning
    {
        [OperationContract]
        List<BudgetPlanningDetails> LoadBudgetPlanningDetails(int[] iArrGroupId, int iCompanyId, short iReportTypeint, int iBudgetTagId, int iTagId);

        /// <summary>
        /// iBudgetTagId defaults to 0 when an in-process caller omits it.
        /// </summary>
        [OperationContract]
        BudgetPlan GetBudgetPlanDetails(int iBudgetPlanId, Int32[] iArrGroupId, int iAccountingDate, int iCompanyId, int iBudgetTagId = 0);

        [OperationContract]
        bool SaveBudgetPlan(BudgetPlan objBudgetPlan, ref int iErrorNo, int iAccountingDate, short iCalId, ref string StrErrorMessage, int iCompanyId);

        [OperationContract]
        bool DeleteBudgetPlan(int iBudgetPlanId, int iCompanyId);

        [OperationContract]
        List<BudgetPlanningDetails> GetBudgetDetailByRevisionId(int iRevisionId, bool bReport, Int32[] iArrGroupId, int iAccountingDate, int iBudgetTagId, int iCompanyId, bool bYear);

        [OperationContract]
        decimal GetBudget(int iAccountId, int iBudgetTagId, int iDate, int iCompanyId);

        [OperationContract]
        decimal GetLastYearActualForConsideredMonths(int iAccountId, int iBudgetTagId, int iCompanyId);

        [OperationContract]
        List<decimal> GetValuesForSplitCreateBudget(int iAccountId, int iBudgetTagId, short iSplitType, short iMethodType, int iAccountingDate, short iRevisionId, int iWeekStratFrom, short iYear, int iCompanyId);

        [OperationContract]
        short GetDayOfWeek(int iWeekStartFrom, int iCompanyId);

        /// <summary>
        /// Has no OperationContract, so it is not part of the service contract and is reachable
        /// only through the interface in-process.
        /// </summary>
        string GetSavedBudgetDetailsQueryByRevisionId(string strAccountId, int iRevisionId, int iCompanyId, short iReportType, int iBudgetTagId, bool bYear);

        [OperationContract]
        List<BudgetSearch> SearchBudgetDetails(int iCompanyId, BudgetSearch objBudgetSearch, ref int iErrorNo, ref string strErrorMsg);
    }
}
