namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An exempt outward supply row as GSTR4OfflineW.JsonExcelRowUpdates rounds it: its value.
    /// </summary>
    public class ExempSaleOutward
    {
        public double Val { get; set; }
    }
}
