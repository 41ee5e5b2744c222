namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The tables of a master of the older program: MrAt its main table (0), uAt its extra-field
    /// table (1), as the migration's table names are built from them.
    /// </summary>
    public enum DBTableType
    {
        MrAt = 0,
        uAt = 1
    }
}
