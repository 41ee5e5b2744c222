using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Attribute Details Class.
    /// </summary>
    public class AttribDtls
    {
        /// <summary>
        /// Gets or sets Nm.
        /// </summary>
        [Display(Name = "Attribute Details")]
        [FMinLength(1, "Nm", ErrorMessage = "Attribute Details length must be 1.")]
        [MaxLength(100, ErrorMessage = "Attribute Details length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Attribute Details is not valid.")]
        public string Nm { get; set; }

        /// <summary>
        /// Gets or sets Val.
        /// </summary>
        [Display(Name = "Attribute Value")]
        [MaxLength(100, ErrorMessage = "Attribute Value length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Attribute Value is not valid.")]
        public string Val { get; set; }
    }
}
