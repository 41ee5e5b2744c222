using System;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The core-transaction codes of 010's budget planning screens (wndBudgetSearch,
    /// wndSplitBudget, wndBudgetPlanningImport, wndBudgetPlanning, wndBudgetPlan), handed to
    /// BudgetPlanning for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// The parameters follow the code in the order the windows send them. Other codes go to the
        /// POS codes (MasterServices.PosAndLoginChecks.cs).
        /// </summary>
        private static Param ServeBudgetPlanning(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            int iCompanyId = objSession.CompanyId;
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            BudgetPlanning objPlanning = new BudgetPlanning();
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // wndBudgetSearch: the plans that match the search (plan, revision, active, year).
                case CoreTransactionsMethods.GetBudgetPlanDetails:
                    // wndBudgetPlan: a plan with its revisions (plan, the account groups, the
                    // year's start date)
                    if (!(arrParams[1] is BudgetSearch))
                        return Compression.Convert(new Output { ReturnData = objPlanning.GetBudgetPlanDetails(Convert.ToInt32(arrParams[1]), (int[])arrParams[2], Convert.ToInt32(arrParams[3]), iCompanyId), Message = string.Empty });
                    var lstPlans = objPlanning.SearchBudgetDetails(iCompanyId, (BudgetSearch)arrParams[1], ref iErrorNo, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstPlans, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                // wndSplitBudget: the first day of the week of the calendar the preference names,
                // and the amounts a budget is split into (account, budget tag, split, method,
                // date, revision, week start, next year or this).
                case CoreTransactionsMethods.DefaultSettingsMethods:
                    return Compression.Convert(new Output { ReturnData = objPlanning.GetDayOfWeek(Convert.ToInt32(arrParams[1]), iCompanyId), Message = string.Empty });

                case CoreTransactionsMethods.GetCalculatedBudgetplan:
                    var lstAmounts = objPlanning.GetValuesForSplitCreateBudget(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt16(arrParams[3]),
                        Convert.ToInt16(arrParams[4]), Convert.ToInt32(arrParams[5]), Convert.ToInt16(arrParams[6]), Convert.ToInt32(arrParams[7]), Convert.ToInt16(arrParams[8]), iCompanyId);
                    return Compression.Convert(new Output { ReturnData = lstAmounts, Message = string.Empty });

                // wndBudgetPlanningImport: the plan read from the spreadsheet saved (plan, last
                // accounting date, week start). Status 0 when saved; a budget tag not found
                // (SaveBudgetPlan's 4) is InvalidBudgetPlanTag, any other failure CheckBudgetPlan,
                // the name at fault as the Message; ReturnData whether it was saved.
                case CoreTransactionsMethods.InsertImportBudgetPlanning:
                    bool bSaved = objPlanning.SaveBudgetPlan((BudgetPlan)arrParams[1], ref iErrorNo, Convert.ToInt32(arrParams[2]), Convert.ToInt16(arrParams[3]), ref strErrorMsg, iCompanyId);
                    int iStatus = bSaved ? (int)OutputStatus.SuccessfulOperation : iErrorNo == 4 ? (int)COPAAccounts.InvalidBudgetPlanTag : (int)COPAAccounts.CheckBudgetPlan;
                    return Compression.Convert(new Output { ReturnData = bSaved, Message = strErrorMsg ?? string.Empty, Status = iStatus });

                // wndBudgetPlanning: a revision's lines (revision, balance sheet report, the account
                // groups, the year's start date, budget tag). The screen sends no next-year flag
                // (the look-up's last argument): this year's lines.
                case CoreTransactionsMethods.GETBUDGETPLANNING:
                // wndBudgetPlan's name of the same (revision, report, the account groups, date, tag)
                case CoreTransactionsMethods.GetRevisionData:
                    var lstRevisionLines = objPlanning.GetBudgetDetailByRevisionId(Convert.ToInt32(arrParams[1]), Convert.ToBoolean(arrParams[2]), (int[])arrParams[3],
                        Convert.ToInt32(arrParams[4]), Convert.ToInt32(arrParams[5]), iCompanyId, false);
                    return Compression.Convert(new Output { ReturnData = lstRevisionLines, Message = string.Empty });

                // the accounts of a new plan (the account groups, report, budget tag, tag id)
                case CoreTransactionsMethods.GetExistingBudgetPlanning:
                case CoreTransactionsMethods.GetBudgetAccountDetails:
                    var lstAccounts = objPlanning.LoadBudgetPlanningDetails((int[])arrParams[1], iCompanyId, Convert.ToInt16(arrParams[2]), Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]));
                    return Compression.Convert(new Output { ReturnData = lstAccounts, Message = string.Empty });

                // a plan with its revisions (plan, the account groups, the year's start date)
                case CoreTransactionsMethods.GetBudgetPlan:
                    // wndBudgetPlan sends this code for a revision's lines (revision, balance sheet
                    // report, the account groups, date, budget tag, next year)
                    if (arrParams[2] is bool)
                        return Compression.Convert(new Output { ReturnData = objPlanning.GetBudgetDetailByRevisionId(Convert.ToInt32(arrParams[1]), (bool)arrParams[2], (int[])arrParams[3],
                            Convert.ToInt32(arrParams[4]), Convert.ToInt32(arrParams[5]), iCompanyId, Convert.ToBoolean(arrParams[6])), Message = string.Empty });
                    return Compression.Convert(new Output { ReturnData = objPlanning.GetBudgetPlanDetails(Convert.ToInt32(arrParams[1]), (int[])arrParams[2], Convert.ToInt32(arrParams[3]), iCompanyId), Message = string.Empty });

                // the plan saved (plan, the year's start date, week start): whether it was saved;
                // Status -1 when another revision of its tag and year is active
                case CoreTransactionsMethods.SaveBudgetPlan:
                // wndBudgetPlan's save: its third value is the company currency preference, which
                // the save takes where wndBudgetPlanning hands the week start
                case CoreTransactionsMethods.BugetPlan:
                    bool bPlanSaved = objPlanning.SaveBudgetPlan((BudgetPlan)arrParams[1], ref iErrorNo, Convert.ToInt32(arrParams[2]), Convert.ToInt16(arrParams[3]), ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = bPlanSaved, Message = strErrorMsg ?? string.Empty, Status = iErrorNo });

                // the plan deleted (plan); a revision's values deleted (plan, revision; the company
                // and query it also sends are the session's and the class's own)
                case CoreTransactionsMethods.DELETEBUDGETPLAN:
                case CoreTransactionsMethods.DeleteBudget:
                    return Compression.Convert(new Output { ReturnData = objPlanning.DeleteBudgetPlan(Convert.ToInt32(arrParams[1]), iCompanyId), Message = string.Empty });

                case CoreTransactionsMethods.DeleteBudgetValueByRevision:
                case CoreTransactionsMethods.DeleteBudgetPlan:
                    bool bDeleted = objPlanning.DeleteBudgetPlanByRevisionId(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = bDeleted, Message = strErrorMsg ?? string.Empty });

                default:
                    return ServePos(arrParams, objSession);
            }
        }
    }
}
