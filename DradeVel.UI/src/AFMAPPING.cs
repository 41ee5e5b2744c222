namespace DradeVel.UI
{
    /// <summary>
    /// Where a voucher's business type is taken from (BLPreferences.GetBusinessTypeFrom: the section's bBTypeselection, 1 the voucher's header field).
    /// </summary>
    public enum AFMAPPING
    {
        HEADER = 1
    }
}
