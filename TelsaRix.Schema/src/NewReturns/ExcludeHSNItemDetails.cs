/*
 * Describes one line item with a rate, a taxable value and IGST, CGST, SGST and cess amounts, but
 * no HSN or SAC code; B2C_Data lists these as its items. Every field is a non-negative decimal
 * with an upper bound from Range. Every field also uses the same pattern, which limits it to two
 * decimal places, so 1.005 fails even though it lies within range.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    public class ExcludeHSNItemDetails
    {
        /// <summary>
        /// Range rejects negatives. The pattern is matched against the value's string form, so it
        /// allows an optional decimal point followed by one or two digits. 12 and 12.5 pass, 12.345 fails.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rate { get; set; }

        /// <summary>
        /// The bound 99999999999.99 allows eleven integer digits, so 100000000000 fails Range even
        /// though a decimal can hold it.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// The pattern sees the decimal's scale. 5.000 keeps three places in its string form
        /// "5.000", so it fails even though it equals 5.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        /// <summary>
        /// CGST and SGST sit beside IGST here, while InterItemDetails carries only IGST and cess.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cgst { get; set; }

        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sgst { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }
}
