namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (VType, VName, VoucherNo, VoucherDate, NetAmount, CustomerVendor, NatureofDocument, GSTIN):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record ae<TVType, TVName, TVoucherNo, TVoucherDate, TNetAmount, TCustomerVendor, TNatureofDocument, TGSTIN>(TVType VType, TVName VName, TVoucherNo VoucherNo, TVoucherDate VoucherDate, TNetAmount NetAmount, TCustomerVendor CustomerVendor, TNatureofDocument NatureofDocument, TGSTIN GSTIN);
}
