/*
 * Holds one GSTR2A supplier invoice with its items. Most fields carry only Required, with lengths
 * or patterns on a few strings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR2A
{
    public class B2bInv
    {
        /// <summary>
        /// Allows 1 to 64 letters or digits. Punctuation such as '-' or '/' fails the pattern.
        /// </summary>
        [Required, Display(Name = "Invoice Check sum value"), MaxLength(64), RegularExpression("^[a-zA-Z0-9]+$")]
        public string chksum { get; set; }

        /// <summary>
        /// Only letters and digits are allowed, so "INV-01" is rejected.
        /// </summary>
        [Required, Display(Name = "Supplier Invoice Number"), MaxLength(50), RegularExpression("^[a-zA-Z0-9]+$")]
        public string inum { get; set; }

        /// <summary>
        /// Expects dd-mm-yyyy with years 1900 to 2099: 05-11-2019 matches, while 5-11-2019 and
        /// 05/11/2019 do not.
        /// </summary>
        [Required, Display(Name = "Supplier Invoice Date"), RegularExpression(@"^((0[1-9]|[12][0-9]|3[01])[-](0[1-9]|1[012])[-]((19|20)\d\d))*$")]
        public string idt { get; set; }

        [Required, Display(Name = "Supplier Invoice Value")]
        public decimal val { get; set; }

        /// <summary>
        /// Only the length is capped at two. No pattern limits the characters.
        /// </summary>
        [Required, Display(Name = "Place of supply"), MaxLength(2)]
        public string pos { get; set; }

        [Required, Display(Name = "Reverse Charge")]
        public string rchrg { get; set; }

        [Required, Display(Name = "Invoice type"), MaxLength(5)]
        public string inv_typ { get; set; }

        /// <summary>
        /// Not Required, so a missing value stays 0.
        /// </summary>
        [Display(Name = "Differential percentage")]
        public decimal diff_percent { get; set; }

        /// <summary>
        /// Required fails only on null. An empty item list passes.
        /// </summary>
        [Required, Display(Name = "items")]
        public List<Itm> itms { get; set; }
    }
}
