/*
 * Bundles the identifiers and login values sent with one API action for a voucher, as plain
 * properties.
 */
using System;

namespace TelbeDex
{
    public class EInvoiceAPI
    {
        /// <summary>
        /// iFocusCDID is Int64 while iVoucherType is int, so copying the id into a 32-bit field
        /// needs a range check.
        /// </summary>
        public Int64 iFocusCDID { get; set; }
        public int iVoucherType { get; set; }

        public string sVoucherNo { get; set; }

        public string sCompanyCode { get; set; }

        public string sGSTIN { get; set; }

        public string sUserName { get; set; }

        public string sPassword { get; set; }

        public string sClientId { get; set; }
        public string sClientSecret { get; set; }

        /// <summary>
        /// sAPIaction is free text; this class does not limit its values.
        /// </summary>
        public string sAPIaction { get; set; }
    }

}
