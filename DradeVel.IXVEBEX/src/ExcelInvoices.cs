namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// An invoice row of the offline sheet as GSTR4OfflineW.JsonExcelRowUpdates reads it: number (padded when InvNoF
    /// is set), HSN and rate (null when shown blank).
    /// </summary>
    public class ExcelInvoices
    {
        public string InvNo { get; set; }
        public bool InvNoF { get; set; }
        public string Hsn { get; set; }
        public double? Rate { get; set; }
    }
}
