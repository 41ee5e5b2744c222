namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Method codes of the database maintenance service (DBMnt): element 0 of the Input's parameters.
    /// </summary>
    public enum DbMntMethods
    {
        CheckReindex,
        CloseCompany,
        CreateDBIndexes,
        CreateDatabase,
        IsReindexVersion,
        PerformReindex,
        ReindexProcess
    }
}
