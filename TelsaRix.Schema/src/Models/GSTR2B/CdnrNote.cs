using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A credit/debit note: number, type, date, value, reverse charge, ITC available, reason and items.
    /// </summary>
    public class CdnrNote
    {
        public string ntnum { get; set; }
        public string typ { get; set; }
        public string dt { get; set; }
        public decimal val { get; set; }
        public string rev { get; set; }
        public string itcavl { get; set; }
        public string rsn { get; set; }
        public List<G2BItem> items { get; set; }
    }
}
