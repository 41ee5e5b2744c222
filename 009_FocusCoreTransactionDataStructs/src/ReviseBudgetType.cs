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
        Confirm
    }
}
