namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An outward HSN summary row as GSTR4OfflineW.JsonExcelRowUpdates rounds it: the HSN and its tax amounts.
    /// </summary>
    public class HSNSummaryOutward
    {
        public string Hsn { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }
}
