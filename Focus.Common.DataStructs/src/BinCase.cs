namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The state of stock in a bin.
    /// </summary>
    public enum BinCase
    {
        Available,
        Inspection,
        Hold,
        Damaged
    }
}
