/*
 * Defines a GSTR2A credit/debit note record for one counterparty, with its note list. It also
 * defines an item type that pairs a serial number with a detail of six amounts, all marked only
 * Required.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR2A
{
    public partial class CDN_Inward
    {
        /// <summary>
        /// Min and max length of 15 make the length exactly fifteen, limited to letters and digits.
        /// </summary>
        [Required, Display(Name = "Counter party GSTIN"), MaxLength(15), MinLength(15), RegularExpression(@"^[a-zA-Z0-9]+$")]
        public string ctin { get; set; }

        [Required, Display(Name = "counter party Filing Status")]
        public string cfs { get; set; }

        /// <summary>
        /// Required fails only when the list is null.
        /// </summary>
        [Required, Display(Name = "Credit/Debit Notes")]
        public List<CdnInv> nt { get; set; }

    }

    public class CDNItm
    {
        /// <summary>
        /// Required on an int never fails, so a missing serial becomes 0.
        /// </summary>
        [Required, Display(Name = "Serial no")]
        public int num { get; set; }

        [Required, Display(Name = "item Details")]
        public CDNItmDet itm_det { get; set; }
    }

    /// <summary>
    /// Only Required is applied, and it cannot fail on non-nullable decimals. Negative values or
    /// values with many decimals pass validation here.
    /// </summary>
    public class CDNItmDet
    {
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
