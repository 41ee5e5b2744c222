namespace NorvaRa.Controllers
{
    /// <summary>
    /// A voucher mapping's kind of voucher (iVType) as the e-invoice print skips it. No source gives
    /// the numbers: numbered in order.
    /// </summary>
    public enum ControlType
    {
        Others
    }
}
