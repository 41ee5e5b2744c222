using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, RoundOff, OtherCharges, Discount):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class r<TInvNo, TVType, TRoundOff, TOtherCharges, TDiscount>
    {
        public TInvNo InvNo { get; }
        public TVType VType { get; }
        public TRoundOff RoundOff { get; }
        public TOtherCharges OtherCharges { get; }
        public TDiscount Discount { get; }

        public r(TInvNo invNoValue, TVType vTypeValue, TRoundOff roundOffValue, TOtherCharges otherChargesValue, TDiscount discountValue)
        {
            InvNo = invNoValue;
            VType = vTypeValue;
            RoundOff = roundOffValue;
            OtherCharges = otherChargesValue;
            Discount = discountValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as r<TInvNo, TVType, TRoundOff, TOtherCharges, TDiscount>;
            return other != null
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TVType>.Default.Equals(VType, other.VType)
                && EqualityComparer<TRoundOff>.Default.Equals(RoundOff, other.RoundOff)
                && EqualityComparer<TOtherCharges>.Default.Equals(OtherCharges, other.OtherCharges)
                && EqualityComparer<TDiscount>.Default.Equals(Discount, other.Discount);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TInvNo>.Default.GetHashCode(InvNo);
            hash = hash * 31 + EqualityComparer<TVType>.Default.GetHashCode(VType);
            hash = hash * 31 + EqualityComparer<TRoundOff>.Default.GetHashCode(RoundOff);
            hash = hash * 31 + EqualityComparer<TOtherCharges>.Default.GetHashCode(OtherCharges);
            hash = hash * 31 + EqualityComparer<TDiscount>.Default.GetHashCode(Discount);
            return hash;
        }
    }
}
