/*
 * Models one receiver's credit and debit notes: the receiver identifier, an optional name, the
 * note list and error fields, each checked through DataAnnotations attributes. Validating this
 * object checks only its own properties, so each note in nt needs its own validation pass.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class EInvoice_CDNR
    {
        /// <summary>
        /// MinLength and MaxLength together fix ctin at exactly 15 characters, on top of whatever
        /// the pattern allows.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))|([0-9]{2}[0-9|A-Z]{13})$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; } = null;

        [Display(Name = "Receiver Name")]
        public string trdname { get; set; } = null;

        [Required]
        [Display(Name = "Credit/Debit Notes Details")]
        public List<EInvoice_CdnInv> nt { get; set; } = null;

        public string error_cd { get; set; } = null;

        public string error_msg { get; set; } = null;
    }
}
