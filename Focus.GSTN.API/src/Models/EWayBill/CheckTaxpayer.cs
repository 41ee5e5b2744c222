namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// Asks the access point whether a customer (CDID) may use a service for a GSTIN; iCheckEnable
    /// names the service (2 e-way bill, 3 e-invoice, 5 the e-invoice credits dashboard, as the
    /// callers send them).
    /// </summary>
    public class CheckTaxpayer
    {
        public long iCDIDNo { get; set; }
        public string sGSTINNo { get; set; }
        public int iCheckEnable { get; set; }
    }
}
