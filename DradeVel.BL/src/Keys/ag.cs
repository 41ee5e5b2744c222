namespace DradeVel.BL
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record ag<TInvNo, TVType>(TInvNo InvNo, TVType VType);
}
