/*
 * Turns GSTR1 return data into two shapes: a comma-separated key=value text built from a JSON
 * string plus the first record of a typed list, and flat row lists built from nested party,
 * invoice and item lists. Tostringchecksum reads header fields from the raw JSON through GetValue,
 * which cuts the text on commas and strips colons, and Mid, which takes the tail of the matching
 * piece. The B2B, CDNR, B2CL and EXP flatteners keep a running row index that always points at the
 * last row added, so header fields written per invoice and amounts written per item land on the
 * same row. CDNUR needs no index because it adds one row per item. Failures are logged and
 * reported through the ref error string; B2B, B2CL and EXP then return null, while CDNR and CDNUR
 * return an empty list.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Linq;
using TelsaRix.Schema.Models.GSTR1;

using Focus.Common.DataStructs;
namespace DradeVel.BL
{
    public partial class BLGSTR1
    {
        /// <summary>
        /// Builds the key=value text in a fixed key order rather than JSON order: etin, idt and
        /// inum first, inv_typ for B2B only, then the item block, then the section's own keys,
        /// ending with val. Header values are found by text search in sJson through GetValue, while
        /// item values come only from element 0 of the typed list that matches sSection. The other
        /// two lists are never read, so callers may pass null for them.
        /// </summary>
        public string Tostringchecksum(string sJson, List<B2BInv> lstB2BItems, List<CdnInv> lstCDNRItems, List<CDNUR_Outward> lstCDNURItems, string sSection)
        {
            string result = "";
            try
            {

                string strDate = string.Empty;
                string strEtin = string.Empty;
                string strInum = string.Empty;
                string strPos = string.Empty;
                string strTyp = string.Empty;
                string strcpty = string.Empty;
                string strntnum = string.Empty;
                string strntdt = string.Empty;
                string strntty = string.Empty;
                string strpgst = string.Empty;
                string strrsn = string.Empty;
                string strrechrg = string.Empty;
                string strInvtyp = string.Empty;
                // Unlike the other holders, this starts as "". It also matters that val is the
                // last key in every path, because the code appends it without a trailing comma.
                string strVal = "";

                System.Text.StringBuilder sb = new System.Text.StringBuilder();



                // Null, empty or whitespace-only JSON skips every step, so the method returns "".
                if (!string.IsNullOrWhiteSpace(sJson))
                {
                    // Contains is a plain substring test on the whole JSON, so the key text may
                    // appear inside a longer key or a value. When GetValue then finds no piece
                    // starting with the quoted key, it returns "", and "etin=," is still appended.
                    if (sJson.Contains("etin"))
                    {
                        strEtin = GetValue(sJson, "\"etin\"");
                        // Trim strips the quotes around string values. Numeric values carry no
                        // quotes and are left unchanged.
                        strEtin = strEtin.Trim('"');
                        // GetValue never returns null, and Trim on a non-null string returns a
                        // non-null string. This test therefore always passes, and the pair is
                        // appended whenever the key text occurs in the JSON.
                        if (strEtin != null)
                        {
                            sb.Append("etin=");
                            sb.Append(strEtin);
                            sb.Append(",");
                        }
                    }

                    if (sJson.Contains("idt"))
                    {
                        strDate = GetValue(sJson, "\"idt\"");
                        strDate = strDate.Trim('"');
                        if (strDate != null)
                        {
                            sb.Append("idt=");
                            sb.Append(strDate);
                            sb.Append(",");
                        }
                    }

                    if (sJson.Contains("inum"))
                    {
                        strInum = GetValue(sJson, "\"inum\"");
                        strInum = strInum.Trim('"');
                        if (strInum != null)
                        {
                            sb.Append("inum=");
                            sb.Append(strInum);
                            sb.Append(",");
                        }
                    }

                    // inv_typ belongs only to the B2B layout. It is placed after inum and before
                    // the item block.
                    if (sSection == "B2B")
                    {
                        if (sJson.Contains("inv_typ"))
                        {
                            strInvtyp = GetValue(sJson, "\"inv_typ\"");
                            strInvtyp = strInvtyp.Trim('"');
                            if (strInvtyp != null)
                            {
                                sb.Append("inv_typ=");
                                sb.Append(strInvtyp);
                                sb.Append(",");
                            }
                        }
                    }

                    // The B2B path ends with its own return below. The note keys further down
                    // (nt_dt, nt_num, ntty, p_gst, rsn, typ) are never added for B2B.
                    if (sSection == "B2B")
                    {
                        // Only the first invoice's items are used. A null or empty lstB2BItems
                        // throws here, and the catch turns that into "".
                        var imtdt = lstB2BItems[0].itms;
                        if (imtdt.Count() > 0)
                        {
                            // Example with two items (num 1 and 2, each csamt 0, iamt 18, rt 18,
                            // txval 100) gives
                            // "itms=num=1,itm_det=csamt=0,iamt=18,rt=18,txval=100,num=2,itm_det=csamt=0,iamt=18,rt=18,txval=100,".
                            // Note that "itm_det=" is followed directly by the first amount key,
                            // with no comma between them.
                            for (int i = 0; i < imtdt.Count(); i++)
                            {
                                if (i == 0) { sb.Append("itms="); }
                                sb.Append("num=");
                                sb.Append(imtdt[i].num);
                                sb.Append(",");
                                sb.Append("itm_det=");
                                sb.Append("csamt=");
                                sb.Append(imtdt[i].itm_det.csamt);
                                sb.Append(",");
                                sb.Append("iamt=");
                                sb.Append(imtdt[i].itm_det.iamt);
                                sb.Append(",");
                                sb.Append("rt=");
                                sb.Append(imtdt[i].itm_det.rt);
                                sb.Append(",");
                                sb.Append("txval=");
                                sb.Append(imtdt[i].itm_det.txval);
                                sb.Append(",");

                            }
                        }

                        // For B2B, pos comes after the item block. For the note sections, pos
                        // comes after p_gst further down.
                        if (sJson.Contains("pos"))
                        {
                            strPos = GetValue(sJson, "\"pos\"");
                            strPos = strPos.Trim('"');
                            if (strPos != null)
                            {
                                sb.Append("pos=");
                                sb.Append(strPos);
                                sb.Append(",");
                            }
                        }

                        if (sJson.Contains("rchrg"))
                        {
                            strrechrg = GetValue(sJson, "\"rchrg\"");
                            strrechrg = strrechrg.Trim('"');
                            if (strrechrg != null)
                            {
                                sb.Append("rchrg=");
                                sb.Append(strrechrg);
                                sb.Append(",");
                            }
                        }

                        // The "val" substring also occurs in "txval", but GetValue only accepts a
                        // piece that starts with the quoted "val" key. Here the value is not
                        // trimmed of quotes, and no comma follows it, so it ends the string.
                        if (sJson.Contains("val"))
                        {
                            strVal = GetValue(sJson, "\"val\"");
                            if (strVal != null)
                            {
                                sb.Append("val=");
                                sb.Append(strVal);
                            }
                        }
                        return result = sb.ToString();

                    }

                    else if (sSection == "CDNR")
                    {
                        // CDNR items contribute camt, iamt, rt, samt and txval, in that order.
                        // Only the first note in lstCDNRItems is read, and a null or empty list
                        // ends in the catch.
                        var imtdt = lstCDNRItems[0].itms;
                        if (imtdt.Count() > 0)
                        {
                            for (int i = 0; i < imtdt.Count(); i++)
                            {
                                if (i == 0) { sb.Append("itms="); }
                                sb.Append("num=");
                                sb.Append(imtdt[i].num);
                                sb.Append(",");

                                sb.Append("itm_det=");
                                sb.Append("camt=");
                                sb.Append(imtdt[i].itm_det.camt);
                                sb.Append(",");
                                sb.Append("iamt=");
                                sb.Append(imtdt[i].itm_det.iamt);
                                sb.Append(",");
                                sb.Append("rt=");
                                sb.Append(imtdt[i].itm_det.rt);
                                sb.Append(",");
                                sb.Append("samt=");
                                sb.Append(imtdt[i].itm_det.samt);
                                sb.Append(",");
                                sb.Append("txval=");
                                sb.Append(imtdt[i].itm_det.txval);
                                sb.Append(",");

                            }

                        }
                    }
                    else if (sSection == "CDNUR")
                    {
                        // CDNUR items contribute only iamt, rt and txval. Only the first entry of
                        // lstCDNURItems is read.
                        var imtdt = lstCDNURItems[0].itms;
                        if (imtdt.Count > 0)
                        {
                            for (int i = 0; i < imtdt.Count(); i++)
                            {
                                if (i == 0) { sb.Append("itms="); }
                                sb.Append("num=");
                                sb.Append(imtdt[i].num);
                                sb.Append(",");
                                sb.Append("itm_det=");
                                sb.Append("iamt=");
                                sb.Append(imtdt[i].itm_det.iamt);
                                sb.Append(",");
                                sb.Append("rt=");
                                sb.Append(imtdt[i].itm_det.rt);
                                sb.Append(",");
                                sb.Append("txval=");
                                sb.Append(imtdt[i].itm_det.txval);
                                sb.Append(",");

                            }
                        }
                    }

                    // From here on, the code runs for CDNR, CDNUR and any other section name. An
                    // unknown section gets no item block but still gets the header and note keys
                    // found in the JSON.
                    if (sJson.Contains("nt_dt"))
                    {
                        strntdt = GetValue(sJson, "\"nt_dt\"");
                        strntdt = strntdt.Trim('"');
                        if (strntdt != null)
                        {
                            sb.Append("nt_dt=");
                            sb.Append(strntdt);
                            sb.Append(",");
                        }
                    }

                    if (sJson.Contains("nt_num"))
                    {
                        strntnum = GetValue(sJson, "\"nt_num\"");
                        strntnum = strntnum.Trim('"');
                        if (strntnum != null)
                        {
                            sb.Append("nt_num=");
                            sb.Append(strntnum);
                            sb.Append(",");
                        }
                    }

                    if (sJson.Contains("ntty"))
                    {
                        strntty = GetValue(sJson, "\"ntty\"");
                        strntty = strntty.Trim('"');
                        if (strntty != null)
                        {
                            sb.Append("ntty=");
                            sb.Append(strntty);
                            sb.Append(",");
                        }
                    }

                    if (sJson.Contains("p_gst"))
                    {
                        strpgst = GetValue(sJson, "\"p_gst\"");
                        strpgst = strpgst.Trim('"');
                        if (strpgst != null)
                        {
                            sb.Append("p_gst=");
                            sb.Append(strpgst);
                            sb.Append(",");
                        }
                    }

                    // Same lookup as in the B2B path, placed after p_gst for the note layouts.
                    if (sJson.Contains("pos"))
                    {
                        strPos = GetValue(sJson, "\"pos\"");
                        strPos = strPos.Trim('"');
                        if (strPos != null)
                        {
                            sb.Append("pos=");
                            sb.Append(strPos);
                            sb.Append(",");
                        }
                    }

                    // rsn is appended when present in the JSON for either note section; no section
                    // check guards it.
                    if (sJson.Contains("rsn"))
                    {
                        strrsn = GetValue(sJson, "\"rsn\"");
                        strrsn = strrsn.Trim('"');
                        if (strrsn != null)
                        {
                            sb.Append("rsn=");
                            sb.Append(strrsn);
                            sb.Append(",");
                        }
                    }

                    // typ is added only for CDNUR. The substring test would also match text such
                    // as "inv_typ".
                    if (sSection == "CDNUR")
                    {
                        if (sJson.Contains("typ"))
                        {
                            strTyp = GetValue(sJson, "\"typ\"");
                            strTyp = strTyp.Trim('"');
                            if (strTyp != null)
                            {
                                sb.Append("typ=");
                                sb.Append(strTyp);
                                sb.Append(",");
                            }
                        }
                    }

                    // Same handling as the B2B val: no quote trimming and no trailing comma, so
                    // the value closes the string.
                    if (sJson.Contains("val"))
                    {
                        strVal = GetValue(sJson, "\"val\"");
                        if (strVal != null)
                        {
                            sb.Append("val=");
                            sb.Append(strVal);
                        }
                    }

                }

                // Reached for non-B2B sections or when sJson is blank; in the blank case the
                // builder is still empty.
                return result = sb.ToString();
            }
            catch (Exception ex)
            {
                // Any exception, such as an empty item list or a bad index in Mid, is logged with
                // its message and yields "". An empty result therefore covers both blank input and
                // a failure.
                SetLog.Log("FocusGSPAPI", "Tostringchecksum Error : " + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// Finds the value of a quoted key by scanning comma-separated pieces. Example: the piece
        /// "inum":"S1" loses its colon to become "inum""S1", starts with the quoted key "inum", and
        /// Mid returns the rest, "S1" with quotes. The caller then trims the quotes to get S1.
        /// </summary>
        private string GetValue(string Str, string Field)
        {
            string SVal;
            string RetVal = "";
            // The split is purely textual: a value containing a comma is cut at that comma, and
            // nesting or brackets are ignored.
            string[] splitstring = Str.Split(',');

            foreach (string item in splitstring)
            {
                // Removing every colon joins key and value. It also removes colons that belong to
                // the value itself.
                SVal = item.Replace(":", string.Empty);
                // The key must be at the very start of the piece. A piece that begins with "{",
                // "[", whitespace or a line break before the quoted key does not match.
                if (SVal.StartsWith(Field))
                {
                    // The length is everything after the key, so Mid returns the whole remainder
                    // of the piece. Example: a 10-character piece with a 6-character key yields
                    // Substring(6, 4).
                    RetVal = Convert.ToString(Mid(SVal, Field.Length, SVal.Length - (Field.Length)));
                    // The first matching piece wins. A key repeated later in the JSON, for a
                    // second invoice or item, is never seen.
                    break;
                }
            }
            // "" when no piece starts with the key.
            return RetVal;
        }

        /// <summary>
        /// Substring throws ArgumentOutOfRangeException when startIndex + length runs past the end.
        /// GetValue passes exactly the remaining length, so its call takes the tail.
        /// </summary>
        private static string Mid(string param, int startIndex, int length)
        {
            //start at the specified index in the string and get N number of
            //characters depending on the length and assign it to a variable
            string result = param.Substring(startIndex, length);
            //return the result of the operation
            return result;
        }

        #region B2B

        /// <summary>
        /// Flattens ctin → invoices → items into one B2BJs row per item, repeating the party and
        /// invoice header on every row. Example: one party with invoice A (2 items) and invoice B
        /// (1 item) gives rows A-item1, A-item2 and B-item1. strErr is only written on failure.
        /// </summary>
        public List<B2BJs> GetAPIGSTR1B2Binvoices(List<B2B_Outward> lstB2BData, ref string strErr)
        {
            List<B2BJs> lstb2bitems = new List<B2BJs>();
            try
            {
                // intrec is the index of the last row in lstb2bitems. Each Add below is paired
                // with an increment, except the very first party row, which keeps it at 0.
                Int32 intrec = 0;
                if (lstB2BData != null)
                {
                    List<B2B_Outward> lstoutward = new List<B2B_Outward>();
                    List<B2BInv> lstinv = new List<B2BInv>();
                    List<B2Bitem> lstitm = new List<B2Bitem>();

                    string strinum = string.Empty;
                    string strinum2 = string.Empty;
                    string strctin = string.Empty;
                    string strctin2 = string.Empty;

                    for (int i = 0; i < lstB2BData.Count; i++)
                    {
                        // Each party starts with a row holding only ctin. The first invoice and
                        // first item of that party fill it in instead of adding a new row.
                        lstb2bitems.Add(new B2BJs { ctin = lstB2BData[i].ctin });
                        // The first party's row is index 0, which intrec already holds. Later
                        // parties advance it to the row just added.
                        if (i > 0)
                            intrec++;

                        lstinv = lstB2BData[i].inv;

                        for (int j = 0; j < lstinv.Count; j++)
                        {
                            var strCurInum = string.Empty;
                            var strPrevInum = string.Empty;
                            strCurInum = lstinv[j].inum;
                            // The first invoice has no predecessor, so the previous number stays
                            // "". The j > 0 test below keeps that from counting as a change.
                            if (j > 0)
                                strPrevInum = Convert.ToString(lstinv[j - 1].inum);

                            // A new row is started only when the invoice number differs from the
                            // previous invoice of the same party. Consecutive entries with the
                            // same inum write onto the current row, which is the last item row of
                            // the earlier entry.
                            if (j > 0 && strCurInum != strPrevInum)
                            {
                                intrec++;
                                lstb2bitems.Add(new B2BJs
                                {
                                    ctin = lstB2BData[i].ctin,
                                    inum = lstinv[j].inum,
                                    idt = lstinv[j].idt,
                                    val = lstinv[j].val,
                                    pos = lstinv[j].pos,
                                    rchrg = lstinv[j].rchrg,
                                    etin = lstinv[j].etin,
                                    inv_typ = lstinv[j].inv_typ,
                                });
                            }
                            else
                            {
                                // Writes the invoice header onto the current row. That row is the
                                // party row for the first invoice, or the last row when the
                                // invoice number repeats.
                                lstb2bitems[intrec].ctin = lstB2BData[i].ctin;
                                lstb2bitems[intrec].inum = lstinv[j].inum;
                                lstb2bitems[intrec].idt = lstinv[j].idt;
                                lstb2bitems[intrec].val = lstinv[j].val;
                                lstb2bitems[intrec].pos = lstinv[j].pos;
                                lstb2bitems[intrec].rchrg = lstinv[j].rchrg;
                                lstb2bitems[intrec].etin = lstinv[j].etin;
                                lstb2bitems[intrec].inv_typ = lstinv[j].inv_typ;
                            }

                            // An invoice with no items leaves its row with header fields only and
                            // no amounts.
                            lstitm = lstinv[j].itms;

                            for (int l = 0; l < lstitm.Count; l++)
                            {
                                // Every item after the first gets its own row, carrying a copy of
                                // the invoice header.
                                if (l > 0)
                                {
                                    intrec++;
                                    lstb2bitems.Add(new B2BJs
                                    {
                                        ctin = lstB2BData[i].ctin,
                                        inum = lstinv[j].inum,
                                        idt = lstinv[j].idt,
                                        val = lstinv[j].val,
                                        pos = lstinv[j].pos,
                                        rchrg = lstinv[j].rchrg,
                                        etin = lstinv[j].etin,
                                        inv_typ = lstinv[j].inv_typ
                                    });
                                }
                                else
                                {
                                    // For the first item, the header is written again onto the
                                    // current row. This keeps the row consistent with invoice j
                                    // before its amounts are set.
                                    lstb2bitems[intrec].ctin = lstB2BData[i].ctin;
                                    lstb2bitems[intrec].inum = lstinv[j].inum;
                                    lstb2bitems[intrec].idt = lstinv[j].idt;
                                    lstb2bitems[intrec].val = lstinv[j].val;
                                    lstb2bitems[intrec].pos = lstinv[j].pos;
                                    lstb2bitems[intrec].rchrg = lstinv[j].rchrg;
                                    lstb2bitems[intrec].etin = lstinv[j].etin;
                                    lstb2bitems[intrec].inv_typ = lstinv[j].inv_typ;
                                }

                                // Amounts go to the row at intrec, which at this point is the row
                                // for item l of invoice j.
                                lstb2bitems[intrec].txval = lstitm[l].itm_det.txval;
                                lstb2bitems[intrec].rt = lstitm[l].itm_det.rt;
                                lstb2bitems[intrec].camt = lstitm[l].itm_det.camt;
                                lstb2bitems[intrec].samt = lstitm[l].itm_det.samt;
                                lstb2bitems[intrec].iamt = lstitm[l].itm_det.iamt;
                                lstb2bitems[intrec].csamt = lstitm[l].itm_det.csamt;
                            }
                        }
                    }
                }
                else
                {
                    // A null input list is reported through strErr and logged, and the method
                    // returns null rather than an empty list.
                    strErr = "Invalid Json data.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1B2Binvoices : " + strErr);
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a null inv or itms list, discards the rows built so far;
                // the message is passed back in strErr and the method returns null.
                strErr = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1B2Binvoices : " + ex.Message);
                return null;
            }
            return lstb2bitems;
        }

        #endregion

        #region CDNR

        /// <summary>
        /// Flattens ctin → notes → items into one CDNRJs row per item, using the same row-index
        /// scheme as the B2B flattener. Rows are grouped by note number, and the header fields are
        /// ctin, ntty, nt_num, nt_dt and val.
        /// </summary>
        public List<CDNRJs> GetAPIGSTR1CDNRinvoices(List<CDNR_Outward> lstCDN, ref string strErr)
        {
            List<CDNRJs> lstitemscdn = new List<CDNRJs>();
            try
            {
                // As in B2B, intrec stays on the last row added.
                Int32 intrec = 0;
                if (lstCDN != null)
                {
                    List<CdnInv> lstitem = new List<CdnInv>();
                    List<CDNR_ItmDet> lstitm = new List<CDNR_ItmDet>();

                    string strinum = string.Empty;
                    string strinum2 = string.Empty;
                    string strctin = string.Empty;
                    string strctin2 = string.Empty;

                    for (int i = 0; i < lstCDN.Count; i++)
                    {
                        // Each party opens with a row holding only ctin, which the first note then
                        // fills in.
                        lstitemscdn.Add(new CDNRJs { ctin = lstCDN[i].ctin });
                        if (i > 0)
                            intrec++;

                        lstitem = lstCDN[i].nt;

                        for (int j = 0; j < lstitem.Count; j++)
                        {
                            var strCurNtNum = string.Empty;
                            var strPrevNtNum = string.Empty;
                            strCurNtNum = lstitem[j].nt_num;
                            if (j > 0)
                                strPrevNtNum = Convert.ToString(lstitem[j - 1].nt_num);

                            // A new row starts only when nt_num differs from the previous note of
                            // the same party.
                            if (j > 0 && strCurNtNum != strPrevNtNum)
                            {
                                intrec++;
                                lstitemscdn.Add(new CDNRJs
                                {
                                    ctin = lstCDN[i].ctin,
                                    ntty = lstitem[j].ntty,
                                    nt_num = lstitem[j].nt_num,
                                    nt_dt = lstitem[j].nt_dt,
                                    val = lstitem[j].val,
                                });
                            }
                            else
                            {
                                // Fills the party row for the first note. When the note number
                                // repeats, it overwrites the current row's header.
                                lstitemscdn[intrec].ctin = lstCDN[i].ctin;
                                lstitemscdn[intrec].ntty = lstitem[j].ntty;
                                lstitemscdn[intrec].nt_num = lstitem[j].nt_num;
                                lstitemscdn[intrec].nt_dt = lstitem[j].nt_dt;
                                lstitemscdn[intrec].val = lstitem[j].val;
                            }

                            lstitm = lstitem[j].itms;

                            for (int l = 0; l < lstitm.Count; l++)
                            {
                                // Only items after the first add rows. The first item's amounts go
                                // onto the row the note header was just written to, so no second
                                // header write is needed.
                                if (l > 0)
                                {
                                    intrec++;
                                    lstitemscdn.Add(new CDNRJs
                                    {
                                        ctin = lstCDN[i].ctin,
                                        ntty = lstitem[j].ntty,
                                        nt_num = lstitem[j].nt_num,
                                        nt_dt = lstitem[j].nt_dt,
                                        val = lstitem[j].val
                                    });
                                }

                                // camt and samt are copied here as well as iamt and csamt; all six
                                // amount fields come from itm_det.
                                lstitemscdn[intrec].txval = lstitm[l].itm_det.txval;
                                lstitemscdn[intrec].rt = lstitm[l].itm_det.rt;
                                lstitemscdn[intrec].camt = lstitm[l].itm_det.camt;
                                lstitemscdn[intrec].samt = lstitm[l].itm_det.samt;
                                lstitemscdn[intrec].iamt = lstitm[l].itm_det.iamt;
                                lstitemscdn[intrec].csamt = lstitm[l].itm_det.csamt;
                            }
                        }

                    }
                }
                else
                {
                    // Unlike B2B, a null input does not return. Control falls through to return
                    // the empty list, and strErr tells the caller what happened.
                    strErr = "Invalid Json data.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1ACDNinvoices : " + strErr);
                }

            }
            catch (Exception ex)
            {
                // On an exception, the partial list is dropped and an empty list is returned, with
                // the message in strErr.
                strErr = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1ACDNinvoices : " + ex.Message);
                return new List<CDNRJs>();
            }
            return lstitemscdn;
        }

        #endregion

        #region CDNRUR

        /// <summary>
        /// Produces one CDNURJs row per item, copying the note-level fields onto each. No grouping
        /// or row index is needed. A note with an empty itms list adds no row at all.
        /// </summary>
        public List<CDNURJs> GetAPIGSTR1CDNURinvoices(List<CDNUR_Outward> lstCdnurInv, ref string strErr)
        {
            List<CDNURJs> lstCDNUR = new List<CDNURJs>();
            try
            {
                Int32 intrec = 0;
                if (lstCdnurInv != null)
                {
                    List<CDNUR_ItmDet> lstItems = new List<CDNUR_ItmDet>();

                    string strinum = string.Empty;
                    string strinum2 = string.Empty;
                    string strctin = string.Empty;
                    string strctin2 = string.Empty;

                    for (int i = 0; i < lstCdnurInv.Count; i++)
                    {
                        // Items hang directly off each note. The header fields typ, ntty, nt_num,
                        // nt_dt and val come from the note, not from a nested invoice.
                        lstItems = lstCdnurInv[i].itms;

                        for (int j = 0; j < lstItems.Count; j++)
                        {
                            // Only txval, rt, iamt and csamt are taken from the item details.
                            lstCDNUR.Add(new CDNURJs
                            {
                                typ = lstCdnurInv[i].typ,
                                ntty = lstCdnurInv[i].ntty,
                                nt_num = lstCdnurInv[i].nt_num,
                                nt_dt = lstCdnurInv[i].nt_dt,
                                val = lstCdnurInv[i].val,
                                txval = lstItems[j].itm_det.txval,
                                rt = lstItems[j].itm_det.rt,
                                iamt = lstItems[j].itm_det.iamt,
                                csamt = lstItems[j].itm_det.csamt,
                            });
                        }
                    }
                }
                else
                {
                    // As with CDNR, a null input yields an empty list plus the message in strErr.
                    strErr = "Invalid Json data.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1ACDNURinvoices : " + strErr);
                }

            }
            catch (Exception ex)
            {
                // Exceptions also yield an empty list, never null.
                strErr = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1ACDNURinvoices : " + ex.Message);
                return new List<CDNURJs>();
            }
            return lstCDNUR;
        }

        #endregion

        #region B2CL

        /// <summary>
        /// Flattens pos → invoices → items into one B2CLJs row per item, using the same row-index
        /// scheme as B2B. The header fields are pos, inum, idt, val and etin, and the amounts are
        /// txval, rt, iamt and csamt.
        /// </summary>
        public List<B2CLJs> GetAPIGSTR1B2CLinvoices(List<B2CL_Outward> lstB2clData, ref string strErr)
        {
            List<B2CLJs> lstb2clitems = new List<B2CLJs>();
            try
            {
                Int32 intrec = 0;
                if (lstB2clData != null)
                {
                    List<B2CL_Outward> lstoutward = new List<B2CL_Outward>();
                    List<B2CLInv> lstinv = new List<B2CLInv>();
                    List<B2CLitem> lstitm = new List<B2CLitem>();

                    string strinum = string.Empty;
                    string strinum2 = string.Empty;
                    string strctin = string.Empty;
                    string strctin2 = string.Empty;

                    for (int i = 0; i < lstB2clData.Count; i++)
                    {
                        // Each place-of-supply group opens with a row holding only pos. The first
                        // invoice fills it in, and intrec moves to it for every group after the
                        // first.
                        lstb2clitems.Add(new B2CLJs { pos = lstB2clData[i].pos });
                        if (i > 0)
                            intrec++;

                        lstinv = lstB2clData[i].inv;

                        for (int j = 0; j < lstinv.Count; j++)
                        {
                            var strCurInum = string.Empty;
                            var strPrevInum = string.Empty;
                            strCurInum = lstinv[j].inum;
                            if (j > 0)
                                strPrevInum = Convert.ToString(lstinv[j - 1].inum);

                            // A row is added when the invoice number changes within the group. A
                            // repeated number writes onto the current row.
                            if (j > 0 && strCurInum != strPrevInum)
                            {
                                intrec++;
                                lstb2clitems.Add(new B2CLJs
                                {
                                    pos = lstB2clData[i].pos,
                                    inum = lstinv[j].inum,
                                    idt = lstinv[j].idt,
                                    val = lstinv[j].val,
                                    etin = lstinv[j].etin,
                                });
                            }
                            else
                            {
                                // Header for the first invoice of the group, or for a repeated
                                // invoice number, on the existing row.
                                lstb2clitems[intrec].pos = lstB2clData[i].pos;
                                lstb2clitems[intrec].inum = lstinv[j].inum;
                                lstb2clitems[intrec].idt = lstinv[j].idt;
                                lstb2clitems[intrec].val = lstinv[j].val;
                                lstb2clitems[intrec].etin = lstinv[j].etin;
                            }

                            lstitm = lstinv[j].itms;

                            for (int l = 0; l < lstitm.Count; l++)
                            {
                                // Items after the first get a new row with the header copied. The
                                // first item uses the row prepared above.
                                if (l > 0)
                                {
                                    intrec++;
                                    lstb2clitems.Add(new B2CLJs
                                    {
                                        pos = lstB2clData[i].pos,
                                        inum = lstinv[j].inum,
                                        idt = lstinv[j].idt,
                                        val = lstinv[j].val,
                                        etin = lstinv[j].etin
                                    });
                                }

                                // Amounts are read from itm_det of item l and written to the last
                                // row.
                                lstb2clitems[intrec].txval = lstitm[l].itm_det.txval;
                                lstb2clitems[intrec].rt = lstitm[l].itm_det.rt;
                                lstb2clitems[intrec].iamt = lstitm[l].itm_det.iamt;
                                lstb2clitems[intrec].csamt = lstitm[l].itm_det.csamt;
                            }
                        }
                    }
                }
                else
                {
                    // Null input returns null after setting strErr, matching the B2B behavior
                    // rather than CDNR.
                    strErr = "Invalid Json data.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1B2CLinvoices : " + strErr);
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Exceptions also return null, with the message in strErr.
                strErr = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1B2CLinvoices : " + ex.Message);
                return null;
            }
            return lstb2clitems;
        }

        #endregion

        #region EXP

        /// <summary>
        /// Flattens exp_typ → invoices → items into one EXPJs row per item with the shared
        /// row-index scheme. The header fields are exp_typ, inum, idt, val, sbpcode, sbnum and
        /// sbdt.
        /// </summary>
        public List<EXPJs> GetAPIGSTR1EXPinvoices(List<EXP_Outward> lstEXPData, ref string strErr)
        {
            List<EXPJs> lstexpitems = new List<EXPJs>();
            try
            {
                Int32 intrec = 0;
                if (lstEXPData != null)
                {
                    List<EXP_Outward> lstoutward = new List<EXP_Outward>();
                    List<ExpInv> lstinv = new List<ExpInv>();
                    List<ExpItmDet> lstitm = new List<ExpItmDet>();

                    string strinum = string.Empty;
                    string strinum2 = string.Empty;
                    string strctin = string.Empty;
                    string strctin2 = string.Empty;

                    for (int i = 0; i < lstEXPData.Count; i++)
                    {
                        // Each export-type group opens with a row holding only exp_typ. intrec
                        // moves to it for every group after the first.
                        lstexpitems.Add(new EXPJs { exp_typ = lstEXPData[i].exp_typ });
                        if (i > 0)
                            intrec++;

                        lstinv = lstEXPData[i].inv;

                        for (int j = 0; j < lstinv.Count; j++)
                        {
                            var strCurInum = string.Empty;
                            var strPrevInum = string.Empty;
                            strCurInum = lstinv[j].inum;
                            if (j > 0)
                                strPrevInum = Convert.ToString(lstinv[j - 1].inum);

                            // A new row is added only when inum changes from the previous invoice
                            // in the group.
                            if (j > 0 && strCurInum != strPrevInum)
                            {
                                intrec++;
                                lstexpitems.Add(new EXPJs
                                {
                                    exp_typ = lstEXPData[i].exp_typ,
                                    inum = lstinv[j].inum,
                                    idt = lstinv[j].idt,
                                    val = lstinv[j].val,
                                    sbpcode = lstinv[j].sbpcode,
                                    sbnum = lstinv[j].sbnum,
                                    sbdt = lstinv[j].sbdt,
                                });
                            }
                            else
                            {
                                // Fills the group's opening row or, for a repeated invoice number,
                                // the current row.
                                lstexpitems[intrec].exp_typ = lstEXPData[i].exp_typ;
                                lstexpitems[intrec].inum = lstinv[j].inum;
                                lstexpitems[intrec].idt = lstinv[j].idt;
                                lstexpitems[intrec].val = lstinv[j].val;
                                lstexpitems[intrec].sbpcode = lstinv[j].sbpcode;
                                lstexpitems[intrec].sbnum = lstinv[j].sbnum;
                                lstexpitems[intrec].sbdt = lstinv[j].sbdt;
                            }

                            lstitm = lstinv[j].itms;

                            for (int l = 0; l < lstitm.Count; l++)
                            {
                                // Items after the first add a row carrying a full copy of the
                                // invoice and shipping-bill header.
                                if (l > 0)
                                {
                                    intrec++;
                                    lstexpitems.Add(new EXPJs
                                    {
                                        exp_typ = lstEXPData[i].exp_typ,
                                        inum = lstinv[j].inum,
                                        idt = lstinv[j].idt,
                                        val = lstinv[j].val,
                                        sbpcode = lstinv[j].sbpcode,
                                        sbnum = lstinv[j].sbnum,
                                        sbdt = lstinv[j].sbdt,
                                    });
                                }

                                // Export items hold txval, rt, iamt and csamt directly, not under
                                // itm_det as in the other sections.
                                lstexpitems[intrec].txval = lstitm[l].txval;
                                lstexpitems[intrec].rt = lstitm[l].rt;
                                lstexpitems[intrec].iamt = lstitm[l].iamt;
                                lstexpitems[intrec].csamt = lstitm[l].csamt;
                            }
                        }
                    }
                }
                else
                {
                    // Null input returns null with strErr set.
                    strErr = "Invalid Json data.";
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1EXPinvoices : " + strErr);
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Exceptions return null with the message in strErr.
                strErr = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now + " [BLGSTR1] GetGSTR1EXPinvoices : " + ex.Message);
                return null;
            }
            return lstexpitems;
        }

        #endregion
    }
}
