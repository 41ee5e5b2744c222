/*
 * Describes one document within Mis_Data: a document type, a differential percentage, a section 7
 * flag, a required place of supply, a refund claim flag, the document details and its items.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class Mis_Document_Data
    {
        //document type
        [Display(Name = "Document Type")]
        [RegularExpression("^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")] // Keep case sensitive
        public string doctyp { get; set; }
        /// <summary>
        /// diffprcnt is unconstrained, so 0, negative or very large values all pass.
        /// </summary>
        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }
        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }
        /// <summary>
        /// Only 01–38, 97 and 99 match, so a one-digit code such as 5 must be sent as 05.
        /// </summary>
        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }
        [Display(Name = "Supplier claiming refund")]
        public string clmrfnd { get; set; }
        public Document_Details doc { get; set; }
        public List<ItemDetails> items { get; set; }
    }
}
