/*
 * Wraps a list of ImpExpMappingDetails as MappedFields together with an Error value.
 */
using DradeVel.DataStructs;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public class ImpExpMappingDetailsList
    {
        public List<ImpExpMappingDetails> MappedFields { get; set; }

        public Error error { get; set; }
    }
}
