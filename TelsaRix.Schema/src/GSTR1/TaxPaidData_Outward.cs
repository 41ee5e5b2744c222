/*
 * Declares the validation shape for an adjustment made up of a place-of-supply code, a supply type
 * and a list of per-rate amount lines, each rule expressed as a data-annotation attribute.
 * TaxPaidData_Outward holds the header fields and the item list, and TXPitms holds each item's
 * rate and amounts. ATADJJs is a flat, unconstrained record that combines header and item fields
 * in one row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// One rate line of an advance adjustment; unlike the item-code summary, all amounts here must
    /// be 0 or more.
    /// </summary>
    public class TXPitms
    {
        /// <summary>
        /// Required on a decimal never fails, because a value type cannot be null, so an unset rate
        /// of 0 passes; the range and the pattern do the real checking.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0.00, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// The pattern allows an optional decimal point with one or two digits, so the texts "100"
        /// and "100.0" both pass.
        /// </summary>
        [Required]
        [Display(Name = "Amount of Advance received")]
        [Range(0.00, 99999999999.99, ErrorMessage = "Amount of Advance received must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of Advance received is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal ad_amt { get; set; }

        /// <summary>
        /// The pattern accepts any number of integer digits, so the range alone enforces the
        /// ceiling; for example, 100000000000 matches the pattern but exceeds 99999999999.99.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0.00, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        /// <summary>
        /// CGST and SGST share IGST's bounds, so no single attribute ties one to the other or to
        /// the supply type.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0.00, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0.00, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        /// <summary>
        /// Cess follows the same 0 to 99999999999.99 bound as the other tax amounts.
        /// </summary>
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0.00, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// For pos, the pattern alone already forces exactly two characters, so the length attributes
    /// only add their own messages; "1" fails on both the length and the pattern.
    /// </summary>
    public class TaxPaidData_Outward
    {
        /// <summary>
        /// Two-digit state codes 01 to 38, plus 97 and 99; "00" and "39" fail.
        /// </summary>
        [Required]
        [Display(Name = "Recipient state code")]
        [MinLength(2, ErrorMessage = "Recipient state code length must be 2.")]
        [MaxLength(2, ErrorMessage = "Recipient state code length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Recipient state code is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// Only INTER or INTRA in upper case; the inline (?-i) disables case-insensitive matching.
        /// </summary>
        [Required]
        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5.")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5.")]
        [RegularExpression(@"^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid.It allows only (INTER/INTRA)'.")]
        public string sply_ty { get; set; }

        /// <summary>
        /// Required rejects a null list but lets an empty one through; each element carries its own
        /// TXPitms annotations.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<TXPitms> itms { get; set; }
        /// <summary>
        /// Neither error field has attributes, so both stay null unless something sets them.
        /// </summary>
        public  string error_cd { get; set; }
        public string error_msg { get; set; }
    }

    /// <summary>
    /// Flat, unvalidated adjustment record; VType has no constraints here.
    /// </summary>
    public partial class ATADJJs
    {
        /// <summary>
        /// VType is a plain int with no range, so any value, including negative ones, is accepted.
        /// </summary>
        public int VType { get; set; }
        /// <summary>
        /// inum and idt are free strings with no length or format check.
        /// </summary>
        public string inum { get; set; }
        public string idt { get; set; }
        public string flag { get; set; }
        public string pos { get; set; }
        public string sply_ty { get; set; }
        /// <summary>
        /// Unset decimal amounts default to 0, and negative values are not rejected here.
        /// </summary>
        public decimal ad_amt { get; set; }
        public decimal rt { get; set; }
        /// <summary>
        /// txval has no counterpart in TXPitms, so nothing in the validated shape constrains it.
        /// </summary>
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
