/*
 * Member search result: the matched members, a MaxCount value, and the valid schemes.
 */
#region Namespaces
using Focus.Common.DataStructs;
using System.Collections.Generic;
#endregion

namespace Focus.Pos.BusinessObjects
{
    public class APIMemberRecords
    {
        public List<MemberRecord> Members { get; set; }
        public int MaxCount { get; set; }
        public ValidSchemes MemberValidSchemes { get; set; }
    }
}
