using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B statement's supplier-wise summary (cpsumm): per section the suppliers' rows;
    /// the GSTR-2B screen joins the lists of the files of one period.
    /// </summary>
    public class Cpsumm
    {
        public List<CpsummB2b> b2b { get; set; }
        public List<CpsummB2b> b2ba { get; set; }
        public List<CpsummCdnr> cdnr { get; set; }
        public List<CpsummCdnr> cdnra { get; set; }
        public List<CpsummIsd> isd { get; set; }
        public List<CpsummIsd> isda { get; set; }
        public List<CpsummImpgsez> impgsez { get; set; }
    }
}
