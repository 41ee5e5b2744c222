/*
 * Holds one GSTR1 invoice item: a rate, the taxable value and four tax amounts. Each field is
 * validated on its own by Required, an inclusive Range and a pattern allowing at most two
 * decimals.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class ItmDet
    {
        /// <summary>
        /// The pattern tests the value's text and allows at most two decimals: 5, 5.5 and 5.50 match,
        /// 5.555 does not.
        /// </summary>
        [Required, Display(Name = "Rate"), Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// The upper bound is a double literal, so the value is compared as a double.
        /// 99999999999.99 passes and 100000000000.00 fails.
        /// </summary>
        [Required, Display(Name = "Taxable value of Goods or Service as per invoice"), Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// Nothing here ties iamt, camt or samt to txval and rt. An item with txval 100 and rt 18
        /// but iamt 0 passes all attributes.
        /// </summary>
        [Required, Display(Name = "IGST Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        /// <summary>
        /// Required never fails on a decimal. A missing value stays 0, and 0 lies inside the range
        /// and matches the pattern.
        /// </summary>
        [Required, Display(Name = "CGST Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required, Display(Name = "SGST Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        /// <summary>
        /// The pattern reads the decimal's text with its scale kept. A value stored as 2.000 fails,
        /// while 2 and 2.00 pass.
        /// </summary>
        [Required, Display(Name = "cess Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

    }
}
