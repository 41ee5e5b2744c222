/*
 * Holds one B2CS summary row as a flat record with no nested list. It carries supply type, type,
 * place of supply, an optional e-commerce TIN, the rate and the tax amounts, plus error_cd and
 * error_msg, which have no checks. Unlike the item detail classes, the taxable value and each tax
 * amount here may be negative, while the rate stays between 0 and 999.99.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class B2CS_Outward
    {
        /// <summary>
        /// Only INTER or INTRA, case-sensitive. The limit of 5 is the length of both.
        /// </summary>
        [Required]
        [Display(Name = "Supply Type of B2cs")]
        [MaxLength(5, ErrorMessage = "Supply Type of B2cs can not exceed 5.")]
        [RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of B2cs is not valid.It allows only (INTER/INTRA)'.")]
        public string sply_ty { get; set; }

        /// <summary>
        /// Range starts at int.MinValue, which is -2147483648, and the pattern accepts '-', so
        /// negative values pass. For example, -1500.50 matches both checks, while -3000000000 fails
        /// Range.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(int.MinValue, 99999999999.99, ErrorMessage = "Taxable value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// Only E or OE, case-sensitive. The limit of 2 is the length of OE.
        /// </summary>
        [Required]
        [Display(Name = "Type of B2cs")]
        [MaxLength(2, ErrorMessage = "Type of B2cs can not exceed 2.")]
        [RegularExpression("^(?-i)(E|OE)$", ErrorMessage = "Type of B2cs is not valid.It allows only (E/OE)'.")]
        public string typ { get; set; }

        /// <summary>
        /// Optional. When set, it must be 15 characters with an uppercase C as the 14th.
        /// </summary>
        [Display(Name = "Ecom Tin")]
        [MinLength(15, ErrorMessage = "Ecom Tin length must be 15.")]
        [MaxLength(15, ErrorMessage = "Ecom Tin length can not exceed 15.")]
        [RegularExpression(@"[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[C]{1}[0-9a-zA-Z]{1}", ErrorMessage = "Ecom Tin is not valid.")]
        public string etin { get; set; }

        /// <summary>
        /// Two characters: 01 to 38, 97 or 99.
        /// </summary>
        [Required]
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// Unlike the amounts, the rate keeps a lower bound of 0 and an unsigned pattern, so -5
        /// fails.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// Same signed rule as txval: from -2147483648 up to 99999999999.99, with at most two
        /// decimal places.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(int.MinValue, 99999999999.99, ErrorMessage = "IGST Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        
        /// <summary>
        /// CGST follows the same signed rule, so -250.75 passes.
        /// </summary>
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(int.MinValue, 99999999999.99, ErrorMessage = "CGST Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        /// <summary>
        /// SGST follows the same signed rule as CGST.
        /// </summary>
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(int.MinValue, 99999999999.99, ErrorMessage = "SGST Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        /// <summary>
        /// Cess also accepts negative values down to -2147483648.
        /// </summary>
        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(int.MinValue, 99999999999.99, ErrorMessage = "Cess Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
        public string error_cd { get; set; }
        public string error_msg { get; set; }
    }
}
