/*
 * Wraps a list of id-name pairs returned for a master lookup.
 */
using Focus.Common.DataStructs;
using System.Collections.Generic;

namespace Focus.Pos.BusinessObjects
{
    public class APIMasterResult
    {
        public List<IdNamePairPos> MasterResult { get; set; }
    }

}
