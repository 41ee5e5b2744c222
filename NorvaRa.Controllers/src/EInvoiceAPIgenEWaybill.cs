namespace NorvaRa.Controllers
{
    /// <summary>
    /// The kind of EInvoiceAPICall that the e-way bill by IRN sends: EInvoiceAPICall's kind 5 is the
    /// one that keeps the e-way bill the portal answers for an IRN (number, date, validity; iGenType 3).
    /// </summary>
    public enum EInvoiceAPIgenEWaybill
    {
        IRN = 5
    }
}
