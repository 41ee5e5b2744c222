/*
 * Models one line of a note against an unregistered supplier: CDNURItm gives the line a serial
 * number, and CDNURItmDet holds the rate, taxable value and IGST, CGST, SGST and cess amounts. The
 * attributes match those of CDNItmDet, so the same values pass or fail in both. CDNUR keeps these
 * lines in its itms list.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class CDNURItm
    {
         /// <summary>
         /// Required is met by any int, 0 included.
         /// </summary>
         [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
         /// <summary>
         /// Only a null detail fails Required.
         /// </summary>
         [Required]
        [Display(Name = "item Details")]
        public CDNURItmDet itm_det { get; set; }
    }

    /// <summary>
    /// Tax figures for one unregistered-supplier note line. Every amount must be non-negative and
    /// written with at most two decimals.
    /// </summary>
    public class CDNURItmDet
    {
        /// <summary>
        /// Ranges from 0 to 999.99. A value with zero scale, such as 5, passes the pattern, as
        /// does 5.00.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$",ErrorMessage = "Rate is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal rt { get; set; }
        /// <summary>
        /// Range is tested on the value converted to double and the pattern on its string, so
        /// 250.75 passes both while 250.755 fails only the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal iamt { get; set; }
        /// <summary>
        /// A value parsed from 9.500 keeps scale 3 and fails the pattern, although it equals 9.5.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal samt { get; set; }
        /// <summary>
        /// Zero passes both checks, so a line without cess still validates.
        /// </summary>
        [Required]
        [Display(Name = "Cess Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal csamt { get; set; }
    }
}
