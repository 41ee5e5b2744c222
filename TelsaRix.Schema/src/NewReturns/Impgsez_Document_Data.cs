/*
 * Describes one import document within Impgsez_Data, shaped like Impg_Document_Data but with a
 * required place of supply. Bill-of-entry details reuse BillEntry_Details, and items use
 * InterItemDetails.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class Impgsez_Document_Data
    {

        //document type
        [Display(Name = "Document Type")]
        [RegularExpression("^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")] // Keep case sensitive
        public string doctyp { get; set; }
        /// <summary>
        /// flag and rfndelg have display names only, so any string or null passes.
        /// </summary>
        [Display(Name = "tax payer action")]
        public string flag { get; set; }
        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }
        /// <summary>
        /// Required, then exactly two characters in 01–38, 97 or 99.
        /// </summary>
        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }
        public BillEntry_Details boe { get; set; }
        public List<InterItemDetails> items { get; set; }
    }
}
