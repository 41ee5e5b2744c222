namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (GSTIN, InvNo, InvDate, AdjInvNo, AdjInvDate, PreGST, DocType, ReasonIssueNote, SupplyType, InwardSupplyType, Rate, InvValue):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record dp<TGSTIN, TInvNo, TInvDate, TAdjInvNo, TAdjInvDate, TPreGST, TDocType, TReasonIssueNote, TSupplyType, TInwardSupplyType, TRate, TInvValue>(TGSTIN GSTIN, TInvNo InvNo, TInvDate InvDate, TAdjInvNo AdjInvNo, TAdjInvDate AdjInvDate, TPreGST PreGST, TDocType DocType, TReasonIssueNote ReasonIssueNote, TSupplyType SupplyType, TInwardSupplyType InwardSupplyType, TRate Rate, TInvValue InvValue);
}
