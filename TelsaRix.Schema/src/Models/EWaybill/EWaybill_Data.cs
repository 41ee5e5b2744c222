using System.Collections.Generic;

namespace TelsaRix.Schema.Models.EWaybill
{
    /// <summary>
    /// Bulk e-way bill file: its version and the bills it carries.
    /// </summary>
    public class EWaybill_Data
    {
        public string version { get; set; }
        public List<BillList> billLists { get; set; }
    }
}
