/*
 * Pairs a serial number with one B2CL item's rate and amounts.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class B2CLitem
    {

        /// <summary>
        /// Required never fails on an int, so 0 passes.
        /// </summary>
        [Required]
        [Display(Name = "Serial no")]
        public int num { get; set; }

        [Required]
        [Display(Name = "Item Details")]
        public B2CLItmDet itm_det { get; set; }
    }
}
