namespace Focus.Common.DataStructs
{
    /// <summary>
    /// How an amount is rounded to its step (FConvert.RoundOff). The default currency stores 1
    /// (Normal); the voucher screens store a field's round-off choice plus one.
    /// </summary>
    public enum RoundingType
    {
        Normal = 1,
        RoundUp = 2,
        RoundDown = 3,
        RoundNearest = 4
    }
}
