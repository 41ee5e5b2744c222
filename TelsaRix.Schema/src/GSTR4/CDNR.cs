/*
 * Groups credit and debit notes under one counterparty. ctin must match one of two 15-character
 * identifier shapes across the whole value, cfs is free text, and nt must be a non-null list of
 * CdnInv, though an empty list passes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class CDNR
    {
        [Required]
        [Display(Name = "Counter party GSTIN")]
        [MinLength(15, ErrorMessage = "Counter party GSTIN length must be 15")]
        [MaxLength(15, ErrorMessage = "Counter party GSTIN length can not exceed 15")]
        [RegularExpression(@"([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1}|[0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1})", ErrorMessage = "Counter party GSTIN is not valid")]
        public string ctin { get; set; }
        [Display(Name = "cfs")]
        public string cfs { get; set; }

        [Required]
        [Display(Name = "Credit/Debit Notes")]
        public List<CdnInv> nt { get; set; }

    }
}
