namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (VType, VName, InvNo, InvDate, InvValue, BusinessType, CustomerVendor):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record ah<TVType, TVName, TInvNo, TInvDate, TInvValue, TBusinessType, TCustomerVendor>(TVType VType, TVName VName, TInvNo InvNo, TInvDate InvDate, TInvValue InvValue, TBusinessType BusinessType, TCustomerVendor CustomerVendor);
}
