namespace Focus.Data
{
    /// <summary>
    /// The kinds of connection the settings classes ask DatabaseWrapper.GetDatabase for.
    /// </summary>
    public static class ConnectionFactory
    {
        public enum BackupType
        {
            /// <summary>No backup connection: the company's own database (iType -1).</summary>
            None = -1
        }
    }
}
