namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, RoundOff):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record dc<TInvNo, TVType, TRoundOff>(TInvNo InvNo, TVType VType, TRoundOff RoundOff);
}
