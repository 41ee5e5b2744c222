/*
 * Holds one B2CL invoice with its item list. Unlike B2BInv it has no place of supply, reverse
 * charge or invoice type, because pos is kept on the B2CL_Outward that lists these invoices.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class B2CLInv
    {
        /// <summary>
        /// Only letters, digits, '-' and '/', from 1 to 16 characters.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16.")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid.")]
        public string inum { get; set; }

        /// <summary>
        /// dd-mm-yyyy, with the day checked against the month and leap year. For example,
        /// 31-06-2024 fails, 29-02-2024 passes and 29-02-2100 fails.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Invoice Date is not valid.")]
        public string idt { get; set; }

        /// <summary>
        /// Up to 9999999999999.99. The string form may show at most two decimal places.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }

        /// <summary>
        /// Optional. When set, it must be 15 characters with an uppercase C as the 14th, matched
        /// over the whole value.
        /// </summary>
        [Display(Name = "Ecom Tin")]
        [MinLength(15, ErrorMessage = "Ecom Tin length must be 15.")]
        [MaxLength(15, ErrorMessage = "Ecom Tin length can not exceed 15.")]
        [RegularExpression(@"[0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[C]{1}[0-9a-zA-Z]{1}", ErrorMessage = "Ecom Tin is not valid.")]
        public string etin { get; set; }

        /// <summary>
        /// Only null fails Required, so an empty list passes.
        /// </summary>
        [Required]
        public List<B2CLitem> itms { get; set; }

    }
}
