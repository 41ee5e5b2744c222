/*
 * Models the GSTR1 return summary as a three-level tree. Summary_Outward holds the taxpayer's
 * GSTIN, return period and checksum, plus a list of SecSum section totals. Each SecSum may hold a
 * list of CptySum totals, one per counterparty. Data annotations constrain only lengths and
 * patterns, the totals have no range checks, and nothing here sums a lower level into a higher
 * one. APISummary is a separate flat row of totals with no attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class CptySum
    {
        /// <summary>
        /// MinLength and MaxLength together fix ctin at exactly 15 characters, and the pattern
        /// limits them to letters and digits.
        /// </summary>
        [Required]
        [Display(Name = "Supplier TIN for B2B & CDN/ISD TIN for ISD/deductor TIN for TDS/ Ecommerce Portal TIN for TCS/")]
        [MaxLength(15)]
        [MinLength(15)]
        [RegularExpression("^[a-zA-Z0-9]+$")]
        public string ctin { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        /// <summary>
        /// Only the length is checked, so state_cd may be any text of up to two characters.
        /// </summary>
        [Required]
        [Display(Name = "State Code")]
        [MaxLength(2)]
        public string state_cd { get; set; }

        /// <summary>
        /// The int and decimal totals are non-nullable, so Required never rejects them; a total
        /// that is never set reads as 0.
        /// </summary>
        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public decimal ttl_cgst { get; set; }
        [Required]
        [Display(Name = "total SGST amount")]
        public decimal ttl_sgst { get; set; }
        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }
    }
    public class SecSum
    {
        /// <summary>
        /// sec_nm has no pattern, only a five-character limit.
        /// </summary>
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }
        
        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public decimal ttl_cgst { get; set; }
        [Required]
        [Display(Name = "total SGST amount")]
        public decimal ttl_sgst { get; set; }
        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }

        [Required]
        [Display(Name = "total document Issued")]
        public int ttl_doc_issued { get; set; }

        [Required]
        [Display(Name = "total Document Cancelled")]
        public int ttl_doc_cancelled { get; set; }

        /// <summary>
        /// The code does not compute net_doc_issued from ttl_doc_issued and ttl_doc_cancelled; the
        /// three counts are independent fields.
        /// </summary>
        [Required]
        [Display(Name = "net Document Issued")]
        public int net_doc_issued { get; set; }

        [Required]
        [Display(Name = "Total Nil rated outward supplies")]
        public decimal ttl_nilsup_amt { get; set; }

        [Required]
        [Display(Name = "Total Exempted outward supplies")]
        public decimal ttl_expt_amt { get; set; }

        [Required]
        [Display(Name = "Total Non GST outward supplies")]
        public decimal ttl_ngsup_amt { get; set; }

        /// <summary>
        /// cpty_sum is optional; a null list passes.
        /// </summary>
        [Display(Name = "Counterparty Summary")]
        public List<CptySum> cpty_sum { get; set; }
    }
    public class Summary_Outward
    {
        /// <summary>
        /// The GSTIN follows the same rule as CptySum.ctin: exactly 15 letters or digits.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN of the taxpayer")]
        [MaxLength(15)]
        [MinLength(15)]
        [RegularExpression("^[a-zA-Z0-9]+$")]
        public string gstin { get; set; }

        /// <summary>
        /// The pattern reads MMYYYY, with month 01 to 12 and year 1900 to 2099, e.g. "072017".
        /// Because the group is starred, repeated periods such as "072017082017" also match, while
        /// Required rejects the empty string.
        /// </summary>
        [Required]
        [Display(Name = "Return Period")]
        [RegularExpression(@"^((0[1-9]|1[012])((19|20)\d\d))*$")]
        public string ret_period { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        /// <summary>
        /// summ_typ has no constraints, so any text or null passes.
        /// </summary>
        [Display(Name = "Short / long Summary")]
        public string summ_typ { get; set; }

        [Display(Name = "section_summary")]
        public List<SecSum> sec_sum { get; set; }
    }

    /// <summary>
    /// In this code TotalTaxValue and TotalValue are plain settable fields, not derived from the
    /// other totals.
    /// </summary>
    public class APISummary
    {
        public int SlNo { get; set; }
        public string Particulars { get; set; }
        public int TotalRecordCount { get; set; }
        public decimal TotalTaxableValue { get; set; }
        public decimal TotalCGST { get; set; }
        public decimal TotalSGST { get; set; }
        public decimal TotalIGST { get; set; }
        public decimal TotalCess { get; set; }
        public decimal TotalTaxValue { get; set; }
        public decimal TotalValue { get; set; }
    }
}
