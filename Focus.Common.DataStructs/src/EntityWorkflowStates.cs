namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The state of a record in an authorization workflow: Pending (0) while its authorization
    /// waits, as the escalation checks it; no source gives other states.
    /// </summary>
    public enum EntityWorkflowStates
    {
        Pending = 0
    }
}
