/*
 * Defines the shape of a GSTR3B return summary as plain data classes whose only logic is
 * DataAnnotations attributes read by a validator. GSTR3B_Total is the root: it holds the GSTIN and
 * return period as checked strings, then one reference per section, and sup_details and inter_sup
 * split further into per-category amount classes. Amounts are decimals checked twice, once by a
 * pattern against their text and once by a numeric range. Codes such as POS are strings checked by
 * pattern and exact length. No section reference is marked Required, so a return with only some
 * sections filled still passes the root's attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR3B
{
    /// <summary>
    /// Root of the return. Only gstin and ret_period carry attributes; every section property below
    /// may be left null without failing validation on this object.
    /// </summary>
    public class GSTR3B_Total
    {
        /// <summary>
        /// Either of two 15-character layouts is accepted: 2 digits, 5 letters, 4 digits, a letter
        /// and three more code characters, or 4 digits, 3 capitals, 5 digits, U or O, N and one
        /// alphanumeric. Both total 15, so MinLength and MaxLength only add their own messages.
        /// Required rejects null and empty, which the pattern alone would let through.
        /// </summary>
        [Required]
        [Display(Name = "Supplier GSTIN")]
        [RegularExpression("^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "Supplier GSTIN is not valid.")]
        [MinLength(15, ErrorMessage = "Supplier GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Supplier GSTIN length can not exceed 15.")]
        public string gstin { get; set; }
        /// <summary>
        /// Month then four-digit year, MMYYYY: "032019" passes as month 03 and year 2019, while
        /// "32019" or "132019" fail because the month must be 01 to 12 and the year 1900 to 2099.
        /// </summary>
        [Required]
        [Display(Name = "Return period")]
        [RegularExpression("^((0[1-9]|1[012])((19|20)\\d\\d))$", ErrorMessage = "Return period is not valid.")]
        public string ret_period { get; set; }
        /// <summary>
        /// The sections are plain references with no attributes; whether their members' attributes
        /// are checked depends on the validator walking into nested objects.
        /// </summary>
        public sup_details sup_details { get; set; }
        public inter_sup inter_sup { get; set; }
        public eco_dtls eco_dtls { get; set; }
        public itc_elg itc_elg { get; set; }
        public inward_sup inward_sup { get; set; }
        public tx_pmt tx_pmt { get; set; }
        public intr_ltfee intr_ltfee { get; set; }
    }

    /// <summary>
    /// Groups five supply categories, each its own class because each carries a different set of
    /// tax heads.
    /// </summary>
    public class sup_details
    {
        public osup_det osup_det { get; set; }
        public osup_zero osup_zero { get; set; }
        public osup_nil_exmp osup_nil_exmp { get; set; }
        public isup_rev isup_rev { get; set; }
        public osup_nongst osup_nongst { get; set; }
    }

    /// <summary>
    /// Taxable outward supplies with every tax head. Each amount has at most two decimals, e.g. 0,
    /// 0.5 or 0.00, within 0 to 9999999999999.99.
    /// </summary>
    public class osup_det
    {
        /// <summary>
        /// A decimal keeps its scale, so a value parsed from 1.000 prints as 1.000 and fails the
        /// pattern though it equals 1. Required has no effect on a decimal, which always holds a
        /// value, 0 when unset.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Central Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central Tax amount must be between 0 to 9999999999999.99")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "State Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "State Tax amount must be between 0 to 9999999999999.99")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Carries taxable value, integrated tax and cess only; unlike osup_det it has no central or
    /// state tax member.
    /// </summary>
    public class osup_zero
    {
        [Required]
        [Display(Name = "Taxable value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Carries only a taxable value, with no tax heads, under the same pattern and range as the
    /// other amounts.
    /// </summary>
    public class osup_nil_exmp
    {
        [Required]
        [Display(Name = "Taxable value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
    }
    /// <summary>
    /// Has the same five members and checks as osup_det, so a value valid in one is valid in the
    /// other.
    /// </summary>
    public class isup_rev
    {
        [Required]
        [Display(Name = "Taxable value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "Central Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Central Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central Tax amount must be between 0 to 9999999999999.99")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "State Tax amount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "State Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "State Tax amount must be between 0 to 9999999999999.99")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        public decimal csamt { get; set; }
    }
    /// <summary>
    /// Like osup_nil_exmp, only a taxable value is recorded.
    /// </summary>
    public class osup_nongst
    {
        [Required]
        [Display(Name = "Taxable value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
    }

    /// <summary>
    /// Three row lists, none Required, so any list may be null, and an empty list raises no error
    /// from these attributes.
    /// </summary>
    public class inter_sup
    {
        public System.Collections.Generic.List<comp_details> comp_details { get; set; }
        public System.Collections.Generic.List<uin_details> uin_details { get; set; }
        public System.Collections.Generic.List<unreg_details> unreg_details { get; set; }
    }
    /// <summary>
    /// One row: an integrated tax amount and taxable value for a place of supply, with no central
    /// or state tax member.
    /// </summary>
    public class comp_details
    {
        [Required]
        [Display(Name = "Integrated Amount")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Integrated Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Amount must be between 0 to 9999999999999.99")]
        public decimal iamt { get; set; }
        /// <summary>
        /// Two-digit codes 01 to 38, 97 or 99: "07" passes, "7" fails both the pattern and
        /// MinLength, and "39" fails the pattern alone.
        /// </summary>
        [Required]
        [Display(Name = "POS")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "POS is not valid.")]
        [MinLength(2, ErrorMessage = "POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "POS length can not exceed 2.")]
        public string pos { get; set; }
        [Required]
        [Display(Name = "Taxable value")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid.Valid decimal number with maximum 2 decimal places.")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        public decimal txval { get; set; }
    }
}
