/*
 * Holds one rate row with its turnover and CGST and SGST amounts, and has no IGST or cess field.
 * Each figure is a decimal checked twice: by range as a double and by pattern on its string form.
 * TXOS_Data keeps these rows in its itms list.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class txos
    {
        /// <summary>
        /// Ranges from 0 to 999.99 with at most two decimal places. 1.00 and 1 pass.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid."
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }
        /// <summary>
        /// Ranges from 0 to 9999999999999.99 with at most two decimals in its string form.
        /// </summary>
        [Required]
        [Display(Name = "Turnover")]
        [Range(0, 9999999999999.99, ErrorMessage = "Turnover value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Turnover is not valid."
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal trnovr { get; set; }
        /// <summary>
        /// A value equal to 10 but parsed from 10.000 shows three decimals in its string and fails
        /// the pattern, while 10 and 10.00 pass.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid."
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        /// <summary>
        /// Zero passes, while a negative amount fails both the range and the pattern.
        /// </summary>
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid."
            + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
    }
}
