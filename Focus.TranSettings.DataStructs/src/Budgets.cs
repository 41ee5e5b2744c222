namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the Budgets category (named by the preference field captions); the source names none.
    /// </summary>
    public enum Budgets
    {
        /// <summary>008's budget planning: the document book, the option, the type, the strict transaction flow,
        /// the exception flag and the frequency of budgets; numbered in order.</summary>
        DOCBOOK,
        BudgetOption,
        BudgetsType,
        StrictTransFlow,
        ExceptionFlag,
        BudgetFlag,
        BudgetFrequency,
        // 008's budgets: the three budget tags (their ids, options and master types), the other dimensions,
        // the summary mail of authorizations; numbered on.
        Tag1,
        Tag2,
        Tag3,
        BudTag1,
        BudTag2,
        BudTag3,
        Tag1option,
        Tag2option,
        Tag3option,
        BudgetTag1MasterType,
        BudgetTag2MasterType,
        BudgetTag3MasterType,
        Dimension4,
        Dimension5,
        Dimension6,
        IsSummaryMailEnabled,
        BudgetAuthSummaryMail,
        // 008's Budget's other names of the tags, the transfer screen's tags, the export's tags, the
        // heading groups' names, the product type/brand and account branch tags, the planned and revised
        // budgets, the increase/reduction and summary mails; numbered on (TAGn is Tagn).
        TAG1 = Tag1,
        TAG2 = Tag2,
        TAG3 = Tag3,
        BudgetTag1 = BudgetAuthSummaryMail + 1,
        BudgetTag2,
        BudgetTag3,
        TransferBudgetTag1Enable,
        TransferBudgetTag2Enable,
        TransferBudgetTag3Enable,
        ExportTag1,
        ExportTag2,
        ExportTag3,
        HeadingGroup1name,
        HeadingGroup2name,
        HeadingGroup3name,
        PrdTypeId,
        PrdBranId,
        AccBranId,
        PlannedBudget,
        ReviseBudget,
        IncreaseReductionMail,
        BudgetSummaryMail
    }
}
