namespace DradeVel.BL
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, RoundOff, OtherCharges, Discount):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record r<TInvNo, TVType, TRoundOff, TOtherCharges, TDiscount>(TInvNo InvNo, TVType VType, TRoundOff RoundOff, TOtherCharges OtherCharges, TDiscount Discount);
}
