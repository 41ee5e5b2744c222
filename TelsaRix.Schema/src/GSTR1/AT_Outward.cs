/*
 * Holds one GSTR1 advance-tax entry: a recipient state code, an INTER or INTRA supply type and a
 * list of ATmDet rate rows, checked by data-annotation attributes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR1
{
    public class AT_Outward
    {
        /// <summary>
        /// The pattern accepts 01 to 38, 97 and 99, so 00, 39 and 98 fail. Min and max length of 2
        /// make the length exactly two.
        /// </summary>
        [Required, Display(Name = "Recipient state code"),MinLength(2, ErrorMessage = "Recipient state code length must be 2."),MaxLength(2, ErrorMessage = "Recipient state code length can not exceed 2."),RegularExpression(@"^(3[0-8]|[12][0-9]|0[1-9]|97|99)$", ErrorMessage = "Recipient state code is not valid.")]
        public string pos { get; set; }

        /// <summary>
        /// (?-i) turns off case-insensitive matching, so only upper-case INTER or INTRA match, and
        /// "inter" fails.
        /// </summary>
        [Required, Display(Name = "Supply Type of invoice"),MinLength(5,ErrorMessage="Supply Type of invoice length must be 5."),MaxLength(5,ErrorMessage = "Supply Type of invoice length can not exceed 5."), RegularExpression("^(?-i)(INTER|INTRA)$", ErrorMessage = "Supply Type of invoice is not valid.It allows only (INTER/INTRA)'.")]
        public string sply_ty { get; set; }

        /// <summary>
        /// Required fails only when the list is null. An empty list passes.
        /// </summary>
        [Required, Display(Name = "Item Details")]
        public List<ATmDet> itms { get; set; }

        /// <summary>
        /// Neither error field has attributes, so both may be null.
        /// </summary>
        public string error_cd { get; set; }

        public string error_msg { get; set; }

    }
}
