using System.Collections.Generic;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// Matches two GST fields (IDNameTag) by their name and tag, as the voucher fields mapping
    /// removes the e-way bill fields from a voucher type's field list.
    /// </summary>
    public class IDNameTagComparer : IEqualityComparer<IDNameTag>
    {
        public bool Equals(IDNameTag x, IDNameTag y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.Name == y.Name && x.Tag == y.Tag;
        }

        public int GetHashCode(IDNameTag obj)
        {
            return ((obj.Name ?? string.Empty) + "\u0001" + (obj.Tag ?? string.Empty)).GetHashCode();
        }
    }
}
