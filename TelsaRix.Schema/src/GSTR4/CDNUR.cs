/*
 * Describes one credit or debit note raised against an unregistered supplier's invoice. Each
 * string field is matched case-sensitively against a fixed pattern, and the figures sit in a list
 * of CDNURItm lines, each holding a CDNURItmDet. Unlike CdnInv it has a typ field limited to IMPS
 * or B2BUR and no reverse-charge field.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class CDNUR
    {
        /// <summary>
        /// Allows only letters, digits, hyphen and slash, up to 16 characters, so INV/7-A passes
        /// while a space or an underscore fails.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid")]
        public string inum { get; set; }
        /// <summary>
        /// Two-digit day 01–31, month 01–12 and year 1900–2099 joined by hyphens; the day is not
        /// checked against the month, so day 31 with month 02 matches.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\d\d))$"
          , ErrorMessage = "Invoice Date is not valid")]
        public string idt { get; set; }
        /// <summary>
        /// The string form may have one or two decimal places, so a value parsed as 250 passes as
        /// does 250.00.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid." + "Valid decimal number with maximum 2 decimal places")]
        public decimal val { get; set; }
        [Required]
        [Display(Name = "Credit/Debit Note Number")]
        [MaxLength(16, ErrorMessage = "Credit/Debit/Refund Number length can not exceed 16")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Credit/Debit Note Number is not valid")]
        public string nt_num { get; set; }
        [Required]
        [Display(Name = "Credit/Debit Note Date")]
        [RegularExpression(@"^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\d\d))$"
       , ErrorMessage = "Credit/Debit Note Date is not valid")]
        public string nt_dt { get; set; }
        /// <summary>
        /// (?-i) keeps the match case-sensitive, so only uppercase C or D passes and c fails.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit Note Type")]
        [RegularExpression("^(?-i)(C|D)$", ErrorMessage = "Credit/Debit Note Type is not valid.It allows only (C/D)")]
        public string ntty { get; set; }
        [Required]
        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5.")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5.")]
        [RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid." 
            + "It allows only (INTER/INTRA)")]
        public string sply_ty { get; set; }
        /// <summary>
        /// MaxLength 5 admits both the four-letter IMPS and the five-letter B2BUR, and there is no
        /// MinLength here.
        /// </summary>
        [Required]
        [Display(Name = "CDNUR Supply Type of invoice")]
        [MaxLength(5, ErrorMessage = "CDNUR Supply Type of invoice length can not exceed 5.")]
        [RegularExpression("^(?-i)(IMPS|B2BUR)$", ErrorMessage = "CDNUR Supply Type of invoice is not valid." 
            + "It allows only (IMPS/B2BUR)")]
        public string typ { get; set; }
        /// <summary>
        /// Not Required, and the pattern passes null or an empty string, so only a value that is
        /// present must be N, M, A or R.
        /// </summary>
        [Display(Name = "tax payer action")]
        [RegularExpression("^(?-i)(N|M|A|R)$", ErrorMessage = "Flag is not valid." + "It allows only (N/M/A/R)")]
        public string flag { get; set; }

        /// <summary>
        /// Required fails only for null; an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "items")]
        public List<CDNURItm> itms { get; set; }      
    }
}
