/*
 * Holds one document row with the same core field set as B2BIMPRCMInvoices: voucher and invoice
 * identity, party, GSTIN and product details, tax rates and amounts, and bill-of-entry data. It
 * also has checksum, decimal tax and filing fields. It lacks the version, error-log,
 * purchase-payment and nested-list properties, so copying rows between the two classes drops those
 * values. All fields start at CLR defaults (0 or null).
 */
using System;
using System.Xml.Serialization;

namespace DradeVel.DataStructs
{
  public  class B2BISDInvoices
    {
        public int VType { get; set; }
        public string VName { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public int ValidCustomerType { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public int ValidProduct { get; set; }
        public string Units { get; set; }
        public string FUnits { get; set; }
        public string GSTIN { get; set; }
        public int ValidGSTIN { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int ValidTypeofTaxpayers { get; set; }
        /// <summary>
        /// InvValue and ValidInvValue are stored values. Nothing here checks that InvValue matches
        /// TaxableValue plus the tax amounts.
        /// </summary>
        public double InvValue { get; set; }
        public int ValidInvValue { get; set; }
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
        public int iPlaceofSupply { get; set; }
        /// <summary>
        /// ValidateGSTIN sits beside ValidGSTIN as a separate int. Code reading GSTIN validity must
        /// know which one its source fills.
        /// </summary>
        public int ValidateGSTIN { get; set; }
        public string SupplyType { get; set; }
        public string State { get; set; }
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
        public double Quantity { get; set; }
        public double Gross { get; set; }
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
       /// tx_i, tx_c, tx_s and tx_cs are decimal while IGSTAmount and the other amounts are double.
       /// Copying between them needs an explicit cast.
       /// </summary>
       public decimal tx_i { get; set; }
        public decimal tx_c { get; set; }
       public decimal tx_s { get; set; }
       public decimal tx_cs { get; set; }
       public string elg { get; set; }
       public string is_sez { get; set; }

       public string port_code { get; set; }

       /// <summary>
       /// Action and Filing are ints, matching B2BIMPRCMInvoices but not the string Action on the
       /// Excel GSTR-4 classes.
       /// </summary>
       public int Action { get; set; }
       public int Filing { get; set; }
    }

}
