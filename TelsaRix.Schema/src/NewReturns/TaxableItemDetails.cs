/*
 * Describes the slimmest line item: an HSN or SAC code, a rate and a taxable value, with no tax
 * amounts. Expwop_Data and SEZwop_Document_Data list it as their items.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    public class TaxableItemDetails
    {
        /// <summary>
        /// Same code rule as InterItemDetails.hsn: up to ten letters or digits.
        /// </summary>
        [Required]
        [Display(Name = "HSN or SAC of Goods or Services as per Invoice line items")]
        [MaxLength(10)]
        [RegularExpression(@"^[a-zA-Z0-9]+$")]
        public string hsn { get; set; }

        /// <summary>
        /// Negative rates fail Range. The pattern allows an optional fractional part of one or two digits.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rate { get; set; }

        /// <summary>
        /// Uses the same bound and optional two-place pattern as the taxable value in
        /// ExcludeHSNItemDetails.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }
    }
}
