/*
 * Describes an upload of invoices grouped by counterparty, plus a flattened row form. B2B groups
 * B2bInv invoices under one counterparty identifier; each invoice lists Itm entries, and each Itm
 * wraps one ItmDet with a rate, a taxable value and tax amounts. All checks are Required, length,
 * range and pattern attributes, so nothing is enforced until a DataAnnotations validator is run
 * over an object. B2BG4Js merges counterparty, invoice and item fields into one record without
 * validation, with amounts as doubles and an extra chksum and VType.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class ItmDet
    {
        /// <summary>
        /// An unset rate stays 0 and passes, since Required cannot fail on a decimal; 28 and 0.25
        /// pass, while 5.125 fails the two-place pattern.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places")]

        public decimal rt { get; set; }
        /// <summary>
        /// The taxable value and the tax amounts below share one rule: from zero up to
        /// 9999999999999.99, no sign, and one or two decimals if there are any.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value of Goods or Service as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "IGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]

        public decimal iamt { get; set; }
        [Required]

        [Display(Name = "CGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal camt { get; set; }
        [Required]

        [Display(Name = "SGST Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal samt { get; set; }
        [Required]

        [Display(Name = "Cess Amount as per invoice")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places")]
        public decimal csamt { get; set; }
    }
    public class Itm
    {
        /// <summary>
        /// Required has no effect on an int, so a serial number that is never set stays 0 and still
        /// passes.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }
        /// <summary>
        /// Only a null itm_det fails this check.
        /// </summary>
        [Required]
        [Display(Name = "item Details")]
        public ItmDet itm_det { get; set; }

    }
    /// <summary>
    /// One invoice under a counterparty. Its flag has no Required, so a null or empty flag passes;
    /// only a value that is present must be exactly one of N, M, A or R in upper case.
    /// </summary>
    public class B2bInv
    {
        //Add----N
        //M---Modify
       // R- Reject
       // A- Accept
       
        [Display(Name = "tax payer action")]
        [RegularExpression(@"^(?-i)(N|M|A|R)$", ErrorMessage = "Flag is not valid.It allows only (N/M/A/R)")]
        public string flag { get; set; }
        /// <summary>
        /// At most 16 characters, limited to letters, digits and the punctuation the pattern lists;
        /// spaces fail.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid")]
        public string inum { get; set; }
        /// <summary>
        /// A text date as dd-mm-yyyy with years 1900 to 2099: "05-11-2018" passes, while
        /// "2018-11-05" and "5-11-2018" fail. Day and month ranges are checked separately, so
        /// "31-02-2019" still passes.
        /// </summary>
        [Required]

        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\d\d))$", ErrorMessage = "Invoice Date is not valid")]
        public string idt { get; set; }
        [Required]

        [Display(Name = "Supplier Invoice Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places")]

        public decimal val { get; set; }
        /// <summary>
        /// The same two-character code rule as elsewhere: only 01 to 38, 97 or 99.
        /// </summary>
        [Required]

        [Display(Name = "Place of supply")]
        [MinLength(2, ErrorMessage = "Place of supply length must be 2")]
        [MaxLength(2, ErrorMessage = "Place of supply POS length can not exceed 2")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Place of supply is not valid")]
        public string pos { get; set; }
        /// <summary>
        /// Only an upper-case Y or N matches.
        /// </summary>
        [Required]

        [Display(Name = "Reverse Charge")]
        [RegularExpression(@"^^(?-i)(Y|N)$", ErrorMessage = "Reverse Charge is not valid.It allows only (Y/N)")]
        public string rchrg { get; set; }
        /// <summary>
        /// Upper-case R, DE, SEWP or SEWOP; the five-character cap fits the longest choice.
        /// </summary>
        [Required]

        [Display(Name = "Invoice type")]
        [MaxLength(5, ErrorMessage = "Invoice type length can not exceed 5")]
        [RegularExpression(@"^(?-i)(R|DE|SEWP|SEWOP)$", ErrorMessage = "Invoice Value is not valid.It allows only (R/DE/SEWP/SEWOP)")]
        public string inv_typ { get; set; }
        [Required]

        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5.")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5.")]
        [RegularExpression(@"^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid.It allows only (INTER/INTRA)")]
        public string sply_ty { get; set; }
        [Required]

        [Display(Name = "items")]
        public List<Itm> itms { get; set; }
    }
    public class B2B
    {
        /// <summary>
        /// The attribute requires the match to cover the whole value, so this unanchored pattern
        /// still acts as a full check. It allows two 15-character shapes: one mixes digits and
        /// letters in fixed positions; the other is four digits, three upper-case letters, five
        /// digits, U or O, then N and one more letter or digit.
        /// </summary>
        [Required]

        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15")]
        [RegularExpression(@"([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1}|[0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1})", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid")]
        public string ctin { get; set; }
        /// <summary>
        /// Optional text with no checks.
        /// </summary>
        [Display(Name = "cfs")]
        public string cfs { get; set; }
        /// <summary>
        /// Only a null list fails; an empty one passes.
        /// </summary>
        [Required]
        [Display(Name = "Invoice Details")]
        public List<B2bInv> inv { get; set; }
    }
    /// <summary>
    /// A row without validation that joins the B2B, B2bInv, Itm and ItmDet fields, keeping the
    /// item's num and holding amounts as doubles.
    /// </summary>
    public class B2BG4Js
    {
        public int VType { get; set; }
        public string ctin { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public double val { get; set; }
        public string pos { get; set; }
        public string sply_ty { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        public int num { get; set; }
        public double rt { get; set; }
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
