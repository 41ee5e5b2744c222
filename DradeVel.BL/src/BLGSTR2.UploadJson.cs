using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Newtonsoft.Json;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-2 return's upload JSON from the section rows the GSTR-2 screens build (016's
    /// GSTR2AW.SaveUploadTables/.JsonGeneration and 015's grdMainGSTR2A give them as tables of TelsaRix.Schema.Models.GSTR2's
    /// rows, one row per document and rate); no piece holds it.
    /// </summary>
    public partial class BLGSTR2
    {
        /// <summary>
        /// The return of the month or quarter (sMonth, "April 2024") for the GSTIN as JSON: the
        /// rows of a document (supplier, invoice or note) nested into one document with its rate
        /// lines numbered from 1, amounts to two decimals; an empty table leaves its section out.
        /// The tables in order: registered suppliers' invoices (b2b), unregistered suppliers' and
        /// self invoices (b2bur), imports of goods (imp_g) and services (imp_s), advances paid
        /// (txi) and adjusted (txpd), registered (cdn) and unregistered (cdnur) notes, the HSN
        /// summary (hsnsum) and the nil/exempt supplies (nil_supplies). A failure gives null with
        /// its reason in strError.
        /// </summary>
        public string UploadGSTR2JsonData(GSTPreferences objPref, string sMonth, int iPlaceofSupply, string sGSTIN, DataTable dtB2B, DataTable dtB2BUR,
            DataTable dtIMPG, DataTable dtIMPS, DataTable dtTXI, DataTable dtTXPD, DataTable dtCDN, DataTable dtCDNUR, DataTable dtHSN, DataTable dtNil, ref string strError)
        {
            try
            {
                strError = string.Empty;
                Dictionary<string, object> objReturn = new Dictionary<string, object>();
                objReturn["gstin"] = sGSTIN;
                objReturn["fp"] = objBLGen.GetRetPeriod(sMonth);

                AddSection(objReturn, "b2b", Rows(dtB2B).GroupBy(r => Text(r, "ctin")).Select(g => new Dictionary<string, object>
                {
                    ["ctin"] = g.Key,
                    ["inv"] = Documents(g, "inum", new[] { "chksum", "flag", "inum", "idt" }, new[] { "val" }, new[] { "pos", "rchrg", "inv_typ" }, ItemWithITC)
                }));
                AddSection(objReturn, "b2bur", Rows(dtB2BUR).Any() ? new[] { new Dictionary<string, object>
                {
                    ["inv"] = Documents(Rows(dtB2BUR), "inum", new[] { "chksum", "flag", "inum", "idt" }, new[] { "val" }, new[] { "pos", "sply_ty" }, ItemWithITC)
                } } : new Dictionary<string, object>[0]);
                AddSection(objReturn, "imp_g", Documents(Rows(dtIMPG), "boe_num", new[] { "is_sez", "stin", "boe_num", "boe_dt" }, new[] { "boe_val" }, new[] { "port_code" }, ImportItem));
                AddSection(objReturn, "imp_s", Documents(Rows(dtIMPS), "inum", new[] { "inum", "idt" }, new[] { "ival" }, new[] { "pos" }, ImportItem));
                AddSection(objReturn, "txi", Advances(dtTXI));
                AddSection(objReturn, "txpd", Advances(dtTXPD));
                AddSection(objReturn, "cdn", Rows(dtCDN).GroupBy(r => Text(r, "ctin")).Select(g => new Dictionary<string, object>
                {
                    ["ctin"] = g.Key,
                    ["nt"] = Documents(g, "nt_num", new[] { "chksum", "flag", "ntty", "nt_num", "nt_dt", "rsn", "p_gst", "inum", "idt" }, new[] { "val" }, new string[0], ItemWithITC)
                }));
                AddSection(objReturn, "cdnur", Documents(Rows(dtCDNUR), "nt_num", new[] { "ntty", "nt_num", "nt_dt", "rsn", "p_gst", "inum", "idt" }, new[] { "val" }, new[] { "inv_typ" }, ItemWithITC));
                if (Rows(dtHSN).Any())
                {
                    int iNum = 0;
                    objReturn["hsnsum"] = new Dictionary<string, object>
                    {
                        ["det"] = Rows(dtHSN).Select(r => Values(r, new[] { "hsn_sc", "desc", "uqc" }, new[] { "qty", "val", "txval", "iamt", "camt", "samt", "csamt" }, ++iNum)).ToList()
                    };
                }
                if (Rows(dtNil).Any())
                {
                    // One row each for inter-state ("INTR") and intra-state ("INTRA") supplies.
                    objReturn["nil_supplies"] = Rows(dtNil).ToDictionary(r => Text(r, "sply_ty") == "INTR" ? "inter" : "intra",
                        r => (object)Values(r, new string[0], new[] { "cpddr", "exptdsply", "ngsply", "nilsply" }, 0));
                }
                return JsonConvert.SerializeObject(objReturn, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] UploadGSTR2JsonData : " + ex.Message);
                return null;
            }
        }

        private static IEnumerable<DataRow> Rows(DataTable dt)
        {
            return dt == null ? Enumerable.Empty<DataRow>() : dt.AsEnumerable();
        }

        // A text column; an empty text is left out of the JSON (null).
        private static string Text(DataRow r, string sColumn)
        {
            string sValue = r.Table.Columns.Contains(sColumn) ? Convert.ToString(r[sColumn]) : string.Empty;
            return string.IsNullOrEmpty(sValue) ? null : sValue;
        }

        private static decimal Amount(DataRow r, string sColumn)
        {
            return r.Table.Columns.Contains(sColumn) && r[sColumn] != DBNull.Value ? Math.Round(Convert.ToDecimal(r[sColumn]), 2) : 0;
        }

        // The texts and amounts of a row, numbered (num) when iNum is above 0.
        private static Dictionary<string, object> Values(DataRow r, string[] arrTexts, string[] arrAmounts, int iNum)
        {
            Dictionary<string, object> objValues = new Dictionary<string, object>();
            if (iNum > 0)
            {
                objValues["num"] = iNum;
            }
            foreach (string sColumn in arrTexts)
            {
                objValues[sColumn] = Text(r, sColumn);
            }
            foreach (string sColumn in arrAmounts)
            {
                objValues[sColumn] = Amount(r, sColumn);
            }
            return objValues;
        }

        // The rows grouped into documents by their number (sKey), in the order they come: the
        // document's head from its first row (arrHead texts, arrValue amounts, arrTail texts),
        // then its rate lines (itms) as fnItem makes them.
        private static List<Dictionary<string, object>> Documents(IEnumerable<DataRow> rows, string sKey, string[] arrHead, string[] arrValue, string[] arrTail,
            Func<DataRow, int, Dictionary<string, object>> fnItem)
        {
            return rows.GroupBy(r => Text(r, sKey)).Select(g =>
            {
                DataRow first = g.First();
                Dictionary<string, object> objDoc = Values(first, arrHead, arrValue, 0);
                foreach (string sColumn in arrTail)
                {
                    objDoc[sColumn] = Text(first, sColumn);
                }
                int iNum = 0;
                objDoc["itms"] = g.Select(r => fnItem(r, ++iNum)).ToList();
                return objDoc;
            }).ToList();
        }

        // A rate line with its details (itm_det) and the eligibility of its input tax credit (itc).
        private static Dictionary<string, object> ItemWithITC(DataRow r, int iNum)
        {
            return new Dictionary<string, object>
            {
                ["num"] = iNum,
                ["itm_det"] = Values(r, new string[0], new[] { "rt", "txval", "iamt", "camt", "samt", "csamt" }, 0),
                ["itc"] = new Dictionary<string, object> { ["elg"] = Text(r, "elg") }
            };
        }

        // An import's rate line: integrated tax and cess only, with its eligibility.
        private static Dictionary<string, object> ImportItem(DataRow r, int iNum)
        {
            Dictionary<string, object> objItem = Values(r, new string[0], new[] { "rt", "txval", "iamt", "csamt" }, iNum);
            objItem["elg"] = Text(r, "elg");
            return objItem;
        }

        // Advances by place of supply and supply type, each with its rate lines.
        private static List<Dictionary<string, object>> Advances(DataTable dt)
        {
            return Rows(dt).GroupBy(r => new { pos = Text(r, "pos"), sply_ty = Text(r, "sply_ty") }).Select(g => new Dictionary<string, object>
            {
                ["pos"] = g.Key.pos,
                ["sply_ty"] = g.Key.sply_ty,
                ["itms"] = g.Select(r => Values(r, new string[0], new[] { "rt", "adamt", "iamt", "camt", "samt", "csamt" }, 0)).ToList()
            }).ToList();
        }

        private static void AddSection(Dictionary<string, object> objReturn, string sName, IEnumerable<Dictionary<string, object>> section)
        {
            List<Dictionary<string, object>> lst = section.ToList();
            if (lst.Count > 0)
            {
                objReturn[sName] = lst;
            }
        }
    }
}
