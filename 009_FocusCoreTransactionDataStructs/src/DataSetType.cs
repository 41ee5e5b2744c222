using System.ComponentModel;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Description holds display text; None maps to an empty text, so a caller showing it gets
    /// nothing.
    /// </summary>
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
        ReturnBudget
     }
   }
