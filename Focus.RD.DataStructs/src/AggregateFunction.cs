namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The function a report column's values are totalled with; the column settings list them
    /// in this order and store the selected position.
    /// </summary>
    public enum AggregateFunction : byte
    {
        None,
        Sum,
        Average,
        Count,
        Minimum,
        Maximum
    }
}
