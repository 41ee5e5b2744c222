/*
 * Describes an advance adjustment entry by place of supply with its rate lines, plus a flat row
 * form.
 */
using System.ComponentModel.DataAnnotations;
namespace TelsaRix.Schema.Models.GSTR4
{
    /// <summary>
    /// Its checks match the same-named fields of B2BURInv; the item list is Required but may be
    /// empty.
    /// </summary>
    public class txpd
    {
        [Required]
        [Display(Name = "Place of supply")]
        [MinLength(2, ErrorMessage = "Place of supply length must be 2")]
        [MaxLength(2, ErrorMessage = "Place of supply POS length can not exceed 2")]
        [RegularExpression("^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Place of supply is not valid")]
        public string pos { get; set; }
        [Required]
        [Display(Name = "Supply Type of invoice")]
        [MinLength(5, ErrorMessage = "Supply Type of invoice length must be 5")]
        [MaxLength(5, ErrorMessage = "Supply Type of invoice length can not exceed 5")]
        [RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid.It allows only (INTER/INTRA)")]
        public string sply_ty { get; set; }
        /// <summary>
        /// Only capital D or A is accepted; "d" fails because (?-i) keeps matching case-sensitive.
        /// </summary>
        [Required]
        [Display(Name = "Flag")]
        [MinLength(1, ErrorMessage = "Flag length must be 1.")]
        [MaxLength(1, ErrorMessage = "Flag length can not exceed 1.")]
        [RegularExpression("^(?-i)(D|A)$", ErrorMessage = "Flag is not valid.It allows only (D/A)'.")]
        public string flag { get; set; }
        [Required]
        [Display(Name = "Items")]
        public System.Collections.Generic.List<TXPitms> itms { get; set; }
    }
    /// <summary>
    /// Unlike txpd, this row adds inum and idt and keeps pos as a string, so a leading zero
    /// survives; amounts are doubles with no checks.
    /// </summary>
    public class ATADJG4Js
    {
        public int VType { get; set; }
        public string inum { get; set; }
        public string idt { get; set; }
        public string flag { get; set; }
        public string pos { get; set; }
        public string sply_ty { get; set; }
        public double ad_amt { get; set; }
        public double rt { get; set; }
        public double txval { get; set; }
        public double iamt { get; set; }
        public double camt { get; set; }
        public double samt { get; set; }
        public double csamt { get; set; }
    }
}
