/*
 * Describes one import-of-services invoice: its number, date, value, place of supply, a D or A
 * flag, an optional supply type and a list of ImpItm lines. Unlike the note classes, the flag is
 * Required and limited to D or A, and sply_ty is optional.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class Importsofservices
    {
        /// <summary>
        /// Allows only letters, digits, hyphen and slash, at most 16 characters; a space fails.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Number")]
        [MaxLength(16, ErrorMessage = "Invoice Number length can not exceed 16.")]
        [RegularExpression("^[a-zA-Z0-9-/]+$", ErrorMessage = "Invoice Number is not valid.")]
        public string inum { get; set; }
        [Required]
        [Display(Name = "Supplier Invoice Date")]
        [RegularExpression(@"^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\d\d))$"
          , ErrorMessage = "Invoice Date is not valid.")]
        public string idt { get; set; }
        /// <summary>
        /// Shows at most two decimal places, so 1000.00 and 1000 pass.
        /// </summary>
        [Required]
        [Display(Name = "Supplier Invoice Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Invoice value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Invoice Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }
        /// <summary>
        /// Needs exactly two digits from 01 to 38, or 97 or 99; 39 fails the pattern, and 7 without
        /// a leading zero fails MinLength too.
        /// </summary>
        [Required]
        [Display(Name = "Place of supply.")]
        [MinLength(2, ErrorMessage = "Place of supply length must be 2.")]
        [MaxLength(2, ErrorMessage = "Place of supply POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Place of supply is not valid.")]
        public string pos { get; set; }
        /// <summary>
        /// Required, and must be one uppercase character; a lowercase d fails the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Flag")]
        [MinLength(1, ErrorMessage = "Flag length must be 1.")]
        [MaxLength(1, ErrorMessage = "Flag length can not exceed 1.")]
        [RegularExpression("^(?-i)(D|A)$", ErrorMessage = "Flag is not valid.It allows only (D/A)'.")]
        public string flag { get; set; }

        /// <summary>
        /// A null value passes all three checks, but an empty string fails MinLength. Any other
        /// value must be INTER or INTRA.
        /// </summary>
        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5.")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5.")]
        [RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid." 
            + "It allows only (INTER/INTRA)'.")]
        public string sply_ty { get; set; }
        /// <summary>
        /// Only a null list fails Required; an empty one passes.
        /// </summary>
        [Required]
        [Display(Name = "items")]
        public List<ImpItm> itms { get; set; }       
    }
}
