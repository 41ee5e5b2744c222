/*
 * Holds one credit, debit or refund note with its items, validated by data annotations. It mirrors
 * the invoice fields of B2BInv under note names. However, its place-of-supply list differs, and
 * the note number has no length limit.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class CdnInv
    {
        /// <summary>
        /// A single uppercase letter: C, D or R. Lowercase c fails.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit/Refund Type")]
        [RegularExpression("^(?-i)(C|D|R)$", ErrorMessage = "Credit/Debit/Refund Type is not valid.It allows only (C/D/R)'.")]
        public string ntty { get; set; }//Credit/Debit/Refund Type
        /// <summary>
        /// Letters, digits, '-' and '/', with no MaxLength, unlike inum in B2BInv.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit/Refund Number")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Credit/Debit/Refund Number is not valid.")]
        public string nt_num { get; set; }// Credit/Debit/Refund Number

        /// <summary>
        /// dd-mm-yyyy with per-month day limits and leap years. For example, 29-02-2024 passes,
        /// while 29-02-2023 and 31-09-2024 fail.
        /// </summary>
        [Required]
        [Display(Name = "Credit/Debit/Refund Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Credit/Debit/Refund Date is not valid.")]
        public string nt_dt { get; set; }// Credit/Debit/Refund Date

        /// <summary>
        /// Note value from 0 to 9999999999999.99, written with at most two decimal places.
        /// </summary>
        [Required]
        [Display(Name = "Total Note Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Note Value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Note Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }//Total Note Value

        /// <summary>
        /// Accepts 01 to 38, 96 and 97, whereas the invoice classes accept 97 and 99, so 99 fails
        /// here.
        /// </summary>
        [Required]
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|96|97)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }//POS

        /// <summary>
        /// Only uppercase Y or N.
        /// </summary>
        [Required]
        [Display(Name = "Reverse Charge")]
        [RegularExpression("^^(?-i)(Y|N)$", ErrorMessage = "Reverse Charge is not valid.It allows only (Y/N).")]
        public string rchrg { get; set; }//Reverse Charge

        /// <summary>
        /// R, DE, SEWP, SEWOP or CBW, case-sensitive. The limit of 5 fits SEWOP.
        /// </summary>
        [Required]
        [Display(Name = "Invoice type")]
        [MaxLength(5, ErrorMessage = "Invoice type length can not exceed 5.")]
        [RegularExpression("^(?-i)(R|DE|SEWP|SEWOP|CBW)$", ErrorMessage = "Invoice type is not valid.It allows only (R/DE/SEWP/SEWOP/CBW).")]
        public string inv_typ { get; set; }//Invoice type

        /// <summary>
        /// srctyp, irn and irngendate carry only Display names, so any string or null passes.
        /// </summary>
        [Display(Name = "Source Type of IRN")]
        public string srctyp { get; set; }

        [Display(Name = "IRN number")]
        public string irn { get; set; }
        [Display(Name = "IRN generation Date")]
        public string irngendate { get; set; }

        /// <summary>
        /// Null fails, but an empty list passes, and this attribute does not check the items' own
        /// attributes.
        /// </summary>
        [Required]
        [Display(Name = "Items")]
        public List<CDNR_ItmDet> itms { get; set; }

    }
}
