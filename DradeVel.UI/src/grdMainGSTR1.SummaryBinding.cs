/*
 * Builds the GSTR1 summary grid by turning detail rows into one total row per business type and
 * writing those totals as text into fgSummaryData. The detail rows in lstGSTR1DtlSum are collapsed
 * into per-document groups first. B2CS, CDNR, CDNUR and EXEMPT rows are then each netted into one
 * row, where debit notes add and credit notes subtract. Every remaining type is summed, invoice
 * value is recomputed from its parts, and SEZ and DE are merged into B2B. Any exception is caught,
 * shown in a message box and appended to a log file, so nothing propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Web.UI;
using System.Windows.Controls.Primitives;
using FControls;
using Almeno.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
        /// <summary>
        /// Runs the whole pipeline and only adds grid rows, so the grid should hold no rows
        /// beforehand, since cells are addressed by the loop index.
        /// </summary>
        private void BindingGSTR1Summary()
        {
            try
            {
                // Runs before the detail list is read; the grid is filled only with data present
                // in lstGSTR1DtlSum after this call.
                CreatingGSTR1Summary();
                List<GSTR1Report> lstGSTR1DT = new List<GSTR1Report>();
                // When the checkbox is not checked, lstGSTR1DT stays empty, the check at the next
                // block fails and no rows are written here.
                if (chkUnsynched.IsChecked == true)
                {
                    if (lstGSTR1DtlSum.Count > 0)
                    {
                        // Changes the items of lstGSTR1DtlSum in place, so a row with zero taxable
                        // value keeps InvValue as its taxable value for any later reader of that
                        // list. For example, a row with InvValue 500 and TaxableValue 0 counts 500
                        // as taxable from here on.
                        lstGSTR1DtlSum.Where(x => x.TaxableValue == 0).ToList().ForEach(x => x.TaxableValue = x.InvValue);

                        lstGSTR1DT = lstGSTR1DtlSum.ToList();
                        // Collapses detail lines into one row per key, where the key includes
                        // invoice number, voucher type and the round-off, other charges and
                        // discount values. Those three amounts are copied from the key, not
                        // summed, while taxable value and the four taxes are summed. InvValue,
                        // PlaceofSupply, VType and InvNo are not copied into the new rows, so they
                        // hold the type's defaults from here on.
                        lstGSTR1DT = lstGSTR1DT.GroupBy(x => new { x.BusinessType, x.Document, x.VType, x.InvNo, x.RoundOff, x.OtherCharges, x.Discount, x.ReverseCharge })
                                          .Select(y => new GSTR1Report()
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
                // Runs only when there is at least one collapsed row; the accumulators declared
                // next are shared by the B2CS, CDNR and CDNUR blocks.
                if (lstGSTR1DT.Count() > 0)
                {
                    // These accumulators start at zero, and the B2CS block never changes InvValue,
                    // RoundOff, OtherCharges or Discount, so its total row carries zeros for those
                    // four.
                    double CGST = 0, SGST = 0, IGST = 0, Cess = 0, TaxableValue = 0, InvValue = 0, RoundOff = 0, OtherCharges = 0, Discount = 0;
                    // Taken as a separate list before B2CS rows are removed, so the later removal
                    // does not affect these rows.
                    var lstB2CS = lstGSTR1DT.Where(x => x.BusinessType == "B2CS").ToList();
                    if (lstB2CS.Count > 0)
                    {

                        // Debit and credit notes within B2CS are kept apart from ordinary B2CS
                        // rows, so they can be added and subtracted after grouping.
                        var lstB2CSD = lstB2CS.Where(y => y.Document == "DN-Sales" || y.Document == "CN-Sales").
                                                                    GroupBy(x => new { x.PlaceofSupply, x.Document })
                                                               .Select(y => new GSTR1Report()
                                                               {
                                                                   PlaceofSupply = y.Key.PlaceofSupply,
                                                                   Document = y.Key.Document,
                                                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                                                   CGST = y.Sum(z => z.CGST),
                                                                   SGST = y.Sum(z => z.SGST),
                                                                   IGST = y.Sum(z => z.IGST),
                                                                   Cess = y.Sum(z => z.Cess)
                                                               }).ToList();
                        // Groups ordinary B2CS rows by place of supply and document; only the sums
                        // over these groups are used below, so the grouping does not change the
                        // totals.
                        lstB2CS = lstB2CS.Where(y => y.Document != "DN-Sales" && y.Document != "CN-Sales").GroupBy(x => new { x.PlaceofSupply, x.Document })
                                                               .Select(y => new GSTR1Report()
                                                               {
                                                                   PlaceofSupply = y.Key.PlaceofSupply,
                                                                   Document = y.Key.Document,
                                                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                                                   CGST = y.Sum(z => z.CGST),
                                                                   SGST = y.Sum(z => z.SGST),
                                                                   IGST = y.Sum(z => z.IGST),
                                                                   Cess = y.Sum(z => z.Cess)
                                                               }).ToList();

                        // Removes every B2CS row so the single net row added below replaces them.
                        // Except compares by the type's equality and yields each remaining element
                        // only once.
                        lstGSTR1DT = lstGSTR1DT.Except(lstGSTR1DT.Where(x => x.BusinessType == "B2CS").ToList()).ToList();
                        // Net B2CS amount equals ordinary rows plus debit notes minus credit
                        // notes. For example, ordinary 10000, DN-Sales 500 and CN-Sales 1200 give
                        // 10000 + 500 - 1200 = 9300; the four lines below apply the same rule to
                        // each tax.
                        TaxableValue = lstB2CS.Sum(x => x.TaxableValue) + lstB2CSD.Where(y => y.Document == "DN-Sales").Sum(x => x.TaxableValue) - lstB2CSD.Where(y => y.Document == "CN-Sales").Sum(x => x.TaxableValue);
                        IGST = lstB2CS.Sum(x => x.IGST) + lstB2CSD.Where(y => y.Document == "DN-Sales").Sum(x => x.IGST) - lstB2CSD.Where(y => y.Document == "CN-Sales").Sum(x => x.IGST);
                        CGST = lstB2CS.Sum(x => x.CGST) + lstB2CSD.Where(y => y.Document == "DN-Sales").Sum(x => x.CGST) - lstB2CSD.Where(y => y.Document == "CN-Sales").Sum(x => x.CGST);
                        SGST = lstB2CS.Sum(x => x.SGST) + lstB2CSD.Where(y => y.Document == "DN-Sales").Sum(x => x.SGST) - lstB2CSD.Where(y => y.Document == "CN-Sales").Sum(x => x.SGST);
                        Cess = lstB2CS.Sum(x => x.Cess) + lstB2CSD.Where(y => y.Document == "DN-Sales").Sum(x => x.Cess) - lstB2CSD.Where(y => y.Document == "CN-Sales").Sum(x => x.Cess);
                        // Appended at the end of the list, so after the final GroupBy, B2CS
                        // appears after the business types that were already in the list.
                        lstGSTR1DT.Add(new GSTR1Report()
                        {
                            BusinessType = "B2CS",
                            InvValue = InvValue,
                            RoundOff = RoundOff,
                            OtherCharges = OtherCharges,
                            Discount = Discount,
                            TaxableValue = TaxableValue,
                            CGST = CGST,
                            SGST = SGST,
                            IGST = IGST,
                            Cess = Cess
                        });
                    }
                    // Read after the B2CS block, which does not touch CDNR rows, so this sees
                    // every CDNR row from the collapse step.
                    var lstCDNR = lstGSTR1DT.Where(x => x.BusinessType == "CDNR").ToList();
                    if (lstCDNR.Count > 0)
                    {
                        // Resets the shared accumulators, otherwise the B2CS totals would leak
                        // into the CDNR row.
                        CGST = 0; SGST = 0; IGST = 0; Cess = 0; TaxableValue = 0; InvValue = 0; RoundOff = 0; OtherCharges = 0; Discount = 0;
                        lstGSTR1DT = lstGSTR1DT.Except(lstGSTR1DT.Where(x => x.BusinessType == "CDNR").ToList()).ToList();
                        // Sums the CDNR rows per document type, so the loop below applies a sign
                        // once per document type instead of once per row.
                        var lstNoteTotals = lstCDNR.GroupBy(x => new { x.Document })
                                         .Select(y => new GSTR1Report()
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
                        // Credit notes subtract and debit notes add; a group with any other
                        // document value is ignored. For example, CN-Sales taxable 800 and
                        // DN-Sales taxable 300 give 0 - 800 + 300 = -500, so a negative total
                        // means credits exceeded debits.
                        for (int i = 0; i < lstNoteTotals.Count; i++)
                        {
                            if (lstNoteTotals[i].Document == "CN-Sales")
                            {
                                CGST = CGST - lstNoteTotals[i].CGST;
                                SGST = SGST - lstNoteTotals[i].SGST;
                                IGST = IGST - lstNoteTotals[i].IGST;
                                Cess = Cess - lstNoteTotals[i].Cess;
                                TaxableValue = TaxableValue - lstNoteTotals[i].TaxableValue;
                                InvValue = InvValue - lstNoteTotals[i].InvValue;
                                RoundOff = RoundOff - lstNoteTotals[i].RoundOff;
                                OtherCharges = OtherCharges - lstNoteTotals[i].OtherCharges;
                                Discount = Discount - lstNoteTotals[i].Discount;
                            }
                            else if (lstNoteTotals[i].Document == "DN-Sales")
                            {
                                CGST = CGST + lstNoteTotals[i].CGST;
                                SGST = SGST + lstNoteTotals[i].SGST;
                                IGST = IGST + lstNoteTotals[i].IGST;
                                Cess = Cess + lstNoteTotals[i].Cess;
                                TaxableValue = TaxableValue + lstNoteTotals[i].TaxableValue;
                                InvValue = InvValue + lstNoteTotals[i].InvValue;
                                RoundOff = RoundOff + lstNoteTotals[i].RoundOff;
                                OtherCharges = OtherCharges + lstNoteTotals[i].OtherCharges;
                                Discount = Discount + lstNoteTotals[i].Discount;
                            }
                        }

                        // Replaces all CDNR rows with the one signed total built by the loop
                        // above.
                        lstGSTR1DT.Add(new GSTR1Report()
                        {
                            BusinessType = "CDNR",
                            InvValue = InvValue,
                            RoundOff = RoundOff,
                            OtherCharges = OtherCharges,
                            Discount = Discount,
                            TaxableValue = TaxableValue,
                            CGST = CGST,
                            SGST = SGST,
                            IGST = IGST,
                            Cess = Cess
                        });
                    }
                    // Same netting as CDNR, applied to CDNUR rows that the earlier blocks left in
                    // place.
                    var lstCDNUR = lstGSTR1DT.Where(x => x.BusinessType == "CDNUR").ToList();
                    if (lstCDNUR.Count > 0)
                    {
                        lstGSTR1DT = lstGSTR1DT.Except(lstGSTR1DT.Where(x => x.BusinessType == "CDNUR").ToList()).ToList();
                        // The BusinessType set here is not read later; only the document and the
                        // sums drive the signed loop below.
                        var lstNoteTotals = lstCDNUR.GroupBy(x => new { x.Document })
                                         .Select(y => new GSTR1Report()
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

                        // Reset placed after the grouping and before the loop, so the CDNR totals
                        // do not carry into the CDNUR row.
                        CGST = 0; SGST = 0; IGST = 0; Cess = 0; TaxableValue = 0; InvValue = 0; RoundOff = 0; OtherCharges = 0; Discount = 0;
                        // Same rule as for CDNR: CN-Sales subtracts, DN-Sales adds, and any other
                        // document value contributes nothing.
                        for (int j = 0; j < lstNoteTotals.Count; j++)
                        {
                            if (lstNoteTotals[j].Document == "CN-Sales")
                            {
                                CGST = CGST - lstNoteTotals[j].CGST;
                                SGST = SGST - lstNoteTotals[j].SGST;
                                IGST = IGST - lstNoteTotals[j].IGST;
                                Cess = Cess - lstNoteTotals[j].Cess;
                                TaxableValue = TaxableValue - lstNoteTotals[j].TaxableValue;
                                InvValue = InvValue - lstNoteTotals[j].InvValue;
                                RoundOff = RoundOff - lstNoteTotals[j].RoundOff;
                                OtherCharges = OtherCharges - lstNoteTotals[j].OtherCharges;
                                Discount = Discount - lstNoteTotals[j].Discount;
                            }
                            else if (lstNoteTotals[j].Document == "DN-Sales")
                            {
                                CGST = CGST + lstNoteTotals[j].CGST;
                                SGST = SGST + lstNoteTotals[j].SGST;
                                IGST = IGST + lstNoteTotals[j].IGST;
                                Cess = Cess + lstNoteTotals[j].Cess;
                                TaxableValue = TaxableValue + lstNoteTotals[j].TaxableValue;
                                InvValue = InvValue + lstNoteTotals[j].InvValue;
                                RoundOff = RoundOff + lstNoteTotals[j].RoundOff;
                                OtherCharges = OtherCharges + lstNoteTotals[j].OtherCharges;
                                Discount = Discount + lstNoteTotals[j].Discount;
                            }
                        }

                        // Appended after CDNR, which fixes its place in the final row order.
                        lstGSTR1DT.Add(new GSTR1Report()
                        {
                            BusinessType = "CDNUR",
                            InvValue = InvValue,
                            RoundOff = RoundOff,
                            OtherCharges = OtherCharges,
                            Discount = Discount,
                            TaxableValue = TaxableValue,
                            CGST = CGST,
                            SGST = SGST,
                            IGST = IGST,
                            Cess = Cess
                        });
                    }
                    // EXEMPT rows are set aside because they are netted by a different marker, the
                    // ReverseCharge value, instead of by document type.
                    var lstEXEMPT = lstGSTR1DT.Where(x => x.BusinessType == "EXEMPT").ToList();
                    // From here the list holds every type except EXEMPT, including the net B2CS,
                    // CDNR and CDNUR rows built above.
                    lstGSTR1DT = lstGSTR1DT.Where(x => x.BusinessType != "EXEMPT").ToList();
                    // One row per business type, where InvValue is not summed because it is
                    // recomputed from its parts further down; the net rows pass through unchanged,
                    // as each is alone in its group.
                    var lstEXEMPTD = lstGSTR1DT.GroupBy(x => new { x.BusinessType })
                                             .Select(y => new GSTR1Report()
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
                    // With no EXEMPT rows, no EXEMPT total is added and the summary has no EXEMPT
                    // line.
                    if (lstEXEMPT.Count() > 0)
                    {
                        // Rows whose ReverseCharge is "EXEMPTCDN" are treated as deductions; every
                        // other EXEMPT row adds.
                        var lstEXEMPTD1 = lstEXEMPT.Where(x => x.BusinessType == "EXEMPT" && x.ReverseCharge != "EXEMPTCDN").ToList();
                        var lstEXEMPTD2 = lstEXEMPT.Where(x => x.BusinessType == "EXEMPT" && x.ReverseCharge == "EXEMPTCDN").ToList();
                        lstEXEMPTD1 = lstEXEMPTD1.GroupBy(x => new { x.BusinessType })
                                                 .Select(y => new GSTR1Report()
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
                        lstEXEMPTD2 = lstEXEMPTD2.GroupBy(x => new { x.BusinessType })
                                                 .Select(y => new GSTR1Report()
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
                        // Exempt taxable value equals the additive rows minus the EXEMPTCDN rows.
                        // For example, 2000 - 350 = 1650; the lines below apply the same rule to
                        // the taxes.
                        double EXVtotaltax = lstEXEMPTD1.Sum(x => x.TaxableValue) - lstEXEMPTD2.Sum(x => x.TaxableValue);
                        double EXVcgsttotal = lstEXEMPTD1.Sum(x => x.CGST) - lstEXEMPTD2.Sum(x => x.CGST);
                        double EXVsgsttotal = lstEXEMPTD1.Sum(x => x.SGST) - lstEXEMPTD2.Sum(x => x.SGST);
                        double EXVigsttotal = lstEXEMPTD1.Sum(x => x.IGST) - lstEXEMPTD2.Sum(x => x.IGST);
                        double EXVcesstotal = lstEXEMPTD1.Sum(x => x.Cess) - lstEXEMPTD2.Sum(x => x.Cess);

                        // Round-off, other charges and discount are netted the same way, because
                        // each one feeds the invoice value that is rebuilt below.
                        double EXVroundofftotal = lstEXEMPTD1.Sum(x => x.RoundOff) - lstEXEMPTD2.Sum(x => x.RoundOff);
                        double EXVOtherChargestotal = lstEXEMPTD1.Sum(x => x.OtherCharges) - lstEXEMPTD2.Sum(x => x.OtherCharges);
                        double EXVDiscounttotal = lstEXEMPTD1.Sum(x => x.Discount) - lstEXEMPTD2.Sum(x => x.Discount);
                        // Added last, so EXEMPT appears at the end of the summary.
                        lstEXEMPTD.Add(new GSTR1Report()
                        {BusinessType = "EXEMPT", RoundOff = EXVroundofftotal, OtherCharges = EXVOtherChargestotal, Discount = EXVDiscounttotal, TaxableValue = EXVtotaltax, CGST = EXVcgsttotal, SGST = EXVsgsttotal, IGST = EXVigsttotal, Cess = EXVcesstotal });
                    }

                    // Invoice value is rebuilt as taxable value plus all four taxes plus
                    // round-off, other charges and discount, each added as stored. For example,
                    // taxable 1000, CGST 90, SGST 90, IGST 0, Cess 0, round-off 0.20, other
                    // charges 0 and discount 0 give 1180.20. The new rows keep only the displayed
                    // amounts.
                    lstGSTR1DT = lstEXEMPTD.Select(x => new GSTR1Report() { BusinessType = x.BusinessType, InvValue = (x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess + x.RoundOff + x.OtherCharges + x.Discount), TaxableValue = x.TaxableValue, CGST = x.CGST, SGST = x.SGST, IGST = x.IGST, Cess = x.Cess }).ToList();
                    // The grid that receives the summary rows.
                    var tblGST = fgSummaryData;
                     var rws = tblGST.GridRows ;
                    // SEZ and DE rows are relabelled as B2B so the next grouping merges them into
                    // one line; these are the new objects from the projection, so the source lists
                    // are not changed.
                    foreach (var rec in lstGSTR1DT)
                    {
                        if (rec.BusinessType == "SEZ" || rec.BusinessType == "DE")
                        {
                            rec.BusinessType = "B2B";
                        }
                    }
                    // Merges rows that now share a business type, for example B2B 5000 with SEZ
                    // 1200 gives one B2B row of 6200. GroupBy keeps the order in which each type
                    // first appears, so the merged B2B line takes the position of whichever of
                    // B2B, SEZ or DE came first.
                    lstGSTR1DT = lstGSTR1DT.GroupBy(x => new { x.BusinessType })
                                         .Select(y => new GSTR1Report()
                                         {
                                             BusinessType = y.Key.BusinessType,
                                             InvValue = y.Sum(z => z.InvValue),
                                             TaxableValue = y.Sum(z => z.TaxableValue),
                                             CGST = y.Sum(z => z.CGST),
                                             SGST = y.Sum(z => z.SGST),
                                             IGST = y.Sum(z => z.IGST),
                                             Cess = y.Sum(z => z.Cess)
                                         }).ToList();


                    // Each pass adds one row and then writes cells at index k, so the row written
                    // is the one just added only when the grid started empty.
                    for (int k = 0; k < lstGSTR1DT.Count; k++)
                    {
                        tblGST.AddRowToGrid();
                        string sBusinessType = string.Empty;
                        // The merged row is labelled with all three source types, so the user can
                        // see that SEZ and DE are included.
                        if (lstGSTR1DT[k].BusinessType == "B2B")
                        {
                            sBusinessType = "B2B,SEZ,DE";
                        }
                        else
                        {
                            sBusinessType = lstGSTR1DT[k].BusinessType;
                        }
                        // Column keys must match the grid's column names for the values to land in
                        // the right cells.
                        tblGST.SetCellText(k, "BusinessType", sBusinessType);
                        // Fixed two-decimal format with the invariant culture, so the separator is
                        // always a period whatever the user's locale. For example, 1180.2 is shown
                        // as "1180.20" and -500 as "-500.00".
                        tblGST.SetCellText(k, "InvValue", lstGSTR1DT[k].InvValue.ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        tblGST.SetCellText(k, "TaxableValue", (lstGSTR1DT[k].TaxableValue).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        tblGST.SetCellText(k, "CGST", (lstGSTR1DT[k].CGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        tblGST.SetCellText(k, "SGST", (lstGSTR1DT[k].SGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        tblGST.SetCellText(k, "IGST", (lstGSTR1DT[k].IGST).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));
                        tblGST.SetCellText(k, "Cess", (lstGSTR1DT[k].Cess).ToString("F02", System.Globalization.CultureInfo.InvariantCulture));

                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the exception text to the user; the method then returns without
                // rethrowing, and any rows already added stay in the grid.
                FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Appends a timestamped line naming the class and method, so the failure can be
                // traced after the message box is closed.
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] BindingGSTR1Summary : " + ex.Message);
            }
        }
    }
}
