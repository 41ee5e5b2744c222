/*
 * Defines the save payload of an annual return whose body is split into numbered tables.
 * Save_GSTR9A requires a 15-character gstin and a six-character fp, while each table object is
 * optional. Every table except Table5 carries an optional A/D flag beside its amount blocks.
 * Several blocks reuse tax classes imported from the GSTR9 namespace, while TurnoverTaxes and
 * InterestTaxes are defined here with their own bounds. All checks are attributes on properties,
 * so nothing is enforced until a DataAnnotations validator is applied to the object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using TelsaRix.Schema.Models.GSTR9;


namespace TelsaRix.Schema.Models.GSTR9A
{
    /// <summary>
    /// A turnover plus four tax amounts, each from zero to 9999999999999.99 with at most two
    /// decimals, so 1500.5 passes while -1 and 10.001 fail.
    /// </summary>
    public class TurnoverTaxes
    {
        [Required]
        [Display(Name = "Total TurnOver")]
        [Range(0, 9999999999999.99, ErrorMessage = "Total TurnOver must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Total TurnOver is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal trnovr { get; set; }
        [Required]
        [Display(Name = "IGST Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "IGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "CGST Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "CGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "SGST Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// The tax amounts here may be negative: the pattern takes an optional leading minus and Range
    /// goes down to -9999999999999.99, so -150.25 passes.
    /// </summary>
    public class InterestTaxes
    {
        [Required]
        [Display(Name = "IGST Amount")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "IGST Amount must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "IGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }
        [Required]
        [Display(Name = "CGST Amount")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "CGST Amount must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "CGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }
        [Required]
        [Display(Name = "SGST Amount")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "SGST Amount must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "SGST Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }
        [Required]
        [Display(Name = "Cess Amount")]
        [Range(-9999999999999.99, 9999999999999.99, ErrorMessage = "Cess Amount must be between -9999999999999.99 to 9999999999999.99")]
        [RegularExpression(@"^-?[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
        /// <summary>
        /// Interest alone keeps the non-negative rule, so -1 fails here even though the tax amounts
        /// above accept it.
        /// </summary>
        [Required]
        [Display(Name = "Interest Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "Interest Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Interest Amount is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal intr { get; set; }
    }

    /// <summary>
    /// Holds only the gross turnover, under the same non-negative two-decimal rule.
    /// </summary>
    public class Table5
    {
        [Required]
        [Display(Name = "Gross TrunOver")]
        [Range(0, 9999999999999.99, ErrorMessage = "Gross TrunOver must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Gross TrunOver is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal gt { get; set; }
    }

    /// <summary>
    /// No table flag has Required, so a null or empty flag passes, and a flag that is present must
    /// be an upper-case A or D; the nested blocks carry no attributes at this level, so a null
    /// block passes too.
    /// </summary>
    public class Table6
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public List<TurnoverRateTaxes> tx_trnovr { get; set; }
        public ExmpTaxes exmp { get; set; }
    }

    public class Table7
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public TaxableTaxes b2b { get; set; }
        public TaxableTaxes b2bur { get; set; }
        public TaxableSemiTaxes imps { get; set; }
    }

    public class Table8
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public TaxableTaxes b2b { get; set; }
        public TaxableSemiTaxes impg { get; set; }
    }

    public class Table9
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public TaxPayPaidTaxes tx_pay { get; set; }
    }

    /// <summary>
    /// The txosa blocks use TurnoverCGSTSGSTTaxes, while b2b_cn and b2b_dn use the TurnoverTaxes
    /// defined here, so a negative value fails in the latter pair.
    /// </summary>
    public class Table10
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public TurnoverCGSTSGSTTaxes txosa_cn { get; set; }
        public TurnoverCGSTSGSTTaxes txosa_dn { get; set; }
        public TurnoverTaxes b2b_cn { get; set; }
        public TurnoverTaxes b2b_dn { get; set; }
    }

    /// <summary>
    /// pay and paid both use InterestTaxes, so their tax amounts may be negative but their interest
    /// may not.
    /// </summary>
    public class Table14
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public InterestTaxes pay { get; set; }
        public InterestTaxes paid { get; set; }
    }

    public class Table15
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public ExtraTaxes rfd_clmd { get; set; }
        public ExtraTaxes rfd_sanc { get; set; }
        public ExtraTaxes rfd_rejt { get; set; }
        public ExtraTaxes rfd_pend { get; set; }
        public ExtraTaxes tax_dmnd { get; set; }
        public ExtraTaxes txpd { get; set; }
        public ExtraTaxes dmnd_pend { get; set; }
    }

    public class Table16
    {
        [Display(Name = "Flag for identifying Delete")]
        [RegularExpression(@"^(?-i)(A|D)$", ErrorMessage = "Flag is not valid.It allows only (A/D)'.")]
        public string flag { get; set; }
        public Taxes debit { get; set; }
        public Taxes credit { get; set; }
    }

    public class Save_GSTR9A
    {
        /// <summary>
        /// Exactly 15 characters drawn from letters, digits, dot, underscore or whitespace; unlike
        /// the ctin checks in the GSTR4 models, no positional shape is enforced, so any 15 such
        /// characters pass.
        /// </summary>
        [Required]
        [Display(Name = "Supplier GSTIN")]
        [MinLength(15, ErrorMessage = "Supplier GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Supplier GSTIN length can not exceed 15.")]
        [RegularExpression("^[a-zA-Z0-9._\\s]+$", ErrorMessage = "Supplier GSTIN is not valid.")]
        public string gstin { get; set; }
        /// <summary>
        /// Six characters in which the first four must be 0320 and the last two may be any digits:
        /// "032018" passes, while "042018" and "03201" fail.
        /// </summary>
        [Required]
        [Display(Name = "Financial Period")]
        [MinLength(6, ErrorMessage = "Financial Period length must be 6.")]
        [MaxLength(6, ErrorMessage = "Financial Period length can not exceed 6.")]
        [RegularExpression(@"^(0320[0-9]{2})$", ErrorMessage = "Financial Period is not valid.")]
        public string fp { get; set; }
        /// <summary>
        /// Every table reference is optional, so a payload holding only gstin and fp passes these
        /// attributes.
        /// </summary>
        public Table5 table5 { get; set; }
        public Table6 table6 { get; set; }
        public Table7 table7 { get; set; }
        public Table8 table8 { get; set; }
        public Table9 table9 { get; set; }
        public Table10 table10 { get; set; }
        public Table14 table14 { get; set; }
        public Table15 table15 { get; set; }
        public Table16 table16 { get; set; }
    }
}
