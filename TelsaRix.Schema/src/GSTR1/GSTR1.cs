/*
 * Defines the data shapes for a GSTR1 return: a flat export row, a file summary that nests
 * per-section and per-counterparty totals, narrower per-section summaries, a header total, and a
 * holder for validation messages. No type here contains logic. The rules live only in
 * DataAnnotations attributes, which take effect only when a caller runs the objects through a
 * DataAnnotations validator. File_Summary holds Section_Summary items, which hold
 * CounterParty_Summary items, while each other *_Summary class keeps only the totals one section
 * reports. GSTRSchemaValidator collects error strings in separate lists by section, table or
 * detail block, plus one general list.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public partial class EXPJs
    {
        /// <summary>
        /// Every member is a plain property with no validation attributes, so any string is
        /// accepted and unset decimals read as 0.
        /// </summary>
        public string exp_typ { get; set; }
        public int VType { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal val { get; set; }
        public string sbpcode { get; set; }
        public string sbnum { get; set; }
        public string sbdt { get; set; }
        public decimal txval { get; set; }
        public decimal rt { get; set; }
        public decimal iamt { get; set; }
        public decimal csamt { get; set; }
        public string irn { get; set; }
        public string irngendate { get; set; }
    }

    /// <summary>
    /// DataAnnotations validation of this object checks only its own properties and does not
    /// descend into the sec_sum items, so each nested summary must be validated on its own.
    /// </summary>
    public class File_Summary
    {
        /// <summary>
        /// Requires exactly 15 ASCII letters or digits with no positional format, so fifteen 'A'
        /// characters pass; GSTR1_Total.gstin applies a stricter pattern.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN of the taxpayer")]
        [MaxLength(15)]
        [MinLength(15)]
        [RegularExpression(@"^[a-zA-Z0-9]+$")]
        public string gstin { get; set; }

        /// <summary>
        /// Expects a two-digit month 01 to 12 followed by a year 1900 to 2099: 072019 passes as
        /// month 07 and year 2019, while 132019 fails because 13 matches neither month alternative.
        /// </summary>
        [Required]
        [Display(Name = "Return Period")]
        [RegularExpression(@"^((0[1-9]|1[012])((19|20)\d\d))*$")]
        public string ret_period { get; set; }

        /// <summary>
        /// Required rejects null and, by default, the empty string, and MaxLength only caps the
        /// length at 15 without checking any format.
        /// </summary>
        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }
        /// <summary>
        /// Has no Required attribute, so a null or empty list passes validation.
        /// </summary>
        [Display(Name = "Section_Summary")]
        public List<Section_Summary> sec_sum { get; set; }
    }

    /// <summary>
    /// General section shape that carries every kind of total. The numbers are nullable, so
    /// Required can reject a value that was never supplied.
    /// </summary>
    public class Section_Summary
    {
        /// <summary>
        /// MaxLength(5) caps the section name and Required rejects an empty one, but the value is
        /// not matched against any fixed set of names.
        /// </summary>
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }
        [Required]
        [Display(Name = "Total Record Count")]
        public Nullable<int> ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public Nullable<decimal> ttl_tax { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public Nullable<decimal> ttl_igst { get; set; }

        [Required]
        [Display(Name = "total SGST amount")]
        public Nullable<decimal> ttl_sgst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public Nullable<decimal> ttl_cgst { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public Nullable<decimal> ttl_val { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public Nullable<decimal> ttl_cess { get; set; }

        [Required]
        [Display(Name = "Total Exempted outward supplies")]
        public Nullable<decimal> ttl_expt_amt { get; set; }

        [Required]
        [Display(Name = "Total Non GST outward supplies")]
        public Nullable<decimal> ttl_ngsup_amt { get; set; }

        [Required]
        [Display(Name = "Total Nil rated outward supplies")]
        public Nullable<decimal> ttl_nilsup_amt { get; set; }

        /// <summary>
        /// The three document counts are validated independently, each only for presence, with no
        /// range check.
        /// </summary>
        [Required]
        [Display(Name = "total document Issued")]
        public Nullable<int> ttl_doc_issued { get; set; }

        [Required]
        [Display(Name = "total Document Cancelled")]
        public Nullable<int> ttl_doc_cancelled { get; set; }

        [Required]
        [Display(Name = "net Document Issued")]
        public Nullable<int> net_doc_issued { get; set; }

        /// <summary>
        /// Optional like sec_sum, and its items are not validated when this object is.
        /// </summary>
        [Display(Name = "Counterparty Summary")]
        public List<CounterParty_Summary> cpty_sum { get; set; }
    }

    /// <summary>
    /// Unlike Section_Summary, the totals here are plain int and decimal. A value type is never
    /// null, so their Required attributes never fail, and a total absent from the input simply
    /// reads as 0.
    /// </summary>
    public class B2BCDNRSection_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public decimal ttl_cgst { get; set; }

        [Required]
        [Display(Name = "total SGST amount")]
        public decimal ttl_sgst { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }
        /// <summary>
        /// Optional per-counterparty breakdown of this section's totals.
        /// </summary>
        [Display(Name = "Counterparty Summary")]
        public List<CounterParty_Summary> cpty_sum { get; set; }
    }

    /// <summary>
    /// Per-counterparty totals nested under Section_Summary and B2BCDNRSection_Summary.
    /// </summary>
    public class CounterParty_Summary
    {
        /// <summary>
        /// Same 15-character letters-or-digits rule as File_Summary.gstin, without the positional
        /// GSTIN pattern.
        /// </summary>
        [Required]
        [Display(Name = "Supplier TIN for B2B & CDN/ISD TIN for ISD/deductor TIN for TDS/ Ecommerce Portal TIN for TCS/")]
        [MaxLength(15)]
        [MinLength(15)]
        [RegularExpression(@"^[a-zA-Z0-9]+$")]
        public string ctin { get; set; }

        /// <summary>
        /// MaxLength(2) only sets an upper bound, so a one-character code such as "7" passes while
        /// an empty one is rejected by Required.
        /// </summary>
        [Required]
        [Display(Name = "State Code")]
        [MaxLength(2)]
        public string state_cd { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        /// <summary>
        /// ttl_sgst and ttl_cgst are nullable, so Required fails when either is null. The other
        /// totals in this class are plain values that always pass.
        /// </summary>
        [Required]
        [Display(Name = "total SGST amount")]
        public Nullable<decimal> ttl_sgst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public Nullable<decimal> ttl_cgst { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }
    }

    /// <summary>
    /// Carries IGST and cess but no CGST or SGST totals, and its plain-typed totals pass Required
    /// even when missing.
    /// </summary>
    public class B2CLCDNURSection_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }
        /// <summary>
        /// Although it is named cpty_sum like the counterparty lists, this list holds
        /// StateCode_Summary items that break the section down by state code.
        /// </summary>
        [Display(Name = "State Code Summary")]
        public List<StateCode_Summary> cpty_sum { get; set; }
    }
    /// <summary>
    /// Per-state totals. state_cd takes the place of the counterparty ctin, and the class keeps the
    /// full set of IGST, CGST, SGST and cess amounts.
    /// </summary>
    public class StateCode_Summary
    {
        /// <summary>
        /// Follows the same at-most-two-character rule as CounterParty_Summary.state_cd.
        /// </summary>
        [Required]
        [Display(Name = "State Code")]
        [MaxLength(2)]
        public string state_cd { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public decimal ttl_cgst { get; set; }

        [Required]
        [Display(Name = "total SGST amount")]
        public decimal ttl_sgst { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }
    }

    /// <summary>
    /// Holds the same totals as StateCode_Summary with sec_nm in place of state_cd and no nested
    /// breakdown.
    /// </summary>
    public class TXPDATHSN_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public decimal ttl_cgst { get; set; }

        [Required]
        [Display(Name = "total SGST amount")]
        public decimal ttl_sgst { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }
    }

    /// <summary>
    /// Unlike the other tax summaries, this one has no ttl_val, only the taxable value and the tax
    /// heads.
    /// </summary>
    public class B2CS_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "total CGST amount")]
        public decimal ttl_cgst { get; set; }

        [Required]
        [Display(Name = "total SGST amount")]
        public decimal ttl_sgst { get; set; }

        [Required]
        [Display(Name = "Total Cess")]
        public decimal ttl_cess { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }
    }

    /// <summary>
    /// Of the tax heads, only IGST is tracked here, alongside the record count, the records value
    /// and the taxable value.
    /// </summary>
    public class EXP_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Record Count")]
        public int ttl_rec { get; set; }

        [Required]
        [Display(Name = "Total records value")]
        public decimal ttl_val { get; set; }

        [Required]
        [Display(Name = "total IGST amount")]
        public decimal ttl_igst { get; set; }

        [Required]
        [Display(Name = "Total taxable value of records")]
        public decimal ttl_tax { get; set; }
    }

    /// <summary>
    /// Holds only the three supply amounts, with no record count or tax heads; as plain decimals,
    /// each defaults to 0 when absent.
    /// </summary>
    public class Nil_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "Total Nil rated outward supplies")]
        public decimal ttl_nilsup_amt { get; set; }

        [Required]
        [Display(Name = "Total Exempted outward supplies")]
        public decimal ttl_expt_amt { get; set; }

        [Required]
        [Display(Name = "Total Non GST outward supplies")]
        public decimal ttl_ngsup_amt { get; set; }
    }

    /// <summary>
    /// Holds document counts instead of money totals. All three are plain ints, so missing counts
    /// read as 0 and pass Required.
    /// </summary>
    public class DocIssue_Summary
    {
        [Required]
        [Display(Name = "Return Section")]
        [MaxLength(5)]
        public string sec_nm { get; set; }

        [Required]
        [Display(Name = "Invoice Check sum value")]
        [MaxLength(15)]
        public string chksum { get; set; }

        [Required]
        [Display(Name = "total document Issued")]
        public int ttl_doc_issued { get; set; }

        [Required]
        [Display(Name = "total Document Cancelled")]
        public int ttl_doc_cancelled { get; set; }

        [Required]
        [Display(Name = "net Document Issued")]
        public int net_doc_issued { get; set; }
    }

    public partial class GSTR1_Total
    {
        /// <summary>
        /// Accepts either of two 15-character layouts. The first is 2 digits, 5 letters, 4 digits,
        /// 1 letter, a character from 1-9 or a letter, a character from 1-9, A-J or Z in either
        /// case, and a final letter or digit. The second is 4 digits, 3 uppercase letters, 5
        /// digits, U or O, N, and a final uppercase letter or digit. MinLength and MaxLength give
        /// their own messages for a wrong length, before the pattern's message applies.
        /// </summary>
        [Required]
        [Display(Name = "Supplier GSTIN")]
        [MinLength(15, ErrorMessage = "Supplier GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Supplier GSTIN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "Supplier GSTIN is not valid.")]
        public string gstin { get; set; }

        /// <summary>
        /// The regex already forces exactly six characters, so the MinLength(1) check only adds its
        /// own message for an empty value. For example, 032020 passes while 3202 fails the pattern.
        /// </summary>
        [Required]
        [Display(Name = "Financial Period")]
        [MinLength(1, ErrorMessage = "Financial Period length must be atleast 1.")]
        [RegularExpression(@"^((0[1-9]|1[012])((19|20)\d\d))$", ErrorMessage = "Financial Period is not valid.")]
        public string fp { get; set; }

        /// <summary>
        /// Carries no attributes, so it is optional and unconstrained.
        /// </summary>
        public string hash { get; set; }
    }

	/// <summary>
	/// A container for validation messages with no methods. Every list starts as null until a
	/// caller assigns it, so code that adds messages must create the list first.
	/// </summary>
	public class GSTRSchemaValidator
	{
		/// <summary>
		/// These lists, ending with txoserrors, hold messages keyed by return section, one list per
		/// section, plus hdrerrors.
		/// </summary>
		public List<String> hdrerrors { get; set; }
		public List<String> b2berrors { get; set; }
		public List<String> b2clerrors { get; set; }
		public List<String> b2cserrors { get; set; }
		public List<String> experrors { get; set; }
		public List<String> aterrors { get; set; }
		public List<String> atadjerrors { get; set; }
		public List<String> cdnurerrors { get; set; }
		public List<String> cdnrerrors { get; set; }
		public List<String> nilerrors { get; set; }
		public List<String> hsnerrors { get; set; }
		public List<String> docerrors { get; set; }
		public List<String> ewbrerrors { get; set; }
		public List<String> supdetailserrors { get; set; }
		public List<String> supintererrors { get; set; }
		public List<String> inwardsuperrors { get; set; }
		public List<String> intrltfeeerrors { get; set; }
		public List<String> itcelgerrors { get; set; }
		public List<String> b2burerrors { get; set; }
		public List<String> txoserrors { get; set; }

		/// <summary>
		/// These lists hold messages keyed by table number, one per numbered table.
		/// </summary>
		public List<String> table4errors { get; set; }
		public List<String> table5errors { get; set; }
		public List<String> table6errors { get; set; }
		public List<String> table7errors { get; set; }
		public List<String> table8errors { get; set; }
		public List<String> table9errors { get; set; }
		public List<String> table10errors { get; set; }
		public List<String> table14errors { get; set; }
		public List<String> table15errors { get; set; }
		public List<String> table16errors { get; set; }
		public List<String> table17errors { get; set; }
		public List<String> table18errors { get; set; }
		
		/// <summary>
		/// These lists hold messages keyed by detail block, one per block, ending with
		/// expdtlserrors.
		/// </summary>
		public List<String> trandtlserrors { get; set; }
		public List<String> docdtlserrors { get; set; }
		public List<String> sellerdtlserrors { get; set; }
		public List<String> buyerdtlserrors { get; set; }
		public List<String> dispdtlserrors { get; set; }
		public List<String> shipdtlserrors { get; set; }
		public List<String> valdtlserrors { get; set; }
		public List<String> itemlisterrors { get; set; }
		public List<String> bchdtlserrors { get; set; }
		public List<String> attribdtlserrors { get; set; }
		public List<String> paydtlserrors { get; set; }
		public List<String> refdtlserrors { get; set; }
		public List<String> docperddtlserrors { get; set; }
		public List<String> precdocdtlserrors { get; set; }
		public List<String> contrdtlserrors { get; set; }
		public List<String> addldocdtlserrors { get; set; }
		public List<String> expdtlserrors { get; set; }

		/// <summary>
		/// Holds messages that belong to none of the section, table or detail lists above.
		/// </summary>
		public List<String> generalerrors { get; set; }
	}

}
