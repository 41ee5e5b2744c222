namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (GSTIN, InvNo, InvDate, AdjInvNo, AdjInvDate, PreGST, InwardSupplyType, DocType, ReasonIssueNote, SupplyType, ReverseCharge, Rate, InvValue):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record dq<TGSTIN, TInvNo, TInvDate, TAdjInvNo, TAdjInvDate, TPreGST, TInwardSupplyType, TDocType, TReasonIssueNote, TSupplyType, TReverseCharge, TRate, TInvValue>(TGSTIN GSTIN, TInvNo InvNo, TInvDate InvDate, TAdjInvNo AdjInvNo, TAdjInvDate AdjInvDate, TPreGST PreGST, TInwardSupplyType InwardSupplyType, TDocType DocType, TReasonIssueNote ReasonIssueNote, TSupplyType SupplyType, TReverseCharge ReverseCharge, TRate Rate, TInvValue InvValue);
}
