using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    #region EWBDispDtls

    /// <summary>
    /// Dispatch-from party and address for an e-way bill. Name, Addr1, Loc, Pin and Stcd are
    /// required; Addr2 may be left out. MaxLength is 98 on the text fields even though the messages
    /// and remarks say 100, so a 99- or 100-character value fails validation while its error text
    /// still quotes 100. The quote-free pattern rejects any value containing a double quote. Loc
    /// here allows up to 98 characters, against 50 in EWBExpShipDtls. Pin is an int, so a missing
    /// value arrives as 0 and Required does not catch it; the Range check does, because 0 is below
    /// 100000. For example, 560001 passes both the range and the six-digit pattern. Stcd accepts
    /// one or two digits but not all zeros, so "7" and "07" pass while "0" and "00" fail.
    /// </summary>
    public class EWBDispDtls
    {
        #region Company Name
        /// <summary>
        /// Company Name Property
        /// Generic Field, Persone Name
        ///<remarks>Length should be in between 3 to 100</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Company Name")]
        [MinLength(3, ErrorMessage = "Company Name must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Company Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Company Name is not valid.")]
        public string Nm { get; set; }
        #endregion

        #region Address 1
        /// <summary>
        /// Address 1 Property
        ///Building/Flat no.,Road/Street etc.
        ///<remarks>Length should be in between 1 and 100</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Building/Flat no.,Road/Street etc.")]
        [MinLength(1, ErrorMessage = "Building/Flat no.,Road/Street etc. must be a string with a minimum length of 1.")]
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
        ///<remarks>Length should be in between 3 to 100</remarks>
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [Display(Name = "Location/City")]
        [MinLength(3, ErrorMessage = "Location/City must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Location/City length can not exceed 100.")]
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
