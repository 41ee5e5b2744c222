/*
 * Assembles one company's Sahaj RET-2 return for one period as row lists whose amounts are held as
 * formatted text. A single BLNewGSTReturn instance makes four fetches. One returns the hand-edited
 * rows keyed by SNO. The other three return document summaries, which are merged into shared lists
 * and then split by voucher type, product category and document type. Sections run strictly in
 * order, because each sub-total sums rows already added and later tables look up earlier
 * sub-totals by their description text. Two sets of five decimal accumulators are shared by every
 * section and reset before each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {

        /// <summary>
        /// Builds every table of the Sahaj RET-2 return for one company and period. Values the user
        /// typed in by hand, fetched by their row key, take priority over values computed from
        /// documents. On any exception it returns null and puts the message in sError. Otherwise it
        /// returns the filled list, even if some fetches failed and left sError set.
        /// </summary>
        public GSTSahajDataList LoadSahajData(int iCompId, StatuatoryReturns _Statuatoryreturns, ref string sError, string sFormType = "Sahaj RET-2")
        {
            // Every section runs inside this one try block. An exception anywhere, such as
            // Convert.ToDecimal meeting text that does not parse as a number, skips all remaining
            // sections and ends in the catch below. In that case none of the tables built so far
            // reach the caller.
            try
            {
                // All four fetches go through this one instance. None of them depends on the
                // result of another, but the merge code below assumes they run in the order
                // written.
                BLNewGSTReturn oBLNewGSTReturn = new BLNewGSTReturn();
                // These are the rows the user edited by hand for this return. Each is keyed by
                // SNO, such as "3A.2" or "4B.1". Each section below uses only the first row with a
                // given key, so any duplicates are ignored.
                List<DGVGSTNormalForm> lstNormalFormData = oBLNewGSTReturn.GetNGREditFieldData(iCompId, sFormType, _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref sError);
                // If no edited rows come back, the error is logged and an empty list is used.
                // Every section then falls back to its computed or zero value instead of failing.
                if (lstNormalFormData == null)
                {
                    // This writes to its own log file rather than the one used by the document
                    // fetches. sError keeps whatever message GetNGREditFieldData set, and the
                    // method still goes on to build and return every table.
                    FConvert.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadSahajData() : " + sError);
                    // With an empty list, every lookup by SNO below finds no row. Each section
                    // then takes its computed or empty fallback branch, so a missing edit list can
                    // never raise an exception on its own.
                    lstNormalFormData = new List<DGVGSTNormalForm>();
                }

                // The result object is filled one table at a time as each section finishes. It is
                // returned only at the very end, so a caller never receives a partly built set of
                // tables.
                GSTSahajDataList _GSTSahajDataList = new GSTSahajDataList();
                // Each accumulator list starts empty, not null. This lets the Concat and Where
                // calls below run even when one or more fetches fail and hand back nothing.
                List<Annexure1TableSummary> lstDocumentsAnnexure1TableSummaryArchive = new List<Annexure1TableSummary>();
                // This list is the main source for table 3 and table 4. It holds the per-document
                // summary rows from both normal fetches, later split by VType, category and
                // document type.
                List<Annexure1Summary> lstDocumentsAnnexure1Summary = new List<Annexure1Summary>();
                // This list receives only the advance fetch's first item. No section below reads
                // it.
                List<Annexure1TableSummary> lstDocSummaryAdvancesAdjustmentsArchive = new List<Annexure1TableSummary>();
                // Only the advance fetch fills this list. Its "Advance Tax" and "Advance Tax ADJ"
                // rows supply the fallback figures for the first two rows of table 3C.
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustments = new List<Annexure1Summary>();
                // Exclusion rows from all three fetches gather here in fetch order. The first
                // fetch replaces the list and the other two append to it.
                List<ExclusionData> lstExclusionData = new List<ExclusionData>();
                // Each fetch returns a tuple of three lists: table summaries, exclusion data and
                // per-document summaries. The three variables are kept apart so that each result
                // can be checked and cleared on its own.
                Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> _ResultNormalArchive = null;
                Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> _Result = null;
                Tuple<List<Annexure1TableSummary>, List<ExclusionData>, List<Annexure1Summary>> _ResultAdjAv = null;

                // The fetches report problems through this shared variable. It is cleared before
                // each call so that a message from one fetch is not mistaken for a failure of the
                // next.
                string sErrorDescription = string.Empty;
                // The period is passed as one text fragment built from the two dates with " and "
                // between them. For example, from 20190401 and to 20190430 gives "20190401 and
                // 20190430".
                _ResultNormalArchive = oBLNewGSTReturn.GetGSTNormalData(iCompId, 3, 0, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, "" + _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString() + "", _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sErrorDescription);
                // A null tuple and a tuple of three null items are handled the same way. Both copy
                // the description into sError and log it, and both leave the lists empty.
                if (_ResultNormalArchive != null)
                {
                    // The items are taken over if at least one of them is non-null. Only when all
                    // three are null is this treated as a failure and the description reported.
                    if (_ResultNormalArchive.Item1 != null || _ResultNormalArchive.Item2 != null || _ResultNormalArchive.Item3 != null)
                    {
                        // This first fetch assigns the lists outright. The fetch below appends its
                        // rows to them, so these two calls must stay in this order.
                        lstDocumentsAnnexure1TableSummaryArchive = _ResultNormalArchive.Item1 ?? new List<Annexure1TableSummary>();
                        // Exclusion data falls back to an empty list on its own. The appends below
                        // therefore never meet a null, even if the fetch returned only some of its
                        // items.
                        lstExclusionData = _ResultNormalArchive.Item2 ?? new List<ExclusionData>();
                        // Both normal fetches put their per-document rows into Item3. Everything
                        // later filters this list, so missing rows here turn into zero totals
                        // rather than errors.
                        lstDocumentsAnnexure1Summary = _ResultNormalArchive.Item3 ?? new List<Annexure1Summary>();
                    }
                    else
                    {
                        // sError is overwritten, not appended to. If more than one fetch fails,
                        // the caller sees only the last message, while the log keeps every one.
                        sError = sErrorDescription;
                        // This log line is written for both kinds of failure. It carries only the
                        // fetch's own description, so it cannot show which of the two normal
                        // fetches failed.
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadSahajData : " + sErrorDescription);
                    }
                }
                else
                {
                    sError = sErrorDescription;
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadSahajData : " + sErrorDescription);
                }
                // Clearing the tuple here means a later read cannot pick up stale data from this
                // call.
                _ResultNormalArchive = null;


                // The reset ensures that a stale description from the first fetch is never copied
                // into sError if this second fetch fails.
                sErrorDescription = string.Empty;
                // This call takes exactly the same arguments as the first fetch but uses a
                // different method. The two result sets are merged below, not compared against
                // each other.
                _Result = oBLNewGSTReturn.GetGSTNormalReturnsData(iCompId, 3, 0, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, "" + _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString() + "", _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sErrorDescription);
                if (_Result != null)
                {
                    // At least one item must be non-null for the merge to run. A missing item is
                    // replaced by an empty sequence, so Concat always has two inputs.
                    if (_Result.Item1 != null || _Result.Item2 != null || _Result.Item3 != null)
                    {
                        // Rows from this fetch are appended after the rows from the fetch above.
                        // Totals later sum over both sets, so one document in both results counts
                        // twice.
                        lstDocumentsAnnexure1TableSummaryArchive = lstDocumentsAnnexure1TableSummaryArchive.Concat(_Result.Item1 ?? Enumerable.Empty<Annexure1TableSummary>()).ToList();
                        // Exclusion rows from this fetch follow those of the first fetch. ToList
                        // materialises the result at once, so later code does not re-run the
                        // concatenation.
                        lstExclusionData = lstExclusionData.Concat(_Result.Item2 ?? Enumerable.Empty<ExclusionData>()).ToList();
                        // After this line, lstDocumentsAnnexure1Summary holds the rows of both
                        // normal fetches in order. Every filter below reads this merged list.
                        lstDocumentsAnnexure1Summary = lstDocumentsAnnexure1Summary.Concat(_Result.Item3 ?? Enumerable.Empty<Annexure1Summary>()).ToList();
                    }
                    else
                    {
                        // This failure path matches the first fetch: the description goes into
                        // sError and the log. Rows already taken from the first fetch stay in the
                        // lists.
                        sError = sErrorDescription;
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadSahajData : " + sErrorDescription);
                    }
                }
                else
                {
                    sError = sErrorDescription;
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] LoadSahajData : " + sErrorDescription);
                }
                // The tuple is cleared, just as after the first fetch. Later code reads only the
                // merged lists.
                _Result = null;

                // The advance fetch gets its own cleared description, but its failure paths never
                // copy it into sError or the log.
                sErrorDescription = string.Empty;
                // This call takes its tag from Preferences, while the two calls above take it from
                // the return itself. It also takes no ship-address flag.
                _ResultAdjAv = oBLNewGSTReturn.GetGSTAdvancesAdjustmentsData(iCompId, 3, 0, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, "" + _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString() + "", _Statuatoryreturns.iPrefPOSCode, ref sErrorDescription);
                // A null tuple from this fetch leaves the advance lists empty. Table 3C then uses
                // the hand-entered rows or reports zeros.
                if (_ResultAdjAv != null)
                {
                    // If this fetch fails, nothing is logged and sError is left as it was. The
                    // advance tables then fall back to zero or to the hand-entered rows.
                    if (_ResultAdjAv.Item1 != null || _ResultAdjAv.Item2 != null || _ResultAdjAv.Item3 != null)
                    {
                        // Item1 is taken as it is, without the empty-list fallback used for the
                        // other two items. Any rows already in this list are replaced, not
                        // appended to.
                        lstDocSummaryAdvancesAdjustmentsArchive = _ResultAdjAv.Item1;
                        // The advance fetch's exclusion rows are added after those of both normal
                        // fetches, which completes the exclusion list.
                        lstExclusionData = lstExclusionData.Concat(_ResultAdjAv.Item2 ?? Enumerable.Empty<ExclusionData>()).ToList();
                        // Unlike the document lists above, this list is replaced rather than
                        // merged. The advance figures therefore come from this single fetch only.
                        lstDocSummaryAdvancesAdjustments = _ResultAdjAv.Item3 ?? new List<Annexure1Summary>();
                    }
                }

                // These four lists start empty and are reassigned straight away by the filters
                // below. Each filter therefore reads the merged list in full.
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustmentsSalesF = new List<Annexure1Summary>();
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustmentsSalesT1 = new List<Annexure1Summary>();
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustmentsSalesT2 = new List<Annexure1Summary>();
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustmentsSalesT3 = new List<Annexure1Summary>();

                // VType 2 rows hold the purchase side. The reverse-charge inward figures below are
                // drawn only from this list.
                lstDocSummaryAdvancesAdjustmentsSalesF = lstDocumentsAnnexure1Summary.Where(x => x.VType == 2).ToList();
                // VType 1 rows are sales. This list keeps taxable outward supplies. It drops
                // exempt, nil, non-GST and reverse-charge categories, and also service rows marked
                // as capital goods. The credit and debit note filters below repeat this same
                // category rule and must stay in step with it.
                lstDocSummaryAdvancesAdjustmentsSalesT1 = lstDocumentsAnnexure1Summary.Where(x => x.VType == 1 && (x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" && x.ProdCategory != "Non-GST" & x.ProdCategory != "Reverse Charge" && !(x.ProdType == "Service" && x.ProdCategory =="Capital Goods"))).ToList();
                // Exempt, nil and non-GST sales are split out here but are not used by any table
                // below.
                lstDocSummaryAdvancesAdjustmentsSalesT2 = lstDocumentsAnnexure1Summary.Where(x => x.VType == 1 && (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).ToList();
                // Reverse-charge sales are split out on their own. They are kept out of the
                // taxable sales list used for the B2C total.
                lstDocSummaryAdvancesAdjustmentsSalesT3 = lstDocumentsAnnexure1Summary.Where(x => x.VType == 1 && x.ProdCategory == "Reverse Charge").ToList();

                // Both note lists start empty. The two filters below replace them.
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustmentsPurchaseCR = new List<Annexure1Summary>();
                List<Annexure1Summary> lstDocSummaryAdvancesAdjustmentsPurchaseDR = new List<Annexure1Summary>();

                // Credit and debit notes are picked by document type from both sales and
                // purchases. SectionName then tells the sales notes apart from the purchase notes.
                lstDocSummaryAdvancesAdjustmentsPurchaseCR = lstDocumentsAnnexure1Summary.Where(x => x.DocumentType == "Credit Note").ToList();
                // Debit notes are picked the same way as credit notes. This list mixes sales-side
                // and purchase-side notes until SectionName separates them.
                lstDocSummaryAdvancesAdjustmentsPurchaseDR = lstDocumentsAnnexure1Summary.Where(x => x.DocumentType == "Debit Note").ToList();

                // This first set of five accumulators serves table 3 and the first four rows of
                // table 4A. It is reset before every row, so no row picks up values left by the
                // row before.
                decimal dTaxableValueNRSales3A = 0.00M, dCentraltaxSales3A = 0.00M, dStatetaxSales3A = 0.00M, dIntegratedtaxSales3A = 0.00M, dCess3A = 0.00M;
                // The second set serves table 3B, row 5 onwards of table 4A, and tables 4B to 4E.
                // It is reset before each row just like the first set.
                decimal dTaxableValueNRPurchase3H = 0.00M, dCentraltaxPurchase3H = 0.00M, dStatetaxPurchase3H = 0.00M, dIntegratedtaxPurchase3H = 0.00M, dCess3H = 0.00M;
                // This list is filled only from notes whose category passes the same rule as the
                // taxable sales list. A credit note on exempt goods therefore never reduces the
                // B2C figure.
                List<Annexure1Summary> _lstTempDataAnno = new List<Annexure1Summary>();
                // Only purchase-side notes go into this list. Both table 3B and row 5 of table 4A
                // read it.
                List<Annexure1Summary> _lstTempDataAA = new List<Annexure1Summary>();
                // This list collects rows 1 to 3 of table 3, in that order. The sub-total and
                // grand-total steps depend on that order and on the exact labels.
                List<DGVGSTSahaj> lstTbl_3A = new List<DGVGSTSahaj>();
                // Table 3B has just two rows: the reverse-charge line and its sub-total.
                List<DGVGSTSahaj> lstTbl_3B = new List<DGVGSTSahaj>();

                //3(a) Taxable supplies made to consumers and Unregistered Persons (B2C) - Scroll up
                #region 3(a) Taxable supplies made to consumers and Unregistered Persons (B2C) - Scroll up
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                ///sales
                _lstTempDataAnno = _lstTempDataAnno.Concat(lstDocSummaryAdvancesAdjustmentsPurchaseCR.Where(x => x.SectionName == "CN-Sales" && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" && x.ProdCategory != "Non-GST" & x.ProdCategory != "Reverse Charge" && !(x.ProdType == "Service" && x.ProdCategory == "Capital Goods")).ToList()).ToList();
                // The note lists are gathered into one temporary list. The sums below then split
                // it again by SectionName, so each note is counted in exactly one direction.
                _lstTempDataAnno = _lstTempDataAnno.Concat(lstDocSummaryAdvancesAdjustmentsPurchaseDR.Where(x => x.SectionName == "DN-Sales" && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" && x.ProdCategory != "Non-GST" & x.ProdCategory != "Reverse Charge" && !(x.ProdType == "Service" && x.ProdCategory == "Capital Goods")).ToList()).ToList();
                // B2C taxable value equals sales plus debit notes minus credit notes. For example,
                // 10000 in sales, 500 in debit notes and 800 in credit notes give 9700. The same
                // formula is used for each tax head below.
                dTaxableValueNRSales3A = lstDocSummaryAdvancesAdjustmentsSalesT1.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.TaxableValue)) +
                    _lstTempDataAnno.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.TaxableValue)) -
                    _lstTempDataAnno.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.TaxableValue));
                // Central tax follows the taxable value pattern: B2C sales plus sales debit notes
                // minus sales credit notes. With 900 on sales, 45 on debit notes and 72 on credit
                // notes it gives 873.
                dCentraltaxSales3A = lstDocSummaryAdvancesAdjustmentsSalesT1.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Centraltax)) +
                    _lstTempDataAnno.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Centraltax)) -
                    _lstTempDataAnno.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Centraltax));
                // State tax uses the same three filters. Each tax head is summed on its own, so a
                // note row that carries only central tax changes only that head.
                dStatetaxSales3A = lstDocSummaryAdvancesAdjustmentsSalesT1.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Statetax)) +
                    _lstTempDataAnno.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Statetax)) -
                    _lstTempDataAnno.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Statetax));
                // Integrated tax is summed the same way. A B2C sale usually carries either
                // integrated tax or central plus state tax, so one of these figures is often zero.
                dIntegratedtaxSales3A = lstDocSummaryAdvancesAdjustmentsSalesT1.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Integratedtax)) +
                    _lstTempDataAnno.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Integratedtax)) -
                    _lstTempDataAnno.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Integratedtax));
                // Cess follows the same rule. Convert.ToDecimal on each field means that a null
                // value counts as zero, while non-numeric text throws.
                dCess3A = lstDocSummaryAdvancesAdjustmentsSalesT1.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Cess)) +
                    _lstTempDataAnno.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Cess)) -
                    _lstTempDataAnno.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Cess));
                // Invoice value is the taxable value plus every tax head and cess. For example,
                // 9700 + 873 + 873 + 0 + 0 gives 11446.00.
                lstTbl_3A.Add(new DGVGSTSahaj()
                {
                    SNO = "1",
                    TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                    InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                    TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                    Centraltax = dCentraltaxSales3A.ToString("F02"),
                    StateUTtax = dStatetaxSales3A.ToString("F02"),
                    Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                    Cess = dCess3A.ToString("F02")
                });
                #endregion
                //3(b) Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid
                #region 3(b) Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                // Row 2 has no source document. It is either the hand-entered "3A.2" row or zeros.
                var Liab3B = lstNormalFormData.Where(x => x.SNO == "3A.2");
                // Count() runs the deferred query once more, and each First() below runs it again.
                // The list is small and is not changed in between, so every read returns the same
                // row.
                if (Liab3B.Count() > 0)
                    lstTbl_3A.Add(new DGVGSTSahaj()
                    {
                        SNO = "2",
                        TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = (Convert.ToDecimal(Liab3B.First().TaxableValue) + Convert.ToDecimal(Liab3B.First().CGST) + Convert.ToDecimal(Liab3B.First().SGST) + Convert.ToDecimal(Liab3B.First().IGST) + Convert.ToDecimal(Liab3B.First().Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(Liab3B.First().TaxableValue),
                        Centraltax = Convert.ToString(Liab3B.First().CGST),
                        StateUTtax = Convert.ToString(Liab3B.First().SGST),
                        Integratedtax = Convert.ToString(Liab3B.First().IGST),
                        Cess = Convert.ToString(Liab3B.First().Cess)
                    });
                else
                {
                    // This branch adds a row of zeros, because the accumulators were reset at the
                    // top of this region. Its invoice value formats as 0.00.
                    lstTbl_3A.Add(new DGVGSTSahaj()
                    {
                        SNO = "2",
                        TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = ((dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A)).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                }
                #endregion

                //3(c) Sub-total (A) [sum of 1 & 2]
                #region 3(c) Sub-total (A) [sum of 1 & 2]
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                // The sub-total is computed before its own row is added, so it sums only rows 1
                // and 2. An empty field counts as zero.
                dTaxableValueNRSales3A = lstTbl_3A.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // The central tax sub-total sums text fields, so a hand-entered row 2 such as
                // "300" is parsed back to a decimal here. With 873 in row 1 and 27 in row 2 the
                // result is 900.00.
                dCentraltaxSales3A = lstTbl_3A.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax sums rows 1 and 2 in the same way.
                dStatetaxSales3A = lstTbl_3A.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax sums rows 1 and 2 in the same way.
                dIntegratedtaxSales3A = lstTbl_3A.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess sums rows 1 and 2. A field that is empty counts as zero, but a non-numeric
                // entry throws and ends the whole load.
                dCess3A = lstTbl_3A.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // With row 1 at 9700 and row 2 at 300, the taxable value of row 3 is 10000.00. The
                // grand total later finds this row by its TypeofSupply text.
                lstTbl_3A.Add(new DGVGSTSahaj()
                {
                    SNO = "3",
                    TypeofSupply = "Sub-total (A) [sum of 1 & 2]",
                    InvoiceValue = ((dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A)).ToString("F02"),
                    TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                    Centraltax = dCentraltaxSales3A.ToString("F02"),
                    StateUTtax = dStatetaxSales3A.ToString("F02"),
                    Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                    Cess = dCess3A.ToString("F02")
                });
                #endregion
                //3(d) Inward supplies attracting reverse charge (net of debit/ credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]
                #region 3(d) Inward supplies attracting reverse charge (net of debit/ credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]
                ////purchase
                _lstTempDataAA = _lstTempDataAA.Concat(lstDocSummaryAdvancesAdjustmentsPurchaseCR.Where(x => x.SectionName == "CN-Purchase").ToList()).ToList();
                // Purchase-side credit and debit notes are collected here. Table 4A row 5 reuses
                // this list further down, so it must be built before that point.
                _lstTempDataAA = _lstTempDataAA.Concat(lstDocSummaryAdvancesAdjustmentsPurchaseDR.Where(x => x.SectionName == "DN-Purchase").ToList()).ToList();
                // The purchase accumulators start at zero here. Table 3B is the first section to
                // use them.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // Reverse-charge inward supplies use the purchase types listed here, with credit
                // notes added and debit notes subtracted. For example, 5000 in purchases, 200 in
                // credit notes and 300 in debit notes give 4900. Any other purchase type is left
                // out.
                dTaxableValueNRPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.TaxableValue)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.TaxableValue)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.TaxableValue));
                // The reverse-charge central tax applies the same type filter as the taxable
                // value. With 450 on purchases, 18 on credit notes and 27 on debit notes it gives
                // 441.
                dCentraltaxPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Centraltax)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Centraltax)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Centraltax));
                // State tax uses the same RCM and purchase-type filter. Any purchase type not in
                // the list of three is left out entirely.
                dStatetaxPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Statetax)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Statetax)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Statetax));
                // Integrated tax uses the same filter and the same sign rule: credit notes add and
                // debit notes subtract.
                dIntegratedtaxPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Integratedtax)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Integratedtax)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Integratedtax));
                // Cess completes the five reverse-charge figures. Row 1 and the sub-total row of
                // table 3B both reuse them unchanged.
                dCess3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Cess)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Cess)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Cess));

                // Every field is formatted with two decimals. With the worked figures of 4900
                // taxable and 441 central and state tax each, the invoice value is 5782.00.
                lstTbl_3B.Add(new DGVGSTSahaj()
                {
                    SNO = "1",
                    TypeofSupply = "Inward supplies attracting reverse charge (net of debit/ credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                    InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                    TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                    Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                    StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                    Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                    Cess = dCess3H.ToString("F02")
                });
                // Sub-total B has only one line, so it repeats row 1's figures rather than summing
                // the list.
                lstTbl_3B.Add(new DGVGSTSahaj()
                {
                    SNO = "2",
                    TypeofSupply = "Sub-total (B) [sum of 1]",
                    InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                    TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                    Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                    StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                    Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                    Cess = dCess3H.ToString("F02")
                });
                #endregion
                // table 3.1(a)(b)(c) adv
                #region table 3.1(a)(b)(c) adv
                List<DGVGSTSahaj> lstTbl_Adv = new List<DGVGSTSahaj>();
                // Advances use the first set of accumulators again, so they must be cleared of the
                // sub-total A figures left from table 3.
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                //Advance received
                var _3C_value_Advancereceived = lstNormalFormData.Where(x => x.SNO == "3C.1");
                // If a "3C.1" row exists, its fields go into the row as entered, without
                // two-decimal formatting. Only the invoice value is computed, by parsing and
                // adding the five fields.
                if (_3C_value_Advancereceived.Count() > 0)
                    lstTbl_Adv.Add(new DGVGSTSahaj()
                    {
                        SNO = "1",
                        TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = (Convert.ToDecimal(_3C_value_Advancereceived.First().TaxableValue) + Convert.ToDecimal(_3C_value_Advancereceived.First().CGST) + Convert.ToDecimal(_3C_value_Advancereceived.First().SGST) + Convert.ToDecimal(_3C_value_Advancereceived.First().IGST) + Convert.ToDecimal(_3C_value_Advancereceived.First().Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(_3C_value_Advancereceived.First().TaxableValue),
                        Centraltax = Convert.ToString(_3C_value_Advancereceived.First().CGST),
                        StateUTtax = Convert.ToString(_3C_value_Advancereceived.First().SGST),
                        Integratedtax = Convert.ToString(_3C_value_Advancereceived.First().IGST),
                        Cess = Convert.ToString(_3C_value_Advancereceived.First().Cess)
                    });
                else
                {
                    // The fallback adds up every advance document of type "Advance Tax" from the
                    // advance fetch. If that fetch failed, the list is empty and the result is
                    // zero.
                    dTaxableValueNRSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.TaxableValue));
                    // Central tax on advances is summed over the same "Advance Tax" rows.
                    dCentraltaxSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Centraltax));
                    // State tax on advances is summed over the same rows.
                    dStatetaxSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Statetax));
                    // Integrated tax on advances is summed over the same rows.
                    dIntegratedtaxSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Integratedtax));
                    // Cess on advances is summed over the same rows, which completes the computed
                    // row 1.
                    dCess3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Cess));
                    // With advances of 1000 taxable and 90 central and state tax each, this row's
                    // invoice value is 1180.00.
                    lstTbl_Adv.Add(new DGVGSTSahaj()
                    {
                        SNO = "1",
                        TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                }
                //Advance adjusted
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                // Advances adjusted fall back to the total of "Advance Tax ADJ" documents.
                var _3C_value_Advnceadjusted = lstNormalFormData.Where(x => x.SNO == "3C.2");
                // Row 2 follows the same rule as row 1: a hand-entered "3C.2" row replaces the
                // computed figures completely.
                if (_3C_value_Advnceadjusted.Count() > 0)
                    lstTbl_Adv.Add(new DGVGSTSahaj()
                    {
                        SNO = "2",
                        TypeofSupply = "Advances adjusted",
                        InvoiceValue = (Convert.ToDecimal(_3C_value_Advnceadjusted.First().TaxableValue) + Convert.ToDecimal(_3C_value_Advnceadjusted.First().CGST) + Convert.ToDecimal(_3C_value_Advnceadjusted.First().SGST) + Convert.ToDecimal(_3C_value_Advnceadjusted.First().IGST) + Convert.ToDecimal(_3C_value_Advnceadjusted.First().Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(_3C_value_Advnceadjusted.First().TaxableValue),
                        Centraltax = Convert.ToString(_3C_value_Advnceadjusted.First().CGST),
                        StateUTtax = Convert.ToString(_3C_value_Advnceadjusted.First().SGST),
                        Integratedtax = Convert.ToString(_3C_value_Advnceadjusted.First().IGST),
                        Cess = Convert.ToString(_3C_value_Advnceadjusted.First().Cess)
                    });
                else
                {
                    // The totals were reset just before this, so a missing adjustment gives zeros
                    // and keeps no part of the advance-received figures.
                    dTaxableValueNRSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.TaxableValue));
                    // Central tax adjusted is summed only over "Advance Tax ADJ" rows. These
                    // documents are never mixed with the received-advance rows.
                    dCentraltaxSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Centraltax));
                    // State tax adjusted uses the same document type.
                    dStatetaxSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Statetax));
                    // Integrated tax adjusted uses the same document type.
                    dIntegratedtaxSales3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Integratedtax));
                    // Cess adjusted uses the same document type.
                    dCess3A = lstDocSummaryAdvancesAdjustments.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Cess));
                    // With adjustments of 300 taxable, this row's taxable value becomes 300.00. It
                    // is later subtracted in sub-total C.
                    lstTbl_Adv.Add(new DGVGSTSahaj()
                    {
                        SNO = "2",
                        TypeofSupply = "Advances adjusted",
                        InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                }

                // Row 3 has no document source, so this reset is what makes its fallback zero.
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                //Advance reduction
                var _3C_Reduction = lstNormalFormData.Where(x => x.SNO == "3C.3");
                // Only a hand-entered "3C.3" row can give the reduction row a value other than
                // zero.
                if (_3C_Reduction.Count() > 0)
                    lstTbl_Adv.Add(new DGVGSTSahaj()
                    {
                        SNO = "3",
                        TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = (Convert.ToDecimal(_3C_Reduction.First().TaxableValue) + Convert.ToDecimal(_3C_Reduction.First().CGST) + Convert.ToDecimal(_3C_Reduction.First().SGST) + Convert.ToDecimal(_3C_Reduction.First().IGST) + Convert.ToDecimal(_3C_Reduction.First().Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(_3C_Reduction.First().TaxableValue),
                        Centraltax = Convert.ToString(_3C_Reduction.First().CGST),
                        StateUTtax = Convert.ToString(_3C_Reduction.First().SGST),
                        Integratedtax = Convert.ToString(_3C_Reduction.First().IGST),
                        Cess = Convert.ToString(_3C_Reduction.First().Cess)
                    });
                else
                {
                    // The fallback row carries zeros, formatted as 0.00, for all six figures.
                    lstTbl_Adv.Add(new DGVGSTSahaj()
                    {
                        SNO = "3",
                        TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                }

                // The reset clears row 3's zeros before sub-total C is computed.
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                // Sub-total C is row 1 minus rows 2 and 3, and it can be negative. For example,
                // 1000 received, 300 adjusted and 100 reduced give 600.
                dTaxableValueNRSales3A = lstTbl_Adv.Where(x => x.SNO == "1").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue)))) - lstTbl_Adv.Where(x => x.SNO == "2" || x.SNO == "3").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax in sub-total C follows the same 1-2-3 rule. With 90 received, 27
                // adjusted and 9 reduced it gives 54.
                dCentraltaxSales3A = lstTbl_Adv.Where(x => x.SNO == "1").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))) - lstTbl_Adv.Where(x => x.SNO == "2" || x.SNO == "3").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax follows the same rule. Rows are picked by their SNO text, so the order
                // they were added in does not matter.
                dStatetaxSales3A = lstTbl_Adv.Where(x => x.SNO == "1").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))) - lstTbl_Adv.Where(x => x.SNO == "2" || x.SNO == "3").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax follows the same rule.
                dIntegratedtaxSales3A = lstTbl_Adv.Where(x => x.SNO == "1").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))) - lstTbl_Adv.Where(x => x.SNO == "2" || x.SNO == "3").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess follows the same rule and can also come out negative.
                dCess3A = lstTbl_Adv.Where(x => x.SNO == "1").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess)))) - lstTbl_Adv.Where(x => x.SNO == "2" || x.SNO == "3").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));

                // The sub-total C row is found later by its TypeofSupply text, so this label must
                // match the lookup in the grand-total step.
                lstTbl_Adv.Add(new DGVGSTSahaj()
                {
                    SNO = "4",
                    TypeofSupply = "Sub-total (C) [1-2-3]",
                    InvoiceValue = ((dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A)).ToString("F02"),
                    TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                    Centraltax = dCentraltaxSales3A.ToString("F02"),
                    StateUTtax = dStatetaxSales3A.ToString("F02"),
                    Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                    Cess = dCess3A.ToString("F02")
                });
                #endregion
                //3.1(d) Total value and tax liability [A + B + C]
                #region 3.1(d) Total value and tax liability [A + B + C]
                List<DGVGSTSahaj> lstTbl_Total = new List<DGVGSTSahaj>();
                // The grand total reuses the first set of accumulators, which still hold sub-total
                // C. The reset clears them first.
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                // The three sub-totals are found by their exact description text. If a label above
                // is reworded, that part silently drops to zero in the grand total.
                dTaxableValueNRSales3A = lstTbl_3A.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue)))) +
                    lstTbl_3B.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue)))) +
                    lstTbl_Adv.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax in the grand total adds the three sub-totals. With A at 900, B at
                // 441 and C at 54 it gives 1395.
                dCentraltaxSales3A = lstTbl_3A.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))) +
                    lstTbl_3B.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))) +
                    lstTbl_Adv.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax adds the three sub-totals in the same way.
                dStatetaxSales3A = lstTbl_3A.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))) +
                    lstTbl_3B.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))) +
                    lstTbl_Adv.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax adds the three sub-totals in the same way.
                dIntegratedtaxSales3A = lstTbl_3A.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))) +
                    lstTbl_3B.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))) +
                   lstTbl_Adv.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess adds the three sub-totals. If a sub-total label is missing, its Sum over no
                // rows contributes zero.
                dCess3A = lstTbl_3A.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess)))) +
                    lstTbl_3B.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess)))) +
                    lstTbl_Adv.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // The grand-total row carries an empty SNO so that no SNO filter on these tables
                // picks it up.
                lstTbl_Total.Add(new DGVGSTSahaj()
                {
                    SNO = "",
                    TypeofSupply = "Total value and tax liability [A + B + C]",
                    InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                    TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                    Centraltax = dCentraltaxSales3A.ToString("F02"),
                    StateUTtax = dStatetaxSales3A.ToString("F02"),
                    Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                    Cess = dCess3A.ToString("F02")
                });
                // Table 3A is stored only after every one of its rows exists. Because the list is
                // stored by reference, the grand-total step above had already read it in its
                // finished state.
                _GSTSahajDataList.lstTbl_3A = lstTbl_3A;
                // Table 3B is stored with its two rows.
                _GSTSahajDataList.lstTbl_3B = lstTbl_3B;
                // The advance table is stored under lstTbl_3C.
                _GSTSahajDataList.lstTbl_3C = lstTbl_Adv;
                // The one-row grand total is stored under lstTbl_3D.
                _GSTSahajDataList.lstTbl_3D = lstTbl_Total;
                #endregion
                //4.1.(a) Credit of input tax available in return period (net of reversals) (1 + 2 + 3 +4 +5+ 6 ) [table 4A of FORM GST ANX-1]
                #region
                DGVGSTSahaj _DGVObject_Lateness = new DGVGSTSahaj();
                // Like the object above, this one is replaced before table 6 reads it.
                DGVGSTSahaj _DGVObject_OtherLateness = new DGVGSTSahaj();
                // This object is replaced before table 7 reads it.
                DGVGSTSahaj _DGVObject_GSTPaymentTaxHeadClassificationTables = new DGVGSTSahaj();
                // This object is replaced before table 5 reads it.
                DGVGSTSahaj _DGVObject_TaxClassificationTables = new DGVGSTSahaj();
                //Table 4(A) 1st bullet
                List<DGVGSTSahaj> lstTbl_A = new List<DGVGSTSahaj>();
                // Rows 1 to 3 of table 4A are always zero, and nothing in this method fills them.
                dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                {
                    // Row 1 is built from the freshly reset accumulators, so every figure is 0.00.
                    // Sub-total A leaves this row out by SNO in any case.
                    lstTbl_A.Add(new DGVGSTSahaj()
                    {
                        SNO = "1",
                        Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                    // This reset has no effect on values, since nothing changed the accumulators
                    // after the last one. It keeps each row's setup the same.
                    dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                    // Row 2 is also zero and is also left out of sub-total A.
                    lstTbl_A.Add(new DGVGSTSahaj()
                    {
                        SNO = "2",
                        Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                        InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                    // The reset here again leaves the accumulators at zero.
                    dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;
                    // Row 3 is zero, but it still sits inside the range that sub-total A adds up.
                    lstTbl_A.Add(new DGVGSTSahaj()
                    {
                        SNO = "3",
                        Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                        InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                        TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                        Centraltax = dCentraltaxSales3A.ToString("F02"),
                        StateUTtax = dStatetaxSales3A.ToString("F02"),
                        Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                        Cess = dCess3A.ToString("F02")
                    });
                    // The reset here keeps row 4's fallback at zero, rather than taking the values
                    // used just above.
                    dTaxableValueNRSales3A = 0.00M; dCentraltaxSales3A = 0.00M; dStatetaxSales3A = 0.00M; dIntegratedtaxSales3A = 0.00M; dCess3A = 0.00M;

                }
                // Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)
                {
                    // Row 4 can only be entered by hand. Without an entry it is zero.
                    var _4A_Transition = lstNormalFormData.Where(x => x.SNO == "4A.4");
                    // A hand-entered "4A.4" row is copied as typed. Its invoice value is the sum
                    // of its five parsed fields, formatted to two decimals.
                    if (_4A_Transition.Count() > 0)
                        lstTbl_A.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                            InvoiceValue = (Convert.ToDecimal(_4A_Transition.First().TaxableValue) + Convert.ToDecimal(_4A_Transition.First().CGST) + Convert.ToDecimal(_4A_Transition.First().SGST) + Convert.ToDecimal(_4A_Transition.First().IGST) + Convert.ToDecimal(_4A_Transition.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4A_Transition.First().TaxableValue),
                            Centraltax = Convert.ToString(_4A_Transition.First().CGST),
                            StateUTtax = Convert.ToString(_4A_Transition.First().SGST),
                            Integratedtax = Convert.ToString(_4A_Transition.First().IGST),
                            Cess = Convert.ToString(_4A_Transition.First().Cess)
                        });
                    else
                    {
                        // The fallback uses the first set of accumulators, which the reset just
                        // above keeps at zero.
                        lstTbl_A.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                            InvoiceValue = (dTaxableValueNRSales3A + dCentraltaxSales3A + dStatetaxSales3A + dIntegratedtaxSales3A + dCess3A).ToString("F02"),
                            TaxableValue = dTaxableValueNRSales3A.ToString("F02"),
                            Centraltax = dCentraltaxSales3A.ToString("F02"),
                            StateUTtax = dStatetaxSales3A.ToString("F02"),
                            Integratedtax = dIntegratedtaxSales3A.ToString("F02"),
                            Cess = dCess3A.ToString("F02")
                        });
                    }
                }
                //Inward supplies attracting reverse charge
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                ////purchase
                dTaxableValueNRPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.TaxableValue)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.TaxableValue)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.TaxableValue));
                // This repeats the reverse-charge sum from table 3B. The same purchase figure
                // therefore shows as a liability in 3B and as credit in 4A row 5, and the two
                // filters must stay identical.
                dCentraltaxPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Centraltax)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Centraltax)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Centraltax));
                // State tax is computed exactly as in table 3B, so with the same documents both
                // tables show the same figure.
                dStatetaxPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Statetax)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Statetax)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Statetax));
                // Integrated tax is recomputed with the same filters as in table 3B.
                dIntegratedtaxPurchase3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Integratedtax)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Integratedtax)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Integratedtax));
                // Cess is recomputed with the same filters as in table 3B.
                dCess3H = lstDocSummaryAdvancesAdjustmentsSalesF.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Cess)) +
                    _lstTempDataAA.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Cess)) -
                    _lstTempDataAA.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" || x.TypeofPurchase == "CC Non Business" || x.TypeofPurchase == "CC Exempt Supply")).Sum(x => Convert.ToDecimal(x.Cess));

                // Row 5 takes its values from the purchase accumulators computed just above. It is
                // the only computed row in table 4A.
                lstTbl_A.Add(new DGVGSTSahaj()
                {
                    SNO = "5",
                    Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                   InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                    TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                    Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                    StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                    Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                    Cess = dCess3H.ToString("F02")
                });
                //Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                {
                    // Upward adjustments come only from a hand-entered "4A.6" row.
                    var _4A_Upwards = lstNormalFormData.Where(x => x.SNO == "4A.6");
                    // Only a hand-entered row can give row 6 a value, so without one it adds
                    // nothing to sub-total A.
                    if (_4A_Upwards.Count() > 0)
                        lstTbl_A.Add(new DGVGSTSahaj()
                        {
                            SNO = "6",
                            Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                            InvoiceValue = (Convert.ToDecimal(_4A_Upwards.First().TaxableValue) + Convert.ToDecimal(_4A_Upwards.First().CGST) + Convert.ToDecimal(_4A_Upwards.First().SGST) + Convert.ToDecimal(_4A_Upwards.First().IGST) + Convert.ToDecimal(_4A_Upwards.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4A_Upwards.First().TaxableValue),
                            Centraltax = Convert.ToString(_4A_Upwards.First().CGST),
                            StateUTtax = Convert.ToString(_4A_Upwards.First().SGST),
                            Integratedtax = Convert.ToString(_4A_Upwards.First().IGST),
                            Cess = Convert.ToString(_4A_Upwards.First().Cess)
                        });
                    else
                    {
                        // The purchase accumulators were reset just before this block, so this
                        // fallback row is all zeros.
                        lstTbl_A.Add(new DGVGSTSahaj()
                        {
                            SNO = "6",
                            Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                // Sub-total A counts rows 3 to 6 only. Rejected and pending credit in rows 1 and 2
                // is shown but never added.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // The match is on SNO text, so a row with SNO "1" or "2" is left out even if it
                // holds values.
                dTaxableValueNRPurchase3H = lstTbl_A.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax sums the same four rows. With 441 in row 5, 9 in row 6 and zero
                // elsewhere it gives 450.
                dCentraltaxPurchase3H = lstTbl_A.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax sums rows 3 to 6 in the same way.
                dStatetaxPurchase3H = lstTbl_A.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax sums rows 3 to 6 in the same way.
                dIntegratedtaxPurchase3H = lstTbl_A.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess sums rows 3 to 6. A hand-entered value that is not a number throws here and
                // ends the load.
                dCess3H = lstTbl_A.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // This sub-total row gets SNO "7". The sum ran before the row was added, so the
                // row does not count itself.
                lstTbl_A.Add(new DGVGSTSahaj() { SNO = "7", Description = "Sub-total (A) [sum of 3 to 6]", InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"), TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"), Centraltax = dCentraltaxPurchase3H.ToString("F02"), StateUTtax = dStatetaxPurchase3H.ToString("F02"), Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"), Cess = dCess3H.ToString("F02") });
                #endregion

                //(B) Credit of Input tax reversed (net of re-claimed) (1 + 2 +  3+4 +5) [table 4B of FORM GST ANX-1]
                #region (B) Credit of Input tax reversed (net of re-claimed) (1 + 2 +  3+4 +5) [table 4B of FORM GST ANX-1]
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // Table 4B is built only from hand-entered rows, so its figures do not depend on
                // any of the document fetches.
                List<DGVGSTSahaj> lstTbl_B = new List<DGVGSTSahaj>();
                //Credit on documents rejected in current tax period
                {
                    // Every row of table 4B comes from a hand-entered row or is zero. None of them
                    // is computed from documents.
                    var _4B1_CreditDocument = lstNormalFormData.Where(x => x.SNO == "4B.1");
                    // A "4B.1" row is copied field by field as entered. Only its invoice value is
                    // parsed and re-added.
                    if (_4B1_CreditDocument.Count() > 0)
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                            InvoiceValue = (Convert.ToDecimal(_4B1_CreditDocument.First().TaxableValue) + Convert.ToDecimal(_4B1_CreditDocument.First().CGST) + Convert.ToDecimal(_4B1_CreditDocument.First().SGST) + Convert.ToDecimal(_4B1_CreditDocument.First().IGST) + Convert.ToDecimal(_4B1_CreditDocument.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4B1_CreditDocument.First().TaxableValue),
                            Centraltax = Convert.ToString(_4B1_CreditDocument.First().CGST),
                            StateUTtax = Convert.ToString(_4B1_CreditDocument.First().SGST),
                            Integratedtax = Convert.ToString(_4B1_CreditDocument.First().IGST),
                            Cess = Convert.ToString(_4B1_CreditDocument.First().Cess)
                        });
                    else
                    {
                        // Without a "4B.1" row, this row gets the zeroed purchase accumulators.
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                //Supplies not eligible for credit [out of net credit available in table 4A above]
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                {
                    // This looks up the hand-entered "4B.2" row, which is used just like "4B.1".
                    var _4B2_NotEligibleForCredit = lstNormalFormData.Where(x => x.SNO == "4B.2");
                    // Only the first matching row is read, even if several share the key.
                    if (_4B2_NotEligibleForCredit.Count() > 0)
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                            InvoiceValue = (Convert.ToDecimal(_4B2_NotEligibleForCredit.First().TaxableValue) + Convert.ToDecimal(_4B2_NotEligibleForCredit.First().CGST) + Convert.ToDecimal(_4B2_NotEligibleForCredit.First().SGST) + Convert.ToDecimal(_4B2_NotEligibleForCredit.First().IGST) + Convert.ToDecimal(_4B2_NotEligibleForCredit.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4B2_NotEligibleForCredit.First().TaxableValue),
                            Centraltax = Convert.ToString(_4B2_NotEligibleForCredit.First().CGST),
                            StateUTtax = Convert.ToString(_4B2_NotEligibleForCredit.First().SGST),
                            Integratedtax = Convert.ToString(_4B2_NotEligibleForCredit.First().IGST),
                            Cess = Convert.ToString(_4B2_NotEligibleForCredit.First().Cess)
                        });
                    else
                    {
                        // The fallback row is all zeros, because the accumulators were reset
                        // before this block.
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                //Reversal of Input tax credit as per the LAw
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                {
                    // This looks up the hand-entered "4B.3" row for statutory reversals.
                    var _4B3_ReversalOfInputTax = lstNormalFormData.Where(x => x.SNO == "4B.3");
                    // A matching row is copied as entered, and its invoice value is rebuilt from
                    // the five fields.
                    if (_4B3_ReversalOfInputTax.Count() > 0)
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                            InvoiceValue = (Convert.ToDecimal(_4B3_ReversalOfInputTax.First().TaxableValue) + Convert.ToDecimal(_4B3_ReversalOfInputTax.First().CGST) + Convert.ToDecimal(_4B3_ReversalOfInputTax.First().SGST) + Convert.ToDecimal(_4B3_ReversalOfInputTax.First().IGST) + Convert.ToDecimal(_4B3_ReversalOfInputTax.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4B3_ReversalOfInputTax.First().TaxableValue),
                            Centraltax = Convert.ToString(_4B3_ReversalOfInputTax.First().CGST),
                            StateUTtax = Convert.ToString(_4B3_ReversalOfInputTax.First().SGST),
                            Integratedtax = Convert.ToString(_4B3_ReversalOfInputTax.First().IGST),
                            Cess = Convert.ToString(_4B3_ReversalOfInputTax.First().Cess)
                        });
                    else
                    {
                        // Without an entry, this row is all zeros.
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                //Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                {
                    // This looks up the hand-entered "4B.4" row for other reversals.
                    var _4B4_OtherReversals = lstNormalFormData.Where(x => x.SNO == "4B.4");
                    // A matching row is copied as entered.
                    if (_4B4_OtherReversals.Count() > 0)
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                            InvoiceValue = (Convert.ToDecimal(_4B4_OtherReversals.First().TaxableValue) + Convert.ToDecimal(_4B4_OtherReversals.First().CGST) + Convert.ToDecimal(_4B4_OtherReversals.First().SGST) + Convert.ToDecimal(_4B4_OtherReversals.First().IGST) + Convert.ToDecimal(_4B4_OtherReversals.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4B4_OtherReversals.First().TaxableValue),
                            Centraltax = Convert.ToString(_4B4_OtherReversals.First().CGST),
                            StateUTtax = Convert.ToString(_4B4_OtherReversals.First().SGST),
                            Integratedtax = Convert.ToString(_4B4_OtherReversals.First().IGST),
                            Cess = Convert.ToString(_4B4_OtherReversals.First().Cess)
                        });
                    else
                    {
                        // Without an entry, this row is all zeros.
                        lstTbl_B.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                // Summing starts from fresh values, although every field is replaced by a Sum just
                // below.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // No sub-total row exists yet when this runs, so the sum covers rows 1 to 4 only.
                // If this block moved after the Add below, the total would double.
                dTaxableValueNRPurchase3H = lstTbl_B.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax sums rows 1 to 4. With 18 in row 1, 90 in row 2 and zero in rows 3
                // and 4 it gives 108.
                dCentraltaxPurchase3H = lstTbl_B.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax sums rows 1 to 4 in the same way.
                dStatetaxPurchase3H = lstTbl_B.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax sums rows 1 to 4 in the same way.
                dIntegratedtaxPurchase3H = lstTbl_B.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess sums rows 1 to 4. After it, all five accumulators hold sub-total B.
                dCess3H = lstTbl_B.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // Table C later finds this row by its Description text, so the label must match
                // that lookup.
                lstTbl_B.Add(new DGVGSTSahaj() { SNO = "5", Description = "Sub-total (B) [sum of 1 to 4]", InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"), TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"), Centraltax = dCentraltaxPurchase3H.ToString("F02"), StateUTtax = dStatetaxPurchase3H.ToString("F02"), Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"), Cess = dCess3H.ToString("F02") });
                #endregion
                //(C) ITC available (A-B)
                #region  (C) ITC available (A-B)
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // Table C holds a single row: sub-total A less sub-total B.
                List<DGVGSTSahaj> lstTbl_C = new List<DGVGSTSahaj>();
                // ITC available equals sub-total A minus sub-total B. For example, 5000 minus 1200
                // gives 3800, and the result can be negative. Both rows are found by description
                // text.
                dTaxableValueNRPurchase3H = lstTbl_A.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue)))) -
                    lstTbl_B.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax is sub-total A's central tax less sub-total B's. With 450 and 108 it
                // gives 342.
                dCentraltaxPurchase3H = lstTbl_A.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))) -
                    lstTbl_B.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax is the difference of the two sub-totals in the same way.
                dStatetaxPurchase3H = lstTbl_A.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))) -
                    lstTbl_B.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax is the difference of the two sub-totals in the same way.
                dIntegratedtaxPurchase3H = lstTbl_A.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))) -
                    lstTbl_B.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess is the difference of the two sub-totals. If either label is missing, that
                // side counts as zero.
                dCess3H = lstTbl_A.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess)))) -
                    lstTbl_B.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // The empty SNO keeps this row out of any SNO-based filter.
                lstTbl_C.Add(new DGVGSTSahaj() { SNO = "", Description = "ITC available (net of reversals) (A- B)", InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"), TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"), Centraltax = dCentraltaxPurchase3H.ToString("F02"), StateUTtax = dStatetaxPurchase3H.ToString("F02"), Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"), Cess = dCess3H.ToString("F02") });
                #endregion
                //(D) Ineligible ITC (1 + 2)
                #region (D) Ineligible ITC (1 + 2)
                List<DGVGSTSahaj> lstTbl_D = new List<DGVGSTSahaj>();
                // Table D uses the purchase accumulators again, so the values from table C are
                // cleared here.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                {
                    // Ineligible credit for each of the two months can only be entered by hand.
                    var _4D_IneligibleInputTaxFirstmonth = lstNormalFormData.Where(x => x.SNO == "4D.1");
                    // A "4D.1" row is copied as entered. Its invoice value is computed from the
                    // five parsed fields.
                    if (_4D_IneligibleInputTaxFirstmonth.Count() > 0)
                        lstTbl_D.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "First month",
                            InvoiceValue = (Convert.ToDecimal(_4D_IneligibleInputTaxFirstmonth.First().TaxableValue) + Convert.ToDecimal(_4D_IneligibleInputTaxFirstmonth.First().CGST) + Convert.ToDecimal(_4D_IneligibleInputTaxFirstmonth.First().SGST) + Convert.ToDecimal(_4D_IneligibleInputTaxFirstmonth.First().IGST) + Convert.ToDecimal(_4D_IneligibleInputTaxFirstmonth.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4D_IneligibleInputTaxFirstmonth.First().TaxableValue),
                            Centraltax = Convert.ToString(_4D_IneligibleInputTaxFirstmonth.First().CGST),
                            StateUTtax = Convert.ToString(_4D_IneligibleInputTaxFirstmonth.First().SGST),
                            Integratedtax = Convert.ToString(_4D_IneligibleInputTaxFirstmonth.First().IGST),
                            Cess = Convert.ToString(_4D_IneligibleInputTaxFirstmonth.First().Cess)
                        });
                    else
                    {
                        // Without an entry, the first-month row is all zeros.
                        lstTbl_D.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "First month",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                // This resets the accumulators before the second-month row.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                {
                    // This looks up the hand-entered "4D.2" row for the second month.
                    var _4D_IneligibleInputTaxSecondmonth = lstNormalFormData.Where(x => x.SNO == "4D.2");
                    // Only the first row with this key is used.
                    if (_4D_IneligibleInputTaxSecondmonth.Count() > 0)
                        lstTbl_D.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Second month",
                            InvoiceValue = (Convert.ToDecimal(_4D_IneligibleInputTaxSecondmonth.First().TaxableValue) + Convert.ToDecimal(_4D_IneligibleInputTaxSecondmonth.First().CGST) + Convert.ToDecimal(_4D_IneligibleInputTaxSecondmonth.First().SGST) + Convert.ToDecimal(_4D_IneligibleInputTaxSecondmonth.First().IGST) + Convert.ToDecimal(_4D_IneligibleInputTaxSecondmonth.First().Cess)).ToString("F02"),
                            TaxableValue = Convert.ToString(_4D_IneligibleInputTaxSecondmonth.First().TaxableValue),
                            Centraltax = Convert.ToString(_4D_IneligibleInputTaxSecondmonth.First().CGST),
                            StateUTtax = Convert.ToString(_4D_IneligibleInputTaxSecondmonth.First().SGST),
                            Integratedtax = Convert.ToString(_4D_IneligibleInputTaxSecondmonth.First().IGST),
                            Cess = Convert.ToString(_4D_IneligibleInputTaxSecondmonth.First().Cess)
                        });
                    else
                    {
                        // Without an entry, the second-month row is all zeros.
                        lstTbl_D.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Second month",
                            InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"),
                            TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"),
                            Centraltax = dCentraltaxPurchase3H.ToString("F02"),
                            StateUTtax = dStatetaxPurchase3H.ToString("F02"),
                            Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"),
                            Cess = dCess3H.ToString("F02")
                        });
                    }
                }
                // The accumulators are cleared before the sub-total D sum.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // This runs before the sub-total row is added, so it sums the first and second
                // month only.
                dTaxableValueNRPurchase3H = lstTbl_D.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax sums the two months. With 15 and 9 it gives 24.
                dCentraltaxPurchase3H = lstTbl_D.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax sums the two months in the same way.
                dStatetaxPurchase3H = lstTbl_D.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax sums the two months in the same way.
                dIntegratedtaxPurchase3H = lstTbl_D.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess sums the two months. With no hand entries, all four sums are zero.
                dCess3H = lstTbl_D.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // With 250 and 150 taxable value for the two months, sub-total D is 400.00. Table
                // E finds this row by its Description text.
                lstTbl_D.Add(new DGVGSTSahaj() { SNO = "3", Description = "Sub-total (D) [sum of 1& 2]", InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"), TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"), Centraltax = dCentraltaxPurchase3H.ToString("F02"), StateUTtax = dStatetaxPurchase3H.ToString("F02"), Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"), Cess = dCess3H.ToString("F02") });
                #endregion
                //(E) Net ITC available (C-D)
                #region (E) Net ITC available (C-D)
                List<DGVGSTSahaj> lstTbl_E = new List<DGVGSTSahaj>();
                // Table E starts from cleared accumulators.
                dTaxableValueNRPurchase3H = 0.00M; dCentraltaxPurchase3H = 0.00M; dStatetaxPurchase3H = 0.00M; dIntegratedtaxPurchase3H = 0.00M; dCess3H = 0.00M;
                // Net ITC equals C minus D. For example, 3800 minus 400 gives 3400.
                dTaxableValueNRPurchase3H = lstTbl_C.Where(x => x.Description == "ITC available (net of reversals) (A- B)").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue)))) -
                    lstTbl_D.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue))));
                // Central tax is C less D. With 342 and 24 it gives 318, and it can go below zero.
                dCentraltaxPurchase3H = lstTbl_C.Where(x => x.Description == "ITC available (net of reversals) (A- B)").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))) -
                    lstTbl_D.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax))));
                // State tax is C less D in the same way.
                dStatetaxPurchase3H = lstTbl_C.Where(x => x.Description == "ITC available (net of reversals) (A- B)").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))) -
                    lstTbl_D.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax))));
                // Integrated tax is C less D in the same way.
                dIntegratedtaxPurchase3H = lstTbl_C.Where(x => x.Description == "ITC available (net of reversals) (A- B)").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))) -
                    lstTbl_D.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax))));
                // Cess is C less D in the same way.
                dCess3H = lstTbl_C.Where(x => x.Description == "ITC available (net of reversals) (A- B)").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess)))) -
                    lstTbl_D.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]").Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess))));
                // The net row is given an empty SNO, just like the other single-row total tables.
                lstTbl_E.Add(new DGVGSTSahaj() { SNO = "", Description = "Net ITC available (C-D)", InvoiceValue = (dTaxableValueNRPurchase3H + dCentraltaxPurchase3H + dStatetaxPurchase3H + dIntegratedtaxPurchase3H + dCess3H).ToString("F02"), TaxableValue = dTaxableValueNRPurchase3H.ToString("F02"), Centraltax = dCentraltaxPurchase3H.ToString("F02"), StateUTtax = dStatetaxPurchase3H.ToString("F02"), Integratedtax = dIntegratedtaxPurchase3H.ToString("F02"), Cess = dCess3H.ToString("F02") });
                // All five parts of table 4 are stored only after table E has read C and D. The
                // stored lists are the same objects used in the calculations above.
                _GSTSahajDataList.lstTbl_4A = lstTbl_A;
                _GSTSahajDataList.lstTbl_4B = lstTbl_B;
                _GSTSahajDataList.lstTbl_4C = lstTbl_C;
                _GSTSahajDataList.lstTbl_4D = lstTbl_D;
                _GSTSahajDataList.lstTbl_4E = lstTbl_E;
                #endregion
                //5.1 (a) Payment of tax
                #region 5.1 (a) Payment of tax
                List<DGVGSTSahaj> lstTbl_5 = new List<DGVGSTSahaj>();
                // A fresh, empty object is the source of the fallback values. Rows with no hand
                // entry therefore get whatever its fields hold by default.
                _DGVObject_TaxClassificationTables = new DGVGSTSahaj();
                //Tax payable -TDS
                {
                    // Table 5 looks up hand-entered rows "5.1" and "5.2". Its rows have no Cess
                    // column.
                    var _5_1_TaxPayableTDS = lstNormalFormData.Where(x => x.SNO == "5.1");
                    // A hand-entered TDS row is copied with no conversion or formatting, so "1000"
                    // stays "1000" rather than becoming "1000.00".
                    if (_5_1_TaxPayableTDS.Count() > 0)
                        lstTbl_5.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            TypeofTax = "TDS",
                            TaxableValue = _5_1_TaxPayableTDS.First().TaxableValue,
                            Centraltax = _5_1_TaxPayableTDS.First().CGST,
                            StateUTtax = _5_1_TaxPayableTDS.First().SGST,
                            Integratedtax = _5_1_TaxPayableTDS.First().IGST
                        });
                    else
                    {
                        // The fallback takes its values from the empty object created above rather
                        // than from any computed figure.
                        lstTbl_5.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            TypeofTax = "TDS",
                            TaxableValue = Convert.ToString(_DGVObject_TaxClassificationTables.TaxableValue),
                            Centraltax = Convert.ToString(_DGVObject_TaxClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_TaxClassificationTables.SGST),
                            Integratedtax = Convert.ToString(_DGVObject_TaxClassificationTables.Integratedtax)
                        });
                    }
                }

                //Tax payable -TCS
                {
                    // The TCS row uses the same lookup pattern with key "5.2".
                    var _5_2_TaxPayableTCS = lstNormalFormData.Where(x => x.SNO == "5.2");
                    // A hand-entered row is copied as entered, just like the TDS row.
                    if (_5_2_TaxPayableTCS.Count() > 0)
                        lstTbl_5.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            TypeofTax = "TCS",
                            TaxableValue = _5_2_TaxPayableTCS.First().TaxableValue,
                            Centraltax = _5_2_TaxPayableTCS.First().CGST,
                            StateUTtax = _5_2_TaxPayableTCS.First().SGST,
                            Integratedtax = _5_2_TaxPayableTCS.First().IGST
                        });
                    else
                    {
                        // Without an entry, this row takes the empty object's values, just like
                        // the TDS fallback.
                        lstTbl_5.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            TypeofTax = "TCS",
                            TaxableValue = Convert.ToString(_DGVObject_TaxClassificationTables.TaxableValue),
                            Centraltax = Convert.ToString(_DGVObject_TaxClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_TaxClassificationTables.SGST),
                            Integratedtax = Convert.ToString(_DGVObject_TaxClassificationTables.Integratedtax)
                        });
                    }
                }
                // The total row is built, and its sums evaluated, before Add runs, so only the TDS
                // and TCS rows are counted.
                lstTbl_5.Add(new DGVGSTSahaj()
                {
                    SNO = "3",
                    TypeofTax = "Total",
                    TaxableValue = lstTbl_5.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? ("0") : (x.TaxableValue)))).ToString("F02"),
                    Centraltax = lstTbl_5.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))).ToString("F02"),
                    StateUTtax = lstTbl_5.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))).ToString("F02"),
                    Integratedtax = lstTbl_5.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))).ToString("F02")
                });
                // Table 5 is stored with its TDS, TCS and total rows. With TDS taxable value 1000
                // and TCS 500, the total row shows 1500.00.
                _GSTSahajDataList.lstTbl_5 = lstTbl_5;
                #endregion
                //6.1 (a) Interest and Late fee Payable
                #region 6.1(a) Interest and Late fee Payable
                List<DGVGSTSahaj> lstTbl_6 = new List<DGVGSTSahaj>();
                // A fresh empty object supplies every table 6 field that has no hand entry.
                _DGVObject_Lateness = new DGVGSTSahaj();
                // This second empty object supplies the late-fee fields of rows 2 to 4 and all
                // their fields when there is no entry.
                _DGVObject_OtherLateness = new DGVGSTSahaj();

                //Interest and lateness Lateness      
                {
                    // Row 1 takes interest and late fee from the hand-entered "6.1" row. Rows 2 to
                    // 4 take only interest from their entries, and their late-fee fields always
                    // come from the empty object.
                    var _6_1_interestAndLateFee = lstNormalFormData.Where(x => x.SNO == "6.1");
                    // Row 1 copies all six interest and late-fee fields from the "6.1" row as
                    // entered. Nothing is computed for this row.
                    if (_6_1_interestAndLateFee.Count() > 0)
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                            InterestCGST = _6_1_interestAndLateFee.First().InterestCGST,
                            InterestSGST = _6_1_interestAndLateFee.First().InterestSGST,
                            InterestIGST = _6_1_interestAndLateFee.First().InterestIGST,
                            InterestCess = _6_1_interestAndLateFee.First().InterestCess,
                            LateFeeCGST = _6_1_interestAndLateFee.First().LateFeeCGST,
                            LateFeeSGST = _6_1_interestAndLateFee.First().LateFeeSGST
                        });
                    else
                    {
                        // The fallback takes all six fields from the empty object that was just
                        // created.
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                            InterestCGST = Convert.ToString(_DGVObject_Lateness.InterestCGST),
                            InterestSGST = Convert.ToString(_DGVObject_Lateness.InterestSGST),
                            InterestIGST = Convert.ToString(_DGVObject_Lateness.InterestIGST),
                            InterestCess = Convert.ToString(_DGVObject_Lateness.InterestCess),
                            LateFeeCGST = Convert.ToString(_DGVObject_Lateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_Lateness.LateFeeSGST)
                        });
                    }
                }

                //Interest on Account of Reversal
                 {
                    // Row 2 looks up the hand-entered "6.2" row.
                    var _6_2_AccReversal = lstNormalFormData.Where(x => x.SNO == "6.2");
                    // The four interest fields come from the entry. Both late-fee fields come from
                    // the empty object, whatever the entry holds.
                    if (_6_2_AccReversal.Count() > 0)
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                            InterestCGST = _6_2_AccReversal.First().InterestCGST,
                            InterestSGST = _6_2_AccReversal.First().InterestSGST,
                            InterestIGST = _6_2_AccReversal.First().InterestIGST,
                            InterestCess = _6_2_AccReversal.First().InterestCess,
                            LateFeeCGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeSGST)
                        });
                    else
                    {
                        // Without an entry, all six fields come from the empty object.
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                            InterestCGST = Convert.ToString(_DGVObject_OtherLateness.InterestCGST),
                            InterestSGST = Convert.ToString(_DGVObject_OtherLateness.InterestSGST),
                            InterestIGST = Convert.ToString(_DGVObject_OtherLateness.InterestIGST),
                            InterestCess = Convert.ToString(_DGVObject_OtherLateness.InterestCess),
                            LateFeeCGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeSGST)
                        });
                    }
                }

                //Interest Liability on Account of late reporting of supplies
                 {
                    // Row 3 looks up the hand-entered "6.3" row.
                    var _6_3_InterestLiability = lstNormalFormData.Where(x => x.SNO == "6.3");
                    // As in row 2, only the interest fields come from the entry.
                    if (_6_3_InterestLiability.Count() > 0)
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "Interest on account of late reporting of supplies attracting reverse charge (to be calculated by the taxpayer)",
                            InterestCGST = _6_3_InterestLiability.First().InterestCGST,
                            InterestSGST = _6_3_InterestLiability.First().InterestSGST,
                            InterestIGST = _6_3_InterestLiability.First().InterestIGST,
                            InterestCess = _6_3_InterestLiability.First().InterestCess,
                            LateFeeCGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeSGST)
                        });
                    else
                    {
                        // Without an entry, row 3 takes all of its fields from the empty object.
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "Interest on account of late reporting of supplies attracting reverse charge (to be calculated by the taxpayer)",
                            InterestCGST = Convert.ToString(_DGVObject_OtherLateness.InterestCGST),
                            InterestSGST = Convert.ToString(_DGVObject_OtherLateness.InterestSGST),
                            InterestIGST = Convert.ToString(_DGVObject_OtherLateness.InterestIGST),
                            InterestCess = Convert.ToString(_DGVObject_OtherLateness.InterestCess),
                            LateFeeCGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeSGST)
                        });
                    }
                }

                //Other Interest Liability
                {
                    // Row 4 looks up the hand-entered "6.4" row.
                    var _6_4_InterestLiability = lstNormalFormData.Where(x => x.SNO == "6.4");
                    // As in rows 2 and 3, only the interest fields come from the entry.
                    if (_6_4_InterestLiability.Count() > 0)
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                            InterestCGST = _6_4_InterestLiability.First().InterestCGST,
                            InterestSGST = _6_4_InterestLiability.First().InterestSGST,
                            InterestIGST = _6_4_InterestLiability.First().InterestIGST,
                            InterestCess = _6_4_InterestLiability.First().InterestCess,
                            LateFeeCGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeSGST)
                        });
                    else
                    {
                        // Without an entry, row 4 takes all of its fields from the empty object.
                        lstTbl_6.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                            InterestCGST = Convert.ToString(_DGVObject_OtherLateness.InterestCGST),
                            InterestSGST = Convert.ToString(_DGVObject_OtherLateness.InterestSGST),
                            InterestIGST = Convert.ToString(_DGVObject_OtherLateness.InterestIGST),
                            InterestCess = Convert.ToString(_DGVObject_OtherLateness.InterestCess),
                            LateFeeCGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeCGST),
                            LateFeeSGST = Convert.ToString(_DGVObject_OtherLateness.LateFeeSGST)
                        });
                    }
                }

                // The total is evaluated before the row is added, so it sums rows 1 to 4 only.
                // Empty fields count as zero.
                lstTbl_6.Add(new DGVGSTSahaj()
                {
                    SNO = "5",
                    Description = "Total",

                    InterestCGST = lstTbl_6.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.InterestCGST) ? ("0") : (x.InterestCGST)))).ToString("F02"),
                    InterestSGST = lstTbl_6.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.InterestSGST) ? ("0") : (x.InterestSGST)))).ToString("F02"),
                    InterestIGST = lstTbl_6.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.InterestIGST) ? ("0") : (x.InterestIGST)))).ToString("F02"),
                    InterestCess = lstTbl_6.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.InterestCess) ? ("0") : (x.InterestCess)))).ToString("F02"),
                    LateFeeCGST = lstTbl_6.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.LateFeeCGST) ? ("0") : (x.LateFeeCGST)))).ToString("F02"),
                    LateFeeSGST = lstTbl_6.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.LateFeeSGST) ? ("0") : (x.LateFeeSGST)))).ToString("F02")
                });
                // Table 6 is stored with four detail rows and a total. With interest on central
                // tax of 12 in row 1 and 3 in row 4, the total shows 15.00.
                _GSTSahajDataList.lstTbl_6 = lstTbl_6;
                #endregion
                //7.1 (c) Classification tables
                #region 7.1 (c) Classification tables

                List<DGVGSTSahaj> lstTbl_7 = new List<DGVGSTSahaj>();
                // In table 7, only the already-paid, negative-adjustment, cess, interest and
                // late-fee columns are ever taken from hand-entered rows. The payable and tax-head
                // columns always come from this empty object.
                _DGVObject_GSTPaymentTaxHeadClassificationTables = new DGVGSTSahaj();
                //Integrated tax
                {
                    // Row 1 of table 7 looks up the hand-entered "7.1" row.
                    var _7_TaxClassificationTablesIGST = lstNormalFormData.Where(x => x.SNO == "7.1");
                    // A matching row supplies the already-paid, negative-adjustment, cess,
                    // interest and late-fee columns. All of them are copied as entered.
                    if (_7_TaxClassificationTablesIGST.Count() > 0)
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Integrated tax",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = _7_TaxClassificationTablesIGST.First().TaxAlreadyPaidRC,
                            TaxAlreadyPaidOtherRC = _7_TaxClassificationTablesIGST.First().TaxAlreadyPaidOtherRC,
                            AdjNegtiveRC = _7_TaxClassificationTablesIGST.First().AdjNegtiveRC,
                            AdjNegtiveOtherRC = _7_TaxClassificationTablesIGST.First().AdjNegtiveOtherRC,
                            Centraltax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = _7_TaxClassificationTablesIGST.First().TaxCess,
                            Interest = _7_TaxClassificationTablesIGST.First().Interest,
                            LateFee = _7_TaxClassificationTablesIGST.First().LateFee
                        });
                    else
                    {
                        // With no hand entry, both already-paid columns are set to empty text,
                        // which the total row reads as zero.
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Integrated tax",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = "",
                            TaxAlreadyPaidOtherRC = "",
                            AdjNegtiveRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveRC),
                            AdjNegtiveOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveOtherRC),
                            Centraltax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxCess),
                            Interest = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Interest),
                            LateFee = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.LateFee)
                        });
                    }
                }
                //Central tax 
                {
                    // Row 2 looks up the hand-entered "7.2" row.
                    var _7_TaxClassificationTablesCGST = lstNormalFormData.Where(x => x.SNO == "7.2");
                    // A matching row fills the same columns as row 1.
                    if (_7_TaxClassificationTablesCGST.Count() > 0)
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Central tax",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = _7_TaxClassificationTablesCGST.First().TaxAlreadyPaidRC,
                            TaxAlreadyPaidOtherRC = _7_TaxClassificationTablesCGST.First().TaxAlreadyPaidOtherRC,
                            AdjNegtiveRC = _7_TaxClassificationTablesCGST.First().AdjNegtiveRC,
                            AdjNegtiveOtherRC = _7_TaxClassificationTablesCGST.First().AdjNegtiveOtherRC,
                            Centraltax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = _7_TaxClassificationTablesCGST.First().TaxCess,
                            Interest = _7_TaxClassificationTablesCGST.First().Interest,
                            LateFee = _7_TaxClassificationTablesCGST.First().LateFee
                        });
                    else
                    {
                        // In this fallback, TaxAlreadyPaidRC, TaxAlreadyPaidOtherRC, StateUTtax
                        // and Cess are set to empty text. The total row reads each of them as
                        // zero.
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Central tax",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = "",
                            TaxAlreadyPaidOtherRC = "",
                            AdjNegtiveRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveRC),
                            AdjNegtiveOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveOtherRC),
                            Centraltax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Centraltax),
                            StateUTtax = "",
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxCess),
                            Interest = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Interest),
                            LateFee = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.LateFee)
                        });
                    }
                }

                //State/UT tax
                {
                    // Row 3 looks up the hand-entered "7.3" row.
                    var _7_TaxClassificationTablesSGST = lstNormalFormData.Where(x => x.SNO == "7.3");
                    // A matching row fills the same columns as rows 1 and 2.
                    if (_7_TaxClassificationTablesSGST.Count() > 0)
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "State/UT tax",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = _7_TaxClassificationTablesSGST.First().TaxAlreadyPaidRC,
                            TaxAlreadyPaidOtherRC = _7_TaxClassificationTablesSGST.First().TaxAlreadyPaidOtherRC,
                            AdjNegtiveRC = _7_TaxClassificationTablesSGST.First().AdjNegtiveRC,
                            AdjNegtiveOtherRC = _7_TaxClassificationTablesSGST.First().AdjNegtiveOtherRC,
                            Centraltax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = _7_TaxClassificationTablesSGST.First().TaxCess,
                            Interest = _7_TaxClassificationTablesSGST.First().Interest,
                            LateFee = _7_TaxClassificationTablesSGST.First().LateFee
                        });
                    else
                    {
                        // In this fallback, Centraltax, Cess and both already-paid columns are set
                        // to empty text.
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "State/UT tax",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = "",
                            TaxAlreadyPaidOtherRC = "",
                            AdjNegtiveRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveRC),
                            AdjNegtiveOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveOtherRC),
                            Centraltax = "",
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxCess),
                            Interest = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Interest),
                            LateFee = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.LateFee)
                        });
                    }
                }
                //Cess
                 {
                    // Row 4 looks up the hand-entered "7.4" row.
                    var _7_TaxClassificationTablesCes = lstNormalFormData.Where(x => x.SNO == "7.4");
                    // A matching row fills the same columns as the other rows.
                    if (_7_TaxClassificationTablesCes.Count() > 0)
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Cess",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = _7_TaxClassificationTablesCes.First().TaxAlreadyPaidRC,
                            TaxAlreadyPaidOtherRC = _7_TaxClassificationTablesCes.First().TaxAlreadyPaidOtherRC,
                            AdjNegtiveRC = _7_TaxClassificationTablesCes.First().AdjNegtiveRC,
                            AdjNegtiveOtherRC = _7_TaxClassificationTablesCes.First().AdjNegtiveOtherRC,
                            Centraltax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Centraltax),
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = _7_TaxClassificationTablesCes.First().TaxCess,
                            Interest = _7_TaxClassificationTablesCes.First().Interest,
                            LateFee = _7_TaxClassificationTablesCes.First().LateFee
                        });
                    else
                    {
                        // This fallback matches row 3's: Centraltax, Cess and both already-paid
                        // columns are empty text.
                        lstTbl_7.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Cess",
                            TaxPayableRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableRC),
                            TaxPayableOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxPayableOtherRC),
                            TaxAlreadyPaidRC = "",
                            TaxAlreadyPaidOtherRC = "",
                            AdjNegtiveRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveRC),
                            AdjNegtiveOtherRC = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.AdjNegtiveOtherRC),
                            Centraltax = "",
                            StateUTtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.StateUTtax),
                            Integratedtax = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Integratedtax),
                            Cess = "",
                            TaxCess = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.TaxCess),
                            Interest = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.Interest),
                            LateFee = Convert.ToString(_DGVObject_GSTPaymentTaxHeadClassificationTables.LateFee)
                        });
                    }
                }

                // Every column here is summed over rows 1 to 4 with empty counted as zero. Cess is
                // always empty in those rows, so its total is 0.00.
                lstTbl_7.Add(new DGVGSTSahaj()
                {
                    SNO = "5",
                    Description = "Total",
                    TaxPayableRC = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxPayableRC) ? ("0") : (x.TaxPayableRC)))).ToString("F02"),
                    TaxPayableOtherRC = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxPayableOtherRC) ? ("0") : (x.TaxPayableOtherRC)))).ToString("F02"),
                    TaxAlreadyPaidRC = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxAlreadyPaidRC) ? "0" : x.TaxAlreadyPaidRC))).ToString("F02"),
                    TaxAlreadyPaidOtherRC = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxAlreadyPaidOtherRC) ? ("0") : (x.TaxAlreadyPaidOtherRC)))).ToString("F02"),
                    AdjNegtiveRC = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.AdjNegtiveRC) ? ("0") : (x.AdjNegtiveRC)))).ToString("F02"),
                    AdjNegtiveOtherRC = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.AdjNegtiveOtherRC) ? ("0") : (x.AdjNegtiveOtherRC)))).ToString("F02"),
                    Centraltax = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? ("0") : (x.Centraltax)))).ToString("F02"),
                    StateUTtax = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? ("0") : (x.StateUTtax)))).ToString("F02"),
                    Integratedtax = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? ("0") : (x.Integratedtax)))).ToString("F02"),
                    Cess = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? ("0") : (x.Cess)))).ToString("F02"),
                    TaxCess = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.TaxCess) ? ("0") : (x.TaxCess)))).ToString("F02"),
                    Interest = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Interest) ? ("0") : (x.Interest)))).ToString("F02"),
                    LateFee = lstTbl_7.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.LateFee) ? ("0") : (x.LateFee)))).ToString("F02")
                });
                // Table 7 is stored with four tax-head rows and a total. With already-paid
                // reverse-charge amounts of 200 and 50 in two rows, that column totals 250.00.
                _GSTSahajDataList.lstTbl_7 = lstTbl_7;
                #endregion
                //8.1 Statement 9: Other liabilities
                #region 8.1 Statement 9: Other liabilities
                List<DGVGSTSahaj> lstTbl_8 = new List<DGVGSTSahaj>();
                // This empty object supplies every table 8 field when there is no hand entry.
                DGVGSTSahaj _DGVObject_StatementLiabilities = new DGVGSTSahaj();

                {
                    // Row 1 of table 8 looks up the hand-entered "8.1" row.
                    var _8_OtherLiabilityIGST = lstNormalFormData.Where(x => x.SNO == "8.1");
                    // The five fields are copied as entered. Total is their parsed sum: with tax
                    // 100, interest 10, penalty 0, fee 5 and other 0 it is 115.00.
                    if (_8_OtherLiabilityIGST.Count() > 0)
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Integrated tax",
                            Tax = _8_OtherLiabilityIGST.First().Tax,
                            Interest = _8_OtherLiabilityIGST.First().Interest,
                            Penalty = _8_OtherLiabilityIGST.First().Penalty,
                            Fee = _8_OtherLiabilityIGST.First().Fee,
                            Other = _8_OtherLiabilityIGST.First().Other,
                            Total = (Convert.ToDecimal(_8_OtherLiabilityIGST.First().Tax) + Convert.ToDecimal(_8_OtherLiabilityIGST.First().Interest) + Convert.ToDecimal(_8_OtherLiabilityIGST.First().Penalty) + Convert.ToDecimal(_8_OtherLiabilityIGST.First().Fee) + Convert.ToDecimal(_8_OtherLiabilityIGST.First().Other)).ToString("F02")
                        });
                    else
                    {
                        // Without an entry, every field, Total included, comes from the empty
                        // object.
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "1",
                            Description = "Integrated tax",
                            Tax = Convert.ToString(_DGVObject_StatementLiabilities.Tax),
                            Interest = Convert.ToString(_DGVObject_StatementLiabilities.Interest),
                            Penalty = Convert.ToString(_DGVObject_StatementLiabilities.Penalty),
                            Fee = Convert.ToString(_DGVObject_StatementLiabilities.Fee),
                            Other = Convert.ToString(_DGVObject_StatementLiabilities.Other),
                            Total = Convert.ToString(_DGVObject_StatementLiabilities.Total)
                        });
                    }
                }

                {
                    // Row 2 looks up the hand-entered "8.2" row.
                    var _8_OtherLiabilityCGST = lstNormalFormData.Where(x => x.SNO == "8.2");
                    // Total is computed from the five parsed fields, just as in row 1.
                    if (_8_OtherLiabilityCGST.Count() > 0)
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Central tax",
                            Tax = _8_OtherLiabilityCGST.First().Tax,
                            Interest = _8_OtherLiabilityCGST.First().Interest,
                            Penalty = _8_OtherLiabilityCGST.First().Penalty,
                            Fee = _8_OtherLiabilityCGST.First().Fee,
                            Other = _8_OtherLiabilityCGST.First().Other,
                            Total = (Convert.ToDecimal(_8_OtherLiabilityCGST.First().Tax) + Convert.ToDecimal(_8_OtherLiabilityCGST.First().Interest) + Convert.ToDecimal(_8_OtherLiabilityCGST.First().Penalty) + Convert.ToDecimal(_8_OtherLiabilityCGST.First().Fee) + Convert.ToDecimal(_8_OtherLiabilityCGST.First().Other)).ToString("F02")
                        });
                    else
                    {
                        // Without an entry, all fields come from the empty object.
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "2",
                            Description = "Central tax",
                            Tax = Convert.ToString(_DGVObject_StatementLiabilities.Tax),
                            Interest = Convert.ToString(_DGVObject_StatementLiabilities.Interest),
                            Penalty = Convert.ToString(_DGVObject_StatementLiabilities.Penalty),
                            Fee = Convert.ToString(_DGVObject_StatementLiabilities.Fee),
                            Other = Convert.ToString(_DGVObject_StatementLiabilities.Other),
                            Total = Convert.ToString(_DGVObject_StatementLiabilities.Total)
                        });
                    }
                }

                {
                    // Row 3 looks up the hand-entered "8.3" row.
                    var _8_OtherLiabilitySGST = lstNormalFormData.Where(x => x.SNO == "8.3");
                    // Total is computed from the five parsed fields.
                    if (_8_OtherLiabilitySGST.Count() > 0)
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "State/UT tax",
                            Tax = _8_OtherLiabilitySGST.First().Tax,
                            Interest = _8_OtherLiabilitySGST.First().Interest,
                            Penalty = _8_OtherLiabilitySGST.First().Penalty,
                            Fee = _8_OtherLiabilitySGST.First().Fee,
                            Other = _8_OtherLiabilitySGST.First().Other,
                            Total = (Convert.ToDecimal(_8_OtherLiabilitySGST.First().Tax) + Convert.ToDecimal(_8_OtherLiabilitySGST.First().Interest) + Convert.ToDecimal(_8_OtherLiabilitySGST.First().Penalty) + Convert.ToDecimal(_8_OtherLiabilitySGST.First().Fee) + Convert.ToDecimal(_8_OtherLiabilitySGST.First().Other)).ToString("F02")
                        });
                    else
                    {
                        // Without an entry, all fields come from the empty object.
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "3",
                            Description = "State/UT tax",
                            Tax = Convert.ToString(_DGVObject_StatementLiabilities.Tax),
                            Interest = Convert.ToString(_DGVObject_StatementLiabilities.Interest),
                            Penalty = Convert.ToString(_DGVObject_StatementLiabilities.Penalty),
                            Fee = Convert.ToString(_DGVObject_StatementLiabilities.Fee),
                            Other = Convert.ToString(_DGVObject_StatementLiabilities.Other),
                            Total = Convert.ToString(_DGVObject_StatementLiabilities.Total)
                        });
                    }
                }

                {
                    // Row 4 looks up the hand-entered "8.4" row.
                    var _8_OtherLiabilityCess = lstNormalFormData.Where(x => x.SNO == "8.4");
                    // Total is computed from the five parsed fields.
                    if (_8_OtherLiabilityCess.Count() > 0)
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Cess",
                            Tax = _8_OtherLiabilityCess.First().Tax,
                            Interest = _8_OtherLiabilityCess.First().Interest,
                            Penalty = _8_OtherLiabilityCess.First().Penalty,
                            Fee = _8_OtherLiabilityCess.First().Fee,
                            Other = _8_OtherLiabilityCess.First().Other,
                            Total = (Convert.ToDecimal(_8_OtherLiabilityCess.First().Tax) + Convert.ToDecimal(_8_OtherLiabilityCess.First().Interest) + Convert.ToDecimal(_8_OtherLiabilityCess.First().Penalty) + Convert.ToDecimal(_8_OtherLiabilityCess.First().Fee) + Convert.ToDecimal(_8_OtherLiabilityCess.First().Other)).ToString("F02")
                        });
                    else
                    {
                        // Without an entry, all fields come from the empty object.
                        lstTbl_8.Add(new DGVGSTSahaj()
                        {
                            SNO = "4",
                            Description = "Cess",
                            Tax = Convert.ToString(_DGVObject_StatementLiabilities.Tax),
                            Interest = Convert.ToString(_DGVObject_StatementLiabilities.Interest),
                            Penalty = Convert.ToString(_DGVObject_StatementLiabilities.Penalty),
                            Fee = Convert.ToString(_DGVObject_StatementLiabilities.Fee),
                            Other = Convert.ToString(_DGVObject_StatementLiabilities.Other),
                            Total = Convert.ToString(_DGVObject_StatementLiabilities.Total)
                        });
                    }
                }

                // The total row sums each column over rows 1 to 4 but sets no Total field, so its
                // Total is left at the object's default.
                lstTbl_8.Add(new DGVGSTSahaj()
                {
                    SNO = "5",
                    Description = "Total",
                    Tax = lstTbl_8.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Tax) ? ("0") : (x.Tax)))).ToString("F02"),
                    Interest = lstTbl_8.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Interest) ? ("0") : (x.Interest)))).ToString("F02"),
                    Penalty = lstTbl_8.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Penalty) ? ("0") : (x.Penalty)))).ToString("F02"),
                    Fee = lstTbl_8.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Fee) ? ("0") : (x.Fee)))).ToString("F02"),
                    Other = lstTbl_8.Sum(x => (Convert.ToDecimal(string.IsNullOrEmpty(x.Other) ? ("0") : (x.Other)))).ToString("F02")
                });
                // Table 8 is the last to be stored, so at this point every table field of the
                // result has been assigned.
                _GSTSahajDataList.lstTbl_8 = lstTbl_8;
                #endregion
                // Reaching this line means every section finished. sError may still hold a message
                // from a failed fetch, so a non-null result does not mean that every fetch
                // succeeded.
                return _GSTSahajDataList;
            }
            catch (Exception ex)
            {
                // Any failure in any section discards all the tables built so far. The caller gets
                // null and the message in sError.
                sError = ex.Message;
                // Only the exception message is logged, not the stack trace, so the entry does not
                // show which section failed.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSahajData : " + ex.Message);
                // Returning null is the only way a caller can tell that the tables were not built.
                // Callers must check for it before reading any table.
                return null;
            }
        }

    }
}
