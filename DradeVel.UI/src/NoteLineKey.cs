namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, Rate, InvDate, PlaceofSupply, GSTIN, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, SupplyType, ReverseCharge):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record NoteLineKey<TInvNo, TVType, TRate, TInvDate, TPlaceofSupply, TGSTIN, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TSupplyType, TReverseCharge>(TInvNo InvNo, TVType VType, TRate Rate, TInvDate InvDate, TPlaceofSupply PlaceofSupply, TGSTIN GSTIN, TDocType DocType, TInvValue InvValue, TAdjInvNo AdjInvNo, TAdjInvDate AdjInvDate, TReasonIssueNote ReasonIssueNote, TPreGST PreGST, TSupplyType SupplyType, TReverseCharge ReverseCharge);
}
