using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, Rate, InvDate, PlaceofSupply, URType, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, NoteSupplyType, JsonNoteSupplyType, iPlaceofSupply):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class cp<TInvNo, TRate, TInvDate, TPlaceofSupply, TURType, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TNoteSupplyType, TJsonNoteSupplyType, TiPlaceofSupply>
    {
        public TInvNo InvNo { get; }
        public TRate Rate { get; }
        public TInvDate InvDate { get; }
        public TPlaceofSupply PlaceofSupply { get; }
        public TURType URType { get; }
        public TDocType DocType { get; }
        public TInvValue InvValue { get; }
        public TAdjInvNo AdjInvNo { get; }
        public TAdjInvDate AdjInvDate { get; }
        public TReasonIssueNote ReasonIssueNote { get; }
        public TPreGST PreGST { get; }
        public TNoteSupplyType NoteSupplyType { get; }
        public TJsonNoteSupplyType JsonNoteSupplyType { get; }
        public TiPlaceofSupply iPlaceofSupply { get; }

        public cp(TInvNo invNoValue, TRate rateValue, TInvDate invDateValue, TPlaceofSupply placeofSupplyValue, TURType uRTypeValue, TDocType docTypeValue, TInvValue invValueValue, TAdjInvNo adjInvNoValue, TAdjInvDate adjInvDateValue, TReasonIssueNote reasonIssueNoteValue, TPreGST preGSTValue, TNoteSupplyType noteSupplyTypeValue, TJsonNoteSupplyType jsonNoteSupplyTypeValue, TiPlaceofSupply iPlaceofSupplyValue)
        {
            InvNo = invNoValue;
            Rate = rateValue;
            InvDate = invDateValue;
            PlaceofSupply = placeofSupplyValue;
            URType = uRTypeValue;
            DocType = docTypeValue;
            InvValue = invValueValue;
            AdjInvNo = adjInvNoValue;
            AdjInvDate = adjInvDateValue;
            ReasonIssueNote = reasonIssueNoteValue;
            PreGST = preGSTValue;
            NoteSupplyType = noteSupplyTypeValue;
            JsonNoteSupplyType = jsonNoteSupplyTypeValue;
            iPlaceofSupply = iPlaceofSupplyValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as cp<TInvNo, TRate, TInvDate, TPlaceofSupply, TURType, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TNoteSupplyType, TJsonNoteSupplyType, TiPlaceofSupply>;
            return other != null
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TRate>.Default.Equals(Rate, other.Rate)
                && EqualityComparer<TInvDate>.Default.Equals(InvDate, other.InvDate)
                && EqualityComparer<TPlaceofSupply>.Default.Equals(PlaceofSupply, other.PlaceofSupply)
                && EqualityComparer<TURType>.Default.Equals(URType, other.URType)
                && EqualityComparer<TDocType>.Default.Equals(DocType, other.DocType)
                && EqualityComparer<TInvValue>.Default.Equals(InvValue, other.InvValue)
                && EqualityComparer<TAdjInvNo>.Default.Equals(AdjInvNo, other.AdjInvNo)
                && EqualityComparer<TAdjInvDate>.Default.Equals(AdjInvDate, other.AdjInvDate)
                && EqualityComparer<TReasonIssueNote>.Default.Equals(ReasonIssueNote, other.ReasonIssueNote)
                && EqualityComparer<TPreGST>.Default.Equals(PreGST, other.PreGST)
                && EqualityComparer<TNoteSupplyType>.Default.Equals(NoteSupplyType, other.NoteSupplyType)
                && EqualityComparer<TJsonNoteSupplyType>.Default.Equals(JsonNoteSupplyType, other.JsonNoteSupplyType)
                && EqualityComparer<TiPlaceofSupply>.Default.Equals(iPlaceofSupply, other.iPlaceofSupply);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TInvNo>.Default.GetHashCode(InvNo);
            hash = hash * 31 + EqualityComparer<TRate>.Default.GetHashCode(Rate);
            hash = hash * 31 + EqualityComparer<TInvDate>.Default.GetHashCode(InvDate);
            hash = hash * 31 + EqualityComparer<TPlaceofSupply>.Default.GetHashCode(PlaceofSupply);
            hash = hash * 31 + EqualityComparer<TURType>.Default.GetHashCode(URType);
            hash = hash * 31 + EqualityComparer<TDocType>.Default.GetHashCode(DocType);
            hash = hash * 31 + EqualityComparer<TInvValue>.Default.GetHashCode(InvValue);
            hash = hash * 31 + EqualityComparer<TAdjInvNo>.Default.GetHashCode(AdjInvNo);
            hash = hash * 31 + EqualityComparer<TAdjInvDate>.Default.GetHashCode(AdjInvDate);
            hash = hash * 31 + EqualityComparer<TReasonIssueNote>.Default.GetHashCode(ReasonIssueNote);
            hash = hash * 31 + EqualityComparer<TPreGST>.Default.GetHashCode(PreGST);
            hash = hash * 31 + EqualityComparer<TNoteSupplyType>.Default.GetHashCode(NoteSupplyType);
            hash = hash * 31 + EqualityComparer<TJsonNoteSupplyType>.Default.GetHashCode(JsonNoteSupplyType);
            hash = hash * 31 + EqualityComparer<TiPlaceofSupply>.Default.GetHashCode(iPlaceofSupply);
            return hash;
        }
    }
}
