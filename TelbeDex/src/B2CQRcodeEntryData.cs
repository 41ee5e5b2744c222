namespace TelbeDex
{
    /// <summary>
    /// The members of B2CQRcodeEntryData (031) that the B2C QR code reads: the tax amounts of a
    /// rate as BLPreferences.GetB2CQRcodeEntryData names its columns (dCGSTAmount, …; 031's
    /// dCGSTAmt, … match no column).
    /// </summary>
    public partial class B2CQRcodeEntryData
    {
        public decimal dCGSTAmount { get; set; }
        public decimal dSGSTAmount { get; set; }
        public decimal dIGSTAmount { get; set; }
        public decimal dCessAmount { get; set; }
    }
}
