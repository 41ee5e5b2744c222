namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Where and on what the company databases are kept: the server kind a company is created
    /// on (SQLServer), and whether it is the machine's own server (OnPrem) or a cloud database
    /// (OnCloud), where the database path is not asked.
    /// </summary>
    public enum FocusDbType
    {
        SQLServer,
        OnPrem,
        OnCloud
    }
}
