/*
 * Groups a voucher's settings with its list of field mappings and a range of two 64-bit bounds, as
 * plain properties with no behaviour.
 */
using System;
using System.Collections.Generic;

namespace TelbeDex
{
    public class EInvoice
    {
        public int iEInvoiceSId { get; set; }
        public int iVType { get; set; }
        public int iVoucherType { get; set; }
        public string sVoucherNo { get; set; }
        public string sVoucherName { get; set; }
        public bool bExpImpType { get; set; }
        public int iVMCount { get; set; }
        public bool bBTypeselection { get; set; }
        /// <summary>
        /// The property shares its type's name, which C# allows; it starts null, so assign a list
        /// before adding to it.
        /// </summary>
        public List<EInvoiceMapping> EInvoiceMapping { get; set; }
        /// <summary>
        /// The bounds are Int64 rather than DateTime, so their encoding is fixed by whoever fills
        /// them.
        /// </summary>
        public Int64 lFromDate { get; set; }
        public Int64 lToDate { get; set; }
    }
}
