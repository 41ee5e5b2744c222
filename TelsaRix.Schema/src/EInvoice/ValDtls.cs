using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Value Details Class.
    /// </summary>
    public class ValDtls
    {
        /// <summary>
        /// Gets or sets Total Assessable Value of all Items (if Discount is not used, is same value as TotItemVal).
        /// </summary>
        [Required]
        [Display(Name = "Total Assessable Value of all Items")]
        [Range(0, 99999999999999.99, ErrorMessage = "Assessable Value of all Items must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Assessable Value of all Items is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal AssVal { get; set; }

        /// <summary>
        /// Gets or sets Total CGST Value of all Items.
        /// </summary>
        [Display(Name = "Total CGST Value of all Items")]
        [Range(0, 99999999999999.99, ErrorMessage = "CGST Value of all Items must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total CGST Value of all Items is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal CgstVal { get; set; }

        /// <summary>
        /// Gets or sets Total SGST Value of all Items.
        /// </summary>
        [Display(Name = "Total SGST Value of all Items")]
        [Range(0, 99999999999999.99, ErrorMessage = "SGST Value of all Items must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total SGST Value of all Items is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal SgstVal { get; set; }

        /// <summary>
        /// Gets or sets Total IGST Value of all Items.
        /// </summary>
        [Display(Name = "Total IGST Value of all Items")]
        [Range(0, 99999999999999.99, ErrorMessage = "IGST Value of all Items must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total IGST Value of all Items is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal IgstVal { get; set; }

        /// <summary>
        /// Gets or sets Total Cess Value of all Items.
        /// </summary>
        [Display(Name = "Total Cess Value of all Items")]
        [Range(0, 99999999999999.99, ErrorMessage = "Cess Value of all Items must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total Cess Value of all Items is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal CesVal { get; set; }

        /// <summary>
        /// Gets or sets Total State Cess Value of all Items.
        /// </summary>
        [Display(Name = "Total State Cess Value of all Items")]
        [Range(0, 99999999999999.99, ErrorMessage = "State Cess Value of all Items must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total State Cess Value of all Items is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal StCesVal { get; set; }

        /// <summary>
        /// Gets or sets Discount.
        /// </summary>
        [Display(Name = "Discount on Document")]
        [Range(0, 999999999999999.99, ErrorMessage = "Discount on Document Value must be between 0 to 999999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Discount on Document is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal Discount { get; set; }

        /// <summary>
        /// Gets or sets Other Charges.
        /// </summary>
        [Display(Name = "Other Charges")]
        [Range(0, 99999999999999.99, ErrorMessage = "Other Charges must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Other Charges is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal OthChrg { get; set; }

        /// <summary>
        /// Gets or sets Rounded Off Amount.
        /// </summary>
        [Display(Name = "Rounded Off Amount")]
        [Range(-99.99, 99.99, ErrorMessage = "Rounded Off Amount must be between -99.99 to 99.99")]
        [RegularExpression("^[\\-0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Rounded Off Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal RndOffAmt { get; set; }

        /// <summary>
        /// Gets or sets Total Inv Value.
        /// </summary>
        [Required]
        [Display(Name = "Final Invoice Value")]
        [Range(0, 99999999999999.99, ErrorMessage = "Final Invoice Value must be between 0 to 99999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Final Invoice Value is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal TotInvVal { get; set; }
    }
}
