namespace DradeVel.BL
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, Rate, InvDate, PlaceofSupply, URType, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, NoteSupplyType, JsonNoteSupplyType, iPlaceofSupply):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed record cp<TInvNo, TRate, TInvDate, TPlaceofSupply, TURType, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TNoteSupplyType, TJsonNoteSupplyType, TiPlaceofSupply>(TInvNo InvNo, TRate Rate, TInvDate InvDate, TPlaceofSupply PlaceofSupply, TURType URType, TDocType DocType, TInvValue InvValue, TAdjInvNo AdjInvNo, TAdjInvDate AdjInvDate, TReasonIssueNote ReasonIssueNote, TPreGST PreGST, TNoteSupplyType NoteSupplyType, TJsonNoteSupplyType JsonNoteSupplyType, TiPlaceofSupply iPlaceofSupply);
}
