/*
 * Pairs a serial number with an item detail. ItmDet here resolves to the GSTR2A class in the same
 * namespace.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR2A
{
    public class Itm
    {
        [Required, Display(Name = "Serial no")]
        public int num { get; set; }

        [Required, Display(Name = "item Details")]
        public ItmDet itm_det { get; set; }
    }
}
