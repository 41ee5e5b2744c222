/*
 * Describes one amended document record: receiver and original receiver identifiers, current and
 * original document types, place of supply, flags, and the current document, original document and
 * item list as nested objects. All checks are declarative DataAnnotations attributes on the
 * properties; the class has no behaviour of its own.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    /// <summary>
    /// ctin and octin must each be 15 characters and match one of two 15-character layouts. The
    /// first is 2 digits, 5 letters, 4 digits, a letter and three restricted characters. The second
    /// is 4 digits, 3 capitals, 5 digits, U or O, N and one alphanumeric. The doc types accept only
    /// I, C or D, and an absent type passes because the attribute skips null or empty strings.
    /// </summary>
    public class B2BA_Document_Data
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
        /// No attribute limits diffprcnt, so any decimal passes, including 0 or a negative value.
        /// </summary>
        [Display(Name = "Differential Percentage")]
        public decimal diffprcnt { get; set; }
        [Display(Name = "Flag for Supply covered under sec 7 of IGST Act")]
        public string sec7act { get; set; }
        /// <summary>
        /// Required, plus a regex allowing only 01 to 38, 97 and 99; for example 07 passes while 7,
        /// 00 and 39 fail.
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
        [Display(Name = "Is document invalid")]
        public string invalid { get; set; }
        public Document_Details doc { get; set; }
        public Original_Document_Details odoc { get; set; }
        public List<ItemDetails> items { get; set; }
    }

}
