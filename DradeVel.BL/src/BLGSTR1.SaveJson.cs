/*
 * Builds the monthly GSTR1 JSON from one DataTable per return section, turning flat rows into the
 * nested lists of a GSTR1_Total object and returning the JSON that the schema validator produces
 * from it. A section is filled only when its table has rows. The grouped sections start a new
 * group, invoice or note whenever the key differs from the one before, so rows must arrive sorted
 * by those keys. One flag from IsHSNSummaryJsonPostMarch controls two linked HSN steps: it zeroes
 * HSN values when true and strips the rate property from the validated JSON when false. Any
 * failure returns null and leaves a message in strError.
 */
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR1;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using AlmenoDataStructs = DradeVel.DataStructs;
namespace DradeVel.BL
{
    #region GSTR1

    public partial class BLGSTR1
    {
        /// <summary>
        /// Returns the JSON text, or null on validation failure or exception, with strError
        /// carrying the reason. Every DataTable argument must be non-null, because each section
        /// reads Rows.Count before anything else; a null table throws inside the try and ends in
        /// the catch. Each column named below must exist in its table, since DataRow's string
        /// indexer throws ArgumentException for an unknown column, which also ends in the catch.
        /// </summary>
        public string GenerateSaveGSTR1JSON(AlmenoDataStructs.GSTPreferences objPref, string sMonth, string sGSTIN, DataTable dsB2bData, DataTable dsEXPData, DataTable dsB2CLData, DataTable dsB2CSData, DataTable dsATData, DataTable dsATAdJData, DataTable dsCDNData, DataTable dsCDNUData, DataTable dsHSNsummaryData, DataTable dsNILData, DataTable dsDOCsData, ref string strError)
        {
            string strFP;
            GSTR1_Total objGSTR1 = new GSTR1_Total();
            string jsnser = string.Empty;
            string bsnser = string.Empty;
            string newHash = string.Empty;
            bool isMarchHsnGlobal;
            try
            {
                // The period text is used exactly as passed, with no parsing or reformatting. It
                // feeds both the fp property and the HSN flag below.
                strFP = sMonth;

                objGSTR1.gstin = sGSTIN;
                objGSTR1.fp = strFP;
                // Formatting with F2 and parsing back rounds the turnover to two decimal places.
                // For example, 1234.5 becomes the text "1234.50" and then 1234.50m. Both steps use
                // the current culture, so the text round-trips. The same pattern converts every
                // amount below, so a DBNull cell, which formats to an empty string, makes
                // Convert.ToDecimal throw.
                objGSTR1.gt = Convert.ToDecimal(string.Format("{0:F2}", objPref.fAggregateTurnOverLFY));
                objGSTR1.cur_gt = Convert.ToDecimal(string.Format("{0:F2}", objPref.fAggregateTurnOverAprJun));
                objGSTR1.version = "GST2.4";
                objGSTR1.hash = "hash";

                // Computed once from the period and read in two places. With true, the HSN loop
                // zeroes each val; with false, the rt property is removed from every HSN entry
                // after validation.
                isMarchHsnGlobal = objBLGen.IsHSNSummaryJsonPostMarch(strFP);

                ItmDet objItmDet4 = new ItmDet();
                B2Bitem objItem_B2b = new B2Bitem();

                List<ItmDet> ilstItmDet = new List<ItmDet>();
                List<B2Bitem> ilstItm_B2b = new List<B2Bitem>();


                List<ItmDet> ilstItmDet2 = new List<ItmDet>();
                List<B2Bitem> ilstItm_Cdnr = new List<B2Bitem>();

                // B2B rows are grouped in two levels: consecutive rows with the same ctin form one
                // customer entry, and within it consecutive rows with the same inum form one
                // invoice whose rows become its items. For example, rows (C1,A), (C1,A), (C1,B),
                // (C2,A) give customer C1 with invoices A (two items) and B (one item), then
                // customer C2 with invoice A.
                if (dsB2bData.Rows.Count > 0)
                {
                    List<B2B_Outward> lstInv = new List<B2B_Outward>();
                    List<B2BInv> lstInv4 = new List<B2BInv>();

                    ilstItmDet = new List<ItmDet>();
                    ilstItm_B2b = new List<B2Bitem>();
                    objItmDet4 = new ItmDet();
                    objItem_B2b = new B2Bitem();


                    String sCurInum = string.Empty;
                    String sCurCtin = string.Empty;
                    String sLastInum = string.Empty;
                    String sPrevCtin = string.Empty;
                    int i = 0;
                    int j = 0;

                    // i is the current row index, so Rows[i - 1] is always the row just before
                    // this one. That lets the customer change be detected by comparing ctin with
                    // the previous row.
                    foreach (DataRow drB2B in dsB2bData.Rows)
                    {
                        sCurCtin = drB2B["ctin"].ToString();
                        if (i > 0)
                            sPrevCtin = dsB2bData.Rows[i - 1]["ctin"].ToString();
                        // Starts a new customer entry on the first row or when ctin differs from
                        // the previous row. The very first customer needs no closing, so only
                        // later changes run the else branch.
                        if (i == 0 || sCurCtin != sPrevCtin)
                        {
                            if (lstInv.Count == 0)
                            {
                                lstInv.Add(new B2B_Outward
                                {
                                    ctin = drB2B["ctin"].ToString(),
                                    inv = new List<B2BInv>()
                                });
                            }
                            else
                            {
                                // Closes the previous customer. The pending items go onto its last
                                // invoice, and the invoice list is attached to it by reference.
                                // That is why fresh lists are created afterwards instead of
                                // clearing the current ones: clearing would empty the customer
                                // just closed.
                                lstInv4[lstInv4.Count - 1].itms = ilstItm_B2b;
                                #region calculate Checksum
                                lstInv[lstInv.Count - 1].inv = lstInv4;
                                var jsonSerialiser = new JavaScriptSerializer();
                                string b2bjson = jsonSerialiser.Serialize(lstInv4);
                                // The closed customer's invoices are serialized with
                                // JavaScriptSerializer and passed with the "B2B" tag to
                                // Tostringchecksum. Its result is stored in newHash, which each
                                // later call replaces.
                                newHash = Tostringchecksum(b2bjson, lstInv4, null, null, "B2B");
                                #endregion
                                lstInv.Add(new B2B_Outward
                                {
                                    ctin = drB2B["ctin"].ToString(),
                                    inv = new List<B2BInv>()
                                });
                                lstInv4 = new List<B2BInv>();
                                ilstItm_B2b = new List<B2Bitem>();
                            }
                        }

                        sCurInum = drB2B["inum"].ToString();
                        // An empty invoice list after a customer change makes sLastInum empty, so the
                        // first invoice of each customer always opens a new entry unless its
                        // number is itself empty.
                        if (lstInv4.Count > 0)
                            sLastInum = lstInv4[lstInv4.Count - 1].inum;
                        else
                            sLastInum = "";
                        // A new invoice opens on the first row or when inum differs from the last
                        // invoice already in the current customer's list. Comparing against that
                        // list, rather than the previous row, makes a customer change always open
                        // a new invoice.
                        if (i == 0 || sCurInum != sLastInum)
                        {
                            // Before opening an invoice, the items gathered so far go to the
                            // invoice being left. Right after a customer change the list is empty,
                            // so this is skipped; the closing was already done in the customer
                            // branch.
                            if (i > 0)
                            {
                                if (lstInv4.Count > 0)
                                    lstInv4[lstInv4.Count - 1].itms = ilstItm_B2b;
                            }
                            // Items and the counter j restart per invoice, so item numbers begin
                            // at 1 again for every invoice.
                            ilstItm_B2b = new List<B2Bitem>();
                            j = 0;
                            // Invoice-level fields (date, value, place of supply, reverse charge,
                            // type) come only from the invoice's first row; the same columns on
                            // its later rows are ignored. A blank or whitespace etin is sent as
                            // null rather than as an empty string.
                            lstInv4.Add(new B2BInv
                            {
                                inum = drB2B["inum"].ToString(),
                                idt = drB2B["idt"].ToString(),
                                val = Convert.ToDecimal(string.Format("{0:F2}", drB2B["val"])),
                                pos = drB2B["pos"].ToString(),
                                rchrg = drB2B["rchrg"].ToString(),
                                etin = string.IsNullOrWhiteSpace(Convert.ToString(drB2B["etin"])) ? null : Convert.ToString(drB2B["etin"]),
                                inv_typ = drB2B["inv_typ"].ToString(),
                                itms = new List<B2Bitem>(),
                            });
                        }
                        // Each row adds one item numbered j + 1 within its invoice. For an invoice
                        // spread over three rows, the items get num 1, 2 and 3.
                        ilstItm_B2b.Add(new B2Bitem
                        {
                            num = j + 1,
                            itm_det = new ItmDet
                            {
                                rt = Convert.ToDecimal(string.Format("{0:F2}", drB2B["rt"])),
                                txval = Convert.ToDecimal(string.Format("{0:F2}", drB2B["txval"])),
                                iamt = Convert.ToDecimal(string.Format("{0:F2}", drB2B["iamt"])),
                                camt = Convert.ToDecimal(string.Format("{0:F2}", drB2B["camt"])),
                                samt = Convert.ToDecimal(string.Format("{0:F2}", drB2B["samt"])),
                                csamt = Convert.ToDecimal(string.Format("{0:F2}", drB2B["csamt"]))
                            }
                        });
                        j++;
                        // Nothing runs after the last row to flush pending data, so the final row
                        // closes its invoice and customer here and computes that customer's
                        // checksum.
                        if (i == dsB2bData.Rows.Count - 1)
                        {
                            lstInv4[lstInv4.Count - 1].itms = ilstItm_B2b;
                            #region calculate Checksum
                            lstInv[lstInv.Count - 1].inv = lstInv4;
                            var jsonSerialiser = new JavaScriptSerializer();
                            string b2bjson = jsonSerialiser.Serialize(lstInv4);
                            newHash = Tostringchecksum(b2bjson, lstInv4, null, null, "B2B");
                            #endregion
                        }
                        i++;
                    }
                    // The root b2b list is set once, after all rows are processed.
                    objGSTR1.b2b = lstInv;
                }
                // B2CL rows are grouped like B2B, but the outer key is pos instead of ctin. Each
                // place-of-supply entry holds invoices keyed by consecutive inum, and no checksum
                // is computed for this section.
                if (dsB2CLData.Rows.Count > 0)
                {
                    List<B2CL_Outward> lstInv2 = new List<B2CL_Outward>();
                    List<B2CLInv> lstInv5 = new List<B2CLInv>();

                    List<B2CLItmDet> ilstItmDet3 = new List<B2CLItmDet>();
                    List<B2CLitem> ilstItm_B2Cl = new List<B2CLitem>();


                    String sCurInum = string.Empty;
                    String sCurPos = string.Empty;
                    String sLastInum = string.Empty;
                    String sPrevPos = string.Empty;
                    int k = 0;
                    int j = 0;

                    foreach (DataRow drB2CL in dsB2CLData.Rows)
                    {
                        sCurPos = drB2CL["pos"].ToString();
                        if (j > 0)
                            sPrevPos = dsB2CLData.Rows[j - 1]["pos"].ToString();
                        // j is the row index here, so Rows[j - 1] is the previous row. A new pos
                        // entry starts on the first row or when pos changes.
                        if (j == 0 || sCurPos != sPrevPos)
                        {
                            if (lstInv2.Count == 0)
                            {
                                lstInv2.Add(new B2CL_Outward
                                {
                                    pos = drB2CL["pos"].ToString(),
                                    inv = new List<B2CLInv>()
                                });
                            }
                            else
                            {
                                // Closes the previous place-of-supply group by attaching the
                                // pending items and its invoice list, then starts fresh lists for
                                // the new group.
                                lstInv5[lstInv5.Count - 1].itms = ilstItm_B2Cl;
                                lstInv2[lstInv2.Count - 1].inv = lstInv5;
                                lstInv2.Add(new B2CL_Outward
                                {
                                    pos = drB2CL["pos"].ToString(),
                                    inv = new List<B2CLInv>()
                                });
                                lstInv5 = new List<B2CLInv>();
                                ilstItm_B2Cl = new List<B2CLitem>();
                            }
                        }

                        sCurInum = drB2CL["inum"].ToString();
                        if (lstInv5.Count > 0)
                            sLastInum = lstInv5[lstInv5.Count - 1].inum;
                        else
                            sLastInum = "";
                        // A new invoice opens when inum differs from the last invoice of the
                        // current pos group; the item counter k restarts at 0.
                        if (j == 0 || sCurInum != sLastInum)
                        {
                            if (j > 0)
                            {
                                if (lstInv5.Count > 0)
                                    lstInv5[lstInv5.Count - 1].itms = ilstItm_B2Cl;
                            }
                            ilstItm_B2Cl = new List<B2CLitem>();
                            k = 0;
                            lstInv5.Add(new B2CLInv
                            {
                                inum = drB2CL["inum"].ToString(),
                                idt = drB2CL["idt"].ToString(),
                                val = Convert.ToDecimal(string.Format("{0:F2}", drB2CL["val"])),
                                etin = string.IsNullOrWhiteSpace(Convert.ToString(drB2CL["etin"])) ? null : Convert.ToString(drB2CL["etin"]),
                                itms = new List<B2CLitem>()
                            });

                        }
                        // B2CL items carry only rate, taxable value, integrated tax and cess,
                        // numbered k + 1 within the invoice.
                        ilstItm_B2Cl.Add(new B2CLitem
                        {
                            num = k + 1,
                            itm_det = new B2CLItmDet
                            {
                                rt = Convert.ToDecimal(string.Format("{0:F2}", drB2CL["rt"])),
                                txval = Convert.ToDecimal(string.Format("{0:F2}", drB2CL["txval"])),
                                iamt = Convert.ToDecimal(string.Format("{0:F2}", drB2CL["iamt"])),
                                csamt = Convert.ToDecimal(string.Format("{0:F2}", drB2CL["csamt"]))
                            }
                        });
                        k++;
                        // The last row flushes the open invoice and pos group, since nothing runs
                        // after the loop.
                        if (j == dsB2CLData.Rows.Count - 1)
                        {
                            lstInv5[lstInv5.Count - 1].itms = ilstItm_B2Cl;
                            lstInv2[lstInv2.Count - 1].inv = lstInv5;
                        }
                        j++;
                    }
                    objGSTR1.b2cl = lstInv2;
                }
                // B2CS needs no grouping: each row becomes one entry with its own type, place of
                // supply, rate and amounts, in table order.
                if (dsB2CSData.Rows.Count > 0)
                {
                    List<B2CS_Outward> lstInv3 = new List<B2CS_Outward>();
                    string prNm6 = string.Empty;
                    String prNm8 = string.Empty;
                    String prNme6 = string.Empty;
                    String sply_ty = string.Empty;

                    foreach (DataRow drB2CS in dsB2CSData.Rows)
                    {
                        lstInv3.Add(new B2CS_Outward
                        {
                            sply_ty = drB2CS["sply_ty"].ToString(),
                            txval = Convert.ToDecimal(string.Format("{0:F2}", drB2CS["txval"])),
                            typ = Convert.ToString(drB2CS["typ"]),
                            etin = string.IsNullOrWhiteSpace(Convert.ToString(drB2CS["etin"])) ? null : Convert.ToString(drB2CS["etin"]),
                            pos = drB2CS["pos"].ToString(),
                            rt = Convert.ToDecimal(string.Format("{0:F2}", drB2CS["rt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", drB2CS["iamt"])),
                            camt = Convert.ToDecimal(string.Format("{0:F2}", drB2CS["camt"])),
                            samt = Convert.ToDecimal(string.Format("{0:F2}", drB2CS["samt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", drB2CS["csamt"]))
                        });
                    }
                    objGSTR1.b2cs = lstInv3;
                }

                // Export rows are grouped by consecutive exp_typ, and within each type by
                // consecutive inum. A type change closes the open invoice and type group before a
                // new one starts.
                if (dsEXPData.Rows.Count > 0)
                {
                    List<EXP_Outward> lstInv6 = new List<EXP_Outward>();
                    List<ExpInv> lstInv7 = new List<ExpInv>();
                    ilstItmDet = new List<ItmDet>();
                    List<ExpItmDet> ilstItmDet4 = new List<ExpItmDet>();

                    String sCurInum = string.Empty;
                    String sCurExpTyp = string.Empty;
                    String sLastInum = string.Empty;
                    String sPrevExpTyp = string.Empty;
                    int j = 0;

                    foreach (DataRow drEXP in dsEXPData.Rows)
                    {
                        // j is the row index, used both to read the previous row's exp_typ and to
                        // detect the last row.
                        sCurExpTyp = drEXP["exp_typ"].ToString();
                        if (j > 0)
                            sPrevExpTyp = dsEXPData.Rows[j - 1]["exp_typ"].ToString();
                        if (j == 0 || sCurExpTyp != sPrevExpTyp)
                        {
                            if (lstInv6.Count == 0)
                            {
                                lstInv6.Add(new EXP_Outward
                                {
                                    exp_typ = drEXP["exp_typ"].ToString(),
                                    inv = new List<ExpInv>()
                                });
                            }
                            else
                            {
                                lstInv7[lstInv7.Count - 1].itms = ilstItmDet4;
                                lstInv6[lstInv6.Count - 1].inv = lstInv7;

                                lstInv6.Add(new EXP_Outward
                                {
                                    exp_typ = drEXP["exp_typ"].ToString(),
                                    inv = new List<ExpInv>()
                                });
                                lstInv7 = new List<ExpInv>();
                                ilstItmDet4 = new List<ExpItmDet>();
                            }
                        }

                        sCurInum = drEXP["inum"].ToString();
                        if (lstInv7.Count > 0)
                            sLastInum = lstInv7[lstInv7.Count - 1].inum;
                        else
                            sLastInum = "";
                        if (j == 0 || sCurInum != sLastInum)
                        {
                            if (j > 0)
                            {
                                if (lstInv7.Count > 0)
                                    lstInv7[lstInv7.Count - 1].itms = ilstItmDet4;
                            }
                            ilstItmDet4 = new List<ExpItmDet>();
                            // Shipping-bill number is trimmed, while a blank shipping-bill date or
                            // port code is sent as null. As in the other sections, only the
                            // invoice's first row supplies these fields.
                            lstInv7.Add(new ExpInv
                            {
                                inum = drEXP["inum"].ToString(),
                                idt = (drEXP["idt"].ToString()),

                                val = Convert.ToDecimal(string.Format("{0:F2}", drEXP["val"])),
                                sbnum = Convert.ToString(drEXP["sbnum"]).Trim(),
                                sbdt = string.IsNullOrWhiteSpace(Convert.ToString(drEXP["sbdt"])) ? null : Convert.ToString(drEXP["sbdt"]),
                                sbpcode = string.IsNullOrWhiteSpace(Convert.ToString(drEXP["sbpcode"])) ? null : Convert.ToString(drEXP["sbpcode"]),
                                itms = new List<ExpItmDet>()
                            });
                        }

                        // Export items have no num field and carry only taxable value, rate and
                        // integrated tax.
                        ilstItmDet4.Add(new ExpItmDet
                        {
                            txval = Convert.ToDecimal(string.Format("{0:F2}", drEXP["txval"])),
                            rt = Convert.ToDecimal(string.Format("{0:F2}", drEXP["rt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", drEXP["iamt"]))
                        });

                        if (j == dsEXPData.Rows.Count - 1)
                        {
                            lstInv7[lstInv7.Count - 1].itms = ilstItmDet4;
                            lstInv6[lstInv6.Count - 1].inv = lstInv7;
                        }
                        j++;
                    }

                    // After grouping, only groups whose exp_typ is exactly "WPAY" or "WOPAY" are
                    // kept. The comparison is case-sensitive, so groups with any other text,
                    // including other casing, are dropped along with their invoices.
                    lstInv6 = lstInv6.Where(x => x.exp_typ == "WPAY" || x.exp_typ == "WOPAY")?.ToList();
                    objGSTR1.exp = lstInv6;
                }
                // CDNR rows are grouped by consecutive ctin into customer entries, each holding
                // notes keyed by consecutive nt_num. This mirrors the B2B structure, with notes in
                // place of invoices.
                if (dsCDNData.Rows.Count > 0)
                {
                    List<CDNR_Outward> lstInv2 = new List<CDNR_Outward>();
                    List<CdnInv> lstInv6 = new List<CdnInv>();
                    List<CDNR_ItmDet> ilstItmDet4 = new List<CDNR_ItmDet>();

                    String sCurNtNum = string.Empty;
                    String sCurCtin = string.Empty;
                    String sLastNtNum = string.Empty;
                    String sPrevCtin = string.Empty;
                    int k = 0;
                    int j = 0;

                    foreach (DataRow drCDNR in dsCDNData.Rows)
                    {
                        sCurCtin = drCDNR["ctin"].ToString();
                        if (j > 0)
                            sPrevCtin = dsCDNData.Rows[j - 1]["ctin"].ToString();
                        if (j == 0 || sCurCtin != sPrevCtin)
                        {
                            if (lstInv2.Count == 0)
                            {
                                lstInv2.Add(new CDNR_Outward
                                {
                                    ctin = drCDNR["ctin"].ToString(),
                                    nt = new List<CdnInv>()
                                });
                            }
                            else
                            {
                                // Closes the previous customer's notes and passes their serialized
                                // form to Tostringchecksum with the "CDNR" tag. The list goes in
                                // the third argument, where B2B uses the second.
                                lstInv6[lstInv6.Count - 1].itms = ilstItmDet4;
                                lstInv2[lstInv2.Count - 1].nt = lstInv6;
                                string b2bjson = new JavaScriptSerializer().Serialize(lstInv6);
                                newHash = Tostringchecksum(b2bjson, null, lstInv6, null, "CDNR");

                                lstInv2.Add(new CDNR_Outward
                                {
                                    ctin = drCDNR["ctin"].ToString(),
                                    nt = new List<CdnInv>()
                                });
                                lstInv6 = new List<CdnInv>();
                                ilstItmDet4 = new List<CDNR_ItmDet>();
                            }
                        }

                        sCurNtNum = drCDNR["nt_num"].ToString();
                        if (lstInv6.Count > 0)
                            sLastNtNum = lstInv6[lstInv6.Count - 1].nt_num;
                        else
                            sLastNtNum = "";
                        // A new note opens when nt_num differs from the last note of the current
                        // customer, and the item counter k restarts. Note type, date and value
                        // come from the note's first row.
                        if (j == 0 || sCurNtNum != sLastNtNum)
                        {
                            if (j > 0)
                            {
                                if (lstInv6.Count > 0)
                                    lstInv6[lstInv6.Count - 1].itms = ilstItmDet4;
                            }
                            ilstItmDet4 = new List<CDNR_ItmDet>();
                            k = 0;
                            lstInv6.Add(new CdnInv
                            {
                                ntty = drCDNR["ntty"].ToString(),
                                nt_num = drCDNR["nt_num"].ToString(),
                                nt_dt = drCDNR["nt_dt"].ToString(),
                                val = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["val"])),
                                itms = new List<CDNR_ItmDet>(),


                            });
                        }

                        ilstItmDet4.Add(new CDNR_ItmDet
                        {
                            num = k + 1,
                            itm_det = new CDNRItmDet
                            {
                                txval = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["txval"])),
                                rt = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["rt"])),
                                iamt = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["iamt"])),
                                camt = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["camt"])),
                                samt = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["samt"])),
                                csamt = Convert.ToDecimal(string.Format("{0:F2}", drCDNR["csamt"]))
                            }
                        });

                        k++;
                        // The last row closes the open note and customer and runs the CDNR
                        // checksum once more.
                        if (j == dsCDNData.Rows.Count - 1)
                        {
                            lstInv6[lstInv6.Count - 1].itms = ilstItmDet4;
                            lstInv2[lstInv2.Count - 1].nt = lstInv6;
                            var b2bjson = new JavaScriptSerializer().Serialize(lstInv6);
                            newHash = Tostringchecksum(b2bjson, null, lstInv6, null, "CDNR");
                        }
                        j++;
                    }
                    objGSTR1.cdnr = lstInv2;
                }
                // CDNUR has no customer level. Each note is a top-level entry with its own typ,
                // and consecutive rows with the same nt_num become that note's items.
                if (dsCDNUData.Rows.Count > 0)
                {
                    List<CDNUR_Outward> lstInv2 = new List<CDNUR_Outward>();
                    List<CdnInv> lstInv6 = new List<CdnInv>();
                    List<CDNUR_ItmDet> ilstItmDet4 = new List<CDNUR_ItmDet>();

                    String prNm10 = string.Empty;
                    String sCurNtNum = string.Empty;
                    String SO2 = string.Empty;
                    String sLastNtNum = string.Empty;
                    int k = 0;
                    int j = 0;


                    foreach (DataRow drCDNUR in dsCDNUData.Rows)
                    {
                        sCurNtNum = drCDNUR["nt_num"].ToString();
                        // The comparison is against the last note already added, not the previous
                        // table row. On the first row the empty string is used, and the j == 0
                        // test opens the first note.
                        if (j > 0)
                            sLastNtNum = lstInv2[lstInv2.Count - 1].nt_num;
                        else
                            sLastNtNum = "";
                        if (j == 0 || sCurNtNum != sLastNtNum)
                        {
                            if (j > 0 && lstInv2.Count > 0)
                            {
                                lstInv2[lstInv2.Count - 1].itms = ilstItmDet4;
                                // When a note closes, the whole list of notes built so far is
                                // serialized, so each checksum call covers every earlier note as
                                // well. The final call at the last row covers the complete list.
                                var b2bjson = new JavaScriptSerializer().Serialize(lstInv2);
                                newHash = Tostringchecksum(b2bjson, null, null, lstInv2, "CDNUR");
                            }
                            ilstItmDet4 = new List<CDNUR_ItmDet>();
                            k = 0;
                            lstInv2.Add(new CDNUR_Outward
                            {
                                typ = drCDNUR["typ"].ToString(),
                                ntty = drCDNUR["ntty"].ToString(),
                                nt_num = drCDNUR["nt_num"].ToString(),
                                nt_dt = drCDNUR["nt_dt"].ToString(),
                                val = Convert.ToDecimal(string.Format("{0:F2}", drCDNUR["val"])),
                                itms = new List<CDNUR_ItmDet>(),
                            });
                        }

                        ilstItmDet4.Add(new CDNUR_ItmDet
                        {
                            num = k + 1,
                            itm_det = new CDNURItmDet
                            {
                                txval = Convert.ToDecimal(string.Format("{0:F2}", drCDNUR["txval"])),
                                rt = Convert.ToDecimal(string.Format("{0:F2}", drCDNUR["rt"])),
                                iamt = Convert.ToDecimal(string.Format("{0:F2}", drCDNUR["iamt"])),
                                csamt = Convert.ToDecimal(string.Format("{0:F2}", drCDNUR["csamt"]))
                            }
                        });

                        k++;
                        if (j == dsCDNUData.Rows.Count - 1)
                        {
                            lstInv2[lstInv2.Count - 1].itms = ilstItmDet4;
                            var b2bjson = new JavaScriptSerializer().Serialize(lstInv2);
                            newHash = Tostringchecksum(b2bjson, null, null, lstInv2, "CDNUR");
                        }
                        j++;
                    }
                    objGSTR1.cdnur = lstInv2;
                }
                // Advance-tax rows are grouped by consecutive pos. Each group takes sply_ty from
                // its first row and lists one rate line per row.
                if (dsATData.Rows.Count > 0)
                {
                    List<AT_Outward> lstInv6 = new List<AT_Outward>();
                    List<ATmDet> ilstItmDet4 = new List<ATmDet>();
                    string pos = string.Empty;
                    string prpos = string.Empty;
                    int j = 0;
                    foreach (DataRow drAT in dsATData.Rows)
                    {
                        pos = Convert.ToString(drAT["pos"]);

                        // Rows with a blank place of supply are skipped entirely. j still advances
                        // first, so it keeps matching the table row index for the Rows[j - 1]
                        // lookup.
                        if (string.IsNullOrWhiteSpace(pos))
                        {
                            j++;
                            continue;
                        }

                        // The previous value is read from the previous table row, including a
                        // skipped blank one. A row after a skipped row therefore differs from a
                        // blank prpos and opens a new group.
                        if (j > 0)
                            prpos = Convert.ToString(dsATData.Rows[j - 1]["pos"]);
                        else
                            prpos = "";
                        if (j == 0 || pos != prpos)
                        {

                            if (lstInv6.Count == 0)
                            {
                                lstInv6.Add(new AT_Outward
                                {
                                    pos = Convert.ToString(drAT["pos"]),
                                    sply_ty = Convert.ToString(drAT["sply_ty"]),
                                    itms = new List<ATmDet>()
                                });
                            }
                            else
                            {
                                // Closes the previous pos group with its rate lines, then starts a
                                // fresh line list for the new group.
                                lstInv6[lstInv6.Count - 1].itms = ilstItmDet4;
                                lstInv6.Add(new AT_Outward
                                {
                                    pos = Convert.ToString(drAT["pos"]),
                                    sply_ty = Convert.ToString(drAT["sply_ty"]),
                                    itms = new List<ATmDet>()
                                });

                                ilstItmDet4 = new List<ATmDet>();
                            }
                        }

                        ilstItmDet4.Add(new ATmDet
                        {
                            rt = Convert.ToDecimal(string.Format("{0:F2}", drAT["rt"])),
                            ad_amt = Convert.ToDecimal(string.Format("{0:F2}", drAT["ad_amt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", drAT["iamt"])),
                            camt = Convert.ToDecimal(string.Format("{0:F2}", drAT["camt"])),
                            samt = Convert.ToDecimal(string.Format("{0:F2}", drAT["samt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", drAT["csamt"]))
                        });
                        j++;
                    }
                    // The last group's items are attached after the loop, also when the last row
                    // was skipped for a blank place of supply.
                    if (lstInv6.Count > 0)
                        lstInv6[lstInv6.Count - 1].itms = ilstItmDet4;
                    objGSTR1.at = lstInv6;
                }
                // Tax-paid adjustment rows use the same pos grouping as the advance-tax section
                // but skip no rows. Every row, even one with a blank pos, joins or opens a group.
                if (dsATAdJData.Rows.Count > 0)
                {
                    List<TaxPaidData_Outward> lstInv8 = new List<TaxPaidData_Outward>();
                    List<TXPitms> ilstItmDet4 = new List<TXPitms>();
                    string pos = string.Empty;
                    string prpos = string.Empty;
                    int j = 0;
                    foreach (DataRow drATADJ in dsATAdJData.Rows)
                    {
                        pos = Convert.ToString(drATADJ["pos"]);

                        if (j > 0)
                            prpos = Convert.ToString(dsATAdJData.Rows[j - 1]["pos"]);
                        else
                            prpos = "";

                        // A new group opens on the first row or when pos differs from the previous
                        // table row. Its sply_ty comes from that first row.
                        if (j == 0 || pos != prpos)
                        {
                            if (lstInv8.Count == 0)
                            {
                                lstInv8.Add(new TaxPaidData_Outward
                                {
                                    pos = Convert.ToString(drATADJ["pos"]),
                                    sply_ty = Convert.ToString(drATADJ["sply_ty"]),
                                    itms = new List<TXPitms>()
                                });
                            }
                            else
                            {
                                lstInv8[lstInv8.Count - 1].itms = ilstItmDet4;
                                lstInv8.Add(new TaxPaidData_Outward
                                {
                                    pos = Convert.ToString(drATADJ["pos"]),
                                    sply_ty = Convert.ToString(drATADJ["sply_ty"]),
                                    itms = new List<TXPitms>()
                                });

                                ilstItmDet4 = new List<TXPitms>();
                            }
                        }

                        ilstItmDet4.Add(new TXPitms
                        {
                            rt = Convert.ToDecimal(string.Format("{0:F2}", drATADJ["rt"])),
                            ad_amt = Convert.ToDecimal(string.Format("{0:F2}", drATADJ["ad_amt"])),
                            iamt = Convert.ToDecimal(string.Format("{0:F2}", drATADJ["iamt"])),
                            camt = Convert.ToDecimal(string.Format("{0:F2}", drATADJ["camt"])),
                            samt = Convert.ToDecimal(string.Format("{0:F2}", drATADJ["samt"])),
                            csamt = Convert.ToDecimal(string.Format("{0:F2}", drATADJ["csamt"]))
                        });
                        // The last row attaches the pending lines to the final group, since
                        // nothing runs after the loop.
                        if (j == dsATAdJData.Rows.Count - 1)
                        {
                            lstInv8[lstInv8.Count - 1].itms = ilstItmDet4;
                        }
                        j++;
                    }
                    objGSTR1.txpd = lstInv8;
                }
                // Builds one HSN entry per row, with no grouping. A row is left out when its
                // hsn_sc, after removing apostrophes and trimming, is empty.
                if (dsHSNsummaryData.Rows.Count > 0)
                {
                    List<HSNdetails> ilstItmDet9 = new List<HSNdetails>();
                    HSN_Summary objHSN_S = new HSN_Summary();

                    string pos = string.Empty;
                    string prpos = string.Empty;
                    int j = 0;
                    // j counts every table row, including skipped ones, so num is the row's
                    // position in the table, not its position among emitted entries. If the first
                    // row has a blank code and the second does not, the emitted entry gets num 2.
                    foreach (DataRow drHSN in dsHSNsummaryData.Rows)
                    {
                        // fetch hsn null or not
                        if (Convert.ToString(drHSN["hsn_sc"]).Replace("'", "").Trim() != "")
                        {
                            string uqc = Convert.ToString(drHSN["uqc"]);
                            if (!string.IsNullOrWhiteSpace(uqc))
                            {
                                // A non-blank unit code is cut to its first three characters. A
                                // blank one is passed through unchanged.
                                uqc = uqc.Substring(0, 3);
                            }
                            var qty = Convert.ToDecimal(string.Format("{0:F2}", drHSN["qty"]));
                            var val = Convert.ToDecimal(string.Format("{0:F2}", drHSN["val"]));
                            var rt = Convert.ToDecimal(string.Format("{0:F2}", drHSN["rt"]));
                            // The prefix test uses the apostrophe-free, trimmed code. A code such
                            // as "'9954" still matches, and it gets unit "NA" and quantity 0.00
                            // whatever the row held.
                            if (Convert.ToString(drHSN["hsn_sc"]).Replace("'", "").Trim().StartsWith("99"))
                            {
                                uqc = "NA";
                                qty = 0.00M;
                            }

                            // When the period flag is true, the value is always sent as 0.00,
                            // while the rate stays in the entry.
                            if (isMarchHsnGlobal)
                            {
                                val = 0.00M;
                            }
                            ilstItmDet9.Add(new HSNdetails
                            {
                                num = j + 1,
                                hsn_sc = Convert.ToString(drHSN["hsn_sc"]),
                                uqc = uqc,
                                qty = qty,
                                rt = rt,
                                val = val,
                                txval = Convert.ToDecimal(string.Format("{0:F2}", drHSN["txval"])),
                                iamt = Convert.ToDecimal(string.Format("{0:F2}", drHSN["iamt"])),
                                camt = Convert.ToDecimal(string.Format("{0:F2}", drHSN["camt"])),
                                samt = Convert.ToDecimal(string.Format("{0:F2}", drHSN["samt"])),
                                csamt = Convert.ToDecimal(string.Format("{0:F2}", drHSN["csamt"]))
                            });
                        }
                        j++;
                    }
                    objHSN_S.data = ilstItmDet9;
                    objGSTR1.hsn = objHSN_S;
                }
                // Nil-rated, exempt and non-GST amounts are taken one row per supply type, in
                // table order, with no grouping or filtering.
                if (dsNILData.Rows.Count > 0)
                {
                    List<NilSupply> ilstItmDet9 = new List<NilSupply>();
                    NilRated_Outward objHSN_S = new NilRated_Outward();
                    string pos = string.Empty;
                    string prpos = string.Empty;
                    foreach (DataRow drNIL in dsNILData.Rows)
                    {
                        ilstItmDet9.Add(new NilSupply
                        {
                            sply_ty = Convert.ToString(drNIL["sply_ty"]),
                            nil_amt = Convert.ToDecimal(string.Format("{0:F2}", drNIL["nil_amt"])),
                            expt_amt = Convert.ToDecimal(string.Format("{0:F2}", drNIL["expt_amt"])),
                            ngsup_amt = Convert.ToDecimal(string.Format("{0:F2}", drNIL["ngsup_amt"]))
                        });
                    }
                    objHSN_S.inv = ilstItmDet9;
                    objGSTR1.nil = objHSN_S;
                }
                // Document-issue rows are grouped by consecutive doc_num. Each row becomes one
                // numbered range line within its group, and the numbering restarts at 1 for every
                // group.
                if (dsDOCsData.Rows.Count > 0)
                {
                    Doc_Issued objDocIssued = new Doc_Issued();
                    List<Doc_Details> ilstItmDetail = new List<Doc_Details>();
                    List<Doc_linewiseDetails> lstDetails = new List<Doc_linewiseDetails>();
                    string docNumber = string.Empty;
                    string prevDocNumber = string.Empty;
                    string prpos = string.Empty;
                    int sno = 0;
                    int j = 0;
                    foreach (DataRow drDOC in dsDOCsData.Rows)
                    {
                        docNumber = Convert.ToString(drDOC["doc_num"]);

                        if (j > 0)
                            prevDocNumber = Convert.ToString(dsDOCsData.Rows[j - 1]["doc_num"]);
                        else
                            prevDocNumber = "";

                        if (j == 0 || docNumber != prevDocNumber)
                        {
                            sno = 0;
                            if (ilstItmDetail.Count == 0)
                            {
                                // doc_num is converted with Convert.ToInt32, so it must hold
                                // integer text. Any other value throws, and the whole method
                                // returns null through the catch.
                                ilstItmDetail.Add(new Doc_Details
                                {
                                    doc_num = Convert.ToInt32(drDOC["doc_num"]),
                                    docs = new List<Doc_linewiseDetails>()
                                });
                            }
                            else
                            {
                                ilstItmDetail[ilstItmDetail.Count - 1].docs = lstDetails;

                                ilstItmDetail.Add(new Doc_Details
                                {
                                    doc_num = Convert.ToInt32(drDOC["doc_num"]),

                                    docs = new List<Doc_linewiseDetails>()
                                });

                                lstDetails = new List<Doc_linewiseDetails>();
                            }
                        }


                        // net_issue is derived as totnum minus cancel. For a range with totnum 50
                        // and cancel 2, the line carries 48.
                        lstDetails.Add(new Doc_linewiseDetails
                        {
                            num = sno + 1,
                            from = Convert.ToString(drDOC["from"]),
                            to = Convert.ToString(drDOC["to"]),
                            totnum = Convert.ToInt32(drDOC["totnum"]),
                            cancel = Convert.ToInt32(drDOC["cancel"]),
                            net_issue = Convert.ToInt32(drDOC["totnum"]) - Convert.ToInt32(drDOC["cancel"]),
                        });
                        sno++;

                        if (j == dsDOCsData.Rows.Count - 1)
                        {
                            ilstItmDetail[ilstItmDetail.Count - 1].docs = lstDetails;
                        }
                        j++;
                    }
                    objDocIssued.doc_det = ilstItmDetail;
                    objGSTR1.doc_issue = objDocIssued;
                }
                // strError is cleared before validation, so after this point it holds only what
                // the validator reports.
                strError = string.Empty;

                SchemaValidator sVal = new SchemaValidator();

                // The validator both checks the object and supplies the JSON text. The method
                // returns that text rather than serializing the object itself.
                var sch = sVal.ValidateGSTR1Schema(objGSTR1, ref strError);

                var output = sch.json;
                // On a failed check, the validator's detailed message, if any, is written to the
                // log file with a timestamp. strError is then replaced by a fixed message, so the
                // caller never sees the detail.
                if (sch.result == false)
                {
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [GenerateGSTR1OfflineJsonData] ValidateGSTR1Schema Error : " + strError);
                    }
                    strError = "GSTR1 schema validation failed.Clear the log to generate JSON.";
                    return null;
                }


                // Runs only when the flag is false. The validated JSON is parsed into a JObject so
                // the rt property can be removed from each HSN data entry. When no hsn section was
                // built, the text is returned as the validator produced it.
                if (!isMarchHsnGlobal)
                {
                    JObject j = (JObject)JsonConvert.DeserializeObject(output);
                    if (j["hsn"] != null)
                    {
                        // Each object under hsn.data loses its rt property if it has one. Entries
                        // without rt are left as they are.
                        foreach (JObject hsnchild in j["hsn"]["data"].Children<JObject>())
                        {
                            JProperty rate = hsnchild.Property("rt");
                            if (rate != null) rate.Remove();
                        }
                        // The edited tree is written back with JsonConvert's default settings,
                        // which may lay out the text differently from the validator's output even
                        // though only rt was removed.
                        output = JsonConvert.SerializeObject(j);
                    }
                }

                return output;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing column, a bad number or a null table, is
                // logged. Its message is returned to the caller in strError, and the method
                // returns null, the same as a failed validation.
                SetLog.Log("AlmenoGSPAPI", "GenerateSaveGSTR1JSON Error : " + ex.Message.ToString());
                strError = ex.Message;
                return null;
            }
        }
    }
    #endregion GSTR-1
}
