namespace Focus.GSTN.API.Models.EWayBill
{
    /// <summary>
    /// The e-invoice portal's details of an IRN (the answer's data). Its members come with the callers that read them.
    /// </summary>
    public class eInvoiceApiResultJWS
    {
    }
}
