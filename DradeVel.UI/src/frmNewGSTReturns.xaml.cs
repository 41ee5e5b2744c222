/*
 * Builds the tables of a GST return summary screen for one company and period and binds each table
 * to its grid. It fetches the values the user saved first, then invoice, return and advance
 * documents through objNGR. Those document lists are filtered by VType, ProdCategory, SectionName,
 * DocumentType, NRBusinessType and TypeofPurchase, and summed into rows whose figures are stored
 * as formatted strings. Rows must be built in order, because each sub-total parses back the
 * strings of the rows added before it, and cross-table totals find their source rows by text. The
 * method reads the instance fields objNGR, iCompId, sError and _Statuatoryreturns, and writes
 * ItemsSource on the named grids.
 */
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GSTDataStructs = DradeVel.DataStructs;
using Common = Focus.Common;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        /// <summary>
        /// Builds every table of the simplified return summary and binds each one to its grid. It
        /// returns false if the invoice or returns fetch fails, or if anything throws; in that
        /// case, grids bound before the failure keep their new data. For most rows, a value the
        /// user saved for that row (matched by SNO) is used in place of the computed figure.
        /// </summary>
        private bool LoadSahajData()
        {
            // All the work runs inside one try block, including the fetches, every
            // Convert.ToDecimal call and the grid assignments. So a throw from any of them ends
            // the method with false instead of reaching the caller, and any statement after the
            // throwing one is skipped.
            try
            {
                // l_lstRowData is scratch storage. Before each row that can take a saved value, it
                // is reassigned to the entries of l_lstTableData whose SNO equals that row's code,
                // and only element 0 is read. An empty result sends the row to its computed or
                // zero branch. No state carries from one row to the next.
                List<DGVGSTNormalForm> l_lstRowData = new List<DGVGSTNormalForm>();

                // These are the values the user saved, keyed by SNO codes such as "3A.2" or
                // "4B.1". Each later row looks up its own code here and uses the first match, so
                // duplicate entries for a code are ignored.
                List<DGVGSTNormalForm> l_lstTableData = objNGR.GetNGREditFieldData(iCompId, "Sahaj RET-2", _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref sError);

                // A failed fetch is only logged. An empty list makes every row below fall back to
                // its computed or zero value instead of aborting the load.
                if (l_lstTableData == null)
                {
                    // sError is an instance field that the saved-value call fills by reference. It
                    // is written with a timestamp to the UI log file. The user sees no message for
                    // this failure, and the load goes on with an empty list.
                    Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadSahajData() : " + sError);

                    // Replacing null with an empty list lets every later Where on l_lstTableData
                    // run without a null check, and each lookup then finds zero entries.
                    l_lstTableData = new List<DGVGSTNormalForm>();
                }

                List<DGVGSTNormalForm> l_lstActualTableData = new List<DGVGSTNormalForm>();

                List<GSTDataStructs.Annexure1TableSummary> l_lstFilterData = new List<GSTDataStructs.Annexure1TableSummary>();
                // Receives Item3 of the invoice fetch and then of the returns fetch. Every sales,
                // purchase, credit-note and debit-note figure in tables 3A, 3B and 4A is filtered
                // out of this one list. Each of those tables therefore depends on both fetches
                // having run.
                List<GSTDataStructs.Annexure1Summary> l_lstFilterData_reti = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1TableSummary> l_lstFilterData_retii = new List<GSTDataStructs.Annexure1TableSummary>();
                // Starts empty and is replaced by Item3 of the advance fetch when that fetch
                // returns data. Only its "Advance Tax" and "Advance Tax ADJ" documents are read,
                // and only by table 3C.
                List<GSTDataStructs.Annexure1Summary> l_lstFilterData_retiii = new List<GSTDataStructs.Annexure1Summary>();

                List<GSTDataStructs.Annexure1Summary> l_lst_A2_SalesData_B2C = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lst_B2B_HSNSummaryData = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lst_A1_B2BSalesRCMSummaryData = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lst_RCMLiablilityDataDocTypeWise = new List<GSTDataStructs.Annexure1Summary>();

                List<GSTDataStructs.ExclusionData> l_lstExclusionData = new List<GSTDataStructs.ExclusionData>();

                #region Sales Returns            

                // sErrMsg is passed by reference to each of the three fetches in turn. It is read
                // only when the invoice or returns fetch gives nothing back, to choose the text of
                // the message box.
                string sErrMsg = string.Empty;

                // The reporting period is passed as one string, made of the from and to dates
                // joined by " and ". The literal 3 and the two zeros are passed as they stand. The
                // returns fetch repeats these arguments exactly, and the advance fetch repeats
                // them apart from iShipAddIsASeperateMaster.
                var l_tplSalesInv = objNGR.GetGSTNormalData(iCompId, 3, 0,
                                                                            0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag,
                                                                            _Statuatoryreturns.iTagMasterId, $"{_Statuatoryreturns.iFromDate} and {_Statuatoryreturns.iToDate}",
                                                                            _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster,
                                                                            ref sErrMsg);

                // A null tuple and a tuple whose three items are all null lead to the same message
                // and the same false result. No grid has been touched yet on this path, so the
                // screen keeps whatever it showed before.
                if (l_tplSalesInv != null)
                {
                    // The fetch is accepted when at least one of the three lists came back. If it
                    // returned nothing, the user is told and the load stops.
                    if (l_tplSalesInv.Item1 != null || l_tplSalesInv.Item2 != null || l_tplSalesInv.Item3 != null)
                    {
                        // Null items are swapped for empty lists, so the Concat calls after the
                        // returns fetch and the Where filters below never run on null. A tuple
                        // with only one item present is enough to continue.
                        l_lstFilterData = l_tplSalesInv.Item1 ?? new List<GSTDataStructs.Annexure1TableSummary>();
                        l_lstExclusionData = l_tplSalesInv.Item2 ?? new List<GSTDataStructs.ExclusionData>();
                        l_lstFilterData_reti = l_tplSalesInv.Item3 ?? new List<GSTDataStructs.Annexure1Summary>();
                    }
                    else
                    {
                        // The service's own message is preferred; the fixed text is shown only
                        // when it sent none.
                        FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Inovices) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Returning here also skips the returns and advance fetches, so one failed
                        // invoice fetch makes a single database round trip end the load.
                        return false;
                    }
                }
                else
                {
                    // This branch shows the same text and returns the same result as the all-null
                    // case. The user cannot tell a null tuple from one with three null items.
                    FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Inovices) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The tuple is released and the message cleared so that the returns fetch reports
                // only its own error text.
                l_tplSalesInv = null;
                // Without this reset, text left in sErrMsg by the invoice call could be shown if
                // the returns call failed without writing a message of its own.
                sErrMsg = string.Empty;
                // The returns fetch takes the invoice fetch's arguments one for one, so the return
                // documents cover the same company, period and preference values as the invoices
                // they are merged with.
                var l_tplSalesRet = objNGR.GetGSTNormalReturnsData(iCompId, 3, 0,
                                                                             0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag,
                                                                             _Statuatoryreturns.iTagMasterId,
                                                                             $"{_Statuatoryreturns.iFromDate} and {_Statuatoryreturns.iToDate}",
                                                                             _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster,
                                                                             ref sErrMsg);

                // The returns result is checked in the same two steps as the invoice result, and
                // either failure ends the load before any grid is bound.
                if (l_tplSalesRet != null)
                {
                    // Here too, a single non-null item is enough. A returns tuple whose items are
                    // all null aborts the load even though invoice data was already fetched, and
                    // that invoice data is then discarded.
                    if (l_tplSalesRet.Item1 != null || l_tplSalesRet.Item2 != null || l_tplSalesRet.Item3 != null)
                    {
                        // Return documents are appended to the invoice data, so every filter below
                        // sees sales and returns together.
                        l_lstFilterData = l_lstFilterData.Concat(l_tplSalesRet.Item1 ?? Enumerable.Empty<GSTDataStructs.Annexure1TableSummary>()).ToList();
                        // Each Concat is materialised with ToList. Later filters therefore work on
                        // new List instances instead of on a deferred query that would read the
                        // tuple items each time it ran.
                        l_lstExclusionData = l_lstExclusionData.Concat(l_tplSalesRet.Item2 ?? Enumerable.Empty<GSTDataStructs.ExclusionData>()).ToList();
                        // After this merge, a return document and an invoice document with the
                        // same fields are summed separately. Nothing here removes duplicates
                        // between the two fetches.
                        l_lstFilterData_reti = l_lstFilterData_reti.Concat(l_tplSalesRet.Item3 ?? Enumerable.Empty<GSTDataStructs.Annexure1Summary>()).ToList();
                    }
                    else
                    {
                        // This text differs from the invoice message only in its bracketed word.
                        // That word tells the user which fetch failed when the service sent no
                        // text of its own.
                        FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Returns) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    FMessageBox.Show(string.IsNullOrWhiteSpace(sErrMsg) ? "Error (Returns) in database." : sErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Dropping the reference to the returns tuple leaves only the merged lists, so the
                // lists above are the sole holders of the returns data from here on.
                l_tplSalesRet = null;
                // Cleared so that any text after the advance call comes from that call alone. In
                // this method sErrMsg is not read after the advance call.
                sErrMsg = string.Empty;
                // Unlike the two fetches above, a failure here does not stop the load. The advance
                // lists stay empty, and the advance rows of table 3C come out as zero unless the
                // user saved values for them.
                var l_tplAdvAdj = objNGR.GetGSTAdvancesAdjustmentsData(iCompId, 3, 0,
                                                                            0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag,
                                                                            _Statuatoryreturns.iTagMasterId, $"{_Statuatoryreturns.iFromDate} and {_Statuatoryreturns.iToDate}",
                                                                            _Statuatoryreturns.iPrefPOSCode, ref sErrMsg);

                // If this tuple is null, or all three of its items are null, the advance list
                // keeps its empty initial value and no message is shown. Table 3C then depends
                // entirely on saved values.
                if (l_tplAdvAdj != null)
                {
                    if (l_tplAdvAdj.Item1 != null || l_tplAdvAdj.Item2 != null || l_tplAdvAdj.Item3 != null)
                    {
                        l_lstFilterData_retii = l_tplAdvAdj.Item1;
                        l_lstExclusionData = l_lstExclusionData.Concat(l_tplAdvAdj.Item2 ?? Enumerable.Empty<GSTDataStructs.ExclusionData>()).ToList();
                        // A null Item3 is replaced by an empty list here, so the "Advance Tax"
                        // filters for table 3C can always run on l_lstFilterData_retiii.
                        l_lstFilterData_retiii = l_tplAdvAdj.Item3 ?? new List<GSTDataStructs.Annexure1Summary>();
                    }
                }

                l_lst_A2_SalesData_B2C = new List<GSTDataStructs.Annexure1Summary>();
                // Rows with VType 2 feed the reverse-charge purchase figures; rows with VType 1
                // feed the sales figures.
                l_lst_B2B_HSNSummaryData = l_lstFilterData_reti.Where(x => x.VType == 2).ToList();
                // Sales exclude exempt, nil, non-GST and reverse-charge categories, and also
                // service items marked as capital goods. Only the B2C part of this list is used,
                // at line 165.
                l_lst_A1_B2BSalesRCMSummaryData = l_lstFilterData_reti.Where(x => x.VType == 1 && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" &&
                                                                                        x.ProdCategory != "Non-GST" & x.ProdCategory != "Reverse Charge" &&
                                                                                        !(x.ProdType == "Service" && x.ProdCategory == "Capital Goods")).ToList();

                l_lst_RCMLiablilityDataDocTypeWise = l_lstFilterData_reti.Where(x => x.VType == 1 &&
                                                                                    (x.ProdCategory == "Exempted" || x.ProdCategory == "Nil" || x.ProdCategory == "Non-GST")).ToList();

                l_lst_RCMLiablilityDataDocTypeWise = l_lstFilterData_reti.Where(x =>
                                                                                               x.VType == 1 && x.ProdCategory == "Reverse Charge").ToList();

                List<GSTDataStructs.Annexure1Summary> l_lst_RCMLiablilityDataDocTypeWise_CRNote = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lst_RCMLiablilityDataDocTypeWise_DRNote = new List<GSTDataStructs.Annexure1Summary>();
                // Credit and debit notes are split by document type here and separated further by
                // SectionName when each table is built.
                l_lst_RCMLiablilityDataDocTypeWise_CRNote = l_lstFilterData_reti.Where(x => x.DocumentType == "Credit Note").ToList();

                // DocumentType is matched exactly and case-sensitively. The note lists take
                // documents of every VType. The SectionName tests used when each table is built
                // decide whether a note belongs to the sales side or the purchase side.
                l_lst_RCMLiablilityDataDocTypeWise_DRNote = l_lstFilterData_reti.Where(x => x.DocumentType == "Debit Note").ToList();

                // These five decimals are reused for every computed row of tables 3 and 4. Each
                // row's InvoiceValue is their sum formatted with F02. A value left over from an
                // earlier row would appear both in its own column and in InvoiceValue, which is
                // why they are zeroed before each new row.
                decimal l_dclTotTxbleAmt = 0.00M, l_dclTotTaxAmt = 0.00M, l_dclTotCGSTAmt = 0.00M, l_dclTotSGSTAmt = 0.00M, l_dclTotCESSAmt = 0.00M;

                DGVGSTNormalForm l_3AInterState = new DGVGSTNormalForm();
                DGVGSTNormalForm l_3AIntraState = new DGVGSTNormalForm();
                DGVGSTNormalForm l_3AII = new DGVGSTNormalForm();
                DGVGSTNormalForm l_3AIII = new DGVGSTNormalForm();
                DGVGSTNormalForm l_3AIV = new DGVGSTNormalForm();

                List<GSTDataStructs.Annexure1Summary> l_lstFilterDataA = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lstFilterDataB = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lstFilterDataC = new List<GSTDataStructs.Annexure1Summary>();
                List<GSTDataStructs.Annexure1Summary> l_lstFilterDataD = new List<GSTDataStructs.Annexure1Summary>();

                // Holds the rows bound to tbl_SahajSugam_3A: the B2C row, the saved liability row
                // and sub-total A. The sub-total is found later by its TypeofSupply text.
                List<DGVGSTNormalForm> l_lstSalesInvoiceNormalForm3B = new List<DGVGSTNormalForm>();

                // Sales-side notes get the same category exclusions as sales, so the note
                // adjustments cover the same kinds of supply as the invoices they adjust.
                l_lstFilterDataA = l_lstFilterDataA.Concat(l_lst_RCMLiablilityDataDocTypeWise_CRNote.Where(x => x.SectionName == "CN-Sales" && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" &&
                                                                                        x.ProdCategory != "Non-GST" & x.ProdCategory != "Reverse Charge" &&
                                                                                        !(x.ProdType == "Service" && x.ProdCategory == "Capital Goods")).ToList()).ToList();

                // Debit notes get the same category and capital-goods exclusions as credit notes.
                // Both kinds end up in l_lstFilterDataA, and the sums below separate them again by
                // SectionName before adding or subtracting.
                l_lstFilterDataA = l_lstFilterDataA.Concat(l_lst_RCMLiablilityDataDocTypeWise_DRNote.Where(x => x.SectionName == "DN-Sales" && x.ProdCategory != "Exempted" && x.ProdCategory != "Nil" &&
                                                                                        x.ProdCategory != "Non-GST" & x.ProdCategory != "Reverse Charge" &&
                                                                                        !(x.ProdType == "Service" && x.ProdCategory == "Capital Goods")).ToList()).ToList();

                // Net B2C figure = invoices + debit notes − credit notes. For example, 1000 in
                // sales, 200 in debit notes and 150 in credit notes give 1050.
                l_dclTotTxbleAmt = l_lst_A1_B2BSalesRCMSummaryData.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.TaxableValue)) +
                                    l_lstFilterDataA.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.TaxableValue)) -
                                    l_lstFilterDataA.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.TaxableValue));

                // From here on, l_dclTotTaxAmt carries central tax, l_dclTotCGSTAmt carries state
                // tax and l_dclTotSGSTAmt carries integrated tax. Each is written to the matching
                // column below, so the names do not match the columns.
                l_dclTotTaxAmt = l_lst_A1_B2BSalesRCMSummaryData.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Centraltax)) +
                                    l_lstFilterDataA.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Centraltax)) -
                                    l_lstFilterDataA.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Centraltax));

                // The StateUTtax column follows the same rule: invoices plus debit notes minus
                // credit notes. With 90 on invoices, 10 on debit notes and 5 on credit notes, the
                // column shows 95.00.
                l_dclTotCGSTAmt = l_lst_A1_B2BSalesRCMSummaryData.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Statetax)) +
                                    l_lstFilterDataA.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Statetax)) -
                                    l_lstFilterDataA.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Statetax));

                // Integrated tax is netted the same way. When the credit notes exceed invoices
                // plus debit notes, the figure goes negative and is displayed with a minus sign;
                // nothing clamps it at zero.
                l_dclTotSGSTAmt = l_lst_A1_B2BSalesRCMSummaryData.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Integratedtax)) +
                                    l_lstFilterDataA.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Integratedtax)) -
                                    l_lstFilterDataA.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Integratedtax));

                // All five columns are summed over the matching documents without rounding.
                // Rounding to two places happens only when ToString("F02") formats the row. For
                // example, 12.345 in total cess shows as 12.35 on the standard midpoint rule of
                // decimal formatting.
                l_dclTotCESSAmt = l_lst_A1_B2BSalesRCMSummaryData.Where(x => x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Cess)) +
                                    l_lstFilterDataA.Where(x => x.SectionName == "DN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Cess)) -
                                    l_lstFilterDataA.Where(x => x.SectionName == "CN-Sales" && x.NRBusinessType == "B2C").Sum(x => Convert.ToDecimal(x.Cess));

                // InvoiceValue is the taxable value plus all taxes and cess. For example, 1000 +
                // 90 + 90 + 0 + 10 = 1190. F02 fixes two decimals.
                l_lstSalesInvoiceNormalForm3B.Add(new DGVGSTNormalForm()
                {
                    SNO = "1",
                    TypeofSupply = "Taxable supplies made to consumers and unregistered persons (B2C) [table 3A of FORM GST ANX-1]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // The accumulators are cleared so that row 2 falls back to zeros when the user
                // saved nothing for it.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Row 2 has no computed source; it shows only what the user entered for "3A.2".
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "3A.2").ToList();

                // Only the first saved entry with SNO "3A.2" is read, so later duplicates have no
                // effect. InvoiceValue is recomputed from the saved parts, for example 500 + 45 +
                // 45 + 0 + 0 = 590.00. A part saved as null counts as 0, while an empty string
                // makes Convert.ToDecimal throw, which the catch turns into a false result.
                if (l_lstRowData.Count > 0)
                {
                    // Saved entries use the short names CGST, SGST and IGST. They feed the
                    // Centraltax, StateUTtax and Integratedtax columns in that order. The parts
                    // are shown exactly as saved, without F02 formatting, while InvoiceValue is
                    // formatted.
                    l_lstSalesInvoiceNormalForm3B.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // No saved entry means all five accumulators are zero here, so every column of
                    // row 2 reads 0.00 and row 2 adds nothing to sub-total A.
                    l_lstSalesInvoiceNormalForm3B.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        TypeofSupply = "Liabilities relating to the period prior to the introduction of current return filing system and any other liability to be paid",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // The reset is kept even though every accumulator is reassigned just below, so the
                // block that follows does not depend on row 2's branch.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Sub-total A must be summed before its own row is added; otherwise it would count
                // itself. Blank cells count as 0.
                l_dclTotTxbleAmt = l_lstSalesInvoiceNormalForm3B.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));
                // Each column sum covers rows 1 and 2. Row 2's saved strings are parsed again
                // here, so a saved value such as 12.5 adds 12.5 even though it was displayed
                // without formatting.
                l_dclTotTaxAmt = l_lstSalesInvoiceNormalForm3B.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));
                // Row 1 is parsed back from its F02 strings. Sub-total A therefore adds the
                // two-decimal values shown on screen, not the unrounded decimals computed earlier.
                // ToString("F02") and Convert.ToDecimal both use the current culture, so this
                // round trip reads the separators it wrote.
                l_dclTotCGSTAmt = l_lstSalesInvoiceNormalForm3B.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));
                // Sum over an empty or all-blank column gives 0, so sub-total A never leaves a
                // cell blank.
                l_dclTotSGSTAmt = l_lstSalesInvoiceNormalForm3B.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));
                // If rows 1 and 2 are both zero, sub-total A shows 0.00 in every column and 0.00
                // in InvoiceValue.
                l_dclTotCESSAmt = l_lstSalesInvoiceNormalForm3B.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // The sub-total's InvoiceValue is rebuilt from the summed columns rather than by
                // adding the rows' InvoiceValue strings. The two agree because each row's
                // InvoiceValue is the sum of its own five columns. For example, 1190 and 590 give
                // 1780.00.
                l_lstSalesInvoiceNormalForm3B.Add(new DGVGSTNormalForm()
                {
                    SNO = "3",
                    TypeofSupply = "Sub-total (A) [sum of 1 & 2]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the rows bound to tbl_SahajSugam_3B: the reverse-charge purchase row and
                // sub-total B. Sub-total B is looked up later by its TypeofSupply text for the
                // grand total.
                List<DGVGSTNormalForm> l_lstPurchaseInvoiceNomalForm3H = new List<DGVGSTNormalForm>();

                // Purchase-side notes are collected apart from the sales notes used for table 3A.
                l_lstFilterDataB = l_lstFilterDataB.Concat(l_lst_RCMLiablilityDataDocTypeWise_CRNote.Where(x => x.SectionName == "CN-Purchase").ToList()).ToList();
                // Purchase notes are not filtered by category at this point. The NRBusinessType
                // and TypeofPurchase tests in the sums below do all the selecting.
                l_lstFilterDataB = l_lstFilterDataB.Concat(l_lst_RCMLiablilityDataDocTypeWise_DRNote.Where(x => x.SectionName == "DN-Purchase").ToList()).ToList();

                // The accumulators still hold sub-total A at this point. Zeroing them keeps this
                // block independent of table 3A, even though every accumulator is reassigned
                // below.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Reverse-charge purchases cover three purchase types. Credit notes for them are
                // added and debit notes subtracted. For example, 500 + 50 − 20 = 530.
                l_dclTotTxbleAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.TaxableValue)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                    .Sum(x => Convert.ToDecimal(x.TaxableValue)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                    .Sum(x => Convert.ToDecimal(x.TaxableValue));

                // The central tax column uses the same three TypeofPurchase values and the same
                // signs: the invoice figure plus CN-Purchase notes minus DN-Purchase notes. For
                // example, 45 + 5 − 2 = 48.
                l_dclTotTaxAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Centraltax)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Centraltax)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Centraltax));

                // A document whose TypeofPurchase is not one of the three listed values is left
                // out of every column, even when its NRBusinessType is "RCM".
                l_dclTotCGSTAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Statetax)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Statetax)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Statetax));

                // Only VType 2 documents reach the first term, because l_lst_B2B_HSNSummaryData
                // was filtered that way. The note terms come from every VType but must carry a
                // purchase SectionName.
                l_dclTotSGSTAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                    x.TypeofPurchase == "CC Non Business" ||
                                                                                                    x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Integratedtax)) +
                                   l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Integratedtax)) -
                                   l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Integratedtax));

                // With no matching purchases or notes, each term is an empty LINQ Sum, which
                // returns 0. The row then shows zeros instead of failing.
                l_dclTotCESSAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Cess)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Cess)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Cess));

                // The accumulators keep this row's figures after the row is added, and the
                // sub-total row that follows reads them unchanged.
                l_lstPurchaseInvoiceNomalForm3H.Add(new DGVGSTNormalForm()
                {
                    SNO = "1",
                    TypeofSupply = "Inward supplies attracting reverse charge (net of debit/ credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Table 3B has a single data row, so its sub-total reuses the same accumulators
                // unchanged.
                l_lstPurchaseInvoiceNomalForm3H.Add(new DGVGSTNormalForm()
                {
                    SNO = "2",
                    TypeofSupply = "Sub-total (B) [sum of 1]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the rows bound to tbl_SahajSugam_3C: advances received, advances adjusted,
                // other reductions and sub-total C. Sub-total C is found later by its TypeofSupply
                // text.
                List<DGVGSTNormalForm> l_lstPaymentVouchersNormalForm3C = new List<DGVGSTNormalForm>();

                // Table 3B's figures are cleared here so that none of them can reach a table 3C
                // row.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A value the user saved for advances received replaces the computed advance
                // total.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "3C.1").ToList();

                // When a saved "3C.1" entry exists, the advance documents are not read for this
                // row at all. The saved figures replace the computed ones rather than being added
                // to them.
                if (l_lstRowData.Count > 0)
                {
                    // InvoiceValue for the saved branch is the decimal sum of the five saved
                    // parts, for example 1000 + 90 + 90 + 0 + 0 = 1180.00. The parts themselves
                    // keep their saved text.
                    l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // The computed figure comes only from documents typed "Advance Tax" in the
                    // advance data.
                    l_dclTotTxbleAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.TaxableValue));
                    // Each tax column filters the advance list again with the same DocumentType
                    // test. If there are no such documents, each sum is 0 and the row shows 0.00.
                    l_dclTotTaxAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Centraltax));
                    l_dclTotCGSTAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Statetax));
                    l_dclTotSGSTAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Integratedtax));
                    l_dclTotCESSAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax").Sum(x => Convert.ToDecimal(x.Cess));

                    // This row is formatted with F02 like the other computed rows, so the 3C grid
                    // can mix formatted and unformatted cells depending on which branch each row
                    // took.
                    l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        TypeofSupply = "Advances received (net of refund vouchers and including adjustments on account of wrong reporting of advances earlier)",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // Zeroed so that nothing from row 1 carries forward. Row 2's computed branch
                // reassigns all five anyway, but row 3's zero fallback reads the accumulators
                // directly.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "3C.2" entry wins over the "Advance Tax ADJ" documents in the same way
                // as "3C.1" does for row 1.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "3C.2").ToList();

                // Only the first "3C.2" entry is used. A saved entry with all parts null shows
                // blank cells, and those cells count as 0 in sub-total C.
                if (l_lstRowData.Count > 0)
                {
                    // Saved CGST, SGST and IGST map to the central, state/UT and integrated
                    // columns, matching every other saved-value row in this method.
                    l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        TypeofSupply = "Advances adjusted",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // Advances adjusted use "Advance Tax ADJ" documents. This string differs from
                    // the one used for row 1 and must stay distinct.
                    l_dclTotTxbleAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.TaxableValue));
                    // Central tax of adjusted advances, from the same document filter as the
                    // taxable value above it.
                    l_dclTotTaxAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Centraltax));
                    l_dclTotCGSTAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Statetax));
                    l_dclTotSGSTAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Integratedtax));
                    l_dclTotCESSAmt = l_lstFilterData_retiii.Where(x => x.DocumentType == "Advance Tax ADJ").Sum(x => Convert.ToDecimal(x.Cess));

                    // The computed advances-adjusted row is later subtracted in sub-total C, so
                    // its figures reduce the liability.
                    l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        TypeofSupply = "Advances adjusted",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // This reset makes row 3's fallback zero. Without it, row 3 would repeat row 2's
                // computed advance figures and subtract them a second time in sub-total C.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // The saved "3C.3" entry is the only source for row 3; there is no document filter
                // for it.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "3C.3").ToList();

                // A saved row 3 is subtracted in sub-total C alongside row 2, so a positive saved
                // value lowers the total liability.
                if (l_lstRowData.Count > 0)
                {
                    l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // Row 3 has no computed source, so it is zero unless the user saved "3C.3".
                    l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        TypeofSupply = "Reduction in output tax liability on account of transition from composition levy to normal levy, if any or any other reduction in liability",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // The accumulators still hold zeros or row 3's values. They are cleared before the
                // subtraction sums are assigned.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Sub-total C = row 1 − (row 2 + row 3). For example, 500 − 300 − 50 = 150. The
                // result can be negative when adjustments exceed advances.
                l_dclTotTxbleAmt = l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "1").Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue)) -
                                   l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "2" || x.SNO == "3")
                                                                   .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));

                // Central tax follows the same rule of row 1 minus rows 2 and 3. Rows are picked
                // by SNO, and the list holds exactly one row for each of SNO 1, 2 and 3.
                l_dclTotTaxAmt = l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "1").Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)) -
                                   l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "2" || x.SNO == "3")
                                                                   .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));

                // The StateUTtax column of sub-total C, computed the same way. For example, 45 −
                // 27 − 0 = 18.
                l_dclTotCGSTAmt = l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "1").Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)) -
                                   l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "2" || x.SNO == "3")
                                                                   .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));

                // The integrated tax column of sub-total C. Blank cells from saved rows are read
                // as "0" before parsing.
                l_dclTotSGSTAmt = l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "1").Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)) -
                                   l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "2" || x.SNO == "3")
                                                                   .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));

                // The cess column of sub-total C. A negative result is kept as it is and is
                // formatted with a minus sign.
                l_dclTotCESSAmt = l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "1").Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess)) -
                                   l_lstPaymentVouchersNormalForm3C.Where(x => x.SNO == "2" || x.SNO == "3")
                                                                   .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // Sub-total C gets SNO "4". The grand total finds it by its TypeofSupply text, not
                // by this SNO.
                l_lstPaymentVouchersNormalForm3C.Add(new DGVGSTNormalForm()
                {
                    SNO = "4",
                    TypeofSupply = "Sub-total (C) [1-2-3]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the single grand-total row bound to tbl_SahajSugam_3D.
                List<DGVGSTNormalForm> l_lstSalesInvoiceNormalFormFooter = new List<DGVGSTNormalForm>();

                // Sub-total C's figures are cleared before the grand total is summed across
                // tables.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // The total picks each sub-total by its TypeofSupply text. These strings must
                // match the ones set at lines 240, 336 and 489 exactly, or that part silently adds
                // 0.
                l_dclTotTxbleAmt = l_lstSalesInvoiceNormalForm3B.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]")
                                                                            .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue)) +
                                   l_lstPurchaseInvoiceNomalForm3H.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]")
                                                                            .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue)) +
                                   l_lstPaymentVouchersNormalForm3C.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]")
                                                                   .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));

                // Each part is a Sum over the rows whose text matches, so a part whose text
                // matched no row would add 0 instead of throwing. Example for central tax: A 95, B
                // 48 and C 18 give 161.00.
                l_dclTotTaxAmt = l_lstSalesInvoiceNormalForm3B.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)) +
                                    l_lstPurchaseInvoiceNomalForm3H.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)) +
                                    l_lstPaymentVouchersNormalForm3C.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));

                // The state/UT column of the grand total, adding the three sub-totals by the same
                // text matches.
                l_dclTotCGSTAmt = l_lstSalesInvoiceNormalForm3B.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)) +
                                    l_lstPurchaseInvoiceNomalForm3H.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)) +
                                    l_lstPaymentVouchersNormalForm3C.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));

                // The integrated tax column of the grand total. Sub-total C can be negative, and
                // it then lowers this figure.
                l_dclTotSGSTAmt = l_lstSalesInvoiceNormalForm3B.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)) +
                                    l_lstPurchaseInvoiceNomalForm3H.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)) +
                                    l_lstPaymentVouchersNormalForm3C.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));

                // The cess column of the grand total. After it, the five accumulators hold exactly
                // the grand-total row's figures.
                l_dclTotCESSAmt = l_lstSalesInvoiceNormalForm3B.Where(x => x.TypeofSupply == "Sub-total (A) [sum of 1 & 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess)) +
                                    l_lstPurchaseInvoiceNomalForm3H.Where(x => x.TypeofSupply == "Sub-total (B) [sum of 1]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess)) +
                                    l_lstPaymentVouchersNormalForm3C.Where(x => x.TypeofSupply == "Sub-total (C) [1-2-3]")
                                                                    .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // An empty SNO marks this as a total row rather than a numbered line.
                l_lstSalesInvoiceNormalFormFooter.Add(new DGVGSTNormalForm()
                {
                    SNO = "",
                    TypeofSupply = "Total value and tax liability [A + B + C]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Each grid is cleared before the new list is assigned, so it drops the previous
                // list before binding the fresh one.
                tbl_SahajSugam_3A.ItemsSource = null;
                // The 3A grid is the first one bound in the method, and 3B, 3C and 3D follow right
                // after it. All four are bound before any row of table 4 is built.
                tbl_SahajSugam_3A.ItemsSource = l_lstSalesInvoiceNormalForm3B;

                tbl_SahajSugam_3B.ItemsSource = null;
                // The 3B grid gets the reverse-charge row and its sub-total.
                tbl_SahajSugam_3B.ItemsSource = l_lstPurchaseInvoiceNomalForm3H;

                tbl_SahajSugam_3C.ItemsSource = null;
                // The 3C grid gets the three advance rows and sub-total C.
                tbl_SahajSugam_3C.ItemsSource = l_lstPaymentVouchersNormalForm3C;

                tbl_SahajSugam_3D.ItemsSource = null;
                // The 3D grid shows only the grand total, computed from the lists just bound
                // above.
                tbl_SahajSugam_3D.ItemsSource = l_lstSalesInvoiceNormalFormFooter;

                #endregion Table 3

                #region Table 4

                DGVGSTNormalForm l_rowi = new DGVGSTNormalForm();

                DGVGSTNormalForm l_roww_1 = new DGVGSTNormalForm();

                DGVGSTNormalForm l_rowx = new DGVGSTNormalForm();

                DGVGSTNormalForm l_rowy_1 = new DGVGSTNormalForm();

                DGVGSTNormalForm l_rowz = new DGVGSTNormalForm();

                // Holds the rows bound to tbl_SahajSugam_4A: rows 1 to 6 and sub-total A as SNO
                // "7". Sub-total A is found later by its Description text.
                List<DGVGSTNormalForm> l_lstPurchaseInvoiceRow4 = new List<DGVGSTNormalForm>();

                // Cleared so that the grand total of table 3 does not leak into row 1 of table 4.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Rows 1 to 3 have no data source and always show zeros. Rows 1 and 2 are also
                // left out of sub-total A.
                l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                {
                    SNO = "1",
                    Description = "Credit on all documents which have been rejected in FORM GST ANX-2 (net of debit /credit notes)",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // The accumulators are already zero here, so each of rows 1 to 3 gets 0.00 in
                // every column and in InvoiceValue.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                {
                    SNO = "2",
                    Description = "Credit on all documents which have been kept pending in FORM GST ANX-2 (net of debit /credit notes)",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Row 3 is always zero, yet it is one of the rows summed into sub-total A, so it
                // adds nothing there.
                l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                {
                    SNO = "3",
                    Description = "Credit on all documents which have been accepted (including deemed accepted) in FORM GST ANX-2 (net of debit/credit notes)",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Cleared before row 4, whose fallback branch reads the accumulators directly.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "4A.4" entry fills row 4; otherwise the row is zero.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4A.4").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // InvoiceValue of the saved row is the decimal sum of its five saved parts. An
                    // empty-string part would throw here, as in every saved-value row.
                    l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // The fallback branch gives 0.00 throughout, so row 4 then adds nothing to
                    // sub-total A.
                    l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Eligible credit (after 1st July, 2017) not availed prior to introduction of this return but admissible as per Law (transition to new return system)",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // The accumulators are cleared before the reverse-charge figure is recomputed for
                // row 5.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Row 5 recomputes the same reverse-charge figure shown in table 3B row 1, using
                // identical filters. Any change to one should be made to both.
                l_dclTotTxbleAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.TaxableValue)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                    .Sum(x => Convert.ToDecimal(x.TaxableValue)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                    .Sum(x => Convert.ToDecimal(x.TaxableValue));

                // Because row 5 is added here, reverse-charge purchases appear both in table 3's
                // grand total, through sub-total B, and in table 4's sub-total A.
                l_dclTotTaxAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Centraltax)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Centraltax)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Centraltax));

                // The StateUTtax column of row 5, with the same signs: the invoice figure plus
                // CN-Purchase notes minus DN-Purchase notes.
                l_dclTotCGSTAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Statetax)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Statetax)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Statetax));

                // The integrated tax column of row 5. For example, 90 + 10 − 4 = 96.
                l_dclTotSGSTAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                        x.TypeofPurchase == "CC Non Business" ||
                                                                                                        x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Integratedtax)) +
                                   l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Integratedtax)) -
                                   l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Integratedtax));

                // The cess column of row 5. With no matching documents, each term is an empty Sum,
                // and the column reads 0.00.
                l_dclTotCESSAmt = l_lst_B2B_HSNSummaryData.Where(x => x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Cess)) +
                                    l_lstFilterDataB.Where(x => x.SectionName == "CN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Cess)) -
                                    l_lstFilterDataB.Where(x => x.SectionName == "DN-Purchase" && x.NRBusinessType == "RCM" && (x.TypeofPurchase == "Taxable Supply(T4)" ||
                                                                                                                                x.TypeofPurchase == "CC Non Business" ||
                                                                                                                                x.TypeofPurchase == "CC Exempt Supply"))
                                                                                        .Sum(x => Convert.ToDecimal(x.Cess));

                // Row 5 comes only from documents; no saved SNO code is checked for it.
                l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                {
                    SNO = "5",
                    Description = "Inward supplies attracting reverse charge (net of debit /credit notes and advances paid, if any) [table 3H of FORM GST ANX-1]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Cleared so that row 6's zero fallback does not repeat row 5's reverse-charge
                // figures.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "4A.6" entry fills row 6. No document figure is computed for it.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4A.6").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // Saved parts are shown as entered, while InvoiceValue is recomputed and
                    // formatted with F02.
                    l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                    {
                        SNO = "6",
                        Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // The fallback gives 0.00 in every column.
                    l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                    {
                        SNO = "6",
                        Description = "Upward adjustment in input tax credit due to receipt of credit notes and all other adjustments and reclaims",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // Cleared so that the sub-total assignments below start from zero.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Sub-total A counts rows 3 to 6 only. The rejected and pending credit in rows 1
                // and 2 is shown but not added.
                l_dclTotTxbleAmt = l_lstPurchaseInvoiceRow4.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6")
                                                        .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));
                // Rows are chosen by their SNO strings, so rows 1 and 2 are skipped by value, not
                // by position. Example for central tax: rows 3 to 6 with 0, 20, 45 and 5 give
                // 70.00.
                l_dclTotTaxAmt = l_lstPurchaseInvoiceRow4.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6")
                                                        .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));
                // The state/UT column of sub-total A over rows 3 to 6. Blank saved cells count as
                // 0.
                l_dclTotCGSTAmt = l_lstPurchaseInvoiceRow4.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6")
                                                        .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));
                // The integrated tax column of sub-total A over rows 3 to 6.
                l_dclTotSGSTAmt = l_lstPurchaseInvoiceRow4.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6")
                                                        .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));
                // The cess column of sub-total A over rows 3 to 6.
                l_dclTotCESSAmt = l_lstPurchaseInvoiceRow4.Where(x => x.SNO == "3" || x.SNO == "4" || x.SNO == "5" || x.SNO == "6")
                                                        .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // Sub-total A is given SNO "7". Table 4C looks it up by this Description text.
                l_lstPurchaseInvoiceRow4.Add(new DGVGSTNormalForm()
                {
                    SNO = "7",
                    Description = "Sub-total (A) [sum of 3 to 6]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the rows bound to tbl_SahajSugam_4B: four reversal rows and sub-total B.
                // Sub-total B is found later by its Description text.
                List<DGVGSTNormalForm> l_lstPurchaseInvoiceRow4_2 = new List<DGVGSTNormalForm>();

                // Cleared so that sub-total A's figures do not feed row 1's zero fallback.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Every row of table 4B comes only from saved values and is zero otherwise.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4B.1").ToList();

                // Only the first saved "4B.1" entry is read. Its figures are later subtracted from
                // sub-total A through sub-total B.
                if (l_lstRowData.Count > 0)
                {
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // Without a saved entry, row 1 shows 0.00 throughout.
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Credit on documents which have been accepted in previous returns but rejected in the current tax period (net of debit / credit notes)",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // Cleared before row 2. The accumulators are still zero here, but every row of
                // this table resets them in the same way.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "4B.2" entry fills row 2, which covers credit not eligible out of table
                // 4A.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4B.2").ToList();

                // A saved entry whose parts are all null shows blank cells, and those cells add 0
                // to sub-total B.
                if (l_lstRowData.Count > 0)
                {
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // The fallback branch gives zeros in every column.
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Supplies not eligible for credit [out of net credit available in table 4A above]",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "4B.3" entry fills row 3, the reversal row.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4B.3").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // Saved CGST, SGST and IGST map to the central, state/UT and integrated
                    // columns, as in every other saved-value row.
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // Without a saved entry, row 3 is zero.
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "Reversal of input tax credit as per the law (Rule 37, 39, 42 & 43)",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "4B.4" entry fills row 4, the other-reversals row.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4B.4").ToList();

                if (l_lstRowData.Count > 0)
                {
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // The fallback gives zeros throughout.
                    l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Other reversals including downward adjustment of ITC on account of transition from composition levy to normal levy, if any",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // Cleared before sub-total B is summed.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // The reversal sub-total is summed over rows 1 to 4 before row 5 is added.
                l_dclTotTxbleAmt = l_lstPurchaseInvoiceRow4_2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));
                // Example for central tax: reversals of 10, 0, 25 and 5 give 40.00 in sub-total B.
                l_dclTotTaxAmt = l_lstPurchaseInvoiceRow4_2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));
                // The state/UT column of sub-total B over all four reversal rows.
                l_dclTotCGSTAmt = l_lstPurchaseInvoiceRow4_2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));
                // The integrated tax column of sub-total B. Blank saved cells are read as "0".
                l_dclTotSGSTAmt = l_lstPurchaseInvoiceRow4_2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));
                // The cess column of sub-total B.
                l_dclTotCESSAmt = l_lstPurchaseInvoiceRow4_2.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // Sub-total B gets SNO "5". Table 4C finds it by its Description text.
                l_lstPurchaseInvoiceRow4_2.Add(new DGVGSTNormalForm()
                {
                    SNO = "5",
                    Description = "Sub-total (B) [sum of 1 to 4]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the single row bound to tbl_SahajSugam_4C: credit available after
                // reversals.
                List<DGVGSTNormalForm> l_lstPurchaseRow4Cal = new List<DGVGSTNormalForm>();

                // Cleared so that sub-total B's figures are not reused by mistake.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // ITC available = sub-total A − sub-total B, matched by Description text. Those
                // texts must stay equal to the ones set at lines 784 and 946. For example, 1000 −
                // 200 = 800.
                l_dclTotTxbleAmt = l_lstPurchaseInvoiceRow4.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue)) -
                                   l_lstPurchaseInvoiceRow4_2.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));

                // If sub-total B exceeds sub-total A, the column goes negative. Nothing clamps the
                // result at zero.
                l_dclTotTaxAmt = l_lstPurchaseInvoiceRow4.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)) -
                                   l_lstPurchaseInvoiceRow4_2.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));

                // The state/UT column of A − B. For example, 70 − 40 = 30.
                l_dclTotCGSTAmt = l_lstPurchaseInvoiceRow4.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)) -
                                   l_lstPurchaseInvoiceRow4_2.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));

                // The integrated tax column of A − B.
                l_dclTotSGSTAmt = l_lstPurchaseInvoiceRow4.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)) -
                                   l_lstPurchaseInvoiceRow4_2.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));

                // The cess column of A − B.
                l_dclTotCESSAmt = l_lstPurchaseInvoiceRow4.Where(x => x.Description == "Sub-total (A) [sum of 3 to 6]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess)) -
                                   l_lstPurchaseInvoiceRow4_2.Where(x => x.Description == "Sub-total (B) [sum of 1 to 4]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // SNO is left empty. The Description text is what the Net ITC footer matches
                // later.
                l_lstPurchaseRow4Cal.Add(new DGVGSTNormalForm()
                {
                    SNO = "",
                    Description = "ITC available (net of reversals) (A- B)",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the rows bound to tbl_SahajSugam_4D: first month, second month and
                // sub-total D.
                List<DGVGSTNormalForm> l_lstPurchaseRow4Cal_1 = new List<DGVGSTNormalForm>();

                // Cleared so that the fallback of the first-month row shows zeros.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // The first- and second-month rows come only from saved values.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4D.1").ToList();

                // Only the first saved "4D.1" entry is used.
                if (l_lstRowData.Count > 0)
                {
                    l_lstPurchaseRow4Cal_1.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "First month",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // Without a saved entry, the first-month row is zero.
                    l_lstPurchaseRow4Cal_1.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "First month",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // Cleared before the second-month row.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // A saved "4D.2" entry fills the second-month row; there is no computed source for
                // it.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "4D.2").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // InvoiceValue is recomputed from the saved parts; the parts are shown as
                    // saved.
                    l_lstPurchaseRow4Cal_1.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Second month",
                        InvoiceValue = (Convert.ToDecimal(l_lstRowData[0].TaxableValue) + Convert.ToDecimal(l_lstRowData[0].CGST) +
                                        Convert.ToDecimal(l_lstRowData[0].SGST) + Convert.ToDecimal(l_lstRowData[0].IGST) +
                                        Convert.ToDecimal(l_lstRowData[0].Cess)).ToString("F02"),
                        TaxableValue = Convert.ToString(l_lstRowData[0].TaxableValue),
                        Centraltax = Convert.ToString(l_lstRowData[0].CGST),
                        StateUTtax = Convert.ToString(l_lstRowData[0].SGST),
                        Integratedtax = Convert.ToString(l_lstRowData[0].IGST),
                        Cess = Convert.ToString(l_lstRowData[0].Cess)
                    });
                }
                else
                {
                    // The fallback gives 0.00 throughout.
                    l_lstPurchaseRow4Cal_1.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Second month",
                        InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                        TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                        Centraltax = l_dclTotTaxAmt.ToString("F02"),
                        StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                        Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                        Cess = l_dclTotCESSAmt.ToString("F02")
                    });
                }

                // Cleared before sub-total D is summed.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Summed over both month rows before sub-total D is added, so the sub-total does
                // not count itself. For example, 100 and 200 in taxable value give 300.00.
                l_dclTotTxbleAmt = l_lstPurchaseRow4Cal_1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));
                // The central tax column of sub-total D.
                l_dclTotTaxAmt = l_lstPurchaseRow4Cal_1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));
                // The state/UT column of sub-total D.
                l_dclTotCGSTAmt = l_lstPurchaseRow4Cal_1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));
                // The integrated tax column of sub-total D.
                l_dclTotSGSTAmt = l_lstPurchaseRow4Cal_1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));
                // The cess column of sub-total D.
                l_dclTotCESSAmt = l_lstPurchaseRow4Cal_1.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // Sub-total D has an empty SNO. The footer finds it by its Description text.
                l_lstPurchaseRow4Cal_1.Add(new DGVGSTNormalForm()
                {
                    SNO = "",
                    Description = "Sub-total (D) [sum of 1& 2]",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Holds the single Net ITC row bound to tbl_SahajSugam_4E.
                List<DGVGSTNormalForm> l_lstPurchaseInvoiceRow4_Footer = new List<DGVGSTNormalForm>();

                // Cleared so that sub-total D's figures are not reused.
                l_dclTotTxbleAmt = 0.00M; l_dclTotTaxAmt = 0.00M; l_dclTotCGSTAmt = 0.00M; l_dclTotSGSTAmt = 0.00M; l_dclTotCESSAmt = 0.00M;

                // Net ITC = C − D. For example, 800 available minus 300 deducted gives 500. The
                // result may be negative.
                l_dclTotTxbleAmt = l_lstPurchaseRow4Cal.Where(x => x.Description == "ITC available (net of reversals) (A- B)")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue)) -
                                   l_lstPurchaseRow4Cal_1.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue));

                // The central tax column of C − D. For example, 30 − 12 = 18.
                l_dclTotTaxAmt = l_lstPurchaseRow4Cal.Where(x => x.Description == "ITC available (net of reversals) (A- B)")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)) -
                                   l_lstPurchaseRow4Cal_1.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax));

                // The state/UT column of C − D. A negative result is kept as it is.
                l_dclTotCGSTAmt = l_lstPurchaseRow4Cal.Where(x => x.Description == "ITC available (net of reversals) (A- B)")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)) -
                                   l_lstPurchaseRow4Cal_1.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax));

                // The integrated tax column of C − D.
                l_dclTotSGSTAmt = l_lstPurchaseRow4Cal.Where(x => x.Description == "ITC available (net of reversals) (A- B)")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)) -
                                   l_lstPurchaseRow4Cal_1.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax));

                // The cess column of C − D.
                l_dclTotCESSAmt = l_lstPurchaseRow4Cal.Where(x => x.Description == "ITC available (net of reversals) (A- B)")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess)) -
                                   l_lstPurchaseRow4Cal_1.Where(x => x.Description == "Sub-total (D) [sum of 1& 2]")
                                                                .Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess));

                // The Net ITC row also has an empty SNO, and its InvoiceValue is the sum of its
                // five columns.
                l_lstPurchaseInvoiceRow4_Footer.Add(new DGVGSTNormalForm()
                {
                    SNO = "",
                    Description = "Net ITC available (C-D)",
                    InvoiceValue = (l_dclTotTxbleAmt + l_dclTotTaxAmt + l_dclTotCGSTAmt + l_dclTotSGSTAmt + l_dclTotCESSAmt).ToString("F02"),
                    TaxableValue = l_dclTotTxbleAmt.ToString("F02"),
                    Centraltax = l_dclTotTaxAmt.ToString("F02"),
                    StateUTtax = l_dclTotCGSTAmt.ToString("F02"),
                    Integratedtax = l_dclTotSGSTAmt.ToString("F02"),
                    Cess = l_dclTotCESSAmt.ToString("F02")
                });

                // Table 4's five grids are bound in one block after its last row is built. An
                // exception while building any table 4 row therefore leaves all five of them
                // unchanged, while the 3A to 3D grids already show new data.
                tbl_SahajSugam_4A.ItemsSource = null;
                tbl_SahajSugam_4A.ItemsSource = l_lstPurchaseInvoiceRow4;

                tbl_SahajSugam_4B.ItemsSource = null;
                // The 4B grid gets the reversal rows and sub-total B.
                tbl_SahajSugam_4B.ItemsSource = l_lstPurchaseInvoiceRow4_2;

                tbl_SahajSugam_4C.ItemsSource = null;
                // The 4C grid gets the single A − B row.
                tbl_SahajSugam_4C.ItemsSource = l_lstPurchaseRow4Cal;

                tbl_SahajSugam_4D.ItemsSource = null;
                // The 4D grid gets the month rows and sub-total D.
                tbl_SahajSugam_4D.ItemsSource = l_lstPurchaseRow4Cal_1;

                tbl_SahajSugam_4E.ItemsSource = null;
                // The 4E grid gets only the Net ITC row.
                tbl_SahajSugam_4E.ItemsSource = l_lstPurchaseInvoiceRow4_Footer;

                #endregion Table 4

                #region table 5

                // A newly created row object whose property values stand in for table 5 rows that
                // have no saved entry. Nothing assigns to it before it is read.
                DGVGSTNormalForm l_rowz_1 = new DGVGSTNormalForm();

                // Holds the TDS, TCS and Total rows bound to tbl_SahajSugam_5.
                List<DGVGSTNormalForm> tax_settlement_bind = new List<DGVGSTNormalForm>();

                // Table 5 copies saved strings unformatted, while the total row below is formatted
                // with two decimals.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "5.1").ToList();

                // The strings of a saved "5.1" entry are copied without Convert.ToDecimal, so an
                // empty field here does not throw; it counts as 0 in the total.
                if (l_lstRowData.Count > 0)
                {
                    // Saved CGST, SGST and IGST map to the central, state/UT and integrated
                    // columns, and the taxable value is copied directly.
                    tax_settlement_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        TypeofTax = "TDS",
                        TaxableValue = l_lstRowData[0].TaxableValue,
                        Centraltax = l_lstRowData[0].CGST,
                        StateUTtax = l_lstRowData[0].SGST,
                        Integratedtax = l_lstRowData[0].IGST
                    });
                }
                else
                {
                    // Without a saved row, values come from a freshly created object, so they are
                    // whatever that type defaults to. The total treats a null or empty cell as 0.
                    tax_settlement_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        TypeofTax = "TDS",
                        TaxableValue = Convert.ToString(l_rowz_1.TaxableValue),
                        Centraltax = Convert.ToString(l_rowz_1.Centraltax),
                        StateUTtax = Convert.ToString(l_rowz_1.SGST),
                        Integratedtax = Convert.ToString(l_rowz_1.Integratedtax)
                    });
                }

                // A saved "5.2" entry fills the TCS row in the same way as the TDS row above.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "5.2").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // The TCS row's cells are copied as saved, unformatted.
                    tax_settlement_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        TypeofTax = "TCS",
                        TaxableValue = l_lstRowData[0].TaxableValue,
                        Centraltax = l_lstRowData[0].CGST,
                        StateUTtax = l_lstRowData[0].SGST,
                        Integratedtax = l_lstRowData[0].IGST
                    });
                }
                else
                {
                    // Without a saved entry, the TCS row takes its cells from the blank row,
                    // exactly like the TDS fallback.
                    tax_settlement_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        TypeofTax = "TCS",
                        TaxableValue = Convert.ToString(l_rowz_1.TaxableValue),
                        Centraltax = Convert.ToString(l_rowz_1.Centraltax),
                        StateUTtax = Convert.ToString(l_rowz_1.SGST),
                        Integratedtax = Convert.ToString(l_rowz_1.Integratedtax)
                    });
                }

                // The total is summed over the TDS and TCS rows before it is added. Table 5 has no
                // Cess column.
                tax_settlement_bind.Add(new DGVGSTNormalForm()
                {
                    SNO = "3",
                    TypeofTax = "Total",
                    TaxableValue = tax_settlement_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxableValue) ? "0" : x.TaxableValue)).ToString("F02"),
                    Centraltax = tax_settlement_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)).ToString("F02"),
                    StateUTtax = tax_settlement_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)).ToString("F02"),
                    Integratedtax = tax_settlement_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)).ToString("F02")
                });

                tbl_SahajSugam_5.ItemsSource = null;
                // Table 5 is bound right after its three rows are built, before table 6 begins.
                tbl_SahajSugam_5.ItemsSource = tax_settlement_bind;

                #endregion table 5

                #region table 6

                // A newly created row object whose interest and late-fee values stand in for table
                // 6 rows that have no saved entry.
                DGVGSTNormalForm l_rowa = new DGVGSTNormalForm();

                // Holds interest rows 1 to 4 and the Total row bound to tbl_SahajSugam_6.
                List<DGVGSTNormalForm> tax_payable_bind = new List<DGVGSTNormalForm>();

                // Only the first saved "6.1" entry is read.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "6.1").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // Only row 1 takes late fees from saved data. Rows 2 to 4 always take late
                    // fees from the blank row.
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                        InterestCGST = l_lstRowData[0].InterestCGST,
                        InterestSGST = l_lstRowData[0].InterestSGST,
                        InterestIGST = l_lstRowData[0].InterestIGST,
                        InterestCess = l_lstRowData[0].InterestCess,
                        LateFeeCGST = l_lstRowData[0].LateFeeCGST,
                        LateFeeSGST = l_lstRowData[0].LateFeeSGST
                    });

                }
                else
                {
                    // Without a saved "6.1" entry, every interest and late-fee cell of row 1 takes
                    // the blank row's value.
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Interest and late fee due to late filing of return (including late reporting of liability of previous tax periods, rejection of accepted documents by the recipient) (to be computed by the system)",
                        InterestCGST = Convert.ToString(l_rowa.InterestCGST),
                        InterestSGST = Convert.ToString(l_rowa.InterestSGST),
                        InterestIGST = Convert.ToString(l_rowa.InterestIGST),
                        InterestCess = Convert.ToString(l_rowa.InterestCess),
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }

                // A saved "6.2" entry supplies row 2's four interest cells.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "6.2").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // The saved interest strings are copied without parsing, so an empty interest
                    // field shows blank and adds 0 to the total.
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                        InterestCGST = l_lstRowData[0].InterestCGST,
                        InterestSGST = l_lstRowData[0].InterestSGST,
                        InterestIGST = l_lstRowData[0].InterestIGST,
                        InterestCess = l_lstRowData[0].InterestCess,
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }
                else
                {
                    // The fallback takes all six cells from the blank row.
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Interest on account of reversal of input tax credit (to be calculated by the taxpayer)",
                        InterestCGST = Convert.ToString(l_rowa.InterestCGST),
                        InterestSGST = Convert.ToString(l_rowa.InterestSGST),
                        InterestIGST = Convert.ToString(l_rowa.InterestIGST),
                        InterestCess = Convert.ToString(l_rowa.InterestCess),
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }

                // A saved "6.3" entry supplies row 3's interest cells.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "6.3").ToList();

                if (l_lstRowData.Count > 0)
                {
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "Interest on account of late reporting of supplies attracting reverse charge (to be calculated by the taxpayer)",
                        InterestCGST = l_lstRowData[0].InterestCGST,
                        InterestSGST = l_lstRowData[0].InterestSGST,
                        InterestIGST = l_lstRowData[0].InterestIGST,
                        InterestCess = l_lstRowData[0].InterestCess,
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }
                else
                {
                    // Without a saved entry, row 3 takes its cells from the blank row.
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "Interest on account of late reporting of supplies attracting reverse charge (to be calculated by the taxpayer)",
                        InterestCGST = Convert.ToString(l_rowa.InterestCGST),
                        InterestSGST = Convert.ToString(l_rowa.InterestSGST),
                        InterestIGST = Convert.ToString(l_rowa.InterestIGST),
                        InterestCess = Convert.ToString(l_rowa.InterestCess),
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }

                // A saved "6.4" entry supplies row 4's interest cells.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "6.4").ToList();

                if (l_lstRowData.Count > 0)
                {
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                        InterestCGST = l_lstRowData[0].InterestCGST,
                        InterestSGST = l_lstRowData[0].InterestSGST,
                        InterestIGST = l_lstRowData[0].InterestIGST,
                        InterestCess = l_lstRowData[0].InterestCess,
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }
                else
                {
                    // Without a saved entry, row 4 takes its cells from the blank row.
                    tax_payable_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Other interest liability (to be specified) (to be calculated by the taxpayer)",
                        InterestCGST = Convert.ToString(l_rowa.InterestCGST),
                        InterestSGST = Convert.ToString(l_rowa.InterestSGST),
                        InterestIGST = Convert.ToString(l_rowa.InterestIGST),
                        InterestCess = Convert.ToString(l_rowa.InterestCess),
                        LateFeeCGST = Convert.ToString(l_rowa.LateFeeCGST),
                        LateFeeSGST = Convert.ToString(l_rowa.LateFeeSGST)
                    });
                }

                // Each column total adds rows 1 to 4, treating a blank cell as 0.
                tax_payable_bind.Add(new DGVGSTNormalForm()
                {
                    SNO = "5",
                    Description = "Total",
                    InterestCGST = tax_payable_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.InterestCGST) ? "0" : x.InterestCGST)).ToString("F02"),
                    InterestSGST = tax_payable_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.InterestSGST) ? "0" : x.InterestSGST)).ToString("F02"),
                    InterestIGST = tax_payable_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.InterestIGST) ? "0" : x.InterestIGST)).ToString("F02"),
                    InterestCess = tax_payable_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.InterestCess) ? "0" : x.InterestCess)).ToString("F02"),
                    LateFeeCGST = tax_payable_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.LateFeeCGST) ? "0" : x.LateFeeCGST)).ToString("F02"),
                    LateFeeSGST = tax_payable_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.LateFeeSGST) ? "0" : x.LateFeeSGST)).ToString("F02")
                });

                tbl_SahajSugam_6.ItemsSource = null;
                // Table 6 is bound before table 7 is built.
                tbl_SahajSugam_6.ItemsSource = tax_payable_bind;

                #endregion table 6

                #region table 7

                // A newly created row object. Its payable and tax columns are used by every table
                // 7 row, whether or not that row has a saved entry.
                DGVGSTNormalForm l_rowb = new DGVGSTNormalForm();

                // Holds the integrated, central, state/UT and cess rows and the Total row bound to
                // tbl_SahajSugam_7.
                List<DGVGSTNormalForm> table7_bind = new List<DGVGSTNormalForm>();

                // Only the first saved "7.1" entry is read.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "7.1").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // Payable and tax columns always come from the blank row. Only the
                    // already-paid, negative-adjustment, cess, interest and late fee columns use
                    // saved data.
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Integrated tax",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = l_lstRowData[0].TaxAlreadyPaidRC,
                        TaxAlreadyPaidOtherRC = l_lstRowData[0].TaxAlreadyPaidOtherRC,
                        AdjNegtiveRC = l_lstRowData[0].AdjNegtiveRC,
                        AdjNegtiveOtherRC = l_lstRowData[0].AdjNegtiveOtherRC,
                        Centraltax = Convert.ToString(l_rowb.Centraltax),
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = l_lstRowData[0].TaxCess,
                        Interest = l_lstRowData[0].Interest,
                        LateFee = l_lstRowData[0].LateFee
                    });
                }
                else
                {
                    // Without a saved "7.1" entry, the already-paid columns are set to empty
                    // strings, which the total treats as 0. The other columns take the blank row's
                    // values.
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Integrated tax",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = "",
                        TaxAlreadyPaidOtherRC = "",
                        AdjNegtiveRC = Convert.ToString(l_rowb.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(l_rowb.AdjNegtiveOtherRC),
                        Centraltax = Convert.ToString(l_rowb.Centraltax),
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = Convert.ToString(l_rowb.TaxCess),
                        Interest = Convert.ToString(l_rowb.Interest),
                        LateFee = Convert.ToString(l_rowb.LateFee)
                    });
                }

                // A saved "7.2" entry fills the central tax row's paid, adjustment, cess, interest
                // and late-fee columns.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "7.2").ToList();

                if (l_lstRowData.Count > 0)
                {
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Central tax",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = l_lstRowData[0].TaxAlreadyPaidRC,
                        TaxAlreadyPaidOtherRC = l_lstRowData[0].TaxAlreadyPaidOtherRC,
                        AdjNegtiveRC = l_lstRowData[0].AdjNegtiveRC,
                        AdjNegtiveOtherRC = l_lstRowData[0].AdjNegtiveOtherRC,
                        Centraltax = Convert.ToString(l_rowb.Centraltax),
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = l_lstRowData[0].TaxCess,
                        Interest = l_lstRowData[0].Interest,
                        LateFee = l_lstRowData[0].LateFee
                    });
                }
                else
                {
                    // In the fallback for the central tax row, StateUTtax is set to an empty
                    // string instead of the blank row's value.
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Central tax",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = "",
                        TaxAlreadyPaidOtherRC = "",
                        AdjNegtiveRC = Convert.ToString(l_rowb.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(l_rowb.AdjNegtiveOtherRC),
                        Centraltax = Convert.ToString(l_rowb.Centraltax),
                        StateUTtax = "",
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = Convert.ToString(l_rowb.TaxCess),
                        Interest = Convert.ToString(l_rowb.Interest),
                        LateFee = Convert.ToString(l_rowb.LateFee)
                    });
                }

                // A saved "7.3" entry fills the state/UT row in the same way.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "7.3").ToList();

                if (l_lstRowData.Count > 0)
                {
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "State/UT tax",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = l_lstRowData[0].TaxAlreadyPaidRC,
                        TaxAlreadyPaidOtherRC = l_lstRowData[0].TaxAlreadyPaidOtherRC,
                        AdjNegtiveRC = l_lstRowData[0].AdjNegtiveRC,
                        AdjNegtiveOtherRC = l_lstRowData[0].AdjNegtiveOtherRC,
                        Centraltax = Convert.ToString(l_rowb.Centraltax),
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = l_lstRowData[0].TaxCess,
                        Interest = l_lstRowData[0].Interest,
                        LateFee = l_lstRowData[0].LateFee
                    });
                }
                else
                {
                    // In the state/UT fallback, Centraltax is the cell set to an empty string.
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "State/UT tax",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = "",
                        TaxAlreadyPaidOtherRC = "",
                        AdjNegtiveRC = Convert.ToString(l_rowb.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(l_rowb.AdjNegtiveOtherRC),
                        Centraltax = "",
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = Convert.ToString(l_rowb.TaxCess),
                        Interest = Convert.ToString(l_rowb.Interest),
                        LateFee = Convert.ToString(l_rowb.LateFee)
                    });
                }

                // A saved "7.4" entry fills the cess row in the same way.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "7.4").ToList();

                if (l_lstRowData.Count > 0)
                {
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Cess",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = l_lstRowData[0].TaxAlreadyPaidRC,
                        TaxAlreadyPaidOtherRC = l_lstRowData[0].TaxAlreadyPaidOtherRC,
                        AdjNegtiveRC = l_lstRowData[0].AdjNegtiveRC,
                        AdjNegtiveOtherRC = l_lstRowData[0].AdjNegtiveOtherRC,
                        Centraltax = Convert.ToString(l_rowb.Centraltax),
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = l_lstRowData[0].TaxCess,
                        Interest = l_lstRowData[0].Interest,
                        LateFee = l_lstRowData[0].LateFee
                    });
                }
                else
                {
                    // In the cess fallback, Centraltax is set to an empty string, as in the
                    // state/UT fallback.
                    table7_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Cess",
                        TaxPayableRC = Convert.ToString(l_rowb.TaxPayableRC),
                        TaxPayableOtherRC = Convert.ToString(l_rowb.TaxPayableOtherRC),
                        TaxAlreadyPaidRC = "",
                        TaxAlreadyPaidOtherRC = "",
                        AdjNegtiveRC = Convert.ToString(l_rowb.AdjNegtiveRC),
                        AdjNegtiveOtherRC = Convert.ToString(l_rowb.AdjNegtiveOtherRC),
                        Centraltax = "",
                        StateUTtax = Convert.ToString(l_rowb.StateUTtax),
                        Integratedtax = Convert.ToString(l_rowb.Integratedtax),
                        Cess = "",
                        TaxCess = Convert.ToString(l_rowb.TaxCess),
                        Interest = Convert.ToString(l_rowb.Interest),
                        LateFee = Convert.ToString(l_rowb.LateFee)
                    });
                }

                // Cess is set to "" on every row, so its total is always 0.00.
                table7_bind.Add(new DGVGSTNormalForm()
                {
                    SNO = "5",
                    Description = "Total",
                    TaxPayableRC = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxPayableRC) ? "0" : x.TaxPayableRC)).ToString("F02"),
                    TaxPayableOtherRC = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxPayableOtherRC) ? "0" : x.TaxPayableOtherRC)).ToString("F02"),
                    TaxAlreadyPaidRC = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxAlreadyPaidRC) ? "0" : x.TaxAlreadyPaidRC)).ToString("F02"),
                    TaxAlreadyPaidOtherRC = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxAlreadyPaidOtherRC) ? "0" : x.TaxAlreadyPaidOtherRC)).ToString("F02"),
                    AdjNegtiveRC = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.AdjNegtiveRC) ? "0" : x.AdjNegtiveRC)).ToString("F02"),
                    AdjNegtiveOtherRC = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.AdjNegtiveOtherRC) ? "0" : x.AdjNegtiveOtherRC)).ToString("F02"),
                    Centraltax = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Centraltax) ? "0" : x.Centraltax)).ToString("F02"),
                    StateUTtax = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.StateUTtax) ? "0" : x.StateUTtax)).ToString("F02"),
                    Integratedtax = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Integratedtax) ? "0" : x.Integratedtax)).ToString("F02"),
                    Cess = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Cess) ? "0" : x.Cess)).ToString("F02"),
                    TaxCess = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.TaxCess) ? "0" : x.TaxCess)).ToString("F02"),
                    Interest = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Interest) ? "0" : x.Interest)).ToString("F02"),
                    LateFee = table7_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.LateFee) ? "0" : x.LateFee)).ToString("F02"),
                });

                tbl_SahajSugam_7.ItemsSource = null;
                // Table 7 is bound before table 8 is built.
                tbl_SahajSugam_7.ItemsSource = table7_bind;

                #endregion table 7

                #region table 8
                // A newly created row object whose values stand in for table 8 rows that have no
                // saved entry, including the Total cell.
                DGVGSTNormalForm rowg = new DGVGSTNormalForm();

                // Holds the four tax-head rows and a Total row bound to tbl_SahajSugam_8.
                List<DGVGSTNormalForm> table8_bind = new List<DGVGSTNormalForm>();

                // Only the first saved "8.1" entry is read.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "8.1").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // For a saved entry, Total is the decimal sum of Tax, Interest, Penalty, Fee
                    // and Other, for example 100 + 12 + 0 + 50 + 0 = 162.00. Any of these five
                    // saved as an empty string makes Convert.ToDecimal throw, and the load returns
                    // false.
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Integrated tax",
                        Tax = l_lstRowData[0].Tax,
                        Interest = l_lstRowData[0].Interest,
                        Penalty = l_lstRowData[0].Penalty,
                        Fee = l_lstRowData[0].Fee,
                        Other = l_lstRowData[0].Other,
                        Total = (Convert.ToDecimal(l_lstRowData[0].Tax) + Convert.ToDecimal(l_lstRowData[0].Interest) +
                                Convert.ToDecimal(l_lstRowData[0].Penalty) + Convert.ToDecimal(l_lstRowData[0].Fee) +
                                Convert.ToDecimal(l_lstRowData[0].Other)).ToString("F02")
                    });
                }
                else
                {
                    // Without a saved entry, every cell, including Total, comes from the blank
                    // row.
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "1",
                        Description = "Integrated tax",
                        Tax = Convert.ToString(rowg.Tax),
                        Interest = Convert.ToString(rowg.Interest),
                        Penalty = Convert.ToString(rowg.Penalty),
                        Fee = Convert.ToString(rowg.Fee),
                        Other = Convert.ToString(rowg.Other),
                        Total = Convert.ToString(rowg.Total)
                    });
                }

                // A saved "8.2" entry fills the central tax row.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "8.2").ToList();

                if (l_lstRowData.Count > 0)
                {
                    // Total is recomputed from the five saved parts and formatted with F02. The
                    // parts keep their saved text.
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Central tax",
                        Tax = l_lstRowData[0].Tax,
                        Interest = l_lstRowData[0].Interest,
                        Penalty = l_lstRowData[0].Penalty,
                        Fee = l_lstRowData[0].Fee,
                        Other = l_lstRowData[0].Other,
                        Total = (Convert.ToDecimal(l_lstRowData[0].Tax) + Convert.ToDecimal(l_lstRowData[0].Interest) +
                                Convert.ToDecimal(l_lstRowData[0].Penalty) + Convert.ToDecimal(l_lstRowData[0].Fee) +
                                Convert.ToDecimal(l_lstRowData[0].Other)).ToString("F02")
                    });
                }
                else
                {
                    // The fallback takes all cells from the blank row.
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "2",
                        Description = "Central tax",
                        Tax = Convert.ToString(rowg.Tax),
                        Interest = Convert.ToString(rowg.Interest),
                        Penalty = Convert.ToString(rowg.Penalty),
                        Fee = Convert.ToString(rowg.Fee),
                        Other = Convert.ToString(rowg.Other),
                        Total = Convert.ToString(rowg.Total)
                    });
                }

                // A saved "8.3" entry fills the state/UT row.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "8.3").ToList();

                if (l_lstRowData.Count > 0)
                {
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "State/UT tax",
                        Tax = l_lstRowData[0].Tax,
                        Interest = l_lstRowData[0].Interest,
                        Penalty = l_lstRowData[0].Penalty,
                        Fee = l_lstRowData[0].Fee,
                        Other = l_lstRowData[0].Other,
                        Total = (Convert.ToDecimal(l_lstRowData[0].Tax) + Convert.ToDecimal(l_lstRowData[0].Interest) +
                                Convert.ToDecimal(l_lstRowData[0].Penalty) + Convert.ToDecimal(l_lstRowData[0].Fee) +
                                Convert.ToDecimal(l_lstRowData[0].Other)).ToString("F02")
                    });
                }
                else
                {
                    // The fallback takes all cells from the blank row.
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "3",
                        Description = "State/UT tax",
                        Tax = Convert.ToString(rowg.Tax),
                        Interest = Convert.ToString(rowg.Interest),
                        Penalty = Convert.ToString(rowg.Penalty),
                        Fee = Convert.ToString(rowg.Fee),
                        Other = Convert.ToString(rowg.Other),
                        Total = Convert.ToString(rowg.Total)
                    });
                }

                // A saved "8.4" entry fills the cess row.
                l_lstRowData = l_lstTableData.Where(x => x.SNO == "8.4").ToList();

                if (l_lstRowData.Count > 0)
                {
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Cess",
                        Tax = l_lstRowData[0].Tax,
                        Interest = l_lstRowData[0].Interest,
                        Penalty = l_lstRowData[0].Penalty,
                        Fee = l_lstRowData[0].Fee,
                        Other = l_lstRowData[0].Other,
                        Total = (Convert.ToDecimal(l_lstRowData[0].Tax) + Convert.ToDecimal(l_lstRowData[0].Interest) +
                                Convert.ToDecimal(l_lstRowData[0].Penalty) + Convert.ToDecimal(l_lstRowData[0].Fee) +
                                Convert.ToDecimal(l_lstRowData[0].Other)).ToString("F02")
                    });
                }
                else
                {
                    // The fallback takes all cells from the blank row.
                    table8_bind.Add(new DGVGSTNormalForm()
                    {
                        SNO = "4",
                        Description = "Cess",
                        Tax = Convert.ToString(rowg.Tax),
                        Interest = Convert.ToString(rowg.Interest),
                        Penalty = Convert.ToString(rowg.Penalty),
                        Fee = Convert.ToString(rowg.Fee),
                        Other = Convert.ToString(rowg.Other),
                        Total = Convert.ToString(rowg.Total)
                    });
                }

                // The Total column is not filled on this total row.
                table8_bind.Add(new DGVGSTNormalForm()
                {
                    SNO = "5",
                    Description = "Total",
                    Tax = table8_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Tax) ? "0" : x.Tax)).ToString("F02"),
                    Interest = table8_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Interest) ? "0" : x.Interest)).ToString("F02"),
                    Penalty = table8_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Penalty) ? "0" : x.Penalty)).ToString("F02"),
                    Fee = table8_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Fee) ? "0" : x.Fee)).ToString("F02"),
                    Other = table8_bind.Sum(x => Convert.ToDecimal(string.IsNullOrEmpty(x.Other) ? "0" : x.Other)).ToString("F02")
                });

                tbl_SahajSugam_8.ItemsSource = null;
                // Table 8 is the last grid bound, so once this assignment runs, every grid of
                // tables 3 to 8 shows this load's data.
                tbl_SahajSugam_8.ItemsSource = table8_bind;

                #endregion table 8
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a failed load. Grids already bound keep
                // the new data.
                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + "LoadSahajData  :" + ex.Message);
                // The catch writes only ex.Message through SetLog, not the UI log file used for
                // the saved-value failure, and it shows no message box.
                return false;
            }
            // true is reached only after every grid of tables 3 to 8 has been bound without an
            // exception.
            return true;
        }
    }
}
