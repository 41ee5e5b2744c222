/*
 * Builds the Normal ANX-2 screen for the selected company and period. It reads the edit-field
 * rows, then fetches invoice data and returns data through objNGR with the same arguments and
 * merges the two results into the class fields lstTableSummary, lstSupplierWise and
 * lstDocumentWise. It then binds the exclusion grid, re-signs note rows, and groups the
 * supplier-wise rows. Last, it binds a fixed summary table in which only the ISD row is computed.
 * The invoice fetch must run before the returns fetch, because the second one appends to the lists
 * the first one assigned. SumISD adds one field across the ISD summary rows.
 */
using DradeVel.DataStructs;
using DradeVel.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.GSTN.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Returns false after showing a message when either fetch fails or anything throws, and
        /// true once DGVNA2Main is bound. It reads objNGR, iCompId and _Statuatoryreturns, and it
        /// writes the fields lstTableSummary, lstSupplierWise and lstDocumentWise as well as two
        /// grids, so a failed run can leave some of these already changed.
        /// </summary>
        private bool LoadNormalAnnexure2Data()
        {
            // The try also covers the three objNGR calls, so an exception thrown inside them ends
            // in the same catch as a bad amount string.
            try
            {
                // This empty list is replaced further down by the edit-field rows whose SNO is
                // "ISD". It only decides which source the ISD row takes.
                List<DGVGSTNormalForm> lsthelper = new List<DGVGSTNormalForm>();
                // The edit-field rows are asked for under the label "Normal ANX-2" for the
                // statutory period and tag. sError is filled by reference and is read only when
                // the result comes back null.
                List<DGVGSTNormalForm> incomingview = objNGR.GetNGREditFieldData(iCompId, "Normal ANX-2", _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref sError);
                // A null edit-field list is logged and replaced with an empty one, so the ISD
                // lookup below still works.
                if (incomingview == null)
                {
                    // The failure is only logged here, with no message box, and the load goes on
                    // with the fetched invoice and returns data.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadNormalAnnexure2Data() : " + sError);
                    // With an empty list the ISD row can never come from the edit fields, so it
                    // falls to the summary data or to the default object.
                    incomingview = new List<DGVGSTNormalForm>();
                }
                // No properties are set on annexure1NA2 anywhere in this method. It serves as the
                // source for the fallback ISD row and for every fixed row of the table.
                Annexure1Summary annexure1NA2 = new Annexure1Summary();
                Annexure1Summary resannexure1NA2 = new Annexure1Summary();
                // data gathers the Item3 records from both fetches. It feeds the debit-note sign
                // change and the ISD lookup, and it is not bound to any grid directly.
                List<Annexure1Summary> data = new List<Annexure1Summary>();
                // excludedData gathers Item2 from both fetches and goes only to
                // FGVExclusionDataANX2.
                List<ExclusionData> excludedData = new List<ExclusionData>();

                // The same error variable is passed by reference to both fetches. It is reset
                // between them so that each message box shows only its own call's text.
                string error = string.Empty;
                // The period goes to the query as a single string in the form "from and to", built
                // from the two dates.
                var responseData = objNGR.GetANX1ANX2Data(iCompId, 2, 2, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref error);
                // The invoice fetch counts as successful when any of its first three lists is
                // non-null. Without that, the user is shown the error and nothing is bound.
                if (responseData != null && (responseData.Item1 != null || responseData.Item2 != null || responseData.Item3 != null))
                {
                    // These lists replace whatever the fields held from an earlier load. The
                    // returns fetch below then appends its records to them.
                    lstTableSummary = responseData.Item1;
                    // Item2 is assigned even when it is null, because the success check passes as
                    // long as any one of Item1 to Item3 is set.
                    excludedData = responseData.Item2;
                    // Item3, the per-record summary data, is kept in a local rather than a field,
                    // so it lasts only for this load.
                    data = responseData.Item3;
                    // Item4 and Item5 are not part of the success check. A null here makes the
                    // Concat on it in the returns branch throw ArgumentNullException, and the
                    // catch then returns false.
                    lstSupplierWise = responseData.Item4;
                    // lstDocumentWise is merged with the returns records below, but this method
                    // neither re-signs nor groups it, so it keeps the signs it was fetched with.
                    lstDocumentWise = responseData.Item5;
                }
                else
                {
                    // The fixed fallback text is shown only when the data layer left error blank.
                    // This path writes no log entry, and no grid has been bound yet.
                    FControls.FMessageBox.Show(!string.IsNullOrWhiteSpace(error) ? error : "Error (Inovices) in database.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // An early false here leaves all three fields and both grids exactly as an
                    // earlier load left them.
                    return false;
                }
                // The response and the error text are cleared so that a stale invoice result or
                // message cannot be mistaken for the outcome of the returns call.
                responseData = null;
                error = string.Empty;
                // The arguments match the invoice call above, so the returns records cover the
                // same company, taxpayer type, tag and period and can be merged into the same
                // lists.
                responseData = objNGR.GetANX1ANX2ReturnsData(iCompId, 2, 2, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref error);
                if (responseData != null && (responseData.Item1 != null || responseData.Item2 != null || responseData.Item3 != null))
                {
                    // Returns records are appended after the invoice records, so the supplier-wise
                    // grouping below nets both sources together.
                    lstTableSummary = lstTableSummary.Concat(responseData.Item1).ToList();
                    // Concat needs both sources to be non-null. A null list on either side, which
                    // the success checks allow, throws here and ends the load through the catch.
                    excludedData = excludedData.Concat(responseData.Item2).ToList();
                    data = data.Concat(responseData.Item3).ToList();
                    // The supplier-wise rows from both fetches sit in one list from here on, so
                    // invoices and returns for the same supplier key fall into the same group.
                    lstSupplierWise = lstSupplierWise.Concat(responseData.Item4).ToList();
                    // The merged document-wise list is stored in the field as it is, with no sign
                    // change.
                    lstDocumentWise = lstDocumentWise.Concat(responseData.Item5).ToList();
                }
                else
                {
                    // By this point the fields already hold the invoice-only lists from the first
                    // fetch, and the method returns with them still in place.
                    FControls.FMessageBox.Show(!string.IsNullOrWhiteSpace(error) ? error : "Error (Returns) in database.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // A false at this point leaves the exclusion grid and the main grid unbound
                    // for this load.
                    return false;
                }
                // The excluded records are bound before any sign changes, so the exclusion grid
                // shows the amounts exactly as they were fetched.
                BindDataintoFGrids(FGVExclusionDataANX2, excludedData);
                // When the list is empty, both the sign change and the grouping are skipped, and
                // the field stays as the merged empty list.
                if (lstSupplierWise.Count > 0)
                {
                    // ForEach changes the row objects in place, and the grouping then reads those
                    // same objects. The DocumentType and NRBusinessType tests are exact,
                    // case-sensitive string matches, and rows of any other document type are never
                    // touched.
                    lstSupplierWise.ForEach(x => {
                        // Credit notes are negated for every business type except the six inward
                        // types listed (PurB2B, RCM, IMPS, IMPG, IMPGSEZ, ISD), while debit notes
                        // are negated only for those same six, so each side is signed the other
                        // way. For example, a "Credit Note" row with TotalInvoicevalue "1500.00"
                        // and a type outside the list becomes "-1500". A null or empty value
                        // counts as 0; a non-numeric string makes Convert.ToDecimal throw, which
                        // ends the load through the catch block.
                        if (x.DocumentType == "Credit Note" && (x.NRBusinessType != "PurB2B" && x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD"))
                        {
                            // All six amount fields are negated together, so after grouping the
                            // totals and the tax parts of a note reduce their supplier's sums in
                            // step.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "PurB2B" || x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                        {
                            // The same six fields are negated here for debit notes of the inward
                            // types. The same row never meets both branches, because its
                            // DocumentType can match only one of the two strings.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                    });
                    // This grouping runs after the sign flips so that notes are netted against
                    // invoices, not added to them. For example, invoices of 1000 and a credit note
                    // of 200 for the same supplier key sum to 800. Any row whose key fields differ
                    // in any way, including a null against an empty string, starts its own group.
                    lstSupplierWise = lstSupplierWise.GroupBy(x => new
                    {
                        x.NRBusinessType,
                        x.Customervendor,
                        x.Customervendorname,
                        x.CustomerVendorCode,
                        x.PlaceofSupply,
                        x.GSTIN,
                        x.RecipientGSTINUIN,
                        x.EcommerceGSTIN,
                        x.OriginalCustomervendor,
                        x.OriginalCustomervendorname,
                        x.RevisedCustomervendor,
                        x.OriginalGSTIN,
                        x.RevisedGSTIN,
                        x.OriginalRecipientGSTINUIN
                    }).Select(y => new DradeVel.DataStructs.Annexure1TableSummary()
                    {
                        NRBusinessType = y.Key.NRBusinessType,
                        Customervendor = y.Key.Customervendor,
                        Customervendorname = y.Key.Customervendorname,
                        CustomerVendorCode = y.Key.CustomerVendorCode,
                        PlaceofSupply = y.Key.PlaceofSupply,
                        GSTIN = y.Key.GSTIN,
                        RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                        EcommerceGSTIN = y.Key.EcommerceGSTIN,
                        NoofInvoices = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices))),
                        TotalInvoicevalue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0 : Convert.ToDecimal(z.TotalInvoicevalue))),
                        Totaltaxablevalue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0 : Convert.ToDecimal(z.Totaltaxablevalue))),
                        TotalIntegratedtax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0 : Convert.ToDecimal(z.TotalIntegratedtax))),
                        TotalCentraltax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? 0 : Convert.ToDecimal(z.TotalCentraltax))),
                        TotalStateUTtax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? 0 : Convert.ToDecimal(z.TotalStateUTtax))),
                        TotalCess = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? 0 : Convert.ToDecimal(z.TotalCess))),
                        OriginalCustomervendor = y.Key.OriginalCustomervendor,
                        OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                        RevisedCustomervendor = y.Key.RevisedCustomervendor,
                        RevisedCustomervendorname = y.First().RevisedCustomervendorname,
                        OriginalGSTIN = y.Key.OriginalGSTIN,
                        RevisedGSTIN = y.Key.RevisedGSTIN,
                        OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                    }).ToList();
                }
                // Debit notes in the summary data are negated for every business type, unlike the
                // supplier-wise rule above, which depends on the business type. The ISD figures
                // read below therefore already carry these signs.
                data.ForEach(x => {
                    // Only "Debit Note" rows are changed here. Credit notes in data keep the sign
                    // they were fetched with, whatever their business type.
                    if (x.DocumentType == "Debit Note")
                    {
                        // Five amount fields are negated. NumberofRecords and the text fields are
                        // left as they are, so a debit note still adds to the record count.
                        x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(ToDecimalOrZero(x.Statetax) * -1);
                        x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess) * -1);
                    }
                });

                // This list only ever holds the single ISD row, which the table reads back as
                // lstAn1sSum[0].
                List<Annexure1Summary> lstAn1sSum = new List<Annexure1Summary>();

                {
                    // The ISD row takes its figures from the first source that has any. First is
                    // the first edit-field row tagged "ISD", then the ISD rows in the summary
                    // data. If neither has one, it falls back to an empty summary.
                    lsthelper = incomingview.Where(x => x.SNO == "ISD").ToList();
                    // lstIsd is taken after the debit-note pass, so an ISD debit note subtracts:
                    // Centraltax of 500 and of -100 on two rows sum to 400. When the edit-field
                    // row wins instead, its Totaltax uses the "F02" format, so CGST 9, SGST 9,
                    // IGST 0 and Cess 0 give "18.00". The summed branch formats its decimal total
                    // with plain Convert.ToString.
                    List<DradeVel.DataStructs.Annexure1Summary> lstIsd = data.Where(x => x.NRBusinessType == "ISD").ToList();

                    // Exactly one ISD row is always added, whichever branch runs, so lstAn1sSum[0]
                    // below never goes out of range.
                    if (lsthelper.Count > 0)
                        lstAn1sSum.Add(new Annexure1Summary()
                        {
                            SNO = "5",
                            Typeofinwardsupplies = "ISD credits received (ISDC)",
                            NumberofRecords = lsthelper[0].Other,
                            TaxableValue = Convert.ToString(lsthelper[0].TaxableValue),
                            Totaltax = (Convert.ToDecimal(lsthelper[0].CGST) + Convert.ToDecimal(lsthelper[0].SGST) + Convert.ToDecimal(lsthelper[0].IGST) + Convert.ToDecimal(lsthelper[0].Cess)).ToString("F02"),
                            Centraltax = Convert.ToString(lsthelper[0].CGST),
                            Statetax = Convert.ToString(lsthelper[0].SGST),
                            Integratedtax = Convert.ToString(lsthelper[0].IGST),
                            Cess = Convert.ToString(lsthelper[0].Cess)
                        });
                    else if (lstIsd.Count > 0)
                    {
                        // Several ISD rows, one from each source, are added together.
                        lstAn1sSum.Add(new Annexure1Summary()
                        {
                            SNO = "5",
                            Typeofinwardsupplies = "ISD credits received (ISDC)",
                            NumberofRecords = SumISD(lstIsd, x => x.NumberofRecords),
                            TaxableValue = SumISD(lstIsd, x => x.TaxableValue),
                            Totaltax = Convert.ToString(Convert.ToDecimal(SumISD(lstIsd, x => x.Centraltax)) + Convert.ToDecimal(SumISD(lstIsd, x => x.Statetax)) +
                                Convert.ToDecimal(SumISD(lstIsd, x => x.Integratedtax)) + Convert.ToDecimal(SumISD(lstIsd, x => x.Cess))),
                            Centraltax = SumISD(lstIsd, x => x.Centraltax),
                            Statetax = SumISD(lstIsd, x => x.Statetax),
                            Integratedtax = SumISD(lstIsd, x => x.Integratedtax),
                            Cess = SumISD(lstIsd, x => x.Cess)
                        });
                    }
                    else
                        lstAn1sSum.Add(new Annexure1Summary()
                        {
                            SNO = "5",
                            Typeofinwardsupplies = "ISD credits received (ISDC)",
                            NumberofRecords = annexure1NA2.NumberofRecords,
                            TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),
                            Totaltax = Convert.ToString(annexure1NA2.Totaltax),
                            Centraltax = Convert.ToString(annexure1NA2.Centraltax),
                            Statetax = Convert.ToString(annexure1NA2.Statetax),
                            Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),
                            Cess = Convert.ToString(annexure1NA2.Cess)
                        });
                }
                // The rows run in the fixed order section, accepted, rejected, pending, then
                // sub-total for each of the four supply types. After those come the ISD row and
                // the three gross ITC rows. Every row except the ISD row takes its figures from
                // the freshly built annexure1NA2, so it shows that object's default values.
                List<Annexure1Summary> lstannexure1NA2 = new List<Annexure1Summary>()
                {
                    new Annexure1Summary() { SNO = "1", NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "3A - (3B) - Supplies from registered persons (B2B) - (From table 3B of ANX-1)",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() { SNO = "a",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Accepted",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "b",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Rejected",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "c",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Pending",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Sub-total",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "2",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "3A-(3E)-SEZ Supplies with payment (SEZWP) - (From table 3K of ANX-1)",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "a",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Accepted",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "b",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Rejected",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "c",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Pending",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Sub-total",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "3",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "3A-(3F)-SEZ Supplies without payment (SEZWOP) -  (From table 3K of ANX-1)",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "a",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Accepted",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "b",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Rejected",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "c",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Pending",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "",NumberofRecords = annexure1NA2.NumberofRecords, Typeofinwardsupplies = "Sub-total",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() {  SNO = "4",NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "3A - (3G) - Deemed exports (DE) - (From table 3G of ANX-1)",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary()  { SNO = "a",NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "Accepted",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() { SNO = "b",NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "Rejected",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() { SNO = "c",NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "Pending",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary()  { SNO = "",NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "Sub-total",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    lstAn1sSum[0],
                    new Annexure1Summary() { SNO = "", NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies ="Gross ITC available [1a + 2a + 3a + 4a]",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() { SNO = "", NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "Gross ITC rejected [1b + 2b + 3b + 4b]",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                    new Annexure1Summary() { SNO = "", NumberofRecords = annexure1NA2.NumberofRecords,Typeofinwardsupplies = "Gross ITC pending [1c + 2c + 3c + 4c]",TaxableValue = Convert.ToString(annexure1NA2.TaxableValue),Totaltax = Convert.ToString(annexure1NA2.Totaltax),Centraltax = Convert.ToString(annexure1NA2.Centraltax),Statetax = Convert.ToString(annexure1NA2.Statetax),Integratedtax = Convert.ToString(annexure1NA2.Integratedtax),Cess = Convert.ToString(annexure1NA2.Cess) },
                };
                // The grid is bound only after the whole table has been built. If any step before
                // this throws, the grid keeps its previous contents.
                DGVNA2Main.ItemsSource = lstannexure1NA2;
            }
            catch (Exception ex)
            {
                // Any exception, including a conversion failure on a bad amount string, is both
                // shown to the user and logged, and the method returns false.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
                // The log line follows the same timestamp, class and method format as the
                // edit-field failure above, with the exception message in place of sError.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadNormalAnnexure2Data() : " + ex.Message.ToString());
                // If the exception came after the exclusion grid was bound, that grid keeps this
                // load's rows while DGVNA2Main keeps its old ones.
                return false;
            }
            // A return of true means both fetches succeeded and the main grid was bound.
            return true;
        }

        /// <summary>
        /// Produces one field's total across the ISD summary rows for the ISD row. The selector
        /// picks which string property is read. Callers pass only a non-empty list; an empty one
        /// would give the string form of a zero sum.
        /// </summary>
        private static string SumISD(List<DradeVel.DataStructs.Annexure1Summary> lstIsd, Func<DradeVel.DataStructs.Annexure1Summary, string> selector)
        {
            // A single row is returned without parsing, so its text passes through as it is, and a
            // null property value gives a null result. The same text in a list of several rows
            // goes through Convert.ToDecimal instead and throws when it is not numeric.
            if (lstIsd.Count == 1)
                return Convert.ToString(selector(lstIsd[0]));
            // Blank or null values count as 0.00 and the rest are parsed as decimals, so "100.5",
            // "" and "20" give a value of 120.5. The selector runs twice for each non-empty row,
            // once for the test and once for the parse.
            return Convert.ToString(lstIsd.Sum(z => string.IsNullOrEmpty(selector(z)) ? 0.00M : Convert.ToDecimal(selector(z))));
        }
    }
}
