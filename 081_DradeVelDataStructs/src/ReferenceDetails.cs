namespace DradeVel.DataStructs
{
    /// <summary>
    /// One reference (bill-wise adjustment) line of a voucher. Its members come with the callers that read them.
    /// </summary>
    public class ReferenceDetails
    {
    }
}
