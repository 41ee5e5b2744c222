namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// A budget authorization row's status (iStatus) as Budget lists it: 0 pending (its comment),
    /// then authorised and rejected; numbered in order, no source gives the others.
    /// </summary>
    public enum BudgetAuthStatus
    {
        Pending,
        Authorised,
        Rejected
    }
}
