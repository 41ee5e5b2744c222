/*
 * Describes one goods line of an e-way bill as a model with data annotations, so a validator can
 * check text lengths, the HSN code format and the decimal formats before the line is used. Every
 * member is a public get/set property, and nothing here computes or links values.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.EWaybill
{
    public class ItemList
    {
        /// <summary>
        /// itemNo has no attributes, so any int passes validation, including zero or a negative
        /// number.
        /// </summary>
        public int itemNo { get; set; }
        [Display(Name="Product/Item Name")]
        [MaxLength(100,ErrorMessage="Product/Item Name length can not exceed 100.")]
        public string productName { get; set; }
        [Display(Name = "Product/Item description")]
        [MaxLength(100, ErrorMessage = "Product/Item description length can not exceed 100.")]
        public string productDesc { get; set; }
        /// <summary>
        /// The lookahead (?!0+$) rejects a code made only of zeros, and exactly 4, 6 or 8 digits
        /// must follow: "1001" passes, while "0000" and the 5-digit "10011" fail.
        /// </summary>
        [Required]
        [Display(Name="HSN Code")]
        [RegularExpression(@"^(?!0+$)([0-9]{4}|[0-9]{6}|[0-9]{8})$", ErrorMessage = "HSN Code is not valid. HSN Code length must be 4 or 6 or 8 digits.")]
        public string hsnCode { get; set; }
        /// <summary>
        /// quantity has no Range or pattern, so zero and negative values pass.
        /// </summary>
        [Display(Name = "Quantity")]
        public decimal quantity { get; set; }
        /// <summary>
        /// Only the length is limited; a null unit passes because the field is not Required.
        /// </summary>
        [Display(Name = "Unit")]
        [MaxLength(3, ErrorMessage = "Unit length can not exceed 3.")]
        public string qtyUnit { get; set; }
        /// <summary>
        /// The pattern allows an optional decimal point with one or two decimals, so "500" and
        /// "500.00" both pass.
        /// </summary>
        [Required]
        [Display(Name = "Taxable Amount")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal taxableAmount { get; set; }
        /// <summary>
        /// The rate patterns accept one to three decimal places, so 18.125 passes. The check runs
        /// on the decimal's text, which keeps its scale, so 18.0000 fails.
        /// </summary>
        [Display(Name = "SGST Rate of Tax")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,3})?$", ErrorMessage = "SGST Rate of Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal sgstRate { get; set; }
        [Display(Name = "CGST Rate of Tax")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,3})?$", ErrorMessage = "CGST Rate of Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cgstRate { get; set; }
        [Display(Name = "IGST Rate of Tax")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,3})?$", ErrorMessage = "IGST Rate of Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal igstRate { get; set; }
        [Display(Name = "Cess Rate of Tax")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,3})?$", ErrorMessage = "Cess Rate of Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cessRate { get; set; }
    }
}
