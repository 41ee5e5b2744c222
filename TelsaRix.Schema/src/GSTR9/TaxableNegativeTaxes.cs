/*
 * Holds five signed amounts, a taxable value and four tax amounts, each checked by data-annotation
 * attributes against the same bounds and two-decimal pattern. Nothing here computes or links the
 * amounts; each is validated on its own.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// This matches TaxableTaxes, except that each amount may also be negative, down to
    /// -9999999999999.99. The regex accepts an optional leading '-' to match.
    /// </summary>
    public class TaxableNegativeTaxes
    {
        /// <summary>
        /// Range and the pattern work together: Range bounds the magnitude at 13 integer digits on
        /// either side of zero, and the pattern limits the text form to an optional minus, at least
        /// one digit, and one or two decimals, so "-12.5" passes while "-.5" and "3.141" do not.
        /// </summary>
        [Required]
        [Display(Name = "Total Taxable value")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Total Taxable value must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Taxable value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "Integrated tax")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Integrated tax must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Central tax")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Central tax must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        /// <summary>
        /// As a decimal is a value type, an amount never set holds 0, which meets Required and lies
        /// inside every range here.
        /// </summary>
        [Required]
        [Display(Name = "Cess")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Cess must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
}
