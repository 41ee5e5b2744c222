/*
 * Pairs a serial number with one GSTR1 ItmDet. Required on the int num can never fail.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class B2Bitem
    {
        [Required, Display(Name = "Serial no")]
        public int num { get; set; }

        [Required, Display(Name = "Item Details")]
        public ItmDet itm_det { get; set; }
    }
}
