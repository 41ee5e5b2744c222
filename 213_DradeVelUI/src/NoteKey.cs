using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (GSTIN, InvNo, InvDate, AdjInvNo, AdjInvDate, PreGST, DocType, ReasonIssueNote, SupplyType, ReverseCharge, Rate, InvValue):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class NoteKey<TGSTIN, TInvNo, TInvDate, TAdjInvNo, TAdjInvDate, TPreGST, TDocType, TReasonIssueNote, TSupplyType, TReverseCharge, TRate, TInvValue>
    {
        public TGSTIN GSTIN { get; }
        public TInvNo InvNo { get; }
        public TInvDate InvDate { get; }
        public TAdjInvNo AdjInvNo { get; }
        public TAdjInvDate AdjInvDate { get; }
        public TPreGST PreGST { get; }
        public TDocType DocType { get; }
        public TReasonIssueNote ReasonIssueNote { get; }
        public TSupplyType SupplyType { get; }
        public TReverseCharge ReverseCharge { get; }
        public TRate Rate { get; }
        public TInvValue InvValue { get; }

        public NoteKey(TGSTIN gSTINValue, TInvNo invNoValue, TInvDate invDateValue, TAdjInvNo adjInvNoValue, TAdjInvDate adjInvDateValue, TPreGST preGSTValue, TDocType docTypeValue, TReasonIssueNote reasonIssueNoteValue, TSupplyType supplyTypeValue, TReverseCharge reverseChargeValue, TRate rateValue, TInvValue invValueValue)
        {
            GSTIN = gSTINValue;
            InvNo = invNoValue;
            InvDate = invDateValue;
            AdjInvNo = adjInvNoValue;
            AdjInvDate = adjInvDateValue;
            PreGST = preGSTValue;
            DocType = docTypeValue;
            ReasonIssueNote = reasonIssueNoteValue;
            SupplyType = supplyTypeValue;
            ReverseCharge = reverseChargeValue;
            Rate = rateValue;
            InvValue = invValueValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as NoteKey<TGSTIN, TInvNo, TInvDate, TAdjInvNo, TAdjInvDate, TPreGST, TDocType, TReasonIssueNote, TSupplyType, TReverseCharge, TRate, TInvValue>;
            return other != null
                && EqualityComparer<TGSTIN>.Default.Equals(GSTIN, other.GSTIN)
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TInvDate>.Default.Equals(InvDate, other.InvDate)
                && EqualityComparer<TAdjInvNo>.Default.Equals(AdjInvNo, other.AdjInvNo)
                && EqualityComparer<TAdjInvDate>.Default.Equals(AdjInvDate, other.AdjInvDate)
                && EqualityComparer<TPreGST>.Default.Equals(PreGST, other.PreGST)
                && EqualityComparer<TDocType>.Default.Equals(DocType, other.DocType)
                && EqualityComparer<TReasonIssueNote>.Default.Equals(ReasonIssueNote, other.ReasonIssueNote)
                && EqualityComparer<TSupplyType>.Default.Equals(SupplyType, other.SupplyType)
                && EqualityComparer<TReverseCharge>.Default.Equals(ReverseCharge, other.ReverseCharge)
                && EqualityComparer<TRate>.Default.Equals(Rate, other.Rate)
                && EqualityComparer<TInvValue>.Default.Equals(InvValue, other.InvValue);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TGSTIN>.Default.GetHashCode(GSTIN);
            hash = hash * 31 + EqualityComparer<TInvNo>.Default.GetHashCode(InvNo);
            hash = hash * 31 + EqualityComparer<TInvDate>.Default.GetHashCode(InvDate);
            hash = hash * 31 + EqualityComparer<TAdjInvNo>.Default.GetHashCode(AdjInvNo);
            hash = hash * 31 + EqualityComparer<TAdjInvDate>.Default.GetHashCode(AdjInvDate);
            hash = hash * 31 + EqualityComparer<TPreGST>.Default.GetHashCode(PreGST);
            hash = hash * 31 + EqualityComparer<TDocType>.Default.GetHashCode(DocType);
            hash = hash * 31 + EqualityComparer<TReasonIssueNote>.Default.GetHashCode(ReasonIssueNote);
            hash = hash * 31 + EqualityComparer<TSupplyType>.Default.GetHashCode(SupplyType);
            hash = hash * 31 + EqualityComparer<TReverseCharge>.Default.GetHashCode(ReverseCharge);
            hash = hash * 31 + EqualityComparer<TRate>.Default.GetHashCode(Rate);
            hash = hash * 31 + EqualityComparer<TInvValue>.Default.GetHashCode(InvValue);
            return hash;
        }
    }
}
