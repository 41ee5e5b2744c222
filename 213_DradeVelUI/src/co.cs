using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, Rate, InvDate, PlaceofSupply, GSTIN, CustomerVendor, DocType, InvValue, AdjInvNo, AdjInvDate, ReasonIssueNote, PreGST, ReverseCharge, iPlaceofSupply, URType, JSONURType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class co<TInvNo, TVType, TRate, TInvDate, TPlaceofSupply, TGSTIN, TCustomerVendor, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TReverseCharge, TiPlaceofSupply, TURType, TJSONURType>
    {
        public TInvNo InvNo { get; }
        public TVType VType { get; }
        public TRate Rate { get; }
        public TInvDate InvDate { get; }
        public TPlaceofSupply PlaceofSupply { get; }
        public TGSTIN GSTIN { get; }
        public TCustomerVendor CustomerVendor { get; }
        public TDocType DocType { get; }
        public TInvValue InvValue { get; }
        public TAdjInvNo AdjInvNo { get; }
        public TAdjInvDate AdjInvDate { get; }
        public TReasonIssueNote ReasonIssueNote { get; }
        public TPreGST PreGST { get; }
        public TReverseCharge ReverseCharge { get; }
        public TiPlaceofSupply iPlaceofSupply { get; }
        public TURType URType { get; }
        public TJSONURType JSONURType { get; }

        public co(TInvNo invNoValue, TVType vTypeValue, TRate rateValue, TInvDate invDateValue, TPlaceofSupply placeofSupplyValue, TGSTIN gSTINValue, TCustomerVendor customerVendorValue, TDocType docTypeValue, TInvValue invValueValue, TAdjInvNo adjInvNoValue, TAdjInvDate adjInvDateValue, TReasonIssueNote reasonIssueNoteValue, TPreGST preGSTValue, TReverseCharge reverseChargeValue, TiPlaceofSupply iPlaceofSupplyValue, TURType uRTypeValue, TJSONURType jSONURTypeValue)
        {
            InvNo = invNoValue;
            VType = vTypeValue;
            Rate = rateValue;
            InvDate = invDateValue;
            PlaceofSupply = placeofSupplyValue;
            GSTIN = gSTINValue;
            CustomerVendor = customerVendorValue;
            DocType = docTypeValue;
            InvValue = invValueValue;
            AdjInvNo = adjInvNoValue;
            AdjInvDate = adjInvDateValue;
            ReasonIssueNote = reasonIssueNoteValue;
            PreGST = preGSTValue;
            ReverseCharge = reverseChargeValue;
            iPlaceofSupply = iPlaceofSupplyValue;
            URType = uRTypeValue;
            JSONURType = jSONURTypeValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as co<TInvNo, TVType, TRate, TInvDate, TPlaceofSupply, TGSTIN, TCustomerVendor, TDocType, TInvValue, TAdjInvNo, TAdjInvDate, TReasonIssueNote, TPreGST, TReverseCharge, TiPlaceofSupply, TURType, TJSONURType>;
            return other != null
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TVType>.Default.Equals(VType, other.VType)
                && EqualityComparer<TRate>.Default.Equals(Rate, other.Rate)
                && EqualityComparer<TInvDate>.Default.Equals(InvDate, other.InvDate)
                && EqualityComparer<TPlaceofSupply>.Default.Equals(PlaceofSupply, other.PlaceofSupply)
                && EqualityComparer<TGSTIN>.Default.Equals(GSTIN, other.GSTIN)
                && EqualityComparer<TCustomerVendor>.Default.Equals(CustomerVendor, other.CustomerVendor)
                && EqualityComparer<TDocType>.Default.Equals(DocType, other.DocType)
                && EqualityComparer<TInvValue>.Default.Equals(InvValue, other.InvValue)
                && EqualityComparer<TAdjInvNo>.Default.Equals(AdjInvNo, other.AdjInvNo)
                && EqualityComparer<TAdjInvDate>.Default.Equals(AdjInvDate, other.AdjInvDate)
                && EqualityComparer<TReasonIssueNote>.Default.Equals(ReasonIssueNote, other.ReasonIssueNote)
                && EqualityComparer<TPreGST>.Default.Equals(PreGST, other.PreGST)
                && EqualityComparer<TReverseCharge>.Default.Equals(ReverseCharge, other.ReverseCharge)
                && EqualityComparer<TiPlaceofSupply>.Default.Equals(iPlaceofSupply, other.iPlaceofSupply)
                && EqualityComparer<TURType>.Default.Equals(URType, other.URType)
                && EqualityComparer<TJSONURType>.Default.Equals(JSONURType, other.JSONURType);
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
            hash = hash * 31 + EqualityComparer<TCustomerVendor>.Default.GetHashCode(CustomerVendor);
            hash = hash * 31 + EqualityComparer<TDocType>.Default.GetHashCode(DocType);
            hash = hash * 31 + EqualityComparer<TInvValue>.Default.GetHashCode(InvValue);
            hash = hash * 31 + EqualityComparer<TAdjInvNo>.Default.GetHashCode(AdjInvNo);
            hash = hash * 31 + EqualityComparer<TAdjInvDate>.Default.GetHashCode(AdjInvDate);
            hash = hash * 31 + EqualityComparer<TReasonIssueNote>.Default.GetHashCode(ReasonIssueNote);
            hash = hash * 31 + EqualityComparer<TPreGST>.Default.GetHashCode(PreGST);
            hash = hash * 31 + EqualityComparer<TReverseCharge>.Default.GetHashCode(ReverseCharge);
            hash = hash * 31 + EqualityComparer<TiPlaceofSupply>.Default.GetHashCode(iPlaceofSupply);
            hash = hash * 31 + EqualityComparer<TURType>.Default.GetHashCode(URType);
            hash = hash * 31 + EqualityComparer<TJSONURType>.Default.GetHashCode(JSONURType);
            return hash;
        }
    }
}
