namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The state of one authorisation level as stored (iStatus of the authorisation rows): 0 not
    /// acted on yet, 1 authorised, 2 rejected, 3 cancelled by a modification of the document.
    /// </summary>
    public enum AprrovalStatus
    {
        Unverified = 0,
        None = Unverified,
        PENDING = Unverified,
        AuthPending = 1,
        Rejected = 2,
        DENIED = Rejected,
        Cancel = 3
    }
}
