/*
 * Holds one GSTR2A item's taxable value, four tax amounts and rate. Each is marked only Required.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR2A
{
    public class ItmDet
    {
        /// <summary>
        /// Required cannot fail on a decimal, so any value passes validation, including negatives
        /// or values with more than two decimals.
        /// </summary>
        [Required, Display(Name = "Taxable value of Goods or Service as per invoice")]
        public decimal txval { get; set; }

        [Required, Display(Name = "IGST Amount as per invoice")]
        public decimal iamt { get; set; }

        [Required, Display(Name = "CGST Amount as per invoice")]
        public decimal camt { get; set; }
        [Required, Display(Name = "SGST Amount as per invoice")]
        public decimal samt { get; set; }

        [Required, Display(Name = "CESS Amount as per invoice")]
        public decimal csamt { get; set; }

        [Required, Display(Name = "Tax Rate")]
        public decimal rt { get; set; }
    }
}
