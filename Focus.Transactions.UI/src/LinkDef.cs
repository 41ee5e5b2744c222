using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// A link column of the voucher entry's body as Ctrl+L gathers them: the base voucher it
    /// loads from, its key field, the mapped fields, the column's name, the link's definition and
    /// the header fields the pending documents are filtered on.
    /// </summary>
    public class LinkDef
    {
        public int BaseVoucher { get; set; }

        public byte KeyField { get; set; }

        public IdNamePair[] Fields { get; set; }

        public string Name { get; set; }

        public LinkDefinition LinkDefn { get; set; }

        public List<int> FilterFields { get; set; }
    }
}
