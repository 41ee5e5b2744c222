/*
 * Groups the B2B invoices of one receiver, identified by ctin, and validates them with data
 * annotations. error_cd and error_msg carry no attributes.
 */
namespace TelsaRix.Schema.Models.GSTR1
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class B2B_Outward
    {
        /// <summary>
        /// Exactly 15 characters that match one of three alternative layouts, each 15 long.
        /// RegularExpressionAttribute requires the match to span the whole value.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))|([0-9]{2}[0-9|A-Z]{13})$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        /// <summary>
        /// Null fails, but an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "Invoice Details")]
        public List<B2BInv> inv { get; set; }

        [Display(Name = "GSTR2 filing status of counter party")]
        public string cfs { get; set; }
        public string error_cd { get; set; }
        public string error_msg { get; set; }
    }
}
