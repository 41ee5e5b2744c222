/*
 * Builds the rows for a return summary grid by filtering the class's supplier-wise or
 * document-wise lists down to one business type and numbering them. GetTableSummaryData turns the
 * return kind and the selected row index into a business type through one of several mapping
 * methods. It then filters lstSupplierWise or lstDocumentWise by that type, by whether
 * EcommerceGSTIN is set, and optionally by document type. For return kind 1 supplier-wise output,
 * party rows are merged and their amounts summed. Errors are logged, and whatever list was built
 * so far is returned.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// iType 0 reads lstSupplierWise and iType 1 reads lstDocumentWise. Any other iType, and
        /// any iTypeofReturn outside 1, 2, 4, 5, 7 and 8, leaves the list empty. sDocumentType
        /// restricts document-wise rows only when it isn't the empty string.
        /// </summary>
        List<Annexure1TableSummary> GetTableSummaryData(int iType, int iSelectedIndex, int iTypeofReturn, string sDocumentType = "")
        {
            // Starts empty, so every unmatched branch, and a failure before the first filter,
            // returns an empty list rather than null.
            List<Annexure1TableSummary> lstAnnexure1TableSummary = new List<Annexure1TableSummary>();
            try
            {
                if (iTypeofReturn == 1)
                {
                    string sBusType = GetBusinessTypeByIndex(iSelectedIndex);
                    if (!string.IsNullOrEmpty(sBusType))
                    {
                        switch (iType)
                        {
                            case 0:
                                // When iSelectedIndex is 9 the GSTIN test is skipped, so rows with
                                // and without an EcommerceGSTIN both pass. Every other index keeps
                                // only rows whose EcommerceGSTIN is null or whitespace.
                                lstAnnexure1TableSummary = lstSupplierWise.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                                // Types B2C, RCM and IMPS keep one row per source item. Every
                                // other type is collapsed to one row per distinct combination of
                                // the party and GSTIN fields in the key below.
                                if (sBusType != "B2C" && sBusType != "RCM" && sBusType != "IMPS")
                                {
                                    // Counts and amounts are strings, so each is parsed with empty
                                    // treated as 0 and the sum is written back as a string. For
                                    // example, TotalInvoicevalue "100.50" and "49.50" give
                                    // "150.00", and NoofInvoices "2" and "" give "2". A
                                    // non-numeric value throws here, and since the assignment
                                    // never completes, the catch returns the filtered, ungrouped
                                    // list. RevisedCustomervendorname is not in the key, so the
                                    // first row's value stands for the whole group.
                                    lstAnnexure1TableSummary = lstAnnexure1TableSummary.GroupBy(x => new
                                    {
                                        x.NRBusinessType,
                                        x.Customervendor,
                                        x.Customervendorname,
                                        x.CustomerVendorCode,
                                        x.GSTIN,
                                        x.RecipientGSTINUIN,
                                        x.EcommerceGSTIN,
                                        x.OriginalCustomervendor,
                                        x.OriginalCustomervendorname,
                                        x.RevisedCustomervendor,
                                        x.OriginalGSTIN,
                                        x.RevisedGSTIN,
                                        x.OriginalRecipientGSTINUIN
                                    }).Select(y => new Annexure1TableSummary
                                    {
                                        NRBusinessType = y.Key.NRBusinessType,
                                        Customervendor = y.Key.Customervendor,
                                        Customervendorname = y.Key.Customervendorname,
                                        CustomerVendorCode = y.Key.CustomerVendorCode,
                                        GSTIN = y.Key.GSTIN,
                                        RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                                        EcommerceGSTIN = y.Key.EcommerceGSTIN,
                                        NoofInvoices = y.Sum(z => (string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices))).ToString(),
                                        TotalInvoicevalue = y.Sum(z => (string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0 : Convert.ToDecimal(z.TotalInvoicevalue))).ToString(),
                                        Totaltaxablevalue = y.Sum(z => (string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0 : Convert.ToDecimal(z.Totaltaxablevalue))).ToString(),
                                        TotalIntegratedtax = y.Sum(z => (string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0 : Convert.ToDecimal(z.TotalIntegratedtax))).ToString(),
                                        TotalCentraltax = y.Sum(z => (string.IsNullOrEmpty(z.TotalCentraltax) ? 0 : Convert.ToDecimal(z.TotalCentraltax))).ToString(),
                                        TotalStateUTtax = y.Sum(z => (string.IsNullOrEmpty(z.TotalStateUTtax) ? 0 : Convert.ToDecimal(z.TotalStateUTtax))).ToString(),
                                        TotalCess = y.Sum(z => (string.IsNullOrEmpty(z.TotalCess) ? 0 : Convert.ToDecimal(z.TotalCess))).ToString(),
                                        OriginalCustomervendor = y.Key.OriginalCustomervendor,
                                        OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                                        RevisedCustomervendor = y.Key.RevisedCustomervendor,
                                        RevisedCustomervendorname = y.First().RevisedCustomervendorname,
                                        OriginalGSTIN = y.Key.OriginalGSTIN,
                                        RevisedGSTIN = y.Key.RevisedGSTIN,
                                        OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                                    }).ToList();
                                }

                                // Numbering runs after grouping, so the serials follow the final
                                // rows as 1-based strings: three groups get "1", "2" and "3".
                                int iSNO = 1;
                                lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                                break;
                            case 1:
                                // Document-wise rows are never grouped. The document type test
                                // applies only when sDocumentType is non-empty, and numbering here
                                // runs whether or not it was given.
                                lstAnnexure1TableSummary = lstDocumentWise.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                                int iSDNo = 1;
                                lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                                break;
                        }
                    }
                }
                else if (iTypeofReturn == 2)
                {
                    // Return kind 2 uses its own index-to-type mapping. An empty result skips
                    // filtering and returns the empty list.
                    string sBusType = GetBusinessTypeByIndexAnn2(iSelectedIndex);
                    if (!string.IsNullOrEmpty(sBusType))
                    {
                        switch (iType)
                        {
                            case 0:
                                // Besides the type and e-commerce tests, rows whose
                                // iNatureOfDocument is 4 are excluded from both lists for this
                                // return kind.
                                lstAnnexure1TableSummary = lstSupplierWise.Where(x => x.NRBusinessType == sBusType && x.iNatureOfDocument != 4 && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                                int iSNO = 1;
                                lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                                break;
                            case 1:
                                lstAnnexure1TableSummary = lstDocumentWise.Where(x => x.NRBusinessType == sBusType && x.iNatureOfDocument != 4 && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                                // When a document type is given, the filtered items keep whatever
                                // SNO they already hold instead of being renumbered from 1.
                                if (string.IsNullOrEmpty(sDocumentType))
                                {
                                    int iSDNo = 1;
                                    lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                                }
                                break;
                        }
                    }
                }
                else if (iTypeofReturn == 4 || iTypeofReturn == 7)
                {
                    string sBusType = "";
                    // The mapping is chosen from cmbTypeofReturn.SelectedIndex, not from
                    // iTypeofReturn. If the combo index is neither 4 nor 7, sBusType stays empty
                    // and the check below returns the empty list.
                    if (cmbTypeofReturn.SelectedIndex == 4)
                    {
                        sBusType = GetBusinessTypeByIndexSahajAnn1(iSelectedIndex);
                    }
                    else if (cmbTypeofReturn.SelectedIndex == 7)
                    {
                        sBusType = GetBusinessTypeByIndexSugamAnn1(iSelectedIndex);
                    }
                    if (!string.IsNullOrEmpty(sBusType))
                    {
                        switch (iType)
                        {
                            case 0:
                                lstAnnexure1TableSummary = lstSupplierWise.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                                int iSNO = 1;
                                lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                                break;
                            case 1:
                                lstAnnexure1TableSummary = lstDocumentWise.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                                if (string.IsNullOrEmpty(sDocumentType))
                                {
                                    int iSDNo = 1;
                                    lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                                }
                                break;
                        }
                    }
                }
                else if (iTypeofReturn == 5 || iTypeofReturn == 8)
                {
                    string sBusType = "";
                    // Both combo indexes call the same mapping method. If the combo index is
                    // neither 5 nor 8, sBusType stays the empty string.
                    if (cmbTypeofReturn.SelectedIndex == 5)
                    {

                        sBusType = GetBusinessTypeByIndexSahajSugamAnn2(iSelectedIndex); ;
                    }
                    else if (cmbTypeofReturn.SelectedIndex == 8)
                    {
                        sBusType = GetBusinessTypeByIndexSahajSugamAnn2(iSelectedIndex);
                    }
                    {
                        // This bare block has no emptiness test on sBusType. The filters still run
                        // when the lookup gives an empty value, selecting rows whose
                        // NRBusinessType equals it.
                        switch (iType)
                        {
                            case 0:
                                lstAnnexure1TableSummary = lstSupplierWise.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true)).ToList();
                                int iSNO = 1;
                                lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSNO.ToString(); iSNO++; });
                                break;
                            // As with kinds 4 and 7, a given document type leaves SNO untouched,
                            // while an empty one renumbers the filtered rows from 1.
                            case 1:
                                lstAnnexure1TableSummary = lstDocumentWise.Where(x => x.NRBusinessType == sBusType && (iSelectedIndex != 9 ? string.IsNullOrWhiteSpace(x.EcommerceGSTIN) : true) && (sDocumentType != "" ? sDocumentType == x.DocumentType : true)).ToList();
                                if (string.IsNullOrEmpty(sDocumentType))
                                {
                                    int iSDNo = 1;
                                    lstAnnexure1TableSummary.ForEach(x => { x.SNO = iSDNo.ToString(); iSDNo++; });
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is written with a timestamp to BeldaVikUI.log through
                // FConvert.LogFile and is not rethrown. A caller therefore sees a failure only as
                // an empty or partly processed list.
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] GetTableSummaryData : " + ex.Message);
            }
            // The result is an empty list, a filtered or grouped list, or on failure the last list
            // assigned before the exception.
            return lstAnnexure1TableSummary;
        }
    }
}
