/*
 * Declares one rate line of a GSTR4 advance adjustment, used as the item list of txpd. Amounts are
 * decimals checked by a text pattern and a numeric range; num is the only member without either.
 */
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.GSTR4
{
    /// <summary>
    /// One rate line of an advance adjustment. Every pattern takes an optional dot and one or two
    /// fraction digits, so 18, 18.00 or 5.5 matches.
    /// </summary>
    public class TXPitms
    {
        /// <summary>
        /// The pattern is checked against the value's text in the current culture. A whole number
        /// such as 18 matches; a comma decimal separator does not.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places")]
        [Range(0.0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        public decimal rt { get; set; }
        /// <summary>
        /// The range applies alongside the pattern, so "-1" fails both, while 10000000000000
        /// matches the pattern and fails only the range.
        /// </summary>
        [Required]
        [Display(Name = "Amount of Advance received")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Amount of Advance received is not valid.Valid decimal number with maximum 2 decimal places")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of Advance received must be between 0 to 9999999999999.99")]
        public decimal ad_amt { get; set; }
        /// <summary>
        /// Decimals keep their scale, so an amount set from 1.000 prints with three fraction digits
        /// and fails the pattern though its value is 1.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        public decimal iamt { get; set; }
        /// <summary>
        /// CGST and SGST are checked independently; nothing here ties them to each other or to
        /// ad_amt and rt.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess Amount as per invoice")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        public decimal csamt { get; set; }
        /// <summary>
        /// No range or pattern applies, and Required never fails for an int, so 0 passes.
        /// </summary>
        [Required]
        [Display(Name = "Item Number")]
        public int num { get; set; }
    }
}
