using System.Collections.Generic;

namespace DradeVel.UI
{
    /// <summary>
    /// The grouping key the GST return screens build from a row (RefAdjVType, RefAdjNo):
    /// two keys are equal when every member is, so GroupBy/Distinct gather the rows that agree on all of them.
    /// </summary>
    public sealed class bi<TRefAdjVType, TRefAdjNo>
    {
        public TRefAdjVType RefAdjVType { get; }
        public TRefAdjNo RefAdjNo { get; }

        public bi(TRefAdjVType refAdjVTypeValue, TRefAdjNo refAdjNoValue)
        {
            RefAdjVType = refAdjVTypeValue;
            RefAdjNo = refAdjNoValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as bi<TRefAdjVType, TRefAdjNo>;
            return other != null
                && EqualityComparer<TRefAdjVType>.Default.Equals(RefAdjVType, other.RefAdjVType)
                && EqualityComparer<TRefAdjNo>.Default.Equals(RefAdjNo, other.RefAdjNo);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + EqualityComparer<TRefAdjVType>.Default.GetHashCode(RefAdjVType);
            hash = hash * 31 + EqualityComparer<TRefAdjNo>.Default.GetHashCode(RefAdjNo);
            return hash;
        }
    }
}
