/*
 * Holds the totals and per-section lists of an outward-supply return as one object, with
 * data-annotation attributes that a validator reads to check the turnover figures and the version
 * string. The constructor sets the string and turnover fields to empty or zero and creates each
 * list and section object, so a fresh instance can be filled without null checks.
 */
using TelsaRix.Schema.Models.NewReturns;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR1
{
    public partial class GSTR1_Total
    {
        public GSTR1_Total()
        {
            fp = string.Empty;
            gt = 0;
            cur_gt = 0;
            gstin = string.Empty;
            version = string.Empty;

            // Each collection starts empty rather than null, so callers can call Add on any of
            // them at once.
            b2b = new List<B2B_Outward>();
            b2cl = new List<B2CL_Outward>();
            b2cs = new List<B2CS_Outward>();
            exp = new List<EXP_Outward>();
            at = new List<AT_Outward>();
            txpd = new List<TaxPaidData_Outward>();
            cdnr = new List<CDNR_Outward>();
            cdnur = new List<CDNUR_Outward>();
            // nil, hsn and doc_issue are single section objects rather than lists, so an instance
            // carries one of each.
            nil = new NilRated_Outward();
            hsn = new HSN_Summary();
            doc_issue = new Doc_Issued();
        }

        /// <summary>
        /// The pattern allows an optional decimal point with one or two digits, so a whole number
        /// written without a fraction, such as "100", also matches.
        /// </summary>
        [Required]
        [Display(Name = "Total Turnover of the year")]
        [Range(0, 999999999999.99, ErrorMessage = "Turnover must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Turnover is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal gt { get; set; }

        /// <summary>
        /// Required never fails for a decimal, so the constructor's 0 passes and only Range and the
        /// pattern can reject it; a value such as 5.125 lies inside Range but fails the pattern's
        /// two-digit fraction.
        /// </summary>
        [Required]
        [Display(Name = "Total Turnover from 1st April of the current year till the month period")]
        [Range(0, 999999999999.99, ErrorMessage = "Turnover must be between 0 to 999999999999.99")]
        [RegularExpression("^[0-9]+(\\.[0-9]{1,2})?$", ErrorMessage = "Turnover is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal cur_gt { get; set; }

        /// <summary>
        /// Required rejects an empty string, so the empty default from the constructor has to be
        /// replaced before validation succeeds; MaxLength caps it at 10 characters.
        /// </summary>
        [Required]
        [Display(Name = "version")]
        [MaxLength(10)]
        public string version { get; set; }

        public List<B2B_Outward> b2b { get; set; }
        public List<B2CL_Outward> b2cl { get; set; }
        public List<B2CS_Outward> b2cs { get; set; }
        public List<EXP_Outward> exp { get; set; }
        public List<AT_Outward> at { get; set; }
        public List<TaxPaidData_Outward> txpd { get; set; }
        public List<CDNR_Outward> cdnr { get; set; }
        public List<CDNUR_Outward> cdnur { get; set; }
        public NilRated_Outward nil { get; set; }
        public HSN_Summary hsn { get; set; }
        public Doc_Issued doc_issue { get; set; }
    }
}
