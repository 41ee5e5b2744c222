namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An export invoice row of the offline JSON as GSTR4OfflineW.JsonExcelRowUpdates rounds it.
    /// </summary>
    public class ExportInvoices
    {
        public double rt { get; set; }
        public double txval { get; set; }
        public double val { get; set; }
        public double iamt { get; set; }
        public double csamt { get; set; }
    }
}
