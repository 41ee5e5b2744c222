namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The state of an alert for one user; stored as a short (mCore_AlertDetails.iStatus).
    /// </summary>
    public enum AlertStatus : short
    {
        New,
        Open,
        Read,
        Unread,
        Completed,
        Complete,
        Deleted,
        OverDue,
        SudoAck,
        AllotedToOthers
    }
}
