namespace DravaTra.DataStructs
{
    /// <summary>
    /// Voucher classes (iVoucherType &amp; 0xFF00) of the vouchers that take stock into production:
    /// issue to production is 6656 (0x1A00), as the issue queries compare it; the material
    /// consumption class is not in the source and takes a free class code.
    /// </summary>
    public enum HeaderType
    {
        Issue = 0x1A00,
        MaterialConsumption = 0x1B00
    }
}
