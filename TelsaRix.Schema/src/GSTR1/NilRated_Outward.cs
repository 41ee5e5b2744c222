/*
 * Models the nil-rated, exempted and non-GST outward supplies section of a GSTR1 return.
 * NilRated_Outward wraps a list of NilSupply entries with error fields. Each entry gives the three
 * totals for one supply type and is checked by data annotations. NILJs is a flat shape with no
 * validation, adding a string idt and a flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class NilSupply
    {
        /// <summary>
        /// Each of the three totals allows values from int.MinValue up to 99999999999.99, and the
        /// pattern accepts hyphens among the integer digits: "-250.00" passes, and "250.125" fails
        /// on its third decimal.
        /// </summary>
        [Required]
        [Display(Name = "Total Nil rated outward supplies")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "Total Nil rated outward supplies value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Total Nil rated outward supplies is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal nil_amt { get; set; }

        [Required]
        [Display(Name = "Total Exempted outward supplies")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "Total Exempted outward supplies value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Total Exempted outward supplies is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal expt_amt { get; set; }

        [Required]
        [Display(Name = "Total Non GST outward supplies")]
        [Range(-2147483648, 99999999999.99, ErrorMessage = "Total Non GST outward supplies value can not exceed 99999999999.99")]
        [RegularExpression(@"^([0-9]|\-)+(\.[0-9]{1,2})?$", ErrorMessage = "Total Non GST outward supplies is not valid.Valid decimal number with maximum 2 decimal places.")]
        public decimal ngsup_amt { get; set; }

        /// <summary>
        /// (?-i) switches off case-insensitive matching, so only the four exact upper-case codes
        /// pass and "intrb2b" fails. MaxLength 8 still fits the longest code, INTRAB2B.
        /// </summary>
        [Required]
        [Display(Name = "Supply Type")]
        [MaxLength(8, ErrorMessage = "Supply Type length can not exceed 8.")]
        [RegularExpression(@"^(?-i)(INTRB2B|INTRB2C|INTRAB2B|INTRAB2C)$", ErrorMessage = "Supply Type is not valid.It allows only (INTRB2B/INTRB2C/INTRAB2B/INTRAB2C)'.")]
        public string sply_ty { get; set; }
    }

    public class NilRated_Outward
    {
        /// <summary>
        /// Required rejects a null list, but an empty list passes.
        /// </summary>
        [Required]
        [Display(Name = "List of nil supplies")]
        public List<NilSupply> inv { get; set; }
        public  string error_cd { get; set; }
        public string error_msg { get; set; }
    }

    public class NILJs
    {
        public string flag { get; set; }
        /// <summary>
        /// idt and flag are plain strings with no format or length check.
        /// </summary>
        public string idt { get; set; }
        public decimal nil_amt { get; set; }
        public decimal expt_amt { get; set; }
        public decimal ngsup_amt { get; set; }
        public string sply_ty { get; set; }
    }

}
