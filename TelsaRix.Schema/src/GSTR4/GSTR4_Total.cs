/*
 * Top-level payload for one gstin and fp that gathers the section lists plus one TXOS_Data object.
 * Only gstin and fp carry attributes, so any section may be null.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema.Models.GSTR4
{
    public class GSTR4_Total
    {
        /// <summary>
        /// Accepts two 15-character shapes: 2 digits, 5 letters, 4 digits and four more characters,
        /// or 4 digits, 3 capitals, 5 digits, U or O, N and one capital or digit.
        /// </summary>
        [Required]
        [Display(Name = "GSTIN")]
        [MinLength(15, ErrorMessage = "GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "GSTIN length can not exceed 15.")]
        [RegularExpression("^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "GSTIN is not valid.")]       
        public string gstin { get; set; }
        /// <summary>
        /// Month 03, 06, 09 or 12 followed by a year from 1900 to 2099, six characters in all.
        /// </summary>
        [Required]
        [Display(Name = "Financial Period")]
        [MinLength(1, ErrorMessage = "Financial Period length must be atleast 1.")]
        [RegularExpression(@"^((03|06|09|12)((19|20)\d\d))$"
           , ErrorMessage = "Financial Period is not valid.")]
        public string fp { get; set; }
        public List<B2B> b2b { get; set; }
        public List<B2BURInv> b2bur { get; set; }
        public List<Importsofservices> imp_s { get; set; }
        public List<CDNR> cdnr { get; set; }
        public List<CDNUR> cdnur { get; set; }
        public TXOS_Data txos { get; set; }
        public List<AT> at { get; set; }
        public List<txpd> txpd { get; set; }
    }
}
