namespace Focus.Security.DataStructs
{
    /// <summary>
    /// What a user's access log entry records.
    /// </summary>
    public enum AccessLog
    {
        Login,
        Logout
    }
}
