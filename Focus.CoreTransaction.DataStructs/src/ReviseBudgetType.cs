namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Implicit values from New at 0.
    /// </summary>
    public enum ReviseBudgetType
    {
        New,
        Edit,
        Transfer,
        Define,
        Confirm,
        // 008's Budget: the screens a revision is made on and the kinds of rows it stores (iType); no
        // source gives the numbers: numbered on (REVISE is Revise).
        Add = Confirm + 1,
        TransferBudget,
        Revise,
        Auth,
        AddReduce,
        Budget,
        Append,
        LastRevision,
        None,
        Item,
        FirstRevision,
        ExpenseHead,
        DefineBudget,
        BUDGETSPLIT,
        Account,
        REVISE = Revise,
        // 008's Budget: the standard budget and the reduce/add kinds of a change; numbered on.
        StandardBudget = Account + 1,
        ReduceBudget,
        AddBudgetType
    }
}
