using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Batch Details Class.
    /// </summary>
    public class BchDtls
    {
        /// <summary>
        /// Gets or sets Nm.
        /// </summary>
        [Required]
        [Display(Name = "Batch Name")]
        [MinLength(3, ErrorMessage = "Batch Name must be a string with a minimum length of 3.")]
        [MaxLength(20, ErrorMessage = "Batch Name length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Batch Name is not valid.")]
        public string Nm { get; set; }

        /// <summary>
        /// Gets or sets Expiry Date.
        /// </summary>
        [Display(Name = "Batch Expiry Date")]
        [FMinLength(10, "ExpDt", ErrorMessage = "Batch Expiry Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Batch Expiry Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][0-9][0-9]$", ErrorMessage = "Batch Expiry Date is not valid.")]
        public string ExpDt { get; set; }

        /// <summary>
        /// Gets or sets Warranty Date.
        /// </summary>
        [Display(Name = "Warranty Date")]
        [FMinLength(10, "WrDt", ErrorMessage = "Warranty Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Warranty Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][0-9][0-9]$", ErrorMessage = "Warranty Date is not valid.")]
        public string WrDt { get; set; }
    }
}
