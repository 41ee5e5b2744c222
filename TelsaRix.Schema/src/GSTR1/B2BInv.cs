/*
 * Holds one invoice of a receiver together with its item list, and declares through data
 * annotations the checks each field must pass. A validator that reads these attributes reports
 * each failure with the given ErrorMessage; the class runs no code of its own. Fields that carry
 * only a Display name (cflag, opd, srctyp, irn, irngendate) accept any string, including null.
 */
namespace TelsaRix.Schema.Models.GSTR1
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class B2BInv
    {
        /// <summary>
        /// Only letters, digits, '-' and '/', at most 16 characters. Required rejects null and
        /// empty strings, so at least one character is needed.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16.")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid.")]
        public string inum { get; set; }

        /// <summary>
        /// The date is dd-mm-yyyy and the day is checked against the month. For example, 30-02-2024
        /// and 31-04-2023 fail. 29-02 passes only in leap years: 29-02-2024 and 29-02-2000 pass,
        /// while 29-02-2023 and 29-02-1900 fail.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Invoice Date is not valid.")]
        public string idt { get; set; }

        /// <summary>
        /// The pattern allows an optional decimal point with one or two fractional digits, so the
        /// value's string form may omit them. For example, 120 and 120.50 match.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }

        /// <summary>
        /// Exactly two characters: 01 to 38, 97 or 99. The length attributes agree with the
        /// pattern, so 7 fails and 07 passes.
        /// </summary>
        [Required]
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// Case-sensitive: only Y or N, so y fails.
        /// </summary>
        [Required]
        [Display(Name = "Reverse Charge")]
        [RegularExpression("^^(?-i)(Y|N)$", ErrorMessage = "Reverse Charge is not valid.It allows only (Y/N).")]
        public string rchrg { get; set; }

        /// <summary>
        /// Optional, so null passes all three checks. A value that is set must have 15 characters
        /// with an uppercase C as the 14th. RegularExpressionAttribute requires its match to cover
        /// the whole value, so this unanchored pattern still has to match all of it.
        /// </summary>
        [Display(Name = "Ecom Tin")]
        [MinLength(15, ErrorMessage = "Ecom Tin length must be 15.")]
        [MaxLength(15, ErrorMessage = "Ecom Tin length can not exceed 15.")]
        [RegularExpression(@"[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[C]{1}[0-9a-zA-Z]{1}", ErrorMessage = "Ecom Tin is not valid.")]
        public string etin { get; set; }

        /// <summary>
        /// One of R, DE, SEWP, SEWOP or CBW, case-sensitive. The limit of 5 is the length of SEWOP.
        /// </summary>
        [Required]
        [Display(Name = "Invoice type")]
        [MaxLength(5, ErrorMessage = "Invoice type length can not exceed 5.")]
        [RegularExpression("^(?-i)(R|DE|SEWP|SEWOP|CBW)$", ErrorMessage = "Invoice type is not valid.It allows only (R/DE/SEWP/SEWOP/CBW).")]
        public string inv_typ { get; set; }

        [Display(Name = "Counter Party Flag")]
        public string cflag { get; set; }

        [Display(Name = "Original Period")]
        public string opd { get; set; }

        [Display(Name = "Source Type of IRN")]
        public string srctyp { get; set; }

        [Display(Name = "IRN number")]
        public string irn { get; set; }
        [Display(Name = "IRN generation Date")]
        public string irngendate { get; set; }

        /// <summary>
        /// Required rejects only null, so an empty list passes, and the attribute does not check
        /// the items themselves.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<B2Bitem> itms { get; set; }
    }
}
