namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice portal's details of an IRN (the answer's data). Its members come with the callers that read them.
    /// </summary>
    public class eInvoiceApiResultJWS
    {
        // the e-invoice's status on the portal ("ACT" active)
        public string Status { get; set; }
    }
}
