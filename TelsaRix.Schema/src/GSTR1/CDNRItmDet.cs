/*
 * Holds the rate and tax amounts of one note item, with CGST and SGST alongside IGST and cess.
 * Every amount must lie between 0 and 99999999999.99, and its string form may show at most two
 * decimal places. Negative amounts therefore fail here, even though B2CS_Outward accepts them.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class CDNRItmDet
    {

        /// <summary>
        /// Rate from 0 to 999.99, written with at most two decimal places.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// Required never fails on a decimal, so an unset value reaches the checks as 0 and passes.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// For example, 99999999999.99 passes and 100000000000 fails Range.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        /// <summary>
        /// Same limits as IGST. A value such as 250.5 passes because one decimal place is allowed.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        /// <summary>
        /// Same limits and format as camt.
        /// </summary>
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        /// <summary>
        /// Same limits. For example, 0.001 fails the pattern even though it lies within Range.
        /// </summary>
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

    }
}
