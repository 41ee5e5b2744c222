/*
 * Converts GSTR-1 data held as a GSTR1_Total into flat GSTR1Report rows for reconciliation, one
 * section at a time: B2B, B2CL, EXP, CDNR and then CDNUR. The first filter entry decides which
 * sections are read and, for B2B and CDNR, which counterparty GSTIN is kept. Each chosen section
 * is passed to an objBLG1 conversion call, and the rows it returns are mapped to GSTR1Report.
 * Those rows are appended ungrouped to the shared lstDVGST field, then grouped per invoice or note
 * and rate, with tax amounts summed into the matching list on the returned GSTR1Reco. All five
 * conversion calls share one strInvoicenos string by ref in that fixed order, so each call sees
 * what earlier calls left in it. Any exception is logged and makes the whole result null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using TelsaRix.Schema;
using System.Web.Script.Serialization;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// Returns a GSTR1Reco on success, or null if anything throws. On success, each of its five
        /// lists (b2b, b2cl, exp, cdnr, cdnur) has been assigned a list, though some may be empty.
        /// Only the first element of lstGST1AFilter is read. A null or empty filter list means no
        /// GSTIN filter and every section selected. Besides the return value, the method appends
        /// every ungrouped row to the lstDVGST field. Rows appended before a failure stay there
        /// even though null is returned.
        /// </summary>
        private GSTR1Reco PrepareGSTNRecoData(TelsaRix.Schema.Models.GSTR1.GSTR1_Total _RecoGSTR1Data, List<GSTR1Filter> lstGST1AFilter)
        {
            GSTR1Reco _reco = new GSTR1Reco();
            // Passed by ref to every objBLG1 call below, starting empty. Its content at each call
            // therefore depends on which sections ran before it.
            string strInvoicenos = string.Empty;
            // The five section lists start empty. Sections that BusinessType does not select, or
            // that are missing from the input, pass through the conversion steps as empty and end
            // as empty lists on the result.
            List<TelsaRix.Schema.Models.GSTR1.B2B_Outward> objb2b = new List<TelsaRix.Schema.Models.GSTR1.B2B_Outward>();
            List<TelsaRix.Schema.Models.GSTR1.B2CL_Outward> objb2cl = new List<TelsaRix.Schema.Models.GSTR1.B2CL_Outward>();
            List<TelsaRix.Schema.Models.GSTR1.EXP_Outward> objexp = new List<TelsaRix.Schema.Models.GSTR1.EXP_Outward>();
            List<TelsaRix.Schema.Models.GSTR1.CDNR_Outward> objcdnr = new List<TelsaRix.Schema.Models.GSTR1.CDNR_Outward>();
            List<TelsaRix.Schema.Models.GSTR1.CDNUR_Outward> objcdnur = new List<TelsaRix.Schema.Models.GSTR1.CDNUR_Outward>();
            // Both stay empty unless the first filter entry supplies them. An empty BusinessType
            // selects every section, and an empty GSTIN turns off counterparty filtering.
            string sGSTN = string.Empty;
            string BusinessType = string.Empty;
            try
            {
                // Only index 0 is inspected; later filter entries have no effect. Only the filter
                // values are trimmed, not the ctin values they are compared with, so a filter
                // GSTIN of " X " matches ctin "X" but not ctin " X".
                if (lstGST1AFilter != null && lstGST1AFilter.Count() > 0)
                {
                    if (!string.IsNullOrEmpty(lstGST1AFilter[0].GSTIN))
                    {
                        sGSTN = lstGST1AFilter[0].GSTIN.Trim();
                    }

                    if (!string.IsNullOrEmpty(lstGST1AFilter[0].BusinessType))
                    {
                        BusinessType = lstGST1AFilter[0].BusinessType.Trim();
                    }
                }

                // Section selection is an exact, case-sensitive string match. "" picks all five
                // sections, "B2B" only B2B, "B2C" only B2CL, and "EXP" only exports. Any other
                // value, for example "CDNR" or "b2b", picks none, so every list on the result ends
                // up empty.
                if ((BusinessType == "" || (BusinessType == "B2B")))
                {
                    if (_RecoGSTR1Data.b2b != null && _RecoGSTR1Data.b2b.Count > 0)
                    {
                        // Without a GSTIN filter, objb2b refers to the input's own list object
                        // rather than a filtered copy.
                        objb2b = _RecoGSTR1Data.b2b;
                    }

                    if (!string.IsNullOrWhiteSpace(sGSTN))
                    {
                        if (objb2b.Count > 0)
                        {
                            // Keeps only invoices whose ctin equals the trimmed filter GSTIN
                            // exactly. If none match, objb2b becomes empty and the B2B section
                            // ends as an empty list.
                            objb2b = objb2b.Where(x => x.ctin == sGSTN).ToList();
                        }
                    }
                }

                // BusinessType "B2C" selects the b2cl section, whose rows are labelled "B2CL"
                // further down. No GSTIN filter applies to this section or to exports.
                if ((BusinessType == "" || (BusinessType == "B2C")))
                {
                    if (_RecoGSTR1Data.b2cl != null && _RecoGSTR1Data.b2cl.Count > 0)
                    {
                        objb2cl = _RecoGSTR1Data.b2cl;
                    }

                }

                if ((BusinessType == "" || (BusinessType == "EXP")))
                {
                    if (_RecoGSTR1Data.exp != null && _RecoGSTR1Data.exp.Count > 0)
                    {
                        objexp = _RecoGSTR1Data.exp;
                    }
                }

                // CDNR and CDNUR are read only when BusinessType is empty; no specific
                // BusinessType value selects them.
                if ((BusinessType == ""))
                {
                    if (_RecoGSTR1Data.cdnr != null && _RecoGSTR1Data.cdnr.Count > 0)
                    {
                        objcdnr = _RecoGSTR1Data.cdnr;
                    }

                    // Same exact ctin filter as B2B. CDNUR below has no ctin filter.
                    if (!string.IsNullOrWhiteSpace(sGSTN))
                    {
                        if (objcdnr.Count > 0)
                        {
                            objcdnr = objcdnr.Where(x => x.ctin == sGSTN).ToList();
                        }
                    }
                }

                if ((BusinessType == ""))
                {
                    if (_RecoGSTR1Data.cdnur != null && _RecoGSTR1Data.cdnur.Count > 0)
                    {
                        objcdnur = _RecoGSTR1Data.cdnur;
                    }
                }

                #region Convert b2b JSON Data to Software Data Format
                // Each section follows the same steps: convert through objBLG1, map to
                // GSTR1Report, append the ungrouped rows to lstDVGST, group, then project into the
                // result list. When either the input list or the converted list is empty, the
                // result list is set to a new empty list instead.
                List<TelsaRix.Schema.Models.GSTR1.B2BJs> lstGSTB2B = new List<TelsaRix.Schema.Models.GSTR1.B2BJs>();
                if (objb2b != null && objb2b.Count > 0)
                {
                    // Because strInvoicenos is passed by ref, any change this call makes to it is
                    // what the B2CL, EXP, CDNR and CDNUR calls receive.
                    lstGSTB2B = objBLG1.GetAPIGSTR1B2Binvoices(objb2b, ref strInvoicenos);
                    if (lstGSTB2B != null && lstGSTB2B.Count > 0)
                    {
                        var b2b = lstGSTB2B.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = "",
                            CFS = x.cfs,
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.inum,
                            InvDate = x.idt,
                            GSTIN = x.ctin,
                            rchrg = x.rchrg,
                            pos = x.pos,
                            Document = x.inv_typ,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = Convert.ToDouble(x.camt),
                            SGST = Convert.ToDouble(x.samt),
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "B2B"
                        }).ToList();

                        #region Add all records to the full list
                        // The ungrouped rows, chksum included, go to lstDVGST before grouping.
                        // That list holds one entry per converted row, while _reco.b2b holds the
                        // grouped totals. Concat plus ToList builds a new list that replaces the
                        // field's reference.
                        lstDVGST = lstDVGST.Concat(b2b).ToList();
                        #endregion

                        // Merges rows sharing every key field and sums TaxableValue, CGST, SGST,
                        // IGST and Cess. InvValue is in the key rather than summed, so rows of one
                        // invoice merge only if they carry the same InvValue. Example: two rows of
                        // INV1 at rate 18 with TaxableValue 100 and 50 and CGST 9 and 4.5 become
                        // one row with TaxableValue 150 and CGST 13.5. A third INV1 row at rate 5
                        // stays separate. chksum is not in the key and is dropped here.
                        var b2bgroup = b2b.GroupBy(x => new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.rchrg, x.pos, x.Document, x.Rate }).Select(
                                        y => new GSTR1Report
                                        {
                                            VType = y.Key.VType,
                                            VName = y.Key.VName,
                                            CFS = y.Key.CFS,
                                            Flag = y.Key.Flag,
                                            InvNo = y.Key.InvNo,
                                            InvDate = y.Key.InvDate,
                                            GSTIN = y.Key.GSTIN,
                                            rchrg = y.Key.rchrg,
                                            pos = y.Key.pos,
                                            InvValue = y.Key.InvValue,
                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                            CGST = y.Sum(z => z.CGST),
                                            SGST = y.Sum(z => z.SGST),
                                            IGST = y.Sum(z => z.IGST),
                                            Cess = y.Sum(z => z.Cess),
                                            Rate = y.Key.Rate,
                                            BusinessType = "B2B",
                                            Document = y.Key.Document,
                                        }).ToList();
                        // Copies each grouped row into a new GSTR1Report with the same listed
                        // fields. Any field not listed, such as chksum, keeps its default on
                        // _reco.b2b.
                        _reco.b2b = b2bgroup.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            rchrg = x.rchrg,
                            pos = x.pos,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                            Document = x.Document,
                        }).ToList();
                    }
                    else
                    {
                        // The conversion returned null or nothing, so an empty list keeps
                        // _reco.b2b non-null.
                        _reco.b2b = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No B2B input was selected or present.
                    _reco.b2b = new List<GSTR1Report>();
                }

                #endregion

                #region Convert b2c JSON Data to Software Data Format
                List<TelsaRix.Schema.Models.GSTR1.B2CLJs> lstGSTB2CL = new List<TelsaRix.Schema.Models.GSTR1.B2CLJs>();
                if (objb2cl != null && objb2cl.Count > 0)
                {
                    // Receives strInvoicenos as the B2B call left it, or still empty if B2B did
                    // not run.
                    lstGSTB2CL = objBLG1.GetAPIGSTR1B2CLinvoices(objb2cl, ref strInvoicenos);
                    if (lstGSTB2CL != null && lstGSTB2CL.Count > 0)
                    {
                        // B2CL rows carry only IGST and Cess. CGST and SGST are fixed at 0, so
                        // their grouped sums are 0 too. etin and chksum are copied onto these
                        // ungrouped rows, which are the ones appended to lstDVGST.
                        var lstb2bcl = lstGSTB2CL.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = "",
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.inum,
                            InvDate = x.idt,
                            etin = x.etin,
                            pos = x.pos,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = 0,
                            SGST = 0,
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "B2CL",
                        }).ToList();

                        #region Add all records to the full list
                        lstDVGST = lstDVGST.Concat(lstb2bcl).ToList();
                        #endregion

                        // Grouped like B2B, but rchrg is left out of the key and pos is kept. CFS,
                        // GSTIN and Document are never set on B2CL rows, so they hold the same
                        // default on every row and do not split groups. Example: two INV7 rows at
                        // rate 12 with IGST 24 and 36 give one row with IGST 60.
                        var lstb2bcldvgst = lstb2bcl.GroupBy(x => new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.pos, x.Document, x.Rate }).Select(
                                                y => new GSTR1Report
                                                {
                                                    VType = y.Key.VType,
                                                    VName = y.Key.VName,
                                                    CFS = y.Key.CFS,
                                                    Flag = y.Key.Flag,
                                                    InvNo = y.Key.InvNo,
                                                    InvDate = y.Key.InvDate,
                                                    GSTIN = y.Key.GSTIN,
                                                    pos = y.Key.pos,
                                                    InvValue = y.Key.InvValue,
                                                    TaxableValue = y.Sum(z => z.TaxableValue),
                                                    CGST = y.Sum(z => z.CGST),
                                                    SGST = y.Sum(z => z.SGST),
                                                    IGST = y.Sum(z => z.IGST),
                                                    Cess = y.Sum(z => z.Cess),
                                                    Rate = y.Key.Rate,
                                                    BusinessType = "B2CL"
                                                }).ToList();


                        // Final B2CL projection. chksum is not part of the grouped rows and so is
                        // not carried into _reco.b2cl.
                        _reco.b2cl = lstb2bcldvgst.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            pos = x.pos,
                            etin = x.etin,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                        }).ToList();
                    }
                    else
                    {
                        _reco.b2cl = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No B2CL input was selected or present, or BusinessType selected another
                    // section.
                    _reco.b2cl = new List<GSTR1Report>();
                }

                #endregion

                #region Convert EXP JSON Data to Software Data Format
                List<TelsaRix.Schema.Models.GSTR1.EXPJs> lstGSTEXP = new List<TelsaRix.Schema.Models.GSTR1.EXPJs>();
                if (objexp != null && objexp.Count > 0)
                {
                    // Receives strInvoicenos as the B2B and B2CL calls, whichever ran, left it.
                    lstGSTEXP = objBLG1.GetAPIGSTR1EXPinvoices(objexp, ref strInvoicenos);
                    if (lstGSTEXP != null && lstGSTEXP.Count > 0)
                    {
                        // Export rows have the B2CL shape, with only IGST and Cess carrying
                        // values. sbpcode, sbnum and sbdt exist only on these ungrouped rows in
                        // lstDVGST; grouping and the final projection leave them out.
                        var lstexp = lstGSTEXP.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = "",
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.inum,
                            InvDate = x.idt,
                            exp_typ = x.exp_typ,
                            sbpcode = x.sbpcode,
                            sbnum = x.sbnum,
                            sbdt = x.sbdt,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = 0,
                            SGST = 0,
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "EXP",
                        }).ToList();

                        #region Add all records to the full list
                        lstDVGST = lstDVGST.Concat(lstexp).ToList();
                        #endregion

                        // exp_typ is part of the grouping key, so rows of one invoice with
                        // different exp_typ values stay separate rows. pos is not in the key and
                        // is not carried.
                        var lstexpdvgst = lstexp.GroupBy(x => new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.exp_typ, x.Document, x.Rate }).Select(
                                                        y => new GSTR1Report
                                                        {
                                                            VType = y.Key.VType,
                                                            VName = y.Key.VName,
                                                            CFS = y.Key.CFS,
                                                            Flag = y.Key.Flag,
                                                            InvNo = y.Key.InvNo,
                                                            InvDate = y.Key.InvDate,
                                                            GSTIN = y.Key.GSTIN,
                                                            exp_typ = y.Key.exp_typ,
                                                            InvValue = y.Key.InvValue,
                                                            TaxableValue = y.Sum(z => z.TaxableValue),
                                                            CGST = y.Sum(z => z.CGST),
                                                            SGST = y.Sum(z => z.SGST),
                                                            IGST = y.Sum(z => z.IGST),
                                                            Cess = y.Sum(z => z.Cess),
                                                            Rate = y.Key.Rate,
                                                            BusinessType = "EXP"
                                                        }).ToList();

                        // Final export projection, keeping exp_typ alongside the summed amounts.
                        // No GSTIN or Document is carried.
                        _reco.exp = lstexpdvgst.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            exp_typ = x.exp_typ,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                        }).ToList();
                    }
                    else
                    {
                        _reco.exp = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // No export input was selected or present.
                    _reco.exp = new List<GSTR1Report>();
                }

                #endregion

                #region Convert CDNR JSON Data to Software Data Format
                List<TelsaRix.Schema.Models.GSTR1.CDNRJs> lstGSTCDNR = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs>();
                if (objcdnr != null && objcdnr.Count > 0)
                {
                    // Runs only when BusinessType is empty, so it comes after whichever of the
                    // B2B, B2CL and EXP calls had data, and sees strInvoicenos as they left it.
                    lstGSTCDNR = objBLG1.GetAPIGSTR1CDNRinvoices(objcdnr, ref strInvoicenos);
                    if (lstGSTCDNR != null && lstGSTCDNR.Count > 0)
                    {
                        // InvNo and InvDate take the note's own nt_num and nt_dt. The referenced
                        // inum and idt go into separate fields, and Document takes ntty. inum, idt
                        // and p_gst are kept only on these ungrouped rows in lstDVGST.
                        var cdnr = lstGSTCDNR.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = "",
                            CFS = x.cfs,
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.nt_num,
                            InvDate = x.nt_dt,
                            inum = x.inum,
                            idt = x.idt,
                            GSTIN = x.ctin,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = Convert.ToDouble(x.camt),
                            SGST = Convert.ToDouble(x.samt),
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "CDNR",
                            Document = x.ntty,
                            p_gst = x.p_gst,
                        }).ToList();

                        #region Add all records to the full list
                        lstDVGST = lstDVGST.Concat(cdnr).ToList();
                        #endregion

                        // Groups by note number, date, value, ctin, ntty and rate, summing the
                        // five amounts. Example: two rows of note N1 at rate 12 with IGST 6 and 12
                        // give one row with IGST 18. rchrg and pos are not part of CDNR rows at
                        // all.
                        var cdnrgroup = cdnr.GroupBy(x => new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.Document, x.Rate }).Select(
                                                            y => new GSTR1Report
                                                            {
                                                                VType = y.Key.VType,
                                                                VName = y.Key.VName,
                                                                CFS = y.Key.CFS,
                                                                Flag = y.Key.Flag,
                                                                InvNo = y.Key.InvNo,
                                                                InvDate = y.Key.InvDate,
                                                                GSTIN = y.Key.GSTIN,
                                                                InvValue = y.Key.InvValue,
                                                                TaxableValue = y.Sum(z => z.TaxableValue),
                                                                CGST = y.Sum(z => z.CGST),
                                                                SGST = y.Sum(z => z.SGST),
                                                                IGST = y.Sum(z => z.IGST),
                                                                Cess = y.Sum(z => z.Cess),
                                                                Rate = y.Key.Rate,
                                                                BusinessType = "CDNR",
                                                                Document = y.Key.Document
                                                            }).ToList();
                        // Final CDNR projection. inum, idt, p_gst and chksum are not part of
                        // _reco.cdnr.
                        _reco.cdnr = cdnrgroup.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            CFS = x.CFS,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                            Document = x.Document,
                        }).ToList();
                    }
                    else
                    {
                        _reco.cdnr = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // Either BusinessType was not empty, or the CDNR input was missing or filtered
                    // down to nothing by GSTIN.
                    _reco.cdnr = new List<GSTR1Report>();
                }
                #endregion

                #region Convert CDNUR JSON Data to Software Data Format
                List<TelsaRix.Schema.Models.GSTR1.CDNURJs> lstGSTCDNUR = new List<TelsaRix.Schema.Models.GSTR1.CDNURJs>();
                if (objcdnur != null && objcdnur.Count > 0)
                {
                    // Last of the five conversion calls, and the last one to receive the shared
                    // strInvoicenos.
                    lstGSTCDNUR = objBLG1.GetAPIGSTR1CDNURinvoices(objcdnur, ref strInvoicenos);
                    if (lstGSTCDNUR != null && lstGSTCDNUR.Count > 0)
                    {
                        // As with CDNR, InvNo and InvDate hold nt_num and nt_dt. No ctin or CFS is
                        // mapped, and CGST and SGST are 0. typ, p_gst, inum and idt appear only on
                        // the ungrouped rows in lstDVGST.
                        var cdnur = lstGSTCDNUR.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = "",
                            chksum = x.chksum,
                            Flag = x.flag,
                            InvNo = x.nt_num,
                            InvDate = x.nt_dt,
                            inum = x.inum,
                            idt = x.idt,
                            InvValue = Convert.ToDouble(x.val),
                            TaxableValue = Convert.ToDouble(x.txval),
                            CGST = 0,
                            SGST = 0,
                            IGST = Convert.ToDouble(x.iamt),
                            Cess = Convert.ToDouble(x.csamt),
                            Rate = Convert.ToDouble(x.rt),
                            BusinessType = "CDNUR",
                            Document = x.ntty,
                            p_gst = x.p_gst,
                            typ = x.typ,
                        }).ToList();

                        #region Add all records to the full list
                        lstDVGST = lstDVGST.Concat(cdnur).ToList();
                        #endregion

                        // Unlike the other sections, the key leaves out CFS. GSTIN is never set on
                        // these rows, so it holds one default for all of them and does not split
                        // groups.
                        var cdnurgroup = cdnur.GroupBy(x => new { x.VType, x.VName, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.Document, x.Rate })
                                                            .Select(y => new GSTR1Report
                                                            {
                                                                VType = y.Key.VType,
                                                                VName = y.Key.VName,
                                                                Flag = y.Key.Flag,
                                                                InvNo = y.Key.InvNo,
                                                                InvDate = y.Key.InvDate,
                                                                GSTIN = y.Key.GSTIN,
                                                                InvValue = y.Key.InvValue,
                                                                TaxableValue = y.Sum(z => z.TaxableValue),
                                                                CGST = y.Sum(z => z.CGST),
                                                                SGST = y.Sum(z => z.SGST),
                                                                IGST = y.Sum(z => z.IGST),
                                                                Cess = y.Sum(z => z.Cess),
                                                                Rate = y.Key.Rate,
                                                                BusinessType = "CDNUR",
                                                                Document = y.Key.Document
                                                            }).ToList();
                        // Final CDNUR projection, with the same fields as the grouped rows; typ
                        // and p_gst are not carried.
                        _reco.cdnur = cdnurgroup.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            Flag = x.Flag,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            InvValue = x.InvValue,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGST,
                            SGST = x.SGST,
                            IGST = x.IGST,
                            Cess = x.Cess,
                            Rate = x.Rate,
                            BusinessType = x.BusinessType,
                            Document = x.Document,
                        }).ToList();
                    }
                    else
                    {
                        _reco.cdnur = new List<GSTR1Report>();
                    }
                }
                else
                {
                    // CDNUR is read only when BusinessType is empty and the input list has
                    // entries.
                    _reco.cdnur = new List<GSTR1Report>();
                }
                #endregion
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR1W PrepareGSTNRecoData : " + ex.Message);
                // Callers must treat null as failure. Sections already grouped are discarded with
                // _reco, though lstDVGST keeps the ungrouped rows appended before the exception.
                return null;
            }
            // Reached only after all five sections finished, so every list on _reco has been
            // assigned.
            return _reco;
        }
    }
}
