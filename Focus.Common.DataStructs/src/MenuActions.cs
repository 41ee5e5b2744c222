namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The actions a menu grants a user (the ids in a screen's action rights): full access, save,
    /// the print designer and its modify right, and the print right of the Tally-style layouts. No
    /// source gives their numbers: numbered in order.
    /// </summary>
    public enum MenuActions
    {
        FULL_ACCESS,
        Save,
        PRINT_DESIGNER,
        DESIGN_MODIFY,
        TALLY_PRIME,
        // 010's budget plan and stock allocation
        SaveBudgetPlan,
        Post,
        // 010's budget creation
        CreateBudget,
        // 010's PDC conversion: the management right its OK needs
        Management,
        // 010's budget planning: the rights its buttons need; numbered on
        BUDGETPLANNING_GET,
        BUDGETPLANNING_SAVE,
        BUDGETPLANNING_DELETE,
        BUDGETPLANNING_SPLIT,
        BUDGETPLANNING_CREATE_NEW_REVISION,
        BUDGETPLANNING_COPY_COLUMN,
        BUDGETPLANNING_ACTIVE,
        // 010's budget plan: the rights its buttons need; numbered on
        BudgetPlan_GetBudgetDetails,
        BudgetPlan_Save,
        BudgetPlan_DeleteBudget,
        BudgetPlan_Split,
        BudgetPlan_CreateNewRevision,
        BudgetPlan_CreateBudget,
        BudgetPlan_ia,
        // 010's bank reconciliations, statement import and their grids: load, customize the
        // columns, trace a row, view the missing entries, post to a voucher, edit
        GetData,
        GridCustomization,
        BackTrack,
        Customize,
        TraceRow,
        Edit,
        LOAD,
        POST_TO_VOUCHER,
        ACCOMP_VIEW_MISSINGENTRIES,
        ACCOMP_VIEW_CUSTOMIZECOLUMNS
    }
}
