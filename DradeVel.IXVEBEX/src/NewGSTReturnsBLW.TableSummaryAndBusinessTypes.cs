/*
 * Builds numbered summary rows for return tables from two lists kept in the web session under
 * "SupplierWiseDate" (iType 0) and "DocumentWiseDate" (iType 1). Each summary method first turns a
 * UI selection index into a business-type code with one of the index lookups below. It then
 * filters the chosen session list by that code and by whether EcommerceGSTIN is blank, and
 * optionally by document type. Finally it writes SNO from 1 in list order. Both session lists must
 * be stored before these methods run. Failures are logged, and the method returns either the list
 * built so far or null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Web;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using Focus.Common;

using System.Web.UI;
using Focus.Transactions.Web;
using ClosedXML.Excel;
using Focus.Masters.BL;
using Focus.GSTN;
namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {

        #region Common Method for GSTR1/GSTR1A/NewGSTR1A
        /// <summary>
        /// iAnn 1 resolves the code with GetBusinessTypeByIndex and iAnn 2 with
        /// GetBusinessTypeByIndexAnn2. Any other iAnn or iType returns an empty list. Exceptions
        /// are caught and logged, so callers get a list back rather than an error.
        /// </summary>
        public List<Annexure1TableSummary> GetTableSummaryData(int iType, int iSelectedIndex, int iAnn, string sDocumentType = "")
        {
            List<Annexure1TableSummary> objAnnexSummaryData = new List<Annexure1TableSummary>();

            try
            {
                if (iAnn == 1)
                {
                    Annexure1TableSummary objSupTable = new Annexure1TableSummary();
                    Annexure1TableSummary objDocTable = new Annexure1TableSummary();

                    // Unmapped indices give string.Empty, so the filters below then keep only rows
                    // whose NRBusinessType is also empty.
                    string sBusType = GetBusinessTypeByIndex(iSelectedIndex);
                    // A missing session key casts to null. Where then throws
                    // ArgumentNullException, which the catch below logs, and the empty list is
                    // returned.
                    List<Annexure1TableSummary> lstSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["SupplierWiseDate"];
                    List<Annexure1TableSummary> lstDocSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["DocumentWiseDate"];
                    switch (iType)
                    {
                        case 0:
                            // Index 13 keeps rows whatever their EcommerceGSTIN is. Every other
                            // index drops rows that carry a non-blank EcommerceGSTIN, so
                            // e-commerce rows only appear under index 13.
                            objAnnexSummaryData = lstSumData.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 13 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                            // B2C, RCM and IMPS rows stay one per source row. All other codes are
                            // merged per party and GSTIN key.
                            if (sBusType != "B2C" && sBusType != "RCM" && sBusType != "IMPS")
                            {
                                // Rows with equal values in every key field collapse into one row.
                                // Each amount string is parsed, with null or empty counted as 0,
                                // then summed and turned back into a string. Example: "100.50" and
                                // "20" give "120.50", and invoice counts "3" and "" give "3".
                                // RevisedCustomervendorname is not part of the key and comes from
                                // the group's first row. Properties not set here, such as
                                // DocumentType, stay at their defaults. A value that does not
                                // parse throws, and objAnnexSummaryData then still holds the
                                // ungrouped filtered list.
                                objAnnexSummaryData = objAnnexSummaryData.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.GSTIN, x.RecipientGSTINUIN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN })
       .Select(y => new Annexure1TableSummary
       {
           NRBusinessType = y.Key.NRBusinessType, // Grouping criteria
           Customervendor = y.Key.Customervendor,
           Customervendorname = y.Key.Customervendorname,
           CustomerVendorCode = y.Key.CustomerVendorCode,
           GSTIN = y.Key.GSTIN,
           RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
           EcommerceGSTIN = y.Key.EcommerceGSTIN,
           NoofInvoices = y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices)).ToString(), // Sum property1
           TotalInvoicevalue = y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0 : Convert.ToDecimal(z.TotalInvoicevalue)).ToString(), // Sum property1
           Totaltaxablevalue = y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0 : Convert.ToDecimal(z.Totaltaxablevalue)).ToString(), // Sum property1
           TotalIntegratedtax = y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0 : Convert.ToDecimal(z.TotalIntegratedtax)).ToString(), // Sum property1
           TotalCentraltax = y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? 0 : Convert.ToDecimal(z.TotalCentraltax)).ToString(), // Sum property1
           TotalStateUTtax = y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? 0 : Convert.ToDecimal(z.TotalStateUTtax)).ToString(), // Sum property1
           TotalCess = y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? 0 : Convert.ToDecimal(z.TotalCess)).ToString(), // Sum property1
           OriginalCustomervendor = y.Key.OriginalCustomervendor,
           OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
           RevisedCustomervendor = y.Key.RevisedCustomervendor,
           RevisedCustomervendorname = y.First().RevisedCustomervendorname,
           OriginalGSTIN = y.Key.OriginalGSTIN,
           RevisedGSTIN = y.Key.RevisedGSTIN,
           OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN,
       }).ToList();
                            }
                            // Numbering runs after filtering and grouping, so SNO is always 1..n
                            // for the rows returned by this call.
                            int iSNO = 1;
                            objAnnexSummaryData.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                            break;
                        case 1:
                            // An empty sDocumentType turns off the document-type filter. A null
                            // sDocumentType is not equal to "", so it keeps only rows whose
                            // DocumentType is null.
                            objAnnexSummaryData = lstDocSumData.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 13 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                            int iSDNo = 1;
                            objAnnexSummaryData.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                            break;
                    }
                }
                if (iAnn == 2)
                {
                    Annexure1TableSummary objSupTable = new Annexure1TableSummary();
                    Annexure1TableSummary objDocTable = new Annexure1TableSummary();

                    string sBusType = GetBusinessTypeByIndexAnn2(iSelectedIndex);
                    List<Annexure1TableSummary> lstSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["SupplierWiseDate"];
                    List<Annexure1TableSummary> lstDocSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["DocumentWiseDate"];
                    switch (iType)
                    {
                        case 0:
                            // Rows with iNatureOfDocument 4 are excluded for iAnn 2 in both the
                            // supplier-wise and document-wise branches. Here index 9, not 13, is
                            // the one that lifts the EcommerceGSTIN filter.
                            objAnnexSummaryData = lstSumData.Where(x => x.NRBusinessType == sBusType && x.iNatureOfDocument != 4 && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                            int iSNO = 1;
                            objAnnexSummaryData.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                            break;
                        case 1:
                            objAnnexSummaryData = lstDocSumData.Where(x => x.NRBusinessType == sBusType && x.iNatureOfDocument != 4 && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                            // SNO is rewritten only when no document type was given. With a type
                            // filter, the rows keep whatever SNO values they already hold.
                            if (string.IsNullOrEmpty(sDocumentType))
                            {
                                int iSDNo = 1;
                                objAnnexSummaryData.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is logged with a timestamp. The method then falls through and
                // returns objAnnexSummaryData as it stood when the exception happened.
                FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + "[NewGSTReturnsBLW] GetTableSummaryData :" + ex.Message);
            }
            return objAnnexSummaryData;
        }
        #endregion

        #region Common Method for GSTR1 (Sahaj / Sugam)
        /// <summary>
        /// Only iAnn 1 is handled; other iAnn values return an empty list. The index maps through
        /// GetSahajBusinessTypeByIndex, and index 9 lifts the EcommerceGSTIN filter. Unlike
        /// GetTableSummaryData, an exception returns null, so callers must check for null as well
        /// as for an empty list.
        /// </summary>
        public List<Annexure1TableSummary> GetSahajTableSummaryData(int iType, int iSelectedIndex, int iAnn, string sDocumentType = "")
        {
            List<Annexure1TableSummary> objAnnexSummaryData = new List<Annexure1TableSummary>();

            try
            {
                if (iAnn == 1)
                {
                    Annexure1TableSummary objSupTable = new Annexure1TableSummary();
                    Annexure1TableSummary objDocTable = new Annexure1TableSummary();

                    string sBusType = GetSahajBusinessTypeByIndex(iSelectedIndex);
                    List<Annexure1TableSummary> lstSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["SupplierWiseDate"];
                    List<Annexure1TableSummary> lstDocSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["DocumentWiseDate"];
                    switch (iType)
                    {
                        case 0:
                            // Supplier-wise rows are returned as stored, one per row, with no
                            // grouping of amounts.
                            objAnnexSummaryData = lstSumData.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                            int iSNO = 1;
                            objAnnexSummaryData.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                            break;
                        case 1:
                            objAnnexSummaryData = lstDocSumData.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                            // As in the Ann2 branch above, rows filtered by a document type keep
                            // their existing SNO rather than being renumbered.
                            if (string.IsNullOrEmpty(sDocumentType))
                            {
                                int iSDNo = 1;
                                objAnnexSummaryData.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + "[NewGSTReturnsBLW] GetSahajTableSummaryData :" + ex.Message);
                return null;
            }
            return objAnnexSummaryData;
        }

        /// <summary>
        /// Same flow as GetSahajTableSummaryData, but the code comes from
        /// GetSugamBusinessTypeByIndex. The session reads happen before the iAnn check, so a failed
        /// cast throws, logs and returns null for any iAnn. With no failure, an iAnn other than 1
        /// returns an empty list.
        /// </summary>
        public List<Annexure1TableSummary> GetSugamTableSummaryData(int iType, int iSelectedIndex, int iAnn, string sDocumentType = "")
        {
            List<Annexure1TableSummary> objAnnexSummaryData = new List<Annexure1TableSummary>();

            try
            {
                Annexure1TableSummary objSupTable = new Annexure1TableSummary();
                Annexure1TableSummary objDocTable = new Annexure1TableSummary();

                string sBusType = GetSugamBusinessTypeByIndex(iSelectedIndex);
                List<Annexure1TableSummary> lstSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["SupplierWiseDate"];
                List<Annexure1TableSummary> lstDocSumData = (List<Annexure1TableSummary>)HttpContext.Current.Session["DocumentWiseDate"];

                if (iAnn == 1)
                {
                    switch (iType)
                    {
                        case 0:
                            // Index 9 keeps e-commerce rows; every other index keeps only rows
                            // with a blank EcommerceGSTIN.
                            objAnnexSummaryData = lstSumData.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                            int iSNO = 1;
                            objAnnexSummaryData.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                            break;
                        case 1:
                            // A non-empty sDocumentType must equal DocumentType exactly, with case
                            // counted.
                            objAnnexSummaryData = lstDocSumData.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                            if (string.IsNullOrEmpty(sDocumentType))
                            {
                                int iSDNo = 1;
                                objAnnexSummaryData.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + "[NewGSTReturnsBLW] GetSahajTableSummaryData :" + ex.Message);
                return null;
            }
            return objAnnexSummaryData;
        }
        #endregion

        #region GSTR1/GSTR1A/NewGSTR1A - Common Methods to get Supply Typw
        /// <summary>
        /// Maps the selection index used by GetTableSummaryData for iAnn 1 to the code compared
        /// with NRBusinessType. Indices 0, 6, 11, 12, anything above 17 and negatives fall through
        /// to string.Empty. The codes are matched by exact, case-sensitive equality, so changing
        /// one here must match the stored NRBusinessType values.
        /// </summary>
        public string GetBusinessTypeByIndex(int iType)
        {
            string sType = string.Empty;
            switch (iType)
            {
                case 1://B2C
                    sType = "B2C";
                    break;
                case 2://Sale B2B
                    sType = "SalB2B";
                    break;
                case 3://Exports - with payment of tax
                    sType = "EXP";
                    break;
                case 4://Exports - without payment of tax
                    sType = "EXPSEZ";
                    break;
                case 5://Deemed Exports
                    sType = "DE";
                    break;
                case 7://RCM
                    sType = "RCM";
                    break;
                case 8://Purchases from Unregistered Person
                    sType = "IMPS";
                    break;
                case 9://Import of Goods from Overseas
                    sType = "IMPG";
                    break;
                case 10://Import of Goods from Overseas SEZ - without payment of tax
                    sType = "IMPGSEZ";
                    break;
                case 13://Ecommerce Sales
                    sType = "EcomSales";
                    break;
                case 14://Amended Sale B2B
                    sType = "SalB2BA";
                    break;
                case 15://amend B2B, B2CL (at original rate)
                    sType = "SalB2BAO";
                    break;
                case 16://Amended Exports - without payment of tax
                    sType = "EXPSEZA";
                    break;
                case 17://Amended Deemed Exports
                    sType = "DEA";
                    break;
            }
            return sType;
        }
        /// <summary>
        /// Maps only 1 to "B2C" and 2 to "RCM"; every other index returns string.Empty.
        /// </summary>
        public string GetSahajBusinessTypeByIndex(int iType)
        {
            string sType = string.Empty;
            switch (iType)
            {
                case 1://B2C
                    sType = "B2C";
                    break;
                case 2://RCM
                    sType = "RCM";
                    break;
            }
            return sType;
        }
        /// <summary>
        /// Maps 1, 2 and 3 to "B2C", "SalB2B" and "RCM"; every other index returns string.Empty.
        /// Index 2 here means SalB2B, whereas in GetSahajBusinessTypeByIndex it means RCM.
        /// </summary>
        public string GetSugamBusinessTypeByIndex(int iType)
        {
            string sType = string.Empty;
            switch (iType)
            {
                case 1://B2C
                    sType = "B2C";
                    break;
                case 2://Sale B2B
                    sType = "SalB2B";
                    break;
                case 3://RCM
                    sType = "RCM";
                    break;
            }
            return sType;
        }

        /// <summary>
        /// Maps only index 1 to "PurB2B" for the iAnn 2 branch of GetTableSummaryData. Every other
        /// index returns string.Empty, which matches only rows with an empty NRBusinessType.
        /// </summary>
        public string GetBusinessTypeByIndexAnn2(int iType)
        {
            string sType = string.Empty;
            switch (iType)
            {
                case 1:
                    sType = "PurB2B";
                    break;
            }
            return sType;
        }
        /// <summary>
        /// Gives the same single mapping as GetBusinessTypeByIndexAnn2: 1 to "PurB2B" and
        /// string.Empty otherwise.
        /// </summary>
        public string GetBusinessTypeByIndexSahajSugamAnn2(int iType)
        {
            string sType = string.Empty;
            switch (iType)
            {
                case 1:
                    sType = "PurB2B";
                    break;
            }
            return sType;
        }
        #endregion

    }
}
