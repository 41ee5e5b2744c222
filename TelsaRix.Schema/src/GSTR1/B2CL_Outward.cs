/*
 * Groups B2CL invoices under one place of supply. Apart from the invoice list, pos is the only
 * validated field; error_cd and error_msg carry no attributes.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class B2CL_Outward
    {
        /// <summary>
        /// Two characters: 01 to 38, 97 or 99. A single digit such as 5 fails.
        /// </summary>
        [Required]
        [Display(Name = "Maintained in GST System common database POS as provided in law / actual provision of service.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }
        [Required]
        [Display(Name = "Invoice Details")]
        public List<B2CLInv> inv { get; set; }
        public string error_cd { get; set; }
        public string error_msg { get; set; }
    }
}
