/*
 * Checks the GSTR-2 JSON builders in two ways. The business-layer upload takes section DataTables
 * and returns JSON text. The web writer GSTR2AW writes a .json file from grid actions matched
 * against its private lists. The GSTR2AW tests fill those private lists by reflection before
 * calling GenerateJson or SaveGstr2Data, so each result depends on that order of calls. The
 * file-writing tests read the written file back and then delete it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Newtonsoft.Json.Linq;
using TelsaRix.Schema.Models.GSTR2;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTR2JsonTests
    {
        // The GSTR-2 upload JSON from the screens' section rows (GSTR2AW's tables): invoices
        // nested under their supplier, rate lines numbered per invoice, amounts to two decimals,
        // the period from the month, empty sections left out, nil supplies by supply type.
        [Fact]
        public void RowsNestPerSupplierAndInvoiceAndEmptySectionsAreLeftOut()
        {
            // Two rows share supplier and invoice P1 with rates 5 and 18, so they must merge into
            // one invoice with two items; P2 is a separate zero-rate invoice under the same
            // supplier, which gives one b2b entry holding two invoices.
            List<B2BG2Js> b2b = new List<B2BG2Js>
            {
                new B2BG2Js { ctin = "29AAACA1234A1Z5", inum = "P1", idt = "01-04-2024", val = 1180m, pos = "29", rchrg = "N", inv_typ = "R", rt = 5, txval = 400m, camt = 10.004m, samt = 10m, elg = "ip" },
                new B2BG2Js { ctin = "29AAACA1234A1Z5", inum = "P1", idt = "01-04-2024", val = 1180m, pos = "29", rchrg = "N", inv_typ = "R", rt = 18, txval = 600m, camt = 54m, samt = 54m, elg = "ip" },
                new B2BG2Js { ctin = "29AAACA1234A1Z5", inum = "P2", idt = "02-04-2024", val = 100m, pos = "29", rchrg = "N", inv_typ = "R", rt = 0, txval = 100m, elg = "no" }
            };
            // Supply types INTR and INTRA are expected to land under the inter and intra keys of
            // nil_supplies.
            List<NILG2Js> nil = new List<NILG2Js> { new NILG2Js { sply_ty = "INTR", nilsply = 5m }, new NILG2Js { sply_ty = "INTRA", exptdsply = 7m } };
            string sError = string.Empty;

            // Apart from the filled B2B and nil tables, the section arguments are null or, for the
            // second table, built from an empty list; the later assertions expect such sections to
            // leave no key in the JSON, and errors come back through sError.
            string sJson = new BLGSTR2().UploadGSTR2JsonData(new GSTPreferences(), "April 2024", 29, "29AAACB1234B1Z5", GSTR2AW.ToDataTable(b2b), GSTR2AW.ToDataTable(new List<B2BG2Js>()),
                null, null, null, null, null, null, null, GSTR2AW.ToDataTable(nil), ref sError);

            JObject json = JObject.Parse(sJson);
            // April 2024 becomes the two-digit month followed by the year, 04 then 2024.
            Assert.Equal("042024", (string)json["fp"]);
            JArray inv = (JArray)json["b2b"].Single()["inv"];
            Assert.Equal(2, inv.Count);
            // Item numbers restart at 1 for each invoice and follow the row order.
            Assert.Equal(new[] { 1, 2 }, new[] { (int)inv[0]["itms"][0]["num"], (int)inv[0]["itms"][1]["num"] });
            // 10.004 is expected to round to 10.00 at two decimals.
            Assert.Equal(10.00m, (decimal)inv[0]["itms"][0]["itm_det"]["camt"]);
            Assert.Equal("no", (string)inv[1]["itms"][0]["itc"]["elg"]);
            Assert.Null(json["b2bur"]);
            Assert.Equal(5m, (decimal)json["nil_supplies"]["inter"]["nilsply"]);
            Assert.Equal(7m, (decimal)json["nil_supplies"]["intra"]["exptdsply"]);
        }
    

        // The web GSTR-2 JSON (GSTController.GenerateJsonGstr2 → GSTR2AW.GenerateJson): the invoices
        // the reconciliation kept (FillGSTR2Data's lstB2BJs) that a grid row gives an action go into
        // the file, one line per rate, the eligibility from the purchase type; an action on an
        // invoice not kept writes no file and asks for an action.
        [Fact]
        public void GenerateJsonWritesActionedInvoicesAndAsksWhenNoneKept()
        {
            GSTR2AW objW = new GSTR2AW();
            List<GSTRReportDataSaving> lstGrid = new List<GSTRReportDataSaving> { new GSTRReportDataSaving { Vtype = "1", InvoiceNo = "P1", Flag = "Accept" } };
            GSTPreferences objPref = new GSTPreferences { sGSTIN = "29AAACB1234B1Z5" };
            // This call runs before lstB2BJs is filled, so the grid's action on P1 matches no kept
            // invoice and the prompt text comes back instead of a file name.
            Assert.Equal("Select at least one status action in any of the grid.", objW.GenerateJson(false, objPref, null, null, null, lstGrid, null, null, null, null, "April 2024"));

            // GetField returns null if the private field is renamed, and SetValue then throws, so
            // this test depends on the field's name.
            typeof(GSTR2AW).GetField("lstB2BJs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objW, new List<B2BIMPRCMInvoices>
            {
                new B2BIMPRCMInvoices { VType = 1, InvNo = "P1", InvDate = "01-04-2024", GSTIN = "29AAACA1234A1Z5", InvValue = 1180, PlaceofSupply = "29-Karnataka", ReverseCharge = "N", Rate = 5, TaxableValue = 400, CGSTAmount = 10, SGSTAmount = 10, ProdType = "Goods", ProdCategory = "Normal", TypeofPurchase = "Taxable Supply(T4)" },
                new B2BIMPRCMInvoices { VType = 1, InvNo = "P1", InvDate = "01-04-2024", GSTIN = "29AAACA1234A1Z5", InvValue = 1180, PlaceofSupply = "29-Karnataka", ReverseCharge = "N", Rate = 18, TaxableValue = 600, CGSTAmount = 54, SGSTAmount = 54, ProdType = "Goods", ProdCategory = "Normal", TypeofPurchase = "Taxable Supply(T4)" },
                new B2BIMPRCMInvoices { VType = 1, InvNo = "P2", InvDate = "02-04-2024", GSTIN = "29AAACA1234A1Z5", InvValue = 100, Rate = 0, TaxableValue = 100 }
            });
            // The returned name has no extension; the written file is that name plus .json.
            string sFile = objW.GenerateJson(false, objPref, null, null, null, lstGrid, null, null, null, null, "April 2024");

            JObject json = JObject.Parse(File.ReadAllText(sFile + ".json"));
            // The file is deleted right after reading so repeated runs leave no files behind.
            File.Delete(sFile + ".json");
            // Only P1 has a grid row, so P2 must be left out, and Single fails if it is written.
            JToken inv = json["b2b"].Single()["inv"].Single();
            Assert.Equal("P1", (string)inv["inum"]);
            // The place of supply 29-Karnataka is cut down to its state code.
            Assert.Equal("29", (string)inv["pos"]);
            // Both rate rows of P1 become items, in the order 5 then 18.
            Assert.Equal(new[] { 5m, 18m }, inv["itms"].Select(x => (decimal)x["itm_det"]["rt"]).ToArray());
            Assert.Equal("ip", (string)inv["itms"][0]["itc"]["elg"]);
        }

        // SaveGstr2Data: a ticked B2B voucher's eligibility comes from its product type and
        // category: goods inputs "ip", input services "is".
        [Fact]
        public void SaveGstr2DataSetsB2BEligibilityFromTypeAndCategory()
        {
            GSTR2AW objW = new GSTR2AW();
            B2BIMPRCMInvoices goods = new B2BIMPRCMInvoices { VType = 1, InvNo = "P1", ProdType = "Goods", ProdCategory = "Normal", TypeofTaxpayers = 3 };
            B2BIMPRCMInvoices service = new B2BIMPRCMInvoices { VType = 1, InvNo = "P2", ProdType = "Service", ProdCategory = "Normal", TypeofTaxpayers = 3 };
            typeof(GSTR2AW).GetField("lstB2BJs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objW, new List<B2BIMPRCMInvoices> { goods, service });
            List<GSTRReportDataSaving> lstGrid = new List<GSTRReportDataSaving> { new GSTRReportDataSaving { Vtype = "1", InvoiceNo = "P1" }, new GSTRReportDataSaving { Vtype = "1", InvoiceNo = "P2" } };

            // The objects held in the list are the ones updated, which is why goods and service
            // are read afterwards; the grid rows here carry no Flag.
            objW.SaveGstr2Data("April 2024", null, lstGrid, null, null, null, null, new GSTPreferences());

            Assert.Equal(new[] { "ip", "is" }, new[] { goods.elg, service.elg });
        }

        // A portal credit note ticked on the matched grid goes into the file's cdn section also
        // when no invoice is ticked.
        [Fact]
        public void GenerateJsonWritesTickedPortalNoteWithoutTickedInvoices()
        {
            GSTR2AW objW = new GSTR2AW();
            // lstDVGST holds the portal rows, here a single credit note N1 with Document C.
            typeof(GSTR2AW).GetField("lstDVGST", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objW, new List<GSTR2Report>
            {
                new GSTR2Report { BusinessType = "CDN", InvNo = "N1", InvDate = "05-04-2024", GSTIN = "29AAACA1234A1Z5", InvValue = 118, Rate = 18, TaxableValue = 100, CGST = 9, SGST = 9, Document = "C" }
            });
            List<GSTRReportDataSaving> lstGrid = new List<GSTRReportDataSaving> { new GSTRReportDataSaving { Vtype = "0", InvoiceNo = "N1", InvoiceDate = "05-04-2024", GSTIN = "29AAACA1234A1Z5", BusinessType = "CDN", Flag = "Accept" } };
            // The grid goes in the first list argument while the invoice grid argument used in the
            // earlier test is null here, so only the note can reach the file.
            string sFile = objW.GenerateJson(false, new GSTPreferences { sGSTIN = "29AAACB1234B1Z5" }, lstGrid, null, null, null, null, null, null, null, "April 2024");

            JObject json = JObject.Parse(File.ReadAllText(sFile + ".json"));
            File.Delete(sFile + ".json");
            // The note is expected under cdn, keyed by nt_num.
            Assert.Equal("N1", (string)json["cdn"].Single()["nt"].Single()["nt_num"]);
        }
    }
}
