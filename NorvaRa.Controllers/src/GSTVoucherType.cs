namespace NorvaRa.Controllers
{
    /// <summary>
    /// A voucher's kind as the e-way bill by IRN reads it. No source gives the numbers: numbered in
    /// order.
    /// </summary>
    public enum GSTVoucherType
    {
        DEBITNOTE
    }
}
