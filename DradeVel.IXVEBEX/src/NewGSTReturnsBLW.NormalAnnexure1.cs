/*
 * Builds the Annexure 1 summary for one return period by reading saved line items and two sets of
 * summary data through BLNewGSTReturn, merging the two sets, negating notes by a sign rule and
 * grouping them. It then lays out fixed rows 1 to 18 in order. Each category row comes from
 * grouped data, from a saved line item or from an empty placeholder. Rows 6, 12 and 18 are running
 * totals read back by row number from rows already added, so the order of the blocks matters. The
 * result is regrouped twice, once per document type and once per row, and handed out through ref
 * parameters with a true or false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns true only when every step has run, and false with sError set when a source
        /// yields nothing or any step throws. On true, tbl_Summary holds one line per row number,
        /// lstMainSummary keeps one line per row number and document type, lstSupplWise holds
        /// netted party totals, and lstExclusiondata and lstDocWise hold the merged source lists.
        /// iCompId and the _Statuatoryreturns period, tag and taxpayer settings are passed
        /// unchanged to the data sources.
        /// </summary>
        public bool LoadNormalAnnexure1Data(int iCompId, StatuatoryReturns _Statuatoryreturns, ref List<Annexure1Summary> tbl_Summary, ref List<ExclusionData> lstExclusiondata, ref List<Annexure1TableSummary> lstDocWise, ref List<Annexure1TableSummary> lstSupplWise, ref List<Annexure1TableSummary> lstTableSummary, ref List<Annexure1Summary> lstMainSummary, ref string sError)
        {
            // Every Convert.ToInt32 and Convert.ToDecimal below throws on text that is not a
            // number, for example "12.50" read as a count. All such failures land in the single
            // catch at the end, so no partial result is published through tbl_Summary.
            try
            {
                // This is the zero used for blank amounts in the final groupings.
                decimal bd2 = 0.00M;
                // This one BLNewGSTReturn instance serves all three reads: the saved line items
                // and the two summary sources.
                BLNewGSTReturn blGSTform = new BLNewGSTReturn();
                // The empty list is replaced at once by the call below. Later lookups use it only
                // through Where filters, so it must not be null when they run.
                List<DGVGSTNormalForm> Annexure1LineItems = new List<DGVGSTNormalForm>();
                // The line items are fetched for the "Normal ANX-1" form over the from and to
                // dates with the return's tag. They supply rows 11, 14, 15, 16 and 17 when
                // matching entries exist. sError is passed by ref, so any text the call leaves
                // there is what gets logged just below.
                Annexure1LineItems = blGSTform.GetNGREditFieldData(iCompId, "Normal ANX-1", _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref sError);
                // A null result from the line-item source is not fatal. It is logged and replaced
                // with an empty list, so the 3L and amendment lookups below fall back to their
                // placeholder rows.
                if (Annexure1LineItems == null)
                {
                    // The message written here is whatever sError holds after the line-item call.
                    // This goes to a separate log file from the one used for source failures
                    // further down.
                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadNormalAnnexure1Data() : " + sError);
                    // With an empty list, none of the SNO or Description lookups below can match.
                    // Rows 11 and 15 then take placeholders, and rows 14, 16 and 17 fall back to
                    // grouped category data.
                    Annexure1LineItems = new List<DGVGSTNormalForm>();
                }
                //Annexure1
                Annexure1Summary mainSNO5 = new Annexure1Summary();

                // This holds the category rows keyed by business type and document type. After the
                // GroupBy below it has one entry per distinct pair, and each row block filters it
                // by business type.
                List<Annexure1Summary> lstAnnSummary = new List<Annexure1Summary>();

                // These ref outputs are replaced at the start, so on failure the caller sees
                // emptied lists rather than its original ones. tbl_Summary is assigned only on
                // success.
                lstMainSummary = new List<Annexure1Summary>();
                // A new empty list for the table summary. It is overwritten by the first source's
                // Item1 and then extended by the second source.
                lstTableSummary = new List<Annexure1TableSummary>();
                // The exclusion, document-wise and party-wise lists are built locally and only
                // published to the ref outputs once both sources have been merged.
                List<ExclusionData> lstExclusionSummary = new List<ExclusionData>();
                List<Annexure1TableSummary> lstDocWise1 = new List<Annexure1TableSummary>();
                List<Annexure1TableSummary> lstSupplWise1 = new List<Annexure1TableSummary>();

                // maxGSTNo goes by ref into both source calls. On a failed call its text becomes
                // sError and the log message. Nothing else in this method reads it.
                string maxGSTNo = string.Empty;

                // The period is passed as one string that joins the from and to values with " and
                // ". The same argument list is repeated for the second source, so a change to one
                // call's arguments usually needs the same change in the other.
                var tuple2 = blGSTform.GetANX1ANX2Data(iCompId, 1, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref maxGSTNo);
                // The first source must yield at least one non-null list. Otherwise the method
                // fails with maxGSTNo as the error text, and that text is also written to the log.
                // The Item4 and Item5 lists are taken without their own null check.
                if (tuple2.Item1 != null || tuple2.Item2 != null || tuple2.Item3 != null)
                {
                    // If any of the first three items is non-null, all five are taken exactly as
                    // returned, so an individual item can still be null at this point.
                    lstTableSummary = tuple2.Item1;
                    lstExclusionSummary = tuple2.Item2;
                    lstAnnSummary = tuple2.Item3;
                    lstSupplWise1 = tuple2.Item4;
                    lstDocWise1 = tuple2.Item5;
                }
                else
                {
                    // The failure text comes from maxGSTNo as the source left it, not from an
                    // exception.
                    sError = maxGSTNo;
                    // Source failures are logged to NorvaRaBL.log, the same file the catch block
                    // writes to.
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadNormalAnnexure1Data() : " + maxGSTNo);
                    // At this return, lstExclusiondata, lstDocWise, lstSupplWise and tbl_Summary
                    // still hold what the caller passed in. Only lstMainSummary and
                    // lstTableSummary have already been replaced.
                    return false;
                }

                // tuple2 is declared with var from the first call and reused here, so the second
                // source has to return the same tuple type as the first.
                tuple2 = null;
                // The second source is appended to the first, so both together feed every later
                // total. A null result here also ends the method with failure, after it has
                // already replaced lstTableSummary and lstMainSummary with new lists.
                tuple2 = blGSTform.GetANX1ANX2ReturnsData(iCompId, 1, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref maxGSTNo);
                // Unlike the first source, the second is checked for a null tuple before its items
                // are read. A null tuple fails the whole method.
                if (tuple2 != null)
                {
                    // A non-null tuple whose first three items are all null appends nothing, and
                    // the method goes on with the first source's data alone.
                    if (tuple2.Item1 != null || tuple2.Item2 != null || tuple2.Item3 != null)
                    {
                        // Concat keeps the first source's rows ahead of the second's. ToList makes
                        // a new list but holds the same row objects, so the in-place sign flips
                        // further down change the objects that both sources handed back.
                        lstTableSummary = lstTableSummary.Concat(tuple2.Item1).ToList();
                        // The merged exclusion list is published as is. No sign flip or grouping
                        // is applied to it later.
                        lstExclusionSummary = lstExclusionSummary.Concat(tuple2.Item2).ToList();
                        // Category rows from both sources are merged here so that the later
                        // GroupBy on business type and document type adds matching pairs into one
                        // entry.
                        lstAnnSummary = lstAnnSummary.Concat(tuple2.Item3).ToList();
                        // The party rows from both sources are merged before the sign flip and the
                        // party grouping, so the same party from either source ends up in one
                        // line.
                        lstSupplWise1 = lstSupplWise1.Concat(tuple2.Item4).ToList();
                        // Document-wise rows from both sources are concatenated. This is the last
                        // step that touches them.
                        lstDocWise1 = lstDocWise1.Concat(tuple2.Item5).ToList();
                    }
                }
                else
                {
                    // This branch is taken only when the second call returns a null tuple. The
                    // error text again comes from maxGSTNo.
                    sError = maxGSTNo;
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadNormalAnnexure1Data() : " + maxGSTNo);
                    // By now lstTableSummary holds the first source's table summary, but that
                    // object is the method's own local value. Because the caller passes the list
                    // by ref, it already sees that list.
                    return false;
                }
                // Exclusion data is handed out here, before any sign rule. Whatever sign the
                // sources gave each row is kept.
                lstExclusiondata = lstExclusionSummary;
                // The document-wise list is published without the credit and debit note negation,
                // so its amounts keep the signs the sources returned. Only the party-wise and
                // category lists are flipped.
                lstDocWise = lstDocWise1;
                // These six totals are computed twice: first for row 12 and then reassigned for
                // row 18. Each is fully overwritten before use, so nothing carries over from the
                // row-12 pass.
                int GSTB2CInvoices = 0;
                decimal GSTB2CTaxableValue = 0.00M;
                decimal GSTB2CIGST = 0.00M;
                decimal GSTB2CCGST = 0.00M;
                decimal GSTB2CSGST = 0.00M;
                decimal GSTB2CCESS = 0.00M;
                // Rows are appended to this list strictly in row-number order. Rows 6, 12 and 18
                // are computed by reading earlier entries back by SNO, so every block must run in
                // its current position.
                List<Annexure1Summary> tbl_Summary_total = new List<Annexure1Summary>();
                // On an empty party-wise list, both the sign flip and the grouping are skipped,
                // and it is returned as is.
                if (lstSupplWise1.Count > 0)
                {
                    // ForEach changes each row object in place. The amounts are stored back as
                    // strings, so any other list that holds the same objects sees the flipped
                    // values too.
                    lstSupplWise1.ForEach(x =>
                    {
                        // Sign rule: credit notes are negated for every business type except the
                        // inward ones (RCM, IMPS, IMPG, IMPGSEZ, ISD). For those inward types,
                        // debit notes are negated instead. For example, an outward credit note of
                        // 500 becomes -500, so it reduces the grouped totals. Values are stored as
                        // strings, so each one is parsed, negated and written back. A blank value
                        // counts as 0.
                        if (x.DocumentType == "Credit Note" && (x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD"))
                        {
                            // With TotalInvoicevalue "1180" on a B2B credit note, SugamAmt yields
                            // 1180, multiplying by -1 gives -1180, and "-1180" is written back.
                            // Invoices and any other document types are left untouched.
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                        {
                            // For an inward type such as RCM, a debit note of "300" becomes
                            // "-300". An RCM credit note of 300 is left positive, which is the
                            // reverse of the outward rule.
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                    });
                    // The party-wise list is grouped by party, place-of-supply, GSTIN and
                    // original/revised identity fields, so rows for the same party are summed into
                    // one line. Document type is not part of the key, so the credit and debit
                    // notes already negated above net against invoices here. Blank amounts are
                    // taken as zero.
                    lstSupplWise1 = lstSupplWise1.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.GSTINPAN, x.RecipientGSTINPAN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN })
                                       .Select(y => new Annexure1TableSummary
                                       {
                                           NRBusinessType = y.Key.NRBusinessType,
                                           Customervendor = y.Key.Customervendor,
                                           Customervendorname = y.Key.Customervendorname,
                                           CustomerVendorCode = y.Key.CustomerVendorCode,
                                           PlaceofSupply = y.Key.PlaceofSupply,
                                           GSTIN = y.Key.GSTIN,
                                           RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                                           GSTINPAN = y.Key.GSTINPAN,
                                           RecipientGSTINPAN = y.Key.RecipientGSTINPAN,
                                           EcommerceGSTIN = y.Key.EcommerceGSTIN,
                                           NoofInvoices = y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices)).ToString(),
                                           TotalInvoicevalue = y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0.00M : Convert.ToDecimal(z.TotalInvoicevalue)).ToString(),
                                           Totaltaxablevalue = y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0.00M : Convert.ToDecimal(z.Totaltaxablevalue)).ToString(),
                                           TotalIntegratedtax = y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0.00M : Convert.ToDecimal(z.TotalIntegratedtax)).ToString(),
                                           TotalCentraltax = y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? 0.00M : Convert.ToDecimal(z.TotalCentraltax)).ToString(),
                                           TotalStateUTtax = y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? 0.00M : Convert.ToDecimal(z.TotalStateUTtax)).ToString(),
                                           TotalCess = y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? 0.00M : Convert.ToDecimal(z.TotalCess)).ToString(),
                                           OriginalCustomervendor = y.Key.OriginalCustomervendor,
                                           OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                                           RevisedCustomervendor = y.Key.RevisedCustomervendor,
                                           RevisedCustomervendorname = y.First().RevisedCustomervendorname,
                                           OriginalGSTIN = y.Key.OriginalGSTIN,
                                           RevisedGSTIN = y.Key.RevisedGSTIN,
                                           OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                                       }).ToList();
                }
                // lstSupplWise receives the flipped and grouped list. If the merged list was
                // empty, the same empty list object is handed out unchanged.
                lstSupplWise = lstSupplWise1;
                // Each category row is changed in place, in the same way as the party rows above.
                // Only five amount fields are negated here; record and invoice counts keep their
                // sign.
                lstAnnSummary.ForEach(x =>
                {
                    // This is the same sign rule as the party-wise list, applied to the category
                    // rows before they are grouped. It has to run before the GroupBy below, or the
                    // notes would be added instead of netted.
                    if (x.DocumentType == "Credit Note" && (x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD"))
                    {
                        // As an example, an outward credit note with TaxableValue "200" becomes
                        // "-200". Grouped with an invoice entry of 1000 for the same business type
                        // it still stays a separate document-type entry, and the two only net when
                        // rows collapse per row number at the end.
                        x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(SugamAmt(x.Statetax) * -1);
                        x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1);
                    }
                    else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                    {
                        // The inward debit-note branch negates the same five fields. A debit note
                        // that is neither inward nor outward under these tests is left as it is.
                        x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(SugamAmt(x.Statetax) * -1);
                        x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1);
                    }
                });
                // Rows from the two data sources are merged per business type and document type.
                // Counts and amounts are summed, with blanks taken as zero. Totaltaxablevalue and
                // StatetaxUTtax repeat the taxable value and state-tax sums, so both display
                // columns agree. VType is not carried into the new rows, so the VType used by
                // later category rows comes out unset.
                lstAnnSummary = lstAnnSummary.GroupBy(x => new { x.NRBusinessType, x.DocumentType })
                                   .Select(z => new Annexure1Summary
                                   {
                                       NRBusinessType = z.Key.NRBusinessType,
                                       DocumentType = z.Key.DocumentType,
                                       NumberofRecords = z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                                       NoofInvoices = z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                                       TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0.00M : Convert.ToDecimal(k.TaxableValue)).ToString(),
                                       Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0.00M : Convert.ToDecimal(k.TaxableValue)).ToString(),
                                       Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0.00M : Convert.ToDecimal(k.Centraltax)).ToString(),
                                       Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0.00M : Convert.ToDecimal(k.Statetax)).ToString(),
                                       StatetaxUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0.00M : Convert.ToDecimal(k.Statetax)).ToString(),
                                       Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0.00M : Convert.ToDecimal(k.Integratedtax)).ToString(),
                                       Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0.00M : Convert.ToDecimal(k.Cess)).ToString()
                                   }).ToList();
                // mainSNO5 is a fresh, unfilled object. Every placeholder row built from it below
                // therefore carries whatever defaults Annexure1Summary has, so a category with no
                // data still shows a row with its fixed number and label.
                mainSNO5 = new Annexure1Summary();
                //B2C
                List<Annexure1Summary> lstTemp = new List<Annexure1Summary>();
                // Each category block adds one row per document type found for that business type,
                // all under the same row number. With no data, it adds a single placeholder, so
                // every row number from 1 to 18 always exists in the output.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "B2C").ToList();
                // Row 1 gets one entry for each document type found under B2C. For example,
                // invoices and credit notes give two row-1 entries, which are later folded into
                // one line in tbl_Summary.
                if (lstTemp.Count > 0)
                {
                    // Each grouped pair becomes its own row-1 entry. Their order follows the
                    // GroupBy output, which is the order in which each business and document type
                    // pair first appeared in the merged list.
                    foreach (var item in lstTemp)
                    {
                        // NoofInvoices is filled from the grouped NumberofRecords, not from the
                        // grouped NoofInvoices, and the same holds in every data-driven category
                        // block. The totals and the final groupings then see equal counts in both
                        // fields.
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "1",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The placeholder sets only the row number, label, record count and five
                    // amounts taken from the blank object. DocumentType, VType, NoofInvoices,
                    // Totaltaxablevalue and StatetaxUTtax are left at the class defaults.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "1",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 2 comes from the SalB2B business type. It uses the same
                // one-entry-per-document-type rule as row 1, with central, state and integrated
                // tax all carried through.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "SalB2B").ToList();
                // An empty match falls through to a single placeholder, so row 2 is always present
                // for the row-6 total.
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "2",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // Row 2's placeholder has the same shape as row 1's, with only the label and
                    // row number changed.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "2",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // For exports, central and state tax are forced to "0" and only integrated tax and
                // cess are carried. The SEZ, IMPS, IMPG and IMPGSEZ blocks do the same.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "EXP").ToList();
                // Row 3 takes the EXP business type. Central and state tax are written as the
                // literal "0", so they add nothing to rows 6, 12 and 18 even if the source rows
                // had values there.
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        // The integrated tax and cess on each EXP entry come from the grouped
                        // sums, which already include negated credit notes.
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "3",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3C & 3D- Exports with/without payment of tax (EXP)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The EXP placeholder also forces "0" into central, state and StatetaxUTtax,
                    // while the taxable value, integrated tax and cess come from the blank object.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "3",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3C & 3D- Exports with/without payment of tax (EXP)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 4 takes EXPSEZ rows and applies the same rule as exports, so only integrated
                // tax and cess carry values.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "EXPSEZ").ToList();
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "4",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3E & 3F- Supplies to SEZ with/without payment of tax (SEZ)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The SEZ placeholder mirrors the export placeholder, with row number 4.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "4",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3E & 3F- Supplies to SEZ with/without payment of tax (SEZ)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 5 takes DE rows. Unlike exports and SEZ supplies, it carries central and
                // state tax as well as integrated tax and cess.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "DE").ToList();
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "5",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3G- Deemed exports (DE)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The DE placeholder is the last block before the row-6 total, so it must stay
                    // ahead of that add for row 5 to be counted.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "5",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3G- Deemed exports (DE)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 6 must be added after rows 1 to 5 and before any later row. At this moment
                // the list holds only those rows, so summing the whole list gives their total.
                // Moving this add later would pull inward and amendment rows into the outward
                // total. Blank fields count as zero.
                tbl_Summary_total.Add(new Annexure1Summary
                {
                    SNO = "6",
                    NumberofRecords = Convert.ToString(tbl_Summary_total.Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords))),
                    OutwardInwardSupplyType = "Total Outward supplies(1 to 5)",
                    TaxableValue = Convert.ToString(tbl_Summary_total.Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue))),
                    Centraltax = Convert.ToString(tbl_Summary_total.Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax))),
                    Statetax = Convert.ToString(tbl_Summary_total.Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax))),
                    Integratedtax = Convert.ToString(tbl_Summary_total.Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax))),
                    Cess = Convert.ToString(tbl_Summary_total.Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)))
                });

                //RCM

                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "RCM").ToList();
                // Row 7 takes RCM rows. These already went through the inward sign rule, so RCM
                // debit notes arrive here negative and RCM credit notes positive.
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        // Several RCM document types give several row-7 entries, and this is why
                        // the row-12 total sums row 7 instead of reading a single entry.
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "7",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // With no RCM data, row 7 is a single placeholder. It then adds nothing to row
                    // 12 as long as its blank fields are empty or whitespace.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "7",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 8 takes IMPS rows, with central and state tax forced to "0". It is the last
                // row that counts toward row 12.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "IMPS").ToList();
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "8",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3I- Import of Services (IMPS)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The IMPS placeholder keeps row 8 present so the row-12 sum over SNO "8" has
                    // something to read even with no data.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "8",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3I- Import of Services (IMPS)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 9 takes IMPG rows with central and state tax forced to "0". Row 9 is shown
                // but feeds neither row 12 nor row 18.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "IMPG").ToList();
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "9",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3J- Import of Goods (IMPG)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The IMPG placeholder has the same shape as the other import placeholders,
                    // with row number 9.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "9",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3J- Import of Goods (IMPG)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 10 takes IMPGSEZ rows. Like row 9, it is shown but left out of both
                // liability totals.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "IMPGSEZ").ToList();
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "10",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3K- Import of goods from SEZ units/developers (IMPG SEZ)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The IMPGSEZ placeholder completes the inward block before row 11.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "10",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3K- Import of goods from SEZ units/developers (IMPG SEZ)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // This list holds the line-item match for row 11.
                List<DGVGSTNormalForm> lstTemp36 = new List<DGVGSTNormalForm>();
                // Row 11 comes from the line-item source entry whose SNO is "3L", not from the
                // grouped category rows. Only the first match is used.
                lstTemp36 = Annexure1LineItems.Where(x => x.SNO == "3L").ToList();
                // Row 11 is added either from the line item or as a placeholder, but never from
                // the grouped category data, unlike rows 14, 16 and 17.
                if (lstTemp36.Count > 0)
                {
                    // The taxes map from the line item's CGST, SGST and IGST fields onto the
                    // central, state and integrated columns. Any further "3L" line items after the
                    // first are ignored.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        img = "",
                        SNO = "11",
                        NumberofRecords = lstTemp36[0].NumberofRecords,
                        OutwardInwardSupplyType = "3L- Missing DocumentTypes (provisional credit availed)",
                        TaxableValue = Convert.ToString(lstTemp36[0].TaxableValue),
                        Centraltax = Convert.ToString(lstTemp36[0].CGST),
                        Statetax = Convert.ToString(lstTemp36[0].SGST),
                        StateUTtax = Convert.ToString(lstTemp36[0].SGST),
                        Integratedtax = Convert.ToString(lstTemp36[0].IGST),
                        Cess = Convert.ToString(lstTemp36[0].Cess)
                    });
                }
                else
                {
                    // Without a "3L" line item, row 11 falls back to the blank object, like the
                    // category placeholders.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        img = "",
                        SNO = "11",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3L- Missing DocumentTypes (provisional credit availed)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 6 is always added above, so indexing its first match cannot miss. Rows 7 and
                // 8 may hold several document-type entries, so they are summed rather than
                // indexed. Row 12 is row 6 plus rows 7 and 8 only; rows 9 to 11 are not part of
                // it. For example, row 6 = 10 records, row 7 = 2 and row 8 = 1 gives row 12 = 13.
                GSTB2CInvoices = Convert.ToInt32(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].NumberofRecords) ? "0" : tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].NumberofRecords) +
                                 Convert.ToInt32(tbl_Summary_total.Where(x => x.SNO == "7").Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords))) +
                                 Convert.ToInt32(tbl_Summary_total.Where(x => x.SNO == "8").Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));
                // The taxable value follows the same pattern as the record count. For example, row
                // 6 = 5500, row 7 = 800 and row 8 = -100 give 6200 for row 12. Blank or whitespace
                // values are treated as "0" before parsing.
                GSTB2CTaxableValue = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].TaxableValue) ? "0" : tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].TaxableValue) +
                                     Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue))) +
                                     Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));
                // Integrated tax for row 12 adds row 6's value to every row-7 and row-8 entry.
                // Export, SEZ and import rows contribute here only through integrated tax, because
                // their central and state columns were forced to "0".
                GSTB2CIGST = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Integratedtax) ? "0" : tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Integratedtax) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));
                // Central tax for row 12 sums the same three rows. IMPS entries in row 8 add
                // nothing here, because their central tax is the literal "0".
                GSTB2CCGST = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Centraltax) ? "0" : tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Centraltax) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));
                // State tax for row 12 reads Statetax, not StatetaxUTtax. So only the Statetax
                // field of each contributing row affects this total.
                GSTB2CSGST = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Statetax) ? "0" : tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Statetax) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));
                // Cess for row 12 uses the same row 6 plus rows 7 and 8 rule as the other columns.
                GSTB2CCESS = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Cess) ? "0" : tbl_Summary_total.Where(x => x.SNO == "6").ToList()[0].Cess) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));
                // Row 12 is appended after row 11, so it follows row 11 in the final order even
                // though row 11 is not part of its sum. Like row 6, it leaves VType, DocumentType
                // and NoofInvoices unset.
                tbl_Summary_total.Add(new Annexure1Summary
                {
                    img = "",
                    SNO = "12",
                    NumberofRecords = Convert.ToString(GSTB2CInvoices),
                    OutwardInwardSupplyType = "Total Liability excluding amendments(6+7+8)",
                    TaxableValue = Convert.ToString(GSTB2CTaxableValue),
                    Integratedtax = Convert.ToString(GSTB2CIGST),
                    Centraltax = Convert.ToString(GSTB2CCGST),
                    Statetax = Convert.ToString(GSTB2CSGST),
                    Cess = Convert.ToString(GSTB2CCESS)
                });

                //Ecomm
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "EcomSales").ToList();
                // Row 13 takes the EcomSales rows. It sits between the two totals but is counted
                // in neither row 12 nor row 18.
                if (lstTemp.Count > 0)
                {
                    foreach (var item in lstTemp)
                    {
                        // Only an e-commerce row built from data gets the expand-icon image path.
                        // The placeholder row has none.
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "13",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "4- Supplies made through e-commerce operators",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // With no e-commerce data, row 13 is a bare placeholder without the image
                    // path.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "13",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "4- Supplies made through e-commerce operators",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // This list is reused for the line-item lookups of rows 14, 15, 16 and 17, and it
                // is reassigned before each row.
                List<DGVGSTNormalForm> lstTemp3 = new List<DGVGSTNormalForm>();

                // For row 14, the line-item entry takes precedence over the grouped category rows.
                // Its record count comes from the Other field, read as a decimal and truncated to
                // an integer, for example "4.0" gives 4. The grouped rows are used only when no
                // line item exists.
                lstTemp3 = Annexure1LineItems.Where(x => x.SNO == "SalB2BA").ToList();
                // The grouped SalB2BA rows are fetched even when the line-item branch wins. In
                // that case they are not used.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "SalB2BA").ToList();
                // The line-item test comes first. A single "SalB2BA" line item therefore replaces
                // every grouped SalB2BA entry with one row-14 line.
                if (lstTemp3.Count > 0)
                {
                    // Other is parsed as a decimal and passed to Convert.ToInt32, which rounds to
                    // the nearest whole number and sends halves to the even side. So "4.6" gives 5
                    // and "4.5" gives 4. Text that is not a number throws and ends in the catch.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "14",
                        NumberofRecords = Convert.ToInt32(Convert.ToDecimal(lstTemp3[0].Other)).ToString(),
                        OutwardInwardSupplyType = "3B. Amendment regular- registered persons (B2BA)",
                        TaxableValue = Convert.ToString(lstTemp3[0].TaxableValue),
                        Centraltax = Convert.ToString(lstTemp3[0].CGST),
                        Statetax = Convert.ToString(lstTemp3[0].SGST),
                        StatetaxUTtax = Convert.ToString(lstTemp3[0].SGST),
                        Integratedtax = Convert.ToString(lstTemp3[0].IGST),
                        Cess = Convert.ToString(lstTemp3[0].Cess)
                    });
                }
                else if (lstTemp.Count > 0)
                {
                    // This branch is used only when no line item matched. Each SalB2BA document
                    // type then gets its own row-14 entry, as in the category blocks above.
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "14",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3B. Amendment regular- registered persons (B2BA)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // Only this placeholder sets bExpand, as the string "false". The other blocks
                    // leave it at the class default.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        bExpand = "false",
                        SNO = "14",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3B. Amendment regular- registered persons (B2BA)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 15 is filled from the saved line item when one exists, else from the
                // placeholder values.
                lstTemp3 = Annexure1LineItems.Where(x => x.Description == "SalB2BAO").ToList();
                // Row 15 has no grouped fallback. It is either the first "SalB2BAO" line item,
                // matched by Description, or the blank placeholder.
                if (lstTemp3.Count > 0)
                {
                    // NumberofRecords is copied as text here. If it is not a whole number, the
                    // row-18 sum that parses it with Convert.ToInt32 will throw.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "15",
                        NumberofRecords = lstTemp3[0].NumberofRecords,
                        OutwardInwardSupplyType = "3BA. Amendment (others)- registered persons (B2BAO)",
                        TaxableValue = Convert.ToString(lstTemp3[0].TaxableValue),
                        Centraltax = Convert.ToString(lstTemp3[0].CGST),
                        Statetax = Convert.ToString(lstTemp3[0].SGST),
                        StatetaxUTtax = Convert.ToString(lstTemp3[0].SGST),
                        Integratedtax = Convert.ToString(lstTemp3[0].IGST),
                        Cess = Convert.ToString(lstTemp3[0].Cess)
                    });
                }
                else
                {
                    // The row-15 placeholder keeps the row present for the row-18 total.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "15",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3BA. Amendment (others)- registered persons (B2BAO)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Rows 16 and 17 follow the same precedence as row 14, but they match line items
                // on Description rather than SNO, and they take NumberofRecords directly. Only the
                // first line-item match is used.
                lstTemp3 = Annexure1LineItems.Where(x => x.Description == "EXPSEZA").ToList();
                // The grouped EXPSEZA rows are the fallback for row 16 when no line item has the
                // Description "EXPSEZA".
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "EXPSEZA").ToList();
                // The line item wins over grouped data, as it does for row 14.
                if (lstTemp3.Count > 0)
                {
                    // Even on the line-item path, central and state tax are written as "0" for row
                    // 16, so the line item's CGST and SGST are not read.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "16",
                        NumberofRecords = lstTemp3[0].NumberofRecords,
                        OutwardInwardSupplyType = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)",
                        TaxableValue = Convert.ToString(lstTemp3[0].TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(lstTemp3[0].IGST),
                        Cess = Convert.ToString(lstTemp3[0].Cess)
                    });
                }
                else if (lstTemp.Count > 0)
                {
                    // Each EXPSEZA document type gets its own row-16 entry, with central and state
                    // tax forced to "0".
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "16",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // The SEZ amendment placeholder forces the same zero columns as the other SEZ
                    // rows.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "16",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // The line item for row 17 is matched on Description "DEA".
                lstTemp3 = Annexure1LineItems.Where(x => x.Description == "DEA").ToList();
                // The grouped DEA rows serve as row 17's fallback.
                lstTemp = lstAnnSummary.Where(x => x.NRBusinessType == "DEA").ToList();
                // Precedence again goes to the line item, and only its first match is used.
                if (lstTemp3.Count > 0)
                {
                    // Unlike row 16, the DEA line item carries its own CGST and SGST values into
                    // the central and state columns.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "17",
                        NumberofRecords = lstTemp3[0].NumberofRecords,
                        OutwardInwardSupplyType = "3E&3G. Amendment- Deemed exports (DEA)",
                        TaxableValue = Convert.ToString(lstTemp3[0].TaxableValue),
                        Centraltax = Convert.ToString(lstTemp3[0].CGST),
                        Statetax = Convert.ToString(lstTemp3[0].SGST),
                        StatetaxUTtax = Convert.ToString(lstTemp3[0].SGST),
                        Integratedtax = Convert.ToString(lstTemp3[0].IGST),
                        Cess = Convert.ToString(lstTemp3[0].Cess)
                    });
                }
                else if (lstTemp.Count > 0)
                {
                    // Each DEA document type becomes a row-17 entry that carries all four tax
                    // columns.
                    foreach (var item in lstTemp)
                    {
                        tbl_Summary_total.Add(new Annexure1Summary
                        {
                            SNO = "17",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = item.NumberofRecords,
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3E&3G. Amendment- Deemed exports (DEA)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    // Row 17's placeholder is the last category row added before the row-18 total.
                    tbl_Summary_total.Add(new Annexure1Summary
                    {
                        SNO = "17",
                        NumberofRecords = mainSNO5.NumberofRecords,
                        OutwardInwardSupplyType = "3E&3G. Amendment- Deemed exports (DEA)",
                        TaxableValue = Convert.ToString(mainSNO5.TaxableValue),
                        Centraltax = Convert.ToString(mainSNO5.Centraltax),
                        Statetax = Convert.ToString(mainSNO5.Statetax),
                        Integratedtax = Convert.ToString(mainSNO5.Integratedtax),
                        Cess = Convert.ToString(mainSNO5.Cess)
                    });
                }
                // Row 12 is always added before this point, so indexing its first match cannot
                // miss. Rows 14 to 17 are summed because each may hold several entries. Row 13 is
                // not included. For example, row 12 = 13 records plus 3 records in row 14 gives
                // row 18 = 16.
                GSTB2CInvoices = Convert.ToInt32(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].NumberofRecords) ? "0" : tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].NumberofRecords) +
                                 Convert.ToInt32(tbl_Summary_total.Where(x => x.SNO == "14").Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords))) +
                                 Convert.ToInt32(tbl_Summary_total.Where(x => x.SNO == "15").Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords))) +
                                 Convert.ToInt32(tbl_Summary_total.Where(x => x.SNO == "16").Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords))) +
                                 Convert.ToInt32(tbl_Summary_total.Where(x => x.SNO == "17").Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));
                // The row-18 taxable value is row 12 plus every entry in rows 14 to 17. For
                // example, row 12 = 6200, row 14 = -300 and row 16 = 500 give 6400.
                GSTB2CTaxableValue = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].TaxableValue) ? "0" : tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].TaxableValue) +
                                     Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue))) +
                                     Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue))) +
                                     Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue))) +
                                     Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));
                // Integrated tax for row 18 reads row 12's stored string, which was itself written
                // from a decimal sum, so it parses back cleanly under the same culture.
                GSTB2CIGST = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Integratedtax) ? "0" : tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Integratedtax) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));
                // Central tax for row 18 gets nothing from row 16, because that row's central tax
                // is always "0".
                GSTB2CCGST = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Centraltax) ? "0" : tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Centraltax) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));
                // State tax again reads Statetax only, for both row 12 and rows 14 to 17.
                GSTB2CSGST = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Statetax) ? "0" : tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Statetax) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));
                // Cess for row 18 completes the six totals. These accumulators are not read again
                // after row 18 is built.
                GSTB2CCESS = Convert.ToDecimal(string.IsNullOrWhiteSpace(tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Cess) ? "0" : tbl_Summary_total.Where(x => x.SNO == "12").ToList()[0].Cess) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess))) +
                             Convert.ToDecimal(tbl_Summary_total.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(string.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));
                // Row 18 is the last row added. None of the rows assigned NRBusinessType, so in
                // the grouping that follows that key holds the same default for every row. The
                // rows are in effect grouped by row number, label and document type, and GroupBy
                // keeps them in order of first appearance, so rows 1 to 18 stay in sequence.
                tbl_Summary_total.Add(new Annexure1Summary
                {
                    img = "",
                    SNO = "18",
                    NumberofRecords = Convert.ToString(GSTB2CInvoices),
                    OutwardInwardSupplyType = "Total Liability including amendments(12+14+15+16+17)",
                    TaxableValue = Convert.ToString(GSTB2CTaxableValue),
                    Integratedtax = Convert.ToString(GSTB2CIGST),
                    Centraltax = Convert.ToString(GSTB2CCGST),
                    Statetax = Convert.ToString(GSTB2CSGST),
                    Cess = Convert.ToString(GSTB2CCESS)
                });
                // Regrouping by row number, supply-type label, business type and document type
                // folds together the rows that share those keys. A zero count becomes an empty
                // string, so empty placeholder rows show a blank count rather than "0". Money sums
                // still print as "0" when zero.
                tbl_Summary_total = tbl_Summary_total.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType, x.NRBusinessType, x.DocumentType })
                               .Select(z => new Annexure1Summary
                               {
                                   SNO = z.Key.SNO,
                                   DocumentType = z.Key.DocumentType,
                                   OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                                   NRBusinessType = z.Key.NRBusinessType,
                                   NumberofRecords = Convert.ToInt32(z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords))) == 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                                   NoofInvoices = Convert.ToInt32(z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices))) == 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                                   TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? bd2 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                                   Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? bd2 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                                   Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? bd2 : Convert.ToDecimal(k.Centraltax)).ToString(),
                                   Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? bd2 : Convert.ToDecimal(k.Statetax)).ToString(),
                                   StatetaxUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? bd2 : Convert.ToDecimal(k.Statetax)).ToString(),
                                   Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? bd2 : Convert.ToDecimal(k.Integratedtax)).ToString(),
                                   Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? bd2 : Convert.ToDecimal(k.Cess)).ToString()
                               }).ToList();
                // lstMainSummary gets the list that still holds separate document-type rows.
                // tbl_Summary gets the fully collapsed list below. The two outputs are different
                // list objects.
                lstMainSummary = tbl_Summary_total;
                // The second grouping drops business type and document type, so each row number
                // collapses to one line. For example, two row-2 entries, one for invoices with
                // taxable value 1000 and one for credit notes with taxable value -200, become a
                // single row 2 with taxable value 800. The detailed per-document list was already
                // handed out through lstMainSummary before this step.
                tbl_Summary_total = tbl_Summary_total.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType })
                               .Select(z => new Annexure1Summary
                               {
                                   SNO = z.Key.SNO,
                                   OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                                   NumberofRecords = Convert.ToInt32(z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords))) == 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                                   NoofInvoices = Convert.ToInt32(z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices))) == 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                                   TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? bd2 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                                   Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? bd2 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                                   Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? bd2 : Convert.ToDecimal(k.Centraltax)).ToString(),
                                   Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? bd2 : Convert.ToDecimal(k.Statetax)).ToString(),
                                   StatetaxUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? bd2 : Convert.ToDecimal(k.Statetax)).ToString(),
                                   Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? bd2 : Convert.ToDecimal(k.Integratedtax)).ToString(),
                                   Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? bd2 : Convert.ToDecimal(k.Cess)).ToString()
                               }).ToList();
                // tbl_Summary is assigned only here, after both groupings have succeeded. It ends
                // up with exactly one line per row number from 1 to 18 in ascending order, and
                // each line's amounts are the sum of all that row's document-type entries.
                tbl_Summary = tbl_Summary_total;
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure on a non-numeric amount, is logged and
                // reported through sError. The method then returns false, and tbl_Summary is left
                // unassigned by this call.
                sError = ex.Message;
                // Only the exception message is logged and returned, with no stack trace.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadNormalAnnexure1Data() : " + ex.Message);
                // On this path, lstMainSummary and the other ref lists may already have been
                // assigned by earlier steps. Callers should trust them only when the method
                // returns true.
                return false;
            }
            // This is reached only after every step inside the try has completed and tbl_Summary
            // has been assigned.
            return true;
        }
    }
}
