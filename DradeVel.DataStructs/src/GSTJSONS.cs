namespace DradeVel.DataStructs
{
    /// <summary>
    /// The GST access point's answer codes the bulk e-invoice screen compares (it imports them with
    /// <c>using static</c>).
    /// </summary>
    public static class GSTJSONS
    {
        /// <summary>An FResult's iStatus: 1 yes, 2 an error with a message (credits running low), as the voucher's e-invoice check reads them.</summary>
        public enum ResultStatus
        {
            Success = 1,
            ErrorWithMsg = 2
        }
    }
}
