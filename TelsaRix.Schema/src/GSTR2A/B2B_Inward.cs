/*
 * Holds one GSTR2A supplier record: counterparty identifier, filing status and its invoice list.
 * Error code and message travel alongside.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR2A
{
    public partial class B2B_Inward
    {
        /// <summary>
        /// Required on a string rejects null, empty and whitespace-only text. No length or pattern
        /// check applies here.
        /// </summary>
        [Required, Display(Name = "GSTIN/UID of the Receiver taxpayer/UN, Govt Bodies")]
        public string ctin { get; set; }

        [Required, Display(Name = "counter party Filing Status")]
        public string cfs { get; set; }

        /// <summary>
        /// Required fails only on a null list. An empty list is accepted.
        /// </summary>
        [Required, Display(Name = "Invoice Details")]
        public List<B2bInv> inv { get; set; }

        public string error_cd { get; set; }

        public string error_msg { get; set; }
    }
}
