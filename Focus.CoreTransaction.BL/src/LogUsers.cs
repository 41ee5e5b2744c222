namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// The user whose details a budget mail's header shows: the current user, no particular id (0).
    /// </summary>
    public enum LogUsers
    {
        CurrentUser
    }
}
