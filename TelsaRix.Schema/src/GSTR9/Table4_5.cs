/*
 * Holds GSTR9 amounts as plain property bags whose System.ComponentModel.DataAnnotations
 * attributes define what a valid value is, so the rules take effect only when a validator or model
 * binder reads them. Most money fields repeat one rule set: Required, a Range of 0 to
 * 9999999999999.99, and a regular expression that limits the text form to at most two decimal
 * places. NegativeTaxes and TaxpayablePaidTaxes use the signed twin of that rule set. Table4 and
 * Table5 are the outer shapes, each with an A/D flag and a set of nested section objects. Item
 * describes one HSN or SAC line with its rate, quantity and tax heads.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR9
{
    /// <summary>
    /// Four non-negative tax heads, each required and capped at 9999999999999.99. A freshly
    /// constructed instance holds 0 in each, which passes every rule on the class.
    /// </summary>
    public class Taxes
    {
        /// <summary>
        /// The regular expression is matched against the decimal's text form, which may have one or
        /// two digits after the point. 1200.5 and 1200.50 pass; 1200.505 fails both the pattern and
        /// the range. A sign or exponent never matches.
        /// </summary>
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        /// <summary>
        /// Same rules as iamt. Because decimal keeps its scale, a value parsed as 7.500 prints as
        /// "7.500" and fails the pattern, even though its value needs only one decimal place.
        /// </summary>
        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        /// <summary>
        /// The range is checked on the value converted to double, so it caps the magnitude while
        /// the pattern caps the precision. Both must pass for the field to be valid.
        /// </summary>
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        /// <summary>
        /// Cess completes the four-head set that SupplyTypeTaxes, OtherTaxes, ExtraTaxes and Item
        /// repeat with identical bounds.
        /// </summary>
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Signed counterpart of Taxes: the same four heads, but each may go down to -9999999999999.99.
    /// </summary>
    public class NegativeTaxes
    {
        /// <summary>
        /// The optional leading minus in the pattern pairs with the negative lower bound. So -0.5
        /// and -1200.25 pass, -1200.255 fails on its third decimal, and a plus sign never matches.
        /// </summary>
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Integrated tax must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^\-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central tax")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Central tax must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^\-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^\-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        /// <summary>
        /// The four signed heads are checked independently, so a negative cess next to a positive
        /// integrated tax is accepted.
        /// </summary>
        [Required]
        [Display(Name = "Cess")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Cess must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^\-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Carries only the integrated head and cess, with the same non-negative bounds as Taxes, and
    /// has no central or state fields.
    /// </summary>
    public class SemiTaxes
    {
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Holds a single non-negative taxable value; Table5 uses it for every one of its sections.
    /// </summary>
    public class TaxableValueTax
    {
        [Required]
        [Display(Name = "Total Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Taxable value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }
    }
    /// <summary>
    /// Puts an ITC type string in front of the four non-negative tax heads.
    /// </summary>
    public class SupplyTypeTaxes
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only text. The pattern then accepts exactly
        /// ip, cg or is in lower case, because (?-i) keeps matching case-sensitive, so IP or " ip"
        /// fail.
        /// </summary>
        [Required]
        [Display(Name = "ITC Supply Type")]
        [RegularExpression(@"^(?-i)(ip|cg|is)$", ErrorMessage = "ITC Supply Type is not valid.It allows only (ip/cg/is)'.")]
        public string itc_typ { get; set; }
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Narrower than SupplyTypeTaxes: the ITC type admits fewer values, and only integrated tax and
    /// cess are carried.
    /// </summary>
    public class IOGSupplyTypeTaxes
    {
        /// <summary>
        /// A value of is, which is valid in SupplyTypeTaxes, fails this pattern.
        /// </summary>
        [Required]
        [Display(Name = "ITC Supply Type")]
        [RegularExpression(@"^(?-i)(ip|cg)$", ErrorMessage = "ITC Supply Type is not valid.It allows only (ip/cg)'.")]
        public string itc_typ { get; set; }
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Only the central and state heads, both non-negative with two decimal places at most.
    /// </summary>
    public class TRANSTaxes
    {
        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
    }
    /// <summary>
    /// The four non-negative tax heads plus a required free-text description.
    /// </summary>
    public class OtherTaxes
    {
        /// <summary>
        /// Required is the only rule here, so any text with at least one non-whitespace character
        /// passes. There is no length cap like the one on Item.desc.
        /// </summary>
        [Required]
        [Display(Name = "Description")]
        public string desc { get; set; }
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// A single non-negative payable amount with no paid counterpart.
    /// </summary>
    public class TaxpayablePaidCashTaxes
    {
        /// <summary>
        /// Example: 0 and 4500.75 pass. -1 fails both the range and the pattern, since this pattern
        /// has no sign.
        /// </summary>
        [Required]
        [Display(Name = "Taxpayable")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxpayable must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxpayable is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpyble { get; set; }
    }
    /// <summary>
    /// Both payable and paid are signed, unlike the other Taxpayable classes, so -250.75 is valid
    /// for either. The two values are checked separately, and no rule links paid to payable.
    /// </summary>
    public class TaxpayablePaidTaxes
    {
        [Required]
        [Display(Name = "Taxpayable")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Taxpayable must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^\-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxpayable is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpyble { get; set; }
        [Required]
        [Display(Name = "Tax Paid")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Tax Paid must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^\-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Tax Paid is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpaid { get; set; }
    }
    /// <summary>
    /// Same single field and bounds as TaxpayablePaidCashTaxes; the CGST, SGST and Cess classes
    /// below repeat it unchanged.
    /// </summary>
    public class TaxpayablePaidIGSTTaxes
    {
        [Required]
        [Display(Name = "Taxpayable")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxpayable must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxpayable is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpyble { get; set; }
    }
    public class TaxpayablePaidCGSTTaxes
    {
        [Required]
        [Display(Name = "Taxpayable")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxpayable must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxpayable is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpyble { get; set; }
    }
    public class TaxpayablePaidSGSTTaxes
    {
        [Required]
        [Display(Name = "Taxpayable")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxpayable must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxpayable is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpyble { get; set; }
    }
    public class TaxpayablePaidCessTaxes
    {
        [Required]
        [Display(Name = "Taxpayable")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxpayable must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxpayable is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txpyble { get; set; }
    }
    /// <summary>
    /// Adds interest, fee and penalty to the four tax heads. All seven fields share the same
    /// non-negative range and two-decimal pattern.
    /// </summary>
    public class ExtraTaxes
    {
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
        /// <summary>
        /// Interest, fee and penalty default to 0, which passes, so an instance with only the tax
        /// heads set is still valid.
        /// </summary>
        [Required]
        [Display(Name = "Interest")]
        [Range(0, 9999999999999.99, ErrorMessage = "Interest must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Interest is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal intr { get; set; }
        [Required]
        [Display(Name = "Late Fee/Others")]
        [Range(0, 9999999999999.99, ErrorMessage = "Late Fee/Others must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Late Fee/Others is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal fee { get; set; }
        [Required]
        [Display(Name = "Penalty")]
        [Range(0, 9999999999999.99, ErrorMessage = "Penalty must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Penalty is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal pen { get; set; }
    }
    /// <summary>
    /// One line item. Several of its fields are optional, unlike the fully required amount classes
    /// above.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// Not Required: a null flag passes because the pattern attribute accepts null and empty
        /// values. Any value that is present must be exactly A or D.
        /// </summary>
        [Display(Name = "Action to be taken")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        /// <summary>
        /// The three rules overlap. MinLength 1 admits a single digit, but the pattern needs 2 to 8
        /// digits, so 5 fails while 5407 passes. 123456789 fails both MaxLength and the pattern.
        /// </summary>
        [Required]
        [Display(Name = "HSN or SAC of Goods or Services as per Invoice line items")]
        [MinLength(1, ErrorMessage = "HSN or SAC length must be 1.")]
        [MaxLength(8, ErrorMessage = "HSN or SAC length can not exceed 8.")]
        [RegularExpression(@"^[0-9]{2,8}$", ErrorMessage = "HSN or SAC is not valid.")]
        public string hsn_sc { get; set; }
        /// <summary>
        /// Optional: a null description passes, and any text that is present may have at most 30
        /// characters, with no pattern check.
        /// </summary>
        [Display(Name = "Description")]
        [MaxLength(30, ErrorMessage = "Description can not exceed 30.")]
        public string desc { get; set; }
        /// <summary>
        /// Required and limited to capital Y or N, so lower-case y fails.
        /// </summary>
        [Required]
        [Display(Name = "Flag for concessional")]
        [RegularExpression(@"^(?-i)(Y|N)$", ErrorMessage = "Flag for concessional is not valid.It allows only (Y/N)'.")]
        public string isconcesstional { get; set; }
        /// <summary>
        /// No rules apply to the unit, so null, empty or any text is accepted.
        /// </summary>
        [Display(Name = "UQC (Unit of Measure)")]
        public string uqc { get; set; }
        /// <summary>
        /// Nullable, so a missing quantity passes both Range and the pattern. A present one is
        /// capped at 99999999999.99, which allows two fewer digits before the point than the amount
        /// fields.
        /// </summary>
        [Display(Name = "Quantity")]
        [Range(0, 99999999999.99, ErrorMessage = "Quantity must be between 0 to 99999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Quantity is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal? qty { get; set; }
        /// <summary>
        /// Must be present and non-negative. Unlike qty it is not nullable, so an unset value reads
        /// as 0.
        /// </summary>
        [Required]
        [Display(Name = "Total Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total Taxable value is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }
        /// <summary>
        /// Reuses the two-decimal pattern with a range of 0 to 999.99, so 18 and 12.5 pass and 1000
        /// fails the range.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        [Range(0, 999.99, ErrorMessage = "Rate must be between 0 to 999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Rate is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal rt { get; set; }
        [Required]
        [Display(Name = "Integrated tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State tax/UT Tax")]
        [Range(0, 9999999999999.99, ErrorMessage = "State tax/UT Tax must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State tax/UT Tax is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Outer shape with an optional A/D flag and eleven nested sections.
    /// </summary>
    public class Table4
    {
        /// <summary>
        /// Unlike Table5, the flag is not Required here, so a Table4 with no flag passes this
        /// check.
        /// </summary>
        [Display(Name = "Action to be taken")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        /// <summary>
        /// b2c and at share one type, exp and sez share a second, and the remaining seven sections
        /// share a third. None of these properties carry attributes, so no rule on this class
        /// rejects a null section.
        /// </summary>
        public TaxableNegativeTaxes b2c { get; set; }
        public TaxableTaxes b2b { get; set; }
        public TaxableSemiTaxes exp { get; set; }
        public TaxableSemiTaxes sez { get; set; }
        public TaxableTaxes deemed { get; set; }
        public TaxableNegativeTaxes at { get; set; }
        public TaxableTaxes rchrg { get; set; }
        public TaxableTaxes cr_nt { get; set; }
        public TaxableTaxes dr_nt { get; set; }
        public TaxableTaxes amd_pos { get; set; }
        public TaxableTaxes amd_neg { get; set; }

    }
    /// <summary>
    /// Ten sections, each a TaxableValueTax that carries only txval, plus a required flag.
    /// </summary>
    public class Table5
    {
        /// <summary>
        /// A null, empty or whitespace-only flag fails Required. Any other value must be exactly A
        /// or D, so lower-case a fails.
        /// </summary>
        [Required]
        [Display(Name = "Action to be taken")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        /// <summary>
        /// The sections carry no attributes themselves, so no rule on this class rejects a null
        /// section. When a section is present, its txval must be non-negative with at most two
        /// decimals.
        /// </summary>
        public TaxableValueTax zero_rtd { get; set; }
        public TaxableValueTax sez { get; set; }
        public TaxableValueTax exmt { get; set; }
        public TaxableValueTax nil { get; set; }
        public TaxableValueTax non_gst { get; set; }
        public TaxableValueTax rchrg { get; set; }
        public TaxableValueTax cr_nt { get; set; }
        public TaxableValueTax dr_nt { get; set; }
        public TaxableValueTax amd_pos { get; set; }
        public TaxableValueTax amd_neg { get; set; }
    }
}
