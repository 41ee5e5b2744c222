namespace DradeVel.DataStructs
{
    /// <summary>
    /// Answer of the e-invoice API. Its members come with the callers that read them.
    /// </summary>
    public class EInvoiceAPIResponse
    {
    }
}
