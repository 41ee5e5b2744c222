namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A note or HSN row of the GSTR-4 offline JSON as GSTR4OfflineW.JsonExcelRowUpdates reads it
    /// (UpdateInvoicesForJson, UpdateB2BForExcel): its rate (null when written as none), note
    /// number, type, HSN and the counterparty's GSTIN.
    /// </summary>
    public class A_ref_no
    {
        public double? rt { get; set; }
        public string nt_num { get; set; }
        public string ty { get; set; }
        public string hsn_n { get; set; }
        public string ctin { get; set; }
    }
}
