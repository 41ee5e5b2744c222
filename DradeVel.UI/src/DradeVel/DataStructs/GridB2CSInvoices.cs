/*
 * Carries the same set of invoice-row values as a bare property bag that only stores what callers
 * assign and computes nothing. IGST, CGST and SGST are stored separately from IGSTAmounts,
 * CGSTAmounts and SGSTAmounts, and nothing here links them, so callers must keep each pair
 * consistent.
 */
using System;

namespace DradeVel.DataStructs
{
    public class GridB2CSInvoices
    {
        public string BusinessType { get; set; }
        public string Document { get; set; }
        public string PlaceofSupply { get; set; }
        public string Supply { get; set; }
        public double TaxableValue { get; set; }
        public double Discount { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }

        public string Type { get; set; }
        public string Partytype { get; set; }
        public string VType { get; set; }
        public string GSTIN { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string Partical { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public double InvValue { get; set; }
        public double Cess { get; set; }
        public double Rate { get; set; }
        public string InvDate { get; set; }
        public string EcomTIN { get; set; }
        public string ClaimRefund { get; set; }
        public string ReverseCharge { get; set; }
        public string BillArea { get; set; }
        public string ShippingName { get; set; }
        public string ShippingCountry { get; set; }
        public long PADate { get; set; }
        public string POINo { get; set; }
        public string CleareanceorAirport { get; set; }
        public string ExportType { get; set; }

        /// <summary>
        /// These four totals are independent doubles; no property here sums them or relates them to
        /// TaxableValue or InvValue.
        /// </summary>
        public double CGSTAmounts { get; set; }
        public double SGSTAmounts { get; set; }
        public double IGSTAmounts { get; set; }
        public double CessAmount { get; set; }

    }
}
