namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The cells of an assigned-users detail row (CoreTransactionsMethods.GetAssignedUsersDetails
    /// and GetAssignedUsersLinewise answer object[] rows): the document, its line and the linked
    /// line, the user it is allocated to, the bins from and to. No source gives the order:
    /// numbered from 0.
    /// </summary>
    public enum AssignedUserDetailsInfo
    {
        iHeaderId,
        iTransactionId,
        iToTransactionId,
        iAllocatedUserId,
        iBin,
        iBinTo
    }
}
