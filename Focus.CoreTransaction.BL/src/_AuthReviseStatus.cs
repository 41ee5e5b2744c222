namespace Focus.CoreTransaction.BL
{
    /// <summary>
    /// A budget detail row's status (mCore_Budget_Details.iStatus) once its revision is confirmed;
    /// pending is 0 as the authorization rows keep it, confirmed numbered on.
    /// </summary>
    public enum _AuthReviseStatus
    {
        Pending,
        Confirm
    }
}
