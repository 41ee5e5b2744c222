/*
 * Holds per-operator totals: an optional ecommerce identifier, the values of supplies made,
 * returned and net, and four tax amounts. Each amount is a decimal checked by a regex on its
 * string form. The tax amounts are also held by a Range of 0 to 99999999999.99.
 */
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class Ecom_Data
    {
        /// <summary>
        /// RegularExpressionAttribute requires its match to span the whole value, so this
        /// unanchored pattern still demands exactly 15 characters with a literal C in the
        /// fourteenth position. Null or empty passes because etin is not Required.
        /// </summary>
        [Display(Name = "Ecom Tin")]
        [MinLength(15, ErrorMessage = "Ecom Tin length must be 15.")]
        [MaxLength(15, ErrorMessage = "Ecom Tin length can not exceed 15.")]
        [RegularExpression("[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[C]{1}[0-9a-zA-Z]{1}", ErrorMessage = "Ecom Tin is not valid.")]
        public string etin { get; set; }
        /// <summary>
        /// The regex is applied to the decimal's string form, so both 100 (no decimals) and
        /// 100.5 pass.
        /// </summary>
        [Required]
        [Display(Name = "Value of supplies made")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Value of supplies made is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sup { get; set; }
        /// <summary>
        /// A negative amount fails because the pattern has no minus sign. The string form keeps the
        /// decimal's scale, so 5.500 fails even though it equals 5.5.
        /// </summary>
        [Required]
        [Display(Name = "Value of supplies returned")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Value of supplies returned is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal supr { get; set; }
        /// <summary>
        /// Nothing checks that nsup equals sup minus supr; each value is validated on its own.
        /// </summary>
        [Required]
        [Display(Name = "Net value of supplies")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Net value of supplies is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal nsup { get; set; }
        /// <summary>
        /// Because decimal is a value type, Required always sees a value, and an amount of 0
        /// satisfies it.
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
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cess { get; set; }
    }
}
