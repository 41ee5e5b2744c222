using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 17 of GSTR-9: HSN-wise summary of outward supplies.
    /// </summary>
    public class Table17
    {
        public string flag { get; set; }
        public List<Item> items { get; set; }
    }
}
