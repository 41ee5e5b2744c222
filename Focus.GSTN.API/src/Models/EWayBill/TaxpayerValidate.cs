namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// Asks the access point whether the customer (CDID) and company still have the credits to send
    /// e-invoices/e-way bills for a GSTIN, before a bulk generation.
    /// </summary>
    public class TaxpayerValidate
    {
        public long iCDIDNo { get; set; }
        public string sCompanyCode { get; set; }
        public string sGSTINNo { get; set; }
    }
}
