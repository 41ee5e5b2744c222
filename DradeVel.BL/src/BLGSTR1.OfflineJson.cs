/*
 * Builds a GSTR-1 return as one JSON string from preferences, a month, a GSTIN and one DataTable
 * per return section. The single method fills a GSTR1_Total object one section at a time. Flat
 * sections map each row to one entry. Nested sections walk their rows in order, open a new group
 * or document whenever a key changes, and close the previous one by attaching the item list built
 * up so far. Rows of one group must therefore arrive next to each other. The object is serialized
 * with Newtonsoft.Json with nulls left out, and the HSN rate is then stripped for periods that
 * fail the post-March check; any exception gives back null plus an error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using DradeVel.DataStructs;
using System.Xml.Serialization;
using System.Xml;
using SetLog = TelsaRix.Schema.SetLog;
using System.Xml.XPath;
using TelsaRix.Schema.Models.GSTR1;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using Newtonsoft.Json.Schema;
using System.Web.Script.Serialization;

using TelsaRix.Schema;

namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        #region Offline Tool GETR1 Json

        /// <summary>
        /// Returns compact JSON, or null on any exception with strError set to the message. A
        /// section table with no rows leaves that section unset, so it is absent from the output.
        /// Each nested table must be ordered so that rows sharing a recipient, place, note or
        /// series number sit next to each other; a key that comes back later opens a second group
        /// rather than joining the first.
        /// </summary>
        public string GenerateGSTR1OfflineJsonData(GSTPreferences objPref, string sMonth, int sPos, string sGSTIN, DataTable dsB2bData, DataTable dsEXPData, DataTable dsB2CLData, DataTable dsB2CSData, DataTable dsATData, DataTable dsATAdJData, DataTable dsCDNData, DataTable dsCDNUData, DataTable dsHSNsummaryData, DataTable dsNILData, DataTable dsDOCsData, ref string strError, ref string sSchemaLogPath)
        {
            string sSEDatesQry = string.Empty;
            string sGSTR1JsonData = string.Empty;
            string sTempString = string.Empty;
            string sGSPData = string.Empty;
            int iStartDate = 0;
            int iEndDate = 0;
            // A single try block wraps every section, so one bad row anywhere, such as a DBNull in
            // a numeric column, discards the whole result instead of producing partial JSON.
            try
            {
            // The month is passed with spaces removed; the start and end day numbers come back
            // through the ref arguments.
            sSEDatesQry = GetSEDatesQry(sMonth.Replace(" ", ""), ref iStartDate, ref iEndDate);
            // fp is the return period written to the output, and it is also the input to the HSN
            // format check below.
            string fp = objBLGen.GetRetPeriod(sMonth);

            GSTR1_Total objGSTR1Total = new GSTR1_Total();
            SchemaValidator objSchemaValidator = new SchemaValidator();

            string sinvTyp = string.Empty;
            string crt = string.Empty;
            string imp = string.Empty;
            string fl = string.Empty;

            // This flag drives two HSN rules further down: when true, each HSN val is forced to
            // zero; when false, the rt property is removed from every HSN entry after
            // serialization.
            bool bHSNJsonPostMarch = objBLGen.IsHSNSummaryJsonPostMarch(fp);



            ItmDet itm = new ItmDet();
            B2Bitem b2bItm = new B2Bitem();
            List<ItmDet> itmDetlist = new List<ItmDet>();
            List<B2Bitem> b2bItmlist = new List<B2Bitem>();


            List<ItmDet> itmDetlist1 = new List<ItmDet>();
            List<B2Bitem> b2bItmlist1 = new List<B2Bitem>();


            objGSTR1Total.gstin = sGSTIN;
            objGSTR1Total.fp = fp;
            // Each amount in this file goes through the F2 format and back to decimal, which
            // rounds it to two decimal places. For example 1234.5 becomes "1234.50" and then
            // 1234.50. Format and parse both use the current culture, so the round trip stays
            // consistent.
            objGSTR1Total.gt = Convert.ToDecimal(string.Format("{0:F2}", objPref.fAggregateTurnOverLFY));
            objGSTR1Total.cur_gt = Convert.ToDecimal(string.Format("{0:F2}", objPref.fAggregateTurnOverAprJun));
            // version and hash are fixed literals written into every return this method produces.
            objGSTR1Total.version = "GST2.4";
            objGSTR1Total.hash = "hash";


            #region B2B Section-4.1

            // Two-level grouping: recipient (ctin), then invoice (inum), then items. Trace: rows
            // (A,1), (A,1), (A,2), (B,3) give recipient A with invoice 1 holding items num 1 and 2
            // and invoice 2 holding item num 1, then recipient B with invoice 3.
            if (dsB2bData.Rows.Count > 0)
            {
                List<B2B_Outward> cstlst = new List<B2B_Outward>();
                List<B2BInv> invlst = new List<B2BInv>();
                itmDetlist = new List<ItmDet>();
                b2bItmlist = new List<B2Bitem>();
                itm = new ItmDet();
                b2bItm = new B2Bitem();

                string sCtin = string.Empty;
                string sCrntCtin = string.Empty;
                string sFp = string.Empty;
                string sCrntInum = string.Empty;
                int ictr = 0;


                // invlst and b2bItmlist always belong to the recipient and invoice still open;
                // they are attached to their parents only when the key changes or on the last row.
                for (int i = 0; i < dsB2bData.Rows.Count; i++)
                {
                    DataRow rw = dsB2bData.Rows[i];
                    sCtin = Convert.ToString(rw["ctin"]);
                    // The recipient key is compared with the previous row's ctin, not with the
                    // last group added, so ordering by ctin is what keeps a recipient in one
                    // group.
                    if (i > 0)
                        sCrntCtin = Convert.ToString(dsB2bData.Rows[i - 1]["ctin"]);

                    if (i == 0 || sCtin != sCrntCtin)
                    {
                        // On the first row there is nothing to close, so only the new recipient is
                        // added.
                        if (cstlst.Count == 0)
                            cstlst.Add(new B2B_Outward() { ctin = Convert.ToString(rw["ctin"]), inv = new List<B2BInv>() });
                        else
                        {

                            #region "AttrToString"
                            // Closing the previous recipient: its last invoice receives the
                            // pending items and the recipient receives the invoice list. This must
                            // happen before the lists are replaced below, or those items would be
                            // lost.
                            invlst[invlst.Count - 1].itms = b2bItmlist;
                            cstlst[cstlst.Count - 1].inv = invlst;
                            var serialize = new JavaScriptSerializer();
                            sinvTyp = serialize.Serialize(invlst);
                            // The serialized invoice list of the closed recipient goes to
                            // Tostringchecksum together with the list itself and the section tag
                            // B2B.
                            sGSPData = Tostringchecksum(sinvTyp, invlst, null, null, "B2B");
                            #endregion

                            
                            
                            cstlst.Add(new B2B_Outward() { ctin = Convert.ToString(rw["ctin"]), inv = new List<B2BInv>() });
                            // Fresh lists for the new recipient. The now-empty invlst makes the
                            // invoice check below start a new invoice even when the invoice number
                            // repeats across recipients.
                            invlst = new List<B2BInv>();
                            b2bItmlist = new List<B2Bitem>();
                        }

                        
                    }

                    sFp = Convert.ToString(rw["inum"]);
                    // The invoice key is compared with the last invoice of the open recipient, not
                    // with the previous row, so after a recipient change the comparison is against
                    // an empty string.
                    if (invlst.Count > 0)
                        sCrntInum = invlst[invlst.Count - 1].inum;
                    else
                        sCrntInum = "";
                    if (i == 0 || sFp != sCrntInum)
                    {
                        // Right after a recipient change invlst is empty, so the Count guard skips
                        // this step; the items were already attached during the close above.
                        if (i > 0)
                        {
                            if (invlst.Count > 0)
                                invlst[invlst.Count - 1].itms = b2bItmlist;
                        }
                        b2bItmlist = new List<B2Bitem>();
                        // Item numbering restarts at 1 for each invoice.
                        ictr = 0;

                        invlst.Add(new B2BInv()
                        {
                            etin = string.IsNullOrWhiteSpace(Convert.ToString(rw["etin"])) ? null : Convert.ToString(rw["etin"]),
                            idt = Convert.ToString(rw["idt"]),
                            inum = Convert.ToString(rw["inum"]),
                            inv_typ = Convert.ToString(rw["inv_typ"]),
                            itms = new List<B2Bitem>(),
                            pos = Convert.ToString(rw["pos"]),
                            rchrg = Convert.ToString(rw["rchrg"]),
                            val = Convert.ToDecimal(string.Format("{0:F2}", rw["val"]))
                        });
                    }

                    // Every row adds exactly one item to the open invoice, whether or not it also
                    // opened a new invoice or recipient.
                    b2bItmlist.Add(new B2Bitem
                    {
                        num = ictr + 1,
                        itm_det = new ItmDet
                        {
                            camt = Convert.ToDecimal(string.Format("{0:F2}", rw["camt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                            rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                            samt = Convert.ToDecimal(string.Format("{0:F2}", rw["samt"])),
                            txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])),
                        }
                    }
                    );
                    ictr = ictr + 1;

                    // The last row has no following key change to close its groups, so the open
                    // invoice and recipient are closed here and passed to Tostringchecksum a final
                    // time.
                    if (i == dsB2bData.Rows.Count - 1)
                    {
                        invlst[invlst.Count - 1].itms = b2bItmlist;
                        cstlst[cstlst.Count - 1].inv = invlst;
                        string crtB2B = new JavaScriptSerializer().Serialize(invlst);
                        sGSPData = Tostringchecksum(crtB2B, invlst, null, null, "B2B");
                    }

                }

                // cstlst holds the same objects whose inv and itms were filled in above, so the
                // nested structure is complete at this point.
                objGSTR1Total.b2b = cstlst;

            }
            #endregion


            #region B2CL section - 5
            // Same two-level pattern as B2B, with the place of supply (pos) as the outer key and
            // inum as the inner key. There is no Tostringchecksum step in this section.
            if (dsB2CLData.Rows.Count > 0)
            {
                List<B2CL_Outward> B2CL = new List<B2CL_Outward>();
                List<B2CLInv> invlstb2CL = new List<B2CLInv>();
                List<B2CLItmDet> itmDetlistB2CL = new List<B2CLItmDet>();
                List<B2CLitem> b2bItmlistB2CL = new List<B2CLitem>();
                string pcode = string.Empty;
                string Currentpcode = string.Empty;
                string inum = string.Empty;
                string CurrentInum = string.Empty;
                int ictr = 0;
                for (int i = 0; i < dsB2CLData.Rows.Count; i++)
                {
                    DataRow rw = dsB2CLData.Rows[i];
                    pcode = Convert.ToString(rw["pos"]);
                    if (i > 0)
                        Currentpcode = Convert.ToString(dsB2CLData.Rows[i - 1]["pos"]);
                    // The pos key is compared with the previous row's pos, so rows must be ordered
                    // by pos.
                    if (i == 0 || pcode != Currentpcode)
                    {
                        if (B2CL.Count == 0)
                            B2CL.Add(new B2CL_Outward() { pos = Convert.ToString(rw["pos"]), inv = new List<B2CLInv>() });
                        else
                        {
                            // Closes the previous place of supply by attaching its last invoice's
                            // items and its invoice list, then starts empty lists for the new one.
                            invlstb2CL[invlstb2CL.Count - 1].itms = b2bItmlistB2CL;
                            B2CL[B2CL.Count - 1].inv = invlstb2CL;
                            B2CL.Add(new B2CL_Outward() { pos = Convert.ToString(rw["pos"]), inv = new List<B2CLInv>() });
                            invlstb2CL = new List<B2CLInv>();
                            b2bItmlistB2CL = new List<B2CLitem>();
                        }

                    }
                    inum = Convert.ToString(rw["inum"]);
                    if (invlstb2CL.Count > 0)
                        CurrentInum = invlstb2CL[invlstb2CL.Count - 1].inum;
                    else
                        CurrentInum = "";
                    // An empty invoice list after a pos change yields an empty comparison key,
                    // which forces a new invoice.
                    if (i == 0 || inum != CurrentInum)
                    {
                        if (i > 0)
                        {
                            if (invlstb2CL.Count > 0)
                                invlstb2CL[invlstb2CL.Count - 1].itms = b2bItmlistB2CL;
                        }
                        b2bItmlistB2CL = new List<B2CLitem>();
                        ictr = 0;
                        // A B2CL invoice carries only number, date, value, optional etin and
                        // items; blank etin becomes null and is omitted.
                        invlstb2CL.Add(new B2CLInv()
                        {
                            inum = Convert.ToString(rw["inum"]),
                            idt = Convert.ToString(rw["idt"]),
                            val = Convert.ToDecimal(string.Format("{0:F2}", rw["val"])),
                            etin = string.IsNullOrWhiteSpace(Convert.ToString(rw["etin"])) ? null : Convert.ToString(rw["etin"]),
                            itms = new List<B2CLitem>()
                        });

                    }
                    // Each B2CL item records integrated tax and cess only, numbered from 1 within
                    // its invoice.
                    b2bItmlistB2CL.Add(new B2CLitem
                    {
                        num = ictr + 1,
                        itm_det = new B2CLItmDet
                        {
                            rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                            txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"]))
                        }
                    }
                        );
                    ictr = ictr + 1;

                    // The last row closes the open invoice and place of supply, since no later key
                    // change will do it.
                    if (i == dsB2CLData.Rows.Count - 1)
                    {
                        invlstb2CL[invlstb2CL.Count - 1].itms = b2bItmlistB2CL;
                        B2CL[B2CL.Count - 1].inv = invlstb2CL;
                    }

                }

                objGSTR1Total.b2cl = B2CL;

            }

            #endregion

            #region B2CS Section - 7
            // One entry per row with no grouping or numbering; blank etin becomes null and is
            // omitted.
            if (dsB2CSData.Rows.Count > 0)
            {
                List<B2CS_Outward> b2cs = new List<B2CS_Outward>();
                string stype = string.Empty;
                string CurrentSType = string.Empty;
                string pos = string.Empty;
                string CurrentPos = string.Empty;
                foreach (DataRow rw in dsB2CSData.Rows)
                {
                    b2cs.Add(new B2CS_Outward() { sply_ty = Convert.ToString(rw["sply_ty"]), txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])), typ = Convert.ToString(rw["typ"]), etin = string.IsNullOrWhiteSpace(Convert.ToString(rw["etin"])) ? null : Convert.ToString(rw["etin"]), pos = Convert.ToString(rw["pos"]), rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])), iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])), camt = Convert.ToDecimal(string.Format("{0:F2}", rw["camt"])), samt = Convert.ToDecimal(string.Format("{0:F2}", rw["samt"])), csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])) });
                }
                objGSTR1Total.b2cs = b2cs;
            }
            #endregion

            #region EXP Section -3
            // Grouped by export type (exp_typ), then by invoice number. Export items carry no num
            // field.
            if (dsEXPData.Rows.Count > 0)
            {
                List<EXP_Outward> exp_outward = new List<EXP_Outward>();
                List<ExpInv> expinvlst = new List<ExpInv>();
                itmDetlist = new List<ItmDet>();
                List<ExpItmDet> expitemdetlist = new List<ExpItmDet>();
                string summarypos = string.Empty;
                string Currentsummarypos = string.Empty;
                string inum = string.Empty;
                string CurrentInum = string.Empty;
                for (int i = 0; i < dsEXPData.Rows.Count; i++)
                {
                    DataRow rw = dsEXPData.Rows[i];
                    summarypos = Convert.ToString(rw["exp_typ"]);
                    if (i > 0)
                        Currentsummarypos = Convert.ToString(dsEXPData.Rows[i - 1]["exp_typ"]);

                    // The export-type key is compared with the previous row's exp_typ, so rows
                    // must be ordered by it.
                    if (i == 0 || summarypos != Currentsummarypos)
                    {
                        if (exp_outward.Count == 0)
                            exp_outward.Add(new EXP_Outward() { exp_typ = Convert.ToString(rw["exp_typ"]), inv = new List<ExpInv>() });
                        else
                        {
                            // Closes the previous export type by attaching the open invoice's
                            // items and the invoice list before the lists are replaced.
                            expinvlst[expinvlst.Count - 1].itms = expitemdetlist;
                            exp_outward[exp_outward.Count - 1].inv = expinvlst;
                            exp_outward.Add(new EXP_Outward() { exp_typ = Convert.ToString(rw["exp_typ"]), inv = new List<ExpInv>() });
                            expinvlst = new List<ExpInv>();
                            expitemdetlist = new List<ExpItmDet>();
                        }
                    }
                    inum = Convert.ToString(rw["inum"]);
                    if (expinvlst.Count > 0)
                        CurrentInum = expinvlst[expinvlst.Count - 1].inum;
                    else
                        CurrentInum = "";
                    // The invoice key is compared with the last invoice of the open export type;
                    // after a type change that list is empty, so a new invoice always starts.
                    if (i == 0 || inum != CurrentInum)
                    {
                        if (i > 0)
                        {
                            if (expinvlst.Count > 0)
                                expinvlst[expinvlst.Count - 1].itms = expitemdetlist;
                        }
                        expitemdetlist = new List<ExpItmDet>();
                        expinvlst.Add(new ExpInv()
                        {
                            inum = Convert.ToString(rw["inum"]),
                            idt = Convert.ToString(rw["idt"]),
                            val = Convert.ToDecimal(string.Format("{0:F2}", rw["val"])),
                            sbnum = Convert.ToString(rw["sbnum"]).Trim(),
                            sbdt = string.IsNullOrWhiteSpace(Convert.ToString(rw["sbdt"])) ? null : Convert.ToString(rw["sbdt"]),
                            sbpcode = string.IsNullOrWhiteSpace(Convert.ToString(rw["sbpcode"])) ? null : Convert.ToString(rw["sbpcode"]),
                            itms = new List<ExpItmDet>()
                        });


                    }
                    expitemdetlist.Add(new ExpItmDet
                    {
                        txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])),
                        rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                        iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                        csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])),
                    }
                        );

                    // The last row closes the open invoice and export type.
                    if (i == dsEXPData.Rows.Count - 1)
                    {
                        expinvlst[expinvlst.Count - 1].itms = expitemdetlist;
                        exp_outward[exp_outward.Count - 1].inv = expinvlst;
                    }
                }
                // Only groups whose type is exactly WPAY or WOPAY are kept, so rows with any other
                // type, including different case or padding, are built and then dropped from the
                // output. If every group is dropped, exp is an empty list rather than null.
                exp_outward = exp_outward.Where(x => x.exp_typ == "WPAY" || x.exp_typ == "WOPAY").ToList();
                objGSTR1Total.exp = exp_outward;

            }
            #endregion

            #region CDNR section -9
            // Credit/debit notes to registered recipients: grouped by ctin, then by note number
            // (nt_num), then numbered items.
            if (dsCDNData.Rows.Count > 0)
            {
                List<CDNR_Outward> cdnrOutward = new List<CDNR_Outward>();
                List<CdnInv> cdninvlist = new List<CdnInv>();
                List<CDNR_ItmDet> itmDetlistcdn = new List<CDNR_ItmDet>();
                string ctin = string.Empty;
                string currentctin = string.Empty;
                string numb = string.Empty;
                string CurrentNum = string.Empty;
                int ictr = 0;
                for (int i = 0; i < dsCDNData.Rows.Count; i++)
                {
                    DataRow rw = dsCDNData.Rows[i];
                    ctin = Convert.ToString(rw["ctin"]);
                    if (i > 0)
                        currentctin = Convert.ToString(dsCDNData.Rows[i - 1]["ctin"]);

                    // The recipient key is compared with the previous row's ctin; the note key
                    // further down is compared with the last note of the open recipient.
                    if (i == 0 || ctin != currentctin)
                    {
                        if (cdnrOutward.Count == 0)
                            cdnrOutward.Add(new CDNR_Outward() { ctin = Convert.ToString(rw["ctin"]), nt = new List<CdnInv>() });
                        else
                        {


                            // Closes the previous recipient by attaching the open note's items and
                            // the note list, then passes that note list to Tostringchecksum with
                            // the tag CDNR.
                            cdninvlist[cdninvlist.Count - 1].itms = itmDetlistcdn;
                            cdnrOutward[cdnrOutward.Count - 1].nt = cdninvlist;


                            #region "AttrToString"
                            var serialize = new JavaScriptSerializer();
                            sinvTyp = serialize.Serialize(cdninvlist);
                            sGSPData = Tostringchecksum(sinvTyp, null, cdninvlist, null, "CDNR");
                            #endregion


                            cdnrOutward.Add(new CDNR_Outward() { ctin = Convert.ToString(rw["ctin"]), nt = new List<CdnInv>() });
                            cdninvlist = new List<CdnInv>();
                            itmDetlistcdn = new List<CDNR_ItmDet>();
                        }

                    }
                    numb = Convert.ToString(rw["nt_num"]);
                    if (cdninvlist.Count > 0)
                        CurrentNum = cdninvlist[cdninvlist.Count - 1].nt_num;
                    else
                        CurrentNum = "";
                    // An empty note list after a recipient change yields an empty key, so the
                    // first row of each recipient always opens a new note.
                    if (i == 0 || numb != CurrentNum)
                    {
                        if (i > 0)
                        {
                            if (cdninvlist.Count > 0)
                                cdninvlist[cdninvlist.Count - 1].itms = itmDetlistcdn;
                        }
                        itmDetlistcdn = new List<CDNR_ItmDet>();
                        ictr = 0;
                        cdninvlist.Add(new CdnInv()
                        {
                            ntty = Convert.ToString(rw["ntty"]),
                            nt_num = Convert.ToString(rw["nt_num"]),
                            nt_dt = Convert.ToString(rw["nt_dt"]),
                            pos = string.IsNullOrWhiteSpace(Convert.ToString(rw["pos"])) ? "" : Convert.ToString(rw["pos"]).Length == 1 ? "0" + Convert.ToString(rw["pos"]) : Convert.ToString(rw["pos"]),
                            rchrg = Convert.ToString(rw["rchrg"]),
                            inv_typ = Convert.ToString(rw["inv_typ"]),
                            val = Convert.ToDecimal(string.Format("{0:F2}", rw["val"])),
                            itms = new List<CDNR_ItmDet>()
                        });
                    }
                    itmDetlistcdn.Add(new CDNR_ItmDet
                    {
                        num = ictr + 1,
                        itm_det = new CDNRItmDet
                        {
                            txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])),
                            rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                            camt = Convert.ToDecimal(string.Format("{0:F2}", rw["camt"])),
                            samt = Convert.ToDecimal(string.Format("{0:F2}", rw["samt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])),
                        }
                    }
                    );
                    // Item numbers restart at 1 for each note because ictr is reset whenever a
                    // note opens.
                    ictr = ictr + 1;

                    // The last row closes the open note and recipient and passes the final note
                    // list to Tostringchecksum.
                    if (i == dsCDNData.Rows.Count - 1)
                    {

                        cdninvlist[cdninvlist.Count - 1].itms = itmDetlistcdn;

                        cdnrOutward[cdnrOutward.Count - 1].nt = cdninvlist;


                        var serialize = new JavaScriptSerializer();
                        string clscdnr = serialize.Serialize(cdninvlist);
                        sGSPData = Tostringchecksum(clscdnr, null, cdninvlist, null, "CDNR");


                    }
                }



                objGSTR1Total.cdnr = cdnrOutward;
            }
            #endregion

            #region CDNUR Section -10
            // Credit/debit notes to unregistered recipients form a flat list of notes with no
            // recipient level; each note holds its numbered items directly.
            if (dsCDNUData.Rows.Count > 0)
            {
                List<CDNUR_Outward> cdnrOutward = new List<CDNUR_Outward>();
                List<CdnInv> cdninvlist = new List<CdnInv>();
                List<CDNUR_ItmDet> itmDetlistcdn = new List<CDNUR_ItmDet>();
                string num = string.Empty;
                string currentnum = string.Empty;
                string numb = string.Empty;
                string CurrentNum = string.Empty;
                int ictr = 0;
                for (int i = 0; i < dsCDNUData.Rows.Count; i++)
                {
                    DataRow rw = dsCDNUData.Rows[i];
                    num = Convert.ToString(rw["nt_num"]);
                    // The key is compared with the nt_num of the last note added, not with the
                    // previous row, so rows of one note must be adjacent.
                    if (i > 0)
                        currentnum = cdnrOutward[cdnrOutward.Count - 1].nt_num;
                    else
                        currentnum = "";

                    if (i == 0 || num != currentnum)
                    {
                        // When a new note opens, the previous note receives its items, and the
                        // whole note list built so far is serialized and passed to
                        // Tostringchecksum with the tag CDNUR.
                        if (i > 0 && cdnrOutward.Count > 0)
                        {
                            cdnrOutward[cdnrOutward.Count - 1].itms = itmDetlistcdn;
                            var serialize = new JavaScriptSerializer();
                            string clscdnr = serialize.Serialize(cdnrOutward);
                            sGSPData = Tostringchecksum(clscdnr, null, null, cdnrOutward, "CDNUR");

                        }
                        itmDetlistcdn = new List<CDNUR_ItmDet>();
                        ictr = 0;
                        cdnrOutward.Add(new CDNUR_Outward()
                        {
                            typ = Convert.ToString(rw["typ"]),
                            ntty = Convert.ToString(rw["ntty"]),
                            nt_num = Convert.ToString(rw["nt_num"]),
                            nt_dt = Convert.ToString(rw["nt_dt"]),
                            pos = Convert.ToString(rw["typ"]) == "B2CL" ? (string.IsNullOrWhiteSpace(Convert.ToString(rw["pos"])) ? "" : Convert.ToString(rw["pos"]).Length == 1 ? "0" + Convert.ToString(rw["pos"]) : Convert.ToString(rw["pos"])) : null,
                            val = Convert.ToDecimal(string.Format("{0:F2}", rw["val"])),
                            itms = new List<CDNUR_ItmDet>()
                        });
                    }
                    // Items carry taxable value, rate, integrated tax and cess only, numbered from
                    // 1 within each note.
                    itmDetlistcdn.Add(new CDNUR_ItmDet
                    {
                        num = ictr + 1,
                        itm_det = new CDNURItmDet
                        {
                            txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])),
                            rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])),
                        }
                    }
                    );
                    ictr = ictr + 1;

                    // The last row attaches the open note's items and passes the complete list to
                    // Tostringchecksum once more.
                    if (i == dsCDNUData.Rows.Count - 1)
                    {
                        cdnrOutward[cdnrOutward.Count - 1].itms = itmDetlistcdn;

                        var serialize = new JavaScriptSerializer();
                        string clscdnr = serialize.Serialize(cdnrOutward);
                        sGSPData = Tostringchecksum(clscdnr, null, null, cdnrOutward, "CDNUR");

                    }

                }
                objGSTR1Total.cdnur = cdnrOutward;
            }
            #endregion

            #region AT Section - 11
            // Advances received, grouped by place of supply, with one rate line per row. Rows with
            // a blank pos are skipped entirely.
            if (dsATData.Rows.Count > 0)
            {
                List<AT_Outward> at = new List<AT_Outward>();
                List<ATmDet> atmDetlist = new List<ATmDet>();
                string pos = string.Empty;
                string Currentpos = string.Empty;
                int ictr = 0;

                int iRow = 0;
                DataTable dtAT = dsATData;
                while (iRow < dtAT.Rows.Count)
                {
                    DataRow rw = dtAT.Rows[iRow];
                    pos = Convert.ToString(rw["pos"]);
                    if (string.IsNullOrWhiteSpace(pos))
                    {
                        iRow++;
                        continue;
                    }
                    // The group key is compared with the previous row's pos, even when that row
                    // was skipped as blank.
                    if (iRow > 0)
                        Currentpos = Convert.ToString(dtAT.Rows[iRow - 1]["pos"]);
                    else
                        Currentpos = "";

                    if (iRow == 0 || pos != Currentpos)
                    {
                        if (at.Count == 0)
                            at.Add(new AT_Outward() { pos = Convert.ToString(rw["pos"]), sply_ty = Convert.ToString(rw["sply_ty"]), itms = new List<ATmDet>() });
                        else
                        {
                            // Closes the previous place of supply by attaching its pending rate
                            // lines before starting a new list.
                            at[at.Count - 1].itms = atmDetlist;
                            at.Add(new AT_Outward() { pos = Convert.ToString(rw["pos"]), sply_ty = Convert.ToString(rw["sply_ty"]), itms = new List<ATmDet>() });
                            atmDetlist = new List<ATmDet>();
                        }
                    }

                    atmDetlist.Add(new ATmDet()
                    {
                        rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                        ad_amt = Convert.ToDecimal(string.Format("{0:F2}", rw["ad_amt"])),
                        iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                        camt = Convert.ToDecimal(string.Format("{0:F2}", rw["camt"])),
                        samt = Convert.ToDecimal(string.Format("{0:F2}", rw["samt"])),
                        csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])),
                    }
                        );

                    iRow++;
                }
                // The final group receives its items after the loop, so it is closed even when
                // the last row is one of the skipped blank-place rows.
                if (at.Count > 0)
                    at[at.Count - 1].itms = atmDetlist;

                objGSTR1Total.at = at;
            }
            #endregion

            #region ATAdjusted Section -11A
            // Advance adjustments: same grouping as the advances section, by pos compared with the
            // previous row, with sply_ty taken from each group's first row and one rate line per
            // row.
            if (dsATAdJData.Rows.Count > 0)
            {
                List<TaxPaidData_Outward> adjust = new List<TaxPaidData_Outward>();
                List<TXPitms> txpitmsDetlist = new List<TXPitms>();
                string pos = string.Empty;
                string Currentpos = string.Empty;
                int ictr = 0;
                for (int i = 0; i < dsATAdJData.Rows.Count; i++)
                {
                    DataRow rw = dsATAdJData.Rows[i];
                    pos = Convert.ToString(rw["pos"]);
                    if (i > 0)
                        Currentpos = Convert.ToString(dsATAdJData.Rows[i - 1]["pos"]);
                    else
                        Currentpos = "";

                    if (i == 0 || pos != Currentpos)
                    {
                        if (adjust.Count == 0)
                            adjust.Add(new TaxPaidData_Outward() { pos = Convert.ToString(rw["pos"]), sply_ty = Convert.ToString(rw["sply_ty"]), itms = new List<TXPitms>() });
                        else
                        {
                            // Closes the previous place of supply with its pending lines before
                            // the list is replaced.
                            adjust[adjust.Count - 1].itms = txpitmsDetlist;
                            adjust.Add(new TaxPaidData_Outward() { pos = Convert.ToString(rw["pos"]), sply_ty = Convert.ToString(rw["sply_ty"]), itms = new List<TXPitms>() });
                            txpitmsDetlist = new List<TXPitms>();
                        }
                    }

                    txpitmsDetlist.Add(new TXPitms()
                    {
                        rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"])),
                        ad_amt = Convert.ToDecimal(string.Format("{0:F2}", rw["ad_amt"])),
                        iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                        camt = Convert.ToDecimal(string.Format("{0:F2}", rw["camt"])),
                        samt = Convert.ToDecimal(string.Format("{0:F2}", rw["samt"])),
                        csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"])),
                    }
                        );

                    // The last row closes the open group, since no later pos change will.
                    if (i == dsATAdJData.Rows.Count - 1)
                    {
                        adjust[adjust.Count - 1].itms = txpitmsDetlist;
                    }

                }

                objGSTR1Total.txpd = adjust;
            }
            #endregion

            #region HSNSummary Section - 12
            // One HSN entry per row with a non-blank code, held under a single data list.
            if (dsHSNsummaryData.Rows.Count > 0)
            {
                List<HSNdetails> hsn = new List<HSNdetails>();
                HSN_Summary objHSNSummary = new HSN_Summary();
                string uqc = string.Empty;
                string currentuqc = string.Empty;
                string num = string.Empty;
                string currentnum = string.Empty;

                // Services (codes starting with 99) carry no quantity or unit

                for (int i = 0; i < dsHSNsummaryData.Rows.Count; i++)
                {
                    DataRow rw = dsHSNsummaryData.Rows[i];
                    // Apostrophes are removed from the code and it is trimmed before the blank
                    // check; rows that end up empty are skipped.
                    if (Convert.ToString(rw["hsn_sc"]).Replace("'", "").Trim() != "")
                    {

                        uqc = Convert.ToString(rw["uqc"]);
                        if (!string.IsNullOrWhiteSpace(uqc))
                        {
                            // A non-blank unit is cut to its first three characters, for example
                            // "NOS-NUMBERS" becomes "NOS". A unit shorter than three characters
                            // throws, which lands in the catch and returns null for the whole
                            // return.
                            uqc = uqc.Substring(0, 3);
                        }
                        decimal iQty = Convert.ToDecimal(string.Format("{0:F2}", rw["qty"]));
                        decimal amntValue = Convert.ToDecimal(string.Format("{0:F2}", rw["val"]));

                        decimal rt = Convert.ToDecimal(string.Format("{0:F2}", rw["rt"]));

                        // The code is checked after apostrophes are removed and it is trimmed, so
                        // "'998314" is treated as a service.
                        if (Convert.ToString(rw["hsn_sc"]).Replace("'", "").Trim().StartsWith("99"))
                        {
                            uqc = "NA";
                            iQty = Convert.ToDecimal("0.00");
                        }
                        // For periods the post-March check accepts, the val field is written as
                        // 0.00 whatever the row holds.
                        if (bHSNJsonPostMarch)
                        {
                            amntValue = Convert.ToDecimal("0.00");
                        }

                        hsn.Add(new HSNdetails
                        {
                            num = i + 1,
                            hsn_sc = Convert.ToString(rw["hsn_sc"]).Replace("'", "").Trim(),
                            uqc = uqc,
                            rt = rt,
                            qty = iQty,
                            val = amntValue,
                            txval = Convert.ToDecimal(string.Format("{0:F2}", rw["txval"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", rw["iamt"])),
                            camt = Convert.ToDecimal(string.Format("{0:F2}", rw["camt"])),
                            samt = Convert.ToDecimal(string.Format("{0:F2}", rw["samt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", rw["csamt"]))

                        }
                            );
                    }

                }
                objHSNSummary.data = hsn;
                objGSTR1Total.hsn = objHSNSummary;
            }
            #endregion

            #region NIL RATED section-8
            // Nil-rated, exempt and non-GST supplies form one flat list with one entry per row
            // under the nil object.
            if (dsNILData.Rows.Count > 0)
            {
                NilRated_Outward nil_outward = new NilRated_Outward();
                List<NilSupply> nillist = new List<NilSupply>();
                string currentdscr = string.Empty;
                string dscr = string.Empty;
                string currentnum = string.Empty;
                string uqc = string.Empty;
                foreach (DataRow rw in dsNILData.Rows)
                {

                    nillist.Add(new NilSupply()
                    {
                        sply_ty = Convert.ToString(rw["sply_ty"]),
                        nil_amt = Convert.ToDecimal(string.Format("{0:F2}", rw["nil_amt"])),
                        expt_amt = Convert.ToDecimal(string.Format("{0:F2}", rw["expt_amt"])),
                        ngsup_amt = Convert.ToDecimal(string.Format("{0:F2}", rw["ngsup_amt"]))
                    }

                    );
                }

                nil_outward.inv = nillist;
                objGSTR1Total.nil = nil_outward;
            }
            #endregion



            #region Doc Section - 13
            // Documents issued, grouped by series number (doc_num) compared with the previous row,
            // with one numbered line per row.
            if (dsDOCsData.Rows.Count > 0)
            {
                Doc_Issued objDocs = new Doc_Issued();
                List<Doc_Details> lstobjDocs = new List<Doc_Details>();
                List<Doc_linewiseDetails> linewiseDocs = new List<Doc_linewiseDetails>();
                string docnum = string.Empty;
                string Currentdocnum = string.Empty;
                string numb = string.Empty;
                string CurrentNum = string.Empty;
                int ictr = 0;
                for (int i = 0; i < dsDOCsData.Rows.Count; i++)
                {
                    DataRow rw = dsDOCsData.Rows[i];
                    docnum = Convert.ToString(rw["doc_num"]);
                    if (i > 0)
                        Currentdocnum = Convert.ToString(dsDOCsData.Rows[i - 1]["doc_num"]);
                    else
                        Currentdocnum = "";

                    if (i == 0 || docnum != Currentdocnum)
                    {
                        // Line numbering restarts at 1 whenever a new doc_num group opens.
                        ictr = 0;
                        if (lstobjDocs.Count == 0)
                            lstobjDocs.Add(new Doc_Details() { doc_num = Convert.ToInt32(rw["doc_num"]), docs = new List<Doc_linewiseDetails>() });
                        else
                        {
                            // Closes the previous series by attaching its pending lines before the
                            // list is replaced.
                            lstobjDocs[lstobjDocs.Count - 1].docs = linewiseDocs;
                            lstobjDocs.Add(new Doc_Details() { doc_num = Convert.ToInt32(rw["doc_num"]), docs = new List<Doc_linewiseDetails>() });
                            linewiseDocs = new List<Doc_linewiseDetails>();
                        }
                    }

                    linewiseDocs.Add(new Doc_linewiseDetails()
                    {
                        num = ictr + 1,
                        @from = Convert.ToString(rw["from"]),
                        to = Convert.ToString(rw["to"]),
                        totnum = Convert.ToInt32(rw["totnum"]),
                        cancel = Convert.ToInt32(rw["cancel"]),
                        net_issue = Math.Abs(Convert.ToInt32(rw["totnum"]) - Convert.ToInt32(rw["cancel"]))
                    }
                    );
                    ictr = ictr + 1;

                    // The last row closes the open series.
                    if (i == dsDOCsData.Rows.Count - 1)
                    {
                        lstobjDocs[lstobjDocs.Count - 1].docs = linewiseDocs;
                    }

                }
                objDocs.doc_det = lstobjDocs;
                objGSTR1Total.doc_issue = objDocs;
            }
            #endregion




            // Null-valued properties are omitted, which removes sections with no rows as well as
            // the etin, shipping bill and pos values set to null above.
            sTempString = JsonConvert.SerializeObject(objGSTR1Total, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });

            // For periods the post-March check rejects, the JSON is parsed again and the rt
            // property is removed from every HSN data entry. The output is then serialized again
            // without indentation. This step runs only when an hsn section exists.
            if (!bHSNJsonPostMarch)
            {
                JObject myDetails = (JObject)JsonConvert.DeserializeObject(sTempString);
                if (myDetails["hsn"] != null)
                {
                    foreach (JObject objHSN in myDetails["hsn"]["data"].Children<JObject>())
                    {
                        JProperty itemToRemove = objHSN.Property("rt");
                        if (itemToRemove != null)
                            itemToRemove.Remove();
                    }

                    sTempString = JsonConvert.SerializeObject(myDetails);
                }
            }

            // The result is assigned only after every section has been built and serialized, so
            // the caller receives either the complete JSON or null.
            sGSTR1JsonData = sTempString;
            }
            catch (Exception ex)
            {
                // The failure is logged under the FocusGSPAPI tag, and only the exception message
                // is returned to the caller through strError.
                SetLog.Log("FocusGSPAPI", "GenerateGSTR1OfflineJsonData Error : " + ex.Message.ToString());
                strError = ex.Message;
                sGSTR1JsonData = null;
            }
            return sGSTR1JsonData;

        }

        #endregion
    }
}
