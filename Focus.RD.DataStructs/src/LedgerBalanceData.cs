namespace Focus.RD.DataStructs
{
    /// <summary>
    /// An account's balance held for a report (ReportBufferData.LedgerBalance); no caller reads
    /// its members yet.
    /// </summary>
    public class LedgerBalanceData
    {
    }
}
