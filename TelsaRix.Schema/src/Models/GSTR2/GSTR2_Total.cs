using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2
{
    /// <summary>
    /// A GSTR-2 return file downloaded from the portal: the taxpayer's GSTIN and the return
    /// period (fp, "MMYYYY"), which the import checks against the preferences and the chosen month;
    /// the GSTR-2A file's suppliers' invoices (b2b) and credit/debit notes (cdn), which the GSTR-2A
    /// screen's offline reconciliation reads.
    /// </summary>
    public class GSTR2_Total
    {
        public string gstin { get; set; }
        public string fp { get; set; }
        public List<TelsaRix.Schema.Models.GSTR2A.B2B_Inward> b2b { get; set; }
        public List<TelsaRix.Schema.Models.GSTR2A.CDN_Inward> cdn { get; set; }
    }
}
