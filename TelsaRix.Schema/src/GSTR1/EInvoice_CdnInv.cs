/*
 * Models one credit, debit or refund note inside a receiver's note list: its header fields, its
 * e-invoice reference strings and its items, each checked by DataAnnotations attributes. Unlike
 * EInvoice_CDNUR, the pattern on val makes the decimal part optional, so a whole number such as
 * 500 passes. Here pos, rchrg and inv_typ are required.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class EInvoice_CdnInv
    {
        [Required]
        [Display(Name = "Credit/Debit/Refund Type")]
        [RegularExpression(@"^(?-i)(C|D|R)$", ErrorMessage = "Credit/Debit/Refund Type is not valid.It allows only (C/D/R)'.")]
        public string ntty { get; set; } = null;

        [Required]
        [Display(Name = "Credit/Debit/Refund Number")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Credit/Debit/Refund Number is not valid.")]
        public string nt_num { get; set; } = null;

        /// <summary>
        /// Uses the same dd-mm-yyyy pattern as EInvoice_CDNUR.nt_dt: "29-02-2024" passes, while
        /// "29-02-2023" and "30-02-2024" fail.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit/Refund Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Credit/Debit/Refund Date is not valid.")]
        public string nt_dt { get; set; } = null;

        /// <summary>
        /// The amount is checked against the regex in its string form, so a value such as 1250.50
        /// must render with no more than two decimal places to pass.
        /// </summary>
        [Required]
        [Display(Name = "Total Note Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Note Value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Note Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; } = 0;

        /// <summary>
        /// Required rejects null or empty here. The pattern allows 01–38, 96 and 97, so 99, which
        /// EInvoice_CDNUR accepts, fails.
        /// </summary>
        [Required]
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|96|97)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; } = null;

        /// <summary>
        /// Only an uppercase Y or N matches; "y" fails because matching is case-sensitive.
        /// </summary>
        [Required]
        [Display(Name = "Reverse Charge")]
        [RegularExpression(@"^^(?-i)(Y|N)$", ErrorMessage = "Reverse Charge is not valid.It allows only (Y/N).")]
        public string rchrg { get; set; } = null;

        /// <summary>
        /// The longest allowed code, SEWOP, has five characters, so MaxLength never rejects a value
        /// that the pattern accepts.
        /// </summary>
        [Required]
        [Display(Name = "Invoice type")]
        [MaxLength(5, ErrorMessage = "Invoice type length can not exceed 5.")]
        [RegularExpression(@"^(?-i)(R|DE|SEWP|SEWOP|CBW)$", ErrorMessage = "Invoice type is not valid.It allows only (R/DE/SEWP/SEWOP/CBW).")]
        public string inv_typ { get; set; } = null;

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
        /// Required rejects only a null list, so an empty list passes, and the items are not
        /// validated along with this object.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<EInvoice_CDNR_ItmDet> itms { get; set; } = null;

    }
}
