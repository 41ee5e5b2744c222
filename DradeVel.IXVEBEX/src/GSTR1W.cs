/*
 * Builds the GSTR-1 summary: one row per business category with net invoice value, taxable value,
 * CGST, SGST, IGST and cess. Rows come from the class-level detail list lstGSTR1DtlSum, and only
 * when chkunsyndata is true. The detail rows are first collapsed per voucher. B2CS, CDNR, CDNUR
 * and EXEMPT rows are then each netted into one figure, with debit notes added and credit notes
 * (or EXEMPTCDN rows) subtracted. SEZ and DE are folded into B2B before the last grouping. The
 * method also refreshes lstSummaryforExcel with the ungrouped rows, and any exception is logged
 * and turns into an empty list.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        #region BindingGSTR1Summary
        //Binding GSTR-1 Summary
        public List<GSTR1Report> BindingGSTR1Summary(bool chkunsyndata)
        {
           
            // Result list, filled only at the very end from the final per-category totals; it
            // stays empty when no rows are gathered.
            List<GSTR1Report> lstGSTR1Summary = new List<GSTR1Report>();
            // Any exception in the grouping and netting is caught below, logged, and returned as
            // an empty list instead of being rethrown.
            try
            {
                // Working list that each stage below replaces or reshapes. If chkunsyndata is
                // false it stays empty, and the method returns an empty summary.
                List<GSTR1Report> tempSummary = new List<GSTR1Report>();
                // Detail rows are read only when the caller asks for them with this flag;
                // otherwise no data source feeds the summary.
                if (chkunsyndata)
                {
                    // An empty detail list leaves tempSummary empty, which skips all netting and
                    // yields an empty result.
                    if (lstGSTR1DtlSum.Count > 0)
                    {
                        // Changes the shared detail rows in place: a row with zero taxable value
                        // takes its invoice value instead. For example, a row with TaxableValue 0
                        // and InvValue 1180 is counted as 1180 taxable from here on, in the Excel
                        // list too.
                        lstGSTR1DtlSum.Where(x => x.TaxableValue == 0).ToList().ForEach(x => x.TaxableValue = x.InvValue);
                        // Copies the detail rows into a new list, so the grouping below does not
                        // replace the class-level list itself.
                        tempSummary = tempSummary.Concat(lstGSTR1DtlSum).ToList();
                        // Keeps the adjusted but still ungrouped rows in the class-level Excel
                        // list, before any collapsing by voucher.
                        lstSummaryforExcel = tempSummary.ToList();
                        // Collapses line-level rows into one row per voucher, keyed by business
                        // type, document, voucher type, invoice number, the voucher-level
                        // round-off, other charges and discount, and the reverse-charge value. Tax
                        // and taxable amounts are summed. Round-off, other charges and discount
                        // are carried once from the key rather than summed, so each voucher adds
                        // them a single time.
                        tempSummary = tempSummary.GroupBy(x => new { x.BusinessType, x.Document, x.VType, x.InvNo, x.RoundOff, x.OtherCharges, x.Discount, x.ReverseCharge }).Select(y => new GSTR1Report()
                        {
                            BusinessType = y.Key.BusinessType,
                            Document = y.Key.Document,
                            ReverseCharge = y.Key.ReverseCharge,

                            RoundOff = y.Key.RoundOff,
                            OtherCharges = y.Key.OtherCharges,
                            Discount = y.Key.Discount,

                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
                    }
                }
                // Every later stage works on the per-voucher rows; with none, the method returns
                // the still-empty result.
                if (tempSummary.Count() > 0)
                {

                    // Running totals shared by the B2CS, CDNR and CDNUR stages, reset before each
                    // reuse. In the B2CS stage, invoice value, round-off, other charges and
                    // discount are never set and stay zero.
                    double objCGST = 0;
                    double objSGST = 0;
                    double objIGST = 0;
                    double objCess = 0;
                    double objTaxableValue = 0;
                    double objInvValue = 0;
                    double objRoundOff = 0;
                    double objOtherCharges = 0;
                    double objDiscount = 0;
                    // B2CS rows are handled apart so that they end up as one net row instead of
                    // one row per voucher.
                    List<GSTR1Report> b2cs = tempSummary.Where(x => x.BusinessType == "B2CS").ToList();
                    if (b2cs.Count > 0)
                    {
                        // B2CS debit and credit notes are summed per place of supply and document,
                        // so that they can be added to or subtracted from the ordinary B2CS sales
                        // below.
                        List<GSTR1Report> seperateCDN = b2cs.Where(y => y.Document == "DN-Sales" || y.Document == "CN-Sales").GroupBy(x => new
                        {
                            x.PlaceofSupply,
                            x.Document
                        }).Select(y => new GSTR1Report
                        {
                            PlaceofSupply = y.Key.PlaceofSupply,
                            Document = y.Key.Document,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();

                        // The remaining B2CS rows, which are not notes, are summed per place of
                        // supply and document in the same way. Only the tax and taxable sums are
                        // kept.
                        b2cs = b2cs.Where(y => y.Document != "DN-Sales" && y.Document != "CN-Sales").GroupBy(x => new
                        {
                            x.PlaceofSupply,
                            x.Document,
                        }).Select(y => new GSTR1Report
                        {
                            PlaceofSupply = y.Key.PlaceofSupply,
                            Document = y.Key.Document,
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
                        // Drops every B2CS voucher row from the working list; the single net B2CS
                        // row added below replaces them.
                        tempSummary = tempSummary.Except(tempSummary.Where(x => x.BusinessType == "B2CS").ToList()).ToList();
                        // Net B2CS taxable value is sales plus debit notes minus credit notes. For
                        // example, sales 5000, DN-Sales 200 and CN-Sales 300 give 4900. The tax
                        // lines below follow the same rule.
                        objTaxableValue = b2cs.Sum(x => x.TaxableValue) + seperateCDN.Where(y => y.Document == "DN-Sales").Sum(x => x.TaxableValue) - seperateCDN.Where(y => y.Document == "CN-Sales").Sum(x => x.TaxableValue);
                        objIGST = b2cs.Sum(x => x.IGST) + seperateCDN.Where(y => y.Document == "DN-Sales").Sum(x => x.IGST) - seperateCDN.Where(y => y.Document == "CN-Sales").Sum(x => x.IGST);

                        objCGST = b2cs.Sum(x => x.CGST) + seperateCDN.Where(y => y.Document == "DN-Sales").Sum(x => x.CGST) - seperateCDN.Where(y => y.Document == "CN-Sales").Sum(x => x.CGST);
                        objSGST = b2cs.Sum(x => x.SGST) + seperateCDN.Where(y => y.Document == "DN-Sales").Sum(x => x.SGST) - seperateCDN.Where(y => y.Document == "CN-Sales").Sum(x => x.SGST);
                        objCess = b2cs.Sum(x => x.Cess) + seperateCDN.Where(y => y.Document == "DN-Sales").Sum(x => x.Cess) - seperateCDN.Where(y => y.Document == "CN-Sales").Sum(x => x.Cess);
                        // Adds the net B2CS row. Its invoice value, round-off, other charges and
                        // discount are the zeroed totals; invoice value is recomputed from the tax
                        // parts further down.
                        tempSummary.Add(new GSTR1Report
                        {
                            BusinessType = "B2CS",
                            InvValue = objInvValue,
                            RoundOff = objRoundOff,
                            OtherCharges = objOtherCharges,
                            Discount = objDiscount,
                            TaxableValue = objTaxableValue,
                            CGST = objCGST,
                            SGST = objSGST,
                            IGST = objIGST,
                            Cess = objCess
                        });
                    }

                    // CDNR rows are netted on their own, so credit notes lower and debit notes
                    // raise the category total.
                    List<GSTR1Report> cdnr = tempSummary.Where(x => x.BusinessType == "CDNR").ToList();
                    if (cdnr.Count > 0)
                    {
                        // Clears totals that may still hold B2CS figures from the stage above;
                        // without this the CDNR row would include them.
                        objCGST = 0;
                        objSGST = 0;
                        objIGST = 0;
                        objCess = 0;
                        objTaxableValue = 0;
                        objInvValue = 0;
                        objRoundOff = 0;
                        objOtherCharges = 0;
                        objDiscount = 0;

                        // Removes the per-voucher CDNR rows before the single netted row is
                        // appended.
                        tempSummary = tempSummary.Except(tempSummary.Where(x => x.BusinessType == "CDNR").ToList()).ToList();
                        // Sums CDNR rows per document type, so the loop below meets each document
                        // type once.
                        List<GSTR1Report> crdr = cdnr.GroupBy(x => new
                        {
                            x.Document,

                        }).Select(y => new GSTR1Report
                        {
                            Document = y.Key.Document,
                            InvValue = y.Sum(z => z.InvValue),
                            RoundOff = y.Sum(z => z.RoundOff),
                            OtherCharges = y.Sum(z => z.OtherCharges),
                            Discount = y.Sum(z => z.Discount),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
                        // Only CN-Sales and DN-Sales groups count. A group with any other document
                        // value adds nothing to the CDNR total.
                        for (int y = 0; y < crdr.Count; y++)
                        {
                            // Credit notes are subtracted. A lone credit note of 500 taxable gives
                            // a CDNR taxable total of -500.
                            if (crdr[y].Document == "CN-Sales")
                            {
                                objCGST -= crdr[y].CGST;
                                objSGST -= crdr[y].SGST;
                                objIGST -= crdr[y].IGST;
                                objCess -= crdr[y].Cess;
                                objTaxableValue -= crdr[y].TaxableValue;
                                objInvValue -= crdr[y].InvValue;
                                objRoundOff -= crdr[y].RoundOff;
                                objOtherCharges -= crdr[y].OtherCharges;
                                objDiscount -= crdr[y].Discount;
                            }
                            else if (crdr[y].Document == "DN-Sales")
                            {
                                objCGST += crdr[y].CGST;
                                objSGST += crdr[y].SGST;
                                objIGST += crdr[y].IGST;
                                objCess += crdr[y].Cess;
                                objTaxableValue += crdr[y].TaxableValue;
                                objInvValue += crdr[y].InvValue;
                                objRoundOff += crdr[y].RoundOff;
                                objOtherCharges += crdr[y].OtherCharges;
                                objDiscount += crdr[y].Discount;
                            }
                        }
                        // A single CDNR row replaces all CDNR vouchers; its figures are the
                        // debit-minus-credit net worked out above.
                        tempSummary.Add(new GSTR1Report
                        {
                            BusinessType = "CDNR",
                            InvValue = objInvValue,
                            RoundOff = objRoundOff,
                            OtherCharges = objOtherCharges,
                            Discount = objDiscount,
                            TaxableValue = objTaxableValue,
                            CGST = objCGST,
                            SGST = objSGST,
                            IGST = objIGST,
                            Cess = objCess
                        });
                    }
                    // CDNUR follows the same netting as CDNR, on its own rows.
                    List<GSTR1Report> cdnur = tempSummary.Where(x => x.BusinessType == "CDNUR").ToList();
                    if (cdnur.Count > 0)
                    {
                        
                        // Removes the per-voucher CDNUR rows first, so the group sums below come
                        // only from the copy taken into cdnur.
                        tempSummary = tempSummary.Except(tempSummary.Where(x => x.BusinessType == "CDNUR").ToList()).ToList();
                        List<GSTR1Report> crdr = cdnur.GroupBy(x => new
                        {
                            x.Document,

                        }).Select(y => new GSTR1Report
                        {
                            BusinessType = "CDNUR",
                            Document = y.Key.Document,
                            InvValue = y.Sum(z => z.InvValue),
                            RoundOff = y.Sum(z => z.RoundOff),
                            OtherCharges = y.Sum(z => z.OtherCharges),
                            Discount = y.Sum(z => z.Discount),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
                        // Clears totals that may still hold B2CS or CDNR figures from the stages
                        // above.
                        objCGST = 0;
                        objSGST = 0;
                        objIGST = 0;
                        objCess = 0;
                        objTaxableValue = 0;
                        objInvValue = 0;
                        objRoundOff = 0;
                        objOtherCharges = 0;
                        objDiscount = 0;
                        // As for CDNR, only CN-Sales and DN-Sales groups change the totals; credit
                        // notes are subtracted and debit notes added.
                        for (int y = 0; y < crdr.Count; y++)
                        {
                            if (crdr[y].Document == "CN-Sales")
                            {
                                objCGST -= crdr[y].CGST;
                                objSGST -= crdr[y].SGST;
                                objIGST -= crdr[y].IGST;
                                objCess -= crdr[y].Cess;
                                objTaxableValue -= crdr[y].TaxableValue;
                                objInvValue -= crdr[y].InvValue;
                                objRoundOff -= crdr[y].RoundOff;
                                objOtherCharges -= crdr[y].OtherCharges;
                                objDiscount -= crdr[y].Discount;
                            }
                            else if (crdr[y].Document == "DN-Sales")
                            {
                                objCGST += crdr[y].CGST;
                                objSGST += crdr[y].SGST;
                                objIGST += crdr[y].IGST;
                                objCess += crdr[y].Cess;
                                objTaxableValue += crdr[y].TaxableValue;
                                objInvValue += crdr[y].InvValue;
                                objRoundOff += crdr[y].RoundOff;
                                objOtherCharges += crdr[y].OtherCharges;
                                objDiscount += crdr[y].Discount;
                            }
                        }
                        // Appends one net CDNUR row in place of the removed vouchers.
                        tempSummary.Add(new GSTR1Report
                        {
                            BusinessType = "CDNUR",
                            InvValue = objInvValue,
                            RoundOff = objRoundOff,
                            OtherCharges = objOtherCharges,
                            Discount = objDiscount,
                            TaxableValue = objTaxableValue,
                            CGST = objCGST,
                            SGST = objSGST,
                            IGST = objIGST,
                            Cess = objCess
                        });
                    }

                    // EXEMPT rows are set apart here and netted separately below; every other row
                    // stays in tempSummary.
                    List<GSTR1Report> exempt = tempSummary.Where(x => x.BusinessType == "EXEMPT").ToList();
                    tempSummary = tempSummary.Where(x => x.BusinessType != "EXEMPT").ToList();
                    // Despite its name, this list first holds the non-exempt rows summed per
                    // business type. Invoice value is left out because it is rebuilt from the
                    // parts afterwards.
                    List<GSTR1Report> exemptSummary = tempSummary.GroupBy(x => new
                    {
                        x.BusinessType,
                    }).Select(y => new GSTR1Report
                    {
                        BusinessType = y.Key.BusinessType,
                        RoundOff = y.Sum(z => z.RoundOff),
                        OtherCharges = y.Sum(z => z.OtherCharges),
                        Discount = y.Sum(z => z.Discount),
                        TaxableValue = y.Sum(z => z.TaxableValue),
                        CGST = y.Sum(z => z.CGST),
                        SGST = y.Sum(z => z.SGST),
                        IGST = y.Sum(z => z.IGST),
                        Cess = y.Sum(z => z.Cess)
                    }).ToList();
                    // Without EXEMPT rows, no EXEMPT line appears in the summary.
                    if (exempt.Count() > 0)
                    {
                        // Exempt rows whose reverse-charge field is EXEMPTCDN are kept apart from
                        // the other exempt rows so they can be subtracted.
                        List<GSTR1Report> expTm = exempt.Where(x => x.BusinessType == "EXEMPT" && x.ReverseCharge != "EXEMPTCDN").ToList();
                        List<GSTR1Report> expTx = exempt.Where(x => x.BusinessType == "EXEMPT" && x.ReverseCharge == "EXEMPTCDN").ToList();
                        // Collapses the ordinary exempt rows into one summed row.
                        expTm= expTm.GroupBy(x => new
                        {
                            x.BusinessType,
                        }).Select(y => new GSTR1Report
                        {
                            BusinessType = y.Key.BusinessType,
                            InvValue = y.Sum(z => z.InvValue),
                            RoundOff = y.Sum(z => z.RoundOff),
                            OtherCharges = y.Sum(z => z.OtherCharges),
                            Discount = y.Sum(z => z.Discount),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
                        // Collapses the EXEMPTCDN rows into one summed row, in the same way.
                        expTx = expTx.GroupBy(x => new
                        {
                            x.BusinessType,

                        }).Select(y => new GSTR1Report
                        {
                            BusinessType = y.Key.BusinessType,
                            InvValue = y.Sum(z => z.InvValue),
                            RoundOff = y.Sum(z => z.RoundOff),
                            OtherCharges = y.Sum(z => z.OtherCharges),
                            Discount = y.Sum(z => z.Discount),
                            TaxableValue = y.Sum(z => z.TaxableValue),
                            CGST = y.Sum(z => z.CGST),
                            SGST = y.Sum(z => z.SGST),
                            IGST = y.Sum(z => z.IGST),
                            Cess = y.Sum(z => z.Cess)
                        }).ToList();
                        // Net exempt figures are ordinary exempt minus EXEMPTCDN. For example, 800
                        // taxable less 100 gives 700; with no EXEMPTCDN rows the sum over the
                        // empty list is zero and nothing is taken off.
                        double expTaxable = expTm.Sum(x => x.TaxableValue) - expTx.Sum(x => x.TaxableValue);
                        double expCGST = expTm.Sum(x => x.CGST) - expTx.Sum(x => x.CGST);
                        double expSGST = expTm.Sum(x => x.SGST) - expTx.Sum(x => x.SGST);
                        double expIGST = expTm.Sum(x => x.IGST) - expTx.Sum(x => x.IGST);
                        double expCess = expTm.Sum(x => x.Cess) - expTx.Sum(x => x.Cess);
                        double expRoundoff = expTm.Sum(x => x.RoundOff) - expTx.Sum(x => x.RoundOff);
                        double expOthChrgs = expTm.Sum(x => x.OtherCharges) - expTx.Sum(x => x.OtherCharges);
                        double expDiscount = expTm.Sum(x => x.Discount) - expTx.Sum(x => x.Discount);
                        // The netted exempt row joins the per-type rows. Its invoice value is not
                        // set here, since the next step computes it.
                        exemptSummary.Add(new GSTR1Report
                        {
                            BusinessType = "EXEMPT",
                            RoundOff = expRoundoff,
                            OtherCharges = expOthChrgs,
                            Discount = expDiscount,
                            TaxableValue = expTaxable,
                            CGST = expCGST,
                            SGST = expSGST,
                            IGST = expIGST,
                            Cess = expCess
                        });
                    }
                    // Rebuilds invoice value for every category as taxable value plus CGST, SGST,
                    // IGST, cess, round-off, other charges and discount. For example, 1000 + 90 +
                    // 90 + 0 + 0 + 0.2 + 10 + (-5) = 1185.2. Round-off, other charges and discount
                    // are dropped from the rows after this step.
                    tempSummary = exemptSummary.Select(x => new GSTR1Report { BusinessType = x.BusinessType,InvValue = ((x.TaxableValue + x.CGST + x.SGST + x.IGST) + x.Cess + x.RoundOff + x.OtherCharges + x.Discount), TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess }).ToList();

                    // SEZ and DE totals are relabelled B2B so they merge with B2B in the grouping
                    // that follows.
                    foreach (var item in tempSummary)
                    {
                        if (item.BusinessType == "SEZ" || item.BusinessType == "DE")
                        {
                            item.BusinessType = "B2B";
                        }
                    }
                    // Groups again by business type, because after relabelling, B2B, SEZ and DE
                    // can be separate rows that share one key.
                    tempSummary = tempSummary.GroupBy(x => new { x.BusinessType }).
                      Select(y => new GSTR1Report()
                      {
                          BusinessType = y.Key.BusinessType,
                          InvValue = y.Sum(z => z.InvValue),
                          TaxableValue = y.Sum(z => z.TaxableValue),
                          CGST = y.Sum(z => z.CGST),
                          SGST = y.Sum(z => z.SGST),
                          IGST = y.Sum(z => z.IGST),
                          Cess = y.Sum(z => z.Cess)
                      }).ToList();
                    // Copies each merged total into the result. Only the combined B2B row gets a
                    // composite label, which shows that SEZ and DE are counted in it.
                    for (int x = 0; x < tempSummary.Count; x++)
                    {
                        GSTR1Report gSTR1Report = new GSTR1Report();
                        string bCat = string.Empty;
                        if (tempSummary[x].BusinessType == "B2B")
                        {
                            bCat = "B2B,SEZ,DE";
                        }
                        else
                        {
                            bCat = tempSummary[x].BusinessType;
                        }
                        gSTR1Report.BusinessType = bCat;
                        gSTR1Report.InvValue = tempSummary[x].InvValue;
                        gSTR1Report.TaxableValue = tempSummary[x].TaxableValue;
                        gSTR1Report.CGST = tempSummary[x].CGST;
                        gSTR1Report.SGST = tempSummary[x].SGST;
                        gSTR1Report.IGST = tempSummary[x].IGST;
                        gSTR1Report.Cess = tempSummary[x].Cess;
                        lstGSTR1Summary.Add(gSTR1Report);
                    }
                }
                // Returns the per-category rows. The list is empty when the flag is false or when
                // no detail rows exist.
                return lstGSTR1Summary;
            }
            catch (Exception ex)
            {
                // Logs the error message with a timestamp to a fixed log file. The exception is
                // not rethrown, so callers see only an empty summary.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR1W  BindingGSTR1Summary : " + ex.Message);
                return new List<GSTR1Report>();
            }
        }
        #endregion BindingGSTR1Summary
    }

}
