/*
 * Holds one advance-tax row for a GSTR1 AT_Outward entry: a rate plus the advance and four tax
 * amounts. Each value carries its own Required, Range and two-decimal pattern check, and no
 * attribute compares one field with another.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class ATmDet
    {
        /// <summary>
        /// Rate runs from 0 to 999.99. The pattern tests the value's text and allows at most two
        /// decimals: 18, 18.5 and 18.50 match, 18.505 does not.
        /// </summary>
        [Required, Display(Name = "Rate"), Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// The range is inclusive at both ends: 99999999999.99 passes and 100000000000 fails. The
        /// bounds are double literals, so the value is converted to double before it is compared.
        /// </summary>
        [Required, Display(Name = "Amount of Advance received"), Range(0, 99999999999.99, ErrorMessage = "Amount of Advance received must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of Advance received is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal ad_amt { get; set; }

        /// <summary>
        /// The pattern tests the decimal's text, which keeps its scale. A value held as 10.500 has
        /// the text 10.500, which fails even though it equals 10.5.
        /// </summary>
        [Required, Display(Name = "IGST Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        /// <summary>
        /// Required cannot fail on a non-nullable decimal. A value absent from the JSON stays 0,
        /// and 0 passes both the range and the pattern.
        /// </summary>
        [Required, Display(Name = "CGST Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "CGST Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        /// <summary>
        /// The pattern has no minus sign and the range starts at 0, so a negative amount is
        /// rejected twice, with two messages.
        /// </summary>
        [Required, Display(Name = "SGST Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "SGST Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required, Display(Name = "cess Amount as per invoice"), Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99"), RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

    }
}
