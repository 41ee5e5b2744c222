namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The kind of budget an authorization alert is about (its iType): the original budget, a
    /// revision, a forecast or an opex budget; numbered in order, no source gives the numbers.
    /// </summary>
    public enum RoleFunctionality
    {
        OriginalBudget,
        Revision,
        Forecast,
        Opex
    }
}
