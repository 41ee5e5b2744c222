namespace DradeVel.DataStructs
{
    /// <summary>
    /// Answer of the e-invoice API. Its members come with the callers that read them.
    /// </summary>
    public class EInvoiceAPIResponse
    {
        // the portal's remarks (APIResponse.InfoDtls as text) and the days left on the
        // subscription (the access token's dRemainingDays)
        public string InfoDtl { get; set; }
        public double dRemainingDays { get; set; }
    }
}
