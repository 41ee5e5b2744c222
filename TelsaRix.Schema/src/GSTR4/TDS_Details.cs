/*
 * Defines a validated TDS row and a plain mirror with the same six members and no attributes.
 */
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.GSTR4
{
    public class TDS_Details
    {
        /// <summary>
        /// Letters and digits only, at most 64; Required rejects null or empty.
        /// </summary>
        [Required]
        [Display(Name = "Invoice Check sum value")]
        [RegularExpression("^[a-zA-Z0-9]+$")]
        [MaxLength(64)]
        public string chksum { get; set; }
        /// <summary>
        /// flag and ctin have Required alone, so any non-empty text passes.
        /// </summary>
        [Required]
        [Display(Name = "flag for accepting or rejecting a invoice")]
        public string flag { get; set; }
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN, Govt Bodies")]
        public string ctin { get; set; }
        /// <summary>
        /// Required has no effect on decimals, which default to 0.
        /// </summary>
        [Required]
        [Display(Name = "Gross Value")]
        public decimal grs_val { get; set; }
        [Required]
        [Display(Name = "CGST Amount as per invoice")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount as per invoice")]
        public decimal samt { get; set; }
    }
    public class TDSDetailsG4Js
    {
        public string flag { get; set; }
        public string chksum { get; set; }
        public string ctin { get; set; }
        public decimal grs_val { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
    }
}
