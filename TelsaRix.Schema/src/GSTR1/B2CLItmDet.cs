/*
 * Holds the rate and amounts of one B2CL item: taxable value, IGST and cess, with no CGST or SGST
 * fields. Each decimal is checked twice. Range compares its numeric value, and the pattern matches
 * its string form, so 12.345 or any negative value fails.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class B2CLItmDet
    {

        /// <summary>
        /// Rate from 0 to 999.99, written with at most two decimal places.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// Required never fails on a decimal, so an unset value is checked as 0 and passes. The
        /// upper bound is 99999999999.99.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// Same bounds and format as txval. For example, 1800.00 passes, while 1800.005 fails the
        /// pattern.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        /// <summary>
        /// Same bounds and format as iamt.
        /// </summary>
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

    }
}
