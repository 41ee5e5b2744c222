namespace Focus.RD.DataStructs
{
    /// <summary>
    /// Where the report service takes a report's rows from (RepRecord.SourceType).
    /// No source gives the numbers: numbered in order.
    /// </summary>
    public enum DataSourceType
    {
        SQLServer,
        SPReport,
        SummaryVoucher,
    }
}
