/*
 * Defines one line of a credit or debit note: CDNItm pairs a serial number with a CDNItmDet that
 * holds the rate, taxable value and IGST, CGST, SGST and cess amounts. Each decimal gets a range
 * check on its value as a double and a pattern check on its current-culture string form. CdnInv
 * keeps these lines in its itms list.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class CDNItm
    {
        /// <summary>
        /// An int is never null, so Required is met by any value, 0 included, and nothing bounds
        /// the serial number.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        /// <summary>
        /// Required fails only for a null detail; a detail whose amounts are all zero still passes
        /// its own checks.
        /// </summary>
        [Required]
        [Display(Name = "item Details")]
        public CDNItmDet itm_det { get; set; }
    }

    /// <summary>
    /// Tax figures for one note line. Every amount must lie between 0 and 9999999999999.99 and show
    /// at most two decimal places in its string form.
    /// </summary>
    public class CDNItmDet
    {
        /// <summary>
        /// The rate range is 0 to 999.99. 18.00 passes, and so does 18 with zero scale.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal rt { get;set;}
        /// <summary>
        /// Range compares the value as a double and the pattern tests its string, so 100.5 passes
        /// both while 100.555 passes the range and fails the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal iamt { get; set; }
        /// <summary>
        /// Decimal keeps its scale, so a value parsed from 45.000 prints as 45.000 and fails the
        /// pattern even though it equals 45.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal samt { get; set; }
        /// <summary>
        /// Cess of 0 passes both checks, because the fraction part of the pattern is optional.
        /// </summary>
        [Required]
        [Display(Name = "Cess Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal csamt { get; set; }
    }
}
