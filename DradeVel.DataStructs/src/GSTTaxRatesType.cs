namespace DradeVel.DataStructs
{
    /// <summary>
    /// Where a voucher's GST field stands, as BL_General.CheckVoucherHdrBodyFlds takes it: a header
    /// field is 1 (cCore_VoucherFields' bHeader).
    /// </summary>
    public enum GSTTaxRatesType
    {
        HeaderField = 1
    }
}
