namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An advance row of the offline JSON as GSTR4OfflineW.JsonExcelRowUpdates reads it: type, place of supply,
    /// rate, the advance and the amount it offsets (omam), and the tax amounts.
    /// </summary>
    public class AtSupplies
    {
        public string typ { get; set; }
        public string pos { get; set; }
        public double rt { get; set; }
        public double ad_amt { get; set; }
        public double omam { get; set; }
        public double iamt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
