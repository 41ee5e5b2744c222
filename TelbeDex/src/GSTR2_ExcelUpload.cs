using System;

namespace TelbeDex
{
    #region B2B Invoices
    /// <summary>
    /// One B2B row from a GSTR-2 spreadsheet. Amounts are double, unlike the decimal report types.
    /// </summary>
    public class G2ExcelB2BInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        /// <summary>
        /// Validate Date
        /// </summary>
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        /// <summary>
        /// Validate BillLedgerState
        /// </summary>
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// Either Y or N
        /// </summary>
        public string ReverseCharge { get; set; }
        /// <summary>
        /// Either R or DE
        /// NOT to be exported to JSON
        /// </summary>
        public string InvType { get; set; }
        /// <summary>
        /// Validate GstDetails
        /// </summary>
        public double Rate { get; set; }
        /// <summary>
        /// Validate Inv Value
        /// </summary>
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        /// <summary>
        /// Impres Personal ("IS" or "IP" or "IC" or "IO")
        /// -- Reason IS-Inputs or input services for further business sale,IP-Personal consumption,IC-Impress to Capital A/C
        /// Eligible ("Y" or 
        /// In-Eligible("N")
        /// NA" and if Reverse charge 'Y' then 'NA' otherwise follow aove
        /// 
        /// As of now not to be exported
        /// </summary>
        public string Eligibility { get; set; }
        /// <summary>
        /// Export only if Eligibility field contains data (I.e. 'Y')
        /// </summary>
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
        
            }
    #endregion

    #region B2B UR Invoices
    /// <summary>
    /// Unregistered-supplier row. It has CustomerName in place of GSTIN and no ReverseCharge field.
    /// </summary>
    public class G2ExcelB2BURInvoices
    {
        public string CustomerName { get; set; }
        public string InvNo { get; set; }
        /// <summary>
        /// Validate Date
        /// </summary>
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        /// <summary>
        /// Validate BillLedgerState
        /// </summary>
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// Either R or DE
        /// </summary>
        public string SupplyType { get; set; }
        /// <summary>
        /// Validate GstDetails
        /// </summary>
        public double Rate { get; set; }
        /// <summary>
        /// Validate Inv Value
        /// </summary>
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        /// <summary>
        /// Impres Personal ("IS" or "IP" or "IC" or "IO")
        /// -- Reason IS-Inputs or input services for further business sale,IP-Personal consumption,IC-Impress to Capital A/C
        /// Eligible ("Y" or 
        /// In-Eligible("N")
        /// NA" and if Reverse charge 'Y' then 'NA' otherwise follow aove
        /// 
        /// As of now not to be exported
        /// </summary>
        public string Eligibility { get; set; }
        /// <summary>
        /// Export only if Eligibility field contains data (I.e. 'Y')
        /// </summary>
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
        
            }
    #endregion

    #region IMPGS Invoices
    /// <summary>
    /// Import-of-services row, so only IGST and Cess apply.
    /// </summary>
    public class G2ExcelIMPSInvoices
    {
        public string InvNo { get; set; }
        /// <summary>
        /// Validate Date
        /// </summary>
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        /// <summary>
        /// Validate BillLedgerState
        /// </summary>
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// Validate GstDetails
        /// </summary>
        public double Rate { get; set; }
        /// <summary>
        /// Validate Inv Value
        /// </summary>
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        /// <summary>
        /// Impres Personal ("IS" or "IP" or "IC" or "IO")
        /// -- Reason IS-Inputs or input services for further business sale,IP-Personal consumption,IC-Impress to Capital A/C
        /// Eligible ("Y" or 
        /// In-Eligible("N")
        /// NA" and if Reverse charge 'Y' then 'NA' otherwise follow aove
        /// 
        /// As of now not to be exported
        /// </summary>
        public string Eligibility { get; set; }
        /// <summary>
        /// Export only if Eligibility field contains data (I.e. 'Y')
        /// </summary>
        public double ITCIGST { get; set; }
        public double ITCCess { get; set; }
            }
    #endregion

    #region IMPSG Invoices
    /// <summary>
    /// Import-of-goods row, keyed by port code and bill of entry rather than invoice number.
    /// </summary>
    public class G2ExcelIMPGInvoices
    {
        public string PortCode { get; set; }
        public string BillOfEntryNo { get; set; }
        public string BillOfEntryDate { get; set; }
        public double BillOfEntryValue { get; set; }
        /// <summary>
        /// Either R or SE
        /// </summary>
        public string InvType { get; set; }
        /// <summary>
        /// Convert UIN to GSTIN. Export GSTIN details
        /// </summary>
        public string SEZGSTN { get; set; }
        /// <summary>
        /// Validate GstDetails
        /// </summary>
        public double Rate { get; set; }
        /// <summary>
        /// Validate Inv Value
        /// </summary>
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }
        /// <summary>
        /// Impres Personal ("IS" or "IP" or "IC" or "IO")
        /// -- Reason IS-Inputs or input services for further business sale,IP-Personal consumption,IC-Impress to Capital A/C
        /// Eligible ("Y" or 
        /// In-Eligible("N")
        /// NA" and if Reverse charge 'Y' then 'NA' otherwise follow aove
        /// 
        /// As of now not to be exported
        /// </summary>
        public string Eligibility { get; set; }
        /// <summary>
        /// Export only if Eligibility field contains data (I.e. 'Y')
        /// </summary>
        public double ITCIGST { get; set; }
        public double ITCCess { get; set; }
    }
    #endregion

    #region ATADJ Invoices
    /// <summary>
    /// Advance-adjustment row. NetAmount takes the place of the taxable and invoice values.
    /// </summary>
    public class G2ExcelATADJInvoices
    {
        /// <summary>
        /// Validate BillLedgerState
        /// </summary>
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// Validate GstDetails
        /// </summary>
        public double Rate { get; set; }

        public double NetAmount { get; set; }
        public double Cess { get; set; }
    }
    #endregion

    #region CDNR UR Invoices
    /// <summary>
    /// Credit or debit note row. AdjInvNo and AdjInvDate name the original invoice it adjusts.
    /// </summary>
    public class G2ExcelCDNRInvoices
    {
        public string GSTIN { get; set; }
        public string InvNo { get; set; }
        /// <summary>
        /// Validate Date
        /// </summary>
        public string InvDate { get; set; }
        public string AdjInvNo { get; set; }
        /// <summary>
        /// Validate Date
        /// </summary>
        public string AdjInvDate { get; set; }
        /// <summary>
        /// Either Y or N
        /// Identify OriginalDocType based on this value 
        /// </summary>
        public string PreGST { get; set; }
        /// <summary>
        /// Read together with AdjInvNo to find the document this note adjusts.
        /// </summary>
        public string DocType { get; set; }
        public string ReasonIssueNote { get; set; }
        /// <summary>
        /// Either R or DE
        /// </summary>
        public string SupplyType { get; set; }
        /// <summary>
        /// Validate Inv Value
        /// </summary>
        public double InvValue { get; set; }
        /// <summary>
        /// Validate GstDetails
        /// </summary>
        public double Rate { get; set; }
        /// <summary>
        /// Validate Inv Value
        /// </summary>
        public double TaxableValue { get; set; }
        public double IGST { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double Cess { get; set; }
        /// <summary>
        /// Impres Personal ("IS" or "IP" or "IC" or "IO")
        /// -- Reason IS-Inputs or input services for further business sale,IP-Personal consumption,IC-Impress to Capital A/C
        /// Eligible ("Y" or 
        /// In-Eligible("N")
        /// NA" and if Reverse charge 'Y' then 'NA' otherwise follow aove
        /// 
        /// As of now not to be exported
        /// </summary>
        public string Eligibility { get; set; }
        /// <summary>
        /// Export only if Eligibility field contains data (I.e. 'Y')
        /// </summary>
        public double ITCIGST { get; set; }
        public double ITCCGST { get; set; }
        public double ITCSGST { get; set; }
        public double ITCCess { get; set; }
       
            }
    #endregion
}
