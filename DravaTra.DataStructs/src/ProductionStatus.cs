namespace DravaTra.DataStructs
{
    /// <summary>
    /// Status of a production order line (iStatus) as the costing reads it; not in the source:
    /// completed is 1 (0, the column's default, a line not completed yet).
    /// </summary>
    public enum ProductionStatus
    {
        Completed = 1
    }
}
