namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A bit flag as stored in the tables (bMarkDeleted, ...).
    /// </summary>
    public enum YesNo
    {
        No = 0,
        Yes = 1
    }
}
