using System.Collections.Generic;
using System.IO;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Focus.Tests.DradeVelBL
{
    public class ANX1JsonTests
    {
        static Annexure1TableSummary B2C(string sDocType, string sTaxable, string sIGST)
        {
            return new Annexure1TableSummary { NRBusinessType = "B2C", DocumentType = sDocType, PlaceofSupply = "27-Maharashtra", IGSTAct = "N", Rate = "18",
                TaxableValue = sTaxable, Integratedtax = sIGST, Centraltax = "0", StateUTtax = "0", Cess = "0" };
        }

        // The ANX-1 JSON from the annexure's rows: B2C lines total per place of supply and rate, a
        // credit note taking off; the position code is the place of supply's number.
        [Fact]
        public void B2CTotalsPerPlaceWithCreditNotesTakenOff()
        {
            string sFile = Path.GetTempFileName();
            var rows = new List<Annexure1TableSummary> { B2C("Invoice", "100.00", "18.00"), B2C("Credit Note", "30.00", "5.40") };

            Assert.True(new BLNewGSTReturn().GenerateJsonForAnx1("Co", rows, 1, 29, "29AAACA1234A1Z5", sFile, "042020"));

            JObject json = JObject.Parse(File.ReadAllText(sFile));
            Assert.Equal("042020", (string)json["rtnprd"]);
            JToken b2c = json["b2c"][0];
            Assert.Equal(new object[] { "27", "N", 70m, 12.6m }, new object[] { (string)b2c["pos"], (string)b2c["sec7act"], (decimal)b2c["items"][0]["txval"], (decimal)b2c["items"][0]["igst"] });
        }

        static JObject Json(int iTypeofReturn, params Annexure1TableSummary[] rows)
        {
            string sFile = Path.GetTempFileName();
            Assert.True(new BLNewGSTReturn().GenerateJsonForAnx1("Co", rows.ToList(), iTypeofReturn, 29, "29AAACA1234A1Z5", sFile, "042020"));
            return JObject.Parse(File.ReadAllText(sFile));
        }

        static Annexure1TableSummary Line(string sType, string sGSTIN, string sDocType, string sDocNo, string sHSN, string sTaxable)
        {
            return new Annexure1TableSummary { NRBusinessType = sType, GSTIN = sGSTIN, DocumentType = sDocType, DocumentNumber = sDocNo, Documentdate = "10-04-2020",
                InvoiceValue = "1180", PlaceofSupply = "29-Karnataka", IGSTAct = "N", ExportType = "SEZ supplies with payment", HSN = sHSN, Rate = "18",
                TaxableValue = sTaxable, Integratedtax = "0", Centraltax = "0", StateUTtax = "0", Cess = "0", BillNumber = sDocNo, Billofentrydate = "10-04-2020", Billofentryvalue = "1180" };
        }

        // A place of supply that comes back after another one is written once, with all its lines.
        [Fact]
        public void B2CPlaceOfSupplyIsWrittenOnce()
        {
            Annexure1TableSummary other = B2C("Invoice", "50.00", "9.00");
            other.PlaceofSupply = "29-Karnataka";
            Annexure1TableSummary at12 = B2C("Invoice", "200.00", "24.00");
            at12.Rate = "12";

            JObject json = Json(1, B2C("Invoice", "100.00", "18.00"), other, at12);

            Assert.Equal(new[] { "27", "29" }, json["b2c"].Select(x => (string)x["pos"]).ToArray());
            Assert.Equal(2, json["b2c"][0]["items"].Count());
        }

        // An SEZ invoice over two HSN lines keeps its own invoice value.
        [Fact]
        public void SEZDocumentOverTwoLinesKeepsItsValue()
        {
            JObject json = Json(1, Line("EXPSEZ", "29AAACS1234S1Z5", "Invoice", "S1", "1001", "600"), Line("EXPSEZ", "29AAACS1234S1Z5", "Invoice", "S1", "1002", "400"));

            Assert.Equal(1180m, (decimal)json["sezwp"][0]["docs"][0]["doc"]["val"]);
        }

        // An export invoice whose type comes back after a debit note is written once.
        [Fact]
        public void ExportDocumentTypeComingBackIsNotWrittenAgain()
        {
            JObject json = Json(1, Line("EXP", "", "Invoice", "E1", "1001", "600"), Line("EXP", "", "Debit Note", "D1", "1001", "100"), Line("EXP", "", "Invoice", "E1", "1002", "400"));

            Assert.Equal(new[] { "E1", "D1" }, json["expwp"].Select(x => (string)x["doc"]["num"]).ToArray());
        }

        // Reverse-charge entries name the supplier.
        [Fact]
        public void ReverseChargeEntryNamesTheSupplier()
        {
            JObject json = Json(1, Line("RCM", "27AAACB1234B1Z5", "Invoice", "R1", "1001", "100"));

            Assert.Equal("27AAACB1234B1Z5", (string)json["rev"][0]["ctin"]);
        }

        // Two bills of entry for one place of supply each carry only their own lines.
        [Fact]
        public void ImportBillsCarryOnlyTheirOwnLines()
        {
            JObject json = Json(1, Line("IMPG", "", "Bill of Entry", "B1", "1001", "100"), Line("IMPG", "", "Bill of Entry", "B2", "1002", "200"));

            JToken docs = json["impg"][0]["docs"];
            Assert.Equal(new object[] { "B1", 100m, "B2", 200m }, docs.SelectMany(d => new object[] { (string)d["boe"]["num"], (decimal)d["items"].Single()["txval"] }).ToArray());
        }

        // Imports from an SEZ unit are filed under the unit's GSTIN.
        [Fact]
        public void SEZImportNamesTheSupplier()
        {
            JObject json = Json(1, Line("IMPGSEZ", "33AAACS1234S1Z5", "Bill of Entry", "B1", "1001", "100"));

            Assert.Equal(new[] { "33AAACS1234S1Z5" }, json["impgsez"].Select(x => (string)x["ctin"]).ToArray());
        }

        // ANX-2: an SEZ supplier that also sold under B2B is still listed under SEZ.
        [Fact]
        public void Anx2SEZSupplierAlsoInB2BIsListed()
        {
            JObject json = Json(2, Line("PurB2B", "29AAACS1234S1Z5", "Invoice", "P1", "1001", "100"), Line("EXPSEZ", "29AAACS1234S1Z5", "Invoice", "S1", "1001", "100"));

            Assert.Equal("29AAACS1234S1Z5", (string)json["sezwp"][0]["ctin"]);
        }
    }
}
