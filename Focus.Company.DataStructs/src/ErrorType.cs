namespace Focus.Company.DataStructs
{
    /// <summary>
    /// The kind of database object an update (reindex, company creation) failed on.
    /// </summary>
    public enum ErrorType
    {
        Table,
        Procedure,
        View,
        Function,
        Alter,
        Trigger,
        Other
    }
}
