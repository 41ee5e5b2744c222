namespace Focus.RD.DataStructs
{
    /// <summary>
    /// An item's stock balance held for a report (ReportBufferData.StockBalance); no caller reads
    /// its members yet.
    /// </summary>
    public class StockValue
    {
    }
}
