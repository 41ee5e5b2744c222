/*
 * Models a return payload as a tree of data-annotation classes. The root carries the filer's GSTIN
 * and return period and four lists of counterparty records. Each record pairs a ctin, checked by
 * the same pattern as the root gstin, with a list of document entries. Each entry has a number and
 * a date. The lists themselves carry no attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.NewReturns
{
    public class NormalANX2
    {
        /// <summary>
        /// Each alternative of the pattern is exactly 15 characters long: 2+5+4+1+1+1+1 for the
        /// first and 4+3+5+1+1+1 for the second. This agrees with the length limits. The first
        /// alternative accepts letters in either case, while the second accepts only upper case.
        /// </summary>
        [Required]
        [Display(Name = "Supplier GSTIN")]
        [MinLength(15, ErrorMessage = "Supplier GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Supplier GSTIN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "Supplier GSTIN is not valid.")]
        public string gstin { get; set; }

        /// <summary>
        /// Accepts a month followed by a four-digit year, as MMYYYY. The month runs from 01 to 12
        /// and the year from 1900 to 2099, so 032020 passes while 132020 and 032100 fail.
        /// </summary>
        [Required]
        [Display(Name = "Financial Period")]
        [MinLength(1, ErrorMessage = "Financial Period length must be atleast 1.")]
        [RegularExpression(@"^((0[1-9]|1[012])((19|20)\d\d))$", ErrorMessage = "Financial Period is not valid.")]
        public string rtnprd { get; set; }
        public List<B2B_A2Data> b2b { get; set; }
        public List<Sezwp_A2Data> sezwp { get; set; }
        public List<Sezwop_A2Data> sezwop { get; set; }
        public List<De_A2Data> de { get; set; }
    }

    public class B2B_A2Data
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        public List<A2Doc> docs { get; set; }
    }

    public class Sezwp_A2Data
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        public List<A2Doc> docs { get; set; }
    }
    public class Sezwop_A2Data
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        public List<A2Doc> docs { get; set; }
    }

    public class De_A2Data
    {
        [Required]
        [Display(Name = "GSTIN/UID of the Receiver taxpayer/UN,Govt Bodies")]
        [MinLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN/UID of the Receiver taxpayer/UN is not valid.")]
        public string ctin { get; set; }

        public List<A2Doc> docs { get; set; }
    }

    public class A2Doc
    {
        /// <summary>
        /// (?-i) turns off case-insensitive matching inside the pattern, so only a single
        /// upper-case I, C or D passes. Because the field has no Required attribute, a null or
        /// empty value is not rejected.
        /// </summary>
        [Display(Name = "Document Type")]
        [RegularExpression(@"^(?-i)(I|C|D)$", ErrorMessage = "Document Type is not valid.It allows only (I|C|D)'.")]
        public string doctyp { get; set; }

        /// <summary>
        /// action, chksum and itcent carry no validation attributes and are accepted exactly as
        /// given.
        /// </summary>
        public string action { get; set; }

        public string chksum { get; set; }

        public string itcent { get; set; }

        public A2Document_Details doc { get; set; }

    }

    public class A2Document_Details
    {
        /// <summary>
        /// Allows up to 16 characters made of letters, digits, hyphens and slashes, for example
        /// INV-10/7.
        /// </summary>
        [Required]
        [Display(Name = "Document Number")]
        [MaxLength(16, ErrorMessage = "Document Number length can not exceed 16.")]
        [RegularExpression(@"^[a-zA-Z0-9-/]+$", ErrorMessage = "Document Number is not valid.")]
        public string num { get; set; }

        /// <summary>
        /// Requires the form dd-mm-yyyy, and lookaheads tie the day to the month. Day 30 is refused
        /// for month 02. Day 31 is allowed only for months 01, 03, 05, 07, 08, 10 and 12. Day 29 of
        /// month 02 needs the year's last two digits to be a nonzero multiple of four, or the year
        /// to be a multiple of 400 ending in 00. So years 2024 and 2000 qualify, but 1900 does not.
        /// </summary>
        [Required]
        [Display(Name = "Document Date")]
        [RegularExpression(@"^(0[1-9]|1[0-9]|2[0-8]|29((?=-([0][13-9]|1[0-2])|(?=-(0[1-9]|1[0-2])-([0-9]{2}(0[48]|[13579][26]|[2468][048])|([02468][048]|[13579][26])00))))|30(?=-(0[13-9]|1[0-2]))|31(?=-(0[13578]|1[02])))-(0[1-9]|1[0-2])-[0-9]{4}$", ErrorMessage = "Invoice Date is not valid.")]
        public string dt { get; set; }

    }
}
