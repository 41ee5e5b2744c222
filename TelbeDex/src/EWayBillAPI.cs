/*
 * Carries identifiers and login values for one API action. It has the same properties as
 * EInvoiceAPI except the client id and client secret.
 */
using System;

namespace TelbeDex
{
    public class EWayBillAPI
    {
        public Int64 iFocusCDID { get; set; }
        public int iVoucherType { get; set; }

        public string sVoucherNo { get; set; }

        public string sCompanyCode { get; set; }

        public string sGSTIN { get; set; }

        public string sUserName { get; set; }

        public string sPassword { get; set; }

        public string sAPIaction { get; set; }
    }
}
