/*
 * Describes a line item with an HSN or SAC code, a rate, a taxable value, IGST and cess;
 * Expwp_Data, SEZwp_Document_Data and Imps_Data list it as their items. Unlike
 * ExcludeHSNItemDetails and TaxableItemDetails, its decimal patterns make the fractional part
 * mandatory.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    public class InterItemDetails
    {
        /// <summary>
        /// Up to ten letters or digits. No ErrorMessage is set, so failures use the attributes'
        /// default messages built from the Display name.
        /// </summary>
        [Required]
        [Display(Name = "HSN or SAC of Goods or Services as per Invoice line items")]
        [MaxLength(10)]
        [RegularExpression(@"^[a-zA-Z0-9]+$")]
        public string hsn { get; set; }

        /// <summary>
        /// The fractional group is not optional, so the string form needs a point and one or two
        /// digits: 12.5 and 12.00 pass, while 12 and 0 fail the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rate { get; set; }

        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }
}
