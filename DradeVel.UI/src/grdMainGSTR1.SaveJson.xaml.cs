/*
 * Builds the save payload for the GSTR1 sections from lists and settings already held on this
 * grid, and returns the JSON string that objBLG1.GenerateSaveGSTR1JSON produces. GetSaveGSTR1JSON
 * maps the B2B, EXP, B2CL, B2CS, AT, ATADJ, CDNR, CDNUR, HSN, NIL and document-series data into
 * TelsaRix schema objects. It adds the rows that lstDVGST flags as credits, sorts each section,
 * and converts every list with ToDataTable before the final call. In B2CS, debit and credit notes
 * are folded into the summary rows before the supply-type and place codes are trimmed, and that
 * order must hold. A missing preference object or any exception ends with a message box and a null
 * return.
 */
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using static DradeVel.BL.GSTR1DocSeries;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using ATJs = TelsaRix.Schema.Models.GSTR1.AT_Outward;
using ATItmsJs = TelsaRix.Schema.Models.GSTR1.ATmDet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
        /// <summary>
        /// Returns the JSON text built by objBLG1.GenerateSaveGSTR1JSON, passing sPayloadMonth to
        /// it unchanged, or null when objPref is missing or any step throws. sError comes back
        /// holding what the generator set. In the missing-preference case it is shown as the caller
        /// passed it, because it is cleared only just before the final call.
        /// </summary>
        private string GetSaveGSTR1JSON(string sPayloadMonth,ref string sError)
        {
            // One try block covers the whole build. A failure in any section, such as a bad number
            // conversion or a string too short to cut, skips every later section and ends in the
            // catch below with a null result.
            try
            {
                List<GridB2CSInvoices> lstG2B2CS = new List<GridB2CSInvoices>();
                // Besides returning the checked rows of fgUnsyncedData, this call fills lstG2B2CS
                // through ref. Only the HSN section reads the returned list, and a null or empty
                // result leaves the HSN summary empty.
                var lstData = GetCheckedVnoVTypeBType(fgUnsyncedData,ref lstG2B2CS);
                var lstMisData = GetCheckedMisMatchedData(fgNotAvailableAcctsData);
                int iYearID1 = 0, iYEarID2 = 0;
                // Builds the period condition for sGSTNMonth, a field of this grid and not the
                // sPayloadMonth argument, and fills the two year IDs through ref. The string is
                // appended as SQL text to each delivery-challan WHERE clause in the DOCS section.
                string sSetoffSENDT =  objBLG1.GetSEDatesQry(sGSTNMonth, ref iYearID1, ref iYEarID2);

                #region B2B
                // Starts empty so that the credit rows added below can be concatenated even when
                // no uploaded B2B rows exist.
                List<TelsaRix.Schema.Models.GSTR1.B2BJs> lstB2BJs = new List<TelsaRix.Schema.Models.GSTR1.B2BJs>();
                // Pending rows come first and uploaded ones after, and cancelled rows are left out
                // of both. The order matters for the grouping below: GroupBy keeps groups in
                // first-seen order and First takes the earliest row, so a pending row wins over an
                // uploaded duplicate with the same key.
                List<B2BB2CEXPInvoices> lstGBTemp = lstB2BUploadJs.Where(x => x.IsUploaded == false && x.IsCancelled == false).ToList();
                lstGBTemp = lstGBTemp.Concat(lstB2BUploadJs.Where(x => x.IsUploaded == true && x.IsCancelled == false).ToList()).ToList();

                if (lstGBTemp.Count() > 0)
                {
                    lstGBTemp.ForEach(x => x.ActualVoucherNo = x.VoucherNo);
                    // Removes duplicate rows whose nine key fields all match, keeping the first.
                    // VoucherType is not in the key, yet items are looked up by VoucherNo and
                    // VoucherType. Two rows that differ only in VoucherType therefore collapse,
                    // and only the kept row's items are emitted.
                    lstGBTemp = lstGBTemp.GroupBy(g => new { g.GSTIN,g.Invoicevalue, g.Date, g.VoucherNo, g.Partyname, g.InvoiceNo, g.PartyGSTIN, g.Placeofsupply, g.ReversedCharge }).Select(s => s.First()).ToList();
                    // Each invoice becomes its own B2BJs with exactly one inv, so invoices to the
                    // same ctin are not merged. Items come from lstDVGST lines with the same
                    // VoucherNo and VoucherType, skipping lines whose GSTRate is "-1". num is the
                    // GSTRate string parsed as an integer: "18" gives 18, while a string such as
                    // "2.5" throws and ends in the catch block. pos is the state code that
                    // GetStateCode.StateCode derives from Placeofsupply.
                    lstB2BJs = lstGBTemp.Select(s => new TelsaRix.Schema.Models.GSTR1.B2BJs()
                    {
                        ctin = s.PartyGSTIN,
                        inv = new List<InvJs>() {
                                                    new InvJs()
                                                    {
                                                        inum = s.InvoiceNo,
                                                        idt = s.Date,
                                                        val = s.Invoicevalue,
                                                        pos = DradeVel.BL.GetStateCode.StateCode(s.Placeofsupply),
                                                        rchrg = s.ReversedCharge,
                                                        etin = null,
                                                        inv_typ = "R",                                                      
                                                        itms = lstDVGST.Where(w => w.VoucherNo == s.VoucherNo
                                                        && w.VoucherType == s.VoucherType && w.GSTRate != "-1").Select(si => new ItmsJs() 
                                                        {
                                                            num = Convert.ToInt32(si.GSTRate),
                                                            itm_det = new ItmDetJs() { txval = si.TaxableValue, irt = si.RateofIGST, iamt = si.IGST, crt = si.RateofCGST, camt = si.CGST, srt = si.RateofSGST, samt = si.SGST, csrt = si.RateofCess, csamt = si.Cess }
                                                        }).ToList()
                                                    }
                            }
                    }).ToList();
                    // Each OrderBy sorts the whole list again and LINQ sorting is stable, so the
                    // last key wins. The result is ordered by inum, ties by idt, then by ctin.
                    lstB2BJs = lstB2BJs.OrderBy(ob => ob.ctin).OrderBy(ob => ob.inv[0].idt).OrderBy(ob => ob.inv[0].inum).ToList();
                }

                // Rows flagged IsB2BCredit in lstDVGST are added whether or not any uploaded rows
                // exist. Each becomes a one-item invoice with inum from VoucherNo, pos "00", rchrg
                // "N", num 1 and only txval set, to Amount. The tax fields of ItmDetJs keep their
                // defaults, and these rows are not deduplicated.
                List<GSTR1Report> lstG1Temp = lstDVGST.Where(x => x.IsB2BCredit == true).ToList();
                lstB2BJs = lstB2BJs.Concat(lstG1Temp.Select(s => new TelsaRix.Schema.Models.GSTR1.B2BJs() { ctin = s.PartyGstNo,
                    inv = new List<InvJs>() {  new InvJs() { inum = s.VoucherNo,
                        idt = s.Date, val = s.Amount,
                        pos = "00",
                        rchrg = "N",
                        etin = null,
                        inv_typ = "R",
                        itms = new List<ItmsJs>() { new ItmsJs() { num = 1, itm_det = new ItmDetJs() { txval = s.Amount }} }
                    }}
                }).ToList()).ToList();
                // Sorted again so the added credit rows take their place by inum, idt and ctin
                // among the uploaded invoices rather than trailing them.
                lstB2BJs = lstB2BJs.OrderBy(ob => ob.ctin).OrderBy(ob => ob.inv[0].idt).OrderBy(ob => ob.inv[0].inum).ToList();
                #endregion B2B

                #region EXP
                List<TelsaRix.Schema.Models.GSTR1.EXPJs> lstExpJs = new List<TelsaRix.Schema.Models.GSTR1.EXPJs>();
                // Uses the same pending-then-uploaded order as B2B, and also drops zero-amount
                // rows before grouping.
                List<B2BB2CEXPInvoices> lstExpUpdTemp = lstEXPUploadJs.Where(x => x.IsUploaded == false && x.IsCancelled == false && x.Amount != 0).ToList();
                lstExpUpdTemp = lstExpUpdTemp.Concat(lstEXPUploadJs.Where(x => x.IsUploaded == true && x.IsCancelled == false && x.Amount != 0).ToList()).ToList();

                if (lstExpUpdTemp.Count() > 0)
                {
                    // Deduplicates on eight fields, including Phone. Neither VoucherNo nor
                    // VoucherType is in the key, though both are used below to fetch items, so
                    // rows that match on the key but differ in voucher collapse into the first.
                    lstExpUpdTemp = lstExpUpdTemp.GroupBy(g => new { g.Phone, g.GSTIN, g.Date, g.InvoiceNo, g.PartyGSTIN, g.Partyname, g.Placeofsupply, g.Invoicevalue }).Select(s => s.First()).ToList();
                    // Every export invoice gets exp_typ "WPAY" and null shipping-bill fields.
                    // Items carry only the taxable value, the IGST rate and amount, and cess. They
                    // come from lstDVGST lines of the same voucher whose GSTRate is not "-1".
                    lstExpJs = lstExpUpdTemp.Select(s => new TelsaRix.Schema.Models.GSTR1.EXPJs()
                    {
                        exp_typ = "WPAY",
                        inv = new List<TelsaRix.Schema.Models.GSTR1.ExpInvJs>() { new TelsaRix.Schema.Models.GSTR1.ExpInvJs()
                    { inum=s.InvoiceNo, idt=s.Date, val=s.Invoicevalue, sbpcode=null, sbnum=null,sbdt=null,
                      itms= lstDVGST.Where(w=>w.VoucherNo==s.VoucherNo && w.VoucherType==s.VoucherType && w.GSTRate != "-1").Select(si=>new ExpItmsJs() { txval=si.TaxableValue, rt=si.RateofIGST, iamt=si.IGST, csamt=si.Cess }).ToList()
                    } },
                    }).ToList();
                    // Drops invoices left with no items, meaning no lstDVGST line or only "-1"
                    // lines. The list is then ordered by inum with ties by idt, because the last
                    // OrderBy is the primary key.
                    lstExpJs = lstExpJs.Where(x => x.inv[0].itms != null && x.inv[0].itms.Count > 0).OrderBy(ob => ob.inv[0].idt).OrderBy(ob => ob.inv[0].inum).ToList();
                }

                // Each export row flagged IsEXPCredit adds one invoice. Its single item has txval
                // equal to Amount and no tax figures.
                List<GSTR1Report> lstG1Exp = lstDVGST.Where(x => x.IsEXPCredit == true).ToList();
                lstExpJs = lstExpJs.Concat(lstG1Exp.Select(s => new TelsaRix.Schema.Models.GSTR1.EXPJs()
                {
                    exp_typ = "WPAY",
                    inv = new List<TelsaRix.Schema.Models.GSTR1.ExpInvJs>() { new TelsaRix.Schema.Models.GSTR1.ExpInvJs()
                    { inum=s.VoucherNo, idt=s.Date, val=s.Amount, sbpcode=null, sbnum=null,sbdt=null,
                      itms= new List<ExpItmsJs>() { new ExpItmsJs() { txval=s.Amount} }
                    } },
                }).ToList()).ToList();
                // The item filter runs again over the combined list, and the credit entries pass
                // it because each carries one item. The sort then places them by inum and idt.
                lstExpJs = lstExpJs.Where(x => x.inv[0].itms != null && x.inv[0].itms.Count > 0).OrderBy(ob => ob.inv[0].idt).OrderBy(ob => ob.inv[0].inum).ToList();
                #endregion EXP

                #region B2CL

                List<TelsaRix.Schema.Models.GSTR1.B2CLJs> lstB2CLJs = new List<TelsaRix.Schema.Models.GSTR1.B2CLJs>();
                // Collects pending, then uploaded, uncancelled B2CL rows, in the order that makes
                // the pending row the one kept in each duplicate group.
                List<B2BB2CEXPInvoices> lstB2CLUpdTemp = lstB2CLUploadJs.Where(x => x.IsUploaded == false && x.IsCancelled == false).ToList();
                lstB2CLUpdTemp = lstB2CLUpdTemp.Concat(lstB2CLUploadJs.Where(x => x.IsUploaded == true && x.IsCancelled == false).ToList()).ToList();

                if (lstB2CLUpdTemp.Count() > 0)
                {
                    // Only date, invoice number, place of supply and value form the key here. Rows
                    // for different parties or vouchers that share those four values collapse into
                    // the first.
                    lstB2CLUpdTemp = lstB2CLUpdTemp.GroupBy(g => new { g.Date, g.InvoiceNo,g.Placeofsupply, g.Invoicevalue }).Select(s => s.First()).ToList();
                    // pos is set for each invoice from Placeofsupply, and each invoice sits in its
                    // own B2CLJs. Every item carries num 1 with the IGST rate and amount and cess;
                    // CGST and SGST are not set.
                    lstB2CLJs = lstB2CLUpdTemp.Select(s => new TelsaRix.Schema.Models.GSTR1.B2CLJs()
                    {
                        pos = DradeVel.BL.GetStateCode.StateCode(s.Placeofsupply),
                        inv = new List<TelsaRix.Schema.Models.GSTR1.InvLJs>() { new TelsaRix.Schema.Models.GSTR1.InvLJs()
                    { inum=s.InvoiceNo, idt=s.Date, val=s.Invoicevalue, sbpcode=null, sbnum=null,sbdt=null,etin=null,
                      itms= lstDVGST.Where(w=>w.VoucherNo==s.VoucherNo && w.VoucherType==s.VoucherType && w.GSTRate != "-1").Select(si=>new ItmLJs()
                         { num=1, itm_det = new ItmLDetJs() { txval=si.TaxableValue, rt=si.RateofIGST, iamt=si.IGST, csamt=si.Cess } }).ToList()
                    } },
                    }).ToList();

                    // Keeps only items whose IGST rate is above zero. Unlike the EXP section, an
                    // invoice whose items are all removed stays in the list with an empty itms.
                    lstB2CLJs.ForEach(x => x.inv[0].itms = x.inv[0].itms.Where(x1=> x1.itm_det.rt > 0).ToList());
                    // Ordered by inum, ties by idt.
                    lstB2CLJs = lstB2CLJs.OrderBy(ob => ob.inv[0].idt).OrderBy(ob => ob.inv[0].inum).ToList();
                }

                // Credit rows for B2CL get pos "00" and one item with txval equal to Amount, and
                // the whole list is then sorted again by inum and idt.
                List<GSTR1Report> lstG1B2CL = lstDVGST.Where(x => x.IsB2CLCredit == true).ToList();
                lstB2CLJs = lstB2CLJs.Concat(lstG1B2CL.Select(s => new TelsaRix.Schema.Models.GSTR1.B2CLJs()
                {
                    pos = "00",
                    inv = new List<TelsaRix.Schema.Models.GSTR1.InvLJs>() { new TelsaRix.Schema.Models.GSTR1.InvLJs()
                    { inum=s.VoucherNo, idt=s.Date, val=s.Amount, sbpcode=null, sbnum=null,sbdt=null,etin=null,
                      itms= new List<ItmLJs>() {new ItmLJs(){ num = 1, itm_det=new ItmLDetJs() { txval=s.Amount} } }
                    } },
                }).ToList()).ToList();
                lstB2CLJs = lstB2CLJs.OrderBy(ob => ob.inv[0].idt).OrderBy(ob => ob.inv[0].inum).ToList();

                #endregion B2CL

                #region B2CS
                // Starts a new list over the B2CS rows held on the grid. This section does no
                // grouping, only removal, note adjustment and trimming.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstB2CSJs = lstB2CSUploadJs.ToList();

                // Takes out rows with OType "OE". Except is a set operation, so rows that are
                // equal under the type's equality also come back only once.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstrem = lstB2CSJs.Where(x => x.OType == "OE").ToList();
                lstB2CSJs = lstB2CSJs.Except(lstrem).ToList();

                bool isB2CData = false;
                // bB2CData decides whether B2C Small notes are folded into the summary rows.
                // Without a preference object the method stops: it shows sError, disables
                // btnFocusData on RBTabGSTR1 and returns null before anything is generated.
                if(objPref != null)
                {
                    isB2CData = Convert.ToBoolean(objPref.bB2CData);
                }
                else
                {
                    FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    RBTabGSTR1.DisableButton("btnFocusData");
                    return null;
                }

                // With the preference off, the summary rows go out with no note adjustment.
                if (isB2CData == true)
                {
                    // Only notes whose B2BUR is "B2C Small" are considered. Nothing is applied
                    // unless both this list and the summary list are non-empty.
                    List<CDNRCDNURInvoices> lstCDNRCDNURTemp = lstCDNURUploadJsB2CS.Where(x => x.B2BUR == "B2C Small").ToList();
                    if (lstB2CSJs.Count > 0 && lstCDNRCDNURTemp.Count > 0)
                    {
                        lstCDNRCDNURTemp.ForEach(x => x.ActualVoucherNo = x.VoucherNo);
                        for (int i = 0; i < lstB2CSJs.Count; i++)
                        {
                            // A note matches a summary row when its GSTIN equals sply_ty
                            // concatenated with rt. This works only while sply_ty still carries
                            // its three-character suffix, so the trimming further down must stay
                            // after this loop. Every matching note is applied to each row.
                            List<CDNRCDNURInvoices> lstCDNReturns = lstCDNRCDNURTemp.Where(x => x.GSTIN == lstB2CSJs[i].sply_ty + lstB2CSJs[i].rt).ToList();
                            // A summary row can receive several notes and their amounts build up,
                            // so two credit notes of 100 each lower txval by 200.
                            for (int c = 0; c < lstCDNReturns.Count; c++)
                            {
                                CDNRCDNURInvoices g1ReturnReport = lstCDNReturns[c];
                                // Notes with a null or empty PlaceofSupply are skipped entirely.
                                if (!string.IsNullOrEmpty(g1ReturnReport.PlaceofSupply))
                                {
                                    if (g1ReturnReport.Document == "CN-Sales")
                                    {
                                        // A credit note subtracts its amounts and the result keeps
                                        // its sign. For example, txval 1000 with a
                                        // note of 1200 gives -200.
                                        lstB2CSJs[i].txval = lstB2CSJs[i].txval - Convert.ToDecimal(g1ReturnReport.TaxableValue);
                                        lstB2CSJs[i].iamt = lstB2CSJs[i].iamt - Convert.ToDecimal(g1ReturnReport.IGST);
                                        lstB2CSJs[i].camt = lstB2CSJs[i].camt - Convert.ToDecimal(g1ReturnReport.CGST);
                                        lstB2CSJs[i].samt = lstB2CSJs[i].samt - Convert.ToDecimal(g1ReturnReport.SGST);
                                        lstB2CSJs[i].csamt = lstB2CSJs[i].csamt - Convert.ToDecimal(g1ReturnReport.Cess);
                                    }
                                    else if (g1ReturnReport.Document == "DN-Sales")
                                    {
                                        // A debit note adds its amounts, so txval 1000 with a note
                                        // of 200 gives 1200. A note whose Document is neither
                                        // "CN-Sales" nor "DN-Sales" changes nothing.
                                        lstB2CSJs[i].txval = lstB2CSJs[i].txval + Convert.ToDecimal(g1ReturnReport.TaxableValue);
                                        lstB2CSJs[i].iamt = lstB2CSJs[i].iamt + Convert.ToDecimal(g1ReturnReport.IGST);
                                        lstB2CSJs[i].camt = lstB2CSJs[i].camt + Convert.ToDecimal(g1ReturnReport.CGST);
                                        lstB2CSJs[i].samt = lstB2CSJs[i].samt + Convert.ToDecimal(g1ReturnReport.SGST);
                                        lstB2CSJs[i].csamt = lstB2CSJs[i].csamt + Convert.ToDecimal(g1ReturnReport.Cess);
                                    }
                                }
                            }
                        }
                    }
                }
                // Takes a copy of the adjusted list for output. The trims below run only now
                // because the note matching above compares against the untrimmed sply_ty.
                List<TelsaRix.Schema.Models.GSTR1.B2CSJs> lstb2cs = lstB2CSJs.ToList();
                // Drops the last three characters of sply_ty. A value shorter than three
                // characters throws and sends control to the catch block.
                lstb2cs.ForEach(x => x.sply_ty = x.sply_ty.Substring(0, x.sply_ty.Length - 3));
                // pos keeps only its first two characters, so "07xx" becomes "07". A shorter value
                // throws.
                lstb2cs.ForEach(x => x.pos = x.pos.Substring(0, 2));
                // The final order is by sply_ty, ties by pos, then by rt, because the last OrderBy
                // is the primary key of a stable sort.
                lstb2cs = lstb2cs.OrderBy(x => x.rt).OrderBy(x => x.pos).OrderBy(x => x.sply_ty).ToList();
                #endregion B2CS

                #region AT

                List<ATJs> lstATJs = new List<ATJs>();
                // Only advances with RevisedInvoice false are summarised.
                List<ATInvoices> lstG1AT = lstATUploadJs.Where(x => x.RevisedInvoice == false).ToList();
                if (lstG1AT.Count() > 0)
                {
                    // Produces one ATJs for each distinct PosCode and Rate pair. Each has a single
                    // item holding the summed adjusted amount, IGST and cess for that pair, so two
                    // rates for one place give two entries with the same pos.
                    lstATJs = lstG1AT.GroupBy(g => new { g.PosCode, g.Rate }).Select(ob => new ATJs() { pos = ob.Key.PosCode, itms = new List<ATItmsJs>() { new ATItmsJs() {rt= Convert.ToDecimal(ob.Key.Rate), ad_amt = Convert.ToDecimal(ob.Sum(s => s.GrossAdvAdjusted)), iamt = Convert.ToDecimal(ob.Sum(s => s.IGST)), csamt = Convert.ToDecimal(ob.Sum(s => s.Cess)) } } }).ToList();
                    // Only iamt is rounded, to two places under Math.Round's default to-even rule,
                    // so 10.125 becomes 10.12. ad_amt and csamt keep their full sums.
                    lstATJs.ForEach(x => x.itms.ForEach(x1 => x1.iamt = Math.Round(x1.iamt, 2)));
                    // pos is cut to two characters after grouping. PosCodes that share their first
                    // two characters but differ later therefore stay separate entries with an
                    // equal pos.
                    lstATJs.ForEach(x => x.pos = x.pos.Substring(0, 2));
                    // Ordered by the trimmed pos only. Entries with the same pos keep their
                    // grouping order.
                    lstATJs = lstATJs.OrderBy(x => x.pos).ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.ATADJJs> lstATADJJs = new List<TelsaRix.Schema.Models.GSTR1.ATADJJs>();
                // Adjusted advances go through the same filter, grouping by PosCode and Rate, iamt
                // rounding and pos trimming as the advances above.
                List<ATADJInvoices> lstG1ATADJ = lstATADJUploadJs.Where(x => x.RevisedInvoice == false).ToList();
                if (lstG1ATADJ.Count() > 0)
                {
                    lstATADJJs = lstG1ATADJ.GroupBy(g => new { g.PosCode, g.Rate }).Select(ob => new ATADJJs() { pos = ob.Key.PosCode, itms = new List<ATADJItmsJs>() { new ATADJItmsJs() { rt = ob.Key.Rate, ad_amt = ob.Sum(s => s.GrossAdvAdjusted), iamt = ob.Sum(s => s.IGST), csamt = ob.Sum(s => s.Cess) } } }).ToList();
                    lstATADJJs.ForEach(x => x.itms.ForEach(x1 => x1.iamt = Math.Round(x1.iamt, 2)));
                    lstATADJJs.ForEach(x => x.pos = x.pos.Substring(0, 2));
                    lstATADJJs = lstATADJJs.OrderBy(x => x.pos).ToList();
                }

                #endregion AT

                #region CDN
                List<TelsaRix.Schema.Models.GSTR1.CDNRJs> lstCDNR = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs>();
                // Uncancelled notes come first and cancelled ones after, so every row of
                // lstCDNRUploadJs is taken. The order only decides which duplicate First keeps
                // below.
                List<CDNRCDNURInvoices> lstCDNR3B1Temp = lstCDNRUploadJs.Where(x => x.IsStripeCanceled == false).ToList();
                lstCDNR3B1Temp = lstCDNR3B1Temp.Concat(lstCDNRUploadJs.Where(x=>x.IsStripeCanceled == true).ToList()).ToList();
                if (lstCDNR3B1Temp.Count() > 0)
                {
                    lstCDNR3B1Temp.ForEach(x => x.ActualVoucherNo = x.VoucherNo);
                    // Removes duplicates on thirteen fields, including IGST, IsRevised,
                    // IsStripeCanceled and Period. A cancelled and an uncancelled copy of the same
                    // note therefore stay as two rows.
                    List<CDNRCDNURInvoices> lstcdnrroundoff = lstCDNR3B1Temp.GroupBy(g => new { g.GSTIN, g.IGST, g.IsRevised,g.IsStripeCanceled, g.Document, g.VoucherNo, g.Date, g.PartyGSTIN, g.Partyname, g.PlaceofSupply, g.OriginalInvoiceNumber, g.OriginalInvoiceDate, g.Period }).Select(s => s.First()).ToList();
                    // Each note becomes its own CDNRJs. nt_num joins Document and VoucherNo, so
                    // "CN-Sales" with "15" gives "CN-Sales15". ntty is "C" only for "CN-Sales" and
                    // "D" for any other Document. val adds CessAmount to Total when the cess is
                    // positive, so 1180 and 20 give 1200. Unlike B2B, lines with GSTRate "-1" are
                    // kept, as num 1 with txval from Amount and all rates and taxes zero.
                    lstCDNR = lstcdnrroundoff.Select(s => new TelsaRix.Schema.Models.GSTR1.CDNRJs()
                    {
                        ctin = s.PartyGSTIN,
                        nt = new List<CDNNotesJs>
                               { new CDNNotesJs() { nt_num=s.Document+s.VoucherNo,
                                nt_dt= s.Date,
                                ntty=s.Document == "CN-Sales" ? "C" : "D",
                                p_gst = s.IsRevised == false ? "N" : "Y",
                                rsn = s.Reason,
                                inum = s.OriginalInvoiceNumber,
                                idt = s.OriginalInvoiceDate,
                                val = Convert.ToDouble(s.CessAmount)>0? Convert.ToDecimal(s.Total)+Convert.ToDecimal(s.CessAmount):Convert.ToDecimal(s.Total),
                                pos = DradeVel.BL.GetStateCode.StateCode(s.PlaceofSupply),
                                rchrg = s.ReverseCharge,
                                inv_typ = "R",
                                itms= lstDVGST.Where(w=>w.VoucherNo==s.VoucherNo && w.VoucherType==s.VoucherType).Select(l=>new CDNItemsJs() {
                                    num = l.GSTRate == "-1" ? 1 : Convert.ToInt32(l.GSTRate),
                                    itm_det = new CDNItemDetJs() { txval = l.GSTRate == "-1" ? l.Amount : l.TaxableValue, rt = l.GSTRate == "-1" ? 0 : l.RateofIGST, iamt = l.GSTRate == "-1" ? 0 : l.IGST, camt = l.GSTRate == "-1" ? 0 : l.CGST, samt = l.GSTRate == "-1" ? 0 : l.SGST, csamt = l.GSTRate == "-1" ? 0 : l.Cess }
                                }).ToList()
                               }},
                    }).ToList();
                    // Ordered by nt_num, ties by nt_dt.
                    lstCDNR = lstCDNR.OrderBy(ob => ob.nt[0].nt_dt).OrderBy(x => x.nt[0].nt_num).ToList();
                }

                // Registered-note credit rows from lstDVGST use VoucherNo alone as nt_num. ntty is
                // "C" when VoucherType is 9 and "D" otherwise. pos is "00", there is no reason,
                // and there is one item of Amount.
                List<GSTR1Report> lstG1Cdnr = lstDVGST.Where(x => x.IsCDNRCredit == true).ToList();
                lstCDNR = lstCDNR.Concat(lstG1Cdnr.Select(s => new TelsaRix.Schema.Models.GSTR1.CDNRJs()
                {
                    ctin = s.PartyGstNo,
                    nt = new List<CDNNotesJs>
                               { new CDNNotesJs() { nt_num=s.VoucherNo,
                                     nt_dt= s.Date,
                                     ntty=s.VoucherType==9 ? "C" : "D",
                                     p_gst = s.IsRevised == false ? "N" : "Y",
                                     inum = s.OriginalInvoiceNumber,
                                     idt = s.OriginalInvoiceDate,
                                     val = Convert.ToDecimal(s.Amount),
                                     pos = "00",
                                     rchrg = "N",
                                     inv_typ = "R",
                                     itms= new List<CDNItemsJs>() { new CDNItemsJs() { num = 1, itm_det = new CDNItemDetJs() { txval = s.Amount}}}
                               }},
                }).ToList()).ToList();
                // Sorted again so the added rows fall in nt_num order among the uploaded notes.
                lstCDNR = lstCDNR.OrderBy(ob => ob.nt[0].nt_dt).OrderBy(x => x.nt[0].nt_num).ToList();

                List<TelsaRix.Schema.Models.GSTR1.CDNURJs> lstCDNUR = new List<TelsaRix.Schema.Models.GSTR1.CDNURJs>();
                // Uncancelled notes come from lstCDNURUploadJsB2CL. The cancelled ones added next
                // come from a different list, lstFocusCDNURJs, and only when they are credit
                // notes.
                List<CDNRCDNURInvoices> lstCDNUR3B1Temp = lstCDNURUploadJsB2CL.Where(x => x.IsStripeCanceled == false).ToList();
                lstCDNUR3B1Temp = lstCDNUR3B1Temp.Concat(lstFocusCDNURJs.Where(x=>x.Document == "CN-Sales" && x.IsStripeCanceled == true).ToList()).ToList();

                if (lstCDNUR3B1Temp.Count() > 0)
                {
                    lstCDNUR3B1Temp.ForEach(x => x.ActualVoucherNo = x.VoucherNo);
                    // This key holds no GSTIN or party GSTIN. Notes are told apart by voucher,
                    // date, party name and the other fields listed.
                    List<CDNRCDNURInvoices> lstcdnurroundoff = lstCDNUR3B1Temp.GroupBy(g => new { g.IGST, g.VoucherNo, g.IsRevised,g.IsStripeCanceled, g.Document, g.Date, g.Partyname, g.PlaceofSupply, g.OriginalInvoiceNumber, g.OriginalInvoiceDate, g.Period }).Select(s => s.First()).ToList();
                    // Built like the registered notes, but with typ "B2CL", no ctin, no rchrg or
                    // inv_typ, and items that carry IGST and cess but no CGST or SGST.
                    lstCDNUR = lstcdnurroundoff.Select(s => new TelsaRix.Schema.Models.GSTR1.CDNURJs()
                    {
                        nt = new List<CDNNotesJs>
                               { new CDNNotesJs() { nt_num=s.Document+s.VoucherNo,
                                     nt_dt= s.Date,
                                     ntty=s.Document == "CN-Sales" ? "C" : "D",
                                     typ = "B2CL",
                                     p_gst = s.IsRevised == false ? "N" : "Y",
                                     rsn = s.Reason,
                                     inum = s.OriginalInvoiceNumber,
                                     idt = s.OriginalInvoiceDate,
                                     val = Convert.ToDouble(s.CessAmount)>0? Convert.ToDecimal(s.Total)+Convert.ToDecimal(s.CessAmount):Convert.ToDecimal(s.Total),
                                     pos = DradeVel.BL.GetStateCode.StateCode(s.PlaceofSupply),
                                     itms= lstDVGST.Where(w=>w.VoucherNo==s.VoucherNo && w.VoucherType==s.VoucherType).Select(l=>new CDNItemsJs() { num = l.GSTRate=="-1" ? 1 : Convert.ToInt32(l.GSTRate), itm_det = new CDNItemDetJs() { txval = l.GSTRate == "-1" ? l.Amount : l.TaxableValue, rt = l.GSTRate == "-1" ? 0 : l.RateofIGST, iamt = l.GSTRate == "-1" ? 0 : l.IGST, csamt = l.GSTRate == "-1" ? 0 : l.Cess }}).ToList()
                               }},
                    }).ToList();
                    lstCDNUR = lstCDNUR.OrderBy(ob => ob.nt[0].nt_dt).OrderBy(x => x.nt[0].nt_num).ToList();
                }

                // Only non-revised IsCDNUCredit rows are added, so p_gst below is always "N". typ
                // is "B2CS". pos is "00" when PartyState is the empty string, otherwise the state
                // code of PartyState.
                List<GSTR1Report> lstG1Cdnu = lstDVGST.Where(x => x.IsCDNUCredit == true && x.IsRevised == false).ToList();
                lstCDNUR = lstCDNUR.Concat(lstG1Cdnu.Select(s => new TelsaRix.Schema.Models.GSTR1.CDNURJs()
                {
                    nt = new List<CDNNotesJs>
                               { new CDNNotesJs() { nt_num=s.VoucherNo,
                                     nt_dt= s.Date,
                                     ntty=s.VoucherType==9 ? "C" : "D",
                                     typ = "B2CS",
                                     p_gst = s.IsRevised == false ? "N" : "Y",
                                     inum = s.OriginalInvoiceNumber,
                                     idt = s.OriginalInvoiceDate,
                                     val = Convert.ToDecimal(s.Amount),
                                     pos = s.PartyState == "" ? "00" : DradeVel.BL.GetStateCode.StateCode(s.PartyState),
                                     itms= new List<CDNItemsJs>() { new CDNItemsJs() { num = 1, itm_det = new CDNItemDetJs() { txval = s.Amount}}}
                               }},
                }).ToList()).ToList();
                // Final order by nt_num, ties by nt_dt.
                lstCDNUR = lstCDNUR.OrderBy(ob => ob.nt[0].nt_dt).OrderBy(x => x.nt[0].nt_num).ToList();
                #endregion CDN

                #region HSN
                List<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs> lstHsnJs = new List<HSNsummaryJs>();
                List<G2ExcelHSN> lsthsn = new List<G2ExcelHSN>();

                // The HSN summary is built only when checked rows exist in the unsynced grid and
                // lstHSNTempJs has rows. Otherwise lsthsn stays empty, and sales returns alone
                // never produce an HSN entry.
                if (lstData != null && lstData.Count > 0 && lstHSNTempJs != null && lstHSNTempJs.Count > 0)
                {

                        // Keeps sales-return rows whose quantity or taxable value is non-zero.
                        // TotalValue is the taxable value plus all four taxes, so taxable 1000
                        // with IGST 180 gives 1180.
                        List<G2ExcelHSN> lstHSNSalReturnsTemp = lstHSNSalReturnsTempJs.Where(c => c.Qty != 0 || c.Taxable != 0).Select(x => new G2ExcelHSN
                    {
                        HSN = x.HSN,
                        Description = x.Description,
                        UQC = x.UQC,
                        TotalQuantity = Convert.ToDouble(x.Qty),
                        TotalValue = x.Taxable + x.IGST + x.CGST + x.SGST + x.Cess,
                        TaxableValue = x.Taxable,
                        IGST = x.IGST,
                        CGST = x.CGST,
                        SGST = x.SGST,
                        Cess = x.Cess
                    }).ToList();

                    List<B2BB2CEXPInvoices> lstHSNTemp = new List<B2BB2CEXPInvoices>();
                    lstHSNTemp = lstHSNTempJs.Where(x => x.IsUploaded == false && x.IsCancelled == false && x.Amount != 0).ToList();
                    // Pending rows with a non-zero amount are taken first. From uploaded rows,
                    // only those not cancelled are added.
                    lstHSNTemp = lstHSNTemp.Concat(lstHSNTempJs.Where(x=>x.Amount != 0 && x.IsCancelled == false && x.IsUploaded == true).ToList()).ToList();

                    if (lstHSNTemp.Count > 0)
                    {
                        List<B2BB2CEXPInvoices> lstgrid3b2hsn = lstHSNTemp.ToList();
                        if (lstgrid3b2hsn.Count > 0)
                        {
                            //removing product name from grid
                            foreach (B2BB2CEXPInvoices BB2CEXP in lstgrid3b2hsn)
                            {
                                // Product and Description are blanked on every row before
                                // grouping. Rows that differ only in those texts then fall into
                                // one HSN, UQC and rate group, so this must run before the GroupBy
                                // below.
                                BB2CEXP.Product = "";
                                BB2CEXP.Description = "";
                            }
                            foreach (G2ExcelHSN gelHSN in lstHSNSalReturnsTemp)
                            {
                                // Returns get the same blank Description. Otherwise the HSN, UQC
                                // and Description match at the subtraction step would never find
                                // the blanked sales rows.
                                gelHSN.Description = "";
                            }

                            // Sales rows are summed per HSN, UQC and rate, with Description now
                            // empty for all. TotalValue is taxable plus IGST, CGST, SGST and cess.
                            var rawhsns = lstgrid3b2hsn.GroupBy(x => new { x.HSN, x.Description, x.UQC, x.Rate }).Select(x => new G2ExcelHSN
                            {
                                HSN = x.Key.HSN,
                                Description = x.Key.Description,
                                UQC = x.Key.UQC,
                                TotalQuantity = Convert.ToDouble(x.Sum(s => s.Qty)),
                                TotalValue = x.Sum(s => s.TAXABLE) + x.Sum(s => s.IGST) + x.Sum(s => s.CGST) + x.Sum(s => s.SGST) + x.Sum(s => s.Cess),
                                TaxableValue = x.Sum(s => s.TAXABLE),
                                IGST = x.Sum(s => s.IGST),
                                CGST = x.Sum(s => s.CGST),
                                SGST = x.Sum(s => s.SGST),
                                Cess = x.Sum(s => s.Cess)
                            }).ToList();
                            if (lstHSNSalReturnsTemp.Count > 0)
                            {
                                // When returns exist, the per-rate rows are merged again per HSN
                                // and UQC. Without this, a return would be subtracted once from
                                // every rate row of its HSN.
                                rawhsns = rawhsns.GroupBy(x => new { x.HSN, x.Description, x.UQC }).Select(x => new G2ExcelHSN
                                {
                                    HSN = x.Key.HSN,
                                    Description = x.Key.Description,
                                    UQC = x.Key.UQC,
                                    TotalQuantity = x.Sum(s => s.TotalQuantity),
                                    TotalValue = x.Sum(s => s.TotalValue),
                                    TaxableValue = x.Sum(s => s.TaxableValue),
                                    IGST = x.Sum(s => s.IGST),
                                    CGST = x.Sum(s => s.CGST),
                                    SGST = x.Sum(s => s.SGST),
                                    Cess = x.Sum(s => s.Cess)
                                }).ToList();

                                // Returns are merged on the same key so that each HSN and UQC is
                                // reduced once, by its full return total.
                                lstHSNSalReturnsTemp = lstHSNSalReturnsTemp.GroupBy(x => new { x.HSN, x.Description, x.UQC }).Select(x => new G2ExcelHSN
                                {
                                    HSN = x.Key.HSN,
                                    Description = x.Key.Description,
                                    UQC = x.Key.UQC,
                                    TotalQuantity = x.Sum(s => s.TotalQuantity),
                                    TotalValue = x.Sum(s => s.TotalValue),
                                    TaxableValue = x.Sum(s => s.TaxableValue),
                                    IGST = x.Sum(s => s.IGST),
                                    CGST = x.Sum(s => s.CGST),
                                    SGST = x.Sum(s => s.SGST),
                                    Cess = x.Sum(s => s.Cess)
                                }).ToList();

                                // Each return total is taken off the matching sales row, so sales
                                // of quantity 10 and taxable 1000 against a return of 2 and 200
                                // leave 8 and 800. A return with no matching sales HSN is dropped
                                // rather than added as a negative row. Returns larger than sales
                                // leave negative figures.
                                for (int j = 0; j < lstHSNSalReturnsTemp.Count; j++)
                                {
                                    List<G2ExcelHSN> g2ExcelHSNs = new List<G2ExcelHSN>();
                                    g2ExcelHSNs = rawhsns.Where(x => x.HSN == lstHSNSalReturnsTemp[j].HSN && x.UQC == lstHSNSalReturnsTemp[j].UQC && x.Description == lstHSNSalReturnsTemp[j].Description).ToList();
                                    foreach (var v in g2ExcelHSNs)
                                    {
                                        v.TotalQuantity = v.TotalQuantity - lstHSNSalReturnsTemp[j].TotalQuantity;
                                        v.TotalValue = v.TotalValue - lstHSNSalReturnsTemp[j].TotalValue;
                                        v.TaxableValue = v.TaxableValue - lstHSNSalReturnsTemp[j].TaxableValue;
                                        v.IGST = v.IGST - lstHSNSalReturnsTemp[j].IGST;
                                        v.CGST = v.CGST - lstHSNSalReturnsTemp[j].CGST;
                                        v.SGST = v.SGST - lstHSNSalReturnsTemp[j].SGST;
                                        v.Cess = v.Cess - lstHSNSalReturnsTemp[j].Cess;
                                    }
                                }
                            }
                            // When no returns were present, this grouping merges the per-rate
                            // rows. After the return branch the keys are already unique, so it
                            // only rebuilds the rows.
                            lsthsn = rawhsns.GroupBy(x => new { x.HSN, x.Description, x.UQC }).Select(x => new G2ExcelHSN
                            {
                                HSN = x.Key.HSN,
                                Description = x.Key.Description,
                                UQC = x.Key.UQC,
                                TotalQuantity = x.Sum(s => s.TotalQuantity),
                                TotalValue = x.Sum(s => s.TotalValue),
                                TaxableValue = x.Sum(s => s.TaxableValue),
                                IGST = x.Sum(s => s.IGST),
                                CGST = x.Sum(s => s.CGST),
                                SGST = x.Sum(s => s.SGST),
                                Cess = x.Sum(s => s.Cess)

                            }).ToList();
                        }
                        else if (lstHSNSalReturnsTemp.Count > 0)
                        {
                            lsthsn = lstHSNSalReturnsTemp.GroupBy(x => new { x.HSN, x.Description, x.UQC }).Select(x => new G2ExcelHSN
                            {
                                HSN = x.Key.HSN,
                                Description = x.Key.Description,
                                UQC = x.Key.UQC,
                                TotalQuantity = x.Sum(s => s.TotalQuantity),
                                TotalValue = x.Sum(s => s.TotalValue),
                                TaxableValue = x.Sum(s => s.TaxableValue),
                                IGST = x.Sum(s => s.IGST),
                                CGST = x.Sum(s => s.CGST),
                                SGST = x.Sum(s => s.SGST),
                                Cess = x.Sum(s => s.Cess)

                            }).ToList();
                        }
                    }
                }

                // Every HSN row gets num "1" and all four rate fields 0. The amounts, quantity and
                // value are converted to decimal from the summed figures.
                lstHsnJs = lsthsn.Select(x => new TelsaRix.Schema.Models.GSTR1.HSNsummaryJs()
                {
                    num = "1",
                    hsn_sc = x.HSN,
                    uqc = x.UQC,
                    txval = Convert.ToDecimal(x.TaxableValue),
                    irt = 0,
                    iamt = Convert.ToDecimal(x.IGST),
                    crt = 0,
                    camt = Convert.ToDecimal(x.CGST),
                    srt = 0,
                    samt = Convert.ToDecimal(x.SGST),
                    csrt = 0,
                    csamt = Convert.ToDecimal(x.Cess),
                    qty = Convert.ToDecimal(x.TotalQuantity),
                    val = Convert.ToDecimal(x.TotalValue)
                }).ToList();

                #endregion HSN

                #region NIL Rated
                List<TelsaRix.Schema.Models.GSTR1.NILJs> lstNIL = new List<TelsaRix.Schema.Models.GSTR1.NILJs>();
                // Nil-rated, exempt and non-GST figures come only from lstExempInvoicesJs.
                if (lstExempInvoicesJs.Count > 0)
                {
                    List<B2BB2CEXPInvoices> lstinv = lstExempInvoicesJs.ToList() ;
                    List<B2BB2CEXPInvoices> lstregistered = new List<B2BB2CEXPInvoices>();
                    // A row counts as registered when its GSTIN is not null, empty or a single
                    // space. Of the remaining rows, those with such a PartyGSTIN are added too.
                    // Rows with neither are left out of every figure below, and nothing is
                    // produced when no row qualifies.
                    List<B2BB2CEXPInvoices> lstexmptreg = lstinv.Where(l => l.GSTIN != null && l.GSTIN != "" && l.GSTIN != " ").ToList();
                    lstregistered = lstregistered.Concat(lstexmptreg).ToList();
                    // Except also drops duplicate rows. That matters only for the PartyGSTIN check
                    // that follows.
                    lstinv =lstinv.Except(lstexmptreg).ToList();
                    lstregistered = lstregistered.Concat(lstinv.Where(l => l.PartyGSTIN != null && l.PartyGSTIN != "" && l.PartyGSTIN != " ").ToList()).ToList();
                    if (lstregistered.Count > 0)
                    {
                        ExcelEXEMP objEXE = new ExcelEXEMP();
                        ExcelEXEMP objEXEms = new ExcelEXEMP();
                        ExcelEXEMPDetails objEXENilrated = new ExcelEXEMPDetails();
                        ExcelEXEMPDetails objEXENR = new ExcelEXEMPDetails();
                        ExcelEXEMPDetails objEXEEX = new ExcelEXEMPDetails();
                        ExcelEXEMPDetails objEXENG = new ExcelEXEMPDetails();
                        // A row is intra-state when its state code (iPlaceofSupply) equals the
                        // company's state code the screen resolved for the period (iPrefPlaceofSupply).
                        // Every other row is treated as inter-state.
                        objEXENilrated.NilRated = lstregistered.Where(x =>  x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.Nilrated)+lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).ToList().Where(d => d.HSN == "9997").Sum(x => x.Amount);
                        // Exempted sums Exempted over a subset, adds the total Amount, and takes
                        // away the total Nilrated. The subset is rows with HSN other than "9997"
                        // when OrgID equals G2BD and intra-state rows exist, else rows with HSN
                        // "9997"; && binds tighter than ?:. With rows A and B and another OrgID
                        // this gives 0 + 700 - 100 = 600. With G2BD it gives 50 + 700 - 100 = 650.
                        objEXENilrated.Exempted = lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).ToList().Where(d => OrgID == (int)global::Focus.Common.ModuleDradeVel.G2BD && lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).ToList().Count() > 0 ? d.HSN != "9997" : d.HSN == "9997").Sum(x => x.Exempted) + lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.Amount) - lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.Nilrated);
                        objEXENilrated.NonGST = lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.NonGST);
                        // The inter-state figures use the same formulas over rows whose
                        // iPlaceofSupply differs from iPrefPlaceofSupply.
                        objEXENR.NilRated = lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.Nilrated) + lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).ToList().Where(d => d.HSN == "9997").Sum(x => x.Amount);
                        objEXENR.Exempted = lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).ToList().Where(d => OrgID == (int)global::Focus.Common.ModuleDradeVel.G2BD && lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).ToList().Count() >0 ? d.HSN != "9997" : d.HSN == "9997").Sum(x => x.Exempted) + lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.Amount) - lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.Nilrated);
                        objEXENR.NonGST = lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.NonGST);
                        // objEXEEX is computed over the intra-state rows and objEXENG over the
                        // inter-state rows, using the same three formulas.
                        objEXEEX.NilRated = lstregistered.Where(x =>  x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.Nilrated)+lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).ToList().Where(d => d.HSN == "9997").Sum(x => x.Amount);
                        objEXEEX.Exempted = lstregistered.Where(x =>  x.iPlaceofSupply == iPrefPlaceofSupply).ToList().Where(d =>OrgID == (int)global::Focus.Common.ModuleDradeVel.G2BD && lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).ToList().Count() > 0 ? d.HSN != "9997" : d.HSN == "9997").Sum(x => x.Exempted) + lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.Amount) - lstregistered.Where(x => x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.Nilrated);
                        objEXEEX.NonGST = lstregistered.Where(x =>  x.iPlaceofSupply == iPrefPlaceofSupply).Sum(x => x.NonGST);
                        objEXENG.NilRated = lstregistered.Where(x =>  x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.Nilrated) + lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).ToList().Where(d => d.HSN == "9997").Sum(x => x.Amount);
                        objEXENG.Exempted = lstregistered.Where(x =>  x.iPlaceofSupply != iPrefPlaceofSupply).ToList().Where(d => OrgID == (int)global::Focus.Common.ModuleDradeVel.G2BD && lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).ToList().Count() > 0 ? d.HSN != "9997" : d.HSN == "9997").Sum(x => x.Exempted) + lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.Amount) - lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.Nilrated);
                        objEXENG.NonGST = lstregistered.Where(x => x.iPlaceofSupply != iPrefPlaceofSupply).Sum(x => x.NonGST);
                        // The four detail objects are assigned as follows: objEXENilrated is
                        // intra-state registered, objEXEEX intra-state unregistered, objEXENR
                        // inter-state registered and objEXENG inter-state unregistered.
                        objEXE.IntraStateRegisteredExemp = objEXENilrated;
                        objEXE.IntraStateUnRegisteredExemp = objEXEEX;
                        objEXE.InterStateRegisteredExemp = objEXENR;
                        objEXE.InterStateUnRegisteredExemp = objEXENG;
                        if (objEXE != null)
                        {
                            objEXEms = objEXE;
                            // Whenever registered rows exist, four NIL rows are added in the fixed
                            // order INTRB2B, INTRB2C, INTRAB2B, INTRAB2C. Each takes its amounts
                            // from the matching inter- or intra-state detail.
                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(objEXEms.InterStateRegisteredExemp.NilRated), expt_amt = Convert.ToDecimal(objEXEms.InterStateRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(objEXEms.InterStateRegisteredExemp.NonGST), sply_ty = "INTRB2B" });
                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(objEXEms.InterStateUnRegisteredExemp.NilRated), expt_amt = Convert.ToDecimal(objEXEms.InterStateUnRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(objEXEms.InterStateUnRegisteredExemp.NonGST), sply_ty = "INTRB2C" });
                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(objEXEms.IntraStateRegisteredExemp.NilRated), expt_amt = Convert.ToDecimal(objEXEms.IntraStateRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(objEXEms.IntraStateRegisteredExemp.NonGST), sply_ty = "INTRAB2B" });
                            lstNIL.Add(new TelsaRix.Schema.Models.GSTR1.NILJs() { nil_amt = Convert.ToDecimal(objEXEms.IntraStateUnRegisteredExemp.NilRated), expt_amt = Convert.ToDecimal(objEXEms.IntraStateUnRegisteredExemp.Exempted), ngsup_amt = Convert.ToDecimal(objEXEms.IntraStateUnRegisteredExemp.NonGST), sply_ty = "INTRAB2C" });
                        }
                    }
                }
                #endregion NIL Rated

                #region DOCS

                // Only vouchers not marked cancelled enter the document-series counts.
                List<VoucherDocs> lstVc = lstVoucherDocsJs.Where(x => x.IsCancelled == false).ToList();
                List<ExcelDocs> lstExcelDocs = new List<ExcelDocs>();
                #region Invoices Series
                if (lstVc.Count > 0)
                {
                    List<VoucherDocs> lstTempVDc = lstVc.ToList();
                    // Series are built one voucher type at a time. lstVoucherPrefix is reset for
                    // each type, so a prefix shared by two types yields a separate series for
                    // each.
                    List<int> lstVchType = lstVc.Select(x => x.VoucherType).Distinct().ToList();
                    List<string> lstVoucherPrefix = new List<string>();
                    for (int k = 0; k < lstVchType.Count; k++)
                    {
                        lstVoucherPrefix = new List<string>();
                        List<VoucherDocs> lstFilteredVDocs = lstTempVDc.Where(x => x.VoucherType == lstVchType[k]).ToList();
                        // Vouchers whose number contains "SR-" or "SI-" are handled apart and
                        // ordered by ReferenceId parsed as an integer. A non-numeric ReferenceId
                        // throws and ends in the catch block.
                        List<VoucherDocs> lstSriSai = lstFilteredVDocs.Where(x => x.VoucherNo.Contains("SR-") || x.VoucherNo.Contains("SI-")).OrderBy(ob => Convert.ToInt32(ob.ReferenceId)).ToList();
                        if (lstSriSai.Count > 0)
                        {
                            // The nature of the first voucher in ReferenceId order picks the
                            // branch for the whole SR-/SI- set of this type.
                            if (lstSriSai[0].NatureofDocument == "Outward Supply")
                            {

                                // "SR-" numbers are reported as invoices for outward supply and
                                // "SI-" numbers as revised invoices. From and To are the first and
                                // last voucher in ReferenceId order. TotalVouchers counts distinct
                                // voucher numbers.
                                List<VoucherDocs> lstReregSale = lstSriSai.Where(x => x.VoucherNo.Contains("SR-")).OrderBy(ob => Convert.ToInt32(ob.ReferenceId)).ToList();
                                List<VoucherDocs> lstSai = lstSriSai.Where(x => x.VoucherNo.Contains("SI-")).OrderBy(ob => Convert.ToInt32(ob.ReferenceId)).ToList();

                                if (lstReregSale.Count > 0)
                                {
                                    lstExcelDocs.Add(new ExcelDocs()
                                    {
                                        NatureofDocument = "Invoices for outward supply",
                                        VoucherNoFrom = lstReregSale[0].VoucherNo,
                                        VoucherNoTo = lstReregSale[lstReregSale.Count - 1].VoucherNo,
                                        TotalVouchers = lstReregSale.Select(x => x.VoucherNo).Distinct().Count(),
                                        CancelledVouchers = lstReregSale.Where(w => w.IsCancelled == true).Select(x => x.VoucherNo).Distinct().Count()
                                    });
                                }
                                if (lstSai.Count > 0)
                                {
                                    lstExcelDocs.Add(new ExcelDocs()
                                    {
                                        NatureofDocument = "Revised Invoice",
                                        VoucherNoFrom = lstSai[0].VoucherNo,
                                        VoucherNoTo = lstSai[lstSai.Count - 1].VoucherNo,
                                        TotalVouchers = lstSai.Select(x => x.VoucherNo).Distinct().Count(),
                                        CancelledVouchers = lstSai.Where(w => w.IsCancelled == true).Select(x => x.VoucherNo).Distinct().Count()
                                    });
                                }
                            }
                            else
                            {
                                string sNatureofDocument = string.Empty;
                                // "Advance Tax" is reported as "Receipt Voucher"; any other nature
                                // is reported as it stands.
                                if (lstSriSai[0].NatureofDocument == "Advance Tax") { sNatureofDocument = "Receipt Voucher"; } else { sNatureofDocument = lstSriSai[0].NatureofDocument; }
                                lstExcelDocs.Add(new ExcelDocs()
                                {
                                    NatureofDocument = sNatureofDocument,
                                    VoucherNoFrom = lstSriSai[0].VoucherNo,
                                    VoucherNoTo = lstSriSai[lstSriSai.Count - 1].VoucherNo,
                                    TotalVouchers = lstSriSai.Select(x => x.VoucherNo).Distinct().Count(),
                                    CancelledVouchers = lstSriSai.Where(w => w.IsCancelled == true).Select(x => x.VoucherNo).Distinct().Count()
                                });
                            }
                        }
                        // The remaining vouchers are ordered by ReferenceId itself, without the
                        // integer parse used above.
                        List<VoucherDocs> lstOtherDocs = lstFilteredVDocs.Where(x => !x.VoucherNo.Contains("SR-") && !x.VoucherNo.Contains("SI-")).OrderBy(ob => ob.ReferenceId).ToList();

                        for (int i = 0; i < lstOtherDocs.Count; i++)
                        {
                            bool isprefexists = false;
                            string spref = string.Empty;
                            string sVoucherNo = lstOtherDocs[i].VoucherNo;
                            // Non-empty prefixes returned by GetAlphaNumericPrefix are collected
                            // once each, in first-seen order. The inner loop body cannot run while
                            // the list is empty, so the first prefix is always added.
                            spref = GetAlphaNumericPrefix(sVoucherNo);
                            if (!string.IsNullOrEmpty(spref))
                            {
                                //Checking for pref exists
                                for (int k1 =0;k1<lstVoucherPrefix.Count;k1++)
                                {
                                    if (lstVoucherPrefix.Any(x=>x== spref))
                                    {
                                        isprefexists = true;
                                        break;
                                    }
                                }
                                if (isprefexists == false)
                                {
                                    lstVoucherPrefix.Add(spref);
                                }
                            }
                        }
                        //Series of Doc Nos by prefix
                        if(lstVoucherPrefix.Count > 0)
                        {
                            for (int j = 0; j < lstVoucherPrefix.Count; j++)
                            {
                                // Vouchers starting with the prefix are sorted as text, so From
                                // and To follow text order. For example, INV1, INV10, INV2 ...
                                // INV9 gives From INV1 and To INV9.
                                List<VoucherDocs> lstByPref = lstOtherDocs.Where(x=>x.VoucherNo.StartsWith(lstVoucherPrefix[j])).OrderBy(x=>x.VoucherNo).ToList();
                                if (lstByPref.Count > 0)
                                {
                                    // Keeps only numbers whose text without the prefix is all
                                    // digits, which separates overlapping prefixes. Under prefix
                                    // "A", "AB12" becomes "B12" and is dropped from the "A"
                                    // series. Replace removes every occurrence of the prefix, not
                                    // only the leading one.
                                    lstByPref = lstByPref.Where(x => x.VoucherNo.Replace(lstVoucherPrefix[j],"").All(char.IsNumber)).OrderBy(x => x.VoucherNo).ToList();
                                    // As with the SR-/SI- set, the first voucher's nature picks
                                    // the label for the whole prefix series.
                                    if (lstByPref[0].NatureofDocument == "Outward Supply")
                                    {
                                        //supply vch type together
                                        List<VoucherDocs> lstInvc = lstByPref.Where(x => !x.VoucherNo.Contains("SR-") && !x.VoucherNo.Contains("SI-")).OrderBy(x=>x.ReferenceId).ToList();
                                        List<VoucherDocs> lstRInvc = lstByPref.Where(x => x.VoucherNo.Contains("SR-") || x.VoucherNo.Contains("SI-")).OrderBy(x => x.ReferenceId).ToList();

                                        if (lstInvc.Count > 0)
                                        {
                                            lstExcelDocs.Add(new ExcelDocs()
                                            {
                                                NatureofDocument = "Invoices for outward supply",
                                                VoucherNoFrom = lstInvc[0].VoucherNo,
                                                VoucherNoTo = lstInvc[lstInvc.Count - 1].VoucherNo,
                                                TotalVouchers = lstInvc.Select(x => x.VoucherNo).Distinct().Count(),
                                                CancelledVouchers = lstInvc.Where(w => w.IsCancelled == true).Select(x => x.VoucherNo).Distinct().Count()
                                            });
                                        }
                                        if (lstRInvc.Count > 0)
                                        {
                                            lstExcelDocs.Add(new ExcelDocs()
                                            {
                                                NatureofDocument = "Revised Invoice",
                                                VoucherNoFrom = lstRInvc[0].VoucherNo,
                                                VoucherNoTo = lstRInvc[lstRInvc.Count - 1].VoucherNo,
                                                TotalVouchers = lstRInvc.Select(x => x.VoucherNo).Distinct().Count(),
                                                CancelledVouchers = lstRInvc.Where(w => w.IsCancelled == true).Select(x => x.VoucherNo).Distinct().Count()
                                            });
                                        }
                                    }
                                    else
                                    {
                                        string sNatureofDocument = string.Empty;
                                        if (lstByPref[0].NatureofDocument == "Advance Tax") { sNatureofDocument = "Receipt Voucher"; } else { sNatureofDocument = lstByPref[0].NatureofDocument; }
                                        lstExcelDocs.Add(new ExcelDocs()
                                        {
                                            NatureofDocument = sNatureofDocument,
                                            VoucherNoFrom = lstByPref[0].VoucherNo,
                                            VoucherNoTo = lstByPref[lstByPref.Count - 1].VoucherNo,
                                            TotalVouchers = lstByPref.Select(x => x.VoucherNo).Distinct().Count(),
                                            CancelledVouchers = lstByPref.Where(w => w.IsCancelled == true).Select(x => x.VoucherNo).Distinct().Count()
                                        });
                                    }
                                }
                            }
                        }
                        
                    }
                }

                #endregion Invoices Series
                #region Del Chglis
                if (lstDeliveryNotes.Count > 0)
                {
                    // Each delivery-note voucher type is queried separately. The WHERE text names
                    // tables suffixed with GetiYearID.iYearID, filters on the voucher type, and
                    // appends the period condition from GetSEDatesQry.
                    for (int i = 0; i < lstDeliveryNotes.Count; i++)
                    {
                        string sWhr = "tCore_Header_" + DradeVel.BL.GetiYearID.iYearID + ".iVoucherType = " + lstDeliveryNotes[i].iVoucherType + " and " + sSetoffSENDT;

                        if (!string.IsNullOrEmpty(sTagMasterIds))
                        {
                            // Only digits, commas, spaces and hyphens of sTagMasterIds are kept
                            // before the text goes into the IN list. "12, 15" stays as it is, and
                            // any other character is removed.
                            string sTagIds = new string(sTagMasterIds.Where(ch => char.IsDigit(ch) || ch == ',' || ch == ' ' || ch == '-').ToArray());
                            sWhr = sWhr + " and tCore_Data_" + DradeVel.BL.GetiYearID.iYearID + ".iFaTag in (" + sTagIds + ")";
                        }
                        // The call passes the company ID, the fixed value 1, the voucher type and
                        // the WHERE text. A null or empty result adds nothing for that type.
                        List<ExcelDocsCount> objgstr1 = objBLG1.GetGSTR1ExcelDocsData(iCompId, 1, lstDeliveryNotes[i].iVoucherType, sWhr, ref sError);
                        if (objgstr1 != null)
                        {
                            if (objgstr1.Count > 0)
                            {
                                // Vouchers are grouped by name prefix. The plain "DC" group
                                // excludes the three longer prefixes, so "DCS5" goes only to the
                                // supply-on-approval group. Each group becomes rows through
                                // GetVoucherPrefixDocs with its own nature label.
                                List<ExcelDocsCount> lstDCJW = objgstr1.Where(x => x.VoucherName.StartsWith("DCJW")).OrderBy(x => x.VoucherName).ToList();
                                List<ExcelDocsCount> lstDCS = objgstr1.Where(x => x.VoucherName.StartsWith("DCS")).OrderBy(x => x.VoucherName).ToList();
                                List<ExcelDocsCount> lstDCLG = objgstr1.Where(x => x.VoucherName.StartsWith("DCLG")).OrderBy(x => x.VoucherName).ToList();
                                List<ExcelDocsCount> lstDC = objgstr1.Where(x => x.VoucherName.StartsWith("DC") && !x.VoucherName.StartsWith("DCJW") && !x.VoucherName.StartsWith("DCS") && !x.VoucherName.StartsWith("DCLG")).OrderBy(x => x.VoucherName).ToList();
                                if (lstDCJW.Count > 0)
                                {
                                    List<ExcelDocs> exceldcjw = GetVoucherPrefixDocs(lstDCJW, "Delivery Challan for job work");
                                    lstExcelDocs = lstExcelDocs.Concat(exceldcjw).ToList();
                                }
                                if (lstDCS.Count > 0)
                                {
                                    List<ExcelDocs> exceldcs = GetVoucherPrefixDocs(lstDCS, "Delivery Challan for supply on approval");
                                    lstExcelDocs = lstExcelDocs.Concat(exceldcs).ToList();
                                }
                                if (lstDCLG.Count > 0)
                                {
                                    List<ExcelDocs> exceldclg = GetVoucherPrefixDocs(lstDCLG, "Delivery Challan in case of liquid gas");
                                    lstExcelDocs = lstExcelDocs.Concat(exceldclg).ToList();
                                }
                                if (lstDC.Count > 0)
                                {
                                    List<ExcelDocs> exceldcd = GetVoucherPrefixDocs(lstDC, "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)");
                                    lstExcelDocs = lstExcelDocs.Concat(exceldcd).ToList();
                                }
                            }
                        }
                    }
                }
                #endregion Del Chglis

                // Inward purchases from unregistered persons are added as their own series when
                // the list is present and non-empty.
                if (lstPurInwardSupply != null)
                {
                    if (lstPurInwardSupply.Count > 0)
                    {
                        List<ExcelDocs> lstPurInward = GetVoucherPrefixDocs(lstPurInwardSupply, "Invoices for inward supply from unregistered person");
                        lstExcelDocs = lstExcelDocs.Concat(lstPurInward).ToList();
                    }
                }

                if (lstExcelDocs.Count > 0)
                {
                    // Each OrderBy on a bool puts false first and the sort is stable, so the last
                    // key ranks highest and a repeated name counts at its last position. Natures
                    // not named here come first. Then come job-work, approval, liquid-gas and
                    // other delivery challans, outward supply, invoice-cum-bill, revised invoice,
                    // debit and credit notes, quote, purchase order, proforma, delivery challan,
                    // payment, receipt and refund vouchers. Inward supply comes last.
                    lstExcelDocs = lstExcelDocs.OrderBy(x => x.NatureofDocument == "Invoices for outward supply").OrderBy(x => x.NatureofDocument == "Revised Invoice").
                        OrderBy(x => x.NatureofDocument == "Delivery Challan for job work").OrderBy(x => x.NatureofDocument == "Delivery Challan for supply on approval").
                        OrderBy(x => x.NatureofDocument == "Delivery Challan in case of liquid gas").OrderBy(x => x.NatureofDocument == "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)").
                        OrderBy(x => x.NatureofDocument == "Invoices for outward supply").OrderBy(x => x.NatureofDocument == "Revised Invoice").
                        OrderBy(x => x.NatureofDocument == "Invoice-cum-bill of supply").
                        OrderBy(x => x.NatureofDocument == "Revised Invoice").OrderBy(x => x.NatureofDocument == "Debit Note").OrderBy(x => x.NatureofDocument == "Credit Note").
                        OrderBy(x => x.NatureofDocument == "Quote").OrderBy(x => x.NatureofDocument == "Purchase Order").OrderBy(x => x.NatureofDocument == "Proforma Invoice").
                        OrderBy(x => x.NatureofDocument == "Delivery Challan").OrderBy(x => x.NatureofDocument == "Payment Voucher").
                        OrderBy(x => x.NatureofDocument == "Receipt Voucher").
                        OrderBy(x => x.NatureofDocument == "Refund Voucher").OrderBy(x => x.NatureofDocument == "Invoices for inward supply from unregistered person").ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.DOCsJs> lstDocs = new List<TelsaRix.Schema.Models.GSTR1.DOCsJs>();

                if (lstExcelDocs.Count > 0)
                {
                    // doc_num and num both come from GetDocNum for the nature. totnum adds
                    // cancelled to issued, so 10 issued and 2 cancelled give totnum 12, cancel 2
                    // and net_issue 10.
                    lstDocs = lstExcelDocs.Select(x => new TelsaRix.Schema.Models.GSTR1.DOCsJs()
                    {
                        doc_num = Convert.ToInt32(GetDocNum(x.NatureofDocument)),
                        docs = new List<DocsJs>() { new DocsJs() { num = Convert.ToInt32(GetDocNum(x.NatureofDocument)), from = x.VoucherNoFrom, to = x.VoucherNoTo,
                            totnum = x.CancelledVouchers>0? x.TotalVouchers+ x.CancelledVouchers:x.TotalVouchers, cancel = x.CancelledVouchers, net_issue = x.TotalVouchers } }
                    }).ToList();

                    // A null doc_num is set to 0, so the entry is stored and sorted as 0 ahead of
                    // the numbered ones.
                    lstDocs.Where(x => x.doc_num == null).ToList().ForEach(x => x.doc_num = 0);
                    
                    // A stable sort by doc_num. Entries that share a doc_num keep the nature order
                    // set above.
                    lstDocs = lstDocs.OrderBy(x => Convert.ToInt32(x.doc_num)).ToList();
                }

                List<TelsaRix.Schema.Models.GSTR1.DOCsJs> lstFinDocs = lstDocs.ToList();
                #endregion DOCS

                // Cleared here so that after the call sError holds only what the generator
                // reports.
                sError = string.Empty;
              // Every section list is converted with ToDataTable and passed in this fixed order,
              // together with objPref, the payload month and sPrefGSTIN. The generator's string is
              // returned as it is.
              string sGSTJSON = objBLG1.GenerateSaveGSTR1JSON(objPref, sPayloadMonth, sPrefGSTIN, ToDataTable<TelsaRix.Schema.Models.GSTR1.B2BJs>(lstB2BJs),
                    ToDataTable<TelsaRix.Schema.Models.GSTR1.EXPJs>(lstExpJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.B2CLJs>(lstB2CLJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.B2CSJs>(lstb2cs),
                    ToDataTable<ATJs>(lstATJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.ATADJJs>(lstATADJJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.CDNRJs>(lstCDNR), ToDataTable<TelsaRix.Schema.Models.GSTR1.CDNURJs>(lstCDNUR),
                    ToDataTable<TelsaRix.Schema.Models.GSTR1.HSNsummaryJs>(lstHsnJs), ToDataTable<TelsaRix.Schema.Models.GSTR1.NILJs>(lstNIL), ToDataTable<TelsaRix.Schema.Models.GSTR1.DOCsJs>(lstFinDocs), ref sError);
                return sGSTJSON;
            }
            catch (Exception ex)
            {
                // A failure shows the exception message and appends it with a timestamp to the UI
                // log under the SaveData tag. The caller then receives null in place of JSON.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR1] SaveData : " + ex.Message);
                return null;
            }
        }
    }
}
