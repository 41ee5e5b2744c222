using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// A B2B invoice: number, type, date, value, reverse charge (Y/N), ITC available (Y/N), the reason
    /// ITC is not available (P: place of supply, C: filed after the cut-off) and its items.
    /// </summary>
    public class B2bInv
    {
        public string inum { get; set; }
        public string typ { get; set; }
        public string dt { get; set; }
        public decimal val { get; set; }
        public string rev { get; set; }
        public string itcavl { get; set; }
        public string rsn { get; set; }
        public List<G2BItem> items { get; set; }
    }
}
