/*
 * Pairs a serial number with one note item's rate and amounts, and requires both.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class CDNR_ItmDet
    {

        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }

        /// <summary>
        /// Only null fails this check.
        /// </summary>
        [Required]
        [Display(Name = "Item Details")]
        public CDNRItmDet itm_det { get; set; }
    }
}
