/*
 * Models an import document with a document type, an action flag, a refund flag, bill-of-entry
 * details in boe and a list of InterItemDetails. BillEntry_Details holds the number, date, port
 * code and value, each guarded by its own attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.NewReturns
{
    public class Impg_Document_Data 
    {
        //document type
        [Display(Name = "Document Type")]
        [RegularExpression("^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")] // Keep case sensitive
        public string doctyp { get; set; }
        [Display(Name = "tax payer action")]
        public string flag { get; set; }
        [Display(Name = "Flag indicating whether document to be auto-populated to refunds")]
        public string rfndelg { get; set; }
        public BillEntry_Details boe { get; set; }
        public List<InterItemDetails> items { get; set; }
    }

    public class BillEntry_Details
    {
        /// <summary>
        /// The attribute matches against the whole value, so this accepts 3 to 7 digits or a value
        /// of only whitespace; null or empty passes.
        /// </summary>
        [Display(Name = "Shipping Bill No. or Bill of Export No.")]
        [MaxLength(7, ErrorMessage = "Shipping/Export Bill No length must be between 3 to 7.")]
        [RegularExpression(@"^[0-9]{3,7}|(^\s*$)$", ErrorMessage = "Shipping/Export Bill No is not valid.")]
        public string num { get; set; }
        /// <summary>
        /// The date must be dd-mm-yyyy. Day 29 is allowed in February only in leap years, where a
        /// year ending 00 counts only if divisible by 400. Day 30 is allowed in any month but
        /// February, and 31 only in months with 31 days.
        /// </summary>
        [Display(Name = "Shipping Bill Date. or Bill of Export Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Shipping/Export Bill Date is not valid.")]
        public string dt { get; set; }
        /// <summary>
        /// pcode is optional, but when not null it must be 1 to 6 letters or digits; an empty
        /// string fails MinLength.
        /// </summary>
        [Display(Name = "Port Code")]
        [MinLength(1, ErrorMessage = "Port Code length must be 1.")]
        [MaxLength(6, ErrorMessage = "Port Code length can not exceed 6.")]
        [RegularExpression("^[a-zA-Z0-9]+$", ErrorMessage = "Port Code is not valid.")]
        public string pcode { get; set; }
        [Required]
        [Display(Name = "Document Value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Document Value must be between 0 to 9999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})$", ErrorMessage = "Document Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal val { get; set; }
    }
}
