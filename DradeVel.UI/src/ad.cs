namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (VType, VName, InvNo, InvDate, InvValue, CustomerVendor, GSTIN, BusinessType, Document, Rate):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record ad<TVType, TVName, TInvNo, TInvDate, TInvValue, TCustomerVendor, TGSTIN, TBusinessType, TDocument, TRate>(TVType VType, TVName VName, TInvNo InvNo, TInvDate InvDate, TInvValue InvValue, TCustomerVendor CustomerVendor, TGSTIN GSTIN, TBusinessType BusinessType, TDocument Document, TRate Rate);
}
