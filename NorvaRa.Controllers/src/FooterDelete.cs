namespace NorvaRa.Controllers
{
    /// <summary>
    /// Whether a footer amount of the B2C QR code's rows (bFooterRoundOff, bFooterOthChg, …) is the
    /// voucher's footer value, taken once (1, as the QR code piece reads it), or a per-line value
    /// summed (0).
    /// </summary>
    public enum FooterDelete
    {
        NoDelete = 0,
        Delete = 1
    }
}
