/*
 * Wraps a list of ClImpExpMapping entries together with an Error value.
 */
using DradeVel.DataStructs;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public class ClImpExpMappingList
    {
        public List<ClImpExpMapping> Mapping { get; set; }

        public Error error { get; set; }
    }
}
