namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (VType, VName, InvNo, BillNo, BillDate, InvDate, InvValue, CustomerVendor, GSTIN, BusinessType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record v<TVType, TVName, TInvNo, TBillNo, TBillDate, TInvDate, TInvValue, TCustomerVendor, TGSTIN, TBusinessType>(TVType VType, TVName VName, TInvNo InvNo, TBillNo BillNo, TBillDate BillDate, TInvDate InvDate, TInvValue InvValue, TCustomerVendor CustomerVendor, TGSTIN GSTIN, TBusinessType BusinessType);
}
