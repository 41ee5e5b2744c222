using System.Collections.Generic;
using DradeVel.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// What the annual return (GSTR-9) is computed from, as BLGSTR9's queries give it for the
    /// period: the sales and purchases, their notes, the receipts and payments (advances), the
    /// HSN rows, the self invoices, the GSTR-3B ITC lines of BLGSTR9.FillGSTR3BData (Rule 37,
    /// the capital goods' reversal) and the figures entered and saved before (GetGSTR9Data).
    /// </summary>
    public class GSTR9Sources
    {
        public List<GSTR9SalesPurchase> lstSalesPurchase = new List<GSTR9SalesPurchase>();
        public List<GSTR9Returns> lstReturns = new List<GSTR9Returns>();
        public List<GSTR9RctPmts> lstRctPmts = new List<GSTR9RctPmts>();
        public List<GSTR9HSN> lstHSN = new List<GSTR9HSN>();
        public List<SelfInvoices> lstSelfInvoices = new List<SelfInvoices>();
        public List<GST3BITC> lstITC = new List<GST3BITC>();
        public List<GSTR9Data> lstSaved = new List<GSTR9Data>();
    }
}
