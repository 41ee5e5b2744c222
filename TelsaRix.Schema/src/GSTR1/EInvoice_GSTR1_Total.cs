/*
 * Groups one supplier's e-invoice records for a financial period into four category lists. Every
 * list starts as null, and gstin and fp carry no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class EInvoice_GSTR1_Total
    {
        [Display(Name = "Supplier GSTIN")]
        public string gstin { get; set; }

        [Display(Name = "Financial Period")]
        public string fp { get; set; }

        [Display(Name = "B2B E-Invoices")]
        public List<EInvoice_B2B> b2b { get; set; } = null;

        [Display(Name = "CDNR E-Invoices")]
        public List<EInvoice_CDNR> cdnr { get; set; } = null;

        [Display(Name = "CDNUR E-Invoices")]
        public List<EInvoice_CDNUR> cdnur { get; set; } = null;

        [Display(Name = "EXP E-Invoices")]
        public List<EInvoice_EXP> exp { get; set; } = null;


    }
}
