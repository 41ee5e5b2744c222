namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// The cells of an assigned-users list row (010's wndAssignedUsersNew): the allocated user's
    /// cell, which the grid skips, at 7 as the control's assigned view skips it.
    /// </summary>
    public enum AssignedUsersInfo
    {
        iAllocatedUserId = 7
    }
}
