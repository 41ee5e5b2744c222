/*
 * Defines the container and row shapes for building and reporting returns. G3BData gathers the
 * GSTR-3B results into one object: section lists, report lists of included and excluded vouchers,
 * JSON text and a log path. Other types hold per-place and per-nature supply rows for GSTR-3B,
 * GSTR-4 Excel rows (a fuller variant with tax heads and totals, and a shorter one with an Action
 * string) and tax totals, and GSTR-9 sales and purchase rows. All are property bags, so every
 * collection starts as null and every number starts at 0 until the code filling it assigns a
 * value.
 */
using System;
using System.Collections.Generic;
using TelbeDex;
using TelsaRix.Schema.Models.GSTR3B;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// Every list and string here is null on a new instance. Readers must treat null and an empty
    /// list as different states unless the filler always assigns both.
    /// </summary>
    public class G3BData
    {
        public GSTR3B_Total GSTR3BTotal { get; set; }
        public List<GST3BOutwardSuppliesInwardReverseCharge> lst3BOutwardSuppliesInwardReverseCharge { get; set; }
        /// <summary>
        /// lstEcomSupplies uses the same element type as the outward and reverse-charge list, so
        /// rows can be moved between them without mapping.
        /// </summary>
        public List<GST3BOutwardSuppliesInwardReverseCharge> lstEcomSupplies { get; set; }
        public List<GST3BEligibleITC> lstGST3BEligibleITC { get; set; }
        public List<GST3BPaymentofTax> lst3BGST3BPaymentofTax { get; set; }
        public List<GST3BExemptNilNonGSTInward> lstGST3BExemptNilNonGSTInward { get; set; }

        public List<GST3BInterURCompositionUINSupplies> lst3BInterURCompositionUINSupplies { get; set; }   //InterUR
        /// <summary>
        /// Inputs and capital goods are two lists of the same element type. Which list a row sits
        /// in is the only thing that separates them.
        /// </summary>
        public List<GST3BITC> lstGST3BITConInputsData { get; set; }   //ITC
        public List<GST3BITC> lstGST3BITConCapitalGoodsData { get; set; }  //ITC CapitalGoods

        /// <summary>
        /// Each lstUIN3b row holds three taxable and IGST pairs for one nature and place, instead
        /// of one pair per row.
        /// </summary>
        public List<GST3BInterURCompositionUINSuppliesW> lstUIN3b { get; set; }   //UIN Inter
        
        /// <summary>
        /// The four report lists are independent. Included versus excluded and detail versus
        /// summary are kept apart only by which list is filled.
        /// </summary>
        public List<GSTR1Report> lstVoucherDetails { get; set; }
        public List<GSTR1Report> lstExcludedErrorVoucherDetails { get; set; }
        public List<GSTR1Report> lstSummaryVoucherDetails { get; set; }
        public List<GSTR1Report> lstSummaryExcludedErrorVoucherDetails { get; set; }
        /// <summary>
        /// The JSON results are held as finished strings, not objects. Changing a list after these
        /// strings are built does not change them.
        /// </summary>
        public string IncludedJsonDetails { get; set; }
        public string ExcludedJsonDetails { get; set; }
        public string sLogFilePath { get; set; }
        /// <summary>
        /// Both lists hold B2BIMPRCMInvoices rows, so each entry keeps its payment-day counts and
        /// purchase balance fields.
        /// </summary>
        public List<B2BIMPRCMInvoices> lstJsonNoPayment180DaysInvoices { get; set; }
        public List<B2BIMPRCMInvoices> lstJsonRule37ReversalToReclaimedInvoices { get; set; }

    }

    /// <summary>
    /// One row per nature of supply, with inter-state and intra-state totals kept as separate
    /// doubles.
    /// </summary>
    public class GST3BExemptNilNonGSTInward
    {
        public string NatureofSupplies { get; set; }
        public double InterStateSupplies { get; set; }
        public double IntraStateSupplies { get; set; }
    }

    /// <summary>
    /// One taxable and IGST pair per row, keyed by nature and place of supply together.
    /// </summary>
    public class GST3BInterURCompositionUINSupplies
    {
        public string NatureofSupplies { get; set; }
        public string PlaceofSupply { get; set; }
        public double TaxableValue { get; set; }
        public double IGSTAmount { get; set; }
    }

    /// <summary>
    /// Folds the three natures into one row per place. For example, a place with UR taxable 1000
    /// and IGST 100 plus CT taxable 500 and IGST 50 takes one row here but two rows in the
    /// per-nature type.
    /// </summary>
    public class GST3BInterURCompositionUINSuppliesRevised
    {
        public string PlaceofSupply { get; set; }
        public double TaxableValueUR { get; set; }
        public double IGSTAmountUR { get; set; }
        public double TaxableValueCT { get; set; }
        public double IGSTAmountCT { get; set; }
        public double TaxableValueUN { get; set; }
        public double IGSTAmountUN { get; set; }
    }

    /// <summary>
    /// Keeps NatureofSupplies as well as three value pairs, so one row can hold all three groups
    /// for a given nature and place.
    /// </summary>
    public class GST3BInterURCompositionUINSuppliesW
    {
        public string NatureofSupplies { get; set; }
        public string PlaceofSupply { get; set; }
        public double SMUPTaxableValue { get; set; }
        public double SMUPIGSTAmount { get; set; }
        public double SMCTPTaxableValue { get; set; }
        public double SMCTPIGSTAmount { get; set; }
        public double UINTaxableValue { get; set; }
        public double UINIGSTAmount { get; set; }
    }
    #region GSTR4 Classes 

    /// <summary>
    /// An empty class with no members.
    /// </summary>
    public class GSTR4
    {

    }

    /// <summary>
    /// Totals are grouped by the suffix of each section. The IMPS group has only IGST and Cess.
    /// TotalIGSTB2B and Total_IGSTB2B are independent properties, so a value written to one is not
    /// seen through the other.
    /// </summary>
    public class TotalTaxesValues
    {
        public double Total_IGSTB2B { get; set; }
        public double Total_CGSTB2B { get; set; }
        public double TotalIGSTB2B { get; set; }
        public double Total_SGSTB2B { get; set; }
        public double Total_CessB2B { get; set; }


        public double Total_IGSTB2BUR { get; set; }
        public double Total_CGSTB2BUR { get; set; }
        public double Total_SGSTB2BUR { get; set; }
        public double Total_CessB2BUR { get; set; }


        public double Total_IGSTIMPS { get; set; }
        public double Total_CessIMPS { get; set; }

        public double Total_IGSTCDNR { get; set; }
        public double Total_CGSTCDNR { get; set; }
        public double Total_SGSTCDNR { get; set; }
        public double Total_CessCDNR { get; set; }

        public double Total_IGSTCDNUR { get; set; }
        public double Total_CGSTCDNUR { get; set; }
        public double Total_SGSTCDNUR { get; set; }
        public double Total_CessCDNUR { get; set; }
    }
    /// <summary>
    /// All report lists and the totals object start null. GSTR4ATADJReport and GSTR4ATReport share
    /// one element type and differ only by which list a row is placed in.
    /// </summary>
    public class GSTR4Reports
    {
        public List<ExcelGSTR4B2BInvoicesLyte> GSTR4B2BReport { get; set; }
        public List<ExcelGSTR4B2BURInvoicesLyte> GSTR4B2BURReport { get; set; }
        public List<ExcelGSTR4IMPSInvoicesLyte> GSTR4IMPReport { get; set; }
        public List<ExcelGSTR4CDNRInvoicesLyte> GSTR4CDNRReport { get; set; }
        public List<ExcelGSTR4CDNURInvoicesLyte> GSTR4CDNURReport { get; set; }
        public List<ExcelGSTR4ATADJInvoicesLyte> GSTR4ATADJReport { get; set; }
        public List<ExcelGSTR4ATADJInvoicesLyte> GSTR4ATReport { get; set; }
        public List<ExcelTXOSLyte> lstGSTR4TXOS { get; set; }
        public TotalTaxesValues objTotaltaxValues { get; set; }
    }

    /// <summary>
    /// Unlike ExcelGSTR4B2BInvoices, this variant carries separate IGST, CGST and SGST amounts plus
    /// per-row invoice and supplier counts. It has no Action field.
    /// </summary>
    public class ExcelGSTR4B2BInvoicesLyte
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string InvType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double TotalInvoiceValue { get; set; }
        /// <summary>
        /// TotalInvoices and TotalSuppliers are int counts, while TotalInvoiceValue is a double
        /// sum.
        /// </summary>
        public int TotalInvoices { get; set; }
        public int TotalSuppliers { get; set; }

    }
    public class ExcelGSTR4B2BURInvoicesLyte
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
    }

    public class ExcelGSTR4IMPSInvoicesLyte
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public int TotalInvoices { get; set; }
        public double TotalInvoiceValue { get; set; }
    }
    public class ExcelGSTR4CDNRInvoicesLyte
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string PreGST { get; set; }
        public string DocType { get; set; }
        public string SupplyType { get; set; }
        public string ReverseCharge { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public double TotalInvoiceValue { get; set; }
        public int TotalInvoices { get; set; }
        public int TotalSuppliers { get; set; }

    }
    public class ExcelGSTR4CDNURInvoicesLyte
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string PreGST { get; set; }
        public string DocType { get; set; }
        public string SupplyType { get; set; }
        public string InwardSupplyType { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        public int TotalInvoices { get; set; }
        public double TotalInvoiceValue { get; set; }
    }
    /// <summary>
    /// This variant carries an Action string and only Cess among the tax heads, with no separate
    /// IGST, CGST or SGST amounts.
    /// </summary>
    public class ExcelGSTR4B2BInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string InvType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
    public class ExcelGSTR4B2BURInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
    public class ExcelGSTR4IMPSInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public string PlaceofSupply { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
    public class ExcelGSTR4CDNRInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string DocType { get; set; }
        public string SupplyType { get; set; }
        public string ReverseCharge { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }

        public string Action { get; set; }
    }
    public class ExcelGSTR4CDNURInvoices
    {
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        public string AdjInvDate { get; set; }
        public string DocType { get; set; }
        public string SupplyType { get; set; }
        public string InwardSupplyType { get; set; }
        public double InvValue { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }
    /// <summary>
    /// Has no invoice number or date. Rows are identified only by place of supply, supply type and
    /// rate.
    /// </summary>
    public class ExcelGSTR4ATADJInvoices
    {
        public string PlaceofSupply { get; set; }
        public string SupplyType { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string Action { get; set; }
    }

    /// <summary>
    /// Row is an int position paired with one turnover figure.
    /// </summary>
    public class ExcelTXOS
    {
        public int Row { get; set; }
        public double Turnover { get; set; }
    }

    /// <summary>
    /// All three values are strings, so the financial year and tax period are not parsed or checked
    /// here.
    /// </summary>
    public class ExcelHome
    {
        public string GSTIN { get; set; }
        public string FinancialYear { get; set; }
        public string TaxPeriod { get; set; }
    }
    #endregion

    #region GSTR9 Classes 
    /// <summary>
    /// No access modifier, so the class is internal to its assembly. Its public constructor does
    /// not make it visible outside.
    /// </summary>
    class GSTR9
    {
        public GSTR9() { }
    }

    /// <summary>
    /// Amounts here are decimal, unlike the double amounts elsewhere. PlaceofSupply is an int code
    /// rather than the text used on other rows, and RMonth is a string.
    /// </summary>
    public class GSTR9SalesPurchase
    {
        public string Document { get; set; }
        public string BusinessType { get; set; }
        public int TypeofTaxpayers { get; set; }
        public string ExportType { get; set; }
        public string TypeofPurchase { get; set; }
        public string ProdCategory { get; set; }
        public string ProdType { get; set; }
        public decimal CGSTAmount { get; set; }
        public decimal SGSTAmount { get; set; }
        public decimal IGSTAmount { get; set; }
        public decimal Cess { get; set; }
        public decimal TaxableValue { get; set; }
        public string RMonth { get; set; }
        public int PlaceofSupply { get; set; }
    }
    #endregion
}
