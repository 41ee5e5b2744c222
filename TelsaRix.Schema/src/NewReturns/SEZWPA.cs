/*
 * Models an amended document record: current and original receiver identifiers and document types,
 * a differential percentage, a section 7 flag, a place of supply, refund and claim flags, an
 * invalid flag, and nested current document, original document and ItemDetails items. Its
 * properties and attributes match DEA's, but the two classes are separate and share no code.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    /// <summary>
    /// Both identifiers need exactly 15 characters. The first layout accepts letters in either
    /// case, but the second layout's letters must be capitals, so a value valid in upper case may
    /// fail in lower case.
    /// </summary>
    public class SEZWPA
    {
        //GSTIN
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }
        //GSTIN of original document
        [Required]
        [Display(Name = "Original GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "Original GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Original GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string octin { get; set; }
        //document type
        [Display(Name = "Document Type")]
        [RegularExpression("^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")] // Keep case sensitive
        public string doctyp { get; set; }
        //original Document type
        [Display(Name = "Original Document Type")]
        [RegularExpression("^(?-i)(I|C|D)$", ErrorMessage = "Original Document Type is not valid.It allows only (I|C|D)'.")] // Keep case sensitive
        public string odoctyp { get; set; }
        /// <summary>
        /// diffprcnt is unconstrained, and sec7act, rfndelg, clmrfnd and invalid are free strings,
        /// so null passes for all of them.
        /// </summary>
        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }
        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }
        /// <summary>
        /// pos must be present and match 01–38, 97 or 99; for example 38 passes and 39 fails.
        /// </summary>
        [Required]
        [Display(Name = "Point of Sale.")]
        [MinLength(2, ErrorMessage = "GST System common database POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "GST System common database POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "GST System common database POS is not valid.")]
        public string pos { get; set; }
        //Flag indicating whether document to be auto-populated to refunds
        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }
        //Supplier claiming refund
        [Display(Name = "Supplier claiming refund")]
        public string clmrfnd { get; set; }
        [Display(Name = "Is document invalid")]
        public string invalid { get; set; }
        /// <summary>
        /// This class places no attribute on doc, odoc or items, so a null for any of them passes
        /// its own checks.
        /// </summary>
        public Document_Details doc { get; set; }
        public Original_Document_Details odoc { get; set; }
        public List<ItemDetails> items { get; set; }
    }
}
