namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// What the assigned-users services answer in ReturnData (010's wndAssignedUsersNew): 0 when
    /// the request went through; any other value makes the control show the reply's message.
    /// </summary>
    public enum ProcessingResult
    {
        Success = 0
    }
}
