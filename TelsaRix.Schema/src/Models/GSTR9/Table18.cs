using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 18 of GSTR-9: HSN-wise summary of inward supplies.
    /// </summary>
    public class Table18
    {
        public string flag { get; set; }
        public List<Item> items { get; set; }
    }
}
