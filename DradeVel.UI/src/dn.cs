namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, Rate, InvDate, PlaceofSupply, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, SupplyType, InwardSupplyType, ReverseCharge):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record dn<TInvNo, TRate, TInvDate, TPlaceofSupply, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TSupplyType, TInwardSupplyType, TReverseCharge>(TInvNo InvNo, TRate Rate, TInvDate InvDate, TPlaceofSupply PlaceofSupply, TDocType DocType, TInvValue InvValue, TAdjInvNo AdjInvNo, TAdjInvDate AdjInvDate, TReasonIssueNote ReasonIssueNote, TPreGST PreGST, TSupplyType SupplyType, TInwardSupplyType InwardSupplyType, TReverseCharge ReverseCharge);
}
