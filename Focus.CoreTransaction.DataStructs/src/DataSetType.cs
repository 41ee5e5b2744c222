/*
 * Names the budget data sets, each base member with a Description text for display. The aliases
 * Spent, Committed and PreCommitted share their base members' numbers, so each pair is one value.
 */
using System.ComponentModel;

namespace Focus.CoreTransaction.DataStructs
{
    public enum DataSetType
    {
        [Description("")]
        None,
        [Description("Budget")]
        Budget,
        [Description("Spent Budget")]
        SpentBudget,
        [Description("Committed Budget")]
        CommittedBudget,
        [Description("Pre-Committed Budget")]
        PreCommittedBudget,
        [Description("Balance Budget")]
        BalanceBudget,
        [Description("Return Budget")]
        ReturnBudget,
        // 008's Budget's other names of the sets above, and the budget analysis (numbered on).
        Spent = SpentBudget,
        Committed = CommittedBudget,
        PreCommitted = PreCommittedBudget,
        /// <summary>
        /// BudgetAnaylysis takes 7, one past ReturnBudget's 6, and has no Description.
        /// </summary>
        BudgetAnaylysis = ReturnBudget + 1
    }
   }
