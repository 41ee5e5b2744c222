namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VoucherSetMisc: flags of a voucher's miscellaneous settings (MiscFlag) 028's voucher entry
    /// screen tests; no source gives them: a bit above the ones the screens read as numbers (64).
    /// </summary>
    [System.Flags]
    public enum VoucherSetMisc : ulong
    {
        ApplyFilterStockCategory = 0x100000000
    }
}
