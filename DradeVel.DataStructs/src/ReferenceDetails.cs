namespace DradeVel.DataStructs
{
    /// <summary>
    /// One reference (bill-wise adjustment) line of a voucher. Its members come with the callers that read them:
    /// the reference type (0 and 1 new or against a bill, 2 an advance, as 032's reference totals add
    /// them up) and the base-currency amounts of the bill and of the advance; an advance's reference
    /// (sReference) names the voucher it adjusts as "voucher type abbreviation:voucher number".
    /// </summary>
    public class ReferenceDetails
    {
        public int iRefType { get; set; }
        public double mBATDBaseCurrency { get; set; }
        public double mAAIDBaseCurrency { get; set; }
        public string sReference { get; set; }
    }
}
