/*
 * The four rfd_ members share the Taxes type and the three demand members share ExtraTaxes. Each
 * one is null until assigned.
 */
namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Table 15 of GSTR-9: refunds and demands.
    /// </summary>
    public class Table15
    {
        public Taxes rfd_clmd { get; set; }
        public Taxes rfd_sanc { get; set; }
        public Taxes rfd_rejt { get; set; }
        public Taxes rfd_pend { get; set; }
        public ExtraTaxes tax_dmnd { get; set; }
        public ExtraTaxes tax_paid { get; set; }
        public ExtraTaxes dmnd_pend { get; set; }
    }
}
