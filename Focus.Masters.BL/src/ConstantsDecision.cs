namespace Focus.Masters.BL
{
    /// <summary>
    /// Values the master save passes where a call takes a fixed choice: -1 asks
    /// DatabaseWrapper.GetDatabase for the company's first (default) connection string.
    /// </summary>
    internal static class ConstantsDecision
    {
        public const int INT_NEG_ONE = -1;
    }
}
