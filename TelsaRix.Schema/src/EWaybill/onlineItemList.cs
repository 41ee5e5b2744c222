/*
 * Describes one item line as a property bag whose data annotations let an annotation-based
 * validator check it, with the Display names showing up in its error messages. Text fields are
 * bounded by length, the HSN code and unit by pattern, and the amount and rates by how many
 * decimal places they have; the HSN code and taxable amount carry Required.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EWaybill
{
    public class onlineItemList
    {
        public int itemNo { get; set; }

        /// <summary>
        /// MaxLength lets a null value pass, so the name may be omitted, but a given name is capped
        /// at 100 characters.
        /// </summary>
        [Display(Name = "Product/Item Name")]
        [MaxLength(100,ErrorMessage = "Product/Item Name length can not exceed 100.")]
        public string productName { get; set; }

        [Display(Name = "Product/Item description")]
        [MaxLength(100, ErrorMessage = "Product/Item description length can not exceed 100.")]
        public string productDesc { get; set; }

        /// <summary>
        /// The lookahead rejects all-zero codes, so "1006" passes, "0000" fails, and "10061" fails
        /// for being five digits.
        /// </summary>
        [Required]
        [Display(Name = "HSN Code")]
        [RegularExpression("^(?!0+$)([0-9]{4}|[0-9]{6}|[0-9]{8})$", ErrorMessage = "HSN Code is not valid. HSN Code length must be 4 or 6 or 8 digits.")]
        public string hsnCode { get; set; }// number

        /// <summary>
        /// The pattern is digits, optionally followed by a point and one to three digits. For example,
        /// "10", "10.5" and "2.125" match, but "2.1254" does not.
        /// </summary>
        [Display(Name = "Quantity")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "Quantity is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal quantity { get; set; }

        /// <summary>
        /// MaxLength 3 narrows the pattern's 3 to 8 range to exactly three characters, such as
        /// "KGS", and a null unit passes both checks.
        /// </summary>
        [Display(Name = "Unit")]
        [FMinLengthOptional(3, "Unit", ErrorMessage = "Unit length must be 3.")]
        [MaxLength(3, ErrorMessage = "Unit length can not exceed 3.")]
        [RegularExpression("^([A-Z|a-z]{3,8})$", ErrorMessage = "Unit is not valid.")]
        public string qtyUnit { get; set; }

        /// <summary>
        /// Allows up to two decimal places, so "1500.75" matches but "1500.755" does not.
        /// </summary>
        [Required]
        [Display(Name = "Taxable Amount")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal taxableAmount { get; set; }

        /// <summary>
        /// This pattern, and the one on each rate below, allows up to three decimal places, so
        /// "0.125" matches.
        /// </summary>
        [Display(Name = "SGST Rate of Tax")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "SGST Rate of Tax is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal sgstRate { get; set; }

        [Display(Name = "CGST Rate of Tax")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "CGST Rate of Tax is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal cgstRate { get; set; }

        [Display(Name = "IGST Rate of Tax")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "IGST Rate of Tax is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal igstRate { get; set; }

        [Display(Name = "Cess Rate of Tax")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "Cess Rate of Tax is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal cessRate { get; set; }

        /// <summary>
        /// Has no annotations, so attribute validation does not check it.
        /// </summary>
        public decimal cessNonAdvol { get; set; }
    }

}
