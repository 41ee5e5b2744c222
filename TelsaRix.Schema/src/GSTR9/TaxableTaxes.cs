/*
 * Holds the five GSTR-9 amounts of one table row: taxable value, integrated, central and state/UT
 * tax, and cess. They exist only for data-annotation validation, and nothing here links the
 * figures, so each amount is checked on its own.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// All five amounts must be between 0 and 9999999999999.99, which allows 13 integer digits and
    /// 2 decimal places. Required never fails on a non-nullable decimal, because a missing value
    /// becomes 0.
    /// </summary>
    public class TaxableTaxes
    {
        /// <summary>
        /// The pattern reads the decimal's text, so scale counts. 10.5m passes, but 10.500m becomes
        /// "10.500" and fails even though its value is within range.
        /// </summary>
        [Required]
        [Display(Name = "Total Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Taxable value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// The text follows the current culture, so where the decimal separator is a comma, 12.50
        /// becomes "12,50" and fails the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        /// <summary>
        /// A cess of 0 passes every check, so a row with no cess needs no special value.
        /// </summary>
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]       
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
}
