using System.Collections.Generic;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using B2BB2CEXPInvoices = TelbeDex.B2BB2CEXPInvoices;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR1OfflineUploadTests
    {
        // A sales line as BLGSTR1's excel-upload queries give it (company in state 29): the B2B
        // query's InvValue is the line's value; the B2C query's is its invoice's total (B2C).
        private static B2BB2CEXPInvoices Line(string sDocument, string sInvNo, string sGSTIN, int iPos, double dTaxable, double dRate, string sCategory = "Normal")
        {
            return new B2BB2CEXPInvoices { Document = sDocument, VType = 3335, InvNo = sInvNo, InvDate = "05-04-2024", GSTIN = sGSTIN, iPlaceofSupply = iPos, PlaceofSupply = iPos + "-State", ReverseCharge = "N", Rate = dRate, TaxableValue = dTaxable, IGSTAmount = iPos == 29 ? 0 : dTaxable * dRate / 100, CGSTAmount = iPos == 29 ? dTaxable * dRate / 200 : 0, SGSTAmount = iPos == 29 ? dTaxable * dRate / 200 : 0, InvValue = dTaxable * (1 + dRate / 100), ProdCategory = sCategory, HSN = "1001", Product = "Wheat", Units = "KGS", Quantity = 1, iStatus = 1 };
        }

        // The offline upload's JSON (what wndGSTR1ExcelCSVJSON writes when JSON is chosen): the
        // month's lines split into B2B (an invoice's rate lines as its items), B2CL, B2CS,
        // exports and the nil-rated table (a B2C invoice's value taken once, its HSN value from
        // the line's parts), the advances without the suspended, through BLGSTR1's offline JSON.
        [Fact]
        public void PeriodLinesBecomeTheOfflineToolSectionsAndJson()
        {
            B2BB2CEXPInvoices s2a = Line("B2C", "S2", "", 27, 150000, 18), s2b = Line("B2C", "S2", "", 27, 150000, 18);
            s2a.InvValue = s2b.InvValue = 354000;
            List<B2BB2CEXPInvoices> lines = new List<B2BB2CEXPInvoices>
            {
                Line("B2B", "S1", "29AAACA1234A1Z5", 29, 1000, 5),
                Line("B2B", "S1", "29AAACA1234A1Z5", 29, 2000, 18),
                s2a, s2b,
                Line("B2C", "S3", "", 29, 500, 12),
                Line("EXP", "E1", "", 96, 800, 0),
                Line("B2C", "S4", "", 29, 70, 0, "Nil")
            };
            GSTR1OfflineSections sec = GSTR1OfflineSections.Build(lines, new List<B2BB2CEXPInvoices>(), 29);
            List<TelbeDex.ExcelATADJInvoices> atExcel;
            List<TelsaRix.Schema.Models.GSTR1.ATADJJs> at = GSTR1OfflineSections.Advances(new List<TelbeDex.ATInvoices>
            {
                new TelbeDex.ATInvoices { iPlaceofSupply = 27, PlaceofSupply = "27-State", Rate = 18, NetAmount = 1000, IGSTAmount = 180, iStatus = 1 },
                new TelbeDex.ATInvoices { iPlaceofSupply = 27, PlaceofSupply = "27-State", Rate = 18, NetAmount = 500, IGSTAmount = 90, iStatus = 1, SuspendedDoc = 1 }
            }, 29, out atExcel);
            BL_General gen = new BL_General();
            string sError = string.Empty, sSchemaLog = string.Empty;
            string sJson = new BLGSTR1().GenerateGSTR1OfflineJsonData(new GSTPreferences(), "April 2024", 29, "29AAACB1234B1Z5", gen.ToDataTable(sec.B2BJson), gen.ToDataTable(sec.EXPJson), gen.ToDataTable(sec.B2CLJson), gen.ToDataTable(sec.B2CSJson),
                gen.ToDataTable(at), new System.Data.DataTable(), new System.Data.DataTable(), new System.Data.DataTable(), gen.ToDataTable(GSTR1OfflineSections.HSNJsonRows(sec.HSN)), gen.ToDataTable(sec.NILJson), new System.Data.DataTable(), ref sError, ref sSchemaLog);

            Assert.True(sJson != null, sError);
            JObject json = JObject.Parse(sJson);
            Assert.Equal("042024", (string)json["fp"]);
            JToken inv = json["b2b"].Single()["inv"].Single();
            Assert.Equal(2, inv["itms"].Count());
            Assert.Equal(3410m, (decimal)inv["val"]);
            Assert.Equal("27", (string)json["b2cl"].Single()["pos"]);
            Assert.Equal(354000m, (decimal)json["b2cl"].Single()["inv"].Single()["val"]);
            Assert.Equal(356360, sec.HSN.Single(x => x.Rate == 18).TotalValue, 6);
            Assert.Equal("INTRA", (string)json["b2cs"].Single()["sply_ty"]);
            Assert.Equal("WOPAY", (string)json["exp"].Single()["exp_typ"]);
            Assert.Equal(70m, sec.NILJson.Single(x => x.sply_ty == "INTRAB2C").nil_amt);
            Assert.Single(sec.B2B.Select(x => x.InvNo).Distinct());
            Assert.Equal(1000m, (decimal)json["at"].Single()["itms"].Single()["ad_amt"]);
            Assert.Equal("INTER", (string)json["at"].Single()["sply_ty"]);
        }

        // An unregistered invoice is B2CL only when it goes to another state and its value (the
        // total each of its lines carries, with the invoice's round-off once) is above 2.5 lakh.
        [Fact]
        public void B2CLNeedsAnotherStateAndAValueAboveTheLimit()
        {
            B2BB2CEXPInvoices a = Line("B2C", "A", "", 27, 125000, 0);
            B2BB2CEXPInvoices b = Line("B2C", "A", "", 27, 125000, 0);
            a.RoundOff = b.RoundOff = 0.4;
            a.InvValue = b.InvValue = 250000;
            Dictionary<string, double> totals = GSTR1OfflineSections.InvoiceTotals(new List<B2BB2CEXPInvoices> { a, b });
            Assert.Equal(250000.4, totals.Values.Single(), 6);
            Assert.Equal("B2CL", GSTR1OfflineSections.SectionOf(a, 250000.4, 29));
            Assert.Equal("B2CS", GSTR1OfflineSections.SectionOf(a, 250000, 29));
            Assert.Equal("B2CS", GSTR1OfflineSections.SectionOf(Line("B2C", "B", "", 29, 900000, 0), 900000, 29));
        }

        // A credit note's nil-rated value is taken off the nil-rated supplies; an export of a
        // nil-rated product stays an export.
        [Fact]
        public void ExemptCreditNotesLowerTheTableAndExportsStayExports()
        {
            B2BB2CEXPInvoices note = Line("CN-Sales", "C1", "", 29, 30, 0, "Nil");
            GSTR1OfflineSections sec = GSTR1OfflineSections.Build(new List<B2BB2CEXPInvoices> { Line("B2C", "S4", "", 29, 100, 0, "Nil"), Line("EXP", "E1", "", 96, 800, 0, "Nil") }, new List<B2BB2CEXPInvoices> { note }, 29);
            Assert.Equal(70, sec.EXEMP.IntraStateUnRegisteredExemp.NilRated, 6);
            Assert.Equal("E1", sec.EXP.Single().InvNo);
        }

        // The notes and documents issued as the window and the web export (016's GSTR1OfflineW)
        // both build them through GSTR1OfflineBooks: a registered party's note CDNR, an
        // unregistered inter-state one above the limit CDNUR (B2CL), a suspended note in neither
        // but a cancelled document of the notes' series.
        [Fact]
        public void NotesGoToTheirSectionsAndSuspendedOnesCountAsCancelled()
        {
            GSTR1OfflineBooks books = new GSTR1OfflineBooks();
            books.Notes.Add(new CDNRCDNURInvoices { Document = "CN-Sales", VType = 1793, InvNo = "CN/1", InvDate = "10-04-2024", BusinessType = "B2B", GSTIN = "29AAACA1234A1Z5", iPlaceofSupply = 29, Rate = 18, TaxableValue = 100, CGST = 9, SGST = 9, InvValue = 118, ProdCategory = "Normal", HSN = "1001" });
            books.Notes.Add(new CDNRCDNURInvoices { Document = "CN-Sales", VType = 1793, InvNo = "CN/2", InvDate = "10-04-2024", BusinessType = "B2C", iPlaceofSupply = 27, Rate = 18, TaxableValue = 300000, IGST = 54000, InvValue = 354000, ProdCategory = "Normal", HSN = "1001" });
            books.Notes.Add(new CDNRCDNURInvoices { Document = "CN-Sales", VType = 1793, InvNo = "CN/3", InvDate = "10-04-2024", BusinessType = "B2B", GSTIN = "29AAACA1234A1Z5", iPlaceofSupply = 29, Rate = 18, TaxableValue = 50, InvValue = 59, ProdCategory = "Normal", HSN = "1001", SuspendedDoc = 1 });

            books.Build(29);

            Assert.Equal("R", books.CDNRJson.Single().inv_typ);
            Assert.Equal("CN/1", books.CDNRJson.Single().nt_num);
            Assert.Equal("B2CL", books.CDNURJson.Single().typ);
            Assert.Equal(-300100, books.HSN.Single().TaxableValue, 6);
            ExcelDocs docs = books.Docs.Single();
            Assert.Equal("Credit Note", docs.NatureofDocument);
            Assert.Equal("CN/1", docs.VoucherNoFrom);
            Assert.Equal("CN/3", docs.VoucherNoTo);
            Assert.Equal(1, docs.CancelledVouchers);
            Assert.Equal(5, books.DocsJson.Single().doc_num);
            Assert.Equal(2, books.InvoiceCount);
        }

        // The offline JSON of a registered note keeps its central and state tax in their own
        // fields, and the advances keep their lines when the table's last row has no place of
        // supply.
        [Fact]
        public void NoteTaxesAndAdvancesReachTheirFields()
        {
            var notes = new List<TelsaRix.Schema.Models.GSTR1.CDNRJs> { new TelsaRix.Schema.Models.GSTR1.CDNRJs { ctin = "29AAACA1234A1Z5", ntty = "C", nt_num = "CN/1", nt_dt = "10-04-2024", pos = "29", rchrg = "N", inv_typ = "R", val = 118.01m, rt = 18, txval = 100, camt = 9.01m, samt = 9 } };
            var at = new List<TelsaRix.Schema.Models.GSTR1.ATADJJs>
            {
                new TelsaRix.Schema.Models.GSTR1.ATADJJs { pos = "27", sply_ty = "INTER", rt = 18, ad_amt = 1000, iamt = 180 },
                new TelsaRix.Schema.Models.GSTR1.ATADJJs { pos = "", sply_ty = "INTER", rt = 18, ad_amt = 500, iamt = 90 }
            };
            BL_General gen = new BL_General();
            System.Data.DataTable e = new System.Data.DataTable();
            string sError = string.Empty, sSchemaLog = string.Empty;

            string sJson = new BLGSTR1().GenerateGSTR1OfflineJsonData(new GSTPreferences(), "April 2024", 29, "29AAACB1234B1Z5", e, e, e, e, gen.ToDataTable(at), e, gen.ToDataTable(notes), e, e, e, e, ref sError, ref sSchemaLog);

            Assert.True(sJson != null, sError);
            JObject json = JObject.Parse(sJson);
            JToken itm = json["cdnr"].Single()["nt"].Single()["itms"].Single()["itm_det"];
            Assert.Equal(new[] { 9.01m, 9m }, new[] { (decimal)itm["camt"], (decimal)itm["samt"] });
            Assert.Equal(1000m, (decimal)json["at"].Single()["itms"].Single()["ad_amt"]);
        }
    }
}
