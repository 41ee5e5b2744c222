/*
 * Describes one invoice line item: its HSN or SAC code, tax rate, taxable value and the IGST,
 * CGST, SGST and cess amounts. Data-annotation attributes hold the rules a validator applies. The
 * code must be up to 10 letters or digits. Each amount must be non-negative, lie within its Range
 * and have no more than two fractional digits.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    public class ItemDetails
    {
        /// <summary>
        /// The pattern admits only ASCII letters and digits, so "998314" passes while "9983-14" or
        /// "99.83" fail; MaxLength then caps it at 10 characters, and Required rejects a null or
        /// empty code.
        /// </summary>
        [Required]
        [Display(Name = "HSN or SAC of Goods or Services as per Invoice line items")]
        [MaxLength(10)]
        [RegularExpression("^[a-zA-Z0-9]+$")]
        public string hsn { get; set; }

        /// <summary>
        /// The pattern takes an optional decimal point with one or two digits, so a value such as
        /// "18" without a fraction passes as "18.00" does.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rate { get; set; }

        /// <summary>
        /// Required cannot fail for a decimal, so an unset value stays 0 and passes; Range and the
        /// pattern reject negatives and values such as 10.005 with three fractional digits.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// Each of igst, cgst and sgst is checked only against its own Range and pattern; nothing
        /// in this class relates them to txval, rate or each other.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igst { get; set; }

        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cgst { get; set; }

        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sgst { get; set; }

        /// <summary>
        /// Cess shares the bounds of the tax amounts, so 0 is valid and 99999999999.99 is the
        /// largest value accepted.
        /// </summary>
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }
}
