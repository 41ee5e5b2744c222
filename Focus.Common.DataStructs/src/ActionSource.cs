namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The action a security log entry records; stored as a byte.
    /// </summary>
    public enum ActionSource : byte
    {
        Save,
        BRS_GetAll
    }
}
