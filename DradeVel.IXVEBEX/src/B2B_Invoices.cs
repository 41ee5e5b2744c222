namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// A B2B invoice row of the offline JSON/sheet as GSTR4OfflineW.JsonExcelRowUpdates reads it: the counterparty's
    /// GSTIN, invoice type, reverse charge and flag.
    /// </summary>
    public class B2B_Invoices
    {
        public string ctin { get; set; }
        public string inv_typ { get; set; }
        public string rchrg { get; set; }
        public string flag { get; set; }
    }
}
