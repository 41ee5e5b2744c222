namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How an amount is rounded to the currency's round-off unit.
    /// </summary>
    public enum RoundingType
    {
        Normal,
        RoundDown,
        RoundUp
    }
}
