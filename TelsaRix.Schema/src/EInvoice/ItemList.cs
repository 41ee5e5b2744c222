/*
 * Models one invoice line item for validation with System.ComponentModel.DataAnnotations.
 * Attributes on each property set its length, range and pattern limits, and Validate adds two
 * checks that span fields. A goods line (IsServc "N") must carry a Unit of at least three
 * characters, and the CGST and SGST amounts must be equal on every line. Batch details and a list
 * of name/value attributes hang off each item as nested objects. Validator does not descend into
 * those nested objects by itself, so their own attributes apply only when they are validated on
 * their own.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.EInvoice
{
    /// <summary>
    /// Item List Class.
    /// </summary>
    public class ItemList : IValidatableObject
    {
        /// <summary>
        /// Gets or sets Sl No.
        /// </summary>
        [Required]
        [Display(Name = "Serial No.")]
        [MinLength(1, ErrorMessage = "Serial Number must be a string with a minimum length of 1.")]
        [MaxLength(6, ErrorMessage = "Serial Number length can not exceed 6.")]
        [RegularExpression("^([0-9]{1,6})$", ErrorMessage = "Serial Number is not valid.")]
        public string SlNo { get; set; }

        /// <summary>
        /// Gets or sets Product Description.
        /// </summary>
        [Display(Name = "Product Description")]
        [FMinLength(3, "PrdDesc", ErrorMessage = "Product Description length must be 3.")]
        [MaxLength(300, ErrorMessage = "Product Description length can not exceed 300.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Product Description is not valid.")]
        public string PrdDesc { get; set; }

        /// <summary>
        /// Gets or sets Is Service.
        /// </summary>
        [Required]
        [Display(Name = "Supply is Service or Not")]
        [MinLength(1, ErrorMessage = "Service Selection length must be 1.")]
        [MaxLength(1, ErrorMessage = "Service Selection length can not exceed 1.")]
        [RegularExpression("^(?-i)(Y|N)$", ErrorMessage = "Service Selection is not valid.It allows only (Y|N).")]
        public string IsServc { get; set; }

        /// <summary>
        /// Gets or sets HSN Cd.
        /// </summary>
        [Required]
        [Display(Name = "HSN Code")]
        [MinLength(4, ErrorMessage = "HSN Code must be a string with a minimum length of 4.")]
        [MaxLength(8, ErrorMessage = "HSN Code length can not exceed 8.")]
        [RegularExpression("^(?!0+$)([0-9]{4}|[0-9]{6}|[0-9]{8})$", ErrorMessage = "HSN Code is not valid.")]
        public string HsnCd { get; set; }

        /// <summary>
        /// Gets or sets Barcde.
        /// </summary>
        [Display(Name = "Bar Code")]
        [FMinLength(3, "Barcde", ErrorMessage = "Bar Code must be a string with a minimum length of 3.")]
        [MaxLength(30, ErrorMessage = "Bar Code length can not exceed 30.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Bar Code is not valid.")]
        public string Barcde { get; set; }

        /// <summary>
        /// Gets or sets Quantity.
        /// </summary>
        [Display(Name = "Quantity")]
        [Range(0, 9999999999.999, ErrorMessage = "Quantity must be between 0 to 9999999999.999")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "Quantity is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal Qty { get; set; }

        /// <summary>
        /// Gets or sets Free Quantity.
        /// </summary>
        [Display(Name = "Free Quantity")]
        [Range(0, 9999999999.999, ErrorMessage = "Free Quantity must be between 0 to 9999999999.999")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "Free Quantity is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal FreeQty { get; set; }

        /// <summary>
        /// Gets or sets Unit.
        /// </summary>
        [Display(Name = "Unit")]
        [FMinLength(3, "Unit", ErrorMessage = "Unit length must be 3.")]
        [MaxLength(3, ErrorMessage = "Unit length can not exceed 3.")]
        [RegularExpression("^(?-i)(BAG|BAL|BDL|BKL|BOU|BOX|BTL|BUN|CAN|CBM|CCM|CMS|CTN|DOZ|DRM|GGK|GMS|GRS|GYD|KGS|KLR|KME|LTR|MTR|MLT|MTS|NOS|OTH|PAC|PCS|PRS|QTL|ROL|SET|SQF|SQM|SQY|TBS|TGM|THD|TON|TUB|UGS|UNT|YDS)$", ErrorMessage = "Unit is not valid.It allows only (BAG|BAL|BDL|BKL|BOU|BOX|BTL|BUN|CAN|CBM|CCM|CMS|CTN|DOZ|DRM|GGK|GMS|GRS|GYD|KGS|KLR|KME|LTR|MTR|MLT|MTS|NOS|OTH|PAC|PCS|PRS|QTL|ROL|SET|SQF|SQM|SQY|TBS|TGM|THD|TON|TUB|UGS|UNT|YDS).")]
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets Unit Price.
        /// </summary>
        [Required]
        [Display(Name = "Unit Price")]
        [Range(0, 999999999999.999, ErrorMessage = "Unit Price must be between 0 to 999999999999.999")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "Unit Price is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// Gets or sets Total Amount.
        /// </summary>
        [Required]
        [Display(Name = "Total Amount(Unit Price * Quantity)")]
        [Range(0, 999999999999.99, ErrorMessage = "Total Amount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal TotAmt { get; set; }

        /// <summary>
        /// Gets or sets Discount.
        /// </summary>
        [Display(Name = "Discount")]
        [Range(0, 999999999999.99, ErrorMessage = "Discount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Discount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal Discount { get; set; }

        /// <summary>
        /// Gets or sets Pre Tax Value.
        /// </summary>
        [Display(Name = "Pre Tax Value")]
        [Range(0, 999999999999.99, ErrorMessage = "Pre Tax Value must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Pre Tax Value is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal PreTaxVal { get; set; }

        /// <summary>
        /// Gets or sets Ass Amt.
        /// </summary>
        [Required]
        [Display(Name = "Assessable Amount(Total Amount - Discount)")]
        [Range(0, 999999999999.99, ErrorMessage = "Assessable Amount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Assessable Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal AssAmt { get; set; }

        /// <summary>
        /// Gets or sets Gst Rt.
        /// </summary>
        [Required]
        [Display(Name = "GSTRate")]
        [Range(0, 999.999, ErrorMessage = "GSTRate must be between 0 to 999.999")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "GSTRate is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal GstRt { get; set; }

        /// <summary>
        /// Gets or sets Igst Amt.
        /// </summary>
        [Display(Name = "Amount of IGST Payable")]
        [Range(0, 999999999999.99, ErrorMessage = "Amount of IGST Payable must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Amount of IGST Payable is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal IgstAmt { get; set; }

        /// <summary>
        /// Gets or sets Cgst Amt.
        /// </summary>
        [Display(Name = "Amount of CGST Payable")]
        [Range(0, 999999999999.99, ErrorMessage = "Amount of CGST Payable must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Amount of CGST Payable is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal CgstAmt { get; set; }

        /// <summary>
        /// Gets or sets Sgst Amt.
        /// </summary>
        [Display(Name = "Amount of SGST Payable")]
        [Range(0, 999999999999.99, ErrorMessage = "Amount of SGST Payable must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Amount of SGST Payable is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal SgstAmt { get; set; }

        /// <summary>
        /// Gets or sets Cess Rate.
        /// </summary>
        [Display(Name = "CESSRate")]
        [Range(0, 999.999, ErrorMessage = "CESSRate must be between 0 to 999.999")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "CESSRate is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal CesRt { get; set; }

        /// <summary>
        /// Gets or sets Cess Amount.
        /// </summary>
        [Display(Name = "Cess Amount")]
        [Range(0, 999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal CesAmt { get; set; }

        /// <summary>
        /// Gets or sets Cess Non-Advol Amount.
        /// </summary>
        [Display(Name = "Cess Non-Advol Amount")]
        [Range(0, 999999999999.99, ErrorMessage = "Cess Non-Advol Amount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Non-Advol Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal CesNonAdvlAmt { get; set; }

        /// <summary>
        /// Gets or sets State Cess Rate.
        /// </summary>
        [Display(Name = "State Cess Rate")]
        [Range(0, 999.999, ErrorMessage = "State Cess Rate must be between 0 to 999.999")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,3})?$", ErrorMessage = "State Cess Rate is not valid. Valid decimal number with maximum 3 decimal places.")]
        public decimal StateCesRt { get; set; }

        /// <summary>
        /// Gets or sets State Cess Amount.
        /// </summary>
        [Display(Name = "State CESS Amount")]
        [Range(0, 999999999999.99, ErrorMessage = "State CESS Amount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "State CESS Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal StateCesAmt { get; set; }

        /// <summary>
        /// Gets or sets State Cess Non-Advol Amount.
        /// </summary>
        [Display(Name = "State CESS Non Adval Amount")]
        [Range(0, 999999999999.99, ErrorMessage = "State CESS Non Adval Amount must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "State CESS Non Adval Amount is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal StateCesNonAdvlAmt { get; set; }

        /// <summary>
        /// Gets or sets Oth Chrg.
        /// </summary>
        [Display(Name = "Other Charges")]
        [Range(0, 999999999999.99, ErrorMessage = "Other Charges must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Other Charges is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal OthChrg { get; set; }

        /// <summary>
        /// Gets or sets Tot Item Val.
        /// </summary>
        [Required]
        [Display(Name = "Total Item Value")]
        [Range(0, 999999999999.99, ErrorMessage = "Total Item Value must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Total Item Value is not valid. Valid decimal number with maximum 2 decimal places.")]
        public decimal TotItemVal { get; set; }

        /// <summary>
        /// Gets or sets Order Line Reference.
        /// </summary>
        [Display(Name = "Order Line Reference")]
        [MaxLength(50, ErrorMessage = "Order Line Reference length can not exceed 50.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Order Line Reference is not valid.")]
        public string OrdLineRef { get; set; }

        /// <summary>
        /// Gets or sets OrgCntry Product Orgin Country.
        /// </summary>
        [Display(Name = "Orgin Country")]
        [FMinLength(2, "OrgCntry", ErrorMessage = "Orgin Country length must be 2.")]
        [MaxLength(2, ErrorMessage = "Orgin Country length can not exceed 2.")]
        [RegularExpression("^([A-Z|a-z]{2})$", ErrorMessage = "Orgin Country is not valid.")]
        public string OrgCntry { get; set; }

        /// <summary>
        /// Gets or sets Product Serial No(To be used in case of multiple Serial Nos).
        /// </summary>
        [Display(Name = "Serial Number")]
        [MaxLength(20, ErrorMessage = "Serial Number length can not exceed 20.")]
        [RegularExpression("^([^\\\"])*$", ErrorMessage = "Serial Number is not valid.")]
        public string PrdSlNo { get; set; }

        /// <summary>
        /// Gets or sets Batch Details.
        /// </summary>
        public BchDtls BchDtls { get; set; }

        /// <summary>
        /// Gets or sets Attribute Details.
        /// </summary>
        public List<AttribDtls> AttribDtls { get; set; }

        /// <summary>
        /// Validate Method.
        /// </summary>
        /// <param name="validationContext">Validation Context.</param>
        /// <returns>Returns a list of Validation Results.</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The Unit check applies only to goods lines. The comparison is ordinal and
            // case-sensitive, so "Y", null, or a lowercase "n" all skip it. For those values this
            // method does not require a Unit at all, and only the attributes on Unit constrain it.
            // Validate is an iterator, so none of this runs until the caller enumerates the
            // results.
            if (this.IsServc == "N")
            {
                // The flag starts true and is cleared by either failing branch below. A Unit that
                // is missing and one that is too short therefore both lead to the same single
                // error, never two.
                bool bValid = true;
                // Null, empty and whitespace-only values such as "   " all count as missing here.
                // Testing them first also keeps the Length read below from being reached with a
                // null Unit.
                if (string.IsNullOrWhiteSpace(this.Unit))
                {
                    bValid = false;
                }
                else
                {
                    // This is reached only with a non-blank value. For example, "PC" has length 2
                    // and is flagged, while "PCS" passes. Only the lower bound is tested here. The
                    // upper bound of 3 and the list of allowed codes come from the MaxLength and
                    // RegularExpression attributes on Unit. So " PC" passes this length test but
                    // still fails the pattern.
                    if (this.Unit.Length < 3)
                    {
                        bValid = false;
                    }
                }

                // The flag gathers both failure paths into one place, so the error is built only
                // once.
                if (!bValid)
                {
                    // The result names the member "Unit", so callers that map results to fields
                    // show it against Unit. Its text is the same as the message on Unit's
                    // FMinLength attribute.
                    yield return new ValidationResult("Unit length must be 3.", new[] { "Unit" });
                }
            }

            // This check runs for every line, goods or service, and it does not depend on the Unit
            // check. One enumeration can therefore yield two results. Decimal equality compares
            // values, not scale: 9.0m equals 9.00m. A line taxed only with IGST leaves both
            // amounts at 0 and passes. CgstAmt 9 with SgstAmt 0 fails.
            if (this.CgstAmt != this.SgstAmt)
            {
                // The mismatch is reported against SgstAmt only, even though either of the two
                // amounts may be the wrong one.
                yield return new ValidationResult("SGST and CGST amounts are not equal.", new[] { "SgstAmt" });
            }
        }
    }
}
