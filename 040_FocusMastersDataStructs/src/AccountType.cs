namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Account types; numbered in order.
    /// </summary>
    public enum AccountType
    {
        Sales,
        Debtors,
        Cash,
        Bank,
        OtherLiability,
        IndirectExpenses,
        IndirectIncome,
        DutiesAndTaxes
    }
}
