using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Xunit;
using G1 = TelsaRix.Schema.Models.GSTR1;

namespace Focus.Tests.GST
{
    public class GSTR1JsonTests
    {
        private static DataTable B2B(params object[][] rows)
        {
            var dt = new DataTable();
            foreach (string c in new[] { "ctin", "inum", "idt", "val", "pos", "rchrg", "etin", "inv_typ", "rt", "txval", "iamt", "camt", "samt", "csamt" })
                dt.Columns.Add(c, "val,rt,txval,iamt,camt,samt,csamt".Split(',').Contains(c) ? typeof(decimal) : typeof(string));
            foreach (object[] r in rows)
                dt.Rows.Add(r[0], r[1], "05-04-2022", r[2], "29", "N", "", "R", r[3], r[4], r[5], 0, 0, 0);
            return dt;
        }

        private static DataTable Table(string sColumns, params object[] row)
        {
            var dt = new DataTable();
            foreach (string c in sColumns.Split(','))
                dt.Columns.Add(c, c == "hsn_sc" || c == "uqc" || c == "sply_ty" || c == "from" || c == "to" ? typeof(string) : typeof(decimal));
            dt.Rows.Add(row);
            return dt;
        }

        // The month's other sections (HSN summary, nil-rated supplies, documents issued) as the
        // return always carries them.
        private static string Build(DataTable b2b, ref string sError, DataTable at = null)
        {
            var pref = new GSTPreferences { fAggregateTurnOverLFY = 1234.5m };
            DataTable e = new DataTable();
            DataTable hsn = Table("hsn_sc,uqc,qty,val,txval,rt,iamt,camt,samt,csamt", "1001", "KGS", 10, 177, 150, 18, 27, 0, 0, 0);
            DataTable nil = Table("sply_ty,nil_amt,expt_amt,ngsup_amt", "INTRB2B", 10, 0, 0);
            DataTable docs = Table("doc_num,from,to,totnum,cancel", 1, "S1", "S3", 3, 0);
            return new BLGSTR1().GenerateSaveGSTR1JSON(pref, "042022", "29AAAAA0000A1Z5", b2b, e, e, e, at ?? e, e, e, e, hsn, nil, docs, ref sError);
        }

        // The GSTR-1 JSON of a month from the voucher rows (sorted by customer, invoice): rows of
        // one invoice become its numbered items, invoices group under their customer, and the
        // return passes the schema check.
        [Fact]
        public void B2BRowsGroupIntoCustomersInvoicesAndItems()
        {
            string sError = "";
            string json = Build(B2B(
                new object[] { "27BBBBB0000B1Z5", "S1", 177, 18, 100, 18 },
                new object[] { "27BBBBB0000B1Z5", "S1", 177, 12, 50, 6 },
                new object[] { "27BBBBB0000B1Z5", "S2", 236, 18, 200, 36 },
                new object[] { "33CCCCC0000C1Z5", "S3", 118, 18, 100, 18 }), ref sError);

            Assert.Equal("", sError);
            JObject j = JObject.Parse(json);
            Assert.Equal(1234.50m, (decimal)j["gt"]);
            Assert.Equal(2, j["b2b"].Count());
            JToken s1 = j["b2b"][0]["inv"][0];
            Assert.Equal(2, j["b2b"][0]["inv"].Count());
            Assert.Equal(new[] { 1, 2 }, new[] { (int)s1["itms"][0]["num"], (int)s1["itms"][1]["num"] });
            Assert.Equal(50m, (decimal)s1["itms"][1]["itm_det"]["txval"]);
            Assert.Equal("S3", (string)j["b2b"][1]["inv"][0]["inum"]);
        }

        // Advances received group by place of supply. A last row with no place of supply is left
        // out, and the group before it still keeps its items.
        [Fact]
        public void AdvancesKeepTheirItemsWhenTheLastRowHasNoPlaceOfSupply()
        {
            var at = new DataTable();
            foreach (string c in "pos,sply_ty,rt,ad_amt,iamt,camt,samt,csamt".Split(','))
                at.Columns.Add(c, c == "pos" || c == "sply_ty" ? typeof(string) : typeof(decimal));
            at.Rows.Add("27", "INTER", 18, 1000, 180, 0, 0, 0);
            at.Rows.Add("", "INTER", 18, 500, 90, 0, 0, 0);
            string sError = "";

            string json = Build(B2B(), ref sError, at);

            Assert.True(json != null, sError);
            Assert.Equal(1000m, (decimal)JObject.Parse(json)["at"].Single()["itms"].Single()["ad_amt"]);
        }

        // The GSTR-1 report's B2B rows from the downloaded return: a customer's second invoice
        // gets its own row with its own amounts, and the first keeps its amounts.
        [Fact]
        public void B2BInvoicesOfOneCustomerKeepTheirRows()
        {
            var inv = new List<G1.B2BInv>
            {
                new G1.B2BInv { inum = "S1", idt = "05-04-2024", val = 105, pos = "29", itms = new List<G1.B2Bitem> { new G1.B2Bitem { num = 1, itm_det = new G1.ItmDet { rt = 5, txval = 100, camt = 2.5m, samt = 2.5m } } } },
                new G1.B2BInv { inum = "S2", idt = "06-04-2024", val = 236, pos = "29", itms = new List<G1.B2Bitem> { new G1.B2Bitem { num = 1, itm_det = new G1.ItmDet { rt = 18, txval = 200, camt = 18, samt = 18 } } } }
            };
            string sError = "";

            List<G1.B2BJs> rows = new BLGSTR1().GetAPIGSTR1B2Binvoices(new List<G1.B2B_Outward> { new G1.B2B_Outward { ctin = "29AAACA1234A1Z5", inv = inv } }, ref sError);

            Assert.Equal(new[] { "S1", "S2" }, rows.Select(x => x.inum));
            Assert.Equal(new[] { 100m, 200m }, rows.Select(x => x.txval));
        }
    }
}
