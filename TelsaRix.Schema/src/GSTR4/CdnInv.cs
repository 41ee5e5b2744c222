/*
 * Describes one credit or debit note issued against an invoice: the note's number, date and type,
 * the invoice's number, date and value, the supply type, an optional reverse-charge marker and an
 * optional action flag. Its figures sit in a list of CDNItm lines, each holding a CDNItmDet. Every
 * string field is matched case-sensitively against a fixed pattern.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;


namespace TelsaRix.Schema.Models.GSTR4
{
    public class CdnInv
    {
        /// <summary>
        /// Optional: null or an empty string passes. Any other value must be a single uppercase N,
        /// M, A or R.
        /// </summary>
        [Display(Name = "tax payer action")]
        [RegularExpression("^(?-i)(N|M|A|R)$", ErrorMessage = "Flag is not valid." + "It allows only (N/M/A/R)")]
        public string flag { get; set; }
        /// <summary>
        /// Allows up to 16 letters, digits, hyphens or slashes; a 17-character value fails
        /// MaxLength even when it matches the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid")]
        public string inum { get; set; }
        /// <summary>
        /// Form is dd-mm-yyyy with a year from 1900 to 2099; there is no check of month length or
        /// leap years.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\d\d))$"
          , ErrorMessage = "Invoice Date is not valid")]
      
        public string idt { get; set; }        
        /// <summary>
        /// The pattern runs against the decimal's string form, whose fraction is optional. For
        /// example, 1500.00 and 1500 with no scale both pass. Negative values fail both the range
        /// and the pattern.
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
        [Required]
        [Display(Name = "Credit/Debit Note Type")]
        [RegularExpression("^(?-i)(C|D)$", ErrorMessage = "Credit/Debit Note Type is not valid.It allows only (C/D)")]
        public string ntty { get; set; }
        /// <summary>
        /// Optional; when present, only uppercase Y or N matches, so a lowercase y fails.
        /// </summary>
        [Display(Name = "Reverse Charge")]
        [RegularExpression("^^(?-i)(Y|N)$", ErrorMessage = "Reverse Charge is not valid.It allows only (Y/N)")]
        public string rchrg { get;set; }

        /// <summary>
        /// MinLength and MaxLength of 5 equal the length of both INTER and INTRA, so only the
        /// pattern tells them apart.
        /// </summary>
        [Required]
        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5")]
        [RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid." 
            + "It allows only (INTER/INTRA)")]
        public string sply_ty { get; set; }

        /// <summary>
        /// An empty list satisfies Required; only null fails.
        /// </summary>
        [Required]
        [Display(Name = "items")]
        public List<CDNItm> itms { get; set; }    
    }
}
