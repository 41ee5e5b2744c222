/*
 * Declares the data shapes for GSTR3B amounts; the classes only store properties and have no
 * behaviour. The container classes itc_elg, inward_sup, eco_dtls, intr_ltfee and tx_pmt carry no
 * attributes and only hold lists or single instances of other classes. The leaf classes put their
 * rules in DataAnnotations attributes, which a validator reads object by object. Most amount rules
 * repeat one pattern: Required, a Range from 0 to 9999999999999.99, and a regular expression that
 * allows at most two decimal places. Code fields are limited to fixed string sets. The payment
 * classes under tx_pmt differ, because their amounts have only Display names, so those numbers
 * carry no range or format limits here.
 */
namespace TelsaRix.Schema.Models.GSTR3B
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Holds one place-of-supply line with an integrated amount and a taxable value. uin_details
    /// below has the same three properties and the same attributes, so the two validate alike only
    /// while their attributes are kept in step.
    /// </summary>
    public class unreg_details
    {
        /// <summary>
        /// Because decimal can't be null, an amount that is never set stays 0, and 0 meets
        /// Required, Range and the pattern alike. The pattern is matched against the value's string
        /// form, so the decimal's stored scale counts: 12.34 passes, 12.345 fails, and 5.000 fails
        /// even though it equals 5. A negative value such as -0.01 fails both the Range, which
        /// starts at 0, and the pattern, which allows no sign.
        /// </summary>
        [Required]
        [Display(Name = "Integrated Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated Amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only text, and the two length attributes
        /// plus the anchored pattern together demand exactly two digits. The pattern accepts 01-09,
        /// 10-29, 30-38, 97 and 99, so "07" and "97" pass while "7", "39" and "00" fail.
        /// </summary>
        [Required]
        [Display(Name = "POS")]
        [MinLength(2, ErrorMessage = "POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "POS is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// Has the same limits as iamt. The Range bounds are given as doubles, so the decimal is
        /// converted to double before it is compared with 0 and 9999999999999.99.
        /// </summary>
        [Required]
        [Display(Name = "Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }
    }

    /// <summary>
    /// Has the same shape and rules as unreg_details: an integrated amount, a two-digit POS code
    /// and a taxable value, each Required and checked only by its attributes.
    /// </summary>
    public class uin_details
    {
        [Required]
        [Display(Name = "Integrated Amount")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated Amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "POS")]
        [MinLength(2, ErrorMessage = "POS length must be 2.")]
        [MaxLength(2, ErrorMessage = "POS length can not exceed 2.")]
        [RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "POS is not valid.")]
        public string pos { get; set; }

        [Required]
        [Display(Name = "Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

    }

    /// <summary>
    /// Groups four sets of ITC amounts but has no attributes itself, so every rule on them comes
    /// from the element classes. Nothing in this class rejects a null list or a null itc_net.
    /// </summary>
    public class itc_elg
    {

        /// <summary>
        /// Each entry's ty must be one of IMPG, IMPS, ISRC, ISD or OTH. Several entries may share a
        /// ty, because nothing here checks for duplicates.
        /// </summary>
        public List<itc_avl> itc_avl { get; set; }

        /// <summary>
        /// Entries here take ty RUL or OTH, the same code set as itc_inelg.
        /// </summary>
        public List<itc_rev> itc_rev { get; set; }

        /// <summary>
        /// Unlike the other three members this is a single object, not a list, and its class has no
        /// ty code.
        /// </summary>
        public itc_net itc_net { get; set; }

        public List<itc_inelg> itc_inelg { get; set; }
    }

    /// <summary>
    /// One row of four tax amounts tagged by a type code, and every amount follows the shared rule
    /// of zero to 9999999999999.99 with at most two decimal places.
    /// </summary>
    public class itc_avl
    {
        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Central Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "State Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "State Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

        /// <summary>
        /// RegularExpressionAttribute needs the whole string to match, and each alternative is
        /// anchored as well, so only the exact, case-sensitive codes pass; "impg" and "IMPG " both
        /// fail. Required rejects a missing or empty code, which the pattern alone would accept,
        /// because the attribute treats null and empty text as valid.
        /// </summary>
        [Required]
        [Display(Name = "Identifer if Goods or Services")]
        [RegularExpression(@"(^IMPG$)|(^IMPS$)|(^ISRC$)|(^ISD$)|(^OTH$)", ErrorMessage = "Identifer of Goods or Services is not valid." + "It allows only (IMPG/IMPS/ISRC/ISD/OTH).")]
        public string ty { get; set; }
    }

    /// <summary>
    /// Uses the same four-amount layout as itc_avl but a narrower code set for ty, and itc_inelg
    /// repeats this class exactly.
    /// </summary>
    public class itc_rev
    {
        [Required]
        [Display(Name = "Amount of CTC reversal of IGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of IGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of IGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of CGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of CGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of CGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of SGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of SGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of SGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of Cess is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

        /// <summary>
        /// Only the exact codes RUL or OTH pass. OTH is the only one of the two that itc_avl also
        /// accepts.
        /// </summary>
        [Required]
        [Display(Name = "Identifer if Goods or Services")]
        [RegularExpression(@"(^RUL$)|(^OTH$)", ErrorMessage = "Identifer of Goods or Services is not valid." + "It allows only (RUL/OTH).")]
        public string ty { get; set; }
    }

    /// <summary>
    /// Holds four amounts with no ty property, and each itc_elg has one of it. Its Range attributes
    /// reject any amount below zero, as they do for the other rows.
    /// </summary>
    public class itc_net
    {
        [Required]
        [Display(Name = "Amount of CTC reversal of IGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of IGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of IGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of CGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of CGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of CGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of SGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of SGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of SGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of Cess is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Identical in properties and attributes to itc_rev, including the RUL/OTH code set.
    /// </summary>
    public class itc_inelg
    {
        [Required]
        [Display(Name = "Amount of CTC reversal of IGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of IGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of IGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of CGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of CGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of CGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of SGST")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of SGST must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of SGST is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Amount of CTC reversal of Cess")]
        [Range(0, 9999999999999.99, ErrorMessage = "Amount of CTC reversal of Cess must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Amount of CTC reversal of Cess is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }

        [Required]
        [Display(Name = "Identifer if Goods or Services")]
        [RegularExpression(@"(^RUL$)|(^OTH$)", ErrorMessage = "Identifer of Goods or Services is not valid." + "It allows only (RUL/OTH).")]
        public string ty { get; set; }
    }

    /// <summary>
    /// Holds a list of isup_details rows and nothing else, and no attribute in this file rejects an
    /// empty or null list.
    /// </summary>
    public class inward_sup
    {
        public List<isup_details> isup_details { get; set; }
    }

    /// <summary>
    /// Splits one amount into inter-state and intra-state parts per ty code. Nothing here ties the
    /// two parts together, so any pair within the range is accepted.
    /// </summary>
    public class isup_details
    {
        [Required]
        [Display(Name = "Inter State supplies")]
        [Range(0, 9999999999999.99, ErrorMessage = "Inter State supplies amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Inter State supplies amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal inter { get; set; }

        [Required]
        [Display(Name = "Intra State supplies")]
        [Range(0, 9999999999999.99, ErrorMessage = "Intra State supplies amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Intra State supplies amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal intra { get; set; }

        /// <summary>
        /// Only GST or NONGST pass, matched exactly and case-sensitively. Required rejects a
        /// missing or empty value.
        /// </summary>
        [Required]
        [Display(Name = "Identifer if Goods or Services")]
        [RegularExpression(@"(^GST$)|(^NONGST$)", ErrorMessage = "Identifer of Goods or Services is not valid." + "It allows only (GST/NONGST).")]
        public string ty { get; set; }
    }

    /// <summary>
    /// Pairs one eco_sup with one eco_reg_sup, and neither member is Required, so either may be
    /// null.
    /// </summary>
    public class eco_dtls
    {

        public eco_sup eco_sup { get; set; }

        public eco_reg_sup eco_reg_sup { get; set; }
    }

    /// <summary>
    /// A taxable value plus four tax amounts, each under the shared two-decimal rule. Nothing
    /// checks that the tax amounts relate to txval.
    /// </summary>
    public class eco_sup
    {
        [Required]
        [Display(Name = "Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }

        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Central Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "State Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "State Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Carries only a taxable value, with none of the tax amounts that eco_sup has.
    /// </summary>
    public class eco_reg_sup
    {
        [Required]
        [Display(Name = "Taxable value")]
        [Range(0, 9999999999999.99, ErrorMessage = "Taxable value must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Taxable Value is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal txval { get; set; }
    }

    /// <summary>
    /// Pairs interest amounts with late-fee amounts. intr_details and ltfee_details share one
    /// four-amount layout and identical rules.
    /// </summary>
    public class intr_ltfee
    {
        public intr_details intr_details { get; set; }

        public ltfee_details ltfee_details { get; set; }
    }

    public class intr_details
    {
        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Central Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "State Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "State Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Carries the same Display names and error messages as intr_details, so validation errors from
    /// the two classes read the same.
    /// </summary>
    public class ltfee_details
    {
        [Required]
        [Display(Name = "Integrated Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Integrated Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Integrated Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal iamt { get; set; }

        [Required]
        [Display(Name = "Central Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Central Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Central Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal camt { get; set; }

        [Required]
        [Display(Name = "State Tax amount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "State Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "State Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal samt { get; set; }

        [Required]
        [Display(Name = "Cess Taxamount available in the current month")]
        [Range(0, 9999999999999.99, ErrorMessage = "Cess Tax amount must be between 0 to 9999999999999.99")]
        [RegularExpression(@"^[0-9]+(\.[0-9]{1,2})?$", ErrorMessage = "Cess Tax amount is not valid." + "Valid decimal number with maximum 2 decimal places.")]
        public decimal csamt { get; set; }
    }

    /// <summary>
    /// Groups payment data into a list of tx_py rows, a list of pdcash rows and one pditc object.
    /// None of these classes has Required or Range, so negative or oversized amounts pass the
    /// annotation checks.
    /// </summary>
    public class tx_pmt
    {
        public List<tx_py> tx_py { get; set; }

        public List<pdcash> pdcash { get; set; }

        public pditc pditc { get; set; }
    }
    /// <summary>
    /// One liability row holding a type code, a description, a ledger id and four tax heads. cgst
    /// and sgst use txpy_cgstsgst, which has a late-fee field, while igst and cess use
    /// txpy_igstcess, which has none.
    /// </summary>
    public class tx_py
    {

        /// <summary>
        /// This is an int, so a missing value is 0, and no range rule limits it.
        /// </summary>
        [Display(Name = "Transaction Type")]
        public int trans_typ { get; set; }

        /// <summary>
        /// The match must cover the whole string, so even though the right ends are open, only the
        /// exact texts "Other than reverse charge" and "Reverse charge" pass, in that case;
        /// "Reverse charge " with a trailing space fails. There is no Required here, so null or
        /// empty text passes.
        /// </summary>
        [Display(Name = "Transaction Description")]
        [RegularExpression(@"(^Other than reverse charge)|(^Reverse charge)", ErrorMessage = "Identifer of Goods or Services is not valid." + "It allows only (Other than reverse charge/Reverse charge).")]
        public string tran_desc { get; set; }

        /// <summary>
        /// liab_ldg_id and trans_typ also appear on pdcash and pditc, but nothing in these classes
        /// links the rows through them.
        /// </summary>
        [Display(Name = "Liability ledger Id")]
        public int liab_ldg_id { get; set; }

        /// <summary>
        /// The same class serves cgst and sgst, so both heads carry intr, tx and fee.
        /// </summary>
        public txpy_cgstsgst cgst { get; set; }

        public txpy_cgstsgst sgst { get; set; }

        /// <summary>
        /// igst and cess share txpy_igstcess, which has only intr and tx.
        /// </summary>
        public txpy_igstcess igst { get; set; }

        public txpy_igstcess cess { get; set; }
    }
    /// <summary>
    /// Holds the interest, tax and late fee payable for one head, and its amounts have Display
    /// names only.
    /// </summary>
    public class txpy_cgstsgst
    {
        [Display(Name = "CGST/SGST INTEREST Payable")]
        public decimal intr { get; set; }

        [Display(Name = "CGST/SGST Tax Payable")]
        public decimal tx { get; set; }

        [Display(Name = "CGST/SGST LateFee Payable")]
        public decimal fee { get; set; }
    }
    /// <summary>
    /// Like txpy_cgstsgst but without the fee field.
    /// </summary>
    public class txpy_igstcess
    {
        [Display(Name = "IGST/CESS INTEREST Payable")]
        public decimal intr { get; set; }
        [Display(Name = "IGST/CESS Tax Payable")]
        public decimal tx { get; set; }

    }

    /// <summary>
    /// Records cash paid against one liability ledger, with tax and interest for each head. A late
    /// fee appears only for CGST and SGST, which matches the fee field that only txpy_cgstsgst has
    /// in tx_py.
    /// </summary>
    public class pdcash
    {
        [Display(Name = "Liability Id")]
        public int liab_ldg_id { get; set; }

        [Display(Name = "Transaction Type")]
        public int trans_typ { get; set; }

        /// <summary>
        /// Each amount is a plain decimal with no attribute beyond Display, so a negative value or
        /// one with three decimal places is kept as given.
        /// </summary>
        [Display(Name = "IGST Paid")]
        public decimal ipd { get; set; }

        [Display(Name = "CGST Paid")]
        public decimal cpd { get; set; }

        [Display(Name = "SGST Paid")]
        public decimal spd { get; set; }

        [Display(Name = "CESS Paid")]
        public decimal cspd { get; set; }

        [Display(Name = "IGST INTEREST Paid")]
        public decimal i_intrpd { get; set; }

        [Display(Name = "CGST INTEREST Paid")]
        public decimal c_intrpd { get; set; }

        [Display(Name = "SGST INTEREST Paid")]
        public decimal s_intrpd { get; set; }

        [Display(Name = "CESS INTEREST Paid")]
        public decimal cs_intrpd { get; set; }

        [Display(Name = "CGST LateFee Paid")]
        public decimal c_lfeepd { get; set; }

        [Display(Name = "SGST LateFee Paid")]
        public decimal s_lfeepd { get; set; }

    }

    /// <summary>
    /// Records credit used against one liability, with one decimal per pairing. By the Display
    /// names, IGST goes toward IGST, CGST or SGST; CGST toward IGST or CGST; SGST toward IGST or
    /// SGST; and CESS toward CESS.
    /// </summary>
    public class pditc
    {
        [Display(Name = "Liability Id")]
        public int liab_ldg_id { get; set; }

        [Display(Name = "Transaction Id")]
        public int trans_typ { get; set; }

        /// <summary>
        /// Per the Display names, the prefix letter is the head the credit comes from and the
        /// suffix letter is the head it pays; for example, i_pdc is IGST paid as CGST.
        /// </summary>
        [Display(Name = "IGST Paid as IGST")]
        public decimal i_pdi { get; set; }

        [Display(Name = "IGST Paid as CGST")]
        public decimal i_pdc { get; set; }


        [Display(Name = "IGST Paid as SGST")]
        public decimal i_pds { get; set; }

        [Display(Name = "CGST Paid as IGST")]
        public decimal c_pdi { get; set; }

        [Display(Name = "CGST Paid as CGST")]
        public decimal c_pdc { get; set; }

        [Display(Name = "SGST Paid as IGST")]
        public decimal s_pdi { get; set; }

        [Display(Name = "SGST Paid as SGST")]
        public decimal s_pds { get; set; }

        /// <summary>
        /// This is the only cess field, so cess credit appears here solely against cess.
        /// </summary>
        [Display(Name = "CESS Paid as CESS")]
        public decimal cs_pdcs { get; set; }
    }
}
