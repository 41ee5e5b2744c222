/*
 * Groups GSTR-2B documents into one list per section. Each list is null until assigned rather than
 * empty, so readers must check it before iterating.
 */
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2B
{
    /// <summary>
    /// The GSTR-2B documents by section.
    /// </summary>
    public class Docdata
    {
        public List<B2b> b2b { get; set; }
        public List<B2ba> b2ba { get; set; }
        public List<Cdnr> cdnr { get; set; }
        public List<Cdnra> cdnra { get; set; }
        public List<Isd> isd { get; set; }
        public List<Isda> isda { get; set; }
        public List<Impg> impg { get; set; }
        public List<Impgsez> impgsez { get; set; }
    }
}
