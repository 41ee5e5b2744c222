/*
 * Wraps a list of ProductModifierIndex entries returned for a modifier lookup.
 */
using Focus.Common.DataStructs;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    public class ProductModifierResult
    {
        public List<ProductModifierIndex> ProductModifier { get; set; }

    }


}
