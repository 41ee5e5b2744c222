/*
 * Holds one voucher row as a flat set of auto-implemented properties with no behaviour. The row
 * covers voucher identity and dates, party and place-of-supply details, tax amounts and rates for
 * each tax head, adjustment and reference amounts, and status and error fields. A new instance has
 * all ints and doubles at 0 and all strings at null. So an amount that was never set cannot be
 * told apart from a real zero.
 */
using System;
using System.Xml.Serialization;

namespace DradeVel.DataStructs
{
    public class ATADJAT3BInvoices
    {
        // 016's GSTR2AW.cs (the not-available check): the row's version
        public string sVersion { get; set; }
        public int MultiEntity { get; set; }
        /// <summary>
        /// iDate is an int, while VoucherDate and BillDate are strings. Nothing ties them together,
        /// so whoever fills the row must set each one and keep them consistent.
        /// </summary>
        public int iDate { get; set; }
        public string SalPurInvNo { get; set; }
        public string SalPurInvVName { get; set; }
        public string VName { get; set; }
        public int VType { get; set; }
        public string VoucherNo { get; set; }
        public string VoucherDate { get; set; }
        public string NatureofDocument { get; set; }
        /// <summary>
        /// PlaceofSupply, iPlaceofSupply and ValidPlaceofSupply are separate properties. Writing
        /// the text form does not update the numeric code or the validity value.
        /// </summary>
        public string PlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        /// <summary>
        /// Amounts and rates are doubles, so sums of decimal fractions can drift. For example, 0.1
        /// + 0.2 gives 0.30000000000000004, so round before comparing or totalling.
        /// </summary>
        public double TaxableValue { get; set; }
        public double CSGSTAmount { get; set; }
        public double CSGSTRate { get; set; }
        public double IGSTAmount { get; set; }
        public double IGSTRate { get; set; }
        public double CGSTAmount { get; set; }
        public double CGSTRate { get; set; }
        public double SGSTAmount { get; set; }
        public double SGSTRate { get; set; }
        public double CessRate { get; set; }
        public double Rate { get; set; }
        public int ValidRate { get; set; }
        public double Cess { get; set; }
        public double AdjAmount { get; set; }
        public double NewRefAmount { get; set; }
        public int ValidCustomerType { get; set; }
        public string CustomerName { get; set; }
        public string GSTIN { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public int InclusiveTaxYH { get; set; }
        public string BusinessType { get; set; }
        public double NetAmount { get; set; }
        public int NilTax { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public string Product { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int iStatus { get; set; }
        public string sErrorLog { get; set; }
        public string flag { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        /// <summary>
        /// Action is an int here but a string on the Excel GSTR-4 row classes. Copying a value
        /// between them needs an explicit conversion.
        /// </summary>
        public int Action { get; set; }
        public int Filing { get; set; }
    }
}
