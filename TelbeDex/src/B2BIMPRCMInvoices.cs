/*
 * Holds one invoice line in a wide mutable record: identity, party, tax rates and amounts,
 * bill-of-entry data, payment tracking and filing flags. The class runs no code. Any rule linking
 * its fields, such as amounts matching a rate or a Valid flag matching its value, must be kept by
 * whoever fills it. An unassigned string stays null and an unassigned number stays zero.
 */
using TelsaRix.Schema;
using System;

namespace TelbeDex
{
    public class B2BIMPRCMInvoices
    {
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        /// <summary>
        /// Each Valid-prefixed int sits beside the field whose name it shares, such as ValidGSTIN
        /// beside GSTIN and ValidRate beside Rate. Nothing here sets it, so it reads 0 until a
        /// caller writes a value.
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
        /// IGST and IGSTAmount are independent doubles, as are the CGST and SGST pairs. Neither is
        /// derived from the other or from TaxableValue here.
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
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string PlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        /// <summary>
        /// iPlaceofSupply is stored apart from PlaceofSupply, so code that changes one must change
        /// the other itself.
        /// </summary>
        public int iPlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public string State { get; set; }
        public int iState { get; set; }
        public string BusinessType { get; set; }
        public string ReverseCharge { get; set; }
        public string BillofEntryNo { get; set; }
        public int ValidBillofEntryNo { get; set; }
        /// <summary>
        /// Dates such as BillofEntryDate, BillDate and InvDate are plain strings with no format
        /// check. iDate and iPmtDate hold separate ints that are not kept in step with them.
        /// </summary>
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
        public double Quantity { get; set; }
        public double Gross { get; set; }
        public double IndtaGross { get; set; }
        public string NatureofDocument { get; set; }
        public int IsIGST { get; set; }
        public int ValidIsIGST { get; set; }
        public int iStatus { get; set; }
        public string sErrorLog { get; set; }
        public string CustomerVendorCode { get; set; }
        public string SalesPurAccountCode { get; set; }
        public string CustomerVendorEMail { get; set; }
        public string ProductCode { get; set; }
        public string CustBType { get; set; }
        public int LogType { get; set; }
        public int iShippingDetails { get; set; }
        public string MonthYear { get; set; }
        public int ITCEligible { get; set; }
        public int iNoPaymentDays { get; set; }
        public int iPrevMonthNoPaymentDays { get; set; }
        /// <summary>
        /// The purchase totals are doubles, so sums should be compared with a tolerance: 0.1 + 0.2
        /// evaluates to 0.30000000000000004, not 0.3.
        /// </summary>
        public double PurNetAmount { get; set; }
        public double PurBalanceAmount { get; set; }
        public double PurIGSTAmount { get; set; }
        public double PurCGSTAmount { get; set; }
        public double PurSGSTAmount { get; set; }
        public double PurCess { get; set; }
        public int iDate { get; set; }
        public double PurNewRefAmount { get; set; }
        public double PmtAdjRefAmount { get; set; }
        public int PurRef { get; set; }
        public double PurPmtAdjAmount { get; set; }
        public int iPmtDate { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public int ValidateGSTIN { get; set; }
        public int AccountType { get; set; }
        public string InvType { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }
        /// <summary>
        /// tx_i, tx_c, tx_s and tx_cs are decimal while the other amounts are double. C# needs an
        /// explicit cast from double to decimal, and that cast throws OverflowException for NaN,
        /// infinity or a value beyond decimal's range.
        /// </summary>
        public decimal tx_i { get; set; }
        public decimal tx_c { get; set; }
        public decimal tx_s { get; set; }
        public decimal tx_cs { get; set; }
        public string elg { get; set; }
        public string is_sez { get; set; }
        public string port_code { get; set; }
        public int Action { get; set; }
        public int Filing { get; set; }
        public int iFilingStatus { get; set; }
        public string FiledDate { get; set; }
        /// <summary>
        /// iRevChrg, iITCAvbl and iVoucherITCAvbl are ints stored beside the string ReverseCharge
        /// and the int ITCEligible, and none of them is derived from another.
        /// </summary>
        public int iRevChrg { get; set; }
        public int iITCAvbl { get; set; }
        public int iVoucherITCAvbl { get; set; }
        public string TypeofVoucher { get; set; }
    }
}
