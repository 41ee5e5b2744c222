namespace DradeVel.BL
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, Rate, InvDate, PlaceofSupply, GSTIN, CustomerVendor, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, ReverseCharge, iPlaceofSupply, URType, JSONURType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record co<TInvNo, TVType, TRate, TInvDate, TPlaceofSupply, TGSTIN, TCustomerVendor, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TReverseCharge, TiPlaceofSupply, TURType, TJSONURType>(TInvNo InvNo, TVType VType, TRate Rate, TInvDate InvDate, TPlaceofSupply PlaceofSupply, TGSTIN GSTIN, TCustomerVendor CustomerVendor, TDocType DocType, TInvValue InvValue, TAdjInvNo AdjInvNo, TAdjInvDate AdjInvDate, TReasonIssueNote ReasonIssueNote, TPreGST PreGST, TReverseCharge ReverseCharge, TiPlaceofSupply iPlaceofSupply, TURType URType, TJSONURType JSONURType);
}
