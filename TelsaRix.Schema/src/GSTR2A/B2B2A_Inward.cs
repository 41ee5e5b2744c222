/*
 * Wraps a list of inward B2B supplier records. The list has no attributes and may be null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelsaRix.Schema.Models.GSTR2A
{
    public class B2B2A_Inward
    {
        public List<B2B_Inward> b2b { get; set; }
    }
}
