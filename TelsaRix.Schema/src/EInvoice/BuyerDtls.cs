/*
 * Describes the buyer party of an e-invoice as string and integer properties whose presence,
 * length and format are declared with data-annotation attributes, plus one cross-field rule in
 * Validate. The validator checks the attributes property by property. Validate then compares the
 * number in the first two characters of Gstin with the numeric State Code, and yields a single
 * error on Gstin when both are positive and differ. A Gstin of exactly "URP", which the GSTIN
 * pattern also accepts, skips that comparison. Pin is an int, so an unset Pin is 0, and the
 * declared range rejects 0.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// BuyerDtls Model
    /// </summary>
    public class BuyerDtls : IValidatableObject
    {
        #region Gstin Statement

        /// <summary>
        /// Gets or sets Gstin.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN")]
        [MinLength(3, ErrorMessage = "GSTIN length must be 3.")]
        [MaxLength(15, ErrorMessage = "GSTIN length can not exceed 15.")]
        [RegularExpression("^[0-9]{2}[0-9|A-Z]{13}$|URP", ErrorMessage = "Not a valid GSTIN format.")]
        public string Gstin { get; set; }

        #endregion

        #region LglNm Statement

        /// <summary>
        /// Gets or sets LglNm.
        /// </summary>
        [Required]
        [Display(Name = "Legal Name")]
        [MinLength(3, ErrorMessage = "Legal Name must be a string with a minimum length of 3.")]
        [MaxLength(98, ErrorMessage = "Legal Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Legal Name is not valid.")]
        public string LglNm { get; set; }

        #endregion

        #region TrdNm Statement

        /// <summary>
        /// Gets or sets TrdNm.
        /// </summary>
        [Display(Name = "Trade Name")]
        [FMinLength(3, "TrdNm", ErrorMessage = "Trade Name must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Trade Name length can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Trade Name is not valid.")]
        public string TrdNm { get; set; }

        #endregion

        #region POS Statement

        /// <summary>
        /// Gets or sets POS.
        /// </summary>
        [Required]
        [Display(Name = "Place of Supply")]
        [MinLength(1, ErrorMessage = "Place of Supply length must be 1.")]
        [MaxLength(2, ErrorMessage = "Place of Supply length can not exceed 2.")]
        [RegularExpression("^(?!0+$)([0-9]{1,2})$", ErrorMessage = "State code of Place of supply is not valid. State code of Place of supply length must be between 1 to 2.")]
        public string Pos { get; set; }

        #endregion

        #region Addr1 Statement

        /// <summary>
        /// Gets or sets Addr1.
        /// </summary>
        [Required]
        [Display(Name = "Building/Flat no.,Road/Street etc.")]
        [MinLength(1, ErrorMessage = "Building/Flat no.,Road/Street etc. must be a string with a minimum length of 1.")]
        [MaxLength(98, ErrorMessage = "Building/Flat no.,Road/Street etc. can not exceed 100.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Building/Flat no.,Road/Street etc. is not valid.")]
        public string Addr1 { get; set; }

        #endregion

        #region Addr2 Statement

        /// <summary>
        /// Gets or sets Addr2.
        /// </summary>
        [Display(Name = "Floor No.")]
        [FMinLength(3, "Addr2", ErrorMessage = "Floor no., Name of the premises/building must be a string minimum length of 3 and a maximum length of 100.")]
        [MaxLength(98, ErrorMessage = "Floor no., Name of the premises/building length can not exceed 100.")]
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

        #region Phone Statement

        /// <summary>
        /// Gets or sets Phone.
        /// </summary>
        [Display(Name = "Phone/Mobile No.")]
        [FMinLength(6, "Ph", ErrorMessage = "Phone or Mobile No. must be a string minimum length of 6 and a maximum length of 12.")]
        [MaxLength(12, ErrorMessage = "Phone or Mobile No. length can not exceed 12.")]
        [RegularExpression("^([0-9]{6,12})$", ErrorMessage = "Phone/Mobile Number is not valid. Phone/Mobile Number length must be between 0 to 12.")]
        public string Ph { get; set; }

        #endregion

        #region EmailAddress Statement

        /// <summary>
        /// Gets or sets EmailAddress.
        /// </summary>
        [Display(Name = "Email-Id")]
        [FMinLength(6, "Em", ErrorMessage = "Email-Id must be a string minimum length of 6 and a maximum length of 12.")]
        [MaxLength(98, ErrorMessage = "Email-Id length can not exceed 100.")]
        [RegularExpression("^[a-zA-Z0-9+_.-]+@[a-zA-Z0-9.-]+$", ErrorMessage = "Email-Id is not valid.")]
        public string Em { get; set; }

        #endregion

        #region Validate Statement

        /// <summary>
        /// Method to Validate
        /// </summary>
        /// <param name="validationContext">validationContext.</param>
        /// <returns>validation results based on Validate.</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The method starts in the valid state with no message. Only the mismatch branch below
            // changes that, so any input that reaches no mismatch yields nothing.
            bool bValid = true;
            string sErrorMsg = string.Empty;
            // The whole comparison is skipped only for the exact, case-sensitive value "URP". A
            // value such as "urp", or a null Gstin, still enters the block, and null then produces
            // no result.
            if (Gstin != "URP")
            {
                //Validate Gstin with State Code
                int iBuyerGstin = 0;
                // Both numbers start at 0, and 0 later means there is nothing to compare. A failed
                // int.TryParse also leaves 0, because it sets its out value to 0 on failure.
                int iBuyerStcd = 0;
                //convert buyer gstin to numeric
                string sBuyerGstin = Gstin;
                // A null, empty or blank Gstin leaves iBuyerGstin at 0, so no mismatch is
                // reported; rejecting a missing value is left to the Required attribute.
                if (!string.IsNullOrWhiteSpace(sBuyerGstin))
                {
                    // Values of two characters or fewer are not parsed at all. For example, a
                    // Gstin of "29" leaves 0 and skips the comparison.
                    if (sBuyerGstin.Length > 2)
                    {
                        // Only the two leading characters are kept, so "07ABCDE1234F1Z5" becomes
                        // "07".
                        sBuyerGstin = sBuyerGstin.Substring(0, 2);
                        // Parsing to int makes "07" equal 7, so it matches a State Code of "7". A
                        // non-numeric prefix such as "AB" fails and leaves 0. Only the out value
                        // is used; the parse result itself is ignored.
                        if (int.TryParse(sBuyerGstin, out iBuyerGstin))
                        {
                        }
                    }
                }

                //convert buyer state code to numeric
                string sBuyerStcd = Stcd;
                // A blank State Code likewise leaves iBuyerStcd at 0.
                if (!string.IsNullOrWhiteSpace(sBuyerStcd))
                {
                    // "7" and "07" both parse to 7, so a leading zero on either side does not
                    // cause a mismatch.
                    if (int.TryParse(sBuyerStcd, out iBuyerStcd))
                    {

                    }
                }
                // Both sides must be positive before they are compared. A zero, blank or
                // unparseable value on either side yields no error. For example, Gstin "29…" with
                // Stcd "29" passes, while Stcd "27" fails.
                if (iBuyerGstin > 0 && iBuyerStcd > 0)
                {
                    // The values are compared as numbers, not as text, so padding differences are
                    // ignored.
                    if (iBuyerGstin != iBuyerStcd)
                    {
                        // The message is assigned only here, so a non-empty sErrorMsg is the only
                        // sign of failure.
                        sErrorMsg = "Buyer GSTIN does not match with the state code";
                    }
                }

                //Final Result;
                if (!string.IsNullOrWhiteSpace(sErrorMsg))
                {
                    bValid = false;
                }
                // Validate is an iterator, so none of this code runs until the caller enumerates
                // the result. At most one ValidationResult is produced.
                if (!bValid)
                {
                    // The error carries the member name "Gstin", so the validator reports it
                    // against that property. When called through Validator.TryValidateObject,
                    // Validate runs only after every attribute check has passed.
                    yield return
                      new ValidationResult(errorMessage: sErrorMsg, memberNames: new[] { "Gstin" });
                }
            }
        }

        #endregion
    }
}
