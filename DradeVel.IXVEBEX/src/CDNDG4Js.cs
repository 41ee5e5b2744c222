namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A credit/debit note row of the GSTR-4 JSON as GSTR4OfflineW.JsonExcelRowUpdates reads it
    /// (UpdateCDNDInvoicesForJson), with the portal's names of its twin CDNRG4Js.
    /// </summary>
    public class CDNDG4Js
    {
        public string ntty { get; set; }
        public string p_gst { get; set; }
        public string sply_ty { get; set; }
        public string rchrg { get; set; }
    }
}
