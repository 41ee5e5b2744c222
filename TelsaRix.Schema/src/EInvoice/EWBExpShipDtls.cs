using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    #region EWBExpShipDtls

    //EXPSHIPDTLS
    public class EWBExpShipDtls
    {
        #region Address 1
        /// <summary>
        /// Address 1 Property
        ///Building/Flat no.,Road/Street etc.
        ///<remarks>Length should be in between 1 and 100</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Building/Flat no.,Road/Street etc.")]
        [MinLength(1, ErrorMessage = "Building/Flat no.,Road/Street etc. must be a string minimum length of 1 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Building/Flat no.,Road/Street etc. length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Building/Flat no.,Road/Street etc. is not valid.")]
        public string Addr1 { get; set; }
        #endregion

        #region Address 2
        /// <summary>
        /// Address 2 Property
        /// Floor no., Name of the premises/building, 
        ///<remarks>Length should be in between 3 and 100</remarks>
        /// </summary>
        [Display(Name = "Floor No.")]
        [FMinLength(3, nameof(Addr2), ErrorMessage = "Floor no., Name of the premises/building must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Floor no., Name of the premises/building length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Floor no., Name of the premises/building is not valid.")]
        public string Addr2 { get; set; }
        #endregion

        #region Location
        /// <summary>
        /// Location Property
        /// Location/City
        ///<remarks>Length should be in between 3 to 50</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Location/City")]
        [MinLength(3, ErrorMessage = "Location/City must be a string with a minimum length of 3.")]
        [MaxLength(50, ErrorMessage = "Location/City length can not exceed 50.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Location/City is not valid.")]
        public string Loc { get; set; }
        #endregion

        #region PinCode
        /// <summary>
        /// PinCode Property
        /// Generic Field, PIN
        ///<remarks>Length should be in between 100000 to 999999</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "PIN")]
        [System.ComponentModel.DataAnnotations.Range(100000, 999999, ErrorMessage =
                     "Pin Code must be between 100000 to 999999")]
        [RegularExpression("^[1-9][0-9]{5}$", ErrorMessage = "Pin Code is not valid. Pin Code length must be 6.")]
        public int Pin { get; set; }
        #endregion

        #region State Code
        /// <summary>
        /// State Code Property
        /// Generic Field, State Code
        ///<remarks>Length should be in between 1 to 2</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "State Code")]
        [MinLength(1, ErrorMessage = "State Code length must be 1.")]
        [MaxLength(2, ErrorMessage = "State Code length can not exceed 2.")]
        [RegularExpression("^(?!0+$)([0-9]{1,2})$", ErrorMessage = "State Code is not valid. State Code length must be between 1 to 2.")]
        public string Stcd { get; set; }
        #endregion
    }
    #endregion
}
