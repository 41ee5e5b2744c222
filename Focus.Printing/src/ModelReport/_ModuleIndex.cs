namespace Focus.Printing.ModelReport
{
    /// <summary>
    /// The connection kinds a report module asks DatabaseWrapper.GetDatabase for: X_RootCode,
    /// the default connection (-1, as the other callers pass for it).
    /// </summary>
    public static class _ModuleIndex
    {
        public const int X_RootCode = -1;
    }
}
