namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which rate the average rate of an item is taken from.
    /// </summary>
    public enum AverageRateType
    {
        None = 0,
        Transaction = 1
    }
}
