/*
 * Models a shipping party and its address. Attributes set length, range and pattern limits on each
 * field, and Validate checks that the two-digit prefix of the GSTIN agrees with the state code.
 * The comparison runs only when both sides parse to positive integers. So a blank GSTIN, the URP
 * alternative its pattern admits, or a blank or non-numeric state code produces no error from this
 * method. At most one result is yielded, and it is attached to Gstin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Shipping Details Class.
    /// </summary>
    public class ShipDtls : IValidatableObject
    {
        /// <summary>
        /// Gets or sets GSTIN.
        /// </summary>
        [Display(Name = "GSTIN")]
        [FMinLength(3, "Gstin", ErrorMessage = "GSTIN must be a string minimum length of 3 and a maximum length of 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN length can not exceed 15.")]
        [RegularExpression("^[0-9]{2}[0-9|A-Z]{13}$|URP", ErrorMessage = "Not a valid GSTIN format.")]
        public string Gstin { get; set; }

        /// <summary>
        /// Gets or sets Legal Name.
        /// </summary>
        [Required]
        [Display(Name = "Legal Name")]
        [MinLength(3, ErrorMessage = "Legal Name must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Legal Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Legal Name is not valid.")]
        public string LglNm { get; set; }

        /// <summary>
        /// Gets or sets Trade Name.
        /// </summary>
        [Display(Name = "Trade Name")]
        [FMinLength(3, "TrdNm", ErrorMessage = "Trade Name must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Trade Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Trade Name is not valid.")]
        public string TrdNm { get; set; }

        /// <summary>
        /// Gets or sets Address 1.
        /// </summary>
        [Required]
        [Display(Name = "Building/Flat no.,Road/Street etc.")]
        [MinLength(1, ErrorMessage = "Building/Flat no.,Road/Street etc. must be a string with a minimum length of 1.")]
        [MaxLength(98, ErrorMessage = "Building/Flat no.,Road/Street etc. length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Building/Flat no.,Road/Street etc. is not valid.")]
        public string Addr1 { get; set; }

        /// <summary>
        /// Gets or sets Address 2.
        /// </summary>
        [Display(Name = "Floor No.")]
        [FMinLength(3, "Addr2", ErrorMessage = "Floor no., Name of the premises/building must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Floor no., Name of the premises/building length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Floor no., Name of the premises/building is not valid.")]
        public string Addr2 { get; set; }

        /// <summary>
        /// Gets or sets Location.
        /// </summary>
        [Required]
        [Display(Name = "Location/City")]
        [MinLength(3, ErrorMessage = "Location/City must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Location/City length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Location/City is not valid.")]
        public string Loc { get; set; }

        /// <summary>
        /// Gets or sets Pin Code.
        /// </summary>
        [Required]
        [Display(Name = "PIN")]
        [Range(100000, 999999, ErrorMessage = "Pin Code must be between 100000 to 999999")]
        [RegularExpression("^[1-9][0-9]{5}$", ErrorMessage = "Pin Code is not valid. Pin Code length must be 6.")]
        public int Pin { get; set; }

        /// <summary>
        /// Gets or sets State Code.
        /// </summary>
        [Required]
        [Display(Name = "State Code")]
        [MinLength(1, ErrorMessage = "State Code length must be 1.")]
        [MaxLength(2, ErrorMessage = "State Code length can not exceed 2.")]
        [RegularExpression("^(?!0+$)([0-9]{1,2})$", ErrorMessage = "State Code is not valid. State Code length must be between 1 to 2.")]
        public string Stcd { get; set; }

        /// <summary>
        /// Validate Method.
        /// </summary>
        /// <param name="validationContext">Validation Context.</param>
        /// <returns>Returns a list of Validation Results.</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The flag is cleared only when an error message has been set. The message alone
            // decides whether anything is yielded.
            bool bValid = true;
            string sErrorMsg = string.Empty;
            // Both numbers stay 0 when their input is blank, too short or not numeric.
            // int.TryParse also writes 0 to its out argument on failure. The comparison below
            // treats 0 as unknown.
            int iShipGSTIN = 0;
            int iShipStateCode = 0;

            //Get First 2 Digits from Ship GSTIN
            var sShipGSTIN = this.Gstin;
            // A blank GSTIN leaves iShipGSTIN at 0, which skips the comparison entirely.
            if (!string.IsNullOrWhiteSpace(sShipGSTIN))
            {
                // The value must be longer than two characters before its first two are taken. A
                // value of two characters or fewer is left unparsed.
                if (sShipGSTIN.Length > 2)
                {
                    sShipGSTIN = sShipGSTIN.Substring(0, 2);
                    // For example, "29" becomes 29. "UR", taken from "URP", fails to parse and
                    // leaves 0. The result is delivered through the out argument, so the branch
                    // body has nothing to do.
                    if (int.TryParse(sShipGSTIN, out iShipGSTIN))
                    {
                    }
                }
            }

            //Get State Code from Ship State Code
            var sShipStateCode = this.Stcd;
            if (!string.IsNullOrWhiteSpace(sShipStateCode))
            {
                // Stcd "7" and "07" both parse to 7. Comparing numbers rather than strings lets a
                // GSTIN prefix of "07" match either form.
                if (int.TryParse(sShipStateCode, out iShipStateCode))
                {
                }
            }

            // Both sides must be known. With a GSTIN prefix of 29, Stcd "27" sets the error, while
            // Stcd "29" does not. A negative state code such as "-7" parses, but it fails the > 0
            // test and is skipped.
            if (iShipGSTIN > 0 && iShipStateCode > 0)
            {
                if (iShipGSTIN != iShipStateCode)
                {
                    sErrorMsg = "Shipping GSTIN does not match with the state code";
                }
            }

            // A non-blank message is the only path that clears the flag.
            if (!string.IsNullOrWhiteSpace(sErrorMsg))
            {
                bValid = false;
            }

            if (!bValid)
            {
                // A single result, tied to the Gstin member, even though the state code may be the
                // wrong value.
                yield return new ValidationResult(sErrorMsg, new[] { "Gstin" });
            }
        }
    }
}
