namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The unit of a period (a password policy's lock-out unit, iLockoutUnit).
    /// </summary>
    public enum FInterval
    {
        Minutes,
        Hours,
        Days
    }
}
