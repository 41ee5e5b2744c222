namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An exempt outward supply row as GSTR4OfflineW.4 rounds it: its value.
    /// </summary>
    public class ExempSaleOutward
    {
        public double Val { get; set; }
    }
}
