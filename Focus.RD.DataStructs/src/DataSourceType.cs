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
        // 010's day end and EOD summary: a stored-procedure report (another name), and a report
        // read for a spreadsheet export; numbered on
        Storedproc = SPReport,
        RdToExcel = SummaryVoucher + 1,
    }
}
