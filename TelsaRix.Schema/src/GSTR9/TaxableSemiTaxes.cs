/*
 * Holds a taxable value with its integrated tax and cess amounts. Each amount is a decimal that
 * data-annotation attributes limit to the range 0 through 9999999999999.99 and to at most two
 * decimal places.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR9
{
    public class TaxableSemiTaxes
    {
        /// <summary>
        /// The pattern is matched against the decimal's string form, so the value's scale matters.
        /// 1500.5 and 1500.50 pass, but 1500.505 fails even though it lies within the range. The
        /// same applies to iamt and csamt.
        /// </summary>
        [Required]
        [Display(Name = "Total Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Taxable value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
}
