namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (VType, VName, VoucherNo, VoucherDate, AdjAmount, CustomerVendor, NatureofDocument, GSTIN):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record af<TVType, TVName, TVoucherNo, TVoucherDate, TAdjAmount, TCustomerVendor, TNatureofDocument, TGSTIN>(TVType VType, TVName VName, TVoucherNo VoucherNo, TVoucherDate VoucherDate, TAdjAmount AdjAmount, TCustomerVendor CustomerVendor, TNatureofDocument NatureofDocument, TGSTIN GSTIN);
}
