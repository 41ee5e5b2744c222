namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An export turnover row of the offline JSON as GSTR4OfflineW.JsonExcelRowUpdates rounds it (the JSON names as
    /// it reads them).
    /// </summary>
    public class exp_turnovers_js
    {
        public double exp_tur { get; set; }
        public double tax_val { get; set; }
        public double iamt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
        public double val { get; set; }
    }
}
