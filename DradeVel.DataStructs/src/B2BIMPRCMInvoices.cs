/*
 * Holds one inward or outward document row, or one line of it, as a bag of auto-implemented
 * properties. The properties cover voucher identity, party and GSTIN details, product and HSN
 * data, and tax heads as rates and amounts. They also cover bill-of-entry data, purchase and
 * payment figures for the same bill, and filing and status fields. The class has no logic, so
 * every derived value (totals, validity, status) is stored as given and never recomputed. The two
 * list properties let a row carry nested check results. G3BData keeps lists of this type, so one
 * instance can move from a return query into those result lists unchanged.
 */
using System;
using System.Xml.Serialization;

namespace DradeVel.DataStructs
{
  public  class B2BIMPRCMInvoices
    {
        // 016's GSTR2AW.cs (the not-available check): the TDS/TCS flags and version of a row, the voucher's
        // number and date as its documents list keeps them
        public int TDSApplicable { get; set; }
        public int TCSApplicable { get; set; }
        public string sVersion { get; set; }
        public int iVch_No { get; set; }
        /// <summary>
        /// VoucherDate is an int here but a string on ATADJAT3BInvoices. Mapping between the two
        /// classes needs a conversion in each direction.
        /// </summary>
        public int VoucherDate { get; set; }
        // BLGSTR2B's rows: the voucher type (VDocTag, iVoucherType), place of supply and state code,
        // the document kind; the lines a failed check returns (products without their settings, invoices
        // with negative amounts)
        public int VDocTag { get; set; }
        public int iVoucherType { get; set; }
        public string PlcSpl { get; set; }
        public string StateCode { get; set; }
        public string DocumentType { get; set; }
        public string DocType2 { get; set; }
        /// <summary>
        /// Both lists are null until assigned, not empty. InvNofromConfig holds rows of this same
        /// class, so each nested row can carry its own lists. Any code walking them must stop at
        /// null.
        /// </summary>
        public System.Collections.Generic.List<ValidateProduct> ConfigUpdatename { get; set; }
        public System.Collections.Generic.List<B2BIMPRCMInvoices> InvNofromConfig { get; set; }
        // the annual return's (BLGSTR9.GSTR3BData) rows: the key a purchase debit note shares with the bill it
        // offsets in the 180-day reversal (a KeyID column of the debit notes' query), and the business
        // type it files an inward row under
        public int KeyID { get; set; }
        public string BType { get; set; }
        public int iDate { get; set; }
        // the GSTR-4 offline JSON's (016's GSTR4OfflineW.JsonExcelRowUpdates) line: its bill type (an amendment marks it
        // amended), the note type and document it files under
        public string BillType { get; set; }
        public int bAmended { get; set; }
        public string DocType { get; set; }
        public string Document { get; set; }
        public int iHeaderId { get; set; }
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
        /// <summary>
        /// ValidGSTIN and ValidateGSTIN are two independent ints, and setting one leaves the other
        /// at its own value.
        /// </summary>
        public int ValidateGSTIN { get; set; }
        public int TypeofTaxpayers { get; set; }
        public int ValidTypeofTaxpayers { get; set; }
        public double InvValue { get; set; }
        public int ValidInvValue { get; set; }
        /// <summary>
        /// Each tax head has a rate-like field (IGST, CGST, SGST) and a separate amount field.
        /// Neither is computed from the other or from TaxableValue.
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
        /// <summary>
        /// InvValue is stored, not derived. It can disagree with TaxableValue plus taxes, Cess,
        /// RoundOff and OtherCharges minus Discount unless the code that fills it keeps them
        /// aligned.
        /// </summary>
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string PlaceofSupply { get; set; }
        public int ValidPlaceofSupply { get; set; }
        public int iPlaceofSupply { get; set; }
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
        public string sErrorLog { get; set; }
        public string CustomerVendorCode { get; set; }
        public string CustomerVendorEMail { get; set; }
        public string SalesPurAccountCode { get; set; }
        public string ProductCode { get; set; }
        public string CustBType { get; set; }
        public int LogType { get; set; }
        public int iShippingDetails { get; set; }
        /// <summary>
        /// MonthYear is a string, while iDate and iPmtDate are ints. Period and date comparisons
        /// must parse or convert first.
        /// </summary>
        public string MonthYear { get; set; }
        public int ITCEligible { get; set; }
        /// <summary>
        /// The current and previous-month no-payment day counts are plain ints. Nothing stops them
        /// from being negative or out of order.
        /// </summary>
        public int iNoPaymentDays { get; set; }
        public int iPrevMonthNoPaymentDays { get; set; }

        /// <summary>
        /// These purchase-side figures are held beside the row's own tax fields. Balance and
        /// reference amounts are not recalculated when the tax or payment fields change.
        /// </summary>
        public double PurNetAmount { get; set; }
        public double PurIGSTAmount { get; set; }
        public double PurCGSTAmount { get; set; }
        public double PurSGSTAmount { get; set; }
        public double PurCess { get; set; }
        public double PurBalanceAmount { get; set; }
        public double PurNewRefAmount { get; set; }
        public double PmtAdjRefAmount { get; set; }
        public int PurRef { get; set; }
        public double PurPmtAdjAmount { get; set; }
        public int iPmtDate { get; set; }
        public string CustomerVendor { get; set; }
        public string SalesPurAccount { get; set; }
        public int AccountType { get; set; }
        public string InvType { get; set; }
        public string flag { get; set; }
        public string chksum { get; set; }

        /// <summary>
        /// These four amounts are decimal while the rest are double. C# has no implicit conversion
        /// between decimal and double in either direction, so moving a value across needs a cast.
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
        /// iRevChrg is an int flag and ReverseCharge is a string. They are set separately and can
        /// disagree.
        /// </summary>
        public int iRevChrg { get; set; }
        public int iITCAvbl { get; set; }
        public int iVoucherITCAvbl { get; set; }
        public string TypeofVoucher { get; set; }
    }
}
