using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType, RoundOff):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class dc<TInvNo, TVType, TRoundOff>
    {
        public TInvNo InvNo { get; }
        public TVType VType { get; }
        public TRoundOff RoundOff { get; }

        public dc(TInvNo invNoValue, TVType vTypeValue, TRoundOff roundOffValue)
        {
            InvNo = invNoValue;
            VType = vTypeValue;
            RoundOff = roundOffValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as dc<TInvNo, TVType, TRoundOff>;
            return other != null
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TVType>.Default.Equals(VType, other.VType)
                && EqualityComparer<TRoundOff>.Default.Equals(RoundOff, other.RoundOff);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TInvNo>.Default.GetHashCode(InvNo);
            hash = hash * 31 + EqualityComparer<TVType>.Default.GetHashCode(VType);
            hash = hash * 31 + EqualityComparer<TRoundOff>.Default.GetHashCode(RoundOff);
            return hash;
        }
    }
}
