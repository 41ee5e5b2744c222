/*
 * Wraps the txos lines under one Required flag, which must be a single uppercase D or A; an empty
 * itms list passes Required, while a null one fails.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class TXOS_Data
    {
        [Required]
        [Display(Name = "Flag")]
        [MinLength(1, ErrorMessage = "Flag length must be 1.")]
        [MaxLength(1, ErrorMessage = "Flag length can not exceed 1.")]
        [RegularExpression("^(?-i)(D|A)$", ErrorMessage = "Flag is not valid.It allows only (D/A)'.")]
        public string flag { get; set; }
        [Required]
        [Display(Name = "items")]
        public List<txos> itms { get; set; }
    }
}
