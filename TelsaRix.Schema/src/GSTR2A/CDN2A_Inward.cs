using System.Collections.Generic;

namespace TelsaRix.Schema.Models.GSTR2A
{
    /// <summary>
    /// The portal's GSTR-2A credit/debit notes answer: the notes per supplier under one property,
    /// as B2B2A_Inward holds the invoices.
    /// </summary>
    public class CDN2A_Inward
    {
        public List<CDN_Inward> cdn { get; set; }
    }
}
