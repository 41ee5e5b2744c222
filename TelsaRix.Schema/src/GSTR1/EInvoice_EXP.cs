/*
 * Holds e-invoice export data in three levels: EInvoice_EXP carries a payment-type code and a list
 * of EInvoice_ExpInv invoices, and each invoice carries a list of EInvoice_ExpItmDet tax lines.
 * Every rule is a data-annotation attribute, so nothing is checked until a validator reads them.
 * Decimals are matched by regex in their text form. A null string passes every regex and length
 * check, and only Required rejects it.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    /// <summary>
    /// Uses the same limits as the unregistered-note item: rate up to 999.99 and amounts up to
    /// 99999999999.99.
    /// </summary>
    public class EInvoice_ExpItmDet
    {
        /// <summary>
        /// Range compares the value as a number, while the regex sees its text in the current
        /// culture. So 18m and 18.5m pass, but 18.125m fails the regex though it lies within range.
        /// So does 18.500m, because a decimal keeps its trailing zeros when rendered.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; } = 0;

        /// <summary>
        /// With 99999999999.99 as the top, a taxable value of 100000000000 fails Range even though
        /// its text passes the regex.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Taxable value must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; } = 0;

        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "IGST Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; } = 0;

        [Required]
        [Display(Name = "cess Amount as per invoice")]
        [Range(0, 99999999999.99, ErrorMessage = "Cess Amount must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; } = 0;
    }

    /// <summary>
    /// An export invoice carrying e-invoice metadata. The shipping bill fields are optional,
    /// because null or empty values skip every attribute.
    /// </summary>
    public class EInvoice_ExpInv
    {
        /// <summary>
        /// The number may mix letters, digits, hyphens and slashes, up to 16 characters, so
        /// INV/24-001 passes and INV 001 fails on its space.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Supplier Invoice Number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Supplier Invoice Number is not valid.")]
        public string inum { get; set; } = null;

        /// <summary>
        /// The regex checks the calendar as well as the format: 29-02-2023 fails because 23 is not
        /// a leap-year ending, and 31-04-2024 fails because April is not among the 31-day months.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Export Invoice Date is not valid.")]
        public string idt { get; set; } = null;

        /// <summary>
        /// Allows up to 9999999999999.99, a higher ceiling than an item's taxable value, under the
        /// same two-decimal text rule.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; } = 0;

        /// <summary>
        /// When a port code is given, it must be 1 to 6 alphanumeric characters.
        /// </summary>
        [Display(Name = "Port Code")]
        [MinLength(1, ErrorMessage = "Port Code length must be 1.")]
        [MaxLength(6, ErrorMessage = "Port Code length can not exceed 6.")]
        [RegularExpression(@"^[a-zA-Z0-9]+$", ErrorMessage = "Port Code is not valid.")]
        public string sbpcode { get; set; } = null;

        /// <summary>
        /// The second branch of the alternation lets a blank or whitespace-only value match.
        /// </summary>
        [Display(Name = "Shipping Bill No. or Bill of Export No.")]
        [MaxLength(7, ErrorMessage = "Shipping/Export Bill No length must be between 3 to 7.")]
        [RegularExpression(@"^[0-9]{3,7}|(^\s*$)$", ErrorMessage = "Shipping/Export Bill No is not valid.")]
        public string sbnum { get; set; } = null;

        /// <summary>
        /// Uses the same dd-mm-yyyy leap-year rule as the invoice date.
        /// </summary>
        [Display(Name = "Shipping Bill Date. or Bill of Export Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Shipping/Export Bill Date is not valid.")]
        public string sbdt { get; set; } = null;

        /// <summary>
        /// The IRN and status fields down to errorMsg carry no attributes, so any text, including
        /// null or empty, is accepted.
        /// </summary>
        [Display(Name = "Source Type of IRN")]
        public string srctyp { get; set; } = null;

        [Display(Name = "IRN number")]
        public string irn { get; set; } = null;

        [Display(Name = "IRN generation Date")]
        public string irngendate { get; set; } = null;

        [Display(Name = "E-Invoice Status")]
        public string einvstatus { get; set; } = null;

        [Display(Name = "Auto Draft status")]
        public string autodft { get; set; } = null;

        [Display(Name = "Auto Drafted Date")]
        public string autodftdt { get; set; } = null;

        [Display(Name = "Error Code")]
        public string errorCd { get; set; } = null;

        [Display(Name = "Error Message")]
        public string errorMsg { get; set; } = null;

        /// <summary>
        /// Required rejects a null list but accepts an empty one.
        /// </summary>
        [Required]
        [Display(Name = "Item Details")]
        public List<EInvoice_ExpItmDet> itms { get; set; } = null;

    }

    /// <summary>
    /// Groups export invoices by payment type. Only the exact upper-case codes WPAY and WOPAY
    /// match.
    /// </summary>
    public class EInvoice_EXP
    {
        /// <summary>
        /// Required rejects null, empty or whitespace-only values, and (?-i) keeps the match
        /// case-sensitive, so wpay fails; both codes fit within the five-character MaxLength.
        /// </summary>
        [Required]
        [Display(Name = "Supplies exported types i.e WithPay,WithoutPay")]
        [MaxLength(5, ErrorMessage = "Supplies exported types length can not exceed 5.")]
        [RegularExpression(@"^(?-i)(WOPAY|WPAY)$", ErrorMessage = "Supplies exported types is not valid.It allows only (WOPAY/WPAY).")]
        public string exp_typ { get; set; } = null;

        /// <summary>
        /// Required checks only that the list exists, so an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "Invoice Details")]
        public List<EInvoice_ExpInv> inv { get; set; } = null;

        /// <summary>
        /// The two error fields carry no attributes and take any value, null included.
        /// </summary>
        public string error_cd { get; set; } = null;

        public string error_msg { get; set; } = null;
    }
}
