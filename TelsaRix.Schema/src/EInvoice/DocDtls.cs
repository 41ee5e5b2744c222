using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// DocDtls Model
    /// </summary>
    public class DocDtls
    {
        #region Document Type Statement

        /// <summary>
        /// Gets or sets Invoice Type.
        /// </summary>
        [Required]
        [Display(Name = "Document Type")]
        [MinLength(3, ErrorMessage = "Document Type length must be 3.")]
        [MaxLength(3, ErrorMessage = "Document Type length can not exceed 3.")]
        [RegularExpression("^(?-i)(INV|CRN|DBN)$", ErrorMessage = "Document Type is not valid.It allows only (INV|CRN|DBN).")]
        public string Typ { get; set; }

        #endregion

        #region Document Number Statement

        /// <summary>
        /// Gets or sets No.
        /// </summary>
        [Required]
        [Display(Name = "Document Number")]
        [MinLength(1, ErrorMessage = "Document Number length must be 1.")]
        [MaxLength(16, ErrorMessage = "Document Number length can not exceed 16.")]
        [RegularExpression("^([a-zA-Z1-9]{1}[a-zA-Z0-9/-]{0,15})$", ErrorMessage = "Document Number is not valid.")]
        public string No { get; set; }

        #endregion

        #region Document Date Statement

        /// <summary>
        /// Gets or sets Dt.
        /// </summary>
        [Required]
        [Display(Name = "Document Date")]
        [MinLength(10, ErrorMessage = "Document Date length must be 10.")]
        [MaxLength(10, ErrorMessage = "Document Date length can not exceed 10.")]
        [RegularExpression("^[0-3][0-9]/[0-1][0-9]/[2][0][1-2][0-9]$", ErrorMessage = "Document Date is not valid.")]
        public string Dt { get; set; }

        #endregion
    }
}
