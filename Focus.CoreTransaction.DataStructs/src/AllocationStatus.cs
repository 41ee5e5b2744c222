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
        Deleted,
        // a document being worked on and one done, as 010's allocation screen reports them to the
        // service; numbered on (no source gives them)
        Process,
        Success,
        // 010's quantity-wise allocation asks the pending work in no particular status
        // (Default) and the documents in progress
        Default,
        Inprogress,
        // the mobile lists' finished documents (008's clsAssignedUsers); numbered on
        COMPLETED,
        // 010's assigned-users control: a document fully assigned and one assigned only in part;
        // numbered on
        FullyAssigned,
        IncompleteAssignment
    }
}
