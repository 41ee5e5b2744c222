/*
 * Models one line of an import-of-services invoice: ImpItm numbers the line and ImpSItm holds its
 * rate, taxable value, IGST and cess. There are no CGST or SGST fields. Each amount is
 * range-checked as a double and pattern-checked as a string.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class ImpItm
    {
        /// <summary>
        /// Any int meets Required, 0 included.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        [Required]
        [Display(Name = "item Details")]
        public ImpSItm itm_det { get; set; }
    }

    /// <summary>
    /// Tax figures for one import line; 0 passes every check, and a value with three decimals fails
    /// only the pattern.
    /// </summary>
    public class ImpSItm
    {
        /// <summary>
        /// Ranges from 0 to 999.99 and shows at most two decimals. 12.50 and 12 pass.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$"
         , ErrorMessage = "Rate is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." 
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }
        /// <summary>
        /// A value of 12.345 falls inside the range but fails the pattern, which allows at most two
        /// decimals.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid."
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        /// <summary>
        /// Cess of 0 passes, while -0.5 fails both the range and the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Cess Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid."
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
}
