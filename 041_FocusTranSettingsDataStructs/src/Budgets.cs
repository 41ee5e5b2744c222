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
        BudgetFrequency
    }
}
