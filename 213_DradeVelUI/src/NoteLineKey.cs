using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, Rate, InvDate, PlaceofSupply, GSTIN, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, SupplyType, ReverseCharge):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class NoteLineKey<TInvNo, TVType, TRate, TInvDate, TPlaceofSupply, TGSTIN, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TSupplyType, TReverseCharge>
    {
        public TInvNo InvNo { get; }
        public TVType VType { get; }
        public TRate Rate { get; }
        public TInvDate InvDate { get; }
        public TPlaceofSupply PlaceofSupply { get; }
        public TGSTIN GSTIN { get; }
        public TDocType DocType { get; }
        public TInvValue InvValue { get; }
        public TAdjInvNo AdjInvNo { get; }
        public TAdjInvDate AdjInvDate { get; }
        public TReasonIssueNote ReasonIssueNote { get; }
        public TPreGST PreGST { get; }
        public TSupplyType SupplyType { get; }
        public TReverseCharge ReverseCharge { get; }

        public NoteLineKey(TInvNo invNoValue, TVType vTypeValue, TRate rateValue, TInvDate invDateValue, TPlaceofSupply placeofSupplyValue, TGSTIN gSTINValue, TDocType docTypeValue, TInvValue invValueValue, TAdjInvNo adjInvNoValue, TAdjInvDate adjInvDateValue, TReasonIssueNote reasonIssueNoteValue, TPreGST preGSTValue, TSupplyType supplyTypeValue, TReverseCharge reverseChargeValue)
        {
            InvNo = invNoValue;
            VType = vTypeValue;
            Rate = rateValue;
            InvDate = invDateValue;
            PlaceofSupply = placeofSupplyValue;
            GSTIN = gSTINValue;
            DocType = docTypeValue;
            InvValue = invValueValue;
            AdjInvNo = adjInvNoValue;
            AdjInvDate = adjInvDateValue;
            ReasonIssueNote = reasonIssueNoteValue;
            PreGST = preGSTValue;
            SupplyType = supplyTypeValue;
            ReverseCharge = reverseChargeValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as NoteLineKey<TInvNo, TVType, TRate, TInvDate, TPlaceofSupply, TGSTIN, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TSupplyType, TReverseCharge>;
            return other != null
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TVType>.Default.Equals(VType, other.VType)
                && EqualityComparer<TRate>.Default.Equals(Rate, other.Rate)
                && EqualityComparer<TInvDate>.Default.Equals(InvDate, other.InvDate)
                && EqualityComparer<TPlaceofSupply>.Default.Equals(PlaceofSupply, other.PlaceofSupply)
                && EqualityComparer<TGSTIN>.Default.Equals(GSTIN, other.GSTIN)
                && EqualityComparer<TDocType>.Default.Equals(DocType, other.DocType)
                && EqualityComparer<TInvValue>.Default.Equals(InvValue, other.InvValue)
                && EqualityComparer<TAdjInvNo>.Default.Equals(AdjInvNo, other.AdjInvNo)
                && EqualityComparer<TAdjInvDate>.Default.Equals(AdjInvDate, other.AdjInvDate)
                && EqualityComparer<TReasonIssueNote>.Default.Equals(ReasonIssueNote, other.ReasonIssueNote)
                && EqualityComparer<TPreGST>.Default.Equals(PreGST, other.PreGST)
                && EqualityComparer<TSupplyType>.Default.Equals(SupplyType, other.SupplyType)
                && EqualityComparer<TReverseCharge>.Default.Equals(ReverseCharge, other.ReverseCharge);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TInvNo>.Default.GetHashCode(InvNo);
            hash = hash * 31 + EqualityComparer<TVType>.Default.GetHashCode(VType);
            hash = hash * 31 + EqualityComparer<TRate>.Default.GetHashCode(Rate);
            hash = hash * 31 + EqualityComparer<TInvDate>.Default.GetHashCode(InvDate);
            hash = hash * 31 + EqualityComparer<TPlaceofSupply>.Default.GetHashCode(PlaceofSupply);
            hash = hash * 31 + EqualityComparer<TGSTIN>.Default.GetHashCode(GSTIN);
            hash = hash * 31 + EqualityComparer<TDocType>.Default.GetHashCode(DocType);
            hash = hash * 31 + EqualityComparer<TInvValue>.Default.GetHashCode(InvValue);
            hash = hash * 31 + EqualityComparer<TAdjInvNo>.Default.GetHashCode(AdjInvNo);
            hash = hash * 31 + EqualityComparer<TAdjInvDate>.Default.GetHashCode(AdjInvDate);
            hash = hash * 31 + EqualityComparer<TReasonIssueNote>.Default.GetHashCode(ReasonIssueNote);
            hash = hash * 31 + EqualityComparer<TPreGST>.Default.GetHashCode(PreGST);
            hash = hash * 31 + EqualityComparer<TSupplyType>.Default.GetHashCode(SupplyType);
            hash = hash * 31 + EqualityComparer<TReverseCharge>.Default.GetHashCode(ReverseCharge);
            return hash;
        }
    }
}
