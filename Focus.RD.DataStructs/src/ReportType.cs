namespace Focus.RD.DataStructs
{
    /// <summary>
    /// The kind of report a layout is customised for (the layout window's ReportType).
    /// No source gives the numbers: numbered in order.
    /// </summary>
    public enum ReportType
    {
        TransactionReference,
    }
}
