namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// Values are implicit from 0, so inserting a member shifts every stored number after it.
    /// </summary>
    public enum AllocationStatus
    {
        Assigned,
        UnderProcess,
        Hold,
        Completed,
        ReAllocated,
        Deleted
    }
}
