namespace Focus.Common.DataStructs
{
    /// <summary>
    /// What a report row is (ReportRowHeader.RowType): a record, a group heading or one of the
    /// total rows, or a blank row. No source gives the stored numbers; they are numbered in order.
    /// </summary>
    public enum ReportRowType
    {
        Record,
        Data,
        Group,
        SubTotal,
        SubGroupTotal,
        ACCOUNTGROUPTOTAL,
        Blank
    }
}
