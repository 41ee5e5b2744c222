using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (InvNo, VType):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class ag<TInvNo, TVType>
    {
        public TInvNo InvNo { get; }
        public TVType VType { get; }

        public ag(TInvNo invNoValue, TVType vTypeValue)
        {
            InvNo = invNoValue;
            VType = vTypeValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ag<TInvNo, TVType>;
            return other != null
                && EqualityComparer<TInvNo>.Default.Equals(InvNo, other.InvNo)
                && EqualityComparer<TVType>.Default.Equals(VType, other.VType);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TInvNo>.Default.GetHashCode(InvNo);
            hash = hash * 31 + EqualityComparer<TVType>.Default.GetHashCode(VType);
            return hash;
        }
    }
}
