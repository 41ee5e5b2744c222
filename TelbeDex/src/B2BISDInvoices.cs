/*
 * Holds one invoice line as a mutable record made only of auto-properties, so all checking and
 * arithmetic happen in the code that fills or reads it. Many values come in pairs: a raw value and
 * an int Valid* companion, such as GSTIN with ValidGSTIN, Rate with ValidRate and InvValue with
 * ValidInvValue. This lets a check store its result next to the data it checked. Amounts are
 * double, while tx_i, tx_c, tx_s and tx_cs are decimal, so moving values between the two groups
 * needs an explicit conversion.
 */
using System;

namespace TelbeDex
{
    public class B2BISDInvoices
    {
                public int VType { get; set; }
                public string VName { get; set; }
                public string InvNo { get; set; }
                /// <summary>
                /// Formatted
                /// </summary>
                public string InvDate { get; set; }
                /// <summary>
                /// Unset int fields such as this read as 0 and unset strings read as null, not
                /// empty, so a reader cannot tell a check that returned 0 from one that never ran.
                /// </summary>
                public int ValidCustomerType { get; set; }
                public string ProdCategory { get; set; }
                public string EComProduct { get; set; }
                public string ProdType { get; set; }
                public int ValidProduct { get; set; }
                public string Units { get; set; }
                public string FUnits { get; set; }
                public string GSTIN { get; set; }
                public int ValidGSTIN { get; set; }
                public int TypeofTaxpayers { get; set; }
                public int ValidTypeofTaxpayers { get; set; }
                public double InvValue { get; set; }
                public int ValidInvValue { get; set; }
                /// <summary>
                /// IGST and IGSTAmount are separate properties, and nothing here derives one from
                /// the other, so each must be assigned on its own; the same holds for the CGST and
                /// SGST pairs.
                /// </summary>
                public double IGST { get; set; }
                public double IGSTAmount { get; set; }
                public double CGST { get; set; }
                public double CGSTAmount { get; set; }
                public double SGST { get; set; }
                public double SGSTAmount { get; set; }
                public double Rate { get; set; }
                public int ValidRate { get; set; }
                public double TaxableValue { get; set; }
                public double Cess { get; set; }
                public double RoundOff { get; set; }
                public string PlaceofSupply { get; set; }
                public int ValidPlaceofSupply { get; set; }
                /// <summary>
                /// This is the integer counterpart of PlaceofSupply; the two are independent, so
                /// code that changes one must update the other itself.
                /// </summary>
                public int iPlaceofSupply { get; set; }
                /// <summary>
                /// This int sits beside ValidGSTIN as a separate property, and nothing here keeps
                /// the two in step.
                /// </summary>
                public int ValidateGSTIN { get; set; }
                public string SupplyType { get; set; }
                public string State { get; set; }
                /// <summary>
                /// Related to Stock Journal Input Stock Item
                /// </summary>
                public int iState { get; set; }
                public string BusinessType { get; set; }
                public string ReverseCharge { get; set; }
                public string BillofEntryNo { get; set; }
                public int ValidBillofEntryNo { get; set; }
                public string BillofEntryDate { get; set; }
                public double BillofEntryVal { get; set; }
                public int ValidBillofEntryVal { get; set; }
                public string BillNo { get; set; }
                public int ValidBillNo { get; set; }
                public int RCMCalculate { get; set; }
                public string BillDate { get; set; }
                public string TypeofPurchase { get; set; }
                public string HSN { get; set; }
                public string Product { get; set; }
                /// <summary>
                /// Total Quantity as per Input Item
                /// </summary>
                public double Quantity { get; set; }
                /// <summary>
                /// Gross/Net Partial
                /// </summary>
                public double Gross { get; set; }
                /// <summary>
                /// Single Rate Gross. This is for validating IGST
                /// </summary>
                public double IndtaGross { get; set; }

        public string NatureofDocument { get; set; }
        public int IsIGST { get; set; }
        public int ValidIsIGST { get; set; }
        public int iStatus { get; set; }
                public string CustomerVendorCode { get; set; }
                public string SalesPurAccountCode { get; set; }
                public string ProductCode { get; set; }
                public string CustBType { get; set; }
                public int LogType { get; set; }
                public int iShippingDetails { get; set; }
                public string CustomerVendor { get; set; }
                public string SalesPurAccount { get; set; }
                public int AccountType { get; set; }
                public string InvType { get; set; }
                public string flag { get; set; }
                public string chksum { get; set; }

        /// <summary>
        /// These fields are decimal, unlike the double amounts above; an explicit cast from double
        /// throws OverflowException for NaN, infinity or out-of-range values.
        /// </summary>
        public decimal tx_i { get; set; }
        public decimal tx_c { get; set; }
        public decimal tx_s { get; set; }
        public decimal tx_cs { get; set; }
        public string elg { get; set; }
        public string is_sez { get; set; }
        public string port_code { get; set; }
        /// <summary>
        /// Action and Filing default to 0 when never assigned.
        /// </summary>
        public int Action { get; set; }
        public int Filing { get; set; }
    }
}
