/*
 * Models the HSN-wise summary of outward supplies in a GSTR1 return. HSN_Summary holds a list of
 * HSNdetails rows plus error code and message strings. Data annotations on each row check code
 * length, unit text, amount ranges and decimal places. HSNsummaryJs is a separate flat shape of
 * the same row, with a string num, a flag field and no validation attributes. Nothing here
 * converts between the two shapes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class HSNdetails
    {
        /// <summary>
        /// num is a non-nullable int, so Required can never fail on it; an unset value just reads
        /// as 0.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }

        /// <summary>
        /// MinLength, MaxLength and the pattern all require 2 to 8 characters, and the pattern also
        /// limits them to digits: "1001" passes, while "10A1" and "1" fail.
        /// </summary>
        [Required]
        [Display(Name = "HSN or SAC of Goods or Services as per Invoice line items")]
        [MinLength(2, ErrorMessage = "HSN or SAC length must be 2.")]
        [MaxLength(8, ErrorMessage = "HSN or SAC length can not exceed 8.")]
        [RegularExpression(@"^[0-9]{2,8}$", ErrorMessage = "HSN or SAC is not valid.")]
        public string hsn_sc { get; set; }

        /// <summary>
        /// desc is optional; null passes, and any text of up to 30 characters is accepted.
        /// </summary>
        [Display(Name = "Description of goods sold")]
        [MaxLength(30, ErrorMessage = "Description of goods length can not exceed 30.")]
        public string desc { get; set; }

        /// <summary>
        /// uqc must be 1 to 30 letters or digits. A space or hyphen, as in "KG-1", fails the
        /// pattern, which has no custom error message.
        /// </summary>
        [Required]
        [Display(Name = "UQC (Unit of Measure) of goods sold")]
        [MinLength(1, ErrorMessage = "UQC length must be 1.")]
        [MaxLength(30, ErrorMessage = "UQC length can not exceed 30.")]
        [RegularExpression("^[a-zA-Z0-9]+$")]
        public string uqc { get; set; }

        /// <summary>
        /// The Range lower bound is int.MinValue, so negative quantities pass. The pattern lets
        /// hyphens appear anywhere among the integer digits: "-12.50" passes, and "12.505" fails
        /// because it has three decimals.
        /// </summary>
        [Required]
        [Display(Name = "Quantity of goods sold")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "Quantity of goods must be between 0 to 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Quantity of goods is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal qty { get; set; }
        /// <summary>
        /// The rate is the only amount here with a lower bound of 0, and its pattern has no minus
        /// sign, so a negative rate fails both checks. 999.99 is the highest rate that passes.
        /// </summary>
        [Display(Name = "Rate")]
        [Range(0.00, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }

        /// <summary>
        /// val is not Required, but as a non-nullable decimal it always has a value. A default of 0
        /// becomes "0", which matches the pattern and lies in range.
        /// </summary>
        [Display(Name = "Supplier Invoice Value")]
        [Range(-2147483648, 9999999999999.99, ErrorMessage = "Invoice Value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }

        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "Taxable value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        /// <summary>
        /// The IGST, CGST, SGST and cess amounts share the taxable value's rule: from int.MinValue
        /// up to 99999999999.99, with at most two decimals and hyphens allowed among the digits.
        /// </summary>
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "IGST Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "CGST Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "SGST Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "Cess Amount value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    public class HSN_Summary
    {
        /// <summary>
        /// Required rejects only a null list; an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "HSN summary of outward supplies")]
        public List<HSNdetails> data { get; set; }
        /// <summary>
        /// error_cd and error_msg carry no attributes and stay null unless set.
        /// </summary>
        public  string error_cd { get; set; }
        public string error_msg { get; set; }
    }

    public partial class HSNsummaryJs
    {
        /// <summary>
        /// flag and num are strings here, unlike the int num of HSNdetails, and no field has
        /// validation attributes, so any text passes.
        /// </summary>
        public string flag { get; set; }
        public string num { get; set; }
        public string hsn_sc { get; set; }
        public string desc { get; set; }
        public string uqc { get; set; }
        public decimal rt { get; set; }
        public decimal qty { get; set; }
        public decimal val { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }

}
