/*
 * Holds a flag string, one Taxes total, three SupplyTypeTaxes lists, one IOGSupplyTypeTaxes list
 * and single SemiTaxes, Taxes and TRANSTaxes values for the remaining heads. Every member starts
 * null, so sections that are not set need null checks.
 */
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 6 of GSTR-9: input tax credit availed during the year.
    /// </summary>
    public class Table6
    {
        public string flag { get; set; }
        public Taxes itc_clmd { get; set; }
        public List<SupplyTypeTaxes> supp_non_rchrg { get; set; }
        public List<SupplyTypeTaxes> supp_rchrg_unreg { get; set; }
        public List<SupplyTypeTaxes> supp_rchrg_reg { get; set; }
        public List<IOGSupplyTypeTaxes> iog { get; set; }
        public SemiTaxes ios { get; set; }
        public Taxes isd { get; set; }
        public Taxes other { get; set; }
        public TRANSTaxes tran1 { get; set; }
        public TRANSTaxes tran2 { get; set; }
    }
}
