using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// DispDtls Model
    /// </summary>
    public class DispDtls
    {
        #region Nm Statement

        /// <summary>
        /// Gets or sets Nm.
        /// </summary>
        [Required]
        [Display(Name = "Company Name")]
        [MinLength(3, ErrorMessage = "Company Name must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Company Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Company Name is not valid.")]
        public string Nm { get; set; }

        #endregion

        #region Addr1 Statement

        /// <summary>
        /// Gets or sets Addr1.
        /// </summary>
        [Required]
        [Display(Name = "Building/Flat no.,Road/Street etc.")]
        [MinLength(1, ErrorMessage = "Building/Flat no.,Road/Street etc. must be a string with a minimum length of 1.")]
        [MaxLength(98, ErrorMessage = "Building/Flat no.,Road/Street etc. length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Building/Flat no.,Road/Street etc. is not valid.")]
        public string Addr1 { get; set; }
        #endregion

        #region Addr2 Statement

        /// <summary>
        /// Gets or sets Addr2.
        /// </summary>
        [Display(Name = "Floor No.")]
        [FMinLength(3, "Addr2", ErrorMessage = "Floor no., Name of the premises / building must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Floor no., Name of the premises/building length  can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Floor no., Name of the premises/building is not valid.")]
        public string Addr2 { get; set; }
        #endregion

        #region Loc Statement

        /// <summary>
        /// Gets or sets Loc.
        /// </summary>
        [Required]
        [Display(Name = "Location/City")]
        [MinLength(3, ErrorMessage = "Location/City must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Location/City length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Location/City is not valid.")]
        public string Loc { get; set; }
        #endregion

        #region Pin Statement

        /// <summary>
        /// Gets or sets Pin.
        /// </summary>
        [Required]
        [Display(Name = "PIN")]
        [Range(100000, 999999, ErrorMessage = "Pin Code must be between 100000 to 999999")]
        [RegularExpression("^[1-9][0-9]{5}$", ErrorMessage = "Pin Code is not valid. Pin Code length must be 6.")]
        public int Pin { get; set; }
        #endregion

        #region STATECODE Statement

        /// <summary>
        /// Gets or sets STATECODE.
        /// </summary>
        [Required]
        [Display(Name = "State Code")]
        [MinLength(1, ErrorMessage = "State Code length must be 1.")]
        [MaxLength(2, ErrorMessage = "State Code length can not exceed 2.")]
        [RegularExpression("^(?!0+$)([0-9]{1,2})$", ErrorMessage = "State Code is not valid. State Code length must be between 1 to 2.")]
        public string Stcd { get; set; }
        #endregion
    }
}
