namespace TelbeDex
{
    /// <summary>
    /// The members of MainGSTR1Report (031) that the GST module sets and 031 does not hold: the
    /// invoice's business type (B2B, B2CL, …), voucher type and header id.
    /// </summary>
    public partial class MainGSTR1Report
    {
        public string BusinessType { get; set; }
        public int iVoucherType { get; set; }
        public int iHeaderId { get; set; }
    }
}
