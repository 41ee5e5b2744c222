namespace Focus.Printing.ModelReport
{
    /// <summary>
    /// How a report script reads a date value (DateTimeProvider.GetDate): getSingledate, one
    /// packed date (Date.DateToInt). No source gives the stored number: numbered in order.
    /// </summary>
    public enum _ScriptPaths
    {
        getSingledate
    }
}
