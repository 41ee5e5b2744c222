/*
 * Holds transaction-level settings of an e-invoice, constrained only by data-annotation
 * attributes, with no cross-field checks. TaxSch and SupTyp are required and restricted to fixed
 * code lists. RegRev and IgstOnIntra are optional Y/N flags, and EcmGstin must follow the GSTIN
 * pattern when present.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
	/// TranDtls  Model
	/// </summary>
    public class TranDtls
    {
        /// <summary>
        /// The pattern accepts only uppercase "GST", because (?-i) turns off case-insensitive
        /// matching.
        /// </summary>
        [Required]
        [Display(Name = "Goods and Services Tax Scheme")]
        [MinLength(3, ErrorMessage = "Goods and Services Tax Scheme length must be 3.")]
        [MaxLength(10, ErrorMessage = "Goods and Services Tax Scheme length can not exceed 10.")]
        [RegularExpression("^(?-i)(GST)$", ErrorMessage = "Goods and Services Tax Scheme is not valid.It allows only (GST).")]
        public string TaxSch { get; set; }

        /// <summary>
        /// Only the six listed uppercase codes match, and RegularExpressionAttribute requires the
        /// match to cover the whole value.
        /// </summary>
        [Required]
        [Display(Name = "Type of Supply")]
        [MinLength(3, ErrorMessage = "Type of Supply/Supply Note Type length must be 3.")]
        [MaxLength(10, ErrorMessage = "Type of Supply/Supply Note Type length can not exceed 10.")]
        [RegularExpression("^(?-i)(B2B|SEZWP|SEZWOP|EXPWP|EXPWOP|DEXP)$", ErrorMessage = "Type of Supply/Supply Note Type is not valid.It allows only (B2B|SEZWP|SEZWOP|EXPWP|EXPWOP|DEXP).")]        
        public string SupTyp { get; set; }

        /// <summary>
        /// This field is optional: null or empty passes, and otherwise only "Y" or "N" is accepted,
        /// so "y" fails.
        /// </summary>
        [Display(Name = "Regular or ReverseCharge")]
        [MaxLength(1, ErrorMessage = "Regular or ReverseCharge length can not exceed 1.")]
        [RegularExpression("^(?-i)(Y|N)$", ErrorMessage = "Regular or ReverseCharge is not valid.It allows only (Y|N).")]
        public string RegRev { get; set; }

        /// <summary>
        /// When EcmGstin is set, it must be 15 characters and start with two digits.
        /// </summary>
        [Display(Name = "GSTIN of E-Commerce Operator")]
        [FMinLength(15, "EcmGstin", ErrorMessage = "GSTIN of E-Commerce Operator length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN of E-Commerce Operator length can not exceed 15.")]
        [RegularExpression("^[0-9]{2}[0-9|A-Z]{13}$", ErrorMessage = "GSTIN of E-Commerce Operator is not valid.")]
        public string EcmGstin { get; set; }

        /// <summary>
        /// This is an optional single-letter flag that accepts only uppercase "Y" or "N".
        /// </summary>
        [Display(Name = "IGST Applicability despite Supplier and Receipient Located in Same State/UT")]
        [MaxLength(1, ErrorMessage = "IGST Applicability despite Supplier and Receipient Located in Same State/UT length can not exceed 1.")]
        [RegularExpression("^(?-i)(Y|N)$", ErrorMessage = "IGST Applicability despite Supplier and Receipient Located in Same State/UT is not valid.It allows only (Y|N).")]
        public string IgstOnIntra { get; set; }
    }
}
