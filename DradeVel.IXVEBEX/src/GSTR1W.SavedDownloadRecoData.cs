/*
 * Builds a reconciliation set of GSTR1 outward records from JSON files saved earlier on disk, in
 * five sections: B2B, B2CL, export, registered credit/debit notes and unregistered credit/debit
 * notes. The first filter entry decides which sections are read and, for B2B and CDNR only, which
 * counterparty GSTIN is kept. Each section whose file path is set goes through the same path:
 * deserialize, flatten through the objBLG1 business call, map to GSTR1Report rows, append them as
 * detail rows to the shared lstDVGST field, then group them per document and rate into the summary
 * list placed in GSTR1Reco. Any exception is logged, and the whole result becomes null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.IO;

using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using TelsaRix.Schema.Models.GSTR1;


namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {

        #region "Private Functions "



        /// <summary>
        /// On success the returned GSTR1Reco has all five lists non-null. A section that is
        /// filtered out, has a blank file path or yields no rows stays an empty list. The method
        /// also changes two class fields as a side effect, lstDVGST and strError. Nothing here
        /// clears lstDVGST, so calling the method twice appends the same detail rows a second time.
        /// </summary>
        private GSTR1Reco ReturnJsonToGSTNDataList(List<GSTR1Filter> lstGST1AFilter)
        {
            // The result and its lists are created before the try, so skipped sections come back
            // as empty lists rather than null.
            GSTR1Reco objGST1AReco = new GSTR1Reco();
            objGST1AReco.b2b = new List<GSTR1Report>();
            objGST1AReco.b2cl = new List<GSTR1Report>();
            objGST1AReco.exp = new List<GSTR1Report>();
            objGST1AReco.cdnr = new List<GSTR1Report>();
            objGST1AReco.cdnur = new List<GSTR1Report>();

            try
            {
                // These start as empty lists so the Count checks further down see zero rows for
                // any section whose file is not read.
                var jsonResult_B2B_Outward = new List<B2B_Outward>();
                var jsonResult_B2CL_Outward = new List<B2CL_Outward>();
                var jsonResult_EXP_Outward = new List<EXP_Outward>();
                var jsonResult_CDNR_Outward = new List<CDNR_Outward>();
                var jsonResult_CDNUR_Outward = new List<CDNUR_Outward>();
                // An empty string means no filter. Later tests compare against "", so a null or
                // empty filter value is left as empty here rather than copied.
                string sFltGSTN = string.Empty;
                string sFltType = string.Empty;
                // Only the first filter entry is read and any later entries are ignored. A null or
                // empty list leaves both filters empty, which loads every section with no GSTIN
                // restriction.
                if (lstGST1AFilter != null && lstGST1AFilter.Count() > 0)
                {
                    if (!string.IsNullOrEmpty(lstGST1AFilter[0].GSTIN))
                    {
                        // Trimming lets padded input still match ctin. The comparison below uses
                        // string ==, which is an exact, case-sensitive ordinal match.
                        sFltGSTN = lstGST1AFilter[0].GSTIN.Trim();
                    }
                    if (!string.IsNullOrEmpty(lstGST1AFilter[0].BusinessType))
                    {
                        sFltType = lstGST1AFilter[0].BusinessType.Trim();
                    }
                }
                // The business type picks the sections to load. "" loads all five, "B2B" loads
                // only B2B, "B2C" loads only the B2CL file and "EXP" loads only exports. Any other
                // value, such as "CDNR", matches none of the branches, so every list in the result
                // stays empty.
                if (sFltType == "" || sFltType == "B2B")
                {
                    if (!string.IsNullOrWhiteSpace(jsonGSTR1_B2B))
                    {
                        // jsonGSTR1_B2B holds a file path, not JSON text. A missing or unreadable
                        // file throws here, and the catch below then returns null for the whole
                        // result.
                        string readText = File.ReadAllText(jsonGSTR1_B2B);
                        jsonResult_B2B_Outward = JsonConvert.DeserializeObject<List<B2B_Outward>>(readText);
                        // The GSTIN filter keeps rows whose counterparty ctin equals the filter.
                        // It applies only here and to CDNR; B2CL, EXP and CDNUR rows are loaded
                        // whatever GSTIN is set.
                        if (sFltGSTN != "") jsonResult_B2B_Outward = jsonResult_B2B_Outward.Where(x => x.ctin == sFltGSTN).ToList();
                    }
                }

                // Only the value "B2C" selects this section; the value "B2CL" matches no branch at
                // all.
                if (sFltType == "" || sFltType == "B2C")
                {
                    if (!string.IsNullOrWhiteSpace(jsonGSTR1_B2CL))
                    {
                        string readText = File.ReadAllText(jsonGSTR1_B2CL);
                        jsonResult_B2CL_Outward = JsonConvert.DeserializeObject<List<B2CL_Outward>>(readText);
                    }
                }
                if (sFltType == "" || sFltType == "EXP")
                {
                    if (!string.IsNullOrWhiteSpace(jsonGSTR1_EXP))
                    {
                        string readText = File.ReadAllText(jsonGSTR1_EXP);
                        jsonResult_EXP_Outward = JsonConvert.DeserializeObject<List<EXP_Outward>>(readText);
                    }
                }
                // Registered notes, like the unregistered notes below, are loaded only when no
                // business type filter is set.
                if (sFltType == "")
                {
                    if (!string.IsNullOrWhiteSpace(jsonGSTR1_CDN))
                    {
                        string readText = File.ReadAllText(jsonGSTR1_CDN);
                        jsonResult_CDNR_Outward = JsonConvert.DeserializeObject<List<CDNR_Outward>>(readText);
                        if (sFltGSTN != "") jsonResult_CDNR_Outward = jsonResult_CDNR_Outward.Where(x => x.ctin == sFltGSTN).ToList();
                    }
                }
                // With a filter value of "B2B", "B2C" or "EXP", this section and the
                // registered-note section are both skipped, so their result lists stay empty.
                if (sFltType == "")
                {
                    if (!string.IsNullOrWhiteSpace(jsonGSTR1_CDNUR))
                    {
                        string readText = File.ReadAllText(jsonGSTR1_CDNUR);
                        jsonResult_CDNUR_Outward = JsonConvert.DeserializeObject<List<CDNUR_Outward>>(readText);
                    }
                }
                #region B2B

                List<B2BJs> data_B2B = new List<B2BJs>();
                // DeserializeObject returns null for a file holding the JSON literal null. This
                // check then skips the section and leaves the b2b list empty.
                if (jsonResult_B2B_Outward != null && jsonResult_B2B_Outward.Count > 0)
                {
                    // objBLG1 turns the nested outward JSON into flat B2BJs rows and reports
                    // problems through the ref strError field. This method never checks strError,
                    // so any rows returned are used whatever it holds.
                    data_B2B = objBLG1.GetAPIGSTR1B2Binvoices(jsonResult_B2B_Outward, ref strError);

                    var newdataB2B = data_B2B;
                    //B2B Data
                    var lstB2B = newdataB2B.Select(x => new GSTR1Report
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
                        BusinessType = "B2B",
                    }).ToList();
                    // Detail rows go into the shared lstDVGST field before grouping, so that field
                    // keeps one row per flattened line, checksum included. lstDVGST must already
                    // be non-null; otherwise Concat throws and the method returns null.
                    lstDVGST = lstDVGST.Concat(lstB2B).ToList();

                    // Rows that share every key field (invoice identity, place of supply, reverse
                    // charge and Rate) collapse into one row whose TaxableValue, CGST, SGST, IGST
                    // and Cess are sums. InvValue is part of the key, so it is taken once per
                    // group, not summed. Example: two lines of invoice INV1 at rate 18, with
                    // taxable values 100 and 50 and the same value 500, give one row with
                    // TaxableValue 150 and InvValue 500. A third line at rate 5 stays its own row.
                    var dataB2BgroupBy = (from x in lstB2B
                                          group x by new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.rchrg, x.pos, x.Document, x.Rate } into y
                                          select new GSTR1Report()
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
                                              Document = y.Key.Document
                                          }).ToList();

                    // Copies each grouped row into a fresh GSTR1Report with the same fields and no
                    // value changes. chksum was never in the grouping key, so summary rows carry
                    // no checksum.
                    objGST1AReco.b2b = dataB2BgroupBy.Select(x => new GSTR1Report()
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
                        Document = x.Document
                    }).ToList();
                }
                #endregion

                #region B2CL



                List<B2CLJs> data_B2CL = new List<B2CLJs>();
                if (jsonResult_B2CL_Outward != null && jsonResult_B2CL_Outward.Count > 0)
                {
                    // Same flattening contract as for B2B: strError may be set, but the returned
                    // rows are used as they are.
                    data_B2CL = objBLG1.GetAPIGSTR1B2CLinvoices(jsonResult_B2CL_Outward, ref strError);
                    var jsonResultB2CLOctDetails = data_B2CL;
                    // B2CL rows get CGST and SGST fixed at 0, with integrated tax and cess taken
                    // from the file. GSTIN, CFS and Document are never set, so they stay at their
                    // defaults and add nothing to the grouping below.
                    var l_B2CL = jsonResultB2CLOctDetails.Select(x => new GSTR1Report
                    {
                        VType = x.VType,
                        VName = "",
                        chksum = x.chksum,
                        Flag = x.flag,
                        InvNo = x.inum,
                        InvDate = x.idt,
                        pos = x.pos,
                        InvValue = Convert.ToDouble(x.val),
                        TaxableValue = Convert.ToDouble(x.txval),
                        CGST = 0,
                        SGST = 0,
                        IGST = Convert.ToDouble(x.iamt),
                        Cess = Convert.ToDouble(x.csamt),
                        Rate = Convert.ToDouble(x.rt),
                        etin = x.etin,
                        BusinessType = "B2CL",
                    }).ToList();
                    // Detail rows, including their etin values, are appended to lstDVGST before
                    // grouping.
                    lstDVGST = lstDVGST.Concat(l_B2CL).ToList();

                    // Grouping works as in B2B, but the key has pos and no reverse-charge field.
                    // etin is not in the key, so a group's rows may differ in etin without being
                    // split.
                    var l_B2CLgroupBy = (from x in l_B2CL
                                         group x by new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.pos, x.Document, x.Rate } into y
                                         select new GSTR1Report()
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
                                             BusinessType = "B2CL",
                                         }).ToList();
                    // Copies the grouped B2CL rows one for one into the returned list.
                    objGST1AReco.b2cl = l_B2CLgroupBy.Select(x => new GSTR1Report()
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
                        BusinessType = x.BusinessType
                    }).ToList();
                }
                #endregion
                #region EXP



                List<EXPJs> data_EXP = new List<EXPJs>();
                if (jsonResult_EXP_Outward != null && jsonResult_EXP_Outward.Count > 0)
                {
                    // Flattens the export JSON through the business layer; strError is again
                    // written and left unchecked.
                    data_EXP = objBLG1.GetAPIGSTR1EXPinvoices(jsonResult_EXP_Outward, ref strError);
                    var jsonResultEXPOctDetails = data_EXP;
                    // Export lines carry only integrated tax and cess. Shipping bill fields are
                    // kept only in the detail list.
                    var l_EXP = jsonResultEXPOctDetails.Select(x => new GSTR1Report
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
                    // Export detail rows join the same shared lstDVGST list as the B2B and B2CL
                    // rows, each marked with its BusinessType.
                    lstDVGST = lstDVGST.Concat(l_EXP).ToList();

                    // The export key uses exp_typ in place of place of supply. The same invoice
                    // number under two export types therefore gives two summary rows, while lines
                    // of one invoice and rate under one type are summed.
                    var l_EXPgroupBy = (from x in l_EXP
                                        group x by new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.exp_typ, x.Document, x.Rate } into y
                                        select new GSTR1Report()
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
                                            BusinessType = "EXP",
                                        }).ToList();

                    // Copies the grouped export rows into the returned list. pos is never set for
                    // exports, so it stays at its default.
                    objGST1AReco.exp = l_EXPgroupBy.Select(x => new GSTR1Report()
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
                        BusinessType = x.BusinessType
                    }).ToList();
                }
                #endregion

                #region CDNR



                List<CDNRJs> data_CDNR = new List<CDNRJs>();
                if (jsonResult_CDNR_Outward != null && jsonResult_CDNR_Outward.Count > 0)
                {
                    // Flattens the registered-note JSON, already narrowed to the filter GSTIN when
                    // one was given.
                    data_CDNR = objBLG1.GetAPIGSTR1CDNRinvoices(jsonResult_CDNR_Outward, ref strError);
                    var newCDNR = data_CDNR;
                    // For notes, InvNo and InvDate hold the note number and note date, so grouping
                    // works per note. The original invoice number and date travel in inum and idt,
                    // and the note type in Document. Unlike B2CL and EXP, all three tax heads come
                    // from the file.
                    var l_CDNR = newCDNR.Select(x => new GSTR1Report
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

                    // Detail note rows, with inum, idt and p_gst, are kept only in lstDVGST; the
                    // summary built below drops those fields.
                    lstDVGST = lstDVGST.Concat(l_CDNR).ToList();

                    // The key has no place of supply and no original invoice fields. Two lines of
                    // the same note, value, note type and rate are therefore summed into one row
                    // even if they came from different flattened entries.
                    var l_CDNRgroupBy = (from x in l_CDNR
                                         group x by new { x.VType, x.VName, x.CFS, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.Document, x.Rate } into y
                                         select new GSTR1Report()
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
                                             Document = y.Key.Document,

                                         }).ToList();

                    // Copies the grouped note rows into the returned list; Document still carries
                    // the note type.
                    objGST1AReco.cdnr = l_CDNRgroupBy.Select(x => new GSTR1Report()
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
                        Document = x.Document
                    }).ToList();

                }

                #endregion

                #region  CDNUR



                List<CDNURJs> data_CDNUR = new List<CDNURJs>();
                if (jsonResult_CDNUR_Outward != null && jsonResult_CDNUR_Outward.Count > 0)
                {
                    // Flattens the unregistered-note JSON. No GSTIN filter was applied to this
                    // section when it was read.
                    data_CDNUR = objBLG1.GetAPIGSTR1CDNURinvoices(jsonResult_CDNUR_Outward, ref strError);

                    var newCDNUR = data_CDNUR;
                    // Unregistered notes map no counterparty GSTIN and no CFS, and they fix CGST
                    // and SGST at 0. typ and p_gst are kept only in the detail rows.
                    var l_CDNUR = newCDNUR.Select(x => new GSTR1Report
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
                    // Detail rows are appended last, so lstDVGST ends up holding rows from every
                    // loaded section in the order B2B, B2CL, EXP, CDNR, CDNUR.
                    lstDVGST = lstDVGST.Concat(l_CDNUR).ToList();

                    // This key leaves out CFS, unlike CDNR. Unregistered-note rows never set CFS,
                    // so the groups come out the same either way.
                    var l_CDNURgroupBy = (from x in l_CDNUR
                                          group x by new { x.VType, x.VName, x.Flag, x.InvNo, x.InvDate, x.InvValue, x.GSTIN, x.Document, x.Rate } into y
                                          select new GSTR1Report()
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
                                              Document = y.Key.Document,

                                          }).ToList();

                    // Copies the grouped unregistered-note rows into the returned list.
                    objGST1AReco.cdnur = l_CDNURgroupBy.Select(x => new GSTR1Report()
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
                        Document = x.Document
                    }).ToList();

                }

                #endregion
            }


            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR1W ReturnJsonToGSTNDataList : " + ex.Message);
                return null;
            }
            // Reached only when every loaded section finished. The same object is returned with
            // whichever lists were filled.
            return objGST1AReco;
        }
    }

    #endregion
}
